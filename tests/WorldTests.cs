// The world's own parts on a small generated world: Coordinate against ChunkManager's maths, the
// pathfinder's worker queue and open list, the short forms of the block calls, and TaskGetItems
// taking from the wagon of a new settlement.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using Host;
using Timber_and_Stone;
using Timber_and_Stone.Blocks;
using Timber_and_Stone.Collections;
using Timber_and_Stone.Tasks;
using Timber_and_Stone.Utility;
using UnityEngine;
using Xunit;

public static class SmallWorld
{
    /// <summary>A new 2 x 2 chunk world (64 x 64 blocks, 48 layers) made by the game's StartGame; a map size
    /// other than Small, Medium and Large keeps the world size that is set.</summary>
    public static ScriptRunner Start(int seed = 1)
    {
        ScriptRunner host = Harness.Start(seed);
        host.Frames(2);
        WorldManager world = WorldManager.getInstance();
        world.mapSize = "Test";
        world.worldSizeX = 2;
        world.worldSizeZ = 2;
        world.StartGame(string.Empty);
        EngineLoop.RunFrame();
        return host;
    }

    /// <summary>The empty cell on the ground over absolute block (x, z), found as the game finds ground:
    /// a Pick straight down from the top of the world.</summary>
    public static Coordinate Ground(int x, int z)
    {
        ChunkManager cm = ChunkManager.getInstance();
        Vector3 p = new Vector3((x + 0.5f) * cm.voxelSize - cm.worldSize.x * cm.chunkSize.x * cm.voxelSize / 2, WorldManager.getInstance().topHeight,
                                (z + 0.5f) * cm.voxelSize - cm.worldSize.z * cm.chunkSize.z * cm.voxelSize / 2);
        Vector3[] pick = cm.Pick(p, Vector3.down);
        return Coordinate.FromChunkBlock(pick[0], pick[1] + pick[2]);
    }

    /// <summary>The settlement as the New7 and New8 screens make it: the start selector's wagon placed on the
    /// ground at the world's centre and built as the storage, then NewWorldStuff at the wagon.</summary>
    public static BuildStructure Settle()
    {
        GUIManager gui = GUIManager.getInstance();
        ChunkManager cm = ChunkManager.getInstance();
        Transform selector = UnityEngine.Object.Instantiate(gui.mapSelector, Vector3.zero, Quaternion.identity) as Transform;
        EngineLoop.RunFrame(); // the selector's Start makes the wagon
        StartSelector ss = selector.GetComponent<StartSelector>();
        Vector3[] pick = cm.Pick(new Vector3(0, WorldManager.getInstance().topHeight, 0), Vector3.down);
        Vector3 block = pick[1] + pick[2];
        ss.wagon.position = cm.GetWorldPosition(pick[0], block) + new Vector3(0, -ss.voxelSize / 2, 0);
        BuildStructure wagon = ss.wagon.GetComponent<BuildStructure>();
        wagon.SetStartPositions(pick[0], block);
        EngineLoop.RunFrame(); // the wagon, still being chosen, checks its place and stand cells
        Assert.True(wagon.canBuild);
        wagon.choosing = false;
        wagon.RenderTextured();
        wagon.isBuilt = true;
        wagon.AddBlocks(-98);
        CraftingManager.getInstance().builtStructures.Add(wagon);
        CraftingManager.getInstance().storageStructures.Add(wagon);
        WorldManager.getInstance().NewWorldStuff(ss.wagon.position);
        gui.inStartMenu = false;
        gui.inGame = true;
        Time.timeScale = 1;
        UnityEngine.Object.Destroy(selector.gameObject);
        EngineLoop.RunFrame();
        return wagon;
    }

    /// <summary>One of the game's internal tasks (Timber_and_Stone.Tasks), made as its callers make it.</summary>
    public static ATask Task(string name, params object[] args)
    {
        Type type = typeof(ATask).Assembly.GetType("Timber_and_Stone.Tasks." + name, true);
        return (ATask)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
    }

    /// <summary>Runs frames until done says so; fails after the given seconds of wall-clock time.</summary>
    public static void RunUntil(Func<bool> done, double seconds = 20)
    {
        Stopwatch sw = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(sw.Elapsed.TotalSeconds < seconds, "timed out");
            EngineLoop.RunFrame();
        }
    }
}

public class WorldTests
{
    // ---- Coordinate against ChunkManager's maths ----

