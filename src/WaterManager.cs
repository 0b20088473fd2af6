/*
 * Owns the grid of water chunk objects and spreads water through the world. InitWater builds one
 * WaterChunk per chunk column. AddWaterBlock remaps coordinates that run past a chunk edge,
 * records the cell in waterBlocks and hands it to that chunk. With physics on, WaterPhysics starts
 * an AddNewWater coroutine for each empty neighbour, which later calls AddWaterBlock again, so a
 * flood spreads until no neighbour is empty. FishWorkPool, registered at Start, scans the same
 * chunks for fishing tasks.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Timber_and_Stone;

public class WaterManager : AManager<WaterManager>
{
    public Transform waterChunkObj; //unity water chunk
    public Transform[,] waterChunks;//holds the chunks
    /// <summary>
    /// Each entry is (chunk x, chunk z, block x, block z), so the layer is not kept. The fish
    /// searches only test whether the list is empty.
    /// </summary>
    public List<Vector4> waterBlocks; //holds all water blocks
    public int chunkSizeX;
    public int chunkSizeZ;
    public int worldSizeX;
    public int worldSizeZ;
    public float voxelSize;


    public Transform waterFillUpObj;
    public Transform waterFillSideObj;
    public Transform waterFillDiagObj;

    private FishWorkPool fishWorkPool = new FishWorkPool();

    void Start()
    {
        var factionController = AManager<WorldManager>.getInstance().controllerObj.GetComponent<AFactionController>();
        // Registers the fish pool under "vanilla.fish" with the faction controller's work pool,
        // which can then call getWork and onComplete.
        factionController.getWorkPool().RegisterPool("vanilla.fish", fishWorkPool);
    }

    void Update()
    {
    }

    public void InitWater(int wx, int wz, int cx, int cz, float vs)
    {
        worldSizeX = wx;
        worldSizeZ = wz;
        chunkSizeX = cx;
        chunkSizeZ = cz;
        voxelSize = vs;

        waterChunks = new Transform[worldSizeX, worldSizeZ];
        for (int x = 0; x < worldSizeX; ++x)
        {
            for (int z = 0; z < worldSizeZ; ++z)
            {
                // Centres the grid on the origin. With worldSizeX 4, chunkSizeX 16 and voxelSize
                // 1, chunks start at x = -32, -16, 0 and 16. Odd counts lose the half in integer
                // division, so 5 chunks start at -32. Every chunk sits at height -4.85.
                Vector3 position = new Vector3(-((worldSizeX / 2) * voxelSize * chunkSizeX) + x * chunkSizeX * voxelSize, -4.85f, -((worldSizeZ / 2) * voxelSize * chunkSizeZ) + z * chunkSizeZ * voxelSize);
                waterChunks[x, z] = (Transform)Instantiate(waterChunkObj, position, Quaternion.identity);
                waterChunks[x, z].GetComponent<WaterChunk>().chunkPosition = new Vector2(x, z);
                waterChunks[x, z].GetComponent<WaterChunk>().voxelSize = voxelSize;
                // Each chunk gets its own empty list here, and the WaterChunk methods assume it
                // exists.
                waterChunks[x, z].GetComponent<WaterChunk>().waterBlocks = new List<WaterBlock>();
            }
        }
    }
    
    [Obsolete("CreateWaterMeshes only references a dead function.")]
    public void CreateWaterMeshes()
    {
    }

    public void ParseAllShores()
    {
        for (int x = 0; x < worldSizeX; ++x)
        {
            for (int z = 0; z < worldSizeZ; ++z)
            {
                waterChunks[x, z].GetComponent<WaterChunk>().ParseShoreLine();
            }
        }
    }

    /// <summary>
    /// Leaves every grid slot null, so InitWater must run again before any method walks
    /// waterChunks.
    /// </summary>
    public void DeleteWater()
    {
        waterBlocks.Clear();
        for(int x = 0; x < worldSizeX; ++x)
        {
            for(int z = 0; z < worldSizeZ; ++z)
            {
                Destroy(waterChunks[x, z].GetComponent<MeshFilter>().mesh);
                Destroy(waterChunks[x, z].gameObject);
                waterChunks[x, z] = null;
            }
        }
    }

    public void RemoveWaterBlock(Vector3 chunk, Vector3 block)
    {
        // Moves a coordinate that is one step past either edge into the neighbouring chunk.
        // Example with chunkSizeX 16: block.x 16 becomes 0 in chunk x+1, and -1 becomes 15 in
        // chunk x-1. Only one chunk of overshoot is handled.
        if (block.x > chunkSizeX-1)
        {
            block.x -= chunkSizeX;
            ++chunk.x;
        }
        else if (block.x < 0)
        {
            block.x += chunkSizeX;
            --chunk.x;
        }
        if (block.z > chunkSizeZ-1)
        {
            block.z -= chunkSizeZ;
            ++chunk.z;
        }
        else if (block.z < 0)
        {
            block.z += chunkSizeZ;
            --chunk.z;
        }
        // The y carries chunk.y, which matches how AddWaterBlock stores position.
        waterChunks[(int) chunk.x, (int) chunk.z].GetComponent<WaterChunk>().RemoveWaterBlock(new Vector3(block.x, chunk.y, block.z));
    }

    public void ParseShore(Vector3 chunk, Vector3 block)
    {
        // block is not used; the whole chunk's shoreline is rescanned.
        waterChunks[(int)chunk.x, (int)chunk.z].GetComponent<WaterChunk>().ParseShoreLine();
    }

    public void AddWaterBlock(Vector3 chunk, Vector3 block, bool physics, bool fullBlock)
    {
        // Same one-chunk remap as RemoveWaterBlock, so the ±1 neighbours that AddNewWater passes
        // in land in the right chunk.
        if (block.x > chunkSizeX-1)
        {
            block.x -= chunkSizeX;
            ++chunk.x;
        }
        else if (block.x < 0)
        {
            block.x += chunkSizeX;
            --chunk.x;
        }
        if (block.z > chunkSizeZ-1)
        {
            block.z -= chunkSizeZ;
            ++chunk.z;
        }
        else if (block.z < 0)
        {
            block.z += chunkSizeZ;
            --chunk.z;
        }
        waterBlocks.Add(new Vector4(chunk.x, chunk.z, block.x, block.z));
        // With fullBlock false the cell is added half full, which starts that chunk's fill timer
        // and a shore rescan.
        waterChunks[(int)chunk.x, (int)chunk.z].GetComponent<WaterChunk>().AddWaterBlock(new Vector3(block.x, chunk.y, block.z), fullBlock);
        if (physics)
        {
            WaterPhysics(chunk, block);
        }
    }

    public void WaterPhysics(Vector3 chunk, Vector3 block)
    {
        // Checks the four horizontal neighbours in the same chunk, whose block index may fall just
        // outside it. Then checks the block below, which keeps the block index but moves the chunk
        // one layer down.
        if (AManager<ChunkManager>.getInstance().CheckEmpty(chunk, block, Vector3.right, false, true))
        {
            StartCoroutine(AddNewWater(chunk, new Vector3(block.x+1, block.y, block.z)));
        }
        if (AManager<ChunkManager>.getInstance().CheckEmpty(chunk, block, Vector3.left, false, true))
        {
            StartCoroutine(AddNewWater(chunk, new Vector3(block.x-1, block.y, block.z)));
        }
        if (AManager<ChunkManager>.getInstance().CheckEmpty(chunk, block, Vector3.back, false, true))
        {
            StartCoroutine(AddNewWater(chunk, new Vector3(block.x, block.y, block.z-1)));
        }
        if (AManager<ChunkManager>.getInstance().CheckEmpty(chunk, block, Vector3.forward, false, true))
        {
            StartCoroutine(AddNewWater(chunk, new Vector3(block.x, block.y, block.z+1)));
        }
        if (AManager<ChunkManager>.getInstance().CheckEmpty(chunk, block, Vector3.down, false, true))
        {
            StartCoroutine(AddNewWater(new Vector3(chunk.x, chunk.y-1, chunk.z), block));
        }
    }

    IEnumerator AddNewWater(Vector3 chunk, Vector3 block)
    {
        // Marks the target as flowing at once, then waits a quarter second plus 0 to 4 frames, so
        // spreading cells finish at staggered times.
        AManager<ChunkManager>.getInstance().SetBlock((Vector3i)chunk, (Vector3i)block, Timber_and_Stone.Blocks.BlockProperties.BlockWaterFlowing);
        yield return new WaitForSeconds(0.25f);
        int i = UnityEngine.Random.Range(0, 5);
        while (i > 0)
        {
            yield return new WaitForEndOfFrame();
            --i;
        }
        // Only a cell still flowing after the wait becomes still water. It is added half full with
        // physics on, so the spread continues from it.
        if (AManager<ChunkManager>.getInstance().GetBlockAtPosition(chunk, block, Vector3.zero, false) == Timber_and_Stone.Blocks.BlockProperties.BlockWaterFlowing.getID())
        {
            AManager<ChunkManager>.getInstance().SetBlock((Vector3i)chunk, (Vector3i)block, Timber_and_Stone.Blocks.BlockProperties.BlockWater);
            AddWaterBlock(chunk, block, true, false);
        }
    }

    public Vector3[] FindFish(Transform unit)
    {
        // Returns null when no water exists, or when no chunk has a reachable fish within the
        // 1000-unit cap.
        if (waterBlocks.Count == 0) return null;

        Vector3[] path = new Vector3[3];
        WaterBlock closestChunk = null;
        float closestDistance = 1000;
        for (int x = 0; x < worldSizeX; ++x)
        {
            for (int z = 0; z < worldSizeZ; ++z)
            {
                WaterBlock chunk = waterChunks[x, z].GetComponent<WaterChunk>().FindClosestFish(unit);
                if (chunk != null)
                {
                    float distance = Vector3.Distance(unit.position, AManager<ChunkManager>.getInstance().GetWorldPosition(chunk.chunk, chunk.position));
                    if (distance < closestDistance)
                    {
                        closestChunk = chunk;
                        closestDistance = distance;
                    }
                }
            }
        }

        if (closestChunk == null)
        {
            return null;
        }
        // path[0] holds the chunk x, the layer kept in position.y, and the chunk z; path[1] holds
        // the block x and z at ground level 0.
        path[0] = new Vector3(closestChunk.chunk.x, closestChunk.position.y, closestChunk.chunk.z);
        path[1] = new Vector3(closestChunk.position.x, 0, closestChunk.position.z);
        return path;
    }

    private class FishWorkPool : Timber_and_Stone.Tasks.iPool
    {
        /// <summary>
        /// metric is both input and output. Only fish closer than the incoming value are
        /// considered, and each accepted candidate lowers it to its distance. The caller gets the
        /// nearest task the entity can perform, or null with metric unchanged.
        /// </summary>
        public Timber_and_Stone.Tasks.AWorkTask getWork(ALivingEntity entity, ref float metric)
        {
            var pos = entity.coordinate;
            var workTask = null as Timber_and_Stone.Tasks.AWorkTask;

            if (AManager<WaterManager>.getInstance().waterBlocks.Count == 0) return null;

            // The grid bounds come from WorldManager's world size, not from this manager's own
            // fields.
            int cX = AManager<WorldManager>.getInstance().worldSizeX;
            int cZ = AManager<WorldManager>.getInstance().worldSizeZ;
            Transform[,] waterChunks = AManager<WaterManager>.getInstance().waterChunks;
            for (int x = 0; x < cX; ++x)
            {
                for (int z = 0; z < cZ; ++z)
                {
                    var waterBlocks = waterChunks[x, z].GetComponent<WaterChunk>().waterBlocks;
                    foreach (var w in waterBlocks)
                    {
                        if (w.fish)
                        {
                            float d = Vector3.Distance(pos.world, AManager<ChunkManager>.getInstance().GetWorldPosition(w.chunk, w.position));
                            if (d < metric && AManager<ChunkManager>.getInstance().WalkableNeighbor(w.chunk, new Vector3(w.position.x, 0, w.position.z), false, false, false, false)) //can walk next to thing
                            {
                                var blockPos = w.position;
                                blockPos.y = 0; //target ground level

                                var task = new Timber_and_Stone.Tasks.WorkFish(this, Coordinate.FromChunkBlock(w.chunk, blockPos));
                                // canPerformWork must accept the task before it replaces the
                                // current best.
                                if (entity.canPerformWork(task)) //Task is bookmarked AND can reach.
                                {
                                    workTask = task;
                                    metric = d;
                                }
                            }
                        }
                    }
                }
            }
            return workTask;
        }

        public void onComplete(Timber_and_Stone.Tasks.AWorkTask t)
        {
            if (t.completedSuccessfully)
            {
                var task = t as Timber_and_Stone.Tasks.WorkFish;
                if (task != null)
                {

                }
            }
        }
    }
}
