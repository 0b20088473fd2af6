/*
 * Walks a migrant to the hall by roads with up to four tries, waiting three seconds after each
 * failure and ending after the fourth; once there, it waits three more seconds and hands the unit
 * to GUIManager as the migrant.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Timber_and_Stone.Tasks
{
	class TaskMigrate: ATask
	{
		private APlayableEntity unit;

		public TaskMigrate(APlayableEntity unit)
		{
			this.unit = unit;

			name = "Migrant be comin', guys! Clear the roads!";
		}

		public override IEnumerable<ATask> task()
		{
			int attempts = 0;

			while (true)
			{
                TaskMoveToHall task = new TaskMoveToHall(unit);
                task.useOnlyRoads = true;
				yield return task;
				if (task.completedSuccessfully)
					break;
				yield return new TaskWait(3);
				attempts++;
				if (attempts >= 4)
					yield break;
			}

			yield return new TaskWait(3);

			AManager<GUIManager>.getInstance().migrant = unit;

			yield return null;
		}
		
		public override void cleanup()
		{
			base.cleanup();
		}
	}
}
