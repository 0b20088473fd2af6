/*
 * Feeds a unit with food items (resource index 3). It works out how many items cover half its
 * hunger, caps that by what is stored plus what is carried, fetches them with TaskGetItems, and
 * then finds a chair. Afterwards it eats one item per 1.5-second wait until hunger reaches zero or
 * the carried items run out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Timber_and_Stone;
using Timber_and_Stone.Utility;
using UnityEngine;

namespace Timber_and_Stone.Tasks {
	internal class TaskEatFood : ATask {
		public APlayableEntity unit { get; private set; }

		public TaskEatFood(APlayableEntity unit) {
			this.unit = unit;
			name = "Eating";
		}

		public override IEnumerable<ATask> task() {
			bool overeater = unit.preferences["trait.overeater"];
			float foodFill;
			if (overeater) {
				foodFill = 100f / 12000f;//Overeating foodFill
			} else {
				foodFill = 100f / 8000f;
			}
			// For example, hunger 40 without the overeater trait needs 20 / 0.0125 = 1600 items;
			// the overeater's smaller fill needs more items for the same hunger.
			float foodNeeded = (unit.hunger * 0.5f) / foodFill;

			if (foodNeeded > AManager<ResourceManager>.getInstance().materials[3] + unit.inventory.Quantity(3)) {
				foodNeeded = AManager<ResourceManager>.getInstance().materials[3] + unit.inventory.Quantity(3);
			}
			// Zero ends the task without success; a fractional need is rounded up by the loop
			// below, so 2.5 adds three items.
			if (foodNeeded == 0) {
				yield break;
			}
			ItemList items = new ItemList(ItemList.Mode.All);
			for (int i = 0; i < foodNeeded; i++) {
				items.choices.Add(new Item(3));
			}

			TaskGetItems task = new TaskGetItems(unit, false, items);
			yield return task;
			if (!task.completedSuccessfully) {
				yield break;
			}
			// The chair task's result is not checked, so eating goes on whether or not a seat was
			// found.
			yield return new TaskFindChair(unit, 1.0f);

			while (unit.hunger > 0 && unit.inventory.Remove(3)) {
				// Each item lowers hunger by a random amount between one and three times foodFill,
				// which is twice foodFill on average, so fetching half the hunger's worth covers
				// the full hunger on average.
				unit.hunger -= UnityEngine.Random.Range(foodFill, foodFill * 3);
				yield return new TaskWait(1.5f, "Eating");
			}
			yield return null;
		}

		public override void cleanup() {
			base.cleanup();
		}
	}
}
