/*
 * Generates cube mesh data for opaque blocks, where each face samples one tile of a 16-by-16
 * atlas. Subclass constructors fill the six tile coordinates through the setUV methods, and
 * renderBlock turns them into one quad per visible face inside a fresh BlockRenderCords. The top
 * quad is always emitted; each other face is emitted only when the neighbour across it is
 * transparent. Vertex colours darken corners that sit next to opaque neighbours. The model
 * reference is never read or assigned, so these blocks rely on the returned geometry alone.
 */
namespace Timber_and_Stone.Blocks {
	using System.Collections.Generic;
	using UnityEngine;

	public abstract class SimpleSolidBlock : BlockProperties {
		/// <summary>
		/// These hold tile coordinates, not UVs, indexed 0 top, 1 north, 2 east, 3 south, 4 west
		/// and 5 bottom by the setters below; renderBlock divides them by 16. Entries never set
		/// stay at (0, 0).
		/// </summary>
		private Vector2[] uvCords = new Vector2[6];

		public SimpleSolidBlock(
			ushort id
		) : base(
			id
		) { }

		/// <summary>
		/// Example: setUVAll(new Vector2(7, 0)) makes every face span UV (0.4375, 0) to (0.5,
		/// 0.0625).
		/// </summary>
		public void setUVAll(Vector2 uv) {
			for(int i = 0; i < 6; i++) {
				this.uvCords[i] = uv;
			}
		}

		public void setUVTop(Vector2 uv) {
			this.uvCords[0] = uv;
		}

		public void setUVNorth(Vector2 uv) {
			this.uvCords[1] = uv;
		}

		public void setUVEast(Vector2 uv) {
			this.uvCords[2] = uv;
		}

		public void setUVSouth(Vector2 uv) {
			this.uvCords[3] = uv;
		}

		public void setUVWest(Vector2 uv) {
			this.uvCords[4] = uv;
		}

		public void setUVBottom(Vector2 uv) {
			this.uvCords[5] = uv;
		}

