/*
 * Drives the example program through App by typing commands for the mouse-button view and its
 * inspector. Each test then checks two things: what show prints, and what the program wrote to
 * profile.json, read back through app.Left or app.Profiles. Each test makes its own App, so no
 * test sees another's folder or process. Action returns one key's stored action_data string, which
 * the tests compare as text or parse as JSON for the structured action types.
 */
using System.Linq;
using EVVOTIA.DataStructure;
using Xunit;

/// <summary>Select a mouse button, the inspector's actions, the filter.</summary>
public class ButtonTests
{
    /// <summary>
    /// app.Left parses profile.json again on each call, so this sees what the program had written
    /// when the preceding Send returned. First throws when the key has no entry, which fails the
    /// test at that point.
    /// </summary>
    static string Action(App app, HedgeHogKeyCode key)
    {
        return app.Left._key_data.First(k => k.key_code == key).action_data;
    }

    [Fact]
    public void HoverClickAndAKeyAssignAKeyboardActionAndClickMovesTheSelection()
    {
        using var app = new App();
        string hovered = app.Send("wait 1", "hover btn_Button1", "show inspector");
        Assert.Contains("txt_caption  \"Disable\"", hovered);
        // The click fixes the selection on Button1, so the typed key A becomes its keyboard
        // action. It shows as the button's title and in the inspector's key input.
        string fixedKey = app.Send("click btn_Button1/toggle", "key A", "show btn_Button1", "show part_keyboard");
        Assert.Contains("txt_title  \"A\"", fixedKey);
        Assert.Contains("input_keyboard_key  [input \"A\"]", fixedKey);
        // Single proves that exactly one key entry exists after the hover, click and key, so the
        // hover wrote none.
        Assert.Equal(EN_ACTION_TYPE.EN_KEYBOARD_FUNCTIONS, app.Left._key_data.Single().action_type);

        string moved = app.Send("click btn_Button2/toggle", "show btn_Button1", "show btn_Button2");
        // Send joins printed lines with AppendLine, which ends each with Environment.NewLine. The
        // two-line expectation has its \n replaced to match on any platform.
        Assert.Contains("btn_Button1  [pos (-70, 260, 0)]\n  toggle  [off]".Replace("\n", System.Environment.NewLine), moved);
        Assert.Contains("btn_Button2  [pos (-100, 220, 0)]\n  toggle  [on]".Replace("\n", System.Environment.NewLine), moved);
        // A click on the fixed button releases it: keys no longer change it.
        app.Send("click btn_Button2/toggle", "key B");
        Assert.Single(app.Left._key_data);
    }

    [Fact]
    public void MouseAndKeyboardActionsKeepTheirModifier()
    {
        using var app = new App();
        // Dropdowns are picked by index: action 0 leads to the mouse actions. Mouse action 1 with
        // modifier 2 is stored as LeftShift+Right Click, with the modifier first and a plus sign
        // between.
        app.Send("wait 1", "click btn_Button2/toggle", "select dropdown_actions 0", "select dropdown_mouse_actions 1", "select dropdown_mouse_modifier 2");
        Assert.Equal("LeftShift+Right Click", Action(app, HedgeHogKeyCode.Button2));
        // DPI actions ignore the modifier.
        string dpi = app.Send("select dropdown_mouse_actions 8", "show part_mouse");
        // Mouse action 8 replaces the whole string with DPI Cycle, dropping the LeftShift chosen
        // before.
        Assert.Equal("DPI Cycle", Action(app, HedgeHogKeyCode.Button2));
        Assert.Contains("grid_dpi_settings", dpi);

        app.Send("click btn_Button3/toggle", "select dropdown_actions 1", "select dropdown_keyboard_modifier 1", "select dropdown_keyboard_keys 2");
        // Keyboard modifier 1 and key 2 give LeftControl+B. Typing Space into the key input then
        // keeps LeftControl and replaces only the key.
        Assert.Equal("LeftControl+B", Action(app, HedgeHogKeyCode.Button3));
        app.Send("type input_keyboard_key Space");
        Assert.Equal("LeftControl+Space", Action(app, HedgeHogKeyCode.Button3));
        // Coming back to the button parses the stored combo into the key and its modifier.
        string shown = app.Send("click btn_Button2/toggle", "click btn_Button3/toggle", "show part_keyboard");
        // After Button2 and back, the inspector is filled from the stored LeftControl+Space. The
        // key input reads Space and the modifier dropdown is back at index 1.
        Assert.Contains("input_keyboard_key  [input \"Space\"]", shown);
        Assert.Contains("dropdown_keyboard_modifier  [dropdown 1 of", shown);
        app.Send("select dropdown_actions 5");
        // Action 5 keeps Button3's entry and changes its type to EN_DISABLE. First here would
        // throw if the entry had been removed.
        Assert.Equal(EN_ACTION_TYPE.EN_DISABLE, app.Left._key_data.First(k => k.key_code == HedgeHogKeyCode.Button3).action_type);
    }

