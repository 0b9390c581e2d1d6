// Stand-in for the Unity editor API (UnityEditor.SerializedObject, SerializedProperty, SerializedPropertyType):
// properties over the target's serialized fields found by reflection (Unity's rules), read and written through to the
// live objects by field path ("a.b.Array.data[2].c"); ApplyModifiedProperties then calls the targets' OnValidate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public enum SerializedPropertyType
    {
        Generic = -1,
        Integer = 0,
        Boolean = 1,
        Float = 2,
        String = 3,
        Color = 4,
        ObjectReference = 5,
        LayerMask = 6,
        Enum = 7,
        Vector2 = 8,
        Vector3 = 9,
        Vector4 = 10,
        Rect = 11,
        ArraySize = 12,
        Character = 13,
        AnimationCurve = 14,
        Bounds = 15,
        Gradient = 16,
        Quaternion = 17,
    }

    public class SerializedObject
    {
        private readonly Object[] _targets;

        public SerializedObject(Object obj) : this(new[] { obj })
        {
        }

        public SerializedObject(Object[] objs)
        {
            if (objs == null || objs.Length == 0 || objs.Any(Object.IsNull))
            {
                throw new ArgumentException("Object at index 0 is null");
            }

            _targets = objs.ToArray();
        }

        public Object targetObject => _targets[0];
        public Object[] targetObjects => _targets.ToArray();
        internal bool Modified { get; set; }

        public SerializedProperty GetIterator() => new SerializedProperty(this, new List<string>());

        /// <summary>The property at the path, or null if the target has no such serialized field.</summary>
        public SerializedProperty FindProperty(string propertyPath) => new SerializedProperty(this, SerializedProperty.Parse(propertyPath)).Valid();

        /// <summary>Values are read live, so there is nothing to re-read.</summary>
        public void Update()
        {
        }

        /// <summary>Values were written through already; when any changed, each target gets OnValidate and is marked changed.</summary>
        public bool ApplyModifiedProperties()
        {
            bool changed = this.Modified;
            this.Modified = false;
            foreach (Object t in changed ? _targets : new Object[0])
            {
                Object.CallMessage(t, "OnValidate");
                AssetDatabase.OnModified(t);
            }

            return changed;
        }

        /// <summary>
        /// No undo is recorded by either apply method in this stub, so both do the same thing; in
        /// Unity only this variant skips registering an undo step.
        /// </summary>
        public bool ApplyModifiedPropertiesWithoutUndo() => this.ApplyModifiedProperties();
    }

    public class SerializedProperty : IEnumerable
    {
        private static readonly ConditionalWeakTable<Object, Dictionary<string, bool>> Expanded = new ConditionalWeakTable<Object, Dictionary<string, bool>>();
        private List<string> _segs;

        internal SerializedProperty(SerializedObject so, List<string> segs) => (this.serializedObject, _segs) = (so, segs);

        public SerializedObject serializedObject { get; }
        public string propertyPath => string.Join(".", _segs);
        private string Last => _segs.LastOrDefault() ?? string.Empty;
        public string name => this.Last == "Array.size" ? "size" : this.Last.StartsWith("Array.data[") ? this.Last.Substring(6) : this.Last;
        /// <summary>An array element of a class whose first serialized field is a non-empty string is named by that string, as in Unity.</summary>
        public string displayName => this.Last == "Array.size" ? "Size" : this.Last.StartsWith("Array.data[") ? this.ElementName ?? "Element " + Index(this.Last) : Nicify(this.Last);
        private string ElementName => this.value is object v && SerializationRules.IsGeneric(v.GetType()) && SerializationRules.Fields(v.GetType()).FirstOrDefault() is FieldInfo f
            && f.FieldType == typeof(string) && f.GetValue(v) is string s && s.Length > 0 ? s : null;
        public string tooltip => (this.Last.StartsWith("Array.") ? null : this.fieldInfo?.GetCustomAttribute<TooltipAttribute>(true)?.tooltip) ?? string.Empty;
        public bool isArray => this.valueType != null && SerializationRules.ElementType(this.valueType) != null;

        /// <summary>Kept per target object and path for the session.</summary>
        public bool isExpanded
        {
            get => Expanded.GetOrCreateValue(this.serializedObject.targetObject).TryGetValue(this.propertyPath, out bool e) && e;
            set => Expanded.GetOrCreateValue(this.serializedObject.targetObject)[this.propertyPath] = value;
        }

        public bool hasMultipleDifferentValues => this.serializedObject.targetObjects.Skip(1).Any(t => !Same(Get(t, _segs, out _, out _), this.value));

        public SerializedPropertyType propertyType
        {
            get
            {
                Type t = this.valueType;
                // LayerMask, AnimationCurve, Bounds and Gradient never come out of this chain, so
                // such fields are reported under another type, whereas Unity gives each of them
                // its own value.
                return this.Last == "Array.size" ? SerializedPropertyType.ArraySize
                    : t == null || SerializationRules.ElementType(t) != null ? SerializedPropertyType.Generic
                    : t == typeof(bool) ? SerializedPropertyType.Boolean
                    : t == typeof(float) || t == typeof(double) ? SerializedPropertyType.Float
                    : t == typeof(string) ? SerializedPropertyType.String
                    : t == typeof(char) ? SerializedPropertyType.Character
                    : t.IsEnum ? SerializedPropertyType.Enum
                    : t.IsPrimitive ? SerializedPropertyType.Integer
                    : t == typeof(Color) ? SerializedPropertyType.Color
                    : t == typeof(Vector2) ? SerializedPropertyType.Vector2
                    : t == typeof(Vector3) ? SerializedPropertyType.Vector3
                    : t == typeof(Vector4) ? SerializedPropertyType.Vector4
                    : t == typeof(Quaternion) ? SerializedPropertyType.Quaternion
                    : t == typeof(Rect) ? SerializedPropertyType.Rect
                    : typeof(Object).IsAssignableFrom(t) ? SerializedPropertyType.ObjectReference
                    : SerializedPropertyType.Generic;
            }
        }

        /// <summary>Unity's type name: "int", "float", "string", "bool", "Enum", "vector" (arrays), "PPtr<$T>", else the class name.</summary>
        public string type
        {
            get
            {
                Type t = this.valueType;
                return t == null ? string.Empty : t == typeof(int) ? "int" : t == typeof(float) ? "float" : t == typeof(double) ? "double" : t == typeof(bool) ? "bool"
                    : t == typeof(string) ? "string" : t.IsEnum ? "Enum" : SerializationRules.ElementType(t) != null ? "vector"
                    : typeof(Object).IsAssignableFrom(t) ? $"PPtr<${t.Name}>" : t.Name;
            }
        }

        /// <summary>The field this property comes from (for an array element: its array's field); null for Array.size.</summary>
        internal FieldInfo fieldInfo
        {
            get
            {
                Get(this.serializedObject.targetObject, _segs, out _, out FieldInfo f);
                return this.Last == "Array.size" ? null : f;
            }
        }

        /// <summary>Declared type of the value at this path (the element type for an array element); null if there is none.</summary>
        internal Type valueType
        {
            get
            {
                Get(this.serializedObject.targetObject, _segs, out Type t, out _);
                return t;
            }
        }

        /// <summary>The live value at this path; setting a different value writes it to every target.</summary>
        internal object value
        {
            get => Get(this.serializedObject.targetObject, _segs, out _, out _);
            set
            {
                if (this.Last == "Array.size")
                {
                    new SerializedProperty(this.serializedObject, _segs.Take(_segs.Count - 1).ToList()).arraySize = Convert.ToInt32(value);
                }
                else if (this.hasMultipleDifferentValues || !Same(this.value, value))
                {
                    foreach (Object t in this.serializedObject.targetObjects)
                    {
                        // Each write goes straight into the live targets, unlike Unity, where
                        // changes stay in the SerializedObject until ApplyModifiedProperties
                        // copies them to the objects.
                        Set(t, t.GetType(), _segs, 0, value);
                    }

                    this.serializedObject.Modified = true;
                }
            }
        }

        public int intValue { get => Convert.ToInt32(this.value); set => this.SetConverted(value); }
        public bool boolValue { get => Convert.ToBoolean(this.value); set => this.SetConverted(value); }
        public float floatValue { get => Convert.ToSingle(this.value); set => this.SetConverted(value); }
        public string stringValue { get => this.value?.ToString() ?? string.Empty; set => this.SetConverted(this.valueType == typeof(char) ? (value + "\0")[0] : value); }
        public Color colorValue { get => (Color)this.value; set => this.value = value; }
        public Vector2 vector2Value { get => (Vector2)this.value; set => this.value = value; }
        public Vector3 vector3Value { get => (Vector3)this.value; set => this.value = value; }
        public Vector4 vector4Value { get => (Vector4)this.value; set => this.value = value; }
        /// <summary>
        /// Read-only in this stub; Unity's quaternionValue can also be set.
        /// </summary>
        public Quaternion quaternionValue => (Quaternion)this.value;

        public Object objectReferenceValue
        {
            get => this.value as Object;
            set
            {
                if (Object.IsNull(value) || this.valueType.IsInstanceOfType(value))
                {
                    this.value = Object.IsNull(value) ? null : value;
                }
            }
        }

        public string[] enumNames => this.valueType?.IsEnum == true ? Enum.GetNames(this.valueType) : new string[0];
        public string[] enumDisplayNames => this.enumNames.Select(Nicify).ToArray();

        /// <summary>The index into enumNames (declaration order), not the numeric value.</summary>
        public int enumValueIndex
        {
            get => this.valueType?.IsEnum == true ? Array.IndexOf(Enum.GetValues(this.valueType), this.value) : -1;
            set => this.value = Enum.GetValues(this.valueType).GetValue(value);
        }

        /// <summary>Growing adds default elements (new instances for serializable classes); shrinking drops the tail.</summary>
        public int arraySize
        {
            get => this.Items()?.Count ?? 0;
            set
            {
                List<object> items = this.Items();
                items.RemoveRange(Math.Min(Math.Max(0, value), items.Count), Math.Max(0, items.Count - Math.Max(0, value)));
                // Unity instead fills new tail elements with copies of the last existing element,
                // the way InsertArrayElementAtIndex copies one in this stub.
                items.AddRange(Enumerable.Range(0, Math.Max(0, value - items.Count)).Select(_ => this.NewElement()));
                this.SetItems(items);
            }
        }

        public SerializedProperty Copy() => new SerializedProperty(this.serializedObject, _segs.ToList());

        public SerializedProperty FindPropertyRelative(string relativePropertyPath) => new SerializedProperty(this.serializedObject, _segs.Concat(Parse(relativePropertyPath)).ToList()).Valid();

        public SerializedProperty GetArrayElementAtIndex(int index) =>
            index >= 0 && index < this.arraySize ? new SerializedProperty(this.serializedObject, _segs.Append($"Array.data[{index}]").ToList()) : null;

        /// <summary>Inserts a copy of the element at the index (of the last one past the end), as Unity does.</summary>
        public void InsertArrayElementAtIndex(int index)
        {
            List<object> items = this.Items();
            object copy = items.Count == 0 ? this.NewElement() : ObjectCloner.CopyValue(items[Math.Min(index, items.Count - 1)], o => o);
            items.Insert(Math.Min(index, items.Count), copy);
            this.SetItems(items);
        }

        /// <summary>Unity's quirk: a set object reference element is only cleared by the first delete.</summary>
        public void DeleteArrayElementAtIndex(int index)
        {
            List<object> items = this.Items();
            if (index >= 0 && index < items.Count)
            {
                if (items[index] is Object o && !Object.IsNull(o))
                {
                    items[index] = null;
                }
                else
                {
                    items.RemoveAt(index);
                }

                this.SetItems(items);
            }
        }

        public bool MoveArrayElement(int srcIndex, int dstIndex)
        {
            List<object> items = this.Items();
            if (srcIndex < 0 || srcIndex >= items.Count || dstIndex < 0 || dstIndex >= items.Count)
            {
                return false;
            }

            object item = items[srcIndex];
            items.RemoveAt(srcIndex);
            items.Insert(dstIndex, item);
            this.SetItems(items);
            return true;
        }

        public void ClearArray() => this.SetItems(new List<object>());

        /// <summary>Steps to the next visible property (into the children first if asked); at the end returns false and the path is "".</summary>
        public bool NextVisible(bool enterChildren) => this.Step(enterChildren, true);

        /// <summary>The visible descendants, in order.</summary>
        public IEnumerator GetEnumerator()
        {
            SerializedProperty it = this.Copy();
            while (it.NextVisible(true) && it._segs.Count > _segs.Count && it._segs.Take(_segs.Count).SequenceEqual(_segs))
            {
                yield return it.Copy();
            }
        }

        internal SerializedProperty Valid() => _segs.Count == 0 || this.valueType != null ? this : null;

        internal static List<string> Parse(string path)
        {
            string[] parts = (path ?? string.Empty).Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            var segs = new List<string>();
            for (int i = 0; i < parts.Length; i++)
            {
                segs.Add(parts[i] == "Array" && i + 1 < parts.Length ? "Array." + parts[++i] : parts[i]);
            }

            return segs;
        }

        /// <summary>Unity's nicified names: "_dataKeys" -> "Data Keys", "m_AlwaysIncludedShaders" -> "Always Included Shaders".</summary>
        internal static string Nicify(string n)
        {
            n = n.StartsWith("<") && n.Contains('>') ? n.Substring(1, n.IndexOf('>') - 1) : n;
            n = n.StartsWith("m_") ? n.Substring(2) : n.Length > 1 && n[0] == 'k' && char.IsUpper(n[1]) ? n.Substring(1) : n.TrimStart('_');
            var sb = new StringBuilder();
            for (int i = 0; i < n.Length; i++)
            {
                char c = n[i] == '_' ? ' ' : n[i];
                bool wordStart = i > 0 && ((char.IsUpper(c) && (char.IsLower(n[i - 1]) || char.IsDigit(n[i - 1]) || (i + 1 < n.Length && char.IsLower(n[i + 1]) && char.IsUpper(n[i - 1]))))
                    || (char.IsDigit(c) && !char.IsDigit(n[i - 1])));
                if (wordStart && sb.Length > 0 && sb[sb.Length - 1] != ' ')
                {
                    sb.Append(' ');
                }

                sb.Append(sb.Length == 0 ? char.ToUpperInvariant(c) : c);
            }

            return sb.ToString().Trim();
        }

        private static int Index(string seg) => int.Parse(seg.Substring(11, seg.Length - 12));

        private static bool Same(object a, object b) => Equals(a, b)
            || (a is IList la && b is IList lb && la.Count == lb.Count && la.Cast<object>().SequenceEqual(lb.Cast<object>()));

        private void SetConverted(object v)
        {
            Type t = this.valueType;
            this.value = t == null || t.IsInstanceOfType(v) ? v : t.IsEnum ? Enum.ToObject(t, v) : Convert.ChangeType(v, t);
        }

        private object NewElement()
        {
            Type e = SerializationRules.ElementType(this.valueType);
            return SerializationRules.NewInstance(e) ?? (e.IsValueType ? Activator.CreateInstance(e) : null);
        }

        private List<object> Items() => (this.value as IEnumerable)?.Cast<object>().ToList();

        private void SetItems(List<object> items)
        {
            Type t = this.valueType, e = SerializationRules.ElementType(t);
            IList list = t.IsArray ? Array.CreateInstance(e, items.Count) : (IList)Activator.CreateInstance(t);
            for (int i = 0; i < items.Count; i++)
            {
                if (t.IsArray)
                {
                    list[i] = items[i];
                }
                else
                {
                    list.Add(items[i]);
                }
            }

            this.value = list;
        }

        private bool Step(bool enter, bool visible)
        {
            List<string> children = enter || _segs.Count == 0 ? this.Children(visible) : new List<string>();
            if (children.Count > 0)
            {
                _segs = _segs.Append(children[0]).ToList();
                return true;
            }

            for (List<string> cur = _segs; cur.Count > 0; cur = cur.Take(cur.Count - 1).ToList())
            {
                List<string> parent = cur.Take(cur.Count - 1).ToList();
                List<string> siblings = new SerializedProperty(this.serializedObject, parent).Children(visible);
                int i = siblings.IndexOf(cur[cur.Count - 1]);
                if (i >= 0 && i + 1 < siblings.Count)
                {
                    _segs = parent.Append(siblings[i + 1]).ToList();
                    return true;
                }
            }

            _segs = new List<string>();
            return false;
        }

        /// <summary>Child segments: an array's "Array.size" and "Array.data[i]", a serializable class's fields, the target's fields.</summary>
        private List<string> Children(bool visible)
        {
            object v = Get(this.serializedObject.targetObject, _segs, out Type t, out _);
            if (t == null || this.Last == "Array.size")
            {
                return new List<string>();
            }

            if (SerializationRules.ElementType(t) != null)
            {
                return Enumerable.Range(0, (v as ICollection)?.Count ?? 0).Select(i => $"Array.data[{i}]").Prepend("Array.size").ToList();
            }

            // At the root only the target's serialized fields are listed, so iteration never
            // yields the m_Script property that Unity shows first for a MonoBehaviour or
            // ScriptableObject.
            return _segs.Count > 0 && !SerializationRules.IsGeneric(t) ? new List<string>()
                : SerializationRules.Fields(_segs.Count == 0 ? v.GetType() : t).Where(f => !visible || !f.IsDefined(typeof(HideInInspector), true)).Select(f => f.Name).ToList();
        }

        /// <summary>Reads the value at a path; type is the declared type there (null when the path does not exist).</summary>
        internal static object Get(object root, List<string> segs, out Type type, out FieldInfo field)
        {
            object v = root;
            type = root.GetType();
            field = null;
            foreach (string seg in segs)
            {
                if (!Child(v, type, seg, out v, out type, out FieldInfo f))
                {
                    type = null;
                    return null;
                }

                field = f ?? field;
            }

            return v;
        }

        private static bool Child(object v, Type t, string seg, out object value, out Type type, out FieldInfo field)
        {
            (value, type, field) = (null, null, null);
            Type e = SerializationRules.ElementType(t);
            if (seg.StartsWith("Array."))
            {
                var list = v as IList;
                int i = seg == "Array.size" ? -1 : Index(seg);
                if (e == null || (i >= 0 && (list == null || i >= list.Count)))
                {
                    return false;
                }

                (value, type) = i < 0 ? (list?.Count ?? 0, typeof(int)) : (list[i], e);
                return true;
            }

            field = v == null || (!(v is Object) && !SerializationRules.IsGeneric(t)) ? null
                : SerializationRules.Fields(v is Object ? v.GetType() : t).FirstOrDefault(f => f.Name == seg);
            if (field == null)
            {
                return false;
            }

            value = field.GetValue(v);
            type = field.FieldType;
            if (value == null && (SerializationRules.IsGeneric(type) || SerializationRules.ElementType(type) != null))
            {
                // Unity never holds null for these: create the value, as its serializer would.
                field.SetValue(v, value = SerializationRules.NewInstance(type));
            }

            return true;
        }

        /// <summary>Writes value at segs[i..] inside container and writes changed structs back up the path.</summary>
        private static object Set(object container, Type t, List<string> segs, int i, object value)
        {
            Child(container, t, segs[i], out object child, out Type ct, out FieldInfo f);
            object newChild = i == segs.Count - 1 ? value : Set(child, ct, segs, i + 1, value);
            if (segs[i].StartsWith("Array."))
            {
                ((IList)container)[Index(segs[i])] = newChild;
            }
            else
            {
                f.SetValue(container, newChild);
            }

            return container;
        }
    }
}
