// World generation maps (Noise) and the world map of the new-game screens (MapManager).
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class MapTests
{
    /// <summary>The scene's Noise on a 2 x 2 chunk world: maps of 64 x 64 pixels.</summary>
    private static Noise SmallNoise()
    {
        Harness.Start(1).Frames(2);
        WorldManager world = WorldManager.getInstance();
        world.worldSizeX = 2;
        world.worldSizeZ = 2;
        return world.GetComponent<Noise>();
    }

    private static float[] Pixels(Noise n)
    {
        return new[] { n.texture, n.riverSand, n.treeMap, n.dirtMap, n.stoneMap, n.rivers }
            .SelectMany(t => Enumerable.Range(0, 64 * 64).Select(i => t.GetPixel(i % 64, i / 64).grayscale)).ToArray();
    }

    [Fact]
    public void NoiseMapsRepeatForTheSameSeedAndDifferForAnother()
    {
        Noise noise = SmallNoise();
        float[][] maps = new[] { 5, 5, 6 }.Select(seed =>
        {
            Random.InitState(seed);
            noise.NewMap(0.5f, 0.5f, true, true);
            return Pixels(noise);
        }).ToArray();
        Assert.Equal(maps[0], maps[1]);
        Assert.NotEqual(maps[0], maps[2]);
    }

    [Fact]
    public void OnlyACoastMapHasWaterBelowFifteenHundredthsAndThatOnOneSide()
    {
        Noise noise = SmallNoise();
        noise.NewMap(1f, 0.5f, false, true);
        Texture2D h = noise.texture;
        // The four edges: x = 0, x = 63, z = 0, z = 63.
        float[][] edges = new[]
        {
            Enumerable.Range(0, 64).Select(i => h.GetPixel(0, i).grayscale).ToArray(),
            Enumerable.Range(0, 64).Select(i => h.GetPixel(63, i).grayscale).ToArray(),
            Enumerable.Range(0, 64).Select(i => h.GetPixel(i, 0).grayscale).ToArray(),
            Enumerable.Range(0, 64).Select(i => h.GetPixel(i, 63).grayscale).ToArray(),
        };
        int sea = System.Array.FindIndex(edges, e => e.All(v => v < 0.15f));
        Assert.True(sea >= 0, "no edge under water");
        Assert.All(edges[sea ^ 1], v => Assert.True(v >= 0.15f));

        noise.NewMap(1f, 0.5f, false, false);
        Assert.All(Enumerable.Range(0, 64 * 64), i => Assert.True(noise.texture.GetPixel(i % 64, i / 64).grayscale >= 0.15f));
    }

    // The map takes 0.15..0.85 of the 1920 x 1080 screen; GUI points have y downwards, the map's tiles
    // count z upwards from the bottom.
    private static MapData TileAt(float x, float y)
    {
        MapManager map = MapManager.getInstance();
        int tx = (int)((x - 0.15f * 1920) / (0.7f * 1920) * map.mapSize);
        int tz = (int)((1080 - y - 0.15f * 1080) / (0.7f * 1080) * map.mapSize);
        return map.mapData[tx, tz];
    }

    [Fact]
    public void AClickOnTheShownMapPicksTheTileUnderItAndOnlyThen()
    {
        ScriptRunner host = Harness.Start(1);
        host.Frames(2);
        host.ClickText("New Game");
        host.ClickText("Confirm");
        host.ClickText("Small");
        GUIManager gui = GUIManager.getInstance();
        Assert.Null(gui.selectedBlock);

        host.Click(500, 700, 0);
        MapData picked = gui.selectedBlock;
        Assert.NotNull(picked);
        Assert.Same(TileAt(500, 700), picked);

        // The panel of the picked tile turns map control off: another tile is not taken.
        Assert.False(MapManager.getInstance().controlMap);
        host.Click(400, 300, 0);
        Assert.Same(picked, gui.selectedBlock);

        // Cancel gives control back; a click beside the map picks nothing.
        host.ClickText("Cancel");
        Assert.Null(gui.selectedBlock);
        Assert.True(MapManager.getInstance().controlMap);
        host.Click(1700, 500, 0);
        Assert.Null(gui.selectedBlock);
    }
}
