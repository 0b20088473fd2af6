/*
 * Runs one animal as a per-frame state machine keyed on the action string, with Update choosing
 * between unconscious, waiting, AI and death handling. PerformAI counts AIStep down and, when
 * idle, either sends a hungry domesticated animal along a planned path to a nearby trough
 * (LookForTrough, then PathFindingWalk) or tries a one-block random step (RandomMovement, then
 * Walk). Movement code calls FixPosition after steps to refresh currentChunk and currentBlock, and
 * the walkability and pathfinding queries read those two fields. The class also builds a save
 * string, takes damage and arrow hits, and draws a herding and slaughter window.
 */
using UnityEngine;
using System.Collections.Generic;
using Timber_and_Stone;

public class WildFauna : MonoBehaviour, IGUIWindow, IDamageable {  
	/// <summary>
	/// World size of one block, copied from ChunkManager in Init. Every step offset is scaled by it
	/// to get a world target.
	/// </summary>
	public float voxelSize;
	/// <summary>
	/// Countdown in seconds-like units until the next idle decision. PerformAI lowers it by 1.2 per
	/// second and refills it after each random move.
	/// </summary>
	public float AIStep;
	/// <summary>
	/// Current state. The values the code checks are "idle", "walking", "charging", "waiting",
	/// "unconscious" and "dead".
	/// </summary>
	public string action;
	public string animalType;
	/// <summary>
	/// World position that ends the current one-block step. Walk, Charge and PathFindingWalk
	/// compare the transform against it on the axis being travelled.
	/// </summary>
	public Vector3 walkToPosition;
	/// <summary>
	/// Block-unit direction of a random step. It has at most one horizontal axis, plus a vertical
	/// part when the step climbs or drops a block.
	/// </summary>
	public Vector3 walkingDirection;
	/// <summary>
	/// Chunk and block under the animal, as last set by FixPosition. Pathfinding offsets are
	/// relative to currentBlock within currentChunk.
	/// </summary>
	public Vector3 currentChunk;
	public Vector3 currentBlock;
	/// <summary>
	/// Height that downward Pick rays start from, used to drop the animal onto the ground surface.
	/// </summary>
	public float topHeight;
	public float walkSpeed;
	public float chargeSpeed;
	/// <summary>
	/// Upper bound for the random roll in RandomMovement. Rolls above 8 stay idle, so a larger
	/// value makes the animal move less often.
	/// </summary>
	public int moveFrequency;
	public bool beingGathered;
	public bool domesticated;
	public bool taggedDomesticated;
	public bool onFire;
	public Transform mainBone;
	public Transform unitToFollow;
	/// <summary>
	/// Path as block offsets, one per step, stored in reverse: the element at Count-1 is the next
	/// step, and walkers remove it once they pass its target.
	/// </summary>
	public List < Vector3 > path;
	public Transform troughObject;
	public float resourceCounter;
	public float resourceCounter2;
	public float resourceCounter3;
	/// <summary>
	/// Food level. Eating at a trough adds 0.4 to 0.7, CheckHunger removes 0.05 per call, and
	/// PerformAI looks for a trough below 0.4.
	/// </summary>
	public float hunger;
	public bool slaughter;
	public bool dead;
	public int herderUnpathable;
	public float waiting;
	/// <summary>
	/// Seconds since the last gather check. It is reset every 60 seconds.
	/// </summary>
	public float checkCounter;
	/// <summary>
	/// Value of beingGathered at the previous 60-second check. A flag that is still set at two
	/// checks in a row is cleared, so a flag that is never renewed lasts between 60 and 120
	/// seconds.
	/// </summary>
	public bool lastGathered;
	
	public void Init(bool load){
		action = "idle";
		voxelSize = AManager<ChunkManager>.getInstance().voxelSize;
		
		// Random.Range with int arguments excludes the upper bound, so the first decision comes
		// after 1, 2 or 3 units, which at 1.2 per second is about 0.8 to 2.5 seconds. Staggering
		// this keeps animals from deciding in the same frame.
		int aiStep = Random.Range(1,4);
		AIStep = aiStep;
		
		// A fresh spawn is dropped onto the ground: it casts down from topHeight and sits half a
		// voxel above the hit block. Loaded animals keep their saved height.
		if(!load){
			Vector3[] positions = AManager<ChunkManager>.getInstance().Pick(new Vector3(transform.position.x,topHeight,transform.position.z),Vector3.down,false);
			transform.position = new Vector3(transform.position.x,AManager<ChunkManager>.getInstance().GetWorldPosition(positions[0], positions[1]).y + voxelSize/2,transform.position.z);
		}
		
		// Snapping here fills currentChunk and currentBlock before the first AI query uses them.
		FixPosition();
	}
	
