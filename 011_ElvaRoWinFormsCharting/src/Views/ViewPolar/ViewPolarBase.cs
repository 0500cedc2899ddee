/*
 * Keeps the polar chart view's own content on top of the round view: lists of point line series,
 * area series, event markers, annotations and sectors, plus the zoom and pan options. Each list
 * setter hands the old list to DisposeAllAndClear, stores the new list, links each non-null child
 * back to the view and raises a property change. Stored counts are compared with the live list
 * counts in PropagatePropertyChangedEvent and IsSeriesPolar, which detects items added or removed
 * straight through a list getter. Pointer handlers walk sectors from the last entry to the first
 * and let the base class handle anything left. Helpers compute data bounds and nearest points from
 * precalculated pixel positions, and handle mouse wheel zoom and pan on a polar axis.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.SeriesPolar;
using ElvaRo.WinForms.Charting.SeriesRound;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewRound;
using ElvaRo.WinForms.CustomizeGUI;
using System.Linq;
namespace ElvaRo.WinForms.Charting.Views.ViewPolar
{
    /// <summary>
    /// Three of the count fields below are NonSerialized and start at zero after deserialization,
    /// so the first IsSeriesPolar call afterwards reports a change for any non-empty list.
    /// m_iPreviousTimerSectorCount has no such attribute and is serialized with the view.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Polar chart view's base class.")]
    public abstract class ViewPolarBase : ViewRoundBase
    {
        #region fields
        /// <summary>Previous frame's series count</summary>
        [NonSerialized]
#pragma warning disable IDE0032 // Use auto property
        private int m_iPreviousTimerLineSeriesCount;
#pragma warning restore IDE0032 // Use auto property

        /// <summary>Previous frame's series count</summary>
        [NonSerialized]
#pragma warning disable IDE0032 // Use auto property
        private int m_iPreviousTimerAreaSeriesCount;
#pragma warning restore IDE0032 // Use auto property

        /// <summary>Previous polar check's sector count</summary>
        [NonSerialized]
#pragma warning disable IDE0032 // Use auto property
        private int m_iPreviousPolarCheckSectorCount;
#pragma warning restore IDE0032 // Use auto property

        /// <summary>Previous frame's sector count</summary>
        private int m_iPreviousTimerSectorCount;

        /// <summary>Zoom and scroll rules</summary>
        protected ZoomPanOptionsPolar m_zoomPanOptions;

        /// <summary>Point line series (PolarLineSeriesPolar) list</summary>
        internal List<PointLineSeriesPolar> m_listPolarLineSeries = new List<PointLineSeriesPolar>();

        /// <summary>Area series list</summary>
        internal List<AreaSeriesPolar> m_listAreaSeriesPolar = new List<AreaSeriesPolar>();

        /// <summary>Event marker list</summary>
        internal List<PolarEventMarker> m_listEventMarkers = new List<PolarEventMarker>();

        /// <summary>Annotation list</summary>
        internal List<AnnotationPolar> m_listAnnotations = new List<AnnotationPolar>();

        /// <summary>Sector zone list</summary>
        internal List<Sector> m_listSectors = new List<Sector>();
        #endregion fields

        #region constructors

        /// <summary>New polar view</summary>
        internal ViewPolarBase()
            : base()
        {
        }

        /// <summary>New polar view</summary>
        /// <param name="owner">Owner chart</param>
        internal ViewPolarBase(LanneRen owner) : base(owner)
        {
        }

        /// <summary>View setup
        /// </summary>
        protected override void Construct()
        {
            // Adds no setup of its own; everything comes from ViewRoundBase.Construct.
            base.Construct();
        }
        #endregion constructors

        #region Properties

        /// <summary>
        /// Polar point line series list
        /// </summary>
        [Category("ChartSeriesPolar")]
        [Description("Polar point line series list")]
        public List<PointLineSeriesPolar> PointLineSeries
        {
            // Returns the live list, so Add or Remove calls on it skip the setter. Those changes
            // are picked up later by the count checks in IsSeriesPolar.
            get
            {
                return this.m_listPolarLineSeries;
            }
            set
            {
                // The outgoing list goes through DisposeAllAndClear before the new list replaces
                // it.
                if (m_listPolarLineSeries != null)
                    m_listPolarLineSeries.DisposeAllAndClear();

                // Stores the caller's list instance itself, so later edits the caller makes to
                // that list are seen by the view.
                m_listPolarLineSeries = value;
                if (this.m_listPolarLineSeries != null)
                {
                    // Links each non-null series back to this view so that its changes reach this
                    // view's OnPropertyChanged. Null entries are skipped.
                    foreach (PointLineSeriesPolar pls in this.m_listPolarLineSeries)
                        if (pls != null)
                            pls.PropagatePropertyChangedEvent(this);
                }
                else
                {
                    // A null assignment becomes an empty list, so after any set the getter returns
                    // a list rather than null.
                    this.m_listPolarLineSeries = new List<PointLineSeriesPolar>();
                }
                // The drawing cache is invalidated before listeners are told about the change, so
                // they see the new series.
                InvalidateCache(false);
                // Type 0 matches none of the bit tests in this class's OnPropertyChanged, so the
                // event goes straight to the base handling.
                OnPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Polar area series list
        /// </summary>
        [Category("ChartSeriesPolar")]
        [Description("Polar area series list")]
        public List<AreaSeriesPolar> AreaSeries
        {
            get
            {
                return this.m_listAreaSeriesPolar;
            }
            set
            {
                // Same replacement sequence as PointLineSeries: the old list is cleared through
                // DisposeAllAndClear, the new one is stored and each non-null area series is
                // linked back.
                if (m_listAreaSeriesPolar != null)
                    m_listAreaSeriesPolar.DisposeAllAndClear();

                m_listAreaSeriesPolar = value;
                if (this.m_listAreaSeriesPolar != null)
                {
                    foreach (AreaSeriesPolar aps in this.m_listAreaSeriesPolar)
                        if (aps != null)
                            aps.PropagatePropertyChangedEvent(this);
                }
                else
                {
                    // A null value is turned into an empty list so that the loops in
                    // PropagatePropertyChangedEvent and GetDataBounds, which do not check this
                    // field for null, still find a list.
                    this.m_listAreaSeriesPolar = new List<AreaSeriesPolar>();
                }
                InvalidateCache(false);
                OnPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Polar markers
        /// </summary>
        [Category("Polar chart")]
        [Description("Polar markers")]
        public List<PolarEventMarker> Markers
        {
            get
            {
                return this.m_listEventMarkers;
            }
            set
            {
                // Marker list replacement follows the same order as the series setters, including
                // the cache invalidation.
                if (m_listEventMarkers != null)
                    m_listEventMarkers.DisposeAllAndClear();

                m_listEventMarkers = value;
                if (this.m_listEventMarkers != null)
                {
                    foreach (PolarEventMarker pem in this.m_listEventMarkers)
                        if (pem != null)
                            pem.PropagatePropertyChangedEvent(this);
                }
                else
                {
                    // A null assignment becomes an empty list; GetMarkerEnumeratorForDataPoints
                    // returns null only when this field itself is null.
                    this.m_listEventMarkers = new List<PolarEventMarker>();
                }
                InvalidateCache(false);
                OnPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>Annotations list.</summary>
        [Description("Annotations list.")]
        public List<AnnotationPolar> Annotations
        {
            get
            {
                return this.m_listAnnotations;
            }
            set
            {
                // Annotations are replaced like the other lists, but this setter does not call
                // InvalidateCache.
                if (m_listAnnotations != null)
                    m_listAnnotations.DisposeAllAndClear();

                m_listAnnotations = value;
                if (this.m_listAnnotations != null)
                {
                    foreach (AnnotationPolar ap in this.m_listAnnotations)
                        if (ap != null)
                            ap.PropagatePropertyChangedEvent(this);
                }
                else
                {
                    // Null becomes an empty list, so GetAnnotationEnumerator then builds its
                    // enumerator over that empty list.
                    this.m_listAnnotations = new List<AnnotationPolar>();
                }
                OnPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Legend box
        /// </summary>
        [Category("Chart")]
        [Description("Legend box")]
        public LegendBoxPolar LegendBox
        {
            get
            {
                // Uses an "as" cast, so the result is null if m_legendBox holds a legend box of
                // another type.
                return this.m_legendBox as LegendBoxPolar;
            }
            set
            {
                // SetLegendBox is inherited; this setter only adds the property-change
                // notification after it.
                SetLegendBox(value);
                OnPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// ZoomPan options
        /// Zooming and panning options.
        /// </summary>
        [Category("Chart")]
        [Description("Zoom, pan and auto-fit options")]
        public ZoomPanOptionsPolar ZoomPanOptions
        {
            get
            {
                return this.m_zoomPanOptions;
            }
            set
            {
                // Unlike the list setters, this raises no OnPropertyChanged; SetZoomPanOptions
                // only swaps and links the options object.
                SetZoomPanOptions(value);
            }
        }

        /// <summary>Sector list.</summary>
        [Description("Sector list.")]
        public List<Sector> Sectors
        {
            get
            {
                return this.m_listSectors;
            }
            set
            {
                // The old sectors go through DisposeAllAndClear before the new list is stored.
                if (m_listSectors != null)
                    m_listSectors.DisposeAllAndClear();

                // Stores the given sector list instance directly.
                m_listSectors = value;
                if (this.m_listSectors != null)
                {
                    foreach (Sector s in this.m_listSectors)
                        if (s != null)
                            s.PropagatePropertyChangedEvent(this);
                }
                else
                {
                    // A null value is replaced with an empty list, so the sector count is 0 for
                    // the check in PropagatePropertyChangedEvent.
                    this.m_listSectors = new List<Sector>();
                }
                // Instead of calling InvalidateCache directly, this runs the whole view
                // propagation. The cache is invalidated there only when the sector count differs
                // from the last stored one. Example: going from 0 to 3 sectors invalidates,
                // rebuilds a visible legend and stores 3; a new list that also has 3 sectors does
                // not trigger that step.
                PropagatePropertyChangedEvent(this);
                // Type 0 again bypasses the sector-specific bit handling in OnPropertyChanged.
                OnPropertyChanged(this, this, 0, "");
            }
        }
        #endregion Properties

        #region Methods

        #region internal
        /// <summary>Set ZoomPan:s back link to this</summary>
        /// <param name="sender">Sender</param>
        /// <returns>True if some value changed</returns>
        internal override bool PropagatePropertyChangedEvent(IChartNodeInt sender)
        {
            // The base class runs first; the result is then ORed with each child's result, so true
            // means at least one link changed.
            bool bChanged = base.PropagatePropertyChangedEvent(sender);
            // The zoom and pan options are linked back before the series so that they are linked
            // even if a series lookup fails later.
            if (this.m_zoomPanOptions != null)
                bChanged |= this.m_zoomPanOptions.PropagatePropertyChangedEvent(this);
            // Area series are linked before line series. Annotations are not re-linked here; only
            // their setter links them.
            foreach (AreaSeriesPolar s in this.m_listAreaSeriesPolar)
                if (s != null)
                    bChanged |= s.PropagatePropertyChangedEvent(this);
            foreach (PointLineSeriesPolar s in this.m_listPolarLineSeries)
                if (s != null)
                    bChanged |= s.PropagatePropertyChangedEvent(this);
            // Sectors are linked back one by one, and null entries are skipped.
            if (this.m_listSectors != null)
                foreach (Sector s in this.m_listSectors)
                    if (s != null)
                        bChanged |= s.PropagatePropertyChangedEvent(this);

            // Detects sectors added or removed since the last propagation by comparing counts.
            // Example: the stored count is 2 and Sectors.Add made it 3, so the cache is
            // invalidated and a visible legend is rebuilt. A count change alone does not set
            // bChanged.
            if (this.m_listSectors != null &&
                this.m_listSectors.Count != this.m_iPreviousTimerSectorCount)
            {
                InvalidateCache(false);
                // The legend is rebuilt only when it exists and is visible, because it lists the
                // sectors.
                if (m_legendBox != null && m_legendBox.m_bVisible)
                    DirectMakeLegendBoxD();
                // The new count is stored, so the same sector count will not trigger the rebuild
                // again.
                this.m_iPreviousTimerSectorCount = this.m_listSectors.Count;
            }

            // Event markers are linked last; their results are ORed into the return value too.
            if (this.m_listEventMarkers != null)
            {
                foreach (PolarEventMarker pem in this.m_listEventMarkers)
                    if (pem != null)
                        bChanged |= pem.PropagatePropertyChangedEvent(this);
            }
            // True when the base or any child reported a changed link.
            return bChanged;
        }

        /// <summary>Dispose/Destruct view. Will destroy all child data...
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Children are disposed only on the disposing path, and in the order area series, line
            // series, markers, sectors, annotations, then zoom options.
            if (disposing)
            {
                if (m_listAreaSeriesPolar != null)
                    m_listAreaSeriesPolar.DisposeAllAndClear();
                if (m_listPolarLineSeries != null)
                    m_listPolarLineSeries.DisposeAllAndClear();
                if (m_listEventMarkers != null)
                    m_listEventMarkers.DisposeAllAndClear();
                if (m_listSectors != null)
                    m_listSectors.DisposeAllAndClear();
                if (m_listAnnotations != null)
                    m_listAnnotations.DisposeAllAndClear();
                if (m_zoomPanOptions != null)
                {
                    m_zoomPanOptions.Dispose();
                }
            }
            // The fields are set to null on both paths, so anything that reads these lists after
            // Dispose must expect null.
            m_zoomPanOptions = null;
            m_listSectors = null;
            m_listEventMarkers = null;
            m_listPolarLineSeries = null;
            m_listAreaSeriesPolar = null;
            m_listAnnotations = null;
            // The base class is disposed last, after this class's children are released.
            base.Dispose(disposing);
        }

        /// <summary>Get some drawinf cache arrays ready for actual drawing</summary>
        internal override void InitializeForDrawing()
        {
            // The base preparation runs first, then each sector rebuilds its precalculated data
            // for drawing. Entries are not checked for null here.
            base.InitializeForDrawing();
            if (this.m_listSectors != null)
                foreach (Sector sector in this.m_listSectors)
                    sector.CreatePrecalculatedData();
        }

        /// <summary>Free zoom draw data</summary>
        protected override void FreeZoomDrawData()
        {
            // Adds nothing to the base behavior.
            base.FreeZoomDrawData();
        } // void FreeZoomDrawData()

        /// <summary>Create new legend box if old one is null</summary>
        protected override void CreateLegendBox()
        {
            // Any existing legend box is disposed and replaced, so a new LegendBoxPolar bound to
            // this view is always created here.
            if (m_legendBox != null)
                m_legendBox.Dispose();
            // Because the new box is a LegendBoxPolar, the LegendBox getter's cast succeeds
            // afterwards.
            m_legendBox = new LegendBoxPolar(this);
        }

        /// <summary>Reset ZoomPanOptions</summary>
        protected override void CreateZoomPanOptions()
        {
            // Existing options are disposed before a fresh ZoomPanOptionsPolar is created for this
            // view.
            if (m_zoomPanOptions != null)
                m_zoomPanOptions.Dispose();
            m_zoomPanOptions = new ZoomPanOptionsPolar(this);
        }

        /// <summary>Disposes old and sets new ZoomPanOptions</summary>
        /// <param name="value">value</param>
        protected void SetZoomPanOptions(ZoomPanOptionsPolar value)
        {
            // This is a reference comparison: assigning the instance already held does nothing and
            // does not dispose it.
            if (value != this.m_zoomPanOptions)
            {
                if (m_zoomPanOptions != null)
                {
                    // The old options are disposed only when a different object, or null, replaces
                    // them.
                    m_zoomPanOptions.Dispose();
                }
                m_zoomPanOptions = value;
                // Null is accepted; GetZoomPadding then returns an empty Padding. A non-null
                // object is linked back to this view.
                if (m_zoomPanOptions != null)
                    m_zoomPanOptions.PropagatePropertyChangedEvent(this);
            }
        }

        /// <summary>Handles property changed events for this node, and children</summary>
        /// <param name="sender">Event triggering sender</param>
        /// <param name="node">Original sender</param>
        /// <param name="type">Event type</param>
        /// <param name="info">Changed property name or another info</param>
        internal override void OnPropertyChanged(object sender, object node, uint type, string info)
        {
            // Bit 128 from a round axis clears the scale cache only of sectors plotted on that
            // axis, found by reference comparison.
            if (sender is AxisRoundBase && ((type & 128u) == 128u))
            {
                if (m_listSectors != null)
                    foreach (Sector s in this.m_listSectors)
                        if (s.m_PlotAxis == sender)
                            s.InvalidateScaleCache();
            }
            // Bits 16 or 64 from any sender make every sector rebuild its precalculated data. Each
            // bit is tested separately, so one event can trigger several branches. Example: type
            // 160 (128 + 32) from an axis runs only the first branch, because the bit-32 branch
            // needs a Sector sender.
            if (((type & 16u) == 16u) ||
                ((type & 64u) == 64u))
            {
                if (m_listSectors != null)
                    foreach (Sector s in m_listSectors)
                    {
                        s.CreatePrecalculatedData();
                    }
            }
            // Bit 32 raised by a sector clears only that sector's scale cache.
            if (sender is Sector && ((type & 32u) == 32u))
                ((Sector)sender).InvalidateScaleCache();

            // The base handler always runs after the sector handling, whatever bits are set.
            base.OnPropertyChanged(sender, node, type, info);
        }

        #endregion internal

        #region Object handling
        #region Handling  (click, selection etc.)

        /// <summary>Handles DeviceButtonAction
        /// mainly called from UserInteractiveDevice
        /// and will do nothing at base class
        /// but see via call hierarchy.
        /// </summary>
        protected override bool HandleDeviceButtonDownAction(UserInteractiveDeviceEventArgs eventArguments,
            bool bIsOutsideGraphArea, UserInteractiveObject item)
        {
            // Stays false unless the base handler reports handling; a sector hit on the legend
            // returns early instead of setting it.
            bool bObjectHandled = false; // did item i.e. AnnotationBase/LegendBoxBase/MarkerBase/SeriesBase
                                        // needed default device ButtonDown action?
            if (item is LegendBoxRound)
            {
                // Mouse coordinates are truncated to int pixels before the legend hit tests.
                Double2 Coords = m_owner.MouseDigitalCoordinates;
                int iMouseX, iMouseY;

                iMouseX = (int)Coords.X;
                iMouseY = (int)Coords.Y;
                // The bounds test includes Right and Bottom, so a click on the legend's far edge
                // still counts as inside.
                if (iMouseX >= this.m_legendBox.m_rLocationPosition.X &&
                    iMouseX <= this.m_legendBox.m_rLocationPosition.Right &&
                    iMouseY >= this.m_legendBox.m_rLocationPosition.Y &&
                    iMouseY <= this.m_legendBox.m_rLocationPosition.Bottom)
                {
                    //inside LegendBox
                    if (this.m_legendBox.m_bShowCheckboxes)
                    {
                        // In checkbox mode, the first sector whose check area contains the mouse
                        // ends the handling with true, and the base handler is skipped.
                        if (this.m_listSectors != null)
                        {
                            foreach (Sector sector in this.m_listSectors)
                                if (sector.CheckObjectArea(iMouseX, iMouseY, this.m_legendBox, this))
                                    return true;
                        }
                    }
                    else if (!this.m_legendBox.m_bMoveFromSeriesTitle)
                    {
                        // Sector legend text is hit-tested only when checkboxes are hidden and
                        // m_bMoveFromSeriesTitle is false.
                        if (this.m_listSectors != null)
                        {
                            foreach (Sector sector in this.m_listSectors)
                                if (sector.CheckObjectAreaLegendBoxText(iMouseX, iMouseY, this.m_legendBox, this))
                                    return true;
                        }
                    }
                }
            }

            // Reached when the item is not a legend box or no sector matched; the base handler
            // decides the result.
            bObjectHandled |= base.HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, item);
            return bObjectHandled;
        }


        /// <summary>Handles DeviceButtonUpAction
        /// mainly called from UserInteractiveDevice
        /// and will do nothing at base class
        /// but see via call hierarchy.
        /// </summary>
        protected override void HandleDeviceButtonUpAction(UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType,
            bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit,
            UserInteractiveObject item)
        {
            // Becomes false once a sector consumes the release, which skips the base handler at
            // the end.
            bool bMouseHandlingNeeded = true;
            Double2 Coords = m_owner.MouseDigitalCoordinates;
            int iMouseX, iMouseY;
            iMouseX = (int)Coords.X;
            iMouseY = (int)Coords.Y;
            // Only legend box releases get sector-specific handling here.
            if (item is LegendBoxRound)
            {
                LegendBoxRound mcb = item as LegendBoxRound;

                // The checkbox mode is read from the passed item, while the hit tests below use
                // the view's own m_legendBox.
                if (mcb.m_bShowCheckboxes)
                {
                    if (this.m_listSectors != null)
                    {
                        foreach (Sector sector in this.m_listSectors)
                        {
                            // Only the first sector whose checkbox was clicked is handled; the
                            // break stops the search.
                            if (sector.CheckObjectAreaClicked(iMouseX, iMouseY, this.m_legendBox, this))
                            {
                                // Visibility is toggled only when the legend's m_pcFillColor is
                                // set, but the scale cache is cleared in both cases.
                                if (this.m_legendBox.m_pcFillColor != null)
                                    sector.m_bVisible = !sector.m_bVisible;
                                sector.InvalidateScaleCache();
                                // bExit tells the caller to stop further processing of this
                                // release.
                                bExit = true;
                                bMouseHandlingNeeded = false;
                                break;
                            }
                        }

                    }
                }
                else if (!this.m_legendBox.m_bMoveFromSeriesTitle)
                {
                    if (this.m_listSectors != null)
                    {
                        foreach (Sector sector in this.m_listSectors)
                        {
                            // A click on a sector's legend text ends processing, and no sector
                            // state is changed here.
                            if (sector.CheckObjectAreaLegendBoxTextClicked(iMouseX, iMouseY, this.m_legendBox, this))
                            {
                                bExit = true;
                                bMouseHandlingNeeded = false;
                                break;
                            }
                        }

                    }
                }
            }

            // The base class handles the release only if no sector consumed it.
            if (bMouseHandlingNeeded)
                base.HandleDeviceButtonUpAction(eventArguments, eventType,
                    bIsOutsideGraphArea,
                    ref bMousedObjectFirst, ref bExit,
                    item);
        }



        /// <summary>Requests UserInteractive evice to do activity </summary>
        protected override bool DeviceButtonDownCheck(View2D.ObjectType type,
            UserInteractiveDeviceEventArgs eventArguments,
            bool bIsOutsideGraphArea, bool front = true)
        {
            switch (type)
            {
                case View2D.ObjectType.Sectors:
                    {
                        // Walks sectors from the last entry to the first, so later entries are
                        // tried first. A null list gives a start index of -1 and the loop is
                        // skipped.
                        for (int i = (int)(this.m_listSectors != null ? this.m_listSectors.Count : 0) - 1; i >= 0; --i)
                        {
                            Sector s = m_listSectors[i];
                            if (s.m_bIsBehind != !front)
                                if (HandleDeviceButtonDownAction(eventArguments,
                                    bIsOutsideGraphArea, s))
                                {
                                    // The first sector that handles the press ends the search, and
                                    // the base check is not consulted.
                                    return true;
                                }
                        }
                    }
                    break;
            }
            // Other object types, and presses no sector handled, fall through to the base check.
            return base.DeviceButtonDownCheck(type, eventArguments,
                bIsOutsideGraphArea, front);
        }

        /// <summary>Requests UserInteractive evice to do activity </summary>
        protected override void DeviceButtonUpCheck(View2D.ObjectType type,
            UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType,
            bool bIsOutsideGraphArea, ref bool interactedObjectFirst, ref bool bExit, bool front = true)
        {
            switch (type)
            {
                case View2D.ObjectType.Sectors:
                    {
                        // Sectors are visited last to first, but with no early exit: every
                        // matching sector gets the release even after bExit is set.
                        for (int i = (int)(this.m_listSectors != null ? this.m_listSectors.Count : 0) - 1; i >= 0; --i)
                        {
                            Sector s = this.m_listSectors[i];
                            // Only sectors whose m_bIsBehind differs from front are used, so front
                            // = true selects sectors that are not behind.
                            if (s.m_bIsBehind != front)
                                HandleDeviceButtonUpAction(eventArguments, eventType,
                                    bIsOutsideGraphArea,
                                    ref interactedObjectFirst, ref bExit,
                                    s);
                        }
                    }
                    break;
            }
            // The base check always runs after the sector pass, whatever the sectors did.
            base.DeviceButtonUpCheck(type, eventArguments, eventType,
                bIsOutsideGraphArea, ref interactedObjectFirst, ref bExit, front);
        }

        /// <summary>Requests UserInteractive evice to do activity </summary>
        protected override bool DeviceButtonClickCheck(View2D.ObjectType type,
            UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType,
            bool bIsOutsideGraphArea, bool front = true)
        {
            switch (type)
            {
                case View2D.ObjectType.Sectors:
                    {
                        // The same reverse walk as the other checks; a null list means no
                        // iterations.
                        for (int i = (int)(this.m_listSectors != null ?
                            this.m_listSectors.Count : 0) - 1; i >= 0; --i)
                        {
                            Sector s = this.m_listSectors[i];
                            // Filters on m_bIsBehind != front, the same way as the release and
                            // move checks.
                            if (s.m_bIsBehind != front)
                            {
                                // The action is always reported as a left-button event with both
                                // boolean flags false.
                                s.DoDeviceAction(eventArguments,
                                    eventType,
                                    UserInteractiveDeviceButton.LeftButton,
                                    false, bIsOutsideGraphArea, false);
                                // The first sector that reports a hit becomes the active object,
                                // and true is returned without asking the base.
                                if (s.m_eObjectWasHit != UserInteractiveDeviceHit.NotHit)
                                {
                                    m_eUserActionActiveCondition.m_cObjectOn = s;
                                    return true;
                                }
                            }
                        }
                    }
                    break;
            }
            // Reached only when no sector was hit or the type is not Sectors.
            return base.DeviceButtonClickCheck(type, eventArguments,
                    eventType,
                    bIsOutsideGraphArea, front);
        }

        /// <summary>
        /// Requests UserInteractive evice to do activity
        /// </summary>
        /// <param name="type">Objecj type.</param>
        /// <param name="eventArguments"></param>
        /// <param name="bIsOutsideGraphArea"></param>
        /// <param name="mibHandled">already handled object, if 'source function' want to try something if not handled by adjacent objects</param>
        /// <param name="front">is this object is in front of the graph</param>
        /// <returns></returns>
        protected override bool HandleDeviceMoved(View2D.ObjectType type,
            UserInteractiveDeviceEventArgs eventArguments,
            bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool front = true)
        {
            switch (type)
            {
                case View2D.ObjectType.Sectors:
                    {
                        // Reverse walk over sectors; a null list yields start index -1.
                        for (int i = (int)(this.m_listSectors != null ? this.m_listSectors.Count : 0) - 1; i >= 0; --i)
                        {
                            Sector s = m_listSectors[i];
                            // A sector already handled by the caller (mibHandled) is skipped so it
                            // is not moved twice.
                            if (s.m_bIsBehind != front)
                                if (s != mibHandled)
                                    if (HandleDeviceMoveAction(eventArguments,
                                        bIsOutsideGraphArea, s))
                                    {
                                        // The first sector whose move action succeeds ends the
                                        // search.
                                        return true;
                                    }
                        }
                    }
                    break;
            }
            // Other object types, and moves no sector consumed, go to the base implementation.
            return base.HandleDeviceMoved(type, eventArguments,
                bIsOutsideGraphArea, mibHandled, front);
        }
        #endregion Handling
        #endregion Object handling
        /// <summary>String representation of view</summary>
        /// <returns>String</returns>
        public override string ToString()
        {
            // A fixed string, the same for every instance and derived class that does not override
            // it.
            return "CViewPolar";
        }

        /// <summary>Checks whether polar series or sector counts have changed</summary>
        /// <returns>True if changed</returns>
        internal override bool IsSeriesPolar()
        {
            // Starts from the base answer, then checks each polar list against its own stored
            // count.
            bool bRetVal = base.IsSeriesPolar();
            // When a count differs, it reports a change and stores the new count, so each change
            // is reported once. Example: area series go from 0 to 2; the first call returns true
            // and stores 2, and the next returns false unless something else changed.
            if (this.m_listAreaSeriesPolar != null && this.m_iPreviousTimerAreaSeriesCount != this.m_listAreaSeriesPolar.Count)
            {
                bRetVal = true;
                this.m_iPreviousTimerAreaSeriesCount = this.m_listAreaSeriesPolar.Count;
            }
            if (this.m_listPolarLineSeries != null && this.m_iPreviousTimerLineSeriesCount != this.m_listPolarLineSeries.Count)
            {
                bRetVal = true;
                this.m_iPreviousTimerLineSeriesCount = this.m_listPolarLineSeries.Count;
            }
            // m_iPreviousPolarCheckSectorCount is kept apart from m_iPreviousTimerSectorCount, so
            // this check and PropagatePropertyChangedEvent each see a sector count change once.
            if (this.m_listSectors != null && this.m_iPreviousPolarCheckSectorCount != this.m_listSectors.Count)
            {
                bRetVal = true;
                this.m_iPreviousPolarCheckSectorCount = this.m_listSectors.Count;
            }

            // A null list is skipped and leaves its stored count unchanged.
            return bRetVal;

        }

        #region IViewBase implementation

        /// <summary>Iterator for DataPoint marker list</summary>
        /// <param name="bBackward">Reverse iteration direction / order</param>
        /// <returns>The iterator</returns>
        internal override IEnumerator<RoundEventMarkerBase> GetMarkerEnumeratorForDataPoints(bool bBackward = false)
        {
            // Returns null when the marker list is null, so callers must handle a missing
            // enumerator.
            if (m_listEventMarkers != null)
                return new UserInteractiveEventMarkerEnumerator<RoundEventMarkerBase>(m_listEventMarkers, bBackward);
            // Reached only after Dispose or when the field was otherwise left null.
            return null;
        }

        /// <summary>Gets annotation enumerator</summary>
        /// <param name="bBackward">Reversing iterating direction</param>
        /// <returns>Enumerator object</returns>
        internal override UserInteractiveAnnotationEnumerator<AnnotationRound> GetAnnotationEnumerator(bool bBackward = false)
        {
            // Unlike the marker iterator, this never returns null; a null list gives an empty
            // enumerator.
            UserInteractiveAnnotationEnumerator<AnnotationRound> result;
            if (m_listAnnotations != null)
            {
                result = new UserInteractiveAnnotationEnumerator<AnnotationRound>(m_listAnnotations);
                // The reverse flag is applied only when there is a list; the empty enumerator
                // keeps its default order.
                result.m_bReversed = bBackward;
            }
            else
            {
                result = new UserInteractiveAnnotationEnumerator<AnnotationRound>();
            }
            return result;
        }

        /// <summary>Series list of point line and area series
        /// </summary>
        /// <returns>Enumerator of round point line series</returns>
        internal override List<SeriesBaseRound> GetSeriesEnumerator()
        {
            // Copies the combined polar list into a new list typed as SeriesBaseRound, with line
            // series first and then area series.
            return new List<SeriesBaseRound>(this.ListToArraySeriesBase().ToArray());
        }
        #endregion IViewBase implementation

        /// <summary>List to array a series base</summary>
        /// <returns>A list of series base</returns>
        internal List<SeriesBasePolar> ListToArraySeriesBase()
        {
            // Builds a new list each call, so callers may change it without touching the view's
            // own lists.
            int iCount = 0;
            List<SeriesBasePolar> csbRetval;
            csbRetval = new List<SeriesBasePolar>();
            // Line series are added first; null entries are copied as they are.
            if (this.m_listPolarLineSeries != null)
            {
                iCount = this.m_listPolarLineSeries.Count;
                for (int i = 0; i < iCount; i++)
                    csbRetval.Add(this.m_listPolarLineSeries[i]);
            }
            // Area series follow the line series, so index iCountLine in the result is the first
            // area series.
            if (this.m_listAreaSeriesPolar != null)
            {
                iCount = this.m_listAreaSeriesPolar.Count;
                for (int i = 0; i < iCount; i++)
                    csbRetval.Add(this.m_listAreaSeriesPolar[i]);
            }
            return csbRetval;
        }

        /// <summary>Iterator for point line series by axis</summary>
        /// <param name="axis">Axis object</param>
        /// <returns>Enumerator of series base</returns>
        internal List<SeriesBasePolar> GetSeriesEnumerator(AxisPolar axis)
        {
            // Keeps only series whose m_PlotAxis is the given axis, compared by reference; line
            // series come before area series.
            var csbRetval = new List<SeriesBasePolar>();
            foreach (SeriesBasePolar sbp in this.m_listPolarLineSeries)
            {
                if (sbp.m_PlotAxis == axis)
                    csbRetval.Add(sbp);
            }
            foreach (SeriesBasePolar sbp in this.m_listAreaSeriesPolar)
            {
                if (sbp.m_PlotAxis == axis)
                    csbRetval.Add(sbp);
            }
            return csbRetval;
        }

        /// <summary>Calculates chart data bounds</summary>
        /// <returns>Calculated bounds</returns>
        protected override RectangleXYF GetDataBounds()
        {
            // Min and max are grown only from points that pass the filters below.
            PointFloat crdrMin;
            PointFloat crdrMax;
            PointFloat crdrTmp;
            crdrMin = crdrMax = crdrTmp = new PointFloat();
            // The first accepted point seeds both min and max, so the starting values never win a
            // comparison.
            bool isFirst = true;
            int i, iCount;
            SeriesBasePolar sb;
            PolarSeriesPoint cp;
            int iCountLine;

            // Both lists are read without null checks.
            iCountLine = m_listPolarLineSeries.Count;
            int innerPointSeriesCount = m_listAreaSeriesPolar.Count;
            PointFloat middlePoint = m_middlePoint;
            // The squared half radius lets points be compared by DistanceSqr without a square
            // root. Example: m_radius 400 gives 200 squared, 40000, so a point 210 px from the
            // middle (44100) is dropped.
            Double radius = Math.Pow(m_radius / 2d, 2);
            // One loop covers both lists. Example: 3 line series and 2 area series give j from 0
            // to 4, and j = 3 maps to area series 0.
            for (int j = 0; j < iCountLine + innerPointSeriesCount; j++)
            {
                if (j < iCountLine)
                    sb = m_listPolarLineSeries[j];
                else
                    sb = m_listAreaSeriesPolar[j - iCountLine];
                // Series not included in auto fit add nothing to the bounds.
                if (sb.IncludeInAutoFit)
                {
                    {
                        iCount = sb.Points.Length;
                        for (i = 0; i < iCount; i++)
                        {
                            cp = sb.Points[i];

                            // Each data point is turned into pixel coordinates through the series'
                            // own plot axis.
                            crdrTmp = sb.m_PlotAxis.ValueToCoord(cp, false);
                            // With ClipInsideGraph set, points outside the circle are skipped; a
                            // point exactly on the circle is kept.
                            if (sb.ClipInsideGraph && PointFloatExtensions.DistanceSqr(crdrTmp, middlePoint) > radius)
                                continue;
                            // Only the first accepted point seeds min and max; later points widen
                            // them one axis at a time.
                            if (isFirst)
                            {
                                crdrMin = crdrMax = crdrTmp;
                                isFirst = false;
                            }
                            if (crdrTmp.X < crdrMin.X)
                                crdrMin.X = crdrTmp.X;
                            if (crdrTmp.Y < crdrMin.Y)
                                crdrMin.Y = crdrTmp.Y;
                            if (crdrTmp.X > crdrMax.X)
                                crdrMax.X = crdrTmp.X;
                            if (crdrTmp.Y > crdrMax.Y)
                                crdrMax.Y = crdrTmp.Y;
                        }
                    }
                }
            }
            // The width and height are max minus min. A single accepted point gives a zero-size
            // rectangle at that point; with no accepted points, min and max keep the values from
            // new PointFloat().
            crdrTmp = crdrMax - crdrMin;
            return new RectangleXYF(crdrMin.X,
                crdrMin.Y, crdrTmp.X, crdrTmp.Y);
        }

        /// <summary>Finds the series point closest to given position</summary>
        /// <param name="generalPosition">Measured general position</param>
        /// <param name="seriesBase">Series base</param>
        /// <param name="distance">Measured distance</param>
        /// <returns>Calculated point</returns>
        internal override PointFloat FindClosestPointForSeriesMatch(PointFloat generalPosition, SeriesBaseRound seriesBase, out double distance)
        {
            // NaN marks that no point has been accepted yet; the first accepted point always
            // replaces it.
            double d = double.NaN;
            double fCurrDistance;
            PointFloat cmCoordRetval;
            PointFloat cmInsideCoordRetval = new PointFloat(float.NaN, float.NaN);

            // Only polar series are accepted; any other SeriesBaseRound throws ArgumentException.
            if (!(seriesBase is SeriesBasePolar))
                throw new ArgumentException("Wrong type passed to FindClosestPointForSeriesMatch");

            SeriesBasePolar s = (SeriesBasePolar)seriesBase;

            // The loop runs over Points.Length but reads m_PreCalculatedPF, so the precalculated
            // pixel array must be at least that long.
            int iBound = s.Points.Length;
            PointFloat middlePoint = m_middlePoint;
            bool ClipInsideGraph = seriesBase.ClipInsideGraph;
            // Unlike GetDataBounds, the clip test here uses the squared m_clipRadius.
            double radius = Math.Pow(m_clipRadius, 2);
            for (int i = 0; i < iBound; i++)
            {
                PointFloat cpP = s.m_PreCalculatedPF[i];
                // The test is strict, so with clipping a point exactly on the clip circle is
                // excluded.
                if (ClipInsideGraph && !(middlePoint.GetDistanceSqr(cpP) < radius))
                    continue;
                cmCoordRetval = cpP;
                // The distance is squared and is reported squared through the out value. Example:
                // position (0,0) and point (3,4) give 25.
                fCurrDistance = generalPosition.GetDistanceSqr(cmCoordRetval);
                // The strict comparison keeps the earliest point when two are at the same
                // distance.
                if (double.IsNaN(d) || fCurrDistance < d)
                {
                    d = fCurrDistance;
                    cmInsideCoordRetval = cmCoordRetval;
                }
            }
            distance = d;
            // With no accepted point, the distance is NaN and the point is (NaN, NaN).
            return cmInsideCoordRetval;
        }

        /// <summary>Finds hover distance and closest point values for series</summary>
        /// <param name="generalPosition">Measured general position</param>
        /// <param name="seriesBase">Series base</param>
        /// <param name="distance">Measured distance</param>
        /// <param name="anglePixelCoord">Measured angle pixel's coordinates</param>
        /// <param name="amplitudePixelCoord">Measured amplitude pixel's coordinates</param>
        internal override void FindPieHoverDistanceForSeries(PointFloat generalPosition, SeriesBaseRound seriesBase, out double distance, out double anglePixelCoord, out double amplitudePixelCoord)
        {
            if (!(seriesBase is SeriesBasePolar))
                throw new ArgumentException("Wrong type passed to FindPieHoverDistanceForSeries");

            SeriesBasePolar s = (SeriesBasePolar)seriesBase;

            // This loop is bounded by m_nPointCount instead of Points.Length, unlike
            // FindClosestPointForSeriesMatch.
            int iBound = s.m_nPointCount;
            PointFloat middlePoint = m_middlePoint;
            bool ClipInsideGraph = seriesBase.ClipInsideGraph;
            double radius = Math.Pow(m_clipRadius, 2);
            int minIndex = -1;
            // MaxValue with index -1 means no point found; any finite distance replaces it.
            double min = double.MaxValue;
            for (int i = 0; i < iBound; i++)
            {
                PointFloat cpP = s.m_PreCalculatedPF[i];
                if (ClipInsideGraph && !(middlePoint.GetDistanceSqr(cpP) < radius))
                    continue;
                double currentDistance = generalPosition.GetDistanceSqr(cpP);
                // Strict less-than, so ties keep the lower index.
                if (currentDistance < min)
                {
                    minIndex = i;
                    min = currentDistance;
                }
            }

            if (minIndex >= 0)
            {
                distance = min;
                // The out values are copied from the data point at the winning index, while the
                // distance stays squared.
                anglePixelCoord = s.m_aPoints[minIndex].Angle;
                amplitudePixelCoord = s.m_aPoints[minIndex].Amplitude;
            }
            else
            {
                // When clipping rejects every point, or the series has none, all three outputs are
                // NaN.
                distance = double.NaN;
                anglePixelCoord = double.NaN;
                amplitudePixelCoord = double.NaN;
            }
        }

        /// <summary>Gets user interactive enumerator for point line series, area series and sectors
        /// </summary>
        /// <returns>IEnumerator</returns>
        internal override IEnumerator GetInteractiveEnumerator()
        {
            // Interactive objects are listed as line series, then area series, then sectors.
            return new UserInteractiveEnumerator(new IList[] { m_listPolarLineSeries,
                this.m_listAreaSeriesPolar, this.m_listSectors }, false);
        }

        /// <summary>Wheel pan on value axis
        /// </summary>
        protected void WheelPanOnAxis(bool zoomIn, AxisPolar axis)
        {
            // Moves the range by 1 % of its size while keeping the size. Example: 0..200 becomes
            // 2..202 for zoomIn and -2..198 otherwise.
            int scale = zoomIn ? 1 : -1;
            double rangeSize = axis.m_dMaxAmplitude - axis.m_dMinAmplitude;
            double newAxisMinimum = axis.m_dMinAmplitude + scale * rangeSize / 100;
            // The new range is applied through SetRange; the size stays equal to rangeSize.
            axis.SetRange(newAxisMinimum, newAxisMinimum + rangeSize);
        }

        /// <summary>Wheel zoom on value axis</summary>
        /// <param name="zoomIn">Zoom in flag</param>
        /// <param name="axis">Zoomed axis</param>
        /// <param name="iCoordX">Mouse location x-axis pixel coordinate</param>
        /// <param name="iCoordY">Mouse location y-axis pixel coordinate</param>
        protected void WheelZoomOnAxis(bool zoomIn, AxisPolar axis, int iCoordX, int iCoordY)
        {
            // The axis center and radii are in pixels; the total radius is halved to get the outer
            // radius.
            double dAxleMiddlePointPixelX = axis.m_middlePoint.X;
            double dAxleMiddlePointPixelY = axis.m_middlePoint.Y;
            double dAxleRadius = axis.m_dTotalRadius / 2;
            // The inner circle radius is a percentage of the outer radius. Example: total 400
            // gives radius 200, and 10 % gives an inner radius of 20.
            double dAxleInnerRadius = axis.m_innerCircleRadiusPercentage * dAxleRadius / 100;
            // Euclidean pixel distance from the axis center to the mouse.
            double dMouseDistanceFromAxisCenter = Math.Sqrt(Math.Pow(dAxleMiddlePointPixelX - iCoordX, 2d) +
                Math.Pow(dAxleMiddlePointPixelY - iCoordY, 2d));

            // Each wheel step scales the range by 1.1: zoom in divides it and zoom out multiplies
            // it. Example: 100 becomes about 90.91 or 110.
            double zoomPercentage = 1.1F;
            double rangeSize = axis.m_dMaxAmplitude - axis.m_dMinAmplitude;
            double newSize = zoomIn ? rangeSize / zoomPercentage : rangeSize * zoomPercentage;

            // Converts the mouse pixel into the raw amplitude the zoom is anchored on.
            axis.ScreenToRawAmplitude(iCoordX, iCoordY,
                dAxleRadius, out _, out double centeredOn, false);
            double ratio;
            // m_iRangeChangeCount is raised under the owner's lock while SetRange runs, and
            // lowered afterwards under the same lock.
            lock (m_owner.m_rangeChangeLock)
            {
                m_owner.m_iRangeChangeCount++;
            }

            // ratio is the mouse position between the outer edge (0) and the inner circle (1).
            // Example: radius 200, inner 20 and mouse at 110 give (200-110)/(200-20) = 0.5, so the
            // new range sits half below and half above centeredOn.
            ratio = (dAxleRadius - dMouseDistanceFromAxisCenter) / (dAxleRadius - dAxleInnerRadius);
            // At ratio 0 the whole new range lies below centeredOn; at ratio 1 centeredOn becomes
            // the new minimum.
            axis.SetRange(centeredOn - (newSize * (1 - ratio)), centeredOn + (newSize * ratio));

            lock (m_owner.m_rangeChangeLock)
            {
                m_owner.m_iRangeChangeCount--;
            }
        }

        /// <summary>Gets zoom and scroll rules</summary>
        /// <returns>Rules</returns>
        internal override ZoomPanOptionsRound GetZoomPanOptions()
        {
            // Returns the polar options through the round base type.
            return this.m_zoomPanOptions;
        }

        /// <summary>Calculates margin effects to internal grip area</summary>
        protected override void CalcMarginEffects()
        {
            // The base margin calculation runs first; the grip area is then made smaller by the
            // zoom padding.
            base.CalcMarginEffects();
            // The grip area is the chart size minus the margins and zoom padding on each side.
            // Example: an 800x600 chart with margins of 10 and padding of 5 on every side gives
            // origin (15,15) and size 770x570.
            this.m_rExtnGripArea = new RectangleRD(this.m_margins.Left + this.m_zoomPanOptions.m_ppZoomPadding.Left,
                this.m_margins.Top + this.m_zoomPanOptions.m_ppZoomPadding.Top,
                this.m_chartSize.X - this.m_margins.Right - this.m_margins.Left
                - this.m_zoomPanOptions.m_ppZoomPadding.Left - this.m_zoomPanOptions.m_ppZoomPadding.Right,
                this.m_chartSize.Y - this.m_margins.Bottom - this.m_margins.Top
                - this.m_zoomPanOptions.m_ppZoomPadding.Top - this.m_zoomPanOptions.m_ppZoomPadding.Bottom);
        }

        /// <summary>Gets ZoomPan affecting course to GDI+ coordinates system</summary>
        /// <returns>Padding</returns>
        protected override Padding GetZoomPadding()
        {
            // With no options set, the padding is zero on all sides.
            if (this.m_zoomPanOptions == null)
                return new Padding();
            return this.m_zoomPanOptions.m_ppZoomPadding;
        }
        #endregion Methods
    }
}
