using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Timber_and_Stone.Tasks
{
	/// <summary>
	/// Task get path to block.
	/// </summary>
	class TaskGetPathToBlock: ATaskPathfinder
	{
		/// <summary>
		/// Block ids returned by ChunkManager.GetBlockAtPosition; the walkability rules below
		/// compare neighbour cells against these values.
		/// </summary>
		private const int BlockAir = 0;
		private const int BlockSlope = 61;
		private const int BlockFlatObstacle = -98;
		private const int BlockUnwalkable = -99;
		private const int BlockLadder = 80;
		/// <summary>
		/// Ids 62 to 65 inclusive can be walked through but are treated as impractical, so the
		/// pathfinder never routes through them.
		/// </summary>
		private const int PassableWalkableMin = 62;
		private const int PassableWalkableMax = 65;

		private Coordinate start;
		private Coordinate[] target;
		private PathFinderPath path;
		/// <summary>
		/// Stays null until a path is found; then it holds the position in target that the path
		/// reached.
		/// </summary>
		private int? targetIndex = null;
		public bool useOnlyRoads;
		public Collider ignoreCollider;
		private Pathfinder.Pathfind pathfind;
		public float maxRange = Mathf.Infinity;


		/// <summary>
		/// Initializes a new instance of the <see cref="Timber_and_Stone.Tasks.TaskGetPathToBlock"/> class.
		/// </summary>
		/// <param name='start'>
		/// Start.
		/// </param>
		/// <param name='target'>
		/// Target.
		/// </param>
		public TaskGetPathToBlock(Coordinate start, Coordinate target): this(start, new Coordinate[]{target}, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Timber_and_Stone.Tasks.TaskGetPathToBlock"/> class.
		/// </summary>
		/// <param name='start'>
		/// Start.
		/// </param>
		/// <param name='target'>
		/// Target.
		/// </param>
		/// <param name='ignoreCollider'>
		/// The collider to ignore in pathfinding.
		/// </param>
		public TaskGetPathToBlock(Coordinate start, Coordinate target, Collider ignoreCollider): this(start, new Coordinate[]{target}, ignoreCollider)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Timber_and_Stone.Tasks.TaskGetPathToBlock"/> class.
		/// </summary>
		/// <param name='start'>
		/// Start.
		/// </param>
		/// <param name='target'>
		/// Target.
		/// </param>
		public TaskGetPathToBlock(Coordinate start, Coordinate[] target): this(start, target, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Timber_and_Stone.Tasks.TaskGetPathToBlock"/> class.
		/// </summary>
		/// <param name='start'>
		/// Start.
		/// </param>
		/// <param name='target'>
		/// Targets.
		/// </param>
		/// <param name='ignoreCollider'>
		/// The collider to ignore in pathfinding.
		/// </param>
		public TaskGetPathToBlock(Coordinate start, Coordinate[] target, Collider ignoreCollider)
		{
			name = "Pathing (to block)";

			this.start = start;
			this.target = target;
			this.ignoreCollider = ignoreCollider;
		}

		/// <summary>
		/// Implementation of the task logic.
		/// </summary>
		public override IEnumerable<ATask> task()
        {
            // Yields once before enqueuing, so the pathfind request is not made in the same frame
            // the task starts.
            yield return null;

            ChunkManager chunkManager = ChunkManager.getInstance();

            if (useOnlyRoads)
            {
                // The roads-only filter runs the normal walkability test first and then also
                // requires a road block under the step.
                pathfind = new Pathfinder.Pathfind(start, target, new Collider[]{ignoreCollider}, WalkableBlockRoads);
            }
            else
            {
                pathfind = new Pathfinder.Pathfind(start, target, new Collider[]{ignoreCollider}, WalkableBlock);
            }
            Pathfinder.Enqueue(pathfind);

            // The Pathfinder works through its queue asynchronously, so poll once per frame until
            // the request finishes.
            while (!pathfind.isDone)
            {
                yield return null;
            }

            path = pathfind.path;

            // This sums the magnitude of every path point as a vector from the world origin, not
            // the distances between steps. For example, points (3,0,4) and (6,0,8) give 5 + 10 =
            // 15.
            float pathLength = 0;
            foreach (Vector3 v in path.path)
            {
                pathLength += v.magnitude;
            }
            // Leaving here keeps completedSuccessfully at its earlier value and targetIndex null,
            // so a path longer than maxRange counts as not found.
            if (pathLength > maxRange)
            {
                yield break;
            }

            completedSuccessfully = path.pathFound;

            if (completedSuccessfully)
            {
                // Callers use the index to tell which of several candidate targets the path
                // reached; with duplicate targets the first match wins.
                for (int a = 0; a < target.Length; a++)
                {
                    if (target[a] == path.target)
                    {
                        targetIndex = a;
                        break;
                    }
                }
            }
            else
            {
                targetIndex = null;
            }
            yield break;
        }

		/// <summary>
		/// Cleanup the task on completion.
		/// </summary>
		public override void cleanup()
		{
			base.cleanup();

			// Cancels only a request that is still queued or running, so an aborted task does not
			// leave work for the pathfinder.
			if (pathfind != null && !pathfind.isDone)
			{
				pathfind.isCanceled = true;
			}
		}

		/// <summary>
		/// Gets the path.
		/// </summary>
		/// <returns>
		/// The path, or null
		/// </returns>
		public override PathFinderPath getPath()
		{
			return path;
		}

		/// <summary>
		/// Gets which Coordinate was pathed to from start.
		/// </summary>
		/// <returns>
		/// The target index.
		/// </returns>
		public int? getTargetIndex()
		{
			return targetIndex;
		}

		/// <summary>
		/// Determines if a block is walkable only via roads
		/// </summary>
		/// <param name="coordinate">Coordinate.</param>
		/// <param name="direction">Direction(south, north, east, west)</param>
		int? WalkableBlockRoads(Coordinate coordinate, Vector3i direction)
		{
		    int? wb = WalkableBlock(coordinate, direction);
		    if (wb != null && AManager<ChunkManager>.getInstance().CheckForRoadBlock(coordinate.chunk + new Vector3i(0, wb.Value - 1, 0), coordinate.block, direction))
                return wb;
			return null;
		}

		/// <summary>
		/// Determines if a block is walkable.
		/// </summary>
		/// <param name="coordinate">Coordinate.</param>
		/// <param name="direction">Direction(south, north, east, west)</param>
		int? WalkableBlock(Coordinate coordinate, Vector3i direction)
		{
			ChunkManager ci = AManager<ChunkManager>.getInstance();

			// check to make sure new node is in map
			if (!ci.isCoordInMap(coordinate + direction))
			{
				return null;
			}

			int ground = ci.GetBlockAtPosition(coordinate.chunk, coordinate.block, Vector3.down);

			int neighbor = ci.GetBlockAtPosition(coordinate.chunk, coordinate.block, direction);
			int neighborUp = ci.GetBlockAtPosition(coordinate.chunk, coordinate.block, direction + Vector3.down);

			int neighborDown = ci.GetBlockAtPosition(coordinate.chunk, coordinate.block, direction + Vector3.down + Vector3.down);

			int neighborDiagDown = ci.GetBlockAtPosition(coordinate.chunk, coordinate.block, direction + Vector3.up);
			int diag2Up = ci.GetBlockAtPosition(coordinate.chunk, coordinate.block, direction + Vector3.up + Vector3.up);

			// if block is slope or flat, make sure next to it the pathfinder can walk of off the block it stops on
			if (neighbor == -97 || neighbor == BlockSlope)
				neighbor = BlockAir;
			if (neighborUp == -97 || neighborUp == BlockSlope)
				neighborUp = BlockAir;
			if (neighborDown == -97 || neighborDown == BlockSlope)
				neighborDown = BlockAir;
			if (neighborDiagDown == -97 || neighborDiagDown == BlockSlope)
				neighborDiagDown = BlockAir;
			if (diag2Up == -97 || diag2Up == BlockSlope)
				diag2Up = BlockAir;

			// A block being worked on at this level or the one below is avoided, so paths keep out
			// of active jobs.
			if (ci.BlockBeingWorked(coordinate.chunk, coordinate.block, direction) || ci.BlockBeingWorked(coordinate.chunk + Vector3.down, coordinate.block, direction))
			{
				return null;
			}

			// horizontal floor flat obstacle
			if (neighbor == BlockFlatObstacle || neighborUp == BlockFlatObstacle)
			{
				return null;
			}

			// A one-block air gap with solid blocks above and below it is rejected, since the unit
			// cannot fit through.
			if (neighborDiagDown != BlockAir && neighborUp != BlockAir && neighbor == BlockAir)
			{
				return null;
			}

			// these are walkable but impractical
			if ((neighbor <= PassableWalkableMax && neighbor >= PassableWalkableMin) ||
				(neighborDiagDown <= PassableWalkableMax && neighborDiagDown >= PassableWalkableMin) ||
				(neighborUp <= PassableWalkableMax && neighborUp >= PassableWalkableMin))
			{
				return null;
			}

			// diagonal stuff
			bool diag = false;
			// For a diagonal move, both side cells must be air or id -97, so units cannot cut
			// corners past walls.
			if (Mathf.Abs(direction.x) == 1 && Mathf.Abs(direction.z) == 1)
			{
				diag = true;

				// down-right
				if (direction.x > 0 && direction.z > 0)
				{
					int left = ci.GetBlockAtPosition(coordinate.chunk, coordinate.block, direction + Vector3.left);
					int back = ci.GetBlockAtPosition(coordinate.chunk, coordinate.block, direction + Vector3.back);
					if ((left != BlockAir && left != -97) ||
						(back != BlockAir && back != -97))
					{
						return null;
					}
				}
				// up-right
				else if (direction.x > 0 && direction.z < 0)
				{
					int left = ci.GetBlockAtPosition(coordinate.chunk, coordinate.block, direction + Vector3.left);
					int forward = ci.GetBlockAtPosition(coordinate.chunk, coordinate.block, direction + Vector3.forward);
					if ((left != BlockAir && left != -97) ||
						(forward != BlockAir && forward != -97))
					{
						return null;
					}
				}
				//up-left
				else if (direction.x < 0 && direction.z > 0)
				{
					int right = ci.GetBlockAtPosition(coordinate.chunk, coordinate.block, direction + Vector3.right);
					int back = ci.GetBlockAtPosition(coordinate.chunk, coordinate.block, direction + Vector3.back);
					if ((right != BlockAir && right != -97) ||
						(back != BlockAir && back != -97))
					{
						return null;
					}
				}
				// down-left
				else
				{
					int right = ci.GetBlockAtPosition(coordinate.chunk, coordinate.block, direction + Vector3.right);
					int forward = ci.GetBlockAtPosition(coordinate.chunk, coordinate.block, direction + Vector3.forward);
					if ((right != BlockAir && right != -97) ||
						(forward != BlockAir && forward != -97))
					{
						return null;
					}
				}
			}

			// stand on block (direction is horizontal)
			if (neighbor != BlockAir)
			{
				if (neighborDiagDown != BlockAir)
				{
					return null;
				}
				// if theres a ladder or job on top, don't go
				if (diag2Up == BlockAir)
				{
					// Returns null if the raised node is already on the pathfinder's list or the
					// unit is standing on a ladder.
					if (!ci.NodeOnList(coordinate.chunk + Vector3.up, coordinate.block, direction) && ground != BlockLadder)
					{
						return 1;
					}
				}
				return null;
			}

			// horizontal floor
			else if (neighborUp == BlockAir)
			{
				// if the block below can't be stood on, dont go
				if (neighborDown == BlockUnwalkable)
				{
					return null;
				}
				// if the down direction is blocked (since don't want to screw up job path), dont go
				if (neighborDown == BlockAir ||
					(neighborDown <= PassableWalkableMax && neighborDown >= PassableWalkableMin) ||
					(neighborDown == BlockLadder) ||
					ci.NodeOnList(coordinate.chunk + Vector3.down, coordinate.block, direction))
				{
					return null;
				}
				// A diagonal step down also needs both lower side cells to be pure air; id -97 is
				// not accepted here.
				if (diag)
				{
					// down-right
					if (direction.x > 0)
					{
						if (direction.z > 0)
						{
							if (ci.GetBlockAtPosition(coordinate.chunk + Vector3.down, coordinate.block, direction + Vector3.left) != BlockAir ||
								ci.GetBlockAtPosition(coordinate.chunk + Vector3.down, coordinate.block, direction + Vector3.back) != BlockAir)
							{
								return null;
							}
						}
						// up-right
						else
						{
							if (ci.GetBlockAtPosition(coordinate.chunk + Vector3.down, coordinate.block, direction + Vector3.left) != BlockAir ||
								ci.GetBlockAtPosition(coordinate.chunk + Vector3.down, coordinate.block, direction + Vector3.forward) != BlockAir)
							{
								return null;
							}
						}
					}
					else
					{
						// up-left
						if (direction.z > 0)
						{
							if (ci.GetBlockAtPosition(coordinate.chunk + Vector3.down, coordinate.block, direction + Vector3.right) != BlockAir ||
								ci.GetBlockAtPosition(coordinate.chunk + Vector3.down, coordinate.block, direction + Vector3.back) != BlockAir)
							{
								return null;
							}
						}
						// down-left
						else
						{
							if (ci.GetBlockAtPosition(coordinate.chunk + Vector3.down, coordinate.block, direction + Vector3.right) != BlockAir ||
								ci.GetBlockAtPosition(coordinate.chunk + Vector3.down, coordinate.block, direction + Vector3.forward) != BlockAir)
							{
								return null;
							}
						}
					}
					return -1;
				}
				return -1;
			}
			return 0;
		}
	}
}
