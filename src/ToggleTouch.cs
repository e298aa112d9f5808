using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace EVVOTIA
{
    /// <summary>
    /// Flips _toggle on any pointer click, whichever button is pressed.
    /// </summary>
    public class ToggleTouch : MonoBehaviour, IPointerClickHandler
    {
        public Toggle _toggle;

        public void func_switchToggle()
        {
            // Setting isOn fires the toggle's onValueChanged.
            _toggle.isOn = !_toggle.isOn;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            func_switchToggle();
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
