/*
 * Keeps the XY view consistent with its child objects and holds some of its zoom and layout entry
 * points. ysris takes one change notification and, based on the changed object, the sender and the
 * flag bits, frees cached draw data, recomputes layout and margins, and updates series title
 * placement before passing the call on to the base class. ysrit links options, legend boxes, axes,
 * annotations, series, cursors, markers, the map and the axis layout to this view as owner. It
 * also compares stored member counts with the current ones and reports whether anything changed.
 * rovqe resets derived state in a fixed order, rovpj builds a layered list of all series, and the
 * zoom methods restore or cancel zoom state and then raise a change notification through ysris.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Diagnostics;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
	/// <summary>
	/// LanneRen graph view.
	/// </summary>
	public partial class ViewXY : View2D
	{
		/// <summary>
		/// Handles one change notification in three stages: a test on the type of changedObject, a
		/// test on the type of sender, and then general checks on flags and cached counts. The
		/// stages are independent, so one call can run a branch from each when sender and
		/// changedObject differ, and it always ends by forwarding to the base class.
		/// </summary>
		[Description("Child property has changed.")]		
		internal override void ysris(object sender, object changedObject, UInt32 changeFlags, string propertyName)
		{
			if (changedObject is AxisX)
			{
				//	PROPERTY VALUE CHANGED					
				if ((changeFlags & (int)PropertyChangeFlags.Range) == (int)PropertyChangeFlags.Range)
				{
					// A range change on an X axis turns off every mouse button that is mapped to
					// Zoom and leaves other mappings as they are. For example, if left is Zoom and
					// right is Pan, only left becomes None.
					if (m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom) { m_zoomPanOptions.m_mouseButtonActionLeft = UserInteractiveDeviceButtonAction.None; }
					if (m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom) { m_zoomPanOptions.m_mouseButtonActionMiddle = UserInteractiveDeviceButtonAction.None; }
					if (m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom) { m_zoomPanOptions.m_mouseButtonActionRight = UserInteractiveDeviceButtonAction.None; }
				}
				if (m_axisLayout != null && m_axisLayout.m_bAutoAdjustMargins)
				{
					// With auto-adjusted margins, a change to one X axis makes every X axis in the
					// list drop its draw data, not only the changed one. A null list is treated as
					// empty.
					foreach (AxisX x in m_listXAxes ?? Enumerable.Empty<AxisX>())
					{
						x.FreeDrawData();
					}
				}
			}
			else if (changedObject is AxisY)
			{
				//	PROPERTY VALUE CHANGED	
				if (m_axisLayout != null && m_axisLayout.m_bAutoAdjustMargins)
				{
					// Same as for X axes, except that rovpd is also called for each Y axis.
					foreach (AxisY ay in m_listYAxes ?? Enumerable.Empty<AxisY>())
					{
						ay.FreeDrawData();
						rovpd(ay);
					}
				}
			}
			else if (changedObject is AutoYFit)
			{
				//	PROPERTY VALUE CHANGED	
				if ((changeFlags & (int)PropertyChangeFlags.ChildPropertyValueChanged) == (int)PropertyChangeFlags.ChildPropertyValueChanged)
				{
					// Fitting runs only when auto Y fit is enabled and tcwxo.hqdps accepts nvjeq.
					// The increment and the decrement of nvjeq.oapfx bracket the whole fit loop,
					// each under the nvjeq.oapen lock, and must stay paired.
					if (m_zoomPanOptions.m_autoYFit.m_bEnabled && tcwxo.hqdps(nvjeq, false))
					{
						lock (nvjeq.oapen)
						{
							nvjeq.oapfx++;
						}
						foreach (AxisY ay in m_listYAxes ?? Enumerable.Empty<AxisY>())
						{
							// An axis is fitted when the options target all Y axes or when the
							// axis itself allows auto fit. The bFitted result is not read here.
							if (m_zoomPanOptions.m_autoYFit.m_bTargetAllYAxes || ay.m_bAllowAutoYFit)
							{
								Boolean bFitted;
								ay.umqed(false, m_zoomPanOptions.m_autoYFit.m_dMarginPercent, 0, out bFitted, m_zoomPanOptions.m_autoYFit.m_bThorough, m_zoomPanOptions.m_bIgnoreZerosInLogFit, false, 0.0, 0.0);
							}
						}
						lock (nvjeq.oapen)
						{
							nvjeq.oapfx--;
						}
					}
				}
			}
			else if (changedObject is YAxisSegment)
			{
				//	Property value changed or property value added or property value removed.
				if ((m_axisLayout != null) && (m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented))
				{
					// Segment changes recompute the layout only when Y axes are segmented, but
					// nvjeq.oapdi is cleared in either layout mode.
					yipqa();
					urszq(false);
				}
				if (tcwxo.hqdps(nvjeq, false))
				{
					nvjeq.oapdi = null;
				}
			}

			//	View RENDERING DIMENSIONS CHANGED.
			if ((changeFlags & (int)PropertyChangeFlags.RenderingDimensions) == (int)PropertyChangeFlags.RenderingDimensions)
			{
				// ORs the tcwya.pjhdk bit into nvjjh and keeps any bits already set.
				nvjjh |= tcwya.pjhdk;
			}


			if (sender is SeriesBaseXY)
			{
				if ((changeFlags & (int)PropertyChangeFlags.MultipleArgumentIndexChange) == (int)PropertyChangeFlags.MultipleArgumentIndexChange)
				{
					SeriesBaseXY seriesXYValueChanged = sender as SeriesBaseXY;
					// The series' legend box index is only checked against the upper bound of the
					// list before it is used. ylsdw runs only when that box exists and is visible.
					if (m_listLegendBoxes != null && seriesXYValueChanged.m_iLegendBoxIndex < m_listLegendBoxes.Count)
					{
						LegendBoxXY legendBox = m_listLegendBoxes[seriesXYValueChanged.m_iLegendBoxIndex];
						if (legendBox != null)
						{
							if (legendBox.m_bVisible)
							{
								seriesXYValueChanged.ylsdw();
							}
						}
					}
				}
				if (changedObject is SeriesTitle)
				{
					SeriesTitle seriesTitle = changedObject as SeriesTitle;
					// onthw is used only for titles whose automatic placement is off; auto-placed
					// titles are handled by the locator block further down.
					if (!seriesTitle.m_bAutoPlacement)
					{
						m_autoLabelLocator.onthw(seriesTitle);
					}
				}
				// A data buffer update frees the draw data of the sending series according to its
				// type, and the first matching type test wins. Bar series instead call rovpb,
				// which works at view level. Sender types not listed here are left as they are.
				if ((changeFlags & (int)PropertyChangeFlags.SeriesDataBufferUpdate) == (int)PropertyChangeFlags.SeriesDataBufferUpdate)
				{
					if (sender is PointLineSeriesBase)
					{
						((PointLineSeriesBase)sender).FreeDrawData(false);
					}
					else if (sender is ConstantLine)
					{
						((ConstantLine)sender).FreeDrawData(false);
					}
					else if (sender is BarSeries)
					{
						rovpb();
					}
					else if (sender is Band)
					{
						((Band)sender).FreeDrawData(false);
					}
					else if (sender is IntensitySeriesBase)
					{
						((IntensitySeriesBase)sender).FreeDrawData(false);
					}
					else if (sender is PolygonSeries)
					{
						((PolygonSeries)sender).FreeDrawData(false);
					}
					else if (sender is StockSeries)
					{
						((StockSeries)sender).FreeDrawData(false);
					}
					else if (sender is LineCollection)
					{
						((LineCollection)sender).FreeDrawData(false);
					}
				}
			}
			else if (sender is AxisY)
			{
				// Both flag tests below are checked separately, so one notification can run rovpd
				// and also free the annotations that are tied to this axis.
				if ((changeFlags & (uint)PropertyChangeFlags.AxisPropertiesThatCauseSwitchingBackToNormalSizeAdjust) == (uint)PropertyChangeFlags.AxisPropertiesThatCauseSwitchingBackToNormalSizeAdjust)
				{
					rovpd((AxisY)sender);
				}
				if ((changeFlags & (uint)PropertyChangeFlags.AxisPositionByValue) == (uint)PropertyChangeFlags.AxisPositionByValue)
				{
					foreach (AnnotationXY annotation in m_listAnnotations ?? Enumerable.Empty<AnnotationXY>())
					{
						// Only annotations whose nvjga refers to this exact Y axis instance are
						// freed, and they use the tcwyb.ookmi mode.
						if (annotation.nvjga == sender)
						{
							annotation.FreeDrawData(tcwyb.ookmi);
						}
					}
				}
				if (m_axisLayout != null && m_axisLayout.m_bAutoAdjustMargins)
				{
					yipqa();
					urszq(false);
					if (tcwxo.hqdps(nvjeq, false))
					{
						nvjeq.oapdi = null;
					}
				}
			}
			else if (sender is AxisX)
			{
				// The two size-adjust flag tests are independent. If a change carries both flag
				// groups, rovpe runs twice, first with false and then with true.
				if ((changeFlags & (uint)PropertyChangeFlags.AxisPropertiesThatCauseSwitchingBackToNormalSizeAdjust) == (uint)PropertyChangeFlags.AxisPropertiesThatCauseSwitchingBackToNormalSizeAdjust)
				{
					rovpe((AxisX)sender, false);
				}
				if ((changeFlags & (uint)PropertyChangeFlags.AxisPropertiesThatCauseSwitchingBackToRapidResponseSizeAdjust) == (uint)PropertyChangeFlags.AxisPropertiesThatCauseSwitchingBackToRapidResponseSizeAdjust)
				{
					rovpe((AxisX)sender, true);
				}
				if ((changeFlags & (uint)PropertyChangeFlags.AxisPositionByValue) == (uint)PropertyChangeFlags.AxisPositionByValue)
				{
					foreach (AnnotationXY annotation in m_listAnnotations ?? Enumerable.Empty<AnnotationXY>())
					{
						// Uses the same matching as for Y axes, but compares against the
						// annotation's nvjfz.
						if (annotation.nvjfz == sender)
						{
							annotation.FreeDrawData(tcwyb.ookmi);
						}
					}
				}
				if (m_axisLayout != null && m_axisLayout.m_bAutoAdjustMargins)
				{
					yipqa();
					if (tcwxo.hqdps(nvjeq, false))
					{
						nvjeq.oapdi = null;
					}
				}
			}
			else if (sender is BarViewOptions)
			{
				rovpb();
			}
			else if (sender is LegendBoxBase)
			{
				sdrmf();
			}
			else if (sender is AnnotationXY)
			{
				AnnotationXY ah = (AnnotationXY)sender;
				// A text content change goes to sdrlw with the property name. Any other annotation
				// change frees the annotation's draw data with tcwyb.ookmh.
				if ((changeFlags & (uint)PropertyChangeFlags.AnnotationTextContentPropertyChanged) == (uint)PropertyChangeFlags.AnnotationTextContentPropertyChanged)
				{
					sdrlw(ah, propertyName, this);
				}
				else
				{
					ah.FreeDrawData(tcwyb.ookmh);
				}
			}

			// These are reference comparisons against the list objects themselves, so only changes
			// reported for the Y axis list or the segment list refresh the segment info.
			if (changedObject == m_listYAxes || (m_axisLayout != null && changedObject == m_axisLayout.m_listYAxisSegments))
			{
				rovph();
			}

			//	AUTO MARGIN IMPLEMENTATION.
			//	This insures that also chart margins are updated in design time when axis or axislayout properties are changed.
			if (changedObject is AxisBase)
			{
				// Any axis as changedObject passes through here, including axes already handled
				// above. With auto margins the layout is recomputed; otherwise only that axis
				// drops its draw data.
				if (m_axisLayout != null && m_axisLayout.m_bAutoAdjustMargins)
				{
					yipqa();
					if (tcwxo.hqdps(nvjeq, false))
					{
						nvjeq.oapdi = null;
					}
				}
				else
				{
					((AxisBase)changedObject).FreeDrawData();
				}
			}
			else if (changedObject is AxisLayout)
			{
				// A layout change always calls yipqa, and calls urszq only when auto margins are
				// enabled.
				yipqa();
				if (m_axisLayout != null && m_axisLayout.m_bAutoAdjustMargins)
				{
					urszq(false);
				}
				if (tcwxo.hqdps(nvjeq, false))
				{
					nvjeq.oapdi = null;
				}
			}

			if (sender == m_fillGraph)
			{
				if (tcwxo.hqdps(nvjeq, false))
				{
					nvjeq.oapit = true;
				}
			}

			if (m_autoLabelLocator != null && m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
			{
				// m_iCountVisibleSeries holds the count from the previous notification. If it was
				// 3 and one series is hidden, rovpi returns 2, so ontfy runs, the full relocation
				// from ontfz is cancelled even when the construction flag is set, and 2 is stored.
				Int32 iCountVisibleSeries = rovpi();
				bool bReLocateAllSeriesTitles = false;
				//	AXIS COUNT CHANGED.
				if ((changeFlags & (uint)PropertyChangeFlags.AxisConstructionPropertyChanged) == (uint)PropertyChangeFlags.AxisConstructionPropertyChanged)
				{
					bReLocateAllSeriesTitles = true;
				}
				if (changedObject is SeriesTitle || m_iCountVisibleSeries != iCountVisibleSeries)
				{
					if (m_iCountVisibleSeries != iCountVisibleSeries)
					{
						m_autoLabelLocator.ontfy();
						bReLocateAllSeriesTitles = false;
					}
					SeriesTitle seriesTitle = changedObject as SeriesTitle;
					if (seriesTitle != null)
					{
						m_autoLabelLocator.onthx(seriesTitle);
					}
				}
				m_iCountVisibleSeries = iCountVisibleSeries;
				if (bReLocateAllSeriesTitles)
				{
					m_autoLabelLocator.ontfz();
				}
			}
			// nvjli caches the last seen segment count, so qbtwj(false) runs only once per change
			// in the number of segments.
			if (m_axisLayout != null && m_axisLayout.m_listYAxisSegments != null && nvjli != m_axisLayout.m_listYAxisSegments.Count)
			{
				nvjli = m_axisLayout.m_listYAxisSegments.Count;
				if (tcwxo.hqdps(nvjeq, false))
				{
					nvjeq.qbtwj(false);
				}
			}
			//	Child property value added or removed.
			if ((changeFlags & (uint)PropertyChangeFlags.ChildPropertyValueAddedOrRemoved) == (uint)PropertyChangeFlags.ChildPropertyValueAddedOrRemoved)
			{
				if (tcwxo.hqdps(nvjeq, false))
				{
					nvjeq.oapit = true;
				}
			}

			// The base class receives this view as the sender, whatever the original sender was.
			base.ysris(this, changedObject, changeFlags, propertyName);
		}
		/// <summary>
		/// Stores a fresh GetGraphSegmentInfo result in nvjlv.
		/// </summary>
		internal void rovph()
		{
			nvjlv = GetGraphSegmentInfo();
		}

		/// <summary>
		/// Counts the series from GetAll2DSeries whose m_bVisible is set, and returns 0 when there
		/// are none.
		/// </summary>
		internal int rovpi()
		{
			int iCountRes = 0;
			foreach (SeriesBaseXY s in GetAll2DSeries())
			{
				if (s.m_bVisible)
				{
					iCountRes++;
				}
			}
			return iCountRes;
		}
		/// <summary>
		/// Builds one list of all series in layered order. First come the polygons, bands, constant
		/// lines, line collections and stock series that are not behind. Then come the digital,
		/// lite freeform, lite line, sample data block, freeform point line, point line, sample
		/// data, area and high-low series. Then the stock series behind line series, intensity
		/// mesh, intensity grid and bar series. Last come the behind line collections, constant
		/// lines, bands and polygons, mirroring the front group. Each list is walked from its last
		/// item to its first.
		/// </summary>
		private List<SeriesBaseXY> rovpj()
		{
			List<SeriesBaseXY> result = new List<SeriesBaseXY>();
			int i1 = m_listPolygonSeries != null ? m_listPolygonSeries.Count : 0;
			for (int i = i1 - 1; i >= 0; i--)
			{
				if (!m_listPolygonSeries[i].m_bBehind)
				{
					result.Add(m_listPolygonSeries[i]);
				}
			}
			int i2 = m_listBands != null ? m_listBands.Count : 0;
			for (int i = i2 - 1; i >= 0; i--)
			{
				if (!m_listBands[i].m_bIsBehind)
				{
					result.Add(m_listBands[i]);
				}
			}
			// The constant line, stock, point line, area, high-low and intensity mesh lists are
			// read without a null check, so they must exist when this runs.
			int i3 = m_listConstantLineSeries.Count;
			for (int i = i3 - 1; i >= 0; i--)
			{
				if (!m_listConstantLineSeries[i].m_bIsBehind)
				{
					result.Add(m_listConstantLineSeries[i]);
				}
			}
			int i4 = m_listLineCollections != null ? m_listLineCollections.Count : 0;
			for (int i = i4 - 1; i >= 0; i--)
			{
				if (!m_listLineCollections[i].m_bBehind)
				{
					result.Add(m_listLineCollections[i]);
				}
			}
			int i5 = m_listStockStickSeries.Count;
			for (int i = i5 - 1; i >= 0; i--)
			{
				if (!m_listStockStickSeries[i].m_bBehindLineSeries)
				{
					result.Add(m_listStockStickSeries[i]);
				}
			}
			int i6 = m_listDigitalLineSeries != null ? m_listDigitalLineSeries.Count : 0;
			for (int i = i6 - 1; i >= 0; i--)
			{
				result.Add(m_listDigitalLineSeries[i]);
			}
			int i7 = m_listLiteFreeformLineSeries != null ? m_listLiteFreeformLineSeries.Count : 0;
			for (int i = i7 - 1; i >= 0; i--)
			{
				result.Add(m_listLiteFreeformLineSeries[i]);
			}
			int i8 = m_listLiteLineSeries != null ? m_listLiteLineSeries.Count : 0;
			for (int i = i8 - 1; i >= 0; i--)
			{
				result.Add(m_listLiteLineSeries[i]);
			}
			int i9 = m_listSampleDataBlockSeries != null ? m_listSampleDataBlockSeries.Count : 0;
			for (int i = i9 - 1; i >= 0; i--)
			{
				result.Add(m_listSampleDataBlockSeries[i]);
			}
			int i10 = m_listFreeformPointLineSeries != null ? m_listFreeformPointLineSeries.Count : 0;
			for (int i = i10 - 1; i >= 0; i--)
			{
				result.Add(m_listFreeformPointLineSeries[i]);
			}
			for (int i = m_listPointLineSeries.Count - 1; i >= 0; i--)
			{
				result.Add(m_listPointLineSeries[i]);
			}
			int i11 = m_listSampleDataSeries != null ? m_listSampleDataSeries.Count : 0;
			for (int i = i11 - 1; i >= 0; i--)
			{
				result.Add(m_listSampleDataSeries[i]);
			}
			for (int i = m_listAreaSeries.Count - 1; 0 <= i; i--)
			{
				result.Add(m_listAreaSeries[i]);
			}
			for (int i = m_listHighLowSeries.Count - 1; 0 <= i; i--)
			{
				result.Add(m_listHighLowSeries[i]);
			}
			// Reuses i5 from the first stock pass. This second pass takes only the stock series
			// with m_bBehindLineSeries set, so each stock series is added exactly once.
			for (int i = i5 - 1; i >= 0; i--)
			{
				if (m_listStockStickSeries[i].m_bBehindLineSeries)
				{
					result.Add(m_listStockStickSeries[i]);
				}
			}
			for (int i = m_listIntensityMeshSeries.Count - 1; i >= 0; i--)
			{
				result.Add(m_listIntensityMeshSeries[i]);
			}
			int i12 = m_listIntensityGridSeries != null ? m_listIntensityGridSeries.Count : 0;
			for (int i = i12 - 1; i >= 0; i--)
			{
				result.Add(m_listIntensityGridSeries[i]);
			}
			int i13 = m_listBarSeries != null ? m_listBarSeries.Count : 0;
			for (int i = i13 - 1; i >= 0; i--)
			{
				result.Add(m_listBarSeries[i]);
			}
			for (int i = i4 - 1; i >= 0; i--)
			{
				if (m_listLineCollections[i].m_bBehind)
				{
					result.Add(m_listLineCollections[i]);
				}
			}
			for (int i = i3 - 1; i >= 0; i--)
			{
				if (m_listConstantLineSeries[i].m_bIsBehind)
				{
					result.Add(m_listConstantLineSeries[i]);
				}
			}
			for (int i = i2 - 1; i >= 0; i--)
			{
				if (m_listBands[i].m_bIsBehind)
				{
					result.Add(m_listBands[i]);
				}
			}
			for (int i = i1 - 1; i >= 0; i--)
			{
				if (m_listPolygonSeries[i].m_bBehind)
				{
					result.Add(m_listPolygonSeries[i]);
				}
			}

			return result;
		}
		/// <summary>
		/// Returns false at once when oGraphics is null, the X axis index is outside 0..1, or the
		/// collection is empty. Otherwise the result is true when any block series is hit at the
		/// point or any visible series has a positive ylsdy count.
		/// </summary>
		internal bool rovpk<TSeries>(double dXValue, double dYValue, IDisposable oGraphics, int iXAxisIndex, int iYAxisIndex, List<TSeries> oSeriesCollection, out bool bCloseEnough) where TSeries : SeriesBaseXY
		{
			bCloseEnough = false;

			if(oGraphics == null)
			{
				return false;
			}
			if (0 > iXAxisIndex || iXAxisIndex > 1)
			{
				return false;
			}
			if (oSeriesCollection.Count < 1)
			{
				return false;
			}
			bool bMakeDraw = false;

			foreach (SeriesBaseXY sx in oSeriesCollection)
			{
				if (sx.m_iAssignXAxisIndex >= 0 && sx.m_iAssignYAxisIndex >= 0)
				{
					//	Make sure this chart refer to this series's axises.
					if(!sx.fofpu(this))
					{
						sx.ysrit(this);
					}
					// rovpr and then rovps must both succeed for every series with assigned
					// indices; a failure throws ChartException.
					if(!rovpr(sx))
					{
						throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "sx.m_nAssignedAxes++", false);
					}
					if (sx.nvjfz != null && sx.m_iAssignXAxisIndex >= 0)
					{
						if(!rovps(sx))
						{
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "sy.m_nAssignedAxes++", false);
						}
						if (sx.nvjga != null && sx.m_iAssignYAxisIndex >= 0)
						{
							if(sx is BlockSeriesBase)
							{
								// bCloseEnough is only ever set to true, so one hit from any block
								// series keeps it true for the rest of the loop.
								if((sx as BlockSeriesBase).wiudf(dXValue, dYValue))
								{
									bCloseEnough = true;
									bMakeDraw = true;
								}
							}
							else
							{
								Debugger.Break();
							}

							bMakeDraw |= sx.m_bVisible && 0 < sx.ylsdy();
							if (sx != null) sx.ysrit(this);
						}
					}
				}
			}
			
			return bMakeDraw || bCloseEnough;
		}


		/// <summary>
		/// Returns true when any child's own ysrit reports a change, or when a cached count of
		/// annotations, axes, series, cursors or markers differs from the current count. Each
		/// cached count is then updated so the same difference is reported once.
		/// </summary>
		internal override bool ysrit(IChartNodeInt owner)
		{
			bool bRes = base.ysrit(owner);
			// A missing label locator is created through rovme, and that alone counts as a change.
			if(m_autoLabelLocator == null)
			{
				rovme();
				bRes = true;
			}
			if(m_barViewOptions != null)
			{
				bRes |= m_barViewOptions.ysrit(this);
			}
			if(m_zoomPanOptions != null)
			{
				bRes |= m_zoomPanOptions.ysrit(this);
			}
			foreach (LegendBoxXY lbxy in m_listLegendBoxes ?? Enumerable.Empty<LegendBoxXY>())
			{
				if (lbxy != null)
				{
					bRes |= lbxy.ysrit(this);
				}
			}
			foreach (AxisY axisY in m_listYAxes ?? Enumerable.Empty<AxisY>())
			{
				if (axisY != null)
				{
					bRes |= axisY.ysrit(this);
				}
			}
			foreach (AxisX axisX in m_listXAxes ?? Enumerable.Empty<AxisX>())
			{
				if (axisX != null)
				{
					bRes |= axisX.ysrit(this);
				}
			}
			
			// nvjky holds the previous annotation count. Going from 2 to 3 annotations makes the
			// result true even if no annotation reports a change itself.
			Int32 iCountAnnotations = m_listAnnotations != null ? m_listAnnotations.Count : 0;
			if(nvjky != iCountAnnotations)
			{
				bRes = true;
				nvjky = iCountAnnotations;
			}
			foreach (AnnotationXY annotation in m_listAnnotations ?? Enumerable.Empty<AnnotationXY>())
			{
				if (annotation != null)
				{
					bRes |= annotation.ysrit(this);
				}
			}
			if(m_autoLabelLocator != null)
			{
				bRes |= m_autoLabelLocator.ysrit(this);
			}

			Int32 iCountYAxisCount = m_listYAxes != null ? m_listYAxes.Count : 0;
			Int32 iCountXAxisCount = m_listXAxes != null ? m_listXAxes.Count : 0;
			// When either axis count changes, layout, legend and margins are recomputed, both
			// counts are stored, and nvjeq.qbtui runs if nvjeq exists.
			if (iCountYAxisCount != m_iPreviousTimerRoundYAxisCount || iCountXAxisCount != m_iPreviousTimerRoundXAxisCount)
			{
				yipqa();
				sdrmf();
				urszq(false);
				m_iPreviousTimerRoundYAxisCount = iCountYAxisCount;
				m_iPreviousTimerRoundXAxisCount = iCountXAxisCount;
				bRes = true;
				if (nvjeq != null) nvjeq.qbtui();
			}


			List<SeriesBaseXY> axisSeries = GetAll2DSeries();
			Int32 iCountSeries = axisSeries.Count;
			foreach (SeriesBaseXY series in axisSeries)
			{
				if (series != null)
				{
					bRes |= series.ysrit(this);
					// A series without a resolved Y axis re-runs the AssignYAxisIndex setter with
					// its current value. A series whose Y axis is no longer in m_listYAxes gets
					// -1. X axes are handled the same way below.
					if(series.nvjga == null)
					{
						series.AssignYAxisIndex = series.AssignYAxisIndex;
					}
					else if(series.nvjga != null && m_listYAxes.IndexOf(series.nvjga) < 0)
					{
						series.AssignYAxisIndex = -1;
					}
					if(series.nvjfz == null)
					{
						series.AssignXAxisIndex = series.AssignXAxisIndex;
					}
					else if(series.nvjfz != null)
					{
						if((m_listXAxes != null ? m_listXAxes.IndexOf(series.nvjfz) : -1) < 0)
						{
							series.AssignXAxisIndex = -1;
						}
					}
				}
			}
			// When the series count changes, the legend is rebuilt only if some legend box is
			// visible, but margins are recomputed in any case.
			if(iCountSeries != nvjkx)
			{
				bool bFindVisibleBox = false;
				foreach (LegendBoxXY legendBox in m_listLegendBoxes ?? Enumerable.Empty<LegendBoxXY>())
				{
					if(legendBox.m_bVisible)
					{
						bFindVisibleBox = true;
						break;
					}
				}
				if(bFindVisibleBox)
				{
					sdrmf();
				}
				urszq(false);
				nvjkx = iCountSeries;
				bRes = true;
			}
			Int32 iCountCursors = m_listCursors != null ? m_listCursors.Count : 0;
			// Cursors and event markers use the same count cache pattern as annotations, with
			// nvjmh and nvjmg.
			if(nvjmh != iCountCursors)
			{
				bRes = true;
				nvjmh = iCountCursors;
			}
			foreach (LineSeriesCursor cursor in m_listCursors ?? Enumerable.Empty<LineSeriesCursor>())
			{
				if (cursor != null)
				{
					bRes |= cursor.ysrit(this);
				}
			}

			Int32 iCountEventMarkers = m_listChartEventMarkers != null ? m_listChartEventMarkers.Count : 0;
			if(nvjmg != iCountEventMarkers)
			{
				bRes = true;
				nvjmg = iCountEventMarkers;
			}
			foreach (ChartEventMarker marker in m_listChartEventMarkers ?? Enumerable.Empty<ChartEventMarker>())
			{
				if (marker != null)
				{
					bRes |= marker.ysrit(this);
				}
			}

			if(m_map != null)
			{
				bRes |= m_map.ysrit(this);
			}
			if(m_axisLayout != null)
			{
				bRes |= m_axisLayout.ysrit(this);
			}
			
			return bRes;
		}

		/// <summary>
		/// Resets derived view state in order: base reset, label placement clear, aspect ratio
		/// uspxu, segment info and nvjly, then yipqa, axis gravity reset, rovpb, sdrmf,
		/// urszq(false), rovpc with tcwyb.ookmk, and rovoy. Segment info is read before yipqa runs.
		/// </summary>
		internal override void rovqe()
		{
			base.rovqe();
			if(m_autoLabelLocator != null)
			{
				m_autoLabelLocator.ontfy();
			}
			if(m_zoomPanOptions != null && m_zoomPanOptions.m_aspectRatio != null)
			{
				m_zoomPanOptions.m_aspectRatio.uspxu();
			}
			nvjlv = GetGraphSegmentInfo();
			nvjly = pchis();
			yipqa();
			rovpl();
			rovpb();
			sdrmf();
			urszq(false);
			rovpc(tcwyb.ookmk);
			rovoy();
		}
		private void rovpl()
		{
			// Sets nvkrq to 0 on every X and Y axis. A null axis list is skipped.
			if (m_listYAxes != null)
			{
				Int32 i1 = m_listYAxes.Count;
				for (int i = 0; i < i1; i++)
				{
					//	Reset gravity.
					m_listYAxes[i].nvkrq = 0;
				}
			}
			if (m_listXAxes != null)
			{
				Int32 i2 = m_listXAxes.Count;
				for (int i = 0; i < i2; i++)
				{
					//	Reset gravity.
					m_listXAxes[i].nvkrq = 0;
				}
			}
		}
		/// <summary>
		/// Each of the five tcwui lists is disposed and cleared if present, then replaced with a
		/// new empty list, so after this call none of them is null.
		/// </summary>
		internal void rovpm()
		{
			if (nvjlr != null)
			{
				nvjlr.DisposeAllAndClear();
			}
			nvjlr = new List<tcwui>();

			if(nvjlq != null)
			{
				nvjlq.DisposeAllAndClear();
			}
			nvjlq = new List<tcwui>();

			if(nvjlp != null)
			{
				nvjlp.DisposeAllAndClear();
			}
			nvjlp = new List<tcwui>();

			if(nvjlo != null)
			{
				nvjlo.DisposeAllAndClear();
			}
			nvjlo = new List<tcwui>();

			if(nvjjn != null)
			{
				nvjjn.DisposeAllAndClear();
			}
			nvjjn = new List<tcwui>();
		}
		/// <summary>
		/// Cancels rectangle zooming.
		/// </summary>
		public void CancelRectangleZooming()
		{
			// Acts only while the zoom state is alfdn. It sets nvjls, frees the zoom draw data,
			// moves the state to alfdl, and then raises a change with this view as both sender and
			// changed object and with no flags.
			if(ujtvj == rqlxg.alfdn)
			{
				nvjls = true;
				FreeZoomDrawData();
				ujtvj = View2D.rqlxg.alfdl;
				//	property changed event here.
				ysris(this, this, 0, "");
			}
		}
		/// <summary>
		/// If zoomed back button use is enabled, pops last zoomed axis situation from stack.
		/// </summary>
		public void ZoomOutPopFromStack()
		{
			// nvjlw is a stack with one list of axis range changes per zoom step. If an X axis
			// went from 0..100 to 20..40, popping writes 0 and 100 back into nvkrr and nvkrs. An
			// empty entry is popped and nothing else happens.
			if(nvjlw.Count > 0)
			{
				List<RangeChangeInfo> zoomOutSituation = nvjlw.Pop();
				if(zoomOutSituation.Count > 0)
				{
					lock (nvjeq.oapen)
					{
						nvjeq.oapfx++;
					}
					foreach (RangeChangeInfo rci in zoomOutSituation)
					{
						rci.Axis.nvkrr = rci.OldMin;
						rci.Axis.nvkrs = rci.OldMax;
					}
					// rovon always applies the restored ranges. rovob and rovoo run only while
					// nvjls is false, and they get copies of the axis lists.
					rovon(m_listXAxes, m_listYAxes, false, false);
					if (!nvjls)
					{
						rovob(m_listXAxes != null ? new List<AxisX>(m_listXAxes) : null, m_listYAxes != null ? new List<AxisY>(m_listYAxes) : null);
						rovoo();
					}
					lock (nvjeq.oapen)
					{
						nvjeq.oapfx--;
					}
					//	Property changed event.
					if (!nvjls && nvjlt)
					{
						ysris(this, this, 0, "");
					}
				}
			}
		}

		/// <summary>
		/// Overridden. Returns Description.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return "XY View";	
		}


		

		
		/// <summary>
		/// Returns false for a null or empty collection or a null series. With no axis and an index
		/// in range, it sets axis to oCollection[index], for example index 1 of 3 axes. With an
		/// axis and an index of 0 or more, it replaces the index with the axis's position, so an
		/// axis at position 2 turns index 0 into 2, and it returns false if the axis is not in the
		/// collection. With an axis and a negative index, it returns true and leaves both
		/// unchanged.
		/// </summary>
		private bool rovpn<TAxis>(IList<TAxis> oCollection, SeriesBaseXY oSeries, ref TAxis axis, ref int iYAxisIndex) where TAxis : AxisXYBase
		{
			if (oCollection == null || oCollection.Count == 0 || oSeries == null)
			{
				return false;
			}
			Int32 _iCount = oCollection.Count;
			if (null == axis && 0 <= iYAxisIndex && iYAxisIndex < _iCount)
			{
				//	Try setting axis with iYAxisIndex
				axis = oCollection[iYAxisIndex];
				return true;
			}
			else if (null != axis)
			{
				if (0 <= iYAxisIndex)
				{
					iYAxisIndex = oCollection.IndexOf(axis);
					if (0 <= iYAxisIndex)
					{
						return true;
					}
				}
				else
				{
					return true;
				}
			}
			else
			{
				if (0 <= iYAxisIndex && iYAxisIndex < _iCount)
				{
					//	Try setting axis with oSeries.m_iAssignYAxisIndex
					axis = oCollection[oSeries.m_iAssignYAxisIndex];
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Uses |= so that rovpr and rovps run for every series with no short circuit. The result
		/// is true if any call returned true.
		/// </summary>
		internal bool rovpo()
		{
			bool RESULT = false;
			List<SeriesBaseXY> axisSeries = GetAll2DSeries();
			foreach (SeriesBaseXY series in axisSeries)
			{
				RESULT |= rovpr(series);
				RESULT |= rovps(series);
			}
			return RESULT;
		}
	}
}
