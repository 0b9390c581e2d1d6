namespace ModApi.Editor.Planet.Modifiers.VertexData {
	using ModApi.Planet.Modifiers.VertexData;
	using UnityEditor;
	using UnityEditorInternal;
	using UnityEngine;
	using IPlanetGenerator = ModApi.PlanetStudio.IPlanetGenerator;

	/// <summary>
	/// Custom editor for color bands.
	/// </summary>
	[CustomEditor(typeof(ColorBands))]
	public class ColorBandsEditor : VertexDataPlanetModifierEditor {
		private SerializedProperty _dataIndexProperty;
		private SerializedProperty _minInputValueProperty;
		private SerializedProperty _maxInputValueProperty;
		private SerializedProperty _colorBandsProperty;
		private ReorderableList _colorBandsList;
		private SerializedProperty _randomColorBandsInputProperty;
		private ReorderableList _randomColorBandsList;
		private bool _colorBandsFoldout;
		private bool _randomBandsFoldout;

		/// <inheritdoc />
		protected override void DrawInspectorGUI(VertexDataPlanetModifier target) {
			EditorGUILayout.PropertyField(_dataIndexProperty, true);
			EditorGUILayout.PropertyField(_minInputValueProperty, true);
			EditorGUILayout.PropertyField(_maxInputValueProperty, true);
			EditorGUILayout.Space();
			EditorGUILayout.Space();
			// Foldout state lives in the editor instance only, so it resets when the inspector is
			// rebuilt.
			_colorBandsFoldout = EditorGUILayout.Foldout(_colorBandsFoldout, "Color Bands", true);
			if (_colorBandsFoldout) {
				this._colorBandsList.DoLayoutList();
			}
			EditorGUILayout.Space();
			EditorGUILayout.Space();
			_randomBandsFoldout = EditorGUILayout.Foldout(_randomBandsFoldout, "Random Color Bands Generation", true);
			if (_randomBandsFoldout) {
				this._randomColorBandsList.DoLayoutList();
				if (GUILayout.Button("Generate Random Color Bands")) {
					((ColorBands)target).GenerateRandomBands();
					var planetGenerator = GameObject.Find("PlanetGenerator");
					var planetScript = planetGenerator == null ? null : planetGenerator.GetComponent<IPlanetGenerator>();
					if (planetScript != null && planetScript.RegenOnRandomize) {
						planetScript.GeneratePlanet();
					}
				}
			}
		}

		/// <inheritdoc />
		protected override void OnEnable() {
			base.OnEnable();
			this._dataIndexProperty = this.serializedObject.FindProperty("_dataIndex");
			this._minInputValueProperty = this.serializedObject.FindProperty("_minInputValue");
			this._maxInputValueProperty = this.serializedObject.FindProperty("_maxInputValue");
			this._colorBandsProperty = this.serializedObject.FindProperty("_colorBands");
			this._randomColorBandsInputProperty = this.serializedObject.FindProperty("_randomColorBandsInput");

			// Arguments enable dragging, header, add and remove buttons.
			this._colorBandsList = new ReorderableList(this.serializedObject, this._colorBandsProperty, true, true, true, true) {
				drawHeaderCallback = (Rect rect) => { EditorGUI.LabelField(rect, "Color Bands"); },
				drawElementCallback = this.DrawColorBandElement
			};

			this._randomColorBandsList = new ReorderableList(this.serializedObject, this._randomColorBandsInputProperty, true, true, true, true) {
				drawHeaderCallback = (Rect rect) => { EditorGUI.LabelField(rect, "Random Color Bands"); },
				elementHeightCallback = (int index) => { return EditorGUIUtility.singleLineHeight * 5 + 12.0f; },
				drawElementCallback = this.DrawRandomColorBandElement
			};

		}

		private void DrawColorBandElement(Rect rect, int index, bool isActive, bool isFocused) {
			var element = this._colorBandsList.serializedProperty.GetArrayElementAtIndex(index);
			// The colour takes the width left after three 40 pixel weight fields; 124 leaves a 4
			// pixel gap before the first.
			EditorGUI.PropertyField(
				new Rect(rect.x, rect.y, rect.width - 124, rect.height - 2),
				element.FindPropertyRelative("Color"), GUIContent.none
			);
			// Weight fields sit right to left at offsets 120, 80 and 40 from the right edge, each
			// 40 wide.
			EditorGUI.PropertyField(
				new Rect(rect.x + rect.width - 120, rect.y, 40, rect.height - 2),
				element.FindPropertyRelative("LowerBlendWeight"), GUIContent.none
			);
			EditorGUI.PropertyField(
				new Rect(rect.x + rect.width - 80, rect.y, 40, rect.height - 2),
				element.FindPropertyRelative("CoreWeight"), GUIContent.none
			);
			EditorGUI.PropertyField(
				new Rect(rect.x + rect.width - 40, rect.y, 40, rect.height - 2),
				element.FindPropertyRelative("UpperBlendWeight"), GUIContent.none
			);
		}

		private void DrawRandomColorBandElement(Rect rect, int index, bool isActive, bool isFocused) {
			var element = this._randomColorBandsList.serializedProperty.GetArrayElementAtIndex(index);
			var lineHeight = EditorGUIUtility.singleLineHeight;
			// Row n starts at n line heights plus 2 * (n + 1) pixels, matching the height from
			// elementHeightCallback.
			EditorGUI.PropertyField(
				new Rect(rect.x, rect.y + 2, rect.width, lineHeight),
				element.FindPropertyRelative("Color")
			);
			EditorGUI.PropertyField(
				new Rect(rect.x, rect.y + lineHeight + 4, rect.width, lineHeight),
				element.FindPropertyRelative("HsvVariance")
			);
			EditorGUI.PropertyField(
				new Rect(rect.x, rect.y + (lineHeight * 2) + 6, rect.width, lineHeight),
				element.FindPropertyRelative("CoreWeightRange")
			);
			EditorGUI.PropertyField(
				new Rect(rect.x, rect.y + (lineHeight * 3) + 8, rect.width, lineHeight),
				element.FindPropertyRelative("BlendWeightRange")
			);
			EditorGUI.PropertyField(
				new Rect(rect.x, rect.y + (lineHeight * 4) + 10, rect.width, lineHeight),
				element.FindPropertyRelative("BandCountRange")
			);
		}
	}
}
