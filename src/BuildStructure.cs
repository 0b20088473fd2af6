/*
 * Drives a placeable structure from placement preview to finished object and then to removal.
 * While choosing is set, Update turns it on a key press and CheckPositions tests the rotated
 * footprint against the chunk grid. Once placed but not built, Update checks resources about once
 * a second, reserves the footprint with AddBlocks and tints the model blue, yellow or red. Build
 * advances buildProgress and, on reaching 1, textures the model, writes its final blocks and
 * registers it with the crafting manager by tag. Fuel, fire, lamp and damage handling,
 * working-position lookup for units, a save line and a per-tag immediate-mode window all work on
 * the same public fields.
 */
using UnityEngine;
using System.Collections.Generic;
using Timber_and_Stone;
using Timber_and_Stone.Profession.Human;

/// <summary>
/// Each block offset list is stored unrotated, relative to startingBlock, and is turned by rotation
/// only when used. The repeated x/z adjustments map (x, z) to (z, -x) at 90, to (-z, x) at 270 and
/// to (-x, -z) at 180. For example, offset (1, 2) at 90 degrees gets x += 2 - 1 and z += -2 - 1,
/// giving (2, -1).
/// </summary>
public class BuildStructure : MonoBehaviour, IGUIWindow, IDamageable {

	public string structureName;
	public string tooltipInfo;
	public bool showAccessPoints;
	/// <summary>
	/// Written as the first field of GetSaveLine.
	/// </summary>
	public int resourceObjIndex;
	/// <summary>
	/// Names listed under Craftable by in the unbuilt window; each one adds a 22-pixel row to the
	/// window's height.
	/// </summary>
	public string[] crafters;
	/// <summary>
	/// Parallel with resourceAmounts: resourceTypes[i] is a material index and resourceAmounts[i]
	/// the amount needed. CheckResources, ConsumeResources, CancelConstruction and the window all
	/// walk both arrays by the same index, so they must have equal length.
	/// </summary>
	public int[] resourceTypes;
	public int[] resourceAmounts;
	/// <summary>
	/// Multiplied with pace and 0.3 to give the progress added by each Build call.
	/// </summary>
	public float craftingDelay;
	public int expAwarded;
	/// <summary>
	/// Compared against fixed shape strings in EnemyCheck and CheckPositionsOld.
	/// </summary>
	public string shape;
	/// <summary>
	/// Unrotated stand offsets, where Vector2.x is block x and Vector2.y is block z. ParseStandPos
	/// writes their rotated form into standPos2, which is what the working-position lookups read.
	/// </summary>
	public Vector2[] standPos;
	/// <summary>
	/// Offsets from startingBlock. AddBlocks writes the unwalkable, walk-above, surface and spacer
	/// lists into the grid; blocksAttach is only read, to check for supporting blocks.
	/// </summary>
	public List<Vector3> blocksUnwalkable;
	public List<Vector3> blocksWalkAbove;
	public List<Vector3> blocksSurface;
	public List<Vector3> blocksAttach;
	public List<Vector3> blocksSpacers;
	public Material textures;
	public Material transBlue;
	public Material transRed;
	public Material transYellow;
	public List<int> workshopToolIndexes;
	/// <summary>
	/// attached turns on the per-frame support check in Update. choosing marks placement mode.
	/// consumedResources records that materials were taken, so cancelling refunds them. isBuilt
	/// switches Update, Deselect and the window to their built behaviour.
	/// </summary>
	public bool attached, beingBuilt, beingUsed, canBuild, choosing, enoughResources, consumedResources, isBuilt;
	public bool coalFuel, woodFuel, hasFuel;
	/// <summary>
	/// Runs from 0 to 1. Refuel sets it to 1 and UseFuel lowers it; the Forge and Trough windows
	/// draw it as the fill of a bar.
	/// </summary>
	public float fuelLevel;
	public float bedQuality;
	/// <summary>
	/// Chunk and in-chunk block of the anchor. SetStartPositions keeps block x and z within 0..31
	/// by stepping one chunk.
	/// </summary>
	public Vector3 startingChunk;
	public Vector3 startingBlock;
	public string givenName;
	public float health;
	/// <summary>
	/// Burn time for fires. Build and the Add 2 Logs button set it to 5; Campfire and GoblinFire
	/// lower it every frame.
	/// </summary>
	public float fire;
	/// <summary>
	/// Starts at 0; Build treats any value of 1 or more as finished.
	/// </summary>
	public float buildProgress;
	/// <summary>
	/// Yaw in degrees. Only 0, 90, 180 and 270 are handled by the offset maths; any other value
	/// leaves offsets unrotated.
	/// </summary>
	public int rotation;
	/// <summary>
	/// Unit currently building. It is interrupted on cancel and cleared when Build completes. For
	/// targets and dummies, Build reads its Engineer level on completion, so it must be set at that
	/// point.
	/// </summary>
	public APlayableEntity crafter;
	/// <summary>
	/// Prefab that KickDoorOpen spawns in place of the door.
	/// </summary>
	public GameObject doorFrameObj;
	public Vector2[] standPos2;
	/// <summary>
	/// Seconds since the last resource check in Update.
	/// </summary>
	public float resourceCheck;
	/// <summary>
	/// Marker transforms created by Init, one per standPos entry.
	/// </summary>
	public List<Transform> accessPointObjects;
	/// <summary>
	/// Meaning depends on tag. Beds use these as allowed professions. The Forge uses blacksmith and
	/// stonemason as use permissions. Lamp Post uses stonemason for always lit and blacksmith for
	/// always unlit. Targets and dummies use stonemason as the rebuild flag that TakeDamage passes
	/// to DeConstruct.
	/// </summary>
	public bool stonemason, blacksmith, tailor, carpenter, adventurer, archer, infantry, fisherman, woodchopper, builder;
	public bool miner, farmer, herder, forager, trader, engineer;
	/// <summary>
	/// Three exclusive bed modes, set by the ownership window; Init without blue sets bedFree.
	/// </summary>
	public bool bedOwned, bedFree, bedAssigned;
	public bool onFire;
	public float flammability;
	/// <summary>
	/// If set when the structure is destroyed, this transform is moved onto the structure's
	/// position and turned.
	/// </summary>
	public Transform sleeper;
	public string ownerName;
	/// <summary>
	/// Material indexes that DeConstruct picks from at random when shrinking storage. A
	/// storageIndex above 0 marks the structure as storage for that type, and storageAmount is the
	/// capacity it adds.
	/// </summary>
	public List<int> storageList;
	public int storageIndex;
	public int storageAmount;

	/// <summary>
	/// Window sub-pages. Update clears them whenever another object is selected, so the window
	/// reopens on its main page.
	/// </summary>
	bool confirmRemove, ownershipGUI, listUnitsGUI, renameGUI;
	Vector2 scrollPosition;
	/// <summary>
	/// Edit buffer for renaming: copied from givenName when the rename page opens and written back
	/// only on Confirm.
	/// </summary>
	string tempName;
	
	/// <summary>
	/// Beds, chairs and benches get an Occupiable component, which isOccupied and DeConstruct look
	/// up later.
	/// </summary>
	void Start () {
		if(tag == "Bed" || tag == "Chair" || tag == "Bench") {
			gameObject.AddComponent(typeof(Occupiable));
		}
	}
	
	/// <summary>
	/// Sets up a fresh instance. With blue it gets the preview tint; otherwise bedFree defaults to
	/// true. With showAccessPoints, one marker per standPos entry is parented here. Positions are
	/// scaled by 0.2, so an offset (0, -3) sits at local (0, 0, -0.6), and each marker faces the
	/// structure's origin. If the structure is already built, the markers are hidden straight away.
	/// </summary>
	public void Init(bool blue){
		if(blue) {
			RenderBlue();
		}
		else {
			bedFree = true;
		}
		if(showAccessPoints) {
			for (int i=0;i<standPos.Length;i++){
				Transform accessPoint = Instantiate(AManager<DesignManager>.getInstance().accessPointObj,Vector3.zero,Quaternion.identity) as Transform;
				accessPoint.parent = transform;
				accessPoint.localPosition = new Vector3(standPos[i].x, 0.0f,standPos[i].y) * 0.2f;
				accessPoint.LookAt(transform.position);
				accessPointObjects.Add(accessPoint);
			}
			if(isBuilt) HideAccessPoints();
		}
	}

	/// <summary>
	/// Works in phases by state: a placement preview while choosing, a roughly once-per-second
	/// resource and site check while placed but unbuilt, and audio and support checks once built.
	/// Fire and lamp updates run every frame in all states.
	/// </summary>
	void Update () {
		// Losing the selection resets the window's sub-pages.
		if(AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().selectedObject != this){
			renameGUI = false;
			ownershipGUI = false;
			confirmRemove = false;
		}
		if(choosing){//pickmode
			if(transform.tag == "Door") animation.CrossFade ("openloop", 0.1f);
			if(AManager<Options>.getInstance().GetStructureRotateKey()){
				// Each key press adds 90 degrees. 270 + 90 gives 360, which is above 359 and wraps
				// to 0, so rotation stays one of 0, 90, 180 or 270.
				rotation += 90;
				if(rotation > 359)rotation = 0;
				Vector3 temp = transform.eulerAngles;
				temp.y = rotation;
				transform.eulerAngles = temp;
			}
			// Validation runs every frame in pick mode with the current rotation, recolouring the
			// preview and setting canBuild.
			CheckPositions();
		}
		else if(!isBuilt){//deciding and rendering states
			if(transform.tag == "Door") animation.CrossFade ("shut", 0.1f);
			// Adds real frame time, so the block below runs about once per second (roughly every
			// 60 frames at 60 frames per second).
			resourceCheck += Time.deltaTime * 1;
			if(resourceCheck > 1) {
				resourceCheck = 0;
				if(CheckResources()) {
					enoughResources = true;
					// Materials are taken only once. The flag stays set afterwards, so later
					// checks that find too few materials still show blue.
					if(!consumedResources) {
						ConsumeResources();
					}
				}
				else {
					enoughResources = false;
				}
				// PostPlaceMentCheck tints blue or red itself; the branch below then overrides
				// that colour, which is the only place yellow can appear.
				PostPlaceMentCheck();
				if(canBuild) {
					// Reserves the footprint again with -97 on each check while the site is clear.
					AddBlocks(-97);
					// Blue once materials are available or already taken; yellow while still
					// waiting for them.
					if(enoughResources || consumedResources) {
						RenderBlue();
					}
					else {
						RenderYellow();
					}
				}
				else {
					RenderRed();
				}
			}
		}
		if(tag == "Camp Fire" || tag == "Campfire") Campfire();
		if(tag == "GoblinFire") GoblinFire();
		if(tag == "Lamp Post") LampLight();
		if(isBuilt) {
			// When the time scale is 0 the sound stops. Otherwise a silent source restarts at the
			// current effects volume, but only for a Camp Fire with fire above 0 or a Forge with
			// fuel.
			if(GetComponent<AudioSource>() != null && Time.timeScale == 0) {
				audio.Stop();
			}
			else if(GetComponent<AudioSource>() != null && !audio.isPlaying) {
				audio.volume = AManager<Options>.getInstance().soundfxVolume;
				if(transform.tag == "Camp Fire" && fire > 0) audio.Play();
				else if(transform.tag == "Forge" && hasFuel) audio.Play();
			}
			// Attached structures are checked again every frame and destroyed when they lose
			// support.
			if(attached) CheckAttachments();
		}
	}

