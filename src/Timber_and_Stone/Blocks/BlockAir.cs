/*
 * Defines the empty block: transparent, passable by units and giving no render coordinates, so
 * nothing is drawn for it.
 */
using UnityEngine;
using Timber_and_Stone;

namespace Timber_and_Stone.Blocks
{
    public class BlockAir : BlockProperties
	{
		public BlockAir(ushort id) : base(id)
		{
        }

        public override bool isTransparent()
        {
            return true;
        }

        public override bool canUnitWalkThrough() {
			return true;
		}	
		
		public override BlockRenderCords renderBlock(IBlockNeighbours neighbours, ref Transform model)
        {
			return null;
		}
	}
}
