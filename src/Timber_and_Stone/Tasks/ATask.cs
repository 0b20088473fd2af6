using System.Collections.Generic;

namespace Timber_and_Stone.Tasks
{
    /// <summary>
    /// Tasks represent what a single entity is doing.
    /// <para/> These can be arranged in a task stack, so an AI can pushTask(doMoveResources).pushTask(gatherResources)
    /// </summary>
    public abstract class ATask : ITask
    {
        public string name { get; protected set; }
        public bool completedSuccessfully { get; protected set; }

        public ATask()
        {
            // Default name is the type name; subclasses overwrite it with a display name.
            name = GetType().Name;
            completedSuccessfully = false;
        }

        abstract public IEnumerable<ATask> task();

        /// <summary>
        /// Called when the Task has completed. Tasks should call unassign on AWorkPool. A failed task should add an offset to its priority
        /// </summary>
        virtual public void cleanup() { }
    }
}
