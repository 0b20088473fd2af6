/*
 * Drives a visiting merchant: a male merchant walks to the hall by roads with up to four tries,
 * trades with a trader standing in the hall for several 15-second rounds, switches to female and
 * leaves by road; a female merchant leaves straight away. Each failed hall walk waits three
 * seconds, and after the fourth failure the task ends without the exit walk. Cleanup destroys the
 * merchant's game object on every exit path, including that early failure.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Timber_and_Stone.Tasks
{
	class TaskMerchant: ATask
	{
		public APlayableEntity unit{ get; private set; }

		public TaskMerchant(APlayableEntity unit)
		{
			this.unit = unit;

			name = "Being a merchant (like a boss)";
		}

		/// <summary>
		/// Gets the task action IEnumerator.
		/// </summary>
		/// <returns>
		/// The task action.
		/// </returns>
		public override IEnumerable<ATask> task()
		{
			if (unit.gender == APlayableEntity.Gender.Male)
			{
				int attempts = 0;

				while (true)
				{
					TaskMoveToHall task = new TaskMoveToHall(unit);
                    task.useOnlyRoads = true;
					yield return task;
					if (task.completedSuccessfully)
						break;
					yield return new TaskWait(3);
					attempts++;
					if (attempts >= 4)
						yield break;
				}

				// Range gives 3 to 7 and the loop runs while rand >= 0, so there are rand + 1
				// rounds; rand = 3 runs at 3, 2, 1, 0, four rounds.
				int rand = Random.Range(3, 8);
				while (rand >= 0)
				{
					APlayableEntity trader = GetTrader();
					if (trader != null)
					{
						unit.LookAtIgnoreHeight(trader.transform.position);
						// The trader is given a TaskTrade with the merchant for the 15-second
						// wait, and is interrupted again afterward.
						trader.interruptTask(new TaskTrade(trader, unit));
						AManager<GUIManager>.getInstance().MerchantTrade(unit, trader);
					}

					yield return new TaskWait(15);

					if (trader != null)
					{
						trader.interruptTask();
					}

					rand--;
				}

				unit.gender = APlayableEntity.Gender.Female;
			}

			yield return new TaskExitMapViaRoads(unit);
		}

		public APlayableEntity GetTrader()
		{
			for (int i = 0; i < AManager<UnitManager>.getInstance().playerUnits.Count; i++)
			{
				if (AManager<UnitManager>.getInstance().playerUnits[i].getProfession() is Profession.Human.Trader && AManager<UnitManager>.getInstance().playerUnits[i].isAlive())
				{
					Coordinate coord = AManager<UnitManager>.getInstance().playerUnits[i].coordinate;
					// The first living trader in playerUnits order whose block, read from the
					// chunk one layer below its chunk index, is marked as hall is returned; null
					// if none qualifies.
					if (AManager<ChunkManager>.getInstance().chunkArray[coord.chunk.x, coord.chunk.y - 1, coord.chunk.z].blocks[coord.block.x, coord.block.y, coord.block.z].isHall)
					{
						return AManager<UnitManager>.getInstance().playerUnits[i];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Cleanup this instance everytime the task exits
		/// </summary>
		public override void cleanup()
		{
			base.cleanup();
		
			GameObject.Destroy(unit.gameObject);
		}
	}
}
