/*
 * Declares a buildable solid block that shows atlas tile (7, 0) on all six faces; its one drop
 * entry (25, 1) shares key 25 with getConstructingResource.
 */
namespace Timber_and_Stone.Blocks {
	using System.Collections.Generic;
	using UnityEngine;

	public class BlockPlaster2 : SimpleSolidBlock {
		public BlockPlaster2(
			ushort id
		) : base(
			id
		) {
			this.setUVAll(
				new Vector2(
					7.0f,
					0.0f
				)
			);
		}

		public override bool isBuildable() {
			return true;
		}

		public override string getName() {
			return "Plaster 2";
		}

		/// <summary>
		/// The key matches getConstructingResource below, with value 1.
		/// </summary>
		public override KeyValuePair<int, uint>[] getDrops() {
			return new KeyValuePair<int, uint>[] {
                new KeyValuePair<int, uint>(
					25,
					1
				)
			};
		}
		public override uint? getConstructingResource() {
			return 25;
		}
	}
}
