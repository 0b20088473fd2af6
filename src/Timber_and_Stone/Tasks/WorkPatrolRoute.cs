/*
 * Walks a soldier along a patrol route and attacks enemies it notices on the way. Each task run
 * equips the unit and then covers three legs, either cycling through the points (loop) or bouncing
 * between the two ends. index and dir are not reset between runs, so the next run continues from
 * the same point and direction. As the unit moves, each walk calls TriggerOnBlockMove to search
 * for an enemy; a found enemy is attacked after that leg, and the index does not advance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Timber_and_Stone;
using UnityEngine;


namespace Timber_and_Stone.Tasks
{
	public class WorkPatrolRoute : AWorkTask
	{
		#region Fields
		/// <summary>
		/// The starting direction is chosen at random, +1 or -1, for each task instance.
		/// </summary>
		int dir = (UnityEngine.Random.value > 0.5f ? 1 : -1);
		Transform targetEnemy;
		#endregion

		#region Properties
		public PatrolRoute route { get; private set; }
		public int index { get; private set; }
		#endregion

		#region Constructor
		public WorkPatrolRoute(iPool pool, PatrolRoute route) : base(pool)
		{
			this.route = route;
			this.name = "Patrolling";
		}
		#endregion

		#region Methods
		/// <summary>
		/// Scores by the distance to the nearest patrol point; a route with no points scores
		/// infinity.
		/// </summary>
		public override float getPriority(Coordinate coordinate)
		{
			float dist = float.PositiveInfinity;
			foreach (PatrolPoint point in route.patrolPoints)
			{
				dist = Mathf.Min(dist, Vector3.Distance(coordinate.absolute, point.coordinate.absolute));
			}

			return dist;
		}

		public override IEnumerable<ATask> task()
		{
			targetEnemy = null;
			completedSuccessfully = false;
			if (route.loop)
				return PatrolLoop();
			else
				return PatrolPingPong();
		}

		public override void cleanup()
		{
			unit.PlayAnimation(ALivingEntity.Animations.Idle);

			base.cleanup();
		}

		IEnumerable<ATask> PatrolLoop()
		{
			yield return new TaskMilitaryEquip(unit);

			for (int j = 0; j < 3; j++)
			{
				var target = route.patrolPoints[index].coordinate;
				var walk = new TaskSmartWalk(unit, start =>
				{
					return new TaskGetPathToBlock(start, target, unit.collider);
				});
				walk.onMoveBlock += this.TriggerOnBlockMove;
				yield return walk;
				completedSuccessfully = true;
				if (targetEnemy != null)
				{
					yield return new TaskAttackTarget(unit, targetEnemy);
				}
				else
				{
					// Adding the point count keeps the sum non-negative before the modulo: with 4
					// points, index 0 and dir -1, (0 - 1 + 4) % 4 = 3.
					index = (index + dir + route.patrolPoints.Count) % route.patrolPoints.Count;
				}
			}
		}
		IEnumerable<ATask> PatrolPingPong()
		{
			yield return new TaskMilitaryEquip(unit);

			for (int j = 0; j < 3; j++)
			{
				// Reverses at either end. A single-point route keeps index at 0, since the index
				// only moves on routes with two or more points.
				if (index == route.patrolPoints.Count - 1) dir = -1;
				if (index == 0) dir = 1;

				var target = route.patrolPoints[index].coordinate;
				var walk = new TaskSmartWalk(unit, start =>
				{
					return new TaskGetPathToBlock(start, target, unit.collider);
				});
				walk.onMoveBlock += this.TriggerOnBlockMove;
				yield return walk;
				completedSuccessfully = true;
				if (this.targetEnemy != null)
				{
					yield return new TaskAttackTarget(unit, targetEnemy);
				}
				else
				{
					if (route.patrolPoints.Count > 1) index += dir;
				}
			}
		}

		/// <summary>
		/// Handed to each walk as its per-block callback. It stores the found enemy for the leg
		/// loop and reports whether one exists.
		/// </summary>
		bool TriggerOnBlockMove()
		{
			this.targetEnemy = this.LookForTarget();
			return this.targetEnemy != null;
		}
		public Transform LookForTarget()
		{
			float minDist = float.PositiveInfinity;
			Transform minEnemy = null;
			// With the charge-target preference, the nearest living entry in the priority enemy
			// list wins outright, however far away it is, before any vision check.
			if (unit.preferences["preference.attackchargetargets"])
			{
				// Look for charge targets
				foreach (Transform trans in UnitManager.getInstance().priorityEnemies)
				{
					if (trans != null)
					{
						float dist = Vector3.Distance(unit.transform.position, trans.position);
						if (dist < minDist && trans.GetComponent<Enemy>().isAlive())
						{
							minEnemy = trans;
							minDist = dist;
						}
					}
				}
				if (minEnemy != null)
				{
					return minEnemy;
				}
			}

			// Look for enemies
			float dvis = 4f;
			// Without a charge target, searches colliders within 4 units for the nearest living
			// Enemy. The radius becomes 4.5 with good vision, 3.5 with bad vision, and 3.9375 with
			// both.
			if (unit.preferences["trait.goodvision"])
				dvis *= 1.125f;
			if (unit.preferences["trait.badvision"])
				dvis *= 0.875f;
			var cols = Physics.OverlapSphere(unit.transform.position, dvis);
			minDist = float.PositiveInfinity;
			foreach (Collider col in cols)
			{
				Enemy enemy = col.GetComponent<Enemy>();
				if (enemy != null)
				{
					float dist = Vector3.Distance(unit.transform.position, col.transform.position);
					if (dist < minDist && enemy.isAlive())
					{
						minEnemy = col.transform;
						minDist = dist;
					}
				}
			}
			return minEnemy;
		}
		#endregion
	}
}
