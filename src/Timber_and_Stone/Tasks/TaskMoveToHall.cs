/*
 * Walks a unit to a random spot in the hall zone, succeeding at once if it already stands on a
 * hall block and ending without success when no hall zone exists. Success otherwise mirrors the
 * TaskSmartWalk result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Timber_and_Stone.Tasks
{
	class TaskMoveToHall: ATask
	{
		private APlayableEntity unit;
        public bool useOnlyRoads;

		public TaskMoveToHall(APlayableEntity unit)
		{
			this.unit = unit;

			name = "Waiting in hall";
		}

		/// <summary>
		/// Gets the task action IEnumerator.
		/// </summary>
		/// <returns>
		/// The task action.
		/// </returns>
		public override IEnumerable<ATask> task()
		{
			if (AManager<ChunkManager>.getInstance().chunkArray[unit.coordinate.chunk.x, unit.coordinate.chunk.y - 1, unit.coordinate.chunk.z]
				.blocks[unit.coordinate.block.x, unit.coordinate.block.y, unit.coordinate.block.z].isHall)
			{
				completedSuccessfully = true;
				yield break;
			}
			if (DesignManager.getInstance().hallZone == null)
				yield break;

			int rand = Random.Range(0, DesignManager.getInstance().hallZone.GetComponent<HallDesignation>().chunks.Count);

			// chunks and blocks are read at the same index, and the chunk is raised one layer,
			// matching the one-layer-down lookup used for the hall check above.
			Coordinate target = Coordinate.FromChunkBlock(DesignManager.getInstance().hallZone.GetComponent<HallDesignation>().chunks[rand] + Vector3.up,
			                                              DesignManager.getInstance().hallZone.GetComponent<HallDesignation>().blocks[rand]);
			// Go to the center
			TaskSmartWalk path = new TaskSmartWalk(unit, delegate(Coordinate start)
			                                       {
				// useOnlyRoads is read when TaskSmartWalk calls this delegate, so the flag must be
				// set before the task runs.
				return new TaskGetPathToBlock(start, target, unit.collider){useOnlyRoads = useOnlyRoads};
			});
			yield return path;
			if (path.completedSuccessfully)
			{
				completedSuccessfully = true;
			}
		}
	}
}
