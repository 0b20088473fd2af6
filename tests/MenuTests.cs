// The menus and the HUD in a new settlement, driven through the game's GUI: the escape menu's options
// saved and read back by a restarted scene, a rebound key used in play, the speed controls, and the
// notification log.
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void OptionsSavedAreReadBackByARestartedGame()
    {
        var host = Harness.NewGame();
        host.Key(KeyCode.Escape);
        host.ClickText("Options");
        host.ClickText("Pause the game when enemies are sighted.");
        host.ClickText("Enable vertical sync.");
        host.ClickText("Save Changes");
        string config = File.ReadAllText("saves/config.sav");

        // A new scene in a new folder that holds this config.sav: the game reads it 0.75 s after start.
        Harness.Start(1, dir => File.WriteAllText(Path.Combine(dir, "saves", "config.sav"), config)).Frames(60);
        bool[] toggles = Options.getInstance().toggleOptions;
        Assert.False(toggles[0]);
        Assert.True(toggles[3]);
    }

    [Fact]
    public void AWindowedResolutionIsShownWindowedAfterARestart()
    {
        var host = Harness.Start(1);
        host.Frames(60);
        host.ClickText("Video");
        host.ClickText("1280 x 1024");
        host.ClickText("Windowed");
        host.ClickText("Set Resolution");
        host.ClickText("Back To Main");
        string config = File.ReadAllText("saves/config.sav");

        host = Harness.Start(1, dir => File.WriteAllText(Path.Combine(dir, "saves", "config.sav"), config));
        host.Frames(60);
        host.ClickText("Video");
        Assert.Contains(GUI.lastFrame, e => e.kind == "Toggle[x]" && e.text == "Windowed");
        Assert.False(Screen.fullScreen);
    }

    [Fact]
    public void AReboundPauseKeyPausesThePlay()
    {
        var host = Harness.NewGame();
        host.Key(KeyCode.Escape);
        host.ClickText("Controls");
        host.ClickText("Space");
        host.Key(KeyCode.K);
        host.ClickText("Confirm");
        host.ClickText("Save Changes");
        host.ClickText("Resume Game");
        Assert.Equal(1f, Time.timeScale);

        host.Key(KeyCode.Space);
        Assert.Equal(1f, Time.timeScale);
        host.Key(KeyCode.K);
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void SpeedButtonsAndThePauseKeySetTheTimeScale()
    {
        var host = Harness.NewGame();
        // The top bar's Pause, Play, Double and Frame-advance buttons, 28 px apart from x 256.
        host.Click(269, 18, 0);
        Assert.Equal(0f, Time.timeScale);
        host.Click(297, 18, 0);
        Assert.Equal(1f, Time.timeScale);
        host.Click(325, 18, 0);
        Assert.Equal(2f, Time.timeScale);

        float time = TimeManager.getInstance().time;
        host.Click(353, 18, 0);
        host.Frames(3);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(TimeManager.getInstance().time > time);

        host.Key(KeyCode.Space);
        Assert.Equal(1f, Time.timeScale);
        host.Key(KeyCode.Space);
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void ARightClickMovesAnUrgentLineIntoTheLogWhoseLinkMovesTheCamera()
    {
        var host = Harness.NewGame();
        host.Key(KeyCode.Space); // paused: the settler stays where the line points
        Transform settler = UnitManager.getInstance().playerUnits.Last().transform;
        GUIManager gui = GUIManager.getInstance();
        gui.AddTextLine("Kit has seen a wolf.", settler, true);
        host.Frames(1);

        ClickLine(host, "Kit has seen a wolf.", 1);
        Assert.Empty(gui.notificationLines);
        Assert.Equal("Kit has seen a wolf.", gui.textLines.Last());

        Transform camera = WorldManager.getInstance().controllerObj.transform;
        Assert.NotEqual(settler.position.x, camera.position.x);
        ClickLine(host, "Kit has seen a wolf.", 0);
        Assert.Equal(settler.position.x, camera.position.x, 3);
        Assert.Equal(settler.position.z, camera.position.z, 3);
    }

    /// <summary>Clicks the chat box's line with that text (drawn as " " + text).</summary>
    private static void ClickLine(ScriptRunner host, string text, int button)
    {
        Rect r = GUI.lastFrame.Last(e => e.text == " " + text).rect;
        host.Click(r.x + r.width / 2, r.y + r.height / 2, button);
    }
}
