/*
 * Drives the player's input each frame: camera movement in an overhead mode, a free-flight mode or
 * first person through one unit, plus unit selection, right-click orders and context menus, hover
 * tooltips, ballista targetting and drag-selection of designations and structures. Update is the
 * hub. It picks the active camera into currentCamera and runs one camera routine. Unless first
 * person is active, it then handles hotkeys, depth level, targetting, designing, tooltips and
 * clicks, in that order. Designing is a state machine over designing, selecting and
 * currentSelectBox: StartDesigning spawns a selector, ChooseStartDesignation makes it follow the
 * cursor, and SelectDesignArea sizes it and commits it to DesignManager. Most world picks share
 * one pattern: a Unity raycast, then ChunkManager.Pick to turn the ray into chunk and block
 * coordinates.
 */
using UnityEngine;
using System;

using Timber_and_Stone.Blocks;
using Timber_and_Stone.API;
using Timber_and_Stone.API.Event;
using Timber_and_Stone.Tasks;
using Timber_and_Stone.Event;

/// <summary>
/// Registers itself as an event listener in Start; SelectObject and OnUnitDeath compare a unit's
/// faction with this instance to decide whether the unit belongs to the player.
/// </summary>
public class ControlPlayer : AFactionController, IEventListener
{
	// The different types of axes to play with.
	public enum RotationAxes
	{
		MouseXAndY = 0,
		MouseX = 1,
		MouseY = 2
	}
	
	/// <summary>
	/// Chooses which selector prefab StartDesigning spawns and which branch ChooseStartDesignation
	/// and SelectDesignArea take; Start sets it to MINE.
	/// </summary>
	public eDesignType designType;
	
	//bool to determine if camera & player controls are active at the moment (for chat/multiplayer use)
	public bool canControl;
	
	//Designation Selection Section
	public bool designing;
	/// <summary>
	/// True once a left-click release has fixed the start corner; SelectDesignArea then runs every
	/// frame until a commit, cancel or placement clears it.
	/// </summary>
	public bool selecting;
	public bool startSelecting;
	
	/// <summary>
	/// Written by OnApplicationFocus; both camera routines skip writing the eased position to the
	/// transform while the window is unfocused.
	/// </summary>
	public bool gameHasFocus;
	
	/// <summary>
	/// Set after the right mouse button has been held longer than 0.25 seconds; while true,
	/// right-button releases are not treated as orders, cancels or patrol-point removal.
	/// </summary>
	public bool cameraRotate;
	
	/// <summary>
	/// While true, Update calls FindTarget each frame; Target sets it and FindTarget clears it on a
	/// click.
	/// </summary>
	public bool targetting;
	
	/// <summary>
	/// Height from which MoveToPosition casts straight down to find the ground under a requested
	/// position.
	/// </summary>
	public float topHeight;
	
	/// <summary>
	/// Width in pixels of the screen-edge band that scrolls the overhead camera; Start sets it to
	/// 1, so only the outermost pixel column or row triggers scrolling.
	/// </summary>
	public int scrollArea;
	
	/// <summary>
	/// Seconds the right mouse button has been held, accumulated by the camera routines from real
	/// frame time and reset on release.
	/// </summary>
	public float rightClickCounter;
	
	/// <summary>
	/// Prefabs StartDesigning instantiates per designation type; the generic one serves mine,
	/// build, chop and road, and is told its type after creation.
	/// </summary>
	public Transform GenericDesignationSelector;
	public Transform FarmDesignationSelector;
	public Transform RoadDesignationSelector;
	public Transform HallDesignationSelector;
	public Transform LivestockDesignationSelector;
	
	public MonoBehaviour selectedObject; //object which is currently selected via left click
	public Transform currentSelectBox; //visible representation of designation selection
	public Vector3 selectedChunk; //first chunk position of design selection
	/// <summary>
	/// Stored in block coordinates within selectedChunk, so its x and z compare directly with a
	/// picked block's; before committing, SelectDesignArea may move it to y 0 of the chunk above.
	/// </summary>
	public Vector3 startSelectPick; //first block selected in designation selection

	public Transform buildObj; //prefab for build structure

	/// <summary>
	/// Route built point by point while designing in PATROL mode; StartDesigning replaces it with a
	/// new, empty route each time patrol designing starts.
	/// </summary>
	public Timber_and_Stone.PatrolRoute patrolroute;
	
	public int buildTile;		//type of tile to use when building a ramp/floor
	/// <summary>
	/// Copied onto the FarmDesignation component when a farm area is committed.
	/// </summary>
	public int cropType;

	/// <summary>
	/// The overhead rig's x and z are clamped to plus or minus this value in RTSCamera.
	/// </summary>
	public float worldEdge;			//world edge positions
	//world information
	public int chunkSizeX;
	/// <summary>
	/// Copied from WorldManager in Start; SelectDesignArea uses the chunk sizes to measure drags
	/// and wrap footprint blocks across chunk borders.
	/// </summary>
	public int chunkSizeZ;
	public int worldSizeX;
	public int worldSizeZ;
	//block size
	public float voxelSize;				//size of block in meters
	
	//camera
	public Transform RTScamera;
	/// <summary>
	/// adventurerCam is the first-person rig and fullCamera the free-flight rig, the alternatives
	/// to RTScamera; the switching methods enable one rig's child cameras and AudioListener while
	/// disabling the other's, so only one listener stays on.
	/// </summary>
	public Transform adventurerCam;
	public Transform fullCamera;
	/// <summary>
	/// Unit passed to Target as the one doing the firing.
	/// </summary>
	public Transform unit;
	/// <summary>
	/// Prefabs spawned as the selection box when targetting and when placing patrol points.
	/// </summary>
	public Transform targetBox;
	public Transform patrolBox;
	
	/// <summary>
	/// Camera of whichever of RTScamera or fullCamera is active, refreshed at the start of each
	/// Update; the mouse picks in this class cast from it.
	/// </summary>
	private Camera currentCamera;
	
	/// <summary>
	/// Set on the right-button release that ends a rotation; the next camera update clears
	/// cameraRotate, so on the release frame cameraRotate is still true and Update does not treat
	/// that release as an order.
	/// </summary>
	public bool rightClickReset;
	
	/// <summary>
	/// True while the free-flight camera is active; SwitchCamera flips it.
	/// </summary>
	public bool fullCameraControl;
	
	/// <summary>
	/// posVelocity is the SmoothDamp velocity state shared by both camera routines; newPosition is
	/// the eased position the rig transform is moved to each frame.
	/// </summary>
	public Vector3 posVelocity;
	public Vector3 newPosition;
	
	/// <summary>
	/// Real time of the last camera update, shared by RTSCamera and FullControlCamera to compute
	/// frame time independent of Time.timeScale, so the camera still moves while the game is paused
	/// by a zero time scale.
	/// </summary>
	public float _timeAtLastFrame;
	
	//control unit
	public APlayableEntity firstPersonUnit;
	
	/// <summary>
	/// Mouse-look settings for first person: each frame the mouse axis times the sensitivity is
	/// added to the accumulated angle, and yaw is kept within minimumX to maximumX.
	/// </summary>
	public RotationAxes axes = RotationAxes.MouseXAndY;
	public float sensitivityX = 12f;
	public float sensitivityY = 12f;

	public float minimumX = -360F;
	public float maximumX = 360F;

	public float minimumY = -60F;
	public float maximumY = 60F;

	/// <summary>
	/// Accumulated first-person yaw and pitch in degrees, applied on top of originalRotation.
	/// </summary>
	private float rotationX = 0F;
	private float rotationY = 0F;

	/// <summary>
	/// adventurerCam's local rotation captured in Start; mouse look composes onto it rather than
	/// onto the current rotation, so the accumulated angles do not compound from frame to frame.
	/// </summary>
	private Quaternion originalRotation;
	/// <summary>
	/// In first person, true means the cursor is locked and mouse look runs; the cancel key toggles
	/// it.
	/// </summary>
	public bool mouseHidden;
	
	/// <summary>
	/// Set by HoverTooltip in Update and drawn by OnGUI; cleared every frame so a tooltip shows
	/// only while the hover conditions hold.
	/// </summary>
	public string tooltip;
	
	/// <summary>
	/// Markers placed at the selected unit and at the target of its current walk task.
	/// </summary>
	public Transform entityHighlight;
	public Transform entityDestination;
	
	/// <summary>
	/// Moved to the main camera's position every frame while in game.
	/// </summary>
	public Transform sky;

	/// <summary>
	/// Caches world dimensions from WorldManager, so WorldManager must already be set up; also
	/// stores the first-person camera's base rotation and registers with EventManager so
	/// OnUnitDeath receives death events. canControl starts false, so Update ignores input until it
	/// is set.
	/// </summary>
	void Start()
	{	
		canControl = false;
		
		designing = false;
		selecting = false;
		startSelecting = false;
		
		targetting = false;
		
		designType = eDesignType.MINE;
		
		scrollArea = 1;
		
		gameHasFocus = true;
		
		rightClickCounter = 0f;
		
		chunkSizeX = AManager<WorldManager>.getInstance().chunkSizeX;
		chunkSizeZ = AManager<WorldManager>.getInstance().chunkSizeZ;
		worldSizeX = AManager<WorldManager>.getInstance().worldSizeX;
		worldSizeZ = AManager<WorldManager>.getInstance().worldSizeZ;
		voxelSize = AManager<WorldManager>.getInstance().voxelSize;
		
		originalRotation = adventurerCam.localRotation;
		
		EventManager.getInstance().Register(this);
		
		RTScamera.gameObject.AddComponent<Timber_and_Stone.VSDebug>();
	}
	
	/// <summary>
	/// Wraps the angle by one turn if it lies beyond ±360 degrees, then clamps it to [min, max];
	/// for example -370 becomes -10 before clamping. Only one turn is removed, so -800 becomes -440
	/// before the clamp.
	/// </summary>
	public static float ClampAngle (float angle, float min, float max) {
		if (angle < -360F)
			angle += 360F;
		if (angle > 360F)
			angle -= 360F;
		return Mathf.Clamp (angle, min, max);
	}
	
