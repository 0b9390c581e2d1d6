/*
 * Registers the SimpleRockets 2 editor menu commands for creating part assets, adding part
 * components to the selected GameObject, creating UI XML files and opening two builder windows.
 * The third MenuItem argument sets each entry's position in the menu. Most asset creation is
 * handed to PartUtility. The commands that write files themselves first create the target folder,
 * then refresh the asset database so Unity imports the result.
 */
using ModApi.Craft.Parts;
using ModApi.Craft.Parts.Editor;
using ModApi.Editor.Craft.Parts;
using System;
using System.IO;
using UnityEditor;
using UnityEngine;

namespace ModApi.Editor
{
    /// <summary>
    /// Custom editor menu items.
    /// </summary>
    public static class MenuItems
    {
        [MenuItem("SimpleRockets 2/Parts/Assets/Part Category", false, 1230)]
        public static void CreatePartCategory(MenuCommand menuCommand)
        {
            PartUtility.CreatePartCategory("PartCategoryNew");
        }

        [MenuItem("SimpleRockets 2/Parts/Components/Part Collider Script", false, 1310)]
        public static void CreatePartColliderScriptComponent(MenuCommand menuCommand)
        {
            var selectedObject = Selection.activeGameObject;
            if (selectedObject != null)
            {
                // The existing-component check keeps a second PartColliderScript from being added,
                // and Undo.AddComponent makes the addition undoable; with no selection nothing
                // happens.
                if (selectedObject.GetComponent<PartColliderScript>() == null)
                {
                    Undo.AddComponent<PartColliderScript>(selectedObject);
                }
            }
        }

        [MenuItem("SimpleRockets 2/Parts/Assets/Part Manager", false, 1210)]
        public static void CreatePartManagerObject(MenuCommand menuCommand)
        {
            PartUtility.CreateScriptableObject<PartManager>(@"Assets/Content/Craft/Parts/", "PartManager");
        }

        [MenuItem("SimpleRockets 2/Parts/Components/Part Mesh Script", false, 1320)]
        public static void CreatePartMeshScriptComponent(MenuCommand menuCommand)
        {
            var selectedObject = Selection.activeGameObject;
            if (selectedObject != null)
            {
                // Same guard as the collider command, for PartMeshScript.
                if (selectedObject.GetComponent<PartMeshScript>() == null)
                {
                    Undo.AddComponent<PartMeshScript>(selectedObject);
                }
            }
        }

        [MenuItem("SimpleRockets 2/Parts/Assets/Part Model Import Data", false, 1220)]
        public static void CreatePartModelImportDataSet(MenuCommand menuCommand)
        {
            var fileName = "_PartModelImportData.asset";
            // A single selected asset that is a folder becomes the target; no selection, several
            // selections or a non-folder asset fall back to the Meshes folder.
            var path = Selection.assetGUIDs.Length == 1 ? AssetDatabase.GUIDToAssetPath(Selection.assetGUIDs[0]) : null;
            if (string.IsNullOrEmpty(path) || !AssetDatabase.IsValidFolder(path))
            {
                path = @"Assets/Content/Craft/Parts/Meshes/";
            }

            // With the fallback this gives
            // Assets/Content/Craft/Parts/Meshes/_PartModelImportData.asset; the fixed file name
            // allows one such asset per folder.
            path = Path.Combine(path, fileName);
            var file = new FileInfo(path);

            if (!file.Directory.Exists)
            {
                file.Directory.Create();
            }

            // An existing file is never overwritten: the dialog reports it and nothing is created.
            if (file.Exists)
            {
                EditorUtility.DisplayDialog($"{fileName} Already Exists", $"A '{fileName}' script already exists at path: {file.FullName}", "Ok");
                return;
            }

            PartModelImportDataSet partModelImportData = ScriptableObject.CreateInstance<PartModelImportDataSet>();
            AssetDatabase.CreateAsset(partModelImportData, path);
            AssetDatabase.Refresh();
        }

