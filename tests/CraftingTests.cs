// Crafting: the crafting menu, the crafters at their workshops, keep-in-storage and the
// resource, crafting queue and storage windows, on seed 8's settlement (a carpenter, a blacksmith and
// a tailor; 6 wood logs in the wagon).
using System;
using System.Linq;
using Host;
using Timber_and_Stone;
using UnityEngine;
using Xunit;

public class CraftingTests
{
    const int Logs = 2, Planks = 26, CopperOre = 12, Coal = 9, CopperBar = 16, SteelBar = 20, FlintKnife = 60, StoneHammer = 93, SteelPlateHelm = 73, CopperTippedArrows = 88;

    static ResourceManager Stock { get { return AManager<ResourceManager>.getInstance(); } }
    static CraftingManager Crafting { get { return AManager<CraftingManager>.getInstance(); } }
    static string Queue { get { return string.Join(",", Crafting.craftingQue.Select(w => w.resource.resourceName)); } }

    /// <summary>Starts placing a structure as its structures-menu button does, and clicks the first spot where it can stand.</summary>
    internal static BuildStructure Place(ScriptRunner host, int slot)
    {
        ControlPlayer cp = AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>();
        cp.designType = eDesignType.STRUCTURE;
        cp.buildObj = Stock.buildObjects[slot];
        cp.StartDesigning();
        for (int y = 400; y < 900; y += 40)
            for (int x = 600; x < 1400; x += 40)
            {
                Input.SetMousePosition(x, Screen.height - y);
                host.Frames(2);
                BuildStructure b = cp.currentSelectBox.GetComponent<BuildStructure>();
                if (!b.canBuild) continue;
                host.Click(x, y, 0);
                return b;
            }
        throw new InvalidOperationException("no spot for " + cp.buildObj.name);
    }

    /// <summary>Places a structure and ends its build as a finished build ends (paid for, Build reaching 1).</summary>
    internal static BuildStructure PlaceBuilt(ScriptRunner host, int slot)
    {
        BuildStructure b = Place(host, slot);
        b.consumedResources = true;
        b.Build(1000f);
        return b;
    }

    /// <summary>Opens the crafting menu on a tab and selects a resource in its list.</summary>
    static void Select(ScriptRunner host, string tab, string resource)
    {
        if (!GUI.lastFrame.Any(e => e.text == "Resources and Crafting")) host.ClickText("Resources");
        host.ClickText(tab);
        host.ClickText(resource);
    }

    /// <summary>Clicks a row of the crafting menu's queue list (its labels lie right of x 1208).</summary>
    static void ClickQueueRow(ScriptRunner host, string label)
    {
        GUI.Drawn d = GUI.lastFrame.Last(e => e.text == label && e.rect.x > 1208);
        host.Click(d.rect.x + 20, d.rect.y + 8, 0);
    }

    /// <summary>Seed 8's settlement with five crafts of Wood Planks (10 planks) and one of Timber queued through the crafting menu.</summary>
    static ScriptRunner QueuePlanksAndTimber()
    {
        ScriptRunner host = Harness.NewGame(8);
        Select(host, "Building", "Wood Planks");
        host.ClickText("Add 10 to Queue");
        Select(host, "Building", "Timber");
        host.ClickText("Add 1 to Queue");
        host.Frames(1);
        return host;
    }

    /// <summary>Seed 8's settler of that profession at the given level (a craft of difficulty 1 never fails from level 18).</summary>
    internal static APlayableEntity Crafter(string profession, int level)
    {
        APlayableEntity unit = AManager<UnitManager>.getInstance().playerUnits.First(u => u.getProfession().getProfessionName() == profession);
        unit.getProfession().setLevel(level);
        return unit;
    }

    static void RunUntil(ScriptRunner host, Func<bool> done, int frames)
    {
        for (int i = 0; i < frames && !done(); i += 50) host.Frames(50);
    }

