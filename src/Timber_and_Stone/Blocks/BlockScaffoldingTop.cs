/*
 * Keeps the top piece of a scaffolding column distinct from the plain pieces beneath it. It
 * renders a scaffolding prefab with only its second mesh shown, can be walked on but not through,
 * and handles block-set events to swap pieces as a column grows or shrinks. The constructor
 * registers each instance with the event manager so both handlers receive EventBlockSet. The
 * low-priority handler rewrites the incoming block in the event itself. The monitor handler reacts
 * by rewriting the block directly below through ChunkManager.SetBlock.
 */
using UnityEngine;
using Timber_and_Stone.API;
using Timber_and_Stone.Event;
using Timber_and_Stone.API.Event;

namespace Timber_and_Stone.Blocks
{
    public class BlockScaffoldingTop : BlockScaffolding, IEventListener
    {
        public BlockScaffoldingTop(ushort id) : base(id) {
            // Registration is per instance, so each constructed BlockScaffoldingTop adds its own
            // listener for the two handlers below.
            EventManager.getInstance().Register(this);
        }

        public override string getName() {
            return "Scaffolding";
        }

        public override BlockRenderCords renderBlock(IBlockNeighbours neighbours, ref Transform model) {
            if (model == null) {
                // The prefab is cloned only when the caller passes no model. Because model is a
                // ref parameter, the caller keeps this instance, and later calls go straight to
                // the rotation check.
                model = UnityEngine.Object.Instantiate(ChunkManager.getInstance().scaffolding, Vector3.zero, Quaternion.identity) as Transform;
                model.Find("scaffolding02").GetComponent<MeshRenderer>().enabled = true;
                model.Find("scaffolding01").GetComponent<MeshRenderer>().enabled = false;
            }
            // A scaffolding neighbour at pZ or nZ turns the model to 90 degrees about y, and a
            // BlockScaffoldingTop counts because it derives from BlockScaffolding. Otherwise the
            // model's current rotation is left as it is.
            if (neighbours.pZ is BlockScaffolding || neighbours.nZ is BlockScaffolding) {
                Vector3 rot = model.eulerAngles;
                rot.y = 90;
                model.eulerAngles = rot;
            }
            // No mesh coordinates are returned; the instantiated model is all this method
            // produces.
            return null;
        }

        public override bool canUnitWalkThrough() {
            return false;
        }

        public override bool canUnitWalkOn() {
            return true;
        }

        [EventHandler(Priority.Low)]
        public void onBlockSetLow(EventBlockSet evt)
        {
            // Example: placing a top piece where plain scaffolding already sits one cell up
            // replaces the incoming block with plain scaffolding, so only the highest piece stays
            // a top.
            if (evt.newBlock is BlockScaffoldingTop)
            {
                int blockIDAtAddress = ChunkManager.getInstance().GetBlockAt(evt.coordinate + Vector3i.up);
                // An ID outside the blocks table ends the handler without changing the event.
                if (blockIDAtAddress < 0 || blockIDAtAddress >= BlockProperties.blocks.Length) return;
                BlockProperties blockUp = BlockProperties.blocks[blockIDAtAddress];

                // The comparison is against the single BlockScaffolding instance, so a top piece
                // above does not trigger the swap.
                if (blockUp != null && blockUp == BlockProperties.BlockScaffolding)
                {
                    evt.newBlock = BlockProperties.BlockScaffolding;
                }
            }
        }

        [EventHandler(Priority.Monitor)]
        public void onBlockSetMonitor(EventBlockSet evt)
        {
            // oldBlock matches both scaffolding kinds. This branch runs when scaffolding is
            // removed or replaced by something that is neither kind, and it promotes plain
            // scaffolding below to a top piece.
            if (evt.oldBlock is BlockScaffolding && evt.newBlock != BlockProperties.BlockScaffolding && evt.newBlock != BlockProperties.BlockScaffoldingTop)
            {
                Coordinate scaffolding = evt.coordinate + Vector3i.down;
                int scaffoldTopBlockIDAtAddress = ChunkManager.getInstance().GetBlockAt(scaffolding);
                // Returning here also skips the second check below for this event.
                if (scaffoldTopBlockIDAtAddress < 0 || scaffoldTopBlockIDAtAddress >= BlockProperties.blocks.Length) return;
                BlockProperties scaffoldBlockTopDown = BlockProperties.blocks[scaffoldTopBlockIDAtAddress];

                if (scaffoldBlockTopDown != null && scaffoldBlockTopDown == BlockProperties.BlockScaffolding)
                {
                    ChunkManager.getInstance().SetBlock(scaffolding.chunk, scaffolding.block, BlockProperties.BlockScaffoldingTop);
                }
            }
            // Placing either kind of scaffolding on a top piece demotes that lower piece to plain
            // scaffolding, the reverse of the branch above.
            if (evt.newBlock is BlockScaffolding)
            {
                Coordinate scaffoldBlockBottom = evt.coordinate + Vector3i.down;
                int scaffoldBottomBlockIDAtAddress = ChunkManager.getInstance().GetBlockAt(scaffoldBlockBottom);
                if (scaffoldBottomBlockIDAtAddress < 0 || scaffoldBottomBlockIDAtAddress >= BlockProperties.blocks.Length) return;
                BlockProperties blockDown = BlockProperties.blocks[scaffoldBottomBlockIDAtAddress];

                if (blockDown != null && blockDown == BlockProperties.BlockScaffoldingTop)
                {
                    ChunkManager.getInstance().SetBlock(scaffoldBlockBottom.chunk, scaffoldBlockBottom.block, BlockProperties.BlockScaffolding);
                }
            }
        }
    }
}
