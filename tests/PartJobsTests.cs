/*
 * Exercises the part jobs in the example editor host: the part manager's create, clone, extend,
 * validate and save buttons, the part definition inspector, the camera, prefab reference and style
 * inspectors, and the PartUtility rules behind them. Each test makes a fresh mod project with
 * ModData, optionally adding a stock Parts.xml that feeds the stock popups. Scripted steps run
 * through RunChecked and return printed text that the assertions search. Some tests slice that
 * text between "> show" markers so one prefab's dump is not confused with another's. Two tests
 * call PartUtility directly inside the host process through InProcess.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using ModApi.Craft.Parts.Editor;
using ModApi.Craft.Parts.Modifiers;
using ModApi.Craft.Parts.Modifiers.EditorScripts;
using ModApi.Editor.Craft.Parts;
using UnityEditor.Experimental.SceneManagement;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The part jobs (part manager, part definition and the other part inspectors) run in the example editor host, and the
    /// PartUtility rules they rest on.
    /// </summary>
    public class PartJobsTests
    {
        const string Manager = "Assets/Content/Craft/Parts/PartManager.asset";
        const string Fan = "Assets/Content/Craft/Parts/Prefabs/Fan.prefab";
        /// <summary>
        /// The mod name "My Mod!" becomes the type ID prefix "MyMod" in the modifier test, with the
        /// space and the "!" dropped.
        /// </summary>
        const string ModData = "{\"type\":\"ModApi.Editor.ModData\",\"assembly\":\"ModApi.Editor\",\"name\":\"ModData\",\"fields\":{\"_name\":\"My Mod!\",\"_parts\":[]}}";

        // A stock part (Tank1: two modifiers, one attach point, one subpart with a style, one designer part) and a bare Nose1.
        const string StockParts = @"<Parts>
  <Part name=""Tank"">
    <PartType id=""Tank1"" name=""Fuel Tank"" prefabPath=""Craft/Parts/Prefabs/Tank1.prefab"">
      <Modifiers><Config mass=""2"" /><FuelTank capacity=""500"" /></Modifiers>
      <AttachPoints><AttachPoint name=""Top"" position=""0,1,0"" /></AttachPoints>
      <SubpartTypes><SubpartType index=""0"" xmlName=""Body"" displayName=""Body"" /></SubpartTypes>
    </PartType>
    <DesignerParts><DesignerPart name=""Small Tank""><Assembly><Parts><Part><Config /><FuelTank capacity=""200"" /></Part></Parts></Assembly></DesignerPart></DesignerParts>
    <PartStyles><SubpartStyles subpartIndex=""0""><Style id=""White"" displayName=""Snow"" /></SubpartStyles></PartStyles>
  </Part>
  <Part name=""Nose""><PartType id=""Nose1"" prefabPath=""Craft/Parts/Prefabs/Nose1.prefab"" /></Part>
</Parts>";

        /// <summary>A mod project with ModData (and the stock Parts.xml when asked).</summary>
        static EditorProject NewProject(bool stockParts = false)
        {
            var project = new EditorProject(modProject: true);
            project.Write("Assets/ModData.asset", ModData);
            if (stockParts)
            {
                // Tank1 has a display name, so the stock part popups show "Fuel Tank". Nose1 has
                // none, so they show its ID "Nose1" instead.
                project.Write("Assets/ModTools/Parts/Parts.xml", StockParts);
            }

            return project;
        }

        /// <summary>Creates the part manager and inspects it.</summary>
        static string[] OpenManager() => new[] { "menu", EditorProject.MenuPath("CreatePartManagerObject"), "inspect", Manager };

        /// <summary>Creates a part through the manager's "Create Part" (which opens it in Prefab Mode).</summary>
        static string[] CreatePart() => Steps(OpenManager(), new[] { "type", "Create New Part/Part ID=Fan", "click", "Create Part" });

        /// <summary>
        /// Concatenates step groups into one array for a single run.
        /// </summary>
        static string[] Steps(params string[][] parts) => parts.SelectMany(x => x).ToArray();

        [Fact]
        public void PartManager_CreatePart_WritesPartAndPartTypePrefabs()
        {
            using var project = NewProject();
            // Creates the Fan part, then dumps both the part prefab and its part type prefab so
            // each can be checked.
            string output = project.RunChecked(Steps(CreatePart(), new[] { "show", Fan, "show", "Assets/Content/Craft/Parts/Prefabs/PartTypes/Fan.prefab" }));
            Assert.Contains("Part 'Fan' created at " + Fan, output);
            Assert.Contains("[Object] Parts: Fan (PartDefinition)", output);
            // Cuts out only the text between the two show commands, so lines from the part type
            // prefab's dump cannot satisfy the part prefab's assertions.
            string part = output.Substring(output.IndexOf("> show " + Fan), output.IndexOf("> show Assets/Content/Craft/Parts/Prefabs/PartTypes") - output.IndexOf("> show " + Fan));
            foreach (string line in new[] { "[PartDefinition]", "GameObject PartType", "GameObject DesignerParts", "GameObject Default", "GameObject PartStyles", "[PartDefinitionStyles]",
                "[PartStyleSetDefinition]", "_id: Default", "GameObject Prefab", "GameObject AttachPoints", "GameObject AttachPoint1", "[AttachPointEditorScript]" })
            {
                Assert.Contains(line, part);
            }

            // Everything from the second show command to the end belongs to the part type prefab.
            string partType = output.Substring(output.IndexOf("> show Assets/Content/Craft/Parts/Prefabs/PartTypes"));
            Assert.Contains("[PartTypeEditorScript]", partType);
            Assert.Contains("[DesignerPartEditorScript]", partType);
            Assert.Contains("[ConfigEditorScript]", partType);
            Assert.Contains("_id: Fan", partType);
        }

        [Fact]
        public void PartManager_CreateModifier_WritesThreeFilesAndRefusesBlankOrExistingNames()
        {
            using var project = NewProject();
            // Three runs of the manager: create "9 Jet-Pack", click Create Modifier with the name
            // field empty, then try "9 Jet-Pack" again.
            string output = project.RunChecked(Steps(OpenManager(),
                new[] { "type", "Create New Part Modifier/Name=9 Jet-Pack", "click", "Create Modifier" },
                new[] { "inspect", Manager, "click", "Create Modifier" },
                new[] { "inspect", Manager, "type", "Create New Part Modifier/Name=9 Jet-Pack", "click", "Create Modifier" }));
            const string Folder = "Assets/Scripts/Craft/Parts/Modifiers/";
            // The name is made a valid identifier: a leading digit gets an underscore prefix, and
            // the space and hyphen become underscores. So "9 Jet-Pack" becomes "_9_Jet_Pack".
            string data = project.Read(Folder + "_9_Jet_PackData.cs");
            Assert.Contains("[PartModifierTypeId(\"MyMod._9_Jet_Pack\")]", data);
            Assert.Contains("public class _9_Jet_PackData : PartModifierData<_9_Jet_PackScript>", data);
            Assert.Contains("public class _9_Jet_PackScript : PartModifierScript<_9_Jet_PackData>", project.Read(Folder + "_9_Jet_PackScript.cs"));
            // The third file, the editor script, goes into an EditorScripts subfolder.
            Assert.Contains("public sealed class _9_Jet_PackEditorScript : PartModifierEditorScript<_9_Jet_PackData>", project.Read(Folder + "EditorScripts/_9_Jet_PackEditorScript.cs"));
            Assert.Contains("Error: Modifier name not specified.", output);
            // The repeated name is refused because the data file already exists.
            Assert.Contains("_9_Jet_PackData.cs' already exists. Unable to create modifier.", output);
        }

        [Fact]
        public void PartManager_CreateCategoryAndCreateStyle_CreateAssetsAndRegenerate()
        {
            using var project = NewProject();
            project.RunChecked(Steps(OpenManager(), new[]
            {
                "type", "Create New Designer Part Category/Name=Engines", "click", "Create Category", "type", "Create New Part Texture Style/Style ID=Shiny", "click", "Create Style",
            }));
            Assert.Contains("\"_id\": \"Engines\"", project.Read("Assets/Content/Craft/Parts/Categories/Engines.asset"));
            Assert.Contains("\"_id\": \"Shiny\"", project.Read("Assets/Content/Craft/Parts/Textures/Styles/Shiny.asset"));
            // Creating a style also regenerates the runtime TextureStyles.xml, which now contains
            // the new ID.
            Assert.Contains("<TextureStyle id=\"Shiny\"", project.Read("Assets/Resources/Craft/Parts/Textures/TextureStyles.xml"));
            string modData = project.Read("Assets/ModData.asset");
            // Both new assets are also added to ModData.
            Assert.Contains("Categories/Engines.asset", modData);
            Assert.Contains("Styles/Shiny.asset", modData);
        }

        [Fact]
        public void PartManager_ExtendExistingPartStyle_CreatesExtensionFromStockPopups()
        {
            using var project = NewProject(stockParts: true);
            // Picks the part by its display name and creates an extension for its only subpart and
            // style.
            string output = project.RunChecked(Steps(OpenManager(), new[] { "pick", "Part=Fuel Tank", "click", "Create Extension" }));
            // The popup begins with the placeholder, followed by each stock part.
            Assert.Contains("[Popup] Part: --Select Part-- {--Select Part--|Fuel Tank|Nose1}", output);
            // The asset is named "part - subpart - style", using display names: "Fuel Tank - Body
            // - Snow". Its fields store the IDs Tank1, 0 and White.
            string extension = project.Read("Assets/Content/Craft/Parts/Styles/Fuel Tank - Body - Snow.asset");
            Assert.Contains("\"_partId\": \"Tank1\"", extension);
            Assert.Contains("\"_subpartIndex\": 0", extension);
            Assert.Contains("\"_styleId\": \"White\"", extension);
        }

        [Fact]
        public void PartManager_CloneStockPart_CopiesModifiersAttachPointsStylesAndReferencesStockPrefab()
        {
            using var project = NewProject(stockParts: true);
            // The stock part entry reads "part ID - designer part name". The clone takes the new
            // ID Tank2 and is dumped afterwards.
            string output = project.RunChecked(Steps(OpenManager(),
                new[] { "pick", "Stock Part=Tank1 - Small Tank", "type", "New Part ID=Tank2", "click", "Clone Part", "show", "Assets/Content/Craft/Parts/Prefabs/Tank2.prefab" }));
            string clone = output.Substring(output.IndexOf("> show"));
            Assert.Contains("_id: Tank2", clone);
            Assert.Contains("_name: Small Tank", clone);
            Assert.Contains("[ConfigEditorScript]", clone);
            // The capacity is 200, from the Small Tank designer part, not the 500 on the part
            // type.
            Assert.Contains("_capacity: 200", clone);
            Assert.Contains("GameObject Top", clone);
            Assert.Contains("m_LocalPosition: (0.00, 1.00, 0.00)", clone);
            Assert.Contains("_displayName: Snow", clone);
            // The clone keeps the stock prefab path rather than getting a prefab of its own.
            Assert.Contains("_prefabPath: Craft/Parts/Prefabs/Tank1.prefab", clone);
            Assert.True(project.Exists("Assets/Content/Craft/Parts/Prefabs/PartTypes/Tank2.prefab"));
            // Cloning writes the prefabs but no definition XML; that waits for a save.
            Assert.False(project.Exists("Assets/Resources/Craft/Parts/Definitions/Tank2.xml"));
        }

        [Fact]
        public void PartManager_ValidateSaveRowsAndSaveAllParts()
        {
            using var project = NewProject();
            project.RunChecked(CreatePart());
            string output = project.RunChecked("inspect", Manager, "click", "Parts/Validate");
            Assert.Contains("Validating Part: Fan", output);
            Assert.Contains("Validation Complete for Part: Fan", output);
            // Validating alone writes no definition XML.
            Assert.False(project.Exists("Assets/Resources/Craft/Parts/Definitions/Fan.xml"));
            // The row keeps its part after saving it: Validate on the same inspector still works.
            output = project.RunChecked("inspect", Manager, "click", "Parts/Save", "select", Manager, "click", "Parts/Validate");
            Assert.True(project.Exists("Assets/Resources/Craft/Parts/Definitions/Fan.xml"));
            // Searching only after the save message proves the validation ran after the save, on
            // the same manager row.
            Assert.Contains("Validation Complete for Part: Fan", output.Substring(output.IndexOf("Save Complete for Part: Fan")));
            // The XML is removed so that Save All Parts has to write it again.
            File.Delete(project.PathOf("Assets/Resources/Craft/Parts/Definitions/Fan.xml"));
            output = project.RunChecked("inspect", Manager, "click", "Save All Parts");
            Assert.Contains("Saving all parts...", output);
            Assert.Contains("Saving of all parts is complete.", output);
            Assert.True(project.Exists("Assets/Resources/Craft/Parts/Definitions/Fan.xml"));
        }

        [Fact]
        public void PartDefinition_ValidatePartSavesNothing_SavePartWritesXmlAndRuntimePrefab_AddsXmlToModDataOnce()
        {
            using var project = NewProject();
            project.RunChecked(CreatePart());
            string output = project.RunChecked("inspect", Fan, "click", "Validate Part");
            Assert.Contains("Validation Complete for Part: Fan", output);
            Assert.False(project.Exists("Assets/Resources/Craft/Parts/Definitions/Fan.xml"));
            // The part is saved twice in a row so the test can check that ModData lists the XML
            // only once.
            project.RunChecked("inspect", Fan, "click", "Save Part", "inspect", Fan, "click", "Save Part");
            var part = XElement.Parse(project.Read("Assets/Resources/Craft/Parts/Definitions/Fan.xml"));
            XElement partType = part.Element("PartType");
            Assert.Equal("Fan", (string)partType.Attribute("id"));
            // The definition's prefab path points to the runtime copy under Resources, which the
            // save also writes.
            Assert.Equal("Assets/Resources/Craft/Parts/Prefabs/Fan.prefab", (string)partType.Attribute("prefabPath"));
            Assert.NotNull(partType.Element("Modifiers").Element("Config"));
            Assert.Equal("AttachPoint1", (string)partType.Element("AttachPoints").Element("AttachPoint").Attribute("name"));
            Assert.Equal("Part", (string)partType.Element("SubpartTypes").Element("SubpartType").Attribute("displayName"));
            Assert.Equal("Fan", (string)part.Element("DesignerParts").Element("DesignerPart").Element("Assembly").Element("Parts").Element("Part").Attribute("partType"));
            Assert.Equal("Default", (string)part.Element("PartStyles").Element("SubpartStyles").Element("Style").Attribute("id"));
            Assert.True(project.Exists("Assets/Resources/Craft/Parts/Prefabs/Fan.prefab"));
            string modData = project.Read("Assets/ModData.asset");
            // Splitting on the path and skipping the first piece leaves one piece per occurrence,
            // so exactly one means the second save added nothing.
            Assert.Single(modData.Split("Definitions/Fan.xml").Skip(1));
        }

        [Fact]
        public void PartDefinition_AddModifiersOwnFirst_AddDesignerPart_AddAttachPoint()
        {
            using var project = NewProject();
            project.Write("Library/ScriptAssemblies/TestModScripts.dll", File.ReadAllBytes(TestPaths.ModScriptsAssembly));
            // "load" makes the test assembly's Booster modifier available before the part is
            // created and edited.
            string output = project.RunChecked(Steps(new[] { "load" }, CreatePart(), new[]
            {
                "inspect", Fan, "pick", "Add Modifiers=Booster", "click", "Add", "click", "Add Designer Part", "click", "Add Attach Point", "inspect", Fan, "click", "Save Part",
            }));
            // The popup lists the mod's own modifiers first, then a separator line, then the API
            // modifiers.
            Assert.Contains("[Popup] Add Modifiers: --Select Modifier to Add-- {--Select Modifier to Add--|Booster|---------------------|Config|FuelTank}\n", output);
            // Dumps the saved prefab with the assembly loaded again.
            output = project.RunChecked("load", "show", Fan);
            Assert.Contains("GameObject DesignerPart2", output);
            Assert.Contains("GameObject AttachPoint2", output);
            // Split count minus one gives the number of occurrences; three Booster editor scripts
            // are expected in the dump.
            Assert.Equal(3, output.Split("[BoosterEditorScript]").Length - 1);
            // The saved XML uses the modifier's type ID as the element name and writes the default
            // thrust of 10.
            Assert.Contains("<TestMod.Booster thrust=\"10\" />", project.Read("Assets/Resources/Craft/Parts/Definitions/Fan.xml"));
        }

        [Fact]
        public void PartCamera_CenterCameraLooksAtFocus_ErrorWithoutFocus()
        {
            using var project = NewProject();
            // A camera prefab template whose FOCUS placeholder is replaced below. The Focus child
            // sits at (10, 0, 0) and the camera keeps the default position.
            const string Camera = "{\"type\":\"UnityEngine.GameObject\",\"root\":{\"id\":1,\"name\":\"Cam\",\"components\":["
                + "{\"id\":2,\"type\":\"UnityEngine.Transform\",\"assembly\":\"UnityEngine\"},{\"id\":3,\"type\":\"UnityEngine.Camera\",\"assembly\":\"UnityEngine\"},"
                + "{\"id\":4,\"type\":\"ModApi.Craft.Parts.Editor.PartDefinitionCamera\",\"assembly\":\"ModApi\",\"fields\":{\"_cameraFocusTransform\":FOCUS}}],"
                + "\"children\":[{\"id\":5,\"name\":\"Focus\",\"components\":[{\"id\":6,\"type\":\"UnityEngine.Transform\",\"assembly\":\"UnityEngine\",\"fields\":{\"m_LocalPosition\":{\"x\":10,\"y\":0,\"z\":0}}}]}]}}";
            // "$local" 6 refers to the Focus child's Transform, which has id 6; the second prefab
            // has no focus at all.
            project.Write("Assets/Cam.prefab", Camera.Replace("FOCUS", "{\"$local\":6}"));
            project.Write("Assets/NoFocus.prefab", Camera.Replace("FOCUS", "null"));
            string output = project.RunChecked("inspect", "Assets/Cam.prefab", "click", "CenterCamera", "show", "Assets/Cam.prefab", "inspect", "Assets/NoFocus.prefab", "click", "CenterCamera");
            // Looking from the origin toward (10, 0, 0) along +x gives a yaw of 90 degrees.
            Assert.Contains("m_LocalRotation: euler (0.00, 90.00, 0.00)", output);
            Assert.Contains("Error: Camera focus transform not set", output);
        }

        [Fact]
        public void PrefabReference_SelectStockPrefab_WritesPathThatSavePartUses()
        {
            using var project = NewProject(stockParts: true);
            const string Tank2 = "Assets/Content/Craft/Parts/Prefabs/Tank2.prefab";
            // Clones Tank2, inspects its Prefab child, picks Nose1 from the stock prefab menu,
            // then saves the part.
            string output = project.RunChecked(Steps(OpenManager(), new[]
            {
                "pick", "Stock Part=Tank1 - Small Tank", "type", "New Part ID=Tank2", "click", "Clone Part",
                "inspect", Tank2 + "#Prefab", "pick", "Select Stock Prefab=Nose1", "inspect", Tank2, "click", "Save Part",
            }));
            Assert.Contains("[Text] Prefab Path: Craft/Parts/Prefabs/Nose1.prefab", output);
            var partType = XElement.Parse(project.Read("Assets/Resources/Craft/Parts/Definitions/Tank2.xml")).Element("PartType");
            // The saved definition uses the picked stock path.
            Assert.Equal("Craft/Parts/Prefabs/Nose1.prefab", (string)partType.Attribute("prefabPath"));
            // With a stock path, the save writes no runtime prefab copy for the part.
            Assert.False(project.Exists("Assets/Resources/Craft/Parts/Prefabs/Tank2.prefab"));

            // Outside a mod project the menu lists the prefabs of the resources folder.
            Directory.Delete(project.PathOf("Assets/ModTools"), true);
            // Puts a prefab into the Resources parts folder so the menu has an entry to offer once
            // the stock Parts.xml is gone.
            project.Write("Assets/Resources/Craft/Parts/Prefabs/Wing.prefab", project.Read(Tank2));
            output = project.RunChecked("inspect", Tank2 + "#Prefab", "pick", "Select Stock Prefab=Wing");
            Assert.Contains("[Text] Prefab Path: Craft/Parts/Prefabs/Wing.prefab", output);
        }

        [Fact]
        public void PartEditorScript_FieldsOrderedAndLabelledByUnityInspectorPartAttribute()
        {
            using var project = NewProject();
            project.RunChecked(CreatePart());
            string output = project.RunChecked("inspect", Fan + "#PartType");
            string config = output.Substring(output.IndexOf("# Inspector: PartType (ConfigEditorScript)"));
            // Carriage returns are removed before comparing, so the fixed field order and labels
            // match on any line ending. The expected order is the Cost header, then Price 100,
            // Category, Sort Order and Mass (t) 1.
            Assert.StartsWith("# Inspector: PartType (ConfigEditorScript)\nCost\n[Int] Price: 100\n[Text] Category: \n[Int] Sort Order: 0\n[Float] Mass (t): 1\n", config.Replace("\r", ""));
            Assert.Contains("[Text] Id: Fan", output);
            // The PartType script on a designer part (parent without PartDefinition) draws nothing.
            output = project.RunChecked("inspect", Fan + "#DesignerParts/Default");
            Assert.DoesNotContain("[Text] Id: Fan", output);
        }

        [Fact]
        public void PartStyles_DefaultInspector_StyleSetKeepsKeysAndValuesAligned_CreatesTextureStyle()
        {
            using var project = NewProject();
            project.RunChecked(CreatePart());
            // Adds one data key and one style to the default style set, names the key Color, then
            // creates a texture style named Chrome.
            string output = project.RunChecked("inspect", Fan + "#PartStyles", "inspect", Fan + "#PartStyles/Default", "click", "Data Keys/+", "click", "Styles/+",
                "inspect", Fan + "#PartStyles/Default", "type", "Data Keys/Element 0=Color", "type", "Create New Texture Style/Style ID=Chrome", "click", "Create Texture Style");
            Assert.Contains("[Toggle] Subparts Share Part Style: False", output);
            Assert.Contains("[List] Styles (size 2", output);
            // Both styles draw a Color field, so each style's values follow the single data key.
            Assert.Equal(2, output.Split("[Text] Color: ").Length - 1);
            Assert.True(project.Exists("Assets/Content/Craft/Parts/Textures/Styles/Chrome.asset"));
            // Whitespace is stripped so the JSON can be matched regardless of how it is formatted.
            string prefab = project.Read(Fan).Replace(" ", "").Replace("\n", "").Replace("\r", "");
            Assert.Contains("\"_dataKeys\":[\"Color\"]", prefab);
            // Each of the two styles holds one empty value, matching the one key.
            Assert.Equal(2, prefab.Split("\"_dataValues\":[\"\"]").Length - 1);
        }

        [Fact]
        public void PartUtilityRules_CreatePartIds_AddModifierWithoutPartType_CloneWithoutPartType_ValidateBrokenPart()
        {
            using var project = NewProject();
            // Runs the body inside the host process and returns everything it printed, which is
            // checked after the lambda.
            string output = project.InProcess(() =>
            {
                // A part ID made only of a space is rejected with an exception.
                Assert.Equal("A part ID is required to create a new part.", Assert.ThrowsAny<Exception>(() => PartUtility.CreatePart(" ")).Message);
                // Creates Fan and opens it in Prefab Mode; the broken-part checks below edit that
                // open stage.
                UnityEditor.AssetDatabase.OpenAsset(UnityEditor.AssetDatabase.LoadAssetAtPath<GameObject>(PartUtility.CreatePart("Fan")));
                // A second creation with the same ID is refused because the prefab exists.
                Assert.Contains("Unable to create part 'Fan' because a prefab already exists", Assert.ThrowsAny<Exception>(() => PartUtility.CreatePart("Fan")).Message);

                var bare = new GameObject("Bare").AddComponent<PartDefinition>();
                // A PartDefinition with no PartType child cannot take a modifier.
                Assert.Equal("Unable to find the 'PartType' game object.", Assert.ThrowsAny<Exception>(() => PartUtility.AddModifier(bare, typeof(FuelTankEditorScript))).Message);

                // A Part element without a PartType logs an error instead of throwing, and no
                // Clone prefab is written.
                PartUtility.ClonePart(new XElement("Part", new XElement("PartStyles")), null, "Clone");

                // The part open in Prefab Mode, broken: its Prefab object moved off the attach points, a designer part not a PartType instance.
                GameObject root = PrefabStageUtility.GetCurrentPrefabStage().prefabContentsRoot;
                root.transform.Find("Prefab").localPosition = new Vector3(0, 1, 0);
                var plain = new GameObject("Plain");
                plain.AddComponent<DesignerPartEditorScript>();
                plain.transform.SetParent(root.transform.Find("DesignerParts"), false);
                // Validation reports both faults as errors, and it writes no definition XML.
                PartUtility.ValidatePart(root.GetComponent<PartDefinition>());
            });
            Assert.Contains("Error: Unable to clone part. The part type XML could not be found.", output);
            Assert.False(project.Exists("Assets/Content/Craft/Parts/Prefabs/Clone.prefab"));
            Assert.Contains("Error: The part has an incorrectly positioned attach point.", output);
            Assert.Contains("Error: The desginer part game object is not part of a prefab instance root.", output);
            Assert.False(project.Exists("Assets/Resources/Craft/Parts/Definitions/Fan.xml"));
        }

        [Fact]
        public void GetPartModifierEditorScriptType_MapsDataTypesOfProjectMainAndApiAssemblies()
        {
            using var project = NewProject();
            project.Write("Library/ScriptAssemblies/TestModScripts.dll", File.ReadAllBytes(TestPaths.ModScriptsAssembly));
            project.InProcess(() =>
            {
                // Loads the test mod assembly so its BoosterData type can be passed in.
                Assembly mod = Assembly.LoadFrom(project.PathOf("Library/ScriptAssemblies/TestModScripts.dll"));
                // A new editor session (domain) starts without the map the first call builds.
                typeof(PartUtility).GetField("_partModifierEditorScriptTypes", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
                // The ?. makes a missing editor type fail the comparison instead of throwing.
                Assert.Equal("BoosterEditorScript", PartUtility.GetPartModifierEditorScriptType(mod.GetType("Assets.Scripts.Craft.Parts.Modifiers.BoosterData"))?.Name);
                Assert.Equal(typeof(FuelTankEditorScript), PartUtility.GetPartModifierEditorScriptType(typeof(FuelTankData)));
                Assert.Equal(typeof(ConfigEditorScript), PartUtility.GetPartModifierEditorScriptType(typeof(ConfigData)));
                // A type that is not modifier data maps to no editor script.
                Assert.Null(PartUtility.GetPartModifierEditorScriptType(typeof(ModApi.Craft.Parts.PartType)));
            });
        }
    }
}
