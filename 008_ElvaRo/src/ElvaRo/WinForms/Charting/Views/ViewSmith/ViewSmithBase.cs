/*
 * Holds the Smith view's own collections (line series, event markers and annotations) and its
 * zoom-pan options, and plugs them into the hooks that ViewRoundBase calls. Device events for
 * series go through the line series from last to first, so the series at the end of the list is
 * asked first; events that no series takes fall through to the base. Nearest-point searches
 * convert each Smith value to screen coordinates through the series' axis and compare squared
 * distances. The list setters dispose replaced items, re-parent incoming items to this view, and
 * replace null with an empty list. Dispose releases every owned object before the base.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.SeriesPolar;
using ElvaRo.WinForms.Charting.SeriesRound;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.Views.ViewRound;
using LightningChart = ElvaRo.WinForms.Charting.LightningChart;
using SeriesXY = ElvaRo.WinForms.Charting.SeriesXY;
using System.Diagnostics.CodeAnalysis;
using ElvaRo.WinForms.Charting.SeriesXY;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.SeriesSmith;
using Color = System.Drawing.Color;

namespace ElvaRo.WinForms.Charting.Views.ViewSmith
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    /// <summary>
    /// Smith chart view's base class.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("Smith chart view's base class.")]
    public abstract class ViewSmithBase : ViewRoundBase
    {
        // Hooks that the subclasses override; the base does nothing.
        internal virtual void InitializeObjectsBeforeConstruct() { }
        internal virtual bool IsDataSorted() { return false; }
        internal virtual void ReleaseBitmaps() { }

        #region fields
        /// <summary>
        /// Set by CreateZoomPanOptions or SetZoomPanOptions. CalcMarginEffects reads its padding
        /// without a null check, so it must exist before margins are calculated.
        /// </summary>
        internal ZoomPanOptionsSmith m_zoomPanOptions;
        /// <summary>
        /// Starts empty. The PointLineSeries setter replaces it but never leaves it null, because
        /// the device-event loops and the legend read it directly.
        /// </summary>
        internal PointLineSeriesSmithList m_listSmithLineSeries = new PointLineSeriesSmithList();
        internal SmithEventMarkerList m_listEventMarkers = new SmithEventMarkerList();
        internal AnnotationSmithList m_listAnnotations = new AnnotationSmithList();
        #endregion

        #region constructors

        internal ViewSmithBase()
        {
        }

        internal ViewSmithBase(LightningChart owner) : base(owner)
        {
        }
        #endregion

        #region methods
        protected override void Construct()
        {
            base.Construct();
        }


        /// <summary>
        /// Owned children are disposed only when disposing is true, but the references are cleared
        /// in both cases. The base is disposed last, after this view's objects.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_listEventMarkers != null)
                {
                    ChartExtensions.DisposeAll<SmithEventMarker>(m_listEventMarkers);
                }
                if (m_listSmithLineSeries != null)
                {
                    ChartExtensions.DisposeAll<PointLineSeriesSmith>(m_listSmithLineSeries);
                }
                if (m_zoomPanOptions != null)
                {
                    m_zoomPanOptions.Dispose();
                }
                ChartExtensions.DisposeAll<AnnotationSmith>(m_listAnnotations);
            }
            m_listEventMarkers = null;
            m_listSmithLineSeries = null;
            m_listAnnotations = null;
            m_zoomPanOptions = null;
            base.Dispose(disposing);
        }

        protected override void FreeZoomDrawData()
        {
            base.FreeZoomDrawData();
        }


        /// <summary>
        /// Re-parents the zoom-pan options to this view after the base has handled its own nodes.
        /// The result is true if either call reported a change.
        /// </summary>
        internal override bool ChangeParentChartNode(IChartNodeInt node)
        {
            bool b = base.ChangeParentChartNode(node);
            if (m_zoomPanOptions != null)
            {
                b |= m_zoomPanOptions.ChangeParentChartNode(this);
            }
            return b;
        }

        /// <summary>
        /// Disposes any previous legend box before creating the new one owned by this view, so only
        /// one stays alive.
        /// </summary>
        protected override void CreateLegendBox()
        {
            if (m_legendBox != null)
            {
                m_legendBox.Dispose();
            }
            m_legendBox = new LegendBoxSmith(this);
        }

        /// <summary>
        /// Disposes any previous options before creating new ones owned by this view.
        /// </summary>
        protected override void CreateZoomPanOptions()
        {
            if (m_zoomPanOptions != null)
            {
                m_zoomPanOptions.Dispose();
            }
            m_zoomPanOptions = new ZoomPanOptionsSmith(this);
        }

        /// <summary>
        /// Assigning the instance already held does nothing. Any other value, null included, first
        /// disposes the current options.
        /// </summary>
        protected void SetZoomPanOptions(ZoomPanOptionsSmith value)
        {
            if (value != m_zoomPanOptions)
            {
                if (m_zoomPanOptions != null) m_zoomPanOptions.Dispose();
                m_zoomPanOptions = value;
            }
        }


        /// <summary>
        /// Returns a new list on each call, so callers may filter or sort it without touching the
        /// series collection.
        /// </summary>
        // The legend's item groups (ViewBase.wsnvz) on LegendItemGroup: the shown line series in one untitled group, or under "Smith
        // Line Series" when categorised by series type; no groups for the other categorizations.
        internal override List<LegendItemGroup> wsnvz(int legendBoxIndex)
        {
            // When there is no legend box, or it categorises by axes, this returns null rather
            // than an empty list.
            if (m_legendBox == null || m_legendBox.m_enumCategorization == PolarLegendBoxCategorization.Axes)
                return null;
            return MakeLegendItemGroups(legendBoxIndex, m_legendBox.m_enumCategorization.PolarToLegendGrouping(), LegendList(m_listSmithLineSeries, "Smith Line Series"));
        }

        /// <summary>
        /// Returns a fresh list with every line series in list order, null entries included. If the
        /// series list is null, the result is empty.
        /// </summary>
        internal override List<RoundItemBase> GetSeriesPalAndTitle()
        {
            List<RoundItemBase> listRoundItems = new List<RoundItemBase>();

            if (m_listSmithLineSeries != null)
            {
                foreach (var lineSeries in m_listSmithLineSeries)
                {
                    listRoundItems.Add(lineSeries);
                }
            }
            return listRoundItems;
        }


        /// <summary>
        /// The result is null only when the marker list is null, as it is after Dispose. Otherwise
        /// bRemoveNulls is passed on to the enumerator.
        /// </summary>
        internal override IEnumerator<RoundEventMarkerBase> GetEventMarkers(bool bRemoveNulls = false)
        {
            if (m_listEventMarkers == null)
            {
                return null;
            }
            return new ListArrayEnumerator<SmithEventMarker>(m_listEventMarkers, bRemoveNulls);
        }


        /// <summary>
        /// Unlike GetEventMarkers, this never returns null. A missing list gives an empty GridList,
        /// and RemoveNulls is set only on a filled one.
        /// </summary>
        internal override GridList<AnnotationRound> GetAnnotations(bool bRemoveNulls = false)
        {
            if (m_listAnnotations != null)
            {
                var oc = new GridList<AnnotationRound>(m_listAnnotations);
                oc.RemoveNulls = bRemoveNulls;
                return oc;
            }
            else
            {
                var oc = new GridList<AnnotationRound>();
                return oc;
            }
        }

        public override string ToString()
        {
            return "Smith View (2D)";
        }

        /// <summary>
        /// Goes from the last series to the first and skips the one passed as mibHandled. The first
        /// series whose move action reports handled ends the search with true. Other object types,
        /// and moves that no series takes, go to the base.
        /// </summary>
        protected override bool HandleDeviceMoved(ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool front = true)
        {
            if (type == View2D.ObjectType.Series)
            {
                for (int i = m_listSmithLineSeries.Count - 1; i >= 0; i--)
                {
                    var ch = m_listSmithLineSeries[i];
                    if (ch != mibHandled)
                    {
                        if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, ch))
                        {
                            return true;
                        }
                    }
                }
            }

            return base.HandleDeviceMoved(type, eventArguments, bIsOutsideGraphArea, mibHandled, true);
        }


        /// <summary>
        /// Same last-to-first order: the first series to accept the button-down wins, and the
        /// series before it in the list are not asked.
        /// </summary>
        protected override bool DeviceButtonDownCheck(ObjectType type, UserInteractiveDeviceEventArgs eventArguments,
            bool bIsOutsideGraphArea, bool front = true)
        {
            if (type == View2D.ObjectType.Series)
            {
                for (int i = m_listSmithLineSeries.Count - 1; i >= 0; i--)
                {
                    var ch = m_listSmithLineSeries[i];
                    if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, ch))
                    {
                        return true;
                    }
                }
            }

            return base.DeviceButtonDownCheck(type, eventArguments, bIsOutsideGraphArea, true);
        }


        /// <summary>
        /// bMousedObjectFirst and bExit are shared by reference through the loop. Once any series
        /// sets bExit, the remaining series and the base call are skipped.
        /// </summary>
        protected override void DeviceButtonUpCheck(ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType,
            bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit, bool front = true)
        {
            if (type == View2D.ObjectType.Series)
            {
                for (int i = m_listSmithLineSeries.Count - 1; i >= 0; i--)
                {
                    var ch = m_listSmithLineSeries[i];
                    HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit,
                        ch);
                    if (bExit)
                    {
                        return;
                    }
                }
            }

            base.DeviceButtonUpCheck(type, eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, true);
        }


        /// <summary>
        /// Each series processes the click itself. The first one whose interaction state leaves
        /// Idle becomes the highlighted item of the click-over-graph object, and the method returns
        /// true. With no series, or when none reacts, the base handles the click.
        /// </summary>
        protected override bool DeviceButtonClickCheck(ObjectType type, UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, bool front = true)
        {
            if (type == View2D.ObjectType.Series)
            {
                var itemCount = m_listSmithLineSeries.Count;
                if (itemCount > 0)
                {
                    for (int i = itemCount - 1; i >= 0; i--)
                    {
                        var item = m_listSmithLineSeries[i];
                        item.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bIsOutsideGraphArea, false);
                        if (item.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = item;
                            return true;
                        }
                    }
                }
            }


            return base.DeviceButtonClickCheck(type, eventArguments, eventType, bIsOutsideGraphArea, front);
        }

        /// <summary>
        /// Increments the chart's lmtgx counter before recalculating every marker's position and
        /// decrements it afterwards. The base update runs after the counter is restored.
        /// </summary>
        internal override void UpdateEventMarkers()
        {
            if (m_listEventMarkers != null)
            {
                int i = m_listEventMarkers.Count;
                if (m_Chart != null)
                {
                    m_Chart.lmtgx++;
                }
                for (int ix = 0; ix < i; ix++)
                {
                    m_listEventMarkers[ix].RecalculatePosition(true);
                }
                if (m_Chart != null)
                {
                    m_Chart.lmtgx--;
                }
            }
            base.UpdateEventMarkers();
        }


        /// <summary>
        /// A linear scan: each point is mapped to screen coordinates by the series' Smith axis, and
        /// the returned distance is squared. Example: with the cursor at (0,0) and points at (3,4)
        /// and (1,1), the squared distances are 25 and 2, so (1,1) is returned with distance 2.
        /// With no points the result is (NaN, NaN) and NaN. A series that is not SeriesBaseSmith
        /// throws ArgumentException.
        /// </summary>
        internal override PointFloat GetNearestMarker(PointFloat cursorPt, SeriesBaseRound series, out double distance)
        {
            var srs = series as SeriesBaseSmith;
            if (srs == null)
            {
                throw new System.ArgumentException("Series type incorrect.");
            }

            double minDist = double.NaN;
            PointFloat locationPt = new PointFloat(float.NaN, float.NaN);
            var dataLength = srs.m_aPoints.Length;

            double dist = double.NaN;
            PointFloat coord = default(PointFloat);
            foreach (var point in srs.Points)
            {
                srs.m_axisSmith.ValueToCoord(point.RealValue, point.ImgValue, out coord.X, out coord.Y, false);
                dist = cursorPt.SquaredDistance(coord);
                if (double.IsNaN(minDist) || dist < minDist)
                {
                    minDist = dist;
                    locationPt = coord;
                }
            }

            distance = minDist;
            return locationPt;
        }


        /// <summary>
        /// Looks only at the first m_iPointCount points and returns the index of the closest one,
        /// with its real and imaginary values and its squared distance. With no points it returns
        /// -1 and leaves every output NaN.
        /// </summary>
        internal override int GetNearestUCPointInScreenCoords(PointFloat cursorPt, SeriesBaseRound series, out double distance, out double realValueX,
            out double imaginaryValueY)
        {
            realValueX = double.NaN;
            imaginaryValueY = double.NaN;

            distance = double.NaN;
            var srs = series as SeriesBaseSmith;
            if (srs == null)
            {
                throw new System.ArgumentException("Series type incorrect.");
            }

            double minDist = double.MaxValue;
            var dataLength = srs.m_aPoints.Length;
            minDist = double.MaxValue;
            int resultIndex = -1;

            SmithSeriesPoint point;
            PointFloat coord = default(PointFloat);
            for (int i = 0; i < srs.m_iPointCount; i++)
            {
                point = srs.Points[i];
                srs.m_axisSmith.ValueToCoord(point.RealValue, point.ImgValue, out coord.X, out coord.Y, false);
                double dist = cursorPt.SquaredDistance(coord);
                // The comparison is strict, so on a tie the lower index is kept. A NaN distance
                // never wins against the MaxValue start.
                if (dist < minDist)
                {
                    minDist = dist;
                    resultIndex = i;
                }
            }

            if (0 <= resultIndex)
            {
                realValueX = srs.m_aPoints[resultIndex].RealValue;
                imaginaryValueY = srs.m_aPoints[resultIndex].ImgValue;
                distance = minDist;
            }
            else
            {
                distance = double.NaN;
            }

            return resultIndex;
        }

        /// <summary>
        /// Wraps the single line series list, so series enumeration covers only line series.
        /// </summary>
        internal override System.Collections.IEnumerator enumSeries()
        {
            return new ListArrayEnumerator(
                new System.Collections.IList[] { m_listSmithLineSeries }, false);
        }

        internal override ZoomPanOptionsRound GetZoomPanOptionsView()
        {
            return m_zoomPanOptions;
        }


        /// <summary>
        /// The view area is the control size minus margins and zoom padding on each side. Example:
        /// with an 800×600 control, margins of 50 and padding of 30 on every side, the area starts
        /// at (80, 80) with width 800−100−60 = 640 and height 600−100−60 = 440.
        /// </summary>
        protected override void CalcMarginEffects()
        {
            base.CalcMarginEffects();

            m_rectViewArea = new RectangleRD(m_margins.Left + m_zoomPanOptions.m_ppZoomPadding.Left,
                m_margins.Top + m_zoomPanOptions.m_ppZoomPadding.Top, ControlSize.X - m_margins.Right - m_margins.Left - m_zoomPanOptions.m_ppZoomPadding.Left -
                m_zoomPanOptions.m_ppZoomPadding.Right,
                ControlSize.Y - m_margins.Bottom - m_margins.Top - m_zoomPanOptions.m_ppZoomPadding.Top - m_zoomPanOptions.m_ppZoomPadding.Bottom);
        }

        /// <summary>
        /// Returns zero padding when no options exist, for example after Dispose.
        /// </summary>
        protected override Padding GetZoomPadding()
        {
            if (m_zoomPanOptions == null) return new Padding();
            return m_zoomPanOptions.m_ppZoomPadding;
        }


        #endregion

        #region properties

        /// <summary>
        /// View's series.
        /// Series can be created and modified dynamically, but also during design time.
        /// </summary>
        [Category("ChartSeriesSmith")]
        [Description("Smith point line series list")]
        public PointLineSeriesSmithList PointLineSeries
        {
            get { return m_listSmithLineSeries; }
            // Old series that are not also in the new list are disposed before the list is
            // replaced; the same list instance assigned again is kept.
            set
            {
                foreach (SeriesBaseRound item in m_listSmithLineSeries)
                {
                    if (item != null && (value == null || !value.Contains(item as PointLineSeriesSmith)))
                    {
                        item.Dispose();
                    }
                }
                // The clear is skipped when the same instance is assigned again; otherwise it
                // would empty the very list being set.
                if (value != m_listSmithLineSeries)
                {
                    m_listSmithLineSeries.Clear();
                }

                m_listSmithLineSeries = value;
                if (m_listSmithLineSeries != null)
                {
                    foreach (var item in m_listSmithLineSeries)
                    {
                        if (item != null)
                        {
                            // Each incoming series is re-parented to this view so that it belongs
                            // to this view.
                            item.ChangeParentChartNode(this);
                        }
                    }
                }
                else
                {
                    // Null becomes an empty list, so the event loops and the getter never meet a
                    // null list after a set.
                    m_listSmithLineSeries = new PointLineSeriesSmithList();
                }

                this.ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Smith event markers.
        /// </summary>
        [Category("Smith chart")]
        [Description("Smith markers")]
        public SmithEventMarkerList Markers
        {
            get
            {
                return m_listEventMarkers;
            }

            set
            {
                // Existing markers are disposed unless the same list is assigned again.
                if (m_listEventMarkers != null && m_listEventMarkers != value) m_listEventMarkers.DisposeAllAndClear();

                m_listEventMarkers = value;
                if (m_listEventMarkers != null)
                {
                    foreach (var item in m_listEventMarkers)
                    {
                        if (item != null)
                        {
                            // Incoming markers are re-parented to this view, just as series are.
                            item.ChangeParentChartNode(this);
                        }
                    }
                }
                else
                {
                    m_listEventMarkers = new SmithEventMarkerList();
                }
                FreeAxisRecs(false);
                this.ExecPropertyChanged(this, this, 0, "");
            }
        }
        /// <summary>
        /// Annotations list.
        /// </summary>
        [Description("Annotations list.")]
        public AnnotationSmithList Annotations
        {
            get { return m_listAnnotations; }
            set
            {
                // The old annotations are disposed first, unless the same list is assigned again.
                if (m_listAnnotations != null && m_listAnnotations != value) m_listAnnotations.DisposeAllAndClear();
                m_listAnnotations = value;
                if (m_listAnnotations != null)
                {
                    foreach (var item in m_listAnnotations)
                    {
                        if (item != null)
                        {
                            // Incoming annotations are re-parented to this view.
                            item.ChangeParentChartNode(this);
                        }
                    }
                }
                else
                {
                    m_listAnnotations = new AnnotationSmithList();
                }

                this.ExecPropertyChanged(this, this, 0, "");
            }
        }
        /// <summary>
        /// Legend box which shows the category entries and markers.
        /// </summary>
        [Category("Chart")]
        [Description("Legend box")]
        public LegendBoxSmith LegendBox
        {
            get
            {
                return m_legendBox as LegendBoxSmith;
            }
            set
            {
                SetLegendBox(value);
                this.ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Zoom, pan and auto-fit options
        /// </summary>
        [Category("Chart")]
        [Description("Zoom, pan and auto-fit options")]
        public ZoomPanOptionsSmith ZoomPanOptions
        {
            get
            {
                return m_zoomPanOptions;
            }
            set
            {
                // Unlike the other list and legend setters, this raises no property-changed
                // notification.
                SetZoomPanOptions(value);
            }
        }
        #endregion
    }

    /// <summary>
    /// Event data that only fixes the generic value type to PointSmith; it adds no members of its
    /// own.
    /// </summary>
    public class BeforePanningSmithEventArgs : BeforePropChangeEventArgs<PointSmith>
    {
        #region constructors
        public BeforePanningSmithEventArgs()
            : base()
        {

        }
        #endregion
    }

    public class PannedSmithEventArgs : AfterPropChangeEventArgs<PointSmith>
    {
        #region constructors
        public PannedSmithEventArgs()
            : base()
        {

        }
        #endregion
    }
}
