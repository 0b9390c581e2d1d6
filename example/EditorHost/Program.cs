// The example editor host: does the Unity editor's part for the mod tools' editor code (loads it, runs its menu items,
// windows, inspectors and importers) in a Unity project folder, printing the stand-in's GUI lines and logs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace EditorHost
{
    /// <summary>
    /// Runs the steps given on the command line against the loaded editor code. Only one window, or
    /// one set of inspectors, is the current target at a time, held in _window or _editors. Input
    /// steps are only queued; the queue is delivered by redrawing that target when the next other
    /// step runs or the run ends. Exit codes: 0 when every step passes, 1 on a failure, 2 on bad
    /// arguments.
    /// </summary>
    public static class Program
    {
        private const string Usage = @"usage: dotnet run --project example/EditorHost -- STEP...   (run in a Unity project folder)
Steps: load, menu, select, window, inspect, click, type, pick, answer, import, show; see the README (Running the editor tools).";

        /// <summary>
        /// Besides listing the valid steps, these names end the path list of an import, so "import
        /// a.png b.png click Save" gives import two paths and click one value.
        /// </summary>
        private static readonly string[] Steps = { "load", "menu", "select", "window", "inspect", "click", "type", "pick", "answer", "import", "show" };
        /// <summary>
        /// Draw prefers this over _editors, and Release clears both, so a new target always
        /// replaces the old one.
        /// </summary>
        private static EditorWindow _window;
        private static List<Editor> _editors;

        /// <summary>
        /// A failure the host expects; it prints as "error: step: message" with no stack trace,
        /// while any other exception prints in full.
        /// </summary>
        private sealed class StepFailed : Exception
        {
            public StepFailed(string message) : base(message) { }
        }

        public static int Main(string[] args)
        {
            // Load takes no value, import takes values up to the next step name, and every other
            // step takes exactly the next argument, even one that is itself a step name.
            var steps = new List<(string step, List<string> values)>();
            for (int i = 0; i < (args?.Length ?? 0);)
            {
                string step = args[i++];
                var values = new List<string>();
                while (step != "load" && i < args.Length && (values.Count == 0 || (step == "import" && !Steps.Contains(args[i]))))
                {
                    values.Add(args[i++]);
                }

                // An eq of 0 or less rejects a type or pick value with no '=' (-1) or an empty key
                // (0); "Name=Foo" gives 4. Any bad step clears the list, so the usage is printed
                // and 2 returned.
                int eq = values.FirstOrDefault()?.IndexOf('=') ?? -1;
                if (!Steps.Contains(step) || (step != "load" && values.Count == 0) || ((step == "type" || step == "pick") && eq <= 0))
                {
                    Console.WriteLine($"error: bad step '{step} {string.Join(" ", values)}'");
                    steps.Clear();
                    break;
                }
                steps.Add((step, values));
            }
            if (steps.Count == 0)
            {
                Console.WriteLine(Usage);
                return 2;
            }
            // Input state and the current target are reset before the DLLs beside the host are
            // loaded, ahead of any step.
            EditorHostInput.BeginSession();
            _window = null;
            _editors = null;
            LoadAssemblies(Directory.GetFiles(AppContext.BaseDirectory, "*.dll"));
            string current = null;
            try
            {
                foreach (var (step, values) in steps)
                {
                    current = step;
                    // Input steps are only queued: they are not echoed and do not tick the editor.
                    if (Queue(step, values.FirstOrDefault()))
                    {
                        continue;
                    }

                    // Queued input is handed to the target drawn so far before this step runs, so
                    // it cannot reach a window or inspector this step opens.
                    Flush(ref current);
                    Console.WriteLine("> " + step + (values.Count > 0 ? " " + string.Join(" ", values) : ""));
                    Run(step, values.FirstOrDefault(), values);
                    Tick();
                }
                // Flush renames the step "input" while it draws and only restores the name
                // afterwards, so an error during that draw reports "input", not this label.
                current = "end of run";
                Flush(ref current);
                // Closing the editor saves the project: changed assets are written (and imported) as Unity does on quit.
                AssetDatabase.SaveAssets();
                Tick();
                // Input still queued here found no drawn window or inspector, for example a click
                // with nothing open.
                if (EditorHostInput.HasPendingInput)
                {
                    throw new StepFailed("no window or inspector was drawn to take the queued input");
                }

                var answers = EditorHostInput.TakeUnusedAnswers();
                if (answers.Length > 0)
                {
                    throw new StepFailed("no dialog took the answer(s): " + string.Join(", ", answers));
                }

                return 0;
            }
            catch (Exception e)
            {
                // Reflection calls (menu items, class constructors) wrap what the editor code
                // threw; unwrapping prints the exception it actually raised.
                while (e is TargetInvocationException || e is TypeInitializationException)
                {
                    e = e.InnerException;
                }

                Console.WriteLine(e is StepFailed ? $"error: {current}: {e.Message}" : $"error: {current}: exception out of editor code: {e}");
                return 1;
            }
        }

        /// <summary>
        /// Returns true for the four input steps. Only the first '=' splits, so "Name=a=b" types
        /// "a=b" into "Name"; Main has already checked that an '=' follows a non-empty key.
        /// </summary>
        private static bool Queue(string step, string value)
        {
            int eq = value?.IndexOf('=') ?? -1;
            switch (step)
            {
                case "click": EditorHostInput.QueueClick(value); return true;
                case "type": EditorHostInput.QueueText(value.Substring(0, eq), value.Substring(eq + 1)); return true;
                case "pick": EditorHostInput.QueuePick(value.Substring(0, eq), value.Substring(eq + 1)); return true;
                case "answer": EditorHostInput.QueueAnswer(value); return true;
                default: return false;
            }
        }

        private static void Run(string step, string value, List<string> values)
        {
            switch (step)
            {
                // The project's compiled scripts are loaded first, so their [InitializeOnLoad]
                // types are found too. RunClassConstructor runs each static constructor at most
                // once.
                case "load":
                    if (Directory.Exists("Library/ScriptAssemblies"))
                    {
                        LoadAssemblies(Directory.GetFiles("Library/ScriptAssemblies", "*.dll"));
                    }

                    foreach (var type in EditorTypes().Where(t => t.IsDefined(typeof(InitializeOnLoadAttribute), false)))
                    {
                        RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                    }

                    break;
                case "menu":
                    // The first static method with a matching non-validate MenuItem is used. A
                    // MenuCommand parameter gets a command with no context, and any other
                    // parameter gets null.
                    var method = EditorTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                        .FirstOrDefault(m => m.GetCustomAttributes<MenuItem>().Any(a => a.menuItem == value && !a.validate))
                        ?? throw new StepFailed("unknown menu path \"" + value + "\"");
                    var open = EditorHostInput.OpenWindows();
                    method.Invoke(null, method.GetParameters().Select(p => p.ParameterType == typeof(MenuCommand) ? new MenuCommand(null) : null).ToArray());
                    // A window the menu item opened is drawn, and takes the input that follows.
                    var opened = EditorHostInput.OpenWindows().Except(open).LastOrDefault();
                    // When the menu item opens no window, the previous target stays current.
                    if (opened != null)
                    {
                        Release();
                        _window = opened;
                        Draw();
                    }
                    break;
                // Only changes the selection; nothing is drawn.
                case "select":
                    Selection.activeObject = Resolve(value);
                    break;
                case "window":
                    // Matches the simple or the full type name and takes the first non-abstract
                    // window type found.
                    var windowType = EditorTypes().FirstOrDefault(t => typeof(EditorWindow).IsAssignableFrom(t) && !t.IsAbstract && (t.Name == value || t.FullName == value))
                        ?? throw new StepFailed("unknown window type " + value);
                    Release();
                    _window = EditorWindow.GetWindow(windowType);
                    Draw();
                    break;
                case "inspect":
                    var target = Resolve(value);
                    Selection.activeObject = target;
                    Release();
                    _editors = EditorHostInput.CreateEditors(target);
                    Draw();
                    break;
                case "import":
                    // The imports run as one batch. The finally ends the batch even when a missing
                    // path stops the step; any earlier paths in the list are imported by then.
                    AssetDatabase.StartAssetEditing();
                    try
                    {
                        foreach (string path in values)
                        {
                            if (!File.Exists(path) && !Directory.Exists(path))
                            {
                                throw new StepFailed("no such asset " + path);
                            }

                            AssetDatabase.ImportAsset(path, ImportAssetOptions.ForceUpdate);
                        }
                    }
                    finally
                    {
                        AssetDatabase.StopAssetEditing();
                    }
                    break;
                case "show":
                    Show(Resolve(value), value, 0);
                    // For a plain asset path, the meshes among the asset's sub-assets are listed
                    // under it as well.
                    if (!value.Contains('#'))
                    {
                        foreach (var mesh in AssetDatabase.LoadAllAssetsAtPath(value).OfType<Mesh>())
                        {
                            Show(mesh, null, 1);
                        }
                    }

                    break;
            }
        }

        /// <summary>Draws the current window or inspectors (acting passes for queued input, then the printed pass).</summary>
        private static void Draw()
        {
            // The draw returns the queued inputs that no control took; any leftover fails the
            // step.
            string[] left = _window != null ? EditorHostInput.DrawWindow(_window) : EditorHostInput.DrawInspectors(_editors);
            if (left.Length > 0)
            {
                throw new StepFailed("no control took " + string.Join(", ", left));
            }
        }

        /// <summary>Queued clicks/texts/picks go to the window or inspector drawn last.</summary>
        private static void Flush(ref string step)
        {
            string next = step;
            step = "input";
            // With nothing drawn yet, the input stays queued and fails at the end of the run.
            if (EditorHostInput.HasPendingInput && (_window != null || _editors != null))
            {
                Draw();
            }

            step = next;
        }

        private static void Release()
        {
            if (_editors != null)
            {
                EditorHostInput.ReleaseEditors(_editors);
            }

            _editors = null;
            _window = null;
        }

        /// <summary>Ticks the editor until idle: no package request or delayCall pending and no update handler left (at most 200 ticks).</summary>
        private static void Tick()
        {
            // Stops once nothing is pending and no update handler is registered. The 200-tick cap
            // keeps a handler that never unregisters from hanging the run.
            for (int i = 0; i < 200 && (EditorHostInput.Tick() || EditorApplication.update != null); i++) { }
        }

        private static void LoadAssemblies(IEnumerable<string> files)
        {
            // Skips a file whose name matches an assembly already loaded. The set is built once
            // per call and not updated as files load.
            var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            foreach (string file in files)
            {
                string name = Path.GetFileNameWithoutExtension(file);
                if (loaded.Contains(name) || IsSystem(name))
                {
                    continue;
                }

                // A DLL that is not a .NET assembly throws BadImageFormatException and is passed
                // over.
                try { Assembly.LoadFrom(Path.GetFullPath(file)); }
                catch (BadImageFormatException) { }
            }
        }

        /// <summary>
        /// A prefix test, so any name starting with "System", "Microsoft", "netstandard" or
        /// "mscorlib" counts as a system name.
        /// </summary>
        private static bool IsSystem(string name) => new[] { "System", "Microsoft", "netstandard", "mscorlib" }
            .Any(p => name.StartsWith(p, StringComparison.Ordinal));

        /// <summary>Types of the loaded non-system assemblies (the editor code, the stand-ins and the project's scripts).</summary>
        private static IEnumerable<Type> EditorTypes() => AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => !a.IsDynamic && !IsSystem(a.GetName().Name))
            .SelectMany(a =>
            {
                // From an assembly with unresolved references, the types that did load are still
                // used.
                try { return a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
            });

        /// <summary>The asset at path, or the child GameObject named by "#a/b" under it.</summary>
        private static Object Resolve(string value)
        {
            string[] parts = value.Split('#');
            // A prefab open in Prefab Mode (AssetDatabase.OpenAsset) is edited in its stage: its path names the stage's contents.
            var stage = UnityEditor.Experimental.SceneManagement.PrefabStageUtility.GetCurrentPrefabStage();
            // With no prefab stage open, the null assetPath never equals the path, so the asset is
            // loaded from the database.
            var obj = (stage?.assetPath == parts[0] ? stage.prefabContentsRoot : null) ?? AssetDatabase.LoadAssetAtPath<Object>(parts[0]) ?? throw new StepFailed("no asset at " + parts[0]);
            if (parts.Length == 1)
            {
                return obj;
            }

            var transform = (obj as GameObject)?.transform ?? throw new StepFailed(parts[0] + " is not a GameObject");
            // Each segment matches a direct child by name, taking the first match.
            // "Assets/P.prefab#Body/Arm" finds Body under the root, then Arm under Body.
            foreach (string name in parts[1].Split('/'))
            {
                transform = transform.Cast<Transform>().FirstOrDefault(c => c.name == name) ?? throw new StepFailed("no child " + parts[1] + " in " + parts[0]);
            }

            return transform.gameObject;
        }

        private static void Line(int depth, string text) => Console.WriteLine(new string(' ', 2 * depth) + text);

        /// <summary>Prints an object: "Type name", its serialized fields, and for a GameObject its components and children.</summary>
        private static void Show(Object obj, string path, int depth)
        {
            switch (obj)
            {
                case Mesh mesh:
                    var uvs = new List<Vector4>();
                    // The lazy query runs inside string.Join and reuses the uvs list for channels
                    // 0 and 1; that is why uv0 is fetched again below.
                    var counts = Enumerable.Range(0, 2).Select(c => { mesh.GetUVs(c, uvs); return $"uv{c} {uvs.Count}"; });
                    Line(depth, $"Mesh {mesh.name}: {mesh.vertexCount} vertices, {string.Join(", ", counts)}, {mesh.subMeshCount} submeshes");
                    for (int s = 0; s < mesh.subMeshCount; s++)
                    {
                        // Lists at most 48 indices per submesh, then "...".
                        Line(depth + 1, $"submesh {s}: " + string.Join(" ", mesh.GetTriangles(s).Take(48)) + (mesh.GetTriangles(s).Length > 48 ? " ..." : ""));
                    }

                    mesh.GetUVs(0, uvs);
                    Line(depth + 1, "uv0: " + string.Join(" ", uvs.Take(16)) + (uvs.Count > 16 ? " ..." : ""));
                    return;
                case Texture2D texture:
                    Line(depth, $"Texture2D {texture.name}: {texture.width}x{texture.height}");
                    // The importer line appears only when the texture's asset has a
                    // TextureImporter.
                    if (AssetImporter.GetAtPath(AssetDatabase.GetAssetPath(texture)) is TextureImporter ti)
                    {
                        Line(depth + 1, $"importer: {ti.textureType}, sRGB {ti.sRGBTexture}, readable {ti.isReadable}, mipmaps {ti.mipmapEnabled}, max size {ti.maxTextureSize}, "
                            + $"{ti.textureCompression}, alpha {ti.alphaSource}, convert to normal map {ti.convertToNormalmap}");
                    }

                    return;
                case GameObject go:
                    Line(depth, $"GameObject {go.name}" + (path == null ? "" : " (" + path + ")"));
                    foreach (var component in go.GetComponents<Component>())
                    {
                        Line(depth + 1, "[" + component.GetType().Name + "]");
                        Fields(component, depth + 2);
                    }
                    // Each component and its fields come first, then each child in transform
                    // order, one level deeper.
                    foreach (Transform child in go.transform)
                    {
                        Show(child.gameObject, null, depth + 1);
                    }

                    return;
                default:
                    Line(depth, $"{obj.GetType().Name} {obj.name}" + (path == null ? "" : " (" + path + ")"));
                    Fields(obj, depth + 1);
                    return;
            }
        }

        private static void Fields(Object obj, int depth)
        {
            var it = new SerializedObject(obj).GetIterator();
            // Only the first call enters the root; later calls stay at the top level, and nested
            // values are printed by Field's recursion. The Copy keeps the iterator from being
            // moved by Field.
            for (bool enter = true; it.NextVisible(enter); enter = false)
            {
                Field(it.Copy(), depth);
            }
        }

        private static void Field(SerializedProperty p, int depth, string name = null)
        {
            name ??= p.name;
            var inv = CultureInfo.InvariantCulture;
            // String is matched before Generic, so a string prints as text even though it is
            // serialized as an array. An enum index outside the names falls back to the raw
            // integer.
            string value = p.propertyType switch
            {
                SerializedPropertyType.Integer or SerializedPropertyType.LayerMask => p.intValue.ToString(inv),
                SerializedPropertyType.Boolean => p.boolValue.ToString(),
                SerializedPropertyType.Float => p.floatValue.ToString(inv),
                SerializedPropertyType.String or SerializedPropertyType.Character => p.stringValue,
                SerializedPropertyType.Enum => p.enumValueIndex >= 0 && p.enumValueIndex < p.enumNames.Length ? p.enumNames[p.enumValueIndex] : p.intValue.ToString(inv),
                SerializedPropertyType.ObjectReference => p.objectReferenceValue == null ? "None" : $"{p.objectReferenceValue.name} ({p.objectReferenceValue.GetType().Name})",
                SerializedPropertyType.Color => p.colorValue.ToString(),
                SerializedPropertyType.Vector2 => p.vector2Value.ToString(),
                SerializedPropertyType.Vector3 => p.vector3Value.ToString(),
                SerializedPropertyType.Vector4 => p.vector4Value.ToString(),
                SerializedPropertyType.Quaternion => "euler " + p.quaternionValue.eulerAngles,
                SerializedPropertyType.Generic => null,
                _ => "(" + p.type + ")",
            };
            // Only Generic gives null and falls through to the array or struct printing below.
            if (value != null)
            {
                Line(depth, name + ": " + value);
                return;
            }
            if (p.isArray)
            {
                Line(depth, name + ": size " + p.arraySize);
                for (int i = 0; i < p.arraySize; i++)
                {
                    Field(p.GetArrayElementAtIndex(i), depth + 1, "[" + i + "]");
                }

                return;
            }
            Line(depth, name + ":");
            var child = p.Copy();
            // The trailing dot keeps a sibling such as "_dataExtra" from counting as a child of
            // "_data".
            string prefix = p.propertyPath + ".";
            // The first step enters the struct; after that the walk stays at that level, so deeper
            // children are printed by the recursive call.
            for (bool ok = child.NextVisible(true); ok && child.propertyPath.StartsWith(prefix); ok = child.NextVisible(false))
            {
                Field(child.Copy(), depth + 1);
            }
        }
    }
}
