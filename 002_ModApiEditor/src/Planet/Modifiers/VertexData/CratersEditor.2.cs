namespace ModApi.Editor.Planet.Modifiers.VertexData {
	using System.Collections.Generic;
	using ModApi.Planet.Modifiers.VertexData;
	using UnityEditor;
	using UnityEngine;

	/// <summary>
	/// Editor for <see cref="Craters"/>.
	/// </summary>
	[CustomEditor(typeof(Craters))]
	public class CratersEditor : VertexDataNoiseEditor {
		private List<SerializedProperty> _craterProperties;
		private bool _craterNoiseFoldout;

		/// <inheritdoc />
		protected override void DrawInspectorGUI(VertexDataPlanetModifier target) {
			// Crater fields are drawn first; the inherited noise fields sit under the foldout,
			// closed by default.
			foreach (var property in this._craterProperties) {
				EditorGUILayout.PropertyField(property, true);
			}

			EditorGUILayout.Space();

			this._craterNoiseFoldout = EditorGUILayout.Foldout(this._craterNoiseFoldout, "Crater Noise");
			if (this._craterNoiseFoldout) {
				base.DrawInspectorGUI(target);
			}
		}

		/// <inheritdoc />
		protected override void OnEnable() {
			base.OnEnable();
			this._craterProperties = new List<SerializedProperty>();
			var craterType = typeof(Craters);
			// False is passed so only the fields of Craters itself are collected, not the
			// inherited noise fields drawn by the base.
			GetSerializeableProperties(craterType, false, this._craterProperties);
		}
	}
}
