namespace ModApi.Editor.Planet {
	using System;
	using System.Linq;
	using ModApi.Planet;
	using ModApi.Planet.Modifiers;
	using UnityEditor;
	using UnityEngine;

	/// <summary>
	/// Custom editor for planet terrain data scripts.
	/// </summary>
	[CustomEditor(typeof(PlanetTerrainDataScript), true, isFallback = true)]
	public class PlanetTerrainDataScriptEditor : Editor {
		private SerializedProperty _randomOptionsProperty;
		private SerializedProperty _randomIgnoreListProperty;

		/// <inheritdoc />
		public override void OnInspectorGUI() {
			if (!(this.target is PlanetTerrainDataScript planetData)) {
				return;
			}

			this.serializedObject.Update();
			var property = serializedObject.GetIterator();
			var enterChildren = true;

			// Only the first step enters children; later steps stay at top level, and
			// PropertyField with true draws the nested fields.
			while (property.NextVisible(enterChildren)) {
				enterChildren = false;
				SerializedProperty currentProperty = property;
				// The randomisation fields are skipped here so they are drawn once, together,
				// below the Add Biome button.
				if (currentProperty.name == this._randomOptionsProperty.name ||
				    currentProperty.name == this._randomIgnoreListProperty.name) {
					continue;
				}

				EditorGUILayout.PropertyField(currentProperty, true);
			}

			EditorGUILayout.Space();
			EditorGUILayout.Space();
			if (GUILayout.Button("Add Biome")) {
				var biomeObject = new GameObject("New Biome", typeof(PlanetBiome));
				// New biomes go under the first child of the terrain object, so that child must
				// exist or GetChild throws.
				biomeObject.transform.SetParent(planetData.transform.GetChild(0), false);
				Selection.activeGameObject = biomeObject;
			}

			EditorGUILayout.Space();
			EditorGUILayout.Space();
			EditorGUILayout.Space();
			EditorGUILayout.PropertyField(this._randomOptionsProperty, true);
			EditorGUILayout.PropertyField(this._randomIgnoreListProperty, true);
			EditorGUILayout.Space();
			// Edits are applied before randomising, so the options and ignore list just changed
			// are the ones used.
			this.serializedObject.ApplyModifiedProperties();

			if (GUILayout.Button("Randomize")) {
				var ignoreList = planetData.RandomizationIgnoreList;
				var modifiers = planetData.GetComponentsInChildren<PlanetModifier>();
				for (var i = 0; i < modifiers.Length; ++i) {
					PlanetModifier modifier = modifiers[i];
					// Modifiers that cannot randomise, or are in the ignore list, keep their
					// current values.
					if (modifier.SupportsRandomization && !ignoreList.Contains(modifier)) {
						modifier.Randomize(planetData.RandomizationOptions);
					}
				}

				// Regeneration happens only if an object named exactly "PlanetGenerator" exists
				// and its generator asks to regen on randomise.
				var planetGenerator = GameObject.Find("PlanetGenerator");
				var planetScript = planetGenerator == null ? null : planetGenerator.GetComponent<ModApi.PlanetStudio.IPlanetGenerator>();
				if (planetScript != null && planetScript.RegenOnRandomize) {
					planetScript.GeneratePlanet();
				}
			}
		}

		/// <inheritdoc />
		protected virtual void OnEnable() {
			this._randomOptionsProperty =
				this.serializedObject.FindProperty("_randomizationOptions");
			this._randomIgnoreListProperty =
				this.serializedObject.FindProperty("_randomizationIgnoreList");
		}
	}
}
