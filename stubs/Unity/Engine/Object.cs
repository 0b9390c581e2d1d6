// Stand-in for the Unity engine API (UnityEngine.Object, Component, Behaviour, MonoBehaviour, ScriptableObject): plain
// working behaviour for the mod tools' editor code. Unity's messages (Awake, OnEnable, OnValidate, ...) are never
// declared here; they are found and called by reflection, as Unity does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal static readonly List<WeakReference<Object>> Live = new List<WeakReference<Object>>();
        private string _name;
        internal bool _destroyed;

        public Object()
        {
            lock (Live)
            {
                Live.Add(new WeakReference<Object>(this));
            }
        }

        public string name { get => this.GetName(); set => this.SetName(value); }

        internal virtual string GetName() => _name ?? string.Empty;

        internal virtual void SetName(string value) => _name = value;

        /// <summary>Destroyed objects compare equal to null, as in Unity.</summary>
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;

        public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && _destroyed);

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => $"{this.name} ({this.GetType().FullName})";

        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!IsNull(obj))
            {
                obj.OnDestroyObject();
            }
        }

        internal virtual void OnDestroyObject()
        {
            CallMessage(this, "OnDisable");
            CallMessage(this, "OnDestroy");
            _destroyed = true;
        }

        /// <summary>Sends a Unity message (most derived declaration, any access) if the object's type declares it.</summary>
        internal static bool CallMessage(object target, string method, params object[] args)
        {
            MethodInfo m = FindMessage(target?.GetType(), method, args.Length);
            if (m == null)
            {
                return false;
            }

            InvokeMessage(m, target, args);
            return true;
        }

        /// <summary>The most derived declaration (any access) of a message with that many parameters on type or its bases, or null.</summary>
        internal static MethodInfo FindMessage(Type type, string method, int argCount)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == argCount);
                if (m != null)
                {
                    return m;
                }
            }

            return null;
        }

        /// <summary>Invokes a message; an exception out of it is logged, as Unity logs a failing message and goes on.</summary>
        internal static void InvokeMessage(MethodInfo m, object target, object[] args)
        {
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;

        internal override string GetName() => _gameObject != null ? _gameObject.name : base.GetName();

        internal override void SetName(string value)
        {
            if (_gameObject != null)
            {
                _gameObject.name = value;
            }
            else
            {
                base.SetName(value);
            }
        }

        internal override void OnDestroyObject()
        {
            if (this is Transform && _gameObject != null && !_gameObject._destroyed)
            {
                Debug.LogError("Destroying the transform component is not permitted.");
                return;
            }

            base.OnDestroyObject();
            _gameObject?._components.Remove(this);
        }

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField]
        [HideInInspector]
        private bool m_Enabled = true;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        /// <summary>Runs the constructor, then Awake and OnEnable.</summary>
        public static ScriptableObject CreateInstance(Type type)
        {
            if (type == null || type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Debug.LogError($"Instance of {type?.FullName} couldn't be created.");
                return null;
            }

            ScriptableObject so = Construct(type);
            CallMessage(so, "Awake");
            CallMessage(so, "OnEnable");
            return so;
        }

        /// <summary>Searches the loaded assemblies by full type name (then by plain name); null if unknown.</summary>
        public static ScriptableObject CreateInstance(string className)
        {
            Type type = FindType(className, typeof(ScriptableObject));
            if (type == null)
            {
                Debug.LogWarning($"Instance of {className} couldn't be created because there is no script with that name.");
                return null;
            }

            return CreateInstance(type);
        }

        /// <summary>The constructor only (the GUI half uses it for editors that need their target before OnEnable).</summary>
        internal static ScriptableObject Construct(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);

        internal static Type FindType(string name, Type baseType)
        {
            Type[] types = AppDomain.CurrentDomain.GetAssemblies().SelectMany(SafeTypes).Where(baseType.IsAssignableFrom).ToArray();
            return types.FirstOrDefault(t => t.FullName == name) ?? types.FirstOrDefault(t => t.Name == name);
        }

        internal static Type[] SafeTypes(Assembly a)
        {
            try
            {
                return a.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }
    }
}
