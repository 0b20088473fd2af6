// Saving a settlement (WorldManager.SaveGame from the escape menu) and loading it back (Load Game,
// WorldManager.StartGame): settlers, materials, blocks and time come back; the 12-second guard after a
// load; and the numbers in the files read back whatever the machine's culture.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Host;
using Timber_and_Stone;
using Timber_and_Stone.Blocks;
using UnityEngine;
using Xunit;

public class SaveLoadTests
{
    /// <summary>A fresh scene whose working folder holds a copy of the saves/ folder given.</summary>
    static ScriptRunner StartWithSaves(string saves, int seed = 2)
    {
        return Harness.Start(seed, dir => CopyDir(saves, Path.Combine(dir, "saves")));
    }

    static void CopyDir(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)), true);
        foreach (string d in Directory.GetDirectories(from)) CopyDir(d, Path.Combine(to, Path.GetFileName(d)));
    }

    /// <summary>Past the 12-second guard of a running settlement, the escape menu saves it; returns the saves/ folder.</summary>
    static string SaveFromEscapeMenu(ScriptRunner host)
    {
        host.Frames(370);
        host.Key(KeyCode.Escape);
        Assert.Contains("Game saved.", GUI.ScreenText());
        return Path.GetFullPath("saves");
    }

    /// <summary>A fresh scene on a copy of the saves loads the first save of the Load Game list.</summary>
    static ScriptRunner LoadFromList(string saves)
    {
        ScriptRunner host = StartWithSaves(saves);
        host.Frames(60);
        host.ClickText("Load Game");
        host.ClickText("New Settlement");
        host.Frames(10);
        Assert.True(GUIManager.getInstance().inGame);
        return host;
    }

    [Fact]
    public void ASettlementSavedFromTheEscapeMenuLoadsBackFromTheLoadGameList()
    {
        ScriptRunner host = Harness.NewGame(1);
        ChunkManager cm = ChunkManager.getInstance();
        Coordinate spot = SmallWorld.Ground(20, 20);
        Assert.Equal((int)ETileType.Air, cm.GetBlockAt(spot));
        cm.SetBlock(spot.chunk, spot.block, BlockProperties.BlockStone);
        TimeManager.getInstance().day = 3;
        string saves = SaveFromEscapeMenu(host);
        string[] names = UnitManager.getInstance().playerUnits.Select(u => u.unitName).ToArray();
        int[] materials = (int[])ResourceManager.getInstance().materials.Clone();
        Assert.StartsWith("1\nNew Settlement/3/8/", File.ReadAllText(Path.Combine(saves, "saves.sav")).Replace("\r", ""));

        host = StartWithSaves(saves);
        host.Frames(60);
        host.ClickText("Load Game");
        Assert.Contains("\"Day 3.   8 Units.\"", GUI.ScreenText());
        host.ClickText("New Settlement");
        host.Frames(10);

        Assert.True(GUIManager.getInstance().inGame);
        Assert.Equal(3, TimeManager.getInstance().day);
        Assert.Equal(names.OrderBy(n => n), UnitManager.getInstance().playerUnits.Select(u => u.unitName).OrderBy(n => n));
        Assert.Equal(materials, ResourceManager.getInstance().materials);
        Assert.Equal((int)ETileType.Stone, ChunkManager.getInstance().GetBlockAt(spot));
    }

    [Fact]
    public void TheEscapeMenuWithinTwelveSecondsOfLoadingWritesNothing()
    {
        ScriptRunner host = LoadFromList(SaveFromEscapeMenu(Harness.NewGame(1)));
        Assert.True(Time.timeSinceLevelLoad < 12f);
        string[] files = Directory.GetFiles("saves", "*", SearchOption.AllDirectories);
        DateTime[] stamps = files.Select(File.GetLastWriteTimeUtc).ToArray();

        host.Key(KeyCode.Escape);

        Assert.Equal(0, GUIManager.getInstance().escapeMenu);
        Assert.DoesNotContain("Game saved.", GUI.ScreenText());
        Assert.Equal(files, Directory.GetFiles("saves", "*", SearchOption.AllDirectories));
        Assert.Equal(stamps, files.Select(File.GetLastWriteTimeUtc).ToArray());
    }

    [Fact]
    public void AfterLoadingTheWagonStoresAgainAndACarpentryBenchPutDownIsBuilt()
    {
        ScriptRunner host = LoadFromList(SaveFromEscapeMenu(Harness.NewGame(8)));
        Assert.Equal(100, CraftingManager.getInstance().GetStorageCap(1));
        // The carpenter fetches a hammer from the wagon to build it.
        CraftingTests.Crafter("Carpenter", 20);
        BuildStructure bench = CraftingTests.Place(host, 0);
        Assert.True(host.Until(() => bench.isBuilt, 1500));
    }

    [Fact]
    public void ASaveWrittenUnderACommaCultureLoadsUnderAPointCulture()
    {
        CultureInfo before = CultureInfo.CurrentCulture;
        try
        {
            // de-DE writes 0,5 where the invariant culture writes 0.5 (the culture data is on this machine).
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
            Assert.Equal("0,5", 0.5f.ToString());
            string saves = SaveFromEscapeMenu(Harness.NewGame(1));
            // The options came from the default config.sav, written with a point.
            Assert.Equal(0.5f, Options.getInstance().musicVolume);
            float time = TimeManager.getInstance().time;
            Vector3[] positions = UnitManager.getInstance().playerUnits.Select(u => u.transform.position).ToArray();

            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("en-US");
            LoadFromList(saves);

            Assert.Equal(0.5f, Options.getInstance().musicVolume);
            // The loaded game has run a few frames: a hundredth of an hour of game time, a step or two.
            Assert.InRange(TimeManager.getInstance().time, time, time + 0.01f);
            Vector3[] loaded = UnitManager.getInstance().playerUnits.Select(u => u.transform.position).ToArray();
            Assert.Equal(positions.Length, loaded.Length);
            for (int i = 0; i < positions.Length; i++)
                Assert.True(Vector3.Distance(positions[i], loaded[i]) < 0.5f, positions[i] + " came back as " + loaded[i]);
        }
        finally
        {
            CultureInfo.CurrentCulture = before;
        }
    }

    [Fact]
    public void TheAutosaveOnTheQuarterDayHoursWaitsThreeMinutesAfterTheLevelLoads()
    {
        ScriptRunner host = SmallWorld.Start();
        SmallWorld.Settle();
        WorldManager.getInstance().settlementName = "Auto";
        TimeManager clock = TimeManager.getInstance();

        clock.time = 5.9999f;
        clock.hour = 5;
        host.Frames(2);
        Assert.Equal(6, clock.hour);
        Assert.False(Directory.Exists("saves/Auto"));

        host.Frames(5400);
        Assert.True(Time.timeSinceLevelLoad > 180f);
        clock.time = 11.9999f;
        clock.hour = 11;
        host.Frames(2);
        Assert.Equal(12, clock.hour);
        Assert.True(File.Exists("saves/Auto/ti.sav"));
        Assert.StartsWith("1\nAuto/", File.ReadAllText("saves/saves.sav").Replace("\r", ""));
    }
}
