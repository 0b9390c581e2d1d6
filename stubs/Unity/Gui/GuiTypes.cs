// Stand-in for the Unity engine's IMGUI value types (UnityEngine.Rect, GUIContent, GUIStyle, GUILayoutOption, Event and
// their enums): plain data for the mod tools' editor code.
namespace UnityEngine
{
    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public class GUIContent
    {
        public GUIContent() : this("", "") { }
        public GUIContent(string text) : this(text, "") { }
        public GUIContent(string text, string tooltip)
        {
            this.text = text ?? "";
            this.tooltip = tooltip ?? "";
        }

        /// <summary>The empty label: controls drawn with it show none.</summary>
        public static GUIContent none => new GUIContent();

        public string text { get; set; }
        public string tooltip { get; set; }
    }

    public enum TextAnchor { UpperLeft, MiddleRight = 5 }

    public class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) => alignment = other?.alignment ?? TextAnchor.UpperLeft;
        public TextAnchor alignment { get; set; }
    }

    /// <summary>A layout hint; a width sets the width of the rect the control gets.</summary>
    public sealed class GUILayoutOption
    {
        internal readonly float Width;
        internal GUILayoutOption(float width) => Width = width;
    }

    public enum EventType { Repaint = 7, Layout = 8 }

    public enum FocusType { Keyboard = 1 }

    /// <summary>The event of the GUI pass: Layout while the host's input is acted on, Repaint while the screen is printed.</summary>
    public class Event
    {
        public static Event current { get; } = new Event();
        public EventType type { get; internal set; } = EventType.Repaint;
    }
}
