namespace EVVOTIA.DataStructure
{
    /// <summary>
    /// Motion mode of the joystick; profiles store it as a number.
    /// </summary>
    public enum EN_CONTROL_MODE
    {
        EN_ANALOG_MODE = 0,
        EN_DEADZONE_MODE = 1,
    }

    /// <summary>
    /// Action stored for a key. The values start one above the inspector's panel indexes.
    /// </summary>
    public enum EN_ACTION_TYPE
    {
        EN_NONE = 0,
        EN_MOUSE_FUNCTIONS = 1,
        EN_KEYBOARD_FUNCTIONS = 2,
        EN_MACRO = 3,
        EN_KEY_REPEAT = 4,
        EN_INTERNAL_MODIFIER = 5,
        EN_DISABLE = 6,
        EN_PROGRAM = 7,
    }

    /// <summary>
    /// Kinds of internal modifier, in the order of the modifier type dropdown.
    /// </summary>
    public enum EN_INTERNAL_MODIFIER_TYPE
    {
        EN_PROFILE_SWITCH = 0,
        EN_MOTION_CONTROLLER_FREE_FORM = 1,
        EN_PROFILE_SHIFT = 2,
        EN_ADVANCED_PROFILE_SWITCHING = 3,
    }

    /// <summary>
    /// LED effects; the first three follow the order of the LED toggles.
    /// </summary>
    public enum EN_LED_PROFILE
    {
        EN_LED_BREATHING = 0,
        EN_LED_SPECTRUM = 1,
        EN_LED_STATIC = 2,
        EN_LED_OFF = 3,
        EN_DARK = 4,
    }

    /// <summary>
    /// The mouse's HedgeHogConst.MAX_KEY_COUNT keys; the last four are the joystick directions.
    /// </summary>
    public enum HedgeHogKeyCode
    {
        None = 0,
        Button1 = 1,
        Button2 = 2,
        Button3 = 3,
        Button4 = 4,
        Button5 = 5,
        Button6 = 6,
        Button7 = 7,
        Button8 = 8,
        Button9 = 9,
        Button10 = 10,
        Button11 = 11,
        Button12 = 12,
        Button13 = 13,
        Button14 = 14,
        Button15 = 15,
        Button16 = 16,
        Button17 = 17,
        Button18 = 18,
        Button19 = 19,
        JoystickUp = 20,
        JoystickDown = 21,
        JoystickLeft = 22,
        JoystickRight = 23,
    }
}
