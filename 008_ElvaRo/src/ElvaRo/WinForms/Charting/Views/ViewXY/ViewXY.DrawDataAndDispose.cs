/*
 * Fits the view's axes to the data, looks up Y axes by segment and series by axis, releases cached
 * draw data at several levels, lines up legend boxes vertically, disposes the view and rebuilds
 * runtime fields after deserialization. ZoomToFit fits the map, or each axis freely, or one X/Y
 * pair under an aspect ratio, between m_Chart.ibigs() and m_Chart.ibigt(true).
 * FreeDrawData(reason) stores the reason in m_rrLast before calling FreeDrawData(), which reads it
 * to choose forced invalidation and passes it to annotations and the data cursor. Several freeing
 * paths set m_Chart.lmtjv and m_autoLabelLocator.m_bRecalculate after dropping data.
 */
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.DataCursor;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.WinForms.Charting.SeriesXY;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using ElvaRo.Common.InternalEnums;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
	/// <summary>
	/// XY graph view. Allows super-fast data visualization in XY graph.
	/// </summary>
	public partial class ViewXY : View2D
	{
		#region Public Members		

		/// <summary>
		/// View autoscale. Fits all axes so that all series data is shown.
		/// </summary>
		[
		Description("View autoscale. Fits all axes so that all series data is shown."),
		]
		public void ZoomToFit()
		{
			// Returns before ibigs, so nothing is bracketed without a chart; every later exit,
			// including the early return for bad aspect axis indexes, reaches ibigt(true).
			if (m_Chart == null) return;

			m_Chart.ibigs();

			// Series draw data is dropped without forcing before the axis ranges change, and natqo
			// is raised alongside.
			InvalidateDrawData(false);
			natqo = true;

			// Map fits differently than other views
			if (m_map != null && m_map.m_mapType != Map.MapType.Off)
			{
				// The four map margins are read in left, right, bottom, top order but passed to
				// Fit as left, bottom, right, top.
				double dMarginLongtLeft = m_map.naupv;
				double dMarginLongtRight = m_map.naupw;
				double dMarginLatBottom = m_map.naupx;
				double dMarginLatTop = m_map.naupy;

				m_map.m_bZoomOut = true;
				m_map.Fit(dMarginLongtLeft, dMarginLatBottom, dMarginLongtRight, dMarginLatTop);
			}
			else if (m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off)
			{
				// Fit X.
				if (m_listXAxes != null)
				{
					foreach (AxisX axis in m_listXAxes)
					{

						// An axis with no parent is attached to this view first, so its fit runs
						// with a parent set.
						if (axis.m_Parent == null) axis.ChangeParentChartNode(this);

						// Here X axes are fitted with false as the second argument; the
						// aspect-ratio branch below passes true for its single X axis.
						axis.Fit(out _, false);
					}
				}
				// Fit Y.
				if (m_listYAxes != null)
				{
					foreach (AxisY axis in m_listYAxes)
					{
						// Each Y axis is fitted with a view data height of 0, the configured pixel
						// margin and auto-invert off; only the log-fit zero handling comes from
						// the options.
						double dViewDataHeight = 0;

						bool bAutoInvert = false;
						bool bIgnoreZerosInLogFit = m_zoomPanOptions.m_bIgnoreZerosInLogFit;

						if (axis.m_Parent == null) axis.ChangeParentChartNode(this);
						axis.FittingXaxis(true, dViewDataHeight, m_zoomPanOptions.m_iViewFitYMarginPixels, out _, bAutoInvert, bIgnoreZerosInLogFit, false, 0, 0);

					}
				}
			}
			else
			{
				AspectRatioOptions aspect = m_zoomPanOptions.m_aspectRatio;
				// Both indexes must lie inside their axis lists, with a missing list counted as 0
				// axes; otherwise the aspect fit is skipped and the chart still gets ibigt(true)
				// before returning.
				if (aspect.m_iXAxisIndex < 0 || (m_listXAxes != null ? m_listXAxes.Count : 0) <= aspect.m_iXAxisIndex || aspect.m_iYAxisIndex < 0 || (m_listYAxes != null ? m_listYAxes.Count : 0) <= aspect.m_iYAxisIndex)
				{
					m_Chart.ibigt(true);
					return;
				}

				AxisX axisX = m_listXAxes != null ? m_listXAxes[aspect.m_iXAxisIndex] : null;
				AxisY axisY = m_listYAxes != null ? m_listYAxes[aspect.m_iYAxisIndex] : null;

				double dViewDataHeight = 0;

				bool bIgnoreZerosInLogFit = m_zoomPanOptions.m_bIgnoreZerosInLogFit;

				// Both axes are fitted first, then their ranges are widened to match the required
				// ratio around each axis midpoint.
				axisX.Fit(out _, true);
				axisY.FittingXaxis(true, dViewDataHeight, m_zoomPanOptions.m_iViewFitYMarginPixels, out _, true, bIgnoreZerosInLogFit, false, 0, 0);

				double dMid = (axisY.m_dMaximum + axisY.m_dMinimum) / 2;
				// The ratio is plot width over plot height in pixels, chart size minus the view
				// margins; for example 800 wide and 400 high gives 2.
				double dAspectRatioWH = (m_Chart.lmtct - m_iMarginLeft - m_iMarginRight) / (double)(m_Chart.lmtcs - m_iMarginTop - m_iMarginBottom);
				ViewAspectRatio aspectRatio = aspect.m_aspectRatio;
				switch (aspectRatio)
				{
					case ViewAspectRatio.Manual:
						// Manual mode scales the pixel ratio by the user factor, so factor 1 keeps
						// the plain pixel ratio.
						dAspectRatioWH = aspect.m_dManualAspectRatioWH * dAspectRatioWH;
						break;

					case ViewAspectRatio.AutoLatitude:
						// AutoLatitude hands the ratio and the Y midpoint (dMid) to Map.sqrzc and
						// uses what it returns.
						dAspectRatioWH = Map.sqrzc(dAspectRatioWH, dMid);
						break;
				}

				double dWX = axisX.m_dMaximum - axisX.m_dMinimum;
				double dWY = axisY.m_dMaximum - axisY.m_dMinimum;
				double dMidX = (axisX.m_dMaximum + axisX.m_dMinimum) / 2;

				// The zoomed widths start as the fitted widths, and the first widening step grows
				// one of them to match the ratio. Example ratio 2, dWX 10, dWY 10 gives dWXZ 20,
				// dWYZ 10; ratio 0.5, dWX 10, dWY 30 gives dWYZ 20, which is below 30, so dWYZ
				// becomes 30 and dWXZ 15.
				double dWXZ = dWX;
				double dWYZ = dWY;
				if (dAspectRatioWH < 1.0)
				{
					dWYZ = dWX / dAspectRatioWH;
				}
				else
				{
					dWXZ = dWY * dAspectRatioWH;
				}
				// These two checks keep either range from shrinking below its fitted width while
				// holding the ratio.
				if (dWYZ < dWY)
				{
					dWYZ = dWY;
					dWXZ = dWYZ * dAspectRatioWH;
				}
				if (dWXZ < dWX)
				{
					dWXZ = dWX;
					dWYZ = dWXZ / dAspectRatioWH;
				}

				// Both axes keep their fitted midpoint. The minimum is written to the field and
				// the maximum through the property.
				axisX.m_dMinimum = dMidX - dWXZ / 2;
				axisX.Maximum = dMidX + dWXZ / 2;

				axisY.m_dMinimum = dMid - dWYZ / 2;
				axisY.Maximum = dMid + dWYZ / 2;
			}

			// Global series titles are added only after all axes have their final ranges.
			if(m_autoLabelLocator != null) m_autoLabelLocator.AddGlobalSeriesTitles();
			m_Chart.ibigt(true);
		}

		/// <summary>
		/// Gets list of Y-axes in given graph segment.
		/// </summary>
		/// <param name="segmentIndex"> Index of graph segment.</param>
		/// <returns>List of axes.</returns>
		public IList<AxisY> GetYAxesInSegment(int segmentIndex)
		{
			// Without a layout object or with Layered layout, the view's own Y-axis list is
			// returned, the same instance and not a copy.
			if (m_axisLayout == null) return m_listYAxes;
			// No segmentation.
			if (m_axisLayout.m_YAxesLayout == YAxesLayout.Layered) return m_listYAxes;
			if (m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked)
			{
				// Stacked layout maps segment i to the i-th Y axis: with three axes, index 1 gives
				// [axis 1] and index 3 or -1 gives an empty list.
				List<AxisY> axes = new List<AxisY>();

				if (segmentIndex >= 0)
					if (segmentIndex < (m_listYAxes != null ? m_listYAxes.Count : 0))
						axes.Add(m_listYAxes[segmentIndex]);

				return axes;
			}
			// Uses manually defined axis layout segmentation.
			if (m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
			{
				// Segmented layout collects every axis whose m_iSegmentIndex equals the index; a
				// negative index matches none.
				List<AxisY> axes = new List<AxisY>();
				if (m_listYAxes != null)
				{
					foreach (AxisY axis in m_listYAxes)
					{
						if (segmentIndex >= 0 && axis.m_iSegmentIndex == segmentIndex)
						{
							axes.Add(axis);
						}
					}
				}
				return axes;
			}

			// Any other layout value yields null rather than an empty list.
			return null;
		}

		#endregion

		/// <summary>
		/// Gets the persistent series rendering layers.
		/// </summary>
		/// <returns></returns>
		public List<PersistentSeriesRenderingLayerBase> GetPersistentSeriesRenderingLayers()
		{
			// Returns the view's own layer list, the one whose textures FreeDrawData(reason)
			// disposes and whose items Dispose disposes.
			return natre;
		}

		/// <summary>
		/// Both axis types get the same call; an axis that is neither AxisX nor AxisY is left
		/// untouched.
		/// </summary>
		internal void FreeDrawData(AxisBase axis)
		{
			if (axis is AxisY)
			{
				axis.FreeDrawData();
			}
			else if (axis is AxisX)
			{
				axis.FreeDrawData();
			}
		}

		/// <summary>
		/// Y-axis draw data is kept while natri is set; X-axis draw data is always freed.
		/// </summary>
		internal override void ClearAllPersistencyAreas()
		{
			// Y-axes
			if (!natri && m_listYAxes != null)
			{
				foreach (AxisY axis in m_listYAxes)
				{
					axis.FreeDrawData();
				}
			}
			// X-axes
			if (m_listXAxes != null)
			{
				foreach (AxisX axis in m_listXAxes)
				{
					axis.FreeDrawData();
				}
			}

			// The chart flag is set only when m_Chart.IsValid() holds.
			if (m_Chart.IsValid())
			{
				m_Chart.lmtjv = true;
			}
		}

		internal void FreeDrawData(FreeDrawDataReason reason)
		{
			// m_rrLast must be stored before FreeDrawData(), which reads it to decide forced
			// invalidation and passes it to annotations and the data cursor.
			m_rrLast = reason;
			FreeDrawData();
			if (m_Chart != null && m_Chart.m_rd is ElvaRo.RenderingEngine.RenderingEngineBase &&
				natre != null)
			{
				ElvaRo.RenderingEngine.RenderingEngineBase engine = (m_Chart.m_rd as ElvaRo.RenderingEngine.RenderingEngineBase);
				foreach (PersistentSeriesRenderingLayerBase layer in natre)
				{
					// Each layer's natpx texture is released on any reason, while m_texture is
					// released only when the engine changed. Setting the id to -1 marks it
					// released, so a second call skips it.
					if (layer.natpx >= 0)
					{
						engine.DisposeTexture(layer.natpx);
						layer.natpx = -1;
					}
					if (reason == FreeDrawDataReason.EngineChanged && layer.m_texture >= 0)
					{
						engine.DisposeTexture(layer.m_texture);
						layer.m_texture = -1;
					}
				}
			}
		}

		/// <summary>
		/// Order: bar data first, then all 2D series (forced when the engine changed), annotations,
		/// legends, zoom/pan objects, line-cursor graphics, the data cursor and its state, then the
		/// base class.
		/// </summary>
		internal override void FreeDrawData()
		{
			FreeDrawDataBarViewPortionsX();

			InvalidateDrawData(m_rrLast == FreeDrawDataReason.EngineChanged);
			ClearDrawDataAnnotations(m_rrLast);

			if (m_listLegendBoxes != null)
			{
				foreach (LegendBoxXY legend in m_listLegendBoxes)
				{
					if (legend != null)
					{
						legend.FreeDrawData();
					}

				}
			}

			// Free zoom/pan draw data
			if (m_zoomPanOptions != null)
			{
				m_zoomPanOptions.RecreateObjects();
			}

			if (m_listCursors != null)
			{
				foreach (LineSeriesCursor cursor in m_listCursors)
				{
					if (cursor.m_persistentGraphics != null)
					{
						// The persistent graphics are nulled after disposal, so the null check
						// skips them on the next call.
						cursor.m_persistentGraphics.Dispose();
						cursor.m_persistentGraphics = null;
					}
				}
			}
			m_dataCursor?.FreeDrawData(m_rrLast);

			UpdateDataCursorState(m_rrLast == FreeDrawDataReason.EngineChanged);
			base.FreeDrawData();
		}

		/// <summary>
		/// Frees background drawing data.
		/// </summary>
		protected override void FreeZoomDrawData()
		{
			if (m_zoomPanOptions != null)
			{
				// The brushes of both zoom fills are disposed before the base class frees its zoom
				// data.
				if (m_zoomPanOptions.ZoomOutRectFill != null) m_zoomPanOptions.ZoomOutRectFill.DisposeBrushes();
				if (m_zoomPanOptions.ZoomRectFill != null) m_zoomPanOptions.ZoomRectFill.DisposeBrushes();
			}

			base.FreeZoomDrawData();
		}

		internal void FreeDrawDataBarViewPortionsX()
		{
			if (m_listBarSeries != null)
			{
				foreach (BarSeries series in m_listBarSeries)
				{
					// Bar series are freed without forcing; labels are then marked for
					// recalculation because bar changes can move them.
					series.FreeDrawData(false);
				}
			}
			// Update auto label locations after bar chart changes
			if (m_autoLabelLocator != null)
				m_autoLabelLocator.m_bRecalculate = true;

		}

		/// <summary>
		/// Passing true also disposes and nulls natqk, natql, natqm and natqn; false frees only
		/// series, titles and event-marker data.
		/// </summary>
		internal override void InvalidateDrawData(bool bForceInvalidate = false)
		{
			foreach (var series in GetAll2DSeries())
			{
				if (series != null)
				{
					series.FreeDrawData(bForceInvalidate);
				}
			}


			if (m_autoLabelLocator != null && m_autoLabelLocator.m_seriesTitleLocations != null)
			{
				m_autoLabelLocator.ClearGlobalSeriesTitles();
			}

			// Moused title items are disposed first and the lists cleared after, so neither list
			// keeps disposed items.
			if (m_listMousedXAxisTitles != null)
				foreach (var t in m_listMousedXAxisTitles)
					t.Dispose();
			if (m_listMousedYAxisTitles != null)
				foreach (var l in m_listMousedYAxisTitles)
					l.Dispose();
			if (m_listMousedXAxisTitles != null)
				m_listMousedXAxisTitles.Clear();
			if (m_listMousedYAxisTitles != null)
				m_listMousedYAxisTitles.Clear();

			if (m_Chart != null)
			{
				m_Chart.lmtjv = true;
			}

			if (m_autoLabelLocator != null)
				m_autoLabelLocator.m_bRecalculate = true;
         
			if (m_listChartEventMarkers != null)
			{
				foreach (ChartEventMarker marker in m_listChartEventMarkers)
				{
					marker.FreeDrawData(false);
				}
			}

			if (bForceInvalidate)
			{
				ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref natqk);
				ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref natql);
				ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref natqm);
				ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref natqn);
			}
		}

		/// <summary>
		/// Clears annotations drawdata.
		/// </summary>
		internal void ClearDrawDataAnnotations(FreeDrawDataReason reason)
		{
			// Each annotation gets the same reason the view received; a null list is skipped.
			if (m_listAnnotations != null)
			{
				foreach (AnnotationXY annotation in m_listAnnotations)
				{
					annotation.FreeDrawData(reason);
				}
			}
		}

		/// <summary>
		/// Needs m_listLegendBoxes to be non-null, since it is indexed without a check. Invisible,
		/// user-dragged and top/bottom-center legends are skipped in both passes.
		/// </summary>
		internal void FitLegendBoxToTop(int viewHeight)
		{
			int legendTopMost = 0;
			int legendBottomMost = 0;
			// Starts at int.MaxValue so the first right-side legend's MarginTop always becomes the
			// minimum.
			int legendRightBottomMargin = int.MaxValue;
			int legendRightTopMargin = 0;
			for (int index = 0; index < m_listLegendBoxes.Count; index++)
			{
				LegendBoxXY legend = m_listLegendBoxes[index];
				if (legend.m_bVisible && !legend.m_bDraggedByUser)
				{
					switch (legend.m_position)
					{
						case LegendBoxPosition.TopCenter:
						case LegendBoxPosition.BottomCenter:
							// not considered here
							continue;

						case LegendBoxPosition.TopLeft:
						case LegendBoxPosition.LeftCenter:
						case LegendBoxPosition.BottomLeft:
						case LegendBoxPosition.GraphLeftMarginCenter:
							// For left-side legends, legendTopMost takes the last one's MarginTop,
							// and legendBottomMost the largest MarginTop + MarginBottom.
							legendTopMost = legend.natnk.MarginTop;
							if (legendBottomMost < legend.natnk.MarginTop + legend.natnk.MarginBottom)
							{
								legendBottomMost = legend.natnk.MarginTop + legend.natnk.MarginBottom;
							}
							break;

						case LegendBoxPosition.TopRight:
						case LegendBoxPosition.RightCenter:
						case LegendBoxPosition.BottomRight:
							// For right-side legends, legendRightTopMargin takes the last one's
							// MarginTop + MarginBottom, and legendRightBottomMargin the smallest
							// MarginTop.
							legendRightTopMargin = legend.natnk.MarginTop + legend.natnk.MarginBottom;
							if (legend.natnk.MarginTop < legendRightBottomMargin)
							{
								legendRightBottomMargin = legend.natnk.MarginTop;
							}
							break;

						case LegendBoxPosition.GraphRightMarginCenter:
							// A legend centered in the right graph margin sets the upper bound to
							// viewHeight - 1 and lowers the minimum to that bound minus its
							// MarginBottom when smaller.
							legendRightTopMargin = viewHeight - 1;
							if (legendRightTopMargin - legend.natnk.MarginBottom < legendRightBottomMargin)
								legendRightBottomMargin = legendRightTopMargin - legend.natnk.MarginBottom;
							break;
					}
				}
			}

			// Midpoints of the collected spans; for example legendTopMost 10 and legendBottomMost
			// 50 give 30, so a Center-aligned legend with MarginBottom 20 gets MarginTop 20.
			int midTopMargin = (legendTopMost + legendBottomMost) / 2;
			int midRightMargin = (legendRightBottomMargin + legendRightTopMargin) / 2;

			for (int index = 0; index < m_listLegendBoxes.Count; index++)
			{
				LegendBoxXY legend = m_listLegendBoxes[index];
				if (legend.m_bVisible && !legend.m_bDraggedByUser)
				{
					switch (legend.m_position)
					{
						case LegendBoxPosition.TopCenter:
						case LegendBoxPosition.BottomCenter:
							// not considered here
							continue;

						case LegendBoxPosition.TopLeft:
						case LegendBoxPosition.LeftCenter:
						case LegendBoxPosition.BottomLeft:
						case LegendBoxPosition.GraphLeftMarginCenter:
							// Left alignment puts the legend at the span start, Center around the
							// midpoint, Right so that MarginTop + MarginBottom ends at the span
							// end.
							switch (legend.m_alignmentInVerticalMargin)
							{
								case AlignmentInVerticalMargin.Left:
									legend.natnk.MarginTop = legendTopMost;
									break;
								case AlignmentInVerticalMargin.Center:
									legend.natnk.MarginTop = (midTopMargin) - legend.natnk.MarginBottom / 2;
									break;
								case AlignmentInVerticalMargin.Right:
									legend.natnk.MarginTop = legendBottomMost - legend.natnk.MarginBottom;
									break;
							}
							break;

						case LegendBoxPosition.TopRight:
						case LegendBoxPosition.RightCenter:
						case LegendBoxPosition.BottomRight:
						// Unlike the first pass, GraphRightMarginCenter here is placed with the
						// other right-side positions.
						case LegendBoxPosition.GraphRightMarginCenter:
							switch (legend.m_alignmentInVerticalMargin)
							{
								case AlignmentInVerticalMargin.Left:
									legend.natnk.MarginTop = legendRightBottomMargin;
									break;
								case AlignmentInVerticalMargin.Center:
									legend.natnk.MarginTop = midRightMargin - legend.natnk.MarginBottom / 2;
									break;
								case AlignmentInVerticalMargin.Right:
									legend.natnk.MarginTop = legendRightTopMargin - legend.natnk.MarginBottom;
									break;
							}

							break;
					}
				}
			}
		}

		/// <summary>
		/// Gets rectangle zoom mode that actually use effective for zoom.
		/// </summary>
		/// <returns>Rectangle Zoom Mode which is actually used</returns>
		/// <remarks>
		/// This routine is for situation such as aspect ratio is indicating manual or auto.
		/// This routine is different from Property getter 'RectangleZoomableMode' because this routine consider manipulations for aspect ratio.
		/// </remarks>
		protected RectangleZoomMode GetValidZoomDirection()
		{
			RectangleZoomMode zoomDirection = m_zoomPanOptions.m_rectangleZoomMode;
			// When an aspect ratio is active, any one-direction rectangle zoom mode is replaced
			// with HorizontalAndVertical; with the ratio off, the configured mode is returned
			// unchanged.
			if (m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off && zoomDirection != RectangleZoomMode.HorizontalAndVertical)
			{
				zoomDirection = RectangleZoomMode.HorizontalAndVertical;
			}

			return zoomDirection;
		}

		/// <summary>
		/// Get list of series having the given Y-axis assigned.
		/// </summary>
		/// <param name="axisY"></param>
		/// <returns></returns>
		[
		Description("Get list of series having the given Y-axis assigned.")
		]
		public IList<SeriesBaseXY> GetSeriesOfAxisY(AxisY axisY)
		{
			// Capacity is natpy + 4. Series with no Y axis are attached to this view before the
			// comparison, so this query can change series state.
			List<SeriesBaseXY> listGivenYaxisSeries = new List<SeriesBaseXY>(natpy + 4);
			foreach (var SeriesXY in GetAll2DSeries())
			{
				if (SeriesXY != null)
				{
					if (SeriesXY.m_axisY == null)
					{
						SeriesXY.ChangeParentChartNode(this);
					}

					if (SeriesXY.m_axisY == axisY)
					{
						listGivenYaxisSeries.Add(SeriesXY);
					}
				}
			}

			return listGivenYaxisSeries;
		}

		/// <summary>
		/// Get list of series having the given X-axis assigned.
		/// </summary>
		/// <param name="axisX"></param>
		/// <returns></returns>
		[
		Description("Get list of series having the given X-axis assigned.")
		]
		public IList<SeriesBaseXY> GetSeriesOfAxisX(AxisX axisX)
		{
			List<SeriesBaseXY> listGivenXaxisSeries = new List<SeriesBaseXY>();
			foreach (var SeriesXY in GetAll2DSeries())
			{
				if (SeriesXY != null)
				{
					// As with the Y lookup, series without an X axis are attached to this view
					// first.
					if (SeriesXY.m_axisX == null)
					{
						SeriesXY.ChangeParentChartNode(this);
					}

					if (SeriesXY.m_axisX == axisX)
					{
						listGivenXaxisSeries.Add(SeriesXY);
					}
				}
			}

			return listGivenXaxisSeries;
		}

		// FreeDrawDataSegmentationAxisX/Y (FreeSeriesDrawDataOfAxisY/X; the zoom apply step in ViewXY2 calls them).
		private void FreeDrawDataSegmentationAxisX(AxisY dataSegmentationAxis)
		{
			// Only series on the given Y axis are freed, without forcing, then the chart flag and
			// label recalculation are set.
			foreach (SeriesBaseXY series in GetSeriesOfAxisY(dataSegmentationAxis))
			{
				series.FreeDrawData(false);
			}

			if (m_Chart.IsValid()) m_Chart.lmtjv = true;

			if (m_autoLabelLocator != null)
				m_autoLabelLocator.m_bRecalculate = true;
		}

		private void FreeDrawDataSegmentationAxisY(AxisX axis, bool bExceptRealtimeShiftables)
		{
			foreach (SeriesBaseXY series in GetSeriesOfAxisX(axis))
			{
				// With bExceptRealtimeShiftables set, real-time shiftable series keep their draw data.
				if (!(series is IRealtimeShiftable && bExceptRealtimeShiftables))
					series.FreeDrawData(false);
			}

			if (m_Chart.IsValid()) m_Chart.lmtjv = true;

			if (m_autoLabelLocator != null)
				m_autoLabelLocator.m_bRecalculate = true;
		}

		// FreeStaticXGridDrawData (the chart's FreeAllDrawData calls it): per X axis, the triggering static X grids' draw data goes. The
		// grids are kept as Triggering.m_filledXGridMajor/Minor and freed in DisposeFilledGrids.
		internal void FreeStaticXGridDrawData()
		{
			if (m_listXAxes == null)
				return;

			foreach (AxisX axisX in m_listXAxes)
			{
				// X axes with no triggering object are skipped.
				if (axisX.m_triggering != null)
					axisX.m_triggering.DisposeFilledGrids();
			}
		}

		/// <summary>
		/// Releases the resources used by the object.  
		/// </summary>
		/// <remarks>Called by Dispose and destructor.</remarks>
		/// <param name="disposing">true if called by <see cref="Dispose()"/>, false if called by the destructor.</param>
		protected override void Dispose(bool disposing)
		{
			// natrf is cleared on both the dispose and finalizer paths.
			if (natrf != null)
				natrf.Clear();

			if (disposing)
			{
				natqy = null;

				// Series lists are disposed before the axes and annotations.
				if (m_listBands != null) m_listBands.DisposeAndClear();
				if (m_listAreaSeries != null) m_listAreaSeries.DisposeAndClear();
				if (m_listBarSeries != null) m_listBarSeries.DisposeAndClear();
				if (m_listConstantLineSeries != null) m_listConstantLineSeries.DisposeAndClear();
				if (m_listFreeformPointLineSeries != null) m_listFreeformPointLineSeries.DisposeAndClear();
				if (m_listHighLowSeries != null) m_listHighLowSeries.DisposeAndClear();
				if (m_listIntensityGridSeries != null) m_listIntensityGridSeries.DisposeAndClear();
				if (m_listIntensityMeshSeries != null) m_listIntensityMeshSeries.DisposeAndClear();
				if (m_listLineCollections != null) m_listLineCollections.DisposeAndClear();
				if (m_listPointLineSeries != null) m_listPointLineSeries.DisposeAndClear();
				if (m_listPolygonSeries != null) m_listPolygonSeries.DisposeAndClear();
				if (m_listSampleDataBlockSeries != null) m_listSampleDataBlockSeries.DisposeAndClear();
				if (m_listLiteLineSeries != null) m_listLiteLineSeries.DisposeAndClear();
				if (m_listLiteFreeformLineSeries != null) m_listLiteFreeformLineSeries.DisposeAndClear();
				if (m_listDigitalLineSeries != null) m_listDigitalLineSeries.DisposeAndClear();
				if (m_listSampleDataSeries != null) m_listSampleDataSeries.DisposeAndClear();
				if (m_listStockStickSeries != null) m_listStockStickSeries.DisposeAndClear();
				if (m_listImageLayers != null) m_listImageLayers.DisposeAndClear();

				if (m_listXAxes != null) m_listXAxes.DisposeAndClear();
				if (m_listYAxes != null) m_listYAxes.DisposeAndClear();

				if (m_listAnnotations != null) m_listAnnotations.DisposeAndClear();
				if (m_zoomPanOptions != null) m_zoomPanOptions.Dispose();

				// Map items in natrm are handed back to the map (which frees their geometry) before the map itself
				// is disposed.
				if (m_map != null && natrm != null)
				{
					foreach (var items in natrm)
					{
						if (items != null)
						{
							foreach (MapItem item in items)
							{
								m_map.sqrzy(item);
							}
						}
					}
					natrm = null;
				}
				if (m_map != null) m_map.Dispose();

				// Layers are disposed through ChartExtensions.DisposeAndClear, and natqk to natqn
				// are disposed, before their fields are nulled below.
				if (natre != null) ChartExtensions.DisposeAndClear(natre);
				m_listLegendBoxes.DisposeAndClear();
				if (m_autoLabelLocator != null) m_autoLabelLocator.Dispose();
				if (m_axisLayout != null) m_axisLayout.Dispose();
				if (m_barViewOptions != null) m_barViewOptions.Dispose();

				if (m_listBandTitles != null) m_listBandTitles.DisposeAllAndClear();
				if (m_listChartEventMarkers != null) m_listChartEventMarkers.DisposeAndClear();
				if (m_listCursors != null) m_listCursors.DisposeAndClear();
				if (m_listMousedXAxisTitles != null) m_listMousedXAxisTitles.DisposeAllAndClear();
				if (m_listMousedYAxisTitles != null) m_listMousedYAxisTitles.DisposeAllAndClear();
				if (m_listPolygonSeriesTitles != null) m_listPolygonSeriesTitles.DisposeAllAndClear();
				if (m_listSeriesTitles != null) m_listSeriesTitles.DisposeAllAndClear();

				if (natqk != null) natqk.Dispose();
				if (natql != null) natql.Dispose();
				if (natqm != null) natqm.Dispose();
				if (natqn != null) natqn.Dispose();
				if (m_dataCursor != null) m_dataCursor.Dispose();

				// Clear image layers
				if (m_listImageLayers != null) m_listImageLayers.DisposeAndClear();
			}

			// The data cursor's items are disposed on both paths. Every field is then set to null, so any
			// later access finds null instead of disposed objects.
			UpdateDataCursorState(disposing);

			// These fields are set to null on both paths, after disposal on the dispose path.
			m_listBandTitles = null;
			m_listMousedXAxisTitles = null;
			m_listMousedYAxisTitles = null;
			m_listPolygonSeriesTitles = null;
			m_autoLabelLocator = null;
			m_axisLayout = null;
			m_barViewOptions = null;
			natqa = null;
			natqg = null;
			natqf = null;
			m_listLegendBoxes = null;
			m_map = null;
			m_zoomPanOptions = null;
			m_zoomingInfo = null;
			m_listSeriesTitles = null;
			natqk = null;
			natql = null;
			natqm = null;
			natqn = null;
			m_dataCursor = null;
			m_listImageLayers = null;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Does nothing when given null.
		/// </summary>
		private static void nhClearList(IList list)
		{
			if (list != null)
			{
				list.Clear();
			}
		}

		#region TypedListsXY

		/// <summary>
		/// Runs after deserialization and gives the text draw lists, the layer list, the mouse
		/// tracking state and the range-change stack new empty instances.
		/// </summary>
		[OnDeserialized]
		private void OnDeserialized(StreamingContext streamingContext)
		{

			// Renderers
			m_listPolygonSeriesTitles = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>(50);
			m_listMousedYAxisTitles = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>(50);
			m_listMousedXAxisTitles = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>(50);
			m_listBandTitles = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>(50);
			natre = new List<PersistentSeriesRenderingLayerBase>();
			// natqw and natqo are both raised here, the same natqo flag ZoomToFit sets.
			natqw = true;

			m_zoomingInfo = new MouseTrackingState();

			// Range change info module
			natqz = new Stack<List<RangeChangeInfo>>(10);

			// Demand Y axis update
			natqo = true;
		}

		#endregion
	}
}
