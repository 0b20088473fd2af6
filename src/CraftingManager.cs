/*
 * Tracks the colony's placed structures and crafting orders, and feeds them to the faction's work
 * system through four work pools registered in Start. Structures move from the build pool into
 * builtStructures and into category sets (storage, workshops, beds, chairs, troughs), which lookup
 * helpers such as FindChair, FindBeds, FindStorage and GetStorageCap then scan. Each pool's
 * getWork receives a shared metric by reference and either declines or returns a task while
 * updating that metric for the pools asked after it. SaveGame and LoadGame write and read one text
 * file in a fixed order of sections, so a change to one has to be mirrored in the other.
 */
using UnityEngine;
using System.Collections.Generic;

public class CraftingManager : AManager<CraftingManager>
{
    /// <summary>
    /// Workshops are matched by Unity tag in CheckWorkshop and WorkShopExists, so the set holds
    /// each object once but can hold several objects with the same tag.
    /// </summary>
    public HashSet<BuildStructure> workshops = new HashSet<BuildStructure>();
    /// <summary>
    /// Every finished structure, added by StructureIsBuilt or LoadGame and removed by
    /// RemoveStructure; SaveGame writes this set as the built-structures section.
    /// </summary>
    public HashSet<BuildStructure> builtStructures = new HashSet<BuildStructure>();

    /// <summary>
    /// LoadGame fills these category sets from each built structure's tag, so a structure appears
    /// both in builtStructures and in its category set.
    /// </summary>
    public HashSet<BuildStructure> bedStructures = new HashSet<BuildStructure>();
    public HashSet<BuildStructure> chairStructures = new HashSet<BuildStructure>();
    /// <summary>
    /// Holds structures whose storageIndex is above zero; GetStorageCap and FindStorage scan it,
    /// counting any Wagon in it toward every storage type.
    /// </summary>
    public HashSet<BuildStructure> storageStructures = new HashSet<BuildStructure>();
    /// <summary>
    /// Shared by reference with FillTroughPool, so a trough added here is seen by that pool's next
    /// getWork with no extra registration.
    /// </summary>
    public HashSet<BuildStructure> troughStructures = new HashSet<BuildStructure>();

    /// <summary>
    /// Structures waiting for construction, keyed by the BuildStructure component so that
    /// AddStructure cannot queue one twice.
    /// </summary>
    BuildStructurePool structuresQue = new BuildStructurePool();
    /// <summary>
    /// Player-ordered crafts in first-come order; the pool hands out the first eligible entry.
    /// </summary>
    CraftResourcePool craftingPool = new CraftResourcePool();

    /// <summary>
    /// Returns the pool's own list, not a copy, so callers that add or remove items change what
    /// workers are offered; the setter ignores assignments.
    /// </summary>
    public List<Timber_and_Stone.Tasks.WorkCraftResource> craftingQue { get { return craftingPool.queue; } private set { } }

    /// <summary>
    /// Tracks the troughs that currently have a fill task; RemoveStructure removes entries from its
    /// pool directly.
    /// </summary>
    private FillTroughPool fillTroughPool;

    public Transform goblinFireObj;

    void Start()
    {
        // Created here rather than in a field initializer, since a C# field initializer cannot
        // read the instance field troughStructures.
        fillTroughPool = new FillTroughPool(troughStructures);

        // Each pool is registered under a string key on the controller's work pool, and the
        // manager keeps its own references so that later calls can add to and remove from the same
        // objects.
        AFactionController controller = AManager<WorldManager>.getInstance().controllerObj.GetComponent<AFactionController>();
        controller.getWorkPool().RegisterPool("vanilla.build.structure", structuresQue);
        controller.getWorkPool().RegisterPool("vanilla.craft.resource", craftingPool);
        // The keep-in-storage pool keeps no reference here; it builds and trims its queues itself
        // from the ResourceManager's keepInStorage and materials values.
        controller.getWorkPool().RegisterPool("vanilla.craft.resource.keep", new CraftResourceKeepInStoragePool());
        controller.getWorkPool().RegisterPool("vanilla.fill.trough", fillTroughPool);
    }

    void Update()
    {

    }

    /// <summary>
    /// Adds the crafting object to the crafting que.
    /// </summary>
    /// <param name="craftObject">Craft object.</param>
    public void AddCraft(Transform craftObject)
    {
        // GetComponent yields null when the object has no Resource, and the overload below turns
        // that into a no-op.
        AddCraft(craftObject.GetComponent<Resource>());
    }
    /// <summary>
    /// There is no duplicate check, so queuing the same resource twice creates two independent
    /// tasks.
    /// </summary>
    public void AddCraft(Resource craftObject)
    {
        if (craftObject == null) return;
        // The task is created with craftingPool as its pool; CraftResourcePool.onComplete removes
        // it from this same list once it completes successfully.
        craftingPool.queue.Add(new Timber_and_Stone.Tasks.WorkCraftResource(craftingPool, craftObject));
    }
    /// <summary>
    /// Adds the structure to the construction query.
    /// </summary>
    /// <param name="structureObj">Structure Object to add</param>
    public void AddStructure(Transform structureObj)
    {
        // The transform must carry a BuildStructure; that component is the dictionary key, the
        // same key that StructureIsBuilt and CancelConstruction use.
        BuildStructure structureObject = structureObj.GetComponent<BuildStructure>();
        if (!structuresQue.pool.ContainsKey(structureObject))
        {
            structuresQue.pool.Add(structureObject, new Timber_and_Stone.Tasks.WorkBuildStructure(structuresQue, structureObject.transform));
            // The designation meshes are rebuilt only when a new entry was added, so adding a
            // structure that is already queued costs nothing.
            AManager<DesignManager>.getInstance().RebuildDesignationMesh (1);
            AManager<DesignManager>.getInstance().RebuildDesignationMesh (2);
        }
    }
    public void AddWorkshop(BuildStructure structureObj)
    {
        // HashSet ignores repeats, so LoadGame and other callers can add the same workshop without
        // creating duplicates.
        workshops.Add(structureObj);
    }

