/*
 * Drives the mouse button-mapping screen. Hovering a button on the active highlight shows its key
 * data in the inspector, clicking pins that key, and a later keyboard press writes a
 * keyboard-function action for the pinned key into the active profile and saves it. Selection
 * state lives in static fields that Update, the key handler and func_deselctButtonIfSelected all
 * read and reset. Profile, mouse and macro-name events are subscribed in OnEnable and removed in
 * OnDisable. Each refresh reapplies the action filter, the LED-tinted mouse material, the polling
 * rate and the button action types, and the LED and DPI layouts suspend hover handling.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using EVVOTIA.Managers;
using EVVOTIA.DataStructure;
using TMPro;
using Michsky.UI.ModernUIPack;
using EVVOTIA.Common;

namespace EVVOTIA.Controllers {
    public class MouseFunctions:MonoBehaviour{

        /// <summary>
        /// None means no key is hovered or pinned. func_showHedgeHogButton skips its work when it
        /// is passed the key already stored here.
        /// </summary>
        public static HedgeHogKeyCode _selectedKey = HedgeHogKeyCode.None;
        /// <summary>
        /// Only Update sets this true, on a left click over a hovered button. While it is set,
        /// hovering no longer changes the inspector and keyboard presses are captured for
        /// _selectedKey.
        /// </summary>
        public static bool _fixedKey = false;
        /// <summary>
        /// Held true only while Update switches the pinned selection from one button to another.
        /// </summary>
        public static bool _lock = false;
        /// <summary>
        /// EN_NONE means no filter, with every button highlighted.
        /// </summary>
        public static EN_ACTION_TYPE _filterActions = EN_ACTION_TYPE.EN_NONE;
        public static HedgeHogButton _selectedButton = null;
        /// <summary>
        /// The button that was pinned before the latest switch, kept so that its toggle can be
        /// turned off.
        /// </summary>
        public static HedgeHogButton _previousButton = null;

        [Header("UI Controls")]
        public HighlightControl _activeHighlight;
        public HighlightControl[] _highlights;
        public ActionsInspector _inspector;
        public MotionController _motion_controller;
        public RectTransform[] _mouse_images;
        public RectTransform[] _mouse_selct_view_images;

        [Header("Control Variables")]
        public UI_LAYOUT _activeLayout;

        public TMP_InputField _input_polling_rate;
        public Slider _slider_polling_rate;
        //------------------
        void event_onChangeMacroName(int mId,string mName){
            foreach(HedgeHogButton button in _activeHighlight._buttons){
                ST_KEY_DATA data = ProfileManager._activeProfile.GetKeyData(button._code);
                if(data == null)continue;
                if(data.action_type != EN_ACTION_TYPE.EN_MACRO)continue;
                // Only buttons on the active highlight bound to a macro are checked, and the macro
                // id is parsed from their JSON action_data on every rename.
                if(JsonUtility.FromJson<ST_MACRO_OPTIONS>(data.action_data).macro_id == mId){
                    button._txt_title.text = mName;
                }
            }
        }

        void event_onChangeProfile(){
            Debug.Log($"MouseFunctions.event_onChangeProfile() called - Active profile: {ProfileManager._activeProfile._profile_name}, Key data count: {ProfileManager._activeProfile._key_data.Count}");
            // Filter, tint and polling rate refresh only on the button layout, and again in
            // func_updateLayout when it comes back. Action types refresh on every highlight.
            if(_activeLayout == UI_LAYOUT.BUTTON){
                func_filterMouseButtons(_filterActions);
                func_updateMouseMaterial(_activeHighlight._img_mouse);

                //polling rate
                func_getMousePollingRate();
            }
            foreach(HighlightControl high in _highlights){
                foreach(HedgeHogButton button in high._buttons){
                    button.func_updateActionType();
                }
            }
            
        }

        //onchange options
        void event_onChangeMouse(int idx){
            //update_image
            foreach(RectTransform rect in _mouse_images){
                UIFlippable uIflippable = rect.GetComponent<UIFlippable>();
                if(uIflippable != null){
                    // A profile of type 0 flips the images horizontally; any other type leaves
                    // them unflipped.
                    uIflippable.horizontal = Manager.activeMouseProfile.type == 0;
                }
            }

            foreach(RectTransform rect in _mouse_selct_view_images){
                // Only images that carry UIFlippable change, but they are mirrored through a
                // negative x scale and not through the component. Index 1 mirrors them, index 0
                // restores them, and any other index leaves them as they are.
                if(rect.GetComponent<UIFlippable>()!= null){
                    if(Manager.activeMouseIndex == 0){
                        rect.transform.localScale = Vector3.one;
                    } else if(Manager.activeMouseIndex == 1){
                        rect.transform.localScale =  new Vector3(-1, 1, 1);
                    }
                }
            }

            foreach(HighlightControl high in _highlights){
                foreach(HedgeHogButton button in high._buttons){
                    button.func_flipControl(Manager.activeMouseProfile.type == 0);
                }
            }
        }

        public void func_updateLayout(int layout){
            // A pinned key's toggle is switched off before the selection is cleared. This relies
            // on _selectedButton being set whenever _fixedKey is true, which holds because only
            // Update sets both together.
            if(_fixedKey ){
                _selectedButton.GetComponentInChildren<Toggle>().isOn = false;
            }
            _activeLayout = (UI_LAYOUT)layout;
            _selectedButton = null;
            _selectedKey = HedgeHogKeyCode.None;
            _fixedKey = false;
            // Toggles are reset on the new layout's buttons: the highlight's buttons for BUTTON,
            // and the motion controller's buttons for every other layout, LED and DPI included.
            foreach(HedgeHogButton btn in _activeLayout == UI_LAYOUT.BUTTON ? _activeHighlight._buttons : _motion_controller._buttons){
                btn.event_onChangeToggle(false);
            }
            _previousButton = null;
            // Only the BUTTON layout runs the full profile refresh.
            if(_activeLayout == UI_LAYOUT.BUTTON)event_onChangeProfile();
        }


        public static void func_deselctButtonIfSelected(){
            HedgeHogButton cur = _selectedButton;
            HedgeHogButton pre = _previousButton;

            // Both the UI toggle and the button's own highlight are switched off, because setting
            // one does not stand in for the other here.
            if(cur != null){
                Toggle toggle = cur.GetComponentInChildren<Toggle>();
                if(toggle != null){
                    toggle.isOn = false;
                }
                cur.event_onChangeToggle(false);
            }

            // The check pre != cur stops the same button from being cleared twice when both fields
            // point to it.
            if(pre != null && pre!=cur){
                Toggle toggle = pre.GetComponentInChildren<Toggle>();
                if(toggle != null){
                    toggle.isOn = false;
                }
                pre.event_onChangeToggle(false);
            }

            _selectedButton = null;
            _selectedKey = HedgeHogKeyCode.None;
            _fixedKey = false;
            _lock = false;
            _previousButton = null;
        }

        public void func_updateActiveHighLight(HighlightControl highlight){
            _activeHighlight = highlight;
            // Reapplies the current filter to the newly active highlight, then refreshes its
            // buttons' action types.
            func_filterMouseButtons(_filterActions);
            foreach(HedgeHogButton btn in _activeHighlight._buttons){
                btn.func_updateActionType();
            }
        }

        public void func_highlightAllButtons(){
            _filterActions = EN_ACTION_TYPE.EN_NONE;
            foreach(HighlightControl high in _highlights){
                // Every highlight's match count is reset, not only the active one's, before the
                // active one highlights all of its buttons.
                high.func_updateMatchCount(_filterActions);
            }
            _activeHighlight.func_highlightAllButtons();
        }




        #region FILTER_FUNCTIONS
            public void func_filterMouseButtons(int actionValue){
                // The UI index is shifted by one before the cast, so index 0 maps to
                // (EN_ACTION_TYPE)1. A shifted value equal to EN_NONE highlights everything
                // instead of filtering.
                EN_ACTION_TYPE action = (EN_ACTION_TYPE)(actionValue+1);
                _filterActions =(EN_ACTION_TYPE)((int)action +1);
                if(action == EN_ACTION_TYPE.EN_NONE){
                    func_highlightAllButtons();
                    return;
                }
                func_filterMouseButtons(action);
            }

            /// <summary>
            /// Updates the match counts on every highlight, unpins the key, filters the active
            /// highlight and clears the inspector to EN_NONE.
            /// </summary>
            void func_filterMouseButtons(EN_ACTION_TYPE action){
                _filterActions = action;
                foreach(HighlightControl high in _highlights){
                    high.func_updateMatchCount(action);
                }
                _fixedKey = false;
                _selectedKey = HedgeHogKeyCode.None;
                _activeHighlight.func_filterMouseButtons(action);
                _inspector.func_updateInspector(new ST_KEY_DATA{action_type = EN_ACTION_TYPE.EN_NONE});
            }
        #endregion


        #region INSPECTOR_FUNCTIONS
            public void func_showHedgeHogButton(HedgeHogKeyCode keyCode){
                
                // Update calls this on every frame of a hover, so returning on the same key keeps
                // the inspector from refreshing each frame.
                if(_selectedKey == keyCode){
                    return;
                }
                _selectedKey = keyCode;
                ProfileData activeProfile = ProfileManager._activeProfile;
                // A key with no entry in the profile is shown as EN_DISABLE, which is different
                // from the empty EN_NONE state.
                if(!activeProfile.ContainsKeycode(keyCode)){
                    _inspector.func_updateInspector(new ST_KEY_DATA{action_type = EN_ACTION_TYPE.EN_DISABLE});
                    return;
                }
                ST_KEY_DATA data = activeProfile.GetKeyData(keyCode);
                _inspector.func_updateInspector(data);
                
            }
            public void func_hideHedgeHogButton(){
                // Update calls this each frame when nothing is hovered, so this early return makes
                // those frames do nothing.
                if(_selectedKey == HedgeHogKeyCode.None){
                    return;
                }
                _selectedKey = HedgeHogKeyCode.None;
                _selectedButton = null;
                _inspector.func_updateInspector(new ST_KEY_DATA{action_type = EN_ACTION_TYPE.EN_NONE});
            }
        #endregion

        /// <summary>
        /// Tints the image's material to match the profile's LED colour. The hue is converted to
        /// whole degrees and the shader gets 360 minus that value: H = 0.5 gives a hue of 180 and a
        /// shift of 180, and H = 0 gives a shift of 360. Saturation is passed as S + 2, so it falls
        /// in the range 2 to 3.
        /// </summary>
        public static void func_updateMouseMaterial(Image img_target){
            Color color = LedController.UintToColor(ProfileManager._activeProfile._led_data.led_color);
            Color.RGBToHSV(color , out float H, out float S, out float V);
            int hue = (int)(H * 360f);

            Material mat = img_target.material;
            mat.SetInt("_HsvShift", 360-hue);
            mat.SetFloat("_HsvSaturation",S+2);
            mat.SetFloat("_HsvBright",V);
            img_target.material = mat;
            img_target.SetMaterialDirty();
        }
        public static void func_syncMouseProfile(){
            Manager.instance.func_syncMouseProfileJob();
        }

        public static void func_updateMouseFirmware(){
            Manager.instance.func_updateMouseFirmwareJob();
        }

        public static int pollingRate = 0;

        /// <summary>
        /// Clamps the typed rate to between 100 and 1000 and writes the clamped text back. Text
        /// that cannot be parsed as uint, including negative numbers, leaves the rate at 0 and so
        /// becomes 100. For example, "2000" becomes 1000, "50" becomes 100 and "500" is kept.
        /// </summary>
        public void func_onPollingRateChange(){

            uint rate = 0;
            uint.TryParse(_input_polling_rate.text, out rate);
            Debug.Log("func_onPollingRateChange() "+rate);
            if(rate>1000){                
                _input_polling_rate.text = 1000.ToString();
                rate = 1000;
            }else if(rate<100){
                _input_polling_rate.text = 100.ToString();
                rate = 100;
            }

            
            _slider_polling_rate.value = rate;
            ProfileManager._activeProfile._control_data.polling_rate = (int)rate;
            Manager.instance.func_saveProfileToJsonFile();
        }

        public void func_updateMousePollingRate(float rate){
            Debug.Log("func_updateMousePollingRate() "+rate);
            // The float is shown as text and truncated to int for the profile, so 250.7 is stored
            // as 250.
            _input_polling_rate.text = rate.ToString();
            ProfileManager._activeProfile._control_data.polling_rate = (int)rate;
            Manager.instance.func_saveProfileToJsonFile();
        }

        public void func_getMousePollingRate(){
            int rate = ProfileManager._activeProfile._control_data.polling_rate;
            // A stored rate of 0 is treated as unset: it is replaced with 100 and saved before the
            // controls are filled.
            if(rate == 0){
                ProfileManager._activeProfile._control_data.polling_rate = 100;
                Manager.instance.func_saveProfileToJsonFile();
                rate = 100;
            }
            _input_polling_rate.text = rate.ToString();
            _slider_polling_rate.value = rate;
            Debug.Log("func_getMousePollingRate() "+rate);
        }

        //keyboard setting
        void event_onKeyDown(KeyCode key){
            // Keys are captured only when one is pinned, the layout is neither LED nor DPI, and a
            // key is selected. Mouse-button key codes are ignored, so the clicks used for
            // selection are never bound.
            if(!_fixedKey || _activeLayout == UI_LAYOUT.LED|| _activeLayout == UI_LAYOUT.DPI || _selectedKey == HedgeHogKeyCode.None)return;
            if(key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6)return;

            ST_KEY_DATA data = ProfileManager._activeProfile.GetKeyData(_selectedKey);
            // A key with no entry gets a new one added to the active profile.
            if(data == null){
                data = new ST_KEY_DATA();
                data.key_code = _selectedKey;
                ProfileManager._activeProfile._key_data.Add(data);
            }else{
                // An existing entry is overwritten only when it is disabled or already a keyboard
                // function, so other actions such as macros are kept.
                if(data.action_type != EN_ACTION_TYPE.EN_DISABLE && data.action_type != EN_ACTION_TYPE.EN_KEYBOARD_FUNCTIONS){
                    return;
                }
            }
            data.action_type = EN_ACTION_TYPE.EN_KEYBOARD_FUNCTIONS;
            // The Unity KeyCode name is stored as the action data, e.g. "A" or "Space".
            data.action_data = key.ToString();
            Manager.instance.func_saveProfileToJsonFile();
            _inspector.func_updateInspector(data);
            // _selectedButton is used without a null check, so a pinned key must always have a
            // selected button.
            _selectedButton.func_updateActionType();
        }

        /// <summary>
        /// Every handler added here is removed in OnDisable. The layout resets to BUTTON, which also
        /// runs the profile refresh.
        /// </summary>
        void OnEnable(){
            // The flip state is applied from the current mouse index before the mouse-change
            // handler is subscribed.
            event_onChangeMouse(Manager.activeMouseIndex);
            InputController.OnKeyDown +=event_onKeyDown;
            ProfileManager.OnChangeProfile+=event_onChangeProfile;
            MacroEntry.OnChangeMacroName +=event_onChangeMacroName;
            Manager.OnChangeMouse +=event_onChangeMouse;

            func_updateLayout((int)UI_LAYOUT.BUTTON);

        }

        void OnDisable(){
            InputController.OnKeyDown -=event_onKeyDown;
            ProfileManager.OnChangeProfile-=event_onChangeProfile;
            MacroEntry.OnChangeMacroName -=event_onChangeMacroName;
            Manager.OnChangeMouse -=event_onChangeMouse;
        }

        void Update(){

            if(_activeLayout == UI_LAYOUT.LED|| _activeLayout == UI_LAYOUT.DPI)return;

            HedgeHogButton[] buttons = _activeLayout == UI_LAYOUT.BUTTON ? _activeHighlight._buttons : _motion_controller._buttons;
            
            // While a key is pinned, only a new left click changes the selection. Clicking the
            // pinned button unpins it, and clicking another visible, hovered button pins that one
            // instead.
            if(_fixedKey){
                //함수만 출력하도록
                if(Input.GetMouseButtonDown(0)){
                    foreach(HedgeHogButton button in buttons){
                        if(button._overlap && button._show){
                            
                            if(button._code == _selectedKey){
                                _fixedKey = false;
                            }

                            if(button._code != _selectedKey){
                                _lock = true;
                                // The old selection is kept so that its toggle can be switched off
                                // after the new one has been shown.
                                _previousButton = _selectedButton;
                                _selectedButton = button;

                                // Only active buttons update the inspector; an inactive one is
                                // still the selected key, with the inspector cleared. Both toggles
                                // switch.
                                if(_selectedButton.isActive){
                                    func_showHedgeHogButton(button._code);
                                }else{
                                    _selectedKey = button._code;
                                    _inspector.func_updateInspector(new ST_KEY_DATA{action_type = EN_ACTION_TYPE.EN_NONE});
                                }
                                // _previousButton is not null here, because _fixedKey only becomes
                                // true in the branch below that also sets _selectedButton.
                                _previousButton.event_onChangeToggle(false);
                                _selectedButton.event_onChangeToggle(true);
                                _lock = false;
                                
                            }
                        }
                    }
                }
            }else{
                // When unpinned, the first visible, hovered button becomes the selection on each
                // frame, and it is pinned if the left button went down on that frame. With no
                // hover, the selection is hidden.
                foreach(HedgeHogButton button in buttons){
                    if(button._overlap && button._show){
                        _fixedKey = Input.GetMouseButtonDown(0);
                        _selectedButton = button;
                        func_showHedgeHogButton(button._code);
                        return;
                    }
                }
                func_hideHedgeHogButton();
            }
        }
    }
}
