/*
 * Lazily created singleton that wires listener methods to events through reflection. Register
 * scans a listener's public methods and keeps only those with the EventHandler attribute that
 * return void and take exactly one AEvent-derived parameter; any other method is skipped without
 * notice. Each parameter type gets one EventExecutor<T>, built by reflection the first time it is
 * seen and reused after that, and the method is added at the attribute's priority. Registering the
 * same listener twice adds its methods twice, so they run twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Timber_and_Stone.API.Event;
using System.Reflection;
namespace Timber_and_Stone.Event
{
    public class EventManager : API.IEventManager
    {
        static EventManager instance = null;
        public static EventManager getInstance()
        {
            if (instance == null)
            {
                instance = new EventManager();
            }
            return instance;
        }

        private Dictionary<Type, IEventExecutor> eventExecutors = new Dictionary<Type, IEventExecutor>();

        public EventManager()
        {

        }

        public void Register(IEventListener handler)
        {
            MethodInfo[] methods = handler.GetType().GetMethods();
            foreach (MethodInfo method in methods)
            {
                API.Event.EventHandler attr = (API.Event.EventHandler)method.GetCustomAttributes(typeof(API.Event.EventHandler), false).FirstOrDefault();

                if (attr == null)
                    continue;

                if (method.ReturnType != typeof(void))
                    continue;

                ParameterInfo[] parms = method.GetParameters();
                if (parms.Length != 1)
                    continue;

                Type eType = parms[0].ParameterType;

                if (!typeof(AEvent).IsAssignableFrom(eType))
                    continue;

                IEventExecutor executor;
                if (!eventExecutors.TryGetValue(eType, out executor))
                {
                    executor =
                       (IEventExecutor)typeof(EventExecutor<>).
                       MakeGenericType(new Type[] { eType }).
                       GetConstructor(Type.EmptyTypes).
                       Invoke(new object[] { });

                    eventExecutors.Add(eType, executor);
                }

                executor.Add(handler, method, attr.eventPriority);
            }
        }

        public void Invoke(AEvent e)
        {
            IEventExecutor executor;
            // The lookup uses the exact runtime type, so a handler declared for a base event class
            // does not receive subclass events, and an event with no registered handler is
            // ignored.
            if (eventExecutors.TryGetValue(e.GetType(), out executor))
            {
                executor.Invoke(e);
            }
        }
    }
}
