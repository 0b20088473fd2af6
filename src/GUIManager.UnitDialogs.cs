/*
 * Draws two immediate-mode dialogs: a rename box for the current unit and an equipment panel for
 * the first-person adventurer at a storage building. Both are redrawn on each GUI pass and act
 * through shared fields. UnitRename edits tempName and closes itself by clearing showUnitRename.
 * ShowAdventurerInventory records the clicked slot in inventorySlot and passes its window
 * rectangle and unit to InventorySlotPrefs. Clearing adventureStorage when there is no
 * first-person unit is how the panel closes.
 */
using UnityEngine;

public partial class GUIManager : AManager<GUIManager> {

	public void UnitRename() {
		// The 280-wide box is centred horizontally: at a screen width of 1920, x = 960 - 140 =
		// 820, so it spans 820 to 1100, 150 pixels from the top.
		Rect tempRect = new Rect(Screen.width /2 - 140, 150, 280, 120);
		GUI.Box(tempRect, string.Empty, boxStyle);
		// This method only ever sets mouseInGUI to true and never clears it.
		if(tempRect.Contains(Event.current.mousePosition)) mouseInGUI = true;

		GUI.Box(new Rect(tempRect.xMin, tempRect.yMin, tempRect.width, 24), "Rename Unit - " + unit.unitName, boxStyle);
		// tempName is a field, so the typed text survives between frames. The length argument caps
		// input at 18 characters.
		tempName = GUI.TextField(new Rect(tempRect.xMin + 16, tempRect.yMin + 42, tempRect.width - 32, 24), tempName, 18);

		if(GUI.Button(new Rect(tempRect.xMin + 24, tempRect.yMin + 80, 100, 24), "Confirm", buttonStyle)) {
			bool valid = true;

			// Any one of these ten characters makes the name invalid. Each check runs, but one
			// failure is enough.
			if(tempName.Contains("\\")) valid = false;
			if(tempName.Contains("/")) valid = false;
			if(tempName.Contains(":")) valid = false;
			if(tempName.Contains("?")) valid = false;
			if(tempName.Contains("*")) valid = false;
			if(tempName.Contains("\"")) valid = false;
			if(tempName.Contains("'")) valid = false;
			if(tempName.Contains("<")) valid = false;
			if(tempName.Contains(">")) valid = false;
			if(tempName.Contains("|")) valid = false;

			// The duplicate lookup runs only when the character checks passed; a true result from
			// CheckDuplicateName rejects the name.
			if(valid && AManager<UnitManager>.getInstance().CheckDuplicateName(tempName)) valid = false;

			if(valid) unit.unitName = tempName;
			// Confirm closes the dialog whether or not the name was accepted, so a rejected name
			// is dropped and unitName keeps its old value.
			showUnitRename = false;
		}
		// Cancel is right-aligned: its left edge is xMax - 124, which leaves 24 pixels of margin
		// to mirror Confirm.
		if(GUI.Button(new Rect(tempRect.xMax - 24 - 100, tempRect.yMin + 80, 100, 24), "Cancel", buttonStyle)) {
			showUnitRename = false;
		}
	}