	//tracks window focus
	public void OnApplicationFocus(bool focus){
		gameHasFocus = focus;
	}

	//Used to instantly move the camera to a specific position on command (like from clicking an alert)
	public void MoveToPosition(Vector3 pos){
		// Free flight is switched off for the move and back on afterwards, so the position lands
		// on the overhead rig; switching back copies the overhead camera's new position into free
		// flight.
		bool toggleCam = fullCameraControl;
		if(toggleCam){
			SwitchCamera();
		}
		transform.position = pos;
		// Casts straight down from topHeight above the target x and z; when a block is hit the rig
		// is set half a voxel above that block's world position, so with voxelSize 1 and the block
		// at y 10 the rig ends at y 10.5. With no hit the position is used as given.
		Vector3[] pick = AManager<ChunkManager>.getInstance().Pick( new Vector3(transform.position.x, topHeight, transform.position.z), Vector3.down, false);
		if(pick != null){
			transform.position = new Vector3(pos.x, AManager<ChunkManager>.getInstance().GetWorldPosition(pick[0],pick[1]).y + voxelSize/2f, pos.z);
		}else{
			transform.position = pos;
		}
		// Syncing newPosition keeps the next SmoothDamp from easing the rig back toward its old
		// spot; RTSCamera then applies the world-edge clamp.
		newPosition = transform.position;
		RTSCamera();
		if(toggleCam){
			SwitchCamera();
		}
	}
	
