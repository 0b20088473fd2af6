// Designations, structures and the settlers' work on a new settlement (seed 1, smallest map): the
// design and structures menus clicked as a user clicks them, over terrain points found with the
// camera, and the work done by the settlers' own task loop.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Host;
using Timber_and_Stone;
using Timber_and_Stone.Blocks;
using Timber_and_Stone.Tasks;
using Timber_and_Stone.Utility;
using UnityEngine;
using Xunit;

public class WorkTests
{
    private const int Dirt = 0, RawStone = 1, WoodLogs = 2, Food = 3, Sand = 4, WheatSeeds = 33;

    // ---- helpers: terrain under the camera, settlers by profession ----

    /// <summary>The GUI point (origin top left) where the camera shows a world position.</summary>
    private static Vector2 GuiPoint(Vector3 world)
    {
        Vector3 s = Camera.main.WorldToScreenPoint(world);
        return new Vector2(s.x, Screen.height - s.y);
    }

    /// <summary>The top solid block of column (x, z), found as the game finds ground: a Pick straight down.</summary>
    private static Coordinate GroundBlock(int x, int z)
    {
        ChunkManager cm = ChunkManager.getInstance();
        Vector3 column = Coordinate.FromBlock(new Vector3i(x, 0, z)).world;
        Vector3[] pick = cm.Pick(new Vector3(column.x, WorldManager.getInstance().topHeight, column.z), Vector3.down);
        return Coordinate.FromChunkBlock(pick[0], pick[1]);
    }

    /// <summary>Clicks a block's top face on the far half from the camera: the game's pick, backing off along
    /// the ray from there, lands in the cell right above the block (the face's normal is up).</summary>
    private static void ClickBlock(ScriptRunner host, Coordinate block)
    {
        float v = ChunkManager.getInstance().voxelSize;
        Vector3 away = block.world - Camera.main.transform.position;
        away.y = 0;
        Vector2 p = GuiPoint(block.world + new Vector3(0, v / 2, 0) + away.normalized * (0.3f * v));
        host.Click(Mathf.Round(p.x), Mathf.Round(p.y), 0);
    }

    /// <summary>A designation over the blocks from a to b: the first click fixes the corner, the second closes the area.</summary>
    private static void DesignateArea(ScriptRunner host, Coordinate a, Coordinate b)
    {
        ClickBlock(host, a);
        ClickBlock(host, b);
    }

    private static Coordinate WagonBlock()
    {
        return Coordinate.FromWorld(CraftingManager.getInstance().storageStructures.First(s => s.tag == "Wagon").transform.position);
    }

    /// <summary>The ground block at an offset from the wagon (on this seed's map, grass with air above).</summary>
    private static Coordinate GrassNearWagon(int dx, int dz)
    {
        Coordinate w = WagonBlock();
        return GroundBlock(w.absolute.x + dx, w.absolute.z + dz);
    }

    private static APlayableEntity Settler(string profession)
    {
        return UnitManager.getInstance().playerUnits.First(u => u.getProfession().getProfessionName() == profession);
    }

    /// <summary>The profession switch the unit window's Professions tab makes.</summary>
    private static void SetProfession(APlayableEntity unit, string className)
    {
        unit.setProfession(typeof(AProfession).Assembly.GetType("Timber_and_Stone.Profession.Human." + className, true));
    }

