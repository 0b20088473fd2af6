using UnityEngine;

namespace Timber_and_Stone.Tasks
{
    /// <summary>
    /// Task owned by a work pool and tracking the unit working it and how often it has failed.
    /// </summary>
    public abstract class AWorkTask : ATask, IWorkTask
    {
        public HumanEntity unit;

        public AWorkTask(iPool workPool)
        {
            this.workPool = workPool;
        }

        public iPool workPool { get; private set; }
        public uint failedAttempts { get; private set; }

        public float getPriorityOffset()
        {
            // Priority penalty grows with the square root of failures: 1 failure gives 4, 4
            // failures give 8.
            return 4f * Mathf.Sqrt(failedAttempts);
        }

        abstract public float getPriority(Coordinate coordinate);

        public override void cleanup()
        {
            if (workPool != null)
            {
                // Tell the pool before clearing unit so it can release this task.
                workPool.onComplete(this);
            }
            if (!completedSuccessfully)
            {
                failedAttempts++;
            }
            unit = null;
        }

        public bool isBeingWorked()
        {
            //It has been unassigned, cleanup has been called
            if (unit == null) return false;

            if (unit.taskStackContains(this))
            {
                return true;
            }
            //Cleanup hasn't been called, but the unit is working a different task. Let the pool reassign it to another Unit properly
            else
            {
                // Clearing unit here lets the pool hand the task to another unit without waiting
                // for cleanup.
                unit = null;
                return false;
            }
        }
    }
}
