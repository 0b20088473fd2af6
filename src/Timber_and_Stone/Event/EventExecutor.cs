/*
 * Keeps listener delegates for one event type, bucketed into six slots indexed by the Priority
 * value. Add binds a reflected method to its listener and returns false when the signature doesn't
 * fit DEvent. Invoke walks the slots in ascending index order and calls each listener separately,
 * so an exception from one is written to the GUI text log and the remaining listeners still run.
 */
using System;
using Timber_and_Stone.API.Event;
namespace Timber_and_Stone.Event
{
    class EventExecutor<T> : IEventExecutor where T : AEvent
    {
        private delegate void DEvent(T e);

        private DEvent[] executors = new DEvent[6];
        

        public EventExecutor()
        {
        }

        public bool Add(IEventListener handle, System.Reflection.MethodInfo method, API.Event.Priority p)
        {
            DEvent exec = 
                (DEvent)Delegate.CreateDelegate(typeof(DEvent), handle, method, false);

            if(exec == null)
            {
                return false;
            }

            executors[(int)p] += exec;
            return true;
        }

        public void Invoke(AEvent aEvent)
        {
            T e = aEvent as T;
            foreach(DEvent prio in executors)
            {
                if (prio != null)
                {
                    foreach(DEvent exec in prio.GetInvocationList())
                    {
                        try
                        {
                            exec(e);
                        }
                        catch(Exception ee)
                        {
                            AManager<GUIManager>.getInstance().AddTextLine("[err] Event: " + ee.Message);
                        }
                    }
                }                
            }
        }
    }
}
