/*
 * Has one unit claim a structure under construction, get and equip a tool from a fixed list, and
 * walk to one of the structure's working positions. The unit waits until the structure allows
 * building, then feeds per-frame progress into it until it reports completion. The structure's
 * beingBuilt flag acts as the claim, and claimedBuild records that this task set it. cleanup
 * resets the unit's state, and on success it destroys a structure tagged "Tree Structure".
 */
using UnityEngine;
using System.Collections.Generic;
using Timber_and_Stone;
using Timber_and_Stone.Utility;

namespace Timber_and_Stone.Tasks
{
    class WorkBuildStructure : AWorkTask
    {
		private Coordinate structPos;
		private bool claimedBuild;

		public Transform structure { get; private set; }

        public WorkBuildStructure(iPool workpool, Transform structure) 
            : base(workpool)
        {
			this.structure = structure;
			this.structPos = Coordinate.FromWorld(structure.position);
            this.name = "Building structure";

            BuildStructure buildStructure;
            if (structure.OutComponent(out buildStructure))
            {
                this.name = "Building" + " " + buildStructure.structureName;
            }
        }

        public override float getPriority(Coordinate coordinate)
        {
			// Distance plus getPriorityOffset, lowered by 50. For example, 20 away with zero
			// offset gives -30.
			return Vector3.Distance(coordinate.absolute, this.structPos.absolute) + this.getPriorityOffset() - 50f;
        }

        public override IEnumerable<ATask> task()
        {
            // Tried in this order when equipping, the reverse of WorkBuildBlock's order.
            int[] tools = new int[] { 93, 94, 95, 96 };
            BuildStructure buildStructure = structure.GetComponent<BuildStructure>();
            // When another unit is already building it, this task exits. That exit still runs
            // cleanup, which leaves beingBuilt to the unit that set it.
            if (buildStructure.beingBuilt) {
                yield break;
            }
            buildStructure.beingBuilt = true;
            this.claimedBuild = true;

            TaskGetItems toolCheck = new TaskGetItems(unit, ItemList.Any(tools));
            yield return toolCheck;
            if (!toolCheck.completedSuccessfully)
            {
                unit.setBubble("Yo dawg, I needs me a hammer to build this here " + buildStructure.tag);
                yield break;
            }

            foreach (var i in tools)
            {
                if (unit.EquipHandR(Resource.FromID(i)))
                {
                    break;
                }
            }

            // With no working position for this unit, the task ends without success, and cleanup
            // releases the claim.
            Coordinate[] standPositions = buildStructure.GetAllWorkingPositions(this.unit);

            if (standPositions.Length <= 0)
            {
                yield break;
            }

            // The pathfinder is given all working positions at once rather than one chosen
            // position.
            TaskSmartWalk path = new TaskSmartWalk(this.unit, start => new TaskGetPathToBlock(start, standPositions, this.unit.collider));
            yield return path;

            if (!path.completedSuccessfully)
            {
                yield break;
            }

            // Polls every half second with no time limit.
            while (!buildStructure.canBuild)
            {
                yield return new TaskWait(0.5f);
            }

            unit.LookAtIgnoreHeight(structure.position);
            unit.getModel().animation.CrossFade("hammer", 0.1f);
            unit.fatigueRate = 1f;
            buildStructure.crafter = unit;
            do
            {
                if (unit.getModel().animation["hammer"].normalizedTime % 1f > 0.2f && unit.getModel().animation["hammer"].normalizedTime % 1f < 0.25f && !unit.audio.isPlaying && Time.timeScale != 0)
                {
                    unit.audio.clip = AManager<EntityAssetManager>.getInstance().hammeringSFX.RandomElement();
                    unit.audio.volume = AManager<Options>.getInstance().soundfxVolume;
                    unit.audio.Play();
                }

                // Per-second pace is (0.25 + 0.05 * level) * (fatigue + 0.75). Level 2 with
                // fatigue 0.25 gives 0.35 per second.
                float workingPace = (0.25f + (unit.getProfession().getLevel() * 0.05f)) * Time.deltaTime * (unit.fatigue + 0.75f);

                // The value Build returns becomes the work percent, and the loop ends once it
                // reaches 1 or is null.
                unit.workPercent = buildStructure.Build(workingPace);

                yield return null;
            }
            while (this.unit.workPercent.HasValue && this.unit.workPercent.Value < 1f);

            unit.getProfession().AddExperience(buildStructure.expAwarded);
            if (unit.weaponR.GetComponent<Equipment>().CheckForBreak(unit.preferences["trait.clumsy"]))
            {
                if (unit.preferences["notification.brokentool"])
                {
                    AManager<GUIManager>.getInstance().AddTextLine(unit.unitName + "'s " + unit.weaponR.GetComponent<Equipment>().equipmentName + " has broken.", unit.transform, true);
                }
                unit.SetHandR(null);
            }

            this.completedSuccessfully = true;
        }

        public override void cleanup()
        {
            this.unit.workPercent = null;
            this.unit.fatigueRate = 0f;
			if (this.claimedBuild)
			{
				this.structure.GetComponent<BuildStructure>().beingBuilt = false;
				this.claimedBuild = false;
			}
            this.unit.PlayAnimation(ALivingEntity.Animations.Idle);
            base.cleanup();
            // Checked only on success, after the unit's state is reset.
            if (this.completedSuccessfully && structure.GetComponent<BuildStructure>().tag == "Tree Structure")
                Object.Destroy(this.structure.gameObject);
        }
    }
}
