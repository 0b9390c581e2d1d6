namespace ModApi.Editor {
    using UnityEditor;
    using UnityEngine;

    /// <summary>
    /// Provides an editor for the mod data component.
    /// </summary>
    [CustomEditor(typeof(ModData))]
    public class ModDataEditor : Editor {
        /// <inheritdoc />
        public override void OnInspectorGUI() {
            // Three separators above and below give the lone Edit button some padding.
            EditorGUILayout.Separator();
            EditorGUILayout.Separator();
            EditorGUILayout.Separator();
            EditorGUILayout.BeginHorizontal();
            // Flexible space on both sides centres the 60 pixel button.
            GUILayout.FlexibleSpace();
            if (GUILayout.Button("Edit", GUILayout.Width(60.0f))) {
                // GetWindow opens the builder window if it is not already open and reuses it if it
                // is.
                var window = EditorWindow.GetWindow(typeof(ModBuilderWindow));
                if (window != null) {
                    window.Show();
                    window.Focus();
                }
            }
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();
            EditorGUILayout.Separator();
            EditorGUILayout.Separator();
            EditorGUILayout.Separator();
        }
    }
}
