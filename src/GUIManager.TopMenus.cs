/*
 * Draws the top menu bar and its dropdown panels with Unity's immediate-mode GUI, along with a
 * movable window of watched resource counts and a helper for outlined large text. MainMenus
 * recomputes the anchor points dStart, cStart and rStart from the screen width each time it runs.
 * ShowMilitary and StructuresMenu place their panels at those anchors, so they use whatever values
 * the last MainMenus call left. Submenu state is kept in the integer fields militaryMenu and
 * structuresMenu, which button clicks switch between a category list and one expanded list. Each
 * panel sets mouseInGUI while the cursor is over it, and build or guard choices go to the
 * ControlPlayer on controllerObj through designType, buildObj and StartDesigning.
 */
using UnityEngine;

public partial class GUIManager : AManager<GUIManager> {
    /// <summary>
    /// Draws text centred in location with a 2-pixel black outline, tinted with col, and leaves
    /// GUI.color white afterwards.
    /// </summary>
    public void DrawLargeTextCentered(Rect location, string text, Color col) {
        // The four black copies, shifted 2 px down, up, right and left, form the outline that
        // shows behind the coloured text drawn next.
        GUI.color = Color.black;
        GUI.Label(new Rect(location.xMin, location.yMin + 2, location.width, location.height), text, largeCenteredTextStyle);
        GUI.Label(new Rect(location.xMin, location.yMin - 2, location.width, location.height), text, largeCenteredTextStyle);
        GUI.Label(new Rect(location.xMin + 2, location.yMin, location.width, location.height), text, largeCenteredTextStyle);
        GUI.Label(new Rect(location.xMin - 2, location.yMin, location.width, location.height), text, largeCenteredTextStyle);
        // The coloured label is drawn twice over the same rect, so its alpha-blended glyph edges
        // are layered and come out denser than a single pass.
        GUI.color = col;
        GUI.Label(location, text, largeCenteredTextStyle);
        GUI.Label(location, text, largeCenteredTextStyle);
        // GUI.color is global IMGUI state, so it is reset here to keep later GUI calls in the
        // frame from being tinted.
        GUI.color = Color.white;
    }

    /// <summary>
    /// Draws the watch window: one row per entry in watchedResources, each with the resource tile
    /// and its current count from materials. It also handles the close button, dragging by the top
    /// strip and keeping the window on screen.
    /// </summary>
    public void WatchResources() {
        // Width is fixed at 88 px and height grows by 32 per row: with 3 watched resources the box
        // is 88 by 30 + 96 = 126.
        Rect boxRect = new Rect(watchWindowPosition.x, watchWindowPosition.y, (3 * 32) - 8, 30 + (watchedResources.Count * 32));

        // The background-style box is only drawn while toggleOptions[10] is false; the window
        // frame on top is always drawn.
        if (!AManager<Options>.getInstance().toggleOptions[10])
            GUI.Box(boxRect, string.Empty, boxBGStyle);
        GUI.Box(boxRect, string.Empty, windowStyle);

        for (int i = 0; i < watchedResources.Count; i++) {
            // Each watchedResources entry indexes both resourceObjects and materials, so every
            // entry must be a valid index into both.
            GUI.DrawTexture(new Rect(watchWindowPosition.x + 8, watchWindowPosition.y + 24 + (i * 32), 64, 64), AManager<ResourceManager>.getInstance().resourceObjects[watchedResources[i]].GetComponent<Resource>().tile);
            // The count is shown as right-aligned button text, and a click removes the row only
            // with the right mouse button (button 1). A left click on the count does nothing.
            if (GUI.Button(new Rect(watchWindowPosition.x, watchWindowPosition.y + 30 + (i * 32), 80, 24), string.Empty + materials[watchedResources[i]], rightTextStyle) && Event.current.button == 1) {
                watchedResources.RemoveAt(i);
            }
        }

        // The close button sits 22 px in from the right edge. Clearing the list and returning at
        // once skips the drag and clamp steps for this call.
        if (GUI.Button(new Rect(boxRect.xMax - 5 - 17, boxRect.yMin + 3, 20, 18), string.Empty, closeWindowButtonStyle)) {
            watchedResources.Clear();
            return;
        }

        // A drag starts only when the left button goes down inside the 24-px strip at the top of
        // the box. The grab offset is stored so the window keeps the same position relative to the
        // cursor while it moves.
        if (Input.GetMouseButtonDown(0)) {
            if (new Rect(boxRect.xMin, boxRect.yMin, boxRect.width, 24).Contains(Event.current.mousePosition)) {
                watchWindowClickPosition = new Vector2(Event.current.mousePosition.x - watchWindowPosition.x, Event.current.mousePosition.y - watchWindowPosition.y);
                draggingWatchWindow = true;
            }
        }

        // While the left button stays held, the window follows the cursor minus the stored offset.
        // Releasing the button ends the drag, so a new press on the strip is needed to move the
        // window again.
        if (Input.GetMouseButton(0) && draggingWatchWindow) {
            watchWindowPosition = Event.current.mousePosition - watchWindowClickPosition;
        }
        else {
            draggingWatchWindow = false;
        }

        // Uses boxRect as computed before any drag moved the window this call.
        if (boxRect.Contains(Event.current.mousePosition)) {
            mouseInGUI = true;
        }

        // The window is kept 2 px inside the screen edges: on a 1920-wide screen with the 88-wide
        // box, x is clamped to the range 2 to 1830.
        watchWindowPosition.x = Mathf.Clamp(watchWindowPosition.x, 2, Screen.width - boxRect.width - 2);
        watchWindowPosition.y = Mathf.Clamp(watchWindowPosition.y, 2, Screen.height - boxRect.height - 2);
    }

