/*
 * Renders one frame of the XY view: it prepares axes and series, decides whether the layout must
 * be rebuilt, checks that the graph area has room, then draws backgrounds, image layers, map,
 * grids, series pages, axes, titles, zoom rectangles and the data cursor, and finally resets
 * per-frame flags. PrepareAxesAndCheckLayout counts visible axes into lmtlb and lmtlh, fills lmtlf
 * and compares counts with snapshots kept on m_viewXY. RecalculateLayout is run only when that
 * check asks for it; it resets the margins and builds the axis rectangles twice around the
 * automatic margin calculation. Once PrepareAxesAndCheckLayout has backed up Y axis placement,
 * every exit path calls RestoreYAxisProperties. The static X grid helpers build their line draw
 * data once and reuse it on later frames.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.SeriesXY;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
	{
		#region Rendering

		/// <summary>
		/// Main render method for single chart.
		/// </summary>
		private void RenderViewXY()
		{
			m_rd.InitializeXYDraw();
			DrawChartBackgroundFill();
			// If no ViewXY, no render at all.
			if (m_viewXY == null)
			{
				return;
			}
			// Reattaches the view to this control if it belongs to another chart node, so the
			// later calls that read the owner see this chart.
			if (m_viewXY.OwnerChart != this)
			{
				m_viewXY.ChangeParentChartNode(this);
			}
			// If there are not axises, no need to render empty graphics area.
			if (m_viewXY.m_listXAxes == null || m_viewXY.m_listXAxes.Count < 1 ||
				m_viewXY.m_listYAxes == null || m_viewXY.m_listYAxes.Count < 1)
			{
				return;
			}
			// These hold the visible axis counts from the previous frame; PrepareAxesAndCheckLayout resets and
			// recounts them, so they must be captured first.
			int previousXAxisCount = lmtlb;
			int previousYAxisCount = lmtlh;
			bool anyLogarithmic = false;
			bool recalculateStuff = false;
			// AxisY layout.
			YAxesLayout gridLayout;
			AxisLayout axisLayout;
			bool bAutoAdjustMargins;
			bool wasAutomatic;
			// The same value is passed to PrepareAxesAndCheckLayout, which hands it to
			// LayoutLegendBox, and later to the legend box position updates.
			int maxYAxisCount = GetScaledPadding();
			// PrepareAxesAndCheckLayout returns recalculateStuff, which goes true when axes, series, visibility or the
			// data cursor changed since the last frame.
			PrepareAxesAndCheckLayout(ref anyLogarithmic, ref recalculateStuff, previousXAxisCount, previousYAxisCount, maxYAxisCount, false, out gridLayout, out axisLayout, out bAutoAdjustMargins, out wasAutomatic);
			m_legendBoxLayoutCalculator.UpdateLegendMargins(m_viewXY);
			// The full layout runs when something changed while auto margins are on, when
			// auto-margin mode was toggled since the last frame, or when natqo or natqp is set;
			// natqp is raised when the visible X or Y axis count differs from the previous frame.
			if ((recalculateStuff && bAutoAdjustMargins) || wasAutomatic != bAutoAdjustMargins || m_viewXY.natqo || m_viewXY.natqp)
			{
				RecalculateLayout(previousXAxisCount, previousYAxisCount, gridLayout, axisLayout, bAutoAdjustMargins, true);
			}
			else
			{
				// Only Y axis formats are refreshed on this path; lmtkp is read before and after,
				// and Debugger.Break is called if the refresh changed it.
				int previousXAxesHeight = lmtkp;
				UpdateYAxisFormats(lmtlf, axisLayout);
				if (previousXAxesHeight != lmtkp)
				{
					Debugger.Break();
				}
			}
			m_rd.SetMargins(m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginTop, m_viewXY.m_iMarginRight, m_viewXY.m_iMarginBottom);

			// natrb is the graph rectangle for this frame; a zero or negative width or height
			// means the margins leave no drawing room.
			m_viewXY.natrb = m_viewXY.anabg();
			if (m_viewXY.natrb.Width <= 0f || (m_viewXY.natrb.Height <= 0f))
			{
				// When feature slot 1 is enabled, ibiqt(false) runs and the rectangle is read
				// again before the frame is abandoned.
				if (_featureNumbers[1] > 0)
				{
					ibiqt(false);
				}
				m_viewXY.natrb = m_viewXY.anabg();
				// This error condition policy: 
				// When resized, auto-margin mode has an auto resize feature. This takes precedence over
				// error message, just render nothing. 
				// Otherwise, it is an error condition to have too big margins for too small a control. 

				if (!m_viewXY.m_axisLayout.m_bAutoAdjustMargins)
				{
					// This is not an error in first cycle
					if (1 < lmtct && 1 < lmtcs)
					{
						ReportChartMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, global::gtbbp.ljpln(84727), "", false, null);
					}
				}
				// Undoes the placement backup taken in PrepareAxesAndCheckLayout before this early
				// exit.
				RestoreYAxisProperties();
				// Adjusted margins are too big
				return;
			}
			m_viewXY.natqy = m_viewXY.GetGraphSegmentInfo();
			// Records the total number of axes in the lists, including invisible ones, not the
			// visible counts kept in lmtlb and lmtlh.
			m_viewXY.m_iPreviousTimerRoundYAxisCount = ((m_viewXY.m_listYAxes == null) ? 0 : m_viewXY.m_listYAxes.Count);
			m_viewXY.m_iPreviousTimerRoundXAxisCount = ((m_viewXY.m_listXAxes == null) ? 0 : m_viewXY.m_listXAxes.Count);
			// natrc is the clip rectangle used for the graph content, image layers and the lmtke
			// rectangle later in the frame.
			m_viewXY.natrc = m_viewXY.natrb;
			for (int i = 0; i < m_viewXY.m_listLegendBoxes.Count; i++)
			{
				LegendBoxXY obj = m_viewXY.m_listLegendBoxes[i];
				m_legendBoxLayoutCalculator.UpdatePosition(this, obj, maxYAxisCount);
				obj.SetPositionRelativeToGraph(maxYAxisCount);
			}
			DrawGraphBackground();
			// The graph rectangle is saved here and written back near the end of the method, so
			// changes made to natrb during drawing do not carry into the next frame.
			RectangleRD bounds = m_viewXY.natrb;
			m_viewXY.MarginsRect = bounds;
			m_viewXY.DrawMarginEdge();
			// A true result ends the frame after restoring Y axis properties; the map code below
			// calls the same method again and ORs the result into naupz.
			if (UpdateAspectRatioAxisRanges())
			{
				RestoreYAxisProperties();
				return;
			}
			bool bAnySeriesType = false;
			if (m_viewXY.m_listXAxes != null)
			{
				foreach (AxisX xAxis in m_viewXY.m_listXAxes)
				{
					// CalculateAreas fills navbq.yxkhn; the frame is drawn only if at least one X
					// axis ends up with a non-empty list there.
					xAxis.CalculateAreas(lmtct, lmtcs, lmtkp, lmtkq, lmtkr, lmtks);
					if (xAxis.navbq.yxkhn != null && 0 < xAxis.navbq.yxkhn.Count)
					{
						bAnySeriesType = true;
					}
				}
			}
			if (!bAnySeriesType)
			{
				// Nothing to draw because of missing required data.
				RestoreYAxisProperties();
				return;
			}
			#region Draw image layers

			// Image layers are drawn in two passes: those ordered before the axis grid here, and
			// those ordered after it once the grids are in place.
			if (m_viewXY.m_listImageLayers != null && _featureNumbers[1] > 0)
			{
				RenderImageLayers(ImageLayerRenderingOrder.BeforeAxisGrid);
			}

			#endregion

			// This stays true unless a map draws the intensity series before a given layer. In
			// that case the projections were already made, and DrawMapPoints runs per axis instead.
			bool recalculateRectangleDataProjections = true;
			if (m_viewXY.m_map != null && _featureNumbers[2] > 0)
			{
				if (m_viewXY.m_map.m_mapType != Maps.Map.MapType.Off)
				{
					// naupz accumulates here and is cleared later only when the device, axes and
					// all three map objects checked at the end of the frame are present.
					m_viewXY.m_map.naupz |= UpdateAspectRatioAxisRanges();
					m_viewXY.m_map.sqsad();
					CheckMapDDFreeingStatus();
					UpdateMapData();
				}
				m_viewXY.m_map.sqsab(lmtct, lmtcs);
				DrawMapTileLayers(false);
				// A negative index draws plain map geometry; otherwise the intensity series is
				// drawn with the geometry and the rectangle projections are not recalculated for
				// this frame.
				if (m_viewXY.m_map.m_iRenderIntensitySeriesBeforeLayerIndex < 0)
				{
					DrawMapGeometry();
				}
				else
				{
					recalculateRectangleDataProjections = false;
					DrawMapGeometryWithIntensitySeries(true);
				}
				DrawMapTileLayers(true);
				DrawMapPoweredByText();
			}
			if (0 < lmtlf.Count)
			{
				// lmtlf held only visible Y axes when it was built, so a false here means an axis
				// was hidden since then and the formats are refreshed.
				if (!lmtlf.TrueForAll(v => v.m_bVisible))
				{
					UpdateYAxisFormats(lmtlf, axisLayout);
				}
			}
			// Non-movable items from the previous frame are cleared before the labels of this
			// frame are placed.
			m_viewXY.m_autoLabelLocator.ClearNonMovableItems();
			m_rd.SetClipRect(m_viewXY.natrc);

			#region Draw feature background

			if (m_viewXY.m_listXAxes != null)
			{
				foreach (AxisX xAxis in m_viewXY.m_listXAxes)
				{
					// Static grid lines flagged to go behind are drawn here before the series; the
					// loop after RenderPages draws the ones that are not behind.
					if (xAxis.m_enumScrollMode == XAxisScrollMode.Triggering && xAxis.m_triggering.m_staticXGridMajorOptions.m_bVisible)
					{
						if (xAxis.m_triggering.m_staticXGridMinorOptions.m_bVisible && xAxis.m_triggering.m_staticXGridMinorOptions.m_bBehind)
						{
							DrawStaticXGridMinor(xAxis);
						}
						if (xAxis.m_triggering.m_staticXGridMajorOptions.m_bBehind)
						{
							DrawStaticXGridMajor(xAxis);
						}
					}
					// When the map path skipped projection recalculation, map points are drawn per
					// X axis instead.
					if (!recalculateRectangleDataProjections && _featureNumbers[2] > 0)
					{
						DrawMapPoints(xAxis);
					}
				}
			}
			// Only the Sweeping mode clears this flag; Triggering and the other modes leave it
			// true, so RenderXGrids runs unless some axis sweeps.
			bool noScrollingAxis = true;
			int xAxisCount = ((m_viewXY.m_listXAxes == null) ? 0 : m_viewXY.m_listXAxes.Count);
			for (int l2 = 0; l2 < xAxisCount; l2++)
			{
				if (m_viewXY.m_listXAxes[l2].m_enumScrollMode == XAxisScrollMode.Sweeping)
				{
					noScrollingAxis = false;
				}
			}
			// With BackOfSeries the grids go before the series pages; with FrontOfSeries the same
			// calls are made after the pages.
			if (m_viewXY.m_axisLayout.m_gridVisibilityOrder == GridVisibilityOrder.BackOfSeries)
			{
				if (noScrollingAxis)
				{
					RenderXGrids(xAxisCount);
				}
				RenderYAxes(false, true, true);
			}

			#endregion

			#region Draw line / highlight data

			IList<PointLineSeriesBase> lineSeriesList = m_viewXY.GetAllLineSeries();
			IList<HighLowSeriesBase> highLowSeriesList = m_viewXY.GetAllHighLowSeries();
			foreach (PointLineSeriesBase series in lineSeriesList)
			{
				// For line series only Blink highlighting is handled; draw data is freed while the
				// series is in interaction or highlighted so the next draw rebuilds it.
				if (series.m_mouseHighlight != Highlight.Blink)
				{
					continue;
				}
				// Free draw data if blinking is ongoing.
				if (series.m_eInteraction != 0 || series.IsHighlighted())
				{
					series.FreeDrawData(false);
				}
			}
			foreach (HighLowSeriesBase series in highLowSeriesList)
			{
				// High-low series free draw data when highlighted in any mode, or when blinking
				// with a non-zero interaction; for example a highlighted series with no blinking
				// is freed here but a line series in the same state is not.
				if ((series.m_mouseHighlight != Highlight.Blink || series.m_eInteraction == 0) && !series.IsHighlighted())
				{
					continue;
				}
				series.FreeDrawData(false);
			}

			#endregion

			#region AxisRelatedDataAreas
			// Band titles, band lists and the nauag flags are reset each frame before the
			// axis-related data areas are drawn again.
			m_viewXY.m_listBandTitles.Clear();
			if (m_viewXY.m_listBands != null)
			{
				foreach (Band band in m_viewXY.m_listBands)
				{
					band.nauag = true;
					if (band.natzy != null)
						band.natzy.Clear();
					if (band.natzz != null)
						band.natzz.Clear();
				}
			}
			if (m_viewXY.m_listConstantLineSeries != null)
			{
				foreach (ConstantLine constantLine in m_viewXY.m_listConstantLineSeries)
				{
					constantLine.nauag = true;
				}
			}
			if (m_viewXY.m_listCursors != null)
			{
				foreach (LineSeriesCursor cursor in m_viewXY.m_listCursors)
				{
					// A negative position with zero size marks the cursor line path as not yet set
					// for this frame.
					cursor.m_recLinePath = new RectangleRD(-1f, -1f, 0f, 0f);
				}
			}
			#endregion

			RefreshAnnotations();
			// The lmtke rectangle is made once and reused on later frames.
			if (lmtke == null)
			{
				m_rd.MakeRectangle(m_viewXY.natrc, 0.0, ColorRD.White, ColorRD.White, ref lmtke);
			}
			bool anyXAxisScrollEnabled = false;
			// These are the same snapshots RecalculateLayout takes. Here they are refreshed because RecalculateLayout may
			// have been skipped.
			lmtde = lmtkp;
			lmtdf = lmtkr;
			#region Draw image layers

			if (m_viewXY.m_listImageLayers != null && _featureNumbers[1] > 0)
			{
				RenderImageLayers(ImageLayerRenderingOrder.AfterAxisGrid);
			}

			#endregion

			for (int l2 = 0; l2 < xAxisCount; l2++)
			{
				AxisX xAxis = m_viewXY.m_listXAxes[l2];
				bool bScrollingAxis = xAxis.m_enumScrollMode == XAxisScrollMode.Sweeping;
				// anyXAxisScrollEnabled is true for any scroll mode other than Off and is used
				// when relocating series titles.
				anyXAxisScrollEnabled |= xAxis.m_enumScrollMode != XAxisScrollMode.Off;
				// First RenderPages pass, with the last argument false; a second pass with true
				// runs after the titles and zoom rectangles.
				RenderPages(recalculateRectangleDataProjections, noScrollingAxis, l2, xAxis, bScrollingAxis, false);
				// Draws static grid lines that are not marked to go behind, for any X axis whose
				// triggering major options are visible.
				if (xAxis.m_triggering != null && xAxis.m_triggering.m_staticXGridMajorOptions != null && xAxis.m_triggering.m_staticXGridMajorOptions.m_bVisible)
				{
					if (xAxis.m_triggering.m_staticXGridMinorOptions.m_bVisible && !xAxis.m_triggering.m_staticXGridMinorOptions.m_bBehind)
					{
						DrawStaticXGridMinor(xAxis);
					}
					if (!xAxis.m_triggering.m_staticXGridMajorOptions.m_bBehind)
					{
						DrawStaticXGridMajor(xAxis);
					}
				}
			}
			m_viewXY.DrawMarginEdge();
			if (m_viewXY.m_axisLayout.m_gridVisibilityOrder == GridVisibilityOrder.FrontOfSeries)
			{
				if (noScrollingAxis)
					RenderXGrids(xAxisCount);
				RenderYAxes(false, true, true);
			}
			// Axes are drawn after the series and grids so they appear on top.
			RenderXAxes(true);
			RenderYAxes(true, false, true);

			m_rd.SetClipRect(RectangleRD.Empty);

			RestoreYAxisProperties();
			if (m_viewXY.m_listXAxes != null)
			{
				foreach (AxisX a in m_viewXY.m_listXAxes)
				{
					// navbp is cleared on every X axis once the main drawing is done.
					a.navbp = false;
				}
			}
			RectangleRD fullBounds = m_rd.GetClipRect();
			m_rd.SetClipRect(fullBounds);
			if (_featureNumbers[1] > 0)
			{
				DrawSeriesTitles();
				RelocateSeriesTitles(anyXAxisScrollEnabled);
			}

			// Zoom and zoom-out rectangles are drawn only in the anabk state; the fill is skipped
			// when its style is zero, and the draw data in anabd (and anabe for zoom-out) is drawn
			// either way.
			if (m_viewXY.anabi == ElvaRo.WinForms.Charting.Views.View2D.trkou.anabk)
			{
				if (m_viewXY.m_rctZoomRectangle != RectangleRD.Empty)
				{
					if (m_viewXY.m_zoomPanOptions.m_zoomRectFill.m_enumStyle != 0)
					{
						ibivn(m_viewXY.m_rctZoomRectangle, m_viewXY.m_zoomPanOptions.m_zoomRectFill, true, m_viewXY.natrb, false, false);
					}
					m_rd.DrawWithDrawData(m_viewXY.anabd);
				}
				// The zoom-out rectangle is shown only when right-to-left zoom action is not Off.
				if (m_viewXY.m_rctCanvasSelectRect != RectangleRD.Empty && m_viewXY.m_zoomPanOptions.m_rightToLeftZoomAction != RightToLeftZoomActionXY.Off)
				{
					if (m_viewXY.m_zoomPanOptions.m_zoomOutRectFill.m_enumStyle != 0)
					{
						ibivn(m_viewXY.m_rctCanvasSelectRect, m_viewXY.m_zoomPanOptions.m_zoomOutRectFill, true, m_viewXY.natrb, false, false);
					}
					m_rd.DrawWithDrawData(m_viewXY.anabd);
					m_rd.DrawWithDrawData(m_viewXY.anabe);
				}
			}
			// Writes back the graph rectangle saved before drawing began.
			m_viewXY.natrb = bounds;
			if (m_rd != null && m_rd.IsValidDevice() && m_viewXY != null && m_viewXY.m_listYAxes != null && m_viewXY.m_listXAxes != null && m_viewXY.m_map != null && m_viewXY.m_map.natwa != null && m_viewXY.m_map.natwb != null && m_viewXY.m_map.naupq != null)
			{
				lmtjv = false;
				m_viewXY.m_map.naupz = false;
			}
			m_viewXY.natqy = m_viewXY.GetGraphSegmentInfo();
			if (m_viewXY.m_listXAxes != null)
			{
				for (int l2 = 0; l2 < xAxisCount; l2++)
				{
					AxisX xAxis = m_viewXY.m_listXAxes[l2];
					// Second RenderPages pass over every X axis, with the last argument true.
					RenderPages(recalculateRectangleDataProjections, noScrollingAxis, l2, xAxis, xAxis.m_enumScrollMode == XAxisScrollMode.Sweeping, true);
				}
			}
			if (_featureNumbers[1] > 0)
			{
				ibiqt(false);
			}
			// The data cursor is drawn at the position held in lmtfd, only when the device is
			// valid, the cursor is visible and lmtjb is set.
			if (m_rd != null && m_rd.IsValidDevice() && m_viewXY != null && m_viewXY.m_dataCursor != null && m_viewXY.m_dataCursor.m_bVisible && lmtjb)
			{
				ElvaRo.RenderingDefinitions.PointFloat mousePosition = new ElvaRo.RenderingDefinitions.PointFloat((float)lmtfd.X, (float)lmtfd.Y);
				m_viewXY.m_dataCursor.ChangeParentChartNode(m_viewXY);
				RenderDataCursor(m_viewXY.m_dataCursor, mousePosition, true);
			}
			RenderCustomMessage(m_viewXY);
			// The statements below clear per-frame flags and take snapshots that
			// PrepareAxesAndCheckLayout compares with on the next frame.
			m_viewXY.m_bResizing = false;
			m_viewXY.ProcessMarginsChanged();
			lmtbx = false;
			if (m_viewXY.m_listXAxes != null)
			{
				foreach (AxisX axisX in m_viewXY.m_listXAxes)
				{
					axisX.nnmds();
					axisX.natsc = false;
				}
			}
			if (m_viewXY.m_listYAxes != null)
			{
				foreach (AxisY axisY in m_viewXY.m_listYAxes)
				{
					axisY.nnmds();
					axisY.natsc = false;
				}
			}
			m_viewXY.natqo = false;
			m_viewXY.natqp = false;
			// natrz and natry become the baseline that PrepareAxesAndCheckLayout compares natrx
			// and natrw against while the data cursor is visible.
			m_viewXY.natrz = m_viewXY.natrx;
			m_viewXY.natry = m_viewXY.natrw;
			if (axisLayout != null)
			{
				// Stored as natoy and read back as wasAutoAdjusted next frame, so a toggle of auto
				// margins triggers one recalculation and then compares equal.
				axisLayout.natoy = bAutoAdjustMargins;
			}
		}

		/// <summary>
		/// For each axis, computes its gap if it has no nauya or a negative nauyw, clears navdt,
		/// then picks the label format from the height of its graph segment.
		/// </summary>
		private void UpdateYAxisFormats(AxisYList axes, AxisLayout axisLayout)
		{
			foreach (AxisY axisY in axes)
			{
				float height = 0f;
				float top = 0f;
				if (axisY.nauya == null || axisY.nauyw < 0f)
				{
					axisY.CalculateAxisGap(true);
				}
				axisY.navdt = false;
				axisY.GetGraphSegmentTopAndHeight(out top, out height);
				axisY.CalculateSelectedFormat(height);
			}
		}

		/// <summary>
		/// Lays out legend boxes, then counts visible axes and series and compares them with values
		/// stored on the view; recalculate is only ORed or set to true, never cleared, so a
		/// caller's true is kept. Y axis placement is backed up here and RenderViewXY restores it
		/// before returning.
		/// </summary>
		private void PrepareAxesAndCheckLayout(ref bool anyLogarithmic, ref bool recalculate, int previousXAxisCount, int previousYAxisCount, int maxYAxisCount, bool legendBoxFlag, out YAxesLayout yAxesLayout, out AxisLayout axisLayout, out bool autoAdjustMargins, out bool wasAutoAdjusted)
		{
			for (int i = 0; i < m_viewXY.m_listLegendBoxes.Count; i++)
			{
				LegendBoxXY obj = m_viewXY.m_listLegendBoxes[i];
				LayoutLegendBox(obj, m_viewXY, maxYAxisCount, i, legendBoxFlag);
			}
			// Reset before counting; RenderViewXY captured the old value before this call.
			lmtlb = 0;
			// natqo set by other code forces a recalculation.
			recalculate |= m_viewXY.natqo;
			axisLayout = m_viewXY.m_axisLayout;
			// Layered is used when the view has no axis layout.
			yAxesLayout = YAxesLayout.Layered;
			if (axisLayout != null)
			{
				yAxesLayout = axisLayout.m_YAxesLayout;
			}
			if (m_viewXY.m_listXAxes != null)
			{
				foreach (AxisX axisX in m_viewXY.m_listXAxes)
				{
					if (axisX != null)
					{
						axisX.ChangeParentChartNode(m_viewXY);
					}
					if (axisX.m_bVisible)
					{
						anyLogarithmic |= axisX.m_scaleType == ScaleType.Logarithmic;
						lmtlb++;
					}
					if (axisX.navcc != null)
					{
						// Scale breaks from the previous frame are disposed before new ones are
						// computed over the full double range.
						ExtensionsClass.DisposeAllAndClear(axisX.navcc);
					}
					double value;
					axisX.navcc = axisX.GetExtraScaleBreaks(double.MinValue, double.MaxValue, out value, out value, true);
					if (axisX.m_listLabelWidths != null)
					{
						axisX.m_listLabelWidths.Clear();
					}
					if (axisX.navcf != null)
					{
						axisX.navcf.Clear();
					}
					recalculate |= axisX.nnmdr();
				}
				if (lmtlb != previousXAxisCount)
				{
					m_viewXY.natqp = true;
				}
			}
			lmtlh = 0;
			lmtlf.Clear();
			if (m_viewXY.m_listYAxes != null)
			{
				foreach (AxisY axisY in m_viewXY.m_listYAxes)
				{
					if (axisY == null)
					{
						continue;
					}
					axisY.ChangeParentChartNode(m_viewXY);
					if (!axisY.m_bVisible)
					{
						continue;
					}
					lmtlf.Add(axisY);
					anyLogarithmic |= (axisY.m_scaleType == ScaleType.Logarithmic);
					lmtlh++;
					// A visible Y axis with no nauya is treated as changed as well.
					recalculate |= (axisY.nnmdr() || (axisY.m_bVisible && axisY.nauya == null));
					// Restored by RestoreYAxisProperties on every exit of RenderViewXY that
					// follows this call.
					axisY.BackupPlacementParameters();
				}
				Dictionary<int, List<int>>.KeyCollection layerKeys = null;
				SetYAxesSides(yAxesLayout, axisLayout, ref layerKeys);
				if (lmtlh != previousYAxisCount)
				{
					m_viewXY.natqp = true;
				}
			}
			// Any logarithmic visible axis switches the aspect ratio off.
			if (anyLogarithmic && m_viewXY.m_zoomPanOptions != null && m_viewXY.m_zoomPanOptions.m_aspectRatio != null && m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio != 0)
			{
				m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio = ViewAspectRatio.Off;
			}
			int visibleSeriesCount = 0;
			var seriesList = m_viewXY.GetAll2DSeries();
			int seriesCount = seriesList.Count;
			foreach (SeriesBaseXY series in seriesList)
			{
				if (series.m_bVisible)
				{
					visibleSeriesCount++;
				}
				if (series is PointLineSeriesBase)
				{
					PointLineSeriesBase obj2 = series as PointLineSeriesBase;
					obj2.nauik = ((obj2.m_listSeriesEventMarkers != null) ? obj2.m_listSeriesEventMarkers.Count : 0);
				}
			}
			// seriesChanged is true if the total or visible series count differs from last frame;
			// for example 3 series with 2 visible, then 3 with 3 visible, counts as changed.
			bool seriesChanged = m_viewXY.natpy != seriesCount || m_viewXY.m_iCountVisibleSeries != visibleSeriesCount;
			m_viewXY.natpy = seriesCount;
			m_viewXY.m_iCountVisibleSeries = visibleSeriesCount;
			// With equal length the lists are compared item by item, so a reorder also counts as a
			// change.
			if (m_viewXY.natrf != null && m_viewXY.natrf.Count == seriesList.Count)
			{
				for (int i = 0; i < m_viewXY.natrf.Count; i++)
				{
					if (m_viewXY.natrf[i] != seriesList[i])
					{
						seriesChanged = true;
						break;
					}
				}
			}
			// The list from this frame is kept for the comparison on the next frame.
			m_viewXY.natrf = seriesList;
			if (m_viewXY.m_enumFreeDrawDataTypeTarget.HasFlag(ElvaRo.Common.InternalEnums.FreeDrawDataTypeTarget.LegendBoxIcon) || seriesChanged)
			{
				m_viewXY.PendingFreeLegendBoxIconData();
			}
			m_viewXY.natpz = ((m_viewXY.m_listAnnotations == null) ? 0 : m_viewXY.m_listAnnotations.Count);
			m_viewXY.natrl = ((m_viewXY.m_listCursors == null) ? 0 : m_viewXY.m_listCursors.Count);
			m_viewXY.natrk = ((m_viewXY.m_listChartEventMarkers == null) ? 0 : m_viewXY.m_listChartEventMarkers.Count);

			// A negative title width means it has not been measured; a title dragged by the user
			// is not measured again here.
			if (m_title != null && m_title.m_bVisible && !m_title.m_bDraggedByUser && m_title.natzw.Width < 0f)
			{
				m_title.natzw = AxisBase.CalculateSizeOfString(m_title.m_strTitleText, m_title.m_font, m_title.m_dAngle, lmtgt);
			}
			bool axesCountChanged = false;
			int yAxisCount = ((m_viewXY.m_listYAxes == null) ? 0 : m_viewXY.m_listYAxes.Count);
			// Changes in the total axis counts, an X axis added, or a change in data cursor
			// visibility free all draw data and force recalculation.
			if (m_viewXY.natrg != yAxisCount)
			{
				m_viewXY.natrg = yAxisCount;
				axesCountChanged = true;
				recalculate = true;
			}
			int xAxisCount = ((m_viewXY.m_listXAxes == null) ? 0 : m_viewXY.m_listXAxes.Count);
			if (m_viewXY.natrh != xAxisCount)
			{
				m_viewXY.natrh = xAxisCount;
				axesCountChanged = true;
				recalculate = true;
			}
			if (m_viewXY.AxisXlistItemAdded())
			{
				axesCountChanged = true;
				recalculate = true;
			}
			if (m_viewXY.natsa != m_viewXY.m_dataCursor.m_bVisible)
			{
				m_viewXY.natsa = m_viewXY.m_dataCursor.m_bVisible;
				axesCountChanged = true;
				recalculate = true;
			}
			if (axesCountChanged)
			{
				FreeAllDrawData(false);
			}
			PrepareXAxesForPixelPlacement();
			autoAdjustMargins = false;
			wasAutoAdjusted = false;
			if (axisLayout != null)
			{
				axisLayout.ChangeParentChartNode(m_viewXY);
				autoAdjustMargins = axisLayout.m_bAutoAdjustMargins;
				wasAutoAdjusted = axisLayout.natoy;
			}
			// Also recalculates when the visible axis counts or the auto-margin setting differ
			// from the previous frame.
			recalculate = recalculate || (previousXAxisCount != lmtlb || previousYAxisCount != lmtlh || wasAutoAdjusted != autoAdjustMargins);
			if (m_viewXY.m_dataCursor.m_bVisible)
			{
				// While the data cursor is visible, recalculates if natrx or natrw grew beyond the
				// snapshots from the last frame, or if the bottom or left margin is below the
				// snapshot.
				recalculate = recalculate || (m_viewXY.natrz < m_viewXY.natrx || m_viewXY.natry < m_viewXY.natrw || m_viewXY.m_iMarginBottom < m_viewXY.natry || m_viewXY.m_iMarginLeft < m_viewXY.natrz);
			}
		}

		/// <summary>
		/// Rebuilds the layout: margins are reset to the configured values, the axis rectangles are
		/// built, the Y axis segments are checked, the automatic margins are computed, and the
		/// rectangles are built again with the new graph height before X axes are placed.
		/// </summary>
		private void RecalculateLayout(int previousXAxisCount, int previousYAxisCount, YAxesLayout yAxesLayout, AxisLayout axisLayout, bool autoAdjustMargins, bool marginOption)
		{
			int previousMarginLeft = m_viewXY.m_iMarginLeft;
			int previousMarginRight = m_viewXY.m_iMarginRight;
			int previousMarginTop = m_viewXY.m_iMarginTop;
			int previousMarginBottom = m_viewXY.m_iMarginBottom;
			// The effective margins are reset to the configured ones before the auto layout
			// recomputes them. The old values are passed to CalculateAutomaticMarginsForViewXY.
			m_viewXY.m_iMarginLeft = m_viewXY.m_margins.Left;
			m_viewXY.m_iMarginRight = m_viewXY.m_margins.Right;
			m_viewXY.m_iMarginTop = m_viewXY.m_margins.Top;
			m_viewXY.m_iMarginBottom = m_viewXY.m_margins.Bottom;
			lmtde = lmtkp;
			lmtdf = lmtkr;
			if (0 < m_viewXY.XAxes.Count)
			{
				// The first X axis gets a label format before each build step and a final one
				// after placement.
				m_viewXY.XAxes[0].UpdateLabelFormat(global::gtbbp.ljpln(84505));
			}
			m_viewXY.StartBuildingRectAnglesYOffsetsScaleFactors(ibitf(), lmtgt, true);
			if (0 < m_viewXY.XAxes.Count)
			{
				m_viewXY.XAxes[0].UpdateLabelFormat(global::gtbbp.ljpln(84598));
			}
			m_viewXY.StartBuildingRectAnglesYOffsetsScaleFactorsY(lmtgt);
			m_viewXY.natqy = m_viewXY.GetGraphSegmentInfo();
			int invalidSegmentIndex = m_viewXY.FindLastUnsegmentedYAxis();
			// A non-negative index names a Y axis without a valid segment, and the layout is
			// aborted with a ChartException carrying that index.
			if (invalidSegmentIndex >= 0)
			{
				throw new ChartException(this, MessageType.InvalidSegmentForYAxis, global::gtbbp.ljpln(84590) + invalidSegmentIndex.ToString(), false);
			}
			m_viewXY.natqy = m_viewXY.GetGraphSegmentInfo();
			ibitf();
			CalculateAutomaticMarginsForViewXY(previousXAxisCount, previousYAxisCount, previousMarginLeft, previousMarginRight, previousMarginTop, previousMarginBottom, marginOption);
			// Y axes are sized twice. The second pass uses the height after CalculateAutomaticMarginsForViewXY changed the
			// margins.
			int graphHeight = ibitf();
			m_viewXY.StartBuildingRectAnglesYOffsetsScaleFactors(graphHeight, lmtgt, true);
			// X axes are placed using the layout gap and placement mode, with lmtkq and lmtcs
			// minus lmtks as bounds.
			SetXAxesPositions((float)m_viewXY.m_axisLayout.m_dAutoAdjustAxisGap, m_viewXY.m_axisLayout.m_XAxisAutoPlacement, lmtkq, lmtcs - lmtks);
			if (0 < m_viewXY.XAxes.Count)
			{
				m_viewXY.XAxes[0].UpdateLabelFormat(global::gtbbp.ljpln(84569));
			}
		}

		/// <summary>
		/// Graph segment height without X-axes height.
		/// </summary>
		internal int ibitf()
		{
			// For example lmtct 600, lmtkp 40 and lmtkr 30 give 530.
			return lmtct - lmtkp - lmtkr;
		}

		#endregion

		#region Image Layer Render
		private void RenderImageLayers(ImageLayerRenderingOrder renderingOrder)
		{
			if (m_viewXY.m_listImageLayers != null)
			{
				// With m_bApplyZIndex the layers are sorted by ZIndex; OrderBy is stable, so
				// layers with equal ZIndex keep their list order.
				List<ImageLayer> ilayers = m_viewXY.m_bApplyZIndex ? m_viewXY.m_listImageLayers.OrderBy(i => i.m_iZIndex).ToList() : m_viewXY.m_listImageLayers;
				foreach (ImageLayer imgLayer in ilayers)
				{
					// Null layers, invisible layers and layers meant for the other pass are
					// skipped.
					if (imgLayer == null || !imgLayer.m_bVisible || imgLayer.m_renderingOrder != renderingOrder)
					{
						continue;
					}
					RenderImageLayer(imgLayer);
				}
			}
		}
		private void RenderImageLayer(ImageLayer imageLayer)
		{
			// rssno runs without clipping; rssnp runs clipped to the graph rectangle, and the clip
			// is cleared afterwards.
			imageLayer.rssno(m_rd);
			m_rd.SetClipRect(m_viewXY.natrc);
			imageLayer.rssnp(m_rd);
			m_rd.SetClipRect(RectangleRD.Empty);
		}
		#endregion

		#region Static X grids
		// DrawStaticXGridMinor/DrawStaticXGridMajor: the triggering static X grids, minor and major
		// (DrawStaticXGridMinor/DrawStaticXGridMajor). The cached draw data is Triggering's
		// m_filledXGridMinor/Major, the grid points go through GenerateDashedGridLinesData, the visible ranges
		// are navbq.yxkhn, lmtct the client width.
		private void DrawStaticXGridMinor(AxisX axisX)
		{
			if (axisX.m_triggering.m_filledXGridMinor == null)
			{
				// Line count is major divisions times minor divisions plus one; for example 4 and
				// 5 give 21 lines, and a zero count in either gives 1, which returns without
				// drawing.
				int minorDivs = (int)(axisX.m_triggering.m_staticXGridMajorOptions.m_uiDivCount * axisX.m_triggering.m_staticXGridMinorOptions.m_uiDivCount) + 1;
				if (minorDivs < 2)
				{
					return;
				}
				// Each line uses two points with the same X, so 21 lines take 42 points.
				int pointCount = minorDivs * 2;
				ElvaRo.RenderingDefinitions.PointFloat[] points = new ElvaRo.RenderingDefinitions.PointFloat[pointCount];
				float iXPos = m_viewXY.m_iMarginLeft;
				float xCoordUn;
				// For example lmtct 1000 and both margins 50 give 900 / 20 = 45, so lines fall at
				// 50, 95, 140 and so on up to 950.
				float stepWidth = (float)(lmtct - m_viewXY.m_iMarginRight - m_viewXY.m_iMarginLeft) / (float)(minorDivs - 1);
				for (int i = 0; i < pointCount; i += 2)
				{
					xCoordUn = iXPos + i * stepWidth / 2f;
					points[i].X = xCoordUn;
					points[i + 1].X = xCoordUn;
				}
				m_rd.MakeLineDrawData(ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref axisX.m_triggering.m_filledXGridMinor,
					GenerateDashedGridLinesData(points, true, axisX.m_triggering.m_staticXGridMinorOptions),
					true, 1.0f, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None,
					axisX.m_triggering.m_staticXGridMinorOptions.m_color.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false);
			}
			bool applyStencil = false;
			// Each visible range rectangle is written to the stencil before the minor grid is
			// drawn, and the stencil is disabled after drawing.
			if (axisX.navbq.yxkhn != null && 0 < axisX.navbq.yxkhn.Count)
			{
				applyStencil = true;
				foreach (Lcal range in axisX.navbq.yxkhn)
				{
					ElvaRo.RenderingEngine.DrawData ddStencilMask = m_rd.MakeRectangleRotatedDrawData(range.m_rectBounds, 0, ColorRD.White);
					m_rd.DrawDataAsStencil(ddStencilMask);
					ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref ddStencilMask);
				}
			}
			m_rd.DrawWithDrawData(axisX.m_triggering.m_filledXGridMinor);
			if (applyStencil)
			{
				m_rd.DisableStencil();
			}
		}

		private void DrawStaticXGridMajor(AxisX axisX)
		{
			if (axisX.m_triggering.m_filledXGridMajor == null)
			{
				// For example a major count of 4 gives 5 lines; with lmtct 1000 and margins 50 the
				// step is 900 / 4 = 225, giving 50, 275, 500, 725 and 950.
				int majorDivs = (int)axisX.m_triggering.m_staticXGridMajorOptions.m_uiDivCount + 1;
				if (majorDivs < 2)
				{
					return;
				}
				int pointCount = majorDivs * 2;
				ElvaRo.RenderingDefinitions.PointFloat[] points = new ElvaRo.RenderingDefinitions.PointFloat[pointCount];
				float iXPos = m_viewXY.m_iMarginLeft;
				float xCoordUn;
				float stepWidth = (float)(lmtct - m_viewXY.m_iMarginRight - m_viewXY.m_iMarginLeft) / (float)(majorDivs - 1);
				for (int i = 0; i < pointCount; i += 2)
				{
					xCoordUn = iXPos + i * stepWidth / 2f;
					points[i].X = xCoordUn;
					points[i + 1].X = xCoordUn;
				}
				m_rd.MakeLineDrawData(ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref axisX.m_triggering.m_filledXGridMajor,
					GenerateDashedGridLinesData(points, true, axisX.m_triggering.m_staticXGridMajorOptions),
					true, 1.0f, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None,
					axisX.m_triggering.m_staticXGridMajorOptions.m_color.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false);
			}
			// Unlike the minor grid, the major grid is drawn without a stencil mask.
			m_rd.DrawWithDrawData(axisX.m_triggering.m_filledXGridMajor);
		}
		#endregion
	}
}
