// Stand-in for Unity's asset serialization: the readable text dump (JSON) of an asset's serialized fields that the
// stand-in writes to .asset/.prefab/.mat files and reads back in a later session. References to other assets are
// written as their GUID and path, references inside a prefab as local ids.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    internal static class AssetDump
    {
        internal static readonly JsonSerializerOptions Indented = new JsonSerializerOptions { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private sealed class Ctx
        {
            public Dictionary<Object, int> Ids = new Dictionary<Object, int>(ReferenceEqualityComparer.Instance);
            public Dictionary<int, Object> Objects = new Dictionary<int, Object>();
        }

        internal static void Write(AssetDatabase.Entry e)
        {
            string dir = Path.GetDirectoryName(e.Path);
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }

            File.WriteAllText(e.Path, Text(e));
        }

        internal static string Text(AssetDatabase.Entry e) => ToJson(e, new Ctx()).ToJsonString(Indented);

        /// <summary>The dump of a GameObject tree (used to compare a prefab instance with its asset).</summary>
        internal static JsonObject Tree(GameObject root)
        {
            var c = new Ctx();
            Number(root, c);
            return Go(root, c);
        }

        private static JsonObject ToJson(AssetDatabase.Entry e, Ctx c)
        {
            if (e.Main is GameObject root)
            {
                Number(root, c);
                return new JsonObject { ["type"] = "UnityEngine.GameObject", ["root"] = Go(root, c) };
            }

            JsonObject o = Obj(e.Main, c);
            var subs = new JsonArray(e.Subs.Where(s => !Object.IsNull(s)).Select(s => (JsonNode)Obj(s, c)).ToArray());
            if (subs.Count > 0)
            {
                o["subAssets"] = subs;
            }

            return o;
        }

        private static JsonObject Obj(Object o, Ctx c) => new JsonObject
        {
            ["type"] = o.GetType().FullName,
            ["assembly"] = o.GetType().Assembly.GetName().Name,
            ["name"] = o.name,
            ["fields"] = Fields(o, c),
        };

        private static void Number(GameObject go, Ctx c)
        {
            // Local ids are handed out as 1, 2, 3 and so on in walk order every time a tree is
            // written: the root first, then its components, then each child's subtree. Unity's
            // file ids stay fixed for an object, but an id here changes when an object is added
            // ahead of it.
            c.Ids[go] = c.Ids.Count + 1;
            foreach (Component comp in go.Alive)
            {
                c.Ids[comp] = c.Ids.Count + 1;
            }

            foreach (Transform child in go.transform)
            {
                Number(child.gameObject, c);
            }
        }

        private static JsonObject Go(GameObject go, Ctx c)
        {
            var j = new JsonObject
            {
                ["id"] = c.Ids[go],
                ["name"] = go.name,
                ["layer"] = go.layer,
                ["tag"] = go.tag,
                ["active"] = go.activeSelf,
            };
            if (go._prefabInstanceOf != null)
            {
                j["prefabInstance"] = go._prefabInstanceOf;
            }

            j["components"] = new JsonArray(go.Alive.Select(comp => (JsonNode)new JsonObject
            {
                ["id"] = c.Ids[comp],
                ["type"] = comp.GetType().FullName,
                ["assembly"] = comp.GetType().Assembly.GetName().Name,
                ["fields"] = Fields(comp, c),
            }).ToArray());
            j["children"] = new JsonArray(go.transform._children.Select(t => (JsonNode)Go(t.gameObject, c)).ToArray());
            return j;
        }

        private static JsonObject Fields(object o, Ctx c)
        {
            var j = new JsonObject();
            IEnumerable<FieldInfo> fields = SerializationRules.IsBuiltinStruct(o.GetType())
                ? o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public) : SerializationRules.Fields(o.GetType());
            foreach (FieldInfo f in fields)
            {
                j[f.Name] = Value(f.GetValue(o), c);
            }

            return j;
        }

        private static JsonNode Value(object v, Ctx c)
        {
            switch (v)
            {
                case null:
                    return null;
                case Object o:
                    return Ref(o, c);
                case string s:
                    return s;
                case bool b:
                    return b;
                case char ch:
                    return ch.ToString();
                // Enums are written by member name, whereas Unity stores an enum field as its
                // integer value. When reading, either a name or a number is accepted.
                case Enum en:
                    return en.ToString();
                case float f:
                    return float.IsFinite(f) ? JsonValue.Create(f) : f.ToString(CultureInfo.InvariantCulture);
                case double d:
                    return double.IsFinite(d) ? JsonValue.Create(d) : d.ToString(CultureInfo.InvariantCulture);
                case IList l:
                    return new JsonArray(l.Cast<object>().Select(x => Value(x, c)).ToArray());
            }

            return v.GetType().IsPrimitive ? JsonValue.Create(Convert.ToDecimal(v)) : Fields(v, c);
        }

        private static JsonNode Ref(Object o, Ctx c)
        {
            if (Object.IsNull(o))
            {
                return null;
            }

            if (c.Ids.TryGetValue(o, out int id))
            {
                return new JsonObject { ["$local"] = id };
            }

            string path = AssetDatabase.GetAssetPath(o);
            if (path.Length == 0)
            {
                return null;
            }

            var j = new JsonObject { ["$guid"] = AssetDatabase.GuidFor(path), ["$path"] = path };
            GameObject go = o as GameObject ?? (o as Component)?.gameObject;
            if (go != null && AssetDatabase.LoadMainAssetAtPath(path) is GameObject root)
            {
                // A reference into another prefab finds its object by the names on the path from
                // that prefab's root. Unity uses a file id that does not depend on names, so
                // renaming an object on the path breaks such a reference here but not in Unity.
                j["$object"] = RelativePath(root.transform, go.transform);
                if (o is Component comp)
                {
                    // A component inside another prefab is found by its position in the object's
                    // component list, not by a file id as in Unity. Reordering or removing
                    // components ahead of it therefore changes which component the reference reads
                    // back as, and a position past the end reads as null.
                    j["$component"] = go._components.IndexOf(comp);
                }
            }
            else if (!AssetDatabase.IsMainAsset(o))
            {
                j["$sub"] = o.name;
                j["$type"] = o.GetType().Name;
            }

            return j;
        }

        private static string RelativePath(Transform root, Transform t)
        {
            var names = new List<string>();
            for (; t != null && t != root; t = t.parent)
            {
                names.Insert(0, t.name);
            }

            return string.Join("/", names);
        }

        // ---- reading

        internal static AssetDatabase.Entry Read(string path, AssetDatabase.Entry existing)
        {
            JsonObject j = null;
            try
            {
                j = JsonNode.Parse(File.ReadAllText(path)) as JsonObject;
            }
            catch (JsonException)
            {
            }

            string name = Path.GetFileNameWithoutExtension(path);
            if (j == null)
            {
                // Not a stand-in dump (for example a file from a real project): a plain object of the file's kind.
                Object plain = existing?.Main ?? (path.EndsWith(".mat", StringComparison.OrdinalIgnoreCase) ? new Material() : path.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase) ? NewPrefabRoot(path, name) : new DefaultAsset());
                plain.name = name;
                return existing ?? Register(path, plain);
            }

            var c = new Ctx();
            if (j["root"] is JsonObject rootJson)
            {
                var scene = existing?.Scene ?? new SceneData(path) { IsAsset = true };
                GameObject root = ReadTree(rootJson, c, scene);
                if (existing?.Main is GameObject oldRoot)
                {
                    ObjectCloner.CloneTree(root, oldRoot, out _);
                    root.OnDestroyObject();
                    return existing;
                }

                AssetDatabase.Entry pe = AssetDatabase.Register(path, root);
                pe.Scene = scene;
                return pe;
            }

            Type type = FindType(j);
            if (type == null)
            {
                Debug.LogError($"The referenced script ({(string)j["type"]}) of asset '{path}' is missing.");
                return existing ?? Register(path, new DefaultAsset { name = name });
            }

            Object main = existing?.Main != null && existing.Main.GetType() == type ? existing.Main : New(type);
            main.name = name;
            AssetDatabase.Entry e = existing?.Main == main ? existing : Register(path, main);
            var subs = (j["subAssets"] as JsonArray)?.OfType<JsonObject>().Select(s => (s, type: FindType(s))).Where(x => x.type != null).Select(x => (x.s, o: New(x.type))).ToList();
            foreach ((JsonObject s, Object o) in subs ?? new List<(JsonObject, Object)>())
            {
                o.name = (string)s["name"];
                if (!e.Subs.Contains(o))
                {
                    AssetDatabase.AddSub(e, o);
                }
            }

            ReadFields(main, j["fields"] as JsonObject, c);
            subs?.ForEach(x => ReadFields(x.o, x.s["fields"] as JsonObject, c));
            return e;
        }

        private static GameObject NewPrefabRoot(string path, string name)
        {
            var go = new GameObject(name);
            ModelReader.MoveToScene(go, new SceneData(path) { IsAsset = true });
            return go;
        }

        private static AssetDatabase.Entry Register(string path, Object o)
        {
            AssetDatabase.Entry e = AssetDatabase.Register(path, o);
            if (o is GameObject go)
            {
                e.Scene = go._scene;
            }

            return e;
        }

        private static Object New(Type t) => typeof(ScriptableObject).IsAssignableFrom(t) ? ScriptableObject.Construct(t) : (Object)Activator.CreateInstance(t, true);

        private static Type FindType(JsonObject j)
        {
            string name = (string)j["type"], asm = (string)j["assembly"];
            return (asm != null ? Type.GetType($"{name}, {asm}") : null) ?? ScriptableObject.FindType(name, typeof(Object));
        }

        /// <summary>Builds a tree from its dump: objects first, then fields (so references inside the tree resolve).</summary>
        private static GameObject ReadTree(JsonObject rootJson, Ctx c, SceneData scene)
        {
            var pending = new List<(Object, JsonObject)>();
            GameObject root = Shape(rootJson, null, c, pending);
            if (scene != null)
            {
                ModelReader.MoveToScene(root, scene);
            }

            foreach ((Object o, JsonObject fields) in pending)
            {
                ReadFields(o, fields, c);
            }

            return root;
        }

        private static GameObject Shape(JsonObject j, Transform parent, Ctx c, List<(Object, JsonObject)> pending)
        {
            var go = new GameObject((string)j["name"]) { layer = (int?)j["layer"] ?? 0, tag = (string)j["tag"] ?? "Untagged" };
            go.SetActive((bool?)j["active"] ?? true);
            go._prefabInstanceOf = (string)j["prefabInstance"];
            c.Objects[(int?)j["id"] ?? -1] = go;
            if (parent != null)
            {
                go.transform.SetParentInternal(parent);
            }

            foreach (JsonObject cj in (j["components"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
            {
                Type t = FindType(cj);
                if (t == null)
                {
                    // A component whose type can't be found is dropped from the rebuilt object,
                    // and its field data is lost if the tree is written again. Unity instead keeps
                    // a placeholder for a component with a missing script and keeps its serialized
                    // data.
                    Debug.LogWarning($"The referenced script ({(string)cj["type"]}) on '{go.name}' is missing.");
                    continue;
                }

                Component comp = t == typeof(Transform) ? go.transform : ObjectCloner.AddRaw(go, t);
                c.Objects[(int?)cj["id"] ?? -1] = comp;
                pending.Add((comp, cj["fields"] as JsonObject));
            }

            foreach (JsonObject child in (j["children"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
            {
                Shape(child, go.transform, c, pending);
            }

            return go;
        }

        private static void ReadFields(object target, JsonObject j, Ctx c)
        {
            if (j == null)
            {
                return;
            }

            IEnumerable<FieldInfo> fields = SerializationRules.IsBuiltinStruct(target.GetType())
                ? target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public) : SerializationRules.Fields(target.GetType());
            foreach (FieldInfo f in fields)
            {
                if (j.TryGetPropertyValue(f.Name, out JsonNode n))
                {
                    try
                    {
                        f.SetValue(target, ReadValue(n, f.FieldType, c));
                    }
                    catch (Exception e) when (e is FormatException || e is InvalidOperationException || e is ArgumentException || e is OverflowException)
                    {
                        Debug.LogWarning($"Could not read field {f.Name} of {target.GetType().Name}: {e.Message}");
                    }
                }
                else if (f.GetValue(target) == null)
                {
                    // As in Unity, a serialized string or list missing from the file is empty, not null.
                    f.SetValue(target, ReadValue(null, f.FieldType, c));
                }
            }
        }

        private static object ReadValue(JsonNode n, Type t, Ctx c)
        {
            if (n == null)
            {
                return t == typeof(string) ? string.Empty : t.IsValueType ? Activator.CreateInstance(t) : SerializationRules.ElementType(t) != null ? SerializationRules.NewInstance(t) : null;
            }

            if (typeof(Object).IsAssignableFrom(t))
            {
                Object o = Resolve(n as JsonObject, t, c);
                return o != null && t.IsInstanceOfType(o) ? o : null;
            }

            if (t == typeof(string))
            {
                return (string)n;
            }

            if (t == typeof(bool))
            {
                return (bool)n;
            }

            if (t == typeof(char))
            {
                return ((string)n + "\0")[0];
            }

            if (t.IsEnum)
            {
                return n.GetValueKind() == JsonValueKind.String ? Enum.Parse(t, (string)n) : Enum.ToObject(t, (long)n);
            }

            if (t.IsPrimitive)
            {
                return n.GetValueKind() == JsonValueKind.String ? Convert.ChangeType(double.Parse((string)n, CultureInfo.InvariantCulture), t) : Convert.ChangeType((decimal)n, t);
            }

            if (SerializationRules.ElementType(t) is Type e)
            {
                List<object> items = (n as JsonArray ?? new JsonArray()).Select(x => ReadValue(x, e, c)).ToList();
                if (t.IsArray)
                {
                    Array a = Array.CreateInstance(e, items.Count);
                    for (int i = 0; i < items.Count; i++)
                    {
                        a.SetValue(items[i], i);
                    }

                    return a;
                }

                var l = (IList)Activator.CreateInstance(t);
                items.ForEach(x => l.Add(x));
                return l;
            }

            object v = SerializationRules.NewInstance(t);
            ReadFields(v, n as JsonObject, c);
            return v;
        }

        private static Object Resolve(JsonObject j, Type t, Ctx c)
        {
            if (j == null)
            {
                return null;
            }

            if (j["$local"] != null)
            {
                return c.Objects.TryGetValue((int)j["$local"], out Object local) ? local : null;
            }

            string path = AssetDatabase.GUIDToAssetPath((string)j["$guid"]);
            path = path.Length > 0 ? path : (string)j["$path"] ?? string.Empty;
            AssetDatabase.Entry e = AssetDatabase.GetEntry(path);
            if (e == null)
            {
                return null;
            }

            if (j["$object"] != null && e.Main is GameObject root)
            {
                string rel = (string)j["$object"];
                Transform tr = rel.Length == 0 ? root.transform : root.transform.Find(rel);
                int ci = (int?)j["$component"] ?? -1;
                return tr == null ? null : ci < 0 ? (Object)tr.gameObject : ci < tr.gameObject._components.Count ? tr.gameObject._components[ci] : null;
            }

            if (j["$sub"] != null)
            {
                return e.Subs.FirstOrDefault(s => s.name == (string)j["$sub"] && t.IsInstanceOfType(s)) ?? e.Subs.FirstOrDefault(t.IsInstanceOfType);
            }

            return t.IsInstanceOfType(e.Main) ? e.Main : e.Subs.FirstOrDefault(t.IsInstanceOfType);
        }
    }
}
