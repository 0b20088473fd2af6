/*
 * Counts a delay down by each frame's Time.deltaTime and keeps the task name showing the whole
 * seconds left.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Timber_and_Stone.Tasks
{
    class TaskWait : ATask
    {
        float remainingTime;
        public TaskWait(float time) : this(time, "Waiting") { }
        public TaskWait(float time, string reason)
        {
            this.name = reason;
            this.remainingTime = time;
            this.name = "Waiting for " + ((int)time) + " seconds";
        }
        /// <summary>
        /// Will wait for given time
        /// </summary>
        public override IEnumerable<ATask> task()
        {
            // A time of zero or less skips the loop and succeeds without waiting a frame. With
            // 2.7, the name shows 2, then 1, then 0.
            while (remainingTime > 0)
            {
                remainingTime -= Time.deltaTime;
                this.name = "Waiting for " + ((int)remainingTime) + " seconds";
                yield return null;
            }
            completedSuccessfully = true;
        }
    }
}
