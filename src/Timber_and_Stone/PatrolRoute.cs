/*
 * Holds one patrol route: an ordered list of points whose markers carry PatrolSelector components,
 * worker slots sized by maxWorkers, flags for which soldier types may take it, and a loop mode.
 * Adding or removing a point, or changing the loop mode, calls UpdatePaths, which runs a pathfind
 * from each point to its successor and redraws that marker's line. RemoveRoute destroys every
 * marker and drops the route from the DesignManager's list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Timber_and_Stone.Tasks;

namespace Timber_and_Stone {
    public class PatrolRoute {

        #region Members
        public List<PatrolPoint> patrolPoints { get; private set; }
        public List<WorkPatrolRoute> work { get; private set; }

        /// <summary>
        /// The worker count is the number of WorkPatrolRoute slots. Setting it clamps negative
        /// values to 0, then adds empty slots or removes them from the end, interrupting the unit
        /// holding any removed slot. Example: going from 3 to 1 removes the last two slots.
        /// </summary>
        public int maxWorkers {
            get { return work.Count; }

            set {
                if(value < 0)
                    value = 0;

                while(value > work.Count) {
                    work.Add(new WorkPatrolRoute(null, this));
                }

                while(work.Count > value) {
                    WorkPatrolRoute w = work[work.Count-1];
                    if(w.unit != null) {
                        w.unit.interruptTask();
                    }
                    work.RemoveAt(work.Count-1);
                }
            }
        }

        public bool allowInfantry = true;
        public bool allowArchers = true;

        public bool loop = true;
        #endregion

        #region Methods
        public PatrolRoute() {
            patrolPoints = new List<PatrolPoint>();
            work = new List<WorkPatrolRoute>();
            // Every new route starts with one worker slot.
            maxWorkers = 1;
        }

        public bool AddPatrolPoint(Transform pointObject) {
            PatrolPoint point = new PatrolPoint();
            point.markerObj = pointObject;
            // The marker must carry a PatrolSelector, whose CheckPlacement has already set its
            // position.
            point.coordinate = pointObject.GetComponent<PatrolSelector>().position;
            patrolPoints.Add(point);

            pointObject.GetComponent<PatrolSelector>().route = this;
            // The index is the count after adding, so the first point gets 1; the arrow buttons in
            // PatrolSelector rely on this.
            pointObject.GetComponent<PatrolSelector>().index = patrolPoints.Count;

            UpdatePaths();

            return true;
        }

        /// <summary>
        /// Expects at least one point, because on an empty list the indexer throws.
        /// </summary>
        public void RemoveLastPoint() {
            GameObject.Destroy(patrolPoints[patrolPoints.Count-1].markerObj.gameObject);
            patrolPoints.RemoveAt(patrolPoints.Count-1);
            UpdatePaths();
        }

        public void RemoveRoute() {
            // Removing from the end means RemoveAt never shifts entries that are still to be
            // visited.
            for(int i = patrolPoints.Count - 1; i >= 0; i--) {
                GameObject.Destroy(patrolPoints[i].markerObj.gameObject);
                patrolPoints.RemoveAt(i);
            }
            AManager<DesignManager>.getInstance().patrolRoutes.Remove(this);
        }

        public void UpdatePaths() {
            for(int i = 0; i < patrolPoints.Count; i++) {
                PatrolPoint from = patrolPoints[i];
                PatrolPoint to;

                // Each point leads to the next one; the last point leads to the first when
                // looping, or otherwise to itself. Example: with 3 looping points the legs are
                // 0→1, 1→2 and 2→0.
                if(patrolPoints.Count > i + 1)
                    to = patrolPoints[i + 1];
                else
                    if(loop)
                        to = patrolPoints[0];
                    else
                        to = patrolPoints[i];

                PathFinderPath path = AManager<ChunkManager>.getInstance().PathFinding(from.coordinate.chunk, from.coordinate.block, to.coordinate.chunk, to.coordinate.block, false, false, false);

                // A line is drawn only for a found path on a route of two or more points; in every
                // other case the marker's line is emptied.
                if(path.pathFound && patrolPoints.Count > 1) {
                    from.pathToNext = path;
                    patrolPoints[i] = from;

                    // Render new line
                    Vector3 position = new Vector3(0.0f, 0.1f, 0.0f);
                    Vector3[] line = new Vector3[path.path.Count+1];

                    // The last vertex sits 0.1 above the marker. Moving backward, each step scaled
                    // by 0.2 is added. Example: steps [a, b] give line[2] = (0, 0.1, 0), line[1] =
                    // line[2] + 0.2b, and line[0] = line[1] + 0.2a.
                    line[line.Length-1] = position;
                    for(int sampleIndex = path.path.Count - 1; sampleIndex >= 0; sampleIndex--) {
                        position += path.path[sampleIndex] * 0.2f;
                        line[sampleIndex] = position;
                    }

                    from.markerObj.GetComponent<PatrolSelector>().line.GetComponent<FlatLineRenderer>().UpdateLine(line);
                }
                else {
                    from.markerObj.GetComponent<PatrolSelector>().line.GetComponent<FlatLineRenderer>().UpdateLine(new Vector3[0]);
                }
            }
        }
        #endregion
    }
}
