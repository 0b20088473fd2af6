/*
 * Draws a draggable window that shows stored amount against storage cap for nine resource groups,
 * or just a 24-pixel title bar when minimized. OnGUI hides it while a first-person unit is set,
 * draws it only in game, and keeps it 2 px inside the screen. Minimize, Maximize and DropWindow
 * work with the ResourceWindow and CraftingQueueWindow on the same GameObject. A window stacked
 * just below is slid by the height change, and a dropped window that overlaps one of them is
 * snapped beside it.
 */
using UnityEngine;
using System.Collections.Generic;
using Timber_and_Stone.Utility;

public class StorageCapWindow : MonoBehaviour {
	
	public bool windowShown;
	public int windowHeight;
	
	public Rect windowRect;
	
	private Vector2 clickPosition;
	private bool draggingWindow;
	
	private GUIManager guiMgr;
	
	public void Start () {
		windowShown = false;
		guiMgr = AManager<GUIManager>.getInstance();
		// Nine 18-pixel rows plus 32, which is 194.
		windowHeight = (18 * 9) + 32;
		windowRect = new Rect(0,0, 232, windowHeight);
	}
	
	public void OnGUI () {
		if (AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().firstPersonUnit != null) {
			return;
		}
		if (guiMgr.inGame) {
			// GUI.Window uses id 2 and returns the possibly dragged rect, which is then clamped.
			windowRect = GUI.Window(2, windowRect, RenderWindow, string.Empty, guiMgr.hiddenButtonStyle);
		}
		
		windowRect.x = Mathf.Clamp(windowRect.x, 2, Screen.width - windowRect.width - 2);
		windowRect.y = Mathf.Clamp(windowRect.y, 2, Screen.height - windowRect.height - 2);
	}
	
