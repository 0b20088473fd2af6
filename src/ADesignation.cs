using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the designation zones. blocks and chunks are parallel lists: chunks[i] is the chunk that
/// holds blocks[i].
/// </summary>
public abstract class ADesignation : MonoBehaviour {

    public List<Vector3> blocks = new List<Vector3>();
    public List<Vector3> chunks = new List<Vector3>();

    /// <summary>
    /// Adds one block of the zone. The caller has already carried the block index into the
    /// neighbouring chunk where it ran past the edge.
    /// </summary>
    public virtual void AddBlock(Vector3 chunk, Vector3 block)
    {
        blocks.Add(block);
        chunks.Add(chunk);
    }

    /// <summary>
    /// True when the zone holds the block at this chunk and block index.
    /// </summary>
    public bool Contains(Vector3 chunk, Vector3 block)
    {
        for (int i = 0; i < blocks.Count; i++)
        {
            if (chunks[i] == chunk && blocks[i] == block)
                return true;
        }
        return false;
    }

    /// <summary>
    /// True when this zone already holds the block, so a new zone there would overlap it.
    /// </summary>
    public bool CheckDuplicateZone(Vector3 chunk, Vector3 block)
    {
        return Contains(chunk, block);
    }
}
