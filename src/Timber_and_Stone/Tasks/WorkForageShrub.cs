/*
 * A work task that walks a unit to a shrub, gathers from it, and gives berries as food, with
 * occasional extras. The shrub is flagged beingGathered from the start of task() until cleanup().
 * Progress is kept in workCompleted: cleanup() copies the unit's workPercent into it, and task()
 * loads it into workPercent before the work loop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Timber_and_Stone.Tasks {
	class WorkForageShrub : AWorkTask {
		Transform shrubObj;
		Shrub shrub;
		Coordinate shrubPos;
		/// <summary>
		/// The field is nullable to match unit.workPercent, which it is copied to and from.
		/// </summary>
		float? workCompleted = 0f;

		public WorkForageShrub(iPool workpool, Shrub shrub) : base(workpool) {
			name = "Foraging Bush";
			shrubObj = shrub.transform;
			this.shrub = shrub;
			// The shrub's position is computed once here and reused for the priority score and for
			// facing the shrub.
			shrubPos = Coordinate.FromWorld(shrubObj.position);
			workCompleted = 0;
		}

		public override float getPriority(Coordinate coordinate) {
			return Vector3.Distance(coordinate.absolute, shrubPos.absolute) + getPriorityOffset();
		}

		public Shrub getShrub() {
			return shrub;
		}

		public override IEnumerable<ATask> task() {
			shrub.beingGathered = true;
			// The walk target is the shrub's block one chunk step up (chunkPos + Vector3.up).
			Coordinate target = Coordinate.FromChunkBlock(shrub.chunkPos + Vector3.up, shrub.blockPos);
			// Walk To Shrub
			ATask path = new TaskSmartWalk(
				unit,
				(Coordinate start) => {
					return new TaskGetPathClosestNeighbor(start, target, unit.gameObject.collider);
				});
			yield return path;
			if (!path.completedSuccessfully) {
				yield break;
			}
			unit.getModel().animation.CrossFade("gather", 0.1f); // Begin work animation
			unit.LookAtIgnoreHeight(shrubPos);

			// Work resumes from the stored workCompleted value rather than always from 0.
			unit.workPercent = workCompleted;
			unit.fatigueRate = 1f;
			// Progress per second is (0.022 + 0.010 × level) × (fatigue + 0.75), times 1.25 on the
			// hardworker branch. At level 3 with fatigue 0.25 that is 0.052 per second, about 19
			// seconds.
			while (unit.workPercent < 1f) {
				if (unit.preferences["trait.HardWorker"])
					workCompleted += (0.022f + 0.010f * unit.getProfession().getLevel()) * Time.deltaTime * (unit.fatigue + (3f / 4)) * (5f / 4);
				else
					workCompleted += (0.022f + 0.010f * unit.getProfession().getLevel()) * Time.deltaTime * (unit.fatigue + (3f / 4));
				unit.workPercent = workCompleted;
				yield return null;
			}
			unit.workPercent = null;
			unit.fatigueRate = 0f;

			shrub.Gather();
			// Range(0, 8) gives 0 to 7, so the bush is removed on 3 to 7, a 5-in-8 chance.
			if (UnityEngine.Random.Range(0, 8) > 2)
				AManager<TerrainObjectManager>.getInstance().DeBush(unit.transform, shrub);
			// The upper bound is exclusive, so 1 to 3 berries are given.
			int numBerries = UnityEngine.Random.Range(1, 4);
			unit.inventory.Add((int)Resource.ResourceNames.FOOD, numBerries); // Berries count as food!
			AManager<ResourceManager>.getInstance().wealth += Resource.FromID((int)Resource.ResourceNames.FOOD).worth * numBerries;
			if (unit.preferences["notification.collect.forager"])
				AManager<GUIManager>.getInstance().AddTextLine(unit.unitName + " gathers " + numBerries + " Food. (Berries)", unit.transform, false);
			// Occasionally a seedling is found as well
			if (UnityEngine.Random.Range(0, 25) == 1) {
				// This bonus is reached with 1-in-25 odds and adds one item of resource 126.
				unit.inventory.Add(126, 1);
				AManager<ResourceManager>.getInstance().wealth += Resource.FromID(126).worth;
				if (unit.preferences["notification.collect.forager"])
					AManager<GUIManager>.getInstance().AddTextLine(unit.unitName + " gathers 1 Seedling.", unit.transform, false);
			}
			unit.getProfession().AddExperience(10);
			completedSuccessfully = true;
			yield break;
		}

		public override void cleanup() {
			unit.fatigueRate = 0;
			// The unit's current progress is saved into workCompleted before workPercent is
			// cleared.
			workCompleted = unit.workPercent;
			unit.workPercent = null;
			// Clearing beingGathered here pairs with setting it at the start of task(), whether
			// the task finished or stopped early.
			shrub.beingGathered = false;
			unit.PlayAnimation(ALivingEntity.Animations.Idle);
			base.cleanup();
		}
	}
}