	public void RenderWindow (int windowID) {
		
		// The window draws in its own coordinates, so uiRect always starts at 0,0.
		Rect uiRect = new Rect(0,0,0,0);
		
		if (windowShown) {
			windowRect.height = windowHeight;
			uiRect = new Rect(0,0,232,windowHeight);
			if (!AManager<Options>.getInstance().toggleOptions[10]) {
				GUI.Box(uiRect, string.Empty, guiMgr.boxBGStyle);
			}
			
			GUI.Box(uiRect, "Storage Capacity  ", guiMgr.windowStyle);
			
			guiMgr.DrawTextLeft(
				new Rect(uiRect.xMin + 8, uiRect.yMin + 26, 200, 18),
				"Tools",
				Color.white
			);
			
			guiMgr.DrawTextLeft(
				new Rect(uiRect.xMin + 8, uiRect.yMin + 26 + 18, 200, 18),
				"Armor",
				Color.white
			);
			
			guiMgr.DrawTextLeft(
				new Rect(uiRect.xMin + 8, uiRect.yMin + 26 + 36, 200, 18),
				"Weapons",
				Color.white
			);
			
			guiMgr.DrawTextLeft(
				new Rect(uiRect.xMin + 8, uiRect.yMin + 26 + 54, 200, 18),
				"Food & Seeds",
				Color.white
			);
			
			guiMgr.DrawTextLeft(
				new Rect(uiRect.xMin + 8, uiRect.yMin + 26+72, 200, 18),
				"Wheat",
				Color.white
			);
			
			guiMgr.DrawTextLeft(
				new Rect(uiRect.xMin + 8, uiRect.yMin + 26+90, 200, 18),
				"Misc. Supplies",
				Color.white
			);
			
			guiMgr.DrawTextLeft(
				new Rect(uiRect.xMin + 8, uiRect.yMin + 26+108, 200, 18),
				"Building",
				Color.white
			);
			
			guiMgr.DrawTextLeft(
				new Rect(uiRect.xMin + 8, uiRect.yMin + 26+126, 200, 18),
				"Wood",
				Color.white
			);
			
			guiMgr.DrawTextLeft(
				new Rect(uiRect.xMin + 8, uiRect.yMin + 26+144, 200, 18),
				"Mining",
				Color.white
			);
			
			// Listed in the same order as the labels above, so row i lines up with label i.
			List <int> resToList = new List<int>();
			resToList.Add ((int)craftable.RESOURCE_TYPE.TOOLS);
			resToList.Add ((int)craftable.RESOURCE_TYPE.ARMOR);
			resToList.Add ((int)craftable.RESOURCE_TYPE.WEAPONS);
			resToList.Add ((int)craftable.RESOURCE_TYPE.FOODSEEDS);
			resToList.Add ((int)craftable.RESOURCE_TYPE.WHEAT);
			resToList.Add ((int)craftable.RESOURCE_TYPE.SUPPLIES);
			resToList.Add ((int)craftable.RESOURCE_TYPE.BUILDING);
			resToList.Add ((int)craftable.RESOURCE_TYPE.WOOD);
			resToList.Add ((int)craftable.RESOURCE_TYPE.MINING);
			
			for (int i = 0; i < resToList.Count; i ++) {
				
				float amount = AManager<ResourceManager>.getInstance().currentStored[resToList[i]];
				float cap = AManager<CraftingManager>.getInstance().GetStorageCap(resToList[i]);
				
				// More than 95% of the cap shows red and more than 75% shows yellow; with a cap of
				// 100, 80 is yellow and 96 is red. The color is reset to white after each row.
				if (amount > cap*0.95) {
					GUI.color = Color.red;
				} else if (amount > cap*0.75) {
					GUI.color = Color.yellow;
				}
				
				guiMgr.DrawTextRight(
					new Rect(uiRect.xMin + 8, uiRect.yMin + 26 + (i*18), 218, 18),
					amount  + "/" + cap,
					GUI.color
				);
				GUI.color = Color.white;
			}
			
			if (GUI.Button(new Rect(uiRect.xMax - 22, uiRect.yMin + 3, 20, 18), string.Empty, guiMgr.minimizeButtonStyle)) {
				Minimize();
			}
		} else {
			
			// When minimized, only the 24-pixel title strip is drawn.
			windowRect.height = 24;
			uiRect = new Rect(0,0,232,windowRect.height);
			
			if (!AManager<Options>.getInstance().toggleOptions[10]) {
				GUI.Box(uiRect, string.Empty, guiMgr.boxBGStyle);
			}
			
			GUI.Box(uiRect, string.Empty, guiMgr.boxStyle);
			
			GUI.Box(uiRect, "Storage Capacity  ", guiMgr.boxStyle);
			
			if (GUI.Button(new Rect(uiRect.xMax - 22, uiRect.yMin + 3, 20, 18), string.Empty, guiMgr.maximizeButtonStyle)) {
				Maximize();
			}
		}
		
		// Releasing the mouse on the title strip but outside the button ends a drag and snaps the
		// window.
		if (Input.GetMouseButtonUp(0) && draggingWindow) {
			
			Rect dragRect = new Rect(uiRect.xMin, uiRect.yMin, uiRect.width, 24);
			
			if (dragRect.Contains(Event.current.mousePosition)) {
			
				Rect buttonRect = new Rect(uiRect.xMax - 22, uiRect.yMin + 3, 20, 18);
				
				if (!buttonRect.Contains(Event.current.mousePosition)) {
					DropWindow();
				}
			}
		}
		
		// Pressing the mouse there marks a drag; GUI.DragWindow at the end does the actual moving
		// on the same 24-pixel strip.
		if (Input.GetMouseButtonDown(0)) {
			
			Rect dragRect = new Rect(uiRect.xMin, uiRect.yMin, uiRect.width, 24);
			
			if (dragRect.Contains(Event.current.mousePosition)) {
			
				Rect buttonRect = new Rect(uiRect.xMax - 22, uiRect.yMin + 3, 20, 18);
				
				if (!buttonRect.Contains(Event.current.mousePosition)) {
					draggingWindow = true;
				}
			}
		}
		
		if (uiRect.Contains(Event.current.mousePosition)) {
			guiMgr.mouseInGUI = true;
		}
		
		GUI.DragWindow(new Rect(0,0,232,24));
	}
	
	/// <summary>
	/// A window that is within 235 px horizontally, starts lower, and is less than windowHeight+4
	/// below is slid up by windowHeight-24 = 170, the amount this window shrinks. The resource
	/// window is checked only when the crafting queue window does not match.
	/// </summary>
	public void Minimize() {
		
		CraftingQueueWindow cqWin = GetComponent<CraftingQueueWindow>();
		ResourceWindow resWin = GetComponent<ResourceWindow>();
		 
		windowShown = false;
		
		if (Mathf.Abs(cqWin.windowRect.x - windowRect.x) < 235 &&
			cqWin.windowRect.y - windowRect.y < windowHeight+4 &&
			cqWin.windowRect.y > windowRect.y
			) {
			
			cqWin.SlideUp(windowHeight - 24);
			
		} else if (Mathf.Abs(resWin.windowRect.x - windowRect.x) < 235 &&
			resWin.windowRect.y - windowRect.y < windowHeight+4 &&
			resWin.windowRect.y > windowRect.y
			) {
			
			resWin.SlideUp(windowHeight - 24);
		}
	}
	
