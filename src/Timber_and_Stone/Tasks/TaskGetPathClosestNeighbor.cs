/*
 * Finds a path to a cell beside a target block rather than onto it. Each of the eight horizontal
 * neighbours becomes a goal if it lies in the map, has an empty standing spot and is within the
 * height limit. One block path search then runs over all of these goals. The found path is kept
 * for getPath, and a failed search is followed by a one-second wait.
 */
namespace Timber_and_Stone.Tasks {

	using UnityEngine;
	using System.Collections.Generic;

	class TaskGetPathClosestNeighbor  : ATaskPathfinder{

		private Coordinate start;
		private Coordinate target;
		private int heightLimit;
		PathFinderPath path;

		public Collider ignoreCollider;

		public TaskGetPathClosestNeighbor(Coordinate start, Coordinate target) : this(start, target, 1){
		}
		
		public TaskGetPathClosestNeighbor(Coordinate start, Coordinate target, int heightLimit): this(start, target, null, heightLimit){
		}

		public TaskGetPathClosestNeighbor(Coordinate start, Coordinate target, Collider ignoreCollider) : this(start, target, ignoreCollider, 1){
		}
		public TaskGetPathClosestNeighbor(Coordinate start, Coordinate target, Collider ignoreCollider, int heightLimit){
			name = "Pathing (closest neighbour)";
			
			this.start = start;
			this.target = target;
			this.ignoreCollider = ignoreCollider;
			this.heightLimit = heightLimit;
		}

		public static Vector3[] directions = new Vector3[] {
			Vector3.forward,
			Vector3.right,
			Vector3.back,
			Vector3.left,
			Vector3.back + Vector3.left,
			Vector3.back + Vector3.right,
			Vector3.forward + Vector3.left,
			Vector3.forward + Vector3.right
		};

		public override IEnumerable<ATask> task(){


			ChunkManager chunkManager = AManager<ChunkManager>.getInstance();


			List<Coordinate> positions = new List<Coordinate>();
			
			foreach(Vector3 direction in directions) {
				Coordinate adjacent = Coordinate.FromChunkBlock((Vector3) target.chunk, (Vector3) target.block + direction);
				if(!chunkManager.isCoordInMap(adjacent)){
					continue;
				}

			

				Vector3 neighborPos = chunkManager.GetEmptyNeighborPosition((Vector3) target.chunk, (Vector3) target.block, direction, true);
				
				// A zero vector from the chunk manager means there is no empty spot in that
				// direction.
				if(neighborPos == Vector3.zero){
					continue;
				}

				bool withinRange = false;
				// Climbing is allowed up to heightLimit and dropping one block further. With
				// heightLimit 1, the whole-number offsets -2, -1, 0 and 1 pass.
				if(Mathf.Abs(neighborPos.y) < heightLimit || (neighborPos.y > 0 && neighborPos.y < (heightLimit + 1) || neighborPos.y < 0 && Mathf.Abs(neighborPos.y) < (heightLimit + 2))) {
					withinRange = true;
				}
				
				if(!withinRange){
					// An out-of-range neighbour adds no goal and only yields one frame.
					yield return null;
				} else{
					// The vertical offset is added to the chunk part and the horizontal offsets to
					// the block part.
					Coordinate neighborTarget = Coordinate.FromChunkBlock((Vector3) target.chunk + new Vector3(0, neighborPos.y, 0), (Vector3) target.block + new Vector3(neighborPos.x, 0, neighborPos.z));
					positions.Add(neighborTarget);
				}
			}

			TaskGetPathToBlock pathTask = new TaskGetPathToBlock(start, positions.ToArray(), ignoreCollider);
			yield return pathTask;
			path = pathTask.getPath();
			completedSuccessfully = pathTask.getPath().pathFound;

			
			if(!completedSuccessfully) {
				yield return new TaskWait(1, "Could not find path");
			}
		}
		/// <summary>
		/// This stays null until the task has run its search.
		/// </summary>
		public override PathFinderPath getPath() {
			return path;
		}
		
	}
}
