/*
 * Defines a buildable brick variant textured at (7,2) on every face, with durability 25; it drops
 * one unit of resource 46 and is built from resource 46.
 */
using UnityEngine;
using System.Collections.Generic;
using Timber_and_Stone;

namespace Timber_and_Stone.Blocks
{
    public class BlockBrick2 : SimpleSolidBlock
    {
        public BlockBrick2(ushort id) : base(id)
        {
            this.setUVAll(new Vector2(7, 2));
        }

        public override bool isBuildable()
        {
            return true;
        }

        public override string getName()
        {
            return "Brick 2";
        }

        public override float getDurability()
        {
            return 25f;
        }

        public override KeyValuePair<int, uint>[] getDrops()
        {
            return new KeyValuePair<int, uint>[] {
                new KeyValuePair<int, uint>(46, 1),
            };
        }

        public override uint? getConstructingResource()
        {
            return 46;
        }
    }
}
