namespace ModApi.Editor.Planet {
	using ModApi.Planet;
	using UnityEditor;

	/// <summary>
	/// Custom editor for planet biomes.
	/// </summary>
	[CustomEditor(typeof(PlanetBiome))]
	public class PlanetBiomeEditor : Editor {
		/// <inheritdoc />
		public override void OnInspectorGUI() {
			// The pattern match has no effect; the body is just the default inspector.
			base.OnInspectorGUI();
			if (!(this.target is PlanetBiome planetBiome)) {
				return;
			}
		}
	}
}
