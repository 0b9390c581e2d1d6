/*
 * Draws a MinMaxValue marked with MinMaxValueAttribute over two rows. The first row holds Min and
 * Max number fields. The second holds a min-max slider bounded by the attribute's limits, with
 * those limits printed at each end. Edits from either row are clamped into the limits before being
 * written back. On any other property type it draws nothing and only logs a warning.
 */
using ModApi.Common.Attributes;
using UnityEditor;
using UnityEngine;

namespace ModApi.Editor.Common
{
    [CustomPropertyDrawer(typeof(MinMaxValueAttribute))]
    public class MinMaxRangeSliderDrawer : PropertyDrawer
    {
        /// <summary>
        /// Adds 16 to the default single-line height so that OnGUI can split the rect into two
        /// equal rows, each h = height / 2 tall.
        /// </summary>
        public override float GetPropertyHeight(SerializedProperty property, GUIContent label)
        {
            return base.GetPropertyHeight(property, label) + 16f;
        }

        public override void OnGUI(Rect position, SerializedProperty property, GUIContent label)
        {
            if (property.type != "MinMaxValue")
                Debug.LogWarning("Use only with MinMaxValue type");
            else
            {
                MinMaxValueAttribute attr = attribute as MinMaxValueAttribute;
                var minProperty = property.FindPropertyRelative("MinValue");
                var maxProperty = property.FindPropertyRelative("MaxValue");
                Rect content = EditorGUI.IndentedRect(position);

                int indentLevel = EditorGUI.indentLevel;
                float h = position.height * 0.5f;

                EditorGUI.BeginProperty(content, label, property);
                Rect r0 = EditorGUI.PrefixLabel(position, label);
                EditorGUI.indentLevel = 0;
                EditorGUIUtility.labelWidth = 30f;
                EditorGUI.BeginChangeCheck();
                r0.height = h;
                r0.width = r0.width * 0.5f - 5f;

                EditorGUI.PropertyField(r0, minProperty, new GUIContent("Min"));
                r0.x += r0.width + 10f;
                EditorGUI.PropertyField(r0, maxProperty, new GUIContent("Max"));

                EditorGUI.LabelField(new Rect(content.x + 12f, content.y + h, 24f, h), attr.MinValue.ToString());
                EditorGUI.LabelField(new Rect(content.x + content.width - 24f, content.y + h, 24f, h), attr.MaxValue.ToString(), GUIStyles.RightAlignLabel);
     

                float vMin = minProperty.floatValue;
                float vMax = maxProperty.floatValue;

                // The slider starts 42 units right of the indented rect and is 72 units narrower.
                // This leaves room for the 24-wide limit labels at x + 12 and at the right edge.
                EditorGUI.MinMaxSlider(new Rect(content.x + 30f + 12f, position.y + h, content.width - 60f - 12f, h), ref vMin, ref vMax, attr.MinValue, attr.MaxValue);

                if (EditorGUI.EndChangeCheck())
                {
                    // Both clamps use the values read before either is written. With limits 0..10,
                    // vMin 7 and vMax 4, min becomes clamp(7, 0, 4) = 4 and max becomes clamp(4,
                    // 7, 10) = 7, so crossed values end up swapped and stay within the limits.
                    minProperty.floatValue = Mathf.Clamp(vMin, attr.MinValue, Mathf.Min(vMax, attr.MaxValue));
                    maxProperty.floatValue = Mathf.Clamp(vMax, Mathf.Max(vMin, attr.MinValue), attr.MaxValue);
                }

                EditorGUI.EndProperty();
                EditorGUIUtility.labelWidth = 0f;
                EditorGUI.indentLevel = indentLevel;
            }

        }

        private static readonly CustomGUIStyles GUIStyles = new CustomGUIStyles();

        private class CustomGUIStyles
        {
            public CustomGUIStyles()
            {
                // Copies the default label style so that right-aligning the upper-limit text
                // leaves EditorStyles.label itself unchanged.
                RightAlignLabel = new GUIStyle(EditorStyles.label) { alignment = TextAnchor.MiddleRight };
            }

            public GUIStyle RightAlignLabel { get; private set; }
        }

    }
}
