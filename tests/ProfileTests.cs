/*
 * Exercises profile management on the edit-profiles screen. Each test checks two things: what the
 * dropdown and fields show, and what app.Profiles holds for the first mouse. Create builds the
 * command sequence for one new profile and is shared with ScreenTests. The tests cover switching
 * profiles on each settings screen, and keeping names and order in step across create, rename,
 * duplicate and delete. They also cover the refusal of empty names and of a thirteenth profile,
 * and backup, add and replace through a file dialog whose path comes as the next command.
 */
using System.IO;
using System.Linq;
using Xunit;

/// <summary>Switch, create, rename, duplicate, delete, back up and import profiles.</summary>
public class ProfileTests
{
    /// <summary>
    /// Returns click, type, confirm and a 0.3 s wait before the next command. It does not open the
    /// edit-profiles screen, so callers click but_edit_profiles first.
    /// </summary>
    internal static string[] Create(string name)
    {
        return new[] { "click but_create_profile", "type input_new_profile_name " + name, "click but_confirm_create_profile", "wait 0.3" };
    }

    [Fact]
    public void EveryScreenShowsTheProfileSwitchedTo()
    {
        using var app = new App();
        app.Send("wait 1", "click but_edit_profiles");
        app.Send(Create("Second"));
        // Every edit here lands on Second, because creating a profile selects it; the asserts
        // below find these values in profiles[1].
        app.Send("click but_mouse_functions", "type input_polling_rate 500", "click tab_led", "wait 0.5", "click tog_led_breathing", "click tab_dpi", "wait 0.5", "type input_dpi3 900", "click tab_motion", "wait 0.5", "slide slider_deadzone 250");
        // Option 0 is Profile 1, which still shows its defaults: deadzone slider 35, area scale
        // 0.44, DPI level 3 at 400 and the static LED effect.
        string first = app.Send("select dropdown_profiles 0", "wait 0.5", "show slider_deadzone", "show img_deadzone_area", "click tab_dpi", "wait 0.5", "show input_dpi3", "click tab_led", "wait 0.5", "show led_effects");
        Assert.Contains("[slider 35]", first);
        Assert.Contains("img_deadzone_area  [scale (0.44, 0.44, 0.44)]", first);
        Assert.Contains("[input \"400\"]", first);
        Assert.Contains("tog_led_static  [on]", first);
        // Switching while the DPI screen is shown refreshes it, and its next edit stays in that profile.
        string second = app.Send("click tab_dpi", "wait 0.5", "select dropdown_profiles 1", "wait 0.2", "show input_dpi3", "type input_dpi1 150");
        Assert.Contains("[input \"900\"]", second);
        var mouse = app.Profiles.testData[0];
        Assert.Equal(new uint[] { 100, 200, 400 }, new[] { mouse.profiles[0]._dpi_data.dpi0, mouse.profiles[0]._dpi_data.dpi1, mouse.profiles[0]._dpi_data.dpi2 });
        Assert.Equal(new uint[] { 150, 200, 900 }, new[] { mouse.profiles[1]._dpi_data.dpi0, mouse.profiles[1]._dpi_data.dpi1, mouse.profiles[1]._dpi_data.dpi2 });
        Assert.Equal(250, mouse.profiles[1]._control_data.dead_zone);
        // Back on the Buttons screen after switching elsewhere, the polling rate is the active profile's.
        Assert.Contains("[input \"1000\"]", app.Send("select dropdown_profiles 0", "wait 0.2", "click tab_buttons", "wait 0.5", "show input_polling_rate"));
    }

    [Fact]
    public void CreateRenameDuplicateAndDeleteKeepDropdownAndFileInStep()
    {
        using var app = new App();
        app.Send("wait 1", "click but_edit_profiles");
        app.Send(Create("Gaming"));
        // Creating Gaming selects it, so the rename to Work and the duplicate both act on it; the
        // copy is named Work_2.
        app.Send("type input_profile_name Work", "click but_save_profile_name", "click but_duplicate_profile");
        Assert.Equal(new[] { "Profile 1", "Work", "Work_2" }, app.Profiles.testData[0].profiles.Select(p => p._profile_name));
        // Deleting option 0 removes Profile 1; the dropdown stays at index 0, which is now Work,
        // and the name field follows it.
        string screen = app.Send("select dropdown_profiles 0", "click but_delete_profile", "wait 0.3", "show dropdown_profiles", "show input_profile_name");
        Assert.Contains("[dropdown 0 of (Work, Work_2)]", screen);
        Assert.Contains("[input \"Work\"]", screen);
        Assert.Equal(new[] { "Work", "Work_2" }, app.Profiles.testData[0].profiles.Select(p => p._profile_name));
    }

