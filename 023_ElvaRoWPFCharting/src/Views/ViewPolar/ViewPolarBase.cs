/*
 * Holds a polar chart view's lists of line, area and intensity-grid series, event markers,
 * annotations and sectors, and passes the view's lifecycle on to them: precalculation, disposal,
 * reset, event propagation and series-count tracking each walk these lists. Pointer presses,
 * releases, clicks and moves reach sectors in reverse list order, filtered by whether each sector
 * is behind or in front. A hit inside the legend box is first offered to the sectors as a checkbox
 * or title click, before the base class sees it. Autofit bounds and nearest-point lookups work on
 * series points in screen coordinates and drop points outside the outer circle when clipping is
 * on. Mouse-wheel helpers pan or zoom the amplitude range of an AxisPolar, and each public list
 * setter disposes the items of the list it replaces.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows;
using System.ComponentModel;
using ElvaRo.WPF.Charting.SeriesRound;
using ElvaRo.WPF.Charting.Views.ViewRound;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.SeriesPolar;
using ElvaRo.WPF.Charting.TypeConverters;

using Double2 = ElvaRo.RenderingDefinitions.Double2;
using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
using RectXYF = ElvaRo.RenderingDefinitions.RectangleXYF;

namespace ElvaRo.WPF.Charting.Views.ViewPolar
{
     /// Polar chart view's base class.
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Serializable]
    [Description("Polar chart view's base class.")]
    public abstract class ViewPolarBase : ViewRoundBase
    {
        /// <summary>
        /// Last polar line series count seen by CheckSeriesCountChanged. Being non-serialized, it
        /// is zero after deserialization, so the first check after loading reports a change for any
        /// non-empty list.
        /// </summary>
        [NonSerialized]
        private int m_iSeriesPolarLineLastCount;
        /// <summary>
        /// Last polar area series count seen by CheckSeriesCountChanged; zero after
        /// deserialization, like the field above.
        /// </summary>
        [NonSerialized]
        private int m_iSeriesAreaPolarLastCount;
        /// <summary>
        /// Last sector count seen by CheckSeriesCountChanged; zero after deserialization, like the
        /// fields above.
        /// </summary>
        [NonSerialized]
        private int m_iSecTorLastCount;

        /// <summary>
        /// Sector count at the last PreCalculateData pass, used there to notice added or removed
        /// sectors and refresh the legend. Unlike the three counters above it is serialized.
        /// </summary>
        private int m_iPreviousTimerSectorCount;

        /// <summary>
        /// Polar zoom and pan settings. It can be null after SetZoomPanOptions(null), so readers
        /// such as GetZoomPadding check for null.
        /// </summary>
        protected ZoomPanOptionsPolar m_zoomPanOptions;

        /// <summary>
        /// Field initializers give every list a value even on paths that do not run Construct.
        /// </summary>
        internal PointLineSeriesPolarList m_listPolarLineSeries = new PointLineSeriesPolarList();
        internal AreaSeriesPolarList m_listAreaSeriesPolar = new AreaSeriesPolarList();
        internal IntensityGridSeriesPolarList m_listIntensityGridSeries = new IntensityGridSeriesPolarList();
        internal PolarEventMarkerList m_listEventMarkers = new PolarEventMarkerList();
        internal AnnotationPolarList m_listAnnotations = new AnnotationPolarList();
        internal SectorList m_listSectors = new SectorList();

        #region constructors
        /// <summary>
        /// Parameterless constructor; the list fields come only from their initializers.
        /// </summary>
        internal ViewPolarBase()
        {
        }

        internal ViewPolarBase(LanneRen chart) : base(chart)
        {
        }

        /// <summary>
        /// Puts fresh empty lists in place before base construction continues, so the lists already
        /// exist while the base constructs the view.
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
        #endregion

        #region methods

        /// <summary>
        /// Returns true if the base or any child precalculation reports true. Results are combined
        /// with |=, so every child still runs after one of them returns true.
        /// </summary>
        internal override bool PreCalculateData(IChartNodeInt i_updater)
        {
            bool bReturn = base.PreCalculateData(i_updater);

            if(m_zoomPanOptions != null)
            {
                bReturn |= m_zoomPanOptions.PreCalculateData(this);
            }

            foreach(AreaSeriesPolar polarSeries in m_listAreaSeriesPolar)
            {
                if(polarSeries != null)
                {
                    bReturn |= polarSeries.PreCalculateData(this);
                }
            }
            foreach(PointLineSeriesPolar plsp in m_listPolarLineSeries)
            {
                if(plsp != null)
                {
                    bReturn |= plsp.PreCalculateData(this);
                }
            }
            // Sectors and event markers are null-checked as lists, and each null element is
            // skipped.
            if(m_listSectors != null)
            {
                foreach (Sector sector in m_listSectors)
                {
                    if(sector != null)
                    {
                        bReturn |= sector.PreCalculateData(this);
                    }
                }
            }
            // A change in sector count alters the legend contents. The legend is recalculated, and
            // a full recalculation is requested only when the legend is visible. For example,
            // going from 2 to 3 sectors triggers this once, and the stored count then becomes 3.
            if(m_listSectors != null && m_listSectors.Count != m_iPreviousTimerSectorCount)
            {
                CalculateLegendBoxIfNeeded(false);
                if (m_legendBox != null && m_legendBox.m_bVisible)
                {
                    RequestRecalculation();
                }
                m_iPreviousTimerSectorCount = m_listSectors.Count;
            }
            if (m_listEventMarkers != null)
            {
                foreach (PolarEventMarker marker in m_listEventMarkers)
                {
                    if (marker != null)
                    {
                        bReturn |= marker.PreCalculateData(this);
                    }
                }
            }
            return bReturn;
        }

        /// <summary>
        /// Child items and the zoom options are disposed only on the disposing path, but the fields
        /// are nulled on both paths, so the view holds none of them afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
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
            m_zoomPanOptions = null;
            m_listIntensityGridSeries = null;
            m_listSectors = null;
            m_listEventMarkers = null;
            m_listPolarLineSeries = null;
            m_listAreaSeriesPolar = null;
            m_listAnnotations = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// After the base reset, each sector recomputes its current sector. Elements are not
        /// null-checked here.
        /// </summary>
        internal override void ToInitialStatus()
        {
            base.ToInitialStatus();
            if(m_listSectors != null)
            {
                foreach(Sector sector in m_listSectors)
                {
                    sector.CalculateCurrentSector();
                }
            }
        }

        protected override void FreeZoomDrawData()
        {
            base.FreeZoomDrawData();
        }

        /// <summary>
        /// Creates a new Polar ChartView's legend box.
        /// <summary>
        protected override void CreateLegendBox()
        {
            if (m_legendBox != null)
            {
                m_legendBox.Dispose();
            }
            m_legendBox = new LegendBoxPolar(this);
        }

        /// <summary>
        /// Creates a new Polar ChartView's zoom options object to replace the existing one.
        /// <summary>
        protected override void CreateZoomPanOptions()
        {
            if (m_zoomPanOptions != null)
            {
                m_zoomPanOptions.Dispose();
            }
            m_zoomPanOptions = new ZoomPanOptionsPolar(this);
        }

        /// <summary>
        /// Assigning the same instance does nothing, so the live options are never disposed by
        /// re-assignment. Otherwise the old options are disposed, and a non-null new value is
        /// precalculated against this view at once. Null is stored as-is.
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
                    m_zoomPanOptions.PreCalculateData(this);
                }
            }
        }

        /// <summary>
        /// Checks the forwarding status bit by bit, then always forwards to the base. When bit 128
        /// is set and the call comes from an axis, only sectors bound to that exact axis instance
        /// are notified.
        /// </summary>
        internal override void PropagateEvent(object o_callerSrc, object o_origin, uint i_eventForwardingStatus, string s_dummy)
        {
            if (o_callerSrc is AxisRoundBase && (i_eventForwardingStatus & 128u) == 128u)
            {
                if (m_listSectors != null)
                {
                    foreach (Sector sector in m_listSectors)
                    {
                        if (sector.m_axisRoundBase == o_callerSrc)
                        {
                            sector.NotifyChanged();
                        }
                    }
                }
            }
            // Bit 16 or bit 64 makes every sector recompute its current sector, whoever the caller
            // is.
            if ((i_eventForwardingStatus & 16u) == 16u ||
                (i_eventForwardingStatus & 64u) == 64u)
            {
                if (m_listSectors != null)
                {
                    foreach (Sector sector in m_listSectors)
                    {
                        sector.CalculateCurrentSector();
                    }
                }
            }
            // Bit 32 from a sector makes that sector notify its change.
            if (o_callerSrc is Sector && (i_eventForwardingStatus & 32u) == 32u)
            {
                (o_callerSrc as Sector).NotifyChanged();
            }
            base.PropagateEvent(o_callerSrc, o_origin, i_eventForwardingStatus, s_dummy);
        }

        /// <summary>
        /// Legend-box presses go to the sectors first. The first sector that claims the press
        /// returns true at once, and the base handler is then skipped.
        /// </summary>
        protected override bool HandleDeviceButtonDownAction(UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject item)
        {
            bool bReturn = false;
            if (item is LegendBoxRound)
            {
                // The cursor is truncated to whole pixels, and the legend rectangle test includes
                // its edges. For example, cursor (120.7, 40.2) is tested as (120, 40) against
                // X..Right and Y..Bottom.
                Double2 xyvalue = m_chartOwner.MouseCoordsGeneric;
                int iCrrX = (int)xyvalue.X;
                int iCrrY = (int)xyvalue.Y;
                if (iCrrX >= m_legendBox.m_rectangle.X && iCrrX <= m_legendBox.m_rectangle.Right && iCrrY >= m_legendBox.m_rectangle.Y && iCrrY <= m_legendBox.m_rectangle.Bottom)
                {
                    // With checkboxes shown, sectors test for checkbox hits. Without checkboxes,
                    // title hits are tested only when m_bMoveFromSeriesTitle is false; when it is
                    // true, the sectors get no chance here.
                    if (m_legendBox.m_bShowCheckboxes)
                    {
                        if (m_listSectors != null)
                        {
                            foreach (Sector sector in m_listSectors)
                            {
                                if (sector.CheckboxMouseDown(iCrrX, iCrrY, this.m_legendBox, this))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    else if (!m_legendBox.m_bMoveFromSeriesTitle)
                    {
                        if (m_listSectors != null)
                        {
                            foreach (Sector sector in m_listSectors)
                            {
                                if (sector.TitleMouseDown(iCrrX, iCrrY, this.m_legendBox, this))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            bReturn |= base.HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, item);
            return bReturn;
        }

        /// <summary>
        /// bHandled starts true and means "still pass to the base". It turns false once a sector
        /// takes the release, and that sector also sets bExit.
        /// </summary>
        protected override void HandleDeviceButtonUpAction(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType,  bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit, UserInteractiveObject item)
        {
            bool bHandled = true;
            Double2 xyvalue = m_chartOwner.MouseCoordsGeneric;
            int iCrrX = (int)xyvalue.X;
            int iCrrY = (int)xyvalue.Y;
            if (item is LegendBoxRound)
            {
                // The checkbox mode is read from the item passed in, while the title mode below is
                // read from m_legendBox.
                if ((item as LegendBoxRound).m_bShowCheckboxes)
                {
                    if (m_listSectors != null)
                    {
                        foreach (Sector sector in m_listSectors)
                        {
                            // Only the first sector that accepts the release acts: it is notified,
                            // the exit flag is raised and the loop stops.
                            if (sector.CheckboxMouseUp(iCrrX, iCrrY, this.m_legendBox, this))
                            {
                                if (m_legendBox.m_axisTitleText != null)
                                {
                                    sector.m_bVisible = !sector.m_bVisible;
                                }
                                sector.NotifyChanged();
                                bExit = true;
                                bHandled = false;
                                break;
                            }
                        }
                    }
                }
                else if (!m_legendBox.m_bMoveFromSeriesTitle)
                {
                    if (m_listSectors != null)
                    {
                        foreach (Sector sector in m_listSectors)
                        {
                            if (sector.TitleMouseUp(iCrrX, iCrrY, this.m_legendBox, this))
                            {
                                bExit = true;
                                bHandled = false;
                                break;
                            }
                        }
                    }
                }
            }
            if (bHandled)
            {
                base.HandleDeviceButtonUpAction(eventArguments, eventType,  bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, item);
            }
        }

        /// <summary>
        /// Walks sectors from last to first, so later sectors in the list get the press before
        /// earlier ones. A null list gives zero iterations. The first sector whose press handler
        /// returns true ends the search, and the base is not consulted.
        /// </summary>
        protected override bool DeviceButtonDownCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, bool front = true)
        {
            if (type == ObjectType.Sectors)
            {
                for (int i = m_listSectors != null ? m_listSectors.Count : 0; i-- > 0;)
                {
                    Sector sector = m_listSectors[i];
                    // The caller passes front reversed for the press passes (false before the
                    // series, true after), so != !front takes the same layers in the same order
                    // as the release, click and move passes.
                    if (sector.m_bIsBehind != !front)
                    {
                        if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, sector))
                        {
                            return true;
                        }
                    }
                }
            }
            return base.DeviceButtonDownCheck(type, eventArguments, bIsOutsideGraphArea, front);
        }

        /// <summary>
        /// Walks sectors from last to first and offers each sector on the requested layer
        /// (m_bIsBehind != front) the release. Unlike the press check, it does not stop early and
        /// always continues to the base.
        /// </summary>
        protected override void DeviceButtonUpCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool interactedObjectFirst, ref bool bExit, bool front = true)
        {
            if (type == ObjectType.Sectors)
            {
                for (int i = m_listSectors != null ? m_listSectors.Count : 0; i-- > 0;)
                {
                    Sector sector = m_listSectors[i];
                    if (sector.m_bIsBehind != front)
                    {
                        HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref interactedObjectFirst, ref bExit, sector);
                    }
                }
            }
            base.DeviceButtonUpCheck(type, eventArguments, eventType, bIsOutsideGraphArea, ref interactedObjectFirst, ref bExit, front);
        }

        /// <summary>
        /// Each sector on the requested layer gets the event as a left-button event, in reverse
        /// list order. The first sector whose mouse status is no longer NONE becomes the clicked
        /// item and ends the search.
        /// </summary>
        protected override bool DeviceButtonClickCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, bool front = true)
        {
            if (type == ObjectType.Sectors)
            {
                for (int i = m_listSectors != null ? m_listSectors.Count : 0; i-- > 0;)
                {
                    Sector sector = m_listSectors[i];
                    if (sector.m_bIsBehind != front)
                    {
                        sector.ProcessDeviceEvent(eventArguments, eventType, DeviceButton.Left, false, bIsOutsideGraphArea, false);
                        if (sector.m_mouseStatus != HandleAreaObjectViewItemBase.MouseStatus.NONE)
                        {
                            m_deviceInteraction.m_clickedItem = sector;
                            return true;
                        }
                    }
                }
            }
            return base.DeviceButtonClickCheck(type, eventArguments, eventType, bIsOutsideGraphArea, front);
        }

        /// <summary>
        /// Offers the move to sectors on the requested layer in reverse order, skipping mibHandled
        /// so that the item already handling the move is not offered it twice. The first accepted
        /// move returns true.
        /// </summary>
        protected override bool HandleDeviceMoved(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool front = true)
        {
            if (type == ObjectType.Sectors)
            {
                for (int i = m_listSectors != null ? m_listSectors.Count : 0; i-- > 0;)
                {
                    Sector sector = m_listSectors[i];
                    if (sector.m_bIsBehind != front && sector != mibHandled && HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, sector))
                    {
                        return true;
                    }
                }
            }
            return base.HandleDeviceMoved(type, eventArguments, bIsOutsideGraphArea, mibHandled, front);
        }

        /// <summary>
        /// Returns a String that represents the current Object.
        /// <summary>
        public override string ToString()
        {
            return StringTable.Get(64964);
        }

        /// <summary>
        /// Compares each list's current count with the last one stored and updates the stored
        /// value. It returns true if the base or any of the three lists changed. All comparisons
        /// run, so every stored count stays current even after an earlier one differs.
        /// </summary>
        internal override bool CheckSeriesCountChanged()
        {
            bool values = base.CheckSeriesCountChanged();
            if (m_listAreaSeriesPolar != null && m_iSeriesAreaPolarLastCount != m_listAreaSeriesPolar.Count)
            {
                values = true;
                m_iSeriesAreaPolarLastCount = m_listAreaSeriesPolar.Count;
            }

            if (m_listPolarLineSeries != null && m_iSeriesPolarLineLastCount != m_listPolarLineSeries.Count)
            {
                values = true;
                m_iSeriesPolarLineLastCount = m_listPolarLineSeries.Count;
            }
            if (m_listSectors != null && m_iSecTorLastCount != m_listSectors.Count)
            {
                values = true;
                m_iSecTorLastCount = m_listSectors.Count;
            }

            return values;
        }

        /// <summary>
        /// Returns null when there is no marker list; callers get no enumerator in that case.
        /// </summary>
        internal override IEnumerator<RoundEventMarkerBase> GetEventMarkerEnumerator(bool isMarkerStyle = false)
        {
            if (m_listEventMarkers != null)
            {
                return new EventMarkerEnumerator<RoundEventMarkerBase>(m_listEventMarkers, isMarkerStyle);
            }
            return null;
        }

        /// <summary>
        /// Unlike the marker enumerator, this always returns an object: an empty enumerator when
        /// there is no annotation list. The flag sets the enumerator's filter.
        /// </summary>
        internal override MarkerEnumeratorType<AnnotationRound> GetAnnotationEnumerator(bool markerEnumerator = false)
        {
            MarkerEnumeratorType<AnnotationRound> me;
            if (m_listAnnotations != null)
            {
                me = new MarkerEnumeratorType<AnnotationRound>(m_listAnnotations);
                me.m_bFilter = markerEnumerator;
            }
            else
            {
                me = new MarkerEnumeratorType<AnnotationRound>();
            }
            return me;
        }
        
        /// <summary>
        /// Copies GetAllSeries into a new list, so callers can change the result without touching
        /// the view's own lists.
        /// </summary>
        internal override List<RoundItemBase> GetSeriesList()
        {
            return new List<RoundItemBase>(this.GetAllSeries().ToArray());
        }

        /// <summary>
        /// Collects series in a fixed order: intensity-grid series, then line series, then area
        /// series. Sectors are not included, unlike in GetSeriesEnumerator.
        /// </summary>
        internal List<RoundItemBase> GetAllSeries() 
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
        /// Returns the series bound to exactly this axis instance (a reference comparison), in the
        /// order line, area, then intensity grid.
        /// </summary>
        internal List<RoundItemBase> GetSeriesOfAxis(AxisPolar axisPolar)
        {
            List<RoundItemBase> list = new List<RoundItemBase>();

            foreach (RoundItemBase series in m_listPolarLineSeries)
            {
                if (series.m_axisRoundBase == (axisPolar))
                {
                    list.Add(series);
                }
            }
            foreach (RoundItemBase series in m_listAreaSeriesPolar)
            {
                if (series.m_axisRoundBase == (axisPolar))
                {
                    list.Add(series);
                }
            }
            foreach (RoundItemBase series in m_listIntensityGridSeries)
            {
                if (series.m_axisRoundBase == (axisPolar))
                {
                    list.Add(series);
                }
            }

            return list;
        }

        /// <summary>
        /// Returns the screen-space bounding rectangle of every line and area series point that
        /// counts toward autofit. Index i runs over line series first and then over area series,
        /// offset by the line count.
        /// </summary>
        protected override RectXYF GetDataBounds()
        {
            PointFloat min, max, trans = new PointFloat();
            min = max = trans;
            bool bFirst = true;
            int pointsCount;

            SeriesBasePolar timeSeriesPolar;
            PolarSeriesPoint p;

            int xySeriesCount = m_listPolarLineSeries.Count;
            int areaSeriesCount = m_listAreaSeriesPolar.Count;

            PointFloat ptCenterCoord = m_centerCoords;
            // Squared outer radius, so it can be compared with squared distances without square
            // roots. For example, a diameter of 200 gives 10000, and a point 120 px from the
            // center (14400) is excluded when its series clips inside the graph.
            double dOuterCircleRadius = Math.Pow(m_fOuterCircleDiameter / 2d, 2);

            for (int i = 0; i < xySeriesCount +  areaSeriesCount; i++)
            {
                if (i < xySeriesCount)
                {
                    timeSeriesPolar = m_listPolarLineSeries[i];
                }
                else
                {
                    timeSeriesPolar = m_listAreaSeriesPolar[i - xySeriesCount];
                }

                if (!timeSeriesPolar.IncludeInAutoFit)
                {
                    continue;
                }
                pointsCount = timeSeriesPolar.Points.Length;

                for (int j = 0; j < pointsCount; j++)
                {
                    p = timeSeriesPolar.Points[j];
                    trans = timeSeriesPolar.m_axisRoundBase.ValueToCoord(p, false);
                    if (timeSeriesPolar.ClipInsideGraph && PointMath.DistanceSquared(trans, ptCenterCoord) > dOuterCircleRadius)
                    {
                        continue;
                    }
                    // The first point that passes sets both corners. If no point passes, min and
                    // max keep their default-constructed value, and the rectangle has zero width
                    // and height.
                    if (bFirst)
                    {
                        min = max = trans;
                        bFirst = false;
                    }
                    if (trans.X < min.X)
                    {
                        min.X = trans.X;
                    }
                    if (trans.Y < min.Y)
                    {
                        min.Y = trans.Y;
                    }
                    if (trans.X > max.X)
                    {
                        max.X = trans.X;
                    }
                    if (trans.Y > max.Y)
                    {
                        max.Y = trans.Y;
                    }
                }
            }
            // Width and height come from the corner difference. For example, a min of (10, 20) and
            // a max of (30, 50) give a rectangle at (10, 20) of size 20 by 30.
            trans = max - min;
            return new RectXYF(min.X, min.Y, trans.X, trans.Y);
        }

        /// <summary>
        /// Searches the series' precalculated screen points for the one nearest the cursor and
        /// returns it. The distance output is squared, not a pixel length. With no eligible point,
        /// both the point and the distance are NaN, because the NaN start value is replaced only by
        /// a real distance.
        /// </summary>
        internal override PointFloat GetClosestPoint(PointFloat i_cursorLocationPF, SeriesBaseRound owningSeries, out double o_distanceClosest)
        {
            double dMinDist = double.NaN;
            double dMinDistIter;
            PointFloat retVal = new PointFloat(float.NaN, float.NaN);
            PointFloat aPointIter;

            // Only polar series have the point arrays read below; any other series type raises
            // ArgumentException.
            if ((owningSeries as SeriesBasePolar) == null)
            {
                throw new ArgumentException(StringTable.Get(64571));
            }
            int iCount = ((SeriesBasePolar)owningSeries).Points.Length;
            PointFloat ptCenterCoord = m_centerCoords;
            bool bClipInsideGraph = owningSeries.ClipInsideGraph;
            double rOuterCircleSquared = Math.Pow(m_fOuterCircleRadius, 2);
            for (int i = 0; i < iCount; i++)
            {
                PointFloat point = ((SeriesBasePolar)owningSeries).m_PreCalculatedPF[i];
                if (bClipInsideGraph)
                {
                    // With clipping on, points on or beyond the outer circle are skipped. For
                    // example, with a radius of 100, a point exactly 100 px from the center is
                    // ignored.
                    if (ptCenterCoord.SquaredDistanceTo(point) >= rOuterCircleSquared)
                    {
                        continue;
                    }
                }

                aPointIter = point;
                dMinDistIter = i_cursorLocationPF.SquaredDistanceTo(aPointIter);

                if (double.IsNaN(dMinDist) || dMinDistIter < dMinDist)
                {
                    dMinDist = dMinDistIter;
                    retVal = aPointIter;
                }
            }
            o_distanceClosest = dMinDist;
            return retVal;
        }
        /// <summary>
        /// Finds the same nearest point by index, then reads the angle and amplitude of the data
        /// point at that index. The distance output is squared. With no eligible point, all three
        /// outputs are NaN.
        /// </summary>
        internal override void GetClosestPointValues(PointFloat i_cursorLocationPF, SeriesBaseRound owningSeries, out double o_distanceClosest, out double o_angleClosest, out double o_amplitudeClosest)
        {
            SeriesBasePolar sbp = owningSeries as SeriesBasePolar;
            if (sbp == null)
            {
                throw new ArgumentException(StringTable.Get(64634));
            }

            // The loop is bounded by m_iPointCount, and the same index addresses both the
            // precalculated screen points and m_aPoints.
            int iCount = sbp.m_iPointCount;
            PointFloat ptCenterCoord = m_centerCoords;
            bool bClipInsideGraph = owningSeries.ClipInsideGraph;
            double rOuterCircleSquared = Math.Pow(m_fOuterCircleRadius, 2);
            int iMinIndex = -1;
            double dMinDist = double.MaxValue;
            for (int i = 0; i < iCount; i++)
            {
                PointFloat point = sbp.m_PreCalculatedPF[i];
                if (bClipInsideGraph)
                {
                    if (ptCenterCoord.SquaredDistanceTo(point) >= rOuterCircleSquared)
                    {
                        continue;
                    }
                }

                double dDistIter = i_cursorLocationPF.SquaredDistanceTo(point);
                if (dDistIter < dMinDist)
                {
                    iMinIndex = i;
                    dMinDist = dDistIter;
                }
            }
            // An index of -1 means no point passed the clip test or the series had no points,
            // which is why NaN is returned below.
            if (0 <= iMinIndex)
            {
                o_distanceClosest = dMinDist;
                o_angleClosest = sbp.m_aPoints[iMinIndex].Angle;
                o_amplitudeClosest = sbp.m_aPoints[iMinIndex].Amplitude;
            }
            else
            {
                o_distanceClosest = double.NaN;
                o_angleClosest = double.NaN;
                o_amplitudeClosest = double.NaN;
            }
        }

        /// <summary>
        /// Enumerates line series, area series, sectors and intensity-grid series in that order,
        /// chained into one sequence.
        /// </summary>
        internal override IEnumerator GetSeriesEnumerator()
        {
            return new EnumeratorWLists(new IList[]{m_listPolarLineSeries, m_listAreaSeriesPolar, m_listSectors, m_listIntensityGridSeries }, false);
        }

        /// <summary>
        /// The method pans Polar chart's particular AxisPolar.
        /// The scrolling amount relates to Polar Axis's amplitude range size.
        /// 
        /// The value of the boolean variable (zoomIn) determines in which direction the scrolling occurs.
        /// <summary>
        protected void WheelPanOnAxis(bool zoomIn, AxisPolar axis)
        {
            //determine panning direction by scroll wheel direction
            int iAxisDirection = (zoomIn) ? 1 : -1;

            //calculate scroll based on range size
            double rangeSize = axis.m_dMaxAmplitude - axis.m_dMinAmplitude;
            // Shifts the range by 1% of its size while keeping the size. For example, a range of 0
            // to 200 with zoomIn true becomes 2 to 202, and with zoomIn false becomes -2 to 198.
            double dNewMin = axis.m_dMinAmplitude + iAxisDirection * rangeSize / 100;

            axis.SetRange(dNewMin, dNewMin + rangeSize);
        }

        /// <summary>
        /// The method zooms Polar chart's particular AxisPolar.
        /// <summary>
        protected void WheelZoomOnAxis(bool zoomIn, AxisPolar axis, int iCoordX, int iCoordY)
        {
            // The cursor's distance from the center sets how the new, smaller or larger range is
            // split around the amplitude under the cursor.
            Double2 centerPoint = axis.m_centerCoords;
            double radius = axis.m_fOuterCircleDiameter / 2d;
            double innerRadius = (axis.m_innerCircleRadiusPercentage * radius) / 100;
            double dLength = Math.Sqrt(Math.Pow(centerPoint.X - iCoordX, 2) + Math.Pow(centerPoint.Y - iCoordY, 2));
            // Each wheel step divides the range by about 1.1 when zooming in, or multiplies it by
            // about 1.1 when zooming out.
            double factor = 1.1f;

            double dOldRangeSize = axis.m_dMaxAmplitude - axis.m_dMinAmplitude;
            double dNewRangeSize = zoomIn ? dOldRangeSize / factor : dOldRangeSize * factor;

            double amplitude;
            double angle;
            // The cursor's angle and amplitude are taken from the current range, before SetRange
            // changes it.
            axis.CoordToValue(iCoordX, iCoordY, radius, out angle, out amplitude, false);

            // The owner's update-suspend counter is raised around SetRange and lowered after it.
            // Both changes are made under the owner's sync lock.
            lock (m_chartOwner.m_syncRoot)
            {
                m_chartOwner.m_iUpdateSuspendCount++;
            }
           
            // The ratio is 1 at the inner circle and 0 at the outer edge. For example, with a
            // radius of 100, an inner circle at 20% (radius 20) and the cursor 60 px from the
            // center, the ratio is (100-60)/(100-20) = 0.5.
            double zoomRatio = (radius - dLength) / (radius - innerRadius);

            // Continuing the example: if the amplitude under the cursor is 50 and the new range
            // size is 100, the range becomes 50-50 to 50+50, that is 0 to 100. With the cursor at
            // the outer edge the range would be 50-100 to 50, so the cursor amplitude stays at the
            // range's end there.
            axis.SetRange(amplitude - dNewRangeSize * (1 - zoomRatio), amplitude + dNewRangeSize * zoomRatio);

            lock (m_chartOwner.m_syncRoot)
            {
                m_chartOwner.m_iUpdateSuspendCount--;
            }
        }

        /// <summary>
        /// Exposes the polar options through the round-view base type, so base-class code can read
        /// them without knowing about polar views.
        /// </summary>
        internal override ElvaRo.WPF.Charting.Views.ViewRound.ZoomPanOptionsRound GetZoomPanOptions()
        {
            return m_zoomPanOptions;
        }

        /// <summary>
        /// The draw area is the view size minus the margins, and minus the zoom padding on every
        /// side. For example, size 800x600, margins of 10 and padding of 5 give a rectangle at (15,
        /// 15) of size 770x570.
        /// </summary>
        protected override void CalcMarginEffects()
        {
            base.CalcMarginEffects();

            m_rectangleDrawArea = new ElvaRo.RenderingDefinitions.RectangleRD(
                (float)(m_margins.Left + m_zoomPanOptions.m_ppZoomPadding.Left),
                (float)(m_margins.Top + m_zoomPanOptions.m_ppZoomPadding.Top),
                (float)(m_size.X - m_margins.Right - m_margins.Left - m_zoomPanOptions.m_ppZoomPadding.Left - m_zoomPanOptions.m_ppZoomPadding.Right),
                (float)(m_size.Y - m_margins.Bottom - m_margins.Top - m_zoomPanOptions.m_ppZoomPadding.Top - m_zoomPanOptions.m_ppZoomPadding.Bottom));
        }

        /// <summary>
        /// With no zoom options the padding is zero on every side.
        /// </summary>
        protected override Thickness GetZoomPadding()
        {
            if (m_zoomPanOptions == null)
            {
                return new Thickness();
            }
            return m_zoomPanOptions.m_ppZoomPadding;
        }

        #endregion

        #region public properties

        ///<summary>
        /// Series belonging to the chart via this particular ChartView.
        /// <summary>
        [Category("ChartSeriesPolar")]
        [Description("Polar point line series list")]
        public PointLineSeriesPolarList PointLineSeries
        {
            get
            {
                return m_listPolarLineSeries;
            }
            // The old list's items are disposed and the list is cleared before the new list is
            // stored. Null becomes an empty list, so the getter returns a list after any
            // assignment. Each non-null series is precalculated, then the legend is refreshed and
            // a status-0 event is propagated.
            set
            {
                if (m_listPolarLineSeries != null)
                {
                    m_listPolarLineSeries.DisposeAllAndClear();
                }

                m_listPolarLineSeries = value;
                if (m_listPolarLineSeries != null)
                {
                    foreach (PointLineSeriesPolar plsp in m_listPolarLineSeries)
                    {
                        if (plsp != null)
                        {
                            plsp.PreCalculateData(this);
                        }
                    }
                }
                else
                {
                    this.m_listPolarLineSeries = new PointLineSeriesPolarList();
                }

                CalculateLegendBoxIfNeeded(false);
                PropagateEvent(this, this, 0U, "");
            }
        }

        ///<summary>
        /// Series belonging to the chart via this particular ChartView.
        /// <summary>
        [Category("ChartSeriesPolar")]
        [Description("Polar area series list")]
        public AreaSeriesPolarList AreaSeries
        {
            get
            {
                return m_listAreaSeriesPolar;
            }
            // Follows the same steps as the PointLineSeries setter: dispose the old items, replace
            // null with an empty list, precalculate each series, refresh the legend, then
            // propagate.
            set
            {
                if (m_listAreaSeriesPolar != null)
                {
                    m_listAreaSeriesPolar.DisposeAllAndClear();
                }

                m_listAreaSeriesPolar = value;
                if (m_listAreaSeriesPolar != null)
                {
                    foreach (AreaSeriesPolar series in m_listAreaSeriesPolar)
                    {
                        if (series != null)
                        {
                            series.PreCalculateData(this);
                        }
                    }
                }
                else
                {
                    this.m_listAreaSeriesPolar = new AreaSeriesPolarList();
                }

                CalculateLegendBoxIfNeeded(false);
                PropagateEvent(this, this, 0U, "");
            }
        }

        /// <summary>
        /// IntensityGrid series belonging to the chart via this particular ChartView
        /// <summary>
        [Category("ChartSeriesPolar")]
        [Description("Polar intensity series list")]
        public IntensityGridSeriesPolarList IntensityGridSeries
        {
            get
            {
                return m_listIntensityGridSeries;
            }
            // Follows the same steps as the other series setters, including the legend refresh, so
            // the legend reflects the new intensity-grid series.
            set
            {
                if (m_listIntensityGridSeries != null)
                {
                    m_listIntensityGridSeries.DisposeAllAndClear();
                }

                m_listIntensityGridSeries = value;
                if (m_listIntensityGridSeries != null)
                {
                    foreach (IntensityGridSeriesPolar series in m_listIntensityGridSeries)
                    {
                        if (series != null)
                        {
                            series.PreCalculateData(this);
                        }
                    }
                }
                else
                {
                    this.m_listIntensityGridSeries = new IntensityGridSeriesPolarList();
                }

                CalculateLegendBoxIfNeeded(false);
                PropagateEvent(this, this, 0U, "");
            }
        }

        ///<summary>
        /// Polar mode markers
        /// <summary>
        [Category("Polar chart")]
        [Description("Polar markers")]
        public PolarEventMarkerList Markers
        {
            get
            {
                return m_listEventMarkers;
            }
            // Markers are handled like series: the old ones are disposed, null becomes an empty
            // list, and the new ones are precalculated before the legend refresh and propagation.
            set
            {
                if (m_listEventMarkers != null)
                {
                    m_listEventMarkers.DisposeAllAndClear();
                }

                m_listEventMarkers = value;
                if (m_listEventMarkers != null)
                {
                    foreach (PolarEventMarker item in m_listEventMarkers)
                    {
                        if (item != null)
                        {
                            item.PreCalculateData(this);
                        }
                    }
                }
                else
                {
                    this.m_listEventMarkers = new PolarEventMarkerList();
                }

                CalculateLegendBoxIfNeeded(false);
                PropagateEvent(this, this, 0U, "");
            }
        }

        ///<summary>
        /// Text annotations belonging to the chart via this particular ChartView.
        /// <summary>
        [Description("Annotations list.")]
        public AnnotationPolarList Annotations
        {
            get
            {
                return m_listAnnotations;
            }
            // Unlike the series and marker setters, this one does not refresh the legend; it only
            // disposes the old items, precalculates the new ones and propagates.
            set
            {
                if (m_listAnnotations != null)
                {
                    m_listAnnotations.DisposeAllAndClear();
                }

                m_listAnnotations = value;
                if (m_listAnnotations != null)
                {
                    foreach (AnnotationPolar annotation in m_listAnnotations)
                    {
                        if (annotation != null)
                        {
                            annotation.PreCalculateData(this);
                        }
                    }
                }
                else
                {
                    this.m_listAnnotations = new AnnotationPolarList();
                }

                PropagateEvent(this, this, 0U, "");
            }
        }

        ///<summary>
        /// Chart's legend box.
        /// <summary>
        [Category("Chart")]
        [Description("Legend box")]
        public LegendBoxPolar LegendBox
        {
            // The as-cast returns null when the current legend box is not a LegendBoxPolar.
            get
            {
                return m_legendBox as LegendBoxPolar;
            }
            // SetLegendBox stores the value, and a status-0 event is then propagated so the view
            // reacts to the new legend.
            set
            {
                SetLegendBox(value);
                PropagateEvent(this, this, 0U, "");
            }
        }

        ///<summary>
        /// Polar Chart's zoom options.
        /// <summary>
        [Category("Chart")]
        [Description("Zoom, pan and auto-fit options")]
        public ZoomPanOptionsPolar ZoomPanOptions
        {
            get
            {
                return m_zoomPanOptions;
            }
            // Delegates to SetZoomPanOptions, so assigning the current instance again is a no-op,
            // and null is stored as null rather than replaced.
            set
            {
                SetZoomPanOptions(value);
            }
        }

        /// <summary>
        /// Polar mode Sector 
        /// <summary>
        [Description("Sector list.")]
        public SectorList Sectors
        {
            get
            {
                return m_listSectors;
            }
            // Old sectors are disposed and null becomes an empty list. The legend is not refreshed
            // here; PreCalculateData does that once it sees the sector count has changed.
            set
            {
                if (m_listSectors != null)
                {
                    m_listSectors.DisposeAllAndClear();
                }

                m_listSectors = value;
                if (m_listSectors != null)
                {
                    foreach (Sector annotation in m_listSectors)
                    {
                        if (annotation != null)
                        {
                            annotation.PreCalculateData(this);
                        }
                    }
                }
                else
                {
                    this.m_listSectors = new SectorList();
                }

                PropagateEvent(this, this, 0U, "");
            }
        }
        #endregion
    }
}
