/*
 * Holds a Smith view's point-line series, event markers and annotations in lists, and runs
 * enumeration, pointer handling and disposal through those lists. Pointer events of type Series go
 * to the series from the end of the list back to the start, and the round base class only sees
 * them if no series handles them. Nearest-point searches convert every series point through its
 * axis to screen coordinates in parallel and then pick the closest recorded candidate. The plot
 * area is the control size less the margins and the zoom padding of the owned ZoomPanOptionsSmith.
 * The list setters dispose items they drop, re-parent the new items to this view and store an
 * empty list in place of null.
 */
namespace ElvaRo.WinForms.Charting.Views.ViewSmith
{
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.WinForms.Charting.Annotations;
    using ElvaRo.WinForms.Charting.EventMarkers;
    using ElvaRo.WinForms.Charting.SeriesRound;
    using ElvaRo.WinForms.Charting.SeriesSmith;
    using ElvaRo.WinForms.Charting.SmithSeriesModel;
    using ElvaRo.WinForms.Charting.Views.ViewRound;
    using ElvaRo.WinForms.Charting.Views.ViewXY;
    using System;
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    /// <summary>
    /// Smith chart view's base class.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("Smith chart view's base class.")]
    public abstract class ViewSmithBase : ViewRoundBase
    {
        /// <summary> 
        /// List of gSmithLineSeries.
        /// </summary>
        internal List<PointLineSeriesSmith> m_listSmithLineSeries = new List<PointLineSeriesSmith>();
        /// <summary>
        /// Collection of markers.
        /// </summary>
        internal List<SmithEventMarker> m_listEventMarkers = new List<SmithEventMarker>();
        /// <summary>
        /// Collection of annotations.
        /// </summary>
        internal List<AnnotationSmith> m_listAnnotations = new List<AnnotationSmith>();
        /// <summary>
        /// Created by CreateZoomPanOptions or replaced through SetZoomPanOptions, and disposed by
        /// this view. CalcMarginEffects and GetZoomPadding read its padding.
        /// </summary>
        protected ZoomPanOptionsSmith m_zoomPanOptions;

        internal ViewSmithBase() : base()
        {

        }

        internal ViewSmithBase(WinForms.Charting.LightningChart owner) : base(owner)
        {

        }

        protected override void Construct()
        {
            base.Construct();
        }

