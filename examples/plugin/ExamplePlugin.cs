using Timber_and_Stone.API;
using Timber_and_Stone.Event;

/// <summary>
/// The game creates this class from saves/plugin.dll and calls OnLoad, then OnEnable.
/// </summary>
public class ExamplePlugin : IPlugin
{
    public void OnLoad()
    {
        GUIManager.getInstance().AddTextLine("[plugin] loaded");
    }

    public void OnEnable()
    {
        EventManager.getInstance().Register(new LogListener());
        GUIManager.getInstance().AddTextLine("[plugin] enabled");
    }

    public void OnDisable()
    {
    }
}
