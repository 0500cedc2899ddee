/*
 * Holds the polar view's content lists (point-line, area and intensity-grid series, event markers,
 * annotations and sectors) and its polar zoom/pan options, and connects them to the round-view
 * base through overrides. Each list setter disposes the old list's items, stores the new list,
 * turns null into an empty list, reparents the items to this view and raises a change
 * notification. Pointer events for sectors go through the Check and Moved methods, which walk the
 * sector list from last to first and hand each qualifying sector to the per-item Action handlers
 * before the base class runs. Data bounds and nearest-point searches work on series points in
 * drawing coordinates and can skip points outside a circle around DrawingCenter. The wheel helpers
 * move or rescale a polar axis amplitude range, and stored counts let UpdateViewItemCount and
 * SetNewParent notice list-size changes once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ElvaRo;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.SeriesPolar;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewRound;
using static ElvaRo.WPF.Charting.Views.View2D;
using static ElvaRo.Common.InternalExtensions.InternalExtensions;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using System.Windows;
using ElvaRo.WPF.Charting.SeriesRound;


namespace ElvaRo.WPF.Charting.Views.ViewPolar
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    /// <summary>
    /// Abstract polar view base, built only through the internal constructors; after
    /// deserialization the three [NonSerialized] counts start at zero, so the next
    /// UpdateViewItemCount reports a change for any non-empty tracked list.
    /// </summary>
    [Serializable()]
    [Description("Polar chart view's base class.")]
    public abstract class ViewPolarBase : ViewRoundBase
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal global::ElvaRo.RenderingDefinitions.RectangleRD rblog;

        /// <summary>
        /// These three counts hold the list sizes seen on the previous UpdateViewItemCount call; a
        /// difference from the current size is reported as a change and the stored value is then
        /// updated.
        /// </summary>
        [NonSerialized]
        private int m_iPreviousPointLineSeriesCount;
        [NonSerialized]
        private int m_iPreviousAreaSeriesCount;
        [NonSerialized]
        private int m_iPreviousSectorCount;
        /// <summary>
        /// Sector count kept only for SetNewParent, separate from m_iPreviousSectorCount, so each
        /// method detects the same change on its own; unlike the three counts above it is
        /// serialized.
        /// </summary>
        private int m_iPreviousTimerSectorCount;
        #region Constructors and Destructors

        internal ViewPolarBase()
            : base()
        {
        }

        internal ViewPolarBase(LightningChart root)
            : base(root)
        {
        }

        #endregion

        #region Methods
        /// <summary>
        /// The lists are created before base.Construct is called, so they already exist when it
        /// runs; the zoom options are not created here.
        /// </summary>
        protected override void Construct()
        {
            m_listAnnotations = new AnnotationPolarList();
            m_listAreaSeriesPolar = new AreaSeriesPolarList();
            m_listPolarLineSeries = new PointLineSeriesPolarList();
            m_listIntensityGridSeries = new IntensityGridSeriesPolarList();
            m_listSectors = new SectorList();
            m_listEventMarkers = new PolarEventMarkerList();
            base.Construct();
        }

    

        /// <summary>
        /// Reparents the zoom options and every non-null child item to this view, OR-ing each
        /// result into b, so the method returns true when the base or any child reports true.
        /// </summary>
        internal override bool SetNewParent(IChartNodeInt root)
        {
            bool b = base.SetNewParent(root);
            if (m_zoomPanOptions != null)
            {
                b |= m_zoomPanOptions.SetNewParent(this);
            }
            foreach (AreaSeriesPolar pls in m_listAreaSeriesPolar)
                if (pls != null)
                    b |= pls.SetNewParent(this);
            foreach (PointLineSeriesPolar pls in m_listPolarLineSeries)
                if (pls != null)
                    b |= pls.SetNewParent(this);
            if (m_listSectors != null)
                foreach (Sector s in m_listSectors)
                    if (s != null)
                        b |= s.SetNewParent(this);
            // A change in sector count since the last pass triggers FreeAllSeriesDrawData and a legend refresh.
            // The stored count is updated only after that work, so each change is handled once.
            if (m_listSectors != null)
                if (m_listSectors.Count != m_iPreviousTimerSectorCount)
                {
                    FreeAllSeriesDrawData(false);
                    if (m_legendBox != null && m_legendBox.m_bVisible) FreeAllLegendBoxIconData();
                    m_iPreviousTimerSectorCount = m_listSectors.Count;
                }
            // Event markers are reparented after the sector-count check, so their results still go
            // into the return value.
            if (m_listEventMarkers != null)
                foreach (PolarEventMarker em in m_listEventMarkers)
                    if (em != null)
                        b |= em.SetNewParent(this);
            return b;
        }

        /// <summary>
        /// Items in the child lists and the zoom options are disposed only when disposing is true;
        /// the references are cleared in both cases, before base.Dispose runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_listAreaSeriesPolar != null) m_listAreaSeriesPolar.DisposeAllAndClear();
                if (m_listPolarLineSeries != null) m_listPolarLineSeries.DisposeAllAndClear();
                if (m_listEventMarkers != null) m_listEventMarkers.DisposeAllAndClear();
                if (m_listSectors != null) m_listSectors.DisposeAllAndClear();
                if (m_listAnnotations != null) m_listAnnotations.DisposeAllAndClear();
                if (m_listIntensityGridSeries != null) m_listIntensityGridSeries.DisposeAllAndClear();
                if (m_zoomPanOptions != null) m_zoomPanOptions.Dispose();
            }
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
        /// Besides the base work, drops the cached draw data of every sector so it is rebuilt on a
        /// later pass.
        /// </summary>
        internal override void PendingFreeLegendBoxIconData()
        {
            base.PendingFreeLegendBoxIconData();
            if (m_listSectors != null)
                foreach (Sector s in m_listSectors)
                    s.FreeDrawDataMembers();
        }

        protected override void FreeZoomDrawData()
        {
            base.FreeZoomDrawData();
        }
        /// <summary>
        /// Any existing legend box is disposed before it is replaced with a polar one bound to this
        /// view.
        /// </summary>
        protected override void CreateLegendBox()
        {
            if (m_legendBox != null)
                m_legendBox.Dispose();
            m_legendBox = new LegendBoxPolar(this);
        }

        /// <summary>
        /// Any existing zoom options are disposed before being replaced with polar options bound to
        /// this view.
        /// </summary>
        protected override void CreateZoomPanOptions()
        {
            if (m_zoomPanOptions != null)
                m_zoomPanOptions.Dispose();
            m_zoomPanOptions = new ZoomPanOptionsPolar(this);
        }

        /// <summary>
        /// Assigning the instance already held does nothing; otherwise the old options are disposed
        /// even when the new value is null, a non-null value is reparented to this view, and null
        /// is stored as given, after which GetZoomPadding returns an empty Thickness.
        /// </summary>
        protected void SetZoomPanOptions(ZoomPanOptionsPolar value)
        {
            if (value != m_zoomPanOptions)
            {
                if (m_zoomPanOptions != null) m_zoomPanOptions.Dispose();

                m_zoomPanOptions = value;
                if (m_zoomPanOptions != null) m_zoomPanOptions.SetNewParent(this);
            }
        }

        /// <summary>
        /// Clears sector caches from flag bits in dwMsgCode before forwarding to the base: bit 128
        /// from a round axis frees primitives only of sectors whose m_axisPolar is that axis, bit
        /// 16 or 64 from any source frees draw data of every sector, and bit 32 from a sector frees
        /// that sector's primitives. For example, code 48 (16 plus 32) sent by a sector frees every
        /// sector's draw data and then that sector's primitives.
        /// </summary>
        internal override void OnPropertyChanged(object eventGenerator, object caller, uint dwMsgCode, string strDescription)
        {
            if (eventGenerator is AxisRoundBase && ((dwMsgCode & 128u) == 128u))
                if (m_listSectors != null)
                    foreach (Sector s in m_listSectors)
                        if (s.m_axisPolar == eventGenerator)
                            s.FreePrimitives();
            if (((dwMsgCode & 16u) == 16u) ||
                ((dwMsgCode & 64u) == 64u))
                if (m_listSectors != null)
                    foreach (Sector s in m_listSectors)
                        s.FreeDrawDataMembers();
            if (eventGenerator is Sector &&
                ((dwMsgCode & 32u) == 32u))
                ((Sector)eventGenerator).FreePrimitives();
            base.OnPropertyChanged(eventGenerator, caller, dwMsgCode, strDescription);
        }

        /// <summary>
        /// For a round legend box, takes the pointer position from m_Chart.rjped and, when it lies
        /// inside m_legendBox.m_rectLegendBox with edges included, offers the press to each
        /// sector's legend entry in list order. The first sector that handles it returns true at
        /// once and the base handler is not called. With checkboxes shown only checkbox-and-title
        /// hits are tested; without them, title-text hits are tested only when
        /// m_bMoveFromSeriesTitle is false.
        /// </summary>
        protected override bool HandleDeviceButtonDownAction(UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject item)
        {
            bool bMouseHit = false;

            if (item is LegendBoxRound)
            {
                // The casts truncate, so a position of 10.9 is tested as pixel 10.
                Double2 pp = m_Chart.rjped;
                int X = (int)pp.X;
                int Y = (int)pp.Y;
                if (X >= m_legendBox.m_rectLegendBox.X && X <= m_legendBox.m_rectLegendBox.Right && Y >= m_legendBox.m_rectLegendBox.Y && Y <= m_legendBox.m_rectLegendBox.Bottom)
                {
                    if (m_legendBox.m_bShowCheckboxes)
                    {
                        for (int i = 0; m_listSectors != null && i < m_listSectors.Count; i++)
                        {
                            Sector series2D = m_listSectors[i];

                            if (((LegendBoxObject)series2D).HandleButtonDownOrClickCheckBoxAndTitle(X, Y, m_legendBox, this) )
                            {
                                return true;
                            }
                        }
                    }
                    else if (!m_legendBox.m_bMoveFromSeriesTitle)
                    {
                        for (int i = 0; m_listSectors != null && i < m_listSectors.Count; i++)
                        {
                            Sector series2D = m_listSectors[i];

                            if (((LegendBoxObject)series2D).HandleButtonDownOrClickTitleText(X, Y, m_legendBox, this) )
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            // Reached when no sector took the press, including every item that is not a round
            // legend box; the result is what the base reports.
            bMouseHit |= base.HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, item);
            return bMouseHit;
        }

        /// <summary>
        /// Release counterpart of the button-down handler: the first sector whose legend entry
        /// accepts the release sets bExit, stops the loop and keeps the base handler from running;
        /// otherwise the base handler is called.
        /// </summary>
        protected override void HandleDeviceButtonUpAction(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit, UserInteractiveObject item)
        {
            bool bKeepLooking = true;
            Double2 pp = m_Chart.rjped;
            int X = (int)pp.X;
            int Y = (int)pp.Y;

            if (item is LegendBoxRound)
            {
                if (((item as LegendBoxRound)).m_bShowCheckboxes)
                {
                    for (int i = 0; m_listSectors != null && i < m_listSectors.Count; i++)
                    {
                        Sector series2D = m_listSectors[i];

                        if (((LegendBoxObject)series2D).HandleButtonUpCheckBoxAndTitle(X, Y, m_legendBox, this))
                        {
                            // Visibility is toggled only when a handler is attached to
                            // m_seriesVisibleStateChanged; the following Dispose call runs for
                            // every accepted release.
                            if (m_legendBox.m_seriesVisibleStateChanged != null)
                            {
                                series2D.m_bVisible = !series2D.m_bVisible;
                            }

                            series2D.Dispose();

                            bExit = true;
                            bKeepLooking = false;
                            break;
                        }
                    }
                }
                else if (!m_legendBox.m_bMoveFromSeriesTitle)
                {
                    for (int i = 0; m_listSectors != null && i < m_listSectors.Count; i++)
                    {
                        Sector series2D = m_listSectors[i];

                        if (((LegendBoxObject)series2D).HandleButtonUpTitle(X, Y, m_legendBox, this) )
                        {
                            bExit = true;
                            bKeepLooking = false;
                            break;
                        }
                    }
                }
            }
            if (bKeepLooking) base.HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, item);
        }

        /// <summary>
        /// For Sectors, a null or empty list makes the start index -1 and skips the loop; otherwise
        /// sectors are tried from last to first, and a sector is tried only when its m_bIsBehind
        /// flag equals front. The first one whose button-down action reports a hit returns true
        /// before the base check.
        /// </summary>
        protected override bool DeviceButtonDownCheck(ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, bool front = true)
        {
            if (type == ObjectType.Sectors)
            {
                for (int i = (m_listSectors != null ? m_listSectors.Count : 0) - 1; i >= 0; --i)
                {
                    UserInteractiveObject mibHandled = m_listSectors[i];
                    if ((((Sector)mibHandled)).m_bIsBehind != !front)
                        if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, mibHandled)) return true;
                }
            }
            return base.DeviceButtonDownCheck(type, eventArguments, bIsOutsideGraphArea, front);
        }

        /// <summary>
        /// For Sectors, only sectors whose m_bIsBehind differs from front get the release, last
        /// first. The loop does not stop on bExit, so every qualifying sector is handled, and the
        /// base check always runs afterwards.
        /// </summary>
        protected override void DeviceButtonUpCheck(ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool interactedObjectFirst, ref bool bExit, bool front = true)
        {
            if (type == ObjectType.Sectors)
            {
                for (int i = (m_listSectors != null ? m_listSectors.Count : 0) - 1; i >= 0; --i)
                {
                    UserInteractiveObject mibHandled = m_listSectors[i];
                    if ((((Sector)mibHandled)).m_bIsBehind != front)
                        HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref interactedObjectFirst, ref bExit, mibHandled);
                }
            }
            base.DeviceButtonUpCheck(type, eventArguments, eventType, bIsOutsideGraphArea, ref interactedObjectFirst, ref bExit, front);
        }

        /// <summary>
        /// Each qualifying sector, last first and with m_bIsBehind different from front, updates
        /// its interaction state from the event. The first one no longer Idle is stored in
        /// mibMouseOn.Item and ends the search with true; if none leaves Idle the base check
        /// decides.
        /// </summary>
        protected override bool DeviceButtonClickCheck(ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, bool front = true)
        {
            if (type == ObjectType.Sectors)
            {
                for (int i = (m_listSectors != null ? m_listSectors.Count : 0) - 1; i >= 0; --i)
                {
                    Sector mousedObj = m_listSectors[i];

                    if (((mousedObj as Sector)).m_bIsBehind != front)
                    {
                        mousedObj.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bIsOutsideGraphArea, false);

                        if (mousedObj.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            mibMouseOn.Item = mousedObj;
                            return true;
                        }
                    }
                }
            }
            return base.DeviceButtonClickCheck(type, eventArguments, eventType, bIsOutsideGraphArea, front);
        }

        /// <summary>
        /// Skips mibHandled, the item already being handled, so it is not processed twice; the
        /// first other qualifying sector whose move action reports a hit returns true before the
        /// base runs.
        /// </summary>
        protected override bool HandleDeviceMoved(ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool front = true)
        {
            if (type == ObjectType.Sectors)
            {
                for (int i = (m_listSectors != null ? m_listSectors.Count : 0) - 1; i >= 0; --i)
                {
                    UserInteractiveObject uio = m_listSectors[i];
                    if (((uio as Sector)).m_bIsBehind != front)
                        if (uio != mibHandled) if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, uio)) return true;
                }
            }
            return base.HandleDeviceMoved(type, eventArguments, bIsOutsideGraphArea, mibHandled, front);
        }

        public override string ToString()
        {
            return "PolarBase";
        }

        /// <summary>
        /// Returns true if the base or any tracked list changed size since the previous call and
        /// stores the new sizes. Example: sectors going from 3 to 2 give true once, then false on
        /// the next call if nothing else changes. Intensity-grid series, markers and annotations
        /// are not counted here.
        /// </summary>
        internal override bool UpdateViewItemCount()
        {
            bool bChanged = base.UpdateViewItemCount();
            if (m_listAreaSeriesPolar != null && m_iPreviousAreaSeriesCount != m_listAreaSeriesPolar.Count) { bChanged = true; m_iPreviousAreaSeriesCount = m_listAreaSeriesPolar.Count; }
            if (m_listPolarLineSeries != null && m_iPreviousPointLineSeriesCount != m_listPolarLineSeries.Count) { bChanged = true; m_iPreviousPointLineSeriesCount = m_listPolarLineSeries.Count; }
            if (m_listSectors != null && m_iPreviousSectorCount != m_listSectors.Count) { bChanged = true; m_iPreviousSectorCount = m_listSectors.Count; }
            return bChanged;
        }
        #endregion

        /// <summary>
        /// Returns null rather than an empty enumerator when there is no marker list, so the result
        /// can be null.
        /// </summary>
        internal override IEnumerator<RoundEventMarkerBase> GetEventMarkerEnumerator(bool backToFront = false)
        {
            if (this.m_listEventMarkers != null)
            {
                return new MultiListEnumerator<RoundEventMarkerBase>(this.m_listEventMarkers, backToFront);
            }
            return null;
        }

        /// <summary>
        /// Always returns a list, empty when there is no annotation list; backToFront sets
        /// ReverseOrder on the list built from the annotations.
        /// </summary>
        internal override MultiList<AnnotationRound> GetAnnotations(bool backToFront = false)
        {
            MultiList<AnnotationRound> ps;
            if (this.m_listAnnotations != null)
            {
                ps = new MultiList<AnnotationRound>(this.m_listAnnotations);
                ps.ReverseOrder = backToFront;
            }
            else
            {
                ps = new MultiList<AnnotationRound>();
            }
            return ps;
        }

        /// <summary>
        /// Copies the result of GetRoundItems into a new list for the caller.
        /// </summary>
        internal override List<RoundItemBase> GetChildsList()
        {
            return new List<RoundItemBase>(GetRoundItems().ToArray());
        }
        /// <summary>
        /// Collects intensity-grid, point-line and area series in that order, skipping any list
        /// that is null; markers, annotations and sectors are not included. count is reassigned for
        /// each list.
        /// </summary>
        internal List<RoundItemBase> GetRoundItems()
        {
            List<RoundItemBase> list = new List<RoundItemBase>();
            int count = 0;
            if (m_listIntensityGridSeries != null)
            {
                count = m_listIntensityGridSeries.Count;
                for (int i = 0; i < count; i++)
                {
                    list.Add(m_listIntensityGridSeries[i]);
                }
            }
            if (m_listPolarLineSeries != null)
            {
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
        /// Returns the point-line, area and intensity-grid series, in that order, whose m_axis
        /// equals _axPolar by ==; an axis with no series gives an empty list.
        /// </summary>
        internal List<RoundItemBase> GetSeriesOfAxis(AxisPolar _axPolar)
        {
            List<RoundItemBase> list = new List<RoundItemBase>();
            foreach (RoundItemBase series in m_listPolarLineSeries)
                if (series.m_axis == _axPolar) list.Add(series);
            foreach (RoundItemBase rbSerie in m_listAreaSeriesPolar)
                if (rbSerie.m_axis == _axPolar) list.Add(rbSerie);
            foreach (RoundItemBase rbSerie in m_listIntensityGridSeries)
                if (rbSerie.m_axis == _axPolar) list.Add(rbSerie);
            return list;
        }

        /// <summary>
        /// Bounding rectangle, in the coordinates returned by each series axis's ValueToCoord, of
        /// every point in point-line and area series with IncludeInAutoFit set. Both lists share
        /// one index range: i below the point-line count picks a point-line series, larger i picks
        /// area series i minus that count. Example: accepted points (10,20) and (30,5) give X 10, Y
        /// 5, width 20, height 15. If no point is accepted, min and max stay at the default
        /// PointFloat and the width and height are zero.
        /// </summary>
        protected override RectangleXYF GetDataBounds()
        {
            PointFloat min, max, pf = new PointFloat();
            min = max = pf;
            bool bFirst = true;
            int numberOfPointsInSeries;
            SeriesBasePolar series;
            PolarSeriesPoint serie;
            int pointLineSeriesCount = m_listPolarLineSeries.Count;
            int areaSeriesCount = m_listAreaSeriesPolar.Count;
            PointFloat pfCenter = DrawingCenter;
            // Clipping threshold is half the content diameter squared, e.g. a diameter of 400
            // gives 40000, compared with the DistanceCbSquareTo value from DrawingCenter.
            double dCoeffSquared = Math.Pow((m_dContentDiameter / 2d), 2);
            for (int i = 0; i < pointLineSeriesCount + areaSeriesCount; ++i)
            {
                if (i < pointLineSeriesCount)
                {
                    series = m_listPolarLineSeries[i];
                }
                else
                {
                    series = m_listAreaSeriesPolar[i - pointLineSeriesCount];
                }
                if (series.IncludeInAutoFit)
                {
                    numberOfPointsInSeries = series.Points.Length;
                    for (int j = 0; j < numberOfPointsInSeries; ++j)
                    {
                        serie = series.Points[j];
                        pf = series.m_axis.ValueToCoord(serie, false).ToRenderingType();
                        if (series.ClipInsideGraph && pf.DistanceCbSquareTo(pfCenter) > dCoeffSquared) continue;
                        // The first accepted point seeds both min and max, so the default starting
                        // value never widens the box once any point is accepted.
                        if (bFirst)
                        {
                            min = max = pf; bFirst = false;
                        }
                        if (pf.X < min.X) min.X = pf.X;
                        if (pf.Y < min.Y) min.Y = pf.Y;
                        if (pf.X > max.X) max.X = pf.X;
                        if (pf.Y > max.Y) max.Y = pf.Y;
                    }
                }
            }
            pf = max - min;
            return new RectangleXYF(min.X, min.Y, pf.X, pf.Y);
        }


        /// <summary>
        /// Searches the series' precalculated coordinates in m_PreCalculatedPF, over Points.Length
        /// entries, for the one closest to from. With clipping, entries whose value from
        /// DrawingCenter is at or above mtyiw squared are skipped. distMin starts as NaN so the
        /// first accepted entry is always taken, and only a strictly smaller value replaces it, so
        /// ties keep the earlier entry. If nothing is accepted, distance is NaN and the returned
        /// point is (NaN, NaN).
        /// </summary>
        internal override PointFloat GetNearestDataPointCoord(PointFloat from, SeriesBaseRound series, out double distance)
        {
            double distTemp = double.NaN;
            double distMin = double.NaN;
            PointFloat pfCoordTemp;
            PointFloat pfOut = new PointFloat(float.NaN, float.NaN);

            SeriesBasePolar sbp = series as SeriesBasePolar;
            // Only series deriving from SeriesBasePolar are accepted; any other series throws
            // ArgumentException.
            if (sbp == null) throw new ArgumentException("Series is not properly defined! It must be APointLineSeriesPolar");

            int count = sbp.Points.Length;
            PointFloat pfCenter = DrawingCenter;
            bool clip = series.ClipInsideGraph;
            double dCoeffSquared = Math.Pow(mtyiw, 2);

            for (int i = 0; i < count; i++)
            {
                pfCoordTemp = sbp.m_PreCalculatedPF[i];
                if (clip && pfCenter.DistanceCbSquareTo(pfCoordTemp) >= dCoeffSquared) continue;
                distTemp = from.DistanceCbSquareTo(pfCoordTemp);
                if (double.IsNaN(distMin) || distTemp < distMin)
                {
                    distMin = distTemp;
                    pfOut = pfCoordTemp;
                }
            }
            distance = distMin;
            return pfOut;
        }


        /// <summary>
        /// Same search as GetNearestDataPointCoord, but bounded by m_iPointCount and seeded with
        /// double.MaxValue; it returns the index of the closest accepted entry and reads Angle and
        /// Amplitude for that index from m_aPoints. Ties keep the earlier index.
        /// </summary>
        internal override int GetNearestDataPointIdxCoord(PointFloat from, SeriesBaseRound series, out double distance, out double angle, out double amplitude)
        {
            SeriesBasePolar sbp = series as SeriesBasePolar;
            if (sbp == null) throw new ArgumentException("Series is not properly defined! It must be APointLineSeriesPolar");

            int count = sbp.m_iPointCount;
            PointFloat pfCenter = DrawingCenter;
            bool clip = series.ClipInsideGraph;
            int iOut = -1;
            double dTemp, dMin = double.MaxValue;
            double dCoeffSquared = Math.Pow(mtyiw, 2);
            for (int i = 0; i < count; i++)
            {
                PointFloat pf = sbp.m_PreCalculatedPF[i];
                if (clip && pfCenter.DistanceCbSquareTo(pf) >= dCoeffSquared) continue;
                dTemp = from.DistanceCbSquareTo(pf);
                if (dTemp < dMin)
                {
                    iOut = i; dMin = dTemp;
                }
            }
            // With no accepted entry, including an empty series, the index stays -1 and distance,
            // angle and amplitude are all NaN.
            if (0 <= iOut)
            {
                distance = dMin;
                angle = sbp.m_aPoints[iOut].Angle;
                amplitude = sbp.m_aPoints[iOut].Amplitude;
                return iOut;
            }
            distance = double.NaN;
            angle = double.NaN;
            amplitude = double.NaN;
            return iOut;
        }

        /// <summary>
        /// Legend entries come from point-line series, area series, sectors and intensity-grid
        /// series in that order; markers and annotations are not included.
        /// </summary>
        internal override IEnumerator GetLegedBoxObjectContainersIterator()
        {
            return new MultiListEnumerator(new IList[] { m_listPolarLineSeries, m_listAreaSeriesPolar, m_listSectors, m_listIntensityGridSeries }, false);
        }



        #region Wheel zoom functions
        /// <summary>
        /// Shifts the amplitude range by 1% of its span while keeping the span: zoomIn moves it up,
        /// otherwise down. Example: 0..50 with zoomIn becomes 0.5..50.5; dAmpDelta holds the new
        /// minimum, not a difference.
        /// </summary>
        protected void WheelPanOnAxis(bool zoomIn, AxisPolar axis)
        {
            double dMin, dMax;
            int iDirection = zoomIn ? 1 : -1;
            double dAmpRange = axis.m_dMaxAmplitude - axis.m_dMinAmplitude;
            double dAmpDelta = axis.m_dMinAmplitude + iDirection * dAmpRange / 100;
            dMin = dAmpDelta;
            dMax = dMin + dAmpRange;
            axis.SetRange(dMin, dMax);
        }

        /// <summary>
        /// Scales the amplitude span by the float 1.1, dividing when zooming in and multiplying
        /// otherwise, and places the new range around the y value ToPolarCoord gives for the
        /// pointer. temp is the pointer's fraction of the way from the outer radius in to the inner
        /// radius and sets how the new span divides around y. Example: outer radius 100, inner 20%
        /// so 20, pointer 60 from the centre gives temp (100-60)/80 = 0.5; with span 10, zooming in
        /// gives about 9.09, so the range is y-4.55 to y+4.55.
        /// </summary>
        protected void WheelZoomOnAxis(bool zoomIn, AxisPolar axis, int iCoordX, int iCoordY)
        {
            double cx = axis.CenterPoint.X;
            double cy = axis.CenterPoint.Y;
            double outerRadius = axis.m_dGridDiameterMax / 2;
            double innerRadius = axis.m_innerCircleRadiusPercentage * outerRadius / 100;
            double dMouseDistance = Math.Sqrt(Math.Pow(cx - iCoordX, 2) + Math.Pow(cy - iCoordY, 2));
            double zoomFactor = 1.1f;
            double dAmpSpan = axis.m_dMaxAmplitude - axis.m_dMinAmplitude;
            double tmpSpan = zoomIn ? dAmpSpan / zoomFactor : dAmpSpan * zoomFactor;
            double x, y;
            axis.ToPolarCoord(iCoordX, iCoordY, outerRadius, out x, out y, false);
            double temp;
            // Each change of m_iUpdateCount takes m_updateLock; SetRange is called between the
            // increment and the decrement, outside the lock.
            lock (m_Chart.m_updateLock)
            { m_Chart.m_iUpdateCount++; }
            temp = (outerRadius - dMouseDistance) / (outerRadius - innerRadius);
            axis.SetRange(y - tmpSpan * (1 - temp), y + tmpSpan * temp);
            lock (m_Chart.m_updateLock)
            { m_Chart.m_iUpdateCount--; }
        }


        #endregion
        internal override ZoomPanOptionsRound GetZoomPanOptions()
        {
            return m_zoomPanOptions;
        }

        /// <summary>
        /// After the base pass, sets rblog to the view area minus margins and zoom padding on every
        /// side. Example: view width 800, left and right margins 10 and 20, left and right padding
        /// 5 each give X 15 and width 800-20-10-5-5 = 760; the vertical values follow the same
        /// pattern.
        /// </summary>
        protected override void CalcMarginEffects()
        {
            base.CalcMarginEffects();
            rblog = new RectangleRD(
                (float)(m_margins.Left + m_zoomPanOptions.m_ppZoomPadding.Left),
                (float)(m_margins.Top + m_zoomPanOptions.m_ppZoomPadding.Top),
                (float)(m_pfViewArea.X - m_margins.Right - m_margins.Left - m_zoomPanOptions.m_ppZoomPadding.Left - m_zoomPanOptions.m_ppZoomPadding.Right),
                (float)(m_pfViewArea.Y - m_margins.Bottom - m_margins.Top - m_zoomPanOptions.m_ppZoomPadding.Top - m_zoomPanOptions.m_ppZoomPadding.Bottom));
        }

        /// <summary>
        /// Zero padding when no zoom options are set.
        /// </summary>
        protected override Thickness GetZoomPadding()
        {
            if (m_zoomPanOptions == null) return new Thickness();
            return m_zoomPanOptions.m_ppZoomPadding;
        }
        #region Properties

        #region Serialized
        /// <summary>
        /// Setter steps: dispose and clear the current list's series, store the value or an empty
        /// list for null, reparent its series, drop all series draw data and notify with code 0.
        /// Assigning the list already set leaves it empty, because its series are disposed before
        /// it is stored again.
        /// </summary>
        [Category("ChartSeriesPolar")]
        [Description("Polar point line series list")]
        public PointLineSeriesPolarList PointLineSeries
        {
            get
            {
                return m_listPolarLineSeries;
            }
            set
            {
                if (m_listPolarLineSeries != null) m_listPolarLineSeries.DisposeAllAndClear();
                m_listPolarLineSeries = value;
                if (m_listPolarLineSeries != null)
                {
                    foreach (PointLineSeriesPolar scr in m_listPolarLineSeries)
                        if (scr != null) scr.SetNewParent(this);
                }
                else m_listPolarLineSeries = new PointLineSeriesPolarList();
                FreeAllSeriesDrawData(false);
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Same replace, reparent, null-to-empty, free and notify steps as PointLineSeries, for
        /// area series.
        /// </summary>
        [Category("ChartSeriesPolar")]
        [Description("Polar area series list")]
        public AreaSeriesPolarList AreaSeries
        {
            get
            {
                return m_listAreaSeriesPolar;
            }
            set
            {
                if (m_listAreaSeriesPolar != null) m_listAreaSeriesPolar.DisposeAllAndClear();
                m_listAreaSeriesPolar = value;
                if (m_listAreaSeriesPolar != null)
                {
                    foreach (AreaSeriesPolar scr in m_listAreaSeriesPolar)
                        if (scr != null) scr.SetNewParent(this);
                }
                else m_listAreaSeriesPolar = new AreaSeriesPolarList();
                FreeAllSeriesDrawData(false);
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Same steps as PointLineSeries, for intensity-grid series.
        /// </summary>
        [Category("ChartSeriesPolar")]
        [Description("Polar intensity series list")]
        public IntensityGridSeriesPolarList IntensityGridSeries
        {
            get
            {
                return m_listIntensityGridSeries;
            }
            set
            {
                if (m_listIntensityGridSeries != null) m_listIntensityGridSeries.DisposeAllAndClear();
                m_listIntensityGridSeries = value;
                if (m_listIntensityGridSeries != null)
                {
                    foreach (IntensityGridSeriesPolar scr in m_listIntensityGridSeries)
                        if (scr != null) scr.SetNewParent(this);
                }
                else m_listIntensityGridSeries = new IntensityGridSeriesPolarList();
                FreeAllSeriesDrawData(false);
                OnPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Same steps as the series lists; replacing markers also drops the draw data of all
        /// series.
        /// </summary>
        [Category("Polar chart")]
        [Description("Polar markers")]
        public PolarEventMarkerList Markers
        {
            get
            {
                return m_listEventMarkers;
            }
            set
            {
                if (m_listEventMarkers != null) m_listEventMarkers.DisposeAllAndClear();
                m_listEventMarkers = value;
                if (m_listEventMarkers != null)
                {
                    foreach (PolarEventMarker scr in m_listEventMarkers)
                        if (scr != null) scr.SetNewParent(this);
                }
                else m_listEventMarkers = new PolarEventMarkerList();
                FreeAllSeriesDrawData(false);
                OnPropertyChanged(this, this, 0u, "");
            }
        }


        /// <summary>
        /// Same dispose, replace, null-to-empty and reparent steps as the series lists.
        /// </summary>
        [Description("Annotations list.")]
        public AnnotationPolarList Annotations
        {
            get
            {
                return m_listAnnotations;
            }
            set
            {
                if (m_listAnnotations != null) m_listAnnotations.DisposeAllAndClear();
                m_listAnnotations = value;
                if (m_listAnnotations != null)
                {
                    foreach (AnnotationPolar pla in m_listAnnotations)
                        if (pla != null) pla.SetNewParent(this);
                }
                else m_listAnnotations = new AnnotationPolarList();
                // Unlike the series setters, the annotation, legend and sector setters skip FreeAllSeriesDrawData
                // and only send the change notification.
                OnPropertyChanged(this, this, 0u, "");
            }
        }


        /// <summary>
        /// Reading returns null when the current legend box is not a LegendBoxPolar; writing goes
        /// through SetLegendBox and then notifies.
        /// </summary>
        [Category("Chart")]
        [Description("Legend box")]
        public LegendBoxPolar LegendBox
        {
            get
            {
                return m_legendBox as LegendBoxPolar;
            }
            set
            {
                SetLegendBox(value);
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// The setter delegates to SetZoomPanOptions and, unlike the other setters here, raises no
        /// change notification.
        /// </summary>
        [Category("Chart")]
        [Description("Zoom, pan and auto-fit options")]
        public ZoomPanOptionsPolar ZoomPanOptions
        {
            get
            {
                return m_zoomPanOptions;
            }
            set
            {
                SetZoomPanOptions(value);
            }
        }

        /// <summary>
        /// Sector list
        /// </summary>
        [Description("Sector list.")]
        public SectorList Sectors
        {
            get
            {
                return m_listSectors;
            }
            // Replacing sectors does not free series draw data here; SetNewParent does that on its
            // next call once the sector count differs from m_iPreviousTimerSectorCount.
            set
            {
                if (m_listSectors != null) m_listSectors.DisposeAllAndClear();
                m_listSectors = value;
                if (m_listSectors != null)
                {
                    foreach (Sector scr in m_listSectors)
                        if (scr != null) scr.SetNewParent(this);
                }
                else m_listSectors = new SectorList();
                OnPropertyChanged(this, this, 0u, "");
            }
        }
        #endregion

        #region Fields
        #region Serialized
        /// <summary>
        /// Initializers give every list an empty instance, and Construct replaces them again;
        /// m_zoomPanOptions has no initializer and starts null.
        /// </summary>
        internal PointLineSeriesPolarList m_listPolarLineSeries = new PointLineSeriesPolarList();
        internal AreaSeriesPolarList m_listAreaSeriesPolar = new AreaSeriesPolarList();
        internal IntensityGridSeriesPolarList m_listIntensityGridSeries = new IntensityGridSeriesPolarList();
        internal PolarEventMarkerList m_listEventMarkers = new PolarEventMarkerList();
        internal AnnotationPolarList m_listAnnotations = new AnnotationPolarList();
        internal SectorList m_listSectors = new SectorList();
        #endregion
        protected ZoomPanOptionsPolar m_zoomPanOptions;
        #endregion
        #endregion
    }

}
