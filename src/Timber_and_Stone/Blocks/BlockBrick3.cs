/*
 * Defines a buildable brick variant textured at (8,2) on every face, with durability 25; it drops
 * one unit of resource 47 and is built from resource 47.
 */
using UnityEngine;
using System.Collections.Generic;
using Timber_and_Stone;

namespace Timber_and_Stone.Blocks
{
    public class BlockBrick3 : SimpleSolidBlock
    {
        public BlockBrick3(ushort id) : base(id)
        {
            this.setUVAll(new Vector2(8, 2));
        }

        public override bool isBuildable()
        {
            return true;
        }

        public override string getName()
        {
            return "Brick 3";
        }

        public override float getDurability()
        {
            return 25f;
        }

        public override KeyValuePair<int, uint>[] getDrops()
        {
            return new KeyValuePair<int, uint>[] {
                new KeyValuePair<int, uint>(47, 1),
            };
        }

        public override uint? getConstructingResource()
        {
            return 47;
        }
    }
}
