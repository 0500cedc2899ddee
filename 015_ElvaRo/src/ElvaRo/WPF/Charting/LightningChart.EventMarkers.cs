/*
 * Draws the event markers of an XY view and then its legend boxes. Chart-level markers are placed
 * from an X value and a vertical-position choice, while series markers get their place from
 * CalculateLocation and a Y resolver delegate picked by series type. Both loops hand each marker
 * to RenderEventMarker, which draws the symbol, stores its bounds for the current render pass and
 * queues its label texts into the list the caller passed. The callers then draw each list under
 * the clip rectangle that matches it and dispose the items. The clip rectangle on m_rd is changed
 * and restored around these steps, so call order and restoring matter.
 */
using System;
using System.Collections.Generic;

namespace ElvaRo.WPF.Charting
{
	public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable
	{
		/// <summary>
		/// Draws chart event markers for one X axis. Markers bound to another axis are skipped.
		/// Markers not bound to an axis start at x = 0 before offsets and are drawn on every call,
		/// whatever xAxis is passed.
		/// </summary>
		private void RenderChartEventMarkers(ElvaRo.WPF.Charting.Axes.AxisX xAxis, double minimum, double maximum, int renderPass, AxisRange clipArea = null) {
			if (m_viewXY.m_listChartEventMarkers == null || m_viewXY.m_listChartEventMarkers.Count < 1) { return; }
			float markerX;
			float markerY;
			double scrollPosition = xAxis.m_dScrollPos;
			// Labels are gathered into one list per clip mode and drawn only after all symbols,
			// each list under the clip its symbols used.
			List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> unclippedTexts = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
			List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> graphClippedTexts = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
			List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> rangeClippedTexts = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>(9);
			ElvaRo.RenderingDefinitions.RectangleRD originalClip = m_rd.GetClipRect();
			// graphClip is the part of the current clip that also lies in rblup, used for markers
			// that clip inside the graph.
			ElvaRo.RenderingDefinitions.RectangleRD graphClip = ElvaRo.RenderingDefinitions.RectangleRD.Intersect(m_viewXY.rblup, originalClip);
			if (m_viewXY.m_listChartEventMarkers != null) {
				foreach (ElvaRo.WPF.Charting.EventMarkers.ChartEventMarker item in m_viewXY.m_listChartEventMarkers) {
					// A marker bound to the X axis but with no axis yet is reparented to the view
					// before the visibility check, so hidden markers get it too.
					if (item.m_axisX == null && item.m_bBindToXAxis) { item.SetNewParent(m_viewXY); }
					if (item.m_bVisible) {
						if (item.m_bBindToXAxis) {
							// Markers on a different axis, or whose value IsValueInPrimarySegment
							// rejects for this axis, are skipped without being drawn or updating
							// their stored position.
							if (item.m_axisX != xAxis || !ElvaRo.WPF.Charting.Axes.AxisX.IsValueInPrimarySegment(xAxis, 0, item.m_dXValue, item.m_bClipInsideXRange)) { continue; }
							markerX = xAxis.ValueToCoordPx(item.m_dXValue, minimum, maximum);
						} else {
							markerX = 0f;
						}
						// rbixc serves as the bottom reference. For example, with rbixc = 400, top
						// margin 40 and bottom margin 60, GraphCenter gives (400 - 60 + 40) / 2 =
						// 190, the midpoint between graph bottom 340 and graph top 40; unknown
						// values fall back to the same centre.
						switch (item.m_enumVertPosition) {
							case ChartEventMarkerVerticalPosition.Top:
								markerY = 0f;
								break;
							case ChartEventMarkerVerticalPosition.GraphTop:
								markerY = m_viewXY.m_iMarginTop;
								break;
							case ChartEventMarkerVerticalPosition.GraphCenter:
								markerY = (rbixc - m_viewXY.m_iMarginBottom + m_viewXY.m_iMarginTop) / 2f;
								break;
							case ChartEventMarkerVerticalPosition.GraphBottom:
								markerY = rbixc - m_viewXY.m_iMarginBottom;
								break;
							case ChartEventMarkerVerticalPosition.Bottom:
								markerY = rbixc;
								break;
							default:
								markerY = (rbixc - m_viewXY.m_iMarginBottom + m_viewXY.m_iMarginTop) / 2f;
								break;
						}
						// While dragged, the position comes from the drag state with the offset
						// subtracted, because the offset is added back after this branch; the net
						// result is the raw drag position.
						if (item.m_bDraggedByUser) {
							if (item.m_bBindToXAxis) {
								// A bound marker follows the stored value point, converted back to
								// pixels on this axis.
								markerX = xAxis.ValueToCoordPx(item.m_pointMouseMoveValuePosition.m_X, false, null) - item.m_offset.m_iX;
							} else {
								markerX = item.m_itemDragStartX + item.m_itemDragOffsetX - item.m_offset.m_iX + item.m_iDraggedOffsetStartX;
							}
							markerY = item.m_itemDragStartY + item.m_itemDragOffsetY - item.m_offset.m_iY + item.m_iDraggedOffsetStartY;
						} else {
							// When not dragged, the pixel position is turned back into axis values
							// and stored, so the dragged branch has a current value point to start
							// from.
							double xValue;
							double yValue;
							ElvaRo.WPF.Charting.Axes.AxisX markerXAxis = xAxis;
							ElvaRo.WPF.Charting.Axes.AxisY markerYAxis = item.m_axisY;
							// Null axes fall back to the first X or Y axis of the view.
							if (markerXAxis == null) { markerXAxis = (m_viewXY.m_listXAxes != null) ? m_viewXY.m_listXAxes[0] : null; }
							if (markerYAxis == null) { markerYAxis = (m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes[0] : null; }
							// The dragged start offset is added to X before the conversion.
							markerXAxis.CoordToValuePx((int) markerX + item.m_iDraggedOffsetStartX, out xValue, item.m_bClipInsideGraph);
							markerYAxis.CoordToValueNonDPI(markerY, out yValue);
							item.m_pointMouseMoveValuePosition = new PointDouble2D(xValue, yValue);
						}
						// The offset applies in both branches, so the symbol and its label move
						// together.
						markerX += item.m_offset.m_iX;
						markerY += item.m_offset.m_iY;
						if (item.m_bClipInsideGraph) {
							// In sweeping mode the marker is drawn only while the scroll position
							// lies in [XValue, XValue + sweepWidth]. For example, minimum 0,
							// maximum 100 and SweepingGap 10 give sweepWidth 90, so a marker at 20
							// shows while the scroll position is between 20 and 110.
							if (xAxis.ScrollMode == XAxisScrollMode.Sweeping) {
								double gapFraction = xAxis.SweepingGap / 100.0;
								double sweepWidth = (maximum - minimum) * (1.0 - gapFraction);
								double sweepStart = item.m_dXValue;
								double sweepEnd = sweepStart + sweepWidth;
								if (scrollPosition >= sweepStart && scrollPosition <= sweepEnd) {
									m_rd.SetClipRect(graphClip);
									// Clipping to the graph, so the horizontal margin test in
									// RenderEventMarker is on; the original clip is put back right
									// after.
									RenderEventMarker<PointShapeStyle>(markerX, markerY, item, renderPass, ref graphClippedTexts, item.m_bClipInsideXRange || item.m_bClipInsideGraph, false, clipArea);
									m_rd.SetClipRect(originalClip);
								}
							} else {
								m_rd.SetClipRect(graphClip);
								RenderEventMarker<PointShapeStyle>(markerX, markerY, item, renderPass, ref graphClippedTexts, item.m_bClipInsideXRange || item.m_bClipInsideGraph, false, clipArea);
								m_rd.SetClipRect(originalClip);
							}
						} else if (!item.m_bClipInsideXRange) {
							// Neither clip flag is set, so the symbol is drawn with an empty clip
							// rectangle and its label goes to the unclipped list.
							m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
							RenderEventMarker<PointShapeStyle>(markerX, markerY, item, renderPass, ref unclippedTexts, item.m_bClipInsideXRange || item.m_bClipInsideGraph, false, clipArea);
							m_rd.SetClipRect(originalClip);
						} else {
							// Only the X-range flag is set, so the original clip stays and the
							// symbol bounds can be tested against clipArea.
							m_rd.SetClipRect(originalClip);
							RenderEventMarker<PointShapeStyle>(markerX, markerY, item, renderPass, ref rangeClippedTexts, item.m_bClipInsideXRange || item.m_bClipInsideGraph, false, clipArea);
						}
						// Copies the corner of the bounds RenderEventMarker stored for this pass
						// into m_iX and m_iY.
						if (renderPass == 0) {
							item.m_iX = (int) item.m_rectSymbolPage0.X;
							item.m_iY = (int) item.m_rectSymbolPage0.Y;
						} else {
							item.m_iX = (int) item.m_rectSymbolPage1.X;
							item.m_iY = (int) item.m_rectSymbolPage1.Y;
						}
					}
				}
			}
			// Each label list is drawn with the same clip its symbols used, then its items are
			// disposed, since they are not reused.
			if (0 < unclippedTexts.Count) {
				m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
				m_rd.DrawRotatedStringBatch(unclippedTexts, false);
				m_rd.SetClipRect(originalClip);
				foreach (global::ElvaRo.RenderingDefinitions.BatchTextDrawItem item in unclippedTexts) {
					item.Dispose();
				}
			}
			if (0 < rangeClippedTexts.Count) {
				m_rd.SetClipRect(originalClip);
				m_rd.DrawRotatedStringBatch(rangeClippedTexts, false);
				foreach (global::ElvaRo.RenderingDefinitions.BatchTextDrawItem item in rangeClippedTexts) {
					item.Dispose();
				}
			}
			if (0 < graphClippedTexts.Count) {
				m_rd.SetClipRect(graphClip);
				m_rd.DrawRotatedStringBatch(graphClippedTexts, false);
				m_rd.SetClipRect(originalClip);
				foreach (global::ElvaRo.RenderingDefinitions.BatchTextDrawItem item in graphClippedTexts) {
					item.Dispose();
				}
			}
		}

		/// <summary>
		/// Draws the event markers of one series. It makes sure the series has X and Y axes,
		/// throwing ChartException when assignment fails. It then picks the marker list and Y
		/// resolver by series type, places each marker with CalculateLocation and draws it once or
		/// twice at the same X.
		/// </summary>
		private void RenderSeriesEventMarkers(double minimum, double maximum, ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY series, int renderPass, int seriesIndex) {
			// When CanHighlight returns false for the view, the series is reparented to it before
			// axis assignment.
			if (!series.CanHighlight(m_viewXY)) { series.SetNewParent(m_viewXY); }
			if (!m_viewXY.AssignSeriesXAxis(series)) { throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tawgm.rbqwg(79111), false); }
			if (!m_viewXY.AssignSeriesYAxis(series)) { throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tawgm.rbqwg(79049), false); }
			// Assignment can succeed and still leave an axis null; then nothing is drawn.
			if (series.m_axisY == null || series.m_axisX == null) { return; }
			float segmentTop;
			float segmentHeight;
			// The Y axis segment top and height are passed on to CalculateLocation.
			series.m_axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
			// These flags are set through ref by CalculateLocation and reported once after the
			// loop, so many markers give at most one message of each kind.
			bool invalidResolverData = false;
			bool notTrackable = false;
			List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> unclippedTexts = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
			List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> clippedTexts = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
			// An empty default list lets the Count check below work when the series type matches
			// no branch or its marker list is null.
			System.Collections.Generic.IList<ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker> markers = new List<ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker>();
			SolveYCoordAtXCoordDelegate resolver = null;
			bool seriesFlag = false;
			// HighLowSeriesBase is tested inside this branch, so it is a PointLineSeriesBase
			// subtype. Other subtypes that are not progressive single-line series keep a null
			// resolver.
			if (series is ElvaRo.WPF.Charting.SeriesXY.PointLineSeriesBase) {
				ElvaRo.WPF.Charting.SeriesXY.PointLineSeriesBase pointLineSeries = series as ElvaRo.WPF.Charting.SeriesXY.PointLineSeriesBase;
				if (pointLineSeries.m_listSeriesEventMarkers != null) {
					markers = pointLineSeries.m_listSeriesEventMarkers;
				}
				if (series is ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesBase) {
					resolver = new SolveYCoordAtXCoordDelegate((series as ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesBase).rbnev);
				} else if (series is ElvaRo.WPF.Charting.SeriesXY.ProgressiveSingleLineSeriesBase) {
					resolver = new SolveYCoordAtXCoordDelegate((series as ElvaRo.WPF.Charting.SeriesXY.ProgressiveSingleLineSeriesBase).SolveYCoordAtXCoord_Internal);
				}
				seriesFlag = pointLineSeries.rbnen;
			} else if (series is ElvaRo.WPF.Charting.SeriesXY.BlockSeriesBase) {
				ElvaRo.WPF.Charting.SeriesXY.BlockSeriesBase blockSeries = series as ElvaRo.WPF.Charting.SeriesXY.BlockSeriesBase;
				if (blockSeries.m_listSeriesEventMarkers != null) {
					markers = blockSeries.m_listSeriesEventMarkers;
				}
				// Both branches bind the same SolveYCoordAtXCoord method.
				if (blockSeries is ElvaRo.WPF.Charting.SeriesXY.SampleDataBlockSeries || blockSeries is ElvaRo.WPF.Charting.SeriesXY.LiteLineSeries) {
					resolver = new SolveYCoordAtXCoordDelegate(blockSeries.SolveYCoordAtXCoord);
				} else if (blockSeries is ElvaRo.WPF.Charting.SeriesXY.LiteFreeformLineSeries) {
					resolver = new SolveYCoordAtXCoordDelegate(blockSeries.SolveYCoordAtXCoord);
				}
				seriesFlag = blockSeries.rbnen;
			} else if (series is ElvaRo.WPF.Charting.SeriesXY.StockSeries) {
				ElvaRo.WPF.Charting.SeriesXY.StockSeries stockSeries = series as ElvaRo.WPF.Charting.SeriesXY.StockSeries;
				if (stockSeries.m_listSeriesEventMarkers != null) {
					markers = stockSeries.m_listSeriesEventMarkers;
				}
				resolver = new SolveYCoordAtXCoordDelegate((stockSeries as ElvaRo.WPF.Charting.SeriesXY.StockSeries).rbnev);
			}
			if (markers.Count > 0) {
				ElvaRo.RenderingDefinitions.RectangleRD originalClip = m_rd.GetClipRect();
				// These geometry values are defaults that GetSeriesAxisRange may overwrite through
				// ref.
				int graphWidth = GetGraphWidth();
				float graphLeft = rbjex;
				float graphRight = rbixd - rbjez;
				ElvaRo.WPF.Charting.Axes.AxisX xAxis = null;
				double xRangeMin = 0.0;
				double xRangeMax = 0.0;
				double xScale = 0.0;
				// xAxis was just set to null and m_axisX is non-null past the earlier return, so
				// this call always runs and sets xAxis and the scale.
				if (series.m_axisX != xAxis) {
					GetSeriesAxisRange(series, minimum, maximum, renderPass, ref graphWidth, ref graphLeft, ref graphRight, out xAxis, ref xRangeMin, ref xRangeMax, out xScale);
				}
				foreach (ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker item in markers) {
					// Null entries in the marker list are skipped.
					if (item != null) {
						bool hasSecondPosition = false;
						// Each marker is reparented to this series on every render.
						item.SetNewParent(series);
						float markerX;
						float markerY;
						float secondMarkerY;
						// When CalculateLocation returns false, the marker is not drawn and its
						// m_iX and m_iY keep their old values.
						if (item.CalculateLocation(resolver, m_viewXY, series, xAxis, minimum, maximum, renderPass, seriesIndex, graphWidth, graphLeft, graphRight, segmentTop, segmentHeight, xScale, xRangeMin, xRangeMax, seriesFlag, ref invalidResolverData, ref notTrackable, out hasSecondPosition, out markerX, out markerY, out secondMarkerY)) {
							// Markers not clipped to the graph are drawn with an empty clip
							// rectangle. A second position draws the same symbol again at
							// secondMarkerY.
							if (!item.m_bClipInsideGraph) {
								m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
								RenderEventMarker<SeriesMarkerPointShapeStyle>(markerX, markerY, item, renderPass, ref unclippedTexts, item.m_bClipInsideGraph, false);
								if (hasSecondPosition) {
									RenderEventMarker<SeriesMarkerPointShapeStyle>(markerX, secondMarkerY, item, renderPass, ref unclippedTexts, item.m_bClipInsideGraph, false);
								}
							} else {
								m_rd.SetClipRect(originalClip);
								RenderEventMarker<SeriesMarkerPointShapeStyle>(markerX, markerY, item, renderPass, ref clippedTexts, item.m_bClipInsideGraph, false);
								if (hasSecondPosition) {
									RenderEventMarker<SeriesMarkerPointShapeStyle>(markerX, secondMarkerY, item, renderPass, ref clippedTexts, item.m_bClipInsideGraph, false);
								}
							}
							if (renderPass == 0) {
								item.m_iX = (int) item.m_rectSymbolPage0.X;
								item.m_iY = (int) item.m_rectSymbolPage0.Y;
							} else {
								item.m_iX = (int) item.m_rectSymbolPage1.X;
								item.m_iY = (int) item.m_rectSymbolPage1.Y;
							}
						}
					}
				}
				// The unclipped labels are drawn with an empty clip; the original clip is put back
				// once both lists are done.
				if (0 < unclippedTexts.Count) {
					m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
					m_rd.DrawRotatedStringBatch(unclippedTexts, false);
					foreach (global::ElvaRo.RenderingDefinitions.BatchTextDrawItem item in unclippedTexts) {
						item.Dispose();
					}
				}
				if (0 < clippedTexts.Count) {
					m_rd.SetClipRect(originalClip);
					m_rd.DrawRotatedStringBatch(clippedTexts, false);
					foreach (global::ElvaRo.RenderingDefinitions.BatchTextDrawItem item in clippedTexts) {
						item.Dispose();
					}
				}
				m_rd.SetClipRect(originalClip);
				// Messages are raised with Information severity once per render, not once per
				// failing marker.
				if (invalidResolverData) { OnChartMessage(MessageSeverity.Information, MessageType.InvalidSeriesResolverDataWithSeriesEventMarker, this, tawgm.rbqwg(79027), "", false, null); }
				if (notTrackable) { OnChartMessage(MessageSeverity.Information, MessageType.SeriesIsNotTrackable, this, tawgm.rbqwg(78720), "", false, null); }
			}
		}

