/*
 * Keeps the colony's settlers, visitors, wild animals and enemies in shared lists, and every
 * spawn, lookup, removal, save and load goes through those lists. Spawn methods instantiate a
 * prefab field, set up the new object and append it to the matching list; removal methods take it
 * out again and destroy it. Nearest-target searches, unit tab cycling and three nested work pools
 * all read the same lists, and Start registers those pools with the faction controller's work
 * pool. SaveGame writes players, animals, enemies and then visitors, and LoadGame must read them
 * back in exactly that order, rebuilding each unit through the spawn methods.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;
using Timber_and_Stone;
using Timber_and_Stone.Tasks;
using Timber_and_Stone.Profession.Human;
using Timber_and_Stone.Event;
using Timber_and_Stone.API.Event;
using Timber_and_Stone.Utility;

public class UnitManager : AManager<UnitManager>
{
	/// <summary>
	/// Settlers that belong to the player. Entries can be dead (LoadGame adds units whose saved
	/// hitpoints are zero and gives them TaskDead), so searches, tab cycling and counts check
	/// isAlive. AddHumanUnit appends non-migrants here and RemovePlayerUnit takes them out.
	/// </summary>
	public List<APlayableEntity> playerUnits = new List<APlayableEntity>();
	/// <summary>
	/// Merchants and migrants that are on the map but not owned by the player. Entries may be
	/// destroyed objects, which Unity compares equal to null, so MerchantOnMap and SaveGame skip
	/// null entries.
	/// </summary>
	public List<Transform> visitors = new List<Transform>();
	/// <summary>
	/// Every animal spawned through AddAnimal, domesticated or not; the domestication and slaughter
	/// state lives on each WildFauna component, and the searches and work pools filter on it.
	/// RemoveAnimal is the matching removal.
	/// </summary>
	public List<Transform> wildFaunaUnits = new List<Transform>();
	public List<Transform> enemyUnits = new List<Transform>();
	/// <summary>
	/// Enemies whose bodies can be gathered. FindGatherableEnemy and GatherableEnemyWorkPool read
	/// it, and RemoveEnemy drops an entry when the enemy is removed.
	/// </summary>
	public List<Transform> gatherableEnemies = new List<Transform>();
	/// <summary>
	/// Kept free of duplicates by AddPriorityEnemy.
	/// </summary>
	public List<Transform> priorityEnemies = new List<Transform>();
	public List<Transform> domesticatedFauna = new List<Transform>();

    /// <summary>
    /// One hunting pool per animal tag; each only offers animals whose Unity tag equals the string
    /// given here. Start registers all five pools with the faction controller under fixed keys.
    /// </summary>
    private AnimalHuntWorkPool chickenPool = new AnimalHuntWorkPool("Chicken");
    private AnimalHuntWorkPool sheepPool = new AnimalHuntWorkPool("Sheep");
    private AnimalHuntWorkPool boarPool = new AnimalHuntWorkPool("Boar");
    private GatherableEnemyWorkPool enemyPool = new GatherableEnemyWorkPool();
    private AnimalHerdWorkPool herdPool = new AnimalHerdWorkPool();
    /// <summary>
    /// Handed out by getWorkPool. The nested pools above are registered with the faction
    /// controller's pool in Start, not with this one.
    /// </summary>
    private WorkPool workPool = new WorkPool();

	/// <summary>
	/// Name tables drawn from by RandomName: male first names, female first names, surnames
	/// appended one time in three, and pledge names that replace a male name outright one time in
	/// ten.
	/// </summary>
	public string[] randomNames;
	public string[] randomNamesFemale;
	public string[] randomSurNames;
	public string[] randomPledgeNames;

    /// <summary>
    /// Index into playerUnits of the settler last selected by the tab keys. UnitTab moves it and
    /// wraps it at both ends; LoadGame sets it to a random index once units exist.
    /// </summary>
    public int lastKeyedIndex = 0;

	/// <summary>
	/// Prefabs cloned by the spawn methods. A single Transform is always instantiated as is; an
	/// array lets the caller pick a variant by index or have one picked at random.
	/// </summary>
	public Transform humanSettler = null;
	public Transform merchant = null;
	public Transform merchantMule = null;
	public Transform mountedGoblin = null;
	public Transform chicken = null;
	public Transform chicken2 = null;
	public Transform cow = null;
	/// <summary>
	/// Indexed by the type argument of AddEnemy, or by Random.Range over the array length when that
	/// argument is -1; boar and sheep are always picked at random in AddAnimal.
	/// </summary>
	public Transform[] boar;
	public Transform[] sheep;
	public Transform[] wolfEnemies;
	public Transform[] goblinEnemies;
	public Transform[] skeletonEnemies;
	public Transform necromancer = null;
	public Transform[] spiderEnemies;
	/// <summary>
	/// UnitTab reads ControlPlayer both from this field and from WorldManager's controllerObj, so
	/// both must carry that component.
	/// </summary>
	public Transform controllerObj = null;
	public Transform destination = null;
	public Transform sleepParticles = null;

    /// <summary>
    /// Yields players (as their transforms), then enemies, then wild animals, lazily. Visitors are
    /// not included. Because List enumerators throw InvalidOperationException when their list
    /// changes, a caller must not add or remove units while iterating.
    /// </summary>
    public IEnumerable<Transform> allUnits
    {
        get
        {
            foreach (APlayableEntity entity in playerUnits)
            {
                yield return entity.transform;
            }
            foreach (Transform entity in enemyUnits)
            {
                yield return entity;
            }
            foreach (Transform entity in wildFaunaUnits)
            {
                yield return entity;
            }
        }
    }

    /// <summary>
    /// Filters allUnits down to transforms whose IDamageable component reports alive. A unit with
    /// no IDamageable component is skipped rather than treated as alive.
    /// </summary>
    public IEnumerable<Transform> allAliveUnits
    {
        get
        {
            foreach (Transform t in allUnits)
            {
                IDamageable dmg = t.GetComponent(typeof(IDamageable)) as IDamageable;
                if (dmg != null && dmg.isAlive())
                {
                    yield return t;
                }
            }
        }
    }

    public WorkPool getWorkPool()
    {
        return workPool;
    }

	// Use this for initialization
	void Start () {
        // The faction controller owns the shared work pool; the registration keys are the names
        // other code can use to look these pools up.
        AFactionController controller = AManager<WorldManager>.getInstance().controllerObj.GetComponent<AFactionController>();

        controller.getWorkPool().RegisterPool("vanilla.hunt.chicken", chickenPool);
        controller.getWorkPool().RegisterPool("vanilla.hunt.sheep", sheepPool);
        controller.getWorkPool().RegisterPool("vanilla.hunt.boar", boarPool);
        controller.getWorkPool().RegisterPool("vanilla.gatherenemy", enemyPool);
        controller.getWorkPool().RegisterPool("vanilla.herd.animal", herdPool);
	}

	/// <summary>
	/// Each frame the tab keys move the selection one settler. The backward key passes true, which
	/// UnitTab turns into a step to the next index; the forward key steps to the previous one.
	/// </summary>
	void Update () {
		if (AManager<Options>.getInstance().GetTabBackwardKey() == true)
		{
			UnitTab(true);
		}
		if (AManager<Options>.getInstance().GetTabForwardKey() == true)
		{
			UnitTab(false);
		}
	}

	/// <summary>
	/// Returns true as soon as any player unit's current profession name equals the argument
	/// exactly; dead units count too, since isAlive is not checked.
	/// </summary>
	public bool CheckProfession (string profession)
	{
		for (int i = 0; i < playerUnits.Count; i++)
		{
			if (playerUnits[i].getProfession().getProfessionName() == profession)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Adds the unit only if it is not already listed, so repeated calls leave one entry.
	/// </summary>
	public void AddPriorityEnemy (Transform unit)
	{
		if (!priorityEnemies.Contains(unit))
			priorityEnemies.Add(unit);
	}

	/// <summary>
	/// Removing the unit is only half the job: every player unit whose task stack contains a
	/// TaskAttackTarget anywhere is interrupted with 0.1f, whether or not it was attacking this
	/// unit.
	/// </summary>
	public void RemovePriorityEnemy (Transform unit)
	{
		if (priorityEnemies.Contains(unit))
			priorityEnemies.Remove(unit);
		foreach (APlayableEntity entity in playerUnits)
        {
            if(entity.taskStackContains(typeof(TaskAttackTarget)))
            {
                entity.interruptTask(0.1f);
            }
        }
	}

	/// <summary>
	/// Duplicate adds are ignored, so an enemy appears at most once in gatherableEnemies.
	/// </summary>
	public void AddGatherableEnemy (Transform unit)
	{
		if (!gatherableEnemies.Contains (unit))
			gatherableEnemies.Add (unit);
	}

	/// <summary>
	/// Returns the index in gatherableEnemies of the nearest enemy closer than 20 units to the
	/// given unit whose Enemy component is not already being gathered, or -1. Because of the hard
	/// limit of 20, the starting distance of 1000 never decides the result. Example: enemies at 5,
	/// 12 and 30 units, the one at 5 being gathered, gives the index of the one at 12.
	/// </summary>
	public int FindGatherableEnemy(Transform unit)
	{
		if (gatherableEnemies.Count == 0)
			return -1;
		int closestIndex = -1;
		float closestDistance = 1000;
		for (int i = 0; i < gatherableEnemies.Count; i++)
		{
			var dist = Vector3.Distance (unit.position, gatherableEnemies [i].position);
			if (dist < closestDistance && dist < 20 && !gatherableEnemies [i].GetComponent<Enemy> ().beingGathered)
			{
				closestIndex = i;
				closestDistance = dist;
			}
		}
		return closestIndex;
	}

	/// <summary>
	/// Moves lastKeyedIndex to the next (back true) or previous (back false) living settler,
	/// wrapping at either end, then selects that settler and moves the camera to it. Dead settlers
	/// are skipped one by one. When the game is over the index is not moved, but the unit at the
	/// old index is still selected.
	/// </summary>
	public void UnitTab (bool back)
	{
		// Tabbing is ignored while a unit is being controlled in first person.
		if (AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().firstPersonUnit != null)
		{
			return;
		}
        MonoBehaviour currentlySelected = controllerObj.GetComponent<ControlPlayer>().selectedObject;
        // guiSelected records whether the settler window was already showing the selected
        // controllable unit, so SelectObject can keep that window open for the newly selected
        // settler.
        bool guiSelected = false;
        if (currentlySelected != null && currentlySelected.gameObject.tag == "ControllableUnit" && AManager<GUIManager>.getInstance().GetComponent<HumanSettlerWindow>().entity == currentlySelected)
        {
            guiSelected = true;
        }
		if (AManager<GUIManager>.getInstance().gameOver == false)
		{
            if (back)
            {
                // Example with four settlers: from index 3, stepping forward gives 4, which wraps
                // to 0; if settler 0 is dead the loop goes on to 1.
                lastKeyedIndex += 1;
                if (lastKeyedIndex >= playerUnits.Count)
                {
                    lastKeyedIndex = 0;
                }
                while (!playerUnits[lastKeyedIndex].isAlive())
                {
                    lastKeyedIndex += 1;
                    if (lastKeyedIndex >= playerUnits.Count)
                    {
                        lastKeyedIndex = 0;
                    }
                }
            }
            else
            {
                // Example with four settlers: from index 0, stepping back gives -1, which wraps to
                // 3; if settler 3 is dead the loop goes on to 2.
                lastKeyedIndex -= 1;
                if (lastKeyedIndex < 0)
                {
                    lastKeyedIndex = playerUnits.Count - 1;
                }
                while (!playerUnits[lastKeyedIndex].isAlive())
                {
                    lastKeyedIndex -= 1;
                    if (lastKeyedIndex < 0)
                    {
                        lastKeyedIndex = playerUnits.Count - 1;
                    }
                }

            }
		}
        controllerObj.GetComponent<ControlPlayer>().SelectObject(playerUnits[lastKeyedIndex].transform, guiSelected);
        AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().MoveToPosition(playerUnits[lastKeyedIndex].coordinate.world);
	}

	/// <summary>
	/// Spawns a merchant either at startPos or, when startPos is Vector3.zero, at a random edge
	/// road. Its only profession is a level 0 Merchant, it is added to visitors and an arrival
	/// message is queued. Returns null when no position can be chosen, so callers must check the
	/// result.
	/// </summary>
	public Transform SpawnMerchant (Vector3 startPos)
	{
        Debug.Log(AManager<DesignManager>.getInstance().edgeRoads.Count);
		Vector3 position;
		if (startPos == Vector3.zero)
		{
            // A compass side is rolled first, and if that side has no edge road the spawn is
            // abandoned for this call, even when other sides have roads. With roads only in the
            // south, three of every four calls return null.
            if (AManager<DesignManager>.getInstance().edgeRoads.Count == 0)
                return null;

            int dir = UnityEngine.Random.Range(0, 4);
            if (dir == 0 && !AManager<DesignManager>.getInstance().edgeRoadSouth)
                return null;
            if (dir == 1 && !AManager<DesignManager>.getInstance().edgeRoadNorth)
                return null;
            if (dir == 2 && !AManager<DesignManager>.getInstance().edgeRoadEast)
                return null;
            if (dir == 3 && !AManager<DesignManager>.getInstance().edgeRoadWest)
                return null;
            // The road cell is chosen from edgeRoads, not from the rolled side, and the merchant
            // is lifted by one voxel so it starts on top of the road block.
            position = AManager<DesignManager>.getInstance().edgeRoads[UnityEngine.Random.Range(0, AManager<DesignManager>.getInstance().edgeRoads.Count-1)].world + Vector3.up * AManager<ChunkManager>.getInstance().voxelSize;

        }
        else
        {
            position = startPos;
        }
        Debug.Log(position);

		Transform merchantUnit = (Transform)Instantiate(merchant, position, Quaternion.identity);
        HumanEntity entity = merchantUnit.GetComponent<HumanEntity>();
        // The Merchant profession has to be added before setProfession can select it by type.
        entity.addProfession(new Merchant(entity, 0));
        entity.setProfession(typeof(Merchant));

		merchantUnit.GetComponent<HumanEntity>().SquareUp(true);

        // The notice is delayed by a coroutine so it is shown about four seconds after the
        // merchant appears, not at spawn time.
        StartCoroutine(ReportMerchant(merchantUnit));

		// Visitors are written at the end of the save file; LoadGame recognizes a merchant by the
		// field in its save line and respawns it through this method.
		visitors.Add(merchantUnit);
		return merchantUnit;
	}

    /// <summary>
    /// Waits four seconds and then posts the arrival notice with the merchant attached. The null
    /// test matters because the merchant may have been destroyed in the meantime, and Unity
    /// compares destroyed objects equal to null.
    /// </summary>
    private IEnumerator ReportMerchant(Transform merchantUnit)
    {
        yield return new WaitForSeconds(4.0f);
        if (merchantUnit != null)
        {
            AManager<GUIManager>.getInstance().AddTextLine("A merchant has arrived to your settlement. Please have a trader meet him in your hall if you wish to barter.", merchantUnit, true);
        }
    }

	/// <summary>
	/// Detects a merchant among visitors by its Unity tag. Null entries are skipped because
	/// destroyed visitors can stay in the list.
	/// </summary>
	public bool MerchantOnMap ()
	{
		for (int i = 0; i < visitors.Count; i++)
		{
			if (visitors [i] != null && visitors [i].tag == "Merchant")
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Builds a name and retries until CheckDuplicateName finds no player unit with it. Females get
	/// a female first name; males first have a one in ten chance of getting a pledge name, which is
	/// returned at once without the duplicate check. Either way there is a one in three chance of a
	/// surname being added after a space.
	/// </summary>
	public string RandomName(bool female)
	{
		string newName;
        while (true)
        {
            if (female)
            {
                newName = randomNamesFemale[UnityEngine.Random.Range(0, randomNamesFemale.Length)];
            }
            else
            {
                if (UnityEngine.Random.Range(0, 10) == 1)
                {
                    return randomPledgeNames[UnityEngine.Random.Range(0, randomPledgeNames.Length)];
                }
                newName = randomNames[UnityEngine.Random.Range(0, randomNames.Length)];
            }
            // Random.Range(0, 3) returns 0, 1 or 2, so the surname is added when it returns 1, one
            // time in three.
            if (UnityEngine.Random.Range(0, 3) == 1)
            {
                newName += " " + randomSurNames[UnityEngine.Random.Range(0, randomSurNames.Length)];
            }
            if (!CheckDuplicateName(newName))
                break;
        }
		return newName;
	}

	/// <summary>
	/// Finds the first enemy tagged Necromancer, dead or alive. Invade uses this to keep at most
	/// one necromancer on the map.
	/// </summary>
	public Transform GetNecromancer ()
	{
		if (enemyUnits.Count == 0)
			return null;
		for (int i = 0; i < enemyUnits.Count; i++)
		{
			if (enemyUnits[i].tag == "Necromancer")
				return enemyUnits[i];
		}
		return null;
	}

	/// <summary>
	/// The time argument is not read. Resource index 3 is reduced by the square of the live settler
	/// count times 0.025, rounded by Mathf.Round, which rounds halves to the nearest even number:
	/// 10 settlers give 2.5, rounded to 2; 20 settlers give 10. Every wild animal then gets a
	/// CheckHunger call.
	/// </summary>
	public void FeedUnits (int time)
	{
		AManager<ResourceManager>.getInstance().ReduceResource(3, (int)Mathf.Round(LiveUnitCount() * LiveUnitCount() * 0.025f));
		for (int i = 0; i < wildFaunaUnits.Count; i++)
		{
			wildFaunaUnits [i].GetComponent<WildFauna> ().CheckHunger ();
		}
	}

    /// <summary>
    /// Returns the living player unit nearest to pos by its coordinate's world position, or null.
    /// Only units within 1000 units can be chosen, because that is the starting best distance.
    /// </summary>
    public APlayableEntity FindPlayerUnit(Vector3 pos)
	{
		if (playerUnits.Count == 0)
			return null;
		APlayableEntity entity;
        int closestIndex = -1;
		float closestDistance = 1000;
		for (int i = 0; i < playerUnits.Count; i++)
		{
            var dist = Vector3.Distance(pos, playerUnits[i].coordinate.world);
			if (dist < closestDistance && playerUnits [i].isAlive())
			{
				closestIndex = i;
				closestDistance = dist;
			}
		}
		if (closestIndex > -1)
			entity = playerUnits [closestIndex];
		else
			entity = null;
		return entity;
    }

	/// <summary>
	/// Like FindPlayerUnit but over enemyUnits, measured by transform position. An enemy counts as
	/// alive when its action string is not "dead", and null is returned when none is within 1000
	/// units.
	/// </summary>
	public Transform FindEnemyUnit(Vector3 pos)
	{
        if (enemyUnits.Count == 0)
			return null;
		Transform unit;
		int closestIndex = -1;
		float closestDistance = 1000;
        for (int i = 0; i < enemyUnits.Count; i++)
		{
            var dist = Vector3.Distance(pos, enemyUnits[i].position);
            if (dist < closestDistance && enemyUnits[i].GetComponent<Enemy>().action != "dead")
			{
				closestIndex = i;
				closestDistance = dist;
			}
		}
		if (closestIndex > -1)
            unit = enemyUnits[closestIndex];
		else
			unit = null;
		return unit;
    }
    
	/// <summary>
	/// Returns the index in wildFaunaUnits of the nearest animal that can be hunted, or -1. It must
	/// be alive, carry the requested tag, be neither domesticated nor marked for domestication, and
	/// not be following a unit. The distance is measured from the forager's transform.
	/// </summary>
	public int FindAnimal (string type, Transform unitForager)
	{
		if (wildFaunaUnits.Count == 0)
			return -1;
		int closestIndex = -1;
		float closestDistance = 1000;
		for (int i = 0; i < wildFaunaUnits.Count; i++)
		{
			var dist = Vector3.Distance (unitForager.position, wildFaunaUnits [i].position);
			if (dist < closestDistance
                && wildFaunaUnits [i].GetComponent<WildFauna>().action != "dead" 
                && wildFaunaUnits [i].tag == type 
                && !wildFaunaUnits [i].GetComponent<WildFauna>().domesticated
                && wildFaunaUnits[i].GetComponent<WildFauna>().unitToFollow == null
                && !wildFaunaUnits[i].GetComponent<WildFauna>().taggedDomesticated)
			{
				closestIndex = i;
				closestDistance = dist;
			}
		}
		return closestIndex;
	}

	/// <summary>
	/// Nearest living animal of any kind and in any state within 1000 units of pos, or null.
	/// </summary>
	public Transform FindAnyAnimal (Vector3 pos)
	{
		if (wildFaunaUnits.Count == 0)
			return null;
		Transform animal = null;
		float closestDistance = 1000;
		for (int i = 0; i < wildFaunaUnits.Count; i++)
		{
			var dist = Vector3.Distance (pos, wildFaunaUnits [i].position);
			if (dist < closestDistance && wildFaunaUnits [i].GetComponent<WildFauna>().action != "dead")
			{
				animal = wildFaunaUnits [i];
				closestDistance = dist;
			}
		}
		return animal;
	}

	/// <summary>
	/// Nearest living animal marked for domestication that nobody is gathering yet, or null; the
	/// beingGathered flag keeps two herders from picking the same animal.
	/// </summary>
	public Transform FindAnimalToDomesticate (Vector3 pos)
	{
		if (wildFaunaUnits.Count == 0)
			return null;
		Transform animal = null;
		float closestDistance = 1000;
		for (int i = 0; i < wildFaunaUnits.Count; i++)
		{
			var dist = Vector3.Distance (pos, wildFaunaUnits [i].position);
			if (dist < closestDistance
			    && wildFaunaUnits [i].GetComponent<WildFauna> ().action != "dead" 
			    && wildFaunaUnits [i].GetComponent<WildFauna> ().taggedDomesticated
                && !wildFaunaUnits[i].GetComponent<WildFauna>().beingGathered)
			{
				animal = wildFaunaUnits [i];
				closestDistance = dist;
			}
		}
		return animal;
	}

	/// <summary>
	/// Nearest living animal with the slaughter flag set, or null.
	/// </summary>
	public Transform FindAnimalToSlaughter (Vector3 pos)
	{
		if (wildFaunaUnits.Count == 0)
			return null;
		Transform animal = null;
		float closestDistance = 1000;
		for (int i = 0; i < wildFaunaUnits.Count; i++)
		{
			var dist = Vector3.Distance (pos, wildFaunaUnits [i].position);
			if (dist < closestDistance
				&& wildFaunaUnits [i].GetComponent<WildFauna> ().action != "dead" 
				&& wildFaunaUnits [i].GetComponent<WildFauna> ().slaughter)
			{
				animal = wildFaunaUnits [i];
				closestDistance = dist;
			}
		}
		return animal;
	}

    /// <summary>
    /// Linear search by reference; -1 when the transform is not in wildFaunaUnits.
    /// </summary>
    public int GetAnimalIndex(Transform animal)
    {
        for (int i = 0; i < wildFaunaUnits.Count; i++)
        {
            if (wildFaunaUnits[i] == animal)
                return i;
        }
        return -1;
    }

	/// <summary>
	/// Removes the first list entry that matches, calls AddBlock with 0 at the animal's current
	/// chunk and block, and destroys the animal's GameObject. The AddBlock call reads the WildFauna
	/// component, so it has to run before Destroy. A null argument does nothing.
	/// </summary>
	public void RemoveAnimal (Transform unit)
	{
        if (unit == null)
            return;
		for (int i = 0; i < wildFaunaUnits.Count; i++)
		{
			if (wildFaunaUnits [i] == unit)
			{
				wildFaunaUnits.RemoveAt (i);
				break;
			}
		}
		AManager<ChunkManager>.getInstance().AddBlock(unit.GetComponent<WildFauna>().currentChunk, unit.GetComponent<WildFauna>().currentBlock, 0);
		Destroy (unit.gameObject);
	}

    /// <summary>
    /// Only playable entities are handled here; any other living entity is left alone.
    /// </summary>
    public void RemoveUnit(ALivingEntity unit)
    {
        if(unit is APlayableEntity)
            RemovePlayerUnit((APlayableEntity)unit);
    }

    /// <summary>
    /// List.Remove does nothing when the unit is not in playerUnits, but the GameObject is
    /// destroyed either way.
    /// </summary>
    public void RemovePlayerUnit(APlayableEntity unit)
    {
        playerUnits.Remove(unit);
        Destroy(unit.gameObject);
    }

	/// <summary>
	/// Takes the enemy out of gatherableEnemies and out of every ally's allies list, so no survivor
	/// keeps a link to it, then out of enemyUnits, and destroys its GameObject.
	/// </summary>
	public void RemoveEnemy (Transform unit)
	{
		if (gatherableEnemies.Contains (unit))
		{
			gatherableEnemies.Remove (unit);
		}
		if (unit.GetComponent<Enemy> ().allies.Count > 0)
		{
			foreach (Transform ally in unit.GetComponent<Enemy> ().allies)
			{
				ally.GetComponent<Enemy> ().RemoveAlly (unit);
			}
		}
		enemyUnits.Remove (unit);
		Destroy (unit.gameObject);
	}

    /// <summary>
    /// Clones the settler prefab at pos and sets its faction. Migrants get the migrant faction and
    /// TaskMigrate and go into visitors; the others join the player and go into playerUnits. With
    /// brandNew set the unit also gets all sixteen professions at random levels, its named
    /// profession, a random unique name, full hitpoints, a position snapped to the ground, random
    /// fatigue and random traits. Without brandNew the caller has to fill these in, as the
    /// old-format branch of LoadGame does.
    /// </summary>
    public Transform AddHumanUnit(string unitType, Vector3 pos, bool brandNew, bool migrant, bool female)
    {
        Transform obj = Instantiate(humanSettler, pos, Quaternion.identity) as Transform;
        HumanEntity entity = obj.GetComponent<HumanEntity>();

        if (migrant)
        {
            entity.faction = AManager<WorldManager>.getInstance().controllerObj.GetComponent<MigrantFactionController>();
            // interruptTaskIgnoreAlive is used because the unit has only just been created and may
            // not count as alive yet.
            entity.interruptTaskIgnoreAlive(new TaskMigrate(entity));
        }
        else
        {
            entity.faction = AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>();
        }
        if(female)
            entity.gender = APlayableEntity.Gender.Female;

        if (brandNew) //if this is a brand new unit, set up all of its professions
        {
            List<AProfession> professions = new List<AProfession>();
            professions.Add(new Miner(entity, 0));
            professions.Add(new Builder(entity, 0));
            professions.Add(new WoodChopper(entity, 0));
            professions.Add(new Farmer(entity, 0));
            professions.Add(new Forager(entity, 0));
            professions.Add(new Carpenter(entity, 0));
            professions.Add(new Blacksmith(entity, 0));
            professions.Add(new StoneMason(entity, 0));
            professions.Add(new Adventurer(entity, 0));
            professions.Add(new Archer(entity, 0));
            professions.Add(new Infantry(entity, 0));
            professions.Add(new Engineer(entity, 0));
            professions.Add(new Fisherman(entity, 0));
            professions.Add(new Trader(entity, 0));
            professions.Add(new Tailor(entity, 0));
            professions.Add(new Herder(entity, 0));
            foreach (AProfession p in professions)
            {
                // Each profession's level is an int from 0 to 2 times an int from 0 to 1, plus a
                // float from 0.2 to 0.8, plus 1, so it lies between 1.2 and 3.8. Example: 2 × 1 +
                // 0.5 + 1 gives 3.5.
                p.setLevel(UnityEngine.Random.Range(0, 3) * UnityEngine.Random.Range(0, 2) + UnityEngine.Random.Range(0.2f, 0.8f) + 1);
                entity.addProfession(p);
            }
			// A unitType that matches no case leaves setProfession uncalled; the names must match
			// exactly, including the spaces in "wood chopper" and "stone mason".
			switch (unitType)
			{	
				case "miner":
                    entity.setProfession(typeof(Timber_and_Stone.Profession.Human.Miner));
					break;
				case "builder":
                    entity.setProfession(typeof(Timber_and_Stone.Profession.Human.Builder));
					break;
				case "wood chopper":
                    entity.setProfession(typeof(Timber_and_Stone.Profession.Human.WoodChopper));
					break;
				case "farmer":
                    entity.setProfession(typeof(Timber_and_Stone.Profession.Human.Farmer));
					break;
                case "forager":
                    entity.setProfession(typeof(Timber_and_Stone.Profession.Human.Forager));
                    break;
				case "carpenter":
                    entity.setProfession(typeof(Timber_and_Stone.Profession.Human.Carpenter));
					break;
				case "blacksmith":
                    entity.setProfession(typeof(Timber_and_Stone.Profession.Human.Blacksmith));
					break;
				case "stone mason":
                    entity.setProfession(typeof(Timber_and_Stone.Profession.Human.StoneMason));
					break;
				case "adventurer":
                    entity.setProfession(typeof(Timber_and_Stone.Profession.Human.Adventurer));
					break;
				case "archer":
                    entity.setProfession(typeof(Timber_and_Stone.Profession.Human.Archer));
					break;
                case "infantry":
                    entity.setProfession(typeof(Timber_and_Stone.Profession.Human.Infantry));
                    break;
                case "engineer":
                    entity.setProfession(typeof(Timber_and_Stone.Profession.Human.Engineer));
                    break;
                case "fisherman":
                    entity.setProfession(typeof(Timber_and_Stone.Profession.Human.Fisherman));
                    break;
                case "trader":
                    entity.setProfession(typeof(Timber_and_Stone.Profession.Human.Trader));
                    break;
                case "tailor":
                    entity.setProfession(typeof(Timber_and_Stone.Profession.Human.Tailor));
                    break;
                case "herder":
                    entity.setProfession(typeof(Timber_and_Stone.Profession.Human.Herder));
                    break;
			}

            AProfession prof = entity.getProfession();
            // The chosen profession gets an extra int of 1 or 2 and a float up to 0.3 on top of
            // its random level, so a fresh unit is usually best at the job it was spawned for.
            // Example: 2.4 + 2 + 0.1 gives 4.5.
            prof.setLevel(prof.getLevel()+UnityEngine.Random.Range(1, 3)+UnityEngine.Random.Range(0f,0.3f));
            // RandomName is called before this unit is added to playerUnits, so the duplicate
            // check only compares against other settlers.
            entity.GetComponent<ALivingEntity>().unitName = RandomName(female);
            entity.GetComponent<ALivingEntity>().hitpoints = 100;
		}

        //set up some extra values for the entity
		entity.GetComponent<ALivingEntity>().timeToEat = AManager<TimeManager>.getInstance().hour+UnityEngine.Random.Range(1,5);

		// Migrants are tracked as visitors so they stay out of tab cycling, the live count and the
		// player save section.
		if (!migrant)
        {
			playerUnits.Add(entity.GetComponent<APlayableEntity>());
        }
		else
        {
			visitors.Add (obj);
        }
		if (brandNew)
		{
            // Casts a ray straight down from the top of the world at the unit's x and z and puts
            // the unit 0.1 above the surface it hits. Loaded units skip this step and keep the
            // position from their save data.
            Vector3[] p = AManager<ChunkManager>.getInstance().Pick(new Vector3(pos.x, AManager<WorldManager>.getInstance().topHeight, pos.z), Vector3.down, false);
            obj.transform.position = new Vector3(obj.transform.position.x, AManager<ChunkManager>.getInstance().GetWorldPosition(p[0], p[1]).y + 0.1f, obj.transform.position.z);
            entity.fatigue = UnityEngine.Random.Range(0.7f,1);
            RandomUnitTraits(entity);
		}
        // The coordinate is set last, after any snapping, so it matches the final transform
        // position.
        entity.GetComponent<ALivingEntity>().coordinate = Coordinate.FromWorld(entity.transform.position);
		return obj;
    }

	/// <summary>
	/// True when any player unit already has exactly this name; visitors and enemies are not
	/// checked.
	/// </summary>
	public bool CheckDuplicateName(string newName)
	{
		if (playerUnits.Count == 0)
			return false;
		for (int i = 0; i < playerUnits.Count; i++)
		{
			if (playerUnits[i].GetComponent<ALivingEntity>().unitName == newName)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Spawns an animal of the given kind and appends it to wildFaunaUnits, or returns null. A pos
	/// of Vector3.zero means the spot is picked at random inside the map edge.
	/// </summary>
	public Transform AddAnimal(string unitType, Vector3 pos = default(Vector3), bool load = false)
	{
        if (pos == Vector3.zero)
        {
			var edge = AManager<WorldManager>.getInstance().GetEdgePosition();
			int attemptCount = 0;
			// Rolls a random x and z and accepts the spot when the surface block under it is below
			// 9 and not -98. After 11 rejected spots the method gives up and returns null. The y
			// of pos stays 0 here.
			while (true) {
				pos = new Vector3 (UnityEngine.Random.Range (-edge, edge), 0, UnityEngine.Random.Range (-edge, edge));
				var a = AManager<ChunkManager>.getInstance ().Pick (new Vector3 (pos.x, AManager<WorldManager>.getInstance ().topHeight, pos.z), Vector3.down, false);
				var block = AManager<ChunkManager>.getInstance ().GetBlockAtPosition (a [0], a [1]);
				if (block<9&&block!=-98) {
					break;
				}
				attemptCount++;
				if (attemptCount > 10) {
					return null;
				}
			}
        }
		Transform obj = null;
		if (unitType == "chicken")
        {
			// Two chicken prefabs, chosen with equal odds.
			var val = UnityEngine.Random.Range(0,2);
			if (val == 1)
            	obj = Instantiate(chicken, pos, Quaternion.identity) as Transform;
			else
            	obj = Instantiate(chicken2, pos, Quaternion.identity) as Transform;
		}
        else if (unitType == "boar")
        {
            obj = Instantiate(boar[UnityEngine.Random.Range(0, boar.Length)], pos, Quaternion.identity) as Transform;
        }
        else if (unitType == "sheep")
        {
            obj = Instantiate(sheep[UnityEngine.Random.Range(0, sheep.Length)], pos, Quaternion.identity) as Transform;
        }
        else if (unitType == "random")
        {
            // Random.Range(0, 5) returns 0 to 4. Values 1 to 4 pick chicken, second chicken, boar
            // or sheep; 0 spawns nothing, so a "random" request returns null about one time in
            // five. Unknown type strings also return null.
            int val = UnityEngine.Random.Range(0, 5);
            if (val == 1)
                obj = Instantiate(chicken, pos, Quaternion.identity) as Transform;
            else if(val == 2)
                obj = Instantiate(chicken2, pos, Quaternion.identity) as Transform;
            else if(val == 3)
				obj = Instantiate(boar[UnityEngine.Random.Range(0,boar.Length)], pos, Quaternion.identity) as Transform;
            else if(val == 4)
                obj = Instantiate(sheep[UnityEngine.Random.Range(0, sheep.Length)], pos, Quaternion.identity) as Transform;
        }
        if (obj != null)
        {
            // Init gets the load flag so the animal can tell a fresh spawn from one restored by
            // LoadGame.
            obj.GetComponent<WildFauna>().Init(load);
            wildFaunaUnits.Add(obj);
        }
		return obj;
    }
    
    /// <summary>
    /// Spawns an enemy of the given kind, appends it to enemyUnits and calls Init with the load
    /// flag. A type of -1 picks a random variant from the matching prefab array; other values are
    /// used as an index into it. Goblins and wolves are linked as allies, in both directions, with
    /// every enemy already listed under the same tag.
    /// </summary>
    public Transform AddEnemy(string unitType, Vector3 pos, bool load, int type)
	{
		Transform obj = null;
		if (unitType == "goblin")
		{
			if (type == -1)
				obj = Instantiate(goblinEnemies[UnityEngine.Random.Range(0,goblinEnemies.Length)], pos, Quaternion.identity) as Transform;
			else
				obj = Instantiate(goblinEnemies[type], pos, Quaternion.identity) as Transform;
			for (int i = 0; i < enemyUnits.Count; i++)
			{
				if (enemyUnits [i].tag == "Goblin")
				{
					obj.GetComponent<Enemy> ().allies.Add (enemyUnits [i].transform);
					enemyUnits [i].GetComponent<Enemy> ().allies.Add (obj.transform);
				}
			}
        }
        else if (unitType == "mountedGoblin")
        {
            obj = Instantiate(mountedGoblin, pos, Quaternion.identity) as Transform;
        }
        else if (unitType == "skeleton")
		{
			if (type == -1)
				obj = Instantiate (skeletonEnemies [UnityEngine.Random.Range (0, skeletonEnemies.Length)], pos, Quaternion.identity) as Transform;
			else
				obj = Instantiate(skeletonEnemies[type], pos, Quaternion.identity) as Transform;
		}
        else if (unitType == "necromancer")
        {
            obj = Instantiate(necromancer, pos, Quaternion.identity) as Transform;
        }
		else if (unitType == "wolf")
		{
			if (type == -1)
				obj = Instantiate(wolfEnemies[UnityEngine.Random.Range(0,wolfEnemies.Length)], pos, Quaternion.identity) as Transform;
			else
				obj = Instantiate(wolfEnemies[type], pos, Quaternion.identity) as Transform;
			for (int i = 0; i < enemyUnits.Count; i++)
			{
				if (enemyUnits [i].tag == "Wolf")
				{
					obj.GetComponent<Enemy> ().allies.Add (enemyUnits [i].transform);
					enemyUnits [i].GetComponent<Enemy> ().allies.Add (obj.transform);
				}
			}
        }
        else if (unitType == "spider")
        {
            // Spiders with type -1 always use the first prefab rather than a random one.
            if(type == -1)
                obj = Instantiate(spiderEnemies[0], pos, Quaternion.identity) as Transform;
            else
                obj = Instantiate(spiderEnemies[type], pos, Quaternion.identity) as Transform;
            }
		else if (unitType == "spiderLord")
		{
			// The spider lord uses the third spider prefab with the leader flag set; Invade spawns
			// the same prefab through "spider" with type 2 but leaves the flag unset.
			obj = Instantiate(spiderEnemies [2], pos, Quaternion.identity) as Transform;
			obj.GetComponent<Enemy> ().leader = true;
        }

        // The enemy is listed before Init runs, so Init can already find it among enemyUnits.
        enemyUnits.Add(obj);
		obj.GetComponent<Enemy> ().Init (load);
		return obj;
	}

	/// <summary>
	/// Writes saves/&lt;gameFolder&gt;/un.sav and returns an empty string on success or the
	/// exception text on failure. The layout is a version header, one preference line, the player
	/// count and player lines, the animal count and animal lines, the enemy count and enemy lines,
	/// and then one line per visitor up to the end of the file. The writer is opened before the
	/// try, so a failure to open the file is thrown to the caller rather than returned.
	/// </summary>
	public string SaveGame(string gameFolder)
	{
		var writer = new StreamWriter("saves/" + gameFolder + "/un.sav");
		string msg = string.Empty;
		try
		{
			var guiManage = AManager<GUIManager>.getInstance();


            // LoadGame checks for this exact header to choose the newer format; any other first
            // line is read as a plain player count.
            writer.WriteLine("[sfv = 1.5]");

            APlayableEntity.Preferences.startNewSave();

            // The player lines are gathered in memory first because the preference line is written
            // only after all of them have been built, yet must come before them in the file.
            List<string> writtenUnits = new List<string>();
            int countPlayers = playerUnits.Count;
            writtenUnits.Add(countPlayers.ToString());
            for (int i = 0; i < playerUnits.Count; i++)
			{
                // Assumes every player unit is a HumanEntity.
                var entity = playerUnits[i] as HumanEntity;
                msg = entity.getSaveLine();
                writtenUnits.Add(msg);
                msg = string.Empty;
			}
            writer.WriteLine(APlayableEntity.Preferences.getPrefStringList());
            for(int i = 0; i < writtenUnits.Count; i++)
            {
                writer.WriteLine(writtenUnits[i]);
            }
			
			// The animal and enemy sections each start with a count so LoadGame knows how many
			// lines to read; visitors have no count and take the rest of the file.
			writer.WriteLine (wildFaunaUnits.Count);
			for (int i = 0; i < wildFaunaUnits.Count; i++)
			{
				WildFauna unit = wildFaunaUnits[i].GetComponent<WildFauna>();
				msg = unit.GetSaveData ();
				writer.WriteLine (msg);
				msg = string.Empty;
			}
			writer.WriteLine (enemyUnits.Count);
			for (int i = 0; i < enemyUnits.Count; i++)
			{
				msg = enemyUnits [i].GetComponent<Enemy> ().GetSaveData ();
				writer.WriteLine(msg);
				msg = string.Empty;
			}
			
			for (int i = 0; i < visitors.Count; i++)
			{
				if (visitors[i] != null)
				{
                    var entity = visitors[i].GetComponent<APlayableEntity>();
                    msg = entity.getSaveLine();
					writer.WriteLine(msg);
				}
			}
			
			writer.Flush();
			writer.Close();
			return string.Empty;
		}
		catch (Exception exp)
		{
			writer.Close();
			return exp.ToString();
		}
	}

    /// <summary>
    /// Returns the first player unit with exactly this name, or null; visitors are not searched.
    /// </summary>
    public APlayableEntity FindUnitWithName(string unitName)
    {
        for (int i = 0; i < playerUnits.Count; i++)
        {
            if (unitName == playerUnits[i].unitName)
                return playerUnits[i];
        }
        return null;
    }

	/// <summary>
	/// Normalizes chunk plus the offset block + check through ChunkManager, then returns the first
	/// unit whose chunk and block both match. Players are checked first, then enemies and then
	/// animals, so when two share a cell the player wins.
	/// </summary>
	public Transform GetUnitAtPosition (Vector3 chunk, Vector3 block, Vector3 check)
	{
		int cx, cy, cz, bx, by, bz;
		AManager<ChunkManager>.getInstance().normalizeCoordinates (chunk, block + check, out cx, out cy, out cz, out bx, out by, out bz);
		for (int i = 0; i < playerUnits.Count; i++)
		{
			if (playerUnits[i].GetComponent<ALivingEntity>().coordinate.chunk == new Vector3 (cx, cy, cz) && playerUnits[i].GetComponent<ALivingEntity>().coordinate.block == new Vector3 (bx, by, bz))
			{
				return playerUnits[i].transform;
			}
		}
		for (int i = 0; i < enemyUnits.Count; i++)
		{
			if (enemyUnits [i].GetComponent<Enemy> ().currentChunk == new Vector3 (cx, cy, cz) && enemyUnits [i].GetComponent<Enemy> ().currentPosition == new Vector3 (bx, by, bz))
			{
				return enemyUnits [i];
			}
		}
        for (int i = 0; i < wildFaunaUnits.Count; i++)
        {
            if (wildFaunaUnits[i].GetComponent<WildFauna>().currentChunk == new Vector3(cx, cy, cz) && wildFaunaUnits[i].GetComponent<WildFauna>().currentBlock == new Vector3(bx, by, bz))
            {
                return wildFaunaUnits[i];
            }
        }
		return null;
	}

	/// <summary>
	/// Reads the unit file written by SaveGame and rebuilds every unit through the spawn methods,
	/// which also put them back into the right lists. The newer format (with header) restores
	/// settlers through loadSaveLine; the older one is a slash-separated line parsed by field
	/// position. A parse error or a short line throws out of the method and leaves the reader open.
	/// </summary>
	public void LoadGame(string gameFolder)
	{
		var fileReader = File.OpenText("saves/" + gameFolder + "/un.sav");

        bool newVersion = false;
        string str = fileReader.ReadLine();
        if (str == "[sfv = 1.5]")
        {
            newVersion = true;
            string prefString = fileReader.ReadLine();
            APlayableEntity.Preferences.startNewLoad(prefString);
		}
        // With the header, the count is on the line after the preference line; without it, the
        // first line already was the count.
        int num = newVersion ? int.Parse(fileReader.ReadLine()) : int.Parse(str);

        Transform obj = null;
        
		for (int j = 0; j < num; j++)
		{
			string line = fileReader.ReadLine();
            if (newVersion)
            {
                // A brand-new placeholder unit is spawned at a fixed spot and then overwritten by
                // loadSaveLine, which fills in the saved name, position and state.
                obj = AddHumanUnit("miner", new Vector3(12.3f, 3.4f, 7.1f), true, false, false);
                APlayableEntity entity = obj.GetComponent<APlayableEntity>();
                HumanEntity hEntity = entity as HumanEntity;
                hEntity.loadSaveLine(ref line);
                // Units saved dead are put straight into TaskDead; interruptTaskIgnoreAlive is
                // needed because isAlive already reports false for them.
                if (entity.hitpoints <= 0)
                {
                    entity.interruptTaskIgnoreAlive(new TaskDead(entity));
                }
            }
            else
            {
                // Old format: field 0 is the profession name, fields 1 to 3 the position, 4 the
                // name and 57 the gender flag. Since brandNew is false, AddHumanUnit only places
                // the unit and everything else is filled in below.
                var split = line.Split('/');
                obj = AddHumanUnit(split[0].ToLower(), new Vector3(float.Parse(split[1]), float.Parse(split[2]), float.Parse(split[3])), false, false, Convert.ToBoolean(split[57]));
                APlayableEntity entity = obj.GetComponent<APlayableEntity>();
                entity.unitName = split[4];
                // Single-character fields hold a value offset by 128: a character with code 228
                // gives 100 hitpoints.
                entity.hitpoints = Convert.ToInt16(split[19][0]) - 128;
                if (Convert.ToBoolean(split[57]))
                {
                    entity.gender = APlayableEntity.Gender.Female;
                }

                // Field 5 holds the sixteen profession levels, one character each in the same
                // order as AddHumanUnit adds them, each offset by 128. Example: a character with
                // code 131 gives level 3.
                string a = split[5];

                HumanEntity hEntity = entity as HumanEntity;
                if (hEntity != null)
                {
                    entity.addProfession(new Miner(hEntity, a[0] - 128));
                    entity.addProfession(new Builder(hEntity, a[1] - 128));
                    entity.addProfession(new WoodChopper(hEntity, a[2] - 128));
                    entity.addProfession(new Farmer(hEntity, a[3] - 128));
                    entity.addProfession(new Forager(hEntity, a[4] - 128));
                    entity.addProfession(new Carpenter(hEntity, a[5] - 128));
                    entity.addProfession(new Blacksmith(hEntity, a[6] - 128));
                    entity.addProfession(new StoneMason(hEntity, a[7] - 128));
                    entity.addProfession(new Adventurer(hEntity, a[8] - 128));
                    entity.addProfession(new Archer(hEntity, a[9] - 128));
                    entity.addProfession(new Infantry(hEntity, a[10] - 128));
                    entity.addProfession(new Engineer(hEntity, a[11] - 128));
                    entity.addProfession(new Fisherman(hEntity, a[12] - 128));
                    entity.addProfession(new Trader(hEntity, a[13] - 128));
                    entity.addProfession(new Tailor(hEntity, a[14] - 128));
                    entity.addProfession(new Herder(hEntity, a[15] - 128));

                    switch (split[0].ToLower())
                    {
                        case "miner":
                            entity.setProfession(typeof(Miner));
                            break;
                        case "builder":
                            entity.setProfession(typeof(Builder));
                            break;
                        case "wood chopper":
                            entity.setProfession(typeof(WoodChopper));
                            break;
                        case "farmer":
                            entity.setProfession(typeof(Farmer));
                            break;
                        case "forager":
                            entity.setProfession(typeof(Forager));
                            break;
                        case "carpenter":
                            entity.setProfession(typeof(Carpenter));
                            break;
                        case "blacksmith":
                            entity.setProfession(typeof(Blacksmith));
                            break;
                        case "stone mason":
                            entity.setProfession(typeof(StoneMason));
                            break;
                        case "adventurer":
                            entity.setProfession(typeof(Adventurer));
                            break;
                        case "archer":
                            entity.setProfession(typeof(Archer));
                            break;
                        case "infantry":
                            entity.setProfession(typeof(Infantry));
                            break;
                        case "engineer":
                            entity.setProfession(typeof(Engineer));
                            break;
                        case "fisherman":
                            entity.setProfession(typeof(Fisherman));
                            break;
                        case "trader":
                            entity.setProfession(typeof(Trader));
                            break;
                        case "tailor":
                            entity.setProfession(typeof(Tailor));
                            break;
                        case "herder":
                            entity.setProfession(typeof(Herder));
                            break;
                    }
                }

                entity.preferences["preference.chopclosesttree"] = Convert.ToBoolean(split[7]);
                entity.preferences["preference.hunt.berries"] = Convert.ToBoolean(split[8]);
                entity.preferences["preference.hunt.chicken"] = Convert.ToBoolean(split[9]);
                entity.preferences["preference.hunt.boar"] = Convert.ToBoolean(split[10]);
                entity.preferences["preference.displaybowinrange"] = Convert.ToBoolean(split[11]);
                entity.preferences["preference.train.archer"] = Convert.ToBoolean(split[12]);
                Vector3 v = obj.eulerAngles;
                v.y = float.Parse(split[13]);
                obj.eulerAngles = v;
                // Fields 14 to 18 are equipment item ids, one character each and offset by 128; a
                // code of 255 means the slot was empty and nothing is added.
                int equipment = Convert.ToInt16(split[14][0]);
                if (equipment != 255)
                    entity.inventory.Add(equipment - 128, 1);
                equipment = Convert.ToInt16(split[15][0]);
                if (equipment != 255)
                    entity.inventory.Add(equipment - 128, 1);
                equipment = Convert.ToInt16(split[16][0]);
                if (equipment != 255)
                    entity.inventory.Add(equipment - 128, 1);
                equipment = Convert.ToInt16(split[17][0]);
                if (equipment != 255)
                    entity.inventory.Add(equipment - 128, 1);
                equipment = Convert.ToInt16(split[18][0]);
                if (equipment != 255)
                    entity.inventory.Add(equipment - 128, 1);
                // The forager and herder notifications are both read from field 22.
                entity.preferences["notification.collect.forager"] = Convert.ToBoolean(split[22]);
                entity.preferences["notification.collect.herder"] = Convert.ToBoolean(split[22]);
                entity.preferences["notification.collect.farmer"] = Convert.ToBoolean(split[23]);
                entity.preferences["notification.collect.miner.resource"] = Convert.ToBoolean(split[24]);
                entity.preferences["notification.collect.woodcutter"] = Convert.ToBoolean(split[25]);
                entity.preferences["notification.craftersuccess"] = Convert.ToBoolean(split[26]);
                entity.preferences["notification.crafterfail"] = Convert.ToBoolean(split[27]);
                entity.preferences["notification.brokentool"] = Convert.ToBoolean(split[28]);
                entity.preferences["notification.collect.miner.ore"] = Convert.ToBoolean(split[29]);
                entity.preferences["notification.collect.fisherman"] = Convert.ToBoolean(split[30]);
                entity.preferences["preference.hunt.fish"] = Convert.ToBoolean(split[31]);
                entity.preferences["sleep.autonomous"] = Convert.ToBoolean(split[32]);
                entity.preferences["sleep.schedule"] = Convert.ToBoolean(split[33]);
                entity.preferences["sleep.autonomous.winded"] = Convert.ToBoolean(split[34]);
                entity.preferences["sleep.autonomous.fatigued"] = Convert.ToBoolean(split[35]);
                entity.preferences["sleep.autonomous.exhausted"] = Convert.ToBoolean(split[36]);
                entity.preferences["sleep.autonomous.rested"] = Convert.ToBoolean(split[37]);
                entity.preferences["sleep.autonomous.wellrested"] = Convert.ToBoolean(split[38]);
                entity.preferences["sleep.autonomous.energetic"] = Convert.ToBoolean(split[39]);
                entity.preferences["sleep.schedule.midnight"] = Convert.ToBoolean(split[40]);
                entity.preferences["sleep.schedule.latenight"] = Convert.ToBoolean(split[41]);
                entity.preferences["sleep.schedule.dawn"] = Convert.ToBoolean(split[42]);
                entity.preferences["sleep.schedule.earlymorning"] = Convert.ToBoolean(split[43]);
                entity.preferences["sleep.schedule.morning"] = Convert.ToBoolean(split[44]);
                entity.preferences["sleep.schedule.latemorning"] = Convert.ToBoolean(split[45]);
                entity.preferences["sleep.schedule.midday"] = Convert.ToBoolean(split[46]);
                entity.preferences["sleep.schedule.afternoon"] = Convert.ToBoolean(split[47]);
                entity.preferences["sleep.schedule.lateafternoon"] = Convert.ToBoolean(split[48]);
                entity.preferences["sleep.schedule.dusk"] = Convert.ToBoolean(split[49]);
                entity.preferences["sleep.schedule.evening"] = Convert.ToBoolean(split[50]);
                entity.preferences["sleep.schedule.night"] = Convert.ToBoolean(split[51]);
                entity.preferences["preference.waitinhallwhileidle"] = Convert.ToBoolean(split[52]);
                entity.preferences["preference.hunt.sheep"] = Convert.ToBoolean(split[53]);
                entity.preferences["preference.operatesiege"] = Convert.ToBoolean(split[54]);
                entity.preferences["trait.hardworker"] = Convert.ToBoolean(split[62]);
                entity.preferences["trait.lazy"] = Convert.ToBoolean(split[63]);
                entity.preferences["trait.badvision"] = Convert.ToBoolean(split[64]);
                entity.preferences["trait.goodvision"] = Convert.ToBoolean(split[65]);
                entity.preferences["trait.charismatic"] = Convert.ToBoolean(split[66]);
                entity.preferences["trait.courageous"] = Convert.ToBoolean(split[67]);
                entity.preferences["trait.disloyal"] = Convert.ToBoolean(split[68]);
                entity.preferences["trait.overeater"] = Convert.ToBoolean(split[69]);
                entity.preferences["trait.clumsy"] = Convert.ToBoolean(split[70]);
                entity.preferences["trait.quicklearner"] = Convert.ToBoolean(split[71]);
                entity.morale = float.Parse(split[73]);
                entity.fatigue = float.Parse(split[74]);
                // Fatigue is raised to at least 0.5 so a unit is never loaded below that value.
                if (entity.fatigue < 0.5f)
                {
                    entity.fatigue = 0.5f;
                }
                entity.hunger = float.Parse(split[75]);
                // The inventory block's positions move with its own counts, so the fields are
                // located step by step. Example: count 2 puts items at 109 and 110, the request
                // count at 111; with one request at 112, skipCount is at 113, and with skipCount 0
                // the maximum weight is at 133 + 2 + 1 + 0 = 136.
                if (obj.tag != "Merchant")
                {
                    int count = int.Parse(split[108]);
                    for (int k = 0; k < count; k++)
                    {
                        entity.inventory.Add(int.Parse(split[109 + k]), 1);
                    }
                    int countRequests = int.Parse(split[109 + count]);
                    for (int k = 0; k < countRequests; k++)
                    {
                        int preview = int.Parse(split[110 + count + k]);
                        // A request id of -1 marks an empty request slot and is skipped.
                        if (preview != -1)
                        {
                            entity.inventory.addRequestedItem(preview);
                        }
                    }
                    int skipCount = int.Parse(split[110 + count + countRequests]);
                    entity.inventoryMaxWeight = float.Parse(split[133 + count + countRequests + skipCount*3]);
                }
            }
        }
        // Animal lines: type, x, y, z, y rotation, hunger, three resource counters, domesticated,
        // slaughter, dead, and, when the line has more than 13 fields, the domestication mark.
        // Passing load true and a saved nonzero position skips AddAnimal's random spot search.
        num = int.Parse(fileReader.ReadLine());
        for (int k = 0; k < num; k++)
        {
            string s = fileReader.ReadLine();
            string[] thing = s.Split('/');
            obj = AddAnimal(thing[0].ToLower(), new Vector3(float.Parse(thing[1]), float.Parse(thing[2]), float.Parse(thing[3])), true);
            Vector3 rot = obj.eulerAngles;
            rot.y = float.Parse(thing[4]);
            obj.GetComponent<WildFauna>().hunger = Single.Parse(thing[5]);
            obj.GetComponent<WildFauna>().resourceCounter = Single.Parse(thing[6]);
            obj.GetComponent<WildFauna>().resourceCounter2 = Single.Parse(thing[7]);
            obj.GetComponent<WildFauna>().resourceCounter3 = Single.Parse(thing[8]);
            obj.GetComponent<WildFauna>().domesticated = Boolean.Parse(thing[9]);
            obj.GetComponent<WildFauna>().slaughter = Boolean.Parse(thing[10]);
            if (Boolean.Parse(thing[11]))
            {
                obj.GetComponent<WildFauna>().Dead();
			}
            if (thing.Length > 13)
            {
                obj.GetComponent<WildFauna>().taggedDomesticated = Boolean.Parse(thing[12]);
            }
            // The rotation is read before Dead runs but applied only afterwards.
            obj.eulerAngles = rot;
        }

        // Enemy lines with more than 7 fields carry a prefab index in field 6; shorter lines get a
        // random variant through -1. Health comes from field 5, and enemies saved at zero or less
        // are killed at once so they load as corpses.
        num = int.Parse(fileReader.ReadLine());
        for (int k = 0; k < num; k++)
        {
            string s = fileReader.ReadLine();
            string[] thing = s.Split('/');
            if (thing.Length > 7)
            {
                obj = AddEnemy(thing[0].ToLower(), new Vector3(float.Parse(thing[1]), float.Parse(thing[2]), float.Parse(thing[3])), true, int.Parse(thing[6]));
            }
            else
            {
                obj = AddEnemy(thing[0].ToLower(), new Vector3(float.Parse(thing[1]), float.Parse(thing[2]), float.Parse(thing[3])), true, -1);
            }
            obj.GetComponent<Enemy>().health = Single.Parse(thing[5]);
            Vector3 rot = obj.eulerAngles;
            rot.y = float.Parse(thing[4]);
            obj.eulerAngles = rot;

            if (obj.GetComponent<Enemy>().health <= 0)
            {
                obj.GetComponent<Enemy>().Die();
            }
        }

        // The remaining lines are visitors and are read until the end of the file. Field 3 tells a
        // merchant from a migrant.
        while ((str = fileReader.ReadLine()) != null)
        {
            Debug.Log("Loading visitors");
            string[] thing = str.Split('/');
            if (thing[3] == "Merchant")
            {
                Debug.Log("Merchant!");
                if (newVersion)
                {
                    // Saved merchant coordinates are offset by 128; SpawnMerchant receives a
                    // nonzero position, so it does not roll for an edge road. Merchants in the old
                    // format are not restored.
                    Transform mer = SpawnMerchant(new Vector3(float.Parse(thing[16]) - 128, float.Parse(thing[17]) - 128, float.Parse(thing[18]) - 128));
                    APlayableEntity entity = mer.GetComponent<APlayableEntity>();
                    if (bool.Parse(thing[2]))
                        entity.gender = APlayableEntity.Gender.Female;
                }
            }
            else if (newVersion)
            {
                // Migrants are rebuilt like settlers and then detached: the placeholder joins
                // playerUnits in AddHumanUnit, so it is removed again before the save line is
                // applied, and the unit is switched to the migrant faction and sent back to
                // migrating.
                obj = AddHumanUnit("miner", new Vector3(12.3f, 3.4f, 7.1f), true, false, false);
                APlayableEntity entity = obj.GetComponent<APlayableEntity>();
                HumanEntity hEntity = entity as HumanEntity;
                playerUnits.Remove(hEntity);
                hEntity.loadSaveLine(ref str);
                entity.faction = AManager<WorldManager>.getInstance().controllerObj.GetComponent<MigrantFactionController>();
                entity.interruptTaskIgnoreAlive(new TaskMigrate(entity));
            }
        }
        // A random index is only a starting point; UnitTab steps away from it and skips dead
        // settlers.
        if (LiveUnitCount() > 0)
        {
            lastKeyedIndex = UnityEngine.Random.Range(0, playerUnits.Count);
        }

        fileReader.Close();
    }

	/// <summary>
	/// Sets every enemy's health to 0 and calls Die on it; the enemies stay in enemyUnits as dead
	/// units.
	/// </summary>
	public void killAllEnemies ()
	{
		for (int i = 0; i < enemyUnits.Count; i++)
		{
			enemyUnits [i].GetComponent<Enemy> ().health = 0;
			enemyUnits [i].GetComponent<Enemy> ().Die ();
		}
	}

    /// <summary>
    /// Counts enemies whose Unity tag equals type and whose action is not "dead".
    /// </summary>
    public int EnemyCount(string type)
    {
        int cur = 0;
        for (int i = 0; i < enemyUnits.Count; i++)
        {
            if (enemyUnits[i].tag == type && enemyUnits [i].GetComponent<Enemy>().action != "dead")
            {
                cur++;
            }
        }
        return cur;
    }

	/// <summary>
	/// Starts an invasion from one map edge and returns 1, or -1 when an event listener cancels it
	/// or gives an invalid result. Type and size depend on wealth and on night. Enemy types are 1
	/// goblins, 2 skeletons, 3 spiders, 4 wolves and 5 a necromancer. A returned 1 does not mean
	/// anything spawned: spawns on rejected blocks are skipped, and some branches return 1 early.
	/// </summary>
	public int Invade(bool night)
	{
		float edge = AManager<WorldManager>.getInstance().GetEdgePosition();
        // dir 1 to 4 chooses the edge at +z, -z, -x or +x. (x, z) is the unit vector toward it and
        // rotation the yaw that turns spawned enemies to face inward.
        int dir = UnityEngine.Random.Range(1, 5);
		float x = 0;
		float z = 0;
		int rotation = 0;
		if (dir == 1)
		{
			z = 1;
			x = 0;
			rotation = 180;
		}
		else if (dir == 2)
		{
			z = -1;
			x = 0;
			rotation = 0;
		}
		else if (dir == 3)
		{
			x = -1;
            z = 0;
            rotation = 90;
		}
		else if (dir == 4)
		{
            x = 1;
            z = 0;
            rotation = 270;
        }
		int enemyType;
		int count = 0;
		int wealth = AManager<ResourceManager>.getInstance().wealth;
        //Things are set up for medium wealth. Numbers are increased for more wealthy players.
		if (wealth < 5000)
		{
            if (!night)
                enemyType = UnityEngine.Random.Range(1,5);
            else
                enemyType = UnityEngine.Random.Range(2,4);
			count = UnityEngine.Random.Range(1,4);
		}
		else if (wealth < 9000)
		{
            if (!night)
                enemyType = UnityEngine.Random.Range(1,5);
            else
                enemyType = UnityEngine.Random.Range(2,4);
			count = UnityEngine.Random.Range(3,6);
		}
        else if (wealth < 20000)
		{
            if (!night)
                enemyType = UnityEngine.Random.Range(1,5);
            else
                enemyType = UnityEngine.Random.Range(2,4);
			count = UnityEngine.Random.Range(5,9);
		}
		else
		{
            if (!night)
            {
                // Richest tier by day: 5 is rolled one time in five and kept only one time in
                // three, otherwise rerolled to 1 to 4, so a necromancer comes about one time in
                // fifteen. At night types 2 to 5 are equally likely.
                enemyType = UnityEngine.Random.Range(1,6);
                if (enemyType == 5 && UnityEngine.Random.Range(0,3) != 1)
                {
                    enemyType = UnityEngine.Random.Range(1,5);
                }
            }
            else
                enemyType = UnityEngine.Random.Range(2,6);
			count = UnityEngine.Random.Range(5,9);
		}

        // Listeners may deny the invasion or change its type and count, so the values are read
        // back from the event, after the checks below reject a count under 1 or a type outside 1
        // to 5.
        EventInvasion eventInvasion = new EventInvasion(enemyType, count, dir);
        EventManager.getInstance().Invoke(eventInvasion);
        if(eventInvasion.result == Timber_and_Stone.API.Event.Result.Deny)
        {
            return -1;
        }

        if(eventInvasion.enemyCount <= 0)
            return -1;
        if(eventInvasion.enemyType < 1 || eventInvasion.enemyType > 5)
            return -1;

        enemyType = eventInvasion.enemyType;
        count = eventInvasion.enemyCount;

        Transform obj;
        

		if (enemyType == 1)
		{
			// Above 13000 wealth, one goblin raid in seven is replaced by a small group of the
			// strongest goblin variant (index 6): 1 or 2 units, plus 0 to 3 more above 20000. This
			// ignores the count from the event.
			if (UnityEngine.Random.Range (0, 7) == 1 && wealth > 13000)
			{
				count = UnityEngine.Random.Range (1, 3);
				if (wealth > 20000)
					count += UnityEngine.Random.Range (0, 4);
				for (int i = 0; i < count; i++)
				{
					// Spawns along the chosen edge: the edge coordinate comes from x or z times
					// edge, and the other axis is offset by 0.1 plus a random step from -25.6 to
					// 25.6. Example: dir 1 (z = 1) with a roll of 100 gives x = 10.1 and z = edge.
					Vector3 unitPos = new Vector3 (edge * x + z * (0.1f + UnityEngine.Random.Range (-256, 257) * 0.1f), 0, edge * z + x * (0.1f + UnityEngine.Random.Range (-256, 257) * 0.1f));
                    Vector3[] tpos = AManager<ChunkManager>.getInstance().Pick(new Vector3(unitPos.x, AManager<WorldManager>.getInstance().topHeight, unitPos.z), Vector3.down, false);
                    int block = AManager<ChunkManager>.getInstance().GetBlockAtPosition(tpos[0], tpos[1]);
                    // When the surface block is rejected, the point is mirrored through the origin
                    // to the opposite edge and tested again; if that also fails, this enemy is
                    // skipped and the loop goes on with the next.
                    if (block == 80 || block == -98)
					{
						unitPos = new Vector3 (-unitPos.x, unitPos.y, -unitPos.z);
                        tpos = AManager<ChunkManager>.getInstance().Pick(new Vector3(unitPos.x, AManager<WorldManager>.getInstance().topHeight, unitPos.z), Vector3.down, false);
                        block = AManager<ChunkManager>.getInstance().GetBlockAtPosition(tpos[0], tpos[1]);
                    }
                    if (block != 80 && block != -98)
					{
						obj = AddEnemy ("goblin", unitPos, false, 6);
						Vector3 rot = obj.eulerAngles;
						rot.y = rotation;
						obj.eulerAngles = rot;
					}
				}
			}
			else
			{
				for (int i = 0; i < count; i++)
				{
					Vector3 unitPos = new Vector3 (edge * x + z * (0.1f + UnityEngine.Random.Range (-256, 257) * 0.1f), 0, edge * z + x * (0.1f + UnityEngine.Random.Range (-256, 257) * 0.1f));
                    Vector3[] tpos = AManager<ChunkManager>.getInstance().Pick(new Vector3(unitPos.x, AManager<WorldManager>.getInstance().topHeight, unitPos.z), Vector3.down, false);
                    int block = AManager<ChunkManager>.getInstance().GetBlockAtPosition(tpos[0], tpos[1]);
                    if (block == 80 || block == -98)
					{
						unitPos = new Vector3 (-unitPos.x, unitPos.y, -unitPos.z);
                        tpos = AManager<ChunkManager>.getInstance().Pick(new Vector3(unitPos.x, AManager<WorldManager>.getInstance().topHeight, unitPos.z), Vector3.down, false);
                        block = AManager<ChunkManager>.getInstance().GetBlockAtPosition(tpos[0], tpos[1]);
                    }
                    if (block != 80 && block != -98)
					{
						int level;
						// Ordinary goblin raids use variants 1 to 5, or 1 to 6 above 13000 wealth;
						// Random.Range with ints excludes its upper bound.
						if (wealth > 13000) {
							level = UnityEngine.Random.Range (1, 7);
						} else {
							level = UnityEngine.Random.Range (1, 6);
						}
						obj = AddEnemy ("goblin", unitPos, false, level);
						Vector3 rot = obj.eulerAngles;
						rot.y = rotation;
						obj.eulerAngles = rot;
					}
				}
			}
		}
		else if (enemyType == 2)
		{
			for (int i = 0; i < count; i++)
			{
				Vector3 unitPos = new Vector3 (edge * x + z * (0.1f + UnityEngine.Random.Range (-256, 257) * 0.1f), 0, edge * z + x * (0.1f + UnityEngine.Random.Range (-256, 257) * 0.1f));
                Vector3[] tpos = AManager<ChunkManager>.getInstance().Pick(new Vector3(unitPos.x, AManager<WorldManager>.getInstance().topHeight, unitPos.z), Vector3.down, false);
                int block = AManager<ChunkManager>.getInstance().GetBlockAtPosition(tpos[0], tpos[1]);
                // Skeletons, spiders, wolves and the necromancer are only rejected for block 80;
                // -98 is accepted for them.
                if (block == 80)
				{
					unitPos = new Vector3 (-unitPos.x, unitPos.y, -unitPos.z);
                    tpos = AManager<ChunkManager>.getInstance().Pick(new Vector3(unitPos.x, AManager<WorldManager>.getInstance().topHeight, unitPos.z), Vector3.down, false);
                    block = AManager<ChunkManager>.getInstance().GetBlockAtPosition(tpos[0], tpos[1]);
                }
                if (block != 80)
				{
					obj = AddEnemy ("skeleton", unitPos, false, -1);
					Vector3 rot = obj.eulerAngles;
					rot.y = rotation;
					obj.eulerAngles = rot;
				}
			}
		}
		else if (enemyType == 3)
		{
            int subType = 0;
            Debug.Log(EnemyCount("Spider") + " Spiders present.");
            // With more than 8 live spiders, three raids in four spawn nothing (still returning 1)
            // and the rest spawn a single spider of variant 2.
            if (EnemyCount("Spider") > 8)
            {
                if (UnityEngine.Random.Range(0, 100) < 75)
                {
                    return 1;
                }
                else
                {
                    count = 1;
                    subType = 2;
                }
            }
			for (int i = 0; i < count; i++)
			{
				Vector3 unitPos = new Vector3 (edge * x + z * (0.1f + UnityEngine.Random.Range (-256, 257) * 0.1f), 0, edge * z + x * (0.1f + UnityEngine.Random.Range (-256, 257) * 0.1f));
                Vector3[] tpos = AManager<ChunkManager>.getInstance().Pick(new Vector3(unitPos.x, AManager<WorldManager>.getInstance().topHeight, unitPos.z), Vector3.down, false);
                int block = AManager<ChunkManager>.getInstance().GetBlockAtPosition(tpos[0], tpos[1]);
                if (block == 80)
				{
					unitPos = new Vector3 (-unitPos.x, unitPos.y, -unitPos.z);
                    tpos = AManager<ChunkManager>.getInstance().Pick(new Vector3(unitPos.x, AManager<WorldManager>.getInstance().topHeight, unitPos.z), Vector3.down, false);
                    block = AManager<ChunkManager>.getInstance().GetBlockAtPosition(tpos[0], tpos[1]);
                }
                if (block != 80)
				{
					obj = AddEnemy ("spider", unitPos, false, subType);
					Vector3 rot = obj.eulerAngles;
					rot.y = rotation;
					obj.eulerAngles = rot;
				}
			}
		}
		else if (enemyType == 4)
		{
			for (int i = 0; i < count; i++)
			{
				Vector3 unitPos = new Vector3 (edge * x + z * (0.1f + UnityEngine.Random.Range (-256, 257) * 0.1f), 0, edge * z + x * (0.1f + UnityEngine.Random.Range (-256, 257) * 0.1f));
                Vector3[] tpos = AManager<ChunkManager>.getInstance().Pick(new Vector3(unitPos.x, AManager<WorldManager>.getInstance().topHeight, unitPos.z), Vector3.down, false);
                int block = AManager<ChunkManager>.getInstance().GetBlockAtPosition(tpos[0], tpos[1]);
                if (block == 80)
				{
					unitPos = new Vector3 (-unitPos.x, unitPos.y, -unitPos.z);
                    tpos = AManager<ChunkManager>.getInstance().Pick(new Vector3(unitPos.x, AManager<WorldManager>.getInstance().topHeight, unitPos.z), Vector3.down, false);
                    block = AManager<ChunkManager>.getInstance().GetBlockAtPosition(tpos[0], tpos[1]);
                }
                if (block != 80)
				{
					obj = AddEnemy ("wolf", unitPos, false, -1);
					Vector3 rot = obj.eulerAngles;
					rot.y = rotation;
					obj.eulerAngles = rot;
				}
			}
		}
		else if (enemyType == 5)
		{
			// At most one necromancer exists at a time; when one is already listed, alive or dead,
			// nothing spawns.
			if (GetNecromancer () != null)
			{
				return 1;
			}
			Vector3 unitPos = new Vector3 (edge * x + z * (0.1f + UnityEngine.Random.Range (-256, 257) * 0.1f), 0, edge * z + x * (0.1f + UnityEngine.Random.Range (-256, 257) * 0.1f));
            Vector3[] tpos = AManager<ChunkManager>.getInstance().Pick(new Vector3(unitPos.x, AManager<WorldManager>.getInstance().topHeight, unitPos.z), Vector3.down, false);
            int block = AManager<ChunkManager>.getInstance().GetBlockAtPosition(tpos[0], tpos[1]);
            if (block == 80)
			{
				unitPos = new Vector3 (-unitPos.x, unitPos.y, -unitPos.z);
                tpos = AManager<ChunkManager>.getInstance().Pick(new Vector3(unitPos.x, AManager<WorldManager>.getInstance().topHeight, unitPos.z), Vector3.down, false);
                block = AManager<ChunkManager>.getInstance().GetBlockAtPosition(tpos[0], tpos[1]);
            }
            if (block != 80)
			{
				obj = AddEnemy ("necromancer", unitPos, false, -1);
				Vector3 rot = obj.eulerAngles;
				rot.y = rotation;
				obj.eulerAngles = rot;
			}
		}
		return 1;
	}

	/// <summary>
	/// Sets gameOver to true only when no player unit is alive, including when there are none at
	/// all; otherwise resets it to false.
	/// </summary>
	public void CheckForGameOver()
	{
		AManager<GUIManager>.getInstance().gameOver = false;
		for (int i = 0; i < playerUnits.Count; i++)
		{
            if (playerUnits[i].GetComponent<APlayableEntity>().isAlive())
			{
				return;
			}
		}
		AManager<GUIManager>.getInstance().gameOver = true;
	}

    /// <summary>
    /// Brings in one migrant with a random profession and starting items, at startPos or, when it
    /// is Vector3.zero, at an edge road chosen as in SpawnMerchant. Nothing happens unless resource
    /// index 3 holds at least (live settlers + 1) × 8.4; for 4 settlers that is 42.
    /// </summary>
    public void Migrate (Vector3 startPos)
	{
		if (AManager<ResourceManager>.getInstance().materials [3] < ((LiveUnitCount () + 1)*8.4))
		{
			return;
		}
        
        Vector3 position;
        if(startPos == Vector3.zero)
        {
            if (AManager<DesignManager>.getInstance().edgeRoads.Count == 0)
                return;

            int dir = UnityEngine.Random.Range(0, 4);
            if (dir == 0 && !AManager<DesignManager>.getInstance().edgeRoadSouth)
                return;
            if (dir == 1 && !AManager<DesignManager>.getInstance().edgeRoadNorth)
                return;
            if (dir == 2 && !AManager<DesignManager>.getInstance().edgeRoadEast)
                return;
            if (dir == 3 && !AManager<DesignManager>.getInstance().edgeRoadWest)
                return;
            position = AManager<DesignManager>.getInstance().edgeRoads[UnityEngine.Random.Range(0, AManager<DesignManager>.getInstance().edgeRoads.Count-1)].world + Vector3.up * AManager<ChunkManager>.getInstance().voxelSize;
        }
        else
        {
            position = startPos;
		}
		// Random.Range(1, 12) gives 1 to 11, one case per profession listed; each migrant is
		// female with even odds.
		int prof = UnityEngine.Random.Range(1,12);
		Transform obj = null;

		switch (prof)
		{
			case 1:
				obj = AddHumanUnit("archer", position, true, true, UnityEngine.Random.Range(0,2) == 1);
				break;
			case 2:
				obj = AddHumanUnit("blacksmith", position, true, true, UnityEngine.Random.Range(0,2) == 1);
				break;
			case 3:
				obj = AddHumanUnit("builder", position, true, true, UnityEngine.Random.Range(0,2) == 1);
				break;
			case 4:
				obj = AddHumanUnit("carpenter", position, true, true, UnityEngine.Random.Range(0,2) == 1);
				break;
			case 5:
				obj = AddHumanUnit("farmer", position, true, true, UnityEngine.Random.Range(0,2) == 1);
				break;
            case 6:
				obj = AddHumanUnit("engineer", position, true, true, UnityEngine.Random.Range(0,2) == 1);
                break;
			case 7:
				obj = AddHumanUnit("forager", position, true, true, UnityEngine.Random.Range(0,2) == 1);
				break;
			case 8:
				obj = AddHumanUnit("infantry", position, true, true, UnityEngine.Random.Range(0,2) == 1);
				break;
			case 9:
				obj = AddHumanUnit("miner", position, true, true, UnityEngine.Random.Range(0,2) == 1);
				break;
			case 10:
				obj = AddHumanUnit("stone mason", position, true, true, UnityEngine.Random.Range(0,2) == 1);
				break;
			case 11:
				obj = AddHumanUnit("wood chopper", position, true, true, UnityEngine.Random.Range(0,2) == 1);
				break;


		}
		// The migrant's current profession name selects its starting kit.
		AddMigrantResources(obj.GetComponent<APlayableEntity>());
    }

    /// <summary>
    /// Fills a unit's inventory according to its current profession name. Each line is a separate
    /// roll: a check against Random.Range(0, n) != 0 succeeds n − 1 times in n, so three in four
    /// for n = 4 and two in three for n = 3. Item ids and amounts are drawn from fixed ranges whose
    /// upper bounds are exclusive. A profession name that matches no case adds nothing.
    /// </summary>
    public void AddMigrantResources(APlayableEntity unit)
    {
		switch (unit.getProfession().getProfessionName())
		{
			case "Archer":
                if (UnityEngine.Random.Range(0, 4) != 0)
                    unit.inventory.Add(3, UnityEngine.Random.Range(1, 5));
                if (UnityEngine.Random.Range(0, 4) != 0)
                    unit.inventory.Add(UnityEngine.Random.Range(65, 68), 1);
                if (UnityEngine.Random.Range(0, 4) != 0)
                    unit.inventory.Add(UnityEngine.Random.Range(75, 79), 1);
                if (UnityEngine.Random.Range(0, 3) != 0)
                    unit.inventory.Add(UnityEngine.Random.Range(87, 90), UnityEngine.Random.Range(3, 8));
                if (UnityEngine.Random.Range(0, 4) != 0)
                    unit.inventory.Add(UnityEngine.Random.Range(90, 92), UnityEngine.Random.Range(1, 5));
				break;
			case "Blacksmith":
                if (UnityEngine.Random.Range(0, 4) != 0)
                    unit.inventory.Add(3, UnityEngine.Random.Range(1, 5));
                if (UnityEngine.Random.Range(0, 4) != 0)
                    unit.inventory.Add(UnityEngine.Random.Range(93, 97), 1);
                if (UnityEngine.Random.Range(0, 4) != 0)
                    unit.inventory.Add(9, UnityEngine.Random.Range(1, 4));
                if (UnityEngine.Random.Range(0, 5) != 0)
                {
                    int cclass = UnityEngine.Random.Range(68, 86);
                    // The range 68 to 85 includes 79, which is swapped for 87 when rolled.
                    if (cclass == 79)
                        cclass = 87;
                    unit.inventory.Add(cclass, 1);
                }
                if (UnityEngine.Random.Range(0, 5) != 0)
                    unit.inventory.Add(UnityEngine.Random.Range(61, 65), 1);
                if (UnityEngine.Random.Range(0, 4) != 0)
                    unit.inventory.Add(UnityEngine.Random.Range(16, 20), UnityEngine.Random.Range(1, 3));
				break;
			case "Builder":
                if (UnityEngine.Random.Range(0, 4) != 0)
                    unit.inventory.Add(3, UnityEngine.Random.Range(1, 5));
                if (UnityEngine.Random.Range(0, 4) != 0)
                    unit.inventory.Add(UnityEngine.Random.Range(93, 97), 1);
                if (UnityEngine.Random.Range(0, 4) != 0)
                    unit.inventory.Add(1, UnityEngine.Random.Range(2, 5));
                if (UnityEngine.Random.Range(0, 4) != 0)
                    unit.inventory.Add(2, UnityEngine.Random.Range(2, 5));
                if (UnityEngine.Random.Range(0, 5) != 0)
                    unit.inventory.Add(112, 1);
                if (UnityEngine.Random.Range(0, 4) != 0)
                    unit.inventory.Add(0, UnityEngine.Random.Range(2, 5));
				break;
			case "Carpenter":
                if (UnityEngine.Random.Range(0, 4) != 0)
                    unit.inventory.Add(3, UnityEngine.Random.Range(2, 7));
                if (UnityEngine.Random.Range(0, 4) != 0)
                    unit.inventory.Add(UnityEngine.Random.Range(93, 97), 1);
                if (UnityEngine.Random.Range(0, 3) != 0)
                    unit.inventory.Add(2, UnityEngine.Random.Range(1, 6));
				break;
			case "Farmer":
                if (UnityEngine.Random.Range(0, 4) != 0)
                    unit.inventory.Add(3, UnityEngine.Random.Range(2, 8));
                if (UnityEngine.Random.Range(0, 4) != 0)
                    unit.inventory.Add(UnityEngine.Random.Range(107, 112), 1);
                if (UnityEngine.Random.Range(0, 3) != 0)
                    unit.inventory.Add(39, UnityEngine.Random.Range(1, 4));
                if (UnityEngine.Random.Range(0, 3) != 0)
                    unit.inventory.Add(32, UnityEngine.Random.Range(1, 4));
                if (UnityEngine.Random.Range(0, 3) != 0)
                    unit.inventory.Add(UnityEngine.Random.Range(33, 39), UnityEngine.Random.Range(1, 4));
				break;
            case "Engineer":
                if (UnityEngine.Random.Range(0, 4) != 0)
                    unit.inventory.Add(3, UnityEngine.Random.Range(1, 5));
                if (UnityEngine.Random.Range(0, 4) != 0)
                    unit.inventory.Add(UnityEngine.Random.Range(93, 97), 1);
                if (UnityEngine.Random.Range(0, 3) != 0)
                    unit.inventory.Add(2, UnityEngine.Random.Range(1, 4));
                if (UnityEngine.Random.Range(0, 4) != 0)
                    unit.inventory.Add(6, 1);
                if (UnityEngine.Random.Range(0, 3) != 0)
                    unit.inventory.Add(UnityEngine.Random.Range(16, 20), UnityEngine.Random.Range(1, 3));
                break;
            case "Forager":
                if (UnityEngine.Random.Range(0, 4) != 0)
                    unit.inventory.Add(3, UnityEngine.Random.Range(1, 5));
                if (UnityEngine.Random.Range(0, 4) != 0)
                    unit.inventory.Add(8, UnityEngine.Random.Range(1, 5));
                if (UnityEngine.Random.Range(0, 4) != 0)
                    unit.inventory.Add(7, UnityEngine.Random.Range(1, 5));
                if (UnityEngine.Random.Range(0, 3) != 0)
                    unit.inventory.Add(UnityEngine.Random.Range(87, 90), UnityEngine.Random.Range(3, 8));
                if (UnityEngine.Random.Range(0, 5) != 0)
                    unit.inventory.Add(60, 1);
                if (UnityEngine.Random.Range(0, 4) != 0)
                    unit.inventory.Add(31, UnityEngine.Random.Range(1, 3));
                break;
			case "Infantry":
                if (UnityEngine.Random.Range(0, 4) != 0)
                    unit.inventory.Add(3, UnityEngine.Random.Range(2, 8));
                if (UnityEngine.Random.Range(0, 4) != 0)
                    unit.inventory.Add(UnityEngine.Random.Range(68, 79), 1);
                if (UnityEngine.Random.Range(0, 4) != 0)
                    unit.inventory.Add(UnityEngine.Random.Range(80, 87), 1);
                if (UnityEngine.Random.Range(0, 4) != 0)
                    unit.inventory.Add(UnityEngine.Random.Range(80, 87), 1);
                if (UnityEngine.Random.Range(0, 3) != 0)
                    unit.inventory.Add(UnityEngine.Random.Range(61, 65), 1);
				break;
			case "Miner":
				if (UnityEngine.Random.Range(0,4) != 0)
					unit.inventory.Add(3, UnityEngine.Random.Range(1,5));
                if (UnityEngine.Random.Range(0, 4) != 0)
                    unit.inventory.Add(UnityEngine.Random.Range(102, 107), 1);
                if (UnityEngine.Random.Range(0, 4) != 0)
                    unit.inventory.Add(9, UnityEngine.Random.Range(2, 5));
                if (UnityEngine.Random.Range(0, 5) != 0)
                    unit.inventory.Add(112, 1);
                if (UnityEngine.Random.Range(0, 3) != 0)
                    unit.inventory.Add(UnityEngine.Random.Range(10, 13), UnityEngine.Random.Range(1, 4));
				break;
			case "Stone Mason":
                if (UnityEngine.Random.Range(0, 4) != 0)
                    unit.inventory.Add(3, UnityEngine.Random.Range(1, 5));
                if (UnityEngine.Random.Range(0, 4) != 0)
                    unit.inventory.Add(UnityEngine.Random.Range(93, 97), 1);
                if (UnityEngine.Random.Range(0, 3) != 0)
                    unit.inventory.Add(1, UnityEngine.Random.Range(2, 6));
				break;
			case "Wood Chopper":
                if (UnityEngine.Random.Range(0, 3) != 0)
                    unit.inventory.Add(3, UnityEngine.Random.Range(1, 5));
                if (UnityEngine.Random.Range(0, 3) != 0)
                    unit.inventory.Add(UnityEngine.Random.Range(97, 102), 1);
                if (UnityEngine.Random.Range(0, 3) != 0)
                    unit.inventory.Add(2, UnityEngine.Random.Range(2, 6));
				break;
		}
    }

    /// <summary>
    /// Gives each trait a one in five chance. Paired traits (hardworker or lazy, bad or good
    /// vision, courageous or cowardly, strong or weak back) then flip a coin, so each side appears
    /// about one time in ten and both never appear together. Only true values are written; existing
    /// preferences are not cleared.
    /// </summary>
    public void RandomUnitTraits(APlayableEntity entity)
    {
        if (UnityEngine.Random.Range(0, 5) == 1)
        {
            if (UnityEngine.Random.Range(0, 2) == 1)
            {
                entity.preferences["trait.hardworker"] = true;
            }
            else
            {
                entity.preferences["trait.lazy"] = true;
            }
        }
        if (UnityEngine.Random.Range(0, 5) == 1)
        {
            if (UnityEngine.Random.Range(0, 2) == 1)
            {
                entity.preferences["trait.badvision"] = true;
            }
            else
            {
                entity.preferences["trait.goodvision"] = true;
            }
        }
        if (UnityEngine.Random.Range(0, 5) == 1)
        {
            if (UnityEngine.Random.Range(0, 2) == 1)
            {
                entity.preferences["trait.courageous"] = true;
            }
            else
            {
                entity.preferences["trait.cowardly"] = true;
            }
        }
        if (UnityEngine.Random.Range(0, 5) == 1)
        {
            if (UnityEngine.Random.Range(0, 2) == 1)
            {
                entity.preferences["trait.strongback"] = true;
            }
            else
            {
                entity.preferences["trait.weakback"] = true;
            }
        }
        if (UnityEngine.Random.Range(0, 5) == 1)
        {
            entity.preferences["trait.charismatic"] = true;
        }
        if (UnityEngine.Random.Range(0, 5) == 1)
        {
            entity.preferences["trait.disloyal"] = true;
        }
        if (UnityEngine.Random.Range(0, 5) == 1)
        {
            entity.preferences["trait.overeater"] = true;
        }
        if (UnityEngine.Random.Range(0, 5) == 1)
        {
            entity.preferences["trait.clumsy"] = true;
        }
        if (UnityEngine.Random.Range(0, 5) == 1)
        {
            entity.preferences["trait.quicklearner"] = true;
        }

    }
	
	/// <summary>
	/// Offsets bPos by check and wraps x and z into the 0 to 31 block range, carrying into the
	/// chunk coordinate. Example: bPos.x 31 with check.x 2 gives 33, which becomes chunk.x + 1 and
	/// block.x 1. Any nonzero y is added to chunk.y and block.y is set to 0. Only player units are
	/// searched, and the first match is returned.
	/// </summary>
	public Transform FindUnitAt (Vector3 cPos, Vector3 bPos, Vector3 check)
	{
		Vector3 chunk = cPos;
		Vector3 block = bPos + check;
		while (block.x < 0)
		{
			chunk.x--;
			block.x = 32 + block.x;
		}
		while (block.x > 31)
		{
			chunk.x++;
			block.x = block.x - 32;
		}
		
		while (block.y < 0)
		{
			chunk.y += block.y;
			block.y = 0;
		}
		while (block.y > 0)
		{
			chunk.y += block.y;
			block.y = 0;
		}
		
		while (block.z < 0)
		{
			chunk.z--;
			block.z = 32 + block.z;
		}
		while (block.z > 31)
		{
			chunk.z++;
			block.z = block.z - 32;
		}
		for (int i = 0; i < playerUnits.Count; i++)
		{
			if (playerUnits[i].GetComponent<APlayableEntity>().coordinate.block == block && playerUnits[i].GetComponent<APlayableEntity>().coordinate.chunk == chunk)
			{
				return playerUnits[i].transform;
			}
		}
		return null;
	}

	/// <summary>
	/// Null entries are skipped, so destroyed settlers left in the list do not count.
	/// </summary>
	public int LiveUnitCount ()
	{
		int challenge = 0;
		for (int i = 0; i < playerUnits.Count; i++)
		{
            if (playerUnits[i] != null && playerUnits[i].GetComponent<APlayableEntity>().isAlive())
			{
				challenge++;
			}
		}
		return challenge;
	}

	/// <summary>
	/// Marks the enemy as spotted, pauses the game by setting Time.timeScale to 0 when the first
	/// toggle option is on, and plays the attack music one time in eight.
	/// </summary>
	public void EnemySpotted (Transform enemy)
	{
        enemy.GetComponent<Enemy>().spotted = true;
        if (AManager<Options>.getInstance().toggleOptions[0])
		{
			AManager<GUIManager>.getInstance().AddTextLine ("Game paused.");
			Time.timeScale = 0f;
		}
        if (UnityEngine.Random.Range(0, 8) == 1)
        {
            AManager<MusicManager>.getInstance().PlayAttackTrack();
        }
	}
	
	/// <summary>
	/// True when at least one listed enemy's action is not "dead".
	/// </summary>
	public bool CheckForEnemies ()
	{
		if (enemyUnits.Count == 0)
			return false;
		for (int i = 0; i < enemyUnits.Count; i++)
		{
			if (enemyUnits[i].GetComponent<Enemy>().action != "dead")
			{
				return true;
			}
		}
		return false;
	}

    /// <summary>
    /// Offers hunting work for wild animals with one tag. Each animal gets one cached
    /// WorkHuntAnimal, so every settler asking for work sees the same task object and a claimed
    /// task can be skipped. In getWork, metric is the best distance so far: a task is only chosen
    /// when it is closer, and metric is lowered to that distance for the caller.
    /// </summary>
    class AnimalHuntWorkPool : iPool
    {
        private string tag;
        private Dictionary<WildFauna, AWorkTask> workCache = new Dictionary<WildFauna, AWorkTask>();

        public AnimalHuntWorkPool(string tag)
        {
            this.tag = tag;
        }

        public AWorkTask getWork(ALivingEntity entity, ref float metric)
        {
            Coordinate coordi = entity.coordinate;
            List<Transform> animals = AManager<UnitManager>.getInstance().wildFaunaUnits;
            if (animals.Count <= 0)
            {
                return null;
            }

            AWorkTask work = null;

            // The keys are copied into a new list so entries can be removed while looping;
            // destroyed animals compare equal to null in Unity and are dropped from the cache.
            foreach(WildFauna animal in new List<WildFauna>(workCache.Keys))
            {
                if(animal == null)
                {
                    workCache.Remove(animal);
                }
            }

            foreach(WildFauna animal in AManager<UnitManager>.getInstance().wildFaunaUnits.GetComponentList<WildFauna>())
            {
                // Same filter as FindAnimal: matching tag, not domesticated, not marked for
                // domestication and not following a unit. Dead animals are not excluded here.
                if (animal.tag != tag || animal.domesticated || animal.unitToFollow != null || animal.taggedDomesticated)
                {
                    continue;
                }
                Vector3[] animalCoord = animal.GetPosition();
                float factor = Vector3.Distance(Coordinate.FromChunkBlock(animalCoord[0], animalCoord[1]).absolute, coordi.absolute);
                if (factor < metric)
                {
                    AWorkTask t = null;
                    if (!workCache.TryGetValue(animal, out t))
                    {
                        t = new WorkHuntAnimal(this, animal);
                        workCache.Add(animal, t);
                    }
                    // A task already being worked, or one this entity cannot perform, stays cached
                    // but is passed over.
                    if (t.isBeingWorked() || (!entity.canPerformWork(t)))
                    {
                        continue;
                    }
                    metric = factor;
                    work = t;
                }
            }

            return work;
        }
        /// <summary>
        /// Only a successful hunt drops the animal's cached task; after a failure the same task
        /// object is offered again.
        /// </summary>
        public void onComplete(AWorkTask t)
        {
            if (t.completedSuccessfully)
            {
                WorkHuntAnimal hunt = t as WorkHuntAnimal;
                if (hunt != null)
                {
                    workCache.Remove(hunt.getAnimal());
                }
            }
        }
    }
    /// <summary>
    /// Offers WorkGatherEnemy tasks for the enemies in gatherableEnemies, with one cached task per
    /// enemy and the same metric contract as the hunting pool. Distance is measured in world
    /// positions.
    /// </summary>
    class GatherableEnemyWorkPool : iPool
    {
        Dictionary<Enemy, AWorkTask> cache = new Dictionary<Enemy, AWorkTask>();

        public GatherableEnemyWorkPool()
        {
        }

        public AWorkTask getWork(ALivingEntity entity, ref float metric)
        {
            Coordinate entityCoord = entity.coordinate;
            if (AManager<UnitManager>.getInstance().gatherableEnemies.Count == 0)
            {
                return null;
            }

            AWorkTask work = null;

            // Set difference: cache keys that are no longer in gatherableEnemies are removed, so
            // enemies that were gathered or removed drop out of the cache.
            HashSet<Enemy> removeSet = new HashSet<Enemy>(cache.Keys);
            removeSet.ExceptWith(AManager<UnitManager>.getInstance().gatherableEnemies.GetComponentList<Enemy>());
            foreach (Enemy enemy in removeSet)
            {
                cache.Remove(enemy);
            }

            List<Transform> gatherableEnemyList = AManager<UnitManager>.getInstance().gatherableEnemies;

            for (int i = 0; i < AManager<UnitManager>.getInstance().gatherableEnemies.Count; i++)
            {
                float distance = Vector3.Distance(entityCoord.world, gatherableEnemyList[i].position);
                if (distance < metric)
                {
                    AWorkTask t;
                    Enemy enemy = gatherableEnemyList[i].GetComponent<Enemy>();
                    if (!cache.TryGetValue(enemy, out t))
                    {
                        t = new WorkGatherEnemy(this, enemy);
                        cache.Add(enemy, t);
                    }
                    // A task still names a unit after that unit has dropped it from its task
                    // stack; the stale claim is cleared so the task can be offered again, while a
                    // live claim makes this enemy skipped.
                    if (t.unit != null)
                    {
                        if (!t.unit.taskStackContains(t))
                        {
                            t.unit = null;
                        }
                        else
                        {
                            continue;
                        }
                    }

                    work = t;
                    metric = distance;
                }
            }
            
            return work;
        }
        /// <summary>
        /// A successful gather drops the cached task; after a failure the task stays cached for the
        /// next request.
        /// </summary>
        public void onComplete(AWorkTask t)
        {
            if (t.completedSuccessfully)
            {
                WorkGatherEnemy gather = t as WorkGatherEnemy;
                if (gather != null)
                {
                    cache.Remove(gather.enemy);
                }
            }
        }
    }
    /// <summary>
    /// Offers livestock work for animals that are domesticated or marked for domestication, and
    /// only while at least one livestock zone exists. A new task depends on the animal's state:
    /// slaughter when flagged, gathering when it stands in a zone with any resource counter above
    /// 1, herding when it is outside every zone. Tasks are cached per animal, and metric works as
    /// in the other pools.
    /// </summary>
    class AnimalHerdWorkPool : iPool
    {
        private Dictionary<WildFauna, AWorkTask> workCache = new Dictionary<WildFauna, AWorkTask>();

        public AnimalHerdWorkPool()
        {
        }

        public AWorkTask getWork(ALivingEntity entity, ref float metric)
        {
            if (AManager<DesignManager>.getInstance().livestockZones.Count == 0)
            {
                return null;
            }
            Coordinate entityCoord = entity.coordinate;

            AWorkTask work = null;

            AWorkTask task;
            List<Transform> animals = AManager<UnitManager>.getInstance().wildFaunaUnits;
            if (animals.Count <= 0)
            {
                return null;
            }

            foreach (WildFauna animal in new List<WildFauna>(workCache.Keys))
            {
                if (animal == null)
                {
                    workCache.Remove(animal);
                }
            }

            foreach(WildFauna animal in AManager<UnitManager>.getInstance().wildFaunaUnits.GetComponentList<WildFauna>())
            {
                if (!animal.taggedDomesticated && !animal.domesticated)
                {
                    continue;
                }
                Coordinate testCoord = Coordinate.FromWorld(animal.transform.position);
                float distance = Vector3.Distance(testCoord.absolute, entityCoord.absolute);
                if (distance >= metric)
                {
                    continue;
                }
                // A cached task is reused; a stale claim, whose unit no longer has the task on its
                // stack, is cleared, and an animal whose task is still claimed is skipped.
                if (workCache.TryGetValue(animal, out task))
                {
                    if (task.unit != null)
                    {
                        if (!task.unit.taskStackContains(task))
                        {
                            task.unit = null;
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
                else
                {
                    // Slaughter comes first and does not depend on the animal being alive.
                    if (animal.slaughter)
                    {
                        task = new WorkSlaughterAnimal(this, animal);
                    }
                    else if (animal.action != "dead")
                    {
                        bool liveStock = false;
                        foreach (LivestockDesignation liveStockArea in AManager<DesignManager>.getInstance().livestockZones.GetComponentList<LivestockDesignation>())
                        {
                            // Zone membership is tested with the same block index in the chunk one
                            // and two steps lower on y.
                            if (liveStockArea.Contains((Vector3)testCoord.chunk + Vector3.down, (Vector3)testCoord.block) ||
                                liveStockArea.Contains((Vector3)testCoord.chunk + Vector3.down + Vector3.down, (Vector3)testCoord.block))
                            {
                                liveStock = true;
                                break;
                            }
                        }
                        if (liveStock)
                        {
                            // An animal already in a zone gets no task unless a resource counter
                            // exceeds 1; in that case, and for dead animals not flagged for
                            // slaughter, nothing is cached and the animal is tested again next
                            // time.
                            if (animal.resourceCounter > 1 || animal.resourceCounter2 > 1 || animal.resourceCounter3 > 1)
                            {
                                task = new WorkGatherAnimal(this, animal);
                            }
                        }
                        else
                        {
                            task = new WorkHerdAnimal(this, animal);
                        }
                    }
                    if (task != null)
                    {
                        workCache.Add(animal, task);
                    }
                }
                if (task != null)
                {
                    work = task;
                    metric = distance;
                }
            }

            return work;
        }

        /// <summary>
        /// Only successful herd, slaughter or gather tasks drop the animal's cache entry, so the
        /// next request builds a new task suited to the animal's new state; a failed task stays
        /// cached and is offered again.
        /// </summary>
        public void onComplete(AWorkTask t)
        {
            if (t.completedSuccessfully)
            {
                if (t is WorkHerdAnimal)
                {
                    workCache.Remove(((WorkHerdAnimal)t).animal);
                }
                if(t is WorkSlaughterAnimal)
                {
                    workCache.Remove(((WorkSlaughterAnimal)t).animal);
                }
                if(t is WorkGatherAnimal)
                {
                    workCache.Remove(((WorkGatherAnimal)t).animal);
                }
            }
        }
    }
}
