/*
 * ViewXY's public configuration surface: handler delegates for zoom, pan, before-pan, before-zoom
 * and Y-axis gap events, the axis, series, annotation, cursor, legend and image-layer lists, and
 * option objects, plus small private types used for dragging and for building intensity-series
 * vertices. Most list setters store the list, pass each non-null item to SetNewParent so it points
 * at this view, replace null with an empty list, and raise OnPropertyChanged. The axis setters
 * instead call UpdateAxes, or fall back to initAxisX and initAxisY. The intensity builders share
 * one IntensityVertexBuilder, which holds the grid, the mapping numbers and the output rows; the
 * two Scaled builders read those through their Builder field and do their own log-clamped axis
 * mapping. YAxisSegment, a separate chart node, carries a segment height in virtual units and
 * pixel fields that are not serialized.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xaml;

using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Maps;
using ElvaRo.WPF.Charting.DataCursor;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.Series3D;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.Axes;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
	/// <summary>
	/// XY graph view. Allows super-fast data visualization in XY graph.
	/// </summary>
	public partial class ViewXY : View2D
	{
		#region *** Delegates and Events ***

		/// <summary>
		/// The delegate to use for handlers that receive the Zoomed event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the Zoomed event.")]
		public delegate void ZoomedEventHandler(object sender, ZoomedXYEventArgs e);

		/// <summary>
		/// The delegate to use for handlers that receive the Panned event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the Panned event.")]
		public delegate void PannedEventHandler(object sender, PannedXYEventArgs e);

		/// <summary>
		/// The delegate to use for handlers that receive the BeforePanning event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the BeforePanning event.")]
		public delegate void BeforePanningEventHandler(object sender, BeforePanningXYEventArgs e);

		/// <summary>
		/// The delegate to use for handlers that receive the BeforeZooming event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the BeforeZooming event.")]
		public delegate void BeforeZoomingEventHandler(object sender, BeforeZoomingXYEventArgs e);

		/// <summary>
		/// The delegate to use for handlers that receive the YAxisGapChanged event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the YAxisGapChanged event.")]
		public delegate void YAxisGapChangedEventHandler(object sender, YAxisGapChangedEventArgs e);

		#endregion

		/// <summary>
		/// Stages of a drag, as kept in DragRectangle.State; Clear puts it back to None.
		/// </summary>
		internal enum DragState
		{
			None,
			Started,
			Dragging
		}
        /// <summary>
        /// Mutable holder for one rectangle drag: integer bounds, float start and end points, the
        /// axis pair it refers to, its stage and an active flag. It has no constructor of its own,
        /// so every field holds its default until InitBounds or Clear sets it.
        /// </summary>
        internal class DragRectangle
		{
			/// <summary>
			/// Integer bounds of the dragged area. InitBounds and Clear give them different
			/// starting values (inverted sentinels versus zero), so whichever ran last decides how
			/// they read.
			/// </summary>
			public int MinX;
			public int MinY;
			public int MaxX;
			public int MaxY;
			public PointFloat StartPoint;
			public PointFloat EndPoint;
			/// <summary>
			/// The axes the drag is measured against. Clear sets both to null, so code that reads
			/// them after a reset has to expect null.
			/// </summary>
			public AxisY AxisY;
			public AxisX AxisX;
			public DragState State;
			public bool IsActive;

			internal void InitBounds()
			{
				// Minimums start at int.MaxValue and maximums at int.MinValue, so a first
				// coordinate merged in with min and max comparisons becomes both bounds at once.
				// Until then Min is greater than Max, which marks an empty box. For example, after
				// one merged x of 12, MinX and MaxX would both be 12.
				this.MinX = this.MinY = int.MaxValue;
				this.MaxX = this.MaxY = int.MinValue;
			}

			internal void Clear()
			{
				// Returns every field to its resting value: bounds and points to zero, axes to
				// null, State to None and IsActive to false. Unlike InitBounds, this leaves Min
				// equal to Max at 0 rather than an inverted range.
				this.MinX = 0;
				this.MinY = 0;
				this.MaxX = 0;
				this.MaxY = 0;
				this.StartPoint.X = 0;
				this.StartPoint.Y = 0;
				this.EndPoint.X = 0;
				this.EndPoint.Y = 0;
				this.AxisY = null;
				this.AxisX = null;
				this.State = DragState.None;
				this.IsActive = false;
			}
		}

		/// <summary>
		/// Shows or hides the data cursor, and does nothing when no data cursor is set.
		/// </summary>
		private void SetDataCursorActive(bool active)
		{
			if (this.m_dataCursor != null)
			{
				this.m_dataCursor.SetVisible(active);
			}
		}

		#region *** properties ***

		/// <summary>
		/// Bar view options
		/// </summary>
		[Category("Chart")]
		[Description("Bar view options")]
		public BarViewOptions BarViewOptions
		{
			get { return m_barViewOptions; }
			set
			{
				// Set_BarViewOptions handles the assignment; unlike the list setters, this setter
				// raises no OnPropertyChanged itself.
				Set_BarViewOptions(value);
			}
		}

		/// <summary>
		/// Border
		/// </summary>
		[Category("Chart")]
		[Description("Border")]
		public ThinBorderXY Border
		{
			// The as cast yields null when the stored margin border is not a ThinBorderXY, so this
			// getter can return null even though a border object exists.
			get { return m_tbMarginBorder as ThinBorderXY; }
			set
			{
				// Set_MarginBorder applies the value first, and only then is the change raised.
				this.Set_MarginBorder(value);
				this.OnPropertyChanged(this, this, 0, "");
			}
		}


		/// <summary>
		/// List of X Axes
		/// </summary>
		[Category("Chart")]
		[Description("List of X Axes")]
		public AxisXList XAxes
		{
			get { return this.m_listXAxes; }
			set
			{
				// The list is stored before it is checked, so a null or empty list is what
				// m_listXAxes holds when initAxisX runs.
				this.m_listXAxes = value;

				if (this.m_listXAxes != null && 0 < this.m_listXAxes.Count)
				{
					// Each non-null axis is reparented to this view before UpdateAxes runs, so the
					// update sees axes attached here. Null entries are skipped and stay in the
					// list.
					foreach (AxisX axis in this.m_listXAxes)
					{
						if (axis != null)
						{
							axis.SetNewParent(this);
						}
					}

					this.UpdateAxes();
				}
				else
				{
					// A null or empty list skips both reparenting and UpdateAxes and goes to
					// initAxisX instead.
					this.initAxisX();
				}
				// Raised in both branches, with the 0 flag and empty name that most setters here
				// pass.
				this.OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// List of Y Axes
		/// </summary>
		[Category("Chart")]
		[Description("List of Y Axes")]
		public AxisYList YAxes
		{
			get { return this.m_listYAxes; }
			set
			{
				this.m_listYAxes = value;

				if (this.m_listYAxes != null && 0 < this.m_listYAxes.Count)
				{
					// The list is enumerated through an IList<AxisY> cast. Otherwise the steps
					// match the XAxes setter: store, reparent non-null entries, call UpdateAxes,
					// or call initAxisY when the list is null or empty.
					foreach (AxisY axis in (IList<AxisY>)this.m_listYAxes)
					{
						if (axis != null)
						{
							axis.SetNewParent(this);
						}
					}

					this.UpdateAxes();
				}
				else
				{
					this.initAxisY();
				}
				this.OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Zoom, pan and auto-fit options
		/// </summary>
		[Category("Chart")]
		[Description("Zoom, pan and auto-fit options")]
		public ZoomPanOptions ZoomPanOptions
		{
			get { return this.m_zoomPanOptions; }
			set
			{
				// Set_ZoomPanOptions handles the assignment, and no change is raised here.
				this.Set_ZoomPanOptions(value);
			}
		}

		/// <summary>
		/// List annotations
		/// </summary>
		[Category("Chart")]
		[Description("List annotations")]
		public AnnotationXYList Annotations
		{
			get { return this.m_listAnnotations; }
			set
			{
				// The list setters from here on share one sequence: store the new list, reparent
				// each non-null item with SetNewParent, replace a null list with a new empty one,
				// then raise OnPropertyChanged. An empty list is kept as given, unlike in the axis
				// setters.
				this.m_listAnnotations = value;

				if (this.m_listAnnotations != null)
				{
					foreach (AnnotationXY annotation in this.m_listAnnotations)
					{
						if (annotation != null)
						{
							annotation.SetNewParent(this);
						}
					}
				}
				else
				{
					// Null becomes a fresh empty list, so after this setter the getter does not
					// return null.
					this.m_listAnnotations = new AnnotationXYList();
				}
				this.OnPropertyChanged(this, this, 0, "");
			}
		}
		/// <summary>
		/// Axis layout
		/// </summary>
		[Category("Chart")]
		[Description("Axis layout")]
		public AxisLayout AxisLayout
		{
			get {return this.m_axisLayout;}
			set
			{
				// Set_AxisLayout applies the value, and this setter then raises the change itself,
				// unlike BarViewOptions and ZoomPanOptions.
				this.Set_AxisLayout(value);
				this.OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Destroy points from PointLineSeries and SampleDataSeries that are scrolled out of X axis minimum.
		/// Also destroys out-scrolled bar series values.
		/// Improves real-time display performance and prevents memory from filling up.
		/// </summary>
		[Category("Chart")]
		[Description("Destroy points from PointLineSeries and SampleDataSeries that are scrolled out of X axis minimum.\nAlso destroys out-scrolled bar series values.\nImproves real-time display performance and prevents memory from filling up.")]
		public bool DropOldSeriesData
		{
			get {return this.m_bDropOldSeriesData;}
			set
			{
				// Only stores the flag; no OnPropertyChanged is raised for this change.
				this.m_bDropOldSeriesData = value;
			}
		}

		/// <summary>
		/// Destroy chart event markers and series event markers that are scrolled out of X axis minimum.
		/// Improves real-time display performance and prevents memory from filling up.
		/// </summary>
		[Category("Chart")]
		[Description("Destroy chart event markers and series event markers that are scrolled out of X axis minimum.\nImproves real-time display performance and prevents memory from filling up.")]
		public bool DropOldEventMarkers
		{
			get {return this.m_bDropOldEventMarkers;}
			set
			{
				// Like DropOldSeriesData, the flag is stored without any change notification.
				this.m_bDropOldEventMarkers = value;
			}
		}

		/// <summary>
		/// Point line series list
		/// </summary>
		[Category("ChartSeries")]
		[Description("Point line series list")]
		public PointLineSeriesList PointLineSeries
		{
			get { return this.m_listPointLineSeries; }
			set
			{
				// Follows the same store, reparent, null-to-empty and notify sequence as
				// Annotations.
				this.m_listPointLineSeries = value;

				if (this.m_listPointLineSeries != null)
				{
					foreach (PointLineSeries series in this.m_listPointLineSeries)
					{
						if (series != null)
						{
							series.SetNewParent(this);
						}
					}
				}
				else
				{
					this.m_listPointLineSeries = new PointLineSeriesList();
				}
				this.OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Freeform point line series list
		/// </summary>
		[Category("ChartSeries")]
		[Description("Freeform point line series list")]
		public FreeformPointLineSeriesList FreeformPointLineSeries
		{
			get { return this.m_listFreeformPointLineSeries; }
			set
			{
				this.m_listFreeformPointLineSeries = value;

				if (this.m_listFreeformPointLineSeries != null)
				{
					foreach (FreeformPointLineSeries series in this.m_listFreeformPointLineSeries)
					{
						if (series != null)
						{
							series.SetNewParent(this);
						}
					}
				}
				else
				{
					this.m_listFreeformPointLineSeries = new FreeformPointLineSeriesList();
				}
				this.OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Sample data series list
		/// </summary>
		[Category("ChartSeries")]
		[Description("Sample data series list")]
		public SampleDataSeriesList SampleDataSeries
		{
			get { return this.m_listSampleDataSeries; }
			set
			{
				this.m_listSampleDataSeries = value;

				if (this.m_listSampleDataSeries != null)
				{
					foreach (SampleDataSeries series in this.m_listSampleDataSeries)
					{
						if (series != null)
						{
							series.SetNewParent(this);
						}
					}
				}
				else
				{
					this.m_listSampleDataSeries = new SampleDataSeriesList();
				}
				this.OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// SampleDataBlockSeries line series list
		/// </summary>
		[Category("ChartSeries")]
		[Description("SampleDataBlockSeries line series list")]
		public SampleDataBlockSeriesList SampleDataBlockSeries
		{
			get { return this.m_listSampleDataBlockSeries; }
			set
			{
				this.m_listSampleDataBlockSeries = value;

				if (this.m_listSampleDataBlockSeries != null)
				{
					foreach (SampleDataBlockSeries series in this.m_listSampleDataBlockSeries)
					{
						if (series != null)
						{
							series.SetNewParent(this);
						}
					}
				}
				else
				{
					this.m_listSampleDataBlockSeries = new SampleDataBlockSeriesList();
				}
				this.OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// LiteLineSeries line series list
		/// </summary>
		[Category("ChartSeries")]
		[Description("LiteLineSeries line series list")]
		public LiteLineSeriesList LiteLineSeries
		{
			get { return this.m_listLiteLineSeries; }
			set
			{
				this.m_listLiteLineSeries = value;

				if (this.m_listLiteLineSeries != null)
				{
					foreach (LiteLineSeries series in this.m_listLiteLineSeries)
					{
						if (series != null)
						{
							series.SetNewParent(this);
						}
					}
				}
				else
				{
					this.m_listLiteLineSeries = new LiteLineSeriesList();
				}
				this.OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// LiteFreeformLineSeries line series list
		/// </summary>
		[Category("ChartSeries")]
		[Description("LiteFreeformLineSeries line series list")]
		public LiteFreeformLineSeriesList LiteFreeformLineSeries
		{
			get { return this.m_listLiteFreeformLineSeries; }
			set
			{
				this.m_listLiteFreeformLineSeries = value;

				if (this.m_listLiteFreeformLineSeries != null)
				{
					foreach (LiteFreeformLineSeries series in this.m_listLiteFreeformLineSeries)
					{
						if (series != null)
						{
							series.SetNewParent(this);
						}
					}
				}
				else
				{
					this.m_listLiteFreeformLineSeries = new LiteFreeformLineSeriesList();
				}
				this.OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// DigitalLineSeries line series list
		/// </summary>
		[Category("ChartSeries")]
		[Description("DigitalLineSeries line series list")]
		public DigitalLineSeriesList DigitalLineSeries
		{
			get { return this.m_listDigitalLineSeries; }
			set
			{
				this.m_listDigitalLineSeries = value;

				if (this.m_listDigitalLineSeries != null)
				{
					foreach (DigitalLineSeries series in this.m_listDigitalLineSeries)
					{
						if (series != null)
						{
							series.SetNewParent(this);
						}
					}
				}
				else
				{
					this.m_listDigitalLineSeries = new DigitalLineSeriesList();
				}
				this.OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Stock data series list
		/// </summary>
		[Category("ChartSeries")]
		[Description("Stock data series list")]
		public StockSeriesList StockSeries
		{
			get { return this.m_listStockStickSeries; }
			set
			{
				// The property is StockSeries, but its backing field is m_listStockStickSeries;
				// both name the same list.
				this.m_listStockStickSeries = value;

				if (this.m_listStockStickSeries != null)
				{
					foreach (StockSeries series in this.m_listStockStickSeries)
					{
						if (series != null)
						{
							series.SetNewParent(this);
						}
					}
				}
				else
				{
					this.m_listStockStickSeries = new StockSeriesList();
				}
				this.OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Line segment collection list
		/// </summary>
		[Category("ChartSeries")]
		[Description("Line segment collection list")]
		public LineCollectionList LineCollections
		{
			get { return this.m_listLineCollections; }
			set
			{
				this.m_listLineCollections = value;

				if (this.m_listLineCollections != null)
				{
					foreach (LineCollection collection in this.m_listLineCollections)
					{
						if (collection != null)
						{
							collection.SetNewParent(this);
						}
					}
				}
				else
				{
					this.m_listLineCollections = new LineCollectionList();
				}
				this.OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Intensity grid series list
		/// </summary>
		[Category("ChartSeries")]
		[Description("Intensity grid series list")]
		public IntensityGridSeriesList IntensityGridSeries
		{
			get { return this.m_listIntensityGridSeries; }
			set
			{
				this.m_listIntensityGridSeries = value;

				if (this.m_listIntensityGridSeries != null)
				{
					foreach (IntensityGridSeries series in this.m_listIntensityGridSeries)
					{
						if (series != null)
						{
							series.SetNewParent(this);
						}
					}
				}
				else
				{
					this.m_listIntensityGridSeries = new IntensityGridSeriesList();
				}
				this.OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Intensity mesh series list
		/// </summary>
		[Category("ChartSeries")]
		[Description("Intensity mesh series list")]
		public IntensityMeshSeriesList IntensityMeshSeries
		{
			get { return this.m_listIntensityMeshSeries; }
			set
			{
				this.m_listIntensityMeshSeries = value;

				if (this.m_listIntensityMeshSeries != null)
				{
					foreach (IntensityMeshSeries series in this.m_listIntensityMeshSeries)
					{
						if (series != null)
						{
							series.SetNewParent(this);
						}
					}
				}
				else
				{
					this.m_listIntensityMeshSeries = new IntensityMeshSeriesList();
				}
				this.OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// High-low series list
		/// </summary>
		[Category("ChartSeries")]
		[Description("High-low series list")]
		public HighLowSeriesList HighLowSeries
		{
			get { return this.m_listHighLowSeries; }
			set
			{
				this.m_listHighLowSeries = value;

				if (this.m_listHighLowSeries != null)
				{
					foreach (HighLowSeries series in this.m_listHighLowSeries)
					{
						if (series != null)
						{
							series.SetNewParent(this);
						}
					}
				}
				else
				{
					this.m_listHighLowSeries = new HighLowSeriesList();
				}
				this.OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Area series list
		/// </summary>
		[Category("ChartSeries")]
		[Description("Area series list")]
		public AreaSeriesList AreaSeries
		{
			get { return this.m_listAreaSeries; }
			set
			{
				this.m_listAreaSeries = value;

				if (this.m_listAreaSeries != null)
				{
					foreach (AreaSeries series in this.m_listAreaSeries)
					{
						if (series != null)
						{
							series.SetNewParent(this);
						}
					}
				}
				else
				{
					this.m_listAreaSeries = new AreaSeriesList();
				}
				this.OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Constant lines list
		/// </summary>
		[Category("ChartSeries")]
		[Description("Constant lines list")]
		public ConstantLineList ConstantLines
		{
			get { return this.m_listConstantLineSeries; }
			set
			{
				// ConstantLines is backed by m_listConstantLineSeries.
				this.m_listConstantLineSeries = value;

				if (this.m_listConstantLineSeries != null)
				{
					foreach (ConstantLine series in this.m_listConstantLineSeries)
					{
						if (series != null)
						{
							series.SetNewParent(this);
						}
					}
				}
				else
				{
					this.m_listConstantLineSeries = new ConstantLineList();
				}
				this.OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Bands list
		/// </summary>
		[Category("ChartSeries")]
		[Description("Bands list")]
		public BandList Bands
		{
			get { return this.m_listBands; }
			set
			{
				this.m_listBands = value;

				if (this.m_listBands != null)
				{
					foreach (Band series in this.m_listBands)
					{
						if (series != null)
						{
							series.SetNewParent(this);
						}
					}
				}
				else
				{
					this.m_listBands = new BandList();
				}
				this.OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Bar series list
		/// </summary>
		[Category("ChartSeries")]
		[Description("Bar series list")]
		public BarSeriesList BarSeries
		{
			get { return this.m_listBarSeries; }
			set
			{
				this.m_listBarSeries = value;

				if (this.m_listBarSeries != null)
				{
					foreach (BarSeries series in this.m_listBarSeries)
					{
						if (series != null)
						{
							series.SetNewParent(this);
						}
					}
				}
				else
				{
					this.m_listBarSeries = new BarSeriesList();
				}
				this.OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Polygon series list
		/// </summary>
		[Category("ChartSeries")]
		[Description("Polygon series list")]
		public PolygonSeriesList PolygonSeries
		{
			get { return this.m_listPolygonSeries; }
			set
			{
				this.m_listPolygonSeries = value;

				if (this.m_listPolygonSeries != null)
				{
					foreach (PolygonSeries series in this.m_listPolygonSeries)
					{
						if (series != null)
						{
							series.SetNewParent(this);
						}
					}
				}
				else
				{
					this.m_listPolygonSeries = new PolygonSeriesList();
				}
				this.OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Line series tracking cursors
		/// </summary>
		[Category("Chart")]
		[Description("Line series tracking cursors")]
		public LineSeriesCursorList LineSeriesCursors
		{
			get { return this.m_listCursors; }
			set
			{
				this.m_listCursors = value;

				if (this.m_listCursors != null)
				{
					foreach (LineSeriesCursor cursor in this.m_listCursors)
					{
						if (cursor != null)
						{
							cursor.SetNewParent(this);
						}
					}
				}
				else
				{
					this.m_listCursors = new LineSeriesCursorList();
				}
				this.OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Chart event markers
		/// </summary>
		[Category("Chart")]
		[Description("Chart event markers")]
		public ChartEventMarkerList ChartEventMarkers
		{
			get { return this.m_listChartEventMarkers; }
			set
			{
				this.m_listChartEventMarkers = value;

				if (this.m_listChartEventMarkers != null)
				{
					foreach (ChartEventMarker marker in this.m_listChartEventMarkers)
					{
						if (marker != null)
						{
							marker.SetNewParent(this);
						}
					}
				}
				else
				{
					this.m_listChartEventMarkers = new ChartEventMarkerList();
				}
				this.OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Maps.
		/// </summary>
		[Category("Chart")]
		[Description("Maps.")]
		public Map Maps
		{
			get
			{
				return this.m_map;
			}
			set
			{
				// Any different value, including null, causes the current map to be disposed
				// before it is replaced. Assigning the same instance keeps it undisposed.
				if (this.m_map != value)
				{
					this.m_map.Dispose();
				}

				this.m_map = value;

				if (this.m_map != null)
				{
					// A non-null map is attached to this view.
					this.m_map.SetNewParent(this);
				}
				else
				{
					// When no map is given, a new one is built on the axis pair chosen by the
					// aspect-ratio options. It falls back to indexes 0 and 0 when those options or
					// the aspect ratio are missing. Both indexes must be valid in m_listXAxes and
					// m_listYAxes for the lookup to succeed, so this setter does not leave Maps
					// null.
					int iAxisXIndex = 0;
					int iAxisYIndex = 0;

					if (m_zoomPanOptions != null && m_zoomPanOptions.m_aspectRatio != null)
					{
						iAxisXIndex = m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex;
						iAxisYIndex = m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex;
					}

					// Example: m_iXAxisIndex 1 and m_iYAxisIndex 0 bind the new map to XAxes[1]
					// and YAxes[0].
					this.m_map = new Map(this, this.m_listXAxes[iAxisXIndex], this.m_listYAxes[iAxisYIndex]);
				}

				this.OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Automatic title placement settings.
		/// </summary>
		[Category("Chart")]
		[Description("Automatic title placement settings.")]
		public AutoLabelLocator TitlesAutoPlacement
		{
			get { return this.m_autoLabelLocator; }
			set
			{
				// Set_AutoLabelLocator applies the value before the notification is raised.
				this.Set_AutoLabelLocator(value);
				this.OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// ViewXY LegendBoxes.
		/// </summary>
		[Category("Chart")]
		[Description("ViewXY LegendBoxes.")]
		public LegendBoxXYList LegendBoxes
		{
			get { return this.m_listLegendBoxes; }
			set
			{
				this.m_listLegendBoxes = value;

				if (this.m_listLegendBoxes != null)
				{
					foreach (LegendBoxXY legendBoxXY in this.m_listLegendBoxes)
					{
						if (legendBoxXY != null)
						{
							legendBoxXY.SetNewParent(this);
						}
					}
				}
				else
				{
					this.m_listLegendBoxes = new LegendBoxXYList();
				}
				this.OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// ViewXY ImageLayers.
		/// </summary>
		[Category("Chart")]
		[Description("ViewXY ImageLayers.")]
		public ImageLayerList ImageLayers
		{
			get { return this.m_listImageLayers; }
			set
			{
				this.m_listImageLayers = value;

				if (this.m_listImageLayers != null)
				{
					foreach (ImageLayer imageLayer in this.m_listImageLayers)
					{
						if (imageLayer != null)
						{
							imageLayer.SetNewParent(this);
						}
					}
				}
				else
				{
					this.m_listImageLayers = new ImageLayerList();
				}
				this.OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Determine if graph margins or space between Segments is automatically calculated due LegendBoxes.
		/// </summary>
		[Category("Chart")]
		[Description("Determine if graph margins or space between Segments is automatically calculated due LegendBoxes.")]
		public bool AutoSpaceLegendBoxes
		{
			get { return this.m_bAutoSpaceLegendBoxes; }
			set
			{
				// The value is compared first, so assigning the same flag raises nothing. A real
				// change is raised with flag 1024u rather than the 0 that the other setters pass.
				if (this.m_bAutoSpaceLegendBoxes != value)
				{
					this.m_bAutoSpaceLegendBoxes = value;
					this.OnPropertyChanged(this, this, 1024u, "");
				}
			}
		}

		#region ***********************************  MULTI-THREADING  *************************************
		/// <summary>
		/// Use multithreading for block series types.
		/// </summary>
		[Category("Chart")]
		[Description("Use multithreading for block series types.")]
		public bool UseMultithreadingForBlockSeries
		{
			get { return this.m_bUseMultithreadingForBlockSeries; }
			set
			{
				// Raised only on an actual change, like AutoSpaceLegendBoxes, but with flag 0.
				if (value != m_bUseMultithreadingForBlockSeries)
				{
					this.m_bUseMultithreadingForBlockSeries = value;
					this.OnPropertyChanged(this, this, 0, "");
				}
			}
		}
		#endregion

		/// <summary>
		/// Data cursor shows series data value at or near mouse position.
		/// </summary>
		[Category("Chart")]
		[Description("Data cursor shows series data value at or near mouse position.")]
		public DataCursorXY DataCursor
		{
			get { return m_dataCursor; }
			set
			{
				// SetDataCursor assigns the cursor, and then the change is raised.
				this.SetDataCursor(value);
				this.OnPropertyChanged(this, this, 0, "");
			}
		}
		#endregion


		private void ResetDragRectangle()
		{
			// Zeros all four bounds of m_zoomingInfo with one chained assignment and sets its
			// ZoomState to Idle. It touches m_zoomingInfo only, not any DragRectangle.
			this.m_zoomingInfo.MinX = this.m_zoomingInfo.MinY = this.m_zoomingInfo.MaxX = this.m_zoomingInfo.MaxY = 0;
			this.m_zoomingInfo.ZoomState = ZoomState.Idle;
		}

		/// <summary>
		/// Turns an intensity series' grid of IntensityPoint values into per-row arrays of
		/// rendering vertices in pixel space. The caller fills the public fields first. Each build
		/// method writes only Vertices[row] and reads the rest, so calls for different rows write
		/// to different arrays. Coordinates come from Data, while per-point colors come from
		/// Series.m_data at the same row and column.
		/// </summary>
		private sealed class IntensityVertexBuilder
		{
			/// <summary>
			/// Jagged array with one vertex array per grid row, each ColumnCount long once built.
			/// Its length must exceed every row index passed to the build methods.
			/// </summary>
			public global::ElvaRo.RenderingDefinitions.IntensityRenderingPoint[][] Vertices;
			public int ColumnCount;
			public IntensityPoint[,] Data;
			/// <summary>
			/// X maps as OffsetX + (x - MinX) * ScaleX, and Y maps the same way with the Y fields.
			/// </summary>
			public float OffsetX;
			public double MinX;
			public double ScaleX;
			public float OffsetY;
			public double MinY;
			public double ScaleY;
			public int RowCount;
			/// <summary>
			/// Extra X shift applied only to the row whose index is RowCount - 1.
			/// </summary>
			public float LastRowShiftX;
			/// <summary>
			/// Chooses which edge column gets the m_fTriangleEdgeInc nudge in Y: column 0 normally,
			/// or column ColumnCount - 1 when set.
			/// </summary>
			public bool ReverseY;
			/// <summary>
			/// UseDataColors takes priority over UseFixedColor. When both are false, the builders
			/// write no Color, so a reused row keeps its earlier colors and a newly allocated one
			/// holds 0.
			/// </summary>
			public bool UseDataColors;
			public IntensitySeriesBase Series;
			public bool UseFixedColor;
			public int FixedColor;
			public AxisX AxisX;
			public AxisY AxisY;

			internal unsafe void BuildVertices(int row)
			{
				// The row array is reused while its length still equals ColumnCount and
				// reallocated otherwise, so a change in column count drops earlier colors.
				if (this.Vertices[row] == null || this.Vertices[row].Length != this.ColumnCount)
				{
					this.Vertices[row] = new global::ElvaRo.RenderingDefinitions.IntensityRenderingPoint[this.ColumnCount];
				}

				// Pins the row array so it can be walked with a raw pointer; v advances one vertex
				// per column together with i.
				fixed (global::ElvaRo.RenderingDefinitions.IntensityRenderingPoint* pv = this.Vertices[row])
				{
					global::ElvaRo.RenderingDefinitions.IntensityRenderingPoint* v = pv;

					for (int i = 0; i < this.ColumnCount; i++, v++)
					{
						IntensityPoint point = this.Data[row, i];

						// Example: OffsetX 10, MinX 100, ScaleX 0.5 and point.X 140 give 10 + 40 *
						// 0.5 = 30. The Y line works the same way.
						v->X = this.OffsetX + (float)((point.X - this.MinX) * this.ScaleX);
						v->Y = this.OffsetY + (float)((point.Y - this.MinY) * this.ScaleY);
						v->Value = (float)point.Value;

						// The shift is added after scaling, so it is in pixels, not data units.
						if (row == this.RowCount - 1)
						{
							v->X += this.LastRowShiftX;
						}

						// Adds LightningChart.m_fTriangleEdgeInc to the Y of the first column, or
						// of the last column when ReverseY is set. Every other column keeps its
						// mapped Y.
						if ((false == this.ReverseY && i == 0) || (true == this.ReverseY && i == this.ColumnCount - 1))
						{
							v->Y += LightningChart.m_fTriangleEdgeInc;
						}

						if (this.UseDataColors)
						{
							v->Color = this.Series.m_data[row, i].Color.ToArgb();
						}
						else if (this.UseFixedColor)
						{
							v->Color = this.FixedColor;
						}
					}
				}
			}

            /// <summary>
            /// Writes Color, Value and X of each vertex but leaves Y as it was, so Y must come from
            /// BuildYValues or an earlier build.
            /// </summary>
            internal void BuildXValues(int row)
			{
				if (this.Vertices[row] == null || this.Vertices[row].Length != this.ColumnCount)
				{
					this.Vertices[row] = new global::ElvaRo.RenderingDefinitions.IntensityRenderingPoint[this.ColumnCount];
				}

				for (int i = 0; i < this.ColumnCount; i++)
				{
					IntensityPoint point = this.Data[row, i];

					if (this.UseDataColors)
					{
						this.Vertices[row][i].Color = this.Series.m_data[row, i].Color.ToArgb();
					}
					else if (this.UseFixedColor)
					{
						this.Vertices[row][i].Color = this.FixedColor;
					}

					this.Vertices[row][i].Value = (float)point.Value;
					this.Vertices[row][i].X = this.OffsetX + (float)((point.X - this.MinX) * this.ScaleX);

					if (row == this.RowCount - 1)
					{
						this.Vertices[row][i].X += this.LastRowShiftX;
					}
				}
			}

            /// <summary>
            /// Writes Color and Y only and leaves Value alone, so Value comes from BuildXValues,
            /// BuildVertices or an earlier build.
            /// </summary>
            internal void BuildYValues(int row)
			{
				if (this.Vertices[row] == null || this.Vertices[row].Length != this.ColumnCount)
				{
					this.Vertices[row] = new global::ElvaRo.RenderingDefinitions.IntensityRenderingPoint[this.ColumnCount];
				}

				for (int i = 0; i < this.ColumnCount; i++)
				{
					double value = this.Data[row, i].Y;

					if (this.UseDataColors)
					{
						this.Vertices[row][i].Color = this.Series.m_data[row, i].Color.ToArgb();
					}
					else if (this.UseFixedColor)
					{
						this.Vertices[row][i].Color = this.FixedColor;
					}

					this.Vertices[row][i].Y = this.OffsetY + (float)((value - this.MinY) * this.ScaleY);

					// Same edge nudge as in BuildVertices.
					if ((false == this.ReverseY && i == 0) || (true == this.ReverseY && i == this.ColumnCount - 1))
					{
						this.Vertices[row][i].Y += LightningChart.m_fTriangleEdgeInc;
					}
				}
			}
		}

		/// <summary>
		/// Same as IntensityVertexBuilder.BuildXValues, but the X value first passes through the
		/// axis's LogClamp, and the mapping uses AxisMin, Length and Range instead of MinX and
		/// ScaleX. Shared settings and the target arrays come from Builder.
		/// </summary>
		private sealed class ScaledXVertexBuilder
		{
			/// <summary>
			/// X maps as OffsetX + (LogClamp(x) - AxisMin) * Length / Range. Range is a divisor, so
			/// a zero Range yields non-finite coordinates.
			/// </summary>
			public double AxisMin;
			public float Length;
			public double Range;
			public IntensityVertexBuilder Builder;

            internal void BuildXValues(int row)
			{
				// Same reuse-or-reallocate rule as in IntensityVertexBuilder, applied to the
				// shared Builder.Vertices.
				if (this.Builder.Vertices[row] == null || this.Builder.Vertices[row].Length != this.Builder.ColumnCount)
				{
					this.Builder.Vertices[row] = new global::ElvaRo.RenderingDefinitions.IntensityRenderingPoint[this.Builder.ColumnCount];
				}

				for (int i = 0; i < this.Builder.ColumnCount; i++)
				{
					IntensityPoint point = this.Builder.Data[row, i];

					if (this.Builder.UseDataColors)
					{
						this.Builder.Vertices[row][i].Color = this.Builder.Series.m_data[row, i].Color.ToArgb();
					}
					else if (this.Builder.UseFixedColor)
					{
						this.Builder.Vertices[row][i].Color = this.Builder.FixedColor;
					}

					double value = point.X;
					this.Builder.Vertices[row][i].Value = (float)point.Value;
					// Example: LogClamp gives 2, AxisMin 1, Length 400, Range 2 and OffsetX 5, so
					// X = 5 + (2 - 1) * 400 / 2 = 205. The Builder's MinX and ScaleX are not used
					// here.
					this.Builder.Vertices[row][i].X = this.Builder.OffsetX + (float)((this.Builder.AxisX.LogClamp(value) - this.AxisMin) * this.Length / this.Range);

					if (row == this.Builder.RowCount - 1)
					{
						this.Builder.Vertices[row][i].X += this.Builder.LastRowShiftX;
					}
				}
			}
		}

		/// <summary>
		/// The Y counterpart of ScaledXVertexBuilder. The Y value goes through AxisY.LogClamp
		/// before it is mapped with AxisMin, Length and Range.
		/// </summary>
		private sealed class ScaledYVertexBuilder
		{
			/// <summary>
			/// Y maps as OffsetY + (LogClamp(y) - AxisMin) * Length / Range; the Builder's MinY and
			/// ScaleY are not used.
			/// </summary>
			public double AxisMin;
			public float Length;
			public double Range;
			public IntensityVertexBuilder Builder;

            internal void BuildYValues(int row)
			{
				if (this.Builder.Vertices[row] == null || this.Builder.Vertices[row].Length != this.Builder.ColumnCount)
				{
					this.Builder.Vertices[row] = new global::ElvaRo.RenderingDefinitions.IntensityRenderingPoint[this.Builder.ColumnCount];
				}

				for (int i = 0; i < this.Builder.ColumnCount; i++)
				{
					double value = this.Builder.Data[row, i].Y;

					if (this.Builder.UseDataColors)
					{
						this.Builder.Vertices[row][i].Color = this.Builder.Series.m_data[row, i].Color.ToArgb();
					}
					else if (this.Builder.UseFixedColor)
					{
						this.Builder.Vertices[row][i].Color = this.Builder.FixedColor;
					}

					// Example: LogClamp gives 10, AxisMin 0, Length 300, Range 100 and OffsetY 20,
					// so Y = 20 + 10 * 300 / 100 = 50. As in BuildYValues, Value is not written
					// here.
					this.Builder.Vertices[row][i].Y = this.Builder.OffsetY + (float)((this.Builder.AxisY.LogClamp(value) - this.AxisMin) * this.Length / this.Range);

					// The edge nudge follows the Builder's ReverseY, as in the unscaled builders.
					if ((false == this.Builder.ReverseY && i == 0) || (true == this.Builder.ReverseY && i == this.Builder.ColumnCount - 1))
					{
						this.Builder.Vertices[row][i].Y += LightningChart.m_fTriangleEdgeInc;
					}
				}
			}
		}

	}

	/// <summary>
	/// Y-axis segment.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Y-axis segment.")]
	public class YAxisSegment : ChartNode
	{
		#region Attributes

		/// <summary>
		/// Relative height of the segment in virtual units, 1 by default. The Height setter accepts
		/// any value without checks.
		/// </summary>
		internal double m_dHeight = 1;
		/// <summary>
		/// The pixel top and pixel height are marked NonSerialized, so they are not written when
		/// the segment is serialized.
		/// </summary>
		[NonSerialized]
		internal int m_iYTop;
		[NonSerialized]
		internal int m_iPixelHeight;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		public YAxisSegment()
		{
			this.Initialize();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner"></param>
		public YAxisSegment(IChartNode owner)
			: base(owner)
		{
			this.Initialize();
		}
		#endregion

		#region Properties

		#region Appearance

		/// <summary>
		/// Height in virtual coordinates.
		/// </summary>
		public double Height
		{
			get
			{
				return this.m_dHeight;
			}
			set
			{
				// Stored and raised without comparing against the old value, so assigning the same
				// height still raises a change.
				this.m_dHeight = value;
				this.OnPropertyChanged(this, this, 0, "");
			}
		}
	
		#endregion
		#endregion

		private void Initialize()
		{
		}
	}
}