    [Fact]
    public void CoordinateNormalisesAsChunkManagerDoesAndEqualPlacesAreOneKey()
    {
        SmallWorld.Start();
        ChunkManager cm = ChunkManager.getInstance();
        var cases = new[]
        {
            (chunk: new Vector3i(0, 20, 0), block: new Vector3i(33, 0, -1)),
            (chunk: new Vector3i(1, 20, 1), block: new Vector3i(-33, 2, 64)),
            (chunk: new Vector3i(1, 5, 0), block: new Vector3i(-1, -3, 31)),
            (chunk: new Vector3i(0, 0, 1), block: new Vector3i(0, 47, -32)),
        };
        var keys = new Dictionary<Coordinate, int>();
        foreach (var c in cases)
        {
            int cx, cy, cz, bx, by, bz;
            cm.normalizeCoordinates(c.chunk, c.block, out cx, out cy, out cz, out bx, out by, out bz);
            Coordinate coord = Coordinate.FromChunkBlock(c.chunk, c.block);
            Assert.Equal(new Vector3i(cx, cy, cz), coord.chunk);
            Assert.Equal(new Vector3i(bx, by, bz), coord.block);
            Assert.Equal(coord, Coordinate.FromBlock(coord.absolute));
            Assert.Equal(coord, Coordinate.FromChunkBlock((Vector3)c.chunk, (Vector3)c.block));
            keys[coord] = keys.Count;
        }
        // The same place written from another chunk is the same key.
        Coordinate same = Coordinate.FromChunkBlock(new Vector3i(1, 19, 0), new Vector3i(1, 1, -1));
        Assert.Equal(0, keys[same]);
        Assert.Equal(new Vector3i(33, 20, -1), same.absolute);
    }

    [Fact]
    public void CoordinateWorldPositionsAreChunkManagersGetWorldPositionAndPick()
    {
        SmallWorld.Start();
        ChunkManager cm = ChunkManager.getInstance();
        foreach (var (chunk, block) in new[] { (new Vector3i(0, 20, 0), new Vector3i(0, 0, 0)), (new Vector3i(1, 33, 0), new Vector3i(5, 0, 31)), (new Vector3i(1, 0, 1), new Vector3i(31, 0, 17)) })
        {
            Coordinate c = Coordinate.FromChunkBlock(chunk, block);
            Vector3 expected = cm.GetWorldPosition(chunk, block);
            Assert.True(Vector3.Distance(expected, c.world) < 1e-4f, expected + " != " + c.world);
            Assert.Equal(c, Coordinate.FromWorld(expected));
        }
        // Pick straight down hits the ground block under a point; FromWorld of a point in that block is it.
        foreach (Vector2 p in new[] { new Vector2(-6.23f, -0.05f), new Vector2(0.07f, 5.55f), new Vector2(3.31f, -4.9f) })
        {
            Vector3[] pick = cm.Pick(new Vector3(p.x, WorldManager.getInstance().topHeight, p.y), Vector3.down);
            float y = cm.GetWorldPosition(pick[0], pick[1]).y;
            Assert.Equal(Coordinate.FromChunkBlock(pick[0], pick[1]), Coordinate.FromWorld(new Vector3(p.x, y, p.y)));
        }
    }

    // ---- the pathfinder's queue and open list ----

    [Fact]
    public void PathToABlockGoesAroundAWallThroughThePathfindersQueue()
    {
        SmallWorld.Start();
        ChunkManager cm = ChunkManager.getInstance();
        // A wall three blocks high across the straight line; settlers climb one block at most.
        for (int z = 24; z <= 40; z++)
        {
            Coordinate g = SmallWorld.Ground(32, z);
            for (int h = 0; h < 3; h++)
                cm.SetBlock(g.chunk + Vector3i.up * h, g.block, BlockProperties.BlockStone);
        }
        Coordinate start = SmallWorld.Ground(20, 32), target = SmallWorld.Ground(44, 32);

        var task = (ATaskPathfinder)SmallWorld.Task("TaskGetPathToBlock", start, target);
        IEnumerator<ATask> steps = task.task().GetEnumerator();
        SmallWorld.RunUntil(() => { Thread.Sleep(1); return !steps.MoveNext(); });

        PathFinderPath path = task.getPath();
        Assert.True(task.completedSuccessfully);
        Assert.Equal(target, path.target);
        // The steps are stored from the goal back to the start; each is one block across.
        Vector3i at = start.absolute;
        var visited = new List<Vector3i>();
        for (int i = path.path.Count - 1; i >= 0; i--)
        {
            Vector3i step = (Vector3i)path.path[i];
            Assert.True(Math.Abs(step.x) <= 1 && Math.Abs(step.z) <= 1 && (step.x != 0 || step.z != 0), "step " + path.path[i]);
            at += step;
            visited.Add(at);
        }
        Assert.Equal(target.absolute, at);
        Assert.DoesNotContain(visited, v => v.x == 32 && v.z >= 24 && v.z <= 40);
    }

