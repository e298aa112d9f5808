/*
 * Checks each settings screen for the left mouse through scripted commands. Results are read from
 * the shown text, from app.Left's data and from the device log. The covered behaviour: DPI fields
 * clamp their values, and motion mode adds the joystick buttons. The polling rate is held to a
 * range, and LED effect and colour reach both the preview and the mouse. Key-binding fields skip
 * the click that focused them, and a test flag file turns on keys that force both mice and
 * simulate presses. The start-up log is rotated and old backups are pruned. The help panel,
 * scaling, shaking errors, sliding tabs and the macro switch are checked as well.
 */
using System;
using System.IO;
using System.Linq;
using EVVOTIA.DataStructure;
using Xunit;

/// <summary>DPI, motion, polling, LED and colour; key-binding fields and test mode; the log and the UI helpers.</summary>
public class ScreenTests
{
    [Fact]
    public void DpiLevelsAreClampedAndStored()
    {
        using var app = new App();
        // 20000 is clamped to 16000 and 50 raised to 100, while "abc" leaves level 1 showing 100.
        string dpi = app.Send("wait 1", "click tab_dpi", "wait 0.5", "type input_dpi2 20000", "type input_dpi3 50", "type input_dpi1 abc", "click tog_dpi4", "show dpi_level_1", "show dpi_level_2", "show dpi_level_3");
        Assert.Contains("slider_dpi2  [slider 16000]", dpi);
        Assert.Contains("input_dpi3  [input \"100\"]", dpi);
        Assert.Contains("input_dpi1  [input \"100\"]", dpi);
        var d = app.Left._dpi_data;
        // input_dpiN writes dpi(N-1): the 16000 from input_dpi2 lands in dpi1 and the clamped 100
        // from input_dpi3 in dpi2, while dpi3 keeps 800.
        Assert.Equal(new uint[] { 100, 16000, 100, 800 }, new[] { d.dpi0, d.dpi1, d.dpi2, d.dpi3 });
        Assert.False(d.dpi3_ison);
        Assert.True(d.dpi4_ison);
    }

    [Fact]
    public void MotionModeDeadzoneAndPollingRate()
    {
        using var app = new App();
        string analog = app.Send("wait 1", "click tab_motion", "wait 0.5", "show screen_motion");
        // The joystick direction buttons are absent in the starting mode and appear once the mode
        // toggle switches to deadzone mode.
        Assert.DoesNotContain("btn_JoystickUp", analog);
        string deadzone = app.Send("click tog_motion_mode", "slide slider_deadzone 250", "show screen_motion");
        Assert.Contains("btn_JoystickUp", deadzone);
        // Deadzone 250 scales the area to 0.7, against 0.44 for the value 35 seen in ProfileTests.
        Assert.Contains("img_deadzone_area  [scale (0.7, 0.7, 0.7)]", deadzone);
        Assert.Contains("txt_deadzone_value  \"250\"", deadzone);
        Assert.Equal(EN_CONTROL_MODE.EN_DEADZONE_MODE, app.Left._control_data.mode);
        Assert.Equal(250, app.Left._control_data.dead_zone);

        // A typed 2000 leaves 1000 shown and a typed 50 puts the slider at 100, so typed rates
        // stay within 100 to 1000.
        Assert.Contains("[input \"1000\"]", app.Send("click tab_buttons", "wait 0.5", "type input_polling_rate 2000", "show input_polling_rate"));
        Assert.Contains("[slider 100]", app.Send("type input_polling_rate 50", "show slider_polling_rate"));
        app.Send("slide slider_polling_rate 500");
        Assert.Equal(500, app.Left._control_data.polling_rate);
    }