    /// <summary>
    /// Lays out the three top buttons and handles their clicks. The anchors computed here are also
    /// used by the dropdown panels drawn by ShowMilitary and StructuresMenu.
    /// </summary>
    public void MainMenus() {
        // Screen.width is an int, so the halving truncates. On a 1280-wide screen, Design starts
        // at 640 - 16 - 240 - 120 = 264, Structures at 640 - 120 = 520 and Resources at 640 + 120
        // + 16 = 776, which leaves 16-px gaps between the 240-wide buttons.
        dStart.x = (Screen.width / 2) - 16 - 240 - 120;
        dStart.y = 32;

        cStart.x = (Screen.width / 2) - 240 / 2;
        cStart.y = 32;

        rStart.x = (Screen.width / 2) + 240 / 2 + 16;
        rStart.y = 32;

        // While a first-person unit is controlled, only the hint label is shown and the method
        // returns before any menu button is drawn.
        if (controllerObj.GetComponent<ControlPlayer>().firstPersonUnit != null) {
            GUI.Label(new Rect(0, 32, Screen.width, 24), "Controlling Adventurer, press 'Cancel' key to show/hide mouse cursor. (Default: Tab)", centeredTextStyle);
            return;
        }

        //Resources
        Rect rBrect = new Rect(rStart.x, rStart.y, 240, 24);
        // Each button marks mouseInGUI while hovered, even if it is not clicked.
        if (rBrect.Contains(Event.current.mousePosition)) {
            mouseInGUI = true;
        }
        // Opening or closing the resources panel resets queuePosIndex and resPosIndex to -1 and
        // clears the selected object on the world manager's controller.
        if (GUI.Button(rBrect, "Resources", buttonStyle)) {
            showCrafting = !showCrafting;
            queuePosIndex = -1;
            resPosIndex = -1;
            AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().selectedObject = null;
        }

        //Build
        Rect cBrect = new Rect(cStart.x, cStart.y, 240, 24);
        if (cBrect.Contains(Event.current.mousePosition)) {
            mouseInGUI = true;
        }
        // Toggling the structures panel always resets structuresMenu to 0, so it reopens at the
        // category list rather than the last expanded category.
        if (GUI.Button(cBrect, "Structures", buttonStyle)) {
            showStructures = !showStructures;
            structuresMenu = 0;
        }

        //Design
        Rect dBrect = new Rect(dStart.x, dStart.y, 240, 24);
        if (dBrect.Contains(Event.current.mousePosition)) {
            mouseInGUI = true;
        }
        if (GUI.Button(dBrect, "Design", buttonStyle)) {
            // Closing Design cancels any designation in progress and clears every designation
            // sub-panel flag, including militaryMenu, so the next opening starts fresh.
            if (showDesign) {
                controllerObj.GetComponent<ControlPlayer>().CancelDesigning(true);

                showBuild = false;
                showFarm = false;
                showMine = false;
                showChop = false;
                showHall = false;
                showMilitary = false;
                militaryMenu = 0;
                showLivestock = false;
                showRoad = false;

                buildTypeChosen = false;
                farmTypeChosen = false;
            }
            else {
                // Opening Design asks DesignManager to show existing designations. The flag is
                // flipped after the branch, so the branch tests the state before the click.
                AManager<DesignManager>.getInstance().ShowDesignations();
            }
            showDesign = !showDesign;
        }
    }

