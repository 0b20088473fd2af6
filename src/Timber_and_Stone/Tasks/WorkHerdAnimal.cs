/*
 * Fetches a shepherd's crook and walks to a wild animal that may be moving. The unit then carries
 * the animal to a random block of the first livestock zone and marks it domesticated. While
 * carried, the animal is parented to the unit with its collider off. Cleanup detaches the animal
 * at the unit's position if the task stops mid-carry, and always turns its collider back on.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Timber_and_Stone.Utility;

namespace Timber_and_Stone.Tasks {
	class WorkHerdAnimal : AWorkTask {

		public WorkHerdAnimal (iPool pool, WildFauna animal) : base(pool) {
			this.animal = animal;
			this.name = "Herding " + animal.tag;
		}
		public WildFauna animal { get; private set; }

		public override float getPriority(Coordinate coordinate) {
			Coordinate animalCoordinate = Coordinate.FromWorld (animal.transform.position);
			return Vector3.Distance (coordinate.absolute, animalCoordinate.absolute) + getPriorityOffset ();
		}

		public override IEnumerable<ATask> task() {
			// The bubble warns only when no crook is carried or stocked; the fetch still runs, and
			// the task ends if the fetch fails.
			if (!unit.inventory.Contains (125) && AManager<ResourceManager>.getInstance ().materials [125] <= 0)
				unit.setBubble ("I need a shepherd's crook to herd animals.");
			ATask task = new TaskGetItems (unit, Timber_and_Stone.Utility.ItemList.Any (125));
			yield return task;
			if (!task.completedSuccessfully)
				yield break;

			unit.EquipHandR (Resource.FromID (125));

			ATask pathMoving = new TaskSmartWalkMovingTarget (unit, animal.transform);
			yield return pathMoving;
			if (!pathMoving.completedSuccessfully)
				yield break;

			unit.LookAtIgnoreHeight (Coordinate.FromWorld (animal.transform.position));
			unit.getModel ().animation.CrossFade ("hunt", 0.1f);

			// Don't do any more work until they actually do something with the staff
			yield return new TaskWait (1f);

			// After the swing the crook may break, with the clumsy trait passed into the check. A
			// broken tool is removed from the right hand, but herding continues.
			if (unit.weaponR.GetComponent<Equipment> ().CheckForBreak (unit.preferences ["trait.clumsy"])) {
				if (unit.preferences ["notification.brokentool"])
					AManager<GUIManager>.getInstance ().AddTextLine (unit.unitName + "'s " + unit.weaponR.GetComponent<Equipment> ().equipmentName + " has broken.", unit.transform, true);
				unit.SetHandR (null);
			}

			// Rope up sheep and move towards the sheepfold

			animal.action = "unconscious";

			// Play "unconcious" animation
			animal.animation.CrossFade ("idle", 0.1f);
			// The collider is disabled so the carried animal does not collide while it rides with
			// the unit.
			animal.collider.enabled = false;
			// Parenting with a fixed local offset makes the animal move with the unit during the
			// haul.
			animal.transform.parent = unit.transform;
			animal.transform.localRotation = Quaternion.Euler (0.0f, 90.0f, 0.0f);
			animal.transform.localPosition = new Vector3 (0.03f, 0.1f, 0.1f);
			yield return new TaskWait (1);
			// Pick up animal, move it
			LivestockDesignation livestockDesignation = AManager<DesignManager>.getInstance ().livestockZones [0].GetComponent<LivestockDesignation> ();
			// chunks and blocks are read at the same index, so each index names one block of the
			// zone. The final drop point is one block above the reached block.
			int index = UnityEngine.Random.Range(0, livestockDesignation.chunks.Count);
			Coordinate animalDestination = Coordinate.FromChunkBlock (livestockDesignation.chunks[index], livestockDesignation.blocks[index]);

			TaskSmartWalk path = new TaskSmartWalk (unit, start => new TaskGetPathClosestNeighbor (start, animalDestination, unit.collider), "haul", "watermove");
			yield return path;
			if (!path.completedSuccessfully) {
				yield break;
			}

			// go to the top of the block
			animalDestination = Coordinate.FromChunkBlock (animalDestination.chunk, animalDestination.block + Vector3.up);
			unit.LookAtIgnoreHeight (animalDestination);

			// Increase unit's taming experience
			if (!animal.domesticated)
				unit.getProfession ().AddExperience (25);

			// Domesticate the animal
			animal.domesticated = true;

			animal.transform.parent = null;
			animal.transform.position = animalDestination.world;
			animal.action = "idle";

			yield return new TaskWait (1);
			completedSuccessfully = true;
		}

		public override void cleanup () {
			// A non-null parent means the run stopped while the animal was still carried.
			if (animal.transform.parent != null) {
				animal.transform.parent = null;
				animal.transform.position = unit.coordinate.world;
				animal.action = "idle";
			}
					
			animal.collider.enabled = true;
			unit.PlayAnimation(ALivingEntity.Animations.Idle);
			base.cleanup();
		}
	}
}