    [Fact]
    public void LedEffectGoesToTheMouseAndTheColourTintsThePreview()
    {
        using var app = new App();
        string led = app.Send("wait 1", "click tab_led", "wait 0.5", "click tog_led_breathing", "wait 0.1", "show screen_led");
        // Choosing breathing replaces the instantiated static prefab with the breathing one.
        Assert.Contains("prefab_led_breathing(Clone)", led);
        Assert.DoesNotContain("prefab_led_static(Clone)", led);
        Assert.Equal(EN_LED_PROFILE.EN_LED_BREATHING, app.Left._led_data.profile);
        // The log must hold the program 2 call and end with a program 0 call whose brightness,
        // speed and button are 0.
        Assert.Contains("doPfu mouse=0 mode=4 param=0 file=- color=0xffffff led_program=2", app.DeviceLog);
        Assert.EndsWith("doPfu mouse=0 mode=4 param=0 file=- color=0xffffff led_program=0 brightness=0 speed=0 button=0 -> 0", app.DeviceLog.Trim());

        // The picked colour tints the preview, is stored as 0xRRGGBB and goes to the mouse.
        Assert.Contains("[material _HsvBright=1 _HsvSaturation=3 _HsvShift=200]", app.Send("type input_color_hex #00FF00", "wait 0.1", "show img_color_preview"));
        // Green is stored as 0x00FF00, tints the preview with shift 200, and is sent in lower case
        // as color=0x00ff00.
        Assert.Equal(0x00FF00u, app.Left._led_data.led_color);
        Assert.EndsWith("color=0x00ff00 led_program=0 brightness=0 speed=0 button=0 -> 0", app.DeviceLog.Trim());
        // Text that does not parse as hex keeps the previous colour on the preview and in the
        // data.
        Assert.Contains("_HsvShift=200]", app.Send("type input_color_hex nonsense", "show img_color_preview"));
        Assert.Equal(0x00FF00u, app.Left._led_data.led_color);
        // The button screen's mouse picture takes its tint from the profile's LED colour.
        Assert.Contains("[material _HsvBright=1 _HsvSaturation=3 _HsvShift=240]", app.Send("click tab_buttons", "wait 0.5", "show highlight_top/img_mouse"));
        // A new profile keeps white; the LED screen shows each profile's colour.
        app.Send("click but_edit_profiles");
        app.Send(ProfileTests.Create("Second"));
        // The new profile shows saturation 0 for white with shift 320, and switching back to
        // profile 0 brings shift 200 back.
        Assert.Contains("_HsvSaturation=0 _HsvShift=320]", app.Send("click but_mouse_functions", "click tab_led", "wait 0.5", "show img_color_preview"));
        Assert.Contains("_HsvShift=200]", app.Send("select dropdown_profiles 0", "wait 0.2", "show img_color_preview"));
        Assert.Equal(0xFFFFFFu, app.Profiles.testData[0].profiles[1]._led_data.led_color);
    }

    [Fact]
    public void KeyBindingFieldsTakeTheNextKeyAndSkipTheClickThatSelectedThem()
    {
        using var app = new App();
        // Button1 is bound to action 3, the key repeater, and its key field is clicked; that click
        // must not be captured, so the field is empty and focused.
        app.Send("wait 1", "click btn_Button1/toggle", "select dropdown_actions 3", "click input_key_repeater_key");
        Assert.Contains("[input \"\" focused]", app.Send("show input_key_repeater_key"));
        app.Send("key Mouse1");
        // The repeater keeps its data as JSON in action_data, decoded here with JsonUtility, and
        // it accepts a mouse button.
        var repeat = UnityEngine.JsonUtility.FromJson<ST_ACTION_KEY_REPEAT_DATA>(app.Left._key_data[0].action_data);
        Assert.Equal((int)UnityEngine.KeyCode.Mouse1, repeat.key_code);

        // The keyboard field never takes mouse buttons.
        app.Send("click btn_Button2/toggle", "select dropdown_actions 1", "click input_keyboard_key", "key Mouse1", "key C");
        // Mouse1 is ignored and C is taken; for this action, action_data holds the key name as
        // plain text.
        Assert.Equal("C", app.Left._key_data.Single(k => k.key_code == HedgeHogKeyCode.Button2).action_data);
        Assert.Contains("[input \"C\"]", app.Send("show input_keyboard_key"));
    }

