/*
 * Drives the example editor host through import, menu, inspect, click, type, pick, show and window
 * steps against a temporary project. It then checks the logs, the generated XML, the .meta user
 * data, and the dumped mesh and texture state. Helpers write assets in the host's JSON dump format
 * (type, assembly, fields), read a model's XML user data out of its .meta JSON, and build
 * greyscale PNGs with BigGustave. One test calls the postprocessor's non-public
 * OnPostprocessAllAssets by reflection inside an in-process session. Another calls
 * UpdateUVsWithQTerm directly on a mesh, with no host.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Xml.Linq;
using BigGustave;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The asset postprocessors (generated part XML, part model import, texture import settings), the part
    /// model import data inspector and drawer, and the detail texture builder window, run in the example editor host.
    /// </summary>
    public class ImportJobsTests
    {
        const string Parts = "Assets/Content/Craft/Parts/";
        const string Meshes = Parts + "Meshes/";
        /// <summary>
        /// The CreatePartModelImportDataSet menu writes its data set to this path when nothing is
        /// selected, so the tests inspect it here.
        /// </summary>
        const string ImportData = Meshes + "_PartModelImportData.asset";
        /// <summary>
        /// ModData starts with its three lists empty, so any entries the regenerations add show up
        /// in the dump.
        /// </summary>
        const string ModData = "{\"type\":\"ModApi.Editor.ModData\",\"assembly\":\"ModApi.Editor\",\"fields\":{\"_partCategories\":[],\"_partTextureStyles\":[],\"_partStyleExtensions\":[]}}";

        // Body: three materials on separate vertices; Tank_Collider: two materials, no uvs.
        const string TankObj = "o Body\nv 0 0 0\nv 1 0 0\nv 0 1 0\nv 3 5 4\nv 4 0 3\nv 0 2 0\nv 2 0 0\nv 0 0 2\nv 2 2 0\nvt 0.2 0.4\nvt 0.5 0.5\n"
            + "usemtl Hull\nf 1/1 2/2 3/1\nusemtl Trim\nf 4/1 5/2 6/1\nusemtl Dark\nf 7/1 8/2 9/1\n"
            + "o Tank_Collider\nv 0 0 1\nv 1 0 1\nv 0 1 1\nusemtl A\nf 10 11 12\nusemtl B\nf 12 11 10\n";

        /// <summary>
        /// The doubled braces in the interpolated string emit literal braces. For example,
        /// Dump("DesignerPartCategory", "\"_id\":\"Tanks\"") gives
        /// {"type":"ModApi.Craft.Parts.DesignerPartCategory","assembly":"ModApi","fields":{"_id":"Tanks"}}.
        /// </summary>
        static string Dump(string type, string fields) => $"{{\"type\":\"ModApi.Craft.Parts.{type}\",\"assembly\":\"ModApi\",\"fields\":{{{fields}}}}}";

        /// <summary>
        /// The display name is the id followed by " style". Two calls with the same id therefore
        /// give identical assets, which is the duplicate case used below.
        /// </summary>
        static string TextureStyle(string id) => Dump("Styles.Editor.PartTextureStyleDefinition", $"\"_id\":\"{id}\",\"_displayName\":\"{id} style\"");

        /// <summary>
        /// The .meta file is JSON whose userData property is a string holding the XML. That string
        /// is parsed as a single root element, so a missing property or non-XML text throws.
        /// </summary>
        static XElement UserData(EditorProject project, string model) =>
            XElement.Parse(JsonDocument.Parse(project.Read(model + ".meta")).RootElement.GetProperty("userData").GetString());

        /// <summary>The uv0 line of Body: its uvs with w per submesh (three vertices each).</summary>
        static string BodyUvs(params string[] w) => "uv0: " + string.Join(" ", w.SelectMany(x => new[] { $"(0.20, 0.40, 0.00, {x})", $"(0.50, 0.50, 0.00, {x})", $"(0.20, 0.40, 0.00, {x})" }));

        /// <summary>
        /// Builds a size × size image without alpha, with the same grey value in red, green and
        /// blue at each pixel.
        /// </summary>
        static byte[] Png(int size, Func<int, int, byte> grey)
        {
            var builder = PngBuilder.Create(size, size, false);
            for (int y = 0; y < size; y++)
                for (int x = 0; x < size; x++)
                    builder.SetPixel(grey(x, y), grey(x, y), grey(x, y), x, y);
            return builder.Save();
        }

        [Fact]
        public void PartXml_IsRegeneratedWithModDataLists_OncePerImportBatch()
        {
            using var project = new EditorProject();
            project.Write("Assets/ModData.asset", ModData);
            project.Write(Parts + "Categories/Tanks.asset", Dump("DesignerPartCategory", "\"_id\":\"Tanks\",\"_displayName\":\"Fuel Tanks\""));
            project.Write(Parts + "Textures/Styles/Metal.asset", TextureStyle("Metal"));
            project.Write(Parts + "Textures/Styles/Plastic.asset", TextureStyle("Plastic"));
            // The extension points at Metal.asset through a $path reference, so the regenerated
            // extension XML should carry a TextureStyle element with id Metal.
            project.Write(Parts + "Styles/TankMetal.asset", Dump("Styles.Editor.PartStyleExtension",
                $"\"_partId\":\"Tank1\",\"_subpartIndex\":1,\"_styleId\":\"Default\",\"_textureStyles\":[{{\"$path\":\"{Parts}Textures/Styles/Metal.asset\"}}]"));
            // An extension with an empty texture style list should be left out of both the XML and
            // ModData. That is why a single extension is expected below.
            project.Write(Parts + "Styles/NoStyles.asset", Dump("Styles.Editor.PartStyleExtension", "\"_partId\":\"Tank2\",\"_textureStyles\":[]"));

            // All five assets go into one import step, so they form one batch. The show step runs
            // afterwards to dump ModData.
            string output = project.Run("import", Parts + "Categories/Tanks.asset", Parts + "Textures/Styles/Metal.asset", Parts + "Textures/Styles/Plastic.asset",
                Parts + "Styles/TankMetal.asset", Parts + "Styles/NoStyles.asset", "show", "Assets/ModData.asset");

            Assert.Equal(0, project.ExitCode);
            // Assert.Single with a predicate needs exactly one matching line. Each regeneration
            // log therefore appears once per batch, even though several assets in the batch touch
            // it.
            foreach (string log in new[] { "Designer Part Categories Updated", "Part Texture Styles XML Regenerated", "Part Style Extensions XML Regenerated" })
                Assert.Single(output.Split('\n'), l => l.Trim() == log);
            var styles = XDocument.Parse(project.Read("Assets/Resources/Craft/Parts/Textures/TextureStyles.xml")).Root;
            // Both styles are written, in the order Metal then Plastic.
            Assert.Equal(new[] { "Metal", "Plastic" }, styles.Elements("TextureStyle").Select(x => (string)x.Attribute("id")));
            var extension = Assert.Single(XDocument.Parse(project.Read("Assets/Resources/Craft/Parts/Styles/PartStyleExtensions.xml")).Root.Elements());
            Assert.Equal("Tank1", (string)extension.Attribute("partId"));
            Assert.Equal("Metal", (string)extension.Element("TextureStyle").Attribute("id"));
            // The dump puts each list entry on its own indented line under a "size N" header. The
            // expected text matches that layout after the trailing newlines are normalised.
            Assert.Contains("_partCategories: size 1\n    [0]: Tanks (DesignerPartCategory)", output);
            Assert.Contains("_partStyleExtensions: size 1\n    [0]: TankMetal (PartStyleExtension)", output);
            Assert.Contains("_partTextureStyles: size 2\n    [0]: Metal (PartTextureStyleDefinition)\n    [1]: Plastic (PartTextureStyleDefinition)", output);
        }

        [Fact]
        public void PartXml_DuplicateTextureStyleIdsAreLogged_AndMovesIntoWatchedFoldersRegenerate()
        {
            using var project = new EditorProject();
            string styles = Parts + "Textures/Styles/", xml = "Assets/Resources/Craft/Parts/Textures/TextureStyles.xml";
            project.Write(styles + "Metal.asset", TextureStyle("Metal"));
            project.Write(styles + "Metal2.asset", TextureStyle("Metal"));

            // Both assets carry the id Metal.
            string output = project.Run("import", styles + "Metal.asset", styles + "Metal2.asset");

            Assert.Contains("Error: Texture styles contain duplicate detail texture id 'Metal'.", output);
            // The duplicate is only logged. Both TextureStyle elements are still written.
            Assert.Equal(2, XDocument.Parse(project.Read(xml)).Root.Elements().Count());

            // Moves are reported by the editor's own asset moves, which the host has no step for: the batch is sent here.
            File.Delete(project.PathOf(xml));
            // The method is static and non-public, so it is looked up with both binding flags and
            // invoked with a null target.
            var onPostprocessAllAssets = typeof(ModApi.Editor.AssetPostprocessor).GetMethod("OnPostprocessAllAssets", BindingFlags.Static | BindingFlags.NonPublic);
            project.InProcess(() =>
            {
                // The four arrays are the imported, deleted, moved and moved-from paths.
                // Metal.asset is reported as moved into the watched styles folder from directly
                // under Assets.
                string[] none = new string[0], inFolder = { styles + "Metal.asset" }, outside = { "Assets/Metal.asset" };
                onPostprocessAllAssets.Invoke(null, new object[] { none, none, inFolder, outside });
                // The XML was deleted just before this call, so finding it again shows that the
                // move alone triggered a regeneration. The check runs inside InProcess, where the
                // current directory is the project root.
                Assert.True(project.Exists(xml));
            });
        }

        [Fact]
        public void PartModelImport_SaveChangesWritesUserData_AndTheReimportEncodesAndMergesSubmeshes()
        {
            using var project = new EditorProject();
            project.Write(Meshes + "Tank.obj", TankObj);
            // The reimported model's dump should list this material exactly twice (see the count
            // at the end).
            project.Write("Assets/ModTools/Parts/Materials/PartEditorTestMaterial.mat", "material");

            // These steps create the data set, add a model entry, and point it at Tank.obj. They
            // then open Body, set subpart 1, map submesh 1 to Trim 3, enter the sort order 2,0,1
            // and turn on anti-distortion. Finally they re-inspect the set and press Save Changes,
            // which writes the .meta user data and reimports the model.
            string output = project.Run("menu", EditorProject.MenuPath("CreatePartModelImportDataSet"), "inspect", ImportData, "click", "Add Model", "click", "Models",
                "click", "[new]", "type", "Model=" + Meshes + "Tank.obj", "click", "Meshes", "click", "Body", "type", "Subpart Id=1",
                "pick", "Submesh 1=Trim 3", "type", "Sort Order Override=2,0,1", "click", "Anti Distortion",
                "inspect", ImportData, "click", "Save Changes", "show", Meshes + "Tank.obj");

            Assert.Equal(0, project.ExitCode);
            Assert.Contains("Foldout ▾ Tank\n    Foldout ▾ Meshes (size 2)", output);
            Assert.Contains("Foldout ▸ Tank_Collider", output);
            Assert.Contains("Importing Part Model : " + Meshes + "Tank.obj", output);
            var body = UserData(project, Meshes + "Tank.obj").Elements().Single(x => (string)x.Attribute("id") == "Body");
            // submeshMap 0,3,2 comes from submesh 0 keeping Primary (0), submesh 1 being picked as
            // Trim 3 (3), and submesh 2 keeping its default Trim 2 (2).
            Assert.Equal("<PartMeshData id=\"Body\" submeshCount=\"3\" isCollider=\"false\" subpartId=\"1\" submeshMap=\"0,3,2\" antiDistortion=\"true\" sortOrderOverride=\"2,0,1\" />", body.ToString());
            // Subpart 1 with levels 0, 3, 2 gives 10.1, 13.1, 12.1; the override puts submesh 2's triangles first, then 0, then 1.
            string show = output.Substring(output.LastIndexOf("> show", StringComparison.Ordinal));
            // The three submeshes are merged into one index list. All nine vertices stay in place;
            // only the triangle order changes.
            Assert.Contains("Mesh Body: 9 vertices, uv0 9, uv1 0, 1 submeshes\n    submesh 0: 6 7 8 0 1 2 3 4 5\n    " + BodyUvs("10.10", "13.10", "12.10") + "\n", show);
            // The .obj has no second uv set for the anti-distortion step.
            Assert.Contains("Error: Could not find second UV set on mesh.", output);
            // Splitting on the text and subtracting one counts how many times it occurs.
            Assert.Equal(2, show.Split("[0]: PartEditorTestMaterial (Material)").Length - 1);
        }

        [Fact]
        public void PartModelImport_RewritesUserData_KeepsColliders_AndLeavesModelsWithoutUserData()
        {
            using var project = new EditorProject();
            project.Write(Meshes + "Tank.obj", TankObj);
            // Serialising an anonymous object gives {"userData":"..."}, the same shape that
            // UserData reads back.
            project.Write(Meshes + "Tank.obj.meta", JsonSerializer.Serialize(new { userData = "<PartModelData><PartMeshData id='Body' subpartId='2' submeshMap='2,1' />"
                + "<PartMeshData id='Tank_Collider' isCollider='true' /><PartMeshData id='Old' /></PartModelData>" }));
            // Plain.obj has no .meta file, so it has no user data at all.
            project.Write(Meshes + "Plain.obj", TankObj);

            string output = project.Run("import", Meshes + "Tank.obj", Meshes + "Plain.obj", "show", Meshes + "Tank.obj", "show", Meshes + "Plain.obj");

            Assert.Equal(0, project.ExitCode);
            Assert.Contains("Importing Part Model : " + Meshes + "Tank.obj", output);
            // A model without user data does not go through the part model import.
            Assert.DoesNotContain("Importing Part Model : " + Meshes + "Plain.obj", output);
            // The existing attributes keep their order and the computed ones are appended. The
            // entry Old, which has no mesh in the model, is dropped, and the collider keeps
            // isCollider="true".
            Assert.Equal("<PartModelData><PartMeshData id=\"Body\" subpartId=\"2\" submeshMap=\"2,1\" submeshCount=\"3\" isCollider=\"false\" antiDistortion=\"false\" />"
                + "<PartMeshData id=\"Tank_Collider\" isCollider=\"true\" submeshCount=\"2\" antiDistortion=\"false\" /></PartModelData>",
                UserData(project, Meshes + "Tank.obj").ToString(SaveOptions.DisableFormatting));
            int showTank = output.IndexOf("> show", StringComparison.Ordinal), showPlain = output.LastIndexOf("> show", StringComparison.Ordinal);
            // As in the save-changes test, subpart 2 with levels 2, 1 and 2 gives the w values
            // 22.1, 21.1 and 22.1. The tank text runs from the first show to the last, and the
            // plain text is the last show onward.
            string tank = output.Substring(showTank, showPlain - showTank), plain = output.Substring(showPlain);
            // Submesh 2 has no map entry and keeps its own index.
            Assert.Contains("Mesh Body: 9 vertices, uv0 9, uv1 0, 1 submeshes\n    submesh 0: 0 1 2 3 4 5 6 7 8\n    " + BodyUvs("22.10", "21.10", "22.10") + "\n", tank);
            // The collider's .obj faces have no uvs, so uv0 is all zeros. Its two submeshes stay
            // separate in both models.
            string untouched = "Mesh Tank_Collider: 3 vertices, uv0 3, uv1 0, 2 submeshes\n    submesh 0: 0 1 2\n    submesh 1: 2 1 0\n    uv0: (0.00, 0.00, 0.00, 0.00)";
            Assert.Contains(untouched, tank);
            // Without user data, Body keeps its three submeshes and its w values stay 0.
            Assert.Contains("Mesh Body: 9 vertices, uv0 9, uv1 0, 3 submeshes\n    submesh 0: 0 1 2\n    submesh 1: 3 4 5\n    submesh 2: 6 7 8\n    " + BodyUvs("0.00", "0.00", "0.00") + "\n", plain);
            Assert.Contains(untouched, plain);
            // No .meta is created for the model that had none.
            Assert.False(project.Exists(Meshes + "Plain.obj.meta"));
        }

        [Fact]
        public void AntiDistortion_ScalesUvsByTheXzDistance_ForVerticesMarkedInTheSecondUvSet()
        {
            // The first vertex sits at XZ distance √(3² + 4²) = 5 from the origin.
            var mesh = new UnityEngine.Mesh { vertices = new[] { new UnityEngine.Vector3(3, 5, 4), new UnityEngine.Vector3(1, 0, 0) } };
            mesh.SetUVs(0, new() { new UnityEngine.Vector4(0.2f, 0.4f, 0, 13.1f), new UnityEngine.Vector4(0.5f, 0.5f, 0, 1.1f) });
            // In the second uv set, the first vertex has x = 0 and the second has x = -1. Only the
            // first vertex's uvs change below.
            mesh.SetUVs(1, new() { new UnityEngine.Vector4(0, 0, 0, 0), new UnityEngine.Vector4(-1, 0, 0, 0) });

            ModApi.Editor.Importers.PartModelImporter.UpdateUVsWithQTerm(mesh);

            var uvs = new System.Collections.Generic.List<UnityEngine.Vector4>();
            mesh.GetUVs(0, uvs);
            // The first vertex's u and v are scaled by 5, from (0.2, 0.4) to (1, 2), its z becomes
            // 4, and its w of 13.1 is kept. The second vertex is left unchanged.
            Assert.Equal("(1.00, 2.00, 4.00, 13.10) (0.50, 0.50, 0.00, 1.10)", string.Join(" ", uvs));
        }

        [Fact]
        public void PartModelImportDataSet_AddModelIsSaved_AndEntriesWithoutAModelRefreshAsMissing()
        {
            using var project = new EditorProject();
            // RunChecked fails the test with the host output as the message if the exit code is
            // non-zero.
            project.RunChecked("menu", EditorProject.MenuPath("CreatePartModelImportDataSet"), "inspect", ImportData, "click", "Add Model");
            // The added entry is saved with the placeholder id [new].
            Assert.Contains("\"_id\": \"[new]\"", project.Read(ImportData));

            // The resize validates the set: the saved entry and the one just added (no mesh list yet) have no model.
            string output = project.RunChecked("inspect", ImportData, "click", "Add Model", "inspect", ImportData, "click", "Models", "type", "Size=3");
            Assert.DoesNotContain("Error", output);
            // All three entries are listed as [missing] once the resize refreshes the set: the
            // saved one, the newly added one and the one created by the resize.
            Assert.Equal(3, output.Split("Foldout ▸ [missing]").Length - 1);
        }

        [Fact]
        public void SortOrderOverride_IsCheckedOnTheFirstRefresh()
        {
            using var project = new EditorProject();
            string two = "usemtl A\nf 1 2 3\nusemtl B\nf 3 2 1\n";
            // The objects A to D each have two submeshes built on the same three vertices. Each
            // override is therefore checked against a submesh count of 2.
            project.Write(Meshes + "Sorted.obj", "v 0 0 0\nv 1 0 0\nv 0 1 0\n" + string.Concat("ABCD".Select(c => $"o {c}\n{two}")));
            // The leading space keeps the model importer away from this user data, so only the refresh reads it.
            project.Write(Meshes + "Sorted.obj.meta", JsonSerializer.Serialize(new { userData = " <PartModelData><PartMeshData id='A' sortOrderOverride='0' />"
                + "<PartMeshData id='B' sortOrderOverride='0,2' /><PartMeshData id='C' sortOrderOverride='x,1' /><PartMeshData id='D' sortOrderOverride=' 1, 0 ' /></PartModelData>" }));

            string output = project.Run("menu", EditorProject.MenuPath("CreatePartModelImportDataSet"), "inspect", ImportData, "click", "Add Model", "click", "Models",
                "click", "[new]", "type", "Model=" + Meshes + "Sorted.obj", "show", ImportData);

            Assert.Equal(0, project.ExitCode);
            // A has one index for two submeshes.
            Assert.Contains("Error: The number of submeshes does not match the number of indices found in the sort order override setting '0'. Mesh: A", output);
            // B's index 2 is outside the range 0 to 1.
            Assert.Contains("Error: One or more of the submesh indices in the sort order override setting '0,2' is out of bounds. Mesh: B", output);
            // C's "x" cannot be parsed as an index.
            Assert.Contains("Error: An error occurred trying to process the sort order override string 'x,1'. Mesh: C", output);
            string show = output.Substring(output.LastIndexOf("> show", StringComparison.Ordinal));
            // Rejected overrides are cleared to empty. D's " 1, 0 " is accepted and stored trimmed
            // as "1,0".
            Assert.Equal(new[] { "", "", "", "1,0" }, show.Split('\n').Where(l => l.Contains("_sortOrderOverride:")).Select(l => l.Split(':')[1].Trim()));
        }

        [Fact]
        public void PartMeshImportDataDrawer_ShowsOneRowPerSubmesh_AndOnlyTheToggleForColliders()
        {
            using var project = new EditorProject();
            // Hull has three submeshes (materials A, B and C). Hull_Collider has one face and no
            // material.
            project.Write(Meshes + "Wing.obj", "v 0 0 0\nv 1 0 0\nv 0 1 0\no Hull\nusemtl A\nf 1 2 3\nusemtl B\nf 3 2 1\nusemtl C\nf 1 3 2\no Hull_Collider\nf 1 2 3\n");
            // The .meta already gives Hull a submesh count of 3 and sets antiDistortion to true,
            // which the drawer shows as the toggle's value.
            project.Write(Meshes + "Wing.obj.meta", JsonSerializer.Serialize(new { userData = "<PartModelData><PartMeshData id='Hull' submeshCount='3' antiDistortion='true' /></PartModelData>" }));

            string output = project.Run("menu", EditorProject.MenuPath("CreatePartModelImportDataSet"), "inspect", ImportData, "click", "Add Model", "click", "Models",
                "click", "[new]", "type", "Model=" + Meshes + "Wing.obj", "click", "Meshes", "click", "Hull", "click", "Hull_Collider");

            Assert.Equal(0, project.ExitCode);
            // The rows are taken from the last time Hull is expanded, which is after both foldouts
            // were clicked.
            string[] rows = output.Substring(output.LastIndexOf("Foldout ▾ Hull\n", StringComparison.Ordinal)).Split('\n').Select(l => l.Trim()).ToArray();
            // Each of the three submeshes gets its own popup with the four choices. The collider
            // entry shows only its Is Collider toggle, and the listing then continues with the
            // Model field.
            Assert.Equal(new[] { "Foldout ▾ Hull", "[Toggle] Is Collider: False", "[Toggle] Anti Distortion: True", "[Int] Subpart Id: 0",
                "[Popup] Submesh 0: Primary {Primary|Trim 1|Trim 2|Trim 3}", "[Popup] Submesh 1: Trim 1 {Primary|Trim 1|Trim 2|Trim 3}",
                "[Popup] Submesh 2: Trim 2 {Primary|Trim 1|Trim 2|Trim 3}", "[Text] Sort Order Override:",
                "Foldout ▾ Hull_Collider", "[Toggle] Is Collider: True", "[Object] Model: Wing (GameObject)" }, rows.Take(11));
        }

        [Fact]
        public void PartAndPlanetTextures_GetTheirImportSettings()
        {
            using var project = new EditorProject();
            string detail = Parts + "Textures/Detail/Rust.png", normal = Parts + "Textures/Normal/Rust.png", other = Parts + "Textures/Rust.png";
            string terrain = "Assets/Resources/Planets/Textures/Terrain/Sand.png";
            foreach (string path in new[] { detail, normal, other, terrain })
                project.Write(path, Png(4, (x, y) => 90));

            string output = project.Run("import", detail, normal, other, terrain, "show", detail, "show", normal, "show", other, "show", terrain);

            Assert.Equal(0, project.ExitCode);
            string[] importers = output.Split('\n').Where(l => l.Contains("importer:")).Select(l => l.Trim()).ToArray();
            // The rows follow the order of the show steps: detail, normal, other part texture,
            // then the planet terrain texture.
            Assert.Equal(new[]
            {
                "importer: Default, sRGB False, readable False, mipmaps True, max size 1024, Compressed, alpha None, convert to normal map False",
                "importer: NormalMap, sRGB False, readable False, mipmaps True, max size 1024, CompressedHQ, alpha FromInput, convert to normal map True",
                "importer: Default, sRGB True, readable False, mipmaps True, max size 2048, Compressed, alpha FromInput, convert to normal map False",
                "importer: Default, sRGB True, readable True, mipmaps False, max size 1024, Compressed, alpha None, convert to normal map False",
            }, importers);
        }

        [Fact]
        public void DetailTextureBuilder_WritesTheDetailImageToRed_WithGreenBlueHalfAndAlphaOne()
        {
            using var project = new EditorProject();
            var grey = new byte[1024 * 1024];
            for (int i = 0; i < grey.Length; i++)
                grey[i] = (byte)((i % 1024 + i / 1024) / 8);
            using (var jpg = File.Create(project.PathOf("hull.jpg")))
                new StbImageWriteSharp.ImageWriter().WriteJpg(grey, 1024, 1024, StbImageWriteSharp.ColorComponents.Grey, jpg, 95);
            Directory.CreateDirectory(project.PathOf(Parts + "Textures/Detail"));

            // Browse opens a file panel, and the queued answer supplies the JPEG path. The name
            // field is then filled from the file name, giving hull.
            string output = project.Run("window", "PartDetailTextureBuilderWindow", "click", "Browse", "answer", project.PathOf("hull.jpg"),
                "click", "Build Detail Texture");

            Assert.Equal(0, project.ExitCode);
            Assert.Contains("[Text] Texture Name: hull", output);
            Assert.Contains("Part Detail Texture Created: " + Parts + "Textures/Detail/hull.png", output);
            var png = BigGustave.Png.Open(File.ReadAllBytes(project.PathOf(Parts + "Textures/Detail/hull.png")));
            Assert.Equal((1024, 1024), (png.Width, png.Height));
            // Sampling every seventh row and every third column keeps the loop short while still
            // covering the whole gradient.
            for (int y = 0; y < 1024; y += 7)
                for (int x = 0; x < 1024; x += 3)
                {
                    Assert.InRange(png.GetPixel(x, y).R - (x + y) / 8, -4, 4);
                    // Green and blue are fixed at 128 and alpha at 255, whatever the source pixel
                    // is.
                    Assert.Equal(((byte)128, (byte)128, (byte)255), (png.GetPixel(x, y).G, png.GetPixel(x, y).B, png.GetPixel(x, y).A));
                }
        }

        [Fact]
        public void DetailTextureBuilder_FailsForOtherSizes_AndKeepsTheButtonDisabledForABlankName()
        {
            using var project = new EditorProject();
            // A 512 × 512 image is half the size the builder requires.
            project.Write("Source/small.png", Png(512, (x, y) => 10));
            Directory.CreateDirectory(project.PathOf(Parts + "Textures/Detail"));

            string output = project.Run("window", "PartDetailTextureBuilderWindow", "click", "Browse", "answer", project.PathOf("Source/small.png"),
                "click", "Build Detail Texture");

            // The failed build makes the host exit with code 1.
            Assert.Equal(1, project.ExitCode);
            Assert.Contains("Input texture did not have the correct width or height (1024 x 1024).", output);
            Assert.False(project.Exists(Parts + "Textures/Detail/small.png"));

            // Text with a .png name cannot be read as an image. It is reported with the same size
            // error, and no output file is written.
            project.Write("Source/notes.png", "not an image");
            output = project.Run("window", "PartDetailTextureBuilderWindow", "click", "Browse", "answer", project.PathOf("Source/notes.png"), "click", "Build Detail Texture");
            Assert.Contains("Input texture did not have the correct width or height (1024 x 1024).", output);
            Assert.False(project.Exists(Parts + "Textures/Detail/notes.png"));

            // A name of a single space counts as blank, so the build button stays disabled. The
            // click then finds no control to take it, and the host exits with code 1.
            output = project.Run("window", "PartDetailTextureBuilderWindow", "type", "Texture Name= ", "click", "Build Detail Texture");

            Assert.Equal(1, project.ExitCode);
            Assert.Contains("[Button] Build Detail Texture (disabled)", output);
            Assert.Contains("no control took click \"Build Detail Texture\"", output);
        }
    }
}
