/*
 * Defines the base type every block kind derives from, plus a static registry that maps a numeric
 * ID to its single instance. Each constructor stores itself in the blocks array, so the static
 * readonly fields below fill the registry when the class is first initialized. Virtual getters
 * supply defaults for durability, pathing, drops, transparency and walking, and subclasses
 * override them. getBlockRenderCords wraps the virtual renderBlock: it keeps the caller's model
 * Transform named after the block ID and replaces a model that belongs to another block.
 */
namespace Timber_and_Stone.Blocks {
	using System;
	using UnityEngine;

	public class BlockProperties {
		/// <summary>
		/// This must stay declared before the instance fields. Static initializers run in text
		/// order, and each constructor below writes into this array, so it would otherwise still be
		/// null. Slots for unused IDs, such as 10 or 32 to 39, stay null.
		/// </summary>
		public static BlockProperties[] blocks = new BlockProperties[256];
        public static readonly BlockAir BlockAir = new BlockAir(0);
        public static readonly ABlockGrass BlockGrass0 = new BlockGrass0(1);
        public static readonly ABlockGrass BlockGrass1 = new BlockGrass1(2);
        public static readonly ABlockGrass BlockGrass2 = new BlockGrass2(3);
        public static readonly BlockDirt0 BlockDirt0 = new BlockDirt0(4);
        public static readonly ABlockGrass BlockGrass3 = new BlockGrass3(5);
        public static readonly BlockSand BlockSand = new BlockSand(6);
        public static readonly ABlockGrass BlockGrass4 = new BlockGrass4(7);
        public static readonly BlockStone BlockStone = new BlockStone(8);
        public static readonly BlockStone2 BlockStone2 = new BlockStone2(9);
        public static readonly BlockBurnt0 BlockBurned0 = new BlockBurnt0(11);
        public static readonly BlockBurnt1 BlockBurned1 = new BlockBurnt1(12);
        public static readonly BlockBrick1 BlockBrick1 = new BlockBrick1(13);
        public static readonly BlockBrick2 BlockBrick2 = new BlockBrick2(14);
        public static readonly BlockBrick3 BlockBrick3 = new BlockBrick3(15);
        public static readonly BlockCobble0 BlockCobble0 = new BlockCobble0(16);
        public static readonly BlockCobble1 BlockCobble1 = new BlockCobble1(17);
        public static readonly BlockFieldStone BlockFieldStone = new BlockFieldStone(18);
        public static readonly BlockFence BlockFence = new BlockFence(19);
        public static readonly BlockLog BlockLog = new BlockLog(20);
        public static readonly BlockPlanks1 BlockPlanks1 = new BlockPlanks1(21);
        public static readonly BlockPlanks1b BlockPlanks1b = new BlockPlanks1b(22);
        public static readonly BlockPlanks2 BlockPlanks2 = new BlockPlanks2(23);
		public static readonly BlockPlaster1 BlockPlaster1 = new BlockPlaster1(24);
		public static readonly BlockPlaster2 BlockPlaster2 = new BlockPlaster2(25);
		public static readonly BlockPlaster3 BlockPlaster3 = new BlockPlaster3(26);
        public static readonly BlockPlanks2b BlockPlanks2b = new BlockPlanks2b(27);
        public static readonly BlockTileRoof0 BlockTileRoof0 = new BlockTileRoof0(28);
        public static readonly BlockTileRoof1 BlockTileRoof1 = new BlockTileRoof1(29);
        public static readonly BlockTileRoof2 BlockTileRoof2 = new BlockTileRoof2(30);
        public static readonly BlockTileRoof3 BlockTileRoof3 = new BlockTileRoof3(31);

        /// <summary>
        /// Every farm ID is a separate BlockFarm instance, because the constructor stores an object
        /// under its own ID only.
        /// </summary>
        public static readonly BlockFarm BlockFarm = new BlockFarm(40);
		public static readonly BlockFarm BlockFarmWheatHalf = new BlockFarm(41);
		public static readonly BlockFarm BlockFarmWheatFull = new BlockFarm(42);
		public static readonly BlockFarm BlockFarmPotatoHalf = new BlockFarm(43);
		public static readonly BlockFarm BlockFarmPotatoFull = new BlockFarm(44);
		public static readonly BlockFarm BlockFarmTurnipHalf = new BlockFarm(45);
		public static readonly BlockFarm BlockFarmTurnipFull = new BlockFarm(46);
		public static readonly BlockFarm BlockFarmPumpkinHalf = new BlockFarm(47);
		public static readonly BlockFarm BlockFarmPumpkinFull = new BlockFarm(48);
		public static readonly BlockFarm BlockFarmFlaxHalf = new BlockFarm(49);
		public static readonly BlockFarm BlockFarmFlaxFull = new BlockFarm(50);
		public static readonly BlockFarm BlockFarmCarrotHalf = new BlockFarm(51);
		public static readonly BlockFarm BlockFarmCarrotFull = new BlockFarm(52);
		public static readonly BlockFarm BlockFarmCornHalf = new BlockFarm(53);
		public static readonly BlockFarm BlockFarmCornFull = new BlockFarm(54);
		public static readonly BlockFarm BlockFarmCottonHalf = new BlockFarm(55);
		public static readonly BlockFarm BlockFarmCottonFull = new BlockFarm(56);

		public static readonly BlockScaffolding BlockScaffoldingTop = new BlockScaffoldingTop(60);
		public static readonly BlockScaffolding BlockScaffolding = new BlockScaffolding(61);