        protected override void Dispose(bool disposing)
        {
            // Owned series, markers, options and annotations are disposed only on an explicit
            // dispose. The references are dropped in both cases, so any later call sees null
            // fields.
            if(disposing)
            {
                if(m_listEventMarkers != null)
                {
                    m_listEventMarkers.DisposeAllAndClear();
                }
                if(m_listSmithLineSeries != null)
                {
                    m_listSmithLineSeries.DisposeAllAndClear();
                }
                if(m_zoomPanOptions != null)
                {
                    m_zoomPanOptions.Dispose();
                }
                m_listAnnotations.DisposeAllAndClear();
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
        /// Set subnode owners.
        /// </summary>
        [System.ComponentModel.Description("Set subnode owners.")]
        internal override bool ownerChanged(IChartNodeInt _owner)
        {
            // The result is true when either the base or the zoom-pan options report a change. The
            // options are always re-parented to this view when they exist.
            bool bChanged = base.ownerChanged(_owner);
            if (m_zoomPanOptions != null)
            {
                bChanged |= m_zoomPanOptions.ownerChanged(this);
            }
            return bChanged;
        }
        #region Create functions
        protected override void CreateLegendBox()
        {
            // The old box is disposed before it is replaced, so repeated create calls leave no
            // undisposed legend box behind.
            if(m_legendBox != null)
            {
                m_legendBox.Dispose();
            }
            m_legendBox = new LegendBoxSmith(this);
        }
        protected override void CreateZoomPanOptions()
        {
            // The old options are disposed before they are replaced, as in CreateLegendBox.
            if(m_zoomPanOptions != null)
            {
                m_zoomPanOptions.Dispose();
            }
            m_zoomPanOptions = new ZoomPanOptionsSmith(this);
        }
        #endregion
        #region Set functions
        protected void SetZoomPanOptions(ZoomPanOptionsSmith value)
        {
            // Passing the current object does nothing. Passing a different object disposes the
            // current options first, so the old object must not be used afterwards. Null is
            // accepted and leaves the view without options.
            if(value != m_zoomPanOptions)
            {
                if(m_zoomPanOptions != null)
                {
                    m_zoomPanOptions.Dispose();
                }
                m_zoomPanOptions = value;
            }
        }

        #endregion

        internal override List<SeriesBaseRound> getAllSeries()
        {
            // Builds a new list, so callers can change it without touching the view's series.
            // After dispose the list is empty.
            List<SeriesBaseRound> retVal = new List<SeriesBaseRound>();
            if(m_listSmithLineSeries != null)
            {
                foreach(SeriesBaseRound ser in m_listSmithLineSeries)
                {
                    retVal.Add(ser);
                }
            }
            return retVal;
        }
        internal override IEnumerator<RoundEventMarkerBase> enumeratePolarMarkers(bool forcePaintOnTop = false)
        {
            // Returns null after dispose, while enumerateAnnotationRounds returns an empty
            // enumerator in the same case.
            if(m_listEventMarkers == null)
            {
                return null;
            }
            return new ListEnumeratorEvMarks<SmithEventMarker>(m_listEventMarkers, forcePaintOnTop);
        }

        internal override ListEnumeratorAnnotsRound<AnnotationRound> enumerateAnnotationRounds(bool forcePaintOnTop = false)
        {
            ListEnumeratorAnnotsRound<AnnotationRound> retVal;
            if(m_listAnnotations != null)
            {
                retVal = new ListEnumeratorAnnotsRound<AnnotationRound>(m_listAnnotations);
                // Only the enumerator built over a list gets the paint-on-top flag; the empty one
                // keeps its default.
                retVal.bForcePaintOnTop = forcePaintOnTop;
            }
            else
            {
                retVal = new ListEnumeratorAnnotsRound<AnnotationRound>();
            }
            return retVal;
        }

        public override string ToString()
        {
            // The text comes from the localized string table by index.
            return Strings.loc_GetStringValueMult(3);
        }

        protected override bool HandleDeviceMoved(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool front = true)
        {
            // Series are tried from the last to the first, and the first one that handles the move
            // ends the search before the base class is called. The object in mibHandled is skipped
            // because it already received this event.
            if(type == View2D.ObjectType.Series)
            {
                for(int iSer = m_listSmithLineSeries.Count - 1; 0 <= iSer; --iSer)
                {
                    SeriesBaseSmith ser = m_listSmithLineSeries[iSer];
                    if(ser != mibHandled)
                    {
                        if(HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, ser))
                        {
                            return true;
                        }
                    }
                }
            }
            return base.HandleDeviceMoved(type, eventArguments, bIsOutsideGraphArea, mibHandled);
        }
        protected override bool DeviceButtonDownCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, bool front = true)
        {
            if(type == View2D.ObjectType.Series)
            {
                // The last series in the list gets the press first, and the first one that takes
                // it stops the search.
                for(int iSer = m_listSmithLineSeries.Count - 1; 0 <= iSer; --iSer)
                {
                    SeriesBaseRound ser = m_listSmithLineSeries[iSer];
                    if(HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, ser))
                    {
                        return true;
                    }
                }
            }
            return base.DeviceButtonDownCheck(type, eventArguments, bIsOutsideGraphArea);
        }
        protected override void DeviceButtonUpCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit, bool front = true)
        {
            if(type == View2D.ObjectType.Series)
            {
                // Any series may set bExit. Once it is set, no earlier series and not the base
                // class are visited.
                for(int iSer = m_listSmithLineSeries.Count - 1; 0 <= iSer; --iSer)
                {
                    SeriesBaseRound ser = m_listSmithLineSeries[iSer];
                    HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, ser);
                    if(bExit)
                    {
                        return;
                    }
                }
            }
            base.DeviceButtonUpCheck(type, eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit);
        }
        protected override bool DeviceButtonClickCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, bool front = true)
        {
            if(type == View2D.ObjectType.Series)
            {
                int iLen = m_listSmithLineSeries.Count;
                if(0 < iLen)
                {
                    for(int iSer = iLen - 1; 0 <= iSer; --iSer)
                    {
                        SeriesBaseRound ser = m_listSmithLineSeries[iSer];
                        // Each series gets the click with ObjectType.Undefined. The first series
                        // whose interactive state is no longer Dormant is stored as the pressed
                        // object, and the base class is skipped.
                        ser.OnUserInteraction(eventArguments, eventType, View2D.ObjectType.Undefined, false, bIsOutsideGraphArea);
                        if(ser.m_mxInteractive != InteractiveState.Dormant)
                        {
                            m_inMouseDeviceButtonDown.m_mouseDevice_Arr_Dn = ser;
                            return true;
                        }
                    }
                }
            }
            return base.DeviceButtonClickCheck(type, eventArguments, eventType, bIsOutsideGraphArea, front);
        }

        internal override void renewCacheValues()
        {
            if(m_listEventMarkers != null)
            {
                int iLen = m_listEventMarkers.Count;
                // numLock stays raised while every marker renews its cached value and is lowered
                // afterwards. The markers are renewed before the base class renews its own values.
                if(lockHelper != null)
                {
                    ++lockHelper.numLock;
                }
                for(int i = 0; i < iLen; ++i)
                {
                    m_listEventMarkers[i].renewCacheValue(true);
                }
                if(lockHelper != null)
                {
                    --lockHelper.numLock;
                }
            }
            base.renewCacheValues();
        }

        internal override PointFloat FindNearestGraphPos(PointFloat relPoint, SeriesBaseRound Nse, out double minDistance)
        {
            // Only Smith series are accepted; any other series type throws ArgumentException.
            SeriesBaseSmith Ser = Nse as SeriesBaseSmith;
            if(Ser == null)
            {
                throw new ArgumentException(Strings.loc_GetStringValueMult(11));
            }
            // NaN means no candidate yet, so an empty or fully clipped series returns a NaN point
            // and a NaN distance.
            double minDist = double.NaN;
            PointFloat retPoint = new PointFloat(float.NaN, float.NaN);
            int iLen = Ser.m_aPoints.Length;
            var tuples = new ConcurrentBag<Tuple<double, PointFloat>>();
            PointFloat q = new PointFloat(0, 0);
            bool aam = Ser.ClipInsideGraph;
            try
            {
                // Each point goes through ValueToUCValue and then UCValueToCoord to get its screen
                // position. Its AreaInBetween value to relPoint is the distance. Any point that
                // beats the running minimum is added to the bag, so the bag can hold several
                // candidates.
                Parallel.For(0, iLen, WinForms.Charting.DrawingStuff.GlobalCommonFunctions.maxPParrallerFor, 
                    iSeriesPoint =>
                    {
                        SmithSeriesPoint p = Ser.m_aPoints[iSeriesPoint];
                        bool shouldContinue = true;

                        var ufPt = Ser.m_axis.ValueToUCValue(p);
                        // With ClipInsideGraph set, a point is used only when the AreaInBetween
                        // value from (0,0) to its converted value is below 1.
                        if (aam)
                        {
                            shouldContinue = q.AreaInBetween(ufPt.ToPointFloat()) < 1;
                        }
                        if (shouldContinue)
                        {
                            PointFloat screenPos = Ser.m_axis.m_View.UCValueToCoord(ufPt, false).ToPointFloat();
                            double dist = relPoint.AreaInBetween(screenPos);
                            if (double.IsNaN(minDist) || dist < minDist)
                            {
                                minDist = dist;
                                tuples.Add(new Tuple<double, PointFloat>(dist,screenPos));
                            }
                        }
                    });
            }
            catch (Exception)
            {
                System.Diagnostics.Debugger.Break();
            }

            // The second pass starts again from NaN and scans every recorded candidate in turn.
            // Example: candidates with distances 9, 4 and 6 return the screen position recorded
            // with 4.
            minDist = double.NaN;

            foreach(Tuple<double, PointFloat> tuple in tuples)
            {
                if (double.IsNaN(minDist) || tuple.Item1 < minDist)
                {
                    minDist = tuple.Item1;
                    retPoint = tuple.Item2;
                }
            }
      
            minDistance = minDist;
            return retPoint;
        }
        internal override void findNearestPointInXYSpace(PointFloat relPoint, SeriesBaseRound series, out double minDistance, out double outValueX, out double outValueY)
        {
            // All outputs start as NaN, and the caller gets these values when no point qualifies.
            outValueX = double.NaN;
            outValueY = double.NaN;
            minDistance = double.NaN;
            SeriesBaseSmith ser = series as SeriesBaseSmith;
            if (ser == null)
            {
                throw new ArgumentException(Strings.loc_GetStringValueMult(12));
            }
            // Runs the same search as FindNearestGraphPos, but each candidate records the point
            // index. MaxValue, not NaN, marks that no candidate was found yet.
            double minDist = double.MaxValue;
            int iLen = ser.m_aPoints.Length;
            var tuples = new ConcurrentBag<Tuple<double, int>>();
            {
                PointFloat q = new PointFloat(0, 0);
                bool aam = ser.ClipInsideGraph;
                Parallel.For(0, iLen, WinForms.Charting.DrawingStuff.GlobalCommonFunctions.maxPParrallerFor, iSeriesPoint =>
                {
                    SmithSeriesPoint p = ser.m_aPoints[iSeriesPoint];
                    bool shouldContinue = true;

                    var ufPt = ser.m_axis.ValueToUCValue(p);
                    if (aam)
                    {
                        shouldContinue = q.AreaInBetween(ufPt.ToPointFloat()) < 1;
                    }
                    if (shouldContinue)
                    {
                        PointFloat screenPos = ser.m_axis.m_View.UCValueToCoord(ufPt, false).ToPointFloat();
                        double dist = relPoint.AreaInBetween(screenPos);
                        if (dist < minDist)
                        {
                            minDist = dist;
                            tuples.Add(new Tuple<double, int>(dist, iSeriesPoint));
                        }
                    }
                });
            }
            minDist = double.MaxValue;
            int minDistIndex = -1;
            foreach(Tuple<double, int> tuple in tuples)
            {
                if(tuple.Item1 < minDist)
                {
                    minDist = tuple.Item1;
                    minDistIndex = tuple.Item2;
                }
            }
            // minDistIndex stays -1 when the series has no points or all of them were clipped.
            // Otherwise the nearest point's real and imaginary values are returned with its
            // distance.
            if(0 <= minDistIndex)
            {
                outValueX = ser.m_aPoints[minDistIndex].RealValue;
                outValueY = ser.m_aPoints[minDistIndex].ImgValue;
                minDistance = minDist;
                return;
            }
            minDistance = double.NaN;
        }

        internal override IEnumerator enumerateSeries()
        {
            // Only the point-line series list is enumerated.
            return new ListEnumeratorSeriesRound(new IList[] { m_listSmithLineSeries }, false);
        }

        internal override WinForms.Charting.Views.ViewRound.ZoomPanOptionsRound GetZoomPanOptionsRound()
        {
            // Hands out the Smith options as their round base type for the round-view code.
            return m_zoomPanOptions;
        }

        protected override void CalcMarginEffects()
        {
            base.CalcMarginEffects();
            // Every side of the plot area is inset by the margin plus the zoom padding. Example: a
            // size of 400 by 300 with margins of 10 on every side and the default padding of 30
            // gives origin (40, 40) and size 320 by 220.
            m_rcPlotAreaDef = new RectangleRD(
                (float)(m_margins.Left + m_zoomPanOptions.m_ppZoomPadding.Left),
                (float)(m_margins.Top + m_zoomPanOptions.m_ppZoomPadding.Top),
                (float)(size.X - m_margins.Right - m_margins.Left - m_zoomPanOptions.m_ppZoomPadding.Left -
                        m_zoomPanOptions.m_ppZoomPadding.Right),
                (float)(size.Y - m_margins.Bottom - m_margins.Top - m_zoomPanOptions.m_ppZoomPadding.Top -
                        m_zoomPanOptions.m_ppZoomPadding.Bottom));
        }
        protected override System.Windows.Forms.Padding GetZoomPadding()
        {
            // A view without options adds zero padding.
            if(m_zoomPanOptions == null)
            {
                return new System.Windows.Forms.Padding();
            }
            return m_zoomPanOptions.m_ppZoomPadding;
        }

        #region Properties

        /// <summary>
        /// List of super imposed Smith -charts
        /// </summary>
        /// 
        [Category("ChartSeriesSmith")]
        [Description("Smith point line series list")]
        public List<PointLineSeriesSmith> PointLineSeries
        {
            get { return m_listSmithLineSeries; }
            set
            {
                // Setting the list disposes every old series that is not also in the new list.
                foreach(SeriesBaseRound ser in m_listSmithLineSeries)
                {
                    // A series that is also in the new list survives. Every other old series is
                    // disposed, and a null value disposes all of them.
                    if(ser != null && (value == null || !value.Contains(ser as PointLineSeriesSmith)))
                    {
                        ser.Dispose();
                    }
                }
                // The old list is cleared only when a different list is passed, so assigning the
                // current list keeps its contents.
                if(value != m_listSmithLineSeries)
                {
                    m_listSmithLineSeries.Clear();
                }
                m_listSmithLineSeries = value;
                // Each non-null new series is re-parented to this view. Null is replaced with an
                // empty list, so the getter keeps returning a list.
                if(m_listSmithLineSeries != null)
                {
                    foreach(PointLineSeriesSmith ser in m_listSmithLineSeries)
                    {
                        if(ser != null)
                        {
                            ser.ownerChanged(this);
                        }
                    }
                }
                else
                {
                    m_listSmithLineSeries = new List<PointLineSeriesSmith>();
                }
                base.RaiseNodeChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// List of markers.
        /// </summary>
        /// 
        [Category("Smith chart")]
        [Description("Smith markers")]
        public List<SmithEventMarker> Markers
        {
            get { return m_listEventMarkers; }
            set
            {
                // When a different list is assigned, every marker of the old list is disposed,
                // including any marker that is also in the new list. Assigning the same list
                // disposes nothing.
                if(m_listEventMarkers != null && m_listEventMarkers != value)
                {
                    m_listEventMarkers.DisposeAllAndClear();
                }
                m_listEventMarkers = value;
                if(m_listEventMarkers != null)
                {
                    foreach(SmithEventMarker ev in m_listEventMarkers)
                    {
                        if(ev != null)
                        {
                            ev.ownerChanged(this);
                        }
                    }
                }
                else
                {
                    m_listEventMarkers = new List<SmithEventMarker>();
                }
                // Match values are renewed only after all new markers are re-parented, and before
                // the node change is raised.
                renewMatchValues(false);
                base.RaiseNodeChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Annotations list.
        /// </summary>
        [Description("Annotations list.")]
        public List<AnnotationSmith> Annotations
        {
            get { return m_listAnnotations; }
            set
            {
                // Works like Markers: a replaced list is disposed entirely, new annotations are
                // re-parented, and null becomes an empty list.
                if(m_listAnnotations != null && m_listAnnotations != value)
                {
                    m_listAnnotations.DisposeAllAndClear();
                }
                m_listAnnotations = value;
                if(m_listAnnotations != null)
                {
                    foreach(AnnotationSmith ann in m_listAnnotations)
                    {
                        if(ann != null)
                        {
                            ann.ownerChanged(this);
                        }
                    }
                }
                else
                {
                    m_listAnnotations = new List<AnnotationSmith>();
                }
                base.RaiseNodeChanged(this, this, 0u, "");
            }
        }


        [Category("Chart")]
        [Description("Legend box")]
        public LegendBoxSmith LegendBox
        {
            // Returns null when the box held is not a LegendBoxSmith.
            get { return m_legendBox as LegendBoxSmith; }
            set
            {
                // The box is replaced through SetLegendBox before the node change is raised.
                SetLegendBox(value);
                base.RaiseNodeChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Zoom and panning options affecting the end-user's possibilities to zoom and pan the view.
        /// </summary>
        [Category("Chart")]
        [Description("Zoom, pan and auto-fit options")]
        public ZoomPanOptionsSmith ZoomPanOptions
        {
            get { return m_zoomPanOptions; }
            set
            {
                // Unlike the other setters, this one raises no node change and does not re-parent
                // the new options to this view.
                SetZoomPanOptions(value);
            }
        }
        #endregion
    }

    /// <summary>
    /// Event argument types for panning a Smith view; they carry PointSmith values from before and
    /// after the change.
    /// </summary>
    public class BeforePanningSmithEventArgs : BeforePropChangeEventArgs<PointSmith> { }
    public class PannedSmithEventArgs : AfterPropChangeEventArgs<PointSmith> { }
}
