// Stand-in for the Unity editor's IMGUI controls (UnityEditor.EditorGUI, EditorGUILayout, EditorGUIUtility, EditorStyles):
// each control prints one line and answers the host's scripted input, for the mod tools' editor code.
using System;
using System.Globalization;
using UnityEngine;

namespace UnityEditor
{
    /// <summary>The value controls shared by EditorGUI, EditorGUILayout and PropertyField: "[Tag] label: value" lines.</summary>
    internal static class Controls
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        internal static void Show(string tag, string label, string shown) =>
            Imgui.Line((tag == null ? "" : "[" + tag + "] ") + (label == "" ? "" : label + ": ") + shown);

        /// <summary>Prints "[tag] label: shown"; returns the queued value for label (or key) that accept takes, else null.</summary>
        internal static string Value(string tag, string label, string shown, Func<string, bool> accept = null, string key = null)
        {
            Show(tag, label, shown);
            return Imgui.Take(false, label, key, accept)?.Value;
        }

        internal static string Text(string label, string value, string key = null) => Value("Text", label, value ?? "", null, key) ?? value;

        internal static int Int(string label, int value, string key = null) =>
            int.Parse(Value("Int", label, value.ToString(Inv), s => int.TryParse(s, NumberStyles.Integer, Inv, out _), key) ?? value.ToString(Inv), Inv);

        internal static float Float(string label, float value, string key = null)
        {
            string v = Value("Float", label, value.ToString(Inv), s => float.TryParse(s, NumberStyles.Float, Inv, out _), key);
            return v == null ? value : float.Parse(v, Inv);
        }

        /// <summary>"[Toggle] label: True"; a queued click flips it, a queued "true"/"false" sets it.</summary>
        internal static bool Toggle(string label, bool value, string key = null)
        {
            Show("Toggle", label, value.ToString());
            if (Imgui.TakeClick(label, key))
            {
                return !value;
            }

            return bool.Parse(Imgui.Take(false, label, key, s => bool.TryParse(s, out _))?.Value ?? value.ToString());
        }

        /// <summary>"[Popup] label: Selected {A|B|C}"; a queued pick of an option's text (or of names[i], or an index) selects it.</summary>
        internal static int Popup(string label, int selected, string[] options, string key = null, string[] names = null)
        {
            options ??= Array.Empty<string>();
            names ??= options;
            Func<string, int> index = s => Array.IndexOf(options, s) is int i && i >= 0 ? i : Array.IndexOf(names, s) is int j && j >= 0 ? j
                : int.TryParse(s, out int n) && n >= 0 && n < options.Length ? n : -1;
            string shown = (selected >= 0 && selected < options.Length ? options[selected] : "(none)") + " {" + string.Join("|", options) + "}";
            string v = Value("Popup", label, shown, s => index(s) >= 0, key);
            return v == null ? selected : index(v);
        }

        /// <summary>"Foldout ▾ label" (expanded) or "Foldout ▸ label"; a queued click flips it (in a disabled group too, as in Unity).</summary>
        internal static bool Foldout(string label, bool expanded, string suffix = "", string key = null)
        {
            Imgui.Line("Foldout " + (expanded ? "▾ " : "▸ ") + label + suffix);
            return Imgui.Take(true, label, key, null, true) != null ? !expanded : expanded;
        }

        /// <summary>"[Tag] label: (a, b, ...)"; takes "a,b,..." (as many invariant numbers); null when nothing was taken.</summary>
        internal static float[] Floats(string tag, string label, string key, params float[] values)
        {
            string v = Value(tag, label, "(" + string.Join(", ", Array.ConvertAll(values, f => f.ToString(Inv))) + ")",
                s => ParseFloats(s, values.Length) != null, key);
            return v == null ? null : ParseFloats(v, values.Length);
        }

        private static float[] ParseFloats(string text, int n)
        {
            string[] parts = text.Trim('(', ')', ' ').Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var result = new float[n];
            for (int i = 0; i < n; i++)
            {
                if (parts.Length != n || !float.TryParse(parts[i], NumberStyles.Float, Inv, out result[i]))
                {
                    return null;
                }
            }

            return result;
        }

