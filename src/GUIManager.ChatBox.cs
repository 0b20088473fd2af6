/*
 * Draws immediate-mode GUI panels for the GUIManager and keeps the notification text that one of
 * them shows. The material pickers list ResourceManager resources as 40-pixel rows. Clicking a row
 * writes a design type plus a crop index or build tile into the ControlPlayer on controllerObj,
 * starts designing and sets a chosen flag. ChatBox draws two pairs of parallel lists,
 * textLines/textLinkObjects and notificationLines/notificationObjects, which AddTextLine fills.
 * MerchantTrade rolls a random trade and, if the player's stock in the materials array covers it,
 * records it in four parallel lists and sets tradeWindow. The GUI methods use Unity's GUI calls,
 * so they must run during OnGUI, and scroll positions live in fields so they persist across
 * frames.
 */
using UnityEngine;

public partial class GUIManager : AManager<GUIManager>
{

    /// <summary>
    /// Redraws the crop list every GUI pass, one row per resource from index 32 up to 39.
    /// GUI.Button returns true only on the pass where the row is clicked, so the ControlPlayer
    /// calls run once per click.
    /// </summary>
    public void ChooseFarmType() 
    { 
        int j = 0;
 
        // The viewport sits 62 pixels (28 + 34) below dStart and is 160 pixels tall, so only about
        // four of the eight 40-pixel rows show at once and the rest are reached by scrolling.
        Rect rect = new Rect(dStart.x, dStart.y + 28 + 34, 236, 160);
        Rect normal = new Rect (0, 0, 200, 316); // Normal frame
        
        // The returned position is stored back into farmScrollPosition; without that the view
        // would snap back to the top on the next frame.
        farmScrollPosition = GUI.BeginScrollView(rect, farmScrollPosition, normal); // Begins farm window

        // The loop bound fixes the menu to eight crops. The resources at indices 32 to 39 are the
        // farmable ones, in the same order as cropType.
        for(int i = 32; i < 40; i++){ // Number of farms

            // 40 pixels per each option
                if(GUI.Button(new Rect(10, 4 + (j * 40), 206, 36), "", blankButtonStyle))
                {
                    controllerObj.GetComponent<ControlPlayer>().designType = eDesignType.FARM;
                    // The crop index is relative to the first farm resource, so resource 32 gives
                    // crop 0 and resource 35 gives crop 3.
                    controllerObj.GetComponent<ControlPlayer>().cropType = i-32;
                    controllerObj.GetComponent<ControlPlayer>().StartDesigning();
                    // The flag tells the rest of the GUIManager that a crop has been picked for
                    // this design.
                    this.farmTypeChosen = true;
                }
                // Each row has the same layout: a 36-pixel box and the resource's tile at x 12,
                // its name at x 58 and its stock at x 176. The text sits 10 pixels lower than the
                // row top so it is vertically centred in the 36-pixel button.
                GUI.Box(new Rect(12, 4 + (j * 40), 36, 36), "", boxStyle);
                GUI.DrawTexture(new Rect(12, 4 + (j * 40), 64, 64), AManager<ResourceManager>.getInstance().resourceObjects[i].GetComponent<Resource>().tile);
                GUI.Label(new Rect(58, 14 + (j * 40), 144, 24), AManager<ResourceManager>.getInstance().resourceObjects[i].GetComponent<Resource>().resourceName, textStyle);
                // The stock shown is the materials entry at the resource's own resourceIndex, not
                // at the loop index i.
                GUI.Label(new Rect(176, 14 + (j * 40), 100, 24), materials[AManager<ResourceManager>.getInstance().resourceObjects[i].GetComponent<Resource>().resourceIndex].ToString(), textStyle);
            
            // Add to vertical axis
            j++;
        }

        GUI.EndScrollView(); // Close scroll bar for farm
    }

