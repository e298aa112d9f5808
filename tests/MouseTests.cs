/*
 * Drives the app through scripted UI commands and checks three outputs: the device log, the
 * per-slot config files in the device folder, and the status text on screen. The sync test creates
 * a second profile, changes its polling rate and syncs, then looks for one upload line per mode.
 * The firmware tests start Python's static HTTP server on a free loopback port and send the
 * firmware host to it through the UNITY_HOST_MAP environment entry. They run the update twice,
 * first to flash and then to find the firmware current. Without a server, the download has to
 * fail.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

/// <summary>Sync and firmware update, on the mouse and firmware server stand-ins.</summary>
public class MouseTests
{
    [Fact]
    public void SyncConvertsAndUploadsEveryProfileThenActivatesLedAndPolling()
    {
        using var app = new App();
        app.Send("wait 1", "click but_edit_profiles", "click but_create_profile", "type input_new_profile_name Second", "click but_confirm_create_profile",
            "click but_mouse_functions", "slide slider_polling_rate 500", "click but_sync", "wait 0.5");
        // Lines with "mode=0 " are dropped from the lines searched, because StartTests shows that
        // mode 0 calls are also sent at start-up.
        var log = app.DeviceLog.Split('\n').Where(l => !l.Contains("mode=0 ")).ToArray();
        Assert.Contains(log, l => l.StartsWith("doPfg mouse=0") && l.Contains("profile=Second") && l.EndsWith("-> 0"));
        // param=2 matches slot2.cfg read below, which holds the profile created in this test.
        Assert.Contains(log, l => l.StartsWith("doPfu mouse=0 mode=2 param=2") && l.EndsWith("-> 32"));
        Assert.Contains(log, l => l.StartsWith("doPfu mouse=0 mode=6 param=2"));
        Assert.Contains(log, l => l.StartsWith("doPfu mouse=0 mode=4 param=0 file=- color=0xffffff led_program=2"));
        Assert.Contains(log, l => l.StartsWith("doPfu mouse=0 mode=7 param=2"));
        // Slot 2 must hold the new name and the 500 set on the slider, while slot 1 still holds
        // the default profile.
        string slot2 = File.ReadAllText(Path.Combine(app.Device, "mouse0", "slot2.cfg"));
        Assert.Contains("\"_profile_name\": \"Second\"", slot2);
        Assert.Contains("\"polling_rate\": 500", slot2);
        Assert.Contains("\"_profile_name\": \"Profile 1\"", File.ReadAllText(Path.Combine(app.Device, "mouse0", "slot1.cfg")));
    }

    /// <summary>
    /// Binding to port 0 lets the OS pick an unused loopback port; the port is read back and the
    /// listener released so the caller can bind it.
    /// </summary>
    static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>
    /// A refused connection surfaces as SocketException and yields false; a successful connect is
    /// closed at once by the using.
    /// </summary>
    static bool Listening(int port)
    {
        try { using var c = new TcpClient("127.0.0.1", port); return true; }
        catch (SocketException) { return false; }
    }

    [Fact]
    public void FirmwareIsDownloadedFlashedAndThenUpToDate()
    {
        int port = FreePort();
        // Output and errors are redirected, and the server serves the stubs/firmware folder under
        // the test root on the chosen port.
        using var server = Process.Start(new ProcessStartInfo("python3", $"-m http.server {port} --bind 127.0.0.1 --directory \"{Path.Combine(App.Root, "stubs", "firmware")}\"")
        { RedirectStandardOutput = true, RedirectStandardError = true });
        try
        {
            // Polls up to 100 times at 100 ms, so for about 10 seconds at most; the test goes on
            // even if the server never accepts.
            for (int i = 0; i < 100 && !Listening(port); i++) System.Threading.Thread.Sleep(100);
            using var app = new App();
            // Set before any command is sent, so the app's firmware requests reach the local
            // server.
            app.Env["UNITY_HOST_MAP"] = "firmware.example=127.0.0.1:" + port;
            app.Send("wait 1", "click but_firmware_update");
            // The status is shown repeatedly until it no longer reads "Updating firmware", since
            // the download and flash finish after an unknown delay.
            string done = app.SendUntil(t => !t.Contains("Updating firmware"), "wait 0.5", "show txt_firmware_status");
            Assert.Contains("Firmware update completed successfully", done);
            // The flashed file on the mouse starts with 1.5, and the downloaded copy in the assets
            // folder is gone afterwards.
            Assert.StartsWith("1.5", File.ReadAllText(Path.Combine(app.Device, "mouse0", "firmware.bin")));
            Assert.False(File.Exists(Path.Combine(app.Assets, "firmware.bin")));

            app.Send("wait 6", "click but_firmware_update");
            string again = app.SendUntil(t => !t.Contains("Updating firmware"), "wait 0.5", "show txt_firmware_status");
            Assert.Contains("The firmware is currently up to date", again);
            // The second run only reports up to date after the device has returned version 1.50.
            Assert.Contains("getFwVersion mouse=0 -> 1.50", app.DeviceLog);
        }
        finally
        {
            // Killed in finally so the server process does not outlive a failed assertion.
            server.Kill();
        }
    }

    [Fact]
    public void WithoutTheServerTheDownloadFails()
    {
        using var app = new App();
        // A port that was just freed has no listener, so the download is refused.
        app.Env["UNITY_HOST_MAP"] = "firmware.example=127.0.0.1:" + FreePort();
        app.Send("wait 1", "click but_firmware_update");
        string failed = app.SendUntil(t => !t.Contains("Updating firmware"), "wait 0.5", "show txt_firmware_status");
        Assert.Contains("Failed to download firmware", failed);
        // There is no mode=1 call in the device log, and 6 seconds later the firmware dialog is no
        // longer in the content.
        Assert.DoesNotContain("mode=1", app.DeviceLog);
        Assert.DoesNotContain("dialog_firmware", app.Send("wait 6", "show content"));
    }
}
