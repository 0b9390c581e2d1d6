/*
 * Draws PartMeshImportData in the inspector as a foldout, finding each row by its serialized field
 * name and giving each row one line height. GetPropertyHeight must count the same rows that OnGUI
 * draws. When the collider box is ticked, only the collider toggle follows the foldout; otherwise
 * anti-distortion, subpart id, one row per submesh map entry and the sort order override follow.
 * The mesh itself is not drawn.
 */
using UnityEngine;
using UnityEditor;

namespace ModApi.Editor.Craft.Parts
{
    [CustomPropertyDrawer(typeof(PartMeshImportData))]
    public class PartMeshImportDataDrawer : PropertyDrawer
    {
        public override float GetPropertyHeight(SerializedProperty property, GUIContent label)
        {
            // This parses as collider ? 2 : (5 + size). The 5 covers the foldout, collider,
            // anti-distortion, subpart id and sort order rows, so 3 submeshes give 8 lines.
            int lineCount = property.FindPropertyRelative("_isCollider").boolValue ? 2 : 5 + property.FindPropertyRelative("_submeshMap").arraySize;
            return property.isExpanded ? EditorGUIUtility.singleLineHeight * lineCount : EditorGUIUtility.singleLineHeight;
        }

        public override void OnGUI(Rect position, SerializedProperty property, GUIContent label)
        {
            float h = EditorGUIUtility.singleLineHeight;
            Rect r = new Rect(position.x, position.y, position.width, h);
            // Clicking the label also toggles the foldout. When collapsed, only this line is
            // drawn, which matches the single-line height.
            property.isExpanded = EditorGUI.Foldout(r, property.isExpanded, label, true);
            if (!property.isExpanded)
            {
                return;
            }

            using (new EditorGUI.IndentLevelScope(EditorGUI.indentLevel))
            {
                r.y += h;
                SerializedProperty propertyToDraw = property.FindPropertyRelative("_isCollider");
                // BeginProperty and EndProperty around each field give the row Unity's usual
                // prefab-override and context-menu handling.
                label = EditorGUI.BeginProperty(r, new GUIContent(propertyToDraw.displayName, propertyToDraw.tooltip), propertyToDraw);
                EditorGUI.PropertyField(r, propertyToDraw, label);
                EditorGUI.EndProperty();
                // Stopping here for colliders matches the 2-line height; the hidden fields keep
                // their values.
                if (propertyToDraw.boolValue)
                {
                    return;
                }

                r.y += h;
                propertyToDraw = property.FindPropertyRelative("_antiDistortion");
                label = EditorGUI.BeginProperty(r, new GUIContent(propertyToDraw.displayName, propertyToDraw.tooltip), propertyToDraw);
                EditorGUI.PropertyField(r, propertyToDraw, label);
                EditorGUI.EndProperty();

                r.y += h;
                propertyToDraw = property.FindPropertyRelative("_subpartId");
                label = EditorGUI.BeginProperty(r, new GUIContent(propertyToDraw.displayName, propertyToDraw.tooltip), propertyToDraw);
                EditorGUI.PropertyField(r, propertyToDraw, label);
                EditorGUI.EndProperty();

                var submeshMapArrayProperty = property.FindPropertyRelative("_submeshMap");
                for (int i = 0; i < submeshMapArrayProperty.arraySize; i++)
                {
                    var submeshMapProperty = submeshMapArrayProperty.GetArrayElementAtIndex(i);
                    r.y += h;
                    // Submesh rows are labelled by index, such as "Submesh 0", in place of array
                    // element names.
                    label = EditorGUI.BeginProperty(r, new GUIContent(string.Format("Submesh {0}", i), submeshMapProperty.tooltip), submeshMapProperty);
                    EditorGUI.PropertyField(r, submeshMapProperty, label);
                    EditorGUI.EndProperty();
                }

                r.y += h;
                propertyToDraw = property.FindPropertyRelative("_sortOrderOverride");
                label = EditorGUI.BeginProperty(r, new GUIContent(propertyToDraw.displayName, propertyToDraw.tooltip), propertyToDraw);
                EditorGUI.PropertyField(r, propertyToDraw, label);
                EditorGUI.EndProperty();
            }
        }
    }
}
