using TMPro;
using UnityEngine;

namespace EVVOTIA
{
    /// <summary>
    /// Key-binding field: once selected, it takes the next key that Manager.event_onKeyDown reports.
    /// </summary>
    [RequireComponent(typeof(TMP_InputField))]
    public class InputKey : MonoBehaviour
    {
        public static TMP_InputField _activeInputField;
        public static int _activeInputFieldFocusedFrame;

        /// <summary>
        /// When set, mouse buttons are not taken as the key of this field.
        /// </summary>
        public bool _ignoreMouseButtons;

        public void func_onInputChange(string value)
        {
            _activeInputField = GetComponent<TMP_InputField>();
            _activeInputFieldFocusedFrame = Time.frameCount;
        }
    }
}
