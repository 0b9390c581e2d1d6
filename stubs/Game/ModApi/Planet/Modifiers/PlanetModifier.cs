// Stand-in for the game's API assembly (ModApi): planet modifiers, their pass types and randomization.
namespace ModApi.Planet.Modifiers
{
    using System;
    using System.Xml.Linq;
    using ModApi.Craft.Parts;
    using UnityEngine;

    /// <summary>
    /// What a planet modifier changes when randomized.
    /// </summary>
    [Flags]
    public enum PlanetModifierRandomizationFlags
    {
        None = 0,
        RandomSeed = 1,
        Settings = 2,
        All = RandomSeed | Settings
    }

    /// <summary>
    /// The pass of planet generation a vertex data modifier runs in.
    /// </summary>
    public enum VertexDataPlanetModifierPassType
    {
        Height,
        Color,
        Biome,
        Data
    }

    /// <summary>
    /// A component that takes part in generating a planet. Its serialized fields are saved as XML attributes.
    /// </summary>
    public abstract class PlanetModifier : MonoBehaviour
    {
        /// <summary>
        /// Gets a value indicating whether the modifier can be randomized.
        /// </summary>
        public virtual bool SupportsRandomization
        {
            get { return false; }
        }

        /// <summary>
        /// Randomizes the modifier's settings as the flags allow.
        /// </summary>
        public virtual void Randomize(PlanetModifierRandomizationFlags flags)
        {
        }

        /// <summary>
        /// Saves the modifier's settings as attributes of the element.
        /// </summary>
        public virtual void SaveXml(XElement xml)
        {
            xml.Add(XmlFields.Save(this, typeof(PlanetModifier)));
        }

        /// <summary>
        /// Restores the modifier's settings from the element's attributes.
        /// </summary>
        protected virtual void RestoreXml(XElement xml)
        {
            XmlFields.Load(this, xml, typeof(PlanetModifier));
        }
    }
}

namespace ModApi.Planet.Modifiers.Attributes
{
    using System;

    /// <summary>
    /// Sets the type id of a planet modifier, the name of its XML element.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PlanetModifierTypeIdAttribute : Attribute
    {
        public PlanetModifierTypeIdAttribute(string typeId)
        {
            this.TypeId = typeId;
        }

        public string TypeId { get; }
    }
}
