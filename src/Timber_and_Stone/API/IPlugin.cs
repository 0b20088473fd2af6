namespace Timber_and_Stone.API
{
    /// <summary>
    /// Lifecycle contract for mods. OnLoad runs before game data exists, so work that needs the
    /// player belongs in OnEnable.
    /// </summary>
    public interface IPlugin
    {
        /// <summary>
        /// OnLoad is called when a plugin is loaded.
        /// Not the same as a normal constructor, since some data may not be available yet.
        /// </summary>
        void OnLoad();

        /// <summary>
        /// OnEnable is called when the game has actually started, and all of the data
        /// (such as the player) has been created. The mod won't run before it.
        /// </summary>
        void OnEnable();

        /// <summary>
        /// OnDisable is called when the game window is not active/focused
        /// </summary>
        void OnDisable();
    }
}
