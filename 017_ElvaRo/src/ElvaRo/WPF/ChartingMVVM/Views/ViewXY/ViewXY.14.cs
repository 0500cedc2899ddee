#pragma warning disable 1591

using System.Windows;
using System.ComponentModel;
using System.Windows.Markup;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Maps;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXZ;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXYZ;
using ElvaRo.WPF.ChartingMVVM.Series;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.ChartingMVVM.Utils;
using ElvaRo.WPF.ChartingMVVM.Tools;
using ElvaRo.WPF.ChartingMVVM.DataCursor;


using ElvaRoWPF_NET4_8;
using ElvaRo.WPF.ChartingMVVM.Annotations;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	/// <summary>
	/// XY graph view.
	/// Allows super-fast data visualization in XY graph.
	/// </summary>
	public partial class ViewXY : View2D
	{
		/// <summary>
		/// Static, so one counter is shared by every ViewXY in the process. It is not part of the
		/// per-instance state copied when cloning.
		/// </summary>
		internal static int d_IdViewXYCount = 0;
		
		#region Dependency properties
		/// <summary>
		/// Gets or sets BarViewOptions
		/// This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty BarViewOptionsProperty =
			DependencyProperty.Register("BarViewOptions", typeof(BarViewOptions),
			typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(mtycc)));

		/// <summary>
		/// Gets or sets ZoomPanOptions. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty ZoomPanOptionsProperty =
			DependencyProperty.Register("ZoomPanOptions", typeof(ZoomPanOptions),
			typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(mtycd)));

		/// <summary>
		/// Gets or sets YAxes. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty YAxesProperty =
			DependencyProperty.Register("YAxes", typeof(AxisYCollection),
			typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(mtyce)));

		/// <summary>
		/// Gets or sets XAxes. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty XAxesProperty =
			DependencyProperty.Register("XAxes", typeof(AxisXCollection),
			typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(mtycf)));

		/// <summary>
		/// Gets or sets Annotations.
		/// This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty AnnotationsProperty =
			DependencyProperty.Register("Annotations", typeof(AnnotationXYCollection),
			typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(mtycg)));

		/// <summary>
		/// Gets or sets Annotations.
		/// </summary>
		[Category("Chart")]
		[Description("Gets or sets Annotations. This is a dependency property.")]
		public AnnotationXYCollection Annotations
		{
			// The registration default is null, so this stays null until a collection is assigned.
			// The change callback runs only when the effective value changes, so assigning the
			// same instance again or adding items to it does not raise it.
			get { return (AnnotationXYCollection)GetValue(ViewXY.AnnotationsProperty); }
			// SetValue stores a local value. On a property bound one-way this replaces the
			// binding, so when the value comes from a view model, set the bound source instead.
			set { SetValue(ViewXY.AnnotationsProperty, value); }
		}

		/// <summary>
		/// Gets or sets axis layout.
		/// This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty AxisLayoutProperty =
			DependencyProperty.Register("AxisLayout", typeof(AxisLayout),
			typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(mtycj)));

		/// <summary>
		/// Gets or sets axis layout.
		/// This is a dependency property.
		/// </summary>
		[Category("Chart")]
		[Description("Gets or sets axis layout. This is a dependency property.")]
		public AxisLayout AxisLayout
		{
			// Some getters in this class use as and others a direct cast. The registration admits
			// only the declared type or null, so both forms return null when unset and neither
			// throws.
			get { return GetValue(ViewXY.AxisLayoutProperty) as AxisLayout; }
			set { SetValue(ViewXY.AxisLayoutProperty, value); }
		}

		/// <summary>
		/// Gets or sets if destroy points from PointLineSeries and SampleDataSeries that are scrolled out of X axis minimum.
		/// This is a dependency property.
		/// 	Also destroys out-scrolled bar series values.
		/// 	Improves real-time display performance and prevents memory from filling up.
		/// </summary>
		public static readonly DependencyProperty DropOldSeriesDataProperty =
			DependencyProperty.Register("DropOldSeriesData", typeof(bool),
			typeof(ViewXY), new PropertyMetadata(false, new PropertyChangedCallback(mtyck)));

		/// <summary>
		/// Gets or sets if destroy points from PointLineSeries and SampleDataSeries that are scrolled out of X axis minimum.
		/// Also destroys out-scrolled bar series values.
		/// Improves real-time display performance and prevents memory from filling up.
		/// </summary>
		[Category("Chart")]
		[Description("Gets or sets if destroy points from PointLineSeries and SampleDataSeries that are scrolled out of X axis minimum. This is a dependency property.\nAlso destroys out-scrolled bar series values.\nImproves real-time display performance and prevents memory from filling up.")]
		public bool DropOldSeriesData
		{
			// The registration default is false, so nothing is dropped unless this is enabled.
			// Dropped points are destroyed, not hidden: scrolling the X axis back below its
			// earlier minimum cannot bring them back.
			get { return (bool)GetValue(ViewXY.DropOldSeriesDataProperty); }
			set { SetValue(ViewXY.DropOldSeriesDataProperty, value); }
		}

		/// <summary>
		/// Gets or sets if destroy chart event markers and series event markers that are scrolled out of X axis minimum.
		/// This is a dependency property.
		/// 	Improves real-time display performance and prevents memory from filling up.
		/// </summary>
		public static readonly DependencyProperty DropOldEventMarkersProperty =
			DependencyProperty.Register("DropOldEventMarkers", typeof(bool),
			typeof(ViewXY), new PropertyMetadata(false, new PropertyChangedCallback(mtycl)));

		/// <summary>
		/// Gets or sets if destroy chart event markers and series event markers that are scrolled out of X axis minimum.
		/// Improves real-time display performance and prevents memory from filling up.
		/// </summary>
		[Category("Chart")]
		[Description("Gets or sets if destroy chart event markers and series event markers that are scrolled out of X axis minimum. This is a dependency property.\nImproves real-time display performance and prevents memory from filling up.")]
		public bool DropOldEventMarkers
		{
			// Independent of DropOldSeriesData. Markers are trimmed only when this flag is set,
			// even while series data is being dropped.
			get { return (bool)GetValue(ViewXY.DropOldEventMarkersProperty); }
			set { SetValue(ViewXY.DropOldEventMarkersProperty, value); }
		}

		/// <summary>
		/// Gets or sets PointLineSeries list.
		/// This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty PointLineSeriesProperty =
			DependencyProperty.Register("PointLineSeries", typeof(PointLineSeriesCollection),
			typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(mtych)));

		/// <summary>
		/// Gets or sets PointLineSeries list.
		/// This is a dependency property.
		/// </summary>
		[Category("ChartSeries")]
		[Description("Gets or sets PointLineSeries list. This is a dependency property.")]
		public PointLineSeriesCollection PointLineSeries
		{
			// Null until assigned, like every collection property in this class, so code reading
			// these lists must handle null as well as an empty list.
			get { return GetValue(ViewXY.PointLineSeriesProperty) as PointLineSeriesCollection; }
			set { SetValue(ViewXY.PointLineSeriesProperty, value); }
		}

		/// <summary>
		/// Gets or sets FreeformPointLine series list.
		/// This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty FreeformPointLineSeriesProperty =
			DependencyProperty.Register("FreeformPointLineSeries", typeof(FreeformPointLineSeriesCollection),
			typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(mtyci)));

		/// <summary>
		/// Gets or sets FreeformPointLine series list.
		/// This is a dependency property.
		/// </summary>
		[Category("ChartSeries")]
		[Description("Gets or sets FreeformPointLine series list. This is a dependency property.")]
		public FreeformPointLineSeriesCollection FreeformPointLineSeries
		{
			get { return (FreeformPointLineSeriesCollection)GetValue(ViewXY.FreeformPointLineSeriesProperty); }
			set { SetValue(ViewXY.FreeformPointLineSeriesProperty, value); }
		}

		/// <summary>
		/// Gets or sets sampled data point line series list.
		/// This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty SampleDataSeriesProperty =
			DependencyProperty.Register("SampleDataSeries", typeof(SampleDataSeriesCollection),
			typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(mtycm)));

		/// <summary>
		/// Gets or sets sampled data point line series list.
		/// This is a dependency property.
		/// </summary>
		[Category("ChartSeries")]
		[Description("Gets or sets sampled data point line series list. This is a dependency property.")]
		public SampleDataSeriesCollection SampleDataSeries
		{
			get { return (SampleDataSeriesCollection)GetValue(ViewXY.SampleDataSeriesProperty); }
			set { SetValue(ViewXY.SampleDataSeriesProperty, value); }
		}

		/// <summary>
		/// Gets or sets sampled data block point line series list.
		/// This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty SampleDataBlockSeriesProperty =
			DependencyProperty.Register("SampleDataBlockSeries", typeof(SampleDataBlockSeriesCollection),
			typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(mtycn)));

		/// <summary>
		/// Gets or sets sampled data block point line series list.
		/// This is a dependency property.
		/// </summary>
		[Category("ChartSeries")]
		[Description("Gets or sets sampled data block point line series list. This is a dependency property.")]
		public SampleDataBlockSeriesCollection SampleDataBlockSeries
		{
			get { return (SampleDataBlockSeriesCollection)GetValue(ViewXY.SampleDataBlockSeriesProperty); }
			set { SetValue(ViewXY.SampleDataBlockSeriesProperty, value); }
		}

		/// <summary>
		/// Gets or sets lite line series list.
		/// This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty LiteLineSeriesProperty =
			DependencyProperty.Register("LiteLineSeries", typeof(LiteLineSeriesCollection),
			typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(mtyco)));

		/// <summary>
		/// Gets or sets lite line series list.
		/// This is a dependency property.
		/// </summary>
		[Category("ChartSeries")]
		[Description("Gets or sets lite line series list. This is a dependency property.")]
		public LiteLineSeriesCollection LiteLineSeries
		{
			get { return (LiteLineSeriesCollection)GetValue(ViewXY.LiteLineSeriesProperty); }
			set { SetValue(ViewXY.LiteLineSeriesProperty, value); }
		}

		/// <summary>
		/// Gets or sets lite freeform line series list.
		/// This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty LiteFreeformLineSeriesProperty =
			DependencyProperty.Register("LiteFreeformLineSeries", typeof(LiteFreeformLineSeriesCollection),
			typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(mtycp)));

		/// <summary>
		/// Gets or sets lite freeform line series list.
		/// This is a dependency property.
		/// </summary>
		[Category("ChartSeries")]
		[Description("Gets or sets lite freeform line series list. This is a dependency property.")]
		public LiteFreeformLineSeriesCollection LiteFreeformLineSeries
		{
			get { return (LiteFreeformLineSeriesCollection)GetValue(ViewXY.LiteFreeformLineSeriesProperty); }
			set { SetValue(ViewXY.LiteFreeformLineSeriesProperty, value); }
		}

		/// <summary>
		/// Gets or sets digital line series list.
		/// This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty DigitalLineSeriesProperty = ChartNode.mtucz<DigitalLineSeriesCollection, ViewXY>("DigitalLineSeries", null, new PropertyChangedCallback(mtycq), null, null);

		/// <summary>
		/// Gets or sets digital line series list.
		/// This is a dependency property.
		/// </summary>
		[Category("ChartSeries")]
		[Description("Gets or sets digital line series list. This is a dependency property.")]
		public DigitalLineSeriesCollection DigitalLineSeries
		{
			// Registered through ChartNode.mtucz instead of DependencyProperty.Register. The cast
			// here must stay the same type as the first type argument of that call.
			get { return (DigitalLineSeriesCollection)GetValue(ViewXY.DigitalLineSeriesProperty); }
			set { SetValue(ViewXY.DigitalLineSeriesProperty, value); }
		}

		/// <summary>
		/// Gets or sets stock data series list.
		/// This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty StockSeriesProperty =
			DependencyProperty.Register("StockSeries", typeof(StockSeriesCollection),
			typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(mtycr)));

		/// <summary>
		/// Gets or sets stock data series list.
		/// This is a dependency property.
		/// </summary>
		[Category("ChartSeries")]
		[Description("Gets or sets stock data series list. This is a dependency property.")]
		public StockSeriesCollection StockSeries
		{
			get { return (StockSeriesCollection)GetValue(ViewXY.StockSeriesProperty); }
			set { SetValue(ViewXY.StockSeriesProperty, value); }
		}

		/// <summary>
		/// Gets or sets line segment collection list.
		/// This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty LineCollectionsProperty =
			DependencyProperty.Register("LineCollections", typeof(LineCollectionCollection),
			typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(mtycs)));

		/// <summary>
		/// Gets or sets line segment collection list.
		/// This is a dependency property.
		/// </summary>
		[Category("ChartSeries")]
		[Description("Gets or sets line segment collection list. This is a dependency property.")]
		public LineCollectionCollection LineCollections
		{
			get { return GetValue(ViewXY.LineCollectionsProperty) as LineCollectionCollection; }
			set { SetValue(ViewXY.LineCollectionsProperty, value); }
		}

		/// <summary>
		/// Gets or sets list of evenly spaced intensity grid series.
		/// This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty IntensityGridSeriesProperty =
			DependencyProperty.Register("IntensityGridSeries", typeof(IntensityGridSeriesCollection),
			typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(mtyct)));

		/// <summary>
		/// Gets or sets list of evenly spaced intensity grid series.
		/// This is a dependency property.
		/// </summary>
		[Category("ChartSeries")]
		[Description("Gets or sets list of evenly spaced intensity grid series. This is a dependency property.")]
		public IntensityGridSeriesCollection IntensityGridSeries
		{
			get { return GetValue(ViewXY.IntensityGridSeriesProperty) as IntensityGridSeriesCollection; }
			set { SetValue(ViewXY.IntensityGridSeriesProperty, value); }
		}

		/// <summary>
		/// Gets or sets list of intensity mesh series.
		/// This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty IntensityMeshSeriesProperty =
			DependencyProperty.Register("IntensityMeshSeries", typeof(IntensityMeshSeriesCollection),
			typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(mtycu)));

		/// <summary>
		/// Gets or sets list of intensity mesh series.
		/// This is a dependency property.
		/// </summary>
		[Category("ChartSeries")]
		[Description("Gets or sets list of intensity mesh series. This is a dependency property.")]
		public IntensityMeshSeriesCollection IntensityMeshSeries
		{
			get { return GetValue(ViewXY.IntensityMeshSeriesProperty) as IntensityMeshSeriesCollection; }
			set { SetValue(ViewXY.IntensityMeshSeriesProperty, value); }
		}

		/// <summary>
		/// Gets or sets high-low series list.
		/// This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty HighLowSeriesProperty =
			DependencyProperty.Register("HighLowSeries", typeof(HighLowSeriesCollection),
			typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(mtycv)));

		/// <summary>
		/// Gets or sets high-low series list.
		/// This is a dependency property.
		/// </summary>
		[Category("ChartSeries")]
		[Description("Gets or sets high-low series list. This is a dependency property.")]
		public HighLowSeriesCollection HighLowSeries
		{
			get { return (HighLowSeriesCollection)GetValue(ViewXY.HighLowSeriesProperty); }
			set { SetValue(ViewXY.HighLowSeriesProperty, value); }
		}

		/// <summary>
		/// Gets or sets area series list.
		/// This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty AreaSeriesProperty =
			DependencyProperty.Register("AreaSeries", typeof(AreaSeriesCollection),
			typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(mtycw)));

		/// <summary>
		/// Gets or sets area series list.
		/// This is a dependency property.
		/// </summary>
		[Category("ChartSeries")]
		[Description("Gets or sets area series list. This is a dependency property.")]
		public AreaSeriesCollection AreaSeries
		{
			get { return (AreaSeriesCollection)GetValue(ViewXY.AreaSeriesProperty); }
			set { SetValue(ViewXY.AreaSeriesProperty, value); }
		}

		/// <summary>
		/// Gets or sets constant line list.
		/// This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty ConstantLinesProperty =
			DependencyProperty.Register("ConstantLines", typeof(ConstantLineCollection),
			typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(mtycx)));

		/// <summary>
		/// Gets or sets constant line list.
		/// This is a dependency property.
		/// </summary>
		[Category("ChartSeries")]
		[Description("Gets or sets constant line list. This is a dependency property.")]
		public ConstantLineCollection ConstantLines
		{
			get { return (ConstantLineCollection)GetValue(ViewXY.ConstantLinesProperty); }
			set { SetValue(ViewXY.ConstantLinesProperty, value); }
		}

		/// <summary>
		/// Gets or sets Band list.
		/// This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty BandsProperty =
			DependencyProperty.Register("Bands", typeof(BandCollection),
			typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(mtycy)));

		/// <summary>
		/// Gets or sets Band list.
		/// This is a dependency property.
		/// </summary>
		[Category("ChartSeries")]
		[Description("Gets or sets Band list. This is a dependency property.")]
		public BandCollection Bands
		{
			get { return GetValue(ViewXY.BandsProperty) as BandCollection; }
			set { SetValue(ViewXY.BandsProperty, value); }
		}

		/// <summary>
		/// Gets or sets Bar series list.
		/// This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty BarSeriesProperty =
			DependencyProperty.Register("BarSeries", typeof(BarSeriesCollection),
			typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(mtycz)));

		/// <summary>
		/// Gets or sets Bar series list.
		/// This is a dependency property.
		/// </summary>
		[Category("ChartSeries")]
		[Description("Gets or sets Bar series list. This is a dependency property.")]
		public BarSeriesCollection BarSeries
		{
			get { return (BarSeriesCollection)GetValue(ViewXY.BarSeriesProperty); }
			set { SetValue(ViewXY.BarSeriesProperty, value); }
		}

		/// <summary>
		/// Gets or sets Polygon series list.
		/// This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty PolygonSeriesProperty =
			DependencyProperty.Register("PolygonSeries", typeof(PolygonSeriesCollection),
			typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(mtyda)));

		/// <summary>
		/// Gets or sets Polygon series list.
		/// This is a dependency property.
		/// </summary>
		[Category("ChartSeries")]
		[Description("Gets or sets Polygon series list. This is a dependency property.")]
		public PolygonSeriesCollection PolygonSeries
		{
			get { return GetValue(ViewXY.PolygonSeriesProperty) as PolygonSeriesCollection; }
			set { SetValue(ViewXY.PolygonSeriesProperty, value); }
		}

		/// <summary>
		/// Gets or sets LineSeriesCursors.
		/// This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty LineSeriesCursorsProperty =
			DependencyProperty.Register("LineSeriesCursors", typeof(LineSeriesCursorCollection),
			typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(mtydb)));

		/// <summary>
		/// Gets or sets LineSeriesCursors.
		/// This is a dependency property.
		/// </summary>
		[Category("Chart")]
		[Description("Gets or sets LineSeriesCursors. This is a dependency property.")]
		public LineSeriesCursorCollection LineSeriesCursors
		{
			get { return (LineSeriesCursorCollection)GetValue(ViewXY.LineSeriesCursorsProperty); }
			set { SetValue(ViewXY.LineSeriesCursorsProperty, value); }
		}

		/// <summary>
		/// Gets or sets chart event markers.
		/// This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty ChartEventMarkersProperty =
			DependencyProperty.Register("ChartEventMarkers", typeof(ChartEventMarkerCollection),
			typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(mtydc)));

		/// <summary>
		/// Gets or sets chart event markers.
		/// This is a dependency property.
		/// </summary>
		[Category("Chart")]
		[Description("Gets or sets chart event markers. This is a dependency property.")]
		public ChartEventMarkerCollection ChartEventMarkers
		{
			get { return GetValue(ViewXY.ChartEventMarkersProperty) as ChartEventMarkerCollection; }
			set { SetValue(ViewXY.ChartEventMarkersProperty, value); }
		}

		/// <summary>
		/// Gets or sets Maps.
		/// This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty MapsProperty =
			DependencyProperty.Register("Maps", typeof(Map),
			typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(mtydd)));

		/// <summary>
		/// Gets or sets Maps.
		/// This is a dependency property.
		/// </summary>
		[Category("Chart")]
		[Description("Gets or sets Maps. This is a dependency property.")]
		[DependsOn("XAxes")]
		[DependsOn("YAxes")]
		public Map Maps
		{
			// XAML serializers that honour DependsOn write XAxes and YAxes before Maps. On load
			// both axis collections are then already set when the map value arrives, and removing
			// the attributes loses that order.
			get { return (Map)GetValue(ViewXY.MapsProperty); }
			set { SetValue(ViewXY.MapsProperty, value); }
		}

		/// <summary>
		/// Gets or sets automatic title placement settings.
		/// This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty TitlesAutoPlacementProperty =
			DependencyProperty.Register("TitlesAutoPlacement", typeof(AutoLabelLocator),
			typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(mtyde)));

		/// <summary>
		/// Gets or sets automatic title placement settings.
		/// This is a dependency property.
		/// </summary>
		[Category("Chart")]
		[Description("Gets or sets automatic title placement settings. This is a dependency property.")]
		public AutoLabelLocator TitlesAutoPlacement
		{
			get { return (AutoLabelLocator)GetValue(ViewXY.TitlesAutoPlacementProperty); }
			set { SetValue(ViewXY.TitlesAutoPlacementProperty, value); }
		}

		/// <summary>
		/// Gets or sets ViewXY LegendBoxes.
		/// This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty LegendBoxesProperty =
			DependencyProperty.Register("LegendBoxes", typeof(LegendBoxXYCollection),
			typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(mtydf)));

		/// <summary>
		/// Gets or sets ViewXY LegendBoxes.
		/// This is a dependency property.
		/// </summary>
		[Category("Chart")]
		[Description("Gets or sets ViewXY LegendBoxes. This is a dependency property.")]
		public LegendBoxXYCollection LegendBoxes
		{
			get { return (LegendBoxXYCollection)GetValue(ViewXY.LegendBoxesProperty); }
			set { SetValue(ViewXY.LegendBoxesProperty, value); }
		}

		/// <summary>
		/// Gets or sets if graph margins or space between Segments is automatically calculated due LegendBoxes.
		/// This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty AutoSpaceLegendBoxesProperty =
			DependencyProperty.Register("AutoSpaceLegendBoxes", typeof(bool),
			typeof(ViewXY), new PropertyMetadata(false, new PropertyChangedCallback(mtydg)));

		/// <summary>
		/// Gets or sets if graph margins or space between Segments is automatically calculated due LegendBoxes.
		/// This is a dependency property.
		/// </summary>
		[Category("Chart")]
		[Description("Gets or sets if graph margins or space between Segments is automatically calculated due LegendBoxes. This is a dependency property.")]
		public bool AutoSpaceLegendBoxes
		{
			// Defaults to false. Until it is set, legend boxes take no space from the graph
			// margins or the gaps between segments.
			get { return (bool)GetValue(ViewXY.AutoSpaceLegendBoxesProperty); }
			set { SetValue(ViewXY.AutoSpaceLegendBoxesProperty, value); }
		}

		/// <summary>
		/// Dependency property for ThinBorder
		/// </summary>
		public static readonly DependencyProperty BorderProperty =
			DependencyProperty.Register("Border", typeof(ThinBorderXY),
			typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(mtwrt)));

		/// <summary>
		/// Use multithreading for block series types.
		/// This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty UseMultithreadingForBlockSeriesProperty =
			DependencyProperty.Register("UseMultithreadingForBlockSeries", typeof(bool),
			typeof(ViewXY), new PropertyMetadata(false, new PropertyChangedCallback(mtydh)));

		/// <summary>
		/// Use multithreading for block series types.
		/// This is a dependency property.
		/// </summary>
		[Category("Chart")]
		[Description("Use multithreading for block series types. This is a dependency property.")]
		public bool UseMultithreadingForBlockSeries
		{
			// Defaults to false, so multithreading stays off for block series types until this is
			// enabled.
			get { return (bool)GetValue(ViewXY.UseMultithreadingForBlockSeriesProperty); }
			set { SetValue(ViewXY.UseMultithreadingForBlockSeriesProperty, value); }
		}

		/// <summary>
		/// DataCursor for viewing data at mouse position.
		/// This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty DataCursorProperty = ChartNode.mtucz<DataCursor.DataCursor, ViewXY>("DataCursor", null, new PropertyChangedCallback(mtydi), null, null);

		/// <summary>
		/// DataCursor for viewing data at mouse position.
		/// This is a dependency property.
		/// </summary>
		[Category("Chart")]
		[Description("DataCursor for viewing data at mouse position. This is a dependency property.")]
		public DataCursor.DataCursor DataCursor
		{
			// Inside this class the bare name DataCursor, used as a type, resolves to the
			// ElvaRo.WPF.ChartingMVVM.DataCursor namespace. The type must therefore be written
			// DataCursor.DataCursor, both here and in the property type.
			get { return (DataCursor.DataCursor)GetValue(ViewXY.DataCursorProperty); }
			set { SetValue(ViewXY.DataCursorProperty, value); }
		}

		#endregion

		#region CloneObject
		/// <summary>
		/// Freezable creates the empty instance for every clone through this method, so each
		/// derived type must return its own type here. The copied state is then applied to this new
		/// ViewXY.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new ViewXY();
		}

		protected override void ClonePrivates(Freezable sourceFreezable)
		{
			// The base copy runs first, so the base-class private state is in place before the
			// ViewXY fields are copied.
			base.ClonePrivates(sourceFreezable);
			// The source must be a ViewXY. Any other Freezable leaves src null, and the first
			// field copy below then throws NullReferenceException.
			ViewXY src = sourceFreezable as ViewXY;

			// Fields that are not dependency properties reach the clone only through lines like
			// these. A field added to the class but not copied here keeps, in the clone, whatever
			// value the new instance was constructed with.
			this.mtxxv = src.mtxxv;
			this.m_iCountVisibleSeries = src.m_iCountVisibleSeries;
			this.mtxxw = src.mtxxw;
			this.m_iPreviousTimerRoundXAxisCount = src.m_iPreviousTimerRoundXAxisCount;
			this.m_iPreviousTimerRoundYAxisCount = src.m_iPreviousTimerRoundYAxisCount;
		}
		#endregion
	}
}
#pragma warning restore 1591
