/*
 * Implements a polar chart view that owns a collection of polar axes and a polar data cursor,
 * arranges those axes around a shared drawing center, and routes pointer input to axes and polar
 * series. Assigning Axes hooks the new collection, makes this view the owner of it and of its
 * axes, spaces the axis start angles and frees cached axis drawing data. The count stored in
 * m_iAxisCount lets later checks notice added or removed axes and rerun placement and layout.
 * Pointer handlers walk axes and then line and area series from last to first, refreshing each
 * axis center from DrawingCenter. The wheel handler rotates, pans or zooms the axes under the
 * pointer according to the zoom and pan options. Layout changes work out each axis diameter from
 * the zoomed natural diameter and then invalidate series data.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using System.ComponentModel;

using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using RectangleD = ElvaRo.RenderingDefinitions.RectangleRD;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPolar
{
    /// <summary>
    /// Polar chart view.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Serializable]
    public partial class ViewPolar : ViewPolarBase
    {
        #region DP
        /// <summary> Axis Polar collection dependency property. </summary>    
        public static readonly DependencyProperty AxesProperty =
            DependencyProperty.Register("Axes",
            typeof(AxisPolarCollection), typeof(ViewPolar),
            new PropertyMetadata(null, AxesPropertyChangedCallback));
        /// <summary>
        /// Runs whenever Axes is assigned, including the assignment in Construct. The old
        /// collection is detached from this view and its change handling is unhooked. The new
        /// collection is attached, and each of its axes is given this view as owner before the
        /// start angles are spaced out.
        /// </summary>
        private static void AxesPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewPolar view = d as ViewPolar;
            AxisPolarCollection newValue = e.NewValue as AxisPolarCollection;
            AxisPolarCollection oldValue = e.OldValue as AxisPolarCollection;
            // This is a reference comparison, so assigning the same collection instance again does
            // nothing and no re-hooking happens through this path.
            if(oldValue != newValue)
            {
                // The field is updated first because PolarAxisAutoPlacement, FreeAxesDrawData and
                // the interaction handlers all read m_listAxesPolar rather than the property.
                view.m_listAxesPolar = newValue;

                if (oldValue != null)
                {
                    oldValue.Owner.Target = null;
                    oldValue.UnHookCollectionChangedHandler();
                }
                if (newValue != null)
                {
                    newValue.Owner.Target = view;
                    newValue.HookCollectionChangedHandler();

                    foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisPolar axisPolar in newValue)
                        axisPolar.SetSubNodeOwners(view);
                    // Placement runs only for a non-null collection. An empty collection leaves
                    // the placement loop with nothing to do.
                    view.PolarAxisAutoPlacement();
                }

                // Cached axis and sector drawing data are freed and the chart is invalidated even
                // when the new value is null, so the view redraws without the removed axes.
                view.FreeAxesDrawData();
                view.InvalidateChart(0u, null);
            }
        }
        /// <summary>
        /// Gets or sets pan polar axis list. This is a dependency property..
        /// </summary>
        [DescriptionAttribute("Gets or sets pan polar axis list. This is a dependency property..")]
        [CategoryAttribute("Chart")]
        public AxisPolarCollection Axes
        {
            set { SetValue(ViewPolar.AxesProperty, value); }
            get { return (AxisPolarCollection)GetValue(ViewPolar.AxesProperty); }
        }
        #endregion
        #region C
        /// <summary>
        /// Number of axes handled at the last axis arrangement.
        /// </summary>
        [NonSerialized]
        protected int m_iAxisCount = 0;
        /// <summary>
        /// Field copy of the DataCursor dependency property. DataCursorPropertyChangedCallback and
        /// SetDataCursor keep it in step, and the drawing, rotation and disposal code read it
        /// directly.
        /// </summary>
        internal DataCursorPolar m_dataCursor;
        /// <summary>
        /// Field copy of the Axes property, set by AxesPropertyChangedCallback. Most members of
        /// this class read this field instead of calling GetValue.
        /// </summary>
        internal AxisPolarCollection m_listAxesPolar;
        /// <summary>
        /// Mirror of the AxisAutoPlacement property, with a default of true to match its metadata.
        /// When it is false, PolarAxisAutoPlacement gives every axis a start angle of 0.
        /// </summary>
        internal bool m_bAxisAutoPlacement = true;
        public ViewPolar() { }
        public ViewPolar(LightningChart owner) : base(owner) { }
        /// <summary>
        /// Object constructor. Initialises the object.
        /// </summary>
        protected override void Construct()
        {
            // Assigning a new collection here runs AxesPropertyChangedCallback. As a result,
            // m_listAxesPolar is set and hooked before the cursor is created and before base
            // construction runs.
            Axes = new AxisPolarCollection();
            CreateDataCursor();
            base.Construct();
        }
        /// <summary>
        /// Create supporting classes.
        /// </summary>
        internal override void CreateDataCursor()
        {
            // SetCurrentValue sets the dependency property without replacing its value source. Its
            // callback then stores the same cursor into m_dataCursor again.
            m_dataCursor = new DataCursorPolar(this);
            SetCurrentValue(DataCursorProperty, m_dataCursor);
        }
        #endregion
        #region Dispose
        /// <summary>
        /// Free allocated resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Axes and the cursor are disposed only on an explicit dispose. The references are
            // dropped on both paths.
            if (disposing)
            {
                if (m_listAxesPolar != null)
                {
                    m_listAxesPolar.DisposeAllAndClear();
                }
                if (m_dataCursor != null)
                {
                    m_dataCursor.Dispose();
                }
            }
            m_listAxesPolar = null;
            m_dataCursor = null;

            FreePersistentData(disposing);

            base.Dispose(disposing);
        }
        #endregion
        #region Common interfaces, handlers and utilities

        /// <summary>
        /// Sets the parent of the view and of its polar axes.
        /// </summary>
        /// <param name="parent"></param>
        /// <returns>True if anything changed.</returns>
        internal override bool SetSubNodeOwners(IChartNodeInt parent)
        {
            // The result is the OR of the base result, each axis result and, when the axis count
            // differs from m_iAxisCount, the collection-change handling. Every call is still made
            // after one of them reports a change, because |= evaluates both sides.
            bool changed = base.SetSubNodeOwners(parent);
            if (m_listAxesPolar != null)
            {
                foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisPolar axis in m_listAxesPolar)
                {
                    changed |= axis.SetSubNodeOwners(this);
                }
            }
            // For example, if m_iAxisCount is 1 and a second axis has been added,
            // PolarAxisCollectionChanged runs, stores 2 and places the axes again.
            if (m_listAxesPolar != null && m_listAxesPolar.Count != m_iAxisCount)
            {
                changed |= PolarAxisCollectionChanged();
            }
            return changed;
        }

        #region Graph management
        /// <summary>
        /// Inherited from UserInteractiveDevice. Tells to check polar axis and data series mouse interaction on DeviceButtonDown event.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="eventArguments"></param>
        /// <param name="bIsOutsideGraphArea"></param>
        /// <param name="front"></param>
        /// <returns></returns>
        protected override bool DeviceButtonDownCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, bool front = true)
        {
            // Base checks come first. If they handle the press, no polar axis or series is tested.
            if (base.DeviceButtonDownCheck(type, eventArguments, bIsOutsideGraphArea, front))
            {
                return true;
            }
            int i;
            switch (type)
            {
                case View2D.ObjectType.Axis:
                    // Walks from the last axis to the first and stops at the first one that
                    // handles the press. Only visible axes that show their diameter line or their
                    // angular circle can take the press.
                    for (i = m_listAxesPolar.Count - 1; 0 <= i; i--)
                    {
                        ElvaRo.WPF.ChartingMVVM.Axes.AxisPolar iaPolar = m_listAxesPolar[i];
                        if (iaPolar.m_bVisible)
                        {
                            if (iaPolar.m_bDiamAxisLineVisible || iaPolar.m_bAngularAxisCircleVisible)
                            {
                                if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, iaPolar))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    break;
                case View2D.ObjectType.Series:
                    // Line series are tested before area series, each list from last to first. The
                    // first handler that returns true ends the search.
                    for (i = m_listPolarLineSeries.Count - 1; 0 <= i; i--)
                    {
                        ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar polarLineSeries = m_listPolarLineSeries[i];
                        if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, polarLineSeries))
                        {
                            return true;
                        }
                    }
                    for (i = m_listAreaSeriesPolar.Count - 1; 0 <= i; i--)
                    {
                        ElvaRo.WPF.ChartingMVVM.SeriesPolar.AreaSeriesPolar polarLineSeries = m_listAreaSeriesPolar[i];
                        if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, polarLineSeries))
                        {
                            return true;
                        }
                    }

                    break;
            }
            return false;
        }
        /// <summary>
        /// Inherited from UserInteractiveDevice. Tells to check polar axis and data series mouse interaction on DeviceButtonUp event.
        /// </summary>
        /// <param name="Type"></param>
        /// <param name="eventArguments"></param>
        /// <param name="eventType"></param>
        /// <param name="bIsOutsideGraphArea"></param>
        /// <param name="bMousedObjectFirst"></param>
        /// <param name="bExit"></param>
        /// <param name="Front"></param>
        protected override void DeviceButtonUpCheck(View2D.ObjectType Type,
            UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType,
            bool bIsOutsideGraphArea,
            ref bool bMousedObjectFirst,
            ref bool bExit,
            bool Front = true)
        {
            // Unlike the down and click checks, the base call does not end the search here. Every
            // axis and series receives the release, and the shared ref flags carry state from one
            // object to the next.
            base.DeviceButtonUpCheck(Type, eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, Front);

            switch (Type)
            {
                case View2D.ObjectType.Axis:
                    if (0 < m_listAxesPolar.Count)
                    {
                        for (int i = m_listAxesPolar.Count - 1; 0 <= i; i--)
                        {
                            // The axis center is refreshed from DrawingCenter before each axis
                            // handles the release, so its hit test uses the current layout.
                            m_listAxesPolar[i].PointCenter = DrawingCenter;//Warning: this is not thread-safely since it modifies the state of the class object.
                            UserInteractiveObject o = m_listAxesPolar[i];
                            HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, o);
                        }
                    }
                    break;
                case View2D.ObjectType.Series:
                    if (0 < m_listPolarLineSeries.Count)
                    {
                        for (int i = m_listPolarLineSeries.Count - 1; 0 <= i; i--)
                        {
                            UserInteractiveObject o = m_listPolarLineSeries[i];
                            HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, o);
                        }
                    }
                    if (0 < m_listAreaSeriesPolar.Count)
                    {
                        for (int i = m_listAreaSeriesPolar.Count - 1; 0 <= i; i--)
                        {
                            UserInteractiveObject o = m_listAreaSeriesPolar[i];
                            HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, o);
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Inherited from UserInteractiveDevice. Tells to check polar axis and data series mouse interaction on DeviceButtonClick event.
        /// </summary>
        /// <param name="Type"></param>
        /// <param name="eventArguments"></param>
        /// <param name="eventType"></param>
        /// <param name="bIsOutsideGraphArea"></param>
        /// <param name="Front"></param>
        /// <returns></returns>
        protected override bool DeviceButtonClickCheck(View2D.ObjectType Type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, bool Front = true)
        {
            // As with the press check, a click handled by the base stops the polar objects from
            // being tested.
            if (base.DeviceButtonClickCheck(Type, eventArguments, eventType, bIsOutsideGraphArea, Front))
            {
                return true;
            }
            int i;
            switch (Type)
            {
                case View2D.ObjectType.Axis:
                    int count = m_listAxesPolar.Count;
                    if (0 < count)
                    {
                        for (i = count - 1; 0 <= i; i--)
                        {
                            var axis = m_listAxesPolar[i];
                            axis.PointCenter = DrawingCenter;//Warning: this is not thread-safely since it modifies the state of the class object.
                            // The state update is applied to each axis from last to first. The
                            // first axis that leaves Idle while its mouse-over state is not Free
                            // becomes the moused object and ends the search.
                            axis.InteractiveDeviceStateChanged(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bIsOutsideGraphArea, false);
                            if (axis.m_interactionState != UserInteractiveObject.InteractionState.Idle && axis.m_mouseOverState != ElvaRo.WPF.ChartingMVVM.Axes.AxisRoundBase.MouseOverState.Free)
                            {
                                m_mousedObject.Item = axis;
                                return true;
                            }
                        }
                    }
                    break;
                case View2D.ObjectType.Series:
                    count = m_listPolarLineSeries.Count;
                    if (0 < count)
                    {
                        for (i = m_listPolarLineSeries.Count - 1; 0 <= i; i--)
                        {
                            var lineseries = m_listPolarLineSeries[i];
                            lineseries.InteractiveDeviceStateChanged(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bIsOutsideGraphArea, false);
                            // A series only needs to leave Idle to count as clicked. Line series
                            // are checked before area series, and the winner is stored as the
                            // moused object.
                            if (lineseries.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                            {
                                m_mousedObject.Item = lineseries;
                                return true;
                            }

                        }
                    }
                    count = m_listAreaSeriesPolar.Count;
                    if (0 < count)
                    {
                        for (i = m_listAreaSeriesPolar.Count - 1; 0 <= i; i--)
                        {
                            var areaseries = m_listAreaSeriesPolar[i];
                            areaseries.InteractiveDeviceStateChanged(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bIsOutsideGraphArea, false);
                            if (areaseries.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                            {
                                m_mousedObject.Item = areaseries;
                                return true;
                            }

                        }
                    }
                    break;
            }
            return false;
        }
        /// <summary>
        /// Inherited from UserInteractiveDevice. Tells polar axis and data series mouse interaction check starting on UserDeviceCheckStarting event.
        /// </summary>
        protected override void UserDeviceCheckStarting()
        {
            // Resets every axis mouse-over state to Free. An axis then only passes the Free test
            // in DeviceButtonClickCheck if its state is set again after this reset.
            foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisPolar axis in m_listAxesPolar)
            {
                axis.m_mouseOverState = ElvaRo.WPF.ChartingMVVM.Axes.AxisRoundBase.MouseOverState.Free;
            }
        }
        /// <summary>
        /// Inherited from UserInteractiveDevice. Tells polar axis and data series mouse interaction check for axis and series on DeviceMoved event.
        /// </summary>
        /// <param name="Type"></param>
        /// <param name="eventArguments"></param>
        /// <param name="bIsOutsideGraphArea"></param>
        /// <param name="mibHandled"></param>
        /// <param name="Front"></param>
        /// <returns></returns>
        protected override bool HandleDeviceMoved(View2D.ObjectType Type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea,
            UserInteractiveObject mibHandled,
            bool Front = true)
        {
            if (base.HandleDeviceMoved(Type, eventArguments, bIsOutsideGraphArea, mibHandled, Front))
            {
                return true;
            }
            switch (Type)
            {
                case View2D.ObjectType.Axis:
                    for (int i = m_listAxesPolar.Count - 1; 0 <= i; i--)
                    {
                        ElvaRo.WPF.ChartingMVVM.Axes.AxisPolarBase iaPolar = m_listAxesPolar[i];
                        // Each axis center is refreshed here as in the button handlers, and it
                        // happens even for the axis that is skipped below.
                        iaPolar.PointCenter = DrawingCenter;//Warning: this is not thread-safely since it modifies the state of the class object.
                        // mibHandled is the object that has already been given this move, so it is
                        // skipped to avoid handling the move twice.
                        if (iaPolar != mibHandled)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, iaPolar))
                            {
                                return true;
                            }
                        }
                    }
                    break;
                case View2D.ObjectType.Series:
                    for (int i = m_listPolarLineSeries.Count - 1; 0 <= i; i--)
                    {
                        ElvaRo.WPF.ChartingMVVM.SeriesPolar.SeriesBasePolar iaPolar = m_listPolarLineSeries[i];
                        if (iaPolar != mibHandled)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, iaPolar))
                            {
                                return true;
                            }
                        }
                    }
                    for (int i = m_listAreaSeriesPolar.Count - 1; 0 <= i; i--)
                    {
                        ElvaRo.WPF.ChartingMVVM.SeriesPolar.SeriesBasePolar iaPolar = m_listAreaSeriesPolar[i];
                        if (iaPolar != mibHandled)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, iaPolar))
                            {
                                return true;
                            }
                        }
                    }
                    break;
            }
            return false;
        }
        /// <summary>
        /// Handle mouse wheel events.
        /// </summary>
        /// <param name="eventArguments"></param>
        public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
        {
            // Without an owner the wheel is ignored, and the base handler is not reached either.
            if (m_owner == null)
                return false;
            // When the wheel action is None, axis rotation is skipped as well and the event goes
            // straight to the base handler.
            if (m_zoomPanOptions.m_axisMouseWheelAction != AxisWheelAction.None)
            {
                bool bFound = false;
                bool bRotationOccurrence = false;
                // Rotate works on each axis under the pointer. RotateAll does not match here, so
                // inside the loop it only flags the hit, and every axis is rotated after the loop.
                // PanAll and ZoomAll work the same way with the pan and zoom flags.
                bool bCan_I_Rotate = m_zoomPanOptions.m_axisRotateAction == PolarAxisRotateAction.Rotate;
                bool bCan_I_Pan = m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.Pan;
                bool bCan_I_Zoom = m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.Zoom;
                // The pointer position is rounded to whole pixels because the drag-area tests take
                // integer coordinates.
                PointInt mousePos = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointInt(new ElvaRo.RenderingDefinitions.Double2(eventArguments.Position.X, eventArguments.Position.Y), ElvaRo.Common.InternalEnums.RoundingType.Direct);
                int mouseX = mousePos.X;
                int mouseY = mousePos.Y;
                // A positive Delta counts as a forward wheel step. It sets the direction of the
                // rotation, the pan and the zoom.
                bool bZoomIn = 0.0 < eventArguments.Delta;
                foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisPolar axis in m_listAxesPolar)
                {
                    // The angular drag area is tested first. Once any axis is rotated or flagged,
                    // bRotationOccurrence stays true for the rest of the loop and blocks amplitude
                    // pan and zoom on the later axes.
                    if (m_zoomPanOptions.m_axisRotateAction != PolarAxisRotateAction.None && axis.IsInsideAngularAxisDragArea(mouseX, mouseY))
                    {
                        if (bCan_I_Rotate)
                        {
                            // Steps the origin by one degree. A forward wheel on a non-reversed
                            // axis gives true XOR false, so +1; a reversed axis turns the other
                            // way. The degree value lives in m_dAngleOriginUI and is converted to
                            // radians for m_dAngleOrigin.
                            axis.m_dAngleOriginUI += (bZoomIn ^ axis.m_bReversed) ? 1 : -1;//Positive angle goes counterclockwise (CCW).
                            axis.m_dAngleOrigin = MathRoutines.DegreesAsRadians(axis.m_dAngleOriginUI);//Positive angle goes counterclockwise (CCW).
                            axis.UpdateAngleAxisDrawn();
                            // SetCurrentValue pushes the new degree value back to the AngleOrigin
                            // dependency property, so anyone reading the property sees the
                            // rotation.
                            axis.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Axes.AxisPolarBase.AngleOriginProperty, axis.m_dAngleOriginUI);
                            axis.m_bRefreshDraw = true;
                            // Frees the cached drawing data of the annotations, series and sectors
                            // bound to this axis, so they are redrawn at the new angle.
                            HandleAxisRotation_ApplyRotationAngleForDataInPolarAxis(axis);
                        }
                        bRotationOccurrence = true;
                    }
                    // Amplitude pan or zoom applies to each axis whose amplitude drag area
                    // contains the pointer. With PanAll or ZoomAll neither flag is set, so only
                    // bFound is recorded here.
                    if (!bRotationOccurrence && m_zoomPanOptions.m_axisMouseWheelAction != AxisWheelAction.None && axis.IsInsideAmplitudeAxisDragArea(mouseX, mouseY))
                    {
                        if (bCan_I_Pan)
                            WheelPanOnAxis(bZoomIn, axis);
                        else if (bCan_I_Zoom)
                            WheelZoomOnAxis(bZoomIn, axis, mouseX, mouseY);
                        bFound = true;
                    }
                }
                // RotateAll steps every axis by one degree, not only the one under the pointer,
                // then frees all axis and series drawing data.
                if (bRotationOccurrence && m_zoomPanOptions.m_axisRotateAction == PolarAxisRotateAction.RotateAll)
                {
                    foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisPolar axis in m_listAxesPolar)
                    {
                        axis.m_dAngleOriginUI += (bZoomIn ^ axis.m_bReversed) ? 1 : -1;//Positive angle goes counterclockwise (CCW).
                        axis.m_dAngleOrigin = MathRoutines.DegreesAsRadians(axis.m_dAngleOriginUI);//Positive angle goes counterclockwise (CCW).
                        axis.UpdateAngleAxisDrawn();
                        axis.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Axes.AxisPolarBase.AngleOriginProperty, axis.m_dAngleOriginUI);
                        axis.m_bRefreshDraw = true;
                    }
                    FreeAxesDrawData();
                    FreeAllSeriesDrawData(false);
                    return true;
                }
                // PanAll and ZoomAll apply to every axis once any single axis was hit in its
                // amplitude area. The zoom uses the same pointer position for every axis.
                if (!bRotationOccurrence && bFound)
                {
                    if (m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.PanAll)
                    {
                        foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisPolar ax in m_listAxesPolar)
                            WheelPanOnAxis(bZoomIn, ax);
                        FreeAxesDrawData();
                        FreeAllSeriesDrawData(false);
                        return true;
                    }
                    else if (m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.ZoomAll)
                    {
                        foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisPolar ax in m_listAxesPolar)
                            WheelZoomOnAxis(bZoomIn, ax, mouseX, mouseY);
                        FreeAxesDrawData();
                        FreeAllSeriesDrawData(false);
                        return true;
                    }
                }
                // Per-axis rotation, pan or zoom ends here. The event is consumed and the base
                // handler is not called.
                if (bFound || bRotationOccurrence)
                {
                    FreeAxesDrawData();
                    FreeAllSeriesDrawData(false);
                    return true;
                }
            }
            // Reached when nothing under the pointer was rotated, panned or zoomed.
            return base.WheelScrolled(eventArguments, chart);
        }
        /// <summary>
        /// Frees drawing data of the data that depends on the rotated axis.
        /// </summary>
        /// <param name="axis"></param>
        private void HandleAxisRotation_ApplyRotationAngleForDataInPolarAxis(ElvaRo.WPF.ChartingMVVM.Axes.AxisPolar axis)
        {
            // Every annotation, series and sector is matched to the rotated axis by reference, and
            // only the matching ones lose their drawing data.
            if (m_listAnnotations != null)
            {
                foreach (ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationPolar annotation in m_listAnnotations)
                {
                    if (annotation.m_axisPolar == axis)
                    {
                        annotation.FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.None);
                    }
                }
            }
            List<ElvaRo.WPF.ChartingMVVM.SeriesPolar.SeriesBasePolar> allSeries = GetSeriesCollectionPolar();
            if (allSeries != null)
            {
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesPolar.SeriesBasePolar series in allSeries)
                {
                    if (series.m_axisPolar == axis)
                    {
                        series.FreeDrawData(false);
                    }
                }
            }
            if (m_listSectors != null)
            {
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesPolar.Sector sector in m_listSectors)
                {
                    if (sector.m_axisPolar == axis)
                    {
                        sector.FreeAllDrawData();
                    }
                }
            }
            // The data cursor is freed with the view's current m_freeDrawDataReason. Its
            // persistent data is then updated with disposing set to true only when that reason is
            // Disposing.
            if (m_dataCursor != null)
            {
                m_dataCursor.FreeDrawData(m_freeDrawDataReason);
            }
            FreePersistentData(m_freeDrawDataReason == ElvaRo.Common.InternalEnums.FreeDrawDataReason.Disposing);
        }
        #endregion

        #endregion

        #region Common series interfaces, handlers and utilities
        /// <summary>
        /// Free persistently stored drawing data, to make the view refresh all drawing instructions and data within. To be used for all types of changes in the data and settings.
        /// </summary>
        /// <param name="creatingDeviceOrDisposing"></param>
        public override void FreeMarkersDrawData(bool creatingDeviceOrDisposing = false)
        {
            base.FreeMarkersDrawData(creatingDeviceOrDisposing);
        }
        /// <summary>
        /// Free view drawing data, including the polar event markers.
        /// </summary>
        /// <param name="creatingDeviceOrDisposing"></param>
        internal override void FreeAllSeriesDrawData(bool creatingDeviceOrDisposing = false)
        {
            // Event markers are freed after the base series data, using the same
            // creatingDeviceOrDisposing flag.
            base.FreeAllSeriesDrawData(creatingDeviceOrDisposing);
            if (m_listEventMarkers != null)
            {
                foreach (ElvaRo.WPF.ChartingMVVM.EventMarkers.PolarEventMarker eventm in m_listEventMarkers)
                {
                    eventm.FreeDrawData(creatingDeviceOrDisposing);
                }
            }
        }
        #endregion

        #region Axis Management
        /// <summary>
        /// Free Axis scale coefficients to make Axis fix-up it's scale test.
        /// </summary>
        /// <returns></returns>
        internal override bool mtzeg()
        {
            // Returns true if the axis count changed since the last arrangement or if the base
            // reports a change. The hint text is refreshed in every case where a chart is
            // attached.
            bool bAxChanged = false;
            if (m_listAxesPolar != null && m_iAxisCount != m_listAxesPolar.Count)
            {
                bAxChanged = true;
                // The return value is not needed here because the count check above has already
                // set bAxChanged.
                PolarAxisCollectionChanged();
            }
            if (base.mtzeg())
            {
                bAxChanged = true;
            }
            if (m_chart != null)
                m_chart.UpdateHintText();

            return bAxChanged;
        }
        /// <summary>
        /// Handles polar axis collection change. Frees axis drawing data stored seperately for each axis.
        /// </summary>
        /// <returns>False if no collection changes done. True if axis were dismissed or added and the system needs refresh.</returns>
        bool PolarAxisCollectionChanged()
        {
            if (m_chart != null)
                m_chart.UpdateHintText();

            FreeAxesDrawData();
            if (m_legendBox != null && m_legendBox.m_bVisible)
            {
                FreeAllLegendBoxIconData();
            }
            // The comparison is made before m_iAxisCount is updated. Going from 1 to 3 axes
            // returns true and stores 3, and an immediate second call returns false.
            bool res = m_iAxisCount != m_listAxesPolar.Count;
            m_iAxisCount = m_listAxesPolar.Count;
            // Axes are placed again and the layout is recomputed even when the count did not
            // change.
            PolarAxisAutoPlacement();
            HandleViewChanged();
            return res;
        }
        /// <summary>
        /// Free any axes that were affecting state calculations.
        /// </summary>
        internal override void FreeAxesDrawData()
        {
            // Each axis loses its drawing data, and sectors are freed as well.
            if (m_listAxesPolar != null)
            {
                foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisPolar axis in m_listAxesPolar)
                {
                    axis.FreeDrawData();
                }
            }
            if (m_listSectors != null)
            {
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesPolar.Sector sector in m_listSectors)
                {
                    sector.FreeAllDrawData();
                }
            }
        }
        /// <summary>
        /// Spaces the axis start angles evenly around the circle. With 4 axes and auto placement
        /// on, angleRad is -π/2 and the starts are 0, π/2, π and 3π/2. With auto placement off,
        /// angleRad stays 0 and every axis starts at 0.
        /// </summary>
        private void PolarAxisAutoPlacement()
        {
            double firstAxAngleRad = 0.0;
            double angleRad = 0.0;
            if (m_bAxisAutoPlacement)
                angleRad = -2.0 * Math.PI / m_listAxesPolar.Count;
            foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisPolar axisPolar in m_listAxesPolar)
            {
                axisPolar.AngleAxisStart = firstAxAngleRad;
                firstAxAngleRad -= angleRad;
            }
        }
        internal override void ChildPropertyChanged(object view2D, object obj, uint uiContext, string propertyChanged)
        {
            base.ChildPropertyChanged(view2D, obj, uiContext, propertyChanged);
        }
        #endregion

        #region Drawing and RENDERING / COORDINATE TRANSFORMATION
        internal override ElvaRo.WPF.ChartingMVVM.DataCursor.DataCursor GetDataCursor()
        {
            // Returns the field rather than the property. SetDataCursor changes only the field, so
            // the two can hold different cursors.
            return m_dataCursor;
        }        
        #endregion

        #region Common Check Boxes
        #endregion

        #region DATA CURSOR
        /// <summary> Data cursor dependency property. </summary>
        public static readonly DependencyProperty DataCursorProperty =
            ChartNode.RegisterDependencyProperty<DataCursorPolar, ViewPolar>("DataCursor", null,
            new PropertyChangedCallback(DataCursorPropertyChangedCallback), null, null);
        /// <summary>
        /// Data cursor of the view. This is a dependency property.
        /// </summary>
        [DescriptionAttribute("Axis value indicator length. This is a dependency property.")]
        public DataCursorPolar DataCursor
        {
            set
            {
                SetValue(DataCursorProperty, value); //calls the dependency property callback below
            }
            get { return (DataCursorPolar)GetValue(DataCursorProperty); }
        }

        /// <summary>
        /// Keeps m_dataCursor in step with the property and notifies the view through
        /// ChildPropertyChanged. It only swaps the reference; the replaced cursor is not disposed
        /// here.
        /// </summary>
        internal static void DataCursorPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewPolar viewpolar = (ViewPolar)d;
            if (e.NewValue != e.OldValue)
            {
                viewpolar.m_dataCursor = (DataCursorPolar)e.NewValue;
                viewpolar.ChildPropertyChanged(viewpolar, viewpolar, 0x400u, null);
            }
        }
        /// <summary>
        /// Forwards the disposing flag to the data cursor's tracking state. Nothing happens when
        /// there is no cursor.
        /// </summary>
        private void FreePersistentData(bool disposing)
        {
            if (m_dataCursor != null)
            {
                m_dataCursor.UpdateTrackingState(disposing);
            }
        }
        /// <summary>
        /// Disposes the previous cursor only when a different instance is passed, so passing the
        /// current cursor keeps it alive. The new cursor then takes this view as its owner. The
        /// DataCursor property itself is left unchanged.
        /// </summary>
        internal void SetDataCursor(DataCursorPolar dataCursor)
        {
            if (m_dataCursor != null && m_dataCursor != dataCursor)
            {
                m_dataCursor.Dispose();
            }
            m_dataCursor = dataCursor;
            if (m_dataCursor != null)
            {
                m_dataCursor.SetSubNodeOwners(this);
            }
        }
        #endregion

        #region
        /// <summary>
        /// Dependency Property for Axis Auto Placement.
        /// </summary>    
        public static readonly DependencyProperty AxisAutoPlacementProperty =
            DependencyProperty.Register("AxisAutoPlacement",
            typeof(bool), typeof(ViewPolar),
            new PropertyMetadata(true, AxisAutoPlacementPropertyChangedCallback));
        /// <summary>
        /// Axis Auto Placement dependency property.
        /// </summary>
        [DescriptionAttribute("Axis Auto Placement dependency property.")]
        [DefaultValueAttribute(true)]
        public bool AxisAutoPlacement
        {
            set { SetValue(ViewPolar.AxisAutoPlacementProperty, value); }
            get { return (bool)GetValue(ViewPolar.AxisAutoPlacementProperty); }
        }
        /// <summary>
        /// Compares against the field rather than e.OldValue, so a value that m_bAxisAutoPlacement
        /// already holds does nothing. Otherwise the start angles are recomputed at once and the
        /// view is notified with the same context value used by the DataCursor callback.
        /// </summary>
        private static void AxisAutoPlacementPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewPolar polarview = (ViewPolar)d;
            bool newValue = (bool)e.NewValue;
            if (polarview.m_bAxisAutoPlacement != newValue)
            {
                polarview.m_bAxisAutoPlacement = newValue;
                polarview.PolarAxisAutoPlacement();
                polarview.ChildPropertyChanged(polarview, polarview, 0x400u, null);
            }
        }
        #endregion

        #region Compute dimensions
        /// <summary>
        /// Calculates the radius of the polar view, from the zoom factor and Axis, converted from angle and distance from center to screen coordinates
        /// </summary>
        /// <param name="zoomFactor"></param>
        /// <returns></returns>
        protected override double CalcRadius(double zoomFactor)
        {
            // The radius follows the first axis only. With no axes it is 0.
            if (m_listAxesPolar.Count <= 0)
                return 0.0;
            return CalcRadius(zoomFactor, m_listAxesPolar[0]);
        }
        protected override void HandleViewChanged()
        {
            
            // Without an axis collection, the per-axis layout is skipped and only the base layout
            // and series invalidation run.
            if (m_listAxesPolar != null)
            {
                var originalCenterPoint = DrawingCenter;
                // The available diameter starts as the natural diameter times the zoom scale; for
                // example, 400 px at scale 1.5 gives 600.
                double dMinimumDimension = m_fDiameterNaturalPx * m_dZoomScale;
                double m_fArenaWidth = m_fDiameterNaturalPx * m_dZoomScale;//set width
                mtyiu = m_fArenaWidth;
                // Returns early, before the base layout and series invalidation, when no chart or
                // rendering object is attached. mtyiu has already been set by this point.
                if (m_chart == null || m_chart.m_rd == null)
                    return;
                bool setDiamOnFirst = true;
                double prevLabelsOutwardH = 0.0;
                foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisPolar axisPolar in m_listAxesPolar)
                {
                    axisPolar.PointCenter = originalCenterPoint;
                    // Each axis that does not reuse the previous diameter gets less room, reduced
                    // by the previous axis's m_dDiameterInc. If axis 0 reports 30, axis 1 works
                    // from 570 instead of 600, and the reduction adds up for later axes. An axis
                    // with UsePreviousAxisDiameter keeps the current dimension.
                    if (!axisPolar.UsePreviousAxisDiameter)
                        dMinimumDimension -= prevLabelsOutwardH;
                    double currentAxisDiamHeight = axisPolar.ApplyMinMaxMargin(dMinimumDimension);
                    axisPolar.m_dGridDiameterMax = currentAxisDiamHeight;
                    // mtyiv holds the grid diameter of the first axis only.
                    if (setDiamOnFirst)
                    {
                        mtyiv = axisPolar.m_dGridDiameterMax;
                        setDiamOnFirst = false;
                    }
                    axisPolar.m_bIsAxisDirty = true;
                    // The height of the rectangle returned for this axis's label font is passed to
                    // mucwm. After that call, m_dDiameterInc is read as the reduction for the next
                    // axis.
                    RectangleD labelsRectSize = m_chart.amxcp("Aagj69", axisPolar.m_labelsFont);
                    axisPolar.mucwm(labelsRectSize.Height);
                    prevLabelsOutwardH = axisPolar.m_dDiameterInc;
                    axisPolar.m_bIsAxisDirty = true;
                    axisPolar.m_bIsAngularGridDirty = true;
                }
                // mtyiw is half of the first axis grid diameter. m_dOuterRadSq is the square of
                // half of mtyiu, so 600 px gives 90000.
                float newargarenaWidth = (float)(mtyiv / 2.0);
                mtyiw = newargarenaWidth;
                m_dOuterRadSq = Math.Pow(mtyiu / 2.0, 2.0);
                //refresh transient sectors as well
                if (m_listSectors != null)
                {
                    foreach (ElvaRo.WPF.ChartingMVVM.SeriesPolar.Sector s in m_listSectors)
                    {
                        // Every sector gets its mtyin flag set after the axis diameters change.
                        s.mtyin = true;
                    }
                }
            }
            // The center is captured before the base layout, so the axes are only re-centered when
            // it moved.
            var prevCenter = DrawingCenter;
            base.HandleViewChanged();
            if (prevCenter != DrawingCenter)
            {
                if (m_listAxesPolar != null)
                {
                    foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisPolar axis in m_listAxesPolar)
                    {
                        axis.PointCenter = DrawingCenter;
                    }
                }
            }
            // Series data is invalidated after every layout pass that gets this far, whether or
            // not the center moved.
            if (m_listPolarLineSeries != null)
            {
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar pointLine in m_listPolarLineSeries)
                {
                    pointLine.InvalidateData();
                }
            }
            if (m_listAreaSeriesPolar != null)
            {
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesPolar.AreaSeriesPolar areaSeries in m_listAreaSeriesPolar)
                {
                    areaSeries.InvalidateData();
                }
            }
        }
        #endregion

        #region Zoom API Additions
        public void GetViewCornerValues(int AxisIndex, out PointPolar leftTopCorner, out PointPolar rightBottomCorner)
        {
            // Maps the view's pixel corners (0,0) and ViewSize back to polar values on the chosen
            // axis. A null axis collection raises a plain Exception, and an index past the last
            // axis raises an ArgumentException.
            if (m_listAxesPolar == null)
            {
                throw new Exception("PolarViewHasNoAxesLoaded");
            }
            if (AxisIndex > m_listAxesPolar.Count - 1)
            {
                throw new ArgumentException("AxisIndexOutOfRange");
            }

            ElvaRo.WPF.ChartingMVVM.Axes.AxisPolar axisPolar = m_listAxesPolar[AxisIndex];
            leftTopCorner = axisPolar.CoordToValue(new PointFloat(0f, 0f), false);
            rightBottomCorner = axisPolar.CoordToValue(ElvaRo.Common.InternalExtensions.InternalExtensions.ToChart(ViewSize), false);
        }
        public void GetViewCornerValues(int AxisIndex, out PointPolar leftTopCorner, out PointPolar rightTopCorner, out PointPolar rightBottomCorner, out PointPolar leftBottomCorner)
        {
            if (m_listAxesPolar == null)
            {
                throw new Exception("PolarViewHasNoAxesLoaded");
            }
            if (AxisIndex > m_listAxesPolar.Count - 1)
            {
                throw new ArgumentException("AxisIndexOutOfRange");
            }

            ElvaRo.WPF.ChartingMVVM.Axes.AxisPolar axisPolar = m_listAxesPolar[AxisIndex];
            // The same mapping gives all four corners, with the two mixed corners built from the
            // ViewSize width and height.
            PointFloat rightMarginF = ElvaRo.Common.InternalExtensions.InternalExtensions.ToChart(ViewSize);
            leftTopCorner = axisPolar.CoordToValue(new PointFloat(0f, 0f), false);
            rightTopCorner = axisPolar.CoordToValue(new PointFloat(rightMarginF.X, 0f), false);
            rightBottomCorner = axisPolar.CoordToValue(rightMarginF, false);
            leftBottomCorner = axisPolar.CoordToValue(new PointFloat(0f, rightMarginF.Y), false);
        }
        public void Zoom(PointPolar Corner1, PointPolar Corner2, int AxisIndex = 0)
        {
            if (m_listAxesPolar == null)
            {
                throw new Exception("PolarViewHasNoAxesLoaded");
            }
            if (AxisIndex > m_listAxesPolar.Count - 1)
            {
                throw new ArgumentException("AxisIndexOutOfRange");
            }
            ElvaRo.WPF.ChartingMVVM.Axes.AxisPolar axisPolar = m_listAxesPolar[AxisIndex];
            // Both polar corners become screen coordinates on the chosen axis. The rectangle's
            // width and height are their differences, so they are negative when Corner2 lies left
            // of or above Corner1. FixAspectRatio adjusts the rectangle before mtyjo applies it.
            var corner1 = axisPolar.ValueToCoord(Corner1, false);
            var corner2 = axisPolar.ValueToCoord(Corner2, false);

            RectangleXYF outerRect = new RectangleXYF(corner1.X, corner1.Y, corner2.X - corner1.X, corner2.Y - corner1.Y);
            FixAspectRatio(ref outerRect, true);
            mtyjo(outerRect);
        }
        #endregion

        #region Utils        
        /// <summary>
        /// Sets current zoom center value and disposes the old center value if it is changing.
        /// </summary>
        /// <param name="centerPoint"></param>
        void SetZoomCenter(PointUnitCircle centerPoint)
        {
            // Runs only when a different instance is given. The previous center point is replaced
            // and disposed.
            if (m_pucZoomCenter != centerPoint)
            {
                if (!base.SetZoomCenter(centerPoint, true))
                {
                    // When the base rejects the new center, the new point copies the old values.
                    // The stored center stays the same even though the instance is swapped.
                    centerPoint.SetValues(m_pucZoomCenter);
                }
                PointUnitCircle t = m_pucZoomCenter;
                m_pucZoomCenter = centerPoint;
                m_pucZoomCenter.SetSubNodeOwners(this);
                // The old point is disposed only after the new one has been stored and given this
                // view as owner.
                t.Dispose();
            }
        }
        protected override void HandleMarginsChanged()
        {
            base.HandleMarginsChanged();
        }
        /// <summary>
        /// Creates the default polar axis collection with one axis.
        /// </summary>
        /// <returns></returns>
        public static AxisPolarCollection CreateDefaultPolarAxes()
        {
            // The returned collection holds a single default axis, which PolarAxisAutoPlacement
            // would give a start angle of 0.
            return new AxisPolarCollection() { new ElvaRo.WPF.ChartingMVVM.Axes.AxisPolar() };
        }
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning calls this to create an empty instance of the same type before
            // values are copied into it.
            return new ViewPolar();
        }
        #endregion

        #region Legend box
        #endregion
    }
}
