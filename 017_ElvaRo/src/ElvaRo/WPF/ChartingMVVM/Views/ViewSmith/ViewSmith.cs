/*
 * Implements a Smith chart view on top of ViewSmithBase. The view owns one Smith axis, one Smith
 * data cursor and a zoom center, and connects them to the base view's redraw, zoom, pointer and
 * legend handling. The Axis, ZoomCenter and DataCursor dependency properties feed private mirror
 * fields through their change callbacks, and most members read those fields rather than the
 * properties. Zoom-center changes travel both ways: a new PointSmith is converted and pushed to
 * the screen-space zoom center by SetAxisZoomCenter, and screen-side changes coming from the axis
 * or base view are written back into the same PointSmith object by the two-argument
 * SetMyZoomCenter, with m_bSettingZoomCenter stopping the echo. Construct creates the data cursor,
 * the default zoom center and the axis, and OnDeserialized recreates the zoom center, which is not
 * serialized.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.SeriesSmith;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewSmith
{
    /// <summary>
    /// Serializable Smith Chart View. Essentially inherits the Round View,
    /// since Smith Chart is a select-able kind of a Round View.
    /// </summary>
    [Serializable()]
    public class ViewSmith : ViewSmithBase
    {
        /// <summary>
        /// Delegate to use for handlers that receive the BeforePanning event.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">A BeforePanningSmithEventArgs object that contains the event data.</param>
        [Description("The delegate to use for handlers that receive the BeforePanning event.")]
        public delegate void BeforePanningEventHandler(object sender, BeforePanningSmithEventArgs e);

        /// <summary>
        /// Delegate to use for handlers that receive the Panned event.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">A PannedSmithEventArgs object that contains the event data.</param>
        [Description("The delegate to use for handlers that receive the Panned event.")]
        public delegate void PannedEventHandler(object sender, PannedSmithEventArgs e);

        /// <summary>
        /// Mirror of the Axis dependency property, assigned only in DepPropChanged_Axis and cleared
        /// in Dispose; nearly every member reads this field and checks it for null instead of
        /// calling GetValue.
        /// </summary>
        internal ElvaRo.WPF.ChartingMVVM.Axes.AxisSmith m_Axis;
        /// <summary>
        /// The zoom center is excluded from serialization and rebuilt in OnDeserialized with the
        /// same default (50, 0) that Construct uses.
        /// </summary>
        [NonSerialized]
        private PointSmith m_pntMyZoomCenter;
        /// <summary>
        /// Re-entrancy guard, true only while SetAxisZoomCenter runs SetZoomCenter;
        /// ZoomCenterChanged and NotifyRedrawRequested check it so a push to the screen center is
        /// not fed straight back into the point.
        /// </summary>
        private bool m_bSettingZoomCenter;

        /// <summary>
        /// Handler lists are not serialized, so subscribers are never saved or restored together
        /// with the view.
        /// </summary>
        [NonSerialized]
        private BeforePanningEventHandler m_eventPanSmithBefore;

        [NonSerialized]
        private PannedEventHandler m_eventPanSmithAfter;

        /// <summary>
        /// Mirror of the DataCursor dependency property; also assigned directly by
        /// InitializeDataCursor and SetDataCursor.
        /// </summary>
        internal DataCursor.DataCursorSmith m_dataCursor;

        /// <summary>
        /// Panning is about to start.
        /// </summary>
        [Category("Chart")]
        [Description("Panning is about to start.")]
        public event BeforePanningEventHandler BeforePanning
        {
            // The explicit accessors store handlers in the non-serialized field that
            // FireBeforePanningEvent invokes.
            add { m_eventPanSmithBefore += value; }
            remove { m_eventPanSmithBefore -= value; }
        }

        /// <summary>
        /// Panning has ended.
        /// </summary>
        [Category("Chart")]
        [Description("Panning has ended.")]
        public event PannedEventHandler Panned
        {
            // Stored in the non-serialized field that FirePannedEvent invokes.
            add { m_eventPanSmithAfter += value; }
            remove { m_eventPanSmithAfter -= value; }
        }


        #region DepProps

        /// <summary>
        /// Dependency property declaration for Axis
        /// </summary>
        public static readonly DependencyProperty AxisProperty = DependencyProperty.Register(
            "Axis", typeof(ElvaRo.WPF.ChartingMVVM.Axes.AxisSmith), typeof(ViewSmith), new PropertyMetadata(null, new PropertyChangedCallback(DepPropChanged_Axis)));

        /// <summary>
        /// Pan Smith axis. This is a dependency property.
        /// </summary>
        [Category("Chart")]
        [Description("Gets or sets pan Smith axis. This is a dependency property..")]
        public ElvaRo.WPF.ChartingMVVM.Axes.AxisSmith Axis
        {
            // Assigning a value runs DepPropChanged_Axis, which disposes the previous axis, and a
            // null assignment is replaced there by a freshly built AxisSmith.
            get { return (ElvaRo.WPF.ChartingMVVM.Axes.AxisSmith)GetValue(AxisProperty); }
            set { SetValue(AxisProperty, value); }
        }

        /// <summary>
        /// Dependency property declaration for ZoomCenter
        /// </summary>
        public static readonly DependencyProperty ZoomCenterProperty = DependencyProperty.Register(
            "ZoomCenter", typeof(PointSmith), typeof(ViewSmith), new PropertyMetadata(null, new PropertyChangedCallback(DepPropChanged_ZoomCenter)));

        /// <summary>
        /// View center coordinates
        /// </summary>
        [Category("Chart")]
        [Description("View center coordinates")]
        public PointSmith ZoomCenter
        {
            // Assigning a value runs SetMyZoomCenter, which either zooms the axis to the point or,
            // for a point in default state, copies the current center into it.
            get { return (PointSmith)GetValue(ZoomCenterProperty); }
            set { SetValue(ZoomCenterProperty, value); }
        }


        /// <summary>
        /// Axis value indicator length. This is a dependency property.
        /// </summary>
        [Description("Axis value indicator length. This is a dependency property.")]
        public DataCursor.DataCursorSmith DataCursor
        {
            // Assigning a value runs DepPropChanged_DataCursor, which updates m_dataCursor and
            // requests a redraw.
            get { return (DataCursor.DataCursorSmith)GetValue(DataCursorProperty); }
            set { SetValue(DataCursorProperty, value); }
        }

        /// <summary>
        /// Dependency property declaration for DataCursor.
        /// </summary>
        public static readonly DependencyProperty DataCursorProperty = ChartNode.RegisterDependencyProperty<DataCursor.DataCursorSmith, ViewSmith>(
          nameof(DataCursor),
          null,
          new PropertyChangedCallback(DepPropChanged_DataCursor),
          null,
          null);

        #endregion DepProps



        /// <summary>
        /// Triggered on <see cref="ViewSmith.DataCursor"/> dependency property changed.
        /// </summary>
        /// <param name="source"><see cref="DependencyObject"/> that changed.</param>
        /// <param name="e">.NET arguments.</param>
        internal static void DepPropChanged_DataCursor(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered only for ViewSmith, so the cast always matches the owner
            // type.
            ViewSmith elem = (ViewSmith)source;
            if (e.NewValue != e.OldValue)
            {
                elem.m_dataCursor = (DataCursor.DataCursorSmith)e.NewValue;
                // The view passes itself as both source and arguments, so NotifyRedrawRequested
                // here matches neither the axis branch nor the zoom-center branch and only
                // forwards the request to the base.
                elem.NotifyRedrawRequested(elem, elem, 1024u, null);
            }
        }
        internal static void DepPropChanged_Axis(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ViewSmith view = (ViewSmith)source;
            // Despite its name, this local holds the value being assigned, e.NewValue.
            Axes.AxisSmith oldValue = (Axes.AxisSmith)e.NewValue;
            // Re-assigning the axis that is already active is ignored; anything else, including
            // null, replaces it.
            if (view.m_Axis == oldValue && view.m_Axis != null) return;

            // The outgoing axis is disposed before the new one is attached, so a caller must not
            // keep using an axis it has swapped out.
            if (view.m_Axis != null) view.m_Axis.Dispose();
            // A supplied axis is attached to this view; a null assignment gets a new default axis
            // instead, so m_Axis is never null after this callback runs.
            if (oldValue != null) oldValue.NotifyDependencyPropertyChanged(view);
            else oldValue = new Axes.AxisSmith(view);

            view.m_Axis = oldValue;
            // Cached axis draw data belongs to the previous axis and must be rebuilt before the
            // redraw requested next.
            view.FreeAxisDrawData();
            view.NotifyRedrawRequested(0u, null);
        }
        /// <summary>
        /// Routes every ZoomCenter property change, including null, into the single-argument
        /// SetMyZoomCenter.
        /// </summary>
        private static void DepPropChanged_ZoomCenter(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            (source as ViewSmith).SetMyZoomCenter(e.NewValue as PointSmith);
        }
        /// <summary>
        /// Constructor
        /// </summary>
        public ViewSmith()
          : base()
        {
        }

        /// <summary>
        /// Constructor with owner.
        /// </summary>
        /// <param name="owner"></param>
        public ViewSmith(LightningChart owner)
          : base(owner)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        protected override void Construct()
        {
            // The data cursor is created and set before base construction; the zoom center and
            // axis are created after it.
            InitializeDataCursor();
            base.Construct();
            // Default zoom center of real part 50 and imaginary part 0, the same value
            // OnDeserialized restores.
            m_pntMyZoomCenter = new PointSmith(50, 0, ownerForDp: this);
            // SetCurrentValue changes the effective value from its null default, which fires
            // DepPropChanged_Axis; that callback is what actually assigns m_Axis.
            SetCurrentValue(AxisProperty, new Axes.AxisSmith(this));
        }
        internal override void InitializeDataCursor()
        {
            m_dataCursor = new DataCursor.DataCursorSmith(this);
            SetCurrentValue(DataCursorProperty, m_dataCursor);
        }
        [System.Runtime.Serialization.OnDeserialized()]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // m_pntMyZoomCenter is null after deserialization because it is marked NonSerialized,
            // and later zoom-center code dereferences it.
            m_pntMyZoomCenter = new PointSmith(50, 0, ownerForDp: this);
        }

        /// <summary>
        /// Dispose all alocated resources, not client managed memory.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Owned objects are disposed only on an explicit Dispose; on the finalizer path the
            // references are just dropped below.
            if (disposing)
            {
                if (m_Axis != null)
                {
                    m_Axis.Dispose();
                    m_Axis = null;
                }
                if (m_dataCursor != null)
                {
                    // The cursor is not nulled here because the unconditional assignments below
                    // clear all three references on both paths.
                    m_dataCursor.Dispose();
                }
                m_pntMyZoomCenter?.Dispose();
            }
            m_pntMyZoomCenter = null;
            m_Axis = null; // This MUST NOT BE REMOVED! Both connection ways needed
            m_dataCursor = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// For optimization. Marks that current DrawData from axis must be recalculated.
        /// </summary>
        internal override void FreeAxisDrawData()
        {
            // Only marks the axis draw data for recalculation; nothing is rebuilt until the next
            // render.
            if (m_Axis != null) m_Axis.FreeDrawData();
        }


        /// <summary>
        /// Frees up distributable DrawDatas.
        /// </summary>
        /// <param name="axis"></param>
        internal override void FreeDistributableDrawData(bool axis = false)
        {
            // A true argument frees the cursor's x-axis draw data, false its y-axis draw data; the
            // base then frees its own.
            if (m_dataCursor != null) m_dataCursor.FreeDrawData(axis ? ElvaRo.WPF.ChartingMVVM.DataCursor.DataCursor.CursorAxis.xAxis : ElvaRo.WPF.ChartingMVVM.DataCursor.DataCursor.CursorAxis.yAxis);
            base.FreeDistributableDrawData(axis);
        }



        /// <summary>
        /// Notify from child dependency property
        /// </summary>
        /// <param name="owner">The new owner node</param>
        internal override bool NotifyDependencyPropertyChanged(IChartNodeInt owner)
        {
            // The chart reference is captured before the base call so that a change of owning
            // chart can be detected afterwards.
            LightningChart lightningChart = m_lightningChart;
            bool bSetRedraw = base.NotifyDependencyPropertyChanged(owner);
            bool viewChanged = (lightningChart != m_lightningChart);

            // Each child's report is ORed in, so a redraw is requested if the base, the axis or
            // the zoom center asks for one.
            if (m_Axis != null) bSetRedraw |= m_Axis.NotifyDependencyPropertyChanged(this);

            if (m_pntMyZoomCenter != null) bSetRedraw |= m_pntMyZoomCenter.NotifyDependencyPropertyChanged(this);

            // Moving to another chart changes view metrics, so sizes, radii and series draw data
            // are recalculated.
            if (viewChanged) HandleViewChanged();
            return bSetRedraw;
        }



        /// <summary>
        /// Forwards request to redraw to Base. Also connects objects of different depedency properties.
        /// </summary>
        internal override void NotifyRedrawRequested(object source, object e, uint mfcode, string desc)
        {
            // Requests raised by the axis resync the zoom-center point from the screen-space
            // center.
            if (source == m_Axis)
            {
                // The net effect is that the 524288 bit never passes on with a request from the
                // axis: when it is set the condition holds and the bit is cleared, and when it is
                // clear the mask changes nothing.
                if ((mfcode & 1024u) != 0 || (mfcode & 524288u) != 0)
                {
                    mfcode &= ~524288u;
                }
                SetMyZoomCenter(m_pntMyZoomCenter, m_pucZoomCenter);
            }
            // A change raised by the zoom-center point itself, such as a user editing its value,
            // is pushed to the axis, unless SetAxisZoomCenter is already running.
            if (e == m_pntMyZoomCenter)
            {
                if (m_bSettingZoomCenter == false)
                {
                    // Suspending chart changes batches the zoom into one update, which
                    // ResumeChanges(true) releases.
                    m_lightningChart.SuspendChanges();
                    SetAxisZoomCenter(m_pntMyZoomCenter);
                    m_lightningChart.ResumeChanges(true);
                }
            }

            // Whatever was synchronized above, the request always reaches the base view.
            base.NotifyRedrawRequested(source, e, mfcode, desc);
        }

        protected override double CalcRadius(double zoomFactor)
        {
            // Without an axis there is nothing to size the circle by, so the radius is 0.
            if (m_Axis == null) return 0;
            Utils.Log("Smith CalcRadius: naturalD: {0}, C1: {1}, zf: {2}", m_fDiameterNaturalPx, CalcRadius(zoomFactor, m_Axis), zoomFactor);
            // The two-argument overload is evaluated twice per call, once for the log line and
            // once for the result.
            return CalcRadius(zoomFactor, m_Axis);
        }



        /// <summary>
        /// Recalculates view dependent properties after view size has been changed. Called when
        /// ArrangeOverride has been executed.
        /// </summary>
        protected override void HandleViewChanged()
        {
            // Axis-dependent metrics are skipped while no axis is attached; the base recalculation
            // still runs.
            if (m_Axis != null)
            {
                Axes.AxisSmith axis = m_Axis;
                // Example: a natural diameter of 400 px with m_dZoomScale 1.5 gives diamD 600.
                double diamD = (m_fDiameterNaturalPx * m_dZoomScale);

                double zoomedRadiusAllowingLabels = axis.CalcMinZoomedRadius(diamD); // Calc the mindiameter which allows all the axis' labels to get drawn
                // The value returned by CalcMinZoomedRadius is stored in the diameter field and
                // halved for the float radius field.
                m_dZoomedDiameterAllowingLabels = zoomedRadiusAllowingLabels;
                m_fZoomedRadiusAllowingLabels = (float)(m_dZoomedDiameterAllowingLabels / 2);
                // Update axis with certain data:
                axis.m_myZoomedRadiusAllowingLabels = zoomedRadiusAllowingLabels; // zoomable radius possible


                // An infinite result aborts the layout with an ArgumentException before any later
                // field is updated.
                if (double.IsInfinity(m_dZoomedDiameterAllowingLabels))
                {
                    throw new ArgumentException("Smith view diameter cannot be zero.");
                }

                // diameter of content area circle, i.e. the space which axis ALWAYS keeps in view
                m_dContentDiameter = diamD;
                // Stores the squared outer radius so point-in-circle tests avoid a square root;
                // with diamD 600 this is 300² = 90000.
                m_dOuterRadSq = Math.Pow(m_dContentDiameter / 2D, 2D);

                // Records the current diameter-axis-line visibility and flags both the axis
                // visibility and the content mask for rebuilding.
                m_Axis.m_bDiamAxisLineWasVisible = m_Axis.m_bDiamAxisLineVisible;
                m_Axis.m_bAxisVisibilityChanged = true;
                m_bContentMaskDirty = true;
            }

            // The base recalculates the screen zoom center, which is read only after this call.
            base.HandleViewChanged();

            CheckCornerInitialization();

            if (m_Axis != null)
            {
                // Links the axis to the screen zoom center just computed by the base.
                m_Axis.m_zoomConnectionCenter = m_pntZoomCenterPx;
            }
            // Every Smith line series must recompute its screen coordinates because the circle
            // geometry may have changed.
            if (m_listSmithLineSeries != null)
            {
                foreach (PointLineSeriesSmith pointLine in m_listSmithLineSeries)
                    pointLine.m_bHasToRecalculateDrawData = true;
            }
        }


        protected override void UserDeviceCheckStarting()
        {
            // Resets the axis hover state before the base runs its pointer checks; m_Axis must be
            // non-null here because it is dereferenced without a check.
            m_Axis.m_mouseOverState = Axes.AxisRoundBase.AxisMouseOverState.None;
            base.UserDeviceCheckStarting();
        }

        protected override bool HandleDeviceMoved(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool front = true)
        {
            switch (type)
            {
                case View2D.ObjectType.eAxis:
                    Axes.AxisSmithBase axisSmith = m_Axis;
                    // If the axis is already the object that handled this device event, it is not
                    // offered the move a second time.
                    if (axisSmith != mibHandled)
                    {
                        if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, axisSmith))
                            return true;
                    }
                    break;
            }

            return base.HandleDeviceMoved(type, eventArguments, bIsOutsideGraphArea, mibHandled, true);
        }

        protected override bool DeviceButtonDownCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, bool front = true)
        {
            switch (type)
            {
                case View2D.ObjectType.eAxis:
                    Axes.AxisSmithBase axisSmith = m_Axis;
                    // The axis takes part in button-down handling when it is visible, or when both
                    // its diameter line and angular circle are hidden.
                    if (axisSmith.m_bVisible || (!axisSmith.m_bDiamAxisLineVisible && !axisSmith.m_bAngularAxisCircleVisible))
                    {
                        if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, axisSmith))
                            return true;
                    }
                    break;
            }

            return base.DeviceButtonDownCheck(type, eventArguments, bIsOutsideGraphArea);
        }

        protected override void DeviceButtonUpCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit, bool front = true)
        {
            switch (type)
            {
                case View2D.ObjectType.eAxis:
                    Axes.AxisSmithBase axisSmith = m_Axis;
                    // Same eligibility rule as button-down; a handler that sets bExit ends
                    // processing before the base runs.
                    if (axisSmith.m_bVisible || (!axisSmith.m_bDiamAxisLineVisible && !axisSmith.m_bAngularAxisCircleVisible))
                    {
                        HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, axisSmith);
                        if (bExit) return;
                    }
                    break;
            }

            base.DeviceButtonUpCheck(type, eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit);
        }

        protected override bool DeviceButtonClickCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, bool Front = true)
        {
            // The base gets the first chance at the click; the axis is tested only if the base
            // does not handle it.
            if (base.DeviceButtonClickCheck(type, eventArguments, eventType, bIsOutsideGraphArea, Front)) return true;

            switch (type)
            {
                case View2D.ObjectType.eAxis:
                    // Hit-tests the pointer against the axis; any location other than outside
                    // counts as an axis click and is recorded as the last interesting object.
                    m_Axis.CheckMouseDevice(eventArguments, eventType, Views.ViewRound.MarginSettingType.AllInnerMargins, false, bIsOutsideGraphArea, false);
                    if (m_Axis.MouseLocation != Axes.Axis.AxisMouseLocation.outside)
                    {
                        m_interactiveDeviceState.LastInterestingObjectArea_Axis = m_Axis;
                        return true;
                    }
                    break;
            }
            return false;
        }

        #region Event handling-----------------------------------------------------

        /// <summary>
        /// Fires BeforePanning event
        /// </summary>
        /// <param name="newCenter">New zoom center</param>
        /// <returns>true if panning is to be cancelled</returns>
        protected override bool FireBeforePanningEvent(PointUnitCircle newCenter)
        {
            // With no subscriber or no axis nothing is computed and panning proceeds (false).
            if (m_eventPanSmithBefore != null && m_Axis != null)
            {
                // Converts the angle of the proposed unit-circle center into a Smith value and
                // expresses it in the axis reference value so it matches ZoomCenter.
                PointSmith newPos = m_Axis.CoordToValuePolar(PointMath.ToPointRound(newCenter.GetAngle()));
                newPos.SetRefValue(m_Axis.m_dRefValue);
                var eventToFire = new BeforePanningSmithEventArgs()
                {
                    Cancel = false,
                    NewValue = newPos,
                    OldValue = m_pntMyZoomCenter
                };
                m_eventPanSmithBefore(this, eventToFire);
                // A handler that sets Cancel makes this return true, and the base treats that as
                // cancelling the pan.
                return eventToFire.Cancel;
            }
            return false;
        }

        protected override bool FirePannedEvent(PointUnitCircle oldCenter)
        {
            if (m_eventPanSmithAfter != null && m_Axis != null)
            {
                // The previous center is converted the same way as in FireBeforePanningEvent;
                // NewValue is the live zoom-center object.
                PointSmith oldPanPos = m_Axis.CoordToValuePolar(PointMath.ToPointRound(oldCenter.GetAngle()));
                oldPanPos.SetRefValue(m_Axis.m_dRefValue);
                var eventToFire = new PannedSmithEventArgs()
                {
                    CancelRendering = false,
                    NewValue = m_pntMyZoomCenter,
                    OldValue = oldPanPos
                };
                m_eventPanSmithAfter(this, eventToFire);
                // Returns the handler's CancelRendering choice to the base.
                return eventToFire.CancelRendering;
            }
            return false;
        }
        #endregion Event handling-------------------------------------------------




        #region Channel rendering---------------------------------------------------

        protected override RectangleXYF GetDataBounds()
        {
            PointFloat tl, br;
            br = tl = new PointFloat();
            // The first accepted point initializes both corners; with no accepted points the
            // result is a zero-size rectangle at the origin.
            bool bFirst = true;
            var zoomCenter = m_pntZoomCenterPx;
            // This holds the squared radius, matched against DistanceSquared below, so no square
            // roots are taken.
            var radius = Math.Pow(m_dZoomedDiameterAllowingLabels / 2d, 2d);
            // m_listSmithLineSeries must be non-null here because it is iterated without a check.
            foreach (PointLineSeriesSmith pointLine in m_listSmithLineSeries)
            {
                if (pointLine.IncludeInAutoFit == false) continue;
                foreach (SmithSeriesPoint pnt in pointLine.Points)
                {
                    PointFloat scr = ((Axes.AxisRoundBase)Axis).ValueToCoord(pnt, false);
                    // Points of clipping series that fall outside the zoomed circle do not widen
                    // the bounds.
                    if (pointLine.ClipInsideGraph && PointMath.DistanceSquared(scr, zoomCenter) > radius) continue;

                    if (bFirst)
                    {
                        bFirst = false;
                        tl = br = scr;
                    }
                    else
                    {
                        // Example: screen points (10, 20) and (30, 5) give tl (10, 5) and br (30,
                        // 20), so the rectangle is at (10, 5) with size 20 × 15.
                        if (scr.X < tl.X) tl.X = scr.X;
                        if (scr.Y < tl.Y) tl.Y = scr.Y;
                        if (scr.X > br.X) br.X = scr.X;
                        if (scr.Y > br.Y) br.Y = scr.Y;
                    }
                }
            }

            PointFloat hh = br - tl;


            return new RectangleXYF(tl.X, tl.Y, hh.X, hh.Y);
        }



        /// <summary>
        /// Zoom to the given rectangle
        /// </summary>
        public void Zoom(PointSmith corner1, PointSmith corner2)
        {
            // Without an axis the request is ignored silently.
            if (m_Axis == null) return;

            PointFloat cp1 = m_Axis.ValueToCoord(corner1, false);
            PointFloat cp2 = m_Axis.ValueToCoord(corner2, false);
            // Width and height are cp2 minus cp1, so they are negative when corner2 lies left of
            // or above corner1.
            RectangleXYF zoomRect = new RectangleXYF(cp1.X, cp1.Y, cp2.X - cp1.X, cp2.Y - cp1.Y);
            // The rectangle is adjusted to the aspect ratio before it is applied.
            FixAspectRatio(ref zoomRect, true);
            SetZoomRectangle(zoomRect);
        }

        public void GetViewCornerValues(out PointSmith leftTopCorner, out PointSmith rightBottomCorner)
        {
            // Maps the render-area corners to Smith values; m_Axis must be non-null.
            leftTopCorner = m_Axis.CoordToValue(new PointFloat(0, 0), false);
            rightBottomCorner = m_Axis.CoordToValue(new PointFloat(m_renderSize), false);
        }
        public void GetViewCornerValues(out PointSmith leftTopCorner, out PointSmith rightTopCorner, out PointSmith rightBottomCorner, out PointSmith leftBottomCorner)
        {
            // The four-corner overload converts the render size once and reuses it for each
            // corner.
            var renderSize = PointMath.FromSize(m_renderSize);
            leftTopCorner = m_Axis.CoordToValue(new PointFloat(0, 0), false);
            rightTopCorner = m_Axis.CoordToValue(new PointFloat(renderSize.X, 0), false);
            rightBottomCorner = m_Axis.CoordToValue(renderSize, false);
            leftBottomCorner = m_Axis.CoordToValue(new PointFloat(0, renderSize.Y), false);
        }

        /// <summary>
        /// Sets property.
        /// </summary>
        private void SetMyZoomCenter(PointSmith newValue)
        {
            // Assigning the same instance again does nothing.
            if (newValue != m_pntMyZoomCenter)
            {
                // The axis must exist because the point is resolved against its reference value
                // and coordinates.
                if (m_Axis == null) throw new ArgumentException("Axis not initialized.");
                // A null assignment becomes a point with the axis reference value as real part and
                // 0 as imaginary part.
                if (newValue == null) newValue = new PointSmith(m_Axis.m_dRefValue, 0);

                // A point in default state gets the current zoom center value,
                // otherwise the axis is zoomed to the new point.
                if (newValue.m_bDefaultState)
                {
                    // This allows creating new default state objects per usage
                    newValue.SetValue(m_pntMyZoomCenter.RealValue, m_pntMyZoomCenter.ImgValue);
                }
                else
                {
                    // A non-default point moves the view: SetAxisZoomCenter converts it to a
                    // screen position and zooms there.
                    SetAxisZoomCenter(newValue);
                }

                // The point is attached to this view before it becomes the mirrored center, so its
                // own later edits reach NotifyRedrawRequested.
                newValue.NotifyDependencyPropertyChanged(this);
                m_pntMyZoomCenter = newValue;
            }
        }

        private bool SetAxisZoomCenter(PointSmith pnt)
        {
            if (m_Axis == null)
            {
                throw new ArgumentException("Axis not initialized.");
            }
            // Works on a copy so that converting to the axis reference value does not change the
            // caller's point.
            var pntAngle = new PointSmith(pnt);
            pntAngle.ConvertToRefValue(m_Axis.m_dRefValue);
            PointUnitCircle pntPos = new PointUnitCircle(m_Axis.ValueToCoordp(pntAngle));
            // The guard suppresses the ZoomCenterChanged resync for the duration of the base call.
            m_bSettingZoomCenter = true;
            var didChange = SetZoomCenter(pntPos, true);
            m_bSettingZoomCenter = false;

            if (didChange == false)
            {
                // If the base reports no change, the point is overwritten with the value at the
                // current screen center, so it agrees with what is shown.
                SetMyZoomCenter(pnt, m_pucZoomCenter);
            }

            return didChange;
        }

        protected override void ZoomCenterChanged()
        {
            // The base updates the screen center first; the point is then resynced from it unless
            // the change came from SetAxisZoomCenter.
            base.ZoomCenterChanged();

            if (m_Axis == null) return;
            if (m_bSettingZoomCenter) return;

            SetMyZoomCenter(m_pntMyZoomCenter, m_pucZoomCenter);
        }


        private void SetMyZoomCenter(PointSmith newValue, PointUnitCircle zoomCenterScreen)
        {
            if (m_Axis == null) throw new ArgumentException("Axis not initialized.");

            // Converts the angle of the screen-space center back into a Smith value in the axis
            // reference value.
            var pntNewVal = m_Axis.CoordToValuePolar(PointMath.ToPointRound(zoomCenterScreen.GetAngle()));
            pntNewVal.SetRefValue(m_Axis.m_dRefValue);

            // The caller's point is edited in place, and only when it differs, which avoids a
            // needless change notification.
            if (pntNewVal != newValue)
            {
                newValue.SetValue(pntNewVal.RealValue, pntNewVal.ImgValue);
            }
        }
        #endregion Channel rendering------------------------------------------------


        #region Rendering--------------------------------------------------------

        internal override bool HasXYAxes()
        {
            // A Smith view has no rectangular X and Y axes, so it always returns false.
            return false;
        }

        /// <summary>
        /// Dispose axis bitmaps.
        /// </summary>
        internal override void DisposeBitmaps()
        {
            // Releases bitmap fills of annotations, event marker symbols and series title fills,
            // skipping any missing object along the way, then lets the base release its own.
            if (m_listAnnotations != null)
            {
                foreach (Annotations.AnnotationSmith annotation in m_listAnnotations)
                {
                    if (annotation.m_fill != null && annotation.m_fill.m_bitmapFill != null)
                    {
                        annotation.m_fill.m_bitmapFill.DisposeBitmap();
                    }
                }
            }
            if (m_listEventMarkers != null)
            {
                foreach (var eventMarker in m_listEventMarkers)
                {
                    if (eventMarker.m_symbol != null)
                    {
                        eventMarker.m_symbol.DisposeBitmap();
                    }
                }
            }
            if (m_listSmithLineSeries != null)
            {
                foreach (var Series in m_listSmithLineSeries)
                {
                    if (Series.m_title != null && Series.m_title.m_fill != null && Series.m_title.m_fill.m_bitmapFill != null)
                    {
                        Series.m_title.m_fill.m_bitmapFill.DisposeBitmap();
                    }
                }
            }
            base.DisposeBitmaps();
        }
        protected override void HandleMarginsChanged()
        {
            base.HandleMarginsChanged();
        }

        /// <summary>
        /// Calculates space for legend box and updates variables.
        /// </summary>
        internal LegendBoxSmith MeasureLegendBox(float fMaxWidth, LightningChart.TextMeasurer measurer)
        {
            var owner = m_owner as LightningChart;
            // Returns null when the owner is not a LightningChart, because the legend area size
            // comes from the owner.
            if (owner == null) return null;

            // This local refers to the same object as m_legendBox, so both halves of the layout
            // conditions below read the same layout value.
            LegendBoxBase m_propertyLegendBox = m_legendBox;
            // readonly 1D
            List<Views.ViewRound.RoundItemBase> allViewItems = GetAllViewItems();

            #region Estimate size


            List<string> seriesTitles = new List<string>();
            int iMaxCountOfSeriesTitles = 0;
            bool bAnySeriesShown = false;

            // Collect the titles of the series shown in the legend box, as they affect its size
            foreach (Views.ViewRound.RoundItemBase series in allViewItems)
            {
                // Only items shown in the legend box and not flagged as join markers contribute a
                // title.
                if (!series.m_bJoinMarker && series.m_bShowInLegendBox)
                {
                    bAnySeriesShown = true;
                    seriesTitles.Add(series.m_title.m_strTitleText);
                }
            }

            // Estimate how much the series titles take space in the legend box
            if (bAnySeriesShown == true)
            {
                // The title count stays 0 unless at least one item is shown.
                int titleCount = LegendBoxSmith.MeasureSeriesTitleCount(m_legendBox.m_fontSeriesTitle, measurer);
                if (iMaxCountOfSeriesTitles < titleCount) iMaxCountOfSeriesTitles = titleCount;
            }


            // Estimated variables of legend boxes.
            LegendBoxSmith legendBox = new LegendBoxSmith(m_legendBox, measurer, fMaxWidth, iMaxCountOfSeriesTitles);
            #endregion Estimate size


            #region Set variables

            // Horizontal layouts start with all items in one row, each as wide as the widest title
            // plus 4.
            if (m_propertyLegendBox.m_layout == LegendBoxLayout.Horizontal || m_legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
            {
                int iItemCount = 0;
                foreach (string strSeriesTitle in seriesTitles)
                {
                    iItemCount++;
                    MeasureLegendboxTitle(measurer, m_propertyLegendBox, legendBox, strSeriesTitle);
                }

                //  try to find best fit, only use the available rows
                legendBox.m_iItemWidth = (int)legendBox.m_fMaxTitleWidth + 4;
                legendBox.m_iColumnCount = iItemCount;
                legendBox.m_iRowCount = 1;
                // HorizontalRowSpan wraps when one row is wider than the legend area. Example: 6
                // items of width 100 in a 250 px area give rows = ceil(600/250) = 3 and columns =
                // floor(6/3) = 2; since 2 × 3 ≥ 6 no extra row is added.
                if (legendBox.m_iItemWidth * iItemCount > owner.m_iLegendAreaWidth && m_propertyLegendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    legendBox.m_iRowCount = (int)Math.Ceiling(legendBox.m_iItemWidth * iItemCount / (float)Convert.ToDouble(owner.m_iLegendAreaWidth));

                    // The row count is capped at the item count, so a column count of at least 1
                    // follows.
                    if (legendBox.m_iRowCount > iItemCount) legendBox.m_iRowCount = iItemCount;

                    legendBox.m_iColumnCount = (int)Math.Floor(iItemCount / (float)Convert.ToDouble(legendBox.m_iRowCount));
                    if (legendBox.m_iColumnCount > 0)
                    {
                        while ((legendBox.m_iColumnCount * legendBox.m_iRowCount) < iItemCount) legendBox.m_iRowCount += 1;
                    }
                }
            }
            else if (m_propertyLegendBox.m_layout == LegendBoxLayout.Vertical || m_legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
            {
                // Vertical layouts total the item height once per title; this sum is the content
                // height of a single column.
                int expectedColumnWidth = 0;
                foreach (string strSeriesTitle in seriesTitles)
                {
                    MeasureLegendboxTitle(measurer, m_propertyLegendBox, legendBox, strSeriesTitle);
                    expectedColumnWidth += legendBox.m_iItemHeight;
                }
                {
                    int nMarksBarSpaceWidth = 0;
                    int nLegendContentWidth = expectedColumnWidth + nMarksBarSpaceWidth;

                    legendBox.m_iItemWidth = (int)legendBox.m_fMaxTitleWidth + 4;
                    legendBox.m_iColumnCount = 1;
                    // With one column the row count is the content height divided by the item
                    // height, which is 0 when no titles are shown.
                    legendBox.m_iRowCount = (int)(nLegendContentWidth / (float)legendBox.m_iItemHeight);
                    // VerticalColumnSpan wraps when one column is taller than the legend area.
                    // Example: 7 items of height 20 give 140; a 60 px area gives ceil(140/60) = 3
                    // columns and (int)(140/3/20) = 2 rows, and since 3 × 2 < 7 the loop raises
                    // the columns to 4.
                    if (nLegendContentWidth > owner.m_iLegendAreaHeight && m_propertyLegendBox.m_layout == LegendBoxLayout.VerticalColumnSpan) // Let us handle possible width of legend box
                    {
                        //legendBoxColumnCount
                        legendBox.m_iColumnCount = (int)Math.Ceiling(nLegendContentWidth / (float)owner.m_iLegendAreaHeight);

                        legendBox.m_iRowCount = (int)((float)nLegendContentWidth / legendBox.m_iColumnCount / legendBox.m_iItemHeight);
                        if (legendBox.m_iRowCount > 0)
                        {
                            while (legendBox.m_iColumnCount * legendBox.m_iRowCount < nLegendContentWidth / legendBox.m_iItemHeight) legendBox.m_iColumnCount += 1;
                        }
                    }
                }
            }


            // Calculate the legend box margins
            LegendBoxUtils.CalcLegendBoxMargins(owner, m_propertyLegendBox, legendBox.m_iColumnCount, legendBox.m_iItemWidth, legendBox.m_iRowCount, legendBox.m_iItemHeight, out legendBox.m_iMarginLeft, out legendBox.m_iMarginTop, out legendBox.m_iMarginRight, out legendBox.m_iMarginBottom, legendBox.m_position);
            #endregion Set variables

            return legendBox;
        }


        #endregion Rendering-----------------------------------------------------

        /// <summary>
        /// Sets calculated dataCursor value && initializes it:
        /// This is not included to the property system anymore,
        /// but is calculated only when it is needed to prevent useless recalculations.
        /// N.B. Calculated only when view scale has changed.
        /// </summary>
        private void RecalcDataCursor(bool bCalled)
        {
            // With no data cursor attached this does nothing.
            if (m_dataCursor != null)
            {
                m_dataCursor.Recalc(bCalled);
            }
        }

        /// <summary>
        /// Assigns new data cursor to this view and disposes the old one.
        /// </summary>
        /// <param name="cursor">New cursor.</param>
        internal void SetDataCursor(DataCursor.DataCursorSmith cursor)
        {
            // The outgoing cursor is disposed only when a different cursor replaces it, so passing
            // the current cursor again keeps it alive.
            if (m_dataCursor != null && m_dataCursor != cursor)
            {
                m_dataCursor.Dispose();
            }
            m_dataCursor = cursor;

            if (m_dataCursor != null)
            {
                // A non-null cursor is attached to this view; passing null only detaches.
                m_dataCursor.NotifyDependencyPropertyChanged(this);
            }
        }
        internal override DataCursor.DataCursor GetDataCursor()
        {
            // Returns the mirror field, which is null after Dispose.
            return m_dataCursor;
        }

        #region DataCollection<ChartNode>.NodeBase

        /// <summary>
        /// Returns new instance from this type.
        /// </summary>
        /// <returns>New instance from this type.</returns>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning calls this to create the blank instance it copies values into; the
            // parameterless constructor is used.
            return new ViewSmith();
        }
        #endregion DataCollection<ChartNode>.NodeBase
    }
}
