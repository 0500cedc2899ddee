/*
 * Draws event markers for an XY view and includes two helpers, one that truncates text to fit and
 * one that builds minor tick segments. RenderChartEventMarkers handles chart-wide markers for one
 * X axis at a time, and RenderSeriesEventMarkers handles the markers attached to one series. Both
 * pass each visible marker to RenderMarkerShape, which draws the symbol at once, records its hit
 * rectangles and queues the label text into a list. The label lists are drawn in batches only
 * after every shape is done, using the clip rectangle that matches each list. Any clip change on
 * m_rd is put back to the rectangle read on entry. The drag offsets stored on each marker come
 * from m_valueRect on pass 0 and from m_amplitudeRect on other passes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Resources;

using ElvaRo;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using System.Xml.Serialization;

#region for Sharepoint compatibility
#endregion for Sharepoint compatibility

using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.WinForms.Charting.Views.View3D;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : UserControl, IChartNode
	{
		/// <summary>
		/// Draws the chart event markers that belong to xAxis. minimum and maximum are this pass's
		/// X range, and segment, when given, limits which rectangles RenderMarkerShape stores as
		/// m_valueRect.
		/// </summary>
		private void RenderChartEventMarkers(ElvaRo.WinForms.Charting.Axes.AxisX xAxis, double minimum, double maximum, int renderPass, global::Lcal segment = null)
		{
			// A null or empty marker list returns before any clip change and leaves every marker's
			// drag offsets as they were.
			if (m_viewXY.m_listChartEventMarkers == null || m_viewXY.m_listChartEventMarkers.Count < 1)
				return;
			float x, y;
			// The sweeping visibility test further down compares this scroll position against each
			// marker's X value.
			double scrollPosition = xAxis.m_dScrollPos;


			// Labels are sorted by clip mode. slowLabels holds markers that clip to nothing,
			// slowPoints holds ClipInsideGraph markers drawn inside extendedVP, and fastItems
			// holds markers that clip to the X range only, drawn inside the caller's clip.
			List<BatchTextDrawItem> slowLabels = new List<BatchTextDrawItem>();
			List<BatchTextDrawItem> slowPoints = new List<BatchTextDrawItem>();
			List<BatchTextDrawItem> fastItems = new List<BatchTextDrawItem>(9);

			// Each temporary SetClipRect below is followed by a reset to originalVP, so the
			// caller's clip survives this method.
			RectangleRD originalVP = m_rd.GetClipRect();
			RectangleRD extendedVP = ElvaRo.RenderingDefinitions.RectangleRD.Intersect(m_viewXY.natrc, originalVP);

			if (m_viewXY.m_listChartEventMarkers != null)
			{
				foreach (ElvaRo.WinForms.Charting.EventMarkers.ChartEventMarker item in m_viewXY.m_listChartEventMarkers)
				{
					// A marker bound to the X axis but with no axis yet is reattached to m_viewXY
					// through ChangeParentChartNode before the axis comparison below.
					if (item.m_axisX == null && item.m_bBindToXAxis)
						item.ChangeParentChartNode(m_viewXY);
					if (item.m_bVisible == false)
						continue;

					if (item.m_bBindToXAxis)
					{
						// Each call renders only markers bound to this X axis that pass the IsValueInMainArea
						// test, so with several X axes every marker is drawn once.
						if (item.m_axisX != xAxis || ElvaRo.WinForms.Charting.Axes.AxisX.IsValueInMainArea(xAxis, 0, item.m_dXValue, item.m_bClipInsideXRange) == false)
							continue;
						// Markers bound to an axis take their screen X from their X value, mapped
						// through xqrng with this pass's minimum and maximum.
						x = xAxis.xqrng(item.m_dXValue, minimum, maximum);
					}
					else
					{
						// Unbound markers have no axis value, so their X comes only from the
						// offset added later or from the drag state.
						x = 0;
					}

					// lmtcs serves as the bottom edge here. For example, with lmtcs 400, top
					// margin 20 and bottom margin 40, GraphBottom gives 360 and GraphCenter gives
					// (400 - 40 + 20) / 2 = 190, which is midway between 20 and 360.
					switch (item.m_enumVertPosition)
					{
						case ChartEventMarkerVerticalPosition.Top:
							y = 0;
							break;
						case ChartEventMarkerVerticalPosition.GraphTop:
							y = m_viewXY.m_iMarginTop;
							break;
						case ChartEventMarkerVerticalPosition.GraphCenter:
							y = (lmtcs - m_viewXY.m_iMarginBottom + m_viewXY.m_iMarginTop) / 2f;
							break;
						case ChartEventMarkerVerticalPosition.GraphBottom:
							y = lmtcs - m_viewXY.m_iMarginBottom;
							break;
						case ChartEventMarkerVerticalPosition.Bottom:
							y = lmtcs;
							break;
						default:
							// Unknown enum values fall back to the GraphCenter formula.
							y = (lmtcs - m_viewXY.m_iMarginBottom + m_viewXY.m_iMarginTop) / 2f;
							break;
					}

					// While a marker is being dragged, its position comes from the drag state and
					// replaces the axis and vertical placement worked out above.
					if (item.m_bDraggedByUser)
					{
						if (item.m_bBindToXAxis)
						{
							// The offset is subtracted here because it is added back after both
							// branches, so the net position is exactly the dragged X value.
							x = (float)xAxis.xqrne(item.m_dragValue.m_X, false, null) - item.m_offset.m_iX;
						}
						else
						{
							// Unbound markers follow the mouse directly: paddle start, plus mouse
							// difference, plus the drag start offset.
							x = item.m_iStartItemPaddleXPos + item.m_iMouseXDiffer - item.m_offset.m_iX + item.m_iDraggedOffsetStartX;
						}
						y = item.m_iStartItemPaddleYPos + item.m_iMouseYDiffer - item.m_offset.m_iY + item.m_iDraggedOffsetStartY;
					}
					else
					{
						// When not dragging, the screen position is turned back into axis values
						// and stored in m_dragValue, which the dragged branch reads on later
						// passes.
						double valueConverted;
						double valueConvertedTwo;

						ElvaRo.WinForms.Charting.Axes.AxisX xax = xAxis;
						ElvaRo.WinForms.Charting.Axes.AxisY yax = item.m_axisY;

						// If no axis is given, the first X or Y axis of the view is used for the
						// back-conversion.
						if (xax == null)
							xax = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes[0] : null;
						if (yax == null)
							yax = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes[0] : null;

						xax.xqrnh((int)x + item.m_iDraggedOffsetStartX, out valueConverted, item.m_bClipInsideGraph);
						yax.faoyy(y, out valueConvertedTwo);
						item.m_dragValue = new PointDouble2D(valueConverted, valueConvertedTwo);
					}
					// The user offset is applied after placement and drag handling, so both paths
					// end up shifted the same way.
					x += item.m_offset.m_iX;
					y += item.m_offset.m_iY;

					if (item.m_bClipInsideGraph)
					{
						if (xAxis.ScrollMode == XAxisScrollMode.Sweeping)
						{
							// Example: SweepingGap 10, minimum 0 and maximum 100 give gap 0.1 and
							// sweepFullRange 90. A marker at X 20 is then drawn only while the
							// scroll position lies between 20 and 110.
							double gap = (double)xAxis.SweepingGap / 100.0;
							double sweepFullRange = (maximum - minimum) * (1 - gap);
							double markerX = item.m_dXValue;
							double markerMax = markerX + sweepFullRange;
							if (scrollPosition >= markerX && scrollPosition <= markerMax)
							{
								m_rd.SetClipRect(extendedVP);
								RenderMarkerShape(x, y, item, renderPass, ref slowPoints, item.m_bClipInsideXRange || item.m_bClipInsideGraph, false, segment);
								m_rd.SetClipRect(originalVP);

							}
						}
						else
						{
							m_rd.SetClipRect(extendedVP);
							RenderMarkerShape(x, y, item, renderPass, ref slowPoints, item.m_bClipInsideXRange || item.m_bClipInsideGraph, false, segment);
							m_rd.SetClipRect(originalVP);
						}
					}


					else if (item.m_bClipInsideXRange == false)
					{
						// A marker that clips to neither the graph nor the X range is drawn with
						// the clip rect set to RectangleRD.Empty, and its label goes to
						// slowLabels, which is drawn with the same setting.
						m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
						RenderMarkerShape(x, y, item, renderPass, ref slowLabels, item.m_bClipInsideXRange || item.m_bClipInsideGraph, false, segment);
						m_rd.SetClipRect(originalVP);
					}
					else
					{
						// This leaves markers that clip to the X range but not to the graph, which
						// use the caller's clip.
						m_rd.SetClipRect(originalVP);
						RenderMarkerShape(x, y, item, renderPass, ref fastItems, item.m_bClipInsideXRange || item.m_bClipInsideGraph, false, segment);
					}

					//eventmarkers
					if (renderPass == 0)
					{
						// RenderMarkerShape has just written m_valueRect on pass 0 or
						// m_amplitudeRect on other passes, so these offsets match this frame's
						// bounds.
						item.m_iDragOffsetX = (int)item.m_valueRect.X;
						item.m_iDragOffsetY = (int)item.m_valueRect.Y;
					}
					else
					{
						item.m_iDragOffsetX = (int)item.m_amplitudeRect.X;
						item.m_iDragOffsetY = (int)item.m_amplitudeRect.Y;
					}
				}
			}
			// Labels are drawn after all shapes, each batch under the same clip as its shapes. The
			// items are disposed after drawing and the lists are not reused.
			if (0 < slowLabels.Count)
			{
				m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
				m_rd.DrawRotatedStringBatch(slowLabels, false);
				m_rd.SetClipRect(originalVP);
				foreach (var dispItem in slowLabels)
					dispItem.Dispose();
			}
			if (0 < fastItems.Count)
			{
				m_rd.SetClipRect(originalVP);
				m_rd.DrawRotatedStringBatch(fastItems, false);
				foreach (var dispItem in fastItems)
					dispItem.Dispose();
			}
			if (0 < slowPoints.Count)
			{
				m_rd.SetClipRect(extendedVP);
				m_rd.DrawRotatedStringBatch(slowPoints, false);
				m_rd.SetClipRect(originalVP);
				foreach (var dispItem in slowPoints)
					dispItem.Dispose();
			}
		}

		/// <summary>
		/// Draws the event markers of one series. index is passed through to rspvu, which decides
		/// for each marker whether it is shown and where.
		/// </summary>
		private void RenderSeriesEventMarkers(double minimum, double maximum, ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY series, int renderPass, int index)
		{

			//just in case
			if (!series.opjyo(m_viewXY))
				series.ChangeParentChartNode(m_viewXY);

			// The series' X and Y axis indices must exist in the view; otherwise a ChartException
			// is thrown before anything is drawn.
			if (!m_viewXY.ContainsXAxisIndex(series))
				throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, gtbbp.ljpln(87895), false);
			if (!m_viewXY.ContainsYAxisIndex(series))
				throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, gtbbp.ljpln(87709), false);

			// Without natkq or natkp nothing is drawn. natkq supplies the top and height of the
			// graph segment that rspvu uses.
			if (series.natkq == null || series.natkp == null)
				return;

			float yPosition, height;
			series.natkq.GetGraphSegmentTopAndHeight(out yPosition, out height);

			// rspvu raises these flags for any marker. Each one leads to at most one chart message
			// after the loop, however many markers set it.
			bool hovering = false;
			bool problemFound = false;

			List<BatchTextDrawItem> slowItems = new List<BatchTextDrawItem>();
			List<BatchTextDrawItem> fastItems = new List<BatchTextDrawItem>();

			// The list starts empty, so a series type that has no marker list ends up in the Count
			// check below and draws nothing.
			IList<ElvaRo.WinForms.Charting.EventMarkers.SeriesEventMarker> markers = new List<ElvaRo.WinForms.Charting.EventMarkers.SeriesEventMarker>();
			// ratioValue is the value-lookup delegate handed to rspvu. It stays null for
			// DigitalLineSeries and for series types that none of the branches below match.
			LightningChart.dgjti ratioValue = null;
			bool useIndexRange = false;

			if (series is ElvaRo.WinForms.Charting.SeriesXY.PointLineSeriesBase)
			{
				ElvaRo.WinForms.Charting.SeriesXY.PointLineSeriesBase buffer = series as ElvaRo.WinForms.Charting.SeriesXY.PointLineSeriesBase;
				if (buffer.m_listSeriesEventMarkers != null)
					markers = buffer.m_listSeriesEventMarkers;

				if (series is ElvaRo.WinForms.Charting.SeriesXY.HighLowSeriesBase)
				{
					ElvaRo.WinForms.Charting.SeriesXY.HighLowSeriesBase buffer2 = series as ElvaRo.WinForms.Charting.SeriesXY.HighLowSeriesBase;
					ratioValue = new LightningChart.dgjti(buffer2.privGetValueYatScreenX);
				}
				else if (series is ElvaRo.WinForms.Charting.SeriesXY.ProgressiveSingleLineSeriesBase)
				{
					ElvaRo.WinForms.Charting.SeriesXY.ProgressiveSingleLineSeriesBase buffer2 = series as ElvaRo.WinForms.Charting.SeriesXY.ProgressiveSingleLineSeriesBase;
					ratioValue = new LightningChart.dgjti(buffer2.SolveFromMappingBlock);
				}
				
				// useIndexRange is read from the series' nauco and passed on to rspvu.
				useIndexRange = buffer.nauco;
			}
			else if (series is ElvaRo.WinForms.Charting.SeriesXY.BlockSeriesBase)
			{
				ElvaRo.WinForms.Charting.SeriesXY.BlockSeriesBase buffer = series as ElvaRo.WinForms.Charting.SeriesXY.BlockSeriesBase;
				if (buffer.m_listSeriesEventMarkers != null)
					markers = buffer.m_listSeriesEventMarkers;
				if (buffer is ElvaRo.WinForms.Charting.SeriesXY.SampleDataBlockSeries || buffer is ElvaRo.WinForms.Charting.SeriesXY.LiteLineSeries)
				{
					ratioValue = new LightningChart.dgjti(buffer.inhwc);
				}
				else if (buffer is ElvaRo.WinForms.Charting.SeriesXY.LiteFreeformLineSeries)
				{
					ratioValue = new LightningChart.dgjti(buffer.inhwc);
				}
				else if (buffer is ElvaRo.WinForms.Charting.SeriesXY.DigitalLineSeries)
				{
					ratioValue = null;
				}
				useIndexRange = buffer.nauco;
			}
			else if (series is ElvaRo.WinForms.Charting.SeriesXY.StockSeries)
			{
				ElvaRo.WinForms.Charting.SeriesXY.StockSeries buffer = series as ElvaRo.WinForms.Charting.SeriesXY.StockSeries;
				if (buffer.m_listSeriesEventMarkers != null)
					markers = buffer.m_listSeriesEventMarkers;
				ratioValue = new LightningChart.dgjti(buffer.evlxd);

			}

			if (markers.Count > 0)

			{
				RectangleRD OriginalArea = m_rd.GetClipRect();
				// These defaults are used unless the series has an X axis in natkp, in which case
				// GetSeriesXAxisProperties overwrites them.
				int graphWidth = ibitf();
				float clipX = lmtkp;
				float clipY = lmtct - lmtkr;
				ElvaRo.WinForms.Charting.Axes.AxisX clipAroundThis = null;

				double min = 0;
				double max = 0;
				double markerAreaX = 0;

				// clipAroundThis is null at this point, so this is a null test on the series' X
				// axis.
				if (series.natkp != clipAroundThis)
				{
					GetSeriesXAxisProperties(series, minimum, maximum, renderPass, ref graphWidth, ref clipX, ref clipY, out clipAroundThis, ref min, ref max, out markerAreaX);
				}

				foreach (ElvaRo.WinForms.Charting.EventMarkers.SeriesEventMarker markerRender in markers)
				{
					if (markerRender == null)
						continue;

					bool poorDrawingTwo = false;
					// Each marker is reattached to this series before its position is worked out.
					markerRender.ChangeParentChartNode(series);

					float x, y, yTwo;
					// rspvu decides whether the marker is shown and computes its position. When
					// poorDrawingTwo is set, the shape is drawn a second time at yTwo in the same
					// column.
					if (markerRender.rspvu(ratioValue, m_viewXY, series, clipAroundThis, minimum, maximum, renderPass, index, graphWidth, clipX, clipY, height, yPosition, markerAreaX, min, max, useIndexRange, ref hovering, ref problemFound, out poorDrawingTwo, out x, out y, out yTwo))
					{
						// Markers that do not clip to the graph draw and queue their labels with
						// an empty clip. The others use the clip area read on entry.
						if (markerRender.m_bClipInsideGraph == false)
						{
							m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
							RenderMarkerShape(x, y, markerRender, renderPass, ref slowItems, markerRender.m_bClipInsideGraph, false, null);
							if (poorDrawingTwo)
								RenderMarkerShape(x, yTwo, markerRender, renderPass, ref slowItems, markerRender.m_bClipInsideGraph, false, null);
						}
						else
						{
							m_rd.SetClipRect(OriginalArea);
							RenderMarkerShape(x, y, markerRender, renderPass, ref fastItems, markerRender.m_bClipInsideGraph, false, null);
							if (poorDrawingTwo)
								RenderMarkerShape(x, yTwo, markerRender, renderPass, ref fastItems, markerRender.m_bClipInsideGraph, false, null);
						}

						//eventmarkers
						if (renderPass == 0)
						{
							// Same rule as for chart markers: pass 0 takes the offsets from
							// m_valueRect, other passes from m_amplitudeRect.
							markerRender.m_iDragOffsetX = (int)markerRender.m_valueRect.X;
							markerRender.m_iDragOffsetY = (int)markerRender.m_valueRect.Y;
						}
						else
						{
							markerRender.m_iDragOffsetX = (int)markerRender.m_amplitudeRect.X;
							markerRender.m_iDragOffsetY = (int)markerRender.m_amplitudeRect.Y;
						}
					}
				}
				// The queued labels are drawn only after all shapes, under the matching clip, and
				// then disposed.
				if (0 < slowItems.Count)
				{
					m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
					m_rd.DrawRotatedStringBatch(slowItems, false);
					foreach (var dispItem in slowItems)
						dispItem.Dispose();
				}

				if (0 < fastItems.Count)
				{
					m_rd.SetClipRect(OriginalArea);
					m_rd.DrawRotatedStringBatch(fastItems, false);
					foreach (var dispItem in fastItems)
						dispItem.Dispose();
				}

				// Restores the clip that was in place on entry, whichever batch ran last.
				m_rd.SetClipRect(OriginalArea);

				// The messages are reported once per call, after the clip is restored.
				if (hovering)
					ReportChartMessage(MessageSeverity.Information, MessageType.InvalidSeriesResolverDataWithSeriesEventMarker, this, gtbbp.ljpln(87755), "", false, null);
				if (problemFound)
					ReportChartMessage(MessageSeverity.Information, MessageType.SeriesIsNotTrackable, this, gtbbp.ljpln(88532), "", false, null);
				
			}
		}

		/// <summary>
		/// Renders the shape of one marker and adds its label and the label's shadow to the item list
		/// </summary>
		/// <param name="x">x coordinate</param>
		/// <param name="y">y coordinate</param>
		/// <param name="marker">event marker</param>
		/// <param name="items">label item list to be added to</param>
		private void RenderMarkerShape<f>(float x, float y, ElvaRo.WinForms.Charting.EventMarkers.EventMarkerCommonBase<f> marker, int renderPass, ref List<BatchTextDrawItem> items, bool clipToGraph, bool labelFlag, global::Lcal segment = null) where f: ChartNode
		{
			// A NaN coordinate returns before anything is drawn, so the marker's stored bounds and
			// label rectangles keep their previous values.
			if (ChartTools.IsNaN(x) || ChartTools.IsNaN(y))
				return;

			// Prepare shape and render it.

			MarkerSymbolData style = marker.UniformData;
			float lineWidth = (float)style.m_dBodyThickness;
			m_rd.EnableAntiAlias(style.m_bAntialiasing);
			Shape shape = style.m_enumShape;
			int offsetY, offsetX;
			float margin;
			ElvaRo.RenderingDefinitions.RectangleRD bounds;
			// With clipToGraph set, the shape is drawn only if its half-width reaches into the
			// span from the left margin to lmtct minus the right margin. For example, with width
			// 10 and left margin 50, x 46 passes (51 >= 50) and x 44 does not. Label and bounds
			// code below runs either way.
			if (clipToGraph == false || x + style.m_dWidth / 2 >= m_viewXY.m_iMarginLeft && x - style.m_dWidth / 2 <= lmtct - m_viewXY.m_iMarginRight)
			{
				if (shape == Shape.Bitmap)
				{
					// The bitmap texture is created when first needed and again whenever the
					// renderer reports it disposed. A negative srxsa means no texture yet.
					if (marker.srxsa < 0 || m_rd.IsTextureDisposed(marker.srxsa))
					{
						if (style.m_bitmapImage != null)
							marker.srxsa = m_rd.CreateTexture(style.m_bitmapImage, style.m_iBitmapAlphaLevel);
					}
				}

				int pixelX = MathRoutines.RoundToInt(x);
				int pixelY = MathRoutines.RoundToInt(y);
				
				// Highlighted markers have every style color blended 50 toward the highlight
				// color. The draw data is rebuilt and drawn, and then the colors and draw data are
				// reset so the cached data holds the normal colors.
				if (marker.IsHighlighted())
				{
					ColorRD savedColor1 = style.m_color1;
					ColorRD savedColor2 = style.m_color2;
					ColorRD savedColor3 = style.m_color3;
					ColorRD savedColor4 = style.m_colorBorder;
					ColorRD savedColor5 = style.m_colorBitmapImageTint;
					ColorRD highlightColor = ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient);
					if (marker.m_mouseHighlight == Highlight.Blink)
					{
						// In Blink mode the counter lmtcq is advanced and lmtby is used instead of
						// the default highlight color.
						lmtcq++;
						highlightColor = lmtby;
					}
					style.m_color1 = style.m_color1.CalculateGradient(highlightColor, 50);
					style.m_color2 = style.m_color2.CalculateGradient(highlightColor, 50);
					style.m_color3 = style.m_color3.CalculateGradient(highlightColor, 50);
					style.m_colorBorder = style.m_colorBorder.CalculateGradient(highlightColor, 50);
					style.m_colorBitmapImageTint = style.m_colorBitmapImageTint.CalculateGradient(highlightColor, 50);
					ElvaRo.RenderingDefinitions.PointShapeData shapeData = ChartExtensions.ShapeSettingsFrom(style, shape, marker.srxsa);
					m_rd.UpdatePointShapeDrawData(ref marker.m_drawPoints, pixelX, pixelY, shapeData);
					marker.m_iSymbolX = pixelX;
					marker.m_iSymbolY = pixelY;
					if (marker is ElvaRo.WinForms.Charting.EventMarkers.SeriesEventMarker)
						RenderSeriesMarkerLine((ElvaRo.WinForms.Charting.EventMarkers.SeriesEventMarker)(object)marker, style, marker.m_axisY, pixelX);
					if (marker.m_drawPoints != null)
					{
						if (shape == Shape.Bitmap)
						{
							m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
							m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
							m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MipFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);
						}
						m_rd.DrawWithDrawData(marker.m_drawPoints);
					}
					style.m_color1 = savedColor1;
					style.m_color2 = savedColor2;
					style.m_color3 = savedColor3;
					style.m_colorBorder = savedColor4;
					style.m_colorBitmapImageTint = savedColor5;
					shapeData.color1 = savedColor1.ToArgb();
					shapeData.color2 = savedColor2.ToArgb();
					shapeData.color3 = savedColor3.ToArgb();
					shapeData.colorBorder = savedColor4.ToArgb();
					shapeData.colorBitmapTint = savedColor5.ToArgb();
					m_rd.UpdatePointShapeDrawData(ref marker.m_drawPoints, pixelX, pixelY, shapeData);
				}
				else
				{
					// On the normal path the vertex data is rebuilt only when it is missing,
					// marked dirty, or the pixel position has changed; otherwise the cached data
					// is drawn again.
					if (marker.m_drawPoints == null || marker.m_drawPoints.VertexDataDirty || marker.m_iSymbolX != pixelX || marker.m_iSymbolY != pixelY)
					{
						// update the vertices for the shape
						ElvaRo.RenderingDefinitions.PointShapeData shapeData = ChartExtensions.ShapeSettingsFrom(style, shape, marker.srxsa);
						// If the shape settings equal the cached ones and the previous position is
						// within ±10,000,000, only a move is flagged, with the old position in
						// position2D and the new pixel position passed as arguments.
						if (shapeData.Equals(marker.m_symbolDrawData) && marker.m_drawPoints != null && marker.m_iSymbolY > -10000000 && marker.m_iSymbolY < 10000000 && marker.m_iSymbolX > -10000000 && marker.m_iSymbolX < 10000000)
						{
							shapeData.OnlyPositionChanged = true;
							shapeData.position2D.X = marker.m_iSymbolX;
							shapeData.position2D.Y = marker.m_iSymbolY;
						}
						else
						{
							shapeData.position2D.X = pixelX;
							shapeData.position2D.Y = pixelY;
						}

						m_rd.UpdatePointShapeDrawData(ref marker.m_drawPoints, pixelX, pixelY, shapeData);
						marker.m_iSymbolX = pixelX;
						marker.m_iSymbolY = pixelY;
						// The cache stores the new pixel position so that the next comparison is
						// against where the marker is now.
						marker.m_symbolDrawData = shapeData;
						marker.m_symbolDrawData.position2D.X = pixelX;
						marker.m_symbolDrawData.position2D.Y = pixelY;
					}

					if (marker is ElvaRo.WinForms.Charting.EventMarkers.SeriesEventMarker)
						RenderSeriesMarkerLine((ElvaRo.WinForms.Charting.EventMarkers.SeriesEventMarker)(object)marker, style, marker.m_axisY, pixelX);

					// render the shape
					if (marker.m_drawPoints != null)
					{
						if (shape == Shape.Bitmap)
						{
							m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
							m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
							m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MipFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);
						}
						m_rd.DrawWithDrawData(marker.m_drawPoints);
						if (shape == Shape.Bitmap)
						{
							// The texture is unbound after a bitmap shape, so later draws are not
							// textured.
							m_rd.SetTexture(0, -1);
						}
					}
				}
			}

			// Prepare label and shadow and render them.
			offsetY = -(int)(style.m_dHeight / 2);
			offsetX = (int)(style.m_dWidth / 2 + lineWidth / 2);
			margin = (float)style.m_dBorderWidth;
			if (shape == Shape.Flag || shape == Shape.FlagLightning)
			{
				bounds = new ElvaRo.RenderingDefinitions.RectangleRD(
					(float)(x + offsetX - style.m_dWidth / 2 - margin),
					(float)(y + offsetY - style.m_dHeight / 2 - margin),
					(float)(style.m_dWidth + 2 * margin),
					(float)(style.m_dHeight + 2 * margin)
					);
			}
			else
			{
				bounds = new ElvaRo.RenderingDefinitions.RectangleRD(
					(float)(x - style.m_dWidth / 2 - margin),
					(float)(y - style.m_dHeight / 2 - margin),
					(float)(style.m_dWidth + 2 * margin),
					(float)(style.m_dHeight + 2 * margin)
					);
			}

			// Pass 1 stores the amplitude rectangle. Other passes store the value rectangle, but a
			// ChartEventMarker that clips to the X range and is given a segment keeps its old
			// rectangle unless the new bounds touch the segment's oqoit.
			if (renderPass == 1)
			{
				marker.m_amplitudeRect = bounds;
			}
			else
			{
				bool clipInsideXRange = true;
				if (marker is ElvaRo.WinForms.Charting.EventMarkers.ChartEventMarker)
					clipInsideXRange = (marker as ElvaRo.WinForms.Charting.EventMarkers.ChartEventMarker).m_bClipInsideXRange;

				if (segment != null & clipInsideXRange == true)
				{
					if (bounds.IntersectsWith(segment.oqoit))
						marker.m_valueRect = bounds;
				}
				else
				{
					marker.m_valueRect = bounds;
				}
			}

			if (marker.m_label != null && marker.m_label.m_bVisible)
			{

				// By default the label is anchored at the symbol centre, vertically centred and
				// near-aligned horizontally.
				ElvaRo.WinForms.Charting.Alignment vertAlignment = Alignment.Center;
				ElvaRo.WinForms.Charting.Alignment horizAlignment = Alignment.Near;
				float labelX = x;
				float labelY = y;
				float distance = marker.m_label.m_iDistance;

				if (marker.m_label.m_enumVertAlign == AlignmentVertical.Bottom)
				{
					vertAlignment = Alignment.Far;
					// Bottom alignment places the anchor below the symbol. For example, y 50,
					// height 10 and distance 4 give 50 + 5 + 4 = 59.
					labelY = (int)(y + style.m_dHeight / 2 + distance);
				}
				else if (marker.m_label.m_enumVertAlign == AlignmentVertical.Center)
				{
					vertAlignment = Alignment.Center;
				}
				else if (marker.m_label.m_enumVertAlign == AlignmentVertical.Top)
				{
					vertAlignment = Alignment.Near;
					labelY = (int)(y - style.m_dHeight / 2 - distance);
				}

				if (marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Left)
				{
					horizAlignment = Alignment.Near;
					labelX = (int)(x - style.m_dWidth / 2 - distance);
				}
				else if (marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Center)
				{
					horizAlignment = Alignment.Center;
				}
				else if (marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Right)
				{
					horizAlignment = Alignment.Far;
					labelX = (int)(x + style.m_dWidth / 2 + distance);
				}

				// Flag shapes move the label by the same offsets as their bounds, so the label
				// follows the flag body rather than the pole.
				if (shape == Shape.Flag || shape == Shape.FlagLightning)
				{
					offsetY = -(int)(style.m_dHeight / 2);
					offsetX = (int)(style.m_dWidth / 2 + lineWidth / 2);
					labelY += offsetY;
					labelX += offsetX;
				}

				BatchTextDrawItem labelItem = new BatchTextDrawItem(
					marker,
					null,
					marker.m_label.m_strTitleText,
					new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY),
					marker.m_label.m_font,
					marker.m_label.m_color,
					(ElvaRo.RenderingDefinitions.Alignment)horizAlignment,
					(ElvaRo.RenderingDefinitions.Alignment)vertAlignment,
					marker.m_label.m_dAngle,
					ref marker.m_label.m_rectText);

				if (marker.m_label.m_shadow != null)
				{
					// Shadow items are added before the label, so they come earlier in the same
					// batch.
					items.AddRange(marker.m_label.m_shadow.CreateShadowStackItems(labelItem));
				}
				items.Add(labelItem);

				// The text size is measured only when m_rectText is empty and is cached on the
				// label after that.
				if (marker.m_label.m_rectText == ElvaRo.RenderingDefinitions.RectangleRD.Empty)
				{
					marker.m_label.m_rectText = lmtgt(marker.m_label.m_strTitleText, marker.m_label.m_font);
				}

				labelItem.m_rectFTextMeasured = marker.m_label.m_rectText;

				// The frame rectangle is centred on the point that ibimb returns for this label,
				// and its size is the measured text size.
				var pointVals = ibimb(labelItem, lmtgt);

				ElvaRo.RenderingDefinitions.RectangleRD rekt = new RectangleRD(pointVals.X - marker.m_label.m_rectText.Width / 2, pointVals.Y - marker.m_label.m_rectText.Height / 2, marker.m_label.m_rectText.Width, marker.m_label.m_rectText.Height);

				// The frame and fill are drawn now, while the text itself waits in the batch, so
				// the frame is drawn before the text.
				DrawRect(
					rekt,
					new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f),
					marker.m_label.m_fill,
					false,
					ElvaRo.RenderingDefinitions.RectangleRD.Empty,
					marker.m_label.m_dAngle,
					marker.m_label.m_border.m_style,
					(float)marker.m_label.m_border.m_dWidth,
					marker.m_label.m_border.m_color1,
					marker.m_label.m_border.m_color2,
					labelFlag, false
				);

				marker.m_label.m_rectDraw.X = (int)rekt.X;
				marker.m_label.m_rectDraw.Y = (int)rekt.Y;
				marker.m_label.m_rectDraw.Width = (int)rekt.Width;
				marker.m_label.m_rectDraw.Height = (int)rekt.Height;

			}
		}

		/// <summary>
		/// sqdeb is set to -1000 when no line is drawn and to the pixel X when one is, so it tells
		/// which column the marker's line occupies.
		/// </summary>
		private void RenderSeriesMarkerLine(ElvaRo.WinForms.Charting.EventMarkers.SeriesEventMarker marker, MarkerSymbolData style, ElvaRo.WinForms.Charting.Axes.AxisY yAxis, int x)
		{
			marker.sqdeb = -1000;
			if (yAxis != null && marker.rspvp())
			{
				marker.sqdeb = x;
				float top, height;
				int[] indices;
				var hLinVertices = GetCursorDrawDataLinesPoints(style, yAxis, x, out top, out height, out indices);
				// A single index uses the overload that takes one index; otherwise the whole
				// indices array is passed.
				if (indices != null && indices.Length == 1)
				{
					m_rd.MakeLineDrawData(ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref marker.sqddz, hLinVertices, true, 1.0f, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, indices[0], ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, false, false, true);
				}
				else
				{
					m_rd.MakeLineDrawData(ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref marker.sqddz, hLinVertices, true, 1.0f, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, 0, ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, false, false, indices, true);
				}


				RectangleRD originalVP = m_rd.GetClipRect();
				// The line is clipped horizontally to the graph from lmtkp + 1 across ibitf()
				// pixels, and vertically to the top and height returned with the line points. An X
				// axis segment in navbu replaces the horizontal span.
				RectangleRD viewportHorizontal = new ElvaRo.RenderingDefinitions.RectangleRD((float)(lmtkp + 1), top, (float)(ibitf()), height);
				
				if (marker.natkp != null && marker.natkp.navbu != null)
				{
					global::Lcal gs = marker.natkp.navbu;

					viewportHorizontal.X = gs.oqoit.Left;
					viewportHorizontal.Width = gs.oqoit.Width;
				}
				m_rd.SetClipRect(viewportHorizontal);
				m_rd.DrawWithDrawData(marker.sqddz);
				m_rd.SetClipRect(originalVP);
			}
		}

		/// <summary>
		/// Shortens text one character at a time and appends the ljpln(88358) suffix until the
		/// measured width no longer exceeds area.Width + area.X - margin. For example, X 10, width
		/// 100 and margin 5 give a limit of 105. Null text is left unchanged, and text of zero or
		/// one character becomes the suffix alone.
		/// </summary>
		private void TruncateTextToFit(ref string text, SharedFont font, LightningChart.dgjsu measureText, ref ElvaRo.RenderingDefinitions.RectangleRD area, int margin)
		{
			if (text != null)
			{
				int length = text.Length - 1;



				if (0 < length)
				{
					string truncated = text;
					ElvaRo.RenderingDefinitions.RectangleRD size = measureText(truncated, font);
					// When length reaches 0 the result is the suffix alone and the loop stops
					// without measuring again.
					while (area.Width + area.X - margin < size.Width && 0 < length)
					{
						length--;
						if (0 < length)
						{
							truncated = text.Substring(0, length) + gtbbp.ljpln(88358);
							size = measureText(truncated, font);
						}
						else
						{
							truncated = gtbbp.ljpln(88358);
							break;
						}
					}

					text = truncated;
				}
				else
				{
					text = gtbbp.ljpln(88358);
				}
			}
		}

		/// <summary>
		/// Returns minor tick segments as point pairs, one start and one end per tick: ticks
		/// between neighbouring majors, then ticks before the first major and after the last major
		/// that fall inside the range. Returns null when there are no major values.
		/// </summary>
		private ElvaRo.RenderingDefinitions.PointFloat[] CreateMinorTickPoints(double[] majorValues, ElvaRo.WinForms.Charting.Axes.AxisXYBase axis, double position, double reserved, double minimum, double maximum, float lineStart, float lineEnd, float rangeStart, float rangeEnd)
		{
			ElvaRo.WinForms.Charting.Axes.AxisX axx = axis as ElvaRo.WinForms.Charting.Axes.AxisX;
			ElvaRo.WinForms.Charting.Axes.AxisY axy = axis as ElvaRo.WinForms.Charting.Axes.AxisY;
			bool reversed = axis.m_bReversed;
			float originalStart = rangeStart;
			float originalEnd = rangeEnd;
			// The swapped bounds are used only for the in-range tests. Coordinate conversion keeps
			// the original start and end.
			if (reversed)
			{
				float swapfs = rangeStart;
				rangeStart = rangeEnd;
				rangeEnd = swapfs;
			}
			int minorCount = axis.m_iMinorDivCount;
			int majorCount = majorValues.Length;
			if (majorCount == 0)
				return null;
			// Upper bound on the tick count. For example, 5 majors with minorCount 4 reserve 24
			// ticks (48 points), while at most 12 + 3 + 3 = 18 are produced.
			int maxTicks = (majorCount - 1) * minorCount + 2 * minorCount;
			ElvaRo.RenderingDefinitions.PointFloat[] points = new ElvaRo.RenderingDefinitions.PointFloat[2 * (maxTicks)];
			int count = 0;
			double start = majorValues[0];
			// With a single major value the step comes from the major division magnitude instead
			// of the gap to the next major.
			double end = start + axis.m_dMajorDivMagnitude;
			if (1 < majorCount)
			{
				end = majorValues[1];
			}
			double step = (end - start) / minorCount;

			// minors within range
			for (int i = 0; i < majorCount - 1; i++)
			{
				start = majorValues[i];
				end = majorValues[i + 1];
				step = (end - start) / minorCount;
				// k runs from 1 to minorCount - 1, so the major positions themselves are skipped.
				// For example, majors 0 and 10 with minorCount 5 give step 2 and ticks at 2, 4, 6
				// and 8.
				for (int k = 1; k < minorCount; k++)
				{
					double minorStep = start + step * k;
					if (axx != null)
					{
						// On an X axis each tick is a vertical segment from lineStart to lineEnd
						// at the rounded X. On a Y axis it is a horizontal segment at the rounded
						// Y.
						float x = MathRoutines.RoundToInt((float)axx.ValueToCoordConversion(position, 0, 0, minorStep, minimum, maximum, originalStart, originalEnd));
						points[count].X = x;
						points[count].Y = lineStart;
						points[count + 1].X = x;
						points[count + 1].Y = lineEnd;
					}
					else
					{
						float y = MathRoutines.RoundToInt(axy.faozf(minorStep));
						points[count].X = lineStart;
						points[count].Y = y;
						points[count + 1].X = lineEnd;
						points[count + 1].Y = y;
					}
					count += 2;
				}
			}
			// minor before first major
			start = majorValues[0];
			// Ticks before the first major go downward using the first interval's step and are
			// kept only while inside the range.
			end = start + axis.m_dMajorDivMagnitude;
			if (1 < majorCount)
			{
				end = majorValues[1];
			}
			step = (end - start) / minorCount;
			for (int i = 1; i < minorCount; i++)
			{
				double minorStep = start - step * i;
				if (axx != null)
				{
					float x = MathRoutines.RoundToInt((float)axx.ValueToCoordConversion(position, 0, 0, minorStep, minimum, maximum, originalStart, originalEnd));
					if (rangeStart <= x && reversed == false || reversed && x <= rangeStart)
					{
						points[count].X = x;
						points[count].Y = lineStart;
						points[count + 1].X = x;
						points[count + 1].Y = lineEnd;
						count += 2;
					}
				}
				else
				{
					float y = MathRoutines.RoundToInt(axy.faozf(minorStep));
					if (y <= rangeEnd && reversed == false || reversed && y >= rangeEnd)
					{
						points[count].X = lineStart;
						points[count].Y = y;
						points[count + 1].X = lineEnd;
						points[count + 1].Y = y;
						count += 2;
					}
				}
			}

			// minor after last major
			double last = majorValues[majorCount - 1];
			// Ticks after the last major reuse the first interval's step. For example, majors 0,
			// 10 and 20 with minorCount 5 give step 2 and candidates at 22, 24, 26 and 28.
			for (int i = 1; i < minorCount; i++)
			{
				double minorStep = last + step * i;
				if (axx != null)
				{
					float x = MathRoutines.RoundToInt((float)axx.ValueToCoordConversion(position, 0, 0, minorStep, minimum, maximum, originalStart, originalEnd));
					if (x <= rangeEnd && reversed == false || rangeEnd <= x && reversed)
					{
						points[count].X = x;
						points[count].Y = lineStart;
						points[count + 1].X = x;
						points[count + 1].Y = lineEnd;
						count += 2;
					}
				}
				else
				{
					float y = MathRoutines.RoundToInt(axy.faozf(minorStep));
					if (rangeStart <= y && reversed == false || y <= rangeStart && reversed)
					{
						points[count].X = lineStart;
						points[count].Y = y;
						points[count + 1].X = lineEnd;
						points[count + 1].Y = y;
						count += 2;
					}
				}
			}

			// count counts points, not ticks, so the array is cut to exactly the points written.
			if (count < maxTicks * 2)
				Array.Resize(ref points, count);

			return points;
		}
	}
}
