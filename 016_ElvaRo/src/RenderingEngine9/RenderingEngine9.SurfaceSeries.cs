/*
 * Builds Direct3D 9 draw data for a grid-shaped surface series: a triangle mesh and a matching
 * wireframe. Both methods read grid points as aGridCoordsW[col][row] and number vertices row by
 * row, so vertex index = row * vertexCols + col, the same layout used for aSurfacePointColors. The
 * mesh method reuses the vertex arrays of the previous draw data when sizes match, and reuses its
 * indices when the grid size is unchanged. It then computes normals, optionally expands to a
 * non-indexed list, disposes the stale cache and uploads GPU buffers. The wireframe method emits
 * one segment per grid edge, either through the line builder or directly as line-list or patterned
 * vertices.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using SharpDX.Direct3D9;
using SharpDX.DXGI;
using SharpDX;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using System.Linq;
using System.Collections.Concurrent;

namespace ElvaRo.RenderingEngine9
{

    internal partial class RenderingEngine9 : RenderingEngineBase
    {
		/// <summary>
		/// Fills one mesh vertex per grid point for the chosen fill style and builds two triangles
		/// per grid cell. Through its ref parameters it leaves dd and ddSCache pointing at the
		/// resulting draw data. When indices are rebuilt it records sizeX/sizeZ in the cache sizes.
		/// When useVertexBuffers is set it also updates vbStaticSurface, ibStaticSurface and
		/// staticSurfaceDrawDataType, so the same variables must be passed back on the next call.
		/// </summary>
		public override void MakeSurfaceSeriesDrawData3D(ref DrawData dd, ref DrawData ddSCache, SurfaceFillStyle fillStyle, int vertexCount, 
			ColorRD baseColor, IBitmapData image, int imageAlpha, bool bitmapFlipH, bool bitmapFlipV, int vertexCols, int vertexRows,
			ref Vector3[][] aGridCoordsW, ref int[] aSurfacePointColors, Vector2[][] aTextureVectors, int triangleCount, bool useVertexBuffers, 
			ref int cacheSurfaceSizeX, ref int cacheSurfaceSizeZ, ref int sizeX, ref int sizeZ, bool primarySurfaceSideLit, bool zAxisReversed, bool suppressLighting,
			bool useIndexedTriangleList, bool isSmoothShading, ref object vbStaticSurface, ref object ibStaticSurface, ref DrawDataType3D staticSurfaceDrawDataType,
			float[,] values)
		{
			DrawData3DDirectX drawData = null;
			// Reusing the existing DirectX draw data lets its vertex arrays survive when
			// vertexCount is unchanged; any other object is replaced and the new one is written
			// back to dd.
			if (dd is DrawData3DDirectX)
			{
				drawData = dd as DrawData3DDirectX;
			}
			else
			{
				drawData = new DrawData3DDirectX(this);
				drawData.Type = DrawDataType3D.TriangleListPrimitives;
				dd = drawData;
			}

			// Quads run from index 0 to count-2, so each quad's i+1 and j+1 stay inside the grid;
			// for example, 4 columns give 3 quads per row.
			int nVertexRowMaxIdx = vertexRows - 1;
			int nVertexColMaxIdx = vertexCols -1;

			bool bTexturedV = false;
			ushort[] drawDataCacheIndices16 = null;
			uint[] drawDataCacheIndices32 = null;

			// When no separate cache object is given, the current draw data acts as its own cache.
			DrawData3DDirectX drawDataSCache = null;
			if (ddSCache is DrawData3DDirectX)
			{
				drawDataSCache = ddSCache as DrawData3DDirectX;
			}
			else
			{
				drawDataSCache = drawData;
			}
			// The old index arrays are captured here, before drawData's arrays can be replaced
			// below, so they can still be reused at the index step.
			if (drawDataSCache != null)
			{
				drawDataCacheIndices16 = drawDataSCache.Indices16;
				drawDataCacheIndices32 = drawDataSCache.Indices32;
			}

			// The bitmap style writes PositionNormalTextured and drops the colored array; the
			// textured array is reallocated only when its length differs from vertexCount.
			if (fillStyle == SurfaceFillStyle.Bitmap)
			{
				drawData.PrimitiveVerticesWithNormals = null;
				if (drawData.PositionNormalTextured == null || drawData.PositionNormalTextured.Length != vertexCount)
				{
					drawData.PositionNormalTextured = new PositionNormalTextured[vertexCount];
				}
				drawData.Type = DrawDataType3D.TexturedTriangleListPrimitives;
				bTexturedV = true;
			}
			else if (fillStyle == SurfaceFillStyle.PalettedByY || fillStyle == SurfaceFillStyle.SolidColor || fillStyle == SurfaceFillStyle.Toned || fillStyle == SurfaceFillStyle.FromSurfacePoints)
			{
				// Colored styles use PositionNormalColored; every vertex starts with baseColor,
				// and FromSurfacePoints overwrites it per vertex in the fill loop.
				drawData.PositionNormalTextured = null;
				if (drawData.PrimitiveVerticesWithNormals == null || drawData.PrimitiveVerticesWithNormals.Length != vertexCount)
				{
					drawData.PrimitiveVerticesWithNormals = new PositionNormalColored[vertexCount];
				}
				int vcolor = baseColor.ToArgb();
				if (!bTexturedV)
				{
					for (int i = 0; i < vertexCount; i++)
					{
						drawData.PrimitiveVerticesWithNormals[i].Color = vcolor;	//Temporary value
					}
				}
			}

			// For FromSurfacePoints, colors come from aSurfacePointColors at the running vertex
			// index, so that array must hold one color per vertex in row-major order.
			bool bVertexDataSet = fillStyle == SurfaceFillStyle.FromSurfacePoints;

			//make surface vertices
			int iSurfaceV = 0;
			if (bTexturedV)
			{
				// Texture coordinates span 0..1 unless the device needs power-of-two textures, in
				// which case TextureCoordinateMaxForNonPow2 supplies the largest U and V the image
				// occupies.
				float textureCoordXSize = 1;
				float textureCoordYSize = 1;
				if (m_bRequirePowerOf2TextureSize)
				{
					SizeFloat imageSize = image.GetSize();
					RenderingEngineBase.TextureCoordinateMaxForNonPow2((int)imageSize.Width, (int)imageSize.Height, out textureCoordXSize, out textureCoordYSize);
				}
				// One step per grid cell, e.g. 5 columns with size 1 gives 0.25, so column i maps
				// to U = i * 0.25.
				float texturePartW = textureCoordXSize / (vertexCols - 1);
				float texturePartH = textureCoordYSize / (vertexRows - 1);
				bool bFlipH = bitmapFlipH;
				bool bFlipV = bitmapFlipV;
				// Four flip combinations. With explicit aTextureVectors, a horizontal flip mirrors
				// U as 1 - X, and V is used as given only when the vertical flip is on; otherwise
				// it is mirrored as 1 - Y. Generated coordinates follow the same pattern. Example
				// for this branch with 5 columns: column 0 gets U = 1, column 4 gets U = 0.
				if (bFlipH & bFlipV)
				{
					for (int j = 0; j < vertexRows; j++) //height
					{
						for (int i= 0; i < vertexCols; i++)	//width
						{
							drawData.PositionNormalTextured[iSurfaceV].Position = aGridCoordsW[i][j];
							if (aTextureVectors != null)
							{
								drawData.PositionNormalTextured[iSurfaceV].Tuv.X = 1.0f - aTextureVectors[i][j].X;
								drawData.PositionNormalTextured[iSurfaceV].Tuv.Y = aTextureVectors[i][j].Y;
							}
							else
							{
								drawData.PositionNormalTextured[iSurfaceV].Tuv.X = textureCoordXSize - i* texturePartW;
								drawData.PositionNormalTextured[iSurfaceV].Tuv.Y = j* texturePartH;
							}
							iSurfaceV++;
						}
					}
				}
				else if (bFlipH && !bFlipV)
				{
					// Horizontal flip only: both U and V are mirrored. For 3 generated rows, row 0
					// gets V = textureCoordYSize and row 2 gets V = 0.
					for (int j = 0; j < vertexRows; j++) //height
					{
						for (int i= 0; i < vertexCols; i++)	//width
						{
							drawData.PositionNormalTextured[iSurfaceV].Position = aGridCoordsW[i][j];
							if (aTextureVectors != null)
							{
								drawData.PositionNormalTextured[iSurfaceV].Tuv.X = 1.0f - aTextureVectors[i][j].X;
								drawData.PositionNormalTextured[iSurfaceV].Tuv.Y = 1.0f - aTextureVectors[i][j].Y;
							}
							else
							{
								drawData.PositionNormalTextured[iSurfaceV].Tuv.X = textureCoordXSize - i* texturePartW;
								drawData.PositionNormalTextured[iSurfaceV].Tuv.Y = textureCoordYSize - j* texturePartH;
							}
							iSurfaceV++;
						}
					}
				}
				else if (!bFlipH & bFlipV)
				{
					// Vertical flip only: U and V are taken directly, so generated row j has V = j
					// * texturePartH.
					for (int j = 0; j < vertexRows; j++) //height
					{
						for (int i= 0; i < vertexCols; i++)	//width
						{
							drawData.PositionNormalTextured[iSurfaceV].Position = aGridCoordsW[i][j];
							if (aTextureVectors != null)
							{
								drawData.PositionNormalTextured[iSurfaceV].Tuv.X = aTextureVectors[i][j].X;
								drawData.PositionNormalTextured[iSurfaceV].Tuv.Y = aTextureVectors[i][j].Y;
							}
							else
							{
								drawData.PositionNormalTextured[iSurfaceV].Tuv.X = i* texturePartW;
								drawData.PositionNormalTextured[iSurfaceV].Tuv.Y = j* texturePartH;
							}
							iSurfaceV++;
						}
					}
				}
				else
				{
					// No flip: U is direct, and V is mirrored so that generated row 0 gets the
					// full textureCoordYSize.
					for (int j = 0; j < vertexRows; j++) //height
					{
						for (int i= 0; i < vertexCols; i++)	//width
						{
							drawData.PositionNormalTextured[iSurfaceV].Position = aGridCoordsW[i][j];
							if (aTextureVectors != null)
							{
								drawData.PositionNormalTextured[iSurfaceV].Tuv.X = aTextureVectors[i][j].X;
								drawData.PositionNormalTextured[iSurfaceV].Tuv.Y = 1.0f - aTextureVectors[i][j].Y;
							}
							else
							{
								drawData.PositionNormalTextured[iSurfaceV].Tuv.X = i* texturePartW;
								drawData.PositionNormalTextured[iSurfaceV].Tuv.Y = textureCoordYSize - j* texturePartH;
							}
							iSurfaceV++;
						}
					}
				}
			}
			else
			{
				// Value palette stores the raw values[i, j] scalar per vertex instead of a color,
				// in its own PositionNormalValue array with its own draw type.
				if (fillStyle == SurfaceFillStyle.PalettedByValue)
				{
					drawData.PositionNormalTextured = null;
					drawData.PrimitiveVerticesWithNormals = null;
					drawData.Type = DrawDataType3D.TriangleListPrimitivesValue;
					if (drawData.PositionNormalValue == null || drawData.PositionNormalValue.Length != vertexCount)
					{
						drawData.PositionNormalValue = new PositionNormalValue[vertexCount];
					}
					if (!bTexturedV)
					{
						for (int j = 0; j < vertexRows; j++) //height
						{
							for (int i= 0; i < vertexCols; i++)	//width
							{
								drawData.PositionNormalValue[iSurfaceV].Value = values[i, j];
								drawData.PositionNormalValue[iSurfaceV++].Position = aGridCoordsW[i][j];
							}
						}
					}
				}
				else
				{
					// Colors were already set above, so this loop only writes positions, plus
					// per-point colors for FromSurfacePoints.
					for (int j = 0; j < vertexRows; j++) //height
					{
						for (int i= 0; i < vertexCols; i++)	//width
						{
							drawData.PrimitiveVerticesWithNormals[iSurfaceV].Position = aGridCoordsW[i][j];
							if (bVertexDataSet)
							{
								drawData.PrimitiveVerticesWithNormals[iSurfaceV].Color = aSurfacePointColors[iSurfaceV];
							}
							iSurfaceV++;
						}
					}
				}
			}

			//make surface vertex indices
			IndexBuffer staticSurfaceIndexBufferStoredData = ibStaticSurface as IndexBuffer;
			// Old indices are reused only when the grid size matches the size recorded at the last
			// rebuild, the stored index buffer still exists undisposed, and indexed drawing is on.
			bool bLoadUsingTriangleIdxs = drawDataSCache != null && cacheSurfaceSizeX == sizeX &&
				cacheSurfaceSizeZ == sizeZ && staticSurfaceIndexBufferStoredData != null &&				
				!staticSurfaceIndexBufferStoredData.IsDisposed && useIndexedTriangleList;
			// A cache without any index array forces a rebuild, whatever the size check said.
			if (drawDataSCache != null && drawDataSCache.Indices16 == null &&
				drawDataSCache.Indices32 == null)
			{
				bLoadUsingTriangleIdxs = false;
			}
			if (!bLoadUsingTriangleIdxs)
			{
				// Each cell emits 6 indices, so triangleCount must be 2 * (vertexRows - 1) *
				// (vertexCols - 1). Example with vertexCols = 3 at i = 0, j = 0: triangles (0, 1,
				// 3) and (3, 1, 4).
				int nTriIndices32 = 0;
				uint[] triIndices32 = new uint[triangleCount*3];
				for (int j = 0; j < nVertexRowMaxIdx; j++)
				{
					for (int i = 0; i < nVertexColMaxIdx; i++)
					{
						triIndices32[nTriIndices32]		= (uint)vertexCols* (uint)j + (uint)(i);
						triIndices32[nTriIndices32 + 1] = (uint)vertexCols* (uint)j + (uint)(i+1);
						triIndices32[nTriIndices32 + 2] = (uint)vertexCols* (uint)(j+1) + (uint)(i);
						triIndices32[nTriIndices32 + 3] = triIndices32[nTriIndices32 + 2];
						triIndices32[nTriIndices32 + 4] = triIndices32[nTriIndices32 + 1];
						triIndices32[nTriIndices32 + 5] = (uint)vertexCols* (uint)(j+1) + (uint)(i+1);
						nTriIndices32 += 6;
					}
				}

				// The engine's index format decides whether the 32-bit list is stored directly or
				// converted to 16-bit.
				if (m_indexBufferFormat == IndexBufferFormat.Format32)
				{
					drawData.Indices32 = triIndices32;
				}
				else
				{
					drawData.Indices16 = ConvertIndices32To16(triIndices32);
				}
				// Recording the sizes lets the next call with the same grid skip this rebuild.
				cacheSurfaceSizeX = sizeX;
				cacheSurfaceSizeZ = sizeZ;
			}
			else
			{
				//reuse old indices if possible
				drawData.Indices16 = drawDataCacheIndices16;
				// Reuse takes the arrays captured from the cache before this call changed
				// anything.
				drawData.Indices32 = drawDataCacheIndices32;
			}			

			//Normals
			bool bPrimarySurfaceSideLit = !primarySurfaceSideLit;	//invert lighting of surface depending on view point
			// The lit side is first inverted from primarySurfaceSideLit, then inverted again for a
			// reversed Z axis. For example, true with Z reversed ends as true.
			if (zAxisReversed)
				bPrimarySurfaceSideLit = !bPrimarySurfaceSideLit;

			// Averaged vertex normals are computed on the indexed mesh whenever lighting is on and
			// the result is either indexed or smooth-shaded. Normal code takes 32-bit indices, so
			// 16-bit ones are widened first.
			if (!suppressLighting && (useIndexedTriangleList || isSmoothShading))
			{
				uint[] srcIndices32 = drawData.Indices32;
				if (m_indexBufferFormat == IndexBufferFormat.Format16)
				{
					srcIndices32 = ConvertIndices16To32(drawData.Indices16);
				}
				if (bTexturedV)
				{
					CalculateAvgNormalsForIndexedTriangleList(drawData.PositionNormalTextured, srcIndices32, bPrimarySurfaceSideLit);
				}
				else if (drawData.PrimitiveVerticesWithNormals != null)
				{
					CalculateAvgNormalsForIndexedTriangleList(drawData.PrimitiveVerticesWithNormals, srcIndices32, bPrimarySurfaceSideLit);
				}
				else if (drawData.PositionNormalValue != null)
				{
					CalculateAvgNormalsForIndexedTriangleList(drawData.PositionNormalValue, srcIndices32, bPrimarySurfaceSideLit);
				}
			}

			//convert to primitives if not using indexed triangles
			if (!useIndexedTriangleList)
			{
				// De-indexing gives each triangle its own three vertices and may return a
				// different object, which replaces drawData for the rest of the method.
				drawData = (DrawData3DDirectX)ConvertIndexedTriangleListToNonIndexedTriangleList(drawData);
				// Flat shading on a non-indexed list skipped the averaged normals above; here each
				// triangle instead gets its face normal.
				if (!isSmoothShading && !suppressLighting)
				{
					//we also need to calculate true surface normals instead of avg normals
					if (bTexturedV)	//primitiveVerticesWithNormals is null here
					{
						CalculateNormalsPositionNormalTextured(drawData.PositionNormalTextured, bPrimarySurfaceSideLit);
					}
					else if (drawData.PrimitiveVerticesWithNormals != null)
					{
						CalculateNormalsForNonIndexedTriangleList(drawData.PrimitiveVerticesWithNormals, bPrimarySurfaceSideLit);
					}
					else if (drawData.PositionNormalValue != null)
					{
						CalculateNormalsForNonIndexedTriangleList(drawData.PositionNormalValue, bPrimarySurfaceSideLit);
					}
				}
			}

			//dispose old draw data
			if (drawDataSCache != drawData)
			{
				// The previous cache is disposed only when it is a different object, so the draw
				// data being returned is never disposed.
				DrawData.Dispose(drawDataSCache);
			}
			// All three references now point at the result, which makes it the cache for the next
			// call.
			drawDataSCache = drawData;	//catch the new DrawData for future reference
			ddSCache = drawData;
			dd = drawData;

			// The vertex buffer is re-stored on every call. The index buffer is re-stored only
			// when indices were rebuilt or the draw data has no index buffer yet.
			if (useVertexBuffers)
			{
				//create new vertex buffer
				vbStaticSurface = drawData.vertexBuffer = StoreVertexBufferDataFrom3DVertices(vbStaticSurface, drawData, false) as VertexBufferExt;
				if (!bLoadUsingTriangleIdxs || drawData.vertexIndexs == null)
				{
					ibStaticSurface = drawData.vertexIndexs = StoreIndexBufferDataFromIndices(ibStaticSurface, drawData, false) as IndexBufferExt;
				}

				// Any type other than textured, including the value type, is recorded as
				// TriangleListPrimitives.
				if (drawData.Type == DrawDataType3D.TexturedTriangleListPrimitives)
				{
					staticSurfaceDrawDataType = DrawDataType3D.TexturedTriangleListPrimitives;
				}
				else
				{
					staticSurfaceDrawDataType = (DrawDataType3D.TriangleListPrimitives);
				}			
			}	
		}

		/// <summary>
		/// Builds line draw data for every horizontal and vertical grid edge, offset by
		/// wireframeOffset. Line color comes from a value per point, a source color per point, or
		/// lineColor, with the value option taking precedence. The optimized path replaces
		/// ddWireframe entirely; the other paths fill the existing or new DirectX draw data in
		/// place.
		/// </summary>
		public override void MakeSurfaceSeriesWireFrameDrawData3D(int vertexCols, int vertexRows, ref DrawData ddWireframe, ref Vector3[][] aGridCoordsW, ref int[] aSurfacePointColors,
			LineOptimization lineOptimization, int lineColor, float lineWidth, LinePattern linePattern, int linePatternScale, Vector3 wireframeOffset,
			bool wireframeSourcePointColors, bool wireframeValuePointColors, float[,] values)
		{
			DrawData3DDirectX drawData;
			if (ddWireframe is DrawData3DDirectX)
			{
				drawData = ddWireframe as DrawData3DDirectX;
			}
			else
			{
				drawData = new DrawData3DDirectX(this);
				ddWireframe = drawData;
			}

			// Counts edges, not points: each row has cols-1 horizontal edges and each column
			// rows-1 vertical edges. A 3x2 grid gives 2*2 + 3*1 = 7 segments, i.e. 14 endpoints.
			int wireframeVertexCount = vertexRows * (vertexCols - 1) + vertexCols * (vertexRows - 1);

			// The optimized path gathers endpoint pairs and hands them to the line builder with
			// separateLines set; only the per-point array needed for the chosen coloring is
			// allocated.
			if (lineOptimization != LineOptimization.None)
			{
				//collect wireframe segments and let the line builder optimize them
				Vector3[] wireframeVertices = new Vector3[wireframeVertexCount * 2];
				float[] wireframeVertexValues = null;
				ColorRD[] wireframeVertexColors = null;
				int nWireframeSizer = 0;

				if (wireframeValuePointColors)
				{
					wireframeVertexValues = new float[wireframeVertexCount * 2];
				}
				else if (wireframeSourcePointColors)
				{
					wireframeVertexColors = new ColorRD[wireframeVertexCount * 2];
				}

				// For each grid point, the edge to the right is added first, then the edge
				// downward. This same order is used by every path below.
				for (int r = 0; r < vertexRows; r++)
				{
					for (int c = 0; c < vertexCols; c++)
					{
						if (c < vertexCols - 1)
						{
							if (wireframeValuePointColors)
							{
								wireframeVertexValues[nWireframeSizer] = values[c, r];
								wireframeVertexValues[nWireframeSizer + 1] = values[c + 1, r];
							}
							else if (wireframeSourcePointColors)
							{
								// Colors are looked up with the row-major vertex index r *
								// vertexCols + c, the layout the surface mesh uses.
								wireframeVertexColors[nWireframeSizer] = ColorRD.FromArgb(aSurfacePointColors[r * vertexCols + c]);
								wireframeVertexColors[nWireframeSizer + 1] = ColorRD.FromArgb(aSurfacePointColors[r * vertexCols + c + 1]);
							}
							wireframeVertices[nWireframeSizer] = aGridCoordsW[c][r] + wireframeOffset;
							wireframeVertices[nWireframeSizer + 1] = aGridCoordsW[c + 1][r] + wireframeOffset;
							nWireframeSizer += 2;
						}
						if (r < vertexRows - 1)
						{
							if (wireframeValuePointColors)
							{
								wireframeVertexValues[nWireframeSizer] = values[c, r];
								wireframeVertexValues[nWireframeSizer + 1] = values[c, r + 1];
							}
							else if (wireframeSourcePointColors)
							{
								wireframeVertexColors[nWireframeSizer] = ColorRD.FromArgb(aSurfacePointColors[r * vertexCols + c]);
								wireframeVertexColors[nWireframeSizer + 1] = ColorRD.FromArgb(aSurfacePointColors[(r + 1) * vertexCols + c]);
							}
							wireframeVertices[nWireframeSizer] = aGridCoordsW[c][r] + wireframeOffset;
							wireframeVertices[nWireframeSizer + 1] = aGridCoordsW[c][r + 1] + wireframeOffset;
							nWireframeSizer += 2;
						}
					}
				}

				// The draw data held in ddWireframe, whether reused or created above, is disposed
				// and replaced by the builder's result.
				DisposeItem(ref ddWireframe);

				if (wireframeValuePointColors)
				{
					ddWireframe = MakeLineDrawData3D(wireframeVertices, true, lineWidth, lineOptimization, linePattern, linePatternScale, LineAntialias.Normal, wireframeVertexValues);
				}
				else if (wireframeSourcePointColors)
				{
					ddWireframe = MakeLineDrawData3D(wireframeVertices, true, lineWidth, lineOptimization, linePattern, linePatternScale, LineAntialias.Normal, wireframeVertexColors, LineJointMitering.Mitered);
				}
				else
				{
					ddWireframe = MakeLineDrawData3D(wireframeVertices, true, lineWidth, lineOptimization, linePattern, linePatternScale, LineAntialias.Normal, ColorRD.FromArgb(lineColor), LineJointMitering.Mitered);
				}
				return;
			}

			// The non-optimized path stores line settings on drawData itself and fills its vertex
			// arrays directly.
			drawData.LinePattern = linePattern;
			drawData.LinePatternScale = linePatternScale;
			drawData.LineAntiAliasing = LineAntialias.Normal;
			drawData.LineWidth = lineWidth;
			// SmallDot uses the variable-width pattern types, with the color variant chosen for
			// value coloring; every other pattern is drawn as a plain line list.
			if (linePattern == LinePattern.SmallDot)
			{
				drawData.Type = wireframeValuePointColors ? DrawDataType3D.LinePatternVertexPrimitivesVariableWidthColor : DrawDataType3D.LinePatternVertexPrimitivesVariableWidth;
			}
			else
			{
				drawData.Type = DrawDataType3D.LineListPrimitives;
			}

			if (wireframeValuePointColors)	//Value coords
			{
				if (linePattern == LinePattern.Solid)
				{
					// Solid value lines need exactly two PositionValue entries per edge, each
					// carrying the grid value at its endpoint.
					drawData.PrimitiveVerticesValue = new PositionValue[wireframeVertexCount * 2];
					int nWireframeSizer = 0;

					for (int r = 0; r < vertexRows; r++)
					{
						for (int c = 0; c < vertexCols; c++)
						{
							if (c < vertexCols - 1)
							{
								Vector3 pos = aGridCoordsW[c][r] + wireframeOffset;
								drawData.PrimitiveVerticesValue[nWireframeSizer].X = pos.X;
								drawData.PrimitiveVerticesValue[nWireframeSizer].Y = pos.Y;
								drawData.PrimitiveVerticesValue[nWireframeSizer].Z = pos.Z;
								drawData.PrimitiveVerticesValue[nWireframeSizer++].Value = values[c, r];

								pos = aGridCoordsW[c + 1][r] + wireframeOffset;
								drawData.PrimitiveVerticesValue[nWireframeSizer].X = pos.X;
								drawData.PrimitiveVerticesValue[nWireframeSizer].Y = pos.Y;
								drawData.PrimitiveVerticesValue[nWireframeSizer].Z = pos.Z;
								drawData.PrimitiveVerticesValue[nWireframeSizer++].Value = values[c + 1, r];
							}
							if (r < vertexRows - 1)
							{
								Vector3 pos = aGridCoordsW[c][r] + wireframeOffset;
								drawData.PrimitiveVerticesValue[nWireframeSizer].X = pos.X;
								drawData.PrimitiveVerticesValue[nWireframeSizer].Y = pos.Y;
								drawData.PrimitiveVerticesValue[nWireframeSizer].Z = pos.Z;
								drawData.PrimitiveVerticesValue[nWireframeSizer++].Value = values[c, r];

								pos = aGridCoordsW[c][r + 1] + wireframeOffset;
								drawData.PrimitiveVerticesValue[nWireframeSizer].X = pos.X;
								drawData.PrimitiveVerticesValue[nWireframeSizer].Y = pos.Y;
								drawData.PrimitiveVerticesValue[nWireframeSizer].Z = pos.Z;
								drawData.PrimitiveVerticesValue[nWireframeSizer++].Value = values[c, r + 1];
							}
						}
					}
				}
				else
				{
					// Patterned value lines are split by CreatePatterned3DHairLine; the list
					// capacity is only a guess of two pieces per edge.
					List<PositionValue> vertices = new List<PositionValue>(wireframeVertexCount * 2 * 2);
					Vector3[] lineVertexPositions = new Vector3[2];
					int[] wireframeColorIndices = new int[] { 0, int.MaxValue };

					for (int r = 0; r < vertexRows; r++)
					{
						for (int c = 0; c < vertexCols; c++)
						{
							if (c < vertexCols - 1)
							{
								lineVertexPositions[0] = aGridCoordsW[c][r] + wireframeOffset;
								lineVertexPositions[1] = aGridCoordsW[c + 1][r] + wireframeOffset;

								float startValue = values[c, r];
								float endValue = values[c + 1, r];
								Vector3ColorInt[] patternedLineCoords = CreatePatterned3DHairLine(lineVertexPositions, null, true, linePattern, linePatternScale, wireframeColorIndices);

								for (int i = 0; i < patternedLineCoords.Length; i++)
								{
									// Values are interpolated linearly over the returned points:
									// with 5 points, start 0 and end 4, point i gets value i.
									float value = startValue + i / (float)(patternedLineCoords.Length - 1) * (endValue - startValue);
									vertices.Add(new PositionValue(patternedLineCoords[i].Position, value));
								}
							}
							if (r < vertexRows - 1)
							{
								lineVertexPositions[0] = aGridCoordsW[c][r] + wireframeOffset;
								lineVertexPositions[1] = aGridCoordsW[c][r + 1] + wireframeOffset;

								float startValue = values[c, r];
								float endValue = values[c, r + 1];
								Vector3ColorInt[] patternedLineCoords = CreatePatterned3DHairLine(lineVertexPositions, null, true, linePattern, linePatternScale, wireframeColorIndices);

								for (int i = 0; i < patternedLineCoords.Length; i++)
								{
									float value = startValue + i / (float)(patternedLineCoords.Length - 1) * (endValue - startValue);
									vertices.Add(new PositionValue(patternedLineCoords[i].Position, value));
								}
							}
						}
					}
					drawData.PrimitiveVerticesValue = vertices.ToArray();
				}
			}
			else if (linePattern == LinePattern.Solid)
			{
				// Solid colored lines use one pair per edge, colored from aSurfacePointColors at
				// each endpoint or with lineColor.
				drawData.PrimitiveVertices = new PositionColored[wireframeVertexCount * 2];
				int nWireframeSizer = 0;

				for (int r = 0; r < vertexRows; r++)
				{
					for (int c = 0; c < vertexCols; c++)
					{
						if (c < vertexCols - 1)
						{
							Vector3 pos = aGridCoordsW[c][r] + wireframeOffset;
							drawData.PrimitiveVertices[nWireframeSizer].X = pos.X;
							drawData.PrimitiveVertices[nWireframeSizer].Y = pos.Y;
							drawData.PrimitiveVertices[nWireframeSizer].Z = pos.Z;
							drawData.PrimitiveVertices[nWireframeSizer].Color = wireframeSourcePointColors ? aSurfacePointColors[r * vertexCols + c] : lineColor;

							pos = aGridCoordsW[c + 1][r] + wireframeOffset;
							drawData.PrimitiveVertices[nWireframeSizer + 1].X = pos.X;
							drawData.PrimitiveVertices[nWireframeSizer + 1].Y = pos.Y;
							drawData.PrimitiveVertices[nWireframeSizer + 1].Z = pos.Z;
							drawData.PrimitiveVertices[nWireframeSizer + 1].Color = wireframeSourcePointColors ? aSurfacePointColors[r * vertexCols + c + 1] : lineColor;

							nWireframeSizer += 2;
						}
						if (r < vertexRows - 1)
						{
							Vector3 pos = aGridCoordsW[c][r] + wireframeOffset;
							drawData.PrimitiveVertices[nWireframeSizer].X = pos.X;
							drawData.PrimitiveVertices[nWireframeSizer].Y = pos.Y;
							drawData.PrimitiveVertices[nWireframeSizer].Z = pos.Z;
							drawData.PrimitiveVertices[nWireframeSizer].Color = wireframeSourcePointColors ? aSurfacePointColors[r * vertexCols + c] : lineColor;

							pos = aGridCoordsW[c][r + 1] + wireframeOffset;
							drawData.PrimitiveVertices[nWireframeSizer + 1].X = pos.X;
							drawData.PrimitiveVertices[nWireframeSizer + 1].Y = pos.Y;
							drawData.PrimitiveVertices[nWireframeSizer + 1].Z = pos.Z;
							drawData.PrimitiveVertices[nWireframeSizer + 1].Color = wireframeSourcePointColors ? aSurfacePointColors[(r + 1) * vertexCols + c] : lineColor;

							nWireframeSizer += 2;
						}
					}
				}
			}
			else //patterned
			{
				List<PositionColored> vertices = new List<PositionColored>(wireframeVertexCount * 2 * 2);
				Vector3[] lineVertexPositions = new Vector3[2];
				// The two endpoint colors are rewritten for each edge, and the hairline builder
				// returns the pattern pieces with their colors.
				int[] wireframeColors = new int[] { 0, 1 };

				for (int r = 0; r < vertexRows; r++)
				{
					for (int c = 0; c < vertexCols; c++)
					{
						if (c < vertexCols - 1)
						{
							lineVertexPositions[0] = aGridCoordsW[c][r] + wireframeOffset;
							lineVertexPositions[1] = aGridCoordsW[c + 1][r] + wireframeOffset;

							if (wireframeSourcePointColors)
							{
								wireframeColors[0] = aSurfacePointColors[r * vertexCols + c];
								wireframeColors[1] = aSurfacePointColors[r * vertexCols + c + 1];
							}
							else
							{
								wireframeColors[0] = lineColor;
								wireframeColors[1] = lineColor;
							}
							Vector3ColorInt[] patternedLineCoords = CreatePatterned3DHairLine(lineVertexPositions, null, true, linePattern, linePatternScale, wireframeColors);

							for (int i = 0; i < patternedLineCoords.Length; i++)
							{
								vertices.Add(new PositionColored(patternedLineCoords[i].Position, patternedLineCoords[i].Color));
							}
						}
						if (r < vertexRows - 1)
						{
							lineVertexPositions[0] = aGridCoordsW[c][r] + wireframeOffset;
							lineVertexPositions[1] = aGridCoordsW[c][r + 1] + wireframeOffset;

							if (wireframeSourcePointColors)
							{
								wireframeColors[0] = aSurfacePointColors[r * vertexCols + c];
								wireframeColors[1] = aSurfacePointColors[(r + 1) * vertexCols + c];
							}
							else
							{
								wireframeColors[0] = lineColor;
								wireframeColors[1] = lineColor;
							}
							Vector3ColorInt[] patternedLineCoords = CreatePatterned3DHairLine(lineVertexPositions, null, true, linePattern, linePatternScale, wireframeColors);

							for (int i = 0; i < patternedLineCoords.Length; i++)
							{
								vertices.Add(new PositionColored(patternedLineCoords[i].Position, patternedLineCoords[i].Color));
							}
						}
					}
				}
				drawData.PrimitiveVertices = vertices.ToArray();
			}
		}

        /// <summary>
        /// Lets the color-based line builder carry per-vertex values: each input index is passed in
        /// as a color, and each output vertex's color is read back as an index into aValues.
        /// </summary>
        private DrawData MakeLineDrawData3D(Vector3[] aCoordsW, bool separateLines, float lineWidth, LineOptimization lineOptimization, LinePattern linePattern, int linePatternScale, LineAntialias antialias, float[] aValues)
        {
            // Vertex i gets the color built from the integer i, so its color value equals its
            // position in aValues.
            var aColors = new ColorRD[aValues.Length];
            for (int i = 0; i < aColors.Length; i++)
                aColors[i] = ColorRD.FromArgb(i);
            var draw = (DrawData3DDirectX)MakeLineDrawData3D(aCoordsW, separateLines, lineWidth, lineOptimization, linePattern, linePatternScale, antialias, aColors, LineJointMitering.Mitered);

            // Positions and normals are copied from the colored output, and the decoded color
            // selects the value.
            draw.PositionNormalValue = new PositionNormalValue[draw.PrimitiveVerticesWithNormals.Length];
            for (int i = 0; i < draw.PrimitiveVerticesWithNormals.Length; i++)
            {
                draw.PositionNormalValue[i].Position.X = draw.PrimitiveVerticesWithNormals[i].Position.X;
                draw.PositionNormalValue[i].Position.Y = draw.PrimitiveVerticesWithNormals[i].Position.Y;
                draw.PositionNormalValue[i].Position.Z = draw.PrimitiveVerticesWithNormals[i].Position.Z;
                draw.PositionNormalValue[i].Normal = draw.PrimitiveVerticesWithNormals[i].Normal;
                draw.PositionNormalValue[i].Value = aValues[draw.PrimitiveVerticesWithNormals[i].Color];
            }
            // The colored array is cleared so the draw data holds only value vertices, and the
            // vertex data is flagged as changed after the swap.
            draw.PrimitiveVerticesWithNormals = null;

            draw.MarkVertexDataDirty();
            return draw;
        }
    }
}
