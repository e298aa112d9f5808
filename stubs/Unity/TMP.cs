// Stand-in for TextMeshPro (TMPro): TMP_Text/TextMeshProUGUI with the style members the scripts set,
// TMP_InputField (text, focus, select/end-edit events) and TMP_Dropdown (options, value, caption).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4 }
    public enum TextAlignmentOptions { Left, Center, Right, MidlineLeft, Midline, MidlineRight }

    public class TMP_FontAsset : UnityEngine.Object { }

    public class TMP_Text : MaskableGraphic, IShowState
    {
        [SerializeField] string m_text = "";
        public TMP_FontAsset font;
        public Material fontSharedMaterial;
        public float fontSize = 36f;
        public FontStyles fontStyle;
        public TextAlignmentOptions alignment;
        public bool enableWordWrapping = true;
        public bool enableAutoSizing;

        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
        public string ShowState() { return "\"" + m_text.Replace("\n", "\\n") + "\""; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable, IPointerClickHandler, IShowState
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        public TMP_Text textComponent;
        public int characterLimit;
        public ContentType contentType;
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public SelectionEvent onSelect = new SelectionEvent();
        bool _focused;

        public bool isFocused { get { return _focused; } }

        public string text { get { return m_Text; } set { SetText(value, true); } }
        public void SetTextWithoutNotify(string value) { SetText(value, false); }

        void SetText(string value, bool notify)
        {
            value = value ?? "";
            if (m_Text == value) return;
            m_Text = value;
            if (textComponent) textComponent.text = value;
            if (notify) onValueChanged.Invoke(value);
        }

        /// <summary>Selecting the field focuses it and raises onSelect.</summary>
        public void Select()
        {
            // This stub calls OnSelect directly, and so raises onSelect again, when the field is
            // already selected or there is no EventSystem; Unity's Select does nothing without an
            // EventSystem and sends no new select event for an object that is already selected.
            if (EventSystem.current && EventSystem.current.currentSelectedGameObject != gameObject) EventSystem.current.SetSelectedGameObject(gameObject);
            else OnSelect();
        }
        internal void OnSelect() { _focused = true; onSelect.Invoke(m_Text); }
        internal void OnDeselect() { _focused = false; }
        public void DeactivateInputField(bool clearSelection = false) { _focused = false; }

        /// <summary>The user finished typing: focus ends and onEndEdit carries the text.</summary>
        internal void EndEdit()
        {
            _focused = false;
            if (EventSystem.current && EventSystem.current.currentSelectedGameObject == gameObject) EventSystem.current.SetSelectedGameObject(null);
            onEndEdit.Invoke(m_Text);
        }

        /// <summary>
        /// The body is empty here, so a click does not activate the field; the real TMP_InputField
        /// activates it for typing on a left click.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) { }

        public string ShowState() { return "[input \"" + m_Text + "\"" + (_focused ? " focused" : "") + "]"; }
    }

    /// <summary>
    /// Unlike the real TMP_Dropdown, this stub takes no pointer click and opens no option list.
    /// </summary>
    public class TMP_Dropdown : Selectable, IShowState
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        public TMP_Text captionText;
        /// <summary>When set, value -1 means nothing is chosen yet and the placeholder shows instead of a caption.</summary>
        public Graphic placeholder;
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        public DropdownEvent onValueChanged = new DropdownEvent();

        public List<OptionData> options { get { return m_Options; } set { m_Options = value; RefreshShownValue(); } }

        public int value { get { return m_Value; } set { Set(value, true); } }
        public void SetValueWithoutNotify(int input) { Set(input, false); }

        /// <summary>As TMP: no change and no event when the value is the same or there are no options; else clamped.</summary>
        void Set(int v, bool notify)
        {
            if (v == m_Value || m_Options.Count == 0) return;
            m_Value = Mathf.Clamp(v, placeholder ? -1 : 0, m_Options.Count - 1);
            RefreshShownValue();
            if (notify) onValueChanged.Invoke(m_Value);
        }

        public void RefreshShownValue()
        {
            int shown = Math.Min(m_Value, m_Options.Count - 1);
            if (captionText) captionText.text = shown >= 0 ? m_Options[shown].text : "";
            if (placeholder) placeholder.gameObject.SetActive(m_Value < 0);
        }

        public void ClearOptions() { m_Options.Clear(); m_Value = 0; RefreshShownValue(); }
        public void AddOptions(List<string> options)
        {
            foreach (var o in options) m_Options.Add(new OptionData(o));
            RefreshShownValue();
        }

        public string ShowState()
        {
            var names = m_Options.ConvertAll(o => o.text);
            return "[dropdown " + m_Value + " of (" + string.Join(", ", names) + ")]";
        }
    }
}