    [Fact]
    public void MacroAndKeyRepeaterOptionsAreStoredWithTheirLimits()
    {
        using var app = new App();
        app.Send("wait 1", "click btn_Button1/toggle", "select dropdown_actions 2", "type input_macro_repeat_times 9", "type input_macro_delay_from 3", "click tog_macro_mode");
        var macro = UnityEngine.JsonUtility.FromJson<ST_MACRO_OPTIONS>(Action(app, HedgeHogKeyCode.Button1));
        Assert.Equal(9, macro.repeat_times);
        // The typed delay 3 is stored as 10, while 9 repeat times pass unchanged.
        Assert.Equal(10, macro.delay_from);
        Assert.True(macro.macro_mode);
        // No macro was picked, so macro_id is -1. interruptible comes out true although the test
        // never sets it.
        Assert.Equal(-1, macro.macro_id);
        Assert.True(macro.interruptible);

        // Clicking the repeater's key input makes the next key command its key, so B goes into
        // key_code. Modifier 3 is stored as LeftAlt.
        string repeater = app.Send("click btn_Button3/toggle", "select dropdown_actions 3", "click input_key_repeater_key", "key B",
            "select dropdown_key_repeater_modifier 3", "type input_key_repeater_delay_from 30", "type input_key_repeater_delay_to 20", "show btn_Button3");
        var repeat = UnityEngine.JsonUtility.FromJson<ST_ACTION_KEY_REPEAT_DATA>(Action(app, HedgeHogKeyCode.Button3));
        Assert.Contains("txt_title  \"Repeat B\"", repeater);
        Assert.Equal((int)UnityEngine.KeyCode.B, repeat.key_code);
        Assert.Equal((int)UnityEngine.KeyCode.LeftAlt, repeat.modifier_code);
        Assert.Equal(30, repeat.delay_from);
        // A delay_to of 20, typed after a delay_from of 30, is stored as 30.
        Assert.Equal(30, repeat.delay_to);
        app.Send("click tog_key_repeater_delay_type");
        repeat = UnityEngine.JsonUtility.FromJson<ST_ACTION_KEY_REPEAT_DATA>(Action(app, HedgeHogKeyCode.Button3));
        Assert.True(repeat.delay_type);
    }

    [Fact]
    public void InternalModifiersAndAProgramPath()
    {
        using var app = new App();
        // The profile file is edited before the first Send, which is what starts the program, so
        // the Button5 program entry is already there when the program reads the file.
        var profiles = app.Profiles;
        profiles.testData[0].profiles[0]._key_data.Add(new ST_KEY_DATA { key_code = HedgeHogKeyCode.Button5, action_type = EN_ACTION_TYPE.EN_PROGRAM, action_data = "/opt/game/run" });
        app.Profiles = profiles;
        // Action 4 with modifier type 3 and target profile 1 stores EN_ADVANCED_PROFILE_SWITCHING
        // with data 1, titled Advanced Switch.
        string modifier = app.Send("wait 1", "click btn_Button4/toggle", "select dropdown_actions 4", "select dropdown_modifier_type 3", "select dropdown_target_profile 1", "show part_modifier", "show btn_Button4");
        Assert.Contains("Switch to Profile (On Release):", modifier);
        Assert.Contains("txt_title  \"Advanced Switch\"", modifier);
        var data = UnityEngine.JsonUtility.FromJson<ST_ACTION_PROFILE_DATA>(Action(app, HedgeHogKeyCode.Button4));
        Assert.Equal(EN_INTERNAL_MODIFIER_TYPE.EN_ADVANCED_PROFILE_SWITCHING, data.type);
        Assert.Equal(1, data.data);

        app.Send("select dropdown_modifier_type 1", "type input_dpi_freeform 250", "click tog_freeform_center_joystick_mode");
        // A freeform DPI of 250 is stored as 100, and below it 0 is stored as 1, so the value is
        // clamped at both ends. The joystick toggle lands in _control_data, not in the key's
        // action.
        Assert.Equal(100u, app.Left._dpi_data.freeform_dpi);
        Assert.True(app.Left._control_data.freeform_center_joystick_mode);
        app.Send("type input_dpi_freeform 0");
        Assert.Equal(1u, app.Left._dpi_data.freeform_dpi);

        // The input shows the whole stored path; the button title shows only its last part, run.
        string program = app.Send("click btn_Button5/toggle", "show part_program", "show btn_Button5");
        Assert.Contains("input_program_path  [input \"/opt/game/run\"]", program);
        Assert.Contains("txt_title  \"run\"", program);
        // The line typed after the browse click is taken as the chosen path and replaces Button5's
        // action_data.
        app.Send("click but_browse_program", "/opt/other/tool");
        Assert.Equal("/opt/other/tool", Action(app, HedgeHogKeyCode.Button5));
    }

