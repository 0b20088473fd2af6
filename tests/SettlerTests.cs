// The player's handling of one settler on a new game, through the host's scene and the game's GUI:
// selection and move orders, the unit window (rename, professions, inventory, preferences), the
// settler window on the unit hotkeys, and first-person control of an adventurer; and a click on the
// selected structure's window, which the release-fired buttons rest on.
using System;
using System.Linq;
using Host;
using Timber_and_Stone;
using Timber_and_Stone.Tasks;
using UnityEngine;
using Xunit;

public class SettlerTests
{
    /// <summary>
    /// Resolved on each access rather than cached, so it always reads the controller of whichever
    /// scene Harness started last.
    /// </summary>
    static ControlPlayer Player { get { return WorldManager.getInstance().controllerObj.GetComponent<ControlPlayer>(); } }

    /// <summary>
    /// First throws if no player unit has exactly that name, so a misspelt name such as "Kendric
    /// Greenwood" fails at lookup instead of later with a null.
    /// </summary>
    static APlayableEntity Settler(string name) { return UnitManager.getInstance().playerUnits.First(u => u.unitName == name); }

    /// <summary>
    /// The true argument makes GetType throw when the type is missing, so a wrong type name fails
    /// here and never reaches taskStackContains as null.
    /// </summary>
    static Type GameType(string name) { return typeof(GUIManager).Assembly.GetType(name, true); }

    /// <summary>Left click on the settler's feet as the camera shows them; it is then selected.</summary>
    static void Select(ScriptRunner host, APlayableEntity unit)
    {
        // WorldToScreenPoint measures y from the bottom of the screen, while clicks use GUI
        // coordinates from the top left; on a 768-high screen a point at s.y 300 is clicked at
        // 468.
        Vector3 s = Camera.main.WorldToScreenPoint(unit.transform.position);
        host.Click(s.x, Screen.height - s.y, 0);
        // Assert.Same fails here if the click landed on another settler or on empty ground, rather
        // than letting a later step act on the wrong unit.
        Assert.Same(unit, Player.selectedObject);
    }

    /// <summary>One of the entity frame's buttons, from the right: 0 stop, 1 preferences, 2 items, 3 professions, 4 information.</summary>
    static void FrameButton(ScriptRunner host, int i)
    {
        // Buttons step 46 px leftward from x = Screen.width - 152, and +21 aims inside each one;
        // on a 1024-wide screen button 4 is clicked at 1024 - 152 - 184 + 21 = 709, and y is 27 px
        // above the bottom.
        host.Click(Screen.width - 152 - 46 * i + 21, Screen.height - 48 + 21, 0);
    }

    /// <summary>The ground cell under a point, found as the game finds ground: a Pick straight down.</summary>
    static Coordinate GroundBelow(Vector3 above)
    {
        // Starting above the ground matters: a Pick straight down from inside a solid block would
        // hit the wrong face.
        Vector3[] pick = ChunkManager.getInstance().Pick(above, Vector3.down);
        // Unlike WorkTests.GroundBlock, which uses only pick[0] and pick[1], this adds pick[2] to
        // the block, giving the cell the tests later compare with a settler's own coordinate after
        // she walks there.
        return Coordinate.FromChunkBlock(pick[0], pick[1] + pick[2]);
    }

    /// <summary>A right click on the ground cell as the camera shows it: a move order for the selected settler.</summary>
    static void OrderMove(ScriptRunner host, Coordinate target)
    {
        // target.world is the cell's centre; half a voxel down is the floor of that cell, the top
        // face of the block a click must hit, e.g. 0.5 below the centre when voxelSize is 1.
        Vector3 s = Camera.main.WorldToScreenPoint(target.world - new Vector3(0, ChunkManager.getInstance().voxelSize / 2, 0));
        host.Click(s.x, Screen.height - s.y, 1);
    }

