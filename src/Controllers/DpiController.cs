/*
 * Keeps six DPI stages in step across their sliders, text fields, an in-memory table and the
 * active profile. A slider change truncates its value into the matching field and table slot, and
 * a field edit is clamped to 100–16000 and pushed to the matching slider and slot. Every slot
 * write goes through func_updateDpiTable, which copies all six slots onto the active profile's DPI
 * data and saves the profile to JSON. func_updateDpiUI works the other way: it loads values and
 * enable flags from the profile into the table and controls on start, on each enable, and on each
 * profile change while enabled.
 */
using EVVOTIA.Managers;
using EVVOTIA.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;


namespace EVVOTIA.Controllers
{
    /// <summary>
    /// Stage i (0–5) pairs _slider_dpi i, _input_dpi i, _toggle_dpi i and dpi_table[i].
    /// </summary>
    public class DpiController : MonoBehaviour
    {
        [Header("UI Controls")]
        public Slider _slider_dpi0;
        public TMP_InputField _input_dpi0;
        public Slider _slider_dpi1;
        public TMP_InputField _input_dpi1;
        public Slider _slider_dpi2;
        public TMP_InputField _input_dpi2;
        public Slider _slider_dpi3;
        public TMP_InputField _input_dpi3;
        public Slider _slider_dpi4;
        public TMP_InputField _input_dpi4;
        public Slider _slider_dpi5;
        public TMP_InputField _input_dpi5;

        public UnityEvent<Color> OnEnabled;

        public CustomToggle3 _toggle_dpi0;
        public CustomToggle3 _toggle_dpi1;
        public CustomToggle3 _toggle_dpi2;
        public CustomToggle3 _toggle_dpi3;
        public CustomToggle3 _toggle_dpi4;
        public CustomToggle3 _toggle_dpi5;
        
        /// <summary>
        /// Needs at least six elements, because every method here indexes slots 0 to 5 directly and
        /// a shorter array throws IndexOutOfRangeException.
        /// </summary>
        public uint[] dpi_table;


        /// <summary>
        /// Stores one slot, then rewrites all six profile values from the table rather than only
        /// the changed one, so after the call the profile matches the whole table.
        /// </summary>
        public void func_updateDpiTable(uint index, uint value)
        {
            // index is unsigned, so it cannot be negative; any index past the array's end throws
            // before the profile is touched.
            dpi_table[index] = value;

            ProfileManager._activeProfile._dpi_data.dpi0 = dpi_table[0];
            ProfileManager._activeProfile._dpi_data.dpi1 = dpi_table[1];
            ProfileManager._activeProfile._dpi_data.dpi2 = dpi_table[2];
            ProfileManager._activeProfile._dpi_data.dpi3 = dpi_table[3];
            ProfileManager._activeProfile._dpi_data.dpi4 = dpi_table[4];
            ProfileManager._activeProfile._dpi_data.dpi5 = dpi_table[5];

            // Saves on every call, so dragging a slider writes the file once per value-change
            // event.
            Manager.instance.func_saveProfileToJsonFile();
        } 

        /// <summary>
        /// Handler numbers start at 1 while slots start at 0: this one drives slot 0, and
        /// func_onChangeDpi6Slider drives slot 5.
        /// </summary>
        public void func_onChangeDpi1Slider(float p)
        {
            // The float-to-uint cast drops the fraction, so 812.7 becomes 812; the field then
            // shows "812" and slot 0 stores 812.
            uint v = (uint)p;
            _input_dpi0.text = v.ToString();
            func_updateDpiTable(0, v);
        }
        public void func_onChangeDpi2Slider(float p)
        {
            uint v = (uint)p;
            _input_dpi1.text = v.ToString();
            func_updateDpiTable(1, v);
        }
        public void func_onChangeDpi3Slider(float p)
        {
            uint v = (uint)p;
            _input_dpi2.text = v.ToString();
            func_updateDpiTable(2, v);
        }
        public void func_onChangeDpi4Slider(float p)
        {
            uint v = (uint)p;
            _input_dpi3.text = v.ToString();
            func_updateDpiTable(3, v);
        }
        public void func_onChangeDpi5Slider(float p)
        {
            uint v = (uint)p;
            _input_dpi4.text = v.ToString();
            func_updateDpiTable(4, v);
        }
        public void func_onChangeDpi6Slider(float p)
        {
            uint v = (uint)p;
            _input_dpi5.text = v.ToString();
            func_updateDpiTable(5, v);
        }



