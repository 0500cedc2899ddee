/*
 * Builds Direct3D 11 vertex data for filled triangles, triangle strips, walls, surface wireframes
 * and dot grids, and handles panning, render-target saving, device resets, anti-alias changes,
 * clip planes and the scissor rectangle. Most Make methods take a DrawData by ref, reuse it when
 * it is already a DrawData11 and otherwise create one. They then fill one typed vertex array
 * (V2CI, V3CI, V3NCI or TV2) and set VertexCount, VertexStride and CurrentVectorSource to match
 * that array. PrepareRenderTargetSurfaceForSave and EndRenderingForSave bracket a save, and
 * ResetDevice frees and rebuilds the size-dependent resources when the back buffer is resized.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting;
using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.DXGI;
using System;
using System.Threading.Tasks;
using Device11W = SharpDX.Direct3D11.Device;
using DSV = SharpDX.Direct3D11.DepthStencilView;
using RD = ElvaRo.RenderingDefinitions;
using RT11 = SharpDX.Direct3D11.RenderTargetView;
using Texture2D11W = SharpDX.Direct3D11.Texture2D;

namespace ElvaRo.RenderingEngine11
{
	partial class RenderingEngine11 : RenderingEngineBase, RenderingDefinitions.IDebugRE
	{
		#region Methods

		#region Make...

		/// <summary>
		/// Topology and stride are set only when a new DrawData11 is made, so a reused object keeps
		/// its earlier values. V2CI is passed by ref because the helper may replace the array,
		/// which is why VertexCount is read back from its length afterwards.
		/// </summary>
		public override void MakeTriangleDrawData(ref DrawData ddRef, PointFloat[] pf, int color, bool clockwise)
		{
			DrawData11 dd = ddRef as DrawData11;
			if (dd == null)
			{
				dd = new DrawData11(this);
				dd.PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
				// 12 bytes covers the float X, the float Y and the int Color of Vector2ColorInt,
				// at four bytes each.
				dd.VertexStride = 12;
				ddRef = dd;
			}
			MakeTriangleVector2ColorIntArray(ref dd.V2CI, pf, color, clockwise);
			dd.VertexCount = dd.V2CI.Length;
			dd.CurrentVectorSource = DrawData11.VectorSource.V2CI;
			dd.MarkVertexDataDirty();
		}

		public override void MakeTriangleListDrawData(ref DrawData ddRef, PointFloat[] verts, int color)
		{
			// Null or empty input returns at once and leaves ddRef untouched, so the caller keeps
			// whatever data it had before, including null.
			if (verts == null || verts.Length < 1)
			{
				return;
			}

			DrawData11 dd = ddRef as DrawData11;
			if (dd == null)
			{
				dd = new DrawData11(this);
				dd.PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
				dd.VertexStride = 12;
				dd.CurrentVectorSource = DrawData11.VectorSource.V2CI;
				ddRef = dd;
			}

			int len = verts.Length;
			// A new array is made only when the length changes. An array of the same length is
			// reused, and every element of it is overwritten below.
			if (dd.V2CI == null || dd.V2CI.Length != len)
			{
				dd.V2CI = new Vector2ColorInt[len];
			}
			// Below 100,000 vertices the copy runs on one thread. At 100,000 or more it runs
			// through Parallel.For, which is safe to split because each index writes only its own
			// element.
			if (len < 100000)
			{
				for (int i = 0; i < len; ++i)
				{
					dd.V2CI[i].X = verts[i].X;
					dd.V2CI[i].Y = verts[i].Y;
					dd.V2CI[i].Color = color;
				}

			}
			else
			{
				Parallel.For(0, len, SM.DefaultParallelOptions, i =>
				{
					dd.V2CI[i].X = verts[i].X;
					dd.V2CI[i].Y = verts[i].Y;
					dd.V2CI[i].Color = color;
				});
			}
			dd.VertexCount = len;
			dd.MarkVertexDataDirty();
		}

		/// <summary>
		/// Works like MakeTriangleListDrawData, but a newly created object uses TriangleStrip
		/// topology, so every vertex after the second adds a triangle.
		/// </summary>
		public override void MakeTriangleStripDrawData(ref DrawData ddRef, PointFloat[] verts, int color)
		{
			if (verts == null || verts.Length < 1)
			{
				return;
			}

			DrawData11 dd = ddRef as DrawData11;
			if (dd == null)
			{
				dd = new DrawData11(this);
				dd.PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.TriangleStrip;
				dd.VertexStride = 12;
				dd.CurrentVectorSource = DrawData11.VectorSource.V2CI;
				ddRef = dd;
			}

			int len = verts.Length;
			if (dd.V2CI == null || dd.V2CI.Length != len)
			{
				dd.V2CI = new Vector2ColorInt[len];
			}
			if (len < 100000)
			{
				for (int i = 0; i < len; ++i)
				{
					dd.V2CI[i].X = verts[i].X;
					dd.V2CI[i].Y = verts[i].Y;
					dd.V2CI[i].Color = color;
				}

			}
			else
			{
				Parallel.For(0, len, SM.DefaultParallelOptions, i =>
				{
					dd.V2CI[i].X = verts[i].X;
					dd.V2CI[i].Y = verts[i].Y;
					dd.V2CI[i].Color = color;
				});
			}
			dd.VertexCount = len;
			dd.MarkVertexDataDirty();
		}

		/// <summary>
		/// Works like the 2D strip overload, but it fills V3CI with X, Y and Z. Stride, topology
		/// and vector source are set only when the object is newly created.
		/// </summary>
		public override void MakeTriangleStripDrawData(ref DrawData ddRef, PointFloat3D[] verts, int color)
		{
			if (verts == null || verts.Length < 1)
			{
				return;
			}

			DrawData11 dd = ddRef as DrawData11;
			if (dd == null)
			{
				dd = new DrawData11(this);
				dd.PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.TriangleStrip;
				// The 16-byte stride matches Vector3ColorInt (three floats and one int). Any change to
				// Vector3ColorInt must be checked against this value.
				dd.VertexStride = 16;
				dd.CurrentVectorSource = DrawData11.VectorSource.V3CI;
				ddRef = dd;
			}

			int len = verts.Length;
			// The array is reallocated only when the vertex count changes.
			if (dd.V3CI == null || dd.V3CI.Length != len)
			{
				dd.V3CI = new Vector3ColorInt[len];
			}
			if (len < 100000)
			{
				for (int i = 0; i < len; ++i)
				{
					dd.V3CI[i].Position.X = verts[i].X;
					dd.V3CI[i].Position.Y = verts[i].Y;
					dd.V3CI[i].Position.Z = verts[i].Z;
					dd.V3CI[i].Color = color;
				}

			}
			else
			{
				Parallel.For(0, len, SM.DefaultParallelOptions, i =>
				{
					dd.V3CI[i].Position.X = verts[i].X;
					dd.V3CI[i].Position.Y = verts[i].Y;
					dd.V3CI[i].Position.Z = verts[i].Z;
					dd.V3CI[i].Color = color;
				});
			}
			dd.VertexCount = len;
			dd.MarkVertexDataDirty();
		}

		/// <summary>
		/// Always returns a new DrawData11 and never reuses one. aRegularVerts must not be null,
		/// and its normals are recalculated in place before they are copied.
		/// </summary>
		public override DrawData MakeWallDrawDataFromTriangleList(PointFloat3DNormal[] aRegularVerts, PointFloat3DNormal[] aGridWallVerts)
		{
			CalculateNormalsForNonIndexedTrianglesForPointFloat3D(aRegularVerts, true, true);

			DrawData11 dd = new DrawData11(this);
			dd.PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.TriangleList;

			// A null aGridWallVerts counts as zero wall vertices, so only the regular vertices are
			// copied.
			int iRegularVertexCount = aRegularVerts.Length;
			int iWallVertexCount = 0;
			if (aGridWallVerts != null)
			{
				iWallVertexCount = aGridWallVerts.Length;
			}

			// Regular vertices come first and wall vertices follow them. For example, 6 regular
			// and 3 wall vertices give 9 entries, and the wall vertices sit at indices 6 to 8.
			dd.V3NCI = new Vector3Normal3ColorInt[iRegularVertexCount + iWallVertexCount];

			Parallel.For(0, iRegularVertexCount, SM.DefaultParallelOptions, i =>
			{
				int iIndex = i;
				dd.V3NCI[iIndex].Position.X = aRegularVerts[i].X;
				dd.V3NCI[iIndex].Position.Y = aRegularVerts[i].Y;
				dd.V3NCI[iIndex].Position.Z = aRegularVerts[i].Z;
				dd.V3NCI[iIndex].Normal.X = aRegularVerts[i].NX;
				dd.V3NCI[iIndex].Normal.Y = aRegularVerts[i].NY;
				dd.V3NCI[iIndex].Normal.Z = aRegularVerts[i].NZ;
				dd.V3NCI[iIndex].Color = aRegularVerts[i].Color;
			});

			// Each wall vertex is written at iRegularVertexCount plus its own index, so the two
			// parallel loops never write the same element.
			int iVertexStartIndex = iRegularVertexCount;
			Parallel.For(0, iWallVertexCount, SM.DefaultParallelOptions, i =>
			{
				int iIndex = iVertexStartIndex + i;
				dd.V3NCI[iIndex].Position.X = aGridWallVerts[i].X;
				dd.V3NCI[iIndex].Position.Y = aGridWallVerts[i].Y;
				dd.V3NCI[iIndex].Position.Z = aGridWallVerts[i].Z;
				dd.V3NCI[iIndex].Normal.X = aGridWallVerts[i].NX;
				dd.V3NCI[iIndex].Normal.Y = aGridWallVerts[i].NY;
				dd.V3NCI[iIndex].Normal.Z = aGridWallVerts[i].NZ;
				dd.V3NCI[iIndex].Color = aGridWallVerts[i].Color;
			});

			dd.VertexCount = iRegularVertexCount + iWallVertexCount;
			// 28 bytes covers three position floats, three normal floats and one int color, at
			// four bytes each.
			dd.VertexStride = 28;
			dd.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
			return dd;
		}
		#endregion

		/// <summary>
		/// Input that is not a DrawData11 is ignored. New arrays are built instead of shifting the
		/// old ones in place, so any other reference to the old array still sees the unshifted
		/// coordinates. TV2 is checked before V2CI, and data holding neither of them throws. For
		/// example, the point (10, 5) panned by (2, -1) becomes (12, 4).
		/// </summary>
		public override void PanDrawData(DrawData dd, float panX, float panY)
		{
			DrawData11 dd11 = dd as DrawData11;
			if (dd11 == null)
			{
				return;
			}
			dd11.MarkVertexDataDirty();
			if (dd11.TV2 != null)
			{
				int iCount = dd11.TV2.Length;
				TextureVector2[] aInput = dd11.TV2;
				// Each vertex is copied whole, so tex and Color are kept, and only X and Y move.
				TextureVector2[] aOutput = new TextureVector2[iCount];

				for (int i = 0; i < iCount; ++i)
				{
					aOutput[i] = aInput[i];
					aOutput[i].X = aInput[i].X + panX;
					aOutput[i].Y = aInput[i].Y + panY;
				}
				dd11.TV2 = aOutput;
			}
			else if (dd11.V2CI != null)
			{
				int iCount = dd11.V2CI.Length;
				Vector2ColorInt[] aInput = dd11.V2CI;
				// Here X, Y and Color are each set one by one, so every field of Vector2ColorInt
				// is carried over.
				Vector2ColorInt[] aOutput = new Vector2ColorInt[iCount];

				for (int i = 0; i < iCount; ++i)
				{
					aOutput[i].X = aInput[i].X + panX;
					aOutput[i].Y = aInput[i].Y + panY;
					aOutput[i].Color = aInput[i].Color;
				}
				dd11.V2CI = aOutput;
			}
			else
			{
				throw new System.Exception("Trying to pan 3D/4D vector");
			}
		}

		/// <summary>
		/// Switches on counter-clockwise culling and clears the projection and view flags. It also
		/// resets the world matrix to identity, turns the material off and clears the clip-plane
		/// mask, and then sets up the per-object 3D buffer.
		/// </summary>
		public override void PrepareFor3D(bool flatShading)
		{
			SetRenderState(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
			m_bPMSet = false;
			m_bVMSet = false;
			m_worldMatrix = Matrix.Identity;
			m_bMaterialEnabled = false;
			m_i3DClipPlaneMask = 0;
			Initialize3DBufferPerObject();
		}

		public override void PrepareRenderTargetSurfaceForSave(int width, int height)
		{
			// The size counts as changed when either dimension differs from the back buffer size
			// stored at the last call.
			m_bSizeChanged = m_iBackBufferW != width || m_iBackBufferH != height;
			m_iBackBufferW = width;
			m_iBackBufferH = height;
			if (this.m_bIsWPFControl)
				m_bUseSaveSurface = true;
			// After a resize, the render view, stencil view and stencil texture are released so
			// that they are not reused at the old size.
			if (m_bSizeChanged)
			{
				DisposeItem(ref m_renderView);
				DisposeItem(ref m_stencilView);
				DisposeItem(ref m_stencilTexture);
			}
		}

		/// <summary>
		/// Undoes PrepareRenderTargetSurfaceForSave. In WPF mode it stops using the save surface,
		/// frees the save surface and save buffer, and restores the render target that was active
		/// before the save. The index is reset to -1 once it has been restored.
		/// </summary>
		public override void EndRenderingForSave(int width, int height)
		{
			m_bSizeChanged = m_iBackBufferW != width || m_iBackBufferH != height;

			m_iBackBufferW = width;
			m_iBackBufferH = height;
			if (this.m_bIsWPFControl)
			{
				m_bUseSaveSurface = false;
				m_TextureUVContainer.DisposeItem(ref m_iSaveSurfaceId);
				DisposeItem(ref m_saveBuffer);
				// The index has to be restored before GetItem runs, because the lookup uses it.
				m_iRenderTarget = m_iRenderTargetBeforeSave;
				m_renderTarget = (TextureUV)m_TextureUVContainer.GetItem(m_iRenderTarget);
				m_iRenderTargetBeforeSave = -1;
			}
			if (m_bSizeChanged)
			{
				DisposeItem(ref m_renderView);
				DisposeItem(ref m_stencilView);
				DisposeItem(ref m_stencilTexture);
			}
		}

		/// <summary>
		/// renderingPoints is indexed as [column][row]. The grid has iVertexRows*(iVertexCols-1)
		/// horizontal segments plus iVertexCols*(iVertexRows-1) vertical ones, with two vertices
		/// for each segment. For example, 3 columns and 2 rows give 2*2 + 3*1 = 7 segments and 14
		/// vertices. A 1x1 grid gives an empty array.
		/// </summary>
		public override DrawData RebuildWireframeInner(ElvaRo.RenderingDefinitions.IntensityRenderingPoint[][] renderingPoints,
				int iVertexCols,
				int iVertexRows,
				SurfaceWireframeType wireframeType,
				ElvaRo.RenderingDefinitions.ColorRD lineColor,
				float width,
				LinePattern linePattern,
				int linePatternScale,
				LineAntialias lineAA)
		{
			// When this is true, each vertex takes its color from its source point instead of from
			// lineColor.
			bool bPointColored = (wireframeType == SurfaceWireframeType.WireframeSourcePointColored ||
								  wireframeType == SurfaceWireframeType.DotsSourcePointColored);

			ElvaRo.RenderingEngine.DrawData ddWireframe = null;
			int argb = lineColor.ToArgb();
			if (wireframeType == SurfaceWireframeType.Wireframe ||
				wireframeType == SurfaceWireframeType.WireframePalettedByValue ||
				wireframeType == SurfaceWireframeType.WireframeSourcePointColored)
			{
				// Thick or patterned lines are built by MakeLineDrawData with the single argb
				// color. In this branch, point colors and palette values are not used.
				if (width > 1.0f || linePattern != LinePattern.Solid)
				{
					PointFloat[] aVertexArray = new PointFloat[(iVertexRows * (iVertexCols - 1)
												+ iVertexCols * (iVertexRows - 1)) * 2];
					int iPointer = 0;

					// All horizontal segments are written first, row by row. The vertical segments
					// follow, column by column, so iPointer ends exactly at the end of the array.
					for (int iRow = 0; iRow < iVertexRows; ++iRow)
					{
						for (int iCol = 1; iCol < iVertexCols; ++iCol)
						{
							aVertexArray[iPointer].X = renderingPoints[iCol - 1][iRow].X;
							aVertexArray[iPointer].Y = renderingPoints[iCol - 1][iRow].Y;
							aVertexArray[iPointer + 1].X = renderingPoints[iCol][iRow].X;
							aVertexArray[iPointer + 1].Y = renderingPoints[iCol][iRow].Y;
							iPointer += 2;
						}
					}
					for (int iCol = 0; iCol < iVertexCols; ++iCol)
					{
						for (int iRow = 1; iRow < iVertexRows; ++iRow)
						{
							aVertexArray[iPointer].X = renderingPoints[iCol][iRow - 1].X;
							aVertexArray[iPointer].Y = renderingPoints[iCol][iRow - 1].Y;
							aVertexArray[iPointer + 1].X = renderingPoints[iCol][iRow].X;
							aVertexArray[iPointer + 1].Y = renderingPoints[iCol][iRow].Y;
							iPointer += 2;
						}
					}

					ddWireframe = MakeLineDrawData(
										aVertexArray,
										true,
										width,
										linePattern,
										linePatternScale,
										lineAA,
										argb,
										LineJointMitering.Mitered,
										false,
										false);
				}
				else
				{
					//Single pixel line w/o Z shift
					if (wireframeType == SurfaceWireframeType.WireframePalettedByValue)
					{
						//Paletted
						DrawData11 dd = new DrawData11(this);
						// Single-pixel paletted lines use LineList, so each pair of consecutive
						// vertices forms one segment.
						dd.PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.LineList;

						TextureVector2[] aVertexArray = new TextureVector2[(iVertexRows * (iVertexCols - 1)
													+ iVertexCols * (iVertexRows - 1)) * 2];
						int iPointer = 0;

						for (int iRow = 0; iRow < iVertexRows; ++iRow)
						{
							for (int iCol = 1; iCol < iVertexCols; ++iCol)
							{
								aVertexArray[iPointer].X = renderingPoints[iCol - 1][iRow].X;
								aVertexArray[iPointer].Y = renderingPoints[iCol - 1][iRow].Y;
								// tex.Y carries the point's Value for the palette, and tex.X stays
								// at its default of zero.
								aVertexArray[iPointer].tex.Y = renderingPoints[iCol - 1][iRow].Value;
								aVertexArray[iPointer + 1].X = renderingPoints[iCol][iRow].X;
								aVertexArray[iPointer + 1].Y = renderingPoints[iCol][iRow].Y;
								aVertexArray[iPointer + 1].tex.Y = renderingPoints[iCol][iRow].Value;
								iPointer += 2;
							}
						}
						for (int iCol = 0; iCol < iVertexCols; ++iCol)
						{
							for (int iRow = 1; iRow < iVertexRows; ++iRow)
							{
								aVertexArray[iPointer].X = renderingPoints[iCol][iRow - 1].X;
								aVertexArray[iPointer].Y = renderingPoints[iCol][iRow - 1].Y;
								aVertexArray[iPointer].tex.Y = renderingPoints[iCol][iRow - 1].Value;
								aVertexArray[iPointer + 1].X = renderingPoints[iCol][iRow].X;
								aVertexArray[iPointer + 1].Y = renderingPoints[iCol][iRow].Y;
								aVertexArray[iPointer + 1].tex.Y = renderingPoints[iCol][iRow].Value;
								iPointer += 2;
							}
						}
						dd.TV2 = aVertexArray;
						dd.VertexCount = aVertexArray.Length;
						// 4 * 5 bytes covers X, Y, the two tex components and Color.
						dd.VertexStride = 4 * 5;
						dd.CurrentVectorSource = DrawData11.VectorSource.TV2;
						ddWireframe = dd;
					}
					else
					{
						// co is the segment count from the formula above, and the color array runs
						// parallel to the vertex array, one entry per vertex.
						int co = (iVertexRows * (iVertexCols - 1)
														  + iVertexCols * (iVertexRows - 1)); 
						PointFloat[] aVertexArray = new PointFloat[co * 2];
						int[] aVertexColorArray = new int[co * 2];
						int iPointer = 0;

						for (int iRow = 0; iRow < iVertexRows; ++iRow)
						{
							for (int iCol = 1; iCol < iVertexCols; ++iCol)
							{
								aVertexArray[iPointer].X = renderingPoints[iCol - 1][iRow].X;
								aVertexArray[iPointer].Y = renderingPoints[iCol - 1][iRow].Y;
								if (bPointColored)
								{
									aVertexColorArray[iPointer] = renderingPoints[iCol - 1][iRow].Color;
								}
								else
								{
									aVertexColorArray[iPointer] = argb;
								}

								aVertexArray[iPointer + 1].X = renderingPoints[iCol][iRow].X;
								aVertexArray[iPointer + 1].Y = renderingPoints[iCol][iRow].Y;
								if (bPointColored)
								{
									aVertexColorArray[iPointer + 1] = renderingPoints[iCol][iRow].Color;
								}
								else
								{
									aVertexColorArray[iPointer + 1] = argb;
								}

								iPointer += 2;
							}
						}
						for (int iCol = 0; iCol < iVertexCols; ++iCol)
						{
							for (int iRow = 1; iRow < iVertexRows; ++iRow)
							{
								aVertexArray[iPointer].X = renderingPoints[iCol][iRow - 1].X;
								aVertexArray[iPointer].Y = renderingPoints[iCol][iRow - 1].Y;
								if (bPointColored)
								{
									aVertexColorArray[iPointer] = renderingPoints[iCol][iRow - 1].Color;
								}
								else
								{
									aVertexColorArray[iPointer] = argb;
								}

								aVertexArray[iPointer + 1].X = renderingPoints[iCol][iRow].X;
								aVertexArray[iPointer + 1].Y = renderingPoints[iCol][iRow].Y;
								if (bPointColored)
								{
									aVertexColorArray[iPointer + 1] = renderingPoints[iCol][iRow].Color;
								}
								else
								{
									aVertexColorArray[iPointer + 1] = argb;
								}

								iPointer += 2;
							}
						}

						// A width of 1, a solid pattern and no antialiasing match the single-pixel
						// case. ddWireframe is still null here and is passed by ref for
						// MakeLineDrawData to fill.
						MakeLineDrawData(RD.LineDrawDataType.Undefined,
							ref ddWireframe,
							aVertexArray,
							true,
							1.0f,
							LinePattern.Solid,
							1,
							LineAntialias.None,
							argb,
							RD.LineJointMitering.Mitered,
							true,
							false,
							aVertexColorArray);
					}
				}
			}

			// This is a separate if rather than an else. The wireframe and dot types tested here
			// do not overlap, so at most one of the two blocks runs. Any other type returns null.
			if (wireframeType == SurfaceWireframeType.Dots ||
				wireframeType == SurfaceWireframeType.DotsPaletted ||
				wireframeType == SurfaceWireframeType.DotsSourcePointColored)
			{
				if (wireframeType == SurfaceWireframeType.DotsPaletted)
				{
					//Paletted
					DrawData11 dd = new DrawData11(this);
					dd.PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.PointList;

					// Dots need one vertex per grid point, rows times columns, stored in row-major
					// order with the row as the outer loop.
					TextureVector2[] aVertexArray = new TextureVector2[iVertexRows * iVertexCols];
					int iPointer = 0;

					for (int iRow = 0; iRow < iVertexRows; ++iRow)
					{
						for (int iCol = 0; iCol < iVertexCols; ++iCol)
						{
							aVertexArray[iPointer].X = renderingPoints[iCol][iRow].X;
							aVertexArray[iPointer].Y = renderingPoints[iCol][iRow].Y;
							// As with paletted lines, the point's Value goes into tex.Y and no
							// color is set.
							aVertexArray[iPointer].tex.Y = renderingPoints[iCol][iRow].Value;
							++iPointer;
						}
					}
					dd.TV2 = aVertexArray;
					dd.VertexCount = aVertexArray.Length;
					dd.VertexStride = 4 * 5;
					dd.CurrentVectorSource = DrawData11.VectorSource.TV2;
					ddWireframe = dd;
				}
				else
				{
					// The non-paletted dots path uses per-point colors when bPointColored is true,
					// and lineColor otherwise.
					int iColorInts = argb;
					DrawData11 dd = new DrawData11(this);
					dd.PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.PointList;

					TextureVector2[] aVertexArray = new TextureVector2[iVertexRows * iVertexCols];
					int iPointer = 0;

					for (int iRow = 0; iRow < iVertexRows; ++iRow)
					{
						for (int iCol = 0; iCol < iVertexCols; ++iCol)
						{
							aVertexArray[iPointer].X = renderingPoints[iCol][iRow].X;
							aVertexArray[iPointer].Y = renderingPoints[iCol][iRow].Y;
							if (bPointColored)
							{
								aVertexArray[iPointer].Color = renderingPoints[iCol][iRow].Color;
							}
							else
							{
								aVertexArray[iPointer].Color = iColorInts;
							}

							++iPointer;
						}
					}
					dd.TV2 = aVertexArray;
					dd.VertexCount = aVertexArray.Length;
					dd.VertexStride = 4 * 5;
					dd.CurrentVectorSource = DrawData11.VectorSource.TV2;
					// This branch passes its data to UpdateVertexBuffer before returning.
					UpdateVertexBuffer(ref dd, false);
					ddWireframe = dd;
				}
			}
			return ddWireframe;
		}

		public override void RecreateGraphicsDevice(int iWidth, int iHeight, bool isXP)
		{
		}

		public override PointFloat[] RemoveSubsequentDuplicatePoints(PointFloat[] points)
		{
			// Delegates to the shared inner implementation.
			return RemoveSubsequentDuplicatePointsInner(points);
		}

		public override bool ResetDevice(int width, int height, bool isXP)
		{
			// Returns false without changing anything if there is no device or if the device has
			// already been removed.
			if (this.m_device == null)
				return false;
			if (this.m_device.DeviceRemovedReason.Failure)
				return false;
			m_bSizeChanged = true;
			// The context is flushed before any resource is disposed, so that queued commands do
			// not point to freed resources.
			m_context.Flush();
			m_iBackBufferW = width;
			m_iBackBufferH = height;

			DisposeItem(ref m_surfaceD9Wpf);
			DisposeItem(ref m_tex2DHWNoMSWpf);
			DisposeItem(ref m_tex2DWarpNoMSWpf);
			PreResizeD2D();
			DisposeItem(ref m_auxBuffer);
			DisposeItem(ref m_saveBuffer);
			DisposeItem(ref m_renderView);
			DisposeItem(ref m_stencilView);
			DisposeItem(ref m_stencilTexture);

			// Render target and save surface textures live in m_TextureUVContainer and are freed
			// through it by their ids.
			if (m_iRenderTarget >= 0)
				m_TextureUVContainer.DisposeItem(ref m_iRenderTarget);  
			if (0 <= m_iSaveSurfaceId)
				m_TextureUVContainer.DisposeItem(ref m_iSaveSurfaceId);
			if (m_renderTarget != null)
			{
				// A render target that is still registered and not yet disposed is reported as a
				// recoverable error and then removed from the container.
				if (m_TextureUVContainer.GetItem(m_renderTarget.ID) != null && !m_renderTarget.IsDisposed)
				{
					EmitEngineMessage(MessageSeverity.RecoverableError,
									  EngineMessageType.ResourceHandlingError,
									  "Renderging target not released",
									  "A reference to the texture used as rendering target was left alive. This should not result in memory leak, but might cause graphical glitches or in worst case access violation exceptions.",
									  this,
									  m_renderTarget,
									  DateTime.Now);

					m_TextureUVContainer.DisposeItem(ref m_renderTarget.ID);
				}
				DisposeItem(ref m_renderTarget);
			}
			m_iRenderTarget = -1;
			DisposeItem(ref m_backBuffer);
			// A buffer count of 0 and Format.Unknown keep the swap chain's existing buffer count
			// and format. A headless engine has no swap chain to resize.
			if (!m_bHeadless)
				m_swapChain.ResizeBuffers(0, m_iBackBufferW, m_iBackBufferH, SharpDX.DXGI.Format.Unknown, SharpDX.DXGI.SwapChainFlags.AllowModeSwitch);
			// The new back buffer is created at the updated size and bound before the depth buffer
			// is checked.
			SetRenderTarget(CreateBackBuffer(m_iBackBufferW, m_iBackBufferH));

			m_bSizeChanged = false;

			// A device lost during the resize throws, passing on the removal code.
			if (this.m_device.DeviceRemovedReason.Failure)
				throw new ElvaRo.RenderingEngine.RenderEngineException("Rendering device error occured on resize.", this.m_device.DeviceRemovedReason.Code);

			// The depth stencil is rebuilt when it is missing or when its size no longer matches
			// the back buffer.
			if (m_stencilTexture == null || (m_iBackBufferW != m_stencilTexture.Description.Width ||
				m_iBackBufferH != m_stencilTexture.Description.Height))
			{
				this.CreateDepthStencilView();
			}

			if (this.m_device.DeviceRemovedReason.Failure)
				return false;
			return true;
		}

		public override bool ReusingAATextureAsRenderTargetSupported()
		{
			return m_bReusingAATextureAsRenderTargetSupported;
		}

		public override void SetPrimitiveVerticesPalettedByValue(bool v)
		{
		}

		/// <summary>
		/// Nothing happens when the factor is unchanged. Otherwise the engine is fully
		/// reinitialized, and the factor in effect afterwards is written back to the caller.
		/// </summary>
		public override void SetAntiAliasFactor(ref uint factor)
		{
			if (m_uiAntiAliasFactor != factor)
			{
				m_uiAntiAliasFactor = factor;
				this.Initialize(m_parentControl, this.GenInitSettings());
				factor = m_uiAntiAliasFactor;
			}
		}

		/// <summary>
		/// Captures the current configuration, so that reinitializing changes only what was altered
		/// before the call. m_bHardwareDevice selects between the hardware and WARP device types.
		/// </summary>
		private EngineInitSettings GenInitSettings()
		{
			return new EngineInitSettings()
			{
				antiAliasFactor = m_uiAntiAliasFactor,
				D2DEnabled = m_bD2DEnabled,
				designMode = m_bDesignMode,
				deviceType = m_bHardwareDevice ? ElvaRo.RenderingDefinitions.DeviceType.D3D11Hardware : ElvaRo.RenderingDefinitions.DeviceType.D3D11WARP,
				DpiAware = m_bDpiAware,
				fontQuality = m_fontsQuality,
				forceDeviceCreateOnResize = m_bForceRecreateDeviceOnResize,
				gpuPreference = m_gpuPrefence,
				HeadlessMode = m_bInHeadlessMode,
				sizeDPIFactor = m_sizeDpiFactor,
				waitForVSync = m_bVSync,
				wpfControl = m_bIsWPFControl
			};
		}

		/// <summary>
		/// Only stores the plane in the clip-plane buffer. Indices 0 to 5 map to CP1 to CP6, and
		/// any other index is ignored.
		/// </summary>
		public override void SetClipPlane(int plane, SharpDX.Mathematics.Interop.RawVector4 planeNormal)
		{
			if (plane == 0)
				m_bufferClipPlanes.CP1 = (Vector4)planeNormal;
			else if (plane == 1)
				m_bufferClipPlanes.CP2 = (Vector4)planeNormal;
			else if (plane == 2)
				m_bufferClipPlanes.CP3 = (Vector4)planeNormal;
			else if (plane == 3)
				m_bufferClipPlanes.CP4 = (Vector4)planeNormal;
			else if (plane == 4)
				m_bufferClipPlanes.CP5 = (Vector4)planeNormal;
			else if (plane == 5)
				m_bufferClipPlanes.CP6 = (Vector4)planeNormal;
		}

		public override void SetClipRect(RectangleRD value)
		{
			// The same rectangle as last time returns early, with no state change.
			if (m_lastClipRect == value)
			{
				return;
			}
			m_lastClipRect = value;
			bool bRasterizerStateChanged = true;
			// Scissoring is on exactly when the rectangle is not empty. The rasterizer state is
			// flagged for rebuild only when this setting actually flips.
			if (m_rsDesc.IsScissorEnabled == (SharpDX.Mathematics.Interop.RawBool)!value.IsEmpty)
			{
				bRasterizerStateChanged = false;
			}

			if (bRasterizerStateChanged)
			{
				m_rsDesc.IsScissorEnabled = (SharpDX.Mathematics.Interop.RawBool)!value.IsEmpty;
				m_bRasterizerStateChanged = true;
			}

			// The rectangle is always applied, and its edges are truncated to integers.
			m_context.Rasterizer.SetScissorRectangle((int)value.Left, (int)value.Top, (int)value.Right, (int)value.Bottom);
		}

		public override void SetDepthStencilSurface(object surface)
		{
			// The object must be a Direct3D 11 Texture2D, or the cast throws.
			m_stencilTexture = (Texture2D11W)surface;
		}

		public override void SetFontsQuality(FontsRenderingQuality quality)
		{
			// The quality is stored before the change is announced, so handlers read the new
			// value.
			m_fontsQuality = quality;
			this.TextFontQualityChanged();
		}

		public override void SetForceRecreateDeviceOnResize(bool value)
		{
			m_bForceRecreateDeviceOnResize = value;
		}
		#endregion
	}
}
