/*
 * Generates the C# source file for a new vertex data planet modifier from an embedded template.
 * The file name, reduced to identifier characters, becomes the class name. The type id is prefixed
 * with "VertexData", or with the mod's name when running in an editor mod project that has a
 * ModData asset. The namespace is picked by the same project check. Placeholders are filled by
 * plain string substitution, the file is written only if it does not already exist, and the asset
 * database is then refreshed so the new script gets imported.
 */
namespace ModApi.Editor.Planet.Modifiers
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using Dorteria.ModTools;
    using UnityEditor;
    using UnityEngine;

    /// <summary>
    /// Represents utilities for creating planet modifiers.
    /// </summary>
    internal static class PlanetModifierCreator
    {
        /// <summary>
        /// The default modifier directory path to be used when creating custom modifiers.
        /// </summary>
        public const string DefaultModifierDirectory = "Assets/Scripts/Planet/Modifiers/";

        /// <summary>
        /// Resolves to "Assets/Scripts/Planet/Modifiers/VertexData/", a subfolder of the default
        /// modifier directory.
        /// </summary>
        public const string DefaultVertexDataModifierDirectory = DefaultModifierDirectory + "VertexData/";

        /// <summary>
        /// Creates a vertex data planet modifier at the specified file path.
        /// </summary>
        /// <param name="filePath">The file path to where the modifier should be generated.</param>
        public static void CreateVertexDataPlanetModifier(string filePath)
        {
            // The #Namespace#, #PlanetModifierId# and #PlanetModifierName# tokens are swapped in
            // by Replace below. Doubled quotes inside this verbatim string become single quotes in
            // the generated file.
            const string template = @"namespace #Namespace#
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Xml.Linq;
    using ModApi.Planet;
    using ModApi.Planet.Modifiers;
    using ModApi.Planet.Modifiers.Attributes;
    using UnityEngine;

    /// <summary>
    /// TODO
    /// </summary>
    [PlanetModifierTypeId(""#PlanetModifierId#"")]
    public class #PlanetModifierName# : ModApi.Planet.Modifiers.VertexData.VertexDataCommonPassPlanetModifier
    {
        /// <summary>
        /// Gets the vertex data for the specified vertex.
        /// </summary>
        /// <param name=""input"">The input data needed to generate vertex data.</param>
        /// <param name=""data"">The vertex data object to be updated.</param>
        public override void GetVertexData(PlanetVertexDataInput input, PlanetVertexData data)
        {
        }

        /// <summary>
        /// Gets the biome-specific vertex data for the specified vertex.
        /// </summary>
        /// <param name=""input"">The input data needed to generate vertex data.</param>
        /// <param name=""data"">The vertex data object to be updated.</param>
        public override void GetVertexData(PlanetVertexDataInput input, PlanetBiomeVertexData data)
        {
        }

        /// <summary>
        /// Saves the modifier as XML.
        /// </summary>
        /// <param name=""xml"">The XML element to which to save the modifier.</param>
        public override void SaveXml(XElement xml)
        {
            base.SaveXml(xml);
        }

        /// <summary>
        /// Restores the modifier from the specified XML.
        /// </summary>
        /// <param name=""xml"">The XML element from which to restore the modifier.</param>
        protected override void RestoreXml(XElement xml)
        {
            base.RestoreXml(xml);
        }
    }
}";

            if (string.IsNullOrWhiteSpace(filePath))
            {
                Debug.LogError("Modifier file path not specified.");
                return;
            }

            var fileInfo = new FileInfo(filePath);

            // For example, "My Modifier.cs" gives "My Modifier", which the next step turns into
            // "My_Modifier" because the space is not a letter or digit.
            string modifierName = Path.GetFileNameWithoutExtension(fileInfo.Name);

            // Only keep characters that are valid C# identifiers.
            modifierName = new string(modifierName.Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());

            // Make sure first character of class name is not a number.
            if (char.IsDigit(modifierName[0]))
            {
                // For example, "3DNoise" becomes "_3DNoise", since a class name cannot start with
                // a digit.
                modifierName = "_" + modifierName;
            }

            // Default id, kept when not in a mod project or when the ModData asset cannot be
            // loaded; for example "VertexData.My_Modifier".
            string id = "VertexData." + modifierName;

            if (Project.IsEditorModProject)
            {
                ModData modData = AssetDatabase.LoadAssetAtPath<ModData>("Assets/ModData.asset");
                if (modData != null)
                {
                    // The mod name keeps only letters, digits, '.', '-' and '_', and
                    // EncodeLocalName then escapes anything still invalid in an XML name. A mod
                    // named "Cool Mod" with modifier "Rings" gives the id "CoolMod.Rings".
                    id = XmlConvert.EncodeLocalName(new string(modData.Name.Where(x => char.IsLetterOrDigit(x) || x == '.' || x == '-' || x == '_').ToArray()))
                        + "." + modifierName;
                }
            }

            // Missing folders on the path are created before writing, including intermediate ones.
            if (!fileInfo.Directory.Exists)
            {
                fileInfo.Directory.Create();
            }

            // An existing file is never overwritten; the method logs an error and stops before any
            // write.
            if (fileInfo.Exists)
            {
                Debug.LogError("File '" + fileInfo.FullName + "' already exists. Unable to create modifier.");
                return;
            }

            // Mod projects get a namespace under Assets.Scripts, while other projects get the
            // ModApi namespace.
            string @namespace = Project.IsEditorModProject ? "Assets.Scripts.Planet.Modifiers.VertexData" :
                "ModApi.Planet.Modifiers.VertexData";

            // Replace substitutes every occurrence of each token, not just the first.
            string output = template.Replace("#PlanetModifierName#", modifierName).Replace("#PlanetModifierId#", id).Replace("#Namespace#", @namespace);

            File.WriteAllText(fileInfo.FullName, output);

            // Refreshing makes the editor import the newly written script without a manual
            // reimport.
            AssetDatabase.Refresh();
        }
    }
}
