// Stand-in for the Unity engine API (UnityEngine.GameObject, Transform, SceneManagement.Scene): plain working hierarchy,
// components and TRS maths for the mod tools' editor code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal SceneData _scene;
        internal string _prefabInstanceOf;
        private bool _active = true;

        public GameObject(string name) : this(name, Type.EmptyTypes)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            this.transform = new Transform { _gameObject = this };
            _components.Add(this.transform);
            _scene = SceneData.Active;
            _scene.Add(this);
            foreach (Type t in components ?? Type.EmptyTypes)
            {
                this.AddComponent(t);
            }
        }

        public Transform transform { get; }
        /// <summary>
        /// Any int is kept here, unlike Unity, which logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here, unlike Unity, which throws when the tag is not defined in
        /// the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && (this.transform.parent == null || this.transform.parent.gameObject.activeInHierarchy);
        public Scene scene => new Scene(this.transform.root.gameObject._scene);
        internal IEnumerable<Component> Alive => _components.Where(c => !c._destroyed);

        public void SetActive(bool value) => _active = value;

        public T AddComponent<T>() where T : Component => (T)this.AddComponent(typeof(T));

        /// <summary>Adds the component (no messages: in edit mode Unity sends none to ordinary scripts).</summary>
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
            {
                return this.transform;
            }

            // RequireComponent and DisallowMultipleComponent are not honored here, unlike Unity,
            // which adds required components first and refuses a second copy of a disallowed one.
            var c = (Component)Activator.CreateInstance(componentType, true);
            c._gameObject = this;
            _components.Add(c);
            return c;
        }

        public T GetComponent<T>() => this.Alive.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => this.Alive.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => this.Alive.OfType<T>().ToArray();
        public T[] GetComponentsInChildren<T>() => this.GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            this.Collect(result, includeInactive);
            return result.ToArray();
        }

        private void Collect<T>(List<T> result, bool includeInactive)
        {
            if (includeInactive || this.activeInHierarchy)
            {
                result.AddRange(this.Alive.OfType<T>());
                foreach (Transform child in this.transform)
                {
                    child.gameObject.Collect(result, includeInactive);
                }
            }
        }

        internal override void OnDestroyObject()
        {
            foreach (Transform child in this.transform)
            {
                child.gameObject.OnDestroyObject();
            }

            foreach (Component c in _components.Where(c => !(c is Transform)).ToList())
            {
                c.OnDestroyObject();
            }

            this.transform.SetParentInternal(null);
            _scene?.Remove(this);
            _destroyed = true;
            this.transform._destroyed = true;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> _children = new List<Transform>();
        private Transform _parent;

        [SerializeField]
        private Quaternion m_LocalRotation = Quaternion.identity;

        [SerializeField]
        private Vector3 m_LocalPosition;

        [SerializeField]
        private Vector3 m_LocalScale = Vector3.one;

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Transform parent { get => _parent; set => this.SetParent(value, true); }
        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => _children.Count;
        public Vector3 up => this.rotation * Vector3.up;

        public Vector3 position
        {
            get => _parent == null ? this.localPosition : _parent.TransformPoint(this.localPosition);
            set => this.localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? this.localRotation : _parent.rotation * this.localRotation;
            set => this.localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = this.localRotation * Vector3.Scale(this.localScale, p) + this.localPosition;
            return _parent == null ? local : _parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(this.localRotation) * ((_parent == null ? p : _parent.InverseTransformPoint(p)) - this.localPosition);
            Vector3 s = this.localScale;
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }

        public void LookAt(Transform target, Vector3 worldUp)
        {
            Vector3 dir = target.position - this.position;
            if (dir.magnitude > 0)
            {
                this.rotation = Quaternion.LookRotation(dir, worldUp);
            }
        }

        /// <summary>With worldPositionStays the world position and rotation are kept, else the local ones.</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            // Only the world position and rotation are restored, so localScale stays as it was,
            // unlike Unity, which also adjusts localScale to keep the world scale.
            Vector3 pos = this.position;
            Quaternion rot = this.rotation;
            this.SetParentInternal(p);
            if (worldPositionStays)
            {
                this.position = pos;
                this.rotation = rot;
            }
        }

        /// <summary>Moves the object under p (null: a root of the scene its old root was in).</summary>
        internal void SetParentInternal(Transform p)
        {
            if (p == _parent)
            {
                return;
            }

            SceneData scene = this.root.gameObject._scene;
            if (_parent != null)
            {
                _parent._children.Remove(this);
            }
            else
            {
                scene?.Remove(this.gameObject);
            }

            _parent = p;
            if (p != null)
            {
                p._children.Add(this);
            }
            else if (!this.gameObject._destroyed)
            {
                this.gameObject._scene = scene ?? SceneData.Active;
                this.gameObject._scene.Add(this.gameObject);
            }
        }

        /// <summary>A descendant by path of child names ("A/B").</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t?._children.FirstOrDefault(c => c.name == part);
            }

            return t;
        }

        public Transform GetChild(int index) => _children[index];
        /// <summary>
        /// A root gives 0 here, unlike Unity, where it gives its index among the scene's root
        /// objects.
        /// </summary>
        public int GetSiblingIndex() => _parent == null ? 0 : _parent._children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            // A root is left where it is, unlike Unity, which reorders the scene's root objects.
            if (_parent != null)
            {
                _parent._children.Remove(this);
                _parent._children.Insert(Math.Max(0, Math.Min(index, _parent._children.Count)), this);
            }
        }

        public IEnumerator GetEnumerator() => _children.ToList().GetEnumerator();
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>The root objects of one scene: the open scene, a prefab or model asset, a loaded prefab contents copy.</summary>
    internal sealed class SceneData
    {
        private static SceneData _active;
        private readonly List<GameObject> _roots = new List<GameObject>();

        internal SceneData(string path) => this.Path = path;

        internal static SceneData Active { get => _active ??= new SceneData(string.Empty); set => _active = value; }
        internal string Path { get; set; }
        internal bool IsAsset { get; set; }
        internal IEnumerable<GameObject> Roots => _roots.Where(g => !g._destroyed).ToList();

        internal void Add(GameObject go)
        {
            if (!_roots.Contains(go))
            {
                _roots.Add(go);
            }
        }

        internal void Remove(GameObject go) => _roots.Remove(go);
    }

    public struct Scene
    {
        private readonly SceneData _data;

        internal Scene(SceneData data) => _data = data;

        public GameObject[] GetRootGameObjects() => _data?.Roots.ToArray() ?? new GameObject[0];
    }
}
