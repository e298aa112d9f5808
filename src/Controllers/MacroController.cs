/*
 * Edits the active profile's macros. It rebuilds two lists of row objects from
 * ProfileManager._activeProfile and applies the changes those rows report through static
 * MacroEntry and MacroSingleEntry events. After each change it keeps, it saves the whole profile
 * through Manager.instance. The viewed macro is held only as an id and is looked up again on each
 * use, so a profile switch or a deletion leaves no stale object behind. Recording collects
 * InputController key events into a MacroDataHelper and turns them into steps when recording
 * stops. OnEnable subscribes to all events and reloads both lists; OnDisable unsubscribes and ends
 * recording.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EVVOTIA.DataStructure;
using EVVOTIA.Managers;
using TMPro;
using UnityEngine;

namespace EVVOTIA.Controllers
{
    /// <summary>
    /// The macro screen: lists the active profile's macros as MacroEntry rows and the steps of the
    /// viewed macro as MacroSingleEntry rows, and stores every change in the profile file.
    /// </summary>
    public class MacroController : MonoBehaviour
    {
        /// <summary>
        /// Raised with the new id after a macro is created or duplicated, once it is already saved
        /// and listed.
        /// </summary>
        public static Action<int> OnCreateMacro;

        [Header("UI Controls")]
        public GameObject _prefab_macro_entry;
        public Transform _macro_list;
        public GameObject _prefab_macro_single_entry;
        public Transform _macro_step_list;
        public TextMeshProUGUI _txt_macro_error_message;
        public TextMeshProUGUI _txt_viewed_macro_name;

        [Header("Control Variables")]
        private int _viewedMacroId = -1;
        private bool _recording = false;
        /// <summary>
        /// Time.time of the last recorded key, or -1 before the first one, which gives the first
        /// key a delay of 0.
        /// </summary>
        private float _lastRecordTime = -1f;
        /// <summary>
        /// Buffer of recorded key events; it is emptied only when a new recording starts.
        /// </summary>
        private MacroDataHelper _recordHelper = new MacroDataHelper();

        private ST_MACRO_DATA _viewedMacro
        {
            get
            {
                return ProfileManager._activeProfile == null ? null : ProfileManager._activeProfile.GetMacroData(_viewedMacroId);
            }
        }

        private void func_showMessage(string message)
        {
            _txt_macro_error_message.text = message;
            // An empty message hides the label.
            _txt_macro_error_message.gameObject.SetActive(!string.IsNullOrEmpty(message));
        }

        private static void func_clearChildren(Transform parent)
        {
            // Walks backwards so that removing a child does not shift the indexes still to be
            // visited. DestroyImmediate removes each row at once, so the rebuild that follows does
            // not find the old rows.
            for (int i = parent.childCount - 1; i >= 0; i--)
            {
                DestroyImmediate(parent.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Rebuilds the macro rows from the active profile.
        /// </summary>
        private void func_updateMacroList()
        {
            func_clearChildren(_macro_list);
            if (ProfileManager._activeProfile == null)
            {
                return;
            }
            // Rows are created in the order of the profile's macro list.
            foreach (ST_MACRO_DATA macro in ProfileManager._activeProfile._macro_data)
            {
                MacroEntry entry = Instantiate(_prefab_macro_entry, _macro_list).GetComponent<MacroEntry>();
                entry.func_setMacroId(macro.macro_id, macro.macro_name);
            }
        }

        /// <summary>
        /// Rebuilds the step rows of the viewed macro.
        /// </summary>
        private void func_updateStepList()
        {
            func_clearChildren(_macro_step_list);
            ST_MACRO_DATA macro = _viewedMacro;
            _txt_viewed_macro_name.text = macro != null ? macro.macro_name : "";
            if (macro == null)
            {
                return;
            }
            foreach (ST_SINGLE_MACRO_DATA step in macro.data)
            {
                MacroSingleEntry entry = Instantiate(_prefab_macro_single_entry, _macro_step_list).GetComponent<MacroSingleEntry>();
                entry.func_setType(step.type);
                // Types 0 and 1 show a key, 2 shows a scroll amount, and every other type, 3
                // included, shows a delay.
                if (step.type < 2)
                {
                    entry.func_setKeyboardKey((KeyCode)step.key_code);
                }
                else if (step.type == 2)
                {
                    entry.func_setMouseScroll(step.scroll_angle);
                }
                else
                {
                    entry.func_setDelay(step.duration);
                }
            }
        }

        private bool func_canAddMacro()
        {
            // When the profile already holds MAX_MACRO_COUNT macros, both create and duplicate
            // show this error and add nothing.
            if (ProfileManager._activeProfile._macro_data.Count >= HedgeHogConst.MAX_MACRO_COUNT)
            {
                func_showMessage(string.Format("Error : You can't create more than {0} macros.", HedgeHogConst.MAX_MACRO_COUNT));
                return false;
            }
            return true;
        }

        private bool func_canAddSteps(ST_MACRO_DATA macro, int count)
        {
            // count is the number of steps about to be added, so a batch is refused whole: with a
            // limit of 10, 8 stored steps plus 3 recorded ones are rejected together.
            if (macro.data.Count + count > HedgeHogConst.MAX_MACRO_ENTRY_COUNT)
            {
                func_showMessage(string.Format("Error : A macro can't have more than {0} steps.", HedgeHogConst.MAX_MACRO_ENTRY_COUNT));
                return false;
            }
            return true;
        }

        private void func_addMacro(ST_MACRO_DATA macro)
        {
            // The profile is saved before the list is rebuilt and before OnCreateMacro fires, so
            // listeners find the macro already stored.
            ProfileManager._activeProfile._macro_data.Add(macro);
            Manager.instance.func_saveProfileToJsonFile();
            func_updateMacroList();
            OnCreateMacro?.Invoke(macro.macro_id);
        }

        public void func_createMacro()
        {
            func_showMessage("");
            if (!func_canAddMacro())
            {
                return;
            }
            // The new id is one above the profile's maxMacroId. If that is the highest id in use,
            // macros 1 and 4 give a new id of 5.
            int id = ProfileManager._activeProfile.maxMacroId + 1;
            func_addMacro(new ST_MACRO_DATA() { macro_id = id, macro_name = "Macro " + id });
        }

        /// <summary>
        /// Adds a step to the viewed macro: 0 and 1 keyboard, 2 scroll, 3 delay.
        /// </summary>
        public void func_addStep(int type)
        {
            func_showMessage("");
            ST_MACRO_DATA macro = _viewedMacro;
            if (macro == null || !func_canAddSteps(macro, 1))
            {
                return;
            }
            // A scroll step starts at 1 and a delay step at 10. Every other field starts at 0, and
            // key_code is left at its default.
            macro.data.Add(new ST_SINGLE_MACRO_DATA() { type = type, scroll_angle = type == 2 ? 1 : 0, duration = type == 3 ? 10 : 0 });
            Manager.instance.func_saveProfileToJsonFile();
            func_updateStepList();
        }

        /// <summary>
        /// While on, each key pressed and released is recorded with the time since the one before;
        /// when turned off, the keys become delay and keyboard steps of the viewed macro.
        /// </summary>
        public void event_onRecord(bool record)
        {
            // A repeated call with the same state is ignored, so a toggle firing twice neither
            // clears the buffer nor adds the steps twice.
            if (record == _recording)
            {
                return;
            }
            _recording = record;
            if (record)
            {
                _recordHelper.RemoveAll();
                _lastRecordTime = -1f;
                return;
            }

            // Stopping with no viewed macro drops what was recorded.
            ST_MACRO_DATA macro = _viewedMacro;
            if (macro == null)
            {
                return;
            }
            List<ST_SINGLE_MACRO_DATA> steps = new List<ST_SINGLE_MACRO_DATA>();
            for (int i = 0; i < _recordHelper.GetCount(); i++)
            {
                MacroData d = _recordHelper.GetDataElementByIndex(i);
                // A delay step is put before a key only when time passed since the previous key.
                // The first key always has delay 0, so it never gets one.
                if (d.Delay > 0)
                {
                    steps.Add(new ST_SINGLE_MACRO_DATA() { type = 3, duration = d.Delay });
                }
                steps.Add(new ST_SINGLE_MACRO_DATA() { type = d.Type, key_code = (int)d.Key });
            }
            func_showMessage("");
            // An empty recording, or one that would pass the step limit, adds nothing. The buffer
            // stays as it is until the next recording starts.
            if (steps.Count == 0 || !func_canAddSteps(macro, steps.Count))
            {
                return;
            }
            macro.data.AddRange(steps);
            Manager.instance.func_saveProfileToJsonFile();
            func_updateStepList();
        }

        void event_onKeyDown(KeyCode key)
        {
            func_recordKey(0, key);
        }

        void event_onKeyUp(KeyCode key)
        {
            func_recordKey(1, key);
        }

        /// <summary>
        /// Records a key going down (type 0) or up (type 1).
        /// </summary>
        void func_recordKey(int type, KeyCode key)
        {
            // Mouse buttons are skipped because InputController reports them as well, so clicks on
            // the UI during recording do not become steps.
            if (!_recording || (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6))
            {
                return;
            }
            // The value is the milliseconds since the previous recorded key, rounded: a gap of
            // 0.1234 s gives 123.
            int delay = _lastRecordTime < 0f ? 0 : Mathf.Max(0, (int)Math.Round((Time.time - _lastRecordTime) * 1000f));
            _lastRecordTime = Time.time;
            _recordHelper.AddToTail(type, key, delay, 0);
        }

        void event_onDeleteMacro(int id)
        {
            // The macro list is not rebuilt here; the row that raised the event is left to remove
            // itself.
            ProfileManager._activeProfile.RemoveMacro(id);
            if (id == _viewedMacroId)
            {
                _viewedMacroId = -1;
                // The viewed macro is gone, so the step rows and title are cleared now.
                func_updateStepList();
            }
            Manager.instance.func_saveProfileToJsonFile();
            StartCoroutine(func_renumberRows());
        }

        /// <summary>
        /// A deleted row destroys itself at the end of the frame; the rows left are numbered again
        /// once it is gone.
        /// </summary>
        IEnumerator func_renumberRows()
        {
            yield return null;
            foreach (MacroEntry entry in _macro_list.GetComponentsInChildren<MacroEntry>())
            {
                // Each remaining row in both lists recomputes its number, whichever list lost a
                // row.
                entry.event_onChangeMacroEntryOrder();
            }
            foreach (MacroSingleEntry entry in _macro_step_list.GetComponentsInChildren<MacroSingleEntry>())
            {
                entry.event_onChangeMacroSingleEntryOrder();
            }
        }

        void event_onDuplicateMacro(int id)
        {
            func_showMessage("");
            ST_MACRO_DATA source = ProfileManager._activeProfile.GetMacroData(id);
            if (source == null || !func_canAddMacro())
            {
                return;
            }
            // The JSON round trip yields a separate object with its own step list, so editing the
            // copy leaves the source untouched.
            ST_MACRO_DATA copy = JsonUtility.FromJson<ST_MACRO_DATA>(JsonUtility.ToJson(source));
            copy.macro_id = ProfileManager._activeProfile.maxMacroId + 1;
            // "Macro 3" becomes "Macro 3_2". Duplicating the same source again gives that same
            // name a second time.
            copy.macro_name += "_2";
            func_addMacro(copy);
        }

        void event_onViewMacro(MacroEntry entry)
        {
            // The view is stored by id, so the step list follows the profile data and not the row
            // object.
            _viewedMacroId = entry._macro_id;
            func_updateStepList();
        }

        void event_onChangeMacroName(int id, string name)
        {
            ST_MACRO_DATA macro = ProfileManager._activeProfile.GetMacroData(id);
            if (macro == null)
            {
                return;
            }
            macro.macro_name = name;
            Manager.instance.func_saveProfileToJsonFile();
            if (id == _viewedMacroId)
            {
                // The title is set directly; the step rows do not depend on the name.
                _txt_viewed_macro_name.text = name;
            }
        }

        void event_onDeleteStep(int index)
        {
            ST_MACRO_DATA macro = _viewedMacro;
            // index is the step's position in macro.data, so the rows must keep the list's order.
            // Indexes out of range are ignored.
            if (macro == null || index < 0 || index >= macro.data.Count)
            {
                return;
            }
            // Only the data is removed; the row removes itself, and the remaining rows are
            // renumbered a frame later.
            macro.data.RemoveAt(index);
            Manager.instance.func_saveProfileToJsonFile();
            StartCoroutine(func_renumberRows());
        }

        void event_onDuplicateStep(int index)
        {
            func_showMessage("");
            ST_MACRO_DATA macro = _viewedMacro;
            if (macro == null || index < 0 || index >= macro.data.Count || !func_canAddSteps(macro, 1))
            {
                return;
            }
            // The copy goes right after its source: duplicating index 2 of five steps puts the
            // copy at index 3 and moves the later steps down by one.
            macro.data.Insert(index + 1, JsonUtility.FromJson<ST_SINGLE_MACRO_DATA>(JsonUtility.ToJson(macro.data[index])));
            Manager.instance.func_saveProfileToJsonFile();
            func_updateStepList();
        }

        /// <summary>
        /// Keyboard steps take a KeyCode name, scroll and delay steps a number; text that does not
        /// parse changes nothing.
        /// </summary>
        void event_onChangeStep(int index, string value)
        {
            ST_MACRO_DATA macro = _viewedMacro;
            if (macro == null || index < 0 || index >= macro.data.Count)
            {
                return;
            }
            ST_SINGLE_MACRO_DATA step = macro.data[index];
            bool parsed;
            if (step.type < 2)
            {
                // Enum.TryParse is case-sensitive and also accepts numeric text, so "A" and "97"
                // both give KeyCode.A, while "a" fails. IsDefined rejects numbers that name no
                // KeyCode.
                parsed = Enum.TryParse(value, out KeyCode key) && Enum.IsDefined(typeof(KeyCode), key);
                if (parsed)
                {
                    step.key_code = (int)key;
                }
            }
            else
            {
                parsed = int.TryParse(value, out int number);
                // A scroll step takes the number as its angle, and any other non-keyboard step
                // takes it as its duration. Negative numbers are stored as given.
                if (parsed && step.type == 2)
                {
                    step.scroll_angle = number;
                }
                else if (parsed)
                {
                    step.duration = number;
                }
            }
            if (parsed)
            {
                Manager.instance.func_saveProfileToJsonFile();
            }
            // Rebuilt either way, so a row that did not parse shows its stored value again.
            func_updateStepList();
        }

        void event_onChangeProfile()
        {
            // The new profile has different macros, so the view is cleared rather than looking up
            // the old id in it.
            _viewedMacroId = -1;
            func_updateMacroList();
            func_updateStepList();
        }

        void OnEnable()
        {
            func_showMessage("");
            // Reloads both lists each time the screen is shown, because the profile may have
            // changed while no handler was subscribed.
            event_onChangeProfile();
            ProfileManager.OnChangeProfile += event_onChangeProfile;
            InputController.OnKeyDown += event_onKeyDown;
            InputController.OnKeyUp += event_onKeyUp;
            MacroEntry.OnDelete += event_onDeleteMacro;
            MacroEntry.OnDuplicate += event_onDuplicateMacro;
            MacroEntry.OnView += event_onViewMacro;
            MacroEntry.OnChangeMacroName += event_onChangeMacroName;
            MacroSingleEntry.OnDelete += event_onDeleteStep;
            MacroSingleEntry.OnDuplicate += event_onDuplicateStep;
            MacroSingleEntry.OnChanged += event_onChangeStep;
        }

        void OnDisable()
        {
            ProfileManager.OnChangeProfile -= event_onChangeProfile;
            InputController.OnKeyDown -= event_onKeyDown;
            InputController.OnKeyUp -= event_onKeyUp;
            MacroEntry.OnDelete -= event_onDeleteMacro;
            MacroEntry.OnDuplicate -= event_onDuplicateMacro;
            MacroEntry.OnView -= event_onViewMacro;
            MacroEntry.OnChangeMacroName -= event_onChangeMacroName;
            MacroSingleEntry.OnDelete -= event_onDeleteStep;
            MacroSingleEntry.OnDuplicate -= event_onDuplicateStep;
            MacroSingleEntry.OnChanged -= event_onChangeStep;
            // Ends recording without turning the captured keys into steps. A later
            // event_onRecord(false) then returns early, since the state already matches.
            _recording = false;
        }
    }
}
