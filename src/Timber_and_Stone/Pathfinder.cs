/*
 * Runs A* path searches on two background threads. A caller builds a Pathfind with a start,
 * targets, a walkability callback and optional colliders, enqueues it, and polls isDone. Each
 * worker takes requests from one shared queue, fills in request.path, and clears its own open list
 * and closed set after every request. The search moves over eight horizontal neighbours, lets the
 * callback raise or lower each step, and weights cost by climbing, roads and one block type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using Timber_and_Stone.Utility;
using Timber_and_Stone.Collections;

namespace Timber_and_Stone {
    internal class Pathfinder {
        #region Static Pathfinder Members
        /// <summary>
        /// Lists the eight horizontal directions only; any vertical change comes from the offset
        /// that the walkability callback returns.
        /// </summary>
        private static Vector3i[] offsets = new Vector3i[] {
                            Vector3i.forward,
                            Vector3i.left,
                            Vector3i.backward,
                            Vector3i.right,
                            Vector3i.forward + Vector3i.left,
                            Vector3i.forward + Vector3i.right,
                            Vector3i.backward + Vector3i.left,
                            Vector3i.backward + Vector3i.right
                        };

        static private BlockingQueue<Pathfind> pathfinderQueue = new BlockingQueue<Pathfind>();
        static private Pathfinder[] pathfinders;

        /// <summary>
        /// Rejecting null here means a worker never receives a null request.
        /// </summary>
        static public void Enqueue(Pathfind pathfind) {
            if(pathfind == null)
                throw(new ArgumentNullException("Pathfind"));

            pathfinderQueue.Enqueue(pathfind);
        }

        /// <summary>
        /// Given a coordinate and a step direction, the delegate returns null when the move is
        /// refused, or otherwise a vertical offset added to the destination. Targets are checked
        /// with a zero direction.
        /// </summary>
        public delegate int? DWalkableBlock(Coordinate coordinate, Vector3i direction);
        #region class Pathfind
        public class Pathfind {
            public readonly Coordinate start;
            public readonly Coordinate[] targets;
            public DWalkableBlock isBlockWalkable;
            /// <summary>
            /// Holds the absolute cells of other units, each unit's own cell and the cell above it;
            /// the search seeds its closed set with them so that paths go around units.
            /// </summary>
            public HashSet<Vector3i> colliders = new HashSet<Vector3i>();
            /// <summary>
            /// Marked volatile because workers write these flags while other threads read them.
            /// </summary>
            public volatile bool isDone;
            public volatile bool isCanceled;

            public PathFinderPath path;

            public Pathfind(Coordinate start, Coordinate[] targets, Collider[] ignoreColliders, DWalkableBlock isBlockWalkable) {
                this.start = start;
                this.targets = targets;
                this.isBlockWalkable = isBlockWalkable;
                isDone = false;
                isCanceled = false;

                // With null, no unit cells are blocked at all; otherwise every living unit not
                // listed in ignoreColliders is blocked.
                if(ignoreColliders != null) {
                    foreach(Transform unit in AManager<UnitManager>.getInstance().allAliveUnits) {
                        if(ignoreColliders.Contains(unit.collider))
                            continue;

                        Vector3i c = Coordinate.FromWorld(unit.position).absolute;
                        colliders.Add(c);
                        colliders.Add(c + Vector3i.up);
                    }
                }
            }
        }
        #endregion

        static Pathfinder() {
            // Creates two workers, each starting its own thread, when the class is first used.
            pathfinders = new Pathfinder[2];
            for (int i = 0; i < pathfinders.Length; i++) {
                pathfinders[i] = new Pathfinder();
            }
        }
        #endregion

        #region Members
        #region class Node
        /// <summary>
        /// Nodes are ordered by fValue for the open list, while equality and hash codes depend on
        /// position alone.
        /// </summary>
        public class Node : IComparable<Node> {
            public Vector3i position;
            public float hValue;
            public float gValue;
            public float fValue;
            public Node parent;

            public int CompareTo(Node otherNode) {
                if(otherNode == null)
                    return 1;

                return this.fValue.CompareTo(otherNode.fValue);
            }

            public override bool Equals(System.Object obj) {
                if(obj is Node)
                    return ((Node)obj).position == position;

                return false;
            }

            public override int GetHashCode() {
                return position.GetHashCode();
            }
        }
        #endregion

        #region Pathfinder Thread Implementation

        private int counter = 0;
        private Stopwatch sw = new Stopwatch();
        private Stopwatch sw2 = new Stopwatch();
        private Thread pfThread;

        /// <summary>
        /// Each worker has its own open and closed collections, so the two threads never share
        /// search state; closedNodes also marks every position already claimed.
        /// </summary>
        private SortedUnrolledLinkedList<Node> openNodes = new SortedUnrolledLinkedList<Node>(32);
        private HashSet<Vector3i> closedNodes = new HashSet<Vector3i>();

        private Pathfinder() {
            pfThread = new Thread(pfMainLoop);
            // Being background threads, the workers do not keep the process alive on exit.
            pfThread.IsBackground = true;
            pfThread.Start();
        }

        /// <summary>
        /// Each worker runs forever. The exception handler keeps one bad request from ending the
        /// thread, and still marks that request done.
        /// </summary>
        private void pfMainLoop() {
            while(true) {
                Pathfind pf = null;
                try {
                    pf = pathfinderQueue.Dequeue();

                    sw.Reset(); sw.Start();
                    PathfinderAStar(pf);
                    pf.isDone = true;
                    openNodes.Clear();
                    closedNodes.Clear();
                    sw.Stop();

                    long elapsedTicks = sw.ElapsedTicks;

                    int tnum = Thread.CurrentThread.ManagedThreadId;
                    UnityThreading.Dispatch(
                        delegate() {
                        });
                }
                catch(Exception e) {
                    // Marking the request done keeps callers that poll isDone from waiting
                    // forever; request.path stays as far as the search had built it.
                    AManager<GUIManager>.getInstance().AddTextLine("EX: " + e.Message);
                    if(pf != null)
                        pf.isDone = true;
                    openNodes.Clear();
                    closedNodes.Clear();
                }
            }
        }

        private void PathfinderAStar(Pathfind p) {
            ChunkManager chunkmanager = AManager<ChunkManager>.getInstance();

            closedNodes.UnionWith(p.colliders);
            
            // Creating the path before any early return means every finished request holds a path
            // object.
            p.path = new PathFinderPath( p.start );

            // Checking start and target
            if(p.targets.Length < 1) {
                return;
            }

            Vector3 blocksizes = new Vector3(
                AManager<WorldManager>.getInstance().chunkSizeX,
                AManager<WorldManager>.getInstance().chunkSizeY,
                AManager<WorldManager>.getInstance().chunkSizeZ);

            List<Vector3i> targets = new List<Vector3i>(p.targets.Length);
            foreach(Coordinate target in p.targets) {
                // A start equal to any target ends at once as found, with no steps.
                if(p.start == target) {
                    p.path.target = target;
                    p.path.pathFound = true;
                    return;
                }

                int? value = p.isBlockWalkable(target, Vector3i.zero);
                if(value == null)
                    continue;

                // Each usable target is moved by the callback's vertical offset. Targets the
                // callback refuses, or those landing on a blocked unit cell, are dropped; if none
                // remain, no path is searched.
                Vector3i walkablePos = target.absolute + Vector3i.up * value.Value;
                if(closedNodes.Contains(walkablePos))
                    continue;

                targets.Add(walkablePos);
            }

            if(targets.Count == 0)
                return;

            Node startNode = new Node();
            startNode.position = p.start.absolute;
            startNode.parent = null;
            // An infinite h keeps the start from passing the arrival test, yet it is still
            // dequeued first as the only node, with fValue 0.
            startNode.hValue = float.PositiveInfinity;

            openNodes.Add(startNode);

            while(!p.isCanceled) {
                // The search stops when the open list empties, when the request is cancelled, or
                // once 100000 positions have been closed; each of these leaves pathFound unset.
                if(!(openNodes.Dequeue(out startNode) && closedNodes.Count < 100000))
                    break;

                if(startNode.parent != null)
                    VSDebug.Line(startNode.position, startNode.parent.position);

                // hValue is the straight distance to the nearest target, and positions are whole
                // blocks, so a value below 1 means the node sits on a target.
                if(startNode.hValue < 1f) {
                    float ctr = 0;
                    Node parent = startNode;
                    // Walks back through the parents, storing each step as child minus parent, so
                    // the list runs from the target back to the start.
                    while(parent.parent != null) {
                        Node grandparent = parent;
                        parent = grandparent.parent;
                        p.path.path.Add(grandparent.position - parent.position);
                        ctr++;
                    }

                    p.path.target = Coordinate.FromBlock(startNode.position);
                    p.path.pathFound = true;
                    return;
                }

                foreach(Vector3i off in offsets) {                
                    Node node = new Node();
                    node.position = startNode.position + off;
                    
                    int? value;

                    sw2.Start();
                    counter++;
                    // The callback is asked about the horizontal step from the current node; its
                    // answer lifts or lowers the neighbour.
                    value = p.isBlockWalkable(Coordinate.FromBlock(startNode.position), node.position - startNode.position);
                    sw2.Stop();
                    
                    if(value == null)
                        continue;
                    
                    node.position += Vector3i.up * value.Value;

                    // A position is taken the first time it is reached and is never opened again,
                    // even if a cheaper route reaches it later.
                    if(!closedNodes.Add(node.position))
                        continue;

                    node.parent = startNode;
                    node.hValue = float.PositiveInfinity;

                    foreach(Vector3 target in targets)
                        node.hValue = Mathf.Min(node.hValue, Vector3.Distance(target, node.position));

                    float diff = Vector3.Distance(startNode.position, node.position);
                    // The step distance is multiplied by (climb + 1) * 1.25, and a descent counts
                    // as flat. Example: a diagonal step up one block costs sqrt(3) * 2 * 1.25 ≈
                    // 4.33, and about 1.44 with a road underneath.
                    diff *= (Mathf.Max(node.position.y - startNode.position.y, 0) + 1) * 1.25f;

                    if(chunkmanager.CheckForRoadBlock(Vector3.down, node.position, Vector3.zero))
                        diff /= 3.0f;

                    if(chunkmanager.GetBlockAtPosition(Vector3.down, node.position, Vector3.zero) == 80)
                        diff *= 2.25f;

                    node.gValue = startNode.gValue + diff;
                    // Doubling h pushes the search toward the targets faster, at the cost that the
                    // path it returns may not be the cheapest.
                    node.fValue = node.gValue + node.hValue * 2.0f;

                    openNodes.Add(node);
                }
            }
        }
        #endregion

        #endregion
    }
}
