/*
 * A work task that sends a unit to one farm block to sow, hoe or harvest it. task() is an
 * iterator: it yields sub-tasks (fetching a hoe and, for sowing, seeds, then walking next to the
 * block) and checks each one's completedSuccessfully before going on. It then yields null once per
 * frame while unit.workPercent climbs to 1. When the work is done, the designation processes the
 * block and experience is granted; sowing also takes one seed, and harvesting adds random amounts
 * of seed and produce to the inventory and to colony wealth. cleanup() resets the fatigue rate,
 * progress and animation that task() set up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Timber_and_Stone.Utility;

namespace Timber_and_Stone.Tasks {
	public class WorkFarmBlock : AWorkTask {
		/// <summary>
		/// The name embeds the state, so a harvest job is listed as "Farming (Harvest)".
		/// </summary>
		public WorkFarmBlock(iPool pool, Coordinate coordinate, FarmDesignation designation, FarmState state) : base(pool) {
			this.designation = designation;
			this.coordinate = coordinate;
			this.state = state;
			this.name = "Farming (" + state.ToString() + ")";
		}

		public FarmDesignation designation { get; private set; }
		public Coordinate coordinate { get; private set; }
		public FarmState state { get; private set; }

		public override float getPriority(Coordinate coordinate) {
			// The score is the distance to the block plus the pool offset, minus 10 for harvest
			// jobs. A harvest block 25 units away with offset 0 scores 15, the same as a sow or
			// hoe block 15 units away.
			return Vector3.Distance(this.coordinate.absolute, coordinate.absolute) - (state == FarmState.Harvest ? 10 : 0) + getPriorityOffset();
		}

		public override IEnumerable<ATask> task() {
			// The hoe IDs are kept as an array because the same list is used twice: once as the
			// tool choice for TaskGetItems, and again when equipping.
			Int32[] toolList = AManager<ResourceManager>.getInstance().listIndexHoe.ToArray();
			// The hoe choice and any seed entries go into one request, so a single TaskGetItems
			// fetches them together.
			ItemList items = new ItemList(ItemList.Mode.All);

			// Add a suitable tool to the item list
			items.choices.Add(ItemList.Any(toolList));

			// Add one seed per action to the list
			int tempSeed = designation.GetSeedResourceIndex();

			// Only sowing needs seeds; hoeing and harvesting fetch just the tool.
			if (state == FarmState.Sow) {
				// One mandatory seed plus seven optional ones lets the unit pick up at most 8
				// seeds for later sow jobs.
				int max = 8; // Max seeds to pick up to farm

				// Add this seed as mandatory
				if (!unit.inventory.Contains(tempSeed)) {
					// Seeds are requested only when the unit carries none of this kind; if it
					// already holds at least one, the request is just the hoe.
					items.choices.Add(new Item(tempSeed));
					// Add this seed as optional
					for (int i = 1; i < max; i++)
						items.choices.Add(ItemList.Optional(tempSeed));
				}
			}

			// Determine Required Items
			ATask getTask = new TaskGetItems(unit, items);
			// Execution resumes here only after the yielded TaskGetItems has run, and its
			// completedSuccessfully tells whether the items were obtained.
			yield return getTask;
			if (!getTask.completedSuccessfully) {
				// The hoe complaint is shown only when the colony has this seed in stock;
				// otherwise the task quits silently.
				if (AManager<ResourceManager>.getInstance().materials[tempSeed] > 0)
					unit.setBubble("One does not simply farm without a hoe.");
				yield break;
			}

			// See if we aren't already holding any of these tools
			foreach (int i in toolList) { // Search through our diggable materials
				// The loop stops at the first hoe ID for which EquipHandR returns true, so at most
				// one tool ends up equipped.
				if (unit.EquipHandR(Resource.FromID(i))) // Returns false if we aren't holding it
					break;
			}

			// The block coordinate is copied to a local so the lambda captures it. The lambda
			// builds a path request from whatever start coordinate TaskSmartWalk passes in, aimed
			// at a neighbour of the block.
			Coordinate target = coordinate;
			// Walk To item
			ATask path = new TaskSmartWalk(
				unit,
				(Coordinate start) => {
					return new TaskGetPathClosestNeighbor(start, target, unit.gameObject.collider);
				});
			yield return path;
			// A failed walk ends the task without setting completedSuccessfully.
			if (!path.completedSuccessfully) {
				yield break;
			}

			// The facing, the looping "farm" animation, zero progress and a fatigue rate of 1 are
			// all set before the loop; cleanup() undoes the fatigue rate, progress and animation.
			unit.LookAtIgnoreHeight(target);
			unit.getModel().animation.CrossFade("farm", .1f);
			unit.workPercent = 0;
			unit.fatigueRate = 1f;
			// Progress per second is (1/6) × (0.3 + 0.04 × level) × (fatigue + 0.75), times 1.25
			// for hardworkers. For example, at level 5 with fatigue 0.25 that is (1/6) × 0.5 × 1.0
			// ≈ 0.083 per second, so about 12 seconds of work.
			while (unit.workPercent < 1) {
				// normalizedTime % 1 is the position within the current loop of the animation, so
				// 3.17 gives 0.17. The sound therefore starts only in the 0.15 to 0.2 window of
				// each cycle, when no clip is playing and the game is not paused.
				if (unit.getModel().animation["farm"].normalizedTime % 1 > .15 && unit.getModel().animation["farm"].normalizedTime % 1 < .2 && !unit.audio.isPlaying && Time.timeScale != 0) {
					unit.audio.clip = AManager<EntityAssetManager>.getInstance().farmingSFX.RandomElement();
					unit.audio.volume = AManager<Options>.getInstance().soundfxVolume;
					unit.audio.Play();
				}
				// Add work
				if (unit.preferences["trait.hardworker"])
					unit.workPercent += ((1f / 6) * ((0.3f + 0.04f * unit.getProfession().getLevel()) * Time.deltaTime * (unit.fatigue + (3f / 4))) * (5f / 4));
				else
					unit.workPercent += ((1f / 6) * ((0.3f + 0.04f * unit.getProfession().getLevel()) * Time.deltaTime * (unit.fatigue + (3f / 4))));

				// Yielding null waits one frame before the next progress step.
				yield return null;
			}
			// The block is processed only after the work loop finishes, and before any rewards are
			// given.
			designation.ProcessBlock(coordinate.chunk, coordinate.block);
			switch(state) {
				case FarmState.Sow:
					// Sowing gives 5 experience and removes exactly one seed, either one just
					// fetched or one already carried.
					unit.getProfession().AddExperience(5);
					int seed = designation.GetSeedResourceIndex();
					unit.inventory.Remove(seed, 1);
					break;
				case FarmState.Hoe:
					// Hoeing gives 3 experience and no items.
					unit.getProfession().AddExperience(3);
					break;
				case FarmState.Harvest:
					unit.getProfession().AddExperience(5);

					// The GUI manager is fetched once and shared by all the crop notifications
					// below.
					GUIManager guiManager = AManager<GUIManager>.getInstance();
					
					// By default a harvest yields 1 seed and 0 produce; the checks below raise
					// these amounts.
					int randSeed = 1;
					int randFood = 0;
					// If colony stock of this crop's seed is under 20, the seeds rise to 2, gain
					// +1 with 1-in-6 odds (Range(0, 6) returns 0 to 5), and gain +1 with odds
					// level/20. Otherwise the produce starts at 2 and gains +1 with odds level/20.
					// For example, with stock 30 at level 4 the result is 1 seed and 2 to 4
					// produce.
					if (AManager<ResourceManager>.getInstance().materials[designation.GetSeedResourceIndex()] < 20) { // If there are less than 20 seeds, more will be gained
						randSeed++;
						if (UnityEngine.Random.Range(0, 6) == 1)
							randSeed++;
						if (UnityEngine.Random.Range(0, 20) < unit.getProfession().getLevel())
							randSeed++;
					} else { // If there are plenty of seeds, the food yield is improved
						randFood += 2;
						if (UnityEngine.Random.Range(0, 20) < unit.getProfession().getLevel())
							randFood++;
					}
					// This 1-in-6 bonus applies in both branches, so in the seed branch the
					// produce is 0 or 1.
					if (UnityEngine.Random.Range(0, 6) == 1)
						randFood++;

					// The crop index picks the seed and produce resource IDs; crops 2 to 6 share
					// produce ID 3. Each case adds both amounts to the inventory and their worth
					// to wealth, then posts notices if the unit's preference allows. A crop value
					// not listed here adds nothing, though the experience has already been
					// granted.
					switch (designation.crop) {
						case 0: // Cotton
							unit.inventory.Add(32, randSeed);
							unit.inventory.Add(116, randFood);
							AManager<ResourceManager>.getInstance().wealth += Resource.FromID(32).worth * randSeed;
							AManager<ResourceManager>.getInstance().wealth += Resource.FromID(116).worth * randFood;
							if (unit.preferences["notification.collect.farmer"]) {
								guiManager.AddTextLine(unit.unitName + " collects " + randSeed + " Cotton Seed.", unit.transform, false);
								// The produce line is skipped when randFood is 0, which only
								// happens in the seed branch.
								if (randFood > 0)
									guiManager.AddTextLine(unit.unitName + " harvests " + randFood + " Cotton.", unit.transform, false);
							}
							break;
						case 1: // Wheat
							unit.inventory.Add(33, randSeed);
							unit.inventory.Add(40, randFood);
							AManager<ResourceManager>.getInstance().wealth += Resource.FromID(33).worth * randSeed;
							AManager<ResourceManager>.getInstance().wealth += Resource.FromID(40).worth * randFood;
							if (unit.preferences["notification.collect.farmer"]) {
								guiManager.AddTextLine(unit.unitName + " collects " + randSeed + " Wheat Seed.", unit.transform, false);
								if (randFood > 0)
									guiManager.AddTextLine(unit.unitName + " harvests " + randFood + " Wheat.", unit.transform, false);
							}
							break;
						case 2: // Potatoes
							unit.inventory.Add(34, randSeed);
							unit.inventory.Add(3, randFood);
							AManager<ResourceManager>.getInstance().wealth += Resource.FromID(34).worth * randSeed;
							AManager<ResourceManager>.getInstance().wealth += Resource.FromID(3).worth * randFood;
							if (unit.preferences["notification.collect.farmer"]) {
								guiManager.AddTextLine(unit.unitName + " collects " + randSeed + " Potato Seed.", unit.transform, false);
								if (randFood > 0)
									guiManager.AddTextLine(unit.unitName + " harvests " + randFood + " Food (Potato).", unit.transform, false);
							}
							break;
						case 3: // Carrots
							unit.inventory.Add(35, randSeed);
							unit.inventory.Add(3, randFood);
							AManager<ResourceManager>.getInstance().wealth += Resource.FromID(35).worth * randSeed;
							AManager<ResourceManager>.getInstance().wealth += Resource.FromID(3).worth * randFood;
							if (unit.preferences["notification.collect.farmer"]) {
								guiManager.AddTextLine(unit.unitName + " collects " + randSeed + " Carrot Seed.", unit.transform, false);
								if (randFood > 0)
									guiManager.AddTextLine(unit.unitName + " harvests " + randFood + " Food (Carrot).", unit.transform, false);
							}
							break;
						case 4: //Pumpkins
							unit.inventory.Add(36, randSeed);
							unit.inventory.Add(3, randFood);
							AManager<ResourceManager>.getInstance().wealth += Resource.FromID(36).worth * randSeed;
							AManager<ResourceManager>.getInstance().wealth += Resource.FromID(3).worth * randFood;
							if (unit.preferences["notification.collect.farmer"]) {
								guiManager.AddTextLine(unit.unitName + " collects " + randSeed + " Pumpkin Seed.", unit.transform, false);
								if (randFood > 0)
									guiManager.AddTextLine(unit.unitName + " harvests " + randFood + " Food (Pumpkin).", unit.transform, false);
							}
							break;
						case 5: //Turnip
							unit.inventory.Add(37, randSeed);
							unit.inventory.Add(3, randFood);
							AManager<ResourceManager>.getInstance().wealth += Resource.FromID(37).worth * randSeed;
							AManager<ResourceManager>.getInstance().wealth += Resource.FromID(3).worth * randFood;
							if (unit.preferences["notification.collect.farmer"]) {
								guiManager.AddTextLine(unit.unitName + " collects " + randSeed + " Turnip Seed.", unit.transform, false);
								if (randFood > 0)
									guiManager.AddTextLine(unit.unitName + " harvests " + randFood + " Food (Turnip).", unit.transform, false);
							}
							break;
						case 6: //Corn
							unit.inventory.Add(38, randSeed);
							unit.inventory.Add(3, randFood);
							AManager<ResourceManager>.getInstance().wealth += Resource.FromID(38).worth * randSeed;
							AManager<ResourceManager>.getInstance().wealth += Resource.FromID(3).worth * randFood;
							if (unit.preferences["notification.collect.farmer"]) {
								guiManager.AddTextLine(unit.unitName + " collects " + randSeed + " Corn Seed.", unit.transform, false);
								if (randFood > 0)
									guiManager.AddTextLine(unit.unitName + " harvests " + randFood + " Food (Corn).", unit.transform, false);
							}
							break;
						case 7: //Flax
							unit.inventory.Add(39, randSeed);
							unit.inventory.Add(41, randFood);
							AManager<ResourceManager>.getInstance().wealth += Resource.FromID(39).worth * randSeed;
							AManager<ResourceManager>.getInstance().wealth += Resource.FromID(41).worth * randFood;
							if (unit.preferences["notification.collect.farmer"]) {
								guiManager.AddTextLine(unit.unitName + " collects " + randSeed + " Flax Seed.", unit.transform, false);
								if (randFood > 0)
									guiManager.AddTextLine(unit.unitName + " harvests " + randFood + " Flax Fibers.", unit.transform, false);
							}
							break;
					}

					break;
			}

			// After any farm action, the equipped right-hand tool may break, with the clumsy trait
			// passed to the check. On a break, a notice is shown if enabled and the hand is
			// emptied.
			if (unit.weaponR.GetComponent<Equipment>().CheckForBreak(unit.preferences["trait.clumsy"])) {
				if (unit.preferences["notification.brokentool"])
					AManager<GUIManager>.getInstance().AddTextLine(unit.unitName + "'s " + unit.weaponR.GetComponent<Equipment>().equipmentName + " has broken.", unit.transform, true);
				unit.SetHandR(null);
			}

			// Success is flagged only after the block is processed and every reward has been
			// given.
			completedSuccessfully = true;
			yield break;
		}

		public override void cleanup() {
			// The fatigue rate returns to 0 and workPercent becomes null rather than 0, undoing
			// what task() set before its work loop.
			unit.fatigueRate = 0;
			unit.workPercent = null;
			unit.PlayAnimation(ALivingEntity.Animations.Idle);
			base.cleanup();
		}

		/// <summary>
		/// The farm state, fixed at construction, chooses the item request, the experience and the
		/// rewards in task().
		/// </summary>
		public enum FarmState { Sow, Hoe, Harvest };
	}
}
