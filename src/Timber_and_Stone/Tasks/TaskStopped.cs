/*
 * Holds the owner idle, one frame at a time, until stopWaiting is called, and then completes
 * successfully the next time it resumes.
 */
using System.Collections.Generic;
using Timber_and_Stone;

namespace Timber_and_Stone.Tasks
{
    class TaskStopped : ATask
    {
        bool waiting = true;
        public TaskStopped() {
            this.name = "Stopped";
        }
        public override IEnumerable<ATask> task()
        {
            while (waiting)
            {
                yield return null;
            }
            completedSuccessfully = true;
        }

        public void stopWaiting()
        {
            waiting = false;
        }
    }
}
