/*
 * A work task that gathers a product from a wild animal. task() first reads the animal's three
 * counters in order and decrements the first one above 1, recording which in counterType, so
 * cleanup() can restore it if the task does not succeed. Only counters 1 and 2 yield a product,
 * chosen by the animal's tag. When one is chosen, the unit needs resource 59, fetches and equips
 * it, and follows the moving animal every frame. Once accumulated time reaches mass × 16 × amount,
 * the product goes to the inventory and wealth and experience are added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Timber_and_Stone.Utility;

namespace Timber_and_Stone.Tasks {
	class WorkGatherAnimal : AWorkTask {
		public WorkGatherAnimal(iPool pool, WildFauna animal) : base(pool) {
			this.animal = animal;
			this.name = "Gathering from  " + animal.tag;
		}

		public WildFauna animal { get; private set; }

		/// <summary>
		/// -1 means no counter was taken, which the switch in cleanup() ignores.
		/// </summary>
		private int counterType = -1;

		public override float getPriority(Coordinate coordinate) {
			return Vector3.Distance(coordinate.absolute, Coordinate.FromWorld(animal.transform.position).absolute) + getPriorityOffset();
		}

		public override IEnumerable<ATask> task() {
			// Animals will produce different products based on the counter
			Resource gainedResource = null;
			Int32 amount = 0;

			// Counter 1:
			// - Chickens: Meat
			// - Boar: Meat
			// - Sheep: Wool
			if (animal.resourceCounter > 1) {
				// Counters are only taken when above 1, so this task never lowers one below 1.
				// Tags are compared in lower case; an unlisted tag leaves gainedResource null even
				// though the counter is still decremented.
				switch (animal.tag.ToLower()) {
					case "chicken":
						gainedResource = AManager<ResourceManager>.getInstance().resourceObjects[7].GetComponent<Resource>();
						// Range's upper bound is exclusive, so the yields are 1 to 3 here, 3 to 5
						// for sheep, 5 to 7 for boar and 2 to 4 eggs below.
						amount = UnityEngine.Random.Range(1, 4);
						break;
					case "sheep":
						gainedResource = AManager<ResourceManager>.getInstance().resourceObjects[124].GetComponent<Resource>();
						amount = UnityEngine.Random.Range(3, 6);
						break;
					case "boar":
						gainedResource = AManager<ResourceManager>.getInstance().resourceObjects[8].GetComponent<Resource>();
						amount = UnityEngine.Random.Range(5, 8);
						break;
				}

				// The counter is taken before any work is done; counterType lets cleanup() give it
				// back if the task fails.
				animal.resourceCounter--;
				counterType = 1;
			} else if (animal.resourceCounter2 > 1) {
				// Counter 2:
				// - Chickens: Eggs
				switch (animal.tag.ToLower()) {
					case "chicken":
						gainedResource = AManager<ResourceManager>.getInstance().resourceObjects[(int)Resource.ResourceNames.FOOD].GetComponent<Resource>();
						amount = UnityEngine.Random.Range(2, 5);
						break;
				}
				animal.resourceCounter2--;
				counterType = 2;
			} else if (animal.resourceCounter3 > 1) {
				// Counter 3:
				animal.resourceCounter3--;
				// Counter 3 is decremented but yields no product, so the task skips straight to
				// success and the counter is not restored.
				counterType = 3;
			}
			// Only work if something will be produced
			if (gainedResource != null) {
				// More resources will be produced depending on the level of the workers profession
				if (UnityEngine.Random.Range(0, 20) < unit.getProfession().getLevel() * 5)
					amount++;
				// Along with the check above, there are four +1 bonuses with odds about 5, 2.5, 1
				// and 0.5 times the level out of 20. At level 2 that is 10/20, 5/20, 2/20 and
				// 1/20.
				if (UnityEngine.Random.Range(0, 20) < unit.getProfession().getLevel() * 2.5)
					amount++;
				if (UnityEngine.Random.Range(0, 20) < unit.getProfession().getLevel())
					amount++;
				if (UnityEngine.Random.Range(0, 20) < unit.getProfession().getLevel() * 0.5)
					amount++;

				// Make sure we have shears!
				if (!unit.inventory.Contains(59, 1) && AManager<ResourceManager>.getInstance().materials[59] <= 0) {
					// If the unit carries none of resource 59 and the colony stock is empty, the
					// task stops here without trying TaskGetItems.
					unit.setBubble("I need shears to gather from animals!");
					yield break;
				}
				ATask getTool = new TaskGetItems(unit, ItemList.All(59));
				yield return getTool;
				if (!getTool.completedSuccessfully) {
					yield break;
				}

				unit.EquipHandR(AManager<ResourceManager>.getInstance().resourceObjects[59].GetComponent<Resource>());

				// The first follow brings the unit to the animal; the loop below repeats it every
				// frame because the animal can move.
				ATask follow = new TaskSmartWalkMovingTarget(unit, animal.transform);
				yield return follow;
				if (!follow.completedSuccessfully) {
					yield break;
				}

				// Work is measured in seconds of deltaTime, so the job takes mass × 16 × amount
				// seconds. For example, mass 0.5 and amount 3 give 24 seconds, or 19.2 for a
				// hardworker.
				float workPerItem = gainedResource.mass * 16;
				float totalWork = workPerItem * amount;

				unit.workPercent = 0;
				float workPace = 0;
				unit.fatigueRate = 1f;

				unit.getModel().animation.CrossFade("gather", 0.1f);
				// Do a little work!
				while (workPace < totalWork) {
					ATask follow2 = new TaskSmartWalkMovingTarget(unit, animal.transform);
					yield return follow2;
					// Losing the animal in any frame ends the task unsuccessfully, so cleanup()
					// restores the counter.
					if (!follow2.completedSuccessfully) {
						yield break;
					}

					unit.getModel().animation.CrossFade("gather", 0.1f);
					unit.LookAtIgnoreHeight(Coordinate.FromChunkBlock(animal.currentChunk, animal.currentBlock));
					if (unit.preferences["trait.hardworker"])
						workPace += 1f * Time.deltaTime * (5f / 4);
					else
						workPace += 1f * Time.deltaTime;
					// workPercent shows the fraction of the total done, from 0 up to about 1.
					unit.workPercent = (workPace / totalWork);
					yield return null;
				}

				unit.PlayAnimation(ALivingEntity.Animations.Idle);
				unit.workPercent = null;
				unit.fatigueRate = 0f;
				unit.inventory.Add(gainedResource, amount);
				if (unit.preferences["notification.collect.herder"])
					AManager<GUIManager>.getInstance().AddTextLine(unit.unitName + " gathered " + amount + " " + gainedResource.resourceName + " from " + animal.tag, unit.transform, false);
				AManager<ResourceManager>.getInstance().wealth += gainedResource.worth * amount;
				unit.getProfession().AddExperience(25);
			}
			// This is also reached when nothing was produced, so an empty gather still counts as
			// success.
			completedSuccessfully = true;
			yield break;
		}

		public override void cleanup() {
			// Only a task that did not succeed gives back the counter it took; the switch
			// increments the same counter that task() decremented.
			if (!completedSuccessfully) {
				// If the worker closed before they could finish their job, restore the counter
				switch (counterType) {
					case 1:
						animal.resourceCounter++;
						break;

					case 2:
						animal.resourceCounter2++;
						break;

					case 3:
						animal.resourceCounter3++;
						break;
				}
			}

			unit.workPercent = null;
			unit.fatigueRate = 0f;
			unit.PlayAnimation(ALivingEntity.Animations.Idle);
			// Unlike the other work tasks, this one also empties the right hand, removing the tool
			// equipped in task().
			unit.EquipHandR(null);
			base.cleanup();
		}
	}
}
