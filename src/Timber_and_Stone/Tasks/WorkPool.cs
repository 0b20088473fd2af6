/*
 * Holds named work pools and picks a job for a unit from the pools it is allowed to use. Names are
 * lower-cased on registration, removal and lookup, so matching ignores case.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Timber_and_Stone.Tasks
{
    public class WorkPool
    {
        #region Fields
        Dictionary<string, iPool> workPool = new Dictionary<string, iPool>();
        #endregion

        #region Methods
        /// <summary>
        /// Registers pool with Unit
        /// Returns false if already registered
        /// </summary>
        /// <param name="name"></param>
        /// <param name="pool"></param>
        /// <returns></returns>
        public bool RegisterPool(string name, iPool pool)
        {
            name = name.ToLower();
            // A duplicate name is rejected and the existing pool is kept.
            if (workPool.ContainsKey(name))
                return false;
            workPool.Add(name, pool);
            return true;
        }
        public bool UnregisterPool(string name)
        {
            name = name.ToLower();
            return workPool.Remove(name);
        }

        public AWorkTask getWork(ALivingEntity entity, string[] workPools)
        {
            Coordinate coordinate = entity.coordinate;
            iPool pool;
            float priority = float.PositiveInfinity;
            AWorkTask task = null;
            foreach (string poolName in workPools)
            {
                string lower = poolName.ToLower();

                if (!workPool.TryGetValue(lower, out pool))
                    continue;

                // The same priority variable is passed by reference to every pool in turn, so each
                // pool sees the value left by the earlier ones. Any non-null result replaces the
                // task chosen so far, and unknown pool names are skipped.
                var newTask = pool.getWork(entity, ref priority);
                if (newTask != null)
                    task = newTask;
            }

            return task;
        }

        #endregion
    }
}
