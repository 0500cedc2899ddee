/*
 * Builds the abstract polar view of a chart. It holds the sector, point-line series, area series,
 * intensity grid series, event marker and annotation collections, plus polar zoom/pan options and
 * a polar legend box, and links each of them into the chart's owner tree. Every collection lives
 * both as a dependency property value and as an internal m_list field. The static change callbacks
 * near the end keep the field in step: they unhook the old collection, hook the new one and call
 * SetSubNodeOwners on its items. Rendering, autofit, closest-point search and the mouse overrides
 * then read only the fields, handling sectors and legend entries first and falling through to
 * ViewRoundBase. Dispose empties the collections and nulls every field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using ElvaRo.WPF.ChartingMVVM.SeriesPolar;
using ElvaRo.WPF.ChartingMVVM.SeriesRound;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
using ElvaRo.WPF.ChartingMVVM.Extensions;


namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPolar
{
    /// <summary>
    /// The very base class for polar viewing
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Polar chart view's base class.")]
    public abstract class ViewPolarBase : 
        ViewRoundBase
    {
        #region Dependency properties

        /// <summary>
        /// Dependency property for collection using sectors. 
        /// </summary>
        public static readonly DependencyProperty SectorsProperty = DependencyProperty.Register("Sectors",
                                                                              typeof (SectorCollection),
                                                                              typeof (ViewPolarBase),
                                                                              new PropertyMetadata(null,
                                                                                                   OnSectorsChanged));

        /// <summary>
        /// Dependency property for polar line series which are settable directly on main chart.
        /// </summary>
        public static readonly DependencyProperty PointLineSeriesProperty = DependencyProperty.Register("PointLineSeries",
                                                                             typeof (PointLineSeriesPolarCollection),
                                                                             typeof (ViewPolarBase),
                                                                             new PropertyMetadata(null,
                                                                                                  OnSeriesPolarLineChanged));

        // Polar intensity grid series: the DP, property, list, construction and change callback. The callback hooks the
        // collection as OnSeriesAreaPolarChanged does.
        public static readonly DependencyProperty IntensityGridSeriesPolarProperty =
            DependencyProperty.Register("IntensityGridSeries", typeof(IntensityGridSeriesPolarCollection), typeof(ViewPolarBase),
            new PropertyMetadata(null, GridSeries_Change));

        /// <summary>
        /// Dependency property for polar area series which are settable directly on main chart.
        /// </summary>
        public static readonly DependencyProperty AreaSeriesProperty = DependencyProperty.Register("AreaSeries",
                                                                             typeof (AreaSeriesPolarCollection),
                                                                             typeof (ViewPolarBase),
                                                                             new PropertyMetadata(null,
                                                                                                  OnSeriesAreaPolarChanged));


        /// <summary>
        /// Dependency property for collection of polar event markers. 
        /// </summary>
        public static readonly DependencyProperty MarkersProperty = DependencyProperty.Register("Markers",
                                                                              typeof (PolarEventMarkerCollection),
                                                                              typeof (ViewPolarBase),
                                                                              new PropertyMetadata(null,
                                                                                                   OnMarkersPolarChanged));

        /// <summary>
        /// Dependency property for annotations which are settable directly on main chart.
        /// </summary>
        public static readonly DependencyProperty AnnotationsProperty = DependencyProperty.Register("Annotations",
                                                                             typeof (AnnotationPolarCollection),
                                                                             typeof (ViewPolarBase),
                                                                             new PropertyMetadata(null,
                                                                                                  OnAnnotations));


        /// <summary>
        /// Defines legend box for the graph
        /// </summary>
        public static readonly DependencyProperty LegendBoxProperty = DependencyProperty.Register("LegendBox",
                                                                              typeof (LegendBoxPolar), typeof (ViewPolarBase),
                                                                              new PropertyMetadata(null,
                                                                                                   ViewRoundBase.
                                                                                                       mtykd));

        /// <summary>
        /// Defines a dependency property for Zoom, Pan and AutoFit options
        /// </summary>
        public static readonly DependencyProperty ZoomPanOptionsProperty = DependencyProperty.Register(
            "ZoomPanOptions",
            typeof(ZoomPanOptionsPolar), typeof(ViewPolarBase), new PropertyMetadata(null, OnZoomPanOptionsChanged));


        #endregion

        #region Private class members

        /// <summary>
        /// Counts seen by the last mtzeg call; mtzeg reports a list change when the current count
        /// differs from these. Being NonSerialized, they read zero after binary deserialization, so
        /// the next mtzeg call reports a change for each of the three lists that is non-empty.
        /// </summary>
        [NonSerialized] private int m_previousPointLineSeriesCount;
        [NonSerialized] private int m_previousAreaSeriesCount;
        [NonSerialized] private int m_previousSectorCount;
        /// <summary>
        /// Sector count used only by SetSubNodeOwners to decide when to free series draw data and
        /// legend icons. It is kept apart from m_previousSectorCount, so mtzeg and SetSubNodeOwners
        /// each see the same count change once.
        /// </summary>
        private int m_iPreviousTimerSectorCount;

        #endregion

        #region Protected class members

        /// <summary>
        /// Zoom and panning options
        /// </summary>
        protected ZoomPanOptionsPolar m_zoomPanOptions;

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets sector list. This is a dependency property.
        /// </summary>
        [Category("Chart")]
        [Description(
            "Gets or sets pan sector list. This is a dependency property.")]
        public SectorCollection Sectors
        {
            // Goes through SetValue so that OnSectorsChanged runs and hooks the collection;
            // writing m_listSectors directly would leave the new collection unowned and unhooked.
            set
            {
                SetValue(SectorsProperty, value);
            }
            get
            {
                return (SectorCollection)GetValue(SectorsProperty);
            }
        }

        /// <summary>
        /// Gets or sets pan polar point line series list. This is a dependency property.
        /// </summary>
        [Category("Chart")]
        [Description(
            "Gets or sets pan polar point line series list. This is a dependency property.")]
        public PointLineSeriesPolarCollection PointLineSeries
        {
            // Setting null makes OnSeriesPolarLineChanged put a fresh empty collection into
            // m_listPolarLineSeries, while this getter keeps returning null from the property
            // store.
            set
            {
                SetValue(PointLineSeriesProperty, value);
            }
            get
            {
                return (PointLineSeriesPolarCollection)GetValue(PointLineSeriesProperty);
            }
        }

        /// <summary>
        /// Gets or sets pan polar area series list. This is a dependency property.
        /// </summary>
        [Category("Chart")]
        [Description(
            "Gets or sets pan polar area series list. This is a dependency property.")]
        public AreaSeriesPolarCollection AreaSeries
        {
            // As with PointLineSeries, null here leaves an empty AreaSeriesPolarCollection in
            // m_listAreaSeriesPolar, and the callback also frees all series draw data.
            set
            {
                SetValue(AreaSeriesProperty, value);
            }
            get
            {
                return (AreaSeriesPolarCollection)GetValue(AreaSeriesProperty);
            }
        }

        /// <summary>
        /// Gets or sets polar intensity grid series list. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Gets or sets polar intensity grid series list. This is a dependency property.")]
        public IntensityGridSeriesPolarCollection IntensityGridSeries
        {
            get
            {
                return (IntensityGridSeriesPolarCollection)GetValue(IntensityGridSeriesPolarProperty);
            }
            // GridSeries_Change runs on each change of value, swaps ownership and hooks, and
            // substitutes an empty collection in the field when null is set.
            set
            {
                SetValue(IntensityGridSeriesPolarProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets pan polar markers. This is a dependency property. 
        /// </summary>
        [Category("Chart")]
        [Description(
            "Gets or sets pan polar markers. This is a dependency property. ")]
        public PolarEventMarkerCollection Markers
        {
            // Unlike the series lists, null is stored as null in m_listEventMarkers, which is why
            // marker readers test for null.
            set
            {
                SetValue(MarkersProperty, value);
            }
            get
            {
                return (PolarEventMarkerCollection)GetValue(MarkersProperty);
            }
        }

        /// <summary>
        /// Gets or sets pan annotations list. This is a dependency property.
        /// </summary>
        [Category("Chart")]
        [Description(
            "Gets or sets pan annotations list. This is a dependency property.")]
        public AnnotationPolarCollection Annotations
        {
            // OnAnnotations ignores a null assignment while the field is still null; once a
            // collection has been set, null is replaced by an empty collection in the field.
            set
            {
                SetValue(AnnotationsProperty, value);
            }
            get
            {
                return (AnnotationPolarCollection)GetValue(AnnotationsProperty);
            }
        }
        
        /// <summary>
        /// Gets or sets pan legend box. Shows description of series. This is a dependency property.
        /// </summary>
        [Category("Chart")]
        [Description(
            "Gets or sets pan legend box. Shows description of series. This is a dependency property.")]
        public LegendBoxPolar LegendBox
        {
            set
            {
                SetValue(LegendBoxProperty, value);
            }
            get
            {
                return (LegendBoxPolar)GetValue(LegendBoxProperty);
            }
        }


        /// <summary>
        /// Gets or sets zoom, pan and autofit options. This is a dependency property.
        /// </summary>
        [Category("Chart")]
        [Description(
            "Gets or sets zoom, pan and auto-fit options. This is a dependency property.")]
        public ZoomPanOptionsPolar ZoomPanOptions
        {
            // SetValue triggers OnZoomPanOptionsChanged, which calls SetZoomPanOptions and
            // disposes the previous options object. Assigning the object that is already stored
            // raises no callback and changes nothing.
            set
            {
                SetValue(ZoomPanOptionsProperty, value);
            }
            // Returns the field, not the property store. The field is updated by SetZoomPanOptions
            // after SetValue and directly in CreateZoomPanOptions, which also writes the property
            // with SetCurrentValue, so both normally hold the same object.
            get { return m_zoomPanOptions; }
        }

        #endregion

        #region Internal fields

        /// <summary>
        /// Stays null until Sectors is assigned, and OnSectorsChanged stores null as given, so
        /// every reader checks it before use.
        /// </summary>
        internal SectorCollection m_listSectors = null;

        /// <summary>
        /// Starts as an empty collection so it can be enumerated before Construct assigns the
        /// property. The change callback also replaces null with an empty collection, so it is
        /// non-null until Dispose.
        /// </summary>
        internal PointLineSeriesPolarCollection m_listPolarLineSeries = new PointLineSeriesPolarCollection();

        /// <summary>
        /// Same rule as the line series list: never null between construction and Dispose.
        /// </summary>
        internal AreaSeriesPolarCollection m_listAreaSeriesPolar = new AreaSeriesPolarCollection();
        /// <summary>
        /// Kept non-null by GridSeries_Change, which lets GetAllSeries add it without special
        /// cases.
        /// </summary>
        internal IntensityGridSeriesPolarCollection m_listIntensityGridSeries = new IntensityGridSeriesPolarCollection();

        /// <summary>
        /// May be null, like m_listSectors; GetEventMarkerEnumerator returns null in that case.
        /// </summary>
        internal PolarEventMarkerCollection m_listEventMarkers = null;

        /// <summary>
        /// Null until the first non-null Annotations assignment; GetAnnotations still returns an
        /// empty MultiList while it is null.
        /// </summary>
        internal AnnotationPolarCollection m_listAnnotations = null;

        #endregion

        #region Constructors

        /// <summary>
        /// Does no work; the default collections are made in Construct, not here.
        /// </summary>
        internal ViewPolarBase()
        {
        }

        /// <summary>
        /// Only forwards the parent chart to ViewRoundBase; collection setup is left to Construct.
        /// </summary>
        internal ViewPolarBase(LightningChart parent)
            : base(parent)
        {
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Creates the view's default collections.
        /// </summary>
        protected override void Construct()
        {
            // Each assignment goes through a property setter, so its change callback runs at once,
            // hooks the new collection to this view and replaces whatever the field held. For
            // line, area and grid series, the initializer's empty collection is unhooked and
            // dropped.
            Annotations = new AnnotationPolarCollection();
            AreaSeries = new AreaSeriesPolarCollection();
            PointLineSeries = new PointLineSeriesPolarCollection();
            Sectors = new SectorCollection();
            Markers = new PolarEventMarkerCollection();
            IntensityGridSeries = new IntensityGridSeriesPolarCollection();
            // Runs last, so all six collections are already in place and owned when the base
            // construction continues.
            base.Construct();
        }

        /// <summary>
        /// Changes on chart.
        /// </summary>
        /// <param name="chartNode">Interface to changing object</param>
        /// <returns>Whether chart need for redraw</returns>
        internal override bool SetSubNodeOwners(IChartNodeInt chartNode)
        {
            // The result is the OR of the base result and every child's result. Because |= on bool
            // evaluates its right side each time, every child is still visited after one has asked
            // for a redraw.
            bool bRedrawNeeded = base.SetSubNodeOwners(chartNode);

            // Notify all inner properties of changes ////////////////////////////////////////////////////////////////////////////

            if (m_zoomPanOptions != null)
            {
                // Zoom/pan options can be null, for example after SetZoomPanOptions(null), so they
                // are skipped then.
                bRedrawNeeded |= m_zoomPanOptions.SetSubNodeOwners(this);
            }

            #region Series polar

            // Area series are visited before line series. Null entries inside a collection are
            // skipped rather than dereferenced.
            foreach (AreaSeriesPolar areaSeries in m_listAreaSeriesPolar)
            {
                if (areaSeries != null)
                {
                    bRedrawNeeded |= areaSeries.SetSubNodeOwners(this);
                }
            }

            foreach (PointLineSeriesPolar lineSeries in m_listPolarLineSeries)
            {
                if (lineSeries != null)
                {
                    bRedrawNeeded |= lineSeries.SetSubNodeOwners(this);
                }
            }

            #endregion

            #region Sectors
            if (m_listSectors != null)
            {
                // Each non-null sector is given this view as owner, and its redraw request joins
                // the result.
                foreach (Sector sector in (IList<Sector>)m_listSectors ?? new Sector[] { })
                {
                    if (sector != null)
                    {
                        bRedrawNeeded |= sector.SetSubNodeOwners(this);
                    }
                }
            }

            // Fires on any change of sector count, adding or removing. Example: the stored count
            // is 2 and a third sector is added, so series draw data is freed, legend icons are
            // freed if the legend is visible, and 3 is stored. The next call with 3 sectors does
            // nothing. Swapping one sector for another keeps the count and is not detected here.
            if (m_listSectors != null 
                && m_listSectors.Count != m_iPreviousTimerSectorCount)
            {
                FreeAllSeriesDrawData(false);

                // Legend icon data is freed only when a legend box exists and is visible; an
                // absent or hidden legend is left alone.
                if (m_legendBox != null && m_legendBox.m_bVisible)
                    FreeAllLegendBoxIconData();

                m_iPreviousTimerSectorCount = m_listSectors.Count;
            }
            #endregion

            // Markers may be null, so ownership is passed only when a collection is present; null
            // entries are skipped.
            if (m_listEventMarkers != null)
            {
                foreach (PolarEventMarker eventMarker in (IList<PolarEventMarker>)m_listEventMarkers ?? new PolarEventMarker[] { })
                {
                    if (eventMarker != null)
                    {
                        bRedrawNeeded |= eventMarker.SetSubNodeOwners(this);
                    }
                }
            }

            // True when the base or any child visited above asked for a redraw.
            return bRedrawNeeded;
        }

        /// <summary>
        /// View owned things should de disposed
        /// Disposing is not done in destructor since that is (almost) always too late.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only an explicit dispose (disposing true) disposes the items of each collection and
            // the zoom options; the finalizer path only drops the references below.
            if (disposing)
            {
                if (m_listAreaSeriesPolar != null)
                {
                    m_listAreaSeriesPolar.DisposeAllAndClear();
                }
                if (m_listPolarLineSeries != null) 
                {
                    m_listPolarLineSeries.DisposeAllAndClear();
                }
                if (m_listEventMarkers != null)
                {
                    m_listEventMarkers.DisposeAllAndClear();
                }
                if (m_listSectors != null)
                {
                    m_listSectors.DisposeAllAndClear();
                }
                if (m_listAnnotations != null)
                {
                    m_listAnnotations.DisposeAllAndClear();
                }
                if (m_listIntensityGridSeries != null)
                {
                    m_listIntensityGridSeries.DisposeAllAndClear();
                }

                if (m_zoomPanOptions != null)
                {
                    m_zoomPanOptions.Dispose();
                }
            }
            // References are cleared in both paths, before base.Dispose. Afterwards the
            // series-list methods that do not null-check, such as GetDataBounds or
            // GetSeriesCollectionPolar(axis), cannot be used.
            m_zoomPanOptions = null;
            m_listSectors = null;
            m_listEventMarkers = null;
            m_listPolarLineSeries = null;
            m_listAreaSeriesPolar = null;
            m_listAnnotations = null;
            m_listIntensityGridSeries = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Internal method for transform chart to default state.
        /// </summary>
        internal override void PendingFreeLegendBoxIconData()
        {
            // The base runs first, then each sector frees its own legend icon data. No null-entry
            // check is made here, so the list is expected to hold no null sectors.
            base.PendingFreeLegendBoxIconData();

            #region Sectors
            if (m_listSectors != null)
            {
                foreach (Sector sector in (IList<Sector>)m_listSectors ?? new Sector[] { })
                {
                    sector.FreeLegendBoxIconData();
                }
            }
            #endregion
        }

        /// <summary>
        /// Releases all GPU resources related to Zoom
        /// </summary>
        protected override void FreeZoomDrawData()
        {
            // Only delegates to the base; the polar view frees no zoom draw data of its own.
            base.FreeZoomDrawData();
        }

        /// <summary>
        /// Creating legend box to chart. Legend box shows descriptions of points/curves
        /// </summary>
        protected override void CreateLegendBox()
        {
            // Any existing legend box is disposed before it is replaced, so only one legend owned
            // by this view stays alive.
            if (m_legendBox != null)
            {
                m_legendBox.Dispose();
            }

            // The new legend box is created with this view as its owner.
            m_legendBox = new LegendBoxPolar(this);

            // SetCurrentValue changes the effective property value without replacing its value
            // source, so a binding on LegendBox is kept; the property's registered change callback
            // still runs.
            SetCurrentValue(LegendBoxProperty, m_legendBox);
        }

        /// <summary>
        /// Creating ZoomPanOptions
        /// </summary>
        protected override void CreateZoomPanOptions()
        {
            // The old options are disposed here, before the field changes.
            if (m_zoomPanOptions != null)
            {
                m_zoomPanOptions.Dispose();
            }

            m_zoomPanOptions = new ZoomPanOptionsPolar(this);
            // The field already holds the new object when the property callback runs, so
            // SetZoomPanOptions sees the same reference and does nothing more. The old instance is
            // disposed exactly once, above.
            SetCurrentValue(ZoomPanOptionsProperty, m_zoomPanOptions);
        }

        /// <summary>
        /// Compares by reference, and an equal value is a no-op. Otherwise it disposes the current
        /// options, stores the new ones and links them to this view. Passing null leaves the field
        /// null, and GetZoomPadding then returns an empty Thickness.
        /// </summary>
        protected void SetZoomPanOptions(ZoomPanOptionsPolar value)
        {
            if (value != m_zoomPanOptions)
            {
                if (m_zoomPanOptions != null)
                {
                    m_zoomPanOptions.Dispose();
                }

                m_zoomPanOptions = value;
                if (m_zoomPanOptions != null)
                {
                    m_zoomPanOptions.SetSubNodeOwners(this);
                }
            }
        }

        /// <summary>
        /// Chart passed parameters for handling
        /// </summary>
        /// <param name="arg0">Object that called action</param>
        /// <param name="arg1">Value that action used</param>
        /// <param name="inAction">Action code</param>
        /// <param name="sActionName">Action Name</param>
        internal override void ChildPropertyChanged(object arg0, object arg1, uint inAction, string sActionName)
        {
            // Axes scaling divisions changed -> refresh sector amplitude labels
            if ((arg0 is AxisRoundBase) && ((inAction & 128) ==
                                     128))
            {
                // Only sectors whose m_axisPolar is the very axis object that raised the change
                // have their draw data freed; sectors on other axes are untouched.
                if (m_listSectors != null)
                {
                    foreach (Sector sector in (IList<Sector>)m_listSectors ?? new Sector[] { })
                    {
                        if (sector.m_axisPolar == arg0)
                        {
                            sector.FreeAllDrawData();
                        }
                    }
                }
            }

            // Axes scaling start/stop -> recalculate sector dimensions
            if (((inAction & 16) == 16) ||
                ((inAction & 64) == 64))
            {
                // This branch does not check the sender: any child whose action sets bit 16 or bit
                // 64 makes every sector free its legend icon data.
                if (m_listSectors != null)
                {
                    foreach (Sector sector in (IList<Sector>)m_listSectors ?? new Sector[] { })
                        sector.FreeLegendBoxIconData();
                }
            }

            // inAction is a bit mask and the three tests are independent. For example, inAction
            // 160 (128 | 32) from an axis runs only the first branch, because the sender is not a
            // Sector and bits 16 and 64 are clear.
            if (arg0 is Sector && (inAction & 32) == 32)
            {
                Sector sector = (Sector)arg0;
                sector.FreeAllDrawData();
            }

            // The base is called after the polar handling whatever branches ran, so base reactions
            // see sectors whose data has already been freed.
            base.ChildPropertyChanged(arg0, arg1, inAction, sActionName);
        }

        protected override bool HandleDeviceButtonDownAction(UserInteractiveDeviceEventArgs eventArguments,
            bool bIsOutsideGraphArea, UserInteractiveObject item)
        {
            // Stays false unless the base handler reports that the event was handled; a sector hit
            // returns directly instead.
            var bExit = false;
            
            //Legend box stuff... start

            if (item is LegendBoxRound)
            {
                //Get mouse coordinate in axis coordinates.
                var mouseCenter = m_chart.m_d2UserInteractiveDeviceEventCoord;
                // The event coordinate is truncated to int before it is compared with the legend
                // border rectangle and passed to the sectors.
                int X_Mouse = (int)mouseCenter.X;
                int Y_Mouse = (int)mouseCenter.Y;

                // All four bounds are inclusive, so a press exactly on the right or bottom edge
                // still counts as inside the legend.
                if (X_Mouse >= m_legendBox.m_borderRect.X &&
                   X_Mouse <= (m_legendBox.m_borderRect.Right) &&
                   Y_Mouse >= (m_legendBox.m_borderRect.Y) &&
                   Y_Mouse <= (m_legendBox.m_borderRect.Bottom))
                {
                    // look for pointed legend box item.
                    if (m_legendBox.m_bShowCheckboxes)
                    {
                        // In checkbox mode the first sector that claims the press returns true at
                        // once, and the base handler is not called, so no other object also reacts
                        // to this press.
                        if (m_listSectors != null)
                        {
                            foreach (Sector sector in (IList<Sector>)m_listSectors ?? new Sector[] { })
                            {
                                if (((LegendBoxObject)sector).HandleDeviceButtonClickedOnLegendBox(X_Mouse, Y_Mouse, m_legendBox, this))
                                {
                                    // this point / section / item / surface / etc was found
                                    return true;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without checkboxes, sectors handle legend presses only while
                        // m_bMoveFromSeriesTitle is false; otherwise the press goes to the base
                        // handler.
                        if (!m_legendBox.m_bMoveFromSeriesTitle && m_listSectors != null)
                        {
                            foreach (Sector sector in (IList<Sector>)m_listSectors ?? new Sector[] { })
                            {
                                if (((LegendBoxObject)sector).HandleDeviceButtonClickedOnLegendBoxNoCheckBox(X_Mouse, Y_Mouse, m_legendBox, this))
                                {
                                    // this point / section / item / surface / etc was found
                                    return true;
                                }
                            }
                        }
                    }
                }

            }

           

            //Legend box stuff... end

            bExit |= base.HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, item);

            // Reached only when no sector claimed the press, so the value is the base handler's
            // result.
            return bExit;
        }

        protected override void HandleDeviceButtonUpAction(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType,
            bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit, UserInteractiveObject item)
        {

            // Cleared when a sector consumes the release; the base release handling is then
            // skipped.
            bool bContinueBaseHandling = true;
            //Get mouse coordinate in axis coordinates.
            var mouseCenter = m_chart.m_d2UserInteractiveDeviceEventCoord;
            // Coordinates are read and truncated before the item type is checked, and are used
            // only in the legend branch.
            int X_Mouse = (int)mouseCenter.X;
            int Y_Mouse = (int)mouseCenter.Y;

            //Legend box stuff... start

            

            if (item is LegendBoxRound)
            {
                // The mode is read from the item's own m_bShowCheckboxes, while the sectors are
                // handed m_legendBox for their hit tests.
                if ((item as LegendBoxRound).m_bShowCheckboxes)
                {
                    if (m_listSectors != null)
                    {
                        foreach (Sector sector in (IList<Sector>)m_listSectors ?? new Sector[] { })
                        {
                            if (((LegendBoxObject)sector).HandleDeviceButtonUpOnLegendBox(X_Mouse, Y_Mouse, m_legendBox, this))
                            {
                                // Visibility is toggled only when the release set mtxgb (the entry pressed and released). The
                                // labels are cleared and the event is consumed in both cases.
                                if (m_legendBox.mtxgb != null)
                                {
                                    // The toggled field is also written to Sector.VisibleProperty
                                    // with SetCurrentValue, so the property and the field agree
                                    // and any binding on Visible is kept.
                                    sector.m_bVisible = !sector.m_bVisible;
                                    sector.SetCurrentValue(Sector.VisibleProperty, sector.m_bVisible);
                                }

                                // Draw data is freed in both cases, toggled or not, so the sector
                                // is rebuilt on the next render.
                                sector.FreeAllDrawData();
                                bExit = true;
                                bContinueBaseHandling = false;
                                // Stops at the first sector that claims the release; later sectors
                                // are not tested.
                                break;
                            }
                        }
                    }
                }
                else
                {
                    if (!m_legendBox.m_bMoveFromSeriesTitle && m_listSectors != null)
                    {
                        foreach (Sector sector in (IList<Sector>)m_listSectors ?? new Sector[] { })
                        {
                            if (((LegendBoxObject)sector).HandleDeviceButtonUpOnLegendBoxNoCheckboxes(X_Mouse, Y_Mouse, m_legendBox, this))
                            {
                                // Without checkboxes a matching release is consumed without any
                                // change of visibility.
                                bExit = true;
                                bContinueBaseHandling = false;
                                break;
                            }
                        }
                    }
                }
            }

            

            //Legend box stuff... end

            if (bContinueBaseHandling)
            {
                // Runs only when no sector consumed the release; bExit and bMousedObjectFirst are
                // passed by reference so the base can update the caller's flags.
                base.HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst,
                    ref bExit, item);
            }
        }

        protected override bool DeviceButtonDownCheck(ObjectType type,
            UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, bool front = true)
        {
            if (type == ObjectType.Sectors)
            {
                // Walks sectors from the last index down. A null list gives a start index of -1,
                // so the loop body never runs.
                for (var i = (m_listSectors != null ? m_listSectors.Count : 0) - 1; i >= 0; --i)
                {
                    var itm = m_listSectors[i];
                    if (itm.m_bIsBehind != !front)
                    {
                        // The first sector that handles the press ends the search with true, and
                        // the base check is not made.
                        if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, itm))
                            return true;
                    }
                }
            }

            // Reached for other object types, or for sectors when none handled the press.
            return base.DeviceButtonDownCheck(type, eventArguments, bIsOutsideGraphArea, front);
        }

        protected override void DeviceButtonUpCheck(ObjectType type,
            UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType,
            bool bIsOutsideGraphArea, ref bool interactedObjectFirst, ref bool bExit, bool front = true)
        {
            if (type == ObjectType.Sectors)
            {
                // Same reverse walk as the press check, but with no early exit.
                for (var i = (m_listSectors != null ? m_listSectors.Count : 0) - 1; i >= 0; --i)
                {
                    var itm = m_listSectors[i];
                    if (itm.m_bIsBehind != front)
                    {
                        // Every sector that passes the filter gets the release; bExit and
                        // interactedObjectFirst gather results across them by reference.
                        HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea,
                                                   ref interactedObjectFirst, ref bExit, itm);
                    }
                }
            }

            // Called even after sectors were processed, with the updated ref flags.
            base.DeviceButtonUpCheck(type, eventArguments, eventType, bIsOutsideGraphArea, ref interactedObjectFirst, ref bExit, front);
        }

        protected override bool DeviceButtonClickCheck(ObjectType type, UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, bool front = true)
        {
            if (type == ObjectType.Sectors)
            {
                for (var i = (m_listSectors != null ? m_listSectors.Count : 0) - 1; i >= 0; --i)
                {
                    var itm = m_listSectors[i];
                    if (itm.m_bIsBehind != front)
                    {
                        // Each candidate updates its interaction state from the click, with the
                        // position-over status left Unknown.
                        itm.InteractiveDeviceStateChanged(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bIsOutsideGraphArea, false);
                        // The first sector that leaves the Idle state becomes the moused object,
                        // and the search stops with true.
                        if (itm.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_mousedObject.Item = itm;
                            return true;
                        }
                    }
                }
            }

            return base.DeviceButtonClickCheck(type, eventArguments, eventType, bIsOutsideGraphArea, front);
        }

        protected override bool HandleDeviceMoved(ObjectType type,
            UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea,
            UserInteractiveObject mibHandled, bool front = true)
        {
            if (type == ObjectType.Sectors)
            {
                for (var i = (m_listSectors != null ? m_listSectors.Count : 0) - 1; i >= 0; --i)
                {
                    var itm = m_listSectors[i];
                    // The object already handled by the caller (mibHandled) is skipped by
                    // reference, so it does not receive the same move twice.
                    if (itm.m_bIsBehind != front && ReferenceEquals(itm, mibHandled) == false)
                    {
                        if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, itm))
                            return true;
                    }
                }
            }
            // Reached when no sector consumed the move or the type is not Sectors.
            return base.HandleDeviceMoved(type, eventArguments, bIsOutsideGraphArea, mibHandled, front);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Name of event handler
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns the same fixed text for every derived view.
            return "ViewPolar";
        }

        /// <summary>
        /// Test if series/item lists have changed.
        /// </summary>
        /// <returns></returns>
        internal override bool mtzeg() // lists changed -> legend icons freed
        {
            // Starts from the base result. Each list below is still checked after an earlier
            // change was found, so all stored counts are refreshed in a single call.
            var bChanged = base.mtzeg();

            // Example: area count goes from 0 to 2 while the line count stays 1; the result is
            // true, 2 is stored, and the line counter is unchanged.
            if(m_listAreaSeriesPolar != null && m_previousAreaSeriesCount != m_listAreaSeriesPolar.Count)
            {
                bChanged = true;
                m_previousAreaSeriesCount = m_listAreaSeriesPolar.Count;
            }

            if (m_listPolarLineSeries != null && m_previousPointLineSeriesCount != m_listPolarLineSeries.Count)
            {
                bChanged = true;
                m_previousPointLineSeriesCount = m_listPolarLineSeries.Count;
            }

            // Uses its own counter, separate from m_iPreviousTimerSectorCount, so this check and
            // the one in SetSubNodeOwners do not cancel each other.
            if (m_listSectors != null && m_previousSectorCount != m_listSectors.Count)
            {
                bChanged = true;
                m_previousSectorCount = m_listSectors.Count;
            }

            return bChanged;
        }

        /// <summary>
        /// Polar view returns collection of markers if such exists
        /// </summary>
        /// <param name="bReverse">Flag for stating should enumerator return elements in reverse order</param>
        /// <returns>Collection of markers</returns>
        internal override IEnumerator<RoundEventMarkerBase> GetEventMarkerEnumerator(bool bReverse = false)
        {
            // Wraps the marker list in an enumerator that can walk it backwards.
            if (m_listEventMarkers != null)
            {
                return new MultiListEnumerator<RoundEventMarkerBase>(m_listEventMarkers, bReverse);
            }
            // Returns null, not an empty enumerator, when no marker collection is set; callers
            // have to test for null.
            return null;
        }

        internal override MultiList<AnnotationRound> GetAnnotations(
            bool bReverse = false)
        {
            MultiList<AnnotationRound> enm;
            // Never returns null; the reverse flag is set only when an annotation list exists.
            if (m_listAnnotations != null)
            {
                enm = new MultiList<AnnotationRound>(m_listAnnotations);
                enm.ReverseOrder = bReverse;
            }
            else
            {
                // An empty MultiList stands for no annotations, so callers can enumerate without a
                // null test.
                enm = new MultiList<AnnotationRound>();
            }
            return enm;
        }

        internal override List<RoundItemBase> GetAllSeries()
        {
            // The resulting order is intensity grids, then point-line series, then area series.
            List<RoundItemBase> allSeries = new List<RoundItemBase>();
            // Intensity grids first.
            if (m_listIntensityGridSeries != null)
                allSeries.AddRange(m_listIntensityGridSeries);
            // Line and area series are taken from GetSeriesCollectionPolar, which gives the same
            // order that GetDataBounds uses.
            allSeries.AddRange(GetSeriesCollectionPolar());
            return allSeries;
        }

        #endregion

        #region Internal methods

        internal List<SeriesBasePolar> GetSeriesCollectionPolar()
        {
            
            // Line series are added before area series, copied by index into a new list, so
            // changing the result does not touch the view's collections.
            List<SeriesBasePolar> list = new List<SeriesBasePolar>();

            int count = 0;
            if (m_listPolarLineSeries != null)
            {
                // The same count variable is reused for both lists; a null list simply adds
                // nothing.
                count = m_listPolarLineSeries.Count;
                for (int i = 0; i < count; i++)
                {
                    list.Add(m_listPolarLineSeries[i]);
                }
            }
            if (m_listAreaSeriesPolar != null)
            {
                count = m_listAreaSeriesPolar.Count;
                for (int i = 0; i < count; i++)
                {
                    list.Add(m_listAreaSeriesPolar[i]);
                }
            }
            
            return list;
        }

        /// <summary>
        /// Picks series whose m_axisPolar is the given axis object, compared by reference. Neither
        /// list is null-checked, which relies on the change callbacks keeping them non-null until
        /// Dispose.
        /// </summary>
        internal List<SeriesBasePolar> GetSeriesCollectionPolar(AxisPolar axis)
        {
            List<SeriesBasePolar> list = new List<SeriesBasePolar>();

            foreach (var serie in m_listPolarLineSeries)
            {
                if (serie.m_axisPolar == axis)
                    list.Add(serie);
            }
            foreach (var serie in m_listAreaSeriesPolar)
            {
                if (serie.m_axisPolar == axis)
                    list.Add(serie);
            }

            return list;
        }



        /// <summary>
        /// Computes the screen-space bounding box of every autofit point of the line and area
        /// series, leaving out points that are clipped by the circle.
        /// </summary>
        protected override RectangleXYF GetDataBounds()
        {
            PointFloat min, max, zero = new PointFloat { };
            min = max = zero;

            bool isFirstSet = true;
            int len;
            SeriesBasePolar series;
            // Both counts are read once up front; the lists must be non-null here.
            int seriesPolarLineCount = m_listPolarLineSeries.Count;
            int seriesPolarAreaCount = m_listAreaSeriesPolar.Count;
            PolarSeriesPoint point;
            var polarCenterCoord = DrawingCenter;
            // The radius is half of mtyiv and is compared squared with squared distances, so no
            // square root is needed per point.
            var clipRadius = Math.Pow(mtyiv / 2, 2);

            // One index walks both lists. Example: with 2 line and 3 area series, j runs 0 to 4,
            // and j = 3 selects area series 3 - 2 = 1.
            for (var j = 0; j < seriesPolarLineCount + seriesPolarAreaCount; j++)
            {
                if (j < seriesPolarLineCount)
                {
                    series = m_listPolarLineSeries[j];
                }
                else
                {
                    series = m_listAreaSeriesPolar[j - seriesPolarLineCount];
                }

                // Series with IncludeInAutoFit false contribute no points at all.
                if (series.IncludeInAutoFit)
                {
                    len = series.Points.Length;
                    for (var i = 0; i < len; ++i) 
                    {
                        point = series.Points[i];

                        // The variable zero is reused to hold the current point converted to
                        // screen coordinates by the series' own axis.
                        zero = series.m_axisPolar.ValueToCoord(point, false);
                        // Only a point strictly beyond the clip radius is dropped; a point exactly
                        // on it is still counted.
                        if (series.ClipInsideGraph && (ElvaRo.WPF.ChartingMVVM.Extensions.ConversionExtensions.DistanceSquared(zero, polarCenterCoord) > clipRadius))
                            continue;

                        // The first accepted point seeds both min and max, so the box does not
                        // include the default origin.
                        if (isFirstSet)
                        {
                            min = max = zero;
                            isFirstSet = false;
                        }

                        if (zero.X < min.X)
                        {
                            min.X = zero.X;
                        }

                        if (zero.Y < min.Y)
                        {
                            min.Y = zero.Y;
                        }

                        if (zero.X > max.X)
                        {
                            max.X = zero.X;
                        }

                        if (zero.Y > max.Y)
                        {
                            max.Y = zero.Y;
                        }
                    }
                }
            }
            
            // Width and height are max minus min. If no point was accepted, min and max stay at
            // the default PointFloat and the result is a zero-size rectangle at that point.
            zero = (max.ToRD() - min.ToRD()).ToWpf();
            return new RectangleXYF(min.X, min.Y, zero.X, zero.Y);
        }

        internal override ElvaRo.RenderingDefinitions.PointFloat FindClosestPoint(ElvaRo.RenderingDefinitions.PointFloat locationInWCS, SeriesBaseRound series, out double distance)
        {
            double dMin = double.NaN;
            double distTemp = double.NaN;
            ElvaRo.RenderingDefinitions.PointFloat point;
            ElvaRo.RenderingDefinitions.PointFloat result = new ElvaRo.RenderingDefinitions.PointFloat(float.NaN, float.NaN);

            var seriesPolar = series as SeriesBasePolar;
            if (seriesPolar == null)
            {
                // Only SeriesBasePolar is supported; any other series type throws
                // ArgumentException with an empty message.
                throw new ArgumentException("");
            }
            int count = seriesPolar.Points.Length;

            var polarCenterCoord = DrawingCenter;
            // Clipping here compares against mtyiw squared, taken directly rather than halved as
            // in GetDataBounds.
            var clipRadius = mtyiw;


            bool ClipInsideGraph = series.ClipInsideGraph;
            var clipRadiusSquared = Math.Pow(clipRadius, 2);

            for (var i = 0; i < count; i++)
            {
                var seriesPoint = seriesPolar.m_PreCalculatedPF[i];
                // Uses the precalculated screen coordinates; a point at or beyond the clip radius
                // (>=) is skipped.
                if (ClipInsideGraph && (polarCenterCoord.DistanceSquared(seriesPoint) >= clipRadiusSquared))
                        continue;

                point = seriesPoint;
                distTemp = locationInWCS.DistanceSquared(point);
                // The NaN seed lets the first unclipped point always win; on equal distance the
                // earlier point is kept.
                if (double.IsNaN(dMin) || distTemp < dMin)
                {
                    dMin = distTemp;
                    result = point;
                }
            }

            // The returned distance is the squared distance. If every point was clipped or the
            // series is empty, the distance is NaN and the result is the (NaN, NaN) point.
            distance = dMin;
            return result;
        }

        // The form SeriesBasePolar :410 calls: distance, angle, amplitude, and the nearest index as the result, -1 when
        // none; polar points have no Z, so it stays local.
        internal override int muehq(ElvaRo.RenderingDefinitions.PointFloat locationInWCS, SeriesBaseRound series,
            out double distance, out double sampleValueX, out double sampleValueY)
        {
            double sampleValueZ;
            var seriesPolar = series as SeriesBasePolar;
            if (seriesPolar == null)
            {
                throw new ArgumentException("");
            }
            // This counts with m_iPointCount, while FindClosestPoint uses Points.Length.
            int count = seriesPolar.m_iPointCount;
            var mouseF = locationInWCS;
            var polarCenterCoord = DrawingCenter;
            var clipRadius = mtyiw;


            bool ClipInsideGraph = series.ClipInsideGraph;
            var clipRadiusSquared = Math.Pow(clipRadius, 2);
            // -1 marks that no point was found; Double.MaxValue lets the first unclipped point
            // win, and ties keep the lower index.
            var itemIndex = -1;
            var minDistance = Double.MaxValue;
            for (var i = 0; i < count; i++)
            {
                var seriesPoint = seriesPolar.m_PreCalculatedPF[i];
                if (ClipInsideGraph && (polarCenterCoord.DistanceSquared(seriesPoint) >= clipRadiusSquared))
                    continue;

                // Squared distances are compared, which gives the same nearest point as true
                // distances without a square root.
                double distanceNext = mouseF.DistanceSquared(seriesPoint);
                if (distanceNext < minDistance)
                {
                    itemIndex = i;
                    minDistance = distanceNext;
                }
            }

            // The angle and amplitude come from m_aPoints at the same index as the winning
            // precalculated coordinate; distance is the squared screen distance.
            if (itemIndex >= 0)
            {
                distance = minDistance;
                sampleValueX = seriesPolar.m_aPoints[itemIndex].Angle;
                sampleValueY = seriesPolar.m_aPoints[itemIndex].Amplitude;
                sampleValueZ = double.NaN;
            }
            else
            {
                distance = double.NaN;
                sampleValueX = double.NaN;
                sampleValueY = double.NaN;
                sampleValueZ = double.NaN;
            }
            return itemIndex;
        }

        internal override IEnumerator GetLegedBoxObjectContainersIterator()
        {
            // The legend walks line series, then area series, then sectors, in that order.
            return new MultiListEnumerator(new IList[]
            {
                m_listPolarLineSeries, m_listAreaSeriesPolar,   m_listSectors
            }, false);
        }
        
        /// <summary>
        /// Zooms charts using mouse wheel - in case of chart does't need individual zooms, then this is used instead.
        /// </summary>
        /// <param name="zoomIn">is zooming in</param>
        /// <param name="axis">Axis where zooming occurs</param>
        protected void WheelPanOnAxis(bool zoomIn, AxisPolar axis)
        {
            // Shifts the amplitude range by 1% of its span while keeping the span. Example: range
            // 0 to 50 becomes 0.5 to 50.5 when zooming in and -0.5 to 49.5 when zooming out.
            int mult = (zoomIn) ? 1 : -1;
            double amp = (axis.m_dMaxAmplitude - axis.m_dMinAmplitude);
            double start = axis.m_dMinAmplitude + mult * amp / 100d;
            axis.SetRange(start, start + amp);
        }

        /// <summary>
        /// Zooms charts using mouse wheel - should be used if chart has individual zooms. If not, then WheelPanOnAxis should be used instead.
        /// </summary>
        /// <param name="zoomIn">is zooming in</param>
        /// <param name="axis">Axis where zooming occurs</param>
        /// <param name="iCoordX">Mouse X coordinate</param>
        /// <param name="iCoordY">Mouse Y coordinate</param>
        protected void WheelZoomOnAxis(bool zoomIn, AxisPolar axis, int iCoordX, int iCoordY)
        {
            // Geometry of the axis circle: centre, outer radius from the grid diameter, and inner
            // radius as a percentage of the outer one.
            var outerCircleX = axis.PointCenter.X;
            var outerCircleY = axis.PointCenter.Y;
            var outerCircleRadius = axis.m_dGridDiameterMax / 2;

            var innerCircleRadius = axis.m_innerCircleRadiusPercentage * outerCircleRadius / 100d;

            var distance = Math.Sqrt(Math.Pow(outerCircleX - iCoordX, 2) + Math.Pow(outerCircleY - iCoordY, 2));

            // Each wheel step divides the span by 1.1 when zooming in and multiplies it by 1.1
            // when zooming out; 110 becomes 100 in, or 121 out.
            var rangeI = 11.0f/10.0f;
            var axe = axis.m_dMaxAmplitude - axis.m_dMinAmplitude;
            var axeI = (zoomIn) ? (axe / rangeI) : axe * rangeI;

            // amplitudeValue is the amplitude under the cursor; the angle output is not used.
            axis.CoordToValue(iCoordX, iCoordY, outerCircleRadius, out var y, out var amplitudeValue, false);

            // The update counter is raised under the chart's rendering lock before SetRange and
            // lowered after it, so SetRange runs while the count is above zero; the lock covers
            // only the counter changes.
            lock (m_chart.m_renderingStateLock)
                m_chart.m_iBeginEndUpdateCount++;

            // coef is 1 at the inner circle and 0 at the outer edge. Example: outer radius 100,
            // inner radius 0, cursor at distance 50 gives coef 0.5.
            double coef = (outerCircleRadius - distance) / (outerCircleRadius - innerCircleRadius);

            // The new range has width axeI and keeps amplitudeValue at the cursor's relative
            // radius. Example: value 55, span 100, coef 0.5 gives 5 to 105; at the outer edge
            // (coef 0) the value becomes the new maximum.
            axis.SetRange(amplitudeValue - axeI * (1 - coef), amplitudeValue + axeI * coef);


            lock (m_chart.m_renderingStateLock)
                m_chart.m_iBeginEndUpdateCount--;
        }

        internal override ZoomPanOptionsRound GetZoomPanOptions()
        {
            // Hands out the polar options as the round base type; the value can be null.
            return m_zoomPanOptions;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// When zoom padding is changed, variable "m_recFinalGraphSize" should be recalculated 
        /// </summary>
        protected override void CalcMarginEffects()
        {
            // The base margin work runs first, and the zoom pad area is then derived from its
            // margins.
            base.CalcMarginEffects();

            // Left equals margin plus padding, and width equals view width minus both margins and
            // both paddings. Example: width 800, margins 10 and 10, padding 5 and 5 gives left 15
            // and width 770. m_zoomPanOptions must be non-null here.
            m_rectZoomPadArea = new RectangleRD((float)(m_margins.Left + m_zoomPanOptions.m_ppZoomPadding.Left), (float)(m_margins.Top + m_zoomPanOptions.m_ppZoomPadding.Top), (float)(ViewSize.X - m_margins.Right - m_margins.Left - m_zoomPanOptions.m_ppZoomPadding.Left - m_zoomPanOptions.m_ppZoomPadding.Right), (float)(ViewSize.Y - m_margins.Bottom - m_margins.Top - m_zoomPanOptions.m_ppZoomPadding.Top - m_zoomPanOptions.m_ppZoomPadding.Bottom));
        }

        protected override Thickness GetZoomPadding()
        {
            // Without zoom options the padding is a zero Thickness instead of a null dereference.
            return m_zoomPanOptions == null ? new Thickness() : m_zoomPanOptions.m_ppZoomPadding;
        }

        #endregion

        #region class methods

        #region DependencyProperty handling methods

        internal static void OnSectorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Casts with as, so the view is assumed to be a ViewPolarBase.
            var view = d as ViewPolarBase;
            var newValue = e.NewValue as SectorCollection;
            var oldValue = e.OldValue as SectorCollection;

            // Compares the old and new values from the event arguments, not the field, and does
            // nothing when they are the same reference.
            if (oldValue != newValue)
            {
                // Stores the new value as is, including null; no empty collection is substituted
                // for sectors.
                view.m_listSectors = newValue;
                if (oldValue != null)
                {
                    // The old collection loses its owner and its change hook before the new one is
                    // hooked.
                    oldValue.Owner.Target = null;
                    oldValue.UnHookCollectionChangedHandler();
                }
                if (newValue != null)
                {
                    newValue.Owner.Target = view;
                    newValue.HookCollectionChangedHandler();
                    foreach (var change in newValue)
                    {
                        // Sectors already in the new collection are linked to this view, because
                        // the hook only covers later changes.
                        change.SetSubNodeOwners(view);
                    }
                }
                // Invalidation runs only when the collection really changed.
                view.InvalidateChart(0u, null);
            }
        }

        internal static void OnSeriesPolarLineChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewPolarBase view = (ViewPolarBase)d;
            PointLineSeriesPolarCollection type = (PointLineSeriesPolarCollection)e.NewValue;
            // The same non-null collection is a no-op. Null over null falls through, so the field
            // ends up as an empty collection.
            if (view.m_listPolarLineSeries == type
                && type != null)
            {
                return;
            }

            // The collection being replaced is unhooked and released from ownership first.
            if (view.m_listPolarLineSeries != null)
            {
                view.m_listPolarLineSeries.UnHookCollectionChangedHandler();
                view.m_listPolarLineSeries.Owner.Target = null;
            }

            view.m_listPolarLineSeries = type;

            if (view.m_listPolarLineSeries != null)
            {
                // type and the field are the same object here, so the owner and hook apply to the
                // stored collection.
                type.Owner.Target = view;
                type.HookCollectionChangedHandler();
                foreach (var area in view.m_listPolarLineSeries)
                {
                    area.SetSubNodeOwners(view);
                }
            }
            else
            {
                // The empty substitute is neither owned nor hooked, and it is not written back to
                // the property, which stays null.
                view.m_listPolarLineSeries = new PointLineSeriesPolarCollection();
            }

            // Passes 32u to InvalidateChart, unlike the other callbacks, and frees no series draw
            // data here.
            view.InvalidateChart(32u, null);
        }

        internal static void GridSeries_Change(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Follows the same swap pattern as OnSeriesAreaPolarChanged, with a direct cast of the
            // sender.
            ViewPolarBase instance = (ViewPolarBase)sender;
            IntensityGridSeriesPolarCollection newValue = (IntensityGridSeriesPolarCollection)e.NewValue;
            if (instance.m_listIntensityGridSeries == newValue && newValue != null)
                return;

            if (instance.m_listIntensityGridSeries != null)
            {
                instance.m_listIntensityGridSeries.Owner.Target = null;
                instance.m_listIntensityGridSeries.UnHookCollectionChangedHandler();
            }
            instance.m_listIntensityGridSeries = newValue;
            if (instance.m_listIntensityGridSeries != null)
            {
                instance.m_listIntensityGridSeries.Owner.Target = instance;
                instance.m_listIntensityGridSeries.HookCollectionChangedHandler();
                foreach (IntensityGridSeriesPolar iBaseSeries in instance.m_listIntensityGridSeries)
                    iBaseSeries.SetSubNodeOwners(instance);
            }
            else
            {
                instance.m_listIntensityGridSeries = new IntensityGridSeriesPolarCollection();
            }
            // Series draw data is freed before invalidating, so existing series are drawn again
            // with the new grid set.
            instance.FreeAllSeriesDrawData(false);
            instance.InvalidateChart(0u, null);
        }

        internal static void OnSeriesAreaPolarChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The same non-null collection returns early; otherwise the old list is released and
            // the new one, or an empty substitute, is hooked.
            ViewPolarBase view = (ViewPolarBase)d;
            AreaSeriesPolarCollection type = (AreaSeriesPolarCollection)e.NewValue;
            if (view.m_listAreaSeriesPolar == type
                && type != null)
            {
                return;
            }

            if (view.m_listAreaSeriesPolar != null)
            {
                view.m_listAreaSeriesPolar.Owner.Target = null;
                view.m_listAreaSeriesPolar.UnHookCollectionChangedHandler();
            }

            view.m_listAreaSeriesPolar = type;

            if (view.m_listAreaSeriesPolar != null)
            {
                view.m_listAreaSeriesPolar.Owner.Target = view;
                view.m_listAreaSeriesPolar.HookCollectionChangedHandler();
                foreach (var area in view.m_listAreaSeriesPolar)
                {
                    area.SetSubNodeOwners(view);
                }
            }
            else
            {
                view.m_listAreaSeriesPolar = new AreaSeriesPolarCollection();
            }
            // Freeing series draw data before invalidating makes the chart rebuild all series
            // geometry on the next render.
            view.FreeAllSeriesDrawData(false);
            view.InvalidateChart(0u, null);
        }

        internal static void OnMarkersPolarChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Follows the sector callback: compares the event's old and new values and stores null
            // as given.
            ViewPolarBase view = d as ViewPolarBase;
            PolarEventMarkerCollection newValue = e.NewValue as PolarEventMarkerCollection;
            PolarEventMarkerCollection oldValue = e.OldValue as PolarEventMarkerCollection;

            if (oldValue != newValue)
            {
                // The old collection is released from ownership, and its markers stay with it.
                view.m_listEventMarkers = newValue;
                if (oldValue != null)
                {
                    oldValue.Owner.Target = null;
                    oldValue.UnHookCollectionChangedHandler();
                }
                if (newValue != null)
                {
                    newValue.Owner.Target = view;
                    newValue.HookCollectionChangedHandler();
                    foreach (PolarEventMarker eventMarker in newValue)
                    {
                        eventMarker.SetSubNodeOwners(view);
                    }
                }
                // Unlike the sector callback, a marker change also frees all series draw data
                // before invalidating.
                view.FreeAllSeriesDrawData(false);
                view.InvalidateChart(0u, null);
            }
        }

        internal static void OnAnnotations(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Uses a direct cast, so a wrong sender or value type throws.
            ViewPolarBase view = (ViewPolarBase)d;
            AnnotationPolarCollection newValue = (AnnotationPolarCollection)e.NewValue;
            // Returns early when the same non-null collection is set again, or when null is set
            // while the field is already null. Null over an existing list falls through, unhooks
            // it and substitutes an empty one.
            if (view.m_listAnnotations != null)
            {
                if (newValue != null && view.m_listAnnotations == newValue) return;
            }
            else if (newValue == null)
            {
                return;
            }
            if (view.m_listAnnotations != null)
            {
                view.m_listAnnotations.Owner.Target = null;
                view.m_listAnnotations.UnHookCollectionChangedHandler();
            }

            view.m_listAnnotations = newValue;

            if (view.m_listAnnotations != null)
            {
                view.m_listAnnotations.Owner.Target = view;
                view.m_listAnnotations.HookCollectionChangedHandler();
                foreach (var annotation in view.m_listAnnotations)
                {
                    annotation.SetSubNodeOwners(view);
                }
            }
            else
            {
                // The empty substitute is not hooked and is not stored back into the property.
                view.m_listAnnotations = new AnnotationPolarCollection();
            }

            view.InvalidateChart(0u, null);
        }

        internal static void OnZoomPanOptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var owner = (ViewPolarBase)d;

            // All options handling, including disposal of the previous object, happens in
            // SetZoomPanOptions.
            owner.SetZoomPanOptions((ZoomPanOptionsPolar)e.NewValue);
        }

        #endregion DependencyProperty handling methods

        #endregion class methods

        #region Freezable Clones

        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            // The base clone runs first; then the area, line and timer sector counters are copied,
            // so the clone's change detection starts from the source's counts.
            base.ClonePrivates(sourceFreezable);

            // The source is cast with as and used without a null check, so it must be a
            // ViewPolarBase.
            var s = sourceFreezable as ViewPolarBase;

            m_previousAreaSeriesCount = s.m_previousAreaSeriesCount;

            m_previousPointLineSeriesCount = s.m_previousPointLineSeriesCount;

            m_iPreviousTimerSectorCount = s.m_iPreviousTimerSectorCount;


        }


        #endregion
    }
}
