/*
 * Draws a collapsible, scrollable list of stored resources and a detail panel for one chosen
 * resource, using Unity's immediate-mode GUI. OnGUI opens the list through RenderWindow on every
 * GUI pass, and opens RenderResource only while selectedResource is non-null. Clicking a row sets
 * selectedResource, and the detail panel then positions itself beside the list. The list shares
 * its GameObject with CraftingQueueWindow and StorageCapWindow. Minimize, Maximize, SlideUp and
 * SlideDown shift whichever of those sits directly beneath it, and DropWindow snaps the list next
 * to them after a title-bar drag. Category flags, the scroll offset and the previous pass's row
 * count persist between frames.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Timber_and_Stone;
using Timber_and_Stone.Utility;

public class ResourceWindow : MonoBehaviour {

	/// <summary>
	/// Scroll offset returned by BeginScrollView. It is stored back each pass so the list keeps its
	/// scroll position across frames.
	/// </summary>
	public Vector2 scrollPosition;
	/// <summary>
	/// List window rectangle. RenderWindow sets its height to windowHeight while expanded or to 24
	/// while collapsed, and OnGUI clamps its position to the screen.
	/// </summary>
	public Rect windowRect;

	/// <summary>
	/// Resource shown in the detail panel; null hides the panel. It is set by list rows or recipe
	/// buttons and cleared by the panel's close button.
	/// </summary>
	public Resource selectedResource;
	/// <summary>
	/// Expanded height of the list. The minus button floors it at 300, and the plus button adds 16
	/// with no upper bound. Its starting value is not set in this code.
	/// </summary>
	public int windowHeight;
	public bool windowShown;
	Vector2 clickPosition;
	/// <summary>
	/// Set on mouse-down in the title bar and cleared by DropWindow on mouse-up there, so snapping
	/// happens once per drag.
	/// </summary>
	bool draggingWindow;

	GUIManager guiMgr;
	/// <summary>
	/// Number of 20-pixel rows laid out on the previous pass. It sizes the scroll content on the
	/// next pass, so content height lags one pass behind expanding or collapsing a category; it
	/// starts at 0.
	/// </summary>
	int innerWindowHeight;
	/// <summary>
	/// Expand flags for the list categories. All start false, so every category begins collapsed.
	/// </summary>
	bool menuSeeds, menuRaw, menuBuilding, menuCrafting, menuTools, menuWeapons, menuArmor;
	/// <summary>
	/// Recomputed on each RenderResource call; true when the detail panel would not fit to the
	/// right of the list.
	/// </summary>
	bool openOnLeft;

	/// <summary>
	/// Detail panel rectangle. RenderResource overwrites its position from windowRect on every pass
	/// and its height with 160 or 344, so only its width persists.
	/// </summary>
	Rect resourceRect;

	public void Start(){
		// The list starts collapsed; the first RenderWindow pass then shrinks the height to 24.
		windowShown = false;

		// Cached once. Styles, watchedResources and the per-category sort arrays are all read from
		// this manager.
		guiMgr = GUIManager.getInstance();

		windowRect = new Rect(0, 0, 232, windowHeight);

		// The 436 width matches the panel width hard-coded throughout RenderResource.
		resourceRect = new Rect(0, 0, 436, 160);
	}

	public void OnGUI(){
		// Nothing is drawn while the player controls a unit in first person. This also skips the
		// screen clamp below.
		if (WorldManager.getInstance().controllerObj.GetComponent<ControlPlayer>().firstPersonUnit != null){
			return;
		}

		if (guiMgr.inGame){
			// GUI.Window returns the rectangle including any movement from GUI.DragWindow, so it
			// is stored back. IDs 3 and 4 keep the two windows distinct.
			windowRect = GUI.Window(3, windowRect, RenderWindow, string.Empty, guiMgr.hiddenButtonStyle);

			if (selectedResource != null){
				resourceRect = GUI.Window(4, resourceRect, RenderResource, string.Empty, guiMgr.hiddenButtonStyle);
			}
		}

		// Keeps a 2-pixel margin inside the screen. For example, on a 1280-wide screen a 232-wide
		// window has x clamped to the range 2 to 1046; this also pulls back placements DropWindow
		// pushes off-screen.
		windowRect.x = Mathf.Clamp(windowRect.x, 2, Screen.width - windowRect.width - 2);
		windowRect.y = Mathf.Clamp(windowRect.y, 2, Screen.height - windowRect.height - 2);
	}

	/// <summary>
	/// Window callback, so all rectangles here are local to the window. It draws either the full
	/// list or a 24-pixel title bar, then handles title-bar dragging for both modes.
	/// </summary>
	public void RenderWindow(int windowID){
		Rect rect1, rect2;

		if(windowShown){
			// Height follows windowHeight so the size buttons take effect on the next pass.
			windowRect.height = windowHeight;

			rect1 = new Rect(0,0,232, windowHeight);
			// When toggleOptions[10] is off, an extra background box is drawn under the window
			// style.
			if (!Options.getInstance().toggleOptions[10]){
				GUI.Box(rect1, string.Empty, guiMgr.boxBGStyle);
			}
			GUI.Box(rect1, "Resources    ", guiMgr.windowStyle);

			// Invisible buttons over the arrow texture drawn below. This one shrinks the list by
			// 16, never below 300; for example, 310 becomes max(294, 300) = 300.
			if (GUI.Button(new Rect(rect1.xMin + 8, rect1.yMin + 4, 16, 14), string.Empty, guiMgr.hiddenButtonStyle)){
				windowHeight = Mathf.Max(windowHeight - 16, 300);
			}
			if (GUI.Button(new Rect(rect1.xMin + 28, rect1.yMin + 4, 16, 14), string.Empty, guiMgr.hiddenButtonStyle)){
				windowHeight += 16;
			}
			
			GUI.DrawTexture(new Rect(rect1.xMin - 20, rect1.yMin + 3, 128, 16), guiMgr.arrowButtons2);

			if(GUI.Button(new Rect(rect1.xMax-22, rect1.yMin+3, 20, 18), string.Empty, guiMgr.minimizeButtonStyle)){
				Minimize();
			}


			// Viewport starts under the 28-pixel header and leaves 4 pixels at the bottom.
			Rect scrollRect = new Rect(0, 28, rect1.width-4, windowHeight-32);

			// Content height comes from the previous pass's row count, because the rows are only
			// counted while drawing.
			rect2 = new Rect(0, 0, 180, innerWindowHeight*20);

			scrollPosition = GUI.BeginScrollView(scrollRect, scrollPosition, rect2);

			// Row counter. Header boxes sit at heightSlot*20, and entries sit 4 pixels lower at
			// 4+heightSlot*20.
			int heightSlot = 0;

			GUI.Box(new Rect(4, heightSlot*20, rect1.width-18, 22), string.Empty, guiMgr.boxStyle);
			guiMgr.DrawTextLeft(new Rect(8, 4+heightSlot*20, 192, 18), "Tracking ");
			heightSlot++;

			// Tracked resources are always listed, with no collapse toggle. Each value indexes
			// both resourceObjects and materials.
			for (int i=0; i<guiMgr.watchedResources.Count; i++){
				// Compares component references, so another recipe object with the same name is
				// not highlighted.
				if (selectedResource == ResourceManager.getInstance().resourceObjects[guiMgr.watchedResources[i]].GetComponent<Resource>()){
					GUI.Box(new Rect(8, 4+heightSlot*20, 264, 18), string.Empty, guiMgr.selectedBoxStyle);
				}
				// A transparent button covers the whole row, and the name and amount are drawn
				// over it. A click selects the resource, which makes OnGUI open the detail panel.
				if (GUI.Button(new Rect(8, 4+heightSlot*20, 264, 18), string.Empty, guiMgr.blankButtonStyle)){
					selectedResource = ResourceManager.getInstance().resourceObjects[guiMgr.watchedResources[i]].GetComponent<Resource>();
				}
				guiMgr.DrawTextLeft(new Rect(24, 4+heightSlot*20, 200, 18), ResourceManager.getInstance().resourceObjects[guiMgr.watchedResources[i]].GetComponent<Resource>().resourceName);
				// Stored quantity for the same index, right-aligned in the row.
				guiMgr.DrawTextRight(new Rect(rect1.width-150, 4+heightSlot*20, 122, 18), ResourceManager.getInstance().materials[guiMgr.watchedResources[i]].ToString());
				
				heightSlot++;
			}

			// Leaves one empty row between the tracking list and the first category header.
			heightSlot++;

			GUI.Box(new Rect(4, heightSlot*20, rect1.width-18, 22), string.Empty, guiMgr.boxStyle);
			guiMgr.DrawTextLeft(new Rect(8, 4+heightSlot*20, 192, 18), "Raw Materials");
			heightSlot++;

			if (menuRaw){
				// heightSlot has already moved past the header, so (heightSlot-1) puts the
				// collapse button on the header row. The expanded branch shows a minimize icon and
				// the collapsed branch shows a maximize icon.
				if (GUI.Button(new Rect(rect1.width-46, 2+(heightSlot-1)*20, 20, 18), string.Empty, guiMgr.minimizeButtonStyle)){
					menuRaw = false;
				}
				for (int i=0; i<guiMgr.rawMatsSortType.Length; i++){
					if (selectedResource == ResourceManager.getInstance().resourceObjects[guiMgr.rawMatsSortType[i]].GetComponent<Resource>()){
						GUI.Box(new Rect(8, 4+heightSlot*20, 264, 18), string.Empty, guiMgr.selectedBoxStyle);
					}
					if (GUI.Button(new Rect(8, 4+heightSlot*20, 264, 18), string.Empty, guiMgr.blankButtonStyle)){
						selectedResource = ResourceManager.getInstance().resourceObjects[guiMgr.rawMatsSortType[i]].GetComponent<Resource>();
					}
					guiMgr.DrawTextLeft(new Rect(24, 4+heightSlot*20, 200, 18), ResourceManager.getInstance().resourceObjects[guiMgr.rawMatsSortType[i]].GetComponent<Resource>().resourceName);
					guiMgr.DrawTextRight(new Rect(rect1.width-150, 4+heightSlot*20, 122, 18), ResourceManager.getInstance().materials[guiMgr.rawMatsSortType[i]].ToString());
					
					heightSlot++;
				}
			}else{
				if (GUI.Button(new Rect(rect1.width-46, 2+(heightSlot-1)*20, 20, 18), string.Empty, guiMgr.maximizeButtonStyle)){
					menuRaw = true;
				}
			}
			// Blank spacer row after each category, whether it is expanded or collapsed.
			heightSlot ++;

			GUI.Box(new Rect(4, heightSlot*20, rect1.width-18, 22), string.Empty, guiMgr.boxStyle);
			guiMgr.DrawTextLeft(new Rect(8, 4+heightSlot*20, 192, 18), "Building Materials");
			heightSlot++;

			if (menuBuilding){
				if (GUI.Button(new Rect(rect1.width-46, 2+(heightSlot-1)*20, 20, 18), string.Empty, guiMgr.minimizeButtonStyle)){
					menuBuilding = false;
				}
				for (int i=0; i<guiMgr.buildMatsSortType.Length; i++){
					if (selectedResource == ResourceManager.getInstance().resourceObjects[guiMgr.buildMatsSortType[i]].GetComponent<Resource>()){
						GUI.Box(new Rect(8, 4+heightSlot*20, 264, 18), string.Empty, guiMgr.selectedBoxStyle);
					}
					if (GUI.Button(new Rect(8, 4+heightSlot*20, 264, 18), string.Empty, guiMgr.blankButtonStyle)){
						selectedResource = ResourceManager.getInstance().resourceObjects[guiMgr.buildMatsSortType[i]].GetComponent<Resource>();
					}
					guiMgr.DrawTextLeft(new Rect(24, 4+heightSlot*20, 200, 18), ResourceManager.getInstance().resourceObjects[guiMgr.buildMatsSortType[i]].GetComponent<Resource>().resourceName);
					guiMgr.DrawTextRight(new Rect(rect1.width-150, 4+heightSlot*20, 122, 18), ResourceManager.getInstance().materials[guiMgr.buildMatsSortType[i]].ToString());
					
					heightSlot++;
				}
			}else{
				if (GUI.Button(new Rect(rect1.width-46, 2+(heightSlot-1)*20, 20, 18), string.Empty, guiMgr.maximizeButtonStyle)){
					menuBuilding = true;
				}
			}
			heightSlot ++;

			GUI.Box(new Rect(4, heightSlot*20, rect1.width-18, 22), string.Empty, guiMgr.boxStyle);
			guiMgr.DrawTextLeft(new Rect(8, 4+heightSlot*20, 192, 18), "Crafting Materials");
			heightSlot++;

			if (menuCrafting){
				if (GUI.Button(new Rect(rect1.width-46, 2+(heightSlot-1)*20, 20, 18), string.Empty, guiMgr.minimizeButtonStyle)){
					menuCrafting = false;
				}
				for (int i=0; i<guiMgr.craftSortType.Length; i++){
					// Skips an entry whose name matches the entry just before it, collapsing
					// several recipes of one item into one row. This works only when duplicates
					// are adjacent in craftSortType. For example, names Plank, Plank, Rope show
					// Plank and Rope, and the Plank row selects the first of the two.
					if (i>0 && ResourceManager.getInstance().resourceObjects[guiMgr.craftSortType[i]].GetComponent<Resource>().resourceName == ResourceManager.getInstance().resourceObjects[guiMgr.craftSortType[i-1]].GetComponent<Resource>().resourceName)
						continue;

					if (selectedResource == ResourceManager.getInstance().resourceObjects[guiMgr.craftSortType[i]].GetComponent<Resource>()){
						GUI.Box(new Rect(8, 4+heightSlot*20, 264, 18), string.Empty, guiMgr.selectedBoxStyle);
					}
					if (GUI.Button(new Rect(8, 4+heightSlot*20, 264, 18), string.Empty, guiMgr.blankButtonStyle)){
						selectedResource = ResourceManager.getInstance().resourceObjects[guiMgr.craftSortType[i]].GetComponent<Resource>();
					}
					guiMgr.DrawTextLeft(new Rect(24, 4+heightSlot*20, 200, 18), ResourceManager.getInstance().resourceObjects[guiMgr.craftSortType[i]].GetComponent<Resource>().resourceName);
					guiMgr.DrawTextRight(new Rect(rect1.width-150, 4+heightSlot*20, 122, 18), ResourceManager.getInstance().materials[guiMgr.craftSortType[i]].ToString());
					
					heightSlot++;
				}
			}else{
				if (GUI.Button(new Rect(rect1.width-46, 2+(heightSlot-1)*20, 20, 18), string.Empty, guiMgr.maximizeButtonStyle)){
					menuCrafting = true;
				}
			}
			heightSlot ++;

			GUI.Box(new Rect(4, heightSlot*20, rect1.width-18, 22), string.Empty, guiMgr.boxStyle);
			guiMgr.DrawTextLeft(new Rect(8, 4+heightSlot*20, 192, 18), "Tools");
			heightSlot++;

			if (menuTools){
				if (GUI.Button(new Rect(rect1.width-46, 2+(heightSlot-1)*20, 20, 18), string.Empty, guiMgr.minimizeButtonStyle)){
					menuTools = false;
				}
				for (int i=0; i<guiMgr.toolsSortType.Length; i++){
					if (selectedResource == ResourceManager.getInstance().resourceObjects[guiMgr.toolsSortType[i]].GetComponent<Resource>()){
						GUI.Box(new Rect(8, 4+heightSlot*20, 264, 18), string.Empty, guiMgr.selectedBoxStyle);
					}
					if (GUI.Button(new Rect(8, 4+heightSlot*20, 264, 18), string.Empty, guiMgr.blankButtonStyle)){
						selectedResource = ResourceManager.getInstance().resourceObjects[guiMgr.toolsSortType[i]].GetComponent<Resource>();
					}
					guiMgr.DrawTextLeft(new Rect(24, 4+heightSlot*20, 200, 18), ResourceManager.getInstance().resourceObjects[guiMgr.toolsSortType[i]].GetComponent<Resource>().resourceName);
					guiMgr.DrawTextRight(new Rect(rect1.width-150, 4+heightSlot*20, 122, 18), ResourceManager.getInstance().materials[guiMgr.toolsSortType[i]].ToString());
					
					heightSlot++;
				}
			}else{
				if (GUI.Button(new Rect(rect1.width-46, 2+(heightSlot-1)*20, 20, 18), string.Empty, guiMgr.maximizeButtonStyle)){
					menuTools = true;
				}
			}
			heightSlot ++;

			GUI.Box(new Rect(4, heightSlot*20, rect1.width-18, 22), string.Empty, guiMgr.boxStyle);
			guiMgr.DrawTextLeft(new Rect(8, 4+heightSlot*20, 192, 18), "Weapons");
			heightSlot++;

			if (menuWeapons){
				if (GUI.Button(new Rect(rect1.width-46, 2+(heightSlot-1)*20, 20, 18), string.Empty, guiMgr.minimizeButtonStyle)){
					menuWeapons = false;
				}
				for (int i=0; i<guiMgr.weaponsSortType.Length; i++){
					// Same adjacent-duplicate skip as the crafting list, applied to weapons.
					if (i>0 && ResourceManager.getInstance().resourceObjects[guiMgr.weaponsSortType[i]].GetComponent<Resource>().resourceName == ResourceManager.getInstance().resourceObjects[guiMgr.weaponsSortType[i-1]].GetComponent<Resource>().resourceName)
						continue;
					if (selectedResource == ResourceManager.getInstance().resourceObjects[guiMgr.weaponsSortType[i]].GetComponent<Resource>()){
						GUI.Box(new Rect(8, 4+heightSlot*20, 264, 18), string.Empty, guiMgr.selectedBoxStyle);
					}
					if (GUI.Button(new Rect(8, 4+heightSlot*20, 264, 18), string.Empty, guiMgr.blankButtonStyle)){
						selectedResource = ResourceManager.getInstance().resourceObjects[guiMgr.weaponsSortType[i]].GetComponent<Resource>();
					}
					guiMgr.DrawTextLeft(new Rect(24, 4+heightSlot*20, 200, 18), ResourceManager.getInstance().resourceObjects[guiMgr.weaponsSortType[i]].GetComponent<Resource>().resourceName);
					guiMgr.DrawTextRight(new Rect(rect1.width-150, 4+heightSlot*20, 122, 18), ResourceManager.getInstance().materials[guiMgr.weaponsSortType[i]].ToString());
					
					heightSlot++;
				}
			}else{
				if (GUI.Button(new Rect(rect1.width-46, 2+(heightSlot-1)*20, 20, 18), string.Empty, guiMgr.maximizeButtonStyle)){
					menuWeapons = true;
				}
			}
			heightSlot ++;

			GUI.Box(new Rect(4, heightSlot*20, rect1.width-18, 22), string.Empty, guiMgr.boxStyle);
			guiMgr.DrawTextLeft(new Rect(8, 4+heightSlot*20, 192, 18), "Armor");
			heightSlot++;

			if (menuArmor){
				if (GUI.Button(new Rect(rect1.width-46, 2+(heightSlot-1)*20, 20, 18), string.Empty, guiMgr.minimizeButtonStyle)){
					menuArmor = false;
				}
				for (int i=0; i<guiMgr.armorSortType.Length; i++){
					if (selectedResource == ResourceManager.getInstance().resourceObjects[guiMgr.armorSortType[i]].GetComponent<Resource>()){
						GUI.Box(new Rect(8, 4+heightSlot*20, 264, 18), string.Empty, guiMgr.selectedBoxStyle);
					}
					if (GUI.Button(new Rect(8, 4+heightSlot*20, 264, 18), string.Empty, guiMgr.blankButtonStyle)){
						selectedResource = ResourceManager.getInstance().resourceObjects[guiMgr.armorSortType[i]].GetComponent<Resource>();
					}
					guiMgr.DrawTextLeft(new Rect(24, 4+heightSlot*20, 200, 18), ResourceManager.getInstance().resourceObjects[guiMgr.armorSortType[i]].GetComponent<Resource>().resourceName);
					guiMgr.DrawTextRight(new Rect(rect1.width-150, 4+heightSlot*20, 122, 18), ResourceManager.getInstance().materials[guiMgr.armorSortType[i]].ToString());
					
					heightSlot++;
				}
			}else{
				if (GUI.Button(new Rect(rect1.width-46, 2+(heightSlot-1)*20, 20, 18), string.Empty, guiMgr.maximizeButtonStyle)){
					menuArmor = true;
				}
			}
			heightSlot ++;


			// Saved for the next pass's scroll content height. For example, 3 tracked items with
			// all categories collapsed count 1+3+1+6*2 = 17 rows, or 340 pixels.
			innerWindowHeight = heightSlot;

			GUI.EndScrollView();
		}else{
			// The collapsed mode is just the 24-pixel title bar.
			windowRect.height = 24;

			rect1 = new Rect(0,0,232,windowRect.height);
			if (!Options.getInstance().toggleOptions[10]){
				GUI.Box(rect1, string.Empty, guiMgr.boxBGStyle);
			}
			GUI.Box(rect1, string.Empty, guiMgr.boxStyle);
			GUI.Box(rect1, "Resources  ", guiMgr.boxStyle);

			if(GUI.Button(new Rect(rect1.xMax-22, rect1.yMin+3, 20, 18), string.Empty, guiMgr.maximizeButtonStyle)){
				Maximize();
			}
		}

		// Input is checked on every GUI event, so this can fire on several calls in one frame; the
		// draggingWindow guard makes DropWindow run once per drag. Releasing over the maximize or
		// minimize button does not snap.
		if (Input.GetMouseButtonUp(0)){
			if (new Rect(rect1.xMin, rect1.yMin, rect1.width, 24).Contains(Event.current.mousePosition)){
				if (!new Rect(rect1.xMax-22, rect1.yMin+3, 20, 18).Contains(Event.current.mousePosition)){
					if (draggingWindow){
						DropWindow ();
					}
				}
			}
		}

		// Only marks a drag. The actual movement is done by GUI.DragWindow at the end of this
		// method.
		if (Input.GetMouseButtonDown(0)){
			if (new Rect(rect1.xMin, rect1.yMin, rect1.width, 24).Contains(Event.current.mousePosition)){
				if (!new Rect(rect1.xMax-22, rect1.yMin+3, 20, 18).Contains(Event.current.mousePosition)){
					draggingWindow = true;
				}
			}
		}

		// Only ever sets the shared flag to true here; clearing it is left to other code.
		if (rect1.Contains(Event.current.mousePosition)){
			guiMgr.mouseInGUI = true;
		}

		// Called after the title-bar buttons so they receive their clicks first. Only the 232x24
		// title strip drags the window.
		GUI.DragWindow( new Rect(0,0,232,24));
	}

	/// <summary>
	/// Window callback for the detail panel. Raw materials get a short 160-pixel panel with only a
	/// tracking toggle. Every other resource gets a 344-pixel panel with a recipe switcher,
	/// crafters, workshops, reagents, queue controls and a storage minimum. It dereferences
	/// selectedResource throughout, so it must not run while that is null.
	/// </summary>
	public void RenderResource(int windowID){
		//Check for Resources that are the same as the currently selected (different recipes of the same resource)
		List<int> sameResoruces = new List<int>();

		// Null slots in resourceObjects are skipped. The selected resource matches itself, so more
		// than one match means several recipes share its name.
		for (int i=0; i<ResourceManager.getInstance().resourceObjects.Length; i++){
			if (ResourceManager.getInstance().resourceObjects[i] != null){
				if (ResourceManager.getInstance().resourceObjects[i].GetComponent<Resource>().resourceName == selectedResource.resourceName){
					sameResoruces.Add(i);
				}
			}
		}

		Rect rect;

		openOnLeft = false;
		// The 72 extra pixels leave room for the recipe sub-menu. For example, with a 1280-wide
		// screen and windowRect.xMax 800, 800+436+72 = 1308 is too wide, so the panel opens at
		// windowRect.x-436.
		if (windowRect.xMax + 436 + 72 > Screen.width){
			openOnLeft = true;
		}

		float xOffset = windowRect.width;
		if (openOnLeft){
			xOffset = -436;
		}

		// Re-anchored to the list on every pass, just below its 24-pixel title bar, so dragging
		// the panel itself has no lasting effect.
		resourceRect.x = windowRect.x + xOffset;
		resourceRect.y = windowRect.y + 24;
		
		// LINQ Contains on the raw-materials index array decides which layout is used.
		if (guiMgr.rawMatsSortType.Contains(selectedResource.resourceIndex)){
			resourceRect.height = 160;
			rect = new Rect(0,0,436, resourceRect.height);
			
			if (!Options.getInstance().toggleOptions[10]){
				GUI.Box(rect, string.Empty, guiMgr.boxBGStyle);
			}
			
			GUI.Box(rect, string.Empty, guiMgr.windowStyle);
			
			if (rect.Contains(Event.current.mousePosition)){
				guiMgr.mouseInGUI = true;
			}
			
			// Returns at once after clearing the selection, because every later line dereferences
			// selectedResource.
			if(GUI.Button(new Rect(rect.xMax-22, rect.yMin+3, 20, 18), string.Empty, guiMgr.closeWindowButtonStyle)){
				selectedResource = null;
				return;
			}
			
			guiMgr.DrawTextRight(new Rect(rect.xMax-200, rect.yMin+5, 170, 20), "Mass: "+selectedResource.mass);
			
			GUI.DrawTexture(new Rect(rect.xMin+2, rect.yMin+2, 64, 64), selectedResource.tile);
			
			guiMgr.DrawLargeTextLeft(new Rect(rect.xMin+46, rect.yMin+12, 368, 28), selectedResource.resourceName);
			
			GUI.Box(new Rect(rect.xMin+10, rect.yMin+38, rect.width-20, 90), string.Empty, guiMgr.boxStyle);
			
			guiMgr.DrawTextCentered(new Rect(rect.xMin+12, rect.yMin+40, rect.width-24, 92), selectedResource.info);

			// A hidden button handles the click, and the toggle drawn in the same place only shows
			// the state. The toggle's return value is discarded, so its display always comes from
			// watchedResources.
			if(GUI.Button(new Rect(rect.xMin+10, rect.yMax-27, 200, 20), string.Empty, guiMgr.hiddenButtonStyle)){
				if (guiMgr.watchedResources.Contains(selectedResource.resourceIndex)){
					guiMgr.watchedResources.Remove(selectedResource.resourceIndex);
				}else{
					guiMgr.watchedResources.Add(selectedResource.resourceIndex);
					// Sorting keeps the Tracking section ordered by resource index.
					guiMgr.watchedResources.Sort();
				}
			}
			GUI.Toggle (new Rect(rect.xMin+10, rect.yMax-27, 200, 20), guiMgr.watchedResources.Contains(selectedResource.resourceIndex), string.Empty);
			guiMgr.DrawTextLeft(new Rect(rect.xMin+28, rect.yMax-24, 200, 20), "Track Resource");
		}else{
			resourceRect.height = 344;
			rect = new Rect(0,0,436, resourceRect.height);

			if (!Options.getInstance().toggleOptions[10]){
				GUI.Box(rect, string.Empty, guiMgr.boxBGStyle);
			}

			GUI.Box(rect, string.Empty, guiMgr.windowStyle);

			if (rect.Contains(Event.current.mousePosition)){
				guiMgr.mouseInGUI = true;
			}

			if(GUI.Button(new Rect(rect.xMax-22, rect.yMin+3, 20, 18), string.Empty, guiMgr.closeWindowButtonStyle)){
				selectedResource = null;
				return;
			}

			guiMgr.DrawTextRight(new Rect(rect.xMax-200, rect.yMin+5, 170, 20), "Mass: "+selectedResource.mass);

			// The recipe switcher appears only when at least two objects share the name. It sits
			// just outside the panel's right edge, or at -74 when the panel opened on the left.
			if (sameResoruces.Count > 1){
				xOffset = rect.width;
				if (openOnLeft){
					xOffset = -74;
				}
				// The height is 6 pixels plus 20 per recipe; for example, three recipes give 66.
				Rect subMenu = new Rect(rect.xMin + xOffset, rect.yMin+24, 78, 6 + sameResoruces.Count*20);
				
				if (!Options.getInstance().toggleOptions[10]){
					GUI.Box(subMenu, string.Empty, guiMgr.boxBGStyle);
				}
				GUI.Box(subMenu, string.Empty, guiMgr.contextBoxStyle);
				
				if (subMenu.Contains(Event.current.mousePosition)){
					guiMgr.mouseInGUI = true;
				}
				for (int i=0; i<sameResoruces.Count; i++){
					if (selectedResource == ResourceManager.getInstance().resourceObjects[sameResoruces[i]].GetComponent<Resource>()){
						GUI.Box(new Rect(subMenu.xMin+2, subMenu.yMin+4+i*20, 72, 20), string.Empty, guiMgr.selectedBoxStyle);
					}
					if(GUI.Button(new Rect(subMenu.xMin+2, subMenu.yMin+4+i*20, 72, 20), string.Empty, guiMgr.blankButtonStyle)){
						selectedResource = ResourceManager.getInstance().resourceObjects[sameResoruces[i]].GetComponent<Resource>();
					}
					// Recipe numbers follow the order of resourceObjects indices, not any property
					// of the recipe.
					guiMgr.DrawTextLeft(new Rect(subMenu.xMin+4, subMenu.yMin+4+i*20, 72, 20), "Recipe "+(i+1));
				}
			}

			GUI.DrawTexture(new Rect(rect.xMin+2, rect.yMin+2, 64, 64), selectedResource.tile);

			guiMgr.DrawLargeTextLeft(new Rect(rect.xMin+46, rect.yMin+12, 368, 28), selectedResource.resourceName);
			
			GUI.Box(new Rect(rect.xMin+10, rect.yMin+38, rect.width-20, 90), string.Empty, guiMgr.boxStyle);
			
			guiMgr.DrawTextCentered(new Rect(rect.xMin+12, rect.yMin+40, rect.width-24, 92), selectedResource.info);
			
			GUI.Box(new Rect(rect.xMin+224, rect.yMin+136, 204, 24), " ", guiMgr.boxStyle);
			guiMgr.DrawTextLeft(new Rect(rect.xMin+228, rect.yMin+139, 200, 20), "Crafted by:");

			// Row counter for the right column. The workshops header sits one row below the last
			// crafter.
			int adjY = 0;
			for (int i=0; i<selectedResource.crafters.Length; i++) {
				guiMgr.DrawTextLeft(new Rect(rect.xMin+236, rect.yMin+162+adjY*20, 100, 20), "" + selectedResource.crafters[i]);
				adjY++;
			}

			GUI.Box(new Rect(rect.xMin+224, rect.yMin+162+adjY*20, 200, 20), " ", guiMgr.boxStyle);
			guiMgr.DrawTextLeft(new Rect(rect.xMin+228, rect.yMin+165+adjY*20, 200, 20), "Required Workshops:");
			adjY++;
			string tagList = string.Empty;
			// An empty tag array shows "None"; otherwise the loop builds the list.
			if (selectedResource.workshopTags.Length == 0){
				tagList = "None";
			}
			// Keeps only the first occurrence of each tag and joins them with " & ". For example,
			// Forge, Forge, Loom becomes "Forge & Loom".
			for (int i=0; i<selectedResource.workshopTags.Length; i++){
				bool prevMatchingTag = false;
				for (int j=0; j<i; j++){
					if (selectedResource.workshopTags[i] == selectedResource.workshopTags[j]){
						prevMatchingTag = true;
					}
				}
				if (!prevMatchingTag){
					if (tagList != string.Empty){
						tagList += " & ";
					}
					tagList += selectedResource.workshopTags[i];
				}
			}
			guiMgr.DrawTextLeft(new Rect(rect.xMin+236, rect.yMin+165+adjY*20, 200, 20), tagList);


			GUI.Box(new Rect(rect.xMin+10, rect.yMin+136, 204, 24), " ", guiMgr.boxStyle);
			guiMgr.DrawTextLeft(new Rect(rect.xMin+14, rect.yMin+139, 204, 24), "Reagents:");
			
			// Each row shows the reagent name, the amount in storage and the amount needed.
			// resourceAmounts is read with the same index, so it must be at least as long as
			// resourceTypes.
			for (int i=0; i<selectedResource.resourceTypes.Length; i++){
				guiMgr.DrawTextLeft(new Rect(rect.xMin+22, rect.yMin+162+20*i, 100, 20), "" + Resource.FromID(selectedResource.resourceTypes[i]).resourceName);
				guiMgr.DrawTextRight(new Rect(rect.xMin+76, rect.yMin+162+20*i, 100, 20), "" + ResourceManager.getInstance().materials[selectedResource.resourceTypes[i]]);
				guiMgr.DrawTextLeft(new Rect(rect.xMin+182, rect.yMin+162+20*i, 100, 20), "/");
				guiMgr.DrawTextLeft(new Rect(rect.xMin+194, rect.yMin+162+20*i, 100, 20), "" + selectedResource.resourceAmounts[i]);
			}

			// Counts queued tasks whose resource is this exact object, then multiplies by the
			// yield per craft. For example, 3 tasks that each make 4 give 12.
			int count = 0;
			for (int i=0; i<CraftingManager.getInstance().craftingQue.Count; i++){
				Timber_and_Stone.Tasks.WorkCraftResource task = CraftingManager.getInstance().craftingQue[i];
				if (task.resource == selectedResource){
					count ++;
				}
			}
			count *= selectedResource.amountCrafted;

			guiMgr.DrawLargeTextRight(new Rect(rect.xMin, rect.yMin+256, rect.width-24-60-16, 24), "Currently in the Crafting Queue:");

			guiMgr.DrawLargeTextCentered(new Rect(rect.xMax-69, rect.yMin+256, 40, 24), ""+count);

			// The loop keeps overwriting queIndex, so the minus button removes the last matching
			// queue entry. Nothing happens if none match.
			if (GUI.Button(new Rect(rect.xMax-24-8-60, rect.yMin+256, 24, 24), string.Empty, guiMgr.buttonStyle)){
				int queIndex = -1;
				for (int i=0; i<CraftingManager.getInstance().craftingQue.Count; i++){
					Timber_and_Stone.Tasks.WorkCraftResource task = CraftingManager.getInstance().craftingQue[i];
					if (task.resource == selectedResource){
						queIndex = i;
					}
				}
				if (queIndex != -1){
					CraftingManager.getInstance().craftingQue.RemoveRange(queIndex, 1);
				}
			}
			// Queues one craft, or five while left shift is held.
			if (GUI.Button(new Rect(rect.xMax-24-8, rect.yMin+256, 24, 24), string.Empty, guiMgr.buttonStyle)){
				if (Input.GetKey(KeyCode.LeftShift)){
					for (int i=0; i<5; i++){
						CraftingManager.getInstance().AddCraft(selectedResource);
					}
				}else{
					CraftingManager.getInstance().AddCraft(selectedResource);
				}
			}
			// The "-" and "+" labels are drawn over the plain buttons after them, so they stay
			// visible.
			guiMgr.DrawLargeTextCentered(new Rect(rect.xMax-24-8-60+2, rect.yMin+254, 24, 24), "-");
			guiMgr.DrawLargeTextCentered(new Rect(rect.xMax-24-8, rect.yMin+256, 24, 24), "+");

			guiMgr.DrawLargeTextRight(new Rect(rect.xMin, rect.yMin+282, rect.width-24-60-16, 24), "Always maintain in storage:");
			// The storage minimum is indexed by objIndex, while the tracking list and material
			// counts use resourceIndex.
			guiMgr.DrawLargeTextCentered(new Rect(rect.xMax-69, rect.yMin+282, 40, 24), ""+ResourceManager.getInstance().keepInStorage[selectedResource.objIndex]);

			if (GUI.Button(new Rect(rect.xMax-24-8-60, rect.yMin+282, 24, 24), string.Empty, guiMgr.buttonStyle)){
				// Clamped so the minimum never drops below zero; the plus button has no cap.
				ResourceManager.getInstance().keepInStorage[selectedResource.objIndex] = Mathf.Max(ResourceManager.getInstance().keepInStorage[selectedResource.objIndex]-1, 0);
			}
			if (GUI.Button(new Rect(rect.xMax-24-8, rect.yMin+282, 24, 24), string.Empty, guiMgr.buttonStyle)){
				ResourceManager.getInstance().keepInStorage[selectedResource.objIndex]++;
			}
			guiMgr.DrawLargeTextCentered(new Rect(rect.xMax-24-8-60+2, rect.yMin+280, 24, 24), "-");
			guiMgr.DrawLargeTextCentered(new Rect(rect.xMax-24-8, rect.yMin+282, 24, 24), "+");

			if(GUI.Button(new Rect(rect.xMin+10, rect.yMax-27, 200, 20), string.Empty, guiMgr.hiddenButtonStyle)){
				Debug.Log("clicky");
				if (guiMgr.watchedResources.Contains(selectedResource.resourceIndex)){
					guiMgr.watchedResources.Remove(selectedResource.resourceIndex);
				}else{
					// This branch does not re-sort, so items tracked from here appear in insertion
					// order until a sorted add happens.
					guiMgr.watchedResources.Add(selectedResource.resourceIndex);
				}
			}
			GUI.Toggle (new Rect(rect.xMin+10, rect.yMax-27, 200, 20), guiMgr.watchedResources.Contains(selectedResource.resourceIndex), string.Empty);
			guiMgr.DrawTextLeft(new Rect(rect.xMin+28, rect.yMax-24, 200, 20), "Track Resource");
		}
	}

	public void Minimize(){
		// Both sibling windows are fetched from the same GameObject; the checks below dereference
		// them without null tests.
		CraftingQueueWindow craftWindow = (CraftingQueueWindow)GetComponent(typeof(CraftingQueueWindow));
		StorageCapWindow storageWindow = (StorageCapWindow)GetComponent(typeof(StorageCapWindow));

		// Collapsing frees windowHeight-24 pixels, which the window directly beneath is pulled up
		// by.
		windowShown = false;

		// Directly beneath means less than 235 pixels apart horizontally, top edge lower than this
		// window's top, and no more than windowHeight+4 below it. The crafting window is tested
		// first, and at most one neighbour is moved.
		if (Mathf.Abs(craftWindow.windowRect.x - windowRect.x) < 235 && craftWindow.windowRect.y - windowRect.y < windowHeight+4 && craftWindow.windowRect.y > windowRect.y){
				craftWindow.SlideUp (windowHeight-24);
		}else if (Mathf.Abs(storageWindow.windowRect.x - windowRect.x) < 235 && storageWindow.windowRect.y - windowRect.y < windowHeight+4 && storageWindow.windowRect.y > windowRect.y){
				storageWindow.SlideUp (windowHeight-24);
			}
		}

	public void Maximize(){
		// Reverse of Minimize: expands the list and pushes the window beneath down by the extra
		// windowHeight-24 pixels.
		CraftingQueueWindow craftWindow = (CraftingQueueWindow)GetComponent(typeof(CraftingQueueWindow));
		StorageCapWindow storageWindow = (StorageCapWindow)GetComponent(typeof(StorageCapWindow));

		windowShown = true;

		// While collapsed the window is 24 tall, so a neighbour counts as beneath if its top is
		// within 28 pixels, allowing a small gap.
		if (Mathf.Abs(craftWindow.windowRect.x - windowRect.x) < 235 && craftWindow.windowRect.y - windowRect.y < 28 && craftWindow.windowRect.y > windowRect.y){
			craftWindow.SlideDown (windowHeight-24);
		}else if (Mathf.Abs(storageWindow.windowRect.x - windowRect.x) < 235 && storageWindow.windowRect.y - windowRect.y < 28 && storageWindow.windowRect.y > windowRect.y){
			storageWindow.SlideDown (windowHeight-24);
		}
	}

	//If a window is shown slide up the windows below it.
	public void SlideUp(int height){
		// Called by a window above this one. The same height is passed to the window under this
		// one before this window moves, so a stacked column shifts together.
		CraftingQueueWindow craftWindow = (CraftingQueueWindow)GetComponent(typeof(CraftingQueueWindow));
		StorageCapWindow storageWindow = (StorageCapWindow)GetComponent(typeof(StorageCapWindow));

		// The reach used to find the window beneath depends on whether this list is expanded
		// (windowHeight+4) or collapsed (28).
		int compareValue = 28;

		if (windowShown){
			compareValue = windowHeight+4;
		}

		if (Mathf.Abs(craftWindow.windowRect.x - windowRect.x) < 235 && craftWindow.windowRect.y - windowRect.y < compareValue && craftWindow.windowRect.y > windowRect.y){
			craftWindow.SlideUp (height);
		}else if (Mathf.Abs(storageWindow.windowRect.x - windowRect.x) < 235 && storageWindow.windowRect.y - windowRect.y < compareValue && storageWindow.windowRect.y > windowRect.y){
			storageWindow.SlideUp (height);
		}

		// Moves only after the neighbour test, because that test compares against this window's
		// current y.
		windowRect.y -= height;
	}
	public void SlideDown(int height){
		// Mirror of SlideUp: it forwards the push to the window beneath first, then moves down.
		CraftingQueueWindow craftWindow = (CraftingQueueWindow)GetComponent(typeof(CraftingQueueWindow));
		StorageCapWindow storageWindow = (StorageCapWindow)GetComponent(typeof(StorageCapWindow));
		
		int compareValue = 28;
		
		if (windowShown){
			compareValue = windowHeight+4;
		}
		
		if (Mathf.Abs(craftWindow.windowRect.x - windowRect.x) < 235 && craftWindow.windowRect.y - windowRect.y < compareValue && craftWindow.windowRect.y > windowRect.y){
			craftWindow.SlideDown (height);
		}else if (Mathf.Abs(storageWindow.windowRect.x - windowRect.x) < 235 && storageWindow.windowRect.y - windowRect.y < compareValue && storageWindow.windowRect.y > windowRect.y){
			storageWindow.SlideDown (height);
		}

		// Done last for the same reason as in SlideUp.
		windowRect.y += height;
	}

	/// <summary>
	/// Snaps the dropped list next to a sibling it overlaps; the crafting window is checked before
	/// the storage window. The preferred spot is below the sibling, then above it, then to its
	/// right, and finally to its left.
	/// </summary>
	public void DropWindow(){
		draggingWindow = false;

		// Rect is a struct, so these are snapshots. Changes to windowRect below do not affect
		// them.
		Rect craftRect = GetComponent<CraftingQueueWindow>().windowRect;
		Rect storeRect = GetComponent<StorageCapWindow>().windowRect;

		// Uses the fixed 232 width and the current height, so the overlap test matches the window
		// as drawn.
		if (new Rect(windowRect.x, windowRect.y, 232, windowRect.height).rectOverlap(craftRect)){

			//Place under crafting
			if (new Rect(craftRect.x, craftRect.y+craftRect.height+2, 232, windowRect.height).rectOverlap(storeRect)){
				//Cant go under crafting
				//place above crafting
				windowRect.x = craftRect.x;
				// Above the crafting window with a 2-pixel gap. For example, a crafting window at
				// y 100 with a 300-tall list gives -202, which fails the check below.
				windowRect.y = craftRect.y-2-windowRect.height;
				if (windowRect.y < 0){
					//Cant place above crafting or under
					//Place to the right
					windowRect.y = craftRect.y;
					windowRect.x = craftRect.x+234;
					// The right side does not fit, so the list goes to the left with no further
					// check. OnGUI's clamp then pulls it back on screen.
					if (windowRect.x+232 > Screen.width){
						//cant place to either side. Shove off to the side anyway
						windowRect.x = craftRect.x-234;
					}
				}

			}else{
				//Place under Crafting
				windowRect.x = craftRect.x;
				// Directly under the crafting window with a 2-pixel gap.
				windowRect.y = craftRect.y+craftRect.height+2;
			}
		}else if (new Rect(windowRect.x, windowRect.y, 232, windowRect.height).rectOverlap(storeRect)){
			//Place under storage
			if (new Rect(storeRect.x, storeRect.y+storeRect.height+2, 232, windowRect.height).rectOverlap(craftRect)){
				//Cant go under storage, place above storage
				windowRect.x = storeRect.x;
				// Above the storage window with a 2-pixel gap, following the same fallbacks as for
				// the crafting window.
				windowRect.y = storeRect.y-2-windowRect.height;
				if (windowRect.y < 0){
					//Cant place above storage or under storage, place to the side
					windowRect.y = storeRect.y;
					windowRect.x = storeRect.x+234;
					if (windowRect.x+232 > Screen.width){
						//cant place to either side. Shove off to the side anyway
						windowRect.x = storeRect.x-234;
					}
				}
			}else{
				//Place under Storage
				windowRect.x = storeRect.x;
				// Directly under the storage window with a 2-pixel gap.
				windowRect.y = storeRect.y+storeRect.height+2;
			}
		}
	}
}
