/*
 * Coordinates a set of LightningChart controls so that a series dragged on one chart can be
 * dropped onto an axis of another. It can also run a background worker that forces garbage
 * collection. Charts join through AddChart and leave through RemoveChart. During a drag the charts
 * call ChartManager_OnAppropriateDragPositionAssigned to pick the mouse cursor; on release
 * ChartManager_OnSeriesDragFinished finds the target axis, moves the series with
 * MoveSeriesBetweenViews and raises SeriesDragFinished. Drop positions go from the owner chart's
 * coordinates to screen coordinates, then into each candidate chart's coordinates, and the worker
 * is created in InitializeComponent, switched by MemoryGarbageCollecting and torn down in Dispose.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Threading;

using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Axes;


namespace ElvaRo.WPF.ChartingMVVM.ChartManager
{
	/// <summary>
	/// Chart manager handles charts co-operation.
	/// </summary>
	[Description("Chart manager handles charts co-operation.")]
	public sealed partial class ChartManager : Component
	{
		#region Constructor
		
		/// <summary>
		/// Default constructor.
		/// </summary>
		public ChartManager() : base()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		
		/// <summary>
		/// Constructor with container.
		/// </summary>
		/// <param name="container">Component container.</param>
		public ChartManager(IContainer container) : base()
		{
			// Registering with the container lets the container dispose this manager, and with it
			// the garbage collection worker, when the container itself is disposed.
			container.Add(this);

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		
		#endregion
				
		#region Public methods

		#region GUI Behavior

		/// <summary>
		/// Use separate thread for forced garbage collection. 
		/// Increases data drawing smoothness, but causes some extra CPU overhead.
		/// Recommended to be used with multi-core processors.
		///	</summary>
		[Category("ChartManager")]
		[Description("Use separate thread for forced garbage collection. \nIncreases data drawing smoothness, but causes some extra CPU overhead.\nRecommended to be used with multi-core processors.")]
		public bool MemoryGarbageCollecting
		{
			get
			{
				return m_bCollectGarbage;
			}
			set
			{
				m_bCollectGarbage = value;
				if (m_bCollectGarbage == true)
				{
					// A busy worker cannot be started again, so the current run is cancelled and
					// GC_OnRunWorkerCompleted starts a fresh one once it has ended. The
					// m_bStartNewBackgroundWorker flag stops a second enable from queuing a second
					// restart.
					if (backgroundWorkerGC.IsBusy == true && m_bStartNewBackgroundWorker == false)
					{
						backgroundWorkerGC.CancelAsync();
						m_bStartNewBackgroundWorker = true;
						backgroundWorkerGC.RunWorkerCompleted += new RunWorkerCompletedEventHandler(GC_OnRunWorkerCompleted);
					}
					else
   			        {
						// RunWorkerAsync throws InvalidOperationException while the worker is
						// busy, for example when a restart is already queued. The exception is
						// swallowed, so the setter still keeps the stored flag.
						try
						{
							backgroundWorkerGC.RunWorkerAsync();
						}
						catch
						{
						}
					}
				}
				else
				{
					// CancelAsync only sets CancellationPending, and the loop in
					// MemoryGarbageCollector checks it after each three-second pause. The worker
					// can therefore keep running for up to that long after being disabled.
					if (backgroundWorkerGC.CancellationPending == false)
						backgroundWorkerGC.CancelAsync();
				}
			}
		}
		/// <summary>
		/// Handles the end of a cancelled run and unsubscribes itself first, so it acts once per
		/// queued restart. The null check skips the restart when Dispose has already released the
		/// worker.
		/// </summary>
		private void GC_OnRunWorkerCompleted(Object sender, RunWorkerCompletedEventArgs e)
		{
			((BackgroundWorker)sender).RunWorkerCompleted -= new RunWorkerCompletedEventHandler(GC_OnRunWorkerCompleted);
			if (m_bStartNewBackgroundWorker == true && backgroundWorkerGC != null)
			{
				backgroundWorkerGC.RunWorkerAsync();
				m_bStartNewBackgroundWorker = false;
			}
		}


		/// <summary>
		/// Name of the component.
		/// </summary>
		[Description("Name of the component.")]
		public string Name
		{
			get
			{
				return m_strName;
			}
			set
			{
				m_strName = value;
			}
		}

		#endregion
		
		#region Charts

		/// <summary>
		/// List of charts to be coordinated.
		/// Don't add items with form designer. 
		/// Instead, use ChartManager property for each chart to assign the manager.
		/// </summary>
		[Category("ChartManager")]
		[Description("List of charts to be coordinated.\nDon't add items with form designer.\nInstead, use ChartManager property for each chart to assign the manager.")]
		public List<LightningChart> Charts
		{
			get
			{
				return m_listCharts;
			}
		}

		#endregion
		
		#region Events
		
		#region Series dragging & dropping

		/// <summary>
		/// Series dragging has started on a chart.
		/// </summary>
		[Description("Series dragging has started on a chart.")]
		[field: NonSerialized]
		public event SeriesDragStartedHandler SeriesDragStarted;

		/// <summary>
		/// Series dragging has finished on a chart.
		/// </summary>
		[Description("Series dragging has finished on a chart.")]
		[field: NonSerialized]
		public event SeriesDragFinishedHandler SeriesDragFinished;

		#endregion

		#endregion

		#endregion
		
		#region Non-public methods
		
		#region Charts

		/// <summary>
		/// Adds a chart to the coordinated set and ignores a chart already present, so each chart
		/// is tested once per drop or cursor update.
		/// </summary>
		internal void AddChart(LightningChart chart)
		{
			if ((m_listCharts.Contains(chart)) == false)
			{
				m_listCharts.Add(chart);
			}
		}
		/// <summary>
		/// Removes a chart from the coordinated set; a chart that is not in the set is ignored.
		/// </summary>
		internal void RemoveChart(LightningChart chart)
		{
			if (m_listCharts.Contains(chart) == true)
			{
				m_listCharts.Remove(chart);
			}
		}
		
		#endregion

		#region Series dragging & dropping

		/// <summary>
		/// Records the dragged series and its owner chart, then raises SeriesDragStarted. A null
		/// chart or series ends the call without changing state or raising the event.
		/// </summary>
		internal void ChartManager_OnSeriesDragStarted(LightningChart ownerChart, ViewBase viewBase, SeriesBaseXY series)
		{
			if (ownerChart == null)
				return;
			if (series == null)
				return;

			m_seriesUnderDraggingOwnerChart = ownerChart;
			seriesUnderDragging = series;

			if (SeriesDragStarted != null)
				SeriesDragStarted(ownerChart, series);
		}
		/// <summary>
		/// Handles the drop of a dragged series at dropPos, given in the owner chart's coordinates.
		/// For each managed chart, the Y axes and then the X axes of its XY view are tested for one
		/// that allows series drag and drop and lies under the drop point, on the axis or over its
		/// active area. The search ends at the first such axis on a chart other than the owner
		/// whose view accepts the series. A drop on the owner chart, or on no accepting axis,
		/// changes nothing and raises no event.
		/// </summary>
		internal void ChartManager_OnSeriesDragFinished(LightningChart ownerChart, ViewBase viewBase, SeriesBaseXY series, PointFloatXY dropPos)
		{
			if (ownerChart == null)
				return;
			if (series == null)
				return;

			// Converting once to screen coordinates lets the same point be mapped into each
			// chart's own coordinates below, wherever that chart is placed.
			PointFloatXY _dropPos = ownerChart.TranslateToScreenPoint(dropPos);
			
			foreach (LightningChart _targetChart in m_listCharts)
			{
				PointIntXY _targetChartPos = ElvaRo.WPF.ChartingMVVM.Extensions.ConversionExtensions.ToPointInt(_targetChart.TranslateFromScreenPoint(_dropPos));
				// Only an XY source view takes part, and viewBase is the view the series is
				// removed from.
				if (viewBase is ViewXY)
				{
					ViewXY _viewXYsource	= (ViewXY)viewBase;
					ViewXY _viewXYTarget	= _targetChart.ViewXY;

					int _iYAxesCount = _viewXYTarget.m_listYAxes != null ? _viewXYTarget.m_listYAxes.Count : 0;
					for (int _iYAxes = 0; _iYAxes < _iYAxesCount; _iYAxes++)
					{
						AxisY _axisY = _viewXYTarget.m_listYAxes[_iYAxes];
						if (_axisY.m_bAllowSeriesDragDrop == true)
						{
							if (_axisY.IsCoordOverAxis((int)_targetChartPos.X, (int)_targetChartPos.Y) == true ||
								_axisY.IsPositionOverActiveArea((int)_targetChartPos.X, (int)_targetChartPos.Y) == true)
							{
								// The move must succeed before the series is rewired. A series the
								// target view already holds, or cannot take, stays where it was
								// and the search continues.
								if (_targetChart != ownerChart && ChartManager.MoveSeriesBetweenViews(series, _viewXYsource, _viewXYTarget, AxisBinding.YAxis) == true)
								{
									// After the move the draw data is freed and the series'
									// sub-nodes take the target view as owner, so the series is
									// rebuilt for its new chart.
									series.FreeDrawData(false);
									series.SetSubNodeOwners(_viewXYTarget);

									series.AssignYAxisIndex = _iYAxes;
									// The Y axis index becomes the index of the axis dropped on.
									// The X axis index is kept only when both views have the same
									// number of X axes. Example: a series on X axis 1, moved from
									// a view with two X axes to one with three, falls back to X
									// axis 0.
									int iSourceXCount = _viewXYsource.m_listXAxes != null ? _viewXYsource.m_listXAxes.Count : 0;
									int iTargetXCount = _viewXYTarget.m_listXAxes != null ? _viewXYTarget.m_listXAxes.Count : 0;
									if (iSourceXCount == iTargetXCount)
										series.AssignXAxisIndex = series.m_iAssignXAxisIndex;
									else
										series.AssignXAxisIndex = 0;

									((IChartNodeInt)ownerChart).OnChartObjectPropertyChanged(this, this, 16u, "");
									// SeriesDragFinished is raised through the three-argument
									// overload, between the change notifications sent to the
									// source and target charts.
									ChartManager_OnSeriesDragFinished(ownerChart, ownerChart.m_viewXY, series);

									((IChartNodeInt)_targetChart).OnChartObjectPropertyChanged(this, this, 16u, "");
									return;
								}
							}
						}
					}

					// This pass is reached only when no Y axis accepted the drop. It mirrors the Y
					// pass with the axes swapped, keeping the Y index only when the Y axis counts
					// match.
					int iXAxesCount = _viewXYTarget.m_listXAxes != null ? _viewXYTarget.m_listXAxes.Count : 0;
					for (int _iXAxes = 0; _iXAxes < iXAxesCount; _iXAxes++)
					{
						AxisX _axisX = _viewXYTarget.m_listXAxes[_iXAxes];
						if (_axisX.m_bAllowSeriesDragDrop == true)
						{
							if (_axisX.IsCoordOverAxis((int)_targetChartPos.X, (int)_targetChartPos.Y) == true ||
								_axisX.IsPositionOverActiveArea((int)_targetChartPos.X, (int)_targetChartPos.Y) == true)
							{
								if (_targetChart != ownerChart && ChartManager.MoveSeriesBetweenViews(series, _viewXYsource, _viewXYTarget, AxisBinding.XAxis) == true)
								{
									series.FreeDrawData(false);
									series.SetSubNodeOwners(_viewXYTarget);

									series.AssignXAxisIndex = _iXAxes;
									int iSourceYCount = _viewXYsource.m_listYAxes != null ? _viewXYsource.m_listYAxes.Count : 0;
									int iTargetYCount = _viewXYTarget.m_listYAxes != null ? _viewXYTarget.m_listYAxes.Count : 0;
									if (iSourceYCount == iTargetYCount)
										series.AssignYAxisIndex = series.m_iAssignYAxisIndex;
									else
										series.AssignYAxisIndex = 0;
									
									((IChartNodeInt)ownerChart).OnChartObjectPropertyChanged(this, this, 16u, "");
									ChartManager_OnSeriesDragFinished(ownerChart, ownerChart.m_viewXY, series);

									((IChartNodeInt)_targetChart).OnChartObjectPropertyChanged(this, this, 16u, "");
									return;
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Moves the series from the source view's list for its type to the target view's list and
		/// reports whether it did. The type checks run in order and the first match decides the
		/// branch, so any type derived from another listed type must be tested before its base. It
		/// returns false when the type is not listed, the target list is missing or already holds
		/// the series, or a band's binding differs from the kind of axis dropped on.
		/// </summary>
		private static bool MoveSeriesBetweenViews(SeriesBaseXY series, ViewXY viewSource, ViewXY viewTarget, AxisBinding axisBinding)
		{
			if (series is FreeformPointLineSeries)
			{
				FreeformPointLineSeries _seriesFreeFormPointLine = series as FreeformPointLineSeries;
				if (viewTarget.m_listFreeformPointLineSeries != null)
				{
					if (viewTarget.m_listFreeformPointLineSeries.Contains(_seriesFreeFormPointLine) == false)
					{
						viewTarget.m_listFreeformPointLineSeries.Add(_seriesFreeFormPointLine);
						viewSource.m_listFreeformPointLineSeries.Remove(_seriesFreeFormPointLine);
						return true;
					}
				}
			}
			else if (series is PointLineSeries)
			{
				PointLineSeries _seriesPointLine = series as PointLineSeries;
				if (viewTarget.m_listPointLineSeries.Contains(_seriesPointLine) == false)
				{
					viewTarget.m_listPointLineSeries.Add(_seriesPointLine);
					viewSource.m_listPointLineSeries.Remove(_seriesPointLine);
					return true;
				}
			}
			else if (series is SampleDataSeries)
			{
				SampleDataSeries _ssampleDataSeries = series as SampleDataSeries;
				if (viewTarget.m_listSampleDataSeries != null)
				{
					if (viewTarget.m_listSampleDataSeries.Contains(_ssampleDataSeries) == false)
					{
						viewTarget.m_listSampleDataSeries.Add(_ssampleDataSeries);
						viewSource.m_listSampleDataSeries.Remove(_ssampleDataSeries);
						return true;
					}
				}
			}
			else if (series is ConstantLine)
			{
				ConstantLine _seriesConstantLine = series as ConstantLine;
				if (viewTarget.m_listConstantLineSeries.Contains(_seriesConstantLine) == false)
				{
					viewTarget.m_listConstantLineSeries.Add(_seriesConstantLine);
					viewSource.m_listConstantLineSeries.Remove(_seriesConstantLine);
					return true;
				}
			}
			else if (series is BarSeries)
			{
				BarSeries _seriesBar = series as BarSeries;
				if (viewTarget.m_listBarSeries != null)
				{
					if (viewTarget.m_listBarSeries.Contains(_seriesBar) == false)
					{
						viewTarget.m_listBarSeries.Add(_seriesBar);
						viewSource.m_listBarSeries.Remove(_seriesBar);

						return true;
					}
				}
			}
			else if (series is Band)
			{
				// A band moves only when its binding matches the kind of axis dropped on: a
				// Y-bound band onto a Y axis, an X-bound band onto an X axis. Both views must also
				// have band lists.
				Band _band = series as Band;
				if (axisBinding == AxisBinding.YAxis)
				{
					if (_band.m_enumBinding == AxisBinding.YAxis)
					{
						bool _bTargetViewContainsBand = viewTarget.m_listBands != null ? viewTarget.m_listBands.Contains(_band) : false;
						if (viewTarget.m_listBands != null && viewSource.m_listBands != null)
						{
							if (_bTargetViewContainsBand == false)
							{
								viewTarget.m_listBands.Add(_band);
								viewSource.m_listBands.Remove(_band);
								return true;
							}
						}
					}
				}
				else
				{
					if (_band.m_enumBinding == AxisBinding.XAxis)
					{
						bool _bTargetViewContainsBand = viewTarget.m_listBands != null ? viewTarget.m_listBands.Contains(_band) : false;
						if (viewTarget.m_listBands != null && viewSource.m_listBands != null)
						{
							if (_bTargetViewContainsBand == false)
							{
								viewTarget.m_listBands.Add(_band);
								viewSource.m_listBands.Remove(_band);
								return true;
							}
						}
					}
				}
			}
			else if (series is StockSeries)
			{
				StockSeries _seriesStock = series as StockSeries;
				if (viewTarget.m_listStockStickSeries.Contains(_seriesStock) == false)
				{
					viewTarget.m_listStockStickSeries.Add(_seriesStock);
					viewSource.m_listStockStickSeries.Remove(_seriesStock);
					return true;
				}
			}
			else if (series is AreaSeries)
			{
				AreaSeries _seriesArea = series as AreaSeries;
				if (viewTarget.m_listAreaSeries.Contains(_seriesArea) == false)
				{
					viewTarget.m_listAreaSeries.Add(_seriesArea);
					viewSource.m_listAreaSeries.Remove(_seriesArea);
					// Bitmap-fill textures made on the source chart are freed after the move.
					_seriesArea.mtzzo();
					return true;
				}
			}
			else if (series is HighLowSeries)
			{
				HighLowSeries _seriesHighLow = series as HighLowSeries;
				if (viewTarget.m_listHighLowSeries.Contains(_seriesHighLow) == false)
				{
					viewTarget.m_listHighLowSeries.Add(_seriesHighLow);
					viewSource.m_listHighLowSeries.Remove(_seriesHighLow);
					_seriesHighLow.mtzzo();
					return true;
				}
			}
			else if (series is PolygonSeries)
			{
				PolygonSeries _seriesPolygon = series as PolygonSeries;
				if (viewTarget.m_listPolygonSeries != null)
				{
					if (viewTarget.m_listPolygonSeries.Contains(_seriesPolygon) == false)
					{
						viewTarget.m_listPolygonSeries.Add(_seriesPolygon);
						viewSource.m_listPolygonSeries.Remove(_seriesPolygon);
						_seriesPolygon.FreeLightningChartResource();
						return true;
					}
				}
			}
			else if (series is IntensityGridSeries)
			{
				IntensityGridSeries _seriesIG = series as IntensityGridSeries;
				if (viewTarget.m_listIntensityGridSeries != null)
				{
					if (viewTarget.m_listIntensityGridSeries.Contains(_seriesIG) == false)
					{
						viewTarget.m_listIntensityGridSeries.Add(_seriesIG);
						viewSource.m_listIntensityGridSeries.Remove(_seriesIG);
						// Legend box icon data is freed once the series has moved to the target
						// view.
						_seriesIG.FreeLegendBoxIconData();
						return true;
					}
				}
			}
			else if (series is IntensityMeshSeries)
			{
				IntensityMeshSeries _seriesIM = series as IntensityMeshSeries;
				if (viewTarget.m_listIntensityMeshSeries.Contains(_seriesIM) == false)
				{
					viewTarget.m_listIntensityMeshSeries.Add(_seriesIM);
					viewSource.m_listIntensityMeshSeries.Remove(_seriesIM);
					_seriesIM.FreeLegendBoxIconData();
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Raises SeriesDragFinished with ownerChart as the source chart, and with the series'
		/// m_chart and m_axisY as they stand after the move as the target chart and Y axis.
		/// viewBase is not used.
		/// </summary>
		internal void ChartManager_OnSeriesDragFinished(LightningChart ownerChart, ViewBase viewBase, SeriesBaseXY series)
		{
			if (SeriesDragFinished != null)
				SeriesDragFinished(series, ownerChart, series.m_chart, series.m_axisY);
		}

		/// <summary>
		/// Sets the owner chart's mouse cursor while a series is dragged to absolutePosMouse, given
		/// in the owner chart's coordinates. Every managed chart is tested, the owner included, and
		/// the last chart the point lies over is remembered. In XY views the Y axes and then the X
		/// axes are checked for one that allows drag and drop and lies under the point; the first
		/// axis hit sets the cursor and stops the search.
		/// </summary>
		internal void ChartManager_OnAppropriateDragPositionAssigned(LightningChart ownerChart, ViewBase viewBase, SeriesBaseXY series, PointInt absolutePosMouse)
		{
			bool _bMouseIsOverTargetYAxis = false;
			bool _bMouseIsOverTargetXAxis = false;
			bool _bMouseIsOverSomeChart = false;
			LightningChart _mouseOverChart = null;

			if (ownerChart == null)
				return;
			if (series == null)
				return;
			
            foreach (LightningChart _targetChart in m_listCharts)
			{
				PointFloatXY _absMousePos = ownerChart.TranslateToScreenPoint(new PointFloatXY((float)absolutePosMouse.X, (float)absolutePosMouse.Y));
				PointIntXY _targetChartPos = ElvaRo.WPF.ChartingMVVM.Extensions.ConversionExtensions.ToPointInt(_targetChart.TranslateFromScreenPoint(_absMousePos));

				if (_targetChart.IsPositionOver((int)_targetChartPos.X, (int)_targetChartPos.Y) == true)
				{
					_bMouseIsOverSomeChart = true;
					_mouseOverChart = _targetChart;
				}

                // viewBase is overwritten with each target chart's XY view, or with null for other
                // chart types, which skips the axis checks for that chart.
                viewBase = _targetChart.m_chartType == ActiveView.ViewXY ? _targetChart.m_viewXY : null;
				if (viewBase is ViewXY)
				{
					ViewXY _viewXYTarget	= (ViewXY)viewBase;
					if (_viewXYTarget.m_listYAxes != null)
                    { 
						foreach (AxisY _axisY in _viewXYTarget.m_listYAxes)
						{
							if (_axisY.m_bAllowSeriesDragDrop == true)
							{
								if (_axisY.IsCoordOverAxis((int)_targetChartPos.X, (int)_targetChartPos.Y) == true ||
									_axisY.IsPositionOverActiveArea((int)_targetChartPos.X, (int)_targetChartPos.Y) == true)
								{
									// Over a Y axis an X-bound band shows No and any other series
									// shows DragDrop, matching the binding test in
									// MoveSeriesBetweenViews.
									if (series is Band == true)
									{
										if (((Band)series).m_enumBinding == AxisBinding.XAxis)
											ownerChart.SetCustomMouseCursor( MouseCursors.No);
										else
											ownerChart.SetCustomMouseCursor(MouseCursors.DragDrop);
									}
									else
										ownerChart.SetCustomMouseCursor(MouseCursors.DragDrop);
									_bMouseIsOverTargetYAxis = true;
									break;
								}
							}
						}
					}
					
					if (_bMouseIsOverTargetYAxis == true)
						break;

					if (_viewXYTarget.m_listXAxes != null)
                    { 
						foreach (AxisX _axisX in _viewXYTarget.m_listXAxes)
						{
							if (_axisX.m_bAllowSeriesDragDrop == true)
							{
								if (_axisX.IsCoordOverAxis(_targetChartPos.X, _targetChartPos.Y) == true ||
									_axisX.IsPositionOverActiveArea(_targetChartPos.X, _targetChartPos.Y) == true)
								{
									// Over an X axis an X-bound band shows Hand, a Y-bound band
									// shows No and any other series shows DragDrop.
									if (series is Band == true)
									{
										if ((series as Band).m_enumBinding == AxisBinding.XAxis)
											ownerChart.SetCustomMouseCursor(MouseCursors.Hand);
										else
											ownerChart.SetCustomMouseCursor( MouseCursors.No);
									}
									else
										ownerChart.SetCustomMouseCursor( MouseCursors.DragDrop);
									_bMouseIsOverTargetXAxis = true;
									break;
								}
							}
						}
					}
					
					if (_bMouseIsOverTargetXAxis == true)
						break;
				}
			}

			// With no axis hit, a point over another chart gives No. Over the owner chart a
			// constant line gets ScrollNS, a band sets its own cursor and other series get No.
			// Outside every chart the cursor is left as it was.
			if (_bMouseIsOverTargetYAxis == false && _bMouseIsOverTargetXAxis == false)
			{
				if (_bMouseIsOverSomeChart == true && _mouseOverChart != ownerChart)
				{
					if (series is ConstantLine == true)
					{
						ownerChart.SetCustomMouseCursor( MouseCursors.No);
					}
					else
					{
						ownerChart.SetCustomMouseCursor( MouseCursors.No);
					}
				}
				else if (_bMouseIsOverSomeChart == true && _mouseOverChart == ownerChart)
				{
					if (series is ConstantLine == true)
					{
						ownerChart.SetCustomMouseCursor( MouseCursors.ScrollNS);
					}
					else
					{
						if (series is Band == true)
						{
							(series as Band).SetProperCursor();
						}
						else
						{
							ownerChart.SetCustomMouseCursor( MouseCursors.No);
						}
					}
				}
			}
		}

		#endregion

		#region Memory garbage collection

		/// <summary>
		/// Worker loop that forces a collection of all generations in optimized mode, which lets
		/// the runtime skip a collection it judges unproductive. It then pauses three seconds on a
		/// local event that nothing sets. It ends once cancellation is requested or Dispose has
		/// cleared the worker reference.
		/// </summary>
		private void MemoryGarbageCollector(object sender, DoWorkEventArgs e)
		{
			while (backgroundWorkerGC != null && backgroundWorkerGC.CancellationPending == false)
			{
				GC.Collect(GC.MaxGeneration, GCCollectionMode.Optimized);
				
				using (ManualResetEventSlim _waitHandleSlim = new ManualResetEventSlim(false))
				{
					_waitHandleSlim.Wait(3000);
				}
			}
		}

		#endregion
		
		#endregion
		
		#region Overridden framework methods

		/// <summary>
		/// Returns the string representation of this object.
		/// </summary>
		public override string ToString()
		{
			// Returns fixed text rather than the Name property.
			return "ChartManager";
		}
	
		/// <summary>
		/// Clean up any resources being used. 
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Cancelling the worker, unhooking DoWork and clearing the reference makes a running
			// loop exit after its pause. It also keeps GC_OnRunWorkerCompleted from restarting the
			// worker.
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
				
				if (backgroundWorkerGC != null)
				{
					backgroundWorkerGC.CancelAsync();
					backgroundWorkerGC.DoWork -= new DoWorkEventHandler(MemoryGarbageCollector);
					backgroundWorkerGC.Dispose();
					backgroundWorkerGC = null;
				}
			}
			base.Dispose( disposing );
		}
		
		#endregion

		#region Generated files

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;


		/// <summary>
		/// Both constructors call this, so the worker exists, supports cancellation and runs
		/// MemoryGarbageCollector before MemoryGarbageCollecting can be set.
		/// </summary>
		private void InitializeComponent()
		{
			backgroundWorkerGC = new BackgroundWorker();
			backgroundWorkerGC.WorkerSupportsCancellation = true;
			backgroundWorkerGC.DoWork += new DoWorkEventHandler(MemoryGarbageCollector);
		}
		#endregion


	}
}
