/*
 * Attribute marking a method as an event handler, at most once per method, with Normal priority
 * when none is given.
 */
using System;

namespace Timber_and_Stone.API.Event
{
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
	public class EventHandler : Attribute
	{
        public EventHandler()
            : this(Priority.Normal)
        {
        }

		public EventHandler(Priority eventPriority)
		{
			this.eventPriority = eventPriority;
		}

        public Priority eventPriority { get; private set; }
	}
}