    [Fact]
    public void ProfileShiftPairsTheTargetProfilesKeyAndAProfileSwitchKeepsItsTrigger()
    {
        using var app = new App();
        app.Send("wait 1", "click but_edit_profiles");
        app.Send(ProfileTests.Create("Game"));
        // In profile 0: Button5 gets modifier type 2 with target 2; Button3 gets target 2 and
        // trigger 1; Button4 gets modifier type 3. Button3 is then selected again, so its trigger
        // is read back after another key's edit.
        string output = app.Send("select dropdown_profiles 0", "wait 0.3", "click but_mouse_functions", "wait 0.5",
            "click btn_Button5/toggle", "select dropdown_actions 4", "select dropdown_modifier_type 2", "select dropdown_target_profile 2",
            "click btn_Button3/toggle", "select dropdown_actions 4", "select dropdown_target_profile 2", "select dropdown_profile_switch_trigger 1",
            "click btn_Button4/toggle", "select dropdown_actions 4", "select dropdown_modifier_type 3", "click btn_Button3/toggle", "show dropdown_profile_switch_trigger");
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("[dropdown 1 of (On Press, On Release)]", output);
        var shift = UnityEngine.JsonUtility.FromJson<ST_ACTION_PROFILE_DATA>(Action(app, HedgeHogKeyCode.Button5));
        var back = UnityEngine.JsonUtility.FromJson<ST_ACTION_PROFILE_DATA>(app.Profiles.testData[0].profiles[1]._key_data.Single().action_data);
        // Button5 stores EN_PROFILE_SWITCH with data 2. The second profile gets a single entry on
        // Button5, EN_PROFILE_SHIFT with data 1.
        Assert.Equal((EN_INTERNAL_MODIFIER_TYPE.EN_PROFILE_SWITCH, 2), (shift.type, shift.data));
        Assert.Equal((EN_INTERNAL_MODIFIER_TYPE.EN_PROFILE_SHIFT, 1), (back.type, back.data));
        var trigger = UnityEngine.JsonUtility.FromJson<ST_ACTION_PROFILE_DATA>(Action(app, HedgeHogKeyCode.Button3));
        // Trigger index 1, On Release, is stored as trigger_type false, and the Button4 edit in
        // between left it unchanged.
        Assert.Equal((2, false), (trigger.data, trigger.trigger_type));

        // Moving the fixed selection onto the paired key in the target profile shows it and leaves the pair as it is.
        app.Send("click btn_Button3/toggle", "hover tab_buttons", "select dropdown_profiles 1", "wait 0.3", "click btn_Button3/toggle", "select dropdown_actions 4", "click btn_Button5/toggle");
        // The paired entry is read again after Button5 was selected in the second profile, and it
        // still holds EN_PROFILE_SHIFT with data 1.
        back = UnityEngine.JsonUtility.FromJson<ST_ACTION_PROFILE_DATA>(app.Profiles.testData[0].profiles[1]._key_data.First(k => k.key_code == HedgeHogKeyCode.Button5).action_data);
        Assert.Equal((EN_INTERNAL_MODIFIER_TYPE.EN_PROFILE_SHIFT, 1), (back.type, back.data));
    }

