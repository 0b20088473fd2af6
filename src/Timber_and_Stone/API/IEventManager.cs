/*
 * Defines event handling entry points: Register takes a listener object, and Invoke takes an
 * AEvent to dispatch.
 */
#region

using Timber_and_Stone.API.Event;

#endregion

namespace Timber_and_Stone.API
{
    #region Using Directives

    #endregion

    public interface IEventManager
    {
        #region Handler registeration

        void Register(IEventListener handler);

        #endregion

        #region Event calling

        void Invoke(AEvent e);

        #endregion
    }
}
