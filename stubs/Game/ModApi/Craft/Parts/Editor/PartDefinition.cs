// Stand-in for the game's API assembly (ModApi): the editor-only components and assets of part prefabs.
namespace ModApi.Craft.Parts.Editor
{
    using UnityEngine;

    /// <summary>
    /// Marks the root of a part prefab.
    /// </summary>
    public class PartDefinition : MonoBehaviour
    {
    }

    /// <summary>
    /// The asset whose inspector manages the parts of a project.
    /// </summary>
    public class PartManager : ScriptableObject
    {
    }

    /// <summary>
    /// Points a part's Prefab object to an existing (stock) prefab instead of saving its own.
    /// </summary>
    public class PartDefinitionPrefabReference : MonoBehaviour
    {
        [SerializeField]
        private string _prefabPath;

        public string PrefabPath
        {
            get { return this._prefabPath; }
            set { this._prefabPath = value; }
        }
    }

    /// <summary>
    /// A camera for viewing a part in the editor, looking at an optional focus.
    /// </summary>
    public class PartDefinitionCamera : MonoBehaviour
    {
        [SerializeField]
        private Transform _cameraFocusTransform;

        public Camera Camera
        {
            get { return this.GetComponent<Camera>(); }
        }

        public Transform CameraFocusTransform
        {
            get { return this._cameraFocusTransform; }
        }
    }

    /// <summary>
    /// Marks an object of the part prefab that is removed from the saved runtime prefab.
    /// </summary>
    public class PartDefinitionExcludeFromPrefab : MonoBehaviour
    {
    }
}

namespace ModApi.Craft.Parts.Editor.Attributes
{
    using System;

    /// <summary>
    /// Sets how a data field is shown by the part editor scripts' inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class UnityInspectorPartAttribute : Attribute
    {
        public UnityInspectorPartAttribute(int order)
        {
            this.Order = order;
        }

        public int Order { get; }

        public int Space { get; set; }

        public string Header { get; set; }

        public string HeaderTooltip { get; set; }

        public string Label { get; set; }
    }
}
