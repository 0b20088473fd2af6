/*
 * Has a unit place one block. The unit first makes sure it carries the construction material and a
 * tool from a fixed list. It then walks beside the target, waits for the spot to clear, hammers
 * until progress reaches 1, consumes one unit of material and adds the block. The target block is
 * flagged as work during the task, and cleanup clears that flag along with the work display,
 * fatigue rate and animation. The nested task fetches items and then walks to the site.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using Timber_and_Stone;
using Timber_and_Stone.Utility;

namespace Timber_and_Stone.Tasks
{
    class WorkBuildBlock : AWorkTask
    {
        public Coordinate coordinate { get; private set; }
        public Blocks.BlockProperties newBlock { get; private set; }
        public Resource materialResource { get; private set; }

        public WorkBuildBlock(iPool pool, Coordinate coordinate, Blocks.BlockProperties newBlock) : base(pool)
        {
            this.coordinate = coordinate;
            this.newBlock = newBlock;
            this.name = "Building";

			// Without a construction resource, or without a resource object for it,
			// materialResource stays null and the name stays plain "Building".
			uint? mat = newBlock.getConstructingResource();

			if (mat != null) {
				if (AManager<ResourceManager>.getInstance().resourceObjects[(int)mat] != null) {
					this.materialResource = AManager<ResourceManager>.getInstance().resourceObjects[(int)mat].GetComponent<Resource>();
					this.name = "Building " + this.materialResource.resourceName;
				}
			}
        }

        /// <summary>
        /// Example: a unit 10 away from a block at height 4 gives 10 + 4 * 2.5 = 20.
        /// </summary>
        public override float getPriority(Coordinate coordinate)
        {
            // We want builders to strongly prefer up builds to elevate their productivity scalability
            return Vector3.Distance(coordinate.absolute, this.coordinate.absolute) + this.coordinate.absolute.y * 2.5f;
        }

        public override IEnumerable<ATask> task()
        {
            // Tool IDs in the order they are tried when equipping.
            int[] tools = new int[] { 96, 95, 94, 93 };
            
			
			if (materialResource == null)
			{
				// With no known material, the task ends as a success without placing anything.
				this.completedSuccessfully = true;
				yield break;
			}


            if (!unit.inventory.Contains(materialResource))
            {
                // If the global stock of the material is empty, the task quits without success.
                // Otherwise the fetch task goes to the unit through interruptTask, and this task
                // ends unsuccessfully after a zero-length wait.
                if (AManager<ResourceManager>.getInstance().materials[materialResource.resourceIndex] <= 0)
                {
                    yield break;
                }

                ItemList items = ItemList.All(ItemList.Any(tools), ItemList.Fill(materialResource.resourceIndex));
                ATask task = new TaskBuildBlockGetResources(unit, coordinate, new TaskGetItems(unit, items));
                unit.interruptTask(task);
                yield return new TaskWait(0f); // dunno how to do this better
                yield break;
            }

            Resource r;
            // A right-hand item that is a Resource but not one of the tools is unequipped so that
            // a tool can be equipped. An item that is not a Resource stays in the hand.
            if (unit.weaponR != null && unit.weaponR.OutComponent<Resource>(out r))
            {
                if (!tools.Contains(r.resourceIndex))
                {
                    unit.EquipHandR(null);
                }
            }

            if (unit.weaponR == null)
            {
                foreach (var i in tools)
                {
                    if (unit.EquipHandR(Resource.FromID(i)))
                    {
                        break;
                    }
                }

                // With no tool in hand after trying all four, the fetch task runs inline here,
                // ending beside the target, and then equipping is tried again.
                if (unit.weaponR == null)
                {
                    // Run the two tasks sequentially
                    ItemList items = ItemList.All(ItemList.Any(new int[] { 96, 95, 94, 93 }), ItemList.Fill(materialResource.resourceIndex));

					ATask task = new TaskBuildBlockGetResources(unit, coordinate, new TaskGetItems(unit, items));
                    yield return task;
                    if (!task.completedSuccessfully)
                    {
                        yield break;
                    }

                    foreach (var i in new int[] { 96, 95, 94, 93 })
                    {
                        if (unit.EquipHandR(Resource.FromID(i)))
                        {
                            break;
                        }
                    }
                }
            }

            TaskSmartWalk pathTask = new TaskSmartWalk(unit, startCoord => new TaskGetPathClosestNeighbor(startCoord, coordinate, unit.collider));
            yield return pathTask;

            if (!pathTask.completedSuccessfully)
            {
                yield break;
            }

            // Marks the target block as being worked on; cleanup clears this flag.
            AManager<ChunkManager>.getInstance().chunkArray[coordinate.chunk.x, coordinate.chunk.y, coordinate.chunk.z].blocks[coordinate.block.x, coordinate.block.y, coordinate.block.z].setFlags(ChunkData.BlockFlag.Work);

            // Waits in one-second steps while the spot is obstructed. After 11 waits, while i runs
            // from 0 to 10, a spot that is still obstructed ends the task without success.
            for (int i = 0; AManager<ChunkManager>.getInstance().BlockObstructed(coordinate); i++)
            {
                if (i > 10)
                {
                    yield break;
                }
                yield return new TaskWait(1f);
            }

            unit.LookAtIgnoreHeight(coordinate.world);
            unit.getModel().animation.CrossFade("hammer", 0.1f);
            float workingPace = 0f;
            unit.fatigueRate = 1.0f;
            do
            {
                // Weird code because consistency
                if (unit.getModel().animation["hammer"].normalizedTime % 1f > 0.2f && unit.getModel().animation["hammer"].normalizedTime % 1f < 0.25f && !unit.audio.isPlaying && Time.timeScale != 0)
                {
                    // The fractional part of normalizedTime is the point within one hammer swing.
                    // A sound starts in the 0.2 to 0.25 window only if none is playing and time is
                    // not paused.
                    unit.audio.clip = AManager<EntityAssetManager>.getInstance().hammeringSFX.RandomElement();
                    unit.audio.volume = AManager<Options>.getInstance().soundfxVolume;
                    unit.audio.Play();
                }
                // Per-second pace is (0.145 + 0.02 * level) * (fatigue + 0.75), times 1.25 for
                // hard workers. At level 0 with fatigue 0.25 that is 0.145, about 6.9 seconds to
                // reach 1.
                if (unit.preferences["trait.hardworker"] == true) workingPace += ((0.145f + (0.02f * unit.getProfession().getLevel())) * Time.deltaTime * (unit.fatigue + 0.75f)) * 1.25f;
                else workingPace += ((0.145f + (0.02f * unit.getProfession().getLevel())) * Time.deltaTime * (unit.fatigue + 0.75f));
				if(newBlock.getID()==60)
					workingPace *= 2f;
				unit.workPercent = workingPace;
                yield return null;
            }
            while (workingPace < 1.0f);

            unit.getProfession().AddExperience(7);
            // A broken tool is removed from the right hand. The message appears only if the unit's
            // broken-tool notification preference is set.
            if (unit.weaponR.GetComponent<Equipment>().CheckForBreak(unit.preferences["trait.clumsy"]))
            {
                if (unit.preferences["notification.brokentool"])
                {
                    AManager<GUIManager>.getInstance().AddTextLine(unit.unitName + "'s " + unit.weaponR.GetComponent<Equipment>().equipmentName + " has broken.", unit.transform, true);
                }
                unit.SetHandR(null);
            }
            // One unit of material is removed before the block is added.
            unit.inventory.Remove(materialResource.resourceIndex);

			if(newBlock.getID()==75 || newBlock.getID()==76){ //This is for upright lamps. Other lamps take the side or bottom of a block, so they don't fall.
				AManager<ChunkManager>.getInstance().AddBlock(coordinate.chunk + Vector3.down, coordinate.block, newBlock.getID(), true, true);
			} else {
            	AManager<ChunkManager>.getInstance().AddBlock(coordinate.chunk, coordinate.block, newBlock.getID(), true, true);
			}
            completedSuccessfully = true;
            yield break;
        }

        public override void cleanup()
        {
            unit.PlayAnimation(ALivingEntity.Animations.Idle);
            // Clears the work flag that task() sets, alongside resetting the progress display and
            // fatigue rate.
            AManager<ChunkManager>.getInstance().chunkArray[coordinate.chunk.x, coordinate.chunk.y, coordinate.chunk.z].blocks[coordinate.block.x, coordinate.block.y, coordinate.block.z].clrFlags(ChunkData.BlockFlag.Work);
            unit.workPercent = null;
            unit.fatigueRate = 0f;
            base.cleanup();
        }

        /// <summary>
        /// Fetches the given item list and then walks to a block beside the target. It succeeds
        /// only when both subtasks succeed.
        /// </summary>
        private class TaskBuildBlockGetResources : ATask
        {
            private APlayableEntity unit;
            private Coordinate c;
            private TaskGetItems t;

            public TaskBuildBlockGetResources(APlayableEntity unit, Coordinate c, TaskGetItems t)
            {
                this.unit = unit;
                this.c = c;
                this.t = t;
            }

            public override IEnumerable<ATask> task()
            {
                yield return t;
                if (!t.completedSuccessfully)
                {
                    yield break;
                }

                TaskSmartWalk pathTask = new TaskSmartWalk(unit, startCoord => new TaskGetPathClosestNeighbor(startCoord, c, unit.collider));
                yield return pathTask;

                if (!pathTask.completedSuccessfully)
                {
                    yield break;
                }
                completedSuccessfully = true;
            }

            public override void cleanup()
            {
                base.cleanup();
            }
        }
    }
}
