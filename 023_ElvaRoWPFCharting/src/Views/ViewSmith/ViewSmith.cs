/*
 * Implements the Smith-chart view. It owns one Smith axis, a data cursor and a zoom-center point,
 * and keeps the zoom center in step with the unit-circle center that the base view pans and zooms.
 * Setting ZoomCenter converts the Smith value to a unit-circle point and asks the base to move
 * there. When the base moves the center instead, ZoomCenterChanged converts back and writes the
 * value into the same PointSmith, and the m_bSettingZoomCenter flag stops these two directions
 * from calling each other. HandleViewChanged derives the axis radius from the natural diameter and
 * the zoom scale. Moves and presses on the view are offered to the axis before the base handlers
 * run, while clicks go to the base first.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media.Effects;
using System.Windows.Input;
using ElvaRo.WPF.Charting.TypeConverters;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.DataCursor;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo;
using ElvaRo.WPF.Charting.Series3D;
using ElvaRo.WPF.Charting.SeriesSmith;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.Views.ViewRound;
using ElvaRo.WPF.Charting.Views.ViewPolar;

namespace ElvaRo.WPF.Charting.Views.ViewSmith
{
    /// <summary>
    /// Smith chart's view (zoomable and panable graph area).
    /// </summary>        
    [Serializable, TypeConverter(typeof(GeneralTypeConverter))]
    public class ViewSmith : ViewSmithBase
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal double m_fRadius;
        /// <summary>
        /// Single-precision value set by HandleViewChanged to half of m_fRadius.
        /// </summary>
        internal float m_fRadiusF;
        /// <summary>
        /// Pixel diameter of the outer circle, equal to the natural diameter times the zoom scale;
        /// the square of half of it is stored in m_dOuterRadSq.
        /// </summary>
        internal double m_pxOuterRad;

        #region Events & delegates

        /// <summary>
        /// The delegate to use for handlers that receive the Panned event.
        /// </summary>            
        [Description("The delegate to use for handlers that receive the Panned event.")]
        public delegate void PannedEventHandler(object sender, PannedSmithEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the BeforePanning event.
        /// </summary>            
        [Description("The delegate to use for handlers that receive the BeforePanning event.")]
        public delegate void BeforePanningEventHandler(object sender, BeforePanningSmithEventArgs e);

        /// <summary>
        /// Panning is about to start
        /// </summary>
        [Category("Chart"),
        Description("Panning is about to start.")]
        [field: NonSerialized]
        public event BeforePanningEventHandler BeforePanning;

        /// <summary>
        /// Panning has ended.
        /// </summary>
        [Category("Chart"),
        Description("Panning has ended.")]
        [field: NonSerialized]
        public event PannedEventHandler Panned;
        #endregion

        #region Fields
        /// <summary>
        /// Owned Smith axis. Construct assigns null through the Axis setter, and the setter then
        /// creates a default AxisSmith.
        /// </summary>
        internal AxisSmith m_Axis;
        /// <summary>
        /// View center which matches with system.
        /// </summary>
        [NonSerialized]
        private PointSmith m_ZoomCenter;

        /// <summary>
        /// True only while ForceViewZoomCenter pushes a new center into the base, so
        /// ZoomCenterChanged and OnPropertyChanged do not convert that center back and recurse.
        /// </summary>
        private bool m_bSettingZoomCenter;

        /// <summary>
        /// Owned by this view; disposed on Dispose or when SetDataCursor is given a different
        /// cursor.
        /// </summary>
        internal DataCursorSmith m_dataCursor;
        #endregion

        #region Construction
        /// <summary>
        /// Constructor.
        /// </summary>
        public ViewSmith()
            : base()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        public ViewSmith(LightningChart owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Construct.
        /// </summary>
        protected override void Construct()
        {
            CreateDataCursor();
            base.Construct();

            // Default center is real part 50 and imaginary part 0, with this view passed in.
            m_ZoomCenter = new PointSmith(50, 0, this);
            // Assigning null through the setter creates a default AxisSmith, syncs properties and
            // recomputes the view geometry.
            Axis = null;
        }
        /// <summary>
        /// Make data cursor.
        /// </summary>
        internal override void CreateDataCursor()
        {
            m_dataCursor = new DataCursorSmith(this);
        }
        /// <summary>
        /// OnDeserialized.
        /// </summary>
        /// <param name="context"></param>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // The zoom center is not serialized, so after deserialization it is reset to the same
            // 50 + 0j default that Construct uses.
            m_ZoomCenter = new PointSmith(50, 0, this);
        }

        /// <summary>
        /// Dispose class, usually from Dispose() and destructor.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                #region Dispose
                if (m_Axis != null)
                {
                    m_Axis.Dispose();
                    m_Axis = null;
                }

                if (m_dataCursor != null)
                    m_dataCursor.Dispose();
                #endregion

                #region Dispose data
                m_ZoomCenter._Dispose(); 
                #endregion
            }

            // References are cleared in both the explicit and the finalizer disposal paths before
            // the base class disposes its own state.
            m_ZoomCenter = null;
            m_Axis = null;
            m_dataCursor = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Free draw data.
        /// </summary>
        internal override void FreeDrawData()
        {
            // Only the axis draw data is released here.
            if (m_Axis != null) m_Axis.FreeDrawData();
        }

        /// <summary>
        /// Free draw data related to data cursor.
        /// </summary>
        internal override void FreeDataCursorDrawData(bool pixelChangeOnly = false)
        {
            // A pixel-only change frees just the pixel-dependent cursor data; otherwise all of the
            // cursor's draw data is freed.
            if (m_dataCursor != null) m_dataCursor.FreeDrawData(pixelChangeOnly ? FreeDrawDataLevel.PixelChange : FreeDrawDataLevel.All);
        }
        #endregion

        #region Default
        internal override bool SetNewParent(IChartNodeInt parent)
        {
            var origParent = (IChartNodeInt)this.m_Chart;
            // The parent is read before base.SetNewParent so that a change of chart can be detected
            // afterwards.
            bool bPropertiesChanged = base.SetNewParent(parent);

            // A different m_Chart after the base call means the view has moved to another chart,
            // so the geometry is recomputed below.
            bool bParentChanged = (origParent != this.m_Chart);

            // Child objects are re-parented to this view, and their change flags are OR-ed into
            // the result.
            if (m_Axis != null)
                bPropertiesChanged |= m_Axis.SetNewParent(this);

            if (m_ZoomCenter != null)
                bPropertiesChanged |= m_ZoomCenter.SetNewParent(this);

            if (bParentChanged) HandleViewChanged();
            return bPropertiesChanged;
        }
        #endregion
        #region Sync properties
        /// <summary>
        /// Sync properties in case of owner changed property.
        /// </summary>
        /// <param name="src">Who sent the sync event.</param>
        /// <param name="dest">Who receives the sync event.</param>
        /// <param name="objectState">Owner's state-bits.</param>
        /// <param name="propertyNameThatWasChanged">Property name, if state includes property changed.</param> 
        internal override void OnPropertyChanged(object src, object dest, UInt32 objectState, string propertyNameThatWasChanged)
        {
            // A change raised by the axis clears bit 524288 from the state before it is passed on,
            // and then refreshes the Smith zoom-center value from the current unit-circle center.
            if (src == m_Axis)
            {
                if ((objectState & (uint)1024) != 0 || (objectState & (uint)524288) != 0)
                    objectState &= ~(uint)524288;

                // Axis zoom, refresh posZoomCenter
                SetZoomCenter(m_ZoomCenter, m_pucZoomCenter);
            }

            // A direct change to the zoom-center point (not one made from ForceViewZoomCenter)
            // turns the cursor off, moves the view to the new center, then turns the cursor back
            // on.
            if (dest == m_ZoomCenter && !m_bSettingZoomCenter)
            {
                m_Chart.CursorOff();

                ForceViewZoomCenter(m_ZoomCenter);               
                m_Chart.CursorOn(true);
            }

            base.OnPropertyChanged(src, dest, objectState, propertyNameThatWasChanged);
        }
        #endregion

        #region Map display
        /// <summary>
        /// Calculate radius by zoom factor, used outside class only.
        /// </summary>
        /// <param name="zoomFactor"></param>
        /// <returns></returns>
        protected override double CalcRadius(double zoomFactor)
        {
            // Without an axis there is no value scale, so 0 is returned.
            if (m_Axis == null)
                return 0;

            DebugMe.WriteLine("PicDiam=" + m_fDiameterNaturalPx + " - ZoomRadius=" + CalcRadius(zoomFactor, m_Axis) + " - Zoom=" + zoomFactor);
            return CalcRadius(zoomFactor, m_Axis);
        }
        /// <summary>
        /// Handle parameters' change and recalculate view dependent variables.
        /// </summary>
        protected override void HandleViewChanged()
        {
            if (m_Axis != null)
            {
                var axis = m_Axis;
                // Worked example: a natural diameter of 400 px and a zoom scale of 1.5 give
                // pixelRad 600. The axis converts 600 to a value radius, m_fRadiusF becomes half
                // of that radius, and m_dOuterRadSq becomes 300² = 90000.
                double pixelRad = m_fDiameterNaturalPx * m_dZoomScale;

                double radius = axis.CalcRadByValue(pixelRad);
                m_fRadius = radius;
                m_fRadiusF = (float)(m_fRadius / 2.0);
                
                axis.m_fAxisRadius = radius;
                // The axis already holds the radius when an infinite value stops the update with
                // an exception.
                if (double.IsInfinity(m_fRadius))
                    throw new ArgumentException("Radius is infinity");
                m_pxOuterRad = pixelRad;
                m_dOuterRadSq = Math.Pow(m_pxOuterRad / 2.0, 2);

                // The angular axis line takes the diameter line's visibility, and angular values
                // are switched on each time the view changes.
                m_Axis.m_bAngularAxisLineVisible = m_Axis.m_bDiamAxisLineVisible;
                m_Axis.m_bAngularAxisValuesVisible = true;

                // The circle size may have changed, so the content mask is marked for rebuilding.
                this.m_bContentMaskDirty = true;
            }

            base.HandleViewChanged();

            // The graph area is rebuilt after the base has updated the view state, and only then
            // does the axis take DrawingCenter as its unit-circle center.
            BuildGraphArea();

            if (m_Axis != null)
                m_Axis.m_asblUnitCircle = DrawingCenter;

            // Each Smith line series is flagged as changed by view zoom, so its zoom-dependent
            // state is recomputed.
            if (m_listSmithLineSeries != null)
                foreach (PointLineSeriesSmith ls in m_listSmithLineSeries)
                    ls.Changed_ViewZoom_or_Part_not_in_zoom = true;
        }

        /// <summary>
        /// Device moved
        /// </summary>
        protected override void UserDeviceCheckStarting()
        {
            // The axis hover state is cleared before every device check, so the move handlers can
            // set it afresh.
            m_Axis.m_mouseOverState = AxisRoundBase.MouseOverState.None; // Set here for all

            base.UserDeviceCheckStarting();
        }

        /// <summary>
        /// When device is moved, perform appropriate actions. Shared between deprecated and all protocols.
        /// </summary>
        /// <param name="type">Type of object that was moved/moved over.</param>
        /// <param name="eventArguments">Event arguments.</param>
        /// <param name="bIsOutsideGraphArea">Was device moved outside graph area</param>
        protected override bool HandleDeviceMoved(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool front = true)
        {
            // For the view object, the axis gets the move first unless it is the object that
            // already handled it (mibHandled); a true result ends processing before the base
            // handler.
            switch (type)
            {
                case ObjectType.VIEW:       // First check border stuff
                    {
                        AxisSmithBase objOut = m_Axis;
                        // Handle everything but mib
                        if (objOut != mibHandled)
                            if (this.HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, objOut))

                                return true;

                        break;
                    }

            }

            return base.HandleDeviceMoved(type, eventArguments, bIsOutsideGraphArea, mibHandled, true);
        }

        /// <summary>
        /// Device button is down
        /// </summary>
        /// <param name="type"></param>
        /// <param name="eventArguments"></param>
        /// <param name="bIsOutsideGraphArea"></param>
        /// <param name="front"></param>
        /// <returns></returns>
        protected override bool DeviceButtonDownCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, bool front = true)
        {
            switch (type)
            {
                case ObjectType.VIEW:       // First check border stuff
                    {
                        var axis = m_Axis;
                        // The axis is offered the press when it is visible, or when both its
                        // diameter line and its angular circle are hidden.
                        if (axis.m_bVisible || ( !axis.m_bDiamAxisLineVisible && !axis.m_bAngularAxisCircleVisible) )
                            if (this.HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, axis))

                                return true;
                        break;
                    }
            }

            return base.DeviceButtonDownCheck(type, eventArguments, bIsOutsideGraphArea, true);
        }

        /// <summary>
        /// Device button is moved down
        /// </summary>
        protected override void DeviceButtonUpCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit, bool front = true)
        {
            switch (type)
            {
                case ObjectType.VIEW:       // First check border stuff
                    {
                        var axis = m_Axis;
                        // The same visibility rule as for presses; if the axis sets bExit, the
                        // base handler is skipped.
                        if (axis.m_bVisible || (!axis.m_bDiamAxisLineVisible && !axis.m_bAngularAxisCircleVisible))
                        {

                            this.HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, axis);
                            if (bExit)
                                return;
                        }
                        break;
                    }

            }
            base.DeviceButtonUpCheck(type, eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, true);
        }

        /// <summary>
        /// Device button is clicked down and then released.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="eventArguments"></param>
        /// <param name="eventType"></param>
        /// <param name="bIsOutsideGraphArea"></param>
        /// <param name="Front"></param>
        protected override bool DeviceButtonClickCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, bool Front=true)
        {
            // Base click handling runs first. Only if the base declines does the axis see a
            // left-button click, and a hovered axis then becomes the chart's click-highlight
            // object.
            if (base.DeviceButtonClickCheck(type, eventArguments, eventType, bIsOutsideGraphArea, Front))
                return true;

            switch (type)
            {
                case ObjectType.VIEW:       // First check border stuff
                    {
                        m_Axis.OnVisibleButtonClick(eventArguments, eventType, MouseButton.Left, false, bIsOutsideGraphArea, false);

                        if (m_Axis.m_mouseOverState != AxisRoundBase.MouseOverState.None)
                        {
                            ChartOwner.m_miClickHighlight = m_Axis;
                            return true;
                        }
                        break;
                    }

            }

            return false;
        }
        #region Changes

        /// <summary>
        /// Fire BeforePanning event
        /// <para>returns true, if panning should NOT be done</para>
        /// </summary>
        /// <param name="newCenter">New view center.</param>
        /// <returns></returns>
        protected override bool FireBeforePanningEvent(PointUnitCircle newCenter)
        {

            // The proposed unit-circle center is converted through polar form to a Smith value at
            // the axis reference value. Handlers may set Cancel, and true tells the caller not to
            // pan.
            if (BeforePanning != null && m_Axis != null)
            {
                PointSmith newPoint = m_Axis.PolarPointToPointSmith(newCenter.ToRealPoint()._ToPolar());
                newPoint.SetRefValue(m_Axis.m_dRefValue);
                var e = new BeforePanningSmithEventArgs { Cancel = false, NewValue = newPoint, OldValue = m_ZoomCenter };
                BeforePanning(this, e);
                return e.Cancel;
            }
            return false;

        }
        /// <summary>
        /// Fire Panned event
        /// <para>returns true, if it is requested no more rendering operations done for chart</para>
        /// </summary>
        /// <param name="oldCenter">Previous view center.</param>
        protected override bool FirePannedEvent(PointUnitCircle oldCenter)
        {
            // When this runs, m_ZoomCenter already holds the new value, so only the old center is
            // converted; CancelRendering set by handlers is returned to the caller.
            if (Panned != null && m_Axis != null)
            {
                PointSmith oldPoint = m_Axis.PolarPointToPointSmith(oldCenter.ToRealPoint()._ToPolar());
                oldPoint.SetRefValue(m_Axis.m_dRefValue);
                var e = new PannedSmithEventArgs { CancelRendering = false, NewValue = m_ZoomCenter, OldValue = oldPoint };
                Panned(this, e);
                return e.CancelRendering;
            }

            return false;
        }
        #endregion



        #endregion

        #region Behaviour

        /// <summary>
        /// Get data range (x, y, width and height) from data series.
        /// </summary>
        /// <returns>Rectangle area covering all series data. (0,0,0,0) means no data or exception. Otherwose the area is greater when 0.</returns>
        protected override RectangleXYF GetDataBounds()
        {
            // Collects the pixel positions of points in series marked IncludeInAutoFit and keeps
            // the minimum and maximum corners. In clipping series, points farther from
            // DrawingCenter than m_fRadius / 2 are skipped.
            PointFloat rcFPixMin;
            PointFloat rcFPixMax;
            rcFPixMin = rcFPixMax = new PointFloat();

            PointFloat ptTemp;
            bool bFirst = true;
            PointFloat center = this.DrawingCenter.ToChartType();
            // Example: m_fRadius 600 gives radSq 90000, so a point 310 px from the center (96100)
            // is skipped in a clipping series.
            double radSq = Math.Pow(m_fRadius / 2, 2);
           
            foreach (PointLineSeriesSmith ls in m_listSmithLineSeries)
        {
                    if (ls.IncludeInAutoFit)
                        foreach (SmithSeriesPoint point in ls.Points)
                        {
                            ptTemp = ((AxisRoundBase)this.Axis).ValueToCoord(point, false);

                            if (ls.ClipInsideGraph && (ptTemp._DistanceSquared(center) > radSq))
                                continue;
                            // The first accepted point seeds both corners, and each later point
                            // only widens them.
                            if (bFirst)
                                rcFPixMin = rcFPixMax = ptTemp;
                            else
                            {
                                if (ptTemp.X < rcFPixMin.X)
                                    rcFPixMin.X = ptTemp.X;
                                if (ptTemp.Y < rcFPixMin.Y)
                                    rcFPixMin.Y = ptTemp.Y;

                                if (ptTemp.X > rcFPixMax.X)
                                    rcFPixMax.X = ptTemp.X;
                                if (ptTemp.Y > rcFPixMax.Y)
                                    rcFPixMax.Y = ptTemp.Y;
                            }

                            bFirst = false;
                        }
            }



            // If no point was accepted, both corners remain new PointFloat(), so the result is the
            // zero-size rectangle that means no data.
            ptTemp = rcFPixMax - rcFPixMin;

            return new RectangleXYF(rcFPixMin.X, rcFPixMin.Y, ptTemp.X, ptTemp.Y);
        }



        /// <summary>
        /// Position and scale view so that given corners are displayed in view.
        /// </summary>
        public void Zoom(PointSmith corner1, PointSmith corner2)
        {
            if (m_Axis == null)
                return;

            // Both corners are mapped to pixels. The rectangle is then adjusted to the view's
            // aspect ratio, and the base moves and zooms the view to it.
            PointFloat p1 = this.m_Axis.ValueToCoord(corner1, false);
            PointFloat p2 = this.m_Axis.ValueToCoord(corner2, false);
            var newPosSize = new RectangleXYF(p1.X, p1.Y, p2.X - p1.X, p2.Y - p1.Y);

            FixAspectRatio(ref newPosSize, true);

            SetPixelPositionAndZoomLevel(newPosSize);
        }
        #endregion
        #region System Functionality

        /// <summary>
        /// Gets display coordinates for the top-left and bottom-right corners of the view.
        /// </summary>
        /// <param name="leftTopCorner">Value at the top-left corner of the view.</param>
        /// <param name="rightBottomCorner">Value at the bottom-right corner of the view.</param>
        public void GetViewCornerValues(out PointSmith leftTopCorner, out PointSmith rightBottomCorner)
        {
            // Maps pixel (0,0) and the render-area size back to Smith values.
            leftTopCorner     = m_Axis.CoordToValue(new PointFloat(0, 0), false);
            rightBottomCorner = m_Axis.CoordToValue(new PointFloat(m_pxRenderArea), false);
        }

        /// <summary>
        /// Gets display coordinates for the corners of the view.
        /// </summary>
        /// <param name="leftTopCorner">Value at the top-left corner of the view.</param>
        public void GetViewCornerValues(out PointSmith leftTopCorner, out PointSmith rightTopCorner, out PointSmith rightBottomCorner, out PointSmith leftBottomCorner)
        {
            // Each of the four corner pixels of the render area is converted back to a Smith
            // value.
            PointFloat pxOffscreenSize = m_pxRenderArea._ToPointFloat();
            leftTopCorner = m_Axis.CoordToValue(new PointFloat(0, 0), false);
            rightTopCorner = m_Axis.CoordToValue(new PointFloat(pxOffscreenSize.X, 0), false);
            rightBottomCorner = m_Axis.CoordToValue(pxOffscreenSize, false);
            leftBottomCorner = m_Axis.CoordToValue(new PointFloat(0, pxOffscreenSize.Y), false);
        }
        #endregion

        #region ZoomCenter private methods

        private void SetZoomCenter(PointSmith zoomCenter)
        {
            // Assigning the current object does nothing. Null becomes a point at the axis
            // reference value with zero imaginary part. A point still in its default state takes
            // the current center's value, so the view stays where it is; any other point moves the
            // view. The point is then parented to this view and stored.
            if (zoomCenter != m_ZoomCenter)
            {
                if (m_Axis == null)
                    throw new ArgumentException("Smith Viewer: Axis missing");
                if (zoomCenter == null)
                   zoomCenter = new PointSmith(m_Axis.m_dRefValue, 0,null);
                
                if (zoomCenter.m_bDefaultState)
                    zoomCenter.SetValue(m_ZoomCenter.RealValue, m_ZoomCenter.ImgValue);
                else
                    ForceViewZoomCenter(zoomCenter);


                zoomCenter.SetNewParent(this);
                m_ZoomCenter = zoomCenter;
            }
        }
        private bool ForceViewZoomCenter(PointSmith zoomCenter)
        {
            if (m_Axis == null)
                throw new ArgumentException("Smith Viewer: Axis missing");

            // A new PointSmith is built from the argument and its reference value changed to the
            // axis one before it is converted to a unit-circle point.
            PointSmith ztmp = new PointSmith(zoomCenter);
            ztmp.ChangeRefValue(m_Axis.m_dRefValue);
            PointUnitCircle pucNewZoomCenter = new PointUnitCircle(m_Axis.ComplexValueToPointUnitCircle(ztmp));
            // The flag is held only around the base call, so the ZoomCenterChanged callback it
            // triggers returns early.
            m_bSettingZoomCenter = true;
            bool bResult = SetZoomCenter(pucNewZoomCenter, true);
            m_bSettingZoomCenter = false;
            // If the base does not accept the move, the point is rewritten from the current
            // unit-circle center so it matches what the view shows.
            if (!bResult)
                SetZoomCenter(zoomCenter, m_pucZoomCenter);
            return bResult;
        }
        /// <summary>
        /// Called when <see cref="ZoomCenter">zoom center</see> has changed.
        /// </summary>
        protected override void ZoomCenterChanged()
        {
            // The base updates first; the Smith value is then refreshed unless there is no axis or
            // the change came from ForceViewZoomCenter.
            base.ZoomCenterChanged();
            if (m_Axis == null)
                return;

            if (m_bSettingZoomCenter)
                return;

            SetZoomCenter(m_ZoomCenter, m_pucZoomCenter);
        }
        private void SetZoomCenter(PointSmith zoomCenter, PointUnitCircle pointUnitCircle)
        {
            if (m_Axis == null)
                throw new ArgumentException("Smith Viewer: Axis missing");

            // Converts the unit-circle point to polar form and then to a Smith value at the axis
            // reference value. The target is updated in place only when the two differ, so the
            // same PointSmith object is kept.
            PointSmith ztmp = m_Axis.PolarPointToPointSmith(pointUnitCircle.ToRealPoint()._ToPolar());
            ztmp.SetRefValue(m_Axis.m_dRefValue);
            if (ztmp != zoomCenter)
                zoomCenter.SetValue(ztmp.RealValue, ztmp.ImgValue);
        }
        #endregion
        #region Chart mouse interactivity

        /// <summary>
        /// <see cref="DeviceButtonDownCheck(View2D.ObjectType, UserInteractiveDeviceEventArgs, bool, bool)"/>
        /// </summary>
        internal override bool HasActiveMouseButtonDown()
        {
            return false;
        }
        #endregion

        internal override void FreeDataPoints()
        {
            // Releases the bitmap-fill point data of annotations and series titles and the symbol
            // point data of event markers, checking each level for null, before the base frees its
            // own data.
            if (m_listAnnotations != null)
                foreach (AnnotationSmith an in m_listAnnotations)
                {
                    if (an.m_fill != null && an.m_fill.m_bitmapFill != null)
                        an.m_fill.m_bitmapFill.DataPointsFree();
                }

            if (m_listEventMarkers != null)
                foreach (SmithEventMarker em in m_listEventMarkers)
                {
                    if (em.m_symbol != null)
                        em.m_symbol.FreeDataPoints();
                }

            if (m_listSmithLineSeries != null)
                foreach (PointLineSeriesSmith a in m_listSmithLineSeries)
                {
                    if (a.m_title != null && a.m_title.m_fill != null && a.m_title.m_fill.m_bitmapFill != null)
                        a.m_title.m_fill.m_bitmapFill.DataPointsFree();
                }

            base.FreeDataPoints();
        }

        #region Render

        /// <summary>
        /// Handles back margin and net setup (view's back rectangle stuff).
        /// </summary>
        protected override void HandleMarginsChanged()
        {
            base.HandleMarginsChanged();

        }
        #endregion

        #region Legend boxes
        internal LegendBoxItemInfo MakeLegendBoxItemInfoOld(float forcedWidth, LightningChart.GraphicsContext gr)
        {

            // Measures each round item that is not a comment and is shown in the legend box,
            // keeping the widest title. It then lays the titles out in rows or columns for the box
            // layout and asks LegendBoxTools for the final size.
            var chart = OwnerNode as LightningChart;
            if (chart == null)
                return null;  // never should happen

            var box = m_legendBox;
            var persons   = GetRoundItems();
            var iiShift = new List<string>();

            int iMaxDescrLen = 0;

            foreach (RoundItemBase item in persons)
            {
                if (!item.IsComment && item.m_bShowInLegendBox)
                {
                           int len = LegendBoxItemInfo.MeasureString(m_legendBox.m_fontSeriesTitle, gr, item.m_title.m_strTitleText);
                        if (iMaxDescrLen < len)
                            iMaxDescrLen = len;
                    iiShift.Add(item.m_title.m_strTitleText);

                }
            }

            var ii = new LegendBoxItemInfo(m_legendBox, gr, forcedWidth, iMaxDescrLen);

            if (box.m_layout == LegendBoxLayout.Horizontal ||
                box.m_layout == LegendBoxLayout.HorizontalRowSpan)
            {
                int len = 0;
                foreach (string shiftName in iiShift)
                 {
                    len++;
                    ViewBase.DrawItemTitleEx(gr, box, ii, shiftName);
                 }

                // Horizontal layouts start as a single row. For HorizontalRowSpan wider than
                // chart.rbixd, rows = ceil(width × count / rbixd), capped at count, and cols =
                // floor(count / rows), with rows added until rows × cols covers count. Example: 7
                // items, width 24, rbixd 100 gives 168/100, so 2 rows and 3 cols; 6 < 7, so rows
                // becomes 3.
                ii.m_iRowMaxWidth = (int)ii.m_fRowH + 4;
                ii.m_iCols = len;
                ii.m_iRows = 1;
                if (ii.m_iRowMaxWidth * len > chart.rbixd &&
                    (box.m_layout == LegendBoxLayout.HorizontalRowSpan ))
                {
                    ii.m_iRows = (int)Math.Ceiling(ii.m_iRowMaxWidth * (float)len / chart.rbixd);
                    if (ii.m_iRows > len)
                        ii.m_iRows = len;
                    ii.m_iCols = (int)Math.Floor(len / (float)ii.m_iRows);
                    if (0 < ii.m_iCols)
                        while (ii.m_iCols * ii.m_iRows < len)
                            ii.m_iRows++;
                }
            }
            else if (box.m_layout == LegendBoxLayout.Vertical ||
                box.m_layout == LegendBoxLayout.VerticalColumnSpan
                )
            {

                int iVerticalLength = 0;
                foreach (string shiftName in iiShift)
                {
                    ViewBase.DrawItemTitleEx(gr, box, ii, shiftName);
                    // Total length adds ii.m_iColW once per item, read after each DrawItemTitleEx
                    // call.
                    iVerticalLength += ii.m_iColW;
                }
                int iTail =0;
                {

                    int len =
                        iVerticalLength + iTail;
                    ii.m_iRowMaxWidth = (int)ii.m_fRowH + 4;
                    ii.m_iCols = 1;
                    // Vertical layouts use one column of total / m_iColW rows. For
                    // VerticalColumnSpan longer than chart.rbixc, cols = ceil(total / rbixc) and
                    // rows = total / cols / m_iColW, with cols added until cols × rows reaches
                    // total / m_iColW. Example: total 200, m_iColW 20, rbixc 120 gives 2 cols and
                    // 5 rows, and 10 ≥ 10 stops the loop.
                    ii.m_iRows = (int)(len / (float)ii.m_iColW);
                    if (len > chart.rbixc && box.m_layout == LegendBoxLayout.VerticalColumnSpan)
                    {
                        ii.m_iCols = (int)Math.Ceiling(len / (float)chart.rbixc);
                        ii.m_iRows = (int)(len / (float)ii.m_iCols / ii.m_iColW);
                        if (0 < ii.m_iRows)
                            while (ii.m_iCols * ii.m_iRows < len / ii.m_iColW)
                                ii.m_iCols++;
                    }
                }

            }

            // LegendBoxTools derives the pixel size, margin and item info from the computed column
            // and row counts.
            LegendBoxTools.GetRequiredSize(chart, box, ii.m_iCols, ii.m_iRowMaxWidth, ii.m_iRows, ii.m_iColW, out ii.m_ii, out ii.m_unForcedWidth, out ii.m_unForcedHeight, out ii.m_unForcedMargin, ii.m_strTitleText);

            return ii;
        }

        #endregion

        #region Data cursor
        private void ShowDataCursor(bool visible)
        {
            if (m_dataCursor != null)
                m_dataCursor.SetVisible(visible);
        }

        internal void SetDataCursor(DataCursorSmith dataCursor)
        {
            // A different cursor disposes the old one, and the new one is re-parented to this
            // view; unlike the Axis setter, null is stored as it is.
            if (m_dataCursor != null && m_dataCursor != dataCursor)
                m_dataCursor.Dispose();
            m_dataCursor = dataCursor;
            if (m_dataCursor != null)
                m_dataCursor.SetNewParent(this);
        }

        internal override ElvaRo.WPF.Charting.DataCursor.DataCursor GetActiveDataCursor()
        {
            return m_dataCursor;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Smith axis.
        /// </summary>
        [Category("Chart"),
        Description("Smith axis.")]
        public AxisSmith Axis
        {
            get
            {
                return m_Axis;
            }
            set
            {
                // A replaced axis is disposed, and assigning null creates a default AxisSmith
                // owned by this view. Properties are then synced and the view geometry recomputed
                // so the radii match the current axis.
                if (m_Axis != null && m_Axis != value)
                    m_Axis.Dispose();
                m_Axis = value;
                if (m_Axis != null)
                    m_Axis.SetNewParent(this);
                else
                    m_Axis = new AxisSmith(this);
                SyncProperties(this, this, 0, string.Empty);
                HandleViewChanged();
            }
        }

        /// <summary>
        /// View center coordinates.
        /// </summary>
        [Category("Chart"),
        Description("View center coordinates")]
        public PointSmith ZoomCenter
        {
            get
            {
                return m_ZoomCenter;
            }
            set
            {
                // May move the view to the new center, or keep the current center if the point is
                // still in its default state.
                SetZoomCenter(value);
            }
        }

        /// <summary>
        /// Data cursor shows series data value at or near mouse position.
        /// </summary>
        [Category("Chart"),
        Description("Data cursor shows series data value at or near mouse position.")]
        public DataCursorSmith DataCursor
        {
            get
            {
                return m_dataCursor;
            }
            set
            {
                SetDataCursor(value);
                SyncProperties(this, this, 0, string.Empty);
            }
        }
        #endregion
    }
}
