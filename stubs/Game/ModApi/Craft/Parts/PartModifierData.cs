// Stand-in for the game's API assembly (ModApi): part modifier data, its registry and XML, and the modifier attributes.
namespace ModApi.Craft.Parts
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Linq;
    using ModApi.Craft.Parts.Attributes;

    /// <summary>
    /// The data of one part modifier. Its XML element is named by the modifier's type id, and its serialized fields
    /// are the element's attributes.
    /// </summary>
    [Serializable]
    public abstract class PartModifierData
    {
        private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        /// <summary>
        /// Gets the type id of this modifier, the name of its XML element.
        /// </summary>
        public string TypeId
        {
            get { return GetTypeId(this.GetType()); }
        }

        /// <summary>
        /// Creates a modifier for the editor from its part type XML, with the overrides of its designer part XML.
        /// Either element may be null; the modifier type is the one registered for the element's name.
        /// </summary>
        public static PartModifierData CreateForEditor(XElement partTypeModifierXml, XElement designerPartModifierXml)
        {
            XElement xml = partTypeModifierXml ?? designerPartModifierXml;
            if (xml == null)
            {
                throw new ArgumentNullException(nameof(partTypeModifierXml));
            }

            if (!_types.TryGetValue(xml.Name.LocalName, out Type type))
            {
                throw new InvalidOperationException("Unknown part modifier type '" + xml.Name.LocalName + "'. Register the assembly that defines it first.");
            }

            var modifier = (PartModifierData)Activator.CreateInstance(type);
            if (partTypeModifierXml != null)
            {
                XmlFields.Load(modifier, partTypeModifierXml);
            }

            if (designerPartModifierXml != null)
            {
                XmlFields.Load(modifier, designerPartModifierXml);
            }

            return modifier;
        }

        /// <summary>
        /// Gets the type id of a modifier type: its [PartModifierTypeId], else its name without a trailing "Data".
        /// </summary>
        public static string GetTypeId(Type type)
        {
            var attribute = type.GetCustomAttribute<PartModifierTypeIdAttribute>();
            if (attribute != null)
            {
                return attribute.TypeId;
            }

            return type.Name.EndsWith("Data", StringComparison.Ordinal) && type.Name.Length > 4 ? type.Name.Substring(0, type.Name.Length - 4) : type.Name;
        }

        /// <summary>
        /// Records the concrete modifier types of the assembly. Registering again replaces the earlier entries.
        /// </summary>
        public static void Register(Assembly assembly)
        {
            foreach (Type type in assembly.GetTypes().Where(x => !x.IsAbstract && typeof(PartModifierData).IsAssignableFrom(x)))
            {
                _types[GetTypeId(type)] = type;
            }
        }

        /// <summary>
        /// Generates the complete XML of the modifier: every serialized field as an attribute.
        /// </summary>
        public XElement GenerateCompleteXml()
        {
            return new XElement(this.TypeId, XmlFields.Save(this));
        }

        /// <summary>
        /// Generates the designer part XML of the modifier: only the attributes that differ from (or are missing in)
        /// the part type's modifier XML.
        /// </summary>
        public XElement GenerateDesignerPartModfierXml(XElement partTypeModifierXml)
        {
            return new XElement(
                this.TypeId,
                XmlFields.Save(this).Where(x => (string)partTypeModifierXml.Attribute(x.Name) != x.Value));
        }
    }

    /// <summary>
    /// The data of a part modifier whose runtime behaviour is <typeparamref name="TScript"/>.
    /// </summary>
    [Serializable]
    public abstract class PartModifierData<TScript> : PartModifierData where TScript : PartModifierScript
    {
    }
}

namespace ModApi.Craft.Parts.Attributes
{
    using System;

    /// <summary>
    /// Names the modifier as shown in the designer.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DesignerPartModifierAttribute : Attribute
    {
        public DesignerPartModifierAttribute(string name)
        {
        }
    }

    /// <summary>
    /// Sets the type id of a modifier, the name of its XML element.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PartModifierTypeIdAttribute : Attribute
    {
        public PartModifierTypeIdAttribute(string typeId)
        {
            this.TypeId = typeId;
        }

        public string TypeId { get; }
    }
}
