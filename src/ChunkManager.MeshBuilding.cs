using System.Collections.Generic;
using UnityEngine;
using Timber_and_Stone;
using Timber_and_Stone.Blocks;



public partial class ChunkManager
{
	/// <summary>
	/// Builds the mesh of chunk (x, y, z) from its blocks and their neighbours, one submesh per
	/// material id. With rebuild false the chunk is built for the first time on a new world, and
	/// its tree and shrub bases get their tree and shrub objects.
	/// </summary>
	public void CreateMeshBlocks(bool rebuild, int x, int y, int z)
	{
		ChunkData chunk = chunkArray[x, y, z];
		// fullStone chunks keep the shared all-stone mesh until they are broken open.
		if(chunk.fullStone)
			return;

		int sizeX = (int)chunkSize.x;
		int sizeZ = (int)chunkSize.z;

		// The padded layers the render helper reads: y 0 is the chunk below, 1 this chunk and 2
		// the chunk above, with one cell of each neighbouring chunk around the edge. Cells outside
		// the map and ids without properties count as air.
		BlockProperties[,,] padded = new BlockProperties[sizeX + 2, 3, sizeZ + 2];
		for(int px = 0; px < sizeX + 2; px++)
		{
			for(int layer = 0; layer < 3; layer++)
			{
				for(int pz = 0; pz < sizeZ + 2; pz++)
				{
					BlockProperties prop = GetRenderProperties(GetBlockAt(x, y, z, px - 1, layer - 1, pz - 1));
					padded[px, layer, pz] = prop != null ? prop : BlockProperties.BlockAir;
				}
			}
		}
		SlabRenderHelper helper = new SlabRenderHelper(padded);

		// Block models (fences, tracks, crops, scaffolding) are the chunk's child objects at the
		// block's centre, where CreateObj puts them and GetObjAtPosition finds them.
		Transform[,] models = new Transform[sizeX, sizeZ];
		foreach(Transform child in chunk.childObjects)
		{
			if(child == null)
				continue;
			int mx = Mathf.FloorToInt(child.localPosition.x / voxelSize);
			int mz = Mathf.FloorToInt(child.localPosition.z / voxelSize);
			if(mx >= 0 && mx < sizeX && mz >= 0 && mz < sizeZ && child.localPosition == ModelPosition(mx, mz))
				models[mx, mz] = child;
		}

		newVertices.Clear();
		newUV.Clear();
		newAmbience.Clear();
		newTangents.Clear();

		BlockRenderCords[,] cords = new BlockRenderCords[sizeX, sizeZ];
		int[,] vertexBase = new int[sizeX, sizeZ];
		uint[,] materials = new uint[sizeX, sizeZ];
		uint materialCount = 0;

		for(int cx = 0; cx < sizeX; cx++)
		{
			for(int cz = 0; cz < sizeZ; cz++)
			{
				int id = chunk.blocks[cx, 0, cz].blockType;
				BlockProperties prop = GetRenderProperties(id);
				// Ids without properties (markers and object tiles) render as nothing.
				if(prop == null)
					continue;

				Transform model = models[cx, cz];
				Transform oldModel = model;
				BlockRenderCords blockCords = helper.getRenderCords(cx, cz, ref model);

				// A replaced model was destroyed by the block; a new one joins the chunk.
				if(oldModel != null && model != oldModel)
					chunk.childObjects.Remove(oldModel);
				if(model != null && model != oldModel)
				{
					model.parent = chunk.chunkObj.transform;
					model.localPosition = ModelPosition(cx, cz);
					chunk.childObjects.Add(model);
				}

				if(!rebuild)
				{
					if(id == BlockProperties.BlockTreeBase.getID())
						PlaceTree(x, y, z, cx, cz);
					else if(id == BlockProperties.BlockShrubBase.getID())
						PlaceShrub(x, y, z, cx, cz);
				}

				if(blockCords == null)
					continue;

				cords[cx, cz] = blockCords;
				vertexBase[cx, cz] = newVertices.Count;
				materials[cx, cz] = prop.getMaterialID();
				if(prop.getMaterialID() >= materialCount)
					materialCount = prop.getMaterialID() + 1;

				// Block vertices run 0..1 inside the block and are moved to its place in the
				// chunk.
				Vector3 offset = new Vector3(cx, 0, cz);
				foreach(BlockRenderCords.RenderCord cord in blockCords.renderCords)
				{
					newVertices.Add((cord.vertex + offset) * voxelSize);
					newUV.Add(cord.uv);
					newAmbience.Add(cord.color);
					newTangents.Add(cord.tangent);
				}
			}
		}

		MeshFilter filter = chunk.chunkObj.GetComponent<MeshFilter>();
		Mesh mesh = filter.sharedMesh;
		// A chunk broken out of the shared all-stone mesh gets its own.
		if(mesh == null || mesh == fullStoneMesh)
		{
			mesh = new Mesh();
			filter.sharedMesh = mesh;
		}
		mesh.Clear();
		mesh.vertices = newVertices.ToArray();
		mesh.uv = newUV.ToArray();
		mesh.colors = newAmbience.ToArray();
		mesh.tangents = newTangents.ToArray();
		mesh.subMeshCount = materialCount > 0 ? (int)materialCount : 1;

		for(uint material = 0; material < materialCount; material++)
		{
			newTriangles.Clear();
			for(int cx = 0; cx < sizeX; cx++)
			{
				for(int cz = 0; cz < sizeZ; cz++)
				{
					if(cords[cx, cz] == null || materials[cx, cz] != material)
						continue;
					foreach(int index in cords[cx, cz].triangles)
						newTriangles.Add(index + vertexBase[cx, cz]);
				}
			}
			mesh.SetTriangles(newTriangles.ToArray(), (int)material);
		}
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();

		// A chunk within the shown levels is visible, also one that was hidden as full stone.
		if(y < shownZLevel)
			chunk.chunkObj.GetComponent<Renderer>().enabled = true;
	}

