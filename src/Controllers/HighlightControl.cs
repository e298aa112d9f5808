using EVVOTIA.DataStructure;
using EVVOTIA.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace EVVOTIA.Controllers
{
    /// <summary>
    /// One view of the mouse with its buttons: filters them by action type and counts the matches.
    /// </summary>
    public class HighlightControl : MonoBehaviour
    {
        [Header("UI Controls")]
        public HedgeHogButton[] _buttons;
        public Image _img_mouse;
        public TextMeshProUGUI _txt_match_count;

        /// <summary>
        /// A key without data counts as disabled.
        /// </summary>
        private static EN_ACTION_TYPE func_getActionType(HedgeHogButton button)
        {
            ST_KEY_DATA data = ProfileManager._activeProfile.GetKeyData(button._code);
            return data == null ? EN_ACTION_TYPE.EN_DISABLE : data.action_type;
        }

        private static void func_showButton(HedgeHogButton button, bool show)
        {
            button._show = show;
            CanvasGroup group = button.GetComponent<CanvasGroup>();
            if (group != null)
            {
                group.alpha = show ? 1f : 0.3f;
            }
        }

        /// <summary>
        /// EN_NONE keeps every button shown.
        /// </summary>
        public void func_filterMouseButtons(EN_ACTION_TYPE action)
        {
            foreach (HedgeHogButton button in _buttons)
            {
                func_showButton(button, action == EN_ACTION_TYPE.EN_NONE || func_getActionType(button) == action);
            }
        }

        public void func_highlightAllButtons()
        {
            foreach (HedgeHogButton button in _buttons)
            {
                func_showButton(button, true);
            }
        }

        /// <summary>
        /// EN_NONE counts every button.
        /// </summary>
        public void func_updateMatchCount(EN_ACTION_TYPE action)
        {
            int count = 0;
            foreach (HedgeHogButton button in _buttons)
            {
                if (action == EN_ACTION_TYPE.EN_NONE || func_getActionType(button) == action)
                {
                    count++;
                }
            }
            _txt_match_count.text = count.ToString();
        }
    }
}
