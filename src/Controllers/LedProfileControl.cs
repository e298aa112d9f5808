using EVVOTIA.DataStructure;
using EVVOTIA.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace EVVOTIA.Controllers
{
    /// <summary>
    /// Keeps the LED effect toggles, the active profile's LED setting and the preview prefab in
    /// step; toggle index 0, 1 and 2 means breathing, spectrum and static.
    /// </summary>
    public class LedProfileControl : MonoBehaviour
    {
        public GameObject[] _prefab_led_profiles;
        public Transform _led_profile_container;
        [Space(10)]
        public GameObject _img_mouse_preview;
        public ColorPicker _color_picker;
        GameObject _active_profile;
        public Toggle[] _tog_led_profiles;
        public static int program_index;

        /// <summary>
        /// Returns the first toggle that is on, or -1 when none is.
        /// </summary>
        int GetActiveToggleIndex
        {
            get
            {
                for (int i = 0; i < _tog_led_profiles.Length; i++)
                {
                    if (_tog_led_profiles[i].isOn)
                    {
                        return i;
                    }
                }
                return -1;
            }
        }

        public void func_updateLedProfile()
        {
            // program_index takes the value even when it is -1, before the early return.
            int idx = program_index = GetActiveToggleIndex;
            if (idx == -1) return;
            if(idx == 0)
            {
                ProfileManager._activeProfile._led_data.profile = EN_LED_PROFILE.EN_LED_BREATHING;
            }
            else if(idx == 1)
            {
                ProfileManager._activeProfile._led_data.profile = EN_LED_PROFILE.EN_LED_SPECTRUM;
            }
            else if (idx == 2)
            {
                ProfileManager._activeProfile._led_data.profile = EN_LED_PROFILE.EN_LED_STATIC;
            }

            // The profile is saved and sent to the mouse before the preview is rebuilt.
            Manager.instance.func_saveProfileToJsonFile();

            // Uses the instance made in OnEnable, so this must not run before the object is
            // enabled.
            ledController.func_updateMouseLed();

            _img_mouse_preview.SetActive(false);

            if (_active_profile != null)
            {
                // Only one preview instance is kept under the container.
                Destroy(_active_profile);
            }

            // A toggle index past the end of the prefab array throws here; a null slot shows the
            // static mouse image instead.
            if (_prefab_led_profiles[idx] != null)
            {
                _active_profile = Instantiate(_prefab_led_profiles[idx], _led_profile_container);
                _active_profile.transform.localPosition = Vector3.zero;
            }
            else
            {
                _img_mouse_preview.SetActive(true);
                _img_mouse_preview.GetComponent<Image>().material.SetFloat("_Alpha", 1f);
            }
        }

        /// <summary>
        /// Stores the picked colour in the active profile as 0xRRGGBB, saves it and sends it to the
        /// mouse. The profile's own colour, handed back to the picker by a refresh, is not sent again.
        /// </summary>
        public void event_onColorChanged(Color color)
        {
            Color32 rgb = color;
            uint led_color = ((uint)rgb.r << 16) | ((uint)rgb.g << 8) | rgb.b;
            if (ProfileManager._activeProfile._led_data.led_color == led_color) return;
            ProfileManager._activeProfile._led_data.led_color = led_color;
            Manager.instance.func_saveProfileToJsonFile();
            ledController.func_updateMouseLed();
        }

        /// <summary>
        /// Switches on the toggle matching the saved effect; any other value leaves the toggles as
        /// they are.
        /// The colour picker takes the saved colour.
        /// </summary>
        public void func_stateLedProfileIcons()
        {
            _color_picker.color = LedController.UintToColor(ProfileManager._activeProfile._led_data.led_color);
            if (ProfileManager._activeProfile._led_data.profile == EN_LED_PROFILE.EN_LED_STATIC)
                _tog_led_profiles[2].isOn = true;
            else if (ProfileManager._activeProfile._led_data.profile == EN_LED_PROFILE.EN_LED_BREATHING)
                _tog_led_profiles[0].isOn = true;
            else
            {
                if(ProfileManager._activeProfile._led_data.profile == EN_LED_PROFILE.EN_LED_SPECTRUM)
                   _tog_led_profiles[1].isOn = true;
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            // Casts the enum straight to an int, which need not match the toggle order used in
            // func_updateLedProfile.
            program_index = (int)ProfileManager._activeProfile._led_data.profile;
            func_stateLedProfileIcons();
        }

        private void OnEnable()
        {
            ledController = new LedController();
            _img_mouse_preview.GetComponent<Image>().material.SetFloat("_Alpha", 1f);
            // Shows the active profile's effect again once the toggles have woken, and on each
            // profile change while shown.
            Invoke("func_stateLedProfileIcons", 0f);
            ProfileManager.OnChangeProfile += func_stateLedProfileIcons;
            _color_picker.onColorChanged += event_onColorChanged;
        }

        private void OnDisable()
        {
            ProfileManager.OnChangeProfile -= func_stateLedProfileIcons;
            _color_picker.onColorChanged -= event_onColorChanged;
        }

        public LedController ledController;

    }

}
