/*
 * Draws the pop-up that opens beside a unit's inventory panel and applies the player's choice,
 * driven by the inventorySlot field: 1 to 5 are main hand, off hand, helmet, chest and boots, 99
 * adds a spare item, and other values above 5 remove one. Archer, Infantry and Forager pop-ups
 * only flip boolean keys in the unit's preferences dictionary. Adventurer pop-ups move real items
 * between the shared ResourceManager materials counts and the unit's equip slots. A choice usually
 * sets inventorySlot back to 0, so the pop-up is not drawn on later GUI passes. The method runs in
 * Unity's immediate-mode GUI, so it is redrawn every pass and clicks are read as buttons are
 * drawn; the last block closes the pop-up on a click outside it and otherwise sets mouseInGUI.
 */
using System.Collections.Generic;
using Timber_and_Stone.Profession.Human;
using UnityEngine;

public partial class GUIManager : AManager<GUIManager> {
#region Inventory Slot Preferences
    /// <summary>
    /// window is the inventory panel's rect, and each pop-up is placed at fixed offsets from its
    /// corner. unitI is the unit whose preferences and equipment change, while the spare-equipment
    /// branches act on the unit field instead.
    /// </summary>
    public void InventorySlotPrefs( Rect window, APlayableEntity unitI ) {
        // Both rects start at zero size, and a zero-size Rect contains no point. A branch that
        // draws nothing leaves them empty, so the closing check at the end treats any click as
        // outside. nestedWindow only gets a size while a spare-equipment side menu is open.
        var subWindow = new Rect(0, 0, 0, 0);
        var nestedWindow = new Rect(0, 0, 0, 0);

        // Slot 1 is the main hand, and what it shows depends on profession. A profession with no
        // block here draws nothing, so the next click anywhere closes it.
        if ( inventorySlot == 1 ) { // Weapons.
            if ( unitI.getProfession() is Archer ) { // For the Archer.
                // The 92 px height fits a 23 px title plus three 22 px rows (23 + 3*22 = 89) and a
                // small margin.
                subWindow = new Rect(window.xMin + 434, window.yMin + 116, 132, 92);
                // The background box is drawn only when option 10 is off; the titled window box is
                // always drawn over it.
                if( !AManager<Options>.getInstance().toggleOptions[10] ) 
                    GUI.Box(subWindow, string.Empty, boxBGStyle); // BG.
                GUI.Box(subWindow, "<   Arrow Type", windowStyle);
            
                // index picks which 22 px row gets the highlight. Best quality is the default row
                // 0, and fire arrows is tested last, so it wins if both later keys are true.
                var index = 0;
                if (unitI.preferences["inventory.archer.worstarrows"])
                        index = 1;
                if (unitI.preferences["inventory.archer.firearrows"])
                        index = 2;

                // The highlight is drawn before the buttons and labels so they render above it.
                // Example: index 1 puts the box at yMin + 23 + 22 = yMin + 45, over the Worst
                // Quality row.
                GUI.Box(new Rect(subWindow.xMin + 2, subWindow.yMin + 23 + 22 * index, 128, 22), string.Empty, selectedBoxStyle); // Selected Highlight.
                 
                // Buttons have no text and a blank style, and the labels drawn after them supply
                // the visible text. Each button writes all three keys, so exactly one arrow
                // preference stays true, then closes the pop-up.
                if( GUI.Button(new Rect( subWindow.xMin + 2, subWindow.yMin + 23, 128, 22 ), string.Empty, blankButtonStyle ) ) {
                    unitI.preferences["inventory.archer.bestarrows"] = true;
                    unitI.preferences["inventory.archer.worstarrows"] = false;
                    unitI.preferences["inventory.archer.firearrows"] = false;

                    this.inventorySlot = 0;
                }
                if( GUI.Button(new Rect( subWindow.xMin + 2, subWindow.yMin + 23 + 22, 128, 22 ), string.Empty, blankButtonStyle ) ) {
                    unitI.preferences["inventory.archer.bestarrows"] = false;
                    unitI.preferences["inventory.archer.worstarrows"] = true;
                    unitI.preferences["inventory.archer.firearrows"] = false;

                    this.inventorySlot = 0;
                }
                if( GUI.Button(new Rect( subWindow.xMin + 2, subWindow.yMin + 23 + 22 + 22, 128, 22 ), string.Empty, blankButtonStyle ) ) {
                    unitI.preferences["inventory.archer.bestarrows"] = false;
                    unitI.preferences["inventory.archer.worstarrows"] = false;
                    unitI.preferences["inventory.archer.firearrows"] = true;

                    this.inventorySlot = 0;
                }

                // Labels sit 3 px lower and 10 px further right than their buttons, so the text is
                // inset in each row. They are still drawn on the pass that closed the pop-up.
                GUI.Label(new Rect( subWindow.xMin + 12, subWindow.yMin + 26, 120, 24 ), "Best Quality", textStyle); // Arrow Types.
                GUI.Label(new Rect( subWindow.xMin + 12, subWindow.yMin + 26 + 22, 120, 24 ), "Worst Quality", textStyle); // Arrow Types.
                GUI.Label(new Rect( subWindow.xMin + 12, subWindow.yMin + 26 + 22 + 22, 120, 24 ), "Flaming", textStyle); // Arrow Types.
            }

            if( unitI.getProfession() is Infantry ) { // Militia Infantry.
                // Infantry and Forager use the same 70 px shape: a 23 px title and two 22 px rows.
                subWindow = new Rect(window.xMin + 434, window.yMin + 116, 132, 70);
                if( !AManager<Options>.getInstance().toggleOptions[10] ) 
                    GUI.Box(subWindow, string.Empty, boxBGStyle); // BG.
                GUI.Box(subWindow, "< Weapon Type", windowStyle);

                // Only the polearms key is read for the highlight, so swords is row 0 whenever
                // polearms is false.
                var index = 0;
                if (unitI.preferences["inventory.infantry.polearms"])
                        index = 1;

                GUI.Box(new Rect(subWindow.xMin + 2, subWindow.yMin + 23 + 22 * index, 128, 22), string.Empty, selectedBoxStyle); // Selected Highlight.

                // Both keys are written as a pair so swords and polearms always hold opposite
                // values.
                if( GUI.Button(new Rect( subWindow.xMin + 2, subWindow.yMin + 23, 128, 22 ), string.Empty, blankButtonStyle ) ) {
                    unitI.preferences["inventory.infantry.polearms"] = false;
                    unitI.preferences["inventory.infantry.swords"] = true;
                     
                    this.inventorySlot = 0;
                }
                if( GUI.Button(new Rect( subWindow.xMin + 2, subWindow.yMin + 23 + 22, 128, 22 ), string.Empty, blankButtonStyle ) ) {
                    unitI.preferences["inventory.infantry.polearms"] = true;
                    unitI.preferences["inventory.infantry.swords"] = false;

                    this.inventorySlot = 0;
                }

                GUI.Label(new Rect( subWindow.xMin + 12, subWindow.yMin + 26, 120, 24 ), "Swords", textStyle); // Weapon Types.
                GUI.Label(new Rect( subWindow.xMin + 12, subWindow.yMin + 26 + 22, 120, 24 ), "Polearms", textStyle); // Weapon Types.
            }

            if( unitI.getProfession() is Adventurer ) { // For the Adventurer.
                // Rows follow the order of the ResourceManager index lists: swords, then polearms,
                // then fire arrows. Each entry is an index into both materials and
                // resourceObjects.
                List<int> weapons = new List<int>();
                weapons.AddRange(AManager<ResourceManager>.getInstance().listIndexSword);
                weapons.AddRange(AManager<ResourceManager>.getInstance().listIndexPolearm);
                weapons.AddRange(AManager<ResourceManager>.getInstance().listIndexArrowFire);
                // Height grows with the list: a 23 px title, a 22 px Remove row, one 22 px row per
                // item and a 2 px margin. With 5 entries it is 47 + 110 = 157 px.
                subWindow = new Rect(window.xMin + 434, window.yMin + 50, 200, 47 + weapons.Count * 22);
                if( !AManager<Options>.getInstance().toggleOptions[10] ) 
                    GUI.Box(subWindow, string.Empty, boxBGStyle); // BG.
                GUI.Box(subWindow, "<  Main Hand", windowStyle);
                // Removing first returns the held item to the shared stock, counted by its
                // resourceIndex, then clears the hand. With an empty hand no count changes, but
                // SetHandR(null) still runs.
                if( GUI.Button(new Rect( subWindow.xMin + 2, subWindow.yMin + 23, subWindow.width - 4, 22 ), "- Remove -", blankButtonStyle ) ) {
                     if (unitI.weaponR != null)
                         AManager<ResourceManager>.getInstance().materials[unitI.weaponR.GetComponent<Resource>().resourceIndex] += 1;
                    unitI.SetHandR( null );
                    this.inventorySlot = 0;
                }
                // Row i's button sits at yMin + 45 + 22*i, below the Remove row.
                for( var i = 0; i < weapons.Count; i++ ) {
                    // With zero in stock, no button is drawn because of the else-if, so the row
                    // cannot be picked. GUI.color turns gray for that row's labels instead.
                    if (AManager<ResourceManager>.getInstance().materials[weapons[i]] == 0)
                        GUI.color = Color.gray;
                    else if( GUI.Button(new Rect( subWindow.xMin + 2, subWindow.yMin + 23 + 22 + i * 22, subWindow.width - 4, 22 ), string.Empty, blankButtonStyle ) ) {
                        // The old item goes back to stock before the new one is taken. Swapping to
                        // an item of the same type therefore leaves its count unchanged: +1 then
                        // -1 on the same index.
                        if (unitI.weaponR != null)
                            AManager<ResourceManager>.getInstance().materials[unitI.weaponR.GetComponent<Resource>().resourceIndex] += 1;
                        unitI.SetHandR( ((Component)AManager<ResourceManager>.getInstance().resourceObjects[weapons[i]]).GetComponent<Resource>() );
                        // The new item is taken from stock by the resourceIndex of its resource
                        // object, not by weapons[i], which is the index the gray check and count
                        // label read.
                        AManager<ResourceManager>.getInstance().materials[((Component)AManager<ResourceManager>.getInstance().resourceObjects[weapons[i]]).GetComponent<Resource>().resourceIndex] -= 1;

                        this.inventorySlot = 0;
                    }

                    // This is checked again because a click on this pass may have just taken the
                    // last one. The gray tint then applies to this row's labels.
                    if (AManager<ResourceManager>.getInstance().materials[weapons[i]] == 0)
                        GUI.color = Color.gray;
                    // Name and count share one row. The name is left-aligned in a 194 px rect that
                    // reaches the row edge, and the count is right-aligned in a 188 px rect, so it
                    // ends 6 px short of the edge.
                    GUI.Label(new Rect( subWindow.xMin + 6, subWindow.yMin + 25 + 22 + i * 22, 194, 22 ), ((Component)AManager<ResourceManager>.getInstance().resourceObjects[weapons[i]]).GetComponent<Equipment>().equipmentName, textStyle); // Weapon Types.
                    GUI.Label(new Rect( subWindow.xMin + 6, subWindow.yMin + 25 + 22 + i * 22, 188, 22 ), string.Empty + AManager<ResourceManager>.getInstance().materials[weapons[i]], rightTextStyle); // Weapon Types.

                    // GUI.color is global state for everything drawn after it. Resetting it to
                    // white here keeps a gray row from tinting the next one.
                    GUI.color = Color.white;
                }
            }

            // This is the same two-row toggle as Infantry, using the knife and bow keys, with the
            // highlight read from bow alone.
            if( unitI.getProfession() is Forager ) { // For the Forager.
                subWindow = new Rect(window.xMin + 434, window.yMin + 116, 132, 70);
                if( !AManager<Options>.getInstance().toggleOptions[10] ) 
                    GUI.Box(subWindow, string.Empty, boxBGStyle); // BG.
                GUI.Box(subWindow, "< Weapon Type", windowStyle);

                var index = 0;
                if (unitI.preferences["inventory.forager.bow"])
                        index = 1;

                GUI.Box(new Rect(subWindow.xMin + 2, subWindow.yMin + 23 + 22 * index, 128, 22), string.Empty, selectedBoxStyle); // Selected Highlight.

                if( GUI.Button(new Rect( subWindow.xMin + 2, subWindow.yMin + 23, 128, 22 ), string.Empty, blankButtonStyle ) ) {
                    unitI.preferences["inventory.forager.knife"] = true;
                    unitI.preferences["inventory.forager.bow"] = false;

                    this.inventorySlot = 0;
                }
                if( GUI.Button(new Rect( subWindow.xMin + 2, subWindow.yMin + 23 + 22, 128, 22 ), string.Empty, blankButtonStyle ) ) {
                    unitI.preferences["inventory.forager.knife"] = false;
                    unitI.preferences["inventory.forager.bow"] = true;

                    this.inventorySlot = 0;
                }

                GUI.Label(new Rect( subWindow.xMin + 12, subWindow.yMin + 26, 120, 24 ), "Hunting Knife", textStyle); // Weapon Types.
                GUI.Label(new Rect( subWindow.xMin + 12, subWindow.yMin + 26 + 22, 120, 24 ), "Bow & Arrow", textStyle); // Weapon Types.
            }
        }

        // Slots 2 to 5 only have pop-ups for Adventurers, and all follow the main-hand pattern: a
        // Remove row, then one row per item type, with the old item returned to stock on every
        // swap. The off hand lists bows, then shields.
        if( inventorySlot == 2 && unitI.getProfession() is Adventurer) { // Off Hand.
            var offs = new List<int>();
            offs.AddRange(AManager<ResourceManager>.getInstance().listIndexBow);
            offs.AddRange(AManager<ResourceManager>.getInstance().listIndexShield);
            // Like the main-hand pop-up, it anchors at yMin + 50 and grows downward with the list
            // length.
            subWindow = new Rect(window.xMin + 434, window.yMin + 50, 200, 47 + offs.Count * 22);
            if( !AManager<Options>.getInstance().toggleOptions[10] ) 
                GUI.Box(subWindow, string.Empty, boxBGStyle); // BG.
            GUI.Box(subWindow, "<  Off Hand", windowStyle);
            if( GUI.Button(new Rect( subWindow.xMin + 2, subWindow.yMin + 23, subWindow.width - 4, 22 ), "- Remove -", blankButtonStyle ) ) {
                if (unitI.weaponL != null)
                    AManager<ResourceManager>.getInstance().materials[unitI.weaponL.GetComponent<Resource>().resourceIndex] += 1;
                unitI.SetHandL( null );
                this.inventorySlot = 0;
            }
            for( var i = 0; i < offs.Count; i++ ) {
                if (AManager<ResourceManager>.getInstance().materials[offs[i]] == 0)
                    GUI.color = Color.gray;
                else if( GUI.Button(new Rect( subWindow.xMin + 2, subWindow.yMin + 23 + 22 + i * 22, subWindow.width - 4, 22 ), string.Empty, blankButtonStyle ) ) {
                    if (unitI.weaponL != null)
                        AManager<ResourceManager>.getInstance().materials[unitI.weaponL.GetComponent<Resource>().resourceIndex] += 1;
                    unitI.SetHandL( ((Component)AManager<ResourceManager>.getInstance().resourceObjects[offs[i]]).GetComponent<Resource>() );
                    AManager<ResourceManager>.getInstance().materials[((Component)AManager<ResourceManager>.getInstance().resourceObjects[offs[i]]).GetComponent<Resource>().resourceIndex] -= 1;

                    this.inventorySlot = 0;
                }

                if (AManager<ResourceManager>.getInstance().materials[offs[i]] == 0)
                    GUI.color = Color.gray;
                GUI.Label(new Rect( subWindow.xMin + 6, subWindow.yMin + 25 + 22 + i * 22, 194, 22 ), ((Component)AManager<ResourceManager>.getInstance().resourceObjects[offs[i]]).GetComponent<Equipment>().equipmentName, textStyle); // Off Types.
                GUI.Label(new Rect( subWindow.xMin + 6, subWindow.yMin + 25 + 22 + i * 22, 188, 22 ), string.Empty + AManager<ResourceManager>.getInstance().materials[offs[i]], rightTextStyle); // Off Types.

                GUI.color = Color.white;
            }
        }

        
        // The helmet list holds chain helms, then plate helms.
        if( inventorySlot == 3 && unitI.getProfession() is Adventurer ) { // Helmets.
            var helms = new List<int>();
            helms.AddRange(AManager<ResourceManager>.getInstance().listIndexChainHelm);
            helms.AddRange(AManager<ResourceManager>.getInstance().listIndexPlateHelm);
            subWindow = new Rect(window.xMin + 434, window.yMin + 50, 200, 47 + helms.Count * 22);
            if( !AManager<Options>.getInstance().toggleOptions[10] ) 
                GUI.Box(subWindow, string.Empty, boxBGStyle); // BG.
            GUI.Box(subWindow, "<  Helmet", windowStyle);
            if( GUI.Button(new Rect( subWindow.xMin + 2, subWindow.yMin + 23, subWindow.width - 4, 22 ), "- Remove -", blankButtonStyle ) ) {
                if (unitI.armorHelm != null)
                    AManager<ResourceManager>.getInstance().materials[unitI.armorHelm.GetComponent<Resource>().resourceIndex] += 1;
                unitI.SetHelm( null );
                this.inventorySlot = 0;
            }
            for( var i = 0; i < helms.Count; i++ ) {
                if (AManager<ResourceManager>.getInstance().materials[helms[i]] == 0)
                    GUI.color = Color.gray;
                else if( GUI.Button(new Rect( subWindow.xMin + 2, subWindow.yMin + 23 + 22 + i * 22, subWindow.width - 4, 22 ), string.Empty, blankButtonStyle ) ) {
                    if (unitI.armorHelm != null)
                        AManager<ResourceManager>.getInstance().materials[unitI.armorHelm.GetComponent<Resource>().resourceIndex] += 1;
                    unitI.SetHelm( ((Component)AManager<ResourceManager>.getInstance().resourceObjects[helms[i]]).GetComponent<Resource>() );
                    AManager<ResourceManager>.getInstance().materials[((Component)AManager<ResourceManager>.getInstance().resourceObjects[helms[i]]).GetComponent<Resource>().resourceIndex] -= 1;

                    this.inventorySlot = 0;
                }

                if (AManager<ResourceManager>.getInstance().materials[helms[i]] == 0)
                    GUI.color = Color.gray;
                GUI.Label(new Rect( subWindow.xMin + 6, subWindow.yMin + 25 + 22 + i * 22, 194, 22 ), ((Component)AManager<ResourceManager>.getInstance().resourceObjects[helms[i]]).GetComponent<Equipment>().equipmentName, textStyle); // Helm Types.
                GUI.Label(new Rect( subWindow.xMin + 6, subWindow.yMin + 25 + 22 + i * 22, 188, 22 ), string.Empty + AManager<ResourceManager>.getInstance().materials[helms[i]], rightTextStyle); // Helm Types.

                GUI.color = Color.white;
            }
        }
        // The chest list holds tunics, chain chests, then plate chests, and its height is again 47
        // + 22 * count.
        if( inventorySlot == 4 && unitI.getProfession() is Adventurer ) { // Chest.
            List<int> chests = new List<int>();
            chests.AddRange(AManager<ResourceManager>.getInstance().listIndexTunic);
            chests.AddRange(AManager<ResourceManager>.getInstance().listIndexChainChest);
            chests.AddRange(AManager<ResourceManager>.getInstance().listIndexPlateChest);
            subWindow = new Rect(window.xMin + 434, window.yMin + 50, 200, 47 + chests.Count * 22);
            if( !AManager<Options>.getInstance().toggleOptions[10] ) 
                GUI.Box(subWindow, string.Empty, boxBGStyle); // BG.
            GUI.Box(subWindow, "<  Chestpiece", windowStyle);
            if( GUI.Button(new Rect( subWindow.xMin + 2, subWindow.yMin + 23, subWindow.width - 4, 22 ), "- Remove -", blankButtonStyle ) ) {
                if (unitI.armorChest != null)
                    AManager<ResourceManager>.getInstance().materials[unitI.armorChest.GetComponent<Resource>().resourceIndex] += 1;
                unitI.SetChest( null );
                this.inventorySlot = 0;
            }
            for( var i = 0; i < chests.Count; i++ ) {
                if (AManager<ResourceManager>.getInstance().materials[chests[i]] == 0)
                    GUI.color = Color.gray;
                else if( GUI.Button(new Rect( subWindow.xMin + 2, subWindow.yMin + 23 + 22 + i * 22, subWindow.width - 4, 22 ), string.Empty, blankButtonStyle ) ) {
                    if (unitI.armorChest != null)
                        AManager<ResourceManager>.getInstance().materials[unitI.armorChest.GetComponent<Resource>().resourceIndex] += 1;
                    unitI.SetChest( ((Component)AManager<ResourceManager>.getInstance().resourceObjects[chests[i]]).GetComponent<Resource>() );
                    AManager<ResourceManager>.getInstance().materials[((Component)AManager<ResourceManager>.getInstance().resourceObjects[chests[i]]).GetComponent<Resource>().resourceIndex] -= 1;

                    this.inventorySlot = 0;
                }

                if (AManager<ResourceManager>.getInstance().materials[chests[i]] == 0)
                    GUI.color = Color.gray;
                GUI.Label(new Rect( subWindow.xMin + 6, subWindow.yMin + 25 + 22 + i * 22, 194, 22 ), ((Component)AManager<ResourceManager>.getInstance().resourceObjects[chests[i]]).GetComponent<Equipment>().equipmentName, textStyle); // Chest Types.
                GUI.Label(new Rect( subWindow.xMin + 6, subWindow.yMin + 25 + 22 + i * 22, 188, 22 ), string.Empty + AManager<ResourceManager>.getInstance().materials[chests[i]], rightTextStyle); // Chest Types.

                GUI.color = Color.white;
            }
        }
        // Boots come from a single list. With no boots defined, the pop-up holds only its title
        // and Remove row and is 47 px high.
        if( inventorySlot == 5 && unitI.getProfession() is Adventurer ) { // Boots.
            var boots = new List<int>();
            boots.AddRange(AManager<ResourceManager>.getInstance().listIndexBoots);
            subWindow = new Rect(window.xMin + 434, window.yMin + 50, 200, 47 + boots.Count * 22);
            if( !AManager<Options>.getInstance().toggleOptions[10] ) 
                GUI.Box(subWindow, string.Empty, boxBGStyle); // BG.
            GUI.Box(subWindow, "<  Boots", windowStyle);
            if( GUI.Button(new Rect( subWindow.xMin + 2, subWindow.yMin + 23, subWindow.width - 4, 22 ), "- Remove -", blankButtonStyle ) ) {
                if (unitI.armorBoots != null)
                    AManager<ResourceManager>.getInstance().materials[unitI.armorBoots.GetComponent<Resource>().resourceIndex] += 1;
                unitI.SetBoots( null );
                this.inventorySlot = 0;
            }
            for( var i = 0; i < boots.Count; i++ ) {
                if (AManager<ResourceManager>.getInstance().materials[boots[i]] == 0)
                    GUI.color = Color.gray;
                else if( GUI.Button(new Rect( subWindow.xMin + 2, subWindow.yMin + 23 + 22 + i * 22, subWindow.width - 4, 22 ), string.Empty, blankButtonStyle ) ) {
                    if (unitI.armorBoots != null)
                        AManager<ResourceManager>.getInstance().materials[unitI.armorBoots.GetComponent<Resource>().resourceIndex] += 1;
                    unitI.SetBoots( ((Component)AManager<ResourceManager>.getInstance().resourceObjects[boots[i]]).GetComponent<Resource>() );
                    AManager<ResourceManager>.getInstance().materials[((Component)AManager<ResourceManager>.getInstance().resourceObjects[boots[i]]).GetComponent<Resource>().resourceIndex] -= 1;

                    this.inventorySlot = 0;
                }

                if (AManager<ResourceManager>.getInstance().materials[boots[i]] == 0)
                    GUI.color = Color.gray;
                GUI.Label(new Rect( subWindow.xMin + 6, subWindow.yMin + 25 + 22 + i * 22, 194, 22 ), ((Component)AManager<ResourceManager>.getInstance().resourceObjects[boots[i]]).GetComponent<Equipment>().equipmentName, textStyle); // Boots Types.
                GUI.Label(new Rect( subWindow.xMin + 6, subWindow.yMin + 25 + 22 + i * 22, 188, 22 ), string.Empty + AManager<ResourceManager>.getInstance().materials[boots[i]], rightTextStyle); // Boots Types.

                GUI.color = Color.white;
            }
        }
        
        // Slot 99 is the add menu. It is tested before the general above-5 case, which would
        // otherwise catch it as a removal.
        if( inventorySlot == 99 ) { // Spare Equipment Adding.
            // 184 px fits the title plus seven 22 px rows: 23 + 7*22 = 177.
            subWindow = new Rect(window.xMin + 454, window.yMin + 330, 160, 184);
            if( !AManager<Options>.getInstance().toggleOptions[10] ) 
                GUI.Box(subWindow, string.Empty, boxBGStyle); // BG.
            GUI.Box(subWindow, "< Spare Equipment", windowStyle);
            // The first three rows open a side menu by setting nestedSlot. That value is kept
            // across passes and not reset here, so the last opened side menu shows again when the
            // add menu reopens.
            if( GUI.Button(new Rect( subWindow.xMin + 2, subWindow.yMin + 23, 156, 22 ), string.Empty, blankButtonStyle ) ) {
                this.nestedSlot = 1;
            }
            if( this.nestedSlot == 1 ) {
                // The side menu starts 2 px inside the add menu's right edge so their borders
                // overlap, and it lines up with the add menu's top.
                nestedWindow = new Rect(subWindow.xMax - 2, subWindow.yMin, 132, 118);
                if( !AManager<Options>.getInstance().toggleOptions[10] ) 
                    GUI.Box(nestedWindow, string.Empty, boxBGStyle); // BG.
                GUI.Box(nestedWindow, "Weapon Type:", windowStyle);
                // Weapon codes passed to AddSpare follow row order: Sword 1, Polearm 2, Bow 3,
                // Arrows 4. These calls use the unit field, not unitI, and leave the menu open so
                // several spares can be added in a row.
                if( GUI.Button(new Rect( nestedWindow.xMin + 2, nestedWindow.yMin + 23, 128, 22 ), string.Empty, blankButtonStyle ) ) {
                    AddSpare(unit, 1);
                }
                if( GUI.Button(new Rect( nestedWindow.xMin + 2, nestedWindow.yMin + 23 + 22, 128, 22 ), string.Empty, blankButtonStyle ) ) {
                    AddSpare(unit, 2);
                }
                if( GUI.Button(new Rect( nestedWindow.xMin + 2, nestedWindow.yMin + 23 + 22 + 22, 128, 22 ), string.Empty, blankButtonStyle ) ) {
                    AddSpare(unit, 3);
                }
                if( GUI.Button(new Rect( nestedWindow.xMin + 2, nestedWindow.yMin + 23 + 22 + 22 + 22, 128, 22 ), string.Empty, blankButtonStyle ) ) {
                    AddSpare(unit, 4);
                }

                GUI.Label(new Rect( nestedWindow.xMin + 12, nestedWindow.yMin + 26, 136, 24 ), "Sword", textStyle); // Weapon Types.
                GUI.Label(new Rect( nestedWindow.xMin + 12, nestedWindow.yMin + 26 + 22, 136, 24 ), "Polearm", textStyle); // Weapon Types.
                GUI.Label(new Rect( nestedWindow.xMin + 12, nestedWindow.yMin + 26 + 22 + 22, 136, 24 ), "Bow", textStyle); // Weapon Types.
                GUI.Label(new Rect( nestedWindow.xMin + 12, nestedWindow.yMin + 26 + 22 + 22 + 22, 136, 24 ), "Arrows", textStyle); // Weapon Types.
            }
            if( GUI.Button(new Rect( subWindow.xMin + 2, subWindow.yMin + 23 + 22, 156, 22 ), string.Empty, blankButtonStyle ) ) {
                this.nestedSlot = 2;
            }
            if( this.nestedSlot == 2 ) {
                nestedWindow = new Rect(subWindow.xMax - 2, subWindow.yMin, 160, 206);
                if( !AManager<Options>.getInstance().toggleOptions[10] ) 
                    GUI.Box(nestedWindow, string.Empty, boxBGStyle); // BG.
                GUI.Box(nestedWindow, "Tool Type:", windowStyle);
                // There are eight tool rows, and code 10 + i matches label row i, so Pickaxe is 10
                // and Shepherd's Crook is 17.
                for(int i = 0; i < 8; i++) {
                    if( GUI.Button(new Rect( nestedWindow.xMin + 2, nestedWindow.yMin + 23 + 22 * i, 156, 22 ), string.Empty, blankButtonStyle ) ) {
                        AddSpare(unit, 10 + i);
                    }
                }

                GUI.Label(new Rect( nestedWindow.xMin + 12, nestedWindow.yMin + 26, 136, 24 ), "Pickaxe", textStyle); // Tool Types.
                GUI.Label(new Rect( nestedWindow.xMin + 12, nestedWindow.yMin + 26 + 22, 136, 24 ), "Axe", textStyle); // Tool Types.
                GUI.Label(new Rect( nestedWindow.xMin + 12, nestedWindow.yMin + 26 + 44, 136, 24 ), "Hammer", textStyle); // Tool Types.
                GUI.Label(new Rect( nestedWindow.xMin + 12, nestedWindow.yMin + 26 + 66, 136, 24 ), "Hoe", textStyle); // Tool Types.
                GUI.Label(new Rect( nestedWindow.xMin + 12, nestedWindow.yMin + 26 + 88, 136, 24 ), "Fishing Pole", textStyle); // Tool Types.
                GUI.Label(new Rect( nestedWindow.xMin + 12, nestedWindow.yMin + 26 + 110, 136, 24 ), "Shears", textStyle); // Tool Types.
                GUI.Label(new Rect( nestedWindow.xMin + 12, nestedWindow.yMin + 26 + 132, 136, 24 ), "Hunting Knife", textStyle); // Tool Types.
                GUI.Label(new Rect( nestedWindow.xMin + 12, nestedWindow.yMin + 26 + 154, 136, 24 ), "Shepherd's Crook", textStyle); // Tool Types.
            }
            if( GUI.Button(new Rect( subWindow.xMin + 2, subWindow.yMin + 23 + 22 + 22, 156, 22 ), string.Empty, blankButtonStyle ) ) {
                this.nestedSlot = 3;
            }
            if( this.nestedSlot == 3 ) {
                nestedWindow = new Rect(subWindow.xMax - 2, subWindow.yMin, 160, 184);
                if( !AManager<Options>.getInstance().toggleOptions[10] ) 
                    GUI.Box(nestedWindow, string.Empty, boxBGStyle); // BG.
                GUI.Box(nestedWindow, "Armor Type:", windowStyle);
                // There are seven armor rows with codes 20 + i, from Chain Helm 20 to Shield 26.
                for(int i = 0; i < 7; i++) {
                    if( GUI.Button(new Rect( nestedWindow.xMin + 2, nestedWindow.yMin + 23 + 22 * i, 156, 22 ), string.Empty, blankButtonStyle ) ) {
                        AddSpare(unit, 20 + i);
                    }
                }

                GUI.Label(new Rect( nestedWindow.xMin + 12, nestedWindow.yMin + 26, 136, 24 ), "Chain Helm", textStyle); // Armor Types.
                GUI.Label(new Rect( nestedWindow.xMin + 12, nestedWindow.yMin + 26 + 22, 136, 24 ), "Plate Helm", textStyle); // Armor Types.
                GUI.Label(new Rect( nestedWindow.xMin + 12, nestedWindow.yMin + 26 + 44, 136, 24 ), "Tunic", textStyle); // Armor Types.
                GUI.Label(new Rect( nestedWindow.xMin + 12, nestedWindow.yMin + 26 + 66, 136, 24 ), "Chain Chest", textStyle); // Armor Types.
                GUI.Label(new Rect( nestedWindow.xMin + 12, nestedWindow.yMin + 26 + 88, 136, 24 ), "Plate Chest", textStyle); // Armor Types.
                GUI.Label(new Rect( nestedWindow.xMin + 12, nestedWindow.yMin + 26 + 110, 136, 24 ), "Boots", textStyle); // Armor Types.
                GUI.Label(new Rect( nestedWindow.xMin + 12, nestedWindow.yMin + 26 + 132, 136, 24 ), "Shield", textStyle); // Armor Types.
            }
            // Rows 4 to 6 add an item directly, with no side menu. Their codes run downward: Spare
            // Food 32, Torch 31, Ladder 30, matching the labels at the same offsets below.
            if( GUI.Button(new Rect( subWindow.xMin + 2, subWindow.yMin + 23 + 22 + 22 + 22, 156, 22 ), string.Empty, blankButtonStyle ) ) {
                AddSpare(unit, 32);
            }
            if( GUI.Button(new Rect( subWindow.xMin + 2, subWindow.yMin + 23 + 22 + 22 + 22 + 22, 156, 22 ), string.Empty, blankButtonStyle ) ) {
                AddSpare(unit, 31);
            }
            if( GUI.Button(new Rect( subWindow.xMin + 2, subWindow.yMin + 23 + 22 + 22 + 22 + 22 + 22, 156, 22 ), string.Empty, blankButtonStyle ) ) {
                AddSpare(unit, 30);
            }


            // Cancel is the seventh row, at yMin + 23 + 6*22 = yMin + 155.
            if( GUI.Button(new Rect( subWindow.xMin + 2, subWindow.yMin + 23 + 22 + 22 + 22 + 22 + 22 + 22, 156, 22 ), string.Empty, blankButtonStyle ) ) {
                this.inventorySlot = 0;
                // Resetting input keeps this click from counting as a press elsewhere on this
                // frame. Returning skips the outside-click check at the end of the method.
                Input.ResetInputAxes();
                return;
            }
            GUI.Label(new Rect( subWindow.xMin + 12, subWindow.yMin + 26, 136, 24 ), "Spare Weapon", textStyle); // Slot Types.
            // The ">" shares its row rect with the row's label but is right-aligned, marking rows
            // that open a side menu.
            GUI.Label(new Rect( subWindow.xMin + 12, subWindow.yMin + 26, 136, 24 ), ">", rightTextStyle); // Slot Types.
            GUI.Label(new Rect( subWindow.xMin + 12, subWindow.yMin + 26 + 22, 136, 24 ), "Spare Tool", textStyle); // Slot Types.
            GUI.Label(new Rect( subWindow.xMin + 12, subWindow.yMin + 26 + 22, 136, 24 ), ">", rightTextStyle); // Slot Types.
            GUI.Label(new Rect( subWindow.xMin + 12, subWindow.yMin + 26 + 22 + 22, 136, 24 ), "Spare Armor", textStyle); // Slot Types.
            GUI.Label(new Rect( subWindow.xMin + 12, subWindow.yMin + 26 + 22 + 22, 136, 24 ), ">", rightTextStyle); // Slot Types.
            GUI.Label(new Rect( subWindow.xMin + 12, subWindow.yMin + 26 + 22 + 22 + 22, 136, 24 ), "Spare Food", textStyle); // Slot Types.
            GUI.Label(new Rect( subWindow.xMin + 12, subWindow.yMin + 26 + 22 + 22 + 22 + 22, 136, 24 ), "Torch", textStyle); // Slot Types.
            GUI.Label(new Rect( subWindow.xMin + 12, subWindow.yMin + 26 + 22 + 22 + 22 + 22 + 22, 136, 24 ), "Ladder", textStyle); // Slot Types.
            GUI.Label(new Rect( subWindow.xMin + 12, subWindow.yMin + 26 + 22 + 22 + 22 + 22 + 22 + 22, 136, 24 ), "- Cancel -", textStyle); // Slot Types.
        } else if( inventorySlot > 5 ) { // Spare Equipment Removing.
            // This small pop-up follows the chosen entry down in 32 px steps: slot 7 opens at yMin
            // + 330 + 2*32 = yMin + 394.
            subWindow = new Rect(window.xMin + 454, window.yMin + 330 + (inventorySlot - 5) * 32, 160, 48);
            if( !AManager<Options>.getInstance().toggleOptions[10] ) 
                GUI.Box(subWindow, string.Empty, boxBGStyle); // BG.
            GUI.Box(subWindow, "< Spare Equipment", windowStyle);
            // This button shows its own text rather than using a label drawn over a blank button.
            if( GUI.Button(new Rect( subWindow.xMin + 2, subWindow.yMin + 23, 156, 22 ), "Remove", blankButtonStyle ) ) {
                // Entries after the removed one shift down by one so the list stays packed from
                // index 0. Example: slot 7 removes entry 1 by copying entries 2 through 5 into 1
                // through 4. requested must hold at least six entries, since index 5 is read and
                // written.
                for( int i = inventorySlot - 6; i < 5; i++ ) {
                    // Writes each shifted index to the Unity console.
                    Debug.Log(i);
                    this.unit.inventory.requested[i] = this.unit.inventory.requested[i+1];
                }

                // The last entry, now a duplicate after the shift, is set to 0.
                this.unit.inventory.requested[5] = 0;
	
                // Closes the pop-up, then clears input and returns early as Cancel does.
                this.inventorySlot = 0;
                Input.ResetInputAxes();
                return;
            }
        } 

        // Runs on every pass where no branch returned early. A left click outside both pop-ups
        // closes them, and a pointer over either one sets mouseInGUI. An empty rect contains no
        // point, so only a pop-up that was actually drawn counts here.
        if( Input.GetMouseButtonDown(0) && !subWindow.Contains(Event.current.mousePosition) && !nestedWindow.Contains(Event.current.mousePosition) )
            this.inventorySlot = 0;
        else if( subWindow.Contains(Event.current.mousePosition) )
            mouseInGUI = true;
        else if( nestedWindow.Contains(Event.current.mousePosition) )
            mouseInGUI = true;
    }
#endregion
}
