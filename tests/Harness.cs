// The tests' start: a fresh host scene in a new temporary working folder, driven as the host drives it.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using Timber_and_Stone.Event;
using UnityEngine;

public static class Harness
{
    /// <summary>Builds a fresh scene with a fixed seed; prepare, when given, fills the working folder first.</summary>
    public static ScriptRunner Start(int seed = 1, Action<string> prepare = null)
    {
        // The game's EventManager is a static singleton: listeners of an earlier scene go with it.
        typeof(EventManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        string dir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, "saves"));
        if (prepare != null) prepare(dir);
        Scene.PrepareFolder(dir, Scene.DefaultDataDir);
        UnityEngine.Random.InitState(seed);
        Scene.Build(Scene.DefaultDataDir);
        return new ScriptRunner(TextWriter.Null);
    }

    /// <summary>Clicks the middle of the last element drawn with that text in the last frame.</summary>
    public static void ClickText(this ScriptRunner host, string text, int button = 0)
    {
        GUI.Drawn d = GUI.lastFrame.LastOrDefault(e => e.text == text);
        if (d == null) throw new InvalidOperationException("not on the screen: " + text + "\n" + GUI.ScreenText());
        host.Click(d.rect.x + d.rect.width / 2, d.rect.y + d.rect.height / 2, button);
    }
}
