/*
 * Source of work: getWork returns an AWorkTask for an entity and can update metric through ref.
 */
#region

using Timber_and_Stone.API;
using Timber_and_Stone.API.Event;
using Timber_and_Stone.Event;
using UnityEngine;

#endregion

namespace Timber_and_Stone.Tasks
{
    public interface iPool
    {
        AWorkTask getWork(ALivingEntity entity, ref float metric);
        void onComplete(AWorkTask task);
    }
}
