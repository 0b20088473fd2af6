/*
 * Draws a scrollable preferences panel for one unit with Unity's immediate-mode GUI. It reads each
 * setting from unit.preferences and writes back whatever the player changes during the same call.
 * The panel has four headed sections (General, Autonomy, Notifications and Sleep), and the
 * profession string decides which rows appear under Autonomy and Notifications. Every control is
 * placed by a running row counter, so a row's height on screen depends on how many rows were drawn
 * before it. Three fields kept outside the method carry state between calls: the scroll position
 * and two flags that say which sleep drop-down list is open.
 */
using UnityEngine;
using System;

public partial class GUIManager : AManager<GUIManager>
{
    /// <summary>
    /// Takes the profession name, which is matched exactly and case-sensitively against fixed
    /// strings, and the window rectangle the panel sits in. A profession with no matching branch
    /// still gets every section header and the whole Sleep section. Nothing is returned; all
    /// changes go straight into unit.preferences or into the three state fields. It issues GUI
    /// calls, so it has to run inside an OnGUI pass, where it is executed again for each GUI event.
    /// </summary>
    public void UnitPreferrences(String profession, Rect window)
    {
        // Viewport inset inside the window: 10 px on each side, 72 px from the top and 12 px from
        // the bottom. For a window at (100, 50) sized 440×500, this gives (110, 122, 420, 416).
        Rect pos = new Rect(window.xMin + 10, window.yMin + 72, window.width - 20, window.height - 72 - 12);
        // The content size is fixed at 50 wide by 1000 tall and does not depend on the row count,
        // so the scrollable height is the same for every profession.
        Rect space = new Rect(0, 0, 50, 1000);
        
        // The returned offset is stored back into the field so the scroll position carries over to
        // the next GUI call. Everything until EndScrollView is laid out in coordinates local to
        // the scroll content, which is why x starts at 14 rather than at the window edge.
        preferencesScrollPosition = GUI.BeginScrollView(pos, preferencesScrollPosition, space);
        
        // Running row index with 24 px per row. A header box's top is 10 + maxRows * 24, and
        // labels and toggles sit at 14 + maxRows * 24, which puts text 4 px below the box edge.
        int maxRows = 0;
        
        //General
        GUI.Box(new Rect(14, 10, 400, 24), string.Empty, boxStyle);
        // Label width 400 - 32 - 10 = 358 makes the text end at x=376, inside the 400 px header
        // box that spans x=14 to 414.
        GUI.Label(new Rect(18, 14, 400 - 32 - 10, 24), "General", textStyle);
        maxRows++;
        
        // This second increment leaves an empty spacer row. With General on row 0, the Autonomy
        // header lands on row 2: its box is at y = 10 + 2*24 = 58 and its label at y = 62.
        maxRows++;
        //Autonomous
        GUI.Box(new Rect(14, 10 + (maxRows) * 24, 400, 24), string.Empty, boxStyle);
        GUI.Label(new Rect(18, 14 + (maxRows) * 24, 400 - 32 - 10, 24), "Autonomy", textStyle);            
        maxRows++;
        
        // Each toggle reads the current flag, draws it and assigns the returned value back, so a
        // click flips the stored preference in the same call. The key
        // preference.waitinhallwhileidle is reused by most professions below, so it is one
        // per-unit flag whatever the profession.
        if (profession == "Wood Chopper")
        {
            //Wait in Hall while idle
            unit.preferences["preference.waitinhallwhileidle"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["preference.waitinhallwhileidle"], "Wait in Hall while idle.");
            maxRows++;

            //Chop nearest trees
            unit.preferences["preference.ChopClosestTree"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["preference.ChopClosestTree"], "Independently chop nearest trees.");
            maxRows++;
        }
        
        // Forager has the longest autonomy list: the idle toggle plus four independent gathering
        // and hunting flags, one per row, so maxRows advances by five here.
        if (profession == "Forager")
        {
            //Wait in Hall while idle
            unit.preferences["preference.waitinhallwhileidle"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["preference.waitinhallwhileidle"], "Wait in Hall while idle.");
            maxRows++;
            
            //Hunt
            unit.preferences["preference.hunt.berries"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["preference.hunt.berries"], "Gather berries for food.");
            maxRows++;
            
            //Hunt
            unit.preferences["preference.hunt.chicken"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["preference.hunt.chicken"], "Hunt chicken for food and other resources.");
            maxRows++;
            
            //Hunt
            unit.preferences["preference.hunt.boar"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["preference.hunt.boar"], "Hunt boar for food and other resources.");
            maxRows++;
            
            //Hunt
            unit.preferences["preference.hunt.sheep"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["preference.hunt.sheep"], "Hunt sheep for resources.");
            maxRows++;
        }

        // Fisherman gets the idle toggle plus one fishing flag, two rows in all.
        if (profession == "Fisherman")
        { 
            //Wait in Hall while idle
            unit.preferences["preference.waitinhallwhileidle"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["preference.waitinhallwhileidle"], "Wait in Hall while idle.");
            maxRows++;

            //Fishing
            unit.preferences["preference.hunt.fish"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["preference.hunt.fish"], "Gather fish for food.");
            maxRows++;
        }

        // Tailor, Herder, Farmer and Trader each get only the shared idle toggle, in their own
        // separate branches.
        if (profession == "Tailor")
        {
            //Wait in Hall while idle
            unit.preferences["preference.waitinhallwhileidle"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["preference.waitinhallwhileidle"], "Wait in Hall while idle.");
            maxRows++;
        }

        if (profession == "Herder")
        {
            //Wait in Hall while idle
            unit.preferences["preference.waitinhallwhileidle"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["preference.waitinhallwhileidle"], "Wait in Hall while idle.");
            maxRows++;
        }
        
        // These four professions share one branch and show only the idle toggle. Builder and Miner
        // have separate branches because they also get the sight-range toggle.
        if (profession == "Blacksmith" || profession == "Carpenter" || profession == "Stone Mason" || profession == "Engineer")
        {
            //Wait in Hall while idle
            unit.preferences["preference.waitinhallwhileidle"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["preference.waitinhallwhileidle"], "Wait in Hall while idle.");
            maxRows++;
        }
        
        // Builder and Miner both write the same preference.sightrangelimit key, so the flag keeps
        // its meaning when it is read for either profession.
        if (profession == "Builder")
        {
            //Wait in Hall while idle
            unit.preferences["preference.waitinhallwhileidle"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["preference.waitinhallwhileidle"], "Wait in Hall while idle.");
            maxRows++;
            
            //Limit idle find work to range of sight
            unit.preferences["preference.sightrangelimit"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["preference.sightrangelimit"], "Limit work finding to range of sight.");
            maxRows++;
        }
        
        if (profession == "Miner")
        {
            //Wait in Hall while idle
            unit.preferences["preference.waitinhallwhileidle"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["preference.waitinhallwhileidle"], "Wait in Hall while idle.");
            maxRows++;
            
            //Limit idle find work to range of sight
            unit.preferences["preference.sightrangelimit"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["preference.sightrangelimit"], "Limit work finding to range of sight.");
            maxRows++;
        }
        
        if (profession == "Farmer")
        {
            //Wait in Hall while idle
            unit.preferences["preference.waitinhallwhileidle"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["preference.waitinhallwhileidle"], "Wait in Hall while idle.");
            maxRows++;
        }
        
        // Archer options act as a radio group of five. Each click sets exactly one of the five
        // flags and clears the rest, and the toggles only display the stored state.
        if (profession == "Archer")
        {
            // An invisible button covering the row takes the click. It is drawn first on the same
            // rectangle as the toggle below it. When it fires, patrol is set and the other four
            // options are cleared.
            if (GUI.Button(new Rect(14, 14 + (maxRows) * 24, 400, 24), string.Empty, hiddenButtonStyle))
            {
                unit.preferences["preference.patrol"] = true;
                unit.preferences["preference.guard"] = false;
                unit.preferences["preference.operatesiege"] = false;
                unit.preferences["preference.train.archer"] = false;
                unit.preferences["preference.default"] = false;
            }
            // This toggle's return value is discarded, so clicking it cannot clear the chosen
            // option. It only shows whether preference.patrol is checked.
            GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["preference.patrol"], "Walk patrol routes.");
            maxRows++;
            
            // Same hidden-button pattern, one row lower, selecting guard.
            if (GUI.Button(new Rect(14, 14 + (maxRows) * 24, 400, 24), string.Empty, hiddenButtonStyle))
            {
                unit.preferences["preference.patrol"] = false;
                unit.preferences["preference.guard"] = true;
                unit.preferences["preference.operatesiege"] = false;
                unit.preferences["preference.train.archer"] = false;
                unit.preferences["preference.default"] = false;
            }
            GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["preference.guard"], "Stand at guard positions.");
            maxRows++;
            
