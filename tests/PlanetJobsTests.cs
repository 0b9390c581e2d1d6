/*
 * Tests drive an editor host over small prefab projects, feeding it a script of steps and checking
 * its text output. Each step is a word such as inspect, click, type, pick, answer or show,
 * followed by its argument; load takes none. PlanetProject and ModProject each write one JSON dump
 * to a prefab path, and ModProject also copies the test mod's script assembly. Shown cuts out the
 * printout of one asset's last show step, so checks on saved values do not match an earlier draw.
 * Planet is both a prefab path and the prefix for child paths written after a "#".
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The planet inspectors and the property drawers, run through the example editor host on prefabs read from their dumps.
    /// </summary>
    public class PlanetJobsTests
    {
        /// <summary>
        /// Children are addressed as Planet + "#Modifiers/Noise", so this constant must stay the
        /// exact prefab path that PlanetProject writes.
        /// </summary>
        private const string Planet = "Assets/Planet.prefab";

        // A solar system and a planet terrain whose ignore list holds the Noise modifier (local id 9).
        private const string PlanetDump = """
            {"type":"UnityEngine.GameObject","root":{"name":"Planet","components":[
             {"type":"ModApi.Planet.SolarSystemDataScript","assembly":"ModApi","fields":{"_name":"Sol",
              "_celestialBodies":[{"Name":"Sun","Radius":5},{"Name":"Earth","Parent":"Sun","Radius":1,"OrbitRadius":100}]}},
             {"type":"ModApi.Planet.PlanetTerrainDataScript","assembly":"ModApi","fields":{"_randomizationOptions":"RandomSeed","_randomizationIgnoreList":[{"$local":9}]}}],
             "children":[{"name":"Biomes"},{"name":"Modifiers","children":[
              {"name":"Bands","components":[{"type":"ModApi.Planet.Modifiers.VertexData.ColorBands","assembly":"ModApi",
               "fields":{"_randomColorBandsInput":[{"BandCountRange":{"MinValue":2,"MaxValue":2}}]}}]},
              {"name":"Noise","components":[{"id":9,"type":"ModApi.Planet.Modifiers.VertexData.VertexDataNoise","assembly":"ModApi","fields":{"_pass":"Data"}}]},
              {"name":"Craters","components":[{"type":"ModApi.Planet.Modifiers.VertexData.Craters","assembly":"ModApi","fields":{}}]}]}]}}
            """;

        // The test mod's fields of the drawn types, a water material and a vertex data modifier with no editor of its own.
        private const string ModDump = """
            {"type":"UnityEngine.GameObject","root":{"name":"Mod","components":[
             {"type":"TestMod.DrawerFields","assembly":"TestModScripts","fields":{"Limited":{"MinValue":1,"MaxValue":3},"Textures":{"_textures":[{"Tiling":2}]}}},
             {"type":"ModApi.Planet.Modifiers.Material.WaterMaterialModifier","assembly":"ModApi","fields":{"_normalMaps":{"_textures":[{"Tiling":3,"Speed":4}]}}}],
             "children":[{"name":"Offset","components":[{"type":"TestMod.HeightOffset","assembly":"TestModScripts","fields":{}}]}]}}
            """;

        [Fact]
        public void SolarSystemInspector_SavesXmlToAnsweredPath_AndLoadsXmlBack()
        {
            using var project = PlanetProject();
            project.RunChecked("inspect", Planet, "click", "Save as XML", "answer", "ok");
            // Strips a leading byte order mark, if the file was written with one, so that parsing
            // starts at the root element.
            var xml = XElement.Parse(project.Read("Assets/Resources/SolarSystems/Sol.xml").TrimStart('\uFEFF'));
            Assert.Equal("Sol", (string)xml.Attribute("name"));
            // Each body is flattened to name:radius:parent; a missing parent attribute casts to
            // null and prints as nothing, so Sun gives "Sun:5:".
            Assert.Equal(new[] { "Sun:5:", "Earth:1:Sun" }, xml.Elements("CelestialBody").Select(b => $"{b.Attribute("name").Value}:{b.Attribute("radius").Value}:{(string)b.Attribute("parent")}"));

            // Other.xml goes at the project root, outside Assets, and the load panel is answered
            // with its full path from PathOf.
            project.Write("Other.xml", "<SolarSystem name=\"Other\" description=\"d\"><CelestialBody name=\"X\" radius=\"2\" orbitRadius=\"7\"/></SolarSystem>");
            string output = project.RunChecked("inspect", Planet, "click", "Load from XML", "answer", project.PathOf("Other.xml"), "show", Planet);
            string shown = Shown(output, Planet);
            Assert.Contains("_name: Other", shown);
            Assert.Contains("_description: d", shown);
            // Parent prints empty because Other.xml gives X no parent attribute.
            Assert.Matches(@"_celestialBodies: size 1\s+\[0\]:\s+Name: X\s+Parent: \s+Radius: 2\s+OrbitRadius: 7", shown);
        }

        [Fact]
        public void SolarSystemInspector_CancelledPanels_WriteAndChangeNothing()
        {
            using var project = PlanetProject();
            // Both clicks come before both answers, so each cancel answers one of the two panels.
            string output = project.RunChecked("inspect", Planet, "click", "Save as XML", "click", "Load from XML", "answer", "cancel", "answer", "cancel", "show", Planet);
            Assert.Contains("[Panel] Save Solar System -> (cancelled)", output);
            Assert.Contains("[Panel] Load Solar System -> (cancelled)", output);
            Assert.True(project.Exists("Assets/Resources/SolarSystems"), "the mod project's solar system folder is made for the panel");
            Assert.Empty(Directory.GetFiles(project.PathOf("Assets"), "*.xml", SearchOption.AllDirectories));
            Assert.Contains("_name: Sol", Shown(output, Planet));
        }

        [Fact]
        public void PlanetTerrainInspector_AddBiome_AndRandomize_OutsideIgnoreListWithChosenOptions()
        {
            using var project = PlanetProject();
            // After adding a biome and randomizing, the steps inspect the new biome child and show
            // three modifiers, each read later through Shown.
            string output = project.RunChecked("inspect", Planet, "click", "Add Biome", "click", "Randomize",
                "inspect", Planet + "#Biomes/New Biome", "show", Planet + "#Modifiers/Noise", "show", Planet + "#Modifiers/Craters", "show", Planet + "#Modifiers/Bands");
            // The popup line gives the current value, then all choices in braces.
            Assert.Contains("[Popup] Randomization Options: Random Seed {None|Random Seed|Settings|All}", output);
            Assert.Contains("Foldout ▸ Randomization Ignore List (size 1)", output);
            Assert.Contains("Celestial body regenerated (1).", output);
            // The Transform inspector of New Biome must come before its PlanetBiome inspector,
            // with any lines between them.
            Assert.Matches(@"# Inspector: New Biome \(Transform\)(\n.*)*\n# Inspector: New Biome \(PlanetBiome\)", output);

            // Noise is on the ignore list; Craters (a noise too) gets only a random seed, as the options say.
            Assert.Contains("_seed: 0\n", Shown(output, Planet + "#Modifiers/Noise"));
            // Craters keeps its frequency of 1, so RandomSeed changes only the seed and leaves
            // settings alone.
            string craters = Shown(output, Planet + "#Modifiers/Craters");
            Assert.DoesNotContain("_seed: 0\n", craters);
            Assert.Contains("_frequency: 1\n", craters);
            // With RandomSeed, the Bands modifier's empty color band list is not filled.
            Assert.Contains("_colorBands: size 0", Shown(output, Planet + "#Modifiers/Bands"));
        }

        [Fact]
        public void VertexDataModifierInspector_DrawsNameOrderPassAndOwnFields_AndWritesEdits()
        {
            using var project = ModProject();
            // The typed edits use the drawn labels Name, Order and Offset, not field names.
            string output = project.RunChecked("load", "inspect", "Assets/Mod.prefab#Offset", "type", "Name=ridge", "type", "Order=3", "type", "Offset=2.5",
                "show", "Assets/Mod.prefab#Offset");
            // The exact draw order is Name, Order and a plain Pass line, then the type's own
            // Offset field.
            Assert.Matches(@"# Inspector: Offset \(HeightOffset\)\n\[Text\] Name: \n\[Int\] Order: 0\nPass: Height\n\[Float\] Offset: 1\n", output);
            Assert.Matches(@"_name: ridge\s+_order: 3\s+_offset: 2.5", Shown(output, "Assets/Mod.prefab#Offset"));
        }

        [Fact]
        public void AddModifier_InsertsPickedTypeRightAfterThisOne_CommonPassGettingThisPass()
        {
            using var project = PlanetProject();
            // The pick sets the modifier chooser to ColorBands before Add Modifier is clicked.
            string output = project.RunChecked("inspect", Planet + "#Modifiers/Noise", "pick", "Select a modifier to add=ColorBands", "click", "Add Modifier",
                "show", Planet + "#Modifiers");
            Assert.Contains("[Popup] Pass: Data {Height|Color|Biome|Data}", output);
            string shown = Shown(output, Planet + "#Modifiers");
            // Only lines with exactly two leading spaces match, so these are the direct children
            // of Modifiers in order: the new ColorBands sits right after Noise and before Craters.
            Assert.Equal(new[] { "Bands", "Noise", "ColorBands", "Craters" }, Regex.Matches(shown, @"^  GameObject (\w+)", RegexOptions.Multiline).Select(m => m.Groups[1].Value));
            // The new object's Transform lines are indented six spaces; its ColorBands component
            // has an empty name, order 0 and the pass Data taken from Noise.
            Assert.Matches(@"GameObject ColorBands\s+\[Transform\](\n      .*)*\n    \[ColorBands\]\s+_name: \s+_order: 0\s+_pass: Data", shown);
        }

        [Fact]
        public void NoiseInspector_ShowsFieldsWithDomainWarping_RandomSeedAndRandomize()
        {
            using var project = PlanetProject();
            string noise = Planet + "#Modifiers/Noise";
            string output = project.RunChecked("inspect", noise, "type", "Octaves=3", "click", "Enabled", "click", "Random Seed", "show", noise,
                "click", "Randomize", "show", noise);
            // The first draw, before any edit, has Octaves 1 and Enabled False, with no
            // Lacunarity, Persistence or Seed field.
            Assert.Contains("[Int] Octaves: 1\n[Int] Data Index: 0\n[Toggle] Enabled: False\n[Button] Random Seed", output);
            // After the edits the redraw adds Lacunarity, Persistence and a Seed field.
            Assert.Contains("[Int] Octaves: 3\n[Float] Lacunarity: 2\n[Float] Persistence: 0.5\n[Int] Data Index: 0\n[Toggle] Enabled: True\n[Int] Seed: ", output);
            // Regeneration is reported with a running count, so both counts 1 and 2 must appear.
            Assert.Contains("Celestial body regenerated (1).", output);
            Assert.Contains("Celestial body regenerated (2).", output);

            // Splitting at each echoed show step and skipping the text before the first gives one
            // chunk per show: shown[0] after Random Seed, shown[1] after Randomize.
            string[] shown = Regex.Split(output, @"\n> show ").Skip(1).ToArray();
            Assert.DoesNotContain("_seed: 0\n", shown[0]);
            Assert.Contains("_frequency: 1\n", shown[0]);
            Assert.DoesNotContain("_frequency: 1\n", shown[1]);
        }

        [Fact]
        public void CratersInspector_DrawsOwnFields_ThenNoiseUnderCraterNoiseFoldout()
        {
            using var project = PlanetProject();
            string output = project.RunChecked("inspect", Planet + "#Modifiers/Craters", "click", "Crater Noise");
            // Each drawing of the Craters inspector starts a chunk: passes[0] is before the
            // foldout click and passes[1] after it.
            string[] passes = Regex.Split(output, @"# Inspector: Craters \(Craters\)\n").Skip(1).ToArray();
            // Own fields come first and the Radius Range label groups its Min and Max; the
            // collapsed Crater Noise foldout is then followed by an indented popup line.
            Assert.StartsWith("[Text] Name: \n[Int] Order: 0\n[Popup] Pass: Height {Height|Color|Biome|Data}\n[Int] Crater Count: 50\nRadius Range\n[Float] Min: 0.01\n[Float] Max: 0.05\n[Float] Depth: 0.2\n[Float] Rim Height: 0.05\nFoldout ▸ Crater Noise\n  [Popup]", passes[0]);
            // Once opened, the foldout draws the noise type popup and Seed.
            Assert.Contains("Foldout ▾ Crater Noise\n[Popup] Noise Type: Perlin {Perlin|Simplex|Cellular}\n[Int] Seed: 0", passes[1]);
        }

        [Fact]
        public void ColorBandsInspector_ListsAndGenerateRandomColorBands_Regenerating()
        {
            using var project = PlanetProject();
            string bands = Planet + "#Modifiers/Bands";
            string output = project.RunChecked("inspect", bands, "click", "Color Bands", "click", "Random Color Bands Generation", "click", "Generate Random Color Bands", "show", bands);
            // The first draw shows both foldouts collapsed below the data index and the input
            // range.
            Assert.Contains("[Int] Data Index: 0\n[Float] Min Input Value: 0\n[Float] Max Input Value: 1\nFoldout ▸ Color Bands\nFoldout ▸ Random Color Bands Generation", output);
            Assert.Contains("[List] Color Bands (size 2)", output);
            Assert.Contains("[List] Random Color Bands (size 1)", output);
            Assert.Contains("Celestial body regenerated (1).", output);
            // The dump's BandCountRange has MinValue and MaxValue both 2, so generation yields
            // exactly 2 bands.
            Assert.Contains("_colorBands: size 2", Shown(output, bands));
        }

        [Fact]
        public void VectorPropertyDrawer_DrawsOneNumberPerComponent_AndWritesEdits()
        {
            using var project = ModProject();
            // A label such as "Position 2/Y" names a vector field, then one of its components.
            string output = project.RunChecked("load", "inspect", "Assets/Mod.prefab", "type", "Position 2/Y=1.5", "type", "Cell 2/X=3", "type", "Position 3/Z=-2.25",
                "type", "Cell 3/Y=4", "type", "Position 4/W=5.5", "type", "Rotation/W=0.5", "show", "Assets/Mod.prefab");
            // Float vectors draw Float components and integer vectors draw Int components, one per
            // axis, all 0 before edits.
            Assert.Contains("Position 3\n[Float] X: 0\n[Float] Y: 0\n[Float] Z: 0\nCell 3\n[Int] X: 0\n[Int] Y: 0\n[Int] Z: 0\nPosition 4\n", output);
            Assert.Contains("Rotation\n[Float] X: 0\n[Float] Y: 0\n[Float] Z: 0\n[Float] W: 0.5\n", output);
            // The printout names components in lower case, and components that were not typed stay
            // 0.
            Assert.Matches(@"Position2:\s+x: 0\s+y: 1.5\s+Cell2:\s+x: 3\s+y: 0\s+Position3:\s+x: 0\s+y: 0\s+z: -2.25\s+Cell3:\s+x: 0\s+y: 4\s+z: 0\s+"
                + @"Position4:\s+x: 0\s+y: 0\s+z: 0\s+w: 5.5\s+Rotation:\s+x: 0\s+y: 0\s+z: 0\s+w: 0.5", Shown(output, "Assets/Mod.prefab"));
        }

        [Fact]
        public void MinMaxReadOnlyAndTextureDrawers_DrawAndWriteFields_ClampingMinAboveMax()
        {
            using var project = ModProject();
            // The Specular edit is typed by full property path, not by a drawn label.
            string output = project.RunChecked("load", "inspect", "Assets/Mod.prefab", "type", "Range/Min=8", "type", "Range/Max=-2", "type", "Limited/Min=5",
                "click", "Textures", "click", "Normal Maps", "type", "_normalMaps._textures.Array.data[0].Specular=0.5", "show", "Assets/Mod.prefab");
            // Before edits Range is 0 to 0 and Limited is 1 to 3, drawn with bounds 0 and 10 and a
            // MinMax line; Locked shows 7 as plain text.
            Assert.Contains("Range\n[Float] Min: 0\n[Float] Max: 0\nLimited\n[Float] Min: 1\n[Float] Max: 3\n0\n10\n[MinMax] 10: (1, 3)\nLocked: 7\nFoldout ▸ Textures\n", output);
            // The opened foldout draws blend fields, then Tiling and Strength headers over one row
            // of blank-labelled floats, 2 from the dump and 1.
            Assert.Contains("Foldout ▾ Textures\n[Float] Blend Start Distance: 100\n[Float] Blend End Distance: 1000\n[Float] Blend Exponent: 1\nTextures\nTiling\nStrength\n[Float]  : 2\n[Float]  : 1\n#", output);
            // The water normal maps add Speed and Spec. columns, giving 3, 1, 4 and the typed 0.5.
            Assert.Contains("Textures\nTiling\nStrength\nSpeed\nSpec.\n[Float]  : 3\n[Float]  : 1\n[Float]  : 4\n[Float]  : 0.5\n", output);

            // MinMaxValue is free; [MinMaxValue] clamps a typed Min above Max: Min 5 with Max 3 stores Min 3 and Max 5.
            string shown = Shown(output, "Assets/Mod.prefab");
            // Range keeps Min 8 and Max -2 as typed, with no clamping.
            Assert.Matches(@"Range:\s+MinValue: 8\s+MaxValue: -2\s+Limited:\s+MinValue: 3\s+MaxValue: 5\s+Locked: 7", shown);
            // The pattern skips the space-indented lines below _normalMaps until the texture's
            // values.
            Assert.Matches(@"_normalMaps:(\n .*)*\n +Tiling: 3\s+Strength: 1\s+Speed: 4\s+Specular: 0.5", shown);
        }

        private static EditorProject PlanetProject()
        {
            var project = new EditorProject();
            project.Write(Planet, PlanetDump);
            return project;
        }

        private static EditorProject ModProject()
        {
            var project = new EditorProject();
            project.Write("Assets/Mod.prefab", ModDump);
            // Puts the test mod's built script assembly under Library/ScriptAssemblies, next to a
            // dump whose components name TestModScripts.
            project.Write("Library/ScriptAssemblies/TestModScripts.dll", File.ReadAllBytes(TestPaths.ModScriptsAssembly));
            return project;
        }

        /// <summary>The printout of the last "show" step for that asset.</summary>
        private static string Shown(string output, string asset)
        {
            // The trailing newline stops a request for Planet from matching a show of a child such
            // as Planet#Modifiers/Noise; if there is no such show, Substring throws on the index
            // -1.
            string shown = output.Substring(output.LastIndexOf("> show " + asset + "\n"));
            // Finds the echo of the next step, if any, after this show's own echo line.
            int next = shown.IndexOf("\n> ", 1);
            // Keeps the newline that ends the last printed line; after the final step, the rest of
            // the output is returned.
            return next < 0 ? shown : shown.Substring(0, next + 1);
        }
    }
}
