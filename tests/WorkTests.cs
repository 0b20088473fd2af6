// Designations, structures and the settlers' work on a new settlement (seed 1, smallest map): the
// design and structures menus clicked as a user clicks them, over terrain points found with the
// camera, and the work done by the settlers' own task loop.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Host;
using Timber_and_Stone;
using Timber_and_Stone.Tasks;
using UnityEngine;
using Xunit;

public class WorkTests
{
    private const int Dirt = 0, RawStone = 1, WoodLogs = 2, Food = 3, WheatSeeds = 33;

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

    /// <summary>Clicks the middle of a block's top face on the screen.</summary>
    private static void ClickBlock(ScriptRunner host, Coordinate block)
    {
        Vector2 p = GuiPoint(block.world + new Vector3(0, ChunkManager.getInstance().voxelSize / 2, 0));
        host.Click(p.x, p.y, 0);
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

    /// <summary>The nearest grass column to the wagon, at least three blocks off, with air above and nothing standing on it.</summary>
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
}
