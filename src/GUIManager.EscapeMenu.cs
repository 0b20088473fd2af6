/*
 * Draws the in-game escape menu and the bottom-right frame for a selected unit, using Unity's
 * immediate-mode GUI, so both methods are meant to run on every GUI pass. The integer field
 * escapeMenu picks which window EscapeMenu draws: 0 is the main menu, 1 is options, 2 is controls,
 * 6 is the quit prompt and 8 is the save-error screen. Buttons change that field, and the next
 * pass draws the new window. The options and controls windows write slider and toggle values
 * straight into the Options singleton, then either save them with SaveConfig or roll them back
 * with LoadConfig. Both methods set mouseInGUI when the pointer is over a window they drew.
 * EntityFrameGUI hands unit sub-pages to other code through the unit and unitMenu fields, and
 * EscapeMenu clears those fields.
 */
using System;
using System.Linq;
using System.IO;
using UnityEngine;
using Timber_and_Stone.Tasks;

public partial class GUIManager : AManager<GUIManager>
{
    /// <summary>
    /// Gets the storage info of a resource.
    /// </summary>
    /// <returns>The resource's info text.</returns>
    /// <param name="item">The resource's transform.</param>
    public string GetStorageInfo(Transform item)
    {
        // Returns the info text of the item's Resource component. The item must carry a Resource
        // component, because the name check reads it before either return.
        if (item.GetComponent<Resource>().resourceName.Contains("Ballista"))
        {
            return item.GetComponent<Resource>().info;
        }
        else
        {
            return item.GetComponent<Resource>().info;
        }
    }

