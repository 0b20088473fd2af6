/*
 * A work task that has a unit catch fish beside a shore block. task() fetches and equips resource
 * 115 and walks near the block. While unit.workPercent rises to 1, it runs a three-stage animation
 * through doStage() each frame. It then lets the WaterManager re-parse the shore, adds food scaled
 * by profession level, checks the tool for breakage, and ends with a one-second wait. Equals and
 * GetHashCode depend only on fishLocation, so two fishing tasks for the same spot compare equal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Timber_and_Stone.Utility;

namespace Timber_and_Stone.Tasks {
	class WorkFish : AWorkTask {
		/// <summary>
		/// stage selects the animation in doStage() (0 cast, 1 wait, 2 reel in); workCompleted is
		/// the progress the loop starts from and is never assigned here, so it stays 0.
		/// </summary>
		Coordinate fishLocation;
		int stage;
		float workCompleted;

		public WorkFish(iPool workpool, Coordinate fishLocation) : base(workpool) {
			this.fishLocation = fishLocation;
			name = "Fishing";
		}

		public override float getPriority(Coordinate coordinate) {
			return Vector3.Distance(coordinate.absolute, fishLocation.absolute) + getPriorityOffset();
		}

		// This task has the performer catch some fish at the shore
		public override IEnumerable<ATask> task() {
			ATask checkTool = new TaskGetItems(unit, ItemList.Any(115));
			yield return checkTool;
			if (!checkTool.completedSuccessfully) {
				unit.setBubble("How do you expect me to fish when I ain't got a fishing pole?");
				yield break;
			}
			unit.EquipHandR(Resource.FromID(115));

			Coordinate target = Coordinate.FromChunkBlock(fishLocation.chunk, fishLocation.block);
			// Walk To Fisheries
			ATask path = new TaskSmartWalk(
				unit,
				(Coordinate start) => {
					return new TaskGetPathClosestNeighbor(start, target, unit.gameObject.collider, 5);
				});
			yield return path;
			if (!path.completedSuccessfully) {
				yield break;
			}

			unit.LookAtIgnoreHeight(AManager<ChunkManager>.getInstance().GetWorldPosition(fishLocation.chunk, fishLocation.block));

			// 0: Set Up
			// 1: Line Out
			// 2: Retrieve Catch
			stage = 0;
			// Calling doStage() once before the loop starts the cast animation immediately.
			doStage();

			unit.workPercent = workCompleted;
			unit.fatigueRate = 1f;
			while (unit.workPercent < 1f) {
				// Progress per second is 0.02 × (fatigue + 0.75), times 1.25 for hardworkers. With
				// fatigue 0.25 that is 0.02 per second, so 50 seconds, or 40 seconds for a
				// hardworker.
				float workPace = 0.02f * (unit.fatigue + 0.75f) * Time.deltaTime;
				if (unit.preferences["trait.hardworker"])
					workPace *= 1.25f;

				// doStage() runs before progress is added, so the switch to reeling in happens the
				// frame after workPercent passes 0.9.
				doStage();

				unit.workPercent += workPace;
				yield return null;
			}

			// The shore at the fishing block is re-parsed only after the work completes.
			AManager<ChunkManager>.getInstance().waterChunk.GetComponent<WaterManager>().ParseShore(fishLocation.chunk, fishLocation.block);
			unit.PlayAnimation(ALivingEntity.Animations.Idle);
			unit.workPercent = 0;
			stage = 0;

			// Food starts at 1 and can gain three more, with odds of about 2 × level, level and
			// 0.5 × level out of 20. At level 5 that is 10/20, 5/20 and 3/20, because Range(0, 20)
			// returns whole numbers 0 to 19, so only 0, 1 and 2 are below 2.5.
			int randFood = 1;

			if (UnityEngine.Random.Range(0, 20) < unit.getProfession().getLevel() * 2)
				randFood++;
			if (UnityEngine.Random.Range(0, 20) < unit.getProfession().getLevel())
				randFood++;
			if (UnityEngine.Random.Range(0, 20) < unit.getProfession().getLevel() * 0.5f)
				randFood++;

			unit.audio.clip = AManager<EntityAssetManager>.getInstance().fishingSFX.RandomElement();
			unit.audio.volume = AManager<Options>.getInstance().soundfxVolume;
			unit.audio.Play();

			unit.inventory.Add((int)Resource.ResourceNames.FOOD, randFood);
			AManager<ResourceManager>.getInstance().wealth += Resource.FromID((int)Resource.ResourceNames.FOOD).worth * randFood;
			if (unit.preferences["notification.collect.fisherman"])
				AManager<GUIManager>.getInstance().AddTextLine(unit.unitName + " gathers " + randFood + " Food. (Fish)", unit.transform, false);
			unit.getProfession().AddExperience(8);

			// The right-hand tool may break after each catch; a broken tool is removed from the
			// hand.
			if (unit.weaponR.GetComponent<Equipment>().CheckForBreak(unit.preferences["trait.clumsy"])) {
				if (unit.preferences["notification.brokentool"])
					AManager<GUIManager>.getInstance().AddTextLine(unit.unitName + "'s " + unit.weaponR.GetComponent<Equipment>().equipmentName + " has broken.", unit.transform, true);
				unit.SetHandR(null);
			}

			// Success is flagged before the final one-second TaskWait is yielded.
			completedSuccessfully = true;
			yield return new TaskWait(1f);
		}
		public override void cleanup() {
			unit.fatigueRate = 0;
			unit.workPercent = null;
			unit.PlayAnimation(ALivingEntity.Animations.Idle);
			base.cleanup();
		}

		/// <summary>
		/// Each call crossfades to the current stage's animation. Stage 0 moves on when the cast
		/// animation passes 0.95 of its length, and stage 1 moves on once workPercent passes 0.9.
		/// </summary>
		private void doStage() {
			switch (stage) {
				case 0:
					unit.getModel().animation.CrossFade("castline", 0.1f);
					if (unit.getModel().animation["castline"].normalizedTime > 0.95f)
						stage = 1;
					break;
				case 1:
					unit.getModel().animation.CrossFade("fish", 0.1f);
					if (unit.workPercent > 0.9f)
						stage = 2;
					break;
				case 2:
					unit.getModel().animation.CrossFade("reelin", 0.1f);
					break;
			}
		}

		/// <summary>
		/// Equality ignores the unit and the pool and compares only fishLocation, consistent with
		/// GetHashCode below.
		/// </summary>
		public override bool Equals(object obj) {
			return obj is WorkFish && ((WorkFish)obj).fishLocation == fishLocation;
		}

		public override int GetHashCode() {
			return fishLocation.GetHashCode();
		}
	}
}