    [Fact]
    public void EmptyNamesAndTheTwelveProfileLimitAreRefused()
    {
        using var app = new App();
        app.Send("wait 1", "click but_edit_profiles");
        // Confirming with no name typed raises the create error. Saving a blank name then raises
        // the separate edit error.
        Assert.Contains("Profile name cannot be empty", app.Send("click but_create_profile", "click but_confirm_create_profile", "show txt_create_profile_error"));
        Assert.Contains("Profile name cannot be empty", app.Send("click but_cancel_create_profile", "type input_profile_name  ", "click but_save_profile_name", "show txt_edit_profile_error"));
        // P2 to P12 bring the count to 12 together with the initial profile; at that count the
        // create and duplicate buttons leave the top bar.
        for (int i = 2; i <= 12; i++) app.Send(Create("P" + i));
        string top = app.Send("show top_bar");
        Assert.DoesNotContain("but_create_profile", top);
        Assert.DoesNotContain("but_duplicate_profile", top);
        // The P13 commands find no create button, so the count stays 12, and adding from a file is
        // refused with the limit message.
        app.Send(Create("P13"));
        Assert.Equal(12, app.Profiles.testData[0].profiles.Count);
        Assert.Contains("can't create more than 12 profiles", app.Send("click but_add_profiles_from_file", Path.Combine(app.Assets, "profile.json"), "show txt_content"));
    }

    [Fact]
    public void BackupAddAndReplaceProfilesThroughTheFileDialog()
    {
        using var app = new App();
        // The path is given without extension; the commands below read backup + ".json", so saving
        // adds it.
        string backup = Path.Combine(app.Dir, "backup");
        app.Send("wait 1", "click but_edit_profiles");
        Assert.Contains("Backed up 1 profile", app.Send("click but_save_backup_of_all_profiles", backup, "show txt_content"));
        // Adding the one-profile backup beside Profile 1 gives a copy named Profile 1_1.
        Assert.Contains("Added 1 profile.", app.Send("click but_add_profiles_from_file", backup + ".json", "show txt_content"));
        // Added while the second profile is selected: the dropdown goes to option 0 with the profile, and a rename stays in step.
        string added = app.Send("select dropdown_profiles 1", "wait 0.3", "click but_add_profiles_from_file", backup + ".json", "show dropdown_profiles",
            "type input_profile_name Renamed", "click but_save_profile_name", "show dropdown_profiles");
        // With Profile 1_1 selected, a second add gives Profile 1_2 and resets the dropdown to
        // index 0, so the rename hits the first entry.
        Assert.Contains("[dropdown 0 of (Profile 1, Profile 1_1, Profile 1_2)]", added);
        Assert.Contains("[dropdown 0 of (Renamed, Profile 1_1, Profile 1_2)]", added);
        Assert.Equal(new[] { "Renamed", "Profile 1_1", "Profile 1_2" }, app.Profiles.testData[0].profiles.Select(p => p._profile_name));
        // Replace removes all three profiles and adds the one from the backup; the expected \n is
        // a literal backslash-n in the shown text.
        Assert.Contains("Deleted 3 profiles.\\nAdded 1 profiles.", app.Send("click but_replace_profiles_with_file", backup + ".json", "show txt_content"));
        Assert.Single(app.Profiles.testData[0].profiles);

        // A missing file, a non-JSON file and a file holding only a space each give their own
        // message.
        Assert.Contains("File not found.", app.Send("click but_add_profiles_from_file", Path.Combine(app.Dir, "none.json"), "show txt_content"));
        Assert.Contains("Invalid profile file format.", app.Send("click but_replace_profiles_with_file", Path.Combine(app.Assets, "version.txt"), "show txt_content"));
        File.WriteAllText(Path.Combine(app.Dir, "empty.json"), " ");
        Assert.Contains("Selected file is empty.", app.Send("click but_add_profiles_from_file", Path.Combine(app.Dir, "empty.json"), "show txt_content"));
        // An empty line cancels the dialog and changes nothing.
        app.Send("click but_replace_profiles_with_file", "");
        Assert.Single(app.Profiles.testData[0].profiles);
    }
}
