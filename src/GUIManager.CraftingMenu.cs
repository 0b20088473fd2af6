/*
 * Draws the resources-and-crafting window with Unity's immediate-mode GUI. CraftingMenu2 runs on
 * every GUI event, so its selection state lives in GUIManager fields rather than locals. The left
 * pane lists the resources of the chosen tab and stores the clicked entry in resPosIndex. Adjacent
 * entries that share a resourceName are recipes of one item; they collapse into one row, and the
 * count of extra recipes goes into resPosTabTotal. The centre pane reads materialsType[resPosIndex
 * + resPosTab] to show storage, requirements and buttons that add entries to CraftingManager's
 * craftingQue, while the right pane groups adjacent queue entries of one resourceIndex and moves
 * or removes the selected run. Some scroll heights (totalRes, totalQueue) are counted while
 * drawing and only take effect on the next call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Timber_and_Stone;
using Timber_and_Stone.Tasks;
using Timber_and_Stone.Utility;

public partial class GUIManager : AManager<GUIManager>
{
    //  ####################################################################
    //  CRAFTING MENU:
    //      This menu lists the craftable resources of the game. You can
    //      display resources by the tab you want.
    //  
    //      You can also view each resource to see its storage info, its 
    //      requirements to make and how much it is already crafted.
    //  
    //      There is a queue list to add things that your villagers
    //      can craft, and you can track the resources you want in game.
    //  -------------------------------------------------------------------
    public void CraftingMenu2()
    {
        // Calls WatchResources only when at least one resource is tracked, then switches off the
        // structures, design and military menus so they are not shown alongside this one. spot is
        // the shared row counter for every list below and is reset before each list.
        if( watchedResources.Count > 0) WatchResources();
        int spot = 0;

        showStructures = false;
        structuresMenu = 0;
        showDesign = false;
        showMilitary = false;

        //Main Window
        Rect rect = new Rect(Screen.width / 2 - 544, 32, 1088, 536);
        // The 1088 by 536 window is centred by subtracting half its width from the screen centre,
        // and the cursor counts as over the GUI whenever it lies inside it.
        if (rect.Contains(Event.current.mousePosition)) mouseInGUI = true;
        // The plain backing box is skipped while entry 10 of toggleOptions is set; the titled
        // window box is drawn either way.
        if (!Options.getInstance().toggleOptions[10]) GUI.Box(rect, string.Empty, boxBGStyle);
        GUI.Box(rect, "Resources and Crafting", windowStyle);

        //Left Window
        Rect leftRect = new Rect(rect.xMin + 12, rect.yMin + 32, 320, 432);
        // materialsType starts as the raw list on every call. Each tab block below replaces it
        // with that tab's own sort array only while matsSort is 0; with a nonzero matsSort the
        // block keeps whatever array materialsType holds at that point.
        int[] materialsType = rawMatsSortType;

        GUI.Box(leftRect, string.Empty, windowStyle);

        //Button to Choose Crafting Menu
        GUIStyle rawMaterialsButton = null;
        GUIStyle buildingButton = null;
        GUIStyle craftingButton = null;
        GUIStyle toolButton = null;
        GUIStyle weaponButton = null;
        GUIStyle armorButton = null;

        // Picks a style for each tab. The active tab gets openTabStyle, the tab just to its left
        // in the same row gets a style ending in 2, and the first tab of a row otherwise gets a
        // firstClosed style. The rows are Raw, Building, Crafting and Tools, Weapons, Armor, so
        // craftingMenu 4 gives Tools firstClosedTabStyle2. A craftingMenu outside 0 to 5 leaves
        // all six styles null.
        if (craftingMenu == 0)
        {
            rawMaterialsButton = openTabStyle;
            buildingButton = closedTabStyle;
            craftingButton = closedTabStyle;
            toolButton = firstClosedTabStyle;
            weaponButton = closedTabStyle;
            armorButton = closedTabStyle;
        }
        else if (craftingMenu == 1)
        {
            rawMaterialsButton = firstClosedTabStyle2;
            buildingButton = openTabStyle;
            craftingButton = closedTabStyle;
            toolButton = firstClosedTabStyle;
            weaponButton = closedTabStyle;
            armorButton = closedTabStyle;
        }
        else if (craftingMenu == 2)
        {
            rawMaterialsButton = firstClosedTabStyle;
            buildingButton = closedTabStyle2;
            craftingButton = openTabStyle;
            toolButton = firstClosedTabStyle;
            weaponButton = closedTabStyle;
            armorButton = closedTabStyle;
        }
        else if (craftingMenu == 3)
        {
            rawMaterialsButton = firstClosedTabStyle;
            buildingButton = closedTabStyle;
            craftingButton = closedTabStyle;
            toolButton = openTabStyle;
            weaponButton = closedTabStyle;
            armorButton = closedTabStyle;
        }
        else if (craftingMenu == 4)
        {
            rawMaterialsButton = firstClosedTabStyle;
            buildingButton = closedTabStyle;
            craftingButton = closedTabStyle;
            toolButton = firstClosedTabStyle2;
            weaponButton = openTabStyle;
            armorButton = closedTabStyle;
        }
        else if (craftingMenu == 5)
        {
            rawMaterialsButton = firstClosedTabStyle;
            buildingButton = closedTabStyle;
            craftingButton = closedTabStyle;
            toolButton = firstClosedTabStyle;
            weaponButton = closedTabStyle2;
            armorButton = openTabStyle;
        }

        // Tabs are 110 pixels wide but placed 100 apart, so each overlaps its neighbour by 10.
        // Every tab click clears the selected entry, the recipe tab and the recipe count, so an
        // index chosen in one list is not carried into a list of a different length.
        if (GUI.Button(new Rect(leftRect.xMin + 4, leftRect.yMin + 26, 110, 26), "Raw", rawMaterialsButton))
        {
            craftingMenu = 0;
            // This assignment lasts only for the rest of the current call, because the next call
            // starts materialsType from the raw list again.
            materialsType = rawMatsSortType;
            resPosIndex = -1;
            resPosTab = 0;
            resPosTabTotal = 0;
        }

        if (GUI.Button(new Rect(leftRect.xMin + 104, leftRect.yMin + 26, 110, 26), "Building", buildingButton))
        {
            craftingMenu = 1;
            materialsType = buildMatsSortType;
            resPosIndex = -1;
            resPosTab = 0;
            resPosTabTotal = 0;
        }

        if (GUI.Button(new Rect(leftRect.xMin + 204, leftRect.yMin + 26, 110, 26), "Crafting", craftingButton))
        {
            craftingMenu = 2;
            materialsType = craftSortType;
            resPosIndex = -1;
            resPosTab = 0;
            resPosTabTotal = 0;
        }

        if (GUI.Button(new Rect(leftRect.xMin + 4, leftRect.yMin + 54, 110, 26), "Tools", toolButton))
        {
            craftingMenu = 3;
            resPosIndex = -1;
            resPosTab = 0;
            materialsType = toolsSortType;
            resPosTabTotal = 0;
        }

        if (GUI.Button(new Rect(leftRect.xMin + 104, leftRect.yMin + 54, 110, 26), "Weapons", weaponButton))
        {
            craftingMenu = 4;
            resPosIndex = -1;
            resPosTab = 0;
            materialsType = weaponsSortType;
            resPosTabTotal = 0;
        }

        if (GUI.Button(new Rect(leftRect.xMin + 204, leftRect.yMin + 54, 110, 26), "Armor", armorButton))
        {
            craftingMenu = 5;
            resPosIndex = -1;
            resPosTab = 0;
            materialsType = armorSortType;
            resPosTabTotal = 0;
        }

        //Box for Resources in Raw Materials
        GUI.Box(new Rect(leftRect.xMin + 4, leftRect.yMin + 48, 312, 380), string.Empty, tabWindowStyle);

        spot = 0;
        // The Raw and Building lists draw one row per array entry with no grouping, so spot always
        // equals index there.
        if (craftingMenu == 0)
        {
            //if you changed the list because you are searching, or its the default, use the default list
            if (matsSort == 0)
            {
                materialsType = rawMatsSortType;
            }
            GUI.Label(new Rect(leftRect.xMin + 8, leftRect.yMin + 4, 200, 24), "Raw Materials", textStyle);
            Rect viewRect = new Rect(leftRect.xMin + 8, (leftRect.yMin + 88), 300, 326);
            // Content height is 36 pixels per entry. For example, 12 entries give 432 pixels
            // inside the 326-pixel view, so the list scrolls.
            Rect scrollRect = new Rect(0, 0, 258, materialsType.Length * 36);
            // rawScrollPos is shared by all six tabs, so the scroll offset carries over when the
            // tab changes.
            rawScrollPos = GUI.BeginScrollView(viewRect, rawScrollPos, scrollRect);
            // Because rows are not grouped here, the highlight can be placed directly from
            // resPosIndex. The 4-pixel offset and 28-pixel height inset it within the 36-pixel
            // row.
            if (resPosIndex >= 0)
                GUI.Box(new Rect(4, 4 + resPosIndex * 36, 264, 28), string.Empty, selectedBoxStyle);
            for (int index = 0; index < materialsType.Length; ++index)
            {
                // The blank button covers the whole row and only records the click; the icon and
                // labels are drawn over it afterwards.
                if (GUI.Button(new Rect(4, spot * 36, 264, 36), string.Empty, blankButtonStyle))
                {
                    resPosIndex = index;
                }
                // The 64-pixel icon is taller than the 36-pixel row, so it overlaps the next row.
                // The name starts at x 46, and the stock count from materials, indexed by the same
                // resource id, is right-aligned.
                GUI.DrawTexture(new Rect(4, spot * 36, 64, 64), AManager<ResourceManager>.getInstance().resourceObjects[materialsType[index]].GetComponent<Resource>().tile);
                GUI.Label(new Rect(46, 10 + spot * 36, 200, 24), AManager<ResourceManager>.getInstance().resourceObjects[materialsType[index]].GetComponent<Resource>().resourceName, textStyle);
                GUI.Label(new Rect(162, 10 + spot * 36, 100, 24), materials[materialsType[index]].ToString(), rightTextStyle);
                ++spot;
            }
            GUI.EndScrollView();
        }
        if (craftingMenu == 1)
        {
            //if you changed the list because you are searching, or its the default, use the default list
            if (matsSort == 0)
            {
                materialsType = buildMatsSortType;
            }
            GUI.Label(new Rect(leftRect.xMin + 8, leftRect.yMin + 4, 200, 24), "Building Materials", textStyle);
            Rect viewRect = new Rect(leftRect.xMin + 8, (leftRect.yMin + 84), 300, 326);
            Rect scrollRect = new Rect(0, 0, 258, materialsType.Length * 36);
            rawScrollPos = GUI.BeginScrollView(viewRect, rawScrollPos, scrollRect);
            if (resPosIndex >= 0)
                GUI.Box(new Rect(4, 4 + resPosIndex * 36, 264, 28), string.Empty, selectedBoxStyle);
            for (int index = 0; index < materialsType.Length; ++index)
            {
                if (GUI.Button(new Rect(4, spot * 36, 264, 36), string.Empty, blankButtonStyle))
                {
                    resPosIndex = index;
                }
                GUI.DrawTexture(new Rect(4, spot * 36, 64, 64), AManager<ResourceManager>.getInstance().resourceObjects[materialsType[index]].GetComponent<Resource>().tile);
                GUI.Label(new Rect(46, 10 + spot * 36, 200, 24), AManager<ResourceManager>.getInstance().resourceObjects[materialsType[index]].GetComponent<Resource>().resourceName, textStyle);
                GUI.Label(new Rect(162, 10 + spot * 36, 100, 24), materials[materialsType[index]].ToString(), rightTextStyle);
                ++spot;
            }
            GUI.EndScrollView();
        }
        if (craftingMenu == 2)
        {
            //if you changed the list because you are searching, or its the default, use the default list
            if (matsSort == 0)
            {
                materialsType = craftSortType;
            }
            GUI.Label(new Rect(leftRect.xMin + 8, leftRect.yMin + 4, 200, 24), "Crafting Materials", textStyle);
            Rect viewRect = new Rect(leftRect.xMin + 8, (leftRect.yMin + 84), 300, 326);
            // Grouped tabs size their content with totalRes, the row count saved after the loop on
            // the previous call, because the number of grouped rows is only known once the loop
            // has run.
            Rect scrollRect = new Rect(0, 0, 258, totalRes * 36);
            rawScrollPos = GUI.BeginScrollView(viewRect, rawScrollPos, scrollRect);
            for (int index = 0; index < materialsType.Length; ++index)
            {
                // The highlight is tested before the grouping skip. resPosIndex only ever receives
                // the index of a group's first entry, so the highlight lands on that group's row
                // at the current spot.
                if (index == resPosIndex)
                    GUI.Box(new Rect(4, 4 + spot * 36, 264, 28), string.Empty, selectedBoxStyle);
                // An entry whose resourceName equals the previous entry's gets no row of its own.
                // It is reached only through the recipe tabs, so recipes of one item must sit next
                // to each other in the sort array.
                if (index > 0)
                    if (AManager<ResourceManager>.getInstance().resourceObjects[materialsType[index]].GetComponent<Resource>().resourceName == AManager<ResourceManager>.getInstance().resourceObjects[materialsType[index - 1]].GetComponent<Resource>().resourceName)
                        continue;
                if (GUI.Button(new Rect(4, spot * 36, 264, 36), string.Empty, blankButtonStyle))
                {
                    resPosIndex = index;
                    resPosTab = 0;
                    resPosTabTotal = 0;
                    // On a click, counts how many following entries share the name. For example,
                    // names Axe, Axe, Axe, Bow with Axe at index 0 give resPosTabTotal 2, which
                    // means three recipe tabs. The scan stops at the first different name or at
                    // the end of the array.
                    for (int resIndex = resPosIndex; resIndex + 1 < materialsType.Length; ++resIndex)
                    {
                        if (AManager<ResourceManager>.getInstance().resourceObjects[materialsType[resIndex]].GetComponent<Resource>().resourceName == AManager<ResourceManager>.getInstance().resourceObjects[materialsType[resIndex + 1]].GetComponent<Resource>().resourceName)
                        {
                            resPosTabTotal++;
                        }
                        else
                            break;
                    }
                }
                GUI.DrawTexture(new Rect(4, spot * 36, 64, 64), AManager<ResourceManager>.getInstance().resourceObjects[materialsType[index]].GetComponent<Resource>().tile);
                GUI.Label(new Rect(46, 10 + spot * 36, 200, 24), AManager<ResourceManager>.getInstance().resourceObjects[materialsType[index]].GetComponent<Resource>().resourceName, textStyle);
                // Unlike the other tabs, the stock count here is looked up through the resource's
                // own resourceIndex rather than the array value.
                GUI.Label(new Rect(162, 10 + spot * 36, 100, 24), materials[AManager<ResourceManager>.getInstance().resourceObjects[materialsType[index]].GetComponent<Resource>().resourceIndex].ToString(), rightTextStyle);
                ++spot;
            }
            // Saving the grouped row count lets the next call size the scroll area to fit it.
            totalRes = spot;
            GUI.EndScrollView();
        }
        if (craftingMenu == 3)
        {
            //if you changed the list because you are searching, or its the default, use the default list
            if (matsSort == 0)
            {
                materialsType = toolsSortType;
            }
            GUI.Label(new Rect(leftRect.xMin + 8, leftRect.yMin + 4, 200, 24), "Hand Tools", textStyle);
            Rect viewRect = new Rect(leftRect.xMin + 8, (leftRect.yMin + 84), 300, 326);
            Rect scrollRect = new Rect(0, 0, 258, totalRes * 36);
            rawScrollPos = GUI.BeginScrollView(viewRect, rawScrollPos, scrollRect);
            for (int index = 0; index < materialsType.Length; ++index)
            {
                if (index == resPosIndex)
                    GUI.Box(new Rect(4, 4 + spot * 36, 264, 28), string.Empty, selectedBoxStyle);
                if (index > 0)
                    if (AManager<ResourceManager>.getInstance().resourceObjects[materialsType[index]].GetComponent<Resource>().resourceName == AManager<ResourceManager>.getInstance().resourceObjects[materialsType[index - 1]].GetComponent<Resource>().resourceName)
                        continue;
                if (GUI.Button(new Rect(4, spot * 36, 264, 36), string.Empty, blankButtonStyle))
                {
                    resPosIndex = index;
                    resPosTab = 0;
                    resPosTabTotal = 0;
                    for (int resIndex = resPosIndex; resIndex + 1 < materialsType.Length; ++resIndex)
                    {
                        if (AManager<ResourceManager>.getInstance().resourceObjects[materialsType[resIndex]].GetComponent<Resource>().resourceName == AManager<ResourceManager>.getInstance().resourceObjects[materialsType[resIndex + 1]].GetComponent<Resource>().resourceName)
                        {
                            resPosTabTotal++;
                        }
                        else
                            break;
                    }
                }
                GUI.DrawTexture(new Rect(4, spot * 36, 64, 64), AManager<ResourceManager>.getInstance().resourceObjects[materialsType[index]].GetComponent<Resource>().tile);
                GUI.Label(new Rect(46, 10 + spot * 36, 200, 24), AManager<ResourceManager>.getInstance().resourceObjects[materialsType[index]].GetComponent<Resource>().resourceName, textStyle);
                GUI.Label(new Rect(162, 10 + spot * 36, 100, 24), materials[materialsType[index]].ToString(), rightTextStyle);
                ++spot;
            }
            totalRes = spot;
            GUI.EndScrollView();
        }
        if (craftingMenu == 4)
        {
            //if you changed the list because you are searching, or its the default, use the default list
            if (matsSort == 0)
            {
                materialsType = weaponsSortType;
            }
            GUI.Label(new Rect(leftRect.xMin + 8, leftRect.yMin + 4, 200, 24), "Weapons", textStyle);
            Rect viewRect = new Rect(leftRect.xMin + 8, (leftRect.yMin + 84), 300, 326);
            Rect scrollRect = new Rect(0, 0, 258, totalRes * 36);
            rawScrollPos = GUI.BeginScrollView(viewRect, rawScrollPos, scrollRect);
            for (int index = 0; index < materialsType.Length; ++index)
            {
                if (index == resPosIndex)
                    GUI.Box(new Rect(4, 4 + spot * 36, 264, 28), string.Empty, selectedBoxStyle);
                if (index > 0)
                    if (AManager<ResourceManager>.getInstance().resourceObjects[materialsType[index]].GetComponent<Resource>().resourceName == AManager<ResourceManager>.getInstance().resourceObjects[materialsType[index - 1]].GetComponent<Resource>().resourceName)
                        continue;
                if (GUI.Button(new Rect(4, spot * 36, 264, 36), string.Empty, blankButtonStyle))
                {
                    resPosIndex = index;
                    resPosTab = 0;
                    resPosTabTotal = 0;
                    for (int resIndex = resPosIndex; resIndex + 1 < materialsType.Length; ++resIndex)
                    {
                        if (AManager<ResourceManager>.getInstance().resourceObjects[materialsType[resIndex]].GetComponent<Resource>().resourceName == AManager<ResourceManager>.getInstance().resourceObjects[materialsType[resIndex + 1]].GetComponent<Resource>().resourceName)
                        {
                            resPosTabTotal++;
                        }
                        else
                            break;
                    }
                }
                GUI.DrawTexture(new Rect(4, spot * 36, 64, 64), AManager<ResourceManager>.getInstance().resourceObjects[materialsType[index]].GetComponent<Resource>().tile);
                GUI.Label(new Rect(46, 10 + spot * 36, 200, 24), AManager<ResourceManager>.getInstance().resourceObjects[materialsType[index]].GetComponent<Resource>().resourceName, textStyle);
                GUI.Label(new Rect(162, 10 + spot * 36, 100, 24), materials[materialsType[index]].ToString(), rightTextStyle);
                ++spot;
            }
            totalRes = spot;
            GUI.EndScrollView();
        }
        if (craftingMenu == 5)
        {
            //if you changed the list because you are searching, or its the default, use the default list
            if (matsSort == 0)
            {
                materialsType = armorSortType;
            }
            GUI.Label(new Rect(leftRect.xMin + 8, leftRect.yMin + 4, 200, 24), "Armor", textStyle);
            Rect viewRect = new Rect(leftRect.xMin + 8, (leftRect.yMin + 84), 300, 326);
            Rect scrollRect = new Rect(0, 0, 258, materialsType.Length * 36);
            rawScrollPos = GUI.BeginScrollView(viewRect, rawScrollPos, scrollRect);
            for (int index = 0; index < materialsType.Length; ++index)
            {
                if (index == resPosIndex)
                    GUI.Box(new Rect(4, 4 + spot * 36, 264, 28), string.Empty, selectedBoxStyle);
                if (index > 0)
                    if (AManager<ResourceManager>.getInstance().resourceObjects[materialsType[index]].GetComponent<Resource>().resourceName == AManager<ResourceManager>.getInstance().resourceObjects[materialsType[index - 1]].GetComponent<Resource>().resourceName)
                        continue;
                if (GUI.Button(new Rect(4, spot * 36, 264, 36), string.Empty, blankButtonStyle))
                {
                    resPosIndex = index;
                    resPosTab = 0;
                    resPosTabTotal = 0;
                    for (int resIndex = resPosIndex; resIndex + 1 < materialsType.Length; ++resIndex)
                    {
                        if (AManager<ResourceManager>.getInstance().resourceObjects[materialsType[resIndex]].GetComponent<Resource>().resourceName == AManager<ResourceManager>.getInstance().resourceObjects[materialsType[resIndex + 1]].GetComponent<Resource>().resourceName)
                        {
                            resPosTabTotal++;
                        }
                        else
                            break;
                    }
                }
                GUI.DrawTexture(new Rect(4, spot * 36, 64, 64), AManager<ResourceManager>.getInstance().resourceObjects[materialsType[index]].GetComponent<Resource>().tile);
                GUI.Label(new Rect(46, 10 + spot * 36, 200, 24), AManager<ResourceManager>.getInstance().resourceObjects[materialsType[index]].GetComponent<Resource>().resourceName, textStyle);
                GUI.Label(new Rect(162, 10 + spot * 36, 100, 24), materials[materialsType[index]].ToString(), rightTextStyle);
                ++spot;
            }
            totalRes = spot;
            GUI.EndScrollView();
        }

        //Center Right Window - Where Crafting Resources are Displayed

        //Window
        Rect rightRect = new Rect(rect.xMin + 342, rect.yMin + 32, 440, 484);
        GUI.Box(rightRect, string.Empty, windowStyle);
        //Plugin Resource Storage for non-Raw Mats
        if (materialsType != rawMatsSortType && resPosIndex >= 0)
        {
            // The first check compares array references, so it tells which list is in use rather
            // than comparing contents. The shown entry is the group's first index plus resPosTab,
            // so each recipe tab selects a neighbouring array entry. Raw entries get a 154-pixel
            // storage label instead of 130.
            GUI.Label(new Rect(rightRect.xMin + 12, rightRect.yMin + 56, rightRect.width - 24, 130), GetStorageInfo(AManager<ResourceManager>.getInstance().resourceObjects[materialsType[resPosIndex + resPosTab]]), centeredTextStyle);
        }
        else if (resPosIndex >= 0)
        {
            GUI.Label(new Rect(rightRect.xMin + 12, rightRect.yMin + 56, rightRect.width - 24, 154), GetStorageInfo(AManager<ResourceManager>.getInstance().resourceObjects[materialsType[resPosIndex + resPosTab]]), centeredTextStyle);
        }

        //Displaying Recipes (if multiple recipes for a resource)
        if (resPosIndex >= 0 && materialsType != rawMatsSortType)
        {
            // With a single recipe, one tab labelled Recipe 1 is drawn and its click result is not
            // used.
            if (resPosTabTotal == 0)
            {
                GUI.Button(new Rect(rightRect.xMin + 4, rightRect.yMin + 26, 110, 26), "Recipe 1", openTabStyle);
            }
            else
            {
                // Builds one style per recipe tab using the same rules as the category tabs. For
                // example, resPosTab 2 of four tabs gives firstClosedTabStyle, closedTabStyle2,
                // openTabStyle, closedTabStyle.
                List<GUIStyle> openTabs = new List<GUIStyle>();
                for (int index = 0; index <= resPosTabTotal; ++index)
                {
                    if (index == resPosTab)
                    {
                        openTabs.Add(openTabStyle);
                    }
                    else if (index == resPosTab - 1 && index == 0)
                    {
                        openTabs.Add(firstClosedTabStyle2);
                    }
                    else if (index == resPosTab - 1)
                    {
                        openTabs.Add(closedTabStyle2);
                    }
                    else if (index < resPosTab && index == 0)
                    {
                        openTabs.Add(firstClosedTabStyle);
                    }
                    else
                        openTabs.Add(closedTabStyle);
                }
                for (int index = 0; index <= resPosTabTotal; ++index)
                {
                    // A click here only changes resPosTab; resPosTabTotal keeps the value counted
                    // when the row was selected.
                    if (GUI.Button(new Rect(rightRect.xMin + 4 + (index) * 100, rightRect.yMin + 26, 110, 26), "Recipe " + (index + 1), openTabs[index]))
                    {
                        resPosTab = index;
                    }
                }
            }

            //Box Outlining Selected Resources
            GUI.Box(new Rect(rightRect.xMin + 4, leftRect.yMin + 48, 432, 432), string.Empty, tabWindowStyle);

            //Resource Selected
            GUI.Label(new Rect(rightRect.xMin + 8, rightRect.yMin + 4, 200, 24),
                AManager<ResourceManager>.getInstance().resourceObjects[materialsType[resPosIndex + resPosTab]].GetComponent<Resource>().resourceName, textStyle);

            //Resource Amount Crafted
            GUI.Label(new Rect(rightRect.xMin + 8, rightRect.yMin + 192, rightRect.width - 16, 24), "Amount Crafted: " +
                AManager<ResourceManager>.getInstance().resourceObjects[materialsType[resPosIndex]].GetComponent<Resource>().amountCrafted, centeredTextStyle);

            //If button pressed, get amount crafted and how many to add to queue
            if (GUI.Button(new Rect(rightRect.xMin + 14, rightRect.yMin + 226, 200, 24), "Add " +
                AManager<ResourceManager>.getInstance().resourceObjects[materialsType[resPosIndex]].GetComponent<Resource>().amountCrafted + " to Queue", buttonStyle))
            {
                // Each AddCraft call adds one request for the chosen recipe. The button label
                // multiplies by amountCrafted read from the group's first entry (resPosIndex).
                AManager<CraftingManager>.getInstance().AddCraft(AManager<ResourceManager>.getInstance().resourceObjects[materialsType[resPosIndex + resPosTab]]);
            }

            //Buttons to Add Craft Multiple Amount
            if (GUI.Button(new Rect(rightRect.xMin + 224, rightRect.yMin + 226, 200, 24), "Add " +
                5 * AManager<ResourceManager>.getInstance().resourceObjects[materialsType[resPosIndex]].GetComponent<Resource>().amountCrafted + " to Queue", buttonStyle))
            {
                // The 5, 10 and 25 buttons repeat the single call, so they queue that many
                // separate entries. The queue pane shows them as one row when they end up next to
                // each other.
                for (int index = 0; index < 5; ++index)
                {
                    AManager<CraftingManager>.getInstance().AddCraft(AManager<ResourceManager>.getInstance().resourceObjects[materialsType[resPosIndex + resPosTab]]);
                }
            }
            // The 10 button queues ten separate entries; its label shows ten times amountCrafted.
            if (GUI.Button(new Rect(rightRect.xMin + 14, rightRect.yMin + 254, 200, 24), "Add " +
                10 * AManager<ResourceManager>.getInstance().resourceObjects[materialsType[resPosIndex]].GetComponent<Resource>().amountCrafted + " to Queue", buttonStyle))
            {
                for (int index = 0; index < 10; ++index)
                {
                    AManager<CraftingManager>.getInstance().AddCraft(AManager<ResourceManager>.getInstance().resourceObjects[materialsType[resPosIndex + resPosTab]]);
                }
            }
            // The 25 button works the same way with 25 calls.
            if (GUI.Button(new Rect(rightRect.xMin + 224, rightRect.yMin + 254, 200, 24), "Add " +
                25 * AManager<ResourceManager>.getInstance().resourceObjects[materialsType[resPosIndex]].GetComponent<Resource>().amountCrafted + " to Queue", buttonStyle))
            {
                for (int index = 0; index < 25; ++index)
                {
                    AManager<CraftingManager>.getInstance().AddCraft(AManager<ResourceManager>.getInstance().resourceObjects[materialsType[resPosIndex + resPosTab]]);
                }
            }

            //Who Can Craft, Workshops Required, Resource Requirements
            //Who
            GUI.Box(new Rect(rightRect.xMin + 14, rightRect.yMin + 308, 204, 24), string.Empty, boxStyle);
            GUI.Label(new Rect(rightRect.xMin + 22, rightRect.yMin + 312, 204, 24), "Craftable by:", textStyle);
            // resource is the chosen recipe's object, and every requirement list below reads from
            // its Resource component.
            Transform resource = AManager<ResourceManager>.getInstance().resourceObjects[materialsType[resPosIndex + resPosTab]];
            spot = 0;
            // Each crafter name gets one centred line, 24 pixels apart, under the Craftable by
            // header.
            for (int index = 0; index < resource.GetComponent<Resource>().crafters.Length; ++index)
            {
                GUI.Label(new Rect(rightRect.xMin + 4, rightRect.yMin + 332 + spot * 24, rightRect.width - 228, 24), resource.GetComponent<Resource>().crafters[index], centeredTextStyle);
                ++spot;
            }
            ++spot;
            ++spot;

            //Workshop
            GUI.Box(new Rect(rightRect.xMin + 226, rightRect.yMin + 308, 204, 24), " ", boxStyle);
            GUI.Label(new Rect(rightRect.xMin + 234, rightRect.yMin + 312, 204, 24), "Required Workshops:", textStyle);
            spot = 0;
            string workshopNames = string.Empty;
            // Joins workshopTags with " & " and skips any tag already seen earlier in the array.
            // For example, Forge, Anvil, Forge yields "Forge & Anvil". Each tag is compared with
            // every earlier one, and an empty tag array leaves the label blank.
            for (int index = 0; index < resource.GetComponent<Resource>().workshopTags.Length; ++index)
            {
                bool skip = false;
                for (int nameIndex = 0; nameIndex < index; ++nameIndex)
                {
                    if (resource.GetComponent<Resource>().workshopTags[index] == resource.GetComponent<Resource>().workshopTags[nameIndex])
                    {
                        skip = true;
                    }
                }
                if (!skip)
                {
                    if (workshopNames != string.Empty)
                        workshopNames += " & ";
                    workshopNames += resource.GetComponent<Resource>().workshopTags[index];
                }
            }
            // spot is 0 at this point, so the joined workshop names always sit on the first line
            // under their header.
            GUI.Label(new Rect(rightRect.xMin + 204, rightRect.yMin + 332 + spot * 24, rightRect.width - 208, 24), workshopNames, centeredTextStyle);
            ++spot;
            ++spot;

            //Resources
            GUI.Box(new Rect(rightRect.xMin + 14, rightRect.yMin + 392, 414, 24), " ", boxStyle);
            GUI.Label(new Rect(rightRect.xMin + 22, rightRect.yMin + 396, 204, 24), "Required Resources:", textStyle);
            // Requirements are laid out in two columns: index % 2 picks the column, 210 pixels
            // apart, and index / 2 picks the row. Requirement 3 therefore lands in the right
            // column of the second row. Each line shows the amount needed, the name, and in
            // parentheses the current stock from ResourceManager's materials. resourceAmounts must
            // be at least as long as resourceTypes, since both are read with the same index.
            for (int index = 0; index < resource.GetComponent<Resource>().resourceTypes.Length; ++index)
            {
                GUI.Label(new Rect(rightRect.xMin + 31 + 210 * (index % 2), rightRect.yMin + 418 + 24 * (index / 2), 100, 24), string.Empty + resource.GetComponent<Resource>().resourceAmounts[index], textStyle);
                GUI.Label(new Rect(rightRect.xMin + 31 + 20 + 210 * (index % 2), rightRect.yMin + 418 + 24 * (index / 2), 120, 24), AManager<ResourceManager>.getInstance().resourceObjects[resource.GetComponent<Resource>().resourceTypes[index]].GetComponent<Resource>().resourceName, textStyle);
                GUI.Label(new Rect(rightRect.xMin + 31 + 140 + 210 * (index % 2), rightRect.yMin + 418 + 24 * (index / 2), 100, 24), "(" + AManager<ResourceManager>.getInstance().materials[resource.GetComponent<Resource>().resourceTypes[index]] + ")", textStyle);
            }
        }
        else
        {
            //No Crafting Selected
            GUI.Label(new Rect(rightRect.xMin + 8, rightRect.yMin + 4, 200, 24), "No Craftable Selected", textStyle);
        }

        //Tracking Button and Weight Display
        if (resPosIndex >= 0)
        {
            // Tracking stores the group's first entry, not the chosen recipe, and the Contains
            // check keeps each id in watchedResources only once. Once the list is non-empty, the
            // top of the method calls WatchResources. The mass label below shares the title's
            // rectangle but is right-aligned, so both fit on one line.
            if (GUI.Button(new Rect(leftRect.xMin, leftRect.yMax + 24, leftRect.width, 24), "Track Resource", buttonStyle))
            {
                //Set Resource to be Tracked
                if (!watchedResources.Contains(materialsType[resPosIndex]))
                    watchedResources.Add(materialsType[resPosIndex]);
            }

            //Weight Listed
            GUI.Label(new Rect(rightRect.xMin + 8, rightRect.yMin + 4, 424, 24), "Mass: " + AManager<ResourceManager>.getInstance().resourceObjects[materialsType[resPosIndex + resPosTab]]
                .GetComponent<Resource>().mass, rightTextStyle);
        }

        //Right Window - Queue
        Rect queuRect = new Rect(rect.xMin + 792, rect.yMin + 32, 280, 286);
        // The queue pane is drawn whether or not anything is selected on the left.
        GUI.Box(queuRect, string.Empty, windowStyle);
        GUI.Label(new Rect(queuRect.xMin + 8, queuRect.yMin + 4, 200, 24), "Current Queue", textStyle);

        //View Area for the Crafting Que
        Rect viewArea = new Rect(queuRect.xMin + 2, queuRect.yMin + 28, 274, 246);
        // As with the grouped tabs, the queue's content height uses totalQueue, the row count from
        // the previous call.
        Rect scrollArea = new Rect(0, 0, 240, 36 * totalQueue);
        queScrollPos = GUI.BeginScrollView(viewArea, queScrollPos, scrollArea);
        spot = 0;
        int count = 0;
        // Draws one row per run of adjacent queue entries with the same resourceIndex. The inner
        // loop advances index to the run's last entry, so the for loop's ++index continues at the
        // next run.
        for (int index = 0; index < AManager<CraftingManager>.getInstance().craftingQue.Count; ++index)
        {
            // work is the run's first entry. The selection button is drawn before the run is
            // walked, so a click stores the run's first index in queuePosIndex.
            WorkCraftResource work = AManager<CraftingManager>.getInstance().craftingQue[index];
            //Select Entry
            if (GUI.Button(new Rect(10, 4 + spot * 36, 244, 36), string.Empty, blankButtonStyle))
            {
                queuePosIndex = index;
            }

            // amount counts the entries in the run. For example, queue types A, A, A, B give an A
            // row with amount 3 and a B row with amount 1. The highlight is drawn when
            // queuePosIndex equals any index in the run, so a selection left inside a run after an
            // edit still marks its row.
            int amount = 1;
            while (true)
            {
                if (index == queuePosIndex)
                {
                    GUI.Box(new Rect(10, 4 + spot * 36, 244, 36), string.Empty, selectedBoxStyle);
                    count = spot;
                }

                if (index >= AManager<CraftingManager>.getInstance().craftingQue.Count - 1) break;
                if (work.resource.resourceIndex != AManager<CraftingManager>.getInstance().craftingQue[index + 1].resource.resourceIndex) break;

                ++amount;
                ++index;
            }

            // The row tint starts gray and turns white when CheckProfession finds any listed
            // crafter. It goes back to gray if any workshop check fails or any required amount
            // exceeds the stock in materials. Only the first test sets white, so the later tests
            // can only darken the row.
            GUI.color = Color.gray;
            foreach (var crafter in work.resource.crafters)
            {
                if (AManager<UnitManager>.getInstance().CheckProfession(crafter))
                {
                    GUI.color = Color.white;
                    break;
                }
            }

            foreach (var workshop in work.resource.workshopTags)
            {
                if (!AManager<CraftingManager>.getInstance().CheckWorkshop(workshop))
                {
                    GUI.color = Color.gray;
                    break;
                }
            }
            for (int matIndex = 0; matIndex < work.resource.resourceTypes.Length; ++matIndex)
            {
                if (work.resource.resourceAmounts[matIndex] > materials[work.resource.resourceTypes[matIndex]])
                {
                    GUI.color = Color.gray;
                    break;
                }
            }

            // When the run's first entry has a unit assigned, a translucent black box is drawn
            // with a progress texture over it. The ?? applies to the whole product 206 *
            // workPercent, so a null percent draws width 0, and 0.5 draws 103 pixels.
            if (work.unit != null)
            {
                GUI.color = new Vector4(0, 0, 0, 0.6f);
                GUI.Box(new Rect(10, 10 + spot * 36, 210, 24), string.Empty, selectedBoxStyle);
                GUI.color = Color.white;
                GUI.DrawTexture(new Rect(12, 12 + spot * 36, 206 * work.unit.workPercent ?? 0, 20), progress, ScaleMode.ScaleAndCrop);
            }
            // After the inner loop, index points at the run's last entry, so the tile and
            // amountCrafted here come from that entry while the name comes from work.
            GUI.DrawTexture(new Rect(10, 4 + spot * 36, 64, 64), AManager<CraftingManager>.getInstance().craftingQue[index].resource.tile);
            string craftName = work.resource.resourceName;
            // The suffix is added when the run holds several entries or when one craft yields
            // something other than 1. For example, 3 entries yielding 2 each show "x6".
            if (amount > 1 || AManager<CraftingManager>.getInstance().craftingQue[index].resource.amountCrafted != 1)
            {
                craftName += " x" + (amount * AManager<CraftingManager>.getInstance().craftingQue[index].resource.amountCrafted);
            }
            GUI.Label(new Rect(54, 14 + spot * 36, 240, 24), craftName, textStyle);
            // GUI.color is reset so the row's tint does not carry into the next row or into the
            // panes drawn later.
            GUI.color = Color.white;
            ++spot;
        }
        // Saves the grouped row count for the next call's scroll height.
        totalQueue = spot;
        GUI.EndScrollView();

        //Bottom Right Window - Queue Item Interaction
        if (queuePosIndex > -1)
        {
            // Each action below first walks back from queuePosIndex to the start of its run,
            // because the stored index may sit inside a run. Without Left Shift held, the whole
            // run is moved or removed; with it, only one entry.
            CraftingManager cManager = AManager<CraftingManager>.getInstance();
            Rect bottomRect = new Rect(queuRect.xMin, rect.yMin + 330, queuRect.width, 184);
            GUI.Box(bottomRect, "Crafting Queue, Position " + (queuePosIndex + 1), windowStyle);
            //Move Up One
            if (GUI.Button(new Rect(bottomRect.xMin + 32, bottomRect.yMin + 40, bottomRect.width - 64, 24), "Move Up", buttonStyle))
            {
                int queISelected = queuePosIndex;
                int queINew = 0;
                int move = 1;

                // The walk steps back while the previous entry has the same resourceIndex, leaving
                // queISelected at the run start.
                int resPos = cManager.craftingQue[queISelected].resource.resourceIndex;
                while (true)
                {
                    if (queISelected == 0)
                    {
                        break;
                    }
                    queISelected--;

                    if (cManager.craftingQue[queISelected].resource.resourceIndex != resPos)
                    {
                        queISelected++;
                        break;
                    }
                }
                // Without Left Shift, move becomes the run length, found by scanning forward to
                // the first entry of another type or to the end of the queue.
                if (!Input.GetKey(KeyCode.LeftShift))
                {
                    int moveRel = cManager.craftingQue[queISelected].resource.resourceIndex;
                    int xIndex = queISelected;
                    while (true)
                    {
                        if (++xIndex >= cManager.craftingQue.Count)
                            break;
                        if (cManager.craftingQue[xIndex].resource.resourceIndex != moveRel)
                            break;
                    }
                    move = xIndex - queISelected;
                }
                // The target is the start of the run just before this one. For example, types A,
                // A, B, B, B with index 3 selected give start 2, move 3 and target 0, so Shift(2,
                // 0, 3) is requested. A run already at the top keeps target 0, which equals its
                // start.
                if (queISelected > 0)
                { 
                    queINew = queISelected - 1;
                    int resType = cManager.craftingQue[queINew].resource.resourceIndex;
                    while (true)
                    {
                        if (queINew == 0)
                        {
                            break;
                        }
                        queINew--;
                        if (cManager.craftingQue[queINew].resource.resourceIndex != resType)
                        {
                            queINew++;
                            break;
                        }
                    }
                }
                cManager.craftingQue.Shift(queISelected, queINew, move);
                // The selection is set to the target index passed to Shift.
                queuePosIndex = queINew;
            }

            //Move Down One
            if (GUI.Button(new Rect(bottomRect.xMin + 32, bottomRect.yMin + 70, bottomRect.width - 64, 24), "Move Down", buttonStyle))
            {
                int queISelected = queuePosIndex;
                int queINew = 0;
                int amount = 1;

                // Uses the same run-start and run-length scans as Move Up; amount ends up as the
                // run length.
                int resPos = cManager.craftingQue[queISelected].resource.resourceIndex;
                while (true)
                {
                    if (queISelected == 0)
                    {
                        break;
                    }
                    queISelected--;

                    if (cManager.craftingQue[queISelected].resource.resourceIndex != resPos)
                    {
                        queISelected++;
                        break;
                    }
                }

                int resType = cManager.craftingQue[queISelected].resource.resourceIndex;
                int xIndex = queISelected;
                while (true)
                {
                    if (++xIndex >= cManager.craftingQue.Count)
                        break;
                    if (cManager.craftingQue[xIndex].resource.resourceIndex != resType)
                        break;
                }
                amount = xIndex - queISelected;
                // The target starts at the next run's first index, clamped to the last index, then
                // walks to one past that run's end, and amount is subtracted. For example, types
                // A, A, B, B, B with index 0 give amount 2, a walk to 5 and target 3, so Shift(0,
                // 3, 2) is requested. For the last run, the clamp makes the target equal the
                // start.
                queINew = queISelected + amount;
                if (queINew >= cManager.craftingQue.Count)
                    queINew = cManager.craftingQue.Count - 1;

                int resTypeNew = cManager.craftingQue[queINew].resource.resourceIndex;
                while (true)
                {
                    if (++queINew >= cManager.craftingQue.Count)
                    {
                        break;
                    }
                    if (cManager.craftingQue[queINew].resource.resourceIndex != resTypeNew)
                    {
                        break;
                    }
                }
                // With Left Shift, amount becomes 1 after the walk, so the target is the last
                // index of the next run; in the example above, Shift(0, 4, 1) is requested.
                if (Input.GetKey(KeyCode.LeftShift))
                    amount = 1;
                queINew -= amount;
                cManager.craftingQue.Shift(queISelected, queINew, amount);
                queuePosIndex = queINew;
            }
            //Move to front
            if (GUI.Button(new Rect(bottomRect.xMin + 32, bottomRect.yMin + 100, bottomRect.width - 64, 24), "Move To Top", buttonStyle))
            {
                int queISelected = queuePosIndex;
                int move = 1;

                // Finds the run start and, without Left Shift, the run length, then requests a
                // Shift of that block to index 0 and selects index 0.
                int resPos = cManager.craftingQue[queISelected].resource.resourceIndex;
                while (true)
                {
                    if (queISelected == 0)
                    {
                        break;
                    }
                    queISelected--;

                    if (cManager.craftingQue[queISelected].resource.resourceIndex != resPos)
                    {
                        queISelected++;
                        break;
                    }
                }
                    
                if (!Input.GetKey(KeyCode.LeftShift))
                {
                    int moveRel = cManager.craftingQue[queISelected].resource.resourceIndex;
                    int xIndex = queISelected;
                    while (true)
                    {
                        if (++xIndex >= cManager.craftingQue.Count)
                            break;
                        if (cManager.craftingQue[xIndex].resource.resourceIndex != moveRel)
                            break;
                    }
                    move = xIndex - queISelected;
                }
                cManager.craftingQue.Shift(queISelected, 0, move);
                queuePosIndex = 0;
            }
            //Remove
            if (GUI.Button(new Rect(bottomRect.xMin + 32, bottomRect.yMin + 140, bottomRect.width - 64, 24), "Remove from Queue", buttonStyle))
            {
                int queISelected = queuePosIndex;
                int amount = 1;

                // Finds the run start; without Left Shift, amount becomes the run length,
                // otherwise one entry is removed.
                int resPos = cManager.craftingQue[queISelected].resource.resourceIndex;
                while (true)
                {
                    if (queISelected == 0)
                    {
                        break;
                    }
                    queISelected--;

                    if (cManager.craftingQue[queISelected].resource.resourceIndex != resPos)
                    {
                        queISelected++;
                        break;
                    }
                }
                    
                if (!Input.GetKey(KeyCode.LeftShift))
                {
                    int resType = cManager.craftingQue[queISelected].resource.resourceIndex;
                    int xIndex = queISelected;
                    while (true)
                    {
                        if (++xIndex >= cManager.craftingQue.Count)
                            break;
                        if (cManager.craftingQue[xIndex].resource.resourceIndex != resType)
                        {
                            break;
                        }
                    }
                    amount = xIndex - queISelected;
                }
                // RemoveRange drops amount entries starting at the run start.
                cManager.craftingQue.RemoveRange(queISelected, amount);
                // queuePosIndex is left unchanged unless it now lies past the end, so it points at
                // whatever entry moved into that slot. For example, removing the A run from A, A,
                // B with index 1 selected leaves one entry, so the selection clears.
                if (queuePosIndex >= cManager.craftingQue.Count)
                    queuePosIndex = -1;
            }
        }

        //If left mouse button pressed and mouse not in this gui, stop crafing
        if (Input.GetMouseButtonDown(0) && !rect.Contains(Event.current.mousePosition))
        {
            // A left press outside the main window clears both selections and hides the crafting
            // window. The press is read from Input, so it is seen on every GUI event in the frame
            // where the button went down.
            resPosIndex = -1;
            queuePosIndex = -1;

            showCrafting = false;
        }
    }
}
