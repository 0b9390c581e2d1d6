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
            bool isNullOrWhitespace = string.IsNullOrWhiteSpace(modifierName);
            if (isNullOrWhitespace)
            {
                Debug.LogError("Modifier name not specified.");
                return null;
            }

            modifierName = new string(modifierName.Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());
            bool startsWithDigit = char.IsDigit(modifierName[0]);
            if (startsWithDigit)
            {
                modifierName = "_" + modifierName;
            }

            string modifierClassName = modifierName + "Data";
            FileInfo modifierFile = new FileInfo(DefaultModifierDirectory + modifierClassName + ".cs");

            string behaviourClassName = modifierName + "Script";
            FileInfo modifierBehaviourFile = new FileInfo(DefaultModifierDirectory + behaviourClassName + ".cs");

            string editourScriptClassName = modifierName + "EditorScript";
            FileInfo modifierEditorFile = new FileInfo(DefaultModifierEditorDirectory + editourScriptClassName + ".cs");

            string modifierId = modifierName;

            bool isModProject = Project.IsEditorModProject;
            if (isModProject)
            {
                var modData = AssetDatabase.LoadAssetAtPath<ModData>("Assets/ModData.asset");
                bool hasModData = modData != null;
                if (hasModData)
                {
                    var modName = new string(modData.Name.Where(x => char.IsLetterOrDigit(x) || x == '.' || x == '-' || x == '_').ToArray());
                    modifierId = XmlConvert.EncodeLocalName(modName) + "." + modifierName;
                }
            }

            bool directoryShouldExist = !modifierFile.Directory.Exists;
            if (directoryShouldExist)
            {
                modifierFile.Directory.Create();
            }

            bool modifierEditorDirectoryShouldExist = !modifierEditorFile.Directory.Exists;
            if (modifierEditorDirectoryShouldExist)
            {
                modifierEditorFile.Directory.Create();
            }

            bool modifierFileShouldNotExist = modifierFile.Exists;
            PartModifierCreatorResult result;
            if (modifierFileShouldNotExist)
            {
                Debug.LogError("File '" + modifierFile.FullName + "' already exists. Unable to create modifier.");
                result = null;
            }
            else
            {
                bool modifierBehaviourFileShouldExist = modifierBehaviourFile.Exists;
                if (modifierBehaviourFileShouldExist)
                {
                    Debug.LogError("File '" + modifierBehaviourFile.FullName + "' already exists. Unable to create modifier.");
                    result = null;
                }
                else
                {
                    bool editorModifierFileShouldNotExist = modifierEditorFile.Exists;
                    if (editorModifierFileShouldNotExist)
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
#endif".Replace("#PartModifierScriptName#", editourScriptClassName).Replace("#PartModifierName#", modifierClassName);

                        File.WriteAllText(modifierFile.FullName, modifierFileContents);
                        File.WriteAllText(modifierBehaviourFile.FullName, modifierBehaviourFileContents);
                        File.WriteAllText(modifierEditorFile.FullName, modifierEditorFileContents);
                        AssetDatabase.Refresh();
                        result = new PartModifierCreatorResult(modifierClassName, editourScriptClassName, behaviourClassName);
                    }
                }
            }
            return result;
        }
    }
}
