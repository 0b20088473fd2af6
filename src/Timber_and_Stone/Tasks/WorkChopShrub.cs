/*
 * Has a unit remove a shrub. The shrub is marked as being removed, and the unit gets and equips
 * the first available tool from a fixed list. The unit then walks beside the shrub and builds up
 * work until it reaches 1, after which the shrub goes to the terrain object manager. cleanup
 * clears the shrub's mark along with fatigue, the work display and the animation.
 */
using UnityEngine;
using System.Collections.Generic;
using Timber_and_Stone.Utility;

namespace Timber_and_Stone.Tasks
{
    class WorkChopShrub : AWorkTask
    {
        Shrub shrub;
        Coordinate target;

        float workCompleted;

        public WorkChopShrub(iPool pool, Shrub shrubObj) : base(pool)
        {
            this.shrub = shrubObj;
            target = Coordinate.FromChunkBlock(shrubObj.chunkPos, shrubObj.blockPos);
            name = "Removing shrub";
        }

        public override float getPriority(Coordinate coordinate)
        {
            // Plain distance plus the pool offset, with no height weighting.
            return Vector3.Distance(coordinate.absolute, target.absolute) + this.getPriorityOffset();
        }

        public Shrub getShrub()
        {
            return this.shrub;
        }

        public override IEnumerable<ATask> task()
        {
            int[] tools = new int[] { 101, 100, 99, 98, 97 };

            // Set before any check, so the shrub stays marked during the tool fetch and the walk;
            // cleanup clears it.
            shrub.beingDeBushed = true;

            TaskGetItems toolCheck = new TaskGetItems(unit, ItemList.Any(tools));

            yield return toolCheck;

            if (!toolCheck.completedSuccessfully)
            {
                unit.setBubble("I need an axe.");
                yield break;
            }

            foreach (var i in tools)
            {
                if (unit.EquipHandR(Resource.FromID(i)))
                {
                    break;
                }
            }

            TaskSmartWalk path = new TaskSmartWalk(unit, start => new TaskGetPathClosestNeighbor(start, target, unit.collider));
            yield return path;

            if (!path.completedSuccessfully)
            {
                yield break;
            }

            unit.getModel().animation.CrossFade("mine", 0.1f);
            unit.LookAtIgnoreHeight(target);
            unit.workPercent = 0f;
            unit.fatigueRate = 1f;

            while (workCompleted < 1f)
            {
                // The rate is fatigue + 0.25 per second, so at fatigue 0.75 the shrub takes one
                // second.
                workCompleted += 1f * Time.deltaTime * (unit.fatigue + 0.25f);

                unit.workPercent = workCompleted;

                yield return null;
            }

            // Experience is granted only after the shrub has been removed.
            AManager<TerrainObjectManager>.getInstance().DeBush(unit.transform, this.shrub);
            unit.getProfession().AddExperience(5);
            completedSuccessfully = true;
        }

        public override void cleanup()
        {
            unit.fatigueRate = 0f;
            unit.workPercent = null;
            shrub.beingDeBushed = false;
            unit.PlayAnimation(ALivingEntity.Animations.Idle);
            base.cleanup();
        }
    }
}
