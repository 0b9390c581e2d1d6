/*
 * Before Unity imports a texture, OnPreprocessTexture checks whether the path lies under either
 * part-texture root, matched case-insensitively, and routes it by the name that follows the root
 * to a fixed detail-map or normal-map import profile. Both profiles cast the current importer to
 * TextureImporter, write their settings, and clear the Standalone, iPhone and Android overrides so
 * the defaults govern those platforms. Textures under neither root, or without either prefix, keep
 * their existing settings.
 */
using System;
using UnityEditor;
using UnityEngine;

namespace ModApi.Editor.Importers
{
    public class PartTextureImporter : AssetPostprocessor
    {
        #region Public Fields

        public const string ContentFolder = "Assets/Content/Craft/Parts/Textures/";

        public const string ResourcesFolder = "Assets/Resources/Craft/Parts/Textures/";

        #endregion Public Fields

        #region Public Methods

        public void OnPreprocessTexture()
        {
            if (assetPath.StartsWith(ContentFolder, StringComparison.OrdinalIgnoreCase))
            {
                // The matched root is passed on so ImportPartTexture strips exactly that prefix's
                // length from assetPath.
                ImportPartTexture(ContentFolder);
            }
            else if (assetPath.StartsWith(ResourcesFolder, StringComparison.OrdinalIgnoreCase))
            {
                ImportPartTexture(ResourcesFolder);
            }
        }

        #endregion Public Methods

        #region Private Methods

        private void ImportDetailTexture()
        {
            // The profile sets linear colour (sRGB off), no alpha, mipmaps and tiling, capped at
            // 1024 pixels. The cast holds because Unity calls OnPreprocessTexture only for texture
            // imports.
            var textureImporter = (TextureImporter) assetImporter;

            textureImporter.maxTextureSize                = 1024;
            textureImporter.textureType                   = TextureImporterType.Default;
            textureImporter.textureShape                  = TextureImporterShape.Texture2D;
            textureImporter.sRGBTexture                   = false;
            textureImporter.alphaSource                   = TextureImporterAlphaSource.None;
            textureImporter.alphaIsTransparency           = false;
            textureImporter.isReadable                    = false;
            textureImporter.mipmapEnabled                 = true;
            textureImporter.filterMode                    = FilterMode.Bilinear;
            textureImporter.wrapMode                      = TextureWrapMode.Repeat;
            textureImporter.textureCompression            = TextureImporterCompression.Compressed;

            // Removing the per-platform overrides makes the default settings above apply on these
            // three platforms too.
            textureImporter.ClearPlatformTextureSettings("Standalone");
            textureImporter.ClearPlatformTextureSettings("iPhone");
            textureImporter.ClearPlatformTextureSettings("Android");
        }

        private void ImportNormalMapTexture()
        {
            var textureImporter = (TextureImporter)assetImporter;

            textureImporter.maxTextureSize = 1024;
            textureImporter.textureType = TextureImporterType.NormalMap;
            textureImporter.textureShape = TextureImporterShape.Texture2D;
            textureImporter.sRGBTexture = false;
            // The source is treated as a grayscale height map and converted to normals, with 0.25
            // scaling the bump strength. CompressedHQ keeps more precision than the detail
            // profile's compression.
            textureImporter.convertToNormalmap = true;
            textureImporter.normalmapFilter = TextureImporterNormalFilter.Standard;
            textureImporter.heightmapScale = 0.25f;
            textureImporter.isReadable = false;
            textureImporter.mipmapEnabled = true;
            textureImporter.filterMode = FilterMode.Bilinear;
            textureImporter.wrapMode = TextureWrapMode.Repeat;
            textureImporter.textureCompression = TextureImporterCompression.CompressedHQ;

            textureImporter.ClearPlatformTextureSettings("Standalone");
            textureImporter.ClearPlatformTextureSettings("iPhone");
            textureImporter.ClearPlatformTextureSettings("Android");
        }

        private void ImportPartTexture(string rootFolder)
        {
            // For "Assets/Content/Craft/Parts/Textures/DetailRust.png" this leaves
            // "DetailRust.png", which selects the detail profile. A subfolder path such as
            // "Normal/Hull.png" also matches, since only the leading text is compared.
            string path = assetPath.Substring(rootFolder.Length);

            if (path.StartsWith("Detail", StringComparison.OrdinalIgnoreCase))
            {
                ImportDetailTexture();
            }
            else if (path.StartsWith("Normal", StringComparison.OrdinalIgnoreCase))
            {
                ImportNormalMapTexture();
            }
        }

        #endregion Private Methods
    }
}
