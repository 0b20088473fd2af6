/*
 * Turns four kinds of game events into lines of the on-screen text log: block changes, chunk
 * loads, invasions and deaths of playable units. Each handler builds one line and passes it to
 * Log, which adds the "[plugin] " prefix through GUIManager.
 */
using Timber_and_Stone;
using Timber_and_Stone.API.Event;

/// <summary>
/// Writes each event it receives to the game's log.
/// </summary>
public class LogListener : IEventListener
{
    [EventHandler(Priority.Monitor)]
    public void OnBlockSet(EventBlockSet e)
    {
        // A block set where there was none leaves oldBlock null, so "none" stands in its name, as
        // in "block set at 3,10,7: none -> ...".
        Log("block set at " + Text(e.coordinate.absolute) + ": "
            + (e.oldBlock == null ? "none" : e.oldBlock.getName()) + " -> " + e.newBlock.getName());
    }

    [EventHandler(Priority.Monitor)]
    public void OnChunkLoad(EventChunkLoad e)
    {
        Log("chunk loaded " + Text(e.chunk));
    }

    [EventHandler(Priority.Monitor)]
    public void OnInvasion(EventInvasion e)
    {
        Log("invasion: " + e.enemyCount + " of enemy type " + e.enemyType + " from side " + e.side);
    }

    [EventHandler(Priority.Monitor)]
    public void OnDeath(EventDeathPlayableEntity e)
    {
        Log(e.getUnit().unitName + " died");
    }

    private static void Log(string line)
    {
        GUIManager.getInstance().AddTextLine("[plugin] " + line);
    }

    private static string Text(Vector3i v)
    {
        // Writes the three coordinates with commas and no spaces; (3, 10, 7) becomes "3,10,7".
        return v.x + "," + v.y + "," + v.z;
    }
}
