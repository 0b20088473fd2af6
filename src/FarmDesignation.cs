/*
 * Manages a farm zone as a list of blocks, each with an integer growth state in farmState kept
 * parallel to the base class's blocks and chunks lists. Update advances planted blocks on a timer,
 * swaps in half- and full-grown crop blocks, and halts each block at fixed stages until it is
 * tended. getWork turns halted or empty blocks into WorkFarmBlock tasks, ProcessBlock applies one
 * sow, hoe or harvest step to a block, and onComplete drops finished tasks. The farm also saves
 * and loads itself as one slash-separated line and draws its own selection window.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Timber_and_Stone;
using Timber_and_Stone.Blocks;
using Timber_and_Stone.Tasks;

/// <summary>
/// Index i of farmState, blocks and chunks describes one block; AddBlock and LoadFarmSaveLine
/// append to all three together, and the loops here rely on the lengths matching.
/// </summary>
public class FarmDesignation : ADesignation, IGUIWindow, iPool {

    /// <summary>
    /// Stores the current crop type:
    /// [0]: cotton
    /// [1]: wheat
    /// [2]: potato
    /// [3]: carrot
    /// [4]: pumpkin
    /// [5]: turnip
    /// [6]: corn
    /// [7]: flax
    /// </summary>
    public int crop
    {
        get { return _crop; }
        // Assigning through the setter also picks the block types GrowFarms places; writing _crop
        // directly would leave them stale.
        set { _crop = value; SetCrop(value); }
    }
    int _crop;
    /// <summary>
    /// Stores the current state of the farm blocks.
    /// 
    /// -99: not planted
    ///  -x: growth stage x reached, waiting for a farmer to tend it
    /// >=0: growing, advanced on each farm tick
    /// </summary>
    public List<int> farmState;

    /// <summary>
    /// the rate at which the farm counter advances towards the next farm tick.
    /// </summary>
    public float growthRate;
    /// <summary>
    /// Accumulates growthRate per second; on reaching 40 a farm tick happens and it resets to 0,
    /// dropping any overshoot. With growthRate 2 a tick comes about every 20 seconds.
    /// </summary>
    public float farmCounter;
    /// <summary>
    /// When false, unplanted (-99) blocks get no Sow task from getWork and lie fallow, including
    /// blocks just added by AddBlock.
    /// </summary>
    public bool replant;
    /// <summary>
    /// At most one task per block coordinate; an entry stays until onComplete sees a successful
    /// finish or RemoveFarm clears the map, so a task that ends unsuccessfully is offered again.
    /// </summary>
    public Dictionary<Coordinate, WorkFarmBlock> workTasks = new Dictionary<Coordinate, WorkFarmBlock>();

    /// <summary>
    /// Block types placed at stages 7 and 14; set only by SetCrop, so they are null until crop has
    /// been assigned.
    /// </summary>
    private BlockFarm halfFarm;
    private BlockFarm fullFarm;

    /// <summary>
    /// Switches GUIwindow between the normal controls and the confirm/cancel prompt.
    /// </summary>
    private bool confirmRemove;

    private void Start()
    {
        farmCounter = 0;
    }

    private void Update()
    {
        GrowFarms();
    }
    
    /// <summary>
    /// Values outside 0 to 7 change nothing and keep whatever block types were set before.
    /// </summary>
    private void SetCrop(int c)
    {
        if (c == 0) // cotton
        {
            halfFarm = BlockProperties.BlockFarmCottonHalf;
            fullFarm = BlockProperties.BlockFarmCottonFull;
        }
        else if (c == 1) // wheat
        {
            halfFarm = BlockProperties.BlockFarmWheatHalf;
            fullFarm = BlockProperties.BlockFarmWheatFull;
        }
        else if (c == 2) // potato
        {
            halfFarm = BlockProperties.BlockFarmPotatoHalf;
            fullFarm = BlockProperties.BlockFarmPotatoHalf; // no difference in model
        }
        else if (c == 3) // carrot
        {
            halfFarm = BlockProperties.BlockFarmCarrotHalf;
            fullFarm = BlockProperties.BlockFarmCarrotFull;
        }
        else if (c == 4) // pumpkin
        {
            halfFarm = BlockProperties.BlockFarmPumpkinHalf;
            fullFarm = BlockProperties.BlockFarmPumpkinFull;
        }
        else if (c == 5) //turnip
        {
            halfFarm = BlockProperties.BlockFarmTurnipHalf;
            fullFarm = BlockProperties.BlockFarmTurnipFull;
        }
        else if (c == 6) // corn
        {
            halfFarm = BlockProperties.BlockFarmCornHalf;
            fullFarm = BlockProperties.BlockFarmCornFull;
        }
        else if (c == 7) // flax
        {
            halfFarm = BlockProperties.BlockFarmFlaxHalf;
            fullFarm = BlockProperties.BlockFarmFlaxFull;
        }
    }


    /// <summary>
    /// Maps crop 0 to 7 onto resource indices 32 to 39 in order, e.g. wheat (1) gives 33; any other
    /// value falls through to flax's 39.
    /// </summary>
    public int GetSeedResourceIndex()
    {
        if (crop == 0) // cotton
        {
            return 32;
        }
        else if (crop == 1) // wheat
        {
            return 33;
        }
        else if (crop == 2) // potato
        {
            return 34;
        }
        else if (crop == 3) // carrot
        {
            return 35;
        }
        else if (crop == 4) // pumpkin
        {
            return 36;
        }
        else if (crop == 5) //turnip
        {
            return 37;
        }
        else if (crop == 6) // corn
        {
            return 38;
        }
        // flax
        return 39;
    }

    /// <summary>
    /// Every new block starts unplanted (-99), so it only becomes work once getWork hands out a Sow
    /// task for it.
    /// </summary>
    public override void AddBlock(Vector3 chunk, Vector3 block)
    {
        blocks.Add(block);
        chunks.Add(chunk);
        farmState.Add(-99);
    }

    /// <summary>
    /// Trace for one block: 0,1,2,3, then 4 is stored as -4 and waits for a Hoe; once hoed back to
    /// 4 it climbs through 7 (half block placed) to -8, then -12, then 14 (full block placed), -15
    /// and finally -18, the harvest state. Negative and -99 states never advance here.
    /// </summary>
    public void GrowFarms()
    {
        // Scaled by Time.deltaTime, so growth speed does not depend on frame rate; a growthRate of
        // 0 stops all growth.
        farmCounter += growthRate * Time.deltaTime;
        if (farmCounter < 40)
        {
            return;
        }
        farmCounter = 0;

        for (int i = 0; i < farmState.Count; i++)
        {
            if (farmState[i] >= 0)
            {
                farmState[i]++;
                if (farmState[i] == 4 || farmState[i] == 8 || farmState[i] == 12 || farmState[i] == 15 || farmState[i] == 18)
                {
                    farmState[i] = -(farmState[i]);
                }
                else if (farmState[i] == 7)
                {
                    // Stages 7 and 14 only change the model; the state stays positive, so growth
                    // carries on at the next tick.
                    AManager<ChunkManager>.getInstance().AddBlock(chunks[i], blocks[i], halfFarm.getID(), true, false);
                }
                else if (farmState[i] == 14)
                {
                    AManager<ChunkManager>.getInstance().AddBlock(chunks[i], blocks[i], fullFarm.getID(), true, false);
                }
            }
        }
    }

    public void RemoveFarm()
    {
        // Takes the transform out of DesignManager's farm list before the object is destroyed at
        // the end.
        AManager<DesignManager>.getInstance().farmZones.Remove(transform);

        // Only units that still carry the task on their stack are interrupted; a leftover unit
        // reference on its own is ignored.
        foreach (KeyValuePair<Coordinate, WorkFarmBlock> pair in workTasks)
        {
            if (pair.Value.unit != null && pair.Value.unit.taskStackContains(pair.Value))
            { // if a unit is assigned the block work, unassign them and fix their current task
                pair.Value.unit.interruptTask();
            }
        }
        // Cleared after the loop because a Dictionary cannot be modified while foreach is
        // enumerating it.
        workTasks.Clear();

        int i = 0;
        for (i = 0; i < farmState.Count; i++)
        {
            // set all farm blocks to dirt

            AManager<ChunkManager>.getInstance().AddBlock(chunks[i], blocks[i], 4, true, false);
            // Besides resetting the block id, clears the isFarm flag in the chunk's stored block
            // data, indexing chunkArray and blocks with the saved coordinates truncated to int.
            AManager<ChunkManager>.getInstance().chunkArray[(int)chunks[i].x, (int)chunks[i].y, (int)chunks[i].z].blocks[(int)blocks[i].x, (int)blocks[i].y, (int)blocks[i].z].isFarm = false;
        }

        // Unity defers Destroy to the end of the frame, so code after RemoveFarm in the same call
        // still runs.
        Destroy(gameObject);
    }

    /// <summary>
    /// check to see if enough seeds are available for the selected crop type.
    /// </summary>
    public bool CheckFarmResources()
    {
        // Uses the same 32 to 39 mapping as GetSeedResourceIndex; any nonzero stock counts, so a
        // single seed is enough.
        if (crop == 0) // cotton
        {
            if (AManager<ResourceManager>.getInstance().materials[32] == 0) 
                return false;
            return true;
        }
        else if (crop == 1) // wheat
        {
            if (AManager<ResourceManager>.getInstance().materials[33] == 0) 
                return false;
            return true;
        }
        else if (crop == 2) // potato
        {
            if (AManager<ResourceManager>.getInstance().materials[34] == 0) 
                return false;
            return true;
        }
        else if (crop == 3) // carrot
        {
            if (AManager<ResourceManager>.getInstance().materials[35] == 0) 
                return false;
            return true;
        }
        else if (crop == 4) // pumpkin
        {
            if (AManager<ResourceManager>.getInstance().materials[36] == 0) 
                return false;
            return true;
        }
        else if (crop == 5) //turnip
        {
            if (AManager<ResourceManager>.getInstance().materials[37] == 0) 
                return false;
            return true;
        }
        else if (crop == 6) // corn
        {
            if (AManager<ResourceManager>.getInstance().materials[38] == 0) 
                return false;
            return true;
        }
        else if (crop == 7) // flax
        {
            if (AManager<ResourceManager>.getInstance().materials[39] == 0) 
                return false;
            return true;
        }
        // Crop values outside 0 to 7 report no seeds, whereas GetSeedResourceIndex falls back to
        // flax.
        return false;
    }
    
    /// <summary>
    /// Plants the specified crop on the parent farm's block, or if it's planted, harvests it.
    /// </summary>
    /// <param name="chunk">
    /// the chunk location of the block
    /// </param>
    /// <param name="block">
    /// the block location
    /// </param>
    /// <returns>
    /// The negated seed resource index when seeds were planted, the crop type when the block was harvested, and -1 otherwise.
    /// </returns>
    public int ProcessBlock(Vector3i chunk, Vector3i block)
    {
        // Stays -1 for a hoe step, so callers get -1 both for hoeing and for a block not in this
        // farm.
        int blockHarvested = -1;

        int workIndex = -1;
        // Linear search; the first entry whose chunk and block both equal the arguments wins.
        for (int i = 0; i < blocks.Count; i++)
        {
            if (chunks[i] == chunk && blocks[i] == block)
            {
                // found block match
                workIndex = i;
                break;
            }
        }

        if (workIndex == -1)
        {
            return -1;
        }

        // Sowing places the generic farmland block and starts growth at 0. It returns the negated
        // seed index, e.g. -33 for wheat, so the sign separates a sowing from a harvest result of
        // 0 to 7.
        if (farmState[workIndex] == -99) // not planted
        {
            AManager<ChunkManager>.getInstance().AddBlock(chunks[workIndex], blocks[workIndex], (ushort)BlockProperties.BlockFarm.getID(), true, false);
            farmState[workIndex] = 0;

            return -GetSeedResourceIndex();
        }
        else if (farmState[workIndex] == -18)
        { // harvest
            // Harvest writes block id 4 and puts the state back to -99, so with replant off
            // getWork makes no new work for this block.
            AManager<ChunkManager>.getInstance().AddBlock(chunks[workIndex], blocks[workIndex], 4, true, false);
            farmState[workIndex] = -99;

            blockHarvested = crop;
        }
        else
        { // hoe
            // Flips the sign of the state, so a waiting -8 becomes 8 and GrowFarms resumes from
            // there.
            farmState[workIndex] = -farmState[workIndex];
        }

        return blockHarvested;
    }

    /// <summary>
    /// Layout: position x/y/z, scale x/y/z, crop, replant, count, then count growth states, count
    /// block triples and count chunk triples written as x,y,z, each followed by '/'. The trailing
    /// slash leaves an empty last token after Split.
    /// </summary>
    public string GetFarmSaveLine()
    {
        string farmLine = string.Empty;

        farmLine += transform.position.x + "/" + transform.position.y + "/" + transform.position.z + "/";
        farmLine += transform.localScale.x + "/" + transform.localScale.y + "/" + transform.localScale.z + "/";
        farmLine += crop + "/";
        farmLine += replant + "/";

        farmLine += string.Empty + farmState.Count + "/";
        for (int i = 0; i < farmState.Count; i++)
        {
            farmLine += string.Empty + farmState[i] + "/";
        }
        for (int i = 0; i < blocks.Count; i++)
        {
            farmLine += string.Empty + blocks[i].x + "," + blocks[i].y + "," + blocks[i].z + "/";
        }
        for (int i = 0; i < chunks.Count; i++)
        {
            farmLine += string.Empty + chunks[i].x + "," + chunks[i].y + "," + chunks[i].z + "/";
        }

        return farmLine;
    }

    /// <summary>
    /// Appends to farmState, blocks and chunks without clearing them, so it expects a fresh farm.
    /// For count 2, states are tokens 9 and 10, blocks 11 and 12, chunks 13 and 14.
    /// </summary>
    public void LoadFarmSaveLine(string line)
    {
        string[] tokens = line.Split('/');

        float posX, posY, posZ;
        posX = float.Parse(tokens[0]);
        posY = float.Parse(tokens[1]);
        posZ = float.Parse(tokens[2]);
        transform.position = new Vector3(posX, posY, posZ);

        float sclX, sclY, sclZ;
        sclX = float.Parse(tokens[3]);
        sclY = float.Parse(tokens[4]);
        sclZ = float.Parse(tokens[5]);
        transform.localScale = new Vector3(sclX, sclY, sclZ);

        // Goes through the property so SetCrop picks the block types.
        crop = int.Parse(tokens[6]);
        replant = bool.Parse(tokens[7]);

        int size = int.Parse(tokens[8]);

        for(int i = 9;i<size+9;i++)
        {
            farmState.Add(int.Parse(tokens[i]));
        }

        float blkX, blkY, blkZ;
        for(int i = (9+size);i<size*2+9;i++)
        {
            string[] block = tokens[i].Split(',');
            // Parsed as int and then stored as float, so block and chunk coordinates in the line
            // must be whole numbers.
            blkX = int.Parse(block[0]);
            blkY = int.Parse(block[1]);
            blkZ = int.Parse(block[2]);
            blocks.Add(new Vector3(blkX, blkY, blkZ));
        }

        float chkX, chkY, chkZ;
        for(int i = (9+size*2);i<size*3+9;i++)
        {
            string[] chunk = tokens[i].Split(',');
            chkX = int.Parse(chunk[0]);
            chkY = int.Parse(chunk[1]);
            chkZ = int.Parse(chunk[2]);
            chunks.Add(new Vector3(chkX, chkY, chkZ));
        }


    }

    /// <summary>
    /// Lowercase plural names for the window title; values outside 0 to 7 fall back to flax.
    /// </summary>
    public string GetCropString()
    {
        if (crop == 0) // cotton
        {
            return "cotton";
        }
        else if (crop == 1) // wheat
        {
            return "wheat";
        }
        else if (crop == 2) // potato
        {
            return "potatoes";
        }
        else if (crop == 3) // carrot
        {
            return "carrots";
        }
        else if (crop == 4) // pumpkin
        {
            return "pumpkins";
        }
        else if (crop == 5) //turnip
        {
            return "turnips";
        }
        else if (crop == 6) // corn
        {
            return "corn";
        }
        // flax
        return "flax";
    }
    
    /// <summary>
    /// metric carries the lowest priority found so far, possibly from other pools. A task is
    /// returned, and metric lowered, only when one here beats it and the entity can perform it;
    /// otherwise the result is null.
    /// </summary>
    public AWorkTask getWork(ALivingEntity entity, ref float metric)
    {
        Coordinate entityCoordinate = entity.coordinate;
        AWorkTask nearestTask = null;
        

        // First pass creates missing tasks for waiting blocks: -18 gives Harvest, -99 gives Sow
        // only when replant is on, and any other negative stage gives Hoe. Blocks at 0 or above
        // get none.
        for (int i = 0; i < blocks.Count; i++)
        {
            int farmStateTemp = farmState[i];
            if (farmState[i] < 0)
            {
                Coordinate c = Coordinate.FromChunkBlock(chunks[i], blocks[i]);
                if (!workTasks.ContainsKey(c))
                { // add a new work block for this coordinate
                    if (farmStateTemp == -18)
                    { // harvest state
                        workTasks.Add(c, new WorkFarmBlock(this, c, this, WorkFarmBlock.FarmState.Harvest));
                    }
                    else if (farmStateTemp == -99)
                    {
                        if (replant)
                        { // replant block state
                            workTasks.Add(c, new WorkFarmBlock(this, c, this, WorkFarmBlock.FarmState.Sow));
                        }
                    }
                    else
                    { // hoe
                        workTasks.Add(c, new WorkFarmBlock(this, c, this, WorkFarmBlock.FarmState.Hoe));
                    }
                }
            }
        }
        // Second pass picks the candidate; a task still on its assigned unit's stack is skipped,
        // so two units don't take the same block.
        foreach (KeyValuePair<Coordinate, WorkFarmBlock> work in workTasks) // for each WorkFarmBlock in workTasks
        {
            if (work.Value.unit != null)
            { // if assigned to unit already
                if (work.Value.unit.taskStackContains(work.Value))
                { // if assigned block is in stack
                    continue; // skip to next work item
                }
                else
                { // work item is no longer being executed
                    // The unit no longer holds this task, so the claim is dropped and the task is
                    // free again, including for this entity.
                    work.Value.unit = null;
                }
            }
            float newMetric = work.Value.getPriority(entity.coordinate);
            if (newMetric < metric && entity.canPerformWork(work.Value))
            { // higher priority found and can the unit accept this work?
                metric = newMetric;
                nearestTask = work.Value;
            }
        }

        return nearestTask;
    }

    public void onComplete(AWorkTask t)
    {
        // Only successful tasks leave the pool; a failed one keeps its entry and getWork hands it
        // out again.
        if (t.completedSuccessfully) { // task is done, remove from pool
            WorkFarmBlock ta = t as WorkFarmBlock;
            if (ta != null) {
                workTasks.Remove(ta.coordinate);
            }
        }
    }

    /// <summary>
    /// Immediate-mode GUI that redraws and handles input on every GUI event; state between calls
    /// lives in fields such as confirmRemove and replant.
    /// </summary>
    public void GUIwindow()
    {
        // While the build cursor's renderer is hidden, the selection is cleared and nothing is
        // drawn.
        if (!AManager<DesignManager>.getInstance().buildObject.GetComponent<Renderer>().enabled)
        {
            AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().selectedObject = null;
            return; // don't update if the cursor is not hovering over a block.
        }

        GUIManager g = AManager<GUIManager>.getInstance();
        GUI.skin = g.skin;

        Vector3 screenPos = Camera.main.WorldToViewportPoint(transform.position);

        // Viewport coordinates run 0 to 1 from the bottom-left while GUI rects start at the
        // top-left, hence the y flip. At viewport (0.5, 0.25) on a 1920x1080 screen the 300x160
        // window sits at (980, 810).
        Rect win = new Rect((Screen.width * screenPos.x) + 20, Screen.height - (Screen.height * screenPos.y), 300, 160);
        if (win.Contains(Event.current.mousePosition))
        {
            AManager<GUIManager>.getInstance().mouseInGUI = true;
        }
        if (!AManager<Options>.getInstance().toggleOptions[(int)Options.OptionTypes.TransparentWindows])
        {
            GUI.Box(win, string.Empty, AManager<GUIManager>.getInstance().boxBGStyle);
        }

        string title = GetCropString();
        // Capitalizes the first letter, e.g. potatoes becomes Potatoes Farm.
        title = Char.ToUpper(title[0]) + title.Substring(1) + " Farm";
        GUI.Box(win, title, AManager<GUIManager>.getInstance().windowStyle);

        // Removal takes two steps: Remove only sets confirmRemove, and Confirm on the next screen
        // removes the farm.
        if (!confirmRemove)
        {
            if (replant)
            {
                GUI.Label(new Rect(win.xMin, win.yMin+30, win.width,24), "Farmers will reseed after harvest.", AManager<GUIManager>.getInstance().centeredTextStyle);
                if (GUI.Button(new Rect(win.xMin + 60, win.yMin + 66, 180, 24), "Do Not Reseed", AManager<GUIManager>.getInstance().buttonStyle))
                {
                    replant = false;
                }
            }
            else
            {
                GUI.Label(new Rect(win.xMin, win.yMin+30, win.width,24), "Farmers will not reseed after harvest.", AManager<GUIManager>.getInstance().centeredTextStyle);
                if (GUI.Button(new Rect(win.xMin + 60, win.yMin + 66, 180, 24), "Reseed", AManager<GUIManager>.getInstance().buttonStyle))
                {
                    replant = true;
                }
            }

            // The button itself has no text; the label drawn over the same rect supplies it in the
            // centered text style.
            if (GUI.Button(new Rect(win.xMin + 56, win.yMin + 110, 184, 28), string.Empty, AManager<GUIManager>.getInstance().buttonStyle))
            {
                confirmRemove = true;
            }
            GUI.Label(new Rect(win.xMin + 56, win.yMin + 110, 184, 28), "Remove " + title, AManager<GUIManager>.getInstance().centeredTextStyle);
        }
        else
        {
            GUI.Label(new Rect(win.xMin, win.yMin + 40, win.width, 24), "Are you sure? Removing this", AManager<GUIManager>.getInstance().centeredTextStyle);

            GUI.Label(new Rect(win.xMin, win.yMin + 64, win.width, 24), "farm will destroy it's crops.", AManager<GUIManager>.getInstance().centeredTextStyle);


            if (GUI.Button(new Rect(win.xMin + 40, win.yMin + 110, 100, 24), "Confirm", AManager<GUIManager>.getInstance().buttonStyle))
            {
                // Destroy inside RemoveFarm takes effect at frame end, so the two lines after it
                // still run and clear the selection.
                RemoveFarm();
                confirmRemove = false;
                AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().selectedObject = null;
            }
            if (GUI.Button(new Rect(win.xMin + 164, win.yMin + 110, 100, 24), "Cancel", AManager<GUIManager>.getInstance().buttonStyle))
            {
                confirmRemove = false;
            }
        }
    }

    /// <summary>
    /// Plain pair of a block coordinate and the farm action wanted there.
    /// </summary>
    public class FarmWork
    {
        public WorkFarmBlock.FarmState state;
        public Coordinate coordinate;

        public FarmWork(Coordinate coordinate, WorkFarmBlock.FarmState state)
        {
            this.state = state;
            this.coordinate = coordinate;
        }
    }
}
