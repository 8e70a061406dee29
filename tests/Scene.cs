// Test helper: starts the host's own scene on a fresh engine, with the settings file and the
// PlayerPrefs folder the test chooses, and runs frames.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Scene
{
    static readonly string Prefs = Path.Combine(Path.GetTempPath(), "viewer-tests-" + Environment.ProcessId);
    static string originalSettings;

    static Scene()
    {
        // The test host keeps two pool threads blocked (its message loop and the running test); on a
        // two-core machine that leaves none for the ping and HTTP tasks until the pool adds threads,
        // about half a second later, which is the whole time a connect coroutine waits for a ping.
        System.Threading.ThreadPool.GetMinThreads(out int workers, out int ports);
        System.Threading.ThreadPool.SetMinThreads(Math.Max(workers, 8), ports);
    }

    /// <summary>
    /// A fresh scene: the settings file holds the shipped values changed by settings ("Name=value"),
    /// PlayerPrefs start empty unless keepPrefs, then Awake/Start and a few frames run.
    /// </summary>
    public static void Start(bool keepPrefs = false, params string[] settings)
    {
        Engine.Reset();
        if (!keepPrefs && Directory.Exists(Prefs))
        {
            Directory.Delete(Prefs, true);
        }
        Application.SetPersistentDataPath(Prefs);
        WriteSettings(settings);
        SceneBuilder.Build();
        Engine.Activate();
        Frames(30);
    }

    /// <summary>Starts the scene again, keeping the settings file and PlayerPrefs as they are now.</summary>
    public static void Restart()
    {
        Engine.Reset();
        Application.SetPersistentDataPath(Prefs);
        SceneBuilder.Build();
        Engine.Activate();
        Frames(30);
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// Runs frames at 60 a second of real time (so game time keeps up with peers and pings the program
    /// times in frames or game time) until done() or the time is up; returns done().
    /// </summary>
    public static bool Until(Func<bool> done, double seconds = 10)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!done() && DateTime.Now < end)
        {
            DateTime next = DateTime.Now.AddMilliseconds(1000.0 / 60);
            Engine.Frame();
            TimeSpan wait = next - DateTime.Now;
            if (wait > TimeSpan.Zero)
            {
                System.Threading.Thread.Sleep(wait);
            }
        }
        return done();
    }

    /// <summary>The user quits: the live connections are closed through the SDK.</summary>
    public static void Quit()
    {
        Application.Quit();
        Engine.Frame();
    }

    /// <summary>The user types text into the field and leaves it.</summary>
    public static void Type(TMPro.TMP_InputField field, string text)
    {
        field.text = text;
        field.onEndEdit.Invoke(text);
    }

    public static string SettingsPath => Path.Combine(Application.streamingAssetsPath, SysConfig.FileName);

    static void WriteSettings(string[] settings)
    {
        // The shipped file, not the output copy that earlier tests rewrote.
        originalSettings ??= File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "SysConfig.shipped.txt"));
        List<string> lines = new List<string>(originalSettings.Replace("\r", "").Split('\n'));
        foreach (string s in settings)
        {
            string name = s.Substring(0, s.IndexOf('=') + 1);
            int i = lines.FindIndex(l => l.StartsWith(name));
            if (i >= 0)
            {
                lines[i] = s;
            }
            else
            {
                lines.Add(s);
            }
        }
        File.WriteAllText(SettingsPath, string.Join("\n", lines));
    }
}