	public void Maximize() {
		
		CraftingQueueWindow cqWin = GetComponent<CraftingQueueWindow>();
		ResourceWindow resWin = GetComponent<ResourceWindow>();
		 
		windowShown = true;
		
		// When minimized, a window directly below is less than 28 px away (24 plus a gap), and it
		// is slid down by 170.
		if (Mathf.Abs(cqWin.windowRect.x - windowRect.x) < 235 &&
			cqWin.windowRect.y - windowRect.y < 28 &&
			cqWin.windowRect.y > windowRect.y
			) {
			
			cqWin.SlideDown(windowHeight - 24);
			
		} else if (Mathf.Abs(resWin.windowRect.x - windowRect.x) < 235 &&
			resWin.windowRect.y - windowRect.y < 28 &&
			resWin.windowRect.y > windowRect.y
			) {
			
			resWin.SlideDown(windowHeight - 24);
		}
	}
	
	/// <summary>
	/// Passes the move to the window stacked under this one before moving itself, so a whole column
	/// shifts together. The stacking distance is 28 when minimized and windowHeight+4 when shown.
	/// </summary>
	public void SlideUp(int height) {
		
		CraftingQueueWindow cqWin = GetComponent<CraftingQueueWindow>();
		ResourceWindow resWin = GetComponent<ResourceWindow>();
		
		int overlapHeight = 28;
		if (windowShown) {
			overlapHeight = windowHeight+4;
		}
		
		if (Mathf.Abs(cqWin.windowRect.x - windowRect.x) < 235 &&
			cqWin.windowRect.y - windowRect.y < overlapHeight &&
			cqWin.windowRect.y > windowRect.y
			) {
			
			cqWin.SlideUp(height);
			
		} else if (Mathf.Abs(resWin.windowRect.x - windowRect.x) < 235 &&
			resWin.windowRect.y - windowRect.y < overlapHeight &&
			resWin.windowRect.y > windowRect.y
			) {
			
			resWin.SlideUp(height);
		}
		
		windowRect.y -= height;
	}
	
	public void SlideDown(int height) {
		
		CraftingQueueWindow cqWin = GetComponent<CraftingQueueWindow>();
		ResourceWindow resWin = GetComponent<ResourceWindow>();
		
		int overlapHeight = 28;
		if (windowShown) {
			overlapHeight = windowHeight+4;
		}
		
		if (Mathf.Abs(cqWin.windowRect.x - windowRect.x) < 235 &&
			cqWin.windowRect.y - windowRect.y < overlapHeight &&
			cqWin.windowRect.y > windowRect.y
			) {
			
			cqWin.SlideDown(height);
			
		} else if (Mathf.Abs(resWin.windowRect.x - windowRect.x) < 235 &&
			resWin.windowRect.y - windowRect.y < overlapHeight &&
			resWin.windowRect.y > windowRect.y
			) {
			
			resWin.SlideDown(height);
		}
		
		windowRect.y += height;
	}
	
	/// <summary>
	/// If the window overlaps the resource window, it goes 2 px below it. If that spot hits the
	/// crafting queue window, it goes above instead, or 234 px to the right when above would be off
	/// the top, or to the left when the right side runs off screen. The crafting queue window is
	/// handled the same way, but only when the resource window does not overlap.
	/// </summary>
	public void DropWindow() {
		
		draggingWindow = false;
		
		Rect resRect = GetComponent<ResourceWindow>().windowRect;
		Rect cqRect = GetComponent<CraftingQueueWindow>().windowRect;
		
		// Width is fixed at 232, the window's drawn width.
		Rect myRect = new Rect(windowRect.x, windowRect.y, 232, windowRect.height);
		
		if (Extension_Methods.rectOverlap(myRect, resRect)) {
			
			Rect altRect = new Rect(resRect.x, resRect.y + resRect.height + 2, 232, windowRect.height);
			
			if (Extension_Methods.rectOverlap(altRect, cqRect)) {
				
				windowRect.x = resRect.x;
				windowRect.y = resRect.y - 2 - windowRect.height;
				
				if (windowRect.y < 0) {
					windowRect.y = resRect.y;
					windowRect.x = resRect.x + 234;
					
					if (windowRect.x + 232 > Screen.width) {
						windowRect.x = resRect.x - 234;
					}
				}
				
			} else {
			
				windowRect.x = resRect.x;
				windowRect.y = resRect.y + resRect.height + 2;
				
			}
			
		} else if (Extension_Methods.rectOverlap(myRect, cqRect)) {
			
			Rect altRect = new Rect(cqRect.x, cqRect.y + cqRect.height + 2, 232, windowRect.height);
			
			if (Extension_Methods.rectOverlap(altRect, resRect)) {
				
				windowRect.x = cqRect.x;
				windowRect.y = cqRect.y - 2 - windowRect.height;
				
				if (windowRect.y < 0) {
					windowRect.y = cqRect.y;
					windowRect.x = cqRect.x + 234;
					
					if (windowRect.x + 232 > Screen.width) {
						windowRect.x = cqRect.x - 234;
					}
				}
				
			} else {
			
				windowRect.x = cqRect.x;
				windowRect.y = cqRect.y + cqRect.height + 2;
				
			}
		}
		
	}
}
