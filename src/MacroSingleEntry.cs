/*
 * A row for one macro step: a keyboard key, a mouse scroll or a delay, chosen by func_setType,
 * which shows the matching child objects and sets limits on the input field. The row shows its
 * content text and its 1-based position. A double-click clears the input for a new value, and
 * ending the edit reports the sibling index and the text through OnChanged. Delete and duplicate
 * report the sibling index through static events, so a listener's list has to follow the sibling
 * order.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace EVVOTIA
{
    public class MacroSingleEntry : MonoBehaviour
    {

        [Header("Keyboard")]
        public GameObject[] _object_keyboard;
        public InputKey _raw_input_key;
        [Header("Mouse")]
        public GameObject _object_mouse;
        [Header("Delay")]
        public GameObject _object_delay;

        [Header("Common")]
        public TextMeshProUGUI _txt_number;
        public TextMeshProUGUI _txt_content;
        public TMP_InputField _input_value;
        string _cacheValue;

        public int _orderNumber {
            // Turns the shown number back into a 0-based index; for example, "4" gives 3.
            // int.Parse throws if the text is not an integer.
            get { return int.Parse(_txt_number.text) - 1; }
        }
        public delegate void MacroEntryEvent(int index);
        public static MacroEntryEvent OnDelete;
        public static MacroEntryEvent OnDuplicate;

        public static System.Action<int, string> OnChanged;

        public void func_setType(int type)
        {
            // Types 0 and 1 are keyboard types that take one character. Types 2 and 3 allow up to
            // 30 digits and remove the raw key component.
            if (type < 2) {
                _input_value.characterLimit = 1;
            }
            else {
                _input_value.characterLimit = 30;
                _input_value.contentType = TMP_InputField.ContentType.IntegerNumber;
                Destroy(_raw_input_key);
            }
            // _object_keyboard needs at least three entries: a shared keyboard part, then parts
            // for type 0 and for type 1.
            _object_keyboard[0].SetActive(type < 2);
            _object_keyboard[1].SetActive(type == 0);
            _object_keyboard[2].SetActive(type == 1);
            _object_mouse.SetActive(type == 2);
            _object_delay.SetActive(type == 3);

        }
        public void func_setKeyboardKey(KeyCode k)
        {
            _txt_content.text = k.ToString();
        }

        public void func_setMouseScroll(int amount)
        {
            // For example, 3 is shown as "3°".
            _txt_content.text = string.Format("{0}°", amount);
        }
        public void func_setDelay(int milliSeconds)
        {
            _txt_content.text = string.Format("{0}ms", milliSeconds);
        }

        public void func_deleteEntry()
        {
            OnDelete(transform.GetSiblingIndex());
            Destroy(gameObject);
        }

        public void func_duplicateEntry()
        {
            OnDuplicate(transform.GetSiblingIndex());
        }

        public void event_onChangeMacroSingleEntryOrder()
        {
            _txt_number.text = (transform.GetSiblingIndex() + 1).ToString();
        }

        public void func_onDoubleClick()
        {
            _cacheValue = _txt_content.text;
            _input_value.text = "";
            _input_value.Select();
            // The raw key component is gone for types 2 and 3, which is why it is checked before
            // use.
            if (_raw_input_key != null)
            {
                _raw_input_key.func_onInputChange("");
            }
        }
        public void func_onEndEdit()
        {
            string value = _input_value.text;
            // Blank input is dropped without an event, so the previous value stays.
            if (string.IsNullOrEmpty(value) || string.IsNullOrWhiteSpace(value))
            {
                return;
            }
            OnChanged?.Invoke(transform.GetSiblingIndex(), value);
        }

        // Start is called before the first frame update
        void Start()
        {
            // Sets the shown number once at start; reorders need
            // event_onChangeMacroSingleEntryOrder to be called again.
            event_onChangeMacroSingleEntryOrder();
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
