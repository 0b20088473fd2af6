/*
 * Sends a unit to a dead enemy, has it work on the corpse until progress reaches 1, then adds loot
 * chosen by the enemy's tag, grants experience and removes the corpse. Progress is kept in the
 * workCompleted field rather than in a local. If a run is interrupted after the unit arrives,
 * cleanup copies the unit's workPercent back into that field, and the next run of task() continues
 * from there. The enemy's beingGathered flag is set at the start of task() and cleared in cleanup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Timber_and_Stone;

namespace Timber_and_Stone.Tasks
{
	// Work that tells a unit to go to a dead enemy and gather resources from it
	class WorkGatherEnemy : AWorkTask
	{
		/// <summary>
		/// Progress from 0 to 1 that persists between runs of task(); nothing shown here resets it
		/// except constructing a new instance.
		/// </summary>
		private float? workCompleted = 0;

		// True once this run has assigned its progress to unit.workPercent.
		private bool progressAssigned = false;

		public WorkGatherEnemy(iPool workpool, Enemy enemy) : base(workpool) { 
			name = "Gathering from dead " + enemy.unitName;
			this.enemy = enemy;
		}

		public Enemy enemy { get; private set; }

		public override float getPriority(Coordinate coordinate)
		{
			Coordinate enemyCoordinate = Coordinate.FromWorld(enemy.transform.position);
			return Vector3.Distance(
				coordinate.absolute,
				enemyCoordinate.absolute
				) + getPriorityOffset();
		}

		public override IEnumerable<ATask> task()
		{		
			// Cleared first so that a run whose walk fails does not let cleanup copy an unrelated
			// unit.workPercent into workCompleted.
			progressAssigned = false;
			enemy.beingGathered = true;		
			Coordinate target = Coordinate.FromWorld(enemy.transform.position);
			ATask walkTask = new TaskSmartWalk(unit, start => new TaskGetPathClosestNeighbor(start, target, unit.collider));
			yield return walkTask;
			if(!walkTask.completedSuccessfully)
				yield break;

			// keep track of work completed
			unit.workPercent = workCompleted;
			progressAssigned = true;

			unit.fatigueRate = 1;
			unit.LookAtIgnoreHeight(Coordinate.FromWorld(enemy.transform.position));
			unit.getModel().animation.CrossFade("gather", 0.1f);

			// Each frame adds (0.022 + 0.010 × level) × deltaTime × (fatigue + 0.75), times 1.25
			// for hard workers. At level 2 with fatigue 0.25 that is 0.042 per second, about 24
			// seconds from zero, or about 19 for a hard worker.
			do {
				// if the unit is a hard worker add more
				if (unit.preferences["trait.HardWorker"])
					workCompleted += (0.022f + 0.010f * unit.getProfession().getLevel()) * Time.deltaTime * (unit.fatigue + 0.75f) * 1.25f;
				else
					workCompleted += (0.022f + 0.010f * unit.getProfession().getLevel()) * Time.deltaTime * (unit.fatigue + 0.75f);

				// keep track of work completed
				unit.workPercent = workCompleted;

				yield return null;

			} while (workCompleted < 1);		
			unit.fatigueRate = 0;

			// Unity's integer Random.Range excludes the upper bound, so a wolf yields 2–5 hair,
			// 0–2 fat and 1–2 hide. Each non-zero amount goes to the inventory, raises global
			// wealth by worth × amount and may post a message.
			if (enemy.tag == "Wolf") {
				int randHair = Random.Range(2,6);
				int randFat = Random.Range(0,3);
				int randHide = Random.Range(1,3);
				if (randHair > 0) {
					unit.GetComponent<APlayableEntity> ().inventory.Add (8, randHair);
					AManager<ResourceManager>.getInstance().wealth += Resource.FromID(8).worth * randHair;
					if (unit.preferences["notification.collect.forager"])
						AManager<GUIManager>.getInstance().AddTextLine(unit.GetComponent<APlayableEntity> ().unitName + " gathers " + randHair + " Animal Hair.", unit.transform, false);
				}
				if (randFat > 0) {
					unit.GetComponent<APlayableEntity> ().inventory.Add (28, randFat);
					AManager<ResourceManager>.getInstance().wealth += Resource.FromID(28).worth * randFat;
					if (unit.preferences["notification.collect.forager"])
						AManager<GUIManager>.getInstance().AddTextLine(unit.GetComponent<APlayableEntity> ().unitName + " gathers " + randFat + " Animal Fat.", unit.transform, false);
				}
				if (randHide > 0) {
					unit.GetComponent<APlayableEntity> ().inventory.Add (31, randHide);
					AManager<ResourceManager>.getInstance().wealth += Resource.FromID(31).worth * randHide;
					if (unit.preferences["notification.collect.forager"])
						AManager<GUIManager>.getInstance().AddTextLine(unit.GetComponent<APlayableEntity> ().unitName + " gathers " + randHide + " Animal Hide.", unit.transform, false);
				}
			}
			else if (enemy.tag == "Spider") {
				// Silk rolls 0–3, so a zero roll gives nothing.
				int randSilk = Random.Range(0,4);
				if (randSilk > 0) {
					unit.GetComponent<APlayableEntity> ().inventory.Add (43, randSilk);
					AManager<ResourceManager>.getInstance().wealth += Resource.FromID(43).worth * randSilk;
					if (unit.preferences["notification.collect.forager"])
						AManager<GUIManager>.getInstance().AddTextLine(unit.GetComponent<APlayableEntity> ().unitName + " gathers " + randSilk + " Spider Silk.", unit.transform, false);
				}
			}
			else if (enemy.tag == "Goblin") {
				// Arrows, 2–8 of them, are given only when the goblin has an arrowObj.
				if (enemy.arrowObj != null)	{
					int randArrows = Random.Range(2,9);
					unit.GetComponent<APlayableEntity> ().inventory.Add (87, randArrows);
					AManager<ResourceManager>.getInstance().wealth += Resource.FromID(87).worth * randArrows;
					if (unit.preferences["notification.collect.forager"])
						AManager<GUIManager>.getInstance().AddTextLine(unit.GetComponent<APlayableEntity> ().unitName + " gathers " + randArrows + " Stone Tipped Arrows.", unit.transform, false);
				}
			}

			unit.GetComponent<APlayableEntity> ().getProfession().AddExperience(20);

			// Experience and corpse removal happen for every tag, including tags with no loot.
			enemy.RemoveCorpse();

			completedSuccessfully = true;
		}

		public override void cleanup () {			
			// Only runs that reached the work loop save their progress back; the other resets
			// below happen every time.
			if (progressAssigned)
				workCompleted = unit.workPercent;
			unit.workPercent = null;
			enemy.beingGathered = false;
			unit.fatigueRate = 0;
			unit.PlayAnimation(ALivingEntity.Animations.Idle);

			base.cleanup();
		}
	}
}