	void Update()
	{	
		if(AManager<GUIManager>.getInstance().inGame)
			sky.position = Camera.main.transform.position;
		tooltip = null;
		// Chosen before any pick this frame; the raycasts below all use this camera.
		currentCamera = RTScamera.camera;
		if(fullCameraControl)
			currentCamera = fullCamera.camera;
		
		float drawDistance = AManager<Options>.getInstance().drawDistance;
		// Fog runs from 20 to 10 units short of the far clip plane; with a draw distance of 100,
		// fog spans 80 to 90 and geometry is cut off at 100.
		currentCamera.farClipPlane = drawDistance;
		RenderSettings.fogStartDistance = drawDistance - 20f;
		RenderSettings.fogEndDistance = drawDistance - 10f;
		
		// Option slot 3 switches vertical sync on or off.
		if(AManager<Options>.getInstance().toggleOptions[3])
		{
			QualitySettings.vSyncCount = 1;
		}
		else
			QualitySettings.vSyncCount = 0;

		// The highlight shows only for playable entities and sits 0.01 above the unit's position.
		entityHighlight.renderer.enabled = selectedObject != null && selectedObject is APlayableEntity;
		
		if (entityHighlight.renderer.enabled)
			entityHighlight.position = selectedObject.transform.position + new Vector3(0f, 0.01f, 0f);
		
		if (selectedObject != null && selectedObject is APlayableEntity)
		{
			// Only a walk task at the top of the unit's task stack shows a destination marker; any
			// other top task hides it.
			Timber_and_Stone.Tasks.TaskWalk entityTask = (selectedObject as APlayableEntity).peekTaskStack() as Timber_and_Stone.Tasks.TaskWalk;
			if (entityTask != null)
			{
				entityDestination.renderer.enabled = true;
				Timber_and_Stone.Coordinate coord = Timber_and_Stone.Coordinate.FromChunkBlock(entityTask.path.target.chunk, entityTask.path.target.block);
				entityDestination.position = coord.world + new Vector3(0f, 0.01f, 0f);
			}
			else
				entityDestination.renderer.enabled = false;
		}
			
		
		// Nothing below runs until canControl is set. First person returns right after its own
		// controls, so hotkeys, depth changes, designing, tooltips and clicks are all skipped
		// while a unit is controlled.
		if(canControl){
			if(firstPersonUnit != null){
				FirstPersonControls();
				return;
			}else{
				if(fullCameraControl){
					FullControlCamera();
				}else{
					RTSCamera();
				}
			}
			
			CheckGUIHotKeys();
			
			//shrinking view
			if(AManager<Options>.getInstance().GetDepthLevelUpKey() || (Input.GetAxis("Mouse ScrollWheel") > 0 && Input.GetKey(KeyCode.LeftAlt))) {
				AManager<ChunkManager>.getInstance().ZLevelUp(false);
			}
			if(AManager<Options>.getInstance().GetDepthLevelDownKey() || (Input.GetAxis("Mouse ScrollWheel") < 0 && Input.GetKey(KeyCode.LeftAlt))) {
				AManager<ChunkManager>.getInstance().ZLevelDown();
			}
			
			// Targetting and designing do their own click handling; the selection and order code
			// below is kept out of design mode by its !designing checks.
			if(targetting){
				FindTarget();
			}
			//Create Designation Box
			if (designing){
				Design();
			}	
			
			//Hover Effects for world
			if(!selecting && !AManager<GUIManager>.getInstance().mouseInGUI && cameraRotate==false && AManager<Options>.getInstance().GetHoverInfoKey()){
				tooltip = HoverTooltip();
			}
			
			//Treat Right Click as Cancel (if not first person)
			if(Input.GetMouseButtonUp(1) && !designing && !AManager<GUIManager>.getInstance().mouseInGUI && cameraRotate==false){
				
				//if the current selected object is a unit
				if(selectedObject != null && selectedObject is APlayableEntity){
					
					APlayableEntity unitToControl = (APlayableEntity)selectedObject;
					//send it somewhere
					RaycastHit pick;
					// 1<<8 is 256, a mask for layer 8 alone, cast up to 50 units.
					int defaultMask = 1<<8;
					if(Physics.Raycast(currentCamera.ScreenPointToRay(Input.mousePosition), out pick, 50f, defaultMask)){
						// Pick steps through the voxel grid from the hit point along the ray and
						// returns the chunk, the block and a third vector that the code adds to
						// the block for the destination; null means no block was found.
						Vector3[] position = AManager<ChunkManager>.getInstance().Pick(pick.point, currentCamera.ScreenPointToRay(Input.mousePosition).direction, true);
						if(position == null){
							Debug.Log("here");
							return;
						}
						// A nonzero result from WalkableBlock abandons the order and leaves the
						// unit's current task untouched.
						if(AManager<ChunkManager>.getInstance().WalkableBlock(position[0], position[1], position[2], false, false, false, false) != 0)
						{
							Debug.Log(position[0]+" "+position[1]+" "+position[2]);
							return;
						}
						// The first call drops whatever the unit is doing; the second pushes a
						// forced move to the picked block plus the third pick vector, converted to
						// integer coordinates. The unit must be a HumanEntity for the cast to
						// succeed.
						unitToControl.interruptTask();
						unitToControl.interruptTask(new TaskForcedMove((HumanEntity)unitToControl, (Timber_and_Stone.Vector3i)position[0], (Timber_and_Stone.Vector3i)(position[1] + position[2])));
					}else{
						// When the ray hits nothing on layer 8, the pick starts from the camera
						// instead.
						Vector3[] kvp = AManager<ChunkManager>.getInstance().Pick(currentCamera.transform.position, currentCamera.ScreenPointToRay(Input.mousePosition).direction, true);
						if(kvp==null){
							return;
						}
						if(AManager<ChunkManager>.getInstance().WalkableBlock(kvp[0], kvp[1]+kvp[2], Vector3.zero, false, false, false, false) != 0)
						{
							return;
						}
						unitToControl.interruptTask();
						unitToControl.interruptTask(new TaskForcedMove((HumanEntity)unitToControl, (Timber_and_Stone.Vector3i)kvp[0], (Timber_and_Stone.Vector3i)(kvp[1] + kvp[2])));
					}
					// Ends this frame's handling once the unit has its order.
					return;
				}else{
			
					// Without a selected unit, a right click opens the context window at the
					// cursor; GUI y runs down from the top, hence Screen.height minus the mouse y.
					AManager<GUIManager>.getInstance().GetComponent<ContextWindow>().contextState = "start";
					AManager<GUIManager>.getInstance().GetComponent<ContextWindow>().windowPos = new Vector2(Input.mousePosition.x,Screen.height-Input.mousePosition.y);
					
					RaycastHit pick;
					// 5<<8 sets the bits for layers 8 and 10; inverted, the ray hits every layer
					// except those two.
					int defaultMask = 5<<8;
					defaultMask = ~defaultMask;
					if(Physics.Raycast(currentCamera.ScreenPointToRay(Input.mousePosition), out pick, 50f, defaultMask))
					{						
						//if mousing over a structure -- check the sub components first
						IMouseRightClick structure = (IMouseRightClick)pick.transform.GetComponent(typeof(IMouseRightClick));
						if(structure != null){
							structure.RightClick();
						}else if(pick.transform.parent != null){
							//if mousing over a structure sub component, call as from sub component
							structure = (IMouseRightClick)pick.transform.parent.GetComponent(typeof(IMouseRightClick));
							if(structure != null){
								structure.RightClick();
							}
						}
					}					
				}								
			}
			
			//Select Unit or Structure
			if (Input.GetMouseButtonUp(0) && !designing && !AManager<GUIManager>.getInstance().mouseInGUI && !AManager<GUIManager>.getInstance().GetComponent<HumanSettlerWindow>().rename){ //no click if clicking on GUI

				//deselect
				bool unitMenuOpen = false;
				// A left click first clears the current selection; unitMenuOpen records whether
				// the settler window was showing the old unit, so SelectObject keeps the window
				// open when another unit is clicked.
				if(selectedObject !=null){
					if(selectedObject is APlayableEntity){
						if(AManager<GUIManager>.getInstance().GetComponent<HumanSettlerWindow>().entity == selectedObject){
							unitMenuOpen = true;
						}
						AManager<GUIManager>.getInstance().GetComponent<HumanSettlerWindow>().entity = null;
						entityHighlight.renderer.enabled = false;
						entityDestination.renderer.enabled = false;
					}else if(selectedObject is BuildStructure){
						(selectedObject as BuildStructure).Deselect();
					}
					selectedObject = null;
				}
				
				RaycastHit pick;
				// Casts against every layer except 8 and 9; a click on nothing leaves the
				// selection empty.
				int defaultMask = 1<<8 | 1<<9;
				defaultMask = ~defaultMask;
				
				if(Physics.Raycast(currentCamera.ScreenPointToRay(Input.mousePosition), out pick, 50f, defaultMask))
				{
					SelectObject(pick.transform, unitMenuOpen);
				}
			}
			
			
			
		}
	}
	/// <summary>
	/// Checks components in a fixed order: a playable entity, then a build structure, then a
	/// MonoBehaviour that implements IGUIWindow. Units of other factions are ignored, so clicking
	/// one leaves nothing selected. For the last case GetComponent&lt;MonoBehaviour&gt; returns the
	/// object's first MonoBehaviour, and only that one is tested against IGUIWindow.
	/// </summary>
	public void SelectObject(Transform objectToSelect, bool unitMenuOpen){
		if(objectToSelect.GetComponent<APlayableEntity>() != null){
			
			APlayableEntity unit = objectToSelect.GetComponent<APlayableEntity>();
			if(unit.faction == this){
				selectedObject = unit;
				
				if(unitMenuOpen){
					//keep the unit window open for the new unit
					AManager<GUIManager>.getInstance().GetComponent<HumanSettlerWindow>().entity = unit;
				}
			}
		}else if(objectToSelect.GetComponent<BuildStructure>() != null){
			//select the structure
			BuildStructure structure = objectToSelect.GetComponent<BuildStructure>();
			selectedObject = structure;
			structure.Select();
		}else if(objectToSelect.GetComponent<MonoBehaviour>() != null && objectToSelect.GetComponent<MonoBehaviour>() is IGUIWindow){
			//select a gamestate window
			selectedObject = objectToSelect.GetComponent<MonoBehaviour>();
		}
	}
	/// <summary>
	/// Acts only when a playable entity is selected; each key opens the settler window on that unit
	/// at tab index 0 to 3. The keys are checked in order, so if several are pressed in one frame
	/// the last one checked sets the tab.
	/// </summary>
	public void CheckGUIHotKeys(){
		if(selectedObject == null || selectedObject.GetComponent<APlayableEntity>() == null){
			return;
		}
		if(AManager<Options>.getInstance().GetUnitInfoKey()){
			AManager<GUIManager>.getInstance().GetComponent<HumanSettlerWindow>().entity = selectedObject.GetComponent<APlayableEntity>();
			AManager<GUIManager>.getInstance().GetComponent<HumanSettlerWindow>().entityMenu = 0;
		}
		if(AManager<Options>.getInstance().GetUnitProfessionKey()){
			AManager<GUIManager>.getInstance().GetComponent<HumanSettlerWindow>().entity = selectedObject.GetComponent<APlayableEntity>();
			AManager<GUIManager>.getInstance().GetComponent<HumanSettlerWindow>().entityMenu = 1;
		}
		if(AManager<Options>.getInstance().GetUnitEquipmentKey()){
			AManager<GUIManager>.getInstance().GetComponent<HumanSettlerWindow>().entity = selectedObject.GetComponent<APlayableEntity>();
			AManager<GUIManager>.getInstance().GetComponent<HumanSettlerWindow>().entityMenu = 2;
		}
		if(AManager<Options>.getInstance().GetUnitPreferencesKey()){
			AManager<GUIManager>.getInstance().GetComponent<HumanSettlerWindow>().entity = selectedObject.GetComponent<APlayableEntity>();
			AManager<GUIManager>.getInstance().GetComponent<HumanSettlerWindow>().entityMenu = 3;
		}
	}
	/// <summary>
	/// Builds a tooltip in two passes. A first raycast limited to layers 8 and 10 (5&lt;&lt;8)
	/// finds the block under the cursor and its absolute ID. A second cast with the inverted mask
	/// looks for objects, tested in a fixed order: trees, shrubs, structures, playable units, other
	/// living entities, enemies, fauna. If nothing matches, a block enclosed on all six sides by
	/// opaque blocks reads "Unknown"; otherwise the block table's name is returned.
	/// </summary>
	public string HoverTooltip(){
		RaycastHit pick;
		// Starts as two zero vectors, so a first hit on something other than the pick plane still
		// leaves a non-null value for the enclosure test below; blockID then stays 0.
		Vector3[] kvp = new Vector3[2] {Vector3.zero,Vector3.zero};
		int blockID = 0;
		int defaultMask = 5<<8;
		if(Physics.Raycast(currentCamera.ScreenPointToRay(Input.mousePosition), out pick, 300f, defaultMask))
		{						
			
			//if the object is the pickplane do a custom to separate them
			if(pick.transform.tag == "PickPlane"){
				Vector3 direction = (pick.point - currentCamera.transform.position);
				direction = direction.normalized;
				kvp = AManager<ChunkManager>.getInstance().Pick(pick.point, direction, true);
				if(kvp != null)
					blockID = Mathf.Abs(AManager<ChunkManager>.getInstance().GetBlockAtPosition(kvp[0], kvp[1], Vector3.zero, false));
			}
		}else{
			kvp = AManager<ChunkManager>.getInstance().Pick(currentCamera.transform.position, currentCamera.ScreenPointToRay(Input.mousePosition).direction, true);
			if(kvp != null)
				blockID = Mathf.Abs(AManager<ChunkManager>.getInstance().GetBlockAtPosition(kvp[0], kvp[1], Vector3.zero, false));
		}
		defaultMask = ~defaultMask;
		if(Physics.Raycast(currentCamera.ScreenPointToRay(Input.mousePosition), out pick, 300f, defaultMask))
		{						
			
			//Check For Trees
			if(pick.transform.gameObject.tag=="Tree"){
				//if the block selected is a trunk return the tooltip, or if the leaves are selected, return the tooltip
				if(blockID==62 || blockID==64 || blockID==65)
					return "Tree";
			
			}
			// A shrub counts only when block 63 is under the cursor; its berry count picks between
			// the two labels.
			if(pick.transform.gameObject.tag=="Shrub" && blockID == 63){
				if(pick.transform.GetComponent<Shrub>().berryCount>0){
					return "Berry Bush";
				}else{
					return "Empty Bush";
				}
			}
			// Structures are named only when the block ID lies between 95 and 98 inclusive.
			if(blockID < 99 && blockID > 94 && pick.transform.GetComponent<BuildStructure>()!=null){
				return pick.transform.GetComponent<BuildStructure>().structureName;
			}
			if(pick.transform.GetComponent<APlayableEntity>()!=null){
				APlayableEntity tempUnitInfo 	= pick.transform.GetComponent<APlayableEntity>();
				// Reads as name, level and profession, e.g. "<name>, Lv.3 <profession>".
				return tempUnitInfo.unitName+", Lv."+tempUnitInfo.getProfession().getLevel()+" "+tempUnitInfo.getProfession().getProfessionName();
			}
			if(pick.transform.GetComponent<ALivingEntity>()!=null){
				return pick.transform.GetComponent<ALivingEntity>().unitName;
			}
			if(pick.transform.GetComponent<Enemy>()!=null){ 
				// Enemy health is appended only once spotted is set.
				if(pick.transform.GetComponent<Enemy>().spotted)
					return pick.transform.GetComponent<Enemy>().unitName+" ("+pick.transform.GetComponent<Enemy>().healthString+")";
				else
					return pick.transform.GetComponent<Enemy>().unitName;	
			}
			if(pick.transform.GetComponent<WildFauna>()!=null){ 
				// Wild animals show their GameObject tag instead of a name.
				return pick.transform.tag;
			}
			//Return ID of Block Searched, if there is a structure above, or its natural
			if(pick.transform.tag == "PickPlane"){
				Vector3 direction = (pick.point - currentCamera.transform.position);
				direction = direction.normalized;
				kvp = AManager<ChunkManager>.getInstance().Pick(pick.point, direction, true);
				// Returns the raw block value as text, without the Mathf.Abs used for blockID.
				return ""+AManager<ChunkManager>.getInstance().GetBlockAtPosition(kvp[0], kvp[1], Vector3.zero, false);
			}
		}
		//if nothing has been returned yet check to see if the block is an unknown block 
		if(kvp != null){
			// Checks the six face neighbours; only when none is transparent is the block reported
			// as unknown.
			Timber_and_Stone.Coordinate coord = Timber_and_Stone.Coordinate.FromChunkBlock(kvp[0], kvp[1]);
			ChunkManager cm = AManager<ChunkManager>.getInstance();
			if(!cm.GetBlockPropertiesAt(coord + Timber_and_Stone.Vector3i.up).isTransparent()
				&& !cm.GetBlockPropertiesAt(coord + Timber_and_Stone.Vector3i.down).isTransparent()
				&& !cm.GetBlockPropertiesAt(coord + Timber_and_Stone.Vector3i.left).isTransparent()
				&& !cm.GetBlockPropertiesAt(coord + Timber_and_Stone.Vector3i.right).isTransparent()
				&& !cm.GetBlockPropertiesAt(coord + Timber_and_Stone.Vector3i.forward).isTransparent()
				&& !cm.GetBlockPropertiesAt(coord + Timber_and_Stone.Vector3i.backward).isTransparent())
					return "Unknown";
		}
		
		// Indexes the static block table by blockID, which is 0 when no block was picked.
		return BlockProperties.blocks[blockID].getName();
	}
	/*---------------------
	  CAMERA/MOVEMENT SECTION
	------------------------*/
	public void CreateFirstPersonView(APlayableEntity unit){
		// Hides the unit's head renderer, moves rendering and audio from the current rig to
		// adventurerCam, rebuilds all chunks and captures the mouse for look. From now on Update
		// routes every frame to FirstPersonControls while firstPersonUnit is set.
		firstPersonUnit = unit;
	
		firstPersonUnit.getModel().FindChild("Head").renderer.enabled = false;
		
		Camera[] childCams = currentCamera.GetComponentsInChildren<Camera>();
		foreach(Camera cam in childCams){
			cam.enabled = false;
		}
		currentCamera.GetComponent<AudioListener>().enabled = false;
		
		childCams = adventurerCam.GetComponentsInChildren<Camera>();
		foreach(Camera cam in childCams){
			cam.enabled = true;
		}
		adventurerCam.GetComponent<AudioListener>().enabled = true;		
		
		AManager<ChunkManager>.getInstance().RebuildAllChunks();
		mouseHidden = true;
	}
	public void CancelFirstPersonView(){
		
		// Reverses CreateFirstPersonView; it needs firstPersonUnit still set, since it reads the
		// unit's model before clearing the field, and it hands cameras and audio back to
		// currentCamera's rig.
		firstPersonUnit.getModel().FindChild("Head").renderer.enabled = true;
		
		firstPersonUnit = null;
	
		Camera[] childCams = adventurerCam.GetComponentsInChildren<Camera>();
		foreach(Camera cam in childCams){
			cam.enabled = false;
		}
		adventurerCam.GetComponent<AudioListener>().enabled = false;
		
		childCams = currentCamera.GetComponentsInChildren<Camera>();
		foreach(Camera cam in childCams){
			cam.enabled = true;
		}
		currentCamera.GetComponent<AudioListener>().enabled = true;	
		AManager<ChunkManager>.getInstance().RebuildAllChunks();
		mouseHidden = false;
		Screen.lockCursor = false;
	}
	public void SwitchCamera(){
		// Entering free flight copies the overhead camera's rotation and position so
		// FullControlCamera starts from the same view. Leaving casts along the free camera's
		// forward and moves the rig to the block it finds; with no hit the rig keeps its position.
		fullCameraControl = !fullCameraControl;
		
		if(fullCameraControl){
			fullCamera.localRotation = RTScamera.localRotation;
			transform.position = RTScamera.position;
			newPosition = transform.position;
		
			// ytargetRotation takes the camera's pitch and xtargetRotation the rig's yaw;
			// FullControlCamera steers toward these.
			ytargetRotation = RTScamera.localEulerAngles.x;
			xtargetRotation = transform.eulerAngles.y;
		
			Camera[] childCams = RTScamera.GetComponentsInChildren<Camera>();
			foreach(Camera cam in childCams){
				cam.enabled = false;
			}
			RTScamera.GetComponent<AudioListener>().enabled = false;
		
			childCams = fullCamera.GetComponentsInChildren<Camera>();
			foreach(Camera cam in childCams){
				cam.enabled = true;
			}
			fullCamera.GetComponent<AudioListener>().enabled = true;
			
		}else{
		//fit to the block in view
			Vector3[] pick = AManager<ChunkManager>.getInstance().Pick(transform.position, fullCamera.forward, false);
			if(pick != null){
				transform.position = Timber_and_Stone.Coordinate.FromChunkBlock(pick[0],pick[1]).world;
				newPosition = transform.position;
			}
			Camera[] childCams = fullCamera.GetComponentsInChildren<Camera>();
			foreach(Camera cam in childCams){
				cam.enabled = false;
			}
			fullCamera.GetComponent<AudioListener>().enabled = false;
			
			childCams = RTScamera.GetComponentsInChildren<Camera>();
			foreach(Camera cam in childCams){
				cam.enabled = true;
			}
			RTScamera.GetComponent<AudioListener>().enabled = true;
		}
	}
	
