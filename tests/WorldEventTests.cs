// What the world does by itself on a new settlement: invasions and the settlers' fight, merchants and
// migrants coming to the hall by road, fire spreading to trees, water flowing into dug space.
using System;
using System.Linq;
using Host;
using Timber_and_Stone;
using Timber_and_Stone.Event;
using UnityEngine;
using Xunit;

public static class Settlement
{
    /// <summary>The ground block under the empty cell over absolute block (x, z).</summary>
    public static Coordinate Floor(int x, int z) { return SmallWorld.Ground(x, z) + Vector3i.down; }

    /// <summary>A 3 x 3 livestock zone six blocks east of absolute block c, added as the design menu adds it.</summary>
    public static Transform LivestockZone(Vector3i c)
    {
        DesignManager dm = DesignManager.getInstance();
        Transform zone = UnityEngine.Object.Instantiate(dm.livestockDesignation, Vector3.zero, Quaternion.identity) as Transform;
        for (int dx = 0; dx < 3; dx++)
            for (int dz = 0; dz < 3; dz++)
            {
                Coordinate f = Floor(c.x + 6 + dx, c.z + dz);
                zone.GetComponent<LivestockDesignation>().AddBlock(f.chunk, f.block);
            }
        dm.AddDesignation(zone, eDesignType.LIVESTOCK);
        return zone;
    }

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

