/*
 * Draws the XY view's legend boxes, chart-level event markers and series-level event markers for
 * one render pass. Both marker paths turn each marker into a pixel position and pass it to
 * RenderEventMarker. RenderEventMarker draws the symbol through the renderer m_rd, records the
 * symbol's hit rectangle for render index 0 or 1, and queues the label text into a list owned by
 * the caller. Callers group labels into lists by clip mode and draw each list in a single
 * DrawRotatedStringBatch call after all symbols. The renderer's clip rectangle is shared state:
 * the marker code reads it on entry and sets it back after each temporary change. Cursored series
 * markers also get a vertical strip line from RenderSeriesEventMarkerStripLine.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable, System.Windows.Markup.IComponentConnector
	{
		/// <summary>
		///     Renders the visible legend boxes of the XY view.
		/// </summary>
		internal void RenderLegendBoxes()
		{
			// With no legend box list, or an empty one, nothing is touched, not even the antialias
			// state or the clip rectangle.
			if (m_viewXY.m_listLegendBoxes == null ||
				m_viewXY.m_listLegendBoxes.Count < 1)
			{
				return;
			}

			// At least one box must be visible before any drawing work starts, including the
			// margin alignment below.
			bool bDrawRequired = false;
			{
				IList<ElvaRo.WPF.ChartingMVVM.Views.ViewXY.LegendBoxXY> listLegendBoxes = m_viewXY.m_listLegendBoxes;
				foreach (ElvaRo.WPF.ChartingMVVM.Views.ViewXY.LegendBoxXY legendBox in listLegendBoxes ?? tasph<ElvaRo.WPF.ChartingMVVM.Views.ViewXY.LegendBoxXY>.amsyy)
				{
					if (legendBox.m_bVisible)
					{
						bDrawRequired = true;
						break;
					}
				}
			}
			if (!bDrawRequired)
			{
				return;
			}

			// AlignMarginLegendBoxes or DrawLegendBoxXY may change the inner graph rectangle. It
			// is saved here so it can be put back afterwards, with the fill stencil rebuilt from
			// the saved rectangle.
			RectangleRD rectOldGraphRect = m_viewXY.m_drawRoundGraphRectInside;

			m_rd.EnableAntiAlias(false);

			AlignMarginLegendBoxes();

			// Every index is passed, visible or not. The visibility scan above only decides
			// whether this loop runs at all.
			for (int iIndex = 0; iIndex < m_viewXY.m_listLegendBoxes.Count; ++iIndex)
			{
				DrawLegendBoxXY(iIndex);
			}

			if (rectOldGraphRect != m_viewXY.m_drawRoundGraphRectInside)
			{
				m_viewXY.m_drawRoundGraphRectInside = rectOldGraphRect;
				m_rd.MakeRectangle(m_viewXY.m_drawRoundGraphRectInside, 0.0, ColorRD.White, ColorRD.White, ref m_ddFillChartStencil);
			}
			// Leaves the renderer with an Empty clip rectangle, the same value the marker code
			// uses for markers that are drawn without clipping.
			m_rd.SetClipRect(RectangleRD.Empty);
		}

		/// <summary>
		/// Draws the chart-level markers for one X axis pass; startValue and endValue are the value
		/// range handed to mtyav to turn a marker's X value into a pixel. Markers bound to another
		/// axis are skipped, so each bound marker is drawn only in its own axis pass. Unbound
		/// markers start at X 0 in every pass.
		/// </summary>
		private void RenderChartEventMarkers(ElvaRo.WPF.ChartingMVVM.Axes.AxisX xAxis, double startValue, double endValue, int renderIndex, global::tasqq graphArea = null)
		{
			if (m_viewXY.m_listChartEventMarkers == null ||
				m_viewXY.m_listChartEventMarkers.Count < 1)
			{
				return;
			}

			float fX, fY;
			// Label lists by clip mode. Full labels are drawn with no clip, Clipped labels are
			// clipped to graphRectYOverride, and ClippedYOver labels are clipped to the clip
			// rectangle in force on entry.
			List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> listSeriesDataFull = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
			List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> listSeriesDataClipped = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
			List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> listSeriesDataClippedYOver = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>(9);

			// graphRectYOverride is the inner graph rectangle cut down to the current clip, so
			// graph-clipped markers never draw outside either of them.
			RectangleRD rectAtmGraphRect = m_rd.GetClipRect();
			RectangleRD graphRectYOverride = RectangleRD.Intersect(m_viewXY.m_drawRoundGraphRectInside, rectAtmGraphRect);
			if (m_viewXY.m_listChartEventMarkers != null)
			{
				IList<ElvaRo.WPF.ChartingMVVM.EventMarkers.ChartEventMarker> listMarkers = m_viewXY.m_listChartEventMarkers;
				foreach (ElvaRo.WPF.ChartingMVVM.EventMarkers.ChartEventMarker marker in listMarkers ?? tasph<ElvaRo.WPF.ChartingMVVM.EventMarkers.ChartEventMarker>.amsyy)
				{
					// A marker bound to the X axis but holding no axis is handed to the view
					// first, because the test below compares its m_axisX with xAxis.
					if (marker.m_axisX == null &&
						marker.m_bBindToXAxis)
					{
						marker.SetSubNodeOwners(m_viewXY);
					}

					if (!marker.m_bVisible)
					{
						continue;
					}

					// A bound marker needs both its own axis and an X value that mudeq accepts
					// under the marker's clip-to-X-range setting; otherwise it is not drawn in
					// this pass.
					if (marker.m_bBindToXAxis)
					{
						if (marker.m_axisX != xAxis ||
							!ElvaRo.WPF.ChartingMVVM.Axes.AxisX.mudeq(xAxis, 0, marker.m_dXValue, marker.m_bClipInsideXRange))
						{
							continue;
						}

						fX = xAxis.mtyav(marker.m_dXValue, startValue, endValue);
					}
					else
					{
						fX = 0.0f;
					}

					// Vertical anchor in client pixels. Example: client height 400, top margin 30,
					// bottom margin 50 gives GraphTop 30, GraphBottom 350, and GraphCenter (400 -
					// 50 + 30) / 2 = 190, the middle of the graph area. Unknown values fall back
					// to GraphCenter.
					switch (marker.m_enumVertPosition)
					{
						case ChartEventMarkerVerticalPosition.Top:
							fY = 0;
							break;
						case ChartEventMarkerVerticalPosition.GraphTop:
							fY = m_viewXY.m_iMarginTop;
							break;
						case ChartEventMarkerVerticalPosition.GraphCenter:
							fY = (m_iClientSizeH - m_viewXY.m_iMarginBottom + m_viewXY.m_iMarginTop) / 2f;
							break;
						case ChartEventMarkerVerticalPosition.GraphBottom:
							fY = (m_iClientSizeH - m_viewXY.m_iMarginBottom);
							break;
						case ChartEventMarkerVerticalPosition.Bottom:
							fY = m_iClientSizeH;
							break;
						default:
							fY = (m_iClientSizeH - m_viewXY.m_iMarginBottom + m_viewXY.m_iMarginTop) / 2f;
							break;
					}

					// The offset is subtracted here because it is added back below, so a dragged
					// marker lands exactly at the drag position. Example: drag start Y 100, mouse
					// moved 20, offset Y 5, anbyo 0 gives 115 here and 120 after the offset is
					// added.
					if (marker.m_bDraggedByUser) // if direct coordinates (by mouse), set the coordinates
					{
						if (marker.m_bBindToXAxis)
						{
							fX = xAxis.mtyav(marker.m_pointMouseMoveValuePosition.X, false, null) + -marker.m_offset.m_iX;
						}
						else
						{
							fX = marker.m_iDragStartItemPositionX + marker.m_iMouseMoveOffsetFromDownX + (float)-marker.m_offset.m_iX + marker.anbyn;
						}
						fY = marker.m_iDragStartItemPositionY + marker.m_iMouseMoveOffsetFromDownY + (float)-marker.m_offset.m_iY + marker.anbyo;
					}
					else
					{ // the marker remains at same position relative to values/coords
						// When not dragged, the anchor pixel is converted back to axis values and
						// stored in m_pointMouseMoveValuePosition. The dragged branch reads this
						// value for bound markers. A missing axis falls back to the view's first X
						// or Y axis.
						ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX = xAxis;
						ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY = marker.m_axisY;
						if (axisX == null)
						{
							axisX = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes[0] : null;
						}

						if (axisY == null)
						{
							axisY = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes[0] : null;
						}

						// anbyn is added to the X pixel before conversion, matching the term the
						// drag branch adds for unbound markers.
						axisX.muddw((int)fX + marker.anbyn, out double dX, marker.m_bClipInsideGraph);
						axisY.CoordToValue(fY, out double dY);
						marker.m_pointMouseMoveValuePosition = new PointDouble2D(dX, dY);
					}

					// The offset is applied after both branches, so it moves the drawn symbol but
					// not the value stored above.
					fX += marker.m_offset.m_iX;
					fY += marker.m_offset.m_iY;

					// Graph-clipped markers use the graph/clip intersection. Markers with neither
					// flag are drawn with an Empty clip. X-range-only markers keep the entry clip.
					// Each group's labels go to the list that is later drawn under the same clip.
					if (marker.m_bClipInsideGraph) // temporarily change the graph renderect since this marker is for graph/bottom GUI only
					{
						m_rd.SetClipRect(graphRectYOverride);
						RenderEventMarker(fX, fY, marker, renderIndex, ref listSeriesDataClipped, marker.m_bClipInsideXRange || marker.m_bClipInsideGraph, false, graphArea);
						m_rd.SetClipRect(rectAtmGraphRect);
					}
					else if (!marker.m_bClipInsideXRange)
					{
						m_rd.SetClipRect(RectangleRD.Empty);
						RenderEventMarker(fX, fY, marker, renderIndex, ref listSeriesDataFull, marker.m_bClipInsideXRange || marker.m_bClipInsideGraph, false, graphArea);
						m_rd.SetClipRect(rectAtmGraphRect);
					}
					else
					{
						m_rd.SetClipRect(rectAtmGraphRect);
						RenderEventMarker(fX, fY, marker, renderIndex, ref listSeriesDataClippedYOver, marker.m_bClipInsideXRange || marker.m_bClipInsideGraph, false, graphArea);
					}

					// m_iX and m_iY take the top-left corner of the hit rectangle that
					// RenderEventMarker just stored for this render index.
					if (renderIndex == 0)
					{
						marker.m_iX = (int)marker.m_rectSymbolPage0.X;
						marker.m_iY = (int)marker.m_rectSymbolPage0.Y;
					}
					else
					{
						marker.m_iX = (int)marker.m_rectSymbolPage1.X;
						marker.m_iY = (int)marker.m_rectSymbolPage1.Y;
					}
				}
			}

			// Labels are drawn only after every symbol, so text lies above all symbols. Each batch
			// restores the entry clip where it changed it.
			if (0 < listSeriesDataFull.Count)
			{
				m_rd.SetClipRect(RectangleRD.Empty);
				m_rd.DrawRotatedStringBatch(listSeriesDataFull, false);
				m_rd.SetClipRect(rectAtmGraphRect);
			}

			if (0 < listSeriesDataClippedYOver.Count)
			{
				m_rd.SetClipRect(rectAtmGraphRect);
				m_rd.DrawRotatedStringBatch(listSeriesDataClippedYOver, false);
			}

			if (0 < listSeriesDataClipped.Count)
			{
				m_rd.SetClipRect(graphRectYOverride);
				m_rd.DrawRotatedStringBatch(listSeriesDataClipped, false);
				m_rd.SetClipRect(rectAtmGraphRect);
			}
		}

		/// <summary>
		/// Draws the event markers attached to one series. The marker list and the Y-coordinate
		/// resolver delegate are picked by series type, and aneln computes each marker's position.
		/// Missing-data and not-trackable problems are collected across all markers and reported
		/// once per call.
		/// </summary>
		private void RenderSeriesEventMarkers(double startValue, double endValue, ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY series, int renderIndex, int secondaryIndex)
		{
			// Owners are attached before the axis checks, which read the series axes.
			if (!series.muant(m_viewXY))
			{
				series.SetSubNodeOwners(m_viewXY);
			}

			// An axis index that cannot be resolved is an error and throws ChartException rather
			// than skipping the series.
			if (!m_viewXY.CheckAndUpdateSeriesXAxis(series))
			{
				throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tastd.anfys(75807));
			}

			if (!m_viewXY.CheckAndUpdateSeriesYAxis(series))
			{
				throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tastd.anfys(75841));
			}

			// A series lacking either axis draws no markers and raises no messages.
			if (series.m_axisY == null || series.m_axisX == null)
			{
				return;
			}

			series.m_axisY.GetGraphSegmentTopAndHeight(out float fGraphSegmentTopY, out float fGraphSegmentHeight);

			// These flags are set by aneln through ref parameters and read only after the loop, so
			// one message is raised per call however many markers fail.
			bool showErrorNoData = false;
			bool showErrorNotTrackable = false;

			List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> listSeriesDataClipped = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
			List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> listSeriesDataClippedYOverride = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
			IList<ElvaRo.WPF.ChartingMVVM.EventMarkers.SeriesEventMarker> liSoVi;


			// chartObjectHelper stays null for series types that are not listed below and is
			// passed to aneln as it is.
			CoordinateSolveHandler chartObjectHelper = null;
			bool bIsChartObjectBasedSeriesIsAffectedByScrollbar = false;
			// A null marker list becomes an empty list, and series types with no marker list get
			// an empty list too, so the Count check below simply skips them.
			if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase)
			{
				ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase ls = series as ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase;
				if (ls.m_listSeriesEventMarkers != null)
				{
					liSoVi = ls.m_listSeriesEventMarkers;
					liSoVi = liSoVi ?? tasph<ElvaRo.WPF.ChartingMVVM.EventMarkers.SeriesEventMarker>.amsyy;
				}
				else
				{
					liSoVi = new List<ElvaRo.WPF.ChartingMVVM.EventMarkers.SeriesEventMarker>();
				}

				if (ls is ElvaRo.WPF.ChartingMVVM.SeriesXY.HighLowSeriesBase)
				{
					chartObjectHelper = new CoordinateSolveHandler((ls as ElvaRo.WPF.ChartingMVVM.SeriesXY.HighLowSeriesBase).mtzsb);
				}
				else if (ls is ElvaRo.WPF.ChartingMVVM.SeriesXY.ProgressiveSingleLineSeriesBase)
				{
					chartObjectHelper = new CoordinateSolveHandler((ls as ElvaRo.WPF.ChartingMVVM.SeriesXY.ProgressiveSingleLineSeriesBase).SolveYCoordAtXCoord);
				}
				// Taken from the series and passed to aneln. Only the point-line and block
				// branches set it; stock series leave it false.
				bIsChartObjectBasedSeriesIsAffectedByScrollbar = ls.m_bPointsAddedSinceCursorResolverFullUpdate;
			}
			else if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.BlockSeriesBase)
			{
				ElvaRo.WPF.ChartingMVVM.SeriesXY.BlockSeriesBase ls = series as ElvaRo.WPF.ChartingMVVM.SeriesXY.BlockSeriesBase;
				if (ls.m_listSeriesEventMarkers != null)
				{
					liSoVi = ls.m_listSeriesEventMarkers;
					liSoVi = liSoVi ?? tasph<ElvaRo.WPF.ChartingMVVM.EventMarkers.SeriesEventMarker>.amsyy;
				}
				else
				{
					liSoVi = new List<ElvaRo.WPF.ChartingMVVM.EventMarkers.SeriesEventMarker>();
				}

				if (ls is ElvaRo.WPF.ChartingMVVM.SeriesXY.SampleDataBlockSeries ||
					ls is ElvaRo.WPF.ChartingMVVM.SeriesXY.LiteLineSeries)
				{
					chartObjectHelper = new CoordinateSolveHandler(ls.inhwc);
				}
				else if (ls is ElvaRo.WPF.ChartingMVVM.SeriesXY.LiteFreeformLineSeries)
				{
					chartObjectHelper = new CoordinateSolveHandler(ls.inhwc);
				}
				bIsChartObjectBasedSeriesIsAffectedByScrollbar = ls.m_bPointsAddedSinceCursorResolverFullUpdate;
			}
			else if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.StockSeries)
			{
				ElvaRo.WPF.ChartingMVVM.SeriesXY.StockSeries ls = series as ElvaRo.WPF.ChartingMVVM.SeriesXY.StockSeries;
				if (ls.m_listSeriesEventMarkers != null)
				{
					liSoVi = ls.m_listSeriesEventMarkers;
					liSoVi = liSoVi ?? tasph<ElvaRo.WPF.ChartingMVVM.EventMarkers.SeriesEventMarker>.amsyy;
				}
				else
				{
					liSoVi = new List<ElvaRo.WPF.ChartingMVVM.EventMarkers.SeriesEventMarker>();
				}
				chartObjectHelper = new CoordinateSolveHandler(ls.SolveYCoordAtXCoord);
			}
			else
			{
				liSoVi = new List<ElvaRo.WPF.ChartingMVVM.EventMarkers.SeriesEventMarker>();
			}

			// The clip rectangle and the measurement parameters are prepared only when there is at
			// least one marker to draw.
			if (liSoVi.Count > 0)
			{
				RectangleRD rectAtmGraphRect = m_rd.GetClipRect();
				// Starting values derived from client width and margins, passed by ref to
				// PrepareXAxisMeasurementParameters.
				int iNewHeight = (m_iClientSizeW - m_iMarginLeft - m_iMarginRight);
				float fNewTop = m_iMarginLeft;
				float fNewHeight = (m_iClientSizeW - m_iMarginRight);

				ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX = null;
				double dStartValue = 0.0;
				double dEndValue = 0.0;
				double dValueLength = 0.0;

				// axisX is null at this point and the series X axis was checked non-null above, so
				// this call always runs and supplies axisX and the value range that aneln uses.
				if (series.m_axisX != axisX)
				{
					PrepareXAxisMeasurementParameters(series
					, startValue, endValue, renderIndex
					, ref iNewHeight, ref fNewTop, ref fNewHeight
					, out axisX
					, ref dStartValue, ref dEndValue, out dValueLength);
				}

				foreach (ElvaRo.WPF.ChartingMVVM.EventMarkers.SeriesEventMarker marker in liSoVi)
				{
					// Null entries in the marker list are skipped silently.
					if (marker == null)
					{
						continue;
					}

					bool showingVarianceValuedMarker = false;
					// The series is set as the marker's owner on every draw, before aneln reads
					// it.
					marker.SetSubNodeOwners(series);
					// aneln returns false for markers that are not to be drawn. When it returns
					// true, it also reports whether a second, variance-valued symbol is to be
					// drawn at fStartYVariance on the same X.
					if (marker.aneln(chartObjectHelper, m_viewXY, series
										, axisX, startValue, endValue, renderIndex, secondaryIndex
										, iNewHeight, fNewTop, fNewHeight
										, fGraphSegmentTopY, fGraphSegmentHeight
										, dValueLength, dStartValue, dEndValue, bIsChartObjectBasedSeriesIsAffectedByScrollbar
										, ref showErrorNoData, ref showErrorNotTrackable
										, out showingVarianceValuedMarker, out float fStartX, out float fStartY, out float fStartYVariance))
					{
						// Unclipped series markers are drawn with an Empty clip, and their labels
						// go to listSeriesDataClipped, which is drawn with an Empty clip as well.
						// Graph-clipped markers use the clip rectangle read on entry.
						if (!marker.m_bClipInsideGraph)
						{
							m_rd.SetClipRect(RectangleRD.Empty);
							RenderEventMarker(fStartX, fStartY, marker, renderIndex, ref listSeriesDataClipped, marker.m_bClipInsideGraph, false);

							if (showingVarianceValuedMarker)
							{
								RenderEventMarker(fStartX, fStartYVariance, marker, renderIndex, ref listSeriesDataClipped, marker.m_bClipInsideGraph, false);
							}
						}
						else
						{
							m_rd.SetClipRect(rectAtmGraphRect);
							RenderEventMarker(fStartX, fStartY, marker, renderIndex, ref listSeriesDataClippedYOverride, marker.m_bClipInsideGraph, false);

							if (showingVarianceValuedMarker)
							{
								RenderEventMarker(fStartX, fStartYVariance, marker, renderIndex, ref listSeriesDataClippedYOverride, marker.m_bClipInsideGraph, false);
							}
						}

						// Same bookkeeping as the chart markers: m_iX and m_iY follow the hit
						// rectangle for the current render index.
						if (renderIndex == 0)
						{
							marker.m_iX = (int)marker.m_rectSymbolPage0.X;
							marker.m_iY = (int)marker.m_rectSymbolPage0.Y;
						}
						else
						{
							marker.m_iX = (int)marker.m_rectSymbolPage1.X;
							marker.m_iY = (int)marker.m_rectSymbolPage1.Y;
						}
					}
				}

				// Series label items are disposed right after their batch is drawn, so they must
				// not be kept past this call.
				if (0 < listSeriesDataClipped.Count)
				{
					m_rd.SetClipRect(RectangleRD.Empty);
					m_rd.DrawRotatedStringBatch(listSeriesDataClipped, false);
					foreach (global::ElvaRo.RenderingDefinitions.BatchTextDrawItem objTitle in listSeriesDataClipped)
					{
						objTitle.Dispose();
					}
				}

				if (0 < listSeriesDataClippedYOverride.Count)
				{
					m_rd.SetClipRect(rectAtmGraphRect);
					m_rd.DrawRotatedStringBatch(listSeriesDataClippedYOverride, false);
					foreach (global::ElvaRo.RenderingDefinitions.BatchTextDrawItem objTitle in listSeriesDataClippedYOverride)
					{
						objTitle.Dispose();
					}
				}

				// Restores the clip rectangle read on entry, whichever clip the last marker left
				// set.
				m_rd.SetClipRect(rectAtmGraphRect);

				// Both messages have Information severity, and each is raised at most once per
				// series per call.
				if (showErrorNoData)
				{
					HandleChartMessage(MessageSeverity.Information, MessageType.InvalidSeriesResolverDataWithSeriesEventMarker, this, tastd.anfys(76171), "");
				}

				if (showErrorNotTrackable)
				{
					HandleChartMessage(MessageSeverity.Information, MessageType.SeriesIsNotTrackable, this, tastd.anfys(75416), "");
				}
			}
		}
		/// <summary>
		/// Draws one marker symbol at (x, y), records its hit rectangle for render index 0 or 1,
		/// and appends its label, plus any shadow texts, to titleObjects for the caller to
		/// batch-draw. When clipToGraphWidth is set, the symbol itself is drawn only if it overlaps
		/// the graph horizontally, but the hit rectangle and label are still produced.
		/// </summary>
		private void RenderEventMarker<TStyle>(float x, float y, ElvaRo.WPF.ChartingMVVM.EventMarkers.EventMarkerCommonBase<TStyle> marker, int renderIndex, ref List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> titleObjects, bool clipToGraphWidth, bool renderImmediately, global::tasqq graphArea = null)
			where TStyle : ChartNode
		{
			// A NaN coordinate leaves the hit rectangles and label caches untouched, so the
			// previous values stay in place.
			if (ChartTools.IsNaN(x) || ChartTools.IsNaN(y))
			{
				return;
			}

			// The highlight path changes the colors on pointShapeStyle for one draw and sets them
			// back afterwards.
			global::ElvaRo.WPF.ChartingMVVM.MarkerSymbolData pointShapeStyle = marker.SymbolData;
			float fPointSize = (float)pointShapeStyle.m_dBodyThickness;

			m_rd.EnableAntiAlias(pointShapeStyle.m_bAntialiasing);

			Shape pst = pointShapeStyle.m_enumShape;

			// The symbol is drawn if any part of its width falls between the left margin and the
			// right edge of the graph. Example: left margin 50, width 10: x = 46 passes (46 + 5 =
			// 51 is not below 50), but x = 44 fails (49 < 50).
			if (!clipToGraphWidth || ((x + (double)pointShapeStyle.m_dWidth / 2) >= m_viewXY.m_iMarginLeft && (x - (double)pointShapeStyle.m_dWidth / 2) <= m_iClientSizeW - m_viewXY.m_iMarginRight))
			{
				// The bitmap texture is created lazily when none exists or the old one was
				// disposed. Without a bitmap image, the ID is left as it is.
				if (pst == Shape.Bitmap)
				{
					if (marker.SymbolTextureID < 0 || m_rd.IsTextureDisposed(marker.SymbolTextureID))
					{
						if (pointShapeStyle.m_bitmapImage != null)
						{
							marker.SymbolTextureID = m_rd.CreateTexture(pointShapeStyle.m_bitmapImage, pointShapeStyle.m_iBitmapAlphaLevel);
						}
					}

				}

				int iFX = MathRoutines.RoundToInt(x);
				int iFY = MathRoutines.RoundToInt(y);

				// The highlighted path rebuilds the draw data on every call and does not update
				// anekt, so the cache check in the other branch is not relied on here.
				if (marker.IsHighlighted())
				{
					ColorRD colorTempFinner = pointShapeStyle.m_color1;
					ColorRD colorTempOutliner = pointShapeStyle.m_color2;
					ColorRD colorTempLabelTextHalo = pointShapeStyle.m_color3;
					ColorRD colorTempLabelTextColor = pointShapeStyle.m_colorBorder;
					ColorRD colorTempLabelTextColorGraphAndToBottom = pointShapeStyle.m_colorBitmapImageTint;

					// Each of the five colors is blended 50 toward this color, or toward
					// m_colorBlinkGradient when blinking.
					ColorRD colorToAddTempFinner = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);

					if (marker.m_mouseHighlight == Highlight.Blink)
					{
						// Blink advances m_iActiveEffectCount on each highlighted draw and blends toward m_colorBlinkGradient.
						++m_iActiveEffectCount;
						colorToAddTempFinner = m_colorBlinkGradient;
					}

					pointShapeStyle.m_color1 = pointShapeStyle.m_color1.CalculateGradient(colorToAddTempFinner, 50);
					pointShapeStyle.m_color2 = pointShapeStyle.m_color2.CalculateGradient(colorToAddTempFinner, 50);
					pointShapeStyle.m_color3 = pointShapeStyle.m_color3.CalculateGradient(colorToAddTempFinner, 50);
					pointShapeStyle.m_colorBorder = pointShapeStyle.m_colorBorder.CalculateGradient(colorToAddTempFinner, 50);
					pointShapeStyle.m_colorBitmapImageTint = pointShapeStyle.m_colorBitmapImageTint.CalculateGradient(colorToAddTempFinner, 50);

					global::ElvaRo.RenderingDefinitions.PointShapeData shapeParams = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(pointShapeStyle, (global::ElvaRo.RenderingDefinitions.Shape)pst, marker.SymbolTextureID);
					m_rd.UpdatePointShapeDrawData(ref marker.m_dd, iFX, iFY, shapeParams);

					// The cached pixel position is updated so the non-highlighted path sees no
					// move on the next frame.
					marker.aneku = iFX;
					marker.anekv = iFY;

					if (marker is ElvaRo.WPF.ChartingMVVM.EventMarkers.SeriesEventMarker)
					{
						RenderSeriesEventMarkerStripLine(marker as ElvaRo.WPF.ChartingMVVM.EventMarkers.SeriesEventMarker, pointShapeStyle, marker.m_axisY, iFX);
					}

					if (marker.m_dd != null)
					{
						if (pst == Shape.Bitmap)
						{
							m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Linear);
							m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Linear);
							m_rd.SetSamplerState(0, SamplerState.MipFilter, TextureFilter.None);
						}

						m_rd.DrawWithDrawData(marker.m_dd);
					}

					// The original colors go back onto both the style and the shape parameters.
					// The draw data is then rebuilt so the cached m_dd holds the unhighlighted
					// look.
					pointShapeStyle.m_color1 = colorTempFinner;
					pointShapeStyle.m_color2 = colorTempOutliner;
					pointShapeStyle.m_color3 = colorTempLabelTextHalo;
					pointShapeStyle.m_colorBorder = colorTempLabelTextColor;
					pointShapeStyle.m_colorBitmapImageTint = colorTempLabelTextColorGraphAndToBottom;
					shapeParams.color1 = colorTempFinner.ToArgb();
					shapeParams.color2 = colorTempOutliner.ToArgb();
					shapeParams.color3 = colorTempLabelTextHalo.ToArgb();
					shapeParams.colorBorder = colorTempLabelTextColor.ToArgb();
					shapeParams.colorBitmapTint = colorTempLabelTextColorGraphAndToBottom.ToArgb();
					m_rd.UpdatePointShapeDrawData(ref marker.m_dd, iFX, iFY, shapeParams);
				}
				else
				{
					// Draw data is rebuilt only when it is missing, marked dirty, or the rounded
					// position moved. Otherwise the cached m_dd is drawn as it is.
					if (marker.m_dd == null ||
						marker.m_dd.VertexDataDirty ||
						marker.aneku != iFX ||
						marker.anekv != iFY)
					{
						global::ElvaRo.RenderingDefinitions.PointShapeData shapeParams = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(pointShapeStyle, (global::ElvaRo.RenderingDefinitions.Shape)pst, marker.SymbolTextureID);
						// When the parameters equal the last stored ones, the update is flagged
						// OnlyPositionChanged and given the previous position aneku/anekv.
						// Otherwise it gets the new position.
						if (shapeParams.Equals(marker.anekt) && marker.m_dd != null)
						{
							shapeParams.OnlyPositionChanged = true;
							shapeParams.position2D.X = marker.aneku;
							shapeParams.position2D.Y = marker.anekv;
						}
						else
						{
							shapeParams.position2D.X = iFX;
							shapeParams.position2D.Y = iFY;
						}

						m_rd.UpdatePointShapeDrawData(ref marker.m_dd, iFX, iFY, shapeParams);

						marker.aneku = iFX;
						marker.anekv = iFY;

						// anekt keeps the parameters with the new position so the next comparison
						// runs against the state just drawn.
						marker.anekt = shapeParams;
						marker.anekt.position2D.X = iFX;
						marker.anekt.position2D.Y = iFY;
					}

					if (marker is ElvaRo.WPF.ChartingMVVM.EventMarkers.SeriesEventMarker)
					{
						RenderSeriesEventMarkerStripLine(marker as ElvaRo.WPF.ChartingMVVM.EventMarkers.SeriesEventMarker, pointShapeStyle, marker.m_axisY, iFX);
					}

					if (marker.m_dd != null)
					{
						if (pst == Shape.Bitmap)
						{
							m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Linear);
							m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Linear);
							m_rd.SetSamplerState(0, SamplerState.MipFilter, TextureFilter.None);
						}

						m_rd.DrawWithDrawData(marker.m_dd);

						// In this path the bitmap texture is unbound after drawing.
						if (pst == Shape.Bitmap)
						{
							m_rd.SetTexture(0, -1);
						}
					}
				}
			}
			// Hit rectangle: the symbol box grown by the border width on every side. Flags are
			// shifted right by half the width plus half the body thickness and up by half the
			// height. Example: width 20, height 10, border 2 at (100, 50) gives (88, 43, 24, 14).
			// As a flag with body thickness 4, it gives (100, 38, 24, 14).
			int iRectFromDX_Y = -(int)(pointShapeStyle.m_dHeight / 2);
			int iRectFromDX_X = (int)((pointShapeStyle.m_dWidth / 2) + (fPointSize / 2));
			float fSpread = (float)pointShapeStyle.m_dBorderWidth;
			RectangleRD rectForSArcLightningMarkerTemp;
			if (pst == Shape.Flag || pst == Shape.FlagLightning)
			{
				rectForSArcLightningMarkerTemp = new RectangleRD((float)(x + iRectFromDX_X - (pointShapeStyle.m_dWidth / 2) - fSpread),
								(float)(y + iRectFromDX_Y - (pointShapeStyle.m_dHeight / 2) - fSpread),
								(float)(pointShapeStyle.m_dWidth + (2.0f * fSpread)),
								(float)(pointShapeStyle.m_dHeight + (2.0f * fSpread)));
			}
			else
			{
				rectForSArcLightningMarkerTemp = new RectangleRD((float)(x - (pointShapeStyle.m_dWidth / 2) - fSpread),
								(float)(y - (pointShapeStyle.m_dHeight / 2) - fSpread),
								(float)(pointShapeStyle.m_dWidth + (2.0f * fSpread)),
								(float)(pointShapeStyle.m_dHeight + (2.0f * fSpread)));
			}

			// Render index 1 always overwrites the page 1 rectangle. For page 0 with a graphArea,
			// the rectangle is stored only if it meets that area's rectangle; otherwise the
			// previous page 0 rectangle is kept.
			if (renderIndex == 1)
			{
				marker.m_rectSymbolPage1 = rectForSArcLightningMarkerTemp;
			}
			else
			{
				if (graphArea != null)
				{
					if (rectForSArcLightningMarkerTemp.IntersectsWith(graphArea.DrawRectangle))
					{
						marker.m_rectSymbolPage0 = rectForSArcLightningMarkerTemp;
					}
				}
				else
				{
					marker.m_rectSymbolPage0 = rectForSArcLightningMarkerTemp;
				}
			}

			// Labels start at the symbol center. Each alignment side moves the label past half the
			// symbol size plus m_iDistance.
			if (marker.m_label != null && marker.m_label.m_bVisible)
			{
				// eHA is chosen from the vertical alignment and eVA from the horizontal one. Both
				// are handed to BatchTextDrawItem as written below.
				Alignment eHA = Alignment.Center;
				Alignment eVA = Alignment.Near;

				// text is centered to tip/start
				float fX = (float)x;
				float fY = (float)y;
				float iDistance = marker.m_label.m_iDistance;

				// Example: height 10, distance 4, y 50 gives fY = 59 for Bottom and 41 for Top.
				// Center leaves y unchanged.
				if (marker.m_label.m_enumVertAlign == AlignmentVertical.Bottom)
				{
					eHA = Alignment.Far;
					fY = (int)((y + (pointShapeStyle.m_dHeight / 2)) + iDistance);
				}
				else if (marker.m_label.m_enumVertAlign == AlignmentVertical.Center)
				{
					eHA = Alignment.Center;
				}
				else if (marker.m_label.m_enumVertAlign == AlignmentVertical.Top)
				{
					eHA = Alignment.Near;
					fY = (int)((y - (pointShapeStyle.m_dHeight / 2)) - iDistance);
				}

				if (marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Left)
				{
					eVA = Alignment.Near;
					fX = (int)((x - (pointShapeStyle.m_dWidth / 2)) - iDistance);
				}
				else if (marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Center)
				{
					eVA = Alignment.Center;
				}
				else if (marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Right)
				{
					eVA = Alignment.Far;
					fX = (int)((x + (pointShapeStyle.m_dWidth / 2)) + iDistance);
				}

				// Flag labels get the same right and up shift as the flag hit rectangle.
				if (pst == Shape.Flag || pst == Shape.FlagLightning)
				{ // text is centered to top left of this new constructed rect (relative to the shape's center point coords)

					iRectFromDX_Y = -(int)(pointShapeStyle.m_dHeight / 2);
					iRectFromDX_X = (int)((pointShapeStyle.m_dWidth / 2) + (fPointSize / 2));

					fY += iRectFromDX_Y;
					fX += iRectFromDX_X;
				}

				global::ElvaRo.RenderingDefinitions.BatchTextDrawItem objTitle = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(marker, null, marker.m_label.m_strTitleText
																, new global::ElvaRo.RenderingDefinitions.PointFloat(fX, fY)
																, marker.m_label.m_font
																, marker.m_label.m_color
																, (global::ElvaRo.RenderingDefinitions.Alignment)eVA
																, (global::ElvaRo.RenderingDefinitions.Alignment)eHA
																, marker.m_label.m_dAngle
																, ref marker.m_label.m_rectTextMeasured);

				// Shadow texts are added ahead of the label itself, so they come first in the
				// batch.
				if (marker.m_label.m_shadow != null)
				{
					titleObjects.AddRange(marker.m_label.m_shadow.CreateShadowTexts(objTitle));
				}

				titleObjects.Add(objTitle);

				// amvlr is passed by ref to global::ElvaRo.RenderingDefinitions.BatchTextDrawItem. If it is still Empty afterwards, it is measured
				// with amxcp.
				if (marker.m_label.m_rectTextMeasured == RectangleRD.Empty)
				{ // was emptied
					// m_rectTextMeasured is filled in here when BatchTextDrawItem left it Empty,
					// so the background rectangle below always has a size.
					marker.m_label.m_rectTextMeasured = amxcp(marker.m_label.m_strTitleText, marker.m_label.m_font);
				}

				objTitle.m_rectFTextMeasured = marker.m_label.m_rectTextMeasured;

				// GetLabelPosition gives the label center. The background rectangle is centered on
				// it with the measured text size and painted with the label's fill, border and
				// angle.
				ElvaRo.RenderingDefinitions.PointFloat fVec = GetLabelPosition(objTitle, amxcp);

				RectangleRD rectLabel = new RectangleRD(fVec.X - marker.m_label.m_rectTextMeasured.Width / 2
						, fVec.Y - marker.m_label.m_rectTextMeasured.Height / 2
						, marker.m_label.m_rectTextMeasured.Width
						, marker.m_label.m_rectTextMeasured.Height);

				m_PaintRectangle(rectLabel
						, new PointFloat(0.5f, 0.5f), marker.m_label.m_fill
						, false
						, RectangleRD.Empty
						, marker.m_label.m_dAngle, marker.m_label.m_border.m_style, (float)marker.m_label.m_border.m_dWidth, marker.m_label.m_border.m_color1, marker.m_label.m_border.m_color2, renderImmediately);

				// update cache
				marker.m_label.m_rectDraw.X = (int)rectLabel.X;
				// The rectangle is truncated to integers for the cached m_rectDraw, then
				// UpdateDrawRectWPF is called.
				marker.m_label.m_rectDraw.Y = (int)rectLabel.Y;
				marker.m_label.m_rectDraw.Width = (int)rectLabel.Width;
				marker.m_label.m_rectDraw.Height = (int)rectLabel.Height;

				marker.m_label.UpdateDrawRectWPF();
			}
		}

		/// <summary>
		/// Draws the vertical cursor strip line of a cursored series marker at pixel column x,
		/// clipped to the graph width.
		/// </summary>
		private void RenderSeriesEventMarkerStripLine(ElvaRo.WPF.ChartingMVVM.EventMarkers.SeriesEventMarker marker, global::ElvaRo.WPF.ChartingMVVM.MarkerSymbolData pointShapeStyle, ElvaRo.WPF.ChartingMVVM.Axes.AxisY yAxis, int x)
		{
			// The -1000 value is written on every call, so a marker that is not cursored or has no
			// Y axis never keeps an old cursor X.
			marker.m_iDrawCenterCursorX = -1000;

			if (yAxis == null ||
				!marker.IsCursoredMarker())
			{
				return;
			}

			marker.m_iDrawCenterCursorX = x;

			float fTop, fHeight;
			int[] arrStripLineIndices;
			// GetCursorDrawDataLinesPoints gives the line points, the top and height used for
			// clipping, and the index data.
			global::ElvaRo.RenderingDefinitions.PointFloat[] arrStripLineCoordinates = GetCursorDrawDataLinesPoints(pointShapeStyle, yAxis, x, out fTop, out fHeight, out arrStripLineIndices);

			// A single index is passed as a scalar; otherwise the whole index array, possibly
			// null, is passed with 0.
			if (arrStripLineIndices != null && arrStripLineIndices.Length == 1)
				m_rd.MakeLineDrawData(global::ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref marker.m_ddCursorTicks, arrStripLineCoordinates, true, 1.0f, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None, arrStripLineIndices[0], global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, false, false);
			else
				m_rd.MakeLineDrawData(global::ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref marker.m_ddCursorTicks, arrStripLineCoordinates, true, 1.0f, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None, 0, global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, false, false, arrStripLineIndices);

			// crops off the left side of the graph for the stripline
			RectangleRD rectAtmGraphRect = m_rd.GetClipRect();
			// By default the clip spans the graph width inset by one pixel on each side. When the
			// marker's X axis has an active range, that range's draw rectangle sets X and width
			// instead.
			RectangleRD newGraphRect = new RectangleRD((float)(m_iMarginLeft + 1), fTop, (float)(m_iClientSizeW - m_iMarginLeft - m_iMarginRight - 2), fHeight);
			if (marker.m_axisX != null && marker.m_axisX.m_activeAxisRange != null)
			{
				newGraphRect.X = marker.m_axisX.m_activeAxisRange.DrawRectangle.Left;
				newGraphRect.Width = marker.m_axisX.m_activeAxisRange.DrawRectangle.Width;
			}
			m_rd.SetClipRect(newGraphRect);

			// render the stripLine object
			m_rd.DrawWithDrawData(marker.m_ddCursorTicks);

			// Restores the clip rectangle that was in force when the strip line drawing began.
			m_rd.SetClipRect(rectAtmGraphRect);
		}
	}
}
