// Stand-in for the Unity editor API (UnityEditor.AssetDatabase): assets keyed by project-relative path with GUIDs, for
// one editor session in the working directory (the project root). Created assets live in memory and are written to
// their path as a readable text dump; plain files load as TextAsset, Texture2D or an .obj model; imports run the
// AssetPostprocessor pipeline.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEditor.Experimental.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    [Flags]
    public enum ImportAssetOptions
    {
        Default = 0,
        ForceUpdate = 1,
    }

    public enum ForceReserializeAssetsOptions
    {
        ReserializeAssetsAndMetadata = 3,
    }

    /// <summary>Folders and files of unknown kind.</summary>
    public class DefaultAsset : Object
    {
    }

    public static class AssetDatabase
    {
        private static Session _session;

        internal sealed class Entry
        {
            public string Path;
            public Object Main;
            public List<Object> Subs = new List<Object>();
            public SceneData Scene;
        }

        private sealed class Session
        {
            public string Root = Environment.CurrentDirectory;
            public Dictionary<string, Entry> Entries = new Dictionary<string, Entry>(StringComparer.OrdinalIgnoreCase);
            public Dictionary<string, string> Guids = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public Dictionary<string, string> Paths = new Dictionary<string, string>();
            public Dictionary<Object, Entry> ByObject = new Dictionary<Object, Entry>(ReferenceEqualityComparer.Instance);
            public Dictionary<string, DateTime> Stamps = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);
            public Dictionary<string, AssetImporter> Importers = new Dictionary<string, AssetImporter>(StringComparer.OrdinalIgnoreCase);
            public int Editing;
            public List<string> Imported = new List<string>(), Deleted = new List<string>();
        }

        private static Session S
        {
            get
            {
                if (_session == null || _session.Root != Environment.CurrentDirectory)
                {
                    ResetSession();
                }

                return _session;
            }
        }

        /// <summary>
        /// Starts a fresh editor session in the working directory: drops loaded assets, importers, the selection, the prefab
        /// stage and pending package requests, and notes the files already on disk as imported.
        /// </summary>
        internal static void ResetSession()
        {
            _session = new Session();
            Selection.Reset();
            PrefabStageUtility.Reset();
            SceneData.Active = null;
            PackageManager.Client.Reset();
            foreach (string file in ScanFiles("Assets"))
            {
                _session.Stamps[file] = File.GetLastWriteTimeUtc(file);
            }
        }

        internal static string Normalize(string path)
        {
            path = (path ?? string.Empty).Replace('\\', '/');
            string root = S.Root.Replace('\\', '/').TrimEnd('/') + "/";
            return (path.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? path.Substring(root.Length) : path).TrimEnd('/');
        }

        private static IEnumerable<string> ScanFiles(string folder) => !Directory.Exists(folder) ? Enumerable.Empty<string>()
            : Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories).Select(f => f.Replace('\\', '/'))
                .Where(f => !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase) && !f.Split('/').Any(p => p.StartsWith(".") || p.EndsWith("~")))
                .OrderBy(f => f, StringComparer.Ordinal);

        private static bool Exists(string path) => S.Entries.ContainsKey(path) || File.Exists(path) || Directory.Exists(path);

        // ---- paths and GUIDs (a GUID is kept in the .meta file if there is one, else derived from the path)

        internal static string AssetPathToGUID(string path)
        {
            path = Normalize(path);
            return path.Length > 0 && Exists(path) ? GuidFor(path) : string.Empty;
        }

        internal static string GuidFor(string path)
        {
            if (!S.Guids.TryGetValue(path, out string guid))
            {
                guid = AssetImporter.ReadMeta(path)?.Guid
                    ?? string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(path)).Select(b => b.ToString("x2")));
                S.Guids[path] = guid;
                S.Paths[guid] = path;
            }

            return guid;
        }

        public static string GUIDToAssetPath(string guid) => guid != null && S.Paths.TryGetValue(guid, out string path) && Exists(path) ? path : string.Empty;

        /// <summary>The project-relative path of an asset or of an object inside one; "" for other objects.</summary>
        public static string GetAssetPath(Object assetObject)
        {
            if (Object.IsNull(assetObject))
            {
                return string.Empty;
            }

            if (S.ByObject.TryGetValue(assetObject, out Entry e))
            {
                return e.Path;
            }

            SceneData scene = (assetObject as GameObject ?? (assetObject as Component)?.gameObject)?.transform.root.gameObject._scene;
            return scene != null && scene.IsAsset ? scene.Path : string.Empty;
        }

        internal static bool IsMainAsset(Object obj) => S.ByObject.TryGetValue(obj, out Entry e) && ReferenceEquals(e.Main, obj);

        public static bool IsValidFolder(string path)
        {
            path = (path ?? string.Empty).Replace('\\', '/');
            return (path == "Assets" || path.StartsWith("Assets/")) && !path.EndsWith("/") && Directory.Exists(path);
        }

        public static string CreateFolder(string parentFolder, string newFolderName)
        {
            if (!IsValidFolder(parentFolder))
            {
                Debug.LogError($"Parent directory must exist before creating a new folder: {parentFolder}");
                return string.Empty;
            }

            string path = parentFolder + "/" + newFolderName;
            Directory.CreateDirectory(path);
            return GuidFor(path);
        }

        // ---- loading

        public static T LoadAssetAtPath<T>(string assetPath) where T : Object => (T)LoadAssetAtPath(assetPath, typeof(T));

        /// <summary>The first object of that type at the path (the main asset first; for a prefab a component of its root).</summary>
        public static Object LoadAssetAtPath(string assetPath, Type type)
        {
            Entry e = GetEntry(Normalize(assetPath));
            if (e == null)
            {
                return null;
            }

            return e.Main is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type)
                : new[] { e.Main }.Concat(e.Subs).FirstOrDefault(o => !Object.IsNull(o) && type.IsInstanceOfType(o));
        }

        internal static Object LoadMainAssetAtPath(string assetPath) => GetEntry(Normalize(assetPath))?.Main;

        /// <summary>The main asset, the objects of a prefab or model tree, then the sub-assets (a model's meshes, in file order).</summary>
        public static Object[] LoadAllAssetsAtPath(string assetPath)
        {
            Entry e = GetEntry(Normalize(assetPath));
            if (e == null)
            {
                return new Object[0];
            }

            var all = new List<Object> { e.Main };
            if (e.Main is GameObject go)
            {
                all.AddRange(go.GetComponentsInChildren<Transform>(true).SelectMany(t => new Object[] { t.gameObject }.Concat(t.gameObject.Alive)));
            }

            return all.Concat(e.Subs).Where(o => !Object.IsNull(o)).Distinct().ToArray();
        }

        /// <summary>The loaded entry for a path, loading (and importing) a file that exists on disk.</summary>
        internal static Entry GetEntry(string path)
        {
            if (path.Length == 0)
            {
                return null;
            }

            if (S.Entries.TryGetValue(path, out Entry e))
            {
                return e;
            }

            if (path.StartsWith("ProjectSettings/", StringComparison.OrdinalIgnoreCase))
            {
                return ProjectSettingsAssets.Load(path);
            }

            if (Directory.Exists(path))
            {
                return Register(path, new DefaultAsset { name = Path.GetFileName(path) });
            }

            return File.Exists(path) ? Import(path, null) : null;
        }

        internal static Entry Register(string path, Object main)
        {
            if (S.Entries.TryGetValue(path, out Entry old))
            {
                Unregister(old);
            }

            var e = new Entry { Path = path, Main = main };
            S.Entries[path] = e;
            S.ByObject[main] = e;
            GuidFor(path);
            return e;
        }

        internal static void AddSub(Entry e, Object sub)
        {
            e.Subs.Add(sub);
            S.ByObject[sub] = e;
        }

        private static void Unregister(Entry e)
        {
            S.Entries.Remove(e.Path);
            foreach (Object o in e.Subs.Prepend(e.Main).Where(o => o != null))
            {
                S.ByObject.Remove(o);
            }
        }

        /// <summary>Reads a file into a new entry or into the existing one (keeping object identity), running the per-asset hooks.</summary>
        private static Entry Import(string path, Entry existing)
        {
            string ext = Path.GetExtension(path).ToLowerInvariant(), name = Path.GetFileNameWithoutExtension(path);
            AssetImporter importer = AssetImporter.GetAtPath(path);
            Postprocessors.RunHook(path, importer, "OnPreprocessAsset");
            try
            {
                if (AssetImporter.IsTexture(ext))
                {
                    Postprocessors.RunHook(path, importer, "OnPreprocessTexture");
                    Texture2D tex = existing?.Main as Texture2D ?? new Texture2D(2, 2, TextureFormat.RGBA32, 0, false);
                    tex.name = name;
                    tex.LoadImage(File.ReadAllBytes(path));

                    Entry e = existing ?? Register(path, tex);
                    Postprocessors.RunHook(path, importer, "OnPostprocessTexture", tex);
                    return e;
                }

                if (AssetImporter.IsModel(ext))
                {
                    return ModelReader.Import(path, existing, importer);
                }

                if (ext == ".asset" || ext == ".prefab" || ext == ".mat")
                {
                    return AssetDump.Read(path, existing);
                }

                if (existing?.Main is TextAsset same)
                {
                    same._bytes = File.ReadAllBytes(path);
                    return existing;
                }

                return Register(path, AssetImporter.IsText(ext) ? new TextAsset { name = name, _bytes = File.ReadAllBytes(path) } : new DefaultAsset { name = name });
            }
            finally
            {
                Stamp(path);
            }
        }

        // ---- finding

        public static string[] FindAssets(string filter) => FindAssets(filter, null);

        /// <summary>
        /// GUIDs of the assets (files and folders) below the folders, recursively; "t:Type" terms keep assets of that type
        /// (or a subclass).
        /// </summary>
        public static string[] FindAssets(string filter, string[] searchInFolders)
        {
            string[] typeNames = (filter ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(t => t.StartsWith("t:", StringComparison.OrdinalIgnoreCase)).Select(t => t.Substring(2)).ToArray();
            string[] folders = (searchInFolders == null || searchInFolders.Length == 0 ? new[] { "Assets" } : searchInFolders).Select(Normalize).ToArray();
            IEnumerable<string> paths = folders
                .SelectMany(f => ScanFiles(f).Concat(Directory.Exists(f) ? Directory.GetDirectories(f, "*", SearchOption.AllDirectories).Select(d => d.Replace('\\', '/')) : new string[0]))
                .Concat(S.Entries.Keys.Where(p => folders.Any(f => p.StartsWith(f + "/", StringComparison.OrdinalIgnoreCase))))
                .Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(p => p, StringComparer.Ordinal);
            return paths.Where(p => typeNames.Length == 0 || typeNames.Any(tn => TypesAt(p).Any(t => IsOfTypeName(t, tn)))).Select(GuidFor).ToArray();
        }

        /// <summary>Types of the objects at a path; files whose kind the extension tells are not loaded for it.</summary>
        private static IEnumerable<Type> TypesAt(string path)
        {
            string ext = Path.GetExtension(path).ToLowerInvariant();
            if (!S.Entries.ContainsKey(path) && (Directory.Exists(path) || AssetImporter.IsTexture(ext) || AssetImporter.IsText(ext)))
            {
                return new[] { Directory.Exists(path) ? typeof(DefaultAsset) : AssetImporter.IsTexture(ext) ? typeof(Texture2D) : typeof(TextAsset) };
            }

            Entry e = GetEntry(path);
            return e == null ? new Type[0] : e.Subs.Prepend(e.Main).Where(o => o != null).Select(o => o.GetType());
        }

        private static bool IsOfTypeName(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                if (t.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        // ---- creating and saving

        /// <summary>Registers the object at the path (its name becomes the file name), writes its dump and imports it.</summary>
        public static void CreateAsset(Object asset, string path)
        {
            path = Normalize(path);
            string dir = Path.GetDirectoryName(path);
            if (Object.IsNull(asset) || asset is GameObject || asset is Component || S.ByObject.ContainsKey(asset) || (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir)))
            {
                Debug.LogError($"Couldn't create asset file at {path}: the object is null, a scene object or already an asset, or the folder does not exist.");
                return;
            }

            asset.name = Path.GetFileNameWithoutExtension(path);
            Commit(Register(path, asset));
        }

        /// <summary>Writes an asset's dump and imports it (OnPostprocessAllAssets).</summary>
        internal static void Commit(Entry e)
        {
            AssetDump.Write(e);
            Stamp(e.Path);
            S.Imported.Add(e.Path);
            Flush();
        }

        /// <summary>Marks an asset changed (SerializedObject.ApplyModifiedProperties); project settings are written at once.</summary>
        internal static void OnModified(Object obj)
        {
            if (S.ByObject.TryGetValue(obj, out Entry e) && e.Path.StartsWith("ProjectSettings/", StringComparison.OrdinalIgnoreCase))
            {
                AssetDump.Write(e);
            }
            else
            {
                EditorUtility.DirtyObjects.Add(obj);
            }
        }

        /// <summary>
        /// Writes the dumps of the dirty assets held as dumps (.asset, .prefab, .mat and project settings); the written
        /// files under Assets/ are then imported (OnPostprocessAllAssets).
        /// </summary>
        public static void SaveAssets()
        {
            var dirty = EditorUtility.DirtyObjects.ToList();
            EditorUtility.DirtyObjects.Clear();
            foreach (Entry e in dirty.Select(o => S.ByObject.TryGetValue(o, out Entry x) ? x : GetEntry(GetAssetPath(o))).Where(IsDump).Distinct())
            {
                AssetDump.Write(e);
                Stamp(e.Path);
                if (e.Path.StartsWith("Assets/", StringComparison.OrdinalIgnoreCase))
                {
                    S.Imported.Add(e.Path);
                }
            }

            Flush();
        }

        private static bool IsDump(Entry e) => e != null && (e.Main is ScriptableObject || e.Main is GameObject && e.Scene?.IsAsset == true && e.Path.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase)
            || e.Main is Material || e.Path.StartsWith("ProjectSettings/", StringComparison.OrdinalIgnoreCase));

        internal static void Stamp(string path) => S.Stamps[path] = File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;

        /// <summary>Rewrites the dumps of assets held in memory.</summary>
        public static void ForceReserializeAssets(IEnumerable<string> assetPaths, ForceReserializeAssetsOptions options)
        {
            foreach (string p in assetPaths.Select(Normalize))
            {
                if (S.Entries.TryGetValue(p, out Entry e) && IsDump(e))
                {
                    AssetDump.Write(e);
                    Stamp(p);
                }
            }
        }

        /// <summary>Opening a prefab opens Prefab Mode for it (the current PrefabStage).</summary>
        public static bool OpenAsset(Object target)
        {
            string path = GetAssetPath(target);
            if (target is GameObject && path.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase))
            {
                PrefabStageUtility.Open(path);
            }

            return path.Length > 0;
        }

        // ---- importing

        /// <summary>
        /// Imports the files under Assets/ that are new or changed on disk, forgets the deleted ones, then runs
        /// OnPostprocessAllAssets.
        /// </summary>
        public static void Refresh()
        {
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (string file in ScanFiles("Assets"))
            {
                seen.Add(file);
                if (!S.Stamps.TryGetValue(file, out DateTime known) || known != File.GetLastWriteTimeUtc(file))
                {
                    S.Entries.TryGetValue(file, out Entry e);
                    Import(file, e);
                    S.Imported.Add(file);
                }
            }

            foreach (string gone in S.Stamps.Keys.Where(p => !seen.Contains(p)).ToList())
            {
                S.Stamps.Remove(gone);
                if (S.Entries.TryGetValue(gone, out Entry e))
                {
                    Unregister(e);
                }

                S.Deleted.Add(gone);
            }

            Flush();
        }

        /// <summary>Reads the file again (an asset held in memory as a dump stays as it is) and runs the import messages.</summary>
        public static void ImportAsset(string path, ImportAssetOptions options = ImportAssetOptions.Default)
        {
            path = Normalize(path);
            if (!Exists(path))
            {
                return;
            }

            S.Entries.TryGetValue(path, out Entry e);
            if (File.Exists(path) && !IsDump(e))
            {
                Import(path, e);
            }

            S.Imported.Add(path);
            Flush();
        }

        public static void StartAssetEditing() => S.Editing++;

        public static void StopAssetEditing()
        {
            S.Editing = Math.Max(0, S.Editing - 1);
            Flush();
        }

        /// <summary>Runs OnPostprocessAllAssets for the collected changes (one batch while asset editing is started).</summary>
        private static void Flush()
        {
            Session s = S;
            if (s.Editing > 0 || s.Imported.Count + s.Deleted.Count == 0)
            {
                return;
            }

            string[] imported = s.Imported.Distinct().ToArray(), deleted = s.Deleted.Distinct().ToArray();
            s.Imported.Clear();
            s.Deleted.Clear();
            Postprocessors.RunAll(imported, deleted, new string[0], new string[0]);
        }

        internal static AssetImporter Importer(string path, Func<AssetImporter> create)
        {
            if (!S.Importers.TryGetValue(path, out AssetImporter imp))
            {
                S.Importers[path] = imp = create();
            }

            return imp;
        }
    }
}
