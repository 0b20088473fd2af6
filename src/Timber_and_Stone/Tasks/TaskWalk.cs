/*
 * Moves a unit along a path of direction vectors one block step at a time, interpolating its
 * transform by elapsed frame time. Steps are taken from the end of the list backward. At each step
 * the code re-checks walkability, picks a water, climb or walk animation, and lets the onMoveBlock
 * callbacks end the walk early. cleanup resets fatigue and returns the model to idle.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Timber_and_Stone.Tasks
{
    /// <summary>
    /// This task will make the unit walk through the given path
    /// </summary>
    public class TaskWalk : ATask
    {
        public ALivingEntity unit { get; private set; }

        public PathFinderPath path { get; private set; }

        /// <summary>
        /// The step being walked. It starts at the last element and counts down to -1, which means
        /// the path is done.
        /// </summary>
        public int pathIndex { get; private set; }

        public delegate bool DOnMoveBlock();

        /// <summary>
        /// Called after each block is reached. The first delegate in its invocation list that
        /// returns true ends the walk as a success, and the delegates after it are not called.
        /// </summary>
        public DOnMoveBlock onMoveBlock;

        public string animation { get; private set; }

        public string animationWater { get; private set; }


        public TaskWalk(ALivingEntity unit, PathFinderPath path){
            this.name = "Walking";
            this.unit = unit;
            this.path = path;
            this.animation = "walk";
            this.animationWater = "watermove";
        }

        public TaskWalk(ALivingEntity unit, PathFinderPath path, string animation, string animationWater)
        {
            this.name = "Walking";
            this.unit = unit;
            this.path = path;
            this.animation = animation;
            this.animationWater = animationWater;
        }

        #region overrides
        public override IEnumerable<ATask> task()
        {
            // A path that was found but holds no steps gives -1 here and counts as an immediate
            // success.
            pathIndex = path.path.Count - 1;

            if (!path.pathFound)
            {
                yield break;
            }

            if (pathIndex == -1)
            {
                completedSuccessfully = true;
                yield break;
            }

            // Sets stationary tasks to false
            unit.setUsingOccupiable(null);
            // Fatigue grows with carried weight: an inventory weight of 32 gives a rate of 0.5.
            unit.fatigueRate = unit.GetInventoryWeight() / 64f;

            // Dunno why this is here really
            if (AManager<ChunkManager>.getInstance().GetBlockAtPosition(unit.coordinate.chunk, unit.coordinate.block, Vector3.down) == 80)
            {
                // This test comes first, so when the block below the unit has ID 80, the water
                // animation plays even on a climb step.
                unit.getModel().animation.CrossFade(animationWater, 0.01f);
            }
            else if (path.path[pathIndex] == Vector3.down)
            {
                unit.getModel().animation.CrossFade("climbdown", 0.1f);
            }
            else if (path.path[pathIndex] == Vector3.up)
            {
                unit.getModel().animation.CrossFade("climbup", 0.1f);
            }
            else
            {
                unit.getModel().animation.CrossFade(animation, 0.1f);
            }

            Vector3 startPosition = unit.transform.position;
            // The first segment runs from the unit's actual transform to the step's end point, so
            // this step absorbs any offset from the grid. Later steps are always 0.2 times the
            // direction.
            Vector3 vectorToNext = unit.coordinate.world + path.path[pathIndex] * 0.2f - unit.transform.position;
            // Duration is length divided by speed: a climb up of length 0.2 at speed 0.4 takes 0.5
            // seconds.
            float totalMoveTime = vectorToNext.magnitude / getWalkSpeed(path.path[pathIndex]);
            float remainingMoveTime = totalMoveTime;
            unit.LookAtIgnoreHeight(startPosition + vectorToNext);


            while (true)
            {
                float remainingTime = Time.deltaTime;
                // A long frame can finish several steps. With deltaTime 0.05 and 0.02 left on the
                // step, the step completes and 0.03 carries into the next one.
                while (remainingTime >= remainingMoveTime)
                {
                    remainingTime -= remainingMoveTime;
                    // Snapping to the reached block's world position keeps rounding error from
                    // building up across steps.
                    unit.transform.position = Coordinate.FromWorld(startPosition + vectorToNext).world;
                    if (onMoveBlock != null)
                    {
                        foreach (DOnMoveBlock d in onMoveBlock.GetInvocationList())
                        {
                            if (d())
                            {
                                completedSuccessfully = true;
                                yield break;
                            }
                        }
                    }

                    pathIndex--;

                    if (pathIndex == -1)
                    {
                        completedSuccessfully = true;
                        yield break;
                    }

                    // Reevaluate for block movement (Necessary since this is a time base action)
                    if (AManager<ChunkManager>.getInstance().WalkableBlock(unit.coordinate.chunk, unit.coordinate.block, path.path[pathIndex]) != 0)
                    {
                        // Any non-zero result ends the walk without success.
                        yield break;
                    }

                    // Dunno why this is here REALLY
                    if (AManager<ChunkManager>.getInstance().GetBlockAtPosition(unit.coordinate.chunk, unit.coordinate.block, Vector3.down) == 80)
                    {
                        unit.getModel().animation.CrossFade(animationWater, 0.01f);
                    }
                    else if (path.path[pathIndex] == Vector3.down)
                    {
                        unit.getModel().animation.CrossFade("climbdown", 0.1f);
                    }
                    else if (path.path[pathIndex] == Vector3.up)
                    {
                        unit.getModel().animation.CrossFade("climbup", 0.1f);
                    }
                    else
                    {
                        unit.getModel().animation.CrossFade(animation, 0.1f);
                    }

                    vectorToNext = path.path[pathIndex] * 0.2f;
                    totalMoveTime = vectorToNext.magnitude / getWalkSpeed(path.path[pathIndex]);
                    remainingMoveTime = totalMoveTime;
                    startPosition = unit.transform.position; // error prone!
                    unit.LookAtIgnoreHeight(startPosition + vectorToNext);
                }

                // Leftover frame time advances the current step, and the position is set to the
                // fraction of the step already travelled.
                remainingMoveTime -= remainingTime;

                unit.transform.position = startPosition + (1f - remainingMoveTime / totalMoveTime) * vectorToNext;

                // If the block this step heads into is reported obstructed, the walk stops without
                // success and the unit is left partway along the step.
                if (AManager<ChunkManager>.getInstance().BlockObstructed(Coordinate.FromWorld(startPosition + vectorToNext), new List<Collider>() { unit.collider }))
                {
                    yield break;
                }

                yield return null;
            }
        }

        /// <summary>
        /// Climbing uses fixed speeds, 0.4 up and 0.5 down. Every other direction uses the unit's
        /// own walk speed.
        /// </summary>
        private float getWalkSpeed(Vector3 direction)
        {
            if (direction == Vector3.up)
            {
                return 0.4f;
            }
            if (direction == Vector3.down)
            {
                return 0.5f;
            }
            return unit.getWalkSpeed();
        }

        /// <summary>
        /// Undoes the weight-based fatigue rate set at the start and returns the model to idle.
        /// </summary>
        public override void cleanup()
        {
            unit.fatigueRate = 0f; 
            unit.PlayAnimation(ALivingEntity.Animations.Idle);
            base.cleanup();
        }
        #endregion
    }
}
