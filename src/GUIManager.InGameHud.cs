/*
 * Draws the in-game heads-up display with Unity's immediate-mode GUI and loads save-game summaries
 * from a text file. InGameGUI is the entry point for each GUI pass. It checks for game over and
 * draws a work bar and frame for the selected playable entity. It then opens the windows whose
 * shared flags are set, followed by the speed buttons, the storage panel, any pending tooltip, and
 * the crafting or main menus. Tooltips travel as slash-separated strings in GUI.tooltip, which
 * ParseToolTip splits and routes on the first field. The text helpers outline text in black and
 * leave GUI.color white, which callers rely on.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;


public partial class GUIManager : AManager<GUIManager> {
    /// <summary>
    /// Reads saves/saves.sav: the first line holds the entry count, and each following line adds
    /// one field to each of five parallel lists, so index i refers to the same save in all of them.
    /// The lists are not cleared first, so a second call appends another copy of every entry. A
    /// missing file or a non-numeric count line throws before anything is added.
    /// </summary>
    public void GetLoadGameData() {
        var sr = File.OpenText("saves/saves.sav");
        //Data about save games
        numberOfLoadGames = int.Parse(sr.ReadLine());
        for(int i=0; i < numberOfLoadGames; i++) {
            // For a line "A/3/5/x/y", the five fields go to the names, days, units, last-play and
            // world-size lists in that order. A line with fewer than five fields throws
            // IndexOutOfRangeException after its earlier fields were already added.
            var par = sr.ReadLine().Split('/');
            loadSettlementNames.Add(par[0]);
            loadDayCounters.Add(par[1]);
            loadUnitCounters.Add(par[2]);
            loadLastPlays.Add(par[3]);
            loadWorldSizes.Add(par[4]);
        }
    
        sr.Close();
    }

    /// <summary>
    /// Runs once per GUI pass. Windows are drawn in the order of the calls below, so later ones
    /// (tooltip, menus) appear on top of earlier ones.
    /// </summary>
    public void InGameGUI() {
        // Called before gameOver is tested, so anything it changes this pass affects both the
        // game-over menu here and the MainMenus guard at the end.
        AManager<UnitManager>.getInstance().CheckForGameOver();
        if(gameOver)
            GameOverMenu();

        // Only a selection that is an APlayableEntity gets a work bar and entity frame. Other
        // selected objects are ignored by this method.
        var o = AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().selectedObject;
        //Entity Bar GUI
        if(o !=null && o is APlayableEntity) {
            var e = (APlayableEntity) o;
            // The target is 0.6 world units above the entity. x and y are 0..1 viewport fractions
            // measured from the bottom-left, and z is the distance in front of the camera.
            var point = Camera.mainCamera.WorldToViewportPoint(e.transform.position+new Vector3(0f, 0.6f, 0f));
            if(e.workPercent!=null) {
                // The bar is hidden when the entity is closer than 1.5 or farther than 11 units,
                // even if it is on screen.
                if(point.z >= 1.5 && point.z <= 11) {
                    // Screen.height - Screen.height*y flips the bottom-up viewport y into top-down
                    // GUI space. Example on 1000x800 with point (0.5, 0.25): the frame sits at
                    // (463, 600) and is 74x14. The fill starts 2px inside at (465, 602), and
                    // workPercent 0.5 gives it a width of 35.
                    GUI.DrawTexture(new Rect(Screen.width*point.x-37f, Screen.height-Screen.height*point.y, 74f, 14f), progressBar);
                    GUI.DrawTexture(new Rect(Screen.width*point.x-35f, Screen.height-Screen.height*point.y+2f, 70f*e.workPercent.Value, 10f), progress, ScaleMode.ScaleAndCrop);
                }
            }
            EntityFrameGUI(e);
        }
        //Pause Interaction with Game World
        if(new Rect(Screen.width/2-topButtonWidth*topTotal/2-topXSpacing, topStartY, topTotal*topButtonWidth+(topTotal-1)*topXSpacing, topButtonHeight).Contains(Event.current.mousePosition)) {
            mouseInGUI = true;
        }
        //Migrant Menu
        if(migrant!=null)
            Migrant(migrant);
        // The rename view wins whenever showUnitRename is set, even with no unit. With no unit and
        // no rename, the rename flag and both sleep drop-box flags are reset so the next unit
        // opens clean.
        if(unit!=null && !showUnitRename) {
            ShowUnitMenu();
        } else if(showUnitRename) {
            UnitRename();
        } else if(unit==null) {
            showUnitRename=false;
            sleepDropBox=false;
            sleepDropBox2=false;
        }
        if(tradeWindow) {
            TradeWindow();
        }
        if(adventureStorage!=null) {
            ShowAdventurerInventory();
        }
        if(showDesign) {
            DesignMenu();
        } 
        if(showStructures) {
            StructuresMenu();
        }
        // escapeMenu uses -1 as closed. Any value of 0 or more shows the escape menu.
        if(escapeMenu>-1) {
            EscapeMenu();
        }
        ChatBox();
        
        DrawTextLeft(new Rect(10, 6, 300, 24), "Day "+day+",   "+timeOfDay);
       
        // The watched-resources list is drawn only when something is watched and materials is
        // non-empty.
        if(watchedResources.Count>0 && materials.Length>0) {
            WatchResources();
        } 
        GameSpeedGUI();
        StorageCapGUI();
        // GUI.tooltip is filled by controls drawn earlier in this pass, so the tooltip must be
        // parsed after them. Drawing it late also keeps it above those windows.
        if(GUI.tooltip!=string.Empty) {
            ParseToolTip();
        }
        // The crafting menu replaces the main menus. Once the game is over, the main menus are not
        // drawn at all.
        if(showCrafting) {
            CraftingMenu2();
        } else {
            if(!gameOver)
                MainMenus();
        }
    }
    /// <summary>
    /// A draggable storage panel. Expanded it is 240x228 with one row per storage category;
    /// collapsed it is only its 24px title bar. Its position persists in storageWindowPosition
    /// between passes.
    /// </summary>
    public void StorageCapGUI() {
        Rect storageRect = new Rect();
        if(showStorage) {
            storageRect = new Rect(storageWindowPosition.x, storageWindowPosition.y, 240f, 228f);
            // The extra background box is drawn only while option flag 10 is off. The tooltip
            // panel uses the same check.
            if(!AManager<Options>.getInstance().toggleOptions[10])
                GUI.Box(storageRect, string.Empty, boxBGStyle);
            GUI.Box(storageRect, "Storage Capacity  ", windowStyle);
            DrawTextLeft(new Rect(storageRect.xMin+8f, storageRect.yMin+26f, 200f, 24f), "Tools");
            DrawTextLeft(new Rect(storageRect.xMin+8f, storageRect.yMin+26f+22f, 200f, 24f), "Armor");
            DrawTextLeft(new Rect(storageRect.xMin+8f, storageRect.yMin+26f+44f, 200f, 24f), "Weapons");
            DrawTextLeft(new Rect(storageRect.xMin+8f, storageRect.yMin+26f+66f, 200f, 24f), "Food & Seeds");
            DrawTextLeft(new Rect(storageRect.xMin+8f, storageRect.yMin+26f+88f, 200f, 24f), "Wheat");
            DrawTextLeft(new Rect(storageRect.xMin+8f, storageRect.yMin+26f+110f, 200f, 24f), "Misc. Supplies");
            DrawTextLeft(new Rect(storageRect.xMin+8f, storageRect.yMin+26f+132f, 200f, 24f), "Building");
            DrawTextLeft(new Rect(storageRect.xMin+8f, storageRect.yMin+26f+154f, 200f, 24f), "Wood");
            DrawTextLeft(new Rect(storageRect.xMin+8f, storageRect.yMin+26f+176f, 200f, 24f), "Mining");
            // Maps each displayed row to its storage category index. Row i is drawn at y offset
            // 26+22i, so this order must match the labels above.
            var storageOrder = new List<int>();
		storageOrder.Add(8);//Tool
            storageOrder.Add(7);//Armor
            storageOrder.Add(6);//Weapon
            storageOrder.Add(1);//Food & Seeds
            storageOrder.Add(5);//wheat
            storageOrder.Add(9);//Misc Supplies
            storageOrder.Add(2);//building
            storageOrder.Add(4);//wood
            storageOrder.Add(3);//mining
            for(int i=0; i< storageOrder.Count; i++) {
                float current =  AManager<ResourceManager>.getInstance().currentStored[storageOrder[i]];
                float cap =  AManager<CraftingManager>.getInstance().GetStorageCap(storageOrder[i]);
                // Colour thresholds, shown with a cap of 200: 191 is red (over 190), 160 is yellow
                // (over 150), and 150 stays at the current colour, which is white after the reset
                // at the end of the previous row.
                if(current>cap*0.95) {
   		    GUI.color = Color.red;
                } else if(current>cap*0.75) {
		    GUI.color = Color.yellow;
                }
                DrawTextRight(new Rect(storageRect.xMin+8f, storageRect.yMin+26f+i*22, storageRect.width-16f,24f), current+"/"+cap, GUI.color);
                GUI.color = Color.white;
            }
            // The minimize button sits in the top-right corner of the title bar and collapses the
            // panel from the next pass.
            if(GUI.Button(new Rect(storageRect.xMax-22f, storageRect.yMin+3f, 20f, 18f), string.Empty, minimizeButtonStyle)) {
                showStorage = false;
            }
        } else {
            storageRect = new Rect(storageWindowPosition.x, storageWindowPosition.y, 240f, 24f);
            if(!AManager<Options>.getInstance().toggleOptions[10])
                GUI.Box(storageRect, string.Empty, boxBGStyle);
            GUI.Box(storageRect, string.Empty, boxStyle);
            GUI.Box(storageRect, "Storage Capacity  ", boxStyle);
            if(GUI.Button(new Rect(storageRect.xMax-22f, storageRect.yMin+3f, 20f, 18f), string.Empty, maximizeButtonStyle)) {
                showStorage = true;
            }
        }
        // A press inside the 24px title strip records the cursor's offset from the window origin.
        // Dragging then keeps that same point under the cursor instead of snapping the corner to
        // it.
        if(Input.GetMouseButtonDown(0)) {
            if(new Rect(storageRect.xMin, storageRect.yMin, storageRect.width, 24f).Contains(Event.current.mousePosition)) {
                storageWindowClickPosition = new Vector2(Event.current.mousePosition.x-storageWindowPosition.x, Event.current.mousePosition.y-storageWindowPosition.y);
                draggingStorageWindow=true;
            }
        }
        // Releasing the button, or never having started on the title strip, ends or prevents a
        // drag.
        if(Input.GetMouseButton(0) && draggingStorageWindow) {
            storageWindowPosition = Event.current.mousePosition-storageWindowClickPosition;
        } else {
            draggingStorageWindow = false;
        }
        if(storageRect.Contains(Event.current.mousePosition)) {
            // Marks the cursor as over the GUI so the rest of the game can tell it is not over the
            // world.
            mouseInGUI = true;
        }
        //Clamping
        storageWindowPosition.x = Mathf.Clamp(storageWindowPosition.x, 2f, Screen.width-storageRect.width-2f);
        storageWindowPosition.y = Mathf.Clamp(storageWindowPosition.y, 2f, Screen.height-storageRect.height-2f);
        
    }

    /// <summary>
    /// Four invisible buttons sit 28px apart from x 256 (pause, play, double, frame advance). The
    /// 128x16 strip texture drawn last shows their icons over them.
    /// </summary>
    public void GameSpeedGUI() {
        int xStart = 256;
        //Pause
        if(GUI.Button(new Rect(xStart, 5f, 27f, 26f), string.Empty, blankButtonStyle)) {
            // The message is logged only when the game was not already paused, so repeated clicks
            // stay quiet. Time.timeScale and WorldManager.paused are always set together.
            if(Time.timeScale!=0)
                AddTextLine("Game Paused", null);
            Time.timeScale=0f;
            AManager<WorldManager>.getInstance().paused = true;
        }
        //Play
        if(GUI.Button(new Rect(xStart+28, 5f, 27f, 26f), string.Empty, blankButtonStyle)) {
            // Messages appear only on a real change: resuming from pause, or dropping from double
            // speed.
            if(Time.timeScale==0)
                AddTextLine("Game Resumed.", null);
            else if(Time.timeScale==2) {
                AddTextLine("Game Speed: Normal", null);
            }
            Time.timeScale=1f;
            AManager<WorldManager>.getInstance().paused = false;
        }
        //Double speed
        if(GUI.Button(new Rect(xStart+56, 5f, 27f, 26f), string.Empty, blankButtonStyle)) {
            if(Time.timeScale==0)
                AddTextLine("Game Resumed.", null);
            else if(Time.timeScale==1) {
                AddTextLine("Game Speed: Double", null);
            }
            Time.timeScale=2f;
            AManager<WorldManager>.getInstance().paused = false;
        }
        //Frame Advance
        if(GUI.Button(new Rect(xStart+84, 5f, 27f, 26f), string.Empty, blankButtonStyle)) {
            Time.timeScale=0;
            AManager<WorldManager>.getInstance().paused = true;
            // Pauses and then starts TimeManager's AdvanceOneFrame coroutine. It runs on this
            // component, so it stops if this object is disabled.
            StartCoroutine(AManager<TimeManager>.getInstance().AdvanceOneFrame());
        }
        //slider
        if(Time.timeScale==0) {
            GUI.Box(new Rect(xStart, 5f, 27f, 26f), string.Empty, boxStyle);
            GUI.DrawTexture(new Rect(xStart-1f, 2f, 32f, 32f), gameSpeedSelector);
        } else if(Time.timeScale==1) {
            GUI.Box(new Rect(xStart+28, 5f, 27f, 26f), string.Empty, boxStyle);
            GUI.DrawTexture(new Rect(xStart+27f, 2f, 32f, 32f), gameSpeedSelector);
        } else {
            GUI.Box(new Rect(xStart+56, 5f, 27f, 26f), string.Empty, boxStyle);
            GUI.DrawTexture(new Rect(xStart+55f, 2f, 32f, 32f), gameSpeedSelector);
        }
        GUI.DrawTexture(new Rect(xStart-20, 10f, 128f, 16f), gameSpeedButtons);
    }

    /// <summary>
    /// Splits GUI.tooltip on '/' and routes on the first field. Any header not named below is
    /// parsed as an integer, so an unknown non-numeric header throws FormatException.
    /// </summary>
    public void ParseToolTip() {
        int requirement = 0;
        var par = GUI.tooltip.Split('/');
	
      	string header = par[0];
        //Priority Tooltip
        if(header=="mass") {
            // For example "mass/12.5" draws a small box reading "Mass: 12.5" next to the cursor.
            float mass = float.Parse(par[1]);
            Rect tooltipRect = new Rect(Event.current.mousePosition.x+16f, Event.current.mousePosition.y+12f, 88f, 24f);
            GUI.Box(tooltipRect, string.Empty, boxStyle);
            GUI.Label(new Rect(tooltipRect.xMin+6f, tooltipRect.yMin+4f, tooltipRect.width, 24f), "Mass: "+mass, textStyle);
        } else if(header=="buildstructure tooltip") {
            int type = int.Parse(par[1]);
            // par[1] indexes buildObjects, and the BuildStructure on that transform supplies the
            // name, crafter, costs and info text.
            Transform t = AManager<ResourceManager>.getInstance().buildObjects[type];
            Rect tooltipRect = new Rect(Event.current.mousePosition.x+16f, Event.current.mousePosition.y+12f, 486f, 140f);
            if(!AManager<Options>.getInstance().toggleOptions[10])
                GUI.Box(tooltipRect, string.Empty, boxBGStyle);
            GUI.Box(tooltipRect, string.Empty, windowStyle);
            GUI.Label(new Rect(tooltipRect.xMin+8f, tooltipRect.yMin+4f, tooltipRect.width, 24f), t.GetComponent<BuildStructure>().structureName, textStyle);
            requirement = 0;
            // Only the first listed crafter is shown. It turns gray when CheckProfession returns
            // false for it.
            if(!AManager<UnitManager>.getInstance().CheckProfession(t.GetComponent<BuildStructure>().crafters[0]))
            GUI.color = Color.gray;
            GUI.Label(new Rect(tooltipRect.xMin+8f, tooltipRect.yMax-24f, tooltipRect.width-16f, 24f), t.GetComponent<BuildStructure>().crafters[0], textStyle);
            GUI.color = Color.white;
            // Costs are laid out right-aligned, two per row, from the bottom up. i=0 is on the
            // bottom row at no shift, i=1 is on the bottom row shifted 160px left, and i=2 is one
            // row (24px) up with no shift. A cost turns gray when materials holds less than the
            // required amount.
            for(int i=0; i<t.GetComponent<BuildStructure>().resourceTypes.Length; i++) {
                if(materials[t.GetComponent<BuildStructure>().resourceTypes[i]]<t.GetComponent<BuildStructure>().resourceAmounts[i]) {
                    GUI.color = Color.gray;
                }
                string s = ""+t.GetComponent<BuildStructure>().resourceAmounts[i]+" "+AManager<ResourceManager>.getInstance().resourceObjects[t.GetComponent<BuildStructure>().resourceTypes[i]].GetComponent<Resource>().resourceName+" ("+AManager<ResourceManager>.getInstance().materials[t.GetComponent<BuildStructure>().resourceTypes[i]]+")";
                GUI.Label(new Rect(tooltipRect.xMin+8f-160*(i%2), tooltipRect.yMax-24f-24*(i/2), tooltipRect.width-16f, 24f), s, rightTextStyle);
                GUI.color = Color.white;
            }
            GUI.Label(new Rect(tooltipRect.xMin+8f, tooltipRect.yMin+28f, tooltipRect.width-16f, 72f), t.GetComponent<BuildStructure>().tooltipInfo, textStyle);
        } else if(header=="buildmaterial tooltip") {
            int type = int.Parse(par[1]);
            var r = AManager<ResourceManager>.getInstance().resourceObjects[type];
            // The height allows 32px for each resource, workshop tag and crafter. The loop then
            // removes 32px for every pair of equal tags: tags [A, B, A] count 3 and lose 32 once,
            // matching the two distinct tags listed below.
            int optionalHeight = ((r.GetComponent<Resource>().resourceTypes.Length+r.GetComponent<Resource>().workshopTags.Length+r.GetComponent<Resource>().crafters.Length)*32);
            //subtract duplicate workshops from list;
            for(int i=0; i<r.GetComponent<Resource>().workshopTags.Length; i++) {
                for(int j=0; j<i; j++) {
                    if(r.GetComponent<Resource>().workshopTags[i]==r.GetComponent<Resource>().workshopTags[j]) {
                        optionalHeight-=32;
                    }
                }
            }
            Rect tooltipRect = new Rect(Event.current.mousePosition.x+16f, Event.current.mousePosition.y+12f, 228f, 32+optionalHeight);
            GUI.Box(tooltipRect, string.Empty, boxStyle);
            GUI.Box(new Rect(tooltipRect.xMin, tooltipRect.yMin, tooltipRect.width, 24f), "Crafting Requirements:", boxStyle);
            requirement = 0;
            // Rows are stacked 28px apart, with requirement counting the rows already used.
            // Crafters come first, then a separator, then distinct workshop tags, then a
            // separator, then the resource costs.
            for(int i=0; i<r.GetComponent<Resource>().crafters.Length; i++) {
                GUI.Label(new Rect(tooltipRect.xMin, tooltipRect.yMin+28f+requirement*28, tooltipRect.width, 24f), r.GetComponent<Resource>().crafters[i],  centeredTextStyle);
                requirement++;
            }
            GUI.color = Color.black;
            // Two black underline labels 1px apart form one thicker separator line under the rows
            // so far.
            GUI.Label(new Rect(tooltipRect.xMin+12f, tooltipRect.yMin+requirement*28+5f, tooltipRect.width-24f, 24f), "___________________", centeredTextStyle);
            GUI.Label(new Rect(tooltipRect.xMin+12f, tooltipRect.yMin+requirement*28+6f, tooltipRect.width-24f, 24f), "___________________", centeredTextStyle);
            GUI.color = Color.white;
            // A tag is listed only if no earlier index holds the same tag, so each distinct tag
            // appears once, in order of first appearance.
            for(int i=0; i<r.GetComponent<Resource>().workshopTags.Length; i++) {
                bool matched = false;
                for(int j=0; j<i; j++) {
                    if(r.GetComponent<Resource>().workshopTags[i]==r.GetComponent<Resource>().workshopTags[j]) {
                        matched = true;
                    }
                }
                
                if(!matched) {
                    GUI.Label(new Rect(tooltipRect.xMin, tooltipRect.yMin+28f+requirement*28, tooltipRect.width, 24f), r.GetComponent<Resource>().workshopTags[i],  centeredTextStyle);
                    requirement++;
                }
            }
            GUI.color = Color.black;
            GUI.Label(new Rect(tooltipRect.xMin+12f, tooltipRect.yMin+requirement*28+5f, tooltipRect.width-24f, 24f), "___________________", centeredTextStyle);
            GUI.Label(new Rect(tooltipRect.xMin+12f, tooltipRect.yMin+requirement*28+6f, tooltipRect.width-24f, 24f), "___________________", centeredTextStyle);
            GUI.color = Color.white;
            for(int i=0; i<r.GetComponent<Resource>().resourceTypes.Length; i++) {
                GUI.Label(new Rect(tooltipRect.xMin+40f, tooltipRect.yMin+38f+requirement*28, 120f, 24f), AManager<ResourceManager>.getInstance().resourceObjects[r.GetComponent<Resource>().resourceTypes[i]].GetComponent<Resource>().resourceName, textStyle);
                // Each resource row shows the amount required, followed in parentheses by the
                // amount held in ResourceManager's materials.
                GUI.Label(new Rect(tooltipRect.xMin+150f, tooltipRect.yMin+38f+requirement*28, 100f, 24f), r.GetComponent<Resource>().resourceAmounts[i]+"   ("+AManager<ResourceManager>.getInstance().materials[r.GetComponent<Resource>().resourceTypes[i]]+")", textStyle);
                requirement++;
            }
        } else if(header=="unitname tooltip") {
            int type = int.Parse(par[1]);
            Rect tooltipRect = new Rect(Event.current.mousePosition.x+16f, Event.current.mousePosition.y+12f, 180f, 24f);
            // par[1] indexes playerUnits. The box shows that unit's profession level and
            // profession name.
            APlayableEntity pE=AManager<UnitManager>.getInstance().playerUnits[type];
            GUI.Box(tooltipRect, "Lv. "+pE.getProfession().getLevel()+" "+pE.getProfession().getProfessionName(), boxStyle);
        } else if(header=="profession tooltip") {
            // This panel is at a fixed, screen-centred position rather than at the cursor. Only
            // "Blacksmith" has text here; any other profession draws nothing.
            Rect tooltipRect = new Rect(Screen.width/2-234, 100, 468, 534);
            string type = par[1];
            if(type=="Blacksmith") {
                GUI.Label(new Rect(tooltipRect.xMin+8f, tooltipRect.yMin+350f, tooltipRect.width-16f, 200f), "The blacksmith provides, among other things, all of the weapons and armor used in the protection of the settlement which are all crafted from the raw ores he smelts in to useable ingots. The ability for a blacksmith to craft new and more advanced items is dependent on the level of difficulty in the items he chooses to craft. A blacksmithâ€™s tools consist of a hammer, stone forge, anvil and workbench, and his ability to bend and shape metals makes him an invaluable resource for the settlement.", centeredTextStyle);
            }
            
        } else if(header=="pixel lighting") {
            // The two lighting tooltips show fixed explanatory text with no fields read from the
            // tooltip string.
            Rect tooltipRect = new Rect(Event.current.mousePosition.x+16f, Event.current.mousePosition.y+12f, 228f, 116f);
            GUI.Box(tooltipRect, string.Empty, boxStyle);
            GUI.Label(new Rect(tooltipRect.xMin+4, tooltipRect.yMin+4f, tooltipRect.width-8, tooltipRect.height-8), "Per-Pixel lighting allows for advanced lighting functions such as dynamic shadows and SSAO.",  centeredTextStyle);
        } else if(header=="vertex lighting") {
            Rect tooltipRect = new Rect(Event.current.mousePosition.x+16f, Event.current.mousePosition.y+12f, 248f, 116f);
            GUI.Box(tooltipRect, string.Empty, boxStyle);
            GUI.Label(new Rect(tooltipRect.xMin+4, tooltipRect.yMin+4f, tooltipRect.width-8, tooltipRect.height-8), "Per-Vertex lighting is fast, but may cause seams when many light sources are present. Use this if you have an slower computer or old gfx card.",  centeredTextStyle);
        } else {
      	    // Fallback format: par[0] is a count used only for the height (32 + 32*count). The
      	    // first loop turns any field equal to -1 or -20 into a crafter row. The second loop
      	    // reads (id, amount) pairs starting at index 1, and ids 0, 1 and 2 become named rows.
      	    // Example "1/2/5": the height is 64, no crafter rows are added, and one "Wood Logs"
      	    // row shows 5 with materials[2] in parentheses.
      	    int cost = int.Parse(par[0]);
            Rect tooltipRect = new Rect(Event.current.mousePosition.x+16f, Event.current.mousePosition.y+12f, 228f, 32+cost*32);
            GUI.Box(tooltipRect, string.Empty, boxStyle);
            GUI.Box(new Rect(tooltipRect.xMin, tooltipRect.yMin, tooltipRect.width, 24f), "Crafting Requirements:", boxStyle);
            requirement = 0;
            for(int i=0; i<par.Length; i++) {
                int id = int.Parse(par[i]);
                if(id==-1) {
                    GUI.Label(new Rect(tooltipRect.xMin, tooltipRect.yMin+28f+requirement*28, tooltipRect.width, 24f), "Any Crafter",  centeredTextStyle);
                    requirement++;
                } else if(id==-20) {
                    GUI.Label(new Rect(tooltipRect.xMin, tooltipRect.yMin+28f+requirement*28, tooltipRect.width, 24f), "Woodworking Bench",  centeredTextStyle);
                    requirement++;
                }
            }
            GUI.color=Color.black;
            GUI.Label(new Rect(tooltipRect.xMin+12f, tooltipRect.yMin+requirement*28+5f, tooltipRect.width-24f, 24f), "___________________", centeredTextStyle);
            GUI.Label(new Rect(tooltipRect.xMin+12f, tooltipRect.yMin+requirement*28+6f, tooltipRect.width-24f, 24f), "___________________", centeredTextStyle);
            GUI.color=Color.white;
            for(int i=1; i<par.Length; i=i+2) {
                int id = int.Parse(par[i]);
                if(id==0) {
                    GUI.Label(new Rect(tooltipRect.xMin+50f, tooltipRect.yMin+38f+requirement*28, 120f, 24f), "Dirt", textStyle);
                    GUI.Label(new Rect(tooltipRect.xMin+160f, tooltipRect.yMin+38f+requirement*28, 100f, 24f), ""+int.Parse(par[i+1])+"   ("+materials[0]+")", textStyle);
                    requirement++;
                } else if(id==1) {
                    GUI.Label(new Rect(tooltipRect.xMin+50f, tooltipRect.yMin+38f+requirement*28, 120f, 24f), "Raw Stone", textStyle);
                    GUI.Label(new Rect(tooltipRect.xMin+160f, tooltipRect.yMin+38f+requirement*28, 100f, 24f), ""+int.Parse(par[i+1])+"   ("+materials[1]+")", textStyle);
                    requirement++;
                } else if(id==2) {
                    GUI.Label(new Rect(tooltipRect.xMin+50f, tooltipRect.yMin+38f+requirement*28, 120f, 24f), "Wood Logs", textStyle);
                    GUI.Label(new Rect(tooltipRect.xMin+160f, tooltipRect.yMin+38f+requirement*28, 100f, 24f), ""+int.Parse(par[i+1])+"   ("+materials[2]+")", textStyle);
                    requirement++;
                }
            }
        }
    }
    
    /// <summary>
    /// The plain overloads all draw in white and pass through to the versions that take a colour.
    /// </summary>
    public void DrawTextLeft(Rect location, string text) {
        DrawTextLeft(location, text, Color.white);
    }
    public void DrawLargeTextLeft(Rect location, string text) {
        DrawLargeTextLeft(location, text, Color.white);
    }
    public void DrawTextRight(Rect location, string text) {
        DrawTextRight(location, text, Color.white);
    }
    public void DrawLargeTextRight(Rect location, string text) {
        DrawLargeTextRight(location, text, Color.white);
    }
    public void DrawTextCentered(Rect location, string text) {
        DrawTextCentered(location, text, Color.white);

    }
    public void DrawLargeTextCentered(Rect location, string text) {
        DrawLargeTextCentered(location, text, Color.white);
    }
    /// <summary>
    /// Four black copies shifted 2px down, up, right and left form an outline, then the coloured
    /// text goes on top. GUI.color is reset to white afterwards so callers don't inherit the
    /// colour.
    /// </summary>
    public void DrawTextLeft(Rect location, string text, Color col) {
        GUI.color = Color.black;
        GUI.Label(new Rect(location.xMin, location.yMin+2, location.width, location.height+2), text, textStyle);
        GUI.Label(new Rect(location.xMin, location.yMin-2, location.width, location.height-2), text, textStyle);
        GUI.Label(new Rect(location.xMin+2, location.yMin, location.width, location.height), text, textStyle);
        GUI.Label(new Rect(location.xMin-2, location.yMin, location.width, location.height), text, textStyle);
        GUI.color = col;
        GUI.Label(location, text, textStyle);
        GUI.Label(location, text, textStyle);//semi-transparent;
        GUI.color = Color.white;
    }
    public void DrawLargeTextLeft(Rect location, string text, Color col) {
        GUI.color = Color.black;
        GUI.Label(new Rect(location.xMin, location.yMin+2, location.width, location.height+2), text, largeTextStyle);
        GUI.Label(new Rect(location.xMin, location.yMin-2, location.width, location.height-2), text, largeTextStyle);
        GUI.Label(new Rect(location.xMin+2, location.yMin, location.width, location.height), text, largeTextStyle);
        GUI.Label(new Rect(location.xMin-2, location.yMin, location.width, location.height), text, largeTextStyle);
        GUI.color = col;
        GUI.Label(location, text, largeTextStyle);
        GUI.Label(location, text, largeTextStyle);//semi-transparent;
        GUI.color = Color.white;
    }
    /// <summary>
    /// The text is right-aligned, so its horizontal outline copies are made by changing the width
    /// by ±2. That moves the right edge, which is what the text follows.
    /// </summary>
    public void DrawTextRight(Rect location, string text, Color col) {
        GUI.color = Color.black;
        GUI.Label(new Rect(location.xMin, location.yMin+2, location.width, location.height+2), text, rightTextStyle);
        GUI.Label(new Rect(location.xMin, location.yMin-2, location.width, location.height-2), text, rightTextStyle);
        GUI.Label(new Rect(location.xMin, location.yMin, location.width+2, location.height), text, rightTextStyle);
        GUI.Label(new Rect(location.xMin, location.yMin, location.width-2, location.height), text, rightTextStyle);
        GUI.color = col;
        GUI.Label(location, text, rightTextStyle);
        GUI.Label(location, text, rightTextStyle);//semi-transparent;
        GUI.color = Color.white;
    }
    public void DrawLargeTextRight(Rect location, string text, Color col) {
        GUI.color = Color.black;
        GUI.Label(new Rect(location.xMin, location.yMin+2, location.width, location.height+2), text, largeRightTextStyle);
        GUI.Label(new Rect(location.xMin, location.yMin-2, location.width, location.height-2), text, largeRightTextStyle);
        GUI.Label(new Rect(location.xMin, location.yMin, location.width+2, location.height), text, largeRightTextStyle);
        GUI.Label(new Rect(location.xMin, location.yMin, location.width-2, location.height), text, largeRightTextStyle);
        GUI.color = col;
        GUI.Label(location, text, largeRightTextStyle);
        GUI.Label(location, text, largeRightTextStyle);//semi-transparent;
        GUI.color = Color.white;
    }
    /// <summary>
    /// Same outline as the left-aligned version, but the up and down copies keep the original
    /// height so the centred text moves exactly 2px.
    /// </summary>
    public void DrawTextCentered(Rect location, string text, Color col) {
        GUI.color = Color.black;
        GUI.Label(new Rect(location.xMin, location.yMin+2, location.width, location.height), text, centeredTextStyle);
        GUI.Label(new Rect(location.xMin, location.yMin-2, location.width, location.height), text, centeredTextStyle);
        GUI.Label(new Rect(location.xMin+2, location.yMin, location.width, location.height), text, centeredTextStyle);
        GUI.Label(new Rect(location.xMin-2, location.yMin, location.width, location.height), text, centeredTextStyle);
        GUI.color = col;
        GUI.Label(location, text, centeredTextStyle);
        GUI.Label(location, text, centeredTextStyle);//semi-transparent;
        GUI.color = Color.white;
    }
}