    /// <summary>
    /// Builds the construction-material menu as a fixed sequence of index ranges and single
    /// entries. The shared counter j gives each entry the next 40-pixel row, whichever block it
    /// comes from. Every row sets BUILD mode and a buildTile, then starts designing.
    /// </summary>
    public void ChooseBuildMaterial()
    {
        int j = 0;
        tutorText = "Choose a building material.";
        // SPECIAL REQUIREMENT: YOU MUST ADD OVERWORLD OBJECTS TO THE BELOW TO SHOW IN THE MENU!
 
        Rect rect = new Rect(dStart.x, dStart.y + 28 + 34, 234, 200);
        // The content height must equal the row count times 40. The blocks below add up to
        // 3+2+1+6+1+1+1+1+2+1+4+1 = 24 rows. Adding or removing an entry means changing this 24,
        // or the last rows are cut off or blank space is left below them.
        Rect normal = new Rect (0, 0, 200, 24*40); // Normal frame
        
        // The scroll position is kept in buildScrollPosition, separate from the farm menu's, so
        // each menu remembers its own offset.
        buildScrollPosition = GUI.BeginScrollView(rect, buildScrollPosition, normal); // Begins build window

        // First block: resources 0, 1 and 2. Index 3 is skipped, because the next block starts at
        // 4.
        for(int i = 0; i < 3; i++){ // Number of natural
             // 40 pixels per each option
                if(GUI.Button(new Rect(10, 4 + (j * 40), 206, 36), "", blankButtonStyle))
                {
                    controllerObj.GetComponent<ControlPlayer>().designType = eDesignType.BUILD;
                    // The tile placed is the resource's block value, which can differ from its
                    // index in resourceObjects.
                    controllerObj.GetComponent<ControlPlayer>().buildTile = AManager<ResourceManager>.getInstance().resourceObjects[i].GetComponent<Resource>().block;
                    controllerObj.GetComponent<ControlPlayer>().StartDesigning();
                    this.buildTypeChosen = true;
                }
                GUI.Box(new Rect(12, 4 + (j * 40), 36, 36), "", boxStyle);
                GUI.DrawTexture(new Rect(12, 4 + (j * 40), 64, 64), AManager<ResourceManager>.getInstance().resourceObjects[i].GetComponent<Resource>().tile);
                GUI.Label(new Rect(58, 14 + (j * 40), 144, 24), AManager<ResourceManager>.getInstance().resourceObjects[i].GetComponent<Resource>().resourceName, textStyle);
                GUI.Label(new Rect(176, 14 + (j * 40), 100, 24), materials[AManager<ResourceManager>.getInstance().resourceObjects[i].GetComponent<Resource>().resourceIndex].ToString(), textStyle);
            // Add to vertical axis
            j++;
        }
        // Resources 4 and 5 follow directly under the first block, as rows 3 and 4.
        for(int i = 4; i < 6; i++){ // Number of natural
             // 40 pixels per each option
                if(GUI.Button(new Rect(10, 4 + (j * 40), 206, 36), "", blankButtonStyle))
                {
                    controllerObj.GetComponent<ControlPlayer>().designType = eDesignType.BUILD;
                    controllerObj.GetComponent<ControlPlayer>().buildTile = AManager<ResourceManager>.getInstance().resourceObjects[i].GetComponent<Resource>().block;
                    controllerObj.GetComponent<ControlPlayer>().StartDesigning();
                    this.buildTypeChosen = true;
                }
                GUI.Box(new Rect(12, 4 + (j * 40), 36, 36), "", boxStyle);
                GUI.DrawTexture(new Rect(12, 4 + (j * 40), 64, 64), AManager<ResourceManager>.getInstance().resourceObjects[i].GetComponent<Resource>().tile);
                GUI.Label(new Rect(58, 14 + (j * 40), 144, 24), AManager<ResourceManager>.getInstance().resourceObjects[i].GetComponent<Resource>().resourceName, textStyle);
                GUI.Label(new Rect(176, 14 + (j * 40), 100, 24), materials[AManager<ResourceManager>.getInstance().resourceObjects[i].GetComponent<Resource>().resourceIndex].ToString(), textStyle);
            // Add to vertical axis
            j++;
        }
        // A single entry for resource 133, placed as row 5 between the two ranges.
        int g = 133;
        if(GUI.Button(new Rect(10, 4 + (j * 40), 206, 36), "", blankButtonStyle))
        {
            controllerObj.GetComponent<ControlPlayer>().designType = eDesignType.BUILD;
            controllerObj.GetComponent<ControlPlayer>().buildTile = AManager<ResourceManager>.getInstance().resourceObjects[g].GetComponent<Resource>().block;
            controllerObj.GetComponent<ControlPlayer>().StartDesigning();
            this.buildTypeChosen = true;
        }
        GUI.Box(new Rect(12, 4 + (j * 40), 36, 36), "", boxStyle);
        GUI.DrawTexture(new Rect(12, 4 + (j * 40), 64, 64), AManager<ResourceManager>.getInstance().resourceObjects[g].GetComponent<Resource>().tile);
        GUI.Label(new Rect(58, 14 + (j * 40), 144, 24), AManager<ResourceManager>.getInstance().resourceObjects[g].GetComponent<Resource>().resourceName, textStyle);
        GUI.Label(new Rect(176, 14 + (j * 40), 100, 24), materials[AManager<ResourceManager>.getInstance().resourceObjects[g].GetComponent<Resource>().resourceIndex].ToString(), textStyle);
        // Single entries must advance j themselves, because there is no loop here to do it.
        j++;
        // Resources 44 to 49, six rows.
        for(int i = 44; i < 50; i++){ // Number of natural
            // 40 pixels per each option
                if(GUI.Button(new Rect(10, 4 + (j * 40), 206, 36), "", blankButtonStyle))
                {
                    controllerObj.GetComponent<ControlPlayer>().designType = eDesignType.BUILD;
                    controllerObj.GetComponent<ControlPlayer>().buildTile = AManager<ResourceManager>.getInstance().resourceObjects[i].GetComponent<Resource>().block;
                    controllerObj.GetComponent<ControlPlayer>().StartDesigning();
                    this.buildTypeChosen = true;
                }
                GUI.Box(new Rect(12, 4 + (j * 40), 36, 36), "", boxStyle);
                GUI.DrawTexture(new Rect(12, 4 + (j * 40), 64, 64), AManager<ResourceManager>.getInstance().resourceObjects[i].GetComponent<Resource>().tile);
                GUI.Label(new Rect(58, 14 + (j * 40), 144, 24), AManager<ResourceManager>.getInstance().resourceObjects[i].GetComponent<Resource>().resourceName, textStyle);
                GUI.Label(new Rect(176, 14 + (j * 40), 100, 24), materials[AManager<ResourceManager>.getInstance().resourceObjects[i].GetComponent<Resource>().resourceIndex].ToString(), textStyle);
            // Add to vertical axis
            j++;
        }

        // Single entry for resource 26, taking its block from the resource as the loops do.
        int h = 26;
        if(GUI.Button(new Rect(10, 4 + (j * 40), 206, 36), "", blankButtonStyle))
        {
            controllerObj.GetComponent<ControlPlayer>().designType = eDesignType.BUILD;
            controllerObj.GetComponent<ControlPlayer>().buildTile = AManager<ResourceManager>.getInstance().resourceObjects[h].GetComponent<Resource>().block;
            controllerObj.GetComponent<ControlPlayer>().StartDesigning();
            this.buildTypeChosen = true;
        }
        GUI.Box(new Rect(12, 4 + (j * 40), 36, 36), "", boxStyle);
        GUI.DrawTexture(new Rect(12, 4 + (j * 40), 64, 64), AManager<ResourceManager>.getInstance().resourceObjects[h].GetComponent<Resource>().tile);
        GUI.Label(new Rect(58, 14 + (j * 40), 144, 24), AManager<ResourceManager>.getInstance().resourceObjects[h].GetComponent<Resource>().resourceName, textStyle);
        GUI.Label(new Rect(176, 14 + (j * 40), 100, 24), materials[AManager<ResourceManager>.getInstance().resourceObjects[h].GetComponent<Resource>().resourceIndex].ToString(), textStyle);
        j++;
        // This row sets buildTile to the literal 22 and shows the tileWoodH texture. Its name and
        // stock come from resource 26, so it shares the label and count of the row above.
        if(GUI.Button(new Rect(10, 4 + (j * 40), 206, 36), "", blankButtonStyle))
        {
            controllerObj.GetComponent<ControlPlayer>().designType = eDesignType.BUILD;
            controllerObj.GetComponent<ControlPlayer>().buildTile = 22;
            controllerObj.GetComponent<ControlPlayer>().StartDesigning();
            this.buildTypeChosen = true;
        }
        GUI.Box(new Rect(12, 4 + (j * 40), 36, 36), "", boxStyle);
        GUI.DrawTexture(new Rect(12, 4 + (j * 40), 64, 64), this.tileWoodH);
        GUI.Label(new Rect(58, 14 + (j * 40), 144, 24), AManager<ResourceManager>.getInstance().resourceObjects[h].GetComponent<Resource>().resourceName, textStyle);
        GUI.Label(new Rect(176, 14 + (j * 40), 100, 24), materials[AManager<ResourceManager>.getInstance().resourceObjects[h].GetComponent<Resource>().resourceIndex].ToString(),textStyle);
        j++;

        // Single entry for resource 27, drawn with the resource's own tile.
        int i2 = 27;
        if(GUI.Button(new Rect(10, 4 + (j * 40), 206, 36), "", blankButtonStyle))
        {
            controllerObj.GetComponent<ControlPlayer>().designType = eDesignType.BUILD;
            controllerObj.GetComponent<ControlPlayer>().buildTile = AManager<ResourceManager>.getInstance().resourceObjects[i2].GetComponent<Resource>().block;
            controllerObj.GetComponent<ControlPlayer>().StartDesigning();
            this.buildTypeChosen = true;
        }
        GUI.Box(new Rect(12, 4 + (j * 40), 36, 36), "", boxStyle);
        GUI.DrawTexture(new Rect(12, 4 + (j * 40), 64, 64), AManager<ResourceManager>.getInstance().resourceObjects[i2].GetComponent<Resource>().tile);
        GUI.Label(new Rect(58, 14 + (j * 40), 144, 24), AManager<ResourceManager>.getInstance().resourceObjects[i2].GetComponent<Resource>().resourceName, textStyle);
        GUI.Label(new Rect(176, 14 + (j * 40), 100, 24), materials[AManager<ResourceManager>.getInstance().resourceObjects[i2].GetComponent<Resource>().resourceIndex].ToString(), textStyle);
        j++;
        // This row sets buildTile to the literal 27 and draws tileWood2H, but its name and stock
        // come from resource 27 as in the row above.
        if(GUI.Button(new Rect(10, 4 + (j * 40), 206, 36), "", blankButtonStyle))
        {
            controllerObj.GetComponent<ControlPlayer>().designType = eDesignType.BUILD;
            controllerObj.GetComponent<ControlPlayer>().buildTile = 27;
            controllerObj.GetComponent<ControlPlayer>().StartDesigning();
            this.buildTypeChosen = true;
        }
        GUI.Box(new Rect(12, 4 + (j * 40), 36, 36), "", boxStyle);
        GUI.DrawTexture(new Rect(12, 4 + (j * 40), 64, 64), this.tileWood2H);
        GUI.Label(new Rect(58, 14 + (j * 40), 144, 24), AManager<ResourceManager>.getInstance().resourceObjects[i2].GetComponent<Resource>().resourceName, textStyle);
        GUI.Label(new Rect(176, 14 + (j * 40), 100, 24), materials[AManager<ResourceManager>.getInstance().resourceObjects[i2].GetComponent<Resource>().resourceIndex].ToString(), textStyle);
        j++;

        // Resources 24 and 25, two rows.
        for(int i = 24; i < 26; i++){
             // 40 pixels per each option
                if(GUI.Button(new Rect(10, 4 + (j * 40), 206, 36), "", blankButtonStyle))
                {
                    controllerObj.GetComponent<ControlPlayer>().designType = eDesignType.BUILD;
                    controllerObj.GetComponent<ControlPlayer>().buildTile = AManager<ResourceManager>.getInstance().resourceObjects[i].GetComponent<Resource>().block;
                    controllerObj.GetComponent<ControlPlayer>().StartDesigning();
                    this.buildTypeChosen = true;
                }
                GUI.Box(new Rect(12, 4 + (j * 40), 36, 36), "", boxStyle);
                GUI.DrawTexture(new Rect(12, 4 + (j * 40), 64, 64), AManager<ResourceManager>.getInstance().resourceObjects[i].GetComponent<Resource>().tile);
                GUI.Label(new Rect(58, 14 + (j * 40), 144, 24), AManager<ResourceManager>.getInstance().resourceObjects[i].GetComponent<Resource>().resourceName, textStyle);
                GUI.Label(new Rect(176, 14 + (j * 40), 100, 24), materials[AManager<ResourceManager>.getInstance().resourceObjects[i].GetComponent<Resource>().resourceIndex].ToString(), textStyle);
            // Add to vertical axis
            j++;
        }
        // Single entry for resource 30.
        int g1 = 30;
        if(GUI.Button(new Rect(10, 4 + (j * 40), 206, 36), "", blankButtonStyle))
        {
            controllerObj.GetComponent<ControlPlayer>().designType = eDesignType.BUILD;
            controllerObj.GetComponent<ControlPlayer>().buildTile = AManager<ResourceManager>.getInstance().resourceObjects[g1].GetComponent<Resource>().block;
            controllerObj.GetComponent<ControlPlayer>().StartDesigning();
            this.buildTypeChosen = true;
        }
        GUI.Box(new Rect(12, 4 + (j * 40), 36, 36), "", boxStyle);
        GUI.DrawTexture(new Rect(12, 4 + (j * 40), 64, 64), AManager<ResourceManager>.getInstance().resourceObjects[g1].GetComponent<Resource>().tile);
        GUI.Label(new Rect(58, 14 + (j * 40), 144, 24), AManager<ResourceManager>.getInstance().resourceObjects[g1].GetComponent<Resource>().resourceName, textStyle);
        GUI.Label(new Rect(176, 14 + (j * 40), 100, 24), materials[AManager<ResourceManager>.getInstance().resourceObjects[g1].GetComponent<Resource>().resourceIndex].ToString(), textStyle);
        j++;
        // Resources 50 to 53, four rows.
        for(int i = 50; i < 54; i++){ // Number of natural
                if(GUI.Button(new Rect(10, 4 + (j * 40), 206, 36), "", blankButtonStyle))
                {
                    controllerObj.GetComponent<ControlPlayer>().designType = eDesignType.BUILD;
                    controllerObj.GetComponent<ControlPlayer>().buildTile = AManager<ResourceManager>.getInstance().resourceObjects[i].GetComponent<Resource>().block;
                    controllerObj.GetComponent<ControlPlayer>().StartDesigning();
                    this.buildTypeChosen = true;
                }
                GUI.Box(new Rect(12, 4 + (j * 40), 36, 36), "", boxStyle);
                GUI.DrawTexture(new Rect(12, 4 + (j * 40), 64, 64), AManager<ResourceManager>.getInstance().resourceObjects[i].GetComponent<Resource>().tile);
                GUI.Label(new Rect(58, 14 + (j * 40), 144, 24), AManager<ResourceManager>.getInstance().resourceObjects[i].GetComponent<Resource>().resourceName, textStyle);
                GUI.Label(new Rect(176, 14 + (j * 40), 100, 24), materials[AManager<ResourceManager>.getInstance().resourceObjects[i].GetComponent<Resource>().resourceIndex].ToString(), textStyle);
            // Add to vertical axis
            j++;
        }
        // Resource 127 is the twenty-fourth and last row, the one the content height of 24*40 is
        // sized for.
        int g2 = 127;
        if(GUI.Button(new Rect(10, 4 + (j * 40), 206, 36), "", blankButtonStyle))
        {
            controllerObj.GetComponent<ControlPlayer>().designType = eDesignType.BUILD;
            controllerObj.GetComponent<ControlPlayer>().buildTile = AManager<ResourceManager>.getInstance().resourceObjects[g2].GetComponent<Resource>().block;
            controllerObj.GetComponent<ControlPlayer>().StartDesigning();
            this.buildTypeChosen = true;
        }
        GUI.Box(new Rect(12, 4 + (j * 40), 36, 36), "", boxStyle);
        GUI.DrawTexture(new Rect(12, 4 + (j * 40), 64, 64), AManager<ResourceManager>.getInstance().resourceObjects[g2].GetComponent<Resource>().tile);
        GUI.Label(new Rect(58, 14 + (j * 40), 144, 24), AManager<ResourceManager>.getInstance().resourceObjects[g2].GetComponent<Resource>().resourceName, textStyle);
        GUI.Label(new Rect(176, 14 + (j * 40), 100, 24), materials[AManager<ResourceManager>.getInstance().resourceObjects[g2].GetComponent<Resource>().resourceIndex].ToString(), textStyle);
        j++;
        // Must pair with the BeginScrollView above, so that later GUI calls are no longer clipped
        // to the menu.
        GUI.EndScrollView(); 
        
    }

