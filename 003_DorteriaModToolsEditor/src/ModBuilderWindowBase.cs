using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Dorteria.ModTools.Editor
{
    /// <summary>
    /// The window used to start a mod, list the assets it includes and save it. The mod data is kept
    /// at <see cref="ModDataPath"/>. Saving stages the manifest and the project's assemblies under
    /// <see cref="StagingFolder"/>, builds one asset bundle per target platform into
    /// <see cref="BundleFolder"/> and writes each mod file there, named after the mod.
    /// </summary>
    /// <typeparam name="T">The type of the mod data.</typeparam>
    public abstract class ModBuilderWindowBase<T> : EditorWindow where T : ModDataBase
    {
        private const string BundleFolder = "ModAssetBundles";
        private const string ManifestFileName = "ModManifest.xml";
        private const string ModDataPath = "Assets/ModData.asset";
        private const string StagingFolder = "Assets/_ModAssets_";

        /// <summary>
        /// The open window, if any, for <see cref="RepaintWindow"/>.
        /// </summary>
        private static ModBuilderWindowBase<T> _window;

        private string _newAuthor = string.Empty;
        private string _newDescription = string.Empty;
        private string _newName = string.Empty;
        private string _newVersion = "1.0";
        private SerializedObject _serializedData;

        /// <summary>
        /// Gets the mod data, or null before the mod has been started.
        /// </summary>
        protected T Data { get; private set; }

        /// <summary>
        /// Gets the serialized properties of <see cref="Data"/>, as returned by its
        /// <see cref="ModDataBase.GetSerializedProperties"/>.
        /// </summary>
        protected ModDataBase.SerializedPropertiesBase DataProps { get; private set; }

        /// <summary>
        /// Gets the name of the mod.
        /// </summary>
        protected string ModName => this.Data == null ? null : this.Data.Name;

        /// <summary>
        /// Gets the file extension of a mod saved for Android, without the dot.
        /// </summary>
        protected abstract string ModFileExtensionAndroid { get; }

        /// <summary>
        /// Gets the file extension of a mod saved for Windows or MacOS, without the dot.
        /// </summary>
        protected abstract string ModFileExtensionStandalone { get; }

        /// <summary>
        /// Repaints the open mod builder window, if any, so it shows changes made to the mod data
        /// elsewhere.
        /// </summary>
        public static void RepaintWindow()
        {
            if (_window != null)
            {
                _window.Repaint();
            }
        }

        /// <summary>
        /// Gets the API version written to the manifest. The base returns the mod tools' version.
        /// </summary>
        /// <returns>The API version.</returns>
        protected virtual Version GetApiVersion()
        {
            return typeof(ModDataBase).Assembly.GetName().Version;
        }

        /// <summary>
        /// Gets the asset paths to put in the mod's asset bundle: the prefabs and other assets of
        /// the mod data. The staged manifest and assemblies are added by the save itself.
        /// </summary>
        /// <returns>A new list, which overrides may extend.</returns>
        protected virtual List<string> GetModAssetPaths()
        {
            return this.Data.Prefabs.Where(x => x != null).Select(x => AssetDatabase.GetAssetPath(x))
                .Concat(this.Data.OtherAssets.Where(x => x != null).Select(x => AssetDatabase.GetAssetPath(x)))
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .ToList();
        }

        /// <summary>
        /// Draws the mod's asset lists. Called between the update and apply of the serialized mod data.
        /// </summary>
        protected abstract void OnGUIAssetLists();

        /// <summary>
        /// Called each time the mod data is loaded, after <see cref="Data"/> and
        /// <see cref="DataProps"/> are set.
        /// </summary>
        protected virtual void OnInitialize()
        {
        }

        /// <summary>
        /// Called once the mod data has been created by the "Start Creating Mod" button.
        /// </summary>
        protected virtual void OnModStarted()
        {
        }

        /// <summary>
        /// Adds an asset to the mod: a prefab to the prefabs list, anything else to the other
        /// assets list. An asset already listed is not added again.
        /// </summary>
        /// <param name="asset">The asset.</param>
        protected virtual void SaveAsset(Object asset)
        {
            if (asset is GameObject prefab)
            {
                if (!this.Data.Prefabs.Contains(prefab))
                {
                    this.Data.Prefabs.Add(prefab);
                }
            }
            else if (!this.Data.OtherAssets.Contains(asset))
            {
                this.Data.OtherAssets.Add(asset);
            }
        }

        /// <summary>
        /// Writes the mod file for one platform. The base copies the asset bundle as it is.
        /// </summary>
        /// <param name="assetBundlePath">The path of the built asset bundle.</param>
        /// <param name="targetPath">The path of the mod file to write.</param>
        /// <param name="targetPlatform">The platform the bundle was built for.</param>
        protected virtual void SaveMod(string assetBundlePath, string targetPath, ModTargetPlatform targetPlatform)
        {
            File.Copy(assetBundlePath, targetPath, true);
        }

        /// <summary>
        /// Called for each of the mod's assemblies when the mod is saved, before the manifest is
        /// built. The base has nothing to record.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        protected virtual void ScanAssembly(Assembly assembly)
        {
        }

        /// <summary>
        /// Adds to the manifest before it is staged. The base lists the staged assemblies under
        /// the Mod element, by name and asset path, so the loader can find them in the bundle.
        /// </summary>
        /// <param name="xml">The manifest, whose root holds the Mod element.</param>
        protected virtual void UpdateManifestXml(XDocument xml)
        {
            xml.Root.Element("Mod").Add(new XElement("Assemblies",
                this.Data.Assemblies.Where(x => x != null).Select(x => new XElement("Assembly",
                    new XAttribute("name", x.name),
                    new XAttribute("path", AssetDatabase.GetAssetPath(x))))));
        }

        /// <summary>
        /// Draws the start fields before a mod exists, else the mod's fields, asset lists and save
        /// buttons. The buttons act after the serialized edits are applied, so their changes to the
        /// mod data are not overwritten.
        /// </summary>
        protected virtual void OnGUI()
        {
            if (this.Data == null)
            {
                this.LoadData();
            }

            if (this.Data == null)
            {
                this.OnGUIStartMod();
                return;
            }

            this._serializedData.Update();
            this.DataProps.Name.stringValue = EditorGUILayout.TextField("Name", this.DataProps.Name.stringValue);
            this.DataProps.Author.stringValue = EditorGUILayout.TextField("Author", this.DataProps.Author.stringValue);
            this.DataProps.Version.stringValue = EditorGUILayout.TextField("Version", this.DataProps.Version.stringValue);
            this.DataProps.Description.stringValue = EditorGUILayout.TextField("Description", this.DataProps.Description.stringValue);
            EditorGUILayout.Space();
            this.OnGUIAssetLists();
            this._serializedData.ApplyModifiedProperties();

            EditorGUILayout.Space();
            if (GUILayout.Button("Add Selected Assets"))
            {
                this.AddSelectedAssets();
            }

            EditorGUILayout.Space();
            if (GUILayout.Button("Save Mod (Debug)"))
            {
                this.SaveMod(true, GetEditorPlatform());
            }

            if (GUILayout.Button("Save Mod (Windows/MacOS)"))
            {
                this.SaveMod(false, ModTargetPlatform.Windows, ModTargetPlatform.MacOS);
            }

            if (GUILayout.Button("Save Mod (Android)"))
            {
                this.SaveMod(false, ModTargetPlatform.Android);
            }
        }

        /// <summary>
        /// Loads the mod data when the window opens.
        /// </summary>
        protected virtual void OnEnable()
        {
            _window = this;
            this.LoadData();
        }

        /// <summary>
        /// Forgets the window when it closes.
        /// </summary>
        protected virtual void OnDisable()
        {
            if (_window == this)
            {
                _window = null;
            }
        }

        /// <summary>
        /// The platform the editor currently builds for: Android or MacOS when that is the active
        /// build target, Windows for anything else.
        /// </summary>
        private static ModTargetPlatform GetEditorPlatform()
        {
            switch (EditorUserBuildSettings.activeBuildTarget)
            {
                case BuildTarget.Android:
                    return ModTargetPlatform.Android;
                case BuildTarget.StandaloneOSX:
                    return ModTargetPlatform.MacOS;
                default:
                    return ModTargetPlatform.Windows;
            }
        }

        private static BuildTarget GetBuildTarget(ModTargetPlatform platform)
        {
            switch (platform)
            {
                case ModTargetPlatform.Android:
                    return BuildTarget.Android;
                case ModTargetPlatform.MacOS:
                    return BuildTarget.StandaloneOSX;
                default:
                    return BuildTarget.StandaloneWindows64;
            }
        }

        /// <summary>
        /// Hands each selected project asset to <see cref="SaveAsset"/>. Scene objects are not
        /// assets and are not part of the selection's asset GUIDs.
        /// </summary>
        private void AddSelectedAssets()
        {
            foreach (string guid in Selection.assetGUIDs)
            {
                Object asset = AssetDatabase.LoadAssetAtPath<Object>(AssetDatabase.GUIDToAssetPath(guid));
                if (asset != null)
                {
                    this.SaveAsset(asset);
                }
            }

            this.SaveData();
        }

        /// <summary>
        /// Loads the mod data and, when it exists, its serialized properties, then calls
        /// <see cref="OnInitialize"/>.
        /// </summary>
        private void LoadData()
        {
            this.Data = AssetDatabase.LoadAssetAtPath<T>(ModDataPath);
            if (this.Data == null)
            {
                return;
            }

            this._serializedData = new SerializedObject(this.Data);
            this.DataProps = this.Data.GetSerializedProperties(this._serializedData);
            this.OnInitialize();
        }

        private void OnGUIStartMod()
        {
            this._newName = EditorGUILayout.TextField("Name", this._newName);
            this._newAuthor = EditorGUILayout.TextField("Author", this._newAuthor);
            this._newVersion = EditorGUILayout.TextField("Version", this._newVersion);
            this._newDescription = EditorGUILayout.TextField("Description", this._newDescription);
            EditorGUILayout.Space();

            if (GUILayout.Button("Start Creating Mod"))
            {
                if (string.IsNullOrWhiteSpace(this._newName))
                {
                    Debug.LogError("The mod needs a name before it can be started.");
                    return;
                }

                T data = ScriptableObject.CreateInstance<T>();
                data.Name = this._newName.Trim();
                data.Author = this._newAuthor;
                data.Version = this._newVersion;
                data.Description = this._newDescription;
                AssetDatabase.CreateAsset(data, ModDataPath);
                AssetDatabase.SaveAssets();

                this.LoadData();
                this.OnModStarted();
                this.SaveData();
            }
        }

        private void SaveData()
        {
            EditorUtility.SetDirty(this.Data);
            AssetDatabase.SaveAssets();
            this._serializedData.Update();
        }

        /// <summary>
        /// Saves the mod for the given platforms. Errors are logged and stop the save.
        /// </summary>
        private void SaveMod(bool debug, params ModTargetPlatform[] platforms)
        {
            // The mod files and the bundle are named after the mod, less any characters a file
            // name cannot hold.
            string fileName = this.ModName == null ? string.Empty : new string(this.ModName.Where(x => !Path.GetInvalidFileNameChars().Contains(x)).ToArray()).Trim();
            if (fileName.Length == 0)
            {
                Debug.LogError("The mod needs a name before it can be saved.");
                return;
            }

            try
            {
                Directory.CreateDirectory(StagingFolder);

                // The project's assemblies are staged as .bytes files, which Unity imports as text
                // assets, so they travel inside the bundle. Editor assemblies (Unity names them
                // "...-Editor" or "...Editor") are left out, as a mod does not run editor code.
                List<Assembly> assemblies = ProjectAssemblies.GetAssemblies()
                    .Where(x => !x.GetName().Name.EndsWith("Editor", StringComparison.Ordinal) && !x.GetName().Name.Contains("-Editor"))
                    .ToList();
                this.Data.Assemblies.Clear();
                foreach (Assembly assembly in assemblies)
                {
                    string path = $"{StagingFolder}/{assembly.GetName().Name}.bytes";
                    File.Copy(assembly.Location, path, true);
                    AssetDatabase.ImportAsset(path, ImportAssetOptions.ForceUpdate);
                    this.Data.Assemblies.Add(AssetDatabase.LoadAssetAtPath<TextAsset>(path));
                    this.ScanAssembly(assembly);
                }

                XDocument manifest = new XDocument(new XElement("ModManifest",
                    new XElement("Mod",
                        new XAttribute("name", this.Data.Name),
                        new XAttribute("author", this.Data.Author ?? string.Empty),
                        new XAttribute("version", this.Data.Version ?? string.Empty),
                        new XAttribute("description", this.Data.Description ?? string.Empty),
                        new XAttribute("apiVersion", this.GetApiVersion()?.ToString() ?? string.Empty))));
                this.UpdateManifestXml(manifest);
                string manifestPath = $"{StagingFolder}/{ManifestFileName}";
                manifest.Save(manifestPath);
                AssetDatabase.ImportAsset(manifestPath, ImportAssetOptions.ForceUpdate);

                List<string> assetPaths = this.GetModAssetPaths();
                assetPaths.Add(manifestPath);
                assetPaths.AddRange(this.Data.Assemblies.Where(x => x != null).Select(x => AssetDatabase.GetAssetPath(x)));
                string[] assetNames = assetPaths.Distinct().ToArray();

                // Unity stores bundle names in lower case. The bundle is named after the mod, as two
                // loaded bundles may not share a name.
                string bundleName = fileName.ToLowerInvariant();
                foreach (ModTargetPlatform platform in platforms)
                {
                    string bundleFolder = $"{BundleFolder}/{platform}";
                    Directory.CreateDirectory(bundleFolder);
                    var build = new AssetBundleBuild { assetBundleName = bundleName, assetNames = assetNames };
                    // The debug save skips the bundle's own compression to build faster.
                    BuildAssetBundleOptions options = debug ? BuildAssetBundleOptions.UncompressedAssetBundle : BuildAssetBundleOptions.None;
                    BuildPipeline.BuildAssetBundles(bundleFolder, new[] { build }, options, GetBuildTarget(platform));

                    // Windows and MacOS share the standalone extension, so the MacOS file carries
                    // the platform in its name: "<mod>.<ext>" and "<mod>_MacOS.<ext>".
                    string extension = platform == ModTargetPlatform.Android ? this.ModFileExtensionAndroid : this.ModFileExtensionStandalone;
                    string suffix = platform == ModTargetPlatform.MacOS ? "_MacOS" : string.Empty;
                    string targetPath = Path.GetFullPath($"{BundleFolder}/{fileName}{suffix}.{extension}");
                    this.SaveMod($"{bundleFolder}/{bundleName}", targetPath, platform);
                    Debug.Log($"Saved the mod for {platform} to '{targetPath}'.");
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                Debug.LogError("An error occurred trying to save the mod.");
            }

            this.SaveData();
        }
    }
}
