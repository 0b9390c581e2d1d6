using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace ModApi.Editor.Craft.Parts
{
    /// <summary>
    /// A custom editor for a <see cref="PartModelImportDataSet"/> object.
    /// </summary>
    [CustomEditor(typeof(PartModelImportDataSet))]
    public class PartModelImportDataSetEditor : UnityEditor.Editor
    {
        /// <summary>
        /// Implement this function to make a custom inspector.
        /// </summary>
        public override void OnInspectorGUI()
        {
            var target = this.target as PartModelImportDataSet;
            if (target == null) return;

            // The save button appears at both the top and the bottom so it can be reached in a
            // long list.
            if (GUILayout.Button("Save Changes"))
            {
                target.Apply();
            }

            EditorGUILayout.Space();
            EditorGUILayout.Space();

            // Draws the default fields, including the serialized model list.
            base.OnInspectorGUI();

            EditorGUILayout.Space();
            EditorGUILayout.Space();

            if (GUILayout.Button("Add Model"))
            {
                if (target.Models == null) target.Models = new List<PartModelImportData>();
                // The new entry starts with no model and the "[new]" placeholder until a model is
                // assigned and refreshed.
                target.Models.Add(new PartModelImportData());
            }

            EditorGUILayout.Space();
            EditorGUILayout.Space();

            if (GUILayout.Button("Save Changes"))
            {
                target.Apply();
            }

            // Commits edits made through the serialized fields drawn above.
            this.serializedObject.ApplyModifiedProperties();
        }

        /// <summary>
        /// Called when the object becomes enabled and active. 
        /// </summary>
        protected virtual void OnEnable()
        {
        }
    }
}
