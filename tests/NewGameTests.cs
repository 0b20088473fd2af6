/*
 * Drives the new-game start screens by clicking their drawn text, as a user would, and reads
 * progress from GUIManager.startMenu, whose values New1 to New8 name each screen reached. The main
 * test walks the whole path from map size to tile choice, world build, wagon placement and a
 * running settlement, stepping back at each stage to check that Go Back, Cancel and Find New
 * Location undo the stage. The other two tests cover the rules for settlement names and the prompt
 * before an existing save is overwritten. The helpers read GUI.lastFrame, the elements of the last
 * drawn frame, so most checks follow a click or a Frames call.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A new settlement from the main menu, through the game's own start screens (GUIManager.StartMenuGUI).</summary>
public class NewGameTests
{
    /// <summary>
    /// The scene's GUIManager singleton; its startMenu and selectedBlock are what most assertions
    /// here read.
    /// </summary>
    private static GUIManager Gui { get { return AManager<GUIManager>.getInstance(); } }

    /// <summary>
    /// Matches an element's whole text exactly, so a label such as "Biome: " must include its
    /// trailing space.
    /// </summary>
    private static bool OnScreen(string text) { return GUI.lastFrame.Any(e => e.text == text); }

    /// <summary>
    /// Takes the last TextField drawn, which on New1 is the settlement name entry.
    /// </summary>
    private static string NameField() { return GUI.lastFrame.Last(e => e.kind == "TextField").text; }

    [Fact]
    public void NewGameOnTheSmallestMapStartsASettlement()
    {
        // Error output is captured for the whole test so the end can assert that no exception text
        // was written; the finally block restores it even when an assertion fails first.
        TextWriter stderr = Console.Error;
        var errors = new StringWriter();
        Console.SetError(errors);
        try
        {
            var host = Harness.Start(1);
            host.Frames(60);
            host.ClickText("New Game");
            host.ClickText("Confirm");
            host.ClickText("Small");
            host.Frames(1);
            Assert.Equal("New5", Gui.startMenu);
            Assert.True(AManager<MapManager>.getInstance().showMap);

            // Confirm on a Marine tile does nothing; Cancel clears the selection.
            host.ClickLandTile(t => t.biome == "Marine");
            host.ClickText("Confirm");
            Assert.Equal("New5", Gui.startMenu);
            Assert.Equal("Marine", Gui.selectedBlock.biome);
            host.ClickText("Cancel");
            Assert.Null(Gui.selectedBlock);

            // A land tile's details in the Selected Location panel.
            MapData tile = host.ClickLandTile();
            host.Frames(1);
            Assert.Same(tile, Gui.selectedBlock);
            // Each label must appear exactly; the wildlife heading carries the biome in
            // parentheses, and the failure message prints the whole screen.
            foreach (string text in new[] { "Selected Location", "Biome: ", tile.biome, "Topography: ", "Trees: ", "Minerals ", "Tin: ", "Coal: ", "Wildlife  (" + tile.biome + ")" })
                Assert.True(OnScreen(text), text + "\n" + GUI.ScreenText());

            // Confirm builds the world; Go Back deletes it; confirm again rebuilds it.
            host.ClickText("Confirm");
            host.Frames(1);
            Assert.Equal("New6", Gui.startMenu);
            Assert.NotNull(AManager<ChunkManager>.getInstance().chunkArray);
            Assert.NotEmpty(AManager<TerrainObjectManager>.getInstance().shrubObjects);
            // Go Back also drops the built chunks, so a tile has to be picked and confirmed again
            // to reach New6.
            host.ClickText("Go Back");
            Assert.Equal("New5", Gui.startMenu);
            Assert.Null(AManager<ChunkManager>.getInstance().chunkArray);
            host.ClickLandTile();
            host.ClickText("Confirm");
            host.Frames(1);
            Assert.Equal("New6", Gui.startMenu);

            // Find New Location goes back to the map and takes the wagon away.
            host.ClickText("Settle Here");
            host.Frames(1);
            Assert.Equal("New7", Gui.startMenu);
            // Leaving New7 this way returns to the map, so the world is rebuilt by another pick
            // and Confirm before settling.
            host.ClickText("Find New Location");
            host.Frames(1);
            Assert.Equal("New5", Gui.startMenu);
            host.ClickLandTile();
            host.ClickText("Confirm");
            host.Frames(1);
            host.ClickText("Settle Here");

            // The wagon goes where goodPosition is true; Go Back on New8 picks it up again.
            host.PlaceWagon();
            Assert.Equal("New8", Gui.startMenu);
            host.ClickText("Go Back");
            Assert.Equal("New7", Gui.startMenu);
            host.PlaceWagon();
            host.ClickText("Start Game");
            host.Frames(1);

            Assert.True(Gui.inGame);
            UnitManager units = AManager<UnitManager>.getInstance();
            // Eight settlers, and the Distinct count shows each has a different profession.
            Assert.Equal(8, units.playerUnits.Count);
            Assert.Equal(8, units.playerUnits.Select(u => u.getProfession().getProfessionName()).Distinct().Count());
            Assert.NotEmpty(units.wildFaunaUnits);
            CraftingManager crafting = AManager<CraftingManager>.getInstance();
            Assert.Contains(crafting.builtStructures, s => s.structureName == "Camp Fire");
            Assert.Equal(1, crafting.builtStructures.Count(s => s.structureName == "Wagon"));
            ResourceManager resources = AManager<ResourceManager>.getInstance();
            // Material index 3 is checked as food; the sum only shows the stock is not empty.
            Assert.True(resources.materials[3] > 0, "food");
            Assert.True(resources.materials.Sum() > 0);

            // Play: the HUD, time advancing, settlers with tasks, nothing thrown.
            float time = AManager<TimeManager>.getInstance().time;
            // Three hundred frames of play: game time must advance and each settler must hold a
            // task.
            host.Frames(300);
            Assert.True(AManager<TimeManager>.getInstance().time > time);
            Assert.All(units.playerUnits, u => Assert.NotNull(u.peekTaskStack()));
            Assert.Contains(GUI.lastFrame, e => e.text.StartsWith("Day 1,"));
            foreach (string button in new[] { "Design", "Structures", "Resources" })
                Assert.True(OnScreen(button), button);
            Assert.DoesNotContain("Exception", errors.ToString());
        }
        finally
        {
            Console.SetError(stderr);
        }
    }

    [Fact]
    public void NamesThatCannotBeAFolderAndTheEmptyNameAreRefused()
    {
        var host = Harness.Start(1);
        host.Frames(60);
        host.ClickText("New Game");
        // Focuses, by screen point, the name field that the following Type calls write into.
        host.Click(960, 374, 0);
        // Each forbidden character is tried alone: typed, refused with the message while the
        // screen stays on New1, then erased with one backspace before the next.
        foreach (char c in "\\/:?*\"'<>|")
        {
            host.Type(c.ToString());
            host.ClickText("Confirm");
            Assert.Equal("New1", Gui.startMenu);
            Assert.Contains(GUI.lastFrame, e => e.text.StartsWith("Settlement name cannot contain"));
            host.Type("\b");
        }
        // Twenty backspaces clear the default "New Settlement", 14 characters, with room to spare.
        host.Type(new string('\b', 20));
        host.ClickText("Confirm");
        Assert.Equal("New1", Gui.startMenu);
        Assert.Equal("", NameField());

        host.Type("Riverside");
        host.ClickText("Confirm");
        Assert.Equal("New4", Gui.startMenu);
        Assert.Equal("Riverside", AManager<WorldManager>.getInstance().settlementName);
    }

    [Fact]
    public void AnExistingSaveAsksBeforeItIsOverwritten()
    {
        // An empty folder named like the default settlement is enough to make Confirm ask before
        // overwriting.
        var host = Harness.Start(1, dir => Directory.CreateDirectory(Path.Combine(dir, "saves", "New Settlement")));
        host.Frames(60);
        host.ClickText("New Game");
        // Kept so that answering No can be shown to leave the settlement name unchanged.
        string before = AManager<WorldManager>.getInstance().settlementName;
        host.ClickText("Confirm");
        Assert.Equal("New3", Gui.startMenu);
        Assert.True(OnScreen("Overwrite existing save?"));

        host.ClickText("No");
        Assert.Equal("New1", Gui.startMenu);
        Assert.Equal("New Settlement", NameField());
        Assert.Equal(before, AManager<WorldManager>.getInstance().settlementName);

        host.ClickText("Confirm");
        host.ClickText("Yes");
        Assert.Equal("New4", Gui.startMenu);
        Assert.Equal("New Settlement", AManager<WorldManager>.getInstance().settlementName);
    }
}