    /// <summary>
    /// Finds a chair.
    /// </summary>
    /// <returns>The chair.</returns>
    /// <param name="unit">unit (object, position)</param>
    /// <param name="distance">Radius Distance</param>
    public Transform FindChair(Transform unit, float distance)
    {
        // Returns null at once instead of scanning an empty set.
        if (chairStructures.Count == 0)
        {
            return null;
        }

        BuildStructure structure = null;
        float minDistance = Mathf.Infinity;

        // Keeps the closest free chair by straight-line distance, and on a tie keeps the first one
        // met in set order. For example, free chairs at distances 4 and 2.5 give the one at 2.5.
        foreach (BuildStructure chair in chairStructures)
        {
            // Chairs still under construction or in use are skipped, so the result is null when
            // every chair is busy.
            if (!chair.beingBuilt && !chair.beingUsed)
            {
                float currentDistance = Vector3.Distance(unit.position, chair.transform.position);
                if (currentDistance < minDistance && !chair.beingUsed)
                {
                    structure = chair;
                    minDistance = currentDistance;
                }
            }           
        }

        // Reached when chairs exist but none of them qualifies.
        if (structure == null)
        {
            return null;
        }

        return structure.transform;
    }

    /// <summary>
    /// Find an available and assigned bed for the specific unit
    /// </summary>
    /// <returns>The beds.</returns>
    /// <param name="unit">Finding the bed for a specific unit.</param>
    public HashSet<BuildStructure> FindBeds(APlayableEntity unit)
    {
        // Returns every qualifying bed rather than the nearest one; an empty set means no bed
        // fits.
        HashSet<BuildStructure> result = new HashSet<BuildStructure>();

        foreach(BuildStructure bedstruct in bedStructures)
        {
            // Only beds that are finished and not occupied are considered further.
            if(!bedstruct.beingBuilt && !bedstruct.isOccupied())
            {
                // A bed for which GetWorkingPositions returns null for this unit is left out.
                if(bedstruct.GetWorkingPositions(unit) == null)
                {
                    continue;
                }

                // An owned bed is kept only for the unit whose unitName equals ownerName as an
                // exact string.
                if(bedstruct.bedOwned && bedstruct.ownerName != unit.unitName)
                {
                    continue;
                }

                // An assigned bed also requires the unit's profession flag to be set on the bed; a
                // bed that is both owned and assigned has to pass both checks.
                if(bedstruct.bedAssigned && !checkProfessionAssignment(unit as HumanEntity, bedstruct))
                {
                    continue;
                }

                result.Add(bedstruct);
            }
        }

        return result;
    }

    /// <summary>
    /// Checks the professional assignment of the unit
    /// </summary>
    /// <returns><c>true</c>, if the unit is assigned, <c>false</c> otherwise.</returns>
    /// <param name="unit">Unit being checked.</param>
    /// <param name="structure">The Structure</param>
    public bool checkProfessionAssignment(HumanEntity unit, BuildStructure structure)
    {
        // Compares the profession's name against fixed strings, so a profession whose name is not
        // listed returns false.
        string profession = unit.getProfession().getProfessionName();

        // Each case returns true only when its matching flag is set and otherwise breaks to the
        // final false; for example "Farmer" with farmer unset gives false. "Stone Mason" and "Wood
        // Chopper" must match with their spaces.
        switch(profession)
        {
            case "Adventurer":
                if(structure.adventurer)
                {
                    return true;
                }
                break;
            case "Archer":
                if(structure.archer)
                {
                    return true;
                }
                break;
            case "Blacksmith":
                if(structure.blacksmith)
                {
                    return true;
                }
                break;
            case "Builder":
                if(structure.builder)
                {
                    return true;
                }
                break;
            case "Carpenter":
                if(structure.carpenter)
                {
                    return true;
                }
                break;
            case "Engineer":
                if(structure.engineer)
                {
                    return true;
                }
                break;
            case "Farmer":
                if(structure.farmer)
                {
                    return true;
                }
                break;
            case "Forager":
                if(structure.forager)
                {
                    return true;
                }
                break;
            case "Fisherman":
                if(structure.fisherman)
                {
                    return true;
                }
                break;
            case "Infantry":
                if(structure.infantry)
                {
                    return true;
                }
                break;
            case "Miner":
                if(structure.miner)
                {
                    return true;
                }
                break;
            case "Stone Mason":
                if(structure.stonemason)
                {
                    return true;
                }
                break;
            case "Tailor":
                if(structure.tailor)
                {
                    return true;
                }
                break;
            case "Trader":
                if(structure.trader)
                {
                    return true;
                }
                break;
            case "Herder":
                if(structure.herder)
                {
                    return true;
                }
                break;
            case "Wood Chopper":
                if(structure.woodchopper)
                {
                    return true;
                }
                break;
        }

        // Reached for unlisted professions and for listed ones whose flag is off.
        return false;
    }