        [MenuItem("SimpleRockets 2/Parts/Components/Part Prefab Reference", false, 1300)]
        public static void CreatePartPrefabReferenceComponent(MenuCommand menuCommand)
        {
            var selectedObject = Selection.activeGameObject;
            if (selectedObject != null)
            {
                // Same guard as the collider command, for PartDefinitionPrefabReference.
                if (selectedObject.GetComponent<PartDefinitionPrefabReference>() == null)
                {
                    Undo.AddComponent<PartDefinitionPrefabReference>(selectedObject);
                }
            }
        }

        [MenuItem("SimpleRockets 2/Parts/Assets/Part Style Extension", false, 1240)]
        public static void CreatePartStyleExtension(MenuCommand menuCommand)
        {
            PartUtility.CreatePartStyleExtension("PartStyleExtensionNew", string.Empty, 0, string.Empty);
        }

        [MenuItem("SimpleRockets 2/Parts/Assets/Part Texture Style", false, 1250)]
        public static void CreatePartTextureStyleDefinition(MenuCommand menuCommand)
        {
            PartUtility.CreatePartTextureStyle("PartTextureStyleNew");
        }
        
        [MenuItem("SimpleRockets 2/UI/UI XML", false, 1410)]
        public static void CreateUIXml(MenuCommand menuCommand)
        {
            // Mod projects keep UI XML under Content and other projects under Resources; the
            // folder is created so the save panel can open in it.
            var path = Project.IsEditorModProject ? @"Assets/Content/XML UI/" : @"Assets/Resources/Ui/Xml/";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            string newFilePath = EditorUtility.SaveFilePanelInProject("Create New UI XML", "NewUI", "xml", "Create a new XML file for the XML-based UI system", path);
            // An empty or whitespace result means the panel was cancelled.
            if (string.IsNullOrWhiteSpace(newFilePath))
            {
                return;
            }

            // Determine the path to the schema by counting the number of non-assets folders deep in the hierarchy.
            var schemaPath = Project.IsEditorModProject ? @"ModTools\UI\XmlLayout.xsd" : @"Packages\ThirdParty\XmlLayout\UI\XmlLayout\Configuration\XmlLayout.xsd";
            var file = new FileInfo(newFilePath);
            var folder = file.Directory;

            // Each folder between the file and Assets adds one ..\ prefix. Saving to
            // Assets/Content/XML UI/Menus/New.xml in a mod project walks Menus, XML UI and
            // Content, giving ..\..\..\ModTools\UI\XmlLayout.xsd, relative to the project root. If
            // no ancestor is named Assets, the walk stops at the drive root.
            while (folder != null && folder.Name != "Assets")
            {
                schemaPath = @"..\" + schemaPath;
                folder = folder.Parent;
            }

            // The root element's xsi:noNamespaceSchemaLocation points at the computed schema,
            // which lets schema-aware XML editors find it; the layout body starts empty.
            var fileContent = @"<XmlLayout xmlns=""http://www.w3schools.com"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xsi:noNamespaceSchemaLocation=""" + 
                schemaPath + @""">" + Environment.NewLine + Environment.NewLine + "</XmlLayout>";

            // Write the file.
            File.WriteAllText(file.FullName, fileContent);
            // Refresh makes Unity import the file written outside the AssetDatabase.
            AssetDatabase.Refresh();
        }

        [MenuItem("SimpleRockets 2/Mod Builder Window", false, 1010)]
        public static void ShowModBuilderWindow()
        {
            // Outside a mod project this menu command does nothing.
            if (!Project.IsEditorModProject)
            {
                return;
            }

            // GetWindow returns the open ModBuilderWindow if there is one and creates it
            // otherwise.
            EditorWindow.GetWindow(typeof(ModBuilderWindow)).Show();
        }

        [MenuItem("SimpleRockets 2/Parts/Part Detail Texture Builder", false, 1150)]
        public static void ShowPartDetailTextureBuilderWindow()
        {
            EditorWindow.GetWindow(typeof(PartDetailTextureBuilderWindow)).Show();
        }
    }
}
