/*
 * Declares a buildable solid block that shows atlas tile (8, 0) on all six faces; its one drop
 * entry (30, 1) shares key 30 with getConstructingResource.
 */
namespace Timber_and_Stone.Blocks {
	using System.Collections.Generic;
	using UnityEngine;

	public class BlockPlaster3 : SimpleSolidBlock {
		public BlockPlaster3(
			ushort id
		) : base(
			id
		) {
			this.setUVAll(
				new Vector2(
					8.0f,
					0.0f
				)
			);
		}

		public override bool isBuildable() {
			return true;
		}

		public override string getName() {
			return "Plaster 3";
		}

		/// <summary>
		/// The key matches getConstructingResource below, with value 1.
		/// </summary>
		public override KeyValuePair<int, uint>[] getDrops() {
			return new KeyValuePair<int, uint>[] {
                new KeyValuePair<int, uint>(
					30,
					1
				)
			};
		}
		public override uint? getConstructingResource() {
			return 30;
		}
	}
}
