/*
 * Holds one path request and its result: the start and target coordinates, the waypoint list, and
 * flags for a found path or a cancelled request.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Timber_and_Stone
{
    public class PathFinderPath
    {
        public List<Vector3> path;
        public Coordinate start, target;
        
        public bool pathFound;
        public bool cancled;
        public double microtime;
        
        public PathFinderPath(Coordinate start, Coordinate target = default(Coordinate))
        {
            path = new List<Vector3>();
            this.start = start;
            this.target = target;
        }
        
        public PathFinderPath(Vector3 startChunk, Vector3 startBlock, Vector3 targetChunk, Vector3 targetBlock)
        {
            path = new List<Vector3>();
            // The chunk and block vectors are combined into one Coordinate for each end.
            start = Coordinate.FromChunkBlock(startChunk, startBlock);
            target = Coordinate.FromChunkBlock(targetChunk, targetBlock);
        }
        
        public PathFinderPath(Vector3 startChunk, Vector3 startBlock, Vector3 targetChunk, Vector3 targetBlock, List<Vector3> path)
        {
            // Stores the caller's list itself, not a copy, so later changes through either
            // reference are shared.
            this.path = path;
            start = Coordinate.FromChunkBlock(startChunk, startBlock);
            target = Coordinate.FromChunkBlock(targetChunk, targetBlock);
        }
    }
}
