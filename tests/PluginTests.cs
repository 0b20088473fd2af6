/*
 * Tests the plugin event system: EventManager calls the [EventHandler] methods of each registered
 * IEventListener in priority order, and changes those handlers make to an event object are seen by
 * the code that raised it. Tests with a standalone EventManager need no scene, except the one
 * whose handler throws, because the failure is reported in the GUIManager log. The remaining tests
 * start a fresh scene, optionally with a plugin.dll in its saves folder, and check that game
 * actions such as setting a block, a death, an invasion and loading chunks reach the plugin or the
 * scene's own handlers. Each plugin reaction is read back from GUIManager.textLines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using Timber_and_Stone;
using Timber_and_Stone.API.Event;
using Timber_and_Stone.Blocks;
using Timber_and_Stone.Event;
using UnityEngine;
using Xunit;
using EventHandler = Timber_and_Stone.API.Event.EventHandler;

public class PluginTests
{
    /// <summary>Records each call; the handlers of one listener at different priorities.</summary>
    public class Recorder : IEventListener
    {
        /// <summary>
        /// The bare [EventHandler] is logged as "Normal"; the expected order puts it between Lowest
        /// and High.
        /// </summary>
        public List<string> calls = new List<string>();
        [EventHandler(Priority.Monitor)] public void M(EventInvasion e) { calls.Add("Monitor"); }
        [EventHandler(Priority.Lowest)] public void L(EventInvasion e) { calls.Add("Lowest"); }
        [EventHandler(Priority.High)] public void H(EventInvasion e) { calls.Add("High"); }
        [EventHandler] public void N(EventInvasion e) { calls.Add("Normal"); }
    }

    public class Thrower : IEventListener
    {
        /// <summary>
        /// Registered ahead of a Recorder; the Recorder's four handlers must still all run after
        /// this one throws.
        /// </summary>
        [EventHandler(Priority.Low)] public void Throw(EventInvasion e) { throw new InvalidOperationException("handler failed"); }
    }

    public class Denier : IEventListener
    {
        /// <summary>
        /// Deny set here must stop the caller's action, as the invasion test shows.
        /// </summary>
        [EventHandler] public void Deny(EventInvasion e) { e.result = Result.Deny; }
    }

    public class Replacer : IEventListener
    {
        /// <summary>
        /// Swaps the block being set, so the caller stores sand whatever was asked for.
        /// </summary>
        [EventHandler] public void Replace(EventBlockSet e) { e.newBlock = BlockProperties.BlockSand; }
    }

    /// <summary>
    /// Read from the test output folder on each access.
    /// </summary>
    private static byte[] ExamplePlugin { get { return File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "plugin.dll")); } }

    /// <summary>A fresh scene, with saves/plugin.dll when given; its first frames run (WorldManager.Start makes the
    /// plugin manager in the first, which starts in the second).</summary>
    private static GUIManager FreshScene(byte[] plugin)
    {
        // The callback writes the plugin into the new scene's saves folder before the scene
        // starts.
        Harness.Start(1, dir => { if (plugin != null) File.WriteAllBytes(Path.Combine(dir, "saves", "plugin.dll"), plugin); }).Frames(2);
        return GUIManager.getInstance();
    }

    private static void StartNewWorld()
    {
        // An empty name is used here to start a fresh world; a named call, as in the save test
        // below, loads that save instead.
        WorldManager.getInstance().StartGame(string.Empty);
        EngineLoop.RunFrame();
    }

    [Fact]
    public void HandlersRunInPriorityOrderLowestFirst()
    {
        // A standalone EventManager, not the scene's, so no scene has to run.
        var events = new EventManager();
        var r = new Recorder();
        events.Register(r);
        events.Invoke(new EventInvasion(1, 5, 1));
        Assert.Equal(new[] { "Lowest", "Normal", "High", "Monitor" }, r.calls);
    }

    [Fact]
    public void HandlerChangesComeBackToTheCaller()
    {
        var events = new EventManager();
        events.Register(new Denier());
        events.Register(new Replacer());
        var invasion = new EventInvasion(1, 5, 1);
        // A change from air to stone at block 1,2,3; the Replacer must turn the new block into
        // sand.
        var set = new EventBlockSet(Coordinate.FromBlock(new Vector3i(1, 2, 3)), BlockProperties.BlockAir, BlockProperties.BlockStone);
        events.Invoke(invasion);
        events.Invoke(set);
        Assert.Equal(Result.Deny, invasion.result);
        Assert.Same(BlockProperties.BlockSand, set.newBlock);
    }

    // The executor reports a handler's exception through the scene's GUIManager: this one needs the host scene.
    [Fact]
    public void HandlerExceptionIsReportedInTheLogAndTheRestRun()
    {
        GUIManager gui = FreshScene(null);
        var events = new EventManager();
        var r = new Recorder();
        events.Register(new Thrower());
        events.Register(r);
        events.Invoke(new EventInvasion(1, 5, 1));
        // The log line is "[err] Event: " followed by the exception's message.
        Assert.Contains("[err] Event: handler failed", gui.textLines);
        Assert.Equal(new[] { "Lowest", "Normal", "High", "Monitor" }, r.calls);
    }

    [Fact]
    public void HostLoadsTheExamplePluginAndItsHandlersReceiveTheGamesEvents()
    {
        GUIManager gui = FreshScene(ExamplePlugin);
        // Exactly these two plugin lines, in this order; any other "[plugin]" line at this point
        // fails the test.
        Assert.Equal(new[] { "[plugin] loaded", "[plugin] enabled" }, gui.textLines.Where(l => l.StartsWith("[plugin]")));
        StartNewWorld();
        // The plugin reports this chunk and block as 3,20,4 and ends its line with the stone's
        // name; the old block's name is left open.
        ChunkManager.getInstance().SetBlock(new Vector3i(0, 20, 0), new Vector3i(3, 0, 4), BlockProperties.BlockStone);
        Assert.Contains(gui.textLines, l => l.StartsWith("[plugin] block set at 3,20,4: ") && l.EndsWith(" -> " + BlockProperties.BlockStone.getName()));

        // Fills the new world with settlers, so playerUnits has a first entry to kill.
        WorldManager.getInstance().NewWorldStuff(Vector3.zero);
        APlayableEntity settler = UnitManager.getInstance().playerUnits[0];
        settler.TakeDamage(settler.transform, 1e6f);
        Assert.Contains("[plugin] " + settler.unitName + " died", gui.textLines);
        UnitManager.getInstance().Invade(false);
        Assert.Contains(gui.textLines, l => l.StartsWith("[plugin] invasion: "));
    }

    [Fact]
    public void LoadingASaveSendsEachChunkToThePlugin()
    {
        FreshScene(null);
        // The first scene's working folder; the next FreshScene runs in another, so its saves are
        // copied across below.
        string saved = Directory.GetCurrentDirectory();
        WorldManager.getInstance().settlementName = "plugintest";
        StartNewWorld();
        for (int i = 0; i < 400; i++) EngineLoop.RunFrame(); // the game saves only 12 s after the level loads
        WorldManager.getInstance().SaveGame();

        GUIManager gui = FreshScene(ExamplePlugin);
        // Copies every file under saves, keeping relative paths and overwriting any file already
        // there.
        foreach (string f in Directory.GetFiles(Path.Combine(saved, "saves"), "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine("saves", Path.GetRelativePath(Path.Combine(saved, "saves"), f));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(f, target, true);
        }
        WorldManager.getInstance().StartGame("plugintest");
        Assert.Contains("[plugin] chunk loaded 7,47,7", gui.textLines);
    }

    [Fact]
    public void ReplacedBlockIsSetAndDenyStopsTheInvasion()
    {
        FreshScene(null);
        StartNewWorld();
        // Registered on the scene's own EventManager, so the game's SetBlock and Invade calls
        // reach these handlers.
        EventManager.getInstance().Register(new Replacer());
        EventManager.getInstance().Register(new Denier());
        var at = new Vector3i(0, 20, 0);
        ChunkManager.getInstance().SetBlock(at, new Vector3i(3, 0, 4), BlockProperties.BlockStone);
        Assert.Equal(BlockProperties.BlockSand.getID(), ChunkManager.getInstance().GetBlockAt(0, 20, 0, 3, 0, 4));
        int enemies = UnitManager.getInstance().enemyUnits.Count;
        // A denied invasion returns -1 and adds no enemies.
        Assert.Equal(-1, UnitManager.getInstance().Invade(false));
        Assert.Equal(enemies, UnitManager.getInstance().enemyUnits.Count);
    }

    [Fact]
    public void AFileThatIsNoAssemblyGivesCouldNotLoadModAndTheGameGoesOn()
    {
        GUIManager gui = FreshScene(System.Text.Encoding.ASCII.GetBytes("not an assembly"));
        // The exact message quotes the path relative to the working folder, and the main menu is
        // still drawn a frame later.
        Assert.Contains("Could not load mod: './saves/plugin.dll'", gui.textLines);
        EngineLoop.RunFrame();
        Assert.Contains("New Game", GUI.ScreenText());
    }
}
