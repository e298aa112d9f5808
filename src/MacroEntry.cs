/*
 * A row in a macro list that shows its 1-based position and the macro name, and reports duplicate,
 * delete, view and rename actions through static events keyed by its macro id. func_setMacroId
 * must run first to give the row its id and initial text. A rename with blank input falls back to
 * the name captured by func_saveMacroName, so that call should come before editing starts.
 */
using EVVOTIA.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace EVVOTIA
{
    public class MacroEntry : MonoBehaviour
    {
        [Header("Control Variables")]
        public int _macro_id;
        public TextMeshProUGUI _txt_number, _txt_macro_name;
        string _str_macro_name;

        /// <summary>
        /// These events are shared by every row, and each handler receives the id stored in
        /// _macro_id.
        /// </summary>
        public static System.Action<int> OnDelete;
        public static System.Action<int> OnDuplicate;
        public static System.Action<MacroEntry> OnView;
        public static System.Action<int, string> OnChangeMacroName;

        public void func_duplicateEntry()
        {
            OnDuplicate(_macro_id);
        }

        public void func_deleteEntry()
        {
            // The id is reported before the row's object is destroyed.
            OnDelete(_macro_id);
            Destroy(gameObject);
        }

        public void func_setMacroId(int id, string name)
        {
            _macro_id = id;
            // The number comes from the row's position among its siblings, not from the id; for
            // example, the third child shows "3".
            _txt_number.text = (transform.GetSiblingIndex() + 1).ToString();
            _txt_macro_name.text = name;
        }

        public void event_onChangeMacroName(string value)
        {
            // Blank or whitespace-only input brings back the saved name, and that name is both
            // shown and reported.
            string trueValue = (string.IsNullOrEmpty(value) || string.IsNullOrWhiteSpace(value)) ? _str_macro_name : value;
            _txt_macro_name.text = trueValue;
            OnChangeMacroName(_macro_id, trueValue);
        }

        public void func_viewMacro()
        {
            OnView(this);
        }

        public void event_onChangeMacroEntryOrder()
        {
            _txt_number.text = (transform.GetSiblingIndex() + 1).ToString();
        }

        public void func_saveMacroName()
        {
            _str_macro_name = _txt_macro_name.text;
        }

        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
