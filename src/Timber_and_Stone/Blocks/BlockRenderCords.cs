/*
 * Holds one block's mesh data: a per-vertex position, UV, colour and tangent, plus a triangle list
 * whose ints index into renderCords, three per triangle.
 */
namespace Timber_and_Stone.Blocks {
	using System.Collections.Generic;
	using UnityEngine;

	public class BlockRenderCords {
		public List<RenderCord> renderCords;
		public List<int> triangles;

		public BlockRenderCords() {
			this.renderCords = new List<RenderCord>();
			this.triangles = new List<int>();
		}

		public struct RenderCord {
			public Vector3 vertex;
			public Vector2 uv;
			public Color color;
			public Vector4 tangent;
		}
	}
}
