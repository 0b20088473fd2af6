/*
 * Picks a random destination, walks there and then pauses briefly. Playable units with the
 * hall-waiting preference on choose a random block of the hall zone. Other units make up to ten
 * downward picks at random horizontal offsets and keep the first hit the unit has line of sight
 * to. The walk runs through TaskSmartWalk with a block pathfinder.
 */
using UnityEngine;
using System.Collections.Generic;
using Timber_and_Stone;

namespace Timber_and_Stone.Tasks
{
    class TaskWander : ATask
    {
        public float distance { get; private set; }
        public ALivingEntity unit { get; private set; }

        public TaskWander(ALivingEntity unit, float maxDistance)
        {
            this.unit = unit;
            distance = maxDistance;
            this.name = "Wandering";
        }

        /// <summary>
        /// Finds a random reachable position in the defined distance
        /// </summary>
        public override IEnumerable<ATask> task()
        {
            Vector3 unitPosition = unit.coordinate.world;

            Coordinate target;

            // If Hall waiting option is set
            if (unit is APlayableEntity && (unit as APlayableEntity).preferences["preference.waitinhallwhileidle"])
            {
                // One random index selects from the hall's chunks and blocks lists together, so
                // the two lists are read as parallel.
                int rand = Random.Range(0, AManager<DesignManager>.getInstance().hallZone.GetComponent<HallDesignation>().chunks.Count);
                target = Coordinate.FromChunkBlock(AManager<DesignManager>.getInstance().hallZone.GetComponent<HallDesignation>().chunks[rand] + Vector3.up,
                    AManager<DesignManager>.getInstance().hallZone.GetComponent<HallDesignation>().blocks[rand]);
            }
            else
            {
                Vector3[] pickArray = null;
                for (int i = 0; i < 10; i++)
                {
                    // Each pick drops straight down from the world's top height at an offset of up
                    // to distance on x and z. A distance of 5 therefore samples a 10 by 10 square
                    // around the unit.
                    pickArray = AManager<ChunkManager>.getInstance()
                        .Pick(unitPosition + new Vector3(Random.Range(-distance, distance), 
                        AManager<WorldManager>.getInstance().topHeight, 
                        Random.Range(-distance, distance)),
                        Vector3.down);

                    if (pickArray != null 
                        && AManager<ChunkManager>.getInstance().CheckLOS(unit.coordinate.chunk, unit.coordinate.block, pickArray[0] + Vector3.up, pickArray[1], false, Vector3.zero, true))
                    {
                        break;
                    }

                    pickArray = null;
                }

                // If all ten picks miss or lack line of sight, the task ends without success and
                // without the pause.
                if (pickArray == null)
                {
                    yield break;
                }

                target = Coordinate.FromChunkBlock(pickArray[0] + Vector3.up, pickArray[1]);
            }
            

            TaskSmartWalk path = new TaskSmartWalk(unit, startCoord => new TaskGetPathToBlock(startCoord, target, unit.collider));
            yield return path;
            completedSuccessfully = path.completedSuccessfully;
            // The pause runs whether or not the walk succeeded and lasts 0.25 to 1.25 seconds.
            yield return new TaskWait(Random.Range(0.25f, 1.25f));
        }

        public override void cleanup()
        {
            base.cleanup();
        }
    }
}
