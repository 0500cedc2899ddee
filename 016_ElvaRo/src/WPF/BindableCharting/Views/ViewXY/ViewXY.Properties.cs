/*
 * Exposes the XY view's chart settings, axis collections and series collections as WPF dependency
 * properties, and keeps private fields of the view in step with them. Each property wrapper only
 * forwards to GetValue and SetValue, so the property system holds the value. The static handlers
 * below have the PropertyChangedCallback signature and copy each new value into a field such as
 * m_map or m_listBands. Collection handlers pass both the old and the new collection to
 * ChartNode.HandleCollectionChange, along with the backing list field by reference. Single-object
 * and flag handlers skip unchanged values, store the new one and request a redraw through
 * InvalidateChart.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    using System.ComponentModel;
    using System.Windows.Markup;

    using ElvaRo.WPF.BindableCharting.Axes;
    using ElvaRo.WPF.BindableCharting.DataCursor;
    using ElvaRo.WPF.BindableCharting.EventMarkers;
    using ElvaRo.WPF.BindableCharting.Maps;
    using ElvaRo.WPF.BindableCharting.SeriesXY;
    using ElvaRo.WPF.BindableCharting.TypeConverters;

    /// <summary>
    /// XY graph view. Allows super-fast data visualization in XY graph.
    /// </summary>
    public partial class ViewXY: View2D
    {
        #region Dependency Property Management  -----------------------------------------------------------
        
        #region Properties  -----------------------------------------------------------
        [Category("Chart"), Description("Gets or sets bar view options for Bar series. This is a dependency property.")]
        public BarViewOptions BarViewOptions
        {
            get
            {
                // The getter casts the stored value directly, so a value of any other type throws
                // InvalidCastException. Getters below that use 'as' return null in that case
                // instead.
                return (BarViewOptions)GetValue(BarViewOptionsProperty);
            }
            set
            {
                SetValue(BarViewOptionsProperty, value);
            }
        }

        [Category("Chart"), Description("Gets or sets Border Values ViewXY. This is a dependency property.")]
        public ThinBorderXY Border
        {
            get
            {
                return (ThinBorderXY)GetValue(BorderProperty);
            }
            set
            {
                // SetValue goes through the dependency property system, so bindings, styles and
                // any change callback registered for BorderProperty see the assignment; writing a
                // field directly would bypass all of them.
                SetValue(BorderProperty, value);
            }
        }

        [Category("Chart"), Description("Gets or sets zoom, pan and auto-fit options. This is a dependency property.")]
        public ZoomPanOptions ZoomPanOptions
        {
            get
            {
                // MapsChanged reads the aspect-ratio axis indices through the m_zoomPanOptions
                // field, not through this getter, when it builds a fallback map, so that field
                // must reflect the current options.
                return (ZoomPanOptions)GetValue(ZoomPanOptionsProperty);
            }
            set
            {
                SetValue(ZoomPanOptionsProperty, value);
            }
        }
        #endregion

        #region SubNodes  -----------------------------------------------------------
        #region YAxes  -----------------------------------------------------------
        /// <summary>
        /// Y axes.
        /// </summary>
        [Category("Chart"), Description("Gets or sets Y axis collection. This is a dependency property.")]
        public AxisYCollection YAxes
        {
            get
            {
                // Uses 'as', so an unset or differently typed value reads as null instead of
                // throwing; callers of YAxes must be ready for a null collection.
                return GetValue(YAxesProperty) as AxisYCollection;
            }
            set
            {
                SetValue(YAxesProperty, value);
            }
        }
        #endregion

        #region XAxes  -----------------------------------------------------------
        /// <summary>
        /// X axes.
        /// </summary>
        [Category("Chart"), Description("Gets or sets X axis collection. This is a dependency property.")]
        public AxisXCollection XAxes
        {
            get
            {
                // When the map is cleared, MapsChanged indexes m_listXAxes and m_listYAxes rather
                // than these getters to pick the axes for the fallback map.
                return GetValue(XAxesProperty) as AxisXCollection;
            }
            set
            {
                SetValue(XAxesProperty, value);
            }
        }
        #endregion

        #region Annotations  -----------------------------------------------------------
        [Category("Chart"), Description("Gets or sets Annotations. This is a dependency property.")]
        public AnnotationXYCollection Annotations
        {
            get
            {
                return (AnnotationXYCollection)GetValue(AnnotationsProperty);
            }
            set
            {
                SetValue(AnnotationsProperty, value);
            }
        }
        #endregion

        #region AxisLayout  -----------------------------------------------------------
        [Category("Chart"), Description("Gets or sets axis layout. This is a dependency property.")]
        public AxisLayout AxisLayout
        {
            get
            {
                return GetValue(AxisLayoutProperty) as AxisLayout;
            }
            set
            {
                SetValue(AxisLayoutProperty, value);
            }
        }
        #endregion

        #region DropOldSeriesData  -----------------------------------------------------------
        [Category("Chart"), Description("Gets or sets if destroy points from PointLineSeries and SampleDataSeries that are scrolled out of X axis minimum. This is a dependency property.\n" +
            "Also destroys out-scrolled bar series values.\n" +
            "Improves real-time display performance and prevents memory from filling up.")]
        public bool DropOldSeriesData
        {
            get
            {
                // Unboxes the stored object to bool, so the property must hold a boxed bool;
                // unboxing null to a value type throws NullReferenceException.
                return (bool)GetValue(DropOldSeriesDataProperty);
            }
            set
            {
                SetValue(DropOldSeriesDataProperty, value);
            }
        }
        #endregion

        #region DropOldEventMarkers  -----------------------------------------------------------
        [Category("Chart"), Description("Gets or sets if destroy chart event markers and series event markers that are scrolled out of X axis minimum. This is a dependency property.\n" +
            "Improves real-time display performance and prevents memory from filling up.")]
        public bool DropOldEventMarkers
        {
            get
            {
                return (bool)GetValue(DropOldEventMarkersProperty);
            }
            set
            {
                SetValue(DropOldEventMarkersProperty, value);
            }
        }
        #endregion
        #endregion

        #region Series  -----------------------------------------------------------
        [Category("ChartSeries"), Description("Gets or sets PointLineSeries list. This is a dependency property.")]
        public PointLineSeriesCollection PointLineSeries
        {
            get
            {
                return GetValue(PointLineSeriesProperty) as PointLineSeriesCollection;
            }
            set
            {
                SetValue(PointLineSeriesProperty, value);
            }
        }

        [Category("ChartSeries"), Description("Gets or sets FreeformPointLine series list. This is a dependency property.")]
        public FreeformPointLineSeriesCollection FreeformPointLineSeries
        {
            get
            {
                return (FreeformPointLineSeriesCollection)GetValue(FreeformPointLineSeriesProperty);
            }
            set
            {
                SetValue(FreeformPointLineSeriesProperty, value);
            }
        }

        [Category("ChartSeries"), Description("Gets or sets sampled data point line series list. This is a dependency property.")]
        public SampleDataSeriesCollection SampleDataSeries
        {
            get
            {
                return (SampleDataSeriesCollection)GetValue(SampleDataSeriesProperty);
            }
            set
            {
                SetValue(SampleDataSeriesProperty, value);
            }
        }

        [Category("ChartSeries"), Description("Gets or sets sampled data block point line series list. This is a dependency property.")]
        public SampleDataBlockSeriesCollection SampleDataBlockSeries
        {
            get
            {
                return (SampleDataBlockSeriesCollection)GetValue(SampleDataBlockSeriesProperty);
            }
            set
            {
                SetValue(SampleDataBlockSeriesProperty, value);
            }
        }

        [Category("ChartSeries"), Description("Gets or sets lite line series list. This is a dependency property.")]
        public LiteLineSeriesCollection LiteLineSeries
        {
            get
            {
                return (LiteLineSeriesCollection)GetValue(LiteLineSeriesProperty);
            }
            set
            {
                SetValue(LiteLineSeriesProperty, value);
            }
        }

        [Category("ChartSeries"), Description("Gets or sets lite freeform line series list. This is a dependency property.")]
        public LiteFreeformLineSeriesCollection LiteFreeformLineSeries
        {
            get
            {
                return (LiteFreeformLineSeriesCollection)GetValue(LiteFreeformLineSeriesProperty);
            }
            set
            {
                SetValue(LiteFreeformLineSeriesProperty, value);
            }
        }

        [Category("ChartSeries"), Description("Gets or sets digital line series list. This is a dependency property.")]
        public DigitalLineSeriesCollection DigitalLineSeries
        {
            get
            {
                return (DigitalLineSeriesCollection)GetValue(DigitalLineSeriesProperty);
            }
            set
            {
                SetValue(DigitalLineSeriesProperty, value);
            }
        }

        [Category("ChartSeries"), Description("Gets or sets stock data series list. This is a dependency property.")]
        public StockSeriesCollection StockSeries
        {
            get
            {
                return (StockSeriesCollection)GetValue(StockSeriesProperty);
            }
            set
            {
                SetValue(StockSeriesProperty, value);
            }
        }

        [Category("ChartSeries"), Description("Gets or sets line segment collection list. This is a dependency property.")]
        public LineCollectionCollection LineCollections
        {
            get
            {
                return GetValue(LineCollectionsProperty) as LineCollectionCollection;
            }
            set
            {
                SetValue(LineCollectionsProperty, value);
            }
        }

        [Category("ChartSeries"), Description("Gets or sets list of evenly spaced intensity grid series. This is a dependency property.")]
        public IntensityGridSeriesCollection IntensityGridSeries
        {
            get
            {
                return GetValue(IntensityGridSeriesProperty) as IntensityGridSeriesCollection;
            }
            set
            {
                SetValue(IntensityGridSeriesProperty, value);
            }
        }

        [Category("ChartSeries"), Description("Gets or sets list of intensity mesh series. This is a dependency property.")]
        public IntensityMeshSeriesCollection IntensityMeshSeries
        {
            get
            {
                return GetValue(IntensityMeshSeriesProperty) as IntensityMeshSeriesCollection;
            }
            set
            {
                SetValue(IntensityMeshSeriesProperty, value);
            }
        }

        [Category("ChartSeries"), Description("Gets or sets high-low series list. This is a dependency property.")]
        public HighLowSeriesCollection HighLowSeries
        {
            get
            {
                return (HighLowSeriesCollection)GetValue(HighLowSeriesProperty);
            }
            set
            {
                SetValue(HighLowSeriesProperty, value);
            }
        }

        [Category("ChartSeries"), Description("Gets or sets area series list. This is a dependency property.")]
        public AreaSeriesCollection AreaSeries
        {
            get
            {
                return (AreaSeriesCollection)GetValue(AreaSeriesProperty);
            }
            set
            {
                SetValue(AreaSeriesProperty, value);
            }
        }

        [Category("ChartSeries"), Description("Gets or sets constant line list. This is a dependency property.")]
        public ConstantLineCollection ConstantLines
        {
            get
            {
                return (ConstantLineCollection)GetValue(ConstantLinesProperty);
            }
            set
            {
                SetValue(ConstantLinesProperty, value);
            }
        }

        [Category("ChartSeries"), Description("Gets or sets Band list. This is a dependency property.")]
        public BandCollection Bands
        {
            get
            {
                return GetValue(BandsProperty) as BandCollection;
            }
            set
            {
                SetValue(BandsProperty, value);
            }
        }

        [Category("ChartSeries"), Description("Gets or sets Bar series list. This is a dependency property.")]
        public BarSeriesCollection BarSeries
        {
            get
            {
                return (BarSeriesCollection)GetValue(BarSeriesProperty);
            }
            set
            {
                SetValue(BarSeriesProperty, value);
            }
        }

        [Category("ChartSeries"), Description("Gets or sets Polygon series list. This is a dependency property.")]
        public PolygonSeriesCollection PolygonSeries
        {
            get
            {
                return GetValue(PolygonSeriesProperty) as PolygonSeriesCollection;
            }
            set
            {
                SetValue(PolygonSeriesProperty, value);
            }
        }

        [Category("Chart"), Description("Gets or sets LineSeriesCursors. This is a dependency property.")]
        public LineSeriesCursorCollection LineSeriesCursors
        {
            get
            {
                return (LineSeriesCursorCollection)GetValue(LineSeriesCursorsProperty);
            }
            set
            {
                SetValue(LineSeriesCursorsProperty, value);
            }
        }

        [Category("Chart"), Description("Gets or sets chart event markers. This is a dependency property.")]
        public ChartEventMarkerCollection ChartEventMarkers
        {
            get
            {
                // ChartEventMarkersChanged copies collections of this type into
                // m_listChartEventMarkers, so changes made through this property reach the view by
                // that route.
                return GetValue(ChartEventMarkersProperty) as ChartEventMarkerCollection;
            }
            set
            {
                SetValue(ChartEventMarkersProperty, value);
            }
        }

        /// <summary>
        /// The DependsOn attributes tell XAML serialization that Maps depends on XAxes and YAxes,
        /// so XAML writers handle those two first. This matches MapsChanged, which builds its
        /// fallback map from the axis lists.
        /// </summary>
        [Category("Chart"), Description("Gets or sets Maps. This is a dependency property.")]
        [DependsOn("XAxes")]
        [DependsOn("YAxes")]
        public Map Maps
        {
            get
            {
                // Can read null even while the view draws with a map: when Maps is cleared,
                // MapsChanged stores the generated fallback only in m_map and never writes it back
                // through SetValue.
                return (Map)GetValue(MapsProperty);
            }
            set
            {
                SetValue(MapsProperty, value);
            }
        }

        /// <summary>
        /// TitlesAutoPlacement.
        /// </summary>
        [Category("Chart"), Description("Gets or sets automatic title placement settings. This is a dependency property.")]
        public AutoLabelLocator TitlesAutoPlacement
        {
            get
            {
                return (AutoLabelLocator)GetValue(TitlesAutoPlacementProperty);
            }
            set
            {
                SetValue(TitlesAutoPlacementProperty, value);
            }
        }

        [Category("Chart"), Description("Gets or sets ViewXY LegendBoxes. This is a dependency property.")]
        public LegendBoxXYCollection LegendBoxes
        {
            get
            {
                return (LegendBoxXYCollection)GetValue(LegendBoxesProperty);
            }
            set
            {
                SetValue(LegendBoxesProperty, value);
            }
        }

        [Category("Chart"), Description("Gets or sets if graph margins or space between Segments is automatically calculated due LegendBoxes. This is a dependency property.")]
        public bool AutoSpaceLegendBoxes
        {
            get
            {
                return (bool)GetValue(AutoSpaceLegendBoxesProperty);
            }
            set
            {
                SetValue(AutoSpaceLegendBoxesProperty, value);
            }
        }

        [Category("Chart"), Description("Use multithreading for block series types. This is a dependency property.")]
        public bool UseMultithreadingForBlockSeries
        {
            get
            {
                return (bool)GetValue(UseMultithreadingForBlockSeriesProperty);
            }
            set
            {
                SetValue(UseMultithreadingForBlockSeriesProperty, value);
            }
        }

        /// <summary>
        /// DataCursor.
        /// </summary>
        [Category("Chart"), Description("DataCursor for viewing data at mouse position. This is a dependency property.")]
        public DataCursor DataCursor
        {
            get
            {
                return (DataCursor)GetValue(DataCursorProperty);
            }
            set
            {
                SetValue(DataCursorProperty, value);
            }
        }

        [Category("Chart"), Description("ViewXY ImageLayers.")]
        public ImageLayerCollection ImageLayers
        {
            get
            {
                return (ImageLayerCollection)GetValue(ImageLayersProperty);
            }
            set
            {
                SetValue(ImageLayersProperty, value);
            }
        }

        #endregion
        #endregion

        #region Dependency Property Changed Event Handlers
        internal static void StockSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Gets the view with 'as' and dereferences it below without a check, so this handler
            // relies on d being a ViewXY.
            var viewXY = d as ViewXY;
            // 'as' turns an absent or differently typed collection into null. Both sides are
            // passed on even when null, so the helper sees an unset old or new value as null.
            StockSeriesCollection newValue = e.NewValue as StockSeriesCollection;
            StockSeriesCollection oldValue = e.OldValue as StockSeriesCollection;

            // Passes m_listStockStickSeries by ref so the shared helper can replace the view's
            // backing field itself, not just change its contents. The type arguments pair the
            // collection type with its element type, StockSeries; every collection handler here
            // follows this pattern.
            ChartNode.HandleCollectionChange<StockSeriesCollection, StockSeries>(viewXY, newValue, oldValue, ref viewXY.m_listStockStickSeries, true);
        }

        internal static void LineCollectionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewXY = d as ViewXY;
            LineCollectionCollection newValue = e.NewValue as LineCollectionCollection;
            LineCollectionCollection oldValue = e.OldValue as LineCollectionCollection;

            ChartNode.HandleCollectionChange<LineCollectionCollection, LineCollection>(viewXY, newValue, oldValue, ref viewXY.m_listLineCollections, true);
        }

        /// <summary>
        /// Declared private, unlike most handlers in this file, so only code inside ViewXY can
        /// refer to it as a callback; the internal handlers can also be named from elsewhere in the
        /// assembly.
        /// </summary>
        private static void IntensityGridSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewXY = d as ViewXY;
            IntensityGridSeriesCollection newValue = e.NewValue as IntensityGridSeriesCollection;
            IntensityGridSeriesCollection oldValue = e.OldValue as IntensityGridSeriesCollection;

            ChartNode.HandleCollectionChange<IntensityGridSeriesCollection, IntensityGridSeries>(viewXY, newValue, oldValue, ref viewXY.m_listIntensityGridSeries, true);
        }

        private static void IntensityMeshSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewXY = d as ViewXY;
            IntensityMeshSeriesCollection newValue = e.NewValue as IntensityMeshSeriesCollection;
            IntensityMeshSeriesCollection oldValue = e.OldValue as IntensityMeshSeriesCollection;

            // Same shape as IntensityGridSeriesChanged, but mesh series go into their own list,
            // m_listIntensityMeshSeries, so grid and mesh series are tracked apart.
            ChartNode.HandleCollectionChange<IntensityMeshSeriesCollection, IntensityMeshSeries>(viewXY, newValue, oldValue, ref viewXY.m_listIntensityMeshSeries, true);
        }

        internal static void HighLowSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewXY = d as ViewXY;
            HighLowSeriesCollection newValue = e.NewValue as HighLowSeriesCollection;
            HighLowSeriesCollection oldValue = e.OldValue as HighLowSeriesCollection;

            ChartNode.HandleCollectionChange<HighLowSeriesCollection, HighLowSeries>(viewXY, newValue, oldValue, ref viewXY.m_listHighLowSeries, true);
        }

        internal static void AreaSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewXY = d as ViewXY;
            AreaSeriesCollection newValue = e.NewValue as AreaSeriesCollection;
            AreaSeriesCollection oldValue = e.OldValue as AreaSeriesCollection;

            ChartNode.HandleCollectionChange<AreaSeriesCollection, AreaSeries>(viewXY, newValue, oldValue, ref viewXY.m_listAreaSeries, true);
        }

        internal static void ConstantLinesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewXY = d as ViewXY;
            ConstantLineCollection newValue = e.NewValue as ConstantLineCollection;
            ConstantLineCollection oldValue = e.OldValue as ConstantLineCollection;

            ChartNode.HandleCollectionChange<ConstantLineCollection, ConstantLine>(viewXY, newValue, oldValue, ref viewXY.m_listConstantLineSeries, true);
        }

        internal static void BandsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewXY = d as ViewXY;
            BandCollection newValue = e.NewValue as BandCollection;
            BandCollection oldValue = e.OldValue as BandCollection;

            // Every collection handler in this file passes true as the last argument to
            // HandleCollectionChange. A new handler of this kind should keep the same argument
            // unless the helper's use of it is known.
            ChartNode.HandleCollectionChange<BandCollection, Band>(viewXY, newValue, oldValue, ref viewXY.m_listBands, true);
        }

        internal static void BarSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewXY = d as ViewXY;
            BarSeriesCollection newValue = e.NewValue as BarSeriesCollection;
            BarSeriesCollection oldValue = e.OldValue as BarSeriesCollection;

            ChartNode.HandleCollectionChange<BarSeriesCollection, BarSeries>(viewXY, newValue, oldValue, ref viewXY.m_listBarSeries, true);
        }

        internal static void PolygonSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewXY = d as ViewXY;
            PolygonSeriesCollection newValue = e.NewValue as PolygonSeriesCollection;
            PolygonSeriesCollection oldValue = e.OldValue as PolygonSeriesCollection;

            ChartNode.HandleCollectionChange<PolygonSeriesCollection, PolygonSeries>(viewXY, newValue, oldValue, ref viewXY.m_listPolygonSeries, true);
        }

        internal static void LineSeriesCursorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewXY = d as ViewXY;
            LineSeriesCursorCollection newValue = e.NewValue as LineSeriesCursorCollection;
            LineSeriesCursorCollection oldValue = e.OldValue as LineSeriesCursorCollection;

            // The backing field for cursors is named m_listCursors, not after the property. Code
            // that reads the cursor list uses that field.
            ChartNode.HandleCollectionChange<LineSeriesCursorCollection, LineSeriesCursor>(viewXY, newValue, oldValue, ref viewXY.m_listCursors, true);
        }

        internal static void ChartEventMarkersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewXY = d as ViewXY;
            ChartEventMarkerCollection newValue = e.NewValue as ChartEventMarkerCollection;
            ChartEventMarkerCollection oldValue = e.OldValue as ChartEventMarkerCollection;

            ChartNode.HandleCollectionChange<ChartEventMarkerCollection, ChartEventMarker>(viewXY, newValue, oldValue, ref viewXY.m_listChartEventMarkers, true);
        }

        private static void MapsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Both casts are direct: d must be a ViewXY and the new value a Map or null, otherwise
            // InvalidCastException is thrown before any state changes.
            ViewXY viewXY = (ViewXY)d;
            Map newValue = (Map)e.NewValue;

            // Returns early when m_map already equals the new value, which skips owner setup and
            // the redraw for a repeated assignment.
            if (viewXY.m_map == newValue)
                return;

            viewXY.m_map = newValue;

            if (viewXY.m_map != null)
            {
                // Only a map supplied from outside goes through SetSubNodeOwners. Of the fallback
                // maps built below, one gets the view through its constructor and the other gets
                // no view at all.
                viewXY.m_map.SetSubNodeOwners(viewXY);
            }
            else
            {
                // A null value means the map was cleared, so a fallback is built. The axis indices
                // default to 0 and come from the zoom-pan aspect-ratio settings only when both of
                // those objects exist.
                int iXAxisIndex = 0;
                int iYAxisIndex = 0;

                if (viewXY.m_zoomPanOptions != null &&
                    viewXY.m_zoomPanOptions.m_aspectRatio != null)
                {
                    iXAxisIndex = viewXY.m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex;
                    iYAxisIndex = viewXY.m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex;
                }

                // Example: with two X axes, one Y axis and aspect-ratio indices 1 and 0, both
                // tests pass (1 < 2, 0 < 1), and the map uses m_listXAxes[1] and m_listYAxes[0].
                // With no Y axes, 0 < 0 fails and the empty Map below is used.
                if (viewXY.m_listXAxes != null &&
                    viewXY.m_listYAxes != null &&
                    iXAxisIndex < viewXY.m_listXAxes.Count &&
                    iYAxisIndex < viewXY.m_listYAxes.Count)
                {
                    viewXY.m_map = new Map(viewXY, viewXY.m_listXAxes[iXAxisIndex], viewXY.m_listYAxes[iYAxisIndex]);
                }
                else
                {
                    // Used when either axis list is null or an index is not below its list's
                    // count. This Map is built without the view or any axis.
                    viewXY.m_map = new Map();
                }
            }

            // Runs on every path that changed m_map, including both fallbacks, so the chart is
            // redrawn with whichever map was stored.
            viewXY.InvalidateChart();
        }

        internal static void TitlesAutoPlacementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY viewXY = (ViewXY)d;
            AutoLabelLocator newValue = (AutoLabelLocator)e.NewValue;

            // Returns early when the new locator is the instance already held in
            // m_autoLabelLocator. This handler does not assign that field itself;
            // SetTitlesAutoPlacement receives the new value before the redraw.
            if (viewXY.m_autoLabelLocator == newValue)
                return;

            viewXY.SetTitlesAutoPlacement(newValue);

            viewXY.InvalidateChart();
        }

        internal static void LegendBoxesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewXY = d as ViewXY;
            LegendBoxXYCollection newValue = e.NewValue as LegendBoxXYCollection;
            LegendBoxXYCollection oldValue = e.OldValue as LegendBoxXYCollection;

            // Like the other collection handlers, this one makes no InvalidateChart call of its
            // own. Replacing the legend box collection is left entirely to HandleCollectionChange
            // and m_listLegendBoxes.
            ChartNode.HandleCollectionChange<LegendBoxXYCollection, LegendBoxXY>(viewXY, newValue, oldValue, ref viewXY.m_listLegendBoxes, true);
        }

        internal static void AutoSpaceLegendBoxesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY viewXY = (ViewXY)d;
            bool newValue = (bool)e.NewValue;

            // Skips equal values, so setting the same flag again neither touches the field nor
            // requests a redraw.
            if (viewXY.m_bAutoSpaceLegendBoxes == newValue)
                return;

            viewXY.m_bAutoSpaceLegendBoxes = newValue;

            // Calls the InvalidateChart overload that takes an argument. The other handlers in
            // this file call it with none.
            viewXY.InvalidateChart(1);
        }

        internal static void UseMultithreadingForBlockSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY viewXY = (ViewXY)d;
            bool newValue = (bool)e.NewValue;

            if (viewXY.m_bUseMultithreadingForBlockSeries == newValue)
                return;

            // The field copy is updated before the redraw is requested, so that redraw already
            // sees the new multithreading setting for block series.
            viewXY.m_bUseMultithreadingForBlockSeries = newValue;

            viewXY.InvalidateChart();
        }

        internal static void DataCursorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY viewXY = (ViewXY)d;
            // Direct cast: the new value must be a DataCursorXY or null, even though the
            // DataCursor property is typed as the base DataCursor. Any other DataCursor type
            // throws InvalidCastException here.
            DataCursorXY newValue = (DataCursorXY)e.NewValue;

            if (viewXY.m_dataCursor == newValue)
                return;

            viewXY.m_dataCursor = newValue;
            // Null clears the cursor: m_dataCursor becomes null and no owner setup runs. This
            // handler does not change the previous cursor.
            if (newValue != null)
                newValue.SetSubNodeOwners(viewXY);

            viewXY.InvalidateChart();
        }

        internal static void ImageLayersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // d is cast directly here, unlike most collection handlers, which use 'as'. A wrong
            // type therefore fails at once with InvalidCastException.
            ViewXY viewXY = (ViewXY)d;
            ImageLayerCollection newValue = e.NewValue as ImageLayerCollection;
            ImageLayerCollection oldValue = e.OldValue as ImageLayerCollection;

            ChartNode.HandleCollectionChange<ImageLayerCollection, ImageLayer>(viewXY, newValue, oldValue, ref viewXY.m_listImageLayers, true);
        }

        #endregion


        #region Freezeable  -----------------------------------------------------------
        /// <summary>
        /// Creates an empty instance of ViewXY
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable requires this override. Cloning and copying create the new object through
            // it, so it must return a fresh ViewXY with default property values, which the copy
            // then fills in.
            return new ViewXY();
        }

        /// <summary>
        /// Clone private variables.
        /// </summary>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            // Calls the base first so that View2D's private state is copied before the ViewXY
            // fields below.
            base.ClonePrivates(sourceFreezable);
            // Obtained with 'as' and dereferenced without a check, so the source must be a ViewXY.
            ViewXY src = sourceFreezable as ViewXY;
            // Only these five counter fields are copied by this method. Dependency property
            // values, including the series and axis collections, are not handled here.
            this.m_iChartEventMarkerCount = src.m_iChartEventMarkerCount;
            this.m_iCountVisibleSeries = src.m_iCountVisibleSeries;
            this.m_iCursorCount = src.m_iCursorCount;
            this.m_iPreviousTimerRoundXAxisCount = src.m_iPreviousTimerRoundXAxisCount;
            this.m_iPreviousTimerRoundYAxisCount = src.m_iPreviousTimerRoundYAxisCount;
        }
        #endregion
    }
}
