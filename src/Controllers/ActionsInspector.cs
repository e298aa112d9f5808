/*
 * Lets the user view and edit the action bound to the selected key (MouseFunctions._selectedKey)
 * in the active profile. Mouse and keyboard actions are stored as "modifier+key" text, macro,
 * key-repeat and internal-modifier actions as JSON, and program actions as a raw path. Each UI
 * handler parses the key's action_data, changes one field, writes it back and saves through
 * Manager.instance.func_saveProfileToJsonFile, and often refreshes MouseFunctions._selectedButton
 * as well. func_updateInspector and event_onChangeProfile work the other way: they fill the
 * controls from the stored data. MouseFunctions._fixedKey and _lock gate most handlers, and
 * _suppressModifierUiEvents mutes the modifier dropdowns during programmatic changes. Those
 * modifier dropdowns are cloned at runtime from existing dropdowns the first time they are needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Crosstales.FB;
using EVVOTIA.DataStructure;
using EVVOTIA.Managers;
using EVVOTIA.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace EVVOTIA.Controllers
{
    /// <summary>
    /// Most fields are wired in the Unity inspector. The three modifier dropdowns are private and
    /// stay null until the matching func_ensure... method clones them, so every reader checks them
    /// for null first.
    /// </summary>
    public class ActionsInspector : MonoBehaviour
    {
        [Header("UI Controls")]
        public TMP_Dropdown _dropdown_actions;
        public TMP_Dropdown _dropdown_mouse_actions;
        private TMP_Dropdown _dropdown_mouse_modifier;
        public GameObject _grid_layout_dpi_settings;
        /// <summary>
        /// Panels indexed by the action dropdown: 0 mouse, 1 keyboard, 2 macro, 3 key repeater, 4
        /// internal modifier, matching the branches of event_onChangeActionType.
        /// func_updateInspector also indexes this array with the action type's enum value minus
        /// one. func_ensureKeyRepeaterModifierDropdown requires index 3 to exist.
        /// </summary>
        public GameObject[] _ui_parts;

        /// <summary>
        /// Index into _ui_parts of the panel currently shown. Every switch hides
        /// _ui_parts[_activeUI] before changing it, so only one panel is visible at a time.
        /// </summary>
        private int _activeUI = 0;

        [Header("Keyboard Functions")]
        public TMP_InputField _input_keyboard_key;
        public TMP_Dropdown _dropdown_keyboard_keys;
        private TMP_Dropdown _dropdown_keyboard_modifier;

        [Header("Macro")]
        public TMP_Dropdown _dropdown_macro;
        public CustomToggle _tog_macro_mode;
        public TMP_InputField _input_macro_repeat_times;
        public GameObject _object_macro_repeat_times;
        public CustomToggle _tog_macro_contant_mode;
        public TMP_InputField _input_macro_delay_from;
        public TextMeshProUGUI _txt_macro_repeat_from_title;
        public TMP_InputField _input_macro_delay_to;
        public CustomToggle _tog_macro_interruptible;
        /// <summary>
        /// Macro ids in the same order as the entries of _dropdown_macro that follow "None". Option
        /// i + 1 stands for _macro_id_ls[i]. The list is rebuilt together with the options in
        /// event_onChangeProfile and must stay in step with them.
        /// </summary>
        List<int> _macro_id_ls = new List<int>();

        /// <summary>
        /// These defaults fill empty inputs and new actions. _default_delay_from also serves as the
        /// lowest allowed delay in the delay-from and delay-to handlers, which is why the titles
        /// read "( &gt; 10ms)".
        /// </summary>
        private int _default_repeat_times = 5;
        private int _default_delay_from = 10;
        private int _default_delay_to = 50;

        [Header("Key Repeater")]
        public CustomToggle _tog_key_repeater_mode;
        public TMP_InputField _input_key_repeater_key;
        public TMP_InputField _input_key_repeater_times;
        public GameObject _obj_key_repeater_times;
        public CustomToggle _tog_key_repeater_interruptible;
        public CustomToggle _tog_key_repeater_constant_type;
        public CustomToggle _tog_key_repeater_delay_type;
        public TMP_InputField _input_key_repeater_delay_from;
        public TextMeshProUGUI _txt_key_repeater_delay_from_title;
        public TMP_InputField _input_key_repeater_delay_to;
        private TMP_Dropdown _dropdown_key_repeater_modifier;

        [Header("Internal Modifiers")]
        public GameObject[] _modifier_mode;
        public TMP_Dropdown _dropdown_modifier_type;
        public TMP_Dropdown _dropdown_target_profile;
        public TMP_Dropdown _dropdown_target_profile2;
        public TextMeshProUGUI _txt_target_profile_label;
        public TextMeshProUGUI _txt_target_profile2_label;
        public TMP_Dropdown _dropdown_profile_switch_trigger;
        public TMP_Dropdown _dropdown_motion_controller_free_form;
        public CustomToggle _tog_freeform_center_joystick_mode;
        public Slider _slider_dpi_freeform;
        public TMP_InputField _input_dpi_freeform;

        [Header("Program Launch")]
        public TMP_InputField _input_program_path;

        /// <summary>
        /// Three parallel tables share one index: the label shown in each modifier dropdown, the
        /// token written before "+" in keyboard and mouse action text, and the KeyCode stored as
        /// modifier_code for the key repeater. Index 0 means no modifier (an empty token,
        /// KeyCode.None). Any reordering must be done in all three at once.
        /// </summary>
        private readonly string[] _modifierLabels = new string[] { "None", "Ctrl", "Shift", "Alt", "Win" };
        private readonly string[] _keyboardModifierTokens = new string[] { "", "LeftControl", "LeftShift", "LeftAlt", "LeftWindows" };
        private readonly KeyCode[] _keyRepeaterModifierKeys = new KeyCode[]
        {
            KeyCode.None,
            KeyCode.LeftControl,
            KeyCode.LeftShift,
            KeyCode.LeftAlt,
            KeyCode.LeftWindows
        };
        /// <summary>
        /// Set to true around code that changes a modifier dropdown's value. The three modifier
        /// handlers return at once while it is set, so refreshing the display does not rewrite and
        /// save the key's action data.
        /// </summary>
        private bool _suppressModifierUiEvents = false;

        /// <summary>
        /// Each ensure method returns early once its dropdown exists, so calling this repeatedly
        /// creates each clone at most once.
        /// </summary>
        private void func_ensureModifierDropdowns()
        {
            func_ensureMouseModifierDropdown();
            func_ensureKeyboardModifierDropdown();
            func_ensureKeyRepeaterModifierDropdown();
        }

        /// <summary>
        /// Clones the mouse action dropdown next to itself and turns the copy into a
        /// None/Ctrl/Shift/Alt/Win selector. Inside a layout group the copy only takes the
        /// original's sibling slot. Otherwise the original row is split by hand into a modifier
        /// part and an action part.
        /// </summary>
        private void func_ensureMouseModifierDropdown()
        {
            if (_dropdown_mouse_actions == null)
            {
                return;
            }

            // The clone is made only once; later calls find the field set and do nothing.
            if (_dropdown_mouse_modifier != null)
            {
                return;
            }

            TMP_Dropdown baseDropdown = _dropdown_mouse_actions;
            Transform parent = baseDropdown.transform.parent;
            if (parent == null)
            {
                return;
            }

            // Instantiate copies the serialized dropdown as a whole, including its options and any
            // persistent onValueChanged listeners. Those are replaced further down.
            GameObject go = Instantiate(baseDropdown.gameObject, parent);
            go.name = "dropdown_mouse_modifier";
            _dropdown_mouse_modifier = go.GetComponent<TMP_Dropdown>();
            if (_dropdown_mouse_modifier == null)
            {
                return;
            }

            // Keep the built-in modifier selector directly inside the enlarged panel.
            var parentLayout = parent.GetComponent<LayoutGroup>();
            if (parentLayout != null)
            {
                // For layout-controlled parents (e.g. Content), preserve sibling order.
                int baseSibling = baseDropdown.transform.GetSiblingIndex();
                go.transform.SetSiblingIndex(baseSibling);
            }
            else
            {
                var baseRect = baseDropdown.transform as RectTransform;
                var cloneRect = go.transform as RectTransform;
                if (baseRect != null && cloneRect != null)
                {
                    // Worked example, width 400, pivot x 0.5, x 0: modifierWidth = clamp(140, 140,
                    // 180) = 140, actionWidth = max(200, 400 - 140 - 12) = 248, startX = 0 - 400 *
                    // 0.5 = -200. The clone is centred at -200 + 70 = -130 and the action at -200
                    // + 140 + 12 + 124 = 76, which fills the same 400 units. For widths under 352
                    // the 200 floor makes the pair wider than the original.
                    float gap = 12f;
                    float totalWidth = baseRect.sizeDelta.x;
                    float modifierWidth = Mathf.Clamp(totalWidth * 0.35f, 140f, 180f);
                    float actionWidth = Mathf.Max(200f, totalWidth - modifierWidth - gap);
                    // startX is the left edge of the original rect in anchored coordinates, found
                    // by removing the pivot's share of its width.
                    float startX = baseRect.anchoredPosition.x - (baseRect.sizeDelta.x * baseRect.pivot.x);
                    float posY = baseRect.anchoredPosition.y;
                    float panelHeight = baseRect.sizeDelta.y;

                    // Modifier first
                    cloneRect.sizeDelta = new Vector2(modifierWidth, panelHeight);
                    cloneRect.anchoredPosition = new Vector2(startX + (modifierWidth * cloneRect.pivot.x), posY);

                    // Action second
                    baseRect.sizeDelta = new Vector2(actionWidth, panelHeight);
                    baseRect.anchoredPosition = new Vector2(
                        startX + modifierWidth + gap + (actionWidth * baseRect.pivot.x),
                        posY
                    );
                }
            }

            // A fresh event drops the listeners copied from the mouse action dropdown, so the
            // clone calls only event_onChangeMouseModifier.
            _dropdown_mouse_modifier.onValueChanged = new TMP_Dropdown.DropdownEvent();
            _dropdown_mouse_modifier.ClearOptions();
            _dropdown_mouse_modifier.AddOptions(new List<string>(_modifierLabels));
            // The value is set before the listener is added, so this initial reset triggers
            // nothing.
            _dropdown_mouse_modifier.value = 0;
            _dropdown_mouse_modifier.onValueChanged.AddListener(event_onChangeMouseModifier);

            // The copied child "txt_title" is relabelled only if it exists and carries a
            // TextMeshProUGUI.
            var titleObj = go.transform.Find("txt_title");
            if (titleObj != null)
            {
                var title = titleObj.GetComponent<TextMeshProUGUI>();
                if (title != null)
                {
                    title.text = "Modifier :";
                }
            }
        }

        /// <summary>
        /// Adds the keyboard modifier selector as a new row above the keyboard key dropdown. The
        /// key dropdown is moved down 105 units, the parent is made 105 units taller, and the clone
        /// is put where the key dropdown used to be.
        /// </summary>
        private void func_ensureKeyboardModifierDropdown()
        {
            if (_dropdown_keyboard_keys == null)
            {
                return;
            }

            if (_dropdown_keyboard_modifier != null)
            {
                return;
            }

            TMP_Dropdown baseDropdown = _dropdown_keyboard_keys;
            RectTransform parent = baseDropdown.transform.parent as RectTransform;
            if (parent == null)
            {
                return;
            }

            RectTransform baseRect = baseDropdown.transform as RectTransform;
            const float rowShift = 105f;
            // The shift happens only while the key dropdown is still above y = -200. Example: at y
            // = -150 it moves to -255 and the clone lands at -150. If it already sits at or below
            // -200, the clone is still placed 105 units above it without any extra room being
            // made.
            if (baseRect != null && baseRect.anchoredPosition.y > -200f)
            {
                baseRect.anchoredPosition = new Vector2(
                    baseRect.anchoredPosition.x,
                    baseRect.anchoredPosition.y - rowShift
                );
                parent.sizeDelta = new Vector2(parent.sizeDelta.x, parent.sizeDelta.y + rowShift);
            }

            // The clone is created after the shift, so it starts at the shifted position and is
            // then moved up by rowShift.
            GameObject go = Instantiate(baseDropdown.gameObject, parent);
            go.name = "dropdown_keyboard_modifier";
            RectTransform cloneRect = go.transform as RectTransform;
            if (baseRect != null && cloneRect != null)
            {
                cloneRect.anchoredPosition = new Vector2(
                    baseRect.anchoredPosition.x,
                    baseRect.anchoredPosition.y + rowShift
                );
            }
            _dropdown_keyboard_modifier = go.GetComponent<TMP_Dropdown>();
            if (_dropdown_keyboard_modifier == null)
            {
                return;
            }

            _dropdown_keyboard_modifier.onValueChanged = new TMP_Dropdown.DropdownEvent();
            _dropdown_keyboard_modifier.ClearOptions();
            _dropdown_keyboard_modifier.AddOptions(new List<string>(_modifierLabels));
            _dropdown_keyboard_modifier.value = 0;
            _dropdown_keyboard_modifier.onValueChanged.AddListener(event_onChangeKeyboardModifier);

            var titleObj = go.transform.Find("txt_title");
            if (titleObj != null)
            {
                var title = titleObj.GetComponent<TextMeshProUGUI>();
                if (title != null)
                {
                    title.text = "Modifier :";
                }
            }
        }

        /// <summary>
        /// Builds the key repeater's modifier selector by cloning the keyboard key dropdown (not a
        /// repeater control) into panel _ui_parts[3]. It is placed right after the panel child that
        /// contains the repeater key input, or at sibling 1 when that child cannot be found.
        /// </summary>
        private void func_ensureKeyRepeaterModifierDropdown()
        {
            if (_dropdown_keyboard_keys == null)
            {
                return;
            }

            if (_dropdown_key_repeater_modifier != null)
            {
                return;
            }

            // The target panel is hard-wired to index 3, the key repeater panel.
            if (_ui_parts == null || _ui_parts.Length <= 3 || _ui_parts[3] == null)
            {
                return;
            }

            Transform panelRoot = _ui_parts[3].transform;
            Transform anchorRoot = null;

            if (_input_key_repeater_key != null)
            {
                // Climbs from the key input until the current transform's parent is the panel,
                // which gives the panel's direct child that holds the input. If the input is not
                // inside the panel, the loop runs past the root and ends with null.
                Transform cursor = _input_key_repeater_key.transform;
                while (cursor != null && cursor.parent != panelRoot)
                {
                    cursor = cursor.parent;
                }
                anchorRoot = cursor;

                // That row is switched on if it was hidden, so the modifier placed after it
                // appears beside a visible key field.
                if (anchorRoot != null && !anchorRoot.gameObject.activeSelf)
                {
                    anchorRoot.gameObject.SetActive(true);
                }
            }

            GameObject go = Instantiate(_dropdown_keyboard_keys.gameObject, panelRoot);
            go.name = "dropdown_key_repeater_modifier";
            _dropdown_key_repeater_modifier = go.GetComponent<TMP_Dropdown>();
            if (_dropdown_key_repeater_modifier == null)
            {
                return;
            }

            int desiredSibling = anchorRoot != null
                ? anchorRoot.GetSiblingIndex() + 1
                : 1;
            go.transform.SetSiblingIndex(desiredSibling);

            // As with the other clones, the copied listeners of the keyboard key dropdown are
            // replaced so the clone calls only event_onChangeKeyRepeaterModifier.
            _dropdown_key_repeater_modifier.onValueChanged = new TMP_Dropdown.DropdownEvent();
            _dropdown_key_repeater_modifier.ClearOptions();
            _dropdown_key_repeater_modifier.AddOptions(new List<string>(_modifierLabels));
            _dropdown_key_repeater_modifier.value = 0;
            _dropdown_key_repeater_modifier.onValueChanged.AddListener(event_onChangeKeyRepeaterModifier);

            var titleObj = go.transform.Find("txt_title");
            if (titleObj != null)
            {
                var title = titleObj.GetComponent<TextMeshProUGUI>();
                if (title != null)
                {
                    title.text = "Modifier :";
                }
            }
        }

        /// <summary>
        /// Treats null, "" and "None" in any letter case as no value. Example: "none" is true,
        /// "None " with a trailing space is false.
        /// </summary>
        private static bool func_isNone(string value)
        {
            return string.IsNullOrEmpty(value) || string.Equals(value, "None", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns the token for the selected keyboard modifier, or "" while the dropdown has not
        /// been created. In that case the action is saved without a prefix. The index is clamped
        /// into the token table.
        /// </summary>
        private string func_getKeyboardModifierToken()
        {
            if (_dropdown_keyboard_modifier == null)
            {
                return "";
            }

            int idx = Mathf.Clamp(_dropdown_keyboard_modifier.value, 0, _keyboardModifierTokens.Length - 1);
            return _keyboardModifierTokens[idx];
        }

        /// <summary>
        /// Reads the mouse modifier dropdown but uses the same token table as the keyboard, so
        /// mouse actions carry tokens such as "LeftControl".
        /// </summary>
        private string func_getMouseModifierToken()
        {
            if (_dropdown_mouse_modifier == null)
            {
                return "";
            }

            int idx = Mathf.Clamp(_dropdown_mouse_modifier.value, 0, _keyboardModifierTokens.Length - 1);
            return _keyboardModifierTokens[idx];
        }

        /// <summary>
        /// The inverse of the token lookup, ignoring letter case. Example: "leftshift" gives 2,
        /// while an unknown token or None gives 0.
        /// </summary>
        private int func_getModifierDropdownIndexFromToken(string modifierToken)
        {
            if (func_isNone(modifierToken))
            {
                return 0;
            }

            for (int i = 1; i < _keyboardModifierTokens.Length; i++)
            {
                if (string.Equals(_keyboardModifierTokens[i], modifierToken, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }

            return 0;
        }

        /// <summary>
        /// Splits stored action text at '+'. Examples: "LeftControl+A" gives modifier "LeftControl"
        /// and key "A". "Scroll Up" gives "" and "Scroll Up". Null or "None" gives key "None". With
        /// three parts, such as "LeftControl+LeftShift+A", only the first and last are kept. A lone
        /// "+" splits into nothing, so the key stays "+".
        /// </summary>
        private static void func_parseKeyboardCombo(string actionData, out string modifierToken, out string keyToken)
        {
            modifierToken = "";
            keyToken = actionData ?? "";

            if (func_isNone(keyToken))
            {
                keyToken = "None";
                return;
            }

            string[] parts = keyToken.Split(new char[] { '+' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length > 1)
            {
                keyToken = parts[parts.Length - 1].Trim();
                modifierToken = parts[0].Trim();
            }
            else
            {
                keyToken = parts.Length == 1 ? parts[0].Trim() : keyToken.Trim();
            }
        }

        /// <summary>
        /// Writes the keyboard action text for the selected key as "modifier+key", or as just the
        /// key when no modifier is chosen. A None key is stored as "None" with no modifier. It
        /// leaves action_type alone, saves, and refreshes the selected button. If the key has no
        /// entry, nothing is written.
        /// </summary>
        private void func_applyKeyboardActionData(string keyToken)
        {
            ST_KEY_DATA code = ProfileManager._activeProfile.GetKeyData(MouseFunctions._selectedKey);
            if (code == null)
            {
                return;
            }

            if (func_isNone(keyToken))
            {
                code.action_data = "None";
            }
            else
            {
                string modifier = func_getKeyboardModifierToken();
                code.action_data = string.IsNullOrEmpty(modifier) ? keyToken : (modifier + "+" + keyToken);
            }

            Manager.instance.func_saveProfileToJsonFile();
            MouseFunctions._selectedButton.func_updateActionType();
        }

        /// <summary>
        /// Same as the keyboard version but for mouse actions, using the mouse modifier dropdown.
        /// </summary>
        private void func_applyMouseActionData(string actionValue)
        {
            ST_KEY_DATA code = ProfileManager._activeProfile.GetKeyData(MouseFunctions._selectedKey);
            if (code == null)
            {
                return;
            }

            if (func_isNone(actionValue))
            {
                code.action_data = "None";
            }
            else
            {
                string modifier = func_getMouseModifierToken();
                // DPI is applied globally; do not nest it under modifiers.
                if (actionValue == "DPI Cycle" || actionValue == "DPI Up" || actionValue == "DPI Down")
                {
                    modifier = "";
                }
                code.action_data = string.IsNullOrEmpty(modifier) ? actionValue : (modifier + "+" + actionValue);
            }

            Manager.instance.func_saveProfileToJsonFile();
            MouseFunctions._selectedButton.func_updateActionType();
        }

        /// <summary>
        /// Re-saves the current mouse action with the newly chosen modifier. It reads the action
        /// text from the action dropdown's selected option; idx is not used because
        /// func_getMouseModifierToken reads the dropdown's value itself. It works only when the
        /// stored type is already mouse functions.
        /// </summary>
        private void event_onChangeMouseModifier(int idx)
        {
            if (_suppressModifierUiEvents) {
                return;
            }

            if (!MouseFunctions._fixedKey)
            {
                return;
            }

            ST_KEY_DATA code = ProfileManager._activeProfile.GetKeyData(MouseFunctions._selectedKey);
            if (code == null || code.action_type != EN_ACTION_TYPE.EN_MOUSE_FUNCTIONS)
            {
                return;
            }

            if (_dropdown_mouse_actions == null || _dropdown_mouse_actions.options.Count == 0)
            {
                return;
            }

            string actionValue = _dropdown_mouse_actions.options[_dropdown_mouse_actions.value].text;
            func_applyMouseActionData(actionValue);
        }

        /// <summary>
        /// Maps the mouse action dropdown index to an action name and stores it. The order 0–8 must
        /// match the switch in func_updateInspector and event_onChangeProfile. Any other index
        /// stores nothing and only hides the DPI grid.
        /// </summary>
        public void event_onChangeMouseActionType(int dropdownIdx)
        {
            {
                if (dropdownIdx == 0)
                {
                    event_onChangeMouseKey("Left Click");
                }
                else if (dropdownIdx == 1)
                {
                    event_onChangeMouseKey("Right Click");
                }
                else if (dropdownIdx == 2)
                {
                    event_onChangeMouseKey("Left Double Click");
                }
                else if (dropdownIdx == 3)
                {
                    event_onChangeMouseKey("Scroll Click");
                }
                else if (dropdownIdx == 4)
                {
                    event_onChangeMouseKey("Scroll Up");
                }
                else if (dropdownIdx == 5)
                {
                    event_onChangeMouseKey("Scroll Down");
                }
                else if (dropdownIdx == 6)
                {
                    event_onChangeMouseKey("Mouse Button 4");
                }
                else if (dropdownIdx == 7)
                {
                    event_onChangeMouseKey("Mouse Button 5");
                }
                else if (dropdownIdx == 8)
                {
                    event_onChangeMouseKey("DPI Cycle");
                }

                // Choosing DPI Cycle shows the DPI settings. The modifier display is reset to None
                // under suppression because func_applyMouseActionData has already saved the DPI
                // action without a prefix.
                if (dropdownIdx == 8)
                {
                    _grid_layout_dpi_settings.SetActive(true);
                    if (_dropdown_mouse_modifier != null)
                    {
                        _suppressModifierUiEvents = true;
                        _dropdown_mouse_modifier.value = 0;    // None
                        _suppressModifierUiEvents = false;
                    }
                }
                else
                {
                    _grid_layout_dpi_settings.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Switches the selected key to a new action type and writes that type's default data.
        /// Indices 0–4 show the matching _ui_parts panel, and 5 disables the key. A missing key
        /// entry is created first. With no key selected, the dropdown and current panel are hidden
        /// instead.
        /// </summary>
        public void event_onChangeActionType(int dropdownIdx)
        {
            if (!MouseFunctions._fixedKey)
            {
                return;
            }

            if (MouseFunctions._lock)
            {
                return;
            }

            HedgeHogKeyCode selectedKey = MouseFunctions._selectedKey;
            ProfileData profile = ProfileManager._activeProfile;

            if (selectedKey == HedgeHogKeyCode.None)
            {
                _dropdown_actions.gameObject.SetActive(false);
                _ui_parts[_activeUI].SetActive(false);
                _activeUI = 0;
                return;
            }
            else
            {
                _dropdown_actions.gameObject.SetActive(true);
            }

            // A key with no stored entry gets a blank ST_KEY_DATA, and the following lookup then
            // finds it.
            if (profile.GetKeyData(selectedKey) == null)
            {
                profile._key_data.Add(new ST_KEY_DATA()
                {
                    key_code = selectedKey
                });
            }

            ST_KEY_DATA code = profile.GetKeyData(selectedKey);

            // Index 5 stores EN_DISABLE with empty data and hides the current panel without
            // showing another. _activeUI returns to 0.
            if (dropdownIdx == 5)
            {
                code.action_type = EN_ACTION_TYPE.EN_DISABLE;
                code.action_data = "";

                _ui_parts[_activeUI].SetActive(false);
                _activeUI = 0;

                Manager.instance.func_saveProfileToJsonFile();
                MouseFunctions._selectedButton.func_updateActionType();
                return;
            }

            if (code != null)
            {
                // _fixedKey stays false while controls are reset below. Handlers that check it
                // return early, so the programmatic value changes do not save partial data. It is
                // set true again before saving.
                MouseFunctions._fixedKey = false;

                _ui_parts[_activeUI].SetActive(false);

                _activeUI = dropdownIdx;

                // Requires a panel at every index that reaches this point. Index 5 has already
                // returned.
                _ui_parts[dropdownIdx].SetActive(true);

                // mouse action
                if (dropdownIdx == 0)
                {
                    // The mouse branch makes sure the modifier selector exists, shows None, hides
                    // the DPI grid and stores "None" until an action is picked.
                    func_ensureMouseModifierDropdown();
                    if (_dropdown_mouse_modifier != null)
                    {
                        _suppressModifierUiEvents = true;
                        _dropdown_mouse_modifier.value = 0;   // Reset to None explicitly when switching in.
                        _suppressModifierUiEvents = false;
                    }
                    if (_grid_layout_dpi_settings != null)
                    {
                        _grid_layout_dpi_settings.SetActive(false);
                    }
                    code.action_type = EN_ACTION_TYPE.EN_MOUSE_FUNCTIONS;
                    code.action_data = "None";
                }
                // keyboard
                else if (dropdownIdx == 1)
                {
                    // The keyboard branch creates all modifier selectors and resets key text, key
                    // dropdown and modifier to None or index 0. Their handlers are muted by
                    // _fixedKey being false.
                    func_ensureModifierDropdowns();
                    _input_keyboard_key.text = "None";
                    _dropdown_keyboard_keys.value = 0;
                    if (_dropdown_keyboard_modifier != null)
                    {
                        _dropdown_keyboard_modifier.value = 0;
                    }
                    code.action_type = EN_ACTION_TYPE.EN_KEYBOARD_FUNCTIONS;
                    code.action_data = "None";
                }
                // macro
                else if (dropdownIdx == 2)
                {
                    // Default values : None
                    _dropdown_macro.value = 0;

                    // Switch to Repeatedly Mode
                    _tog_macro_mode.gameObject.SetActive(true);
                    // The macro branch resets the panel to its non-repeat layout: repeat count
                    // shown, constant toggle hidden, a single interval field. The stored JSON uses
                    // macro_id -1, which event_onChangeMacroId also writes for the "None" option.
                    _tog_macro_mode._isOn = false;

                    _tog_macro_contant_mode.gameObject.SetActive(false);
                    _tog_macro_contant_mode._isOn = false;
                    _object_macro_repeat_times.SetActive(true);

                    _input_macro_repeat_times.text = _default_repeat_times.ToString();
                    _txt_macro_repeat_from_title.text = "Interval Delay ( > 10ms)";
                    _input_macro_delay_from.transform.parent.gameObject.SetActive(true);

                    _input_macro_delay_from.text = _default_delay_from.ToString();
                    _input_macro_delay_to.transform.parent.gameObject.SetActive(false);
                    _input_macro_delay_to.text = _default_delay_to.ToString();

                    _tog_macro_interruptible.gameObject.SetActive(true);
                    _tog_macro_interruptible._isOn = true;

                    code.action_type = EN_ACTION_TYPE.EN_MACRO;
                    code.action_data = JsonUtility.ToJson(new ST_MACRO_OPTIONS()
                    {
                        macro_id = -1,
                        interruptible = true,
                        macro_mode = false,
                        constant_type = false,
                        delay_type = true,
                        repeat_times = _default_repeat_times,
                        delay_from = _default_delay_from,
                        delay_to = _default_delay_to
                    });

                }
                // repeater
                else if (dropdownIdx == 3)
                {
                    // The key repeater branch clears the key, shows repeat count and two delay
                    // fields, and stores JSON with modifier_code 0, repeat_times 5 and delays 10
                    // to 50.
                    func_ensureModifierDropdowns();
                    _input_key_repeater_key.text = "";
                    if (_dropdown_key_repeater_modifier != null)
                    {
                        _dropdown_key_repeater_modifier.value = 0;
                    }
                    _tog_key_repeater_mode._isOn = false;
                    _obj_key_repeater_times.SetActive(true);

                    _input_key_repeater_times.text = _default_repeat_times.ToString();

                    _tog_key_repeater_constant_type.gameObject.SetActive(false);
                    _tog_key_repeater_constant_type._isOn = false;

                    _tog_key_repeater_interruptible.gameObject.SetActive(false);
                    _tog_key_repeater_interruptible._isOn = true;

                    _tog_key_repeater_delay_type.gameObject.SetActive(true);
                    _tog_key_repeater_delay_type._isOn = false;

                    _input_key_repeater_delay_from.text = _default_delay_from.ToString();
                    _input_key_repeater_delay_to.text = _default_delay_to.ToString();
                    _input_key_repeater_delay_to.transform.parent.gameObject.SetActive(true);

                    _txt_key_repeater_delay_from_title.text = "From ( > 10ms)";

                    code.action_type = EN_ACTION_TYPE.EN_KEY_REPEAT;
                    code.action_data = JsonUtility.ToJson(new ST_ACTION_KEY_REPEAT_DATA()
                    {
                        modifier_code = 0,
                        key_repeater_mode = false,
                        key_repeater_constant_type = false,
                        repeat_times = _default_repeat_times,
                        delay_from = _default_delay_from,
                        delay_to = _default_delay_to,
                        delay_type = false
                    });
                }
                // internal modifier
                else if (dropdownIdx == 4)
                {
                    // New internal modifiers start as a press-triggered profile switch with data
                    // 0, the "None" entry of the target profile list. Only sub-panel 0 is shown.
                    code.action_type = EN_ACTION_TYPE.EN_INTERNAL_MODIFIER;
                    code.action_data = JsonUtility.ToJson(new ST_ACTION_PROFILE_DATA()
                    {
                        type = EN_INTERNAL_MODIFIER_TYPE.EN_PROFILE_SWITCH,
                        trigger_type = true,
                        data = 0,
                        data2 = 0
                    });

                    Debug.Log("modifier count = " + _modifier_mode.Length.ToString());
                    for (int i = 0; i < _modifier_mode.Length; i++)
                    {
                        if (i == 0)
                        {
                            _modifier_mode[i].SetActive(true);
                        }
                        else
                        {
                            _modifier_mode[i].SetActive(false);
                        }
                    }

                    _dropdown_modifier_type.value = 0;
                    _dropdown_target_profile.value = 0;
                    _dropdown_target_profile2.value = 0;
                }

                MouseFunctions._fixedKey = true;

                Manager.instance.func_saveProfileToJsonFile();

                MouseFunctions._selectedButton.func_updateActionType();
            }
        }

        /// <summary>
        /// updates global inspector
        /// </summary>
        /// <param name="code"></param>
        public void func_updateInspector(ST_KEY_DATA code)
        {
            // Fills the controls from a stored key action without saving anything, except when
            // internal modifier data cannot be parsed. The dropdown is hidden only for EN_NONE.
            // For other types the panel and dropdown index are the enum value minus one, so the
            // enum must follow _ui_parts order starting at mouse functions.
            _dropdown_actions.gameObject.SetActive(code.action_type != EN_ACTION_TYPE.EN_NONE);
            if (code.action_type == EN_ACTION_TYPE.EN_NONE || code.action_type == EN_ACTION_TYPE.EN_DISABLE)
            {
                _dropdown_actions.SetValueWithoutNotify(6); // Default dropdown to DISABLE for nothing or disabled keys.
                _ui_parts[_activeUI].SetActive(false);
            }
            else
            {
                _ui_parts[_activeUI].SetActive(false);

                _activeUI = (int)code.action_type - 1;

                _ui_parts[_activeUI].SetActive(true);

                _dropdown_actions.SetValueWithoutNotify(_activeUI);

                ProfileData profile = ProfileManager._activeProfile;

                switch (code.action_type)
                {
                    case EN_ACTION_TYPE.EN_MOUSE_FUNCTIONS:
                    {
                        // Unknown action names leave the mouse action dropdown on its previous
                        // entry. The DPI grid and modifier are still set from the parsed text.
                        func_ensureMouseModifierDropdown();
                        string modifierToken;
                        string actionToken;
                        func_parseKeyboardCombo(code.action_data, out modifierToken, out actionToken);
                        switch (actionToken)
                        {
                            case "Left Click":
                                _dropdown_mouse_actions.SetValueWithoutNotify(0);
                                break;
                            case "Right Click":
                                _dropdown_mouse_actions.SetValueWithoutNotify(1);
                                break;
                            case "Left Double Click":
                                _dropdown_mouse_actions.SetValueWithoutNotify(2);
                                break;
                            case "Scroll Click":
                                _dropdown_mouse_actions.SetValueWithoutNotify(3);
                                break;
                            case "Scroll Up":
                                _dropdown_mouse_actions.SetValueWithoutNotify(4);
                                break;
                            case "Scroll Down":
                                _dropdown_mouse_actions.SetValueWithoutNotify(5);
                                break;
                            case "Mouse Button 4":
                                _dropdown_mouse_actions.SetValueWithoutNotify(6);
                                break;
                            case "Mouse Button 5":
                                _dropdown_mouse_actions.SetValueWithoutNotify(7);
                                break;
                            case "DPI Cycle":
                                _dropdown_mouse_actions.SetValueWithoutNotify(8);
                                break;
                        }

                        if (actionToken == "DPI Cycle")
                        {
                            _grid_layout_dpi_settings.SetActive(true);
                        }
                        else
                        {
                            _grid_layout_dpi_settings.SetActive(false);
                        }

                        if (_dropdown_mouse_modifier != null)
                        {
                            _suppressModifierUiEvents = true;
                            // The modifier is shown without notify, so stored text like
                            // "LeftAlt+Scroll Down" selects Alt (index 3) without triggering a
                            // save.
                            _dropdown_mouse_modifier.SetValueWithoutNotify(func_getModifierDropdownIndexFromToken(modifierToken));
                            _suppressModifierUiEvents = false;
                        }
                    }
                    break;
                    case EN_ACTION_TYPE.EN_KEYBOARD_FUNCTIONS:
                    {
                        func_ensureModifierDropdowns();
                        string modifierToken;
                        string keyToken;
                        func_parseKeyboardCombo(code.action_data, out modifierToken, out keyToken);
                        _input_keyboard_key.SetTextWithoutNotify(keyToken);
                        // The key dropdown is matched by exact option text. If no option matches,
                        // its previous selection stays while the text field shows the stored key.
                        for (int i = 0; i < _dropdown_keyboard_keys.options.Count; ++i)
                        {
                            if (_dropdown_keyboard_keys.options[i].text == keyToken)
                            {
                                _dropdown_keyboard_keys.SetValueWithoutNotify(i);
                                break;
                            }
                        }
                        if (_dropdown_keyboard_modifier != null)
                        {
                            _suppressModifierUiEvents = true;
                            _dropdown_keyboard_modifier.SetValueWithoutNotify(func_getModifierDropdownIndexFromToken(modifierToken));
                            _suppressModifierUiEvents = false;
                        }
                    }
                    break;
                    case EN_ACTION_TYPE.EN_MACRO:
                        {
                            // If the JSON cannot be parsed the method returns with the macro panel
                            // showing its previous values.
                            ST_MACRO_OPTIONS opt = JsonUtility.FromJson<ST_MACRO_OPTIONS>(code.action_data);
                            if (opt == null)
                            {
                                return;
                            }
                            int macro_id = opt.macro_id;

                            // A macro id that is no longer in the profile is shown as None. The
                            // reset to -1 only changes the parsed copy; action_data itself is not
                            // rewritten here.
                            if (profile.ContainsMacro(macro_id))
                            {
                                for (int i = 0; i < _macro_id_ls.Count; i++)
                                {
                                    if (macro_id == _macro_id_ls[i])
                                    {
                                        // The +1 skips the leading "None" option, matching the
                                        // layout built in event_onChangeProfile.
                                        _dropdown_macro.value = i + 1;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                opt.macro_id = -1;
                                _dropdown_macro.value = 0;
                            }

                            _tog_macro_mode._isOn = opt.macro_mode;

                            _tog_macro_contant_mode.gameObject.SetActive(opt.macro_mode);
                            _tog_macro_contant_mode._isOn = opt.constant_type;
                            // In repeat mode (macro_mode true) the repeat count is hidden and the
                            // constant toggle shown. Outside it, the reverse.
                            _object_macro_repeat_times.SetActive(!opt.macro_mode);

                            _input_macro_repeat_times.text = opt.repeat_times.ToString();
                            _txt_macro_repeat_from_title.text = "Interval Delay ( > 10ms)";
                            _input_macro_delay_from.transform.parent.gameObject.SetActive(true);

                            _input_macro_delay_from.text = opt.delay_from.ToString();
                            _input_macro_delay_to.transform.parent.gameObject.SetActive(false);
                            _input_macro_delay_to.text = opt.delay_to.ToString();

                            // The interruptible toggle is hidden in repeat mode; otherwise its
                            // visibility is left as it already was.
                            if (opt.macro_mode)
                            {
                                _tog_macro_interruptible.gameObject.SetActive(false);
                            }
                            _tog_macro_interruptible._isOn = opt.interruptible;
                        }
                        break;
                    case EN_ACTION_TYPE.EN_KEY_REPEAT:
                        {
                            func_ensureModifierDropdowns();
                            ST_ACTION_KEY_REPEAT_DATA repeatOpt = JsonUtility.FromJson<ST_ACTION_KEY_REPEAT_DATA>(code.action_data);
                            if (repeatOpt != null)
                            {
                                // key_code is stored as an int and shown through its KeyCode name,
                                // so 97 shows as "A" and 0 as "None".
                                _input_key_repeater_key.text = ((KeyCode)repeatOpt.key_code).ToString();
                                if (_dropdown_key_repeater_modifier != null)
                                {
                                    int modifierIdx = 0;
                                    // Finds the stored modifier_code in the KeyCode table from
                                    // index 1 on. A code not in the table shows as None (index 0).
                                    for (int i = 1; i < _keyRepeaterModifierKeys.Length; i++)
                                    {
                                        if ((int)_keyRepeaterModifierKeys[i] == repeatOpt.modifier_code)
                                        {
                                            modifierIdx = i;
                                            break;
                                        }
                                    }
                                    _suppressModifierUiEvents = true;
                                    _dropdown_key_repeater_modifier.value = modifierIdx;
                                    _suppressModifierUiEvents = false;
                                }
                                _tog_key_repeater_mode._isOn = repeatOpt.key_repeater_mode;
                                _obj_key_repeater_times.SetActive(!repeatOpt.key_repeater_mode);
                                _input_key_repeater_times.text = repeatOpt.repeat_times.ToString();

                                _tog_key_repeater_constant_type.gameObject.SetActive(_tog_key_repeater_mode._isOn);
                                _tog_key_repeater_constant_type._isOn = repeatOpt.key_repeater_constant_type;

                                _tog_key_repeater_interruptible.gameObject.SetActive(false);
                                _tog_key_repeater_interruptible._isOn = repeatOpt.interruptible;

                                _tog_key_repeater_delay_type.gameObject.SetActive(true);
                                _tog_key_repeater_delay_type._isOn = repeatOpt.delay_type;

                                _input_key_repeater_delay_from.text = repeatOpt.delay_from.ToString();
                                _input_key_repeater_delay_to.text = repeatOpt.delay_to.ToString();
                                // A fixed delay (delay_type true) hides the "to" field and
                                // retitles "from" as the interval.
                                _input_key_repeater_delay_to.transform.parent.gameObject.SetActive(!repeatOpt.delay_type);

                                _txt_key_repeater_delay_from_title.text = repeatOpt.delay_type ? "Interval (ms)" : "From ( > 10ms)";
                            }
                        }
                        break;
                    case EN_ACTION_TYPE.EN_INTERNAL_MODIFIER:
                        {
                            ST_ACTION_PROFILE_DATA action_profile_data = JsonUtility.FromJson<ST_ACTION_PROFILE_DATA>(code.action_data);
                            if (action_profile_data != null)
                            {
                                // The stored type's number is used directly as the modifier type
                                // dropdown index, so the enum order must match that dropdown: 0
                                // switch, 1 free form, 2 shift, 3 advanced, as in
                                // event_onChangeModifierType.
                                _dropdown_modifier_type.value = (int)action_profile_data.type;

                                for (int i = 0; i < _modifier_mode.Length; i++)
                                {
                                    _modifier_mode[i].SetActive(false);
                                }

                                if (action_profile_data.type == EN_INTERNAL_MODIFIER_TYPE.EN_PROFILE_SWITCH)
                                {
                                    _modifier_mode[0].SetActive(true);
                                    _dropdown_target_profile.gameObject.SetActive(true);
                                    _dropdown_target_profile.value = action_profile_data.data;
                                    // trigger_type true is shown as option 0 and false as option
                                    // 1, the inverse of event_onChangeProfileSwitchTrigger.
                                    _dropdown_profile_switch_trigger.value = action_profile_data.trigger_type ? 0 : 1;
                                    _dropdown_target_profile2.gameObject.SetActive(false);
                                    if (_txt_target_profile_label != null)
                                    {
                                        _txt_target_profile_label.text = "Switch to Profile:";
                                    }
                                }
                                else if (action_profile_data.type == EN_INTERNAL_MODIFIER_TYPE.EN_MOTION_CONTROLLER_FREE_FORM)
                                {
                                    _modifier_mode[1].SetActive(true);
                                    _dropdown_motion_controller_free_form.value = action_profile_data.data;
                                }
                                else if (action_profile_data.type == EN_INTERNAL_MODIFIER_TYPE.EN_PROFILE_SHIFT)
                                {
                                    _modifier_mode[0].SetActive(true);
                                    _dropdown_target_profile.gameObject.SetActive(true);
                                    _dropdown_target_profile.value = action_profile_data.data;
                                    _dropdown_target_profile2.gameObject.SetActive(false);
                                    if (_txt_target_profile_label != null)
                                    {
                                        _txt_target_profile_label.text = "Shift to Profile:";
                                    }
                                }
                                else if (action_profile_data.type == EN_INTERNAL_MODIFIER_TYPE.EN_ADVANCED_PROFILE_SWITCHING)
                                {
                                    _modifier_mode[0].SetActive(true);
                                    _dropdown_target_profile.gameObject.SetActive(true);
                                    _dropdown_target_profile.value = action_profile_data.data;
                                    _dropdown_target_profile2.gameObject.SetActive(true);
                                    _dropdown_target_profile2.value = action_profile_data.data2;
                                    if (_txt_target_profile_label != null)
                                    {
                                        _txt_target_profile_label.text = "Switch to Profile (On Press):";
                                    }
                                    if (_txt_target_profile2_label != null)
                                    {
                                        _txt_target_profile2_label.text = "Switch to Profile (On Release):";
                                    }
                                }
                            }
                            else
                            {
                                // Unparsable data is replaced by the default profile switch (press
                                // trigger, no target), shown with panel 0, and saved at once.
                                for (int i = 0; i < _modifier_mode.Length; i++)
                                {
                                    if (i == 0)
                                    {
                                        _modifier_mode[i].SetActive(true);
                                    }
                                    else
                                    {
                                        _modifier_mode[i].SetActive(false);
                                    }
                                }

                                _dropdown_target_profile.gameObject.SetActive(true);
                                _dropdown_target_profile.value = 0;

                                _dropdown_target_profile2.gameObject.SetActive(false);
                                _dropdown_target_profile2.value = 0;

                                if (_txt_target_profile_label != null)
                                {
                                    _txt_target_profile_label.text = "Switch to Profile:";
                                }

                                code.action_data = JsonUtility.ToJson(new ST_ACTION_PROFILE_DATA()
                                {
                                    type = EN_INTERNAL_MODIFIER_TYPE.EN_PROFILE_SWITCH,
                                    trigger_type = true,
                                    data = 0,
                                    data2 = 0
                                });

                                Manager.instance.func_saveProfileToJsonFile();
                            }

                            // The centre joystick toggle reflects a per-profile setting, so it is
                            // refreshed whatever modifier type the key has.
                            _tog_freeform_center_joystick_mode._isOn = ProfileManager._activeProfile._control_data.freeform_center_joystick_mode;
                        }
                        break;
                    case EN_ACTION_TYPE.EN_PROGRAM:
                        {
                            // A program action's data is the raw path, shown as it is stored.
                            _input_program_path.text = code.action_data;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Renames the active profile in both target dropdowns. The +1 skips the leading "None"
        /// option, so profile index 2 is option 3.
        /// </summary>
        private void event_onChangeProfileName()
        {
            if (ProfileManager._activeProfile == null)
            {
                return;
            }

            _dropdown_target_profile.options[ProfileManager.activeProfileIndex + 1] = new TMP_Dropdown.OptionData()
            {
                text = ProfileManager._activeProfile._profile_name
            };
            _dropdown_target_profile2.options[ProfileManager.activeProfileIndex + 1] = new TMP_Dropdown.OptionData()
            {
                text = ProfileManager._activeProfile._profile_name
            };
        }
        
        /// <summary>
        /// when profile changed
        /// </summary>
        private void event_onChangeProfile()
        {
            // Rebuilds everything that depends on the active profile: the macro list with its id
            // table, the target profile lists, the free-form DPI value, and the selected key's
            // controls. It runs on enable and on each profile change.
            if (ProfileManager._activeProfile == null)
            {
                return;
            }

            // macro
            List<TMP_Dropdown.OptionData> macro_option_ls = new List<TMP_Dropdown.OptionData>();
            _dropdown_macro.ClearOptions();
            _macro_id_ls.Clear();
            macro_option_ls.Add(new TMP_Dropdown.OptionData()
            {
                text = "None"
            });
            // Macro names and ids are added in the same loop, keeping option i + 1 and
            // _macro_id_ls[i] aligned.
            foreach (ST_MACRO_DATA macro_data in ProfileManager._activeProfile._macro_data)
            {
                macro_option_ls.Add(new TMP_Dropdown.OptionData()
                {
                    text = macro_data.macro_name
                });
                _macro_id_ls.Add(macro_data.macro_id);
            }
            _dropdown_macro.options = macro_option_ls;

            // target profile
            List<TMP_Dropdown.OptionData> profile_option_ls = new List<TMP_Dropdown.OptionData>();
            profile_option_ls.Add(new TMP_Dropdown.OptionData()
            {
                text = "None"
            });
            // Options are the mouse's profiles in list order after "None", so option n means
            // profiles[n - 1]. event_onChangeProfileSwitch relies on this.
            foreach(ProfileData profile_data in Manager.activeMouseProfile.profiles)
            {
                profile_option_ls.Add(new TMP_Dropdown.OptionData()
                {
                    text = profile_data._profile_name
                });
            }
            _dropdown_target_profile.options = profile_option_ls;
            _dropdown_target_profile2.options = profile_option_ls;

            _input_dpi_freeform.text = ProfileManager._activeProfile._dpi_data.freeform_dpi.ToString();
            _slider_dpi_freeform.value = ProfileManager._activeProfile._dpi_data.freeform_dpi;

            // update selected key
            if (MouseFunctions._selectedKey != HedgeHogKeyCode.None)
            {
                // This refresh repeats func_updateInspector per type but leaves the visible panel
                // and the action type dropdown as they are. Some types differ: a "None" macro
                // resets to defaults, and unparsable repeat data is replaced and saved.
                ST_KEY_DATA code = ProfileManager._activeProfile.GetKeyData(MouseFunctions._selectedKey);
                if (code != null)
                {
                    switch (code.action_type)
                    {
                        case EN_ACTION_TYPE.EN_MOUSE_FUNCTIONS:
                        {
                            func_ensureMouseModifierDropdown();
                            string modifierToken;
                            string actionToken;
                            func_parseKeyboardCombo(code.action_data, out modifierToken, out actionToken);
                            // As in func_updateInspector, the action is shown without notify, so
                            // its handler does not save it with the previous key's modifier.
                            switch (actionToken)
                            {
                                case "Left Click":
                                    _dropdown_mouse_actions.SetValueWithoutNotify(0);
                                    break;
                                case "Right Click":
                                    _dropdown_mouse_actions.SetValueWithoutNotify(1);
                                    break;
                                case "Left Double Click":
                                    _dropdown_mouse_actions.SetValueWithoutNotify(2);
                                    break;
                                case "Scroll Click":
                                    _dropdown_mouse_actions.SetValueWithoutNotify(3);
                                    break;
                                case "Scroll Up":
                                    _dropdown_mouse_actions.SetValueWithoutNotify(4);
                                    break;
                                case "Scroll Down":
                                    _dropdown_mouse_actions.SetValueWithoutNotify(5);
                                    break;
                                case "Mouse Button 4":
                                    _dropdown_mouse_actions.SetValueWithoutNotify(6);
                                    break;
                                case "Mouse Button 5":
                                    _dropdown_mouse_actions.SetValueWithoutNotify(7);
                                    break;
                                case "DPI Cycle":
                                    _dropdown_mouse_actions.SetValueWithoutNotify(8);
                                    break;
                            }

                            if (actionToken == "DPI Cycle")
                            {
                                _grid_layout_dpi_settings.SetActive(true);
                            }
                            else
                            {
                                _grid_layout_dpi_settings.SetActive(false);
                            }

                            if (_dropdown_mouse_modifier != null) {
                                _suppressModifierUiEvents = true;
                                // Assigning value would raise onValueChanged, but the suppression
                                // flag makes the mouse modifier handler return before it saves.
                                _dropdown_mouse_modifier.value = func_getModifierDropdownIndexFromToken(modifierToken);
                                _suppressModifierUiEvents = false;
                            }
                        }
                        break;

                        case EN_ACTION_TYPE.EN_KEYBOARD_FUNCTIONS:
                        {
                            func_ensureModifierDropdowns();
                            string modifierToken;
                            string keyToken;
                            func_parseKeyboardCombo(code.action_data, out modifierToken, out keyToken);
                            _input_keyboard_key.SetTextWithoutNotify(keyToken);
                            for (int i = 0; i < _dropdown_keyboard_keys.options.Count; ++i)
                            {
                                if (_dropdown_keyboard_keys.options[i].text == keyToken)
                                {
                                    _dropdown_keyboard_keys.SetValueWithoutNotify(i);
                                    break;
                                }
                            }
                            if (_dropdown_keyboard_modifier != null) {
                                _suppressModifierUiEvents = true;
                                _dropdown_keyboard_modifier.value = func_getModifierDropdownIndexFromToken(modifierToken);
                                _suppressModifierUiEvents = false;
                            }
                        }
                        break;
                        case EN_ACTION_TYPE.EN_MACRO:
                            {
                                // The literal "None", which is not JSON, is treated like
                                // unparsable data. The macro panel is reset to defaults and the
                                // method returns without writing action_data.
                                ST_MACRO_OPTIONS opt = code.action_data == "None" ? null : JsonUtility.FromJson<ST_MACRO_OPTIONS>(code.action_data);
                                if (opt == null)
                                {
                                    _dropdown_macro.value = 0;
                                    _tog_macro_mode.gameObject.SetActive(true);
                                    _tog_macro_mode._isOn = false;

                                    _tog_macro_contant_mode.gameObject.SetActive(false);
                                    _tog_macro_contant_mode._isOn = false;

                                    _object_macro_repeat_times.SetActive(true);

                                    _input_macro_repeat_times.text = _default_repeat_times.ToString();
                                    _txt_macro_repeat_from_title.text = "Interval Delay ( > 10ms)";
                                    _input_macro_delay_from.transform.parent.gameObject.SetActive(true);

                                    _input_macro_delay_from.text = _default_delay_from.ToString();
                                    _input_macro_delay_to.transform.parent.gameObject.SetActive(false);
                                    _input_macro_delay_to.text = _default_delay_to.ToString();

                                    _tog_macro_interruptible.gameObject.SetActive(true);
                                    _tog_macro_interruptible._isOn = true;
                                    return;
                                }
                                int macro_id = opt.macro_id;

                                // Unlike func_updateInspector, an id missing from the list is not
                                // checked for, so the macro dropdown keeps its previous selection.
                                for (int i = 0; i < _macro_id_ls.Count; i++)
                                {
                                    if (_macro_id_ls[i] == macro_id)
                                    {
                                        _dropdown_macro.value = i + 1;
                                        break;
                                    }
                                }

                                _tog_macro_mode._isOn = opt.macro_mode;

                                _tog_macro_contant_mode.gameObject.SetActive(opt.macro_mode);
                                _tog_macro_contant_mode._isOn = opt.constant_type;
                                _object_macro_repeat_times.SetActive(!opt.macro_mode);

                                _input_macro_repeat_times.text = opt.repeat_times.ToString();
                                _txt_macro_repeat_from_title.text = "Interval Delay ( > 10ms)";
                                _input_macro_delay_from.transform.parent.gameObject.SetActive(true);

                                _input_macro_delay_from.text = opt.delay_from.ToString();
                                _input_macro_delay_to.transform.parent.gameObject.SetActive(false);
                                _input_macro_delay_to.text = opt.delay_to.ToString();

                                if (opt.macro_mode)
                                {
                                    _tog_macro_interruptible.gameObject.SetActive(false);
                                }
                                _tog_macro_interruptible._isOn = opt.interruptible;
                            }
                            break;
                        case EN_ACTION_TYPE.EN_KEY_REPEAT:
                            {
                                func_ensureModifierDropdowns();
                                ST_ACTION_KEY_REPEAT_DATA repeatOpt = JsonUtility.FromJson<ST_ACTION_KEY_REPEAT_DATA>(code.action_data);
                                if (repeatOpt != null)
                                {
                                    _input_key_repeater_key.text = ((KeyCode)repeatOpt.key_code).ToString();
                                    if (_dropdown_key_repeater_modifier != null)
                                    {
                                        int modifierIdx = 0;
                                        for (int i = 1; i < _keyRepeaterModifierKeys.Length; i++)
                                        {
                                            if ((int)_keyRepeaterModifierKeys[i] == repeatOpt.modifier_code)
                                            {
                                                modifierIdx = i;
                                                break;
                                            }
                                        }
                                        _suppressModifierUiEvents = true;
                                        _dropdown_key_repeater_modifier.value = modifierIdx;
                                        _suppressModifierUiEvents = false;
                                    }
                                    _tog_key_repeater_mode._isOn = repeatOpt.key_repeater_mode;
                                    _obj_key_repeater_times.SetActive(!repeatOpt.key_repeater_mode);
                                    _input_key_repeater_times.text = repeatOpt.repeat_times.ToString();

                                    _tog_key_repeater_constant_type.gameObject.SetActive(_tog_key_repeater_mode._isOn);
                                    _tog_key_repeater_constant_type._isOn = repeatOpt.key_repeater_constant_type;

                                    _tog_key_repeater_interruptible.gameObject.SetActive(false);
                                    _tog_key_repeater_interruptible._isOn = repeatOpt.interruptible;

                                    _tog_key_repeater_delay_type.gameObject.SetActive(true);
                                    _tog_key_repeater_delay_type._isOn = repeatOpt.delay_type;

                                    _input_key_repeater_delay_from.text = repeatOpt.delay_from.ToString();
                                    _input_key_repeater_delay_to.text = repeatOpt.delay_to.ToString();
                                    _input_key_repeater_delay_to.transform.parent.gameObject.SetActive(!repeatOpt.delay_type);

                                    _txt_key_repeater_delay_from_title.text = repeatOpt.delay_type ? "Interval (ms)" : "From ( > 10ms)";
                                }
                                else
                                {
                                    // Unparsable repeat data is replaced by defaults both in the
                                    // controls and in storage. interruptible is set true in the
                                    // stored JSON, matching its toggle.
                                    _input_key_repeater_key.text = "";
                                    if (_dropdown_key_repeater_modifier != null)
                                    {
                                        _suppressModifierUiEvents = true;
                                        _dropdown_key_repeater_modifier.value = 0;
                                        _suppressModifierUiEvents = false;
                                    }
                                    _tog_key_repeater_mode._isOn = false;
                                    _obj_key_repeater_times.SetActive(true);

                                    _input_key_repeater_times.text = _default_repeat_times.ToString();

                                    _tog_key_repeater_constant_type.gameObject.SetActive(false);
                                    _tog_key_repeater_constant_type._isOn = false;

                                    _tog_key_repeater_interruptible.gameObject.SetActive(false);
                                    _tog_key_repeater_interruptible._isOn = true;

                                    _tog_key_repeater_delay_type.gameObject.SetActive(true);
                                    _tog_key_repeater_delay_type._isOn = false;

                                    _input_key_repeater_delay_from.text = _default_delay_from.ToString();
                                    _input_key_repeater_delay_to.text = _default_delay_to.ToString();
                                    _input_key_repeater_delay_to.transform.parent.gameObject.SetActive(true);

                                    _txt_key_repeater_delay_from_title.text = "From ( > 10ms)";

                                    code.action_type = EN_ACTION_TYPE.EN_KEY_REPEAT;
                                    code.action_data = JsonUtility.ToJson(new ST_ACTION_KEY_REPEAT_DATA()
                                    {
                                        modifier_code = 0,
                                        key_repeater_mode = false,
                                        key_repeater_constant_type = false,
                                        repeat_times = _default_repeat_times,
                                        delay_from = _default_delay_from,
                                        delay_to = _default_delay_to,
                                        delay_type = false,
                                        interruptible = true
                                    });

                                    Manager.instance.func_saveProfileToJsonFile();
                                }
                            }
                            break;
                        case EN_ACTION_TYPE.EN_INTERNAL_MODIFIER:
                            {
                                ST_ACTION_PROFILE_DATA action_profile_data = JsonUtility.FromJson<ST_ACTION_PROFILE_DATA>(code.action_data);
                                if (action_profile_data != null)
                                {
                                    // Shown without notify, with its panel: the type handler would reset the
                                    // stored data to that type's defaults.
                                    _dropdown_modifier_type.SetValueWithoutNotify((int)action_profile_data.type);
                                    // Panel 0 serves every type except free form, which uses panel
                                    // 1.
                                    _modifier_mode[0].SetActive(action_profile_data.type != EN_INTERNAL_MODIFIER_TYPE.EN_MOTION_CONTROLLER_FREE_FORM);
                                    _modifier_mode[1].SetActive(action_profile_data.type == EN_INTERNAL_MODIFIER_TYPE.EN_MOTION_CONTROLLER_FREE_FORM);

                                    if (action_profile_data.type == EN_INTERNAL_MODIFIER_TYPE.EN_PROFILE_SWITCH)
                                    {
                                        _dropdown_target_profile.value = action_profile_data.data;
                                        _dropdown_target_profile2.value = action_profile_data.data2;
                                    }
                                    else if (action_profile_data.type == EN_INTERNAL_MODIFIER_TYPE.EN_MOTION_CONTROLLER_FREE_FORM)
                                    {
                                        _dropdown_motion_controller_free_form.value = action_profile_data.data;
                                    }
                                }
                            }
                            break;
                        case EN_ACTION_TYPE.EN_PROGRAM:
                        {
                            _input_program_path.text = code.action_data;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Marks the selected key as a mouse action and stores the named action with the current
        /// mouse modifier.
        /// </summary>
        public void event_onChangeMouseKey(string value)
        {
            ProfileData profile = ProfileManager._activeProfile;

            ST_KEY_DATA code = profile.GetKeyData(MouseFunctions._selectedKey);

            code.action_type = EN_ACTION_TYPE.EN_MOUSE_FUNCTIONS;
            func_applyMouseActionData(value);
        }

        /// <summary>
        /// Handles text committed in the keyboard key field. Names that parse, ignoring case, as
        /// KeyCode.Mouse0 through Mouse6 (for example "mouse1") are rejected, and the field shows
        /// the stored key again. Empty text does the same. Anything else, including text that is
        /// not a KeyCode name, is stored.
        /// </summary>
        public void event_onChangeSimpleClick(string value)
        {
            if (!MouseFunctions._fixedKey)
            {
                return;
            }

            // Mouse button names are not accepted as keyboard keys; restore the previously stored key instead.
            if (System.Enum.TryParse(value, true, out KeyCode parsedKeyCode) &&
                parsedKeyCode >= KeyCode.Mouse0 && parsedKeyCode <= KeyCode.Mouse6)
            {
                ST_KEY_DATA existing = ProfileManager._activeProfile.GetKeyData(MouseFunctions._selectedKey);
                if (existing != null && existing.action_type == EN_ACTION_TYPE.EN_KEYBOARD_FUNCTIONS)
                {
                    string modifierToken;
                    string currentKey;
                    func_parseKeyboardCombo(existing.action_data, out modifierToken, out currentKey);
                    if (_input_keyboard_key != null)
                    {
                        _input_keyboard_key.SetTextWithoutNotify(currentKey);
                    }
                }
                return;
            }
            if (string.IsNullOrEmpty(value))
            {
                // Preserve previous keyboard key on empty input.
                ST_KEY_DATA code = ProfileManager._activeProfile.GetKeyData(MouseFunctions._selectedKey);
                if (code != null && code.action_type == EN_ACTION_TYPE.EN_KEYBOARD_FUNCTIONS)
                {
                    string modifierToken;
                    string currentKey;
                    func_parseKeyboardCombo(code.action_data, out modifierToken, out currentKey);
                    if (_input_keyboard_key != null)
                    {
                        _input_keyboard_key.SetTextWithoutNotify(currentKey);
                    }
                }
                return;
            }
            func_applyKeyboardActionData(value);
        }
        /// <summary>
        /// Copies the chosen key name into the text field without notify, so the field's own change
        /// events do not fire. It then stores that text with the current modifier.
        /// </summary>
        public void event_onChangeKeyboardKey(int idx)
        {
            if (!MouseFunctions._fixedKey)
            {
                return;
            }
            if (_input_keyboard_key != null)
            {
                _input_keyboard_key.SetTextWithoutNotify(_dropdown_keyboard_keys.options[idx].text);
            }
            func_applyKeyboardActionData(_input_keyboard_key != null ? _input_keyboard_key.text : "None");
        }

        /// <summary>
        /// Re-saves the keyboard action with the new modifier, using the key in the text field. If
        /// the field is empty, the key is recovered from stored data and shown again first.
        /// </summary>
        private void event_onChangeKeyboardModifier(int idx)
        {
            if (_suppressModifierUiEvents) {
                return;
            }

            if (!MouseFunctions._fixedKey)
            {
                return;
            }
            string keyToken = _input_keyboard_key != null ? _input_keyboard_key.text : "None";
            if (string.IsNullOrEmpty(keyToken))
            {
                ST_KEY_DATA current = ProfileManager._activeProfile.GetKeyData(MouseFunctions._selectedKey);
                if (current != null && current.action_type == EN_ACTION_TYPE.EN_KEYBOARD_FUNCTIONS)
                {
                    string modifierToken;
                    string currentKey;
                    func_parseKeyboardCombo(current.action_data, out modifierToken, out currentKey);
                    keyToken = currentKey;
                    if (_input_keyboard_key != null)
                    {
                        _input_keyboard_key.SetTextWithoutNotify(currentKey);
                    }
                }
            }
            func_applyKeyboardActionData(keyToken);
        }

        /// <summary>
        /// Option 0 stores macro_id -1; option idx stores _macro_id_ls[idx - 1]. Example: idx 2
        /// picks the second macro listed. Other settings in the JSON are kept.
        /// </summary>
        public void event_onChangeMacroId(int idx)
        {
            ST_KEY_DATA code = ProfileManager._activeProfile.GetKeyData(MouseFunctions._selectedKey);
            if (code != null && code.action_type == EN_ACTION_TYPE.EN_MACRO)
            {
                ST_MACRO_OPTIONS opt = JsonUtility.FromJson<ST_MACRO_OPTIONS>(code.action_data);
                if (opt != null)
                {
                    if (idx == 0)
                    {
                        opt.macro_id = -1;
                    }
                    else
                    {
                        opt.macro_id = _macro_id_ls[idx - 1];
                    }
                    code.action_data = JsonUtility.ToJson(opt);
                    Manager.instance.func_saveProfileToJsonFile();
                    MouseFunctions._selectedButton.func_updateActionType();
                }
            }
        }

        /// <summary>
        /// Repeat mode hides the repeat count and the interruptible toggle, and the other mode
        /// shows both. The toggles change even if they are not saved. The selected button is not
        /// refreshed here.
        /// </summary>
        public void event_onChangeMacroPlayMode(bool mode)
        {
            ST_KEY_DATA code = ProfileManager._activeProfile.GetKeyData(MouseFunctions._selectedKey);
            if (code != null && code.action_type == EN_ACTION_TYPE.EN_MACRO)
            {
                ST_MACRO_OPTIONS opt = JsonUtility.FromJson<ST_MACRO_OPTIONS>(code.action_data);
                if (opt != null)
                {
                    opt.macro_mode = mode;
                    _object_macro_repeat_times.SetActive(!mode);
                    if (!mode)
                    {
                        _tog_macro_interruptible.gameObject.SetActive(true);
                    }
                    else
                    {
                        _tog_macro_interruptible.gameObject.SetActive(false);
                    }
                    code.action_data = JsonUtility.ToJson(opt);
                    Manager.instance.func_saveProfileToJsonFile();
                }
            }
        }

        /// <summary>
        /// event on changed macro name
        /// </summary>
        /// <param name="macro_name"></param>
        private void event_onChangeMacroName(int macro_id, string macro_name)
        {
            int idx = 0;
            foreach (int id in _macro_id_ls)
            {
                if (id == macro_id)
                {
                    _dropdown_macro.options[idx + 1].text = macro_name;
                    break;
                }
                idx++;
            }
            _dropdown_macro.captionText.text = _dropdown_macro.options[_dropdown_macro.value].text;
        }
        
        /// <summary>
        /// When macros are created or deleted, the inspector and button are refreshed if the
        /// selected key is a macro action. The parameter is not read.
        /// </summary>
        private void event_onChangedMacroList(int unused = 0)
        {
            if (MouseFunctions._selectedKey != HedgeHogKeyCode.None)
            {
                ST_KEY_DATA code = ProfileManager._activeProfile.GetKeyData(MouseFunctions._selectedKey);
                if (code != null && code.action_type == EN_ACTION_TYPE.EN_MACRO)
                {
                    func_updateInspector(code);
                    MouseFunctions._selectedButton.func_updateActionType();
                }
            }
        }

        public void event_onChangeMacroConstantType(bool isConstant)
        {
            if (!MouseFunctions._fixedKey)
            {
                return;
            }

            // The interruptible toggle is hidden before the data is read, so it stays hidden even
            // if parsing fails.
            _tog_macro_interruptible.gameObject.SetActive(false);
            ST_KEY_DATA code = ProfileManager._activeProfile.GetKeyData(MouseFunctions._selectedKey);
            ST_MACRO_OPTIONS opt = JsonUtility.FromJson<ST_MACRO_OPTIONS>(code.action_data);
            if (opt == null)
            {
                return;
            }
            opt.constant_type = isConstant;
            code.action_data = JsonUtility.ToJson(opt);
            Manager.instance.func_saveProfileToJsonFile();
        }

        public void event_onChangeMacroRepeatTimes(string value)
        {
            if (!MouseFunctions._fixedKey)
            {
                return;
            }

            ST_KEY_DATA code = ProfileManager._activeProfile.GetKeyData(MouseFunctions._selectedKey);
            ST_MACRO_OPTIONS opt = JsonUtility.FromJson<ST_MACRO_OPTIONS>(code.action_data);
            // An empty field falls back to 5 and is refilled. int.Parse throws on text that is not
            // a whole number, so nothing is saved in that case.
            if (string.IsNullOrEmpty(value))
            {
                opt.repeat_times = _default_repeat_times;
                _input_macro_repeat_times.text = _default_repeat_times.ToString();
            }
            else
            {
                opt.repeat_times = int.Parse(value);
            }
            code.action_data = JsonUtility.ToJson(opt);
            Manager.instance.func_saveProfileToJsonFile();
        }

        public void event_onChangeMacroRepeatFrom(string value)
        {
            if (!MouseFunctions._fixedKey)
            {
                return;
            }

            if (MouseFunctions._lock)
            {
                return;
            }

            ST_KEY_DATA code = ProfileManager._activeProfile.GetKeyData(MouseFunctions._selectedKey);
            ST_MACRO_OPTIONS opt = JsonUtility.FromJson<ST_MACRO_OPTIONS>(code.action_data);
            // The start delay is raised to at least 10. If the "to" field is below it, that
            // field's text is raised to match. Example: "5" with to "50" stores 10, while "80"
            // with to "50" stores 80 and sets the to field to 80.
            int from = string.IsNullOrEmpty(value) ? _default_delay_from : int.Parse(value);
            int to = string.IsNullOrEmpty(_input_macro_delay_to.text) ? _default_delay_to : int.Parse(_input_macro_delay_to.text);
            from = Mathf.Max(_default_delay_from, from);
            if (to < from)
            {
                _input_macro_delay_to.text = from.ToString();
            }
            _input_macro_delay_from.text = from.ToString();
            opt.delay_from = from;
            code.action_data = JsonUtility.ToJson(opt);
            Manager.instance.func_saveProfileToJsonFile();
        }

        public void event_onChangeMacroInterruptible(bool flag)
        {
            if (!MouseFunctions._fixedKey)
            {
                return;
            }

            ST_KEY_DATA code = ProfileManager._activeProfile.GetKeyData(MouseFunctions._selectedKey);
            if (code != null && code.action_type == EN_ACTION_TYPE.EN_MACRO)
            {
                ST_MACRO_OPTIONS opt = JsonUtility.FromJson<ST_MACRO_OPTIONS>(code.action_data);
                if (opt != null)
                {
                    opt.interruptible = flag;
                    code.action_data = JsonUtility.ToJson(opt);
                    Manager.instance.func_saveProfileToJsonFile();
                }
            }
        }

        /// <summary>
        /// Switching repeat mode swaps the repeat count for the constant toggle. The constant
        /// setting is reset to false both on screen and in storage, and the UI changes even if the
        /// JSON cannot be parsed.
        /// </summary>
        public void event_onChangeKeyRepeaterMode(bool mode)
        {
            if (!MouseFunctions._fixedKey)
            {
                return;
            }

            _obj_key_repeater_times.SetActive(!mode);
            _tog_key_repeater_constant_type.gameObject.SetActive(mode);
            _tog_key_repeater_constant_type._isOn = false;

            ST_KEY_DATA code = ProfileManager._activeProfile.GetKeyData(MouseFunctions._selectedKey);
            ST_ACTION_KEY_REPEAT_DATA opt = JsonUtility.FromJson<ST_ACTION_KEY_REPEAT_DATA>(code.action_data);

            _tog_key_repeater_interruptible.gameObject.SetActive(false);
            if (opt == null)
            {
                return;
            }
            opt.key_repeater_mode = mode;
            opt.key_repeater_constant_type = false;
            code.action_data = JsonUtility.ToJson(opt);
            Manager.instance.func_saveProfileToJsonFile();
        }

        public void event_onChangeKeyRepeaterConstantType(bool isConstant)
        {
            if (!MouseFunctions._fixedKey)
            {
                return;
            }

            _tog_key_repeater_interruptible.gameObject.SetActive(false);

            ST_KEY_DATA code = ProfileManager._activeProfile.GetKeyData(MouseFunctions._selectedKey);
            ST_ACTION_KEY_REPEAT_DATA opt = JsonUtility.FromJson<ST_ACTION_KEY_REPEAT_DATA>(code.action_data);
            if (opt == null)
            {
                return;
            }
            opt.key_repeater_constant_type = isConstant;
            code.action_data = JsonUtility.ToJson(opt);
            Manager.instance.func_saveProfileToJsonFile();
        }

        /// <summary>
        /// A fixed delay copies delay_from into delay_to, so the stored range has equal bounds.
        /// Example: 30 to 50 becomes 30 to 30. Turning it off keeps the equal bounds.
        /// </summary>
        public void event_onChangeKeyRepeaterDelayType(bool isFixed)
        {
            if (!MouseFunctions._fixedKey || MouseFunctions._lock)
            {
                return;
            }

            _input_key_repeater_delay_to.transform.parent.gameObject.SetActive(!isFixed);
            _txt_key_repeater_delay_from_title.text = isFixed ? "Interval (ms)" : "From ( > 10ms)";

            ST_KEY_DATA code = ProfileManager._activeProfile.GetKeyData(MouseFunctions._selectedKey);
            ST_ACTION_KEY_REPEAT_DATA opt = JsonUtility.FromJson<ST_ACTION_KEY_REPEAT_DATA>(code.action_data);
            if (opt == null)
            {
                return;
            }
            if (isFixed)
            {
                opt.delay_to = opt.delay_from;
            }
            opt.delay_type = isFixed;
            code.action_data = JsonUtility.ToJson(opt);
            Manager.instance.func_saveProfileToJsonFile();
        }

        public void event_onChangeKeyRepeaterRepeatTimes(string value)
        {
            if (!MouseFunctions._fixedKey)
            {
                return;
            }

            ST_KEY_DATA code = ProfileManager._activeProfile.GetKeyData(MouseFunctions._selectedKey);
            ST_ACTION_KEY_REPEAT_DATA opt = JsonUtility.FromJson<ST_ACTION_KEY_REPEAT_DATA>(code.action_data);
            // As with macros, empty input falls back to 5 repeats and the field is refilled.
            if (string.IsNullOrEmpty(value))
            {
                opt.repeat_times = _default_repeat_times;
                _input_key_repeater_times.text = _default_repeat_times.ToString();
            }
            else
            {
                opt.repeat_times = int.Parse(value);
            }
            code.action_data = JsonUtility.ToJson(opt);
            Manager.instance.func_saveProfileToJsonFile();
        }

        public void event_onChangeKeyRepeaterKey(string value)
        {
            if (!MouseFunctions._fixedKey)
            {
                return;
            }

            ST_KEY_DATA code = ProfileManager._activeProfile.GetKeyData(MouseFunctions._selectedKey);
            ST_ACTION_KEY_REPEAT_DATA opt = JsonUtility.FromJson<ST_ACTION_KEY_REPEAT_DATA>(code.action_data);
            if (string.IsNullOrEmpty(value))
            {
                // Empty input stores 0 (KeyCode.None). Otherwise Enum.Parse needs an exact-case
                // KeyCode name, such as "A", and throws on anything else.
                opt.key_code = 0;
            }
            else
            {
                opt.key_code = (int)Enum.Parse(typeof(KeyCode), value);
            }

            code.action_data = JsonUtility.ToJson(opt);
            Manager.instance.func_saveProfileToJsonFile();
            MouseFunctions._selectedButton.func_updateActionType();
        }

        private void event_onChangeKeyRepeaterModifier(int idx)
        {
            if (_suppressModifierUiEvents) {
                return;
            }

            if (!MouseFunctions._fixedKey)
            {
                return;
            }

            ST_KEY_DATA code = ProfileManager._activeProfile.GetKeyData(MouseFunctions._selectedKey);
            ST_ACTION_KEY_REPEAT_DATA opt = JsonUtility.FromJson<ST_ACTION_KEY_REPEAT_DATA>(code.action_data);
            if (opt == null)
            {
                return;
            }

            // The clamped index picks the KeyCode to store. Example: idx 2 stores
            // (int)KeyCode.LeftShift.
            int clampedIdx = Mathf.Clamp(idx, 0, _keyRepeaterModifierKeys.Length - 1);
            opt.modifier_code = (int)_keyRepeaterModifierKeys[clampedIdx];
            code.action_data = JsonUtility.ToJson(opt);
            Manager.instance.func_saveProfileToJsonFile();
            MouseFunctions._selectedButton.func_updateActionType();
        }

        public void event_onChangeKeyRepeaterDelayFrom(string value)
        {
            if (!MouseFunctions._fixedKey)
            {
                return;
            }

            if (MouseFunctions._lock)
            {
                return;
            }

            ST_KEY_DATA code = ProfileManager._activeProfile.GetKeyData(MouseFunctions._selectedKey);
            ST_ACTION_KEY_REPEAT_DATA opt = JsonUtility.FromJson<ST_ACTION_KEY_REPEAT_DATA>(code.action_data);

            // Same rules as the macro delay-from handler: the minimum is 10, and a lower "to"
            // field is raised to the new start.
            int from = string.IsNullOrEmpty(value) ? _default_delay_from : int.Parse(value);
            int to = string.IsNullOrEmpty(_input_key_repeater_delay_to.text) ? _default_delay_to : int.Parse(_input_key_repeater_delay_to.text);
            from = Mathf.Max(_default_delay_from, from);
            if (to < from)
            {
                _input_key_repeater_delay_to.text = from.ToString();
            }
            _input_key_repeater_delay_from.text = from.ToString();
            opt.delay_from = from;
            code.action_data = JsonUtility.ToJson(opt);
            Manager.instance.func_saveProfileToJsonFile();
        }

        public void event_onChangeKeyRepeaterDelayTo(string value)
        {
            if (!MouseFunctions._fixedKey)
            {
                return;
            }

            if (MouseFunctions._lock)
            {
                return;
            }

            ST_KEY_DATA code = ProfileManager._activeProfile.GetKeyData(MouseFunctions._selectedKey);
            ST_ACTION_KEY_REPEAT_DATA opt = JsonUtility.FromJson<ST_ACTION_KEY_REPEAT_DATA>(code.action_data);

            int from = string.IsNullOrEmpty(_input_key_repeater_delay_from.text) ? _default_delay_from : int.Parse(_input_key_repeater_delay_from.text);
            int to = string.IsNullOrEmpty(value) ? _default_delay_to : int.Parse(value);
            // The end delay is the largest of 10, the current start and the typed value. Example:
            // start 30 and typed "20" give 30, which is written back to the field.
            to = Mathf.Max(new int[] { _default_delay_from, from, to });
            _input_key_repeater_delay_to.text = to.ToString();
            opt.delay_to = to;

            code.action_data = JsonUtility.ToJson(opt);
            Manager.instance.func_saveProfileToJsonFile();
        }

        public void event_onChangeKeyRepeaterInterruptible(bool flag)
        {
            if (!MouseFunctions._fixedKey)
            {
                return;
            }

            ST_KEY_DATA code = ProfileManager._activeProfile.GetKeyData(MouseFunctions._selectedKey);
            if (code != null && code.action_type == EN_ACTION_TYPE.EN_KEY_REPEAT)
            {
                ST_ACTION_KEY_REPEAT_DATA opt = JsonUtility.FromJson<ST_ACTION_KEY_REPEAT_DATA>(code.action_data);
                if (opt != null)
                {
                    opt.interruptible = flag;
                    code.action_data = JsonUtility.ToJson(opt);
                    Manager.instance.func_saveProfileToJsonFile();
                }
            }
        }

        /// <summary>
        /// Stores the chosen target option (0 None, n meaning profiles[n - 1]) as data. For a shift
        /// key with a real target, the selected key is turned into a plain switch to that target.
        /// In the target profile the same key becomes a shift entry pointing back at the active
        /// profile.
        /// </summary>
        public void event_onChangeProfileSwitch(int newProfileIdx)
        {
            if (!MouseFunctions._fixedKey || MouseFunctions._lock)
            {
                return;
            }

            ST_KEY_DATA code = ProfileManager._activeProfile.GetKeyData(MouseFunctions._selectedKey);
            ST_ACTION_PROFILE_DATA opt_selectedKey = JsonUtility.FromJson<ST_ACTION_PROFILE_DATA>(code.action_data);
            opt_selectedKey.data = newProfileIdx;

            // if current profile changed and type is sortcut then sync other keys with same target profile
            if (opt_selectedKey.type == EN_INTERNAL_MODIFIER_TYPE.EN_PROFILE_SHIFT)
            {
                if (newProfileIdx > 0)
                {
                    int profile_switch_idx = ProfileManager.activeProfileIndex;

                    // super + newProfile => switch to activeProfile
                    int modifierProfileIdx = newProfileIdx - 1;
                    opt_selectedKey.type = EN_INTERNAL_MODIFIER_TYPE.EN_PROFILE_SWITCH;

                    // Example: active profile index 0 and option 2 give modifierProfileIdx 1. The
                    // selected key stores switch to option 2, and profiles[1]'s copy of the key
                    // stores shift with data 1, which is the active profile's option.
                    if (modifierProfileIdx >= 0 && modifierProfileIdx < Manager.activeMouseProfile.profiles.Count)
                    {
                        // A target profile with no entry for this key gets one, as in
                        // event_onChangeActionType.
                        if (Manager.activeMouseProfile.profiles[modifierProfileIdx].GetKeyData(MouseFunctions._selectedKey) == null)
                        {
                            Manager.activeMouseProfile.profiles[modifierProfileIdx]._key_data.Add(new ST_KEY_DATA() { key_code = MouseFunctions._selectedKey });
                        }
                        ST_KEY_DATA comboKey = Manager.activeMouseProfile.profiles[modifierProfileIdx].GetKeyData(MouseFunctions._selectedKey);
                        ST_ACTION_PROFILE_DATA opt_comboKey = new ST_ACTION_PROFILE_DATA()
                        {
                            type = EN_INTERNAL_MODIFIER_TYPE.EN_PROFILE_SHIFT,
                            trigger_type = false,
                            data = profile_switch_idx + 1,
                            data2 = 0,
                        };

                        comboKey.action_type = EN_ACTION_TYPE.EN_INTERNAL_MODIFIER;
                        comboKey.action_data = JsonUtility.ToJson(opt_comboKey);
                    }
                }
            }

            code.action_data = JsonUtility.ToJson(opt_selectedKey);
            Manager.instance.func_saveProfileToJsonFile();
        }

        /// <summary>
        /// Sets the second target, the on-release profile for advanced switching.
        /// </summary>
        public void event_onChangeProfileSwitch2(int newProfileIdx)
        {
            if (!MouseFunctions._fixedKey)
            {
                return;
            }

            ST_KEY_DATA code = ProfileManager._activeProfile.GetKeyData(MouseFunctions._selectedKey);
            ST_ACTION_PROFILE_DATA opt_selectedKey = JsonUtility.FromJson<ST_ACTION_PROFILE_DATA>(code.action_data);
            opt_selectedKey.data2 = newProfileIdx;
            code.action_data = JsonUtility.ToJson(opt_selectedKey);
            Manager.instance.func_saveProfileToJsonFile();
        }

        /// <summary>
        /// Option 0 stores trigger_type true and any other option stores false.
        /// </summary>
        public void event_onChangeProfileSwitchTrigger(int trigger)
        {
            if (!MouseFunctions._fixedKey)
            {
                return;
            }

            ST_KEY_DATA code = ProfileManager._activeProfile.GetKeyData(MouseFunctions._selectedKey);
            ST_ACTION_PROFILE_DATA opt = JsonUtility.FromJson<ST_ACTION_PROFILE_DATA>(code.action_data);
            opt.trigger_type = (trigger == 0 ? true : false);
            code.action_data = JsonUtility.ToJson(opt);
            Manager.instance.func_saveProfileToJsonFile();
        }

        /// <summary>
        /// Replaces the key's modifier data with the defaults of the chosen type and shows its
        /// panel. Indices 0–3 map to switch, free form, shift and advanced. Any other index hides
        /// every panel and stores a freshly constructed object. The write after the branches
        /// replaces action_data as a whole.
        /// </summary>
        public void event_onChangeModifierType(int idx)
        {
            if (!MouseFunctions._fixedKey || MouseFunctions._lock)
            {
                return;
            }

            // hide all modifier panels first.
            foreach (GameObject panel in _modifier_mode)
            {
                panel.SetActive(false);
            }

            ST_KEY_DATA code = ProfileManager._activeProfile.GetKeyData(MouseFunctions._selectedKey);
            ST_ACTION_PROFILE_DATA opt = new ST_ACTION_PROFILE_DATA();

            if (idx == 0)   // swictch to target profile
            {
                _modifier_mode[0].SetActive(true);
                _dropdown_target_profile.gameObject.SetActive(true);
                _dropdown_target_profile.value = 0;
                _dropdown_profile_switch_trigger.value = 0;
                _dropdown_target_profile2.gameObject.SetActive(false);
                if (_txt_target_profile_label != null)
                {
                    _txt_target_profile_label.text = "Switch to Profile:";
                }

                opt.type = EN_INTERNAL_MODIFIER_TYPE.EN_PROFILE_SWITCH;
                opt.trigger_type = true;
                opt.data = 0;
                opt.data2 = 0;
            }
            else if (idx == 1) // motion controller free form
            {
                _modifier_mode[1].SetActive(true);

                _dropdown_motion_controller_free_form.value = 0;

                opt.type = EN_INTERNAL_MODIFIER_TYPE.EN_MOTION_CONTROLLER_FREE_FORM;
                opt.data = 0;
            }
            else if (idx == 2)  // profile shift mode (super key)
            {
                _modifier_mode[0].SetActive(true);
                _dropdown_target_profile.gameObject.SetActive(true);
                _dropdown_target_profile.value = 0;
                _dropdown_target_profile2.gameObject.SetActive(false);
                if (_txt_target_profile_label != null)
                {
                    _txt_target_profile_label.text = "Shift to Profile:";
                }

                opt.type = EN_INTERNAL_MODIFIER_TYPE.EN_PROFILE_SHIFT;
                opt.trigger_type = false;
                opt.data = 0;
                opt.data2 = 0;
            }
            else if (idx == 3)  // advanced profile swithcing (on/off)
            {
                _modifier_mode[0].SetActive(true);
                _dropdown_target_profile.gameObject.SetActive(true);
                _dropdown_target_profile.value = 0;
                _dropdown_target_profile2.gameObject.SetActive(true);
                _dropdown_target_profile2.value = 0;
                if (_txt_target_profile_label != null)
                {
                    _txt_target_profile_label.text = "Switch to Profile (On Press):";
                }
                if (_txt_target_profile2_label != null)
                {
                    _txt_target_profile2_label.text = "Switch to Profile (On Release):";
                }

                opt.type = EN_INTERNAL_MODIFIER_TYPE.EN_ADVANCED_PROFILE_SWITCHING;
                opt.trigger_type = false;
                opt.data = 0;
                opt.data2 = 0;
            }

            code.action_data = JsonUtility.ToJson(opt);
            Manager.instance.func_saveProfileToJsonFile();
            MouseFunctions._selectedButton.func_updateActionType();
        }

        /// <summary>
        /// Stores a new object holding only the free-form type and the chosen option, so any other
        /// fields take their defaults.
        /// </summary>
        public void event_onChangeMotionControllerFreeForm(int idx)
        {
            ST_KEY_DATA code = ProfileManager._activeProfile.GetKeyData(MouseFunctions._selectedKey);
            ST_ACTION_PROFILE_DATA opt = new ST_ACTION_PROFILE_DATA()
            {
                type = EN_INTERNAL_MODIFIER_TYPE.EN_MOTION_CONTROLLER_FREE_FORM,
                data = idx
            };
            code.action_data = JsonUtility.ToJson(opt);
            Manager.instance.func_saveProfileToJsonFile();
        }

        /// <summary>
        /// Stored on the profile's control data, so it affects the whole profile rather than the
        /// selected key.
        /// </summary>
        public void event_onChangeFreeformCenterJoyMode(bool back)
        {
            if (!MouseFunctions._fixedKey)
            {
                return;
            }

            if (MouseFunctions._lock)
            {
                return;
            }

            ProfileManager._activeProfile._control_data.freeform_center_joystick_mode = back;
            Manager.instance.func_saveProfileToJsonFile();
        }

        public void func_onChangeDpiFreeformSlider(float p)
        {
            // The slider value is truncated toward zero, for example 37.8 becomes 37.
            uint u_p = (uint)p;

            _input_dpi_freeform.text = u_p.ToString();

            ProfileManager._activeProfile._dpi_data.freeform_dpi = u_p;

            Manager.instance.func_saveProfileToJsonFile();
        }

        public void event_onChangeFreeformDPIInput(string value)
        {
            if (!MouseFunctions._fixedKey)
            {
                return;
            }

            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            // Limits the value to 1–100: "0" becomes 1, "250" becomes 100 and "42" stays.
            // uint.Parse throws on negative or non-numeric text before anything changes.
            uint u_v = uint.Parse(value);
            if (u_v > 100)
            {
                u_v = 100;
                value = "100";
            }
            else if (u_v == 0)
            {
                u_v = 1;
                value = "1";
            }

            _input_dpi_freeform.text = value;
            _slider_dpi_freeform.value = u_v;

            ProfileManager._activeProfile._dpi_data.freeform_dpi = u_v;

            Manager.instance.func_saveProfileToJsonFile();
        }

        public void event_onChangeProgramPath(string value)
        {
            // Stores the path text as the key's action data with no checks.
            ProfileManager._activeProfile.GetKeyData(MouseFunctions._selectedKey).action_data = value;
            Manager.instance.func_saveProfileToJsonFile();
        }

        public void func_onBrowseProgram()
        {
            string[] filter = new string[0];
            // An empty filter array applies no file type restriction. A cancelled dialog returns
            // an empty path, and nothing changes.
            string path = FileBrowser.Instance.OpenSingleFile("Select Program", "", "", filter);
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            // Setting text rather than SetTextWithoutNotify lets the field's change listeners run
            // for the chosen path.
            _input_program_path.text = path;
        }

        private void OnEnable()
        {
            // The inspector is filled before subscribing, so it shows the current profile even if
            // no change event follows.
            event_onChangeProfile();

            ProfileManager.OnChangeProfile += event_onChangeProfile;
            ProfileManager.OnChangeProfileName += event_onChangeProfileName;
            MacroEntry.OnChangeMacroName += event_onChangeMacroName;
            MacroEntry.OnDelete += event_onChangedMacroList;
            MacroController.OnCreateMacro += event_onChangedMacroList;

            // Keyboard key capture field ignores mouse buttons.
            if (_input_keyboard_key != null)
            {
                var inputKey = _input_keyboard_key.GetComponent<InputKey>();
                if (inputKey != null)
                {
                    // The keyboard key capture is told to ignore mouse buttons, in line with
                    // event_onChangeSimpleClick rejecting mouse names.
                    inputKey._ignoreMouseButtons = true;
                }
            }
        }

        private void OnDisable()
        {
            // Removes the same five handlers added in OnEnable, so a disabled inspector stops
            // reacting and re-enabling does not subscribe twice.
            ProfileManager.OnChangeProfile -= event_onChangeProfile;
            ProfileManager.OnChangeProfileName -= event_onChangeProfileName;
            MacroEntry.OnChangeMacroName -= event_onChangeMacroName;
            MacroEntry.OnDelete -= event_onChangedMacroList;
            MacroController.OnCreateMacro -= event_onChangedMacroList;
        }
    }
}
