/*
 * Replaces the default inspector for ModData assets with a single centered Edit button that opens
 * the mod builder window, padded by three separators above and below. None of the asset's fields
 * are drawn here, so all editing of the mod's contents happens in that window.
 */
namespace ModApi.Editor
{
    using Dorteria.ModTools.Editor;
    using UnityEditor;
    using UnityEngine;

    /// <inheritdoc />
    /// <summary>
    /// Provides an editor for <see cref="ModData"/> objects.
    /// </summary>
    [CustomEditor(typeof(ModData))]
    public class ModDataEditor : Editor
    {
        /// <inheritdoc />
        public override void OnInspectorGUI()
        {
            EditorGUILayout.Separator();
            EditorGUILayout.Separator();
            EditorGUILayout.Separator();

            EditorGUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();

            // GetWindow returns the open window of that type or creates one, so repeated clicks
            // reuse a single builder window.
            if (GUILayout.Button("Edit", GUILayout.Width(60)))
            {
                EditorWindow window = EditorWindow.GetWindow(typeof(ModBuilderWindow));
                if (window != null)
                {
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
