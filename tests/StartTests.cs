/*
 * Checks start-up, hot-plug and the mouse tabs. app.Connected sets which mouse indices are
 * reported: "0 1" for both, "0" for only the left, "1" for only the right and "" for none. With
 * both connected the left mouse is shown. A mouse that goes away loses its tab, and with none the
 * "No mouse detected" panel appears. Removing a mouse through the tab bar's right-click menu has
 * the same effects.
 */
using System.IO;
using Xunit;

/// <summary>Start, hot-plug, mouse tabs.</summary>
public class StartTests
{
    [Fact]
    public void StartLoadsProfilesChecksTheLibraryAndChoosesTheLeftMouse()
    {
        using var app = new App();
        string screen = app.Send("wait 1", "show content");
        Assert.Contains("txt_software_version  \"v1.2.0\"", screen);
        Assert.Contains("txt_name  \"Left\"", screen);
        Assert.Contains("txt_name  \"Right\"", screen);
        Assert.Contains("dropdown_profiles  [dropdown 0 of (Profile 1)]", screen);
        // Both mice are connected, so the left one, whose tab is on, is the one shown.
        Assert.Contains("img_mouse_type  [scale (-1, 1, 1)]  [sprite mouse_left]", screen);
        // The start-up log holds the library check and a mode 0 call to mouse 1.
        Assert.Contains("testLib i=1013 -> 1014", app.DeviceLog);
        Assert.Contains("doPfu mouse=1 mode=0", app.DeviceLog);
    }

    [Fact]
    public void AnUnpluggedMouseHasNoTabAndTheOtherIsActive()
    {
        using var app = new App();
        app.Connected("1");
        string tabs = app.Send("wait 1", "show mouse_tabs", "show img_mouse_type");
        Assert.DoesNotContain("\"Left\"", tabs);
        Assert.Contains("txt_name  \"Right\"", tabs);
        Assert.Contains("[sprite mouse_right]", tabs);
    }

    [Fact]
    public void HotPlugHidesTabsAndShowsTheNoMousePanel()
    {
        using var app = new App();
        app.Send("wait 1");
        app.Connected("0");
        // The wait repeats until the Right tab is gone, because the unplug is only noticed on a
        // later check.
        string tabs = app.SendUntil(t => !t.Contains("\"Right\""), "wait 3", "show mouse_tabs");
        Assert.DoesNotContain("\"Right\"", tabs);
        Assert.Contains("txt_name  \"Left\"", tabs);
        app.Connected("");
        Assert.Contains("No mouse detected", app.SendUntil(t => t.Contains("No mouse detected"), "wait 3", "show content"));
        app.Connected("0 1");
        Assert.Contains("main_screen", app.SendUntil(t => t.Contains("main_screen"), "wait 3", "show content"));
    }

    [Fact]
    public void SwitchingTabsShowsTheOtherMouseAndTheRightClickMenuRemovesOne()
    {
        using var app = new App();
        string left = app.Send("wait 1", "show btn_Button1");
        // Button1 sits at x -70 for the left mouse and at x 70 for the right.
        Assert.Contains("[pos (-70, 260, 0)]", left);
        string right = app.Send("click mouse_tabs/1", "wait 0.5", "show img_mouse_type", "show btn_Button1");
        Assert.Contains("[sprite mouse_right]", right);
        Assert.Contains("[pos (70, 260, 0)]", right);

        string menu = app.Send("rclick mouse_tab_bar", "show dialog_mouse_menu");
        Assert.Contains("but_remove_mouse_1", menu);
        string tabs = app.Send("click but_remove_mouse_1", "wait 0.5", "show mouse_tabs", "show content");
        Assert.DoesNotContain("\"Left\"", tabs);
        Assert.DoesNotContain("dialog_mouse_menu", tabs);
        // Removing again with one mouse left leaves none, so the "No mouse detected" panel
        // appears.
        Assert.Contains("No mouse detected", app.Send("rclick mouse_tab_bar", "click but_remove_mouse_1", "wait 0.5", "show content"));
    }
}