	public void ShowAdventurerInventory() {
		// storageIndex is read before the unit check, so adventureStorage must be non-null
		// whenever this method is called.
		int parentType = adventureStorage.GetComponent<BuildStructure>().storageIndex;
		APlayableEntity unit = controllerObj.GetComponent<ControlPlayer>().firstPersonUnit;

		Rect invWindow = new Rect(Screen.width /2 - 468 /2, 140, 468, 240);

		// Setting adventureStorage to null closes the panel instead of drawing a window with no
		// owner.
		if(unit == null) {
			adventureStorage = null;
			return;
		}

		// The extra background box is drawn only while option 10 is off.
		if(!AManager<Options>.getInstance().toggleOptions[10]) GUI.Box(invWindow, string.Empty, boxBGStyle);
		GUI.Box(invWindow, unit.unitName + " ( Adventurer ) Equipment", windowStyle);

		// Rows are 32 pixels apart, so row n sits at yMin + 50 + 32·(n-1). For example, row 5 is
		// at +178. Hunting lodges enable the two weapon rows (slots 1–2) and houses enable the
		// three armor rows (slots 3–5). An armory stall matches both conditions and enables all
		// five; other buildings draw inert boxes.
		if(parentType == (int)materialTypes.HUNTINGLODGE || parentType == (int)materialTypes.ARMORYSTALL) {
			if(GUI.Button(new Rect(invWindow.xMin + 162 , invWindow.yMin + 50, 264, 24), string.Empty, buttonStyle)) inventorySlot = 1;
			if(GUI.Button(new Rect(invWindow.xMin + 162 , invWindow.yMin + 50 + 32, 264, 24), string.Empty, buttonStyle)) inventorySlot = 2;
		}
		else {
			GUI.Box(new Rect(invWindow.xMin + 162 , invWindow.yMin + 50, 264, 24), string.Empty, boxStyle);
			GUI.Box(new Rect(invWindow.xMin + 162 , invWindow.yMin + 50 + 32, 264, 24), string.Empty, boxStyle);
		}

		if(parentType == (int)materialTypes.HUMANSHOUSE || parentType == (int)materialTypes.ARMORYSTALL) {
			if(GUI.Button(new Rect(invWindow.xMin + 162 , invWindow.yMin + 50 + 32 + 32, 264, 24), string.Empty, buttonStyle)) inventorySlot = 3;
			if(GUI.Button(new Rect(invWindow.xMin + 162 , invWindow.yMin + 50 + 32 + 32 + 32, 264, 24), string.Empty, buttonStyle)) inventorySlot = 4;
			if(GUI.Button(new Rect(invWindow.xMin + 162 , invWindow.yMin + 50 + 32 + 32 + 32 + 32, 264, 24), string.Empty, buttonStyle)) inventorySlot = 5;
		}
		else {
			GUI.Box(new Rect(invWindow.xMin + 162 , invWindow.yMin + 50 + 32 + 32, 264, 24), string.Empty, boxStyle);
			GUI.Box(new Rect(invWindow.xMin + 162 , invWindow.yMin + 50 + 32 + 32 + 32, 264, 24), string.Empty, boxStyle);
			GUI.Box(new Rect(invWindow.xMin + 162 , invWindow.yMin + 50 + 32 + 32 + 32 + 32, 264, 24), string.Empty, boxStyle);
		}

		// The highlight is chosen by comparing the equipSlot string, and it is drawn only while
		// showEquipment is set.
		if(showEquipment) {
			if(equipSlot == "WeaponR")	GUI.Box(new Rect(invWindow.xMin + 14, invWindow.yMin + 46, 124, 30), string.Empty, selectedBoxStyle);
			if(equipSlot == "WeaponL")	GUI.Box(new Rect(invWindow.xMin + 14, invWindow.yMin + 46+40, 124, 30), string.Empty, selectedBoxStyle);
			if(equipSlot == "Head")		GUI.Box(new Rect(invWindow.xMin + 14, invWindow.yMin + 46+40+40, 124, 30), string.Empty, selectedBoxStyle);
			if(equipSlot == "Chest")	GUI.Box(new Rect(invWindow.xMin + 14, invWindow.yMin + 46+40+40+40, 124, 30), string.Empty, selectedBoxStyle);
			if(equipSlot == "Boots")	GUI.Box(new Rect(invWindow.xMin + 14, invWindow.yMin + 46+40+40+40+40, 124, 30), string.Empty, selectedBoxStyle);
		}

		GUI.Label(new Rect(invWindow.xMin + 56 , invWindow.yMin + 50 +4, 300, 24), "Main Hand", textStyle);
			GUI.Label(new Rect(invWindow.xMin + 56 , invWindow.yMin + 50 +4 + 32, 300, 24), "Off Hand", textStyle);
			GUI.Label(new Rect(invWindow.xMin + 56 , invWindow.yMin + 50 +4 +32 + 32, 300, 24), "Helmet", textStyle);
			GUI.Label(new Rect(invWindow.xMin + 56 , invWindow.yMin + 50 +4 +32 + 32 + 32, 300, 24), "Chestpiece", textStyle);
			GUI.Label(new Rect(invWindow.xMin + 56 , invWindow.yMin + 50 +4 +32 + 32 + 32 + 32, 300, 24), "Boots", textStyle);

		GUI.DrawTexture(new Rect(invWindow.xMin + 36, invWindow.yMin + 36, 14, 200), equipIcons);

		if(unit.weaponR != null) {
			GUI.DrawTexture(new Rect(invWindow.xMin + 164, invWindow.yMin + 44, 64, 64), unit.weaponR.GetComponent<Equipment>().tile);
			// When the name contains "Arrow", the label appends the material name found in
			// materials at resourceIndex, in parentheses.
			if(unit.weaponR.GetComponent<Equipment>().equipmentName.Contains("Arrow")) {
				GUI.Label(new Rect(invWindow.xMin + 164 + 42, invWindow.yMin + 54, 240, 20), unit.weaponR.GetComponent<Equipment>().equipmentName + "  (" + materials[unit.weaponR.GetComponent<Equipment>().resourceIndex] + ")", textStyle);
			}
			else GUI.Label(new Rect(invWindow.xMin + 164 + 42, invWindow.yMin + 54, 240, 20), unit.weaponR.GetComponent<Equipment>().equipmentName, textStyle);
		}
		if(unit.weaponL != null) {
			GUI.DrawTexture(new Rect(invWindow.xMin + 164, invWindow.yMin + 44 + 32, 64, 64), unit.weaponL.GetComponent<Equipment>().tile);
			GUI.Label(new Rect(invWindow.xMin + 164 + 42, invWindow.yMin + 54 + 32, 240, 20), unit.weaponL.GetComponent<Equipment>().equipmentName, textStyle);
		}
		if(unit.armorHelm != null) {
			GUI.DrawTexture(new Rect(invWindow.xMin + 164, invWindow.yMin + 44 + 32 + 32, 64, 64), unit.armorHelm.GetComponent<Equipment>().tile);
			GUI.Label(new Rect(invWindow.xMin + 164 + 42, invWindow.yMin + 54 + 32 + 32, 240, 20), unit.armorHelm.GetComponent<Equipment>().equipmentName, textStyle);
		}
		if(unit.armorChest != null) {
			GUI.DrawTexture(new Rect(invWindow.xMin + 164, invWindow.yMin + 44 + 32 + 32 + 32, 64, 64), unit.armorChest.GetComponent<Equipment>().tile);
			GUI.Label(new Rect(invWindow.xMin + 164 + 42, invWindow.yMin + 54 + 32 + 32 + 32, 240, 20), unit.armorChest.GetComponent<Equipment>().equipmentName, textStyle);
		}
		if(unit.armorBoots != null) {
			GUI.DrawTexture(new Rect(invWindow.xMin + 164, invWindow.yMin + 44 + 32 + 32 + 32 + 32, 64, 64), unit.armorBoots.GetComponent<Equipment>().tile);
			GUI.Label(new Rect(invWindow.xMin + 164 + 42, invWindow.yMin + 54 + 32 + 32 + 32 + 32, 240, 20), unit.armorBoots.GetComponent<Equipment>().equipmentName, textStyle);
		}

		// inventorySlot is a field, so a slot chosen on an earlier frame keeps InventorySlotPrefs
		// open. A value of 0 or below draws nothing.
		if(inventorySlot > 0) InventorySlotPrefs(invWindow, unit);
	}
}
