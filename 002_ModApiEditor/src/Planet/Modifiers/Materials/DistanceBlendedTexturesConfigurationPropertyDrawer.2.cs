using ModApi.Planet.Modifiers.Material;
using UnityEditor;
using UnityEngine;

namespace ModApi.Editor.Planet.Modifiers.Materials
{
    [CustomPropertyDrawer(typeof(DistanceBlendedTexturesConfiguration))]
    public class DistanceBlendedTexturesConfigurationPropertyDrawer : PropertyDrawer
    {
        public override float GetPropertyHeight(SerializedProperty property, GUIContent label)
        {
            // An expanded drawer reserves a fixed 25 lines no matter how large the array is, so
            // longer arrays draw past the reserved area.
            return property.isExpanded ? EditorGUIUtility.singleLineHeight * 25.0f : EditorGUIUtility.singleLineHeight;
        }

        public override void OnGUI(Rect position, SerializedProperty property, GUIContent label)
        {
            float lineHeight = EditorGUIUtility.singleLineHeight;

            Rect rectPosition = new Rect(position.x, position.y, position.width, lineHeight);

            property.isExpanded = EditorGUI.Foldout(rectPosition, property.isExpanded, label, true);

            if (property.isExpanded == false)
            {
                return;
            }

            // An exact type match is used, so subclasses of WaterMaterialModifier get the
            // two-column layout.
            bool isWaterMaterialModifier = property.serializedObject.targetObject.GetType() == typeof(WaterMaterialModifier);
            bool isSpecialMaterialModifier = isWaterMaterialModifier;

            using (new EditorGUI.IndentLevelScope(EditorGUI.indentLevel))
            {
                rectPosition.y += lineHeight;

                // Walks the struct's visible children in their declared order: three scalar
                // fields, then the array. Reordering the fields in
                // DistanceBlendedTexturesConfiguration breaks this layout.
                property.NextVisible(true);
                label = EditorGUI.BeginProperty(rectPosition, new GUIContent(property.displayName, property.tooltip), property);
                EditorGUI.PropertyField(rectPosition, property, label);
                EditorGUI.EndProperty();

                rectPosition.y += lineHeight;

                property.NextVisible(true);
                label = EditorGUI.BeginProperty(rectPosition, new GUIContent(property.displayName, property.tooltip), property);
                EditorGUI.PropertyField(rectPosition, property, label);
                EditorGUI.EndProperty();

                rectPosition.y += lineHeight;

                property.NextVisible(true);
                label = EditorGUI.BeginProperty(rectPosition, new GUIContent(property.displayName, property.tooltip), property);
                EditorGUI.PropertyField(rectPosition, property, label);
                EditorGUI.EndProperty();

                rectPosition.y += lineHeight;

                property.NextVisible(true);
                label = EditorGUI.BeginProperty(rectPosition, new GUIContent(property.displayName), property);
                Rect listPosition = EditorGUI.PrefixLabel(
                    new Rect(position.x, rectPosition.y, position.width, lineHeight * 8)
                    , label
                    );

                // Cancels the indent so the column offsets below are measured from listPosition.x
                // itself.
                using (new EditorGUI.IndentLevelScope(-EditorGUI.indentLevel))
                {
                    EditorGUI.LabelField(new Rect(listPosition.x, listPosition.y, 80.0f, lineHeight), "Tiling");
                    EditorGUI.LabelField(new Rect(listPosition.x + 85.0f, listPosition.y, 60.0f, lineHeight), "Strength");

                    // The "Data 1/Data 2" branch is reachable only if isSpecialMaterialModifier is
                    // ever set by something other than the water check.
                    if (isSpecialMaterialModifier)
                    {
                        if (isWaterMaterialModifier)
                        {
                            EditorGUI.LabelField(new Rect(listPosition.x + 155.0f, listPosition.y, 60.0f, lineHeight), "Speed");
                            EditorGUI.LabelField(new Rect(listPosition.x + 215.0f, listPosition.y, 60.0f, lineHeight), "Spec.");
                        }
                        else
                        {
                            EditorGUI.LabelField(new Rect(listPosition.x + 155.0f, listPosition.y, 60.0f, lineHeight), "Data 1");
                            EditorGUI.LabelField(new Rect(listPosition.x + 215.0f, listPosition.y, 60.0f, lineHeight), "Data 2");
                        }
                    }

                    // A narrow label width is set so each cell's blank " " label takes almost no
                    // room. The value is not restored afterwards and stays set for the rest of
                    // this GUI pass.
                    EditorGUIUtility.labelWidth = 20.0f;

                    for (int i = 0; i < property.arraySize; ++i)
                    {
                        rectPosition.y += lineHeight;
                        SerializedProperty arrayTermProperty = property.GetArrayElementAtIndex(i);

                        // Each element is entered with NextVisible(true). The columns follow the
                        // element's field order: tiling, strength, then the two extra values when
                        // they apply.
                        arrayTermProperty.NextVisible(true);
                        // Each cell starts 20px left of its header, which offsets the 20px label
                        // width, so the value lines up under its header.
                        rectPosition.x = listPosition.x - 20.0f;
                        rectPosition.width = 90.0f;
                        EditorGUI.BeginProperty(rectPosition, new GUIContent(arrayTermProperty.displayName, arrayTermProperty.tooltip), arrayTermProperty);
                        EditorGUI.PropertyField(rectPosition, arrayTermProperty, new GUIContent(" ", arrayTermProperty.tooltip));
                        EditorGUI.EndProperty();

                        arrayTermProperty.NextVisible(true);
                        rectPosition.x = listPosition.x + 85.0f - 20.0f;
                        rectPosition.width = 75.0f;
                        EditorGUI.BeginProperty(rectPosition, new GUIContent(arrayTermProperty.displayName, arrayTermProperty.tooltip), arrayTermProperty);
                        EditorGUI.PropertyField(rectPosition, arrayTermProperty, new GUIContent(" ", arrayTermProperty.tooltip));
                        EditorGUI.EndProperty();

                        if (isSpecialMaterialModifier)
                        {
                            arrayTermProperty.NextVisible(true);
                            rectPosition.x = listPosition.x + 155.0f - 20.0f;
                            rectPosition.width = 65.0f;
                            EditorGUI.BeginProperty(rectPosition, new GUIContent(arrayTermProperty.displayName, arrayTermProperty.tooltip), arrayTermProperty);
                            EditorGUI.PropertyField(rectPosition, arrayTermProperty, new GUIContent(" ", arrayTermProperty.tooltip));
                            EditorGUI.EndProperty();

                            arrayTermProperty.NextVisible(true);
                            rectPosition.x = listPosition.x + 215.0f - 20.0f;
                            rectPosition.width = 65.0f;
                            EditorGUI.BeginProperty(rectPosition, new GUIContent(arrayTermProperty.displayName, arrayTermProperty.tooltip), arrayTermProperty);
                            EditorGUI.PropertyField(rectPosition, arrayTermProperty, new GUIContent(" ", arrayTermProperty.tooltip));
                            EditorGUI.EndProperty();
                        }
                    }
                }
            }
        }
    }
}
