/*
 * Defines a buildable brick block textured at (6,2) on every face, with durability 25; breaking it
 * drops one unit of resource 45, and building it uses resource 45.
 */
using UnityEngine;
using System.Collections.Generic;
using Timber_and_Stone;

namespace Timber_and_Stone.Blocks
{
    public class BlockBrick1 : SimpleSolidBlock
    {
        public BlockBrick1(ushort id) : base(id)
        {
            this.setUVAll(new Vector2(6, 2));
        }

        public override bool isBuildable()
        {
            return true;
        }

        public override string getName()
        {
            return "Brick";
        }

        public override float getDurability()
        {
            return 25f;
        }

        public override KeyValuePair<int, uint>[] getDrops()
        {
            return new KeyValuePair<int, uint>[] {
                new KeyValuePair<int, uint>(45, 1),
            };
        }

        public override uint? getConstructingResource()
        {
            return 45;
        }
    }
}