	private static BlockProperties GetRenderProperties(int id)
	{
		if(id < 0 || id >= BlockProperties.blocks.Length)
			return null;
		return BlockProperties.blocks[id];
	}

	private Vector3 ModelPosition(int cx, int cz)
	{
		return new Vector3(cx * voxelSize + voxelSize / 2, 0, cz * voxelSize + voxelSize / 2);
	}

	/// <summary>
	/// Places a full-grown tree on a new world's tree base and registers it, as
	/// TerrainObjectManager.LoadGame does for a saved one.
	/// </summary>
	private void PlaceTree(int chunkX, int chunkY, int chunkZ, int blockX, int blockZ)
	{
		Transform newTree = Instantiate(tree, Vector3.zero, Quaternion.identity) as Transform;
		newTree.parent = chunkArray[chunkX, chunkY, chunkZ].chunkObj.transform;
		newTree.localPosition = new Vector3((blockX * voxelSize) + (voxelSize/2), voxelSize, (blockZ * voxelSize) + (voxelSize/2));
		TreeFlora treeFlora = newTree.GetComponent<TreeFlora>();
		treeFlora.blockPos = new Vector3(blockX, 0, blockZ);
		treeFlora.chunkPos = new Vector3(chunkX, chunkY, chunkZ);
		treeFlora.type = UnityEngine.Random.Range(1, 3);
		AManager<TerrainObjectManager>.getInstance().AddTree(treeFlora);
		treeFlora.health = 100;
		treeFlora.Init();
	}

	/// <summary>
	/// Places a bush on a new world's shrub base and registers it, as
	/// TerrainObjectManager.LoadGame does for a saved one.
	/// </summary>
	private void PlaceShrub(int chunkX, int chunkY, int chunkZ, int blockX, int blockZ)
	{
		Transform newShrub = Instantiate(shrub, Vector3.zero, Quaternion.identity) as Transform;
		newShrub.parent = chunkArray[chunkX, chunkY, chunkZ].chunkObj.transform;
		newShrub.localPosition = new Vector3((blockX * voxelSize) + (voxelSize/2), voxelSize, (blockZ * voxelSize) + (voxelSize/2));
		Shrub newShrubObj = newShrub.GetComponent<Shrub>();
		newShrubObj.blockPos = new Vector3(blockX, 0, blockZ);
		newShrubObj.chunkPos = new Vector3(chunkX, chunkY, chunkZ);
		AManager<TerrainObjectManager>.getInstance().AddShrub(newShrubObj);
		newShrubObj.Init(false);
	}
}
