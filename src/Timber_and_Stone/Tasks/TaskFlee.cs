/*
 * Moves a unit away from a threat point. It aims about four units past its own position, along the
 * line from that point, finds ground there by casting down from the world's top height, and walks
 * to the block above the hit.
 */
namespace Timber_and_Stone.Tasks{
	using System.Collections.Generic;
	using UnityEngine;
	
	class TaskFlee : ATask{

		public TaskFlee(ALivingEntity unit, Vector3 away){
			this.unit = unit;
			this.away = away;

			name = "Running for my life!";
		}

		public Vector3 away{ get; private set; }

		public ALivingEntity unit{ get; private set; }

		public override System.Collections.Generic.IEnumerable<ATask> task(){
			Vector3 v = unit.coordinate.world - away;
			v = v.normalized * 4 + unit.coordinate.world;
			v.y = AManager<WorldManager>.getInstance().topHeight;
			
			Vector3[] pickArray = null;
			
			// Up to ten downward picks jitter the aim by up to two units in x and z. If all of
			// them miss, the task ends unsuccessful.
			for(int i = 0; i < 10; i++){
				pickArray = AManager<ChunkManager>.getInstance().Pick(v + new Vector3(Random.Range(-2f, 2f), 0, Random.Range(-2f, 2f)), Vector3.down, false);
				if(pickArray != null)
					break;
			}
			if(pickArray == null)
				yield break;
			
			Coordinate target = Coordinate.FromChunkBlock(pickArray[0] + Vector3.up, pickArray[1]);
			
			TaskSmartWalk path = new TaskSmartWalk(unit, delegate(Coordinate start) {
				return new TaskGetPathToBlock(start, target, unit.collider);
			});
			yield return path;
			completedSuccessfully = path.completedSuccessfully;
			yield return new TaskWait(1);
		}

		public override void cleanup(){



			base.cleanup();
		}
		
	}
}
