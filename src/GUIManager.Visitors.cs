/*
 * Draws the immediate-mode windows for visitor events: a merchant's trade offer, a migrant asking
 * to join, and the game-over banner. It also builds the combat log lines. The trade and migrant
 * windows pause the game by setting Time.timeScale to 0, close the other build, farm, mine,
 * crafting and military menus, and clear the selection. They resume at scale 1 once the player
 * picks a button. The trade window reads its offer from the last entries of four parallel lists,
 * while the migrant window reads both the unit passed in and the migrant field, which its buttons
 * clear.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using Timber_and_Stone.Event;
using Timber_and_Stone;
using Timber_and_Stone.Tasks;

public partial class GUIManager : AManager<GUIManager>
{
#region Trade
    /// <summary>
    /// Requires tradeAmountsTaken, tradeTypesTaken, tradeAmountsGiven and tradeTypesGiven to be
    /// non-empty, because every read uses index Count - 1. The type values index both
    /// resourceObjects and materials. "Taken" is what the player receives and "given" is what the
    /// player pays.
    /// </summary>
    public void TradeWindow()
    {
        // Clears the selection and shuts every other menu so only this window takes input; because
        // it runs on every call, those menus stay closed for as long as the window is drawn.
        AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().selectedObject = null;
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
        unit = null;
        craftingMenu = 0;
        // Checking the scale first logs "Game paused." only once rather than on each redraw of the
        // window.
        if (Time.timeScale != 0)
        {
            AddTextLine("Game paused.", null);
            Time.timeScale = 0;
        }
        // The 574-wide window sits roughly centred by offsetting 282 from mid-screen. The merchant
        // and trader portraits start 42 pixels above its top edge, so they overhang the frame.
        Rect menuRect = new Rect(Screen.width / 2 - (282), 172, 574, 182);
        GUI.Box(menuRect, "The following trade has been negotiated:", windowStyle);
        GUI.DrawTexture(new Rect(menuRect.xMin, menuRect.yMin - 42, 128, 256), merchantTexure);
        GUI.DrawTexture(new Rect(menuRect.xMax - 128, menuRect.yMin - 42, 128, 256), traderTexture);
        GUI.Label(new Rect(menuRect.xMin + 110, menuRect.yMin + 30, menuRect.width - (110 * 2), 48), "The merchant is willing to give you " + tradeAmountsTaken[tradeAmountsTaken.Count - 1] + " " + AManager<ResourceManager>.getInstance().resourceObjects[tradeTypesTaken[tradeTypesTaken.Count - 1]].GetComponent<Resource>().resourceName + " in exchange for " + tradeAmountsGiven[tradeAmountsGiven.Count - 1] + " " + AManager<ResourceManager>.getInstance().resourceObjects[tradeTypesGiven[tradeTypesGiven.Count - 1]].GetComponent<Resource>().resourceName + ".", centeredTextStyle);
        GUI.DrawTexture(new Rect(menuRect.xMin + 130, menuRect.yMin + 78, 64, 64), AManager<ResourceManager>.getInstance().resourceObjects[tradeTypesTaken[tradeTypesTaken.Count - 1]].GetComponent<Resource>().tile);
        GUI.Label(new Rect(menuRect.xMin + 130 + 38 + 8, menuRect.yMin + 78 + 12, 120, 24), tradeAmountsTaken[tradeAmountsTaken.Count - 1] + " " + AManager<ResourceManager>.getInstance().resourceObjects[tradeTypesTaken[tradeTypesTaken.Count - 1]].GetComponent<Resource>().resourceName, textStyle);
        GUI.Label(new Rect(menuRect.xMin + 130 + 38 + 8 + 20, menuRect.yMin + 78 + 12 + 24, 100, 24), "(" + AManager<ResourceManager>.getInstance().materials[tradeTypesTaken[tradeTypesTaken.Count - 1]] + ")", textStyle);
        GUI.DrawTexture(new Rect(menuRect.xMax - 130 - 38, menuRect.yMin + 78, 64, 64), AManager<ResourceManager>.getInstance().resourceObjects[tradeTypesGiven[tradeTypesGiven.Count - 1]].GetComponent<Resource>().tile);
        GUI.Label(new Rect(menuRect.xMin + (38 * 2) + 8 + 130 + 8 + 46, menuRect.yMin + 78 + 12, 130, 24), tradeAmountsGiven[tradeAmountsGiven.Count - 1] + " " + AManager<ResourceManager>.getInstance().resourceObjects[tradeTypesGiven[tradeTypesGiven.Count - 1]].GetComponent<Resource>().resourceName, rightTextStyle);
        GUI.Label(new Rect(menuRect.xMin + (38 * 2) + 8 + 130 - 12 + 46, menuRect.yMin + 78 + 12 + 24, 130, 24), "(" + AManager<ResourceManager>.getInstance().materials[tradeTypesGiven[tradeTypesGiven.Count - 1]] + ")", rightTextStyle);
        // GUI.Button returns true only on the click event, so the transfer below runs once per
        // click. Accept adds the received amount, reduces the paid amount, closes the window and
        // resumes time.
        if (GUI.Button(new Rect(menuRect.xMin + 154, menuRect.yMax - 34, 124, 24), "Accept", buttonStyle))
        {
            tradeWindow = false;
            AManager<ResourceManager>.getInstance().AddResource(tradeTypesTaken[tradeTypesTaken.Count - 1], tradeAmountsTaken[tradeAmountsTaken.Count - 1]);
            AManager<ResourceManager>.getInstance().ReduceResource(tradeTypesGiven[tradeTypesGiven.Count - 1], tradeAmountsGiven[tradeAmountsGiven.Count - 1], true);
            AddTextLine("Game resumed.", null);
            Time.timeScale = 1;
        }
        // Decline only closes the window and resumes time; the four trade lists are left
        // unchanged.
        if (GUI.Button(new Rect(menuRect.xMax - (154) - 124, menuRect.yMax - 34, 124, 24), "Decline", buttonStyle))
        {
            tradeWindow = false;
            AddTextLine("Game resumed.", null);
            Time.timeScale = 1;
        }
    }
#endregion Trade

#region DayTime
    /// <summary>
    /// Records the day number and the time-of-day text in the day and timeOfDay fields; it draws
    /// nothing itself.
    /// </summary>
    public void UpdateTime(int newDay, string newtime)
    {
        day = newDay;
        timeOfDay = newtime;
    }

#endregion

#region Options
    public void GameOverMenu()
    {
        // A fixed 300 by 102 banner, centred horizontally and 14 pixels from the top of the
        // screen.
        Rect menuRect = new Rect(Screen.width / 2 - (150), 14, 300, 102);
        // When toggle option 10 is off, an extra background box is drawn beneath the window frame;
        // Migrant makes the same check.
        if (!AManager<Options>.getInstance().toggleOptions[10])
        {
            GUI.Box(menuRect, "", boxBGStyle);
        }
        GUI.Box(menuRect, "", windowStyle);
        GUI.Label(new Rect(menuRect.xMin, menuRect.yMin + 28, menuRect.width, 32), "Game Over", largeCenteredTextStyle);
        GUI.Label(new Rect(menuRect.xMin, menuRect.yMin + 56, menuRect.width, 32), "All of your settlers have perished.",centeredTextStyle);
    }
#endregion

#region Battle
    // Flavor text for battle -------------------------------------------------
    public void AttackFlavorText(Transform me, string bodyPart, bool killShot, Transform attacker)
    {
        // The victim defaults to an empty name and 100 health, so a victim whose tag is not
        // handled below counts as alive unless killShot is set.
        string name = string.Empty;
        float health = 100;
        string attacked = string.Empty;

        // These defaults remain when attacker is null or its tag is not handled. A Merchant as
        // attacker, for example, matches no branch below, so its line reads "Gaia's might".
        string attackerName = "Gaia";
        string attackerAttack = "might";

        // Merchants are read through APlayableEntity like player units. The five monster tags are
        // read through Enemy, whose health field stands in the place of hitpoints.
        if (me.tag == "ControllableUnit" || me.tag == "Merchant")
        {
            name = me.GetComponent<APlayableEntity>().unitName;
            health = me.GetComponent<APlayableEntity>().hitpoints;
            if (me.GetComponent<APlayableEntity>().weaponR != null)
            {
                attacked = me.GetComponent<APlayableEntity>().weaponR.GetComponent<Equipment>().equipmentName;
            }
        }
        else if (me.tag == "Skeleton" || me.tag == "Goblin" || me.tag == "Spider" || me.tag == "Necromancer" || me.tag == "Wolf")
        {
            name = me.GetComponent<Enemy>().unitName;
            health = me.GetComponent<Enemy>().health;
            if (me.GetComponent<Enemy>().weaponR != null && me.tag != "Necromancer")
            {
                attacked = me.GetComponent<Enemy>().weaponR.GetComponent<Equipment>().equipmentName;
            }
            else
            {
                attacked = string.Empty;
            }
        }

        if (attacker != null)
        {
            // Only ControllableUnit is checked on the attacker side. Unarmed player units strike
            // with "fist" and unarmed enemies with "bite".
            if (attacker.tag == "ControllableUnit")
            {
                attackerName = attacker.GetComponent<APlayableEntity>().unitName;
                if (attacker.GetComponent<APlayableEntity>().weaponR != null)
                {
                    attackerAttack = attacker.GetComponent<APlayableEntity>().weaponR.GetComponent<Equipment>().equipmentName;
                }
                else
                {
                    attackerAttack = "fist";
                }
            }
            else
                if (attacker.tag == "Skeleton" || attacker.tag == "Goblin" || attacker.tag == "Spider" || attacker.tag == "Necromancer" || attacker.tag == "Wolf")
                {
                    attackerName = attacker.GetComponent<Enemy>().unitName;
                    if (attacker.GetComponent<Enemy>().weaponR != null)
                    {
                        attackerAttack = attacker.GetComponent<Enemy>().weaponR.GetComponent<Equipment>().equipmentName;
                    }
                    else
                    {
                        attackerAttack = "bite";
                    }
                }
        }

        string killString;
        // The killing-blow text is used when killShot is set or when the victim's health is zero
        // or less; otherwise a plain hit is logged. Example: killShot true with health 12 gives
        // the killing-blow line, but no "slain" line, since health is above 0.
        if (killShot)
        {
            killString = attackerName + "'s " + attackerAttack + " penetrates " + name + "'s " + bodyPart + " in a killing blow.";
        }
        else if (health > 0)
        { killString = attackerName + "'s " + attackerAttack + " hits " + name + " in the " + bodyPart + "."; }
        else
        { killString = attackerName + "'s " + attackerAttack + " penetrates " + name + "'s " + bodyPart + " in a killing blow."; }


        // The hit line is tied to the attacker's transform, which may be null here.
        AddTextLine(killString, attacker);
        // The slain line is tied to the victim and passes true as the third argument, as the
        // migrant acceptance does.
        if (health <= 0)
        {
            AddTextLine(name + " is slain by " + attackerName + ".", me, true);
        }
    }


    #endregion
    #region Other

    /// <summary>
    /// Shows a 670 by 400 dialog with the migrant's name, main profession and level, every
    /// profession, carried resources and traits, and Accept and Deny buttons. It pauses time and
    /// closes the other menus first, as TradeWindow does.
    /// </summary>
    public void Migrant(APlayableEntity migrantUnit)
    {
        if (UnityEngine.Time.timeScale != 0)
        {
            AddTextLine("Game paused.", null);
            UnityEngine.Time.timeScale = 0;
        }
        AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().selectedObject = null;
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
        unit = null;
        craftingMenu = 0;
        Rect bgRect = new Rect(Screen.width / 2 - (340), 100, 670, 400);
        // Flags the cursor as over the GUI while it is inside the dialog.
        if (bgRect.Contains(Event.current.mousePosition)) { mouseInGUI = true; }
        if (!AManager<Options>.getInstance().toggleOptions[10])
        {
            GUI.Box(bgRect, "", boxBGStyle);
        }
        GUI.Box(bgRect, "", windowStyle);

        DrawTextCentered(new Rect(Screen.width / 2 - (340), 100, 670, 24), "A new migrant wishes to join your settlement!");

        DrawTextLeft(new Rect(bgRect.xMin + 24, bgRect.yMin + 40, 600, 24), migrantUnit.unitName);
        DrawTextLeft(new Rect(bgRect.xMin + 30, bgRect.yMin + 68, 600, 24), "Lv. " + migrantUnit.getProfession().getLevel() + " " + migrantUnit.getProfession().getProfessionName());

        GUI.Box(new Rect(bgRect.xMin + 24, bgRect.yMin + 102, 360, 24), "", boxStyle);
        DrawTextLeft(new Rect(bgRect.xMin + 28, bgRect.yMin + 102, 360, 24), "Professions:");
        int cnt = 0;
        // Professions fill two columns 190 pixels apart, with one row per pair. Example: cnt 3
        // gives x 190 and y 24, which is the second column of the second row.
        foreach (AProfession profession in migrantUnit.getProfessions())
        {
            int x = (cnt % 2) * 190;
            int y = (cnt / 2) * 24;
            DrawTextLeft(new Rect(bgRect.xMin + x + 30, bgRect.yMin + 128 + y, 160, 24), profession.getProfessionName());
            DrawTextLeft(new Rect(bgRect.xMin + x + 180, bgRect.yMin + 128 + y, 32, 24), profession.getLevel().ToString());
            cnt++;
        }

        GUI.Box(new Rect(bgRect.xMin + 392, bgRect.yMin + 46, 250, 24), "", boxStyle);
        DrawTextLeft(new Rect(bgRect.xMin + 396, bgRect.yMin + 46, 334, 24), "Resources:");
        GUI.Box(new Rect(bgRect.xMin + 392, bgRect.yMin + 236, 250, 24), "", boxStyle);
        DrawTextLeft(new Rect(bgRect.xMin + 396, bgRect.yMin + 236, 334, 24), "Traits:");

        // Traits come from migrant.preferences, with each key checked in a fixed order. Shown
        // traits pack into two columns 126 pixels apart in 24-pixel rows starting at y 268.
        // Example: the third shown trait has traitCnt 2, so column offset 0 on row 1.
        int traitCnt = 0;
        if (migrant.preferences["trait.hardworker"])
        {
            // This first check leaves out the column term because traitCnt is always 0 at this
            // point.
            DrawTextLeft(new Rect(bgRect.xMin + 404, bgRect.yMin + 268 + (traitCnt / 2) * 24, 308, 24), "Hard Worker");
            traitCnt++;
        }
        if (migrant.preferences["trait.lazy"])
        {
            DrawTextLeft(new Rect(bgRect.xMin + 404 + ((traitCnt % 2) * 126), bgRect.yMin + 268 + (traitCnt / 2) * 24, 308, 24), "Lazy");
            traitCnt++;
        }
        if (migrant.preferences["trait.badvision"])
        {
            DrawTextLeft(new Rect(bgRect.xMin + 404 + ((traitCnt % 2) * 126), bgRect.yMin + 268 + (traitCnt / 2) * 24, 308, 24), "Bad Vision");
            traitCnt++;
        }
        if (migrant.preferences["trait.goodvision"])
        {
            DrawTextLeft(new Rect(bgRect.xMin + 404 + ((traitCnt % 2) * 126), bgRect.yMin + 268 + (traitCnt / 2) * 24, 308, 24), "Good Vision");
            traitCnt++;
        }
        if (migrant.preferences["trait.charismatic"])
        {
            DrawTextLeft(new Rect(bgRect.xMin + 404 + ((traitCnt % 2) * 126), bgRect.yMin + 268 + (traitCnt / 2) * 24, 308, 24), "Charismatic");
            traitCnt++;
        }
        if (migrant.preferences["trait.courageous"])
        {
            DrawTextLeft(new Rect(bgRect.xMin + 404 + ((traitCnt % 2) * 126), bgRect.yMin + 268 + (traitCnt / 2) * 24, 308, 24), "Courageous");
            traitCnt++;
        }
        if (migrant.preferences["trait.disloyal"])
        {
            DrawTextLeft(new Rect(bgRect.xMin + 404 + ((traitCnt % 2) * 126), bgRect.yMin + 268 + (traitCnt / 2) * 24, 308, 24), "Disloyal");
            traitCnt++;
        }
        if (migrant.preferences["trait.overeater"])
        {
            DrawTextLeft(new Rect(bgRect.xMin + 404 + ((traitCnt % 2) * 126), bgRect.yMin + 268 + (traitCnt / 2) * 24, 308, 24), "Overeater");
            traitCnt++;
        }
        if (migrant.preferences["trait.clumsy"])
        {
            DrawTextLeft(new Rect(bgRect.xMin + 404 + ((traitCnt % 2) * 126), bgRect.yMin + 268 + (traitCnt / 2) * 24, 308, 24), "Clumsy");
            traitCnt++;
        }
        if (migrant.preferences["trait.quicklearner"])
        {
            DrawTextLeft(new Rect(bgRect.xMin + 404 + ((traitCnt % 2) * 126), bgRect.yMin + 268 + (traitCnt / 2) * 24, 308, 24), "Quick Learner");
            traitCnt++;
        }
        if (migrant.preferences["trait.cowardly"])
        {
            DrawTextLeft(new Rect(bgRect.xMin + 404 + ((traitCnt % 2) * 126), bgRect.yMin + 268 + (traitCnt / 2) * 24, 308, 24), "Cowardly");
            traitCnt++;
        }
        if (migrant.preferences["trait.strongback"])
        {
            DrawTextLeft(new Rect(bgRect.xMin + 404 + ((traitCnt % 2) * 126), bgRect.yMin + 268 + (traitCnt / 2) * 24, 308, 24), "Strong Back");
            traitCnt++;
        }
        if (migrant.preferences["trait.weakback"])
        {
            DrawTextLeft(new Rect(bgRect.xMin + 404 + ((traitCnt % 2) * 126), bgRect.yMin + 268 + (traitCnt / 2) * 24, 308, 24), "Weak Back");
            traitCnt++;
        }

        int resourceCnt = 0;
        // One line per inventory entry, formatted "name x count", placed 24 pixels apart from y
        // 76; the row count has no limit.
        foreach (KeyValuePair<Resource, int> resource in migrantUnit.inventory)
        {
            DrawTextLeft(new Rect(bgRect.xMin + 404, bgRect.yMin + 76 + (resourceCnt * 24), 240, 36), resource.Key.resourceName + " x " + resource.Value);
            resourceCnt++;
        }

        // The buttons carry empty labels, and their captions are drawn over them afterwards, 4
        // pixels lower.
        if (GUI.Button(new Rect(bgRect.xMin + 100, bgRect.yMin + 340, 200, 36), "", buttonStyle))
        {
            // Accepting logs against the unit's transform, interrupts its task and sets its
            // faction to the player's ControlPlayer.
            AddTextLine(migrantUnit.unitName + " is accepted into " + AManager<WorldManager>.getInstance().settlementName + ".", migrantUnit.transform, true);
            migrantUnit.interruptTask();
            migrantUnit.faction = AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>();
            // The migrant field is added to playerUnits and its transform is removed from visitors
            // before the field is cleared, so setting migrant to null must stay after these two
            // lines.
            AManager<UnitManager>.getInstance().playerUnits.Add(migrant);
            AManager<UnitManager>.getInstance().visitors.Remove(migrant.transform);
            migrant = null;
            // Accept resumes time without logging "Game resumed.", unlike the trade buttons.
            UnityEngine.Time.timeScale = 1;
        }
        DrawLargeTextCentered(new Rect(bgRect.xMin + 100, bgRect.yMin + 340 + 4, 200, 36), "Accept Migrant");
        if (GUI.Button(new Rect(bgRect.xMin + 380, bgRect.yMin + 340, 200, 36), "", buttonStyle))
        { 
            // Denying logs with no target and hands the unit a TaskExitMapViaRoads through
            // interruptTaskIgnoreAlive, then clears migrant and resumes time.
            AddTextLine(migrantUnit.unitName + " was denied migration to " + AManager<WorldManager>.getInstance().settlementName + ".",null);
            migrantUnit.interruptTaskIgnoreAlive(new TaskExitMapViaRoads(migrantUnit));
            migrant = null;
            UnityEngine.Time.timeScale = 1;
        }
        DrawLargeTextCentered(new Rect(bgRect.xMin + 380, bgRect.yMin + 340 + 4, 200, 36), "Deny Migrant");
    }
    #endregion
}
