// Stand-in for UnityEngine.UI (Graphic, Image, Button, Toggle, ToggleGroup, Slider, Scrollbar and the
// layout components) and for the UI Extensions asset's UIFlippable. Nothing is drawn: each control
// keeps its state and raises its events as Unity's does, and tells `show` what it displays.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        [SerializeField] Material m_Material;

        /// <summary>Never null: an image without its own material gets one on first use.</summary>
        public virtual Material material
        {
            // In Unity, a Graphic without its own material returns the shared default material and
            // stores nothing. This stub creates a new material for each graphic on first read and
            // keeps it.
            get { return m_Material ? m_Material : (m_Material = new Material { name = name + " material" }); }
            set { m_Material = value; }
        }
        /// <summary>
        /// Empty in this stub. In Unity it marks the material to be rebuilt on the next canvas
        /// update.
        /// </summary>
        public void SetMaterialDirty() { }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic, IShowState
    {
        public Sprite sprite;
        public string ShowState()
        {
            string mat = material.Describe();
            string s = (sprite ? "[sprite " + sprite.name + "]" : "") + (mat.Length > 0 ? "[material " + mat + "]" : "");
            return s.Length > 0 ? s : null;
        }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !interactable || !isActiveAndEnabled) return;
            onClick.Invoke();
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        public bool allowSwitchOff;

        internal Toggle[] Members() { return Object.FindObjectsOfType<Toggle>().Where(t => t.group == this && t.isActiveAndEnabled).ToArray(); }
        public bool AnyTogglesOn() { return Members().Any(t => t.isOn); }
        internal void NotifyToggleOn(Toggle on)
        {
            foreach (var t in Members()) if (t != on) t.isOn = false;
        }
    }

    public class Toggle : Selectable, IPointerClickHandler, IShowState
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;

        public ToggleGroup group
        {
            get { return m_Group; }
            set { m_Group = value; if (m_IsOn && value && isActiveAndEnabled) value.NotifyToggleOn(this); }
        }

        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }
        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group && isActiveAndEnabled)
            {
                // When the group turns the other members off, this stub sets their isOn, so their
                // onValueChanged fires even when this toggle changed without notify. Unity passes
                // the notify choice on to the group.
                if (m_IsOn) m_Group.NotifyToggleOn(this);
                else if (!m_Group.allowSwitchOff && !m_Group.AnyTogglesOn()) { m_IsOn = true; return; }
            }
            if (notify) onValueChanged.Invoke(m_IsOn);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !interactable || !isActiveAndEnabled) return;
            isOn = !isOn;
        }

        public string ShowState() { return m_IsOn ? "[on]" : "[off]"; }
    }

    public class Slider : Selectable, IShowState
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue = 0f;
        public float maxValue = 1f;
        public bool wholeNumbers;
        [SerializeField] float m_Value;

        public float value { get { return m_Value; } set { Set(value, true); } }
        public void SetValueWithoutNotify(float v) { Set(v, false); }

        void Set(float v, bool notify)
        {
            v = Mathf.Clamp(v, minValue, maxValue);
            if (wholeNumbers) v = (float)Math.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (notify) onValueChanged.Invoke(v);
        }

        public string ShowState() { return "[slider " + m_Value.ToString("0.##", CultureInfo.InvariantCulture) + "]"; }
    }

    public class Scrollbar : Selectable, IShowState
    {
        [SerializeField] float m_Value;
        public float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp01(value); }
        }
        public string ShowState() { return "[scroll " + m_Value.ToString("0.##", CultureInfo.InvariantCulture) + "]"; }
    }

    public class LayoutElement : MonoBehaviour
    {
        public bool ignoreLayout;
    }

    public abstract class LayoutGroup : MonoBehaviour { }

    public static class LayoutRebuilder
    {
        /// <summary>Nothing is laid out in the stand-in.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}

namespace UnityEngine.UI.Extensions
{
    public class UIFlippable : MonoBehaviour, IShowState
    {
        public bool horizontal;
        public string ShowState() { return horizontal ? "[flipped horizontal]" : null; }
    }
}
