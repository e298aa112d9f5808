/*
 * Shows, on one key of the mouse picture, the name of the action that the active profile stores
 * for that key, and tracks whether the pointer is over it. func_updateActionType looks up the key
 * data for _code in ProfileManager._activeProfile and passes it to func_getActionTitle. That
 * method reads action_data as plain text for mouse and keyboard actions, as a file path for
 * programs, and as JSON for macro, key-repeat and internal-modifier actions. The pointer events
 * set and clear _overlap, and disabling the button clears it too. func_flipControl stores the
 * first local position it sees and places the button relative to it on every call.
 */
using EVVOTIA.DataStructure;
using EVVOTIA.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EVVOTIA.Controllers
{
    /// <summary>
    /// One key of the mouse picture. Its title shows the action stored for its key in the active
    /// profile; MouseFunctions reads _overlap and _show to select it.
    /// </summary>
    public class HedgeHogButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [Header("Control Variables")]
        public HedgeHogKeyCode _code;
        public TextMeshProUGUI _txt_title;

        /// <summary>
        /// True while the pointer is over the button.
        /// </summary>
        public bool _overlap;

        /// <summary>
        /// False while an action filter hides the button.
        /// </summary>
        public bool _show = true;

        /// <summary>
        /// Captured on the first func_flipControl call. Later flips mirror this stored value rather
        /// than the current position, so flipping back and forth never drifts.
        /// </summary>
        private Vector3 _initPos;
        private bool _hasInitPos = false;

        public bool isActive
        {
            get
            {
                return gameObject.activeInHierarchy;
            }
        }

        public void func_updateActionType()
        {
            ProfileData profile = ProfileManager._activeProfile;
            // With no active profile the title keeps whatever text it already had.
            if (profile == null)
            {
                return;
            }
            _txt_title.text = func_getActionTitle(profile, profile.GetKeyData(_code));
        }

        /// <summary>
        /// Mouse and keyboard actions keep their display text directly in action_data, and a
        /// program action keeps a path there: "a/b/run.exe" is shown as "run.exe", and an empty
        /// path shows "Program".
        /// </summary>
        private static string func_getActionTitle(ProfileData profile, ST_KEY_DATA data)
        {
            if (data == null)
            {
                return "Disabled";
            }

            switch (data.action_type)
            {
                case EN_ACTION_TYPE.EN_MOUSE_FUNCTIONS:
                case EN_ACTION_TYPE.EN_KEYBOARD_FUNCTIONS:
                    return data.action_data;
                case EN_ACTION_TYPE.EN_MACRO:
                {
                    ST_MACRO_OPTIONS opt = JsonUtility.FromJson<ST_MACRO_OPTIONS>(data.action_data);
                    // If GetMacroData gives null, for example for an id the profile no longer
                    // holds, the title falls back to "Macro".
                    ST_MACRO_DATA macro = opt != null ? profile.GetMacroData(opt.macro_id) : null;
                    return macro != null ? macro.macro_name : "Macro";
                }
                case EN_ACTION_TYPE.EN_KEY_REPEAT:
                {
                    ST_ACTION_KEY_REPEAT_DATA opt = JsonUtility.FromJson<ST_ACTION_KEY_REPEAT_DATA>(data.action_data);
                    // key_code is read as a Unity KeyCode, so a stored 32 is shown as "Repeat
                    // Space".
                    return opt != null ? "Repeat " + ((KeyCode)opt.key_code).ToString() : "Key Repeater";
                }
                case EN_ACTION_TYPE.EN_INTERNAL_MODIFIER:
                {
                    ST_ACTION_PROFILE_DATA opt = JsonUtility.FromJson<ST_ACTION_PROFILE_DATA>(data.action_data);
                    if (opt == null)
                    {
                        return "Internal Modifier";
                    }
                    switch (opt.type)
                    {
                        case EN_INTERNAL_MODIFIER_TYPE.EN_MOTION_CONTROLLER_FREE_FORM:
                            return "Free Form";
                        case EN_INTERNAL_MODIFIER_TYPE.EN_PROFILE_SHIFT:
                            return "Profile Shift";
                        case EN_INTERNAL_MODIFIER_TYPE.EN_ADVANCED_PROFILE_SWITCHING:
                            return "Advanced Switch";
                        // EN_PROFILE_SWITCH lands here, and so does any stored type number that is
                        // not in the enum.
                        default:
                            return "Profile Switch";
                    }
                }
                case EN_ACTION_TYPE.EN_PROGRAM:
                    return string.IsNullOrEmpty(data.action_data) ? "Program" : System.IO.Path.GetFileName(data.action_data);
                default:
                    return "Disabled";
            }
        }

        /// <summary>
        /// Mirrors the x position for the left mouse; false puts the button back where it started.
        /// </summary>
        public void func_flipControl(bool flip)
        {
            // The first call fixes the reference position, whether flip is true or false.
            if (!_hasInitPos)
            {
                _initPos = transform.localPosition;
                _hasInitPos = true;
            }
            // Only x is negated, about the parent's origin: an x of 40 becomes -40, while y and z
            // stay as they are.
            transform.localPosition = new Vector3(flip ? -_initPos.x : _initPos.x, _initPos.y, _initPos.z);
        }

        public void event_onChangeToggle(bool isOn)
        {
            // The search includes inactive children. SetIsOnWithoutNotify changes the toggle
            // without raising its onValueChanged, so no listener runs again.
            Toggle toggle = GetComponentInChildren<Toggle>(true);
            if (toggle != null)
            {
                toggle.SetIsOnWithoutNotify(isOn);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _overlap = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _overlap = false;
        }

        /// <summary>
        /// Clears the hover flag so that a button hidden while under the pointer is not left marked
        /// as hovered.
        /// </summary>
        void OnDisable()
        {
            _overlap = false;
        }
    }
}
