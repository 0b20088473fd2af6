/*
 * Checks the unit's carried weight; when it is over the limit, it runs TaskEmptyInventory and
 * takes that task's result as its own, and otherwise it succeeds at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Timber_and_Stone.Utility;
using Timber_and_Stone;
using Timber_and_Stone.Profession;

namespace Timber_and_Stone.Tasks {
	internal class TaskCheckFreeInvSpace : ATask {
		ALivingEntity unit;
		float space;

		public TaskCheckFreeInvSpace(ALivingEntity unit) {
			this.unit = unit;
			name = "Checking free inventory space";
		}

		public TaskCheckFreeInvSpace(ALivingEntity unit, float space) : this(unit) {
			this.space = space;
		}

		public override IEnumerable<ATask> task() {
			// Weight is rounded to two decimals before comparing, so 10.004 against a limit of 10
			// counts as 10.00 and is not over.
			float carrying = Mathf.Round(unit.GetInventoryWeight() * 100) / 100;
			if (carrying > unit.inventoryMaxWeight) {
				// The cast requires the unit to be an APlayableEntity.
				TaskEmptyInventory emptyTask = new TaskEmptyInventory((APlayableEntity)unit);
				yield return emptyTask;
				completedSuccessfully = emptyTask.completedSuccessfully;
			} else {
				completedSuccessfully = true;
			}
		}
	}
}