    private static object Field(object o, string name)
    {
        return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);
    }

    private static IDictionary MinePool()
    {
        return (IDictionary)Field(Field(DesignManager.getInstance(), "minePool"), "blocks");
    }

    private static IDictionary BuildPool()
    {
        return (IDictionary)Field(Field(DesignManager.getInstance(), "buildPool"), "blocks");
    }

    private static IDictionary ChopQueue()
    {
        return (IDictionary)Field(Field(TerrainObjectManager.getInstance(), "chopQue"), "trees");
    }

    // ---- the jobs ----

    [Fact]
    public void AMinedBlockBecomesAirAndItsDirtReachesTheStock()
    {
        ScriptRunner host = Harness.NewGame(1);
        ResourceManager rm = ResourceManager.getInstance();
        ChunkManager cm = ChunkManager.getInstance();
        Coordinate block = GrassNearWagon(4, -4);
        Assert.InRange(cm.GetBlockAt(block), 1, 7); // grass
        int dirt = rm.materials[Dirt];

        host.ClickText("Design");
        host.ClickText("Dig / Mine");
        DesignateArea(host, block, block);
        Assert.Equal(new[] { block }, MinePool().Keys.Cast<Coordinate>());
        host.ClickText("Design");

        // The miner mines it, then, with no work left, carries the dirt to the wagon.
        SmallWorld.RunUntil(() => rm.materials[Dirt] > dirt, 60);
        Assert.Equal((int)ETileType.Air, cm.GetBlockAt(block));
        Assert.Empty(MinePool());
        Assert.Equal(dirt + 1, rm.materials[Dirt]);
    }

    [Fact]
    public void MinedSandShowsAsSandAndASandBuildFromTheChooserIsBuilt()
    {
        ScriptRunner host = Harness.NewGame(1);
        ResourceManager rm = ResourceManager.getInstance();
        ChunkManager cm = ChunkManager.getInstance();
        SetProfession(Settler("Forager"), "Builder");
        Coordinate block = GrassNearWagon(4, -4);
        cm.SetBlock(block.chunk, block.block, BlockProperties.BlockSand);

        host.ClickText("Design");
        host.ClickText("Dig / Mine");
        DesignateArea(host, block, block);
        host.ClickText("Design");
        SmallWorld.RunUntil(() => rm.materials[Sand] > 0, 60);
        host.Click(212, 13, 0);          // the Resources window's maximise button
        host.Click(198, 81, 0);          // its Raw Materials section
        Assert.Contains(GUI.lastFrame, e => e.text == "Sand");
        host.Click(212, 13, 0);          // closed again: the chooser's row is the last "Sand" drawn

        // The chooser's Sand row, over a grass block.
        Coordinate ground = GrassNearWagon(4, -2);
        host.ClickText("Design");
        host.ClickText("Build");
        host.ClickText("Sand");
        DesignateArea(host, ground, ground);
        Assert.Equal(new[] { ground + Vector3i.up }, BuildPool().Keys.Cast<Coordinate>());
        host.ClickText("Design");
        SmallWorld.RunUntil(() => cm.GetBlockAt(ground + Vector3i.up) == BlockProperties.BlockSand.getID(), 60);
    }

    [Fact]
    public void AChoppedTreeGivesWoodToTheStock()
    {
        ScriptRunner host = Harness.NewGame(1);
        ResourceManager rm = ResourceManager.getInstance();
        Vector3 wagon = CraftingManager.getInstance().storageStructures.First().transform.position;
        TreeFlora tree = TerrainObjectManager.getInstance().treeObjects.OrderBy(t => Vector3.Distance(t.transform.position, wagon)).First();
        Coordinate treeBase = Coordinate.FromChunkBlock(tree.chunkPos, tree.blockPos);
        int wood = rm.materials[WoodLogs];

        host.ClickText("Design");
        host.ClickText("Chop");
        DesignateArea(host, treeBase, treeBase);
        Assert.Equal(new object[] { tree }, ChopQueue().Keys.Cast<object>());
        host.ClickText("Design");
        host.Click(326, 18, 0); // double speed

        SmallWorld.RunUntil(() => rm.materials[WoodLogs] > wood, 60);
        Assert.True(tree.health < 50, "felled: " + tree.health);
        Assert.Empty(ChopQueue());
    }

    [Fact]
    public void AGatheredBushRegrowsItsBerriesTwoHoursAfterEachGathering()
    {
        ScriptRunner host = Harness.NewGame(1);
        Shrub bush = TerrainObjectManager.getInstance().shrubObjects.First();
        bush.Gather();
        bush.berryCounter = 7199.9f; // a tenth of a second short of two hours empty
        host.Frames(6);
        Assert.Equal(8, bush.berryCount);
        bush.Gather();
        host.Frames(6);
        Assert.Equal(0, bush.berryCount);
    }

    [Fact]
    public void APlacedStorageIsBuiltByItsCrafterAndCountsTowardTheStorageCap()
    {
        ScriptRunner host = Harness.NewGame(1);
        CraftingManager crafting = CraftingManager.getInstance();
        ResourceManager rm = ResourceManager.getInstance();
        SetProfession(Settler("Miner"), "Builder");
        int stone = rm.materials[RawStone], cap = crafting.GetStorageCap(3);

        host.ClickText("Structures");
        host.ClickText("Storage");
        host.ClickText("Mining Pile");
        ClickBlock(host, GrassNearWagon(0, -5));
        BuildStructure pile = UnityEngine.Object.FindObjectsOfType<BuildStructure>().Single(b => b.structureName == "Mining Pile");
        Assert.False(pile.choosing);

        // The stone is taken from the stock at the next resource check; the builder then builds it.
        SmallWorld.RunUntil(() => pile.isBuilt, 60);
        Assert.Equal(stone - 2, rm.materials[RawStone]);
        Assert.Contains(pile, crafting.storageStructures);
        Assert.Equal(cap + 80, crafting.GetStorageCap(3));
    }

    [Fact]
    public void AFarmZoneIsSownTendedAndHarvested()
    {
        ScriptRunner host = Harness.NewGame(1);
        ResourceManager rm = ResourceManager.getInstance();
        APlayableEntity farmer = Settler("Forager");
        SetProfession(farmer, "Farmer");
        int seeds = rm.materials[WheatSeeds];
        Coordinate block = GrassNearWagon(4, -4);

        host.ClickText("Design");
        host.ClickText("Farm");
        host.ClickText("Wheat Seeds");
        DesignateArea(host, block, block);
        host.ClickText("Design");
        FarmDesignation farm = DesignManager.getInstance().farmZones.Single().GetComponent<FarmDesignation>();
        Assert.Equal(new[] { (Vector3)block.block }, farm.blocks);
        Assert.Equal(1, farm.crop);
        farm.growthRate = 80; // a farm tick every half second
        Time.timeScale = 4;

        // Sown (state 0 and up), grown to ripe (-18), then harvested back to unplanted (-99) or resown.
        bool sown = false, ripe = false;
        SmallWorld.RunUntil(() =>
        {
            int state = farm.farmState[0];
            sown |= state >= 0;
            ripe |= state == -18;
            return ripe && state != -18;
        }, 60);
        Assert.True(sown);
        // Sowing took a seed; the harvest gave at least two back.
        Assert.True(rm.materials[WheatSeeds] + farmer.inventory.Quantity(WheatSeeds) > seeds);
    }

    [Fact]
    public void AHungrySettlerFetchesFoodAndEats()
    {
        ScriptRunner host = Harness.NewGame(1);
        ResourceManager rm = ResourceManager.getInstance();
        APlayableEntity unit = Settler("Miner");
        int food = rm.materials[Food];
        unit.hunger = 0.2f;

        bool eating = false;
        SmallWorld.RunUntil(() => { eating |= unit.getWhatImDoing().Contains("Eating"); return unit.hunger < 0.07f; }, 60);
        Assert.True(eating);
        Assert.True(rm.materials[Food] < food);
    }

    [Fact]
    public void ATiredSettlerSleepsAndGetsItsStrengthBack()
    {
        ScriptRunner host = Harness.NewGame(1);
        APlayableEntity unit = Settler("Miner");
        unit.fatigue = 0.17f; // under the "fatigued" mark (0.175) that a new settler sleeps at

        SmallWorld.RunUntil(() => unit.getWhatImDoing().Contains("Sleeping"), 20);
        float tired = unit.fatigue;
        host.Frames(300);
        Assert.Contains("Sleeping", unit.getWhatImDoing());
        Assert.True(unit.fatigue > tired, unit.fatigue + " <= " + tired);
    }

    [Fact]
    public void ARoadToTheMapEdgeIsAnEdgeRoadAndOneInsideIsNot()
    {
        SmallWorld.Start();
        SmallWorld.Settle();
        DesignManager dm = DesignManager.getInstance();
        ControlPlayer cp = WorldManager.getInstance().controllerObj.GetComponent<ControlPlayer>();

        // As ControlPlayer closes a road selection: the area's offsets, then the blocks from its start.
        Action<Coordinate, int> road = (start, length) =>
        {
            Transform box = UnityEngine.Object.Instantiate(cp.GenericDesignationSelector, Vector3.zero, Quaternion.identity) as Transform;
            dm.lastSize = Vector3.zero;
            dm.SelectingRoadArea(new Vector3(length, 1, 1), (Vector3)start.chunk + Vector3.up, (Vector3)start.block + Vector3.down, box);
            dm.CloseRoadSelection((Vector3)start.chunk, (Vector3)start.block, box);
        };
        Coordinate inside = SmallWorld.Ground(20, 20) + Vector3i.down;
        road(inside, 5);
        Assert.Equal(5, dm.roadCoords.Count);
        Assert.Empty(dm.edgeRoads);
        Assert.False(dm.edgeRoadWest);

        Coordinate edge = SmallWorld.Ground(0, 40) + Vector3i.down;
        road(edge, 4);
        Assert.Equal(new[] { edge }, dm.edgeRoads);
        Assert.True(dm.edgeRoadWest);
        Assert.False(dm.edgeRoadEast || dm.edgeRoadNorth || dm.edgeRoadSouth);
    }

    // ---- the rules the jobs rest on ----

    [Fact]
    public void ABuilderTakesAPlacedStructureBeforeANearerBlockDesignation()
    {
        ScriptRunner host = Harness.NewGame(1);
        APlayableEntity builder = Settler("Miner");
        SetProfession(builder, "Builder");
        Coordinate at = builder.coordinate;

        // A block to build right beside the builder, and a Mining Pile some way off.
        host.ClickText("Design");
        host.ClickText("Build");
        host.ClickText("Raw Stone");
        // (a neighbour that no window, such as the wagon's, covers on the screen)
        Coordinate beside = new[] { 1, -1 }.SelectMany(d => new[] { GroundBlock(at.absolute.x + d, at.absolute.z), GroundBlock(at.absolute.x, at.absolute.z + d) })
            .First(c => !GUI.lastFrame.Any(e => e.kind == "Box" && e.rect.Contains(GuiPoint(c.world))));
        DesignateArea(host, beside, beside);
        Assert.Single(BuildPool());
        host.ClickText("Design");
        host.ClickText("Structures");
        host.ClickText("Storage");
        host.ClickText("Mining Pile");
        ClickBlock(host, GrassNearWagon(0, -5));
        BuildStructure pile = UnityEngine.Object.FindObjectsOfType<BuildStructure>().Single(b => b.structureName == "Mining Pile");
        Assert.True(Vector3.Distance(pile.transform.position, builder.transform.position) > Vector3.Distance(beside.world, builder.transform.position));

        // The structure pool's offset of -50 ranks the pile first; the block comes after it.
        string first = null;
        SmallWorld.RunUntil(() => (first = builder.getWhatImDoing()).Contains("Building"), 30);
        Assert.Contains("Building Mining Pile", first);
        SmallWorld.RunUntil(() => builder.getWhatImDoing().Contains("Building Raw Stone"), 60);
        Assert.True(pile.isBuilt);
    }

    [Fact]
    public void FetchingFillsTheInventoryUpToItsWeightLimitAndAnOverweightSettlerEmptiesIt()
    {
        SmallWorld.Start();
        SmallWorld.Settle();
        ResourceManager rm = ResourceManager.getInstance();
        rm.AddResource(RawStone, 30);
        int stock = rm.materials[RawStone];
        APlayableEntity unit = UnitManager.getInstance().playerUnits[0];
        unit.inventoryMaxWeight = unit.GetInventoryWeight() + 5.5f;

        // Raw stone weighs 1: five fit under the limit, a sixth would not.
        ATask fetch = SmallWorld.Task("TaskGetItems", unit, ItemList.Fill(RawStone));
        unit.interruptTask(fetch);
        SmallWorld.RunUntil(() => !unit.taskStackContains(fetch));
        Assert.Equal(5, unit.inventory.Quantity(RawStone));
        Assert.Equal(stock - 5, rm.materials[RawStone]);

        // At or under the limit the check keeps the load; over it, the load goes back to storage.
        ATask check = SmallWorld.Task("TaskCheckFreeInvSpace", unit);
        unit.interruptTask(check);
        SmallWorld.RunUntil(() => !unit.taskStackContains(check));
        Assert.True(check.completedSuccessfully);
        Assert.Equal(5, unit.inventory.Quantity(RawStone));

        unit.inventoryMaxWeight -= 1;
        check = SmallWorld.Task("TaskCheckFreeInvSpace", unit);
        unit.interruptTask(check);
        SmallWorld.RunUntil(() => !unit.taskStackContains(check));
        Assert.True(check.completedSuccessfully);
        Assert.Equal(0, unit.inventory.Quantity(RawStone));
        Assert.Equal(stock, rm.materials[RawStone]);
    }

    [Fact]
    public void ASecondDesignationMadeRightAfterTheFirstCoversOnlyItsOwnArea()
    {
        ScriptRunner host = Harness.NewGame(1);
        DesignManager dm = DesignManager.getInstance();
        host.ClickText("Design");
        host.ClickText("Livestock");
        DesignateArea(host, GrassNearWagon(-4, 3), GrassNearWagon(-4, 4));
        // The release of the click that closed the first zone starts no second one: this one is just its own 2 blocks.
        DesignateArea(host, GrassNearWagon(-4, 6), GrassNearWagon(-4, 7));
        Assert.Equal(2, dm.livestockZones.Count);
        Assert.Equal(2, dm.livestockZones[1].GetComponent<LivestockDesignation>().blocks.Count);
    }

    [Fact]
    public void AFarmZoneOverAnotherIsRefusedAndAHallOrLivestockZoneIsMade()
    {
        ScriptRunner host = Harness.NewGame(1);
        DesignManager dm = DesignManager.getInstance();
        Coordinate a = GrassNearWagon(4, -4), b = GrassNearWagon(5, -3), c = GrassNearWagon(6, -2);

        host.ClickText("Design");
        host.ClickText("Farm");
        host.ClickText("Wheat Seeds");
        DesignateArea(host, a, b);
        Assert.Single(dm.farmZones);
        int blocks = dm.farmZones[0].GetComponent<FarmDesignation>().blocks.Count;
        // A second farm overlapping the first: CheckDuplicateZone finds the shared blocks.
        DesignateArea(host, b, c);
        Assert.Single(dm.farmZones);
        Assert.Contains(GUI.lastFrame, e => e.text != null && e.text.Contains("Farming designations cannot overlap."));
        Assert.Equal(blocks, dm.farmZones[0].GetComponent<FarmDesignation>().blocks.Count);

        // Hall and livestock zones beside it are made, their blocks flagged.
        host.ClickText("Farm");
        host.ClickText("Farm");
        host.ClickText("Hall");
        Coordinate h = GrassNearWagon(-4, -4);
        Settlement.Road(h.absolute.x, h.absolute.z, 1);
        DesignateArea(host, h, h);
        Assert.NotNull(dm.hallZone);
        Assert.True(ChunkManager.getInstance().chunkArray[h.chunk.x, h.chunk.y, h.chunk.z].blocks[h.block.x, h.block.y, h.block.z].isHall);
        // A new hall removes the old one: its road block stays a road and is no longer hall.
        Coordinate h2 = GrassNearWagon(-5, -4);
        DesignateArea(host, h2, h2);
        Assert.True(ChunkManager.getInstance().chunkArray[h2.chunk.x, h2.chunk.y, h2.chunk.z].blocks[h2.block.x, h2.block.y, h2.block.z].isHall);
        Assert.True(ChunkManager.getInstance().CheckForRoadBlock((Vector3)h.chunk, (Vector3)h.block, Vector3.zero));
        Assert.False(ChunkManager.getInstance().chunkArray[h.chunk.x, h.chunk.y, h.chunk.z].blocks[h.block.x, h.block.y, h.block.z].isHall);
        host.ClickText("Hall");
        host.ClickText("Livestock");
        Coordinate l = GrassNearWagon(-4, 3);
        DesignateArea(host, l, l);
        Assert.Single(dm.livestockZones);
        Assert.True(ChunkManager.getInstance().chunkArray[l.chunk.x, l.chunk.y, l.chunk.z].blocks[l.block.x, l.block.y, l.block.z].isLivestock);
    }

    /// <summary>The grass block at the offset from the wagon, or the nearest one with no settler within three
    /// blocks (a settler there would take the camera's click).</summary>
    private static Coordinate ClearGrass(int dx, int dz)
    {
        Coordinate at = GrassNearWagon(dx, dz);
        return Enumerable.Range(0, 25).Select(i => GrassNearWagon(dx + i % 5 - 2, dz + i / 5 - 2)).OrderBy(g => Vector3.Distance(g.world, at.world))
            .First(g => ChunkManager.getInstance().GetBlockAt(g) is >= 1 and <= 7
                && UnitManager.getInstance().playerUnits.All(u => Mathf.Max(Mathf.Abs(u.coordinate.absolute.x - g.absolute.x), Mathf.Abs(u.coordinate.absolute.z - g.absolute.z)) > 3));
    }

    [Fact]
    public void AClickOnAFarmALivestockZoneARoadAGuardPointOrAPatrolPointOpensItsWindow()
    {
        ScriptRunner host = Harness.NewGame(1);
        DesignManager dm = DesignManager.getInstance();
        host.Key(KeyCode.Space); // paused: the settlers stay where they are
        Coordinate r = ClearGrass(-8, -4), f = ClearGrass(8, -4), l = ClearGrass(-6, 4);
        // A road object comes only from a legacy save's designations (farm count first): one block.
        Vector3 corner = r.world - Vector3.one * 0.1f;
        Func<Vector3i, string> xyz = v => v.x + "," + v.y + "," + v.z;
        System.IO.Directory.CreateDirectory("saves/legacy");
        System.IO.File.WriteAllLines("saves/legacy/de.sav", new[] { "0", "0", "", "0", "", "1",
            corner.x + "/" + corner.y + "/" + corner.z + "/1/1/1/1/" + xyz(r.block) + "/" + xyz(r.chunk) + "/", "0" });
        dm.LoadGame("legacy");

        host.ClickText("Design");
        ClickBlock(host, r);
        Assert.Contains("Road Designation", GUI.ScreenText());
        host.ClickText("Remove This Road");
        Assert.Null(UnityEngine.Object.FindObjectOfType<RoadDesignation>());

        host.ClickText("Farm");
        host.ClickText("Wheat Seeds");
        DesignateArea(host, f, f);
        host.ClickText("Farm"); // back to the crops: no longer designing
        ClickBlock(host, f);
        host.ClickText("Do Not Reseed");
        Assert.False(dm.farmZones.Single().GetComponent<FarmDesignation>().replant);
        host.ClickText("Remove Wheat Farm");
        host.ClickText("Confirm");
        Assert.Empty(dm.farmZones);

        host.ClickText("Farm");
        host.ClickText("Livestock");
        DesignateArea(host, l, l);
        host.ClickText("Livestock");
        ClickBlock(host, l);
        host.ClickText("Remove This Designation");
        Assert.Empty(dm.livestockZones);

        host.ClickText("Military");
        host.ClickText("Guard Positions");
        ClickBlock(host, f);
        host.ClickText("Guard Positions");
        ClickBlock(host, f);
        Assert.Contains(GUI.lastFrame, e => e.text == "Guard Position");

        // A route of two points; > goes to the second, Edit Route adds a third, < goes back to the first.
        host.ClickText("Patrol Routes");
        ClickBlock(host, l);
        ClickBlock(host, r);
        host.ClickText("Done");
        ClickBlock(host, l);
        host.ClickText(">");
        Assert.Contains("Patrol Route  (Point 2 of 2)", GUI.ScreenText());
        host.ClickText("Edit Route");
        ClickBlock(host, ClearGrass(-10, 0));
        host.ClickText("Done");
        Assert.Equal(3, dm.patrolRoutes.Single().patrolPoints.Count);
        ClickBlock(host, r);
        host.ClickText("<");
        Assert.Contains("Patrol Route  (Point 1 of 3)", GUI.ScreenText());
        host.ClickText("Remove Route");
        Assert.Empty(dm.patrolRoutes);
    }
}
