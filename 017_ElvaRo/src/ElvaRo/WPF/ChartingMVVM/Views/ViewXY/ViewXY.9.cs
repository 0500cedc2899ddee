/*
 * Implements fit-to-data zooming for an XY view, lookup of Y axes by layout segment and of series
 * by assigned axis, and the release and disposal of cached drawing resources. ZoomToFit runs its
 * work between mtqcj.mttkl and mtqcj.mttkm(true). It first drops series draw data with mtveg, then
 * fits either the map, every X and Y axis, or only the axis pair chosen for a locked aspect ratio.
 * FreeDrawData reads the free type that mtuov stores in mtxnh, and that value decides whether
 * buffered data is also dropped. Dispose frees owned series, axes and helpers, then nulls the
 * fields before calling the base class.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;                   
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.WPF.ChartingMVVM.Maps;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	public partial class ViewXY : View2D
	{
		#region PublicMethods
		/// <summary>Fits all series in the chart</summary>
		[Description("View autoscale. Fits all axes so that all series data is shown.")]
		public void ZoomToFit()
		{
			// Without mtqcj nothing is fitted and mttkl is never called. Every later exit,
			// including the early return for bad aspect-ratio indices, ends with mttkm(true).
			if (mtqcj == null){return;}

			mtqcj.mttkl();
			mtveg(false);
			mtxxa = true;

			// A visible map takes priority over axis fitting. In that case the map is fitted to
			// its own stored bounds and the axes are left unchanged.
			if (m_map != null && m_map.m_mapType != MapType.None)
			{
				double minLongitude = m_map.mublf;
				double minLatitude = m_map.mublg;
				double maxLongitude = m_map.mublh;
				double maxLatitude = m_map.mubli;
				m_map.mublk = true;
				m_map.Fit(minLongitude, maxLongitude, minLatitude, maxLatitude);
			}
			else if (m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.None)
			{
				if (m_listXAxes != null)
				{
					foreach (AxisX axisX in m_listXAxes)
					{
						// muegn is called with this view first on any axis whose mtucu is still
						// null. The same happens below for Y axes and, in the series lookups, for
						// series.
						if (axisX.mtucu==null)
							axisX.muegn(this);

						bool bInvalidateForSpreadCheck;
						axisX.Fit(out bInvalidateForSpreadCheck, false);
					}
				}
				if (m_listYAxes != null)
				{
					foreach (AxisY axisY in m_listYAxes)
					{
						bool bInvalidateForSpreadCheck;

						bool bIgnoreZeroes = m_zoomPanOptions.m_bIgnoreZerosInLogFit;
						if (axisY.mtucu == null)
							axisY.muegn(this);

						// The view's Y fit margin in pixels and its ignore-zeros-in-log-fit option
						// are passed here. This branch passes false where the aspect-ratio branch
						// below passes true, for both the X Fit call and the Y mudit call.
						axisY.mudit(
							true, 
							0, 
							m_zoomPanOptions.m_iViewFitYMarginPixels, 
							out bInvalidateForSpreadCheck, false, bIgnoreZeroes, false, 0, 0);
					}
				}
			}
			else
			{
				AspectRatioOptions opt = m_zoomPanOptions.m_aspectRatio;
				
				// Both indices must address existing axes, and a null list counts as zero axes.
				// Once this check passes, both lists are non-null and xAxis and yAxis below are
				// never null.
				if (opt.m_iXAxisIndex < 0 || opt.m_iXAxisIndex >= (m_listXAxes == null ? 0 : m_listXAxes.Count) ||
					opt.m_iYAxisIndex < 0 || opt.m_iYAxisIndex >= (m_listYAxes == null ? 0 : m_listYAxes.Count))
				{
					mtqcj.mttkm(true);
					return;
				}

				AxisX xAxis = m_listXAxes == null ? 
					null : m_listXAxes[opt.m_iXAxisIndex];

				AxisY yAxis = m_listYAxes == null ?
					null : m_listYAxes[opt.m_iYAxisIndex];

				bool bInvalidateForSpreadCheck;

				bool bIgnoreZeroes = m_zoomPanOptions.m_bIgnoreZerosInLogFit;

				xAxis.Fit(out bInvalidateForSpreadCheck, true);

				yAxis.mudit(
					true, 
					0, 
					m_zoomPanOptions.m_iViewFitYMarginPixels, 
					out bInvalidateForSpreadCheck, true, bIgnoreZeroes, false, 0, 0);


				// The Y midpoint is taken after the Y fit. It feeds AutoLatitude mode and is also
				// the centre the widened Y range is placed on.
				double dMidY = (yAxis.m_dMaximum + yAxis.m_dMinimum) * .5;
				ViewAspectRatio aspectMode = opt.m_aspectRatio;
				// Pixel width over pixel height of the area inside the margins. For example, 800
				// by 400 pixels with zero margins gives 2.
				double dAspect = (double)(mtqcj.mturc - m_iMarginLeft - m_iMarginRight)/(double)(mtqcj.mturb - m_iMarginTop - m_iMarginBottom);				

				// Manual mode scales the pixel ratio by the configured width-to-height factor.
				// AutoLatitude passes it to Map.mubnb together with the Y midpoint. Any other mode
				// keeps the plain pixel ratio.
				if (aspectMode == ViewAspectRatio.Manual)
					dAspect = opt.m_dManualAspectRatioWH * dAspect;
				else if (aspectMode == ViewAspectRatio.AutoLatitude)
					dAspect = Map.mubnb(dAspect, dMidY);
								
				double dOldXRange = xAxis.m_dMaximum - xAxis.m_dMinimum;
				double dOldYRange = yAxis.m_dMaximum - yAxis.m_dMinimum;

				double dMidX = (xAxis.m_dMaximum + xAxis.m_dMinimum) * .5;
				
				double xrange = dOldXRange;
				double yrange = dOldYRange;

				// One range is derived from the other so that xrange / yrange equals dAspect. The
				// two checks that follow only ever widen a range, so the fitted data stays
				// visible. Example with aspect 2: X range 10 and Y range 10 give xrange 20. X
				// range 40 and Y range 10 give xrange 20 first, which is below 40, so xrange
				// becomes 40 and yrange becomes 20.
				if (dAspect < 1)
				{
					yrange = dOldXRange / dAspect;						
				}
				else
				{
					xrange = dOldYRange * dAspect;
				}
				if (yrange < dOldYRange)
				{
					yrange = dOldYRange;
					xrange = yrange * dAspect;
				}
				
				if (xrange < dOldXRange)
				{
					xrange = dOldXRange;
					yrange = xrange / dAspect;
				}

				// Minimum and maximum are written back, centred on the old midpoint.
				xAxis.m_dMinimum = dMidX - xrange * .5;
				// The field and the dependency property are both updated. The property is set with
				// SetCurrentValue, so any binding on it is left in place.
				xAxis.SetCurrentValue(AxisBase.MinimumProperty, xAxis.m_dMinimum);
				xAxis.m_dMaximum = dMidX + xrange * .5;
				xAxis.SetCurrentValue(AxisBase.MaximumProperty, xAxis.m_dMaximum);
				
				yAxis.m_dMaximum = dMidY + yrange * .5;
				yAxis.SetCurrentValue(AxisBase.MaximumProperty, yAxis.m_dMaximum);
				yAxis.m_dMinimum = dMidY - yrange * .5;
				yAxis.SetCurrentValue(AxisBase.MinimumProperty, yAxis.m_dMinimum);	
		
			}

			// Label placement is recomputed after the axis ranges have changed.
			if (m_autoLabelLocator != null)
			{
				m_autoLabelLocator.mtxps();
			}

			mtqcj.mttkm(true);
		}

        /// <summary>
        /// With no layout, or with the layered layout, the view's own Y axis list is returned, not
        /// a copy. With the stacked layout, the segment index is used as a Y axis index and yields
        /// zero or one axis. With the segmented layout, axes are matched on m_iSegmentIndex. A
        /// negative index gives an empty list, and any other layout value gives null.
        /// </summary>
        public IList<AxisY> GetYAxesInSegment(int segmentIndex)
		{
			if (m_axisLayout == null)
				return m_listYAxes;

			if (m_axisLayout.m_YAxesLayout == YAxesLayout.Layered)
				return m_listYAxes;   
			
			if (m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked)
			{
				List<AxisY> list = new List<AxisY>();
				if (segmentIndex >= 0)
				{
					if (segmentIndex < (m_listYAxes == null ? 0 : m_listYAxes.Count))
					{
						list.Add(m_listYAxes[segmentIndex]);
					}
				}
				return list;
			}
			if (m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
			{
				List<AxisY> list = new List<AxisY>();
				if (m_listYAxes != null)
				{
					foreach (AxisY axisY in m_listYAxes)
					{
						if (segmentIndex >= 0 && axisY.m_iSegmentIndex == segmentIndex)
						{
							list.Add(axisY);
						}
					}
				}
				return list;
			}
			return null;
		}

		#endregion PublicMethods

		#region InternalMethods

		/// <summary>
		/// For each X axis with triggering, mtxdh and mtxdg are passed to jjksk.mtsbk and the
		/// references are then cleared.
		/// </summary>
		internal void mtybc()
		{
			if (m_listXAxes != null)
			{
				foreach (AxisX axisX in m_listXAxes)
				{
					if (axisX.m_triggering != null)
					{
						jjksk.mtsbk(axisX.m_triggering.mtxdh);
						jjksk.mtsbk(axisX.m_triggering.mtxdg);
						axisX.m_triggering.mtxdh = null;
						axisX.m_triggering.mtxdg = null;
					}
				}
			}
		}

		/// <summary>
		/// Returns the live mtxxp list, the same list whose layers mtuov releases and Dispose
		/// frees.
		/// </summary>
		public List<PersistentSeriesRenderingLayerBase> GetPersistentSeriesRenderingLayers()
		{
			return mtxxp;
		}
		
		/// <summary>
		/// After the base step, every 2D series gets muatd.
		/// </summary>
		internal override void muehg()
		{
			base.muehg();

			foreach (SeriesBaseXY sbxy in GetAll2DSeries())
			{
				sbxy.muatd();
			}
		}

		/// <summary>
		/// Only X and Y axes release draw data here. Any other axis type is left untouched.
		/// </summary>
		internal void mtybd(AxisBase axis)
		{
			if (axis is AxisY)
			{
				axis.FreeDrawData();
				return;
			}
			if (axis is AxisX)
			{
				axis.FreeDrawData();
			}
		}

		internal override void mtvef()
		{
			// Y axis draw data is kept while mtxxt is set. X axis draw data is always freed.
			if (!mtxxt)
			{
				if (m_listYAxes != null)
				{
					foreach (AxisY axisY in m_listYAxes)
					{
						axisY.FreeDrawData();
					}
				}
			}
			if (m_listXAxes != null)
			{
				foreach (AxisX axisX in m_listXAxes)
				{
					axisX.FreeDrawData();
				}
			}

			if (!jjkrh.mttkf(mtqcj, false))
				return;

			mtqcj.mtuyc = true;
		}


		internal void mtuov(jjkru freeType)
		{
			// mtxnh must be set before FreeDrawData, because FreeDrawData and mtveg read it to
			// decide whether buffered data is freed too.
			mtxnh = freeType;

			FreeDrawData();
			if (mtqcj != null)
			{
				if ((mtqcj.m_rd is ElvaRo.RenderingEngine.RenderingEngineBase) && mtxxp != null)
				{
					ElvaRo.RenderingEngine.RenderingEngineBase renderingEngine = mtqcj.m_rd as ElvaRo.RenderingEngine.RenderingEngineBase;
					foreach (PersistentSeriesRenderingLayerBase item in mtxxp)
					{
						// A slot number of -1 marks a released layer, so calling this twice does
						// not release the same slot twice. mtqgd is released for every free type,
						// while mtqro is released only for mttnq.
						if (item.mtqgd >= 0)
						{
							renderingEngine.mttkn(item.mtqgd);
							item.mtqgd = -1;
						}
						if (freeType == jjkru.mttnq && item.mtqro >= 0)
						{
							renderingEngine.mttkn(item.mtqro);
							item.mtqro = -1;
						}
					}
				}
			}
		}

		internal override void FreeDrawData()
		{
			// Bar data and label state go first, then series and marker areas, whose buffered data
			// is also dropped when mtxnh is mttnq. The base class runs last.
			mtybe();
			mtveg(mtxnh == jjkru.mttnq);
			
			mtybf(mtxnh);			

			if (m_listLegendBoxes != null)
			{
				foreach (var item in m_listLegendBoxes)
				{
					if (item != null)
						item.FreeDrawData();
				}
			}
			if (m_zoomPanOptions != null)
			{
				m_zoomPanOptions.mtuov();
			}
			if (m_listCursors != null)
			{
				foreach (LineSeriesCursor item2 in m_listCursors)
				{
					if (item2.mtqyh != null)
					{
						// The cursor's mtqyh is disposed and then nulled, so a repeated free skips
						// it.
						item2.mtqyh.Dispose();
						item2.mtqyh = null;
					}
				}
			}
			if (m_dataCursor != null)
			{
				m_dataCursor.FreeDrawData(mtxnh);
			}
			mtycb(mtxnh == jjkru.mttnq);

			base.FreeDrawData();
		}
		
		 
		/// <summary>
		/// The fills of both zoom rectangles are released before the base class frees its own zoom
		/// data.
		/// </summary>
		protected override void FreeZoomDrawData()
		{
			if (m_zoomPanOptions != null)
			{
				if (m_zoomPanOptions.ZoomOutRectFill != null)
				{
					m_zoomPanOptions.ZoomOutRectFill.mtuov();
				}
				if (m_zoomPanOptions.ZoomRectFill != null)
				{
					m_zoomPanOptions.ZoomRectFill.mtuov();
				}
			}
			
			base.FreeZoomDrawData();
		}

		internal void mtybe()
		{
			if (m_listBarSeries != null)
			{
				foreach (BarSeries bars in m_listBarSeries)
				{
					bars.FreeDrawData(false);
				}
			}
			
			if (m_autoLabelLocator != null)
			{
				m_autoLabelLocator.m_bRecalculate = true;
			}
		}

		/// <summary>
		/// Series draw data is dropped first. bFreeAlsoBuffered is passed through to each series,
		/// and it also controls the four mtxw* buffers at the end.
		/// </summary>
		internal override void mtveg(bool bFreeAlsoBuffered = false)
		{
			foreach (var series in GetAll2DSeries())
			{
				if (series != null)
					series.FreeDrawData(bFreeAlsoBuffered);
			}

			if (m_autoLabelLocator != null && m_autoLabelLocator.mtxpp != null)
			{
				m_autoLabelLocator.mtxpt();
			}
			if (mtxxf != null)
			{
				foreach (var eventMarkerArea in mtxxf)
				{
					eventMarkerArea.Dispose();
				}
			}
			if (mtxxe != null)
			{
				foreach (var constantLineArea in mtxxe)
				{
					constantLineArea.Dispose();
				}
			}

			// The area lists are emptied after their items are disposed. The lists themselves stay
			// allocated, so they can be refilled.
			if (mtxxf != null)
				mtxxf.Clear();

			if (mtxxe != null)
				mtxxe.Clear();

			if (mtqcj != null)
			{
				mtqcj.mtuyc = true;
			}
			if (m_autoLabelLocator != null)
			{
				m_autoLabelLocator.m_bRecalculate = true;
			}
			if (m_listChartEventMarkers != null)
			{
				foreach (var item in m_listChartEventMarkers)
				{
					item.FreeDrawData(false);
				}
			}
			if (bFreeAlsoBuffered)
			{
				// Each buffer field is passed by ref, so jjksk.mttrk can replace the field itself.
				jjksk.mttrk(ref mtxww);
				jjksk.mttrk(ref mtxwx);
				jjksk.mttrk(ref mtxwy);
				jjksk.mttrk(ref mtxwz);
			}
		}

		internal void mtybf(jjkru freeType)
		{
			if (m_listAnnotations != null)
			{
				foreach (var item in m_listAnnotations)
				{
					item.FreeDrawData(freeType);
				}
			}
		}
		
		private void mtybg(AxisY axisY)
		{
			foreach (var seriesXY in GetSeriesOfAxisY(axisY))
			{
				seriesXY.FreeDrawData(false);
			}
			// A redraw flag is set on mtqcj only when jjkrh.mttkf accepts it. The same guard
			// appears in mtvef and mtybh.
			if (jjkrh.mttkf(mtqcj, false))
			{
				mtqcj.mtuyc = true;
			}
			if (m_autoLabelLocator != null)
			{
				m_autoLabelLocator.m_bRecalculate = true;
			}
		}
		
		private void mtybh(AxisX axisX, bool bBeginUpdate)
		{
			foreach (SeriesBaseXY sbxy in this.GetSeriesOfAxisX(axisX))
			{
				// During a begin-update, series implementing IRealtimeShiftable keep their draw
				// data. All other series on the axis are freed.
				if (!(sbxy is IRealtimeShiftable &&	bBeginUpdate))
					sbxy.FreeDrawData(false);
			}

			if (jjkrh.mttkf(mtqcj, false))
			{
				mtqcj.mtuyc = true;
			}
			if (m_autoLabelLocator != null)
			{
				m_autoLabelLocator.m_bRecalculate = true;
			}
		}

		protected RectangleZoomMode GetValidZoomDirection()
		{
			RectangleZoomMode retval = m_zoomPanOptions.m_rectangleZoomMode;

			// Any aspect mode other than None forces zooming in both directions, so a rectangle
			// zoom always changes X and Y together.
			if (m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.None)
			{
				if (retval != RectangleZoomMode.HorizontalAndVertical)
				{
					retval = RectangleZoomMode.HorizontalAndVertical;
				}
			}
			return retval;
		}

		[Description("Get list of series having the given Y-axis assigned.")]
		public IList<SeriesBaseXY> GetSeriesOfAxisY(AxisY axisY)
		{
			// A series matches only when its mtwmw is the same axis instance. The result is a new
			// list, which is empty when nothing matches.
			List<SeriesBaseXY> ilist = new List<SeriesBaseXY>(mtxwk + 4);
			foreach (SeriesBaseXY sbxy in GetAll2DSeries())
			{
				if (sbxy != null)
				{
					if (sbxy.mtwmw == null)
						sbxy.muegn(this);

					if (sbxy.mtwmw == axisY)
					{
						ilist.Add(sbxy);
					}
				}
			}
			return ilist;
		}

		[Description("Get list of series having the given X-axis assigned.")]
		public IList<SeriesBaseXY> GetSeriesOfAxisX(AxisX axisX)
		{
			List<SeriesBaseXY> ilist = new List<SeriesBaseXY>();
			foreach (SeriesBaseXY sbxy in GetAll2DSeries())
			{
				if(sbxy != null)
				{
					if (sbxy.mtwmv == null)
						sbxy.muegn(this);

					if (sbxy.mtwmv == axisX)
					{
						ilist.Add(sbxy);
					}
				}
			}
			return ilist;
		}
		#endregion InternalMethods

		protected override void Dispose(bool disposing)
		{
			// mtxxq is cleared whether or not the call comes from Dispose(true).
			if (mtxxq != null)
			{
				mtxxq.Clear();
			}

			if (disposing)
			{
				mtxxk = null;

				if (this.m_listBands != null)
				{
					jjkrh.mttjq<Band>(m_listBands);
				}
				if (m_listAreaSeries != null)
				{
					jjkrh.mttjq<AreaSeries>(m_listAreaSeries);
				}
				if (m_listBarSeries != null)
				{
					jjkrh.mttjq<BarSeries>(m_listBarSeries);
				}
				if (m_listConstantLineSeries != null)
				{
					jjkrh.mttjq<ConstantLine>(m_listConstantLineSeries);
				}
				if (this.m_listFreeformPointLineSeries != null)
				{
					jjkrh.mttjq<FreeformPointLineSeries>(m_listFreeformPointLineSeries);
				}
				if (this.m_listHighLowSeries != null)
				{
					jjkrh.mttjq<HighLowSeries>(m_listHighLowSeries);
				}
				if (m_listIntensityGridSeries != null)
				{
					jjkrh.mttjq<IntensityGridSeries>(m_listIntensityGridSeries);
				}
				if (m_listIntensityMeshSeries != null)
				{
					jjkrh.mttjq<IntensityMeshSeries>(m_listIntensityMeshSeries);
				}
				if (this.m_listLineCollections != null)
				{
					jjkrh.mttjq<LineCollection>(m_listLineCollections);
				}
				if (this.m_listPointLineSeries != null)
				{
					jjkrh.mttjq<PointLineSeries>(m_listPointLineSeries);
				}
				if (m_listPolygonSeries != null)
				{
					jjkrh.mttjq<PolygonSeries>(m_listPolygonSeries);
				}
				if (this.m_listSampleDataBlockSeries != null)
				{
					jjkrh.mttjq<SampleDataBlockSeries>(m_listSampleDataBlockSeries);
				}

				if (this.m_listLiteLineSeries != null)
				{
					jjkrh.mttjq<LiteLineSeries>(m_listLiteLineSeries);
				}
				if (this.m_listLiteFreeformLineSeries != null)
				{
					jjkrh.mttjq<LiteFreeformLineSeries>(m_listLiteFreeformLineSeries);
				}

				if (this.m_listDigitalLineSeries != null)
				{
					jjkrh.mttjq<DigitalLineSeries>(m_listDigitalLineSeries);
				}

				if (this.m_listSampleDataSeries != null)
				{
					jjkrh.mttjq<SampleDataSeries>(m_listSampleDataSeries);
				}
				if (this.m_listStockStickSeries != null)
				{
					jjkrh.mttjq<StockSeries>(m_listStockStickSeries);
				}


				if (this.m_listXAxes != null)
				{
					jjkrh.mttjq<AxisX>(this.m_listXAxes);
				}
				if (this.m_listYAxes != null)
				{
					jjkrh.mttjq<AxisY>(this.m_listYAxes);
				}
				if (m_listAnnotations != null)
				{
					jjkrh.mttjq<AnnotationXY>(m_listAnnotations);
				}
				if (m_zoomPanOptions != null)
				{
					m_zoomPanOptions.Dispose();
				}
				
				if (this.m_map != null)
				{
					// Map items in mtxxx are passed to m_map.mubnu while the map is still alive,
					// which is why this block runs before m_map.Dispose.
					if (mtxxx != null)
					{
						foreach (var mapItem1DArr in this.mtxxx)
						{
							if (mapItem1DArr != null)
							{
								foreach(var mapItem in mapItem1DArr)
									m_map.mubnu(mapItem);
							}
						}
						mtxxx = null;
					}
				}
				if (this.m_map != null)
				{
					this.m_map.Dispose();
				}

				if (mtxxp != null)
				{
					jjkrh.mttjt(mtxxp);					
				}

				jjkrh.mttjq<LegendBoxXY>(this.m_listLegendBoxes);

				if (this.m_autoLabelLocator != null)
				{
					this.m_autoLabelLocator.Dispose();
				}
				if (m_axisLayout != null)
				{
					m_axisLayout.Dispose();
				}
				if (m_barViewOptions != null)
				{
					m_barViewOptions.Dispose();
				}
				if (mtxxg != null)
				{
					mtxxg.DisposeAllAndClear();
				}
				if (m_listChartEventMarkers != null)
				{
					jjkrh.mttjq<ChartEventMarker>(m_listChartEventMarkers);
				}
				if (m_listCursors != null)
				{
					jjkrh.mttjq<LineSeriesCursor>(m_listCursors);
				}
				if (mtxxf != null)
				{
					mtxxf.DisposeAllAndClear();
				}
				if (mtxxe != null)
				{
					mtxxe.DisposeAllAndClear();
				}
				if (mtxxd != null)
				{
					mtxxd.DisposeAllAndClear();
				}
				if (mtxnm != null)
				{
					mtxnm.DisposeAllAndClear();
				}
				if (mtxww != null)
				{
					mtxww.Dispose();
				}
				if (mtxwx != null)
				{
					mtxwx.Dispose();
				}
				if (mtxwy != null)
				{
					mtxwy.Dispose();
				}
				if (mtxwz != null)
				{
					mtxwz.Dispose();
				}
				if (m_dataCursor != null)
				{
					m_dataCursor.Dispose();
				}
				if (m_listImageLayers != null)
				{
					jjkrh.mttjq<ImageLayer>(m_listImageLayers);
				}
			}
			// The fields below are nulled on both the disposing and the finalizer path, and
			// base.Dispose runs last.
			mtycb(disposing);

			mtxxg = null;
			mtxxf = null;
			mtxxe = null;
			mtxxd = null;
			m_autoLabelLocator = null;
			m_axisLayout = null;
			m_barViewOptions = null;
			mtxwm = null;
			mtxws = null;
			mtxwr = null;
			this.m_listLegendBoxes = null;
			m_map = null;
			m_zoomPanOptions = null;
			mtxxc = null;			
			mtxnm = null;
			mtxww = null;
			mtxwx = null;
			mtxwy = null;
			mtxwz = null;
			m_dataCursor = null;
			m_listImageLayers = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Clears the list when it is not null and does nothing otherwise.
		/// </summary>
		private static void mtybi(System.Collections.IList list)
		{
			if (list != null)
			{
				list.Clear();
			}
		}

		/// <summary>
		/// Runs after deserialization and installs new empty marker area lists with capacity 50, a
		/// new yctdn, and a range-change stack with capacity 10. It also sets mtxxi and mtxxa.
		/// </summary>
		[OnDeserialized]
		private void OnViewDeserialized(StreamingContext context)
		{
			mtxxd = new List<jjkoa>(50);
			mtxxe = new List<jjkoa>(50);
			mtxxf = new List<jjkoa>(50);
			mtxxg = new List<jjkoa>(50);
			mtxxi = true;

			mtxxc = new yctdn();
			mtxxl = new Stack<List<RangeChangeInfo>>(10);
			mtxxa = true;
		}
	}
}