	/// <summary>
	/// Runs each frame in first person: pins adventurerCam 0.07 above the unit's head bone, applies
	/// mouse look, turns the unit to the nearest of eight headings, and turns clicks and keys into
	/// adventure tasks pushed onto the unit. The controlled unit is kept as the selected object
	/// throughout.
	/// </summary>
	public void FirstPersonControls(){
		if(firstPersonUnit == null)	
			return;
		selectedObject = firstPersonUnit;
		adventurerCam.position = firstPersonUnit.getModel().FindChild("Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Neck/Bip01 Head").position + new Vector3(0f,0.07f,0f);
		
		// The cancel key frees or recaptures the cursor without leaving first person.
		if(AManager<Options>.getInstance().GetCancelKey()){
			mouseHidden = !mouseHidden;
		}
		if(mouseHidden){
			Screen.lockCursor = true;
			if(axes == RotationAxes.MouseXAndY)
			{	
				rotationX += Input.GetAxis("Mouse X") * sensitivityX;
				rotationY += Input.GetAxis("Mouse Y") * sensitivityY;

				rotationX = ClampAngle (rotationX, minimumX, maximumX);
				// Pitch is held within ±90 degrees.
				rotationY = ClampAngle (rotationY, -90, 90);

				Quaternion xQuaternion = Quaternion.AngleAxis (rotationX, Vector3.up);
				Quaternion yQuaternion = Quaternion.AngleAxis (rotationY, -Vector3.right);

				// Yaw about world up is applied before pitch about the left axis, both relative to
				// the rotation captured in Start.
				adventurerCam.localRotation = originalRotation * xQuaternion * yQuaternion;
			}else if(axes == RotationAxes.MouseX){
				rotationX += Input.GetAxis("Mouse X") * sensitivityX;
				rotationX = ClampAngle (rotationX, minimumX, maximumX);

				Quaternion xQuaternion = Quaternion.AngleAxis (rotationX, Vector3.up);
				
				adventurerCam.localRotation = originalRotation * xQuaternion;
			}else{
				rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
				rotationY = ClampAngle (rotationY, -90, -90);

				Quaternion yQuaternion = Quaternion.AngleAxis (-rotationY, Vector3.right);
				
				adventurerCam.localRotation = originalRotation * yQuaternion;
			}
		}else{
			Screen.lockCursor = false;
		}
		// Snaps the unit's body to the 45-degree heading nearest the camera yaw; each band spans
		// 22.5 degrees either side, so 100 degrees falls below 112.5 and gives 90, and 337.5 or
		// more wraps back to 0.
		float adventurerRot = adventurerCam.eulerAngles.y;
		if(adventurerRot < 22.5){
			firstPersonUnit.transform.eulerAngles = new Vector3(0f, 0f, 0f);
		}else if(adventurerRot < 67.5){
			firstPersonUnit.transform.eulerAngles = new Vector3(0f, 45f, 0f);
		}else if(adventurerRot < 112.5){
			firstPersonUnit.transform.eulerAngles = new Vector3(0f, 90f, 0f);
		}else if(adventurerRot < 157.5){
			firstPersonUnit.transform.eulerAngles = new Vector3(0f, 135f, 0f);
		}else if(adventurerRot < 202.5){
			firstPersonUnit.transform.eulerAngles = new Vector3(0f, 180f, 0f);
		}else if(adventurerRot < 247.5){
			firstPersonUnit.transform.eulerAngles = new Vector3(0f, 225f, 0f);
		}else if(adventurerRot < 292.5){
			firstPersonUnit.transform.eulerAngles = new Vector3(0f, 270f, 0f);
		}else if(adventurerRot < 337.5){
			firstPersonUnit.transform.eulerAngles = new Vector3(0f, 315f, 0f);
		}else{
			firstPersonUnit.transform.eulerAngles = new Vector3(0f, 0f, 0f);
		}
		
		//attack nearest enemy
		if(firstPersonUnit.peekTaskStack() is TaskAdventure || firstPersonUnit.peekTaskStack() is TaskAdventureWalk){
			
			if(Input.GetMouseButtonDown(0) && !AManager<GUIManager>.getInstance().mouseInGUI && mouseHidden){
				firstPersonUnit.interruptTask(new TaskAdventureAttack(firstPersonUnit));
			}
		}
		
		// With the grid toggle key, a 0.3-unit ray from the first-person camera looks for a
		// structure whose storageIndex is 6, 7 or 99; a match becomes the GUI's adventure storage
		// and the cursor is released.
		if(firstPersonUnit.peekTaskStack() is TaskAdventure && AManager<Options>.getInstance().GetGridToggleKey() && !AManager<GUIManager>.getInstance().mouseInGUI){
			RaycastHit pick;
			if(Physics.Raycast(adventurerCam.camera.ScreenPointToRay(Input.mousePosition), out pick, 0.3f)){
				if(pick.transform.GetComponent<BuildStructure>()!=null){
					if(pick.transform.GetComponent<BuildStructure>().storageIndex == 6 || pick.transform.GetComponent<BuildStructure>().storageIndex == 7 || pick.transform.GetComponent<BuildStructure>().storageIndex == 99){
						Debug.Log("activating "+pick.transform);
						AManager<GUIManager>.getInstance().adventureStorage = pick.transform;
						// Reaches this controller through WorldManager's controller object.
						AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().mouseHidden = false;
					}
				}
			}
		}
		
		//listen for WASD input while this is going -- not first person
		if(firstPersonUnit.peekTaskStack() is TaskAdventure){
			// Any movement key replaces the adventure task with a walk task and clears the open
			// storage.
			if(
				AManager<Options>.getInstance().GetCameraForwardKey()
				|| AManager<Options>.getInstance().GetCameraBackwardKey()
				|| AManager<Options>.getInstance().GetCameraLeftKey()
				|| AManager<Options>.getInstance().GetCameraRightKey()
			){
				firstPersonUnit.interruptTask(new TaskAdventureWalk(firstPersonUnit));
				AManager<GUIManager>.getInstance().adventureStorage = null;
			}
		}
	}
	
	/// <summary>
	/// Sums one unit vector per held movement key, so opposite keys cancel and a diagonal has
	/// length about 1.41, as the sum is not normalised. The sum is rotated by the unit's snapped
	/// heading: facing 90 degrees with forward and right held, (1,0,1) becomes (1,0,-1). Returns
	/// zero when no unit is controlled.
	/// </summary>
	public Vector3 FirstPersonControlsGetDirectionVector(){
	
		if(firstPersonUnit == null)	
			return Vector3.zero;
	
		Vector3 movementDirection = Vector3.zero;
		if (AManager<Options>.getInstance().GetCameraForwardKey())
		{
			movementDirection = movementDirection + Vector3.forward;
		}
		if (AManager<Options>.getInstance().GetCameraBackwardKey())
		{
			movementDirection = movementDirection + Vector3.back;
		}
		if (AManager<Options>.getInstance().GetCameraLeftKey())
		{
			movementDirection = movementDirection + Vector3.left;
		}
		if (AManager<Options>.getInstance().GetCameraRightKey())
		{
			movementDirection = movementDirection + Vector3.right;
		}
		
		return firstPersonUnit.transform.rotation * movementDirection;
	}

