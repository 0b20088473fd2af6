using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Timber_and_Stone.Tasks
{
    /// <summary>
    /// Moves the first-person unit one step at a time toward the block it is steering to, until it
    /// can't or won't move on.
    /// </summary>
    class TaskAdventureWalk : ATask
    {
        APlayableEntity unit;
        Vector3 vectorToNext;
        Vector3 startPosition;
        float totalMoveTime;
        float remainingMoveTime;


        public TaskAdventureWalk(APlayableEntity unit)
        {
            this.unit = unit;
            name = "First Person Walk";
        }

        override public IEnumerable<ATask> task()
        {
            // Leaving any occupied object before moving.
            unit.setUsingOccupiable(null);

            //Play walk animation based on type of ground
            if (AManager<ChunkManager>.getInstance().GetBlockAtPosition(unit.coordinate.chunk, unit.coordinate.block, Vector3.down, false) == 80)
                unit.getModel().animation.CrossFade("watermove", 0.01f);
            else
                unit.getModel().animation.CrossFade("walk", 0.1f);

            getNextPath();

            //No next path, simply completed task
            if (vectorToNext == Vector3.zero)
            {
                completedSuccessfully = true;
                yield break;
            }

            //Move through x number of blocks before moving to the next path
            while (true)
            {
                var remainingTime = Time.deltaTime;
                // Any time left in the frame is carried over into the following steps so fast
                // frames don't lose distance.
                while (remainingTime >= remainingMoveTime)
                {
                    remainingTime -= remainingMoveTime;
                    unit.transform.position = Coordinate.FromWorld(startPosition + vectorToNext).world;

                    if (AManager<ChunkManager>.getInstance().GetBlockAtPosition(unit.coordinate.chunk, unit.coordinate.block, Vector3.down, false) == 80)
                        unit.getModel().animation.CrossFade("watermove", 0.01f);
                    else
                        unit.getModel().animation.CrossFade("walk", 0.1f);

                    getNextPath();

                    if (vectorToNext == Vector3.zero)
                    {
                        completedSuccessfully = true;
                        yield break;
                    }
                }
                remainingMoveTime -= remainingTime;
                // Move by straight-line interpolation from the step's start, using the fraction of
                // move time already used.
                unit.transform.position = startPosition + (1 - remainingMoveTime / totalMoveTime) * vectorToNext;
                yield return null;
            }
        }

        public override void cleanup()
        {
            //Idle animation.
            unit.PlayAnimation(ALivingEntity.Animations.Idle);

            base.cleanup();
        }

        private float getWalkSpeed()
        {
            return unit.getWalkSpeed() * 1.05f;
        }

        private void getNextPath()
        {
            Vector3 walkDirection = Vector3.zero;

            //If this is the playing controlled being, set the next direction to go.
            ControlPlayer cplayer = unit.faction as ControlPlayer;
            // Only the unit the player controls gets input; any other unit gets a zero direction
            // and stands still.
            if (cplayer != null && cplayer.firstPersonUnit == unit)
            {
                Vector3 vectortest = cplayer.FirstPersonControlsGetDirectionVector();
                // Rounding turns the input into one of 8 grid directions.
                walkDirection = new Vector3(Mathf.Round(vectortest.x), 0, Mathf.Round(vectortest.z));
            }

            startPosition = unit.transform.position;

            //Get Direction of Next Block to Walk
            int blockDirection = AManager<ChunkManager>.getInstance().WalkableBlock(unit.coordinate.chunk, unit.coordinate.block, walkDirection, false, false, false, false);
            if (blockDirection == 2)
                walkDirection.y = -1; //Go down a block

            if (blockDirection == 1)
                walkDirection.y = 1; //Go up a block

            //Walk toward the next block, then get the path from there
            vectorToNext = unit.coordinate.world + (((walkDirection * 0.2f) - (unit.transform.position)));
            totalMoveTime = vectorToNext.magnitude / getWalkSpeed();
            if (blockDirection == -1)
            {//If the direction is solid.. Can't walk that direction. Set variables to skip walking through this round
                vectorToNext = Vector3.zero;
                // A blocked move sets a zero vector, which ends the task at the caller's check.
                totalMoveTime = 0.1f;
            }
            remainingMoveTime = totalMoveTime;
        }
    }
}
