/*
 * Declares a solid, non-buildable block that shows atlas tile (4, 0) on every face; its single
 * drop entry (4, 1) shares key 4 with getConstructingResource.
 */
namespace Timber_and_Stone.Blocks {
	using System.Collections.Generic;
	using UnityEngine;

	public class BlockSand : SimpleSolidBlock {
		public BlockSand(ushort id) : base(id) {
			this.setUVAll(new Vector2(4, 0));
		}

		public override string getName() {
			return "Sand";
		}

		public override KeyValuePair<int, uint>[] getDrops() {
			return new KeyValuePair<int, uint>[] {
				new KeyValuePair<int, uint>(
					4,
					1
				)
			};
		}

		public override uint? getConstructingResource() {
			return 4;
		}
	}
}
