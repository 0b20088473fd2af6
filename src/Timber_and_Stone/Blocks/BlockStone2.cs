/*
 * Buildable stone block using atlas tile (3, 1) and named "Stone" like BlockStone, whose drop
 * count is random.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Timber_and_Stone.Blocks
{
    public class BlockStone2 : SimpleSolidBlock
    {
        public BlockStone2(ushort id) : base(id) {
            setUVAll(new Vector2(3, 1));
        }

        public override bool isBuildable() {
            return true;
        }

        public override string getName() {
            return "Stone";
        }

        public override KeyValuePair<int, uint>[] getDrops() {
            uint drop = 1;
            // Random.Range with integer bounds excludes the upper bound, so this yields 0 or 1,
            // and the count is 1 or 2 with even odds.
            if (UnityEngine.Random.Range(0, 2) == 1) drop++;
            return new KeyValuePair<int, uint>[] { new KeyValuePair<int, uint>(1, drop) };
        }
    }
}
