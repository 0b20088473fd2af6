/*
 * Starts the host scene, runs sixty frames and checks the screen text shows each main-menu label
 * in quotes.
 */
using Xunit;

public class HostTests
{
    [Fact]
    public void TheHostsSceneShowsTheMainMenu()
    {
        var host = Harness.Start();
        host.Frames(60);
        string screen = UnityEngine.GUI.ScreenText();
        foreach (string item in new[] { "New Game", "Load Game", "Video", "Credits", "Exit" })
            Assert.Contains("\"" + item + "\"", screen);
    }
}
