using System;
using System.Collections;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace ModApi.Editor.Math
{
    /// <summary>
    /// A property drawer that can show the double and integer vector types in a sane way.
    /// </summary>
    [CustomPropertyDrawer(typeof(Vector2d))]
    [CustomPropertyDrawer(typeof(Vector2i))]
    [CustomPropertyDrawer(typeof(Vector3d))]
    [CustomPropertyDrawer(typeof(Vector3i))]
    [CustomPropertyDrawer(typeof(Vector4d))]
    [CustomPropertyDrawer(typeof(Quaterniond))]
    public class VectorPropertyDrawer : PropertyDrawer
    {
        /// <summary>
        /// Field counts stored for each vector type.
        /// </summary>
        private static Dictionary<string, int> _fieldCounts = new Dictionary<string, int>();

        /// <summary>
        /// Called to draw a vector.
        /// </summary>
        /// <param name="position">The position to draw the vector.</param>
        /// <param name="property">The property to draw.</param>
        /// <param name="label">The label drawn before the property.</param>
        public override void OnGUI(Rect position, SerializedProperty property, GUIContent label)
        {
            // Figure out how many fields will be in this Vector.
            int fieldCount = GetFieldCount(property);

            // Use the prefix label for the label, with the vector fields after.
            Rect rect = EditorGUI.PrefixLabel(position, label);

            // Shrink the labels and divide the width between all fields.
            EditorGUIUtility.labelWidth = 14f;
            // The width is shared equally between fields. For example, a 300-wide area for a
            // Vector3d gives 100 per field.
            float fieldWidth = rect.width / fieldCount;
            // Below 185 total width, the per-field labels are dropped to leave room for the
            // values.
            bool isCompact = rect.width < 185.0f;
            rect.width /= fieldCount;

            // Go over each field in the Vector, drawing them as we go. Respect nested fields to show subfields of vectors within vectors.
            using (new EditorGUI.IndentLevelScope(-EditorGUI.indentLevel))
            {
                for (int i = 0; i < fieldCount; i++)
                {
                    // This stops early if there are fewer visible properties than counted, instead
                    // of drawing past the vector.
                    if (!property.NextVisible(true))
                    {
                        break;
                    }
                    label = EditorGUI.BeginProperty(rect, new GUIContent(property.displayName), property);
                    EditorGUI.PropertyField(rect, property, isCompact ? GUIContent.none : label);
                    EditorGUI.EndProperty();

                    // Advance the rect over for the next field.
                    rect.x += fieldWidth;
                }
            }
        }

        /// <summary>
        /// Gets the number of fields in this vector.
        /// </summary>
        /// <param name="property">The property to get.</param>
        /// <returns>The number of fields in this vector.</returns>
        private static int GetFieldCount(SerializedProperty property)
        {
            int fieldCount;
            // The count is cached per property type name for the rest of the editor session. This
            // assumes every property of that type has the same number of fields.
            if (!_fieldCounts.TryGetValue(property.type, out fieldCount))
            {
                // A copy is enumerated so the property that OnGUI walks next isn't moved.
                IEnumerator copy = property.Copy().GetEnumerator();
                while (copy.MoveNext())
                {
                    fieldCount++;
                }
                _fieldCounts[property.type] = fieldCount;
            }
            return fieldCount;
        }
    }
}
