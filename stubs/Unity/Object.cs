// Stand-in for the Unity engine's object model: UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, RectTransform and SceneManagement.Scene. It keeps the hierarchy, the
// lifecycle (Awake, OnEnable, OnDisable, Start, Update, OnDestroy), coroutines, Invoke, Destroy and
// Instantiate as Unity does; the player loop in Player.cs drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal bool _valid;
        public bool IsValid() { return _valid; }
    }
}

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;
        private string _name = "";
        internal static readonly HashSet<Object> _all = new HashSet<Object>(ReferenceEqualityComparer.Instance);

        public Object() { lock (_all) _all.Add(this); }

        public virtual string name { get { return _name; } set { _name = value ?? ""; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : (other == null && IsNull(this)); }
        public override int GetHashCode() { return base.GetHashCode(); }
        /// <summary>
        /// ToString gives the bare name in this stub, while Unity's gives the name followed by the
        /// type in parentheses.
        /// </summary>
        public override string ToString() { return name; }

        public static void Destroy(Object obj) { if (!IsNull(obj)) Player._destroyQueue.Add(obj); }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Player.DestroyNow(obj); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject src = original is GameObject g ? g : (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = Cloner.CloneHierarchy(src, parent, map);
            copy.name = src.name + "(Clone)";
            Cloner.CopyFields(map);
            copy.RefreshActive();
            return (T)map[original];
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Every live object of the type is returned here, including inactive ones and those
            // under prefab roots, while Unity's FindObjectsOfType leaves out objects that are
            // inactive or not in a scene.
            lock (_all) return _all.OfType<T>().Where(o => !o._destroyed).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _prefab;
        internal Transform _transform;
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            _transform = new Transform();
            Attach(_transform);
            Player._roots.Add(this);
        }

        internal void Attach(Component c) { c._gameObject = this; _components.Add(c); }

        public Transform transform { get { return _transform; } }
        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (!_activeSelf || _destroyed) return false;
                Transform p = _transform._parent;
                return p == null ? !_prefab : p.gameObject.activeInHierarchy;
            }
        }
        public Scene scene { get { return new Scene { _valid = !_prefab && !_destroyed }; } }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            RefreshActive();
        }

        /// <summary>Delivers Awake/OnEnable/OnDisable to this subtree after its active state changed.</summary>
        internal void RefreshActive()
        {
            if (!Player.Running) return;
            foreach (var go in Subtree(true).ToList())
                foreach (var c in go._components.ToList())
                    (c as Behaviour)?.Refresh();
        }

        internal IEnumerable<GameObject> Subtree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in _transform._children.ToList())
                foreach (var g in child.gameObject.Subtree(includeInactive)) yield return g;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) || type == typeof(Transform))
            {
                if (type == typeof(RectTransform) && !(_transform is RectTransform))
                {
                    var rt = new RectTransform();
                    rt.CopyFrom(_transform);
                    _components[_components.IndexOf(_transform)] = rt;
                    rt._gameObject = this;
                    _transform._destroyed = true;
                    _transform = rt;
                }
                return _transform;
            }
            var c = (Component)Activator.CreateInstance(type);
            Attach(c);
            Serialization.FillDefaults(c);
            if (c is Behaviour b) b.Refresh();
            return c;
        }

        public T GetComponent<T>() { return _components.OfType<T>().FirstOrDefault(); }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            foreach (var go in Subtree(includeInactive))
                foreach (var c in go._components.OfType<T>()) return c;
            return default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Subtree(includeInactive).SelectMany(go => go._components.OfType<T>()).ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;
        public GameObject gameObject { get { if (_destroyed) throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it."); return _gameObject; } }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        internal bool _awoken, _enabledDelivered, _started;

        public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }

        internal void Refresh()
        {
            if (!Player.Running || _destroyed) return;
            bool active = _gameObject.activeInHierarchy;
            if (active && !_awoken)
            {
                _awoken = true;
                Player.Call(this, "Awake");
                active = _gameObject.activeInHierarchy;
            }
            bool should = active && _enabled && !_destroyed;
            if (should && !_enabledDelivered)
            {
                _enabledDelivered = true;
                Player.Call(this, "OnEnable");
            }
            else if (!should && _enabledDelivered)
            {
                _enabledDelivered = false;
                if (!active && this is MonoBehaviour mb) Player.StopCoroutines(mb, null);
                Player.Call(this, "OnDisable");
            }
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour _owner;
        internal string _name;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal Func<bool> _wait;
        internal bool _done;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Player.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return Player.StartCoroutine(this, (IEnumerator)m.Invoke(this, new[] { value }), methodName);
        }
        public void StopCoroutine(string methodName) { Player.StopCoroutines(this, methodName); }
        public void Invoke(string methodName, float time) { Player.Invoke(this, methodName, time); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            // World position here is only the sum of local positions up the parent chain, with no
            // scale applied, while Unity's Transform.position also applies each parent's rotation
            // and scale.
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }
        public Transform parent { get { return _parent; } set { SetParent(value); } }
        public int childCount { get { return _children.Count; } }
        public Transform GetChild(int index) { return _children[index]; }
        public int GetSiblingIndex() { return _parent == null ? Player._roots.IndexOf(gameObject) : _parent._children.IndexOf(this); }
        public void SetSiblingIndex(int index)
        {
            var list = _parent == null ? null : _parent._children;
            // A root object keeps its place in this stub, whereas Unity's SetSiblingIndex also
            // reorders root objects within their scene.
            if (list == null) return;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 world = position;
            if (_parent != null) _parent._children.Remove(this); else Player._roots.Remove(gameObject);
            _parent = p;
            if (p != null) { p._children.Add(this); gameObject._prefab = p.gameObject._prefab; }
            else if (!gameObject._prefab) Player._roots.Add(gameObject);
            if (worldPositionStays) position = world;
            gameObject.RefreshActive();
        }

        /// <summary>Finds a descendant by a "a/b" path of child names, inactive children included.</summary>
        public Transform Find(string path)
        {
            Transform cur = this;
            foreach (string part in path.Split('/'))
            {
                cur = cur._children.FirstOrDefault(c => c.name == part);
                if (cur == null) return null;
            }
            return cur;
        }

        public IEnumerator GetEnumerator() { return _children.ToList().GetEnumerator(); }

        /// <summary>Position, scale and, for a RectTransform, its rect.</summary>
        internal virtual void CopyLayout(Transform o)
        {
            localPosition = o.localPosition;
            localScale = o.localScale;
        }

        /// <summary>Takes o's place in the hierarchy, with its layout.</summary>
        internal void CopyFrom(Transform o)
        {
            CopyLayout(o);
            _parent = o._parent;
            _children.AddRange(o._children);
            foreach (var c in _children) c._parent = this;
            if (_parent != null) _parent._children[_parent._children.IndexOf(o)] = this;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchoredPosition;
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        internal override void CopyLayout(Transform o)
        {
            base.CopyLayout(o);
            if (o is RectTransform r)
            {
                sizeDelta = r.sizeDelta; anchoredPosition = r.anchoredPosition;
                anchorMin = r.anchorMin; anchorMax = r.anchorMax; pivot = r.pivot;
            }
        }
    }

    /// <summary>Instantiate: a deep copy whose references inside the copied hierarchy point at the copies.</summary>
    internal static class Cloner
    {
        internal static GameObject CloneHierarchy(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            Player._roots.Remove(go);
            go._activeSelf = src._activeSelf;
            go.layer = src.layer;
            map[src] = go;
            if (src.transform is RectTransform) go.AddComponent<RectTransform>();
            var t = go.transform;
            t.CopyLayout(src.transform);
            map[src.transform] = t;
            t._parent = parent;
            if (parent != null) { parent._children.Add(t); go._prefab = parent.gameObject._prefab; }
            else Player._roots.Add(go);
            foreach (var c in src._components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType());
                go.Attach(copy);
                if (c is Behaviour b) ((Behaviour)copy)._enabled = b._enabled;
                map[c] = copy;
            }
            foreach (var child in src.transform._children)
                CloneHierarchy(child.gameObject, t, map);
            return go;
        }

        internal static void CopyFields(Dictionary<Object, Object> map)
        {
            foreach (var pair in map.ToList())
            {
                if (!(pair.Key is Component) || pair.Key is Transform) continue;
                foreach (var f in Serialization.Fields(pair.Key.GetType()))
                    f.SetValue(pair.Value, Copy(f.GetValue(pair.Key), map));
            }
        }

        internal static object Copy(object v, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList l && t.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in l) nl.Add(Copy(e, map));
                return nl;
            }
            if (v is Delegate) return null;
            if ((t.IsDefined(typeof(SerializableAttribute), false) || v is Events.UnityEventBase) && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var n = Activator.CreateInstance(t);
                foreach (var f in Serialization.Fields(t)) f.SetValue(n, Copy(f.GetValue(v), map));
                return n;
            }
            // Any other reference value, such as a dictionary or an instance of a type without
            // [Serializable], ends up shared by the original and the copy, while Unity's
            // Instantiate does not carry such fields over, so there the copy keeps the value its
            // own construction gave.
            return v;
        }
    }

    /// <summary>Which fields Unity's serializer keeps, and the values it gives to empty ones.</summary>
    internal static class Serialization
    {
        static readonly Dictionary<Type, FieldInfo[]> _cache = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] Fields(Type type)
        {
            lock (_cache)
            {
                if (_cache.TryGetValue(type, out var fs)) return fs;
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly
                            && !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                            list.Add(f);
                return _cache[type] = list.ToArray();
            }
        }

        internal static void FillDefaults(object obj, int depth = 0)
        {
            if (depth > 5) return;
            foreach (var f in Fields(obj.GetType()))
            {
                if (f.GetValue(obj) != null) continue;
                Type t = f.FieldType;
                object v = null;
                if (t == typeof(string)) v = "";
                else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                else if ((t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || typeof(Events.UnityEventBase).IsAssignableFrom(t)
                    || t == typeof(AnimationCurve) || (t.IsDefined(typeof(SerializableAttribute), false) && t.IsClass))
                {
                    if (!t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                    {
                        v = Activator.CreateInstance(t);
                        if (!(v is IList)) FillDefaults(v, depth + 1);
                    }
                }
                if (v != null) f.SetValue(obj, v);
            }
        }
    }
}