	/// <summary>
	/// Shows the designation overlay, enters design mode and replaces any selector with a fresh one
	/// for designType, created at y -4 and moved to the cursor by ChooseStartDesignation. It is
	/// called again after each commit, so designing continues with a new box until it is cancelled.
	/// </summary>
	public void StartDesigning(){
		AManager<DesignManager>.getInstance().ShowDesignations();
		designing = true;
		if(currentSelectBox != null){
			DestroyImmediate(currentSelectBox.gameObject);
		}
		switch (designType){
			case eDesignType.MINE : 
			case eDesignType.BUILD : 
			case eDesignType.CHOP : 
			case eDesignType.ROAD : 
				currentSelectBox = Instantiate(GenericDesignationSelector,new Vector3(0, -4f, 0),Quaternion.identity) as Transform;
				// One generic prefab covers four types, so each copy is told which one it is.
				currentSelectBox.GetComponent<GenericDesignation>().designType = designType;
				break;
			case eDesignType.FARM : 
				currentSelectBox = Instantiate(FarmDesignationSelector,new Vector3(0, -4f, 0),Quaternion.identity) as Transform;
				break;
			case eDesignType.HALL : 
				currentSelectBox = Instantiate(HallDesignationSelector,new Vector3(0, -4f, 0),Quaternion.identity) as Transform;
				break;
			case eDesignType.LIVESTOCK : 
				currentSelectBox = Instantiate(LivestockDesignationSelector,new Vector3(0, -4f, 0),Quaternion.identity) as Transform;
				break;
			// Structure placement uses a BuildStructure as the selector and clears any current
			// selection, calling Deselect first when the object is tagged Ballista.
			case eDesignType.STRUCTURE :
				if(currentSelectBox != null)
					Destroy(currentSelectBox.gameObject);
				currentSelectBox = Instantiate(buildObj,new Vector3(0, -4f, 0),Quaternion.identity) as Transform;
				currentSelectBox.GetComponent<BuildStructure>().Init(true);
				if(selectedObject != null){
					if(selectedObject.gameObject.tag == "Ballista"){
						selectedObject.GetComponent<Ballista>().Deselect();
					}
					selectedObject = null;
				}
				
				break;
			case eDesignType.GUARD :
				
				currentSelectBox = Instantiate(AManager<DesignManager>.getInstance().guardPointSelector,new Vector3(0, -4f, 0),Quaternion.identity) as Transform;
				break;
			case eDesignType.PATROL :
				currentSelectBox = Instantiate(patrolBox,new Vector3(0, -4f, 0),Quaternion.identity) as Transform;
				// Each start of patrol designing begins a new, empty route.
				patrolroute = new Timber_and_Stone.PatrolRoute();
				break;
	    }
	}
	
	/// <summary>
	/// Runs each frame while designing. In PATROL mode a right click removes the last patrol point
	/// and returns. Otherwise a right click cancels when placing a structure or guard point, or
	/// before a start point is fixed. A left-click release with no start point yet fixes one and
	/// switches to selecting; from then on SelectDesignArea runs instead of ChooseStartDesignation.
	/// </summary>
	public void Design(){
		
		//Right Click removes the last patrol point
		if(designType == eDesignType.PATROL && Input.GetMouseButtonUp(1) && !AManager<GUIManager>.getInstance().mouseInGUI && !cameraRotate){
			if(patrolroute.patrolPoints.Count > 0){
				patrolroute.RemoveLastPoint();
			}
			
			return;
		}
		// While an area is being dragged, right click is left to SelectDesignArea, which restarts
		// the selector instead of ending design mode.
		if(Input.GetMouseButtonUp(1) && !AManager<GUIManager>.getInstance().mouseInGUI && !cameraRotate && (designType == eDesignType.STRUCTURE || !selecting || designType == eDesignType.GUARD)){
			CancelDesigning(false);
			// ResetInputAxes clears button and axis state for the rest of the frame, so the same
			// release is not read again by later code.
			Input.ResetInputAxes();
		}else{
		
			if (Input.GetMouseButtonUp(0) && !selecting && !AManager<GUIManager>.getInstance().mouseInGUI){
				// Clears the size DesignManager last saw, for a fresh drag.
				AManager<DesignManager>.getInstance().lastSize = Vector3.zero;
				selecting = true;
				// Only area designations hand their box to the GUI; structures, patrol points and
				// guard points do not.
				if(designType != eDesignType.STRUCTURE && designType != eDesignType.PATROL && designType != eDesignType.GUARD) 
					AManager<GUIManager>.getInstance().designSelection = currentSelectBox; 
			}
			
			if(selecting){
				SelectDesignArea();
			}else{
				ChooseStartDesignation();
				
			}
		}
	}
	/// <summary>
	/// Moves the selector to the block under the cursor each frame until the start point is fixed,
	/// recording the chunk in selectedChunk and the block in startSelectPick. Build, chop,
	/// structure and patrol use the picked block plus the pick's third vector; mine, road and the
	/// other types use the picked block itself.
	/// </summary>
	public void ChooseStartDesignation(){
		RaycastHit pick;
		Vector3[] kvp;
		if(Physics.Raycast(currentCamera.ScreenPointToRay(Input.mousePosition), out pick)){
			//if the object is the pickplane do a custom to separate them
			if(pick.transform.tag == "PickPlane"){
				Vector3 direction = (pick.point - currentCamera.transform.position);
				direction = direction.normalized;
				kvp = AManager<ChunkManager>.getInstance().Pick(pick.point, direction, true);
			}else{
				kvp = AManager<ChunkManager>.getInstance().Pick(currentCamera.transform.position, currentCamera.ScreenPointToRay(Input.mousePosition).direction, true);
			}
		}else{
			kvp = AManager<ChunkManager>.getInstance().Pick(currentCamera.transform.position, currentCamera.ScreenPointToRay(Input.mousePosition).direction, true);
		}
		if(kvp == null){
			return;
		}
		selectedChunk = kvp[0];
		Vector3 blockLocation = new Vector3(kvp[1].x,kvp[1].y,kvp[1].z);
		
		//if all build, build above
		Vector3 newPosition = Vector3.zero;
		Vector3 newTransform = Vector3.zero;
		
		// The local newPosition shadows the camera field of the same name, so the camera's eased
		// position is untouched. Area boxes shift by half a voxel on each axis: with voxelSize 1,
		// a world position of (4,10,7) puts the box at (3.5,9.5,6.5). Structures and patrol points
		// drop only half a voxel on y.
		switch (designType){
			
			case eDesignType.BUILD :
			case eDesignType.CHOP :
				if(designType == eDesignType.CHOP)
					currentSelectBox.transform.tag = "Chop Designation";
				newPosition = blockLocation + kvp[2];
				startSelectPick = newPosition;
				newTransform = AManager<ChunkManager>.getInstance().GetWorldPosition(selectedChunk, newPosition);
				newTransform += new Vector3(-voxelSize/2,-voxelSize/2,-voxelSize/2);
				currentSelectBox.position = newTransform;
				break;
			case eDesignType.MINE :
			case eDesignType.ROAD :
				newPosition = blockLocation;
				startSelectPick = newPosition;
				newTransform = AManager<ChunkManager>.getInstance().GetWorldPosition(selectedChunk, newPosition);
				newTransform += new Vector3(-voxelSize/2,-voxelSize/2,-voxelSize/2);
				currentSelectBox.position = newTransform;
				break;
			case eDesignType.STRUCTURE :
				newPosition = blockLocation + kvp[2];
				startSelectPick = newPosition;
				newTransform = AManager<ChunkManager>.getInstance().GetWorldPosition(selectedChunk, newPosition);
				newTransform += new Vector3(0,-voxelSize/2,0);
				currentSelectBox.position = newTransform;
	   			// The structure also records the chunk and block it starts from.
	   			currentSelectBox.GetComponent<BuildStructure>().SetStartPositions(selectedChunk, newPosition);
				break;
			case eDesignType.PATROL :
				newPosition = blockLocation + kvp[2];
				startSelectPick = newPosition;
				newTransform = AManager<ChunkManager>.getInstance().GetWorldPosition(selectedChunk, newPosition);
				newTransform += new Vector3(0,-voxelSize/2,0);
				currentSelectBox.position = newTransform;
				break;
			default :
				newPosition = blockLocation;
				startSelectPick = newPosition;
				newTransform = AManager<ChunkManager>.getInstance().GetWorldPosition(selectedChunk, newPosition);
				newTransform += new Vector3(-voxelSize/2,-voxelSize/2,-voxelSize/2);
				currentSelectBox.position = newTransform;
				break;
		}
		
	}
	
	/// <summary>
	/// Leaves design mode and destroys the selector; only a full cancel also hides the designation
	/// overlay, so Design's right-click cancel, which passes false, keeps it showing.
	/// </summary>
	public void CancelDesigning(bool fullCancel){
		if(fullCancel){
			AManager<DesignManager>.getInstance().HideDesignations();
		}
		selecting = false;
		designing = false;
		startSelecting = false;
		
		if(currentSelectBox!=null)
			Destroy(currentSelectBox.gameObject);
		
		AManager<GUIManager>.getInstance().designSelection = null;
	}

