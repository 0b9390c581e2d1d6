// Stand-in for the game's API assembly (ModApi): part styles, texture styles and style extensions with their XML.
namespace ModApi.Craft.Parts.Styles.Editor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using UnityEditor;
    using UnityEngine;

    /// <summary>
    /// The subparts of a part and their style sets, on the PartStyles object of a part prefab.
    /// </summary>
    public class PartDefinitionStyles : MonoBehaviour
    {
        [SerializeField]
        private bool _subpartsSharePartStyle;

        [SerializeField]
        private bool _stylesShareHeader;

        [SerializeField]
        private List<PartDefinitionSubpart> _styleSubparts = new List<PartDefinitionSubpart>();

        public List<PartDefinitionSubpart> StyleSubparts
        {
            get { return this._styleSubparts; }
        }

        /// <summary>
        /// Generates &lt;SubpartTypes&gt;&lt;SubpartType index xmlName displayName/&gt;... for the part type XML.
        /// </summary>
        public XElement GeneratePartTypeStylesXml()
        {
            return new XElement(
                "SubpartTypes",
                this._styleSubparts.Select((x, i) => new XElement(
                    "SubpartType",
                    new XAttribute("index", i),
                    new XAttribute("xmlName", x.XmlName ?? string.Empty),
                    new XAttribute("displayName", x.DisplayName ?? string.Empty))));
        }

        /// <summary>
        /// Generates &lt;PartStyles subpartsSharePartStyle stylesShareHeader&gt; with one
        /// &lt;SubpartStyles subpartIndex&gt;&lt;Style id displayName&gt;... per subpart. A style holds a
        /// &lt;Data key value/&gt; per data key of its set and a &lt;TextureStyle id/&gt; per texture style.
        /// </summary>
        public XElement GeneratePartStylesXml()
        {
            var xml = new XElement(
                "PartStyles",
                new XAttribute("subpartsSharePartStyle", this._subpartsSharePartStyle),
                new XAttribute("stylesShareHeader", this._stylesShareHeader));
            for (int i = 0; i < this._styleSubparts.Count; i++)
            {
                PartStyleSetDefinition set = this._styleSubparts[i].Styles;
                xml.Add(new XElement(
                    "SubpartStyles",
                    new XAttribute("subpartIndex", i),
                    set == null ? null : set.Styles.Select(x => x.CreateXml(set.DataKeys))));
            }

            return xml;
        }

        /// <summary>
        /// Replaces the subparts and their style sets with those of a &lt;PartStyles&gt; element, naming the subparts
        /// after the part type's subpart types.
        /// </summary>
        public void Load(PartType partType, XElement partStylesXml)
        {
            foreach (PartStyleSetDefinition set in this.GetComponentsInChildren<PartStyleSetDefinition>(true))
            {
                if (set.gameObject != this.gameObject)
                {
                    DestroyImmediate(set.gameObject);
                }
            }

            this._styleSubparts.Clear();
            this._subpartsSharePartStyle = (bool?)partStylesXml.Attribute("subpartsSharePartStyle") ?? false;
            this._stylesShareHeader = (bool?)partStylesXml.Attribute("stylesShareHeader") ?? false;

            List<PartTextureStyleDefinition> textureStyles = AssetDatabase.FindAssets("t:" + nameof(PartTextureStyleDefinition))
                .Select(x => AssetDatabase.LoadAssetAtPath<PartTextureStyleDefinition>(AssetDatabase.GUIDToAssetPath(x)))
                .Where(x => x != null)
                .ToList();

            foreach (XElement subpartXml in partStylesXml.Elements("SubpartStyles"))
            {
                int index = (int?)subpartXml.Attribute("subpartIndex") ?? 0;
                SubpartType subpartType = partType.SubpartTypes.FirstOrDefault(x => x.Index == index);
                string displayName = string.IsNullOrEmpty(subpartType?.DisplayName) ? (index == 0 ? "Part" : "Subpart" + index) : subpartType.DisplayName;

                PartStyleSetDefinition set = PartStyleSetDefinition.Create(new GameObject(displayName));
                set.transform.SetParent(this.transform, false);
                foreach (XElement styleXml in subpartXml.Elements("Style"))
                {
                    PartStyleDefinition style = PartStyleDefinition.Create((string)styleXml.Attribute("id"), (string)styleXml.Attribute("displayName"));
                    foreach (XElement dataXml in styleXml.Elements("Data"))
                    {
                        string key = (string)dataXml.Attribute("key");
                        if (!set.DataKeys.Contains(key))
                        {
                            set.DataKeys.Add(key);
                        }
                    }

                    style.DataValues.AddRange(set.DataKeys.Select(k => (string)styleXml.Elements("Data").FirstOrDefault(x => (string)x.Attribute("key") == k)?.Attribute("value") ?? string.Empty));
                    style.Textures.AddRange(styleXml.Elements("TextureStyle")
                        .Select(x => textureStyles.FirstOrDefault(t => t.Id == (string)x.Attribute("id")))
                        .Where(x => x != null));
                    set.Styles.Add(style);
                }

                foreach (PartStyleDefinition style in set.Styles)
                {
                    while (style.DataValues.Count < set.DataKeys.Count)
                    {
                        style.DataValues.Add(string.Empty);
                    }
                }

                this._styleSubparts.Add(new PartDefinitionSubpart(subpartType?.XmlName ?? string.Empty, displayName, set));
            }
        }
    }

    /// <summary>
    /// A subpart of a part: its XML name, display name and style set.
    /// </summary>
    [Serializable]
    public class PartDefinitionSubpart
    {
        [SerializeField]
        private string _xmlName;

        [SerializeField]
        private string _displayName;

        [SerializeField]
        private PartStyleSetDefinition _styles;

        public PartDefinitionSubpart()
        {
        }

        public PartDefinitionSubpart(string xmlName, string displayName, PartStyleSetDefinition styles)
        {
            this._xmlName = xmlName;
            this._displayName = displayName;
            this._styles = styles;
        }

        public string DisplayName
        {
            get { return this._displayName; }
        }

        public PartStyleSetDefinition Styles
        {
            get { return this._styles; }
        }

        public string XmlName
        {
            get { return this._xmlName; }
        }
    }

    /// <summary>
    /// A set of part styles sharing the same data keys.
    /// </summary>
    public class PartStyleSetDefinition : MonoBehaviour
    {
        [SerializeField]
        private List<string> _dataKeys = new List<string>();

        [SerializeField]
        private List<PartStyleDefinition> _styles = new List<PartStyleDefinition>();

        public List<string> DataKeys
        {
            get { return this._dataKeys; }
        }

        public List<PartStyleDefinition> Styles
        {
            get { return this._styles; }
        }

        /// <summary>
        /// Adds a style set to the game object.
        /// </summary>
        public static PartStyleSetDefinition Create(GameObject gameObject)
        {
            return gameObject.AddComponent<PartStyleSetDefinition>();
        }
    }

    /// <summary>
    /// A part style: id, display name, one value per data key of its set, and the texture styles it allows.
    /// </summary>
    [Serializable]
    public class PartStyleDefinition
    {
        [SerializeField]
        private string _id;

        [SerializeField]
        private string _displayName;

        [SerializeField]
        private List<string> _dataValues = new List<string>();

        [SerializeField]
        private List<PartTextureStyleDefinition> _textures = new List<PartTextureStyleDefinition>();

        public List<string> DataValues
        {
            get { return this._dataValues; }
        }

        public string Id
        {
            get { return this._id; }
        }

        public List<PartTextureStyleDefinition> Textures
        {
            get { return this._textures; }
        }

        public static PartStyleDefinition Create(string id, string displayName)
        {
            return new PartStyleDefinition { _id = id, _displayName = displayName };
        }

        /// <summary>
        /// Creates &lt;Style id displayName&gt; with a &lt;Data key value/&gt; per key and a &lt;TextureStyle id/&gt;
        /// per texture style.
        /// </summary>
        internal XElement CreateXml(List<string> dataKeys)
        {
            return new XElement(
                "Style",
                new XAttribute("id", this._id ?? string.Empty),
                new XAttribute("displayName", this._displayName ?? string.Empty),
                dataKeys.Select((k, i) => new XElement("Data", new XAttribute("key", k ?? string.Empty), new XAttribute("value", i < this._dataValues.Count ? this._dataValues[i] ?? string.Empty : string.Empty))),
                this._textures.Where(x => x != null).Select(x => new XElement("TextureStyle", new XAttribute("id", x.Id ?? string.Empty))));
        }
    }

    /// <summary>
    /// A texture style: a detail texture and a normal map that can be applied to parts.
    /// </summary>
    public class PartTextureStyleDefinition : ScriptableObject
    {
        [SerializeField]
        private string _id;

        [SerializeField]
        private string _displayName;

        [SerializeField]
        private Texture2D _detailTexture;

        [SerializeField]
        private Texture2D _normalMapTexture;

        public Texture2D DetailTexture
        {
            get { return this._detailTexture; }
        }

        public string DisplayName
        {
            get { return this._displayName; }
        }

        public string Id
        {
            get { return this._id; }
        }

        public Texture2D NormalMapTexture
        {
            get { return this._normalMapTexture; }
        }

        /// <summary>
        /// Creates &lt;TextureStyle id displayName detail normalMap/&gt; (the textures by asset name).
        /// </summary>
        public XElement CreateXml()
        {
            return new XElement(
                "TextureStyle",
                new XAttribute("id", this._id ?? string.Empty),
                new XAttribute("displayName", this._displayName ?? string.Empty),
                this._detailTexture == null ? null : new XAttribute("detail", this._detailTexture.name),
                this._normalMapTexture == null ? null : new XAttribute("normalMap", this._normalMapTexture.name));
        }
    }

    /// <summary>
    /// Adds texture styles to a style of an existing part's subpart.
    /// </summary>
    public class PartStyleExtension : ScriptableObject
    {
        [SerializeField]
        private string _partId;

        [SerializeField]
        private int _subpartIndex;

        [SerializeField]
        private string _styleId;

        [SerializeField]
        private List<PartTextureStyleDefinition> _textureStyles = new List<PartTextureStyleDefinition>();

        public List<PartTextureStyleDefinition> TextureStyles
        {
            get { return this._textureStyles; }
        }

        /// <summary>
        /// Creates &lt;PartStyleExtension partId subpartIndex styleId&gt;&lt;TextureStyle id/&gt;...
        /// </summary>
        public XElement CreateXml()
        {
            return new XElement(
                "PartStyleExtension",
                new XAttribute("partId", this._partId ?? string.Empty),
                new XAttribute("subpartIndex", this._subpartIndex),
                new XAttribute("styleId", this._styleId ?? string.Empty),
                this._textureStyles.Where(x => x != null).Select(x => new XElement("TextureStyle", new XAttribute("id", x.Id ?? string.Empty))));
        }
    }
}
