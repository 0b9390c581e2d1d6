namespace ModApi.Editor.Planet
{
    using ModApi.Planet;
    using UnityEditor;

    /// <summary>
    /// Represents the editor for the <see cref="PlanetBiome"/> class.
    /// </summary>
    [CustomEditor(typeof(PlanetBiome))]
    public class PlanetBiomeEditor : Editor
    {
        /// <inheritdoc />
        public override void OnInspectorGUI()
        {
            // Draws the default inspector; biomes get no extra controls here.
            base.OnInspectorGUI();
            PlanetBiome target = this.target as PlanetBiome;
            if (target == null)
            {
                return;
            }
        }
    }
}
