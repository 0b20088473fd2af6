/*
 * Defines a buildable fieldstone block textured at (8,1) on every face, with durability 25; it
 * drops one unit of resource 44 and is built from resource 44.
 */
using UnityEngine;
using System.Collections.Generic;
using Timber_and_Stone;

namespace Timber_and_Stone.Blocks
{
    public class BlockFieldStone : SimpleSolidBlock
    {
        public BlockFieldStone(ushort id) : base(id)
        {
            this.setUVAll(new Vector2(8, 1));
        }

        public override bool isBuildable()
        {
            return true;
        }

        public override string getName()
        {
            return "Fieldstone";
        }

        public override float getDurability()
        {
            return 25f;
        }

        public override KeyValuePair<int, uint>[] getDrops()
        {
            return new KeyValuePair<int, uint>[] {
                new KeyValuePair<int, uint>(44, 1),
            };
        }

        public override uint? getConstructingResource()
        {
            return 44;
        }
    }
}
