/*
 * Replaces the editable inspector field of a property marked with ReadOnlyInInspectorAttribute
 * with a label showing its current value as text, so this drawer offers no way to change it. The
 * value is read through the SerializedProperty accessor matching its propertyType. Integers,
 * booleans, floats and colors use ToString, strings are shown as stored, enums by display name,
 * and vectors as components in parentheses.
 */
using System;
using UnityEditor;
using UnityEngine;
using ModApi.Common.Attributes;

namespace ModApi.Editor.Common
{
    [CustomPropertyDrawer(typeof(ReadOnlyInInspectorAttribute))]
    public class ReadOnlyInInspectorPropertyDrawer : PropertyDrawer
    {
        public override void OnGUI(Rect position, SerializedProperty property, GUIContent label)
        {
            switch (property.propertyType)
            {
                case SerializedPropertyType.AnimationCurve:
                    break;
                case SerializedPropertyType.ArraySize:
                    break;
                case SerializedPropertyType.Bounds:
                    break;
                case SerializedPropertyType.Integer:
                    EditorGUI.LabelField(position, label, new GUIContent(property.intValue.ToString()));
                    break;
                case SerializedPropertyType.Boolean:
                    // Booleans come out as True or False, from bool.ToString.
                    EditorGUI.LabelField(position, label, new GUIContent(property.boolValue.ToString()));
                    break;
                case SerializedPropertyType.Float:
                    // The default float ToString picks no fixed number of decimals, so 0.25 shows
                    // as 0.25 and 3 shows as 3.
                    EditorGUI.LabelField(position, label, new GUIContent(property.floatValue.ToString()));
                    break;
                case SerializedPropertyType.String:
                    EditorGUI.LabelField(position, label, new GUIContent(property.stringValue));
                    break;
                case SerializedPropertyType.Color:
                    // Unity's Color.ToString prints RGBA with three decimals per channel, so
                    // opaque red reads RGBA(1.000, 0.000, 0.000, 1.000).
                    EditorGUI.LabelField(position, label, new GUIContent(property.colorValue.ToString()));
                    break;
                case SerializedPropertyType.ObjectReference:
                    break;                
                case SerializedPropertyType.LayerMask:
                    break;                
                case SerializedPropertyType.Enum:
                    // enumValueIndex selects from enumDisplayNames, so the label shows the
                    // inspector's nicified name, such as 'My Value' for a member MyValue, rather
                    // than the stored integer.
                    EditorGUI.LabelField(position, label, new GUIContent(property.enumDisplayNames[property.enumValueIndex]));
                    break;                
                case SerializedPropertyType.Vector2:
                    // Components are joined by commas with no spaces, so a Vector2 of (1.5, 2)
                    // reads (1.5,2). The Vector3 and Vector4 cases below follow the same pattern
                    // with three and four components.
                    EditorGUI.LabelField(position, label, new GUIContent(string.Format("({0},{1})", property.vector2Value.x, property.vector2Value.y)));
                    break;                
                case SerializedPropertyType.Vector3:
                    EditorGUI.LabelField(position, label, new GUIContent(string.Format("({0},{1},{2})", property.vector3Value.x, property.vector3Value.y, property.vector3Value.z)));
                    break;                
                case SerializedPropertyType.Vector4:
                    EditorGUI.LabelField(position, label, new GUIContent(string.Format("({0},{1},{2},{3})", property.vector4Value.x, property.vector4Value.y, property.vector4Value.z, property.vector4Value.w)));
                    break;                
                case SerializedPropertyType.Rect:
                    break;                
                case SerializedPropertyType.Character:
                    EditorGUI.LabelField(position, label, new GUIContent(property.stringValue));
                    break;                
                case SerializedPropertyType.Generic:
                    break;                
                case SerializedPropertyType.Gradient:
                    break;
                case SerializedPropertyType.Quaternion:
                    break;
                default:
                    break;
            }
        }
    }
}