    /// <summary>
    /// Draws the military dropdown under the Design anchor. militaryMenu 0 shows the list, 1 shows
    /// the active Guard Positions header, and 2 shows the active Patrol Routes header.
    /// </summary>
    public void ShowMilitary() {
        if (militaryMenu == 0) {
            // The list panel is 240 by 132, holding buttons at offsets 32, 64 and 92 below
            // dStart.y.
            Rect bgRect = new Rect(dStart.x, dStart.y, 240, 4 * 32 + 4);
            if (bgRect.Contains(Event.current.mousePosition)) {
                mouseInGUI = true;
            }
            if (!AManager<Options>.getInstance().toggleOptions[10])
                GUI.Box(bgRect, string.Empty, boxBGStyle);
            GUI.Box(bgRect, string.Empty, windowStyle);
            if (GUI.Button(new Rect(dStart.x + 8, dStart.y + 32, 222, 24), "Military", buttonStyle)) {
                showMilitary = !showMilitary;
            }
            // designType is set before StartDesigning so the designation starts in guard mode. The
            // menu then collapses to the single header shown when militaryMenu is 1.
            if (GUI.Button(new Rect(dStart.x + 8, dStart.y + 32 + 32, 222, 24), "Guard Positions", buttonStyle)) {
                militaryMenu = 1;
                controllerObj.GetComponent<ControlPlayer>().designType = eDesignType.GUARD;
                controllerObj.GetComponent<ControlPlayer>().StartDesigning();
            }
            if (GUI.Button(new Rect(dStart.x + 8, dStart.y + 32 + 32 + 28, 222, 24), "Patrol Routes", buttonStyle)) {
                militaryMenu = 2;
                controllerObj.GetComponent<ControlPlayer>().designType = eDesignType.PATROL;
                controllerObj.GetComponent<ControlPlayer>().StartDesigning();
            }
        }
        else if (militaryMenu == 1) {
            // Once collapsed, the panel shrinks to 64 px and holds only the header button for the
            // active mode.
            Rect bgRect = new Rect(dStart.x, dStart.y, 240, 2 * 32);
            if (bgRect.Contains(Event.current.mousePosition)) {
                mouseInGUI = true;
            }
            if (!AManager<Options>.getInstance().toggleOptions[10])
                GUI.Box(bgRect, string.Empty, boxBGStyle);
            GUI.Box(bgRect, string.Empty, windowStyle);
            // Clicking the header returns to the list and cancels designing with false, unlike the
            // Design button close, which passes true.
            if (GUI.Button(new Rect(dStart.x + 8, dStart.y + 24 + 8, 222, 24), "Guard Positions", buttonStyle)) {
                militaryMenu = 0;
                controllerObj.GetComponent<ControlPlayer>().CancelDesigning(false);
            }
        }
        else if (militaryMenu == 2) {
            Rect bgRect = new Rect(dStart.x, dStart.y, 240, 2 * 32);
            if (bgRect.Contains(Event.current.mousePosition)) {
                mouseInGUI = true;
            }
            if (!AManager<Options>.getInstance().toggleOptions[10])
                GUI.Box(bgRect, string.Empty, boxBGStyle);
            GUI.Box(bgRect, string.Empty, windowStyle);
            // Same collapse-and-cancel behaviour as the guard header, for patrol routes.
            if (GUI.Button(new Rect(dStart.x + 8, dStart.y + 24 + 8, 222, 24), "Patrol Routes", buttonStyle)) {
                militaryMenu = 0;
                controllerObj.GetComponent<ControlPlayer>().CancelDesigning(false);
            }
        }
    }