	void Update () {
		// The action string and the dead flag are synced both ways, because TakeDamage sets only
		// the flag and OnTriggerEnter sets only the action.
		if(action == "dead") dead = true;
		if(dead) action = "dead";
		
		checkCounter += Time.deltaTime;
		if(checkCounter > 60){
			// lastGathered is assigned after the possible clear, so a cleared flag starts a new
			// two-check window.
			if(beingGathered && lastGathered){
				beingGathered = false;
			}
			
			lastGathered = beingGathered;
			checkCounter = 0;
		}
		
		// Unconscious animals drop their trough target and path and skip everything after this
		// point, including resource growth.
		if(action == "unconscious") {
			troughObject = null;
			path.Clear();
			return;
		}
		// Waiting also returns early, so a waiting animal neither gains resources nor runs AI
		// until the countdown ends.
		if(action == "waiting"){
			animation.CrossFade("idle",0.1f);
			waiting -= 1 * Time.deltaTime;
			if(waiting < 0){
				waiting = 0;
				action = "idle";
			}
			return;
		}
	
		if(domesticated)
			IncrementResources();
		
		if(action != "dead")
			PerformAI();
		else
			Dead();
	}
		
	void PerformAI(){		
		AIStep -= 1.2f* Time.deltaTime;
		// Decisions are only made while idle. A walking or charging animal keeps its negative
		// AIStep until it becomes idle again, and then decides in that same frame.
		if(AIStep < 0 && action == "idle"){
			if(domesticated && hunger < 0.4f){
				LookForTrough();
				Debug.Log(troughObject + "  " + name + "  " + hunger);
				// After a trough path is found, this returns without refilling AIStep or running
				// the movement dispatch this frame. Walking starts next frame through
				// PathFindingWalk.
				if(troughObject != null) return;
			}
			RandomMovement();
			// The int overload returns 2 or 3.
			int timer = Random.Range(2,4);
			AIStep = timer;
		}
		
		// The presence of a trough target selects the path walker. Without one, "walking" means a
		// single random step handled by Walk.
		if(action == "walking" && troughObject != null){
			PathFindingWalk();
		}
		else if(action == "walking")
			Walk();	
		else if(action == "idle")
			animation.CrossFade("idle",0.1f);
		
		if(action == "charging"){
			// Charge only reacts when this forward vector equals one of the four axis vectors
			// exactly. Any other facing leaves the animal charging in place.
			walkingDirection = transform.forward;
			Charge();
		}
	}
	
