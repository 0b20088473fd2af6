/*
 * Internal task contracts: ITask reports its name and success and yields a sequence of ATask
 * steps.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Timber_and_Stone.Tasks
{
    #region Using Directives

    #endregion

    internal interface ITask
    {
        bool completedSuccessfully { get; }
        string name { get; }
        void cleanup();
        IEnumerable<ATask> task();
    }

    /// <summary>
    /// IWorkTask adds location-based priority, a failure count, a busy check and its iPool.
    /// </summary>
    internal interface IWorkTask : ITask
    {
        uint failedAttempts { get; }
        float getPriority(Coordinate coordinate);
        float getPriorityOffset();
        bool isBeingWorked();
        iPool workPool { get; }
    }
}
