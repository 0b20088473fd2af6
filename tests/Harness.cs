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
        // So are the pathfinder's queue and worker threads: requests of an earlier scene are dropped.
        object queue = typeof(EventManager).Assembly.GetType("Timber_and_Stone.Pathfinder")
            .GetField("pathfinderQueue", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        var pending = (System.Collections.ICollection)queue.GetType().GetField("queue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(queue);
        lock (pending) pending.GetType().GetMethod("Clear").Invoke(pending, null);
        string dir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, "saves"));
        if (prepare != null) prepare(dir);
        Scene.PrepareFolder(dir, Scene.DefaultDataDir);
        UnityEngine.Random.InitState(seed);
        Scene.Build(Scene.DefaultDataDir);
        return new ScriptRunner(TextWriter.Null);
    }

    /// <summary>
    /// Drives the main menu to a running settlement on the smallest map: New Game, the default name,
    /// Small, the land tile nearest the map's middle (Grassland or Forest when there is one), Confirm,
    /// Settle Here, the first good wagon spot, Start Game. Returns with inGame true and 8 settlers.
    /// A tile test, when given, picks the nearest tile that passes it instead.
    /// </summary>
    public static ScriptRunner NewGame(int seed = 1, Func<MapData, bool> tile = null)
    {
        ScriptRunner host = Start(seed);
        host.Frames(60);
        host.ClickText("New Game");
        host.ClickText("Confirm");
        host.ClickText("Small");
        host.Frames(1);
        host.ClickLandTile(tile);
        host.ClickText("Confirm");
        host.Frames(1);
        host.ClickText("Settle Here");
        host.PlaceWagon();
        host.ClickText("Start Game");
        host.Frames(1);
        if (!AManager<GUIManager>.getInstance().inGame) throw new InvalidOperationException("not in game\n" + GUI.ScreenText());
        return host;
    }

    /// <summary>The GUI point of a world map tile's middle (the map reads the mouse with its origin bottom left).</summary>
    public static Vector2 TilePoint(int x, int z)
    {
        MapManager map = AManager<MapManager>.getInstance();
        float w = map.mapRect.width * Screen.width / map.mapSize, h = map.mapRect.height * Screen.height / map.mapSize;
        return new Vector2(map.mapRect.x * Screen.width + (x + 0.5f) * w, Screen.height - (map.mapRect.y * Screen.height + (z + 0.5f) * h));
    }

    /// <summary>On the world map (New5), clicks the tile nearest the middle that passes the test (default: land, Grassland or Forest first).</summary>
    public static MapData ClickLandTile(this ScriptRunner host, Func<MapData, bool> test = null)
    {
        MapManager map = AManager<MapManager>.getInstance();
        int n = map.mapSize;
        var tiles = Enumerable.Range(0, n * n).Select(i => new { x = i % n, z = i / n, t = map.mapData[i % n, i / n] })
            .OrderBy(a => (a.x - n / 2) * (a.x - n / 2) + (a.z - n / 2) * (a.z - n / 2)).ToList();
        var pick = test != null ? tiles.First(a => test(a.t))
            : tiles.FirstOrDefault(a => a.t.biome == "Grassland" || a.t.biome == "Forest") ?? tiles.First(a => a.t.land);
        Vector2 p = TilePoint(pick.x, pick.z);
        host.Click(p.x, p.y, 0);
        return pick.t;
    }

    /// <summary>On New7, moves the mouse over the terrain below the panel and clicks the first spot where the wagon's position is good.</summary>
    public static void PlaceWagon(this ScriptRunner host)
    {
        GUIManager gui = AManager<GUIManager>.getInstance();
        StartSelector selector = gui.mapSelectorObj.GetComponent<StartSelector>();
        for (int y = 260; y < Screen.height; y += 40)
            for (int x = 100; x < Screen.width; x += 60)
            {
                Input.SetMousePosition(x, Screen.height - y);
                host.Frames(2);
                if (!selector.goodPosition) continue;
                host.Click(x, y, 0);
                if (gui.startMenu == "New8") return;
            }
        throw new InvalidOperationException("no good spot for the wagon\n" + GUI.ScreenText());
    }

    /// <summary>Clicks the middle of the last element drawn with that text in the last frame.</summary>
    public static void ClickText(this ScriptRunner host, string text, int button = 0)
    {
        GUI.Drawn d = GUI.lastFrame.LastOrDefault(e => e.text == text);
        if (d == null) throw new InvalidOperationException("not on the screen: " + text + "\n" + GUI.ScreenText());
        host.Click(d.rect.x + d.rect.width / 2, d.rect.y + d.rect.height / 2, button);
    }
}