    [Fact]
    public void AQueuedCraftIsMadeAtTheWorkshopFromTheStock()
    {
        ScriptRunner host = Harness.NewGame(8);
        Crafter("Carpenter", 20);
        host.ClickText("Structures");
        host.ClickText("Workshops");
        host.ClickText("Carpentry Bench");
        Input.SetMousePosition(600, Screen.height - 400);
        host.Frames(2);
        host.Click(600, 400, 0);
        RunUntil(host, () => Crafting.CheckWorkshop("Carpentry Bench"), 1500);
        Assert.True(Crafting.CheckWorkshop("Carpentry Bench"), "the carpenter builds the bench");
        Assert.Equal(2, Stock.materials[Logs]);

        host.Click(1900, 312, 0);        // the Crafting Queue window's maximise button
        Select(host, "Building", "Wood Planks");
        host.ClickText("Add 2 to Queue");
        host.Frames(1);
        Assert.Equal("Wood Planks", Queue);
        Assert.Contains(GUI.lastFrame, e => e.text == "Wood Planks x2" && e.rect.x > 1680);

        RunUntil(host, () => Crafting.craftingQue.Count == 0, 3000);
        host.Frames(1);
        Assert.Equal("", Queue);
        Assert.Equal(1, Stock.materials[Logs]);
        Assert.Equal(2, Stock.materials[Planks]);
        Assert.DoesNotContain(GUI.lastFrame, e => e.text == "Wood Planks x2");
    }

    [Fact]
    public void AStructurePutDownWhereAStoppedSettlerStandsIsBuilt()
    {
        ScriptRunner host = Harness.NewGame(8);
        Crafter("Carpenter", 20);
        // A stopped settler stays on the cell where the bench's first block goes.
        APlayableEntity stopped = AManager<UnitManager>.getInstance().playerUnits.First(u => u.getProfession().getProfessionName() != "Carpenter");
        stopped.interruptTask(SmallWorld.Task("TaskStopped"));
        host.Frames(2);
        Coordinate cell = Coordinate.FromWorld(stopped.transform.position);
        host.ClickText("Structures");
        host.ClickText("Workshops");
        host.ClickText("Carpentry Bench");
        Vector3 s = Camera.main.WorldToScreenPoint(cell.world - new Vector3(0, ChunkManager.getInstance().voxelSize / 2, 0));
        Input.SetMousePosition(s.x, s.y);
        host.Frames(2);
        BuildStructure bench = AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>().currentSelectBox.GetComponent<BuildStructure>();
        host.Click(s.x, Screen.height - s.y, 0);
        Assert.Equal(cell.absolute, Coordinate.FromChunkBlock(bench.startingChunk, bench.startingBlock).absolute);

        RunUntil(host, () => bench.isBuilt, 1500);
        Assert.True(bench.isBuilt, "built with the settler still on its cell");
        Assert.Equal(cell.absolute, Coordinate.FromWorld(stopped.transform.position).absolute);
    }

    [Fact]
    public void TheWheelOverTheToolsListScrollsItToTheCrookBelowItsView()
    {
        ScriptRunner host = Harness.NewGame(8);
        host.ClickText("Resources");
        host.ClickText("Tools");
        host.Wheel(560, 300, 9);         // nine notches down, over the list
        host.ClickText("Crook");
        host.ClickText("Add 1 to Queue");
        host.Frames(1);
        Assert.Equal("Crook", Queue);
    }

    [Fact]
    public void AFlintKnifeAndAStoneHammerQueuedFromTheToolsAreMadeByTheCarpenter()
    {
        ScriptRunner host = Harness.NewGame(8);
        Crafter("Carpenter", 20);
        int hammers = Stock.materials[StoneHammer]; // the start stock's
        Select(host, "Tools", "Flint Knife");
        host.ClickText("Add 1 to Queue");
        host.ClickText("Stone Hammer");
        host.ClickText("Add 1 to Queue");
        Assert.Equal("Flint Knife,Stone Hammer", Queue);
        RunUntil(host, () => Crafting.craftingQue.Count == 0, 3000);
        Assert.Equal(1, Stock.materials[FlintKnife]);
        Assert.Equal(hammers + 1, Stock.materials[StoneHammer]);
    }

    [Fact]
    public void ACraftWithoutItsIngredientsStaysQueuedAndTheStockIsLeftAlone()
    {
        ScriptRunner host = Harness.NewGame(8);
        PlaceBuilt(host, 0);
        Select(host, "Weapons", "Copper Tipped Arrows");   // wood logs and a copper bar; no bar in stock
        host.ClickText("Add 5 to Queue");
        host.Frames(1500);
        Assert.Equal("Copper Tipped Arrows", Queue);
        Assert.Null(Crafting.craftingQue[0].unit);
        Assert.Equal(2, Stock.materials[Logs]);
        Assert.Equal(0, Stock.materials[CopperTippedArrows]);
    }

