/*
 * Binds the motion page's dead-zone slider and mode toggle to the active profile's control data,
 * and saves the profile to JSON on each user change. event_onChangeProfile pushes the profile's
 * values into the controls while _initializing is true, so the change handlers it triggers return
 * early and write nothing back. It runs 0.1 seconds after enabling and on every profile change. In
 * dead-zone mode the button set and the target image are shown; in analog mode they are hidden.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using EVVOTIA.Managers;
using EVVOTIA.DataStructure;
using EVVOTIA.UI;

namespace EVVOTIA.Controllers {
    public class MotionController : MonoBehaviour
    {

        /// <summary>
        /// Starts true, so control callbacks fired before the first profile refresh are ignored
        /// until that refresh clears it.
        /// </summary>
        private bool _initializing = true;
        [Header("UI Controls")]
        public HedgeHogButton[] _buttons;
        public Slider _slider_deadzone;
        public CustomToggle3 _tog_motion_mode;
        public TextMeshProUGUI _txt_deadzone_value;
        public Image _img_deadzone_area;
        public Image _img_mouse;
        public GameObject _img_target;
        public ActionsInspector _inspector;

        public void func_updateMotionMode(bool deadzone){
            if(_initializing)return;
            ProfileData profile = ProfileManager._activeProfile;
            // Both the mode and the current slider value are written before saving, so a mode
            // change also stores the dead zone.
            profile._control_data.mode = deadzone?EN_CONTROL_MODE.EN_DEADZONE_MODE:EN_CONTROL_MODE.EN_ANALOG_MODE;
            profile._control_data.dead_zone = (int)_slider_deadzone.value;
            foreach(HedgeHogButton button in _buttons){
                button.gameObject.SetActive(deadzone);
            }
            _img_target.SetActive(deadzone);
            Manager.instance.func_saveProfileToJsonFile();
        }
        public void event_onChangeDeadzoneSize(float value){
            if(_initializing)return;
            Debug.Log("deadzone: "+value);
            ProfileManager._activeProfile._control_data.dead_zone = (int)_slider_deadzone.value;
            // Maps the slider value onto a scale from 0.4 upward: 0 gives 0.4, 250 gives 0.4 +
            // 0.6*0.5 = 0.7, and 500 gives 1.0.
            _img_deadzone_area.transform.localScale = Vector3.one * (.4f + .6f*_slider_deadzone.value/500f);
            Manager.instance.func_saveProfileToJsonFile();
            _txt_deadzone_value.text = ((int)value).ToString();
        }

        void event_onChangeProfile(){
            _initializing = true;
            ST_CONTROL_MODE_DATA data = ProfileManager._activeProfile._control_data;
            // The toggle's on state means analog mode, so the buttons below are shown only when it
            // is off.
            if(data.mode == EN_CONTROL_MODE.EN_ANALOG_MODE){
                _tog_motion_mode.turnOn();
            }else{
                _tog_motion_mode.turnOff();
            }
            _slider_deadzone.value = data.dead_zone;
            // The slider handler returns early while initializing, so the area is scaled here.
            _img_deadzone_area.transform.localScale = Vector3.one * (.4f + .6f*data.dead_zone/500f);
            _txt_deadzone_value.text = _slider_deadzone.value.ToString();
            foreach(HedgeHogButton button in _buttons){
                button.gameObject.SetActive(!_tog_motion_mode._isOn);
            }
            _img_target.SetActive(!_tog_motion_mode._isOn);
            MouseFunctions.func_updateMouseMaterial(_img_mouse);
            // The mouse image is deactivated and reactivated right after its material is replaced.
            _img_mouse.gameObject.SetActive(false);
            _img_mouse.gameObject.SetActive(true);
            // Cleared before the buttons refresh their action types, so any callbacks they fire
            // are handled normally.
            _initializing = false;
            foreach(HedgeHogButton button in _buttons){
                button.func_updateActionType();
            }
        }

        private void OnEnable(){
            // The first refresh is delayed by 0.1 seconds, so the area is scaled straight from the
            // profile in the meantime.
            Invoke("event_onChangeProfile",0.1f);
            ProfileManager.OnChangeProfile +=event_onChangeProfile;
            ProfileData profile = ProfileManager._activeProfile;
            _img_deadzone_area.transform.localScale = Vector3.one * (.4f + .6f*profile._control_data.dead_zone/500f);
        }

        

        private void OnDisable(){
            ProfileManager.OnChangeProfile-=event_onChangeProfile;
        }

    }
}
