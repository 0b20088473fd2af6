/*
 * Keeps track of every tree and shrub object, the queues of trees marked for chopping and shrubs
 * marked for clearing, and the fire objects parented under this manager. Start registers four work
 * pools with the faction's work pool, and units then pull tasks from them through getWork. The
 * chop and de-bush pools hold only designated targets, while the independent chop and forage pools
 * scan the tree and shrub sets on every request. SaveGame and LoadGame share one slash-separated
 * text format, written and read in this order: tree count, shrub count, one line per tree, one
 * line per shrub, then fire positions until the end of the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Timber_and_Stone;
using Timber_and_Stone.API.Event;
using Timber_and_Stone.API;
using Timber_and_Stone.Tasks;

public class TerrainObjectManager : AManager<TerrainObjectManager> {
	public Transform treeObject;
	public Transform shrubObject;
	/// <summary>
	/// Hash sets, so adding the same object twice has no effect. The nearest-object searches and
	/// both independent pools iterate these sets directly.
	/// </summary>
	public HashSet<TreeFlora> treeObjects = new HashSet<TreeFlora>();
	public HashSet<Shrub> shrubObjects = new HashSet<Shrub>();
	/// <summary>
	/// Each queue maps a designated object to its single work task, so the task and its assigned
	/// unit can be found again when the designation is removed.
	/// </summary>
	TreeWorkPool chopQue = new TreeWorkPool();
	IndependentTreeWorkPool independentChopQue = new IndependentTreeWorkPool();
    DeBushWorkPool deBushQue = new DeBushWorkPool();
	ForageShrubWorkPool forageShrubWorkPool = new ForageShrubWorkPool();
	// Use this for initialization
	void Start () {
		AFactionController fac = AManager<WorldManager>.getInstance().controllerObj.GetComponent<AFactionController>();
		// Pools are registered under string keys, so Start needs the WorldManager's controller
		// object to already carry an AFactionController.
		fac.getWorkPool().RegisterPool("vanilla.choptree", chopQue);
		fac.getWorkPool().RegisterPool("vanilla.independentlychoptree", independentChopQue);
		fac.getWorkPool().RegisterPool("vanilla.forageshrub", forageShrubWorkPool);
		fac.getWorkPool().RegisterPool("vanilla.debush", deBushQue);
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void AddTree(TreeFlora treeObj) {
		treeObjects.Add(treeObj);
	}

	public void AddShrub(Shrub shrubObj) {
		shrubObjects.Add(shrubObj);
	}

	public void ShowTreesInQueue() {
		// Switches everything in both queues to the queued look, and HideTreesInQueue switches the
		// same objects back to textured.
		foreach (KeyValuePair<TreeFlora, WorkChopTree> tree in chopQue.trees) {
			tree.Key.RenderQueued();
		}
        foreach (KeyValuePair<Shrub, WorkChopShrub> shrub in deBushQue.shrubs)
        {
            shrub.Key.RenderQueued();
        }
	}

	public void HideTreesInQueue() {
		foreach (KeyValuePair<TreeFlora, WorkChopTree> tree in chopQue.trees) {
			tree.Key.RenderTextured();
		}
        foreach (KeyValuePair<Shrub, WorkChopShrub> shrub in deBushQue.shrubs)
        {
            shrub.Key.RenderTextured();
        }
	}

	public void AddToChopQue(TreeFlora fTree) {
		// Because of this guard, marking a tree again does nothing and the tree keeps the task it
		// already has.
		if (!chopQue.trees.ContainsKey(fTree)) {
			chopQue.trees.Add(fTree, new WorkChopTree(chopQue, fTree));
			fTree.inChopQue = true;
			// The queued look is applied only while the design marker's renderer is visible, which
			// matches what ShowTreesInQueue would have shown.
			if (AManager<DesignManager>.getInstance().mineObject.renderer.enabled) {
				fTree.RenderQueued ();
			}
		}
	}
	
	public void RemoveFromChopQueue(TreeFlora fTree) {
		WorkChopTree tree;
		// The task is fetched here so the unit working on it can be interrupted. A tree that is
		// not queued is left unchanged, including its rendering.
		if (chopQue.trees.TryGetValue(fTree, out tree)) {
			chopQue.trees.Remove(fTree);
			fTree.inChopQue = false;
			if (tree.unit != null) {
				tree.unit.interruptTask();
			}
			fTree.RenderTextured();
		}
	}

    public void RemoveFromDebushQue(Shrub shrub)
    {
        // Unlike the tree version, the inChopQue flag is cleared even when the shrub was not
        // queued, and no unit is interrupted.
        deBushQue.shrubs.Remove(shrub);
        shrub.inChopQue = false;
    }

    public void AddToDeBushQue(Shrub shrub)
    {
        if (!deBushQue.shrubs.ContainsKey(shrub))
        {
            deBushQue.shrubs.Add(shrub, new WorkChopShrub(deBushQue, shrub));
            shrub.inChopQue = true;
        }
    }
	
	/// <summary>
	/// Linear scan that keeps the nearest tree with health of at least 90 that is not being chopped
	/// and is not on the unit's unpathable list. It returns null when nothing qualifies. For
	/// example, a tree 5 away with health 80 is skipped, so a tree 8 away with health 95 wins.
	/// </summary>
	public Transform FindClosestTree(Transform unit) {
		Vector3 unitPos = unit.transform.position;
		TreeFlora fTree = null;
		float treeDist = Mathf.Infinity;
		foreach(var treeObj in treeObjects)
		{
			float objDist = Vector3.Distance(unitPos, treeObj.transform.position);
			// The unit's APlayableEntity is looked up once per tree, so the unit needs that
			// component whenever any tree passes the earlier checks.
			if(objDist < treeDist && treeObj.health >= 90 && !treeObj.beingChopped && !unit.GetComponent<APlayableEntity>().unpathableIndexes.Contains(treeObj.treeIndex))
			{
				fTree = treeObj;
				treeDist = objDist;
			}
		}
		if (fTree == null)
			return null;
		return fTree.transform;
	}

	public Transform FindClosestTree2(Transform unit) {
		Vector3 unitPos = unit.transform.position;
		TreeFlora fTree = null;
		// Unlike FindClosestTree, this search ignores the unpathable list and starts from a finite
		// bound, so trees 99999 or more away are never returned.
		float treeDist = 99999f;
		foreach(var treeObj in treeObjects)
		{
			float objDist = Vector3.Distance(unitPos, treeObj.transform.position);
			if(objDist < treeDist && treeObj.health >= 90 && !treeObj.beingChopped)
			{
				fTree = treeObj;
				treeDist = objDist;
			}
		}
		if (fTree == null)
			return null;
		return fTree.transform;
	}
	
	public void CheckChopDesignation(Bounds box)
	{
		foreach(var treeObj in treeObjects)
		{
			// Only trees whose positions fall inside the box are selected. Shrubs are not
			// considered.
			if(box.Contains(treeObj.transform.position))
			{
				AManager<DesignManager>.getInstance().selectedTrees.Add (treeObj.transform);
			}
		}
	}
	
	public void Chop(Transform unit, TreeFlora fTree)
	{
		// Trees below 50 health are handled as stumps. DeStump also drops the tree from
		// treeObjects, while the normal chop only takes it out of the queue.
		if (fTree.health < 50f) {
			DeStump(unit, fTree);
			return;
		}
		fTree.Chop();
		chopQue.trees.Remove(fTree);
	}

    public void DeBush(Transform unit, Shrub shrub)
    {
        shrub.DeBush(unit);
        deBushQue.shrubs.Remove(shrub);
        // Clearing a shrub removes it from the queue and from the set, so neither the forage
        // search nor the save file sees it again.
        shrubObjects.Remove(shrub);
    }

	public void RemoveShrub(Shrub shrub, int replacementBlock) {
		// The shrub leaves the set before anything else happens. Its chopper is interrupted, its
		// chunk block is replaced with replacementBlock, and then its object is destroyed.
		shrubObjects.Remove(shrub);
		if (shrub.chopper != null) {
			shrub.chopper.GetComponent<APlayableEntity>().interruptTask();
		}
		deBushQue.shrubs.Remove(shrub);
		AManager<ChunkManager>.getInstance().AddBlock(shrub.chunkPos, shrub.blockPos, replacementBlock, true, false);
		Destroy(shrub.gameObject);
	}
	
	public void RemoveTree(TreeFlora fTree, int replacementBlock) {
		treeObjects.Remove(fTree);
		if (fTree.chopper != null) {
			fTree.chopper.GetComponent<APlayableEntity>().interruptTask();
		}
		chopQue.trees.Remove(fTree);
		AManager<ChunkManager>.getInstance().AddBlock(fTree.GetComponent<TreeFlora>().chunkPos, fTree.GetComponent<TreeFlora>().blockPos, replacementBlock, true, false);
		Destroy(fTree.gameObject);
	}
	
	public void DeStump(Transform unit, TreeFlora fTree) {
		chopQue.trees.Remove(fTree);
		fTree.DeStump();
		treeObjects.Remove(fTree);
	}
	
	/// <summary>
	/// Returns an empty string on success or the exception text on failure. The folder under saves/
	/// must already exist for the writer to open.
	/// </summary>
	public string SaveGame(string gameFolder) {
		// Write a save file
		StreamWriter writer = new StreamWriter("saves/" + gameFolder + "/tr.sav");
		try {
			string myLine = string.Empty;
			writer.WriteLine(treeObjects.Count);
			writer.WriteLine(shrubObjects.Count);
			
			foreach(TreeFlora tree in treeObjects)
			{
				myLine = tree.GetSaveData();
				writer.WriteLine(myLine);
				myLine = string.Empty;
			}

			foreach(var shrub in shrubObjects) {
				myLine = shrub.GetSaveData();
				writer.WriteLine(myLine);
				myLine = string.Empty;
			}
			
			// The fires are the children of this transform, parented there by AddFire, and each
			// one is stored as x/y/z world coordinates.
			foreach (Transform fire in this.transform) {
				myLine = fire.position.x + "/" + fire.position.y + "/" + fire.position.z;
				writer.WriteLine(myLine);
				myLine = string.Empty;
			}
			
			writer.Flush();
			writer.Close();
			return string.Empty;
		}
		catch (Exception e)
		{
			// Let the user know what went wrong.
			writer.Close();
			Debug.Log(e);
			return e.ToString();
		}
	}

	public void AddFire(Transform newFireObj) {
		// Once more than 50 children exist, a new fire is destroyed instead of being kept, so at
		// most 51 fires are held here.
		if (this.transform.childCount > 50) {
			Destroy (newFireObj.gameObject);
			return;
		}
		newFireObj.parent = this.transform;
	}

	/// <summary>
	/// Only the sets are emptied and their objects destroyed. The queues and fires are left as they
	/// are.
	/// </summary>
	public void ClearAll() {
		foreach(var shrub in shrubObjects) {
			Destroy(shrub.gameObject);
		}
		shrubObjects.Clear();
		foreach(var tree in treeObjects) {
			Destroy(tree.gameObject);
		}
		treeObjects.Clear();
	}
	
	public void LoadGame(string gameFolder) {
		
		var root = ((GameObject)AManager<ChunkManager>.getInstance().gameObject).transform;
		float voxelSize = AManager<ChunkManager>.getInstance().voxelSize;
		StreamReader reader = File.OpenText("saves/" + gameFolder + "/tr.sav");
		int treeCount = System.Int32.Parse(reader.ReadLine());
		int shrubCount = System.Int32.Parse(reader.ReadLine());
		for(int i = 0; i < treeCount; i++) {
			var theLine = reader.ReadLine();
			// The argument "/"[0] is the '/' char. Tree fields are chunk x/y/z, block x/y/z,
			// health, queued flag, and an optional on-fire flag.
			var splitLine = theLine.Split("/"[0]);
			var chunkX = int.Parse(splitLine[0]);
			var chunkY = int.Parse(splitLine[1]);
			var chunkZ = int.Parse(splitLine[2]);
			var blockX = int.Parse(splitLine[3]);
			var blockY = int.Parse(splitLine[4]);
			var blockZ = int.Parse(splitLine[5]);
			
			Transform newTree = UnityEngine.Object.Instantiate(treeObject, Vector3.zero, Quaternion.identity) as Transform;
			newTree.parent = ((GameObject)AManager<ChunkManager>.getInstance().gameObject).GetComponent<ChunkManager>().chunkArray[chunkX, chunkY, chunkZ].chunkObj.transform;
			// Centres the tree in x and z and stands it on top of the block. For example, with
			// voxelSize 1 and block (2,3,4), the local position is (2.5, 4, 4.5).
			newTree.localPosition = new Vector3((blockX * voxelSize) + (voxelSize/2), ((blockY * voxelSize) + voxelSize), (blockZ * voxelSize) + (voxelSize/2));
			newTree.GetComponent<TreeFlora>().blockPos = new Vector3(blockX, blockY, blockZ);
			newTree.GetComponent<TreeFlora>().chunkPos = new Vector3(chunkX, chunkY, chunkZ);
			// The integer overload of Random.Range excludes its upper bound, so type is 1 or 2.
			newTree.GetComponent<TreeFlora>().type = UnityEngine.Random.Range(1, 3);
			AddTree(newTree.GetComponent<TreeFlora>());
			newTree.GetComponent<TreeFlora>().health = float.Parse(splitLine[6]);
			if(Convert.ToBoolean(splitLine[7])) {
				newTree.GetComponent<TreeFlora>().inChopQue = true;
				AddToChopQue(newTree.GetComponent<TreeFlora>());
			}
			if(splitLine.Length > 9 && Convert.ToBoolean(splitLine[8])) {
				newTree.GetComponent<TreeFlora>().onFire = true;
			}
			newTree.GetComponent<TreeFlora>().Init();
		}
		for(int i = 0; i < shrubCount; i++) {
			var theLine = reader.ReadLine();
			// Shrub fields are chunk x/y/z, block x/y/z, berry count, and the queued flag, which
			// is checked only when the line has more than eight fields.
			var splitLine = theLine.Split("/"[0]);
			var chunkX = int.Parse(splitLine[0]);
			var chunkY = int.Parse(splitLine[1]);
			var chunkZ = int.Parse(splitLine[2]);
			var blockX = int.Parse(splitLine[3]);
			var blockY = int.Parse(splitLine[4]);
			var blockZ = int.Parse(splitLine[5]);
			
			Transform newShrub = UnityEngine.Object.Instantiate(shrubObject, Vector3.zero, Quaternion.identity) as Transform;
			newShrub.parent = ((GameObject)AManager<ChunkManager>.getInstance().gameObject).GetComponent<ChunkManager>().chunkArray[chunkX, chunkY, chunkZ].chunkObj.transform;
			newShrub.localPosition = new Vector3((blockX * voxelSize) + (voxelSize/2), ((blockY * voxelSize) + voxelSize), (blockZ * voxelSize) + (voxelSize/2));
			newShrub.GetComponent<Shrub>().blockPos = new Vector3(blockX, blockY, blockZ);
			newShrub.GetComponent<Shrub>().chunkPos = new Vector3(chunkX, chunkY, chunkZ);
			AddShrub(newShrub.GetComponent<Shrub>());
			newShrub.GetComponent<Shrub>().berryCount = int.Parse(splitLine[6]);
			if(splitLine.Length > 8 && Convert.ToBoolean(splitLine[7])) {
				newShrub.GetComponent<Shrub>().inChopQue = true;
				AddToDeBushQue(newShrub.GetComponent<Shrub>());
			}
			newShrub.GetComponent<Shrub>().Init(true);
		}
		
		string line = string.Empty;
		// Every line left after the tree and shrub lines is treated as a fire, until ReadLine
		// returns null at the end of the stream.
		while(line != null) {
			line = reader.ReadLine();
			if(line == null) break;
			var splitLine = line.Split("/"[0]);
			Transform newFire = UnityEngine.Object.Instantiate (((GameObject)AManager<ChunkManager>.getInstance().gameObject).GetComponent<ChunkManager>().fireObj, new Vector3(float.Parse(splitLine[0]), float.Parse(splitLine[1]), float.Parse(splitLine[2])), Quaternion.identity) as Transform;
			// Random.Range is called again each time the loop condition is checked, so the number
			// of leading expansion flags set to true varies between 1 and Length-1.
			for (int i = 0; i < UnityEngine.Random.Range(1, newFire.GetComponent<Fire>().fireExpansion.Length); i++) {
				newFire.GetComponent<Fire>().fireExpansion[i] = true;
			}
			newFire.Rotate (-90, 0, 0);
			newFire.GetComponent<Fire>().Init(null);
			// The fire may be destroyed right away if the fire cap has already been reached.
			AddFire(newFire);
		}
		
		reader.Close();
	}

	private class TreeWorkPool : iPool
	{
		public Dictionary<TreeFlora, WorkChopTree> trees = new Dictionary<TreeFlora, WorkChopTree>();

		public TreeWorkPool()
		{
			
		}

		/// <summary>
		/// metric carries the best priority found so far across pools. A task wins only if it beats
		/// that value and the entity can perform it, and the winning value is written back for the
		/// next pool to compare against.
		/// </summary>
		public AWorkTask getWork(ALivingEntity entity, ref float metric)
		{
			Coordinate myCoords = entity.coordinate;
			WorkChopTree closest = null;
			foreach(var tree in trees)
			{
				if(tree.Key.beingChopped)
				{
					// A beingChopped mark is cleared when its task has no unit or that unit no
					// longer has the task on its stack, so the tree can be assigned again.
					if(tree.Value.unit == null || !tree.Value.unit.taskStackContains(tree.Value))
					{
						tree.Key.beingChopped = false;
					}
					else
						continue;
				}
				float testMetric = tree.Value.getPriority(entity.coordinate);
				if(testMetric < metric && entity.canPerformWork(tree.Value))
				{
					metric = testMetric;
					closest = tree.Value;
				}
			}
			return closest;
		}

		public void onComplete(AWorkTask t)
		{
			// Only successful chops leave the queue. A failed task stays so another unit can take
			// it.
			if(t.completedSuccessfully && t is WorkChopTree)
			{
				var tree = t as WorkChopTree;
				trees.Remove(tree.getTree());
			}
		}
	}

	private class DeBushWorkPool : iPool {
		public Dictionary<Shrub, WorkChopShrub> shrubs = new Dictionary<Shrub, WorkChopShrub>();
		
		public DeBushWorkPool() {
			
		}
		
		public AWorkTask getWork(ALivingEntity entity, ref float metric) {
			Coordinate myCoords = entity.coordinate;
			WorkChopShrub closest = null;
			foreach(var shrub in shrubs) {
				// A shrub that is busy with either de-bushing or gathering but has no live task
				// gets only its beingDeBushed mark cleared.
				if(shrub.Key.beingDeBushed || shrub.Key.beingGathered) {
					if(shrub.Value.unit == null || !shrub.Value.unit.taskStackContains(shrub.Value)) {
						shrub.Key.beingDeBushed = false;
					}
					else
						continue;
				}
				float testMetric = shrub.Value.getPriority(entity.coordinate);
				if(testMetric < metric && entity.canPerformWork(shrub.Value)) {
					metric = testMetric;
					closest = shrub.Value;
				}
			}
			return closest;
		}
		
		public void onComplete(AWorkTask t) {
			if(t.completedSuccessfully && t is WorkChopShrub) {
				var shrub = t as WorkChopShrub;
				shrubs.Remove(shrub.getShrub());
			}
		}
	}

	private class IndependentTreeWorkPool : iPool {

		public IndependentTreeWorkPool() {
			
		}
		
		/// <summary>
		/// Creates a new WorkChopTree for the nearest tree with health of at least 90 that is not
		/// being chopped, measured by straight distance to the entity. It works from the whole tree
		/// set rather than a queue.
		/// </summary>
		public AWorkTask getWork(ALivingEntity entity, ref float metric) {
			Coordinate myCoords = entity.coordinate;
			TreeFlora closest = null;
			foreach(var tree in AManager<TerrainObjectManager>.getInstance().treeObjects)
			{
				if(tree.health < 90)
				{
					continue;
				}
				if(tree.beingChopped)
				{
					continue;
				}
				float testMetric = Vector3.Distance(Coordinate.FromChunkBlock(tree.chunkPos,tree.blockPos).absolute, myCoords.absolute);
				if(testMetric < metric)
				{
					metric = testMetric;
					closest = tree;
				}
			}
			if(closest == null)
				return null;
			return new WorkChopTree(this, closest);
		}
		
		public void onComplete(AWorkTask t) {
			if(t.completedSuccessfully && t is WorkChopTree) {
				var tree = t as WorkChopTree;
			}
		}
	}

	private class ForageShrubWorkPool : iPool {
		
		public ForageShrubWorkPool() {
			
		}
		
		/// <summary>
		/// Offers a WorkForageShrub for the nearest shrub that has berries and is not being
		/// gathered or de-bushed, and lowers metric the same way the other pools do.
		/// </summary>
		public AWorkTask getWork(ALivingEntity entity, ref float metric) {
			Coordinate myCoords = entity.coordinate;
			Shrub closest = null;
			foreach(var shrub in AManager<TerrainObjectManager>.getInstance().shrubObjects)
			{
				if(shrub.berryCount <= 0)
				{
					continue;
				}
				if(shrub.beingGathered || shrub.beingDeBushed)
				{
					continue;
				}
				float testMetric = Vector3.Distance(Coordinate.FromChunkBlock(shrub.chunkPos,shrub.blockPos).absolute, myCoords.absolute);
				if(testMetric < metric)
				{
					metric = testMetric;
					closest = shrub;
				}
			}
			if(closest == null)
				return null;
			return new WorkForageShrub(this, closest);
		}
		
		public void onComplete(AWorkTask t) {
			if(t.completedSuccessfully && t is WorkForageShrub) {
				var shrub = t as WorkForageShrub;
			}
		}
	}
}
