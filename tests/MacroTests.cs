/*
 * Drives the macro editor through App and checks what reaches the first profile's _macro_data,
 * together with the rows the lists print. Rows are addressed by index paths such as
 * macro_list/1/but_delete, so the rows after a deleted one move down an index. The step types
 * asserted here are 0 key down, 1 key up, 2 scroll and 3 delay.
 */
using System.Linq;
using EVVOTIA.DataStructure;
using Xunit;

/// <summary>The macro editor.</summary>
public class MacroTests
{
    [Fact]
    public void CreateRenameDuplicateDeleteAndTheInspectorList()
    {
        using var app = new App();
        // Row 1 is renamed Combo, then row 0 is duplicated. The copy is named Macro 1_2, takes id
        // 3 and goes to the end of the list.
        string list = app.Send("wait 1", "click but_macros", "click but_create_macro", "click but_create_macro", "type macro_list/1/input_macro_name Combo", "click macro_list/0/but_duplicate", "show macro_list");
        Assert.Equal(new[] { "Macro 1", "Combo", "Macro 1_2" }, app.Left._macro_data.Select(m => m.macro_name));
        Assert.Equal(new[] { 1, 2, 3 }, app.Left._macro_data.Select(m => m.macro_id));
        Assert.Contains("txt_number  \"3\"", list);
        // The deleted row destroys itself; the rows left are numbered again.
        string after = app.Send("click macro_list/1/but_delete", "wait 0.1", "show macro_list");
        // Deleting row 1 removes Combo. The macros left keep ids 1 and 3; only their shown numbers
        // become 1 and 2.
        Assert.Equal(new[] { "Macro 1", "Macro 1_2" }, app.Left._macro_data.Select(m => m.macro_name));
        Assert.DoesNotContain("Exception", after);
        Assert.Matches("txt_number  \"1\"\\s+txt_macro_name  \"Macro 1\"[\\s\\S]*txt_number  \"2\"\\s+txt_macro_name  \"Macro 1_2\"", after);
        Assert.DoesNotContain("Combo", after);
        // A blank name keeps the old one.
        app.Send("type macro_list/0/input_macro_name  ");
        // The typed value is only spaces, and the stored name stays Macro 1.
        Assert.Equal("Macro 1", app.Left._macro_data[0].macro_name);

        string inspector = app.Send("click but_mouse_functions", "click btn_Button1/toggle", "select dropdown_actions 2", "select dropdown_macro 2", "show dropdown_macro", "show btn_Button1");
        Assert.Contains("[dropdown 2 of (None, Macro 1, Macro 1_2)]", inspector);
        Assert.Contains("txt_title  \"Macro 1_2\"", inspector);
        // Dropdown index 2 is Macro 1_2, and the key stores its id, 3, not its position.
        Assert.Equal(3, UnityEngine.JsonUtility.FromJson<ST_MACRO_OPTIONS>(app.Left._key_data[0].action_data).macro_id);
    }

    [Fact]
    public void ViewEditDuplicateAndDeleteSteps()
    {
        using var app = new App();
        app.Send("wait 1", "click but_macros", "click but_create_macro", "click macro_list/0/but_view",
            "click but_add_step_key_down", "click but_add_step_delay", "click but_add_step_scroll", "wait 0.1");
        // Step 0 takes the key Space, and typing abc into the scroll step leaves an angle of 1.
        // The duplicate of the delay at index 1 is inserted right after it, giving types 0, 3, 3,
        // 2, with the copy keeping 120.
        string steps = app.Send("click macro_step_list/0/but_edit", "key Space", "type macro_step_list/1/input_value 120",
            "type macro_step_list/2/input_value abc", "click macro_step_list/1/but_duplicate", "wait 0.1", "show macro_step_list");
        var data = app.Left._macro_data[0].data;
        Assert.Equal(new[] { 0, 3, 3, 2 }, data.Select(s => s.type));
        Assert.Equal((int)UnityEngine.KeyCode.Space, data[0].key_code);
        Assert.Equal(120, data[2].duration);
        Assert.Equal(1, data[3].scroll_angle);
        Assert.Contains("txt_content  \"Space\"", steps);
        Assert.Contains("txt_content  \"120ms\"", steps);
        Assert.Contains("txt_content  \"1°\"", steps);
        Assert.Contains("txt_number  \"4\"", steps);
        string left = app.Send("click macro_step_list/1/but_delete", "wait 0.1", "show macro_step_list");
        // Deleting index 1 leaves key down, delay and scroll, shown as 1 to 3.
        Assert.Equal(new[] { 0, 3, 2 }, app.Left._macro_data[0].data.Select(s => s.type));
        Assert.DoesNotContain("Exception", left);
        Assert.Matches("txt_number  \"1\"[^\"]+\"Key down\"[\\s\\S]*txt_number  \"2\"[^\"]+\"Delay\"[\\s\\S]*txt_number  \"3\"[^\"]+\"Scroll\"", left);
        Assert.Contains("txt_viewed_macro_name  \"Macro 1\"", app.Send("show txt_viewed_macro_name"));
    }

    [Fact]
    public void RecordingTurnsKeysIntoDelayAndKeySteps()
    {
        using var app = new App();
        app.Send("wait 1", "click but_macros", "click but_create_macro", "click macro_list/0/but_view",
            "click tog_record", "key A", "wait 0.5", "key B", "wait 0.1", "click txt_record", "wait 0.1");
        var data = app.Left._macro_data[0].data;
        // A down, delay, A up, delay, B down, delay, B up.
        Assert.Equal(new[] { 0, 3, 1, 3, 0, 3, 1 }, data.Select(s => s.type));
        Assert.Equal(new[] { UnityEngine.KeyCode.A, UnityEngine.KeyCode.A, UnityEngine.KeyCode.B, UnityEngine.KeyCode.B }, data.Where(s => s.type < 2).Select(s => (UnityEngine.KeyCode)s.key_code));
        // data[1] and data[3] lie between A down and B down, so their sum follows the 0.5 second
        // wait, with 50 ms of room above it.
        Assert.InRange(data[1].duration + data[3].duration, 500, 550);
    }

    [Fact]
    public void MacroAndStepCountsAreLimited()
    {
        using var app = new App();
        var profiles = app.Profiles;
        var macros = profiles.testData[0].profiles[0]._macro_data;
        // Before the program starts, the first profile is filled with MAX_MACRO_COUNT macros, and
        // its first macro with MAX_MACRO_ENTRY_COUNT delay steps.
        for (int i = 1; i <= HedgeHogConst.MAX_MACRO_COUNT; i++) macros.Add(new ST_MACRO_DATA { macro_id = i, macro_name = "M" + i });
        for (int i = 0; i < HedgeHogConst.MAX_MACRO_ENTRY_COUNT; i++) macros[0].data.Add(new ST_SINGLE_MACRO_DATA { type = 3, duration = 10 });
        app.Profiles = profiles;
        Assert.Contains("can't create more than 20 macros", app.Send("wait 1", "click but_macros", "click but_create_macro", "show txt_macro_error"));
        Assert.Contains("can't create more than 20 macros", app.Send("click macro_list/1/but_duplicate", "show txt_macro_error"));
        Assert.Contains("can't have more than 500 steps", app.Send("click macro_list/0/but_view", "click but_add_step_delay", "show txt_macro_error"));
        // Creating, duplicating and adding a step were all refused, so the counts read back are
        // still 20 and 500.
        Assert.Equal(20, app.Left._macro_data.Count);
        Assert.Equal(500, app.Left._macro_data[0].data.Count);
    }
}
