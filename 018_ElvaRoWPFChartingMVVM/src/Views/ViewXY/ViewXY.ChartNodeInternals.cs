/*
 * Turns change notifications from the child nodes of a 2D XY view into targeted releases of stored
 * draw data, Y axis fits and label-placement updates. The bit flags and the types of the owner and
 * the child decide which of these run. An owner pass, SetSubNodeOwners, walks the sub-nodes and
 * attaches each one to this view. It reports a change when any node reports one, or when a
 * collection count differs from the count stored on the previous pass. The resize path recomputes
 * graph geometry and frees the draw data that depends on size. The zoom helper turns a pixel
 * rectangle into X and Y value ranges that keep the graph's aspect ratio.
 */
using System;
using ElvaRo.Common.InternalExtensions;
using System.Collections.Concurrent;
using System.Collections.Generic;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Threading;
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.Titles;
using System.Security;
using System.Runtime.ExceptionServices;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	/// <summary>
	/// A 2D view with Cartesian X and Y axes to visualize 2D line charts, scatter plots, point line graphs and sample data series.
	/// </summary>
	public partial class ViewXY : View2D
	{
		#region LightningChart internal

		#region ChartNode internal 

		/// <summary>
		/// Child property has changed.
		/// </summary>
		[DescriptionAttribute("Child property has changed.")]
		internal override void ChildPropertyChanged(object owner, object child, uint flags, string propertyName)
		{
			// The first branch tests the child type: X axis, Y axis, AutoYFit or YAxisSegment. At
			// most one of these runs per call, while the owner and child checks further down run
			// independently of it.
			if (child is AxisX)
			{
				// Flag bit 4 from an X axis child sets any mouse button bound to Zoom to None, and
				// buttons bound to other actions keep them. For example, left=Zoom and right=Pan
				// becomes left=None and right=Pan.
				if ((flags & 4U) == 4U)
				{
					if (m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom)
						m_zoomPanOptions.m_mouseButtonActionLeft = UserInteractiveDeviceButtonAction.None;

					if (m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom)
						m_zoomPanOptions.m_mouseButtonActionMiddle = UserInteractiveDeviceButtonAction.None;

					if (m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom)
						m_zoomPanOptions.m_mouseButtonActionRight = UserInteractiveDeviceButtonAction.None;
				}

				// With auto-adjusted margins the draw data of every X axis is freed, not only that
				// of the child that changed.
				if (m_axisLayout is object && m_axisLayout.m_bAutoAdjustMargins)
				{

					foreach (AxisX axisX in m_listXAxes ?? Enumerable.Empty<AxisX>())
						axisX.FreeDrawData();
							
				}
			}
			else
			{
				if (child is AxisY)
				{
										
					if (m_axisLayout is object && m_axisLayout.m_bAutoAdjustMargins)
					{

						// Each Y axis is also passed to FreeAxisDrawData after its draw data is freed, so
						// per-axis work reruns for the whole Y axis list.
						foreach (AxisY axisY in m_listYAxes ?? Enumerable.Empty<AxisY>())
						{
							axisY.FreeDrawData();
							FreeAxisDrawData(axisY);
						}
					}
				}
				else if (child is AutoYFit)
				{
					// Flag bit 8 fits Y axes only while auto Y fit is enabled and the chart
					// reference is valid; otherwise this branch does nothing.
					if ((flags & 8U) == 8U && m_zoomPanOptions.m_autoYFit.m_bEnabled && m_chart.IsValidRef(false))
					{
						// The begin/end update count is raised under the rendering-state lock
						// before the fits and lowered after the loop, so these two steps must stay
						// paired around the fitting.
						lock (m_chart.m_renderingStateLock)
							m_chart.m_iBeginEndUpdateCount++;

						foreach (AxisY axisY in m_listYAxes ?? Enumerable.Empty<AxisY>())
						{
							// An axis is fitted when the options target all Y axes or when the
							// axis itself allows auto fit. The margin percent, the thorough
							// setting and the ignore-zeros-in-log setting come from the zoom/pan
							// options.
							if (m_zoomPanOptions.m_autoYFit.m_bTargetAllYAxes || axisY.m_bAllowAutoYFit)
							{
								axisY.FitInternal(false, m_zoomPanOptions.m_autoYFit.m_dMarginPercent, 0, out _, m_zoomPanOptions.m_autoYFit.m_bThorough, m_zoomPanOptions.m_bIgnoreZerosInLogFit, false, 0d, 0d);
							}
						}

						lock (m_chart.m_renderingStateLock)
							m_chart.m_iBeginEndUpdateCount--;
					}
				}
				else if (child is YAxisSegment)
				{
					// Axis and series draw data are freed only when the Y axes are laid out in
					// segments, but the chart's title position is cleared in either layout.
					if (m_axisLayout is object && m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
					{
						FreeAxesDrawData();
						FreeAllSeriesDrawData(false);
					}

					if (m_chart.IsValidRef(false))
						m_chart.m_titlePosition = null;
				}
			}
			// Flag bit 16 adds LegendBoxIcon to m_enumFreeDrawDataTypeTarget with OR, so flags set earlier are kept.
			if ((flags & 16U) == 16U) m_enumFreeDrawDataTypeTarget |= ElvaRo.Common.InternalEnums.FreeDrawDataTypeTarget.LegendBoxIcon;


			// The owner checks are separate from the child checks above. A series owner can free
			// its legend icon (bit 64), take a manually placed title out of the label locator, and
			// free its own draw data (bit 32).
			if (owner is SeriesBaseXY)
			{
				if ((flags & 64U) == 64U)
				{
					SeriesBaseXY serie = owner as SeriesBaseXY;

					// The series' legend box index selects the box. An index at or past the end of
					// the list, or a null box, skips the icon free.
					if (m_listLegendBoxes is object && serie.m_iLegendBoxIndex < m_listLegendBoxes.Count)
					{
						LegendBoxXY legendBoxXY = m_listLegendBoxes[serie.m_iLegendBoxIndex];
						if (legendBoxXY is object)
						{
							// Only a series in a visible legend box runs FreeLegendBoxIconData; hidden legends
							// skip it.
							if (legendBoxXY.m_bVisible)
								serie.FreeLegendBoxIconData();
						}
					}
				}

				if (child is SeriesTitle)
				{
					SeriesTitle st = child as SeriesTitle;

					// A title that is not on auto placement is removed from the auto label
					// locator.
					if (!st.m_bAutoPlacement)
						m_autoLabelLocator.RemoveTitle(st);
				}

				// Flag bit 32 frees draw data by series type. Bar series rebuild through FreeBarSeriesDrawData,
				// which covers all bars, not one series. Types not listed here free nothing.
				if ((flags & 32U) == 32U)
				{
					if (owner is PointLineSeriesBase)
						(owner as PointLineSeriesBase).FreeDrawData(false);
					else if (owner is ConstantLine)
						(owner as ConstantLine).FreeDrawData(false);
					else if (owner is BarSeries)
						FreeBarSeriesDrawData();
					else if (owner is Band)
						(owner as Band).FreeDrawData(false);
					else if (owner is IntensitySeriesBase)
						(owner as IntensitySeriesBase).FreeDrawData(false);
					else if (owner is PolygonSeries)
						(owner as PolygonSeries).FreeDrawData(false);
					else if (owner is StockSeries)
						(owner as StockSeries).FreeDrawData(false);
					else if (owner is LineCollection)
						(owner as LineCollection).FreeDrawData(false);
				}
			}
			else
			{
				// For a Y axis owner, bit 128 frees that axis' draw data and bit 131072 frees the
				// annotations bound to it. With auto margins, all axis and series draw data is
				// freed as well.
				if (owner is AxisY)
				{
					if ((flags & 128U) == 128U) FreeAxisDrawData(owner as AxisY);

					if ((flags & 131072U) == 131072U)
					{
						foreach (AnnotationXY annotationXY in m_listAnnotations ?? Enumerable.Empty<AnnotationXY>())
						{
							// Annotations are matched to the owner with ==, so only annotations
							// that hold this axis as m_axisY are freed.
							if (annotationXY.m_axisY is object && annotationXY.m_axisY == owner) annotationXY.FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.AxisPropertyChanged);
						}
					}

					if (m_axisLayout is object && m_axisLayout.m_bAutoAdjustMargins)
					{
						FreeAxesDrawData();
						FreeAllSeriesDrawData(false);
						if (m_chart.IsValidRef(false))
							m_chart.m_titlePosition = null;
					}
				}
				else if (owner is AxisX)
				{
					// Flag bit 128 calls FreeAxisDrawData(AxisX, bool) with false and flag bit 262144 calls it with true;
					// both run when both bits are set.
					if ((flags & 128U) == 128U) FreeAxisDrawData(owner as AxisX, false);

					if ((flags & 262144U) == 262144U) FreeAxisDrawData(owner as AxisX, true);

					if ((flags & 131072U) == 131072U)
					{
						foreach (AnnotationXY annotationXY in m_listAnnotations ?? Enumerable.Empty<AnnotationXY>())
						{
							if (annotationXY.m_axisX is object && annotationXY.m_axisX == owner) annotationXY.FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.AxisPropertyChanged);
						}
					}

					// Unlike the Y axis owner branch, an X axis owner with auto margins frees axis
					// draw data but not series draw data.
					if (m_axisLayout is object && m_axisLayout.m_bAutoAdjustMargins)
					{
						FreeAxesDrawData();
						if (m_chart.IsValidRef(false))
							m_chart.m_titlePosition = null;
					}
				}
				else if (owner is BarViewOptions)
				{
					// A bar view options change rebuilds the draw data of all bar series.
					FreeBarSeriesDrawData();
				}
				else if (owner is LegendBoxBase)
				{
					// A change in any one legend box frees the icon data of every legend box.
					FreeAllLegendBoxIconData();
				}
				else if (owner is AnnotationXY)
				{
					AnnotationXY ann = owner as AnnotationXY;

					// Flag bit 8192 sends the named property to ChangeAnnotationOrder. Any other annotation change
					// frees its draw data with PropertyChanged.
					if ((flags & 8192U) == 8192U)
						ChangeAnnotationOrder(ann, propertyName, this);
					else
						ann.FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.PropertyChanged);
				}
			}

			// When the child is the Y axis list itself or the layout's segment list, anapq
			// recomputes the graph segment info.
			if (child == m_listYAxes || (m_axisLayout is object && child == m_axisLayout.m_listYAxisSegments))
				anapq();

			// An axis child frees the draw data of all axes when margins auto-adjust, and
			// otherwise only its own draw data.
			if (child is AxisBase)
			{
				if (m_axisLayout is object && m_axisLayout.m_bAutoAdjustMargins)
				{
					FreeAxesDrawData();
					if (m_chart.IsValidRef(false))
						m_chart.m_titlePosition = null;
				}
				else
					((AxisBase)child).FreeDrawData();
			}
			else if (child is AxisLayout)
			{
				FreeAxesDrawData();

				if (m_axisLayout is object && m_axisLayout.m_bAutoAdjustMargins)
					FreeAllSeriesDrawData(false);

				if (m_chart.IsValidRef(false))
					m_chart.m_titlePosition = null;
			}

			// A change owned by the fill graph marks the map data dirty; flag bit 16384 further
			// down does the same for any owner.
			if (owner == m_fillGraph && m_chart.IsValidRef(false))
				m_chart.m_bMapDataDirty = true;

			// Auto placement compares the visible series count from anapr with the count stored on
			// the previous call. A changed count forces a full recalculation and cancels the
			// ClearItems that flag 65536 requests. Otherwise a SeriesTitle child only updates its
			// own item. Example: stored 3, now 4 visible, flag 65536 set: positions are
			// recalculated, ClearItems is skipped, and 4 is stored.
			if (m_autoLabelLocator is object && m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
			{
				int vcCount = anapr();
				bool bVrKickJavaUpdates = false;

				if ((flags & 65536U) == 65536U)
				{
					bVrKickJavaUpdates = true;
				}

				if (child is SeriesTitle || m_iCountVisibleSeries != vcCount)
				{
					if (m_iCountVisibleSeries != vcCount)
					{
						m_autoLabelLocator.FullRecalculatePositions();
						bVrKickJavaUpdates = false;
					}

					SeriesTitle title = child as SeriesTitle;

					if (title is object) m_autoLabelLocator.UpdateItemProperties(title);
				}

				// The count is stored on every call, so a given change in the count triggers only
				// one full recalculation.
				m_iCountVisibleSeries = vcCount;

				if (bVrKickJavaUpdates) m_autoLabelLocator.ClearItems();
			}

			// When the number of Y axis segments differs from the stored number, the new number is
			// stored and the chart releases its assets. An equal count does nothing.
			if (m_axisLayout is object && m_axisLayout.m_listYAxisSegments is object && m_iSegmentCount != m_axisLayout.m_listYAxisSegments.Count)
			{
				m_iSegmentCount = m_axisLayout.m_listYAxisSegments.Count;

				if (m_chart.IsValidRef(false)) m_chart.ReleaseAssets(false);
			}

			if ((flags & 16384U) == 16384U && m_chart.IsValidRef(false))
				m_chart.m_bMapDataDirty = true;

			// The base class receives this view as the owner instead of the original owner, with
			// the same child, flags and name.
			base.ChildPropertyChanged(this, child, flags, propertyName);
		}

		/// <summary>
		/// Refreshes m_drawRoundGsdi from GetGraphSegmentInfo. ChildPropertyChanged calls it when
		/// the Y axis list or the segment list is the child.
		/// </summary>
		internal void anapq()
		{
			m_drawRoundGsdi = GetGraphSegmentInfo();
		}

		/// <summary>
		/// Counts the visible series across GetAll2DSeries and returns 0 when there are none.
		/// ChildPropertyChanged compares the result with m_iCountVisibleSeries.
		/// </summary>
		internal int anapr()
		{
			int count = 0;

			foreach (SeriesBaseXY serie in GetAll2DSeries())
			{
				if (serie.m_bVisible) count++;
			}

			return count;
		}

		/// <summary>
		/// Builds one list from all series collections in a fixed type order, walking each
		/// collection from its last item to its first. Polygons, bands, constant lines and line
		/// collections are split by their behind flag. The items that are not behind open the list,
		/// and the behind items close it in reverse type order. Example: polygons P0 (behind) and
		/// P1 (not behind) put P1 first and P0 last.
		/// </summary>
		private List<SeriesBaseXY> BuildSeriesDrawOrder()
		{
			List<SeriesBaseXY> behinds = new List<SeriesBaseXY>();

			// iVcCount holds the line collection count and is reused by the behind pass near the
			// end, so both passes cover the same range.
			int iVcCount;

			int polygonVcCount = m_listPolygonSeries is object ? m_listPolygonSeries.Count : 0;
			for (int iVi = polygonVcCount - 1; iVi >= 0; iVi--)
			{
				if (!m_listPolygonSeries[iVi].m_bBehind) behinds.Add(m_listPolygonSeries[iVi]);
			}

			int bandVcCount = m_listBands is object ? m_listBands.Count : 0;
			for (int iVi = bandVcCount - 1; iVi >= 0; iVi--)
			{
				if (!m_listBands[iVi].m_bIsBehind) behinds.Add(m_listBands[iVi]);
			}

			int clVcCount;
			// This count is kept for the second, behind pass of constant lines.
			clVcCount = m_listConstantLineSeries.Count;
			for (int iVi = clVcCount - 1; iVi >= 0; iVi--)
			{
				if (!m_listConstantLineSeries[iVi].m_bIsBehind) behinds.Add(m_listConstantLineSeries[iVi]);
			}

			iVcCount = m_listLineCollections is object ? m_listLineCollections.Count : 0;
			for (int iVi = iVcCount - 1; iVi >= 0; iVi--)
			{
				if (!m_listLineCollections[iVi].m_bBehind) behinds.Add(m_listLineCollections[iVi]);
			}

			int stockStickVcCount;
			stockStickVcCount = m_listStockStickSeries.Count;
			for (int iVi = stockStickVcCount - 1; iVi >= 0; iVi--)
			{
				if (!m_listStockStickSeries[iVi].m_bBehindLineSeries) behinds.Add(m_listStockStickSeries[iVi]);
			}

			for (int iVi = (m_listDigitalLineSeries is object ? m_listDigitalLineSeries.Count : 0) - 1; iVi >= 0; iVi--)
			{
				behinds.Add(m_listDigitalLineSeries[iVi]);
			}

			for (int iVi = (m_listLiteFreeformLineSeries is object ? m_listLiteFreeformLineSeries.Count : 0) - 1; iVi >= 0; iVi--)
			{
				behinds.Add(m_listLiteFreeformLineSeries[iVi]);
			}

			for (int iVi = (m_listLiteLineSeries is object ? m_listLiteLineSeries.Count : 0) - 1; iVi >= 0; iVi--)
			{
				behinds.Add(m_listLiteLineSeries[iVi]);
			}

			for (int iVi = (m_listSampleDataBlockSeries is object ? m_listSampleDataBlockSeries.Count : 0) - 1; iVi >= 0; iVi--)
			{
				behinds.Add(m_listSampleDataBlockSeries[iVi]);
			}

			for (int iVi = (m_listFreeformPointLineSeries is object ? m_listFreeformPointLineSeries.Count : 0) - 1; iVi >= 0; iVi--)
			{
				behinds.Add(m_listFreeformPointLineSeries[iVi]);
			}

			for (int iVi = m_listPointLineSeries.Count - 1; iVi >= 0; iVi--)
			{
				behinds.Add(m_listPointLineSeries[iVi]);
			}

			for (int iVi = (m_listSampleDataSeries is object ? m_listSampleDataSeries.Count : 0) - 1; iVi >= 0; iVi--)
			{
				behinds.Add(m_listSampleDataSeries[iVi]);
			}

			for (int iVi = m_listAreaSeries.Count - 1; 0 <= iVi; iVi--)
			{
				behinds.Add(m_listAreaSeries[iVi]);
			}

			for (int iVi = m_listHighLowSeries.Count - 1; 0 <= iVi; iVi--)
			{
				behinds.Add(m_listHighLowSeries[iVi]);
			}

			// Second stock stick pass: sticks flagged behind line series go here, after the
			// high-low series and before the intensity and bar series, not at the very end.
			for (int iVi = stockStickVcCount - 1; iVi >= 0; iVi--)
			{
				if (m_listStockStickSeries[iVi].m_bBehindLineSeries) behinds.Add(m_listStockStickSeries[iVi]);
			}

			for (int iVi = m_listIntensityMeshSeries.Count - 1; iVi >= 0; iVi--)
			{
				behinds.Add(m_listIntensityMeshSeries[iVi]);
			}

			for (int iVi = (m_listIntensityGridSeries is object ? m_listIntensityGridSeries.Count : 0) - 1; iVi >= 0; iVi--)
			{
				behinds.Add(m_listIntensityGridSeries[iVi]);
			}

			for (int iVi = (m_listBarSeries is object ? m_listBarSeries.Count : 0) - 1; iVi >= 0; iVi--)
			{
				behinds.Add(m_listBarSeries[iVi]);
			}

			// From here the behind items are added in reverse type order: line collections,
			// constant lines, bands, then polygons last.
			for (int iVi = iVcCount - 1; iVi >= 0; iVi--)
			{
				if (m_listLineCollections[iVi].m_bBehind) behinds.Add(m_listLineCollections[iVi]);
			}

			for (int iVi = clVcCount - 1; iVi >= 0; iVi--)
			{
				if (m_listConstantLineSeries[iVi].m_bIsBehind) behinds.Add(m_listConstantLineSeries[iVi]);
			}

			for (int iVi = bandVcCount - 1; iVi >= 0; iVi--)
			{
				if (m_listBands[iVi].m_bIsBehind) behinds.Add(m_listBands[iVi]);
			}

			for (int iVi = polygonVcCount - 1; iVi >= 0; iVi--)
			{
				if (m_listPolygonSeries[iVi].m_bBehind) behinds.Add(m_listPolygonSeries[iVi]);
			}

			return behinds;
		}

		/// <summary>
		/// Returns false at once for a null buffer, a buffer index outside 0..1, or an empty series
		/// list; the out flag is set to false first, so it has a value on every exit. For the
		/// remaining series it returns true when a block series reports updates through inhwj for
		/// alX, alY, or when a series with valid axes is visible and has points.
		/// </summary>
		internal bool anapt<TSeries>(double alX, double alY, IDisposable avVkUploadBuffer, int aj_bufferToUse, int alBandBufferIndex, List<TSeries> alBehinds, out bool alHadUpdatesInSurface) where TSeries : SeriesBaseXY
		{
			alHadUpdatesInSurface = false;

			if (avVkUploadBuffer is null) return false;

			if (aj_bufferToUse < 0 || 1 < aj_bufferToUse) return false;

			if (alBehinds.Count < 1) return false;

			bool alResult = false;

			foreach (var series in alBehinds)
			{
				// Series with a negative X or Y index are skipped. For the others, an axis check
				// that fails throws ChartException with InvalidAxisIndexForSeries.
				if (series.m_iAssignXAxisIndex >= 0 && series.m_iAssignYAxisIndex >= 0)
				{
					// A series for which muant(this) returns false is attached to this view before
					// its axes are checked.
					if (!series.muant(this)) series.SetSubNodeOwners(this);
					if (!CheckAndUpdateSeriesXAxis(series))
						throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tastd.anfys(65143), false);

					if (series.m_axisX is object && series.m_iAssignXAxisIndex >= 0)
					{
						if (!CheckAndUpdateSeriesYAxis(series))
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tastd.anfys(65500), false);

						if (series.m_axisY is object && series.m_iAssignYAxisIndex >= 0)
						{
							// Only block series can set alHadUpdatesInSurface; it stays true once
							// set.
							if (series is BlockSeriesBase)
							{
								if ((series as BlockSeriesBase).inhwj(alX, alY))
								{
									alHadUpdatesInSurface = true;
									alResult = true;
								}
							}
							else
								Debugger.Break();

							// Being visible with at least one point also makes the result true,
							// even without surface updates.
							alResult |= series.m_bVisible && series.GetPointCount() > 0;
							if (series is object) series.SetSubNodeOwners(this);
						}
					}
				}
			}
			return alResult || alHadUpdatesInSurface;
		}

		/// <summary>
		/// Check if changes happened after Timer1 round.
		/// </summary>
		internal override bool SetSubNodeOwners(IChartNodeInt node)
		{
			// Starts from the base result and ORs in each sub-node's own result, so one changed
			// node makes the whole pass report a change. The count fields for annotations, axes,
			// series, cursors and event markers hold the totals from the previous pass. A
			// difference sets the result and stores the new total, and for axes and series it also
			// frees draw data.
			bool avGotChanges = base.SetSubNodeOwners(node);

			// Creating a missing auto label locator counts as a change.
			if (m_autoLabelLocator is null) { CreateAutoLabelLocator(); avGotChanges = true; }

			if (m_barViewOptions is object) avGotChanges |= m_barViewOptions.SetSubNodeOwners(this);
			if (m_zoomPanOptions is object) avGotChanges |= m_zoomPanOptions.SetSubNodeOwners(this);

			foreach (LegendBoxXY legendBox in m_listLegendBoxes ?? Enumerable.Empty<LegendBoxXY>())
			{
				if (legendBox is object) avGotChanges |= legendBox.SetSubNodeOwners(this);
			}

			foreach (AxisY axisY in m_listYAxes ?? Enumerable.Empty<AxisY>())
			{
				if (axisY is object) avGotChanges |= axisY.SetSubNodeOwners(this);
			}

			foreach (AxisX axisX in m_listXAxes ?? Enumerable.Empty<AxisX>())
			{
				if (axisX is object) avGotChanges |= axisX.SetSubNodeOwners(this);
			}

			int nAnnotationsCount = m_listAnnotations is object ? m_listAnnotations.Count : 0;
			if (m_iPreviousAnnotationCount != nAnnotationsCount)
			{
				avGotChanges = true;
				m_iPreviousAnnotationCount = nAnnotationsCount;
			}

			foreach (AnnotationXY annotation in m_listAnnotations ?? Enumerable.Empty<AnnotationXY>())
			{
				if (annotation is object) avGotChanges |= annotation.SetSubNodeOwners(this);
			}

			if (m_autoLabelLocator is object) avGotChanges |= m_autoLabelLocator.SetSubNodeOwners(this);

			// Check if axis count changed
			int yAxisCount = m_listYAxes is object ? m_listYAxes.Count : 0;
			int xAxisCount = m_listXAxes is object ? m_listXAxes.Count : 0;
			// A change in either axis count frees axis, legend icon and series draw data, stores
			// both counts and refreshes the hint text; a null list counts as 0. Example: 2 Y axes
			// on the last pass and 1 now frees everything and stores 1.
			if (yAxisCount != m_iPreviousTimerRoundYAxisCount || xAxisCount != m_iPreviousTimerRoundXAxisCount)
			{
				FreeAxesDrawData();
				FreeAllLegendBoxIconData();
				FreeAllSeriesDrawData(false);
				m_iPreviousTimerRoundYAxisCount = yAxisCount;
				m_iPreviousTimerRoundXAxisCount = xAxisCount;
				avGotChanges = true;

				if (m_chart is object) m_chart.UpdateHintText();
			}

			IList<SeriesBaseXY> allSeries = GetAll2DSeries();
			int allSeriesCount = allSeries.Count;
			foreach (SeriesBaseXY series in allSeries)
			{
				if (series is object)
				{
					avGotChanges |= series.SetSubNodeOwners(this);
					// A series with no Y axis object assigns its own index to itself, which runs
					// the AssignYAxisIndex setter again. A series whose axis is missing from the Y
					// axis list gets -1.
					if (series.m_axisY is null)
					{
						series.AssignYAxisIndex = series.AssignYAxisIndex;
					}
					else if (series.m_axisY is object && m_listYAxes.IndexOf(series.m_axisY) < 0)
					{
						series.AssignYAxisIndex = -1;
					}

					if (series.m_axisX is null)
					{
						series.AssignXAxisIndex = series.AssignXAxisIndex;
					}
					else if (series.m_axisX is object)
					{
						// A null X axis list gives -1 here, which also resets the series' X index
						// to -1.
						if ((m_listXAxes is object ? m_listXAxes.IndexOf(series.m_axisX) : -1) < 0)
						{
							series.AssignXAxisIndex = -1;
						}
					}
				}
			}

			// Series deleted ?
			if (allSeriesCount != m_iPreviousSeriesCount)
			{
				// A changed series total, up or down, frees all series draw data and stores the
				// new total. Legend icons are freed only when at least one legend box is visible.
				bool bLegendBoxVisible = false;

				foreach (LegendBoxXY legendBox in m_listLegendBoxes ?? Enumerable.Empty<LegendBoxXY>())
				{
					if (legendBox.m_bVisible)
					{
						bLegendBoxVisible = true;
						break;
					}
				}

				if (bLegendBoxVisible) FreeAllLegendBoxIconData();
				FreeAllSeriesDrawData(false);
				m_iPreviousSeriesCount = allSeriesCount;
				avGotChanges = true;
			}

			// Added or removed cursors count as a change even when no single cursor reports one;
			// event markers below follow the same rule.
			int nCursorsCount = m_listCursors is object ? m_listCursors.Count : 0;
			if (m_iCursorCount != nCursorsCount)
			{
				avGotChanges = true;
				m_iCursorCount = nCursorsCount;
			}

			foreach (LineSeriesCursor cursor in m_listCursors ?? Enumerable.Empty<LineSeriesCursor>())
			{
				if (cursor is object) avGotChanges |= cursor.SetSubNodeOwners(this);
			}

			int nChartEventMarkersCount = m_listChartEventMarkers is object ? m_listChartEventMarkers.Count : 0;
			if (m_iChartEventMarkerCount != nChartEventMarkersCount)
			{
				avGotChanges = true;
				m_iChartEventMarkerCount = nChartEventMarkersCount;
			}

			foreach (var marker in m_listChartEventMarkers ?? Enumerable.Empty<ChartEventMarker>())
			{
				if (marker is object) avGotChanges |= marker.SetSubNodeOwners(this);
			}

			if (m_map is object) avGotChanges |= m_map.SetSubNodeOwners(this);

			if (m_axisLayout is object) avGotChanges |= m_axisLayout.SetSubNodeOwners(this);

			return avGotChanges;
		}
		#endregion

		#region View2D internal 

		/// <summary>
		/// Resize path. After the base step it recomputes auto label positions, refreshes the
		/// aspect ratio and sets the segment info and graph rectangle. Only then does it free the
		/// size-dependent draw data, so the rebuilt data uses the new geometry.
		/// </summary>
		internal override void amwle()
		{
			base.amwle();

			if (m_autoLabelLocator is object) m_autoLabelLocator.FullRecalculatePositions();

			if (m_zoomPanOptions is object)
				if (m_zoomPanOptions.m_aspectRatio is object)
					m_zoomPanOptions.m_aspectRatio.ViewManualARToCurrentARWH();

			m_drawRoundGsdi = GetGraphSegmentInfo();
			m_drawRoundGraphRect = anabg();

			FreeAxesDrawData();
			// Zeroes the value label maximum size on every axis, so the stored maximum starts
			// again from 0.
			ResetValueLabelMaxSizes();
			FreeBarSeriesDrawData();
			FreeAllLegendBoxIconData();
			FreeAllSeriesDrawData(false);
			FreeAnnotationDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.Resize);
			anapj();
		}
		#endregion

		/// <summary>
		/// Sets m_fValueLabelMaxSize to 0 on each Y axis and then on each X axis; a null list is
		/// skipped.
		/// </summary>
		private void ResetValueLabelMaxSizes()
		{
			if (m_listYAxes is object)
			{
				for (int i = m_listYAxes.Count, aviCounter = 0; aviCounter < i; aviCounter++)
				{
					m_listYAxes[aviCounter].m_fValueLabelMaxSize = 0f;
				}
			}

			if (m_listXAxes is object)
			{
				for (int i = m_listXAxes.Count, aviCounter = 0; aviCounter < i; aviCounter++)
				{
					m_listXAxes[aviCounter].m_fValueLabelMaxSize = 0f;
				}
			}
		}

		// GetMinMaxValuesForAllAxes: getAxisMinMaxValues' aspect-ratio step. The zooming info's ZoomStart/ZoomCurrent are
		// analn.anaru/anarv (set from the press and current points in getAxisMinMaxValues).
		private void GetMinMaxValuesForAllAxes(int minX, int minY, int maxX, int maxY, out double dYMin, out double dYMax, out double dXMin, out double dXMax, bool zoomOut, out AxisX xAxis, out AxisY yAxis)
		{
			// The aspect-ratio settings pick one X and one Y axis by index. When either axis list
			// is null, all four outputs are 0 and the method returns before any coordinate work.
			xAxis = m_listXAxes != null ? m_listXAxes[m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex] : null;
			yAxis = m_listYAxes != null ? m_listYAxes[m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex] : null;

			if (xAxis == null || yAxis == null)
			{
				dYMin = 0;
				dYMax = 0;
				dXMin = 0;
				dXMax = 0;
				return;
			}
            // A rectangle one pixel wide or less, or inverted, is widened to 2 pixels from its
            // minimum so its sizes stay positive. Example: minX 100 and maxX 100 give maxX 102.
            if (maxX - 1 <= minX)
				maxX = minX + 2;
            if (maxY - 1 <= minY)
				maxY = minY + 2;

			RectangleZoomMode rectZoomMode = m_zoomPanOptions.m_rectangleZoomMode;
			bool bLimitInsideScreen = m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph;

			// The client size leaves out the margins and 2 more pixels. Example: width 800 with
			// margins 50 and 30 gives 718; height 600 with margins 20 and 40 gives 538, a ratio of
			// about 1.335.
			double iClientWidth = m_chart.m_iClientSizeW - m_iMarginLeft - m_iMarginRight - 2;
			double iClientHeight = m_chart.m_iClientSizeH - m_iMarginTop - m_iMarginBottom - 2;
			double clientAspectRatio = iClientWidth / iClientHeight;

			double width = maxX - minX;
			double height = maxY - minY;

            // When zooming around the origin, each axis that the mode does not exclude gets an
            // extent of twice the pixel distance from the origin to anarv, ending at the larger of
            // the two. Example: origin pixel 300 and anarv.X 250 give iWidth 50, maxX 300 and minX
            // 200.
            if (m_zoomPanOptions.IsZoomingAroundOrigin())
            {
                if (rectZoomMode != RectangleZoomMode.AboutYAxisZoomOrigin)
                {
                    float origCoord = xAxis.mtyav(xAxis.m_dZoomOrigin, false);
                    if (origCoord < analn.anarv.X)
                    {
                        maxX = (int)analn.anarv.X;
                    }
                    else
                    {
                        maxX = (int)origCoord;
                    }
                    int iWidth = (int)(origCoord - analn.anarv.X);
                    if (iWidth < 0)
                        iWidth = -iWidth;

                    minX = maxX - 2 * iWidth;
                    width = maxX - minX;
                }

                if (rectZoomMode != RectangleZoomMode.AboutXAxisZoomOrigin)
                {
                    float origCoord = yAxis.ValueToCoordNonDPI(yAxis.m_dZoomOrigin);
                    if (origCoord < analn.anarv.Y)
                    {
                        maxY = (int)analn.anarv.Y;
                    }
                    else
                    {
                        maxY = (int)origCoord;
                    }
                    int iHeight = (int)(analn.anarv.Y - origCoord);
                    if (iHeight < 0)
						iHeight = -iHeight;

                    minY = maxY - 2 * iHeight;
                    height = maxY - minY;
                }
            }

			// One side is enlarged to match the client ratio; neither side shrinks here. Example:
			// 100 by 100 with ratio 1.335 gives width 133.5 and height 100.
			if (width < height * clientAspectRatio)
			{
				width = height * clientAspectRatio;
			}
			else
			{
				height = width / clientAspectRatio;
			}

			// With the limit on, a rectangle larger than the client area is scaled down on both
			// sides by the same factor, so the ratio is kept. Example: width 900 with client width
			// 718 scales both sides by about 0.798.
			if (bLimitInsideScreen)
			{
				if (iClientWidth < width)
				{
					double multi = iClientWidth / width;
					width = iClientWidth;
					height *= multi;
				}
				if (iClientHeight < height)
				{
					double multi = iClientHeight / height;
					height = iClientHeight;
					width *= multi;
				}
			}

			// The three free modes start each side at anaru and extend toward anarv. Each
			// about-origin mode centres the axes it names on their zoom origin pixels and anchors
			// any other axis at anaru. A mode not listed keeps the coordinates computed above. The
			// int casts truncate, so a width of 133.5 becomes 133 pixels.
			switch (rectZoomMode)
			{
				case RectangleZoomMode.Horizontal:
				{
					if (analn.anaru.X < analn.anarv.X)
					{
						minX = (int)analn.anaru.X;
						maxX = minX + (int)width;
					}
					else
					{
						maxX = (int)analn.anaru.X;
						minX = maxX - (int)width;
					}
					if (analn.anaru.Y < analn.anarv.Y)
					{
						minY = (int)analn.anaru.Y;
						maxY = minY + (int)height;
					}
					else
					{
						maxY = (int)analn.anaru.Y;
						minY = maxY - (int)height;
					}
					break;
				}
				case RectangleZoomMode.Vertical:
				{
					if (analn.anaru.X < analn.anarv.X)
					{
						minX = (int)analn.anaru.X;
						maxX = minX + (int)width;
					}
					else
					{
						maxX = (int)analn.anaru.X;
						minX = maxX - (int)width;
					}
					if (analn.anaru.Y < analn.anarv.Y)
					{
						minY = (int)analn.anaru.Y;
						maxY = minY + (int)height;
					}
					else
					{
						maxY = (int)analn.anaru.Y;
						minY = maxY - (int)height;
					}
					break;
				}
				case RectangleZoomMode.HorizontalAndVertical:
				{
					if (analn.anaru.X < analn.anarv.X)
					{
						minX = (int)analn.anaru.X;
						maxX = minX + (int)width;
					}
					else
					{
						maxX = (int)analn.anaru.X;
						minX = maxX - (int)width;
					}
					if (analn.anaru.Y < analn.anarv.Y)
					{
						minY = (int)analn.anaru.Y;
						maxY = minY + (int)height;
					}
					else
					{
						maxY = (int)analn.anaru.Y;
						minY = maxY - (int)height;
					}
					break;
				}
				case RectangleZoomMode.AboutXAxisZoomOrigin:
				{
					minX = (int)(xAxis.mtyav(xAxis.m_dZoomOrigin, false) - width / 2);
					maxX = minX + (int)width;
					if (analn.anarv.Y < analn.anaru.Y)
					{
						maxY = (int)analn.anaru.Y;
						minY = maxY - (int)height;
					}
					else
					{
						minY = (int)analn.anaru.Y;
						maxY = minY + (int)height;
					}
					break;
				}
				case RectangleZoomMode.AboutYAxisZoomOrigin:
				{
					minY = (int)(yAxis.ValueToCoordNonDPI(yAxis.m_dZoomOrigin) - height / 2);
					maxY = minY + (int)height;
					if (analn.anarv.X < analn.anaru.X)
					{
						maxX = (int)analn.anaru.X;
						minX = maxX - (int)width;
					}
					else
					{
						minX = (int)analn.anaru.X;
						maxX = minX + (int)width;
					}
					break;
				}
				case RectangleZoomMode.AboutXYZoomOrigin:
				{
					minX = (int)(xAxis.mtyav(xAxis.m_dZoomOrigin, false) - width / 2);
					maxX = minX + (int)width;
					minY = (int)(yAxis.ValueToCoordNonDPI(yAxis.m_dZoomOrigin) - height / 2);
					maxY = minY + (int)height;
					break;
				}
			}

			// Clamping moves an edge that is out of bounds back to the graph border and moves the
			// opposite edge by the same size. The right and bottom checks run last, so they decide
			// when the rectangle is larger than the space.
			if (bLimitInsideScreen)
			{
				if (minX < m_iMarginLeft - 1)
				{
					minX = m_iMarginLeft - 1;
					maxX = minX + (int)width;
				}
				if (minY < m_iMarginTop + 1)
				{
					minY = m_iMarginTop + 1;
					maxY = minY + (int)height;
				}
				if (m_chart.m_iClientSizeW - m_iMarginRight - 1 < maxX)
				{
					maxX = m_chart.m_iClientSizeW - m_iMarginRight - 1;
					minX = maxX - (int)width;
				}
				if (m_chart.m_iClientSizeH - m_iMarginBottom - 1 < maxY)
				{
					maxY = m_chart.m_iClientSizeH - m_iMarginBottom - 1;
					minY = maxY - (int)height;
				}
			}

			// The outputs follow pixel order, not value order: dYMin comes from the smaller pixel
			// Y, and dXMin from the smaller pixel X.
			xAxis.CoordToValue(minX, out dXMin, false, false);
			yAxis.CoordToValue(minY, out dYMin, false);

			xAxis.CoordToValue(maxX, out dXMax, false, false);
			yAxis.CoordToValue(maxY, out dYMax, false);
		}

		// anapj: the Resize override's last step; frees the static X grid draw data.
		internal void anapj()
		{
			// Disposes and nulls the major and minor grid draw data held in each X axis'
			// m_triggering. A null list and axes without m_triggering are skipped.
			if (m_listXAxes == null)
				return;
			foreach (AxisX itemX in m_listXAxes)
			{
				if (itemX.m_triggering != null)
				{
					ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref itemX.m_triggering.m_ddMajorGrid);
					ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref itemX.m_triggering.m_ddMinorGrid);
				}
			}
		}

		// The zoom and pan range steps are ApplyZoomedRanges / ApplyZoomedRange (ViewXY.ZoomAndPan), the three RestoreDefaultRanges
		// and ClearAxisSelections (Views/ViewXY.cs); UnlockChartIfLockedByThisView ends a zoom. The draw data frees are
		// ViewXY.FreeAndDispose's FreeBarSeriesDrawData / FreeAnnotationDrawData / FreeAxisDrawData(AxisY) / FreeAxisDrawData(AxisX, bool);
		// ViewXY.ZoomAreaCalculation's SetupDrawAreaRestrictions keeps the mouse inside the graph and ViewXY.ZoomAndPan's ZoomByMouse zooms.

		/// <summary>
		/// Cancels the ongoing rectangle zooming.
		/// </summary>
		public void CancelRectangleZooming()
		{
			// Runs only while zooming. It sets the cancel flag, frees the zoom draw data, returns
			// to Idle and sends a notification with flags 0 and an empty name. Only the checks in
			// ChildPropertyChanged that do not depend on flags or axis types can act on that
			// notification.
			if (ZoomPanState == ZoomPanState2D.Zooming)
			{
				m_bCancelZooming = true;
				FreeZoomDrawData();
				ZoomPanState = ZoomPanState2D.Idle;
				ChildPropertyChanged(this, this, 0, "");
			}
		}
		// Disposes the data cursor items' draw data under the callers' name (ViewXY.FreeAndDispose FreeDrawData and Dispose);
		// DataCursor.UpdateTrackingState(bool) releases them (DataCursor3D/Smith override it).
		private void FreeAndClearPersistentSeriesRenderingModificationLayers(bool disposing)
		{
			// Passes disposing to the data cursor's UpdateTrackingState; with no data cursor
			// nothing happens.
			if (m_dataCursor != null)
			{
				m_dataCursor.UpdateTrackingState(disposing);
			}
		}
		#endregion
		// ViewXY.Initialize calls this as ResizeInnerBorders; analq/analp are m_listMousedXAxisTitles/m_listMousedYAxisTitles.
		/// <summary>
		/// Each buffer list is disposed before it is replaced, so old items are not left
		/// undisposed.
		/// </summary>
		internal void anapv()
		{
			// After the call all five lists are new and empty, whether they were null or filled
			// before.
			if (m_listBandTitles is object) m_listBandTitles.DisposeAllAndClear();
			m_listBandTitles = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();

			if (m_listMousedXAxisTitles is object) m_listMousedXAxisTitles.DisposeAllAndClear();
			m_listMousedXAxisTitles = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();

			if (m_listMousedYAxisTitles is object) m_listMousedYAxisTitles.DisposeAllAndClear();
			m_listMousedYAxisTitles = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();

			if (m_listPolygonSeriesTitles is object) m_listPolygonSeriesTitles.DisposeAllAndClear();
			m_listPolygonSeriesTitles = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();

			if (m_listSeriesTitles is object) m_listSeriesTitles.DisposeAllAndClear();
			m_listSeriesTitles = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
		}
	}
}
