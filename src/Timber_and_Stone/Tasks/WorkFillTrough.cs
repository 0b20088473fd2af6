/*
 * A work task that brings wheat to a structure and turns each unit of wheat into 0.05 of the
 * structure's fuelLevel. task() requests one wheat as required plus optional extras sized to the
 * gap below full. It then walks to the structure's working position, deposits only as much as
 * fits, and awards experience in proportion to the amount deposited.
 */
using System.Collections.Generic;
using UnityEngine;
using Timber_and_Stone.Utility;

namespace Timber_and_Stone.Tasks {
	class WorkFillTrough : AWorkTask {
		public WorkFillTrough(iPool pool, BuildStructure structure) : base(pool) {
			this.structure = structure;
			this.name = "Filling trough";
		}

		public BuildStructure structure { get; private set; }

		public override float getPriority(Coordinate coordinate) {
			// The score is the distance from the unit to the structure with a constant 32
			// subtracted, shifting it relative to tasks that do not subtract it.
			return Vector3.Distance(coordinate.absolute, Coordinate.FromWorld(structure.transform.position).absolute) - 32;
		}

		public override IEnumerable<ATask> task() {
			ItemList items = new ItemList(ItemList.Mode.All);
			// One wheat is mandatory; without it TaskGetItems fails and the task stops.
			items.choices.Add((int)Resource.ResourceNames.WHEAT);

			// One optional wheat is added per 0.05 step from the current fuelLevel up to 0.95; at
			// fuelLevel 0.5 that is about nine extras.
			for (float i = structure.fuelLevel; i < 0.95f; i += 0.05f)
				items.choices.Add(ItemList.Optional((int)Resource.ResourceNames.WHEAT));

			// Verify that we HAVE a wheat
			ATask task = new TaskGetItems(unit, items);
			yield return task;
			
			// If we don't, quit
			if (!task.completedSuccessfully) {
				unit.setBubble("I need wheat to fill the trough!");
				yield break;
			}

			// Walk To building
			ATask path = new TaskSmartWalk(
				unit,
				(Coordinate start) => {
					// GetWorkingPositions supplies p[0] as chunk and p[1] as block. A null result
					// gives the pathfinder an empty goal list.
					Vector3[] p = structure.GetWorkingPositions(unit);
					if (p == null)
						return new TaskGetPathToBlock(start, new Coordinate[] { }, unit.gameObject.collider);
					return new TaskGetPathToBlock(start, Coordinate.FromChunkBlock(p[0], p[1]), unit.gameObject.collider);
				});
			yield return path;
			if (!path.completedSuccessfully) {
				yield break;
			}
			unit.LookAtIgnoreHeight(Coordinate.FromWorld(structure.transform.position));

			// The amount deposited is the smaller of the wheat carried and the whole 0.05 steps
			// left below 1. For example, carrying 3 at fuelLevel 0.6 gives min(3, about 8) = 3,
			// raising the level to about 0.75 and giving ceil(8 × 3 / 20) = 2 experience.
			int numWheat = Mathf.Min(unit.inventory.Quantity((int)Resource.ResourceNames.WHEAT), Mathf.FloorToInt((1f - structure.fuelLevel) / 0.05f));
			// Take wheat
			unit.inventory.Remove((int)Resource.ResourceNames.WHEAT, numWheat);

			// Fill trough
			structure.fuelLevel += 0.05f * numWheat;

			// Give the worker some experience
			unit.getProfession().AddExperience(Mathf.CeilToInt(8 * numWheat / 20f));
			completedSuccessfully = true;
			yield break;
		}

		public override void cleanup() {
			unit.PlayAnimation(ALivingEntity.Animations.Idle);
			base.cleanup();
		}
	}
}
