/*
 * Decides what lies under the mouse for a DirectX 9 rendering engine: a screen-space triangle, a
 * 3D mesh in a chain, or a 3D pie slice. The 2D test walks screen-space triangle lists across
 * several vertex layouts and index widths, rejects each triangle by its bounding box and passes
 * the rest to CheckIfPointIsInsideTriangle, stopping at the first hit. The mesh test casts a pick
 * ray at every triangle of each mesh linked through Next, maps each mesh's nearest hit through
 * m_worldTransformMatrice and measures it from m_eyePosition, so the current values of both fields
 * decide the result. The pie-slice test casts the ray at one slice, skips faces by a normal test,
 * shifts the ray for exploded slices and returns the nearest distance.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.RenderingEngine9
{
    /// <summary>
    /// RenderingEngine for LanneRen.
    /// </summary>
    [Description("DirectX9 Rendering engine for LanneRen.")]
    internal partial class RenderingEngine9 : RenderingEngineBase
	{
		/// <summary>
		/// World transform matrice.
		/// </summary>
		[NonSerialized]
        SharpDX.Matrix m_worldTransformMatrice;

		/// <summary>
		/// Tests a screen point against the triangles of 2D draw data and returns true for the
		/// first triangle that CheckIfPointIsInsideTriangle accepts with the given tolerance.
		/// triangleHitIndex is set to that triangle's position in the list, or stays -1 on false.
		/// </summary>
		public override bool IsMouseOverTriangleDrawData(
			DrawData data,
			float x,
			float y,
			float tolerance,
			//	Returns the triangle index if mouse is over it.
			out int triangleHitIndex) 
		{
			// Set before any early return, so every false result leaves -1.
			triangleHitIndex = -1;

			// Only x is checked here; a NaN x ends the test with no hit.
			if (float.IsNaN(x)) 
				return false;

			// Null or data of a type other than DrawDataDirectX gives no hit.
			var drawData = data as DrawDataDirectX;
			if (drawData == null) 
				return false;

			// The three corner points and the test point are built once with Z fixed at 0 and
			// reused for every triangle. Only X and Y are overwritten, which keeps the test purely
			// 2D.
			var p1 = new SharpDX.Vector3 {
				Z = 0,
			};
			var p2 = new SharpDX.Vector3 {
				Z = 0,
			};
			var p3 = new SharpDX.Vector3 {
				Z = 0,
			};
			
			var t = new SharpDX.Vector3 { 
				X = x, Y = y, Z = 0,
			};

			// Only the two triangle-list types are tested; any other type falls through to return
			// false.
			switch (drawData.Type) 
			{
				case DrawDataType.TriangleListPrimitives:
					// Vertex arrays are tried in the order PrimitiveVertices,
					// FastPrimitiveVertices, FastPalettedPrimitiveVertices. An array that is null
					// or has fewer than three entries passes to the next, so PrimitiveVertices of
					// length 2 with a filled FastPrimitiveVertices tests the latter. Within each
					// array Indices32 wins over Indices16, and with neither the vertices are read
					// in consecutive threes.
					if (drawData.PrimitiveVertices != null && drawData.PrimitiveVertices.Length >= 3) 
					{
						//
						// PrimitiveVertices in use.
						//
						if (drawData.Indices32 != null) 
						{
							//
							// 32bit indices.
							//
							var indices = drawData.Indices32;
							var verts = drawData.PrimitiveVertices;
							var max = indices.Length;
							// Each group of three index entries names one triangle, so the index
							// count is expected to be a multiple of three.
							for (int i = 0; i < max; i+=3) 
							{
								// Quick rejection: the triangle is skipped when the point lies
								// strictly left of, right of, above or below all three corners,
								// that is, outside its bounding box. With corners at x 10, 20 and
								// 30 and the point at x 5, the first clause holds and the triangle
								// is skipped. Tolerance is not applied here, so it only matters
								// for points already inside the box.
								if (
									x < verts[indices[i]].X && x < verts[indices[i + 1]].X && x < verts[indices[i + 2]].X ||
									verts[indices[i]].X < x && verts[indices[i + 1]].X < x && verts[indices[i + 2]].X < x ||
									y < verts[indices[i]].Y && y < verts[indices[i + 1]].Y && y < verts[indices[i + 2]].Y ||
									verts[indices[i]].Y < y && verts[indices[i + 1]].Y < y && verts[indices[i + 2]].Y < y) 
								{
									continue;
								}
								// Only X and Y are copied; Z stays 0 from construction.
								p1.X = verts[indices[i]].X;
								p1.Y = verts[indices[i]].Y;
								p2.X = verts[indices[i + 1]].X;
								p2.Y = verts[indices[i + 1]].Y;
								p3.X = verts[indices[i + 2]].X;
								p3.Y = verts[indices[i + 2]].Y;
								// The tolerance is passed through unchanged to the exact triangle
								// test.
								if (CheckIfPointIsInsideTriangle(p1,p2,p3,t,tolerance)) 
								{
									// The triangle number is the position in the list divided by
									// three: i = 9 gives triangle 3. For indexed data this counts
									// triples in the index list, not vertices.
									triangleHitIndex = i/3;
									// The first triangle that passes wins; later triangles are not
									// examined even if they also contain the point.
									return true;
								}
							}
						} 
						else if (drawData.Indices16 != null) 
						{
							//
							// 16bit indices.
							//
							var indices = drawData.Indices16;
							var verts = drawData.PrimitiveVertices;
							var max = indices.Length;
							// Same test as the 32-bit branch, reading the corners through 16-bit
							// index entries.
							for (int i = 0; i < max; i+=3) 
							{
								if (
									x < verts[indices[i]].X && x < verts[indices[i + 1]].X && x < verts[indices[i + 2]].X ||
									verts[indices[i]].X < x && verts[indices[i + 1]].X < x && verts[indices[i + 2]].X < x ||
									y < verts[indices[i]].Y && y < verts[indices[i + 1]].Y && y < verts[indices[i + 2]].Y ||
									verts[indices[i]].Y < y && verts[indices[i + 1]].Y < y && verts[indices[i + 2]].Y < y) 
								{
									continue;
								}
								p1.X = verts[indices[i]].X;
								p1.Y = verts[indices[i]].Y;
								p2.X = verts[indices[i + 1]].X;
								p2.Y = verts[indices[i + 1]].Y;
								p3.X = verts[indices[i + 2]].X;
								p3.Y = verts[indices[i + 2]].Y;
								if (CheckIfPointIsInsideTriangle(p1,p2,p3,t,tolerance)) 
								{
									triangleHitIndex = i/3;
									return true;
								}
							}
						} 
						else 
						{
							//
							// No indices.
							//
							var verts = drawData.PrimitiveVertices;
							var max = drawData.PrimitiveVertices.Length;
							// Without indices, vertices i, i+1 and i+2 form triangle i/3 directly,
							// so vertex 6 starts triangle 2.
							for (int i = 0; i < max; i+=3) 
							{
								if (
									x < verts[i].X && x < verts[i + 1].X && x < verts[i + 2].X ||
									verts[i].X < x && verts[i + 1].X < x && verts[i + 2].X < x ||
									y < verts[i].Y && y < verts[i + 1].Y && y < verts[i + 2].Y ||
									verts[i].Y < y && verts[i + 1].Y < y && verts[i + 2].Y < y) 
								{
									continue;
								}
								p1.X = verts[i].X;
								p1.Y = verts[i].Y;
								p2.X = verts[i + 1].X;
								p2.Y = verts[i + 1].Y;
								p3.X = verts[i + 2].X;
								p3.Y = verts[i + 2].Y;
								if (CheckIfPointIsInsideTriangle(p1,p2,p3,t,tolerance)) 
								{
									triangleHitIndex = i/3;
									return true;
								}
							}
						}
					} 
					else if (drawData.FastPrimitiveVertices != null && drawData.FastPrimitiveVertices.Length >= 3) 
					{
						//
						// FastPrimitiveVertices in use.
						//
						var verts = drawData.FastPrimitiveVertices;
						if (drawData.Indices32 != null) 
						{
							//
							// 32bit indices.
							//
							var indices = drawData.Indices32;
							var max = drawData.Indices32.Length;
							for (int i = 0; i < max; i+=3) 
							{
								if (
									x < verts[indices[i]].X && x < verts[indices[i + 1]].X && x < verts[indices[i + 2]].X ||
									verts[indices[i]].X < x && verts[indices[i + 1]].X < x && verts[indices[i + 2]].X < x ||
									y < verts[indices[i]].Y && y < verts[indices[i + 1]].Y && y < verts[indices[i + 2]].Y ||
									verts[indices[i]].Y < y && verts[indices[i + 1]].Y < y && verts[indices[i + 2]].Y < y) 
								{
									continue;
								}
								p1.X = verts[indices[i]].X;
								p1.Y = verts[indices[i]].Y;
								p2.X = verts[indices[i + 1]].X;
								p2.Y = verts[indices[i + 1]].Y;
								p3.X = verts[indices[i + 2]].X;
								p3.Y = verts[indices[i + 2]].Y;
								if (CheckIfPointIsInsideTriangle(p1,p2,p3,t,tolerance)) 
								{
									triangleHitIndex = i/3;
									return true;
								}
							}
						} 
						else if (drawData.Indices16 != null) 
						{
							//
							// 16bit indices.
							//
							var indices = drawData.Indices16;
							var max = drawData.Indices16.Length;
							for (int i = 0; i < max; i+=3) 
							{
								if (
									x < verts[indices[i]].X && x < verts[indices[i + 1]].X && x < verts[indices[i + 2]].X ||
									verts[indices[i]].X < x && verts[indices[i + 1]].X < x && verts[indices[i + 2]].X < x ||
									y < verts[indices[i]].Y && y < verts[indices[i + 1]].Y && y < verts[indices[i + 2]].Y ||
									verts[indices[i]].Y < y && verts[indices[i + 1]].Y < y && verts[indices[i + 2]].Y < y) 
								{
									continue;
								}
								p1.X = verts[indices[i]].X;
								p1.Y = verts[indices[i]].Y;
								p2.X = verts[indices[i + 1]].X;
								p2.Y = verts[indices[i + 1]].Y;
								p3.X = verts[indices[i + 2]].X;
								p3.Y = verts[indices[i + 2]].Y;
								if (CheckIfPointIsInsideTriangle(p1,p2,p3,t,tolerance)) 
								{
									triangleHitIndex = i/3;
									return true;
								}
							}
						} 
						else 
						{
							//
							// No indices.
							//
							var max = drawData.FastPrimitiveVertices.Length;
							for (int i = 0; i < max; i+=3) 
							{
								if (
									x < verts[i].X && x < verts[i + 1].X && x < verts[i + 2].X ||
									verts[i].X < x && verts[i + 1].X < x && verts[i + 2].X < x ||
									y < verts[i].Y && y < verts[i + 1].Y && y < verts[i + 2].Y ||
									verts[i].Y < y && verts[i + 1].Y < y && verts[i + 2].Y < y) 
								{
									continue;
								}
								p1.X = verts[i].X;
								p1.Y = verts[i].Y;
								p2.X = verts[i + 1].X;
								p2.Y = verts[i + 1].Y;
								p3.X = verts[i + 2].X;
								p3.Y = verts[i + 2].Y;
								if (CheckIfPointIsInsideTriangle(p1,p2,p3,t,tolerance)) 
								{
									triangleHitIndex = i/3;
									return true;
								}
							}
						}
					}
					else if (drawData.FastPalettedPrimitiveVertices != null && drawData.FastPalettedPrimitiveVertices.Length >= 3) 
					{
						//
						// FastPalettedPrimitiveVertices in use.
						//
						var verts = drawData.FastPalettedPrimitiveVertices;
						// The paletted layout is the last array tried; if it too is null or short,
						// the case ends with no hit.
						if (drawData.Indices32 != null) 
						{
							//
							// 32bit indices.
							//
							var indices = drawData.Indices32;
							var max = drawData.Indices32.Length;
							for (int i = 0; i < max; i+=3) 
							{
								if (
									x < verts[indices[i]].X && x < verts[indices[i + 1]].X && x < verts[indices[i + 2]].X ||
									verts[indices[i]].X < x && verts[indices[i + 1]].X < x && verts[indices[i + 2]].X < x ||
									y < verts[indices[i]].Y && y < verts[indices[i + 1]].Y && y < verts[indices[i + 2]].Y ||
									verts[indices[i]].Y < y && verts[indices[i + 1]].Y < y && verts[indices[i + 2]].Y < y) 
								{
									continue;
								}
								p1.X = verts[indices[i]].X;
								p1.Y = verts[indices[i]].Y;
								p2.X = verts[indices[i + 1]].X;
								p2.Y = verts[indices[i + 1]].Y;
								p3.X = verts[indices[i + 2]].X;
								p3.Y = verts[indices[i + 2]].Y;
								if (CheckIfPointIsInsideTriangle(p1,p2,p3,t,tolerance)) 
								{
									triangleHitIndex = i/3;
									return true;
								}
							}
						} 
						else if (drawData.Indices16 != null) 
						{
							//
							// 16bit indices.
							//
							var indices = drawData.Indices16;
							var max = drawData.Indices16.Length;
							for (int i = 0; i < max; i+=3) 
							{
								if (
									x < verts[indices[i]].X && x < verts[indices[i + 1]].X && x < verts[indices[i + 2]].X ||
									verts[indices[i]].X < x && verts[indices[i + 1]].X < x && verts[indices[i + 2]].X < x ||
									y < verts[indices[i]].Y && y < verts[indices[i + 1]].Y && y < verts[indices[i + 2]].Y ||
									verts[indices[i]].Y < y && verts[indices[i + 1]].Y < y && verts[indices[i + 2]].Y < y) 
								{
									continue;
								}
								p1.X = verts[indices[i]].X;
								p1.Y = verts[indices[i]].Y;
								p2.X = verts[indices[i + 1]].X;
								p2.Y = verts[indices[i + 1]].Y;
								p3.X = verts[indices[i + 2]].X;
								p3.Y = verts[indices[i + 2]].Y;
								if (CheckIfPointIsInsideTriangle(p1,p2,p3,t,tolerance)) 
								{
									triangleHitIndex = i/3;
									return true;
								}
							}
						} 
						else 
						{
							//
							// No indices.
							//
							var max = verts.Length;
							for (int i = 0; i < max; i+=3) 
							{
								if (
									x < verts[i].X && x < verts[i + 1].X && x < verts[i + 2].X ||
									verts[i].X < x && verts[i + 1].X < x && verts[i + 2].X < x ||
									y < verts[i].Y && y < verts[i + 1].Y && y < verts[i + 2].Y ||
									verts[i].Y < y && verts[i + 1].Y < y && verts[i + 2].Y < y) 
								{
									continue;
								}
								p1.X = verts[i].X;
								p1.Y = verts[i].Y;
								p2.X = verts[i + 1].X;
								p2.Y = verts[i + 1].Y;
								p3.X = verts[i + 2].X;
								p3.Y = verts[i + 2].Y;
								if (CheckIfPointIsInsideTriangle(p1,p2,p3,t,tolerance)) 
								{
									triangleHitIndex = i/3;
									return true;
								}
							}
						}
					}
					// Breaking without a hit leads to the final return false.
					break;
				case DrawDataType.TexturedTriangleListPrimitives:
					// Textured triangles use only TextureVertices. With fewer than three of them
					// the case reports no hit, and no other array is tried.
					if (drawData.TextureVertices != null && drawData.TextureVertices.Length >= 3) 
					{
						TransformedColoredTextured[] verts = drawData.TextureVertices;

						if (drawData.Indices32 != null) 
						{
							//
							// 32bit indices.
							//
							var indices = drawData.Indices32;
							var max = drawData.Indices32.Length;
							for (int i = 0; i < max; i+=3) 
							{
								if (
									x < verts[indices[i]].X && x < verts[indices[i + 1]].X && x < verts[indices[i + 2]].X ||
									verts[indices[i]].X < x && verts[indices[i + 1]].X < x && verts[indices[i + 2]].X < x ||
									y < verts[indices[i]].Y && y < verts[indices[i + 1]].Y && y < verts[indices[i + 2]].Y ||
									verts[indices[i]].Y < y && verts[indices[i + 1]].Y < y && verts[indices[i + 2]].Y < y) 
								{
									continue;
								}
								p1.X = verts[indices[i]].X;
								p1.Y = verts[indices[i]].Y;
								p2.X = verts[indices[i + 1]].X;
								p2.Y = verts[indices[i + 1]].Y;
								p3.X = verts[indices[i + 2]].X;
								p3.Y = verts[indices[i + 2]].Y;
								if (CheckIfPointIsInsideTriangle(p1,p2,p3,t,tolerance)) 
								{
									triangleHitIndex = i/3;
									return true;
								}
							}
						} 
						else if (drawData.Indices16 != null) 
						{
							//
							// 16bit indices.
							//
							var indices = drawData.Indices16;
							var max = drawData.Indices16.Length;
							for (int i = 0; i < max; i+=3) 
							{
								if (
									x < verts[indices[i]].X && x < verts[indices[i + 1]].X && x < verts[indices[i + 2]].X ||
									verts[indices[i]].X < x && verts[indices[i + 1]].X < x && verts[indices[i + 2]].X < x ||
									y < verts[indices[i]].Y && y < verts[indices[i + 1]].Y && y < verts[indices[i + 2]].Y ||
									verts[indices[i]].Y < y && verts[indices[i + 1]].Y < y && verts[indices[i + 2]].Y < y) 
								{
									continue;
								}
								p1.X = verts[indices[i]].X;
								p1.Y = verts[indices[i]].Y;
								p2.X = verts[indices[i + 1]].X;
								p2.Y = verts[indices[i + 1]].Y;
								p3.X = verts[indices[i + 2]].X;
								p3.Y = verts[indices[i + 2]].Y;
								if (CheckIfPointIsInsideTriangle(p1,p2,p3,t,tolerance)) 
								{
									triangleHitIndex = i/3;
									return true;
								}
							}
						} 
						else 
						{
							//
							// No indices.
							//
							var max = verts.Length;
							for (int i = 0; i < max; i+=3) 
							{
								// This box test reads drawData.TextureVertices directly, the same
								// array held in verts, so it matches the other branches.
								if (
									x < drawData.TextureVertices[i].X && x < drawData.TextureVertices[i + 1].X && x < drawData.TextureVertices[i + 2].X ||
									drawData.TextureVertices[i].X < x && drawData.TextureVertices[i + 1].X < x && drawData.TextureVertices[i + 2].X < x ||
									y < drawData.TextureVertices[i].Y && y < drawData.TextureVertices[i + 1].Y && y < drawData.TextureVertices[i + 2].Y ||
									drawData.TextureVertices[i].Y < y && drawData.TextureVertices[i + 1].Y < y && drawData.TextureVertices[i + 2].Y < y) 
								{
									continue;
								}
								p1.X = verts[i].X;
								p1.Y = verts[i].Y;
								p2.X = verts[i + 1].X;
								p2.Y = verts[i + 1].Y;
								p3.X = verts[i + 2].X;
								p3.Y = verts[i + 2].Y;
								if (CheckIfPointIsInsideTriangle(p1,p2,p3,t,tolerance)) 
								{
									triangleHitIndex = i/3;
									return true;
								}
							}
						}
					}
					break;
			}
			// Reached when no triangle contained the point, with triangleHitIndex still -1.
			return false;
		}
        public override bool IsMouseOverVolumeData(VolumeData drawData, float x, float y, SharpDX.Ray pickRay, SharpDX.Vector3[] aV3NormalTextured, SharpDX.Vector3[] aV3NormalNonTextured, out float distance, bool returnFirst)
        {
            distance = 0;
            return false;
        }
		/// <summary>
		/// Casts the pick ray at every triangle-list mesh in the chain that starts at mesh and is
		/// linked by Next, returning true when any mesh yields a measured hit. distance receives
		/// the smallest eye-to-hit distance in world space, or float.MaxValue if there is none.
		/// mouseOverMesh starts null and is only passed by reference to CheckIntersectionPoint.
		/// </summary>
		public override bool IsMouseOverEngineMesh(EngineMesh mesh,float x, float y, SharpDX.Ray pickRay,out float distance,out EngineMesh mouseOverMesh) 
		{
			distance = float.MaxValue;
			mouseOverMesh = null;

			// A hard cast: a DrawData of another type throws InvalidCastException, while a null
			// DrawData on the first mesh ends the test with no hit.
			var drawData = (DrawData3DDirectX)mesh.DrawData;
			if (drawData == null)
				return false;

			EngineMesh current = mesh;
			// indexOffset sums the vertexCount of each earlier mesh that has draw data, so the
			// index handed to CheckIntersectionPoint is counted across the whole chain. After
			// meshes with 6 and 9 entries it is 15.
			uint indexOffset = 0;
			while (current != null)
			{
				drawData = (DrawData3DDirectX)current.DrawData;
				// Meshes without draw data add nothing to indexOffset, because the continue jumps
				// past its update.
				if (drawData == null)
				{
					current = current.Next;
					continue;
				}

				// vertexCount is the number of entries to walk. It is IndexCount when positive,
				// otherwise the length of the first non-null array among PositionNormalTextured,
				// PrimitiveVerticesWithNormals and PrimitiveVertices, else 0.
				int vertexCount = 0;
				if (0 < drawData.IndexCount)
					vertexCount = drawData.IndexCount;
				else if (drawData.PositionNormalTextured != null) 
					vertexCount = drawData.PositionNormalTextured.Length;
				else if (drawData.PrimitiveVerticesWithNormals != null)
					vertexCount = drawData.PrimitiveVerticesWithNormals.Length;
				else if (drawData.PrimitiveVertices != null)
					vertexCount = drawData.PrimitiveVertices.Length;

				// Only the two triangle-list types are intersected, but every mesh with draw data
				// still advances indexOffset below.
				if (drawData.Type== RenderingDefinitions.DrawDataType3D.TriangleListPrimitives || drawData.Type== RenderingDefinitions.DrawDataType3D.TexturedTriangleListPrimitives)
				{
					SharpDX.Vector3 collisionPoint, v3CollisionPoint;
					v3CollisionPoint = new SharpDX.Vector3();
					// colDist is shared by reference with CheckIntersectionPoint across all
					// triangles of this mesh; minCollDist keeps the smallest value seen, together
					// with its point.
					float colDist = float.MaxValue;
					float minCollDist = float.MaxValue;
					// i is uint and vertexCount-2 is int, so the comparison is done in long. A
					// vertexCount of 0 gives 0 < -2, which is false, so no triangle is tested.
					// With vertexCount 6 the loop runs for i = 0 and 3.
					for (uint i = 0; i < vertexCount-2; i+=3)
					{
						// Without an index array the corners are i, i+1 and i+2. Here Indices16 is
						// preferred over Indices32, the reverse of the 2D test.
						uint i0 = i+0, i1 = i+1, i2 = i+2;
						if(drawData.Indices16 != null)
						{
							i0 = drawData.Indices16[i+0];
							i1 = drawData.Indices16[i+1];
							i2 = drawData.Indices16[i+2];
						}
						else if(drawData.Indices32 != null)
						{
							i0 = drawData.Indices32[i+0];
							i1 = drawData.Indices32[i+1];
							i2 = drawData.Indices32[i+2];
						}

						SharpDX.Vector3 p0, p1, p2;
						// Positions come from the first non-null array, in the same order used for
						// vertexCount; with none, all three corners are the origin.
						if(drawData.PositionNormalTextured != null)
						{
							p0 = drawData.PositionNormalTextured[i0].Position;
							p1 = drawData.PositionNormalTextured[i1].Position;
							p2 = drawData.PositionNormalTextured[i2].Position;
						}
						else if(drawData.PrimitiveVerticesWithNormals != null)
						{
							p0 = drawData.PrimitiveVerticesWithNormals[i0].Position;
							p1 = drawData.PrimitiveVerticesWithNormals[i1].Position;
							p2 = drawData.PrimitiveVerticesWithNormals[i2].Position;
						}
						else if(drawData.PrimitiveVertices != null)
						{
							p0 = drawData.PrimitiveVertices[i0].Position;
							p1 = drawData.PrimitiveVertices[i1].Position;
							p2 = drawData.PrimitiveVertices[i2].Position;
						}
						else
							p0 = p1 = p2 = new SharpDX.Vector3();

						// indexOffset + i0 identifies the corner across the chain, and colDist and
						// mouseOverMesh may be changed through their references.
						collisionPoint = CheckIntersectionPoint(mesh,ref pickRay,ref colDist,ref mouseOverMesh, indexOffset + i0,ref p0,ref p1,ref p2);

						// Keeps the point that came with the smallest colDist; the strict
						// less-than keeps the earlier triangle on a tie.
						if (colDist < minCollDist)
						{
							minCollDist = colDist;
							v3CollisionPoint = collisionPoint;
						}
					}
					
					// Only meshes whose nearest hit was found are turned into world space and
					// measured from the eye. A farther hit in a later mesh does not replace a
					// nearer one.
					if (minCollDist < float.MaxValue)
					{
						SharpDX.Vector3 v3CollPoint;
						// The nearest hit is taken into world space through
						// m_worldTransformMatrice before it is measured. A world point exactly at
						// the origin counts as no hit. The distance is Euclidean to m_eyePosition:
						// a point at (3,4,0) with the eye at the origin gives 5.
						SharpDX.Vector3.TransformCoordinate(ref v3CollisionPoint,ref m_worldTransformMatrice,out v3CollPoint);
						// Make sure that the coordinates of the collision point exists.
						if (v3CollPoint.X != 0 || v3CollPoint.Y != 0 || v3CollPoint.Z != 0)
							distance = Math.Min(distance, (float)Math.Sqrt(Math.Pow(v3CollPoint.X - m_eyePosition.X, 2) + Math.Pow(v3CollPoint.Y - m_eyePosition.Y, 2) + Math.Pow(v3CollPoint.Z - m_eyePosition.Z, 2)));
					}
				}
				// Advanced for every mesh with draw data, whether or not it was a triangle list.
				indexOffset += (uint)vertexCount;
				current = current.Next;
			}
			// True only if some mesh produced a measured distance; otherwise distance stays
			// float.MaxValue.
			return (distance < float.MaxValue);
		}

		/// <summary>
		/// Casts the pick ray at one pie slice's triangles and returns the distance from the ray
		/// origin to the nearest hit. It returns float.MaxValue when nothing is hit or the data is
		/// not DrawData3DDirectX. collisionPoint and collisionDistance come from
		/// UpdateCollisionDistance for that nearest triangle, and stay at the origin and -1 without
		/// a hit.
		/// </summary>
		public override float IsMouseOver3DPieSlice(bool explode, SharpDX.Vector3 translation, DrawData pieDrawData, ref SharpDX.Ray pickRay, SharpDX.Vector3 vCamera, out SharpDX.Vector3 collisionPoint, out float collisionDistance) 
		{
			float distance = float.MaxValue;
			float collDistance = -1;
			collisionDistance = -1;
			collisionPoint = new SharpDX.Vector3();
			SharpDX.Vector3 colPoint;

			var drawData = pieDrawData as DrawData3DDirectX;
			if (drawData != null)
			{
				// nMin is always 0, so every triangle is scanned from the start.
				int nMin = 0, nMax = 0;

				SharpDX.Vector3 v3FaceNormal;
				// Layouts are tried in the order Indices32, Indices16, then non-indexed
				// PrimitiveVerticesWithNormals. The indexed paths also read positions and normals
				// from PrimitiveVerticesWithNormals.
				if (drawData.Indices32 != null)  // 32 bit indexed primitive data
				{
					nMax = drawData.Indices32.Length;

					for(int lp = nMin; lp < nMax; lp += 3)
					{
						// The normal of the first corner stands for the whole face. A face is
						// tested only when the dot product of vCamera and that normal is not
						// negative. vCamera (0,0,1) with normal (0,0,-1) gives -1 and the face is
						// skipped; with normal (0,0,1) it gives 1 and the face is tested.
						v3FaceNormal = drawData.PrimitiveVerticesWithNormals[drawData.Indices32[lp]].Normal;
						//	Backface visibility check
						if (!(vCamera.X * v3FaceNormal.X + vCamera.Y * v3FaceNormal.Y + vCamera.Z * v3FaceNormal.Z < 0)) 
						{
							if (explode) 
							{
								//	In explode case we need to move the pick ray instead the points.
								//	Camera does not point to right direction.
								var tm = SharpDX.Matrix.Translation(new SharpDX.Vector3(-translation.X,-translation.Y,-translation.Z));
								SharpDX.Vector3 v3NewCamera;
								// Moving the ray origin by -translation is the same as moving the
								// slice by +translation. With translation (0,0,2), a ray from
								// (0,0,10) starts at (0,0,8) and meets the stored vertices where
								// the moved slice would be. The direction is kept, since only a
								// translation is applied, and the same shifted ray is rebuilt for
								// each face.
								SharpDX.Vector3.TransformCoordinate(ref pickRay.Position, ref tm, out v3NewCamera);
								var newRay = new SharpDX.Ray(v3NewCamera, pickRay.Direction);
								if (newRay.Intersects(ref drawData.PrimitiveVerticesWithNormals[drawData.Indices32[lp]].Position, ref drawData.PrimitiveVerticesWithNormals[drawData.Indices32[lp+1]].Position, ref drawData.PrimitiveVerticesWithNormals[drawData.Indices32[lp+2]].Position, out colPoint)) 
								{
									// Distance is measured from the shifted ray origin, so hits
									// from exploded and non-exploded calls are compared on the
									// same scale.
									collDistance = SharpDX.Vector3.Distance(v3NewCamera, colPoint);
									// Only a hit nearer than every earlier one updates the
									// outputs, so the final values belong to the nearest
									// front-facing triangle.
									if (collDistance < distance)
									{
										SharpDX.Vector3 vV1 = drawData.PrimitiveVerticesWithNormals[drawData.Indices32[lp]].Position;
										SharpDX.Vector3 vV2 = drawData.PrimitiveVerticesWithNormals[drawData.Indices32[lp+1]].Position;
										SharpDX.Vector3 vV3 = drawData.PrimitiveVerticesWithNormals[drawData.Indices32[lp+2]].Position;
									
										// UpdateCollisionDistance gets the shifted ray and vCamera
										// and fills both out parameters. The return value,
										// distance, stays the ray-origin distance computed above.
										UpdateCollisionDistance(ref newRay, ref vV1, ref vV2, ref vV3, ref vCamera, out collisionPoint, out collisionDistance);
										distance = collDistance;
									}
								}
							}
							else
							{
								if (pickRay.Intersects(ref drawData.PrimitiveVerticesWithNormals[drawData.Indices32[lp]].Position, ref drawData.PrimitiveVerticesWithNormals[drawData.Indices32[lp+1]].Position, ref drawData.PrimitiveVerticesWithNormals[drawData.Indices32[lp+2]].Position, out colPoint)) 
								{
									// Without explode, the distance is measured from the original
									// ray origin.
									collDistance = SharpDX.Vector3.Distance(pickRay.Position, colPoint);
									if (collDistance < distance)
									{
										SharpDX.Vector3 vV1 = drawData.PrimitiveVerticesWithNormals[drawData.Indices32[lp]].Position;
										SharpDX.Vector3 vV2 = drawData.PrimitiveVerticesWithNormals[drawData.Indices32[lp+1]].Position;
										SharpDX.Vector3 vV3 = drawData.PrimitiveVerticesWithNormals[drawData.Indices32[lp+2]].Position;
									
										UpdateCollisionDistance(ref pickRay, ref vV1, ref vV2, ref vV3, ref vCamera, out collisionPoint, out collisionDistance);
										distance = collDistance;
									}
								}
							}
						}
					}
				}
				else if (drawData.Indices16 != null)  // 16 bit indexed primitive data
				{
					// Same logic as the 32-bit path, with corners and normal read through 16-bit
					// index entries.
					nMax = drawData.Indices16.Length;
									
					for(int lp = nMin; lp < nMax; lp += 3)
					{
						v3FaceNormal = drawData.PrimitiveVerticesWithNormals[drawData.Indices16[lp]].Normal;
						if (!(vCamera.X * v3FaceNormal.X + vCamera.Y * v3FaceNormal.Y + vCamera.Z * v3FaceNormal.Z < 0)) 
						{
							if (explode) 
							{
								//	In explode case we need to move the pick ray instead the points.
								//	Camera does not point to right direction.
								var tm = SharpDX.Matrix.Translation(new SharpDX.Vector3(-translation.X,-translation.Y,-translation.Z));
								SharpDX.Vector3 v3NewCamera;
								SharpDX.Vector3.TransformCoordinate(ref pickRay.Position,ref tm,out v3NewCamera);
								var newRay = new SharpDX.Ray(v3NewCamera,pickRay.Direction);
								if (newRay.Intersects(ref drawData.PrimitiveVerticesWithNormals[drawData.Indices16[lp]].Position, ref drawData.PrimitiveVerticesWithNormals[drawData.Indices16[lp+1]].Position, ref drawData.PrimitiveVerticesWithNormals[drawData.Indices16[lp+2]].Position, out colPoint)) 
								{
									collDistance = SharpDX.Vector3.Distance(v3NewCamera, colPoint);
									if (collDistance < distance)
									{
										SharpDX.Vector3 vV1 = drawData.PrimitiveVerticesWithNormals[drawData.Indices16[lp]].Position;
										SharpDX.Vector3 vV2 = drawData.PrimitiveVerticesWithNormals[drawData.Indices16[lp+1]].Position;
										SharpDX.Vector3 vV3 = drawData.PrimitiveVerticesWithNormals[drawData.Indices16[lp+2]].Position;
										UpdateCollisionDistance(ref newRay, ref vV1, ref vV2, ref vV3, ref vCamera, out collisionPoint, out collisionDistance);
										distance = collDistance;
									}
								}
							}
							else
							{
								if (pickRay.Intersects(ref drawData.PrimitiveVerticesWithNormals[drawData.Indices16[lp]].Position, ref drawData.PrimitiveVerticesWithNormals[drawData.Indices16[lp+1]].Position, ref drawData.PrimitiveVerticesWithNormals[drawData.Indices16[lp+2]].Position, out colPoint)) 
								{
									collDistance = SharpDX.Vector3.Distance(pickRay.Position, colPoint);
									if (collDistance < distance)
									{
										SharpDX.Vector3 vV1 = drawData.PrimitiveVerticesWithNormals[drawData.Indices16[lp]].Position;
										SharpDX.Vector3 vV2 = drawData.PrimitiveVerticesWithNormals[drawData.Indices16[lp+1]].Position;
										SharpDX.Vector3 vV3 = drawData.PrimitiveVerticesWithNormals[drawData.Indices16[lp+2]].Position;
										UpdateCollisionDistance(ref pickRay, ref vV1, ref vV2, ref vV3, ref vCamera, out collisionPoint, out collisionDistance);
										distance = collDistance;
									}
								}
							}
						}
					}
				}
				else if (drawData.PrimitiveVerticesWithNormals != null) // Non-indexed primitive data
				{
					// Non-indexed data is tested only for TriangleListPrimitives; any other type
					// leaves distance at float.MaxValue.
					switch (drawData.Type) 
					{
						case DrawDataType3D.TriangleListPrimitives:
							nMax = drawData.PrimitiveVerticesWithNormals.Length;
								// Corners are the consecutive vertices lp, lp+1 and lp+2, and the
								// face normal is read from vertex lp.
								for(int lp = nMin; lp < nMax; lp += 3)
								{
									v3FaceNormal = drawData.PrimitiveVerticesWithNormals[lp].Normal;
									if (!(vCamera.X * v3FaceNormal.X + vCamera.Y * v3FaceNormal.Y + vCamera.Z * v3FaceNormal.Z < 0)) 
									{
										if (explode) 
										{
											//	In explode case we need to move the pick ray instead the points.
											//	Camera does not point to right direction.
											var tm = SharpDX.Matrix.Translation(new SharpDX.Vector3(-translation.X,-translation.Y,-translation.Z));
											SharpDX.Vector3 v3NewCamera;
											SharpDX.Vector3.TransformCoordinate(ref pickRay.Position,ref tm,out v3NewCamera);
											var newRay = new SharpDX.Ray(v3NewCamera,pickRay.Direction);
											if (newRay.Intersects(ref drawData.PrimitiveVerticesWithNormals[lp].Position, ref drawData.PrimitiveVerticesWithNormals[lp+1].Position, ref drawData.PrimitiveVerticesWithNormals[lp+2].Position, out colPoint)) 
											{	collDistance = SharpDX.Vector3.Distance(v3NewCamera, colPoint);
												if (collDistance < distance)
												{
													SharpDX.Vector3 vV1 = drawData.PrimitiveVerticesWithNormals[lp].Position;
													SharpDX.Vector3 vV2 = drawData.PrimitiveVerticesWithNormals[lp+1].Position;
													SharpDX.Vector3 vV3 = drawData.PrimitiveVerticesWithNormals[lp+2].Position;
										
													UpdateCollisionDistance(ref newRay, ref vV1, ref vV2, ref vV3, ref vCamera, out collisionPoint, out collisionDistance);
													distance = collDistance;
												}
											}
										}
										else
										{
											if (pickRay.Intersects(ref drawData.PrimitiveVerticesWithNormals[lp].Position, ref drawData.PrimitiveVerticesWithNormals[lp+1].Position, ref drawData.PrimitiveVerticesWithNormals[lp+2].Position, out colPoint)) 
											{
												collDistance = SharpDX.Vector3.Distance(pickRay.Position, colPoint);
												if (collDistance < distance)
												{
													SharpDX.Vector3 vV1 = drawData.PrimitiveVerticesWithNormals[lp].Position;
													SharpDX.Vector3 vV2 = drawData.PrimitiveVerticesWithNormals[lp+1].Position;
													SharpDX.Vector3 vV3 = drawData.PrimitiveVerticesWithNormals[lp+2].Position;
										
													UpdateCollisionDistance(ref pickRay, ref vV1, ref vV2, ref vV3, ref vCamera, out collisionPoint, out collisionDistance);
													distance = collDistance;
												}
											}
										}
									}
								}
							break;
						
					}
				}
			}
			// float.MaxValue here means no front-facing triangle was hit.
			return distance;
		}
	}
}
