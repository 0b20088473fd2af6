/*
 * Manages the blocks of a hall designation. RemoveHall clears the per-block flags in the chunk
 * array, and the save-line pair turns the transform and the block and chunk lists into one
 * slash-separated string and back.
 */
using UnityEngine;

public class HallDesignation : ADesignation {
	
	public void RemoveHall () {
		// Every block loses its hall flag when the hall is removed, but blocks designated as roads
		// keep their road flag.
		for (int i = 0; i < blocks.Count; i ++) {
			// blocks[i] and chunks[i] are paired by index and together address one cell of
			// chunkArray.
			if (!AManager<DesignManager>.getInstance().roadCoords.Contains(Timber_and_Stone.Coordinate.FromChunkBlock(chunks[i], blocks[i]))) {
				AManager<ChunkManager>.getInstance().chunkArray[(int)chunks[i].x, (int)chunks[i].y, (int)chunks[i].z].blocks[(int)blocks[i].x, (int)blocks[i].y, (int)blocks[i].z].isRoad = false;
			}
			AManager<ChunkManager>.getInstance().chunkArray[(int)chunks[i].x, (int)chunks[i].y, (int)chunks[i].z].blocks[(int)blocks[i].x, (int)blocks[i].y, (int)blocks[i].z].isHall = false;
		}
	}
	
	/// <summary>
	/// Writes position x/y/z, scale x/y/z, the block count, one "x,y,z" per block, then one per
	/// chunk, each followed by "/". One block gives nine fields plus an empty trailing one after a
	/// split.
	/// </summary>
	public string GetHallSaveLine () {
		string line = string.Empty;
		line += transform.position.x + "/" + transform.position.y + "/" + transform.position.z + "/";
		line += transform.localScale.x + "/" + transform.localScale.y + "/" + transform.localScale.z + "/";
		line += string.Empty + blocks.Count + "/";
		for (int i = 0; i < blocks.Count; i ++) {
			line += string.Empty + blocks[i].x + "," + blocks[i].y + "," + blocks[i].z + "/";
		};
		for (int i = 0; i < chunks.Count; i ++) {
			line += string.Empty + chunks[i].x + "," + chunks[i].y + "," + chunks[i].z + "/";
		};
		return line;
	}
	
    /// <summary>
    /// Entries are appended to blocks and chunks, not replacing them, and the chunk count is taken
    /// to equal the block count.
    /// </summary>
    public void LoadHallSaveLine (string line) {
		string [] split = line.Split ("/"[0]);
		transform.position = new Vector3(float.Parse(split[0]), float.Parse(split[1]), float.Parse(split[2]));
		transform.localScale = new Vector3(float.Parse(split[3]), float.Parse(split[4]), float.Parse(split[5]));
		int blockCount = int.Parse(split[6]);
		for (int i = 0; i < blockCount; i ++) {
			string [] bsplit = split[7+i].Split(","[0]);
			blocks.Add(new Vector3(int.Parse(bsplit[0]), int.Parse(bsplit[1]), int.Parse(bsplit[2])));
		};
		for (int i = 0; i < blockCount; i ++) {
			// Chunk entries start right after the block entries, at index 7 + blockCount.
			string [] bsplit = split[7+blockCount+i].Split(","[0]);
			chunks.Add(new Vector3(int.Parse(bsplit[0]), int.Parse(bsplit[1]), int.Parse(bsplit[2])));
		};
	}
}
