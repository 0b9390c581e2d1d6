// Stand-in for the game's API assembly (ModApi): part type, designer part and attach point data with their XML.
namespace ModApi.Craft.Parts
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using ModApi.Craft.Parts.Editor;
    using UnityEngine;

    /// <summary>
    /// The data of a part type: &lt;PartType id name prefabPath ...&gt; with Modifiers, AttachPoints and SubpartTypes.
    /// </summary>
    [Serializable]
    public class PartType
    {
        [SerializeField]
        private string _id = string.Empty;

        [SerializeField]
        private string _name = string.Empty;

        [NonSerialized]
        private string _prefabPath;

        [NonSerialized]
        private List<SubpartType> _subpartTypes = new List<SubpartType>();

        public PartType()
        {
        }

        /// <summary>
        /// Reads a &lt;PartType&gt; element.
        /// </summary>
        public PartType(XElement partTypeXml)
        {
            XmlFields.Load(this, partTypeXml);
            this._prefabPath = (string)partTypeXml.Attribute("prefabPath");
            this._subpartTypes = partTypeXml.Elements("SubpartTypes").Elements("SubpartType")
                .Select(x => new SubpartType((int?)x.Attribute("index") ?? 0, (string)x.Attribute("xmlName"), (string)x.Attribute("displayName")))
                .ToList();
        }

        public string Id
        {
            get { return this._id ?? string.Empty; }
        }

        /// <summary>
        /// Gets the display name of the part, or its id when it has none.
        /// </summary>
        public string Name
        {
            get { return string.IsNullOrEmpty(this._name) ? this.Id : this._name; }
        }

        public string PrefabPath
        {
            get { return this._prefabPath; }
        }

        /// <summary>
        /// Gets the subpart types read from the part type XML.
        /// </summary>
        public List<SubpartType> SubpartTypes
        {
            get { return this._subpartTypes ?? (this._subpartTypes = new List<SubpartType>()); }
        }

        /// <summary>
        /// Adds a part type editor script for a new part to the game object.
        /// </summary>
        public static PartTypeEditorScript CreateEditorScript(GameObject gameObject, string partId)
        {
            var script = gameObject.AddComponent<PartTypeEditorScript>();
            script.Data = new PartType { _id = partId, _name = partId };
            return script;
        }

        /// <summary>
        /// Generates the &lt;PartType&gt; element with the prefab path, the subpart types and the given modifier and
        /// attach point elements.
        /// </summary>
        public XElement GeneratePartTypeXml(string prefabPath, XElement partTypeStylesXml, List<XElement> modifiersXml, List<XElement> attachPointsXml)
        {
            var xml = new XElement("PartType", XmlFields.Save(this));
            xml.SetAttributeValue("prefabPath", prefabPath);
            xml.Add(new XElement("Modifiers", modifiersXml), new XElement("AttachPoints", attachPointsXml), partTypeStylesXml);
            return xml;
        }
    }

    /// <summary>
    /// The data of a designer part (a preconfigured variant of a part shown in the designer).
    /// </summary>
    [Serializable]
    public class DesignerPart
    {
        [SerializeField]
        private string _name = string.Empty;

        public DesignerPart()
        {
        }

        /// <summary>
        /// Reads a &lt;DesignerPart&gt; element (its modifiers are read separately).
        /// </summary>
        public DesignerPart(XElement designerPartXml)
        {
            XmlFields.Load(this, designerPartXml);
        }

        public string Name
        {
            get { return this._name; }
        }

        /// <summary>
        /// Adds a designer part editor script for a new part to the game object.
        /// </summary>
        public static DesignerPartEditorScript CreateEditorScript(GameObject gameObject, string partId)
        {
            var script = gameObject.AddComponent<DesignerPartEditorScript>();
            script.Data = new DesignerPart { _name = partId };
            return script;
        }

        /// <summary>
        /// Generates &lt;DesignerPart name ...&gt;&lt;Assembly&gt;&lt;Parts&gt;&lt;Part partType&gt;modifiers...
        /// </summary>
        public XElement GenerateDesignerPartXml(string partId, List<XElement> modifiersXml)
        {
            return new XElement(
                "DesignerPart",
                XmlFields.Save(this),
                new XElement("Assembly", new XElement("Parts", new XElement("Part", new XAttribute("id", 1), new XAttribute("partType", partId), modifiersXml))));
        }
    }

    /// <summary>
    /// The data of an attach point. Its name, position and rotation come from its game object when saved.
    /// </summary>
    [Serializable]
    public class AttachPoint
    {
        [SerializeField]
        private bool _allowRotation;

        [SerializeField]
        private bool _ignoreSurfaces;

        [NonSerialized]
        private string _name;

        [NonSerialized]
        private Vector3 _position;

        [NonSerialized]
        private Vector3 _rotation;

        public AttachPoint()
        {
        }

        /// <summary>
        /// Reads an &lt;AttachPoint name position rotation ...&gt; element.
        /// </summary>
        public AttachPoint(int index, XElement attachPointXml)
        {
            XmlFields.Load(this, attachPointXml);
            this._name = (string)attachPointXml.Attribute("name") ?? "AttachPoint" + index;
            this._position = ReadVector(attachPointXml, "position");
            this._rotation = ReadVector(attachPointXml, "rotation");
        }

        public bool AllowRotation
        {
            get { return this._allowRotation; }
        }

        public bool IgnoreSurfaces
        {
            get { return this._ignoreSurfaces; }
        }

        public string Name
        {
            get { return this._name; }
        }

        public Vector3 Position
        {
            get { return this._position; }
        }

        /// <summary>
        /// Gets the rotation as Euler angles in degrees.
        /// </summary>
        public Vector3 Rotation
        {
            get { return this._rotation; }
        }

        /// <summary>
        /// Generates the &lt;AttachPoint&gt; element from the data and the attach point's game object (its name,
        /// local position and local rotation). The prefab content may be null for a stock prefab.
        /// </summary>
        public XElement GenerateXml(GameObject attachPointObject, GameObject prefabContent)
        {
            Transform transform = attachPointObject.transform;
            return new XElement(
                "AttachPoint",
                new XAttribute("name", attachPointObject.name),
                new XAttribute("position", XmlFields.Format(transform.localPosition)),
                new XAttribute("rotation", XmlFields.Format(transform.localRotation.eulerAngles)),
                XmlFields.Save(this));
        }

        private static Vector3 ReadVector(XElement xml, string name)
        {
            var attribute = xml.Attribute(name);
            return attribute == null ? Vector3.zero : (Vector3)XmlFields.Parse(attribute.Value, typeof(Vector3));
        }
    }
}
