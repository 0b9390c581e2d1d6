// Stand-in for what the Unity editor itself does around the editor code (not a Unity API): the host program's scripted
// input (clicks, typed text, picked options, dialog answers) and its drawing of windows and inspectors.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEditor
{
    /// <summary>
    /// Scripted input for the printed IMGUI. Queued clicks, texts and picks wait for a drawing (DrawWindow/DrawInspectors):
    /// each is taken once by the first enabled control that answers to its label; answers wait for the next dialog or panel.
    /// </summary>
    public static class EditorHostInput
    {
        /// <summary>Starts an editor session in the working directory: drops queued input, open windows, loaded assets.</summary>
        public static void BeginSession()
        {
            AssetDatabase.ResetSession();
            Imgui.Queue.Clear();
            Imgui.Answers.Clear();
            Imgui.AfterPass.Clear();
            Imgui.BeginPass(true);
            EditorWindow.Open.Clear();
            EditorUtility.DirtyObjects.Clear();
        }

        /// <summary>A click: the first enabled Button, Toggle, Foldout, dropdown, menu item or list "+"/"-" with that label.</summary>
        public static void QueueClick(string label) => Imgui.Queue.Add(new Imgui.Input { Click = true, Label = label });

        /// <summary>Text for the first enabled text, int, float, vector, color or object (asset path) field with that label.</summary>
        public static void QueueText(string label, string text) => Imgui.Queue.Add(new Imgui.Input { Label = label, Value = text });

        /// <summary>
        /// An option (display text or index) for the first enabled popup with that label, a menu item of the
        /// dropdown button with that label, or an element index of the reorderable list with that label.
        /// </summary>
        public static void QueuePick(string label, string option) => Imgui.Queue.Add(new Imgui.Input { Label = label, Value = option });

        /// <summary>The answer to the next dialog or file panel: "ok", "cancel", or a path.</summary>
        public static void QueueAnswer(string answer) => Imgui.Answers.Add(answer);

        /// <summary>The windows open now, in the order they were opened.</summary>
        public static EditorWindow[] OpenWindows() => EditorWindow.Open.ToArray();

        /// <summary>True while clicks, texts or picks wait for a drawing.</summary>
        public static bool HasPendingInput => Imgui.Queue.Count > 0;

        /// <summary>Removes and returns the queued dialog answers no dialog took.</summary>
        public static string[] TakeUnusedAnswers()
        {
            var left = Imgui.Answers.ToArray();
            Imgui.Answers.Clear();
            return left;
        }

        /// <summary>
        /// Acting passes (silent; repeated while input is taken and more waits), then the printed pass.
        /// Returns the queued inputs no control took (they are dropped).
        /// </summary>
        public static string[] Draw(Action onGui)
        {
            for (int pass = 0; pass < 10 && Imgui.Queue.Count > 0; pass++)
            {
                int taken = Pass(onGui, false);
                if (taken == 0)
                {
                    break;
                }
            }
            Pass(onGui, true);
            var left = Imgui.Queue.Select(i => i.ToString()).ToArray();
            Imgui.Queue.Clear();
            return left;
        }

        private static int Pass(Action onGui, bool showing)
        {
            Imgui.BeginPass(showing);
            try { onGui(); }
            finally { Imgui.Showing = true; }
            int taken = Imgui.TakenThisPass;
            Imgui.EndPass();
            EditorApplication.RunDelayCalls();
            return taken;
        }

        /// <summary>One editor tick: package requests complete, EditorApplication.update, delayCall. True while work is pending.</summary>
        public static bool Tick() => EditorApplication.Tick();

        /// <summary>Draws a window: "# Window: title", then its OnGUI.</summary>
        public static string[] DrawWindow(EditorWindow window) => Draw(() =>
        {
            Imgui.Line("# Window: " + window.titleContent?.text);
            EditorMessages.Send(window, "OnGUI");
        });

        /// <summary>Draws inspectors: "# Inspector: name (Type)" for each target, then its editor's OnInspectorGUI.</summary>
        public static string[] DrawInspectors(IList<Editor> editors) => Draw(() =>
        {
            foreach (var editor in editors)
            {
                Imgui.ResetLayout();
                Imgui.Line("# Inspector: " + editor.target.name + " (" + editor.target.GetType().Name + ")");
                editor.OnInspectorGUI();
            }
        });

        /// <summary>Sends OnDisable to editors that are no longer shown.</summary>
        public static void ReleaseEditors(IEnumerable<Editor> editors)
        {
            foreach (var editor in editors)
            {
                EditorMessages.Send(editor, "OnDisable");
            }
        }

        /// <summary>
        /// The inspector's editors for an object (one per component of a GameObject): each the closest [CustomEditor]
        /// (child classes, fallbacks last) else the default inspector; each is sent OnEnable.
        /// </summary>
        public static List<Editor> CreateEditors(UnityEngine.Object target) =>
            (target is GameObject go ? go.GetComponents<Component>() : new[] { target }).Select(Editor.Create).ToList();
    }
}
