/*
 * ChartManager coordinates a set of registered LightningChart controls so a series can be dragged
 * from one chart and dropped on an axis of another. During a drag, the source chart calls
 * OnSeriesDragStarted, then OnSeriesDragging and SetCorrectMouseCursor as the pointer moves. Each
 * call converts the pointer from source-chart client coordinates to screen coordinates, then into
 * each registered chart's client coordinates to find which axis lies under it. On a drop-enabled
 * axis of a different XY chart, CrossView_AssignToNewView moves the series between the two views'
 * typed lists, the series is rebound to axis indices, and SeriesDragFinished is raised.
 * Separately, a BackgroundWorker switched by MemoryGarbageCollecting forces a garbage collection
 * every three seconds until it is cancelled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Linq;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WinForms.Charting.ChartManager
{
	/// <summary>
	/// Class ChartManager.
	/// </summary>
	[Description("Chart manager handles charts co-operation.")]
    public sealed class ChartManager : Component
    {
		#region Construction

        /// <summary>
        /// Initializes a new instance of the ChartManager class.
        /// </summary>
        public ChartManager()
        {
            // Both constructors go through InternalConstructor, so the GC worker exists before any
            // property setter uses it.
            InternalConstructor();
        }

		/// <summary>
		/// Initializes a new instance of the ChartManager class.
		/// </summary>
		/// <param name="container"></param>
        public ChartManager(System.ComponentModel.IContainer container)
        {
            // Adding to the container lets the container dispose this component along with its
            // other components.
            container.Add(this);
            InternalConstructor();
        }

        /// <summary>
        /// Single setup path shared by both constructors.
        /// </summary>
        void InternalConstructor()
        {
            InitializeComponent2();
        }

		#endregion

		#region Properties & Events



		/// <summary>
		/// Use separate thread for forced garbage collection. 
		/// Increases data drawing smoothness, but causes some extra CPU overhead.
		/// Recommended to be used with multi-core processors.
		/// </summary>
		[Category("ChartManager")]
		[Description("Use separate thread for forced garbage collection. \nIncreases data drawing smoothness, but causes some extra CPU overhead.\nRecommended to be used with multi-core processors.")]
		public bool MemoryGarbageCollecting
		{
			get { return m_bCollectGarbage; }
			set
			{
				m_bCollectGarbage = value;
				if (m_bCollectGarbage)
				{
					// A BackgroundWorker cannot be started while IsBusy is true; RunWorkerAsync
					// would throw. A worker that is still running, for example one cancelled a
					// moment ago that has not yet left its wait, is cancelled and restarted from
					// RunWorkerCompleted. The m_bStartNewBackgroundWorker guard keeps the
					// completion handler from being subscribed twice.
					if (this.backgroundWorkerGC.IsBusy == true && m_bStartNewBackgroundWorker == false)
					{
						// Cancelling ends the current loop so that the completion handler can
						// start a fresh run.
						this.backgroundWorkerGC.CancelAsync();
						m_bStartNewBackgroundWorker = true;
						this.backgroundWorkerGC.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerGC_RunWorkerCompleted);
					}
					else
					{
						// RunWorkerAsync throws if the worker is already busy, for example when a
						// restart is already queued. The empty catch drops that case, and
						// m_bCollectGarbage still keeps the new value.
						try
						{
							backgroundWorkerGC.RunWorkerAsync();
						}
						catch { }
					}
				}
				else
				{
					// Cancellation is requested only once. The DoWork loop checks
					// CancellationPending between waits, so the worker stops within about three
					// seconds.
					if (this.backgroundWorkerGC.CancellationPending == false)
						this.backgroundWorkerGC.CancelAsync();
				}
			}
		}

		/// <summary>
		/// The handler unsubscribes itself, so it reacts to a single completion per queued restart.
		/// It then starts the new run and clears the pending flag.
		/// </summary>
		void backgroundWorkerGC_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			((BackgroundWorker)sender).RunWorkerCompleted -= new RunWorkerCompletedEventHandler(backgroundWorkerGC_RunWorkerCompleted);
			// The null check covers a completion that arrives after Dispose has cleared the worker
			// field.
			if (m_bStartNewBackgroundWorker == true && this.backgroundWorkerGC != null)
			{
				this.backgroundWorkerGC.RunWorkerAsync();
				m_bStartNewBackgroundWorker = false;
			}
		}



		/// <summary>
		/// Name of the component.
		/// </summary>
		[Description("Name of the component.")]
		public string Name
		{
			get { return m_strName; }
			set { m_strName = value; }
		}

		string m_strName = "";



		/// <summary>
		/// List of charts to be coordinated.
		/// Don't add items with form designer.
		/// Instead, use ChartManager property for each chart to assign the manager.
		/// </summary>
		[Category("ChartManager")]
		[Description("List of charts to be coordinated.\nDon't add items with form designer.\nInstead, use ChartManager property for each chart to assign the manager.")]
		public System.Collections.Generic.List<LightningChart> Charts
		{
			// This returns the live internal list, so items added through it bypass the duplicate
			// check in AddChart.
			get { return m_listCharts; }
		}



		#endregion
		
		#region member variables

		/// <summary>
		/// True while a restart is waiting for the cancelled worker to complete. It is cleared once
		/// the new run has started.
		/// </summary>
		bool m_bStartNewBackgroundWorker;
		/// <summary>
		/// Registry of coordinated charts. Both drag methods scan it in list order.
		/// </summary>
		internal List<LightningChart> m_listCharts = new List<LightningChart>();
		/// <summary>
		/// Series of the current drag, set by OnSeriesDragStarted. It is not serialized.
		/// </summary>
		[NonSerialized]
		internal SeriesBaseXY m_seriesUnderDragging = null;
		/// <summary>
		/// Backing value of MemoryGarbageCollecting. It keeps the value that was set even when
		/// starting the worker failed.
		/// </summary>
		internal bool m_bCollectGarbage;

		private System.ComponentModel.IContainer components;

		// forced GC
		private System.ComponentModel.BackgroundWorker backgroundWorkerGC;

		#endregion

		#region CrossChart Series DragDrop

		/// <summary> 
		/// Series dragging has started on a chart.
		/// </summary>
		[Description("Series dragging has started on a chart.")]
		[field: NonSerialized]
		public event SeriesDragStartedHandler SeriesDragStarted;

		// Owner chart
		private LightningChart m_seriesUnderDraggingOwnerChart;

		/// <summary>
		/// Delegate for SeriesDragStarted event.
		/// </summary>
		[Description("Delegate for SeriesDragStarted event.")]
		public delegate void SeriesDragStartedHandler(LightningChart chart, SeriesBaseXY series);

		/// <summary> 
		/// Series dragging has finished on a chart.
		/// </summary>
		[Description("Series dragging has finished on a chart.")]
		[field: NonSerialized]
		public event SeriesDragFinishedHandler SeriesDragFinished;

		/// <summary>
		/// Delegate for SeriesDragFinished event.
		/// </summary>
		[Description("Delegate for SeriesDragFinished event.")]
		public delegate void SeriesDragFinishedHandler(SeriesBaseXY series, LightningChart sourceChart, LightningChart targetChart, AxisY targetYAxis);

		#endregion

		#region internal methods

		/// <summary>
		/// A chart that is already registered is not added again, so each chart appears at most
		/// once through this path.
		/// </summary>
		internal void AddChart(LightningChart chart)
		{
			if (!m_listCharts.Contains(chart))
			{
				m_listCharts.Add(chart);
			}
		}

		/// <summary>
		/// Removing a chart that is not registered does nothing.
		/// </summary>
		internal void RemoveChart(LightningChart chart)
		{
			if (m_listCharts.Contains(chart))
			{
				m_listCharts.Remove(chart);
			}
		}

		/// <summary>
		/// Stores the dragged series and its owner chart before raising SeriesDragStarted. A null
		/// chart or series raises no event.
		/// </summary>
		internal void OnSeriesDragStarted(LightningChart chart, ViewBase view, SeriesBaseXY series)
		{
			if (chart == null || series == null)
				return;

			m_seriesUnderDragging = series;
			m_seriesUnderDraggingOwnerChart = chart;

			if (SeriesDragStarted != null)
				SeriesDragStarted(chart, series);
		}

		/// <summary>
		/// The point a is in the source chart's client pixels. Y axes are tested before X axes,
		/// charts are tested in list order, and the first drop-enabled axis of another chart that
		/// accepts the series receives it. After one move the method returns.
		/// </summary>
		internal void OnSeriesDragging(LightningChart chart, ViewBase view, SeriesBaseXY series, PointFloatXY a)
		{
			if (chart == null || series == null)
				return;

			// Convert normalized point to pixel
			System.Drawing.Point p = chart.PointToScreen(new System.Drawing.Point((int)a.X, (int)a.Y));

			// The loop includes the source chart itself, but the ch != chart checks below keep a
			// series from moving onto its own chart.
			foreach (LightningChart ch in m_listCharts)
			{
				// The screen point is mapped into this chart's client space, so hit tests work
				// whatever the charts' positions on screen.
				System.Drawing.Point pc = ch.PointToClient(p);
				PointIntXY point = new PointIntXY(pc.X, pc.Y);
				// Only XY views take part. For any other view type a drag step does nothing.
				if (view is ViewXY)
				{
					var v = view as ViewXY;
					// v is the view the series comes from, and vv is the candidate target chart's
					// XY view.
					var vv = ch.ViewXY;

					// Y Axis
					int yAxisCount = vv.m_listYAxes == null ? 0 : vv.m_listYAxes.Count;
					for (int i = 0; i < yAxisCount; i++)
					{
						AxisY y = vv.m_listYAxes[i];
						if (y.m_bAllowSeriesDragDrop == true)
						{
							if (y.IsCoordOverAxis(point.X, point.Y) || y.IsPositionOverActiveArea(point.X, point.Y))
							{
								if (ch != chart)
								{
									// The series is rebound only if the type-specific list
									// transfer succeeded. A series the target already holds, or a
									// type that is not handled, leaves everything unchanged.
									if (CrossView_AssignToNewView(series, v, vv, AxisBinding.YAxis))
									{
										// Draw data built for the old view is released before the
										// series is reparented to the target view and bound to Y
										// axis i.
										series.FreeDrawData(false);
										series.ChangeParentChartNode(vv);
										series.AssignYAxisIndex = i;

										// The X axis index is kept only when both views have the
										// same number of X axes. For example, 3 and 3 keeps the
										// index, but 3 and 1 resets it to 0, which keeps the index
										// within the target's axis range.
										int iOldAxisXCount = v.m_listXAxes == null ? 0 : v.m_listXAxes.Count;
										int iNewAxisXCount = vv.m_listXAxes == null ? 0 : vv.m_listXAxes.Count;
										if (iOldAxisXCount == iNewAxisXCount)
											series.AssignXAxisIndex = series.m_iAssignXAxisIndex;
										else
											series.AssignXAxisIndex = 0;

										((IChartNodeInt)chart).ExecPropertyChanged(this, this, 16u, "");
										// The finished event is raised after reparenting and
										// between the property-changed notifications of the source
										// and target charts.
										OnSeriesDragFinished(chart, chart.m_viewXY, series);
										((IChartNodeInt)ch).ExecPropertyChanged(this, this, 16u, "");
										// Returning here means a drag step moves the series at
										// most once, even if several axes match.
										return;
									}
								}
							}
						}
					}

					// X Axis
					int xAxisCount = vv.m_listXAxes == null ? 0 : vv.m_listXAxes.Count;
					// This mirrors the Y axis pass for X axes. It is reached only when no Y axis
					// on this chart took the series.
					for (int i = 0; i < xAxisCount; i++)
					{
						AxisX x = vv.m_listXAxes[i];
						if (x.m_bAllowSeriesDragDrop == true)
						{
							if (x.IsCoordOverAxis(point.X, point.Y) || x.IsPositionOverActiveArea(point.X, point.Y))
							{
								if (ch != chart)
								{
									if (CrossView_AssignToNewView(series, v, vv, AxisBinding.XAxis))
									{
										series.FreeDrawData(false);
										series.ChangeParentChartNode(vv);
										series.AssignXAxisIndex = i;

										// The same rule applies with the axes swapped: the Y index
										// is kept when both views have equal Y axis counts, and
										// otherwise it is reset to 0.
										int iOldAxisYCount = v.m_listYAxes == null ? 0 : v.m_listYAxes.Count;
										int iNewAxisYCount = vv.m_listYAxes == null ? 0 : vv.m_listYAxes.Count;
										if (iOldAxisYCount == iNewAxisYCount)
											series.AssignYAxisIndex = series.m_iAssignYAxisIndex;
										else
											series.AssignYAxisIndex = 0;

										((IChartNodeInt)chart).ExecPropertyChanged(this, this, 16u, "");
										OnSeriesDragFinished(chart, chart.m_viewXY, series);
										((IChartNodeInt)ch).ExecPropertyChanged(this, this, 16u, "");
										return;
									}
								}
							}
						}
					}
				}
			}
		}

        /// <summary>
        /// Adds the series to the target view's list for its type and removes it from the source
        /// view's list. Returns true only when a transfer happened. The first matching type check
        /// decides which list is used.
        /// </summary>
        private static bool CrossView_AssignToNewView(SeriesBaseXY series, ViewXY v, ViewXY vv, AxisBinding axisType)
        {
            if (series is FreeformPointLineSeries)
            {
                FreeformPointLineSeries fpls = series as FreeformPointLineSeries;
                // If the target list is null or already holds the series, the method falls through
                // to return false.
                if (vv.m_listFreeformPointLineSeries != null && !vv.m_listFreeformPointLineSeries.Contains(fpls))
                {
                    vv.m_listFreeformPointLineSeries.Add(fpls);
                    v.m_listFreeformPointLineSeries.Remove(fpls);
                    return true;
                }
            }
            else if (series is PointLineSeries)
            {
                PointLineSeries pls = series as PointLineSeries;
                if (!vv.m_listPointLineSeries.Contains(pls))
                {
                    vv.m_listPointLineSeries.Add(pls);
                    v.m_listPointLineSeries.Remove(pls);
                    return true;
                }
            }
            else if (series is SampleDataSeries)
            {
                SampleDataSeries sds = series as SampleDataSeries;
                if (vv.m_listSampleDataSeries != null && !vv.m_listSampleDataSeries.Contains(sds))
                {
                    vv.m_listSampleDataSeries.Add(sds);
                    v.m_listSampleDataSeries.Remove(sds);
                    return true;
                }
            }
            else if (series is ConstantLine)
            {
                ConstantLine cl = series as ConstantLine;
                if (!vv.m_listConstantLineSeries.Contains(cl))
                {
                    vv.m_listConstantLineSeries.Add(cl);
                    v.m_listConstantLineSeries.Remove(cl);
                    return true;
                }
            }
            else if (series is BarSeries)
            {
                BarSeries bs = series as BarSeries;
                if (vv.m_listBarSeries != null && !vv.m_listBarSeries.Contains(bs))
                {
                    vv.m_listBarSeries.Add(bs);
                    v.m_listBarSeries.Remove(bs);
                    return true;
                }
            }
            else if (series is Band)
            {
                // A band moves only when its own binding matches the kind of axis it was dropped
                // on. For example, a Y-bound band dropped on an X axis returns false.
                Band band = series as Band;

                // Only YAxis bands can be added to another chart
                if (axisType == AxisBinding.YAxis)
                {
                    if (band.m_enumBinding == AxisBinding.YAxis)
                    {
                        bool bContains = vv.m_listBands == null ? false : vv.m_listBands.Contains(band);
                        if (vv.m_listBands != null && v.m_listBands != null && bContains == false)
                        {
                            vv.m_listBands.Add(band);
                            v.m_listBands.Remove(band);
                            return true;
                        }
                    }
                }
                // Add also XAxis bands to other XAxis
                else
                {
                    if (band.m_enumBinding == AxisBinding.XAxis)
                    {
                        bool bContains = vv.m_listBands == null ? false : vv.m_listBands.Contains(band);
                        if (vv.m_listBands != null && v.m_listBands != null && bContains == false)
                        {
                            vv.m_listBands.Add(band);
                            v.m_listBands.Remove(band);
                            return true;
                        }
                    }
                }

                // Every band case that is not transferred ends here with false.
                return false;
            }
            else if (series is StockSeries)
            {
                StockSeries ss = series as StockSeries;
                if (!vv.m_listStockStickSeries.Contains(ss))
                {
                    vv.m_listStockStickSeries.Add(ss);
                    v.m_listStockStickSeries.Remove(ss);
                    return true;
                }
            }
            else if (series is AreaSeries)
            {
                AreaSeries aas = series as AreaSeries;
                if (!vv.m_listAreaSeries.Contains(aas))
                {
                    vv.m_listAreaSeries.Add(aas);
                    v.m_listAreaSeries.Remove(aas);
                    // After the move, the resources registered for the series' fill and line
                    // structures are released.
                    aas.ReleaseRenderingRegisteredResourcesFromFillAndLineStructures();
                    return true;
                }
            }
            else if (series is HighLowSeries)
            {
                HighLowSeries hls = series as HighLowSeries;
                if (!vv.m_listHighLowSeries.Contains(hls))
                {
                    vv.m_listHighLowSeries.Add(hls);
                    v.m_listHighLowSeries.Remove(hls);
                    // After the move, the resources registered for the series' fill and line
                    // structures are released, the same as for area series.
                    hls.ReleaseRenderingRegisteredResourcesFromFillAndLineStructures();
                    return true;
                }
            }
            else if (series is PolygonSeries)
            {
                PolygonSeries polygons = series as PolygonSeries;
                if (vv.m_listPolygonSeries != null && !vv.m_listPolygonSeries.Contains(polygons))
                {
                    vv.m_listPolygonSeries.Add(polygons);
                    v.m_listPolygonSeries.Remove(polygons);
                    // oswrt is called once the polygon series belongs to the target view.
                    polygons.oswrt();
                    return true;
                }
            }
            else if (series is IntensityGridSeries)
            {
                IntensityGridSeries igs = series as IntensityGridSeries;
                if (vv.m_listIntensityGridSeries != null && !vv.m_listIntensityGridSeries.Contains(igs))
                {
                    vv.m_listIntensityGridSeries.Add(igs);
                    v.m_listIntensityGridSeries.Remove(igs);
                    // whdfa is called after the transfer, the same as for mesh series below.
                    igs.whdfa();
                    return true;
                }
            }
            else if (series is IntensityMeshSeries)
            {
                IntensityMeshSeries ims = series as IntensityMeshSeries;
                if (!vv.m_listIntensityMeshSeries.Contains(ims))
                {
                    vv.m_listIntensityMeshSeries.Add(ims);
                    v.m_listIntensityMeshSeries.Remove(ims);
                    ims.whdfa();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The event arguments are the series, the source chart, then series.m_Chart and
        /// series.natkq as the target chart and Y axis. It is called after the series has been
        /// reparented.
        /// </summary>
        internal void OnSeriesDragFinished(LightningChart chart, ViewBase view, SeriesBaseXY series)
        {
            if (SeriesDragFinished != null)
                SeriesDragFinished(series, chart, series.m_Chart, series.natkq);
        }

		/// <summary>
		/// The cursor is always set on the source chart. Charts are scanned in list order, and the
		/// scan stops at the first drop-enabled axis under the pointer. If no axis is hit, the
		/// result depends on which chart the pointer is over. If the pointer is over no chart, the
		/// cursor is left unchanged.
		/// </summary>
		internal void SetCorrectMouseCursor(LightningChart chart, ViewBase view, SeriesBaseXY series, PointInt a)
		{
			bool bOtherYAxisUnderCursor = false;
			bool bOtherXAxisUnderCursor = false;
			bool bSeriesUnderCursorOnOtherChart = false;
			LightningChart chartOther = null;

			if (chart == null || series == null)
				return;

			foreach (LightningChart ch in m_listCharts)
			{
				// Convert to pixel point
				System.Drawing.Point point1 = chart.PointToScreen(new System.Drawing.Point(a.X, a.Y));

				// You can only drag and drop yaxis to another yaxis on a different chart
				System.Drawing.Point pc = ch.PointToClient(point1);
				// This point is in the current chart's client pixels and is used for all hit tests
				// on that chart.
				PointIntXY point = new PointIntXY(pc.X, pc.Y);

				// chartOther is overwritten for every match, so if charts overlap, the last
				// matching chart in the list wins.
				if (ch.IsPositionOver(point.X, point.Y))
				{
					bSeriesUnderCursorOnOtherChart = true;
					chartOther = ch;
				}

				// Chart type
				view = ch.m_chartType == ActiveView.ViewXY ? ch.m_viewXY : null;

				// The view parameter has just been replaced by this chart's XY view, or by null
				// for other chart types, which are skipped.
				if (view is ViewXY)
				{
					var v = view as ViewXY;
					// Y Axis
					if (v.m_listYAxes != null)
					{
						var axesY = v.m_listYAxes;
						foreach (AxisY y in axesY ?? Enumerable.Empty<AxisY>())
						{
							if (y.m_bAllowSeriesDragDrop == true)
							{
								if (y.IsCoordOverAxis(point.X, point.Y) || y.IsPositionOverActiveArea(point.X, point.Y))
								{
									// A band bound to the X axis cannot be dropped on a Y axis, so
									// it shows the No cursor.
									if (series is Band)
									{
										if (((Band)series).m_enumBinding == AxisBinding.XAxis)
											chart.SetCursor(MouseCursors.No);
										else
											chart.SetCursor(MouseCursors.DragDrop);
									}
									else
										chart.SetCursor(MouseCursors.DragDrop);
									bOtherYAxisUnderCursor = true;
									break;
								}
							}
						}
					}

					// After a Y axis hit, the chart loop stops, so later charts are not checked
					// and chartOther is not updated for them.
					if (bOtherYAxisUnderCursor)
						break;

					// X Axis
					if (v.m_listXAxes != null)
					{
						var axesX = v.m_listXAxes;
						foreach (AxisX x in axesX ?? Enumerable.Empty<AxisX>())
						{
							if (x.m_bAllowSeriesDragDrop == true)
							{
								if (x.IsCoordOverAxis(point.X, point.Y) || x.IsPositionOverActiveArea(point.X, point.Y))
								{
									if (series is Band)
									{
										// An X-bound band over an X axis shows Hand, and a Y-bound
										// band shows No, matching the binding rule used when
										// transferring bands.
										if ((series as Band).m_enumBinding == AxisBinding.XAxis)
											chart.SetCursor(MouseCursors.Hand);
										else
											chart.SetCursor(MouseCursors.No);
									}
									else
										chart.SetCursor(MouseCursors.DragDrop);
									bOtherXAxisUnderCursor = true;
									break;
								}
							}
						}
					}

					if (bOtherXAxisUnderCursor)
						break;
				}
			}

			// Series dragging; cursor is not on any axis of any chart
			if (bOtherYAxisUnderCursor == false && bOtherXAxisUnderCursor == false)
			{
				// cursor is on different chart
				if (bSeriesUnderCursorOnOtherChart == true && chartOther != chart)
				{
					// Over another chart but not over an axis, every series type gets the No
					// cursor.
					if (series is ConstantLine)
					{
						chart.SetCursor(MouseCursors.No);
						return;
					}
					else
					{
						chart.SetCursor(MouseCursors.No);
					}
				}
				// cursor is on same chart
				else if (bSeriesUnderCursorOnOtherChart == true && chartOther == chart)
				{
					// Constant Line
					if (series is ConstantLine)
					{
						// On the source chart itself, a constant line shows the vertical scroll
						// cursor and a band chooses its own cursor. All other types show No.
						chart.SetCursor(MouseCursors.ScrollNS);
					}
					else if (series is Band)
					{
						(series as Band).SetProperCursor();
					}
					else
						chart.SetCursor(MouseCursors.No);
				}
			}
		}

		#endregion

		#region GC

		/// <summary>
		/// Runs a full collection over all generations. Optimized mode lets the runtime skip a
		/// collection it judges unproductive. The wait on an event that is never signalled acts as
		/// a 3000 ms sleep.
		/// </summary>
		private void backgroundWorkerGC_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			// The null check lets the loop exit after Dispose has cleared the field, even if the
			// run was never cancelled.
			while (backgroundWorkerGC != null && backgroundWorkerGC.CancellationPending == false)
			{
				GC.Collect(GC.MaxGeneration, GCCollectionMode.Optimized);
				using (var manualResetEvent = new ManualResetEventSlim(false))
					manualResetEvent.Wait(3000);
			}
		}

		#endregion

		#region IDisposable Members
		/// <summary>
		/// Returns the component's class name from TypeDescriptor.
		/// </summary>
		public override string ToString()
		{
			return TypeDescriptor.GetClassName(this, true);
		}

		/// <summary>
		/// The worker is cancelled, detached from DoWork, disposed and then set to null. A run that
		/// is in its wait finishes that wait and then sees the null field.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}

				if (backgroundWorkerGC != null)
				{
					backgroundWorkerGC.CancelAsync();
					backgroundWorkerGC.DoWork -= new System.ComponentModel.DoWorkEventHandler(backgroundWorkerGC_DoWork);
					backgroundWorkerGC.Dispose();
					backgroundWorkerGC = null;
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Designer code

		/// <summary>
		/// The worker is created but not started, so only setting MemoryGarbageCollecting to true
		/// starts it.
		/// </summary>
		private void InitializeComponent2()
		{
			//
			// backgroundWorkerGC
			//
			this.backgroundWorkerGC = new System.ComponentModel.BackgroundWorker();
			// CancelAsync throws unless this is true, so every cancellation path above depends on
			// it.
			this.backgroundWorkerGC.WorkerSupportsCancellation = true;
			this.backgroundWorkerGC.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerGC_DoWork);
		}
		
		#endregion

	}
}