		/// <summary>
		/// Draws one marker symbol at (x, y), records its bounds for the render pass and queues its
		/// label. A NaN coordinate returns before anything is done. The margin test skips only the
		/// symbol: bounds and label are still produced for a marker outside the margins.
		/// </summary>
		private void RenderEventMarker<TStyle>(float x, float y, ElvaRo.WPF.Charting.EventMarkers.EventMarkerCommonBase<TStyle> marker, int renderPass, ref List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> labelTexts, bool clipHorizontally, bool labelOption, AxisRange clipArea = null) where TStyle : ChartNode {
			if (ChartTools.IsNaN(x) || ChartTools.IsNaN(y)) { return; }
			MarkerSymbolData style = marker.SymbolData;
			float lineWidth = (float) style.m_dBodyThickness;
			m_rd.EnableAntiAlias(style.m_bAntialiasing);
			Shape shape = style.m_enumShape;
			// With clipHorizontally on, the symbol is drawn only if its half width reaches the
			// area between the left and right margins. For example, with width 10 and left margin
			// 50, x = 46 gives 51 >= 50 and is drawn, while x = 44 gives 49 and is skipped.
			if (clipHorizontally == false || (x + style.m_dWidth / 2.0 >= m_viewXY.m_iMarginLeft && x - style.m_dWidth / 2.0 <= rbixd - m_viewXY.m_iMarginRight)) {
				if (shape == Shape.Bitmap) {
					// The bitmap texture is created lazily, again after it has been disposed, and
					// only if an image is set.
					if (marker.SymbolTextureID < 0 || m_rd.IsTextureDisposed(marker.SymbolTextureID)) {
						if (style.m_bitmapImage != null) {
							marker.SymbolTextureID = m_rd.CreateTexture(style.m_bitmapImage, style.m_iBitmapAlphaLevel);
						}
					}
				}
				int pixelX = MathRoutines.RoundToInt(x);
				int pixelY = MathRoutines.RoundToInt(y);
				// A highlighted marker has all five colours blended 50% toward the highlight
				// colour, is rebuilt and drawn, and then has the colours and draw data rebuilt
				// from the saved originals. This way the cached draw data is not left in highlight
				// colours.
				if (marker.IsHighlighted()) {
					ElvaRo.RenderingDefinitions.ColorRD savedColor1 = style.m_color1;
					ElvaRo.RenderingDefinitions.ColorRD savedColor2 = style.m_color2;
					ElvaRo.RenderingDefinitions.ColorRD savedColor3 = style.m_color3;
					ElvaRo.RenderingDefinitions.ColorRD savedColor4 = style.m_colorBorder;
					ElvaRo.RenderingDefinitions.ColorRD savedColor5 = style.m_colorBitmapImageTint;
					ElvaRo.RenderingDefinitions.ColorRD highlightColor = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
					// Blink mode increments rbixa and uses rbiwi as the blend target instead of
					// the default highlight gradient.
					if (marker.m_mouseHighlight == Highlight.Blink) {
						rbixa++;
						highlightColor = rbiwi;
					}
					style.m_color1 = style.m_color1.CalculateGradient(highlightColor, 50.0);
					style.m_color2 = style.m_color2.CalculateGradient(highlightColor, 50.0);
					style.m_color3 = style.m_color3.CalculateGradient(highlightColor, 50.0);
					style.m_colorBorder = style.m_colorBorder.CalculateGradient(highlightColor, 50.0);
					style.m_colorBitmapImageTint = style.m_colorBitmapImageTint.CalculateGradient(highlightColor, 50.0);
					ElvaRo.RenderingDefinitions.PointShapeData shapeParams = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(style, (global::ElvaRo.RenderingDefinitions.Shape) shape, marker.SymbolTextureID);
					m_rd.UpdatePointShapeDrawData(ref marker.m_dd, pixelX, pixelY, shapeParams);
					marker.rbpia = pixelX;
					marker.rbpib = pixelY;
					if (marker is ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker) { RenderSeriesMarkerVerticalLine(marker as ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker, style, marker.m_axisY, pixelX); }
					if (marker.m_dd != null) {
						if (shape == Shape.Bitmap) {
							m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
							m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
							m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MipFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);
						}
						m_rd.DrawWithDrawData(marker.m_dd);
					}
					style.m_color1 = savedColor1;
					style.m_color2 = savedColor2;
					style.m_color3 = savedColor3;
					style.m_colorBorder = savedColor4;
					style.m_colorBitmapImageTint = savedColor5;
					// shapeParams still holds the blended ARGB values, so they are reset to the
					// originals before the second rebuild.
					shapeParams.color1 = savedColor1.ToArgb();
					shapeParams.color2 = savedColor2.ToArgb();
					shapeParams.color3 = savedColor3.ToArgb();
					shapeParams.colorBorder = savedColor4.ToArgb();
					shapeParams.colorBitmapTint = savedColor5.ToArgb();
					m_rd.UpdatePointShapeDrawData(ref marker.m_dd, pixelX, pixelY, shapeParams);
				} else {
					// Without highlight, draw data is rebuilt only when it is missing, its
					// vertices are dirty, or the pixel position changed since the last draw.
					if (marker.m_dd == null || marker.m_dd.VertexDataDirty || marker.rbpia != pixelX || marker.rbpib != pixelY) {
						ElvaRo.RenderingDefinitions.PointShapeData shapeParams = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(style, (global::ElvaRo.RenderingDefinitions.Shape) shape, marker.SymbolTextureID);
						// When the style parameters equal the cached ones and draw data exists,
						// the update is marked as a position-only change. position2D then carries
						// the old pixel, and the new one is passed separately.
						if (shapeParams.Equals(marker.m_ddPSD) && marker.m_dd != null) {
							shapeParams.OnlyPositionChanged = true;
							shapeParams.position2D.X = marker.rbpia;
							shapeParams.position2D.Y = marker.rbpib;
						} else {
							shapeParams.position2D.X = pixelX;
							shapeParams.position2D.Y = pixelY;
						}
						m_rd.UpdatePointShapeDrawData(ref marker.m_dd, pixelX, pixelY, shapeParams);
						marker.rbpia = pixelX;
						marker.rbpib = pixelY;
						// The cache keeps the new parameters with the new pixel position, so the
						// next comparison sees the current state.
						marker.m_ddPSD = shapeParams;
						marker.m_ddPSD.position2D.X = pixelX;
						marker.m_ddPSD.position2D.Y = pixelY;
					}
					if (marker is ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker) { RenderSeriesMarkerVerticalLine(marker as ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker, style, marker.m_axisY, pixelX); }
					if (marker.m_dd != null) {
						if (shape == Shape.Bitmap) {
							m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
							m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
							m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MipFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);
						}
						m_rd.DrawWithDrawData(marker.m_dd);
						// After a bitmap draw, texture stage 0 is unbound.
						if (shape == Shape.Bitmap) { m_rd.SetTexture(0, -1); }
					}
				}
			}
			// Flag shapes have their bounds shifted right by half the width plus half the line
			// width, and up by half the height. For example, width 20, height 16, line width 2 and
			// border 1 give offsets 11 and -8, and bounds from (x, y - 17) of size 22 by 18.
			int flagOffsetY = -((int) (style.m_dHeight / 2.0));
			int flagOffsetX = (int) (style.m_dWidth / 2.0 + lineWidth / 2.0);
			float borderPadding = (float) style.m_dBorderWidth;
			ElvaRo.RenderingDefinitions.RectangleRD markerBounds;
			if (shape == Shape.Flag || shape == Shape.FlagLightning) {
				markerBounds = new ElvaRo.RenderingDefinitions.RectangleRD((float) (x + flagOffsetX - style.m_dWidth / 2.0 - borderPadding), (float) (y + flagOffsetY - style.m_dHeight / 2.0 - borderPadding), (float) (style.m_dWidth + 2.0 * borderPadding), (float) (style.m_dHeight + 2.0 * borderPadding));
			} else {
				markerBounds = new ElvaRo.RenderingDefinitions.RectangleRD((float) (x - style.m_dWidth / 2.0 - borderPadding), (float) (y - style.m_dHeight / 2.0 - borderPadding), (float) (style.m_dWidth + 2.0 * borderPadding), (float) (style.m_dHeight + 2.0 * borderPadding));
			}
			// Pass 1 always stores its bounds. Pass 0 stores them unless a clip area is given,
			// X-range clipping applies, and the bounds miss the clip area; in that case the old
			// page-0 rectangle stays. Series markers always count as X-range clipped.
			if (renderPass == 1) {
				marker.m_rectSymbolPage1 = markerBounds;
			} else {
				bool clipToXRange = true;
				if (marker is ElvaRo.WPF.Charting.EventMarkers.ChartEventMarker) { clipToXRange = (marker as ElvaRo.WPF.Charting.EventMarkers.ChartEventMarker).m_bClipInsideXRange; }
				if (clipArea != null & clipToXRange) {
					if (markerBounds.IntersectsWith(clipArea.DrawRectangle)) {
						marker.m_rectSymbolPage0 = markerBounds;
					}
				} else {
					marker.m_rectSymbolPage0 = markerBounds;
				}
			}
			if (marker.m_label != null && marker.m_label.m_bVisible) {
				Alignment vertAlignment = Alignment.Center;
				Alignment horizAlignment = Alignment.Near;
				float labelX = x;
				float labelY = y;
				float labelDistance = marker.m_label.m_iDistance;
				// Top and Bottom put the label above or below the symbol at the label distance,
				// and Left and Right put it beside the symbol. For example, y = 100, height 10 and
				// distance 5 with Bottom give labelY = 110. Center leaves the coordinate at the
				// marker point.
				if (marker.m_label.m_enumVertAlign == AlignmentVertical.Bottom) {
					vertAlignment = Alignment.Far;
					labelY = (int) (y + style.m_dHeight / 2.0 + labelDistance);
				} else if (marker.m_label.m_enumVertAlign == AlignmentVertical.Center) {
					vertAlignment = Alignment.Center;
				} else if (marker.m_label.m_enumVertAlign == AlignmentVertical.Top) {
					vertAlignment = Alignment.Near;
					labelY = (int) (y - style.m_dHeight / 2.0 - labelDistance);
				}
				if (marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Left) {
					horizAlignment = Alignment.Near;
					labelX = (int) (x - style.m_dWidth / 2.0 - labelDistance);
				} else if (marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Center) {
					horizAlignment = Alignment.Center;
				} else if (marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Right) {
					horizAlignment = Alignment.Far;
					labelX = (int) (x + style.m_dWidth / 2.0 + labelDistance);
				}
				// Flag labels move by the same offsets as the flag bounds.
				if (shape == Shape.Flag || shape == Shape.FlagLightning) {
					flagOffsetY = -((int) (style.m_dHeight / 2.0));
					flagOffsetX = (int) (style.m_dWidth / 2.0 + lineWidth / 2.0);
					labelY += flagOffsetY;
					labelX += flagOffsetX;
				}
				// The text item holds the label's measured rectangle by reference. Shadow items
				// are added to the list ahead of the text itself.
				global::ElvaRo.RenderingDefinitions.BatchTextDrawItem labelText = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(marker, null, marker.m_label.m_strTitleText, new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY), marker.m_label.m_font, marker.m_label.m_color, (global::ElvaRo.RenderingDefinitions.Alignment) horizAlignment, (global::ElvaRo.RenderingDefinitions.Alignment) vertAlignment, marker.m_label.m_dAngle, ref marker.m_label.m_rectTextMeasured);
				if (marker.m_label.m_shadow != null) {
					labelTexts.AddRange(marker.m_label.m_shadow.MakeShadowBatchTextDrawItems(labelText));
				}
				labelTexts.Add(labelText);
				// The label text is measured with rbjbe only while its cached measurement is still
				// empty.
				if (marker.m_label.m_rectTextMeasured == ElvaRo.RenderingDefinitions.RectangleRD.Empty) {
					marker.m_label.m_rectTextMeasured = rbjbe(marker.m_label.m_strTitleText, marker.m_label.m_font);
				}
				labelText.m_rectFTextMeasured = marker.m_label.m_rectTextMeasured;
				// The label background is a rectangle of the measured size centred on the point
				// rbjol returns, filled with the label angle. Its integer copy is kept in
				// m_rectDraw.
				ElvaRo.RenderingDefinitions.PointFloat labelCenter = rbjol(labelText, rbjbe);
				ElvaRo.RenderingDefinitions.RectangleRD labelRect = new ElvaRo.RenderingDefinitions.RectangleRD(labelCenter.X - marker.m_label.m_rectTextMeasured.Width / 2f, labelCenter.Y - marker.m_label.m_rectTextMeasured.Height / 2f, (float) marker.m_label.m_rectTextMeasured.Width, (float) marker.m_label.m_rectTextMeasured.Height);
				FillShape(labelRect, new ElvaRo.WPF.Charting.PointFloat(0.5f, 0.5f), marker.m_label.m_fill, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, marker.m_label.m_dAngle, marker.m_label.m_border.m_style, (float) marker.m_label.m_border.m_dWidth, marker.m_label.m_border.m_color1, marker.m_label.m_border.m_color2, labelOption);
				marker.m_label.m_rectDraw.X = (int) labelRect.X;
				marker.m_label.m_rectDraw.Y = (int) labelRect.Y;
				marker.m_label.m_rectDraw.Width = (int) labelRect.Width;
				marker.m_label.m_rectDraw.Height = (int) labelRect.Height;
			}
		}

		/// <summary>
		/// Draws the vertical cursor line of a series marker. m_iDrawCenterCursorX is first set to
		/// -1000, so markers without a cursor or Y axis keep that value; otherwise it holds the
		/// pixel X of the line.
		/// </summary>
		private void RenderSeriesMarkerVerticalLine(ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker marker, MarkerSymbolData style, ElvaRo.WPF.Charting.Axes.AxisY yAxis, int x) {
			marker.m_iDrawCenterCursorX = -1000;
			if (yAxis != null && marker.IsCursoredMarker()) {
				marker.m_iDrawCenterCursorX = x;
				float top;
				float height;
				int[] segmentLengths;
				ElvaRo.RenderingDefinitions.PointFloat[] points = CreateAxisYLinePoints(style, yAxis, x, out top, out height, out segmentLengths).ToRenderingType();
				// With exactly one segment, its length is passed as a single count; otherwise the
				// whole segment-length array is passed.
				if (segmentLengths != null && segmentLengths.Length == 1) {
					m_rd.MakeLineDrawData(ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref marker.m_ddCursorTicks, points, true, 1f, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, segmentLengths[0], ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, false, false, true);
				} else {
					m_rd.MakeLineDrawData(ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref marker.m_ddCursorTicks, points, true, 1f, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, 0, ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, false, false, segmentLengths);
				}
				ElvaRo.RenderingDefinitions.RectangleRD originalClip = m_rd.GetClipRect();
				// The line clip spans the Y range from CreateAxisYLinePoints. Horizontally it
				// spans the graph width from rbjex + 1, or the active X axis range when the
				// marker's X axis has one.
				ElvaRo.RenderingDefinitions.RectangleRD lineClip = new ElvaRo.RenderingDefinitions.RectangleRD(rbjex + 1, top, GetGraphWidth(), height);
				if (marker.m_axisX != null && marker.m_axisX.m_activeAxisRange != null) {
					lineClip.X = marker.m_axisX.m_activeAxisRange.DrawRectangle.Left;
					lineClip.Width = marker.m_axisX.m_activeAxisRange.DrawRectangle.Width;
				}
				m_rd.SetClipRect(lineClip);
				m_rd.DrawWithDrawData(marker.m_ddCursorTicks);
				m_rd.SetClipRect(originalClip);
			}
		}

		/// <summary>
		/// Draws the view's legend boxes. It returns early when there are none or none is visible,
		/// auto-positions them, then calls DrawLegendBoxXY for every index, visible or not.
		/// </summary>
		internal void rbjyz() {
			if (m_viewXY.m_listLegendBoxes == null || m_viewXY.m_listLegendBoxes.Count < 1) { return; }
			bool anyVisible = false;
			ElvaRo.RenderingDefinitions.RectangleRD graphArea;
			if (m_viewXY.m_listLegendBoxes != null) {
				foreach (ElvaRo.WPF.Charting.Views.ViewXY.LegendBoxXY item in m_viewXY.m_listLegendBoxes) {
					if (item.m_bVisible) { anyVisible = true; break; }
				}
			}
			if (!anyVisible) { return; }
			// rblup is saved before positioning and drawing. If it differs afterwards, it is set
			// back and the rectangle draw data rbjem is rebuilt from it.
			graphArea = m_viewXY.rblup;
			m_rd.EnableAntiAlias(false);
			DoLegendBoxAutoPositioning();
			for (int index = 0; index < m_viewXY.m_listLegendBoxes.Count; index++) {
				DrawLegendBoxXY(index);
			}
			if (graphArea != m_viewXY.rblup) {
				m_viewXY.rblup = graphArea;
				m_rd.MakeRectangle(m_viewXY.rblup, 0.0, ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White, ref rbjem);
			}
			// The clip is left empty when drawing ends, not restored to an earlier value.
			m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
		}
	}
}
