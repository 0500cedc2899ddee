/*
 * Runs a polar chart view: it owns a collection of polar axes and a polar data cursor, keeps each
 * axis's start angle and nested grid diameter in step with the view, routes mouse button, move and
 * wheel events to axes and polar series, and measures the polar legend box layout. The axis list
 * field is filled by the Axes dependency property callback, which attaches the collection and
 * recomputes start angles. Separately, m_iAxisCount holds the last seen axis count. When
 * SetSubNodeOwners or UpdateViewItemCount finds that count stale, OnAxisCountChanged frees axis
 * and legend draw data, recomputes angles and reruns HandleViewChanged, which lays out axis
 * diameters and refreshes series point caches.
 */
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.DataCursor;
using ElvaRo.WPF.BindableCharting.EventMarkers;
using ElvaRo.WPF.BindableCharting.SeriesPolar;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.WPF.BindableCharting.Views.ViewRound;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace ElvaRo.WPF.BindableCharting.Views.ViewPolar
{
    /// <summary>
    /// A polar view built on ViewPolarBase. Axes and DataCursor are WPF dependency properties whose
    /// change callbacks mirror the values into m_listAxesPolar and m_dataCursor, and the rest of
    /// the class reads those fields directly. Because the type derives from Freezable,
    /// CreateInstanceCore must return a new ViewPolar.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class ViewPolar : ViewPolarBase
    {

        /// <summary>
        /// Axis count seen at the last recalculation; it is excluded from serialization. It is
        /// compared with m_listAxesPolar.Count to detect added or removed axes, and it is updated
        /// only in OnAxisCountChanged and CreateAxisPolar.
        /// </summary>
        [NonSerialized]
        protected int m_iAxisCount;

        /// <summary>
        /// Mirror of the DataCursor dependency property, kept in sync by DataCursorChanged;
        /// GetDataCursor and the free-draw-data methods read this field rather than the property.
        /// </summary>
        internal DataCursorPolar m_dataCursor;

        /// <summary>
        /// Mirror of the Axes dependency property, assigned by AxesChanged. It can be null after
        /// Dispose or when Axes is set to null, so most readers check it first.
        /// </summary>
        internal AxisPolarCollection m_listAxesPolar;

        /// <summary>
        /// Mirror of AxisAutoPlacement. When true, CalculateAxisStartAngles spreads the axes evenly
        /// round the circle; when false, every axis starts at angle zero. Its initial value matches
        /// the property's default of true.
        /// </summary>
        internal bool m_bAxisAutoPlacement = true;

        #region Constructors + Initialisation
        /// <summary>
        /// Parameterless constructor; CreateInstanceCore also uses it when WPF clones the view.
        /// </summary>
        public ViewPolar()
            : base()
        {
        }

        /// <summary>
        /// Creates the view with its owning chart passed to the base class.
        /// </summary>
        public ViewPolar(LightningChart owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Sets up the per-instance axis collection and data cursor, then runs base construction.
        /// </summary>
        protected override void Construct()
        {
            // Assigning a new, empty collection through the property fires AxesChanged, which
            // stores it in m_listAxesPolar and subscribes to its changes; with no axes, the angle
            // loop does nothing.
            Axes = new AxisPolarCollection();
            CreateDataCursor();

            // Both the axis list and the data cursor fields are filled before base.Construct is
            // called.
            base.Construct();
        }
        #endregion

        /// <summary>
        /// Replaces the data cursor with a new polar cursor tied to this view.
        /// </summary>
        internal override void CreateDataCursor()
        {
            m_dataCursor = new DataCursorPolar(this);
            // SetCurrentValue sets the property without replacing any binding, and it also fires
            // DataCursorChanged, which assigns the same object to m_dataCursor again.
            SetCurrentValue(DataCursorProperty, m_dataCursor);
        }

        /// <summary>
        /// Disposes owned children only when called with disposing true. The fields are nulled in
        /// both cases, so later calls find null and skip their work.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_listAxesPolar != null)
                {
                    // Disposes every axis and empties the collection before the reference is
                    // dropped.
                    m_listAxesPolar.DisposeAllAndClear();
                }
                if (m_dataCursor != null)
                {
                    m_dataCursor.Dispose();
                }
            }
            m_listAxesPolar = null;
            m_dataCursor = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Propagates ownership to the base nodes and then to every axis. If the axis count has
        /// drifted from m_iAxisCount, it also runs the axis-count handling. The result is true if
        /// any of these steps reported a change.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            bool bChanged = base.SetSubNodeOwners(ownerNode);

            if (m_listAxesPolar != null)
            {
                foreach (AxisPolar axis in m_listAxesPolar ?? Enumerable.Empty<AxisPolar>())
                {
                    // |= keeps the result true once any axis reports a change; a later false does
                    // not reset it.
                    bChanged |= axis.SetSubNodeOwners(this);
                }
            }

            // Catches axes added or removed since the last recalculation, including a new
            // collection installed by AxesChanged, which does not update m_iAxisCount.
            if (m_listAxesPolar != null && m_listAxesPolar.Count != m_iAxisCount)
            {
                bChanged |= OnAxisCountChanged();
            }

            return bChanged;
        }

        /// <summary>
        /// Sets AngleAxisStart in radians for each axis in list order. With auto placement, step is
        /// -2π/count and subtracting it adds 2π/count each time, so three axes get 0, about 2.094
        /// and about 4.189. Without auto placement step stays 0 and every axis starts at 0.
        /// </summary>
        private void CalculateAxisStartAngles()
        {
            double dCurrentAngle = 0;             // Angle radians
            double step = 0;

            if (m_bAxisAutoPlacement)
            {
                // The division only happens when auto placement is on; with an empty list the loop
                // below never runs, so the step is never used.
                step = -2 * Math.PI / m_listAxesPolar.Count;
            }

            foreach (AxisPolar axisPolar in m_listAxesPolar)
            {
                axisPolar.AngleAxisStart = dCurrentAngle;
                dCurrentAngle -= step;
            }
        }

        /// <summary>
        /// Only forwards the notification to the base class.
        /// </summary>
        internal override void ChildPropertyChanged(object relayer, object source, uint flags, string param)
        {
            base.ChildPropertyChanged(relayer, source, flags, param);
        }

        /// <summary>
        /// Returns the field rather than reading the property; both hold the same object while
        /// DataCursorChanged keeps them in sync.
        /// </summary>
        internal override DataCursor.DataCursor GetDataCursor()
        {
            return m_dataCursor;
        }

        /// <summary>
        /// Makes sure there is at least one axis. A null or empty list is replaced by a new
        /// collection holding one axis bound to this view; the count snapshot and start angles are
        /// then refreshed.
        /// </summary>
        private void CreateAxisPolar()
        {
            if (m_listAxesPolar == null || m_listAxesPolar.Count == 0)
            {
                m_listAxesPolar = new AxisPolarCollection();
                // Publishing through SetCurrentValue runs AxesChanged, which re-stores this same
                // collection and subscribes to it before the axis is added.
                SetCurrentValue(ViewPolar.AxesProperty, m_listAxesPolar);

                ElvaRo.WPF.BindableCharting.Axes.AxisPolar axisPolar = new AxisPolar(this);
                m_listAxesPolar.Add(axisPolar);
            }
            // Recording the count here keeps the next SetSubNodeOwners or UpdateViewItemCount from
            // treating this axis as a fresh change.
            m_iAxisCount = m_listAxesPolar.Count;
            CalculateAxisStartAngles();
        }

        /// <summary>
        /// Only forwards to the base implementation.
        /// </summary>
        public override void FreeMarkersDrawData(bool creatingDeviceOrDisposing = false)
        {
            base.FreeMarkersDrawData(creatingDeviceOrDisposing);
        }

        /// <summary>
        /// Returns true when the axis count changed or the base view reported a change. The chart's
        /// hint text is refreshed in every case when a chart is attached.
        /// </summary>
        internal override bool UpdateViewItemCount()
        {
            bool bChanged = false;

            if (m_listAxesPolar != null && m_iAxisCount != m_listAxesPolar.Count)
            {
                bChanged = true;
                // The return value of OnAxisCountChanged is not needed here, because the count
                // mismatch already set bChanged.
                OnAxisCountChanged();
            }

            if (base.UpdateViewItemCount())
            {
                bChanged = true;
            }

            if (m_chart != null)
            {
                m_chart.UpdateHintText();
            }
            return bChanged;
        }

        /// <summary>
        /// Reacts to added or removed axes. It refreshes hint text, frees axis and sector draw
        /// data, frees legend icons if the legend is visible, records the new count, recomputes
        /// start angles and re-lays out the view.
        /// </summary>
        private bool OnAxisCountChanged()
        {
            if (m_chart != null)
            {
                m_chart.UpdateHintText();
            }
            FreeAxesDrawData();

            if (m_legendBox != null && m_legendBox.m_bVisible)
            {
                FreeAllLegendBoxIconData();
            }

            // Compared before m_iAxisCount is overwritten, so this reports whether the count
            // really differed when the method was called.
            bool bChanged = (m_iAxisCount != m_listAxesPolar.Count);

            m_iAxisCount = m_listAxesPolar.Count;
            // Angles depend on the count, so they must be recomputed after the snapshot and before
            // the layout in HandleViewChanged.
            CalculateAxisStartAngles();
            HandleViewChanged();

            return bChanged;
        }

        /// <summary>
        /// Frees cached drawing of every axis and every sector; series, annotations and markers are
        /// left alone.
        /// </summary>
        internal override void FreeAxesDrawData()
        {
            if (m_listAxesPolar != null)
            {
                foreach (AxisPolar axisPolar in m_listAxesPolar)
                {
                    axisPolar.FreeDrawData();
                }
            }

            if (m_listSectors != null)
            {
                foreach (Sector sector in m_listSectors ?? Enumerable.Empty<Sector>())
                {
                    sector.FreeDrawData();
                }
            }
        }

        /// <summary>
        /// Frees cached drawing of everything bound to one axis: its annotations, polar series and
        /// sectors, matched by the m_axisPolar reference. The data cursor is freed too, using the
        /// view's current m_freeDrawDataReason. Used after one axis is rotated by the wheel.
        /// </summary>
        private void FreeDrawData(AxisPolar axis)
        {
            // Free annotations' draw data
            if (m_listAnnotations != null)
            {
                foreach (AnnotationPolar annotation in m_listAnnotations)
                {
                    // Reference comparison: only items holding this exact axis object are freed.
                    if (annotation.m_axisPolar == axis)
                    {
                        annotation.FreeDrawData(FreeDrawDataReason.None);
                    }
                }
            }

            // Free series' draw data
            List<RoundItemBase> allSeries = this.GetAllPolarSeries();
            if (allSeries != null)
            {
                foreach (RoundItemBase series in allSeries ?? Enumerable.Empty<RoundItemBase>())
                {
                    if (series.m_axisPolar == axis)
                    {
                        series.FreeDrawData(false);
                    }
                }
            }

            // Free sectors' draw data
            if (m_listSectors != null)
            {
                foreach (Sector sector in m_listSectors ?? Enumerable.Empty<Sector>())
                {
                    if (sector.m_axisPolar == axis)
                    {
                        sector.FreeDrawData();
                    }
                }
            }

            // The cursor is not tied to one axis, so it is always freed when present.
            if (m_dataCursor != null)
            {
                m_dataCursor.FreeDrawData(m_freeDrawDataReason);
            }
        }

        #region UserDevice Methods
        /// <summary>
        /// Mouse-down hit test for axes and polar series after the base view declines. Lists are
        /// walked from last to first and the first item whose handler accepts the press wins, so a
        /// later-added item beats an earlier one where they overlap.
        /// </summary>
        protected override bool DeviceButtonDownCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, bool front = true)
        {
            if (base.DeviceButtonDownCheck(type, eventArguments, bIsOutsideGraphArea, front))
            {
                return true;
            }

            switch (type)
            {
                case View2D.ObjectType.Axis:
                    for (int ListItemIndex = m_listAxesPolar.Count - 1; 0 <= ListItemIndex; --ListItemIndex)
                    {
                        AxisPolarBase axis = m_listAxesPolar[ListItemIndex];

                        if (axis.m_bVisible)
                        {
                            // Hidden axes, and visible ones whose diameter line and angular circle
                            // are both hidden, cannot take the press.
                            if (axis.m_bDiamAxisLineVisible || axis.m_bAngularAxisCircleVisible)
                                if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, axis)) return true;
                        }
                    }
                    break;

                case View2D.ObjectType.Series:

                    // Line series are tried before area series, so a line series wins over an area
                    // series at the same spot.
                    for (int ListItemIndex = m_listPolarLineSeries.Count - 1; 0 <= ListItemIndex; --ListItemIndex)
                    {
                        PointLineSeriesPolar item = m_listPolarLineSeries[ListItemIndex];
                        if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, item)) return true;

                    }

                    for (int ListItemIndex = m_listAreaSeriesPolar.Count - 1; 0 <= ListItemIndex; --ListItemIndex)
                    {
                        AreaSeriesPolar item = m_listAreaSeriesPolar[ListItemIndex];
                        if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, item)) return true;
                    }
                    break;
            }

            return false;
        }

        /// <summary>
        /// Mouse-up pass: unlike button-down, every axis and every series is given the event with
        /// no early exit, so each can end its own interaction. The ref flags are shared by all
        /// handlers and the base call.
        /// </summary>
        protected override void DeviceButtonUpCheck(View2D.ObjectType Type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit, bool Front = true)
        {
            base.DeviceButtonUpCheck(Type, eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, Front);

            switch (Type)
            {
                #region Axis
                case View2D.ObjectType.Axis:
                    if (0 < m_listAxesPolar.Count)
                    {
                        for (int ListItemIndex = m_listAxesPolar.Count - 1; 0 <= ListItemIndex; --ListItemIndex)
                        {
                            // Each axis gets the current drawing center before it handles the
                            // event, so its position tests use the present layout.
                            m_listAxesPolar[ListItemIndex].DrawCenter = DrawingCenter;
                            UserInteractiveObject uio = m_listAxesPolar[ListItemIndex];
                            HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, uio);
                        }
                    }
                    break;
                #endregion
                #region Series
                case View2D.ObjectType.Series:
                    if (0 < m_listPolarLineSeries.Count)
                    {
                        for (int ListItemIndex = m_listPolarLineSeries.Count - 1; 0 <= ListItemIndex; --ListItemIndex)
                        {
                            UserInteractiveObject uio = m_listPolarLineSeries[ListItemIndex];
                            HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, uio);
                        }
                    }

                    if (0 < m_listAreaSeriesPolar.Count)
                    {
                        for (int ListItemIndex = m_listAreaSeriesPolar.Count - 1; 0 <= ListItemIndex; --ListItemIndex)
                        {
                            UserInteractiveObject uio = m_listAreaSeriesPolar[ListItemIndex];
                            HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, uio);
                        }
                    }
                    break;
                #endregion
            }
        }

        /// <summary>
        /// Click hit test. Items are asked in reverse order to update their state, and the first
        /// one that leaves the idle state becomes m_mousedObject and ends the search.
        /// </summary>
        protected override bool DeviceButtonClickCheck(View2D.ObjectType Type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, bool Front = true)
        {
            if (base.DeviceButtonClickCheck(Type, eventArguments, eventType, bIsOutsideGraphArea, Front)) return true;

            switch (Type)
            {
                #region Axis
                case View2D.ObjectType.Axis:
                    int AxesCount = m_listAxesPolar.Count;
                    if (0 < AxesCount)
                    {
                        for (int ListItemIndex = AxesCount - 1; 0 <= ListItemIndex; --ListItemIndex)
                        {
                            AxisPolarBase item = m_listAxesPolar[ListItemIndex];
                            item.DrawCenter = DrawingCenter;
                            item.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bIsOutsideGraphArea, false);
                            // An axis must both have left the idle state and have a mouse-over
                            // state other than Free. UserDeviceCheckStarting resets that state to
                            // Free before each check.
                            if (item.m_interactionState != UserInteractiveObject.InteractionState.Idle
                            && item.m_mouseOverState != AxisRoundBase.MouseOverState.Free)
                            {
                                m_mousedObject.Item = item;
                                return true;
                            }
                        }
                    }
                    break;
                #endregion
                #region Series
                // Series only need to leave the idle state; line series are checked before area
                // series.
                case View2D.ObjectType.Series:
                    int LineSeriesCount = m_listPolarLineSeries.Count;
                    if (0 < LineSeriesCount)
                    {
                        for (int ListItemIndex = LineSeriesCount - 1; 0 <= ListItemIndex; --ListItemIndex)
                        {
                            PointLineSeriesPolar item = m_listPolarLineSeries[ListItemIndex];
                            item.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bIsOutsideGraphArea, false);
                            if (item.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                            {
                                m_mousedObject.Item = item;
                                return true;
                            }
                        }
                    }
                    int AreaSeriesCount = m_listAreaSeriesPolar.Count;
                    if (0 < AreaSeriesCount)
                    {
                        for (int ListItemIndex = AreaSeriesCount - 1; 0 <= ListItemIndex; --ListItemIndex)
                        {
                            AreaSeriesPolar item = m_listAreaSeriesPolar[ListItemIndex];
                            item.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bIsOutsideGraphArea, false);
                            if (item.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                            {
                                m_mousedObject.Item = item;
                                return true;
                            }
                        }
                    }
                    break;
                #endregion
            }
            return false;
        }

        /// <summary>
        /// Clears every axis's mouse-over state before a round of device checks, so no state from
        /// the previous round reaches the click test.
        /// </summary>
        protected override void UserDeviceCheckStarting()
        {
            foreach (AxisPolar axis in m_listAxesPolar)
            {
                axis.m_mouseOverState = AxisRoundBase.MouseOverState.Free;
            }
        }

        /// <summary>
        /// Mouse-move dispatch to axes and series after the base view declines, in reverse list
        /// order.
        /// </summary>
        protected override bool HandleDeviceMoved(View2D.ObjectType Type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool Front = true)
        {
            if (base.HandleDeviceMoved(Type, eventArguments, bIsOutsideGraphArea, mibHandled, Front))
            {
                return true;
            }

            switch (Type)
            {
                case View2D.ObjectType.Axis:
                    for (int nIndex = m_listAxesPolar.Count - 1; 0 <= nIndex; --nIndex)
                    {
                        AxisPolarBase item = m_listAxesPolar[nIndex];
                        item.DrawCenter = DrawingCenter;
                        // The item already handling the gesture is skipped so it is not sent the
                        // same move twice.
                        if (item != mibHandled && HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, item)) return true;
                    }

                    break;

                case View2D.ObjectType.Series:
                    for (int ListItemIndex = m_listPolarLineSeries.Count - 1; 0 <= ListItemIndex; --ListItemIndex)
                    {
                        SeriesBasePolar item = m_listPolarLineSeries[ListItemIndex];
                        if (item != mibHandled && HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, item)) return true;
                    }

                    for (int ListItemIndex = m_listAreaSeriesPolar.Count - 1; 0 <= ListItemIndex; --ListItemIndex)
                    {
                        SeriesBasePolar item = m_listAreaSeriesPolar[ListItemIndex];
                        if (item != mibHandled
                        && HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, item)) return true;
                    }
                    break;
            }

            return false;
        }

        /// <summary>
        /// Wheel handling for polar axes. Rotation applies over an axis circumference, and pan or
        /// zoom over an axis line. Any hit frees draw data and returns true; otherwise the base
        /// view handles the wheel. Without an owner, nothing happens and false is returned.
        /// </summary>
        public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
        {
            if (m_owner == null)
            {
                return false;
            }
            // All axis wheel work, rotation included, is gated on the wheel action not being None.
            if (m_zoomPanOptions.m_axisMouseWheelAction != AxisWheelAction.None)
            {
                bool bAxisWasCaptured = false;
                bool bAngleOriginChanged = false;
                bool bAxisRotate = (m_zoomPanOptions.m_axisRotateAction == PolarAxisRotateAction.Rotate);
                bool bAxisPan = (m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.Pan);
                bool bAxisZoom = (m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.Zoom);
                // The wheel position is converted to integer pixels for the overlap tests on each
                // axis.
                PointInt mousePoint = new Double2(eventArguments.Position.X, eventArguments.Position.Y).ToPointInt(RoundingType.Direct);
                int x = mousePoint.X;
                int y = mousePoint.Y;
                // A positive delta counts as scrolling up; zero or negative counts as down.
                bool bScroll = 0 < eventArguments.Delta;
                foreach (AxisPolar axis in m_listAxesPolar)
                {
                    // In Rotate mode the axis under the pointer turns here. In RotateAll mode this
                    // only records the hit, and the turning happens after the loop.
                    if (m_zoomPanOptions.m_axisRotateAction != PolarAxisRotateAction.None
                        && axis.PositionOverlapCircumference(x, y))
                    {
                        if (bAxisRotate)
                        {
                            // Turns the origin by one degree. Scrolling up on a normal axis gives
                            // true XOR false, so +1; scrolling up on a reversed axis gives -1;
                            // scrolling down reverses both.
                            axis.m_dAngleOriginUI += ((bScroll ^ axis.m_bReversed) ? 1 : -1);
                            // The degree value is kept for the property and UI, and the radian
                            // copy is derived from it after every change.
                            axis.m_dAngleOrigin = MathRoutines.DegreesAsRadians(axis.m_dAngleOriginUI);
                            axis.UpdateAngleAxisDrawn();
                            axis.SetCurrentValue(AxisPolarBase.AngleOriginProperty, axis.m_dAngleOriginUI);
                            axis.m_bRefreshDraw = true;

                            // Frees only what depends on this axis; the other axes keep their
                            // cached drawing.
                            FreeDrawData(axis);
                        }
                        // Set for RotateAll too, and never cleared inside the loop, so after one
                        // axis takes a rotation no later axis is panned or zoomed.
                        bAngleOriginChanged = true;
                    }

                    // Pan or zoom only when no rotation has happened yet and the pointer is over
                    // this axis line. In PanAll or ZoomAll mode neither branch below runs; the hit
                    // is only recorded.
                    if (!bAngleOriginChanged && m_zoomPanOptions.m_axisMouseWheelAction != AxisWheelAction.None
                        && axis.PositionOverlapAxis(x, y))
                    {
                        if (bAxisPan)
                        {
                            WheelPanOnAxis(bScroll, axis);
                        }
                        else if (bAxisZoom)
                        {
                            WheelZoomOnAxis(bScroll, axis, x, y);
                        }
                        bAxisWasCaptured = true;
                    }
                }

                // RotateAll turns every axis by one degree, each in its own direction, then frees
                // all axis and series drawing.
                if (bAngleOriginChanged && m_zoomPanOptions.m_axisRotateAction == PolarAxisRotateAction.RotateAll)
                {
                    foreach (AxisPolar axis in m_listAxesPolar)
                    {
                        // Same step as the single-axis rotation; the earlier loop did not turn any
                        // axis, because bAxisRotate is false in this mode.
                        axis.m_dAngleOriginUI += ((bScroll ^ axis.m_bReversed) ? 1 : -1);
                        axis.m_dAngleOrigin = MathRoutines.DegreesAsRadians(axis.m_dAngleOriginUI);
                        axis.UpdateAngleAxisDrawn();
                        axis.SetCurrentValue(AxisPolarBase.AngleOriginProperty, axis.m_dAngleOriginUI);
                        axis.m_bRefreshDraw = true;
                    }
                    FreeAxesDrawData();
                    FreeAllSeriesDrawData();
                    return true;
                }
                // PanAll and ZoomAll apply the wheel to every axis once any axis line was hit,
                // using the same pointer position for zoom.
                if (!bAngleOriginChanged && bAxisWasCaptured)
                {
                    if (m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.PanAll)
                    {
                        foreach (AxisPolar axis in m_listAxesPolar)
                        {
                            WheelPanOnAxis(bScroll, axis);
                        }
                        FreeAxesDrawData();
                        FreeAllSeriesDrawData();
                        return true;
                    }
                    else if (m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.ZoomAll)
                    {
                        foreach (AxisPolar axis in m_listAxesPolar)
                        {
                            WheelZoomOnAxis(bScroll, axis, x, y);
                        }
                        FreeAxesDrawData();
                        FreeAllSeriesDrawData();
                        return true;
                    }
                }
                // Single-axis pan, zoom or rotate is already done; everything is freed and the
                // event is consumed.
                if (bAxisWasCaptured || bAngleOriginChanged)
                {
                    FreeAxesDrawData();
                    FreeAllSeriesDrawData();
                    return true;
                }
            }
            // Reached when the wheel action is None or no axis was hit.
            return base.WheelScrolled(eventArguments, chart);
        }
        #endregion

        /// <summary>
        /// Frees the cursor's cached drawing when a cursor exists.
        /// </summary>
        internal override void FreeDataCursorDrawData(bool engineChanged)
        {
            if (m_dataCursor != null)
            {
                // engineChanged true maps to FreeDrawDataReason value 1, false to value 0.
                m_dataCursor.FreeDrawData((FreeDrawDataReason)(engineChanged ? 1 : 0));
            }
        }

        /// <summary>
        /// Adds polar event markers to the base class's series freeing, passing the same engine
        /// flag.
        /// </summary>
        internal override void FreeAllSeriesDrawData(bool engineChanged = false)
        {
            base.FreeAllSeriesDrawData(engineChanged);

            if (m_listEventMarkers != null)
            {
                foreach (PolarEventMarker polarEventMarker in m_listEventMarkers ?? Enumerable.Empty<PolarEventMarker>())
                {
                    polarEventMarker.FreeDrawData(engineChanged);
                }
            }
        }

        /// <summary>
        /// The view radius follows the first axis only; with no axes it is 0.
        /// </summary>
        protected override double CalcRadius(double zoomFactor)
        {
            if (m_listAxesPolar.Count <= 0)
            {
                return 0;
            }
            return CalcRadius(zoomFactor, m_listAxesPolar[0]);
        }

        /// <summary>
        /// Lays out axis rings from the zoomed natural diameter. Each axis gets the drawing center
        /// and a grid diameter; unless it opts to reuse the previous diameter, the diameter shrinks
        /// by the previous axis's label increment. It then stores radius values, marks sectors
        /// dirty, runs the base layout, re-centres the axes if the center moved and refreshes
        /// series point caches.
        /// </summary>
        protected override void HandleViewChanged()
        {
            if (m_listAxesPolar != null)
            {
                PointFloat pfPlotAreaCenter = this.DrawingCenter.ToChartType();
                // Example: natural diameter 400 px at zoom scale 1.5 gives 600 px; this value
                // shrinks as axes are stepped inward.
                double diameter = m_fDiameterNaturalPx * m_dZoomScale;
                // The unshrunk diameter, kept as the outer diameter while diameter shrinks.
                double dInitialDrawDiameter = m_fDiameterNaturalPx * m_dZoomScale;

                m_dOuterDiameter = dInitialDrawDiameter;

                var chart = m_chart;
                // Without a chart or its rendering data, layout stops here; base.HandleViewChanged
                // and the series refresh below are skipped.
                if (chart == null || chart.m_rd == null) { return; }

                double dUseDia = 0.0;

                bool bFirst = true;

                double dPrevAxisDrawInc = 0.0;
                {
                    foreach (AxisPolar axis in m_listAxesPolar ?? Enumerable.Empty<AxisPolar>())
                    {
                        // The center is set before the diameter calls, so each axis works with the
                        // current drawing center.
                        axis.DrawCenter = pfPlotAreaCenter.ToRenderingType();

                        // Shrinking is cumulative. With increments of 40 and 30 px, the second
                        // axis starts at 560 and the third at 530. An axis with
                        // UsePreviousAxisDiameter keeps the diameter of the axis before it.
                        if (!axis.UsePreviousAxisDiameter) diameter -= dPrevAxisDrawInc;

                        // The axis reduces the ring diameter to the part inside its outermost grid
                        // line.
                        dUseDia = axis.GetDiameterInsideOutmostGridLine(diameter);

                        axis.m_dGridDiameterMax = dUseDia;
                        // Only the first axis, the outermost, sets the content diameter.
                        if (bFirst)
                        {
                            m_dContentDiameter = axis.m_dGridDiameterMax;
                            bFirst = false;
                        }

                        axis.m_bIsAxisDrawDataDirty = true;

                        // The height of a fixed sample string in the axis label font sets how much
                        // room this axis's labels take, and so how much the next axis shrinks.
                        RectangleRD sz = chart.m_measureString.Invoke("M555", axis.m_labelsFont);
                        axis.UpdateDiameterInc(sz.Height);
                        dPrevAxisDrawInc = axis.m_dDiameterInc;

                        axis.m_bIsAxisDrawDataDirty = true;
                        axis.m_bIsGridDrawDataDirty = true;
                    }
                }

                // Radius of the first axis's grid circle, as float.
                m_fRadius = (float)(m_dContentDiameter / 2);

                // Squared outer radius for distance tests: a 600 px outer diameter gives 300² =
                // 90000.
                m_dOuterRadSq = Math.Pow(m_dOuterDiameter / 2, 2);

                if (m_listSectors != null)
                {
                    foreach (Sector sector in m_listSectors ?? Enumerable.Empty<Sector>())
                    {
                        sector.m_bIsDrawDataDirty = true;
                    }
                }
            }
            // The center is captured before the base layout so a move caused by it can be
            // detected.
            PointFloat center = DrawingCenter.ToChartType();

            base.HandleViewChanged();

            // Axes got the old center in the loop above; this corrects them if the base layout
            // moved it.
            if (center != DrawingCenter.ToChartType() && m_listAxesPolar != null)
            {
                foreach (AxisPolar axisPolar in m_listAxesPolar)
                {
                    axisPolar.DrawCenter = DrawingCenter;
                }
            }

            // Series cache points in screen terms, so they are recomputed after every layout
            // change.
            if (m_listPolarLineSeries != null)
            {
                foreach (PointLineSeriesPolar series in m_listPolarLineSeries)
                {
                    series.UpdatePrecalculatedPoints();
                }
            }
            if (m_listAreaSeriesPolar != null)
            {
                foreach (AreaSeriesPolar series in m_listAreaSeriesPolar)
                {
                    series.UpdatePrecalculatedPoints();
                }
            }
        }
        #region Methods
        /// <summary>
        /// Gets zoom corner values (left top and right bottom) of the view in user defined axis scale.
        /// </summary>
        /// <param name="AxisIndex">
        /// Index of the axis whose scale to use.
        /// </param>
        /// <param name="leftTopCorner">
        /// Values of the left top corner of the view.
        /// </param>
        /// <param name="rightBottomCorner">
        /// Values of the right bottom corner of the view.
        /// </param>
        public void GetViewCornerValues(int AxisIndex, out PointPolar leftTopCorner, out PointPolar rightBottomCorner)
        {
            // A null axis list throws a plain Exception; an index past the end throws
            // ArgumentException.
            if (m_listAxesPolar == null) { throw new Exception("No axes available."); }
            if (AxisIndex > m_listAxesPolar.Count - 1) { throw new ArgumentException("Axis index out of range."); }

            AxisPolar axis = m_listAxesPolar[AxisIndex];

            // The view's top-left pixel and the pixel at ViewSize are converted into values on the
            // chosen axis.
            leftTopCorner = axis.CoordToValue(new PointFloat(0, 0));
            rightBottomCorner = axis.CoordToValue(new PointFloat(this.ViewSize));
        }

        /// <summary>
        /// Gets zoom corner values (left top, right top, right bottom, left bottom) of the view in user defined axis scale.
        /// </summary>
        /// <param name="AxisIndex">
        /// Index of the axis whose scale to use.
        /// </param>
        /// <param name="leftTopCorner">
        /// Values of the left top corner of the view.
        /// </param>
        /// <param name="rightTopCorner">
        /// Values of the right top corner of the view.
        /// </param>
        /// <param name="rightBottomCorner">
        /// Values of the right bottom corner of the view.
        /// </param>
        /// <param name="leftBottomCorner">
        /// Values of the left bottom corner of the view.
        /// </param>
        public void GetViewCornerValues(int AxisIndex,
        out PointPolar leftTopCorner,
        out PointPolar rightTopCorner,
        out PointPolar rightBottomCorner,
        out PointPolar leftBottomCorner)
        {
            // Same checks as the two-corner overload.
            if (m_listAxesPolar == null) { throw new Exception("No axes available."); }
            if (AxisIndex > m_listAxesPolar.Count - 1) { throw new ArgumentException("Axis index out of range."); }

            AxisPolar axis = m_listAxesPolar[AxisIndex];

            // The view size is converted once and reused for the right and bottom edges.
            PointFloat pfView = this.ViewSize.ToChart();

            leftTopCorner = axis.CoordToValue(new PointFloat(0, 0));
            rightTopCorner = axis.CoordToValue(new PointFloat(pfView.X, 0));
            rightBottomCorner = axis.CoordToValue(pfView);
            leftBottomCorner = axis.CoordToValue(new PointFloat(0, pfView.Y));
        }

        /// <summary>
        /// Displays a zoom rectangle based on two corner points.
        /// </summary>
        /// <param name="Corner1">
        /// First point determining visible zoom area.
        /// </param>
        /// <param name="Corner2">
        /// Second point determining visible zoom area.
        /// </param>
        /// <param name="AxisIndex">
        /// Index of the axis whose scale to use.
        /// </param>
        public void Zoom(PointPolar Corner1, PointPolar Corner2, int AxisIndex = 0)
        {
            // Zooms so that two value-space corners on one axis fill the view. The aspect ratio is
            // corrected before zooming.
            if (m_listAxesPolar == null)
            {
                throw new Exception("No axes available.");
            }
            if (AxisIndex > m_listAxesPolar.Count - 1)
            {
                throw new ArgumentException("Axis index out of range.");
            }

            AxisPolar axis = m_listAxesPolar[AxisIndex];

            // Both corners are converted to pixel coordinates on the chosen axis before the
            // rectangle is built.
            PointFloat pfCoord1 = axis.ValueToCoord(Corner1);
            PointFloat pfCoord2 = axis.ValueToCoord(Corner2);

            // Width and height are signed differences. Corners at (100,50) and (300,250) give a
            // 200×200 rectangle; swapping the corners gives -200×-200.
            RectangleXYF rectCoord = new RectangleXYF(
            pfCoord1.X, pfCoord1.Y,
            pfCoord2.X - pfCoord1.X, pfCoord2.Y - pfCoord1.Y);

            // The rectangle is adjusted in place to the view's aspect ratio before it is applied.
            this.FixAspectRatio(ref rectCoord, true);

            this.ZoomToCoordRect(rectCoord);
        }
        #endregion

        /// <summary>
        /// Installs a new zoom center. If SetZoomCenter rejects it, the new object takes the
        /// current center's values, so the effective center stays the same. Either way the new
        /// object replaces the old one, is given this view as owner, and the old one is disposed.
        /// </summary>
        private void SetPolarZoomCenter(PointUnitCircle zoomCenter)
        {
            if (m_pucZoomCenter != zoomCenter)
            {
                if (!SetZoomCenter(zoomCenter))
                {
                    zoomCenter.SetValues(m_pucZoomCenter);
                }
                // The old object is kept until after the swap so it can be disposed once it is no
                // longer referenced.
                PointUnitCircle pucOld = m_pucZoomCenter;
                m_pucZoomCenter = zoomCenter;
                m_pucZoomCenter.SetSubNodeOwners(this);
                pucOld.Dispose();
            }
        }

        /// <summary>
        /// Disposes bitmap-fill textures on annotations, sectors and series titles, and symbol
        /// textures on event markers, then lets the base class release its own.
        /// </summary>
        internal override void FreeAllBitmapFillTextures()
        {
            if (m_listAnnotations != null)
            {
                foreach (AnnotationPolar ann in m_listAnnotations ?? Enumerable.Empty<AnnotationPolar>())
                {
                    if (ann.m_fill != null && ann.m_fill.m_bitmapFill != null)
                    {
                        ann.m_fill.m_bitmapFill.DisposeTexture();
                    }
                }
            }
            if (m_listEventMarkers != null)
            {
                foreach (PolarEventMarker polarEventMarker in m_listEventMarkers ?? Enumerable.Empty<PolarEventMarker>())
                {
                    if (polarEventMarker.m_symbol != null)
                    {
                        polarEventMarker.m_symbol.DisposeTextures();
                    }
                }
            }
            if (m_listSectors != null)
            {
                foreach (Sector sector in m_listSectors ?? Enumerable.Empty<Sector>())
                {
                    if (sector.m_fill != null && sector.m_fill.m_bitmapFill != null)
                    {
                        sector.m_fill.m_bitmapFill.DisposeTexture();
                    }
                }
            }
            if (m_listAreaSeriesPolar != null)
            {
                foreach (AreaSeriesPolar areaSeries in m_listAreaSeriesPolar ?? Enumerable.Empty<AreaSeriesPolar>())
                {
                    if (areaSeries.m_title != null && areaSeries.m_title.m_fill != null && areaSeries.m_title.m_fill.m_bitmapFill != null)
                    {
                        areaSeries.m_title.m_fill.m_bitmapFill.DisposeTexture();
                    }
                }
            }
            if (m_listPolarLineSeries != null)
            {
                foreach (PointLineSeriesPolar lineSeries in m_listPolarLineSeries ?? Enumerable.Empty<PointLineSeriesPolar>())
                {
                    if (lineSeries.m_title != null && lineSeries.m_title.m_fill != null && lineSeries.m_title.m_fill.m_bitmapFill != null)
                    {
                        lineSeries.m_title.m_fill.m_bitmapFill.DisposeTexture();
                    }
                }
            }

            // Runs last, after the polar-specific textures are released.
            base.FreeAllBitmapFillTextures();
        }

        /// <summary>
        /// Only forwards to the base implementation.
        /// </summary>
        protected override void HandleMarginsChanged()
        {
            base.HandleMarginsChanged();
        }

        #region Rendering Specs
        /// <summary>
        /// Builds the polar legend box layout. It first decides whether a palette scale is drawn
        /// and finds the tallest shown title. It then sizes title, unit and scale boxes or plain
        /// title rows, counts items, derives column width, row height and row/column counts for the
        /// layout mode, and finally lets LegendBoxLayoutCalculator place the box. Returns null
        /// without a LightningChart owner.
        /// </summary>
        internal LegendBoxPolarRenderingSpecs CalculateLegendBoxRenderingSpecs(float dpiCoeff, LightningChart.delegateMeasureString measureString)
        {
            var chart = m_owner as LightningChart;
            if (chart == null)
            {
                return null;
            }
            LegendBoxPolar lbPolar = m_legendBox as LegendBoxPolar;
            List<RoundItemBase> allPolarSeries = this.GetAllPolarSeries();
            int iTitleRowHeight = 0;
            bool bDrawPaletteScale = false;
            bool bHasOnlyPaletteSeries = false;

            // 1. Determine onlypalette, drawpaletteScale. Calc series' match(es) max. height, max. width, max unit width
            if (allPolarSeries != null)
            {
                // A palette scale is needed if any line series uses a palette with steps and a
                // color style other than LineStyle, or if any intensity grid series exists.
                foreach (RoundItemBase series in allPolarSeries ?? Enumerable.Empty<RoundItemBase>())
                {
                    if (series is ElvaRo.WPF.BindableCharting.SeriesPolar.PointLineSeriesPolar)
                    {
                        ElvaRo.WPF.BindableCharting.SeriesPolar.PointLineSeriesPolar pointLineSeriesPolar = series as ElvaRo.WPF.BindableCharting.SeriesPolar.PointLineSeriesPolar;
                        if (pointLineSeriesPolar.m_palette != null
                        && pointLineSeriesPolar.m_ColorStyle != PolarColorStyle.LineStyle
                        && pointLineSeriesPolar.m_palette.Steps.Count > 0)
                        {
                            bDrawPaletteScale = true;
                        }
                        else
                        {
                            bHasOnlyPaletteSeries = false;
                        }
                    }
                    else if (series is IntensityGridSeriesPolar)
                    {
                        bDrawPaletteScale = true;
                    }
                    else
                    {
                        bHasOnlyPaletteSeries = false;
                    }

                    // The tallest title among series shown in the legend sets iTitleRowHeight;
                    // hidden series do not count.
                    if (series.m_bShowInLegendBox)
                    {
                        int titleRowHeight = LegendBoxRenderingSpecsBase.TextHeight(lbPolar.m_fontSeriesTitle, measureString, series.m_title.m_strTitleText);
                        if (iTitleRowHeight < titleRowHeight)
                        {
                            iTitleRowHeight = titleRowHeight;
                        }
                    }
                }
            }

            // The specs object starts from the legend settings and that title height; later steps
            // only raise or override its fields.
            LegendBoxPolarRenderingSpecs lbPolarSpecs = new LegendBoxPolarRenderingSpecs(lbPolar, measureString, dpiCoeff, iTitleRowHeight);
            lbPolarSpecs.bDrawPaletteScale = bDrawPaletteScale;
            lbPolarSpecs.bHasOnlyPaletteSeries = bHasOnlyPaletteSeries;

            // An invisible scale turns scale drawing off even when palette series exist.
            if (lbPolar.m_scale != null)
            {
                if (!lbPolar.m_scale.m_bVisible)
                {
                    lbPolarSpecs.bDrawPaletteScale = false;
                }
            }
            // 2. Calculate LB width, Title and scale boxes' min. widths
            #region SerieTypeCategory
            if (lbPolarSpecs.bDrawPaletteScale)
            {
                int maxUseTitleWidth = 0;
                int maxUseTitleHeight = 0;
                int maxUseUnitWidth = 0;
                int maxUseUnitHeight = 0;
                int maxUseValueWidth = 0;
                int maxUseValueHeight = 0;
                // The scale border is counted on both sides: a border width of 2 gives 4.
                int borderwidths = lbPolar.m_scale.m_iScaleBorderWidth * 2;
                bool bAnyVisibleScaleLabels = false;

                // Only shown line and intensity series take part in the box sizing; every other
                // series type is skipped.
                foreach (object series in allPolarSeries)
                {
                    ValueRangePalette palette = null;
                    BorderedFilledTitle serieTitle = null;
                    string sSerieUnits = "";

                    if (series is ElvaRo.WPF.BindableCharting.SeriesPolar.PointLineSeriesPolar)
                    {
                        ElvaRo.WPF.BindableCharting.SeriesPolar.PointLineSeriesPolar lineSeries = series as ElvaRo.WPF.BindableCharting.SeriesPolar.PointLineSeriesPolar;
                        if (lineSeries.m_bShowInLegendBox == false)
                        {
                            continue;
                        }
                        palette = lineSeries.m_palette;
                        serieTitle = lineSeries.m_title;
                        sSerieUnits = lineSeries.m_strUnitsText;
                    }
                    else if (series is IntensityGridSeriesPolar)
                    {
                        IntensityGridSeriesPolar intensitySeries = series as IntensityGridSeriesPolar;
                        if (intensitySeries.m_bShowInLegendBox == false)
                        {
                            continue;
                        }
                        palette = intensitySeries.m_palette;
                        serieTitle = intensitySeries.m_title;
                        sSerieUnits = intensitySeries.m_strUnitsText;
                    }
                    else
                    {
                        continue;
                    }

                    // Grows the title, unit and value box sizes and the series width, height and
                    // row count through ref parameters, one series at a time. The literal 4 is
                    // passed here and in the later width calls.
                    LegendBoxLayoutCalculator.CalculateLegendBoxItemSizesForIntensityAndPersistence(lbPolar, lbPolar.m_scale,
                    lbPolarSpecs.bHasOnlyPaletteSeries, lbPolar.m_layout,
                    4,
                    lbPolarSpecs.fontSeriesTitle, lbPolarSpecs.fontUnitsText, lbPolarSpecs.fontValueText,
                    borderwidths, series, palette, serieTitle, sSerieUnits,
                    measureString, ref lbPolarSpecs.iTitleBoxMinWidth, ref lbPolarSpecs.iTitleBoxMinHeight,
                    ref lbPolarSpecs.iUnitBoxMinWidth, ref lbPolarSpecs.iUnitBoxMinHeight,
                    ref maxUseTitleWidth, ref maxUseTitleHeight, ref maxUseUnitWidth, ref maxUseUnitHeight,
                    ref maxUseValueWidth, ref maxUseValueHeight,
                    ref lbPolarSpecs.fSeriesLBWidth, ref lbPolarSpecs.iSeriesLBHeight,
                    ref lbPolarSpecs.iTitleRowMaxCount);
                    // Overwritten on every pass, so the last qualifying series' palette decides
                    // whether scale labels are visible.
                    bAnyVisibleScaleLabels = LegendBoxLayoutCalculator.VisibleLabelsOnPalette(palette);
                }
                LegendBoxLayoutCalculator.CalculateLegendBoxOffsetForTitleScaleAndLabels(lbPolar, lbPolar.m_scale,
                lbPolarSpecs.iTitleBoxMinWidth, lbPolarSpecs.iTitleBoxMinHeight, lbPolarSpecs.iUnitBoxMinWidth, lbPolarSpecs.iUnitBoxMinHeight,
                maxUseTitleWidth, maxUseTitleHeight, maxUseUnitWidth, maxUseUnitHeight,
                maxUseValueWidth, maxUseValueHeight,
                lbPolarSpecs.fSeriesLBWidth, lbPolarSpecs.iSeriesLBHeight,
                bAnyVisibleScaleLabels,
                lbPolarSpecs.fontUnitsText, borderwidths, measureString,
                ref lbPolarSpecs.pointTitleStartOffset, ref lbPolarSpecs.pointScaleBoxStartOffset, ref lbPolarSpecs.pointUnitTextStartOffset);
            }
            else
            {
                // Without a scale, only line-series titles set the height, one row per text line.
                foreach (PointLineSeriesPolar serie in m_listPolarLineSeries)
                {
                    if (serie.m_title != null)
                    {
                        string title = serie.m_title.m_strTitleText;
                        if (!System.String.IsNullOrEmpty(title))
                        {
                            // Multi-line titles count each line. For "A\nB" the line count is 2.
                            string[] parts = title.Split('\n');
                            if (lbPolarSpecs.iTitleRowMaxCount < parts.Length)
                            {
                                lbPolarSpecs.iTitleRowMaxCount = parts.Length;
                            }
                            for (int i = 0; i < parts.Length; i++)
                            {
                                // Each line's measured height plus 5 is taken as a candidate, and
                                // the largest is kept.
                                lbPolarSpecs.iSeriesLBHeight = (int)Math.Max(lbPolarSpecs.iSeriesLBHeight, 5 + measureString.Invoke(parts[i], lbPolarSpecs.fontSeriesTitle).Height);
                            }
                        }
                    }
                }
                // Example: lines measuring 14 px give 19 per line, and a title with two lines
                // gives 38. This step is skipped on the scale path.
                lbPolarSpecs.iSeriesLBHeight *= lbPolarSpecs.iTitleRowMaxCount;
            }
            #endregion
            // The row height is the largest of its current value, the title height plus 8, 5 plus
            // twice the bounds, and the series height. A 16 px title and bounds of 3 give max(24,
            // 11) = 24, unless the series height is larger.
            lbPolarSpecs.iRowH = Math.Max(lbPolarSpecs.iRowH, iTitleRowHeight + 8);
            lbPolarSpecs.iRowH = Math.Max(lbPolarSpecs.iRowH, (5 + lbPolarSpecs.iBounds * 2));
            lbPolarSpecs.iRowH = Math.Max(lbPolarSpecs.iRowH, lbPolarSpecs.iSeriesLBHeight);
            // Recomputed from scratch: true unless some series is neither a palette line series
            // nor an intensity grid series. The first such series clears it and stops the loop;
            // with no series it stays true. The box sizing above ran with the earlier value.
            lbPolarSpecs.bHasOnlyPaletteSeries = true;
            if (allPolarSeries != null)
            {
                foreach (RoundItemBase series in allPolarSeries ?? Enumerable.Empty<RoundItemBase>())
                {
                    if (series is ElvaRo.WPF.BindableCharting.SeriesPolar.PointLineSeriesPolar)
                    {
                        ElvaRo.WPF.BindableCharting.SeriesPolar.PointLineSeriesPolar pointLineSeriesPolar = series as ElvaRo.WPF.BindableCharting.SeriesPolar.PointLineSeriesPolar;
                        if (pointLineSeriesPolar.m_palette != null
                        && pointLineSeriesPolar.m_ColorStyle != PolarColorStyle.LineStyle
                        && pointLineSeriesPolar.m_palette.Steps.Count > 0)
                        {
                            continue;
                        }
                        else
                        {
                            lbPolarSpecs.bHasOnlyPaletteSeries = false;
                            break;
                        }
                    }
                    else if (series is IntensityGridSeriesPolar)
                    {
                        continue;
                    }
                    else
                    {
                        lbPolarSpecs.bHasOnlyPaletteSeries = false;
                        break;
                    }
                }
            }

            // Update rendering specs
            string title1 = "";

            // numItems counts legend entries: category headers first, then series and sectors in
            // horizontal layouts.
            int numItems = 0;
            // 4a. Calculate lb.Width
            if (lbPolar.m_enumCategorization == ElvaRo.WPF.BindableCharting.PolarLegendBoxCategorization.SeriesType)
            {
                if (m_listAreaSeriesPolar != null)
                {
                    foreach (AreaSeriesPolar areaSeriesPolar in m_listAreaSeriesPolar ?? Enumerable.Empty<AreaSeriesPolar>())
                    {
                        if (areaSeriesPolar.m_bShowInLegendBox)
                        {
                            // Each category title is measured once if at least one member of that
                            // kind is shown; the break stops after the first shown member.
                            UpdateCategoryWidthMax(measureString, lbPolar.m_strAreaSeriesCategoryTitle, lbPolarSpecs, ref lbPolarSpecs.bShowAreaSeriesCategory, ref numItems);
                            break;
                        }
                    }
                }

                if (m_listPolarLineSeries != null)
                {
                    foreach (PointLineSeriesPolar linesSeriesPolar in m_listPolarLineSeries ?? Enumerable.Empty<PointLineSeriesPolar>())
                    {
                        if (linesSeriesPolar.m_bShowInLegendBox)
                        {
                            UpdateCategoryWidthMax(measureString, lbPolar.m_strLineSeriesCategoryTitle, lbPolarSpecs, ref lbPolarSpecs.bShowLineSeriesCategory, ref numItems);
                            break;
                        }
                    }
                }

                if (m_listSectors != null)
                {
                    foreach (Sector sector in m_listSectors ?? Enumerable.Empty<Sector>())
                    {
                        if (sector.m_bShowInLegendBox)
                        {
                            UpdateCategoryWidthMax(measureString, lbPolar.m_strSectorsCategoryTitle, lbPolarSpecs, ref lbPolarSpecs.bShowSectorsCategory, ref numItems);
                            break;
                        }
                    }
                }

                if (m_listIntensityGridSeries != null)
                {
                    foreach (IntensityGridSeriesPolar intensityGridSeries in m_listIntensityGridSeries ?? Enumerable.Empty<IntensityGridSeriesPolar>())
                    {
                        if (intensityGridSeries.m_bShowInLegendBox)
                        {
                            UpdateCategoryWidthMax(measureString, lbPolar.m_strIntensitySeriesCategoryTitle, lbPolarSpecs, ref lbPolarSpecs.bShowIntensitySeriesCategory, ref numItems);
                            break;
                        }
                    }
                }
            }
            else if (lbPolar.m_enumCategorization == ElvaRo.WPF.BindableCharting.PolarLegendBoxCategorization.Axes)
            {
                // Axis categorization adds one item per axis, and the widest axis title in the
                // category font sets the category width.
                numItems += m_listAxesPolar != null ? m_listAxesPolar.Count : 0;
                if (m_listAxesPolar != null)
                {
                    foreach (AxisPolar axis in m_listAxesPolar ?? Enumerable.Empty<AxisPolar>())
                    {
                        RectangleRD szTitle = measureString.Invoke(axis.m_title.m_strTitleText, lbPolarSpecs.fontCategory);

                        if (szTitle.Width > lbPolarSpecs.iCategoryWidthMax)
                        {
                            lbPolarSpecs.iCategoryWidthMax = (int)szTitle.Width;
                        }
                    }
                }
            }

            // Horizontal layouts place items side by side: one column per item on a single row,
            // unless row spanning is needed.
            if (lbPolar.m_layout == LegendBoxLayout.Horizontal
            || lbPolar.m_layout == LegendBoxLayout.HorizontalRowSpan)
            {
                if (allPolarSeries != null)
                {
                    foreach (RoundItemBase series in allPolarSeries ?? Enumerable.Empty<RoundItemBase>())
                    {
                        // The out parameter returns the title to measure when the series is shown.
                        if (series.IsTitleShownInLegendBox(out title1))
                        {
                            numItems++;

                            // Palette line series have their width computed with scale parts by
                            // the layout calculator; other series are measured from their title
                            // text.
                            if (series is ElvaRo.WPF.BindableCharting.SeriesPolar.PointLineSeriesPolar
                            && (series as ElvaRo.WPF.BindableCharting.SeriesPolar.PointLineSeriesPolar).m_ColorStyle != PolarColorStyle.LineStyle
                            && series.m_palette != null
                            && series.m_palette.Steps.Count > 0)
                            {
                                RectangleRD size = measureString.Invoke(title1, lbPolarSpecs.fontSeriesTitle);
                                ElvaRo.WPF.BindableCharting.SeriesPolar.PointLineSeriesPolar pointLineSeriesPolar = series as ElvaRo.WPF.BindableCharting.SeriesPolar.PointLineSeriesPolar;
                                LegendBoxLayoutCalculator.CalculateLegendBoxItemWidthForIntensityOrSurfaceSeries(lbPolar, lbPolar.m_scale,
                                 lbPolarSpecs.bHasOnlyPaletteSeries,
                                 4, measureString, ref lbPolarSpecs.fSeriesLBWidth,
                                 pointLineSeriesPolar, pointLineSeriesPolar.m_palette, pointLineSeriesPolar.m_strLegendBoxValuesFormat,
                                 ref size);
                            }
                            else
                            {
                                UpdateRenderingSpecsForSeriesLBWidthFromSeriesTitle(measureString, lbPolar, lbPolarSpecs, title1);
                            }
                        }
                    }
                }

                // Sectors shown with a title add one item each, measured the same way as plain
                // series.
                foreach (Sector series in m_listSectors)
                {
                    if (series.m_title != null && series.m_bShowInLegendBox)
                    {
                        numItems++;
                        UpdateRenderingSpecsForSeriesLBWidthFromSeriesTitle(measureString, lbPolar, lbPolarSpecs, series.m_title.m_strTitleText);
                    }
                }
                // A column must fit the widest category title and the widest series entry.
                lbPolarSpecs.iColumnW = Math.Max(lbPolarSpecs.iColumnW, lbPolarSpecs.iCategoryWidthMax);
                lbPolarSpecs.iColumnW = Math.Max(lbPolarSpecs.iColumnW, (int)lbPolarSpecs.fSeriesLBWidth);
                lbPolarSpecs.iColumnCount = numItems;
                lbPolarSpecs.iRowCount = 1;

                // Row spanning starts only when one row would be wider than the chart client area.
                if (lbPolarSpecs.iColumnW * numItems > chart.m_iClientSizeW && lbPolar.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    // Example: column width 150, 7 items, client width 500 gives 1050/500 = 2.1,
                    // rounded up to 3 rows. The count never exceeds the item count.
                    lbPolarSpecs.iRowCount = (int)Math.Ceiling((lbPolarSpecs.iColumnW * (float)numItems) / chart.m_iClientSizeW);
                    if (lbPolarSpecs.iRowCount > numItems) { lbPolarSpecs.iRowCount = numItems; }
                    // Columns are rounded down, so rows × columns may fall short of the item
                    // count: 7/3 gives 2 columns.
                    lbPolarSpecs.iColumnCount = (int)Math.Floor(((float)numItems) / (float)lbPolarSpecs.iRowCount);
                    // Adds rows until every item has a cell: 2×3 = 6 < 7 adds a row, and 2×4 = 8
                    // is enough, giving 2 columns and 4 rows.
                    while (lbPolarSpecs.iColumnCount > 0)
                    {
                        if (lbPolarSpecs.iColumnCount * lbPolarSpecs.iRowCount >= numItems)
                        {
                            break;
                        }
                        lbPolarSpecs.iRowCount++;
                    }
                }
            }
            else
            {
                // Vertical layouts stack rows. iScaleHeightTotal adds one row height for each
                // shown series and sector.
                int iScaleHeightTotal = 0;
                if (allPolarSeries != null)
                {
                    foreach (RoundItemBase series in allPolarSeries ?? Enumerable.Empty<RoundItemBase>())
                    {
                        if (series.IsTitleShownInLegendBox(out title1))
                        {
                            RectangleRD size1 = measureString.Invoke(title1, lbPolarSpecs.fontSeriesTitle);
                            // Each shown series takes one full row height, whether or not it has a
                            // scale.
                            iScaleHeightTotal += lbPolarSpecs.iRowH;
                            bool bIsScaleItem = false;
                            if (series is ElvaRo.WPF.BindableCharting.SeriesPolar.PointLineSeriesPolar)
                            {
                                ElvaRo.WPF.BindableCharting.SeriesPolar.PointLineSeriesPolar pointLineSeriesPolar = series as ElvaRo.WPF.BindableCharting.SeriesPolar.PointLineSeriesPolar;
                                if (pointLineSeriesPolar.m_ColorStyle != PolarColorStyle.LineStyle
                                && pointLineSeriesPolar.m_palette != null
                                && pointLineSeriesPolar.m_palette.Steps.Count > 0)
                                {
                                    LegendBoxLayoutCalculator.CalculateLegendBoxItemWidthForIntensityOrSurfaceSeries(lbPolar, lbPolar.m_scale,
                                     lbPolarSpecs.bHasOnlyPaletteSeries,
                                     4, measureString, ref lbPolarSpecs.fSeriesLBWidth,
                                     pointLineSeriesPolar, pointLineSeriesPolar.m_palette,  pointLineSeriesPolar.m_strLegendBoxValuesFormat,ref size1);
                                    bIsScaleItem = true;
                                }
                            }
                            else if (series is IntensityGridSeriesPolar)
                            {
                                IntensityGridSeriesPolar intensityGridSeriesPolar = series as IntensityGridSeriesPolar;
                                if (intensityGridSeriesPolar.m_palette != null && intensityGridSeriesPolar.m_palette.Steps.Count > 0)
                                {
                                    LegendBoxLayoutCalculator.CalculateLegendBoxItemWidthForIntensityOrSurfaceSeries(lbPolar, lbPolar.m_scale,
                                     lbPolarSpecs.bHasOnlyPaletteSeries,
                                     4, measureString, ref lbPolarSpecs.fSeriesLBWidth,
                                     intensityGridSeriesPolar, intensityGridSeriesPolar.m_palette,  intensityGridSeriesPolar.m_strLegendBoxValuesFormat,ref size1);
                                    bIsScaleItem = true;
                                }
                            }
                            // Plain entries: example title width 80 gives 4 + 80 + 4 = 88; a 12 px
                            // checkbox adds 16 and a 20 px icon adds 24, giving 128.
                            if (!bIsScaleItem)
                            {
                                int iSeriesWidth = 4;
                                iSeriesWidth += (int)size1.Width + 4;
                                if (lbPolar.m_bShowCheckboxes)
                                {
                                    iSeriesWidth += lbPolar.m_iLegendBoxCheckBoxSize + 4;
                                }
                                if (lbPolar.m_bShowIcons)
                                {
                                    iSeriesWidth += lbPolar.m_iLegendBoxIconWidth + 4;
                                }
                                if (lbPolarSpecs.fSeriesLBWidth < iSeriesWidth)
                                {
                                    lbPolarSpecs.fSeriesLBWidth = iSeriesWidth;
                                }
                            }
                        }
                    }
                }

                if (m_listSectors != null)
                {
                    foreach (Sector series in m_listSectors ?? Enumerable.Empty<Sector>())
                    {
                        if (series.m_title != null && series.m_bShowInLegendBox)
                        {
                            iScaleHeightTotal += lbPolarSpecs.iRowH;

                            RectangleRD size = measureString.Invoke(series.m_title.m_strTitleText, lbPolarSpecs.fontSeriesTitle);
                            // Sector width has no 4 px gap after the title: a title width of 80
                            // gives 84 before checkbox and icon.
                            int iSeriesWidth = 4;
                            iSeriesWidth += (int)size.Width;
                            if (lbPolar.m_bShowCheckboxes)
                            {
                                iSeriesWidth += lbPolar.m_iLegendBoxCheckBoxSize + 4;
                            }
                            if (lbPolar.m_bShowIcons)
                            {
                                iSeriesWidth += lbPolar.m_iLegendBoxIconWidth + 4;
                            }
                            if (lbPolarSpecs.fSeriesLBWidth < iSeriesWidth)
                            {
                                lbPolarSpecs.fSeriesLBWidth = iSeriesWidth;
                            }
                        }
                    }
                }
                #region Add heights for categories' titles
                // Header heights count one row per non-empty list, whether or not its members are
                // shown in the legend.
                int iCategoryTotalHeight = 0;
                // 4b. Calculate row count
                if (lbPolar.m_enumCategorization == ElvaRo.WPF.BindableCharting.PolarLegendBoxCategorization.SeriesType)
                {
                    if (m_listPolarLineSeries != null && m_listPolarLineSeries.Count > 0)
                    {
                        iCategoryTotalHeight += lbPolarSpecs.iRowH;
                    }
                    if (m_listAreaSeriesPolar != null && m_listAreaSeriesPolar.Count > 0)
                    {
                        iCategoryTotalHeight += lbPolarSpecs.iRowH;
                    }
                    if (m_listSectors != null && m_listSectors.Count > 0)
                    {
                        iCategoryTotalHeight += lbPolarSpecs.iRowH;
                    }
                    if (m_listIntensityGridSeries != null && m_listIntensityGridSeries.Count > 0)
                    {
                        iCategoryTotalHeight += lbPolarSpecs.iRowH;
                    }
                }
                else if (lbPolar.m_enumCategorization == ElvaRo.WPF.BindableCharting.PolarLegendBoxCategorization.Axes)
                {
                    // Axis categorization adds one header row per axis.
                    iCategoryTotalHeight += (m_listAxesPolar != null ? m_listAxesPolar.Count * lbPolarSpecs.iRowH : 0);
                }
                #endregion

                int totalHeight = iScaleHeightTotal + iCategoryTotalHeight;
                lbPolarSpecs.iColumnW = Math.Max(lbPolarSpecs.iColumnW, (int)lbPolarSpecs.fSeriesLBWidth);
                // The column must fit the widest category title plus a checkbox's width.
                lbPolarSpecs.iColumnW = Math.Max(lbPolarSpecs.iColumnW, lbPolarSpecs.iCategoryWidthMax + lbPolar.m_iLegendBoxCheckBoxSize);
                // Truncates: 100 px of content at a 24 px row height gives 4 rows.
                lbPolarSpecs.iRowCount = (int)(totalHeight / (float)lbPolarSpecs.iRowH);
                // Column spanning starts only when the stack is taller than the chart client area.
                if (totalHeight > chart.m_iClientSizeH && lbPolar.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    // Example: 600 px total at a client height of 250 gives ceil(2.4) = 3 columns;
                    // 600/3/24 gives 8 rows after truncation.
                    lbPolarSpecs.iColumnCount = (int)Math.Ceiling(totalHeight / (float)chart.m_iClientSizeH);
                    lbPolarSpecs.iRowCount = (int)(totalHeight / (float)lbPolarSpecs.iColumnCount / lbPolarSpecs.iRowH);
                    // Adds columns until they hold all rows, using integer division for the needed
                    // count: 600/24 = 25, 3×8 = 24 is short, so 4 columns are used, 32 ≥ 25.
                    while (lbPolarSpecs.iRowCount > 0)
                    {
                        if (lbPolarSpecs.iColumnCount * lbPolarSpecs.iRowCount >= totalHeight / lbPolarSpecs.iRowH)
                        {
                            break;
                        }
                        lbPolarSpecs.iColumnCount++;
                    }
                }
            }
            // The legend position and size are computed from the column and row counts and sizes
            // and written into the specs.
            LegendBoxLayoutCalculator.CalculateNonViewXYLegendBoxLocationAndSize(chart, lbPolar, lbPolarSpecs.iColumnCount, lbPolarSpecs.iColumnW, lbPolarSpecs.iRowCount, lbPolarSpecs.iRowH, out lbPolarSpecs.iX, out lbPolarSpecs.iY, out lbPolarSpecs.iW, out lbPolarSpecs.iH, lbPolarSpecs.iBounds);
            return lbPolarSpecs;
        }
        #endregion
        #region XApplicationDependencyCreateMethods
        /// <summary>
        /// Factory for a collection holding one parameterless polar axis.
        /// </summary>
        public static AxisPolarCollection CreateDefaultPolarAxes()
        {
            return new AxisPolarCollection()
            {
                new ElvaRo.WPF.BindableCharting.Axes.AxisPolar()
            };
        }
        #endregion
        #region XApplicationDependencyChangeMethods
        /// <summary>
        /// Change callback for Axes. It swaps the mirrored field, detaches the old collection from
        /// this view, attaches the new one, gives each new axis this view as owner, recomputes
        /// start angles, frees axis draw data and invalidates the chart.
        /// </summary>
        internal static void AxesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewPolar view = d as ViewPolar;
            AxisPolarCollection newValue = e.NewValue as AxisPolarCollection;
            AxisPolarCollection oldValue = e.OldValue as AxisPolarCollection;
            // Setting the same collection again does nothing.
            if (oldValue != newValue)
            {
                view.m_listAxesPolar = newValue;
                if (oldValue != null)
                {
                    // The old collection's owner reference is cleared and it stops reporting
                    // collection changes, so later edits to it no longer reach this view.
                    oldValue.m_ownerWeakReference.Target = null;
                    oldValue.UnsubscribeFromCollectionChanged();
                }

                if (newValue != null)
                {
                    newValue.m_ownerWeakReference.Target = view;
                    newValue.SubscribeToCollectionChanged();
                    foreach (AxisPolar axisPolar in newValue)
                    {
                        axisPolar.SetSubNodeOwners(view);
                    }
                    // m_iAxisCount is left as it was, so if the count differs, the next
                    // SetSubNodeOwners or UpdateViewItemCount runs OnAxisCountChanged.
                    view.CalculateAxisStartAngles();
                }

                // Runs even when the new value is null, so stale axis and sector drawing is
                // dropped and a redraw is requested.
                view.FreeAxesDrawData();
                view.InvalidateChart();
            }
        }
        #endregion

        #region Dependency Properties
        /// <summary>
        /// The DependencyProperty for the Axes property.
        /// </summary>
        public static readonly DependencyProperty AxesProperty = DependencyProperty.Register(
        "Axes",
        typeof(AxisPolarCollection),
        typeof(ViewPolar),
        new PropertyMetadata(null, AxesChanged));

        /// <summary>
        /// Gets or sets pan polar axis list. This is a dependency property..
        /// </summary>
        [Category("Chart")]
        [Description("Gets or sets pan polar axis list. This is a dependency property..")]
        public AxisPolarCollection Axes
        {
            get { return (AxisPolarCollection)GetValue(ViewPolar.AxesProperty); }
            set { SetValue(ViewPolar.AxesProperty, value); }
        }
        #endregion

        /// <summary>
        /// Registered with a default of true, matching m_bAxisAutoPlacement's initial value;
        /// changes go through AxisAutoPlacementChanged.
        /// </summary>
        public static readonly DependencyProperty AxisAutoPlacementProperty =
        DependencyProperty.Register("AxisAutoPlacement", typeof(bool),
        typeof(ViewPolar),
        new PropertyMetadata(true, new PropertyChangedCallback(AxisAutoPlacementChanged)));
        /// <summary>
        /// Mirrors the new value into the field, recomputes start angles and notifies the view with
        /// flag value 1024, the same value DataCursorChanged sends.
        /// </summary>
        internal static void AxisAutoPlacementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewPolar view = (ViewPolar)d;
            bool value = (bool)e.NewValue;
            // Returning early when the value is unchanged avoids recomputing angles and sending a
            // notification.
            if (view.m_bAxisAutoPlacement == value)
            {
                return;
            }
            view.m_bAxisAutoPlacement = value;
            view.CalculateAxisStartAngles();
            view.ChildPropertyChanged(view, view, 1024u, null);
        }

        /// <summary>
        /// Gets or sets chart's Axis Auto Placement. This is a dependency property.
        /// </summary>
        [Description("Axis Auto Placement dependency property.")]
        public bool AxisAutoPlacement
        {
            get { return (bool)GetValue(ViewPolar.AxisAutoPlacementProperty); }
            set { SetValue(ViewPolar.AxisAutoPlacementProperty, value); }
        }

        #region Public Properties
        /// <summary>
        /// DataCursor. This is a dependendency property.
        /// </summary>
        [Description("Axis value indicator length. This is a dependency property.")]
        public DataCursorPolar DataCursor
        {
            get
            {
                return (DataCursorPolar)GetValue(DataCursorProperty);
            }
            set
            {
                SetValue(DataCursorProperty, value);
            }
        }

        /// <summary>
        /// Keeps m_dataCursor equal to the property value and notifies the view with flag value
        /// 1024 whenever a different cursor is set.
        /// </summary>
        internal static void DataCursorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewPolar view = (ViewPolar)d;
            if (e.NewValue != e.OldValue)
            {
                view.m_dataCursor = (DataCursorPolar)e.NewValue;
                view.ChildPropertyChanged(view, view, 1024u, null);
            }
        }
        #endregion

        #region DependencyProperties
        /// <summary>
        /// The DependencyProperty for the DataCursor property.
        /// </summary>
        public static readonly DependencyProperty DataCursorProperty = ChartNode.RegisterDependencyProperty<DataCursorPolar, ViewPolar>(
        "DataCursor",
        null,
        DataCursorChanged);
        #endregion
        /// <summary>
        /// Freezable cloning needs a fresh instance of this exact type, built with the
        /// parameterless constructor.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new ViewPolar();
        }
    }
}
