// Stand-in for the Unity engine's immediate-mode GUI core (what UnityEngine.GUI/GUILayout and the editor controls draw
// on): every drawn control prints one line, the "screen", and takes the host's scripted input by label.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class Imgui
    {
        /// <summary>One scripted input: a click, or a value (typed text / picked option) for the control with Label.</summary>
        internal sealed class Input
        {
            public bool Click;
            public string Label, Value;
            public override string ToString() => Click ? $"click \"{Label}\"" : $"\"{Label}={Value}\"";
        }

        internal static readonly List<Input> Queue = new List<Input>();
        internal static readonly List<string> Answers = new List<string>();
        /// <summary>Work chosen during a pass that runs after it (menu items picked from a GenericMenu).</summary>
        internal static readonly List<Action> AfterPass = new List<Action>();
        /// <summary>False during an acting pass: controls take input but print nothing.</summary>
        internal static bool Showing = true;
        internal static int Depth, Rows, IndentLevel, TakenThisPass;
        internal static readonly Stack<bool> Enabled = new Stack<bool>(), ChangeChecks = new Stack<bool>();
        internal static bool Changed, GuiEnabled = true;
        internal static string Heading, Prefix, LastLabel, LastDropdown;
        /// <summary>While a property drawer draws: the property's label and path (its controls with that label answer to the path too).</summary>
        internal static (string label, string path) Drawn;
        internal static Rect LastRect;
        private static float _y;

        internal static void BeginPass(bool showing)
        {
            Showing = showing;
            Event.current.type = showing ? EventType.Repaint : EventType.Layout;
            TakenThisPass = 0;
            ResetLayout();
        }

        /// <summary>Resets groups, indent, disabled state and labels (each pass and each inspector starts afresh).</summary>
        internal static void ResetLayout()
        {
            Depth = Rows = IndentLevel = 0;
            Enabled.Clear();
            ChangeChecks.Clear();
            Changed = false;
            GuiEnabled = true;
            Heading = Prefix = LastLabel = LastDropdown = null;
            Drawn = default;
            LastRect = default;
            _y = 0f;
        }

        internal static void EndPass()
        {
            var actions = AfterPass.ToArray();
            AfterPass.Clear();
            foreach (var action in actions)
            {
                action();
            }
        }

        /// <summary>Prints a control's line, indented two spaces per row group and indent level, " (disabled)" when disabled.</summary>
        internal static void Line(string text)
        {
            if (Showing)
            {
                Console.WriteLine(new string(' ', 2 * Math.Max(0, Depth + IndentLevel)) + text + (GuiEnabled ? "" : " (disabled)"));
            }
        }

        /// <summary>The rect a layout control gets: the next row of the page (width from GUILayout.Width).</summary>
        internal static Rect NextRect(float height, GUILayoutOption[] options = null)
        {
            float width = options?.LastOrDefault(o => o != null && o.Width > 0f)?.Width ?? 400f;
            LastRect = new Rect(IndentLevel * 15f, _y, width, height);
            _y += height + 2f;
            return LastRect;
        }

        /// <summary>The label a control answers to: its own, else the label drawn just before it in its row, else fallback, else the heading.</summary>
        internal static string Resolve(string label, string fallback = null)
        {
            if (!string.IsNullOrEmpty(label))
            {
                return label;
            }

            string prefix = Prefix;
            Prefix = null;
            return prefix ?? fallback ?? Heading ?? "";
        }

        /// <summary>A label-only control: it names the next unlabeled control and, outside rows, heads what follows.</summary>
        internal static void Label(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            Line(text);
            LastLabel = Prefix = text;
            if (Rows == 0)
            {
                Heading = text;
            }
        }

        /// <summary>Takes the first queued click for label (only when enabled).</summary>
        internal static bool TakeClick(string label, string key = null) => Take(true, label, key) != null;

        internal static bool Pending(bool click, string label) => GuiEnabled && Queue.Any(i => i.Click == click && Matches(i, label, null));

        private static bool Matches(Input input, string label, string key) =>
            input.Label == label || (Heading != null && input.Label == Heading + "/" + label) || (!string.IsNullOrEmpty(key) && input.Label == key)
            || (Drawn.path != null && Drawn.label == label && input.Label == Drawn.path);

        /// <summary>Takes the first queued input of that kind for label (or key) that accept takes; null when none or disabled (foldouts: evenDisabled).</summary>
        internal static Input Take(bool click, string label, string key = null, Func<string, bool> accept = null, bool evenDisabled = false)
        {
            var input = GuiEnabled || evenDisabled ? Queue.FirstOrDefault(i => i.Click == click && Matches(i, label, key) && (accept == null || accept(click ? i.Label : i.Value))) : null;
            if (input != null)
            {
                Queue.Remove(input);
                TakenThisPass++;
                Changed = true;
            }
            return input;
        }

        internal static string TakeAnswer()
        {
            string answer = Answers.FirstOrDefault();
            if (Answers.Count > 0)
            {
                Answers.RemoveAt(0);
            }

            return answer;
        }

        internal static void BeginDisabled(bool disabled)
        {
            Enabled.Push(GuiEnabled);
            GuiEnabled = GuiEnabled && !disabled;
        }

        internal static void EndDisabled()
        {
            if (Enabled.Count > 0)
            {
                GuiEnabled = Enabled.Pop();
            }
        }

        internal static void BeginGroup()
        {
            Depth++;
            Rows++;
            Prefix = null;
        }

        internal static void EndGroup()
        {
            Depth = Math.Max(0, Depth - 1);
            Rows = Math.Max(0, Rows - 1);
            Prefix = null;
        }
    }
}
