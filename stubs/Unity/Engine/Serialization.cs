// Stand-in for the Unity engine's serialization rules and object copying (used by prefabs, the asset dump and
// SerializedObject): which fields Unity serializes, and deep copies of GameObject trees.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SerializationRules
    {
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> Cache = new ConcurrentDictionary<Type, FieldInfo[]>();

        /// <summary>Serialized fields in Unity's order: base class first, declaration order.</summary>
        internal static FieldInfo[] Fields(Type type) => Cache.GetOrAdd(type, t =>
        {
            var chain = new List<Type>();
            for (Type x = t; x != null && x != typeof(object) && x != typeof(Object) && x != typeof(ValueType); x = x.BaseType)
            {
                chain.Insert(0, x);
            }

            return chain.SelectMany(x => x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .Where(IsSerialized).OrderBy(f => f.MetadataToken)).ToArray();
        });

        private static bool IsSerialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType);

        internal static bool IsSerializable(Type t) => IsLeaf(t) || IsGeneric(t) || (ElementType(t) is Type e && ElementType(e) == null && (IsLeaf(e) || IsGeneric(e)));

        /// <summary>Values Unity treats as one property (no visible children).</summary>
        internal static bool IsLeaf(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsBuiltinStruct(t);

        internal static bool IsBuiltinStruct(Type t) => t.IsValueType && t.Assembly == typeof(Object).Assembly && !t.IsEnum;

        /// <summary>[Serializable] classes and structs of the project (Unity's "Generic" properties).</summary>
        internal static bool IsGeneric(Type t) => !IsLeaf(t) && ElementType(t) == null && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract
            && !t.IsGenericTypeDefinition && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? string.Empty).StartsWith("System");

        /// <summary>Element type of T[] or List<T>, else null.</summary>
        internal static Type ElementType(Type t) => t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType()
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        internal static object NewInstance(Type t)
        {
            if (t == typeof(string))
            {
                return string.Empty;
            }

            if (ElementType(t) is Type e)
            {
                return t.IsArray ? Array.CreateInstance(e, 0) : Activator.CreateInstance(t);
            }

            if (typeof(Object).IsAssignableFrom(t))
            {
                return null;
            }

            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }
    }

    internal static class ObjectCloner
    {
        /// <summary>
        /// Copies a GameObject tree (into an existing root if given, whose children are replaced and whose components are
        /// overwritten or replaced); references to objects inside the tree point to their copies.
        /// </summary>
        internal static GameObject CloneTree(GameObject source, GameObject into, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            if (into != null)
            {
                foreach (Transform child in into.transform)
                {
                    child.gameObject.OnDestroyObject();
                }

                // The root's components of the same type (in order) are kept and overwritten, as Unity keeps an asset's
                // objects when it is saved over, so references to them (an inspector's target) stay alive.
                List<Component> old = into._components.Where(c => !(c is Transform)).ToList();
                foreach (Component c in source.Alive.Where(c => !(c is Transform)))
                {
                    Component same = old.FirstOrDefault(o => o.GetType() == c.GetType());
                    if (same != null && old.Remove(same))
                    {
                        map[c] = same;
                    }
                }

                foreach (Component c in old)
                {
                    c.OnDestroyObject();
                }
            }

            GameObject root = CreateShape(source, into, null, map);
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                if (pair.Key is Component)
                {
                    Dictionary<Object, Object> m = map;
                    CopyFields(pair.Key, pair.Value, o => o != null && m.TryGetValue(o, out Object n) ? n : o);
                }
            }

            return root;
        }

        private static GameObject CreateShape(GameObject src, GameObject into, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject dst = into ?? new GameObject(src.name);
            if (into != null)
            {
                into.name = src.name;
            }

            dst.layer = src.layer;
            dst.tag = src.tag;
            dst.SetActive(src.activeSelf);
            dst._prefabInstanceOf = src._prefabInstanceOf;
            if (parent != null)
            {
                dst.transform.SetParentInternal(parent);
            }

            map[src] = dst;
            map[src.transform] = dst.transform;
            foreach (Component c in src.Alive.Where(c => !(c is Transform)))
            {
                if (!map.ContainsKey(c))
                {
                    map[c] = AddRaw(dst, c.GetType());
                }
            }

            foreach (Transform child in src.transform)
            {
                CreateShape(child.gameObject, null, dst.transform, map);
            }

            return dst;
        }

        /// <summary>Adds a component without Unity's messages (a copy, not a new component).</summary>
        internal static Component AddRaw(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = go;
            go._components.Add(c);
            return c;
        }

        internal static void CopyFields(object src, object dst, Func<Object, Object> remap)
        {
            foreach (FieldInfo f in SerializationRules.Fields(src.GetType()))
            {
                f.SetValue(dst, CopyValue(f.GetValue(src), remap));
            }
        }

        internal static object CopyValue(object v, Func<Object, Object> remap)
        {
            switch (v)
            {
                // A null value stays null in the copy here, even for a field of a [Serializable]
                // custom class, unlike Unity, whose serializer cannot store null for such a field
                // and gives the copy a new default instance instead.
                case null:
                    return null;
                case Object o:
                    return remap(o);
                case string _:
                    return v;
                case Array a:
                    Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        na.SetValue(CopyValue(a.GetValue(i), remap), i);
                    }

                    return na;
                case IList l when SerializationRules.ElementType(v.GetType()) != null:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object e in l)
                    {
                        nl.Add(CopyValue(e, remap));
                    }

                    return nl;
            }

            Type t = v.GetType();
            if (SerializationRules.IsLeaf(t) || !SerializationRules.IsGeneric(t))
            {
                return v;
            }

            // Nested [Serializable] class values are copied field by field to any depth here,
            // unlike Unity, whose serializer stops at a depth limit of ten levels.
            object copy = SerializationRules.NewInstance(t);
            CopyFields(v, copy, remap);
            return copy;
        }
    }
}
