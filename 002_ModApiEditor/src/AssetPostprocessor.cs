/*
 * Watches Unity's asset imports for changes under three content folders and rebuilds the data
 * derived from them. After each import batch, OnPostprocessAllAssets sorts the imported, deleted
 * and moved paths by folder prefix into three flags. It then runs at most one rebuild per kind, in
 * the order categories, texture styles, part style extensions. Each rebuild collects the current
 * definitions through PartUtility, and the two style rebuilds also write them to an XML file under
 * Assets/Resources. In a mod project all three copy their list into the ModData asset; otherwise
 * categories go into the DesignerPartCategories asset.
 */
using ModApi.Craft.Parts;
using ModApi.Craft.Parts.Styles.Editor;
using ModApi.Editor.Craft.Parts;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEditor;
using UnityEngine;

namespace ModApi.Editor
{
    public class AssetPostprocessor : UnityEditor.AssetPostprocessor
    {
        private static void OnDesignerPartCategoriesChanged()
        {
            // Categories without an Id are dropped here, so they never reach either saved list.
            var categories = PartUtility.GetDesignerPartCategories().Where(x => x.Id != null).ToList();

            if (Project.IsEditorModProject)
            {
                var modData = AssetDatabase.LoadAssetAtPath<ModData>("Assets/ModData.asset");
                // If the project has no ModData asset at this path, the category list is stored
                // nowhere, but the refresh and log below still run.
                if (modData != null)
                {
                    // Clearing before AddRange replaces the stored list as a whole, so a deleted
                    // category asset disappears from ModData instead of lingering.
                    modData.PartCategories.Clear();
                    modData.PartCategories.AddRange(categories);
                    // Marking the asset dirty is what makes SaveAssets write the changed list to
                    // disk.
                    EditorUtility.SetDirty(modData);
                    AssetDatabase.SaveAssets();
                    ModBuilderWindow.RepaintWindow();
                }
            }
            else
            {
                var partCategories = AssetDatabase.LoadAssetAtPath<DesignerPartCategories>(@"Assets/Resources/Craft/Parts/DesignerPartCategories.asset");
                if (partCategories == null)
                {
                    Debug.LogError("Could not find the designer part categories asset at path: Assets/Resources/Craft/Parts/DesignerPartCategories.asset");
                }
                else
                {
                    partCategories.ReplaceCategories(categories);

                    EditorUtility.SetDirty(partCategories);
                    AssetDatabase.SaveAssets();
                    ModBuilderWindow.RepaintWindow();
                }
            }

            AssetDatabase.Refresh();
            Debug.Log("Designer Part Categories Updated");
        }

        private static void OnPartStyleExtensionsChanged()
        {
            // Only extensions carrying at least one texture style are kept, and this one filtered
            // list feeds both the XML and ModData.
            var partStyleExtensions = PartUtility.GetPartStyleExtensions().Where(x => x.TextureStyles != null && x.TextureStyles.Count > 0).ToList();
            var outputFile = new FileInfo(@"Assets/Resources/Craft/Parts/Styles/PartStyleExtensions.xml");
            // Saving fails if the folder is missing, so on a fresh project the Styles folder is
            // created first.
            if (!outputFile.Directory.Exists)
            {
                outputFile.Directory.Create();
            }

            // Unlike the categories, this XML is written whether or not this is a mod project;
            // ModData is updated in addition.
            XDocument partStyleExtensionsDocument = new XDocument(new XElement("PartStyleExtensions", partStyleExtensions.Select(x => x.CreateXml())));
            partStyleExtensionsDocument.Save(outputFile.FullName);

            if (Project.IsEditorModProject)
            {
                var modData = AssetDatabase.LoadAssetAtPath<ModData>("Assets/ModData.asset");
                if (modData != null)
                {
                    modData.PartStyleExtensions.Clear();
                    modData.PartStyleExtensions.AddRange(partStyleExtensions);
                    EditorUtility.SetDirty(modData);
                    AssetDatabase.SaveAssets();
                    ModBuilderWindow.RepaintWindow();
                }
            }

            AssetDatabase.Refresh();
            Debug.Log("Part Style Extensions XML Regenerated");
        }

        private static void OnPartTextureStylesChanged()
        {
            var textureStyles = PartUtility.GetPartTextureStyleDefinitions().Where(x => x.Id != null).ToList();
            var outputFile = new FileInfo(@"Assets/Resources/Craft/Parts/Textures/TextureStyles.xml");
            if (!outputFile.Directory.Exists)
            {
                outputFile.Directory.Create();
            }

            XDocument textureStylesDocument = new XDocument(new XElement("TextureStyles", textureStyles.Select(x => x.CreateXml())));

            // Report duplicate IDs, which will effectively "smash" the previous texture texture as the game can only store one.
            var detailTextureIds = textureStylesDocument.Root.Elements("TextureStyle").Select(x => (string)x.Attribute("id")).GroupBy(x => x).ToList();
            // Each id appearing more than once yields one error, but the file is still saved with
            // every entry.
            foreach (var styleIdGroup in detailTextureIds.Where(x => x.Count() > 1))
            {
                Debug.LogError("Texture styles contain duplicate detail texture id '" + styleIdGroup.Key + "'.");
            }

            textureStylesDocument.Save(outputFile.FullName);

            if (Project.IsEditorModProject)
            {
                var modData = AssetDatabase.LoadAssetAtPath<ModData>("Assets/ModData.asset");
                if (modData != null)
                {
                    modData.PartTextureStyles.Clear();
                    modData.PartTextureStyles.AddRange(textureStyles);
                    EditorUtility.SetDirty(modData);
                    AssetDatabase.SaveAssets();
                    ModBuilderWindow.RepaintWindow();
                }
            }

            AssetDatabase.Refresh();
            Debug.Log("Part Texture Styles XML Regenerated");
        }

        /// <summary>
        /// Unity calls this once per batch of imported, deleted or moved assets.
        /// </summary>
        private static void OnPostprocessAllAssets(string[] importedAssets, string[] deletedAssets, string[] movedAssets, string[] movedFromAssetPaths)
        {
            bool hasModifiedCategoryAssets = false;
            bool hasModifiedTextureStyleAssets = false;
            bool hasModifiedPartStyleAssets = false;

            // The three prefixes don't overlap, so each path sets at most one flag, and a batch of
            // any size triggers each rebuild at most once. For example, renaming a file under
            // Categories lists it in movedAssets and sets only the category flag.
            foreach (var path in importedAssets.Concat(deletedAssets).Concat(movedAssets))
            {
                if (path.StartsWith("Assets/Content/Craft/Parts/Categories/", System.StringComparison.Ordinal))
                {
                    hasModifiedCategoryAssets = true;
                }
                else if (path.StartsWith("Assets/Content/Craft/Parts/Textures/Styles/", System.StringComparison.Ordinal))
                {
                    hasModifiedTextureStyleAssets = true;
                }
                else if (path.StartsWith("Assets/Content/Craft/Parts/Styles/", System.StringComparison.Ordinal))
                {
                    hasModifiedPartStyleAssets = true;
                }
            }

            // The generated XML files live under Assets/Resources, outside every watched prefix,
            // so the refresh each rebuild performs does not set these flags again.
            if (hasModifiedCategoryAssets)
            {
                OnDesignerPartCategoriesChanged();
            }

            if (hasModifiedTextureStyleAssets)
            {
                OnPartTextureStylesChanged();
            }

            if (hasModifiedPartStyleAssets)
            {
                OnPartStyleExtensionsChanged();
            }
        }
    }
}
