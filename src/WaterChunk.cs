/*
 * Holds the water cells of one chunk column and animates their filling. AddWaterBlock appends a
 * cell. A partial cell starts half full, sets hasPartial and rescans the shoreline, and Update
 * then raises every partial cell by 0.05 each quarter second until all are full. ParseShoreLine
 * refreshes the onShore and fish flags through ChunkManager, and FindClosestFish reads them.
 * WaterManager assigns waterBlocks, and it must exist before any call.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class WaterChunk : MonoBehaviour 
{
    public Vector2 chunkPosition;
    public List<WaterBlock> waterBlocks;
    public List<Vector3> newVertices;
    public List<int> newTriangles; 
    public float voxelSize;
    public float increment = 0;
    public bool hasPartial;

    void Start()
    {
    }

    void Update()
    {
        if (hasPartial)
        {
            // Accumulates seconds, and one fill step runs once the total passes 0.25. A half-full
            // cell needs about ten steps, roughly 2.5 seconds, to reach 1.
            increment += 1 * Time.deltaTime;
            if (increment > 0.25f)
            {
                IncrementWater();
                increment = 0;
            }
        }
    }

    public void IncrementWater()
    {
        // Cleared first and set again by any cell still below 1, so the timer stops after the pass
        // that fills the last cell.
        hasPartial = false;
        for (int i = 0; i < waterBlocks.Count; ++i)
        {
            if (waterBlocks[i].fillLevel < 1)
            {
                hasPartial = true;
                waterBlocks[i].fillLevel += 0.05f;
                if (waterBlocks[i].fillLevel > 1) waterBlocks[i].fillLevel = 1;
            }
        }
    }

    public void AddWaterBlock(Vector3 block, bool full)
    {
        waterBlocks.Add(new WaterBlock());
        waterBlocks[waterBlocks.Count - 1].position = block;
        // WaterManager puts the chunk layer in block.y. So chunk becomes (chunk x, layer, chunk
        // z), and position keeps the block's x and z.
        waterBlocks[waterBlocks.Count - 1].chunk = new Vector3(chunkPosition.x, block.y, chunkPosition.y);
        if (full)
        {
            waterBlocks[waterBlocks.Count - 1].fillLevel = 1;
        }
        else
        {
            waterBlocks[waterBlocks.Count - 1].fillLevel = 0.5f;
            hasPartial = true;
        }
        if (!full) ParseShoreLine();
    }

    public void ParseShoreLine()
    {
        for (int i = 0; i < waterBlocks.Count; ++i)
        {
            // A cell whose block one layer up, at the same x and z and height 0, reads 80 is
            // marked off shore and keeps its previous fish flag.
            if (AManager<ChunkManager>.getInstance().GetBlockAtPosition(waterBlocks[i].chunk + Vector3.up, new Vector3(waterBlocks[i].position.x, 0, waterBlocks[i].position.z), Vector3.zero, false) == 80)
            {
                waterBlocks[i].onShore = false;
            }
            else
            {
                waterBlocks[i].onShore = AManager<ChunkManager>.getInstance().BlockTouchingLand(waterBlocks[i].chunk, new Vector3(waterBlocks[i].position.x, 0, waterBlocks[i].position.z));
                // Range(0,5) yields 0 to 4, so each shore cell gets a fish with one chance in
                // five. The roll is repeated on every parse.
                if (waterBlocks[i].onShore && UnityEngine.Random.Range(0, 5) == 1)
                {
                    waterBlocks[i].fish = true;
                }
                else
                {
                    waterBlocks[i].fish = false;
                }
            }
        }
    }

    public void RemoveWaterBlock(Vector3 block)
    {
        for (int i = 0; i < waterBlocks.Count; ++i)
        {
            // Only the first cell whose position equals block is removed, and then the shore flags
            // of the whole chunk are recomputed.
            if (waterBlocks[i].position == block)
            {
                waterBlocks.RemoveAt(i);
                ParseShoreLine();
                return;
            }
        }
    }

    [Obsolete("CreateWaterMesh is a dead function.")] //thank you stackoverflow http://stackoverflow.com/a/435751
    public void CreateWaterMesh()
    {
    }

    public WaterBlock FindClosestFish(Transform unit)
    {
        if (waterBlocks.Count == 0) return null;

        int index = -1;
        // Fish farther than 1000 units are ignored, and a candidate also needs a walkable
        // neighbour.
        float closestDistance = 1000;
        for (int i = 0; i < waterBlocks.Count; ++i)
        {
            if (waterBlocks[i].fish)
            {
                float distance = Vector3.Distance(unit.position, AManager<ChunkManager>.getInstance().GetWorldPosition(waterBlocks[i].chunk, waterBlocks[i].position));
                if (distance < closestDistance && AManager<ChunkManager>.getInstance().WalkableNeighbor(waterBlocks[i].chunk, new Vector3(waterBlocks[i].position.x, 0, waterBlocks[i].position.z), false, false, false, false))
                {
                    index = i;
                    closestDistance = distance;
                }
            }
        }

        if (index > -1)
        {
            return waterBlocks[index];
        }
        return null;
    }
}
