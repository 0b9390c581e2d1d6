// Stand-in for the Unity editor API (AssetImporter, TextureImporter, ModelImporter, AssetPostprocessor and the import
// pipeline): importer settings per asset path for the session (userData also kept in the asset's .meta file), the
// postprocessor messages found by reflection, and the stand-in's model format (Wavefront .obj: `o` starts an object,
// `usemtl` a submesh; v/vt/f, up to 3 uv components kept in uv channel 0).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityEditor
{
    /// <summary>
    /// Only two of Unity's texture types are defined, so values such as Sprite are missing here.
    /// </summary>
    public enum TextureImporterType
    {
        Default = 0,
        NormalMap = 1,
    }

    public enum TextureImporterShape
    {
        Texture2D = 1,
    }

    public enum TextureImporterAlphaSource
    {
        None = 0,
        FromInput = 1,
    }

    public enum TextureImporterCompression
    {
        Compressed = 1,
        CompressedHQ = 2,
    }

    public enum TextureImporterNormalFilter
    {
        Standard = 0,
    }

    public class AssetImporter : UnityEngine.Object
    {
        private string _userData;

        public string assetPath { get; internal set; }

        /// <summary>Written to the asset's .meta file at once, so a later session sees it.</summary>
        public string userData
        {
            get => _userData ?? string.Empty;
            set
            {
                _userData = value;
                // Writes the .meta file, as JSON holding only the guid and userData, as soon as
                // the value is set. Unity keeps .meta files in YAML and writes the importer's
                // userData there only when the import settings are saved, for example by
                // SaveAndReimport.
                var meta = new Dictionary<string, string> { ["guid"] = AssetDatabase.GuidFor(this.assetPath), ["userData"] = value ?? string.Empty };
                File.WriteAllText(this.assetPath + ".meta", JsonSerializer.Serialize(meta, AssetDump.Indented));
            }
        }

        public void SaveAndReimport() => AssetDatabase.ImportAsset(this.assetPath, ImportAssetOptions.ForceUpdate);

        /// <summary>The importer of an existing asset (TextureImporter, ModelImporter, else AssetImporter); null otherwise.</summary>
        public static AssetImporter GetAtPath(string path)
        {
            path = AssetDatabase.Normalize(path);
            if (AssetDatabase.AssetPathToGUID(path).Length == 0)
            {
                return null;
            }

            return AssetDatabase.Importer(path, () =>
            {
                string ext = Path.GetExtension(path).ToLowerInvariant();
                // Only textures and models get their own importer class here. Unity also has other
                // importer types, such as AudioImporter, where this stub gives a plain
                // AssetImporter.
                AssetImporter imp = IsTexture(ext) ? new TextureImporter() : IsModel(ext) ? new ModelImporter() : new AssetImporter();
                imp.assetPath = path;
                imp._userData = ReadMeta(path)?.UserData;
                return imp;
            });
        }

        /// <summary>
        /// This list is shorter than Unity's, which also imports formats such as .exr, .hdr and
        /// .gif as textures. Those formats get a plain AssetImporter here.
        /// </summary>
        internal static bool IsTexture(string ext) => new[] { ".png", ".jpg", ".jpeg", ".bmp", ".tga", ".psd", ".tif", ".tiff" }.Contains(ext);

        internal static bool IsModel(string ext) => new[] { ".obj", ".fbx", ".dae", ".blend", ".3ds" }.Contains(ext);

        internal static bool IsText(string ext) => new[] { ".txt", ".xml", ".json", ".cs", ".csv", ".html", ".htm", ".yaml", ".yml", ".bytes", ".md" }.Contains(ext);

        /// <summary>The GUID and userData of the stand-in's .meta file (JSON).</summary>
        internal static (string Guid, string UserData)? ReadMeta(string path)
        {
            string file = path + ".meta";
            if (!File.Exists(file))
            {
                return null;
            }

            var d = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file));
            return (d.GetValueOrDefault("guid"), d.GetValueOrDefault("userData"));
        }
    }

    /// <summary>Texture import settings: a plain settings bag per asset path for the session.</summary>
    public class TextureImporter : AssetImporter
    {
        public int maxTextureSize { get; set; } = 2048;
        public TextureImporterType textureType { get; set; }
        public TextureImporterShape textureShape { get; set; } = TextureImporterShape.Texture2D;
        public bool sRGBTexture { get; set; } = true;
        public TextureImporterAlphaSource alphaSource { get; set; } = TextureImporterAlphaSource.FromInput;
        public bool alphaIsTransparency { get; set; }
        public bool isReadable { get; set; }
        public bool mipmapEnabled { get; set; } = true;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public TextureImporterCompression textureCompression { get; set; } = TextureImporterCompression.Compressed;
        public bool convertToNormalmap { get; set; }
        public TextureImporterNormalFilter normalmapFilter { get; set; }
        public float heightmapScale { get; set; } = 0.25f;

        /// <summary>
        /// The body is empty. Unity removes the override settings for the named platform, but this
        /// stub keeps no per-platform settings at all.
        /// </summary>
        public void ClearPlatformTextureSettings(string platform)
        {
        }
    }

    public class ModelImporter : AssetImporter
    {
    }

    public class AssetPostprocessor
    {
        public string assetPath { get; internal set; }

        public AssetImporter assetImporter { get; internal set; }
    }

    /// <summary>Finds the AssetPostprocessor subclasses of the loaded assemblies and sends them Unity's import messages.</summary>
    internal static class Postprocessors
    {
        private static Type[] _types;
        private static int _assemblyCount;

        private static Type[] Types()
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (_types == null || assemblies.Length != _assemblyCount)
            {
                _assemblyCount = assemblies.Length;
                // Types are sorted by full name only. Unity orders postprocessors by
                // GetPostprocessOrder, which this stub's AssetPostprocessor does not declare.
                _types = assemblies.SelectMany(ScriptableObject.SafeTypes)
                    .Where(t => typeof(AssetPostprocessor).IsAssignableFrom(t) && t != typeof(AssetPostprocessor) && !t.IsAbstract && !t.ContainsGenericParameters)
                    .OrderBy(t => t.FullName, StringComparer.Ordinal).ToArray();
            }

            return _types;
        }

        /// <summary>
        /// An instance message (OnPreprocessTexture, OnPostprocessModel, ...) for one asset: a new instance of each type
        /// that has it (declared on it or inherited, any access), with assetPath and assetImporter set.
        /// </summary>
        internal static void RunHook(string path, AssetImporter importer, string message, params object[] args)
        {
            foreach (Type t in Types())
            {
                MethodInfo m = UnityEngine.Object.FindMessage(t, message, args.Length);
                if (m != null)
                {
                    var p = (AssetPostprocessor)Activator.CreateInstance(t, true);
                    p.assetPath = path;
                    p.assetImporter = importer;
                    UnityEngine.Object.InvokeMessage(m, p, args);
                }
            }
        }

        /// <summary>Each type's own static OnPostprocessAllAssets (declared on that type only, not inherited).</summary>
        internal static void RunAll(string[] imported, string[] deleted, string[] moved, string[] movedFrom)
        {
            foreach (Type t in Types())
            {
                MethodInfo m = t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(mi => mi.Name == "OnPostprocessAllAssets" && mi.GetParameters().Length == 4);
                if (m != null)
                {
                    UnityEngine.Object.InvokeMessage(m, null, new object[] { imported, deleted, moved, movedFrom });
                }
            }
        }
    }

    /// <summary>
    /// Imports a model: a GameObject named after the file holding the objects (one object: on the root itself) with
    /// MeshFilter and MeshRenderer; the meshes are the asset's sub-assets. Formats other than .obj import empty.
    /// </summary>
    internal static class ModelReader
    {
        internal static AssetDatabase.Entry Import(string path, AssetDatabase.Entry existing, AssetImporter importer)
        {
            Postprocessors.RunHook(path, importer, "OnPreprocessModel");
            var meshes = new List<Mesh>();
            GameObject root = Build(path, Path.GetFileNameWithoutExtension(path), meshes);
            SceneData scene = existing?.Scene ?? new SceneData(path) { IsAsset = true };
            MoveToScene(root, scene);
            Postprocessors.RunHook(path, importer, "OnPostprocessModel", root);
            if (existing?.Main is GameObject oldRoot)
            {
                // A reimport keeps the identity of the model and of its meshes (matched by name).
                var oldMeshes = existing.Subs.OfType<Mesh>().ToList();
                for (int i = 0; i < meshes.Count; i++)
                {
                    Mesh m = meshes[i], old = oldMeshes.FirstOrDefault(o => o.name == m.name);
                    if (old != null)
                    {
                        old.CopyFrom(m);
                        oldMeshes.Remove(old);
                        meshes[i] = old;
                        root.GetComponentsInChildren<MeshFilter>(true).Where(f => f.sharedMesh == m).ToList().ForEach(f => f.sharedMesh = old);
                    }
                }

                ObjectCloner.CloneTree(root, oldRoot, out _);
                root.OnDestroyObject();
                root = oldRoot;
            }

            AssetDatabase.Entry e = AssetDatabase.Register(path, root);
            e.Scene = scene;
            meshes.ForEach(m => AssetDatabase.AddSub(e, m));
            return e;
        }

        internal static void MoveToScene(GameObject root, SceneData scene)
        {
            root._scene?.Remove(root);
            root._scene = scene;
            scene.Add(root);
        }

        private static GameObject Build(string path, string name, List<Mesh> meshes)
        {
            var root = new GameObject(name);
            if (!path.EndsWith(".obj", StringComparison.OrdinalIgnoreCase))
            {
                return root;
            }

            var v = new List<Vector3>();
            var vt = new List<Vector4>();
            var parts = new List<(string Name, List<(string Material, List<int[]> Faces)> Subs)>();
            string[] lines = File.ReadAllLines(path);
            bool hasO = lines.Any(l => l.TrimStart().StartsWith("o "));
            int sub = -1;
            foreach (string raw in lines)
            {
                string[] t = raw.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                float F(int i) => i < t.Length ? float.Parse(t[i], CultureInfo.InvariantCulture) : 0;
                string key = t.Length == 0 ? string.Empty : t[0] == "g" && !hasO ? "o" : t[0];
                if (key == "v")
                {
                    v.Add(new Vector3(F(1), F(2), F(3)));
                }
                else if (key == "vt")
                {
                    vt.Add(new Vector4(F(1), F(2), F(3), 0));
                }
                else if (key == "o" || ((key == "usemtl" || key == "f") && parts.Count == 0))
                {
                    parts.Add((key == "o" && t.Length > 1 ? string.Join(" ", t.Skip(1)) : name, new List<(string, List<int[]>)>()));
                    sub = -1;
                }

                if (key == "usemtl" || (key == "f" && sub < 0))
                {
                    string mat = key == "usemtl" && t.Length > 1 ? t[1] : string.Empty;
                    var subs = parts[parts.Count - 1].Subs;
                    sub = subs.FindIndex(s => s.Material == mat);
                    if (sub < 0)
                    {
                        subs.Add((mat, new List<int[]>()));
                        sub = subs.Count - 1;
                    }
                }

                if (key == "f")
                {
                    parts[parts.Count - 1].Subs[sub].Faces.Add(t.Skip(1).Select(c => c.Split('/')).Select(c => new[] { Index(c, 0, v.Count), Index(c, 1, vt.Count) }).SelectMany(x => x).ToArray());
                }
            }

            parts.ForEach(p => p.Subs.RemoveAll(s => s.Faces.Count == 0));
            parts.RemoveAll(p => p.Subs.Count == 0);
            foreach (var p in parts)
            {
                GameObject go = parts.Count == 1 ? root : new GameObject(p.Name);
                go.transform.SetParentInternal(go == root ? null : root.transform);
                Mesh mesh = ToMesh(p.Name, p.Subs.Select(s => s.Faces).ToList(), v, vt);
                meshes.Add(mesh);
                go.AddComponent<MeshFilter>().sharedMesh = mesh;
                go.AddComponent<MeshRenderer>().sharedMaterials = new Material[mesh.subMeshCount];
            }

            return root;
        }

        private static int Index(string[] c, int i, int count) =>
            i < c.Length && c[i].Length > 0 ? int.Parse(c[i], CultureInfo.InvariantCulture) is int k && k < 0 ? count + k : k - 1 : -1;

        /// <summary>One vertex per distinct (position, uv) corner; polygons are fanned into triangles.</summary>
        private static Mesh ToMesh(string name, List<List<int[]>> submeshes, List<Vector3> v, List<Vector4> vt)
        {
            var map = new Dictionary<(int, int), int>();
            var pos = new List<Vector3>();
            var uv = new List<Vector4>();
            var tris = new List<int[]>();
            foreach (List<int[]> faces in submeshes)
            {
                var list = new List<int>();
                foreach (int[] face in faces)
                {
                    int[] idx = Enumerable.Range(0, face.Length / 2).Select(i =>
                    {
                        var key = (face[i * 2], face[i * 2 + 1]);
                        if (!map.TryGetValue(key, out int n))
                        {
                            map[key] = n = pos.Count;
                            pos.Add(v[key.Item1]);
                            uv.Add(key.Item2 >= 0 ? vt[key.Item2] : default);
                        }

                        return n;
                    }).ToArray();
                    for (int i = 1; i + 1 < idx.Length; i++)
                    {
                        list.AddRange(new[] { idx[0], idx[i], idx[i + 1] });
                    }
                }

                tris.Add(list.ToArray());
            }

            var mesh = new Mesh { name = name, vertices = pos.ToArray(), subMeshCount = tris.Count };
            if (vt.Count > 0)
            {
                mesh.SetUVs(0, uv);
            }

            for (int i = 0; i < tris.Count; i++)
            {
                mesh.SetTriangles(tris[i], i);
            }

            return mesh;
        }
    }
}