	/// <summary>
	/// Handles the stage after the start point is fixed. Structures, patrol points and guard points
	/// are placed in one step and return at once. Area types instead size the box from the start
	/// block to the block under the cursor every frame, preview it through DesignManager, and
	/// commit on the next left-button press.
	/// </summary>
	public void SelectDesignArea()
	{	
		if(designType == eDesignType.STRUCTURE){
			//place structure here
			if(currentSelectBox.GetComponent<BuildStructure>().canBuild){
				//attach to crafting layer
				currentSelectBox.GetComponent<BuildStructure>().choosing = false;
				currentSelectBox.GetComponent<BuildStructure>().AddBlocks(-97);
				currentSelectBox.GetComponent<BuildStructure>().resourceCheck = 1f;
				// Once handed to CraftingManager the box is no longer tracked here;
				// currentSelectBox is cleared before any new selector is made.
				AManager<CraftingManager>.getInstance().AddStructure(currentSelectBox);
				
				selecting = false;
				designing = false;
				Transform oldSelectBox = currentSelectBox;
				currentSelectBox = null;
				if(Input.GetKey(KeyCode.LeftShift)){
					//only start designating again if the shift key is being held down
					StartDesigning();
					// The new structure selector takes the old one's rotation, so repeated
					// placements keep their orientation.
					currentSelectBox.GetComponent<BuildStructure>().rotation = oldSelectBox.GetComponent<BuildStructure>().rotation;
					currentSelectBox.rotation = oldSelectBox.rotation;
				}else{
					Input.ResetInputAxes();
				}
				
			}else{
				// A blocked placement only drops back to choosing; the same selector stays for
				// another try.
				selecting = false;
				Input.ResetInputAxes();
			}
			return;
		}
		if(designType == eDesignType.PATROL){
			//add a patrol point
			if(currentSelectBox.GetComponent<PatrolSelector>().canPlace && patrolroute.AddPatrolPoint(currentSelectBox)){
				currentSelectBox.GetComponent<PatrolSelector>().placed = true;
				currentSelectBox = Instantiate(patrolBox,new Vector3(0, -4f, 0),Quaternion.identity) as Transform;
			} 
			Input.ResetInputAxes();
			
			selecting = false;
			return;
		}
		if(designType == eDesignType.GUARD){
			//add a guard point
			if(currentSelectBox.GetComponent<GuardPoint>().canPlace){
				designing = false;
				AManager<DesignManager>.getInstance().AddGuardPoint(currentSelectBox);
				currentSelectBox = null;	
				StartDesigning();			
			}
			Input.ResetInputAxes();
			
			selecting = false;
			return;
		}
		
		RaycastHit pick;
		Vector3[] kvp;
		if(Physics.Raycast(currentCamera.ScreenPointToRay(Input.mousePosition), out pick)){
			if(pick.transform.tag == "PickPlane"){
				Vector3 direction = (pick.point - currentCamera.transform.position);
				direction = direction.normalized;
				kvp = AManager<ChunkManager>.getInstance().Pick(pick.point, direction, true);
			}else{
				kvp = AManager<ChunkManager>.getInstance().Pick(currentCamera.transform.position, currentCamera.ScreenPointToRay(Input.mousePosition).direction, true);
			}
		}else{
			kvp = AManager<ChunkManager>.getInstance().Pick(currentCamera.transform.position, currentCamera.ScreenPointToRay(Input.mousePosition).direction, true);
		}
		// With no block under the cursor, the box keeps its last size for this frame.
		if(kvp == null)
			return;
			Vector3 newBlockLocation = kvp[0];
			Vector3 blockLocation = kvp[1];
			
			bool mapped;
			// In the same chunk, block coordinates compare directly; otherwise the chunk
			// difference is converted into blocks.
			if(newBlockLocation == selectedChunk)
				mapped = true;
			else mapped = false;
			int x;
			int z;
			if(mapped){
				x = (int)(blockLocation.x-startSelectPick.x);
				z = (int)(blockLocation.z-startSelectPick.z);
			}else{
				int mChunkX = (int)(selectedChunk.x-newBlockLocation.x);
				int mChunkZ = (int)(selectedChunk.z-newBlockLocation.z);
				
				// With chunkSizeX 16, a start at x 14 and the cursor at x 2 in the next chunk,
				// mChunkX is -1 and x = 16 - 14 + 2 = 4.
				x = (int)((chunkSizeX*-mChunkX)-startSelectPick.x+blockLocation.x);
				z = (int)((chunkSizeZ*-mChunkZ)-startSelectPick.z+blockLocation.z);
			}
			
			// Makes the span include both ends while keeping its sign: 4 becomes 5 (blocks 14 to
			// 18), and a start at 5 with the cursor at 3 gives -2, then -3. A zero span becomes 1,
			// so at least one block is selected.
			if(x > 0)
				x++;
			if(x < 0)
				x--;
			if(z > 0)
				z++;
			if(z < 0)
				z--;
			
			if(x == 0 || x == -1)
				x = 1;
			if(z == 0 || z == -1)
				z = 1;
			// Each side is limited to 50 blocks in either direction.
			if(x > 50)
				x = 50;
			if(z > 50)
				z = 50;
			if(x < -50)
				x = -50;
			if(z < -50)
				z = -50;
			
		
			// A positive span anchors the box half a voxel below the start block's position on
			// that axis; a negative span anchors it half a voxel above, and the negative scale
			// extends the box back toward lower coordinates.
			Vector3 mapCorner = AManager<ChunkManager>.getInstance().GetWorldPosition(selectedChunk, startSelectPick);
			
			if(x < 0)
				currentSelectBox.position = new Vector3(mapCorner.x+(voxelSize/2),currentSelectBox.position.y,currentSelectBox.position.z);
			else
				currentSelectBox.position = new Vector3(mapCorner.x-(voxelSize/2),currentSelectBox.position.y,currentSelectBox.position.z);
			
			if(z < 0)
				currentSelectBox.position = new Vector3(currentSelectBox.position.x,currentSelectBox.position.y,mapCorner.z+(voxelSize/2));
			else
				currentSelectBox.position = new Vector3(currentSelectBox.position.x,currentSelectBox.position.y,mapCorner.z-(voxelSize/2));
			
			
			// Scale carries the signed span in blocks on x and z; y is the height, changed only by
			// the arrow keys below.
			currentSelectBox.localScale = new Vector3(x,currentSelectBox.localScale.y,z);
			
			//Treat Right Click as Cancel
			if(Input.GetMouseButtonUp(1)&& !AManager<GUIManager>.getInstance().mouseInGUI && !cameraRotate && selecting){
				CancelDesigning(false);
				StartDesigning();
				Input.ResetInputAxes();
			}else{
				
				if(designType == eDesignType.BUILD || designType == eDesignType.CHOP){
					if(designType == eDesignType.BUILD){
						AManager<DesignManager>.getInstance().SelectingBuildArea((Vector3)currentSelectBox.localScale, selectedChunk+Vector3.up,startSelectPick+Vector3.down,currentSelectBox);
					}else{
						AManager<DesignManager>.getInstance().SelectingChopArea((Vector3)currentSelectBox.localScale, selectedChunk+Vector3.up,startSelectPick+Vector3.down,currentSelectBox);
					}
					// Up and down arrows change the box height one block at a time, never below 1.
					if(Input.GetKeyDown(KeyCode.UpArrow)){
						currentSelectBox.localScale += new Vector3(0,1,0);
					}
					if(Input.GetKeyDown(KeyCode.DownArrow)){
						if(currentSelectBox.localScale.y > 1f)
							currentSelectBox.localScale += new Vector3(0,-1,0);
					}
				}
				
				if(designType == eDesignType.ROAD){
					AManager<DesignManager>.getInstance().SelectingRoadArea((Vector3)currentSelectBox.localScale, selectedChunk+Vector3.up,startSelectPick+Vector3.down,currentSelectBox);
					if(Input.GetKeyDown(KeyCode.UpArrow)){
						currentSelectBox.localScale += new Vector3(0,1,0);
					}
					if(Input.GetKeyDown(KeyCode.DownArrow)){
						if(currentSelectBox.localScale.y > 1f)
							currentSelectBox.localScale += new Vector3(0,-1,0);
					}
				}
				
				if(designType == eDesignType.MINE){
					AManager<DesignManager>.getInstance().SelectingMineArea((Vector3)currentSelectBox.localScale, selectedChunk+Vector3.up,startSelectPick+Vector3.down,currentSelectBox);
					if(Input.GetKeyDown(KeyCode.UpArrow)){
						currentSelectBox.localScale += new Vector3(0,1,0);
					}
					if(Input.GetKeyDown(KeyCode.DownArrow)){
						if(currentSelectBox.localScale.y > 1f)
							currentSelectBox.localScale += new Vector3(0,-1,0);
					}
				}
			
				// The commit fires on a button press while the start was fixed on a release, so a
				// drag takes two clicks.
				if(Input.GetMouseButtonDown(0) && !AManager<GUIManager>.getInstance().mouseInGUI){
				//create designations in the manager near this area
					
					if(designType == eDesignType.BUILD){
						// A start block above the top of its chunk moves to y 0 in the chunk
						// above: with chunkSizeY 16, a start at y 16 becomes chunk y+1, y 0.
						if(startSelectPick.y > AManager<WorldManager>.getInstance().chunkSizeY-1){
							selectedChunk.y+=1;
							startSelectPick.y = 0;
						}
						AManager<DesignManager>.getInstance().CloseBuildSelection(selectedChunk, startSelectPick, buildTile, currentSelectBox);

					}else if(designType == eDesignType.MINE){
						if(startSelectPick.y > AManager<WorldManager>.getInstance().chunkSizeY-1){
							selectedChunk.y+=1;
							startSelectPick.y = 0;
						}
						AManager<DesignManager>.getInstance().CloseMineSelection(selectedChunk, startSelectPick, currentSelectBox);					
					}else if(designType == eDesignType.ROAD){
						if(startSelectPick.y > AManager<WorldManager>.getInstance().chunkSizeY-1){
							selectedChunk.y+=1;
							startSelectPick.y = 0;
						}
						AManager<DesignManager>.getInstance().CloseRoadSelection(selectedChunk, startSelectPick, currentSelectBox);
					}else if(designType == eDesignType.CHOP){
						if(startSelectPick.y > AManager<WorldManager>.getInstance().chunkSizeY-1){
							selectedChunk.y+=1;
							startSelectPick.y = 0;
						}
						AManager<DesignManager>.getInstance().CloseChopSelection(selectedChunk, startSelectPick, currentSelectBox);
					}else{
						// Remaining area types such as farm, hall and livestock add every
						// footprint block here, walking i from the start x and k from the start z
						// in the span's direction. A coordinate past a chunk's end maps into the
						// neighbouring chunk: with chunkSizeX 16, i 17 becomes slot 1 in chunk
						// x+1, and i -1 becomes slot 15 in chunk x-1. One chunk step is applied
						// per axis.
						if(x > 0){
							for(int i = (int)startSelectPick.x; i < startSelectPick.x+x; i++){
								if(z > 0){
									Debug.Log("northeast");
									for(int k = (int)startSelectPick.z; k < startSelectPick.z+z; k++){
										int slotX;
										int slotZ;
										Vector3 newChunk;
										if(i >= chunkSizeX){
											slotX = i-chunkSizeX;
											newChunk = new Vector3(selectedChunk.x+1,selectedChunk.y,selectedChunk.z);
										}else{
											slotX = i;
											newChunk = selectedChunk;
										}
										if(k >= chunkSizeZ){
											slotZ = k-chunkSizeZ;
											newChunk.z += 1;
										}else{
											slotZ = k;
										}
		
										currentSelectBox.GetComponent<ADesignation>().AddBlock(newChunk, new Vector3(slotX, startSelectPick.y, slotZ));
		
									}
								}else{
									// For a negative z span, k runs from start+z+1 up to the
									// start: a start at 2 with z -3 covers 0, 1 and 2.
									for(int k = (int)startSelectPick.z+z+1; k < startSelectPick.z+1; k++){
										int slotX;
										int slotZ;
										Vector3 newChunk;
										if(i >= chunkSizeX){
											slotX = i-chunkSizeX;
											newChunk = new Vector3(selectedChunk.x+1,selectedChunk.y,selectedChunk.z);
										}else{
											slotX = i;
											newChunk = selectedChunk;
										}
										if(k < 0){
											slotZ = chunkSizeZ+k;
											newChunk.z -= 1;
										}else{
											slotZ = k;
										}
		
										currentSelectBox.GetComponent<ADesignation>().AddBlock(newChunk, new Vector3(slotX, startSelectPick.y, slotZ));
		
									}
								}
							}
						}else{
							// Negative x spans walk the same way as negative z: a start at 2 with
							// x -3 covers 0, 1 and 2.
							for(int i = (int)startSelectPick.x+x+1; i < (int)startSelectPick.x+1; i++){
								if(z > 0){
									for(int k = (int)startSelectPick.z; k < startSelectPick.z+z; k++){
										int slotX;
										int slotZ;
										Vector3 newChunk;
										if(i < 0){
											slotX = chunkSizeX+i;
											newChunk = new Vector3(selectedChunk.x-1,selectedChunk.y,selectedChunk.z);
										}else{
											slotX = i;
											newChunk = selectedChunk;
										}
										if(k >= chunkSizeZ){
											slotZ = k-chunkSizeZ;
											newChunk.z += 1;
										}else{
											slotZ = k;
										}
		
										currentSelectBox.GetComponent<ADesignation>().AddBlock(newChunk, new Vector3(slotX, startSelectPick.y, slotZ));
		
									}
								}else{
									for(int k = (int)startSelectPick.z+z+1; k < startSelectPick.z+1; k++){
										int slotX;
										int slotZ;
										Vector3 newChunk;
										if(i < 0){
											slotX = chunkSizeX+i;
											newChunk = new Vector3(selectedChunk.x-1,selectedChunk.y,selectedChunk.z);
										}else{
											slotX = i;
											newChunk = selectedChunk;
										}
										if(k < 0){
											slotZ = chunkSizeZ+k;
											newChunk.z -= 1;
										}else{
											slotZ = k;
										}
		
										currentSelectBox.GetComponent<ADesignation>().AddBlock(newChunk, new Vector3(slotX, startSelectPick.y, slotZ));
		
									}
								}
							}
						}
					}
					
					// The chosen tile or crop is copied onto the box before DesignManager takes
					// it.
					if(designType == eDesignType.BUILD)
						currentSelectBox.GetComponent<GenericDesignation>().tile = buildTile;
					else if(designType == eDesignType.FARM)
						currentSelectBox.GetComponent<FarmDesignation>().crop = cropType;
						
					// After handing over, the box is dropped here and StartDesigning spawns a new
					// one, so the player can keep designating until a right-click cancel.
					AManager<DesignManager>.getInstance().AddDesignation(currentSelectBox, designType);
				
					selecting = false;
					currentSelectBox = null;
					AManager<GUIManager>.getInstance().designSelection = null;
				
					Input.ResetInputAxes();
					StartDesigning(); 
				}
			}
	}
	
