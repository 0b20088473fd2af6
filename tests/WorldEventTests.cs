// What the world does by itself on a new settlement: invasions and the settlers' fight, merchants and
// migrants coming to the hall by road, fire spreading to trees, water flowing into dug space.
using System;
using System.Linq;
using Host;
using Timber_and_Stone;
using UnityEngine;
using Xunit;

public static class Settlement
{
    /// <summary>The ground block under the empty cell over absolute block (x, z).</summary>
    public static Coordinate Floor(int x, int z) { return SmallWorld.Ground(x, z) + Vector3i.down; }

    /// <summary>A hall of (2r+1)^2 ground blocks around absolute block (x, z), made as the hall selector makes it.</summary>
    public static void Hall(int x, int z, int r)
    {
        DesignManager dm = DesignManager.getInstance();
        Transform hall = UnityEngine.Object.Instantiate(dm.hallDesignation, Vector3.zero, Quaternion.identity) as Transform;
        for (int dx = -r; dx <= r; dx++)
            for (int dz = -r; dz <= r; dz++)
            {
                Coordinate f = Floor(x + dx, z + dz);
                hall.GetComponent<HallDesignation>().AddBlock(f.chunk, f.block);
            }
        dm.AddDesignation(hall, eDesignType.HALL);
        Assert.NotNull(dm.hallZone);
    }

    /// <summary>A road on the ground from absolute block (x, z) to (x + length - 1, z), as a road selection closes.</summary>
    public static void Road(int x, int z, int length)
    {
        DesignManager dm = DesignManager.getInstance();
        for (int i = 0; i < length; i++)
        {
            Coordinate f = Floor(x + i, z);
            Assert.True(dm.ValidateRoadBlock(f));
            dm.roadCoords.Add(f);
        }
        dm.ParseAllRoads();
    }

    /// <summary>The spot over a road's ground block where the game puts a visitor (one voxel up).</summary>
    public static Vector3 Over(Coordinate floor) { return floor.world + Vector3.up * ChunkManager.getInstance().voxelSize; }

    /// <summary>Runs frames until done or the frame budget is spent.</summary>
    public static bool Until(this ScriptRunner host, Func<bool> done, int frames)
    {
        for (int i = 0; i < frames && !done(); i++) host.Frames(1);
        return done();
    }
}

public class WorldEventTests
{
    private static Type ProfessionType(string name) { return typeof(APlayableEntity).Assembly.GetType("Timber_and_Stone.Profession.Human." + name, true); }

    [Fact]
    public void AnInvasionSpawnsEnemiesThatAttackASettler()
    {
        ScriptRunner host = Harness.NewGame(1);
        UnitManager um = UnitManager.getInstance();
        Options.getInstance().toggleOptions[0] = false; // no pause when an enemy is spotted
        float edge = WorldManager.getInstance().GetEdgePosition();

        UnityEngine.Random.InitState(3); // the rolls of this invasion: a day raid of spiders
        Assert.Equal(1, um.Invade(false));
        Assert.NotEmpty(um.enemyUnits);
        Assert.All(um.enemyUnits, e => Assert.Equal("Spider", e.tag));
        Assert.All(um.enemyUnits, e => Assert.True(Mathf.Max(Mathf.Abs(e.position.x), Mathf.Abs(e.position.z)) > edge - 0.5f));

        // The walk from the map's edge is left out: the spiders are put down two blocks from a settler.
        APlayableEntity settler = um.playerUnits[0];
        foreach (Transform e in um.enemyUnits)
        {
            e.position = settler.transform.position + new Vector3(0.4f, 0.2f, 0);
            e.GetComponent<Enemy>().SquareUp(true);
        }
        Enemy enemy = um.enemyUnits[0].GetComponent<Enemy>();

        Assert.True(host.Until(() => um.playerUnits.Any(u => u.hitpoints < u.maxHP), 1200));
        Assert.Contains("A " + enemy.unitName + " has been spotted by ", GUI.ScreenText());
    }

    [Fact]
    public void ASettlerFightsBackAndTheEnemyDies()
    {
        ScriptRunner host = Harness.NewGame(1);
        UnitManager um = UnitManager.getInstance();
        Options.getInstance().toggleOptions[0] = false;
        APlayableEntity settler = um.playerUnits[0];
        Enemy wolf = um.AddEnemy("wolf", settler.transform.position + new Vector3(0.4f, 0.5f, 0), false, 0).GetComponent<Enemy>();

        Assert.True(host.Until(() => um.playerUnits.Any(u => u.getWhatImDoing().Contains("Attacking Wolf")), 300));
        Assert.True(host.Until(() => !wolf.isAlive(), 1200));
        Assert.Equal("dead", wolf.action);
        Assert.Contains("Wolf is slain by ", GUI.ScreenText());
    }

