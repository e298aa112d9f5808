using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using EVVOTIA.DataStructure;
using EVVOTIA.Managers;
using UnityEngine;

/// <summary>
/// The program as the README starts it (the example's scene on the stand-in player), run as a child
/// process in a folder of its own, with its own StreamingAssets and mouse folder. Send() types
/// input commands and returns what the program printed for them.
/// </summary>
public sealed class App : IDisposable
{
    public readonly string Dir = Path.Combine(Path.GetTempPath(), "hedgehog-test-" + Guid.NewGuid().ToString("N"));
    public string Assets { get { return Path.Combine(Dir, "StreamingAssets"); } }
    public string Device { get { return Path.Combine(Dir, "device"); } }
    public readonly Dictionary<string, string> Env = new Dictionary<string, string>();
    Process _process;
    readonly BlockingCollection<string> _lines = new BlockingCollection<string>();
    int _sync;

    public App()
    {
        Directory.CreateDirectory(Device);
        Directory.CreateDirectory(Assets);
        foreach (var f in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "StreamingAssets")))
            File.Copy(f, Path.Combine(Assets, Path.GetFileName(f)));
    }

    /// <summary>The profile file, read as the program reads it.</summary>
    public TestData Profiles
    {
        get { return JsonUtility.FromJson<TestData>(File.ReadAllText(Path.Combine(Assets, "profile.json"))); }
        set { File.WriteAllText(Path.Combine(Assets, "profile.json"), JsonUtility.ToJson(value, true)); }
    }

    public ProfileData Left { get { return Profiles.testData[0].profiles[0]; } }

    public string DeviceLog { get { string p = Path.Combine(Device, "device.log"); return File.Exists(p) ? File.ReadAllText(p) : ""; } }

    public void Connected(string mice) { File.WriteAllText(Path.Combine(Device, "connected"), mice); }

    public static string Root
    {
        get
        {
            var d = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(d.FullName, "stubs", "firmware"))) d = d.Parent;
            return d.FullName;
        }
    }

    public App Start()
    {
        var psi = new ProcessStartInfo("dotnet", "exec \"" + Path.Combine(AppContext.BaseDirectory, "example.dll") + "\"")
        {
            WorkingDirectory = Dir,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };
        psi.Environment["UNITY_STREAMING_ASSETS"] = Assets;
        psi.Environment["HEDGEHOG_DEVICE_DIR"] = Device;
        psi.Environment.Remove("HEDGEHOG_LOG_PATH");
        psi.Environment.Remove("UNITY_HOST_MAP");
        foreach (var e in Env) psi.Environment[e.Key] = e.Value;
        _process = Process.Start(psi);
        _process.OutputDataReceived += (s, e) => { if (e.Data == null) _lines.CompleteAdding(); else _lines.Add(e.Data); };
        _process.BeginOutputReadLine();
        return this;
    }

    /// <summary>Types the lines, then waits until the program has run them all.</summary>
    public string Send(params string[] lines)
    {
        if (_process == null) Start();
        string marker = "__sync" + (++_sync);
        foreach (var l in lines) _process.StandardInput.WriteLine(l);
        _process.StandardInput.WriteLine("show " + marker);
        _process.StandardInput.Flush();
        var sb = new StringBuilder();
        while (true)
        {
            if (!_lines.TryTake(out string line, TimeSpan.FromSeconds(60)))
                throw new TimeoutException("no answer from the program; it printed:\n" + sb);
            if (line == "no such object: " + marker) return sb.ToString();
            sb.AppendLine(line);
        }
    }

    /// <summary>Sends the lines again until what the program prints satisfies done (the mouse polls in real time).</summary>
    public string SendUntil(Func<string, bool> done, params string[] lines)
    {
        string output = Send(lines);
        for (int i = 0; i < 50 && !done(output); i++)
        {
            System.Threading.Thread.Sleep(100);
            output = Send(lines);
        }
        return output;
    }

    public void Dispose()
    {
        if (_process != null && !_process.HasExited)
        {
            _process.StandardInput.WriteLine("quit");
            _process.StandardInput.Close();
            if (!_process.WaitForExit(10000)) _process.Kill(true);
        }
        try { Directory.Delete(Dir, true); } catch (IOException) { }
    }
}
