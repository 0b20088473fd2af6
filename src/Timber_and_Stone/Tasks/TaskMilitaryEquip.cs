/*
 * Fetches and equips military gear by profession: infantry want a polearm or sword in the right
 * hand and a shield in the left, archers want a bow in the left and fire, worst or best arrows in
 * the right. Each hand's ID list becomes an optional choice in one ItemList, optionally joined by
 * otherItems, and TaskGetItems collects them. Only after a successful fetch does each hand equip
 * the first ID it accepts; other professions request empty lists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Timber_and_Stone.Utility;

namespace Timber_and_Stone.Tasks
{
	class TaskMilitaryEquip: ATask
	{
		private APlayableEntity unit;

		public ItemList otherItems;

		public TaskMilitaryEquip(APlayableEntity unit)
		{
			this.unit = unit;

			name = "Equipping (military)";
		}

		public override IEnumerable<ATask> task()
		{
			int[] handR = new int[0];
			int[] handL = new int[0];

			List<int> tempList = new List<int>();

			if (unit.getProfession() is Timber_and_Stone.Profession.Human.Infantry)
			{
				if (unit.preferences["inventory.infantry.polearms"])
				{
					tempList.AddRange(AManager<ResourceManager>.getInstance().listIndexPolearm);
				}
				else
				{
					tempList.AddRange(AManager<ResourceManager>.getInstance().listIndexSword);
				}
				handR = tempList.ToReverseArray();

				tempList.Clear();
				tempList.AddRange(AManager<ResourceManager>.getInstance().listIndexShield);
				handL = tempList.ToReverseArray();
			}
			else if (unit.getProfession() is Timber_and_Stone.Profession.Human.Archer)
			{
				tempList.AddRange(AManager<ResourceManager>.getInstance().listIndexBow);
				handL = tempList.ToReverseArray();

				tempList.Clear();
				if (unit.preferences["inventory.archer.firearrows"])
				{
					tempList.AddRange(AManager<ResourceManager>.getInstance().listIndexArrowFire);
				}
				else if (unit.preferences["inventory.archer.worstarrows"])
				{
					tempList.AddRange(AManager<ResourceManager>.getInstance().listIndexArrowWorst);
				}
				else
				{
					tempList.AddRange(AManager<ResourceManager>.getInstance().listIndexArrowBest);
				}
				handR = tempList.ToReverseArray();
			}

			ItemList items = ItemList.All(ItemList.Optional(handR), ItemList.Optional(handL));
			// Extra items requested by the caller are gathered by the same TaskGetItems as the
			// weapons.
			if (otherItems != null)
				items.choices.Add(otherItems);

			TaskGetItems task = new TaskGetItems(unit, items);
			yield return task;

			// On a failed fetch nothing is equipped and completedSuccessfully stays false.
			if (!task.completedSuccessfully)
			{
				yield break;
			}

			// IDs are tried in array order and the first one EquipHandR accepts wins, so earlier
			// entries take priority when several are held.
			foreach (int resource in handR)
			{
				if (unit.EquipHandR(Resource.FromID(resource)))
					break;
			}
			foreach (int resource in handL)
			{
				if (unit.EquipHandL(Resource.FromID(resource)))
					break;
			}

			completedSuccessfully = true;
		}

		public override void cleanup()
		{
			base.cleanup();
		}
	}
}
