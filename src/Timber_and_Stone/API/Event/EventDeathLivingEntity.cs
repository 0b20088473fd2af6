/*
 * Root death event, holding the living entity that died.
 */
namespace Timber_and_Stone.API.Event
{
	public class EventDeathLivingEntity : AEvent
	{
		private ALivingEntity unit;

		public EventDeathLivingEntity(ALivingEntity unit)
		{
			this.unit = unit;
		}

		public ALivingEntity getUnit()
		{
			return unit;
		}
	}
}
