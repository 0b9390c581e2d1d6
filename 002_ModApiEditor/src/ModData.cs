namespace ModApi.Editor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using Dorteria.ModTools;
    using Dorteria.ModTools.Attributes;
    using Dorteria.ModTools.Editor;
    using ModApi.Craft.Parts;
    using ModApi.Craft.Parts.Styles.Editor;
    using UnityEditor;
    using UnityEngine;

    /// <summary>
    /// Defines the data associated with a mod built with the mod tools.
    /// </summary>
    public class ModData : ModDataBase
    {
        /// <summary>
        /// Gets the designer part categories to be included in the mod.
        /// </summary>
        public List<DesignerPartCategory> PartCategories
        {
            // Returns the serialized list itself, not a copy, so callers edit the mod data
            // directly. The other list properties work the same way.
            get { return this._partCategories; }
        }

        /// <summary>
        /// Gets the parts to be included in the mod.
        /// </summary>
        public List<TextAsset> Parts
        {
            get { return this._parts; }
        }

        /// <summary>
        /// Gets the part style extension to be included in the mod.
        /// </summary>
        public List<PartStyleExtension> PartStyleExtensions
        {
            get { return this._partStyleExtensions; }
        }

        /// <summary>
        /// Gets the part texture styles to be included in the mod.
        /// </summary>
        public List<PartTextureStyleDefinition> PartTextureStyles
        {
            get { return this._partTextureStyles; }
        }

        /// <summary>
        /// Gets the persistent objects to be included in the mod. These are instantiated when the game loads and
        /// are not destroyed until the game ends.
        /// </summary>
        public List<GameObject> PersistentObjects
        {
            get { return this._persistentObjects; }
        }

        /// <summary>
        /// Gets the UI resource databases to be included in the mod.  These databases may link to many more
        /// assets that will automatically be included in the mod.
        /// </summary>
        public List<ScriptableObject> UIResourceDatabases
        {
            get { return this._uiResourceDatabases; }
        }

        /// <summary>
        /// Gets the various properties of the mod that can be serialized as part of the tools.
        /// </summary>
        /// <param name="serializedObject">The serialized object.</param>
        /// <returns>The serialized properties.</returns>
        public override SerializedPropertiesBase GetSerializedProperties(SerializedObject serializedObject)
        {
            // The wrapper looks up each list field by name, so the serialized object is expected
            // to hold a ModData.
            return new SerializedProperties(serializedObject);
        }

        /// <summary>
        /// Searches for all UI resource databases and adds them to the <see cref="UIResourceDatabases"/> list.
        /// </summary>
        public void RefreshUIResourceDatabases()
        {
            // The existing list is reused and cleared, so repeated refreshes replace its contents
            // instead of appending duplicates.
            if (this._uiResourceDatabases == null)
            {
                this._uiResourceDatabases = new List<ScriptableObject>();
            }
            else
            {
                this._uiResourceDatabases.Clear();
            }

            // FindAssets returns the GUID of every project asset of the named type, and each GUID
            // is turned into a path for loading.
            List<string> assetPaths = AssetDatabase.FindAssets("t:XmlLayoutCustomResourceDatabase")
                .Select(x => AssetDatabase.GUIDToAssetPath(x)).ToList();
            foreach (string assetPath in assetPaths)
            {
                ScriptableObject resourcesDatabase = AssetDatabase.LoadAssetAtPath<ScriptableObject>(assetPath);
                SerializedObject serializedDatabase = new SerializedObject(resourcesDatabase);
                // This lookup depends on the database type keeping a serialized field named
                // 'entries'. Starting a mod puts a help file in each database's folder, so a
                // database with one entry holds none of the mod's own resources.
                int arraySize = serializedDatabase.FindProperty("entries").arraySize;
                if (arraySize > 1)
                {
                    this._uiResourceDatabases.Add(resourcesDatabase);
                }
            }
        }

        /// <summary>
        /// Verifies that the contents of this object are valid.
        /// </summary>
        protected override void OnValidate()
        {
            base.OnValidate();
            // Cleanup runs before the XML check. The check then removes any remaining part that
            // fails to parse or has an unexpected root.
            CleanupAndSortList(ref this._parts);
            CleanupAndSortList(ref this._persistentObjects);
            // Part files are kept only when their root element is Part, DesignerParts or
            // DesignerPart.
            VerifyXmlList(this._parts, new List<string> { "Part", "DesignerParts", "DesignerPart" }, "parts");
        }

        private static void VerifyXmlList(List<TextAsset> list, List<string> rootElementNames, string listName)
        {
            // Walks backwards so that RemoveAt does not shift entries that have not been checked
            // yet.
            for (var i = list.Count - 1; i >= 0; i--)
            {
                bool removed = false;

                try
                {
                    TextAsset asset = list[i];
                    // Null entries are skipped and stay in the list.
                    if (asset == null)
                    {
                        continue;
                    }

                    // Empty or malformed text makes Parse throw. The catch logs it and removes the
                    // entry. LocalName below ignores any XML namespace on the root.
                    XDocument document = XDocument.Parse(asset.text);
                    if (!rootElementNames.Contains(document.Root.Name.LocalName))
                    {
                        removed = true;
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    removed = true;
                }

                if (removed)
                {
                    // The path is read before RemoveAt, while list[i] still refers to the rejected
                    // asset.
                    string path = AssetDatabase.GetAssetPath(list[i]);
                    Debug.Log("Removing asset '" + path + "' from " + listName + " list because it is not valid " +
                        string.Join(",", rootElementNames.Select(x => "'" + x + "'")) + " XML.");
                    list.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// SerializedProperties finds these fields through nameof, so a rename changes the property
        /// path the tools use.
        /// </summary>
        [SerializeField]
        [HideInspectorLabel]
        [Tooltip("The designer part categories to be included in the mod.")]
        private List<DesignerPartCategory> _partCategories = null;

        [SerializeField]
        [HideInspectorLabel]
        [Tooltip("The parts to be included in the mod.")]
        private List<TextAsset> _parts = null;

        [SerializeField]
        [HideInspectorLabel]
        [Tooltip("The part style extensions to be included in the mod.")]
        private List<PartStyleExtension> _partStyleExtensions = null;

        [SerializeField]
        [HideInspectorLabel]
        [Tooltip("The part texture styles to be included in the mod.")]
        private List<PartTextureStyleDefinition> _partTextureStyles = null;

        [SerializeField]
        [HideInspectorLabel]
        [Tooltip("The persistent objects to be included in the mod. These are instantiated when the game loads and are not destroyed until the game ends.")]
        private List<GameObject> _persistentObjects = null;

        [SerializeField]
        [HideInspectorLabel]
        [Tooltip("The UI resource databases to be included in the mod. These database assets may link to many more assets that will automatically be included in the mod.")]
        private List<ScriptableObject> _uiResourceDatabases = null;

        /// <summary>
        /// A serialization wrapper for <see cref="ModData"/>.
        /// </summary>
        public class SerializedProperties : SerializedPropertiesBase
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="SerializedProperties"/> class
            /// wrapping the specified serialized object.
            /// </summary>
            /// <param name="serializedObject">The serialized object to wrap.</param>
            public SerializedProperties(SerializedObject serializedObject)
                : base(serializedObject)
            {
                // nameof keeps these lookups in step with the private field names at compile time.
                this.PersistentObjects = serializedObject.FindProperty(nameof(ModData._persistentObjects));
                this.Parts = serializedObject.FindProperty(nameof(ModData._parts));
                this.PartCategories = serializedObject.FindProperty(nameof(ModData._partCategories));
                this.PartTextureStyles = serializedObject.FindProperty(nameof(ModData._partTextureStyles));
                this.PartStyleExtensions = serializedObject.FindProperty(nameof(ModData._partStyleExtensions));
                this.UIResourceDatabases = serializedObject.FindProperty(nameof(ModData._uiResourceDatabases));
            }

            /// <summary>
            /// Gets the property with the name <see cref="_partCategories"/>.
            /// </summary>
            public SerializedProperty PartCategories { get; }

            /// <summary>
            /// Gets the property with the name <see cref="_parts"/>.
            /// </summary>
            public SerializedProperty Parts { get; }

            /// <summary>
            /// Gets the property with the name <see cref="_partStyleExtensions"/>.
            /// </summary>
            public SerializedProperty PartStyleExtensions { get; }

            /// <summary>
            /// Gets the property with the name <see cref="_partTextureStyles"/>.
            /// </summary>
            public SerializedProperty PartTextureStyles { get; }

            /// <summary>
            /// Gets the property with the name <see cref="_persistentObjects"/>.
            /// </summary>
            public SerializedProperty PersistentObjects { get; }

            /// <summary>
            /// Gets the property with the name <see cref="_uiResourceDatabases"/>.
            /// </summary>
            public SerializedProperty UIResourceDatabases { get; }
        }
    }
}