        /// <summary>
        /// Reads the typed text, clamps it to 100–16000, writes any clamped value back into the
        /// field, then moves the slider and stores the slot. For example, "20000" shows as "16000"
        /// and stores 16000, "50" shows as "100" and stores 100, and "800" is kept as typed.
        /// </summary>
        public void func_onDpi0InputChange()
        {
            uint v = 0;
            // On text that does not parse, TryParse leaves v at 0, which the lower bound below
            // then raises to 100.
            uint.TryParse(_input_dpi0.text, out v);
            // Text beyond the uint range, such as "5000000000", also fails to parse, so it ends at
            // 100 rather than 16000.
            if (v > 16000)
            {
                _input_dpi0.text = "16000";
                v = 16000;
            }
            else if (v < 100)
            {
                _input_dpi0.text = "100";
                v = 100;
            }

            // Setting Slider.value fires the slider's onValueChanged when the value differs, so
            // any handler bound there runs as well.
            _slider_dpi0.value = v;
            func_updateDpiTable(0, v);
        }
        public void func_onDpi1InputChange()
        {
            uint v = 0;
            uint.TryParse(_input_dpi1.text, out v);
            if (v > 16000)
            {
                _input_dpi1.text = "16000";
                v = 16000;
            }
            else if (v < 100)
            {
                _input_dpi1.text = "100";
                v = 100;
            }

            _slider_dpi1.value = v;
            func_updateDpiTable(1, v);
        }
        public void func_onDpi2InputChange()
        {
            uint v = 0;
            uint.TryParse(_input_dpi2.text, out v);
            if (v > 16000)
            {
                _input_dpi2.text = "16000";
                v = 16000;
            }
            else if (v < 100)
            {
                _input_dpi2.text = "100";
                v = 100;
            }

            _slider_dpi2.value = v;
            func_updateDpiTable(2, v);
        }
        public void func_onDpi3InputChange()
        {
            uint v = 0;
            uint.TryParse(_input_dpi3.text, out v);
            if (v > 16000)
            {
                _input_dpi3.text = "16000";
                v = 16000;
            }
            else if (v < 100)
            {
                _input_dpi3.text = "100";
                v = 100;
            }

            _slider_dpi3.value = v;
            func_updateDpiTable(3, v);
        }
        public void func_onDpi4InputChange()
        {
            uint v = 0;
            uint.TryParse(_input_dpi4.text, out v);
            if (v > 16000)
            {
                _input_dpi4.text = "16000";
                v = 16000;
            }
            else if (v < 100)
            {
                _input_dpi4.text = "100";
                v = 100;
            }

            _slider_dpi4.value = v;
            func_updateDpiTable(4, v);
        }
        public void func_onDpi5InputChange()
        {
            uint v = 0;
            uint.TryParse(_input_dpi5.text, out v);


            if (v > 16000)
            {
                _input_dpi5.text = "16000";
                v = 16000;
            }
            else if (v < 100)
            {
                _input_dpi5.text = "100";
                v = 100;
            }
            _slider_dpi5.value = v;
            func_updateDpiTable(5, v);
        }






