/*
 * Has a unit kill and butcher an animal marked for slaughter, then collect food, hair, wool or
 * feathers, and fat. task checks the mark, fetches and equips item 60, follows the moving animal
 * and checks the mark again. It then runs a timed kill phase and gather phase, rolls yields from
 * the unit's profession level and the species, and removes the animal. cleanup resets the unit's
 * fatigue, progress and animation.
 */
using System.Collections.Generic;
using UnityEngine;
using Timber_and_Stone.Utility;

namespace Timber_and_Stone.Tasks
{
	internal class WorkSlaughterAnimal : AWorkTask
	{
		#region Properties
		public WildFauna animal { get; private set; }
		#endregion

		#region Constructors
		public WorkSlaughterAnimal(iPool pool, WildFauna animal) : base(pool)
		{
			this.animal = animal;
			this.name = "Slaughtering " + animal.tag;
		}
		#endregion

		#region Methods
		public override float getPriority(Coordinate coordinate)
		{
			return
				Vector3.Distance(coordinate.absolute, Coordinate.FromWorld(animal.transform.position).absolute) +
				getPriorityOffset();
		}

		public override IEnumerable<ATask> task()
		{
			// An animal no longer marked needs no work, so the job reports success at once instead
			// of failure.
			if (animal.slaughter == false)
			{
				this.completedSuccessfully = true;
				yield break;
			}
			var taskGetTool = new TaskGetItems(unit, ItemList.Any(60));
			yield return taskGetTool;
			if (taskGetTool.completedSuccessfully == false)
			{
				unit.setBubble("I need a knife to take out this " + animal.tag + "");
				yield break;
			}
			else
			{
				unit.EquipHandR(Resource.FromID(60));
			}

			// Walk to the Wild Fauna in the Pasture
			var taskWalk = new TaskSmartWalkMovingTarget(unit, animal.transform);
			yield return taskWalk;
			if (taskWalk.completedSuccessfully == false)
				yield break;

			// Check if spawned pasture was deconstructed or removed
			if (animal.slaughter == false)
			{
				completedSuccessfully = true;
				yield break;
			}

			// Slaughter live Wild Fauna
			unit.workPercent = 0f;
			unit.fatigueRate = 1f;
			// Progress runs at frame time / 10. The hunt phase up to 0.15 takes about 1.5 seconds,
			// and then the animal dies; an animal that is already dead skips straight to 0.15. The
			// gather phase up to 1.0 takes about 8.5 more seconds. Both phases set the animal's
			// action to idle every frame.
			if (animal.action != "dead")
			{
				unit.getModel().animation.CrossFade("hunt", 0.1f);
				while (unit.workPercent < 0.15f)
				{
					unit.workPercent = (float)(unit.workPercent + (Time.deltaTime / 10));
					animal.action = "idle";
					yield return null;
				}
				// Now kill the fauna
				animal.Dead();
			}
			else
				unit.workPercent = 0.15f;

			unit.getModel().animation.CrossFade("gather", 0.1f);
			while (unit.workPercent < 1f)
			{
				unit.workPercent = (float)(unit.workPercent + (Time.deltaTime / 10));
				animal.action = "idle";
				yield return null;
			}

			// Complete task
			unit.fatigueRate = 0f;
			int unitLevel = unit.getProfession().getLevel();

			// Each bonus roll draws an integer from 0 to 19 and succeeds when it falls below level
			// times a factor. At level 4 the food rolls succeed with chances of 8/20, 4/20, 2/20
			// and 1/20, giving 2 to 6 food before species bonuses.
			int randFood = 2;
			if (Random.Range(0, 20) < unitLevel * 2)
				randFood++;
			if (Random.Range(0, 20) < unitLevel * 1)
				randFood++;
			if (Random.Range(0, 20) < unitLevel * 0.5)
				randFood++;
			if (Random.Range(0, 20) < unitLevel * 0.25)
				randFood++;

			// Hair starts at 4 or 5, because the integer Random.Range excludes its upper bound,
			// plus up to four level rolls. Fat starts at 0, with up to two rolls.
			int randHair = Random.Range(4, 6);
			if (Random.Range(0, 20) < unitLevel * 5)
				randHair++;
			if (Random.Range(0, 20) < unitLevel * 2.5)
				randHair++;
			if (Random.Range(0, 20) < unitLevel * 1)
				randHair++;
			if (Random.Range(0, 20) < unitLevel * 0.5)
				randHair++;

			int randFat = 0;
			if (Random.Range(0, 20) < unitLevel * 5)
				randFat++;
			if (Random.Range(0, 20) < unitLevel * 0.5)
				randFat++; ;

			// The species decides the items and bonuses. Boar adds one food and two hair and gives
			// hair as item 8. Sheep adds one food and gives hair as item 124. Chicken has no bonus
			// and gives item 7. All three grant 15 experience and add each item's worth to wealth.
			// Any other tag yields nothing and no experience, but the animal is still removed.
			switch (animal.tag)
			{
				case "Boar":
					randFood++;
					randHair += 2;
					unit.getProfession().AddExperience(15);
					if (randFood > 0)
					{
						if (unit.preferences["notification.collect.forager"])
							GUIManager.getInstance().AddTextLine(unit.unitName + " gathers " + randFood + " Food. (Pork)", unit.transform, false);// Notification
						unit.inventory.Add(3, randFood);
						ResourceManager.getInstance().wealth += Resource.FromID(3).worth * randFood;
					}
					if (randHair > 0)
					{
						unit.inventory.Add(8, randHair);
						ResourceManager.getInstance().wealth += Resource.FromID(8).worth * randHair;
						if (unit.preferences["notification.collect.forager"])
							GUIManager.getInstance().AddTextLine(unit.unitName + " gathers " + randHair + " Animal Hair.", unit.transform, false);// Notification
					}
					if (randFat > 0)
					{
						unit.inventory.Add(28, randFat);
						ResourceManager.getInstance().wealth += Resource.FromID(28).worth * randFat;
						if (unit.preferences["notification.collect.forager"])
							GUIManager.getInstance().AddTextLine(unit.unitName + " gathers " + randFat + " Animal Fat.", unit.transform, false);// Notification
					}
					break;

				case "Sheep":
					randFood++;
					unit.getProfession().AddExperience(15);
					if (randFood > 0)
					{
						if (unit.preferences["notification.collect.forager"])
							GUIManager.getInstance().AddTextLine(unit.unitName + " gathers " + randFood + " Food. (Mutton)", unit.transform, false);// Notification
						unit.inventory.Add(3, randFood);
						ResourceManager.getInstance().wealth += Resource.FromID(3).worth * randFood;
					}
					if (randHair > 0)
					{
						unit.inventory.Add(124, randHair);
						ResourceManager.getInstance().wealth += Resource.FromID(124).worth * randHair;
						if (unit.preferences["notification.collect.forager"])
							GUIManager.getInstance().AddTextLine(unit.unitName + " gathers " + randHair + " Wool.", unit.transform, false);// Notification
					}
					if (randFat > 0)
					{
						unit.inventory.Add(28, randFat);
						ResourceManager.getInstance().wealth += Resource.FromID(28).worth * randFat;
						if (unit.preferences["notification.collect.forager"])
							GUIManager.getInstance().AddTextLine(unit.unitName + " gathers " + randFat + " Animal Fat.", unit.transform, false);// Notification
					}
					break;

				case "Chicken":
					unit.getProfession().AddExperience(15);
					if (randFood > 0)
					{
						if (unit.preferences["notification.collect.forager"])
							GUIManager.getInstance().AddTextLine(unit.unitName + " gathers " + randFood + " Food. (Poultry)", unit.transform, false);// Notification
						unit.inventory.Add(3, randFood);
						ResourceManager.getInstance().wealth += Resource.FromID(3).worth * randFood;
					}
					if (randHair > 0)
					{
						unit.inventory.Add(7, randHair);
						ResourceManager.getInstance().wealth += Resource.FromID(7).worth * randHair;
						if (unit.preferences["notification.collect.forager"])
							GUIManager.getInstance().AddTextLine(unit.unitName + " gathers " + randHair + " Feathers.", unit.transform, false);// Notification
					}
					if (randFat > 0)
					{
						unit.inventory.Add(28, randFat);
						ResourceManager.getInstance().wealth += Resource.FromID(28).worth * randFat;
						if (unit.preferences["notification.collect.forager"])
							GUIManager.getInstance().AddTextLine(unit.unitName + " gathers " + randFat + " Animal Fat.", unit.transform, false);// Notification
					}
					break;
			}
			// Remove from game
			AManager<UnitManager>.getInstance().RemoveAnimal(animal.transform);
			completedSuccessfully = true;
			yield break;
		}

		public override void cleanup()
		{
			// Resets the fatigue rate, progress and animation that task sets during both phases.
			unit.fatigueRate = 0;
			unit.workPercent = null;
			unit.PlayAnimation(ALivingEntity.Animations.Idle);

			base.cleanup();
		}
		#endregion
	}
}
