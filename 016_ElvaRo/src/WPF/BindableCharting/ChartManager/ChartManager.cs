using ElvaRo.RenderingDefinitions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using ElvaRo.Common.InternalExtensions;
namespace ElvaRo.WPF.BindableCharting.ChartManager
{
	/// <summary>
	///  Chart manager handles charts co-operation. 
	/// </summary>
	[Description("Chart manager handles charts co-operation.")]
	public sealed class ChartManager : System.ComponentModel.Component
	{
		#region PRIVATE ATTRIBUTES

		/// <summary>
		/// Series that has been set to be dragged/exchanged.
		/// </summary>
		[NonSerialized]
		internal SeriesBaseXY m_seriesUnderDragging;

		/// <summary>
		/// Name of this object in designer.
		/// </summary>
		private string m_strName = "";

		private bool m_bStartNewBackgroundWorker = false;

		/// <summary>
		/// Designer components container.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Background worker for forced garbage collection.
		/// </summary>
		private System.ComponentModel.BackgroundWorker backgroundWorkerGC;
		#endregion PRIVATE ATTRIBUTES

		#region INTERNAL ATTRIBUTES

		/// <summary>
		/// List of child charts controlled by this chart manager.
		/// </summary>
		internal List<LightningChart> m_listCharts = new List<LightningChart>();

		/// <summary>
		/// Should the memory be cleaned after data draw to prevent possible overload of memory? (forced garbage collection)
		/// </summary>
		internal bool m_bCollectGarbage;
		#endregion INTERNAL ATTRIBUTES

		#region PRIVATE OPERATIONAL VARIABLES

		/// <summary>
		/// Chart that owned m_seriesUnderDragging when the drag started; set together with it in
		/// StartSeriesDrag.
		/// </summary>
		private LightningChart m_seriesUnderDraggingOwnerChart;
		#endregion PRIVATE OPERATIONAL VARIABLES

		#region DELEGATES AND EVENTS

		/// <summary>
		/// Delegate for SeriesDragStarted event.
		/// </summary>
		[Description("Delegate for SeriesDragStarted event.")]
		public delegate void SeriesDragStartedHandler(LightningChart chart, SeriesBaseXY series);

		/// <summary>
		/// Delegate for SeriesDragFinished event.
		/// </summary>
		[Description("Delegate for SeriesDragFinished event.")]
		public delegate void SeriesDragFinishedHandler(SeriesBaseXY series, LightningChart sourceChart, LightningChart targetChart, AxisY targetYAxis);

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
		#endregion DELEGATES AND EVENTS

		#region properties

