/*
 * Builds Direct3D 11 vertex data for four kinds of 3D geometry: surface wireframes, contour lines,
 * waterfall ribbons with an optional wireframe, and a zoom box tube with its edge lines. Each
 * method takes its DrawData by ref and reuses it when it already is a DrawData11, or creates one
 * and writes it back to the caller. It then fills one CPU-side vertex array (V3V, V3CI, V3NCI or
 * Hairline) and sets the topology, stride, vector source and vertex count to match. Wide or
 * patterned lines go through MakeLineDrawData3D or CalculateLineSegments3D, and several partial
 * results are merged with CombineDrawData. Most paths only mark vertex data dirty, but the box
 * path uploads its vertex and index buffers at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using System.Windows;
using System.Windows.Controls;
using SharpDX.DXGI;
using D3D11 = SharpDX.Direct3D11;
using D3DCompiler = SharpDX.D3DCompiler;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingInterfaces;
using ElvaRo.RenderingEngine;

namespace ElvaRo.RenderingEngine11
{
	/// <summary>
	/// [SharpDX.Direct3D11] rendering engine
	/// </summary>
	internal partial class RenderingEngine11 : RenderingEngine.RenderingEngineBase, IDebugRE
	{

		/// <summary>
		/// Grid positions are indexed aGridCoordsW[c][r] and values[c, r], while
		/// aSurfacePointColors is row-major (r * vertexCols + c). Each grid point emits a
		/// horizontal segment to the next column and a vertical segment to the next row. The
		/// hairline path fills ddWireframe directly. The other path builds a line list and replaces
		/// ddWireframe with the result of MakeLineDrawData3D.
		/// </summary>
		public override void MakeSurfaceSeriesWireFrameDrawData3D(int vertexCols, int vertexRows, ref RenderingEngine.DrawData ddWireframe, ref SharpDX.Vector3[][] aGridCoordsW, ref int[] aSurfacePointColors, LineOptimization lineOptimization, int lineColor, float lineWidth,
			LinePattern linePattern, int patternScale, SharpDX.Vector3 wireframeOffset, bool wireframeSourcePointColors, bool wireframeValuePointColors, float[,] values)
		{
			// Reuse the caller's DrawData11 when possible; otherwise create one and hand it back
			// through the ref parameter.
			DrawData11 dd = null;
			if (ddWireframe is DrawData11) dd = ddWireframe as DrawData11;
			else
			{
				dd = new DrawData11(this);
				ddWireframe = dd;
			}

			if (lineOptimization == LineOptimization.Hairline)
			{//Hairline rendering.
				int i = 0;
				// The SmallDot pattern is drawn as single points; every other pattern is drawn as
				// vertex pairs of a line list.
				if(linePattern == LinePattern.SmallDot) dd.PrimitiveTopology = PrimitiveTopology.PointList;
				else dd.PrimitiveTopology = PrimitiveTopology.LineList;
				List<Vector3ColorInt> v3ci = null;
				List<Vector3Value> v3v = null;
				if (linePattern == LinePattern.Solid)
				{
					// Rows times (cols - 1) horizontal segments plus cols times (rows - 1)
					// vertical ones. For cols = 3 and rows = 2 this gives 2*2 + 3*1 = 7 segments,
					// so 14 vertices. Both counts must be at least 1, or the count turns negative
					// and the array allocation throws.
					int wireFrameLineCount = vertexRows * (vertexCols - 1) + vertexCols * (vertexRows-1);
					if(wireframeValuePointColors)
					{
						// Stride 16 is a 12-byte position plus a 4-byte float value; the V3CI
						// branch below uses a 4-byte int color in the same slot.
						dd.V3V = new Vector3Value[wireFrameLineCount * 2];
						dd.VertexStride = 16;
						dd.CurrentVectorSource = DrawData11.VectorSource.V3V;
					}
					else
					{
						dd.V3CI = new Vector3ColorInt[wireFrameLineCount * 2];
						dd.VertexStride = 16;
						dd.CurrentVectorSource = DrawData11.VectorSource.V3CI;
					}
				}
				else
				{
					// Patterned lines split into a number of pieces that is not known in advance,
					// so vertices collect in lists and become arrays after the loop.
					v3ci = new List<Vector3ColorInt>(500);
					v3v = new List<Vector3Value>(500);
				}
				i = 0;
				for(int r = 0; r < vertexRows; r++)
				{
					// The pattern phase and the previous-color state are passed by ref into
					// CalculateLineSegments3D, so the pattern continues from one segment to the
					// next within a row. They are reset at the start of each row.
					float patternOffset = 0;
					int patternOffsetCalculationPreviousColors = 0; //Used for pixelpattern stuff.
					bool patternOffsetCalculationPreviousColors_isFirst = true;
					for(int c = 0; c < vertexCols; c++)
					{
						if (linePattern == LinePattern.Solid)
						{
							if(wireframeValuePointColors)
							{
								// The last column has no horizontal segment and the last row has
								// no vertical one. This keeps i in step with the 2 *
								// wireFrameLineCount array size, filling it exactly.
								if(c < vertexCols - 1)
								{
									dd.V3V[i].Position = aGridCoordsW[c][r] + wireframeOffset;
									dd.V3V[i++].Value = values[c, r];
									dd.V3V[i].Position = aGridCoordsW[c + 1][r] + wireframeOffset;
									dd.V3V[i++].Value = values[c + 1, r];
								}
								if(r < vertexRows - 1)
								{
									dd.V3V[i].Position = aGridCoordsW[c][r] + wireframeOffset;
									dd.V3V[i++].Value = values[c, r];
									dd.V3V[i].Position = aGridCoordsW[c][r+1] + wireframeOffset;
									dd.V3V[i++].Value = values[c, r + 1];
								}
							}
							else
							{
								if(c < vertexCols - 1)
								{
									dd.V3CI[i].Position = aGridCoordsW[c][r] + wireframeOffset;
									// Colors come from the row-major color array, or from the
									// single lineColor when source point colors are off.
									if(wireframeSourcePointColors == true) dd.V3CI[i].Color = aSurfacePointColors[r*vertexCols + c];
									else dd.V3CI[i].Color = lineColor;
									i++;
									dd.V3CI[i].Position = aGridCoordsW[c + 1][r] + wireframeOffset;
									if(wireframeSourcePointColors == true) dd.V3CI[i].Color = aSurfacePointColors[r*vertexCols + c + 1];
									else dd.V3CI[i].Color = lineColor;
									i++;
								}
								if(r < vertexRows - 1)
								{
									dd.V3CI[i].Position = aGridCoordsW[c][r] + wireframeOffset;
									if(wireframeSourcePointColors == true) dd.V3CI[i].Color = aSurfacePointColors[r*vertexCols + c];
									else dd.V3CI[i].Color = lineColor;
									i++;
									dd.V3CI[i].Position = aGridCoordsW[c][r + 1] + wireframeOffset;
									if(wireframeSourcePointColors == true) dd.V3CI[i].Color = aSurfacePointColors[(r+1) * vertexCols + c];
									else dd.V3CI[i].Color = lineColor;
									i++;
								}
							}
						}
						else
						{//Calculate line-pattern
							if(wireframeValuePointColors)
							{

								if(c < vertexCols - 1)
								{
									Vector3 p0 = aGridCoordsW[c][r] + wireframeOffset;
									float p0val = values[c, r];
									Vector3 p1 = aGridCoordsW[c + 1][r] + wireframeOffset;
									float p1val = values[c + 1, r];
									// The float-value overload yields Vector3Value entries for
									// v3v; the int-color calls below fill v3ci.
									v3v.AddRange(CalculateLineSegments3D(p0, p1, linePattern, patternScale, p0val, p1val, ref patternOffset, ref patternOffsetCalculationPreviousColors, ref patternOffsetCalculationPreviousColors_isFirst));
								}
								if(r < vertexRows - 1)
								{
									Vector3 p0 = aGridCoordsW[c][r] + wireframeOffset;
									float p0val = values[c, r];
									Vector3 p1 = aGridCoordsW[c][r+1] + wireframeOffset;
									float p1val = values[c, r+1];
									v3v.AddRange(CalculateLineSegments3D(p0, p1, linePattern, patternScale, p0val, p1val, ref patternOffset, ref patternOffsetCalculationPreviousColors, ref patternOffsetCalculationPreviousColors_isFirst));
								}
							}
							else
							{
								if(c < vertexCols - 1)
								{
									Vector3 p0 = aGridCoordsW[c][r];
									p0 = p0 + wireframeOffset;
									int p0color = 0;
									if(wireframeSourcePointColors == true) p0color = aSurfacePointColors[r*vertexCols + c];
									else p0color = lineColor;
									Vector3 p1 = aGridCoordsW[c + 1][r];
									p1 = p1 + wireframeOffset;
									int p1color = 0;
									if(wireframeSourcePointColors == true) p1color = aSurfacePointColors[r*vertexCols + c + 1];
									else p1color = lineColor;

									v3ci.AddRange(CalculateLineSegments3D(p0, p1, linePattern, patternScale, p0color, p1color, ref patternOffset, ref patternOffsetCalculationPreviousColors, ref patternOffsetCalculationPreviousColors_isFirst));
								}
								if(r < vertexRows - 1)
								{
									Vector3 p0 = aGridCoordsW[c][r];
									p0 = p0 + wireframeOffset;
									int p0color = 0;
									if(wireframeSourcePointColors == true) p0color = aSurfacePointColors[r*vertexCols + c];
									else p0color = lineColor;
									Vector3 p1 = aGridCoordsW[c][r + 1];
									p1 = p1 + wireframeOffset;
									int p1color = 0;
									if(wireframeSourcePointColors == true) p1color = aSurfacePointColors[(r+1) * vertexCols + c];
									else p1color = lineColor;
									v3ci.AddRange(CalculateLineSegments3D(p0, p1, linePattern, patternScale, p0color, p1color, ref patternOffset, ref patternOffsetCalculationPreviousColors, ref patternOffsetCalculationPreviousColors_isFirst));
								}
							}
						}
					}
				}

				// Only patterned output still sits in lists; the solid arrays were filled in
				// place.
				if (linePattern != LinePattern.Solid)
				{
					if (wireframeValuePointColors)
					{
						dd.V3V = v3v.ToArray();
						dd.VertexStride = 16;
						dd.CurrentVectorSource = DrawData11.VectorSource.V3V;
					}
					else
					{
						dd.V3CI = v3ci.ToArray();
						dd.VertexStride = 16;
						dd.CurrentVectorSource = DrawData11.VectorSource.V3CI;
					}
				}
			}
			else
			{//Normal rendering.
				// Normal path: same segment count as above, written as a flat list of vertex
				// pairs. A parallel array holds either per-vertex values or per-vertex colors,
				// depending on wireframeValuePointColors.
				int wireFrameLineCount = vertexRows * (vertexCols - 1) + vertexCols * (vertexRows-1);
				SharpDX.Vector3[] lines = new SharpDX.Vector3[wireFrameLineCount * 2];
				ColorRD[] linecolors = null;
				float[] linevalues = null;
				if(wireframeValuePointColors) linevalues = new float[wireFrameLineCount * 2];
				else linecolors = new ColorRD[wireFrameLineCount * 2];

				// The packed int color is converted once to ColorRD for every non-sourced vertex.
				ColorRD wfColor = lineColor;
				Int64 ii = 0;

				for(int r = 0; r < vertexRows; r++)
				{
					for(int c = 0; c < vertexCols; c++)
					{
						if(c < vertexCols - 1)
						{
							lines[ii] = aGridCoordsW[c][r] + wireframeOffset;
							if(wireframeValuePointColors)
							{
								linevalues[ii] = values[c, r];
							}
							else
							{
								if(wireframeSourcePointColors == true) linecolors[ii] = ColorRD.FromArgb(aSurfacePointColors[r*vertexCols + c]);
								else linecolors[ii] = wfColor;
							}
							lines[ii+1] = aGridCoordsW[c + 1][r] + wireframeOffset;
							if(wireframeValuePointColors)
							{
								linevalues[ii+1] = values[c + 1, r];
							}
							else
							{
								if(wireframeSourcePointColors == true) linecolors[ii+1] = ColorRD.FromArgb(aSurfacePointColors[r*vertexCols + c + 1]);
								else linecolors[ii+1] = wfColor;
							}
							// Each emitted segment advances ii by one vertex pair; the vertical
							// block below does the same.
							ii += 2;
						}
						if(r < vertexRows - 1)
						{
							lines[ii] = aGridCoordsW[c][r] + wireframeOffset;
							if(wireframeValuePointColors)
							{
								linevalues[ii] = values[c, r];
							}
							else
							{
								if(wireframeSourcePointColors == true) linecolors[ii] = ColorRD.FromArgb(aSurfacePointColors[r*vertexCols + c]);
								else linecolors[ii] = wfColor;
							}
							lines[ii+1] = aGridCoordsW[c][r + 1] + wireframeOffset;
							if(wireframeValuePointColors)
							{
								linevalues[ii+1] = values[c, r + 1];
							}
							else
							{
								if(wireframeSourcePointColors == true) linecolors[ii+1] = ColorRD.FromArgb(aSurfacePointColors[(r+1) * vertexCols + c]);
								else linecolors[ii+1] = wfColor;
							}
							ii += 2;
						}
					}
				}


				// Whatever DrawData was obtained or created above is disposed here. A new object
				// from MakeLineDrawData3D replaces it in the caller's reference.
				DrawData.DisposeAndNull(ref ddWireframe);
				if(wireframeValuePointColors)
				{
					ddWireframe = MakeLineDrawData3D(lines, true, lineWidth, lineOptimization, linePattern, patternScale, LineAntialias.Normal, linevalues);
				}
				else
				{
					ddWireframe = MakeLineDrawData3D(lines, true, lineWidth, lineOptimization, linePattern, patternScale, LineAntialias.Normal, linecolors, LineJointMitering.Mitered);
				}

				// Rebound so that the shared tail below sets the count and stride on the new
				// object.
				dd = ddWireframe as DrawData11;
			}

			// The vertex count follows whichever array is populated, checked in the order V3V,
			// V3CI, V3NCI, V3NV. Stride is 16 for position plus value or color, and 28 for
			// position, normal and color or value. If none is set, the count stays as it was.
			if(dd.V3V != null)
			{
				dd.VertexCount = dd.V3V.Length;
				dd.VertexStride = 16;
			}
			else if(dd.V3CI != null)
			{
				dd.VertexCount = dd.V3CI.Length;
				dd.VertexStride = 16;
			}
			else if(dd.V3NCI != null)
			{
				dd.VertexCount = dd.V3NCI.Length;
				dd.VertexStride = 28;
			}
			else if(dd.V3NV != null)
			{
				dd.VertexCount = dd.V3NV.Length;
				dd.VertexStride = 28;
			}
			// The CPU arrays changed, so the vertex data is flagged for rebuilding.
			dd.MarkVertexDataDirty();
		}

		/// <summary>
		/// Contour routes are polylines. A width of 1 or less draws them as one hairline list in a
		/// single color. Wider lines build each route with MakeLineDrawData3D using
		/// dLineWidthInWorldCoords, and contourLineWidth only picks the path.
		/// </summary>
		public override void MakeSurfaceSeriesContourLineDrawData3D(ref RenderingEngine.DrawData ddContourLines, int lineCount, List<SharpDX.Vector3[]> listRouteVectors, 
			int stepLineColor, double contourLineWidth, Vector3 wireframeOffset, double dLineWidthInWorldCoords = 0)
		{
			if (contourLineWidth <= 1)
			{
				DrawData11 dd = null;
				if (ddContourLines is DrawData11) dd = ddContourLines as DrawData11;
				else
				{
					dd = new DrawData11(this);
					ddContourLines = dd;
				}

				//Set primitive topology.
				dd.PrimitiveTopology = PrimitiveTopology.LineList;

				// lineCount must equal the total number of segments, that is the sum of
				// route.Length - 1 over all routes. For routes of 3 and 2 points, lineCount is 3
				// and 6 vertices are written; a smaller lineCount overruns the array.
				dd.VertexCount = lineCount * 2;
				// Stride 12 is position only; every vertex shares HairlineColor instead of
				// carrying its own color.
				dd.VertexStride = 12;
				dd.CurrentVectorSource = DrawData11.VectorSource.Hairline;
				dd.HairlineColor = stepLineColor;
				dd.Hairline = new Vector3[dd.VertexCount];
				int vertex = 0;
				foreach (var route in listRouteVectors)
				{
					// Routes with fewer than two points add nothing.
					int rl = route.Length - 1;
					if (rl > 0)
					{
						int i = 0;
						// i advances once per segment, so the pairs are (0,1), (1,2) and so on.
						// Each inner point is written twice, as a line list needs.
						while (i < rl)
						{
							dd.Hairline[vertex].X = route[i].X + wireframeOffset.X;
							dd.Hairline[vertex].Y = route[i].Y + wireframeOffset.Y;
							dd.Hairline[vertex++].Z = route[i++].Z + wireframeOffset.Z;
							dd.Hairline[vertex].X = route[i].X + wireframeOffset.X;
							dd.Hairline[vertex].Y = route[i].Y + wireframeOffset.Y;
							dd.Hairline[vertex++].Z = route[i].Z + wireframeOffset.Z;
						}
					}
				}
			}
			else
			{
				// One DrawData per route, merged into a single object afterwards.
				DrawData[] aContourLineDrawDatas = new DrawData[listRouteVectors.Count];
				int iCounter = 0;
				foreach (var route in listRouteVectors)
				{
					aContourLineDrawDatas[iCounter] = MakeLineDrawData3D(route, false, (float)dLineWidthInWorldCoords, LineOptimization.Normal, LinePattern.Solid, 1, LineAntialias.Normal, 
						stepLineColor, LineJointMitering.Rounded);
					iCounter++;
				}
				// The previous contour data is disposed before the combined result replaces it.
				DrawData.DisposeAndNull(ref ddContourLines);
				ddContourLines = CombineDrawData(new List<RenderingEngine.DrawData>(aContourLineDrawDatas), false, true);
			}
		}

		/// <summary>
		/// Each grid row becomes a ribbon between aBaseGridCoordsW and aGridCoordsW, with two
		/// triangles per column step. Because the loop reads column c + 1 for c up to iVertexCols -
		/// 1, the point and coordinate arrays need iVertexCols + 1 columns. A regular wireframe is
		/// optionally built from the finished triangle vertices.
		/// </summary>
		public override void MakeWaterfallSeriesDrawData3D(ref DrawData dd, ref DrawData ddSurfaceCache, ref DrawData ddWireframe, SurfaceFillStyle m_fillStyle, 
			WaterfallWireframeType wireframeType, bool isRegularWireframeStyle, bool isWireframeSourcePointColoring, Int32 wireframeColor, 
			float wireframeWidth, LinePattern wireframeLinePattern, int wireframeLinePatternScale, Vector3 wireframeOffset, LineOptimization wireframeLineOptimization, 
			int iVertexCols, int iVertexRows, 
			ref SharpDX.Vector3[][] aGridCoordsW, ref SharpDX.Vector3[][] aBaseGridCoordsW, ref PointDouble3DColored[,] aPoints, double baseLevel, ColorRD baseColor, 
			bool m_bPrimarySurfaceSideLit, bool m_bSuppressLighting, 
			ref object m_vbStaticSurface, ref object m_ibStaticSurface, ref DrawDataType3D m_staticSurfaceDrawDataType)
		{
			// Six vertices per column step make up one row. For iVertexCols = 4 and iVertexRows =
			// 3 that is 24 per row and 72 in total.
			int iCheckScreenWidth = iVertexCols * 6;
			int vbLength = iVertexRows * iCheckScreenWidth;
			DrawData11 dd11 = null;
			if (dd is DrawData11) dd11 = dd as DrawData11;
			else
			{
				dd11 = new DrawData11(this);
				dd11.PrimitiveTopology = PrimitiveTopology.TriangleList;
				dd = dd11;
			}

			// The vertex array is reallocated only when the size changes; otherwise it is
			// overwritten in place.
			if (dd11.V3NCI == null || vbLength != dd11.V3NCI.Length)
			{
				dd11.V3NCI = new Vector3Normal3ColorInt[vbLength];
				dd11.VertexCount = vbLength;
				dd = dd11;
			}

			dd11.VertexStride = 28;
			dd11.CurrentVectorSource = DrawData11.VectorSource.V3NCI;

			// The cache refers to the same object as dd, not a separate copy.
			ddSurfaceCache = dd;

			//Generate triangles.			
			//////////////////////////////////////////////////
			Int32 vbIndex = 0;
			PointDouble3DColored point0, point1;
			SharpDX.Vector3 v0 = new Vector3();
			SharpDX.Vector3 v1 = new Vector3();
			SharpDX.Vector3 v0base = new Vector3();
			SharpDX.Vector3 v1base = new Vector3();
			Int32 v0color = 0;
			Int32 v1color = 0;
			Int32 baseColorARGB =  baseColor.ToArgb();
			Int32 v0color_sf = 0, v1color_sf = 0;
			bool isFillStyleFromSurfacePoints = (m_fillStyle == SurfaceFillStyle.FromSurfacePoints);
			bool isWrSourcePointColoring = (wireframeType == WaterfallWireframeType.WireframeSourcePointColored);

			// A parallel array of source point colors per vertex, used by the wireframe. V3NCI
			// colors may hold the fill color instead. It is filled only for source-point-colored
			// wireframes.
			int[] surfacePointValueColors = new int[vbLength];
			
			for (Int32 r = 0; r < iVertexRows; r++)
			{
				for (Int32 c = 0; c < iVertexCols; c++)
				{
					// Only the first column reads point c; later columns reuse the previous
					// right-hand point, so each point is read once per row.
					if (c == 0)
					{
						point0 = aPoints[c, r];
						v0base = aBaseGridCoordsW[c][r];
						v0 = aGridCoordsW[c][r];
						v0color = point0.Color;
						// The fill color is the point color for FromSurfacePoints, and baseColor
						// otherwise.
						if (isFillStyleFromSurfacePoints) v0color_sf = v0color;
						else v0color_sf = baseColorARGB;
					}
					else
					{
						v0 = v1;
						v0base = v1base;
						v0color = v1color;
						if (isFillStyleFromSurfacePoints) v0color_sf = v1color_sf;
						else v0color_sf = baseColorARGB;
					}

					point1 = aPoints[c+1, r];
					v1base = aBaseGridCoordsW[c+1][r];
					v1 = aGridCoordsW[c+1][r];
					v1color = point1.Color;
					if(isFillStyleFromSurfacePoints) v1color_sf = v1color;
					else v1color_sf = baseColorARGB;

					// The six vertices of a column step are 0 base0, 1 top0, 2 base1, 3 base1, 4
					// top0, 5 top1, forming triangles (base0, top0, base1) and (base1, top0,
					// top1). Both wireframe builders below depend on this layout.
					dd11.V3NCI[vbIndex].Color = v0color_sf;
					if (isWrSourcePointColoring) surfacePointValueColors[vbIndex] = v0color;
					dd11.V3NCI[vbIndex++].Position = v0base;

					dd11.V3NCI[vbIndex].Color = v0color_sf;
					if (isWrSourcePointColoring) surfacePointValueColors[vbIndex] = v0color;
					dd11.V3NCI[vbIndex++].Position = v0;

					dd11.V3NCI[vbIndex].Color = v1color_sf;
					if (isWrSourcePointColoring) surfacePointValueColors[vbIndex] = v1color;
					dd11.V3NCI[vbIndex++].Position = v1base;
						
					dd11.V3NCI[vbIndex].Color = v1color_sf;
					if (isWrSourcePointColoring) surfacePointValueColors[vbIndex] = v1color;
					dd11.V3NCI[vbIndex++].Position = v1base;

					dd11.V3NCI[vbIndex].Color = v0color_sf;
					if(isWrSourcePointColoring) surfacePointValueColors[vbIndex] = v0color;
					dd11.V3NCI[vbIndex++].Position = v0;

					dd11.V3NCI[vbIndex].Color = v1color_sf;
					if(isWrSourcePointColoring) surfacePointValueColors[vbIndex] = v1color;
					dd11.V3NCI[vbIndex++].Position = v1;
				}
			}

			//Calculate normals.
			if (m_bSuppressLighting == false)
			{
				bool bPreferSurfaceSide = m_bPrimarySurfaceSideLit;
				// The last argument tells the normal calculation whether the vertices form a
				// triangle list, as set when dd11 was created.
				CalculateNormalsForNonIndexedTriangles(dd11.V3NCI, bPreferSurfaceSide, dd11.PrimitiveTopology == PrimitiveTopology.TriangleList);
			}

			//Generate wireframe?
			if (isRegularWireframeStyle)
			{
				// The old wireframe is disposed only on this branch; ddWireframe is reassigned at
				// the end of it. When isRegularWireframeStyle is false, ddWireframe is left alone.
				RenderingEngine.DrawData.Dispose(ddWireframe);
				DrawData11 dd11_wr = null;
				bool isWireframeUsingSourcePointColors = isWireframeSourcePointColoring;
				Int32 wrColor = wireframeColor;
				SharpDX.Vector3 vertex0, vertex1, vertex2, vertex3, vertex4, vertex5;

				// For non-Normal optimization, each column step becomes a small line set of its
				// own, and all of them are combined afterwards.
				if (wireframeLineOptimization != LineOptimization.Normal)
				{
					vbIndex = 0;
					List<RenderingEngine.DrawData> listLines = new List<RenderingEngine.DrawData>();
					SharpDX.Vector3[] lineSegment = null;
					for (int r = 0; r < iVertexRows; r++)
					{
						for (int c = r*iCheckScreenWidth; c < r * iCheckScreenWidth + iCheckScreenWidth; c += 6)
						{
							vertex0 = dd11.V3NCI[c].Position;
							vertex1 = dd11.V3NCI[c + 1].Position;
							vertex2 = dd11.V3NCI[c + 2].Position;
							vertex3 = dd11.V3NCI[c + 3].Position;
							vertex4 = dd11.V3NCI[c + 4].Position;
							vertex5 = dd11.V3NCI[c + 5].Position;

							vbIndex = 0;

							// The first step of a row also draws the left vertical edge (base0 to
							// top0). Every step then adds the pairs base0 to base1, top0 to top1,
							// and top1 to base1.
							if (c == r * iCheckScreenWidth)
							{
								lineSegment = new Vector3[8];
								lineSegment[vbIndex++] = vertex0;
								lineSegment[vbIndex++] = vertex1;
							}
							else lineSegment = new Vector3[6];

							lineSegment[vbIndex++] = vertex0;
							lineSegment[vbIndex++] = vertex2;
							lineSegment[vbIndex++] = vertex4;
							lineSegment[vbIndex++] = vertex5; 
							lineSegment[vbIndex++] = vertex5;
							lineSegment[vbIndex++] = vertex3;

							for (int i = 0; i < lineSegment.Length; i++)
							{
								// The offset is applied after the triangle positions are read, so
								// the surface itself stays unshifted.
								lineSegment[i] = lineSegment[i] + wireframeOffset;
							}
							ColorRD[] segmentColors = new ColorRD[lineSegment.Length];
							// Maps each line vertex back to its V3NCI slot, so that the color
							// lookup into surfacePointValueColors matches. Eight entries mean the
							// row's first step, with the extra left edge.
							int[] colorOffsets = (lineSegment.Length == 8) ? new int[] { 0, 1, 0, 2, 4, 5, 5, 3 } : new int[] { 0, 2, 4, 5, 5, 3 };
							for (int i = 0; i < lineSegment.Length; i++)
							{
								if (isWireframeUsingSourcePointColors) segmentColors[i] = (ColorRD)surfacePointValueColors[c + colorOffsets[i]];
								else segmentColors[i] = (ColorRD)wrColor;
							}
							// LineAntialias.None and mitered joints are used for each column-step
							// line set.
							var drawdata = MakeLineDrawData3D(lineSegment, true, wireframeWidth, wireframeLineOptimization, wireframeLinePattern, wireframeLinePatternScale,
							LineAntialias.None, segmentColors, LineJointMitering.Mitered);

							listLines.Add(drawdata);
						}
					}

					// The combined result is cast to DrawData11 for the vertex-count step below.
					dd11_wr = CombineDrawData(listLines, false, true) as DrawData11;
				}
				else
				{
					// Lines per row are sized as iCheckScreenWidth * 3 + 1; for iVertexCols = 4
					// that is 24 * 3 + 1 = 73. Two vertices per line go into the position and
					// color arrays.
					int iVertexLinesPerRow = iCheckScreenWidth * 3 + 1;
					int iTotalLineCount = iVertexRows * iVertexLinesPerRow;
					Vector3[] aGridCoordsNormalLines = new Vector3[iTotalLineCount * 2];
					ColorRD[] alineColors = new ColorRD[iTotalLineCount * 2];

					vbIndex = 0;
					ColorRD wrColorRD = wrColor;
					for (Int32 dvIndex_r = 0; dvIndex_r < iVertexRows; dvIndex_r++)
					{
						for (Int32 dvIndex_c = dvIndex_r * iCheckScreenWidth; dvIndex_c < dvIndex_r * iCheckScreenWidth + iCheckScreenWidth; dvIndex_c += 6)
						{//Sort to lineList.
							vertex0 = dd11.V3NCI[dvIndex_c].Position;
							vertex1 = dd11.V3NCI[dvIndex_c + 1].Position;
							vertex2 = dd11.V3NCI[dvIndex_c + 2].Position;
							vertex3 = dd11.V3NCI[dvIndex_c + 3].Position;
							vertex4 = dd11.V3NCI[dvIndex_c + 4].Position;
							vertex5 = dd11.V3NCI[dvIndex_c + 5].Position;

							if (dvIndex_c == dvIndex_r * iCheckScreenWidth)
							{
								aGridCoordsNormalLines[vbIndex].X = vertex0.X + wireframeOffset.X;
								aGridCoordsNormalLines[vbIndex].Y = vertex0.Y + wireframeOffset.Y;
								aGridCoordsNormalLines[vbIndex].Z = vertex0.Z + wireframeOffset.Z;
								if (isWireframeUsingSourcePointColors) alineColors[vbIndex] = (ColorRD)surfacePointValueColors[dvIndex_c];
								else alineColors[vbIndex] = wrColorRD;
								vbIndex++;
								aGridCoordsNormalLines[vbIndex].X = vertex1.X + wireframeOffset.X;
								aGridCoordsNormalLines[vbIndex].Y = vertex1.Y + wireframeOffset.Y;
								aGridCoordsNormalLines[vbIndex].Z = vertex1.Z + wireframeOffset.Z;
								if (isWireframeUsingSourcePointColors) alineColors[vbIndex] = (ColorRD)surfacePointValueColors[dvIndex_c + 1];
								else alineColors[vbIndex] = wrColorRD;
								vbIndex++;
							}

							aGridCoordsNormalLines[vbIndex].X = vertex0.X + wireframeOffset.X;
							aGridCoordsNormalLines[vbIndex].Y = vertex0.Y + wireframeOffset.Y;
							aGridCoordsNormalLines[vbIndex].Z = vertex0.Z + wireframeOffset.Z;
							if (isWireframeUsingSourcePointColors) alineColors[vbIndex] = (ColorRD)surfacePointValueColors[dvIndex_c]; 
							else alineColors[vbIndex] = wrColorRD;
							vbIndex++;
							aGridCoordsNormalLines[vbIndex].X = vertex2.X + wireframeOffset.X;
							aGridCoordsNormalLines[vbIndex].Y = vertex2.Y + wireframeOffset.Y;
							aGridCoordsNormalLines[vbIndex].Z = vertex2.Z + wireframeOffset.Z;
							if (isWireframeUsingSourcePointColors) alineColors[vbIndex] = (ColorRD)surfacePointValueColors[dvIndex_c + 2];
							else alineColors[vbIndex] = wrColorRD;
							vbIndex++;

							aGridCoordsNormalLines[vbIndex].X = vertex4.X + wireframeOffset.X;
							aGridCoordsNormalLines[vbIndex].Y = vertex4.Y + wireframeOffset.Y;
							aGridCoordsNormalLines[vbIndex].Z = vertex4.Z + wireframeOffset.Z;
							if (isWireframeUsingSourcePointColors) alineColors[vbIndex] = (ColorRD)surfacePointValueColors[dvIndex_c + 4];
							else alineColors[vbIndex] = wrColorRD;
							vbIndex++;
							aGridCoordsNormalLines[vbIndex].X = vertex5.X + wireframeOffset.X;
							aGridCoordsNormalLines[vbIndex].Y = vertex5.Y + wireframeOffset.Y;
							aGridCoordsNormalLines[vbIndex].Z = vertex5.Z + wireframeOffset.Z;
							if (isWireframeUsingSourcePointColors) alineColors[vbIndex] = (ColorRD)surfacePointValueColors[dvIndex_c + 5];
							else alineColors[vbIndex] = wrColorRD;
							vbIndex++;
							aGridCoordsNormalLines[vbIndex].X = vertex5.X + wireframeOffset.X;
							aGridCoordsNormalLines[vbIndex].Y = vertex5.Y + wireframeOffset.Y;
							aGridCoordsNormalLines[vbIndex].Z = vertex5.Z + wireframeOffset.Z;
							if (isWireframeUsingSourcePointColors) alineColors[vbIndex] = (ColorRD)surfacePointValueColors[dvIndex_c + 5];
							else alineColors[vbIndex] = wrColorRD;
							vbIndex++;
							aGridCoordsNormalLines[vbIndex].X = vertex3.X + wireframeOffset.X;
							aGridCoordsNormalLines[vbIndex].Y = vertex3.Y + wireframeOffset.Y;
							aGridCoordsNormalLines[vbIndex].Z = vertex3.Z + wireframeOffset.Z;
							if (isWireframeUsingSourcePointColors) alineColors[vbIndex] = (ColorRD)surfacePointValueColors[dvIndex_c + 3];
							else alineColors[vbIndex] = wrColorRD;
							vbIndex++;
						}
					}
					// All rows are turned into one DrawData in a single call.
					dd11_wr = MakeLineDrawData3D(aGridCoordsNormalLines, true, wireframeWidth, LineOptimization.Hairline, wireframeLinePattern, wireframeLinePatternScale, 
						LineAntialias.None, alineColors, LineJointMitering.Mitered) as DrawData11;
				}
				// The vertex count comes from whichever array the line builder filled, checked in
				// the order V3NCI, V3CI, Hairline.
				if(dd11_wr.V3NCI != null) dd11_wr.VertexCount = dd11_wr.V3NCI.Length;
				else if(dd11_wr.V3CI != null) dd11_wr.VertexCount = dd11_wr.V3CI.Length;
				else if(dd11_wr.Hairline != null) dd11_wr.VertexCount = dd11_wr.Hairline.Length;
				ddWireframe = dd11_wr;
			}
		}


		// Box
		public override void Create3DBoxTube(ref RenderingEngine.DrawData dd, ref RenderingEngine.DrawData ddEdge, ZoomBoxStyle style, bool showZoomOutCross,
			SharpDX.Vector3 frontTopLeft, SharpDX.Vector3 backBottomRight, Int32 color, LinePattern linePattern, int patternScale, 
			LineAntialias lineAA, Int32 colorEdge, Plane3D plane)
		{
			// Box faces are an indexed triangle list with position, normal and color (stride 28).
			// A reused object is marked dirty because its vertices are rewritten below.
			DrawData11 dd11 = null;
			if (dd is DrawData11)
			{
				dd11 = dd as DrawData11;
				dd11.MarkVertexDataDirty();
			}
			else
			{
				dd11 = new DrawData11(this);
				dd11.PrimitiveTopology = PrimitiveTopology.TriangleList;
				dd11.VertexStride = 28;
				dd11.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
				dd = dd11;
			}

			DrawData11 dd11Edge = null;
			// Edges are an indexed line list with position and color (stride 16). A reused edge
			// object disposes its index buffer, since new indices are assigned below.
			if (ddEdge is DrawData11)
			{
				dd11Edge = ddEdge as DrawData11;
				dd11Edge.MarkVertexDataDirty();
				DisposeItem(ref dd11Edge.IndexBuffer);
			}
			else
			{
				dd11Edge = new DrawData11(this);
				dd11Edge.PrimitiveTopology = PrimitiveTopology.LineList;
				dd11Edge.VertexStride = 16;
				dd11Edge.CurrentVectorSource = DrawData11.VectorSource.V3CI;
				ddEdge = dd11Edge;
			}

			// Vertex Buffer
			Vector3[] aVertices = null;
			Vector3[] aNormals = null;
			uint[] aIndices = null;
			Vector3[] aVerticesEdge = null;
			uint[] aIndicesEdge = null;


			// Plane must be XY, XZ or YZ; for any other value the output arrays stay null and
			// aVertices.Length throws.
			if (plane == Plane3D.XY) CreateBoxTube3DVerticesPlaneXY(style, showZoomOutCross, frontTopLeft, backBottomRight,
				out aVertices, out aNormals, out aIndices, out aVerticesEdge, out aIndicesEdge);
			else if (plane == Plane3D.XZ) CreateBoxTube3DVerticesPlaneXZ(style, showZoomOutCross, frontTopLeft, backBottomRight,
				out aVertices, out aNormals, out aIndices, out aVerticesEdge, out aIndicesEdge);
			else if (plane == Plane3D.YZ) CreateBoxTube3DVerticesPlaneYZ(style, showZoomOutCross, frontTopLeft, backBottomRight,
				out aVertices, out aNormals, out aIndices, out aVerticesEdge, out aIndicesEdge);

			int vertexCount = aVertices.Length;

			// Reallocated only when the vertex count changes; each vertex gets the single face
			// color.
			if (dd11.V3NCI == null || dd11.V3NCI.Length != vertexCount) dd11.V3NCI = new Vector3Normal3ColorInt[vertexCount];
			for (int i = 0; i < vertexCount; i++)
			{
				dd11.V3NCI[i].Position = aVertices[i];
				dd11.V3NCI[i].Normal = aNormals[i];
				dd11.V3NCI[i].Color = color;
			}

			dd11.Index = aIndices;
			dd11.VertexCount = vertexCount;

			// The box uploads its vertex and index buffers here, unlike the other builders, which
			// only mark data dirty.
			UpdateVertexBuffer(ref dd11, false);
			UpdateIndexBuffer(ref dd11);

			// Editing vectors for edge
			vertexCount = aVerticesEdge.Length;
			// Edge vertices are moved using the eye position and a distance of 0.5, and the result
			// replaces the original edge positions.
			aVerticesEdge = ShiftTowardsCameraRemoveZFight(m_eyePosition, aVerticesEdge, 0.5f);

			dd11Edge.Index = aIndicesEdge;
			dd11Edge.VertexCount = vertexCount;

			if (linePattern != LinePattern.Solid)
			{
				// Patterned edges are rebuilt from the edge indices by
				// MakePatternedHairLine3DFromIndex, which receives dd11Edge by ref. Solid edges
				// keep the indices set above and get one colored vertex per edge position.
				MakePatternedHairLine3DFromIndex(ref dd11Edge, ref aVerticesEdge, ref aIndicesEdge, colorEdge, linePattern, patternScale, true);
			}
			else
			{
				if (dd11Edge.V3CI == null || dd11Edge.V3CI.Length != vertexCount) dd11Edge.V3CI = new Vector3ColorInt[vertexCount];
				for (int i = 0; i < vertexCount; i++)
				{
					dd11Edge.V3CI[i].Position = aVerticesEdge[i];
					dd11Edge.V3CI[i].Color = colorEdge;
				}
			}

			// The edge buffers are uploaded in the same way as the face buffers.
			UpdateVertexBuffer(ref dd11Edge, false);
			UpdateIndexBuffer(ref dd11Edge);
		}

	}
}