	/// <summary>
	/// Free-flight update. While rotating with the right button held, mouse motion turns pitch and
	/// yaw and the movement keys accelerate along the camera's axes. It then lifts the rig out of
	/// solid blocks, eases newPosition toward the target with SmoothDamp, keeps the rig at or above
	/// y -4.6 and tracks the right-button hold.
	/// </summary>
	public void FullControlCamera(){
		// Keeps the camera at the rig's origin, so moving the rig moves the view.
		currentCamera.transform.localPosition = Vector3.zero;
		float realTime = Time.realtimeSinceStartup;
		// Uses real time; a frame that took half a second or more skips input for that frame.
		float frameDeltaTime = realTime - _timeAtLastFrame;
		_timeAtLastFrame = realTime;
		Vector3 accel = Vector3.zero;
		if(frameDeltaTime < 0.5f && cameraRotate)
		{
			float VERTmove = Input.GetAxis("Mouse Y") * AManager<Options>.getInstance().rotateSpeed;
			ytargetRotation += -VERTmove;
			// Pitch is wrapped to under one turn and clamped to ±90; yaw only wraps.
			ytargetRotation = ytargetRotation%360.0f;
			ytargetRotation = Mathf.Clamp(ytargetRotation, -90.0f, 90.0f);

			var HORmove = Input.GetAxis("Mouse X") * AManager<Options>.getInstance().rotateSpeed;
			xtargetRotation += HORmove;
			xtargetRotation = xtargetRotation%360.0f;
			
			// Quaternion.Lerp clamps its factor to 1, so a factor of 25 sets the rotation to the
			// target at once.
			currentCamera.transform.localRotation = Quaternion.Lerp(currentCamera.transform.localRotation, Quaternion.Euler(ytargetRotation, 0.0f, 0.0f), 25f);		
			currentCamera.transform.parent.rotation = Quaternion.Lerp(currentCamera.transform.parent.rotation, Quaternion.Euler(0.0f, xtargetRotation, 0.0f), 25f);
	
			if(AManager<Options>.getInstance().GetCameraLeftKey())
				accel += currentCamera.transform.right * (-AManager<Options>.getInstance().scrollSpeed *1.25f);
			if(AManager<Options>.getInstance().GetCameraRightKey())
				accel += currentCamera.transform.right * (AManager<Options>.getInstance().scrollSpeed*1.25f);
			if(AManager<Options>.getInstance().GetCameraBackwardKey())
				accel += currentCamera.transform.forward * (-AManager<Options>.getInstance().scrollSpeed*1.25f);
			if(AManager<Options>.getInstance().GetCameraForwardKey())
				accel += currentCamera.transform.forward * (AManager<Options>.getInstance().scrollSpeed*1.25f);
	
			if(Input.GetKey(KeyCode.LeftShift))
				accel *= 4f;
		}
	
		if(gameHasFocus)
			transform.position = newPosition;

		// Nudges the rig up 0.01 at a time while the block 0.2 ahead of and 0.2 below it is solid,
		// stopping at a broken position, above the shown depth level, or where GetBlockAt returns
		// 0.
		while(true){
			Timber_and_Stone.Coordinate selection = Timber_and_Stone.Coordinate.FromWorld(transform.position+(fullCamera.transform.forward*0.2f)+Vector3.down*0.2f);
			if (AManager<ChunkManager>.getInstance().BrokenPosition(selection.chunk, selection.block)) {
				break;
			}
			if (AManager<ChunkManager>.getInstance().shownZLevel < selection.chunk.y || AManager<ChunkManager>.getInstance().GetBlockAt(selection) == 0) {
				break;
			}
			transform.Translate(new Vector3(0f, 0.01f, 0f));
			newPosition = transform.position;
		}
		// Smooth time is 0.35 seconds on real frame time; the result reaches the transform on the
		// next frame.
		newPosition = Vector3.SmoothDamp(newPosition, transform.position+accel, ref posVelocity, 0.35f, Mathf.Infinity, frameDeltaTime);
	
		if(transform.position.y < -4.6f){
			transform.position = new Vector3(transform.position.x, -4.6f, transform.position.z);
			newPosition = transform.position;
		}
	
		// Clearing here, one frame after the release, keeps Update from treating the release that
		// ended a rotation as an order.
		if (rightClickReset == true){
			cameraRotate = false;
			rightClickReset = false;
			Screen.lockCursor = false;
		}
		if(Input.GetMouseButtonUp(1)){
				rightClickCounter = 0.0f;
				if(cameraRotate){
					rightClickReset = true;
				}
			}
			if(Input.GetMouseButton(1)){
				rightClickCounter = rightClickCounter + (1f*frameDeltaTime);
				// After 0.25 seconds of holding, the hold becomes rotation and the cursor is
				// locked.
				if(rightClickCounter > 0.25f){
				 	cameraRotate = true;
					Screen.lockCursor = true;
				}
		 }
	
	}
	
