// Stand-in for the Unity editor API (EditorApplication, Selection, Undo, the internal LogEntries, BuildPipeline and the
// asset bundle types): editor ticks and callbacks, the selection, actions without undo history, and asset bundles
// written as zip archives of the named assets.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public static class EditorApplication
    {
        public delegate void CallbackFunction();

        public static CallbackFunction update;

        public static CallbackFunction delayCall;

        /// <summary>
        /// One editor tick: package requests made before it complete, then update, then the delayCall callbacks
        /// (cleared before they run). True while work is pending (package requests or new delay calls).
        /// </summary>
        internal static bool Tick()
        {
            PackageManager.Client.Tick();
            update?.Invoke();
            RunDelayCalls();
            return delayCall != null || PackageManager.Client.Pending;
        }

        internal static void RunDelayCalls()
        {
            CallbackFunction calls = delayCall;
            delayCall = null;
            calls?.Invoke();
        }
    }

    public static class Selection
    {
        private static Object[] _objects = new Object[0];

        public static Action selectionChanged;

        /// <summary>Setting the selection raises selectionChanged.</summary>
        public static Object[] objects
        {
            get => _objects.Where(o => !Object.IsNull(o)).ToArray();
            set
            {
                _objects = (value ?? new Object[0]).Where(o => !Object.IsNull(o)).ToArray();
                selectionChanged?.Invoke();
            }
        }

        public static Object activeObject { get => objects.FirstOrDefault(); set => objects = Object.IsNull(value) ? new Object[0] : new[] { value }; }
        public static GameObject activeGameObject { get => activeObject as GameObject; set => activeObject = value; }
        public static string[] assetGUIDs => objects.Select(AssetDatabase.GetAssetPath).Where(p => p.Length > 0).Select(AssetDatabase.AssetPathToGUID).Distinct().ToArray();

        internal static void Reset()
        {
            _objects = new Object[0];
            selectionChanged = null;
        }
    }

    /// <summary>Actions happen at once; no undo history is kept.</summary>
    public static class Undo
    {
        /// <summary>Adds the component and marks the object changed (an asset's object is then written by SaveAssets).</summary>
        public static T AddComponent<T>(GameObject gameObject) where T : Component
        {
            T component = gameObject.AddComponent<T>();
            EditorUtility.SetDirty(gameObject);
            return component;
        }

        /// <summary>Marks the object changed, as recording it for undo does in Unity.</summary>
        public static void RecordObject(Object objectToUndo, string name) => EditorUtility.SetDirty(objectToUndo);
    }

    /// <summary>The console (found by reflection by the editor code).</summary>
    internal static class LogEntries
    {
        public static void Clear()
        {
        }
    }

    [Flags]
    public enum BuildAssetBundleOptions
    {
        None = 0,
        UncompressedAssetBundle = 1,
    }

    public struct AssetBundleBuild
    {
        public string assetBundleName;
        public string[] assetNames;
    }

    public static class BuildPipeline
    {
        /// <summary>
        /// Writes each bundle as a zip archive of its assets (entry = asset path; an asset held in memory as its text
        /// dump, else the file's bytes). A missing asset fails the build with an exception.
        /// </summary>
        public static AssetBundleManifest BuildAssetBundles(string outputPath, AssetBundleBuild[] builds, BuildAssetBundleOptions assetBundleOptions, BuildTarget targetPlatform)
        {
            if (!Directory.Exists(outputPath))
            {
                throw new ArgumentException($"The output path '{outputPath}' doesn't exist");
            }

            var manifest = new AssetBundleManifest();
            foreach (AssetBundleBuild build in builds)
            {
                string[] names = build.assetNames ?? new string[0];
                byte[][] data = names.Select(AssetBytes).ToArray();
                int missing = Array.IndexOf(data, null);
                if (missing >= 0)
                {
                    throw new ArgumentException($"Building AssetBundle failed: asset '{names[missing]}' of bundle '{build.assetBundleName}' was not found.");
                }

                string file = Path.Combine(outputPath, build.assetBundleName);
                File.Delete(file);
                using (ZipArchive zip = ZipFile.Open(file, ZipArchiveMode.Create))
                {
                    for (int i = 0; i < names.Length; i++)
                    {
                        CompressionLevel level = (assetBundleOptions & BuildAssetBundleOptions.UncompressedAssetBundle) != 0 ? CompressionLevel.NoCompression : CompressionLevel.Optimal;
                        using (Stream s = zip.CreateEntry(AssetDatabase.Normalize(names[i]), level).Open())
                        {
                            s.Write(data[i], 0, data[i].Length);
                        }
                    }
                }

            }

            return manifest;
        }

        private static byte[] AssetBytes(string path)
        {
            AssetDatabase.Entry e = AssetDatabase.GetEntry(AssetDatabase.Normalize(path));
            return e == null ? null : e.Main is ScriptableObject || e.Scene?.IsAsset == true && e.Path.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase)
                ? Encoding.UTF8.GetBytes(AssetDump.Text(e)) : File.Exists(e.Path) ? File.ReadAllBytes(e.Path) : null;
        }
    }
}

namespace UnityEngine
{
    public class AssetBundleManifest : Object
    {
    }
}
