namespace ModApi.Editor {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using Dorteria.ModTools.Attributes;
    using Dorteria.ModTools.Editor;
    using ModApi.Craft.Parts;
    using ModApi.Craft.Parts.Styles.Editor;
    using UnityEditor;
    using UnityEngine;

    /// <summary>
    /// Represents the data for a mod.
    /// </summary>
    public class ModData : ModDataBase {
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
        [Tooltip("The persistent objects to be included in the mod. " +
                 "These are instantiated when the game loads and are not destroyed until the game ends.")]
        private List<GameObject> _persistentObjects = null;

        [SerializeField]
        [HideInspectorLabel]
        [Tooltip("The UI resource databases to be included in the mod. " +
                 "These database assets may link to many more assets that will automatically be included in the mod.")]
        private List<ScriptableObject> _uiResourceDatabases = null;

        public List<DesignerPartCategory> PartCategories => this._partCategories;

        /// <summary>
        /// Gets the list of parts to include in the mod.
        /// </summary>
        public List<TextAsset> Parts => this._parts;

        /// <summary>
        /// Gets the list of part style extensions to include in the mod.
        /// </summary>
        public List<PartStyleExtension> PartStyleExtensions => this._partStyleExtensions;

        /// <summary>
        /// Gets the list of part texture styles to include in the mod.
        /// </summary>
        public List<PartTextureStyleDefinition> PartTextureStyles => this._partTextureStyles;

        /// <summary>
        /// Gets the list of persistent objects to include in the mod.
        /// Persistent objects are instantiated when the game loads and are not destroyed until the game ends.
        /// </summary>
        public List<GameObject> PersistentObjects => this._persistentObjects;

        /// <summary>
        /// Gets the list of UI resource databases to include in the mod. These database assets may link to many
        /// more resources that will automatically be included in the mod.
        /// </summary>
        public List<ScriptableObject> UIResourceDatabases => this._uiResourceDatabases;

        /// <inheritdoc />
        public override ModDataBase.SerializedPropertiesBase GetSerializedProperties(SerializedObject serializedObject) {
            return new SerializedProperties(serializedObject);
        }

        /// <summary>
        /// This function searches for and adds to the current mod's list of UI resources all
        /// XmlLayoutCustomResourceDatabase assets that have more than one entry in them.
        /// </summary>
        public void RefreshUIResourceDatabases() {
            if (_uiResourceDatabases == null) {
                _uiResourceDatabases = new List<ScriptableObject>();
            }
            else {
                // The list is cleared and rebuilt, so anything added by hand is dropped on every
                // refresh.
                _uiResourceDatabases.Clear();
            }

            // Only databases with more than one entry are kept; an asset with zero or one entry is
            // skipped.
            var guids = AssetDatabase.FindAssets($"t:XmlLayoutCustomResourceDatabase").ToList();
            var filenames = guids.Select(x => AssetDatabase.GUIDToAssetPath(x)).ToList();
            foreach (var filename in filenames) {
                var scriptableObject = AssetDatabase.LoadAssetAtPath<ScriptableObject>(filename);
                var serializedObject = new SerializedObject(scriptableObject);
                // "entries" must match the serialized field name in the database type;
                // FindProperty returns null if it is renamed.
                var size = serializedObject.FindProperty("entries").arraySize;
                if (size > 1) {
                    _uiResourceDatabases.Add(scriptableObject);
                }
            }
        }

        protected override void OnValidate() {
            base.OnValidate();

            // Lists are cleaned up and sorted before the XML check, so removal by index below runs
            // on the final ordering.
            CleanupAndSortList(ref _parts);
            CleanupAndSortList(ref _persistentObjects);

            // Part files must have a root of Part, DesignerParts or DesignerPart; any other root,
            // or text that does not parse, drops the asset from the list.
            VerifyXmlList(_parts, new List<string> { "Part", "DesignerParts", "DesignerPart" }, "parts");
        }

        private static void VerifyXmlList(List<TextAsset> list, List<string> rootElementNames, string listName) {
            // Walking backwards keeps the remaining indices valid when RemoveAt shifts later items
            // down.
            for (var index = list.Count - 1; index >= 0; index--) {
                var remove = false;
                try {
                    var xml = list[index];
                    // Empty slots are left in place for the user to fill rather than removed.
                    if (xml == null) {
                        continue;
                    }

                    var document = XDocument.Parse(xml.text);
                    if (!rootElementNames.Contains(document.Root.Name.LocalName)) {
                        remove = true;
                    }
                }
                catch (Exception e) {
                    Debug.LogException(e);
                    remove = true;
                }

                if (remove) {
                    // The path is read before RemoveAt, while the index still points at the
                    // rejected asset.
                    var assetPath = AssetDatabase.GetAssetPath(list[index]);
                    Debug.Log($"Removing asset '{assetPath}' from {listName} list because it is not valid " +
                              $"{string.Join(",", rootElementNames.Select(x => '\'' + x + '\''))} XML.");
                    list.RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// The strings passed to FindProperty must match the private field names above; a rename
        /// leaves the property null.
        /// </summary>
        public new class SerializedProperties : ModDataBase.SerializedPropertiesBase {
            public SerializedProperties(SerializedObject serializedObject) : base(serializedObject) {
                var obj = serializedObject;
                this.PersistentObjects = obj.FindProperty("_persistentObjects");
                this.Parts = obj.FindProperty("_parts");
                this.PartCategories = obj.FindProperty("_partCategories");
                this.PartTextureStyles = obj.FindProperty("_partTextureStyles");
                this.PartStyleExtensions = obj.FindProperty("_partStyleExtensions");
                this.UIResourceDatabases = obj.FindProperty("_uiResourceDatabases");
            }

            public SerializedProperty PartCategories { get; }

            public SerializedProperty Parts { get; }

            public SerializedProperty PartStyleExtensions { get; }

            public SerializedProperty PartTextureStyles { get; }

            public SerializedProperty PersistentObjects { get; }

            public SerializedProperty UIResourceDatabases { get; }
        }
    }
}
