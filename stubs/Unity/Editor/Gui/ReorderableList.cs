// Stand-in for the Unity editor's reorderable list (UnityEditorInternal.ReorderableList): header, elements and the +/-
// footer drawn through the callbacks; the host selects ("list=index"), moves ("list/move=index") and clicks "+" / "-".
using UnityEditor;
using UnityEngine;

namespace UnityEditorInternal
{
    public class ReorderableList
    {
        public delegate void HeaderCallbackDelegate(Rect rect);
        public delegate void ElementCallbackDelegate(Rect rect, int index, bool isActive, bool isFocused);
        public delegate float ElementHeightCallbackDelegate(int index);
        public delegate void AddCallbackDelegate(ReorderableList list);
        public delegate void RemoveCallbackDelegate(ReorderableList list);
        public delegate void ReorderCallbackDelegate(ReorderableList list);
        public delegate void SelectCallbackDelegate(ReorderableList list);

        public HeaderCallbackDelegate drawHeaderCallback;
        public ElementCallbackDelegate drawElementCallback;
        public ElementHeightCallbackDelegate elementHeightCallback;
        public AddCallbackDelegate onAddCallback;
        public RemoveCallbackDelegate onRemoveCallback;
        public ReorderCallbackDelegate onReorderCallback;
        public SelectCallbackDelegate onSelectCallback;

        private const float ElementHeightDefault = 21f, HeaderHeight = 20f;
        private readonly bool _draggable, _displayHeader, _displayAdd, _displayRemove;

        public ReorderableList(SerializedObject serializedObject, SerializedProperty elements, bool draggable, bool displayHeader, bool displayAddButton, bool displayRemoveButton)
        {
            serializedProperty = elements;
            _draggable = draggable;
            _displayHeader = displayHeader;
            _displayAdd = displayAddButton;
            _displayRemove = displayRemoveButton;
        }

        public SerializedProperty serializedProperty { get; }
        public int index { get; set; } = -1;
        public int count => serializedProperty.arraySize;

        private float ElementHeight(int i) => elementHeightCallback?.Invoke(i) ?? ElementHeightDefault;

        public void DoLayoutList()
        {
            float height = (_displayHeader ? HeaderHeight : 0f) + HeaderHeight;
            for (int i = 0; i < count; i++)
            {
                height += ElementHeight(i);
            }

            DoList(Imgui.NextRect(height));
        }

        /// <summary>Prints the header, "[List] name (size n, selected i)", each "[Element i]" with what its callback draws, then "[Button] +" and "[Button] -".</summary>
        public void DoList(Rect rect)
        {
            float y = rect.y;
            string name = serializedProperty.displayName;
            if (_displayHeader)
            {
                Imgui.LastLabel = null;
                var header = new Rect(rect.x, y, rect.width, HeaderHeight);
                if (drawHeaderCallback != null)
                {
                    drawHeaderCallback(header);
                }
                else
                {
                    Imgui.Label(name);
                }

                name = Imgui.LastLabel ?? name;
                y += HeaderHeight;
            }
            string heading = Imgui.Heading;
            Imgui.Heading = name;
            try
            {
                var select = Imgui.Take(false, name, null, v => int.TryParse(v, out int n) && n >= 0 && n < count);
                if (select != null)
                {
                    index = int.Parse(select.Value);
                    onSelectCallback?.Invoke(this);
                }
                var move = _draggable && index >= 0 && index < count
                    ? Imgui.Take(false, "move", null, v => int.TryParse(v, out int n) && n >= 0 && n < count) : null;
                if (move != null)
                {
                    int to = int.Parse(move.Value);
                    serializedProperty.MoveArrayElement(index, to);
                    index = to;
                    onReorderCallback?.Invoke(this);
                }
                Imgui.Line("[List] " + name + " (size " + count + (index >= 0 && index < count ? ", selected " + index : "") + ")");
                Imgui.Depth++;
                for (int i = 0; i < count; i++)
                {
                    float h = ElementHeight(i);
                    var element = new Rect(rect.x, y, rect.width, h);
                    Imgui.Line("[Element " + i + "]" + (i == index ? " (selected)" : ""));
                    Imgui.Prefix = null;
                    Imgui.Depth++;
                    if (drawElementCallback != null)
                    {
                        // isFocused is always false here, unlike Unity, which passes whether the
                        // list currently has keyboard focus.
                        drawElementCallback(element, i, i == index, false);
                    }
                    else
                    {
                        PropertyGui.Field(element, serializedProperty.GetArrayElementAtIndex(i), null, true);
                    }

                    Imgui.Depth--;
                    y += h;
                }
                Imgui.Heading = name;
                Imgui.Prefix = null;
                if (_displayAdd)
                {
                    Imgui.Line("[Button] +");
                    if (Imgui.TakeClick("+"))
                    {
                        if (onAddCallback != null)
                        {
                            onAddCallback(this);
                        }
                        else
                        {
                            serializedProperty.arraySize++;
                            index = count - 1;
                        }
                    }
                }
                if (_displayRemove)
                {
                    Imgui.BeginDisabled(index < 0 || index >= count);
                    Imgui.Line("[Button] -");
                    if (Imgui.TakeClick("-"))
                    {
                        if (onRemoveCallback != null)
                        {
                            onRemoveCallback(this);
                        }
                        else
                        {
                            serializedProperty.DeleteArrayElementAtIndex(index);
                            if (index >= count)
                            {
                                index = count - 1;
                            }
                        }
                    }
                    Imgui.EndDisabled();
                }
                Imgui.Depth--;
            }
            finally
            {
                Imgui.Heading = heading;
            }
        }
    }
}
