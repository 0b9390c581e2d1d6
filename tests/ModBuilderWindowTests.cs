/*
 * Runs the mod builder window end to end by passing scripted step arrays (window, type, click,
 * select, inspect, load, import) to an EditorProject mod-project host, then checks the files left
 * on disk and the text printed. Helpers build the step groups (Start, CreatePart, Steps), and Run
 * joins them into one RunChecked call. Other helpers read results back: Fields gets a JSON asset's
 * "fields" object, Paths gets "$path" values from a list, Extension reads a private window
 * property, and ReadMod opens a saved bundle. Each test makes its own project through NewProject
 * and disposes it with using, so tests share no files. The save tests first start the mod and
 * create a part, a category and a style, so the bundle has content to hold.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Xml.Linq;
using Dorteria.ModTools.Core;
using ModApi.Editor;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The mod builder window's jobs (start, asset lists, add selected assets, save) and the mod data inspector, run
    /// through the example editor host in a mod project folder.
    /// </summary>
    public class ModBuilderWindowTests
    {
        /// <summary>
        /// Starting a mod writes this part manager asset; the CreatePart steps and the Add Selected
        /// Assets test inspect it.
        /// </summary>
        private const string PartManager = "Assets/Content/Craft/Parts/PartManager.asset";
        private const string Propulsion = "Assets/Content/Craft/Parts/RocketEngines/Propulsion.xml";
        /// <summary>
        /// Both the zip entry that ReadMod opens and the one entry every saved bundle is expected
        /// to contain.
        /// </summary>
        private const string Manifest = "Assets/_ModAssets_/ModManifest.xml";

        /// <summary>
        /// Part-manager steps that type the part ID Rocket, click Create Part and then click Save;
        /// the save test runs them after Start so a Rocket part exists to bundle.
        /// </summary>
        private static readonly string[] CreatePart = { "inspect", PartManager, "type", "Part ID=Rocket", "click", "Create Part", "click", "Save" };

        /// <summary>
        /// Fills the four mod fields and clicks Start Creating Mod. The first test expects these
        /// values, in this order, in ModData.asset's _name, _author, _version and _description.
        /// </summary>
        private static string[] Start(string name) => new[]
        {
            "window", "ModBuilderWindow", "type", "Name=" + name, "type", "Author=Ann", "type", "Version=2.1",
            "type", "Description=A test mod.", "click", "Start Creating Mod",
        };

        private static EditorProject NewProject()
        {
            // The config files drive the layer and tag setup on start. The blank line in
            // layers.txt is skipped, and both layer 8 and layer 9 are still updated. tags.txt has
            // no entry for index 1, so the tag list becomes ["Engine", "", "Wheel"].
            var project = new EditorProject(modProject: true);
            project.Write("Assets/ModTools/Config/layers.txt", "8,Parts\n\n9,Ground\n");
            project.Write("Assets/ModTools/Config/tags.txt", "0,Engine\n2,Wheel\n");
            return project;
        }

        /// <summary>
        /// Joins the step groups into one array so the whole sequence runs in a single RunChecked
        /// call. For example, Run(p, Start("X"), CreatePart) starts the mod and then creates the
        /// part, in that order, within the same run.
        /// </summary>
        private static string Run(EditorProject project, params string[][] steps) => project.RunChecked(steps.SelectMany(x => x).ToArray());

        /// <summary>
        /// Turns a literal list of steps into an array, so it can sit beside the Start(...) and
        /// CreatePart arrays in a Run call.
        /// </summary>
        private static string[] Steps(params string[] steps) => steps;

        /// <summary>
        /// Parses the asset as JSON and returns its top-level "fields" object. GetProperty throws
        /// if the asset has no such property, so a wrong asset type fails the test at this point.
        /// </summary>
        private static JsonElement Fields(EditorProject project, string asset) =>
            JsonDocument.Parse(project.Read(asset)).RootElement.GetProperty("fields");

        /// <summary>
        /// Each element of the named list must be an object with a "$path" string. The paths come
        /// back in stored order, so assertions against them also check order and duplicates.
        /// </summary>
        private static string[] Paths(JsonElement fields, string list) =>
            fields.GetProperty(list).EnumerateArray().Select(x => x.GetProperty("$path").GetString()).ToArray();

        /// <summary>
        /// The window is created with GetUninitializedObject, so no constructor runs and the
        /// property getter sees default field values. The tests build expected file names from this
        /// property rather than writing the extension out by hand.
        /// </summary>
        private static string Extension(string property) => (string)typeof(ModBuilderWindow)
            .GetProperty(property, BindingFlags.Instance | BindingFlags.NonPublic)
            .GetValue(RuntimeHelpers.GetUninitializedObject(typeof(ModBuilderWindow)));

        /// <summary>Reads a saved mod file: checks the header of a compressed one, returns the bundle's entries and
        /// the Mod element of the manifest inside it.</summary>
        private static (XElement Mod, string[] Entries) ReadMod(EditorProject project, string file, bool compressed)
        {
            // The whole file is read once so the header can be compared and the remaining bytes
            // wrapped without reading the file again.
            byte[] bytes = File.ReadAllBytes(project.PathOf("ModAssetBundles/" + file));
            Stream bundle = new MemoryStream(bytes);
            // A compressed mod is the header bytes followed by a GZip stream of the zip archive.
            // An uncompressed mod (the MacOS file) is the zip archive itself.
            if (compressed)
            {
                byte[] header = ModManager.CompressedModByteHeader;
                Assert.Equal(header, bytes.Take(header.Length).ToArray());
                // The MemoryStream is opened over the slice after the header, so GZip starts at
                // the first compressed byte and no copy of the array is made.
                bundle = new GZipStream(new MemoryStream(bytes, header.Length, bytes.Length - header.Length), CompressionMode.Decompress);
            }

            using var zip = new ZipArchive(bundle, ZipArchiveMode.Read);
            // GetEntry returns null when the entry is absent, so a bundle without a manifest fails
            // here.
            using var manifest = zip.GetEntry(Manifest).Open();
            // The entry names are copied into an array before returning, because the using
            // declarations dispose the archive when the method exits.
            return (XDocument.Load(manifest).Root.Element("Mod"), zip.Entries.Select(x => x.FullName).ToArray());
        }

        [Fact]
        public void StartCreatingModRunsEverySetupStepAndRestartKeepsExistingFiles()
        {
            using var project = NewProject();
            // Pre-writes a graphics settings asset with one null always-included shader; after
            // start the test expects that array to be empty.
            project.Write("ProjectSettings/GraphicsSettings.asset",
                "{\"type\":\"UnityEngine.Rendering.GraphicsSettings\",\"assembly\":\"UnityEngine\",\"fields\":{\"m_AlwaysIncludedShaders\":[null]}}");

            // A blank name starts nothing.
            string output = Run(project, Steps("window", "ModBuilderWindow", "type", "Name=  ", "click", "Start Creating Mod"));
            // A name made only of spaces counts as blank, so no ModData.asset is written.
            Assert.Contains("Error: The mod needs a name before it can be started.", output);
            Assert.False(project.Exists("Assets/ModData.asset"));

            output = Run(project, Start("Test Mod"));
            var data = Fields(project, "Assets/ModData.asset");
            Assert.Equal(new[] { "Test Mod", "Ann", "2.1", "A test mod." },
                new[] { "_name", "_author", "_version", "_description" }.Select(x => data.GetProperty(x).GetString()));
            // Once the mod is started, the window's output lists the Save Mod (Debug) button.
            Assert.Contains("[Button] Save Mod (Debug)", output);
            // Lines are trimmed before matching so the pattern is found whether .gitignore uses LF
            // or CRLF line endings.
            Assert.Contains("Assets/_ModAssets_/*", project.Read(".gitignore").Split('\n').Select(x => x.Trim()));
            var settings = Fields(project, "ProjectSettings/ProjectSettings.asset");
            // Start changes the player settings: unused mesh component stripping is turned off and
            // Metal appears among the graphics APIs.
            Assert.False(settings.GetProperty("m_StripUnusedMeshComponents").GetBoolean());
            Assert.Contains("Metal", settings.GetProperty("m_GraphicsApis").ToString());
            Assert.Equal(0, Fields(project, "ProjectSettings/GraphicsSettings.asset").GetProperty("m_AlwaysIncludedShaders").GetArrayLength());
            // Each update line shows the old name and the new one. Here every slot was empty, so
            // each line reads '' -> name.
            Assert.Contains("Updating Layer 8: '' -> 'Parts'", output);
            Assert.Contains("Updating Layer 9: '' -> 'Ground'", output);
            Assert.Contains("Updating Tag 2: '' -> 'Wheel'", output);
            var tagManager = Fields(project, "ProjectSettings/TagManager.asset");
            Assert.Equal("Ground", tagManager.GetProperty("layers")[9].GetString());
            // Tag 2 sits at index 2, and the missing index 1 is padded with an empty string,
            // giving three entries.
            Assert.Equal(new[] { "Engine", "", "Wheel" }, tagManager.GetProperty("tags").EnumerateArray().Select(x => x.GetString()));
            Assert.Contains("public class Mod : ModApi.Mods.GameMod", project.Read("Assets/Scripts/Mod.cs"));
            // The generated settings class passes the mod name, as typed, to its base constructor.
            Assert.Contains("base(\"Test Mod\")", project.Read("Assets/Scripts/ModSettings.cs"));
            // Only the type name's ending is checked, so the test does not pin the namespace of
            // these generated assets.
            Assert.EndsWith(".PartManager", JsonDocument.Parse(project.Read(PartManager)).RootElement.GetProperty("type").GetString());
            Assert.EndsWith(".PartModelImportDataSet", JsonDocument.Parse(project.Read("Assets/Content/Craft/Parts/Meshes/_PartModelImportData.asset")).RootElement.GetProperty("type").GetString());
            // The UI resource database prefix is the mod name followed by a slash, while the
            // overrides database uses the fixed prefix "Ui/".
            Assert.Equal("Test Mod/", Fields(project, "Assets/Content/XML UI/UIResourceDatabase.asset").GetProperty("PathPrefix").GetString());
            Assert.Equal("Ui/", Fields(project, "Assets/Content/XML UI Overrides/UIOverridesResourceDatabase.asset").GetProperty("PathPrefix").GetString());
            var propulsion = XDocument.Parse(project.Read(Propulsion)).Root;
            // The propulsion skeleton holds exactly these three child elements, in this order.
            Assert.Equal(new[] { "Fuels", "RocketEngines", "RocketNozzles" }, propulsion.Elements().Select(x => x.Name.LocalName));
            // Start writes 14 help text files, searched across every folder under Assets.
            Assert.Equal(14, Directory.GetFiles(project.PathOf("Assets"), "_Help_ *.txt", SearchOption.AllDirectories).Length);
            Assert.Contains("Mod Builder Window", project.Read("Assets/_Help_ Getting Started.txt"));

            // The reimport of the content folders ran the style postprocessors.
            Assert.True(project.Exists("Assets/Resources/Craft/Parts/Textures/TextureStyles.xml"));

            // Starting again (with the mod data gone) keeps every file the first start wrote or the user changed.
            project.Write(".gitignore", "mine");
            project.Write("Assets/Scripts/Mod.cs", "// mine");
            project.Write(Propulsion, "<Propulsion><Fuels><Fuel id=\"X\"/></Fuels></Propulsion>");
            project.Write("Assets/_Help_ Getting Started.txt", "mine");
            // Deleting ModData makes the window offer Start Creating Mod again while every other
            // file from the first start stays in place.
            File.Delete(project.PathOf("Assets/ModData.asset"));
            output = Run(project, Start("Other Mod"));
            Assert.Equal("Other Mod", Fields(project, "Assets/ModData.asset").GetProperty("_name").GetString());
            // The layers already have their names, so the second start prints no layer update
            // lines.
            Assert.DoesNotContain("Updating Layer", output);
            Assert.Equal("mine", project.Read(".gitignore"));
            Assert.Equal("// mine", project.Read("Assets/Scripts/Mod.cs"));
            Assert.Contains("Fuel id=\"X\"", project.Read(Propulsion));
            Assert.Equal("mine", project.Read("Assets/_Help_ Getting Started.txt"));
            // The generated settings script and the UI database prefix still carry the first name,
            // "Test Mod", even though ModData now says "Other Mod".
            Assert.Contains("base(\"Test Mod\")", project.Read("Assets/Scripts/ModSettings.cs"));
            Assert.Equal("Test Mod/", Fields(project, "Assets/Content/XML UI/UIResourceDatabase.asset").GetProperty("PathPrefix").GetString());
        }

        [Fact]
        public void AssetListsAreShownAndInvalidPartXmlIsRemoved()
        {
            using var project = NewProject();
            // Rocket.xml has a Part root and is kept. Fuels.xml has a Fuels root, which is not one
            // of the accepted roots, so it is expected to be removed.
            project.Write("Assets/Parts/Rocket.xml", "<Part><PartType id=\"Rocket\" prefabPath=\"Assets/Rocket.prefab\"/></Part>");
            project.Write("Assets/Parts/Fuels.xml", "<Fuels/>");
            // Opens the Parts foldout, sets the list size to 2 through its serialized array path,
            // then assigns both XML files.
            string output = Run(project, Start("Test Mod"), Steps(
                "window", "ModBuilderWindow", "click", "Parts", "type", "_parts.Array.size=2",
                "type", "_parts.Array.data[0]=Assets/Parts/Rocket.xml", "type", "_parts.Array.data[1]=Assets/Parts/Fuels.xml"));
            // Foldouts that were never opened show ▸ and the size of their empty list.
            foreach (var list in new[] { "Prefabs", "Other Assets", "Persistent Objects" })
            {
                Assert.Contains($"Foldout ▸ {list} (size 0)\n", output);
            }

            // These lists are also drawn as disabled.
            foreach (var list in new[] { "Part Categories", "Part Texture Styles", "Part Style Extensions", "Ui Resource Databases", "Assemblies" })
            {
                Assert.Contains($"Foldout ▸ {list} (size 0) (disabled)", output);
            }

            // The removal message names the three root elements the parts list accepts.
            Assert.Contains("Removing asset 'Assets/Parts/Fuels.xml' from parts list because it is not valid 'Part','DesignerParts','DesignerPart' XML.", output);
            // The list shrinks from 2 to 1, and element 0 is the Rocket XML shown as a TextAsset.
            Assert.Contains("Foldout ▾ Parts (size 1)\n  [Int] Size: 1\n  [Object] Element 0: Rocket (TextAsset)\n", output);
        }

        [Fact]
        public void AddSelectedAssetsFilesEachAssetIntoItsList()
        {
            using var project = NewProject();
            project.Write("Assets/Parts/Rocket.xml", "<Part><PartType id=\"Rocket\" prefabPath=\"Assets/Rocket.prefab\"/></Part>");
            project.Write("Assets/Notes.txt", "notes");
            // Rocket.xml appears twice to check duplicate handling. The category, style and prefab
            // assets are created by the steps below, and Notes.txt is an unrelated text file.
            var add = new[]
            {
                "Assets/Parts/Rocket.xml", "Assets/Parts/Rocket.xml", "Assets/Content/Craft/Parts/Categories/Cat.asset",
                "Assets/Content/Craft/Parts/Textures/Styles/Blue.asset", "Assets/Content/Craft/Parts/Prefabs/Rocket.prefab", "Assets/Notes.txt",
            };
            // Creates the Rocket part (which writes the Rocket prefab), the category Cat and the
            // style Blue, so every path in the list exists.
            Run(project, Start("Test Mod"), Steps(
                "inspect", PartManager, "type", "Part ID=Rocket", "click", "Create Part", "type", "Create New Designer Part Category/Name=Cat",
                "click", "Create Category", "type", "Style ID=Blue", "click", "Create Style"));
            // Each asset is selected and added on its own, in the order of the list, all within
            // one window session.
            Run(project, Steps("window", "ModBuilderWindow"), add.SelectMany(x => new[] { "select", x, "click", "Add Selected Assets" }).ToArray());
            var data = Fields(project, "Assets/ModData.asset");
            // The duplicate Rocket.xml is stored once. The category and style assets appear in
            // none of the three lists checked here.
            Assert.Equal(new[] { "Assets/Parts/Rocket.xml" }, Paths(data, "_parts"));
            Assert.Equal(new[] { "Assets/Content/Craft/Parts/Prefabs/Rocket.prefab" }, Paths(data, "_prefabs"));
            Assert.Equal(new[] { "Assets/Notes.txt" }, Paths(data, "_otherAssets"));
        }

        [Fact]
        public void SaveModWritesBundlesWithTheirAssetsAndManifestForEachPlatform()
        {
            using var project = NewProject();
            // Puts the compiled test mod assembly where the save expects script assemblies. It
            // then appears as TestModScripts.bytes in the bundle, and its Booster modifier appears
            // under PartModifiers.
            project.Write("Library/ScriptAssemblies/TestModScripts.dll", File.ReadAllBytes(TestPaths.ModScriptsAssembly));
            // A UI layout file that is imported later in the run, so the UI resource database has
            // content to list.
            project.Write("Assets/Content/XML UI/Panel.xml", "<XmlLayout/>");
            string prefab = "Assets/Content/Craft/Parts/Prefabs/Rocket.prefab";
            Run(project, Start("Test Mod"), CreatePart, Steps(
                "type", "Create New Designer Part Category/Name=Cat", "click", "Create Category", "type", "Style ID=Blue", "click", "Create Style",
                "import", "Assets/Content/XML UI/Panel.xml"));

            // Debug: the editor's platform (Windows) only; the empty propulsion skeleton is left out.
            string output = Run(project, Steps("load", "window", "ModBuilderWindow", "click", "Persistent Objects", "type", "_persistentObjects.Array.size=1",
                "type", "_persistentObjects.Array.data[0]=" + prefab, "click", "Save Mod (Debug)"));
            // Expected file names are built from the window's own extension property.
            string standalone = Extension("ModFileExtensionStandalone");
            Assert.Contains("Saved the mod for Windows", output);
            // The Debug save writes exactly one file, for the editor's platform.
            Assert.Equal(new[] { "Test Mod." + standalone }, Directory.GetFiles(project.PathOf("ModAssetBundles")).Select(Path.GetFileName));
            var (mod, entries) = ReadMod(project, "Test Mod." + standalone, true);
            // The saved part XML and its runtime prefab both live under Assets/Resources and are
            // bundled alongside the Content assets.
            string xml = "Assets/Resources/Craft/Parts/Definitions/Rocket.xml";
            string partPrefab = "Assets/Resources/Craft/Parts/Prefabs/Rocket.prefab";
            string textureStyles = "Assets/Resources/Craft/Parts/Textures/TextureStyles.xml";
            // Both sides are sorted, so only the set of entries matters and not their order in the
            // zip.
            Assert.Equal(
                new[]
                {
                    Manifest, "Assets/_ModAssets_/TestModScripts.bytes", prefab, "Assets/Content/XML UI/UIResourceDatabase.asset", xml, partPrefab,
                    "Assets/Content/Craft/Parts/Categories/Cat.asset", textureStyles,
                }.OrderBy(x => x),
                entries.OrderBy(x => x));
            // The five text attributes must match exactly, including the build Unity version.
            Assert.Equal(new[] { "Test Mod", "Ann", "2.1", "A test mod.", "2019.2.3f1" },
                new[] { "name", "author", "version", "description", "buildUnityVersion" }.Select(x => (string)mod.Attribute(x)));
            // These three attributes are only required to be present and non-empty.
            Assert.All(new[] { "apiVersion", "buildGameVersion", "buildOperatingSystem" }, x => Assert.False(string.IsNullOrEmpty((string)mod.Attribute(x))));
            Assert.Equal(prefab, (string)mod.Element("PersistentObjects").Element("PersistentObject").Attribute("path"));
            var part = mod.Element("Parts").Elements("Part").Single();
            // The part's paths point to the Resources copies, not to the Content prefab.
            Assert.Equal(new[] { "Rocket", xml, partPrefab }, new[] { "id", "xmlPath", "prefabPath" }.Select(x => (string)part.Attribute(x)));
            Assert.Equal("Assets/Content/Craft/Parts/Categories/Cat.asset", (string)mod.Element("PartCategories").Element("PartCategory").Attribute("path"));
            // The single style Blue gives a count of 1 and a path to the generated
            // TextureStyles.xml.
            Assert.Equal(new[] { "1", textureStyles }, new[] { "count", "path" }.Select(x => (string)mod.Element("PartTextureStyles").Attribute(x)));
            Assert.Equal("0", (string)mod.Element("PartStyleExtensions").Attribute("count"));
            // With no style extensions the manifest records a count of 0 and omits the path
            // attribute.
            Assert.Null(mod.Element("PartStyleExtensions").Attribute("path"));
            var modifiers = mod.Element("PartModifiers").Element("Assembly");
            // StartsWith allows for the rest of the assembly's full name after the comma.
            Assert.StartsWith("TestModScripts,", (string)modifiers.Attribute("name"));
            Assert.Equal("Assets.Scripts.Craft.Parts.Modifiers.BoosterData", (string)modifiers.Element("Modifier").Attribute("type"));
            var database = mod.Element("UIResourceDatabases").Elements("UIResourceDatabase").Single();
            // The attributes are compared as strings, so the count is "2" and the flag is
            // lower-case "false".
            Assert.Equal(new[] { "Assets/Content/XML UI/UIResourceDatabase.asset", "2", "false" },
                new[] { "path", "assetCount", "isOverride" }.Select(x => (string)database.Attribute(x)));

            // Release: Windows and MacOS (MacOS uncompressed), then Android; a propulsion file with an entry is included.
            project.Write(Propulsion, "<Propulsion><Fuels/><RocketEngines><RocketEngine id=\"E\"/></RocketEngines></Propulsion>");
            Run(project, Steps("load", "window", "ModBuilderWindow", "click", "Save Mod (Windows/MacOS)", "click", "Save Mod (Android)"));
            // Each file is paired with its compression flag: the Windows and Android files have
            // the header and GZip, and the MacOS file is a plain zip.
            foreach (var (file, compressed) in new[]
            {
                ("Test Mod." + standalone, true), ("Test Mod_MacOS." + standalone, false), ("Test Mod." + Extension("ModFileExtensionAndroid"), true),
            })
            {
                (mod, entries) = ReadMod(project, file, compressed);
                Assert.Contains(Propulsion, entries);
                Assert.Contains(xml, entries);
                // Every platform's manifest still lists the Rocket part.
                Assert.Equal("Rocket", (string)mod.Element("Parts").Element("Part").Attribute("id"));
            }
        }

        [Fact]
        public void SaveModLeavesOutUnresolvedPartsAndInvalidPropulsionXml()
        {
            using var project = NewProject();
            // NoId.xml has no id attribute, NoPrefab.xml names a prefab that does not exist, and
            // the propulsion XML is cut off after an open tag, so it does not parse.
            project.Write("Assets/Parts/NoId.xml", "<Part><PartType prefabPath=\"Assets/Rocket.prefab\"/></Part>");
            project.Write("Assets/Parts/NoPrefab.xml", "<Part><PartType id=\"Ghost\" prefabPath=\"Assets/Missing.prefab\"/></Part>");
            project.Write(Propulsion, "<Propulsion><Fuels>");
            string output = Run(project, Start("Test Mod"), Steps(
                "select", "Assets/Parts/NoId.xml", "click", "Add Selected Assets", "select", "Assets/Parts/NoPrefab.xml", "click", "Add Selected Assets",
                "click", "Save Mod (Debug)"));
            // Each failure is reported on its own line, yet the save still runs to the end and
            // writes the Windows file.
            Assert.Contains("Error: The part ID for part 'Assets/Parts/NoId.xml' could not be found.", output);
            Assert.Contains("Error: The prefab 'Assets/Missing.prefab' for part 'Assets/Parts/NoPrefab.xml' could not be found.", output);
            Assert.Contains("Error: Unable to include a part in the mod", output);
            Assert.Contains("Error: An error occurred loading the propulsion xml file.", output);
            Assert.Contains("Saved the mod for Windows", output);
            var (mod, entries) = ReadMod(project, "Test Mod." + Extension("ModFileExtensionStandalone"), true);
            // Neither part nor the broken propulsion file reaches the bundle, which holds only the
            // manifest.
            Assert.Empty(mod.Element("Parts").Elements());
            Assert.Equal(new[] { Manifest }, entries);
        }

        [Fact]
        public void ModDataInspectorEditOpensTheModBuilderWindow()
        {
            using var project = NewProject();
            Run(project, Start("Test Mod"));
            string output = Run(project, Steps("inspect", "Assets/ModData.asset", "click", "Edit"));
            Assert.Contains("[Button] Edit", output);
            // The expected title is read from a freshly created window, so the assertion follows
            // the window's own title text.
            Assert.Contains("[Window opened] " + new ModBuilderWindow().titleContent.text, output);
        }
    }
}
