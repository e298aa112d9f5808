/*
 * Sets the off and on labels of a repeat toggle to fixed texts every time the component is
 * enabled.
 */
using TMPro;
using UnityEngine;

namespace EVVOTIA
{
    public class MacroRepeatToggleUpdate : MonoBehaviour
    {
        public TextMeshProUGUI _txt_off, _txt_on;

        public void event_onChangeMacroPlayMode()
        {
            _txt_off.text = "Repeat";
            _txt_on.text = "Repeat Constantly";
        }

        private void OnEnable()
        {
            event_onChangeMacroPlayMode();
        }
    }

}
