/*
 * Runs one unit's tree-chopping job as a coroutine of subtasks. task() flags the tree as being
 * chopped, fetches one of the listed tools and equips the first one EquipHandR accepts, then walks
 * next to the tree. It then adds to workPercent each frame until it reaches 1, hands the tree to
 * TerrainObjectManager.Chop, and grants resources, wealth and experience. The tool may then break,
 * and the tree is removed from the chop queue. cleanup() resets the fatigue rate, progress, the
 * tree's beingChopped flag and the animation.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Timber_and_Stone.Profession;
using Timber_and_Stone.Profession.Human;
using Timber_and_Stone.Utility;

namespace Timber_and_Stone.Tasks
{
	public class WorkChopTree : AWorkTask
	{
		private Transform treeObj;
		private TreeFlora tree;
		/// <summary>
		/// Computed once in the constructor from the tree's transform; only getPriority reads it.
		/// </summary>
		private Coordinate treePos;
		
	
		public WorkChopTree(iPool workpool, TreeFlora tree) : base(workpool) {
			this.name = "Chopping Tree";
			this.treeObj = tree.transform;
			this.tree = tree;
			this.treePos = Coordinate.FromWorld(treeObj.position);
		}
		
		/// <summary>
		/// Straight-line distance to the tree plus the pool offset, e.g. a unit 10 blocks away with
		/// offset 0 scores 10.
		/// </summary>
		public override float getPriority(Coordinate coordinate) {
			return Vector3.Distance((Vector3)coordinate.absolute, (Vector3)this.treePos.absolute) + this.getPriorityOffset();
		}

		public TreeFlora getTree() {
			return this.tree;
		}
		
		public override IEnumerable<ATask> task() {
			// Tool IDs, tried in this order when equipping after the fetch.
			int[] tools = {101, 100, 99, 98, 97};
			// Set before the first yield, so the flag is already up even if the fetch or walk
			// fails; cleanup clears it.
			this.tree.beingChopped = true;
			TaskGetItems checkTool = new TaskGetItems(unit, ItemList.Any(tools));
			yield return checkTool;
			// Without any of the tools the task ends here and completedSuccessfully stays unset.
			if (!checkTool.completedSuccessfully) {
				unit.setBubble("I need an axe.");
				yield break;
			}
			foreach (int i in tools) {
				if (unit.EquipHandR(Resource.FromID(i))) {
					break;
				}
			}
			Coordinate target = Coordinate.FromChunkBlock((this.tree.chunkPos + Vector3.up), this.tree.blockPos);
			// The path goes to the nearest reachable neighbour of target, not onto the target
			// block itself.
			TaskSmartWalk path = new TaskSmartWalk(unit, delegate(Coordinate start) {
				return new TaskGetPathClosestNeighbor(start, target, unit.collider);
			});
			yield return path;
			if (!path.completedSuccessfully) yield break;
			unit.getModel().animation.CrossFade("chop", 0.1f);
			// Below 50 health the swing switches to the mine animation, and the pace formula below
			// switches with it.
			if (treeObj.GetComponent<TreeFlora>().health < 50f)
				unit.getModel().animation.CrossFade("mine", 0.1f);
			Vector3 work = this.treeObj.position;
			unit.LookAtIgnoreHeight(work);
			unit.workPercent = 0;
			unit.fatigueRate = 1;
			while (unit.workPercent < 1) {
				AnimationState chopAnim = unit.getModel().animation["chop"];
				if (treeObj.GetComponent<TreeFlora>().health < 50f)
					chopAnim = unit.getModel().animation["mine"];
				// Sound and ChopSwing fire once per animation cycle, only inside the 0.08–0.13
				// window of the normalized time, while no clip is playing and the game is not
				// paused.
				if (chopAnim != null && chopAnim.normalizedTime % 1 > 0.08f && chopAnim.normalizedTime % 1 < 0.13f && !unit.audio.isPlaying && Time.timeScale != 0) {
					unit.audio.clip = AManager<EntityAssetManager>.getInstance().treeChoppingSFX.RandomElement();
					unit.audio.volume = AManager<Options>.getInstance().soundfxVolume;
					unit.audio.Play();
					this.tree.ChopSwing();
				}
				// Example: level 0, fatigue 0.25, damageReduction 1, deltaTime 0.02 gives 0.5 ×
				// 0.03 × 0.02 × 1.0 = 0.0003 per frame.
				float workingPace = 0.5f *
					((0.03f + 0.002f * unit.getProfession().getLevel()) * Time.deltaTime
					* (unit.fatigue + .75f)) * unit.weaponR.GetComponent<Equipment>().damageReduction;
				// The low-health formula replaces the first one entirely and ignores the tool's
				// damageReduction.
				if (this.treeObj.GetComponent<TreeFlora>().health < 50f) {
					workingPace = 4 *
						((0.04f + 0.0025f * unit.getProfession().getLevel()) * Time.deltaTime
						* (unit.fatigue + .75f));
				}
				if (unit.preferences["trait.hardworker"]) {
					workingPace *= 1.25f;
				}
				unit.workPercent += workingPace;
				yield return null;
			}
			AManager<TerrainObjectManager>.getInstance().Chop(unit.transform, tree);
			// A burning tree also loses its stump right after the chop.
			if (tree.onFire) {
				AManager<TerrainObjectManager>.getInstance().DeStump(unit.transform, tree);
			}
			// Integer Random.Range excludes the upper bound, so this yields 2 to 4.
			int randWood = Random.Range(2, 5);
			unit.inventory.Add(2, randWood);
			AManager<ResourceManager>.getInstance().wealth += Resource.FromID(2).worth * randWood;
			if (unit.preferences["notification.collect.woodcutter"]) {
				AManager<GUIManager>.getInstance().AddTextLine(unit.unitName + " collects " + randWood + " Wood.", unit.transform, false);
			}
			// The integer range is 0 to 14, so this branch hits about once in 15 chops.
			if (Random.Range(0, 15) == 1) {
				unit.inventory.Add(126, 1);
				AManager<ResourceManager>.getInstance().wealth += Resource.FromID(126).worth;
				if (unit.preferences["notification.collect.woodcutter"]) {
					AManager<GUIManager>.getInstance().AddTextLine(unit.unitName + " collects 1 Seedling.", unit.transform, false);
				}
			}
			unit.getProfession().AddExperience(25);
			if (unit.weaponR.GetComponent<Equipment>().CheckForBreak(unit.preferences["trait.clumsy"])) {
				if (unit.preferences["notification.brokentool"])
					AManager<GUIManager>.getInstance().AddTextLine(unit.unitName + "'s " + unit.weaponR.GetComponent<Equipment>().equipmentName + " has broken.", unit.transform, true);
				unit.SetHandR(null);
			}
			// Set only after all rewards; the chop-queue removal runs after it, as the last step.
			completedSuccessfully = true;
			AManager<TerrainObjectManager>.getInstance().RemoveFromChopQueue(tree);
		}

		public override void cleanup() {
			unit.fatigueRate = 0;
			unit.workPercent = null;
			this.tree.beingChopped = false;
			unit.PlayAnimation(ALivingEntity.Animations.Idle);
			base.cleanup();
		}
	}
}