    /// <summary>
    /// Draws the resizable notification panel in the bottom-left corner. It lists the ordinary text
    /// lines first and the red notification lines after them, in one scrolling view. Rows are
    /// clickable: they can jump to a linked object, and a right click on a notification moves it
    /// into the ordinary lines.
    /// </summary>
    public void ChatBox()
    {
 
        // Row height in pixels, used both for placing rows and, through the cast, for part of the
        // content height.
        float offset = 20f;

        // The outer box is anchored to the bottom of the screen. When chatBoxHeight grows, the
        // panel extends upward instead of off screen.
        Rect chat = new Rect(4, Screen.height - chatBoxHeight - 32, chatBoxWidth + 12, chatBoxHeight + 30); // Position of GUI
        GUI.Box(chat, "         Notifications - Right Click to Remove Urgent Notifications", windowStyle);

        Rect inner = new Rect(12, Screen.height - chatBoxHeight - 8, chatBoxWidth, chatBoxHeight); // Size of slidable-on window
        // Content height is 20 pixels per row over both lists. With 10 text lines and 3
        // notifications it is 260, so anything taller than chatBoxHeight scrolls.
        Rect normal = new Rect (0, 0, 400, textLines.Count * 20 + notificationLines.Count * (int)offset); // Normal frame

 
        {
            // Each click of the first two title-bar buttons changes the height by 24 pixels. The
            // rects above were built from the old size, so a change shows on the next frame.
            if(GUI.Button(new Rect(chat.xMin + 2, chat.yMin + 4, 16, 16),"",blankButtonStyle))
            {
                chatBoxHeight += 24;
            }
            if(GUI.Button(new Rect(chat.xMin + 23, chat.yMin + 4, 16, 16),"",blankButtonStyle))
            {
                chatBoxHeight -= 24;
            }

            // RepeatButton returns true on every frame while it is held, so these width buttons
            // resize by 8 pixels per frame continuously rather than once per click.
            if(GUI.RepeatButton(new Rect(chat.xMin + 43, chat.yMin + 4, 16, 16),"",blankButtonStyle))
            {
                chatBoxWidth -= 8;
            }
            if(GUI.RepeatButton(new Rect(chat.xMin + 63, chat.yMin + 4, 16, 16),"",blankButtonStyle))
            {
                chatBoxWidth += 8;
            }
            // The size is clamped after the buttons act. The width floor of 552 is checked before
            // the cap of Screen.width - 32, so on a screen narrower than 584 pixels the cap wins.
            if(chatBoxWidth < 552)
            {
                chatBoxWidth = 552;
            }
            if(chatBoxWidth >= Screen.width - 32)
            {
                chatBoxWidth = Screen.width - 32;
            }
            // Height stays between 44 and 300. For example, clicking grow at 290 gives 314, which
            // is cut back to 300.
            if(chatBoxHeight> 300)
            {
                chatBoxHeight = 300;
            }
            if(chatBoxHeight< 44)
            {
                chatBoxHeight = 44;
            }
            
            // The FPS readout is drawn right-aligned on the title bar, using the FPSCounter
            // component on the same GameObject.
            DrawTextRight(new Rect(chat.xMin, chat.yMin + 2, chat.width - 4, 24), GetComponent<FPSCounter>().FPSText);
            // The arrow strip is drawn after the invisible buttons so that it shows where the four
            // buttons sit. It starts 24 pixels left of the box and covers the title bar's first
            // 104 pixels.
            GUI.DrawTexture(new Rect(chat.xMin - 24, chat.yMin + 4, 128, 16), arrowButtons);

            // The position field is kept across frames, and AddTextLine writes to it as well, so
            // new lines scroll the view to the bottom.
            chatScrollPosition = GUI.BeginScrollView(inner, chatScrollPosition, normal); // Begin sliding window


            //keep track of what position we are in with y
            int y = 0;

            for (int i = 0; i < textLines.Count; i++) // Check for strings, since strings are lines
            {
                // textLinkObjects is parallel to textLines, so index i is the same message. Only
                // linked lines get a clickable button, while every line still gets its text drawn.
                if(textLinkObjects[i] != null)
                {
                    if(GUI.Button(new Rect(0, y*offset, chatBoxWidth, offset), "", textlineStyle)){
                        controllerObj.GetComponent<ControlPlayer>().MoveToPosition(textLinkObjects[i].position);
                    }
                }
                DrawLargeTextLeft(new Rect(0, y*offset, chatBoxWidth, offset), " " + this.textLines[i]);
                y++;
            }

            // Notification rows continue from the y reached by the text lines, so they always
            // appear below all ordinary lines.
            for (int i = 0; i < notificationLines.Count; i++) // Check for strings, since strings are lines
            {
                if(GUI.Button(new Rect(0, y*offset, chatBoxWidth, offset),"", notificationlineStyle)){
                 // Event.current.button tells which mouse button fired the click: 0 moves to the
                 // linked object if there is one, and 1 dismisses the notification.
                 if(Event.current.button == 0){
                    if(notificationObjects[i] != null)
                        controllerObj.GetComponent<ControlPlayer>().MoveToPosition(notificationObjects[i].position);
                    }
                    else if(Event.current.button == 1){
                        // Dismissing sends the message through AddTextLine as an ordinary line
                        // with its link kept, then removes index i from both parallel lists so
                        // they stay aligned.
                        AddTextLine(notificationLines[i], notificationObjects[i], false);
                        notificationLines.RemoveAt(i);
                        notificationObjects.RemoveAt(i);
                    }
                }
                // After a removal the list can be shorter than i + 1. The guard stops an
                // out-of-range read when the last notification was the one removed.
                if(notificationLines.Count > i)
                    DrawLargeTextLeft(new Rect(0, y*offset, chatBoxWidth, offset), " " + this.notificationLines[i], Color.red);
                y++;
            }
            GUI.EndScrollView(); // End window
        }
        // The flag is only ever set here, never cleared, so whatever resets mouseInGUI must do so
        // before each GUI pass.
        if (chat.Contains(Event.current.mousePosition))
        {
            mouseInGUI = true; // Keep track of the mouse
        }
    }
    /// <summary>
    /// Convenience overload that adds an unlinked ordinary line.
    /// </summary>
    public void AddTextLine(string newLine)
    { // Add a new line to the strings list
        AddTextLine(newLine, null, false);
    }