	/// <summary>
	/// Counts the attach offsets whose rotated cell holds 0. When that count is half or more of all
	/// offsets, 1000 damage goes through TakeDamage and so to DeConstruct. With 4 offsets, 2 zero
	/// cells give 0.5 and trigger it, while 1 gives 0.25 and does not. An empty list returns before
	/// dividing.
	/// </summary>
	public void CheckAttachments(){
		float x = 0, z = 0;
		List<Vector3> attached = new List<Vector3>(blocksAttach);
		int brokenAttachCount = 0;
		if(attached.Count == 0) return;
		for (int i=0;i<attached.Count;i++){
			if (rotation == 90) {
				x = attached [i].z - attached [i].x;
				z = -attached [i].z - attached [i].x;
			} else if (rotation == 270) {
				x = -attached [i].z - attached [i].x;
				z = -attached [i].z + attached [i].x;
			} else if (rotation == 180) {
				x = attached [i].x * -2;
				z = attached [i].z * -2;
			}
			int block = AManager<ChunkManager>.getInstance().GetBlockAtPosition(startingChunk,startingBlock, new Vector3(attached[i].x + x, attached[i].y, attached[i].z + z));
			if(block == 0) brokenAttachCount++;
		}
		if(((float)brokenAttachCount / attached.Count) >= 0.5f) TakeDamage(null, 1000);
	}

