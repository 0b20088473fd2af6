/*
 * Defines two buildable cobblestone blocks that share durability 15 and differ only in texture,
 * name and resource: the first uses (6,1) and resource 48, the second uses (7,1) and resource 49.
 */
using UnityEngine;
using System.Collections.Generic;
using Timber_and_Stone;

namespace Timber_and_Stone.Blocks
{
    public class BlockCobble0 : SimpleSolidBlock
    {
        /// <summary>
        /// Every face uses texture cell (6,1).
        /// </summary>
        public BlockCobble0(ushort id) : base(id)
        {
            this.setUVAll(new Vector2(6, 1));
        }

        public override bool isBuildable()
        {
            return true;
        }

        public override string getName()
        {
            return "Cobblestone";
        }

        public override float getDurability()
        {
            return 15f;
        }

        /// <summary>
        /// Breaking this block gives one unit of the same resource that building it uses.
        /// </summary>
        public override KeyValuePair<int, uint>[] getDrops()
        {
            return new KeyValuePair<int, uint>[] {
                new KeyValuePair<int, uint>(48, 1),
            };
        }

        public override uint? getConstructingResource()
        {
            return 48;
        }
    }


    /// <summary>
    /// Same as BlockCobble0 apart from its texture cell, its name and resource 49 for both drop and
    /// construction.
    /// </summary>
    public class BlockCobble1 : SimpleSolidBlock
    {
        public BlockCobble1(ushort id) : base(id)
        {
            this.setUVAll(new Vector2(7, 1));
        }

        public override bool isBuildable()
        {
            return true;
        }

        public override string getName()
        {
            return "Cobblestone 2";
        }

        public override float getDurability()
        {
            return 15f;
        }

        public override KeyValuePair<int, uint>[] getDrops()
        {
            return new KeyValuePair<int, uint>[] {
                new KeyValuePair<int, uint>(49, 1),
            };
        }

        public override uint? getConstructingResource()
        {
            return 49;
        }
    }
}
