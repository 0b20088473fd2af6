/*
 * Walks a unit to one fixed chunk and block, pauses half a second resting, and reports success
 * only if the walk reached its target.
 */
namespace Timber_and_Stone.Tasks {

	using System.Collections.Generic;
	using UnityEngine;

	class TaskForcedMove : ATask {

		ALivingEntity unit;
		Vector3i chunk;
		Vector3i block;

		public TaskForcedMove(ALivingEntity unit, Vector3i chunk, Vector3i block) {
			name = "Forced Move";
			this.unit = unit;
			this.chunk = chunk;
			this.block = block;
		}
		public override IEnumerable<ATask> task(){
			
			Coordinate target = Coordinate.FromChunkBlock(chunk, block);
			
			TaskSmartWalk pathTask = new TaskSmartWalk(unit, delegate(Coordinate startCoord){
				return new TaskGetPathToBlock(startCoord, target, unit.collider);
			});

			yield return pathTask;
			yield return new TaskWait(0.5f, "Resting");

			// This is set after the pause, so the result shows only once the rest is over.
			completedSuccessfully = pathTask.completedSuccessfully;
		}
	}
}
