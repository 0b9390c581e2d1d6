namespace TestMod
{
    using ModApi.Common;
    using ModApi.Common.Attributes;
    using ModApi.Planet.Modifiers;
    using ModApi.Planet.Modifiers.Material;
    using ModApi.Planet.Modifiers.VertexData;
    using UnityEngine;

    /// <summary>
    /// Test data: one field of each type that the mod tools' property drawers draw.
    /// </summary>
    public class DrawerFields : MonoBehaviour
    {
        public Vector2d Position2;
        public Vector2i Cell2;
        public Vector3d Position3;
        public Vector3i Cell3;
        public Vector4d Position4;
        public Quaterniond Rotation;
        public MinMaxValue Range;

        [MinMaxValue(0f, 10f)]
        public MinMaxValue Limited;

        [ReadOnlyInInspector]
        public int Locked = 7;

        public DistanceBlendedTexturesConfiguration Textures;
    }

    /// <summary>
    /// Test data: a vertex data modifier with no editor of its own and no pass field.
    /// </summary>
    public class HeightOffset : VertexDataPlanetModifier
    {
        [SerializeField]
        private float _offset = 1f;

        public override VertexDataPlanetModifierPassType Pass
        {
            get { return VertexDataPlanetModifierPassType.Height; }
        }
    }
}
