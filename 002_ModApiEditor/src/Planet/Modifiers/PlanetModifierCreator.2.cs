namespace ModApi.Editor.Planet.Modifiers
{
    using System.IO;
    using System.Linq;
    using System.Xml;
    using UnityEditor;
    using UnityEngine;

    /// <summary>
    /// Contains static methods used to create modifiers.
    /// </summary>
    internal static class PlanetModifierCreator
    {
        /// <summary>
        /// The default modifier directory.
        /// </summary>
        public const string DefaultModifierDirectory = "Assets/Scripts/Planet/Modifiers/";

        /// <summary>
        /// The default vertex data modifier directory.
        /// </summary>
        public const string DefaultVertexDataModifierDirectory = "Assets/Scripts/Planet/Modifiers/VertexData/";

        /// <summary>
        /// The path of the mod data asset.
        /// </summary>
        private const string ModDataAssetPath = "Assets/ModData.asset";

        /// <summary>
        /// The source template of a vertex data modifier.
        /// </summary>
        private const string VertexDataModifierTemplate =
            "namespace #Namespace#\r\n" +
            "{\r\n" +
            "    using System;\r\n" +
            "    using System.Collections.Generic;\r\n" +
            "    using System.Linq;\r\n" +
            "    using System.Text;\r\n" +
            "    using System.Xml.Linq;\r\n" +
            "    using ModApi.Planet;\r\n" +
            "    using ModApi.Planet.Modifiers;\r\n" +
            "    using ModApi.Planet.Modifiers.Attributes;\r\n" +
            "    using UnityEngine;\r\n" +
            "\r\n" +
            "    /// <summary>\r\n" +
            "    /// TODO\r\n" +
            "    /// </summary>\r\n" +
            "    [PlanetModifierTypeId(\"#PartModifierId#\")]\r\n" +
            "    public class #PlanetModifierName# : ModApi.Planet.Modifiers.VertexData.VertexDataCommonPassPlanetModifier\r\n" +
            "    {\r\n" +
            "        /// <summary>\r\n" +
            "        /// Gets the vertex data for the specified vertex.\r\n" +
            "        /// </summary>\r\n" +
            "        /// <param name=\"input\">The input data needed to generate vertex data.</param>\r\n" +
            "        /// <param name=\"data\">The vertex data object to be updated.</param>\r\n" +
            "        public override void GetVertexData(PlanetVertexDataInput input, PlanetVertexData data)\r\n" +
            "        {\r\n" +
            "        }\r\n" +
            "\r\n" +
            "        /// <summary>\r\n" +
            "        /// Gets the biome-specific vertex data for the specified vertex.\r\n" +
            "        /// </summary>\r\n" +
            "        /// <param name=\"input\">The input data needed to generate vertex data.</param>\r\n" +
            "        /// <param name=\"data\">The vertex data object to be updated.</param>\r\n" +
            "        public override void GetVertexData(PlanetVertexDataInput input, PlanetBiomeVertexData data)\r\n" +
            "        {\r\n" +
            "        }\r\n" +
            "\r\n" +
            "        /// <summary>\r\n" +
            "        /// Saves the modifier as XML.\r\n" +
            "        /// </summary>\r\n" +
            "        /// <param name=\"xml\">The XML element to which to save the modifier.</param>\r\n" +
            "        public override void SaveXml(XElement xml)\r\n" +
            "        {\r\n" +
            "            base.SaveXml(xml);\r\n" +
            "        }\r\n" +
            "\r\n" +
            "        /// <summary>\r\n" +
            "        /// Restores the modifier from the specified XML.\r\n" +
            "        /// </summary>\r\n" +
            "        /// <param name=\"xml\">The XML element from which to restore the modifier.</param>\r\n" +
            "        protected override void RestoreXml(XElement xml)\r\n" +
            "        {\r\n" +
            "            base.RestoreXml(xml);\r\n" +
            "        }\r\n" +
            "    }\r\n" +
            "}";

        /// <summary>
        /// Creates a vertex data planet modifier with the specified file path.
        /// </summary>
        /// <param name="filePath">The file path at which to create the modifier.</param>
        public static void CreateVertexDataPlanetModifier(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                Debug.LogError("Modifier file path not specified.");
                return;
            }

            var modifierFile = new FileInfo(filePath);
            // Everything from the last dot onward is dropped, so "My.Noise.cs" becomes "My.Noise".
            var modifierName = modifierFile.Name.Remove(modifierFile.Name.LastIndexOf('.'));
            // Every character that is not a letter or digit becomes an underscore, so the name can
            // serve as a class name. For example, "My.Noise" becomes "My_Noise". Unicode letters
            // are kept because char.IsLetterOrDigit accepts them.
            modifierName = new string(modifierName.Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());
            // A C# identifier cannot begin with a digit, so "3DNoise" becomes "_3DNoise".
            if (char.IsDigit(modifierName[0]))
            {
                modifierName = "_" + modifierName;
            }

            // This id is used when the project is not a mod project or when no mod data asset is
            // found at the expected path.
            string partModifierId = "VertexData." + modifierName;
            if (Project.IsEditorModProject)
            {
                ModData modData = AssetDatabase.LoadAssetAtPath<ModData>(ModDataAssetPath);
                if (modData != null)
                {
                    var rawModId = modData.Name;
                    // Only letters, digits, '.', '-' and '_' survive, so "My Mod!" becomes
                    // "MyMod".
                    rawModId = new string(rawModId.Where(x => char.IsLetterOrDigit(x) || x == '.' || x == '-' || x == '_').ToArray());

                    // EncodeLocalName escapes any character that is invalid at its position in an
                    // XML name, such as a leading digit, into the _xHHHH_ form. This keeps the id
                    // usable in the saved XML.
                    var modId = XmlConvert.EncodeLocalName(rawModId);
                    partModifierId = modId + '.' + modifierName;
                }
            }

            // The directory is created before the existence check, so it is left in place even
            // when creation is refused because the file already exists.
            if (!modifierFile.Directory.Exists)
            {
                modifierFile.Directory.Create();
            }

            // An existing file is never overwritten; the method logs an error and writes nothing.
            if (modifierFile.Exists)
            {
                Debug.LogError($"File '{modifierFile.FullName}' already exists. Unable to create modifier.");
                return;
            }

            // The namespace must match the project kind. Mod scripts live under Assets, while the
            // base project uses the ModApi namespace.
            string @namespace = Project.IsEditorModProject ?
                "Assets.Scripts.Planet.Modifiers.VertexData" :
                "ModApi.Planet.Modifiers.VertexData";

            // Each token is replaced in every place it occurs in the template.
            string text = VertexDataModifierTemplate
                .Replace("#PlanetModifierName#", modifierName)
                .Replace("#PartModifierId#", partModifierId)
                .Replace("#Namespace#", @namespace);

            File.WriteAllText(modifierFile.FullName, text);
            // Without a refresh, Unity would not import or compile the new script until its next
            // asset scan.
            AssetDatabase.Refresh();
        }
    }
}