		/// <summary>
		/// Force garbage collection after data drawing. Prevents memory overload in certain circumstances. Has some extra CPU time overhead. Affects all charts that are controlled by this chart manager.
		/// </summary>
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
				if (m_bCollectGarbage)
				{
					// A busy worker cannot be started again, so it is cancelled and a restart is
					// queued for its RunWorkerCompleted; the m_bStartNewBackgroundWorker check
					// keeps repeated sets from subscribing the handler more than once.
					if (backgroundWorkerGC.IsBusy)
					{
						if (m_bStartNewBackgroundWorker == false)
						{
							backgroundWorkerGC.CancelAsync();
							m_bStartNewBackgroundWorker = true;
							backgroundWorkerGC.RunWorkerCompleted += backgroundWorkerGC_RunWorkerCompleted;
						}
					}
					else
					{
						try
						{
							// RunWorkerAsync throws if the worker is still busy; any exception
							// here is swallowed, leaving collection off until the property is set
							// again.
							backgroundWorkerGC.RunWorkerAsync();
						}
						catch
						{
						}
					}
				}
				else
				{
					// Cancellation is only requested once; the loop in backgroundWorkerGC_DoWork
					// ends on its next pass, up to about 3 seconds later.
					if (backgroundWorkerGC.CancellationPending == false)
					{
						backgroundWorkerGC.CancelAsync();
					}
				}
			}
		}

		/// <summary>
		/// One-shot handler: it unsubscribes itself first so that later completions, such as a
		/// plain cancel, do not restart the worker.
		/// </summary>
		void backgroundWorkerGC_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			((BackgroundWorker)sender).RunWorkerCompleted -= backgroundWorkerGC_RunWorkerCompleted;
			if (m_bStartNewBackgroundWorker && backgroundWorkerGC != null)
			{
				// The flag is cleared only after RunWorkerAsync returns; a set of
				// MemoryGarbageCollecting made in between sees it still true and does not queue a
				// second restart.
				backgroundWorkerGC.RunWorkerAsync();
				m_bStartNewBackgroundWorker = false;
			}
		}

		/// <summary>
		/// Name of the object.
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

		/// <summary>
		/// Chart that are to be controlled by this chart manager. In DESIGN MODE this property should not be assigned,
		/// instead you should use ChartManager property of the corresponding charts to take it under management.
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
		#endregion properties
		#region CONSTRUCTORS

		/// <summary>
		/// Contructor
		/// </summary>
		public ChartManager()
		{
			Construct();
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public ChartManager(System.ComponentModel.IContainer container)
		{
			// The manager is added to the container before initialization, so the container
			// disposes it along with its other components.
			container.Add(this);
			Construct();
		}
		#endregion CONSTRUCTORS

		//Method to centralize common code for constructors.
		//This is also where the generated component constructor is called.
		void Construct()
		{
			InitializeComponent();
		}

		#region INTERNAL METHODS

		/// <summary>
		/// Add chart to be managed by the chart manager component.
		/// </summary>
		/// <param name="chart">Chart to be added.</param>
		internal void AddChart(LightningChart chart)
		{
			// Keeps the list free of duplicates, so a chart assigned twice is still coordinated
			// once.
			if (m_listCharts.Contains(chart) == false)
			{
				m_listCharts.Add(chart);
			}
		}

		/// <summary>
		/// Remove chart from being managed by the chart manager component
		/// </summary>
		/// <param name="chart">Chart to be removed.</param>
		internal void RemoveChart(LightningChart chart)
		{
			if (m_listCharts.Contains(chart))
			{
				m_listCharts.Remove(chart);
			}
		}

		/// <summary>
		/// Start series drag/exchange operation.
		/// </summary>
		/// <param name="chart">Chart object that the series resides in and that is doing the drag operaions.</param>
		/// <param name="series">Series to be moved to other chart.</param>
		internal void StartSeriesDrag(LightningChart chart, ViewBase sourceView, SeriesBaseXY series)
		{
			// A null chart or series leaves the previous drag state and raises no event.
			if (chart != null && series != null)
			{
				m_seriesUnderDragging = series;
				m_seriesUnderDraggingOwnerChart = chart;
				if (this.SeriesDragStarted != null)
				{
					this.SeriesDragStarted(chart, series);
				}
			}
		}

		/// <summary>
		/// Move series to another chart.
		/// </summary>
		/// <param name="sourceChart">Chart where the series come from.</param>
		/// <param name="sourceView">View where the series come from.</param>
		/// <param name="series">Series to be moved.</param>
		/// <param name="mousePosition">Mouse position.</param>
		internal void StopSeriesDrag(LightningChart sourceChart, ViewBase sourceView, SeriesBaseXY series, PointFloatXY mousePosition)
		{
			if (sourceChart == null || series == null) { return; }

			// The drop point is converted to screen coordinates once, then back into each
			// candidate chart's own coordinates, so charts at any position can be tested against
			// one point.
			PointFloatXY mouseGlobalPosition = sourceChart.PositionToScreen(mousePosition);

			// search for possible target chart under mouse position
			foreach (var curChart in this.m_listCharts)
			{
				PointIntXY mouseRelativePosition = curChart.PositionFromScreen(mouseGlobalPosition).ToPointInt();

				// Only XY views take part in the drop; for any other source view the loop finds no
				// target and the series stays where it is.
				if (sourceView is ViewXY) // <--- 2D
				{
					ViewXY sourceViewXY = sourceView as ViewXY;
					ViewXY targetViewXY = curChart.ViewXY;
					// find target axis under mouse Y position
					int iCount = targetViewXY.m_listYAxes != null ? targetViewXY.m_listYAxes.Count : 0;
					// Y axes are tested before X axes, so a point over both kinds of axis binds
					// the series through the Y axis.
					for (int i = 0; i < iCount; i++)
					{
						AxisY curAxis = targetViewXY.m_listYAxes[i];
						if (curAxis.m_bAllowSeriesDragDrop)
						{
							if (curAxis.IsCoordOverAxis(mouseRelativePosition.X, mouseRelativePosition.Y) ||
								curAxis.IsPositionOverActiveArea(mouseRelativePosition.X, mouseRelativePosition.Y))
							{
								// axis with attached mouse position found
								if (curChart != sourceChart)
								{
									// source and not same
									if (TryMoveSeries(series, sourceViewXY, targetViewXY, AxisBinding.YAxis))
									{
										// Draw data built for the source chart is released before
										// the series is reparented to the target view.
										series.FreeDrawData(false);		// free data from source chart series

										series.SetSubNodeOwners(targetViewXY);
										series.AssignYAxisIndex = i;
										// The X axis index is kept only when both views have the
										// same number of X axes; otherwise it falls back to 0. For
										// example, a series on X axis 2 dropped into a view with
										// fewer X axes goes to axis 0.
										int sourceXAxisCount = sourceViewXY.m_listXAxes != null ? sourceViewXY.m_listXAxes.Count : 0;
										int destXAxisCount = targetViewXY.m_listXAxes != null ? targetViewXY.m_listXAxes.Count : 0;
										if (sourceXAxisCount == destXAxisCount)
										{
											series.AssignXAxisIndex = series.m_iAssignXAxisIndex;
										}
										else
										{
											series.AssignXAxisIndex = 0;
										}
										((IChartNodeInt)sourceChart).ChildPropertyChanged(this, this, (UInt32)TreeNodePropertyID.Chart_ChartChanged, "");
										// The event reads the target chart and Y axis from the
										// series, so it is raised only after SetSubNodeOwners and
										// the axis indexes have been applied.
										this.RaiseSeriesDragFinishedEvent(sourceChart, sourceChart.m_viewXY, series);
										((IChartNodeInt)curChart).ChildPropertyChanged(this, this, (UInt32)TreeNodePropertyID.Chart_ChartChanged, "");
										// The first matching axis finishes the drop; later charts
										// and axes are not examined.
										return;
									}
								}
							}
						}
					}
					// find target axis under mouse X position
					int iCountX = targetViewXY.m_listXAxes != null ? targetViewXY.m_listXAxes.Count : 0;
					for (int i = 0; i < iCountX; i++)
					{
						AxisX curAxis = targetViewXY.m_listXAxes[i];
						if (curAxis.m_bAllowSeriesDragDrop)
						{
							if (curAxis.IsCoordOverAxis(mouseRelativePosition.X, mouseRelativePosition.Y) ||
								curAxis.IsPositionOverActiveArea(mouseRelativePosition.X, mouseRelativePosition.Y))
							{
								// axis with attached mouse position found
								if (curChart != sourceChart)
								{
									// source and not same
									if (TryMoveSeries(series, sourceViewXY, targetViewXY, AxisBinding.XAxis))
									{
										series.FreeDrawData(false);		// free data from source chart series

										series.SetSubNodeOwners(targetViewXY);
										series.AssignXAxisIndex = i;
										// Same rule as the Y drop, mirrored: the Y axis index is
										// kept only when both views have equal Y axis counts, else
										// it is 0.
										int sourceYAxisCount = sourceViewXY.m_listYAxes != null ? sourceViewXY.m_listYAxes.Count : 0;
										int destYAxisCount = targetViewXY.m_listYAxes != null ? targetViewXY.m_listYAxes.Count : 0;
										if (sourceYAxisCount == destYAxisCount)
										{
											series.AssignYAxisIndex = series.m_iAssignYAxisIndex;
										}
										else
										{
											series.AssignYAxisIndex = 0;
										}
										((IChartNodeInt)sourceChart).ChildPropertyChanged(this, this, (UInt32)TreeNodePropertyID.Chart_ChartChanged, "");
										this.RaiseSeriesDragFinishedEvent(sourceChart, sourceChart.m_viewXY, series);
										((IChartNodeInt)curChart).ChildPropertyChanged(this, this, (UInt32)TreeNodePropertyID.Chart_ChartChanged, "");
										return;
									}
								}
							}
						}
					}
				} // <--- 2D
			}
		}

		/// <summary>
		/// Move series from source view to target view.
		/// </summary>
		/// <param name="series">Series to be moved.</param>
		/// <param name="srcViewXY">Source view.</param>
		/// <param name="targetViewXY">Target view.</param>
		/// <param name="axisBinding">Binding</param>
		/// <returns>Return true if series is moved succesfully.</returns>
		private static bool TryMoveSeries(SeriesBaseXY series, ViewXY srcViewXY, ViewXY targetViewXY, AxisBinding axisBinding)
		{
			// Each series kind lives in its own typed list, so the series is added to the target
			// list and removed from the source list of the same kind. FreeformPointLineSeries is
			// tested before PointLineSeries, so the more specific type is matched first when one
			// derives from the other.
			if (series is FreeformPointLineSeries)
			{
				FreeformPointLineSeries fpls = series as FreeformPointLineSeries;
				// A series already in the target list is not added twice, and the method returns
				// false so the caller makes no change.
				if (targetViewXY.m_listFreeformPointLineSeries != null &&
					targetViewXY.m_listFreeformPointLineSeries.Contains(fpls) == false)
				{
					targetViewXY.m_listFreeformPointLineSeries.Add(fpls);
					srcViewXY.m_listFreeformPointLineSeries.Remove(fpls);
					return true;
				}
			}
			else if (series is PointLineSeries)
			{
				PointLineSeries pls = series as PointLineSeries;
				if (targetViewXY.m_listPointLineSeries.Contains(pls) == false)
				{
					targetViewXY.m_listPointLineSeries.Add(pls);
					srcViewXY.m_listPointLineSeries.Remove(pls);
					return true;
				}
			}
			else if (series is SampleDataSeries)
			{
				SampleDataSeries sds = series as SampleDataSeries;
				if (targetViewXY.m_listSampleDataSeries != null && targetViewXY.m_listSampleDataSeries.Contains(sds) == false)
				{
					targetViewXY.m_listSampleDataSeries.Add(sds);
					srcViewXY.m_listSampleDataSeries.Remove(sds);
					return true;
				}
			}
			else if (series is ConstantLine)
			{
				ConstantLine cl = series as ConstantLine;
				if (targetViewXY.m_listConstantLineSeries.Contains(cl) == false)
				{
					targetViewXY.m_listConstantLineSeries.Add(cl);
					srcViewXY.m_listConstantLineSeries.Remove(cl);
					return true;
				}
			}
			else if (series is BarSeries)
			{
				BarSeries bs = series as BarSeries;
				if (targetViewXY.m_listBarSeries != null && targetViewXY.m_listBarSeries.Contains(bs) == false)
				{
					targetViewXY.m_listBarSeries.Add(bs);
					srcViewXY.m_listBarSeries.Remove(bs);
					return true;
				}
			}
			else if (series is Band)
			{
				Band b = series as Band;
				// A band moves only when the kind of axis it was dropped on matches the band's own
				// binding; for example, an X-bound band dropped on a Y axis is refused.
				if (axisBinding == AxisBinding.YAxis)
				{
					if (b.m_enumBinding == AxisBinding.YAxis)
					{
						bool bTargetViewContainsTheBand = targetViewXY.m_listBands != null ? targetViewXY.m_listBands.Contains(b) : false;
						if (targetViewXY.m_listBands != null && srcViewXY.m_listBands != null &&
							bTargetViewContainsTheBand == false)
						{
							targetViewXY.m_listBands.Add(b);
							srcViewXY.m_listBands.Remove(b);
							return true;
						}
					}
				}
				else
				{
					if (b.m_enumBinding == AxisBinding.XAxis)
					{
						bool bTargetViewContainsTheBand = targetViewXY.m_listBands != null ? targetViewXY.m_listBands.Contains(b) : false;
						if (targetViewXY.m_listBands != null && srcViewXY.m_listBands != null &&
							bTargetViewContainsTheBand == false)
						{
							targetViewXY.m_listBands.Add(b);
							srcViewXY.m_listBands.Remove(b);
							return true;
						}
					}
				}
				// Bands return here directly, so they never fall through to the other series
				// checks.
				return false;
			}
			else if (series is StockSeries)
			{
				StockSeries ss = series as StockSeries;
				if (targetViewXY.m_listStockStickSeries.Contains(ss) == false)
				{
					targetViewXY.m_listStockStickSeries.Add(ss);
					srcViewXY.m_listStockStickSeries.Remove(ss);
					return true;
				}
			}
			else if (series is AreaSeries)
			{
				AreaSeries ars = series as AreaSeries;
				if (targetViewXY.m_listAreaSeries.Contains(ars) == false)
				{
					targetViewXY.m_listAreaSeries.Add(ars);
					srcViewXY.m_listAreaSeries.Remove(ars);
					// Texture resources tied to the source chart are released after the move.
					ars.FreeBitmapFillTexture();				// free from source
					return true;
				}
			}
			else if (series is HighLowSeries)
			{
				HighLowSeries hls = series as HighLowSeries;
				if (targetViewXY.m_listHighLowSeries.Contains(hls) == false)
				{
					targetViewXY.m_listHighLowSeries.Add(hls);
					srcViewXY.m_listHighLowSeries.Remove(hls);
					hls.FreeBitmapFillTexture();				// free from source
					return true;
				}
			}
			else if (series is PolygonSeries)
			{
				PolygonSeries ps = series as PolygonSeries;
				if (targetViewXY.m_listPolygonSeries != null && targetViewXY.m_listPolygonSeries.Contains(ps) == false)
				{
					targetViewXY.m_listPolygonSeries.Add(ps);
					srcViewXY.m_listPolygonSeries.Remove(ps);
					ps.FreeBitmapFillTexture();				// free from source
					return true;
				}
			}
			else if (series is IntensityGridSeries)
			{
				IntensityGridSeries igs = series as IntensityGridSeries;
				if (targetViewXY.m_listIntensityGridSeries != null && targetViewXY.m_listIntensityGridSeries.Contains(igs) == false)
				{
					targetViewXY.m_listIntensityGridSeries.Add(igs);
					srcViewXY.m_listIntensityGridSeries.Remove(igs);
					igs.FreeLegendBoxIconData();				// free from source
					return true;
				}
			}
			else if (series is IntensityMeshSeries)
			{
				IntensityMeshSeries ims = series as IntensityMeshSeries;
				if (targetViewXY.m_listIntensityMeshSeries.Contains(ims) == false)
				{
					targetViewXY.m_listIntensityMeshSeries.Add(ims);
					srcViewXY.m_listIntensityMeshSeries.Remove(ims);
					ims.FreeLegendBoxIconData();				// free from source
					return true;
				}
			}
			// Series kinds not listed here cannot be moved between charts.
			return false;
		}

		/// <summary>
		/// Raise the SeriesDragFinished event, if the event is set.
		/// </summary>
		/// <param name="sourceChart">Chart from series has been taken.</param>
		/// <param name="sourceView">View from series has been taken.</param>
		/// <param name="series">Series that has been dragged.</param>
		internal void RaiseSeriesDragFinishedEvent(LightningChart sourceChart, ViewBase sourceView, SeriesBaseXY series)
		{
			if (this.SeriesDragFinished != null)
			{
				// The target chart and Y axis are taken from the series itself, so this must run
				// after the series has been rebound to its new owner.
				this.SeriesDragFinished(series, sourceChart, series.m_chart, series.m_axisY);
			}
		}

		/// <summary>
		/// Mouse move over a chart which is part of a chart manager.
		/// </summary>
		/// <param name="chart">Source chart.</param>
		/// <param name="view">Source view.</param>
		/// <param name="series">Series being dragged.</param>
		/// <param name="mousePosition">Mouse position.</param>
		internal void SeriesDragMouseMove(LightningChart chart, ViewBase view, SeriesBaseXY series, PointInt mousePosition)
		{
			// bCursorSet and bCursorSet2 mean a Y or X drop axis was found under the mouse;
			// bCursorSet3 and curChart2 record the last chart whose area contains the mouse.
			bool bCursorSet = false;
			bool bCursorSet2 = false;
			bool bCursorSet3 = false;
			LightningChart curChart2 = null;

			if (chart == null || series == null) { return; }
			foreach (var curChart in this.m_listCharts)
			{
				// The mouse is given in the source chart's coordinates; it is mapped through the
				// screen into each chart's own coordinates.
				PointFloatXY mouseGlobalPosition = chart.PositionToScreen(new PointFloatXY(mousePosition.X, mousePosition.Y));
				PointIntXY mouseRelativePosition = curChart.PositionFromScreen(mouseGlobalPosition).ToPointInt();

				if (curChart.IsPositionOver(mouseRelativePosition.X, mouseRelativePosition.Y) == true)
				{
					bCursorSet3 = true;
					curChart2 = curChart;
				}

				// The view argument is replaced by each chart's XY view; charts of any other type
				// get null and are skipped for axis tests.
				if (curChart.m_chartType == ActiveView.ViewXY)
				{
					view = curChart.m_viewXY;
				}
				else
				{
					view = null;
				}

				if (view is ViewXY) // <--- 2D
				{
					ViewXY targetViewXY = view as ViewXY;
					if (targetViewXY.m_listYAxes != null)
					{
						// axis over cursor and has allow to be selected?
						foreach (var curAxis in (IEnumerable<AxisY>)targetViewXY.m_listYAxes ?? new List<AxisY>())
						{
							if (curAxis.m_bAllowSeriesDragDrop)
							{
								if (curAxis.IsCoordOverAxis(mouseRelativePosition.X, mouseRelativePosition.Y) ||
									curAxis.IsPositionOverActiveArea(mouseRelativePosition.X, mouseRelativePosition.Y))
								{
									// Bands are shown as droppable only on axes matching their
									// binding: an X-bound band gets No over a Y axis and Hand over
									// an X axis.
									if (series is Band)
									{
										if (((series as Band).m_enumBinding == AxisBinding.XAxis))
										{
											chart.SetCursor(MouseCursors.No);
										}
										else
										{
											chart.SetCursor(MouseCursors.DragDrop);
										}
									}
									else
									{
										chart.SetCursor(MouseCursors.DragDrop);
									}
									bCursorSet = true;
									break;
								}
							}
						}
					}
					// Once a drop axis has set the cursor, the remaining charts are not checked,
					// so the fallback cursor below is not applied.
					if (bCursorSet)
					{
						break;
					}
					if (targetViewXY.m_listXAxes != null)
					{
						// axis over cursor and has allow to be selected?
						foreach (var curAxis in (IEnumerable<AxisX>)targetViewXY.m_listXAxes ?? new List<AxisX>())
						{
							if (curAxis.m_bAllowSeriesDragDrop)
							{
								if (curAxis.IsCoordOverAxis(mouseRelativePosition.X, mouseRelativePosition.Y) ||
									curAxis.IsPositionOverActiveArea(mouseRelativePosition.X, mouseRelativePosition.Y))
								{
									if (series is Band)
									{
										if ((series as Band).m_enumBinding == AxisBinding.XAxis)
										{
											chart.SetCursor(MouseCursors.Hand);
										}
										else
										{
											chart.SetCursor(MouseCursors.No);
										}
									}
									else
									{
										chart.SetCursor(MouseCursors.DragDrop);
									}
									bCursorSet2 = true;
									break;
								}
							}
						}
					}
					if (bCursorSet2)
					{
						break;
					}
				} // <--- 2D

			}
			// Fallback when no drop axis is under the mouse: over another chart the cursor is No;
			// over the source chart it depends on the series kind.
			if ((bCursorSet == false) && (bCursorSet2 == false))
			{
				if (bCursorSet3 && curChart2 != chart)
				{
					if (series is ConstantLine)
					{
						chart.SetCursor(MouseCursors.No);
					}
					else
					{
						chart.SetCursor(MouseCursors.No);
					}
				}
				else if (bCursorSet3 && curChart2 == chart)
				{
					if (series is ConstantLine)
					{
						chart.SetCursor(MouseCursors.ScrollNS);
					}
					else if (series is Band)
					{
						(series as Band).SetProperCursor();
					}
					else
					{
						chart.SetCursor(MouseCursors.No);
					}
				}
			}
		}

		#endregion INTERNAL METHODS

		/// <summary>
		/// Background thread which is continously calling GC.Collect to clean memory. This ensures data plot smoothness.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event arguments.</param>
		private void backgroundWorkerGC_DoWork(object sender, DoWorkEventArgs e)
		{
			// Repeats a full optimized collection about every 3 seconds until cancelled or until
			// Dispose clears the worker reference.
			while (backgroundWorkerGC != null)
			{
				if (backgroundWorkerGC.CancellationPending)
				{
					break;
				}
				System.GC.Collect(System.GC.MaxGeneration, GCCollectionMode.Optimized);
				using (ManualResetEventSlim eventX = new ManualResetEventSlim(false))
				{
					// A fresh event that is never signalled works here only as a 3-second sleep.
					eventX.Wait(3000);
				}
			}
		}

		public override string ToString()
		{
			return "Chart manager";
		}

		#region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
				// free garbage collecting background worker
				if (backgroundWorkerGC != null)
				{
					// The worker is cancelled and its handler detached before disposal; DoWork
					// sees the null reference or the pending cancel and returns.
					backgroundWorkerGC.CancelAsync();
					backgroundWorkerGC.DoWork -= backgroundWorkerGC_DoWork;
					backgroundWorkerGC.Dispose();
					backgroundWorkerGC = null;
				}
			}
			base.Dispose(disposing);
		}
		#endregion Dispose

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		void InitializeComponent()
		{
			backgroundWorkerGC = new System.ComponentModel.BackgroundWorker();
			backgroundWorkerGC.WorkerSupportsCancellation = true;
			backgroundWorkerGC.DoWork += backgroundWorkerGC_DoWork;
		}
		#endregion Component Designer generated code
	}
}