            // Selecting siege operation clears patrol, guard, training and default.
            if (GUI.Button(new Rect(14, 14 + (maxRows) * 24, 400, 24), string.Empty, hiddenButtonStyle))
            {
                unit.preferences["preference.patrol"] = false;
                unit.preferences["preference.guard"] = false;
                unit.preferences["preference.operatesiege"] = true;
                unit.preferences["preference.train.archer"] = false;
                unit.preferences["preference.default"] = false;
            }
            GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["preference.operatesiege"], "Operate siege weapons.");
            maxRows++;
            
            // The training flag preference.train.archer is the only archer-specific key in this
            // group. Infantry uses preference.train.infantry in the same slot.
            if (GUI.Button(new Rect(14, 14 + (maxRows) * 24, 400, 24), string.Empty, hiddenButtonStyle))
            {
                unit.preferences["preference.patrol"] = false;
                unit.preferences["preference.guard"] = false;
                unit.preferences["preference.operatesiege"] = false;
                unit.preferences["preference.train.archer"] = true;
                unit.preferences["preference.default"] = false;
            }
            GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["preference.train.archer"], "Combat training using Archery Targets.");
            maxRows++;
            
            // Choosing "No preferred task" sets preference.default and clears the other four, so
            // the group always has one row ticked after any click.
            if (GUI.Button(new Rect(14, 14 + (maxRows) * 24, 400, 24), string.Empty, hiddenButtonStyle))
            {
                unit.preferences["preference.patrol"] = false;
                unit.preferences["preference.guard"] = false;
                unit.preferences["preference.operatesiege"] = false;
                unit.preferences["preference.train.archer"] = false;
                unit.preferences["preference.default"] = true;
            }
            GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["preference.default"], "No preferred task.");
            maxRows++;
        }
        
        // Same five-option radio group as Archer. Patrol, guard, operatesiege and default are the
        // same keys; only the training entry writes preference.train.infantry instead.
        if (profession == "Infantry")
        {
            // Hidden button selecting patrol; the toggle drawn after it is display only.
            if (GUI.Button(new Rect(14, 14 + (maxRows) * 24, 400, 24), string.Empty, hiddenButtonStyle))
            {
                unit.preferences["preference.patrol"] = true;
                unit.preferences["preference.guard"] = false;
                unit.preferences["preference.operatesiege"] = false;
                unit.preferences["preference.train.infantry"] = false;
                unit.preferences["preference.default"] = false;
            }
            GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["preference.patrol"], "Walk patrol routes.");
            maxRows++;
            
            // Selects guard and clears the other four infantry options.
            if (GUI.Button(new Rect(14, 14 + (maxRows) * 24, 400, 24), string.Empty, hiddenButtonStyle))
            {
                unit.preferences["preference.patrol"] = false;
                unit.preferences["preference.guard"] = true;
                unit.preferences["preference.operatesiege"] = false;
                unit.preferences["preference.train.infantry"] = false;
                unit.preferences["preference.default"] = false;
            }
            GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["preference.guard"], "Stand at guard positions.");
            maxRows++;
            
            // Selects siege operation for infantry.
            if (GUI.Button(new Rect(14, 14 + (maxRows) * 24, 400, 24), string.Empty, hiddenButtonStyle))
            {
                unit.preferences["preference.patrol"] = false;
                unit.preferences["preference.guard"] = false;
                unit.preferences["preference.operatesiege"] = true;
                unit.preferences["preference.train.infantry"] = false;
                unit.preferences["preference.default"] = false;
            }
            GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["preference.operatesiege"], "Operate siege weapons.");
            maxRows++;
            
            // Selects dummy training, the infantry-specific key.
            if (GUI.Button(new Rect(14, 14 + (maxRows) * 24, 400, 24), string.Empty, hiddenButtonStyle))
            {
                unit.preferences["preference.patrol"] = false;
                unit.preferences["preference.guard"] = false;
                unit.preferences["preference.operatesiege"] = false;
                unit.preferences["preference.train.infantry"] = true;
                unit.preferences["preference.default"] = false;
            }
            GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["preference.train.infantry"], "Combat training using dummies.");
            maxRows++;

            // Selects no preferred task, clearing the four specific options.
            if (GUI.Button(new Rect(14, 14 + (maxRows) * 24, 400, 24), string.Empty, hiddenButtonStyle))
            {
                unit.preferences["preference.patrol"] = false;
                unit.preferences["preference.guard"] = false;
                unit.preferences["preference.operatesiege"] = false;
                unit.preferences["preference.train.infantry"] = false;
                unit.preferences["preference.default"] = true;
            }
            GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["preference.default"], "No preferred task.");
            maxRows++;
        }
        
        // Trader, like Archer and Infantry, has no notification branch below, so it shows only the
        // Notifications header in that section.
        if (profession == "Trader")
        {
            //Wait in Hall while idle
            unit.preferences["preference.waitinhallwhileidle"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["preference.waitinhallwhileidle"], "Wait in Hall while idle.");
            maxRows++;
        }

        // Blank spacer row before the Notifications header, matching the gap between General and
        // Autonomy.
        maxRows++;
        //Notifications
        GUI.Box(new Rect(14, 10 + (maxRows) * 24, 400, 24), string.Empty, boxStyle);
        GUI.Label(new Rect(18, 14 + (maxRows) * 24, 400 - 32 - 10, 24), "Notifications", textStyle);
        maxRows++;
            
        // Notification toggles use the same read-draw-write pattern. notification.brokentool is
        // one key shared by several professions with a tool-specific caption (Axe, Tools, Shears,
        // Hammer, Pickaxe, Hoe); the caption changes but the stored flag is the same.
        if (profession == "Wood Chopper")
        {            
            //Broken Tool
            unit.preferences["notification.brokentool"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["notification.brokentool"], "Axe has broken.");
            maxRows++;
            
            //Collect
            unit.preferences["notification.collect.woodcutter"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["notification.collect.woodcutter"], "Resources collected.");
            maxRows++;
        }
        
        // Each gatherer has its own collect key (forager, fisherman, herder, farmer and so on), so
        // turning one off does not affect another profession's notifications.
        if (profession == "Forager")
        {
            //Collect
            unit.preferences["notification.collect.forager"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["notification.collect.forager"], "Resources gathered.");
            maxRows++;
        }
        
        if (profession == "Fisherman")
        {
            //Collect
            unit.preferences["notification.collect.fisherman"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["notification.collect.fisherman"], "Resources Gathered.");
            maxRows++;
        }      

        // Herder gets two rows: broken tools, then its own collect notification.
        if (profession == "Herder")
        {            
            //Broken Tool
            unit.preferences["notification.brokentool"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["notification.brokentool"], "Tools have broken.");
            maxRows++;
            
            //Collect
            unit.preferences["notification.collect.herder"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["notification.collect.herder"], "Resources collected.");
            maxRows++;
        }        

        // Tailor appears here and again in the crafting block below, so a Tailor gets three
        // notification rows in this order: broken shears, crafting success, crafting failure.
        if (profession == "Tailor")
        {            
            //Broken Tool
            unit.preferences["notification.brokentool"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["notification.brokentool"], "Shears have broken.");
            maxRows++;
        }

        // Builder shares the Hammer caption with the crafting professions but is not in the
        // crafting block that follows, so it gets only this one notification row.
        if (profession == "Engineer" || profession == "Carpenter" || profession == "Blacksmith" || profession == "Stone Mason" || profession == "Builder")
        {            
            //Broken Tool
            unit.preferences["notification.brokentool"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["notification.brokentool"], "Hammer has broken.");
            maxRows++;
        }
        
        // Crafting success and failure are two independent flags, each on its own row. They are
        // shown to the four crafting professions and to Tailor.
        if (profession == "Engineer" || profession == "Carpenter" || profession == "Blacksmith" || profession == "Stone Mason" || profession == "Tailor")
        {
            unit.preferences["notification.craftersuccess"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["notification.craftersuccess"], "Crafting success.");
            maxRows++;
            
            unit.preferences["notification.crafterfail"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["notification.crafterfail"], "Crafting failure.");
            maxRows++;
        }
        
        // Miner gets three rows: broken pickaxe, general resources and a separate ore-collected
        // flag.
        if (profession == "Miner")
        {            
            //Broken Tool
            unit.preferences["notification.brokentool"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["notification.brokentool"], "Pickaxe has broken.");
            maxRows++;
            
            //Collect
            unit.preferences["notification.collect.miner.resource"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["notification.collect.miner.resource"], "Resources collected.");
            maxRows++;
            
            //Collect
            unit.preferences["notification.collect.miner.ore"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["notification.collect.miner.ore"], "Metal Ore collected.");
            maxRows++;
        }
        
        // Farmer gets two rows: broken hoe and food harvested.
        if (profession == "Farmer")
        {            
            //Broken Tool
            unit.preferences["notification.brokentool"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["notification.brokentool"], "Hoe has broken.");
            maxRows++;
            
            //Collect
            unit.preferences["notification.collect.farmer"] = GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["notification.collect.farmer"], "Food Harvested.");
            maxRows++;
        }
        
        //Sleep
        maxRows++;
        // The Sleep header follows one blank spacer row, like the other sections, and is drawn for
        // every profession.
        GUI.Box(new Rect(14, 10 + (maxRows) * 24, 400, 24), string.Empty, boxStyle);
        GUI.Label(new Rect(18, 14 + (maxRows) * 24, 400 - 32 - 10, 24), "Sleep", textStyle);            
        maxRows++;

        // Same hidden-button pattern as the combat options. A click on either row sets its flag
        // and clears the other, so the two modes act as a two-way radio pair.
        if (GUI.Button(new Rect(14, 14 + (maxRows) * 24, 400, 24), string.Empty, hiddenButtonStyle))
        {
            unit.preferences["sleep.autonomous"] = true;
            unit.preferences["sleep.schedule"] = false;
        }
        // Display-only toggle; its return value is ignored and only the button above writes the
        // flag.
        GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["sleep.autonomous"], "Sleep autonomously based on fatigue.");
        maxRows++;

        if (GUI.Button(new Rect(14, 14 + (maxRows) * 24, 400, 24), string.Empty, hiddenButtonStyle))
        {
            unit.preferences["sleep.schedule"] = true;
            unit.preferences["sleep.autonomous"] = false;
        }
        GUI.Toggle(new Rect(14, 14 + (maxRows) * 24, 400, 24), unit.preferences["sleep.schedule"], "Scheduled sleep.");
        maxRows++;
        
        // Spacer row before the detail rows for the chosen sleep mode.
        maxRows++;
        // The autonomous and scheduled detail blocks are each tested from their own flag. The
        // buttons above set the two flags as opposites, so after a click only one block is drawn
        // on later calls.
        if (unit.preferences["sleep.autonomous"])
        {   
            // Two column captions: the left at x=48 and the right at x=230 (216 + 14), lined up
            // with the two drop-downs on the next row.
            GUI.Label(new Rect(14 + 34, 14 + (maxRows) * 24, 400 - 32 - 10, 24), "Sleep when: ", textStyle);
            GUI.Label(new Rect(216 + 14, 14 + (maxRows) * 24, 400 - 32 - 10, 24), "Awake when: ", textStyle);
            maxRows++;
            
            // Each drop-down has two states, kept in a field across calls. When closed it is one
            // button showing the current choice; when open it shows all three choices stacked.
            if (!sleepDropBox)
            {   
                // The caption comes from three flags checked in order, and a later true flag
                // overwrites an earlier one. If both winded and exhausted were set, the button
                // would read Exhausted.
                string dropBox = String.Empty;
                if (unit.preferences["sleep.autonomous.winded"])
                {
                    dropBox = "Winded";
                }
                if (unit.preferences["sleep.autonomous.fatigued"])
                {
                    dropBox = "Fatigued";
                }
                if (unit.preferences["sleep.autonomous.exhausted"])
                {
                    dropBox = "Exhausted";
                }
                
                // Opening this list also closes the wake-threshold list, so after this click only
                // this list is open.
                if (GUI.Button(new Rect(48, 10 + (maxRows) * 24, 140, 24), dropBox, buttonStyle))
                {
                    sleepDropBox = true;
                    sleepDropBox2 = false;
                }
            }
            else
            {   
                // Open state: a backdrop three rows tall (72 px) with one button per choice at
                // rows maxRows, maxRows + 1 and maxRows + 2. maxRows is not advanced for the two
                // extra rows, so the open list is drawn over whatever lies below it.
                GUI.Box(new Rect(48, 10 + (maxRows) * 24, 140, 24 * 3), string.Empty, boxStyle);
                // Choosing an entry closes the list, sets that level's flag and clears the other
                // two, so the three levels are mutually exclusive after any choice.
                if (GUI.Button(new Rect(48, 10 + (maxRows) * 24, 140, 24), "Winded", blankButtonStyle))
                {
                    sleepDropBox = false;
                    unit.preferences["sleep.autonomous.winded"] = true;
                    unit.preferences["sleep.autonomous.fatigued"] = false;
                    unit.preferences["sleep.autonomous.exhausted"] = false;
                }
                if (GUI.Button(new Rect(48, 10 + (maxRows + 1) * 24, 140, 24), "Fatigued", blankButtonStyle))
                {
                    sleepDropBox = false;
                    unit.preferences["sleep.autonomous.winded"] = false;
                    unit.preferences["sleep.autonomous.fatigued"] = true;
                    unit.preferences["sleep.autonomous.exhausted"] = false;
                }
                if (GUI.Button(new Rect(48, 10 + (maxRows + 2) * 24, 140, 24), "Exhausted", blankButtonStyle))
                {
                    sleepDropBox = false;
                    unit.preferences["sleep.autonomous.winded"] = false;
                    unit.preferences["sleep.autonomous.fatigued"] = false;
                    unit.preferences["sleep.autonomous.exhausted"] = true;
                }
            }
            
            // The second drop-down, for the wake threshold, mirrors the first at x=230 and has its
            // own open flag, sleepDropBox2.
            if (!sleepDropBox2)
            {   
                // Same overwrite order: rested, then wellrested, then energetic, so the last true
                // flag names the button.
                string dropBox = String.Empty;
                if (unit.preferences["sleep.autonomous.rested"])
                {
                    dropBox = "Rested";
                }
                if (unit.preferences["sleep.autonomous.wellrested"])
                {
                    dropBox = "Well Rested";
                }
                if (unit.preferences["sleep.autonomous.energetic"])
                {
                    dropBox = "Energetic";
                }
                
                // Opening the wake list closes the sleep-threshold list, the mirror of the first
                // drop-down's behaviour.
                if (GUI.Button(new Rect(230, 10 + (maxRows) * 24, 140, 24), dropBox, buttonStyle))
                {
                    sleepDropBox = false;
                    sleepDropBox2 = true;
                }
            }
            else
            {   
                // Backdrop and three choice buttons at x=230, stacked over the rows below in the
                // same way as the left list.
                GUI.Box(new Rect(230, 10 + (maxRows) * 24, 140, 24 * 3), string.Empty, boxStyle);
                // Each choice closes the list and leaves exactly one of rested, wellrested and
                // energetic set.
                if (GUI.Button(new Rect(230, 10 + (maxRows) * 24, 140, 24), "Rested", blankButtonStyle))
                {
                    sleepDropBox2 = false;
                    unit.preferences["sleep.autonomous.rested"] = true;
                    unit.preferences["sleep.autonomous.wellrested"] = false;
                    unit.preferences["sleep.autonomous.energetic"] = false;
                }
                if (GUI.Button(new Rect(230, 10 + (maxRows + 1) * 24, 140, 24), "Well Rested", blankButtonStyle))
                {
                    sleepDropBox2 = false;
                    unit.preferences["sleep.autonomous.rested"] = false;
                    unit.preferences["sleep.autonomous.wellrested"] = true;
                    unit.preferences["sleep.autonomous.energetic"] = false;
                }
                if (GUI.Button(new Rect(230, 10 + (maxRows + 2) * 24, 140, 24), "Energetic", blankButtonStyle))
                {
                    sleepDropBox2 = false;
                    unit.preferences["sleep.autonomous.rested"] = false;
                    unit.preferences["sleep.autonomous.wellrested"] = false;
                    unit.preferences["sleep.autonomous.energetic"] = true;
                }
            }
        }
        
        // Scheduled mode shows twelve period toggles in two columns of six rows. Unlike the
        // drop-downs, these flags are independent, so any number of periods can be on at once.
        if (unit.preferences["sleep.schedule"])
        {   
            // The caption uses the same 48 px left offset as the autonomous column captions.
            GUI.Label(new Rect(14 + 34, 14 + (maxRows) * 24, 400 - 32 - 10, 24), "Sleep during: ", textStyle);
            maxRows++;
            
            // The left column is at x=48 and the right at x=230, each 170 px wide. Both toggles in
            // a row share the same y, and maxRows advances once per pair.
            unit.preferences["sleep.schedule.midnight"] = GUI.Toggle(new Rect(48, 14 + (maxRows) * 24, 170, 24), unit.preferences["sleep.schedule.midnight"], "Midnight");
            unit.preferences["sleep.schedule.midday"] = GUI.Toggle(new Rect(216 + 14, 14 + (maxRows) * 24, 170, 24), unit.preferences["sleep.schedule.midday"], "Midday");
            maxRows++;
            
            unit.preferences["sleep.schedule.latenight"] = GUI.Toggle(new Rect(48, 14 + (maxRows) * 24, 170, 24), unit.preferences["sleep.schedule.latenight"], "Late Night");
            unit.preferences["sleep.schedule.afternoon"] = GUI.Toggle(new Rect(216 + 14, 14 + (maxRows) * 24, 170, 24), unit.preferences["sleep.schedule.afternoon"], "Afternoon");
            maxRows++;
            
            unit.preferences["sleep.schedule.dawn"] = GUI.Toggle(new Rect(48, 14 + (maxRows) * 24, 170, 24), unit.preferences["sleep.schedule.dawn"], "Dawn");
            unit.preferences["sleep.schedule.lateafternoon"] = GUI.Toggle(new Rect(216 + 14, 14 + (maxRows) * 24, 170, 24), unit.preferences["sleep.schedule.lateafternoon"], "Late Afternoon");
            maxRows++;
            
            unit.preferences["sleep.schedule.earlymorning"] = GUI.Toggle(new Rect(48, 14 + (maxRows) * 24, 170, 24), unit.preferences["sleep.schedule.earlymorning"], "Early Morning");
            unit.preferences["sleep.schedule.dusk"] = GUI.Toggle(new Rect(216 + 14, 14 + (maxRows) * 24, 170, 24), unit.preferences["sleep.schedule.dusk"], "Dusk");
            maxRows++;
            
            unit.preferences["sleep.schedule.morning"] = GUI.Toggle(new Rect(48, 14 + (maxRows) * 24, 170, 24), unit.preferences["sleep.schedule.morning"], "Morning");
            unit.preferences["sleep.schedule.evening"] = GUI.Toggle(new Rect(216 + 14, 14 + (maxRows) * 24, 170, 24), unit.preferences["sleep.schedule.evening"], "Evening");
            maxRows++;
            
            // Last pair of the grid: maxRows is not advanced inside the block after this row.
            unit.preferences["sleep.schedule.latemorning"] = GUI.Toggle(new Rect(48, 14 + (maxRows) * 24, 170, 24), unit.preferences["sleep.schedule.latemorning"], "Late Morning");
            unit.preferences["sleep.schedule.night"] = GUI.Toggle(new Rect(216 + 14, 14 + (maxRows) * 24, 170, 24), unit.preferences["sleep.schedule.night"], "Night");
        }
        
        // Counts the last schedule row when that block ran, or adds one trailing row when it was
        // skipped.
        maxRows ++;
        
        // Closes the scroll view opened at the top. Unity needs each BeginScrollView paired with
        // an EndScrollView in the same GUI call, and there is no early return between the two.
        GUI.EndScrollView();
    }
}
