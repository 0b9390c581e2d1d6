// Stand-in for the game's API assembly (ModApi): planet material modifiers and their distance-blended textures.
namespace ModApi.Planet.Modifiers.Material
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Textures blended by view distance: three blend settings, then the texture layers.
    /// </summary>
    [Serializable]
    public class DistanceBlendedTexturesConfiguration
    {
        [SerializeField]
        private float _blendStartDistance = 100f;

        [SerializeField]
        private float _blendEndDistance = 1000f;

        [SerializeField]
        private float _blendExponent = 1f;

        [SerializeField]
        private List<TextureLayer> _textures = new List<TextureLayer>();

        /// <summary>
        /// One texture layer: tiling and strength, plus speed and specular used by water.
        /// </summary>
        [Serializable]
        public class TextureLayer
        {
            public float Tiling = 1f;
            public float Strength = 1f;
            public float Speed;
            public float Specular;
        }
    }

    /// <summary>
    /// Configures the water material of a planet.
    /// </summary>
    public class WaterMaterialModifier : PlanetModifier
    {
        [SerializeField]
        private DistanceBlendedTexturesConfiguration _normalMaps = new DistanceBlendedTexturesConfiguration();
    }
}
