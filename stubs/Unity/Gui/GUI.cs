// Stand-in for the Unity engine's GUI API (UnityEngine.GUI, GUILayout, GUILayoutUtility): each control prints its line
// and answers the host's scripted input, for the mod tools' editor code.
namespace UnityEngine
{
    public static class GUI
    {
        /// <summary>Keyboard focus does not exist on the printed screen.</summary>
        public static void FocusControl(string name) { }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) => new GUILayoutOption(width);
        public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption(0f);

        public static bool Button(string text, params GUILayoutOption[] options) => Button(new GUIContent(text), null, options);
        public static bool Button(GUIContent content, params GUILayoutOption[] options) => Button(content, null, options);

        /// <summary>Prints "[Button] text"; true once for a queued click on text.</summary>
        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            Imgui.NextRect(18f, options);
            Imgui.Line("[Button] " + content.text);
            return Imgui.TakeClick(content.text);
        }

        public static void BeginHorizontal(params GUILayoutOption[] options) => Imgui.BeginGroup();
        public static void EndHorizontal() => Imgui.EndGroup();
        public static void FlexibleSpace() { }
        public static void Space(float pixels) => Imgui.NextRect(pixels);
    }

    public static class GUILayoutUtility
    {
        /// <summary>The rect of the last layout control drawn.</summary>
        public static Rect GetLastRect() => Imgui.LastRect;
    }
}
