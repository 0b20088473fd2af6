/*
 * Internal contract for storing reflected handler methods and running them for events.
 */
#region

using System.Reflection;
using Timber_and_Stone.API.Event;

#endregion

namespace Timber_and_Stone.Event
{
    internal interface IEventExecutor
    {
        #region Add and Execute event handlers

        /// <summary>
        /// Takes a listener instance with one of its methods and a Priority; the bool reports
        /// whether it was added.
        /// </summary>
        bool Add(IEventListener handle, MethodInfo method, Priority p);
        void Invoke(AEvent aEvent);

        #endregion
    }
}
