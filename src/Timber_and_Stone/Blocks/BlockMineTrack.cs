/*
 * Renders mine track blocks as a track prefab that links only to neighbouring track blocks of any
 * variant, and then lets the base renderer draw the solid block beneath. The prefab is created
 * once per model, and its four connection flags are recomputed on every render. Both variants
 * share the name, a drop of one unit of resource 127 and construction from resource 127. They
 * differ only in the texture of the block under the track.
 */
using UnityEngine;
using System.Collections.Generic;
using Timber_and_Stone;

namespace Timber_and_Stone.Blocks
{
    public abstract class ABlockMineTrack : SimpleSolidBlock
    {
        public ABlockMineTrack(ushort id) : base(id)
        {
        }

        public override BlockRenderCords renderBlock(IBlockNeighbours neighbours, ref Transform model) {
			if (model == null)
				model = Object.Instantiate(AManager<ChunkManager>.getInstance().minetracks, Vector3.zero, Quaternion.identity) as Transform;
			
			Minetrack minetrack = model.GetComponent<Minetrack>();
			// Unlike fences, tracks do not connect to solid neighbours; a side links only when
			// that neighbour is any ABlockMineTrack subclass.
			minetrack.trackNorth = neighbours.pZ is ABlockMineTrack;
			minetrack.trackEast  = neighbours.pX is ABlockMineTrack;
			minetrack.trackSouth = neighbours.nZ is ABlockMineTrack;
			minetrack.trackWest  = neighbours.nX is ABlockMineTrack;
			
			minetrack.SetProperRotation();
			
			// Returning the base result keeps the block face geometry drawn along with the track
			// model.
			return base.renderBlock(neighbours, ref model);
		}

        public override string getName()
        {
            return "Mine Track";
        }

        public override KeyValuePair<int, uint>[] getDrops()
        {
            return new KeyValuePair<int, uint>[] {
                new KeyValuePair<int, uint>(127, 1),
            };
        }

        public override uint? getConstructingResource()
        {
            return 127;
        }
    }

    public class BlockMineTrackStone : ABlockMineTrack
    {
        public BlockMineTrackStone(ushort id) : base(id)
        {
            // Every face uses (0,2), the same cell as the BlockGrass4 variant.
            this.setUVAll(new Vector2(0, 2));
        }
    }

    public class BlockMineTrackGrass : ABlockMineTrack
    {
        public BlockMineTrackGrass(ushort id) : base(id)
        {
            // Every face uses (0,0), the same cell as the top of BlockGrass0.
            this.setUVAll(new Vector2(0, 0));
        }
    }
}