    [Fact]
    public void OpenListDequeuesInOrderAcrossItsArrays()
    {
        var list = new SortedUnrolledLinkedList<int>(4);
        var reference = new List<int>();
        var random = new System.Random(7);
        var taken = new List<int>();
        for (int i = 0; i < 300; i++)
        {
            int v = random.Next(50);
            list.Add(v);
            reference.Add(v);
            if (i % 3 == 2)
            {
                int smallest;
                Assert.True(list.Dequeue(out smallest));
                reference.Sort();
                Assert.Equal(reference[0], smallest);
                reference.RemoveAt(0);
            }
        }
        int item;
        while (list.Dequeue(out item)) taken.Add(item);
        reference.Sort();
        Assert.Equal(reference, taken);
        list.Add(1);
        list.Clear();
        Assert.False(list.Dequeue(out item));
    }

    // ---- the short forms of the block calls ----

    [Fact]
    public void AddBlockAndGetBlockAtPositionInShortFormsReadBackTheBlockSet()
    {
        SmallWorld.Start();
        ChunkManager cm = ChunkManager.getInstance();
        Coordinate g = SmallWorld.Ground(31, 10);   // the last column of chunk x 0
        Assert.Equal(new Vector3i(31, 0, 10), g.block);
        // Block x 32 and y 1 are one chunk on and one layer up: the cell over the ground next door.
        cm.AddBlock(g.chunk, g.block + new Vector3i(1, 1, 0), (int)ETileType.Stone);
        Coordinate set = g + new Vector3i(1, 1, 0);
        Assert.Equal(1, set.chunk.x);
        Assert.Equal((int)ETileType.Stone, cm.GetBlockAtPosition(set.chunk, set.block));
        Assert.Equal((int)ETileType.Stone, cm.GetBlockAtPosition(g.chunk, g.block, new Vector3(1, 1, 0)));
        Assert.Equal((int)ETileType.Stone, cm.GetBlockAt(set));
        Assert.Equal((int)ETileType.Air, cm.GetBlockAtPosition(g.chunk, g.block, new Vector3(1, 2, 0)));
    }

    // ---- TaskGetItems ----

    private const int Feathers = 7, Fur = 8;

    [Fact]
    public void ASettlerFetchesAnItemFromTheWagonIntoItsInventory()
    {
        SmallWorld.Start();
        BuildStructure wagon = SmallWorld.Settle();
        ResourceManager rm = ResourceManager.getInstance();
        rm.AddResource(Feathers, 2);
        int stock = rm.materials[Feathers];
        APlayableEntity unit = UnitManager.getInstance().playerUnits[0];

        ATask task = SmallWorld.Task("TaskGetItems", unit, ItemList.All(Feathers));
        unit.interruptTask(task);
        SmallWorld.RunUntil(() => !unit.taskStackContains(task));

        Assert.True(task.completedSuccessfully);
        Assert.Equal(1, unit.inventory.Quantity(Feathers));
        Assert.Equal(stock - 1, rm.materials[Feathers]);
        Assert.Contains(unit.coordinate, wagon.GetAllWorkingPositions(unit));
    }

    [Fact]
    public void FetchingAMissingItemFailsAndGivesTheReservedStockBack()
    {
        SmallWorld.Start();
        SmallWorld.Settle();
        ResourceManager rm = ResourceManager.getInstance();
        rm.AddResource(Feathers, 1);
        rm.materials[Fur] = 0;
        int stock = rm.materials[Feathers];
        APlayableEntity unit = UnitManager.getInstance().playerUnits[0];

        // Feathers are reserved first, then Fur is missing.
        ATask task = SmallWorld.Task("TaskGetItems", unit, ItemList.All(Feathers, Fur));
        unit.interruptTask(task);
        SmallWorld.RunUntil(() => !unit.taskStackContains(task));

        Assert.False(task.completedSuccessfully);
        Assert.Equal(stock, rm.materials[Feathers]);
        Assert.Equal(0, unit.inventory.Quantity(Feathers));
    }
}
