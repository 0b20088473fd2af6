/*
 * Buildable solid stone block drawn from atlas tile (3, 0) on every face. getDrops yields the
 * single pair (1, 1), and getConstructingResource reports resource 1.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Timber_and_Stone.Blocks
{
    public class BlockStone : SimpleSolidBlock
    {
        public BlockStone(ushort id) : base(id) {
            setUVAll(new Vector2(3, 0));
        }

        public override bool isBuildable() {
            return true;
        }

        public override string getName() {
            return "Stone";
        }

        public override KeyValuePair<int, uint>[] getDrops() {
            return new KeyValuePair<int, uint>[] { new KeyValuePair<int, uint>(1, 1) };
        }

        public override uint? getConstructingResource() {
            return 1;
        }
    }
}
