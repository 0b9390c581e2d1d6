/*
 * Custom inspector for the ColorBands vertex data modifier. OnEnable finds the serialized fields
 * by name and builds two reorderable lists: one for explicit color bands, drawn as a single row
 * per element, and one for random band generation inputs, drawn as five stacked fields.
 * DrawInspectorGUI, which the base editor invokes, shows the data index and input range fields,
 * then each list behind its own foldout. The generate button rebuilds the bands directly on the
 * target and, if an open designer allows it, regenerates the celestial body preview.
 */
namespace ModApi.Editor.Planet.Modifiers.VertexData
{
    using System;
    using ModApi.Planet.Modifiers.VertexData;
    using UnityEditor;
    using UnityEditorInternal;
    using UnityEngine;

    /// <summary>
    /// Represents the editor for the <see cref="ColorBands"/> class.
    /// </summary>
    [CustomEditor(typeof(ColorBands))]
    public class ColorBandsEditor : VertexDataPlanetModifierEditor
    {
        /// <summary>
        /// Foldout states live only in this editor instance, so both sections start closed whenever
        /// the editor is recreated.
        /// </summary>
        private bool _colorBandsFoldout;
        private ReorderableList _colorBandsList;
        private SerializedProperty _colorBandsProperty;
        private SerializedProperty _dataIndexProperty;
        private SerializedProperty _maxInputValueProperty;
        private SerializedProperty _minInputValueProperty;
        private bool _randomBandsFoldout;
        private SerializedProperty _randomColorBandsInputProperty;
        private ReorderableList _randomColorBandsList;

        /// <inheritdoc />
        protected override void DrawInspectorGUI(VertexDataPlanetModifier target)
        {
            EditorGUILayout.PropertyField(this._dataIndexProperty, true);
            EditorGUILayout.PropertyField(this._minInputValueProperty, true);
            EditorGUILayout.PropertyField(this._maxInputValueProperty, true);

            EditorGUILayout.Space();
            EditorGUILayout.Space();

            // The assignment inside the condition stores the new foldout state and tests it in one
            // step. Passing true lets a click on the label toggle the foldout as well.
            if ((this._colorBandsFoldout = EditorGUILayout.Foldout(this._colorBandsFoldout, "Color Bands", true)))
            {
                this._colorBandsList.DoLayoutList();
            }

            EditorGUILayout.Space();
            EditorGUILayout.Space();

            if ((this._randomBandsFoldout = EditorGUILayout.Foldout(this._randomBandsFoldout, "Random Color Bands Generation", true)))
            {
                this._randomColorBandsList.DoLayoutList();

                // The button calls GenerateRandomBands on the target object itself rather than
                // editing through the serialized properties.
                if (GUILayout.Button("Generate Random Color Bands"))
                {
                    ((ColorBands)target).GenerateRandomBands();
                    // Regeneration happens only when a designer exists and has its
                    // regenerate-on-randomize option set; both flags passed to ViewCelestialBody
                    // are false.
                    ModApi.PlanetStudio.ICelestialBodyDesigner designer = ModApi.PlanetStudio.PlanetStudioBase.Instance.CelestialBodyDesigner;
                    if (designer != null && designer.RegenOnRandomize)
                    {
                        designer.ViewCelestialBody(false, false).Log();
                    }
                }
            }
        }

