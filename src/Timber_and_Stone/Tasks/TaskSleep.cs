/*
 * Puts a unit to sleep: it unequips and empties its inventory, then up to eight times collects
 * working positions of free beds and walks to whichever one it reaches, identifying the bed by the
 * unit's final coordinate. With no bed it walks to the hall and sleeps on the floor; otherwise it
 * occupies the bed, lifts the unit to bed height and picks a side animation. The sleep loop then
 * runs every frame, moving the particles to the head and ending on a fatigue threshold or a
 * schedule hour. Cleanup undoes the height offset, particles, rates and collider shift.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Timber_and_Stone.Tasks
{
	class TaskSleep: ATask
	{
		public APlayableEntity unit{ get; private set; }

        private BuildStructure bed;
		private Transform sleepParticles;
		private float adustedHeight;

		public TaskSleep(APlayableEntity unit)
		{
			this.unit = unit;
			name = "Sleeping";
		}

		/// <summary>
		/// Gets the task action IEnumerator.
		/// </summary>
		/// <returns>
		/// The task action.
		/// </returns>
		public override IEnumerable<ATask> task()
		{
            // Fetched before the inventory tasks and refreshed only after an attempt that fails to
            // claim a bed.
            HashSet<BuildStructure> beds = CraftingManager.getInstance().FindBeds(unit);
            unit.UnequipAll();
            yield return new TaskEmptyInventory(unit);

			int maxAttempts = 8;
			int attempts = 0;

			Coordinate[] target;

			// Ends when no beds remain or after eight attempts; bed is still null then, which
			// selects floor sleeping.
			while (beds.Count > 0 && attempts < maxAttempts)
			{
				Dictionary<Coordinate, BuildStructure> positions = new Dictionary<Coordinate, BuildStructure>();
                foreach (BuildStructure struc in beds)
				{
					if (!struc.isOccupied())
					{
                        if (struc.GetWorkingPositions(unit) != null)
						{
                            Vector3[] pos = struc.GetWorkingPositions(unit);
							// Position 0 is the chunk and position 1 the block; beds sharing a
							// position overwrite earlier entries, so each coordinate maps to one
							// bed.
							positions[Coordinate.FromChunkBlock(pos[0], pos[1])] = struc;
						}
					}
				}

				target = new Coordinate[positions.Count];
				int number = 0;
				foreach (KeyValuePair<Coordinate, BuildStructure> kv in positions)
					target[number++] = kv.Key;

				// The delegate reads target when called, which holds this attempt's array since
				// target is reassigned before each walk.
				TaskSmartWalk<TaskGetPathToBlock> path = new TaskSmartWalk<TaskGetPathToBlock>(unit, delegate (Coordinate start)
				                                       {
					return new TaskGetPathToBlock(start, target, unit.collider);
				});
				yield return path;

				if (path.completedSuccessfully)
				{
					// The walk must leave the unit exactly on one of the target coordinates, since
					// the dictionary indexer is used to recover which bed was reached.
					bed = positions[unit.coordinate];
				}

				// Another unit may have taken the bed during the walk; then the bed set is
				// refreshed and another attempt made.
				if (bed != null && !bed.isOccupied())
					break;

				yield return null;

				beds = CraftingManager.getInstance().FindBeds(unit);
				bed = null;
				attempts++;
			}

			if (bed == null)
			{
				// Floor sleeping follows whether or not these two walks succeed.
				yield return new TaskMoveToHall(unit);
				yield return new TaskSmartWalk(unit, delegate (Coordinate start)
				                               {
					return new TaskGetPathClosestNeighbor(start, unit.coordinate, unit.collider);
				});

				// sleep on floor
				unit.fatigueRate = -5.5f*2.0f;
				unit.getModel().animation.CrossFade("sleepground");
			}
			else
			{
				unit.setUsingOccupiable(bed.GetComponent<Occupiable>());
				unit.fatigueRate = -5.5f*2.0f*bed.bedQuality;
				unit.LookAtIgnoreHeight(bed.transform.position);

				Vector3 bedCoord = bed.transform.position;
				float heightDifference = bedCoord.y - unit.coordinate.world.y;
				// Kept so cleanup can subtract it; floor sleep leaves it 0 and cleanup then moves
				// nothing.
				adustedHeight = heightDifference;
				unit.transform.position = unit.coordinate.world + new Vector3(0, heightDifference, 0);

				// The unit's position in the bed's local space; a positive z picks the "sleepbed2"
				// side animation.
				Vector3 bedSide = bed.transform.InverseTransformPoint(unit.transform.position);
				if (bedSide.z > 0)
				{
					unit.getModel().animation.CrossFade("sleepbed2");
				}
				else
				{
					unit.getModel().animation.CrossFade("sleepbed");
				}
				// Shifts the collider 0.3 along z while in bed; cleanup restores the centre to (0,
				// 0.2, 0).
				unit.transform.GetComponent<BoxCollider>().center = new Vector3(0, 0.2f, 0.3f);
			}
			sleepParticles = GameObject.Instantiate(AManager<EntityAssetManager>.getInstance().sleepParticles) as Transform;
			// Doubled while asleep; cleanup resets it to 1.
			unit.hitpointsRegen = 2;
			// Autonomous sleep is checked first and the schedule only when it is off; with neither
			// enabled the loop runs until the task is interrupted.
			while (true)
			{
				sleepParticles.position = unit.getModel().transform.Find("Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Neck/Bip01 Head/Bip01 HeadNub").position;
		
				if (unit.preferences["sleep.autonomous"])
				{
					// Any enabled threshold that is met ends sleep: with rested on, fatigue 0.7
					// passes 0.65 and the unit wakes.
					if ((unit.preferences["sleep.autonomous.rested"] && unit.fatigue >= 0.65f) ||
						(unit.preferences["sleep.autonomous.wellrested"] && unit.fatigue >= 0.825f) ||
						(unit.preferences["sleep.autonomous.energetic"] && unit.fatigue >= 1.0f))
					{
						completedSuccessfully = true;
						yield break;
					}
				}
				else if (unit.preferences["sleep.schedule"])
				{
					// Hours map two at a time to slots, 0–1 midnight through 22–23 night, and the
					// unit wakes when the current slot is not enabled; hour 7 checks earlymorning.
					switch (AManager<TimeManager>.getInstance().hour)
					{
						case 0:
						case 1:
							if (!unit.preferences["sleep.schedule.midnight"])
							{
								completedSuccessfully = true;
								yield break;
							}
							break;
						case 2:
						case 3:
							if (!unit.preferences["sleep.schedule.latenight"])
							{
								completedSuccessfully = true;
								yield break;
							}
							break;
						case 4:
						case 5:
							if (!unit.preferences["sleep.schedule.dawn"])
							{
								completedSuccessfully = true;
								yield break;
							}
							break;
						case 6:
						case 7:
							if (!unit.preferences["sleep.schedule.earlymorning"])
							{
								completedSuccessfully = true;
								yield break;
							}
							break;
						case 8:
						case 9:
							if (!unit.preferences["sleep.schedule.morning"])
							{
								completedSuccessfully = true;
								yield break;
							}
							break;
						case 10:
						case 11:
							if (!unit.preferences["sleep.schedule.latemorning"])
							{
								completedSuccessfully = true;
								yield break;
							}
							break;
						case 12:
						case 13:
							if (!unit.preferences["sleep.schedule.midday"])
							{
								completedSuccessfully = true;
								yield break;
							}
							break;
						case 14:
						case 15:
							if (!unit.preferences["sleep.schedule.afternoon"])
							{
								completedSuccessfully = true;
								yield break;
							}
							break;
						case 16:
						case 17:
							if (!unit.preferences["sleep.schedule.lateafternoon"])
							{
								completedSuccessfully = true;
								yield break;
							}
							break;
						case 18:
						case 19:
							if (!unit.preferences["sleep.schedule.dusk"])
							{
								completedSuccessfully = true;
								yield break;
							}
							break;
						case 20:
						case 21:
							if (!unit.preferences["sleep.schedule.evening"])
							{
								completedSuccessfully = true;
								yield break;
							}
							break;
						case 22:
						case 23:
							if (!unit.preferences["sleep.schedule.night"])
							{
								completedSuccessfully = true;
								yield break;
							}
							break;
					}
				}
				yield return null;
			}
		}

		/// <summary>
		/// Cleanup this instance everytime the task exits
		/// </summary>
		public override void cleanup()
		{
			unit.transform.position -= new Vector3(0, adustedHeight, 0);
			unit.PlayAnimation(ALivingEntity.Animations.Idle);

			if (sleepParticles != null)
				GameObject.Destroy(sleepParticles.gameObject);

			unit.fatigueRate = 0;
			unit.hitpointsRegen = 1;
			
			unit.transform.parent = null;
			unit.transform.GetComponent<BoxCollider>().center = new Vector3(0, 0.2f, 0);

			// Runs after the unit's position, animation and collider have been restored.
			base.cleanup();
		}
	}
}
