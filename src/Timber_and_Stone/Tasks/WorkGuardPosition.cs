/*
 * Equips a unit for combat and patrols it through three random spots around a guard point,
 * attacking the nearest enemy it spots. TriggerOnBlockMove scans for enemies on every block moved
 * during each walk and once per second while the unit idles between walks. It stores what it finds
 * in targetEnemy for the attack that follows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Timber_and_Stone;
using Timber_and_Stone.Tasks;

namespace Timber_and_Stone.Tasks
{
	// Work that tells a unit to patrol around a guard point and attack nearby enemies
	public class WorkGuardPosition : AWorkTask
	{	
		public WorkGuardPosition(iPool pool, GuardPoint guardPoint) : base(pool) {
			this.guardPoint = guardPoint;
			name = "Guarding point";
		}

		public GuardPoint guardPoint { get; private set; }

		public override float getPriority(Coordinate coordinate)
		{
			return (Vector3.Distance(
				coordinate.absolute, 
				guardPoint.coordinate.absolute));
		}		
		private Transform targetEnemy;

		public override IEnumerable<ATask> task() {
			completedSuccessfully = false;
			targetEnemy = null;

			yield return new TaskMilitaryEquip(unit);			
			// Each round walks to a random radius coordinate one block higher. The work is marked
			// successful after the first walk returns.
			for (int i = 0; i < 3; i++) {
				Coordinate target = guardPoint.radiusCoords[Random.Range (0, guardPoint.radiusCoords.Count)];
				target += new Vector3i(0,1,0);
				ATask walk = new TaskSmartWalk(unit, start => new TaskGetPathToBlock(start, target, unit.collider));
				((TaskSmartWalk)walk).onMoveBlock += TriggerOnBlockMove;
				yield return walk;
				completedSuccessfully = true;

				if (targetEnemy != null) {
					yield return new TaskAttackTarget (unit, targetEnemy);
				}
				else {
					// Idles for 5–15 one-second steps, since the upper bound is exclusive. It
					// scans after each step and attacks any enemy found before continuing the
					// count.
					int wait = Random.Range (5, 16);
					while (wait > 0) {
						yield return new TaskWait (1.0f);
						if (TriggerOnBlockMove())
							yield return new TaskAttackTarget (unit, targetEnemy);
						wait--;
					}
				}
			}
		}

		public override void cleanup () {
			unit.PlayAnimation(ALivingEntity.Animations.Idle);
			base.cleanup();
		}

		private bool TriggerOnBlockMove() {
			targetEnemy = LookForTarget ();
			return targetEnemy != null;
		}

		public Transform LookForTarget() {
			// When looking for threats, first look for priority targets
			float minDistance = Mathf.Infinity;
			Transform target = null;
			// With the charge-targets preference on, the nearest living priority enemy anywhere
			// wins over anything close by; if none is alive, the local search below runs.
			if (unit.preferences ["preference.attackchargetargets"]) {
				foreach (Transform trans in AManager<UnitManager>.getInstance().priorityEnemies) {
					if (trans != null) {
						float distance = Vector3.Distance (unit.transform.position, trans.transform.position);
						if (distance < minDistance && trans.GetComponent<Enemy> ().isAlive ()) {
							target = trans;
							minDistance = distance;
						}
					}
				}
				if (target != null)
					return target;
			}

			// The search radius is 4, or 4.5 with good vision, 3.5 with bad vision and 3.9375 with
			// both traits.
			float base_length = 4.0f;
			if (unit.preferences ["trait.goodvision"])
				base_length *= 1.125f;
			if (unit.preferences ["trait.badvision"])
				base_length *= 0.875f;
			Collider[] neighbors = Physics.OverlapSphere (unit.transform.position, base_length);

			// Find the closest living enemy
			minDistance = Mathf.Infinity;
			// Only colliders with a living Enemy component count; null is returned when none
			// qualify.
			foreach (Collider neighbor in neighbors) {
				Enemy enemy = neighbor.GetComponent<Enemy> ();
				if (enemy != null) {
					float distance = Vector3.Distance (unit.transform.position, neighbor.transform.position);
					if (distance < minDistance && enemy.isAlive ()) {
						target = neighbor.transform;
						minDistance = distance;
					}
				}
			}
			return target;
		}
	}
}
