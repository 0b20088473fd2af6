/*
 * Declares a transparent, walk-through block drawn by a prefab model instead of generated mesh
 * data. Its renderBlock creates the model on first use and turns it when scaffolding sits along
 * the Z axis.
 */
namespace Timber_and_Stone.Blocks {
	using System.Collections.Generic;
	using UnityEngine;

	public class BlockScaffolding : BlockProperties {
		public BlockScaffolding(ushort id) : base(id) {
		}

		public override string getName() {
			return "Scaffolding";
		}

		public override bool isTransparent() {
			return true;
		}

		public override BlockRenderCords renderBlock(
			IBlockNeighbours neighbours,
			ref Transform model
		) {
			// Only a freshly instantiated model gets its child renderers switched; a reused model
			// keeps its current state.
			if(model == null) {
				model = UnityEngine.Object.Instantiate(
					AManager<ChunkManager>.getInstance().scaffolding,
					Vector3.zero,
					Quaternion.identity
				) as Transform;
				model.Find(
					"scaffolding02"
				).GetComponent<MeshRenderer>().enabled = false;
				model.Find(
					"scaffolding01"
				).GetComponent<MeshRenderer>().enabled = true;
			}

			// The is check also matches subclasses, such as the BlockScaffoldingTop instance.
			if(
				neighbours.pZ is BlockScaffolding ||
				neighbours.nZ is BlockScaffolding
			) {
				Vector3 temp = model.eulerAngles;
				temp.y = 90;
				model.eulerAngles = temp;
			}
			// Null means there is no mesh geometry, so the model alone draws this block.
			return null;
		}

		public override KeyValuePair<int, uint>[] getDrops() {
			return new KeyValuePair<int, uint>[] {
                new KeyValuePair<int, uint>(
					133,
					1
				)
			};
		}

		public override uint? getConstructingResource() {
			return null;
		}

		public override bool canUnitWalkThrough() {
			return true;
		}
	}
}
