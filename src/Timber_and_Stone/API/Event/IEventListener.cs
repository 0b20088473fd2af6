namespace Timber_and_Stone.API.Event
{
    /// <summary>
    /// Marks a class whose public [EventHandler] methods EventManager.Register collects.
    /// </summary>
    public interface IEventListener
    {
    }
}
