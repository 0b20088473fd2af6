/*
 * Draws a draggable, collapsible window that lists the crafting manager's queue, plus a side panel
 * that reorders or removes the selected entry. Adjacent queue entries with the same resource index
 * are merged into one row. OnGUI runs on every GUI pass: it registers the window with RenderWindow
 * as its callback, clamps the window to the screen, and then draws the panel through
 * RenderControls while a row is selected. RenderWindow sets queuePosIndex and quePosY, which
 * RenderControls reads; totalQueue from one pass sizes the scroll area on the next. Minimize,
 * Maximize, SlideUp, SlideDown and DropWindow move the StorageCapWindow and ResourceWindow on the
 * same GameObject so that stacked windows stay packed together.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Timber_and_Stone;
using Timber_and_Stone.Tasks;
using Timber_and_Stone.Utility;

public class CraftingQueueWindow : MonoBehaviour {
	public Vector2 scrollPosition;
	public bool windowShown;
	/// <summary>
	/// Height of the expanded window; the collapsed window is always 24 pixels, so expanding or
	/// collapsing moves neighbours by windowHeight - 24.
	/// </summary>
	public int windowHeight;

	private Vector2 clickPosition;
	private bool draggingWindow;
	private GUIManager guiMgr;
	/// <summary>
	/// Number of merged rows drawn on the last pass, used to size the scroll content on the next
	/// pass.
	/// </summary>
	private int totalQueue;
	/// <summary>
	/// Queue index of the selected row, or -1 when nothing is selected; RenderControls only runs
	/// while this is above -1.
	/// </summary>
	private int queuePosIndex;
	/// <summary>
	/// Row number, not queue index, of the selected merged row, used to line the side panel up
	/// vertically with it.
	/// </summary>
	private int quePosY;
	private bool openOnLeft;
	public Rect windowRect;

	// Use this for initialization
	public void Start () {
		this.windowShown = false;
		this.guiMgr = AManager<GUIManager>.getInstance();
		this.queuePosIndex = -1;
		// 246 pixels: 24 for the title bar plus room for the scrolling list below it.
		this.windowHeight = 204 + 42;
		this.windowRect = new Rect(0, 0, 232, windowHeight);
	}
	
	public void OnGUI () {
		// Nothing is drawn while the player controls a unit in first person.
		if(AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().firstPersonUnit != null)
			return;

		if(guiMgr.inGame) {
			// Window ID 1 uses the hidden button style, so the window draws no frame of its own
			// and RenderWindow draws all of the boxes.
			windowRect = GUI.Window(1, windowRect, RenderWindow, string.Empty, guiMgr.hiddenButtonStyle);
		}

		// Keeps a 2 pixel margin. For example, on a 1280 wide screen with a 232 wide window, x
		// stays between 2 and 1046.
		windowRect.x = Mathf.Clamp(windowRect.x, 2, (float)Screen.width - windowRect.width - 2);
		windowRect.y = Mathf.Clamp(windowRect.y, 2, (float)Screen.height - windowRect.height - 2);

		// Drawn outside the window callback in screen coordinates, so the panel can sit beside the
		// window instead of being clipped inside it.
		if(queuePosIndex > -1) {
			RenderControls(windowRect);
		}
	}

	void RenderWindow(int windowID) {
		Rect windowContent = new Rect(0, 0, 0, 0);

		if(windowShown) {
			windowRect.height = windowHeight;
			windowContent = new Rect(0, 0, windowRect.width, windowRect.height);

			if(!AManager<Options>.getInstance().toggleOptions[10]) {
				GUI.Box(windowContent, string.Empty, guiMgr.boxBGStyle);
			}
			GUI.Box(windowContent, "Crafting Queue  ", guiMgr.windowStyle);

			// Inset 6 pixels from the left and 28 from the top, so the list starts below the
			// title.
			Rect windowContentChild = new Rect(windowContent.xMin + 6, windowContent.yMin + 28, 220, 214);

			// Each row is 20 pixels high. Because this uses the previous pass's totalQueue, the
			// scroll height lags one pass behind any change to the queue.
			Rect viewableArea = new Rect(0, 0, 204, 20 * totalQueue);

			scrollPosition = GUI.BeginScrollView(windowContentChild, scrollPosition, viewableArea);

			int k = 0;
			// Reset on every pass, so it stays 0 when the selected row is not drawn.
			quePosY = 0;

			for(int i = 0; i < AManager<CraftingManager>.getInstance().craftingQue.Count; i++) {
				WorkCraftResource workCraft = AManager<CraftingManager>.getInstance().craftingQue[i];

				// Drawn before the merge loop advances i, so a click stores the first index of the
				// run. Clicking the selected row again clears the selection.
				if (GUI.Button(new Rect(2,k*20,200, 20), string.Empty, guiMgr.blankButtonStyle)) {
				    if(this.queuePosIndex == i) {
	    				this.queuePosIndex = -1;
	    			}
	    			else {
	    				this.queuePosIndex = i;
	    			}
	    		}
				
				int count = 1;

				// Advances i to the last entry of a run of equal resource indices, and count
				// becomes the run length. For example, indices [5,5,7] give a row at k=0 covering
				// i=0..1 and a row at k=1 for i=2. The highlight check runs for each index in the
				// run, so a selection anywhere inside the run marks the row.
				while(true) {
					if(i == this.queuePosIndex) {
						GUI.Box(new Rect(2, k*20, 200, 20), string.Empty, guiMgr.selectedBoxStyle);
						this.quePosY = k;
					}

					if(i < AManager<CraftingManager>.getInstance().craftingQue.Count-1 && workCraft.resource.resourceIndex == AManager<CraftingManager>.getInstance().craftingQue[i+1].resource.resourceIndex) {
						count++;
						i++;
					}
					else {
            			break;
            		}
            	}
            	
            	// Starts gray and turns white only if some listed profession is present; any
            	// missing workshop or short material then turns it gray again. The row is
            	// therefore white only when all three conditions hold.
            	GUI.color = Color.gray;

				foreach(string profession in workCraft.resource.crafters) {
					if(AManager<UnitManager>.getInstance().CheckProfession(profession)) {
						GUI.color = Color.white;
						break;
					}
				}

				foreach(string tag in workCraft.resource.workshopTags) {
					if(AManager<CraftingManager>.getInstance().CheckWorkshop(tag) == false) {
						GUI.color = Color.gray;
						break;
					}
				}

				for(int j = 0; j < workCraft.resource.resourceTypes.Length; j++) {
					// Compares each required amount against the stock held for that resource type.
					if(workCraft.resource.resourceAmounts[j] > AManager<ResourceManager>.getInstance().materials[workCraft.resource.resourceTypes[j]]) {
						GUI.color = Color.gray;
						break;
					}
				}

				// Progress shows only for the run's first entry, as workCraft. A null workPercent
				// draws an empty bar.
				if(workCraft.unit != null) {
					GUI.color = new Vector4(0,0,0,0.6f);
					GUI.Box(new Rect(2, 2+k*20, 200, 16), "", guiMgr.selectedBoxStyle);
					GUI.color = Color.white;
					GUI.DrawTexture(new Rect(2,2+k*20, 200*(workCraft.unit.workPercent ?? 0.0f), 16), guiMgr.progress, ScaleMode.ScaleAndCrop);
				}

				string resourceName = workCraft.resource.resourceName;

				// Reads the run's last entry, craftingQue[i]. For example, 3 merged entries that
				// each craft 2 show " x6". A single entry crafting 1 gets no suffix.
				if(count > 1 || AManager<CraftingManager>.getInstance().craftingQue[i].resource.amountCrafted != 1) {
					resourceName += " x" + (count * AManager<CraftingManager>.getInstance().craftingQue[i].resource.amountCrafted);
				}

				// Passes the current tint so the label matches the row's gray or white state.
				guiMgr.DrawTextLeft(new Rect(4, 2+k*20, 200, 20), resourceName, GUI.color);

				GUI.color = Color.white;

				k++;
			}

			// Stored for sizing the next pass's scroll view.
			totalQueue = k;

			GUI.EndScrollView();
			
			if(GUI.Button(new Rect(windowContent.xMax - 22, windowContent.yMin + 3, 20, 18), string.Empty, guiMgr.minimizeButtonStyle)) {
				Minimize();
			}
		} // Show
		else {
			// The collapsed window is only its 24 pixel title bar.
			windowRect.height = 24;
			windowContent = new Rect(0, 0, 232, windowRect.height);
			if(!AManager<Options>.getInstance().toggleOptions[10]) {
				GUI.Box(windowContent, string.Empty, guiMgr.boxBGStyle);
			}
			GUI.Box(windowContent, string.Empty, guiMgr.boxStyle);
			GUI.Box(windowContent, "Crafting Queue  ", guiMgr.boxStyle);
			if(GUI.Button(new Rect(windowContent.xMax - 22, windowContent.yMin + 3, 20, 18), string.Empty, guiMgr.maximizeButtonStyle)) {
				Maximize();
			}
		} // Hide
		
		// A left release inside the 24 pixel title strip, outside the minimize/maximize button,
		// ends a drag and snaps the window through DropWindow.
		if(Input.GetMouseButtonUp(0) && draggingWindow){
			if(new Rect(windowContent.xMin, windowContent.yMin, windowContent.width, 24).Contains(Event.current.mousePosition)) {
				if(!new Rect(windowContent.xMax - 22, windowContent.yMin + 3, 20, 18).Contains(Event.current.mousePosition)) {
					DropWindow();
				}
			}
		}
		// A left press in the same strip, excluding the button, marks the start of a drag that
		// DropWindow ends.
		if(Input.GetMouseButtonDown(0)) {
			if(new Rect(windowContent.xMin, windowContent.yMin, windowContent.width, 24).Contains(Event.current.mousePosition)) {
				if(!new Rect(windowContent.xMax - 22, windowContent.yMin + 3, 20, 18).Contains(Event.current.mousePosition)) {
					draggingWindow = true;
				}
			}
		}
		// Tells the GUI manager the pointer is over this window.
		if(windowContent.Contains(Event.current.mousePosition)) {
			guiMgr.mouseInGUI = true;
		}

		// Only the top 24 pixel strip moves the window, so clicks on rows do not start a drag.
		GUI.DragWindow(new Rect (0, 0, 232, 24));	
	}

	public void RenderControls(Rect window) {
		this.openOnLeft = false;

		// The panel is 140 wide. It opens on the left when placing it to the right, overlapping
		// the window by 6 pixels, would pass the screen edge.
		if(window.xMax + 134 + 6 > Screen.width) {
			this.openOnLeft = true;
		}

		float offsetX = window.xMax - 6;

		if(this.openOnLeft == true) {
			// With the panel 140 wide, xMin - 134 makes it overlap the window's left edge by 6
			// pixels.
			offsetX = window.xMin - 134;
		}

		CraftingManager craftMgr = AManager<CraftingManager>.getInstance();
		// The queue can shrink between passes, so an index past its end clears the selection.
		if(this.queuePosIndex >= craftMgr.craftingQue.Count) {
			this.queuePosIndex = -1;
			return;
		}
		// Lines the panel up with the selected row: 28 for the title, 20 per row, minus the
		// current scroll offset.
		Rect editorRect = new Rect(offsetX, window.yMin + 28 + this.quePosY * 20 - this.scrollPosition.y, 140, 84);
		
		// The panel shows only while the selected row's top lies inside the visible list, so
		// scrolling the row out of view hides it.
		if(editorRect.yMin >= window.yMin+28 && editorRect.yMin <= window.yMax - 4) {
			if(!AManager<Options>.getInstance().toggleOptions[10]) {
				GUI.Box(editorRect, string.Empty, guiMgr.boxBGStyle);
			}

			GUI.Box(editorRect, string.Empty, guiMgr.contextBoxStyle);
			
			if(editorRect.Contains(Event.current.mousePosition)) {
				guiMgr.mouseInGUI = true;
			}

			if(GUI.Button(new Rect(editorRect.xMin+2, editorRect.yMin + 2 +  0*20, editorRect.width - 4, 20), string.Empty, guiMgr.rightClickButtonStyle)) {
				// Move up
				int startIndex= this.queuePosIndex;
				// The block moves to the start of the previous run, jumping over one whole group.
				// At the queue head, start and end are both 0. For example, indices [3,3,5,5,5]
				// with index 2 selected give Shift(2, 0, 3) and selection 0.
				int endIndex = 0;
				int count = 1;
				int resourceIndex = craftMgr.craftingQue[startIndex].resource.resourceIndex;

				// Find start choice
				while(true) {
					if(startIndex == 0) {
						break;
					}
					if(craftMgr.craftingQue[--startIndex].resource.resourceIndex != resourceIndex) {
						startIndex++;
						break;
					}
				}

				// Find bulk size
				if(Input.GetKey(KeyCode.LeftShift) == false) {
					int resourceIndex2 = craftMgr.craftingQue[startIndex].resource.resourceIndex;
					int i = startIndex;

					while(true) {
						if(++i >= craftMgr.craftingQue.Count) {
							break;
						}
						if(craftMgr.craftingQue[i].resource.resourceIndex != resourceIndex2) {
							break;
						}
					}

					// Without LeftShift the whole run moves; with LeftShift count stays 1 and only
					// the run's first entry moves.
					count = i-startIndex;
				}

				// Find end choice
				if(startIndex > 0) {
					endIndex = startIndex - 1;
					int resourceIndex2 = craftMgr.craftingQue[endIndex].resource.resourceIndex;

					while(true) {
						if(endIndex == 0) {
							break;
						}
						if(craftMgr.craftingQue[--endIndex].resource.resourceIndex != resourceIndex2) {
							endIndex++;
							break;
						}
					}
				}
				
				craftMgr.craftingQue.Shift(startIndex, endIndex, count);
				this.queuePosIndex = endIndex;
			}

			guiMgr.DrawTextLeft(new Rect(editorRect.xMin+4, editorRect.yMin + 3 +  0*20, editorRect.width - 8, 20), "Move Up");
			
			if(GUI.Button(new Rect(editorRect.xMin+2, editorRect.yMin + 2 +  1*20, editorRect.width - 4, 20), string.Empty, guiMgr.rightClickButtonStyle)) {
				// Move down
				int startIndex = this.queuePosIndex;
				int endIndex = 0;
				int count = 1;
				int resourceIndex = craftMgr.craftingQue[startIndex].resource.resourceIndex;

				// Find start choice
				while(true) {
					if(startIndex == 0) {
						break;
					}
					if(craftMgr.craftingQue[--startIndex].resource.resourceIndex != resourceIndex) {
						startIndex++;
						break;
					}
				}

				// Find bulk size
				int resourceIndex2 = craftMgr.craftingQue[startIndex].resource.resourceIndex;
				int i = startIndex;

				while(true) {
					if(++i >= craftMgr.craftingQue.Count) {
						break;
					}
					if(craftMgr.craftingQue[i].resource.resourceIndex != resourceIndex2) {
						break;
					}
				}

				// The full run length is always computed here, even with LeftShift, because it is
				// needed to find the start of the following run.
				count = i-startIndex;

				endIndex = startIndex + count;


				// Find end choice

				if(endIndex >= craftMgr.craftingQue.Count) {
					// When the selected run is last, this clamp points back into that same run.
					// The scan then stops at Count, and endIndex - count equals startIndex, so
					// nothing moves.
					endIndex = craftMgr.craftingQue.Count - 1;
				}

				int resourceIndex3 = craftMgr.craftingQue[endIndex].resource.resourceIndex;
				while(true) {
					if(++endIndex >= craftMgr.craftingQue.Count) {
						break;
					}
					if(craftMgr.craftingQue[endIndex].resource.resourceIndex != resourceIndex3) {
						break;
					}
				}

				if(Input.GetKey(KeyCode.LeftShift)) {
					count = 1;
				}

				// endIndex is one past the end of the next run, so subtracting count gives where
				// the block starts after moving. For example, [3,3,5,5,5] with index 0 selected
				// gives Shift(0, 3, 2).
				endIndex -= count;
				
				craftMgr.craftingQue.Shift(startIndex, endIndex, count);
				this.queuePosIndex = endIndex;
			}

			guiMgr.DrawTextLeft(new Rect(editorRect.xMin+4, editorRect.yMin + 3 +  1*20, editorRect.width - 8, 20), "Move Down");
			
			if(GUI.Button(new Rect(editorRect.xMin+2, 2 + editorRect.yMin + 2*20, editorRect.width - 4, 20), string.Empty, guiMgr.rightClickButtonStyle)) {
				// Move to top
				int startIndex = this.queuePosIndex;
				int endIndex = 0;
				int count = 1;
				int resourceIndex = craftMgr.craftingQue[startIndex].resource.resourceIndex;

				// Find start choice
				while(true) {
					if(startIndex == 0) {
						break;
					}
					if(craftMgr.craftingQue[--startIndex].resource.resourceIndex != resourceIndex) {
						startIndex++;
						break;
					}
				}

				// Find bulk size
				if(Input.GetKey(KeyCode.LeftShift) == false) {
					int resourceIndex2 = craftMgr.craftingQue[startIndex].resource.resourceIndex;
					int i = startIndex;

					while(true) {
						if(++i >= craftMgr.craftingQue.Count) {
							break;
						}
						if(craftMgr.craftingQue[i].resource.resourceIndex != resourceIndex2) {
							break;
						}
					}

					count = i-startIndex;
				}

				// Find end choice
				endIndex = 0;
				
				craftMgr.craftingQue.Shift(startIndex, endIndex, count);
				// Selection follows the moved block to the head of the queue.
				this.queuePosIndex = endIndex;
			}

			guiMgr.DrawTextLeft(new Rect(editorRect.xMin+4, editorRect.yMin + 3 +  2*20, editorRect.width - 8, 20), "Move To Top");
			
			if(GUI.Button(new Rect(editorRect.xMin+2, 2 + editorRect.yMin + 3*20, editorRect.width - 4, 20), string.Empty, guiMgr.rightClickButtonStyle)) {
				// Remove
				int startIndex = this.queuePosIndex;
				int count = 1;
				int resourceIndex = craftMgr.craftingQue[startIndex].resource.resourceIndex;

				// Find start choice
				while(true) {
					if(startIndex == 0) {
						break;
					}
					if(craftMgr.craftingQue[--startIndex].resource.resourceIndex != resourceIndex) {
						startIndex++;
						break;
					}
				}

				// Find bulk size
				if(Input.GetKey(KeyCode.LeftShift) == false) {
					int resourceIndex2 = craftMgr.craftingQue[startIndex].resource.resourceIndex;
					int i = startIndex;

					while(true) {
						if(++i >= craftMgr.craftingQue.Count) {
							break;
						}
						if(craftMgr.craftingQue[i].resource.resourceIndex != resourceIndex2) {
							break;
						}
					}

					count = i-startIndex;
				}

				// Remove selection
				craftMgr.craftingQue.RemoveRange(startIndex, count);
				// The selection otherwise keeps its index, which now points at the entry that
				// followed the removed range.
				if(this.queuePosIndex >= craftMgr.craftingQue.Count) {
					this.queuePosIndex = -1;
				}
			}
			
			guiMgr.DrawTextLeft(new Rect(editorRect.xMin+4, editorRect.yMin + 3 +  3*20, editorRect.width - 8, 20), "Remove");
		}
	}

	public void Minimize() {
		StorageCapWindow capWindow = GetComponent<StorageCapWindow>();
		ResourceWindow resourceWindow = GetComponent<ResourceWindow>();
		
		this.windowShown = false;

		// A StorageCapWindow or ResourceWindow counts as stacked below when it lies within 235
		// pixels horizontally and its top falls inside this expanded window's span plus 4 pixels.
		// Only the first match is moved, by 222 pixels at the default height.
		if(Mathf.Abs(capWindow.windowRect.x - this.windowRect.x) < 235 && capWindow.windowRect.y - this.windowRect.y < this.windowHeight + 4 && capWindow.windowRect.y > this.windowRect.y) {
			capWindow.SlideUp(this.windowHeight - 24);
		}
		else if(Mathf.Abs(resourceWindow.windowRect.x - this.windowRect.x) < 235 && resourceWindow.windowRect.y - this.windowRect.y < this.windowHeight + 4 && resourceWindow.windowRect.y > this.windowRect.y) {
			resourceWindow.SlideUp(this.windowHeight - 24);
		}
	}

	public void Maximize() {
		StorageCapWindow capWindow = GetComponent<StorageCapWindow>();
		ResourceWindow resourceWindow = GetComponent<ResourceWindow>();

		this.windowShown = true;

		// Uses the collapsed span, 24 + 4, to find a window directly under the title bar before
		// pushing it down.
		if(Mathf.Abs(capWindow.windowRect.x - this.windowRect.x) < 235 && capWindow.windowRect.y - this.windowRect.y < 24 + 4 && capWindow.windowRect.y > this.windowRect.y) {
			capWindow.SlideDown(this.windowHeight - 24);
		}
		else if(Mathf.Abs(resourceWindow.windowRect.x - this.windowRect.x) < 235 && resourceWindow.windowRect.y - this.windowRect.y < 24 + 4 && resourceWindow.windowRect.y > this.windowRect.y) {
			resourceWindow.SlideDown(this.windowHeight - 24);
		}
	}

	public void SlideUp(int height) {
		Debug.Log("Slide Up");
		StorageCapWindow capWindow = GetComponent<StorageCapWindow>();
		ResourceWindow resourceWindow = GetComponent<ResourceWindow>();
		// The span used to find a window below depends on whether this window is expanded or
		// collapsed.
		int h = 24 + 4;
		if(this.windowShown == true) {
			h = this.windowHeight+4;
		}

		if(Mathf.Abs(capWindow.windowRect.x - this.windowRect.x) < 235 && capWindow.windowRect.y - this.windowRect.y < h && capWindow.windowRect.y > this.windowRect.y) {
			capWindow.SlideUp(height);
		}
		else if(Mathf.Abs(resourceWindow.windowRect.x - this.windowRect.x) < 235 && resourceWindow.windowRect.y - this.windowRect.y < h && resourceWindow.windowRect.y > this.windowRect.y) {
			resourceWindow.SlideUp(height);
		}

		// Moves after the neighbour check, so the check uses the gap as it was before any
		// movement.
		this.windowRect.y -= height;
	}

	public void SlideDown(int height) {
		StorageCapWindow capWindow = GetComponent<StorageCapWindow>();
		ResourceWindow resourceWindow = GetComponent<ResourceWindow>();
		int h = 24 + 4;
		
		if(this.windowShown == true) {
			h = this.windowHeight+4;
		}

		if(Mathf.Abs(capWindow.windowRect.x - this.windowRect.x) < 235 && capWindow.windowRect.y - this.windowRect.y < h && capWindow.windowRect.y > this.windowRect.y) {
			capWindow.SlideDown(height);
		}
		else if(Mathf.Abs(resourceWindow.windowRect.x - this.windowRect.x) < 235 && resourceWindow.windowRect.y - this.windowRect.y < h && resourceWindow.windowRect.y > this.windowRect.y) {
			resourceWindow.SlideDown(height);
		}

		this.windowRect.y += height;
	}

	public void DropWindow() {
		draggingWindow = false;

		Rect resourceRect = gameObject.GetComponent<ResourceWindow>().windowRect;
		Rect storageRect = gameObject.GetComponent<StorageCapWindow>().windowRect;
		
		

		// Snaps only if the dropped window overlaps the ResourceWindow, which is checked before
		// the StorageCapWindow. If neither overlaps, the position is kept.
		if(new Rect(windowRect.x, windowRect.y, 232, windowRect.height).rectOverlap(resourceRect)) {
			// If the slot 2 pixels below the resource window is taken by the storage window, this
			// window goes above it instead. If that would pass the top of the screen, it goes 234
			// pixels to the right (232 wide plus a 2 pixel gap), or to the left when the right
			// side would pass the screen edge.
			if(new Rect(resourceRect.x, resourceRect.y+resourceRect.height+2, 232, windowRect.height).rectOverlap(storageRect)) {
				windowRect.x = resourceRect.x;
				windowRect.y = resourceRect.y-2-windowRect.height;
				
				if(windowRect.y < 0) {
					windowRect.y = resourceRect.y;
					windowRect.x = resourceRect.x+234;
					
					if(windowRect.x+232 > Screen.width) {
						windowRect.x = resourceRect.x-234;
					}
				}
			}
			else {
				windowRect.x = resourceRect.x;
				// Stacks directly below the resource window with a 2 pixel gap.
				windowRect.y = resourceRect.y+resourceRect.height+2;
			}
		}
		else if(new Rect(windowRect.x, windowRect.y, 232, windowRect.height).rectOverlap(storageRect)) {
			// Mirrors the resource window case, with the roles of the two windows swapped.
			if(new Rect(storageRect.x, storageRect.y+storageRect.height+2, 232, windowRect.height).rectOverlap(resourceRect)) {
				windowRect.x = storageRect.x;
				windowRect.y = storageRect.y-2-windowRect.height;
				
				if(windowRect.y < 0) {
					windowRect.y = storageRect.y;
					windowRect.x = storageRect.x+234;
					
					if(windowRect.x+232 > Screen.width) {
						windowRect.x = storageRect.x-234;
					}
				}
			}
			else {
				windowRect.x = storageRect.x;
				windowRect.y = storageRect.y+storageRect.height+2;
			}
		}
	}
}