    /// <summary>
    /// Draws the escape menu and its sub windows.
    /// </summary>
    public void EscapeMenu()
    {
        // close all other windows while the menu is shown
        AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().selectedObject = null;
        // These flags are cleared on every pass while the menu is drawn, so no other panel can
        // stay open or reopen underneath it.
        showStructures = false;
        structuresMenu = 0;
        showDesign = false;
        showMilitary = false;
        showCrafting = false;
        showBuild = false;
        buildTypeChosen = false;
        showFarm = false;
        farmTypeChosen = false;
        showMine = false;
        // Clearing unit also drops any unit sub-page that EntityFrameGUI chose through unit and
        // unitMenu.
        unit = null;

        // Each branch below replaces this rect. For a state that no branch draws, it stays an
        // empty rect at the origin, so the mouse test at the end never matches.
        Rect windowRect = new Rect();
        // State 0 is the main menu, a 240 by 344 window centred horizontally: on a 1920-wide
        // screen its left edge is at 840.
        if (escapeMenu == 0)
        {
            windowRect = new Rect(Screen.width / 2 - 120, 120, 240, 344);

            // Index 10 is the "Transparent backgrounds" toggle. When it is on, the backing box is
            // not drawn and only the styled window frame shows.
            if (!AManager<Options>.getInstance().toggleOptions[10])
            {
                GUI.Box(windowRect, string.Empty, boxBGStyle);
            }
            GUI.Box(windowRect, "Menu", windowStyle);

            // GUI.Button returns true only on the pass where the click lands, so the state change
            // happens once.
            if(GUI.Button(new Rect(windowRect.xMin + 30, windowRect.yMin + 48, 180, 32), "Resume Game", buttonStyle)) 
            {
                escapeMenu = -1;
                // Time scale goes back to 1 only when escapePaused is false. Otherwise the game
                // stays at whatever time scale it already had.
                if (!escapePaused)
                {
                    Time.timeScale = 1;
                }
            }

            // The small close button in the top-right corner does exactly what Resume does.
            if (GUI.Button(new Rect(windowRect.xMax - 22, windowRect.yMin + 3, 20, 18), string.Empty, closeWindowButtonStyle))
            {
                escapeMenu = -1;
                if (!escapePaused)
                {
                    Time.timeScale = 1;
                }
            }

            // Options opens state 1 and Controls opens state 2. Neither touches time scale, so
            // whatever pause the menu is under stays in force.
            if (GUI.Button(new Rect(windowRect.xMin + 30, windowRect.yMin + 102, 180, 32), "Options", buttonStyle))
            {
                escapeMenu = 1;
            }

            if (GUI.Button(new Rect(windowRect.xMin + 30, windowRect.yMin + 142, 180, 32), "Controls", buttonStyle))
            {
                escapeMenu = 2;
            }

            GUI.Button(new Rect(windowRect.xMin + 30, windowRect.yMin + 182, 180, 32), "Statistics", buttonStyle);

            // Exit goes to the confirmation window (state 6) instead of quitting at once.
            if (GUI.Button(new Rect(windowRect.xMin + 30, windowRect.yMin + 282, 180, 32), "Exit Game", buttonStyle))
            {
                escapeMenu = 6;
            }
        }
        else if (escapeMenu == 1)
        {
            // State 1 is the options window. Every control writes its value into Options on the
            // same pass, so changes take effect live, before Save or Disregard is pressed.
            windowRect = new Rect(Screen.width / 2 - 250, 100, 500, 500);

            if (!AManager<Options>.getInstance().toggleOptions[10])
            {
                GUI.Box(windowRect, string.Empty, boxBGStyle);
            }
            GUI.Box(windowRect, "Options", windowStyle);

            Rect scrollArea = new Rect(windowRect.xMin + 8, windowRect.yMin + 30, 488, 426);
            // The content is 600 high inside a 426-high view. That leaves room for the tallest
            // layout, in which the audio box ends at 542.
            Rect scrollContent = new Rect(0, 0, 200, 600);

            // The scroll offset is kept in a field, because an immediate-mode scroll view would
            // otherwise reset on the next pass.
            optionsScrollPosition = GUI.BeginScrollView(scrollArea, optionsScrollPosition, scrollContent);

            Rect gameBox = new Rect(0, 0, 466, 172);
            GUI.Box(gameBox, "Gameplay Options", windowStyleBlank);

            // Each toggle reads the current value from toggleOptions and writes back what the
            // control returns. The index order here matches the labels shown, not the order of the
            // array.
            AManager<Options>.getInstance().toggleOptions[4] = GUI.Toggle(new Rect(gameBox.xMin + 8, gameBox.yMin + 34, gameBox.width - 16, 24), AManager<Options>.getInstance().toggleOptions[4], "Allow the game to run in the background.");
            AManager<Options>.getInstance().toggleOptions[0] = GUI.Toggle(new Rect(gameBox.xMin + 8, gameBox.yMin + 34 + 24, gameBox.width - 16, 24), AManager<Options>.getInstance().toggleOptions[0], "Pause the game when enemies are sighted.");
            AManager<Options>.getInstance().toggleOptions[2] = GUI.Toggle(new Rect(gameBox.xMin + 8, gameBox.yMin + 34 + 24 + 24, gameBox.width - 16, 24), AManager<Options>.getInstance().toggleOptions[2], "Pause the game on unit death.");
            AManager<Options>.getInstance().toggleOptions[5] = GUI.Toggle(new Rect(gameBox.xMin + 8, gameBox.yMin + 34 + 24 + 24 + 24, gameBox.width - 16, 24), AManager<Options>.getInstance().toggleOptions[5], "Keep Lamps lit during daytime hours.");
            AManager<Options>.getInstance().toggleOptions[10] = GUI.Toggle(new Rect(gameBox.xMin + 8, gameBox.yMin + 34 + 24 + 24 + 24 + 24, gameBox.width - 16, 24), AManager<Options>.getInstance().toggleOptions[10], "Transparent backgrounds for GUI windows.");

            // The video box is 168 high in per-vertex mode (index 6 true). When index 6 is false
            // it grows to 264, to fit the shadow and ambient-occlusion rows that are drawn only in
            // that mode.
            Rect videoBox = new Rect(0, gameBox.height + 8, 466, 168);
            if (!AManager<Options>.getInstance().toggleOptions[6])
            {
                videoBox = new Rect(0, gameBox.height + 8, 466, 264);
            }
            GUI.Box(videoBox, "Video Options", windowStyleBlank);
            GUI.Label(new Rect(videoBox.xMin + 8, videoBox.yMin + 34, videoBox.width - 16, 24), "Draw Distance", textStyle);
            AManager<Options>.getInstance().drawDistance = GUI.HorizontalSlider(new Rect(videoBox.xMin + 160, videoBox.yMin + 34, videoBox.width - 16 - 160, 24), AManager<Options>.getInstance().drawDistance, 30, 100);
            AManager<Options>.getInstance().toggleOptions[3] = GUI.Toggle(new Rect(videoBox.xMin + 8, videoBox.yMin + 34 + 24, videoBox.width - 16, 24), AManager<Options>.getInstance().toggleOptions[3], "Enable vertical sync.");
            GUI.Label(new Rect(videoBox.xMin + 8, videoBox.yMin + 34 + 72, videoBox.width - 16, 24), "Lighting & Rendering Path: ", textStyle);
            // These two toggles act as a radio pair over the single flag at index 6. Per-Pixel
            // shows the inverse of the flag and Per-Vertex shows the flag itself. Clicking either
            // one flips the flag: if the flag is true, a click on Per-Pixel returns true, which is
            // negated to false.
            AManager<Options>.getInstance().toggleOptions[6] = !GUI.Toggle(new Rect(videoBox.xMin + 32, videoBox.yMin + 34 + 72 + 22, 110, 24), !AManager<Options>.getInstance().toggleOptions[6], new GUIContent("Per-Pixel", "pixel lighting"));
            AManager<Options>.getInstance().toggleOptions[6] = GUI.Toggle(new Rect(videoBox.xMin + 152, videoBox.yMin + 34 + 72 + 22, 110, 24), AManager<Options>.getInstance().toggleOptions[6], new GUIContent("Per-Vertex", "vertex lighting"));
            // The shadow and ambient-occlusion settings are offered only for per-pixel lighting.
            if (!AManager<Options>.getInstance().toggleOptions[6])
            {
                GUI.Label(new Rect(videoBox.xMin + 8, videoBox.yMin + 34 + 96 + 48 - 12, videoBox.width - 16, 24), "Shadows: ", textStyle);
                AManager<Options>.getInstance().toggleOptions[7] = GUI.Toggle(new Rect(videoBox.xMin + 32, videoBox.yMin + 34 + 96 + 72 - 14, 110, 24), AManager<Options>.getInstance().toggleOptions[7], "Enabled");
                // The hard/soft pair uses the same inverse trick on index 8, and it is drawn only
                // while shadows (index 7) are enabled.
                if (AManager<Options>.getInstance().toggleOptions[7])
                {
                    AManager<Options>.getInstance().toggleOptions[8] = !GUI.Toggle(new Rect(videoBox.xMin + 152, videoBox.yMin + 34 + 96 + 72 - 14, 134, 24), !AManager<Options>.getInstance().toggleOptions[8], "Hard Shadows");
                    AManager<Options>.getInstance().toggleOptions[8] = GUI.Toggle(new Rect(videoBox.xMin + 296, videoBox.yMin + 34 + 96 + 72 - 14, 134, 24), AManager<Options>.getInstance().toggleOptions[8], "Soft Shadows");
                }
                AManager<Options>.getInstance().toggleOptions[9] = GUI.Toggle(new Rect(videoBox.xMin + 8, videoBox.yMin + 34 + 96 + 96, videoBox.width - 16, 24), AManager<Options>.getInstance().toggleOptions[9], "Enable screen-space ambient occlusion.");
            }
            // The lighting, shadow and ambient-occlusion settings are pushed to Options on every
            // pass, so toggling them changes the scene right away.
            AManager<Options>.getInstance().ChangeLighting();
            AManager<Options>.getInstance().ChangeShadows();
            AManager<Options>.getInstance().ChangeAmbientOcclusion();

            // The audio box sits below the other two boxes, with 8 px gaps. For example, 172 + 264
            // + 16 gives y = 452 in per-pixel mode, and 172 + 168 + 16 gives 356 in per-vertex
            // mode.
            Rect audioBox = new Rect(0, gameBox.height + videoBox.height + 16, 466, 90);
            GUI.Box(audioBox, "Audio Options", windowStyleBlank);

            GUI.Label(new Rect(audioBox.xMin + 8, audioBox.yMin + 34, audioBox.width - 16, 24), "Music Volume", textStyle);
            AManager<Options>.getInstance().musicVolume = GUI.HorizontalSlider(new Rect(audioBox.xMin + 160, audioBox.yMin + 34, audioBox.width - 16 - 160, 24), AManager<Options>.getInstance().musicVolume, 0, 1);

            GUI.Label(new Rect(audioBox.xMin + 8, audioBox.yMin + 34 + 24, audioBox.width - 16, 24), "Sound FX Volume", textStyle);
            AManager<Options>.getInstance().soundfxVolume = GUI.HorizontalSlider(new Rect(audioBox.xMin + 160, audioBox.yMin + 34 + 24, audioBox.width - 16 - 160, 24), AManager<Options>.getInstance().soundfxVolume, 0, 1);

            GUI.EndScrollView();

            // Save writes the config, then applies the two settings that are copied out of Options
            // here: the music source volume and Application.runInBackground.
            if (GUI.Button(new Rect(windowRect.xMin + 40, windowRect.yMax - 36, 200, 24), "Save Changes", buttonStyle))
            {
                AManager<Options>.getInstance().SaveConfig();
                AManager<MusicManager>.getInstance().audio.volume = AManager<Options>.getInstance().musicVolume;
                escapeMenu = 0;
                Application.runInBackground = AManager<Options>.getInstance().toggleOptions[4];
            }
            if (GUI.Button(new Rect(windowRect.xMin + 260, windowRect.yMax - 36, 200, 24), "Disregard Changes", buttonStyle))
            {
                // Disregard reloads the saved config, which overwrites the live edits made above,
                // and returns to the main menu.
                AManager<Options>.getInstance().LoadConfig();
                escapeMenu = 0;
            }
        }
        else if (escapeMenu == 2)
        {
            // A keyboardMapIndex of -1 means no binding is being edited, so the full listing is
            // shown. Any other value selects the row being remapped, and keyboardMod picks which
            // half of that row is being edited: the key or the modifier.
            if (keyboardMapIndex == -1)
            {
                // key listing for control action and map
                windowRect = new Rect(Screen.width / 2 - 250, 100, 500, 500);

                if (!AManager<Options>.getInstance().toggleOptions[10])
                {
                    GUI.Box(windowRect, string.Empty, boxBGStyle);
                }
                GUI.Box(windowRect, "Controls", windowStyle);

                GUI.Box(new Rect(windowRect.xMin + 8, windowRect.yMin + 28, 484, 24), string.Empty, boxStyle);
                GUI.Label(new Rect(windowRect.xMin + 58, windowRect.yMin + 32, 80, 24), "Action", textStyle);
                GUI.Label(new Rect(windowRect.xMin + 276, windowRect.yMin + 32, 80, 24), "Key", textStyle);
                GUI.Label(new Rect(windowRect.xMin + 388, windowRect.yMin + 32, 80, 24), "Modifier", textStyle);
                Rect scrollArea = new Rect(windowRect.xMin + 8, windowRect.yMin + 60, 488, 250);
                // The content height of 690 covers 24 rows at 28 px each, which is 672, plus some
                // margin.
                Rect scrollContent = new Rect(0, 0, 200, 690);

                controlsScrollPosition = GUI.BeginScrollView(scrollArea, controlsScrollPosition, scrollContent);

                // The loop reads the first 24 entries of actions, keys and modifiers, so each of
                // those arrays needs at least that many entries.
                for (int i = 0; i < 24; i++)
                {
                    GUI.Label(new Rect(0, 4 + i * 28, 200, 24), AManager<Options>.getInstance().actions[i], textStyle);
                    // Clicking a key button opens the key-capture screen for row i. The current
                    // key name is seeded into keyboardKey, so Confirm without pressing anything
                    // keeps the old binding.
                    if (GUI.Button(new Rect(220, i * 28, 120, 24), Enum.GetName(typeof(KeyCode), AManager<Options>.getInstance().keys[i]), buttonStyle))
                    {
                        keyboardMapIndex = i;
                        keyboardMod = false;
                        keyboardKey = Enum.GetName(typeof(KeyCode), AManager<Options>.getInstance().keys[i]);
                    }
                    // Clicking a modifier button opens the modifier picker for row i instead.
                    if (GUI.Button(new Rect(348, i * 28, 120, 24), Enum.GetName(typeof(KeyCode), AManager<Options>.getInstance().modifiers[i]), buttonStyle))
                    {
                        keyboardMapIndex = i;
                        keyboardMod = true;
                        keyboardKey = Enum.GetName(typeof(KeyCode), AManager<Options>.getInstance().modifiers[i]);
                    }
                }
                GUI.EndScrollView();

                // camera movement
                GUI.Box(new Rect(windowRect.xMin + 8, windowRect.yMin + 320, 484, 24), string.Empty, boxStyle);
                GUI.Label(new Rect(windowRect.xMin + 58, windowRect.yMin + 324, 80, 24), "Action", textStyle);
                GUI.Label(new Rect(windowRect.xMin + 324, windowRect.yMin + 324, 80, 24), "Speed", textStyle);

                GUI.Label(new Rect(windowRect.xMin + 8, windowRect.yMin + 352, 200, 24), "Camera Movement", textStyle);
                // The camera sliders use fixed ranges: scroll speed 0.1 to 3, zoom speed 1 to 150,
                // and rotation speed 0.1 to 6.
                AManager<Options>.getInstance().scrollSpeed = GUI.HorizontalSlider(new Rect(228 + windowRect.xMin, 356 + windowRect.yMin, 248, 24), AManager<Options>.getInstance().scrollSpeed, 0.1f, 3.0f);

                GUI.Label(new Rect(windowRect.xMin + 8, windowRect.yMin + 380, 200, 24), "Camera Zooming", textStyle);
                AManager<Options>.getInstance().zoomSpeed = GUI.HorizontalSlider(new Rect(228 + windowRect.xMin, 384 + windowRect.yMin, 248, 24), AManager<Options>.getInstance().zoomSpeed, 1, 150);

                GUI.Label(new Rect(windowRect.xMin + 8, windowRect.yMin + 408, 200, 24), "Camera Rotation", textStyle);
                AManager<Options>.getInstance().rotateSpeed = GUI.HorizontalSlider(new Rect(228 + windowRect.xMin, 412 + windowRect.yMin, 248, 24), AManager<Options>.getInstance().rotateSpeed, 0.1f, 6.0f);

                // Save writes the config, including any key and modifier changes made in the
                // sub-screens.
                if (GUI.Button(new Rect(windowRect.xMin + 40, windowRect.yMax - 36, 200, 24), "Save Changes", buttonStyle))
                {
                    AManager<Options>.getInstance().SaveConfig();
                    escapeMenu = 0;
                }
                
                // Disregard reloads the config, which reverts bindings and speeds edited since the
                // last save.
                if (GUI.Button(new Rect(windowRect.xMin + 260, windowRect.yMax - 36, 200, 24), "Disregard Changes", buttonStyle))
                {
                    AManager<Options>.getInstance().LoadConfig();
                    escapeMenu = 0;
                }
            }
            else if (keyboardMod)
            {
                // key input screen for mapping modifier
                windowRect = new Rect(Screen.width / 2 - 200, 100, 400, 250);

                // In the modifier picker, the buttons are the only way to write a value. Each
                // button stores its KeyCode for the row and sets keyboardMapIndex back to -1,
                // which returns to the listing on the next pass.
                GUI.Box(windowRect, "Map Modifier", windowStyle);
                GUI.Label(new Rect(windowRect.xMin + 8, windowRect.yMin + 34, windowRect.width - 16, 24), "Choose a modifier key to use for:", centeredTextStyle);
                GUI.Label(new Rect(windowRect.xMin + 8, windowRect.yMin + 60, windowRect.width - 16, 24), "" + AManager<Options>.getInstance().actions[keyboardMapIndex], centeredTextStyle);

                if (Event.current.keyCode != KeyCode.None)
                {
                    keyboardKey = Enum.GetName(typeof(KeyCode), Event.current.keyCode);
                }
                if (GUI.Button(new Rect(windowRect.xMin + 32, windowRect.yMin + 104, 160, 24), "Left Alt", buttonStyle))
                {
                    AManager<Options>.getInstance().modifiers[keyboardMapIndex] = KeyCode.LeftAlt;
                    keyboardMapIndex = -1;
                }
                if (GUI.Button(new Rect(windowRect.xMin + 48 + 160, windowRect.yMin + 104, 160, 24), "Right Alt", buttonStyle))
                {
                    AManager<Options>.getInstance().modifiers[keyboardMapIndex] = KeyCode.RightAlt;
                    keyboardMapIndex = -1;
                }
                if (GUI.Button(new Rect(windowRect.xMin + 32, windowRect.yMin + 104 + 32, 160, 24), "Left Ctrl", buttonStyle))
                {
                    AManager<Options>.getInstance().modifiers[keyboardMapIndex] = KeyCode.LeftControl;
                    keyboardMapIndex = -1;
                }
                if (GUI.Button(new Rect(windowRect.xMin + 48 + 160, windowRect.yMin + 104 + 32, 160, 24), "Right Ctrl", buttonStyle))
                {
                    AManager<Options>.getInstance().modifiers[keyboardMapIndex] = KeyCode.RightControl;
                    keyboardMapIndex = -1;
                }
                if (GUI.Button(new Rect(windowRect.xMin + 32, windowRect.yMin + 104 + 64, 160, 24), "Left Shift", buttonStyle))
                {
                    AManager<Options>.getInstance().modifiers[keyboardMapIndex] = KeyCode.LeftShift;
                    keyboardMapIndex = -1;
                }
                if (GUI.Button(new Rect(windowRect.xMin + 48 + 160, windowRect.yMin + 104 + 64, 160, 24), "Right Shift", buttonStyle))
                {
                    AManager<Options>.getInstance().modifiers[keyboardMapIndex] = KeyCode.RightShift;
                    keyboardMapIndex = -1;
                }
                // None clears the modifier for this action by storing KeyCode.None.
                if (GUI.Button(new Rect(windowRect.xMin + 48 + 80, windowRect.yMin + 104 + 96, 120, 24), "None", buttonStyle))
                {
                    AManager<Options>.getInstance().modifiers[keyboardMapIndex] = KeyCode.None;
                    keyboardMapIndex = -1;
                }
            }
            else
            {
                // key input screen for mapping key
                windowRect = new Rect(Screen.width / 2 - 250, 100, 500, 140);

                // The key-capture screen shows the action name and, in large text, the key name
                // currently pending in keyboardKey.
                GUI.Box(windowRect, "Map Key", windowStyle);
                GUI.Label(new Rect(windowRect.xMin + 8, windowRect.yMin + 34, windowRect.width - 16, 24), "Press a key to use for:   " + AManager<Options>.getInstance().actions[keyboardMapIndex], centeredTextStyle);
                GUI.Label(new Rect(windowRect.xMin + 8, windowRect.yMin + 66, windowRect.width - 16, 32), keyboardKey, largeCenteredTextStyle);

                // Any GUI event that carries a key code replaces the pending name. Nothing is
                // written to keys until Confirm is pressed.
                if (Event.current.keyCode != KeyCode.None)
                {
                    keyboardKey = Enum.GetName(typeof(KeyCode), Event.current.keyCode);
                }

                if (GUI.Button(new Rect(windowRect.xMin + 32, windowRect.yMin + 104, 120, 24), "Confirm", buttonStyle))
                {
                    // Confirm refuses to bind "None" to the first action (index 0). In that case
                    // the screen stays open until another key is chosen or Cancel is pressed.
                    if (keyboardMapIndex != 0 || keyboardKey != "None")
                    {
                        // The pending name is turned back into a KeyCode by enum parsing, so
                        // keyboardKey must hold a valid KeyCode name.
                        AManager<Options>.getInstance().keys[keyboardMapIndex] = (KeyCode)Enum.Parse(typeof(KeyCode), keyboardKey);
                        keyboardMapIndex = -1;
                    }
                }

                // Cancel leaves the row's binding unchanged.
                if (GUI.Button(new Rect(windowRect.xMin + 184, windowRect.yMin + 104, 120, 24), "Cancel", buttonStyle))
                {
                    keyboardMapIndex = -1;
                }

                // None only sets the pending name. Confirm is still needed to store it.
                if (GUI.Button(new Rect(windowRect.xMin + 336, windowRect.yMin + 104, 120, 24), "None", buttonStyle))
                {
                    keyboardKey = Enum.GetName(typeof(KeyCode), KeyCode.None);
                }
            }
        }
        else if (escapeMenu == 6)
        {
            // State 6 is the quit prompt, a 360 by 120 window placed 200 px above the vertical
            // centre.
            windowRect = new Rect(Screen.width / 2 - 180, Screen.height / 2 - 200, 360, 120);

            if (!AManager<Options>.getInstance().toggleOptions[10])
            {
                GUI.Box(windowRect, string.Empty, boxBGStyle);
            }
            GUI.Box(windowRect, "Quit Game?", windowStyle);
            GUI.Label(new Rect(windowRect.xMin, windowRect.yMin + 40, windowRect.width, 24), "Are you sure you would like to quit?", centeredTextStyle);

            if (GUI.Button(new Rect(windowRect.xMin + 58, windowRect.yMin + 80, 100, 24), "Yes", buttonStyle))
            {
                // Yes quits the application directly, without calling any save.
                Application.Quit();
            }
            if (GUI.Button(new Rect(windowRect.xMin + 192, windowRect.yMin + 80, 100, 24), "No", buttonStyle))
            {
                escapeMenu = 0;
            }
        }
        else if (escapeMenu == 8)
        {
            // State 8 shows the text stored in saveError, in a wide 800 by 400 window.
            windowRect = new Rect(Screen.width / 2 - 400, 80, 800, 400);

            GUI.Box(windowRect, "Save Error", windowStyle);
            GUI.Label(new Rect(windowRect.xMin, windowRect.yMin + 40, windowRect.width, 48), "Unable to save game files, the following exception has been thrown.", centeredTextStyle);
            GUI.Label(new Rect(windowRect.xMin, windowRect.yMin + 100, windowRect.width, 120), this.saveError, centeredTextStyle);
            GUI.Label(new Rect(windowRect.xMin, windowRect.yMin + 240, windowRect.width, 120), "Please report the error at www.gameforum.example/forum/viewforum.php?f=5, include the above error and any other relevant data. Your game will be rolled back to the last successful save, but must be reloaded to prevent further save corruption. Thank you.", centeredTextStyle);

            // The save-error screen offers no way back to the game; its only button quits.
            if (GUI.Button(new Rect(windowRect.xMin + windowRect.width / 2f - 100, windowRect.yMin + 360, 200, 24), "Exit Game", buttonStyle))
            {
                Application.Quit();
            }
        }

        // mouse in this GUI?
        if (windowRect.Contains(Event.current.mousePosition))
        {
            // This flag is only ever set to true here. It is raised when the pointer lies inside
            // whichever window was drawn on this pass.
            mouseInGUI = true;
        }
    }

