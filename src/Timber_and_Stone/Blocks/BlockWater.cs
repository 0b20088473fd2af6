/*
 * Builds the mesh for a still water cell in code instead of from a prefab. It adds a flat top quad
 * at waterHeight, plus a side quad toward each of pX, pZ, nX and nZ that is transparent and not
 * water of either kind. All quads share one recipe: four vertices, one 1/16 texture cell, a fixed
 * tangent, white colour and two triangles. Each quad records the running vertex count first so its
 * indices point past the vertices already added. When nY is water, the side quads reach down to
 * meet that lower cell's surface.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Timber_and_Stone.Blocks
{
	public class BlockWater : BlockProperties
	{
		/// <summary>
		/// Surface height as a fraction of the cell; the top quad sits at y = 0.85.
		/// </summary>
		public readonly float waterHeight = 0.85f;

		public BlockWater(ushort id) : base(id)
		{
		}
		
		public override bool isTransparent()
		{
			return true;
		}
		
		public override bool canUnitWalkThrough()
		{
			return true;
		}

		public override uint getMaterialID() {
			return 1;
		}

		/// <summary>
		/// The ref model is never assigned or read; all output is in the returned coordinates, and
		/// no bottom face is emitted.
		/// </summary>
		public override BlockRenderCords renderBlock(IBlockNeighbours neighbours, ref Transform model)
		{
			BlockRenderCords renderCords = new BlockRenderCords();
			
			// flowing changes only the lower edge of the side quads.
			bool flowing = neighbours.nY is BlockWater;

			BlockRenderCords.RenderCord[] topRenderCord = new BlockRenderCords.RenderCord[4];
			int[] topRenderTriangles = new int[6];
			Vector2 textureCord = new Vector2(0f,0f);
			// Index offset for the top quad, taken before anything is added so its indices start
			// after any vertices the new BlockRenderCords already holds.
			int vertCount = renderCords.renderCords.Count;
			// The top quad is added whatever the neighbours, even when more water is stacked on
			// this cell. Its corners run (0,0), (0,1), (1,1), (1,0) in x and z.
			topRenderCord[0].vertex = new Vector3(0f, waterHeight, 0f);
			topRenderCord[1].vertex = new Vector3(0f, waterHeight, 1f);
			topRenderCord[2].vertex = new Vector3(1f, waterHeight, 1f);
			topRenderCord[3].vertex = new Vector3(1f, waterHeight, 0f);
			topRenderCord[0].uv = textureCord;
			// 0.0625 is 1/16, so each quad spans one cell of a 16 by 16 texture grid, starting at
			// textureCord (0, 0).
			topRenderCord[1].uv = textureCord + new Vector2(0.0625f, 0f);
			topRenderCord[2].uv = textureCord + new Vector2(0.0625f, 0.0625f);
			topRenderCord[3].uv = textureCord + new Vector2(0f, 0.0625f);
			Vector4 tangent = new Vector4(0.7f, 0f, 0.7f, -1f);
			for (int i = 0; i < 4; i++) 
			{
				topRenderCord[i].tangent = tangent;
				topRenderCord[i].color = new Color(1, 1, 1);
			}
			// Two triangles, (0,1,2) and (2,3,0), cover the quad; adding vertCount shifts them
			// onto this quad's vertices in the shared list.
			topRenderTriangles[0] = 0 + vertCount;
			topRenderTriangles[1] = 1 + vertCount;
			topRenderTriangles[2] = 2 + vertCount;
			topRenderTriangles[3] = 2 + vertCount;
			topRenderTriangles[4] = 3 + vertCount;
			topRenderTriangles[5] = 0 + vertCount;
			renderCords.renderCords.AddRange(topRenderCord);
			renderCords.triangles.AddRange(topRenderTriangles);
			
			// A side is emitted only toward a transparent non-water neighbour, so faces between
			// water cells and faces against solid blocks are skipped. This one is the quad on the
			// plane x = 1.
			if (neighbours.pX.isTransparent() && !(neighbours.pX is BlockWater) && !(neighbours.pX is BlockWaterFlowing))
			{
				BlockRenderCords.RenderCord[] SideRenderCord = new BlockRenderCords.RenderCord[4];
				int[] SideRenderTriangles = new int[6];
				Vector2 textureCord1 = new Vector2(0f, 0f);
				int vertCount1 = renderCords.renderCords.Count;
				// Worked value: with water at nY, the lower edge is 0.85 - 1 = -0.15. That is the
				// height of the lower cell's top quad in this cell's space, so the two surfaces
				// join; otherwise the edge is at 0.
				SideRenderCord[0].vertex = new Vector3(1f, flowing ? waterHeight - 1f : 0f, 1f);
				SideRenderCord[1].vertex = new Vector3(1f, flowing ? waterHeight - 1f : 0f, 0f);
				SideRenderCord[2].vertex = new Vector3(1f, waterHeight, 0f);
				SideRenderCord[3].vertex = new Vector3(1f, waterHeight, 1f);
				SideRenderCord[0].uv = textureCord1;
				SideRenderCord[1].uv = textureCord1 + new Vector2(0.0625f, 0f);
				SideRenderCord[2].uv = textureCord1 + new Vector2(0.0625f, 0.0625f);
				SideRenderCord[3].uv = textureCord1 + new Vector2(0f, 0.0625f);
				Vector4 tangent1 = new Vector4(0.7f, 0f, 0.7f, -1f);
				for (int i = 0; i < 4; i++) 
				{
					SideRenderCord[i].tangent = tangent1;
					SideRenderCord[i].color = new Color(1, 1, 1);
				}
				SideRenderTriangles[0] = 0 + vertCount1;
				SideRenderTriangles[1] = 1 + vertCount1;
				SideRenderTriangles[2] = 2 + vertCount1;
				SideRenderTriangles[3] = 2 + vertCount1;
				SideRenderTriangles[4] = 3 + vertCount1;
				SideRenderTriangles[5] = 0 + vertCount1;
				renderCords.renderCords.AddRange(SideRenderCord);
				renderCords.triangles.AddRange(SideRenderTriangles);
			}
			// Same recipe for the quad on the plane z = 1.
			if (neighbours.pZ.isTransparent() && !(neighbours.pZ is BlockWater) && !(neighbours.pZ is BlockWaterFlowing))
			{
				BlockRenderCords.RenderCord[] SideRenderCord = new BlockRenderCords.RenderCord[4];
				int[] SideRenderTriangles = new int[6];
				Vector2 textureCord1 = new Vector2(0f, 0f);
				int vertCount1 = renderCords.renderCords.Count;
				SideRenderCord[0].vertex = new Vector3(0f, flowing ? waterHeight - 1f : 0f, 1f);
				SideRenderCord[1].vertex = new Vector3(1f, flowing ? waterHeight - 1f : 0f, 1f);
				SideRenderCord[2].vertex = new Vector3(1f, waterHeight, 1f);
				SideRenderCord[3].vertex = new Vector3(0f, waterHeight, 1f);
				SideRenderCord[0].uv = textureCord1;
				SideRenderCord[1].uv = textureCord1 + new Vector2(0.0625f, 0f);
				SideRenderCord[2].uv = textureCord1 + new Vector2(0.0625f, 0.0625f);
				SideRenderCord[3].uv = textureCord1 + new Vector2(0f, 0.0625f);
				Vector4 tangent1 = new Vector4(0.7f, 0f, 0.7f, -1f);
				for (int i = 0; i < 4; i++) 
				{
					SideRenderCord[i].tangent = tangent1;
					SideRenderCord[i].color = new Color(1, 1, 1);
				}
				SideRenderTriangles[0] = 0 + vertCount1;
				SideRenderTriangles[1] = 1 + vertCount1;
				SideRenderTriangles[2] = 2 + vertCount1;
				SideRenderTriangles[3] = 2 + vertCount1;
				SideRenderTriangles[4] = 3 + vertCount1;
				SideRenderTriangles[5] = 0 + vertCount1;
				renderCords.renderCords.AddRange(SideRenderCord);
				renderCords.triangles.AddRange(SideRenderTriangles);
			}
			// Same recipe for the quad on the plane x = 0.
			if (neighbours.nX.isTransparent() && !(neighbours.nX is BlockWater) && !(neighbours.nX is BlockWaterFlowing))
			{
				BlockRenderCords.RenderCord[] SideRenderCord = new BlockRenderCords.RenderCord[4];
				int[] SideRenderTriangles = new int[6];
				Vector2 textureCord1 = new Vector2(0f, 0f);
				int vertCount1 = renderCords.renderCords.Count;
				SideRenderCord[0].vertex = new Vector3(0f, flowing ? waterHeight - 1f : 0f, 0f);
				SideRenderCord[1].vertex = new Vector3(0f, flowing ? waterHeight - 1f : 0f, 1f);
				SideRenderCord[2].vertex = new Vector3(0f, waterHeight, 1f);
				SideRenderCord[3].vertex = new Vector3(0f, waterHeight, 0f);
				SideRenderCord[0].uv = textureCord1;
				SideRenderCord[1].uv = textureCord1 + new Vector2(0.0625f, 0f);
				SideRenderCord[2].uv = textureCord1 + new Vector2(0.0625f, 0.0625f);
				SideRenderCord[3].uv = textureCord1 + new Vector2(0f, 0.0625f);
				Vector4 tangent1 = new Vector4(0.7f, 0f, 0.7f, -1f);
				for (int i = 0; i < 4; i++) 
				{
					SideRenderCord[i].tangent = tangent1;
					SideRenderCord[i].color = new Color(1, 1, 1);
				}
				SideRenderTriangles[0] = 0 + vertCount1;
				SideRenderTriangles[1] = 1 + vertCount1;
				SideRenderTriangles[2] = 2 + vertCount1;
				SideRenderTriangles[3] = 2 + vertCount1;
				SideRenderTriangles[4] = 3 + vertCount1;
				SideRenderTriangles[5] = 0 + vertCount1;
				renderCords.renderCords.AddRange(SideRenderCord);
				renderCords.triangles.AddRange(SideRenderTriangles);
			}
			// Same recipe for the quad on the plane z = 0.
			if (neighbours.nZ.isTransparent() && !(neighbours.nZ is BlockWater) && !(neighbours.nZ is BlockWaterFlowing))
			{
				BlockRenderCords.RenderCord[] SideRenderCord = new BlockRenderCords.RenderCord[4];
				int[] SideRenderTriangles = new int[6];
				Vector2 textureCord1 = new Vector2(0f, 0f);
				int vertCount1 = renderCords.renderCords.Count;
				SideRenderCord[0].vertex = new Vector3(1f, flowing ? waterHeight - 1f : 0f, 0f);
				SideRenderCord[1].vertex = new Vector3(0f, flowing ? waterHeight - 1f : 0f, 0f);
				SideRenderCord[2].vertex = new Vector3(0f, waterHeight, 0f);
				SideRenderCord[3].vertex = new Vector3(1f, waterHeight, 0f);
				SideRenderCord[0].uv = textureCord1;
				SideRenderCord[1].uv = textureCord1 + new Vector2(0.0625f, 0f);
				SideRenderCord[2].uv = textureCord1 + new Vector2(0.0625f, 0.0625f);
				SideRenderCord[3].uv = textureCord1 + new Vector2(0f, 0.0625f);
				Vector4 tangent1 = new Vector4(0.7f, 0f, 0.7f, -1f);
				for (int i = 0; i < 4; i++) 
				{
					SideRenderCord[i].tangent = tangent1;
					SideRenderCord[i].color = new Color(1, 1, 1);
				}
				SideRenderTriangles[0] = 0 + vertCount1;
				SideRenderTriangles[1] = 1 + vertCount1;
				SideRenderTriangles[2] = 2 + vertCount1;
				SideRenderTriangles[3] = 2 + vertCount1;
				SideRenderTriangles[4] = 3 + vertCount1;
				SideRenderTriangles[5] = 0 + vertCount1;
				renderCords.renderCords.AddRange(SideRenderCord);
				renderCords.triangles.AddRange(SideRenderTriangles);
			}
			
			// Holds the top quad and zero to four sides, at 4 vertices and 6 indices per quad. For
			// example, one open side gives 8 vertices and 12 indices.
			return renderCords;
		}

		public override string getName() {
			return "Water";
		}
	}
}
