/*
 * Draws a draggable unit-stats window for the selected `unit` with Unity's immediate-mode GUI, so
 * it has to run from inside `OnGUI`. Each time it runs, `ShowUnitMenu` closes the other game menus
 * and moves the window while it is dragged. It then draws one of four tabs (information,
 * professions, inventory, preferences), chosen by `unitMenu`. State shared across calls includes
 * `unit` (set to null when the window closes), `inventorySlot` (a nonzero value makes
 * `InventorySlotPrefs` draw at the end) and `mouseInGUI`. `AddSpare` and `RemoveSpare` handle the
 * inventory tab's "Always Keep" buttons by changing the unit's requested item counts.
 */
using System;
using System.Collections.Generic;
using Timber_and_Stone;
using Timber_and_Stone.API;
using Timber_and_Stone.API.Event;
using Timber_and_Stone.Profession;
using Timber_and_Stone.Profession.Human;
using UnityEngine;

public partial class GUIManager : AManager<GUIManager>
{
    /// <summary>
    /// Reads `unit` throughout without a null check, so the caller must only call this while a unit
    /// is selected.
    /// </summary>
    public void ShowUnitMenu() {
	    // The counter `i` is reused as a layout index by the traits, professions, inventory and
	    // "Always Keep" sections, and each section resets it before use.
	    int i = 0;
	    // The structures, design, crafting, military, build, farm and mine flags and their
	    // sub-selections are cleared every time this runs, so those panels stay closed while the
	    // unit window is open.
	    showStructures = false;
	    structuresMenu = 0;
	    showDesign = false;
	    showCrafting = false;
	    showMilitary = false;
	    showBuild = false;
	    buildTypeChosen = false;
	    showFarm = false;
	    farmTypeChosen = false;
	    showMine = false;
	    craftingMenu = 0;
	    // The window is 468 wide, so x below -460 leaves under 8 pixels on screen, as does x past
	    // Screen.width - 8. Either case recenters the window with x = Screen.width/2 - 234; for
	    // example, a 1920-wide screen gives x = 726, y = 100.
	    if (unitWindowPosition.x < -460 || unitWindowPosition.x > Screen.width - 8) {
		    unitWindowPosition = new Vector2(Screen.width / 2 - 234, 100);
	    }
	    Rect unitWindow = new Rect(unitWindowPosition.x, unitWindowPosition.y, 468, 534);
	    // A drag starts only on a left-button press inside the 24-pixel title strip. It stores the
	    // cursor's offset from the window corner, so the window does not jump to the cursor.
	    if (Input.GetMouseButtonDown(0) && new Rect(unitWindow.xMin, unitWindow.yMin, unitWindow.width, 24).Contains(Event.current.mousePosition)) {
		    unitWindowClickPosition = new Vector2(Event.current.mousePosition.x - unitWindowPosition.x, Event.current.mousePosition.y - unitWindowPosition.y);
		    draggingUnitWindow = true;
	    }
	    // While the button stays held, the corner follows the cursor minus the stored offset. Any
	    // pass without the button held ends the drag.
	    if (Input.GetMouseButton(0) && draggingUnitWindow) {
		    unitWindowPosition = (Event.current.mousePosition - unitWindowClickPosition);
	    } else {
		    draggingUnitWindow = false;
	    }
	    // `mouseInGUI` is only ever set to true here, never cleared, so resetting it is left to
	    // other code.
	    if (unitWindow.Contains(Event.current.mousePosition)) {
		    mouseInGUI = true;
	    }
	    // When toggle option index 10 is off, an extra background box is drawn under the window
	    // frame.
	    if (!Options.getInstance().toggleOptions[10]) {
		    GUI.Box(unitWindow, string.Empty, boxBGStyle);
	    }
	    GUI.Box(unitWindow, "Unit Stats - " + unit.unitName, windowStyle);
	    GUI.Box(new Rect(unitWindow.xMin + 4, unitWindow.yMin + 48, 460, 482), string.Empty, tabWindowStyle);
	    // The close button clears `unit` and returns at once, which skips everything below that
	    // would dereference it in this pass.
	    if (GUI.Button(new Rect(unitWindow.xMax - 22, unitWindow.yMin + 3, 20, 18), string.Empty, closeWindowButtonStyle)) {
		    unit = null;
		    return;
	    }
	    // The open tab gets `openTabStyle`. The tab directly left of it gets the "2" variant
	    // (`firstClosedTabStyle2` when that is the first tab, otherwise `closedTabStyle2`). A
	    // closed first tab otherwise uses `firstClosedTabStyle`.
	    GUIStyle infoTab = null;
	    GUIStyle profTab = null;
	    GUIStyle invTab = null;
	    GUIStyle optTab = null;
	    if (unitMenu == 0) {
		    infoTab = openTabStyle;
		    profTab = closedTabStyle;
		    invTab = closedTabStyle;
		    optTab = closedTabStyle;
	    } else if (unitMenu == 1) {
		    infoTab = firstClosedTabStyle2;
		    profTab = openTabStyle;
		    invTab = closedTabStyle;
		    optTab = closedTabStyle;
	    } else if (unitMenu == 2) {
		    infoTab = firstClosedTabStyle;
		    profTab = closedTabStyle2;
		    invTab = openTabStyle;
		    optTab = closedTabStyle;
	    } else if (unitMenu == 3) {
		    infoTab = firstClosedTabStyle;
		    profTab = closedTabStyle;
		    invTab = closedTabStyle2;
		    optTab = openTabStyle;
	    }
	    // Tabs are 122 wide but placed 112 apart, so neighbouring tabs overlap by 10 pixels.
	    if (GUI.Button(new Rect(unitWindow.xMin + 4, unitWindow.yMin + 26, 122, 26), "Information", infoTab)) {
		    unitMenu = 0;
	    }
	    if (GUI.Button(new Rect(unitWindow.xMin + 4 + 112, unitWindow.yMin + 26, 122, 26), "Professions", profTab)) {
		    unitMenu = 1;
	    }
	    if (GUI.Button(new Rect(unitWindow.xMin + 4 + 112 + 112, unitWindow.yMin + 26, 122, 26), "Inventory", invTab)) {
		    unitMenu = 2;
	    }
	    if (GUI.Button(new Rect(unitWindow.xMin + 4 + 112 + 112 + 112, unitWindow.yMin + 26, 122, 26), "Preferences", optTab)) {
		    unitMenu = 3;
	    }
	    if (unitMenu == 0) {
		    // An invisible button over the name area toggles the rename box. It copies the current
		    // name into `tempName` first, so editing starts from that name.
		    if (GUI.Button(new Rect(unitWindow.xMin + 16, unitWindow.yMin + 74, 240, 38), string.Empty, hiddenButtonStyle)) {
			    tempName = unit.unitName;
			    showUnitRename = !showUnitRename;
		    }
		    // Every tab except inventory resets `inventorySlot`. As a result, the slot preferences
		    // panel drawn at the end can only stay open while the inventory tab is shown.
		    inventorySlot = 0;
		    GUI.Label(new Rect(unitWindow.xMin + 18, unitWindow.yMin + 76, 600, 24), unit.unitName, largeTextStyle);
		    GUI.Label(new Rect(unitWindow.xMin + 30, unitWindow.yMin + 98, 600, 24), "Lv. " + unit.getProfession().getLevel() + " " + unit.getProfession().getProfessionName(), textStyle);
		    GUI.Label(new Rect(unitWindow.xMin + 18, unitWindow.yMin + 138, 600, 24), "Health:", textStyle);
		    GUI.Box(new Rect(unitWindow.xMin + 84, unitWindow.yMin + 136, 142, 22), string.Empty, boxStyle);
		    // Bars are 138 pixels at full. Health scales by `hitpoints`/100, so 50 hitpoints gives
		    // 69 pixels. Fatigue is drawn inverted, so a fatigue of 0.25 gives 138 * 0.75 = 103.5
		    // pixels.
		    GUI.DrawTexture(new Rect(unitWindow.xMin + 86, unitWindow.yMin + 138, 138 * (unit.hitpoints / 100f), 18), progress);
		    GUI.Label(new Rect(unitWindow.xMin + 18, unitWindow.yMin + 168, 600, 24), "Fatigue:", textStyle);
		    GUI.Box(new Rect(unitWindow.xMin + 84, unitWindow.yMin + 166, 142, 22), string.Empty, boxStyle);
		    GUI.DrawTexture(new Rect(unitWindow.xMin + 86, unitWindow.yMin + 168, 138 * (1 - unit.fatigue), 18), progress);
		    GUI.Label(new Rect(unitWindow.xMin + 18, unitWindow.yMin + 198, 600, 24), "Level " + unit.getProfession().getLevel() + ":", textStyle);
		    GUI.Box(new Rect(unitWindow.xMin + 84, unitWindow.yMin + 196, 142, 22), string.Empty, boxStyle);
		    GUI.DrawTexture(new Rect(unitWindow.xMin + 86, unitWindow.yMin + 198, 138 * unit.getProfession().PercentToNextLevel(), 18), progress);
		    GUI.Label(new Rect(unitWindow.xMin + 244, unitWindow.yMin + 138, 600, 24), "Morale:", textStyle);
		    GUI.Box(new Rect(unitWindow.xMin + 310, unitWindow.yMin + 136, 142, 22), string.Empty, boxStyle);
		    // Positive morale fills from the left with `progress`. Negative morale is drawn in
		    // red, right-aligned: at -0.25 the bar starts at 312 + 103.5 and is 34.5 wide, so it
		    // ends at 450, the bar's right edge.
		    if (unit.morale > 0) {
			    GUI.DrawTexture(new Rect(unitWindow.xMin + 312, unitWindow.yMin + 138, 138 * unit.morale, 18), progress);
		    } else {
			    GUI.DrawTexture(new Rect(unitWindow.xMin + 312 + 138 * (1 + unit.morale), unitWindow.yMin + 138, 138 * -unit.morale, 18), progressRed);
		    }
		    GUI.Label(new Rect(unitWindow.xMin + 244, unitWindow.yMin + 168, 600, 24), "Hunger:", textStyle);
		    GUI.Box(new Rect(unitWindow.xMin + 310, unitWindow.yMin + 166, 142, 22), string.Empty, boxStyle);
		    // Hunger is clamped at zero so a negative value draws nothing instead of a
		    // negative-width bar.
		    GUI.DrawTexture(new Rect(unitWindow.xMin + 312, unitWindow.yMin + 168, 138 * Mathf.Max(unit.hunger, 0), 18), progress);
		    GUI.Label(new Rect(unitWindow.xMin + 18, unitWindow.yMin + 248, 600, 24), "Traits:", textStyle);
		    // Shown traits flow three per row, 142 pixels apart in 24-pixel rows, with `i`
		    // counting only the traits actually displayed. For example, the fifth shown trait (i =
		    // 4) lands in column 1, row 1. The first trait omits the column term because i is 0
		    // there.
		    i = 0;
		    if(unit.preferences["trait.hardworker"]) {
			    GUI.Label(new Rect(unitWindow.xMin + 24, unitWindow.yMin + 272 + i / 3 * 24, 308, 24), "Hard Worker", textStyle);
			    i++;
		    }
		    if(unit.preferences["trait.lazy"]) {
			    GUI.Label(new Rect(unitWindow.xMin + 24 + (i % 3 * 142), unitWindow.yMin + 272 + i / 3 * 24, 308, 24), "Lazy", textStyle);
			    i++;
		    }
		    if(unit.preferences["trait.badvision"]) {
			    GUI.Label(new Rect(unitWindow.xMin + 24 + (i % 3 * 142), unitWindow.yMin + 272 + i / 3 * 24, 308, 24), "Bad Vision", textStyle);
			    i++;
		    }
		    if(unit.preferences["trait.goodvision"]) {
			    GUI.Label(new Rect(unitWindow.xMin + 24 + (i % 3 * 142), unitWindow.yMin + 272 + i / 3 * 24, 308, 24), "Good Vision", textStyle);
			    i++;
		    }
		    if(unit.preferences["trait.charismatic"]) {
			    GUI.Label(new Rect(unitWindow.xMin + 24 + (i % 3 * 142), unitWindow.yMin + 272 + i / 3 * 24, 308, 24), "Charismatic", textStyle);
			    i++;
		    }
		    if(unit.preferences["trait.courageous"]) {
			    GUI.Label(new Rect(unitWindow.xMin + 24 + (i % 3 * 142), unitWindow.yMin + 272 + i / 3 * 24, 308, 24), "Courageous", textStyle);
			    i++;
		    }
		    if(unit.preferences["trait.disloyal"]) {
			    GUI.Label(new Rect(unitWindow.xMin + 24 + (i % 3 * 142), unitWindow.yMin + 272 + i / 3 * 24, 308, 24), "Disloyal", textStyle);
			    i++;
		    }
		    if(unit.preferences["trait.overeater"]) {
			    GUI.Label(new Rect(unitWindow.xMin + 24 + (i % 3 * 142), unitWindow.yMin + 272 + i / 3 * 24, 308, 24), "Overeater", textStyle);
			    i++;
		    }
		    if(unit.preferences["trait.clumsy"]) {
			    GUI.Label(new Rect(unitWindow.xMin + 24 + (i % 3 * 142), unitWindow.yMin + 272 + i / 3 * 24, 308, 24), "Clumsy", textStyle);
			    i++;
		    }
		    if(unit.preferences["trait.quicklearner"]) {
			    GUI.Label(new Rect(unitWindow.xMin + 24 + (i % 3 * 142), unitWindow.yMin + 272 + i / 3 * 24, 308, 24), "Quick Learner", textStyle);
			    i++;
		    }
		    if(unit.preferences["trait.cowardly"]) {
			    GUI.Label(new Rect(unitWindow.xMin + 24 + (i % 3 * 142), unitWindow.yMin + 272 + i / 3 * 24, 308, 24), "Cowardly", textStyle);
			    i++;
		    }
		    if(unit.preferences["trait.strongback"]) {
			    GUI.Label(new Rect(unitWindow.xMin + 24 + (i % 3 * 142), unitWindow.yMin + 272 + i / 3 * 24, 308, 24), "Strong Back", textStyle);
			    i++;
		    }
		    if(unit.preferences["trait.weakback"]) {
			    GUI.Label(new Rect(unitWindow.xMin + 24 + (i % 3 * 142), unitWindow.yMin + 272 + i / 3 * 24, 308, 24), "Weak Back", textStyle);
			    i++;
		    }
		    GUI.Label(new Rect(unitWindow.xMin + 18, unitWindow.yMin + 388, 600, 24), "Current Task:", textStyle);
		    // The task text gets a 420x48 area, which leaves room for two lines.
		    GUI.Label(new Rect(unitWindow.xMin + 24, unitWindow.yMin + 388 + 24, 420, 48), unit.getWhatImDoing(), textStyle);
	    } else if (unitMenu == 1) {
		    inventorySlot = 0;
		    GUI.Label(new Rect(unitWindow.xMin + 18, unitWindow.yMin + 76, 600, 24), unit.unitName, largeTextStyle);
		    GUI.Label(new Rect(unitWindow.xMin + 30, unitWindow.yMin + 98, 600, 24), "Lv. " + unit.getProfession().getLevel() + " " + unit.getProfession().getProfessionName(), textStyle);
		    i = 0;
		    // Professions are laid out two per row, 160 pixels apart. Entry i = 3 lands at x
		    // offset 160 and y offset 24. Clicking a name switches the unit to that profession's
		    // type, and the entry's level is drawn beside it.
		    foreach (AProfession profession in unit.getProfessions()) {
			    int x = (i % 2) * 160;
			    int y = (i / 2) * 24;
			    if (GUI.Button(new Rect(unitWindow.xMin + x + 80, unitWindow.yMin + y + 136, 150, 24), profession.getProfessionName(), leftBlankButton)) {
				    unit.setProfession(profession.GetType());
			    }
			    GUI.Label(new Rect(unitWindow.xMin + x + 210, unitWindow.yMin + y + 140, 32, 24), "" + profession.getLevel(), textStyle);
			    i++;
		    }
	    } else if (unitMenu == 2) {
		    // The scroll content is 620 pixels tall plus 32 per inventory entry. Inside
		    // `BeginScrollView`, coordinates are relative to the content, which is why most rects
		    // below omit `unitWindow.xMin`.
		    Rect inventoryScroll = new Rect(unitWindow.xMin + 10, unitWindow.yMin + 72, unitWindow.width - 20, unitWindow.height - 112);
		    int h = unit.inventory.Count;
		    Rect inventoryView = new Rect(0, 0, 50, 620 + (h * 32));
		    inventoryScrollPosition = GUI.BeginScrollView(inventoryScroll, inventoryScrollPosition, inventoryView);
		    GUI.Box(new Rect(14, 2, 400, 24), string.Empty, boxStyle);
		    GUI.Label(new Rect(18, 6, 358, 24), "Equipment", textStyle);
		    // Only `Archer`, `Infantry` and `Forager` get a clickable main-hand slot. Clicking it
		    // sets `inventorySlot` to 1, which opens `InventorySlotPrefs` after the tab is drawn.
		    // Other professions see a plain box.
		    if (unit.getProfession() is Archer || unit.getProfession() is Infantry || unit.getProfession() is Forager) {
			    if (GUI.Button(new Rect(152, 44, 264, 24), string.Empty, buttonStyle)) {
				    inventorySlot = 1;
			    }
		    } else {
			    GUI.Box(new Rect(152, 44, 264, 24), string.Empty, boxStyle);
		    }
		    GUI.Box(new Rect(152, 76, 264, 24), string.Empty, boxStyle);
		    GUI.Box(new Rect(152, 108, 264, 24), string.Empty, boxStyle);
		    GUI.Box(new Rect(152, 140, 264, 24), string.Empty, boxStyle);
		    GUI.Box(new Rect(152, 172, 264, 24), string.Empty, boxStyle);
		    // When `showEquipment` is set, the slot named by `equipSlot` is highlighted, with each
		    // slot one 40-pixel step lower, from main hand down to boots.
		    if (showEquipment) {
			    if (equipSlot == "WeaponR") {
				    GUI.Box(new Rect(unitWindow.xMin + 14, unitWindow.yMin + 112, 124, 30), string.Empty, selectedBoxStyle);
			    }
			    if (equipSlot == "WeaponL") {
				    GUI.Box(new Rect(unitWindow.xMin + 14, unitWindow.yMin + 112 + 40, 124, 30), string.Empty, selectedBoxStyle);
			    }
			    if (equipSlot == "Head") {
				    GUI.Box(new Rect(unitWindow.xMin + 14, unitWindow.yMin + 112 + 40 + 40, 124, 30), string.Empty, selectedBoxStyle);
			    }
			    if (equipSlot == "Chest") {
				    GUI.Box(new Rect(unitWindow.xMin + 14, unitWindow.yMin + 112 + 40 + 40 + 40, 124, 30), string.Empty, selectedBoxStyle);
			    }
			    if (equipSlot == "Boots") {
				    GUI.Box(new Rect(unitWindow.xMin + 14, unitWindow.yMin + 112 + 40 + 40 + 40 + 40, 124, 30), string.Empty, selectedBoxStyle);
			    }
		    }
		    GUI.Label(new Rect(46, 48, 300, 24), "Main Hand", textStyle);
		    GUI.Label(new Rect(46, 80, 300, 24), "Off Hand", textStyle);
		    GUI.Label(new Rect(46, 112, 300, 24), "Helmet", textStyle);
		    GUI.Label(new Rect(46, 144, 300, 24), "Chestpiece", textStyle);
		    GUI.Label(new Rect(46, 176, 300, 24), "Boots", textStyle);
		    GUI.DrawTexture(new Rect(26, 30, 14, 200), equipIcons);
		    if (unit.weaponR != null) {
			    GUI.DrawTexture(new Rect(156, 38, 64, 64), unit.weaponR.GetComponent<Equipment>().tile);
			    // Arrow equipment also shows its material name, looked up in `materials` by
			    // `resourceIndex`. Every equipment and inventory label carries "mass/" plus the
			    // item's mass as its tooltip text.
			    if (unit.weaponR.GetComponent<Equipment>().equipmentName.Contains("Arrow")) {
				    GUI.Label(new Rect(196, 48, 240, 20), new GUIContent(unit.weaponR.GetComponent<Equipment>().equipmentName + "  (" + materials[unit.weaponR.GetComponent<Equipment>().resourceIndex] + ")", "mass/" + unit.weaponR.GetComponent<Resource>().mass), textStyle);
			    } else {
				    GUI.Label(new Rect(196, 48, 240, 20), new GUIContent(unit.weaponR.GetComponent<Equipment>().equipmentName, "mass/" + unit.weaponR.GetComponent<Resource>().mass), textStyle);
			    }
		    }
		    if (unit.weaponL != null) {
			    GUI.DrawTexture(new Rect(156, 70, 64, 64), unit.weaponL.GetComponent<Equipment>().tile);
			    GUI.Label(new Rect(196, 80, 240, 20), new GUIContent(unit.weaponL.GetComponent<Equipment>().equipmentName, "mass/" + unit.weaponL.GetComponent<Resource>().mass), textStyle);
		    }
		    if (unit.armorHelm != null) {
			    GUI.DrawTexture(new Rect(156, 102, 64, 64), unit.armorHelm.GetComponent<Equipment>().tile);
			    GUI.Label(new Rect(196, 112, 240, 20), new GUIContent(unit.armorHelm.GetComponent<Equipment>().equipmentName, "mass/" + unit.armorHelm.GetComponent<Resource>().mass), textStyle);
		    }
		    if (unit.armorChest != null) {
			    GUI.DrawTexture(new Rect(156, 134, 64, 64), unit.armorChest.GetComponent<Equipment>().tile);
			    GUI.Label(new Rect(196, 144, 240, 20), new GUIContent(unit.armorChest.GetComponent<Equipment>().equipmentName, "mass/" + unit.armorChest.GetComponent<Resource>().mass), textStyle);
		    }
		    if (unit.armorBoots != null) {
			    GUI.DrawTexture(new Rect(156, 166, 64, 64), unit.armorBoots.GetComponent<Equipment>().tile);
			    GUI.Label(new Rect(196, 176, 240, 20), new GUIContent(unit.armorBoots.GetComponent<Equipment>().equipmentName, "mass/" + unit.armorBoots.GetComponent<Resource>().mass), textStyle);
		    }
		    i = 0;
		    GUI.Box(new Rect(14, 218, 400, 24), string.Empty, boxStyle);
		    GUI.Label(new Rect(18, 222, 300, 24), "Inventory", textStyle);
		    // The weight is rounded to two decimals: 3.14159 becomes 314.159, rounds to 314, and
		    // displays as 3.14. An infinite maximum weight is shown as "?".
		    GUI.Label(new Rect(18, 222, 380, 24), "Mass: " + Mathf.Round(unit.GetInventoryWeight() * 100) / 100 + " / " + (float.IsInfinity(unit.inventoryMaxWeight) ? "?" : unit.inventoryMaxWeight.ToString()), rightTextStyle);
		    // Each inventory entry takes a 32-pixel row, and a count above 1 is appended as " xN".
		    foreach (KeyValuePair<Resource, int> keypair in unit.inventory) {
			    GUI.Box(new Rect(152, 256 + (i * 32), 264, 24), string.Empty, boxStyle);
			    Resource inventoryResource = keypair.Key;
			    GUI.DrawTexture(new Rect(154, 250 + (i * 32), 64, 64), inventoryResource.tile);
			    string resourceName = inventoryResource.resourceName;
			    if (keypair.Value > 1) {
				    resourceName = resourceName + " x" + keypair.Value;
			    }
			    GUI.Label(new Rect(196, 260 + (i * 32), 240, 20), new GUIContent(resourceName, "mass/" + inventoryResource.mass), textStyle);
			    i++;
		    }
		    // The "Always Keep" section starts below the inventory list, shifted down by the same
		    // 32 pixels per entry.
		    int tempHeight = h * 32;
		    GUI.Box(new Rect(14, 280 + tempHeight, 400, 24), string.Empty, boxStyle);
		    GUI.Label(new Rect(18, 284 + tempHeight, 358, 24), "Always Keep:", textStyle);
		    i = 0;
		    int j = 0;
		    // A fixed list of 22 rows, where the switch maps each row to a display label and the
		    // resource ID that is looked up in, and changed through, `inventory.requested`.
		    for (int row = 0; row < 22; row++) {
			    string itemName = string.Empty;
			    int resourceID = 0;
			    switch(row) {
			    case 0:
				    itemName = "Food";
				    resourceID = 32;
				    break;
			    case 1:
				    itemName = "Torch";
				    resourceID = 31;
				    break;
			    case 2:
				    itemName = "Ladder";
				    resourceID = 30;
				    break;
			    case 3:
				    itemName = "Sword";
				    resourceID = 1;
				    break;
			    case 4:
				    itemName = "Polearm";
				    resourceID = 2;
				    break;
			    case 5:
				    itemName = "Bow";
				    resourceID = 3;
				    break;
			    case 6:
				    itemName = "Arrows";
				    resourceID = 4;
				    break;
			    case 7:
				    itemName = "Pickaxe";
				    resourceID = 10;
				    break;
			    case 8:
				    itemName = "Axe";
				    resourceID = 11;
				    break;
			    case 9:
				    itemName = "Hammer";
				    resourceID = 12;
				    break;
			    case 10:
				    itemName = "Hoe";
				    resourceID = 13;
				    break;
			    case 11:
				    itemName = "Fishing Pole";
				    resourceID = 14;
				    break;
			    case 12:
				    itemName = "Shears";
				    resourceID = 15;
				    break;
			    case 13:
				    itemName = "Hunting Knife";
				    resourceID = 16;
				    break;
			    case 14:
				    itemName = "Crook";
				    resourceID = 17;
				    break;
			    case 15:
				    itemName = "Chain Helm";
				    resourceID = 20;
				    break;
			    case 16:
				    itemName = "Plate Helm";
				    resourceID = 21;
				    break;
			    case 17:
				    itemName = "Tunic";
				    resourceID = 22;
				    break;
			    case 18:
				    itemName = "Chain Chest";
				    resourceID = 23;
				    break;
			    case 19:
				    itemName = "Plate Chest";
				    resourceID = 24;
				    break;
			    case 20:
				    itemName = "Boots";
				    resourceID = 25;
				    break;
			    case 21:
				    itemName = "Shield";
				    resourceID = 26;
				    break;
			    }
			    GUI.Label(new Rect(40 + (j * 184), 316 + tempHeight + (i * 24), 140, 24), itemName);
			    // Shows the requested count for the ID, or "0" when the ID has no entry.
			    GUI.Label(new Rect(170 + (j * 184), 314 + tempHeight + (i * 24), 24, 24), unit.inventory.requested.ContainsKey(resourceID) ? "" + unit.inventory.requested[resourceID] : "0", centeredTextStyle);
			    // Both buttons have empty text. The "-" button sits at 152 and the "+" button at
			    // 192, and their signs are drawn as separate labels on top.
			    if (GUI.Button(new Rect(152 + (j * 184), 316 + tempHeight + (i * 24), 22, 22), string.Empty, buttonStyle)) {
				    RemoveSpare(unit, resourceID);
			    }
			    if (GUI.Button(new Rect(192 + (j * 184), 316 + tempHeight + (i * 24), 22, 22), string.Empty, buttonStyle)) {
				    AddSpare(unit, resourceID);
			    }
			    GUI.Label(new Rect(160 + (j * 184), 316 + tempHeight + (i * 24), 22, 22), "-");
			    GUI.Label(new Rect(196 + (j * 184), 316 + tempHeight + (i * 24), 22, 22), "+");
			    j = (row + 1) % 2;
			    i = (row + 1) / 2;
		    }
		    // The slider is drawn after the scroll view ends, so it uses window coordinates and
		    // stays fixed. Its value is rounded to a whole number from 1 to 16 and written back to
		    // `inventoryMaxWeight` on every pass.
		    GUI.EndScrollView();
		    GUI.Label(new Rect(unitWindow.xMin + 50, unitWindow.yMin + 502, 156, 24), "Encumbrance Limit: ", textStyle);
		    unit.inventoryMaxWeight = Mathf.Round(GUI.HorizontalSlider(new Rect(unitWindow.xMin + 214, unitWindow.yMin + 504, 228, 24), unit.inventoryMaxWeight, 1, 16));
	    } else if (unitMenu == 3) {
		    inventorySlot = 0;
		    // Preferences drawing is delegated to `UnitPreferrences`, passing the active
		    // profession's name and the window rect.
		    UnitPreferrences(unit.getProfession().getProfessionName(), unitWindow);
	    }
	    // Drawn after the tab content, so the slot preferences panel appears on top of it.
	    if (inventorySlot > 0) {
		    InventorySlotPrefs(unitWindow, unit);
	    }
    }

    /// <summary>
    /// Adds one to the requested count for the ID through the inventory. `Input.ResetInputAxes`
    /// then clears all buttons and axes for the rest of the frame. That keeps other input checks
    /// from also seeing this click, and also makes the drag check read the button as released.
    /// </summary>
    public void AddSpare(APlayableEntity unit, int id) {
	    unit.inventory.addRequestedItem(id);
	    Input.ResetInputAxes();
    }

    /// <summary>
    /// Removes one from the requested count through the inventory, then resets input the same way
    /// as `AddSpare`.
    /// </summary>
    public void RemoveSpare(APlayableEntity unit, int id) {
	    unit.inventory.removeRequestedItem(id);
	    Input.ResetInputAxes();
    }
}
