/*
 * Renders the transparent fence block as a fence prefab whose four sides connect toward each
 * neighbour that is solid or is itself a fence. The prefab is made once per model and its
 * connection flags are recomputed on every render call. No block geometry is returned, so only the
 * prefab shows. Breaking it drops one unit of resource 5, which is also what building it uses.
 */
using UnityEngine;
using System.Collections.Generic;
using Timber_and_Stone;

namespace Timber_and_Stone.Blocks
{
    public class BlockFence : BlockProperties
	{		
              
        public BlockFence(ushort id) : base(id)
        {
        }

        public override bool isTransparent()
        {
            return true;
        }

        public override string getName()
        {
            return "Fence";
        }

        public override BlockRenderCords renderBlock(IBlockNeighbours neighbours, ref Transform model) {
			if (model == null)
				model = Object.Instantiate(AManager<ChunkManager>.getInstance().fence, Vector3.zero, Quaternion.identity) as Transform;
			
			Fence fence = model.GetComponent<Fence>();
			// Positive z is north, positive x east, negative z south and negative x west; a
			// transparent neighbour that is not a fence leaves that side open.
			fence.fenceNorth = !neighbours.pZ.isTransparent() || neighbours.pZ is BlockFence;
			fence.fenceEast  = !neighbours.pX.isTransparent() || neighbours.pX is BlockFence;
			fence.fenceSouth = !neighbours.nZ.isTransparent() || neighbours.nZ is BlockFence;
			fence.fenceWest  = !neighbours.nX.isTransparent() || neighbours.nX is BlockFence;
			
			// Called after all four flags are set, so the fence's rotation follows its current
			// connections.
			fence.SetProperRotation();
			
			return null;
		}

        public override KeyValuePair<int, uint>[] getDrops()
        {
            return new KeyValuePair<int, uint>[] {
                new KeyValuePair<int, uint>(5, 1),
            };
        }

        public override uint? getConstructingResource()
        {
            return 5;
        }
    }
}
