/*
 * Hunts a wild animal. The unit equips a bow with arrows or a knife, depending on its preference,
 * attacks unless the animal is already dead, and walks to the body. It then works on the body
 * until progress reaches 2, hands out food and by-products by animal tag and removes the animal.
 * Progress is a local here, so an interrupted hunt starts gathering from zero on the next run. The
 * animal's beingGathered flag is set on entry and cleared in cleanup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Timber_and_Stone.Utility;

namespace Timber_and_Stone.Tasks
{
	class WorkHuntAnimal : AWorkTask {
		private WildFauna animal;

		public WorkHuntAnimal(iPool workpool, WildFauna animal) : base(workpool) {
			name = "Hunting " + animal.tag;
			this.animal = animal;
		}

		public override float getPriority(Coordinate coordinate) {
			return Vector3.Distance(
				coordinate.absolute,
				Coordinate.FromWorld(animal.transform.position).absolute
			) + getPriorityOffset();
		}

		public WildFauna getAnimal()
		{
			return animal;
		}

		public override IEnumerable<ATask> task() {
			animal.beingGathered = true;

			if (unit.preferences ["inventory.forager.bow"]) {
				// Fetch and equip a bow and arrow using our extension method
				List<int> tempList = new List<int> ();
				// The bow and worst-arrow id lists are copied into a new list before
				// ToReverseArray. The resulting order decides which id is tried first when
				// equipping.
				tempList.AddRange (AManager<ResourceManager>.getInstance ().listIndexBow);
				int[] weaponList = tempList.ToReverseArray ();

				tempList.Clear ();
				tempList.AddRange (AManager<ResourceManager>.getInstance ().listIndexArrowWorst);
				int[] arrowList = tempList.ToReverseArray ();

				// The fetch needs one item from the bow list and one from the arrow list together.
				ItemList items = ItemList.All (ItemList.Any (weaponList), ItemList.Any (arrowList));
				TaskGetItems task = new TaskGetItems (unit, items);
				yield return task;
				if (!task.completedSuccessfully) {
					// If any arrow id is in stock the unit asks for a bow; otherwise it asks for
					// arrows.
					bool hasArrow = false;
					foreach (int id in arrowList) {
						if (AManager<ResourceManager>.getInstance ().materials [id] > 0) {
							hasArrow = true;
							break;
						}
					}
					if (hasArrow)
						unit.setBubble ("I need a bow to hunt.");
					else
						unit.setBubble ("I need arrows to hunt.");
					yield break;
				}
				// The bow goes in the left hand and an arrow in the right. Each loop stops at the
				// first id the equip call accepts.
				foreach (int id in weaponList) {
					if (unit.EquipHandL (Resource.FromID (id)))
						break;
				}
				foreach (int id in arrowList) {
					if (unit.EquipHandR (Resource.FromID (id)))
						break;
				}	
			} else {
				// Fetch and equip knife
				int[] weaponList = {60};
				TaskGetItems task = new TaskGetItems (unit, ItemList.Any (weaponList));
				yield return task;
				if (!task.completedSuccessfully) {
					unit.setBubble ("I need a knife to hunt with.");
					yield break;
				}

				foreach (int id in weaponList) {
					if (unit.EquipHandR (Resource.FromID (id)))
						break;
				}
			}

			// An animal that is already dead skips straight to the walk; a failed attack ends the
			// task.
			if (!animal.dead) {
				TaskAttackTarget attack = new TaskAttackTarget (unit, animal.transform);			
				yield return attack;
				if (!attack.completedSuccessfully) {
					yield break;
				}
			}

			ATask pathMoving = new TaskSmartWalk (unit, start => new TaskGetPathClosestNeighbor (start, Coordinate.FromWorld (animal.transform.position), unit.collider));
			yield return pathMoving;
			if (!pathMoving.completedSuccessfully)
				yield break;

			unit.LookAtIgnoreHeight (Coordinate.FromWorld (animal.transform.position));

			float workCompleted = 0;
			unit.fatigueRate = 1;
			unit.getModel ().animation.CrossFade ("gather", 0.1f);

			// Uses the same rate as gathering from an enemy, but the target is 2 and workPercent
			// is halved so it still reads 0 to 1. At level 2 with fatigue 0.25 this takes about 48
			// seconds.
			do {				
				// if the unit is a hard worker add more
				if (unit.preferences ["trait.HardWorker"])
					workCompleted += (0.022f + 0.010f * unit.getProfession ().getLevel ()) * Time.deltaTime * (unit.fatigue + 0.75f) * 1.25f;
				else
					workCompleted += (0.022f + 0.010f * unit.getProfession ().getLevel ()) * Time.deltaTime * (unit.fatigue + 0.75f);

				// keep track of work completed
				unit.workPercent = workCompleted / 2;

				yield return null;

			} while (workCompleted < 2);		
			unit.fatigueRate = 0;

			// Randomize amounts + professional bonuses
			int randFood = 2;
			// Each bonus roll is an integer 0–19 compared against a multiple of the profession
			// level. At level 4 the food rolls succeed 40%, 20%, 10% and 5% of the time, for 2–6
			// food. At level 0 no bonus can ever succeed.
			if (Random.Range (0, 20) < unit.getProfession ().getLevel () * 2)
				randFood += 1;
			if (Random.Range (0, 20) < unit.getProfession ().getLevel ())
				randFood += 1;
			if (Random.Range (0, 20) < unit.getProfession ().getLevel () * 0.5f)
				randFood += 1;
			if (Random.Range (0, 20) < unit.getProfession ().getLevel () * 0.25f)
				randFood += 1;

			// Hair starts at 0–2. At level 4 the first bonus (roll < 20) is certain and the next
			// three succeed 50%, 20% and 10% of the time.
			int randHair = Random.Range (0, 3);
			if (Random.Range (0, 20) < unit.getProfession ().getLevel () * 5)
				randHair += 1;
			if (Random.Range (0, 20) < unit.getProfession ().getLevel () * 2.5f)
				randHair += 1;
			if (Random.Range (0, 20) < unit.getProfession ().getLevel ())
				randHair += 1;
			if (Random.Range (0, 20) < unit.getProfession ().getLevel () * 0.5f)
				randHair += 1;

			// Fat starts at 0; at level 4 its two rolls succeed 100% and 10% of the time.
			int randFat = 0;
			if (Random.Range (0, 20) < unit.getProfession ().getLevel () * 5)
				randFat += 1;
			if (Random.Range (0, 20) < unit.getProfession ().getLevel () * 0.5f)
				randFat += 1;

			// Fetch a reference to the GUIManager instead of recalling GetInstance() a bunch
			GUIManager guiManager = AManager<GUIManager>.getInstance ();

			// Add loot from animal based on animal type, then remove animal
			unit.getProfession ().AddExperience (15);
			// Experience is granted before this check, so an animal with any other tag still gives
			// experience and is removed but yields no loot. Boar and sheep get one extra food and
			// a 50% chance of a single hide, and a boar's non-zero hair amount is also raised by
			// one.
			if (animal.tag == "Boar") {
				randFood += 1;
				unit.inventory.Add (3, randFood);
				AManager<ResourceManager>.getInstance ().wealth += Resource.FromID (3).worth * randFood;
				if (unit.preferences ["notification.collect.forager"])
					guiManager.AddTextLine (unit.unitName + " gathers " + randFood + " Food. (Pork)", unit.transform, false);

				if (randHair > 0) {
					randHair += 1;
					unit.inventory.Add (8, randHair);
					AManager<ResourceManager>.getInstance ().wealth += Resource.FromID (8).worth * randHair;
					if (unit.preferences ["notification.collect.forager"])
						guiManager.AddTextLine (unit.unitName + " gathers " + randHair + " Animal Hair.", unit.transform, false);
				}

				if (randFat > 0) {
					unit.inventory.Add (28, randFat);
					AManager<ResourceManager>.getInstance ().wealth += Resource.FromID (28).worth * randFat;
					if (unit.preferences ["notification.collect.forager"])
						guiManager.AddTextLine (unit.unitName + " gathers " + randFat + " Animal Fat.", unit.transform, false);
				}

				// 50% chance to get a hide
				if (Random.Range (0, 2) == 1) {
					unit.inventory.Add (31, 1);
					AManager<ResourceManager>.getInstance ().wealth += Resource.FromID (31).worth;
					if (unit.preferences ["notification.collect.forager"])
						guiManager.AddTextLine (unit.unitName + " gathers 1 Animal Hide.", unit.transform, false);
				}
			} else if (animal.tag == "Sheep") {
				randFood += 1;
				unit.inventory.Add (3, randFood);
				AManager<ResourceManager>.getInstance ().wealth += Resource.FromID (3).worth * randFood;
				if (unit.preferences ["notification.collect.forager"])
					guiManager.AddTextLine (unit.unitName + " gathers " + randFood + " Food. (Mutton)", unit.transform, false);

				// For sheep, the hair amount is given as wool under its own resource id.
				if (randHair > 0) {
					unit.inventory.Add (124, randHair);
					AManager<ResourceManager>.getInstance ().wealth += Resource.FromID (124).worth * randHair;
					if (unit.preferences ["notification.collect.forager"])
						guiManager.AddTextLine (unit.unitName + " gathers " + randHair + " Wool.", unit.transform, false);
				}

				if (randFat > 0) {
					unit.inventory.Add (28, randFat);
					AManager<ResourceManager>.getInstance ().wealth += Resource.FromID (28).worth * randFat;
					if (unit.preferences ["notification.collect.forager"])
						guiManager.AddTextLine (unit.unitName + " gathers " + randFat + " Animal Fat.", unit.transform, false);
				}

				// 50% chance to get a hide
				if (Random.Range (0, 2) == 1) {
					unit.inventory.Add (31, 1);
					AManager<ResourceManager>.getInstance ().wealth += Resource.FromID (31).worth;
					if (unit.preferences ["notification.collect.forager"])
						guiManager.AddTextLine (unit.unitName + " gathers 1 Animal Hide.", unit.transform, false);
				}
			} else if (animal.tag == "Chicken") {
				// Chicken gets no food bonus and no hide, and its hair amount is given as
				// feathers.
				unit.inventory.Add (3, randFood);
				AManager<ResourceManager>.getInstance ().wealth += Resource.FromID (3).worth * randFood;
				if (unit.preferences ["notification.collect.forager"])
					guiManager.AddTextLine (unit.unitName + " gathers " + randFood + " Food. (Poultry)", unit.transform, false);

				if (randHair > 0) {
					unit.inventory.Add (7, randHair);
					AManager<ResourceManager>.getInstance ().wealth += Resource.FromID (7).worth * randHair;
					if (unit.preferences ["notification.collect.forager"])
						guiManager.AddTextLine (unit.unitName + " gathers " + randHair + " Feathers.", unit.transform, false);
				}

				if (randFat > 0) {
					unit.inventory.Add (28, randFat);
					AManager<ResourceManager>.getInstance ().wealth += Resource.FromID (28).worth * randFat;
					if (unit.preferences ["notification.collect.forager"])
						guiManager.AddTextLine (unit.unitName + " gathers " + randFat + " Animal Fat.", unit.transform, false);
				}
			}

			// Delete animal
			AManager<UnitManager>.getInstance ().RemoveAnimal (animal.transform);
			
			completedSuccessfully = true;
		}

		/// <summary>
		/// Clears the progress bar, the animal's beingGathered flag and the fatigue rate, and
		/// returns the unit to idle.
		/// </summary>
		public override void cleanup() {
			unit.workPercent = null;
			animal.beingGathered = false;
			unit.fatigueRate = 0;
			unit.PlayAnimation(ALivingEntity.Animations.Idle);
			base.cleanup();
		}
	}
}
