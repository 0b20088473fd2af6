/*
 * Alternates pathfinding and walking as subtasks until a walk succeeds or a pathfinder fails.
 * After a walk that stops early, it plans again from the unit's current coordinate. Each attempt
 * gets a fresh pathfinder from a factory the caller supplies. The non-generic subclass fixes the
 * pathfinder type to the base ATaskPathfinder.
 */
using System.Collections.Generic;

namespace Timber_and_Stone.Tasks
{
    public class TaskSmartWalk : TaskSmartWalk<ATaskPathfinder>
    {
        public TaskSmartWalk(ALivingEntity entity, DTaskPathfinder pathFinder)
            : base(entity, pathFinder) { }

        public TaskSmartWalk(ALivingEntity entity, DTaskPathfinder pathFinder, string animation, string animationWater)
            : base(entity, pathFinder, animation, animationWater) { }


    }

    public class TaskSmartWalk<T> : ATask where T : ATaskPathfinder
    {
        /// <summary>
        /// Receives the unit's coordinate at the start of each attempt and returns a new pathfinder
        /// task that has not yet run.
        /// </summary>
        public delegate T DTaskPathfinder(Coordinate unitStart);
        ALivingEntity unit;
        DTaskPathfinder pathFinder;
        /// <summary>
        /// Copied into every TaskWalk this task creates, so it only affects walks that start after
        /// it is assigned.
        /// </summary>
        public TaskWalk.DOnMoveBlock onMoveBlock;

        public TaskSmartWalk(ALivingEntity entity, DTaskPathfinder pathFinder) : this(entity, pathFinder, "walk", "watermove") { }

        public TaskSmartWalk(ALivingEntity entity, DTaskPathfinder pathFinder, string animation, string animationWater)
        {
            this.unit = entity;
            this.pathFinder = pathFinder;
            this.animation = animation;
            this.animationWater = animationWater;
            this.name = "Walking (Smart)";
        }

        public T taskPathFinder { get; private set; }

        public TaskWalk taskWalk { get; private set; }

        public string animation { get; private set; }

        public string animationWater { get; private set; }

        public override IEnumerable<ATask> task()
        {
            while (true)
            {
                taskPathFinder = this.pathFinder(unit.coordinate);
                yield return taskPathFinder;

                if (!taskPathFinder.completedSuccessfully)
                {
                    yield break;
                }

                // The yielded pathfinder has finished by this point, so its whole path is ready
                // for the walk.
                taskWalk = new TaskWalk(unit, taskPathFinder.getPath(), animation, animationWater);
                taskWalk.onMoveBlock = onMoveBlock;
                yield return taskWalk;

                if (taskWalk.completedSuccessfully)
                {
                    completedSuccessfully = true;
                    yield break;
                }

                // A walk that stopped early waits one frame and loops to plan from where the unit
                // now stands. There is no limit on attempts, so only a failed pathfinder ends the
                // loop without success.
                yield return null;
            }
        }
    }
}