	/// <summary>
	/// Only shape D6X1 is tested. For it, spacer entries 1 to 4 are rotated and each is passed to
	/// the unit's Enemy.CheckStandingOnNeighbor, returning true on the first hit. Entry 0 and
	/// entries beyond 4 are skipped, the spacer height is dropped to 0, and any other shape returns
	/// false. The unit must carry an Enemy component.
	/// </summary>
	public bool EnemyCheck(Transform unit){
		float x = 0, z = 0;
		List<Vector3> spacers = new List<Vector3>();
		if(shape == "D6X1") {
			spacers = blocksSpacers;
			for(int i = 0; i < spacers.Count; i++){
				if (rotation == 90) {
					x = spacers [i].z - spacers [i].x;
					z = -spacers [i].z - spacers [i].x;
				} else if (rotation == 270) {
					x = -spacers [i].z - spacers [i].x;
					z = -spacers [i].z + spacers [i].x;
				} else if (rotation == 180) {
					x = spacers [i].x * -2;
					z = spacers [i].z * -2;
				}
				if(i > 0 && i < 5) {
					if(unit.GetComponent<Enemy>().CheckStandingOnNeighbor(startingChunk, startingBlock + new Vector3(spacers[i].x + x, 0, spacers[i].z + z))) {
						return true;
					}
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Checks a placed but unbuilt site again. Negative chunk coordinates cancel construction. The
	/// combined list holds unwalkable, walk-above and spacer offsets in that order, and only the
	/// first two groups can fail the check; spacer cells are only sent for revalidation. Every
	/// cell, failing or not, is passed to DesignManager.ReValidateBlock.
	/// </summary>
	public void PostPlaceMentCheck(){
		if(startingChunk.x < 0 || startingChunk.z < 0 || startingChunk.y < 0 ) {
			CancelConstruction();
		}
		bool failed = false;
		float x = 0, z = 0;
		List<Vector3> combiBlocks = new List<Vector3>();
		combiBlocks.AddRange(blocksUnwalkable);
		combiBlocks.AddRange(blocksWalkAbove);
		combiBlocks.AddRange(blocksSpacers);
		for(int i = 0; i < combiBlocks.Count; i++){
			if (rotation == 90) {
				x = combiBlocks [i].z - combiBlocks [i].x;
				z = -combiBlocks [i].z - combiBlocks [i].x;
			} else if (rotation == 270) {
				x = -combiBlocks [i].z - combiBlocks [i].x;
				z = -combiBlocks [i].z + combiBlocks [i].x;
			} else if (rotation == 180) {
				x = combiBlocks [i].x * -2;
				z = combiBlocks [i].z * -2;
			}
			Coordinate coordinate = Coordinate.FromChunkBlock(startingChunk,startingBlock + new Vector3(combiBlocks[i].x + x, combiBlocks[i].y, combiBlocks[i].z + z));
			// With 3 unwalkable and 2 walk-above offsets, indices 0 to 4 can fail and index 5
			// onward are spacers.
			if(i < blocksUnwalkable.Count + blocksWalkAbove.Count && AManager<ChunkManager>.getInstance().BlockObstructed(coordinate)) {
				failed = true;
			}
			AManager<DesignManager>.getInstance().ReValidateBlock(coordinate);
		}
		if(!failed) {
			RenderBlue();
			canBuild = true;
		}
		else {
			RenderRed();
			canBuild = false;
		}
	}

	/// <summary>
	/// Ignores hits once health is 0 or less, so destruction happens only once. When health reaches
	/// 0 or below, a message is logged for targets, dummies and fire damage (a damager carrying a
	/// Fire component). DeConstruct then receives stonemason as its rebuild flag, which only
	/// targets and dummies act on. For example, 20 health and a 1000 hit from CheckAttachments
	/// leaves -980 and deconstructs.
	/// </summary>
	public virtual void TakeDamage(Transform damager, float damage){
		if(!isAlive()) return;
		health -= damage;
		if(health <= 0) {
			if (tag == "ArcherTarget") {
				AManager<GUIManager>.getInstance().AddTextLine ("Archery Target has deteriorated.", null, false);
			}
			else if (tag == "Dummy") {
				AManager<GUIManager>.getInstance().AddTextLine ("Training Dummy has deteriorated.", null, false);
			}
			else if(damager != null && damager.GetComponent<Fire>() != null) {
				AManager<GUIManager>.getInstance().AddTextLine (structureName + " has burned down.", null, false);
			}
			DeConstruct(stonemason);
		}
	}
	
	/// <summary>
	/// Health above 0. TakeDamage returns early for anything else.
	/// </summary>
	public bool isAlive() {
		return health > 0;
	}

	/// <summary>
	/// Without load, one unit of the chosen fuel is spent: material 9 (shown as Coal in the Forge
	/// window) if coalFuel is set, or material 2 (Wood) if woodFuel is set, and fuelLevel resets to
	/// 1. With no stock of the chosen fuel, both choices are cleared. With load, nothing is spent
	/// and hasFuel only becomes true if fuelLevel is positive; otherwise it keeps its current
	/// value. Either way, the FORGEFIRE particles, audio and Point light are switched to match, so
	/// the object needs those children and an AudioSource.
	/// </summary>
	public bool Refuel(bool load){
		if(!load) {
			if(coalFuel && AManager<ResourceManager>.getInstance().materials[9] > 0) {
				AManager<ResourceManager>.getInstance().ReduceResource(9,1, true);
				hasFuel = true;
				fuelLevel = 1;
			}
			else if(woodFuel && AManager<ResourceManager>.getInstance().materials[2] > 0) {
				AManager<ResourceManager>.getInstance().ReduceResource(2,1, true);
				hasFuel = true;
				fuelLevel = 1;
			}
			else {
				hasFuel = false;
				coalFuel = false;
				woodFuel = false;
			}
		}
		else {
			if(fuelLevel > 0) {
				hasFuel = true;
			}
		}
		if(hasFuel) {
			transform.Find("FORGEFIRE").particleSystem.Play();
			audio.volume = AManager<Options>.getInstance().soundfxVolume;
			audio.Play();
			transform.Find("Point light").light.enabled = true;
		}
		else {
			transform.Find("FORGEFIRE").particleSystem.Stop();
			audio.Stop();
			transform.Find("Point light").light.enabled = false;
		}
		return hasFuel;
	}

	/// <summary>
	/// Coal burns 0.166666 per use and anything else 0.25. From a full 1, coal lasts six uses (1 -
	/// 6 × 0.166666 ≈ 0.000004) and wood four (exactly 0) before the level falls under 0.1 and
	/// Refuel runs. After five coal uses the level is about 0.167, so no refuel happens. The
	/// out-of-fuel message appears only if Refuel finds no stock.
	/// </summary>
	public void UseFuel(){
		if(coalFuel) fuelLevel -= 0.166666f;
		else fuelLevel -= 0.25f;
		if(fuelLevel < 0.1f && !Refuel(false)) {
			AManager<GUIManager>.getInstance().AddTextLine (givenName + " has run out of fuel.", transform, false);
		}
	}
	
	/// <summary>
	/// A block y of 0 becomes 1, with chunk y lowered by one. Block x and z outside 0..31 move one
	/// chunk of 32: block x 33 becomes 1 in the next chunk, and -1 becomes 31 in the previous one.
	/// Only one step is applied per axis, so inputs must lie within 32 of that range.
	/// </summary>
	public void SetStartPositions(Vector3 chunk, Vector3 block) {
		if(block.y == 0) {
			block.y += 1;
			chunk.y -= 1;
		}
		startingChunk = chunk;
		startingBlock = block;
		if(startingBlock.x > 31) {
			startingBlock.x -= 32;
			startingChunk.x += 1;
		}
		else if(startingBlock.x < 0) {
			startingBlock.x += 32;
			startingChunk.x -= 1;
		}
		if(startingBlock.z > 31) {
			startingBlock.z -= 32;
			startingChunk.z += 1;
		}
		else if(startingBlock.z < 0) {
			startingBlock.z += 32;
			startingChunk.z -= 1;
		}
	}

	/// <summary>
	/// Picks the grid cell at the object's position raised by 0.1 units; Pick's first result is
	/// used as the chunk and the second as the block.
	/// </summary>
	public void GetPosition(){
		Vector3[] positions = 	AManager<ChunkManager>.getInstance().Pick (new Vector3(transform.position.x,transform.position.y + 0.1f,transform.position.z));
		startingChunk = positions[0];
		startingBlock = positions[1];
	}

	/// <summary>
	/// Writes blockIndex into the grid for every rotated offset in the unwalkable, walk-above,
	/// surface and spacer lists, one chunk level above startingChunk with block y lowered by 1, and
	/// then handles the level above that. With -98 the lists get different values: unwalkable keeps
	/// -98, walk-above gets -96, surface -95 and spacers -97. Any other value, such as 0 on removal
	/// or -97 for reservation, goes to all four lists unchanged.
	/// </summary>
	public void AddBlocks(int blockIndex){
		for (int i=0;i<4;i++){
			List<Vector3> tempBlocks = new List<Vector3>();
			if (i == 0) {
				tempBlocks = blocksUnwalkable;
			} else if (i == 1) {
				tempBlocks = blocksWalkAbove;
			} else if (i == 2) {
				tempBlocks = blocksSurface;
			} else if (i == 3) {
				tempBlocks = blocksSpacers;
			}
			for (int j=0;j<tempBlocks.Count;j++){
				float x = 0, z = 0;
				if (rotation == 90) {
					x = tempBlocks [j].z - tempBlocks [j].x;
					z = -tempBlocks [j].z - tempBlocks [j].x;
				} else if (rotation == 270) {
					x = -tempBlocks [j].z - tempBlocks [j].x;
					z = -tempBlocks [j].z + tempBlocks [j].x;
				} else if (rotation == 180) {
					x = tempBlocks [j].x * -2;
					z = tempBlocks [j].z * -2;
				}
				int index = blockIndex;
				if(blockIndex == -98 && i == 1) {
					index = -96;
				}
				if(blockIndex == -98 && i == 2) {
					index = -95;
				}
				if(blockIndex == -98 && i == 3) {
					index = -97;
				}
				AManager<ChunkManager>.getInstance().AddBlock (startingChunk + Vector3.up, startingBlock + new Vector3(tempBlocks[j].x + x, tempBlocks[j].y - 1, tempBlocks[j].z + z), index);
				// The upper level depends on the value written. -97 and 0 only overwrite an upper
				// cell that holds 0, -98, -97 or -95, so other contents survive. -96 clears an
				// upper cell only when it holds -98 or -97. Any other value is written there
				// without a check.
				if(index != -96) {
					if(index == -97 || index == 0) {
						if(AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk + Vector3.up + Vector3.up, startingBlock + new Vector3(tempBlocks[j].x + x, tempBlocks[j].y - 1, tempBlocks[j].z + z), Vector3.zero, false) == 0
								|| AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk + Vector3.up + Vector3.up, startingBlock + new Vector3(tempBlocks[j].x + x, tempBlocks[j].y - 1, tempBlocks[j].z + z), Vector3.zero, false) == -98
								|| AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk + Vector3.up + Vector3.up, startingBlock + new Vector3(tempBlocks[j].x + x, tempBlocks[j].y - 1, tempBlocks[j].z + z), Vector3.zero, false) == -97
								|| AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk + Vector3.up + Vector3.up, startingBlock + new Vector3(tempBlocks[j].x + x, tempBlocks[j].y - 1, tempBlocks[j].z + z), Vector3.zero, false) == -95) {
							AManager<ChunkManager>.getInstance().AddBlock (startingChunk + Vector3.up + Vector3.up, startingBlock + new Vector3(tempBlocks[j].x + x, tempBlocks[j].y - 1, tempBlocks[j].z + z), index);
						}
					}
					else {
						AManager<ChunkManager>.getInstance().AddBlock (startingChunk + Vector3.up + Vector3.up, startingBlock + new Vector3(tempBlocks[j].x + x, tempBlocks[j].y - 1, tempBlocks[j].z + z), index);
					}
				}
				else {
					int topBlock = AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk + Vector3.up + Vector3.up, startingBlock + new Vector3(tempBlocks[j].x + x, tempBlocks[j].y - 1, tempBlocks[j].z + z), Vector3.zero, false);
					if(topBlock == -98 || topBlock == -97) {
						AManager<ChunkManager>.getInstance().AddBlock (startingChunk + Vector3.up + Vector3.up, startingBlock + new Vector3(tempBlocks[j].x + x, tempBlocks[j].y - 1, tempBlocks[j].z + z), 0);
					}
				}
			}
		}
	}

	/// <summary>
	/// Chooses the operator spot from the barrel's pitch angle and stores it into standPos[0],
	/// overwriting that entry, before rotating it with ParseStandPos. An angle of 20 gives (1, -3),
	/// 340 gives (-1, -3), and 0 or 355 give (0, -3). Angles from 60 up to just under 270 fall into
	/// the (2, -2) branch, and 270 up to 300 into (-2, -2). The result is the anchor chunk and
	/// block plus the rotated offset, wrapped across one chunk boundary on x and z.
	/// </summary>
	public Vector3[] GetBallistaStandPosition() {
		float angle = GetComponent<Ballista>().barrel.localEulerAngles.x;
		if(angle >= 350 || angle <= 10) {
			standPos[0].x = 0;
			standPos[0].y = -3;
		}
		else if (angle >= 330 && angle < 350) {
			standPos[0].x = -1;
			standPos[0].y = -3;
		}
		else if(angle >= 300 && angle <= 330) {
			standPos[0].x = -2;
			standPos[0].y = -2;
		}
		else if(angle > 10 && angle <= 30)  {
			standPos[0].x = 1;
			standPos[0].y = -3;
		}
		else if(angle < 60 && angle > 30) {
			standPos[0].x = 2;
			standPos[0].y = -2;
		}
		else if(angle < 270) {
			standPos[0].x = 2;
			standPos[0].y = -2;
		}
		else {
			standPos[0].x = -2;
			standPos[0].y = -2;
		}
		ParseStandPos();
		Vector3[] finalWorkPos = new Vector3[2];
		finalWorkPos[0] = startingChunk;
		finalWorkPos[1] = startingBlock + new Vector3(standPos2[0].x, 0, standPos2[0].y);
		//correction
		if(finalWorkPos[1].x > 31){
			finalWorkPos[1].x -= 32;
			finalWorkPos[0].x++;
		}
		else if(finalWorkPos[1].x < 0){
			finalWorkPos[1].x += 32;
			finalWorkPos[0].x--;
		}
		if(finalWorkPos[1].z > 31){
			finalWorkPos[1].z -= 32;
			finalWorkPos[0].z++;
		}
		else if(finalWorkPos[1].z < 0){
			finalWorkPos[1].z += 32;
			finalWorkPos[0].z--;
		}
		return finalWorkPos;
	}

	/// <summary>
	/// Placement-mode validation, run every frame while choosing. It checks attach offsets first,
	/// then the footprint, and finishes by refreshing standPos2 and setting canBuild with a blue or
	/// red tint. A failure in the first phase is never cleared by the second.
	/// </summary>
	public void CheckPositions(){
		bool failed = false;
		float x = 0, z = 0;
		List<Vector3> combiBlocks = new List<Vector3>();
		if(blocksAttach.Count > 0) {
			combiBlocks.AddRange(blocksAttach);
			// With exactly one attach offset, the object first sinks one block (0.2 units) at a
			// time while the cell below holds 0, -99 or -97. It then faces the first neighbour
			// above 0, checked in the order left, right, forward, back, giving rotation 90, 270,
			// 180 or 0. It fails if there is no such neighbour, if something sits above at either
			// level, or if the value below is from 63 to 65.
			if(blocksAttach.Count == 1) {
				failed = true;
				int blockBelow = AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk, startingBlock, Vector3.down);
				while(blockBelow == 0 || blockBelow == -99 || blockBelow == -97) {
					startingChunk.y--;
					transform.position -= new Vector3(0,0.2f,0);
					blockBelow = AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk, startingBlock, Vector3.down);
				}
				int blockLeft = AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk + Vector3.up, startingBlock, Vector3.left);
				int blockRight = AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk + Vector3.up, startingBlock, -Vector3.left);
				int blockForward = AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk + Vector3.up, startingBlock, Vector3.forward);
				int blockBack = AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk + Vector3.up, startingBlock, -Vector3.forward);
				int blockAbove = AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk + Vector3.up, startingBlock, Vector3.up);
				int blockAboveHere = AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk, startingBlock, Vector3.up);
				if(blockLeft > 0) {
					failed = false;
					rotation = 90;
				}
				else if(blockRight > 0) {
					failed = false;
					rotation = 270;
				}
				else if(blockForward > 0) {
					failed = false;
					rotation = 180;
				}
				else if(blockBack > 0) {
					failed = false;
					rotation = 0;
				}
				if(blockAbove > 0 || ((blockBelow > 62 && blockBelow < 66) || blockAboveHere != 0)) {
					failed = true;
				}
				Vector3 temp = transform.eulerAngles;
				temp.y = rotation;
				transform.eulerAngles = temp;
			}
			else {
				// With several attach offsets, every rotated offset must hold a value of 1 or
				// more.
				failed = false;
				for (int i = 0; i < combiBlocks.Count; i++) {
					if (rotation == 90) {
						x = combiBlocks [i].z - combiBlocks [i].x;
						z = -combiBlocks [i].z - combiBlocks [i].x;
					} else if (rotation == 270) {
						x = -combiBlocks [i].z - combiBlocks [i].x;
						z = -combiBlocks [i].z + combiBlocks [i].x;
					} else if (rotation == 180) {
						x = combiBlocks [i].x * -2;
						z = combiBlocks [i].z * -2;
					}
					if (AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk, startingBlock, new Vector3 (combiBlocks [i].x + x, combiBlocks [i].y, combiBlocks [i].z + z)) < 1) {
						failed = true;
					}
				}
			}
		}
		combiBlocks = new List<Vector3>();
		List<Vector3> combiBlocks2 = new List<Vector3>();
		combiBlocks2.AddRange(blocksUnwalkable);
		// The unwalkable offsets are added twice, the second copy raised by 1, so the cell above
		// each one must also be clear.
		for(int i=0; i<combiBlocks2.Count; i++) { combiBlocks2[i] = new Vector3(combiBlocks2[i].x, combiBlocks2[i].y + 1, combiBlocks2[i].z); }
		combiBlocks.AddRange(blocksUnwalkable);
		combiBlocks.AddRange(combiBlocks2);
		combiBlocks.AddRange(blocksWalkAbove);
		combiBlocks.AddRange(blocksSurface);
		for (int i = 0; i < combiBlocks.Count; i++) {
			if (rotation == 90) {
				x = combiBlocks [i].z - combiBlocks [i].x;
				z = -combiBlocks [i].z - combiBlocks [i].x;
			} else if (rotation == 270) {
				x = -combiBlocks [i].z - combiBlocks [i].x;
				z = -combiBlocks [i].z + combiBlocks [i].x;
			} else if (rotation == 180) {
				x = combiBlocks [i].x * -2;
				z = combiBlocks [i].z * -2;
			}
			int block = AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk, startingBlock, new Vector3 (combiBlocks [i].x + x, combiBlocks [i].y, combiBlocks [i].z + z));
			int blockUp = AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk + Vector3.up, startingBlock, new Vector3 (combiBlocks [i].x + x, combiBlocks [i].y, combiBlocks [i].z + z));
			int blockDown = AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk + Vector3.down, startingBlock, new Vector3 (combiBlocks [i].x + x, combiBlocks [i].y, combiBlocks [i].z + z));
			// A footprint cell may hold only 0 or -99. Below it, values 63 to 65 always fail, and
			// for offsets at y 0 the cell below must be 1 or more, or -96. Farm blocks and
			// military designations under the footprint also fail the check.
			if (block != 0 && block != -99) {
				failed = true;
			}
			if ((blockDown > 62 && blockDown < 66) || (blockDown < 1 && blockDown != -96 && combiBlocks [i].y == 0)) {
				failed = true;
			}
			if (AManager<ChunkManager>.getInstance().CheckForFarmBlock (startingChunk, startingBlock, new Vector3(combiBlocks [i].x + x, -1, combiBlocks [i].z + z))) {
				failed = true;
			}
			if (AManager<DesignManager>.getInstance().isBlockInMilitaryDesignations (Coordinate.FromChunkBlock (startingChunk, startingBlock + new Vector3 (combiBlocks [i].x + x, -1, combiBlocks [i].z + z)))) {
				failed = true;
			}
		}
		ParseStandPos();
		if(!failed) {
			RenderBlue();
			canBuild = true;
		}
		else {
			RenderRed();
			canBuild = false;
		}
	}
	
	/// <summary>
	/// Validation keyed on shape. For 1X1A1 it applies the same sink-and-face logic as the
	/// single-attach case in CheckPositions. A D3X1 shape also fails when the block two chunk
	/// levels up at the anchor is nonzero. Like CheckPositions, it ends by refreshing standPos2 and
	/// setting canBuild with a tint.
	/// </summary>
	public void CheckPositionsOld(){
		bool failed = false;
		float x = 0, z = 0;
		List<Vector2> combiBlocks = new List<Vector2>();
		if(shape == "1X1A1") {
			failed = true;
			int blockBelow = AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk, startingBlock, Vector3.down);
			while(blockBelow == 0 || blockBelow == -99 || blockBelow == -97) {
				startingChunk.y--;
				transform.position -= new Vector3(0,0.2f,0);
				blockBelow = AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk, startingBlock, Vector3.down);
			}
			int blockLeft = AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk + Vector3.up, startingBlock, Vector3.left);
			int blockRight = AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk + Vector3.up, startingBlock, -Vector3.left);
			int blockForward = AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk + Vector3.up, startingBlock, Vector3.forward);
			int blockBack = AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk + Vector3.up, startingBlock, -Vector3.forward);
			int blockAbove = AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk + Vector3.up, startingBlock, Vector3.up);
			int blockAboveHere = AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk, startingBlock, Vector3.up);
			if(blockLeft > 0) {
				failed = false;
				rotation = 90;
			}
			else if(blockRight > 0) {
				failed = false;
				rotation = 270;
			}
			else if(blockForward > 0) {
				failed = false;
				rotation = 180;
			}
			else if(blockBack > 0) {
				failed = false;
				rotation = 0;
			}
			if(blockAbove > 0 || ((blockBelow > 62 && blockBelow < 66) || blockAboveHere != 0)) {
				failed = true;
			}
			Vector3 temp = transform.eulerAngles;
			temp.y = rotation;
			transform.eulerAngles = temp;
		}
		else if(shape == "D6X1") {
			for(int i = 0; i < combiBlocks.Count; i++){
				if (rotation == 90) {
					x = combiBlocks [i].y - combiBlocks [i].x;
					z = -combiBlocks [i].y - combiBlocks [i].x;
				} else if (rotation == 270) {
					x = -combiBlocks [i].y - combiBlocks [i].x;
					z = -combiBlocks [i].y + combiBlocks [i].x;
				} else if (rotation == 180) {
					x = combiBlocks [i].x * -2;
					z = combiBlocks [i].y * -2;
				}
				if(i == 0 || i == 9) {
					for(int j = 0; j < 4; j++) {
						if(AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk, startingBlock, new Vector3(combiBlocks[i].x + x, j, combiBlocks[i].y + z)) < 1) { failed = true; }
					}
				}
				else {
					int block = AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk, startingBlock, new Vector3(combiBlocks[i].x + x, 0, combiBlocks[i].y + z));
					int blockDown = AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk, startingBlock, new Vector3(combiBlocks[i].x + x, -1, combiBlocks[i].y + z));
					if((block != 0 && block != -99) || ((blockDown > 62 && blockDown < 66) || blockDown < 1)) { failed = true; }
					if(AManager<ChunkManager>.getInstance().CheckForFarmBlock(startingChunk, startingBlock, new Vector3(combiBlocks[i].x + x, -1, combiBlocks[i].y + z))) {
						failed = true;
					}
					for(int j = 0; j < 6; j++) {
						if(j == 5 && (i == 4 || i == 1)) continue;
						if(i > 4 && j > 3) continue;
						if(AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk, startingBlock, new Vector3(combiBlocks[i].x + x, j, combiBlocks[i].y + z)) != 0) failed = true;
					}
				}
			}
		}
		else {
			for(int i = 0; i < combiBlocks.Count; i++){
				if (rotation == 90) {
					x = combiBlocks [i].y - combiBlocks [i].x;
					z = -combiBlocks [i].y - combiBlocks [i].x;
				} else if (rotation == 270) {
					x = -combiBlocks [i].y - combiBlocks [i].x;
					z = -combiBlocks [i].y + combiBlocks [i].x;
				} else if (rotation == 180) {
					x = combiBlocks [i].x * -2;
					z = combiBlocks [i].y * -2;
				}
				int block = AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk, startingBlock, new Vector3(combiBlocks[i].x + x, 0, combiBlocks[i].y + z));
				int blockAbove = AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk + Vector3.up, startingBlock, new Vector3(combiBlocks[i].x + x, 0, combiBlocks[i].y + z));
				int blockDown = AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk, startingBlock, new Vector3(combiBlocks[i].x + x, -1, combiBlocks[i].y + z));
				if((block != 0 && block != -99) || blockAbove != 0 || ((blockDown > 62 && blockDown < 66) || blockDown < 1)) { failed = true; }
				if(AManager<ChunkManager>.getInstance().CheckForFarmBlock(startingChunk, startingBlock, new Vector3(combiBlocks[i].x + x, -1, combiBlocks[i].y + z))) {
					failed = true;
				}
				if(shape == "D3X1") {
					if(AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk + Vector3.up + Vector3.up, startingBlock, new Vector3(combiBlocks[i].x + x, 0, combiBlocks[i].y + z)) != 0) {
						failed = true;
					}
				}
				if(tag == "Tree Structure") {
					if(blockDown > 7 || blockDown == 6 || blockDown < 1) {
						failed = true;
					}
				}
			}
		}
		if(shape == "D3X1") {
			if(AManager<ChunkManager>.getInstance().GetBlockAtPosition (startingChunk + Vector3.up + Vector3.up, startingBlock, Vector3.zero, false) != 0) failed = true;
		}
		ParseStandPos();
		if(!failed) {
			RenderBlue();
			canBuild = true;
		}
		else {
			RenderRed();
			canBuild = false;
		}
	}

	/// <summary>
	/// Rebuilds standPos2 from standPos using the same rotation mapping as the block lists: a stand
	/// offset (0, -3) becomes (-3, 0) at 90, (3, 0) at 270 and (0, 3) at 180. It must run after
	/// rotation changes and before GetWorkingPositions or GetAllWorkingPositions, which read only
	/// standPos2.
	/// </summary>
	public void ParseStandPos(){
		float x, z;
		standPos2 = new Vector2[standPos.Length];
		for(int i = 0; i < standPos.Length; i++){
			if (rotation == 90) {
				x = standPos[i].y - standPos[i].x;
				z = -standPos[i].y - standPos[i].x;
			} else if (rotation == 270) {
				x = -standPos[i].y - standPos[i].x;
				z = -standPos[i].y + standPos[i].x;
			} else if (rotation == 180) {
				x = standPos[i].x * -2;
				z = standPos[i].y * -2;
			} else {
				x = 0;
				z = 0;
			}
			standPos2[i] = new Vector2(standPos[i].x + x, standPos[i].y + z);
		}
	}
	
	/// <summary>
	/// True only when every listed material is in stock at its required amount; empty lists pass.
	/// Every entry is checked, with no stop at the first shortfall.
	/// </summary>
	public bool CheckResources(){
		bool check = true;
		for(int i=0;i<resourceTypes.Length;i++){
			if(AManager<ResourceManager>.getInstance().materials[resourceTypes[i]] < resourceAmounts[i])
				check = false;
		}
		return check;
	}
	
	/// <summary>
	/// Takes all required amounts and marks them consumed, which CancelConstruction relies on to
	/// refund them. Update calls this only once per structure.
	/// </summary>
	public void ConsumeResources(){
		for(int i=0;i<resourceTypes.Length;i++){
			AManager<ResourceManager>.getInstance().ReduceResource(resourceTypes[i],resourceAmounts[i], false);
		}
		consumedResources = true;
	}

	/// <summary>
	/// Advances construction by pace × craftingDelay × 0.3 per call and returns the progress, or 1
	/// once finished. With pace 1 and craftingDelay 0.5, each call adds 0.15, so the seventh call
	/// reaches 1.05 and completes. A Tree Structure finishes by planting a tree and returns before
	/// any built-state change. Other structures become textured, write their final blocks with -98,
	/// switch on tag-specific visuals and register with the crafting manager by tag.
	/// </summary>
	public float Build(float pace){
		buildProgress += pace * craftingDelay * 0.3f;
		if(buildProgress >= 1) {
			if(tag == "Tree Structure") {
				float voxelSize = AManager<ChunkManager>.getInstance().voxelSize;
				AManager<ChunkManager>.getInstance().AddBlock(startingChunk + Vector3.down, startingBlock, 64, true, true);
				Transform rootObj = Instantiate(AManager<ChunkManager>.getInstance().tree,Vector3.zero,Quaternion.identity) as Transform;
				rootObj.transform.parent = AManager<ChunkManager>.getInstance().chunkArray[(int)startingChunk.x, (int)startingChunk.y, (int)startingChunk.z].chunkObj.transform;
				rootObj.localPosition = new Vector3(startingBlock.x * voxelSize + voxelSize / 2, 0 * voxelSize + voxelSize, startingBlock.z * voxelSize + voxelSize / 2);
				rootObj.GetComponent<TreeFlora>().blockPos = new Vector3(startingBlock.x, 0, startingBlock.z);
				rootObj.GetComponent<TreeFlora>().chunkPos = startingChunk;
				// Integer Random.Range excludes the upper bound, so the tree type is 1 or 2.
				rootObj.GetComponent<TreeFlora>().type = Random.Range(1,3);
				AManager<TerrainObjectManager>.getInstance().AddTree(rootObj.GetComponent<TreeFlora>());
				rootObj.GetComponent<TreeFlora>().health = 61;
				rootObj.GetComponent<TreeFlora>().Init();
				return 1;
			}
			RenderTextured();
			isBuilt = true;
			beingBuilt = false;
			AddBlocks(-98);
			if(tag == "Door") {
				transform.FindChild("HingeObject").GetComponent<Door>().isBuilt = true;
			}
			else if(transform.tag == "Banner" && structureName == "Pennant Banner") {
				transform.rotation = Quaternion.identity;
				rotation = 0;
				animation.CrossFade("wavy",0.1f);
				transform.FindChild("Box001").renderer.enabled = true;
				transform.FindChild("Object001").renderer.enabled = true;
				transform.FindChild("Object002").renderer.enabled = true;
				transform.FindChild("Object003").renderer.enabled = true;
				transform.FindChild("Object004").renderer.enabled = true;
			}
			else if (tag == "Lamp Post") {
				transform.Find("Point light").light.enabled = true;
			}
			else if(tag == "Campfire") {
				fire = 5;
				transform.Find("Point light").light.enabled = true;
				transform.Find("Point light").light.range = 12;
				transform.Find("FIRE").particleSystem.Play();
				audio.Play();
			}
			else if(tag == "Sconce") {
				transform.Find("Point light").light.enabled = true;
				transform.Find("FIRE").particleSystem.Play();
			}
			// StructureIsBuilt runs for every finished structure other than trees, before the
			// tag-specific registration below.
			AManager<CraftingManager>.getInstance().StructureIsBuilt (this);
			if(tag == "Forge" || tag == "Masonry Bench" || tag == "Carpentry Bench" || tag == "Anvil" || tag == "Water Barrel" || tag == "Loom") {
				AManager<CraftingManager>.getInstance().AddWorkshop(this);
			}
			else if(tag == "Bed") {
				AManager<CraftingManager>.getInstance().bedStructures.Add(this);
			}
			else if(tag == "Chair" || tag == "Bench") {
				AManager<CraftingManager>.getInstance().chairStructures.Add(this);
			}
			else if(tag == "ArcherTarget" || tag == "Dummy") {
				// Integer Random.Range gives 130 to 159, and an Engineer of level 3 adds 24, for
				// 154 to 183. crafter must still be set here, because it is cleared just below.
				health = Random.Range(130, 160) + (crafter.getProfession(typeof(Engineer)).getLevel() * 8);
			}
			else if(tag == "Trough") {
				AManager<CraftingManager>.getInstance().troughStructures.Add(this);
			}
			// With crafter cleared, a later CancelConstruction or KickDoorOpen interrupts no one.
			crafter = null;
			HideAccessPoints();
			return 1;
		}
		return buildProgress;
	}

	/// <summary>
	/// False when Start added no Occupiable.
	/// </summary>
	public bool isOccupied() {
		Occupiable occupiable = GetComponent<Occupiable>();
		return occupiable != null && occupiable.isOccupied();
	}

	/// <summary>
	/// Removes a structure: interrupts the seated unit, clears its blocks with 0, trims stored
	/// resources that no longer fit, unregisters it, and then either resets it for rebuilding or
	/// destroys the object.
	/// </summary>
	public void DeConstruct(bool rebuild){
		Occupiable occupiable = GetComponent<Occupiable>();
		if(occupiable != null && occupiable.isOccupied()) {
			occupiable.unit.interruptTask();
		}
		AddBlocks(0);
		if(storageIndex > 0 && transform.tag != "Wagon") {
			// Removes one random unit of this storage type at a time until the stored amount is at
			// most the cap minus this structure's share. A pick with no stock simply loops again.
			// For a cap of 100 and storageAmount 40, removal continues until the stored amount is
			// 60 or less.
			while(AManager<ResourceManager>.getInstance().currentStored[storageIndex] > AManager<CraftingManager>.getInstance().GetStorageCap(storageIndex) - storageAmount) {
				int resourceToRemove = storageList[Random.Range(0, storageList.Count)];
				if(AManager<ResourceManager>.getInstance().materials[resourceToRemove] > 0) {
					AManager<ResourceManager>.getInstance().ReduceResource(resourceToRemove,1, true);
					AManager<ResourceManager>.getInstance().UpdateStored();
				}
			}
		}
		else if(transform.tag == "Wagon") {
			// A wagon adds to every storage type from index 1 up, so each type is trimmed the same
			// way, using its own list.
			for(int i = 1; i < AManager<ResourceManager>.getInstance().storageLists.Count; i++) {
				while(AManager<ResourceManager>.getInstance().currentStored[i] > AManager<CraftingManager>.getInstance().GetStorageCap(i) - storageAmount) {
					int resourceToRemove = AManager<ResourceManager>.getInstance().storageLists[i][Random.Range(0, AManager<ResourceManager>.getInstance().storageLists[i].Count)];
					if(AManager<ResourceManager>.getInstance().materials[resourceToRemove] > 0) {
						AManager<ResourceManager>.getInstance().ReduceResource(resourceToRemove,1, true);
						AManager<ResourceManager>.getInstance().UpdateStored();
					}
				}
			}
		}
		AManager<CraftingManager>.getInstance().RemoveStructure(this);
		// Targets and dummies with rebuild set stay in the world unbuilt and yellow, with progress
		// reset and resources marked unconsumed, and are queued again through AddStructure.
		if(rebuild && (tag == "ArcherTarget" || tag == "Dummy")) {
			isBuilt = false;
			canBuild = true;
			RenderYellow();
			consumedResources = false;
			buildProgress = 0;
			AManager<CraftingManager>.getInstance().AddStructure(transform);
		}
		else {
			// The sleeper is placed on the structure's position, squared up, given its rotation
			// and turned -90 degrees about y before the object is destroyed.
			if(sleeper != null) {
				sleeper.position = transform.position;
				sleeper.GetComponent<ALivingEntity>().SquareUp(true);
				sleeper.rotation = transform.rotation;
				sleeper.Rotate(new Vector3(0,-90,0));
				Debug.Log(sleeper);
			}
			Destroy(gameObject);
		}
	}
	
	/// <summary>
	/// Aborts an unbuilt structure: interrupts its builder, informs the crafting manager, clears
	/// its reserved blocks and refunds each required amount, but only if ConsumeResources already
	/// ran.
	/// </summary>
	public void CancelConstruction(){
		if(crafter != null) {
			crafter.interruptTask();
		}
		AManager<CraftingManager>.getInstance().CancelConstruction(this);
		AddBlocks(0);
		if(consumedResources){
			for(int i=0;i<resourceTypes.Length;i++){
				AManager<ResourceManager>.getInstance().AddResource(resourceTypes[i],resourceAmounts[i]);
			}
		}
		Destroy(gameObject);
	}

	/// <summary>
	/// Shows the access points; a built Ballista also passes the selection on to its Ballista
	/// component.
	/// </summary>
	public void Select(){
		ShowAccessPoints();
		if(tag == "Ballista" && isBuilt) {
			GetComponent<Ballista>().Select();
			return;
		}
	}

	/// <summary>
	/// Built structures hide their access points; unbuilt ones keep them visible.
	/// </summary>
	public void Deselect(){
		if(tag == "Ballista") {
			GetComponent<Ballista>().Deselect();
		}
		if(isBuilt) HideAccessPoints();
	}

	/// <summary>
	/// The Render methods swap the material on every child renderer except those tagged Particles
	/// or Access Point, so effects and markers keep their own look.
	/// </summary>
	public void RenderBlue(){
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach(Renderer rend in renderers){
			if(rend.transform.tag != "Particles" && rend.transform.tag != "Access Point"){
				rend.material = transBlue;
			}
		}
	}
	
	public void RenderYellow(){
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach(Renderer rend in renderers){
			if(rend.transform.tag != "Particles" && rend.transform.tag != "Access Point"){
				rend.material = transYellow;
			}
		}
	}
	
	public void RenderRed(){
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach(Renderer rend in renderers){
			if(rend.transform.tag != "Particles" && rend.transform.tag != "Access Point"){
				rend.material = transRed;
			}
		}
	}

	/// <summary>
	/// Show and Hide change only the visibility of child renderers tagged Access Point.
	/// </summary>
	public void ShowAccessPoints() {
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach(Renderer rend in renderers){
			if(rend.transform.tag == "Access Point"){
				rend.enabled = true;
			}
		}
	}
	
	public void HideAccessPoints() {
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach(Renderer rend in renderers){
			if(rend.transform.tag == "Access Point"){
				rend.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Restores the final materials; Build calls this on completion.
	/// </summary>
	public void RenderTextured(){
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach(Renderer rend in renderers){
			if(rend.transform.tag != "Particles" && rend.transform.tag != "Access Point"){
				rend.material = textures;
			}
		}
	}

	/// <summary>
	/// Builds one string of values, each followed by '/', in a fixed order: resource index, world
	/// position, rotation, chunk, block, two constant 6 values, fuel choice, name, then flag and
	/// tag-dependent fields. On a Ballista, six slots carry ballista state instead: barrel pitch
	/// replaces fire; loaded, autoFire, autoReload and showTargetZone replace infantry, fisherman,
	/// woodchopper and builder; and barrel roll replaces fuelLevel. A slot's meaning therefore
	/// depends on tag.
	/// </summary>
	public string GetSaveLine() {
		string save = string.Empty;
		save += resourceObjIndex + "/";
		save += transform.position.x + "/" + transform.position.y + "/" + transform.position.z + "/";
		save += rotation + "/";
		save += startingChunk.x + "/" + startingChunk.y + "/" + startingChunk.z + "/";
		save += startingBlock.x + "/" + startingBlock.y + "/" + startingBlock.z + "/";
		save += 6 + "/" + 6 + "/";
		save += woodFuel + "/" + coalFuel + "/";
		save += givenName + "/";
		if(tag == "Ballista") save += GetComponent<Ballista>().barrel.localEulerAngles.x + "/";
		else save += fire + "/";
		save += health + "/";
		save += stonemason + "/";
		save += blacksmith + "/";
		save += tailor + "/";
		save += carpenter + "/";
		save += archer + "/";
		if(tag == "Ballista") save += GetComponent<Ballista>().loaded + "/";
		else save += infantry + "/";
		if(tag == "Ballista") save += GetComponent<Ballista>().autoFire + "/";
		else save += fisherman + "/";
		if(tag == "Ballista")  save += GetComponent<Ballista>().autoReload + "/";
		else save += woodchopper + "/";
		if(tag == "Ballista") save += GetComponent<Ballista>().showTargetZone + "/";
		else save += builder + "/";
		save += miner + "/";
		save += farmer + "/";
		save += herder + "/";
		save += forager + "/";
		save += trader + "/";
		save += engineer + "/";
		if(tag == "Ballista") save += GetComponent<Ballista>().barrel.localEulerAngles.z + "/";
		else save += fuelLevel + "/";
		save += bedOwned + "/";
		save += bedFree + "/";
		save += bedAssigned + "/";
		save += ownerName + "/";
		save += adventurer + "/";
		save += consumedResources + "/";
		return save;
	}

	/// <summary>
	/// Looks up positions from the unit's current coordinate.
	/// </summary>
	public Vector3[] GetWorkingPositions(APlayableEntity unit) {
		return GetWorkingPositions(unit.coordinate);
	}

	/// <summary>
	/// Returns the chunk/block pair of the valid stand position nearest to position in world
	/// distance. If position's own cell matches a stand position, that pair is returned at once.
	/// Broken cells, cells that WalkableBlock reports as -1, and cells whose lower neighbour is 80
	/// are skipped; results 1 and 2 shift the chunk up or down by one. Returns null when nothing
	/// qualifies, since the distance then stays 9999, or when the nearest is over 1000 away.
	/// </summary>
	public Vector3[] GetWorkingPositions(Coordinate position) {
		Vector3[] shortestPath = new Vector3[2];
		float shortestDistance = 9999;
		for(int i = 0; i < standPos2.Length; i++){
			Vector3[] pos = new Vector3[2];
			pos[0] = startingChunk;
			pos[1] = startingBlock + new Vector3(standPos2[i].x, 0, standPos2[i].y);
			//Overshoot correction
			while(pos[1].x < 0) {
				pos[0].x--;
				pos[1].x = 32 + pos[1].x;
			}
			while(pos[1].x > 31) {
				pos[0].x++;
				pos[1].x = pos[1].x - 32;
			}
			while(pos[1].y < 0) {
				pos[0].y += pos[1].y;
				pos[1].y = 0;
			}
			while(pos[1].y > 0) {
				pos[0].y += pos[1].y;
				pos[1].y = 0;
			}
			while(pos[1].z < 0) {
				pos[0].z--;
				pos[1].z = 32 + pos[1].z;
			}
			while(pos[1].z > 31) {
				pos[0].z++;
				pos[1].z = pos[1].z - 32;
			}
			if(AManager<ChunkManager>.getInstance().BrokenPosition(pos[0], pos[1])) {
				continue;
			}
			if(position.chunk == pos[0] && position.block == pos[1]) {
				return pos;
			}
			int walkable = AManager<ChunkManager>.getInstance().WalkableBlock (pos[0],pos[1], Vector3.zero, false, true, true, false);
			if(walkable == -1) {
				continue;
			}
			if(AManager<ChunkManager>.getInstance().GetBlockAtPosition(pos[0],pos[1], Vector3.down, false) == 80) {
				continue;
			}
			if(walkable == 1) {
				pos[0] += Vector3.up;
			}
			else if(walkable == 2) {
				pos[0] += Vector3.down;
			}
			// Distance is measured in world space from position to the stand cell after the
			// up/down shift.
			float newShortestID = Vector3.Distance(position.world, AManager<ChunkManager>.getInstance().GetWorldPosition(pos[0],pos[1]));
			if(newShortestID < shortestDistance){
				shortestPath = pos;
				shortestDistance = newShortestID;
			}
		}
		if(shortestDistance > 1000) {
			return null;
		}
		else {
			return shortestPath;
		}
	}

	/// <summary>
	/// Collects every usable stand position rather than only the nearest. Coordinate.FromChunkBlock
	/// normalises each offset, and the unit's collider is passed to WalkableBlock. The same skips
	/// and up/down shifts as in GetWorkingPositions apply, and the array is empty when none
	/// qualify.
	/// </summary>
	public Coordinate[] GetAllWorkingPositions(ALivingEntity unit) {
		List<Coordinate> positions = new List<Coordinate>();
		for (int i=0;i<standPos2.Length;i++){
			Coordinate tempCoordinate = Coordinate.FromChunkBlock(startingChunk, startingBlock + new Vector3(standPos2[i].x, 0, standPos2[i].y));
			if (AManager<ChunkManager>.getInstance().BrokenPosition(tempCoordinate.chunk,tempCoordinate.block)){
				continue;
			}
			int walkable = AManager<ChunkManager>.getInstance().WalkableBlock (tempCoordinate.chunk,tempCoordinate.block, Vector3.zero, false, true, true, false, unit.GetComponent<Collider>());
			if (walkable == -1) {
				continue;
			}
			if (AManager<ChunkManager>.getInstance().GetBlockAtPosition(tempCoordinate.chunk,tempCoordinate.block, Vector3.down, false) == 80) {
				continue;
			}
			if (walkable == 1) {
				tempCoordinate = Coordinate.FromChunkBlock(tempCoordinate.chunk + Vector3.up, tempCoordinate.block);
			} else if (walkable == 2) {
				tempCoordinate = Coordinate.FromChunkBlock(tempCoordinate.chunk + Vector3.down, tempCoordinate.block);
			}
			positions.Add(tempCoordinate);
		}
		return positions.ToArray();
	}

	/// <summary>
	/// Enables every child renderer except those named HIGHLIGHT, then turns access-point markers
	/// back off on built structures.
	/// </summary>
	public void Show() {
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach(Renderer rend in renderers){
			if(rend.transform.name != "HIGHLIGHT") {
				rend.enabled = true;
			}
			if(rend.transform.tag == "Access Point" && isBuilt) {
				rend.enabled = false;
			}
		}
	}

	/// <summary>
	/// Only built lamps change. stonemason forces the light on and blacksmith forces it off,
	/// matching the Keep lit and Keep unlit toggles. Otherwise the light is on before hour 6 and
	/// after hour 18, so it is off for hours 6 to 18 inclusive unless toggleOptions[5] is set.
	/// </summary>
	public void LampLight() {
		if(!isBuilt) return;
		if(stonemason) {
			transform.Find("Point light").light.enabled = true;
			return;
		}
		else if(blacksmith) {
			transform.Find("Point light").light.enabled = false;
			return;
		}
		int hour = AManager<TimeManager>.getInstance().hour;
		if(hour < 6 || hour > 18) transform.Find("Point light").light.enabled = true;
		else if (AManager<Options>.getInstance().toggleOptions[5]) transform.Find("Point light").light.enabled = true;
		else transform.Find("Point light").light.enabled = false;
	}

	/// <summary>
	/// Burns fire down by 0.005 per second. From the 5 set on lighting, the light stays at full
	/// range for 800 seconds; after that its range shrinks as 12 × fire, for example 6 at fire 0.5.
	/// After about 1000 seconds fire drops below 0, and light, particles and sound stop. This runs
	/// every frame, so fire keeps falling below 0.
	/// </summary>
	public void Campfire() {
		fire -= 0.005f * Time.deltaTime;
		if(fire < 1)transform.Find("Point light").light.range = 12 * fire;
		if(fire < 0) {
			transform.Find("Point light").light.enabled = false;
			transform.Find("FIRE").particleSystem.Stop();
			audio.Pause();
		}
	}

	/// <summary>
	/// Burns down at 0.0015 per second with the same range scaling and destroys the object once
	/// fire is below 0; from 1, that takes about 667 seconds.
	/// </summary>
	public void GoblinFire() {
		fire -= 0.0015f * Time.deltaTime;
		if(fire < 1)transform.Find("Point light").light.range = 12 * fire;
		if(fire < 0) Destroy (gameObject);
	}

	/// <summary>
	/// Arrows that hit a built structure other than an archery target stick to it and deal 10 to 19
	/// damage, since integer Random.Range excludes 20. A ballistabolt is ignored while its parent
	/// is tagged Ballista.
	/// </summary>
	public virtual void OnTriggerEnter(Collider collider) {
		if(collider.transform.tag == "Arrow" && isBuilt && tag != "ArcherTarget") {
			if(collider.transform.parent != null && collider.transform.parent.tag == "Ballista" && collider.transform.GetComponent<Arrow>().type == "ballistabolt") return;
			collider.transform.parent = transform;
			collider.GetComponent<Arrow>().Stick();
			TakeDamage(null,Random.Range(10,20));
		}
	}

	/// <summary>
	/// Replaces the door with doorFrameObj. The door's blocks are cleared, and a frame is spawned
	/// at the same place and parent and registered in builtStructures. The frame gets the same
	/// anchor and rotation, is initialised without blue, and has its own blocks written as built
	/// with -98. The door then unregisters and destroys itself; without doorFrameObj it is simply
	/// removed.
	/// </summary>
	public void KickDoorOpen() {
		if(crafter != null) {
			crafter.interruptTask();
		}
		AddBlocks(0);
		if(doorFrameObj != null) {
			GameObject frame = Instantiate(doorFrameObj,transform.position,transform.rotation) as GameObject;
			Transform frameTrans = frame.transform;
			frameTrans.parent = transform.parent;
			AManager<CraftingManager>.getInstance().builtStructures.Add(frameTrans.GetComponent<BuildStructure>());
			frameTrans.GetComponent<BuildStructure>().startingChunk = startingChunk;
			frameTrans.GetComponent<BuildStructure>().startingBlock = startingBlock;
			frameTrans.GetComponent<BuildStructure>().rotation = rotation;
			frameTrans.GetComponent<BuildStructure>().Init(false);
			frameTrans.GetComponent<BuildStructure>().AddBlocks(-98);
		}
		AManager<CraftingManager>.getInstance().RemoveStructure(this);
		Destroy(gameObject);
	}

	/// <summary>
	/// Draws the selected structure's immediate-mode window on each GUI pass. The box is anchored
	/// 20 pixels right of the structure's screen point, with viewport y flipped because GUI
	/// coordinates grow downward. Every page sets mouseInGUI while the pointer is over it and,
	/// unless toggleOptions[10] is set, draws a background box first. Unbuilt structures get a
	/// construction page; built ones branch on storage first, then on tag.
	/// </summary>
	public void GUIwindow(){
		GUIManager gm = AManager<GUIManager>.getInstance();
		GUI.skin = gm.skin;
		Vector3 pt = Camera.main.WorldToViewportPoint(transform.position);
		Rect boxRect = new Rect (0, 0, 0, 0);
		int step = 0;
		if(!isBuilt) {
			// Height grows by 22 pixels per crafter and, while materials are short, per resource:
			// 2 crafters and 3 resources give 140 + 44 + 66 = 250.
			int height = 140 + (crafters.Length * 22);
			if(!enoughResources) {
				height += (resourceTypes.Length * 22);
			}
			boxRect = new Rect(Screen.width * pt.x + 20,Screen.height - Screen.height * pt.y,276, height);
			if(boxRect.Contains(Event.current.mousePosition)) gm.mouseInGUI = true;
			if(!AManager<Options>.getInstance().toggleOptions[10]) GUI.Box(boxRect,string.Empty,gm.boxBGStyle);
			GUI.Box(boxRect,givenName + " - Not Yet Built",gm.windowStyle);
			if(GUI.Button(new Rect(boxRect.xMin + 44, boxRect.yMin + 31, 190, 24), "Cancel Construction",gm.buttonStyle)) {
				CancelConstruction();
			}
			// step counts 22-pixel rows below the header at y 60. Ready takes two rows; the
			// resource list takes one for its title, one per resource and one as a gap.
			step = 0;
			if(enoughResources) {
				GUI.Label(new Rect(boxRect.xMin,boxRect.yMin + 60,boxRect.width,24), "Ready For Construction", gm.centeredTextStyle);
				step += 2;
			}
			else {
				GUI.Label(new Rect(boxRect.xMin,boxRect.yMin + 60,boxRect.width,24), "Required Resources:", gm.centeredTextStyle);
				step += 1;
				for(int i = 0; i < resourceTypes.Length; i++) {
					// Resources still short are drawn gray, each showing the required amount with
					// current stock in brackets; the colour resets after each row.
					if(AManager<ResourceManager>.getInstance().materials[resourceTypes[i]] < resourceAmounts[i]) GUI.color = Color.gray;
					GUI.Label(new Rect(boxRect.xMin + 60, boxRect.yMin + 64 + step * 22,120,24),(AManager<ResourceManager>.getInstance().resourceObjects[resourceTypes[i]]).GetComponent<Resource>().resourceName, gm.textStyle);
					GUI.Label(new Rect(boxRect.xMin + 170, boxRect.yMin + 64 + step * 22,100,24),resourceAmounts[i] + "   (" + AManager<ResourceManager>.getInstance().materials[resourceTypes[i]] + ")", gm.textStyle);
					step += 1;
					GUI.color = Color.white;
				}
				step += 1;
			}
			GUI.Label(new Rect(boxRect.xMin,boxRect.yMin + 60 + (step * 22),boxRect.width,24), "Craftable by:", gm.centeredTextStyle);
			step += 1;
			for(int i = 0; i < crafters.Length; i++) {
				GUI.Label(new Rect(boxRect.xMin,boxRect.yMin + 64 + (step * 22),boxRect.width,24), crafters[i], gm.centeredTextStyle);
				step += 1;
			}
		}
		else {
			// The storage page takes precedence over all the tag branches below.
			if(storageIndex > 0) {
				string line = string.Empty;
				if(confirmRemove) {
					boxRect = new Rect(Screen.width * pt.x + 20 - 50,Screen.height - Screen.height * pt.y,400,172);
					if(boxRect.Contains(Event.current.mousePosition)) gm.mouseInGUI = true;
					if(!AManager<Options>.getInstance().toggleOptions[10]) GUI.Box(boxRect,string.Empty,gm.boxBGStyle);
					GUI.Box(boxRect,structureName,gm.windowStyle);
					// The warning appears when removing this structure's storageAmount would leave
					// a type's stored amount above its remaining cap; a wagon checks types 1 to 9.
					// This is the same condition under which DeConstruct trims resources.
					if(tag == "Wagon") {
						line = "The stockpile capacities are high enough to allow you to deconstruct this structure without loss in resources.";
						for(int i = 1; i < 10; i++) {
							if(AManager<ResourceManager>.getInstance().currentStored[i] > AManager<CraftingManager>.getInstance().GetStorageCap(i) - storageAmount) {
								line = "Warning: Destroying this structure will reduce the storage capacity below your current amounts, resulting in loss of resources.";
							}
						}
					}
					else {
						line = "The stockpile capacities are high enough to allow you to deconstruct this structure without loss in resources.";
						if(AManager<ResourceManager>.getInstance().currentStored[storageIndex] > AManager<CraftingManager>.getInstance().GetStorageCap(storageIndex) - storageAmount) {
							line = "Warning: Destroying this structure will reduce the storage capacity below your current amounts, resulting in loss of resources.";
						}
					}
					gm.DrawTextCentered(new Rect(boxRect.xMin + 8,boxRect.yMin + 28, boxRect.width - 16, 96), line);
					if(GUI.Button(new Rect(boxRect.xMin + 42,boxRect.yMax - 38,140,24), "Deconstruct",gm.buttonStyle)) {
						DeConstruct(false);
					}
					if(GUI.Button(new Rect(boxRect.xMax - 182,boxRect.yMax - 38,140,24), "Cancel",gm.buttonStyle)) {
						confirmRemove = false;
					}
				}
				else {
					boxRect = new Rect(Screen.width * pt.x + 20,Screen.height - Screen.height * pt.y,320,146);
					if(boxRect.Contains(Event.current.mousePosition)) gm.mouseInGUI = true;
					if(!AManager<Options>.getInstance().toggleOptions[10]) GUI.Box(boxRect,string.Empty,gm.boxBGStyle);
					GUI.Box(boxRect,structureName,gm.windowStyle);
					if(tag == "Wagon") {
						line = "The wagon provides " + storageAmount + " mass for all storage types.";
					}
					else {
						line = "Current Storage: " + AManager<ResourceManager>.getInstance().currentStored[storageIndex] + "/" + AManager<CraftingManager>.getInstance().GetStorageCap(storageIndex) + " \n" +
						structureName + " provides " + storageAmount + ".";
					}
					gm.DrawTextCentered(new Rect(boxRect.xMin + 8,boxRect.yMin + 28, boxRect.width - 16, 48), line);
					if(GUI.Button(new Rect(boxRect.xMin + 20,boxRect.yMax - 38,boxRect.width - 40,24), "Deconstruct " + tag,gm.buttonStyle)) {
						confirmRemove = true;
					}
				}
			}
			else if(tag == "Ballista") {
				GetComponent<Ballista>().GUIwindow();
			}
			else if(tag == "Bed") {
				// Bed ownership page. Height depends on mode: 90 with none set, 184 for free or
				// owned, 376 for the profession grid, plus 96 while the owner list is open.
				if(ownershipGUI) {
					int height = 90;
					if(bedFree) height = 184;
					if(bedAssigned) height = 376;
					if(bedOwned) {
						height = 184;
						if(listUnitsGUI) height += 96;
					}
					boxRect = new Rect(Screen.width * pt.x + 20,Screen.height - Screen.height * pt.y,276, height);
					if(boxRect.Contains(Event.current.mousePosition)) gm.mouseInGUI = true;
					if(!AManager<Options>.getInstance().toggleOptions[10]) GUI.Box(boxRect,string.Empty,gm.boxBGStyle);
					GUI.Box(boxRect,givenName + " - " + structureName,gm.windowStyle);
					// Invisible buttons over the toggles make the three modes exclusive. The
					// toggles' own return values are ignored, so they only display state.
					if(GUI.Button(new Rect(boxRect.xMin + 18,boxRect.yMin + 30,250,24), string.Empty,gm.hiddenButtonStyle)) {
						bedFree = true;
						bedAssigned = false;
						bedOwned = false;
					}
					if(GUI.Button(new Rect(boxRect.xMin + 18,boxRect.yMin + 30 + 24,250,24),string.Empty,gm.hiddenButtonStyle)) {
						bedFree = false;
						bedAssigned = true;
						bedOwned = false;
					}
					if(GUI.Button(new Rect(boxRect.xMin + 18,boxRect.yMin + 30 + 24 + 24,250,24), string.Empty,gm.hiddenButtonStyle)) {
						bedFree = false;
						bedAssigned = false;
						bedOwned = true;
					}
					GUI.Toggle(new Rect(boxRect.xMin + 18,boxRect.yMin + 30,250,24),bedFree,"Free for anyone to use.");
					GUI.Toggle(new Rect(boxRect.xMin + 18,boxRect.yMin + 30 + 24,250,24),bedAssigned,"Assigned to profession.");
					GUI.Toggle(new Rect(boxRect.xMin + 18,boxRect.yMin + 30 + 24 + 24,250,24),bedOwned,"Owned by unit.");
					GUI.Box(new Rect(boxRect.xMin + 8,boxRect.yMin + 118,boxRect.width - 16,24), "Details:",gm.boxStyle);
					if(bedFree) GUI.Label(new Rect(boxRect.xMin + 18,boxRect.yMin + 118 + 30,boxRect.width - 36,24),"Bed can be used by anyone.",gm.textStyle);
					if(bedAssigned) {
						GUI.Label(new Rect(boxRect.xMin + 18,boxRect.yMin + 118 + 30,boxRect.width - 36,24), "Limit use to:",gm.textStyle);
						adventurer = GUI.Toggle(new Rect(boxRect.xMin + 12,boxRect.yMin + 118 + 30 + 24, 134,24),adventurer, "Adventurer");
						archer = GUI.Toggle(new Rect(boxRect.xMin + 12 + 138,boxRect.yMin + 118 + 30 + 24, 134,24),archer, "Archer");
						blacksmith = GUI.Toggle(new Rect(boxRect.xMin + 12,boxRect.yMin + 118 + 30 + 48, 134,24),blacksmith, "Blacksmith");
						builder = GUI.Toggle(new Rect(boxRect.xMin + 12 + 138,boxRect.yMin + 118 + 30 + 48, 134,24),builder, "Builder");
						carpenter = GUI.Toggle(new Rect(boxRect.xMin + 12,boxRect.yMin + 118 + 30 + 72, 134,24),carpenter, "Carpenter");
						fisherman = GUI.Toggle(new Rect(boxRect.xMin + 12 + 138,boxRect.yMin + 118 + 30 + 72, 134,24),fisherman, "Fisherman");
						engineer = GUI.Toggle(new Rect(boxRect.xMin + 12,boxRect.yMin + 118 + 30 + 96, 134,24),engineer, "Engineer");
						farmer = GUI.Toggle(new Rect(boxRect.xMin + 12 + 138,boxRect.yMin + 118 + 30 + 96, 134,24),farmer, "Farmer");
						forager = GUI.Toggle(new Rect(boxRect.xMin + 12,boxRect.yMin + 118 + 30 + 120, 134,24),forager, "Forager");
						infantry = GUI.Toggle(new Rect(boxRect.xMin + 12 + 138,boxRect.yMin + 118 + 30 + 120, 134,24),infantry, "Infantry");
						miner = GUI.Toggle(new Rect(boxRect.xMin + 12,boxRect.yMin + 118 + 30 + 144, 134,24),miner, "Miner");
						herder = GUI.Toggle(new Rect(boxRect.xMin + 12 + 138,boxRect.yMin + 118 + 30 + 144, 134,24),herder, "Herder");
						stonemason = GUI.Toggle(new Rect(boxRect.xMin + 12,boxRect.yMin + 118 + 30 + 168, 134,24),stonemason, "Stone Mason");
						tailor = GUI.Toggle(new Rect(boxRect.xMin + 12 + 138,boxRect.yMin + 118 + 30 + 168, 134,24),tailor, "Tailor");
						trader = GUI.Toggle(new Rect(boxRect.xMin + 12,boxRect.yMin + 118 + 30 + 192, 134,24),trader, "Trader");
						woodchopper = GUI.Toggle(new Rect(boxRect.xMin + 12 + 138,boxRect.yMin + 118 + 30 + 192, 134,24),woodchopper, "Wood Chopper");
					}
					if(bedOwned) {
						GUI.Label(new Rect(boxRect.xMin + 12,boxRect.yMin + 118 + 34,100,24), "Owner:",gm.textStyle);
						int step2 = 0;
						if(listUnitsGUI) {
							Rect userListRect = new Rect(boxRect.xMin + 80, boxRect.yMin + 118 + 30,180,120);
							if(boxRect.Contains(Event.current.mousePosition)) gm.mouseInGUI = true;
							if(!AManager<Options>.getInstance().toggleOptions[10]) GUI.Box(userListRect,string.Empty,gm.boxBGStyle);
							GUI.Box(userListRect,string.Empty,gm.boxStyle);
							// Scroll content is 24 pixels per live unit. Only living units are
							// listed, and clicking a row stores its unitName into ownerName and
							// closes the list.
							Rect scrollRect = new Rect(0,0, 164, AManager<UnitManager>.getInstance().LiveUnitCount() * 24);
							scrollPosition = GUI.BeginScrollView(userListRect, scrollPosition, scrollRect);
							for(int i = 0; i < AManager<UnitManager>.getInstance().playerUnits.Count; i++) {
								if(AManager<UnitManager>.getInstance().playerUnits[i].isAlive()) {
									if(GUI.Button(new Rect(0,step2 * 24,200,24), new GUIContent(string.Empty,"unitname tooltip/" + i),gm.blankButtonStyle)) {
										listUnitsGUI = false;
										ownerName = AManager<UnitManager>.getInstance().playerUnits[i].unitName;
									}
									GUI.Label(new Rect(4,4 + step2 * 24,200,24), AManager<UnitManager>.getInstance().playerUnits[i].unitName,gm.textStyle);
									step2++;
								}
							}
							GUI.EndScrollView();
						}
						else {
							// An empty ownerName shows Choose Owner.
							if(GUI.Button(new Rect(boxRect.xMin + 80,boxRect.yMin + 118 + 30,180,24), ownerName == string.Empty ? "Choose Owner" : ownerName,gm.buttonStyle)) {
								scrollPosition = Vector2.zero;
								listUnitsGUI = true;
							}
						}
					}
				}
				else if(renameGUI) {
					boxRect = new Rect(Screen.width * pt.x + 20,Screen.height - Screen.height * pt.y,276, 126);
					if(boxRect.Contains(Event.current.mousePosition)) gm.mouseInGUI = true;
					if(!AManager<Options>.getInstance().toggleOptions[10]) GUI.Box(boxRect,string.Empty,gm.boxBGStyle);
					GUI.Box(boxRect,givenName + " - " + structureName,gm.windowStyle);
					// Names are capped at 18 characters, and givenName changes only on Confirm.
					tempName = GUI.TextField(new Rect(boxRect.xMin + 40,boxRect.yMin + 31,189,24),tempName, 18);
					if(GUI.Button(new Rect(boxRect.xMin + 36,boxRect.yMin + 60,90,24), "Confirm",gm.buttonStyle)) {
						renameGUI = false;
						givenName = tempName;
					}
					if(GUI.Button(new Rect(boxRect.xMin + 150,boxRect.yMin + 60,90,24), "Cancel",gm.buttonStyle)) {
						renameGUI = false;
					}
				}
				else if(confirmRemove) {
					boxRect = new Rect(Screen.width * pt.x + 20,Screen.height - Screen.height * pt.y,276, 126);
					if(boxRect.Contains(Event.current.mousePosition)) gm.mouseInGUI = true;
					if(!AManager<Options>.getInstance().toggleOptions[10]) GUI.Box(boxRect,string.Empty,gm.boxBGStyle);
					GUI.Box(boxRect,givenName + " - " + structureName,gm.windowStyle);
					GUI.Label(new Rect(boxRect.xMin + 12,boxRect.yMin + 30,boxRect.width - 12,24),"Deconstruct? Are you sure?",gm.centeredTextStyle);
					if(GUI.Button(new Rect(boxRect.xMin + 36,boxRect.yMin + 60,90,24), "Confirm",gm.buttonStyle)) {
						confirmRemove = false;
						DeConstruct(false);
					}
					if(GUI.Button(new Rect(boxRect.xMin + 150,boxRect.yMin + 60,90,24), "Cancel",gm.buttonStyle)) {
						confirmRemove = false;
					}
				}
				else {
					boxRect = new Rect(Screen.width * pt.x + 20,Screen.height - Screen.height * pt.y,276, 126);
					if(boxRect.Contains(Event.current.mousePosition)) gm.mouseInGUI = true;
					if(!AManager<Options>.getInstance().toggleOptions[10]) GUI.Box(boxRect,string.Empty,gm.boxBGStyle);
					GUI.Box(boxRect,givenName + " - " + structureName,gm.windowStyle);
					if(GUI.Button(new Rect(boxRect.xMin + 40,boxRect.yMax - (92),189,24), "Ownership",gm.buttonStyle)) ownershipGUI = true;
					if(GUI.Button(new Rect(boxRect.xMin + 40,boxRect.yMax - (62),189,24),"Rename Bed",gm.buttonStyle)) {
						tempName = givenName;
						renameGUI = true;
					}
					if(GUI.Button(new Rect(boxRect.xMin + 40,boxRect.yMax - (32),189,24), "Deconstruct Bed",gm.buttonStyle)) {
						confirmRemove = true;
					}
				}
			}
			else if(tag == "Trough") {
				boxRect = new Rect(Screen.width * pt.x + 20,Screen.height - Screen.height * pt.y,276, 130);
				if(boxRect.Contains(Event.current.mousePosition)) gm.mouseInGUI = true;
				if(!AManager<Options>.getInstance().toggleOptions[10]) GUI.Box(boxRect,string.Empty,gm.boxBGStyle);
				GUI.Box(boxRect,givenName + " - " + structureName,gm.windowStyle);
				GUI.Box(new Rect(boxRect.xMin + 30,boxRect.yMin + 30,boxRect.width - 60, 20),string.Empty,gm.boxStyle);
				// The bar width scales with fuelLevel, so 0.5 fills half the inner width.
				GUI.DrawTexture(new Rect(boxRect.xMin + 32,boxRect.yMin + 32,(boxRect.width - 64) * fuelLevel,16),gm.progress, ScaleMode.ScaleAndCrop);
				if(renameGUI) {
					tempName = GUI.TextField(new Rect(boxRect.xMin + 40,boxRect.yMin + (30 + 31),189,24),tempName, 18);
					if(GUI.Button(new Rect(boxRect.xMin + 36,boxRect.yMin + (90),90,24), "Confirm",gm.buttonStyle)) {
						renameGUI = false;
						givenName = tempName;
					}
					if(GUI.Button(new Rect(boxRect.xMin + 150,boxRect.yMin + (90),90,24), "Cancel",gm.buttonStyle)) {
						renameGUI = false;
					}
				}
				else if(confirmRemove) {
					GUI.Label(new Rect(boxRect.xMin + 12,boxRect.yMin + (60),boxRect.width - 12,24),"Deconstruct? Are you sure?",gm.centeredTextStyle);
					if(GUI.Button(new Rect(boxRect.xMin + 36,boxRect.yMin + (90),90,24), "Confirm",gm.buttonStyle)) {
						confirmRemove = false;
						DeConstruct(false);
					}
					if(GUI.Button(new Rect(boxRect.xMin + 150,boxRect.yMin + (90),90,24), "Cancel",gm.buttonStyle)) {
						confirmRemove = false;
					}
				}
				else {
					if(GUI.Button(new Rect(boxRect.xMin + (20),boxRect.yMin + (61),229,24),"Deconstruct " + structureName,gm.buttonStyle)) {
						confirmRemove = true;
					}
					if(GUI.Button(new Rect(boxRect.xMin + (20),boxRect.yMin + (90),229,24),"Rename " + structureName,gm.buttonStyle)) {
						tempName = givenName;
						renameGUI = true;
					}
				}
			}
			else if(tag == "Forge") {
				boxRect = new Rect(Screen.width * pt.x + 20,Screen.height - Screen.height * pt.y,300, 240);
				if(boxRect.Contains(Event.current.mousePosition)) gm.mouseInGUI = true;
				if(!AManager<Options>.getInstance().toggleOptions[10]) GUI.Box(boxRect,string.Empty,gm.boxBGStyle);
				GUI.Box(boxRect,givenName + " - " + structureName,gm.windowStyle);
				GUI.Box(new Rect(boxRect.xMin + 30,boxRect.yMin + 30,boxRect.width - 60, 20),string.Empty,gm.boxStyle);
				GUI.DrawTexture(new Rect(boxRect.xMin + 32,boxRect.yMin + 32,(boxRect.width - 64) * fuelLevel,16),gm.progress, ScaleMode.ScaleAndCrop);
				GUI.Label(new Rect(boxRect.xMin,boxRect.yMin + 50,boxRect.width,24),"Choose fuel source:",gm.centeredTextStyle);
				if(coalFuel) {
					GUI.Box(new Rect(boxRect.xMin + 18,boxRect.yMin + 77,128,36),string.Empty,gm.boxStyle);
				}
				else if(woodFuel) {
					GUI.Box(new Rect(boxRect.xMin + 154,boxRect.yMin + 77,128,36),string.Empty,gm.boxStyle);
				}
				// Choosing a fuel refuels at once only when the level is 0.1 or less; otherwise
				// the new choice applies at the next Refuel.
				if(GUI.Button(new Rect(boxRect.xMin + 18,boxRect.yMin + 77, 128, 36), string.Empty, gm.blankButtonStyle)) {
					coalFuel = true;
					woodFuel = false;
					if(fuelLevel <= 0.1f) Refuel(false);
				}
				GUI.DrawTexture(new Rect(boxRect.xMin + 18,boxRect.yMin + 77, 64,64),AManager<ResourceManager>.getInstance().resourceObjects[9].GetComponent<Resource>().tile);
				GUI.Label(new Rect(boxRect.xMin + 60,boxRect.yMin + 86, 84,24),"Coal   " + AManager<ResourceManager>.getInstance().materials[9],gm.textStyle);
				if(GUI.Button(new Rect(boxRect.xMin + 154,boxRect.yMin + 77, 128, 36), string.Empty, gm.blankButtonStyle)) {
					coalFuel = false;
					woodFuel = true;
					if(fuelLevel <= 0.1f) Refuel(false);
				}
				GUI.DrawTexture(new Rect(boxRect.xMin + 154,boxRect.yMin + 77, 64,64),AManager<ResourceManager>.getInstance().resourceObjects[2].GetComponent<Resource>().tile);
				GUI.Label(new Rect(boxRect.xMin + 196,boxRect.yMin + 86, 84,24),"Wood  " + AManager<ResourceManager>.getInstance().materials[2],gm.textStyle);
				// Per-profession use permissions for the forge.
				blacksmith = GUI.Toggle(new Rect(boxRect.xMin + 16,boxRect.yMin + 120,300,24), blacksmith, "Allow use by Blacksmith.");
				stonemason = GUI.Toggle(new Rect(boxRect.xMin + 16,boxRect.yMin + 120 + 24,300,24), stonemason, "Allow use by Stonemason.");
				if(renameGUI) {
					tempName = GUI.TextField(new Rect(boxRect.xMin + 54,boxRect.yMin + 175,189,24),tempName, 18);
					if(GUI.Button(new Rect(boxRect.xMin + 46,boxRect.yMin + 204,90,24), "Confirm",gm.buttonStyle)) {
						renameGUI = false;
						givenName = tempName;
					}
					if(GUI.Button(new Rect(boxRect.xMin + 160,boxRect.yMin + 204,90,24), "Cancel",gm.buttonStyle)) {
						renameGUI = false;
					}
				}
				else if(confirmRemove) {
					GUI.Label(new Rect(boxRect.xMin + 12,boxRect.yMin + 170,boxRect.width - 12,24),"Deconstruct? Are you sure?",gm.centeredTextStyle);
					if(GUI.Button(new Rect(boxRect.xMin + 46,boxRect.yMin + 204,90,24), "Confirm",gm.buttonStyle)) {
						confirmRemove = false;
						DeConstruct(false);
					}
					if(GUI.Button(new Rect(boxRect.xMin + 164,boxRect.yMin + 204,90,24), "Cancel",gm.buttonStyle)) {
						confirmRemove = false;
					}
				}
				else {
					if(GUI.Button(new Rect(boxRect.xMin + 50,boxRect.yMin + 175,196,24),"Deconstruct Forge",gm.buttonStyle)) {
						confirmRemove = true;
					}
					if(GUI.Button(new Rect(boxRect.xMin + 50,boxRect.yMin + 204,196,24),"Rename Forge",gm.buttonStyle)) {
						tempName = givenName;
						renameGUI = true;
					}
				}
			}
			else if(tag == "GoblinFire") {
				// Goblin fires have no window; selecting one clears the selection.
				AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().selectedObject = null;
			}
			else if(tag == "Camp Fire" || tag == "Campfire") {
				boxRect = new Rect(Screen.width * pt.x + 20,Screen.height - Screen.height * pt.y,206, 110);
				if(boxRect.Contains(Event.current.mousePosition)) gm.mouseInGUI = true;
				if(!AManager<Options>.getInstance().toggleOptions[10]) GUI.Box(boxRect,string.Empty,gm.boxBGStyle);
				GUI.Box(boxRect,"Campfire",gm.windowStyle);
				// The label shows current wood stock. Adding needs at least 2: it resets fire to
				// 5, relights, spends 2 wood and deselects. With fewer than 2 the click does
				// nothing.
				if(GUI.Button(new Rect(boxRect.xMin + 16,boxRect.yMin + 36,180,24),"Add 2 Logs (" + AManager<ResourceManager>.getInstance().materials[2] + ")",gm.buttonStyle)) {
					if((AManager<ResourceManager>.getInstance().materials[2] >= 2)) {
						fire = 5;
						transform.Find("Point light").light.enabled = true;
						transform.Find("Point light").light.range = 12;
						transform.Find("FIRE").particleSystem.Play();
						audio.Play();
						AManager<ResourceManager>.getInstance().ReduceResource(2,2, true);
						gm.AddTextLine("2 wood logs have been added to the campfire.", transform, false);
						AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().selectedObject = null;
					}
				}
				// Campfires are removed without a confirmation step.
				if(GUI.Button(new Rect(boxRect.xMin + 16,boxRect.yMin + 70,180,24),"Remove Campfire",gm.buttonStyle)) {
					DeConstruct(false);
					AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().selectedObject = null;
					confirmRemove = false;
				}
			}
			else if(tag == "Lamp Post") {
				boxRect = new Rect(Screen.width * pt.x + 20,Screen.height - Screen.height * pt.y,276, 120);
				if(boxRect.Contains(Event.current.mousePosition)) gm.mouseInGUI = true;
				if(!AManager<Options>.getInstance().toggleOptions[10]) GUI.Box(boxRect,string.Empty,gm.boxBGStyle);
				GUI.Box(boxRect,structureName,gm.windowStyle);
				if(confirmRemove) {
					GUI.Label(new Rect(boxRect.xMin + 12,boxRect.yMin + 30,boxRect.width - 12,24),"Deconstruct? Are you sure?",gm.centeredTextStyle);
					if(GUI.Button(new Rect(boxRect.xMin + 36,boxRect.yMin + 60,90,24), "Confirm",gm.buttonStyle)) {
						confirmRemove = false;
						DeConstruct(false);
					}
					if(GUI.Button(new Rect(boxRect.xMin + 150,boxRect.yMin + 60,90,24), "Cancel",gm.buttonStyle)) {
						confirmRemove = false;
					}
				}
				else {
					// Hidden buttons make lit and unlit exclusive: pressing one flips it and
					// clears the other. With both off, LampLight falls back to the hour-based
					// schedule.
					if(GUI.Button(new Rect(boxRect.xMin + 18,boxRect.yMin + 30,250,24), string.Empty,gm.hiddenButtonStyle)) {
						stonemason = !stonemason;
						blacksmith = false;
					}
					if(GUI.Button(new Rect(boxRect.xMin + 18,boxRect.yMin + 30 + 24,250,24),string.Empty,gm.hiddenButtonStyle)) {
						stonemason = false;
						blacksmith = !blacksmith;
					}
					GUI.Toggle(new Rect(boxRect.xMin + 18,boxRect.yMin + 30,250,24),stonemason, "Keep lamp post lit.");
					GUI.Toggle(new Rect(boxRect.xMin + 18,boxRect.yMin + 30 + 24,250,24),blacksmith, "Keep lamp post unlit.");
					if(GUI.Button(new Rect(boxRect.xMin + 40,boxRect.yMin + 30 + 54,189,24), "Deconstruct Post",gm.buttonStyle)) {
						confirmRemove = true;
					}
				}
			}
			else if(tag == "ArcherTarget" || tag == "Dummy") {
				boxRect = new Rect(Screen.width * pt.x + 20,Screen.height - Screen.height * pt.y,276, 96);
				if(boxRect.Contains(Event.current.mousePosition)) gm.mouseInGUI = true;
				if(!AManager<Options>.getInstance().toggleOptions[10]) GUI.Box(boxRect,string.Empty,gm.boxBGStyle);
				GUI.Box(boxRect,structureName,gm.windowStyle);
				if(confirmRemove) {
					GUI.Label(new Rect(boxRect.xMin + 12,boxRect.yMin + 30,boxRect.width - 12,24),"Deconstruct? Are you sure?",gm.centeredTextStyle);
					if(GUI.Button(new Rect(boxRect.xMin + 36,boxRect.yMin + 60,90,24), "Confirm",gm.buttonStyle)) {
						confirmRemove = false;
						DeConstruct(false);
					}
					if(GUI.Button(new Rect(boxRect.xMin + 150,boxRect.yMin + 60,90,24), "Cancel",gm.buttonStyle)) {
						confirmRemove = false;
					}
				}
				else {
					// stonemason here is the rebuild flag that TakeDamage passes to DeConstruct.
					stonemason = GUI.Toggle(new Rect(boxRect.xMin + 16,boxRect.yMin + 32,300,24), stonemason, "Set to rebuild once broken.");
					if(GUI.Button(new Rect(boxRect.xMin + 40,boxRect.yMin + 60,189,24), "Deconstruct",gm.buttonStyle)) {
						confirmRemove = true;
					}
				}
			}
			else {
				// Default page for any other built tag: rename, or deconstruct with confirmation.
				boxRect = new Rect(Screen.width * pt.x + 20,Screen.height - Screen.height * pt.y,276, 96);
				if(boxRect.Contains(Event.current.mousePosition)) gm.mouseInGUI = true;
				if(!AManager<Options>.getInstance().toggleOptions[10]) GUI.Box(boxRect,string.Empty,gm.boxBGStyle);
				GUI.Box(boxRect,givenName + " - " + structureName,gm.windowStyle);
				if(renameGUI) {
					tempName = GUI.TextField(new Rect(boxRect.xMin + 40,boxRect.yMin + 31,189,24),tempName, 18);
					if(GUI.Button(new Rect(boxRect.xMin + 36,boxRect.yMin + 60,90,24), "Confirm",gm.buttonStyle)) {
						renameGUI = false;
						givenName = tempName;
					}
					if(GUI.Button(new Rect(boxRect.xMin + 150,boxRect.yMin + 60,90,24), "Cancel",gm.buttonStyle)) {
						renameGUI = false;
					}
				}
				else if(confirmRemove) {
					GUI.Label(new Rect(boxRect.xMin + 12,boxRect.yMin + 30,boxRect.width - 12,24),"Deconstruct? Are you sure?",gm.centeredTextStyle);
					if(GUI.Button(new Rect(boxRect.xMin + 36,boxRect.yMin + 60,90,24), "Confirm",gm.buttonStyle)) {
						confirmRemove = false;
						DeConstruct(false);
					}
					if(GUI.Button(new Rect(boxRect.xMin + 150,boxRect.yMin + 60,90,24), "Cancel",gm.buttonStyle)) {
						confirmRemove = false;
					}
				}
				else {
					if(GUI.Button(new Rect(boxRect.xMin + (20),boxRect.yMin + (31),229,24),"Deconstruct " + structureName,gm.buttonStyle)) {
						confirmRemove = true;
					}
					if(GUI.Button(new Rect(boxRect.xMin + (20),boxRect.yMin + (60),229,24),"Rename " + structureName,gm.buttonStyle)) {
						tempName = givenName;
						renameGUI = true;
					}
				}
			}
		}
	}

}