        /// <inheritdoc />
        protected override void OnEnable()
        {
            base.OnEnable();

            this._dataIndexProperty = this.serializedObject.FindProperty("_dataIndex");
            this._minInputValueProperty = this.serializedObject.FindProperty("_minInputValue");
            this._maxInputValueProperty = this.serializedObject.FindProperty("_maxInputValue");

            this._colorBandsProperty = this.serializedObject.FindProperty("_colorBands");
            this._randomColorBandsInputProperty = this.serializedObject.FindProperty("_randomColorBandsInput");

            // The four true arguments make the list draggable and show its header, add button and
            // remove button.
            this._colorBandsList = new ReorderableList(this.serializedObject, this._colorBandsProperty, true, true, true, true)
            {
                drawHeaderCallback = rect => EditorGUI.LabelField(rect, "Color Bands"),
                drawElementCallback = this.DrawColorBandElement
            };

            // Five line heights plus 12 pixels: the five fields and their 2-pixel gaps use 5 line
            // heights plus 10 pixels, leaving 2 pixels below the last field.
            this._randomColorBandsList = new ReorderableList(this.serializedObject, this._randomColorBandsInputProperty, true, true, true, true)
            {
                drawHeaderCallback = rect => EditorGUI.LabelField(rect, "Random Color Bands"),
                elementHeightCallback = index => 12f + EditorGUIUtility.singleLineHeight * 5f,
                drawElementCallback = this.DrawRandomColorBandElement
            };
        }

        /// <summary>
        /// Lays out one band on one unlabeled row. The color field takes the row width minus 124
        /// pixels, and three 40-pixel weight fields sit at offsets of 120, 80 and 40 pixels from
        /// the right edge. For a 300-pixel row, the color spans 176 pixels and the weights start at
        /// 180, 220 and 260. Each field is 2 pixels shorter than the row.
        /// </summary>
        private void DrawColorBandElement(Rect rect, int index, bool isActive, bool isFocused)
        {
            SerializedProperty elementProperty = this._colorBandsList.serializedProperty.GetArrayElementAtIndex(index);

            EditorGUI.PropertyField(new Rect(rect.x, rect.y, rect.width - 124, rect.height - 2),
                elementProperty.FindPropertyRelative("Color"), GUIContent.none);
            EditorGUI.PropertyField(new Rect(rect.x + rect.width - 120, rect.y, 40, rect.height - 2),
                elementProperty.FindPropertyRelative("LowerBlendWeight"), GUIContent.none);
            EditorGUI.PropertyField(new Rect(rect.x + rect.width - 80, rect.y, 40, rect.height - 2),
                elementProperty.FindPropertyRelative("CoreWeight"), GUIContent.none);
            EditorGUI.PropertyField(new Rect(rect.x + rect.width - 40, rect.y, 40, rect.height - 2),
                elementProperty.FindPropertyRelative("UpperBlendWeight"), GUIContent.none);
        }

        /// <summary>
        /// Stacks five labeled fields, where field n (counting from 0) starts n line heights plus
        /// (n+1)*2 pixels down. With an 18-pixel line height, the fields start at 2, 22, 42, 62 and
        /// 82.
        /// </summary>
        private void DrawRandomColorBandElement(Rect rect, int index, bool isActive, bool isFocused)
        {
            SerializedProperty elementProperty = this._randomColorBandsList.serializedProperty.GetArrayElementAtIndex(index);

            // This gap is counted in the list's elementHeightCallback, so changing it means
            // changing that 12-pixel allowance too.
            const int Space = 2;
            float singleLineHeight = EditorGUIUtility.singleLineHeight;

            EditorGUI.PropertyField(new Rect(rect.x, rect.y + Space, rect.width, singleLineHeight),
                elementProperty.FindPropertyRelative("Color"));
            EditorGUI.PropertyField(new Rect(rect.x, rect.y + singleLineHeight + Space * 2, rect.width, singleLineHeight),
                elementProperty.FindPropertyRelative("HsvVariance"));
            EditorGUI.PropertyField(new Rect(rect.x, rect.y + singleLineHeight * 2 + Space * 3, rect.width, singleLineHeight),
                elementProperty.FindPropertyRelative("CoreWeightRange"));
            EditorGUI.PropertyField(new Rect(rect.x, rect.y + singleLineHeight * 3 + Space * 4, rect.width, singleLineHeight),
                elementProperty.FindPropertyRelative("BlendWeightRange"));
            EditorGUI.PropertyField(new Rect(rect.x, rect.y + singleLineHeight * 4 + Space * 5, rect.width, singleLineHeight),
                elementProperty.FindPropertyRelative("BandCountRange"));
        }
    }
}
