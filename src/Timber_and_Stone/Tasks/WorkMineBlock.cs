/*
 * Runs one unit's job of digging out a single voxel block. getPriority scores the job for a unit
 * at a given spot. task is an iterator that yields sub-tasks in order: fetch and equip a pickaxe
 * good enough for the block, walk next to it, wait for the space above to clear, then damage the
 * block every frame until it breaks and hand out its drops. The block carries a Work flag while it
 * is being mined, and cleanup clears that flag and resets the unit's fatigue, progress and
 * animation.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Timber_and_Stone;
using UnityEngine;


namespace Timber_and_Stone.Tasks
{
	internal class WorkMineBlock : AWorkTask
	{
		#region Properties
		public Coordinate coordinate { get; private set; }
		public Blocks.BlockProperties newBlock { get; private set; }
		#endregion
		#region Constructors
		public WorkMineBlock(iPool pool, Coordinate coordinate) : base(pool)
		{
			this.coordinate = coordinate;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Returns infinity when every face of the block touches a non-air block, so a fully buried
		/// block never gets a finite score. Otherwise the score grows with distance from the asking
		/// unit and shrinks the higher the block sits.
		/// </summary>
		public override float getPriority(Coordinate coordinate)
		{
			// Priority = Distance + 25 - Block Height * 1.4;

			ChunkManager chunkManager = ChunkManager.getInstance();

			if (chunkManager.GetBlockPropertiesAt(this.coordinate + Vector3i.up) != Timber_and_Stone.Blocks.BlockProperties.BlockAir &&
				chunkManager.GetBlockPropertiesAt(this.coordinate + Vector3i.down) != Timber_and_Stone.Blocks.BlockProperties.BlockAir &&
				chunkManager.GetBlockPropertiesAt(this.coordinate + Vector3i.left) != Timber_and_Stone.Blocks.BlockProperties.BlockAir &&
				chunkManager.GetBlockPropertiesAt(this.coordinate + Vector3i.right) != Timber_and_Stone.Blocks.BlockProperties.BlockAir &&
				chunkManager.GetBlockPropertiesAt(this.coordinate + Vector3i.forward) != Timber_and_Stone.Blocks.BlockProperties.BlockAir &&
				chunkManager.GetBlockPropertiesAt(this.coordinate + Vector3i.backward) != Timber_and_Stone.Blocks.BlockProperties.BlockAir)
				return float.PositiveInfinity;

			// Example: a unit 10 units from a block at y = 5 scores 10 + 25 - 7 = 28; the same
			// block at y = 20 scores 10 + 25 - 28 = 7.
			return
				Vector3.Distance(coordinate.absolute, this.coordinate.absolute) +
				25f - this.coordinate.absolute.y * 1.4f;
		}

		public override IEnumerable<ATask> task()
		{
			name = "Mining";
			// With no block properties at the coordinate there is nothing to mine, so the iterator
			// ends before asking for any tool.
			var blockProperity = ChunkManager.getInstance().GetBlockPropertiesAt(coordinate);
			if (blockProperity != null)
				name += " " + blockProperity.getName();
			else
				yield break;

			// Find and equip tool
			var minToolIndex = blockProperity.getMinimumRequiredTool();
			List<int> resourceTools = new List<int>();
			ResourceManager resourceManager = ResourceManager.getInstance();

			// Walks the pickaxe list from its end and keeps every tool whose index reaches the
			// block's minimum required tool. resourceTools therefore holds the qualifying tools in
			// reverse list order, and the item request accepts any of them.
			for (int i = resourceManager.listIndexPickaxe.Count - 1; i >= 0; i--)
			{
				int tool = resourceManager.listIndexPickaxe[i];
				if (tool >= minToolIndex.resourceIndex)
					resourceTools.Add(tool);
			}
			var taskGetTool = new TaskGetItems(unit, Timber_and_Stone.Utility.ItemList.Any(resourceTools.ToArray()));
			yield return taskGetTool;
			if (taskGetTool.completedSuccessfully == false)
				yield break;
			// Equips the first qualifying tool the unit can actually hold, in that same reverse
			// order; later steps read the equipped tool through weaponR.
			foreach (var tool in resourceTools)
			{
				if (unit.EquipHandR(Resource.FromID(tool)))
					break;
			}

			// Walk to block
			var taskWalkToBlock = new TaskSmartWalk(unit, start => new TaskGetPathClosestNeighbor(start, coordinate, unit.collider));
			yield return taskWalkToBlock;
			if (taskWalkToBlock.completedSuccessfully == false)
				yield break;
			unit.LookAtIgnoreHeight(coordinate);
			// Marks the target block with the Work flag once the unit stands beside it; cleanup
			// clears the same flag.
			AManager<ChunkManager>.getInstance().chunkArray[this.coordinate.chunk.x, this.coordinate.chunk.y, this.coordinate.chunk.z].blocks[this.coordinate.block.x, this.coordinate.block.y, this.coordinate.block.z].setFlags(ChunkData.BlockFlag.Work);

			// Waits in one-second steps while the block above is obstructed. i runs from 0 to 10
			// with a wait each time, so after 11 waits a still-blocked spot ends the job without
			// mining.
			for (int i = 0; ; i++)
			{
				if (AManager<ChunkManager>.getInstance().BlockObstructed(this.coordinate + Vector3i.up))
				{
					if (i > 10)
						yield break;
					// Wait until free
					yield return new TaskWait(1.0f);
				}
				else
					break;
			}
			unit.getModel().animation.CrossFade("mine", 0.1f);

			// Mine block
			float blockHP = 0f;
			float maxBlockHP = AManager<ChunkManager>.getInstance().chunkArray[coordinate.chunk.x, coordinate.chunk.y, coordinate.chunk.z].blocks[coordinate.block.x, coordinate.block.y, coordinate.block.z].blockHP;
			// Scales damage with profession level: level 0 gives 0.65, and level 20 gives 0.65 +
			// 0.25 = 0.9.
			float professionModifer = 0.65f + unit.getProfession().getLevel() * 0.0125f;
			Blocks.BlockProperties blockType = null;
			float hpDamage = 0f;
			unit.fatigueRate = 1f;
			while (true)
			{
				var animState = unit.getModel().animation["mine"];
				if (animState != null)
				{
					// Plays a random mining sound when the looping animation is 20 to 25 percent
					// through a cycle and no clip is already playing, which gives about one strike
					// sound per swing.
					if (animState.normalizedTime % 1 > 0.2 && animState.normalizedTime % 1 < 0.25 && !unit.audio.isPlaying)
					{
						// Play mine sound
						unit.audio.clip = Timber_and_Stone.Utility.Extension_Methods.RandomElement(AManager<EntityAssetManager>.getInstance().miningSFX);
						unit.audio.volume = Options.getInstance().soundfxVolume;
						unit.audio.Play();
					}
				}
				// Per-frame damage is frame time times (fatigue + 0.75) times the tool's
				// damageReduction times the profession modifier, with an extra factor of 1.25 for
				// the hard worker trait.
				if (unit.preferences["trait.hardworker"])
					hpDamage = (Time.deltaTime * (unit.fatigue + 0.75f)) * unit.weaponR.GetComponent<Equipment>().damageReduction * professionModifer * 1.25f;
				else
					hpDamage = (Time.deltaTime * (unit.fatigue + 0.75f)) * unit.weaponR.GetComponent<Equipment>().damageReduction * professionModifer;
				// DamageBlock reports the remaining HP through blockHP and returns a non-null
				// block type only once the block breaks. The progress shown on the unit is the
				// fraction of HP removed so far.
				blockType = AManager<ChunkManager>.getInstance().DamageBlock(coordinate, hpDamage, out blockHP);
				unit.workPercent = (1f - (blockHP / maxBlockHP));
				yield return null;
				if (blockType != null)
				{
					unit.fatigueRate = 0f;
					// Block is broken - Spawn drop & object
					GameObject.Instantiate(AManager<EntityAssetManager>.getInstance().miningParticles, coordinate.world + new Vector3(0, 0.1f, 0), Quaternion.identity);
					var drops = blockType.getDrops();
					for (int i = 0; i < drops.Length; i++)
					{
						unit.inventory.Add(drops[i].Key, (int)drops[i].Value);
						ResourceManager.getInstance().wealth += Resource.FromID(drops[i].Key).worth * (int)drops[i].Value;
						// Drop IDs 9 through 15 are reported under the ore notification preference
						// and every other drop under the resource preference; each drop is first
						// added to the inventory and its worth to wealth.
						if (drops[i].Key == 9 || drops[i].Key == 10 || drops[i].Key == 11 || drops[i].Key == 12 || drops[i].Key == 13 || drops[i].Key == 14 || drops[i].Key == 15)
						{
							// Mining elements
							if (unit.preferences["notification.collect.miner.ore"])
								GUIManager.getInstance().AddTextLine(unit.unitName + " has mined " + drops[i].Value + " " + Resource.FromID(drops[i].Key).resourceName + ".", unit.transform);
						}
						else if (unit.preferences["notification.collect.miner.resource"])
							GUIManager.getInstance().AddTextLine(unit.unitName + " has mined " + drops[i].Value + " " + Resource.FromID(drops[i].Key).resourceName + ".", unit.transform);
					}

					unit.getProfession().AddExperience(6);
					// After each broken block the tool may break, with the clumsy trait passed to
					// the check; a broken tool is removed from the right hand.
					if (unit.weaponR.GetComponent<Equipment>().CheckForBreak(unit.preferences["trait.clumsy"]))
					{
						if (unit.preferences["notification.brokentool"])
							GUIManager.getInstance().AddTextLine(unit.unitName + "'s " + unit.weaponR.GetComponent<Equipment>().equipmentName + " has broken.", unit.transform, true);
						unit.SetHandR(null);
					}

					completedSuccessfully = true;
					break;
				}
			}
		}

		public override void cleanup()
		{
			// Undoes what task set up: clears the Work flag and resets fatigue rate, progress and
			// animation.
			ChunkManager.getInstance().chunkArray[coordinate.chunk.x, coordinate.chunk.y, coordinate.chunk.z].blocks[coordinate.block.x, coordinate.block.y, coordinate.block.z].clrFlags(ChunkData.BlockFlag.Work);
			unit.fatigueRate = 0;
			unit.workPercent = null;
			unit.PlayAnimation(ALivingEntity.Animations.Idle);

			base.cleanup();
		}
		#endregion
	}
}
