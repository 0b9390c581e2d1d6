namespace ModApi.Editor.Planet.Modifiers.VertexData {
	using System.Reflection;
	using ModApi.Planet.Modifiers.VertexData;
	using UnityEditor;
	using UnityEngine;
	using IPlanetGenerator = ModApi.PlanetStudio.IPlanetGenerator;

    /// <summary>
    /// Custom editor for vertex data noise planet modifiers.
    /// </summary>
    [CustomEditor(typeof(VertexDataNoise))]
    public class VertexDataNoiseEditor : VertexDataPlanetModifierEditor {
	    private SerializedProperty _domainWarping;
	    private FieldInfo _domainWarpingField;

	    /// <inheritdoc />
	    protected override void DrawInspectorGUI(VertexDataPlanetModifier target) {
		    var noise = (VertexDataNoise)target;
		    // Only fields for the current noise settings are listed, so the inspector changes with
		    // the chosen noise type.
		    foreach (var fieldInfo in noise.GetCurrentNoiseFields()) {
			    // A space is put before the data index field to separate it from the noise
			    // settings.
			    if (fieldInfo.Name == "_dataIndex") {
				    EditorGUILayout.Space();
			    }
				var property = this.serializedObject.FindProperty(fieldInfo.Name);
				// Fields with no serialized property are skipped rather than throwing.
				if (property != null) {
					EditorGUILayout.PropertyField(property, true);
				}
			}

			EditorGUILayout.Space();
			EditorGUILayout.Space();
			// The field is private, so it is read by reflection; a null value is replaced so the
			// loop below always has an object.
			var domainWarping = (VertexDataNoise.DomainWarping)this._domainWarpingField.GetValue(target);
			if (domainWarping == null) {
				domainWarping = new VertexDataNoise.DomainWarping();
				this._domainWarpingField.SetValue(target, domainWarping);
			}
			foreach (var fieldInfo in domainWarping.GetCurrentFields()) {
				// Properties come from _domainWarping, found in OnEnable; if that field is renamed
				// this lookup fails.
				var property = this._domainWarping.FindPropertyRelative(fieldInfo.Name);
				if (property != null) {
					EditorGUILayout.PropertyField(property);
				}
			}

			EditorGUILayout.Space();
			EditorGUILayout.Space();
			var doRegen = false;
			if (GUILayout.Button("Random Seed")) {
				noise.Randomize(ModApi.Planet.Modifiers.PlanetModifierRandomizationFlags.RandomSeed);
				doRegen = true;
			}
			if (GUILayout.Button("Randomize")) {
				noise.Randomize(ModApi.Planet.Modifiers.PlanetModifierRandomizationFlags.All);
				doRegen = true;
			}
			// Both buttons share one regen step, which only runs when a PlanetGenerator object
			// exists and requests it.
			if (doRegen) {
				var planetGenerator = GameObject.Find("PlanetGenerator");
				var planetScript = planetGenerator == null ? null : planetGenerator.GetComponent<IPlanetGenerator>();
				if (planetScript != null && planetScript.RegenOnRandomize) {
					planetScript.GeneratePlanet();
				}
			}
		}

		/// <inheritdoc />
		protected override void OnEnable() {
			base.OnEnable();
			this._domainWarping =
				this.serializedObject.FindProperty("_domainWarping");
			this._domainWarpingField =
				typeof(VertexDataNoise).GetField("_domainWarping", BindingFlags.NonPublic | BindingFlags.Instance);
		}
	}
}
