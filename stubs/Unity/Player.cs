// Stand-in for the Unity player: wakes the scene the example built, runs frames at a fixed step
// (1/60 s) and reads one input command a line (hover, click, rclick, type, select, slide, key, wait,
// show, quit) from standard input or a script file, running one frame after each.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>A component that tells `show` what it displays.</summary>
    public interface IShowState { string ShowState(); }

    public static class Player
    {
        public static bool Running { get; private set; }
        internal static readonly List<GameObject> _roots = new List<GameObject>();
        internal static readonly List<Object> _destroyQueue = new List<Object>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float at)> _invokes = new List<(MonoBehaviour, string, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        static TextReader _input;
        static GameObject _hovered;
        public static TextWriter Out = Console.Out;

        /// <summary>Runs the program: reads commands from the file in args[0], else standard input.</summary>
        public static void Run(string[] args)
        {
            Run(args.Length > 0 ? new StreamReader(args[0]) : Console.In);
        }

        public static void Run(TextReader input)
        {
            _input = input;
            Wake();
            Frame(null);
            string line;
            while ((line = ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line == "quit") break;
                Command(line);
            }
            Out.Flush();
        }

        /// <summary>An asset that is not in the scene (its scene is invalid), for Instantiate.</summary>
        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            _roots.Remove(go);
            go._prefab = true;
            return go;
        }

        /// <summary>The next input line, for the commands and for the file dialog.</summary>
        internal static string ReadLine() { return _input == null ? null : _input.ReadLine(); }

        /// <summary>Wakes every object made before the player started, as a loaded scene: all Awake, then all OnEnable.</summary>
        public static void Wake()
        {
            // Unity makes no EventSystem by itself at run time; this stub adds one when none
            // exists, so the pointer and selection commands always find EventSystem.current.
            if (EventSystem.current == null) new GameObject("EventSystem").AddComponent<EventSystem>();
            Running = true;
            var all = _roots.ToList().SelectMany(r => r.Subtree(false)).SelectMany(g => g._components.OfType<Behaviour>()).ToList();
            foreach (var b in all)
                if (!b._awoken && b.gameObject.activeInHierarchy) { b._awoken = true; Call(b, "Awake"); }
            foreach (var b in all) b.Refresh();
        }

        static IEnumerable<Behaviour> Live()
        {
            return _roots.ToList().SelectMany(r => r.Subtree(false)).SelectMany(g => g._components.ToList().OfType<Behaviour>());
        }

        /// <summary>One frame: Start for new scripts, the UI events of this frame, Update, coroutines, Invoke, Destroy.</summary>
        public static void Frame(Action uiEvents)
        {
            Time.frameCount++;
            Time.time = Time.frameCount * Time.deltaTime;
            foreach (var b in Live().ToList())
                if (b._enabledDelivered && !b._started) { b._started = true; Call(b, "Start"); }
            if (uiEvents != null) Guard(uiEvents);
            foreach (var b in Live().ToList())
                if (b._enabledDelivered && b._started && !b._destroyed) Call(b, "Update");
            foreach (var c in _coroutines.ToList()) Step(c);
            _coroutines.RemoveAll(c => c._done);
            foreach (var inv in _invokes.Where(i => i.at <= Time.time).ToList())
            {
                _invokes.Remove(inv);
                if (inv.owner) Call(inv.owner, inv.method);
            }
            foreach (var o in _destroyQueue.ToList()) DestroyNow(o);
            _destroyQueue.Clear();
            Input._up.Clear();
            Input._up.UnionWith(Input._down);
            Input._down.Clear();
        }

        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Debug.LogException(e);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (_methods)
            {
                if (_methods.TryGetValue((type, name), out var m)) return m;
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().All(p => p.IsOptional));
                return _methods[(type, name)] = m;
            }
        }

        internal static void Call(Behaviour b, string method)
        {
            var m = FindMethod(b.GetType(), method);
            if (m == null) return;
            Guard(() =>
            {
                try { m.Invoke(b, m.GetParameters().Select(p => p.DefaultValue).ToArray()); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            });
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var c = new Coroutine { _owner = owner, _name = name };
            c._stack.Push(routine);
            _coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name)
        {
            foreach (var c in _coroutines.Where(c => c._owner == (object)owner && (name == null || c._name == name))) c._done = true;
        }

        static void Step(Coroutine c)
        {
            while (!c._done)
            {
                if (!c._owner || !c._owner.gameObject.activeInHierarchy) { c._done = true; return; }
                if (c._wait != null && !c._wait()) return;
                c._wait = null;
                var top = c._stack.Peek();
                bool moved = false;
                Guard(() => moved = top.MoveNext());
                if (!moved)
                {
                    c._stack.Pop();
                    if (c._stack.Count == 0) c._done = true;
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator nested) { c._stack.Push(nested); continue; }
                int frame = Time.frameCount;
                if (cur is WaitForSeconds w) { float at = Time.time + w._seconds; c._wait = () => Time.time >= at - 1e-4f; }
                else if (cur is AsyncOperation op) c._wait = () => op.isDone;
                else if (cur is Coroutine other) c._wait = () => other._done;
                else c._wait = () => Time.frameCount > frame;
                return;
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay)
        {
            _invokes.Add((owner, method, Time.time + delay));
        }

        internal static void DestroyNow(Object o)
        {
            if (o._destroyed) return;
            if (o is GameObject go)
            {
                foreach (var child in go.transform._children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go._components.ToList()) DestroyNow(c);
                var p = go.transform._parent;
                if (p != null) p._children.Remove(go.transform); else _roots.Remove(go);
                go._destroyed = true;
            }
            else if (o is Component c)
            {
                if (c is Behaviour b && b._enabledDelivered)
                {
                    b._enabledDelivered = false;
                    Call(b, "OnDisable");
                }
                if (c is Behaviour b2 && b2._awoken) Call(b2, "OnDestroy");
                c._destroyed = true;
                c._gameObject._components.Remove(c);
                StopCoroutines(c as MonoBehaviour, null);
            }
            else o._destroyed = true;
            lock (Object._all) Object._all.Remove(o);
        }

        // ---------------------------------------------------------------- input commands

        /// <summary>Finds PATH: a name anywhere in the scene, or a "/" path whose segments are names or child indexes.</summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Split('/');
            GameObject cur = null;
            if (int.TryParse(parts[0], out int ri) && ri < _roots.Count) cur = _roots[ri];
            else
            {
                var all = _roots.ToList().SelectMany(r => r.Subtree(true)).Where(g => g.name == parts[0]).ToList();
                cur = all.FirstOrDefault(g => g.activeInHierarchy) ?? all.FirstOrDefault();
            }
            for (int i = 1; i < parts.Length && cur != null; i++)
            {
                var children = cur.transform._children;
                if (int.TryParse(parts[i], out int ci)) cur = ci < children.Count ? children[ci].gameObject : null;
                else cur = children.Select(c => c.gameObject).FirstOrDefault(g => g.name == parts[i]);
            }
            return cur;
        }

        static GameObject Target(string path, bool mustBeActive = true)
        {
            var go = Find(path);
            if (go == null) { Out.WriteLine("no such object: " + path); return null; }
            if (mustBeActive && !go.activeInHierarchy) { Out.WriteLine("not active: " + path); return null; }
            return go;
        }

        public static void Command(string line)
        {
            string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string cmd = words[0];
            string path = words.Length > 1 ? words[1] : null;
            string rest = words.Length > 2 ? words[2] : "";
            Action events = null;
            switch (cmd)
            {
                case "hover":
                    { var go = path == null ? null : Target(path); events = () => Hover(go); }
                    break;
                case "click":
                case "rclick":
                    {
                        var go = path == null ? _hovered : Target(path);
                        if (path != null && go == null) break;
                        bool right = cmd == "rclick";
                        Input._down.Add(right ? KeyCode.Mouse1 : KeyCode.Mouse0);
                        events = () => { if (go != null) { Hover(go); Click(go, right); } };
                    }
                    break;
                case "type":
                    {
                        var go = Target(path);
                        var field = go == null ? null : go.GetComponent<TMP_InputField>();
                        if (field == null) { if (go != null) Out.WriteLine("no input field: " + path); break; }
                        events = () => { EventSystem.current.SetSelectedGameObject(go); field.text = rest; field.EndEdit(); };
                    }
                    break;
                case "select":
                    {
                        var go = Target(path);
                        var dd = go == null ? null : go.GetComponent<TMP_Dropdown>();
                        if (dd == null) { if (go != null) Out.WriteLine("no dropdown: " + path); break; }
                        events = () => dd.value = int.Parse(rest, CultureInfo.InvariantCulture);
                    }
                    break;
                case "slide":
                    {
                        var go = Target(path);
                        if (go == null) break;
                        float v = float.Parse(rest, CultureInfo.InvariantCulture);
                        var s = go.GetComponent<Slider>();
                        var sb = go.GetComponent<Scrollbar>();
                        if (s != null) events = () => s.value = v;
                        else if (sb != null) events = () => sb.value = v;
                        else Out.WriteLine("no slider: " + path);
                    }
                    break;
                case "key":
                    if (Enum.TryParse(path, out KeyCode k)) Input._down.Add(k);
                    else Out.WriteLine("no such key: " + path);
                    break;
                case "wait":
                    {
                        int frames = (int)Math.Round(float.Parse(path, CultureInfo.InvariantCulture) / Time.deltaTime);
                        for (int i = 1; i < frames; i++) Frame(null);
                    }
                    break;
                case "show":
                    {
                        var go = path == null ? null : Target(path, false);
                        if (path != null && go == null) break;
                        var sb = new StringBuilder();
                        foreach (var r in go != null ? new List<GameObject> { go } : _roots.ToList()) Show(r, 0, sb);
                        Out.Write(sb.ToString());
                    }
                    break;
                default:
                    Out.WriteLine("unknown command: " + cmd);
                    break;
            }
            Frame(events);
            Out.Flush();
        }

        static List<GameObject> Chain(GameObject go)
        {
            var list = new List<GameObject>();
            for (var t = go == null ? null : go.transform; t != null; t = t._parent) list.Add(t.gameObject);
            return list;
        }

        static void Hover(GameObject go)
        {
            if (go == _hovered) return;
            var oldChain = Chain(_hovered);
            var newChain = Chain(go);
            var data = new PointerEventData(EventSystem.current);
            foreach (var g in oldChain.Where(g => g && !newChain.Contains(g)))
                foreach (var h in g._components.OfType<IPointerExitHandler>().ToList()) h.OnPointerExit(data);
            _hovered = go;
            if (go != null) Input.mousePosition = go.transform.position;
            foreach (var g in newChain.Where(g => !oldChain.Contains(g)))
                foreach (var h in g._components.OfType<IPointerEnterHandler>().ToList()) h.OnPointerEnter(data);
        }

        static void Click(GameObject go, bool right)
        {
            var es = EventSystem.current;
            if (!right) es.SetSelectedGameObject(go);
            var data = new PointerEventData(es) { button = right ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left };
            for (var t = go.transform; t != null; t = t._parent)
            {
                var handlers = t.gameObject._components.OfType<IPointerClickHandler>().ToList();
                if (handlers.Count == 0) continue;
                foreach (var h in handlers) h.OnPointerClick(data);
                break;
            }
        }

        static void Show(GameObject go, int depth, StringBuilder sb)
        {
            if (!go.activeInHierarchy) return;
            sb.Append(new string(' ', depth * 2)).Append(go.name);
            var t = go.transform;
            if (t.localPosition.x != 0 || t.localPosition.y != 0) sb.Append("  [pos ").Append(t.localPosition).Append(']');
            if (t.localScale.x != 1 || t.localScale.y != 1) sb.Append("  [scale ").Append(t.localScale).Append(']');
            foreach (var c in go._components)
            {
                string s = (c as IShowState)?.ShowState();
                if (!string.IsNullOrEmpty(s)) sb.Append("  ").Append(s);
            }
            sb.AppendLine();
            foreach (Transform child in go.transform) Show(child.gameObject, depth + 1, sb);
        }
    }
}
