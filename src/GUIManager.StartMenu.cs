/*
 * Draws the start menu with Unity's immediate-mode GUI, choosing one screen per call from the
 * string in startMenu and changing that string when buttons are pressed, so the next call draws
 * the new screen. The new-game path runs through naming, an overwrite check, map size, a world-map
 * location pick, a preview of the generated map, wagon placement and a final start. Along that
 * path the chosen values go to the WorldManager, MapManager, ChunkManager and CraftingManager
 * instances reached through AManager. The Load, Video and Credits screens branch off Main and
 * return to it. Fields such as tempName, selectedBlock, mapSelectorObj, selectedRes,
 * loadgameScroll, creditsScrollPosition and mouseInGUI carry state from one call to the next.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public partial class GUIManager : AManager<GUIManager>
{
    /// <summary>
    /// Immediate-mode method: every call rebuilds the whole current screen, and a GUI.Button
    /// returns true only on the event in which it is clicked. Any state change made here takes
    /// effect on the next call.
    /// </summary>
    public void StartMenuGUI()
    {
        // Row counter for layouts that stack rows. Each screen that uses it resets it before
        // laying out its rows: 24 px rows on the location panel, 32 px rows in the resolution list
        // and 24 px rows in the credits.
        int currentLine = 0;

        // States are plain strings. A value that matches no branch draws nothing at all, so new
        // state names must match these literals exactly.
        if (startMenu == "Main")
        {
            // Centres the 1024-wide logo by starting it at half the screen width minus 512. For
            // example, a 1920-wide screen gives x = 448.
            GUI.DrawTexture(new Rect(Screen.width / 2 - 512, 52, 1024, 256), logo);

            // The menu buttons have empty labels. Their captions are drawn later by
            // DrawTextCentered, 8 px below each button top (button at 342, caption at 350), so the
            // captions land inside the 40 px buttons.
            if (GUI.Button(new Rect(Screen.width / 2 - 150, 342, 300, 40), string.Empty, buttonStyle))
            {
                startMenu = "New1";
                // Resets the name field so the naming screen always opens with the default text.
                tempName = "New Settlement";
            }
            if (GUI.Button(new Rect(Screen.width / 2 - 150, 392, 300, 40), string.Empty, buttonStyle))
            {
                startMenu = "Load";
                // Runs once, on the way into the Load screen, rather than on every repaint. The
                // Load branch then reads numberOfLoadGames and the load* arrays.
                GetLoadGameData();
            }
            if (GUI.Button(new Rect(Screen.width / 2 - 150, 442, 300, 40), string.Empty, buttonStyle))
            {
                startMenu = "Video";
                // A value of -1 tells the Video screen to find the entry matching the current
                // screen size on its first draw.
                selectedRes = -1;
            }
            if (GUI.Button(new Rect(Screen.width / 2 - 150, 492, 300, 40), string.Empty, buttonStyle))
            {
                startMenu = "Credits";
                // Restarts the credits from their starting offset every time they are opened.
                creditsScrollPosition = Vector2.zero;
            }
            if (GUI.Button(new Rect(Screen.width / 2 - 150, 592, 300, 40), string.Empty, buttonStyle))
            {
                // Application.Quit has no effect when running inside the Unity editor.
                Application.Quit();
            }

            // The captions are drawn after the buttons, so they render on top of them. The Exit
            // caption at 600 follows the one-slot gap left above the Exit button.
            DrawTextCentered(new Rect(0, 350, Screen.width, 24), "New Game");
            DrawTextCentered(new Rect(0, 400, Screen.width, 24), "Load Game");
            DrawTextCentered(new Rect(0, 450, Screen.width, 24), "Video");
            DrawTextCentered(new Rect(0, 500, Screen.width, 24), "Credits");
            DrawTextCentered(new Rect(0, 600, Screen.width, 24), "Exit");
        }
        else if (startMenu == "New1")
        {
            GUI.DrawTexture(new Rect(Screen.width / 2 - 512, 52, 1024, 256), logo);

            // An empty string here means the name is valid. It also serves as the validation flag
            // tested by Confirm.
            string textToDisplay = string.Empty;
            Rect nameRect = new Rect(Screen.width / 2 - 140, 320, 280, 120);
            GUI.Box(nameRect, "Name your new settlement.", windowStyle);
            // TextField returns the edited text on every call, and the 18 caps the length of the
            // name.
            tempName = GUI.TextField(new Rect(nameRect.xMin + 16, nameRect.yMin + 42, nameRect.width - 32, 24), tempName, 18);
            // The name later becomes a directory under saves, so path separators and characters
            // that are reserved in file names are rejected. Any one of them shows the warning and
            // blocks Confirm.
            if (tempName.IndexOfAny(new char[] { '\\', '/', ':', '?', '*', '"', '\'', '<', '>', '|' }) != -1)
            {
                textToDisplay = "Settlement name cannot contain the following characters:  / \\ : * ? \" ' < > | ";
            }
            // Drawn above the box at y = 292. It shows either the warning or nothing.
            GUI.Label(new Rect(0, 292, Screen.width, 24), textToDisplay, centeredTextStyle);
            // GUI.Button is evaluated first so the Confirm button is drawn on every call. If the
            // validity checks came first, short-circuiting would hide the button whenever the name
            // was invalid or empty.
            if (GUI.Button(new Rect(nameRect.xMin + 24, nameRect.yMin + 80, 100, 24), "Confirm", buttonStyle) &&
                textToDisplay == string.Empty && tempName != string.Empty)
            {
                // Builds <working directory>/saves/<name> with the platform separator. For
                // example, the working directory /game and the name "New Settlement" give
                // /game/saves/New Settlement.
                string filePath = Path.GetFullPath(".") + Path.DirectorySeparatorChar + "saves" + Path.DirectorySeparatorChar + tempName;
                // An existing save directory sends the player to the overwrite prompt. Otherwise
                // the player goes straight to map size, with the name stored.
                if (Directory.Exists(filePath))
                {
                    startMenu = "New3";
                }
                else
                {
                    startMenu = "New4";
                    // settlementName is written only once the name is accepted. The overwrite
                    // prompt writes it only after Yes.
                    AManager<WorldManager>.getInstance().settlementName = tempName;
                }
            }
            // Cancel leaves tempName unchanged. It is reset anyway the next time New Game is
            // pressed.
            if (GUI.Button(new Rect(nameRect.xMax - 24 - 100, nameRect.yMin + 80, 100, 24), "Cancel", buttonStyle))
            {
                startMenu = "Main";
            }
        }
        else if (startMenu == "New3")
        {
            GUI.DrawTexture(new Rect(Screen.width / 2 - 512, 52, 1024, 256), logo);

            // Overwrite prompt: a 360x120 box centred horizontally, holding two lines of text and
            // a Yes/No pair.
            Rect saveRect = new Rect(Screen.width / 2 - 180, 320, 360, 120);
            GUI.Box(saveRect, "Overwrite existing save?", windowStyle);
            GUI.Label(new Rect(saveRect.xMin, saveRect.yMin + 30, saveRect.width, 24), "A game world with that name already exists.", centeredTextStyle);
            GUI.Label(new Rect(saveRect.xMin, saveRect.yMin + 52, saveRect.width, 24), "Do you wish to overwrite?", centeredTextStyle);
            // Yes only stores the name and moves on to map size. Nothing here touches the existing
            // directory.
            if (GUI.Button(new Rect(saveRect.xMin + 24, saveRect.yMin + 80, 100, 24), "Yes", buttonStyle))
            {
                startMenu = "New4";
                AManager<WorldManager>.getInstance().settlementName = tempName;
            }
            if (GUI.Button(new Rect(saveRect.xMax - 24 - 100, saveRect.yMin + 80, 100, 24), "No", buttonStyle))
            {
                // No returns to the naming screen with the typed name kept, so it can be edited.
                startMenu = "New1";
            }
        }
        else if (startMenu == "New2")
        {
            GUI.DrawTexture(new Rect(Screen.width / 2 - 512, 52, 1024, 256), logo);

            // A 600x320 notice box. Its Continue button moves to the map-size screen without
            // setting settlementName.
            Rect disclaimerRect = new Rect(Screen.width / 2 - 300, 320, 600, 320);
            GUI.Box(disclaimerRect, "Disclaimer ", windowStyle);
            GUI.Label(new Rect(disclaimerRect.xMin + 12, disclaimerRect.yMin + 32, disclaimerRect.width - 24, 160), "Please note that this is a beta version of Timber and Stone, and is still undergoing testing before its official release. This version and all content within is provided for testing purposes only and does not represent the quality of the final product. Bugs, glitches, lack of functionality, loss of save games, and other problems are to be expected during beta testing, and can be brought to the attention of the developer on the game's forum. www.settlement-game.example/forum/ ", centeredTextStyle);
            GUI.Label(new Rect(disclaimerRect.xMin + 12, disclaimerRect.yMin + 214, disclaimerRect.width - 24, 160), "Thank you for playing.", rightTextStyle);
            GUI.Label(new Rect(disclaimerRect.xMin + 12, disclaimerRect.yMin + 240, disclaimerRect.width - 24, 160), "-Sam", rightTextStyle);
            if (GUI.Button(new Rect(disclaimerRect.xMin + 100, disclaimerRect.yMin + 280, disclaimerRect.width - 200, 24), "Continue", buttonStyle))
            {
                startMenu = "New4";
            }
        }
        else if (startMenu == "New4")
        {
            GUI.DrawTexture(new Rect(Screen.width / 2 - 512, 52, 1024, 256), logo);

            // Map-size box, 400 wide. The buttons sit at xMin+24, xMax-248 and xMax-124. On a
            // 1920-wide screen the box spans 760..1160, which puts Small at 784, Medium at 912 and
            // Large at 1036.
            Rect newRect = new Rect(Screen.width / 2 - 200, 320, 400, 80);
            GUI.Box(newRect, "Choose your map size. ", windowStyle);
            if (GUI.Button(new Rect(newRect.xMin + 24, newRect.yMin + 36, 100, 24), "Small", buttonStyle))
            {
                // The size and the next state are set before the world map is built. ShowMap gets
                // the same 0.15 offset and 0.7 size fractions that New5 uses to frame its window
                // around the map.
                AManager<WorldManager>.getInstance().mapSize = "Small";
                startMenu = "New5";
                AManager<MapManager>.getInstance().CreateWorldMap();
                AManager<MapManager>.getInstance().ShowMap(0.15f, 0.15f, 0.7f, 0.7f, true);
                // Returning ends this call at once, so the other size buttons are not processed in
                // the same pass after the map has been created.
                return;
            }
            if (GUI.Button(new Rect(newRect.xMax - 24 - 100 - 124, newRect.yMin + 36, 100, 24), "Medium", buttonStyle))
            {
                AManager<WorldManager>.getInstance().mapSize = "Medium";
                startMenu = "New5";
                AManager<MapManager>.getInstance().CreateWorldMap();
                AManager<MapManager>.getInstance().ShowMap(0.15f, 0.15f, 0.7f, 0.7f, true);
                return;
            }
            if (GUI.Button(new Rect(newRect.xMax - 24 - 100, newRect.yMin + 36, 100, 24), "Large", buttonStyle))
            {
                AManager<WorldManager>.getInstance().mapSize = "Large";
                startMenu = "New5";
                AManager<MapManager>.getInstance().CreateWorldMap();
                AManager<MapManager>.getInstance().ShowMap(0.15f, 0.15f, 0.7f, 0.7f, true);
                return;
            }
        }
        else if (startMenu == "New5")
        {
            // Freezes scaled time for as long as the world map is open. Among these screens, only
            // Start Game in New8 sets it back to 1.
            Time.timeScale = 0;
            // The frame is 1 px wider than the map on each side and 23 px taller at the top, for
            // the title. For example, a 1920x1080 screen gives x 287, y 139, width 1346 and height
            // 781.
            Rect mapRect = new Rect(Screen.width * 0.15f - 1, Screen.height * 0.15f - 23, Screen.width * 0.7f + 2, Screen.height * 0.7f + 25);
            GUI.Box(mapRect, string.Empty, windowStyleBlank);
            DrawTextCentered(new Rect(Screen.width * 0.15f - 1, Screen.height * 0.15f - 23, Screen.width * 0.7f + 2, Screen.height * 0.7f + 25), "World Map - Choose Starting Location");
            // Legend labels stack upward from 32 px above the bottom in 24 px steps. They are
            // right-aligned 36 px short of the frame's right edge, which leaves room for the
            // biomeKey strip.
            DrawTextRight(new Rect(mapRect.xMin, mapRect.yMax - 32, mapRect.width - 36, 24), "Water");
            DrawTextRight(new Rect(mapRect.xMin, mapRect.yMax - 32 - 24, mapRect.width - 36, 24), "Mountains");
            DrawTextRight(new Rect(mapRect.xMin, mapRect.yMax - 32 - 24 - 24, mapRect.width - 36, 24), "Tundra");
            DrawTextRight(new Rect(mapRect.xMin, mapRect.yMax - 32 - 24 - 24 - 24, mapRect.width - 36, 24), "Desert");
            DrawTextRight(new Rect(mapRect.xMin, mapRect.yMax - 32 - 24 - 24 - 24 - 24, mapRect.width - 36, 24), "Swamp");
            DrawTextRight(new Rect(mapRect.xMin, mapRect.yMax - 32 - 24 - 24 - 24 - 24 - 24, mapRect.width - 36, 24), "Forest");
            DrawTextRight(new Rect(mapRect.xMin, mapRect.yMax - 32 - 24 - 24 - 24 - 24 - 24 - 24, mapRect.width - 36, 24), "Grassland");
            // The key strip is 32x256, placed 4 px in from the right edge and 8 px up from the
            // bottom of the frame.
            GUI.DrawTexture(new Rect(mapRect.xMax - 32 - 4, mapRect.yMax - 256 - 8, 32, 256), biomeKey);
            // The 2D and 3D buttons switch the MapManager view. They sit side by side, 56 px
            // apart, just under the title bar.
            if (GUI.Button(new Rect(mapRect.xMin + 4, mapRect.yMin + 26, 54, 24), "2D", buttonStyle))
            {
                AManager<MapManager>.getInstance().View2D();
            }
            if (GUI.Button(new Rect(mapRect.xMin + 4 + 56, mapRect.yMin + 26, 54, 24), "3D", buttonStyle))
            {
                AManager<MapManager>.getInstance().View3D();
            }
            // These rects repeat the 2D and 3D button rects so that a cursor over either button
            // sets mouseInGUI. Nothing in this method clears the flag.
            Rect twoRect = new Rect(mapRect.xMin + 4, mapRect.yMin + 26, 54, 24);
            if (twoRect.Contains(Event.current.mousePosition))
            {
                mouseInGUI = true;
            }
            Rect threeRect = new Rect(mapRect.xMin + 4 + 56, mapRect.yMin + 26, 54, 24);
            if (threeRect.Contains(Event.current.mousePosition))
            {
                mouseInGUI = true;
            }

            // The details panel appears only while a map location is selected.
            if (selectedBlock != null)
            {
                currentLine = 0;
                // The panel is 300x440 and centred on the screen.
                Rect selectRect = new Rect(Screen.width / 2 - 150, Screen.height / 2 - 220, 300, 440);
                // The background box is drawn only when this option flag is off. The titled window
                // is drawn either way.
                if (!AManager<Options>.getInstance().toggleOptions[10])
                {
                    GUI.Box(selectRect, string.Empty, boxBGStyle);
                }
                GUI.Box(selectRect, "Selected Location", windowStyle);
                // Map control stays off while the panel is open. Cancel turns it back on, and
                // Confirm hides the map instead.
                AManager<MapManager>.getInstance().controlMap = false;
                /* Terrain */
                GUI.Box(new Rect(selectRect.xMin + 16, selectRect.yMin + 36 + currentLine * 24, selectRect.width - 32, 24), string.Empty, boxStyle);
                DrawTextLeft(new Rect(selectRect.xMin + 30, selectRect.yMin + 38 + currentLine * 24, 160, 24), "Terrain ");
                currentLine++;
                DrawTextLeft(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, 120, 24), "Biome: ");
                DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), selectedBlock.biome);
                currentLine++;
                DrawTextLeft(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, 140, 24), "Topography: ");
                // Maps topography codes 3, 2, 1 and 0 to Water, Mountainous, Hills and Flat. Any
                // other value leaves the right column blank, but the row still advances.
                if (selectedBlock.typography == 3)
                {
                    DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Water");
                }
                else if (selectedBlock.typography == 2)
                {
                    DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Mountainous");
                }
                else if (selectedBlock.typography == 1)
                {
                    DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Hills");
                }
                else if (selectedBlock.typography == 0)
                {
                    DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Flat");
                }
                currentLine++;
                DrawTextLeft(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, 120, 24), "Trees: ");
                // Tree bands: below 0.1 is None, below 0.4 Sparse, below 0.7 Medium, and anything
                // higher Dense. For example, 0.55 shows Medium.
                if (selectedBlock.trees < 0.1f)
                {
                    DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "None");
                }
                else if (selectedBlock.trees < 0.4f)
                {
                    DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Sparse");
                }
                else if (selectedBlock.trees < 0.7f)
                {
                    DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Medium");
                }
                else
                {
                    DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Dense");
                }
                currentLine++;
                // A Water row appears only for a river or coast location. When it is absent, every
                // later row moves up by 24 px.
                if (selectedBlock.river && selectedBlock.coast)
                {
                    DrawTextLeft(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, 120, 24), "Water: ");
                    DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Coastal, River");
                    currentLine++;
                }
                else if (selectedBlock.coast)
                {
                    DrawTextLeft(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, 120, 24), "Water: ");
                    DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Coastal");
                    currentLine++;
                }
                else if (selectedBlock.river)
                {
                    DrawTextLeft(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, 120, 24), "Water: ");
                    DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "River");
                    currentLine++;
                }
                /* Minerals */
                GUI.Box(new Rect(selectRect.xMin + 16, selectRect.yMin + 36 + currentLine * 24, selectRect.width - 32, 24), string.Empty, boxStyle);
                DrawTextLeft(new Rect(selectRect.xMin + 30, selectRect.yMin + 38 + currentLine * 24, 160, 24), "Minerals ");
                currentLine++;
                // The percentage is rounded, for example mine_tin 0.347 gives 35. The bands are
                // 0.2 wide, so 0.347 shows "Occasional (35)". Values of 0.8 and above fall through
                // to Abundant.
                int resVal = (int)Mathf.Round(selectedBlock.mine_tin * 100);
                DrawTextLeft(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, 120, 24), "Tin: ");
                if (selectedBlock.mine_tin < 0.2f)
                {
                    DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Rare (" + resVal + ")");
                }
                else if (selectedBlock.mine_tin < 0.4f)
                {
                    DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Occasional (" + resVal + ")");
                }
                else if (selectedBlock.mine_tin < 0.6f)
                {
                    DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Frequent (" + resVal + ")");
                }
                else if (selectedBlock.mine_tin < 0.8f)
                {
                    DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Common (" + resVal + ")");
                }
                else // > 0.8
                {
                    DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Abundant (" + resVal + ")");
                }
                currentLine++;
                // Copper uses the same five 0.2-wide bands and rounded percentage as tin.
                resVal = (int)Mathf.Round(selectedBlock.mine_copper * 100);
                DrawTextLeft(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, 120, 24), "Copper: ");
                if (selectedBlock.mine_copper < 0.2f)
                {
                    DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Rare (" + resVal + ")");
                }
                else if (selectedBlock.mine_copper < 0.4f)
                {
                    DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Occasional (" + resVal + ")");
                }
                else if (selectedBlock.mine_copper < 0.6f)
                {
                    DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Frequent (" + resVal + ")");
                }
                else if (selectedBlock.mine_copper < 0.8f)
                {
                    DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Common (" + resVal + ")");
                }
                else // > 0.8
                {
                    DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Abundant (" + resVal + ")");
                }
                currentLine++;
                // Iron uses the same banding as tin and copper.
                resVal = (int)Mathf.Round(selectedBlock.mine_iron * 100);
                DrawTextLeft(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, 120, 24), "Iron: ");
                if (selectedBlock.mine_iron < 0.2f)
                {
                    DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Rare (" + resVal + ")");
                }
                else if (selectedBlock.mine_iron < 0.4f)
                {
                    DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Occasional (" + resVal + ")");
                }
                else if (selectedBlock.mine_iron < 0.6f)
                {
                    DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Frequent (" + resVal + ")");
                }
                else if (selectedBlock.mine_iron < 0.8f)
                {
                    DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Common (" + resVal + ")");
                }
                else // > 0.8
                {
                    DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Abundant (" + resVal + ")");
                }
                currentLine++;
                // Coal uses the same banding. The row counter is advanced at the top of the
                // wildlife section.
                resVal = (int)Mathf.Round(selectedBlock.mine_coal * 100);
                DrawTextLeft(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, 120, 24), "Coal: ");
                if (selectedBlock.mine_coal < 0.2f)
                {
                    DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Rare (" + resVal + ")");
                }
                else if (selectedBlock.mine_coal < 0.4f)
                {
                    DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Occasional (" + resVal + ")");
                }
                else if (selectedBlock.mine_coal < 0.6f)
                {
                    DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Frequent (" + resVal + ")");
                }
                else if (selectedBlock.mine_coal < 0.8f)
                {
                    DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Common (" + resVal + ")");
                }
                else // > 0.8
                {
                    DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Abundant (" + resVal + ")");
                }
                /* Wildlife */
                currentLine++;
                // The wildlife header names the biome, so it is shown even when no animal rows
                // follow.
                GUI.Box(new Rect(selectRect.xMin + 16, selectRect.yMin + 36 + currentLine * 24, selectRect.width - 32, 24), string.Empty, boxStyle);
                DrawTextLeft(new Rect(selectRect.xMin + 30, selectRect.yMin + 38 + currentLine * 24, 200, 24), "Wildlife  (" + selectedBlock.biome + ")");
                currentLine++;
                // Boar, sheep and chicken rows appear only for Grassland or Forest. Every other
                // biome goes straight from the header to the optional Fish row.
                if (selectedBlock.biome == "Grassland" || selectedBlock.biome == "Forest")
                {
                    resVal = (int)Mathf.Round(selectedBlock.animals_boar * 100);
                    DrawTextLeft(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, 120, 24), "Boar: ");
                    if (selectedBlock.animals_boar < 0.2f)
                    {
                        DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Rare (" + resVal + ")");
                    }
                    else if (selectedBlock.animals_boar < 0.4f)
                    {
                        DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Occasional (" + resVal + ")");
                    }
                    else if (selectedBlock.animals_boar < 0.6f)
                    {
                        DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Frequent (" + resVal + ")");
                    }
                    else if (selectedBlock.animals_boar < 0.8f)
                    {
                        DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Common (" + resVal + ")");
                    }
                    else // > 0.8
                    {
                        DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Abundant (" + resVal + ")");
                    }
                    currentLine++;
                }
                if (selectedBlock.biome == "Grassland" || selectedBlock.biome == "Forest")
                {
                    resVal = (int)Mathf.Round(selectedBlock.animals_sheep * 100);
                    DrawTextLeft(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, 120, 24), "Sheep: ");
                    if (selectedBlock.animals_sheep < 0.2f)
                    {
                        DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Rare (" + resVal + ")");
                    }
                    else if (selectedBlock.animals_sheep < 0.4f)
                    {
                        DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Occasional (" + resVal + ")");
                    }
                    else if (selectedBlock.animals_sheep < 0.6f)
                    {
                        DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Frequent (" + resVal + ")");
                    }
                    else if (selectedBlock.animals_sheep < 0.8f)
                    {
                        DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Common (" + resVal + ")");
                    }
                    else // > 0.8
                    {
                        DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Abundant (" + resVal + ")");
                    }
                    currentLine++;
                }
                if (selectedBlock.biome == "Grassland" || selectedBlock.biome == "Forest")
                {
                    resVal = (int)Mathf.Round(selectedBlock.animals_chicken * 100);
                    DrawTextLeft(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, 120, 24), "Chicken: ");
                    if (selectedBlock.animals_chicken < 0.2f)
                    {
                        DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Rare (" + resVal + ")");
                    }
                    else if (selectedBlock.animals_chicken < 0.4f)
                    {
                        DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Occasional (" + resVal + ")");
                    }
                    else if (selectedBlock.animals_chicken < 0.6f)
                    {
                        DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Frequent (" + resVal + ")");
                    }
                    else if (selectedBlock.animals_chicken < 0.8f)
                    {
                        DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Common (" + resVal + ")");
                    }
                    else // > 0.8
                    {
                        DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Abundant (" + resVal + ")");
                    }
                    currentLine++;
                }
                // Fish shows a fixed text for any river, coast or Marine location. It is the last
                // row, so the counter is not advanced.
                if (selectedBlock.river || selectedBlock.coast || selectedBlock.biome == "Marine")
                {
                    DrawTextLeft(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, 120, 24), "Fish: ");
                    DrawTextRight(new Rect(selectRect.xMin + 30, selectRect.yMin + 40 + currentLine * 24, selectRect.width - 48, 24), "Abundant (100)");
                }
                // Confirm does nothing for a Marine location: the panel stays open and the state
                // is unchanged.
                if (GUI.Button(new Rect(selectRect.xMin + 12, selectRect.yMax - 30, 132, 24), "Confirm", buttonStyle))
                {
                    if (selectedBlock.biome != "Marine")
                    {
                        // The selection is copied into WorldManager before StartGame runs.
                        // Mountains comes from the block height divided by 32, so a y of 16 gives
                        // 0.5.
                        AManager<WorldManager>.getInstance().mountains = selectedBlock.position.y / 32f;
                        AManager<WorldManager>.getInstance().trees = selectedBlock.trees;
                        AManager<WorldManager>.getInstance().river = selectedBlock.river;
                        AManager<WorldManager>.getInstance().coast = selectedBlock.coast;
                        AManager<WorldManager>.getInstance().mineralTin = selectedBlock.mine_tin;
                        AManager<WorldManager>.getInstance().mineralCopper = selectedBlock.mine_copper;
                        AManager<WorldManager>.getInstance().mineralCoal = selectedBlock.mine_coal;
                        AManager<WorldManager>.getInstance().mineralIron = selectedBlock.mine_iron;
                        AManager<WorldManager>.getInstance().animalChicken = selectedBlock.animals_chicken;
                        AManager<WorldManager>.getInstance().animalSheep = selectedBlock.animals_sheep;
                        AManager<WorldManager>.getInstance().animalBoar = selectedBlock.animals_boar;
                        AManager<WorldManager>.getInstance().StartGame(string.Empty);
                        // The map is hidden and the state moves to New6. selectedBlock stays set,
                        // because New6 draws its panel only while it is non-null.
                        AManager<MapManager>.getInstance().HideMap();
                        startMenu = "New6";
                    }
                }
                if (GUI.Button(new Rect(selectRect.xMin + 156, selectRect.yMax - 30, 132, 24), "Cancel", buttonStyle))
                {
                    // Clearing the selection closes the panel and gives map control back.
                    selectedBlock = null;
                    AManager<MapManager>.getInstance().controlMap = true;
                }
            }
        }
        else if (startMenu == "New6")
        {
            // Preview of the generated terrain. Nothing is drawn here if selectedBlock is null.
            if (selectedBlock != null)
            {
                Rect selectRect = new Rect(Screen.width / 2 - 270, 32, 580, 176);
                // Same option check as the location panel: the background is drawn only when the
                // flag is off.
                if (!AManager<Options>.getInstance().toggleOptions[10])
                {
                    GUI.Box(selectRect, string.Empty, boxBGStyle);
                }
                GUI.Box(selectRect, "Selected Location", windowStyle);
                DrawTextCentered(new Rect(selectRect.xMin + 8, selectRect.yMin + 30, selectRect.width - 16, 110), "This map has been generated based on the location you've chosen. Use the mouse controls along with the 'WASD' keys (by default) to move the camera and view the terrain. If satisfied with the map, press 'Settle Here' to continue.");
                if (GUI.Button(new Rect(selectRect.xMin + 94, selectRect.yMax - 30, 160, 24), "Settle Here", buttonStyle))
                {
                    // ResetInputAxes clears input for one frame, so the click on this button is
                    // not read again as a placement click by the New7 check of GetMouseButtonDown.
                    startMenu = "New7";
                    Input.ResetInputAxes();
                    // This method creates the selector object here, and later destroys it either
                    // in Find New Location or in Start Game.
                    mapSelectorObj = Instantiate(mapSelector, Vector3.zero, Quaternion.identity) as Transform;
                    mapSelectorObj.GetComponent<StartSelector>().selecting = true;
                }
                if (GUI.Button(new Rect(selectRect.xMin + 306, selectRect.yMax - 30, 160, 24), "Go Back", buttonStyle))
                {
                    // Discards the generated chunks and resets the controller, bedrock, player
                    // control and map to the world-map state. Find New Location in New7 repeats
                    // the same steps, so the two must be kept in step.
                    AManager<ChunkManager>.getInstance().DeleteChunkData();
                    selectedBlock = null;
                    startMenu = "New5";
                    AManager<WorldManager>.getInstance().controllerObj.transform.position = new Vector3(0.1f, 2, -0.1f);
                    AManager<WorldManager>.getInstance().bedRock.transform.position = new Vector3(0, 200, 0);
                    AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().canControl = false;
                    AManager<MapManager>.getInstance().View2D();
                    AManager<MapManager>.getInstance().ShowMap(0.15f, 0.15f, 0.7f, 0.7f, true);
                    AManager<MapManager>.getInstance().controlMap = true;
                }
            }
        }
        else if (startMenu == "New7")
        {
            Rect selectRect = new Rect(Screen.width / 2 - 270, 32, 580, 172);
            if (!AManager<Options>.getInstance().toggleOptions[10])
            {
                GUI.Box(selectRect, string.Empty, boxBGStyle);
            }
            GUI.Box(selectRect, "Select Settling Point", windowStyle);
            DrawTextCentered(new Rect(selectRect.xMin + 8, selectRect.yMin + 30, selectRect.width - 16, 100), "Use the selector and left click to choose the starting locations of your settlers' wagon. Press the 'Find New Location' button to return to the World Map. When a settling point has been chosen, the game will begin.");
            // A cursor over the panel sets mouseInGUI, so a click on Find New Location is not also
            // taken as a wagon placement below.
            if (selectRect.Contains(Event.current.mousePosition))
            {
                mouseInGUI = true;
            }
            if (GUI.Button(new Rect(selectRect.xMin + 24, selectRect.yMax - 36, selectRect.width - 48, 24), "Find New Location", buttonStyle))
            {
                // Removes both the wagon and its selector. A fresh selector is made the next time
                // Settle Here is pressed.
                Destroy(mapSelectorObj.GetComponent<StartSelector>().wagon.gameObject);
                Destroy(mapSelectorObj.gameObject);
                AManager<ChunkManager>.getInstance().DeleteChunkData();
                selectedBlock = null;
                startMenu = "New5";
                AManager<WorldManager>.getInstance().controllerObj.transform.position = new Vector3(0.1f, 2, -0.1f);
                AManager<WorldManager>.getInstance().bedRock.transform.position = new Vector3(0, 200, 0);
                AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().canControl = false;
                AManager<MapManager>.getInstance().View2D();
                AManager<MapManager>.getInstance().ShowMap(0.15f, 0.15f, 0.7f, 0.7f, true);
                AManager<MapManager>.getInstance().controlMap = true;
            }
            // Left-click placement, ignored while the cursor is over the GUI. ResetInputAxes stops
            // the same click from being read again in the next frame.
            if (Input.GetMouseButtonDown(0) && !mouseInGUI)
            {
                Input.ResetInputAxes();
                // A click on a spot that is not goodPosition does nothing except consume the
                // input.
                if (mapSelectorObj.GetComponent<StartSelector>().goodPosition)
                {
                    mapSelectorObj.GetComponent<StartSelector>().selecting = false;
                    startMenu = "New8";
                    // Turns the preview wagon into a built structure and registers it as both
                    // built and storage. Go Back in New8 undoes each of these steps in the same
                    // order, so changes here need the same changes there.
                    mapSelectorObj.GetComponent<StartSelector>().wagon.GetComponent<BuildStructure>().choosing = false;
                    mapSelectorObj.GetComponent<StartSelector>().wagon.GetComponent<BuildStructure>().RenderTextured();
                    mapSelectorObj.GetComponent<StartSelector>().wagon.GetComponent<BuildStructure>().isBuilt = true;
                    mapSelectorObj.GetComponent<StartSelector>().wagon.GetComponent<BuildStructure>().AddBlocks(-98);
                    AManager<CraftingManager>.getInstance().builtStructures.Add(mapSelectorObj.GetComponent<StartSelector>().wagon.GetComponent<BuildStructure>());
                    AManager<CraftingManager>.getInstance().storageStructures.Add(mapSelectorObj.GetComponent<StartSelector>().wagon.GetComponent<BuildStructure>());
                }
            }
        }
        else if (startMenu == "New8")
        {
            // A 340x64 confirmation box, centred horizontally and 120 px above the vertical
            // centre.
            Rect selectRect = new Rect(Screen.width / 2 - 170, Screen.height / 2 - 120, 340, 64);
            if (!AManager<Options>.getInstance().toggleOptions[10])
            {
                GUI.Box(selectRect, string.Empty, boxBGStyle);
            }
            GUI.Box(selectRect, "Position Chosen", windowStyle);
            if (selectRect.Contains(Event.current.mousePosition))
            {
                mouseInGUI = true;
            }
            if (GUI.Button(new Rect(selectRect.xMin + 12, selectRect.yMax - 30, 152, 24), "Start Game", buttonStyle))
            {
                // The world is set up at the wagon's position before the menu flags change and
                // time resumes. Only the selector is destroyed: the wagon stays registered with
                // CraftingManager. After that, the map and noise data are freed.
                AManager<WorldManager>.getInstance().NewWorldStuff(mapSelectorObj.GetComponent<StartSelector>().wagon.position);
                inStartMenu = false;
                inGame = true;
                Time.timeScale = 1;
                Destroy(mapSelectorObj.gameObject);
                AManager<MapManager>.getInstance().Free();
                AManager<WorldManager>.getInstance().GetComponent<Noise>().Free();
            }
            if (GUI.Button(new Rect(selectRect.xMin + 12 + 164, selectRect.yMax - 30, 152, 24), "Go Back", buttonStyle))
            {
                // Returns the wagon to a selectable, unbuilt preview and drops it from both
                // CraftingManager lists, reversing the placement step in New7.
                startMenu = "New7";
                mapSelectorObj.GetComponent<StartSelector>().selecting = true;
                mapSelectorObj.GetComponent<StartSelector>().wagon.GetComponent<BuildStructure>().choosing = true;
                mapSelectorObj.GetComponent<StartSelector>().wagon.GetComponent<BuildStructure>().RenderBlue();
                mapSelectorObj.GetComponent<StartSelector>().wagon.GetComponent<BuildStructure>().isBuilt = false;
                mapSelectorObj.GetComponent<StartSelector>().wagon.GetComponent<BuildStructure>().AddBlocks(0);
                AManager<CraftingManager>.getInstance().builtStructures.Remove(mapSelectorObj.GetComponent<StartSelector>().wagon.GetComponent<BuildStructure>());
                AManager<CraftingManager>.getInstance().storageStructures.Remove(mapSelectorObj.GetComponent<StartSelector>().wagon.GetComponent<BuildStructure>());
            }
        }
        else if (startMenu == "Load")
        {
            GUI.DrawTexture(new Rect(Screen.width / 2 - 512, 52, 1024, 256), logo);

            GUI.Label(new Rect(0, 290, Screen.width, 28), "Choose a Game to Load", largeCenteredTextStyle);
            // A 540x340 viewport over content 500 wide and 120 px per save. For example, 4 saves
            // give 480 px of content, which scrolls. loadgameScroll is shared with the Video list,
            // so the scroll offset carries over between the two.
            Rect loadTimberRect = new Rect(Screen.width / 2 - 250, 342, 540, 340);
            Rect innerLoadRect = new Rect(0, 0, 500, numberOfLoadGames * 120);
            loadgameScroll = GUI.BeginScrollView(loadTimberRect, loadgameScroll, innerLoadRect);
            currentLine = 0;
            for (int i = 0; i < numberOfLoadGames; i++)
            {
                // Each save is a 100 px button with a 20 px gap below it. The text is drawn over
                // the button afterwards.
                if (GUI.Button(new Rect(0, 120 * i, 500, 100), string.Empty, buttonStyle))
                {
                    // The size and name are stored before the LoadGame coroutine starts with its
                    // 0.1 argument. The early return stops the rest of the list from being drawn
                    // in this pass.
                    inStartMenu = false;
                    AManager<WorldManager>.getInstance().mapSize = loadWorldSizes[i];
                    AManager<WorldManager>.getInstance().settlementName = loadSettlementNames[i];
                    loadingObj.GetComponent<GUIText>().text = "Loading " + loadSettlementNames[i] + ".";
                    StartCoroutine(LoadGame(0.1f, loadSettlementNames[i]));
                    return;
                }
                DrawLargeTextCentered(new Rect(0, 120 * i, 500, 32), loadSettlementNames[i]);
                // Inside each 120 px slot the lines sit at offsets 0, 38 and 76: name, day and
                // unit count, then size and last-played time.
                DrawTextCentered(new Rect(0, 38 + 120 * i, 500, 24), "Day " + loadDayCounters[i] + ".   " + loadUnitCounters[i] + " Units.");
                DrawTextLeft(new Rect(10, 76 + 120 * i, 500, 24), "WorldSize:  " + loadWorldSizes[i]);
                DrawTextRight(new Rect(0, 76 + 120 * i, 490, 24), "Last Played: " + loadLastPlays[i]);
            }
            GUI.EndScrollView();

            if (GUI.Button(new Rect(Screen.width - 158, Screen.height - 32, 142, 26), "Back To Main", buttonStyle))
            {
                startMenu = "Main";
                return;
            }
        }
        else if (startMenu == "Video")
        {
            GUI.DrawTexture(new Rect(Screen.width / 2 - 512, 52, 1024, 256), logo);

            GUI.Label(new Rect(0, 290, Screen.width, 28), "Video Resolution", largeCenteredTextStyle);

            // The first pass counts entries taller than 700 px to size the scroll content. On the
            // first draw it also picks the entry that matches the current screen.
            var resolutions = Screen.resolutions;
            int numResolutions = 0;
            for (int i = 0; i < resolutions.Length; i++)
            {
                if (resolutions[i].height > 700)
                {
                    numResolutions++;
                }
                // The pick happens only while selectedRes is -1. If no entry matches, it stays -1
                // and Set Resolution returns without doing anything.
                if ((selectedRes == -1) && (resolutions[i].height == Screen.height) && (resolutions[i].width == Screen.width))
                {
                    selectedRes = i;
                }
            }
            // Two toggles are bound to one flag, the second one inverted, so they behave as a
            // radio pair. Ticking Full Screen makes its toggle return true, which sets
            // windowedMode to false.
            AManager<Options>.getInstance().windowedMode = GUI.Toggle(new Rect(Screen.width / 2 - 132, 620, 150, 32), AManager<Options>.getInstance().windowedMode, "Windowed");
            AManager<Options>.getInstance().windowedMode = !GUI.Toggle(new Rect(Screen.width / 2 + 30, 620, 150, 32), !AManager<Options>.getInstance().windowedMode, "Full Screen");
            // An empty-labelled button. Its caption is drawn afterwards by the "Set Resolution"
            // label at the same rect.
            if (GUI.Button(new Rect(Screen.width / 2 - 130, 654, 260, 32), string.Empty, buttonStyle))
            {
                if (selectedRes == -1)
                {
                    return;
                }
                // The third argument is full screen, so it is the inverse of windowedMode.
                Screen.SetResolution(resolutions[selectedRes].width, resolutions[selectedRes].height, !AManager<Options>.getInstance().windowedMode);
            }
            GUI.Label(new Rect(Screen.width / 2 - 130, 654, 260, 32), "Set Resolution", largeCenteredTextStyle);
            Rect loadTimberRect = new Rect(Screen.width / 2 - 250, 342, 540, 256);
            Rect innerLoadRect = new Rect(0, 0, 500, numResolutions * 32);
            loadgameScroll = GUI.BeginScrollView(loadTimberRect, loadgameScroll, innerLoadRect);
            currentLine = 0;
            for (int i = 0; i < resolutions.Length; i++)
            {
                if (resolutions[i].height < 700)
                {
                    continue;
                }
                // The selected row gets an extra box drawn under its button as a highlight.
                if (selectedRes == i)
                {
                    GUI.Box(new Rect(0, 32 * currentLine, 500, 32), string.Empty, buttonStyle);
                }
                // Rows are placed by currentLine, which counts only the shown rows. selectedRes
                // stores i, the index into the full resolutions array.
                if (GUI.Button(new Rect(0, 32 * currentLine, 500, 32), string.Empty, buttonStyle))
                {
                    selectedRes = i;
                }
                GUI.Label(new Rect(0, 32 * currentLine, 500, 32), resolutions[i].width + " x " + resolutions[i].height, largeCenteredTextStyle);
                currentLine++;
            }
            GUI.EndScrollView();

            if (GUI.Button(new Rect(Screen.width - 158, Screen.height - 32, 142, 26), "Back To Main", buttonStyle))
            {
                // The options are saved on the way out, so the windowed choice is kept. A
                // resolution takes effect only through Set Resolution.
                AManager<Options>.getInstance().SaveConfig();
                startMenu = "Main";
                return;
            }
        }
        else if (startMenu == "Credits")
        {
            // The credits move up 20 px per second of scaled frame time. For example, after 10 s
            // the offset is -200, so the first header sits at y = 300.
            creditsScrollPosition.y -= 20f * Time.deltaTime;

            // Every credit line sits at a fixed offset from creditsScrollPosition.y, so all of
            // them scroll together.
            GUI.Label(new Rect(0, creditsScrollPosition.y + 500, Screen.width, 36), "Additional Programming by:", largeCenteredTextStyle);
            GUI.Label(new Rect(0, creditsScrollPosition.y + 524, Screen.width, 36), "Chris Morgan", centeredTextStyle);
            GUI.Label(new Rect(0, creditsScrollPosition.y + 548, Screen.width, 36), "Daniel Frost", centeredTextStyle);

            GUI.Label(new Rect(0, creditsScrollPosition.y + 616, Screen.width, 36), "Music by:", largeCenteredTextStyle);
            GUI.Label(new Rect(0, creditsScrollPosition.y + 640, Screen.width, 36), "Peter Lang", centeredTextStyle);
            GUI.Label(new Rect(0, creditsScrollPosition.y + 664, Screen.width, 36), "(http://music-composer.example)", centeredTextStyle);

            GUI.Label(new Rect(0, creditsScrollPosition.y + 748, Screen.width, 36), "Resource Descriptions by:", largeCenteredTextStyle);
            GUI.Label(new Rect(0, creditsScrollPosition.y + 772, Screen.width, 36), "Mark Ellis", centeredTextStyle);

            GUI.Label(new Rect(0, creditsScrollPosition.y + 844, Screen.width, 36), "Logo by:", largeCenteredTextStyle);
            GUI.Label(new Rect(0, creditsScrollPosition.y + 868, Screen.width, 36), "Paul Novak", centeredTextStyle);

            GUI.Label(new Rect(0, creditsScrollPosition.y + 1000, Screen.width, 36), "Special Thanks To:", largeCenteredTextStyle);
            GUI.Label(new Rect(0, creditsScrollPosition.y + 1024 + 24, Screen.width, 24), "Anna Porter", centeredTextStyle);
            GUI.Label(new Rect(0, creditsScrollPosition.y + 1024 + 24 * 2, Screen.width, 24), "Tom Baker", centeredTextStyle);
            GUI.Label(new Rect(0, creditsScrollPosition.y + 1024 + 24 * 3, Screen.width, 24), "Linda Hale", centeredTextStyle);
            GUI.Label(new Rect(0, creditsScrollPosition.y + 1024 + 24 * 4, Screen.width, 24), "Eric Brandt", centeredTextStyle);
            GUI.Label(new Rect(0, creditsScrollPosition.y + 1024 + 24 * 5, Screen.width, 24), "George Hale", centeredTextStyle);
            GUI.Label(new Rect(0, creditsScrollPosition.y + 1024 + 24 * 6, Screen.width, 24), "ForumHelper", centeredTextStyle);
            currentLine = 0;
            // The thankYou entries start at offset 1200, 24 px apart. For example, 50 entries
            // leave currentLine at 50.
            for (int i = 0; i < thankYou.Length; i++)
            {
                GUI.Label(new Rect(0, creditsScrollPosition.y + 1200 + (currentLine * 24), Screen.width, 24), thankYou[i], centeredTextStyle);
                currentLine++;
            }
            // Leaves 5 blank rows before the pledge line. The following +10 leaves the gap before
            // the final header. With 50 entries these land at 2520 and 2760.
            currentLine += 5;
            GUI.Label(new Rect(0, creditsScrollPosition.y + 1200 + (currentLine * 24), Screen.width, 36), "And to everyone who pledged & donated toward the game.", largeCenteredTextStyle);
            currentLine += 10;
            GUI.Label(new Rect(0, creditsScrollPosition.y + 1200 + (currentLine * 24), Screen.width, 36), "Timber and Stone created by:", largeCenteredTextStyle);
            // This last name uses 1230 instead of 1200, so it sits 30 px below the header on the
            // same row count.
            GUI.Label(new Rect(0, creditsScrollPosition.y + 1230 + (currentLine * 24), Screen.width, 24), "Sam Porter", centeredTextStyle);

            // The scroll has no end point. It continues until Back To Main is pressed, and the
            // next visit from Main resets it.
            if (GUI.Button(new Rect(Screen.width - 158, Screen.height - 32, 142, 26), "Back To Main", buttonStyle))
            {
                startMenu = "Main";
                return;
            }
        }
    }

}
