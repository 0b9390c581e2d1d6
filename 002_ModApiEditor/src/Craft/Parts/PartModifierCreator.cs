namespace ModApi.Editor.Craft.Parts
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using UnityEditor;
    using UnityEngine;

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

            modifierName = new string(modifierName.Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());
            if (char.IsDigit(modifierName[0]))
            {
                modifierName = "_" + modifierName;
            }

            string modifierClassName = modifierName + "Data";
            FileInfo modifierFile = new FileInfo(DefaultModifierDirectory + modifierClassName + ".cs");

            string behaviourClassName = modifierName + "Script";
            FileInfo modifierBehaviourFile = new FileInfo(DefaultModifierDirectory + behaviourClassName + ".cs");

            string editorScriptClassName = modifierName + "EditorScript";
            FileInfo modifierEditorFile = new FileInfo(DefaultModifierEditorDirectory + editorScriptClassName + ".cs");

            string modifierId = modifierName;

            if (Project.IsEditorModProject)
            {
                var modData = AssetDatabase.LoadAssetAtPath<ModData>("Assets/ModData.asset");
                if (modData != null)
                {
                    var modName = new string(modData.Name.Where(x => char.IsLetterOrDigit(x) || x == '.' || x == '-' || x == '_').ToArray());
                    modifierId = XmlConvert.EncodeLocalName(modName) + "." + modifierName;
                }
            }

            if (!modifierFile.Directory.Exists)
            {
                modifierFile.Directory.Create();
            }

            if (!modifierEditorFile.Directory.Exists)
            {
                modifierEditorFile.Directory.Create();
            }

            PartModifierCreatorResult result;
            if (modifierFile.Exists)
            {
                Debug.LogError("File '" + modifierFile.FullName + "' already exists. Unable to create modifier.");
                result = null;
            }
            else
            {
                if (modifierBehaviourFile.Exists)
                {
                    Debug.LogError("File '" + modifierBehaviourFile.FullName + "' already exists. Unable to create modifier.");
                    result = null;
                }
                else
                {
                    if (modifierEditorFile.Exists)
                    {
                        Debug.LogError("File '" + modifierEditorFile.FullName + "' already exists. Unable to create modifier.");
                        result = null;
                    }
                    else
                    {
                        string modifierFileContents = @"namespace Assets.Scripts.Craft.Parts.Modifiers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Xml.Linq;
    using ModApi.Craft.Parts;
    using ModApi.Craft.Parts.Attributes;
    using UnityEngine;

    [Serializable]
    [DesignerPartModifier(""#PartModifierName#"")]
    [PartModifierTypeId(""#PartModifierId#"")]
    public class #PartModifierDataName# : PartModifierData<#PartModifierScriptName#>
    {
    }
}".Replace("#PartModifierName#", modifierName).Replace("#PartModifierId#", modifierId).Replace("#PartModifierDataName#", modifierClassName).Replace("#PartModifierScriptName#", behaviourClassName);

                        string modifierBehaviourFileContents = @"namespace Assets.Scripts.Craft.Parts.Modifiers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using ModApi.Craft.Parts;
    using ModApi.GameLoop.Interfaces;
    using UnityEngine;

    public class #PartModifierBehaviourName# : PartModifierScript<#PartModifierName#>
    {
    }
}".Replace("#PartModifierBehaviourName#", behaviourClassName).Replace("#PartModifierName#", modifierClassName);

                        string modifierEditorFileContents = @"#if UNITY_EDITOR
namespace Assets.Scripts.Craft.Parts.Modifiers.EditorScripts
{
    using ModApi.Craft.Parts.Editor;
    using ModApi.Craft.Parts.Modifiers;

    /// <summary>
    /// An editor only class used to associated part modifiers with game objects when defining parts.
    /// </summary>
    public sealed class #PartModifierScriptName# : PartModifierEditorScript<#PartModifierName#>
    {
    }
}
#endif".Replace("#PartModifierScriptName#", editorScriptClassName).Replace("#PartModifierName#", modifierClassName);

                        File.WriteAllText(modifierFile.FullName, modifierFileContents);
                        File.WriteAllText(modifierBehaviourFile.FullName, modifierBehaviourFileContents);
                        File.WriteAllText(modifierEditorFile.FullName, modifierEditorFileContents);
                        AssetDatabase.Refresh();
                        result = new PartModifierCreatorResult(modifierClassName, editorScriptClassName, behaviourClassName);
                    }
                }
            }
            return result;
        }
    }
}
