/*
 * Sends a unit to a free seat and keeps it seated for a set time. Every unoccupied chair structure
 * that offers the unit a working position becomes a walk target, and the unit paths to the nearest
 * one it can reach. The seat at the reached coordinate is then claimed. The occupied check runs
 * once before pathing and again on arrival, since another unit can take the seat during the walk.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Timber_and_Stone.Tasks{
	class TaskFindChair : ATask{

		private BuildStructure chair;
		
		private float remainingSitTime;
		
		public float maxRange;

		/// <summary>
		/// The search range defaults to 32 when not given.
		/// </summary>
		public TaskFindChair(APlayableEntity unit, float sitTime) : this(unit, sitTime, 32) {
		}

		public TaskFindChair(APlayableEntity unit, float sitTime, float maxRange){
			this.unit = unit;
			remainingSitTime = sitTime;
			this.maxRange = maxRange;
			
			name = "Sitting";
		}

		public APlayableEntity unit{ get; private set; }

		public override System.Collections.Generic.IEnumerable<ATask> task(){
			HashSet<BuildStructure> chairs = AManager<CraftingManager>.getInstance().chairStructures;
			
			Dictionary<Coordinate, BuildStructure> positions = new Dictionary<Coordinate, BuildStructure>();

			foreach (BuildStructure struc in chairs) {
				if(!struc.isOccupied()){
					if(struc.GetWorkingPositions(unit) != null){
						Vector3[] pos = struc.GetWorkingPositions(unit);
						// Positions are keyed by the working coordinate, so two seats sharing one
						// coordinate keep only the later one.
						positions[Coordinate.FromChunkBlock(pos[0], pos[1])] = struc;
					}
				}
			}
			


			Coordinate[] target = new Coordinate[positions.Count];
			int number = 0;
			foreach (KeyValuePair<Coordinate, BuildStructure> kv in positions) {
				target[number++] = kv.Key;
			}

			TaskSmartWalk<TaskGetPathToBlock> path = new TaskSmartWalk<TaskGetPathToBlock>(unit, delegate(Coordinate start) {
				return new TaskGetPathToBlock(start, target, unit.collider){
					maxRange = this.maxRange
				};
			});
			yield return path;
			if(!path.completedSuccessfully)
				yield break;

			// The walk ends on one of the keyed coordinates, which maps back to its seat.
			chair = positions[unit.coordinate];
			
			if(chair == null || chair.isOccupied())
				yield break;
				
			unit.transform.rotation = chair.transform.rotation;
			unit.transform.position = chair.transform.position;
			unit.setUsingOccupiable(chair.GetComponent<Occupiable>());
			
			// Seats tagged "Chair" use the sit animation, and any other seat uses the bench one.
			if(chair.transform.tag == "Chair")
				unit.getModel().animation.CrossFade("sit", 0.1f);
			else
				unit.getModel().animation.CrossFade("sitbench", 0.1f);
			
			unit.fatigueRate = -0.75f;
			
			yield return new TaskWait(remainingSitTime);
			
			completedSuccessfully = true;
		}
		public override void cleanup(){



			base.cleanup();
		}

	}
}
