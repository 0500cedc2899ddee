using ElvaRo.RenderingDefinitions;
#pragma warning disable 1591

#region referenced namespaces
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.TypeConverters;
#endregion referenced namespaces

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    /// <summary>
    /// XY graph view. Allows super-fast data visualization in XY graph.
    /// </summary>
	public partial class ViewXY : View2D
	{
        #region Defines

        /// <summary>
        /// Static, so one counter is shared by every ViewXY in the AppDomain rather than kept per
        /// instance. Nothing in these files locks around it.
        /// </summary>
        internal static int d_IdViewXYCount = 0;

        #endregion

        #region Dependency properties

        /// <summary>Defines bar view type and dependent properties.</summary>
		public static readonly DependencyProperty BarViewOptionsProperty = DependencyProperty.Register("BarViewOptions", typeof(BarViewOptions), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(BarViewOptionsChanged)));
		/// <summary>Defines the limits for chart panning and zooming Only check if SmartZoomEnabled property is false.</summary>
		public static readonly DependencyProperty ZoomPanOptionsProperty = DependencyProperty.Register("ZoomPanOptions", typeof(ZoomPanOptions), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(ZoomPanOptionsChanged)));
		/// <summary>Returns a collection containing the Y axes.</summary>
		public static readonly DependencyProperty YAxesProperty = DependencyProperty.Register("YAxes", typeof(AxisYCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(YAxesChanged)));
		/// <summary>Collection of AxisX added in ViewXY.</summary>
		public static readonly DependencyProperty XAxesProperty = DependencyProperty.Register("XAxes", typeof(AxisXCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(XAxesChanged)));
		/// <summary>Collection of annotations added in ViewXY.</summary>
		public static readonly DependencyProperty AnnotationsProperty = DependencyProperty.Register("Annotations", typeof(AnnotationXYCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(AnnotationsChanged)));
		/// <summary>Defines the layout strategy for Y axis segments.</summary>
		public static readonly DependencyProperty AxisLayoutProperty = DependencyProperty.Register("AxisLayout", typeof(AxisLayout), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(AxisLayoutChanged)));
		/// <summary>Tip: Use this property when you only need to keep visible what is currently being recorded.</summary>
		public static readonly DependencyProperty DropOldSeriesDataProperty = DependencyProperty.Register("DropOldSeriesData", typeof(bool), typeof(ViewXY), new PropertyMetadata(false, new PropertyChangedCallback(DropOldSeriesDataChanged)));
		/// <summary>Tip: Use this property when you only need to keep visible what is currently being recorded.</summary>
		public static readonly DependencyProperty DropOldEventMarkersProperty = DependencyProperty.Register("DropOldEventMarkers", typeof(bool), typeof(ViewXY), new PropertyMetadata(false, new PropertyChangedCallback(DropOldEventMarkersChanged)));
		/// <summary>Collection of point-line series added in ViewXY.</summary>
		public static readonly DependencyProperty PointLineSeriesProperty = DependencyProperty.Register("PointLineSeries", typeof(PointLineSeriesCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(PointLineSeriesChanged)));
		/// <summary>Collection of freeform point-line series added in ViewXY.</summary>
		public static readonly DependencyProperty FreeformPointLineSeriesProperty = DependencyProperty.Register("FreeformPointLineSeries", typeof(FreeformPointLineSeriesCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(FreeformPointLineSeriesChanged)));
		/// <summary>Collection of sample data series added in ViewXY (1 vertex = 1 byte!).</summary>
		public static readonly DependencyProperty SampleDataSeriesProperty = DependencyProperty.Register("SampleDataSeries", typeof(SampleDataSeriesCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(SampleDataSeriesChanged)));
		/// <summary>Collection of sample data series added in ViewXY (1 value = 2 bytes!)</summary>
		public static readonly DependencyProperty SampleDataBlockSeriesProperty = DependencyProperty.Register("SampleDataBlockSeries", typeof(SampleDataBlockSeriesCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(SampleDataBlockSeriesChanged)));
		/// <summary>Collection of lite-weight line series added in ViewXY. Each LiteLineSeries object is 1 line.</summary>
		public static readonly DependencyProperty LiteLineSeriesProperty = DependencyProperty.Register("LiteLineSeries", typeof(LiteLineSeriesCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(LiteLineSeriesChanged)));
		/// <summary>Collection of lite-weight freeform line series added in ViewXY. Each LiteFreeformLineSeries object is 1 line.</summary>
		public static readonly DependencyProperty LiteFreeformLineSeriesProperty = DependencyProperty.Register("LiteFreeformLineSeries", typeof(LiteFreeformLineSeriesCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(LiteFreeformLineSeriesChanged)));
		/// <summary>Collection of Digital Line series.</summary>
		public static readonly DependencyProperty DigitalLineSeriesProperty = ChartNode.RegisterDependencyProperty<DigitalLineSeriesCollection, ViewXY>("DigitalLineSeries", null, DigitalLineSeriesChanged, null, null);
		/// <summary>Collection of stock series added in ViewXY</summary>
		public static readonly DependencyProperty StockSeriesProperty = DependencyProperty.Register("StockSeries", typeof(StockSeriesCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(StockSeriesChanged)));
		/// <summary>Collection of line collections added in ViewXY (one for each x and y axis</summary>
		public static readonly DependencyProperty LineCollectionsProperty = DependencyProperty.Register("LineCollections", typeof(LineCollectionCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(LineCollectionsChanged)));
		/// <summary>Collection of intensity grid series added in ViewXY.</summary>
		public static readonly DependencyProperty IntensityGridSeriesProperty = DependencyProperty.Register("IntensityGridSeries", typeof(IntensityGridSeriesCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(IntensityGridSeriesChanged)));
		/// <summary>Collection of intensity mesh series added in ViewXY.</summary>
		public static readonly DependencyProperty IntensityMeshSeriesProperty = DependencyProperty.Register("IntensityMeshSeries", typeof(IntensityMeshSeriesCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(IntensityMeshSeriesChanged)));
		/// <summary>Collection of HighLow series added in ViewXY.</summary>
		public static readonly DependencyProperty HighLowSeriesProperty = DependencyProperty.Register("HighLowSeries", typeof(HighLowSeriesCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(HighLowSeriesChanged)));
		/// <summary>Collection of area series added in ViewXY.</summary>
		public static readonly DependencyProperty AreaSeriesProperty = DependencyProperty.Register("AreaSeries", typeof(AreaSeriesCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(AreaSeriesChanged)));
		/// <summary>Collection of constant lines added in ViewXY.</summary>
		public static readonly DependencyProperty ConstantLinesProperty = DependencyProperty.Register("ConstantLines", typeof(ConstantLineCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(ConstantLinesChanged)));
		/// <summary>Collection of bars added in ViewXY.</summary>
		public static readonly DependencyProperty BandsProperty = DependencyProperty.Register("Bands", typeof(BandCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(BandsChanged)));
		/// <summary>Collection of bar series added in ViewXY.</summary>
		public static readonly DependencyProperty BarSeriesProperty = DependencyProperty.Register("BarSeries", typeof(BarSeriesCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(BarSeriesChanged)));
		/// <summary>Collection of polygon series added in ViewXY.</summary>
		public static readonly DependencyProperty PolygonSeriesProperty = DependencyProperty.Register("PolygonSeries", typeof(PolygonSeriesCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(PolygonSeriesChanged)));
		/// <summary>Collection of point-line series cursors added in ViewXY.</summary>
		public static readonly DependencyProperty LineSeriesCursorsProperty = DependencyProperty.Register("LineSeriesCursors", typeof(LineSeriesCursorCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(LineSeriesCursorsChanged)));
		/// <summary>Collection containing the markers displayed on the chart.</summary>
		public static readonly DependencyProperty ChartEventMarkersProperty = DependencyProperty.Register("ChartEventMarkers", typeof(ChartEventMarkerCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(ChartEventMarkersChanged)));
		/// <summary>Map options for the ViewXY, defining support for world and country maps.</summary>
		public static readonly DependencyProperty MapsProperty = DependencyProperty.Register("Maps", typeof(Maps.Map), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(MapsChanged)));
		/// <summary>Title automatic placement support for ViewXY.</summary>
		public static readonly DependencyProperty TitlesAutoPlacementProperty = DependencyProperty.Register("TitlesAutoPlacement", typeof(AutoLabelLocator), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(TitlesAutoPlacementChanged)));
		/// <summary>Collection of legend boxes added in ViewXY.</summary>
		public static readonly DependencyProperty LegendBoxesProperty = DependencyProperty.Register("LegendBoxes", typeof(LegendBoxXYCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(LegendBoxesChanged)));
		/// <summary>Specifies whether legend boxes are automatically spaced in ViewXY. If true, legend boxes will be placed next to each other, in the order in which they were added to the LegendBoxes collection.</summary>
		public static readonly DependencyProperty AutoSpaceLegendBoxesProperty = DependencyProperty.Register("AutoSpaceLegendBoxes", typeof(bool), typeof(ViewXY), new PropertyMetadata(false, new PropertyChangedCallback(AutoSpaceLegendBoxesChanged)));
		/// <summary>Specifies the border of ViewXY. This is a dependency property</summary>
		public static readonly DependencyProperty BorderProperty = DependencyProperty.Register("Border", typeof(ThinBorderXY), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(BorderChanged)));
		/// <summary>Set whether to use multithreading to optimize the rendering of multiple (ElvaRo.WPF.BindableCharting.SampleDataBlockSeries) in this view.</summary>
		public static readonly DependencyProperty UseMultithreadingForBlockSeriesProperty = DependencyProperty.Register("UseMultithreadingForBlockSeries", typeof(bool), typeof(ViewXY), new PropertyMetadata(false, new PropertyChangedCallback(UseMultithreadingForBlockSeriesChanged)));
		/// <summary>DataCursor instance associated with the view.</summary>
		public static readonly DependencyProperty DataCursorProperty = ChartNode.RegisterDependencyProperty<DataCursor.DataCursor, ViewXY>("DataCursor", null, DataCursorChanged, null, null);
		/// <summary>Collection of image layers associated with the ViewXY.</summary>
		public static readonly DependencyProperty ImageLayersProperty = ChartNode.RegisterDependencyProperty<ImageLayerCollection, ViewXY>("ImageLayers", null, ImageLayersChanged, null, null);

        #endregion Dependency properties

        #region Internal classes

        /// <summary>
        /// Phase of an interactive zoom. Idle is the first member, so it is also the default value
        /// of a ZoomState field.
        /// </summary>
        internal enum ZoomState
        {
            Idle,
            ZoomingIn,
            ZoomingOut
        }

        /// <summary>
        /// Mutable state for one zoom gesture. Its fields start as 0, null, Idle and false, which
        /// is the same state that Reset restores.
        /// </summary>
        internal class ZoomingInfo
        {
            /// <summary>
            /// MinX, MinY, MaxX and MaxY are integer bounds. ClearMinMaxValues and Reset give them
            /// different starting values, so pick the one that suits how they will be filled.
            /// </summary>
            public int MinX;
            public int MinY;
            public int MaxX;
            public int MaxY;
            /// <summary>
            /// ZoomStart only holds a meaningful point while StartPositionSet is true. After Reset
            /// it is (0,0) with the flag false.
            /// </summary>
            public PointFloat ZoomStart;
            public PointFloat ZoomCurrent;
            /// <summary>
            /// StartingYAxis and XAxis are references to axes owned by the view. Reset drops them
            /// so a finished gesture does not keep stale axes.
            /// </summary>
            public AxisY StartingYAxis;
            public AxisX XAxis;
            public ZoomState ZoomState;
            public bool StartPositionSet;

            /// <summary>
            /// The empty constructor leaves every field at its language default, which matches the
            /// Reset state.
            /// </summary>
            public ZoomingInfo()
            {
            }

            /// <summary>
            /// Sets inverted sentinels so the first value folded in with min/max replaces both
            /// ends. For example, after clearing, taking the min and max with the X values 10 and
            /// then 4 gives MinX = 4 and MaxX = 10. While Max &lt; Min, no value has been folded in
            /// yet.
            /// </summary>
            internal void ClearMinMaxValues()
            {
                MinX = MinY = int.MaxValue;
                MaxX = MaxY = int.MinValue;
            }

            /// <summary>
            /// Unlike ClearMinMaxValues, this zeroes the bounds. If values are folded in with
            /// min/max after Reset alone, 0 stays inside the range. For example, X values 10 and 4
            /// would give MinX = 0, not 4. Call ClearMinMaxValues first before accumulating bounds.
            /// </summary>
            internal void Reset()
            {
                MinX = 0;
                MinY = 0;
                MaxX = 0;
                MaxY = 0;
                // The coordinates are written field by field rather than by assigning a new point,
                // so ZoomStart and ZoomCurrent are changed in place.
                ZoomStart.X = 0;
                ZoomStart.Y = 0;
                ZoomCurrent.X = 0;
                ZoomCurrent.Y = 0;
                StartingYAxis = null;
                XAxis = null;
                // The type is qualified with ViewXY because the field named ZoomState hides the
                // enum type inside this class.
                ZoomState = ViewXY.ZoomState.Idle;
                // Clearing this flag marks ZoomStart as not yet captured for the next gesture.
                StartPositionSet = false;
            }
        }
        #endregion
    }
    #region delegate definitions

    partial class ViewXY
    {
        /// <summary>The delegate to use for handlers that receive the BeforePanning event.</summary> 
        [Description("The delegate to use for handlers that receive the BeforePanning event.")]
        public delegate void BeforePanningEventHandler(object sender, BeforePanningXYEventArgs e);
        /// <summary>The delegate to use for handlers that receive the BeforeZooming event.</summary> 
        [Description("The delegate to use for handlers that receive the BeforeZooming event.")]
        public delegate void BeforeZoomingEventHandler(object sender, BeforeZoomingXYEventArgs e);
        /// <summary>The delegate to use for handlers that receive the Panned event.</summary> 
        [Description("The delegate to use for handlers that receive the Panned event.")]
        public delegate void PannedEventHandler(object sender, PannedXYEventArgs e);
        /// <summary>The delegate to use for handlers that receive the Zoomed event.</summary> 
        [Description("The delegate to use for handlers that receive the Zoomed event.")]
        public delegate void ZoomedEventHandler(object sender, ZoomedXYEventArgs e);
        /// <summary>The delegate to use for handlers that receive the YAxisGapChanged event.</summary> 
        [Description("The delegate to use for handlers that receive the YAxisGapChanged event.")]
        public delegate void YAxisGapChangedEventHandler(object sender, YAxisGapChangedEventArgs e);

    }
    #endregion delegate definitions
}
