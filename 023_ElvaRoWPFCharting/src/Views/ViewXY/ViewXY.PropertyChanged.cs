/*
 * Reacts to change notifications from the view's axes, series, annotations, legend boxes and axis
 * layout by discarding whatever cached draw data the change makes stale, and then passes the
 * notification on to the base view. The uCode argument is a bit mask, and single bits ask for
 * extra work such as dropping zoom button bindings, refitting Y axes, freeing legend icons or
 * reordering annotations. SetNewParent walks every child object, attaches it to this view and
 * compares stored child counts with the current ones. It returns true when any attachment or count
 * changed. Helpers for resizing, block-series render preparation, topmost-first series ordering
 * and popping the zoom stack share the same free-draw-data routines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.ComponentModel;
using System.Xml.Serialization;
using ElvaRo.WPF.Charting.Markers;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.EventMarkers;
using System.ComponentModel.Design;
using ElvaRo.Licensing;
using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.WPF.Charting.Annotations;
using System.Reflection.Emit;
using System.Linq;
using System.Security.Cryptography;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
	/// <summary>
	/// XY Graph View. 
	/// </summary>
	public partial class ViewXY : View2D
	{
		/// <summary>
		/// Dispatches first on the type of oProp, then on the type of oReporter, then on checks
		/// that apply to every change. These groups are not exclusive, so one call can free several
		/// caches. Example: an AxisY reporting itself as oProp with auto margins on passes the
		/// oProp-is-AxisY branch, the reporter-is-AxisY branch and the AxisBase branch.
		/// </summary>
		[Description("Child property has changed.")]
		internal override void OnPropertyChanged(object oReporter, object oProp, uint uCode, string sMessage)
		{
			if (oProp is AxisX)
			{
				// Bit 4 on an X axis change unbinds every mouse button that was set to Zoom, and
				// buttons bound to other actions keep them. Example: uCode 20 sets bits 4 and 16,
				// so the zoom buttons are cleared here and legend icons are marked further down.
				if ((uCode & 4u) == 4u)
				{
					if (m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom)
						m_zoomPanOptions.m_mouseButtonActionLeft = UserInteractiveDeviceButtonAction.None;
					if (m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom)
						m_zoomPanOptions.m_mouseButtonActionMiddle = UserInteractiveDeviceButtonAction.None;
					if (m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom)
						m_zoomPanOptions.m_mouseButtonActionRight = UserInteractiveDeviceButtonAction.None;
				}

				// With automatic margins, one X axis change can shift every margin, so every X
				// axis drops its draw data and not only the changed one.
				if (m_axisLayout != null)
				{
					if (m_axisLayout.m_bAutoAdjustMargins)
					{
						foreach (AxisX axis in m_listXAxes ?? Enumerable.Empty<AxisX>())
						{
							axis.FreeDrawData();
						}
					}
				}
			}
			else if (oProp is AxisY)
			{
				if (m_axisLayout != null)
				{
					if (m_axisLayout.m_bAutoAdjustMargins)
					{
						// Series plotted against each Y axis are freed along with that axis,
						// because their pixel positions come from the axis geometry.
						foreach (AxisY axis in m_listYAxes ?? Enumerable.Empty<AxisY>())
						{
							axis.FreeDrawData();
							FreeSeriesDrawDataOfAxisY(axis);
						}
					}
				}
			}
			else if (oProp is AutoYFit)
			{
				// Bit 8 runs an immediate Y fit, but only when auto Y fit is enabled and the chart
				// reference is valid.
				if ((uCode & 8u) == 8u)
				{
					if (m_zoomPanOptions.m_autoYFit.m_bEnabled)
					{
						if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
						{
							// The chart's update counter is raised under its update lock before
							// the fit loop and lowered after it; the two steps must stay paired.
							lock (m_Chart.m_updateLock)
							{
								m_Chart.m_iUpdateCount++;
							}

							foreach (AxisY axis in m_listYAxes ?? Enumerable.Empty<AxisY>())
							{
								// An axis is fitted when the option targets all Y axes or when the
								// axis itself allows auto fit.
								if (m_zoomPanOptions.m_autoYFit.m_bTargetAllYAxes
									|| axis.m_bAllowAutoYFit)
								{
									// The out flag that reports a failed adjustment is not
									// inspected, so the loop moves on to the next axis either way.
									axis.DoFit(false, m_zoomPanOptions.m_autoYFit.m_dMarginPercent, 0, out bool bYAxisAdjustFailed, m_zoomPanOptions.m_autoYFit.m_bThorough, m_zoomPanOptions.m_bIgnoreZerosInLogFit, false, 0d, 0d);
								}
							}

							lock (m_Chart.m_updateLock)
							{
								m_Chart.m_iUpdateCount--;
							}
						}
					}
				}
			}
			else if (oProp is YAxisSegment)
			{
				if (m_axisLayout != null)
				{
					// Segment changes free axis and series draw data only in the Segmented layout,
					// but m_Chart.rbiyg is cleared in any layout.
					if (m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
					{
						FreeAxesDrawData();
						FreeAllSeriesDrawData(false);
					}
				}

				if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
				{
					m_Chart.rbiyg = null;
				}
			}

			// The LegendBoxIcon target is OR-ed into the pending flags, so targets that were
			// requested earlier are kept.
			if ((uCode & 16u) == 16u)
				m_enumFreeDrawDataTypeTarget |= ElvaRo.Common.InternalEnums.FreeDrawDataTypeTarget.LegendBoxIcon;

			if (oReporter is SeriesBaseXY)
			{
				if ((uCode & 64u) == 64u)
				{
					SeriesBaseXY bser = oReporter as SeriesBaseXY;
					// Bit 64 frees a series' legend icon only when the series' legend box index
					// falls inside the list and that box is visible.
					if (m_listLegendBoxes != null && bser.m_iLegendBoxIndex < m_listLegendBoxes.Count)
					{
						LegendBoxXY lbox = m_listLegendBoxes[bser.m_iLegendBoxIndex];
						if (lbox != null && lbox.m_bVisible)
						{
							bser.FreeLegendBoxIconData();
						}
					}
				}

				if (oProp is SeriesTitle)
				{
					SeriesTitle ti = oProp as SeriesTitle;
					// A series title that is not auto-placed still has its properties pushed to
					// the label locator.
					if (!ti.m_bAutoPlacement)
					{
						m_autoLabelLocator.UpdateItemProperties(ti);
					}
				}

				// Bit 32 frees the draw data of the reporting series itself. For a BarSeries the
				// whole view's draw data is freed instead, and reporter types not listed here free
				// nothing.
				if ((uCode & 32u) == 32u)
				{
					if (oReporter is PointLineSeriesBase)
					{
						((PointLineSeriesBase)oReporter).FreeDrawData(false);
					}
					else if (oReporter is ConstantLine)
					{
						((ConstantLine)oReporter).FreeDrawData(false);
					}
					else if (oReporter is BarSeries)
					{
						FreeDrawData();
					}
					else if (oReporter is Band)
					{
						((Band)oReporter).FreeDrawData(false);
					}
					else if (oReporter is IntensitySeriesBase)
					{
						((IntensitySeriesBase)oReporter).FreeDrawData(false);
					}
					else if (oReporter is PolygonSeries)
					{
						((PolygonSeries)oReporter).FreeDrawData(false);
					}
					else if (oReporter is StockSeries)
					{
						((StockSeries)oReporter).FreeDrawData(false);
					}
					else if (oReporter is LineCollection)
					{
						((LineCollection)oReporter).FreeDrawData(false);
					}
				}
			}
			else if (oReporter is AxisY)
			{
				// Bit 128 frees every series on the reporting Y axis, and bit 131072 frees the
				// annotations whose Y axis is that same instance.
				if ((uCode & 128u) == 128u)
				{
					FreeSeriesDrawDataOfAxisY((AxisY)oReporter);
				}

				if ((uCode & 131072u) == 131072u)
				{
					foreach (ElvaRo.WPF.Charting.Annotations.AnnotationXY ann in m_listAnnotations ?? Enumerable.Empty<AnnotationXY>())
					{
						if (ann.m_axisY == oReporter)
						{
							ann.FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.AxisPropertyChanged);
						}
					}
				}

				// With automatic margins, a Y axis change frees all axes, all series draw data and
				// m_Chart.rbiyg.
				if (m_axisLayout != null)
				{
					if (m_axisLayout.m_bAutoAdjustMargins)
					{
						FreeAxesDrawData();
						FreeAllSeriesDrawData(false);

						if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
						{
							m_Chart.rbiyg = null;
						}
					}
				}
			}
			else if (oReporter is AxisX)
			{
				// Bit 128 frees every series on this X axis. Bit 262144 frees them but keeps
				// IRealtimeShiftable series. If both bits are set, the first pass has already
				// freed everything.
				if ((uCode & 128u) == 128u)
				{
					FreeSeriesDrawDataOfAxisX((AxisX)oReporter, false);
				}

				if ((uCode & 262144u) == 262144u)
				{
					FreeSeriesDrawDataOfAxisX((AxisX)oReporter, true);
				}

				if ((uCode & 131072u) == 131072u)
				{
					foreach (ElvaRo.WPF.Charting.Annotations.AnnotationXY ann in m_listAnnotations ?? Enumerable.Empty<AnnotationXY>())
					{
						if (ann.m_axisX == oReporter)
						{
							ann.FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.AxisPropertyChanged);
						}
					}
				}

				if (m_axisLayout != null)
				{
					if (m_axisLayout.m_bAutoAdjustMargins)
					{
						// Unlike the Y axis branch, automatic margins here free only axis draw
						// data and leave series draw data alone.
						FreeAxesDrawData();

						if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
						{
							m_Chart.rbiyg = null;
						}
					}
				}
			}
			else if (oReporter is BarViewOptions)
			{
				FreeDrawData();
			}
			else if (oReporter is LegendBoxBase)
			{
				FreeAllLegendBoxIconData();
			}
			else if (oReporter is AnnotationXY)
			{
				AnnotationXY ann = (AnnotationXY)oReporter;
				// Bit 8192 means reorder: sMessage is passed to ChangeAnnotationOrder and no draw
				// data is freed. Any other code frees the annotation's draw data.
				if ((uCode & 8192u) == 8192u)
					ChangeAnnotationOrder(ann, sMessage, this);
				else
				{
					ann.FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.PropertyChanged);
				}
			}

			// Segment spans are recomputed into rblum only when oProp is the Y axis list instance
			// itself or the layout's segment list instance, compared by reference.
			if (oProp == m_listYAxes
				|| (m_axisLayout != null && oProp == m_axisLayout.m_listYAxisSegments))
			{
				FillSegmentSpans();
			}

			// A changed axis frees all axes when margins adjust automatically, because its size
			// can move the others. Otherwise only that axis frees its own draw data.
			if (oProp is AxisBase)
			{
				if (m_axisLayout != null && m_axisLayout.m_bAutoAdjustMargins)
				{
					FreeAxesDrawData();

					if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
					{
						m_Chart.rbiyg = null;
					}
				}
				else
				{
					((AxisBase)oProp).FreeDrawData();
				}
			}
			else if (oProp is AxisLayout)
			{
				FreeAxesDrawData();
				if (m_axisLayout != null)
				{
					if (m_axisLayout.m_bAutoAdjustMargins)
					{
						FreeAllSeriesDrawData(false);
					}
				}

				if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
				{
					m_Chart.rbiyg = null;
				}
			}

			// A change reported by m_fillGraph sets m_Chart.rjpiq, and bit 16384 further down does
			// the same for any reporter.
			if (oReporter == m_fillGraph)
			{
				if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
				{
					m_Chart.rjpiq = true;
				}
			}

			if (m_autoLabelLocator != null && m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
			{
				// The visible series count is compared with the count stored by the previous
				// notification. Example: stored 3 and now 2 gives a full position recalculation,
				// cancels any flush asked for by bit 65536 and stores 2.
				int iVisibleSeriesCount = rjsit();
				bool bFlushQueue = false;
				if ((uCode & 65536u) == 65536u)
				{
					bFlushQueue = true;
				}

				if (oProp is SeriesTitle || m_iCountVisibleSeries != iVisibleSeriesCount)
				{
					if (m_iCountVisibleSeries != iVisibleSeriesCount)
					{
						m_autoLabelLocator.FullRecalculatePositions();
						bFlushQueue = false;
					}

					SeriesTitle ti = oProp as SeriesTitle;
					if (ti != null)
					{
						m_autoLabelLocator.UpdateItemProperties(ti);
					}
				}

				// The stored count is updated on every call while auto placement is on, so the
				// next comparison is against this call.
				m_iCountVisibleSeries = iVisibleSeriesCount;
				if (bFlushQueue)
				{
					m_autoLabelLocator.ClearItems();
				}
			}

			if (m_axisLayout != null)
			{
				if (m_axisLayout.m_listYAxisSegments != null)
				{
					// rjsek holds the last segment count seen. Example: going from 2 segments to 3
					// stores 3 and releases the chart's draw resources once, and later calls with
					// 3 segments do nothing here.
					if (rjsek != m_axisLayout.m_listYAxisSegments.Count)
					{
						rjsek = m_axisLayout.m_listYAxisSegments.Count;
						if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
						{
							m_Chart.ReleaseDrawResources(global::ElvaRo.Common.InternalEnums.FreeDrawDataReason.None);
						}
					}
				}
			}

			if ((uCode & 16384u) == 16384u)
			{
				if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
				{
					m_Chart.rjpiq = true;
				}
			}

			// The base view receives this view as reporter, not the original oReporter.
			base.OnPropertyChanged(this, oProp, uCode, sMessage);
		}

		/// <summary>
		/// Frees only the series on this Y axis, then asks for a redraw and label recalculation.
		/// </summary>
		private void FreeSeriesDrawDataOfAxisY(AxisY axisY)
		{
			IList<SeriesBaseXY> seriesOfAxisY = this.GetSeriesOfAxisY(axisY);
			for (int index = 0; index < seriesOfAxisY.Count; ++index)
				seriesOfAxisY[index].FreeDrawData(false);
			// After the series are freed, m_Chart.rbjed is set and the label locator is flagged
			// for recalculation. With no locator the method returns once the series are freed.
			if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
				m_Chart.rbjed = true;
			if (m_autoLabelLocator == null)
				return;
			m_autoLabelLocator.m_bRecalculate = true;
		}

		/// <summary>
		/// Frees the series bound to one X axis, then sets the same chart and locator flags as the
		/// Y axis variant.
		/// </summary>
		private void FreeSeriesDrawDataOfAxisX(AxisX axisX, bool skipRealtimeShiftable)
		{
			IList<SeriesBaseXY> seriesOfAxisX = this.GetSeriesOfAxisX(axisX);
			for (int index = 0; index < seriesOfAxisX.Count; ++index)
			{
				// The non-short-circuit & skips a series only when it is IRealtimeShiftable and
				// the flag is true. Example: with the flag false every series is freed, and with
				// it true only the non-shiftable ones are.
				if (!(seriesOfAxisX[index] is IRealtimeShiftable & skipRealtimeShiftable))
					seriesOfAxisX[index].FreeDrawData(false);
			}
			if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
				m_Chart.rbjed = true;
			if (m_autoLabelLocator == null)
				return;
			m_autoLabelLocator.m_bRecalculate = true;
		}

		/// <summary>
		/// Caches the current segment layout in rblum; BeginResize refreshes the same field.
		/// </summary>
		internal void FillSegmentSpans()
		{
			rblum = GetGraphSegmentInfo();
		}

		/// <summary>
		/// Counts the series from GetAll2DSeries whose m_bVisible is set, and returns 0 when there
		/// are none.
		/// </summary>
		internal int rjsit()
		{
			int iRes = 0;
			foreach (SeriesBaseXY ser in GetAll2DSeries())
			{
				if (ser.m_bVisible)
				{
					iRes++;
				}
			}

			return iRes;
		}

		/// <summary>
		/// Builds a list of all series ordered topmost first. Each type's list is walked from its
		/// last item back to index 0. Polygons, bands, constant lines, line collections and stick
		/// stock series appear twice: once near the start for items in front, and once near the
		/// end, in reverse type order, for items flagged behind. Example: a polygon with m_bBehind
		/// false comes first, and one with it true comes last.
		/// </summary>
		private List<SeriesBaseXY> GetSeriesTopmostFirst()
		{
			List<SeriesBaseXY> sob = new List<SeriesBaseXY>();

			int iCount = m_listPolygonSeries != null ? m_listPolygonSeries.Count : 0;
			for (int i = iCount - 1; i >= 0; i--)
			{
				if (!m_listPolygonSeries[i].m_bBehind)
				{
					sob.Add(m_listPolygonSeries[i]);
				}
			}

			iCount = m_listBands != null ? m_listBands.Count : 0;
			for (int i = iCount - 1; i >= 0; i--)
			{
				if (!m_listBands[i].m_bIsBehind)
				{
					sob.Add(m_listBands[i]);
				}
			}

			// The constant line, stick stock, point line, area, high-low and intensity mesh lists
			// are read without a null check, so they must exist when this runs.
			iCount = m_listConstantLineSeries.Count;
			for (int i = iCount - 1; i >= 0; i--)
			{
				if (!m_listConstantLineSeries[i].m_bIsBehind)
				{
					sob.Add(m_listConstantLineSeries[i]);
				}
			}

			iCount = m_listLineCollections != null ? m_listLineCollections.Count : 0;
			for (int i = iCount - 1; i >= 0; i--)
			{
				if (!m_listLineCollections[i].m_bBehind)
				{
					sob.Add(m_listLineCollections[i]);
				}
			}

			// Stick stock series not behind line series come before all line-type series, and
			// those flagged behind come after the high-low series.
			iCount = m_listStockStickSeries.Count;
			for (int i = iCount - 1; i >= 0; i--)
			{
				if (!m_listStockStickSeries[i].m_bBehindLineSeries)
				{
					sob.Add(m_listStockStickSeries[i]);
				}
			}

			iCount = m_listDigitalLineSeries != null ? m_listDigitalLineSeries.Count : 0;
			for (int i = iCount - 1; i >= 0; i--)
			{
				sob.Add(m_listDigitalLineSeries[i]);
			}

			iCount = m_listLiteFreeformLineSeries != null ? m_listLiteFreeformLineSeries.Count : 0;
			for (int i = iCount - 1; i >= 0; i--)
			{
				sob.Add(m_listLiteFreeformLineSeries[i]);
			}

			iCount = m_listLiteLineSeries != null ? m_listLiteLineSeries.Count : 0;
			for (int i = iCount - 1; i >= 0; i--)
			{
				sob.Add(m_listLiteLineSeries[i]);
			}

			iCount = m_listSampleDataBlockSeries != null ? m_listSampleDataBlockSeries.Count : 0;
			for (int i = iCount - 1; i >= 0; i--)
			{
				sob.Add(m_listSampleDataBlockSeries[i]);
			}

			iCount = m_listFreeformPointLineSeries != null ? m_listFreeformPointLineSeries.Count : 0;
			for (int i = iCount - 1; i >= 0; i--)
			{
				sob.Add(m_listFreeformPointLineSeries[i]);
			}

			iCount = m_listPointLineSeries.Count;
			for (int i = iCount - 1; i >= 0; i--)
			{
				sob.Add(m_listPointLineSeries[i]);
			}

			iCount = m_listSampleDataSeries != null ? m_listSampleDataSeries.Count : 0;
			for (int i = iCount - 1; i >= 0; i--)
			{
				sob.Add(m_listSampleDataSeries[i]);
			}

			iCount = m_listAreaSeries.Count;
			for (int i = iCount - 1; i >= 0; i--)
			{
				sob.Add(m_listAreaSeries[i]);
			}

			iCount = m_listHighLowSeries.Count;
			for (int i = iCount - 1; i >= 0; i--)
			{
				sob.Add(m_listHighLowSeries[i]);
			}

			iCount = m_listStockStickSeries.Count;
			for (int i = iCount - 1; i >= 0; i--)
			{
				if (m_listStockStickSeries[i].m_bBehindLineSeries)
				{
					sob.Add(m_listStockStickSeries[i]);
				}
			}

			iCount = m_listIntensityMeshSeries.Count;
			for (int i = iCount - 1; i >= 0; i--)
			{
				sob.Add(m_listIntensityMeshSeries[i]);
			}

			iCount = m_listIntensityGridSeries != null ? m_listIntensityGridSeries.Count : 0;
			for (int i = iCount - 1; i >= 0; i--)
			{
				sob.Add(m_listIntensityGridSeries[i]);
			}

			iCount = m_listBarSeries != null ? m_listBarSeries.Count : 0;
			for (int i = iCount - 1; i >= 0; i--)
			{
				sob.Add(m_listBarSeries[i]);
			}

			iCount = m_listLineCollections != null ? m_listLineCollections.Count : 0;
			for (int i = iCount - 1; i >= 0; i--)
			{
				if (m_listLineCollections[i].m_bBehind)
				{
					sob.Add(m_listLineCollections[i]);
				}
			}

			iCount = m_listConstantLineSeries.Count;
			for (int i = iCount - 1; i >= 0; i--)
			{
				if (m_listConstantLineSeries[i].m_bIsBehind)
				{
					sob.Add(m_listConstantLineSeries[i]);
				}
			}

			iCount = m_listBands != null ? m_listBands.Count : 0;
			for (int i = iCount - 1; i >= 0; i--)
			{
				if (m_listBands[i].m_bIsBehind)
				{
					sob.Add(m_listBands[i]);
				}
			}

			iCount = m_listPolygonSeries != null ? m_listPolygonSeries.Count : 0;
			for (int i = iCount - 1; i >= 0; i--)
			{
				if (m_listPolygonSeries[i].m_bBehind)
				{
					sob.Add(m_listPolygonSeries[i]);
				}
			}

			return sob;
		}

		/// <summary>
		/// Returns false without touching any series when the buffer is null, the render pass is
		/// outside 0..1, or the list is empty. blockSeriesChanged is set only when a block series reports
		/// a change for the given shift.
		/// </summary>
		internal bool PrepareSeriesForRendering<TSeries>(double xMinimum, double xMaximum, IDisposable requiredObject, int sweepPageIndex, int sweepPageCount, List<TSeries> listSeries, out bool blockSeriesChanged, out long pointCount) where TSeries : SeriesBaseXY
		{
			blockSeriesChanged = false;
			pointCount = 0;

			if (requiredObject == null)
			{
				return false;
			}

			if (sweepPageIndex < 0 || sweepPageIndex > 1)
			{
				return false;
			}

			if (listSeries.Count < 1)
			{
				return false;
			}

			bool result = false;
			foreach (TSeries series in listSeries)
			{
				// A series with a negative X or Y axis index is skipped entirely and adds nothing
				// to the result or the point count.
				if (series.m_iAssignXAxisIndex >= 0
					&& series.m_iAssignYAxisIndex >= 0)
				{
					if (!series.CanHighlight(this))
						series.SetNewParent(this);

					// A failed axis assignment throws and ends the whole pass, and series earlier
					// in the list stay processed.
					if (!AssignSeriesXAxis(series))
					{
						throw new ChartException(this, MessageType.InvalidAxisIndexForSeries,
							"Series \"" + series.ToString() + "\" has an invalid Y-axis index.", false);
					}

					if (series.m_axisX != null
						&& series.m_iAssignXAxisIndex >= 0)
					{
						if (!AssignSeriesYAxis(series))
						{
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries,
								"Series \"" + series.ToString() + "\" has an invalid X-axis index.", false);
						}
						else if (series.m_axisY != null
							&& series.m_iAssignYAxisIndex >= 0)
						{
							// Only block series add to pointCount and can set blockSeriesChanged,
							// depending on whether rbjxe reports a change for the X range.
							if (series is BlockSeriesBase)
							{
								if ((series as BlockSeriesBase).rbjxe(xMinimum, xMaximum))
								{
									blockSeriesChanged = true;
									result = true;
								}
								pointCount += (series as BlockSeriesBase).GetPureDataPointCount();
							}
							else
							{
								Debugger.Break();
							}

							// The result is also true when any visible series has points. Example:
							// one hidden series with 100 points and one visible series with none
							// give false unless a block series reported a change.
							result |= (series.m_bVisible && 0 < series.GetPointCount());
							if (series != null)
								series.SetNewParent(this);
						}
					}
				}
			}

			result = result || blockSeriesChanged;

			return result;
		}

		/// <summary>
		/// The return value is true when the label locator had to be created, when any child's
		/// SetNewParent returns true, or when a remembered child count differs from the current
		/// one. Each remembered count is overwritten when it differs, so a change is reported once.
		/// </summary>
		internal override bool SetNewParent(IChartNodeInt oAdvisor)
		{
			bool bRes = base.SetNewParent(oAdvisor);

			if (m_autoLabelLocator == null)
			{
				initAutoLabel();
				bRes = true;
			}

			if (m_barViewOptions != null)
			{
				bRes |= m_barViewOptions.SetNewParent(this);
			}

			if (m_zoomPanOptions != null)
			{
				bRes |= m_zoomPanOptions.SetNewParent(this);
			}

			foreach (LegendBoxXY lbx in m_listLegendBoxes ?? Enumerable.Empty<LegendBoxXY>())
			{
				if (lbx != null)
				{
					bRes |= lbx.SetNewParent(this);
				}
			}

			foreach (AxisY ay in m_listYAxes ?? Enumerable.Empty<AxisY>())
			{
				if (ay != null)
				{
					bRes |= ay.SetNewParent(this);
				}
			}

			foreach (AxisX ax in m_listXAxes ?? Enumerable.Empty<AxisX>())
			{
				if (ax != null)
				{
					bRes |= ax.SetNewParent(this);
				}
			}

			int iCount = m_listAnnotations != null ? m_listAnnotations.Count : 0;
			if (m_iPreviousAnnotationCount != iCount)
			{
				bRes = true;
				m_iPreviousAnnotationCount = iCount;
			}

			foreach (AnnotationXY ann in m_listAnnotations ?? Enumerable.Empty<AnnotationXY>())
			{
				if (ann != null)
				{
					bRes |= ann.SetNewParent(this);
				}
			}

			if (m_autoLabelLocator != null)
			{
				bRes |= m_autoLabelLocator.SetNewParent(this);
			}

			int yAxCount = m_listYAxes != null ? m_listYAxes.Count : 0;
			int xAxCount = m_listXAxes != null ? m_listXAxes.Count : 0;
			// A change in the number of X or Y axes frees axis, legend icon and series draw data
			// and updates the chart's hint text. Example: adding a third Y axis triggers this on
			// the next call.
			if (yAxCount != m_iPreviousTimerRoundYAxisCount || xAxCount != m_iPreviousTimerRoundXAxisCount)
			{
				FreeAxesDrawData();
				FreeAllLegendBoxIconData();
				FreeAllSeriesDrawData(false);

				m_iPreviousTimerRoundYAxisCount = yAxCount;
				m_iPreviousTimerRoundXAxisCount = xAxCount;

				bRes = true;

				if (m_Chart != null)
					m_Chart.UpdateHintText();
			}

			IList<SeriesBaseXY> seralls = this.GetAll2DSeries();
			int iCurSersCount = seralls.Count;

			foreach (SeriesBaseXY ser in seralls)
			{
				if (ser != null)
				{
					bRes |= ser.SetNewParent(this);

					// A series with no resolved axis reassigns its own index so the setter
					// resolves it again. A series whose axis is no longer in the view's list gets
					// index -1.
					if (ser.m_axisY == null)
					{
						ser.AssignYAxisIndex = ser.AssignYAxisIndex;
					}
					else if (ser.m_axisY != null)
					{
						if (m_listYAxes.IndexOf(ser.m_axisY) < 0)
						{
							ser.AssignYAxisIndex = -1;
						}
					}

					if (ser.m_axisX == null)
					{
						ser.AssignXAxisIndex = ser.AssignXAxisIndex;
					}
					else if (ser.m_axisX != null)
					{
						if ((m_listXAxes != null ? m_listXAxes.IndexOf(ser.m_axisX) : -1) < 0)
						{
							ser.AssignXAxisIndex = -1;
						}
					}
				}
			}

			// A change in series count frees legend icons only if some legend box is visible, but
			// it always frees series draw data.
			if (iCurSersCount != m_iPreviousSeriesCountForLegendBoxes)
			{
				bool bHasVisibleLegend = false;
				foreach (LegendBoxXY box in m_listLegendBoxes ?? Enumerable.Empty<LegendBoxXY>())
				{
					if (box.m_bVisible)
					{
						bHasVisibleLegend = true;
						break;
					}
				}

				if (bHasVisibleLegend)
				{
					FreeAllLegendBoxIconData();
				}

				FreeAllSeriesDrawData(false);
				m_iPreviousSeriesCountForLegendBoxes = iCurSersCount;
				bRes = true;
			}

			int iChldCnt = m_listCursors != null ? m_listCursors.Count : 0;
			if (m_iPreviousCursorCount != iChldCnt)
			{
				bRes = true;
				m_iPreviousCursorCount = iChldCnt;
			}

			foreach (LineSeriesCursor cur in m_listCursors ?? Enumerable.Empty<LineSeriesCursor>())
			{
				if (cur != null)
				{
					bRes |= cur.SetNewParent(this);
				}
			}

			iChldCnt = m_listChartEventMarkers != null ? m_listChartEventMarkers.Count : 0;
			if (m_iPreviousEventMarkerCount != iChldCnt)
			{
				bRes = true;
				m_iPreviousEventMarkerCount = iChldCnt;
			}

			foreach (ChartEventMarker mark in m_listChartEventMarkers ?? Enumerable.Empty<ChartEventMarker>())
			{
				if (mark != null)
				{
					bRes |= mark.SetNewParent(this);
				}
			}

			if (this.m_map != null)
			{
				bRes |= m_map.SetNewParent(this);
			}

			if (this.m_axisLayout != null)
			{
				bRes |= this.m_axisLayout.SetNewParent(this);
			}

			return bRes;
		}

		/// <summary>
		/// Before freeing caches, the label positions, aspect ratio state, segment info in rblum
		/// and margins rectangle in rbluo are recomputed for the new size.
		/// </summary>
		internal override void BeginResize()
		{
			base.BeginResize();

			if (m_autoLabelLocator != null)
				m_autoLabelLocator.FullRecalculatePositions();

			if (m_zoomPanOptions != null)
			{
				if (m_zoomPanOptions.m_aspectRatio != null)
					m_zoomPanOptions.m_aspectRatio.rjsak();
			}

			// Force refresh the whole contents.
			this.rblum = GetGraphSegmentInfo();
			this.rbluo = this.GetMarginsRectangle();

			FreeAxesDrawData();
			this.ResetAxisBarOffsets();
			this.FreeDrawData();
			this.FreeAllLegendBoxIconData();
			this.FreeAllSeriesDrawData(false);
			this.FreeAnnotationsDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.Resize);
			this.FreeStaticXGridDrawData();
		}

		/// <summary>
		/// Sets m_fValueLabelMaxSize to 0 on every X and Y axis, so later label sizing starts from
		/// zero.
		/// </summary>
		private void ResetAxisBarOffsets()
		{
			if (m_listYAxes != null)
			{
				int yAxisCount = m_listYAxes.Count;
				for (int i = 0; i < yAxisCount; i++)
				{
					m_listYAxes[i].m_fValueLabelMaxSize = 0.0f;
				}
			}

			if (m_listXAxes != null)
			{
				int xAxisCount = m_listXAxes.Count;
				for (int i = 0; i < xAxisCount; i++)
				{
					m_listXAxes[i].m_fValueLabelMaxSize = 0.0f;
				}
			}
		}

		/// <summary>
		/// Disposes the batch text items in each existing list and then replaces every list with a
		/// new empty one. A null list is just created.
		/// </summary>
		internal void CreateDrawItemLists()
		{
			if (this.m_listBandTitles != null)
			{
				this.m_listBandTitles.DisposeAllAndClear();
			}

			this.m_listBandTitles = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();

			if (this.m_listMousedXAxisTitles != null)
			{
				this.m_listMousedXAxisTitles.DisposeAllAndClear();
			}

			this.m_listMousedXAxisTitles = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();

			if (this.m_listMousedYAxisTitles != null)
			{
				this.m_listMousedYAxisTitles.DisposeAllAndClear();
			}

			this.m_listMousedYAxisTitles = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();

			if (this.m_listPolygonSeriesTitles != null)
			{
				this.m_listPolygonSeriesTitles.DisposeAllAndClear();
			}

			this.m_listPolygonSeriesTitles = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();

			if (this.m_listGraphSurfaces != null)
			{
				this.m_listGraphSurfaces.DisposeAllAndClear();
			}

			this.m_listGraphSurfaces = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
		}

		/// <summary>
		/// Does nothing unless rectangle zooming is in progress. Otherwise it sets rjseu, frees the
		/// zoom draw data, returns to the None state and sends a notification with code 0, so none
		/// of the bit-driven branches run.
		/// </summary>
		public void CancelRectangleZooming()
		{
			// Terminate rectangle editing.
			if (ZoomPanStateInternal == View2D.ZoomPanState.RectangleZooming)
			{
				this.rjseu = true;
				this.FreeZoomDrawData();
				ZoomPanStateInternal = View2D.ZoomPanState.None;
				OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Pops the most recent list of range changes and writes each entry's OldMin and OldMax
		/// back into its axis' before-zoom limits. An empty stack or an empty list does nothing.
		/// </summary>
		public void ZoomOutPopFromStack()
		{
			if (rjsey.Count > 0)
			{
				List<RangeChangeInfo> rangeChangeInfos = rjsey.Pop();
				if (rangeChangeInfos.Count > 0)
				{
					lock (m_Chart.m_updateLock)
					{
						m_Chart.m_iUpdateCount++;
					}

					foreach (RangeChangeInfo zoomInfo in rangeChangeInfos)
					{
						zoomInfo.Axis.m_dBeforeZoomMin = zoomInfo.OldMin;
						zoomInfo.Axis.m_dBeforeZoomMax = zoomInfo.OldMax;
					}

					// Range handling runs inside a raised update counter. When rjseu is set, the
					// range callbacks, the value-changed handling and the closing notification are
					// all skipped.
					this.CheckAndHandleValueChangingByDrag(m_listXAxes, m_listYAxes, false, false);

					if (!this.rjseu)
					{
						this.fireRangeCallbacks(m_listXAxes != null ? new List<AxisX>(m_listXAxes) : null, m_listYAxes != null ? new List<AxisY>(m_listYAxes) : null);
						this.CheckAndHandleValueChanged();
					}

					lock (m_Chart.m_updateLock)
					{
						m_Chart.m_iUpdateCount--;
					}

					if (!this.rjseu)
					{
						// The closing notification also requires rjsev, so the counter is lowered
						// before any redraw request.
						if (this.rjsev)
						{
							OnPropertyChanged(this, this, 0, "");
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns a fixed name rather than the state of the view.
		/// </summary>
		public override string ToString()
		{
			return "ViewXY";
		}
	}
}
