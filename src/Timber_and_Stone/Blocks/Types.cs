/*
 * Four buildable roof tile blocks that differ only in atlas column (5 to 8 on row 3), display name
 * and drop key (50 to 53). Each drops the pair (key, 1). Each names as its construction resource
 * the ID of the matching static instance in BlockProperties.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Timber_and_Stone.Blocks
{
    public class BlockTileRoof0 : SimpleSolidBlock
    {
        public BlockTileRoof0(ushort id) : base(id) {
            setUVAll(new Vector2(5, 3));
        }

        public override bool isBuildable() {
            return true;
        }

        public override string getName() {
            return "Wood Tile Roof";
        }

        public override KeyValuePair<int, uint>[] getDrops() {
            // Drop pair (50, 1); the sibling classes use 51, 52 and 53 in the same way.
            return new KeyValuePair<int, uint>[] { new KeyValuePair<int, uint>(50, 1) };
        }

        public override uint? getConstructingResource() {
            // The resource is read from the shared BlockProperties.BlockTileRoof0 instance rather
            // than from this object, so it equals that instance's getID().
            return BlockProperties.BlockTileRoof0.getID();
        }
    }

    /// <summary>
    /// Same pattern as BlockTileRoof0, with tile (6, 3) and drop key 51.
    /// </summary>
    public class BlockTileRoof1 : SimpleSolidBlock
    {
        public BlockTileRoof1(ushort id) : base(id) {
            setUVAll(new Vector2(6, 3));
        }

        public override bool isBuildable() {
            return true;
        }

        public override string getName() {
            return "Wood Tile Roof 2";
        }

        public override KeyValuePair<int, uint>[] getDrops() {
            return new KeyValuePair<int, uint>[] { new KeyValuePair<int, uint>(51, 1) };
        }

        public override uint? getConstructingResource() {
            return BlockProperties.BlockTileRoof1.getID();
        }
    }

    /// <summary>
    /// Same pattern, with tile (7, 3) and drop key 52.
    /// </summary>
    public class BlockTileRoof2 : SimpleSolidBlock
    {
        public BlockTileRoof2(ushort id) : base(id) {
            setUVAll(new Vector2(7, 3));
        }

        public override bool isBuildable() {
            return true;
        }

        public override string getName() {
            return "Wood Tile Roof 3";
        }

        public override KeyValuePair<int, uint>[] getDrops() {
            return new KeyValuePair<int, uint>[] { new KeyValuePair<int, uint>(52, 1) };
        }

        public override uint? getConstructingResource() {
            return BlockProperties.BlockTileRoof2.getID();
        }
    }

    /// <summary>
    /// Same pattern, with tile (8, 3) and drop key 53.
    /// </summary>
    public class BlockTileRoof3 : SimpleSolidBlock
    {
        public BlockTileRoof3(ushort id) : base(id) {
            setUVAll(new Vector2(8, 3));
        }

        public override bool isBuildable() {
            return true;
        }

        public override string getName() {
            return "Wood Tile Roof 4";
        }

        public override KeyValuePair<int, uint>[] getDrops() {
            return new KeyValuePair<int, uint>[] { new KeyValuePair<int, uint>(53, 1) };
        }

        public override uint? getConstructingResource() {
            return BlockProperties.BlockTileRoof3.getID();
        }
    }
}
