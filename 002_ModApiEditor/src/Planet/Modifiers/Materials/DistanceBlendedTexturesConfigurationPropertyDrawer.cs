using ModApi.Planet.Modifiers.Material;
using UnityEditor;
using UnityEngine;

namespace ModApi.Editor.Planet.Modifiers.Materials
{
    /// <summary>
    /// A custom, nicer property GUI for <see cref="DistanceBlendedTexturesConfiguration"/>.
    /// </summary>
    [CustomPropertyDrawer(typeof(DistanceBlendedTexturesConfiguration))]
    public class DistanceBlendedTexturesConfigurationPropertyDrawer : PropertyDrawer
    {
        /// <summary>
        /// Gets the height of the property.
        /// </summary>
        /// <param name="property">The property to get the height of.</param>
        /// <param name="label">The label shown before the property.</param>
        /// <returns>The height of the property.</returns>
        public override float GetPropertyHeight(SerializedProperty property, GUIContent label)
        {
            // When collapsed, only the foldout row is shown.
            if (!property.isExpanded)
            {
                return EditorGUIUtility.singleLineHeight;
            }

            // When expanded, the property takes up 25 lines.
            return EditorGUIUtility.singleLineHeight * 25;
        }

        /// <summary>
        /// Draws the property.
        /// </summary>
        /// <param name="position">The position to draw the property.</param>
        /// <param name="property">The property to draw.</param>
        /// <param name="label">The label to use on the property.</param>
        public override void OnGUI(Rect position, SerializedProperty property, GUIContent label)
        {
            // This height is used for the regular wider fields and for the foldout.
            float height = EditorGUIUtility.singleLineHeight;

            // First, draw the expanded/collapsed toggle.
            Rect dimensions = new Rect(position.x, position.y, position.width, height);
            // Passing true lets a click on the label toggle the foldout as well as the arrow.
            property.isExpanded = EditorGUI.Foldout(dimensions, property.isExpanded, label, true);

            // If the property isn't expanded, return out now.
            if (!property.isExpanded)
            {
                return;
            }

            // Figure out if we're drawing for a WaterMaterialModifier.
            bool isExtraDataUVz = property.serializedObject.targetObject.GetType() == typeof(WaterMaterialModifier);
            // Only exact WaterMaterialModifier targets get the two extra columns; subclasses
            // don't. Both flags always hold the same value.
            bool hasExtraData = isExtraDataUVz;

            // Now, indent and draw for real, starting with the three leading fields.
            using (new EditorGUI.IndentLevelScope(EditorGUI.indentLevel))
            {
                // Advance down one field.
                dimensions.y += height;

                // Draw the first property.
                property.NextVisible(true);
                // Fields are walked in serialized order. The first three must be the single-line
                // settings and the fourth the texture array, so reordering the fields breaks this
                // layout.
                label = EditorGUI.BeginProperty(dimensions, new GUIContent(property.displayName, property.tooltip), property);
                EditorGUI.PropertyField(dimensions, property, label);
                EditorGUI.EndProperty();

                // Advance down one field.
                dimensions.y += height;

                // Draw the second property.
                property.NextVisible(true);
                label = EditorGUI.BeginProperty(dimensions, new GUIContent(property.displayName, property.tooltip), property);
                EditorGUI.PropertyField(dimensions, property, label);
                EditorGUI.EndProperty();

                // Advance down one field.
                dimensions.y += height;

                // Draw the third property.
                property.NextVisible(true);
                label = EditorGUI.BeginProperty(dimensions, new GUIContent(property.displayName, property.tooltip), property);
                EditorGUI.PropertyField(dimensions, property, label);
                EditorGUI.EndProperty();

                // Advance down one field, to the textures.
                dimensions.y += height;

                // Draw the fourth property, the texture array, with a label area 8 lines high.
                property.NextVisible(true);
                // The label area is 8 rows tall, and the column headings sit on its first row to
                // the right of the label.
                GUIContent textureLabel = EditorGUI.BeginProperty(dimensions, new GUIContent(property.displayName), property);
                // PrefixLabel returns the rect to the right of the label. All column x offsets
                // below are measured from its x.
                Rect labelPosition = EditorGUI.PrefixLabel(new Rect(position.x, dimensions.y, position.width, height * 8), textureLabel);

                // In-scope, draw each subproperty in the texture array.
                // This is somewhat collapsed for space.
                using (new EditorGUI.IndentLevelScope(-EditorGUI.indentLevel))
                {
                    // Draw the row's headings.
                    EditorGUI.LabelField(new Rect(labelPosition.x, labelPosition.y, 80, height), "Tiling");
                    // The heading offsets 0, 85, 155 and 215 must match the field offsets used for
                    // each element below.
                    EditorGUI.LabelField(new Rect(labelPosition.x + 85, labelPosition.y, 60, height), "Strength");

                    if (hasExtraData)
                    {
                        if (isExtraDataUVz)
                        {
                            EditorGUI.LabelField(new Rect(labelPosition.x + 155, labelPosition.y, 60, height), "Speed");
                            EditorGUI.LabelField(new Rect(labelPosition.x + 215, labelPosition.y, 60, height), "Spec.");
                        }
                        else
                        {
                            EditorGUI.LabelField(new Rect(labelPosition.x + 155, labelPosition.y, 60, height), "Data 1");
                            EditorGUI.LabelField(new Rect(labelPosition.x + 215, labelPosition.y, 60, height), "Data 2");
                        }
                    }

                    // Use smaller labels for everything else, until the items are drawn.
                    float labelWidth = EditorGUIUtility.labelWidth;
                    EditorGUIUtility.labelWidth = 20;

                    // Draw the items.
                    for (int i = 0; i < property.arraySize; i++)
                    {
                        // Advance down one property, into the next array spot.
                        dimensions.y += height;
                        // Each element takes one row, starting on the row below the headings. The
                        // fixed 25-row height (foldout, three fields, headings) leaves room for 20
                        // elements.
                        SerializedProperty arrayProperty = property.GetArrayElementAtIndex(i);

                        // Step into the element's first field.
                        arrayProperty.NextVisible(true);

                        // Draw the first property, the tiling.
                        dimensions.x = labelPosition.x - 20;
                        // Each field starts 20 to the left, the label width set above, so its
                        // value lines up under its heading. Tiling, for example, is 90 wide with a
                        // 70-wide value area.
                        dimensions.width = 90;
                        EditorGUI.BeginProperty(dimensions, new GUIContent(arrayProperty.displayName, arrayProperty.tooltip), arrayProperty);
                        // A blank but non-empty label keeps the 20-wide label slot, which Unity
                        // uses as the drag area for numeric fields.
                        EditorGUI.PropertyField(dimensions, arrayProperty, new GUIContent(" ", arrayProperty.tooltip));
                        EditorGUI.EndProperty();

                        // Advance the element over.
                        arrayProperty.NextVisible(true);

                        // Draw the second property, the strength.
                        dimensions.x = labelPosition.x + 85 - 20;
                        dimensions.width = 75;
                        EditorGUI.BeginProperty(dimensions, new GUIContent(arrayProperty.displayName, arrayProperty.tooltip), arrayProperty);
                        EditorGUI.PropertyField(dimensions, arrayProperty, new GUIContent(" ", arrayProperty.tooltip));
                        EditorGUI.EndProperty();

                        // Advance the element over if we've got extra data to show.
                        if (hasExtraData)
                        {
                            // Draw the third property.
                            arrayProperty.NextVisible(true);
                            dimensions.x = labelPosition.x + 155 - 20;
                            dimensions.width = 65;
                            EditorGUI.BeginProperty(dimensions, new GUIContent(arrayProperty.displayName, arrayProperty.tooltip), arrayProperty);
                            EditorGUI.PropertyField(dimensions, arrayProperty, new GUIContent(" ", arrayProperty.tooltip));
                            EditorGUI.EndProperty();

                            // Draw the fourth property.
                            arrayProperty.NextVisible(true);
                            dimensions.x = labelPosition.x + 215 - 20;
                            dimensions.width = 65;
                            EditorGUI.BeginProperty(dimensions, new GUIContent(arrayProperty.displayName, arrayProperty.tooltip), arrayProperty);
                            EditorGUI.PropertyField(dimensions, arrayProperty, new GUIContent(" ", arrayProperty.tooltip));
                            EditorGUI.EndProperty();
                        }
                    }

                    EditorGUIUtility.labelWidth = labelWidth;
                }

                EditorGUI.EndProperty();
            }
        }
    }
}