    /// <summary>
    /// Appends a message to the ordinary or the notification list, keeping each message aligned
    /// with its link in the parallel list.
    /// </summary>
    public void AddTextLine(string newLine, Transform linkObject, bool notification = false)
    { // Add a new line to the strings list
        if(!notification){
            // Ordinary lines are only compared with the newest line, so a repeat is dropped only
            // when it is consecutive. "A", "B", "A" keeps all three.
            if (textLines.Count > 0)
            { // No duplicate lines
                if (newLine == textLines[textLines.Count - 1])
                {
                    return;
                }
            }
            // The log holds at most 100 lines. Dropping the oldest from both lists together keeps
            // index i of textLines matched with index i of textLinkObjects.
            if (textLines.Count >= 100)
            {
                textLines.RemoveAt(0);
                textLinkObjects.RemoveAt(0);
            }
            textLines.Add(newLine);
            textLinkObjects.Add(linkObject);
        }
        else{
            // Notifications are checked against every existing entry, so the same text can never
            // be listed twice. This list has no size cap.
            if (notificationLines.Count > 0)
            { // No duplicate lines
                for(int i = 0; i < notificationLines.Count; i++){
                    if (newLine == notificationLines[i])
                    {
                        return;
                    }
                }
            }

            notificationLines.Add(newLine);
            notificationObjects.Add(linkObject);
        }
        // The large value pushes the scroll view to its bottom so the newest line is visible. A
        // duplicate returns earlier and leaves the scroll position alone.
        this.chatScrollPosition.y = 10000000; // Set position of slidebar for strings
 
    }
    /// <summary>
    /// Rolls one possible trade. If the player holds more than the asked price, the two resources
    /// and amounts are recorded in the Given/Taken lists and tradeWindow is opened. The trader
    /// gains 100 experience unless one of the early returns fires.
    /// </summary>
    public void MerchantTrade(APlayableEntity merchantObj, APlayableEntity traderObj){
        // The integer Random.Range excludes its upper bound, so chance is 0 to 15 and indexes the
        // sixteen buyables entries used here.
        int chance = Random.Range(0,16);

        // A rolled value already present in either trade list ends the attempt without a trade or
        // experience.
        if(tradeTypesTaken.Contains(chance)){
            return;
        }

        if(tradeTypesGiven.Contains(chance)){
            return;
        }

        // Each buyables entry packs resource index in x, unit price in y and an amount range in z
        // and w.
        int resource = (int)buyables[chance].x;
        // The float Random.Range is cast to int, which truncates, so the amount lands in the range
        // z to w.
        int resourceAmount = (int)Random.Range(buyables[chance].z, buyables[chance].w + 1);

        // Picks one of the first eleven sellables entries. Each entry's x is the resource the
        // player pays with and its y is that resource's unit price.
        int resource2 = Random.Range(0,11);
        int payment = (int)buyables[chance].y * resourceAmount;

        // Integer division truncates. A payment of 6 against a sell price of 10 gives 0 units.
        int payment2 = payment/(int)sellables[resource2].y;

        // Comparing the objects rather than the indices stops a trade of a resource for itself.
        if(AManager<ResourceManager>.getInstance().resourceObjects[resource] == AManager<ResourceManager>.getInstance().resourceObjects[(int)sellables[resource2].x]){
            return;
        }

        // Raises the amount until the payment buys at least one unit. With buy price 3, amount 2
        // and sell price 10, the amount climbs to 4, the payment reaches 12 and payment2 becomes
        // 1. The loop can only end if the buy price is positive.
        while(payment2 == 0){
            resourceAmount += 1;
            payment = (int)buyables[chance].y * resourceAmount;

            payment2 = payment/(int)sellables[resource2].y;
        }

        Debug.Log(payment);
        Debug.Log("trying to trade " + payment2 + " " + sellables[resource2].x + 
        " for " + resourceAmount + " " + resource);

        // The comparison is strict, so stock exactly equal to payment2 is not enough. The four
        // lists are appended together and must stay the same length.
        if(materials[(int)sellables[resource2].x] > payment2){
            tradeTypesGiven.Add((int)(sellables[resource2].x));
            tradeAmountsGiven.Add(payment2);

            tradeTypesTaken.Add(resource);
            tradeAmountsTaken.Add(resourceAmount);

            tradeWindow = true;
        }

        // Experience is added whether or not the stock check passed.
        traderObj.getProfession().AddExperience(100);
    }
 
}
