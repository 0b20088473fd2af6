/*
 * Runs an infantry unit's idle routine as a chain of subtasks: it first yields a
 * TaskMilitaryEquip, then for three rounds asks LookForTarget for something to fight and yields an
 * attack task, or a one-block wander when nothing is found, followed by several one-second waits
 * that each look again. A target tagged "Dummy" gets TaskAttack and anything else gets
 * TaskAttackTarget. LookForTarget prefers the nearest living charge target when that preference is
 * on, otherwise scans a vision sphere for visible enemies and falls back to built training
 * dummies.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Timber_and_Stone.Utility;

namespace Timber_and_Stone.Tasks
{
	class TaskInfantry: ATask
	{
		private APlayableEntity unit;

		public TaskInfantry(APlayableEntity unit)
		{
			this.unit = unit;

			name = "Idle (infantry)";
		}

		public override IEnumerable<ATask> task()
		{
			yield return new TaskMilitaryEquip(unit);

			// Set before the rounds begin and not tied to whether the equip task succeeded.
			completedSuccessfully = true;

			for (int i = 0; i < 3; i++)
			{
				Transform t = LookForTarget();

				if (t != null)
				{
					if (t.tag == "Dummy")
						yield return new TaskAttack(unit, t);
					else
						yield return new TaskAttackTarget(unit, t);
				}
				else
					yield return new TaskWander(unit, 1);

				// Random.Range with int bounds excludes the upper bound, so each round has 5, 6 or
				// 7 one-second waits.
				int rand = Random.Range(5, 8);
				while (rand > 0)
				{
					t = LookForTarget();
					if (t != null)
					{
						if (t.tag == "Dummy")
							yield return new TaskAttack(unit, t);
						else
							yield return new TaskAttackTarget(unit, t);
					}
					yield return new TaskWait(1);
					rand--;
				}
			}
		}

		public override void cleanup()
		{
			base.cleanup();
		}

		public Transform LookForTarget()
		{
			float smallestDistance = Mathf.Infinity;
			Transform closestEnemy = null;

			if (unit.preferences["preference.attackchargetargets"])
			{
				foreach (Transform u in AManager<UnitManager>.getInstance().priorityEnemies)
				{
					if (u != null)
					{
						float dist = Vector3.Distance(unit.transform.position, u.transform.position);
						if (dist < smallestDistance && u.GetComponent<Enemy>().isAlive())
						{
							closestEnemy = u;
							smallestDistance = dist;
						}
					}
				}

				if (closestEnemy != null)
				{
					return closestEnemy;
				}
			}

			// Vision radius starts at 4 blocks: good vision gives 4.5, bad vision gives 3.5, and
			// both traits together give 3.9375.
			float prefDistance = 4;
			if (unit.preferences["trait.goodvision"])
			{
				prefDistance *= 1.125f;
			}
			if (unit.preferences["trait.badvision"])
			{
				prefDistance *= 0.875f;
			}

			Collider[] cols = Physics.OverlapSphere(unit.transform.position, prefDistance);
			bool hasPriorityTarget = false;
			smallestDistance = Mathf.Infinity;

			foreach (Collider c in cols)
			{

				//If agent has LOS to enemy and is closest
				float dist = Vector3.Distance(unit.transform.position, c.transform.position);
				Enemy e = c.GetComponent<Enemy>();
				if (e != null)
				{
					// Enemies out of line of sight are skipped entirely and do not block dummies
					// from being chosen.
					if (!ChunkManager.getInstance().CheckLOS(unit.coordinate.chunk, unit.coordinate.block, e.currentChunk, e.currentPosition, false, Vector3.zero, false, false))
						continue;

					// Set even if the enemy turns out dead, so any visible enemy stops dummies
					// from being picked for the rest of the scan.
					hasPriorityTarget = true;

					// If a dummy was picked earlier in the scan, the distance is reset so any
					// living visible enemy replaces it, however far.
					if (closestEnemy != null && closestEnemy.tag == "Dummy")
					{
						smallestDistance = Mathf.Infinity;
					}

					if (dist < smallestDistance && e.isAlive())
					{
						closestEnemy = c.transform;
						smallestDistance = dist;
					}
				}

				if (!hasPriorityTarget)
				{
					//Task dummy
					if (dist < smallestDistance && c.transform.tag == "Dummy" && unit.preferences["preference.train.infantry"] && c.GetComponent<BuildStructure>().isBuilt)
					{
						closestEnemy = c.transform;
						smallestDistance = dist;
					}
				}
			}
			return closestEnemy;
		}
	}
}