		/// <summary>
		/// The face neighbours pY, pX, pZ, nY, nX and nZ are always dereferenced, so all six must
		/// be non-null. The edge and corner neighbours are read only for faces that get drawn.
		/// </summary>
		public override BlockRenderCords renderBlock(
			IBlockNeighbours neighbours,
			ref Transform model
		) {
			// A new object is created on each call, and each face below appends to its lists.
			BlockRenderCords toReturn 
				= new BlockRenderCords();

			BlockRenderCords.RenderCord[] cords 
				= new BlockRenderCords.RenderCord[4];
			int[] triangles 
				= new int[6];

			// Top
			Vector2 uv = this.uvCords[0]/16;
			// iBase is the vertex count before this face, so the face's indices point at the four
			// vertices appended next; for the top face it is 0.
			int iBase = toReturn.renderCords.Count;
			// When something opaque sits on top, the quad is still emitted, but it uses fixed
			// atlas tile (2, 6) instead of the block's top tile, plus a flat 0.2 grey.
			if(!neighbours.pY.isTransparent()) {
				uv = new Vector2(
					(float)2/16,
					(float)6/16
				);
			}

			cords[0].vertex = new Vector3(0, 1, 0);
			cords[1].vertex = new Vector3(0, 1, 1);
			cords[2].vertex = new Vector3(1, 1, 1);
			cords[3].vertex = new Vector3(1, 1, 0);

			cords[0].uv = uv;
			cords[1].uv = uv + new Vector2(0, (float)1/16);
			cords[2].uv = uv + new Vector2((float)1/16, (float)1/16);
			cords[3].uv = uv + new Vector2((float)1/16, 0);

			// Corner shading: each opaque edge neighbour subtracts 0.2 from the two corners on
			// that edge, and each opaque diagonal neighbour subtracts 0.2 from its one corner.
			// Example: with nXpY, pYnZ and nXpYnZ all opaque, corner a at (0, 1, 0) gets 1.0 - 0.6
			// = 0.4, the lowest value possible.
			if (
				neighbours.pY.isTransparent()
			) {
				float a = 1.0f;
				float b = 1.0f;
				float c = 1.0f;
				float d = 1.0f;
				if (!neighbours.nXpY.isTransparent()) {
					a -= 0.2f;
					b -= 0.2f;
				}
				if (!neighbours.pXpY.isTransparent()) {
					c -= 0.2f;
					d -= 0.2f;
				}
				if (!neighbours.pYpZ.isTransparent()) {
					b -= 0.2f;
					c -= 0.2f;
				}
				if (!neighbours.pYnZ.isTransparent()) {
					a -= 0.2f;
					d -= 0.2f;
				}
				if (!neighbours.nXpYnZ.isTransparent()) {
					a -= 0.2f;
				}
				if (!neighbours.nXpYpZ.isTransparent()) {
					b -= 0.2f;
				}
				if (!neighbours.pXpYpZ.isTransparent()) {
					c -= 0.2f;
				}
				if (!neighbours.pXpYnZ.isTransparent()) {
					d -= 0.2f;
				}
				// Colours a to d follow vertex order 0 to 3, so swapping them here would shade the
				// wrong corners.
				cords[0].color = new Color(a, a, a);
				cords[1].color = new Color(b, b, b);
				cords[2].color = new Color(c, c, c);
				cords[3].color = new Color(d, d, d);
			} else {
				// For a covered top, every corner gets the same 0.2, and no neighbour beyond pY is
				// read.
				cords[0].color = new Color(0.2f, 0.2f, 0.2f);
				cords[1].color = new Color(0.2f, 0.2f, 0.2f);
				cords[2].color = new Color(0.2f, 0.2f, 0.2f);
				cords[3].color = new Color(0.2f, 0.2f, 0.2f);
			}

			// The same tangent goes to every vertex of every face, whatever the face's direction.
			Vector4 tangent = new Vector4(
				0.7f,
				0.0f,
				0.7f,
				-1.0f
			);
			for(int i = 0; i < 4; i++) {
				cords[i].tangent = tangent;
			}

			// Two triangles, 0-1-2 and 2-3-0, split the quad along its 0-2 diagonal; every face
			// uses this same pattern and winding.
			triangles[0] = 0 + iBase;
			triangles[1] = 1 + iBase;
			triangles[2] = 2 + iBase;
			triangles[3] = 2 + iBase;
			triangles[4] = 3 + iBase;
			triangles[5] = 0 + iBase;

			toReturn.renderCords.AddRange(cords);
			toReturn.triangles.AddRange(triangles);
			// End Top

			// pX
			if(neighbours.pX.isTransparent()) {
				// This face is drawn only when the +X neighbour is transparent, and it samples the
				// east tile, index 2.
				BlockRenderCords.RenderCord[] cordsLocal 
					= new BlockRenderCords.RenderCord[4];
				int[] trianglesLocal 
					= new int[6];


				uv = this.uvCords[2]/16;
				iBase = toReturn.renderCords.Count;
				// Vertices are in unit-cube local space from 0 to 1, and this face lies on the
				// plane x = 1.
				cordsLocal[0].vertex = new Vector3(1, 0, 1);
				cordsLocal[1].vertex = new Vector3(1, 0, 0);
				cordsLocal[2].vertex = new Vector3(1, 1, 0);
				cordsLocal[3].vertex = new Vector3(1, 1, 1);

				// The U offset runs opposite to the vertex order, so vertex 0 takes the tile's
				// right edge and vertex 1 takes its origin.
				cordsLocal[0].uv = uv + new Vector2((float)1/16, 0);
				cordsLocal[1].uv = uv;
				cordsLocal[2].uv = uv + new Vector2(0, (float)1/16);
				cordsLocal[3].uv = uv + new Vector2((float)1/16, (float)1/16);

				// Side faces start at 0.95 instead of 1.0, so a fully darkened side corner reaches
				// 0.95 - 0.6 = 0.35.
				float a = 0.95f;
				float b = 0.95f;
				float c = 0.95f;
				float d = 0.95f;
				// The same rule as the top applies: pXnY and pXpY darken the bottom and top corner
				// pairs, while pXnZ and pXpZ darken the two vertical edges.
				if (!neighbours.pXnY.isTransparent()) {
					a -= 0.2f;
					b -= 0.2f;
				}
				if (!neighbours.pXpY.isTransparent()) {
					c -= 0.2f;
					d -= 0.2f;
				}
				if (!neighbours.pXnZ.isTransparent()) {
					b -= 0.2f;
					c -= 0.2f;
				}
				if (!neighbours.pXpZ.isTransparent()) {
					a -= 0.2f;
					d -= 0.2f;
				}
				if (!neighbours.pXnYpZ.isTransparent()) {
					a -= 0.2f;
				}
				if (!neighbours.pXnYnZ.isTransparent()) {
					b -= 0.2f;
				}
				if (!neighbours.pXpYnZ.isTransparent()) {
					c -= 0.2f;
				}
				if (!neighbours.pXpYpZ.isTransparent()) {
					d -= 0.2f;
				}
				cordsLocal[0].color = new Color(a, a, a);
				cordsLocal[1].color = new Color(b, b, b);
				cordsLocal[2].color = new Color(c, c, c);
				cordsLocal[3].color = new Color(d, d, d);

				tangent = new Vector4(
					0.7f,
					0.0f,
					0.7f,
					-1.0f
				);
				for(int i = 0; i < 4; i++) {
					cordsLocal[i].tangent = tangent;
				}

				trianglesLocal[0] = 0 + iBase;
				trianglesLocal[1] = 1 + iBase;
				trianglesLocal[2] = 2 + iBase;
				trianglesLocal[3] = 2 + iBase;
				trianglesLocal[4] = 3 + iBase;
				trianglesLocal[5] = 0 + iBase;

				toReturn.renderCords.AddRange(cordsLocal);
				toReturn.triangles.AddRange(trianglesLocal);
			}
			// End pX
			
			// pZ
			if(neighbours.pZ.isTransparent()) {
				// The +Z face samples the north tile, index 1.
				BlockRenderCords.RenderCord[] cordsLocal 
					= new BlockRenderCords.RenderCord[4];
				int[] trianglesLocal 
					= new int[6];


				uv = this.uvCords[1]/16;
				iBase = toReturn.renderCords.Count;
				cordsLocal[0].vertex = new Vector3(0, 0, 1);
				cordsLocal[1].vertex = new Vector3(1, 0, 1);
				cordsLocal[2].vertex = new Vector3(1, 1, 1);
				cordsLocal[3].vertex = new Vector3(0, 1, 1);

				cordsLocal[0].uv = uv + new Vector2((float)1/16, 0);
				cordsLocal[1].uv = uv;
				cordsLocal[2].uv = uv + new Vector2(0, (float)1/16);
				cordsLocal[3].uv = uv + new Vector2((float)1/16, (float)1/16);

				float a = 0.95f;
				float b = 0.95f;
				float c = 0.95f;
				float d = 0.95f;
				// nYpZ and pYpZ darken the bottom and top corner pairs of this face, while pXpZ
				// and nXpZ darken its right and left pairs.
				if (!neighbours.nYpZ.isTransparent()) {
					a -= 0.2f;
					b -= 0.2f;
				}

				if (!neighbours.pYpZ.isTransparent()) {
					c -= 0.2f;
					d -= 0.2f;
				}

				if (!neighbours.pXpZ.isTransparent()) {
					b -= 0.2f;
					c -= 0.2f;
				}

				if (!neighbours.nXpZ.isTransparent()) {
					a -= 0.2f;
					d -= 0.2f;
				}

				if (!neighbours.nXnYpZ.isTransparent()) {
					a -= 0.2f;
				}

				if (!neighbours.pXnYpZ.isTransparent()) {
					b -= 0.2f;
				}

				if (!neighbours.pXpYpZ.isTransparent()) {
					c -= 0.2f;
				}

				if (!neighbours.nXpYpZ.isTransparent()) {
					d -= 0.2f;
				}

				cordsLocal[0].color = new Color(a, a, a);
				cordsLocal[1].color = new Color(b, b, b);
				cordsLocal[2].color = new Color(c, c, c);
				cordsLocal[3].color = new Color(d, d, d);

				tangent = new Vector4(
					0.7f,
					0.0f,
					0.7f,
					-1.0f
				);
				for(int i = 0; i < 4; i++) {
					cordsLocal[i].tangent = tangent;
				}

				trianglesLocal[0] = 0 + iBase;
				trianglesLocal[1] = 1 + iBase;
				trianglesLocal[2] = 2 + iBase;
				trianglesLocal[3] = 2 + iBase;
				trianglesLocal[4] = 3 + iBase;
				trianglesLocal[5] = 0 + iBase;

				toReturn.renderCords.AddRange(cordsLocal);
				toReturn.triangles.AddRange(trianglesLocal);
			}
			// End pZ

			// nY
			if(neighbours.nY.isTransparent()) {
				// The bottom face samples tile index 5 and, like the top, starts its corners at
				// 1.0.
				BlockRenderCords.RenderCord[] cordsLocal 
					= new BlockRenderCords.RenderCord[4];
				int[] trianglesLocal 
					= new int[6];


				uv = this.uvCords[5]/16;
				// iBase equals the number of vertices already added, for example 8 if the top and
				// +X faces were emitted but +Z was not.
				iBase = toReturn.renderCords.Count;
				cordsLocal[0].vertex = new Vector3(0, 0, 1);
				cordsLocal[1].vertex = new Vector3(0, 0, 0);
				cordsLocal[2].vertex = new Vector3(1, 0, 0);
				cordsLocal[3].vertex = new Vector3(1, 0, 1);

				cordsLocal[0].uv = uv + new Vector2(0, (float)1/16);
				cordsLocal[1].uv = uv;
				cordsLocal[2].uv = uv + new Vector2((float)1/16, 0);
				cordsLocal[3].uv = uv + new Vector2((float)1/16, (float)1/16);

				float a = 1.0f;
				float b = 1.0f;
				float c = 1.0f;
				float d = 1.0f;
				// Corner d at (1, 0, 1) collects pXnY, nYpZ and pXnYpZ, which mirrors the top-face
				// rules on the y = 0 plane.
				if (!neighbours.nXnY.isTransparent()) {
					a -= 0.2f;
					b -= 0.2f;
				}

				if (!neighbours.pXnY.isTransparent()) {
					c -= 0.2f;
					d -= 0.2f;
				}

				if (!neighbours.nYnZ.isTransparent()) {
					b -= 0.2f;
					c -= 0.2f;
				}

				if (!neighbours.nYpZ.isTransparent()) {
					a -= 0.2f;
					d -= 0.2f;
				}

				if (!neighbours.nXnYpZ.isTransparent()) {
					a -= 0.2f;
				}

				if (!neighbours.nXnYnZ.isTransparent()) {
					b -= 0.2f;
				}

				if (!neighbours.pXnYnZ.isTransparent()) {
					c -= 0.2f;
				}

				if (!neighbours.pXnYpZ.isTransparent()) {
					d -= 0.2f;
				}

				cordsLocal[0].color = new Color(a, a, a);
				cordsLocal[1].color = new Color(b, b, b);
				cordsLocal[2].color = new Color(c, c, c);
				cordsLocal[3].color = new Color(d, d, d);

				tangent = new Vector4(
					0.7f,
					0.0f,
					0.7f,
					-1.0f
				);
				for(int i = 0; i < 4; i++) {
					cordsLocal[i].tangent = tangent;
				}

				trianglesLocal[0] = 0 + iBase;
				trianglesLocal[1] = 1 + iBase;
				trianglesLocal[2] = 2 + iBase;
				trianglesLocal[3] = 2 + iBase;
				trianglesLocal[4] = 3 + iBase;
				trianglesLocal[5] = 0 + iBase;

				toReturn.renderCords.AddRange(cordsLocal);
				toReturn.triangles.AddRange(trianglesLocal);
			}
			// End nY

			// nX
			if(neighbours.nX.isTransparent()) {
				// The -X face samples the west tile, index 4.
				BlockRenderCords.RenderCord[] cordsLocal 
					= new BlockRenderCords.RenderCord[4];
				int[] trianglesLocal 
					= new int[6];


				uv = this.uvCords[4]/16;
				iBase = toReturn.renderCords.Count;
				cordsLocal[0].vertex = new Vector3(0, 0, 0);
				cordsLocal[1].vertex = new Vector3(0, 0, 1);
				cordsLocal[2].vertex = new Vector3(0, 1, 1);
				cordsLocal[3].vertex = new Vector3(0, 1, 0);

				cordsLocal[0].uv = uv + new Vector2((float)1/16, 0);
				cordsLocal[1].uv = uv;
				cordsLocal[2].uv = uv + new Vector2(0, (float)1/16);
				cordsLocal[3].uv = uv + new Vector2((float)1/16, (float)1/16);

				float a = 0.95f;
				float b = 0.95f;
				float c = 0.95f;
				float d = 0.95f;
				if (!neighbours.nXnY.isTransparent()) {
					a -= 0.2f;
					b -= 0.2f;
				}
				if (!neighbours.nXpY.isTransparent()) {
					c -= 0.2f;
					d -= 0.2f;
				}
				if (!neighbours.nXpZ.isTransparent()) {
					b -= 0.2f;
					c -= 0.2f;
				}
				if (!neighbours.nXnZ.isTransparent()) {
					a -= 0.2f;
					d -= 0.2f;
				}

				if (!neighbours.nXnYnZ.isTransparent()) {
					a -= 0.2f;
				}

				if (!neighbours.nXnYpZ.isTransparent()) {
					b -= 0.2f;
				}

				if (!neighbours.nXpYpZ.isTransparent()) {
					c -= 0.2f;
				}

				if (!neighbours.nXpYnZ.isTransparent()) {
					d -= 0.2f;
				}

				cordsLocal[0].color = new Color(a, a, a);
				cordsLocal[1].color = new Color(b, b, b);
				cordsLocal[2].color = new Color(c, c, c);
				cordsLocal[3].color = new Color(d, d, d);

				tangent = new Vector4(
					0.7f,
					0.0f,
					0.7f,
					-1.0f
				);
				for(int i = 0; i < 4; i++) {
					cordsLocal[i].tangent = tangent;
				}

				trianglesLocal[0] = 0 + iBase;
				trianglesLocal[1] = 1 + iBase;
				trianglesLocal[2] = 2 + iBase;
				trianglesLocal[3] = 2 + iBase;
				trianglesLocal[4] = 3 + iBase;
				trianglesLocal[5] = 0 + iBase;

				toReturn.renderCords.AddRange(cordsLocal);
				toReturn.triangles.AddRange(trianglesLocal);
			}
			// End nX

			// nZ
			if(neighbours.nZ.isTransparent()) {
				// The -Z face samples the south tile, index 3. With all five optional faces drawn,
				// the result holds 24 vertices and 36 indices.
				BlockRenderCords.RenderCord[] cordsLocal 
					= new BlockRenderCords.RenderCord[4];
				int[] trianglesLocal 
					= new int[6];


				uv = this.uvCords[3]/16;
				iBase = toReturn.renderCords.Count;
				cordsLocal[0].vertex = new Vector3(1, 0, 0);
				cordsLocal[1].vertex = new Vector3(0, 0, 0);
				cordsLocal[2].vertex = new Vector3(0, 1, 0);
				cordsLocal[3].vertex = new Vector3(1, 1, 0);

				cordsLocal[0].uv = uv + new Vector2((float)1/16, 0);
				cordsLocal[1].uv = uv;
				cordsLocal[2].uv = uv + new Vector2(0, (float)1/16);
				cordsLocal[3].uv = uv + new Vector2((float)1/16, (float)1/16);

				float a = 0.95f;
				float b = 0.95f;
				float c = 0.95f;
				float d = 0.95f;
				if (!neighbours.nYnZ.isTransparent()) {
					a -= 0.2f;
					b -= 0.2f;
				}
				if (!neighbours.pYnZ.isTransparent()) {
					c -= 0.2f;
					d -= 0.2f;
				}
				if (!neighbours.nXnZ.isTransparent()) {
					b -= 0.2f;
					c -= 0.2f;
				}
				if (!neighbours.pXnZ.isTransparent()) {
					a -= 0.2f;
					d -= 0.2f;
				}

				if (!neighbours.pXnYnZ.isTransparent()) {
					a -= 0.2f;
				}

				if (!neighbours.nXnYnZ.isTransparent()) {
					b -= 0.2f;
				}

				if (!neighbours.nXpYnZ.isTransparent()) {
					c -= 0.2f;
				}

				if (!neighbours.pXpYnZ.isTransparent()) {
					d -= 0.2f;
				}

				cordsLocal[0].color = new Color(a, a, a);
				cordsLocal[1].color = new Color(b, b, b);
				cordsLocal[2].color = new Color(c, c, c);
				cordsLocal[3].color = new Color(d, d, d);

				tangent = new Vector4(
					0.7f,
					0.0f,
					0.7f,
					-1.0f
				);
				for(int i = 0; i < 4; i++) {
					cordsLocal[i].tangent = tangent;
				}

				trianglesLocal[0] = 0 + iBase;
				trianglesLocal[1] = 1 + iBase;
				trianglesLocal[2] = 2 + iBase;
				trianglesLocal[3] = 2 + iBase;
				trianglesLocal[4] = 3 + iBase;
				trianglesLocal[5] = 0 + iBase;

				toReturn.renderCords.AddRange(cordsLocal);
				toReturn.triangles.AddRange(trianglesLocal);
			}

			// The top quad is always present, so the result is never empty.
			return toReturn;
		}

		/// <summary>
		/// Only walkability is overridden here. isTransparent keeps the base false, which is what
		/// hides the faces between two solid blocks.
		/// </summary>
		public override bool canUnitWalkOn() {
			return true;
		}
	}
}
