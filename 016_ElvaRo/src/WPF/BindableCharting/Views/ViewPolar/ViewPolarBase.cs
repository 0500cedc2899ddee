/*
 * Manages the polar chart view's content: sectors, point-line series, area series, intensity grid
 * series, event markers and annotations. Each content collection is a dependency property whose
 * change callback mirrors the value into a field, links the collection to this view through its
 * owner weak reference and change subscription, and invalidates the chart. Pointer events for
 * sectors and the legend box are routed from the check methods through the handle methods to the
 * matching sector, and then on to the base view. The view also computes data bounds, finds the
 * closest point in a series, and applies mouse wheel zoom and pan to a polar axis. Draw data is
 * freed whenever item counts or relevant child properties change.
 */
using ElvaRo.WPF.BindableCharting.SeriesRound;
using System;
using System.Windows;
using System.Collections.Generic;
using ElvaRo.Common.InternalEnums;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.BindableCharting.SeriesPolar;
using ElvaRo.WPF.BindableCharting.EventMarkers;
using ElvaRo.WPF.BindableCharting.Views.ViewRound;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Annotations;
using System.ComponentModel;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using static ElvaRo.Common.InternalExtensions.InternalExtensions;
using System.Collections;
using static System.Math;

namespace ElvaRo.WPF.BindableCharting.Views.ViewPolar
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using LegendBoxObjectRound = ElvaRo.WPF.BindableCharting.SeriesPolar.Sector; // the loops run over m_listSectors (SectorCollection) and use the sector's legend entry, visibility and draw data
    /// <summary>
    /// Polar chart view's base class.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Polar chart view's base class.")]
    public abstract class ViewPolarBase : ViewRoundBase
    {
        #region Fields

        #region Instantiation
        /// <summary>
        /// Counts of polar line series, area series and sectors last recorded by
        /// UpdateViewItemCount. When one of them differs from its live collection count, that
        /// method reports that all draw data should be freed.
        /// </summary>
        [NonSerialized]
        private int m_iPolarLineSeriesCount;
        [NonSerialized]
        private int m_iAreaSeriesCount;
        [NonSerialized]
        private int m_iSectorCount;
        /// <summary>
        /// Sector count last seen by SetSubNodeOwners. It is kept apart from m_iSectorCount and,
        /// unlike the three counters above, is not marked NonSerialized.
        /// </summary>
        private int m_iPreviousTimerSectorCount;
        /// <summary>
        /// The ZoomPanOptions getter reads this field directly rather than the dependency property,
        /// so every change must go through SetZoomPanOptions to keep the two in step.
        /// </summary>
        protected ZoomPanOptionsPolar m_zoomPanOptions;
        #endregion

        #region Data
        /// <summary>
        /// These fields mirror the collection dependency properties and are written by the change
        /// callbacks below. The line, area and intensity grid callbacks replace a null value with a
        /// new empty collection. The sector and marker fields are left null when their property is
        /// set to null, so code that uses them guards against null.
        /// </summary>
        internal SectorCollection m_listSectors;
        internal PolarEventMarkerCollection m_listEventMarkers;
        internal PointLineSeriesPolarCollection m_listPolarLineSeries = new PointLineSeriesPolarCollection();
        internal AreaSeriesPolarCollection m_listAreaSeriesPolar = new AreaSeriesPolarCollection();
        internal IntensityGridSeriesPolarCollection m_listIntensityGridSeries = new IntensityGridSeriesPolarCollection();
        internal AnnotationPolarCollection m_listAnnotations;
        #endregion

        #endregion

        #region Construction

        internal ViewPolarBase() { }
        internal ViewPolarBase(LightningChart owner) : base(owner) { }

        /// <summary>
        /// Each assignment goes through a dependency property setter. Its change callback therefore
        /// runs at once, binding the new collection's owner to this view and subscribing to its
        /// changes before base.Construct() continues.
        /// </summary>
        protected override void Construct()
        {
            //These ChildObjectCollections can't be initialized in their fields like others because otherwise they would call back to their initialize call.
            //Normally the ChildObjectCollection will get called from its initialize because DependencyPropertys setter calls Initialize of ChildObjectCollection
            //so here you create the ChildObjectCollection inside the constructor and when you assign it to the DependencyProperty it won't call the initialize.
            Annotations = new AnnotationPolarCollection();
            AreaSeries = new AreaSeriesPolarCollection();
            PointLineSeries = new PointLineSeriesPolarCollection();
            Sectors = new SectorCollection();
            Markers = new PolarEventMarkerCollection();
            IntensityGridSeries = new IntensityGridSeriesPolarCollection();
            base.Construct();
        }

        /// <summary>
        /// Pushes this view down as owner to the zoom options, area series, line series, sectors
        /// and event markers, skipping null entries. The results are ORed together, so the return
        /// value is true if any child reported true.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            bool sentInfo = base.SetSubNodeOwners(ownerNode);
            if (m_zoomPanOptions != null) { sentInfo |= m_zoomPanOptions.SetSubNodeOwners(this); }
            foreach (var areaSeriesPolar in m_listAreaSeriesPolar)
            {
                if (areaSeriesPolar != null)
                {
                    sentInfo |= areaSeriesPolar.SetSubNodeOwners(this);
                }
            }
            foreach (var polarSeries in m_listPolarLineSeries)
            {
                if (polarSeries != null) { sentInfo |= polarSeries.SetSubNodeOwners(this); }
            }
            if (m_listSectors != null) { foreach (Sector sector in m_listSectors) { if (sector != null) { sentInfo |= sector.SetSubNodeOwners(this); } } }
            // A change in sector count since the previous call frees all series draw data, and
            // also the legend icons when the legend is visible, then stores the new count. For
            // example, going from 4 to 5 sectors frees once, and a second call with 5 sectors does
            // nothing.
            if (m_listSectors != null && m_listSectors.Count != m_iPreviousTimerSectorCount)
            {
                FreeAllSeriesDrawData();
                if (m_legendBox != null && m_legendBox.m_bVisible) { FreeAllLegendBoxIconData(); };
                m_iPreviousTimerSectorCount = m_listSectors.Count;
            }
            if (m_listEventMarkers != null) { foreach (PolarEventMarker eventMarker in m_listEventMarkers) { if (eventMarker != null) { sentInfo |= eventMarker.SetSubNodeOwners(this); } } }
            return sentInfo;
        }

        /// <summary>
        /// Child collections and zoom options are disposed only when disposing is true. The
        /// references are cleared in both cases, so later code and the base class see nulls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_listAreaSeriesPolar != null) { m_listAreaSeriesPolar.DisposeAllAndClear(); }
                if (m_listPolarLineSeries != null) { m_listPolarLineSeries.DisposeAllAndClear(); }
                if (m_listEventMarkers != null) { m_listEventMarkers.DisposeAllAndClear(); }
                if (m_listSectors != null) { m_listSectors.DisposeAllAndClear(); }
                if (m_listAnnotations != null) { m_listAnnotations.DisposeAllAndClear(); }
                if (m_listIntensityGridSeries != null) { m_listIntensityGridSeries.DisposeAllAndClear(); }
                if (m_zoomPanOptions != null) { m_zoomPanOptions.Dispose(); }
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

        #endregion

        internal override void PendingFreeLegendBoxIconData()
        {
            base.PendingFreeLegendBoxIconData();
            // Sectors hold their own legend icon data, so they are cleared in addition to whatever
            // the base frees.
            if (m_listSectors != null) { foreach (Sector sector in m_listSectors) { sector.FreeLegendBoxIconData(); } }
        }

        protected override void FreeZoomDrawData()
        {
            base.FreeZoomDrawData();
        }

        /// <summary>
        /// Any previous legend box is disposed before replacement. SetCurrentValue updates the
        /// property value without replacing a local value or binding the caller may have set.
        /// </summary>
        protected override void CreateLegendBox()
        {
            if (m_legendBox != null) { m_legendBox.Dispose(); }
            m_legendBox = new LegendBoxPolar(this);
            SetCurrentValue(LegendBoxProperty, m_legendBox);
        }

        /// <summary>
        /// The new object is stored in the field before SetCurrentValue runs. When the change
        /// callback then calls SetZoomPanOptions, the value and the field are the same reference,
        /// so nothing is disposed or rebound there.
        /// </summary>
        protected override void CreateZoomPanOptions()
        {
            if (m_zoomPanOptions != null) { m_zoomPanOptions.Dispose(); }
            m_zoomPanOptions = new ZoomPanOptionsPolar(this);
            SetCurrentValue(ZoomPanOptionsProperty, m_zoomPanOptions);
        }

        /// <summary>
        /// Sets the quiet value for ZoomPanOptions property. Function modifies only m_zoomPanOptions without dependency property setter
        /// </summary>
        /// <param name="value">Property's new value</param>
        protected void SetZoomPanOptions(ZoomPanOptionsPolar value)
        {
            // This is a reference comparison: assigning the object already held does nothing, so
            // it is neither disposed nor re-owned.
            if (value != this.m_zoomPanOptions)
            {
                if (this.m_zoomPanOptions != null)
                {
                    // The replaced options object is disposed before the field changes, so callers
                    // must not go on using it.
                    this.m_zoomPanOptions.Dispose();
                }

                this.m_zoomPanOptions = value;

                if (this.m_zoomPanOptions != null)
                {
                    this.m_zoomPanOptions.SetSubNodeOwners(this);
                }
            }
        }

        /// <summary>
        /// Individual bits of flags are tested, several can apply to one call, and the base handler
        /// always runs afterwards. For example, flags 160 (bits 128 and 32) relayed by an axis
        /// frees the draw data of the sectors tied to that axis. The Sector branch does not match
        /// in that case, because the relayer is an axis.
        /// </summary>
        internal override void ChildPropertyChanged(object relayer, object source, uint flags, string param)
        {
            if (relayer is AxisRoundBase && (flags & 128u) == 128u)
            {
                // Only sectors whose m_axisPolar is the very axis object that relayed the change
                // lose their draw data.
                if (m_listSectors != null) { foreach (Sector sector in m_listSectors) { if (sector.m_axisPolar == relayer) { sector.FreeDrawData(); } } }
            }
            // Either bit 16 or bit 64 makes every sector drop its legend box icon data, whichever
            // object relayed the change.
            if ((flags & 16u) == 16u ||
                (flags & 64u) == 64u)
            {
                if (m_listSectors != null) { foreach (Sector sector in m_listSectors) { sector.FreeLegendBoxIconData(); } }
            }
            if (relayer is Sector && (flags & 32u) == 32u)
            { ((Sector)relayer).FreeDrawData(); }
            base.ChildPropertyChanged(relayer, source, flags, param);
        }

        /// <summary>
        /// Pointer coordinates are truncated to int, so 120.7 becomes 120. The legend hit test
        /// includes the border rectangle's right and bottom edges. The first sector that accepts
        /// the press returns true at once; otherwise the base handler decides the result.
        /// </summary>
        protected override bool HandleDeviceButtonDownAction(UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject item)
        {
            bool bRetVal = false;

            if (item is LegendBoxRound)
            {
                Double2 ui = m_chart.m_d2UserInteractiveDeviceEventCoord;
                int X = (int)ui.X;
                int Y = (int)ui.Y;

                if (X >= m_legendBox.m_borderRect.X && X <= m_legendBox.m_borderRect.Right && Y >= m_legendBox.m_borderRect.Y && Y <= m_legendBox.m_borderRect.Bottom)
                {
                    // With checkboxes shown, a press may land on a sector's checkbox or its title.
                    // Without checkboxes, titles are tested only when m_bMoveFromSeriesTitle is
                    // false.
                    if (m_legendBox.m_bShowCheckboxes)
                    {
                        if (m_listSectors != null) { foreach (LegendBoxObjectRound ser in m_listSectors) { if (ser.HandleButtonDownOrClickCheckBoxAndTitle(X, Y, m_legendBox, this)) { return true; } } }
                    }
                    else
                    {
                        if (!m_legendBox.m_bMoveFromSeriesTitle && m_listSectors != null) { foreach (LegendBoxObjectRound ser in m_listSectors) { if (ser.HandleButtonDownOrClickTitleText(X, Y, m_legendBox, this)) { return true; } } }
                    }
                }
            }

            bRetVal |= base.HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, item);

            return bRetVal;
        }

        /// <summary>
        /// When a sector's legend entry accepts the release, bExit is set and the base handler is
        /// skipped; otherwise the base handler always runs. Only the first matching sector in list
        /// order is handled, because the loop breaks after it.
        /// </summary>
        protected override void HandleDeviceButtonUpAction(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit, UserInteractiveObject item)
        {
            bool bDoChildren = true;
            Double2 ui = m_chart.m_d2UserInteractiveDeviceEventCoord;
            int X = (int)ui.X;
            int Y = (int)ui.Y;

            if (item is LegendBoxRound)
            {
                if ((item as LegendBoxRound).m_bShowCheckboxes)
                {
                    if (m_listSectors != null)
                    {
                        foreach (LegendBoxObjectRound sec in m_listSectors)
                        {
                            if (sec.HandleButtonUpCheckBoxAndTitle(X, Y, m_legendBox, this))
                            {
                                // Visibility is toggled only when the release is on the entry that
                                // was pressed. The draw data is freed in either case.
                                if (m_legendBox.m_seriesVisibleStateChanged != null)
                                {
                                    sec.m_bVisible = !sec.m_bVisible;
                                    sec.SetCurrentValue(Sector.VisibleProperty, sec.m_bVisible);
                                }
                                sec.FreeDrawData();
                                bExit = true; bDoChildren = false;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    if (!m_legendBox.m_bMoveFromSeriesTitle && m_listSectors != null)
                    {
                        // In title-only mode, a matching title ends processing without changing
                        // visibility or draw data.
                        foreach (LegendBoxObjectRound sec in m_listSectors) { if (sec.HandleButtonUpTitle(X, Y, m_legendBox, this)) { bExit = true; bDoChildren = false; break; } }
                    }
                }
            }

            if (bDoChildren) { base.HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, item); }
        }

        /// <summary>
        /// Sectors are scanned from the last index to the first, so a later sector in the list
        /// receives the press before an earlier one. A null or empty list makes the start index -1,
        /// and the loop is skipped.
        /// </summary>
        protected override bool DeviceButtonDownCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, bool front = true)
        {
            if (type == View2D.ObjectType.Sectors)
            {
                for (int iIndex = (m_listSectors != null ? m_listSectors.Count : 0) - 1; 0 <= iIndex; iIndex--)
                {
                    var item = m_listSectors[iIndex];
                    // The press passes run with front false first, the up and click passes with
                    // front true first, so the test is inverted to reach the front layer first.
                    if (item.m_bIsBehind == !front) { continue; }
                    // A handled press returns true immediately, and the base check is not run.
                    if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, item)) { return true; }
                }
            }
            return base.DeviceButtonDownCheck(type, eventArguments, bIsOutsideGraphArea, front);
        }

        /// <summary>
        /// Unlike the press pass, every sector on the current layer is offered the release, and the
        /// base check always runs afterwards. A bExit set by a sector reaches the base through the
        /// ref parameter.
        /// </summary>
        protected override void DeviceButtonUpCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool interactedObjectFirst, ref bool bExit, bool front = true)
        {
            if (type == View2D.ObjectType.Sectors)
            {
                for (int iIndex = (m_listSectors != null ? m_listSectors.Count : 0) - 1; 0 <= iIndex; iIndex--)
                {
                    var item = m_listSectors[iIndex];
                    if (item.m_bIsBehind == front) { continue; }
                    HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref interactedObjectFirst, ref bExit, item);
                }
            }
            base.DeviceButtonUpCheck(type, eventArguments, eventType, bIsOutsideGraphArea, ref interactedObjectFirst, ref bExit, front);
        }

        /// <summary>
        /// Scanning from the end of the list, the first sector whose interaction state is anything
        /// but Unknown after the update becomes the moused object, and the search stops with true.
        /// </summary>
        protected override bool DeviceButtonClickCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, bool front = true)
        {
            if (type == View2D.ObjectType.Sectors)
            {
                for (int iIndex = (m_listSectors != null ? m_listSectors.Count : 0) - 1; 0 <= iIndex; iIndex--)
                {
                    var item = m_listSectors[iIndex];
                    if (item.m_bIsBehind == front) { continue; }
                    // This updates the sector's interaction state from the click event; the next
                    // line reads the result back from m_interactionState.
                    item.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bIsOutsideGraphArea, false);
                    if (item.m_interactionState != Sector.InteractionState.Unknown) { m_mousedObject.Item = item; return true; }
                }
            }
            return base.DeviceButtonClickCheck(type, eventArguments, eventType, bIsOutsideGraphArea, front);
        }

        /// <summary>
        /// Uses the same back-to-front scan as the press pass. The object that already handled this
        /// move, mibHandled, is skipped so it does not handle the move twice.
        /// </summary>
        protected override bool HandleDeviceMoved(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool front = true)
        {
            //When polar chart's interactive objects receive device moved event they have to handle it to trigger its function
            if (type == View2D.ObjectType.Sectors)
            {
                for (int iIndex = (m_listSectors != null ? m_listSectors.Count : 0) - 1; 0 <= iIndex; iIndex--)
                {
                    var item = m_listSectors[iIndex];
                    if (item.m_bIsBehind == front) { continue; }
                    if (item == mibHandled) { continue; }
                    if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, item)) { return true; }
                }
            }
            return base.HandleDeviceMoved(type, eventArguments, bIsOutsideGraphArea, mibHandled, front);
        }

        public override string ToString()
        {
            return "Polar chart view";
        }

        /// <summary>
        /// Returns true when the base class or any tracked collection count has changed, and stores
        /// the new counts. For example, sectors going from 2 to 3 returns true and caches 3, so an
        /// identical next call returns false for sectors. Intensity grid series counts are not
        /// tracked here.
        /// </summary>
        internal override bool UpdateViewItemCount()
        {
            bool bFreeAllDrawData = base.UpdateViewItemCount();
            if (m_listAreaSeriesPolar != null) { if (m_iAreaSeriesCount != m_listAreaSeriesPolar.Count) { bFreeAllDrawData = true; m_iAreaSeriesCount = m_listAreaSeriesPolar.Count; } }
            if (m_listPolarLineSeries != null) { if (m_iPolarLineSeriesCount != m_listPolarLineSeries.Count) { bFreeAllDrawData = true; m_iPolarLineSeriesCount = m_listPolarLineSeries.Count; } }
            if (m_listSectors != null) { if (m_iSectorCount != m_listSectors.Count) { bFreeAllDrawData = true; m_iSectorCount = m_listSectors.Count; } }
            return bFreeAllDrawData;
        }

        /// <summary>
        /// Returns null, not an empty enumerator, when there is no marker collection, so callers
        /// must handle null.
        /// </summary>
        internal override IEnumerator<RoundEventMarkerBase> GetEventMarkerEnumerator(bool Reversed = false)
        {
            if (m_listEventMarkers != null) { return new MultiListEnumerator<RoundEventMarkerBase>(m_listEventMarkers as IList, Reversed); }
            return null;
        }

        /// <summary>
        /// Always returns a list. With no annotation collection it is empty, and ReverseOrder is
        /// applied only when a collection exists.
        /// </summary>
        internal override MultiList<AnnotationRound> GetAnnotations(bool reverse = false)
        {
            MultiList<AnnotationRound> retList;
            if (m_listAnnotations != null)
            {
                retList = new MultiList<AnnotationRound>(m_listAnnotations);
                retList.ReverseOrder = reverse;
            }
            else
            {
                retList = new MultiList<AnnotationRound>();
            }

            return retList;
        }

        /// <summary>
        /// Returns a new list each time, so callers may modify it without touching the view's
        /// collections.
        /// </summary>
        internal override List<RoundItemBase> GetAllSeries()
        {
            return new List<RoundItemBase>(GetAllPolarSeries().ToArray());
        }

        /// <summary>
        /// The order is intensity grid series, then line series, then area series. Null collections
        /// are skipped rather than treated as errors.
        /// </summary>
        internal List<RoundItemBase> GetAllPolarSeries()
        {
            List<RoundItemBase> retVal = new List<RoundItemBase>();

            int count = 0;
            if (m_listIntensityGridSeries != null)
            {
                count = m_listIntensityGridSeries.Count;
                for (int index = 0; index < count; index++) { retVal.Add(m_listIntensityGridSeries[index]); }
            }
            if (m_listPolarLineSeries != null)
            {
                count = m_listPolarLineSeries.Count;
                for (int index = 0; index < count; index++) { retVal.Add(m_listPolarLineSeries[index]); }
            }
            if (m_listAreaSeriesPolar != null)
            {
                count = m_listAreaSeriesPolar.Count;
                for (int index = 0; index < count; index++) { retVal.Add(m_listAreaSeriesPolar[index]); }
            }

            return retVal;
        }

        /// <summary>
        /// Matches by reference on m_axisPolar, in the order line, area, then intensity grid
        /// series. The collections are read without null checks, which relies on the change
        /// callbacks replacing null with empty collections.
        /// </summary>
        internal List<RoundItemBase> GetSeriesOfAxis(AxisPolar axis)
        {
            List<RoundItemBase> retVal = new List<RoundItemBase>();

            foreach (RoundItemBase polarLineSeries in m_listPolarLineSeries) { if (polarLineSeries.m_axisPolar == axis) { retVal.Add(polarLineSeries); } }
            foreach (RoundItemBase areaSeries in m_listAreaSeriesPolar) { if (areaSeries.m_axisPolar == axis) { retVal.Add(areaSeries); } }
            foreach (RoundItemBase iGPS in m_listIntensityGridSeries) { if (iGPS.m_axisPolar == axis) { retVal.Add(iGPS); } }

            return retVal;
        }

        /// <summary>
        /// Computes the pixel bounding box of the line and area series points that have
        /// IncludeInAutoFit enabled. Intensity grid series are not included. Each point is
        /// projected to screen coordinates through its series' axis before being compared.
        /// </summary>
        protected override RectangleXYF GetDataBounds()
        {
            #region Data extraction

            PointFloat pMin = new PointFloat();
            PointFloat pMax = pMin;
            PointFloat pCurrent = new PointFloat();
            bool bFirstTime = true;
            int Y;
            int seriesCount = m_listPolarLineSeries.Count;
            int areaSeriesCount = m_listAreaSeriesPolar.Count;
            IPointPolar point;
            Double2 center = DrawingCenter;
            // This is the squared clip radius, from half the content diameter. A 400 px diameter
            // gives 40000, so a point 300 px from the centre (90000) is dropped when its series
            // clips inside the graph.
            double dMaxDist = Pow(m_dContentDiameter / 2, 2);
            // One index walks both lists: indices below seriesCount select line series, and the
            // rest select area series. For example, 2 line and 3 area series map index 3 to area
            // series 1.
            for (int serieIndex = 0; serieIndex < seriesCount + areaSeriesCount; serieIndex++)
            {
                SeriesBasePolar ser;
                if (serieIndex < seriesCount) { ser = m_listPolarLineSeries[serieIndex]; }
                else { ser = m_listAreaSeriesPolar[serieIndex - seriesCount]; }
                if (ser.IncludeInAutoFit == false) { continue; }
                Y = ser.Points.Count;
                for (int iPoint = 0; iPoint < Y; iPoint++)
                {
                    point = ser.Points[iPoint];
                    pCurrent = ser.m_axisPolar.ValueToCoord(point, false).ToRenderingType();
                    if (ser.ClipInsideGraph && pCurrent.DistanceSquareTo(center) > dMaxDist) { continue; }
                    // The first kept point seeds both corners, so the min and max comparisons
                    // start from real data rather than the initial default point.
                    if (bFirstTime) { pMin = pMax = pCurrent; bFirstTime = false; }
                    if (pCurrent.X < pMin.X) { pMin.X = pCurrent.X; }
                    if (pCurrent.Y < pMin.Y) { pMin.Y = pCurrent.Y; }
                    if (pCurrent.X > pMax.X) { pMax.X = pCurrent.X; }
                    if (pCurrent.Y > pMax.Y) { pMax.Y = pCurrent.Y; }
                }
            }

            #endregion

            #region Calculations

            // Width and height are the span between the corners. When no point is kept, both
            // corners remain the same default point and the span is zero.
            pCurrent = pMax - pMin;
            return new RectangleXYF(pMin.X, pMin.Y, pCurrent.X, pCurrent.Y);
            #endregion
        }

        /// <summary>
        /// A linear scan projects each point to pixels and keeps the nearest by the squared
        /// distance measure. NaN in minDistSq means nothing has been found yet, so with no usable
        /// point both the returned point and distSq stay NaN. A null or non-polar series throws
        /// ArgumentException.
        /// </summary>
        internal override PointFloat FindClosestPoint(PointFloat destPoint, SeriesBaseRound series, out double distSq)
        {
            double minDistSq = Double.NaN;
            double distSqCurrent = Double.NaN;
            PointFloat point = ((PointFloat)new PointFloat(float.NaN, float.NaN));
            PointFloat current;
            SeriesBasePolar ser = series as SeriesBasePolar;
            if (ser == null) { throw new ArgumentException("Null series or invalid type of series given to FindClosestPoint."); }
            int iSerPoints = ser.Points.Count;
            Double2 center = DrawingCenter;
            PolarSeriesPoint p;
            bool bClipInside = series.ClipInsideGraph;
            // Here the clip radius is m_fRadius squared, and points at or beyond it are dropped.
            double dMaxDist = Pow(m_fRadius, 2);
            for (int iIndex = 0; iIndex < iSerPoints; iIndex++)
            {
                p = ser.m_aPoints[iIndex];
                PointFloat pixel = ser.m_axisPolar.ValueToCoord(p, false).ToRD();
                if (bClipInside && center.DistanceCbSquareTo(pixel) >= dMaxDist) { continue; }
                current = pixel;
                distSqCurrent = destPoint.DistanceCbSquareTo(current);
                if (Double.IsNaN(minDistSq) || distSqCurrent < minDistSq) { minDistSq = distSqCurrent; point = current; }
            }

            distSq = minDistSq;
            return point;
        }

        /// <summary>
        /// Same search as FindClosestPoint, but it returns the nearest point's angle and amplitude
        /// instead of its pixel position. Ties keep the earlier index because the comparison is
        /// strict. If the series is empty or every point is clipped, iIndex stays -1 and all three
        /// outputs are NaN.
        /// </summary>
        internal override void FindClosestDataPoint(PointFloat sourcePoint, SeriesBaseRound series, out double distSq, out double angle, out double amplitude)
        {
            SeriesBasePolar ser = series as SeriesBasePolar;
            if (ser == null) { throw new ArgumentException("Null series or invalid type of series given to FindClosestDataPoint."); }
            // Only the first m_iActualPointCount entries of m_aPoints are scanned.
            int pointCount = ser.m_iActualPointCount;
            Double2 center = DrawingCenter;
            bool bClipInside = series.ClipInsideGraph;
            double dMaxDist = Pow(m_fRadius, 2);
            int iIndex = -1;
            double minDist = double.MaxValue;
            for (int i = 0; i < pointCount; i++)
            {
                PolarSeriesPoint p = ser.m_aPoints[i];
                PointFloat pixel = ser.m_axisPolar.ValueToCoord(p, false).ToRD();
                if (bClipInside && center.DistanceCbSquareTo(pixel) >= dMaxDist) { continue; }
                double actualDist = sourcePoint.DistanceCbSquareTo(pixel);
                if (actualDist < minDist)
                {
                    iIndex = i; minDist = actualDist;
                }
            }
            if (0 <= iIndex)
            {
                distSq = minDist;
                angle = ser.m_aPoints[iIndex].Angle;
                amplitude = ser.m_aPoints[iIndex].Amplitude;
            }
            else { distSq = Double.NaN; angle = Double.NaN; amplitude = Double.NaN; }
        }

        /// <summary>
        /// Legend entries are enumerated in the order line series, area series, sectors, then
        /// intensity grid series.
        /// </summary>
        internal override System.Collections.IEnumerator GetLegedBoxObjectContainersIterator()
        {
            return new MultiListEnumerator(new IList[] { m_listPolarLineSeries, m_listAreaSeriesPolar, m_listSectors, m_listIntensityGridSeries });
        }

        /// <summary>
        /// Executes mouse wheel pan.
        /// </summary>
        /// <param name="zoomIn">If true, pan towards higher amplitudes, otherwise towards lower amplitudes.</param>
        /// <param name="axis">Axis to pan.</param>
        protected void WheelPanOnAxis(bool zoomIn, AxisPolar axis)
        {
            // Shifts the range by one percent without changing its width. For example, amplitudes
            // 0 to 50 with zoomIn true become 0.5 to 50.5, and with zoomIn false become -0.5 to
            // 49.5.
            int multiplier = zoomIn ? 1 : -1;
            double range = axis.m_dMaxAmplitude - axis.m_dMinAmplitude;
            double amplitudeMin = axis.m_dMinAmplitude + multiplier * range / 100d;
            axis.SetRange(amplitudeMin, amplitudeMin + range);
        }

        /// <summary>
        /// Executes mouse wheel zoom.
        /// </summary>
        /// <param name="zoomIn">If true, zoom in, otherwise zoom out.</param>
        /// <param name="axis">Axis to zoom.</param>
        /// <param name="iCoordX">Mouse over position coordinate (full control coordinates) X.</param>
        /// <param name="iCoordY">Mouse over position coordinate (full control coordinates) Y.</param>
        protected void WheelZoomOnAxis(bool zoomIn, AxisPolar axis, int iCoordX, int iCoordY)
        {
            // Scales the amplitude range by 1.1 while keeping the amplitude under the cursor at
            // the same radial position. For example, range 100 zoomed in becomes about 90.91. With
            // outer radius 200, inner radius 0 and the cursor 150 px from the centre, the position
            // is 0.25. A cursor amplitude of 60 then gives about -8.18 to 82.73.
            double drawCenterX = axis.DrawCenter.X;
            double drawCenterY = axis.DrawCenter.Y;
            double outerRadius = axis.m_dGridDiameterMax / 2;
            double innerRadius = axis.m_innerCircleRadiusPercentage * outerRadius / 100;
            double drawRadius = Sqrt(Pow((drawCenterX - iCoordX), 2) + Pow((drawCenterY - iCoordY), 2));
            double zoomMultiplier = 1.1f;
            double range = axis.m_dMaxAmplitude - axis.m_dMinAmplitude;
            double zoomedRange = zoomIn ? range / zoomMultiplier : range * zoomMultiplier;
            double iAmplitude;
            double angle;
            axis.CoordToValue(iCoordX, iCoordY, outerRadius, out angle, out iAmplitude, false);
            double amplitudePosition;
            #region Beginupdate
            // The begin/end counter is raised under m_renderingStateLock just before SetRange and
            // lowered just after, so the range change is bracketed as one update.
            lock (m_chart.m_renderingStateLock) { m_chart.m_iBeginEndUpdateCount++; }
            #endregion
            // This is the share of the band between the inner and outer radius that lies outside
            // the cursor. It is 0 at the outer edge and 1 at the inner circle, and it goes below 0
            // when the cursor is beyond the outer radius.
            amplitudePosition = (outerRadius - drawRadius) / (outerRadius - innerRadius);
            axis.SetRange(iAmplitude - zoomedRange * (1 - amplitudePosition), iAmplitude + zoomedRange * (amplitudePosition));
            #region Endupdate
            lock (m_chart.m_renderingStateLock) { m_chart.m_iBeginEndUpdateCount--; }
            #endregion
        }

        internal override ZoomPanOptionsRound GetZoomPanOptions() { return m_zoomPanOptions; }
        /// <summary>
        /// The zoom pad area is the view minus margins minus zoom padding on each side. For
        /// example, an 800x600 view with margins of 10 and padding of 5 on every side gives a
        /// rectangle at (15, 15) of size 770x570.
        /// </summary>
        protected override void CalcMarginEffects()
        {
            base.CalcMarginEffects();
            m_rectZoomPadArea = new RectangleRD((float)(m_margins.Left + m_zoomPanOptions.m_ppZoomPadding.Left), (float)(m_margins.Top + m_zoomPanOptions.m_ppZoomPadding.Top), (float)(ViewSize.X - m_margins.Right - m_margins.Left - m_zoomPanOptions.m_ppZoomPadding.Left - m_zoomPanOptions.m_ppZoomPadding.Right), (float)(ViewSize.Y - m_margins.Bottom - m_margins.Top - m_zoomPanOptions.m_ppZoomPadding.Top - m_zoomPanOptions.m_ppZoomPadding.Bottom));
        }

        /// <summary>
        /// Returns a zero Thickness when no zoom options exist, so callers get a usable value
        /// either way.
        /// </summary>
        protected override Thickness GetZoomPadding()
        {
            if (m_zoomPanOptions == null) { return new Thickness(); }
            return m_zoomPanOptions.m_ppZoomPadding;
        }

        #region Properties
        /// <summary>
        /// Gets or sets sector list.
        /// This is a dependency property.
        /// </summary>
        [Category(DependencyPropertyCategory.Chart)]
        [Description("Gets or sets sector list. This is a dependency property.")]
        public SectorCollection Sectors
        {
            get { return (SectorCollection)GetValue(SectorsProperty); }
            set { SetValue(SectorsProperty, value); }
        }

        /// <summary>
        /// Gets or sets polar point line series list.
        /// This is a dependency property.
        /// </summary>
        [Category(DependencyPropertyCategory.Chart)]
        [Description("Gets or sets polar point line series list. This is a dependency property.")]
        public PointLineSeriesPolarCollection PointLineSeries
        {
            get { return (PointLineSeriesPolarCollection)GetValue(PointLineSeriesProperty); }
            set { SetValue(PointLineSeriesProperty, value); }
        }

        /// <summary>
        /// Gets or sets polar area series list.
        /// This is a dependency property.
        /// </summary>
        [Category(DependencyPropertyCategory.Chart)]
        [Description("Gets or sets polar area series list. This is a dependency property.")]
        public AreaSeriesPolarCollection AreaSeries
        {
            get { return (AreaSeriesPolarCollection)GetValue(AreaSeriesProperty); }
            set { SetValue(AreaSeriesProperty, value); }
        }
        /// <summary>
        /// Gets or sets polar intensity grid series list.
        /// This is a dependency property.
        /// </summary>
        [Category(DependencyPropertyCategory.Chart)]
        [Description("Gets or sets polar intensity grid series list. This is a dependency property.")]
        public IntensityGridSeriesPolarCollection IntensityGridSeries
        {
            get { return (IntensityGridSeriesPolarCollection)GetValue(IntensityGridSeriesPolarProperty); }
            set { SetValue(IntensityGridSeriesPolarProperty, value); }
        }

        /// <summary>
        /// Gets or sets event markers.
        /// This is a dependency property.
        /// </summary>
        [Category(DependencyPropertyCategory.Chart)]
        [Description("Gets or sets polar markers. This is a dependency property. ")]
        public PolarEventMarkerCollection Markers
        {
            get { return (PolarEventMarkerCollection)GetValue(MarkersProperty); }
            set { SetValue(MarkersProperty, value); }
        }
        /// <summary>
        /// Gets or sets annotations list.
        /// This is a dependency property.
        /// </summary>
        [Category(DependencyPropertyCategory.Chart)]
        [Description("Gets or sets annotations list. This is a dependency property.")]
        public AnnotationPolarCollection Annotations
        {
            get { return (AnnotationPolarCollection)GetValue(AnnotationsProperty); }
            set { SetValue(AnnotationsProperty, value); }
        }

        /// <summary>
        /// Gets or sets legend box. Shows description of series.
        /// This is a dependency property.
        /// </summary>
        [Category(DependencyPropertyCategory.Chart)]
        [Description("Gets or sets legend box. Shows description of series. This is a dependency property.")]
        public LegendBoxPolar LegendBox { get { return (LegendBoxPolar)GetValue(LegendBoxProperty); } set { SetValue(LegendBoxProperty, value); } }

        /// <summary>
        /// Gets or sets zoom, pan and auto-fit options.
        /// This is a dependency property.
        /// </summary>
        [Category(DependencyPropertyCategory.Chart)]
        [Description("Gets or sets zoom, pan and auto-fit options. This is a dependency property.")]
        public ZoomPanOptionsPolar ZoomPanOptions { get { return m_zoomPanOptions; } set { SetValue(ZoomPanOptionsProperty, value); } }
        #endregion

        #region DependencyProperties

        /// <summary>
        /// The new modifier hides a same-named static field inherited from the base class, so code
        /// using ViewPolarBase gets this registration.
        /// </summary>
        public static new readonly DependencyProperty SectorsProperty =
            DependencyProperty.Register("Sectors", typeof(SectorCollection), typeof(ViewPolarBase), new PropertyMetadata(null, new PropertyChangedCallback(SectorsChanged)));

        public static readonly DependencyProperty PointLineSeriesProperty =
            DependencyProperty.Register("PointLineSeries", typeof(PointLineSeriesPolarCollection), typeof(ViewPolarBase),
            new PropertyMetadata(null, new PropertyChangedCallback(PointLineSeriesChanged)));

        public static readonly DependencyProperty AreaSeriesProperty =
            DependencyProperty.Register("AreaSeries", typeof(AreaSeriesPolarCollection), typeof(ViewPolarBase),
            new PropertyMetadata(null, new PropertyChangedCallback(AreaSeriesChanged)));

        public static readonly DependencyProperty IntensityGridSeriesPolarProperty =
            DependencyProperty.Register("IntensitySeries", typeof(IntensityGridSeriesPolarCollection), typeof(ViewPolarBase),
            new PropertyMetadata(null, new PropertyChangedCallback(IntensityGridSeriesPolarChanged)));

        public static readonly DependencyProperty MarkersProperty =
            DependencyProperty.Register("Markers", typeof(PolarEventMarkerCollection), typeof(ViewPolarBase), new PropertyMetadata(null, new PropertyChangedCallback(MarkersChanged)));

        public static readonly DependencyProperty AnnotationsProperty =
            DependencyProperty.Register("Annotations", typeof(AnnotationPolarCollection), typeof(ViewPolarBase), new PropertyMetadata(null, new PropertyChangedCallback(AnnotationsChanged)));

        /// <summary>
        /// This also hides the base registration, while reusing the base class's LegendBoxChanged
        /// callback.
        /// </summary>
        public static new readonly DependencyProperty LegendBoxProperty =
            DependencyProperty.Register("LegendBox", typeof(LegendBoxPolar), typeof(ViewPolarBase), new PropertyMetadata(null, new PropertyChangedCallback(ViewRoundBase.LegendBoxChanged)));
        public static readonly DependencyProperty ZoomPanOptionsProperty =
            DependencyProperty.Register("ZoomPanOptions", typeof(ZoomPanOptionsPolar), typeof(ViewPolarBase),
            new PropertyMetadata(null, new PropertyChangedCallback(ZoomPanOptionsChanged)));

        #region Changed
        /// <summary>
        /// Acts only when the old and new collections differ by reference. The field is switched
        /// first; then the old collection's owner reference is cleared and its subscription
        /// dropped, and each sector in the new collection takes this view as owner. A null new
        /// value leaves m_listSectors null.
        /// </summary>
        internal static void SectorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewPolarBase vpb = d as ViewPolarBase;
            SectorCollection newVal = e.NewValue as SectorCollection; SectorCollection oldVal = e.OldValue as SectorCollection;
            if (oldVal != newVal)
            {
                vpb.m_listSectors = newVal;
                if (oldVal != null) { oldVal.m_ownerWeakReference.Target = null; oldVal.UnsubscribeFromCollectionChanged(); }
                if (newVal != null)
                {
                    newVal.m_ownerWeakReference.Target = vpb; newVal.SubscribeToCollectionChanged();
                    foreach (Sector sector in newVal) { sector.SetSubNodeOwners(vpb); }
                }
                vpb.InvalidateChart();
            }
        }

        /// <summary>
        /// Returns early only when the same non-null collection is set again. Setting null unbinds
        /// the current collection and installs a fresh empty one, so m_listPolarLineSeries stays
        /// non-null for GetDataBounds, which reads Count without a check. The chart is invalidated
        /// with the argument 32u.
        /// </summary>
        internal static void PointLineSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewPolarBase v = (ViewPolarBase)d;
            PointLineSeriesPolarCollection newValue = (PointLineSeriesPolarCollection)e.NewValue;
            if (v.m_listPolarLineSeries == newValue && newValue != null) { return; }
            if (v.m_listPolarLineSeries != null)
            {
                v.m_listPolarLineSeries.UnsubscribeFromCollectionChanged();
                v.m_listPolarLineSeries.m_ownerWeakReference.Target = null;
            }
            v.m_listPolarLineSeries = newValue;
            if (v.m_listPolarLineSeries != null)
            {
                newValue.m_ownerWeakReference.Target = v; newValue.SubscribeToCollectionChanged();
                foreach (PointLineSeriesPolar pointLineSeries in v.m_listPolarLineSeries) { pointLineSeries.SetSubNodeOwners(v); }
            }
            else { v.m_listPolarLineSeries = new PointLineSeriesPolarCollection(); }
            v.InvalidateChart(32u);
        }

        /// <summary>
        /// Follows the same binding steps as the line series callback, but frees all series draw
        /// data before invalidating the chart.
        /// </summary>
        internal static void AreaSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewPolarBase v = (ViewPolarBase)d;
            AreaSeriesPolarCollection newValue = (AreaSeriesPolarCollection)e.NewValue;
            if (v.m_listAreaSeriesPolar == newValue && newValue != null) { return; }
            if (v.m_listAreaSeriesPolar != null)
            {
                v.m_listAreaSeriesPolar.m_ownerWeakReference.Target = null; v.m_listAreaSeriesPolar.UnsubscribeFromCollectionChanged();
            }
            v.m_listAreaSeriesPolar = newValue;
            if (v.m_listAreaSeriesPolar != null)
            {
                v.m_listAreaSeriesPolar.m_ownerWeakReference.Target = v; v.m_listAreaSeriesPolar.SubscribeToCollectionChanged();
                foreach (AreaSeriesPolar areaSeries in v.m_listAreaSeriesPolar) { areaSeries.SetSubNodeOwners(v); }
            }
            else { v.m_listAreaSeriesPolar = new AreaSeriesPolarCollection(); }
            v.FreeAllSeriesDrawData();
            v.InvalidateChart();
        }
        /// <summary>
        /// Follows the same binding pattern as the area series callback, including replacing null
        /// with an empty collection and freeing all series draw data.
        /// </summary>
        internal static void IntensityGridSeriesPolarChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewPolarBase v = (ViewPolarBase)d;
            IntensityGridSeriesPolarCollection newValue = (IntensityGridSeriesPolarCollection)e.NewValue;
            if (v.m_listIntensityGridSeries == newValue && newValue != null) { return; }
            if (v.m_listIntensityGridSeries != null)
            {
                v.m_listIntensityGridSeries.m_ownerWeakReference.Target = null; v.m_listIntensityGridSeries.UnsubscribeFromCollectionChanged();
            }
            v.m_listIntensityGridSeries = newValue;
            if (v.m_listIntensityGridSeries != null)
            {
                v.m_listIntensityGridSeries.m_ownerWeakReference.Target = v; v.m_listIntensityGridSeries.SubscribeToCollectionChanged();
                foreach (IntensityGridSeriesPolar iGPS in v.m_listIntensityGridSeries) { iGPS.SetSubNodeOwners(v); }
            }
            else { v.m_listIntensityGridSeries = new IntensityGridSeriesPolarCollection(); }
            v.FreeAllSeriesDrawData();
            v.InvalidateChart();
        }

        /// <summary>
        /// A null new value leaves m_listEventMarkers null. All series draw data is freed whenever
        /// the collection reference changes.
        /// </summary>
        internal static void MarkersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewPolarBase vpb = d as ViewPolarBase; PolarEventMarkerCollection newVal = e.NewValue as PolarEventMarkerCollection; PolarEventMarkerCollection oldVal = e.OldValue as PolarEventMarkerCollection;
            if (oldVal != newVal)
            {
                // The old collection is unbound from this view, and its markers stay with it.
                vpb.m_listEventMarkers = newVal;
                if (oldVal != null) { oldVal.m_ownerWeakReference.Target = null; oldVal.UnsubscribeFromCollectionChanged(); }
                if (newVal != null)
                {
                    newVal.m_ownerWeakReference.Target = vpb; newVal.SubscribeToCollectionChanged();
                    foreach (PolarEventMarker eventMarker in newVal) { eventMarker.SetSubNodeOwners(vpb); }
                }
                vpb.FreeAllSeriesDrawData();
                vpb.InvalidateChart();
            }
        }

        /// <summary>
        /// Returns early when the same non-null collection is set again, or when both the field and
        /// the new value are null. When the field held a collection and null is set, the old one is
        /// unbound and a new empty collection replaces it.
        /// </summary>
        internal static void AnnotationsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewPolarBase vpb = (ViewPolarBase)d;
            AnnotationPolarCollection newValue = (AnnotationPolarCollection)e.NewValue;
            if (vpb.m_listAnnotations != null)
            {
                if (newValue != null) { if (vpb.m_listAnnotations == newValue) { return; } }
            }
            else { if (newValue == null) { return; } }
            if (vpb.m_listAnnotations != null)
            {
                vpb.m_listAnnotations.m_ownerWeakReference.Target = null; vpb.m_listAnnotations.UnsubscribeFromCollectionChanged();
            }
            vpb.m_listAnnotations = newValue;
            if (vpb.m_listAnnotations != null)
            {
                vpb.m_listAnnotations.m_ownerWeakReference.Target = vpb; vpb.m_listAnnotations.SubscribeToCollectionChanged();
                foreach (AnnotationPolar area in vpb.m_listAnnotations) { area.SetSubNodeOwners(vpb); }
            }
            else { vpb.m_listAnnotations = new AnnotationPolarCollection(); }
            vpb.InvalidateChart();
        }

        /// <summary>
        /// Routes the new value through SetZoomPanOptions, so the field, the disposal of the old
        /// object and owner assignment all stay in one place.
        /// </summary>
        internal static void ZoomPanOptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewPolarBase v = (ViewPolarBase)d;
            v.SetZoomPanOptions((ZoomPanOptionsPolar)e.NewValue);
        }
        #endregion

        #endregion


        /// <summary>
        /// Copies the cached counts used to detect collection changes, so the clone does not see a
        /// count change on its first update merely because it starts from zero.
        /// </summary>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
            var source = sourceFreezable as ViewPolarBase;
            m_iAreaSeriesCount = source.m_iAreaSeriesCount;
            m_iPolarLineSeriesCount = source.m_iPolarLineSeriesCount;
            m_iPreviousTimerSectorCount = source.m_iPreviousTimerSectorCount;
        }
    }
}
