/*
 * Follows a Transform that can move by repeatedly pathing to a block beside the block the target
 * occupies. Each walk is cut short once the target drifts off that block or the unit comes within
 * the radius. The position field is shared between the loop and onWalkBlock, which compares the
 * planned block with the target's live position after every block step.
 */
using UnityEngine;
using System.Collections.Generic;
using Timber_and_Stone;

namespace Timber_and_Stone.Tasks
{
    class TaskSmartWalkMovingTarget : ATask
    {
        public ALivingEntity unit { get; private set; }
        public Transform target { get; private set; }
        public float radius { get; private set; }
        Coordinate position;

        public TaskSmartWalkMovingTarget(ALivingEntity unit, Transform target, float radius)
        {
            this.unit = unit;
            this.target = target;
            // The radius is at least 1.75 in absolute coordinates, so the two-argument
            // constructor's 1 becomes 1.75.
            this.radius = Mathf.Max(radius, 1.75f);
            name = "Walking to moving target";
        }

        public TaskSmartWalkMovingTarget(ALivingEntity unit, Transform target)
            : this(unit, target, 1f) { }

        public override IEnumerable<ATask> task()
        {
            while (true)
            {
                position = Coordinate.FromWorld(target.position);

                // If the unit is already within 0.3 of the target block, the task ends
                // successfully.
                if (Vector3.Distance(unit.coordinate.world, position.world) <= 0.3f)
                {
                    completedSuccessfully = true;
                    yield break;
                }

                ATaskPathfinder taskPathFinder = new TaskGetPathClosestNeighbor(unit.coordinate, position, unit.collider);
                yield return taskPathFinder;

                if (!taskPathFinder.completedSuccessfully)
                {
                    yield break;
                }

                TaskWalk taskWalk = new TaskWalk(unit, taskPathFinder.getPath(), "walk", "watermove");
                // A true result from onWalkBlock ends the walk as a success, so success here only
                // means the walk stopped cleanly. The radius test below then decides whether to
                // finish or to loop and plan again.
                taskWalk.onMoveBlock += onWalkBlock;
                yield return taskWalk;

                if (taskWalk.completedSuccessfully && Vector3.Distance(unit.coordinate.absolute, Coordinate.FromWorld(target.position).absolute) <= radius)
                {
                    completedSuccessfully = true;
                    yield break;
                }

                yield return null;
            }
        }

        public override void cleanup()
        {
            base.cleanup();
        }

        private bool onWalkBlock()
        {
            // True once the target's live position is more than 0.4 world units from the centre of
            // the planned block, which makes the current path stale.
            if (Vector3.Distance(position.world, target.position) > 0.4f)
                return true;
            if (Vector3.Distance(unit.coordinate.absolute, Coordinate.FromWorld(target.position).absolute) <= radius)
                return true;
            return false;
        }
    }
}
