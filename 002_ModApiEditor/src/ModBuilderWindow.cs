/*
 * Extends the generic mod builder window with this game's content rules: which assets go into the
 * bundle, how the bundle file is written, and what the manifest records. OnModStarted runs a fixed
 * chain of project setup steps. These write ignore rules, settings, layers, tags, starter scripts,
 * default assets, an empty propulsion XML and help files, and most steps skip work that already
 * exists. ScanAssembly fills the shared _partModifiers list that UpdateManifestXml writes out, so
 * assemblies must be scanned before the manifest is built for their modifiers to appear. Part XML
 * assets pass through GetModPartInfo, which both the asset path list and the manifest use to get
 * an id, an XML path and an optional prefab path.
 */
namespace ModApi.Editor
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Linq;
    using Dorteria.ModTools.Core;
    using Dorteria.ModTools.Editor;
    using ModApi.Common;
    using ModApi.Core;
    using ModApi.Craft.Parts;
    using ModApi.Craft.Parts.Editor;
    using ModApi.Craft.Parts.Styles.Editor;
    using ModApi.Editor.Craft.Parts;
    using UnityEditor;
    using UnityEngine;
    using UnityEngine.Rendering;
    using Object = UnityEngine.Object;


    public partial class ModBuilderWindow : ModBuilderWindowBase<ModData>
    {
        /// <summary>
        /// Holds, per assembly, the list of concrete PartModifierData types. ScanAssembly replaces
        /// an assembly's entry when it is rescanned, and UpdateManifestXml emits one Assembly
        /// element per entry. Assemblies that contain no such types get no entry at all.
        /// </summary>
        private List<Tuple<Assembly, List<Type>>> _partModifiers = new List<Tuple<Assembly, List<Type>>>();

        public ModBuilderWindow()
        {
            this.titleContent = new GUIContent("SR2 Mod Builder");
        }

        /// <summary>
        /// Hides the base DataProps with a view cast to ModData.SerializedProperties, so the list
        /// drawing can reach this game's extra lists. The cast throws if the base returns another
        /// type.
        /// </summary>
        protected new ModData.SerializedProperties DataProps => (ModData.SerializedProperties) base.DataProps;

        /// <summary>
        /// The Android and standalone builds get different file extensions for the written mod
        /// file.
        /// </summary>
        protected override string ModFileExtensionAndroid => "sr2-mod-android";

        protected override string ModFileExtensionStandalone => "sr2-mod";

        /// <summary>
        /// Reads the API version from the assembly that defines Project, so it follows whichever
        /// ModApi assembly the project has loaded.
        /// </summary>
        protected override Version GetApiVersion()
        {
            return typeof(Project).Assembly.GetName().Version;
        }

        /// <summary>
        /// Builds on the base list by adding persistent objects, UI resource databases, each part's
        /// XML and prefab, part categories, texture style images, the generated style XML files,
        /// and the propulsion XML when it has content. Null entries are skipped before GetAssetPath
        /// is called, and the final filter removes blanks and duplicates.
        /// </summary>
        protected override List<string> GetModAssetPaths()
        {
            List<string> assetPaths = base.GetModAssetPaths();
            assetPaths.AddRange(this.Data.PersistentObjects.Where(x => x != null).Select(x => AssetDatabase.GetAssetPath(x)));
            assetPaths.AddRange(this.Data.UIResourceDatabases.Select(x => AssetDatabase.GetAssetPath(x)));
            // GetPartAssetPaths yields a null prefab path for designer parts and nothing at all
            // for parts it cannot read. The cleanup at the end drops the null.
            assetPaths.AddRange(Data.Parts.SelectMany(x => GetPartAssetPaths(x)));
            assetPaths.AddRange(this.Data.PartCategories.Where(x => x != null).Select(x => AssetDatabase.GetAssetPath(x)));

            // Detail and normal map textures are gathered in two passes, so a style that lacks one
            // texture still contributes the other.
            var texturePaths = this.Data.PartTextureStyles
                .Where(x => x.DetailTexture != null)
                .Select(x => AssetDatabase.GetAssetPath(x.DetailTexture));
            assetPaths.AddRange(texturePaths);

            texturePaths = this.Data.PartTextureStyles
                .Where(x => x.NormalMapTexture != null)
                .Select(x => AssetDatabase.GetAssetPath(x.NormalMapTexture));
            assetPaths.AddRange(texturePaths);

            // The generated XML files are added only when the matching lists have entries. These
            // paths must stay in step with the ones written in UpdateManifestXml.
            if (this.Data.PartTextureStyles.Count > 0)
            {
                assetPaths.Add("Assets/Resources/Craft/Parts/Textures/TextureStyles.xml");
            }

            if (this.Data.PartStyleExtensions.Count > 0)
            {
                assetPaths.Add("Assets/Resources/Craft/Parts/Styles/PartStyleExtensions.xml");
            }

            // CreatePropulsionDataXml creates this file empty. It goes into the bundle only when
            // at least one Fuel, RocketEngine or RocketNozzle child exists, so an untouched
            // skeleton is left out. For example, one Fuel under Fuels with the other sections
            // empty makes addAsset true.
            string propulsionXmlAssetPath = "Assets/Content/Craft/Parts/RocketEngines/Propulsion.xml";
            TextAsset propulsionXmlAsset = AssetDatabase.LoadAssetAtPath<TextAsset>(propulsionXmlAssetPath);
            if (propulsionXmlAsset != null)
            {
                try
                {
                    var xml = System.Xml.Linq.XDocument.Parse(propulsionXmlAsset.text);
                    bool addAsset = xml.Root.Elements("Fuels").Elements("Fuel").Any()
                        || xml.Root.Elements("RocketEngines").Elements("RocketEngine").Any()
                        || xml.Root.Elements("RocketNozzles").Elements("RocketNozzle").Any();
                    if (addAsset)
                    {
                        assetPaths.Add(propulsionXmlAssetPath);
                    }
                }
                catch (Exception e)
                {
                    // Invalid XML is logged and the file is left out, while the rest of the list
                    // still builds normally.
                    Debug.LogException(e);
                    Debug.LogError("An error occurred loading the propulsion xml file. Ensure that it is valid XML and contains no errors.");
                }
            }

            // The whitespace check also removes null paths. Distinct keeps only the first
            // occurrence, so a texture shared by two styles, or an asset listed twice, is bundled
            // once.
            assetPaths = assetPaths.Where(x => !string.IsNullOrWhiteSpace(x)).Distinct().ToList();

            return assetPaths;
        }

        /// <summary>
        /// Only the first four lists can be edited here. The other lists are filled by code and
        /// drawn inside a disabled group as read-only views. BeginDisabledGroup and
        /// EndDisabledGroup must stay paired, or later controls stay greyed out.
        /// </summary>
        protected override void OnGUIAssetLists()
        {
            EditorGUILayout.PropertyField(this.DataProps.Prefabs, true);
            EditorGUILayout.PropertyField(this.DataProps.OtherAssets, true);
            EditorGUILayout.PropertyField(this.DataProps.PersistentObjects, true);
            EditorGUILayout.PropertyField(this.DataProps.Parts, true);
            EditorGUI.BeginDisabledGroup(true);
            EditorGUILayout.PropertyField(this.DataProps.PartCategories, true);
            EditorGUILayout.PropertyField(this.DataProps.PartTextureStyles, true);
            EditorGUILayout.PropertyField(this.DataProps.PartStyleExtensions, true);
            EditorGUILayout.PropertyField(this.DataProps.UIResourceDatabases, true);
            EditorGUILayout.PropertyField(this.DataProps.Assemblies, true);
            EditorGUI.EndDisabledGroup();
        }

        /// <summary>
        /// After the base setup, rescans for UI resource databases so the read-only list matches
        /// the assets already on disk.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();

            this.Data.RefreshUIResourceDatabases();
        }

        /// <summary>
        /// Runs the setup steps in order. Any exception stops the remaining steps and is only
        /// logged, so a failure part way leaves the later files uncreated. Because most steps skip
        /// existing files, starting again fills in whatever is missing.
        /// </summary>
        protected override void OnModStarted()
        {
            try
            {
                this.UpdateGitIgnore();
                this.UpdatePlayerSettings();
                this.UpdateGraphicApis();
                this.UpdateAlwaysIncludedShaders();
                this.UpdateLayers();
                this.UpdateTags();
                this.CreateModObjectScript();
                this.CreateModSettingsScript();
                this.CreateDefaultScriptableObjects();
                this.CreateDefaultUIObjects();
                this.CreatePropulsionDataXml();

                this.CreateReadmeFiles();

                // Reimport assets to ensure the mod builder includes them.
                this.ReimportAssets("Assets/Content/Craft/Parts/Categories/", "Assets/Content/Craft/Parts/Textures/Styles/", "Assets/Content/Craft/Parts/Styles/");
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        /// <summary>
        /// Routes saved assets: category, texture style and style extension assets are ignored
        /// here, part XML text assets join the Parts list, and everything else goes to the base. A
        /// text asset counts as a part only if it parses as XML with a root element named Part.
        /// </summary>
        protected override void SaveAsset(Object asset)
        {
            if (asset is DesignerPartCategory || asset is PartTextureStyleDefinition || asset is PartStyleExtension)
            {
                // Do nothing, handled in SaveMod and GetAssetPaths.
            }
            else if (asset is TextAsset textAsset)
            {
                string rootElementName = null;
                try
                {
                    var xml = System.Xml.Linq.XDocument.Parse(textAsset.text);
                    rootElementName = xml.Root.Name.LocalName;
                }
                catch
                {
                    // A parse failure just clears the root name, which sends the asset down the
                    // base path like any other text asset.
                    rootElementName = null;
                }

                if (rootElementName == "Part")
                {
                    // The Contains check stops duplicate part entries when the same part is saved
                    // more than once.
                    if (!this.Data.Parts.Contains(textAsset))
                    {
                        this.Data.Parts.Add(textAsset);
                    }
                }
                else
                {
                    base.SaveAsset(asset);
                }
            }
            else
            {
                base.SaveAsset(asset);
            }
        }

        /// <summary>
        /// For every target except MacOS, the output is the uncompressed header bytes followed by a
        /// GZip stream of the whole asset bundle. MacOS gets whatever the base writes.
        /// FileMode.Create truncates any existing file at the target path.
        /// </summary>
        protected override void SaveMod(string assetBundlePath, string targetPath, ModTargetPlatform targetPlatform)
        {
            // Don't compress the mod for MacOS (standalone).
            if (targetPlatform == ModTargetPlatform.MacOS)
            {
                base.SaveMod(assetBundlePath, targetPath, targetPlatform);
                return;
            }

            using (FileStream outputFileStream = new FileStream(targetPath, FileMode.Create, FileAccess.Write))
            {
                // The header goes to the raw file stream before the GZip wrapper exists, so it
                // stays uncompressed in front of the compressed data.
                var header = ModManager.CompressedModByteHeader;
                outputFileStream.Write(header, 0, header.Length);

                // The GZip stream is disposed before the outer file stream, which writes the
                // compression trailer into the file while it is still open. The nesting order of
                // these using blocks matters.
                using (GZipStream gzipCompressedOutputStream = new GZipStream(outputFileStream, CompressionMode.Compress))
                {
                    using (FileStream inputFileStream = new FileStream(assetBundlePath, FileMode.Open, FileAccess.Read))
                    {
                        byte[] buffer = new byte[8096];
                        int bytesRead;

                        // Copies in buffer-sized chunks until Read returns 0 at end of file. Only
                        // bytesRead bytes are written each time, so the last short chunk carries
                        // no stale buffer data.
                        while ((bytesRead = inputFileStream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            gzipCompressedOutputStream.Write(buffer, 0, bytesRead);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// After the base scan, collects every non-abstract type that can be assigned to
        /// PartModifierData, including PartModifierData itself if it is concrete and defined here.
        /// Any exception from GetTypes reaches the caller.
        /// </summary>
        protected override void ScanAssembly(Assembly assembly)
        {
            base.ScanAssembly(assembly);

            List<Type> partModifierTypes = new List<Type>();
            foreach (var type in assembly.GetTypes())
            {
                if (typeof(PartModifierData).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    partModifierTypes.Add(type);
                }
            }

            if (partModifierTypes.Count > 0)
            {
                // Matching by FullName rather than by reference replaces the entry for a reloaded
                // copy of the same assembly, so each assembly is listed once.
                var existing = _partModifiers.FirstOrDefault(x => x.Item1.FullName == assembly.FullName);
                if (existing != null)
                {
                    _partModifiers.Remove(existing);
                }
                _partModifiers.Add(new Tuple<Assembly, List<Type>>(assembly, partModifierTypes));
            }
        }

        /// <summary>
        /// Adds this game's sections to the Mod element built by the base: build info, then
        /// PersistentObjects, Parts, PartCategories, PartTextureStyles, PartStyleExtensions,
        /// PartModifiers and UIResourceDatabases. Elements are added, not replaced.
        /// </summary>
        protected override void UpdateManifestXml(System.Xml.Linq.XDocument xml)
        {
            base.UpdateManifestXml(xml);

            // Requires the base to have created a Mod element under the root. Without it, the
            // calls below dereference null.
            var modXmlElement = xml.Root.Element("Mod");

            // Define build architecture-agnostic sections of manifest.
            modXmlElement.SetAttributeValue("buildGameVersion", ModApi.Common.Game.Version);
            modXmlElement.SetAttributeValue("buildUnityVersion", "2019.2.3f1");
            // Records the operating system of the editor that runs the build, not the target
            // platform.
            modXmlElement.SetAttributeValue("buildOperatingSystem", SystemInfo.operatingSystem);

            var persistentObjectPaths = this.Data.PersistentObjects.Select(x => x == null ? null : AssetDatabase.GetAssetPath(x))
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .ToList();
            // Parts whose info cannot be read are dropped here after GetModPartInfo logs the
            // reason. The bundle path list drops the same parts, so the two stay consistent.
            var parts = this.Data.Parts
                .Select(x => GetModPartInfo(x))
                .Where(x => x.HasValue)
                .Select(x => x.Value)
                .ToList();
            var partCategoryPaths = this.Data.PartCategories.Select(x => x == null ? null : AssetDatabase.GetAssetPath(x))
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .ToList();
            // Reading the databases refreshes the Data list first, so the manifest reflects the
            // databases currently in the project.
            var uiResourceDatabases = this.GetUIResourceDatabases();

            modXmlElement.Add(new System.Xml.Linq.XElement("PersistentObjects",
                persistentObjectPaths.Select(x => new System.Xml.Linq.XElement("PersistentObject",
                    new System.Xml.Linq.XAttribute("path", x)))));

            // Designer parts have no prefab path. Their prefabPath attribute is omitted because
            // LINQ to XML ignores null content.
            modXmlElement.Add(new System.Xml.Linq.XElement("Parts",
                parts.Select(x => new System.Xml.Linq.XElement("Part",
                    new System.Xml.Linq.XAttribute("id", x.Id),
                    new System.Xml.Linq.XAttribute("xmlPath", x.XmlPath),
                    x.PrefabPath == null ? null : new System.Xml.Linq.XAttribute("prefabPath", x.PrefabPath)))));

            modXmlElement.Add(new System.Xml.Linq.XElement("PartCategories",
                partCategoryPaths.Select(x => new System.Xml.Linq.XElement("PartCategory",
                    new System.Xml.Linq.XAttribute("path", x)))));

            // count is always written, even when it is 0, but path is written only for at least
            // one style, matching the XML file GetModAssetPaths adds. For example, two styles give
            // count="2" plus the path, and none gives count="0" alone.
            modXmlElement.Add(new System.Xml.Linq.XElement("PartTextureStyles",
                new System.Xml.Linq.XAttribute("count", this.Data.PartTextureStyles.Count),
                this.Data.PartTextureStyles.Count == 0 ? null : new System.Xml.Linq.XAttribute("path", "Assets/Resources/Craft/Parts/Textures/TextureStyles.xml")));

            modXmlElement.Add(new System.Xml.Linq.XElement("PartStyleExtensions",
                new System.Xml.Linq.XAttribute("count", this.Data.PartStyleExtensions.Count),
                this.Data.PartStyleExtensions.Count == 0 ? null : new System.Xml.Linq.XAttribute("path", "Assets/Resources/Craft/Parts/Styles/PartStyleExtensions.xml")));

            // Each scanned assembly becomes an Assembly element with one Modifier child per type
            // full name. With nothing scanned, an empty PartModifiers element is still written.
            modXmlElement.Add(new System.Xml.Linq.XElement("PartModifiers",
                _partModifiers.Select(x => new System.Xml.Linq.XElement("Assembly", 
                    new System.Xml.Linq.XAttribute("name", x.Item1.FullName),
                    x.Item2.Select(y => new System.Xml.Linq.XElement("Modifier", new System.Xml.Linq.XAttribute("type", y.FullName)))))));
            
            modXmlElement.Add(new System.Xml.Linq.XElement("UIResourceDatabases",
                uiResourceDatabases.Select(x => new System.Xml.Linq.XElement("UIResourceDatabase",
                    new System.Xml.Linq.XAttribute("path", x.path),
                    new System.Xml.Linq.XAttribute("assetCount", x.count),
                    new System.Xml.Linq.XAttribute("isOverride", x.isOverride)))));
        }

        /// <summary>
        /// Creates a project asset at path only if no file is there yet, making parent folders as
        /// needed. It returns null both when the file exists and when the factory returns null, and
        /// the factory is not called for an existing file. Callers treat a non-null result as a new
        /// asset they still have to configure.
        /// </summary>
        private T CreateAsset<T>(string path, Func<T> createAssetObject) where T : Object
        {
            var fileInfo = new FileInfo(path);
            if (fileInfo.Exists)
            {
                // Assume that the asset already exists and doesn't need to be updated.
                return null;
            }
            
            if (!fileInfo.Directory.Exists)
            {
                fileInfo.Directory.Create();
            }

            var assetObj = createAssetObject();
            if (assetObj != null)
            {
                AssetDatabase.CreateAsset(assetObj, path);
                return assetObj;
            }

            return default(T);
        }

        /// <summary>
        /// Each asset is created only once, and an existing file is left untouched.
        /// </summary>
        private void CreateDefaultScriptableObjects()
        {
            // Creating empty part manager.
            this.CreateAsset("Assets/Content/Craft/Parts/PartManager.asset", () => ScriptableObject.CreateInstance<PartManager>());

            // Create part model import data.
            this.CreateAsset("Assets/Content/Craft/Parts/Meshes/_PartModelImportData.asset", () => ScriptableObject.CreateInstance<PartModelImportDataSet>());
        }

        /// <summary>
        /// Creates two resource databases. One is prefixed with the mod name so its paths belong to
        /// the mod; the other is prefixed "Ui/" for overriding stock resources. A mod named Foo,
        /// for example, gets the prefix "Foo/". The refresh then picks up the new assets in Data.
        /// </summary>
        private void CreateDefaultUIObjects()
        {
            // UI Resource Database.
            string uiResourceDatabasePath = "Assets/Content/XML UI/UIResourceDatabase.asset";
            CreateResourceDatabase(uiResourceDatabasePath, $"{this.ModName}/");

            // Override Resource Database.
            string overrideResourceDatabasePath = "Assets/Content/XML UI Overrides/UIOverridesResourceDatabase.asset";
            CreateResourceDatabase(overrideResourceDatabasePath, "Ui/");

            this.Data.RefreshUIResourceDatabases();
        }

        private void CreateModObjectScript()
        {
            // Any Mod.cs anywhere under Assets stops creation, even one in another folder.
            string[] modScripts = Directory.GetFiles("Assets/", "Mod.cs", SearchOption.AllDirectories);
            if (modScripts.Length > 0)
            {
                return;
            }

            string filePath = "Assets/Scripts/Mod.cs";
            var fileInfo = new FileInfo(filePath);
            if (!fileInfo.Directory.Exists)
            {
                fileInfo.Directory.Create();
            }

            // The generated class derives from GameMod and exposes a static Instance taken from
            // GetModInstance.
            string codeText = @"namespace Assets.Scripts
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using ModApi;
    using ModApi.Common;
    using ModApi.Mods;
    using UnityEngine;

    /// <summary>
    /// A singleton object representing this mod that is instantiated and initialize when the mod is loaded.
    /// </summary>
    public class Mod : ModApi.Mods.GameMod
    {
        /// <summary>
        /// Prevents a default instance of the <see cref=""Mod""/> class from being created.
        /// </summary>
        private Mod() : base()
        {
        }

        /// <summary>
        /// Gets the singleton instance of the mod object.
        /// </summary>
        /// <value>The singleton instance of the mod object.</value>
        public static Mod Instance { get; } = GetModInstance<Mod>();
    }
}";
            Debug.Log($"Creating a Mod.cs script at '{filePath}'");
            // The file is written with plain file IO and then force-imported, so Unity compiles it
            // straight away instead of waiting for a refresh.
            File.WriteAllText(fileInfo.FullName, codeText);
            AssetDatabase.ImportAsset(filePath, ImportAssetOptions.ForceUpdate);
        }

        /// <summary>
        /// Follows the same rules as CreateModObjectScript, applied to ModSettings.cs. The
        /// template's #CategoryName# token is replaced with the mod name, which becomes the
        /// settings category name.
        /// </summary>
        private void CreateModSettingsScript()
        {
            string[] modSettingsScripts = Directory.GetFiles("Assets/", "ModSettings.cs", SearchOption.AllDirectories);
            if (modSettingsScripts.Length > 0)
            {
                return;
            }

            string filePath = "Assets/Scripts/ModSettings.cs";
            var fileInfo = new FileInfo(filePath);
            if (!fileInfo.Directory.Exists)
            {
                fileInfo.Directory.Create();
            }

            string codeText = @"namespace Assets.Scripts
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using ModApi.Common;
    using ModApi.Settings.Core;

    /// <summary>
    /// The settings for the mod.
    /// </summary>
    /// <seealso cref=""ModApi.Settings.Core.SettingsCategory{Assets.Scripts.ModSettings}"" />
    public class ModSettings : SettingsCategory<ModSettings>
    {
        /// <summary>
        /// The mod settings instance.
        /// </summary>
        private static ModSettings _instance;

        /// <summary>
        /// Initializes a new instance of the <see cref=""ModSettings""/> class.
        /// </summary>
        public ModSettings() : base(""#CategoryName#"")
        {
        }

        /// <summary>
        /// Gets the mod settings instance.
        /// </summary>
        /// <value>
        /// The mod settings instance.
        /// </value>
        public static ModSettings Instance => _instance ?? (_instance = Game.Instance.Settings.ModSettings.GetCategory<ModSettings>());

        ///// <summary>
        ///// Gets the TestSetting1 value
        ///// </summary>
        ///// <value>
        ///// The TestSetting1 value.
        ///// </value>
        //public NumericSetting<float> TestSetting1 { get; private set; }

        /// <summary>
        /// Initializes the settings in the category.
        /// </summary>
        protected override void InitializeSettings()
        {
            //this.TestSetting1 = this.CreateNumeric<float>(""Test Setting 1"", 1f, 10f, 1f)
            //    .SetDescription(""A test setting that does nothing."")
            //    .SetDisplayFormatter(x => x.ToString(""F1""))
            //    .SetDefault(2f);
        }
    }
}".Replace("#CategoryName#", this.ModName);
            Debug.Log($"Creating a ModSettings.cs script at '{filePath}'");
            File.WriteAllText(fileInfo.FullName, codeText);
            AssetDatabase.ImportAsset(filePath, ImportAssetOptions.ForceUpdate);
        }

        /// <summary>
        /// Writes a Propulsion document with empty Fuels, RocketEngines and RocketNozzles sections
        /// and a schema link, but only when the file is missing, so user edits survive. While the
        /// sections stay empty, GetModAssetPaths leaves it out of the bundle.
        /// </summary>
        private void CreatePropulsionDataXml()
        {
            string filePath = "Assets/Content/Craft/Parts/RocketEngines/Propulsion.xml";
            var fileInfo = new FileInfo(filePath);
            if (fileInfo.Exists)
            {
                return;
            }

            if (!fileInfo.Directory.Exists)
            {
                fileInfo.Directory.Create();
            }

            // The schema location is relative to the RocketEngines folder. Four levels up reaches
            // Assets, so it resolves to Assets/ModTools/Parts/Propulsion.xsd.
            var xsiNameSpace = System.Xml.Linq.XNamespace.Get("http://www.w3.org/2001/XMLSchema-instance");

            var doc = new System.Xml.Linq.XDocument(
                new System.Xml.Linq.XElement("Propulsion",
                    new System.Xml.Linq.XAttribute(System.Xml.Linq.XNamespace.Xmlns + "xsi", xsiNameSpace),
                    new System.Xml.Linq.XAttribute(xsiNameSpace + "noNamespaceSchemaLocation", @"..\..\..\..\ModTools\Parts\Propulsion.xsd"),
                    new System.Xml.Linq.XElement("Fuels"),
                    new System.Xml.Linq.XElement("RocketEngines"),
                    new System.Xml.Linq.XElement("RocketNozzles")));
            // The file is saved through the file system without an import. The Refresh in
            // ReimportAssets, which runs later in OnModStarted, brings it into the project.
            doc.Save(fileInfo.FullName);
        }

        /// <summary>
        /// Writes help text into the special folders. CreateTextAsset skips files that already
        /// exist, so edited help files are kept. Writing them also creates the category and style
        /// folders, which ReimportAssets then finds right after.
        /// </summary>
        private void CreateReadmeFiles()
        {
            CreateTextAsset("Assets/_Help_ Getting Started.txt", @"Welcome to the SimpleRockets2 Mod Tools!

This text file, along with the other help text files, provides a bit of information to get started modding SimpleRockets2. For additional help and support, we recommend asking on the forums on our website: https://www.mod-forums.example/Forums/.

Initial Configuration:
The first thing to do is to remove the TextMeshPro package from your Unity project via Unity's Package Manager. Next, in the player settings, ensure that the Scripting Runtime Version is set to .NET 4.x Equivalent and set the API Compatability Level to .NET 4.x. You may need to restart Unity. If you haven't already, import the SimpleRockets2 ModTools into your project. At this point, there should be no compililation errors and you should be good to go.

Getting Started:
To get started on a mod, open the Mod Builder Window via the following menu item in the toolbar the top of Unity: SimpleRockets 2 -> Mod Builder Window. In the Mod Builder Window, give your mod a unique name; fill in the author, version, and description; and click 'Start Creating Mod'. This window is used for adding assets other new stuff to your mod (some stuff is automatically added, such as assemblies).

Saving a Mod:
Using the Mod Builder Window, there are two options for saving your mod: Debug and Release. Using the Save Mod (Debug) option will build the mod for the current Unity platform only and will do so with the DEBUG flag set. Some other shortcuts may be take as well to reduce the build time. It is a much quicker build process and is recommended when working on your mod. When it comes time to release your mod, please do so using the Release build option for the platform you are targeting, such as 'Save Mod (Windows/MacOS)'.

Source Control:
We recommend (and prefer) that you avoid committing the contents of the ModTools folder into source control. These files can always be restored by re-importing the ModTools package.

Special Folders:
The mod tools make use of some special folders to automatically include certain things in your mod or to automatically import certain assets correctly. Most or all of these folders should be automatically created when starting your mod, and they typically contain a help file with some more information about the purpose of the folder. A couple other notes regarding special folders... You shouldn't modify anything in the ModTools folder as that may affect the process of importing new versions of the mod tools. As for the 'Resources' folder, we recommend that you avoid using it (but its up to you). In mod projects, some auto-generated assets end up in the 'Resources' folder, based on stuff that is in the 'Content' folder.

Loading Resources:
Resources can be loaded from your mod's resource loader. This can be accessed via the 'Mod' class (automatically generated) like so: 'Mod.Instance.ResourceLoader'. Under the hood, mods use Unity's AssetBundle system, so when loading resources from a mod, be aware that you are loading an asset from an AssetBundle. As such, the resource paths you use need to be the full path of the asset, beginning with 'Assets/' and ending with the file extension (for example: Assets/Content/TestSphere.prefab).");

            CreateTextAsset("Assets/Content/Craft/Parts/_Help_ Part Manager.txt", @"The part manager's inspector window contains several utilities for creating part related assets as well as showing a list of parts that have been added to the project so far.

Parts will not be included in the mod unless they are 'saved' and show up in the mod builder window's list of parts. Parts can be saved by clicking the save button next to the part name in the part manager or with the save button on the root game object (PartDefinition script) of a part prefab. You can also quickly save all parts in the project with the 'Save All Parts' button in the PartManger.

A part prefab consists of a lot of data related to the part as well as the prefab that is used when the part is loaded in the game. When a part is saved, XML is generated representing the part and the part's prefab asset that is loaded at runtime is saved. The XML and prefab are both saved in the resources directory and should not be manually edited. When editing parts, do so by editing the part prefab in the Assets/Content/Craft/Parts/Prefabs/ directory and using one of the 'Save Part' buttons mentioned above.

A part prefab consists of the following objects:

   - Root Game Object
      - The root game object should have a PartDefinition script. The inspector for this script can be used to save the part as well as to easily add part modifiers, designer parts, and attach points to the part.

   - PartType object
      - The part type object contains a lot of data that describes the part, including the part modifiers. It should be a prefab instance with no overrides. The part type script contains some configuration information common to all parts of this type. The designer part script contains information related to how the part shows up in the part list in the designer. Modifier editor scripts can be added to the PartType to add various functionality to the part and the default values for those modifiers can be set here. Note that all parts should have a 'Config' modifier which contains a lot of common configuration data for all parts.

   - DesignerParts object
      - This contains child objects that are prefab instances of the PartType prefab and they may have prefab overrides. Each designer part object represents a new part in the part list in the designer. This allows you to have multiple parts that are all variations of the same part.

   - Part Styles object
      - This object has a PartDefinitionStyles script that contains some part style related options and the list of 'subparts' for the part. Subparts are used as a way to use different texturing on different pieces of the same part. New subparts can be created with this script, with style configuration for each one appearing as child objects of the PartStyles object. Each subpart can contain a list of part styles (typically used for changing the mesh of a part). Each part style can then contain a list of texture styles that are allowed for that part style. New texture styles can be created via the PartManager.

   - Prefab object
      - The prefab object will be saved as the root object of a prefab that is loaded at runtime to represent the part. The one exception to this is if the prefab object has a PartDefinitionPrefabReferenceEditor script attached, which can be used to point to a stock prefab that already exists in the game. PartColliderScripts should be added to prefab objects with colliders, with one being specified as the primary collider. A PartMeshScript can be added to objects with a MeshRenderer to tweak some rendering related options. Part modifiers scripts will be automatically added to the part's root game object at runtime and should not be manually added to the prefab.

   - AttachPoints object
      - Each child object (with an AttachPointEditorScript) should represent an attach point for the part. These child objects can be moved and rotated into proper position for the attach point.

Part modifiers consist of a data object and a monobehavior. Part modifiers are used to add a specific set of functionality to a part. Many part modifiers are written to provide the functionality of a specific part, but others provide common functionality can can be added to multiple parts.

   - PartModifierData
      - Represents the state of the part and is used for saving/loading the part.
      - Use attributes from the 'ModApi.Craft.Parts.Attributes' namespace on fields to get them to show up in the part properties flyout in the designer and/or to control their serialization for part XML.
      - Override OnDesignerInitialization and use the IDesignerPartPropertiesModifierInterface to hook into various events related to the part properties (such as OnPropertyChanged).

   - PartModifierScript
      - Contains the logic of the part such as the update methods.
      - The 'Data' property can be used to access the associated PartModifierData, generally used to read or write values to/from the data object.
      - Implement interfaces in the 'ModApi.GameLoop.Interfaces' namespace to implement Update, FixedUpdate, LateUpdate and other update related methods. This is recommended over the standard Unity update methods for part modifier scripts.
");

            CreateTextAsset("Assets/Content/Craft/Parts/Meshes/_Help_ Part Meshes.txt", @"Meshes used for parts should be added here. Code runs during the mesh import process that may modify mesh UVs for various purposes. The _PartModelImportData object can be used to control how the mesh is imported during this process. Part meshes should be added to the model list for the importer. Once tracked by the importer, you can specify which subpart a mesh belongs to (useful for using different textures on a single part). You can also specify which material level (Primary, Trim1, etc.) is associated with each submesh. Make sure to click the 'Save Changes' button to apply any changes made to the importer. If a mesh fails to import correctly due to compiler errors or other problems, you can always right click on a mesh and select 'Reimport'.");
            CreateTextAsset("Assets/Content/Craft/Parts/Textures/Styles/_Help_ Part Texture Styles.txt", @"New part texture styles can be created via the PartManager object. A part texture style is a detail texture and normal map texture set that can be applied to a part. The detail textures should go in the 'Detail' folder and the normal maps should go in the 'Normal' folder, otherwise the textures and styles may fail to be included in the mod. A TextureStyles.xml file will be automatically created and updated in the Resources folder when texture style assets change.");
            CreateTextAsset("Assets/Content/Craft/Parts/Textures/Detail/_Help_ Part Detail Textures.txt", @"Part detail textures should go here. They should be 1024 x 1024. The base color of the detail texture should be 0.5. Color values above 0.5 will lighten the player's selected part color and values below 0.5 will darken it. Most of the texture settings are automatically managed by a special texture importer.");
            CreateTextAsset("Assets/Content/Craft/Parts/Textures/Normal/_Help_ Part Normal Map Textures.txt", @"Part normal map textures should go here. They should be 1024 x 1024. Most of the texture settings are automatically managed by a special texture importer.");
            CreateTextAsset("Assets/Content/Craft/Parts/Styles/_Help_ Part Style Extensions.txt", @"Part style extensions can be created by the part manager and should end up here. Part style extensions are used for adding custom textures to existing stock part styles. Whenever these assets change, a XML file will be automatically created/updated in the resources directory.");

            CreateTextAsset("Assets/Content/Craft/Parts/Prefabs/_Help_ Part Prefabs.txt", @"Use the PartManager to create new part prefabs here. See the PartManager readme file for documentation related to part prefabs.");

            CreateTextAsset("Assets/Content/Craft/Parts/Categories/_Help_ Part Categories.txt", @"Designer part categories can be created by the PartManager and should go here. These are used to create new categories in the part list in the designer.");
            CreateTextAsset("Assets/Content/Craft/Parts/Categories/Icons/_Help_ Part Category Icons.txt", @"Part category icons should be located here. They should be transparent sprites of a 50x50 size.");

            CreateTextAsset("Assets/Content/Craft/Parts/DesignerParts/_Help_ Designer Part XML.txt", @"Parts defined solely by designer part XML (such as XML created when saving sub-assemblies) can be included in mods. Simply add the XML to the project and then add the XML text asset to the part's list in the mod builder window.");

            CreateTextAsset("Assets/Content/Craft/Parts/RocketEngines/_Help_ Rocket Engines.txt", @"When it comes to creating custom rocket engines, it is possible to plug in to and extend the existing system. In the Propulsion.xml file (Assets\Content\Craft\Parts\RocketEngines\Propulsion.xml), you can add entries for custom fuel types, rocket engines, and rocket engine nozzles. The XML file is linked to a schema file for easier XML editing. The propuslion XML file used by the game for stock compontents as been provided for reference (Assets\ModTools\Parts\Propulsion.xml). These custom components can link to prefabs based on naming conventsions as mentioned below. Any custom prefabs used by your custom propulsion XML should be located in this folder (""Assets\Content\Craft\Parts\RocketEngines\"") and named appropriately. 


Custom Fuels

Fuel XML elements can be added under the Fuels element. Each Fuel element adds a new fuel type to the game. Each fuel may have an optional Visual child element describing the visual look of the exhaust. Fuels can only be used by engine types that include the fuel ID in their list of supported fuels.


Custom Engines

RocketEngine XML elements can be added beneath the RocketEngines XML element. A RocketEngine element can optionally list SubType child elements beneath it. If an engine has subtypes, the base type is not selectable as its only purpose is to set common default values shared by all sub types. New subtypes can be added to existing stock engines. If the id of a RocketEngine with no subtypes or an id of a Subtype exactly matches an existing ID, the existing item will be overridden. 

Rocket engines have several attributes that can link them to prefabs (either stock prefabs or custom prefabs). Custom prefabs will need to be manually added to the mod builder window.

prefabId - Chamber: The chamber prefab is the main portion of the engine. The 'prefabId' attribute identifies the prefab to load. The prefab must be in the appropriate folder (mentioned above) and named ""Chamber_[prefabId]"". The chamber prefab should have an EngineComponentScript on its root game object.

subPrefabId - Cycle: The optional cycle prefab provides extra detail to the chamber prefab. It is a way for engines to share the same chamber but each have unique additional engine details. The 'subPrefabId' attribute, if specified, identifies the prefab to load. The prefab must be in the appropriate folder (mentioned above) and named ""Cycle_[subPrefabId]"". 

gimbalId - Gimbal: The optional gimbal prefab provides the gimbal actuators that will animate when the engine gimbals. The 'gimbalId' attribute, if specified, identifies the prefab to load. The prefab must be in the appropriate folder (mentioned above) and named ""Gimbal_[gimbalId]"". There should be one or more EngineActuatorScripts in this prefab. 

audio - Audio: The audio prefab is the prefab that handles the sound effects for the engine. The 'audio' attribute identifies the prefab to load. The prefab must be in the appropriate folder (mentioned above) and named ""Audio_[audioId]"". The prefab should have a LoopingAudioScript component.


Custom Nozzles

RocketNozzle XML elements can be added beneath the RocketNozzles XML element. If the id of a RocketNozzle matches an existing ID, the existing item will be overridden. Rocket nozzles are only available on rocket engines that specify the rocket nozzle id in thier list of comma separated rocket nozzle ids specified with the 'nozzles' attribute on a RocketEngine or SubType. 

Rocket nozzles have a couple attributes that can link them to prefabs (either stock prefabs or custom prefabs).

prefabId - Nozzle: The nozzle prefab is the main portion of the rocket engine nozzle. The 'prefabId' attribute identifies the prefab to load. The prefab must be in the appropriate folder (mentioned above) and named ""Nozzle_[prefabId]"". The prefab should have an EngineComponentScript on its root game object.

extensionPrefabId - Extension: The nozzle extension prefab is an optional portion of the nozzle that is resizable via the part properties in the in-game designer. The 'extensionPrefabId' attribute identifies the prefab to load. The prefab must be in the appropriate folder (mentioned above) and named ""Extension_[extensionPrefabId]"". The prefab should have an EngineComponentScript on its root game object.


EngineComponentScript

Some prefab components, as mentioned above, should have an EngineComponentScript on their root game object. This script helps position and size the component and collider. Clicking the 'Calculate Bounds' button on this script in the Unity inspector window can help auto-generate the required information, but sometimes you may need to manually enter or tweak values.
");

            CreateTextAsset("Assets/Content/XML UI/_Help_ XML-Based UI.txt", @"The game uses and XML-based UI system called XmlLayout (http://www.digital-legacy.co.za/XmlLayout/Documentation).

Assets added to this directory and all subdirectories will be included in the resource database used by UI system (also in this directory). These resources can then be referred to in UI XML by their resource path. The resource path for each resource is generated based on the asset name and parent directories.  Inspect the resource database in this directory to see a list of assets it currently includes as well as each asset's resource path. These assets to not need to be explicitly included in the mod via the mod builder window.

A list of stock resource paths can be found here: 'Assets\ModTools\UI\StockUserInterfaceResourcesManifest.txt'.

The XML used to generate the stock UI's in the game can be found here: 'Assets\ModTools\UI\Xml\'. These should not be modified, they are only for reference.

Several utility methods for instantiating XML based UIs at runtime can be found on 'Game.Instance.UserInterface'.");
            CreateTextAsset("Assets/Content/XML UI Overrides/_Help_ XML UI Resource Overrides.txt", @"Read the other UI help file for details on the UI system.

The UI resource database in this directory is used for overriding stock resources in the game. If a resource path exactly matches an existing UI resource path in the stock game, that resource will be replaced by the resource in this mod.");
        }

        private void CreateResourceDatabase(string path, string pathPrefix)
        {
            // The database type is created by name, so this class needs no compile-time reference
            // to it. Properties are set only on a newly created asset: the path prefix, watching
            // the containing folder, and removing entries automatically.
            // ApplyModifiedPropertiesWithoutUndo stores them without an undo step.
            var database = this.CreateAsset(path, () => ScriptableObject.CreateInstance("UI.Xml.XmlLayoutCustomResourceDatabase"));
            if (database != null)
            {
                var so = new SerializedObject(database);
                so.FindProperty("PathPrefix").stringValue = pathPrefix;
                so.FindProperty("MonitorContainingFolder").boolValue = true;
                so.FindProperty("AutomaticallyRemoveEntries").boolValue = true;
                so.ApplyModifiedPropertiesWithoutUndo();
            }
        }

        /// <summary>
        /// Writes a plain file with no import step, creating parent folders as needed. An existing
        /// file is never overwritten.
        /// </summary>
        private void CreateTextAsset(string path, string text)
        {
            var fileInfo = new FileInfo(path);
            if (fileInfo.Exists)
            {
                return;
            }

            if (!fileInfo.Directory.Exists)
            {
                fileInfo.Directory.Create();
            }

            File.WriteAllText(path, text);
        }

        /// <summary>
        /// Turns a part XML into an id, a prefab path and an XML path, or returns null after
        /// logging. Designer part XML, with root DesignerPart or the first DesignerPart under
        /// DesignerParts, uses its name attribute as the id and has no prefab. Otherwise a PartType
        /// child with id and prefabPath is required. For example, id="Foo" with
        /// prefabPath="Assets/X.prefab" gives ("Foo", "Assets/X.prefab", xmlPath) only if that
        /// prefab loads.
        /// </summary>
        private ModPartInfo? GetModPartInfo(TextAsset partAsset)
        {
            if (partAsset == null)
            {
                return null;
            }

            string xmlPath = AssetDatabase.GetAssetPath(partAsset);
            if (string.IsNullOrWhiteSpace(xmlPath))
            {
                Debug.LogError($"Could not find the asset path of a part.", partAsset);
                return null;
            }

            System.Xml.Linq.XDocument document = null;
            try
            {
                document = System.Xml.Linq.XDocument.Parse(partAsset.text);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                Debug.LogError($"An error occurred trying to the XML for part '{xmlPath}'.", partAsset);
                return null;
            }

            var designerPartRootName = document.Root.Name.LocalName;
            var designerPartElement = designerPartRootName == "DesignerPart" ? document.Root
                : (designerPartRootName == "DesignerParts" ? document.Root.Element("DesignerPart") : null);
            if (designerPartElement != null)
            {
                // Casting a missing attribute to string yields null, which the empty check below
                // catches.
                string designerPartName = (string)designerPartElement.Attribute("name");
                if (string.IsNullOrEmpty(designerPartName))
                {
                    Debug.LogError($"The part name for designer part '{xmlPath}' could not be found.", partAsset);
                    return null;
                }

                return new ModPartInfo(designerPartName, null, xmlPath);
            }

            // Find the PartType element in the part XML.
            var partTypeElement = document.Root.Element("PartType");
            if (partTypeElement == null)
            {
                Debug.LogError($"Could not find the PartType element in the part XML at '{xmlPath}'.", partAsset);
                return null;
            }

            // Get the part ID.
            string partId = (string)partTypeElement.Attribute("id");
            if (string.IsNullOrWhiteSpace(partId))
            {
                Debug.LogError($"The part ID for part '{xmlPath}' could not be found.", partAsset);
                return null;
            }

            // Get the prefab path.
            string prefabPath = (string)partTypeElement.Attribute("prefabPath");
            if (string.IsNullOrWhiteSpace(prefabPath))
            {
                Debug.LogError(
                    $"The prefab path for part '{xmlPath}' could not be determined. Unable to include the part in the mod.",
                    partAsset);
                return null;
            }

            // Ensure prefab path is valid.
            if (prefabPath.StartsWith("Assets/"))
            {
                // Custom content.
                try
                {
                    var modPrefab = AssetDatabase.LoadAssetAtPath<GameObject>(prefabPath);
                    if (modPrefab == null)
                    {
                        Debug.LogError($"The prefab '{prefabPath}' for part '{xmlPath}' could not be found.",
                            partAsset);
                        return null;
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    Debug.LogError($"An error occurred trying to open the part prefab '{prefabPath}' required by part '{xmlPath}'.", partAsset);
                    return null;
                }
            }
            else
            {
                // Stock content.
            }

            return new ModPartInfo(partId, prefabPath, xmlPath);
        }

        /// <summary>
        /// Returns the XML and prefab paths of one part, or an empty list after logging. PrefabPath
        /// is null for designer parts, and GetModAssetPaths filters that out.
        /// </summary>
        private List<string> GetPartAssetPaths(TextAsset partXml)
        {
            List<string> assetPaths = new List<string>();

            var partInfo = GetModPartInfo(partXml);
            if (!partInfo.HasValue)
            {
                Debug.LogError("Unable to include a part in the mod due to an error occuring while trying to determine the part info.", partXml);
            }
            else
            {
                assetPaths.Add(partInfo.Value.XmlPath);
                assetPaths.Add(partInfo.Value.PrefabPath);
            }

            return assetPaths;
        }

        /// <summary>
        /// For each database in Data after a refresh, reports its asset path, the size of its
        /// serialized entries array, and an override flag. The flag is set when the asset name
        /// contains "override" in any letter case. For example, UIOverridesResourceDatabase
        /// lowercases to a string containing "override" and gives true, while UIResourceDatabase
        /// gives false.
        /// </summary>
        private List<(string path, int count, bool isOverride)> GetUIResourceDatabases()
        {
            List<(string path, int count, bool isOverride)> results = new List<(string path, int count, bool isOverride)>();

            this.Data.RefreshUIResourceDatabases();

            foreach (ScriptableObject database in Data.UIResourceDatabases)
            {
                var so = new SerializedObject(database);
                int count = so.FindProperty("entries").arraySize;
                bool isOverride = database.name.ToLower().Contains("override");
                string path = AssetDatabase.GetAssetPath(database);
                results.Add((path, count, isOverride));
            }

            return results;
        }

        /// <summary>
        /// Refresh runs first so files written directly to disk are known. StartAssetEditing and
        /// StopAssetEditing batch the forced imports, and the finally block ends editing even if an
        /// import throws. Folders that don't exist are dropped, and with none left nothing is
        /// imported. Trailing slashes are trimmed before the folders go to FindAssets, whose empty
        /// filter matches every asset in them and their subfolders.
        /// </summary>
        private void ReimportAssets(params string[] paths)
        {
            AssetDatabase.Refresh();
            AssetDatabase.StartAssetEditing();
            try
            {
                paths = paths.Where(x => Directory.Exists(x)).Select(x => x.TrimEnd('/')).ToArray();

                if (paths.Length > 0)
                {
                    string[] assetGUIDs = AssetDatabase.FindAssets(string.Empty, paths);
                    foreach (string assetGUID in assetGUIDs)
                    {
                        AssetDatabase.ImportAsset(AssetDatabase.GUIDToAssetPath(assetGUID), ImportAssetOptions.ForceUpdate);
                    }
                }
            }
            finally
            {
                AssetDatabase.StopAssetEditing();
            }
        }

        /// <summary>
        /// Empties the always-included shader list in the project's graphics settings and saves the
        /// assets. This runs on every start, even when the list is already empty.
        /// </summary>
        private void UpdateAlwaysIncludedShaders()
        {
            GraphicsSettings graphicsSettings =
                AssetDatabase.LoadAssetAtPath<GraphicsSettings>("ProjectSettings/GraphicsSettings.asset");
            SerializedObject so = new SerializedObject(graphicsSettings);
            SerializedProperty sp = so.FindProperty("m_AlwaysIncludedShaders");
            sp.ClearArray();

            so.ApplyModifiedProperties();

            AssetDatabase.SaveAssets();
        }

        /// <summary>
        /// The file is written once, and an existing .gitignore is never changed. The entries cover
        /// build output, IDE files, the mod tools folder and the generated mod asset folder.
        /// </summary>
        private void UpdateGitIgnore()
        {
            string path = ".gitignore";
            if (File.Exists(path))
            {
                return;
            }

            // The TrimEnd entry yields "Assets/_ModAssets_.meta", which is the meta file that sits
            // beside that folder.
            string text = string.Join(Environment.NewLine, new string[]
            {
                ".vs",
                "Library",
                "Temp",
                "obj",
                "Logs",
                "ModAssetBundles",
                "Assets/_ModAssets_/*",
                $"Assets/_ModAssets_/".TrimEnd('/') + ".meta",
                "*.sln",
                "*.csproj",
                "Assets/ModTools/*"
            });

            File.WriteAllText(path, text);
        }

        /// <summary>
        /// Reads lines of the form index,name and writes each name into that layer slot. The split
        /// is limited to two parts, so "9,Example" gives index 9 and name Example, and any further
        /// commas stay in the name. A missing file, a non-numeric index or a slot outside the layer
        /// array throws into the catch, and no changes are applied.
        /// </summary>
        private void UpdateLayers()
        {
            try
            {
                string[] layerEntries = File.ReadAllLines("Assets/ModTools/Config/layers.txt");

                // TagManager.asset is loaded as its first object and edited through a
                // SerializedObject, which exposes its layers and tags arrays.
                SerializedObject tagManager = new SerializedObject(AssetDatabase.LoadAllAssetsAtPath("ProjectSettings/TagManager.asset")[0]);
                SerializedProperty layersProp = tagManager.FindProperty("layers");

                bool dataModified = false;
                var entries = layerEntries
                    .Where(x => !string.IsNullOrWhiteSpace(x))
                    .Select(x => x.Split(new[] { ',' }, 2))
                    .Select(x => new { Index = int.Parse(x[0]), Name = x[1] });
                foreach (var entry in entries)
                {
                    SerializedProperty layerSp = layersProp.GetArrayElementAtIndex(entry.Index);
                    if (layerSp.stringValue != entry.Name)
                    {
                        Debug.LogFormat("Updating Layer {0}: '{1}' -> '{2}'", entry.Index, layerSp.stringValue, entry.Name);

                        layerSp.stringValue = entry.Name;
                        dataModified = true;
                    }
                }

                // Changes are applied only when at least one name differed, so the settings file
                // is not rewritten needlessly.
                if (dataModified)
                {
                    tagManager.ApplyModifiedProperties();
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Debug.LogError("An error occurred trying to update layers for the project");
            }
        }

        /// <summary>
        /// Turns off stripping of mesh vertex channels, so the mesh data that part meshes carry
        /// survives the build.
        /// </summary>
        private void UpdatePlayerSettings()
        {
            PlayerSettings.stripUnusedMeshComponents = false;
        }

        /// <summary>
        /// Uses the same file format and flow as UpdateLayers. Unlike the layer array, the tags
        /// array is grown to fit an index past its end.
        /// </summary>
        private void UpdateTags()
        {
            try
            {
                string[] tagEntries = File.ReadAllLines("Assets/ModTools/Config/tags.txt");

                SerializedObject tagManager = new SerializedObject(AssetDatabase.LoadAllAssetsAtPath("ProjectSettings/TagManager.asset")[0]);
                SerializedProperty tagsProp = tagManager.FindProperty("tags");

                bool dataModified = false;
                var entries = tagEntries
                    .Where(x => !string.IsNullOrWhiteSpace(x))
                    .Select(x => x.Split(new[] { ',' }, 2))
                    .Select(x => new { Index = int.Parse(x[0]), Name = x[1] });
                foreach (var entry in entries)
                {
                    // For example, with three tags and an entry at index 5, arraySize becomes 6
                    // before element 5 is written.
                    if (entry.Index >= tagsProp.arraySize)
                    {
                        tagsProp.arraySize = entry.Index + 1;
                    }

                    SerializedProperty tagSp = tagsProp.GetArrayElementAtIndex(entry.Index);
                    if (tagSp.stringValue != entry.Name)
                    {
                        Debug.LogFormat("Updating Tag {0}: '{1}' -> '{2}'", entry.Index, tagSp.stringValue, entry.Name);

                        tagSp.stringValue = entry.Name;
                        dataModified = true;
                    }
                }

                if (dataModified)
                {
                    tagManager.ApplyModifiedProperties();
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Debug.LogError("An error occurred trying to update tags for the project");
            }
        }
    }
}