	/// <summary>
	/// Target pitch and yaw for free flight in degrees, seeded by SwitchCamera and updated by
	/// FullControlCamera.
	/// </summary>
	float ytargetRotation = 0.0f;
	private float xtargetRotation = 0.0f;
	/// <summary>
	/// Overhead camera update: pans the rig from a middle-button drag, screen-edge hover or
	/// movement keys, zooms the child camera along its forward axis, rotates the rig about y while
	/// the right button is held or the rotate keys are pressed, and clamps the rig to the world
	/// edges.
	/// </summary>
	public void RTSCamera()
	{
		float realTime = Time.realtimeSinceStartup;
		float frameDeltaTime = realTime - _timeAtLastFrame;
		_timeAtLastFrame = realTime;
		//Horizontal/Vertical Scroll
		float mouseX = Input.mousePosition.x;
		float mouseY = Input.mousePosition.y;
		
		Vector3 movement = Vector3.zero;
		Vector3 ZSpeed = Vector3.zero;
		if(frameDeltaTime < 0.5f){
			
			//Allow for camera scrolling
			if(Input.GetMouseButton(2)){
				// A middle-button drag pans at five times the scroll speed per unit of mouse
				// movement.
				movement += transform.right * (Input.GetAxis("Mouse X")*5f*AManager<Options>.getInstance().scrollSpeed);    //move on x
				movement += transform.forward * (Input.GetAxis("Mouse Y")*5f*AManager<Options>.getInstance().scrollSpeed);    //move on z
				Screen.lockCursor = true;
			}
		
			// Edge hover or a key adds one step of scroll speed in each direction; Shift then
			// multiplies the sum by four.
			if (mouseX < scrollArea || AManager<Options>.getInstance().GetCameraLeftKey())     {
				movement += transform.right * (-AManager<Options>.getInstance().scrollSpeed);    //move on x
			}
		
			if (mouseX >= Screen.width - scrollArea || AManager<Options>.getInstance().GetCameraRightKey())  {
				movement += transform.right * (AManager<Options>.getInstance().scrollSpeed);    //move on x
			}
		
			if (mouseY < scrollArea || AManager<Options>.getInstance().GetCameraBackwardKey()) {
				movement += transform.forward * (-AManager<Options>.getInstance().scrollSpeed);    //move on z            
			}
		
			if (mouseY >= Screen.height - scrollArea || AManager<Options>.getInstance().GetCameraForwardKey()) {
				movement += transform.forward * (AManager<Options>.getInstance().scrollSpeed);    //move on z
			}
		
			if(Input.GetKey(KeyCode.LeftShift))
				movement *= 4f;
		
			
			//Zoom
			if(Input.GetAxis("Mouse ScrollWheel") < 0f && (currentCamera.transform.localPosition.y < 70f && !Input.GetKey(KeyCode.LeftAlt) && !AManager<GUIManager>.getInstance().mouseInGUI) || AManager<Options>.getInstance().GetCameraZoomOutKey()) {
				ZSpeed = Vector3.forward * -AManager<Options>.getInstance().zoomSpeed * frameDeltaTime;
			}
			if(Input.GetAxis("Mouse ScrollWheel") > 0f && (currentCamera.transform.localPosition.y > -3f && !Input.GetKey(KeyCode.LeftAlt) && !AManager<GUIManager>.getInstance().mouseInGUI) || AManager<Options>.getInstance().GetCameraZoomInKey()) {
				ZSpeed = Vector3.forward * AManager<Options>.getInstance().zoomSpeed  * frameDeltaTime;
			}
			
		}
		
		// Zoom moves the child camera directly, without smoothing.
		currentCamera.transform.Translate(ZSpeed);
		newPosition = Vector3.SmoothDamp(newPosition, transform.position+movement, ref posVelocity, 0.35f, Mathf.Infinity, frameDeltaTime);
		
		float rotMove = 0f;
			
		if (rightClickReset == true){
			cameraRotate = false;
			rightClickReset = false;
		}
		if(Input.GetMouseButtonUp(1)){
			rightClickCounter = 0.0f;
			if(cameraRotate){
				rightClickReset = true;
			}
		}
		if(Input.GetMouseButton(1)){
			rightClickCounter = rightClickCounter + (1f*frameDeltaTime);
			if(rightClickCounter > 0.25f){
				 cameraRotate = true;
				 Screen.lockCursor = true;
				 rotMove = AManager<Options>.getInstance().rotateSpeed*Input.GetAxis("Mouse X");
			}
		}
		// The rotate keys override mouse rotation in the same frame.
		if(AManager<Options>.getInstance().GetCameraRotateLeftKey())
			rotMove = AManager<Options>.getInstance().rotateSpeed;
		if(AManager<Options>.getInstance().GetCameraRotateRightKey())
			rotMove = -AManager<Options>.getInstance().rotateSpeed;
		// The cursor stays locked only while the right or middle button is held.
		if(Screen.lockCursor & !Input.GetMouseButton(1) && !Input.GetMouseButton(2)){
			Screen.lockCursor = false;
		}
		if(gameHasFocus)
			transform.position = newPosition;
		
		transform.Rotate(0,rotMove,0);
		
		//Stop at world edges
		if(transform.position.x < -worldEdge){
			transform.position = new Vector3(-worldEdge,transform.position.y,transform.position.z);
			// newPosition is clamped too, so the next SmoothDamp does not pull the rig back past
			// the edge.
			newPosition = new Vector3(-worldEdge,newPosition.y,newPosition.z);
		}else if(transform.position.x > worldEdge){
			transform.position = new Vector3(worldEdge,transform.position.y,transform.position.z);
			newPosition = new Vector3(worldEdge,newPosition.y,newPosition.z);
		}
		if(transform.position.z < -worldEdge){
			transform.position = new Vector3(transform.position.x,transform.position.y,-worldEdge);
			newPosition = new Vector3(newPosition.x,newPosition.y,-worldEdge);
		}else if(transform.position.z > worldEdge){
			transform.position = new Vector3(transform.position.x,transform.position.y,worldEdge);
			newPosition = new Vector3(newPosition.x,newPosition.y,worldEdge);
		}
	}
	
	//targetting for ballistas
	public void Target(Transform firingUnit){
		// Starts ballista targetting: stores the firing unit and spawns a target box, which
		// FindTarget moves each frame until a click.
		unit = firingUnit;
		targetting = true;
		currentSelectBox = Instantiate(targetBox,new Vector3(0, -4f, 0),Quaternion.identity) as Transform;
	}
	
	//targetting mouse events
	public void FindTarget(){
		// Picks like the designation code, then places the box at the picked block plus the third
		// pick vector, shifted by half a voxel on each axis.
		RaycastHit pick;
		Vector3[] kvp;
		if(Physics.Raycast(currentCamera.ScreenPointToRay(Input.mousePosition), out pick)){
			if(pick.transform.tag == "PickPlane"){
				Vector3 direction = (pick.point - currentCamera.transform.position);
				direction = direction.normalized;
				kvp = AManager<ChunkManager>.getInstance().Pick(
					pick.point, 
					direction, 
					true);
			}else{
				kvp = AManager<ChunkManager>.getInstance().Pick(
					currentCamera.transform.position, 
					currentCamera.ScreenPointToRay(Input.mousePosition).direction, 
					true);
			}
		}else{
			kvp = AManager<ChunkManager>.getInstance().Pick(
				currentCamera.transform.position, 
				currentCamera.ScreenPointToRay(Input.mousePosition).direction, 
				true);
		}
		
		// The box moves only when a voxel is picked, as with the designation picks; the clicks
		// below still end targetting.
		if(kvp != null){
			selectedChunk = kvp[0];
			Vector3 blockLocation = new Vector3(kvp[1].x,kvp[1].y,kvp[1].z);
			
			Vector3 newPosition = blockLocation + kvp[2];
			startSelectPick = newPosition;
			Vector3 newTransform = AManager<ChunkManager>.getInstance().GetWorldPosition(selectedChunk, newPosition);
			newTransform += new Vector3(-voxelSize/2,-voxelSize/2,-voxelSize/2);
			currentSelectBox.position = newTransform;
		}
		
		//if the player right clicks, exit targetting
		if(Input.GetMouseButtonDown(1) && !cameraRotate){
			targetting = false;
			Destroy(currentSelectBox.gameObject);
		}
		
		//if the player left clicks, end targetting
		if(Input.GetMouseButtonDown(0)){
			targetting = false;
			Destroy(currentSelectBox.gameObject);
		}
		
	}
	
	//helper method to determine what worldPosition is being hovered over
	public Vector3 WorldPositionAtMouse(){
		// Returns the world position of the block under the cursor, or Vector3.zero when nothing
		// is picked; callers cannot tell that result apart from a block at the origin.
		RaycastHit pick;
		Vector3[] kvp;
		if(Physics.Raycast(currentCamera.ScreenPointToRay(Input.mousePosition), out pick)){
			//if the object is the pickplane do a custom to separate them
			if(pick.transform.tag == "PickPlane"){
				Vector3 direction = (pick.point - currentCamera.transform.position);
				direction = direction.normalized;
				kvp = AManager<ChunkManager>.getInstance().Pick(pick.point, direction, true);
			}else{
				kvp = AManager<ChunkManager>.getInstance().Pick(currentCamera.transform.position, currentCamera.ScreenPointToRay(Input.mousePosition).direction, true);
			}
		}else{
			kvp = AManager<ChunkManager>.getInstance().Pick(currentCamera.transform.position, currentCamera.ScreenPointToRay(Input.mousePosition).direction, true);
		}
		if(kvp == null)
			return Vector3.zero;
		
		return AManager<ChunkManager>.getInstance().GetWorldPosition(kvp[0], kvp[1]);
	}
	
	//window for when playing GUI
	public void OnGUI()
	{
		// Patrol designing keeps the route window on screen.
		if(designing && designType == eDesignType.PATROL)
		{
			AManager<GUIManager>.getInstance().PatrolWindow(patrolroute);
		}
		
		// A selected object that implements IGUIWindow draws its own window on each GUI pass.
		if(selectedObject != null && selectedObject is IGUIWindow){
			IGUIWindow window = (IGUIWindow)selectedObject.GetComponent(typeof(IGUIWindow));
			if(window != null){
				window.GUIwindow();
			}
		}
		
		//render the hover over tooltip
		if(tooltip == null)
			return;
		// The label sits 12 pixels right of and 24 below the cursor; GUI y is measured from the
		// top, so the mouse y is flipped with Screen.height.
		GUI.Label(new Rect(Input.mousePosition.x+12, Screen.height-Input.mousePosition.y+24, Screen.width, 24f), tooltip, AManager<GUIManager>.getInstance().textStyle);
	}
	
	/// <summary>
	/// Monitor-priority handler; it is called because Start registers this instance with
	/// EventManager.
	/// </summary>
	[Timber_and_Stone.API.Event.EventHandler(Timber_and_Stone.API.Event.Priority.Monitor)]
	public void OnUnitDeath(Timber_and_Stone.API.Event.EventDeathPlayableEntity evt){
		APlayableEntity unit = evt.getUnit();
		// When a unit of this faction dies and option slot 2 is on, the game pauses with a zero
		// time scale; the camera code runs on real time and keeps working.
		if(unit.faction == this && AManager<Options>.getInstance().toggleOptions[2]){
			Time.timeScale = 0f;
		}
	}
}
