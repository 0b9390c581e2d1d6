/*
 * Unity inspector for PartDefinitionStyles that finds three of the object's serialized properties
 * when enabled; with no OnInspectorGUI override here, drawing falls to the base Editor.
 */
using ModApi.Craft.Parts.Styles.Editor;
using UnityEditor;
using UnityEngine;

namespace ModApi.Editor.Craft.Parts.Styles
{
    [CustomEditor(typeof(ModApi.Craft.Parts.Styles.Editor.PartDefinitionStyles))]
    public class PartDefinitionStylesEditor : UnityEditor.Editor
    {
        private string _createNewSubpartName;
        private SerializedProperty _stylesShareHeader;
        private SerializedProperty _styleSubparts;
        private SerializedProperty _subpartsSharePartStyle;

        protected virtual void OnEnable()
        {
            // nameof yields the field's own name, so each lookup expects a serialized field of
            // exactly that name on the inspected object.
            _subpartsSharePartStyle = serializedObject.FindProperty(nameof(_subpartsSharePartStyle));
            _stylesShareHeader = serializedObject.FindProperty(nameof(_stylesShareHeader));
            _styleSubparts = serializedObject.FindProperty(nameof(_styleSubparts));
        }
    }
}