        /// <summary>
        /// Loads the profile's six values and six enable flags into the table, fields, sliders and
        /// toggles. It does not clamp, so a stored value outside 100–16000 shows in the field as
        /// stored, while the slider limits its own value to its min and max.
        /// </summary>
        public void func_updateDpiUI()
        {
            // The table is filled first because the controls below read from it.
            dpi_table[0] = ProfileManager._activeProfile._dpi_data.dpi0;
            dpi_table[1] = ProfileManager._activeProfile._dpi_data.dpi1;
            dpi_table[2] = ProfileManager._activeProfile._dpi_data.dpi2;
            dpi_table[3] = ProfileManager._activeProfile._dpi_data.dpi3;
            dpi_table[4] = ProfileManager._activeProfile._dpi_data.dpi4;
            dpi_table[5] = ProfileManager._activeProfile._dpi_data.dpi5;
            
            _input_dpi0.text = dpi_table[0].ToString();
            _slider_dpi0.value = dpi_table[0];

            _input_dpi1.text = dpi_table[1].ToString();
            _slider_dpi1.value = dpi_table[1];

            _input_dpi2.text = dpi_table[2].ToString();
            _slider_dpi2.value = dpi_table[2];

            _input_dpi3.text = dpi_table[3].ToString();
            _slider_dpi3.value = dpi_table[3];

            _input_dpi4.text = dpi_table[4].ToString();
            _slider_dpi4.value = dpi_table[4];

            _input_dpi5.text = dpi_table[5].ToString();
            _slider_dpi5.value = dpi_table[5];

            
            // Each flag chooses turnOn or turnOff on the matching toggle; the flags come straight
            // from the profile, not from the table.
            if (ProfileManager._activeProfile._dpi_data.dpi0_ison) _toggle_dpi0.turnOn();
            else _toggle_dpi0.turnOff();

            if (ProfileManager._activeProfile._dpi_data.dpi1_ison) _toggle_dpi1.turnOn();
            else _toggle_dpi1.turnOff();

            if (ProfileManager._activeProfile._dpi_data.dpi2_ison) _toggle_dpi2.turnOn();
            else _toggle_dpi2.turnOff();

            if (ProfileManager._activeProfile._dpi_data.dpi3_ison) _toggle_dpi3.turnOn();
            else _toggle_dpi3.turnOff();

            if (ProfileManager._activeProfile._dpi_data.dpi4_ison) _toggle_dpi4.turnOn();
            else _toggle_dpi4.turnOff();

            if (ProfileManager._activeProfile._dpi_data.dpi5_ison) _toggle_dpi5.turnOn();
            else _toggle_dpi5.turnOff();
        }


        /// <summary>
        /// Handlers numbered 1–6 map to dpi0_ison–dpi5_ison. Each stores only the flag and saves at
        /// once, leaving the DPI values and the table untouched.
        /// </summary>
        public void func_onEnableDpi1(bool enable)
        {
            if (enable) ProfileManager._activeProfile._dpi_data.dpi0_ison = true;
            else ProfileManager._activeProfile._dpi_data.dpi0_ison = false;
            Manager.instance.func_saveProfileToJsonFile();
        }

        public void func_onEnableDpi2(bool enable)
        {
            if (enable) ProfileManager._activeProfile._dpi_data.dpi1_ison = true;
            else ProfileManager._activeProfile._dpi_data.dpi1_ison = false;
            Manager.instance.func_saveProfileToJsonFile();
        }

        public void func_onEnableDpi3(bool enable)
        {
            if (enable) ProfileManager._activeProfile._dpi_data.dpi2_ison = true;
            else ProfileManager._activeProfile._dpi_data.dpi2_ison = false;
            Manager.instance.func_saveProfileToJsonFile();
        }

        public void func_onEnableDpi4(bool enable)
        {
            if (enable) ProfileManager._activeProfile._dpi_data.dpi3_ison = true;
            else ProfileManager._activeProfile._dpi_data.dpi3_ison = false;
            Manager.instance.func_saveProfileToJsonFile();
        }

        public void func_onEnableDpi5(bool enable)
        {
            if (enable) ProfileManager._activeProfile._dpi_data.dpi4_ison = true;
            else ProfileManager._activeProfile._dpi_data.dpi4_ison = false;
            Manager.instance.func_saveProfileToJsonFile();
        }
        public void func_onEnableDpi6(bool enable)
        {
            if (enable) ProfileManager._activeProfile._dpi_data.dpi5_ison = true;
            else ProfileManager._activeProfile._dpi_data.dpi5_ison = false;
            Manager.instance.func_saveProfileToJsonFile();
        }



        void Start()
        {
            Debug.Log("DpiController Start()");
            // Filled on start; each enable and, while shown, each profile change refresh it too.
            func_updateDpiUI();
        }

        void OnEnable()
        {
            Debug.Log("DpiController OnEnable()");
            // Shows the active profile again, once the toggles below have woken.
            Invoke("func_updateDpiUI", 0f);
            // OnDisable removes this same handler, so a hidden controller stops refreshing on
            // profile changes.
            ProfileManager.OnChangeProfile += func_updateDpiUI;
        }
        
        void OnDisable()
        {
            ProfileManager.OnChangeProfile -= func_updateDpiUI;
            // Saves again on disable, so the file matches the profile's state when the panel
            // hides.
            Manager.instance.func_saveProfileToJsonFile();
        }


        void Update()
        {

        }

    }
}
