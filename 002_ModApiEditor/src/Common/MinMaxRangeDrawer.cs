/*
 * Draws a MinMaxValue field on one row: the prefix label, then its MinValue and MaxValue children
 * as two Min and Max fields. BeginProperty/EndProperty wrap the whole value.
 */
using UnityEditor;
using UnityEngine;

namespace ModApi.Editor.Common
{
    [CustomPropertyDrawer(typeof(ModApi.Common.MinMaxValue))]
    public class MinMaxRangeDrawer : PropertyDrawer
    {
        public override void OnGUI(Rect position, SerializedProperty property, GUIContent label)
        {
            var minProperty = property.FindPropertyRelative("MinValue");
            var maxProperty = property.FindPropertyRelative("MaxValue");

            label = EditorGUI.BeginProperty(position, label, property);
            position = EditorGUI.PrefixLabel(position, label);

            int indentLevel = EditorGUI.indentLevel;
            EditorGUI.indentLevel = 0;

            EditorGUIUtility.labelWidth = 30f;

            // Each field gets half the space after the label, minus 5, which leaves a 10-unit gap.
            // For example, 200 units give two 95-wide fields, with the second starting at x + 105.
            position.width = position.width * 0.5f - 5f;
            EditorGUI.PropertyField(position, minProperty, new GUIContent("Min"));

            position.x += position.width + 10f;
            EditorGUI.PropertyField(position, maxProperty, new GUIContent("Max"));

            EditorGUIUtility.labelWidth = 0f;
            EditorGUI.indentLevel = indentLevel;

            EditorGUI.EndProperty();
        }
    }
}
