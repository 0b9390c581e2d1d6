// Stand-in for the Unity editor's hosting types (UnityEditor.Editor, EditorWindow, GenericMenu, EditorUtility and the
// attributes MenuItem, CustomEditor, CanEditMultipleObjects, InitializeOnLoad): inspectors and windows created and
// drawn as the editor does, messages (OnEnable, OnGUI, ...) sent by reflection, dialogs answered by the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class CustomEditor : Attribute
    {
        internal readonly Type InspectedType;
        internal readonly bool EditorForChildClasses;
        public CustomEditor(Type inspectedType) : this(inspectedType, false) { }
        public CustomEditor(Type inspectedType, bool editorForChildClasses)
        {
            InspectedType = inspectedType;
            EditorForChildClasses = editorForChildClasses;
        }

        public bool isFallback { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CanEditMultipleObjects : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class InitializeOnLoadAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class MenuItem : Attribute
    {
        public string menuItem;
        public bool validate;
        public MenuItem(string itemName, bool isValidateFunction, int priority)
        {
            menuItem = itemName;
            validate = isValidateFunction;
        }
    }

    public sealed class MenuCommand
    {
        public MenuCommand(UnityEngine.Object inContext) { }
    }

    /// <summary>Sends Unity's messages: the most-derived parameterless method of that name, any access.</summary>
    internal static class EditorMessages
    {
        internal static bool Send(object target, string message)
        {
            var m = UnityEngine.Object.FindMessage(target.GetType(), message, 0);
            if (m == null)
            {
                return false;
            }

            try { m.Invoke(target, null); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            return true;
        }
    }

    public class Editor : ScriptableObject
    {
        internal UnityEngine.Object[] m_Targets = Array.Empty<UnityEngine.Object>();
        private SerializedObject _serializedObject;

        public UnityEngine.Object target => m_Targets.Length > 0 ? m_Targets[0] : null;
        public UnityEngine.Object[] targets => m_Targets;
        public SerializedObject serializedObject => _serializedObject ??= new SerializedObject(target);

        /// <summary>Draws the default inspector; custom editors override it.</summary>
        public virtual void OnInspectorGUI() => DrawDefaultInspector();

        public bool DrawDefaultInspector() => PropertyGui.DrawDefault(serializedObject);

        /// <summary>Creates the [CustomEditor] for the target's type (else the default editor), then sends OnEnable.</summary>
        internal static Editor Create(UnityEngine.Object target)
        {
            var editor = (Editor)Construct(EditorTypeFor(target.GetType()) ?? typeof(Editor));
            editor.m_Targets = new[] { target };
            EditorMessages.Send(editor, "OnEnable");
            return editor;
        }

        /// <summary>The closest [CustomEditor] for type (its own, else a base's with editorForChildClasses); fallbacks only when no other fits.</summary>
        internal static Type EditorTypeFor(Type type)
        {
            var editors = PropertyGui.AllTypes().Where(t => typeof(Editor).IsAssignableFrom(t) && !t.IsAbstract)
                .SelectMany(t => t.GetCustomAttributes<CustomEditor>(false).Select(a => (editor: t, attr: a))).ToList();
            foreach (bool fallback in new[] { false, true })
            {
                for (var b = type; b != null; b = b.BaseType)
                {
                    foreach (var e in editors)
                    {
                        if (e.attr.isFallback == fallback && e.attr.InspectedType == b && (b == type || e.attr.EditorForChildClasses))
                        {
                            return e.editor;
                        }
                    }
                }
            }

            return null;
        }
    }

    public class EditorWindow : ScriptableObject
    {
        internal static readonly List<EditorWindow> Open = new List<EditorWindow>();

        public EditorWindow()
        {
            titleContent = new GUIContent(GetType().Name);
        }

        public GUIContent titleContent { get; set; }

        /// <summary>The open window of that type, else a new one (shown, then sent OnEnable).</summary>
        public static EditorWindow GetWindow(Type windowType)
        {
            var window = Open.FirstOrDefault(w => windowType.IsInstanceOfType(w));
            if (window == null)
            {
                window = (EditorWindow)Construct(windowType);
                window.Show();
                EditorMessages.Send(window, "OnEnable");
            }
            return window;
        }

        /// <summary>Opens the window (prints "[Window opened] title").</summary>
        public void Show()
        {
            if (Open.Contains(this))
            {
                return;
            }

            Open.Add(this);
            Console.WriteLine("[Window opened] " + titleContent?.text);
        }

        public void Focus() { }

        /// <summary>The host redraws after every input; nothing to schedule.</summary>
        public void Repaint() { }
    }

    public sealed class GenericMenu
    {
        public delegate void MenuFunction2(object userData);

        private readonly List<(string text, bool on, Action action)> _items = new List<(string, bool, Action)>();

        public void AddItem(GUIContent content, bool on, MenuFunction2 func, object userData) => _items.Add((content.text, on, () => func(userData)));

        /// <summary>
        /// Prints "[Menu] a | ✓b" (✓: on); a queued pick "button=item" for the dropdown button drawn last, or a click
        /// on an item, chooses it ("[Menu] chose item"); it runs after the GUI pass, as in Unity.
        /// </summary>
        public void DropDown(Rect position)
        {
            Console.WriteLine("[Menu] " + (_items.Count == 0 ? "(empty)" : string.Join(" | ", _items.Select(i => (i.on ? "✓" : "") + i.text))));
            string chosen = Imgui.Take(false, Imgui.LastDropdown, null, v => _items.Any(i => i.text == v))?.Value
                ?? _items.FirstOrDefault(i => Imgui.TakeClick(i.text)).text;
            if (chosen == null)
            {
                return;
            }

            Console.WriteLine("[Menu] chose " + chosen);
            Imgui.AfterPass.Add(_items.First(i => i.text == chosen).action);
        }
    }

    public static class EditorUtility
    {
        /// <summary>Objects marked changed; AssetDatabase.SaveAssets writes them.</summary>
        internal static readonly HashSet<UnityEngine.Object> DirtyObjects = new HashSet<UnityEngine.Object>();

        public static void SetDirty(UnityEngine.Object target)
        {
            if (target != null)
            {
                DirtyObjects.Add(target);
            }
        }

        /// <summary>Prints "[Dialog] title: message [ok] -> ok", or "-> (cancelled)" for a queued "cancel" (then false).</summary>
        public static bool DisplayDialog(string title, string message, string ok)
        {
            bool result = Imgui.TakeAnswer() != "cancel";
            Console.WriteLine($"[Dialog] {title}: {message} [{ok}] -> {(result ? ok : "(cancelled)")}");
            return result;
        }

        /// <summary>Prints "[Panel] title -> path": the queued path, "" for "cancel", else defaultPath.</summary>
        private static string Panel(string title, string defaultPath)
        {
            string answer = Imgui.TakeAnswer();
            string path = answer == "cancel" ? "" : answer == null || answer == "ok" ? defaultPath : answer;
            Console.WriteLine($"[Panel] {title} -> {(path == "" ? "(cancelled)" : path)}");
            return path;
        }

        /// <summary>An open panel has no default file: without a queued path it returns "" (nothing chosen).</summary>
        public static string OpenFilePanel(string title, string directory, string extension) => Panel(title, "");
        public static string OpenFilePanelWithFilters(string title, string directory, string[] filters) => Panel(title, "");

        /// <summary>Returns a project-relative path (default: path/defaultName, with .extension unless it ends with it), or "" when cancelled.</summary>
        public static string SaveFilePanelInProject(string title, string defaultName, string extension, string message, string path)
        {
            string fileName = defaultName.EndsWith("." + extension, StringComparison.OrdinalIgnoreCase) ? defaultName : defaultName + "." + extension;
            string chosen = Panel(title, (string.IsNullOrEmpty(path) ? "Assets" : path.TrimEnd('/')) + "/" + fileName);
            return Path.IsPathRooted(chosen) ? Path.GetRelativePath(Directory.GetCurrentDirectory(), chosen).Replace('\\', '/') : chosen;
        }
    }
}