    /// <summary>
    /// Draws the structures dropdown under the centre anchor. structuresMenu 0 lists eight
    /// categories, and values 1 to 8 show that category's buildable entries under a header that
    /// leads back to 0.
    /// </summary>
    public void StructuresMenu() {
        // Counts rows drawn in the expanded list and sets each row's vertical offset. In each
        // branch it advances in step with i.
        int buttonsIndex = 0;
        if (structuresMenu == 0) {
            // The category panel is 264 px tall: the eight buttons sit 28 px apart from offset 28,
            // so the last ends at 28 * 8 + 24 = 248, leaving 16 px below it.
            Rect bgRect = new Rect(cStart.x, cStart.y, 240, 264);
            if (bgRect.Contains(Event.current.mousePosition)) {
                mouseInGUI = true;
            }
            if (!AManager<Options>.getInstance().toggleOptions[10])
                GUI.Box(bgRect, string.Empty, boxBGStyle);
            GUI.Box(bgRect, string.Empty, windowStyle);
            // A category button only changes structuresMenu; that category's list appears on a
            // later GUI pass.
            if (GUI.Button(new Rect(cStart.x + 8, cStart.y + 28, 222, 24), "Workshops", buttonStyle)) {
                structuresMenu = 1;
            }
            if (GUI.Button(new Rect(cStart.x + 8, cStart.y + 28 + 28, 222, 24), "Doors", buttonStyle)) {
                structuresMenu = 2;
            }
            if (GUI.Button(new Rect(cStart.x + 8, cStart.y + 28 + 28 + 28, 222, 24), "Furniture", buttonStyle)) {
                structuresMenu = 3;
            }
            if (GUI.Button(new Rect(cStart.x + 8, cStart.y + 28 + 28 + 28 + 28, 222, 24), "Military", buttonStyle)) {
                structuresMenu = 4;
            }
            if (GUI.Button(new Rect(cStart.x + 8, cStart.y + 28 + 28 + 28 + 28 + 28, 222, 24), "Siegecraft", buttonStyle)) {
                structuresMenu = 5;
            }
            if (GUI.Button(new Rect(cStart.x + 8, cStart.y + 28 + 28 + 28 + 28 + 28 + 28, 222, 24), "Lighting", buttonStyle)) {
                structuresMenu = 6;
            }
            if (GUI.Button(new Rect(cStart.x + 8, cStart.y + 28 + 28 + 28 + 28 + 28 + 28 + 28, 222, 24), "Decor", buttonStyle)) {
                structuresMenu = 7;
            }
            if (GUI.Button(new Rect(cStart.x + 8, cStart.y + 28 + 28 + 28 + 28 + 28 + 28 + 28 + 28, 222, 24), "Storage", buttonStyle)) {
                structuresMenu = 8;
            }
        }
        else if (structuresMenu == 1) {
            // The expanded panel is 68 + 28 per entry: with 3 workshops it is 152 tall, rows sit
            // at 64, 92 and 120, and the last row ends at 144.
            Rect bgRect = new Rect(cStart.x, cStart.y, 240, 68 + (indexesWorkshops.Count * 28));
            if (bgRect.Contains(Event.current.mousePosition)) {
                mouseInGUI = true;
            }
            if (!AManager<Options>.getInstance().toggleOptions[10])
                GUI.Box(bgRect, string.Empty, boxBGStyle);
            GUI.Box(bgRect, string.Empty, windowStyle);
            if (GUI.Button(new Rect(cStart.x + 8, cStart.y + 24 + 6, 222, 24), "Workshops", buttonStyle)) {
                structuresMenu = 0;
            }
            for (int i = 0; i < indexesWorkshops.Count; i++) {
                // The row button has no text and carries a tooltip of "buildstructure tooltip/"
                // followed by the buildObjects index. Clicking it sets structure mode and the
                // chosen buildObj before StartDesigning.
                if (GUI.Button(new Rect(cStart.x + 12, cStart.y + 64 + (buttonsIndex * 28), 214, 24), new GUIContent(string.Empty, "buildstructure tooltip/" + indexesWorkshops[i]), blankButtonStyle)) {
                    controllerObj.GetComponent<ControlPlayer>().designType = eDesignType.STRUCTURE;
                    controllerObj.GetComponent<ControlPlayer>().buildObj = AManager<ResourceManager>.getInstance().buildObjects[indexesWorkshops[i]];
                    controllerObj.GetComponent<ControlPlayer>().StartDesigning();
                }
                // The structure name is drawn as a label over the blank button across the full
                // panel width, so it appears centred in the panel rather than in the narrower
                // 214-px button.
                GUI.Label(new Rect(bgRect.xMin, cStart.y + 64 + (buttonsIndex * 28), bgRect.width, 24), AManager<ResourceManager>.getInstance().buildObjects[indexesWorkshops[i]].GetComponent<BuildStructure>().structureName, centeredTextStyle);

                buttonsIndex++;
            }
        }
        else if (structuresMenu == 2) {
            // Door entries follow the same layout; each value in indexesDoors must be a valid
            // index into buildObjects.
            Rect bgRect = new Rect(cStart.x, cStart.y, 240, 68 + (indexesDoors.Count * 28));
            if (bgRect.Contains(Event.current.mousePosition)) {
                mouseInGUI = true;
            }
            if (!AManager<Options>.getInstance().toggleOptions[10])
                GUI.Box(bgRect, string.Empty, boxBGStyle);
            GUI.Box(bgRect, string.Empty, windowStyle);
            if (GUI.Button(new Rect(cStart.x + 8, cStart.y + 24 + 6, 222, 24), "Doors", buttonStyle)) {
                structuresMenu = 0;
            }
            for (int i = 0; i < indexesDoors.Count; i++) {
                if (GUI.Button(new Rect(cStart.x + 12, cStart.y + 64 + (buttonsIndex * 28), 214, 24), new GUIContent(string.Empty, "buildstructure tooltip/" + indexesDoors[i]), blankButtonStyle)) {
                    controllerObj.GetComponent<ControlPlayer>().designType = eDesignType.STRUCTURE;
                    controllerObj.GetComponent<ControlPlayer>().buildObj = AManager<ResourceManager>.getInstance().buildObjects[indexesDoors[i]];
                    controllerObj.GetComponent<ControlPlayer>().StartDesigning();
                }
                GUI.Label(new Rect(bgRect.xMin, cStart.y + 64 + (buttonsIndex * 28), bgRect.width, 24), AManager<ResourceManager>.getInstance().buildObjects[indexesDoors[i]].GetComponent<BuildStructure>().structureName, centeredTextStyle);

                buttonsIndex++;
            }
        }
        else if (structuresMenu == 3) {
            // With an empty indexesFurniture the panel is 68 px tall and shows only the header.
            Rect bgRect = new Rect(cStart.x, cStart.y, 240, 68 + (indexesFurniture.Count * 28));
            if (bgRect.Contains(Event.current.mousePosition)) {
                mouseInGUI = true;
            }
            if (!AManager<Options>.getInstance().toggleOptions[10])
                GUI.Box(bgRect, string.Empty, boxBGStyle);
            GUI.Box(bgRect, string.Empty, windowStyle);
            if (GUI.Button(new Rect(cStart.x + 8, cStart.y + 24 + 6, 222, 24), "Furniture", buttonStyle)) {
                structuresMenu = 0;
            }
            for (int i = 0; i < indexesFurniture.Count; i++) {
                if (GUI.Button(new Rect(cStart.x + 12, cStart.y + 64 + (buttonsIndex * 28), 214, 24), new GUIContent(string.Empty, "buildstructure tooltip/" + indexesFurniture[i]), blankButtonStyle)) {
                    controllerObj.GetComponent<ControlPlayer>().designType = eDesignType.STRUCTURE;
                    controllerObj.GetComponent<ControlPlayer>().buildObj = AManager<ResourceManager>.getInstance().buildObjects[indexesFurniture[i]];
                    controllerObj.GetComponent<ControlPlayer>().StartDesigning();
                }
                GUI.Label(new Rect(bgRect.xMin, cStart.y + 64 + (buttonsIndex * 28), bgRect.width, 24), AManager<ResourceManager>.getInstance().buildObjects[indexesFurniture[i]].GetComponent<BuildStructure>().structureName, centeredTextStyle);

                buttonsIndex++;
            }
        }
        else if (structuresMenu == 4) {
            // Military structures are chosen here through the structure designation mode, separate
            // from the guard and patrol designations in ShowMilitary.
            Rect bgRect = new Rect(cStart.x, cStart.y, 240, 68 + (indexesMilitary.Count * 28));
            if (bgRect.Contains(Event.current.mousePosition)) {
                mouseInGUI = true;
            }
            if (!AManager<Options>.getInstance().toggleOptions[10])
                GUI.Box(bgRect, string.Empty, boxBGStyle);
            GUI.Box(bgRect, string.Empty, windowStyle);
            if (GUI.Button(new Rect(cStart.x + 8, cStart.y + 24 + 6, 222, 24), "Military", buttonStyle)) {
                structuresMenu = 0;
            }
            for (int i = 0; i < indexesMilitary.Count; i++) {
                if (GUI.Button(new Rect(cStart.x + 12, cStart.y + 64 + (buttonsIndex * 28), 214, 24), new GUIContent(string.Empty, "buildstructure tooltip/" + indexesMilitary[i]), blankButtonStyle)) {
                    controllerObj.GetComponent<ControlPlayer>().designType = eDesignType.STRUCTURE;
                    controllerObj.GetComponent<ControlPlayer>().buildObj = AManager<ResourceManager>.getInstance().buildObjects[indexesMilitary[i]];
                    controllerObj.GetComponent<ControlPlayer>().StartDesigning();
                }
                GUI.Label(new Rect(bgRect.xMin, cStart.y + 64 + (buttonsIndex * 28), bgRect.width, 24), AManager<ResourceManager>.getInstance().buildObjects[indexesMilitary[i]].GetComponent<BuildStructure>().structureName, centeredTextStyle);

                buttonsIndex++;
            }
        }
        else if (structuresMenu == 5) {
            // Siegecraft rows repeat the workshop row layout, with labels taken from each build
            // object's BuildStructure component.
            Rect bgRect = new Rect(cStart.x, cStart.y, 240, 68 + (indexesSiegecraft.Count * 28));
            if (bgRect.Contains(Event.current.mousePosition)) {
                mouseInGUI = true;
            }
            if (!AManager<Options>.getInstance().toggleOptions[10])
                GUI.Box(bgRect, string.Empty, boxBGStyle);
            GUI.Box(bgRect, string.Empty, windowStyle);
            if (GUI.Button(new Rect(cStart.x + 8, cStart.y + 24 + 6, 222, 24), "Siegecraft", buttonStyle)) {
                structuresMenu = 0;
            }
            for (int i = 0; i < indexesSiegecraft.Count; i++) {
                if (GUI.Button(new Rect(cStart.x + 12, cStart.y + 64 + (buttonsIndex * 28), 214, 24), new GUIContent(string.Empty, "buildstructure tooltip/" + indexesSiegecraft[i]), blankButtonStyle)) {
                    controllerObj.GetComponent<ControlPlayer>().designType = eDesignType.STRUCTURE;
                    controllerObj.GetComponent<ControlPlayer>().buildObj = AManager<ResourceManager>.getInstance().buildObjects[indexesSiegecraft[i]];
                    controllerObj.GetComponent<ControlPlayer>().StartDesigning();
                }
                GUI.Label(new Rect(bgRect.xMin, cStart.y + 64 + (buttonsIndex * 28), bgRect.width, 24), AManager<ResourceManager>.getInstance().buildObjects[indexesSiegecraft[i]].GetComponent<BuildStructure>().structureName, centeredTextStyle);

                buttonsIndex++;
            }
        }
        else if (structuresMenu == 6) {
            // Lighting entries use the same 28-px row pitch starting 64 px below cStart.y.
            Rect bgRect = new Rect(cStart.x, cStart.y, 240, 68 + (indexesLighting.Count * 28));
            if (bgRect.Contains(Event.current.mousePosition)) {
                mouseInGUI = true;
            }
            if (!AManager<Options>.getInstance().toggleOptions[10])
                GUI.Box(bgRect, string.Empty, boxBGStyle);
            GUI.Box(bgRect, string.Empty, windowStyle);
            if (GUI.Button(new Rect(cStart.x + 8, cStart.y + 24 + 6, 222, 24), "Lighting", buttonStyle)) {
                structuresMenu = 0;
            }
            for (int i = 0; i < indexesLighting.Count; i++) {
                if (GUI.Button(new Rect(cStart.x + 12, cStart.y + 64 + (buttonsIndex * 28), 214, 24), new GUIContent(string.Empty, "buildstructure tooltip/" + indexesLighting[i]), blankButtonStyle)) {
                    controllerObj.GetComponent<ControlPlayer>().designType = eDesignType.STRUCTURE;
                    controllerObj.GetComponent<ControlPlayer>().buildObj = AManager<ResourceManager>.getInstance().buildObjects[indexesLighting[i]];
                    controllerObj.GetComponent<ControlPlayer>().StartDesigning();
                }
                GUI.Label(new Rect(bgRect.xMin, cStart.y + 64 + (buttonsIndex * 28), bgRect.width, 24), AManager<ResourceManager>.getInstance().buildObjects[indexesLighting[i]].GetComponent<BuildStructure>().structureName, centeredTextStyle);

                buttonsIndex++;
            }
        }
        else if (structuresMenu == 7) {
            // The decor list grows downward with its entry count; only its x position follows the
            // centre anchor.
            Rect bgRect = new Rect(cStart.x, cStart.y, 240, 68 + (indexesDecor.Count * 28));
            if (bgRect.Contains(Event.current.mousePosition)) {
                mouseInGUI = true;
            }
            if (!AManager<Options>.getInstance().toggleOptions[10])
                GUI.Box(bgRect, string.Empty, boxBGStyle);
            GUI.Box(bgRect, string.Empty, windowStyle);
            if (GUI.Button(new Rect(cStart.x + 8, cStart.y + 24 + 6, 222, 24), "Decor", buttonStyle)) {
                structuresMenu = 0;
            }
            for (int i = 0; i < indexesDecor.Count; i++) {
                if (GUI.Button(new Rect(cStart.x + 12, cStart.y + 64 + (buttonsIndex * 28), 214, 24), new GUIContent(string.Empty, "buildstructure tooltip/" + indexesDecor[i]), blankButtonStyle)) {
                    controllerObj.GetComponent<ControlPlayer>().designType = eDesignType.STRUCTURE;
                    controllerObj.GetComponent<ControlPlayer>().buildObj = AManager<ResourceManager>.getInstance().buildObjects[indexesDecor[i]];
                    controllerObj.GetComponent<ControlPlayer>().StartDesigning();
                }
                GUI.Label(new Rect(bgRect.xMin, cStart.y + 64 + (buttonsIndex * 28), bgRect.width, 24), AManager<ResourceManager>.getInstance().buildObjects[indexesDecor[i]].GetComponent<BuildStructure>().structureName, centeredTextStyle);

                buttonsIndex++;
            }
        }
        else if (structuresMenu == 8) {
            // Storage is the last category; values of structuresMenu outside 0 to 8 match no
            // branch and draw nothing.
            Rect bgRect = new Rect(cStart.x, cStart.y, 240, 68 + (indexesStorage.Count * 28));
            if (bgRect.Contains(Event.current.mousePosition)) {
                mouseInGUI = true;
            }
            if (!AManager<Options>.getInstance().toggleOptions[10])
                GUI.Box(bgRect, string.Empty, boxBGStyle);
            GUI.Box(bgRect, string.Empty, windowStyle);
            if (GUI.Button(new Rect(cStart.x + 8, cStart.y + 24 + 6, 222, 24), "Storage", buttonStyle)) {
                structuresMenu = 0;
            }
            for (int i = 0; i < indexesStorage.Count; i++) {
                if (GUI.Button(new Rect(cStart.x + 12, cStart.y + 64 + (buttonsIndex * 28), 214, 24), new GUIContent(string.Empty, "buildstructure tooltip/" + indexesStorage[i]), blankButtonStyle)) {
                    controllerObj.GetComponent<ControlPlayer>().designType = eDesignType.STRUCTURE;
                    controllerObj.GetComponent<ControlPlayer>().buildObj = AManager<ResourceManager>.getInstance().buildObjects[indexesStorage[i]];
                    controllerObj.GetComponent<ControlPlayer>().StartDesigning();
                }
                GUI.Label(new Rect(bgRect.xMin, cStart.y + 64 + (buttonsIndex * 28), bgRect.width, 24), AManager<ResourceManager>.getInstance().buildObjects[indexesStorage[i]].GetComponent<BuildStructure>().structureName, centeredTextStyle);

                // The counter increments after the label, so the button and label of each row
                // share the same offset.
                buttonsIndex++;
            }
        }
    }
}