    [Fact]
    public void SwitchingProfilesWithAFixedKeyKeepsThatProfilesModifiers()
    {
        using var app = new App();
        // Profile 0's motion keys get LeftShift+Right Click, LeftControl+B, and advanced switching
        // with both targets 1. The final click releases JoystickRight before the profile editor
        // opens.
        app.Send("wait 1", "click tab_motion", "wait 0.5", "click tog_motion_mode",
            "click btn_JoystickUp/toggle", "select dropdown_actions 0", "select dropdown_mouse_actions 1", "select dropdown_mouse_modifier 2",
            "click btn_JoystickDown/toggle", "select dropdown_actions 1", "select dropdown_keyboard_modifier 1", "select dropdown_keyboard_keys 2",
            "click btn_JoystickRight/toggle", "select dropdown_actions 4", "select dropdown_modifier_type 3", "select dropdown_target_profile 1", "select dropdown_target_profile2 1",
            "click btn_JoystickRight/toggle", "hover tab_buttons", "click but_edit_profiles");
        app.Send(ProfileTests.Create("Second"));
        // The second profile's keys leave other values in the inspector; each is fixed while switching back.
        string modifier = app.Send("click but_mouse_functions", "click tab_motion", "wait 0.5", "click tog_motion_mode",
            "click btn_JoystickUp/toggle", "select dropdown_actions 0", "select dropdown_mouse_actions 0",
            "click btn_JoystickDown/toggle", "select dropdown_actions 1", "select dropdown_keyboard_keys 3",
            "click btn_JoystickRight/toggle", "select dropdown_actions 4", "select dropdown_modifier_type 1", "select dropdown_profiles 0", "wait 0.3", "show part_modifier");
        Assert.Contains("mode_profile", modifier);
        // Each fixed key in turn is carried from the second profile back to profile 0, and the
        // asserts check that profile 0's three actions survived.
        app.Send("click btn_JoystickRight/toggle", "hover tab_buttons", "select dropdown_profiles 1", "wait 0.3", "click btn_JoystickDown/toggle", "select dropdown_profiles 0", "wait 0.3");
        app.Send("click btn_JoystickDown/toggle", "hover tab_buttons", "select dropdown_profiles 1", "wait 0.3", "click btn_JoystickUp/toggle", "select dropdown_profiles 0", "wait 0.3");
        Assert.Equal("LeftShift+Right Click", Action(app, HedgeHogKeyCode.JoystickUp));
        Assert.Equal("LeftControl+B", Action(app, HedgeHogKeyCode.JoystickDown));
        var advanced = UnityEngine.JsonUtility.FromJson<ST_ACTION_PROFILE_DATA>(Action(app, HedgeHogKeyCode.JoystickRight));
        Assert.Equal((EN_INTERNAL_MODIFIER_TYPE.EN_ADVANCED_PROFILE_SWITCHING, 1, 1), (advanced.type, advanced.data, advanced.data2));
    }

    [Fact]
    public void TheFilterShowsMatchingButtonsAndCountsThem()
    {
        using var app = new App();
        app.Send("wait 1", "click btn_Button1/toggle", "key A", "click btn_Button2/toggle", "key B", "click btn_Button2/toggle");
        // Button1 and Button2 hold keyboard actions, so filter 1 counts 2. Button3 is dimmed to
        // alpha 0.3 and Button1 carries no alpha mark.
        string filtered = app.Send("select dropdown_filter 1", "show highlight_top");
        Assert.Contains("txt_match_count  \"2\"", filtered);
        Assert.Contains("btn_Button3  [pos (-130, 180, 0)]  [alpha 0.3]", filtered);
        Assert.DoesNotContain("btn_Button1  [pos (-70, 260, 0)]  [alpha", filtered);
        // A dimmed button can't be selected.
        Assert.DoesNotContain("dropdown_actions", app.Send("hover btn_Button3", "show inspector"));
        Assert.Contains("txt_caption  \"Keyboard\"", app.Send("hover btn_Button1", "show inspector"));
        // Filter 5 counts 10 on the top view. The side view keeps its own counter, which shows 0
        // for filter 1.
        Assert.Contains("txt_match_count  \"10\"", app.Send("select dropdown_filter 5", "show highlight_top/txt_match_count"));
        Assert.Contains("txt_match_count  \"0\"", app.Send("click but_view_side", "select dropdown_filter 1", "show highlight_side/txt_match_count"));
        // Highlight all counts 12 buttons and leaves none dimmed.
        string all = app.Send("click but_view_top", "click but_highlight_all", "show highlight_top");
        Assert.Contains("txt_match_count  \"12\"", all);
        Assert.DoesNotContain("[alpha", all);
    }
}