		public static readonly BlockTreeBase BlockShrubBase = new BlockTreeBase(63);
		public static readonly BlockTreeBase BlockTreeBase = new BlockTreeBase(64);
		public static readonly BlockTreeBaseBurnt BlockTreeBaseBurnt = new BlockTreeBaseBurnt(65);

		public static readonly BlockCoalOre BlockCoalOre = new BlockCoalOre(66);
		public static readonly BlockCopperOre BlockCopperOre = new BlockCopperOre(67);
		public static readonly BlockTinOre BlockTinOre = new BlockTinOre(68);
		public static readonly BlockIronOre BlockIronOre = new BlockIronOre(69);
		public static readonly BlockSilverOre BlockSilverOre = new BlockSilverOre(70);
		public static readonly BlockGoldOre BlockGoldOre = new BlockGoldOre(71);

		public static readonly BlockMineTrackGrass BlockMineTrackGrass = new BlockMineTrackGrass(75);
		public static readonly BlockMineTrackStone BlockMineTrackStone = new BlockMineTrackStone(76);

		public static readonly BlockWater BlockWater = new BlockWater(80);
		public static readonly BlockWaterFlowing BlockWaterFlowing = new BlockWaterFlowing(81);

		/// <summary>
		/// These are the 26 cells around a block. Each name lists the axes offset positively (p) or
		/// negatively (n), and an axis left out is unchanged. So pY is the cell directly above,
		/// which is how SimpleSolidBlock's top face reads it.
		/// </summary>
		public interface IBlockNeighbours {
			BlockProperties pXpYpZ { get; }
			BlockProperties pXpY { get; }
			BlockProperties pXpYnZ { get; }
			BlockProperties pYpZ { get; }
			BlockProperties pY { get; }
			BlockProperties pYnZ { get; }
			BlockProperties nXpYpZ { get; }
			BlockProperties nXpY { get; }
			BlockProperties nXpYnZ { get; }
			BlockProperties pXpZ { get; }
			BlockProperties pX { get; }
			BlockProperties pXnZ { get; }
			BlockProperties pZ { get; }
			BlockProperties nZ { get; }
			BlockProperties nXpZ { get; }
			BlockProperties nX { get; }
			BlockProperties nXnZ { get; }
			BlockProperties pXnYpZ { get; }
			BlockProperties pXnY { get; }
			BlockProperties pXnYnZ { get; }
			BlockProperties nYpZ { get; }
			BlockProperties nY { get; }
			BlockProperties nYnZ { get; }
			BlockProperties nXnYpZ { get; }
			BlockProperties nXnY { get; }
			BlockProperties nXnYnZ { get; }
		}

		private ushort blockID;

		public BlockProperties(
			ushort id
		) {
			// A second block with the same ID is rejected here. An ID of 256 or more fails
			// earlier, on the array index, with IndexOutOfRangeException.
			if(blocks[id] != null) {
				throw new ArgumentException(
					"Block ID " + id + " is already in use"
				);
			}

			blockID = id;
			blocks[id] = this;
		}

		public ushort getID() {
			return this.blockID;
		}

		public virtual float getDurability() {
			return 5.0f;
		}

		public virtual float getPathingCost() {
			return 1.0f;
		}

		/// <summary>
		/// The default looks up the Resource component at index 102 of the ResourceManager
		/// singleton on every call; nothing is cached.
		/// </summary>
		public virtual Resource getMinimumRequiredTool() {
			return AManager<ResourceManager>.getInstance().resourceObjects[102].GetComponent<Resource>();
		}

		/// <summary>
		/// The default is an empty array rather than null, so callers can iterate without a check.
		/// </summary>
		public virtual System.Collections.Generic.KeyValuePair<int, uint>[] getDrops() {
			return new System.Collections.Generic.KeyValuePair<int, uint>[0];
		}

		/// <summary>
		/// Null here means no value; subclasses such as BlockSand return one.
		/// </summary>
		public virtual uint? getConstructingResource() {
			return null;
		}

		/// <summary>
		/// Renders through renderBlock while keeping model tied to this block, and the ref lets it
		/// destroy and replace the caller's Transform. Example: a model named "Block (20)" passed
		/// to block 25 is destroyed and nulled; renderBlock may then build a fresh one, which is
		/// renamed "Block (25)".
		/// </summary>
		public BlockRenderCords getBlockRenderCords(
			IBlockNeighbours neighbours,
			ref Transform model
		) {
			// The name is built here rather than taken from getName, so overridden display names
			// such as "Sand" never affect the model check.
			string correctName = "Block (" + getID() + ")";
			if(model != null && model.name != correctName) {
				UnityEngine.GameObject.Destroy(model.gameObject);
				model = null;
			}

			BlockRenderCords toReturn = this.renderBlock(
				neighbours,
				ref model
			);
			// Implementations may leave model null, and then the rename is skipped.
			if(model != null) {
				model.name = correctName;
			}
			return toReturn;
		}

		/// <summary>
		/// The default builds nothing and returns null without touching model; subclasses supply
		/// geometry, a model, or both.
		/// </summary>
		public virtual BlockRenderCords renderBlock(
			IBlockNeighbours neighbours,
			ref Transform model
		) { return null; }

		public virtual uint getMaterialID() {
			return 0;
		}

		public virtual bool isBuildable() {
			return false;
		}

		public virtual bool isTransparent() {
			return false;
		}

		public virtual bool isFlamable() {
			return false;
		}

		public virtual bool canUnitWalkThrough() {
			return false;
		}

		public virtual bool canUnitWalkOn() {
			return false;
		}

		public virtual string getName() {
			return "Block (" + getID() + ")";
		}
	}
}