    [Fact]
    public void KeepInStorageQueuesCraftsUntilTheStockReachesTheCount()
    {
        ScriptRunner host = Harness.NewGame(8);
        Crafter("Carpenter", 20);
        PlaceBuilt(host, 0);
        host.Click(212, 13, 0);          // the Resources window's maximise button
        host.Click(190, 114, 0);         // its Building Materials section
        host.ClickText("Wood Planks");
        host.Frames(1);
        for (int i = 0; i < 4; i++) host.Click(650, 320, 0);   // "Always maintain in storage" +
        Assert.Equal(4, Stock.keepInStorage[Planks]);
        Assert.Equal("", Queue);

        RunUntil(host, () => Stock.materials[Planks] >= 4, 4000);
        Assert.Equal(4, Stock.materials[Planks]);
        Assert.Equal(0, Stock.materials[Logs]);
        host.Frames(600);
        Assert.Equal(4, Stock.materials[Planks]);
    }

    [Fact]
    public void TheResourceWindowQueuesOneOrWithShiftFiveAndTracks()
    {
        ScriptRunner host = Harness.NewGame(8);
        host.Click(212, 13, 0);
        host.Click(190, 114, 0);
        host.ClickText("Wood Planks");
        host.Frames(1);
        host.Click(650, 294, 0);         // "Currently in the Crafting Queue" +
        Input.PressKey(KeyCode.LeftShift);
        host.Click(650, 294, 0);
        Input.ReleaseKey(KeyCode.LeftShift);
        host.Click(590, 294, 0);         // -
        Assert.Equal(5, Crafting.craftingQue.Count);
        Assert.Contains(GUI.lastFrame, e => e.text == "10" && e.rect.x == 601);   // 5 crafts of 2 planks
        host.Click(300, 353, 0);         // Track Resource
        Assert.Contains(Planks, AManager<GUIManager>.getInstance().watchedResources);
    }

    [Fact]
    public void TheQueueReorderMovesTheSelectedRunAndWithLeftShiftOneJob()
    {
        ScriptRunner host = QueuePlanksAndTimber();
        Assert.Equal("Wood Planks,Wood Planks,Wood Planks,Wood Planks,Wood Planks,Timber", Queue);

        ClickQueueRow(host, "Timber");
        host.ClickText("Move Up");
        Assert.Equal("Timber,Wood Planks,Wood Planks,Wood Planks,Wood Planks,Wood Planks", Queue);

        host.Frames(1);
        ClickQueueRow(host, "Wood Planks x10");
        Input.PressKey(KeyCode.LeftShift);
        host.ClickText("Move Up");
        Input.ReleaseKey(KeyCode.LeftShift);
        Assert.Equal("Wood Planks,Timber,Wood Planks,Wood Planks,Wood Planks,Wood Planks", Queue);

        host.Click(1900, 312, 0);        // the Crafting Queue window: its third row, then Move To Top in its side menu
        GUI.Drawn row = GUI.lastFrame.Last(e => e.text == "Wood Planks x8");
        host.Click(row.rect.x + 20, row.rect.y + 8, 0);
        GUI.Drawn top = GUI.lastFrame.Last(e => e.text == "Move To Top");
        host.Click(top.rect.x + 20, top.rect.y + 8, 0);
        Assert.Equal("Wood Planks,Wood Planks,Wood Planks,Wood Planks,Wood Planks,Timber", Queue);
    }

    [Fact]
    public void RemoveFromQueueTakesTheSelectedRunOnly()
    {
        ScriptRunner host = QueuePlanksAndTimber();
        ClickQueueRow(host, "Wood Planks x10");
        host.ClickText("Remove from Queue");
        Assert.Equal("Timber", Queue);
    }