        // Damage lands in the frame the attack animation passes 60%, not before.
        Assert.True(host.Until(() => um.playerUnits.Any(u => u.hitpoints < u.maxHP), 1200));
        var biters = um.enemyUnits.Select(e => e.GetComponent<Enemy>()).Where(e => e.attackHit && e.action == "waiting").ToList();
        Assert.NotEmpty(biters);
        Assert.All(biters, biter => Assert.InRange(biter.animation[biter.attackAnim].normalizedTime, 0.6f, 1f));
        Assert.Contains("A " + enemy.unitName + " has been spotted by ", GUI.ScreenText());
    }

    [Fact]
    public void ASettlerFightsBackAndTheDeadEnemyIsGathered()
    {
        ScriptRunner host = Harness.NewGame(1);
        UnitManager um = UnitManager.getInstance();
        Options.getInstance().toggleOptions[0] = false;
        APlayableEntity settler = um.playerUnits[0];
        // Two blocks east, where seed 1's ground is a block higher: the cell diagonal to it one layer
        // below is as near as a settler comes, 0.3 away, a float's hair beyond bare hands' reach.
        Enemy wolf = um.AddEnemy("wolf", settler.transform.position + new Vector3(0.4f, 0.5f, 0), false, 0).GetComponent<Enemy>();

        Assert.True(host.Until(() => um.playerUnits.Any(u => u.getWhatImDoing().Contains("Attacking Wolf")), 300));
        Assert.True(host.Until(() => !wolf.isAlive(), 1200));
        Assert.Equal("dead", wolf.action);
        Assert.Contains("Wolf is slain by ", GUI.ScreenText());
        // The attack ends on the dead wolf.
        Assert.True(host.Until(() => !um.playerUnits.Any(u => u.getWhatImDoing().Contains("Attacking Wolf")), 300));

        // The corpse's window: Gather Resources; a forager skins it (hair, fat, hide) and it is gone.
        host.Frames(30);
        Vector3 p = Camera.main.WorldToScreenPoint(wolf.transform.position + new Vector3(0, 0.05f, 0));
        host.Click(p.x, Screen.height - p.y, 0);
        host.ClickText("Gather Resources");
        Assert.Contains(wolf.transform, um.gatherableEnemies);
        Assert.True(host.Until(() => wolf == null, 3000));
        Assert.Contains(um.playerUnits, u => u.inventory.Quantity(8) > 0);
    }

    [Fact]
    public void AMerchantsOfferAcceptedChangesTheStockAndOneDeclinedDoesNot()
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

        // The next offer, 15 seconds on: Decline leaves the stock as it is.
        int offers = gui.tradeTypesTaken.Count;
        Assert.True(host.Until(() => gui.tradeWindow && gui.tradeTypesTaken.Count > offers, 900));
        int[] stock = (int[])rm.materials.Clone();
        host.Frames(1);
        host.ClickText("Decline");
        Assert.False(gui.tradeWindow);
        Assert.Equal(stock, rm.materials);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void AMigrantAcceptedJoinsTheSettlementAndADeniedOneLeavesByRoad()
    {
        ScriptRunner host = Harness.NewGame(1);
        UnitManager um = UnitManager.getInstance();
        GUIManager gui = GUIManager.getInstance();
        Vector3i c = um.playerUnits[0].coordinate.absolute;
        Settlement.Hall(c.x, c.z, 2);
        Settlement.Road(c.x + 3, c.z, 10);
        Vector3 start = Settlement.Over(Settlement.Floor(c.x + 12, c.z));
        um.Migrate(start); // 43 food for 8 settlers: (8 + 1) x 8.4 is wanted
        Assert.Empty(um.visitors);
        ResourceManager.getInstance().AddResource(3, 40);

        um.Migrate(start);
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
        Assert.Contains(migrant.unitName + " is accepted into ", GUI.ScreenText());

        // A second one is denied: it stays a visitor and sets off to leave the map by road.
        ResourceManager.getInstance().AddResource(3, 10);
        um.Migrate(start);
        APlayableEntity second = um.visitors.Single().GetComponent<APlayableEntity>();
        Assert.True(host.Until(() => gui.migrant == second, 1500));
        host.Frames(1);
        host.ClickText("Deny Migrant");
        Assert.Null(gui.migrant);
        Assert.DoesNotContain(second, um.playerUnits);
        Assert.Equal("Leaving map", second.getWhatImDoing().Split(new[] { " > " }, StringSplitOptions.RemoveEmptyEntries)[0]);
        Assert.Contains(second.unitName + " was denied migration to ", GUI.ScreenText());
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

    // ---- the rules the jobs rest on ----

    public class DeathRecorder : Timber_and_Stone.API.Event.IEventListener
    {
        public int deaths;
        [Timber_and_Stone.API.Event.EventHandler] public void Died(Timber_and_Stone.API.Event.EventDeathPlayableEntity e) { deaths++; }
    }

    [Fact]
    public void EachHourFeedsTheSettlersAndMidnightStartsTheNextDayInMoonlight()
    {
        ScriptRunner host = Harness.NewGame(1);
        TimeManager tm = TimeManager.getInstance();
        ResourceManager rm = ResourceManager.getInstance();
        Assert.True(tm.sunLight.light.enabled);
        Assert.False(tm.moonLight.light.enabled);

        // The last moments of 23:00 on day 1.
        tm.time = 23.99f;
        tm.hour = 23;
        int food = rm.materials[3];
        Assert.True(host.Until(() => tm.day == 2, 120));
        Assert.Equal(0, tm.hour);
        Assert.Equal("Midnight", tm.timeOfDay);
        Assert.Equal(food - 2, rm.materials[3]); // round(8 x 8 x 0.025) for the hour
        host.Frames(1);
        Assert.Contains("Day 2,   Midnight", GUI.ScreenText());
        Assert.True(tm.moonLight.light.enabled);
        Assert.False(tm.sunLight.light.enabled);
    }

    [Fact]
    public void AScheduledMigrationOrInvasionComesOnItsHourAndTheNextIsSetWithinTheDay()
    {
        ScriptRunner host = Harness.NewGame(1);
        TimeManager tm = TimeManager.getInstance();
        UnitManager um = UnitManager.getInstance();
        // A migration due on the coming hour comes then, though high food production brings schedules forward.
        for (int i = 0; i < 10; i++)
        {
            int hour = tm.hour;
            tm.nextAttackDay = tm.day + 1;
            tm.nextMigrantDay = tm.day;
            tm.nextMigrantHour = hour + 1;
            tm.time = hour + 0.999f;
            ResourceManager.getInstance().foodProduction = 20;
            Assert.True(host.Until(() => tm.hour == hour + 1, 60));
            Assert.True(tm.nextMigrantDay > tm.day || tm.nextMigrantHour > tm.hour, "migration due at " + tm.hour + " is now at " + tm.nextMigrantHour);
        }

        tm.nextAttackDay = tm.day;
        tm.nextAttackHour = tm.hour + 1;
        tm.time = tm.hour + 0.999f;
        Assert.True(host.Until(() => um.enemyUnits.Count > 0, 60));

        // Hours run 0 to 23: a next attack past the day's end wraps into the next day.
        EventManager.getInstance().Register(new PluginTests.Denier());
        for (int i = 0; i < 40; i++)
        {
            tm.hour = 22;
            tm.nextAttackDay = tm.day;
            tm.PrepareInvasion();
            Assert.InRange(tm.nextAttackHour, 0, 23);
            Assert.Equal(tm.nextAttackHour < 22 ? tm.day + 1 : tm.day, tm.nextAttackDay);
        }
    }

    [Fact]
    public void AWoundedSettlerAloneFleesFromEnemies()
    {
        ScriptRunner host = Harness.NewGame(1);
        UnitManager um = UnitManager.getInstance();
        Options.getInstance().toggleOptions[0] = false;
        // Far from the others, so that no ally's courage counts.
        APlayableEntity settler = um.playerUnits[0];
        Vector3i c = settler.coordinate.absolute;
        settler.transform.position = SmallWorld.Ground(c.x - 40, c.z).world;
        settler.SquareUp(true);
        settler.interruptTask();
        settler.hitpoints = 20; // courage 5 + 20 / 8
        for (int i = 0; i < 2; i++)
            um.AddEnemy("skeleton", settler.transform.position + new Vector3(0.4f, 0.5f, 0.2f * i), false, 0);

        Assert.True(host.Until(() => settler.getWhatImDoing().Contains("Running for my life!"), 300));
        Assert.True(settler.morale < 0);
    }

    [Fact]
    public void WhenTheLastSettlerDiesEachDeathIsSentAndTheGameIsOver()
    {
        ScriptRunner host = Harness.NewGame(1);
        UnitManager um = UnitManager.getInstance();
        DeathRecorder deaths = new DeathRecorder();
        EventManager.getInstance().Register(deaths);
        Transform wolf = um.AddEnemy("wolf", um.playerUnits[0].transform.position + new Vector3(0, 0.5f, 0), false, 0);

        foreach (APlayableEntity u in um.playerUnits.Skip(1)) u.TakeDamage(wolf, 1000);
        host.Frames(2);
        Assert.False(GUIManager.getInstance().gameOver);
        um.playerUnits[1].TakeDamage(wolf, 10); // a blow on a settler already dead is no second death
        host.Frames(2);
        Assert.Equal(7, deaths.deaths);
        um.playerUnits[0].TakeDamage(wolf, 1000);
        host.Frames(2);

        Assert.Equal(8, deaths.deaths);
        Assert.True(GUIManager.getInstance().gameOver);
        Assert.Contains("All of your settlers have perished.", GUI.ScreenText());
    }

    [Fact]
    public void FireHurtsASettlerStandingInIt()
    {
        ScriptRunner host = Harness.NewGame(1);
        ChunkManager cm = ChunkManager.getInstance();
        APlayableEntity settler = UnitManager.getInstance().playerUnits[0];
        Vector3i c = settler.coordinate.absolute;
        // A grass block near the settler, who is made to stand on it.
        Coordinate grass = Enumerable.Range(-8, 17).SelectMany(dx => Enumerable.Range(-8, 17).Select(dz => Settlement.Floor(c.x + dx, c.z + dz)))
            .First(f => new[] { 1, 2, 3, 5, 7 }.Contains(cm.GetBlockAt(f)));
        settler.transform.position = (grass + Vector3i.up).world;
        settler.SquareUp(true);
        settler.interruptTask(SmallWorld.Task("TaskWait", 5f));
        Transform fire = UnityEngine.Object.Instantiate(cm.fireObj, grass.world + new Vector3(0, 0.1f, 0), Quaternion.identity) as Transform;
        fire.Rotate(new Vector3(-90, 0, 0));
        fire.GetComponent<Fire>().Init(null);
        host.Frames(30); // a second
        Assert.InRange(settler.hitpoints, settler.maxHP - 3, settler.maxHP - 1); // 2 a second
    }

    [Fact]
    public void WithoutARoadAtTheMapsEdgeNoMerchantOrMigrantComes()
    {
        Harness.NewGame(1);
        UnitManager um = UnitManager.getInstance();
        ResourceManager.getInstance().AddResource(3, 40);
        Assert.Empty(DesignManager.getInstance().edgeRoads);
        Assert.Null(um.SpawnMerchant(Vector3.zero));
        um.Migrate(Vector3.zero);
        Assert.Empty(um.visitors);
    }

    [Fact]
    public void AWildSheepMarkedForHerdingInItsWindowIsLedIntoTheLivestockZone()
    {
        ScriptRunner host = Harness.NewGame(1);
        UnitManager um = UnitManager.getInstance();
        DesignManager dm = DesignManager.getInstance();
        Vector3i c = um.playerUnits[0].coordinate.absolute;
        Transform zone = Settlement.LivestockZone(c);
        Assert.Single(dm.livestockZones);
        Assert.True(um.playerUnits[2].setProfession(ProfessionType("Herder")));
        ResourceManager.getInstance().AddResource(125, 1); // a crook in store: the herder's tool
        WildFauna sheep = um.AddAnimal("sheep", SmallWorld.Ground(c.x - 4, c.z).world).GetComponent<WildFauna>();
        host.Frames(2);

        // Clicking the sheep opens its window; Herd marks it.
        Vector3 p = Camera.main.WorldToScreenPoint(sheep.transform.position + new Vector3(0, 0.1f, 0));
        host.Click(p.x, Screen.height - p.y, 0);
        Assert.Contains("Sheep - Wild", GUI.ScreenText());
        host.ClickText("Herd");
        Assert.True(sheep.taggedDomesticated);

        Assert.True(host.Until(() => sheep.domesticated, 3000));
        Coordinate at = Coordinate.FromWorld(sheep.transform.position);
        Assert.True(zone.GetComponent<LivestockDesignation>().Contains(at.chunk - Vector3i.up, at.block));
    }

    [Fact]
    public void AGuardPointPlacedFromTheMilitaryMenuIsManned()
    {
        ScriptRunner host = Harness.NewGame(1);
        UnitManager um = UnitManager.getInstance();
        DesignManager dm = DesignManager.getInstance();
        foreach (APlayableEntity u in um.playerUnits) u.preferences["preference.guard"] = true; // "Stand at guard positions."
        Vector3i c = um.playerUnits[0].coordinate.absolute;

        host.ClickText("Design");
        host.ClickText("Military");
        host.ClickText("Guard Positions");
        Vector3 p = Camera.main.WorldToScreenPoint(SmallWorld.Ground(c.x + 8, c.z + 2).world - new Vector3(0, 0.1f, 0));
        Input.SetMousePosition(p.x, p.y);
        host.Frames(3);
        host.Click(p.x, Screen.height - p.y, 0);
        GuardPoint guard = dm.guardPositions.Single();

        Assert.True(host.Until(() => um.playerUnits.Any(u => u.getWhatImDoing().Contains("Guarding point")
            && guard.radiusCoords.Any(r => r + Vector3i.up == u.coordinate)), 2400));
    }
}