    [Fact]
    public void AMerchantsOfferAcceptedChangesTheStock()
    {
        ScriptRunner host = Harness.NewGame(1);
        UnitManager um = UnitManager.getInstance();
        GUIManager gui = GUIManager.getInstance();
        ResourceManager rm = ResourceManager.getInstance();
        Vector3i c = um.playerUnits[0].coordinate.absolute;
        Settlement.Hall(c.x, c.z, 2);
        Settlement.Road(c.x + 3, c.z, 10);
        foreach (Vector3 s in gui.sellables) rm.AddResource((int)s.x, 100); // the settlement has what the merchant asks for
        Assert.True(um.playerUnits[1].setProfession(ProfessionType("Trader")));

        Transform merchant = um.SpawnMerchant(Settlement.Over(Settlement.Floor(c.x + 12, c.z)));
        Assert.True(host.Until(() => gui.tradeWindow, 1500));
        host.Frames(1);
        int taken = gui.tradeTypesTaken.Last(), given = gui.tradeTypesGiven.Last();
        int takenBefore = rm.materials[taken], givenBefore = rm.materials[given];
        Assert.Contains("The merchant is willing to give you " + gui.tradeAmountsTaken.Last(), GUI.ScreenText());
        Assert.Equal(0f, Time.timeScale);

        host.ClickText("Accept");
        Assert.False(gui.tradeWindow);
        Assert.Equal(takenBefore + gui.tradeAmountsTaken.Last(), rm.materials[taken]);
        Assert.Equal(givenBefore - gui.tradeAmountsGiven.Last(), rm.materials[given]);
        Assert.Equal(1f, Time.timeScale);
        Assert.Contains(merchant, um.visitors);
    }

    [Fact]
    public void AMigrantAcceptedJoinsTheSettlement()
    {
        ScriptRunner host = Harness.NewGame(1);
        UnitManager um = UnitManager.getInstance();
        GUIManager gui = GUIManager.getInstance();
        Vector3i c = um.playerUnits[0].coordinate.absolute;
        Settlement.Hall(c.x, c.z, 2);
        Settlement.Road(c.x + 3, c.z, 10);
        ResourceManager.getInstance().AddResource(3, 40); // migrants come only to a settlement with food to spare

        um.Migrate(Settlement.Over(Settlement.Floor(c.x + 12, c.z)));
        APlayableEntity migrant = um.visitors.Single().GetComponent<APlayableEntity>();
        Assert.Equal("MigrantFactionController", migrant.faction.GetType().Name);
        Assert.True(host.Until(() => gui.migrant == migrant, 1500));
        host.Frames(1);
        Assert.Contains("A new migrant wishes to join your settlement!", GUI.ScreenText());
        Assert.Contains("Lv. " + migrant.getProfession().getLevel() + " " + migrant.getProfession().getProfessionName(), GUI.ScreenText());

        host.ClickText("Accept Migrant");
        Assert.Null(gui.migrant);
        Assert.Contains(migrant, um.playerUnits);
        Assert.DoesNotContain(migrant.transform, um.visitors);
        Assert.IsType<ControlPlayer>(migrant.faction);
        Assert.Equal(9, um.playerUnits.Count);
    }

    [Fact]
    public void AFireSpreadsToANeighbouringTreeAndBurnsItDown()
    {
        ScriptRunner host = Harness.NewGame(1);
        ChunkManager cm = ChunkManager.getInstance();
        TreeFlora tree = TerrainObjectManager.getInstance().treeObjects.First(t => t.stage == "full");
        Vector3i t0 = Coordinate.FromChunkBlock(tree.chunkPos, tree.blockPos).absolute;
        Coordinate ground = Settlement.Floor(t0.x + 2, t0.z);

        // A ground fire two blocks from the tree, lit as a fire arrow lights one.
        Transform fire = UnityEngine.Object.Instantiate(cm.fireObj, ground.world + new Vector3(0, 0.1f, 0), Quaternion.identity) as Transform;
        fire.Rotate(new Vector3(-90, 0, 0));
        fire.GetComponent<Fire>().Init(null);
        Assert.True(tree.onFire);

        Assert.True(host.Until(() => cm.GetBlockAtPosition(tree.chunkPos, tree.blockPos) == 65, 3000));
        Assert.Equal("seed", tree.stage);
        Assert.Contains(Enumerable.Range(1, 3), i => tree.transform.Find("burntstump" + i).renderer.enabled);
    }

    [Fact]
    public void WaterFillsADugBlockBesideIt()
    {
        ScriptRunner host = Harness.NewGame(1, t => t.land && t.river);
        ChunkManager cm = ChunkManager.getInstance();
        WaterManager wm = WaterManager.getInstance();
        // A water block with two solid blocks in a row beside it, the second one not touching water.
        Coordinate a = default(Coordinate), b = default(Coordinate);
        bool found = false;
        foreach (Vector4 w in wm.waterBlocks)
        {
            for (int y = 0; y < cm.worldSize.y && !found; y++)
            {
                Coordinate water = Coordinate.FromChunkBlock(new Vector3(w.x, y, w.y), new Vector3(w.z, 0, w.w));
                a = water + new Vector3i(1, 0, 0);
                b = water + new Vector3i(2, 0, 0);
                found = cm.GetBlockAt(water) == 80 && cm.GetBlockAt(a) > 0 && cm.GetBlockAt(a) < 80 && cm.GetBlockAt(b) > 0 && cm.GetBlockAt(b) < 80
                    && !cm.BlockTouchingWater(b.chunk, b.block);
            }
            if (found) break;
        }
        Assert.True(found);
        int count = wm.waterBlocks.Count;

        float hp;
        cm.DamageBlock(b, 9999, out hp); // dug out first: dry
        Assert.Equal(0, cm.GetBlockAt(b));
        cm.DamageBlock(a, 9999, out hp); // dug out next to the water: it floods
        Assert.Equal(80, cm.GetBlockAt(a));

        Assert.True(host.Until(() => cm.GetBlockAt(b) == 80, 60));
        Assert.Equal(count + 2, wm.waterBlocks.Count);
    }
}
