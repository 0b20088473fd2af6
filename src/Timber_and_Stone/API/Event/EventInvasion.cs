/*
 * Invasion event holding enemy type, count and side as public ints; the Guid attribute fixes the
 * class's COM identifier.
 */
using System.Runtime.InteropServices;

namespace Timber_and_Stone.API.Event
{
	[Guid("62551466-F204-4F6D-ADBC-014F0FA1B82D")]
	public class EventInvasion : AEvent
	{
		public int enemyType;

		public int enemyCount; // count of enemies involved in the invasion

		public int side;

		public EventInvasion(int type, int count, int side)
		{
			this.enemyType = type;
			this.enemyCount = count;
			this.side = side;
		}
	}
}
