/*
 * Declares the dependency-property surface of the XY chart view and a small record of
 * zoom-rectangle state. Each public CLR property only wraps GetValue/SetValue on a statically
 * registered DependencyProperty, so values set from code, XAML or bindings all go through the WPF
 * property system. WPF then calls the static change callback named in each registration (anaqi,
 * anaql, OnMapsChanged and the like), and those callbacks hold the reaction logic. The nested
 * luxvr instance analn is per-view mutable state with three different reset routines.
 * CreateInstanceCore and ClonePrivates let the Freezable cloning machinery produce another ViewXY
 * with its counters carried over.
 */
using System;
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.WPF.ChartingMVVM.Maps;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using System.ComponentModel; // for the image-layer properties

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	/// <summary>
	/// XY graph view. Allows super-fast data visualization in XY graph.
	/// </summary>
    public partial class ViewXY : View2D
    {
        #region Members
        /// <summary>
        /// Static, so a single counter is shared by every ViewXY in the AppDomain rather than held
        /// per instance; it starts at 0 and this part of the class never changes it.
        /// </summary>
        internal static int d_IdViewXYCount = 0;
        #endregion

        #region Class Luxvr
        // The zoom-rectangle state field and its operation enum, used by ViewXY.cs/.3/.4/.6/.10 and ViewXY.MouseEvents
        // (states: Idle, ZoomingIn, ZoomingOut).
        internal luxvr analn = new luxvr();
        /// <summary>
        /// amwmd is the first member and so has the value 0, which is also what a new luxvr's anarx
        /// holds before any reset. anasa and ResetZoomingState both restore it explicitly.
        /// </summary>
        internal enum luxvq { amwmd, anarq, anarr }
        /// <summary>
        /// A plain mutable holder with public fields and no constructor logic. Readers and writers
        /// share one object through analn, and nothing here synchronizes access, so it should be
        /// touched only from the thread that owns the view.
        /// </summary>
        internal class luxvr
        {
            #region Properties
            /// <summary>
            /// These four ints are always reset as a group. anarz puts them into opposite extremes,
            /// while anasa and ResetZoomingState zero them, so code that reads them must know which
            /// reset ran last.
            /// </summary>
            public int amzjq;
            public int anars;
            public int amzjr;
            public int anart;
            /// <summary>
            /// Two coordinate pairs that only anasa clears. anarz and ResetZoomingState leave them
            /// holding whatever was last written.
            /// </summary>
            public PointFloat anaru;
            public PointFloat anarv;
            /// <summary>
            /// Axis references that only anasa nulls. After anarz or ResetZoomingState they can
            /// still point at axes from an earlier operation.
            /// </summary>
            public ElvaRo.WPF.ChartingMVVM.Axes.AxisY anarw;
            public ElvaRo.WPF.ChartingMVVM.Axes.AxisX amysn;
            public luxvq anarx;
            public bool anary;
            #endregion

            #region Methods
            /// <summary>
            /// Touches only the four int fields. Points, axes, the enum and the bool keep their
            /// current values.
            /// </summary>
            internal void anarz()
            {
                // int.MaxValue is above every other int, so if these two fields are later narrowed
                // with Math.Min, the first sample replaces them. For example,
                // Math.Min(int.MaxValue, 120) gives 120.
                amzjq = anars = int.MaxValue;
                // This is the mirror case: Math.Max(int.MinValue, -5) gives -5. Until a real value
                // arrives, a min field is greater than its max field, so a width or height taken
                // from them right after this call would overflow instead of being zero.
                amzjr = anart = int.MinValue;
            }
            /// <summary>
            /// The only full reset. It clears every field of luxvr, including the axis references
            /// and the bool, which the other two resets do not touch.
            /// </summary>
            internal void anasa()
            {
                amzjq = 0;
                anars = 0;
                amzjr = 0;
                anart = 0;
                // Writes the X and Y members of the existing point fields instead of assigning new
                // PointFloat values.
                anaru.X = 0;
                anaru.Y = 0;
                anarv.X = 0;
                anarv.Y = 0;
                // Dropping the axis references here means a reset record no longer keeps those
                // axis objects reachable through analn.
                anarw = null;
                amysn = null;
                anarx = luxvq.amwmd;
                anary = false;
            }
            #endregion
        }

        /// <summary>
        /// A partial reset that lies between anarz and anasa. It zeroes the four ints and the enum
        /// but leaves anaru, anarv, anarw, amysn and anary unchanged.
        /// </summary>
        private void ResetZoomingState()
        {
            // A chained assignment is evaluated right to left. anart receives 0 first, and that 0
            // flows to amzjr, anars and amzjq, so all four end at 0.
            analn.amzjq = analn.anars = analn.amzjr = analn.anart = 0;
            // Putting the enum back to amwmd matches the value a freshly created luxvr starts
            // with.
            analn.anarx = luxvq.amwmd;
        }
        #endregion

        #region Properties

        /// <summary>Gets or sets X axis collection. This is a dependency property.</summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Gets or sets X axis collection. This is a dependency property.")]
        public ElvaRo.WPF.ChartingMVVM.Axes.AxisXCollection XAxes
        {
            // The `as` cast returns null instead of throwing when no value was ever set. The
            // registered default is null, so callers must expect null here until a collection is
            // assigned.
            get { return base.GetValue(XAxesProperty) as ElvaRo.WPF.ChartingMVVM.Axes.AxisXCollection; }
            // XAML and data bindings call SetValue directly and skip this setter. Any reaction to
            // a change has to go in the registered callback (anaql), never in this accessor.
            set { base.SetValue(XAxesProperty, value); }
        }
        /// <summary>Gets or sets Annotations. This is a dependency property.</summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Gets or sets Annotations. This is a dependency property.")]
        public AnnotationXYCollection Annotations
        {
            // Returns null until an AnnotationXYCollection is assigned, because the registration's
            // default value is null.
            get { return GetValue(AnnotationsProperty) as AnnotationXYCollection; }
            set { SetValue(AnnotationsProperty, value); }
        }

        /// <summary>Gets or sets axis layout. This is a dependency property.</summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Gets or sets axis layout. This is a dependency property.")]
        public AxisLayout AxisLayout
        {
            // SetValue rejects a value that is not an AxisLayout, because the property was
            // registered with that type. The `as` in the getter can therefore only yield null when
            // nothing was stored.
            get { return base.GetValue(AxisLayoutProperty) as AxisLayout; }
            set { base.SetValue(AxisLayoutProperty, value); }
        }
        /// <summary>Gets or sets if destroy points from PointLineSeries and SampleDataSeries that are scrolled out of X axis minimum. This is a dependency property.
        /// <para>Also destroys out-scrolled bar series values.</para>
        /// <para>Improves real-time display performance and prevents memory from filling up.</para></summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Description("Gets or sets if destroy points from PointLineSeries and SampleDataSeries that are scrolled out of X axis minimum. This is a dependency property.\nAlso destroys out-scrolled bar series values.\nImproves real-time display performance and prevents memory from filling up.")]
        public bool DropOldSeriesData
        {
            // The direct unboxing cast is valid because the property is registered as bool with
            // default false, so GetValue never returns null here.
            get { return (bool)GetValue(DropOldSeriesDataProperty); }
            // The DefaultValue(false) attribute above only informs designers and serializers. The
            // effective default comes from the PropertyMetadata in the registration, so the two
            // must be changed together.
            set { base.SetValue(DropOldSeriesDataProperty, value); }
        }
        /// <summary>Gets or sets if destroy chart event markers and series event markers that are scrolled out of X axis minimum. This is a dependency property.
        /// <para>Improves real-time display performance and prevents memory from filling up.</para></summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Description("Gets or sets if destroy chart event markers and series event markers that are scrolled out of X axis minimum. This is a dependency property.\nImproves real-time display performance and prevents memory from filling up.")]
        public bool DropOldEventMarkers
        {
            // Same pattern as DropOldSeriesData: a bool registration with default false makes the
            // unboxing cast safe.
            get { return (bool)GetValue(DropOldEventMarkersProperty); }
            set { base.SetValue(DropOldEventMarkersProperty, value); }
        }

        /// <summary>Gets or sets PointLineSeries list. This is a dependency property.</summary>
        [System.ComponentModel.Category("ChartSeries")]
        [System.ComponentModel.Description("Gets or sets PointLineSeries list. This is a dependency property.")]
        public PointLineSeriesCollection PointLineSeries
        {
            // Assigning the same collection instance again does not raise the change callback,
            // because WPF fires it only when the effective value changes. Edits inside an existing
            // collection are likewise not seen through this property.
            get { return base.GetValue(PointLineSeriesProperty) as PointLineSeriesCollection; }
            set { base.SetValue(PointLineSeriesProperty, value); }
        }
        /// <summary>Gets or sets FreeformPointLine series list. This is a dependency property.</summary>
        [System.ComponentModel.Category("ChartSeries")]
        [System.ComponentModel.Description("Gets or sets FreeformPointLine series list. This is a dependency property.")]
        public FreeformPointLineSeriesCollection FreeformPointLineSeries
        {
            get { return GetValue(FreeformPointLineSeriesProperty) as FreeformPointLineSeriesCollection; }
            set { SetValue(FreeformPointLineSeriesProperty, value); }
        }

        /// <summary>Gets or sets sampled data point line series list. This is a dependency property.</summary>
        [System.ComponentModel.Category("ChartSeries")]
        [System.ComponentModel.Description("Gets or sets sampled data point line series list. This is a dependency property.")]
        public SampleDataSeriesCollection SampleDataSeries
        {
            // The getter returns the stored instance itself, so changes made through the returned
            // reference affect the chart's own collection.
            get { return GetValue(SampleDataSeriesProperty) as SampleDataSeriesCollection; }
            set { SetValue(SampleDataSeriesProperty, value); }
        }
        /// <summary>Gets or sets sampled data block point line series list. This is a dependency property.</summary>
        [System.ComponentModel.Category("ChartSeries")]
        [System.ComponentModel.Description("Gets or sets sampled data block point line series list. This is a dependency property.")]
        public SampleDataBlockSeriesCollection SampleDataBlockSeries
        {
            get { return GetValue(SampleDataBlockSeriesProperty) as SampleDataBlockSeriesCollection; }
            set { SetValue(SampleDataBlockSeriesProperty, value); }
        }
        /// <summary>Gets or sets lite line series list. This is a dependency property.</summary>
        [System.ComponentModel.Category("ChartSeries")]
        [System.ComponentModel.Description("Gets or sets lite line series list. This is a dependency property.")]
        public LiteLineSeriesCollection LiteLineSeries
        {
            get { return GetValue(LiteLineSeriesProperty) as LiteLineSeriesCollection; }
            set { SetValue(LiteLineSeriesProperty, value); }
        }
        /// <summary>Gets or sets lite freeform line series list. This is a dependency property.</summary>
        [System.ComponentModel.Category("ChartSeries")]
        [System.ComponentModel.Description("Gets or sets lite freeform line series list. This is a dependency property.")]
        public LiteFreeformLineSeriesCollection LiteFreeformLineSeries
        {
            get { return GetValue(LiteFreeformLineSeriesProperty) as LiteFreeformLineSeriesCollection; }
            set { SetValue(LiteFreeformLineSeriesProperty, value); }
        }

        /// <summary>Gets or sets digital line series list. This is a dependency property.</summary>
        [System.ComponentModel.Category("ChartSeries")]
        [System.ComponentModel.Description("Gets or sets digital line series list. This is a dependency property.")]
        public DigitalLineSeriesCollection DigitalLineSeries
        {
            get { return GetValue(DigitalLineSeriesProperty) as DigitalLineSeriesCollection; }
            set { SetValue(DigitalLineSeriesProperty, value); }
        }
        /// <summary>Gets or sets stock data series list. This is a dependency property.</summary>
        [System.ComponentModel.Category("ChartSeries")]
        [System.ComponentModel.Description("Gets or sets stock data series list. This is a dependency property.")]
        public StockSeriesCollection StockSeries
        {
            get { return GetValue(StockSeriesProperty) as StockSeriesCollection; }
            set { SetValue(StockSeriesProperty, value); }
        }
        /// <summary>Gets or sets line segment collection list. This is a dependency property.</summary>
        [System.ComponentModel.Category("ChartSeries")]
        [System.ComponentModel.Description("Gets or sets line segment collection list. This is a dependency property.")]
        public LineCollectionCollection LineCollections
        {
            // Like every collection property here, this one starts as null rather than as an empty
            // collection.
            get { return base.GetValue(LineCollectionsProperty) as LineCollectionCollection; }
            set { base.SetValue(LineCollectionsProperty, value); }
        }
        /// <summary>Gets or sets list of evenly spaced intensity grid series. This is a dependency property.</summary>
        [System.ComponentModel.Category("ChartSeries")]
        [System.ComponentModel.Description("Gets or sets list of evenly spaced intensity grid series. This is a dependency property.")]
        public IntensityGridSeriesCollection IntensityGridSeries
        {
            get { return base.GetValue(IntensityGridSeriesProperty) as IntensityGridSeriesCollection; }
            set { base.SetValue(IntensityGridSeriesProperty, value); }
        }
        /// <summary>Gets or sets list of intensity mesh series. This is a dependency property.</summary>
        [System.ComponentModel.Category("ChartSeries")]
        [System.ComponentModel.Description("Gets or sets list of intensity mesh series. This is a dependency property.")]
        public IntensityMeshSeriesCollection IntensityMeshSeries
        {
            get { return base.GetValue(IntensityMeshSeriesProperty) as IntensityMeshSeriesCollection; }
            set { base.SetValue(IntensityMeshSeriesProperty, value); }
        }

        /// <summary>Gets or sets high-low series list. This is a dependency property.</summary>
        [System.ComponentModel.Category("ChartSeries")]
        [System.ComponentModel.Description("Gets or sets high-low series list. This is a dependency property.")]
        public HighLowSeriesCollection HighLowSeries
        {
            get { return GetValue(HighLowSeriesProperty) as HighLowSeriesCollection; }
            set { SetValue(HighLowSeriesProperty, value); }
        }
        /// <summary>Gets or sets area series list. This is a dependency property.</summary>
        [System.ComponentModel.Category("ChartSeries")]
        [System.ComponentModel.Description("Gets or sets area series list. This is a dependency property.")]
        public AreaSeriesCollection AreaSeries
        {
            get { return GetValue(AreaSeriesProperty) as AreaSeriesCollection; }
            set { SetValue(AreaSeriesProperty, value); }
        }
        /// <summary>Gets or sets constant line list. This is a dependency property.</summary>
        [System.ComponentModel.Category("ChartSeries")]
        [System.ComponentModel.Description("Gets or sets constant line list. This is a dependency property.")]
        public ConstantLineCollection ConstantLines
        {
            get { return GetValue(ConstantLinesProperty) as ConstantLineCollection; }
            set { SetValue(ConstantLinesProperty, value); }
        }
        /// <summary>Gets or sets Band list. This is a dependency property.</summary>
        [System.ComponentModel.Category("ChartSeries")]
        [System.ComponentModel.Description("Gets or sets Band list. This is a dependency property.")]
        public BandCollection Bands
        {
            get { return base.GetValue(BandsProperty) as BandCollection; }
            set { base.SetValue(BandsProperty, value); }
        }
        /// <summary>Gets or sets Bar series list. This is a dependency property.</summary>
        [System.ComponentModel.Category("ChartSeries")]
        [System.ComponentModel.Description("Gets or sets Bar series list. This is a dependency property.")]
        public BarSeriesCollection BarSeries
        {
            get { return GetValue(BarSeriesProperty) as BarSeriesCollection; }
            set { SetValue(BarSeriesProperty, value); }
        }
        /// <summary>Gets or sets Polygon series list. This is a dependency property.</summary>
        [System.ComponentModel.Category("ChartSeries")]
        [System.ComponentModel.Description("Gets or sets Polygon series list. This is a dependency property.")]
        public PolygonSeriesCollection PolygonSeries
        {
            get { return base.GetValue(PolygonSeriesProperty) as PolygonSeriesCollection; }
            set { base.SetValue(PolygonSeriesProperty, value); }
        }

        /// <summary>Gets or sets LineSeriesCursors. This is a dependency property.</summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Gets or sets LineSeriesCursors. This is a dependency property.")]
        public LineSeriesCursorCollection LineSeriesCursors
        {
            get { return GetValue(LineSeriesCursorsProperty) as LineSeriesCursorCollection; }
            set { SetValue(LineSeriesCursorsProperty, value); }
        }
        /// <summary>Gets or sets chart event markers. This is a dependency property.</summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Gets or sets chart event markers. This is a dependency property.")]
        public ChartEventMarkerCollection ChartEventMarkers
        {
            get { return base.GetValue(ChartEventMarkersProperty) as ChartEventMarkerCollection; }
            set { base.SetValue(ChartEventMarkersProperty, value); }
        }
        /// <summary>Gets or sets Maps. This is a dependency property.</summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Gets or sets Maps. This is a dependency property.")]
        [System.Windows.Markup.DependsOnAttribute("XAxes")]
        [System.Windows.Markup.DependsOnAttribute("YAxes")]
        public Map Maps
        {
            // The DependsOn attributes tell XAML loading to set XAxes and YAxes before Maps, so
            // the map's callback can find the axes already in place when it runs.
            get { return GetValue(MapsProperty) as Map; }
            set { SetValue(MapsProperty, value); }
        }
        /// <summary>Gets or sets automatic title placement settings. This is a dependency property.</summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Gets or sets automatic title placement settings. This is a dependency property.")]
        public AutoLabelLocator TitlesAutoPlacement
        {
            get { return GetValue(TitlesAutoPlacementProperty) as AutoLabelLocator; }
            set { SetValue(TitlesAutoPlacementProperty, value); }
        }
        /// <summary>Gets or sets ViewXY LegendBoxes. This is a dependency property.</summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Gets or sets ViewXY LegendBoxes. This is a dependency property.")]
        public LegendBoxXYCollection LegendBoxes
        {
            get { return GetValue(LegendBoxesProperty) as LegendBoxXYCollection; }
            set { SetValue(LegendBoxesProperty, value); }
        }
        /// <summary>Gets or sets if graph margins or space between Segments is automatically calculated due LegendBoxes. This is a dependency property.</summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Gets or sets if graph margins or space between Segments is automatically calculated due LegendBoxes. This is a dependency property.")]
        public bool AutoSpaceLegendBoxes
        {
            // Defaults to false, so legend boxes do not alter margins unless this is switched on.
            get { return (bool)GetValue(AutoSpaceLegendBoxesProperty); }
            set { SetValue(AutoSpaceLegendBoxesProperty, value); }
        }
        /// <summary>Use multithreading for block series types. This is a dependency property.</summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Use multithreading for block series types. This is a dependency property.")]
        public bool UseMultithreadingForBlockSeries
        {
            get { return (bool)GetValue(UseMultithreadingForBlockSeriesProperty); }
            set { SetValue(UseMultithreadingForBlockSeriesProperty, value); }
        }
        /// <summary>DataCursor for viewing data at mouse position. This is a dependency property.</summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("DataCursor for viewing data at mouse position. This is a dependency property.")]
        public DataCursor.DataCursor DataCursor
        {
            // Returns null until a cursor object is assigned, because the registration's default
            // is null.
            get { return GetValue(DataCursorProperty) as DataCursor.DataCursor; }
            set { SetValue(DataCursorProperty, value); }
        }
        #endregion

        #region DependencyProperty
        #region BarViewOptionsProperty
        /// <summary>
        /// Registration runs during static initialization of ViewXY. A duplicate name for the same
        /// owner type, or a default that does not match the declared type, throws there and makes
        /// the whole type unusable.
        /// </summary>
        public static readonly DependencyProperty BarViewOptionsProperty =
            DependencyProperty.Register(
                "BarViewOptions",
                typeof(BarViewOptions),
                typeof(ViewXY),
                new PropertyMetadata(null, new PropertyChangedCallback(anaqi)));
        #endregion
        #region ZoomPanOptionsProperty
        /// <summary>
        /// The name string must match the CLR property name exactly, or bindings and XAML will not
        /// find the property.
        /// </summary>
        public static readonly DependencyProperty ZoomPanOptionsProperty =
            DependencyProperty.Register(
                "ZoomPanOptions",
                typeof(ZoomPanOptions),
                typeof(ViewXY),
                new PropertyMetadata(null, new PropertyChangedCallback(anaqj)));
        #endregion
        #region YAxesProperty
        /// <summary>
        /// Changes to YAxes are routed to anaqk. Maps relies on this property through its DependsOn
        /// attribute, so the name "YAxes" must not change without updating that attribute.
        /// </summary>
        public static readonly DependencyProperty YAxesProperty =
            DependencyProperty.Register(
                "YAxes",
                typeof(ElvaRo.WPF.ChartingMVVM.Axes.AxisYCollection),
                typeof(ViewXY),
                new PropertyMetadata(null, new PropertyChangedCallback(anaqk)));
        #endregion
        #region XAxesProperty
        /// <summary>
        /// The callback names do not follow the order of declaration (anaqp belongs to AxisLayout,
        /// anaqn to PointLineSeries), so match a property to its callback by the argument given
        /// here.
        /// </summary>
        public static readonly DependencyProperty XAxesProperty =
            DependencyProperty.Register(
                "XAxes",
                typeof(ElvaRo.WPF.ChartingMVVM.Axes.AxisXCollection),
                typeof(ViewXY),
                new PropertyMetadata(null, new PropertyChangedCallback(anaql)));
        #endregion
        #region AnnotationsProperty
        public static readonly DependencyProperty AnnotationsProperty =
            DependencyProperty.Register(
                "Annotations",
                typeof(AnnotationXYCollection),
                typeof(ViewXY),
                new PropertyMetadata(null, new PropertyChangedCallback(anaqm)));
        #endregion

        #region AxisLayoutProperty
        /// <summary>
        /// AxisLayout changes go to anaqp, even though that name comes after anaqn and anaqo, which
        /// belong to series properties declared further down.
        /// </summary>
        public static readonly DependencyProperty AxisLayoutProperty =
            DependencyProperty.Register(
                "AxisLayout",
                typeof(AxisLayout),
                typeof(ViewXY),
                new PropertyMetadata(null, new PropertyChangedCallback(anaqp)));
        #endregion
        #region DropOldSeriesDataProperty
        /// <summary>
        /// The default must be the boxed bool false. Writing 0 would be an int and would fail the
        /// type check at registration.
        /// </summary>
        public static readonly DependencyProperty DropOldSeriesDataProperty =
            DependencyProperty.Register(
                "DropOldSeriesData",
                typeof(bool),
                typeof(ViewXY),
                new PropertyMetadata(false, new PropertyChangedCallback(anaqq)));
        #endregion
        #region DropOldEventMarkersProperty
        public static readonly DependencyProperty DropOldEventMarkersProperty =
            DependencyProperty.Register(
                "DropOldEventMarkers",
                typeof(bool),
                typeof(ViewXY),
                new PropertyMetadata(false, new PropertyChangedCallback(anaqr)));
        #endregion

        #region PointLineSeriesProperty
        /// <summary>
        /// The default stays null. A collection object given here would be one instance shared by
        /// every ViewXY, so each view needs its own collection assigned separately.
        /// </summary>
        public static readonly DependencyProperty PointLineSeriesProperty =
            DependencyProperty.Register(
                "PointLineSeries",
                typeof(PointLineSeriesCollection),
                typeof(ViewXY),
                new PropertyMetadata(null, new PropertyChangedCallback(anaqn)));
        #endregion
        #region FreeformPointLineSeriesProperty
        public static readonly DependencyProperty FreeformPointLineSeriesProperty =
            DependencyProperty.Register(
                "FreeformPointLineSeries",
                typeof(FreeformPointLineSeriesCollection),
                typeof(ViewXY),
                new PropertyMetadata(null, new PropertyChangedCallback(anaqo)));
        #endregion

        #region SampleDataSeriesProperty
        public static readonly DependencyProperty SampleDataSeriesProperty =
            DependencyProperty.Register(
                "SampleDataSeries",
                typeof(SampleDataSeriesCollection),
                typeof(ViewXY),
                new PropertyMetadata(null, new PropertyChangedCallback(anaqs)));
        #endregion
        #region SampleDataBlockSeriesProperty
        public static readonly DependencyProperty SampleDataBlockSeriesProperty =
            DependencyProperty.Register(
                "SampleDataBlockSeries",
                typeof(SampleDataBlockSeriesCollection),
                typeof(ViewXY),
                new PropertyMetadata(null, new PropertyChangedCallback(anaqt)));
        #endregion
        #region LiteLineSeriesProperty
        /// <summary>
        /// Extra indentation aside, this is the same Register pattern: the name, the value type,
        /// the owner type ViewXY, and metadata with a null default and the anaqu callback.
        /// </summary>
        public static readonly DependencyProperty LiteLineSeriesProperty =
                DependencyProperty.Register(
                    "LiteLineSeries",
                    typeof(LiteLineSeriesCollection),
                    typeof(ViewXY),
                    new PropertyMetadata(null, new PropertyChangedCallback(anaqu)));
        #endregion
        #region LiteFreeformLineSeriesProperty
        public static readonly DependencyProperty LiteFreeformLineSeriesProperty =
                DependencyProperty.Register(
                    "LiteFreeformLineSeries",
                    typeof(LiteFreeformLineSeriesCollection),
                    typeof(ViewXY),
                    new PropertyMetadata(null, new PropertyChangedCallback(anaqv)));
        #endregion

        #region DigitalLineSeriesProperty
        /// <summary>
        /// Registered through ChartNode.RegisterDependencyProperty instead of DependencyProperty.Register. Its default
        /// and callback are given as the second and third arguments.
        /// </summary>
        public static readonly DependencyProperty DigitalLineSeriesProperty =
            ChartNode.RegisterDependencyProperty<DigitalLineSeriesCollection, ViewXY>(
                "DigitalLineSeries",
                null,
                new PropertyChangedCallback(anaqw),
                null,
                null);
        #endregion
        #region StockSeriesProperty
        public static readonly DependencyProperty StockSeriesProperty =
            DependencyProperty.Register(
                "StockSeries",
                typeof(StockSeriesCollection),
                typeof(ViewXY),
                new PropertyMetadata(null, new PropertyChangedCallback(anaqx)));
        #endregion
        #region LineCollectionsProperty
        public static readonly DependencyProperty LineCollectionsProperty =
            DependencyProperty.Register(
                "LineCollections",
                typeof(LineCollectionCollection),
                typeof(ViewXY),
                new PropertyMetadata(null, new PropertyChangedCallback(anaqy)));
        #endregion
        #region IntensityGridSeriesProperty
        /// <summary>
        /// This property and IntensityMeshSeries use descriptively named callbacks instead of the
        /// short ones, but they are wired in the same way.
        /// </summary>
        public static readonly DependencyProperty IntensityGridSeriesProperty =
            DependencyProperty.Register(
                "IntensityGridSeries",
                typeof(IntensityGridSeriesCollection),
                typeof(ViewXY),
                new PropertyMetadata(null, new PropertyChangedCallback(OnIntensityGridSeriesChanged)));
        #endregion
        #region IntensityMeshSeriesProperty
        public static readonly DependencyProperty IntensityMeshSeriesProperty =
                DependencyProperty.Register(
                    "IntensityMeshSeries",
                    typeof(IntensityMeshSeriesCollection),
                    typeof(ViewXY),
                    new PropertyMetadata(null, new PropertyChangedCallback(OnIntensityMeshSeriesChanged)));
        #endregion

        #region HighLowSeriesProperty
        public static readonly DependencyProperty HighLowSeriesProperty =
                DependencyProperty.Register(
                    "HighLowSeries",
                    typeof(HighLowSeriesCollection),
                    typeof(ViewXY),
                    new PropertyMetadata(null, new PropertyChangedCallback(anarb)));
        #endregion
        #region AreaSeriesProperty
        public static readonly DependencyProperty AreaSeriesProperty =
                DependencyProperty.Register(
                    "AreaSeries",
                    typeof(AreaSeriesCollection),
                    typeof(ViewXY),
                    new PropertyMetadata(null, new PropertyChangedCallback(anarc)));
        #endregion
        #region ConstantLinesProperty
        public static readonly DependencyProperty ConstantLinesProperty =
                DependencyProperty.Register(
                    "ConstantLines",
                    typeof(ConstantLineCollection),
                    typeof(ViewXY),
                    new PropertyMetadata(null, new PropertyChangedCallback(anard)));
        #endregion
        #region BandsProperty
        public static readonly DependencyProperty BandsProperty =
        DependencyProperty.Register(
            "Bands",
            typeof(BandCollection),
            typeof(ViewXY),
            new PropertyMetadata(null, new PropertyChangedCallback(anare)));
        #endregion
        #region BarSeriesProperty
        /// <summary>
        /// Bar series changes go to anarf. The DropOldSeriesData summary also covers out-scrolled
        /// bar values, so both properties are involved in that behavior.
        /// </summary>
        public static readonly DependencyProperty BarSeriesProperty =
            DependencyProperty.Register(
                "BarSeries",
                typeof(BarSeriesCollection),
                typeof(ViewXY),
                new PropertyMetadata(null, new PropertyChangedCallback(anarf)));
        #endregion
        // XY image layers; ChartNode.RegisterDependencyProperty registers the property.
        /// <summary>
        /// ViewXY ImageLayers.
        /// </summary>
        public static readonly DependencyProperty ImageLayersProperty = ChartNode.RegisterDependencyProperty<ImageLayerCollection, ViewXY>("ImageLayers", null, new PropertyChangedCallback(mtydj), null, null);

        /// <summary>
        /// ViewXY ImageLayers.
        /// </summary>
        [Category("Chart")]
        [Description("ViewXY ImageLayers.")]
        public ImageLayerCollection ImageLayers
        {
            // The direct cast is fine for a null value and for any value the property system
            // accepted, since SetValue only stores ImageLayerCollection instances or null.
            get { return (ImageLayerCollection)GetValue(ViewXY.ImageLayersProperty); }
            set { SetValue(ViewXY.ImageLayersProperty, value); }
        }

        /// <summary>
        /// When this is enabled, series ZIndex property indicates rendering order per series type. This is a dependency property.
        /// </summary>
        [Category("Chart")]
        [Description("When this is enabled, series ZIndex property indicates rendering order per series type. This is a dependency property.")]
        public static readonly DependencyProperty ApplyZIndexProperty =
            DependencyProperty.Register("ApplyZIndex", typeof(bool),
            typeof(ViewXY), new PropertyMetadata(false, new PropertyChangedCallback(mtydk)));

        /// <summary>
        /// When this is enabled, series ZIndex property indicates rendering order per series type.
        /// </summary>
        [Description("When this is enabled, series ZIndex property indicates rendering order per series type. This is a dependency property.")]
        public bool ApplyZIndex
        {
            // Unboxing is safe because the registration gives a non-null bool default of false.
            get { return (bool)GetValue(ViewXY.ApplyZIndexProperty); }
            set { SetValue(ViewXY.ApplyZIndexProperty, value); }
        }

        #region PolygonSeriesProperty
        /// <summary>
        /// Polygon series changes go to anarg. This registration is placed after ApplyZIndex, apart
        /// from the other series registrations.
        /// </summary>
        public static readonly DependencyProperty PolygonSeriesProperty =
            DependencyProperty.Register(
                "PolygonSeries",
                typeof(PolygonSeriesCollection),
                typeof(ViewXY),
                new PropertyMetadata(null, new PropertyChangedCallback(anarg)));
        #endregion

        #region LineSeriesCursorsProperty
        public static readonly DependencyProperty LineSeriesCursorsProperty =
            DependencyProperty.Register(
                "LineSeriesCursors",
                typeof(LineSeriesCursorCollection),
                typeof(ViewXY),
                new PropertyMetadata(null, new PropertyChangedCallback(anarh)));
        #endregion
        #region ChartEventMarkersProperty
        public static readonly DependencyProperty ChartEventMarkersProperty =
            DependencyProperty.Register(
                "ChartEventMarkers",
                typeof(ChartEventMarkerCollection),
                typeof(ViewXY),
                new PropertyMetadata(null, new PropertyChangedCallback(anari)));
        #endregion

        #region MapsProperty
        /// <summary>
        /// Written with the fully qualified System.Windows names, but it is the same
        /// DependencyProperty type that the other fields use through the using directive.
        /// </summary>
        public static readonly System.Windows.DependencyProperty MapsProperty =
            System.Windows.DependencyProperty.Register(
                "Maps",
                typeof(Map),
                typeof(ViewXY),
                new PropertyMetadata(null, new PropertyChangedCallback(OnMapsChanged)));
        #endregion
        #region TitlesAutoPlacementProperty
        public static readonly DependencyProperty TitlesAutoPlacementProperty =
            DependencyProperty.Register(
                "TitlesAutoPlacement",
                typeof(AutoLabelLocator),
                typeof(ViewXY),
                new PropertyMetadata(null, new PropertyChangedCallback(anark)));
        #endregion

        #region LegendBoxesProperty
        public static readonly DependencyProperty LegendBoxesProperty =
            DependencyProperty.Register(
                "LegendBoxes",
                typeof(LegendBoxXYCollection),
                typeof(ViewXY),
                new PropertyMetadata(null, new PropertyChangedCallback(anarl)));
        #endregion
        #region AutoSpaceLegendBoxesProperty
        /// <summary>
        /// The bool default of false here matches the getter's unboxing cast, which would throw if
        /// the stored value could ever be null.
        /// </summary>
        public static readonly DependencyProperty AutoSpaceLegendBoxesProperty =
            DependencyProperty.Register(
                "AutoSpaceLegendBoxes",
                typeof(bool),
                typeof(ViewXY),
                new PropertyMetadata(false, new PropertyChangedCallback(anarm)));
        #endregion

        #region BorderProperty

        /// <summary>
        /// Registered with the ThinBorderXY type and the amzhn callback. Values of any other type
        /// are rejected by SetValue.
        /// </summary>
        public static readonly DependencyProperty BorderProperty =
            DependencyProperty.Register(
                "Border",
                typeof(ThinBorderXY),
                typeof(ViewXY),
                new PropertyMetadata(null, new PropertyChangedCallback(amzhn)));
        #endregion
        #region UseMultithreadingForBlockSeriesProperty
        /// <summary>
        /// Defaults to false, so block series are not processed on extra threads unless this is
        /// enabled.
        /// </summary>
        public static readonly DependencyProperty UseMultithreadingForBlockSeriesProperty =
            DependencyProperty.Register(
                "UseMultithreadingForBlockSeries",
                typeof(bool),
                typeof(ViewXY),
                new PropertyMetadata(false, new PropertyChangedCallback(anarn)));
        #endregion

        #region DataCursorProperty
        /// <summary>
        /// Uses the ChartNode registration helper like DigitalLineSeries and ImageLayers. The
        /// DataCursor type is written with its namespace prefix because the property carries the
        /// same name.
        /// </summary>
        public static readonly DependencyProperty DataCursorProperty =
            ChartNode.RegisterDependencyProperty<DataCursor.DataCursor, ViewXY>(
                "DataCursor",
                null,
                new PropertyChangedCallback(anaro),
                null,
                null);
        #endregion
        #endregion

        #region Events
        /// <summary>
        /// Freezable cloning creates the blank copy through this method. Returning a new ViewXY
        /// here is what makes a clone a ViewXY rather than a base-class instance, so every subclass
        /// needs its own override.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new ViewXY();
        }
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            // The base class copies its own state first. This view then adds only the fields
            // declared in ViewXY.
            base.ClonePrivates(sourceFreezable);
            // If sourceFreezable is not a ViewXY, `as` yields null and the next line throws
            // NullReferenceException, so the source must be this type.
            ViewXY mySource = sourceFreezable as ViewXY;
            // Only these five counters are copied. analn is not touched, so the copy keeps
            // whatever zoom state its own field initializer created.
            this.m_iChartEventMarkerCount = mySource.m_iChartEventMarkerCount;
            this.m_iCountVisibleSeries = mySource.m_iCountVisibleSeries;
            this.m_iCursorCount = mySource.m_iCursorCount;
            this.m_iPreviousTimerRoundXAxisCount = mySource.m_iPreviousTimerRoundXAxisCount;
            this.m_iPreviousTimerRoundYAxisCount = mySource.m_iPreviousTimerRoundYAxisCount;
        }
        #endregion

        #region Structures

        #endregion
    }
}