    /// <summary>
    /// Gets the text length.
    /// </summary>
    /// <returns>The text length.</returns>
    /// <param name="text">Text.</param>
    public int GetTextLength(string text)
    {
        // Returns the text's width in pixels, as measured with textStyle and truncated to an int:
        // a width of 57.8 becomes 57.
        return (int)textStyle.CalcSize(new GUIContent(text)).x;
    }
    
	/// <summary>
	/// Draws the frame of the selected entity.
	/// </summary>
	/// <param name="entity">Entity.</param>
    public void EntityFrameGUI(APlayableEntity entity)
    {
        // This hit test covers the 342 by 96 unit frame anchored at the bottom-right corner of the
        // screen.
        if (new Rect(Screen.width - 342, Screen.height - 96, 342, 96).Contains(Event.current.mousePosition))
        {
            mouseInGUI = true;
        }

        Rect windowRect = new Rect(new Rect(Screen.width - 342, Screen.height - 96, 344, 94));
        if (!AManager<Options>.getInstance().toggleOptions[10])
        {
            GUI.Box(windowRect, string.Empty, boxBGStyle);
        }
        GUI.Box(windowRect, string.Empty, windowStyle);
        // The heading combines the unit's name with the name of its current profession.
        DrawTextLeft(new Rect(Screen.width - 338, Screen.height - 94, 300, 42), entity.unitName + " - " + entity.getProfession().getProfessionName());

        GUI.DrawTexture(new Rect(Screen.width - 140, Screen.height - 232, 161, 322), entity.getAvatar()); // Draws the image of the unit's avatar texture.
        GUI.Box(new Rect(Screen.width - 336, Screen.height - 68, 134, 16), string.Empty, boxStyle); // Draws the Health Box
        // The bar width scales hitpoints as a percentage of 130 px: 50 hitpoints gives 65 px, and
        // 100 gives the full 130.
        GUI.DrawTexture(new Rect(Screen.width - 334, Screen.height - 66, 130 * entity.hitpoints * 0.01f, 12), progress, ScaleMode.ScaleAndCrop); // Draws the Health Bar

        // Draws the adventurer buttons
        if (entity.getProfession() is Timber_and_Stone.Profession.Human.Adventurer)
        {
            // The adventurer panel is 60 px high starting at Screen.height - 156, so it ends
            // exactly at the top edge of the unit frame.
            Rect adventurerRect = new Rect(Screen.width - 342, Screen.height - 156, 174, 60);
            GUI.Box(adventurerRect, "Adventurer Controls", windowStyle);

            // mouse in this GUI?
            if (adventurerRect.Contains(Event.current.mousePosition))
            {
                mouseInGUI = true;
            }

            // The "Take Control" and "Back to Game" buttons are chosen by whether ControlPlayer
            // already holds a first-person unit.
            ControlPlayer level = AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>();

            if (level.firstPersonUnit == null)
            {
                if (GUI.Button(new Rect(adventurerRect.xMin + 6, adventurerRect.yMin + 28, 162, 24), "Take Control", buttonStyle))
                {
                    // Taking control interrupts the unit's current task, calls ZLevelUp(true) on
                    // the chunk manager, and then creates the first-person view for this unit.
                    entity.interruptTask();
                    AManager<ChunkManager>.getInstance().ZLevelUp(true);
                    level.CreateFirstPersonView(entity);
                }
            }
            else
            {
                if (GUI.Button(new Rect(adventurerRect.xMin + 6, adventurerRect.yMin + 28, 162, 24), "Back to Game", buttonStyle))
                {
                    // Back to Game ends the first-person view through the same ControlPlayer
                    // component.
                    AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().CancelFirstPersonView();
                }
            }
        }

        // Waiting Task
        if (entity.peekTaskStack() is TaskStopped)
        {
            // While the unit is stopped, show the red stop icon and let it resume
            if (GUI.Button(new Rect(Screen.width - 152, Screen.height - 48, 42, 42), string.Empty, buttonStyle))
            {
                ((TaskStopped)entity.peekTaskStack()).stopWaiting();
            }
            // The icon is drawn after the button so that it sits on top of the empty-label button.
            // The icon is tile_stop2 while the unit is stopped and tile_stop otherwise.
            GUI.DrawTexture(new Rect(Screen.width - 152, Screen.height - 48, 42, 42), tile_stop2);
        }
        else
        {
            if (GUI.Button(new Rect(Screen.width - 152, Screen.height - 48, 42, 42), string.Empty, buttonStyle))
            {
                // Stopping pushes a new TaskStopped through interruptTask. On a later pass, the
                // top of the task stack is that task, so the button then calls stopWaiting on it.
                entity.interruptTask(new TaskStopped());
            }
            GUI.DrawTexture(new Rect(Screen.width - 152, Screen.height - 48, 42, 42), tile_stop);
        }

        // Preferences
        if (GUI.Button(new Rect(Screen.width - 152 - 46, Screen.height - 48, 42, 42), string.Empty, buttonStyle))
        {
            // The four buttons to the left of Stop sit 46 px apart. Each one stores the entity in
            // unit and a sub-page number in unitMenu: preferences is 3, items is 2, professions is
            // 1 and info is 0.
            unit = entity;
            unitMenu = 3;
        }
        GUI.DrawTexture(new Rect(Screen.width - 152 - 46, Screen.height - 48, 42, 42), tile_pref);

        // Items
        if (GUI.Button(new Rect(Screen.width - 152 - 46 - 46, Screen.height - 48, 42, 42), string.Empty, buttonStyle))
        {
            // Items sets sub-page 2, and its button is drawn at Screen.width - 244.
            unit = entity;
            unitMenu = 2;
        }
        GUI.DrawTexture(new Rect(Screen.width - 152 - 46 - 46, Screen.height - 48, 42, 42), tile_equip);

        // Professions
        if (GUI.Button(new Rect(Screen.width - 152 - 46 - 46 - 46, Screen.height - 48, 42, 42), string.Empty, buttonStyle))
        {
            // Professions sets sub-page 1, and its button is drawn at Screen.width - 290.
            unit = entity;
            unitMenu = 1;
        }
        GUI.DrawTexture(new Rect(Screen.width - 152 - 46 - 46 - 46, Screen.height - 48, 42, 42), tile_prof);

        // Info
        if(GUI.Button(new Rect(Screen.width - 152 - 46 - 46 - 46 - 46, Screen.height - 48, 42, 42), string.Empty, buttonStyle))
        {
            // Info sets sub-page 0, using the leftmost button at Screen.width - 336.
            unit = entity;
            unitMenu = 0;
        }
        GUI.DrawTexture(new Rect(Screen.width - 152 - 46 - 46 - 46 - 46, Screen.height - 48, 42, 42), tile_info);
    }
}
