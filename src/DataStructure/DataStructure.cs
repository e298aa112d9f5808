/*
 * Plain serializable holders for a mouse's settings: control mode, LED, DPI levels, per-key
 * actions, macro steps and options, key-repeat and profile actions, plus fixed limits. Only
 * ST_KEY_DATA and ST_MACRO_OPTIONS set values in a constructor, so every other class starts with
 * zero, false or null fields.
 */
using System;

namespace EVVOTIA.DataStructure {
    /// <summary>
    /// Limits of the mouse: keys, macros per profile, steps per macro and profiles per mouse.
    /// </summary>
    public class HedgeHogConst
    {
        public const int MAX_KEY_COUNT      = 23;
        public const int MAX_MACRO_COUNT    = 20;
        public const int MAX_MACRO_ENTRY_COUNT = 500;

        public const int MIN_PROFILE_COUNT  = 1;
        public const int MAX_PROFILE_COUNT  = 12;
    }
    
    [Serializable]
    public class ST_CONTROL_MODE_DATA
    {
        public EN_CONTROL_MODE mode;
        public int dead_zone;
        public bool freeform_center_joystick_mode;
        public int polling_rate;
    }

    [Serializable]
    public class ST_LED_DATA
    {
        public EN_LED_PROFILE profile;
        public uint led_color;
        public uint led_brightness;
        public uint led_speed;
    }

    [Serializable]
    public class ST_DPI_DATE
    {
        /// <summary>
        /// Six DPI levels are kept as separate fields, each paired with the matching dpiN_ison flag
        /// below, so level 3 is dpi3 with dpi3_ison.
        /// </summary>
        public uint dpi0;
        public uint dpi1;
        public uint dpi2;
        public uint dpi3;
        public uint dpi4;
        public uint dpi5;
        public bool dpi0_ison;
        public bool dpi1_ison;
        public bool dpi2_ison;
        public bool dpi3_ison;
        public bool dpi4_ison;
        public bool dpi5_ison;
        public uint freeform_dpi;
    }

    [Serializable]
    public class ST_KEY_DATA
    {
        public HedgeHogKeyCode key_code;
        public EN_ACTION_TYPE action_type;
        public string action_data;

        /// <summary>
        /// A new key starts with no key code and a disabled action, while action_data stays null
        /// until it is set.
        /// </summary>
        public ST_KEY_DATA()
        {
            key_code = HedgeHogKeyCode.None;
            action_type = EN_ACTION_TYPE.EN_DISABLE;
        }
    }

    [Serializable]
    public class ST_SINGLE_MACRO_DATA
    {
        /// <summary>
        /// Type and key code are plain ints here, not the HedgeHogKeyCode or action enums used in
        /// ST_KEY_DATA, so an enum value must be cast to fill a step.
        /// </summary>
        public int type;
        public int scroll_angle;
        public int key_code;
        public int duration;
    }

    [Serializable]
    public class ST_MACRO_OPTIONS
    {
        public int macro_id;
        public bool macro_mode;
        public bool constant_type;
        public bool delay_type;
        public int repeat_times;
        public int delay_from;
        public int delay_to;
        public bool interruptible;

        /// <summary>
        /// The default delay range runs from 10 up to 50, with 5 repeats.
        /// </summary>
        public ST_MACRO_OPTIONS()
        {
            macro_id        = -1;
            macro_mode      = false;
            constant_type   = false;
            delay_type      = true;
            repeat_times    = 5;
            delay_from      = 10;
            delay_to        = 50;
            interruptible   = false;
        }
    }

    /// <summary>
    /// The fields resemble ST_MACRO_OPTIONS, but with no constructor a new instance starts at 0
    /// repeats and a 0 to 0 delay, not the macro defaults.
    /// </summary>
    [Serializable]
    public class ST_ACTION_KEY_REPEAT_DATA
    {
        public int modifier_code;
        public int key_code;
        public bool key_repeater_mode;
        public bool key_repeater_constant_type;
        public bool delay_type;
        public int repeat_times;
        public int delay_from;
        public int delay_to;
        public bool interruptible;          // Store Interruptible state in json
    }

    [Serializable]
    public class ST_ACTION_PROFILE_DATA
    {
        public EN_INTERNAL_MODIFIER_TYPE type;
        public bool trigger_type;
        public int data;
        public int data2;
    }
}