    /// <summary>
    /// Checks before each frame, so a condition already true costs no frames, and checks once more
    /// after the last frame; with frames 0 it is a single done() call.
    /// </summary>
    static bool RunUntil(ScriptRunner host, Func<bool> done, int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            if (done()) return true;
            host.Frames(1);
        }
        return done();
    }

    [Fact]
    public void RenameRefusesABadCharacterAndADuplicateAndAcceptsAGoodName()
    {
        ScriptRunner host = Harness.NewGame(1);
        APlayableEntity katherine = Settler("Katherine");
        Select(host, katherine);
        FrameButton(host, 4);
        GUIManager gui = GUIManager.getInstance();
        // The window's size is fixed at 468 × 534; the rename clicks below are offsets from its
        // stored top-left corner.
        Rect window = new Rect(gui.unitWindowPosition.x, gui.unitWindowPosition.y, 468, 534);

        Action<string> rename = typed =>
        {
            host.Click(window.x + 136, window.y + 93, 0);   // the hidden button over the name
            host.Click(Screen.width / 2, 150 + 54, 0);      // the name field
            // Eighteen backspaces clear the current name first ("Katherine" is nine characters),
            // so only the typed text is left in the field.
            host.Type(new string('\b', 18) + typed);
            host.ClickText("Confirm");
        };

        // The slash is refused, so the name must still be unchanged.
        rename("Kate/");
        Assert.Equal("Katherine", katherine.unitName);
        // "Edith" already belongs to another settler, so this duplicate is refused as well.
        rename("Edith");
        Assert.Equal("Katherine", katherine.unitName);
        rename("Kate Ashford");
        Assert.Equal("Kate Ashford", katherine.unitName);
        // The window's title is drawn on the next frame, so one frame runs before GUI.lastFrame is
        // read.
        host.Frames(1);
        Assert.Contains(GUI.lastFrame, e => e.text == "Kate Ashford - Forager");
    }

    [Fact]
    public void AProfessionChosenInTheUnitWindowChangesTheWorkTaken()
    {
        ScriptRunner host = Harness.NewGame(1);
        APlayableEntity katherine = Settler("Katherine");
        Type infantryTask = GameType("Timber_and_Stone.Tasks.TaskInfantry");
        Select(host, katherine);
        FrameButton(host, 3);
        // Two seconds as a Forager with no infantry task show that the task found later comes from
        // the profession change and not from the usual start of play.
        host.Frames(120);
        Assert.False(katherine.taskStackContains(infantryTask));

        host.ClickText("Infantry");
        Assert.Equal("Infantry", katherine.getProfession().getProfessionName());
        Assert.True(RunUntil(host, () => katherine.taskStackContains(infantryTask), 300));
    }

    [Fact]
    public void AWoodChopperChopsTheClosestTreeOnlyWhenItsPreferenceIsOn()
    {
        ScriptRunner host = Harness.NewGame(1);
        APlayableEntity edith = Settler("Edith");
        Select(host, edith);
        FrameButton(host, 1);
        // A false result means all 300 frames passed without a chop, so this wait always runs its
        // full length.
        Assert.False(RunUntil(host, () => edith.taskStackContains(typeof(WorkChopTree)), 300));

        host.ClickText("Independently chop nearest trees.");
        Assert.True(edith.preferences["preference.chopclosesttree"]);
        Assert.True(RunUntil(host, () => edith.taskStackContains(typeof(WorkChopTree)), 300));
    }

    [Fact]
    public void ARightClickOnTheGroundWalksTheSelectedSettlerThere()
    {
        ScriptRunner host = Harness.NewGame(1);
        APlayableEntity katherine = Settler("Katherine");
        Select(host, katherine);
        // The ground cell three blocks left of her.
        Coordinate target = GroundBelow(katherine.transform.position + new Vector3(-3 * ChunkManager.getInstance().voxelSize, 2, 0));
        // A target equal to her own cell would pass the final check without any walk.
        Assert.NotEqual(target, katherine.coordinate);

        Type forcedMove = GameType("Timber_and_Stone.Tasks.TaskForcedMove");
        OrderMove(host, target);
        // Checked straight after the click, before any frames run under RunUntil.
        Assert.True(katherine.taskStackContains(forcedMove));
        // The order is finished once its task leaves the stack; her coordinate is then compared
        // with the target cell.
        Assert.True(RunUntil(host, () => !katherine.taskStackContains(forcedMove), 600));
        Assert.Equal(target, katherine.coordinate);
    }

    [Fact]
    public void ASettlerOnScheduledSleepSleepsInABedAndARightClickOrderGetsHerUp()
    {
        ScriptRunner host = Harness.NewGame(1);
        BuildStructure bed = CraftingTests.PlaceBuilt(host, 5);
        APlayableEntity katherine = Settler("Katherine");
        Select(host, katherine);
        katherine.preferences["sleep.autonomous"] = false;
        katherine.preferences["sleep.schedule"] = true;
        katherine.preferences["sleep.schedule.morning"] = true; // hours 8 and 9: now
        Assert.True(RunUntil(host, () => bed.isOccupied(), 1200));
        // A further 100 frames show she stays in bed and does not get up at once.
        host.Frames(100);
        Assert.True(bed.isOccupied());
        Assert.Contains("Sleeping", katherine.getWhatImDoing());

        Coordinate target = GroundBelow(bed.transform.position + new Vector3(-3 * ChunkManager.getInstance().voxelSize, 2, 0));
        OrderMove(host, target);
        Assert.True(katherine.taskStackContains(GameType("Timber_and_Stone.Tasks.TaskForcedMove")));
        // Waiting for her to arrive, not for the task to end, proves that the order got her out of
        // bed.
        Assert.True(RunUntil(host, () => katherine.coordinate == target, 600));
        Assert.False(bed.isOccupied());
    }

    [Fact]
    public void AnArchersMainHandChoiceOpensOnItsSlotAndSetsHisArrowPreference()
    {
        ScriptRunner host = Harness.NewGame(1);
        APlayableEntity kendric = Settler("Kendric Greenwood");
        Select(host, kendric);
        FrameButton(host, 2);
        GUIManager gui = GUIManager.getInstance();
        // The offset (294, 128) from the window's corner is the slot this test expects to open the
        // arrow submenu; the next assert checks that it did.
        host.Click(gui.unitWindowPosition.x + 162 + 132, gui.unitWindowPosition.y + 116 + 12, 0);
        Assert.Contains(GUI.lastFrame, e => e.text == "<   Arrow Type");

        host.ClickText("Worst Quality");
        Assert.True(kendric.preferences["inventory.archer.worstarrows"]);
        Assert.False(kendric.preferences["inventory.archer.bestarrows"]);
        // Picking a quality also closes the submenu.
        Assert.DoesNotContain(GUI.lastFrame, e => e.text == "<   Arrow Type");
    }

    [Fact]
    public void AnArcherOnBestQualityTakesTheBetterArrowsAndOneOnWorstQualityTheWeaker()
    {
        ScriptRunner host = Harness.NewGame(1);
        APlayableEntity best = Settler("Kendric Greenwood"), worst = Settler("Katherine");
        worst.setProfession(GameType("Timber_and_Stone.Profession.Human.Archer"));
        worst.preferences["inventory.archer.bestarrows"] = false;     // as the Worst Quality choice sets them
        worst.preferences["inventory.archer.worstarrows"] = true;
        ResourceManager.getInstance().AddResource(87, 5);              // Stone Tipped Arrows
        ResourceManager.getInstance().AddResource(91, 5);              // Steel Tipped Arrows

        // Both equip tasks interrupt current work, so they run now instead of waiting behind other
        // tasks.
        ATask[] equip = { SmallWorld.Task("TaskMilitaryEquip", best), SmallWorld.Task("TaskMilitaryEquip", worst) };
        best.interruptTask(equip[0]);
        worst.interruptTask(equip[1]);
        Assert.True(RunUntil(host, () => !best.taskStackContains(equip[0]) && !worst.taskStackContains(equip[1]), 1200));
        // Both archers drew from the same five of each kind, so the preference alone decides who
        // gets which arrows.
        Assert.Equal(91, best.weaponR.GetComponent<Resource>().resourceIndex);
        Assert.Equal(87, worst.weaponR.GetComponent<Resource>().resourceIndex);
    }

    [Fact]
    public void TheSettlerWindowOpensOnTheHotkeysDragsAndFollowsTheSelection()
    {
        ScriptRunner host = Harness.NewGame(1);
        HumanSettlerWindow window = GUIManager.getInstance().GetComponent<HumanSettlerWindow>();
        Select(host, Settler("Katherine"));
        host.Key(KeyCode.E);
        Assert.Same(Settler("Katherine"), window.entity);
        // 2 is the entityMenu value the E hotkey sets.
        Assert.Equal(2, window.entityMenu);

        Rect before = window.windowRect;
        host.Drag(before.x + 200, before.y + 10, before.x + 100, before.y + 300);
        // The drag moves by (-100, +290), and the window moves by the same amount; grabbing 10 px
        // below its top edge takes hold of the window itself and not a control inside it.
        Assert.Equal(new Vector2(before.x - 100, before.y + 290), new Vector2(window.windowRect.x, window.windowRect.y));

        Select(host, Settler("Tobin"));
        Assert.Same(Settler("Tobin"), window.entity);
        // The trailing space is part of the text as the window draws it.
        Assert.Contains(GUI.lastFrame, e => e.text == "Settler stats: Tobin ");
    }

    [Fact]
    public void TakeControlWalksTheAdventurerOnTheKeysAndBackToGameReturnsTheStrategyCamera()
    {
        ScriptRunner host = Harness.NewGame(1);
        ControlPlayer player = Player;
        APlayableEntity katherine = Settler("Katherine");
        Select(host, katherine);
        FrameButton(host, 3);
        host.ClickText("Adventurer");
        host.ClickText("Take Control");
        Assert.Same(katherine, player.firstPersonUnit);
        Assert.True(RunUntil(host, () => katherine.peekTaskStack() is TaskAdventure, 120));
        Assert.Same(player.adventurerCam.camera, Camera.main);

        Vector3 start = katherine.transform.position;
        Input.PressKey(KeyCode.W);
        host.Frames(30);
        Input.ReleaseKey(KeyCode.W);
        host.Frames(30);
        // Thirty frames holding W, then thirty more after releasing it, must carry her more than
        // 0.15 units in +z, which is forward since she faces north on taking control.
        Assert.True(katherine.transform.position.z - start.z > 0.15f);

        // Without the cancel key the cursor stays held in the middle, and the Back to Game click
        // could not reach its button.
        host.Key(KeyCode.Tab);   // the cancel key frees the cursor, which mouse-look holds in the middle
        host.ClickText("Back to Game");
        Assert.Null(player.firstPersonUnit);
        Assert.Same(player.RTScamera.camera, Camera.main);
    }

    [Fact]
    public void AnAdventurerLookingAtAWeaponRackOpensItsEquipmentOnTheGridKeyAndAStepClosesIt()
    {
        ScriptRunner host = Harness.NewGame(1);
        BuildStructure rack = CraftingTests.PlaceBuilt(host, 14);   // a Weapon Rack, storage 6
        APlayableEntity katherine = Settler("Katherine");
        Select(host, katherine);
        // Sent to the ground two blocks in front of the rack (south of it: she looks north when she takes control).
        Coordinate front = GroundBelow(rack.transform.position + new Vector3(0, 2, -2 * ChunkManager.getInstance().voxelSize));
        OrderMove(host, front);
        Assert.True(RunUntil(host, () => katherine.coordinate == front, 600));
        FrameButton(host, 3);
        host.ClickText("Adventurer");
        // The cursor rests on this button's centre after the click, so moving from it gives
        // mouse-look a known 40 px offset.
        Vector2 mouse = GUI.lastFrame.Last(e => e.text == "Take Control").rect.center;
        host.ClickText("Take Control");
        Assert.True(RunUntil(host, () => katherine.peekTaskStack() is TaskAdventure, 120));

        GUIManager gui = GUIManager.getInstance();
        host.Key(KeyCode.G);   // looking level, over the rack
        // Looking level, the G key finds no storage, so the later hit comes from the downward
        // look.
        Assert.Null(gui.adventureStorage);
        host.Move(mouse.x, mouse.y + 40);   // mouse-look 48 degrees down, to the rack under the cursor
        host.Key(KeyCode.G);
        Assert.Same(rack.transform, gui.adventureStorage);
        Assert.Contains(GUI.lastFrame, e => e.text == "Katherine ( Adventurer ) Equipment");

        // One step forward moves her away and closes the storage window.
        host.Key(KeyCode.W);
        Assert.Null(gui.adventureStorage);
    }

    [Fact]
    public void AButtonOnTheSelectedStructuresWindowTakesTheClickInsteadOfTheWorld()
    {
        // Buttons fire on the release, after ControlPlayer's Update has read it: the window must have
        // kept mouseInGUI set from the frame before, or the release deselects the wagon first.
        ScriptRunner host = Harness.NewGame(1);
        BuildStructure wagon = CraftingManager.getInstance().storageStructures.First(s => s.tag == "Wagon");
        // Aiming 0.1 above the wagon's base puts the click on the wagon rather than on the ground
        // beneath it.
        Vector3 p = Camera.main.WorldToScreenPoint(wagon.transform.position + new Vector3(0, 0.1f, 0));
        host.Click(p.x, Screen.height - p.y, 0);
        Assert.Same(wagon, Player.selectedObject);
        Assert.Contains(GUI.lastFrame, e => e.text == "The wagon provides 100 mass for all storage types.");
        host.ClickText("Deconstruct Wagon");
        // The selection must still be a structure and its Cancel button must be drawn; had the
        // release reached the world, the wagon would have been deselected.
        Assert.IsType<BuildStructure>(Player.selectedObject);
        Assert.Contains(GUI.lastFrame, e => e.text == "Cancel");
    }
}
