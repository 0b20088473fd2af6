/*
 * Draws the design panel of the in-game interface with Unity's immediate-mode GUI, so it must run
 * inside an OnGUI pass where Event.current is set. A chain of show flags picks one panel per call.
 * The first true flag wins, in the order build, mine, chop, road, hall, livestock, farm, military;
 * with none set, the main list of design tools is drawn. Main-list buttons set a flag, and for the
 * direct tools they give the ControlPlayer component a design type and start designing. Each
 * sub-panel's title button undoes this through CancelDesigning(false), while build and farm add a
 * chooser step tracked by buildTypeChosen and farmTypeChosen.
 */
using UnityEngine;

public partial class GUIManager : AManager<GUIManager> {

	public void DesignMenu()
	{
		// Build has two states: while buildTypeChosen is false the tall window hosts the material
		// chooser, and once a material is picked it shrinks to a 64 px title strip while the
		// player places the area.
		if (showBuild) {
			if (buildTypeChosen == false) {
				// The 272 px height, against 64 px for the plain strips, leaves room under the
				// title button for what ChooseBuildMaterial draws.
				Rect buildWindow = new Rect (dStart.x, dStart.y, 240f, 272f);
				// Flags the pointer as over the interface; this method only ever sets mouseInGUI
				// to true, never back to false.
				if (buildWindow.Contains (Event.current.mousePosition))
					mouseInGUI = true;
					
				// The plain background box is layered under the window style only when the option
				// at index 10 is off, while the window frame is drawn either way.
				if (AManager<Options>.getInstance ().toggleOptions [10] == false)
					GUI.Box (buildWindow, "", boxBGStyle);
				GUI.Box (buildWindow, "", windowStyle);
				// The title row sits at y + 24 + 8 = y + 32. Clicking it in the chooser state
				// leaves build mode entirely and cancels any designing in progress.
				if (GUI.Button (new Rect (dStart.x + 8f, dStart.y + 24 + 8, 222f, 24f), "Build", buttonStyle)) {
					showBuild = !showBuild;
					controllerObj.GetComponent<ControlPlayer> ().CancelDesigning (false);
				}
				// Called after the title button in the same pass, so the chooser still renders on
				// the frame the button closes the panel.
				ChooseBuildMaterial ();
			} else {
				tutorText = "Left click to choose area to start building. Left click again to close the selection. Right clicking will cancel the selection. Click the DESIGN button again to cancel designing.";
				Rect buildWindow = new Rect (dStart.x, dStart.y, 240f, 64f);
				if (buildWindow.Contains (Event.current.mousePosition))
					mouseInGUI = true;
					
				if (AManager<Options>.getInstance ().toggleOptions [10] == false)
					GUI.Box (buildWindow, "", boxBGStyle);
				GUI.Box (buildWindow, "", windowStyle);
				// Here the title button returns to the material chooser instead of closing build
				// mode: showBuild stays true and only buildTypeChosen is reset.
				if (GUI.Button (new Rect (dStart.x + 8f, dStart.y + 24 + 8, 222f, 24), "Build", buttonStyle)) {
					buildTypeChosen = false;
					controllerObj.GetComponent<ControlPlayer> ().CancelDesigning (false);
				}
			}
		} else if (showMine) {
			// The mine, chop, road, hall and livestock panels are matching 64 px strips holding
			// just a title button, since their designing was already started from the main list.
			Rect mineWindow = new Rect (dStart.x, dStart.y, 240f, 64f);
			if (mineWindow.Contains (Event.current.mousePosition))
				mouseInGUI = true;
				
			if (AManager<Options>.getInstance ().toggleOptions [10] == false)
				GUI.Box (mineWindow, "", boxBGStyle);
			GUI.Box (mineWindow, "", windowStyle);
			// Setting showMine back to false shows the main list on the next pass, and
			// CancelDesigning(false) stops the MINE designing started there.
			if (GUI.Button (new Rect (dStart.x + 8f, dStart.y + 24 + 8, 222f, 24), "Dig / Mine", buttonStyle)) {
				showMine = !showMine;
				controllerObj.GetComponent<ControlPlayer> ().CancelDesigning (false);
			}
		} else if (showChop) {
			Rect chopWindow = new Rect (dStart.x, dStart.y, 240f, 64f);
			if (chopWindow.Contains (Event.current.mousePosition))
				mouseInGUI = true;
				
			if (AManager<Options>.getInstance ().toggleOptions [10] == false)
				GUI.Box (chopWindow, "", boxBGStyle);
			GUI.Box (chopWindow, "", windowStyle);
			if (GUI.Button (new Rect (dStart.x + 8f, dStart.y + 24 + 8, 222f, 24), "Chop", buttonStyle)) {
				showChop = !showChop;
				controllerObj.GetComponent<ControlPlayer> ().CancelDesigning (false);
			}
		} else if (showRoad) {
			Rect roadWindow = new Rect (dStart.x, dStart.y, 240f, 64f);
			if (roadWindow.Contains (Event.current.mousePosition))
				mouseInGUI = true;
				
			if (AManager<Options>.getInstance ().toggleOptions [10] == false)
				GUI.Box (roadWindow, "", boxBGStyle);
			GUI.Box (roadWindow, "", windowStyle);
			if (GUI.Button (new Rect (dStart.x + 8f, dStart.y + 24 + 8, 222f, 24), "Roads", buttonStyle)) {
				showRoad = !showRoad;
				controllerObj.GetComponent<ControlPlayer> ().CancelDesigning (false);
			}
		} else if (showHall) {
			Rect hallWindow = new Rect (dStart.x, dStart.y, 240f, 64f);
			if (hallWindow.Contains (Event.current.mousePosition))
				mouseInGUI = true;
				
			if (AManager<Options>.getInstance ().toggleOptions [10] == false)
				GUI.Box (hallWindow, "", boxBGStyle);
			GUI.Box (hallWindow, "", windowStyle);
			if (GUI.Button (new Rect (dStart.x + 8f, dStart.y + 24 + 8, 222f, 24), "Hall", buttonStyle)) {
				showHall = !showHall;
				controllerObj.GetComponent<ControlPlayer> ().CancelDesigning (false);
			}
		} else if (showLivestock) {
			Rect livestockWindow = new Rect (dStart.x, dStart.y, 240f, 64f);
			if (livestockWindow.Contains (Event.current.mousePosition))
				mouseInGUI = true;
				
			if (AManager<Options>.getInstance ().toggleOptions [10] == false)
				GUI.Box (livestockWindow, "", boxBGStyle);
			GUI.Box (livestockWindow, "", windowStyle);
			if (GUI.Button (new Rect (dStart.x + 8f, dStart.y + 24 + 8, 222f, 24), "Livestock", buttonStyle)) {
				showLivestock = !showLivestock;
				controllerObj.GetComponent<ControlPlayer> ().CancelDesigning (false);
			}
		} else if (showFarm) {
			// Farm follows the same two-state pattern as build, with a 236 px chooser window and a
			// 64 px strip once a type is chosen.
			if (farmTypeChosen == false) {
				Rect farmWindow = new Rect (dStart.x, dStart.y, 240f, 236f);
				if (farmWindow.Contains (Event.current.mousePosition))
					mouseInGUI = true;
					
				if (AManager<Options>.getInstance ().toggleOptions [10] == false)
					GUI.Box (farmWindow, "", boxBGStyle);
				GUI.Box (farmWindow, "", windowStyle);
				if (GUI.Button (new Rect (dStart.x + 8f, dStart.y + 24 + 8, 222f, 24f), "Farm", buttonStyle)) {
					showFarm = !showFarm;
					controllerObj.GetComponent<ControlPlayer> ().CancelDesigning (false);
				}
				ChooseFarmType ();
			} else {
				Rect farmWindow = new Rect (dStart.x, dStart.y, 240f, 64f);
				if (farmWindow.Contains (Event.current.mousePosition))
					mouseInGUI = true;
					
				if (AManager<Options>.getInstance ().toggleOptions [10] == false)
					GUI.Box (farmWindow, "", boxBGStyle);
				GUI.Box (farmWindow, "", windowStyle);
				if (GUI.Button (new Rect (dStart.x + 8f, dStart.y + 24 + 8, 222f, 24), "Farm", buttonStyle)) {
					// Resets only the farm-type choice, so the next pass shows the chooser again
					// with showFarm still set.
					farmTypeChosen = false;
					controllerObj.GetComponent<ControlPlayer> ().CancelDesigning (false);
				}
			}
		} else if (showMilitary)
			ShowMilitary ();
		else {
			// Design Menu
			Rect designWindow = new Rect (dStart.x, dStart.y, 240f, 264f);
			// The 264 px height holds eight 24 px buttons spaced 28 px apart from y + 28. The last
			// one starts at y + 224 and ends at y + 248, leaving 16 px below it.
			if (designWindow.Contains (Event.current.mousePosition))
				mouseInGUI = true;
				
			if (AManager<Options>.getInstance ().toggleOptions [10] == false)
				GUI.Box (designWindow, "", boxBGStyle);
			GUI.Box (designWindow, "", windowStyle);
			// This list is drawn only while every show flag is false, so each toggle here sets its
			// flag to true. The design type is set before StartDesigning, so designing begins at
			// once.
			if (GUI.Button (new Rect (dStart.x + 8, dStart.y + 28, 222, 24), "Dig / Mine", buttonStyle)) {
				showMine = !showMine;
				controllerObj.GetComponent<ControlPlayer> ().designType = eDesignType.MINE;
				controllerObj.GetComponent<ControlPlayer> ().StartDesigning ();
			}
			// Build and Farm only open their chooser panels; no designing starts until a material
			// or farm type is picked there.
			if (GUI.Button (new Rect (dStart.x + 8, dStart.y + 28 + 28, 222, 24), "Build", buttonStyle)) {
				showBuild = !showBuild;
			}
			if (GUI.Button (new Rect (dStart.x + 8, dStart.y + 28 + 28 + 28, 222, 24), "Farm", buttonStyle)) {
				showFarm = !showFarm;
			}
			if (GUI.Button (new Rect (dStart.x + 8, dStart.y + 28 + 28 + 28 + 28, 222, 24), "Chop", buttonStyle)) {
				showChop = !showChop;
				controllerObj.GetComponent<ControlPlayer> ().designType = eDesignType.CHOP;
				controllerObj.GetComponent<ControlPlayer> ().StartDesigning ();
			}
			if (GUI.Button (new Rect (dStart.x + 8, dStart.y + 28 + 28 + 28 + 28 + 28, 222, 24), "Roads", buttonStyle)) {
				showRoad = !showRoad;
				controllerObj.GetComponent<ControlPlayer> ().designType = eDesignType.ROAD;
				controllerObj.GetComponent<ControlPlayer> ().StartDesigning ();
			}
			if (GUI.Button (new Rect (dStart.x + 8, dStart.y + 28 + 28 + 28 + 28 + 28 + 28, 222, 24), "Hall", buttonStyle)) {
				showHall = !showHall;
				controllerObj.GetComponent<ControlPlayer> ().designType = eDesignType.HALL;
				controllerObj.GetComponent<ControlPlayer> ().StartDesigning ();
			}
			if (GUI.Button (new Rect (dStart.x + 8, dStart.y + 28 + 28 + 28 + 28 + 28 + 28 + 28, 222, 24), "Livestock", buttonStyle)) {
				showLivestock = !showLivestock;
				controllerObj.GetComponent<ControlPlayer> ().designType = eDesignType.LIVESTOCK;
				controllerObj.GetComponent<ControlPlayer> ().StartDesigning ();
			}
			// Military passes the following passes to ShowMilitary instead of a design strip and
			// starts no designing here.
			if (GUI.Button (new Rect (dStart.x + 8, dStart.y + 28 + 28 + 28 + 28 + 28 + 28 + 28 + 28, 222, 24), "Military", buttonStyle)) {
				showMilitary = !showMilitary;
			}
		}
	}
}