    [Fact]
    public void TestModeKeysForceBothMiceAndSimulatePresses()
    {
        using var app = new App();
        // Written before the first command, so the app sees the flag at start.
        File.WriteAllText(Path.Combine(app.Dir, "test.flag"), "");
        // Only mouse 0 is reported, so the Right tab is missing until key Z forces it, which the
        // test waits just over 3 s for.
        app.Connected("0");
        Assert.DoesNotContain("\"Right\"", app.Send("wait 1", "show mouse_tabs"));
        Assert.Contains("\"Right\"", app.SendUntil(t => t.Contains("\"Right\""), "key Z", "wait 3.1", "show mouse_tabs"));
        // Each number key simulates one press, counted from 0, so Alpha4's press reports button=3.
        app.Send("key Alpha1", "key Alpha2", "key Alpha3", "key Alpha4");
        var presses = app.DeviceLog.Split('\n').Where(l => l.Contains("mode=5")).ToArray();
        Assert.Equal(4, presses.Length);
        Assert.EndsWith("button=3 -> 0", presses[3]);
    }

    [Fact]
    public void StartRotatesABigLogAndRemovesOldOnes()
    {
        using var app = new App();
        File.WriteAllText(Path.Combine(app.Dir, "driver.log"), "old");
        // Six old backups are seeded; after start five remain, one of them the rotated file, so
        // the oldest are deleted.
        for (int i = 0; i < 6; i++) File.WriteAllText(Path.Combine(app.Dir, "HedgehogGaming_2020010" + i + "_000000.log"), "old");
        // An 11 MB current log is above the 10 MB the assert below checks for, so start moves it
        // to a backup and begins a new log.
        using (var f = File.Create(Path.Combine(app.Dir, "HedgehogGaming.log"))) f.SetLength(11 * 1024 * 1024);
        app.Send("wait 1");
        Assert.False(File.Exists(Path.Combine(app.Dir, "driver.log")));
        var backups = Directory.GetFiles(app.Dir, "HedgehogGaming_*.log");
        Assert.Equal(5, backups.Length);
        Assert.Contains(backups, b => new FileInfo(b).Length > 10 * 1024 * 1024);
        string log = File.ReadAllText(Path.Combine(app.Dir, "HedgehogGaming.log"));
        Assert.Contains("[UNITY] INFO: Application started", log);
    }

    [Fact]
    public void UiHelpersShowHelpScrollScaleShakeAndOpenTheLink()
    {
        using var app = new App();
        string start = app.Send("wait 1", "show Canvas/content", "show panel_help");
        Assert.Contains("content  [scale (0.83, 0.83, 0.83)]", start);
        // The search starts at main_screen, so a help panel shown before it does not count.
        Assert.DoesNotContain("panel_help", start.Substring(start.IndexOf("main_screen")));
        string help = app.Send("click tog_help", "click but_help_macros", "wait 0.1", "show panel_help", "click but_support");
        Assert.Contains("panel_help  [panel 1]", help);
        // The macros help button scrolls the help panel to 0.66, and but_support's OpenURL call
        // shows in the output.
        Assert.Contains("help_scrollbar  [scroll 0.66]", help);
        Assert.Contains("OpenURL: https://www.example.com/support", help);
        Assert.DoesNotContain("panel_help", app.Send("click tog_help", "show main_screen"));

        // An error message shakes, then comes back to where it was.
        string shaking = app.Send("click but_edit_profiles", "click but_create_profile", "click but_confirm_create_profile", "show txt_create_profile_error");
        // Right after the error, the text carries a position offset; 1.5 s later it has none, so
        // it is back in place.
        Assert.Contains("txt_create_profile_error  [pos", shaking);
        Assert.DoesNotContain("[pos", app.Send("wait 1.5", "show txt_create_profile_error"));

        // Layout tabs slide one screen out and the next in, also after a slide was cut short by hiding the screens;
        // the macro play-mode switch plays its states.
        Assert.DoesNotContain("screen_buttons", app.Send("click but_mouse_functions", "click tab_motion", "click but_edit_profiles", "click but_mouse_functions",
            "click tab_led", "wait 0.5", "show screens"));
        // Action 2 brings up the macro play-mode switch; toggling it plays the Switch On animation
        // and labels it Repeat Constantly.
        string macro = app.Send("click tab_buttons", "wait 0.5", "click btn_Button1/toggle", "select dropdown_actions 2", "click tog_macro_mode", "show tog_macro_mode");
        Assert.Contains("tog_macro_mode  [anim Switch On]", macro);
        Assert.Contains("txt_on  \"Repeat Constantly\"", macro);
    }
}
