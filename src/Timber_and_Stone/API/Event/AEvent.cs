/*
 * Base for events carrying a result; Cast tests and converts to a subtype in one call.
 */
namespace Timber_and_Stone.API.Event
{
	public abstract class AEvent
	{
		public Result result;

        public bool Cast<T>(out T o) where T : AEvent
        {
            o = this as T;

            return o != null;
        }

    }
}
