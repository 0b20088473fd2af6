/*
 * One patrol stop: its coordinate, a path onward, and a marker transform.
 */
#region

using UnityEngine;

#endregion

namespace Timber_and_Stone
{
    public struct PatrolPoint
    {
        #region Fields

        public Coordinate coordinate;
        public PathFinderPath pathToNext;

        public Transform markerObj;

        #endregion
    }
}
