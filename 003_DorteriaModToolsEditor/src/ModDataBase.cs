using System;
using System.Collections.Generic;
using System.Linq;
using Dorteria.ModTools.Attributes;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Dorteria.ModTools.Editor
{
    /// <summary>
    /// The data of a mod built with the mod builder window: its description and the assets it
    /// includes. The window keeps it at Assets/ModData.asset.
    /// </summary>
    public abstract class ModDataBase : ScriptableObject
    {
        [SerializeField]
        [Tooltip("The unique name of the mod.")]
        private string _name = string.Empty;

        [SerializeField]
        [Tooltip("The author of the mod.")]
        private string _author = string.Empty;

        [SerializeField]
        [Tooltip("The version of the mod.")]
        private string _version = string.Empty;

        [SerializeField]
        [Tooltip("The description of the mod.")]
        private string _description = string.Empty;

        [SerializeField]
        [HideInspectorLabel]
        [Tooltip("The prefabs to be included in the mod.")]
        private List<GameObject> _prefabs = new List<GameObject>();

        [SerializeField]
        [HideInspectorLabel]
        [Tooltip("Any other assets to be included in the mod.")]
        private List<Object> _otherAssets = new List<Object>();

        [SerializeField]
        [HideInspectorLabel]
        [Tooltip("The project's assemblies, staged as text assets when the mod is saved.")]
        private List<TextAsset> _assemblies = new List<TextAsset>();

        /// <summary>
        /// Gets the name of the mod.
        /// </summary>
        public string Name
        {
            get { return this._name; }
            internal set { this._name = value; }
        }

        /// <summary>
        /// Gets the author of the mod.
        /// </summary>
        public string Author
        {
            get { return this._author; }
            internal set { this._author = value; }
        }

        /// <summary>
        /// Gets the version of the mod.
        /// </summary>
        public string Version
        {
            get { return this._version; }
            internal set { this._version = value; }
        }

        /// <summary>
        /// Gets the description of the mod.
        /// </summary>
        public string Description
        {
            get { return this._description; }
            internal set { this._description = value; }
        }

        /// <summary>
        /// Gets the prefabs to be included in the mod.
        /// </summary>
        public List<GameObject> Prefabs
        {
            get { return this._prefabs; }
        }

        /// <summary>
        /// Gets the other assets to be included in the mod.
        /// </summary>
        public List<Object> OtherAssets
        {
            get { return this._otherAssets; }
        }

        /// <summary>
        /// Gets the staged assembly assets of the mod. The list is filled when the mod is saved.
        /// </summary>
        public List<TextAsset> Assemblies
        {
            get { return this._assemblies; }
        }

        /// <summary>
        /// Gets the serialized properties of the mod data, wrapping the specified serialized object.
        /// </summary>
        /// <param name="serializedObject">The serialized object of this mod data.</param>
        /// <returns>The serialized properties.</returns>
        public abstract SerializedPropertiesBase GetSerializedProperties(SerializedObject serializedObject);

        /// <summary>
        /// Drops duplicate entries from the list and sorts it by asset path. A null list is
        /// replaced by an empty one. Null entries stay, at the end of the list, so a slot just
        /// added in the inspector keeps its place until an asset is put in it.
        /// </summary>
        /// <typeparam name="TItem">The type of the list items.</typeparam>
        /// <param name="list">The list.</param>
        protected static void CleanupAndSortList<TItem>(ref List<TItem> list) where TItem : Object
        {
            if (list == null)
            {
                list = new List<TItem>();
                return;
            }

            // Unity's == treats a destroyed object as null, so such entries count as null here.
            List<TItem> items = list.Where(x => x != null).Distinct()
                .OrderBy(x => AssetDatabase.GetAssetPath(x), StringComparer.Ordinal)
                .ThenBy(x => x.name, StringComparer.Ordinal)
                .ToList();
            items.AddRange(list.Where(x => x == null));
            list.Clear();
            list.AddRange(items);
        }

        /// <summary>
        /// Verifies that the contents of this object are valid.
        /// </summary>
        protected virtual void OnValidate()
        {
            CleanupAndSortList(ref this._prefabs);
            CleanupAndSortList(ref this._otherAssets);
            CleanupAndSortList(ref this._assemblies);
        }

        /// <summary>
        /// A serialization wrapper for <see cref="ModDataBase"/>.
        /// </summary>
        public class SerializedPropertiesBase
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="SerializedPropertiesBase"/> class
            /// wrapping the specified serialized object.
            /// </summary>
            /// <param name="serializedObject">The serialized object to wrap.</param>
            public SerializedPropertiesBase(SerializedObject serializedObject)
            {
                this.Name = serializedObject.FindProperty(nameof(ModDataBase._name));
                this.Author = serializedObject.FindProperty(nameof(ModDataBase._author));
                this.Version = serializedObject.FindProperty(nameof(ModDataBase._version));
                this.Description = serializedObject.FindProperty(nameof(ModDataBase._description));
                this.Prefabs = serializedObject.FindProperty(nameof(ModDataBase._prefabs));
                this.OtherAssets = serializedObject.FindProperty(nameof(ModDataBase._otherAssets));
                this.Assemblies = serializedObject.FindProperty(nameof(ModDataBase._assemblies));
            }

            /// <summary>
            /// Gets the property with the name <see cref="_name"/>.
            /// </summary>
            public SerializedProperty Name { get; }

            /// <summary>
            /// Gets the property with the name <see cref="_author"/>.
            /// </summary>
            public SerializedProperty Author { get; }

            /// <summary>
            /// Gets the property with the name <see cref="_version"/>.
            /// </summary>
            public SerializedProperty Version { get; }

            /// <summary>
            /// Gets the property with the name <see cref="_description"/>.
            /// </summary>
            public SerializedProperty Description { get; }

            /// <summary>
            /// Gets the property with the name <see cref="_prefabs"/>.
            /// </summary>
            public SerializedProperty Prefabs { get; }

            /// <summary>
            /// Gets the property with the name <see cref="_otherAssets"/>.
            /// </summary>
            public SerializedProperty OtherAssets { get; }

            /// <summary>
            /// Gets the property with the name <see cref="_assemblies"/>.
            /// </summary>
            public SerializedProperty Assemblies { get; }
        }
    }
}
