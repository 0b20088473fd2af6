/*
 * Keeps the voxel world as a grid of ChunkData in chunkArray. CreateChunkData fills it from noise
 * textures, LoadChunkData fills it from a save file and DeleteChunkData removes it; every query
 * and edit expects one of the two fill methods to have run first. A position is a chunk index plus
 * a block index whose x and z run 0–31, while block y is folded into the chunk index, so the code
 * addresses one block layer per chunk at block y 0. Edits go through SetBlock, which raises
 * EventBlockSet, keeps WaterManager in step and queues mesh rebuilds that LateUpdate drains a few
 * per frame. WalkableBlock grades single moves, and PathFinding runs a weighted A* over them,
 * marking visited blocks through the per-block closedNode flag and clearing the marks before it
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Timber_and_Stone;
using Timber_and_Stone.API;
using Timber_and_Stone.API.Event;
using Timber_and_Stone.Blocks;
using Timber_and_Stone.Event;
using Timber_and_Stone.Utility;
using Debug = UnityEngine.Debug;
using Time = UnityEngine.Time;
using Object = UnityEngine.Object;



public partial class ChunkManager : AManager<ChunkManager>
{ 
	/// <summary>
	/// Chunk indices waiting for a mesh rebuild. SetBlock, RebuildAllChunks and LoadChunkData add
	/// to it; LateUpdate takes a bounded number per frame and passes each to CreateMeshBlocks.
	/// </summary>
	private UniqueQueue<Vector3> slabUpdateQueue = new UniqueQueue<Vector3>();
	
	/// <summary>
	/// Indexed by tile id; LoadChunkData reads the Stone entry's Resource.blockHealth to give every
	/// block of a full-stone chunk its HP.
	/// </summary>
	public List<Transform> blockObjects;
	/// <summary>
	/// One mesh shared by every chunk flagged fullStone, assigned in place of a built mesh; Start
	/// gives it two submeshes.
	/// </summary>
	public Mesh fullStoneMesh;
	/// <summary>
	/// Indexed [chunk x, chunk y, chunk z] and sized by worldSize. It is null until CreateChunkData
	/// or LoadChunkData runs, and again after DeleteChunkData.
	/// </summary>
	public ChunkData[,,] chunkArray;
	/// <summary>
	/// Blocks per chunk on each axis. GetBlockAt, AddBlock and both normalizeCoordinates overloads
	/// wrap x and z with a fixed 32, and PathFinding uses (32, 1, 32), so this value has to match
	/// those constants for all methods to address the same blocks.
	/// </summary>
	public Vector3 chunkSize;
	/// <summary>
	/// Chunk count along each axis. Chunk objects are placed at index times chunk width minus half
	/// the world width, which centres the world on the origin.
	/// </summary>
	public Vector3 worldSize;
	/// <summary>
	/// World-space edge length of one block, used to convert between world positions and block
	/// indices.
	/// </summary>
	public float voxelSize;
	public Transform unitMgrObj;
	public Transform waterChunk;
	public Transform chunkObject;
	public string dataline;
	public Vector3[] pickArray;
	/// <summary>
	/// Grayscale height limit per world column, copied from the Noise component in CreateChunkData;
	/// a cell is solid when its computed height does not exceed the sampled value.
	/// </summary>
	public Texture2D heightmap;
	/// <summary>
	/// Sampled in CreateChunkData: above 0.03 it turns low non-stone ground into Sand, on coast or
	/// river maps only.
	/// </summary>
	public Texture2D sandMap;
	
	//treelines
	public Texture2D treeMap;
	/// <summary>
	/// In CreateChunkData a value above 0.5 sends solid non-stone cells to the dirt branch.
	/// </summary>
	public Texture2D dirtMap;
	/// <summary>
	/// In CreateChunkData a value above 0.5 makes a solid cell Stone or Granite.
	/// </summary>
	public Texture2D stoneMap;
	public Texture2D riverMap;
	
	//Objects
	public Transform tree;
	public Transform shrub;
	/// <summary>
	/// Prefabs that CreateObj instantiates for fence posts, half-grown and fully grown crops, mine
	/// tracks and scaffolding; each copy is parented under its chunk object.
	/// </summary>
	public Transform fence;
	public Transform fullWheat;
	public Transform halfWheat;
	public Transform fullCorn;
	public Transform halfCorn;
	public Transform fullPumpkin;
	public Transform halfPumpkin;
	public Transform fullPotato;
	public Transform halfPotato;
	public Transform fullTurnip;
	public Transform halfTurnip;
	public Transform fullCarrot;
	public Transform halfCarrot;
	public Transform fullFlax;
	public Transform halfFlax;
	public Transform halfCotton;
	public Transform fullCotton;
	public Transform minetracks;
	public Transform scaffolding;
	/// <summary>
	/// Number of chunk layers shown from the bottom. ZLevelDown decrements it and then hides that
	/// layer; ZLevelUp reveals that layer and then increments it, up to worldSize.y.
	/// </summary>
	public int shownZLevel;

	public List<Vector3> newVertices = new List<Vector3>();
	public List<int> newTriangles = new List<int>();
	public List<Vector2> newUV = new List<Vector2>();
	public List<Color> newAmbience = new List<Color>();
	public List<Vector4> newTangents = new List<Vector4>();
	public Vector3[] addVertices;
	public int[] addTriangles;
	public Vector2[] addUV;
	public Transform fireObj;
	public Transform treeFireObj;

	/// <summary>
	/// Collects frame time so the adjutants tick at a fixed 0.1 s step, whatever the frame rate.
	/// </summary>
	private float timer = 0;

	/// <summary>
	/// Every entry is ticked once per 0.1 s of in-game time by Update.
	/// </summary>
	private AAdjutant[] adjutants = {new AdjutantGrowth()};

	private void Start()
	{
		// The shared full-stone mesh needs two submeshes before any chunk is given it.
		fullStoneMesh.subMeshCount = 2;
	}

	/// <summary>
	/// Ticks run only while GUIManager reports inGame, so time outside the game is not collected.
	/// </summary>
	void Update () 
	{
		if(AManager<GUIManager>.getInstance().inGame)
		{
			timer+=Time.deltaTime;

			// Catches up on every whole step: a 0.25 s frame runs two ticks and leaves 0.05 s for
			// the next frame.
			while(timer>=0.1f)
			{
				timer-= 0.1f;
				foreach(AAdjutant adj in adjutants)
				{
					adj.Tick();
				}
			}
		}
		
	}

	/// <summary>
	/// Rebuilds run after every Update, so all block changes made this frame are already in the
	/// queue.
	/// </summary>
	private void LateUpdate()
	{
		Profiler.BeginSample("Mesh Rebuilds");
		// The budget grows with the fourth root of the queue length and is fixed when the loop
		// starts: 16 queued gives 2·2+2 = 6 rebuilds, 81 gives 8, and an empty queue stops at the
		// first pass.
		for(int i = (int) (2*Mathf.Pow(slabUpdateQueue.Count, 0.25f))+2,x=0;x<i;x++)
		{
			if (slabUpdateQueue.Count > 0)
			{
				var entry = slabUpdateQueue.Dequeue();
				// true marks a rebuild of an existing chunk; CreateChunkData passes false when it
				// first builds meshes.
				CreateMeshBlocks(true, (int)entry.x, (int)entry.y, (int)entry.z);
			}
			else
			{
				break;
			}
		}
		Profiler.EndSample();
	}

	/// <summary>
	/// Maps a world position to [chunk index, block index]; the block y is always 0 and the result
	/// is null outside the world.
	/// </summary>
	public Vector3[] Pick (Vector3 pos)
	{
        Vector3[] returnvalue = new Vector3[2];
		// World x over chunk width, shifted by half the world: with worldSize.x 8, chunkSize.x 32
		// and voxelSize 0.2 a chunk is 6.4 wide, and x = -1 gives floor(-0.156 + 4) = 3.
		int chunk_x = (int)Mathf.Floor(pos.x / (chunkSize.x * voxelSize) + worldSize.x / 2);
		int chunk_y = (int)Mathf.Floor(pos.y / (chunkSize.y * voxelSize) + worldSize.y / 2);
		int chunk_z = (int)Mathf.Floor(pos.z / (chunkSize.z * voxelSize) + worldSize.z / 2);

		// Only the chunk index is tested here, with a zero block, so any in-range chunk passes.
		if (BrokenPosition (new Vector3(chunk_x, chunk_y, chunk_z), Vector3.zero))
			return null;

		// The block index is the distance from the chunk object's corner in whole voxels.
		float x = (int)Mathf.Floor((pos.x - chunkArray[chunk_x, chunk_y, chunk_z].chunkObj.transform.position.x)/voxelSize);
		float y = 0;
		float z = (int)Mathf.Floor((pos.z - chunkArray[chunk_x, chunk_y, chunk_z].chunkObj.transform.position.z)/voxelSize);

        returnvalue[0] = new Vector3(chunk_x, chunk_y, chunk_z);
        returnvalue[1] = new Vector3(x, y, z);

        return returnvalue;
	}

    /// <summary>
    /// Marches a ray from pos along dir until it reaches a solid block. It returns [hit chunk, hit
    /// block, offset from the hit block to the cell the ray came from], or null when pos is outside
    /// the map edge or the ray leaves the grid.
    /// </summary>
    public Vector3[] Pick(Vector3 pos, Vector3 dir, bool mousePick = false)
    {

		float edgePosition = AManager<WorldManager>.getInstance().GetEdgePosition();

		// WorldManager's edge position bounds x and z, with 0.1 of slack so a point lying exactly
		// on the edge still picks.
		if(pos.x < -edgePosition-0.1f || pos.x > edgePosition+0.1f || pos.z > edgePosition+0.1f || pos.z < -edgePosition-0.1f)
		{
			return null;
		}

        Vector3[] returnvalue = new Vector3[3];

        int chunk_x;
        int chunk_y;
        int chunk_z;

        // Kept outside the loop because the back-off step below needs them after the loop ends.
        float chunk_sx = chunkSize.x * 1;
        float chunk_sy = chunkSize.y * 1;
        float chunk_sz = chunkSize.z * 1;

        int x = 0;
        int y = 0;
        int z = 0;
        // Each pass advances a tenth of a voxel, so a block can't be stepped over between samples.
        while (true)
        {
            chunk_x = (int)Mathf.Floor(pos.x / (chunkSize.x * voxelSize) + worldSize.x / 2);
            chunk_y = (int)Mathf.Floor(pos.y / (chunkSize.y * voxelSize) + worldSize.y / 2);
            chunk_z = (int)Mathf.Floor(pos.z / (chunkSize.z * voxelSize) + worldSize.z / 2);
            // Clamping lets a ray that starts above the world sample the top layer instead of
            // failing.
            if (chunk_y >= worldSize.y)
                chunk_y = (int)(worldSize.y - 1);

            chunk_sx = chunkSize.x * 1;
            chunk_sy = chunkSize.y * 1;
            chunk_sz = chunkSize.z * 1;

            // An index outside chunkArray throws here; the catch logs the chunk indices and turns
            // this into a null result.
            try
            {
                float x_val = (pos.x - chunkArray[chunk_x, chunk_y, chunk_z].chunkObj.transform.position.x) / voxelSize;
                float z_val = (pos.z - chunkArray[chunk_x, chunk_y, chunk_z].chunkObj.transform.position.z) / voxelSize;

                x = (int)Mathf.Floor(x_val);
                y = 0;
                z = (int)Mathf.Floor(z_val);
            }
            catch
            {
                Debug.Log(chunk_x + "  " + chunk_y + "  " + chunk_z);
                return null;
            }

            // Air, hitBoxCorrector and hitBoxOnly never stop the ray. A mouse pick also skips
            // water and any chunk whose renderer is off, so layers hidden by ZLevelDown can't be
            // picked.
            if (
                (chunkArray[chunk_x, chunk_y, chunk_z].blocks[x, y, z].blockType != (int)ETileType.Air)
                && (chunkArray[chunk_x, chunk_y, chunk_z].blocks[x, y, z].blockType != (int)ETileType.hitBoxCorrector)
                && (chunkArray[chunk_x, chunk_y, chunk_z].blocks[x, y, z].blockType != (int)ETileType.hitBoxOnly)
                && (!mousePick || (chunkArray[chunk_x, chunk_y, chunk_z].chunkObj.GetComponent<Renderer>().enabled && mousePick && chunkArray[chunk_x, chunk_y, chunk_z].blocks[x, y, z].blockType != (int)ETileType.Water)))
                break;
            else
                pos += dir * voxelSize * 0.1f;
        }

        // Backing off 0.8 voxel places the point in the cell just before the hit, which becomes
        // the build target.
        pos -= dir * voxelSize * 0.8f;

        int prevChunkX = chunk_x;
        int prevChunkY = chunk_y;
        int prevChunkZ = chunk_z;
        int prevx = x;
        int prevy = y;
        int prevz = z;

        // These use the saved chunk sizes so the back-off cell is found on the same grid as the
        // hit.
        chunk_x = (int)Mathf.Floor(pos.x / (chunk_sx * voxelSize) + worldSize.x / 2);
        chunk_y = (int)Mathf.Floor(pos.y / (chunk_sy * voxelSize) + worldSize.y / 2);
        chunk_z = (int)Mathf.Floor(pos.z / (chunk_sz * voxelSize) + worldSize.z / 2);

        // A back-off cell outside the world means the hit face is on the map edge, where building
        // is refused.
        if(chunk_x < 0 || chunk_x >= worldSize.x ||chunk_y < 0 || chunk_y >= worldSize.y ||chunk_z < 0 || chunk_z >= worldSize.z)
        {
            return null; //ON THE EDGE OF THE MAP, DONT ALLOW BUILD
        }

        x = (int)Mathf.Floor((pos.x - chunkArray[chunk_x, chunk_y, chunk_z].chunkObj.transform.position.x) / voxelSize);
        y = (int)Mathf.Floor((pos.y - chunkArray[chunk_x, chunk_y, chunk_z].chunkObj.transform.position.y) / voxelSize);
        z = (int)Mathf.Floor((pos.z - chunkArray[chunk_x, chunk_y, chunk_z].chunkObj.transform.position.z) / voxelSize);

        // Offset in blocks between the two cells, with each chunk step worth a full chunk size:
        // back-off in block 0 of the next chunk x after a hit in block 31 gives 0 − 31 + 32 = 1.
        float x_axis = (x - prevx) + (chunk_sx * (chunk_x - prevChunkX));
        float y_axis = (y - prevy) + (chunk_sy * (chunk_y - prevChunkY));
        float z_axis = (z - prevz) + (chunk_sz * (chunk_z - prevChunkZ));

        // A back-off that is diagonal in y and x or z is reduced to sideways when the side cell at
        // hit level is empty, so (1, 1, 0) becomes (1, 0, 0) and building goes beside the hit
        // block rather than on top of it.
        if ((Mathf.Abs(y_axis) == 1 && Mathf.Abs(x_axis) == 1) || (Mathf.Abs(y_axis) == 1 && Mathf.Abs(z_axis) == 1))
        {
            if(CheckEmpty(new Vector3(prevChunkX, prevChunkY, prevChunkZ), new Vector3(prevx, prevy, prevz), new Vector3(x_axis, 0, z_axis), false, false))
            {
                y_axis = 0;
            }
        }

        returnvalue[0] = new Vector3(prevChunkX, prevChunkY, prevChunkZ);
        returnvalue[1] = new Vector3(prevx, prevy, prevz);
        returnvalue[2] = new Vector3(x_axis, y_axis, z_axis);

        return returnvalue;
    }

	/// <summary>
	/// Gets the ID of the Block at passed coordinates, from any chunk.  Returns -1 if no block found.
	/// </summary>
	/// <returns>The block at.</returns>
	/// <param name="chunk_x">Chunk x.</param>
	/// <param name="chunk_y">Chunk y.</param>
	/// <param name="chunk_z">Chunk z.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="z">The z coordinate.</param>
	public int GetBlockAt(int chunk_x, int chunk_y, int chunk_z, int x, int y, int z)
	{
		// Each loop pass moves one chunk; x = 40 ends as block 8 of the next chunk, and x = -1 as
		// block 31 of the previous one.
		while(x >= 32)
		{
			x -= 32;
			chunk_x++;
		}
		
		while(x < 0)
		{
			x += 32;
			chunk_x--;
		}
		
		// x is checked before z is wrapped, so a bad x returns -1 without touching z.
		if(chunk_x < 0 || chunk_x >= worldSize.x)
			return -1;
		
		while(z >= 32)
		{
			z -= 32;
			chunk_z++;
		}
		
		while(z < 0)
		{
			z += 32;
			chunk_z--;
		}
		
		if(chunk_z < 0 || chunk_z >= worldSize.z)
			return -1;
		
		// Block y only shifts the chunk layer, matching normalizeCoordinates.
		chunk_y += y;
		y = 0;
		
		if(chunk_y < 0 || chunk_y >= worldSize.y)
			return -1;
		
		// Reads the block array directly; unlike the Coordinate overload it does not check the
		// fullAir or fullStone flags.
		return chunkArray[chunk_x, chunk_y, chunk_z].blocks[x,y,z].blockType;
		
	}

	/// <summary>
	/// Coordinates outside the map read as Stone, so lookups at the border see a solid wall.
	/// </summary>
	public int GetBlockAt(Coordinate coord)
	{
		if(!isCoordInMap(coord))
			return (int)ETileType.Stone;

		var chunk = chunkArray[coord.chunk.x, coord.chunk.y, coord.chunk.z];

		// The flags answer before the block array is read; fullAir gives 0 and fullStone the
		// literal 8.
		if (chunk.fullAir)
			return 0;
		if (chunk.fullStone)
			return 8;

		return chunk.blocks[coord.block.x, coord.block.y, coord.block.z].blockType;
	}

	/// <summary>
	/// Returns the block properties at the given block coordinates or null if none exist.
	/// </summary>
	public BlockProperties GetBlockPropertiesAt(Coordinate c)
	{
		// Ids outside the BlockProperties table, including negative ones, give null instead of
		// throwing.
		int id = GetBlockAt(c);
		if(id < 0 || id >= BlockProperties.blocks.Length)
			return null;
		return BlockProperties.blocks[id];
	}

	/// <summary>
	/// Checks, if at referenced position there's enough space to build wall or plant crops.
	/// </summary>
	/// <returns><c>true</c>, if empty was checked, <c>false</c> otherwise.</returns>
	/// <param name="cPos">C position. (chunk position)</param>
	/// <param name="bPos">B position. (block position)</param>
	/// <param name="check">Check.</param>
	/// <param name="occlusion">checks for occlusion blocks</param>
	/// <param name="water">checks for water</param>
	public bool CheckEmpty(Vector3 cPos, Vector3 bPos, Vector3 check, bool occlusion, bool water)
	{		
		// Resolves bPos + check, crossing into at most one neighbouring chunk per axis, since the
		// carried block index is set to the opposite edge instead of being reduced. It returns
		// true for an empty or passable cell and false for an occupied one.
		Vector3 position = cPos;
		Vector3 position2 = bPos + check;
		
		// Example: block x 0 with check x -1 becomes block chunkSize.x − 1 of the chunk to the
		// west. Leaving the world on any axis returns true at once.
		if(Mathf.RoundToInt(position2.x) < 0)
		{
			if((int)position.x == 0)
				return true;
			
			position.x-= 1;
			position2.x = chunkSize.x-1;
		}
		else if(Mathf.RoundToInt(position2.x) > chunkSize.x-1)
		{
			if((int)position.x == worldSize.x-1)
				return true;
			
			position.x+= 1;
			position2.x = 0;
		}
		
		// y works the same way, wrapping into the chunk above or below.
		if(Mathf.RoundToInt(position2.y) < 0)
		{
			if((int)position.y == 0)
				return true;
			
			position.y-= 1;
			position2.y = chunkSize.y-1;
		}
		else if(Mathf.RoundToInt(position2.y) > chunkSize.y-1)
		{
			if((int)position.y == worldSize.y-1)
				return true;
			
			position.y+= 1;
			position2.y = 0;
		}
		
		if(Mathf.RoundToInt(position2.z) < 0)
		{
			if((int)position.z == 0)
				return true;
			
			position.z-= 1;
			position2.z = chunkSize.z-1;
		}
		else if(Mathf.RoundToInt(position2.z) > chunkSize.z-1)
		{
			if((int)position.z == worldSize.z-1)
				return true;
			
			position.z+=1;
			position2.z = 0;
		}
		
		//occlusion-check
		if (occlusion)
		{
			// With occlusion set, a Slab64 or Slab63 in the cell below the target makes it count
			// as occupied. At block y 0 the cell below is the top layer of the chunk underneath.
			if(Mathf.RoundToInt(position2.y) > 0)
			{
				if (chunkArray[(int)position.x, (int)position.y, (int)position.z].blocks[Mathf.RoundToInt(position2.x), Mathf.RoundToInt(position2.y - 1), Mathf.RoundToInt(position2.z)].blockType == (int)ETileType.Slab64 || chunkArray[(int)position.x, (int)position.y, (int)position.z].blocks[Mathf.RoundToInt(position2.x), Mathf.RoundToInt(position2.y - 1), Mathf.RoundToInt(position2.z)].blockType == (int)ETileType.Slab63)
					return false;
			}
			else
			{
				if (chunkArray[(int)position.x, (int)position.y-1, (int)position.z].blocks[Mathf.RoundToInt(position2.x), (int)chunkSize.y - 1, Mathf.RoundToInt(position2.z)].blockType == (int)ETileType.Slab64 || chunkArray[(int)position.x, (int)position.y-1, (int)position.z].blocks[Mathf.RoundToInt(position2.x), (int)chunkSize.y-1, Mathf.RoundToInt(position2.z)].blockType == (int)ETileType.Slab63)   
					return false;
			}
		}
		
		// Rounding rather than truncating keeps float offsets such as 0.999 on the intended block.
		int block = chunkArray[(int)position.x,(int)position.y,(int)position.z].blocks[Mathf.RoundToInt(position2.x),Mathf.RoundToInt(position2.y),Mathf.RoundToInt(position2.z)].blockType;
		
		// Air, hitBoxOnly, Mountain and hitBoxCorrector always count as empty. Water, fence_post
		// and Scaffolding count as empty only when water is false, so passing true treats them as
		// occupied.
		if(block == (int)ETileType.Air || block == (int)ETileType.hitBoxOnly || (block == (int)ETileType.Water && !water) || block == (int)ETileType.Mountain || block == (int)ETileType.hitBoxCorrector || (block == (int)ETileType.fence_post && !water) || (block == (int)ETileType.Scaffolding && !water))
			return true;
		
		return false;
	}
	
	/// <summary>
	/// Water is cleared first, then every chunk's mesh and GameObject, leaving chunkArray null
	/// until CreateChunkData or LoadChunkData runs again.
	/// </summary>
	public void DeleteChunkData()
	{
		waterChunk.GetComponent<WaterManager>().DeleteWater();	
		for(int x = 0; x < worldSize.x; x++)
		{
			for(int z = 0; z < worldSize.z; z++)
			{
				for(int y = (int)worldSize.y-1; y >= 0; y--)
				{		
					// ClearAll runs once for every chunk visited.
					AManager<TerrainObjectManager>.getInstance().ClearAll();
					// A mesh read through MeshFilter.mesh is its own instance, and Unity does not
					// free it with the GameObject, so it is destroyed separately.
					Destroy(chunkArray[x,y,z].chunkObj.GetComponent<MeshFilter>().mesh);
					Destroy(chunkArray[x,y,z].chunkObj.gameObject);
					chunkArray[x,y,z] = null;
				}
			}
		}
		
		chunkArray = null;
		
		// Forces a collection so the released chunk data is reclaimed before a new world is built.
		System.GC.Collect();
		
	}

	
	/// <summary>
	/// Generates the world from the Noise textures in two passes: block data for every chunk first,
	/// then meshes. A mesh can only be built once its neighbours have data.
	/// </summary>
	public void CreateChunkData()
	{
		// WaterManager has to be sized before the AddWaterBlock calls in the loop.
		waterChunk.GetComponent<WaterManager>().InitWater((int)worldSize.x, (int)worldSize.z, (int)chunkSize.x, (int)chunkSize.z, voxelSize);
		chunkArray = new ChunkData[(int)worldSize.x, (int)worldSize.y, (int)worldSize.z];
		Noise noisy = AManager<WorldManager>.getInstance().gameObject.transform.GetComponent<Noise>();
		heightmap = noisy.texture;
		sandMap = noisy.riverSand;
		
		treeMap = noisy.treeMap;
		dirtMap = noisy.dirtMap;
		stoneMap = noisy.stoneMap;
		riverMap = noisy.rivers;
		
		// y runs from the top layer down, so the chunk above always has its data when a layer
		// looks upward to decide water contact and burial.
		for(int x = 0; x < worldSize.x; x++)
		{
			for(int z = 0; z < worldSize.z; z++)
			{
				for(int y = (int)worldSize.y - 1; y >= 0; y--)
				{
					chunkArray[x,y,z] = new ChunkData();
					chunkArray[x,y,z].chunkObj = Instantiate(chunkObject, Vector3.zero, Quaternion.identity) as Transform;
					// Puts the chunk's corner at index times chunk width minus half the world
					// width on each axis.
					chunkArray[x,y,z].chunkObj.GetComponent<Transform>().position = new Vector3(voxelSize*chunkSize.x*x-voxelSize*chunkSize.x*worldSize.x/2,voxelSize*chunkSize.y*y-voxelSize*chunkSize.y*worldSize.y/2, voxelSize*chunkSize.z*z-voxelSize*chunkSize.z*worldSize.z/2);
					
					bool empty = true;
					bool stone = true;
					for(int cx = 0; cx < chunkSize.x; cx++)
					{
						for(int cz = 0; cz < chunkSize.z; cz++)
						{
							for(int val = 0; val < chunkSize.y; val++)
							{
								int chunktype = 0;
								int blockHealth = 0;

								// Texture pixels are indexed by world column, local block plus
								// chunk index times chunk size.
								float limit = heightmap.GetPixel(cx+x*(int)chunkSize.x, cz+z*(int)chunkSize.z).grayscale;
								float blockY = val;
								float chunksizeY = chunkSize.y;
								float chunkY = y;
								// Each chunk layer is worth 1 / (chunkSize.y · (worldSize.y − 10))
								// of the heightmap's 0–1 range. When val is 0, height = y /
								// (worldSize.y − 10); with worldSize.y 48, layer 5 gives 0.13.
								float pixelmap = 1f/(chunksizeY * (worldSize.y - 10f));
								float height = val+chunkY*chunksizeY*pixelmap;

								// On coast or river maps every cell with height below 0.15 starts
								// as water, whether or not the heightmap would make it solid.
								if(AManager<WorldManager>.getInstance().coast || AManager<WorldManager>.getInstance().river)
								{
									if(height < 0.15f)
									{
										chunktype = (int)ETileType.Water;
										blockHealth = 15;
										empty = false;
									}
								}
								// Cells above the terrain limit stay air, or water if the step
								// above chose water.
								if(height > limit)
								{
									if(chunktype != (int)ETileType.Water)
									{
										chunktype = 0;
										blockHealth = 0;
									}
								}
								else
								{
									empty = false;
									// Random.Range with int bounds excludes the upper bound, so
									// values 0–4 give Stone four times in five and Granite once.
									if(stoneMap.GetPixel(cx+x*(int)chunkSize.x, cz+z*(int)chunkSize.z).grayscale > 0.5)
									{
										if(UnityEngine.Random.Range(0, 5) < 4)
											chunktype = (int)ETileType.Stone;
										else
											chunktype = (int)ETileType.Granite;
										blockHealth = 15;
									}
									else
									{
										//sande & clay
										if((AManager<WorldManager>.getInstance().coast || AManager<WorldManager>.getInstance().river)
										   && sandMap.GetPixel((int)(cx+x*chunkSize.x),(int)(cz+z*chunkSize.z)).grayscale > 0.03f && height < 0.152f)
										{
											chunktype = (int)ETileType.Sand;
											blockHealth = 3;
										}
										else if(dirtMap.GetPixel(cx+x*(int)chunkSize.x, cz+z*(int)chunkSize.z).grayscale > 0.5)
										{
											// Values below 80 of 500 give Dirt, 16 %; the other 84
											// % give id 3.
											int rand2 = UnityEngine.Random.Range (0, 500);

											if(rand2 < 10)
												chunktype = (int)ETileType.Dirt;
											else if (rand2 < 80)
												chunktype = (int)ETileType.Dirt;
											else
												chunktype = 3;

											blockHealth = 5;

											// A dirt cell with water directly above becomes Sand.
											if(chunkArray[x, y+1, z].blocks[cx, val, cz].blockType == (int)ETileType.Water)
												chunktype = (int)ETileType.Sand;
										}
										else
										{
											// Surface branch: of 500 values, 0–9 go to the
											// tree-map roll, 10 gives Slab63, 11–49 Shrub, and
											// 50–499 Grass or id 7 at six to four.
											int rand = UnityEngine.Random.Range (0, 500);

											if(rand < 10)
											{
												// The treeMap gray times the world's tree setting
												// becomes a percentage: gray 0.5 and trees 0.8 give
												// 40, and seed (0–100) falls below it 40 times in
												// 101.
												int probability = (int)(treeMap.GetPixel(cx+x*(int)chunkSize.x,cz+z*(int)chunkSize.z).grayscale*AManager<WorldManager>.getInstance().trees*100);
												int seed = UnityEngine.Random.Range(0, 101);
												if(seed < probability)
													chunktype = (int)ETileType.Slab64;
												else
													chunktype = (int)ETileType.Grass;
											}
											else if(rand == 10)
											{
												chunktype = (int)ETileType.Slab63;
											}
											else if(rand < 50)
												chunktype = (int)ETileType.Shrub;
											else
											{
												int treetmp = UnityEngine.Random.Range(0, 10);
												if(treetmp<6)
													chunktype = (int)ETileType.Grass;
												else
													chunktype = 7;
											}
										}
									}
								}
								
								chunkArray[x,y,z].blocks[cx,val,cz].blockType = chunktype;
								
								// These ids keep HP 5. When water sits above, the block turns into
								// Sand first, and the HP 5 assignment after that branch still
								// applies to it.
								if(chunktype == (int)ETileType.Grass || chunktype == (int)ETileType.Shrub || chunktype == 7 || chunktype == (int)ETileType.Slab64 || chunktype == (int)ETileType.Slab63 || chunktype == (int)ETileType.Slab62)
								{
									if(y != worldSize.y && chunkArray[x,y+1,z].blocks[cx,val,cz].blockType == (int)ETileType.Water)
									{
										chunkArray[x,y,z].blocks[cx,val,cz].blockHP = 3;
										chunkArray[x,y,z].blocks[cx,val,cz].blockType = (int)ETileType.Sand;
									}
									chunkArray[x,y,z].blocks[cx,val,cz].blockHP = 5;
								}
								else if(chunktype == (int)ETileType.Water)
								{
									// Generated water is handed to WaterManager rather than given
									// block HP here.
									waterChunk.GetComponent<WaterManager>().AddWaterBlock(new Vector3(x,y,z),new Vector3(cx,val,cz), false, true);
								}
								else
								{
									chunkArray[x,y,z].blocks[cx,val,cz].blockHP = blockHealth;
								}
								
								
								// A cell whose upper neighbour is not empty is buried: surface,
								// dirt and sand types become Stone (four in five) or Granite with
								// HP 15. A cell that is water or open above clears the chunk's
								// fullStone flag.
								if(!CheckEmpty(new Vector3(x,y,z),new Vector3(cx,val,cz),Vector3.up, false, false) && chunktype != (int)ETileType.Water)
								{
									if(chunktype == (int)ETileType.Grass
									   ||chunktype == (int)ETileType.Shrub
									   ||chunktype == 3
									   ||chunktype == 7
									   ||chunktype == (int)ETileType.Dirt
									   ||chunktype == (int)ETileType.Sand
									   ||chunktype == (int)ETileType.Slab62
									   ||chunktype == (int)ETileType.Slab63
									   ||chunktype == (int)ETileType.Slab64
										)
									{
										if(UnityEngine.Random.Range(0, 5) < 4)
										{
											chunkArray[x,y,z].blocks[cx,val,cz].blockType = (int)ETileType.Stone;
											chunktype = (int)ETileType.Stone;
										}
										else
										{
											chunkArray[x,y,z].blocks[cx,val,cz].blockType = (int)ETileType.Granite;
											chunktype = (int)ETileType.Granite;
										}
										chunkArray[x,y,z].blocks[cx,val,cz].blockHP = 15;
									}
								}
								else
								{
									stone = false;
								}
								
								//mineral distribution
								if(chunktype == (int)ETileType.Stone || chunktype == (int)ETileType.Granite)
								{
									// Four separate rolls, each able to overwrite the one before,
									// so coal wins over copper, tin and iron when several hit.
									// Iron 4 means 4 in 200, 2 % per stone block; copper and coal
									// roll out of 150.
									int chance = UnityEngine.Random.Range(0, 200);
									
									if(chance < AManager<WorldManager>.getInstance().mineralIron)
									{
										chunkArray[x,y,z].blocks[cx,val,cz].blockType = (int)ETileType.OreIron;
									}
									
									chance = UnityEngine.Random.Range(0, 200);
									
									if(chance < AManager<WorldManager>.getInstance().mineralTin)
									{
										chunkArray[x,y,z].blocks[cx,val,cz].blockType = (int)ETileType.OreTin;
									}
									chance = UnityEngine.Random.Range(0, 150);
									
									if(chance < AManager<WorldManager>.getInstance().mineralCopper)
									{
										chunkArray[x,y,z].blocks[cx,val,cz].blockType = (int)ETileType.OreCopper;
									}
									
									chance = UnityEngine.Random.Range(0, 150);
									
									if(chance < AManager<WorldManager>.getInstance().mineralCoal)
									{
										chunkArray[x,y,z].blocks[cx,val,cz].blockType = (int)ETileType.OreCoal;
									}
								}
							}
						}
					}
					
					// empty stays true only when no cell in the chunk was solid or water. stone
					// stays true only when every cell was neither water nor open above.
					if(empty)
						chunkArray[x,y,z].fullAir = true;
					
					if(stone)
						chunkArray[x,y,z].fullStone = true;
				}
			}
		}
		
		
		// Second pass: only mixed chunks get a mesh built. Full-stone chunks share fullStoneMesh
		// with their renderer off, and full-air chunks get nothing.
		for(int x = 0; x < worldSize.x; x++)
		{
			for(int z = 0; z < worldSize.z; z++)
			{
				for(int y = 0; y < worldSize.y; y++)
				{
					if(!chunkArray[x,y,z].fullAir && !chunkArray[x,y,z].fullStone)               
						CreateMeshBlocks(false, x,y,z);
					else if(chunkArray[x,y,z].fullStone)
					{
						chunkArray[x,y,z].chunkObj.GetComponent<MeshFilter>().mesh = fullStoneMesh;
						chunkArray[x,y,z].chunkObj.GetComponent<Renderer>().enabled = false;
					}
				}
			}
		}
		
		
		// Shores are worked out once, after every water block has been added.
		waterChunk.GetComponent<WaterManager>().ParseAllShores();
		
	}
	
	/// <summary>
	/// Checks the four horizontal neighbours and the block above, but not the block below.
	/// </summary>
	public bool BlockTouchingWater(Vector3 chunk, Vector3 block)
	{
		if(GetBlockAtPosition(chunk,block,Vector3.left, false) == (int)ETileType.Water)
		{
			return true;
		}
		else if(GetBlockAtPosition(chunk,block,Vector3.right, false) == (int)ETileType.Water)
		{
			return true;
		}
		else if(GetBlockAtPosition(chunk,block,Vector3.forward, false) == (int)ETileType.Water)
		{
			return true;
		}
		else if(GetBlockAtPosition(chunk,block,Vector3.back, false) == (int)ETileType.Water)
		{
			return true;
		}
		else if(GetBlockAtPosition(chunk,block,Vector3.up, false) == (int)ETileType.Water)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Uses the stacked lookup, where a neighbour reads as Air only if it and the cell above it are
	/// both air. The block passes when its upper side is open that way and at least one horizontal
	/// neighbour is not water.
	/// </summary>
	public bool BlockTouchingLand(Vector3 chunk, Vector3 block)
	{
		if(GetBlockAtPosition(chunk,block,Vector3.up, true) != (int)ETileType.Air)
			return false;

		if(GetBlockAtPosition(chunk,block,Vector3.left, true) != (int)ETileType.Water)
		{
			return true;
		}
		else if(GetBlockAtPosition(chunk,block,Vector3.right, true) != (int)ETileType.Water)
		{
			return true;
		}
		else if(GetBlockAtPosition(chunk,block,Vector3.forward, true) != (int)ETileType.Water)
		{
			return true;
		}
		else if(GetBlockAtPosition(chunk,block,Vector3.back, true) != (int)ETileType.Water)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// World y of block layer y in the given chunk: the chunk object's y plus y voxels.
	/// </summary>
	public float GetBlockHeight(int chunk_x, int chunk_y, int chunk_z, int y)
	{
		Vector3 chunkPosition = chunkArray[chunk_x,chunk_y, chunk_z].chunkObj.transform.position; 
		Vector3 blockPosition = new Vector3(0,y*voxelSize, 0);
		return chunkPosition.y + blockPosition.y;
	}
	
	/// <summary>
	/// Queues mixed chunks for LateUpdate instead of rebuilding at once, and puts the shared mesh
	/// back on full-stone chunks. Full-air chunks are left alone.
	/// </summary>
	public void RebuildAllChunks()
	{
		for(int x = 0; x < worldSize.x; x++)
		{
			for(int z = 0; z < worldSize.z; z++)
			{
				for(int y = 0; y < worldSize.y; y++)
				{
					if(!chunkArray[x,y,z].fullStone && !chunkArray[x,y,z].fullAir)               
					{
						slabUpdateQueue.Enqueue(new Vector3(x,y,z));
					}
					else if(chunkArray[x,y,z].fullStone)
						chunkArray[x, y, z].chunkObj.GetComponent<MeshFilter>().mesh = fullStoneMesh;
				}
			}
		}
		
	}
	
	/// <summary>
	/// Walks the column at bPos + direction up or down until it finds air with solid ground below
	/// and air above, and returns that offset. Vector3.zero means no spot was found: Mountain in
	/// the way, blocked headroom, water when noWater is set, or a layer leaving the range checked
	/// at the end.
	/// </summary>
	public Vector3 GetEmptyNeighborPosition(Vector3 cPos, Vector3 bPos, Vector3 direction, bool noWater)
	{
		while(true)
		{
			int center = GetBlockAtPosition(cPos, bPos, direction, false);
			int centerUp = GetBlockAtPosition(cPos, bPos, direction+Vector3.up, false);
			int centerDown = GetBlockAtPosition(cPos, bPos, direction+Vector3.down, false);
			
			// Mountain at or under the target column ends the search.
			if(center == (int)ETileType.Mountain || centerDown == (int)ETileType.Mountain)
			{
				return Vector3.zero;
			}
			else if(noWater && center == (int)ETileType.Water)
			{
				// On water with noWater set, climbs up to six cells looking for a non-air cell; if
				// all six are air the search fails.
				for(int i = 0; i < 6; i++)
				{
					direction += Vector3.up;
					
					center = GetBlockAtPosition(cPos, bPos, direction, false);
					centerUp = GetBlockAtPosition(cPos, bPos, direction+Vector3.up, false);
					centerDown = GetBlockAtPosition(cPos, bPos, direction+Vector3.down, false);
					
					if(center != (int)ETileType.Air)
						break;
					
					if(i==5)
						return Vector3.zero;
				}
			}
			
			// Solid cell: move up. Air over air: move down. Air over ground with air above: done.
			if(center != (int)ETileType.Air)
				direction += Vector3.up;
			else if(center == (int)ETileType.Air)
			{
				if(centerDown == (int)ETileType.Air)
					direction += Vector3.down;
				else if(centerDown != (int)ETileType.Air && centerUp == (int)ETileType.Air && (centerDown != (int)ETileType.Water || !noWater))
				{
					return direction;
				}
				else if(((centerDown != (int)ETileType.Air && centerUp != (int)ETileType.Air) || centerDown == (int)ETileType.Air || (centerDown == (int)ETileType.Water && noWater)))
					return Vector3.zero;
			}
			
			// Keeps the probe at least one layer away from the bottom and top of the world, so the
			// up and down reads stay in range.
			if(cPos.y + direction.y < 1 || cPos.y + direction.y > worldSize.y-2)
			{
				return Vector3.zero;
			}
		}
	}
	
	/// <summary>
	/// True when any of the eight horizontal neighbours passes WalkableBlock, straight directions
	/// first; the first pass short-circuits.
	/// </summary>
	public bool WalkableNeighbor(Vector3 cPos, Vector3 bPos, bool climbWalls, bool excludeWater, bool workCheck, bool underWater)
	{
		if(WalkableBlock(cPos,bPos, Vector3.left, climbWalls, excludeWater, workCheck, underWater) != -1)
		{
			return true;
		}
		else if(WalkableBlock(cPos,bPos, Vector3.right, climbWalls, excludeWater, workCheck, underWater) != -1)
		{
			return true;
		}
		else if(WalkableBlock(cPos,bPos, Vector3.forward, climbWalls, excludeWater, workCheck, underWater) != -1)
		{
			return true;
		}
		else if(WalkableBlock(cPos,bPos, Vector3.back, climbWalls, excludeWater, workCheck, underWater) != -1)
		{
			return true;
		}
		else if(WalkableBlock(cPos,bPos, Vector3.back+Vector3.left, climbWalls, excludeWater, workCheck, underWater) != -1)
		{
			return true;
		}
		else if(WalkableBlock(cPos,bPos, Vector3.back+Vector3.right, climbWalls, excludeWater, workCheck, underWater) != -1)
		{
			return true;
		}
		else if(WalkableBlock(cPos,bPos, Vector3.forward+Vector3.left, climbWalls, excludeWater, workCheck, underWater) != -1)
		{
			return true;
		}
		else if(WalkableBlock(cPos,bPos, Vector3.forward+Vector3.right, climbWalls, excludeWater, workCheck, underWater) != -1)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// The checked position is normalized across chunks; outside the map the answer is false.
	/// </summary>
	public bool CheckForFarmBlock(Vector3 cPos, Vector3 bPos, Vector3 checkPos)
	{
        int xChunk, yChunk, zChunk, xBlock, yBlock, zBlock;
        if (!normalizeCoordinates(cPos, bPos + checkPos, out xChunk, out yChunk, out zChunk, out xBlock, out yBlock, out zBlock)) {
            return false;
        }
        return chunkArray [xChunk, yChunk, zChunk].blocks [xBlock, yBlock, zBlock].isFarm;
	}
	
	public bool CheckForRoadBlock(Vector3 cPos, Vector3 bPos, Vector3 checkPos)
	{
        int xChunk, yChunk, zChunk, xBlock, yBlock, zBlock;
        if (!normalizeCoordinates(cPos, bPos + checkPos, out xChunk, out yChunk, out zChunk, out xBlock, out yBlock, out zBlock)) {
            return false;
        }
        return chunkArray [xChunk, yChunk, zChunk].blocks [xBlock, yBlock, zBlock].isRoad;
	}

	public bool BlockBeingWorked(Vector3 cPos, Vector3 bPos, Vector3 checkPos)
	{
        int xChunk, yChunk, zChunk, xBlock, yBlock, zBlock;
        if (!normalizeCoordinates(cPos, bPos + checkPos, out xChunk, out yChunk, out zChunk, out xBlock, out yBlock, out zBlock)) {
            return false;
        }
        return chunkArray [xChunk, yChunk, zChunk].blocks [xBlock, yBlock, zBlock].beingWorked;
	}

	/// <summary>
	/// Sets closedNode to the open argument. PathFinding passes true to mark a block as visited and
	/// false to clear the mark.
	/// </summary>
	public void NodeList(Vector3 cPos, Vector3 bPos, bool open)
	{
        int xChunk, yChunk, zChunk, xBlock, yBlock, zBlock;
        if (!normalizeCoordinates(cPos, bPos, out xChunk, out yChunk, out zChunk, out xBlock, out yBlock, out zBlock)) {
            return;
        }

        // The mark is stored in the world block, so WalkableBlock and NodeOnList see it from any
        // caller.
        chunkArray [xChunk, yChunk, zChunk].blocks [xBlock, yBlock, zBlock].closedNode = open;
    }

	/// <summary>
	/// Checks if the block center overlaps any collider (besides the passed ones)
	/// </summary>
	public bool BlockObstructed(Coordinate coord, List<Collider> unitColliders)
	{
		// Layers 8–11 are left out of the sphere test through the inverted mask. The probe is a
		// 0.05 sphere lifted 0.1 above the coordinate's world point.
		LayerMask unitMask = 1 << 8 | 1 << 9 | 1 << 10 | 1 << 11;
		Collider[] objects = Physics.OverlapSphere(coord.world + new Vector3(0, 0.1f, 0), 0.05f, ~(int)unitMask);
		
		if(objects.Length==0)
			return false;

		foreach(var o in objects)
		{		
			// Any hit not in the caller's list blocks the cell, so a unit's own colliders can be
			// passed to stop it blocking itself.
			if(!unitColliders.Contains(o))
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Checks if the block center overlaps any collider
	/// </summary>
	public bool BlockObstructed(Coordinate coord)
	{
		// Same probe as above, with no colliders excused.
		LayerMask unitMask = 1 << 8 | 1 << 9 | 1 << 10 | 1 << 11;
		Collider[] objects = Physics.OverlapSphere(coord.world + new Vector3(0, 0.1f, 0), 0.05f, ~(int)unitMask);

		return objects.Length > 0;
	}

	/// <summary>
	/// Convenience overloads that pass an empty ignore list or a one-element list.
	/// </summary>
	public int WalkableBlock(Vector3 cPos, Vector3 bPos, Vector3 check, bool climbWalls = false, bool cantWalkonWater = false, bool workCheck = false, bool underWater = false)
    {
        return WalkableBlock (cPos, bPos, check, climbWalls, cantWalkonWater, workCheck, underWater, new List<Collider> ());
    }
	public int WalkableBlock(Vector3 cPos, Vector3 bPos, Vector3 check, bool climbWalls, bool cantWalkonWater, bool workCheck, bool underWater, Collider ignoreCollider)
	{
        return WalkableBlock(cPos, bPos, check, climbWalls, cantWalkonWater, workCheck, underWater, new List<Collider>{ignoreCollider});
    }

	/// <summary>
	/// Grades a move from bPos by check. -1 means blocked, 0 a level move, 1 one block up, 2 one
	/// block down, 100 + n a climb n blocks up, and −100 − n a drop onto ground n blocks below.
	/// PathFinding turns these codes into the new node's height.
	/// </summary>
	public int WalkableBlock(Vector3 cPos, Vector3 bPos, Vector3 check, bool climbWalls, bool cantWalkonWater, bool workCheck, bool underWater, List<Collider> ignoreColliders)
	{
		Profiler.BeginSample("WalkableBlock");

		// Wraps the starting block into range one chunk at a time, since PathFinding passes
		// positions relative to its start chunk that can run far past 0–31.
		while(bPos.x < 0)
		{
			cPos.x-=1;
			bPos.x = chunkSize.x+bPos.x;
		}
		while(bPos.x > chunkSize.x-1)
		{
			cPos.x+=1;
			bPos.x = bPos.x-chunkSize.x;
		}
		while(bPos.z < 0)
		{
			cPos.z-=1;
			bPos.z = chunkSize.z+bPos.z;
		}
		while(bPos.z > chunkSize.z-1)
		{
			cPos.z+=1; 
			bPos.z = bPos.z-chunkSize.z;
		}
		
		// Stepping off the outer x or z edge of the world is refused before any block is read.
		if(cPos.x == 0 && bPos.x+check.x < 0)
		{
			Profiler.EndSample();
			return -1;
		} 
		else if(cPos.x == worldSize.x-1 && bPos.x+check.x > chunkSize.x-1)
		{
			Profiler.EndSample();
			return -1;
		}
		else if(cPos.z == 0 && bPos.z+check.z < 0)
		{
			Profiler.EndSample();
			return -1;
		}
		else if(cPos.z == worldSize.z-1 && bPos.z+check.z > chunkSize.z-1)
		{
			Profiler.EndSample();
			return -1;
		} 
		else if(NodeOnList(cPos, bPos, check))
		{
			Profiler.EndSample();
			return -1;
		}
		
		// Six reads around the move: under the walker, the target, two below it and two above it.
		int center = GetBlockAtPosition(cPos, bPos, Vector3.down, false);
		int target = GetBlockAtPosition(cPos, bPos, check, false);
		int targetDown = GetBlockAtPosition(cPos, bPos, check+Vector3.down, false);
		int targetDown2 = GetBlockAtPosition(cPos, bPos, check+Vector3.down+Vector3.down, false);
		int targetUp = GetBlockAtPosition(cPos, bPos, check+Vector3.up, false);
		int targetUp2 = GetBlockAtPosition(cPos, bPos, check+Vector3.up+Vector3.up, false);
		
		// Under water, water counts as air, so the rules below treat the unit as moving through
		// open space.
		if(underWater)
		{
			if(center == (int)ETileType.Water)
				center = (int)ETileType.Air;
			
			if(target == (int)ETileType.Water)
				target = (int)ETileType.Air;
			
			if(targetDown == (int)ETileType.Water)
				targetDown = (int)ETileType.Air;
			
			if(targetDown2 == (int)ETileType.Water)
				targetDown2 = (int)ETileType.Air;
			
			if(targetUp == (int)ETileType.Water)
				targetUp = (int)ETileType.Air;
			
			if(targetUp2 == (int)ETileType.Water)
				targetUp2 = (int)ETileType.Air;
		}
		
		// Water, or air with water directly below, blocks the move unless the unit is under water
		// or the check is for work.
		if(cantWalkonWater && !underWater && !workCheck)
		{
			if(target == (int)ETileType.Water || (target == (int)ETileType.Air && targetDown == (int)ETileType.Water))
			{
				Profiler.EndSample();
				return -1;
			}
		}
		
		// hitBoxCorrector and id 61 count as air for every later rule.
		if(target == (int)ETileType.hitBoxCorrector || target == 61)
			target = (int)ETileType.Air;

		if(targetDown == (int)ETileType.hitBoxCorrector || targetDown == 61)
			targetDown = (int)ETileType.Air;
	
		if(targetDown2 == (int)ETileType.hitBoxCorrector || targetDown2 == 61)
			targetDown2 = (int)ETileType.Air;
		
		if(targetUp == (int)ETileType.hitBoxCorrector || targetUp == 61)
			targetUp = (int)ETileType.Air;
		
		if(targetUp2 == (int)ETileType.hitBoxCorrector || targetUp2 == 61)
			targetUp2 = (int)ETileType.Air;

		// Physical objects at the target block the move unless they are among the ignored
		// colliders.
		if(BlockObstructed(Coordinate.FromChunkBlock(cPos, bPos+check), ignoreColliders))
		{
			Profiler.EndSample();
			return -1;
		}
		
		// cPos + down with the same block means the block one layer below the target, which is
		// where work happens on ground the unit would stand on.
		if(BlockBeingWorked(cPos, bPos, check) || BlockBeingWorked(cPos+Vector3.down, bPos, check))	
		{
			Profiler.EndSample();
			return -1;
		} 
		else if(target == (int)ETileType.Mountain || targetDown == (int)ETileType.Mountain)
		{
			Profiler.EndSample();
			return -1;
		}
		else if(targetUp != (int)ETileType.Air && targetDown != (int)ETileType.Air && target == (int)ETileType.Air)
		{
			Profiler.EndSample();
			return -1;
		}
		else if((target <= (int)ETileType.Slab65 && target >= (int)ETileType.Slab62)
		        ||(targetUp <= (int)ETileType.Slab65 && targetUp >= (int)ETileType.Slab62)
		        ||(targetDown <= (int)ETileType.Slab65 && targetDown >= (int)ETileType.Slab62))
		{
			Profiler.EndSample();
			return -1;
		}
		
		// Diagonal moves may not cut corners: both side cells the move passes between have to be
		// air or hitBoxCorrector.
		bool diagonalMove = false;
		if(Mathf.Abs(check.x) == 1 && Mathf.Abs(check.z) == 1)
		{
			diagonalMove = true;
			
			Vector3 pos1;
			Vector3 pos2;
			
			//going northeast
			if(check.x>0 && check.z > 0)
			{
				//preventing corner cutting
				pos1 = check+Vector3.left;
				pos2 = check+Vector3.back;
				
				int block1 = GetBlockAtPosition(cPos, bPos, pos1, false);
				int block2 = GetBlockAtPosition(cPos, bPos, pos2, false);
				
				if ((block1 != (int)ETileType.Air && block1 != (int)ETileType.hitBoxCorrector)
					|| (block2 != (int)ETileType.Air && block2 != (int)ETileType.hitBoxCorrector))
				{
					Profiler.EndSample();
					return -1;
				}
			}
			//going southwest
			else if(check.x < 0 && check.z < 0)
			{
				pos1 = check+Vector3.right;
				pos2 = check+Vector3.forward;
				
				int block1 = GetBlockAtPosition(cPos, bPos, pos1, false);
				int block2 = GetBlockAtPosition(cPos, bPos, pos2, false);
				
				if ((block1 != (int)ETileType.Air && block1 != (int)ETileType.hitBoxCorrector)
				    || (block2 != (int)ETileType.Air && block2 != (int)ETileType.hitBoxCorrector))
				{
					Profiler.EndSample();
					return -1;
				}
			}
			//going northwest
			else if(check.x > 0 && check.z < 0)
			{
				pos1 = check+Vector3.left;
				pos2 = check+Vector3.forward;
				
				int block1 = GetBlockAtPosition(cPos, bPos, pos1, false);
				int block2 = GetBlockAtPosition(cPos, bPos, pos2, false);
				
				if ((block1 != (int)ETileType.Air && block1 != (int)ETileType.hitBoxCorrector)
				    || (block2 != (int)ETileType.Air && block2 != (int)ETileType.hitBoxCorrector))
				{
					Profiler.EndSample();
					return -1;
				}
			}
			else //going southeast
			{
				pos1 = check+Vector3.right;
				pos2 = check+Vector3.back;
				
				int block1 = GetBlockAtPosition(cPos, bPos, pos1, false);
				int block2 = GetBlockAtPosition(cPos, bPos, pos2, false);
				
				if ((block1 != (int)ETileType.Air && block1 != (int)ETileType.hitBoxCorrector)
				    || (block2 != (int)ETileType.Air && block2 != (int)ETileType.hitBoxCorrector))
				{
					Profiler.EndSample();
					return -1;
				}
			}
		}
		// The target cell is occupied, so the unit can only climb or step up.
		if(target != (int)ETileType.Air) //something blocking
		{
			if(climbWalls)
			{
				// Rises until the target column is air, and fails if the walker's own column is
				// blocked at that height. A wall two blocks high ends with i = 2.
				int i = 0;
				while(target != (int)ETileType.Air)
				{
					i++;
					target = GetBlockAtPosition(cPos, bPos, check+Vector3.up*i, false);
					
					if(GetBlockAtPosition(cPos, bPos, Vector3.up*i, false) != (int)ETileType.Air)
					{
						Profiler.EndSample();
						return -1;
					}
				}
				
				Profiler.EndSample();
				// Example: 102 tells PathFinding to put the node two blocks higher.
				return 100 + i; //number behind means number of blocks moved up
			}
			else if(targetUp != (int)ETileType.Air)
			{
				Profiler.EndSample();
				return -1;
			}
			else if(targetUp2 == (int)ETileType.Air && !NodeOnList(cPos+Vector3.up, bPos, check))
			{
				// A one-block step up needs two clear cells above the target and an unvisited node
				// there. It is refused when the walker stands in water, unless this is a work
				// check.
				if(workCheck || center != (int)ETileType.Water) //Use height gradiant
				{
					Profiler.EndSample();
					return 1;
				}
				else
				{
					Profiler.EndSample ();
					return -1;
				}
			}
			else
			{
				Profiler.EndSample();
				return -1;
			}
		} 
		else if(targetDown == (int)ETileType.Air) //hole beneath target
		{
			// Target and the cell below are air, so the ground is further down.
			if(targetDown2 == (int)ETileType.hitBoxOnly)
			{
				Profiler.EndSample();
				return -1;
			}
			else if(targetDown2 == (int)ETileType.Air)
			{
				// Work checks accept a drop of up to two blocks but return 1, not a down step.
				if(workCheck)//planting, leave jump check out
				{
					// A third air cell below means more than two blocks of height difference.
					if(GetBlockAtPosition(cPos, bPos, check+Vector3.down*3, false) == (int)ETileType.Air)
					{
						Profiler.EndSample();
						return -1; //more than 2 height difference
					}
					
					Profiler.EndSample();
					return 1;
				}
				else if(climbWalls)
				{
					// Counts down to the first non-air cell. Ground three below gives count 3 and
					// −103, and PathFinding lowers the node by 2 so it stands on that ground.
					int count = 0;
					while(target == (int)ETileType.Air)
					{
						check+=Vector3.down;
						target = GetBlockAtPosition(cPos, bPos, check, false);
						
						count ++;
					}
					
					Profiler.EndSample();
					return -100-count;
				}
				else
				{
					Profiler.EndSample();
					return -1;
				}
			} 
			else if((targetDown2 <= (int)ETileType.Slab65 && targetDown2 >= (int)ETileType.Slab62) || (targetDown2 == (int)ETileType.Water) || NodeOnList(cPos+Vector3.down, bPos, check))
			{
				Profiler.EndSample();
				return -1;
			}
			else //ground below
			{
				// A diagonal step down also needs the two side cells one layer lower to be air,
				// the same corner rule applied where the unit lands.
				if(diagonalMove)
				{
					if(check.x > 0)
					{
						if(check.z > 0)
						{
							if((GetBlockAtPosition(cPos+Vector3.down, bPos, check+Vector3.left, false) != (int)ETileType.Air) ||  (GetBlockAtPosition(cPos+Vector3.down, bPos, check+Vector3.back, false) != (int)ETileType.Air))
							{
								Profiler.EndSample();
								return -1; //cutout
							}
						}
						else
						{
							if((GetBlockAtPosition(cPos+Vector3.down, bPos, check+Vector3.left, false) != (int)ETileType.Air) ||  (GetBlockAtPosition(cPos+Vector3.down, bPos, check+Vector3.forward, false) != (int)ETileType.Air))
							{
								Profiler.EndSample();
								return -1; //cutout
							}
						}
					}
					else
					{
						if(check.z > 0)
						{
							if((GetBlockAtPosition(cPos+Vector3.down, bPos, check+Vector3.right, false) != (int)ETileType.Air) ||  (GetBlockAtPosition(cPos+Vector3.down, bPos, check+Vector3.back, false) != (int)ETileType.Air))
							{
								Profiler.EndSample();
								return -1; //cutout
							}
						}
						else
						{
							if((GetBlockAtPosition(cPos+Vector3.down, bPos, check+Vector3.right, false) != (int)ETileType.Air) ||  (GetBlockAtPosition(cPos+Vector3.down, bPos, check+Vector3.forward, false) != (int)ETileType.Air))
							{
								Profiler.EndSample();
								return -1; //cutout
							}
						}
					}
					Profiler.EndSample();
					// Both the diagonal and straight step down return 2; PathFinding lowers the
					// node one block.
					return 2;
				}
				Profiler.EndSample();
				return 2;
			}
		}
		Profiler.EndSample();
		// Target is air with ground right under it: a level move.
		return 0;
	}
	
	public bool NodeOnList(Vector3 cPos, Vector3 bPos, Vector3 checkPos)
	{
        int xChunk, yChunk, zChunk, xBlock, yBlock, zBlock;
        if (!normalizeCoordinates(cPos, bPos + checkPos, out xChunk, out yChunk, out zChunk, out xBlock, out yBlock, out zBlock)) {
            // Positions outside the map count as already visited, so the search never expands past
            // the world.
            return true;
        }
        return chunkArray [xChunk, yChunk, zChunk].blocks [xBlock, yBlock, zBlock].closedNode;
    }
	
	/// <summary>
	/// Returns the block at bPos + checkPos, or the Stone id outside the map. With blockOnTop it
	/// climbs the column while the next cell up is non-air and returns the last cell reached, so
	/// the result is Air only when the start cell and the one above it are both air.
	/// </summary>
	public int GetBlockAtPosition(Vector3 cPos, Vector3 bPos, Vector3 checkPos = default(Vector3), bool blockOnTop = false)
	{
        int xChunk, yChunk, zChunk, xBlock, yBlock, zBlock;
        if (!normalizeCoordinates(cPos, bPos + checkPos, out xChunk, out yChunk, out zChunk, out xBlock, out yBlock, out zBlock)) {
            return BlockProperties.BlockStone.getID();
        }

        int type = chunkArray [xChunk, yChunk, zChunk].blocks [xBlock, yBlock, zBlock].blockType;

        // At the top of the world the next read throws; the catch keeps the type already read,
        // which is the top cell.
        try {
            int iy = 0;
            while (blockOnTop) {
                type = chunkArray [xChunk, yChunk + iy, zChunk].blocks [xBlock, yBlock, zBlock].blockType;
                int nextType = chunkArray [xChunk, yChunk + iy + 1, zChunk].blocks [xBlock, yBlock, zBlock].blockType;

                if (nextType == (int)ETileType.Air) {
                    blockOnTop = false;
                }

                iy++;
            }
        } catch {
		}
		
		return type;
    }
	
	public void CreateObj(Vector3 pos, int chunk_x, int chunk_y, int chunk_z, int x, int y, int z, int val)
	{
		// Objects sit at the centre of their block in x and z and at the block's floor in y;
		// GetObjAtPosition and RemoveObj search for exactly this local position.
		pos.x += voxelSize/2;
		pos.z += voxelSize/2;
		Transform transformObj = null;
		
		if(val == (int)ETileType.fence_post)
		{
			transformObj = Instantiate(fence, Vector3.zero, Quaternion.identity) as Transform;
			transformObj.GetComponent<Fence>().chunkPos = new Vector3(chunk_x, chunk_y, chunk_z);
			transformObj.GetComponent<Fence>().blockPos = new Vector3(x,y,z);
		}
		else if(val == (int)ETileType.minetracks || val == (int)ETileType.curved_minetracks)
		{
			transformObj = Instantiate(minetracks, Vector3.zero, Quaternion.identity) as Transform;
			transformObj.GetComponent<Minetrack>().chunkPos = new Vector3(chunk_x, chunk_y, chunk_z);
			transformObj.GetComponent<Minetrack>().blockPos = new Vector3(x,y,z);
		}
		else if(val == (int)ETileType.Scaffolding)
		{
			transformObj = Instantiate(scaffolding, Vector3.zero, Quaternion.identity) as Transform;
			transformObj.GetComponent<Scaffolding>().chunkPos = new Vector3(chunk_x, chunk_y, chunk_z);
			transformObj.GetComponent<Scaffolding>().blockPos = new Vector3(x,y,z);
		}
		else if(val == (int)ETileType.HalfWheat)
		{
			transformObj = Instantiate(halfWheat, Vector3.zero, Quaternion.identity) as Transform;
		}
		else if(val == (int)ETileType.Wheat)
		{
			transformObj = Instantiate(fullWheat, Vector3.zero, Quaternion.identity) as Transform;
		}
		else if(val == (int)ETileType.HalfPotato)
		{
			transformObj = Instantiate(halfPotato, Vector3.zero, Quaternion.identity) as Transform;
		}
		else if(val == (int)ETileType.Potato)
		{
			transformObj = Instantiate(fullPotato, Vector3.zero, Quaternion.identity) as Transform;
		}
		else if(val == (int)ETileType.HalfTurnip)
		{
			transformObj = Instantiate(halfTurnip, Vector3.zero, Quaternion.identity) as Transform;
		}
		else if(val == (int)ETileType.Turnip)
		{
			transformObj = Instantiate(fullTurnip, Vector3.zero, Quaternion.identity) as Transform;
		}
		else if(val == (int)ETileType.HalfPumpkin)
		{
			transformObj = Instantiate(halfPumpkin, Vector3.zero, Quaternion.identity) as Transform;
		}
		else if(val == (int)ETileType.Pumpkin)
		{
			transformObj = Instantiate(fullPumpkin, Vector3.zero, Quaternion.identity) as Transform;
		}
		else if(val == (int)ETileType.HalfFlax)
		{
			transformObj = Instantiate(halfFlax, Vector3.zero, Quaternion.identity) as Transform;
		}
		else if(val == (int)ETileType.Flax)
		{
			transformObj = Instantiate(fullFlax, Vector3.zero, Quaternion.identity) as Transform;
		}
		else if(val == (int)ETileType.HalfCarrot)
		{
			transformObj = Instantiate(halfCarrot, Vector3.zero, Quaternion.identity) as Transform;
		}
		else if(val == (int)ETileType.Carrot)
		{
			transformObj = Instantiate(fullCarrot, Vector3.zero, Quaternion.identity) as Transform;
		}
		else if(val == (int)ETileType.HalfCorn)
		{
			transformObj = Instantiate(halfCorn, Vector3.zero, Quaternion.identity) as Transform;
		}
		else if(val == (int)ETileType.Corn)
		{
			transformObj = Instantiate(fullCorn, Vector3.zero, Quaternion.identity) as Transform;
		}
		else if(val == (int)ETileType.HalfCotton)
		{
			transformObj = Instantiate(halfCotton, Vector3.zero, Quaternion.identity) as Transform;
		}
		else if(val == (int)ETileType.Cotton)
		{
			transformObj = Instantiate(fullCotton, Vector3.zero, Quaternion.identity) as Transform;
		}
		
		// Crops, the id range Cotton..HalfWheat, get a random turn of 0, 90, 180 or 270 degrees.
		if(val >= (int)ETileType.Cotton && val <= (int)ETileType.HalfWheat)
		{
			transformObj.Rotate(new Vector3(0, 90*UnityEngine.Random.Range(0, 4), 0));
		}
		
		// Objects are listed in the chunk's childObjects as well as parented to it, and the
		// lookups search that list.
		chunkArray[chunk_x,chunk_y, chunk_z].childObjects.Add(transformObj);
		transformObj.parent = chunkArray[chunk_x,chunk_y,chunk_z].chunkObj.transform;
		transformObj.localPosition = pos;
	}
	
	public Transform GetObjAtPosition(Vector3 cPos, Vector3 bPos, Vector3 checkPos)
	{
        int xChunk, yChunk, zChunk, xBlock, yBlock, zBlock;
        if (!normalizeCoordinates(cPos, bPos + checkPos, out xChunk, out yChunk, out zChunk, out xBlock, out yBlock, out zBlock)) {
            return null;
        }

        // Must match the position CreateObj gives; Unity's Vector3 equality tolerates tiny float
        // differences, so the match holds after rounding noise.
        Vector3 compareValue = new Vector3 ((xBlock + 0.5f) * voxelSize, yBlock * voxelSize, (zBlock + 0.5f) * voxelSize);
        foreach (Transform child in chunkArray[xChunk, yChunk, zChunk].childObjects) {
            if (child.localPosition == compareValue) {
                return child;
            }
        }

		return null;
	}
	
	/// <summary>
	/// Destroys the object of a crop, fence, track or scaffolding type in that block. With fire
	/// set, a farm block there is switched to hitBoxOnly through DesignManager.
	/// </summary>
	public void RemoveObj(int chunk_x, int chunk_y, int chunk_z, int x, int y, int z, int val, bool fire)
	{
		// Same centre-of-block position that CreateObj assigns.
		Vector3 compareValue = new Vector3(x*voxelSize, y*voxelSize, z*voxelSize);
		compareValue.x+= voxelSize/2;
		compareValue.z+= voxelSize/2;
		
		if(val >= (int)ETileType.Cotton && val <= (int)ETileType.HalfWheat
		   || val == (int)ETileType.fence_post || val == (int)ETileType.minetracks || val == (int)ETileType.curved_minetracks || val == (int)ETileType.Scaffolding)
		{
			// Every child at that position is destroyed and removed from the list.
			for(int i = 0; i < chunkArray[chunk_x,chunk_y,chunk_z].childObjects.Count; i++)
			{
				if(chunkArray[chunk_x,chunk_y,chunk_z].childObjects[i].localPosition == compareValue)
				{
					Destroy(chunkArray[chunk_x,chunk_y,chunk_z].childObjects[i].gameObject);
					chunkArray[chunk_x,chunk_y,chunk_z].childObjects.RemoveAt(i);
				}
			}
		}
		if(fire)
		{
			if(CheckForFarmBlock(new Vector3(chunk_x, chunk_y, chunk_z), new Vector3(x, y, z), new Vector3(0, 0, 0)))
			{
				AManager<DesignManager>.getInstance().ChangeFarmState(new Vector3(chunk_x, chunk_y, chunk_z), new Vector3(x, y, z), (int)ETileType.hitBoxOnly);
			}
		}
	}
	
	/// <summary>
	/// Turns a full-stone chunk into explicit blocks so it can be dug and meshed normally. Each
	/// column may get magma (1 in 500, layers below 8), Dark (3 in 500, below 24) or ore; any block
	/// that rolls nothing keeps its stored type.
	/// </summary>
	public void BreakFullStone(Vector3 cPos)
	{
		
		for(int x = 0; x < chunkSize.x; x++)
		{
			for(int z = 0; z < chunkSize.z; z++)
			{
				int rand = UnityEngine.Random.Range(0, 500);
				
				if(rand < 1 && cPos.y < 8)
				{
					chunkArray[(int)cPos.x,(int)cPos.y,(int)cPos.z].blocks[x, 0, z].blockType = (int)ETileType.MagmaBlock;
				}
				rand = UnityEngine.Random.Range(0, 500);
				
				if(rand < 3 && cPos.y < 24)
				{
					chunkArray[(int)cPos.x,(int)cPos.y,(int)cPos.z].blocks[x, 0, z].blockType = (int)ETileType.Dark;
				}
				
				
				// Ore chances here are out of 100, while generation rolls out of 200 and 150, so
				// the same settings give richer ore in broken-open stone.
				rand = UnityEngine.Random.Range(0, 100);

				if(rand < AManager<WorldManager>.getInstance().mineralIron)
				{
					chunkArray[(int)cPos.x,(int)cPos.y,(int)cPos.z].blocks[x, 0, z].blockType = (int)ETileType.OreIron;
				}

				rand = UnityEngine.Random.Range(0, 100);
				
				if(rand < AManager<WorldManager>.getInstance().mineralTin)
				{
					chunkArray[(int)cPos.x,(int)cPos.y,(int)cPos.z].blocks[x, 0, z].blockType = (int)ETileType.OreTin;
				}
				rand = UnityEngine.Random.Range(0, 100);
				
				if(rand < AManager<WorldManager>.getInstance().mineralCopper)
				{
					chunkArray[(int)cPos.x,(int)cPos.y,(int)cPos.z].blocks[x, 0, z].blockType = (int)ETileType.OreCopper;
				}
				
				rand = UnityEngine.Random.Range(0, 100);

				if(rand < AManager<WorldManager>.getInstance().mineralCoal)
				{
					chunkArray[(int)cPos.x,(int)cPos.y,(int)cPos.z].blocks[x, 0, z].blockType = (int)ETileType.OreCoal;
				}
			}
		}
		// Clearing the flag makes the next rebuild mesh the chunk's real blocks instead of the
		// shared stone mesh.
		chunkArray[(int)cPos.x,(int)cPos.y,(int)cPos.z].fullStone = false;
	}
	
	/// <summary>
	/// Subtracts damage from the block's HP. While HP stays above zero it stores the new value and
	/// returns null. Otherwise it replaces the block through SetBlock and returns the old
	/// BlockProperties, with hp set to 0.
	/// </summary>
	public BlockProperties DamageBlock(Coordinate cood,  float damage, out float hp)
	{
		// Do not! Do not do any fancy re-calculationas of the positions. We already calculate these everywhere else and construct a Coordinate through a
		// function that has many overloads and all of these convert the other forms into this.

		ChunkData chunk = chunkArray [cood.chunk.x, cood.chunk.y, cood.chunk.z];

		hp = chunk.blocks [cood.block.x, cood.block.y, cood.block.z].blockHP - damage;

		if (hp > 0)
		{
			chunk.blocks [cood.block.x, cood.block.y, cood.block.z].blockHP = hp;
			return null;
		}

		hp = 0;

		BlockProperties old = BlockProperties.blocks[chunk.blocks [cood.block.x, cood.block.y, cood.block.z].blockType];

		// A broken block next to water becomes water and is registered with WaterManager;
		// otherwise it becomes air.
		if (BlockTouchingWater((Vector3)cood.chunk, (Vector3)cood.block))
		{
			Debug.Log("Block touching Water");
			waterChunk.GetComponent<WaterManager>().AddWaterBlock((Vector3)cood.chunk, (Vector3)cood.block, true, false);
			SetBlock(cood.chunk, cood.block, BlockProperties.BlockWater);
		}
		else
		{
			SetBlock(cood.chunk, cood.block, BlockProperties.BlockAir);
		}

		return old;
	}


	/// <summary>
	/// Damages a block.
	/// </summary>
	/// <returns>The damaged Block ID, if broken, 0 if not broken, -1 on error.</returns>
	/// <param name="cPos">Cpo.</param>
	/// <param name="bPos">B position.</param>
	/// <param name="targetPos">Target position.</param>
	/// <param name="damage">Damage.</param>
	public int DamageBlock(Vector3 cPos, Vector3 bPos, Vector3 targetPos, float damage)
	{
        // The normalized target only decides whether the call goes on; the block damaged is the
        // one at cPos and bPos as passed.
        int chunkX, chunkY, chunkZ, blockX, blockY, blockZ;
        if (!normalizeCoordinates(cPos, bPos + targetPos, out chunkX, out chunkY, out chunkZ, out blockX, out blockY, out blockZ)) {
            return 0;
        }

        chunkX = (int)cPos.x;
        chunkY = (int)cPos.y;
        chunkZ = (int)cPos.z;
        blockX = (int)bPos.x;
        blockY = (int)bPos.y;
        blockZ = (int)bPos.z;

        int broken = 0;
		
		// A full-stone chunk is broken open first so the block about to be damaged has a real
		// type.
		if(chunkArray[chunkX,chunkY,chunkZ].fullStone)
		{
			BreakFullStone(cPos);
		}
		
		// Returns -1 for air, 0 while the block holds or when the target lies outside the map, and
		// a value from the switch below once it breaks. Example: HP 5 with damage 3 returns 0, and
		// a second hit of 3 breaks the block.
		int initialtype = chunkArray[chunkX,chunkY,chunkZ].blocks[blockX,blockY,blockZ].blockType;
		
		if(initialtype != (int)ETileType.Air)
		{
			chunkArray[chunkX,chunkY,chunkZ].blocks[blockX,blockY,blockZ].blockHP-= damage;
			
			//Block break happens here
			
			if(chunkArray[chunkX,chunkY,chunkZ].blocks[blockX,blockY,blockZ].blockHP <= 0)
			{
				// Types below Air have a scene object that has to be destroyed along with the
				// block.
				if(initialtype < (int)ETileType.Air)
				{
					RemoveObj(chunkX, chunkY, chunkZ, blockX, blockY, blockZ, initialtype, damage == 9999); //9999 = fire!
				}
				
				// Maps the broken type to the value returned. Ids from OreCoal to MagmaBlock
				// return themselves, crops return 1, and types not listed keep 0.
				switch(initialtype)
				{
					case (int)ETileType.Grass:		broken = 1;		break;
					case (int)ETileType.Shrub:		broken = 1;		break;
					case 3:							broken = 1;		break;
					case 4:							broken = 1;		break;
					case (int)ETileType.Dirt:		broken = 1;		break;
					case (int)ETileType.Sand:		broken = 4;		break;
					case 7:							broken = 1;		break;
					case (int)ETileType.Stone:		broken = 8;		break;
					case (int)ETileType.Granite:	broken = 8;		break;
					case 11:						broken = 1;		break;
					case 12:						broken = 1;		break;
					case 13:						broken = 45;	break;
					case 14:						broken = 46;	break;
					case 15:						broken = 47;	break;
					case 16:						broken = 48;	break;
					case 17:						broken = 49;	break;
					case 18:						broken = 44;	break;
					case 19:						broken = 5;		break;
					case 20:						broken = 2;		break;
					case 21:						broken = 26;	break;
					case 22:						broken = 26;	break;
					case 23:						broken = 27;	break;
					case 24:						broken = 24;	break;
					case 25:						broken = 25;	break;
					case 26:						broken = 30;	break;
					case 27:						broken = 27;	break;
					case 28:						broken = 50;	break;
					case 29:						broken = 51;	break;
					case 30:						broken = 52;	break;
					case 31:						broken = 53;	break;
					case 40:						broken = 1;		break;
					case 60:						broken = 133;	break;
					case 75:
					case 76:						broken = 127;	break;
					default:
						if(initialtype >= (int)ETileType.Cotton && initialtype <= (int)ETileType.HalfWheat)
							broken = 1;
						else if(initialtype >= (int)ETileType.OreCoal && initialtype <= (int)ETileType.MagmaBlock)
							broken = initialtype;
						else if(initialtype == (int)ETileType.minetracks || initialtype == (int)ETileType.curved_minetracks)
							broken = 127;
						else if(initialtype == (int)ETileType.Scaffolding)
							broken = 133;
						break;
				}
				
				// The replacement is air, or water when a side or the top touches water, as in the
				// Coordinate overload.
				BlockProperties blockTouchingWater = BlockProperties.BlockAir;
				
				if(BlockTouchingWater(new Vector3(chunkX,chunkY,chunkZ), new Vector3(blockX,blockY,blockZ)))
				{
					Debug.Log("Block touching Water");
					blockTouchingWater = BlockProperties.BlockWater;
					waterChunk.GetComponent<WaterManager>().AddWaterBlock(new Vector3(chunkX,chunkY,chunkZ),new Vector3(blockX,blockY,blockZ), true, false);
				}
				
				SetBlock(chunkX, chunkY, chunkZ, blockX, blockY, blockZ, blockTouchingWater);
			}
			else
			{
				broken = 0;
			}
		}
		else
			broken = -1;

        return broken;
	}

	/// <summary>
	/// Wraps the int coordinates into Vector3i and defers to the overload below.
	/// </summary>
	public bool SetBlock(int chunk_x, int chunk_y, int chunk_z, int x, int y, int z, BlockProperties newBlock)
	{
		return SetBlock(new Vector3i(chunk_x, chunk_y, chunk_z), new Vector3i(x, y, z), newBlock);
	}

	/// <summary>
	/// Writes a block by BlockProperties and returns false when the position is outside the map.
	/// Event handlers may swap the new block before it is written, and the chunk plus any chunk
	/// sharing the changed face are queued for rebuild.
	/// </summary>
	public bool SetBlock(Vector3i chunk, Vector3i block, BlockProperties newBlock)
	{
		int xChunk, yChunk, zChunk, xBlock, yBlock, zBlock;
		if (!normalizeCoordinates((Vector3)chunk, (Vector3)block, out xChunk, out yChunk, out zChunk, out xBlock, out yBlock, out zBlock))
		{
			return false;
		}

		ChunkData chunkData = chunkArray [xChunk, yChunk, zChunk];

		BlockProperties oldBlock = null;

		// Negative ids have no BlockProperties entry, so the old block is reported as null.
		if (chunkData.blocks [xBlock, yBlock, zBlock].blockType >= 0)
		{
			oldBlock = BlockProperties.blocks[chunkData.blocks [xBlock, yBlock, zBlock].blockType];
		}

		EventBlockSet eventChange = new EventBlockSet(Coordinate.FromChunkBlock(chunk, block), oldBlock, newBlock);
		EventManager.getInstance().Invoke(eventChange);

		// Whatever EventBlockSet handlers put into newBlock is what gets stored.
		newBlock = eventChange.newBlock;

		// A water block that is overwritten is first removed from WaterManager's set.
		if (oldBlock == BlockProperties.BlockWater) {
			waterChunk.GetComponent<WaterManager>().RemoveWaterBlock(new Vector3(xChunk,yChunk,zChunk), new Vector3(xBlock,yBlock,zBlock));
		}

		// Any write clears fullAir, so the chunk is meshed even if the new block is air.
		chunkData.fullAir = false;

		chunkData.blocks [xBlock, yBlock, zBlock].blockType = newBlock.getID();
		chunkData.blocks [xBlock, yBlock, zBlock].blockHP = newBlock.getDurability();

		// Rebuilds are queued, not run, so several edits to one chunk in a frame can share a
		// LateUpdate pass.
		slabUpdateQueue.Enqueue(new Vector3(xChunk,yChunk,zChunk));

		//rebuild neighbours
		if(xBlock == 0 && xChunk > 0)
		{
			// A block on a chunk's x or z border also changes the neighbouring chunk's visible
			// faces. A full-stone neighbour is opened with BreakFullStone when the new block is
			// transparent, since its hidden faces become visible.
			Vector3 adjChunk = new Vector3(xChunk - 1,yChunk,zChunk);
			if(chunkArray[(int)adjChunk.x,(int)adjChunk.y,(int)adjChunk.z].fullStone && newBlock.isTransparent())
			{
				BreakFullStone(adjChunk);
			}
			slabUpdateQueue.Enqueue(adjChunk);
		}

		if(xBlock == chunkSize.x-1 && xChunk < worldSize.x-1)
		{
			Vector3 adjChunk = new Vector3(xChunk+1,yChunk,zChunk);
			if(chunkArray[(int)adjChunk.x,(int)adjChunk.y,(int)adjChunk.z].fullStone && newBlock.isTransparent())
			{
				BreakFullStone(adjChunk);
			}
			slabUpdateQueue.Enqueue(adjChunk);
		}

		if(zBlock == 0 && zChunk > 0)
		{
			Vector3 adjChunk = new Vector3(xChunk,yChunk,zChunk - 1);
			if(chunkArray[(int)adjChunk.x,(int)adjChunk.y,(int)adjChunk.z].fullStone && newBlock.isTransparent())
			{
				BreakFullStone(adjChunk);
			}
			slabUpdateQueue.Enqueue(adjChunk);
		}

		if(zBlock == chunkSize.z-1 && zChunk < worldSize.z-1)
		{
			Vector3 adjChunk = new Vector3(xChunk,yChunk,zChunk+1);
			if(chunkArray[(int)adjChunk.x,(int)adjChunk.y,(int)adjChunk.z].fullStone && newBlock.isTransparent())
			{
				BreakFullStone(adjChunk);
			}
			slabUpdateQueue.Enqueue(adjChunk);
		}

		if(yChunk > 0)
		{
			// Layers above and below are always queued, because each chunk is one block layer
			// thick.
			Vector3 adjChunk = new Vector3(xChunk,yChunk-1,zChunk);
			if(chunkArray[(int)adjChunk.x,(int)adjChunk.y,(int)adjChunk.z].fullStone && newBlock.isTransparent())
			{
				BreakFullStone(adjChunk);
			}
			slabUpdateQueue.Enqueue(adjChunk);
		}

		if(yChunk < worldSize.y-1)
		{
			Vector3 adjChunk = new Vector3(xChunk,yChunk+1,zChunk);
			if(chunkArray[(int)adjChunk.x,(int)adjChunk.y,(int)adjChunk.z].fullStone && newBlock.isTransparent())
			{
				BreakFullStone(adjChunk);
			}
			slabUpdateQueue.Enqueue(adjChunk);
		}

		return true;
	}

	/// <summary>
	/// Replaces a block in the chunkArray.
	/// Warning: this method does inner adjustments and isn't just a replace.
	/// </summary>
	/// <param name="chunkPos">chunk Position.</param>
	/// <param name="blockPos">block Position.</param>
	/// <param name="tile">Block Type.</param>
	/// <param name="rebuild">Rebuild mesh.</param>
	/// <param name="rebuildAdjacent">Rebuild the mesh of all blocks next to the changed block</param>
	public void AddBlock(Vector3 chunkPos, Vector3 blockPos, int tile, bool rebuild = true, bool rebuildAdjacent = false)
	{ 

		// Four object ids are mapped to block ids before the table lookup.
		if(tile == (int)ETileType.fence_post)
		{
			tile = 19;
		}
		
		if(tile == (int)ETileType.Scaffolding)
		{
			tile = 60;
		}
		
		if(tile == (int)ETileType.minetracks)
		{
			tile = 75;
		}
		if(tile == (int)ETileType.curved_minetracks)
		{
			tile = 76;
		}

		// Every path inside the try returns, so the code after the catch runs only when something
		// in the try throws, such as an index outside BlockProperties.blocks.
		try
		{
			BlockProperties prop = null;

			if(tile >= 0)
			{
				prop = BlockProperties.blocks[tile];
			}

			// if its a property we don't have, keep on going to not break a lot.
			if(prop != null)
			{
				// A known block with a rebuild asked for goes through SetBlock, with its event,
				// water handling and queued rebuilds.
				if (rebuild || rebuildAdjacent)
				{
					SetBlock((Vector3i)chunkPos, (Vector3i)blockPos, prop);
					return;
				}
			}


			// re-calculate the positions if everything's inside this chunk we're done.
			int xBlock = (int)blockPos.x;
			int yBlock = (int)blockPos.y;
			int zBlock = (int)blockPos.z;

			int xChunk = (int)chunkPos.x;
			int yChunk = (int)chunkPos.y;
			int zChunk = (int)chunkPos.z;

			// Otherwise the id is written raw: no HP, no event and no rebuild. The coordinates are
			// wrapped with a fixed 32, as in GetBlockAt.
			while(xBlock >= 32)
			{
				xBlock -= 32;
				xChunk++;
			}

			while(xBlock < 0)
			{
				xBlock += 32;
				xChunk--;
			}

			if(xChunk < 0 || xChunk >= worldSize.x)
				return;

			while(zBlock >= 32)
			{
				zBlock -= 32;
				zChunk++;
			}

			while(zBlock < 0)
			{
				zBlock += 32;
				zChunk--;
			}

			if(zChunk < 0 || zChunk >= worldSize.z)
				return;

			yChunk += yBlock;
			yBlock = 0;

			if(yChunk < 0 || yChunk >= worldSize.y)
				return;

			// The chunk position as passed must also lie inside the world in x and z, whatever the
			// wrapped values are.
			if (chunkPos.x < 0 || chunkPos.z < 0 || chunkPos.x > worldSize.x - 1 || chunkPos.z > worldSize.z - 1)
				return;

			chunkArray[xChunk,yChunk,zChunk].blocks[xBlock,yBlock,zBlock].blockType = tile;

			chunkArray [xChunk, yChunk, zChunk].fullAir = false;
			return;
		}
		catch(Exception)
		{
		}

		// Fallback after an exception: wraps by a single chunk, writes the tile with a fixed HP,
		// rebuilds meshes at once and creates the scene object for object ids.
		if(blockPos.x  < 0)
		{
			blockPos.x += chunkSize.x;
			chunkPos.x--;
		}
		else if(blockPos.x  > chunkSize.x-1)
		{
			blockPos.x -= chunkSize.x;
			chunkPos.x++;
		}

		if(blockPos.z < 0)
		{
			blockPos.z += chunkSize.z;
			chunkPos.z--;
		}
		else if(blockPos.z > chunkSize.z-1)
		{
			blockPos.z -= chunkSize.z;
			chunkPos.z++;
		}

		// Any nonzero block y is moved into the chunk layer, as elsewhere.
		if(blockPos.y < 0)
		{
			
			chunkPos.y += blockPos.y;
			blockPos.y = 0;
		}

		if(blockPos.y > 0)
		{
			
			chunkPos.y += blockPos.y;
			blockPos.y = 0;
		}

		if(chunkPos.x < 0 || chunkPos.z < 0 || chunkPos.x > worldSize.x-1 || chunkPos.z < 0)
			return;

		// One grass block in ten becomes Shrub.
		if(tile == (int)ETileType.Grass && UnityEngine.Random.Range(0, 10) == 1)
			tile = (int)ETileType.Shrub;

		// Water being overwritten is removed from WaterManager before the write.
		if(chunkArray[(int)chunkPos.x,(int)chunkPos.y,(int)chunkPos.z].blocks[Mathf.RoundToInt(blockPos.x),Mathf.RoundToInt(blockPos.y), Mathf.RoundToInt(blockPos.z)].blockType == (int)ETileType.Water)
		{
			waterChunk.GetComponent<WaterManager>().RemoveWaterBlock(chunkPos,blockPos);
		}
		chunkArray[(int)chunkPos.x,(int)chunkPos.y,(int)chunkPos.z].blocks[Mathf.RoundToInt(blockPos.x),Mathf.RoundToInt(blockPos.y), Mathf.RoundToInt(blockPos.z)].blockType = tile;

		if(chunkArray[(int)chunkPos.x,(int)chunkPos.y,(int)chunkPos.z].fullAir)
			chunkArray[(int)chunkPos.x,(int)chunkPos.y,(int)chunkPos.z].fullAir = false;

		// Tiles 13–17 get HP 20; everything else gets 5.
		if(tile > 12 && tile < 18)
		{
			chunkArray[(int)chunkPos.x,(int)chunkPos.y,(int)chunkPos.z].blocks[Mathf.RoundToInt(blockPos.x),Mathf.RoundToInt(blockPos.y), Mathf.RoundToInt(blockPos.z)].blockHP = 20f;
		}
		else
		{
			chunkArray[(int)chunkPos.x,(int)chunkPos.y,(int)chunkPos.z].blocks[Mathf.RoundToInt(blockPos.x),Mathf.RoundToInt(blockPos.y), Mathf.RoundToInt(blockPos.z)].blockHP = 5f;
		}
		
		// Unlike SetBlock, these rebuilds run immediately instead of being queued.
		if(rebuild == true)
		{
			CreateMeshBlocks(true, (int)chunkPos.x,(int)chunkPos.y,(int)chunkPos.z);
			if(rebuildAdjacent)
			{
				if(blockPos.x == 0)
				{
					if(chunkPos.x > 0)
						CreateMeshBlocks(true, (int)chunkPos.x-1,(int)chunkPos.y,(int)chunkPos.z); 
				}
				if(blockPos.x == chunkSize.x-1)
				{
					if(chunkPos.x < worldSize.x-1)
						CreateMeshBlocks(true, (int)chunkPos.x+1,(int)chunkPos.y,(int)chunkPos.z); 
				}
				if(blockPos.z == 0)
				{
					if(chunkPos.z > 0)
						CreateMeshBlocks(true, (int)chunkPos.x,(int)chunkPos.y,(int)chunkPos.z-1); 
				}
				if(blockPos.z == chunkSize.z-1)
				{
					if(chunkPos.z < worldSize.z-1)
						CreateMeshBlocks(true, (int)chunkPos.x,(int)chunkPos.y,(int)chunkPos.z+1); 
				}
				// The layer above or below is rebuilt only when its block at the same x and z has
				// an id above Air.
				if(chunkPos.y < worldSize.y-1)
				{
					if(chunkArray[(int)chunkPos.x,(int)chunkPos.y+1,(int)chunkPos.z].blocks[Mathf.RoundToInt(blockPos.x),Mathf.RoundToInt(blockPos.y),Mathf.RoundToInt(blockPos.z)].blockType > (int)ETileType.Air)
						CreateMeshBlocks(true, (int)chunkPos.x,(int)chunkPos.y+1,(int)chunkPos.z);
				}
				
				if(chunkPos.y > 0)
				{
					if(chunkArray[(int)chunkPos.x,(int)chunkPos.y-1,(int)chunkPos.z].blocks[Mathf.RoundToInt(blockPos.x),Mathf.RoundToInt(blockPos.y),Mathf.RoundToInt(blockPos.z)].blockType > (int)ETileType.Air)
						CreateMeshBlocks(true, (int)chunkPos.x,(int)chunkPos.y-1,(int)chunkPos.z); 
				}
			}
		}
		
		// Ids below Air and above −90 have a scene object, placed at the block's corner; CreateObj
		// then centres it.
		if(tile < (int)ETileType.Air && tile > -90)
		{
			Vector3 blockPosition = new Vector3(blockPos.x*voxelSize, blockPos.y*voxelSize, blockPos.z*voxelSize);	
			CreateObj(blockPosition,(int)chunkPos.x,(int)chunkPos.y,(int)chunkPos.z,Mathf.RoundToInt(blockPos.x),Mathf.RoundToInt(blockPos.y), Mathf.RoundToInt(blockPos.z), tile);
		}
	}

	/// <summary>
	/// Straight-line distance between two block centres, using a fixed 0.2 block size and 0.1
	/// half-size instead of voxelSize.
	/// </summary>
	public float GetDistance(Vector3 chunk1, Vector3 block1, Vector3 chunk2, Vector3 block2)
	{
		Vector3 pos1 = chunkArray[(int)chunk1.x, (int)chunk1.y, (int)chunk1.z].chunkObj.transform.position;
		pos1 += new Vector3(block1.x*0.2f+0.1f, block1.y*0.2f+0.1f, block1.z*0.2f+0.1f);
		
		Vector3 pos2 = chunkArray[(int)chunk2.x, (int)chunk2.y, (int)chunk2.z].chunkObj.transform.position;
		pos2 += new Vector3(block2.x*0.2f+0.1f, block2.y*0.2f+0.1f, block2.z*0.2f+0.1f);
		
		return Vector3.Distance(pos1, pos2);
	}
	
	/// <summary>
	/// World-space centre of a block: chunk corner plus half a voxel past the block's offset on
	/// every axis.
	/// </summary>
	public Vector3 GetWorldPosition(Vector3 chunkPos, Vector3 blockPos)
	{
		Vector3 returnPos;
		returnPos.x = chunkArray[(int)chunkPos.x,(int)chunkPos.y,(int)chunkPos.z].chunkObj.transform.position.x + blockPos.x * voxelSize + voxelSize/2;
		returnPos.y = chunkArray[(int)chunkPos.x,(int)chunkPos.y,(int)chunkPos.z].chunkObj.transform.position.y + blockPos.y * voxelSize + voxelSize/2;
		returnPos.z = chunkArray[(int)chunkPos.x,(int)chunkPos.y,(int)chunkPos.z].chunkObj.transform.position.z + blockPos.z * voxelSize + voxelSize/2;
		return returnPos;
	}
	
	/// <summary>
	/// Writes one line per chunk in x, y, z order, then seven lines of world settings. Returns an
	/// empty string on success or the exception text on failure.
	/// </summary>
	public string SaveChunkData(string gameFolder)
	{
		StreamWriter sw = new StreamWriter("saves/"+gameFolder+ "/cd.sav");
		try
		{
			string dataLine = String.Empty;
			for(int x = 0; x < worldSize.x; x++)
			{
				for(int y = 0; y < worldSize.y; y++)
				{
					for(int z = 0; z < worldSize.z; z++)
					{
						// A full-air chunk is a single char 254 and a full-stone chunk a single
						// char 253, so neither stores its blocks; ores in a full-stone chunk are
						// not saved.
						if(chunkArray[x,y,z].fullAir)
						{
							sw.WriteLine(Convert.ToChar(254));
						}
						else if(chunkArray[x,y,z].fullStone)
						{
							sw.WriteLine(Convert.ToChar(253));

						}
						else
						{
							for(int cx = 0; cx < chunkSize.x; cx++)
							{
								for(int cz = 0; cz < chunkSize.z; cz++)
								{
									// Mixed chunks store one char per column, block y 0 only, in
									// x-then-z order.
									int blockID = chunkArray[x,y,z].blocks[cx,0,cz].blockType;
									
									// The sign is dropped, so a negative id is written, and later
									// read, as its positive counterpart.
									if(blockID < 0)
									{
										blockID = -blockID;
									}
									
									// Offset by 128: id 8 is written as char 136.
									dataLine+= Convert.ToChar(blockID + 128);
								}
							}
							sw.WriteLine(dataLine);
							dataLine = String.Empty;
						}
					}
				}

			}
			
			// The loader reads these in the same order: copper, iron, coal, tin, boar, chicken,
			// sheep.
			sw.WriteLine(AManager<WorldManager>.getInstance().mineralCopper);
			sw.WriteLine(AManager<WorldManager>.getInstance().mineralIron);
			sw.WriteLine(AManager<WorldManager>.getInstance().mineralCoal);
			sw.WriteLine(AManager<WorldManager>.getInstance().mineralTin);
			sw.WriteLine(AManager<WorldManager>.getInstance().animalBoar);
			sw.WriteLine(AManager<WorldManager>.getInstance().animalChicken);
			sw.WriteLine(AManager<WorldManager>.getInstance().animalSheep);
			
			sw.Flush();
			sw.Close();
			
			return string.Empty;
		}
		catch(Exception e)
		{
			sw.Close();
			return e.ToString();
		}
	}
	
	/// <summary>
	/// Rebuilds chunkArray from a file written by SaveChunkData. It reads the chunk lines in the
	/// same x, y, z order, then the seven settings, then queues meshes.
	/// </summary>
	public void LoadChunkData(string gameFolder)
	{
		chunkArray = new ChunkData[(int)worldSize.x, (int)worldSize.y, (int)worldSize.z];
		// WaterManager is sized before any water block is added from the file.
		waterChunk.GetComponent<WaterManager>().InitWater((int)worldSize.x, (int)worldSize.z, (int)chunkSize.x, (int)chunkSize.z, voxelSize);
		StreamReader sr = File.OpenText("saves/"+gameFolder+"/cd.sav");
		
		for(int x = 0; x < worldSize.x; x++)
		{
			for(int y = 0; y < worldSize.y; y++)
			{
				for(int z = 0; z < worldSize.z; z++)
				{
					chunkArray[x,y,z] = new ChunkData();
					chunkArray[x,y,z].chunkObj = Instantiate(chunkObject, Vector3.zero, Quaternion.identity) as Transform;
					chunkArray[x,y,z].chunkObj.GetComponent<Transform>().position = new Vector3(voxelSize*chunkSize.x*x-voxelSize*chunkSize.x*worldSize.x/2,voxelSize*chunkSize.y*y-voxelSize*chunkSize.y*worldSize.y/2, voxelSize*chunkSize.z*z-voxelSize*chunkSize.z*worldSize.z/2);
					
					// Each chunk takes exactly one line, so the read order has to match the save
					// loops.
					string dataLine = sr.ReadLine();
					int counter = 0;
					if(dataLine[0] == Convert.ToInt16(254))
					{
						chunkArray[x,y,z].fullAir = true;
					}
					else if(dataLine[0] == Convert.ToInt16(253))
					{
						chunkArray[x,y,z].fullStone = true;
						// Full-stone chunks come back as plain Stone everywhere, with HP from the
						// Stone prefab.
						for(int cx = 0; cx < chunkSize.x; cx++)
						{
							for(int cz = 0; cz < chunkSize.z; cz++)
							{
								chunkArray[x,y,z].blocks[cx,0,cz].blockType = (int)ETileType.Stone;
								chunkArray[x,y,z].blocks[cx,0,cz].blockHP = blockObjects[(int)ETileType.Stone].GetComponent<Resource>().blockHealth;
							}
						}
					}
					else //contains blocks
					{
						for(int cx = 0; cx < chunkSize.x; cx++)
						{
							for(int cz = 0; cz < chunkSize.z; cz++)
							{				
								char tile = dataLine[counter]; //should fetch the char currently read
								int newTile = Convert.ToInt16(tile) - 128;
								
								// Decoded values above 90 load as air. Water is registered with
								// WaterManager, while flowing water is dropped to air.
								if(newTile > 90)
								{
									chunkArray[x,y,z].blocks[cx,0,cz].blockType = (int)ETileType.Air;
								}
								else if(newTile == BlockProperties.BlockWater.getID())
								{
									waterChunk.GetComponent<WaterManager>().AddWaterBlock(new Vector3(x,y,z),new Vector3(cx,0,cz), false, true);
									chunkArray[x,y,z].blocks[cx,0,cz].blockType = newTile;
								}
								else if(newTile == BlockProperties.BlockWaterFlowing.getID())
								{
									chunkArray[x,y,z].blocks[cx,0,cz].blockType = (int)ETileType.Air;
								}
								else
								{
									chunkArray[x,y,z].blocks[cx,0,cz].blockType = newTile;
									BlockProperties prop = BlockProperties.blocks[newTile];

									// Ids without an entry keep their type but get no HP from the
									// table.
									if(prop != null)
									{
										chunkArray[x,y,z].blocks[cx,0,cz].blockHP = prop.getDurability();
									}
								}
								counter++;
							}
						}
					}

					// Each chunk raises EventChunkLoad. Exceptions from handlers are written to
					// the in-game log line by line, so one faulty handler doesn't stop the load.
					try
					{
						EventChunkLoad eChunkLoad = new EventChunkLoad(chunkArray[x,y,z], new Vector3i(x,y,z));
						EventManager.getInstance().Invoke(eChunkLoad);
					}
					catch(Exception e)
					{
						AManager<GUIManager>.getInstance().AddTextLine(e.Message);
						foreach(string s in e.StackTrace.Split('\n'))
						{
							AManager<GUIManager>.getInstance().AddTextLine(s);
						}
					}
					
				}
			}
		}
		
		
		//mineral distribution read
		AManager<WorldManager>.getInstance().mineralCopper = float.Parse(sr.ReadLine());
		// Settings are parsed with float.Parse under the current culture, the same one
		// SaveChunkData writes with.
		AManager<WorldManager>.getInstance().mineralIron = float.Parse(sr.ReadLine());
		AManager<WorldManager>.getInstance().mineralCoal = float.Parse(sr.ReadLine());
		AManager<WorldManager>.getInstance().mineralTin = float.Parse(sr.ReadLine());
		
		AManager<WorldManager>.getInstance().animalBoar = float.Parse(sr.ReadLine());
		AManager<WorldManager>.getInstance().animalChicken = float.Parse(sr.ReadLine());
		AManager<WorldManager>.getInstance().animalSheep = float.Parse(sr.ReadLine());
		
		sr.Close();
		
		// Meshes are queued for LateUpdate, not built here, so loading finishes before any mesh
		// exists.
		for(int y = 0; y < worldSize.y; y++)
		{
			for(int x = 0; x < worldSize.x; x++)
			{
				for(int z = 0; z < worldSize.z; z++)
				{
					if(!chunkArray[x,y,z].fullAir && !chunkArray[x,y,z].fullStone)
						slabUpdateQueue.Enqueue(new Vector3(x,y,z));
					else if(chunkArray[x,y,z].fullStone)
					{
						// Full-stone chunks share the stone mesh and stay hidden, as after
						// generation.
						chunkArray[x,y,z].chunkObj.GetComponent<MeshFilter>().sharedMesh = fullStoneMesh;
						chunkArray[x,y,z].chunkObj.GetComponent<Renderer>().enabled = false;
					}
				}
			}
		}
		
		// Shores are worked out after every water block from the file is in place.
		waterChunk.GetComponent<WaterManager>().ParseAllShores();
	}
	
	/// <summary>
	/// Marches a ray in 0.1 world-unit steps from my block's centre toward the target shifted by
	/// walkingDirection. It returns true once within 0.3 of the target, and false on a blocking
	/// block, a broken position or after about 1000 steps. Each outcome draws a debug line in its
	/// own colour.
	/// </summary>
	public bool CheckLOS(Vector3 myChunk, Vector3 myBlock, Vector3 targetChunk, Vector3 targetBlock, 
		bool heightCheck, Vector3 walkingDirection, bool structureBlock = false, bool unitBlock = false)
	{

		// With heightCheck, targets more than one chunk layer away are refused without marching.
		if(Mathf.Abs(myChunk.y - targetChunk.y) > 1 && heightCheck)
		{
			Debug.DrawLine(GetWorldPosition(myChunk, myBlock), GetWorldPosition(targetChunk, targetBlock), Color.magenta, 3);
			return false;
		}

		targetBlock += walkingDirection;
		
		// The shifted target is wrapped by at most one chunk in x and z.
		if(targetBlock.x < 0)
		{
			targetBlock.x += chunkSize.x;
			targetChunk.x--;
		}
		else if(targetBlock.x > chunkSize.x-1)
		{
			targetBlock.x -= chunkSize.x;
			targetChunk.x++;
		}
		
		if(targetBlock.z < 0)
		{
			targetBlock.z += chunkSize.z;
			targetChunk.z--;
		}
		else if(targetBlock.z > chunkSize.z-1)
		{
			targetBlock.z -= chunkSize.z;
			targetChunk.z++;
		} 
		
		Vector3 start = GetWorldPosition(myChunk, myBlock);
		
		Vector3 direction = GetWorldPosition(targetChunk, targetBlock) - start;
		direction.Normalize();

		int counter = 0;

		Coordinate mine = Coordinate.FromChunkBlock(myChunk, myBlock);
		Coordinate target = Coordinate.FromChunkBlock(targetChunk, targetBlock);
		
		while(true)
		{
			// Steps are in world units, so at most about 100 units of ray are tested.
			start+= direction * 0.1f;
			
			Coordinate startC = Coordinate.FromWorld(start);
			Vector3 cChunk = (Vector3)startC.chunk;
			Vector3 cBlock = (Vector3)startC.block;

			// Leaving the world ends the test as blocked.
			if(BrokenPosition(cChunk, cBlock))
			{
				return false;
			}
			
			// GetBlockAt reads the full-air and full-stone flags, so a hidden stone chunk still
			// blocks the ray.
			int block = GetBlockAt(startC);
			int blockBelow = GetBlockAt(startC + Vector3i.down);

			//if next block below is breakable
			if(blockBelow == (int)ETileType.Slab62 || blockBelow == (int)ETileType.Slab64 || blockBelow == (int)ETileType.Slab63)
			{
				Debug.DrawLine(GetWorldPosition(myChunk, myBlock), start, Color.red, 3);
				return false;
			}
			
			//if next block below below is breakable
			if(myChunk.y > 1 && targetChunk.y > 1)
			{
				int block2Below = GetBlockAt(startC + Vector3i.down + Vector3i.down);

				if(block2Below == (int)ETileType.Slab62 || block2Below == (int)ETileType.Slab64 || block2Below == (int)ETileType.Slab63)
				{
					Debug.DrawLine(GetWorldPosition(myChunk, myBlock), start, Color.red, 3);
					return false;
				}
			}
			
			// With structureBlock set, an id of 98 or −98 blocks the ray.
			bool hasLock = false;
			if(structureBlock && Mathf.Abs(block) == 98)
			{
				hasLock = true;
			}
			
			if(hasLock)
			{
				Debug.DrawLine(GetWorldPosition(myChunk, myBlock), start, Color.red, 3);
				return false;
			}
			
			// Non-air ids with a magnitude of 90 or more do not block.
			if(block != (int)ETileType.Air && Mathf.Abs(block) < 90)
			{
				Debug.DrawLine(GetWorldPosition(myChunk, myBlock), start, Color.black, 3);
				return false;
			}

			// Distance is measured between block coordinates rather than the ray point, so
			// reaching the target's block is enough.
			if (Vector3.Distance(startC.world, target.world) <= 0.3f)
			{
				Debug.DrawLine(GetWorldPosition(myChunk, myBlock), start, Color.green, 3);
				return true;
			}

			if(counter > 1000)
			{
				Debug.DrawLine(GetWorldPosition(myChunk, myBlock), start, Color.blue, 3);
				return false;
			}
			
			counter ++; 
		}
	}
	
	/// <summary>
	/// Hides the new top layer (after decrementing) with all its child renderers, and shows the
	/// full-stone layer beneath it so the cut surface is drawn.
	/// </summary>
	public void ZLevelDown()
	{
		// At zero nothing is left to hide.
		if(shownZLevel < 1)
			return;
		
		shownZLevel--;
		
		for(int x = 0; x < worldSize.x; x++)
		{
			for(int z = 0; z < worldSize.z; z++)
			{
				if(shownZLevel >= 1 && chunkArray[x,shownZLevel-1,z].fullStone)
				{
					chunkArray[x,shownZLevel-1,z].chunkObj.transform.GetComponent<Renderer>().enabled = true;
				}
				// Children are hidden through their renderers here; ZLevelUp uses each type's own
				// show method.
				chunkArray[x,shownZLevel,z].chunkObj.transform.GetComponent<Renderer>().enabled = false;
				Renderer[] renderers =  chunkArray[x,shownZLevel,z].chunkObj.transform.GetComponentsInChildren<Renderer>();
				foreach(Renderer rend in renderers)
				{
					rend.enabled = false;
				}
			}
		}
	}
	
	/// <summary>
	/// With showAll, reveals every layer from shownZLevel upward and jumps to the top. Otherwise it
	/// reveals one layer, hides the full-stone layer under it, and advances by one.
	/// </summary>
	public void ZLevelUp(bool showAll)
	{
		// At shownZLevel = worldSize.y every layer is already visible, so the call does nothing.
		if(shownZLevel > worldSize.y-1)
			return;

		if(showAll)
		{
			for(int x = 0; x < worldSize.x; x++)
			{
				for(int z = 0; z < worldSize.z; z++)
				{
					for(int y = shownZLevel; y < worldSize.y; y++)
					{
						// Full-stone chunks stay hidden; their children are still shown.
						if(!chunkArray[x,y,z].fullStone)
						{
							chunkArray[x,y,z].chunkObj.transform.GetComponent<Renderer>().enabled = true;
						}
						// Each child is shown according to its tag, or as a BuildStructure when it
						// has that component; untagged children without one are left as they are.
						foreach(Transform child in chunkArray[x,y,z].chunkObj.transform)
						{
							if(child.tag == "Tree")
							{
								child.GetComponent<TreeFlora>().ShowTree();
							}
							else if(child.tag == "Shrub")
							{
								child.GetComponent<Shrub>().ShowShrub();
							}
							else if(child.tag=="Crop")
							{
								child.GetComponent<Renderer>().enabled = true;
							}
							else if(child.tag=="Fence")
							{
								child.GetComponent<Fence>().ShowFence();
							}
							else if(child.tag=="Minetracks")
							{
								child.GetComponent<Minetrack>().ShowTrack();
							}
							else if(child.tag=="Scaffolding")
							{
								child.GetComponent<Scaffolding>().ShowScaffolding();
							}
							else if(child.GetComponent<BuildStructure>() != null)
							{
								child.GetComponent<BuildStructure>().Show();
							}
						}
					}
				}
			}
		}
		else
		{
			for(int x = 0; x < worldSize.x; x++)
			{
				for(int z = 0; z < worldSize.z; z++)
				{
					// The full-stone layer that served as the cut surface is hidden again once the
					// layer above it becomes visible.
					if(shownZLevel >= 1 && chunkArray[x,shownZLevel-1,z].fullStone)
					{
						chunkArray[x,shownZLevel-1,z].chunkObj.transform.GetComponent<Renderer>().enabled = false;
					}
					chunkArray[x,shownZLevel,z].chunkObj.transform.GetComponent<Renderer>().enabled = true;
					foreach(Transform child in chunkArray[x,shownZLevel,z].chunkObj.transform)
					{
						if(child.tag == "Tree")
						{
							child.GetComponent<TreeFlora>().ShowTree();
						}
						else if(child.tag == "Shrub")
						{
							child.GetComponent<Shrub>().ShowShrub();
						}
						else if(child.tag=="Crop")
						{
							child.GetComponent<Renderer>().enabled = true;
						}
						else if(child.tag=="Fence")
						{
							child.GetComponent<Fence>().ShowFence();
						}
						else if(child.tag=="Minetracks")
						{
							child.GetComponent<Minetrack>().ShowTrack();
						}
						else if(child.tag=="Scaffolding")
						{
							child.GetComponent<Scaffolding>().ShowScaffolding();
						}
						else if(child.GetComponent<BuildStructure>() != null)
						{
							child.GetComponent<BuildStructure>().Show();
						}
					}
				}
			}			
		}
		
		// Example: with worldSize.y 48 and shownZLevel 47, one call reveals layer 47 and sets it
		// to 48.
		shownZLevel++;
		if(showAll || shownZLevel>worldSize.y)
			shownZLevel = (int)worldSize.y;
	}

	
	/// <summary>
	/// True when the chunk index is outside the world or block x or z is outside a chunk; block y
	/// is not checked.
	/// </summary>
	public bool BrokenPosition(Vector3 chunkPos, Vector3 block)
	{
		
		if(chunkPos.y < 0 || chunkPos.y >= worldSize.y)
		{
			return true;
		}
		
		if(chunkPos.x < 0 || chunkPos.z < 0 || chunkPos.x >= worldSize.x || chunkPos.z >= worldSize.z)
		{
			return true;
		}
		
		if(block.x < 0 || block.z < 0 || block.x >= chunkSize.x || block.z >= chunkSize.z)
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Single-target form of the search below, with no collider ignored.
	/// </summary>
	public PathFinderPath PathFinding(Vector3 startChunk, Vector3 startBlock, 
	                                  Vector3 targetChunk, Vector3 targetBlock, bool useclimbWalls, bool usePartial, bool stickToRoads)
	{
		return PathFinding(startChunk, startBlock, new Vector3[]{targetChunk},new Vector3[]{targetBlock}, useclimbWalls, usePartial, stickToRoads, null);
	}

	/// <summary>
	/// A* search from a start block to the nearest reachable of several targets. Node positions are
	/// block offsets relative to startChunk, and visited blocks are marked in the world so
	/// WalkableBlock refuses them. blockList gets the path as unit steps ordered from the goal back
	/// to the start.
	/// </summary>
	public PathFinderPath PathFinding(Vector3 startChunk, Vector3 startBlock, 
	                                  Vector3[] targetChunks, Vector3[] targetBlocks, bool useclimbWalls, bool usePartial, bool stickToRoads, Collider ignoreCollider)
	{
		var blockList = new List<Vector3>();
		var retVal = new PathFinderPath(startChunk, startBlock, default(Vector3), default(Vector3), blockList);

		// An empty target list or arrays of different lengths return the path unfound.
		if(targetChunks.Length < 1 || targetChunks.Length != targetBlocks.Length)
			return retVal;

		// Block y is moved into the chunk layer so the start node sits at y 0 of its layer.
		if(startBlock.y != 0)
		{
			startChunk.y += startBlock.y;
			startBlock.y = 0;
		}
		
		// Shadows the field with the layout the node maths assumes.
		Vector3 chunkSize = new Vector3(32, 1, 32);
		
		List<Vector3> converted = new List<Vector3>( targetChunks.Length );

		for(int i = 0;i<targetChunks.Length;i++)
		{
			Vector3 cTargetChunk = new Vector3(targetChunks[i].x, targetChunks[i].y + targetBlocks[i].y, targetChunks[i].z);
			Vector3 cTargetBlock = new Vector3(targetBlocks[i].x, 0, targetBlocks[i].z);

			// Standing on a target already counts as found, with an empty path.
			if(cTargetChunk == startChunk && cTargetBlock == startBlock)
			{
				retVal.target = Coordinate.FromChunkBlock(cTargetChunk, cTargetBlock);
				retVal.pathFound = true;
				return retVal;
			}
			
			// Only the target cell itself is checked; a target whose own cell isn't walkable is
			// dropped.
			if(WalkableBlock(cTargetChunk, cTargetBlock, Vector3.zero, false, false, false, false, ignoreCollider) == -1)
			{
				// Skip and continue with the next target
				continue;
			}

			// Targets are turned into the same startChunk-relative block space the nodes live in.
			// Each x or z chunk step counts as 32 blocks; y chunks count as single layers, as
			// normalizeCoordinates and the node steps take them.
			converted.Add(cTargetBlock + Vector3.Scale(cTargetChunk-startChunk, chunkSize));
		}


		// No usable target leaves the path unfound.
		if (converted.Count == 0)
		{
			return retVal;
		}

		List<Node> openList = new List<Node>();
		List<Node> closedList = new List<Node>();

		Stopwatch sw = new Stopwatch();
		sw.Start();

		try
		{
			Node currNode = new Node();

			currNode.position = startBlock;
			currNode.parent = null;
			// Infinite h keeps the start node from counting as the goal.
			currNode.hValue = Mathf.Infinity;
			
			openList.Add(currNode);
			sw.Start();

			int counter = 0;

			// An empty open list means every reachable block was visited without reaching a
			// target.
			while(openList.Count > 0)
			{
				//break out when we're omg-searching more than 5s
				if(counter%10 == 0)
				{
					// Every tenth expansion checks PathFindingManager's clock; more than 5 s since
					// its startTime, while it is pathFinding, cancels the search.
					if(Time.timeSinceLevelLoad - GetComponent<PathFindingManager>().startTime >= 5 &&
						GetComponent<PathFindingManager>().pathFinding)
					{
						retVal.cancled=true;
                        sw.Stop();
						return retVal;
				    }
				}

				// The front entry of openList is expanded next and moved to the closed list.
				currNode = openList[0];
				openList.RemoveAt(0);
				closedList.Add(currNode);

				// The mark goes into the block's closedNode flag, which WalkableBlock and
				// NodeOnList read.
				NodeList(startChunk, currNode.position, true);

				// Node and target positions are whole blocks, so a distance below 1 means the node
				// is on a target.
				if(currNode.hValue < 1)
				{
					Node backNode = currNode;
					
					// Parent links lead back to the start, so the steps come out goal-first.
					while(backNode.parent != null)
					{
						Node tmp = backNode;
						backNode = tmp.parent;
						
						blockList.Add(tmp.position-backNode.position);
					}


					sw.Stop();

					// Ticks to microseconds: 25,000 ticks at 10,000,000 ticks per second is 2,500
					// µs.
					retVal.microtime = (1e6 * sw.ElapsedTicks) / Stopwatch.Frequency;

                    // Holding F5 logs the timing and marks open nodes blue and closed nodes red
                    // for 15 s.
                    if (UnityEngine.Input.GetKey(KeyCode.F5))
                    {
                        AManager<GUIManager>.getInstance().AddTextLine("[Dev Log] => Path found in " + retVal.microtime + " us.  " + (openList.Count + closedList.Count) + " nodes checked.");
                        
                        for (int i = 0; i < openList.Count; i++)
                        {
                            Debug.DrawLine(transform.position + openList[i].position * 0.2f + new Vector3(-0.09f, UnityEngine.Random.Range(0f, 0.051f), -0.09f), transform.position + openList[i].position * 0.2f + new Vector3(0.09f, 0.00f, 0.09f), UnityEngine.Color.blue, 15f);
                            Debug.DrawLine(transform.position + openList[i].position * 0.2f + new Vector3(-0.09f, UnityEngine.Random.Range(0f, 0.051f), 0.09f), transform.position + openList[i].position * 0.2f + new Vector3(0.09f, 0.00f, -0.09f), UnityEngine.Color.blue, 15f);
                        }
                        for (int i = 0; i < closedList.Count; i++)
                        {
                            Debug.DrawLine(transform.position + closedList[i].position * 0.2f + new Vector3(-0.09f, UnityEngine.Random.Range(0f, 0.051f), -0.09f), transform.position + closedList[i].position * 0.2f + new Vector3(0.09f, 0.00f, 0.09f), UnityEngine.Color.red, 15f);
                            Debug.DrawLine(transform.position + closedList[i].position * 0.2f + new Vector3(-0.09f, UnityEngine.Random.Range(0f, 0.051f), 0.09f), transform.position + closedList[i].position * 0.2f + new Vector3(0.09f, 0.00f, -0.09f), UnityEngine.Color.red, 15f);
                        }
                    }

					// Close enough. Calc the targetPosition
					Vector3 finalChunkPos = (currNode.position + Vector3.Scale(startChunk, chunkSize));

					int cChunkX, cChunkY, cChunkZ, cBlockX, cBlockY, cBlockZ;
					// From a zero chunk the absolute block splits into chunk and block. Start
					// chunk (2, 5, 3) with node (40, 1, −3) gives absolute (104, 6, 93), which is
					// chunk (3, 6, 2), block (8, 0, 29).
					normalizeCoordinates(Vector3.zero, finalChunkPos, out cChunkX, out cChunkY, out cChunkZ, out cBlockX, out cBlockY, out cBlockZ);
					retVal.target = Coordinate.FromChunkBlock(cChunkX, cChunkY, cChunkZ, cBlockX, cBlockY, cBlockZ);

					retVal.pathFound = true;
					return retVal;
				}
				
				// Eight horizontal neighbours; height changes come from WalkableBlock's return
				// code.
				for (int nb = 0; nb < 8; nb++) 
				{
					Node newNode = new Node ();
					
					switch (nb) 
					{
					case 0: newNode.position = currNode.position + Vector3.forward; break;
					case 1: newNode.position = currNode.position + Vector3.back; break;
					case 2: newNode.position = currNode.position + Vector3.left; break;
					case 3: newNode.position = currNode.position + Vector3.right; break;
						
					case 4: newNode.position = currNode.position + Vector3.right + Vector3.forward; break;
						
					case 5: newNode.position = currNode.position + Vector3.right+Vector3.back; break;
						
					case 6: newNode.position = currNode.position + Vector3.left+Vector3.forward; break;
						
					case 7: newNode.position = currNode.position + Vector3.left+Vector3.back; break;
					}
					
					// startChunk with the node's relative position is passed straight through, and
					// WalkableBlock wraps it into real chunks.
					int returnValue = WalkableBlock(startChunk, currNode.position, newNode.position - currNode.position, useclimbWalls, false, false, false, ignoreCollider);
					
					if(returnValue == -1)
						continue;
					else if(returnValue == 1)
						newNode.position += Vector3.up;
					else if(returnValue == 2)
						newNode.position += Vector3.down;
					else if(returnValue < -100) //came from climbWall [negative = downwards]
					{
						// −103 lowers the node by −(−103 + 101) = 2 blocks.
						newNode.position += Vector3.down * (-(returnValue + 101));

						// After a climb the final cell is checked again, since WalkableBlock
						// tested only the first cell of the climb.
						if(NodeOnList(startChunk, currNode.position, newNode.position - currNode.position))
							continue;
					}
					else if(returnValue > 100) //came from climbWall [positive = upwards]
					{
						newNode.position += Vector3.up * (returnValue - 100);

						if(NodeOnList(startChunk, currNode.position, newNode.position - currNode.position))
							continue;
					}
					
					// With stickToRoads, the block under the new node must be road.
					if(stickToRoads && !CheckForRoadBlock(startChunk,currNode.position,newNode.position-currNode.position + Vector3.down))
						continue;
					
					newNode.parent = currNode;
					newNode.hValue = Mathf.Infinity;

					// h is the straight-line distance to the nearest target.
					foreach(Vector3 target in converted)
					{
						newNode.hValue = Mathf.Min(newNode.hValue, Vector3.Distance(target, newNode.position));
					}
					
					// g adds the 3D step length plus 10 per block climbed; going down costs
					// nothing extra. A diagonal step one block up costs √3 + 10 ≈ 11.7.
					newNode.gValue = currNode.gValue + Vector3.Distance(currNode.position, newNode.position);
					newNode.gValue += Mathf.Max((newNode.position.y - currNode.position.y), 0) * 10;

					// Ground that isn't road adds 2, and water underfoot adds 5, so roads are
					// preferred and water avoided.
					if(!CheckForRoadBlock(startChunk + Vector3.down, newNode.position, Vector3.zero))
					{
						newNode.gValue += 2;
					}
					
					if(GetBlockAtPosition(startChunk+Vector3.down, newNode.position, Vector3.zero, false) == (int)ETileType.Water)
					{
						newNode.gValue += 5;
					}
					
					// h weighs six times as much as g, so the search pushes toward the target and
					// may return a longer path than the cheapest one.
					newNode.fValue = newNode.gValue + (newNode.hValue * 6);

					openList.AddSort(newNode);
					// Nodes are marked as soon as they are queued, so a block is never queued
					// twice, and the first route found to it is kept.
					NodeList(startChunk, newNode.position, true);
				}

				counter ++;

				// After 4000 expansions the search stops.
				if(counter > 4000)
				{
					sw.Stop();
					retVal.microtime = (1e6 * sw.ElapsedTicks) / Stopwatch.Frequency;

					if (UnityEngine.Input.GetKey(KeyCode.F5))
					{
                        AManager<GUIManager>.getInstance().AddTextLine("[Dev Log] => Path found in " + retVal.microtime + " us.  " + (openList.Count + closedList.Count) + " nodes checked.");

                        for (int i = 0; i < openList.Count; i++)
                        {
                            Debug.DrawLine(transform.position + openList[i].position * 0.2f + new Vector3(-0.09f, UnityEngine.Random.Range(0f, 0.051f), -0.09f), transform.position + openList[i].position * 0.2f + new Vector3(0.09f, 0.00f, 0.09f), UnityEngine.Color.blue, 15f);
                            Debug.DrawLine(transform.position + openList[i].position * 0.2f + new Vector3(-0.09f, UnityEngine.Random.Range(0f, 0.051f), 0.09f), transform.position + openList[i].position * 0.2f + new Vector3(0.09f, 0.00f, -0.09f), UnityEngine.Color.blue, 15f);
                        }
                        for (int i = 0; i < closedList.Count; i++)
                        {
                            Debug.DrawLine(transform.position + closedList[i].position * 0.2f + new Vector3(-0.09f, UnityEngine.Random.Range(0f, 0.051f), -0.09f), transform.position + closedList[i].position * 0.2f + new Vector3(0.09f, 0.00f, 0.09f), UnityEngine.Color.red, 15f);
                            Debug.DrawLine(transform.position + closedList[i].position * 0.2f + new Vector3(-0.09f, UnityEngine.Random.Range(0f, 0.051f), 0.09f), transform.position + closedList[i].position * 0.2f + new Vector3(0.09f, 0.00f, -0.09f), UnityEngine.Color.red, 15f);
                        }
                    }

					if(!usePartial)
					{
						Debug.Log("Cannot find path to => " + targetChunks + "  " + targetBlocks + ".");
						retVal.pathFound = false;
						return retVal;
					}

					// A partial path leads to the open node with the largest g, the one furthest
					// along by cost.
					openList.Sort( delegate(Node a, Node b) { return a.gValue.CompareTo(b.gValue); });

					Node backNode = openList[openList.Count-1];

					while(backNode.parent != null)
					{
						Node tmp = backNode;
						backNode = tmp.parent;
						
						blockList.Add(tmp.position-backNode.position);
					}

                    // Close enough. Calc the targetPosition
                    Vector3 finalChunkPos = (openList[openList.Count-1].position + Vector3.Scale(startChunk, chunkSize));

					int cChunkX, cChunkY, cChunkZ, cBlockX, cBlockY, cBlockZ;
					normalizeCoordinates(Vector3.zero, finalChunkPos, out cChunkX, out cChunkY, out cChunkZ, out cBlockX, out cBlockY, out cBlockZ);
					retVal.target = Coordinate.FromChunkBlock(cChunkX, cChunkY, cChunkZ, cBlockX, cBlockY, cBlockZ);

					retVal.pathFound = true;
					return retVal;
				}
			}

			// Reached when the open list runs dry; the path stays unfound.
			return retVal;
		}
		finally
		{
			// Every marked block is in one of the two lists, so this clears all marks on every
			// exit, including cancel, give-up and exceptions.
			foreach(Node n in openList)
			{
				AManager<ChunkManager>.getInstance().NodeList(startChunk, n.position, false);
			}
			
			foreach(Node n in closedList)
			{
				AManager<ChunkManager>.getInstance().NodeList(startChunk, n.position, false);
			}
		}
	}

	#region Normalization
	/// <summary>
	/// Converts an arbitrary block and chunk coordinate to an absolute chunk and block coorinate
	/// This makes e.g. block (31, 0, 0) in chunk (0, 0, 0) to block (0, 0 ,0) in chunk (1, 0 ,0)
	/// </summary>
	/// <returns>True, if the output is in bounds, false when its not</returns>
	public bool normalizeCoordinates(Vector3 chunk, Vector3 block, out int chunkX, out int chunkY, out int chunkZ, out int blockX, out int blockY, out int blockZ)
	{		
		Profiler.BeginSample ("normalizeCoordinates");
		
		// Casting truncates toward zero, so block −0.5 becomes 0 before wrapping.
		chunkX = (int)chunk.x;
		blockX = (int)block.x;		

		// Arithmetic shift and mask wrap across any number of chunks: block 70 gives chunk +2,
		// block 6; block −1 gives chunk −1, block 31.
		chunkX += blockX >> 5;
		blockX &= 31;

		// Block y is an offset in chunk layers.
		chunkY = ((int)chunk.y) + (int)block.y;
		blockY = 0; // we use y just like an offset in this special case, thus we reset it.

		chunkZ = (int)chunk.z;
		blockZ = (int)block.z;

		chunkZ += blockZ >> 5;
		blockZ &= 31;

		#region constrain x
		// The out values are set even when false is returned, so callers should ignore them on
		// false.
		if(chunkX < 0 || chunkX >= worldSize.x)
		{
			Profiler.EndSample();
			return false;
		}
		#endregion
		
		#region z constraint
		if(chunkZ < 0 || chunkZ >= worldSize.z)
		{
			Profiler.EndSample();
			return false;
		}
		#endregion

		#region constrain y
		if(chunkY < 0 || chunkY >= worldSize.y)
		{
			Profiler.EndSample();
			return false;
		}
		#endregion

		Profiler.EndSample ();
		return true;
	}

	/// <summary>
	/// Converts an arbitrary block and chunk coordinate to an absolute chunk and block coorinate
	/// This makes e.g. block (31, 0, 0) in chunk (0, 0, 0) to block (0, 0 ,0) in chunk (1, 0 ,0)
	/// </summary>
	/// <returns>True, if the output is in bounds, false when its not</returns>
	public bool normalizeCoordinates(ref Vector3i chunk, ref Vector3i block)
	{
		Profiler.BeginSample ("normalizeCoordinates");
		#region constrain x
		
		// Same wrap as above, applied to the ref arguments in place.
		chunk.x += block.x >> 5;
		block.x &= 31;
		
		// Each axis is checked as soon as it is wrapped, so after a false result the axes after
		// the failing one are not yet normalized.
		if(chunk.x < 0 || chunk.x >= worldSize.x)
		{
			Profiler.EndSample();
			return false;
		}
		#endregion
		
		#region constrain y
		
		chunk.y += block.y;
		block.y = 0; // we use y just like an offset in this special case, thus we reset it.
		
		if(chunk.y < 0 || chunk.y >= worldSize.y)
		{
			Profiler.EndSample();
			return false;
		}
		#endregion
		
		#region z constraint
		
		chunk.z += block.z >> 5;
		block.z &= 31;
		
		if(chunk.z < 0 || chunk.z >= worldSize.z)
		{
			Profiler.EndSample();
			return false;
		}
		#endregion

		Profiler.EndSample ();
		return true;
	}

	/// <summary>
	/// Checks only the chunk index; the block part of the coordinate is not tested.
	/// </summary>
	public bool isCoordInMap(Coordinate coord)
	{

		#region constrain x
		
		if(coord.chunk.x < 0 || coord.chunk.x >= worldSize.x)
		{
			return false;
		}
		
		#endregion
		
		#region constrain y
		
		if(coord.chunk.y < 0 || coord.chunk.y >= worldSize.y)
		{
			return false;
		}
		#endregion
		
		#region z constraint
		
		if(coord.chunk.z < 0 || coord.chunk.z >= worldSize.z)
		{
			return false;
		}
		#endregion
		return true;
	}
	#endregion
	
	// Helper Class to Expose calculation Helpers to blockTypes
	private class SlabRenderHelper : BlockProperties.IBlockNeighbours
	{
		/// <summary>
		/// Block neighbourhood indexed [x, layer, z]: layer 0 is below, 1 the row being built, 2
		/// above. x and z are padded by one on each side, so the array must be at least width + 2
		/// by 3 by depth + 2.
		/// </summary>
		BlockProperties[,,] blocks;
		int x;
		int z;

		public SlabRenderHelper(BlockProperties[,,] blocks)
		{
			this.blocks = blocks;
		}

		/// <summary>
		/// Moves the helper to column (x, z) and asks that block for its render coordinates,
		/// passing the helper so the block can read its neighbours.
		/// </summary>
		public Timber_and_Stone.Blocks.BlockRenderCords getRenderCords(int x, int z, ref Transform model)
		{
			// The +1 skips the padding. The position stays stored, so the properties below
			// describe the column of the most recent call.
			this.x = x+1;
			this.z = z+1;

			return blocks[this.x, 1, this.z].getBlockRenderCords(this, ref model);
		}
		
		/// <summary>
		/// Name letters give the offset: p for +1, n for −1 on X, Y or Z. pXpYpZ reads x + 1, the
		/// layer above, z + 1.
		/// </summary>
		public BlockProperties pXpYpZ { get { return blocks[x + 1, 2, z + 1]; } }
		public BlockProperties pXpY { get { return  blocks[x + 1, 2, z    ]; } }
		public BlockProperties pXpYnZ { get { return blocks[x + 1, 2, z - 1]; } }
		public BlockProperties pYpZ { get { return blocks[x    , 2, z + 1]; } }
		public BlockProperties pY { get { return blocks[x    , 2, z    ]; } }
		public BlockProperties pYnZ { get { return blocks[x    , 2, z - 1]; } }
		public BlockProperties nXpYpZ { get { return blocks[x - 1, 2, z + 1]; } }
		public BlockProperties nXpY { get { return blocks[x - 1, 2, z    ]; } }
		public BlockProperties nXpYnZ { get { return blocks[x - 1, 2, z - 1]; } }
		/// <summary>
		/// Same-layer neighbours use the middle layer.
		/// </summary>
		public BlockProperties pXpZ { get { return blocks[x + 1, 1, z + 1]; } }
		public BlockProperties pX { get { return blocks[x + 1, 1, z    ]; } }
		public BlockProperties pXnZ { get { return blocks[x + 1, 1, z - 1]; } }
		public BlockProperties pZ { get { return blocks[x    , 1, z + 1]; } }
		public BlockProperties nZ { get { return blocks[x    , 1, z - 1]; } }
		public BlockProperties nXpZ { get { return blocks[x - 1, 1, z + 1]; } }
		public BlockProperties nX { get { return blocks[x - 1, 1, z    ]; } }
		public BlockProperties nXnZ { get { return blocks[x - 1, 1, z - 1]; } }
		/// <summary>
		/// Neighbours one layer down use layer 0.
		/// </summary>
		public BlockProperties pXnYpZ { get { return blocks[x + 1, 0, z + 1]; } }
		public BlockProperties pXnY { get { return blocks[x + 1, 0, z    ]; } }
		public BlockProperties pXnYnZ { get { return blocks[x + 1, 0, z - 1]; } }
		public BlockProperties nYpZ { get { return blocks[x    , 0, z + 1]; } }
		public BlockProperties nY { get { return blocks[x    , 0, z    ]; } }
		public BlockProperties nYnZ { get { return blocks[x    , 0, z - 1]; } }
		public BlockProperties nXnYpZ { get { return blocks[x - 1, 0, z + 1]; } }
		public BlockProperties nXnY { get { return blocks[x - 1, 0, z    ]; } }
		public BlockProperties nXnYnZ { get { return blocks[x - 1, 0, z - 1]; } }
	}
}
