using System.Collections;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace ModApi.Editor.Math
{
    [CustomPropertyDrawer(typeof(Vector2i))]
    [CustomPropertyDrawer(typeof(Vector2d))]
    [CustomPropertyDrawer(typeof(Vector3i))]
    [CustomPropertyDrawer(typeof(Vector3d))]
    [CustomPropertyDrawer(typeof(Vector4d))]
    [CustomPropertyDrawer(typeof(Quaterniond))]
    public class VectorPropertyDrawer : PropertyDrawer
    {
        #region Private Fields

        /// <summary>
        /// Holds the field count per serialized type name, so each vector type is counted only
        /// once.
        /// </summary>
        private static Dictionary<string, int> _fieldCounts = new Dictionary<string, int>();

        #endregion Private Fields

        #region Public Methods

        public override void OnGUI(Rect position, SerializedProperty property, GUIContent label)
        {
            int fieldCount = GetFieldCount(property);
            position = EditorGUI.PrefixLabel(position, label);
            EditorGUIUtility.labelWidth = 14.0f;

            // Each field gets an equal share of the width. For example, 300px across 3 fields
            // gives each field 100px.
            float shortenedOffset = position.width / fieldCount;
            // Below 185px the x/y/z labels are hidden so the numbers still fit.
            bool shortenLabel = position.width < 185.0f;

            position.width /= fieldCount;

            using (new EditorGUI.IndentLevelScope(-EditorGUI.indentLevel))
            {
                for (int i = 0; i < fieldCount; ++i)
                {
                    if (property.NextVisible(true) == false)
                    {
                        break;
                    }

                    label = EditorGUI.BeginProperty(position, new GUIContent(property.displayName), property);
                    EditorGUI.PropertyField(position, property, shortenLabel ? GUIContent.none : label);
                    EditorGUI.EndProperty();
                    position.x += shortenedOffset;
                }
            }
        }

        #endregion Public Methods

        #region Private Methods

        private static int GetFieldCount(SerializedProperty property)
        {
            int fieldCount;

            if (_fieldCounts.TryGetValue(property.type, out fieldCount))
            {
                return fieldCount;
            }

            // Iterates a copy so the caller's property is not moved. The count is every property
            // the enumerator visits under it.
            IEnumerator iterator = property.Copy().GetEnumerator();

            while (iterator.MoveNext())
            {
                ++fieldCount;
            }

            _fieldCounts[property.type] = fieldCount;

            return fieldCount;
        }

        #endregion Private Methods
    }
}
