// Stand-in for UnityEngine.Events (UnityEvent with persistent listeners, as the inspector wires them,
// and runtime listeners) and UnityEngine.EventSystems (EventSystem.current, PointerEventData and the
// pointer handler interfaces).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using TMPro;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>One inspector wiring: a target's method, with a static argument or the event's own arguments.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public bool hasArgument;
        public object argument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentCall> m_Calls = new List<PersistentCall>();

        /// <summary>Wires target.method as the inspector does; the event passes its own arguments.</summary>
        public void AddPersistentListener(Object target, string methodName)
        {
            m_Calls.Add(new PersistentCall { target = target, methodName = methodName });
        }

        /// <summary>Wires target.method with a static argument, as the inspector does.</summary>
        public void AddPersistentListener(Object target, string methodName, object argument)
        {
            m_Calls.Add(new PersistentCall { target = target, methodName = methodName, hasArgument = true, argument = argument });
        }

        protected void InvokePersistent(object[] args)
        {
            foreach (var call in m_Calls.ToList())
            {
                if (!call.target) continue;
                object[] pass = call.hasArgument ? new[] { call.argument } : args;
                var methods = call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .Where(m => m.Name == call.methodName).ToList();
                MethodInfo method = methods.FirstOrDefault(m => Fits(m, pass));
                if (method == null && !call.hasArgument) { method = methods.FirstOrDefault(m => m.GetParameters().Length == 0); pass = new object[0]; }
                if (method == null) throw new MissingMethodException(call.target.GetType().Name, call.methodName);
                try { method.Invoke(call.target, pass); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }

        static bool Fits(MethodInfo m, object[] args)
        {
            var ps = m.GetParameters();
            if (ps.Length != args.Length) return false;
            for (int i = 0; i < ps.Length; i++)
                if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i])) return false;
            return true;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { (_listeners ??= new List<UnityAction>()).Add(call); }
        public void RemoveAllListeners() { _listeners?.Clear(); }
        public void Invoke()
        {
            InvokePersistent(new object[0]);
            if (_listeners != null) foreach (var l in _listeners.ToList()) l();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { (_listeners ??= new List<UnityAction<T0>>()).Add(call); }
        public void RemoveAllListeners() { _listeners?.Clear(); }
        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            if (_listeners != null) foreach (var l in _listeners.ToList()) l(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0, T1>> _listeners = new List<UnityAction<T0, T1>>();
        public void AddListener(UnityAction<T0, T1> call) { (_listeners ??= new List<UnityAction<T0, T1>>()).Add(call); }
        public void RemoveAllListeners() { _listeners?.Clear(); }
        public void Invoke(T0 arg0, T1 arg1)
        {
            InvokePersistent(new object[] { arg0, arg1 });
            if (_listeners != null) foreach (var l in _listeners.ToList()) l(arg0, arg1);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// The event system passed in is ignored in this stub, unlike Unity, whose BaseEventData
        /// keeps it for later use.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public InputButton button;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; private set; }
        public GameObject currentSelectedGameObject { get; private set; }

        /// <summary>
        /// In this stub the most recently constructed EventSystem becomes current at once, whatever
        /// its enabled state, whereas Unity picks current from the event systems that are enabled.
        /// </summary>
        public EventSystem() { current = this; }

        /// <summary>Deselects the old object (an input field loses focus) and selects the new one (an input field gains it).</summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (currentSelectedGameObject == selected) return;
            var old = currentSelectedGameObject;
            currentSelectedGameObject = selected;
            // Only a TMP_InputField on the old or new object is told of the change here, whereas
            // Unity sends the deselect and select events to every handler on those objects.
            if (old) old.GetComponent<TMP_InputField>()?.OnDeselect();
            if (selected) selected.GetComponent<TMP_InputField>()?.OnSelect();
        }
    }
}