    [Fact]
    public void AForgeWithoutFuelShowsItsBubbleAndIsNotUsed()
    {
        ScriptRunner host = Harness.NewGame(8);
        BuildStructure forge = PlaceBuilt(host, 2);
        Stock.AddResource(CopperOre, 2);
        Stock.AddResource(Coal, 2);
        Crafting.AddCraft(Stock.resourceObjects[CopperBar]);
        APlayableEntity smith = Crafter("Blacksmith", 20);
        RunUntil(host, () => smith.bubbleString == "The Forge needs fuel.", 1500);
        Assert.Equal("The Forge needs fuel.", smith.bubbleString);
        host.Frames(300);
        Assert.Single(Crafting.craftingQue);
        Assert.Equal(0, Stock.materials[CopperBar]);

        forge.Refuel(false);             // what the forge panel's coal button does on an empty forge
        RunUntil(host, () => Crafting.craftingQue.Count == 0, 3000);
        Assert.Equal(1, Stock.materials[CopperBar]);
        Assert.Equal(0, Stock.materials[CopperOre]);
        Assert.Equal(0, Stock.materials[Coal]);
    }

    [Fact]
    public void ALevelOneBlacksmithFailsAtTheFinestArmourWithItsLoss()
    {
        ScriptRunner host = Harness.NewGame(8);
        PlaceBuilt(host, 3);             // an Anvil
        APlayableEntity smith = Crafter("Blacksmith", 1);
        smith.preferences["notification.crafterfail"] = true;   // as its Preferences' "Crafting failure." sets it
        Stock.AddResource(SteelBar, 8);
        for (int i = 0; i < 4; i++) Crafting.AddCraft(Stock.resourceObjects[SteelPlateHelm]);   // difficulty 5: 85 in 100 fail at level 1
        var log = AManager<GUIManager>.getInstance().textLines;
        Time.timeScale = 4;
        RunUntil(host, () => log.Contains(smith.unitName + " failed at crafting Steel Plate Helm."), 6000);
        int failed = log.IndexOf(smith.unitName + " failed at crafting Steel Plate Helm.");
        Assert.True(failed >= 0, "no failure in 4 crafts");
        Assert.Contains("loss", log[failed + 1]);
    }

    [Fact]
    public void TheStorageCapCountsABuiltStorageAndColoursByFill()
    {
        ScriptRunner host = Harness.NewGame(8);
        host.Click(100, 12, 0);          // a click on the Resources title docks it under Storage Capacity
        host.Click(222, 13, 0);          // Storage Capacity's maximise button
        Stock.AddResource(Logs, 90);     // 96 of 100
        host.Frames(2);
        GUI.Drawn wood = GUI.lastFrame.Last(e => e.rect.y == 26 + 7 * 18 + 2);
        Assert.Equal("96/100", wood.text);
        Assert.Equal(Color.red, wood.color);

        PlaceBuilt(host, 12);            // a Wood Pile (2 logs): 80 more for wood
        host.Frames(2);
        wood = GUI.lastFrame.Last(e => e.rect.y == 26 + 7 * 18 + 2);
        Assert.Equal("94/180", wood.text);
        Assert.Equal(Color.white, wood.color);
        Stock.AddResource(Logs, 52);
        host.Frames(2);
        wood = GUI.lastFrame.Last(e => e.rect.y == 26 + 7 * 18 + 2);
        Assert.Equal("146/180", wood.text);
        Assert.Equal(Color.yellow, wood.color);
    }

    [Fact]
    public void WindowsDockBelowTheWindowTheyAreDroppedOnAndSlideWhenItOpens()
    {
        ScriptRunner host = Harness.NewGame(8);
        ResourceWindow resources = AManager<GUIManager>.getInstance().GetComponent<ResourceWindow>();
        CraftingQueueWindow queue = AManager<GUIManager>.getInstance().GetComponent<CraftingQueueWindow>();
        host.Drag(1780, 312, 100, 400);  // the Crafting Queue title dragged onto open space
        Assert.Equal(new Vector2(2, 388), new Vector2(queue.windowRect.x, queue.windowRect.y));
        host.Drag(100, 12, 100, 398);    // the Resources title dropped onto the Crafting Queue
        Assert.Equal(new Vector2(2, 414), new Vector2(resources.windowRect.x, resources.windowRect.y));
        host.Click(212, 401, 0);         // the Crafting Queue opens and pushes Resources down
        Assert.Equal(414 + 246 - 24, resources.windowRect.y);
        host.Click(212, 401, 0);
        Assert.Equal(414, resources.windowRect.y);
    }
}
