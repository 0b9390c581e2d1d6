using System;
using System.Linq;
using ModApi.Craft.Parts.Editor;
using System.IO;
using UnityEditor;
using UnityEngine;

namespace ModApi.Editor.Craft.Parts
{
    /// <summary>
    /// The part modifier creator.
    /// </summary>
    internal static class PartModifierCreator
    {
        public const string DefaultModifierDirectory = "Assets/Scripts/Craft/Parts/Modifiers/";

        public const string DefaultModifierEditorDirectory = "Assets/Scripts/Craft/Parts/Modifiers/EditorScripts/";

        public static PartModifierCreatorResult CreatePartModifier(string modifierName)
        {
            if (string.IsNullOrWhiteSpace(modifierName))
            {
                Debug.LogError("Modifier name not specified.");
                return null;
            }

            // Alphanumeric only
            modifierName = new string(modifierName.Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());
            if (char.IsDigit(modifierName[0])) modifierName = "_" + modifierName;

            // Prepare file names
            var modifierTypeFileName = modifierName + "Data";
            var typeFile = new FileInfo(DefaultModifierDirectory + modifierTypeFileName + ".cs");
            var modifierScriptFile = modifierName + "Script";
            var scriptFile = new FileInfo(DefaultModifierDirectory + modifierScriptFile + ".cs");
            var editorTypeFileName = modifierName + "EditorScript";

            var editorScriptTypeFile = new FileInfo(DefaultModifierEditorDirectory + editorTypeFileName + ".cs");
            var modifierId = modifierName;
            if (Project.IsEditorModProject)
            {
                var modData = AssetDatabase.LoadAssetAtPath<ModData>("Assets/ModData.asset");
                if (modData != null)
                {
                    var modName = modData.Name;
                    var encodedModName = new string(modName.Where(x => char.IsLetterOrDigit(x) || x == '.' || x == '-' || x == '_').ToArray());
                    modifierId = System.Xml.XmlConvert.EncodeLocalName(encodedModName) + "." + modifierName;
                }
            }

            // Create directories
            if (!typeFile.Directory.Exists) typeFile.Directory.Create();
            if (!editorScriptTypeFile.Directory.Exists) editorScriptTypeFile.Directory.Create();

            // Check for existing type or behavior files.
            if (typeFile.Exists)
            {
                Debug.LogError("File '" + typeFile.FullName + "' already exists. Unable to create modifier.");
                return null;
            }
            if (scriptFile.Exists)
            {
                Debug.LogError("File '" + scriptFile.FullName + "' already exists. Unable to create modifier.");
                return null;
            }
            if (editorScriptTypeFile.Exists)
            {
                Debug.LogError("File '" + editorScriptTypeFile.FullName + "' already exists. Unable to create modifier.");
                return null;
            }

            // Create the script file content
            string modifierTypeFileContent = string.Format(@"namespace Assets.Scripts.Craft.Parts.Modifiers
{{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Xml.Linq;
    using ModApi.Craft.Parts;
    using ModApi.Craft.Parts.Attributes;
    using UnityEngine;

    [Serializable]
    [DesignerPartModifier(""{0}"")]
    [PartModifierTypeId(""{1}"")]
    public class {2} : PartModifierData<{3}>
    {{
    }}
}}", modifierName, modifierId, modifierTypeFileName, modifierScriptFile);

            string modifierScriptFileContent = string.Format(@"namespace Assets.Scripts.Craft.Parts.Modifiers
{{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using ModApi.Craft.Parts;
    using ModApi.GameLoop.Interfaces;
    using UnityEngine;

    public class {0} : PartModifierScript<{1}>
    {{
    }}
}}", modifierScriptFile, modifierTypeFileName);

            string editorScriptFileContent = string.Format(@"#if UNITY_EDITOR
namespace Assets.Scripts.Craft.Parts.Modifiers.EditorScripts
{{
    using ModApi.Craft.Parts.Editor;
    using ModApi.Craft.Parts.Modifiers;

    /// <summary>
    /// An editor only class used to associated part modifiers with game objects when defining parts.
    /// </summary>
    public sealed class {0} : PartModifierEditorScript<{1}>
    {{
    }}
}}
#endif", editorTypeFileName, modifierTypeFileName);

            File.WriteAllText(typeFile.FullName, modifierTypeFileContent);
            File.WriteAllText(scriptFile.FullName, modifierScriptFileContent);
            File.WriteAllText(editorScriptTypeFile.FullName, editorScriptFileContent);

            AssetDatabase.Refresh();
            return new PartModifierCreatorResult(modifierTypeFileName, editorTypeFileName, modifierScriptFile);
        }
    }
}
