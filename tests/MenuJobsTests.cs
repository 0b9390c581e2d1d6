/*
 * Runs the example editor host against temporary projects to check two things. The first is the
 * setup done on project load: player settings and the package manifest. The second is each menu
 * item: creating the import data set, a part category, a texture style, a style extension and a UI
 * XML file, adding components to a prefab child, and opening windows. Each test writes the
 * starting files and runs host steps such as load, menu, select, answer, inspect, type, click and
 * show. It then asserts on the exit code, the printout and the files left in the project folder.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text.Json.Nodes;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The mod project setup on load and the menu items, run through the example editor host.
    /// </summary>
    public class MenuJobsTests
    {
        /// <summary>
        /// Unlike the import tests, this ModData carries a name field. All three lists start empty,
        /// so the sizes shown later count only what the menus added.
        /// </summary>
        private const string ModData = "{\"type\": \"ModApi.Editor.ModData\", \"assembly\": \"ModApi.Editor\", \"name\": \"ModData\", "
            + "\"fields\": {\"_partCategories\": [], \"_partStyleExtensions\": [], \"_partTextureStyles\": []}}";

        /// <summary>
        /// This reads the dependencies object of Packages/manifest.json. A manifest without that
        /// object makes the indexer return null and the test throw.
        /// </summary>
        private static JsonObject Dependencies(EditorProject project) => JsonNode.Parse(project.Read("Packages/manifest.json"))["dependencies"].AsObject();

        [Fact]
        public void ModProjectSetupOnLoad_SetsPlayerSettingsInstallsRequiredAndRemovesProhibitedPackages()
        {
            using var project = new EditorProject();
            // collab-proxy and visualscripting are both absent from the resulting manifest. ugui
            // is kept, and the other required packages are added.
            project.Write("Packages/manifest.json", "{\"dependencies\": {\"com.unity.collab-proxy\": \"1.2.16\", \"com.unity.ugui\": \"1.0.0\", \"com.unity.visualscripting\": \"1.7.6\"}}");

            var output = project.Run("load");

            Assert.Equal(0, project.ExitCode);
            Assert.Contains("Updating the .NET API compatibility level to .NET 4.x in the player settings", output);
            Assert.Contains("Package 'com.unity.collab-proxy@1.2.16' needs to be removed.", output);
            Assert.Contains("Package 'com.unity.textmeshpro@3.0.6' installed successfully.", output);
            var dependencies = Dependencies(project);
            // Sorting with an ordinal comparer keeps the expected order independent of the
            // machine's culture.
            Assert.Equal(new[] { "com.unity.burst", "com.unity.collections", "com.unity.mathematics", "com.unity.textmeshpro", "com.unity.ugui" },
                dependencies.Select(d => d.Key).OrderBy(k => k, System.StringComparer.Ordinal));
            // collections is installed at the required version 1.2.4.
            Assert.Equal("1.2.4", (string)dependencies["com.unity.collections"]);

            // The next session finds the project set up: nothing to change, nothing to install.
            output = project.Run("load", "show", "ProjectSettings/ProjectSettings.asset");

            // The second load finds nothing to change. The player settings written by the first
            // load are shown persisted, with activeInputHandler 1 and level NET_4_6.
            Assert.Equal(0, project.ExitCode);
            Assert.DoesNotContain("Updating", output);
            Assert.DoesNotContain("needs to be", output);
            Assert.Contains("activeInputHandler: 1", output);
            Assert.Contains("level: NET_4_6", output);
        }

        [Fact]
        public void ModProjectSetupOnLoad_LogsErrorForOlderInstalledVersionAndNoteForNewerOne()
        {
            using var project = new EditorProject();
            // burst 1.5.0 is older than the required 1.6.6. mathematics 1.2.7 and textmeshpro
            // 3.2.0-pre.3 are newer than the recommended 1.2.6 and 3.0.6.
            project.Write("Packages/manifest.json", "{\"dependencies\": {\"com.unity.ugui\": \"1.0.0\", \"com.unity.textmeshpro\": \"3.2.0-pre.3\", "
                + "\"com.unity.collections\": \"1.2.4\", \"com.unity.mathematics\": \"1.2.7\", \"com.unity.burst\": \"1.5.0\"}}");

            var output = project.Run("load");

            Assert.Equal(0, project.ExitCode);
            // An older installed version is logged as an error.
            Assert.Contains("Error: Package 'com.unity.burst@1.5.0' is currently installed but the required version is '1.6.6'. Updating to version 1.6.6 is recommended", output);
            // A newer installed version gets only a note.
            Assert.Contains("Package 'com.unity.mathematics@1.2.7' is currently installed. The recommended version is '1.2.6'", output);
            // A pre-release suffix is left out of the comparison.
            Assert.Contains("Package 'com.unity.textmeshpro@3.2.0-pre.3' is currently installed. The recommended version is '3.0.6'", output);
            Assert.DoesNotContain("Installing", output);
            // Nothing is installed or rewritten, so the manifest keeps the older burst version.
            Assert.Equal("1.5.0", (string)Dependencies(project)["com.unity.burst"]);
        }

        [Fact]
        public void PartModelImportDataMenu_CreatesDataSetInDefaultOrSelectedFolder()
        {
            using var project = new EditorProject();
            Directory.CreateDirectory(project.PathOf("Assets/Models"));

            // The first menu call has no selection and uses the default Meshes folder. After
            // Assets/Models is selected, the second call creates the set there instead.
            project.Run("menu", EditorProject.MenuPath("CreatePartModelImportDataSet"), "select", "Assets/Models", "menu", EditorProject.MenuPath("CreatePartModelImportDataSet"),
                "show", "Assets/Content/Craft/Parts/Meshes/_PartModelImportData.asset", "show", "Assets/Models/_PartModelImportData.asset");

            Assert.Equal(0, project.ExitCode);
            Assert.Contains("PartModelImportDataSet _PartModelImportData (Assets/Content/Craft/Parts/Meshes/_PartModelImportData.asset)", project.Output);
            Assert.Contains("PartModelImportDataSet _PartModelImportData (Assets/Models/_PartModelImportData.asset)", project.Output);
        }

        [Fact]
        public void PartModelImportDataMenu_ExistingAssetShowsDialogAndCreatesNothing()
        {
            using var project = new EditorProject();
            project.Write("Assets/Content/Craft/Parts/Meshes/_PartModelImportData.asset", "kept");

            var output = project.Run("menu", EditorProject.MenuPath("CreatePartModelImportDataSet"));

            Assert.Equal(0, project.ExitCode);
            // The dialog gives the full path inside the temporary project.
            Assert.Contains("[Dialog] _PartModelImportData.asset Already Exists: A '_PartModelImportData.asset' script already exists at path: "
                + project.PathOf("Assets/Content/Craft/Parts/Meshes/_PartModelImportData.asset"), output);
            Assert.Equal("kept", project.Read("Assets/Content/Craft/Parts/Meshes/_PartModelImportData.asset"));
            // The existing file keeps its text, and no second file, such as a .meta, appears
            // beside it.
            Assert.Single(Directory.GetFiles(project.PathOf("Assets/Content/Craft/Parts/Meshes")));
        }

        [Fact]
        public void PartCategoryMenu_CreatesCategoryNamedByItsFileAndListsItInModData()
        {
            using var project = new EditorProject();
            project.Write("Assets/ModData.asset", ModData);

            // The second creation gets the suffix 1, so ModData ends with two categories and the
            // new one at index 1.
            project.Run("menu", EditorProject.MenuPath("CreatePartCategory"), "menu", EditorProject.MenuPath("CreatePartCategory"));

            Assert.Equal(0, project.ExitCode);
            Assert.Contains("Designer Part Categories Updated", project.Output);
            var output = project.Run("show", "Assets/Content/Craft/Parts/Categories/PartCategoryNew1.asset", "show", "Assets/ModData.asset");
            Assert.Contains("_id: PartCategoryNew1", output);
            Assert.Contains("_displayName: PartCategoryNew1", output);
            Assert.Contains("_partCategories: size 2", output);
            Assert.Contains("[1]: PartCategoryNew1 (DesignerPartCategory)", output);
        }

        [Fact]
        public void PartTextureStyleMenu_CreatesStyleAndRegeneratesTextureStylesXmlAndModData()
        {
            using var project = new EditorProject();
            project.Write("Assets/ModData.asset", ModData);

            project.Run("menu", EditorProject.MenuPath("CreatePartTextureStyleDefinition"));

            Assert.Equal(0, project.ExitCode);
            Assert.Contains("Part Texture Styles XML Regenerated", project.Output);
            // A new style's id and display name are both PartTextureStyleNew.
            Assert.Contains("<TextureStyle id=\"PartTextureStyleNew\" displayName=\"PartTextureStyleNew\" />", project.Read("Assets/Resources/Craft/Parts/Textures/TextureStyles.xml"));
            var output = project.Run("show", "Assets/ModData.asset");
            Assert.Contains("_partTextureStyles: size 1", output);
            Assert.Contains("[0]: PartTextureStyleNew (PartTextureStyleDefinition)", output);
        }

        [Fact]
        public void PartStyleExtensionMenu_CreatesEmptyExtensionAndRegeneratesXml()
        {
            using var project = new EditorProject();
            project.Write("Assets/ModData.asset", ModData);

            project.Run("menu", EditorProject.MenuPath("CreatePartStyleExtension"));

            Assert.Equal(0, project.ExitCode);
            Assert.Contains("Part Style Extensions XML Regenerated", project.Output);
            // An extension without texture styles is left out of the XML and of ModData.
            Assert.Contains("<PartStyleExtensions />", project.Read("Assets/Resources/Craft/Parts/Styles/PartStyleExtensions.xml"));
            var output = project.Run("show", "Assets/Content/Craft/Parts/Styles/PartStyleExtensionNew.asset", "show", "Assets/ModData.asset");
            // A new extension starts at subpart index 0.
            Assert.Contains("_subpartIndex: 0", output);
            Assert.Contains("_partStyleExtensions: size 0", output);
        }

        [Fact]
        public void ComponentMenus_AddEachComponentOnceToSelectedPrefabChild()
        {
            using var project = new EditorProject();
            // Creating a part from the PartManager asset produces the P1 prefab, whose child
            // PartType is addressed below with a # after the prefab path.
            project.Run("menu", EditorProject.MenuPath("CreatePartManagerObject"), "inspect", "Assets/Content/Craft/Parts/PartManager.asset", "type", "Part ID=P1", "click", "Create Part");
            Assert.Equal(0, project.ExitCode);
            const string child = "Assets/Content/Craft/Parts/Prefabs/P1.prefab#PartType";

            // The mesh script menu runs twice on the same child.
            project.Run("select", child, "menu", EditorProject.MenuPath("CreatePartPrefabReferenceComponent"), "menu", EditorProject.MenuPath("CreatePartColliderScriptComponent"),
                "menu", EditorProject.MenuPath("CreatePartMeshScriptComponent"), "menu", EditorProject.MenuPath("CreatePartMeshScriptComponent"));

            Assert.Equal(0, project.ExitCode);
            var output = project.Run("show", child);
            foreach (var component in new[] { "[PartDefinitionPrefabReference]", "[PartColliderScript]", "[PartMeshScript]" })
            {
                // Regex.Escape is needed because the square brackets are regex metacharacters.
                // Exactly one match means the second menu call added no duplicate.
                Assert.Single(Regex.Matches(output, Regex.Escape(component)));
            }
        }

        [Fact]
        public void ComponentMenus_WithoutSelectionDoNothing()
        {
            using var project = new EditorProject();

            var output = project.Run("menu", EditorProject.MenuPath("CreatePartPrefabReferenceComponent"), "menu", EditorProject.MenuPath("CreatePartColliderScriptComponent"),
                "menu", EditorProject.MenuPath("CreatePartMeshScriptComponent"));

            Assert.Equal(0, project.ExitCode);
            // "rror" matches both "Error" and "error".
            Assert.DoesNotContain("rror", output);
        }

        [Fact]
        public void UiXmlMenu_WritesEmptyLayoutWithSchemaPathClimbingToAssets()
        {
            using var project = new EditorProject();
            Directory.CreateDirectory(project.PathOf("Assets/Content/XML UI/Menus"));

            // The answer is queued before the menu step, so it is ready when the menu item opens
            // its save panel.
            project.Run("answer", "Assets/Content/XML UI/Menus/Main.xml", "menu", EditorProject.MenuPath("CreateUIXml"));

            Assert.Equal(0, project.ExitCode);
            // From Assets/Content/XML UI/Menus, three ".." steps climb Menus, XML UI and Content
            // to reach Assets, and the path then goes into ModTools/UI.
            Assert.Equal("<XmlLayout xmlns=\"http://www.w3schools.com\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" "
                + "xsi:noNamespaceSchemaLocation=\"..\\..\\..\\ModTools\\UI\\XmlLayout.xsd\">\n\n</XmlLayout>", project.Read("Assets/Content/XML UI/Menus/Main.xml").Replace("\r\n", "\n"));

            // Outside a mod project the panel starts in Resources and the schema is the package's.
            using var gameProject = new EditorProject(modProject: false);
            // No answer is queued, so the panel's default path is used and printed.
            gameProject.Run("menu", EditorProject.MenuPath("CreateUIXml"));
            Assert.Contains("[Panel] Create New UI XML -> Assets/Resources/Ui/Xml/NewUI.xml", gameProject.Output);
            // From Assets/Resources/Ui/Xml, three ".." steps reach Assets, and the path then
            // descends into the package's folder.
            Assert.Contains("xsi:noNamespaceSchemaLocation=\"..\\..\\..\\Packages\\ThirdParty\\XmlLayout\\UI\\XmlLayout\\Configuration\\XmlLayout.xsd\"",
                gameProject.Read("Assets/Resources/Ui/Xml/NewUI.xml"));
        }

        [Fact]
        public void UiXmlMenu_CancelledPanelWritesNothing()
        {
            using var project = new EditorProject();

            // The answer "cancel" makes the panel return no path.
            project.Run("answer", "cancel", "menu", EditorProject.MenuPath("CreateUIXml"));

            Assert.Equal(0, project.ExitCode);
            Assert.Contains("[Panel] Create New UI XML -> (cancelled)", project.Output);
            // Directory.GetFiles throws if the folder is missing, so this check also needs the
            // folder to exist.
            Assert.Empty(Directory.GetFiles(project.PathOf("Assets/Content/XML UI")));
        }

        [Fact]
        public void WindowMenus_OpenModBuilderOnlyInModProjectAndDetailTextureBuilder()
        {
            using var project = new EditorProject();
            project.Run("menu", EditorProject.MenuPath("ShowModBuilderWindow"), "menu", EditorProject.MenuPath("ShowPartDetailTextureBuilderWindow"));
            Assert.Equal(0, project.ExitCode);
            Assert.Contains("[Button] Start Creating Mod", project.Output);
            Assert.Contains("# Window: Detail Texture Builder", project.Output);
            // The builder starts with a blank texture name, so its button is disabled.
            Assert.Contains("[Button] Build Detail Texture (disabled)", project.Output);

            using var gameProject = new EditorProject(modProject: false);
            gameProject.Run("menu", EditorProject.MenuPath("ShowModBuilderWindow"));
            Assert.Equal(0, gameProject.ExitCode);
            // Without an Assets/ModTools folder, the mod builder menu opens no window.
            Assert.DoesNotContain("[Window opened]", gameProject.Output);
        }
    }
}