    /// <summary>
    /// Check if the workshop exist.
    /// </summary>
    /// <returns>If the workshop exist.</returns>
    /// <param name="shopTag">Shop tag.</param>
    public bool WorkShopExists(string shopTag)
    {
        // Linear scan over workshops that ends at the first tag match; an empty set yields false.
        foreach (BuildStructure structure in workshops)
        {
            if (structure.tag == shopTag)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Removes the structure from the tracked structures.
    /// </summary>
    /// <param name="structure">Structure to be removed.</param>
    public void RemoveStructure(BuildStructure structure)
    {
        // HashSet.Remove does nothing for an absent item, so this can be called for structures
        // that never reached builtStructures.
        builtStructures.Remove(structure);
        // Storage membership follows the same rule as in StructureIsBuilt and LoadGame, which add
        // only structures whose storageIndex is above zero.
        if(structure.storageIndex > 0)
        {
            storageStructures.Remove(structure);
        }
        // These six tags match the workshop list in LoadGame; a workshop tag added there needs
        // adding here too, or the structure stays in workshops after removal.
        if (structure.tag == "Loom" || structure.tag == "Forge" || structure.tag == "Anvil" || structure.tag == "Masonry Bench" || structure.tag == "Carpentry Bench" || structure.tag == "Water Barrel")
        {
            workshops.Remove(structure);
        }
        else if (structure.tag == "Bed")
        {
            bedStructures.Remove(structure);
        }
        else if (structure.tag == "Chair" || structure.tag == "Bench")
        {
            chairStructures.Remove(structure);
        }
        else if (structure.tag == "Trough")
        {
            troughStructures.Remove(structure);
            // The pending fill task is dropped as well, so FillTroughPool stops offering work on a
            // removed trough.
            fillTroughPool.pool.Remove(structure);
        }
    }

    /// <summary>
    /// Check if the workshop tag exist.
    /// </summary>
    /// <returns>If the workshop exist.</returns>
    /// <param name="shopTag">Shop tag.</param>
    public bool CheckWorkshop(string shopTag)
    {

    // Same scan as WorkShopExists; the crafting pools call this method when they check each task's
    // workshopTags.
    foreach (BuildStructure structure in workshops)
        {
            if (structure.tag == shopTag)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Check if a crafting attempt fails.
    /// </summary>
    /// <returns><c>true</c>, if crafting has failed, <c>false</c> if it has succeeded.</returns>
    /// <param name="difficulty">Difficulty of the craft, between 0 and 5.</param>
    /// <param name="unitLevel">Unit level.</param>
    public bool CheckCraftingFail(int difficulty, int unitLevel)
    {
        // Difficulty 0 never fails and skips the roll entirely.
        if (difficulty == 0)
        {
            return false;
        }

        // Difficulties outside 1 to 5 leave the chance at 0, so they never fail either.
        float failChance = 0;

        if (difficulty == 1)
        {
            // Each formula lowers the chance as the unit's level rises, and a negative result also
            // means no failure; for example, difficulty 5 at level 25 gives 90 - 100 = -10.
            failChance = 10 - 0.5f * unitLevel;
        }
        else if (difficulty == 2)
        {
            failChance = 15 - (0.667f) * unitLevel;
        }
        else if (difficulty == 3)
        {
            // Example: difficulty 3 at level 5 gives 35 - 10 = 25.
            failChance = 35 - 2 * unitLevel;
        }
        else if (difficulty == 4)
        {
            failChance = 65 - 3 * unitLevel;
        }
        else if (difficulty == 5)
        {
            failChance = 90 - 4 * unitLevel;
        }

        // The integer Random.Range excludes its upper bound, so the roll runs from 1 to 100; with
        // a chance of 25, rolls 1 to 24 fail, which is 24 percent.
        if (Random.Range(1, 101) < failChance)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Complete construction on a structure.
    /// </summary>
    /// <param name="structure">The structure.</param>
    public void StructureIsBuilt(BuildStructure structure)
    {
        // Adds the structure only to builtStructures and, if it is storage, to storageStructures;
        // the other category sets are not touched here.
        builtStructures.Add(structure);
        // Storage structures are recognised by a storageIndex above zero, the same rule
        // RemoveStructure uses.
        if(structure.GetComponent<BuildStructure>().storageIndex > 0)
        {
            storageStructures.Add(structure);
        }
        // Dropping the structure from the build pool stops construction offers for it;
        // BuildStructurePool.onComplete may already have removed the entry, in which case this
        // Remove does nothing.
        structuresQue.pool.Remove(structure.GetComponent<BuildStructure>());
    }

    /// <summary>
    /// Cancel construction on a particular structure.
    /// </summary>
    /// <param name="structure">The structure.</param>
    public void CancelConstruction(BuildStructure structure)
    {
        // TryGetValue checks and fetches in one step, so a structure that is not queued is
        // ignored.
        Timber_and_Stone.Tasks.WorkBuildStructure task = null;
        if (structuresQue.pool.TryGetValue(structure, out task))
        {
            // A worker is interrupted only while the task is still on its task stack; a leftover
            // unit reference from an earlier attempt is left alone.
            if (task.unit != null)
            {
                if (task.unit.taskStackContains(task))
                    task.unit.interruptTask();
            }
            // The entry is removed whether or not a worker held it, so no pool offers it again.
            structuresQue.pool.Remove(structure);
        }
    }

    /// <summary>
    /// Gets the total storage capacity for a storage type.
    /// </summary>
    /// <returns>The storage capacity.</returns>
    /// <param name="type">Storage type.</param>
    public int GetStorageCap(int type)
    {
        // Sums the capacity of the matching storage structures; with no storage the result is 0.
        int storageAmount = 0;
        
        foreach(BuildStructure structure in storageStructures)
        {
            // A Wagon counts toward every type. For example, two type-4 piles of 100 and a Wagon
            // of 50 give 250 for type 4 and 50 for any other type.
            if(structure.storageIndex == type || structure.tag == "Wagon")
            {
                storageAmount += structure.storageAmount;
            }
        }

        return storageAmount;
    }

    /// <summary>
    /// Check if there is enough room in storage for a particular resource.
    /// </summary>
    /// <returns><c>true</c>, if in storage roomed was checked, <c>false</c> otherwise.</returns>
    /// <param name="resource">Resource.</param>
    /// <param name="unit">Unit.</param>  
    public bool CheckRoomInStorage(Transform resource, Transform unit)
    {
        // The resource's storageIndex selects both the stored count and the capacity being
        // compared.
        int cStorageIndex = resource.GetComponent<Resource>().storageIndex;

        // Storage counts as full once the stored amount has reached or passed capacity, so with
        // zero capacity a type is full even when nothing is stored.
        if(AManager<ResourceManager>.getInstance().currentStored[cStorageIndex] >= GetStorageCap(cStorageIndex))
        {
            // Feedback goes two ways, a speech bubble on the unit and a text line through
            // GUIManager, and both name the resource and the structure given by GetStorageString.
            unit.GetComponent<APlayableEntity>().setBubble("We've run out of storage space for "+resource.GetComponent<Resource>().resourceName+", build more "+GetStorageString(cStorageIndex)+"s.");
            AManager<GUIManager>.getInstance().AddTextLine("You need additional storage for "+resource.GetComponent<Resource>().resourceName+", consider constructing a "+GetStorageString(cStorageIndex)+".", unit, true);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Maps a storage type to the name of the structure that holds it; types 1 to 8 have names, and
    /// every other value, including 0, falls back to "Resource Crate".
    /// </summary>
    public string GetStorageString(int type)
    {
        if(type == 1)
        {
            return "Food Barrel";
        }
        else if(type == 2)
        {
            return "Building Cart";
        }
        else if(type == 3)
        {
            return "Mining Pile";
        }
        else if(type == 4)
        {
            return "Wood Pile";
        }
        else if(type == 5)
        {
            return "Hay Bale";
        }
        else if(type == 6)
        {
            return "Weapon Rack";
        }
        else if(type == 7)
        {
            return "Armor Chest";
        }
        else if(type == 8)
        {
            return "Tool Chest";
        }
        
        return "Resource Crate";
    }

    /// <summary>
    /// Finds the storage structure.
    /// </summary>
    /// <returns>The storage.</returns>
    public List<Transform> FindStorage(int type, APlayableEntity unit)
    {
        // Returns null when no storage exists at all but an empty list when storage exists and
        // none matches, so callers have to handle both.
        if (storageStructures.Count == 0)
        {
            return null;
        }

        List<Transform> result = new List<Transform>();

        foreach(BuildStructure structure in storageStructures)
        {
            // Uses the same matching rule as GetStorageCap: the same storageIndex, or any Wagon.
            if(structure.storageIndex == type || structure.tag == "Wagon")
            {
                // Structures with no working positions for this unit are skipped, and the list
                // follows set order, not distance.
                if(structure.GetWorkingPositions(unit) == null)
                {
                    continue;
                }
                result.Add(structure.transform);
            }
        }
        
        return result;
    }

    /// <summary>
    /// Saves the game.
    /// </summary>
    /// <param name="gameFolder">Folder name.</param>
    public string SaveGame(string gameFolder)
    {
        // The writer opens saves/<folder>/cr.sav and replaces any earlier file there.
        System.IO.StreamWriter file = new System.IO.StreamWriter("saves/" + gameFolder + "/cr.sav");
        try
        {
            string saveLine = string.Empty;

            // Sections are written in the order LoadGame reads them: queued structures, built
            // structures, craft queue, goblin fire. Each list section starts with a count line.
            saveLine = ""+structuresQue.pool.Count;
            file.WriteLine(saveLine);
            saveLine = string.Empty;
            foreach (KeyValuePair<BuildStructure, Timber_and_Stone.Tasks.WorkBuildStructure> structure in structuresQue.pool)
            {
                // Each structure writes one line through GetSaveLine, which LoadGame splits on '/'
                // and reads by field position.
                saveLine = structure.Key.GetSaveLine();
                file.WriteLine(saveLine);
            }

            saveLine = ""+builtStructures.Count;
            file.WriteLine(saveLine);
            saveLine = string.Empty;
            foreach (BuildStructure structure in builtStructures)
            {
                saveLine = structure.GetSaveLine();
                file.WriteLine(saveLine);
            }

            // The craft queue goes on a single line of objIndex values, each followed by '/'. For
            // example, entries 3 and 7 give "3/7/", and an empty queue writes an empty line.
            saveLine = ""+craftingPool.queue.Count;
            file.WriteLine(saveLine);
            saveLine = string.Empty;
            foreach (Timber_and_Stone.Tasks.WorkCraftResource resource in craftingPool.queue)
            {
                saveLine += "" + resource.resource.objIndex + "/";
            }
            file.WriteLine(saveLine);

            // The goblin fire line is x/y/z/fire/, or the literal "0" when there is no fire;
            // LoadGame tests for that "0".
            if (AManager<WorldManager>.getInstance().goblinFireObj != null) {
                Vector3 pos = AManager<WorldManager>.getInstance().goblinFireObj.position;
                saveLine = pos.x + "/" + pos.y + "/" + pos.z + "/" +
                    AManager<WorldManager>.getInstance().goblinFireObj.GetComponent<BuildStructure>().fire + "/";
            }
            else
                saveLine = "0";
            file.WriteLine(saveLine);

            // An empty string signals success; a failure returns the exception text instead of
            // throwing.
            file.Flush();
            file.Close();
            return string.Empty;
        }
        catch (System.Exception e)
        {
            // The writer is closed on failure too, releasing the file, but the partly written file
            // stays on disk.
            file.Close();
            Debug.Log(e);
            return e.ToString();
        }
    }

    /// <summary>
    /// Loads the game.
    /// </summary>
    /// <param name="gameFolder">Game folder.</param>
    public void LoadGame(string gameFolder)
    {
        // Reads the sections in exactly the order SaveGame writes them; if a count does not match
        // the lines that follow, parsing throws.
        System.IO.StreamReader file = new System.IO.StreamReader(@"saves/" + gameFolder + "/cr.sav");
        int queAmount = int.Parse(file.ReadLine());
        string[] stringArray;
        for (int i = 0; i < queAmount; i++)
        {
            stringArray = file.ReadLine().Split('/');
            // Field 0 indexes buildObjects, fields 1 to 3 give the position, and field 4 gives the
            // y rotation as an integer.
            Transform structureInfo = (Transform)Instantiate(AManager<ResourceManager>.getInstance().buildObjects[int.Parse(stringArray[0])], new Vector3(float.Parse(stringArray[1]), float.Parse(stringArray[2]), float.Parse(stringArray[3])), Quaternion.identity);
            Vector3 structureEuler = structureInfo.eulerAngles;
            structureEuler.y = int.Parse(stringArray[4]);
            structureInfo.eulerAngles = structureEuler;
            // Init(true) runs before AddStructure, which queues the structure and rebuilds the
            // designation meshes once for each loaded structure.
            structureInfo.GetComponent<BuildStructure>().Init(true);
            structureInfo.GetComponent<BuildStructure>().rotation = int.Parse(stringArray[4]);
            AddStructure(structureInfo);
            structureInfo.GetComponent<BuildStructure>().choosing = false;
            // Fields 5 to 7 and 8 to 10 are parsed as integers into the two start vectors; later
            // fields are read by fixed index, such as 39 for consumedResources and 18 for
            // stonemason.
            structureInfo.GetComponent<BuildStructure>().SetStartPositions(new Vector3(int.Parse(stringArray[5]), int.Parse(stringArray[6]), int.Parse(stringArray[7])), new Vector3(int.Parse(stringArray[8]), int.Parse(stringArray[9]), int.Parse(stringArray[10])));
            structureInfo.GetComponent<BuildStructure>().ParseStandPos();
            // consumedResources decides whether BuildStructurePool offers the structure to
            // builders at all.
            structureInfo.GetComponent<BuildStructure>().consumedResources = bool.Parse(stringArray[39]);
            structureInfo.GetComponent<BuildStructure>().stonemason = bool.Parse(stringArray[18]);
        }

        queAmount = int.Parse(file.ReadLine());
        for (int i = 0; i < queAmount; i++)
        {
            stringArray = file.ReadLine().Split('/');
            // Built structures are instantiated the same way, and their built flags are set before
            // Init(false) is called.
            BuildStructure structureInfo = ((Transform)Instantiate(AManager<ResourceManager>.getInstance().buildObjects[int.Parse(stringArray[0])], new Vector3(float.Parse(stringArray[1]), float.Parse(stringArray[2]), float.Parse(stringArray[3])), Quaternion.identity)).GetComponent<BuildStructure>();
            Vector3 rotation = structureInfo.transform.eulerAngles;
            rotation.y = int.Parse(stringArray[4]);
            structureInfo.transform.eulerAngles = rotation;
            structureInfo.rotation = int.Parse(stringArray[4]);
            structureInfo.isBuilt = true;
            structureInfo.beingBuilt = false;
            structureInfo.choosing = false;
            structureInfo.Init(false);
            structureInfo.SetStartPositions(new Vector3(int.Parse(stringArray[5]), int.Parse(stringArray[6]), int.Parse(stringArray[7])), new Vector3(int.Parse(stringArray[8]), int.Parse(stringArray[9]), int.Parse(stringArray[10])));
            // Fields 13 to 33 hold the fuel flags, the name, fire, health, the profession flags
            // used by checkProfessionAssignment, and fuelLevel, each at a fixed position.
            structureInfo.woodFuel = bool.Parse(stringArray[13]);
            structureInfo.coalFuel = bool.Parse(stringArray[14]);
            structureInfo.givenName = stringArray[15];
            structureInfo.fire = float.Parse(stringArray[16]);
            structureInfo.health = float.Parse(stringArray[17]);
            structureInfo.stonemason = bool.Parse(stringArray[18]);
            structureInfo.blacksmith = bool.Parse(stringArray[19]);
            structureInfo.tailor = bool.Parse(stringArray[20]);
            structureInfo.carpenter = bool.Parse(stringArray[21]);
            structureInfo.archer = bool.Parse(stringArray[22]);
            structureInfo.infantry = bool.Parse(stringArray[23]);
            structureInfo.fisherman = bool.Parse(stringArray[24]);
            structureInfo.woodchopper = bool.Parse(stringArray[25]);
            structureInfo.builder = bool.Parse(stringArray[26]);
            structureInfo.miner = bool.Parse(stringArray[27]);
            structureInfo.farmer = bool.Parse(stringArray[28]);
            structureInfo.herder = bool.Parse(stringArray[29]);
            structureInfo.forager = bool.Parse(stringArray[30]);
            structureInfo.trader = bool.Parse(stringArray[31]);
            structureInfo.engineer = bool.Parse(stringArray[32]);
            structureInfo.fuelLevel = float.Parse(stringArray[33]);
            if (structureInfo.tag == "Forge")
            {
                // Refuel runs only after fuelLevel has been restored from field 33.
                structureInfo.Refuel(true);
            }

            // Fields 34 to 39 restore the bed ownership and assignment that FindBeds reads, along
            // with the adventurer flag and consumedResources.
            structureInfo.bedOwned = bool.Parse(stringArray[34]);
            structureInfo.bedFree = bool.Parse(stringArray[35]);
            structureInfo.bedAssigned = bool.Parse(stringArray[36]);
            structureInfo.ownerName = stringArray[37];
            structureInfo.adventurer = bool.Parse(stringArray[38]);
            structureInfo.consumedResources = bool.Parse(stringArray[39]);

            structureInfo.RenderTextured();
            structureInfo.AddBlocks(-98);
            // The structure joins builtStructures before any tag handling, so it is tracked even
            // when no tag branch below matches.
            builtStructures.Add(structureInfo);
            if(structureInfo.storageIndex > 0)
            {
                storageStructures.Add(structureInfo);
            }
            // Only the first matching tag branch runs; these six workshop tags are also the ones
            // RemoveStructure takes out of workshops.
            if (structureInfo.tag == "Masonry Bench" || structureInfo.tag == "Forge" || structureInfo.tag == "Loom" || structureInfo.tag == "Water Barrel" || structureInfo.tag == "Anvil" || structureInfo.tag == "Carpentry Bench")
            {
                AddWorkshop(structureInfo);
            }
            else if (structureInfo.tag == "Door")
            {
                // Doors keep a separate built flag on the Door component of the HingeObject child.
                structureInfo.transform.FindChild("HingeObject").GetComponent<Door>().isBuilt = true;
            }
            else if (structureInfo.tag == "Lamp Post" && !structureInfo.stonemason)
            {
                // The lamp light is switched on only when the saved stonemason flag is false.
                structureInfo.transform.FindChild("Point light").light.enabled = true;
            }
            else if (structureInfo.tag == "Bed")
            {
                bedStructures.Add(structureInfo);
            }	
            else if (structureInfo.tag == "Chair" || structureInfo.tag == "Bench")
            {
                chairStructures.Add(structureInfo);
            }
            else if (structureInfo.tag == "Trough")
            {
                // Troughs join the set shared with FillTroughPool, which starts tracking a trough
                // on its next getWork if its fuelLevel is under 0.9.
                troughStructures.Add(structureInfo);
            }
            else if (structureInfo.tag == "Campfire")
            {
                // Campfires and sconces restart their light and particle effects here, since the
                // save line holds no state for them.
                structureInfo.transform.Find("Point light").light.enabled = true;
                structureInfo.transform.Find("Point light").light.range = 12;
                structureInfo.transform.Find("FIRE").particleSystem.Play();
                structureInfo.audio.Play();
            }
            else if (structureInfo.tag == "Sconce")
            {
                structureInfo.transform.Find("Point light").light.enabled = true;
                structureInfo.transform.Find("FIRE").particleSystem.Play();
            }
            else if (structureInfo.tag == "Banner" && structureInfo.GetComponent<BuildStructure>().structureName == "Pennant Banner")
            {
                // Pennant banners discard the saved rotation and take the identity rotation with
                // rotation 0.
                structureInfo.transform.rotation = Quaternion.identity;
                structureInfo.GetComponent<BuildStructure>().rotation = 0;
                structureInfo.animation.CrossFade("wavy", 0.1f);

                structureInfo.transform.FindChild("Box001").renderer.enabled = true;
                structureInfo.transform.FindChild("Object001").renderer.enabled = true;
                structureInfo.transform.FindChild("Object002").renderer.enabled = true;
                structureInfo.transform.FindChild("Object003").renderer.enabled = true;
                structureInfo.transform.FindChild("Object004").renderer.enabled = true;
            }

            // This check sits outside the chain above, so it runs whichever branch matched.
            if (structureInfo.tag == "Camp Fire")
            {
                AManager<WorldManager>.getInstance().campfireObj = structureInfo.transform;
            }

            if (structureInfo.tag == "Ballista")
            {
                // Ballistas reuse the profession flags and numbers: fisherman, infantry,
                // woodchopper and builder hold autoFire, loaded, autoReload and showTargetZone,
                // while fire and fuelLevel set the barrel's x and z angles.
                structureInfo.GetComponent<Ballista>().autoFire = structureInfo.GetComponent<BuildStructure>().fisherman;
                structureInfo.GetComponent<Ballista>().loaded = structureInfo.GetComponent<BuildStructure>().infantry;
                structureInfo.GetComponent<Ballista>().autoReload = structureInfo.GetComponent<BuildStructure>().woodchopper;
                structureInfo.GetComponent<Ballista>().showTargetZone = structureInfo.GetComponent<BuildStructure>().builder;
                structureInfo.GetComponent<Ballista>().barrel.localEulerAngles = new Vector3(structureInfo.GetComponent<BuildStructure>().fire, structureInfo.GetComponent<Ballista>().barrel.localEulerAngles.y, structureInfo.GetComponent<BuildStructure>().fuelLevel);
                if (structureInfo.GetComponent<Ballista>().loaded)
                {
                    // LoadLoaded runs only for a ballista saved as loaded.
                    structureInfo.GetComponent<Ballista>().LoadLoaded();
                }


            }

            // startingChunk, set through SetStartPositions, indexes chunkArray to parent the
            // structure under its chunk's object.
            Vector3 chunkID = structureInfo.startingChunk;
            Vector3 block = structureInfo.startingBlock;
            structureInfo.transform.parent = AManager<ChunkManager>.getInstance().chunkArray[(int)chunkID.x, (int)chunkID.y, (int)chunkID.z].chunkObj;   
            structureInfo.ParseStandPos();
        }

        // The craft line "3/7/" splits into "3", "7" and an empty string; with a count of 2 only
        // the first two are read, so the trailing empty field is ignored.
        queAmount = int.Parse(file.ReadLine());
        stringArray = file.ReadLine().Split('/');
        for (int i = 0; i < queAmount; i++)
        {
            // Each saved objIndex is looked up in resourceObjects and queued again through
            // AddCraft, keeping the saved order.
            AddCraft(AManager<ResourceManager>.getInstance().resourceObjects[int.Parse(stringArray[i])]);
        }

        string goblinFireInfo = file.ReadLine();
        // "0" means there is no goblin fire; otherwise a new fire is instantiated from the prefab
        // and registered with WorldManager.
        if (goblinFireInfo != "0") {
            stringArray = goblinFireInfo.Split('/');
            Transform structureInfo = (Transform)Instantiate(goblinFireObj, new Vector3(float.Parse(stringArray[0]), float.Parse(stringArray[1]), float.Parse(stringArray[2])), Quaternion.identity);
            AManager<WorldManager>.getInstance().goblinFireObj = structureInfo;
            // The fire value is read only when the line has more than four fields; "1.5/2/3/40/"
            // splits into five, so field 3 gives 40.
            if (stringArray.Length > 4) {
                structureInfo.GetComponent<BuildStructure>().fire = float.Parse(stringArray[3]);
            }
        }

        file.Close();
    }

    private static Dictionary<string, int> dp;

    #region Workpools
    private class BuildStructurePool : Timber_and_Stone.Tasks.iPool
    {
        /// <summary>
        /// Structures awaiting construction, reached from CraftingManager through structuresQue.
        /// </summary>
        public Dictionary<BuildStructure, Timber_and_Stone.Tasks.WorkBuildStructure> pool = new Dictionary<BuildStructure, Timber_and_Stone.Tasks.WorkBuildStructure>();

        /// <summary>
        /// Picks the queued structure with the lowest priority value that beats the incoming
        /// metric, then lowers metric to that value. For example, metric 50 with tasks at 30 and 20
        /// yields the 20 task and leaves metric at 20.
        /// </summary>
        public Timber_and_Stone.Tasks.AWorkTask getWork(ALivingEntity entity, ref float metric)
        {
            Timber_and_Stone.Coordinate coord = entity.coordinate;
            Timber_and_Stone.Tasks.WorkBuildStructure min_task = null;
            foreach (KeyValuePair<BuildStructure, Timber_and_Stone.Tasks.WorkBuildStructure> kp in pool)
            {
                // A beingBuilt flag is trusted only while the assigned unit still has the task on
                // its stack; otherwise the flag is cleared and the structure can be offered again.
                if (kp.Key.beingBuilt)
                {
                    if (kp.Value.unit.taskStackContains(kp.Value))
                        continue;
                    else
                        kp.Key.beingBuilt = false;
                }

                // Structures whose resources have not been consumed are never offered.
                if (!kp.Key.consumedResources)
                    continue;

                float currentMetric = kp.Value.getPriority(entity.coordinate);
                if (currentMetric >= metric) continue;
                // The ability check runs only for tasks that would beat the current best.
                if (!entity.canPerformWork(kp.Value)) continue;

                metric = currentMetric;
                min_task = kp.Value;
            }


            return min_task;
        }

        /// <summary>
        /// Only successful tasks leave the pool, so a failed one stays to be offered again.
        /// </summary>
        public void onComplete(Timber_and_Stone.Tasks.AWorkTask t)
        {
            if (t.completedSuccessfully)
            {
                Timber_and_Stone.Tasks.WorkBuildStructure bst = t as Timber_and_Stone.Tasks.WorkBuildStructure;
                if (bst != null)
                {
                    // The key is found through the task's structure transform, which matches the
                    // BuildStructure key that AddStructure uses.
                    BuildStructure structure = bst.structure.GetComponent<BuildStructure>();
                    pool.Remove(structure);
                }
            }
        }

    }

    private class CraftResourcePool : Timber_and_Stone.Tasks.iPool
    {
        public List<Timber_and_Stone.Tasks.WorkCraftResource> queue = new List<Timber_and_Stone.Tasks.WorkCraftResource>();

        public Timber_and_Stone.Tasks.AWorkTask getWork(ALivingEntity entity, ref float metric)
        {

            // Check global metric - we return after iterating this worker pool, guaranteeing global max return.
            float metricGlobal = 1000;
            // A metric already below 1000 means an earlier pool found a better task, so this pool
            // declines.
            if (metric < metricGlobal) return null;

            // Load Entity coordinates to minimize recalculation with distance in each query.
            Timber_and_Stone.Coordinate entityCoord = entity.coordinate;

            // Iterate through tasks linearly.
            foreach (Timber_and_Stone.Tasks.WorkCraftResource item in queue)
            {
                // Ignore items that are being worked on, and are not completed.
                if (item.unit != null)
                {
                    // A task whose unit no longer holds it is released by clearing unit, which
                    // makes it available again.
                    if (item.unit.taskStackContains(item)) continue;
                    else item.unit = null;
                }

                bool canCraft = true;

                // Ignore items that we can't craft due to lack of resources.
                for (int i = 0; i < item.resource.resourceTypes.Length; i++)
                {
                    // Each required material type has to be in stock at its full amount, and a
                    // single shortfall skips the task.
                    int type = item.resource.resourceTypes[i];
                    int amount = item.resource.resourceAmounts[i];
                    if (AManager<ResourceManager>.getInstance().materials[type] < amount) { canCraft = false; break; }
                }

                for (int i = 0; i < item.resource.workshopTags.Length; i++)
                {
                    // Every listed workshop tag must be present among the finished workshops.
                    if (!AManager<CraftingManager>.getInstance().CheckWorkshop(item.resource.workshopTags[i])) { canCraft = false; break; }
                }

                if (!canCraft) continue;

                // Validate task - ensure that we can reach it, and are capable of performing it.
                if (!entity.canPerformWork(item)) continue;

                // We already know we're legible to complete the task, so we are guaranteed to return it.
                metric = metricGlobal;
                // Returns the first eligible task in queue order, so earlier orders are served
                // first, and sets metric to 1000.
                return item;
            }

            // Return result.
            return null;
        }

        /// <summary>
        /// Same rule as the build pool: only successful crafts leave the queue.
        /// </summary>
        public void onComplete(Timber_and_Stone.Tasks.AWorkTask t)
        {
            if (t.completedSuccessfully)
            {
                Timber_and_Stone.Tasks.WorkCraftResource crt = t as Timber_and_Stone.Tasks.WorkCraftResource;
                if (crt != null)
                {
                    queue.Remove(crt);
                }
            }
        }
    }

    /// <summary>
    /// Craft resource pool - keep in storage.
    /// </summary>
    private class CraftResourceKeepInStoragePool : Timber_and_Stone.Tasks.iPool
    {
        // Array list of queued tasks for crafting resources to be kept in storage. This ensures that shortage cases are split across the resources.
        public List<Timber_and_Stone.Tasks.WorkCraftResource>[] workArray = new List<Timber_and_Stone.Tasks.WorkCraftResource>[150];

        // Initializer - Generate queues for each resource.
        public CraftResourceKeepInStoragePool()
        {
            // One list per resource index below 150; resource ids at or above 150 are not tracked
            // by this pool.
            for (int i = 0; i < workArray.Length; i++)
            {
                workArray[i] = new List<Timber_and_Stone.Tasks.WorkCraftResource>();
            }
        }

        /// <summary>
        /// Walks resource types in index order and returns the first available task, so lower
        /// indices win when several resources are short.
        /// </summary>
        public Timber_and_Stone.Tasks.AWorkTask getWork(ALivingEntity entity, ref float metric)
        {

            // References for data.
            ResourceManager rm = AManager<ResourceManager>.getInstance();

            // Check global metric - we return after iterating this worker pool, guaranteeing global max return.
            float metricGlobal = 1010; // Slightly higher than the craft queue, so they don't conflict.
            // Once the craft queue has set metric to 1000 this check declines, while a metric of
            // 1010 set here still lets the craft pool accept and lower it to 1000.
            if (metric < metricGlobal) return null;

            // Load Entity coordinates to minimize recalculation with distance in each query.
            Timber_and_Stone.Coordinate entityCoord = entity.coordinate;

            // Iterate through all resource types
            for (int tt = 0; tt < workArray.Length; tt++)
            {

                // Reference for queue.
                List<Timber_and_Stone.Tasks.WorkCraftResource> workQueue = workArray[tt];

                // Calculate off set for keep value.
                int offset = rm.keepInStorage[tt] - rm.materials[tt];

                // Cbeck if we need to contract or expand work in queue.
                if (workQueue.Count != offset)
                {

                    // Case: Expand
                    if (workQueue.Count < offset || (workQueue.Count > 0 && workQueue.Count > offset))
                    {
                        // The offset is how many units are missing from the keep target. Example:
                        // keep 20 with 17 in stock gives 3, so tasks are added until the list
                        // holds 3.
                        while (workQueue.Count < offset)
                            workQueue.Add(new Timber_and_Stone.Tasks.WorkCraftResource(this, Resource.FromID(tt)));
                    }

                    // Case: Contract
                    while (workQueue.Count > 0 && workQueue.Count > offset)
                    {
                        // variable to represent task, first hit - easier interruption.
                        Timber_and_Stone.Tasks.WorkCraftResource sourceTask = workQueue[workQueue.Count - 1];
                        // Shrinking takes from the end of the list; with keep 20 and 25 in stock
                        // the offset is -5, so every task is removed and any assigned unit is
                        // interrupted first.
                        if (sourceTask.unit != null) sourceTask.unit.interruptTask();

                        // Remove last task in queue, unless the interrupt's cleanup already did.
                        workQueue.Remove(sourceTask);
                    }

                }

                // We iterate through the entire list anyways, so we just use for each.
                foreach (Timber_and_Stone.Tasks.WorkCraftResource item in workQueue)
                {

                    // We ignore in-progress tasks as to avoid over-crafting. - This is how it works for the other pool as well. All of this is internal logic.
                    if (item.isBeingWorked()) continue;

                    // Resource and workshop checks mirror those of the craft-queue pool.
                    bool canCraft = true;

                    // Filter out tasks that we can't do because we don't have the resources lol.
                    for (int i = 0; i < item.resource.resourceTypes.Length; i++)
                    {
                        int type = item.resource.resourceTypes[i];
                        int amount = item.resource.resourceAmounts[i];
                        if (AManager<ResourceManager>.getInstance().materials[type] < amount) { canCraft = false; break; }
                    }

                    // Filter out tasks that we can't do because we don't have the workshop for it.
                    for (int i = 0; i < item.resource.workshopTags.Length; i++)
                    {
                        if (!AManager<CraftingManager>.getInstance().CheckWorkshop(item.resource.workshopTags[i])) { canCraft = false; break; }
                    }

                    // A failed check ends this resource type with break instead of trying its
                    // other tasks, and the outer loop moves on to the next type.
                    if (!canCraft) break;

                    // Validate task - ensure that we can reach it, and are capable of performing it. (target location can generate a path)
                    if (!entity.canPerformWork(item)) break;

                    // Ignore everything else. Since the item above has a valid path, and is the first instance in the workQueue, we know its got a higher priority.
                    metric = metricGlobal;
                    // Returning sets metric to 1010, the threshold this pool uses.
                    return item;
                }

            }

            // Return result.
            return null;
        }

        /// <summary>
        /// Removal uses resourceIndex to find the list, and that index must equal the tt that
        /// Resource.FromID received when the task was created.
        /// </summary>
        public void onComplete(Timber_and_Stone.Tasks.AWorkTask t)
        {
            if (t.completedSuccessfully)
            {
                Timber_and_Stone.Tasks.WorkCraftResource crt = t as Timber_and_Stone.Tasks.WorkCraftResource;
                if (crt != null)
                {
                    workArray[crt.resource.resourceIndex].Remove(crt);
                }
            }
        }

    }

    /// <summary>
    /// Trough filling work pool. This fills up trough automatically when they dip below 90% capacity.
    /// </summary>
    private class FillTroughPool : Timber_and_Stone.Tasks.iPool
    {
        // Reference to structure hash set.
        HashSet<BuildStructure> structures;

        // Internal tracking of troughs being tracked.
        public Dictionary<BuildStructure, Timber_and_Stone.Tasks.WorkFillTrough> pool = new Dictionary<BuildStructure, Timber_and_Stone.Tasks.WorkFillTrough>();

        // Initializer
        public FillTroughPool(HashSet<BuildStructure> structures)
        {
            // Keeps the caller's set rather than a copy, so later additions and removals in
            // troughStructures show up here.
            this.structures = structures;
        }

        public Timber_and_Stone.Tasks.AWorkTask getWork(ALivingEntity entity, ref float metric)
        {
            // Load Entity coordinates to minimize recalculation with distance in each query.
            Timber_and_Stone.Coordinate entityCoord = entity.coordinate;

            // Final result for minimized work task.
            Timber_and_Stone.Tasks.WorkFillTrough minTask = null;

            // Creates at most one task per trough below a fuelLevel of 0.9, and the tag check
            // skips anything else placed in the set.
            foreach (BuildStructure structure in structures)
            {
                if (structure.tag != "Trough") continue;
                if (structure.fuelLevel >= 0.9f) continue;
                // Ignroe troughs that are already being tracked.
                if (pool.ContainsKey(structure)) continue;
                // Add new task if none exist.
                pool.Add(structure, new Timber_and_Stone.Tasks.WorkFillTrough(this, structure));
                

            }

            // Iterate through tasks linearly.
            foreach (KeyValuePair<BuildStructure, Timber_and_Stone.Tasks.WorkFillTrough> kp in pool)
            {
                // Ignore in-progess structures - and verify this fact
                if (kp.Key.beingBuilt)
                {
                    // Same stale-flag recovery as in BuildStructurePool.
                    if (kp.Value.unit.taskStackContains(kp.Value)) continue;
                    else kp.Key.beingBuilt = false;
                }

                // Ignore non-completed structures
                if (!kp.Key.consumedResources)
                    continue;

                // Then picks the lowest priority value under the shared metric, as
                // BuildStructurePool does.
                float currentMetric = kp.Value.getPriority(entity.coordinate);
                if (currentMetric >= metric) continue;
                if (!entity.canPerformWork(kp.Value)) continue;

                metric = currentMetric;
                minTask = kp.Value;
            }

            // Return result.
            return minTask;
        }

        /// <summary>
        /// Success drops the tracking entry, so if the trough later falls below 0.9 again, a fresh
        /// task is created.
        /// </summary>
        public void onComplete(Timber_and_Stone.Tasks.AWorkTask t)
        {
            if (t.completedSuccessfully)
            {
                Timber_and_Stone.Tasks.WorkFillTrough fwTask = t as Timber_and_Stone.Tasks.WorkFillTrough;
                if (fwTask != null)
                {
                    pool.Remove(fwTask.structure);
                }
            }
        }
    }

    #endregion

}
