/*
 * Builds Direct3D 11 draw data for intensity grid surfaces, for lines with tips at their ends, and
 * for lines with a color per point. MakeIntensityDrawData copies a jagged array of rendering
 * points, indexed by column and then row, into a row-major vertex array in parallel, builds six
 * triangle indices per cell, creates dynamic index buffers, and for static optimization hands the
 * data to the ref slots of sweep page 0 or 1. MakeLineAndArrowTips builds the begin and end tips,
 * pulls the line ends back behind arrow and caliper tips, and passes the result to the
 * single-color MakeLineDrawData overload. The colored MakeLineDrawData picks a plain line list or
 * strip for solid one-pixel lines and a triangulation for the rest. A DrawData passed by ref is
 * reused when it is already a DrawData11.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingProperties;
using ElvaRo.WPF.Charting;
using Buffer = SharpDX.Direct3D11.Buffer;
using SharpDX.Direct3D11;
using SharpDX.Direct3D;
using SharpDX;
using Vector4 = SharpDX.Vector4;
using Color = SharpDX.Color;
using Size = System.Drawing.Size;

namespace ElvaRo.RenderingEngine11
{
    /// <summary>
    /// Manage Direct3D 11 specific rendering engine functions.
    /// </summary>
    partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        #region IntensityGrid

		/// <summary>
		/// Fills one vertex per grid node and two triangles (six indices) per cell. A vertex sits
		/// at col + row * iVertexCols, so the vertex array is row-major even though renderingPoints
		/// is indexed by column first. Example: 3 by 2 vertices give 2 by 1 cells and 12 indices,
		/// and the vertex at column 1, row 1 lands at slot 4. iVertexCount must be at least
		/// iVertexCols * iVertexRows, and iTriangleCount at least twice the cell count, or the
		/// parallel writes run past the arrays.
		/// </summary>
		public override void MakeIntensityDrawData(double xAxisMin, double xAxisMax, bool xAxisReversed, int sweepPageIndex, float graphSegmentTop, float graphSegmentHeight, int iVertexCols, int iVertexRows, out DrawData ddIntensity, out DrawData ddCross, out DrawData ddNodes, int iVertexCount, int iTriangleCount, out int vertexStrideSize, bool mouseInteraction, IntensitySeriesOptimization optimization, IntensityFillStyle fillStyle, ContourLineTypeXY contourLineType, SurfaceWireframeType wireframeType, bool columnFirst, bool useCrossTriangulating, bool showNodes, int toneColor, IntensityRenderingPoint[][] renderingPoints, ref object vbStaticSurface0, ref object ibStaticSurface0, ref object vbStaticSurface1, ref object ibStaticSurface1, ref object ibStaticSurfaceCross0, ref  object ibStaticSurfaceCross1, ref int staticSurfaceDrawDataType, ref bool intensityGridIsTooBig)
		{
			// All three outputs start null, so they stay defined when createDD is false and when a
			// buffer exception is caught.
			ddNodes = null;
			ddCross = null;
			ddIntensity = null;

			// This stride goes back to the caller; in the static branch
			// StoreVertexBufferDataFromVertices overwrites it.
			vertexStrideSize = 24;	// ToneColoredIndexedTriangleDrawData

            // Each direction has one cell fewer than vertices. With a single vertex row or column
            // there are no cells and no indices are written.
            int iCellCols = iVertexCols - 1;
            int iCellRows = iVertexRows - 1;

			bool useNonIndexedTriangles = true;	// Cannot use indexed trianges, because directx11 is not compatible with shaders
			// Static buffers are kept only for the StaticData and DynamicValuesData optimizations,
			// and mouse interaction below turns them off again.
			bool staticData = (optimization == IntensitySeriesOptimization.StaticData || optimization == IntensitySeriesOptimization.DynamicValuesData) && useNonIndexedTriangles;
			if (mouseInteraction)
				staticData = false;	// Mouse interaction is for editing so fast updates are needed.

			// FastPalettedZones sets both flags, FastColorZones sets only the zone flag, and
			// PalettedLine sets only the colored iso-line flag.
			bool contourLinesFromColorZones = contourLineType == ContourLineTypeXY.FastColorZones || contourLineType == ContourLineTypeXY.FastPalettedZones;
			bool contourLinesColoredIsoLines = contourLineType == ContourLineTypeXY.FastPalettedZones || contourLineType == ContourLineTypeXY.PalettedLine;

			// When this is false, no draw data is built and all three outputs stay null.
			bool createDD = fillStyle != IntensityFillStyle.None | contourLinesFromColorZones | mouseInteraction;     // IMPORTANT NOTE: Intensity grid fill is only used to stop rendering wrong colors in series

			if (createDD)
			{
				DrawData11 dd = new DrawData11(this);
				dd.TV2 = new TextureVector2[iVertexCount];
				dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
                dd.VertexCount = iVertexCount;
				dd.VertexStride = 24;	// ToneColoredIndexedTriangleDrawData;
				dd.CurrentVectorSource = DrawData11.VectorSource.TV2;

				// The node arrays exist only when nodes are shown; the loop checks showNodes
				// before writing to them.
				PointFloat[] aCenterPoints = showNodes ? new PointFloat[iVertexCount] : null;
				int[] aSurfacePointColors = showNodes ? new int[iVertexCount] : null;
				TextureVector2[] aTV2 = dd.TV2;
				// Three indices per triangle are allocated, while the loop writes six per cell, so
				// this length holds only if iTriangleCount is twice the cell count.
				int iTriangleIndices = iTriangleCount * 3;
				UInt32[] aIndices = new UInt32[iTriangleIndices];
				// A reversed X axis swaps the second and third index of every triangle, which
				// reverses its winding order.
				bool bReverseTriangleCoords = xAxisReversed;
				UInt32[] aCrossIndices = useCrossTriangulating ? new UInt32[iTriangleIndices] : null;
                // Each column runs as its own parallel task. Vertex slots and cell index ranges
                // (cell col + row * iCellCols) differ from column to column, so the tasks write
                // disjoint parts of the shared arrays.
                Parallel.For(0, iVertexCols, (iVertexCol) => { unsafe {
					// The column array is pinned so the row loop can walk it with a pointer, and
					// it must hold at least iVertexRows points.
					fixed (IntensityRenderingPoint* pVertexCol = renderingPoints[iVertexCol]) {
						IntensityRenderingPoint* pVertex = pVertexCol;
						for (int iVertexRow = 0; iVertexRow < iVertexRows; iVertexRow++) {
							int iCurVertex = iVertexCol + iVertexRow * iVertexCols;
							float x = pVertex->X, y = pVertex->Y;
							aTV2[iCurVertex].X = x;
							aTV2[iCurVertex].Y = y;
							// The point value travels in the texture Y component of the vertex,
							// separate from its color.
							aTV2[iCurVertex].tex.Y = (float)pVertex->Value;
							// Fill styles other than None, Toned and FromSurfacePoints leave the
							// vertex color at the array's zero default.
							switch (fillStyle) {
								case IntensityFillStyle.None:
								case IntensityFillStyle.Toned:
									aTV2[iCurVertex].Color = toneColor;
									break;
								case IntensityFillStyle.FromSurfacePoints:
									aTV2[iCurVertex].Color = pVertex->Color;
									break;
							}
							if (showNodes) {
								aCenterPoints[iCurVertex].X = x;
								aCenterPoints[iCurVertex].Y = y;
								aSurfacePointColors[iCurVertex] = pVertex->Color;
							}
							// Only a vertex at the top-left corner of a cell writes indices, so
							// the last column and the last row write none.
							if (iVertexCol < iCellCols && iVertexRow < iCellRows) {
								// Example with iVertexCols 3 and iCellCols 2: the cell at column
								// 1, row 0 starts at index 6 and gets triangles (1,2,4) and
								// (4,2,5); with a reversed axis it gets (1,4,2) and (4,5,2).
								int iCurIndex = (iVertexCol + iVertexRow * iCellCols) * 6;
								aIndices[iCurIndex + 0] = (UInt32) (iVertexRow * iVertexCols + iVertexCol);
								aIndices[iCurIndex + 3] = (UInt32) ((iVertexRow + 1) * iVertexCols + iVertexCol);
								if (bReverseTriangleCoords) {
									aIndices[iCurIndex + 2] = (UInt32) (iVertexRow * iVertexCols + iVertexCol + 1);
									aIndices[iCurIndex + 1] = (UInt32) ((iVertexRow + 1) * iVertexCols + iVertexCol);

									aIndices[iCurIndex + 5] = (UInt32) (iVertexRow * iVertexCols + iVertexCol + 1);
									aIndices[iCurIndex + 4] = (UInt32) ((iVertexRow + 1) * iVertexCols + iVertexCol + 1);
								} else {
									aIndices[iCurIndex + 1] = (UInt32) (iVertexRow * iVertexCols + iVertexCol + 1);
									aIndices[iCurIndex + 2] = (UInt32) ((iVertexRow + 1) * iVertexCols + iVertexCol);

									aIndices[iCurIndex + 4] = (UInt32) (iVertexRow * iVertexCols + iVertexCol + 1);
									aIndices[iCurIndex + 5] = (UInt32) ((iVertexRow + 1) * iVertexCols + iVertexCol + 1);
								}

								// The cross triangulation splits the cell along the other
								// diagonal, top-left to bottom-right. For the same cell it gives
								// (1,2,5) and (1,5,4).
								if (useCrossTriangulating) {
									aCrossIndices[iCurIndex + 0] = (UInt32) (iVertexRow * iVertexCols + iVertexCol);
									aCrossIndices[iCurIndex + 3] = (UInt32) (iVertexRow * iVertexCols + iVertexCol);
									if (bReverseTriangleCoords) {
										aCrossIndices[iCurIndex + 2] = (UInt32) (iVertexRow * iVertexCols + iVertexCol + 1);
										aCrossIndices[iCurIndex + 1] = (UInt32) ((iVertexRow + 1) * iVertexCols + iVertexCol + 1);

										aCrossIndices[iCurIndex + 5] = (UInt32) ((iVertexRow + 1) * iVertexCols + iVertexCol + 1);
										aCrossIndices[iCurIndex + 4] = (UInt32) ((iVertexRow + 1) * iVertexCols + iVertexCol);
									} else {
										aCrossIndices[iCurIndex + 1] = (UInt32) (iVertexRow * iVertexCols + iVertexCol + 1);
										aCrossIndices[iCurIndex + 2] = (UInt32) ((iVertexRow + 1) * iVertexCols + iVertexCol + 1);

										aCrossIndices[iCurIndex + 4] = (UInt32) ((iVertexRow + 1) * iVertexCols + iVertexCol + 1);
										aCrossIndices[iCurIndex + 5] = (UInt32) ((iVertexRow + 1) * iVertexCols + iVertexCol);
									}
								}
							}
							// Moves on to the next row in this column's pinned array.
							pVertex++;
						}
					}
				} });

				// Create node point DD.
                if (showNodes) {
					// The node markers use the vertex positions and the per-point surface colors,
					// whatever the fill style.
					ddNodes = MakeMultiColorRectListDrawData(aCenterPoints, 5f, 5f, 0f, 45f, Shape.Rectangle, GradientFillPoint.Edge, Direction.Down, ColorRD.White, ColorRD.Black, ColorRD.Gray, ColorRD.Black, aSurfacePointColors);
                }
                    

				// Memory and SharpDX failures are caught below. They set intensityGridIsTooBig,
				// emit a warning and leave ddIntensity null instead of throwing.
				try {
					// A new index buffer is dynamic and CPU-writable so it can be overwritten
					// later, at four bytes per UInt32 index.
					if (dd.IndexBuffer == null)
						dd.IndexBuffer = Buffer.Create(m_device, BindFlags.IndexBuffer, aIndices, aIndices.Length * 4, ResourceUsage.Dynamic, CpuAccessFlags.Write, ResourceOptionFlags.None, 0);
					else
						UpdateCpuWritableBuffer(dd.IndexBuffer, aIndices);
					// The CPU copy of the indices stays on the draw data next to the GPU buffer.
					dd.Index = aIndices;
					dd.IndexCount = aIndices.Length;

					// The vertex array is captured here so the cross draw data shares the same
					// vertices as the main surface.
					var aDDTV2 = dd.TV2;
					if (!useNonIndexedTriangles) {
						dd = ConvertIndexedTriangleListToNonIndexedTriangleList(dd, false) as DrawData11;
						dd.IndexDataDirty = true;
					}

					if (useCrossTriangulating) {
						// The cross draw data differs from the main surface only in its index
						// list.
						DrawData11 ddCross2 = new DrawData11(this);
						ddCross2.TV2 = aDDTV2;
						ddCross2.PrimitiveTopology = PrimitiveTopology.TriangleList;

						if (ddCross2.IndexBuffer == null)
							ddCross2.IndexBuffer = Buffer.Create(m_device, BindFlags.IndexBuffer, aCrossIndices, aCrossIndices.Length * 4, ResourceUsage.Dynamic, CpuAccessFlags.Write, ResourceOptionFlags.None, 0);
						else
							UpdateCpuWritableBuffer(ddCross2.IndexBuffer, aCrossIndices);

						if (!useNonIndexedTriangles) {
							ddCross2 = ConvertIndexedTriangleListToNonIndexedTriangleList(ddCross2, false) as DrawData11;
							ddCross2.IndexDataDirty = true;
						}

						ddCross2.IndexCount = aCrossIndices.Length;
						ddCross2.VertexStride = 24;	// ToneColoredIndexedTriangleDrawData;
						ddCross2.CurrentVectorSource = DrawData11.VectorSource.TV2;
						ddCross = ddCross2;
					}

					// Static mode stores the vertex and index data in the ref slots chosen by
					// sweep page. Page 0 uses the slots ending in 0 and every other page uses the
					// slots ending in 1, and the old contents are disposed first.
					if (staticData) {
						if (sweepPageIndex == 0) {
							if (vbStaticSurface0 is IDisposable)
								(vbStaticSurface0 as IDisposable).Dispose();
							if (ibStaticSurface0 is IDisposable)
								(ibStaticSurface0 as IDisposable).Dispose();

							// Must store the dd instead of separate vb and ib, because V3TV2 type and V3TV2IU type dds have separate vb, and ib channels.
							vbStaticSurface0 = StoreVertexBufferDataFromVertices(vbStaticSurface0, dd, false, out vertexStrideSize);   // Convert coordinates into positions in chart
							vbStaticSurface0 = null;
							ibStaticSurface0 = StoreIndexBufferDataFromIndices(ibStaticSurface0, dd, false);
							ibStaticSurface0 = null;

							if (useCrossTriangulating) {
								// The cross indices are stored in their own per-page slot, which
								// is not disposed beforehand.
								ibStaticSurfaceCross0 = StoreIndexBufferDataFromIndices(ibStaticSurfaceCross0, ddCross, false);
							}
						} else {
							if (vbStaticSurface1 is IDisposable)
								(vbStaticSurface1 as IDisposable).Dispose();
							if (ibStaticSurface1 is IDisposable)
								(ibStaticSurface1 as IDisposable).Dispose();

							vbStaticSurface1 = StoreVertexBufferDataFromVertices(vbStaticSurface1, dd, false, out vertexStrideSize);     // Convert coordinates into positions in chart
							vbStaticSurface1 = null;
							ibStaticSurface1 = StoreIndexBufferDataFromIndices(ibStaticSurface1, dd, false);
							ibStaticSurface1 = null;

							if (useCrossTriangulating) {
								ibStaticSurfaceCross1 = StoreIndexBufferDataFromIndices(ibStaticSurfaceCross1, ddCross, false);
							}
						}

						staticSurfaceDrawDataType = 4;
						// PureBuffers records whether the data went to static storage;
						// UpdateVertexBuffer runs in both cases.
						dd.PureBuffers = true;
					} else
						dd.PureBuffers = false;

					// UpdateVertexBuffer takes dd by ref, so ddIntensity gets whatever instance it
					// leaves behind.
					UpdateVertexBuffer(ref dd, false);
					ddIntensity = dd;
				} catch (OutOfMemoryException ex) {
					// Flags the grid as too large so the caller can stop drawing it, then reports
					// the exception text as a warning.
					intensityGridIsTooBig = true;
					EmitEngineMessage(MessageSeverity.Warning, EngineMessageType.SharpDXBufferCreationError, SharedExtensions.ToString(EngineMessageType.SharpDXBufferCreationError), "Cannot allocate enough space for an array. The InetsityGridSeries is disabled. It can be caused by 32-bit project preference. " + ex.ToString(), this, null, DateTime.Now);
				} catch (SharpDXException ex) {
					intensityGridIsTooBig = true;
					EmitEngineMessage(MessageSeverity.Warning, EngineMessageType.SharpDXBufferCreationError, SharedExtensions.ToString(EngineMessageType.SharpDXBufferCreationError), "Cannot create SharpDX.Direct3D11.Buffer. The InetsityGridSeries is disabled. It can be caused by 32-bit project preference. " + ex.ToString(), this, null, DateTime.Now);
				}
			}
		}
        #endregion

		#region MakeIntensityPixelTexture

		/// <summary>
		/// This engine builds no pixel texture. It returns null, sets preserveTexture to null and
		/// leaves every ref argument unchanged.
		/// </summary>
		public override TextureUVBase MakeIntensityPixelTexture(int sweepPageIndex, int iCols, int iRows, IntensityFillStyle fillStyle, bool columnFirst, int toneColor, ref int[][] fastColorsData, ref int[,] colorData, ref float fPixelMapMinValue, ref float fPixelMapMaxValue, out TextureUVBase preserveTexture) {
			preserveTexture = null;
			return null;
		}

		#endregion

		#region MakeArrowTips

		/// <summary>
		/// Builds the begin tip, then the end tip, then the line. Arrow and caliper tips move the
		/// matching end point of the line inward by the arrow height, while circle and square tips
		/// sit on the end point and leave it in place. Fewer than two coordinates return with every
		/// ref unchanged.
		/// </summary>
		public override void MakeLineAndArrowTips(PointFloat[] coords, float width, LinePattern linePattern, int patternScale, LineAntialias aa, LineJointMitering lineJointMitering, int lineColor, ArrowStyle beginArrowTip, ArrowStyle endArrowTip, float endArrowAspectRatio, ref ElvaRo.RenderingEngine.DrawData ddLineDrawData, ref ElvaRo.RenderingEngine.DrawData ddBeginArrowTip, ref ElvaRo.RenderingEngine.DrawData ddEndArrowTip) {
			// Target Triangle 1. Arrow for first point
			if (coords == null || coords.Length < 2) return;

			int iTotalPoints = coords.Length;
			PointFloat firstPointShortened = coords[0], 
				lastPointShortened = coords[iTotalPoints - 1];
			int colorArgb = lineColor;
			PointFloat[] coordsWithShortenedBeginAndEnd;
			if (beginArrowTip == ArrowStyle.Arrow || beginArrowTip == ArrowStyle.Caliper) {
				// The arrow side is three times the line width, and the height is that of an
				// equilateral triangle: width 2 gives side 6 and height sqrt(36 - 9), about 5.196.
				float arrowMarkerSize = (float) width * 3f;
				float height = (float)Math.Sqrt(arrowMarkerSize * arrowMarkerSize - (arrowMarkerSize / 2) * (arrowMarkerSize / 2));
				PointFloat shortened;

				// If SolvePointBetweenPoints fails, the begin tip draw data is left as it was and
				// the first point is not shortened.
				if (SolvePointBetweenPoints(coords[0], coords[1], height, out shortened)) {
					firstPointShortened = shortened;

					DrawData11 tridd = null;
					if (ddBeginArrowTip is DrawData11) {
						tridd = ddBeginArrowTip as DrawData11;
						// A reused tip holding more than three vertices from an earlier caliper is
						// cut back to one triangle, unless this tip is again a caliper.
						if (beginArrowTip != ArrowStyle.Caliper && 3 < tridd.V2CI.Length) tridd.V2CI = new Vector2ColorInt[3];
						tridd.MarkVertexDataDirty();
					} else {
						if (ddBeginArrowTip != null) {
							ddBeginArrowTip.Dispose();
							// Draw data of another engine type is disposed, and a recoverable
							// error is reported before a new DrawData11 takes its place.
							EmitEngineMessage(MessageSeverity.RecoverableError, EngineMessageType.Unknown, "memory leak, Using RE9 DD and losing reference without dispose", "DD has been disposed now.", this, m_renderTarget, DateTime.Now);
						}
						tridd = new DrawData11(this);
						tridd.V2CI = new Vector2ColorInt[3];
						tridd.PrimitiveTopology = PrimitiveTopology.TriangleList;
						tridd.VertexCount = tridd.V2CI.Length;
						tridd.VertexStride = 12;
						tridd.CurrentVectorSource = DrawData11.VectorSource.V2CI;
						ddBeginArrowTip = tridd;
					}
					tridd.V2CI[0].X = coords[0].X;
					tridd.V2CI[0].Y = coords[0].Y;
					tridd.V2CI[0].Color = colorArgb;

					// The triangle is drawn in a local frame, rotated by the line angle minus 90
					// degrees and moved to the tip point. Its two base corners lie at plus and
					// minus half the side across the line and at the arrow height along it.
					float angle = CalcAngleOfLineVectorFloat(coords[0].X, coords[0].Y, coords[1].X, coords[1].Y);
					var mWorld = Matrix.RotationZ(angle - (float)Math.PI / 2);
					var mFirst = Matrix.Translation(tridd.V2CI[0].X, tridd.V2CI[0].Y, 0);
					var mWorldAndFirst = mWorld * mFirst;

					Vector2 pt1 = new Vector2();
					pt1.X = arrowMarkerSize / 2;
					pt1.Y = height;
					pt1 = Vector2.TransformCoordinate(pt1, mWorldAndFirst);	// Rotate and translate
					tridd.V2CI[1].X = pt1.X;
					tridd.V2CI[1].Y = pt1.Y;
					tridd.V2CI[1].Color = colorArgb;

					Vector2 pt2 = new Vector2();
					pt2.X = - (arrowMarkerSize / 2);
					pt2.Y = height;
					pt2 = Vector2.TransformCoordinate(pt2, mWorldAndFirst);	// Rotate and translate
					tridd.V2CI[2].X = pt2.X;
					tridd.V2CI[2].Y = pt2.Y;
					tridd.V2CI[2].Color = colorArgb;

					// A caliper adds a rectangle 1 unit by one arrow side, rotated by the negated
					// line angle in degrees. If the tip array already has room for the rectangle
					// after the triangle, its vertices are copied in; otherwise the two are
					// combined into new draw data.
					if (beginArrowTip == ArrowStyle.Caliper) {
						DrawData ddRectangle = null;
						MakeRectangle(new PointFloat(0.5f, 0.5f), coords[0], 1f, arrowMarkerSize, (float) RadiansAsDegrees(-angle), ColorRD.FromArgb(lineColor), ColorRD.FromArgb(lineColor), ref ddRectangle);
						DrawData11 ddRectangle11 = ddRectangle as DrawData11;
						if (ddRectangle11 != null && tridd.V2CI != null) {
							if (tridd.V2CI.Length - 3 == ddRectangle11.V2CI.Length)
								Array.Copy(ddRectangle11.V2CI, 0, tridd.V2CI, 3, ddRectangle11.V2CI.Length);
							else
								ddBeginArrowTip = CombineDrawData(new List<DrawData> { tridd, ddRectangle }, false, true);
						}
						// The temporary rectangle is disposed once its vertices have been copied
						// or combined.
						DrawData.Dispose(ddRectangle);
					}

					UpdateVertexBuffer(ref tridd, false);
				}

			} else if (beginArrowTip == ArrowStyle.Circle) {
				// Circle and square begin tips use the same size of three times the width and are
				// not scaled by the aspect ratio.
				float arrowMarkerSize = (float) width * 3f;
				PointShapeData psd = new PointShapeData(Shape.Circle, arrowMarkerSize, arrowMarkerSize, lineColor, lineColor, lineColor, lineColor, 0f, 0f, 1f);
				psd.gradientFillPoint = GradientFillPoint.Solid;
				psd.gradientDirection = Direction.None;
				MakeShapeListDrawData(ref ddBeginArrowTip, new PointFloat[]{coords[0]}, psd, true, false, null, PointColoringTarget.Off);
			} else if (beginArrowTip == ArrowStyle.Square) {
				float arrowMarkerSize = (float) width * 3f;
				PointShapeData psd = new PointShapeData(Shape.Rectangle, arrowMarkerSize, arrowMarkerSize, lineColor, lineColor, lineColor, lineColor, 0f, 0f, 1f);
				psd.gradientFillPoint = GradientFillPoint.Solid;
				psd.gradientDirection = Direction.None;
                MakeShapeListDrawData(ref ddBeginArrowTip, new PointFloat[]{coords[0]}, psd, true, false, null, PointColoringTarget.Off);
            }
			// The end tip applies the aspect ratio, multiplying the height and dividing the base
			// by it. Example: width 2 with ratio 2 gives a base of 3 and a height of about 10.39.
			// A ratio of 0 gives an infinite base and zero height.
			if (endArrowTip == ArrowStyle.Arrow || endArrowTip == ArrowStyle.Caliper) {
				float width2 = (float) width * 3f;
				float height = (float)Math.Sqrt(width2 * width2 - (width2 / 2) * (width2 / 2));

				height *= endArrowAspectRatio;
				width2 /= endArrowAspectRatio;

				PointFloat shortened;
				// The direction runs from the last point back toward the one before it, so this
				// triangle mirrors the begin tip at the other end.
				if (SolvePointBetweenPoints(coords[iTotalPoints - 1], coords[iTotalPoints - 2], height, out shortened)) {
					lastPointShortened = shortened;

					DrawData11 tridd = null;
					if (ddEndArrowTip is DrawData11) {
						tridd = ddEndArrowTip as DrawData11;
						if (endArrowTip != ArrowStyle.Caliper && 3 < tridd.V2CI.Length) tridd.V2CI = new Vector2ColorInt[3];
						tridd.MarkVertexDataDirty();
					} else { 
						tridd = new DrawData11(this);
						tridd.V2CI = new Vector2ColorInt[3];
						ddEndArrowTip = tridd;
						tridd.VertexCount = tridd.V2CI.Length;
						tridd.VertexStride = 12;
						tridd.PrimitiveTopology = PrimitiveTopology.TriangleList;
						tridd.CurrentVectorSource = DrawData11.VectorSource.V2CI;
					}
					tridd.V2CI[0].X = coords[iTotalPoints - 1].X;
					tridd.V2CI[0].Y = coords[iTotalPoints - 1].Y;
					tridd.V2CI[0].Color = colorArgb;

					float angle = CalcAngleOfLineVectorFloat(
						coords[iTotalPoints - 1].X, coords[iTotalPoints - 1].Y,
						coords[iTotalPoints - 2].X, coords[iTotalPoints - 2].Y);
					var mWorld = Matrix.RotationZ(angle - (float)Math.PI / 2);
					var mFirst = Matrix.Translation(tridd.V2CI[0].X, tridd.V2CI[0].Y, 0);
					var mWorldAndFirst = mWorld * mFirst;

					Vector2 pt1 = new Vector2();
					pt1.X = width2 / 2;
					pt1.Y = height;
					pt1 = Vector2.TransformCoordinate(pt1, mWorldAndFirst);	// Rotate and translate
					tridd.V2CI[1].X = pt1.X;
					tridd.V2CI[1].Y = pt1.Y;
					tridd.V2CI[1].Color = colorArgb;

					Vector2 pt2 = new Vector2();
					pt2.X = - (width2 / 2);
					pt2.Y = height;
					pt2 = Vector2.TransformCoordinate(pt2, mWorldAndFirst);	// Rotate and translate
					tridd.V2CI[2].X = pt2.X;
					tridd.V2CI[2].Y = pt2.Y;
					tridd.V2CI[2].Color = colorArgb;

					if (endArrowTip == ArrowStyle.Caliper) {
						DrawData ddRectangle = null;
						MakeRectangle(new PointFloat(0.5f, 0.5f), coords[iTotalPoints - 1], 1f, width2, (float) RadiansAsDegrees(-angle), ColorRD.FromArgb(lineColor), ColorRD.FromArgb(lineColor), ref ddRectangle);
						DrawData11 ddRectangle11 = ddRectangle as DrawData11;
						if (ddRectangle11 != null && tridd.V2CI != null) {
							if (tridd.V2CI.Length - 3 == ddRectangle11.V2CI.Length)
								Array.Copy(ddRectangle11.V2CI, 0, tridd.V2CI, 3, ddRectangle11.V2CI.Length);
							else
								ddEndArrowTip = CombineDrawData(new List<DrawData> { tridd, ddRectangle }, false, true);
						}
						DrawData.Dispose(ddRectangle);
					}

					UpdateVertexBuffer(ref tridd, false);
				}
			} else if (endArrowTip == ArrowStyle.Circle) {
				// Unlike the begin tip, end circles and squares are scaled by the aspect ratio.
				float arrowMarkerSize = (float) width * 3f * endArrowAspectRatio;
				PointShapeData psd = new PointShapeData(Shape.Circle, arrowMarkerSize, arrowMarkerSize, lineColor, lineColor, lineColor, lineColor, 0f, 0f, 1f);
				psd.gradientFillPoint = GradientFillPoint.Solid;
				psd.gradientDirection = Direction.None;
				MakeShapeListDrawData(ref ddEndArrowTip, new PointFloat[] {coords[coords.Length - 1]}, psd, true, false, null, PointColoringTarget.Off);
			} else if (endArrowTip == ArrowStyle.Square) {
				float arrowMarkerSize = (float) width * 3f * endArrowAspectRatio;
				PointShapeData psd = new PointShapeData(Shape.Rectangle, arrowMarkerSize, arrowMarkerSize) {
					color1 = lineColor,
					color2 = lineColor,
					color3 = lineColor,
					colorBorder = lineColor,
					gradientFillPoint = GradientFillPoint.Solid,
					gradientDirection = Direction.None,
					bodyThickness = 1f
				};
                MakeShapeListDrawData(ref ddEndArrowTip, new PointFloat[] {coords[coords.Length - 1]}, psd, true, false, null, PointColoringTarget.Off);
            }

			// Target Triangle 3. Actual line.

			coordsWithShortenedBeginAndEnd = new PointFloat[iTotalPoints];
			// Only the first and last coordinates change. Interior points are copied as they are,
			// and an end without an arrow or caliper keeps its original position.
			Array.Copy(coords, 0, coordsWithShortenedBeginAndEnd, 0, iTotalPoints);
			coordsWithShortenedBeginAndEnd[0] = firstPointShortened;
			coordsWithShortenedBeginAndEnd[iTotalPoints - 1] = lastPointShortened;

			// The line uses the single-color overload, with separate lines and both joint flags
			// turned off.
			MakeLineDrawData(
				LineDrawDataType.Undefined,
				ref ddLineDrawData,
				coordsWithShortenedBeginAndEnd,
				false,
				(float)width,
				linePattern,
				patternScale,
				aa,
				lineColor,
				lineJointMitering,
				false,
				false,
				false);
		}
		#endregion

		#region MakeLineDrawData

		/// <summary>
		/// A null colors array goes to the single-color overload. Otherwise points and colors must
		/// have the same length; null points or a length mismatch disposes the draw data and sets
		/// it to null, yet the line type is still returned.
		/// </summary>
		public override LineDrawDataType MakeLineDrawData(LineDrawDataType preferredDDType, ref DrawData drawData, PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int lineColor, LineJointMitering lineJointMitering, bool allowEndJoint, bool forceBeginJoint, int[] colors, bool allowUseOfShaderPattern = false) {
            if (colors == null) {
                return MakeLineDrawData(preferredDDType, ref drawData, points, separateLines, width, linePattern, patternScale, aa, lineColor, lineJointMitering, allowEndJoint, forceBeginJoint, allowUseOfShaderPattern);
			} else {
                LineDrawDataType lineType = GetLineDDType(width, linePattern, separateLines);
                if (points == null || points.Length != colors.Length) {
					drawData.DisposeNullSafe();
					drawData = null;
                    return lineType;
                }

                DrawData11 dd = drawData as DrawData11;
                if (dd == null) {
                    dd = new DrawData11(this);
                    // The old draw data is disposed only after its replacement exists, and the ref
                    // then points at the new DrawData11.
                    drawData.DisposeNullSafe();
                    drawData = dd;
                } else
                    dd.m_re = this;

                // Index and texture data are cleared so the V2CI array alone describes the line.
                dd.Index = null;
                dd.TV2 = null;

                // The preferred type may adjust width and pattern before the choice between a
                // plain line and a triangulated one.
                UpdateWidthAndLinePatternFromDDType(preferredDDType, ref width, ref linePattern);

                // A solid one-pixel line needs no triangulation: each point becomes one vertex
                // with its own color, drawn as a line list or a line strip.
                if (width == 1f && linePattern == LinePattern.Solid) {
                    int iPointCount = points.Length;
                    Vector2ColorInt[] aPrimitiveVertices = new Vector2ColorInt[iPointCount];
                    Parallel.For(0, iPointCount, SM.DefaultParallelOptions, (i) => {
                        aPrimitiveVertices[i].X = points[i].X;
                        aPrimitiveVertices[i].Y = points[i].Y;
                        aPrimitiveVertices[i].Color = colors[i];
                    });
                    dd.V2CI = aPrimitiveVertices;
                    dd.PrimitiveTopology = separateLines ? PrimitiveTopology.LineList : PrimitiveTopology.LineStrip;
                } else {
                    // A patterned one-pixel line goes to the shader path only when the caller
                    // allows it. That path returns its own result and skips the vertex setup at
                    // the end of this method.
                    if ((linePattern != LinePattern.Solid && width == 1f) && allowUseOfShaderPattern) {
                        return CreatePatternedLineForShaders(lineType, ref dd, points, width, linePattern, patternScale, lineColor, separateLines, colors);
                    }

                    dd.PrimitiveTopology = PrimitiveTopology.TriangleList;

                    Vector2ColorInt[] joint = null;
                    Vector2ColorInt[] body = null;

                    // Lines up to 1 wide are drawn with LineList topology, which replaces the
                    // TriangleList set above. The thin solid triangulation takes only the first
                    // color.
                    if (width <= 1f) {
                        if (linePattern == LinePattern.Solid)
                            body = TriangulatePolyLineThin(points, width, linePattern, patternScale, aa, lineJointMitering, colors[0]);
                        else
                            body = TriangulatePolyLinePatterned(points, separateLines, width, linePattern, patternScale, aa, -1, colors);
                        dd.PrimitiveTopology = PrimitiveTopology.LineList;
                    } else {
                        if (lineJointMitering == LineJointMitering.Rounded) {
                            // Use rounded triangulation
                            if (linePattern == LinePattern.Solid)
                                body = TriangulatePolyLineRounded(points, separateLines, width, linePattern, patternScale, aa, lineColor, lineJointMitering, allowEndJoint, forceBeginJoint, colors);
                            else
                                body = TriangulatePolyLinePatterned(points, separateLines, width, linePattern, patternScale, aa, -1, colors);
                        } else {
                            // Use mitered triangulation, also for any other joint mitering
							if (separateLines) {
								// Separate segments always use the colored mitered triangulation,
								// whatever the pattern.
								body = TriangulatePolyLineMiteredColored(points, false, width, lineColor, colors);
                            } else {
								// Joined solid lines use the mitered triangulation with lineColor
								// only, so the per-point colors reach the patterned triangulation
								// here but not the solid one.
								if (linePattern == LinePattern.Solid)
                                    body = TriangulatePolyLineMitered(points, separateLines, width, lineColor);
                                else
                                    body = TriangulatePolyLinePatterned(points, separateLines, width, linePattern, patternScale, aa, -1, colors);
                            }
                        }
                    }

                    // joint is never assigned, so body alone becomes the vertex data. A width
                    // above 1 with mitering other than Rounded uses the mitered triangulation.
                    if (joint != null) {
                        dd.V2CI = new Vector2ColorInt[joint.Length + body.Length];
                        joint.CopyTo(dd.V2CI, 0);
                        body.CopyTo(dd.V2CI, joint.Length);
                    } else {
                        dd.V2CI = body;
                    }
				}

				// The vertex count follows whichever array ended up in V2CI, and a stride of 12
				// holds two floats and one int per vertex.
				dd.VertexCount = dd.V2CI.Length;
                dd.VertexStride = 12;	// DrawData11.TriangleDrawData;
				dd.CurrentVectorSource = DrawData11.VectorSource.V2CI;

				// The vertex data is only marked dirty here. The intensity grid and the arrow tips
				// instead call UpdateVertexBuffer directly.
				dd.MarkVertexDataDirty();
                return lineType;
            }
		}
		#endregion
    }
}
