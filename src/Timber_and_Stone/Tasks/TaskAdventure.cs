using System.Collections.Generic;
using UnityEngine;

namespace Timber_and_Stone.Tasks
{
    /// <summary>
    /// Generic entity Adventure task
    /// <para> </para>
    /// Override this task if needed
    /// </summary>
    public class TaskAdventure : ATask
    {
        public TaskAdventure()
        {
            name = "Adventuring";
        }

        override public IEnumerable<ATask> task()
        {
            //Entity will do nothing for a moment
            var time = 1f;
            while (time > 0)
            {
                yield return null;
                time -= Time.deltaTime;
            }

            yield break;
        }
    }
}
