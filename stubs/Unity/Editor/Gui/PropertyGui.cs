// Stand-in for the Unity editor's property drawing (UnityEditor.PropertyDrawer, CustomPropertyDrawer and what
// EditorGUI(Layout).PropertyField and the default inspector do): a [CustomPropertyDrawer] for the field's attribute or
// type draws the property, else the plain field for its type, for the mod tools' editor code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class CustomPropertyDrawer : Attribute
    {
        internal readonly Type Type;
        internal readonly bool UseForChildren;
        public CustomPropertyDrawer(Type type) : this(type, false) { }
        public CustomPropertyDrawer(Type type, bool useForChildren)
        {
            Type = type;
            UseForChildren = useForChildren;
        }
    }

    /// <summary>
    /// Only attribute, OnGUI and GetPropertyHeight are offered here; Unity's PropertyDrawer also
    /// exposes fieldInfo and CreatePropertyGUI.
    /// </summary>
    public abstract class PropertyDrawer
    {
        internal PropertyAttribute m_Attribute;

        public PropertyAttribute attribute => m_Attribute;

        public virtual void OnGUI(Rect position, SerializedProperty property, GUIContent label) =>
            EditorGUI.LabelField(position, label, new GUIContent("No GUI Implemented"));

        public virtual float GetPropertyHeight(SerializedProperty property, GUIContent label) => EditorGUIUtility.singleLineHeight;
    }

    internal static class PropertyGui
    {
        private static readonly List<(Type target, bool children, Type drawer)> Drawers = new List<(Type, bool, Type)>();
        private static readonly Dictionary<(Type, FieldInfo, Attribute), PropertyDrawer> Instances = new Dictionary<(Type, FieldInfo, Attribute), PropertyDrawer>();
        private static readonly HashSet<(UnityEngine.Object, string)> Drawing = new HashSet<(UnityEngine.Object, string)>();
        private static int _assemblyCount;

        /// <summary>All loaded types (types that fail to load are left out).</summary>
        internal static IEnumerable<Type> AllTypes() => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(ScriptableObject.SafeTypes);

        private static Type DrawerType(Type type)
        {
            var assemblyCount = AppDomain.CurrentDomain.GetAssemblies().Length;
            if (assemblyCount != _assemblyCount)
            {
                _assemblyCount = assemblyCount;
                Drawers.Clear();
                foreach (var t in AllTypes().Where(t => typeof(PropertyDrawer).IsAssignableFrom(t) && !t.IsAbstract))
                {
                    foreach (var a in t.GetCustomAttributes<CustomPropertyDrawer>(false))
                    {
                        Drawers.Add((a.Type, a.UseForChildren, t));
                    }
                }
            }
            for (var b = type; b != null; b = b.BaseType)
            {
                foreach (var d in Drawers)
                {
                    if (d.target == b && (b == type || d.children))
                    {
                        return d.drawer;
                    }
                }
            }

            return null;
        }

        private static PropertyDrawer Instance(Type drawerType, FieldInfo field, PropertyAttribute attribute)
        {
            if (drawerType == null)
            {
                return null;
            }

            if (!Instances.TryGetValue((drawerType, field, attribute), out var drawer))
            {
                drawer = (PropertyDrawer)Activator.CreateInstance(drawerType, true);
                drawer.m_Attribute = attribute;
                Instances[(drawerType, field, attribute)] = drawer;
            }
            return drawer;
        }

        private static bool IsList(SerializedProperty p) => p.isArray && p.propertyType != SerializedPropertyType.String;

        /// <summary>The drawer for a property: by the field's PropertyAttribute (for a list: per element), else by its type.</summary>
        internal static PropertyDrawer FindDrawer(SerializedProperty p)
        {
            FieldInfo field = p.fieldInfo;
            if (IsList(p))
            {
                return null;
            }

            if (field != null)
            {
                foreach (var a in field.GetCustomAttributes<PropertyAttribute>(true))
                {
                    var drawer = Instance(DrawerType(a.GetType()), field, a);
                    if (drawer != null)
                    {
                        return drawer;
                    }
                }
            }

            return p.valueType == null ? null : Instance(DrawerType(p.valueType), field, null);
        }

        private static GUIContent LabelOf(SerializedProperty p, GUIContent label) => label ?? new GUIContent(p.displayName, p.tooltip);

        internal static bool Layout(SerializedProperty p, GUIContent label, bool includeChildren, GUILayoutOption[] options)
        {
            var drawer = Drawing.Contains(Key(p)) ? null : FindDrawer(p);
            float height = drawer?.GetPropertyHeight(p.Copy(), LabelOf(p, label)) ?? EditorGUIUtility.singleLineHeight;
            return Field(Imgui.NextRect(height, options), p, label, includeChildren);
        }

        private static (UnityEngine.Object, string) Key(SerializedProperty p) => (p.serializedObject.targetObject, p.propertyPath);

        internal static bool Field(Rect rect, SerializedProperty p, GUIContent label, bool includeChildren)
        {
            label = LabelOf(p, label);
            var key = Key(p);
            var drawer = Drawing.Contains(key) ? null : FindDrawer(p);
            if (drawer != null)
            {
                var drawn = Imgui.Drawn;
                Drawing.Add(key);
                Imgui.Drawn = (label.text, p.propertyPath);
                try { drawer.OnGUI(rect, p.Copy(), label); }
                finally
                {
                    Drawing.Remove(key);
                    Imgui.Drawn = drawn;
                }
                return false;
            }
            return Plain(rect, p, label, includeChildren);
        }

        /// <summary>The plain field for the property's type; lists and serializable classes are foldouts with their children.</summary>
        private static bool Plain(Rect rect, SerializedProperty p, GUIContent content, bool includeChildren)
        {
            string label = Imgui.Resolve(content.text, p.displayName), path = p.propertyPath;
            switch (p.propertyType)
            {
                case SerializedPropertyType.Integer:
                // A LayerMask gets a plain integer field here; Unity draws it as a mask dropdown
                // of layer names.
                case SerializedPropertyType.LayerMask:
                case SerializedPropertyType.ArraySize:
                    int i = Controls.Int(label, p.intValue, path);
                    if (i != p.intValue)
                    {
                        p.intValue = i;
                    }

                    return false;
                case SerializedPropertyType.Boolean:
                    bool b = Controls.Toggle(label, p.boolValue, path);
                    if (b != p.boolValue)
                    {
                        p.boolValue = b;
                    }

                    return false;
                case SerializedPropertyType.Float:
                    float f = Controls.Float(label, p.floatValue, path);
                    if (f != p.floatValue)
                    {
                        p.floatValue = f;
                    }

                    return false;
                case SerializedPropertyType.String:
                case SerializedPropertyType.Character:
                    string text = Controls.Text(label, p.stringValue, path);
                    if (text != p.stringValue)
                    {
                        p.stringValue = text;
                    }

                    return false;
                case SerializedPropertyType.Enum:
                    int index = Controls.Popup(label, p.enumValueIndex, p.enumDisplayNames, path, p.enumNames);
                    if (index != p.enumValueIndex)
                    {
                        p.enumValueIndex = index;
                    }

                    return false;
                case SerializedPropertyType.ObjectReference:
                    var obj = Controls.Object(label, p.objectReferenceValue, p.valueType, path);
                    if (obj != p.objectReferenceValue)
                    {
                        p.objectReferenceValue = obj;
                    }

                    return false;
                case SerializedPropertyType.Color:
                    var c = p.colorValue;
                    if (Controls.Floats("Color", label, path, c.r, c.g, c.b, c.a) is float[] fc)
                    {
                        p.colorValue = new Color(fc[0], fc[1], fc[2], fc[3]);
                    }

                    return false;
                case SerializedPropertyType.Vector2:
                    if (Controls.Floats("Vector2", label, path, p.vector2Value.x, p.vector2Value.y) is float[] f2)
                    {
                        p.vector2Value = new Vector2(f2[0], f2[1]);
                    }

                    return false;
                case SerializedPropertyType.Vector3:
                    var v3 = p.vector3Value;
                    if (Controls.Floats("Vector3", label, path, v3.x, v3.y, v3.z) is float[] f3)
                    {
                        p.vector3Value = new Vector3(f3[0], f3[1], f3[2]);
                    }

                    return false;
                case SerializedPropertyType.Vector4:
                    var v4 = p.vector4Value;
                    if (Controls.Floats("Vector4", label, path, v4.x, v4.y, v4.z, v4.w) is float[] f4)
                    {
                        p.vector4Value = new Vector4(f4[0], f4[1], f4[2], f4[3]);
                    }

                    return false;
                case SerializedPropertyType.Generic:
                    break;
                // Any other property type, such as Rect, Bounds, Quaternion or AnimationCurve, is
                // only printed with its type name here and takes no input; Unity draws an editable
                // field for it.
                default:
                    Controls.Show(null, label, "(" + p.type + ")");
                    return false;
            }
            bool list = IsList(p);
            p.isExpanded = Controls.Foldout(label, p.isExpanded, list ? " (size " + p.arraySize + ")" : "", path);
            if (!includeChildren || !p.isExpanded)
            {
                return p.isExpanded;
            }

            Imgui.IndentLevel++;
            try
            {
                if (list)
                {
                    var size = p.FindPropertyRelative("Array.size");
                    Field(rect, size, new GUIContent("Size"), false);
                    for (int i = 0; i < p.arraySize; i++)
                    {
                        Field(rect, p.GetArrayElementAtIndex(i), null, true);
                    }
                }
                else
                {
                    var child = p.Copy();
                    string prefix = path + ".";
                    for (bool ok = child.NextVisible(true); ok && child.propertyPath.StartsWith(prefix); ok = child.NextVisible(false))
                    {
                        Field(rect, child.Copy(), null, true);
                    }
                }
            }
            finally { Imgui.IndentLevel--; }
            return false;
        }

        /// <summary>The default inspector: every visible serialized field, written back.</summary>
        internal static bool DrawDefault(SerializedObject so)
        {
            so.Update();
            var it = so.GetIterator();
            for (bool enter = true; it.NextVisible(enter); enter = false)
            {
                Layout(it.Copy(), null, true, null);
            }
            return so.ApplyModifiedProperties();
        }
    }
}