	public void LookForTrough(){
		// Only troughs within 3 world units are considered. They must be built and have fuel above
		// zero.
		Collider[] hitColliders = Physics.OverlapSphere(transform.position, 3f);
		// Every matching trough is tried in turn, so the last one processed decides the final
		// troughObject and path.
		foreach(Collider hit in hitColliders){
			if(hit.transform.tag == "Trough" && hit.GetComponent<BuildStructure>().isBuilt && hit.GetComponent<BuildStructure>().fuelLevel > 0){
				Debug.Log("1");
				// The animal is snapped first, because the working-position query and the path
				// search both start from currentChunk and currentBlock.
				FixPosition();
				if(hit.GetComponent<BuildStructure>().GetWorkingPositions(Coordinate.FromChunkBlock(currentChunk,currentBlock)) != null){
					Debug.Log("2");
					Vector3[] chunkblock = hit.GetComponent<BuildStructure>().GetWorkingPositions(Coordinate.FromChunkBlock(currentChunk,currentBlock));
					Coordinate cord = Coordinate.FromChunkBlock(chunkblock[0],chunkblock[1]);
					Debug.Log(cord.world);
					PathFinderPath path = AManager<ChunkManager>.getInstance().PathFinding(currentChunk,currentBlock,cord.chunk,cord.block,false,false,false);
					if(path.pathFound){
						Debug.Log("3");
						troughObject = hit.transform;
						this.path = path.path;
						action = "walking";
						// The next step is the last element of the path, so the first walk target
						// is one scaled offset from the current position.
						if(this.path.Count > 0)
							walkToPosition = transform.position + voxelSize*this.path[path.path.Count-1];
					}
					else{
						Debug.Log("4");
						troughObject = null;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Rates are per second. For a chicken, resourceCounter reaches 1 after 10000 seconds and
	/// resourceCounter2 after 1000 seconds. A sheep needs 20000 seconds. Animals with any other tag
	/// keep their counters unchanged.
	/// </summary>
	public void IncrementResources(){
		if(transform.tag == "Chicken"){
			resourceCounter += 0.0001f*Time.deltaTime; 
			resourceCounter2+= 0.001f*Time.deltaTime; 
			resourceCounter3 = 0;
		}
		else if(transform.tag == "Sheep"){
			resourceCounter += 0.00005f*Time.deltaTime;
			resourceCounter2 = 0;
			resourceCounter3 = 0;
		}
		else if(transform.tag == "Boar"){
			resourceCounter += 0.0001f*Time.deltaTime;
			resourceCounter2 = 0;
			resourceCounter3 = 0;
		}		
	}
	
	void FollowUnit(){
		if(action == "walking"){
			PathFindingWalk();
		}
		else if(action == "idle"){
			animation.CrossFade("idle",0.1f);
		
			if(Vector3.Distance(transform.position,unitToFollow.transform.position) > 0.8f){
				Vector3 position = new Vector3(unitToFollow.position.x + Random.Range(-0.2f,0.4f),unitToFollow.position.y+0.4f,unitToFollow.position.z + Random.Range(-0.2f,0.4f));
				Vector3[] targetPos = AManager<ChunkManager>.getInstance().Pick(position,Vector3.down,false);
				
				if(FindPath(targetPos[0]+ Vector3.up,targetPos[1])){
					FixPosition();
					action = "walking";
					CheckNextBlockInPath();
				}
				else{
					if(AManager<ChunkManager>.getInstance().WalkableBlock(targetPos[0]+ Vector3.up,targetPos[1],Vector3.zero,false,true,false,false) != -1){
						herderUnpathable++;
						if(herderUnpathable > 3){
							domesticated = false;
							taggedDomesticated = false;
							unitToFollow = null;
							path.Clear();
							Debug.Log(transform.tag + " no longer being herded.");
							return;
						}
					
						Wait(3);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Update counts waiting down in real seconds and returns the animal to idle at zero. Any path
	/// and trough target stay in place meanwhile.
	/// </summary>
	public void Wait(float timeInSeconds){
		action = "waiting";
		waiting = timeInSeconds;
	}
	
	void RandomMovement(){
		// The vertical part of the previous step is removed first, because rolls 4 to 8 reuse the
		// old horizontal direction. If that direction is zero, Walk then sets idle straight away.
		walkingDirection.y = 0;
		int moveOrNot = Random.Range(0,moveFrequency);
		if(moveOrNot > 8){
			action = "idle";
		}
		else{
			if(moveOrNot == 0) walkingDirection = Vector3.back;
			else if(moveOrNot == 1) walkingDirection = Vector3.forward;
			else if(moveOrNot == 2) walkingDirection = Vector3.left;
			else if(moveOrNot == 3) walkingDirection = Vector3.right;
			FixPosition();
			
			// By the checks below, -1 means the step is blocked, 1 means climbing one block and 2
			// means dropping one block. Block ids 19 and -97 and blocks that are being worked are
			// also refused.
			int solidOrAir = AManager<ChunkManager>.getInstance().WalkableBlock(currentChunk,currentBlock,walkingDirection,false,true,false,false);	
			int blockAt = AManager<ChunkManager>.getInstance().GetBlockAtPosition(currentChunk,currentBlock,walkingDirection,false);
			
			if(solidOrAir == -1 || blockAt == 19 || blockAt == -97 || AManager<ChunkManager>.getInstance().BlockBeingWorked(currentChunk,currentBlock,walkingDirection)){
				action = "idle";
				walkingDirection = Vector3.zero;
			}
			else{
				if(solidOrAir == 1){
					walkingDirection += Vector3.up;
				}
				else if(solidOrAir == 2){
					walkingDirection += Vector3.down;
				}
				action = "walking";
				// For example, a step right that climbs gives walkingDirection (1,1,0), so the
				// target is one voxel right and one voxel up.
				walkToPosition = transform.position + voxelSize*walkingDirection;
			}
		}
	}
	
	void Charge(){
		// Each frame the animal is re-dropped onto the ground from topHeight, so its height
		// follows the terrain while charging.
		Vector3[] hit = AManager<ChunkManager>.getInstance().Pick(new Vector3(transform.position.x,topHeight,transform.position.z),Vector3.down,false);
		transform.position = new Vector3(transform.position.x,AManager<ChunkManager>.getInstance().GetWorldPosition(hit[0], hit[1]).y + voxelSize/2,transform.position.z);
	
		animation.CrossFade("charge",0.1f);
		if(walkingDirection == Vector3.right){
			// Once the animal passes its target on the charge axis, it picks a new target 1 or 2
			// voxels further on (int Random.Range(1,3)) and drops back to walking.
			if(walkToPosition.x < transform.position.x){
				walkToPosition = transform.position + voxelSize*(walkingDirection*Random.Range(1,3));
				action = "walking";
				AIStep = 2;
			}
			else{
				transform.LookAt(transform.position + Vector3.right);
				transform.Translate(Vector3.forward * Time.deltaTime * chargeSpeed);
			}			
		}
		else if(walkingDirection == Vector3.left){
			if(walkToPosition.x > transform.position.x){
				walkToPosition = transform.position + voxelSize*(walkingDirection*Random.Range(1,3));
				action = "walking";
				AIStep = 2;
			}
			else{
				transform.LookAt(transform.position + Vector3.left);
				transform.Translate(Vector3.forward * Time.deltaTime * chargeSpeed);
			}
		}
		else if(walkingDirection == Vector3.forward){
			if(walkToPosition.z < transform.position.z){
				walkToPosition = transform.position + voxelSize*(walkingDirection*Random.Range(1,3));
				action = "walking";
				AIStep = 2;
			}
			else{
				transform.LookAt(transform.position + Vector3.forward);
				transform.Translate(Vector3.forward * Time.deltaTime * chargeSpeed);
			}
		}
		else if(walkingDirection == Vector3.back){
			if(walkToPosition.z > transform.position.z){
				walkToPosition = transform.position + voxelSize*(walkingDirection*Random.Range(1,3));
				action = "walking";
			}
			else{				
				transform.LookAt(transform.position + Vector3.back);
				transform.Translate(Vector3.forward * Time.deltaTime * chargeSpeed);
			}
		}	
	}
	
	/// <summary>
	/// Moves along the stored path at walkSpeed, one offset at a time, and handles arrival when the
	/// path is empty.
	/// </summary>
	public void PathFindingWalk(){
		// An empty path means the animal has arrived. If it is within 0.5 units of a trough that
		// still has fuel, it eats: fuel drops by 0.15 (clamped at 0) and hunger rises by 0.4 to
		// 0.7. The trough target is then cleared and the animal goes idle.
		if(path.Count == 0){		
			//Check to see if it can eat stuff in the trough
			if(troughObject != null){
				Debug.Log(Vector3.Distance(transform.position,troughObject.position));
				if(Vector3.Distance(transform.position,troughObject.position) <= 0.5f && troughObject.GetComponent<BuildStructure>().fuelLevel > 0){
					LookAtIgnoreHeight(troughObject.transform.position);
					troughObject.GetComponent<BuildStructure>().fuelLevel -= 0.15f;
					if(troughObject.GetComponent<BuildStructure>().fuelLevel < 0) troughObject.GetComponent<BuildStructure>().fuelLevel = 0;
					hunger += Random.Range(0.4f,0.7f);
				}
			}
			troughObject = null;

			action = "idle";
			FixPosition();

			return;
		}

		animation.CrossFade("walk",0.1f);
		// The animal faces the next offset, ignoring height, and moves forward, so horizontal
		// travel follows the offset's direction.
		LookAtIgnoreHeight(transform.position + path[path.Count-1]);
		transform.Translate(Vector3.forward * Time.deltaTime * walkSpeed);

		bool newTarget = false;
		// A vertical step is done as a separate move that stops at walkToPosition.y, so the animal
		// cannot overshoot the new ground level.
		if(path[path.Count-1].y > 0){
			transform.Translate(Vector3.up * Time.deltaTime * walkSpeed);
			if(transform.position.y > walkToPosition.y) transform.position = new Vector3(transform.position.x,walkToPosition.y,transform.position.z); 				
		}
		else if(path[path.Count-1].y < 0){
			transform.Translate(Vector3.down * Time.deltaTime * walkSpeed);
			if(transform.position.y < walkToPosition.y) transform.position = new Vector3(transform.position.x,walkToPosition.y,transform.position.z); 				
		}

		// Per axis, a step is complete when the animal passes the target on that axis. The step is
		// popped, the axis is snapped to the target, and the next target is built from the new
		// current position, so any drift does not pile up across steps.
		if(path[path.Count-1].x > 0){
			if(transform.position.x > walkToPosition.x){
				path.RemoveAt(path.Count-1);				
				if(path.Count == 0){
					transform.position = new Vector3(walkToPosition.x,transform.position.y,transform.position.z);
					FixPosition();
					return;
				}	
				transform.position = new Vector3(walkToPosition.x,transform.position.y,transform.position.z);
				FixPosition();
				walkToPosition = transform.position + voxelSize*path[path.Count-1];	
				newTarget = true;
			}
		}
		if(path[path.Count-1].x < 0){
			if(transform.position.x < walkToPosition.x){
				path.RemoveAt(path.Count-1);
				if(path.Count == 0){
					transform.position = new Vector3(walkToPosition.x,transform.position.y,transform.position.z);
					FixPosition();
					return;
				}
				transform.position = new Vector3(walkToPosition.x,transform.position.y,transform.position.z);
				FixPosition();
				walkToPosition = transform.position + voxelSize*path[path.Count-1];
				newTarget = true;
			}
		}
				
		if(path[path.Count-1].z > 0){	
			if(transform.position.z > walkToPosition.z){
				path.RemoveAt(path.Count-1);
				if(path.Count == 0){
					transform.position = new Vector3(transform.position.x,transform.position.y,walkToPosition.z);										
					FixPosition();
					return;
				}
				transform.position = new Vector3(transform.position.x,transform.position.y,walkToPosition.z);
				FixPosition();				
				walkToPosition = transform.position + voxelSize*path[path.Count-1];	
				newTarget = true;
			}	
		}
		if(path[path.Count-1].z < 0){
			if(transform.position.z < walkToPosition.z){
				path.RemoveAt(path.Count-1);
				if(path.Count == 0){
					transform.position = new Vector3(transform.position.x,transform.position.y,walkToPosition.z);										
					FixPosition();		
					return;
				}
				transform.position = new Vector3(transform.position.x,transform.position.y,walkToPosition.z);
				FixPosition();				
				walkToPosition = transform.position + voxelSize*path[path.Count-1];	
				newTarget = true;
			}	
		}
		
		if(newTarget){ 
			CheckNextBlockInPath();	
							
			//Try to take it easy on the roads.
			if(AManager<ChunkManager>.getInstance().chunkArray[(int)currentChunk.x,(int)currentChunk.y-1,(int)currentChunk.z].blocks[(int)currentBlock.x,(int)currentBlock.y,(int)currentBlock.z].isRoad){
				if(Random.Range(0,5) == 1){
					if(AManager<ChunkManager>.getInstance().GetBlockAtPosition(currentChunk,currentBlock,Vector3.down,false) < 6)
						AManager<ChunkManager>.getInstance().AddBlock(currentChunk+Vector3.down,currentBlock,4,true,false);
				}
			}
		}	
	}
	
	/// <summary>
	/// Checks that the next stored step is still walkable. If it is not, the whole path is dropped
	/// and the animal goes idle. Either way the cached position is refreshed.
	/// </summary>
	public void CheckNextBlockInPath(){
		if(path.Count == 0){
			FixPosition();
			return;
		}
		int checkForSolid = AManager<ChunkManager>.getInstance().WalkableBlock(currentChunk,currentBlock,path[path.Count-1],false,false,false,false);
		if(checkForSolid == -1){						
			path.Clear();
			FixPosition();
			action = "idle";

		}
		else{
			FixPosition();
		}			
	}
	
	/// <summary>
	/// Runs an A* style search from the current block to a target chunk and block, fills path in
	/// reverse step order and sets the first walk target. It returns false if the target is
	/// unwalkable, the open list runs empty, or the search expands more than 2000 nodes.
	/// </summary>
	public bool FindPath(Vector3 targetChunk, Vector3 targetBlock){
		if(AManager<ChunkManager>.getInstance().WalkableBlock(targetChunk,targetBlock,Vector3.zero,false,true,false,false) == -1){
			return false;
		}

		if(targetBlock.y == 1){ //If we are targeting a slab, check the spot right above it.
			targetChunk.y += 1;
			targetBlock.y= 0;
		}
		List < Node > openList = new List < Node > ();
		List < Node > closedList = new List < Node > ();
		
		// Reaching the target cell needs no steps, so success is reported with an empty path. This
		// check runs after the slab adjustment.
		if(targetChunk == currentChunk && targetBlock == currentBlock){
			path.Clear();
			return true;
		}	

		// The target is rewritten as a block coordinate relative to the current chunk. For
		// example, block x 3 in the next chunk along x becomes 3 + chunkSize.x. Node positions are
		// offsets from currentBlock in the same frame.
		Vector3 wPos = targetBlock;
		wPos.x += (targetChunk.x - currentChunk.x)*AManager<ChunkManager>.getInstance().chunkSize.x;
		wPos.y += (targetChunk.y - currentChunk.y)*AManager<ChunkManager>.getInstance().chunkSize.y;
		wPos.z += (targetChunk.z - currentChunk.z)*AManager<ChunkManager>.getInstance().chunkSize.z;	
		
		Node currentNode = new Node();
		currentNode.parent = null;			
		openList.Add(currentNode);
		int tick = 0;
		
		while(openList.Count > 0){
			// The open list is fully re-sorted by fValue on every expansion, and the cheapest node
			// is taken from the front.
			openList.Sort (delegate(Node a, Node b) {
				return a.fValue.CompareTo(b.fValue);
			});
	
			currentNode = openList[0];
			openList.RemoveAt(0);
			closedList.Add(currentNode);

			AManager<ChunkManager>.getInstance().NodeList(currentChunk,currentBlock + currentNode.position,true);
			// There are eight neighbours: four straight and four diagonal. Every move costs 1 in
			// gValue, so diagonals cost the same as straight steps.
			for(int i = 0; i< 8;i++){
				Node adjNode = new Node();
				if(i == 0)
					adjNode.position = currentNode.position+Vector3.forward;
				else if(i == 1)
					adjNode.position = currentNode.position+Vector3.back;
				else if(i == 2)
					adjNode.position = currentNode.position+Vector3.left;
				else if(i == 3)
					adjNode.position = currentNode.position+Vector3.right;
				else if(i == 4)
					adjNode.position = currentNode.position + Vector3.right + Vector3.forward;
				else if(i == 5)
					adjNode.position = currentNode.position + Vector3.right + Vector3.back;
				else if(i == 6)
					adjNode.position = currentNode.position + Vector3.left + Vector3.forward;
				else if(i == 7)
					adjNode.position = currentNode.position + Vector3.left + Vector3.back;
		
				int checkForSolid = AManager<ChunkManager>.getInstance().WalkableBlock(currentChunk,currentBlock + currentNode.position,adjNode.position-currentNode.position,false,true,false,false);
				if(checkForSolid == -1){
					continue;
				}
				if(AManager<ChunkManager>.getInstance().GetBlockAtPosition(currentChunk,currentBlock + currentNode.position,adjNode.position-currentNode.position,false) == 19){
					continue;
				}
				if(checkForSolid == 1){
					adjNode.position += Vector3.up;
				}
				else if(checkForSolid == 2){
					adjNode.position += Vector3.down;
				}
				else if(checkForSolid < -100){
					adjNode.position += Vector3.down * (-(checkForSolid+101));
				}
				else if(checkForSolid > 100){
					adjNode.position += Vector3.up * (checkForSolid-100);
				}

				adjNode.gValue = currentNode.gValue + 1;
				adjNode.parent = currentNode;
				Vector3 wPos2 = currentBlock + adjNode.position;

				//heuristic determines the y value, so that animals go upstairs when the distance between the target and the block below it is the same
				//as the distance from the target and the block.
				adjNode.hValue += Vector3.Distance(wPos,wPos2);
				// Height difference to the target is charged 1.5 per block on top of the
				// straight-line distance.
				adjNode.hValue += Mathf.Abs(wPos.y-(currentBlock.y + adjNode.position.y)) * 1.5f;
				
				//Encourages animals to travel on roads when possible.
				if(AManager<ChunkManager>.getInstance().CheckForRoadBlock(currentChunk + Vector3.down,currentBlock,adjNode.position)){
					adjNode.hValue *= 0.8f;
				}
				
				//Discourages animals from travelling on cobblestone
				if(AManager<ChunkManager>.getInstance().GetBlockAtPosition(currentChunk + Vector3.down,currentBlock,adjNode.position,false) == 80){
					adjNode.hValue *= 1.1f;
				}
				
				// The heuristic is weighted four times as heavily as the cost so far, which
				// favours reaching the target quickly over finding the shortest route.
				adjNode.fValue = adjNode.gValue*0.5f+adjNode.hValue*2;
				
				// The goal test happens when a neighbour is generated, not when it is taken from
				// the open list, so the search stops on the first neighbour that lands on the
				// target cell.
				if(wPos2 == wPos){
					// While F5 is held, open nodes are drawn as blue crosses and closed nodes as
					// red crosses for 15 seconds.
					if (Input.GetKey (KeyCode.F5)) {
						Debug.Log("Path Found!  " + openList.Count + " Open Nodes.  " + closedList.Count + " Closed Nodes.");
						for(int o = 0; o< openList.Count;o++){
							Debug.DrawLine(transform.position + openList[o].position*0.2f + new Vector3(-0.09f,Random.Range(0.00f,0.051f),-0.09f),transform.position + openList[o].position*0.2f + new Vector3(0.09f,0,0.09f),Color.blue,15);
							Debug.DrawLine(transform.position + openList[o].position*0.2f + new Vector3(-0.09f,Random.Range(0.00f,0.051f),0.09f),transform.position + openList[o].position*0.2f + new Vector3(0.09f,0,-0.09f),Color.blue,15);
						}
						
						for(int o = 0; o< closedList.Count;o++){
							Debug.DrawLine(transform.position + closedList[o].position*0.2f + new Vector3(-0.09f,Random.Range(0.00f,0.051f),-0.09f),transform.position + closedList[o].position*0.2f + new Vector3(0.09f,0,0.09f),Color.red,15);
							Debug.DrawLine(transform.position + closedList[o].position*0.2f + new Vector3(-0.09f,Random.Range(0.00f,0.051f),0.09f),transform.position + closedList[o].position*0.2f + new Vector3(0.09f,0,-0.09f),Color.red,15);
						}	
					}			
			
					currentNode = adjNode;	
					// Walking the parent chain from the goal adds child-minus-parent offsets. The
					// first move therefore ends up at the end of the list, where the walkers read
					// it.
					while(currentNode.parent != null){
						Node current = currentNode;
						currentNode = current.parent;
						path.Add(current.position - currentNode.position);			
					}	
				
					if(path.Count > 0){
						walkToPosition = transform.position + voxelSize*path[path.Count-1];
					}
					
					// Every open and closed node that was reported to NodeList with true is
					// reported again with false before returning. The give-up and exhausted exits
					// below repeat this.
					for(int o = 0; o< openList.Count;o++){
						AManager<ChunkManager>.getInstance().NodeList(currentChunk,currentBlock + openList[o].position,false);
					}
					
					for(int c = 0; c < closedList.Count;c++){
						AManager<ChunkManager>.getInstance().NodeList(currentChunk,currentBlock + closedList[c].position,false);
					}
							
					return true;
				}
				openList.Add(adjNode);
				AManager<ChunkManager>.getInstance().NodeList(currentChunk,currentBlock + adjNode.position,true);
				AManager<ChunkManager>.getInstance().NodeList(currentChunk,currentBlock + currentNode.position,true);
			}
			
			tick++;
		
			if(tick > 2000){
				for(int o = 0; o< openList.Count;o++){
					AManager<ChunkManager>.getInstance().NodeList(currentChunk,currentBlock + openList[o].position,false);
				}
				
				for(int c = 0; c < closedList.Count;c++){
					AManager<ChunkManager>.getInstance().NodeList(currentChunk,currentBlock + closedList[c].position,false);
				}
				
				return false;
			}
		}
		for(int o = 0; o< openList.Count;o++){
			AManager<ChunkManager>.getInstance().NodeList(currentChunk,currentBlock + openList[o].position,false);
		}
		
		for(int c = 0; c < closedList.Count;c++){
			AManager<ChunkManager>.getInstance().NodeList(currentChunk,currentBlock + closedList[c].position,false);
		}
		
		return false;
	}
	
	public void Walk(){
		// Handles a single random step. Travel uses the first nonzero horizontal axis, checking x
		// before z, and arrival on that axis snaps the position and returns to idle.
		if(walkingDirection == Vector3.zero){
			action = "idle";
			FixPosition();
		}
		
		animation.CrossFade("walk",0.1f);
		// Sheep play the walk clip at 1.5 times speed.
		if(animalType == "sheep")
			animation["walk"].speed = 1.5f;

		if(walkingDirection.y > 0){
			transform.Translate(Vector3.up * Time.deltaTime * walkSpeed);
			if(transform.position.y > walkToPosition.y) transform.position = new Vector3(transform.position.x,walkToPosition.y,transform.position.z); 				
		}
		else if(walkingDirection.y < 0){
			transform.Translate(Vector3.down * Time.deltaTime * walkSpeed);
			if(transform.position.y < walkToPosition.y) transform.position = new Vector3(transform.position.x,walkToPosition.y,transform.position.z); 				
		}

		if(walkingDirection.x > 0){
			if(walkToPosition.x < transform.position.x){
				transform.position = new Vector3(walkToPosition.x,transform.position.y,transform.position.z);
				action = "idle";
				FixPosition();		
			}
			else{
				transform.LookAt(transform.position + Vector3.right);
				transform.Translate(Vector3.forward * Time.deltaTime * walkSpeed);
			}
		}
		else if(walkingDirection.x < 0){
			if(walkToPosition.x > transform.position.x){
				transform.position = new Vector3(walkToPosition.x,transform.position.y,transform.position.z);	
				action = "idle";
				FixPosition();
			}
			else{	
				transform.LookAt(transform.position + Vector3.left);
				transform.Translate(Vector3.forward * Time.deltaTime * walkSpeed);
			}
		}
		else if(walkingDirection.z > 0){	
			if(walkToPosition.z < transform.position.z){						
				transform.position = new Vector3(transform.position.x,transform.position.y,walkToPosition.z);
				action = "idle";
				FixPosition();		
			}
			else{						
				transform.LookAt(transform.position + Vector3.forward);
				transform.Translate(Vector3.forward * Time.deltaTime * walkSpeed);
			}			
		}
		else if(walkingDirection.z < 0){			
			if(walkToPosition.z > transform.position.z){				
				transform.position = new Vector3(transform.position.x,transform.position.y,walkToPosition.z);
				action = "idle";
				FixPosition();				
			}
			else{
				transform.LookAt(transform.position + Vector3.back);
				transform.Translate(Vector3.forward * Time.deltaTime * walkSpeed);
			}			
		}
	}
	
	/// <summary>
	/// Returns the chunk and block under a point 0.1 above the animal, without moving the animal or
	/// updating the cached fields.
	/// </summary>
	public Vector3[] GetPosition(){
		Vector3[] biped = AManager<ChunkManager>.getInstance().Pick(new Vector3(transform.position.x,transform.position.y+0.1f,transform.position.z));
		return biped;
	}
	
	public void Dead(){
		animation.CrossFade("die",0.1f);
		action = "dead";
		dead = true;
	}

	public void OnTriggerEnter(Collider collider){
		if(collider.transform.tag == "Arrow"){
			collider.transform.parent = mainBone.transform;
			collider.transform.GetComponent<Arrow>().Stick();
			action = "dead";
		}		
	}
	
	/// <summary>
	/// The probe 0.1 above and the -0.1 offset cancel out, so a repeated call picks again from the
	/// block's own world position. It snaps the transform to the grid and refreshes currentChunk
	/// and currentBlock.
	/// </summary>
	public void FixPosition(){
		Vector3[] biped = AManager<ChunkManager>.getInstance().Pick(new Vector3(transform.position.x,transform.position.y+0.1f,transform.position.z));
		currentChunk = biped[0];
		currentBlock = biped[1];	
		transform.position = AManager<ChunkManager>.getInstance().GetWorldPosition(currentChunk,currentBlock) + Vector3.down*0.1f;
	}
	
	/// <summary>
	/// Turning only around the vertical axis keeps the animal upright when its target is higher or
	/// lower.
	/// </summary>
	public void LookAtIgnoreHeight(Vector3 lookAtPos) {
		lookAtPos.y = transform.position.y;
		transform.LookAt(lookAtPos);	
	}
	
	/// <summary>
	/// This is called from outside. It only affects living domesticated animals. From 0.4, where
	/// trough seeking starts, about six calls take hunger below 0.1, and the animal then dies.
	/// </summary>
	public void CheckHunger(){
		if(!domesticated || action == "dead") return;
		
		hunger -= 0.05f;
		if(hunger < 0.1f){ 
			domesticated = false;
			action = "dead";
		}
	}
	
	/// <summary>
	/// The result is slash-separated in this order: tag, x, y and z position, y rotation, hunger,
	/// the three resource counters, then domesticated, slaughter, dead and taggedDomesticated,
	/// ending with a slash.
	/// </summary>
	public string GetSaveData(){
		string save = "" + transform.tag;
		save = save + "/" + transform.position.x + "/" + transform.position.y + "/" + transform.position.z;
		save = save + "/" + transform.localRotation.eulerAngles.y;
		save = save + "/" + hunger + "/" + resourceCounter + "/" + resourceCounter2 + "/" + resourceCounter3;
		save = save + "/" + domesticated + "/" + slaughter + "/" + dead + "/" + taggedDomesticated +  "/";
		return save;
	}
	
	/// <summary>
	/// Any positive damage kills outright, and zero or negative damage is ignored. Update then
	/// turns the dead flag into the dead action.
	/// </summary>
	public void TakeDamage(Transform unit,float damage){
		if(damage > 0){
			dead = true;
		}
	}
	
	public bool isAlive(){
		return !dead;
	}
	
	#region GUIstuff
	public void GUIwindow(){
		GUIManager gui = AManager<GUIManager>.getInstance();
		GUI.skin = gui.skin;	
		Vector3 positionInGui = Camera.main.WorldToViewportPoint(transform.position);	
		// Viewport y runs from the bottom while GUI y runs from the top, so y is flipped. The 224
		// by 74 window sits 20 pixels right of the animal's screen position.
		Rect windowRect = new Rect((Screen.width * positionInGui.x) + 20,(Screen.height) -  (Screen.height * positionInGui.y),224,74);
		// Marking the mouse as inside the GUI lets the GUI manager tell that the cursor is over
		// this window.
		if(windowRect.Contains (Event.current.mousePosition)) AManager<GUIManager>.getInstance().mouseInGUI = true;
		if(!AManager<Options>.getInstance().toggleOptions[10]) GUI.Box (windowRect,string.Empty,AManager<GUIManager>.getInstance().boxBGStyle);
		
		// Only one state decides the buttons, checked in this order: dead, domesticated, tagged
		// for herding, wild. A tagged but not yet domesticated animal still shows as Wild, with a
		// button to cancel herding.
		if(action == "dead"){
			GUI.Box (windowRect,transform.tag + " - Dead",AManager<GUIManager>.getInstance().windowStyle);
			if(GUI.Button(new Rect (windowRect.xMin + 8, windowRect.yMax - 34, windowRect.width-16, 24), "Dispose of corpse",AManager<GUIManager>.getInstance().buttonStyle)){
				AManager<UnitManager>.getInstance().RemoveAnimal(transform);
			}
		}
		else if(domesticated){
			GUI.Box (windowRect,transform.tag + " - Domesticated",AManager<GUIManager>.getInstance().windowStyle);
			if(slaughter){
				if(GUI.Button(new Rect (windowRect.xMin + 8, windowRect.yMax - 34, windowRect.width-16, 24), "Do Not Slaughter",AManager<GUIManager>.getInstance().buttonStyle)){
					slaughter = false;
				}		
			}
			else{
				if(GUI.Button(new Rect (windowRect.xMin + 8, windowRect.yMax - 34, windowRect.width-16, 24), "Slaughter",AManager<GUIManager>.getInstance().buttonStyle)){
					slaughter = true;
				}
			}
		}
		else if(taggedDomesticated){
			GUI.Box (windowRect,transform.tag + " - Wild",AManager<GUIManager>.getInstance().windowStyle);
			if(GUI.Button(new Rect (windowRect.xMin + 8, windowRect.yMax - 34, windowRect.width-16, 24), "Do Not Herd",AManager<GUIManager>.getInstance().buttonStyle)){
				taggedDomesticated = false;
			}
		}
		else{
			GUI.Box (windowRect,transform.tag + " - Wild",AManager<GUIManager>.getInstance().windowStyle);
			if(GUI.Button(new Rect (windowRect.xMin + 8, windowRect.yMax - 34, windowRect.width-16, 24), "Herd",AManager<GUIManager>.getInstance().buttonStyle)){
				taggedDomesticated = true;
			}
		}
	}
	#endregion
}