        /// <summary>"[Object] label: name (Type)" or "None (Type)"; takes an asset path of that type, or "None".</summary>
        internal static UnityEngine.Object Object(string label, UnityEngine.Object value, Type type, string key = null)
        {
            type ??= typeof(UnityEngine.Object);
            string v = Value("Object", label, (value == null ? "None" : value.name) + " (" + type.Name + ")",
                s => s == "None" || type.IsInstanceOfType(AssetDatabase.LoadAssetAtPath<UnityEngine.Object>(s)), key);
            return v == null ? value : v == "None" ? null : AssetDatabase.LoadAssetAtPath<UnityEngine.Object>(v);
        }
    }

    public static class EditorGUI
    {
        public static int indentLevel
        {
            get => Imgui.IndentLevel;
            set => Imgui.IndentLevel = value;
        }

        public class IndentLevelScope : IDisposable
        {
            private readonly int _increment;
            private bool _disposed;

            public IndentLevelScope(int increment)
            {
                _increment = increment;
                indentLevel += increment;
            }

            public void Dispose()
            {
                if (!_disposed)
                {
                    indentLevel -= _increment;
                }

                _disposed = true;
            }
        }

        /// <summary>
        /// BeginProperty hands back the label as given and EndProperty does nothing here; Unity's
        /// pair also shows prefab overrides in bold and sets up the property's context menu.
        /// </summary>
        public static GUIContent BeginProperty(Rect totalPosition, GUIContent label, SerializedProperty property) => label;
        public static void EndProperty() { }

        /// <summary>Prints the label (the next unlabeled control answers to it); returns the rect right of it.</summary>
        public static Rect PrefixLabel(Rect totalPosition, GUIContent label)
        {
            Imgui.Label(label.text);
            float w = EditorGUIUtility.labelWidth;
            return new Rect(totalPosition.x + w, totalPosition.y, Math.Max(0f, totalPosition.width - w), totalPosition.height);
        }

        public static bool PropertyField(Rect position, SerializedProperty property) => PropertyGui.Field(position, property, null, false);
        public static bool PropertyField(Rect position, SerializedProperty property, GUIContent label) => PropertyGui.Field(position, property, label, false);

        public static void LabelField(Rect position, string label) => Imgui.Label(label);
        /// <summary>
        /// The style argument is ignored here; Unity draws the label with it.
        /// </summary>
        public static void LabelField(Rect position, string label, GUIStyle style) => Imgui.Label(label);

        /// <summary>Prints "label: label2".</summary>
        public static void LabelField(Rect position, GUIContent label, GUIContent label2) => Controls.Show(null, label.text, label2.text);

        /// <summary>
        /// The toggleOnLabelClick argument is ignored here; in Unity it decides whether a click on
        /// the label text, not only on the arrow, flips the foldout.
        /// </summary>
        public static bool Foldout(Rect position, bool foldout, GUIContent content, bool toggleOnLabelClick) => Controls.Foldout(Imgui.Resolve(content.text), foldout);

        /// <summary>Prints "[MinMax] label: (min, max)" (label: the one drawn before it); takes "min,max", kept within the limits.</summary>
        public static void MinMaxSlider(Rect position, ref float minValue, ref float maxValue, float minLimit, float maxLimit)
        {
            float[] f = Controls.Floats("MinMax", Imgui.Resolve(null), null, minValue, maxValue);
            if (f == null)
            {
                return;
            }

            minValue = Math.Clamp(Math.Min(f[0], f[1]), minLimit, maxLimit);
            maxValue = Math.Clamp(Math.Max(f[0], f[1]), minLimit, maxLimit);
        }

        public static Rect IndentedRect(Rect source) => new Rect(source.x + indentLevel * 15f, source.y, source.width - indentLevel * 15f, source.height);

        public static void BeginChangeCheck()
        {
            Imgui.ChangeChecks.Push(Imgui.Changed);
            Imgui.Changed = false;
        }

        /// <summary>True when a control since the matching BeginChangeCheck took input.</summary>
        public static bool EndChangeCheck()
        {
            bool changed = Imgui.Changed;
            Imgui.Changed = (Imgui.ChangeChecks.Count > 0 && Imgui.ChangeChecks.Pop()) || changed;
            return changed;
        }

        public static void BeginDisabledGroup(bool disabled) => Imgui.BeginDisabled(disabled);
        public static void EndDisabledGroup() => Imgui.EndDisabled();
    }

    public static class EditorGUILayout
    {
        public static bool PropertyField(SerializedProperty property, params GUILayoutOption[] options) => PropertyGui.Layout(property, null, false, options);
        public static bool PropertyField(SerializedProperty property, bool includeChildren, params GUILayoutOption[] options) => PropertyGui.Layout(property, null, includeChildren, options);
        public static bool PropertyField(SerializedProperty property, GUIContent label, params GUILayoutOption[] options) => PropertyGui.Layout(property, label, false, options);
        public static bool PropertyField(SerializedProperty property, GUIContent label, bool includeChildren, params GUILayoutOption[] options) => PropertyGui.Layout(property, label, includeChildren, options);

        public static void LabelField(string label, params GUILayoutOption[] options) => LabelField(new GUIContent(label), options);
        public static void LabelField(GUIContent label, GUIStyle style, params GUILayoutOption[] options) => LabelField(label, options);
        public static void LabelField(GUIContent label, params GUILayoutOption[] options) => EditorGUI.LabelField(Imgui.NextRect(EditorGUIUtility.singleLineHeight, options), label.text);
        public static void LabelField(string label, string label2, params GUILayoutOption[] options) =>
            EditorGUI.LabelField(Imgui.NextRect(EditorGUIUtility.singleLineHeight, options), new GUIContent(label), new GUIContent(label2));

        public static void PrefixLabel(GUIContent label) => EditorGUI.PrefixLabel(Imgui.NextRect(EditorGUIUtility.singleLineHeight), label);

        public static string TextField(string label, string text, params GUILayoutOption[] options) => TextField(new GUIContent(label), text, options);

        /// <summary>Prints "[Text] label: text"; returns the queued text for label, else text.</summary>
        public static string TextField(GUIContent label, string text, params GUILayoutOption[] options)
        {
            Imgui.NextRect(EditorGUIUtility.singleLineHeight, options);
            return Controls.Text(Imgui.Resolve(label.text), text);
        }

        /// <summary>An unlabeled popup answers to the label drawn before it (or the heading), and to its selected option's text.</summary>
        public static int Popup(int selectedIndex, string[] displayedOptions, params GUILayoutOption[] options)
        {
            Imgui.NextRect(EditorGUIUtility.singleLineHeight, options);
            string key = selectedIndex >= 0 && selectedIndex < (displayedOptions?.Length ?? 0) ? displayedOptions[selectedIndex] : null;
            return Controls.Popup(Imgui.Resolve(""), selectedIndex, displayedOptions, key);
        }

        public static int Popup(GUIContent label, int selectedIndex, GUIContent[] displayedOptions, params GUILayoutOption[] options) =>
            Popup(label.text, selectedIndex, Array.ConvertAll(displayedOptions, c => c.text), options);

        public static int Popup(string label, int selectedIndex, string[] displayedOptions, params GUILayoutOption[] options)
        {
            Imgui.NextRect(EditorGUIUtility.singleLineHeight, options);
            return Controls.Popup(Imgui.Resolve(label), selectedIndex, displayedOptions);
        }

        public static bool Foldout(bool foldout, string content) => Foldout(foldout, content, false);

        public static bool Foldout(bool foldout, string content, bool toggleOnLabelClick)
        {
            Imgui.NextRect(EditorGUIUtility.singleLineHeight);
            return Controls.Foldout(Imgui.Resolve(content), foldout);
        }

        /// <summary>Prints "[Dropdown] label"; true for a queued click on label, or a queued pick "label=item" (for the GenericMenu shown next).</summary>
        public static bool DropdownButton(GUIContent content, FocusType focusType, params GUILayoutOption[] options)
        {
            Imgui.NextRect(EditorGUIUtility.singleLineHeight, options);
            Imgui.Line("[Dropdown] " + content.text);
            Imgui.LastDropdown = content.text;
            return Imgui.TakeClick(content.text) || Imgui.Pending(false, content.text);
        }

        /// <summary>
        /// The allowSceneObjects argument is ignored and only asset paths can be picked here; in
        /// Unity it decides whether scene objects may be assigned.
        /// </summary>
        public static UnityEngine.Object ObjectField(GUIContent label, UnityEngine.Object obj, Type objType, bool allowSceneObjects, params GUILayoutOption[] options)
        {
            Imgui.NextRect(EditorGUIUtility.singleLineHeight, options);
            return Controls.Object(Imgui.Resolve(label.text), obj, objType);
        }

        /// <summary>Prints "[Info] message" ([Error]).</summary>
        public static void HelpBox(string message, MessageType type)
        {
            // The box always takes a fixed 36-unit height here; Unity sizes it to the message
            // text.
            Imgui.NextRect(36f);
            Imgui.Line("[" + type + "] " + message);
        }

        public static Rect BeginHorizontal(params GUILayoutOption[] options)
        {
            Imgui.BeginGroup();
            return Imgui.LastRect;
        }

        public static void EndHorizontal() => Imgui.EndGroup();
        public static void Space() => Imgui.NextRect(6f);
        public static void Separator() => Imgui.NextRect(6f);
    }

    public static class EditorGUIUtility
    {
        private static float _labelWidth;

        public static float singleLineHeight => 18f;

        /// <summary>Width of field labels; setting 0 restores the default (150).</summary>
        public static float labelWidth
        {
            get => _labelWidth > 0f ? _labelWidth : 150f;
            set => _labelWidth = value;
        }
    }

    public static class EditorStyles
    {
        /// <summary>
        /// Every style is a default GUIStyle here; Unity's styles carry their own fonts, margins
        /// and backgrounds, such as the bold font of boldLabel.
        /// </summary>
        public static GUIStyle label { get; } = new GUIStyle();
        public static GUIStyle boldLabel { get; } = new GUIStyle();
        public static GUIStyle miniButton { get; } = new GUIStyle();
        public static GUIStyle miniButtonLeft { get; } = new GUIStyle();
        public static GUIStyle miniButtonMid { get; } = new GUIStyle();
        public static GUIStyle miniButtonRight { get; } = new GUIStyle();
    }

    /// <summary>
    /// Only Info and Error exist here; Unity's MessageType also has None (0) and Warning (2).
    /// </summary>
    public enum MessageType { Info = 1, Error = 3 }
}
