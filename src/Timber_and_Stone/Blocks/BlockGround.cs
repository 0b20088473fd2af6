/*
 * Defines plain dirt and two charred dirt variants. Dirt drops one unit of resource 0, like grass.
 * The charred blocks override only their texture and name, so their drops and other properties
 * come from SimpleSolidBlock.
 */
using UnityEngine;
using System.Collections.Generic;
using Timber_and_Stone;

namespace Timber_and_Stone.Blocks
{
    public class BlockDirt0 : SimpleSolidBlock
    {
        public BlockDirt0(ushort id) : base(id)
        {
            this.setUVAll(new Vector2(1, 0));
        }

        public override string getName()
        {
            return "Dirt";
        }

        public override KeyValuePair<int, uint>[] getDrops()
        {
            return new KeyValuePair<int, uint>[] {
                new KeyValuePair<int, uint>(0, 1),
            };
        }
    }

    /// <summary>
    /// Both charred variants show the name Charred Dirt and differ only in texture, (1,2) here and
    /// (1,3) below.
    /// </summary>
    public class BlockBurnt0 : SimpleSolidBlock
    {
        public BlockBurnt0(ushort id) : base(id)
        {
            this.setUVAll(new Vector2(1, 2));
        }

        public override string getName()
        {
            return "Charred Dirt";
        }
    }

    public class BlockBurnt1 : SimpleSolidBlock
    {
        public BlockBurnt1(ushort id) : base(id)
        {
            this.setUVAll(new Vector2(1, 3));
        }

        public override string getName()
        {
            return "Charred Dirt";
        }
    }
}
