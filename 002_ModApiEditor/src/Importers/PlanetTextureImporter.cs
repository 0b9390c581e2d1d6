/*
 * Before Unity imports a texture, OnPreprocessTexture checks whether its path lies under the
 * planet terrain resources folder, matched case-insensitively. If so, it applies one fixed import
 * profile. Other textures keep their existing settings.
 */
using System;
using UnityEditor;
using UnityEngine;

namespace ModApi.Editor.Importers
{
    public class PlanetTextureImporter : AssetPostprocessor
    {
        #region Public Fields

        public const string TerrainResourcesFolder = "Assets/Resources/Planets/Textures/Terrain/";

        #endregion Public Fields

        #region Public Methods

        public void OnPreprocessTexture()
        {
            if (assetPath.StartsWith(TerrainResourcesFolder, StringComparison.OrdinalIgnoreCase))
            {
                ImportPlanetTexture();
            }
        }

        #endregion Public Methods

        #region Private Methods

        private void ImportPlanetTexture()
        {
            // Unlike the part profiles, this texture stays CPU-readable and has no mipmaps. It is
            // compressed, tiled and capped at 1024 pixels. Clearing the three platform overrides
            // lets these defaults apply on each of those platforms.
            var textureImporter = (TextureImporter)assetImporter;

            textureImporter.maxTextureSize = 1024;
            textureImporter.textureType = TextureImporterType.Default;
            textureImporter.textureShape = TextureImporterShape.Texture2D;
            textureImporter.alphaSource = TextureImporterAlphaSource.None;
            textureImporter.alphaIsTransparency = false;
            textureImporter.isReadable = true;
            textureImporter.mipmapEnabled = false;
            textureImporter.filterMode = FilterMode.Bilinear;
            textureImporter.wrapMode = TextureWrapMode.Repeat;
            textureImporter.textureCompression = TextureImporterCompression.Compressed;

            textureImporter.ClearPlatformTextureSettings("Standalone");
            textureImporter.ClearPlatformTextureSettings("iPhone");
            textureImporter.ClearPlatformTextureSettings("Android");
        }

        #endregion Private Methods
    }
}
