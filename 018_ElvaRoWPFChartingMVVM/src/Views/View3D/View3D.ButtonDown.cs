/*
 * Handles the start of pointer interaction in a 3D chart view. When a device button goes down,
 * DeviceButtonDown offers the event to elements in a fixed priority order: chart title, scroll
 * bars, legend box, annotations (last in the list first) and axis titles. It then offers it to the
 * nearest object hit by a pick ray through the pointer. If nothing consumes the press, the pressed
 * buttons are mapped through the zoom/pan options to a rotate, pan or zoom action, and the
 * matching camera or pan-zoom start state is captured. FindObjectUnderMouseCursor fills a reused
 * list with ray hits and sorts it by distance, and HandleDeviceButtonDownAction records the object
 * that claims the press. IsMouseOverGraphArea tests the stored mouse-down ray against a face plane
 * of the centred graph box.
 */
namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.WPF.ChartingMVVM.Annotations;
    using ElvaRo.WPF.ChartingMVVM.Series3D;
    using ElvaRo.WPF.ChartingMVVM.TypeConverters;
    using SharpDX;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using Axis3DBase = ElvaRo.WPF.ChartingMVVM.Axes.Axis3DBase;

    /// <summary>
    /// 3D view class.
    /// </summary>
    public partial class View3D : View3DBase
    {
        #region --- Hidden methods ---

        /// <inheritdoc/>
        internal override void ResetViewPanAndRotateState()
        {
            base.ResetViewPanAndRotateState();

            // Store the past button action and clear the current status. 
            m_chart.m_view3D.m_userInteractiveDeviceActionStart = m_chart.m_view3D.m_userInteractiveDeviceAction;
            // The current action is saved into the start field before it is cleared; with the two
            // lines swapped, the start field would always receive None.
            m_chart.m_view3D.m_userInteractiveDeviceAction = UserInteractiveDeviceButtonAction3D.None;

            // A camera rotation in progress ends with the release.
            m_chart.m_view3D.m_bRotationInProgress = false;
        }

        /// <summary>
        /// Scales an axis range about its midpoint: a zoom above 1 widens the range and a zoom
        /// below 1 narrows it. Linear axes scale the half-span. Logarithmic axes scale the
        /// exponents of the two bounds instead. Afterwards the dependency properties are synced
        /// from the internal fields.
        /// </summary>
        private void Autozoom(Axis3DBase axis, double zoom)
        {
            if (axis.ScaleType == ScaleType.Linear)
            {
                // Half of the current span. Example: min 0, max 10, zoom 2 gives half-span 5,
                // pivot 5, scaled half-span 10, and a new range of -5..15. With zoom 0.5 the same
                // axis becomes 2.5..7.5.
                double currentZoom = (axis.m_dMaximum - axis.m_dMinimum) / 2d;
                double pivot = axis.m_dMinimum + currentZoom;
                currentZoom *= zoom;
                double zoomMin = pivot - currentZoom;
                double zoomMax = pivot + currentZoom;

                // SetRange is only called when a bound actually changes, so a zoom of exactly 1
                // makes no call.
                if (axis.m_dMinimum != zoomMin || axis.m_dMaximum != zoomMax)
                {
                    axis.SetRange(zoomMin, zoomMax);
                }
            }
            else
            {
                // The exponent of the minimum is divided by zoom and the exponent of the maximum
                // is multiplied by it. Example: base 10, range 10..1000, zoom 2 gives exponents
                // 1/2 and 3*2, so the new range is about 3.16..1,000,000. For a minimum below 1
                // the exponent is negative, so dividing it by zoom moves the minimum up toward 1.
                double temp1 = Math.Log(axis.m_dMinimum, axis.m_dLogBase) / zoom;
                double zoomMin = Math.Pow(axis.m_dLogBase, temp1);

                temp1 = Math.Log(axis.m_dMaximum, axis.m_dLogBase) * zoom;
                double zoomMax = Math.Pow(axis.m_dLogBase, temp1);
                // Math.Pow returns positive infinity when the result exceeds the double range, so
                // the bound is capped at double.MaxValue before it reaches SetRange.
                if (double.IsInfinity(zoomMax))
                {
                    zoomMax = double.MaxValue;
                }

                // The new minimum is never allowed below m_dZeroLogClamp. This keeps a shrinking
                // exponent from driving the lower bound toward zero, where the logarithm is
                // undefined.
                if (zoomMin < axis.m_dZeroLogClamp)
                {
                    zoomMin = axis.m_dZeroLogClamp;
                }

                if (axis.m_dMinimum != zoomMin || axis.m_dMaximum != zoomMax)
                {
                    axis.SetRange(zoomMin, zoomMax);
                }
            }

            // Assign values back to the "real"-dependency property, so its value can be bound to outside, and control templates subscribing to value changes works properly.
            axis.SetCurrentValue(Axis3DBase.MinimumProperty, axis.m_dMinimum);
            // Both property writes run even when SetRange was skipped, so the properties match the
            // fields after every call.
            axis.SetCurrentValue(Axis3DBase.MaximumProperty, axis.m_dMaximum);
        }

        /// <inheritdoc/>
        protected override void RaiseCameraViewChangedEvent()
        {
            // The argument array is only built when a handler is attached. The handler receives
            // the camera, this view and the chart in that order.
            if (_cameraChangedHandler != null)
            {
                m_chart.RaiseEvent(_cameraChangedHandler, new object[] { m_camera, this, m_chart });
            }
        }

        /// <inheritdoc/>
        protected override void RaiseDimensionsChangedEvent()
        {
            if (_dimensionsChangedHandler != null)
            {
                // The box dimensions are passed as width, height and depth, followed by the view
                // and the chart.
                m_chart.RaiseEvent(_dimensionsChangedHandler, new object[] { m_dimensions.m_dWidth, m_dimensions.m_dHeight, m_dimensions.m_dDepth, this, m_chart });
            }
        }

        /// <summary>
        /// Returns true when some element consumes the press or a rotate, pan or zoom interaction
        /// starts. Returns false when either chart reference is null, when no element claims the
        /// press and no action is mapped, or when a zoom is blocked by the inside-graph limit. The
        /// first handler that returns true stops all later checks, so the order of the blocks below
        /// sets the priority.
        /// </summary>
        protected override bool DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            if (m_chart == null || chart == null)
            {
                return false;
            }
            // The base handler's return value is not used here; handling always continues with the
            // 3D checks.
            base.DeviceButtonDown(eventArguments, eventType, chart);

            // Save "device ray", a "ray" projected from the point where the mouse was clicked downm into the direction of the camera's view direction
            m_rayMouseDown = CreatePickRay(new Vector2(m_pnMouseDownCoord.X, m_pnMouseDownCoord.Y));

            // Each element handler receives this flag, so it can tell whether the press happened
            // outside the graph area.
            bool bMouseOutsideGraph = !m_bUserInteractiveDeviceIsOverGraph;
            Double2 chartMousePos = m_chart.m_d2UserInteractiveDeviceEventCoord;
            // The coordinates are truncated to whole pixels for the rectangle tests on the legend
            // box. For example, 120.9 becomes 120.
            int x = (int)chartMousePos.X;
            int y = (int)chartMousePos.Y;
            // This reads the event coordinate from the chart parameter, while chartMousePos reads
            // it from m_chart. It is later used for the pick ray and the rotation start.
            Double2 overWhichGraphDisplay = chart.m_d2UserInteractiveDeviceEventCoord;

            // The chart title has first priority, but only when it is visible and accepts user
            // interaction.
            if (m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction)
            {
                if (HandleDeviceButtonDownAction(eventArguments, bMouseOutsideGraph, m_chart.m_title))
                {
                    return true;
                }
            }

            // Horizontal scroll bars, then vertical ones, are checked before any legend box or 3D
            // content.
            if (HandleHorizontalScrollBarsDeviceButtonDown(eventArguments, eventType, bMouseOutsideGraph))
            {
                return true;
            }

            if (HandleVerticalScrollBarsDeviceButtonDown(eventArguments, eventType, bMouseOutsideGraph))
            {
                return true;
            }

            // The legend box is only considered when it exists, is visible and accepts user
            // interaction.
            if (m_legendBox3D != null && m_legendBox3D.m_bVisible && m_legendBox3D.m_bUserInteraction)
            {
                // The bounds test is inclusive on all four sides. A border rect at X 10 with width
                // 100 accepts x from 10 through 110.
                if (x >= m_legendBox3D.m_borderRect.X && x <= m_legendBox3D.m_borderRect.Right && y >= m_legendBox3D.m_borderRect.Y && y <= m_legendBox3D.m_borderRect.Bottom)
                {
                    m_legendBox3D.mtxgc = null;
                    m_legendBox3D.mtxgb = null;
                    List<SeriesBase3D> listAllSeries = GetAll3DSeries();

                    // Checkbox mode decides which per-series legend handler is called. The first
                    // series that reports the click as handled ends the search.
                    if (m_legendBox3D.m_bShowCheckboxes)
                    {
                        foreach (var series3D in listAllSeries)
                        {
                            // Every 3D series is cast to LegendBoxObject; a series that is not one
                            // would throw InvalidCastException here.
                            if (((LegendBoxObject)series3D).HandleDeviceButtonClickedOnLegendBox(x, y, m_legendBox3D, this))
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        foreach (var series3D in listAllSeries)
                        {
                            if (((LegendBoxObject)series3D).HandleDeviceButtonClickedOnLegendBoxNoCheckBox(x, y, m_legendBox3D, this))
                            {
                                return true;
                            }
                        }
                    }
                }

                // This and the next check sit outside the border-rect test, so they run even when
                // the pointer is outside the legend box rectangle or no series claimed the click.
                if (HandleDeviceButtonDownOnLegendBoxScrollBars(m_legendBox3D, eventArguments, eventType, bMouseOutsideGraph))
                {
                    return true;
                }

                if (HandleDeviceButtonDownAction(eventArguments, bMouseOutsideGraph, m_legendBox3D))
                {
                    return true;
                }
            }

            // iterate over annotations. topmost annotation takes precedence.
            int iAnnotations = m_listAnnotations.Count;
            // Walking backwards means the last entry in m_listAnnotations is offered the press
            // first. With three annotations, indices 2, 1 and 0 are tried in that order.
            if (iAnnotations > 0)
            {
                for (int i = iAnnotations - 1; 0 <= i; i--)
                {
                    var annotation = m_listAnnotations[i];
                    if (HandleDeviceButtonDownAction(eventArguments, bMouseOutsideGraph, annotation))
                    {
                        return true;
                    }
                }
            }

            // Check Axis Titles
            foreach (var axisTitle in GetVisibleAndUserInputableTitles(null))
            {
                // Axis titles come after annotations and before any ray-picked 3D object.
                if (HandleDeviceButtonDownAction(eventArguments, bMouseOutsideGraph, axisTitle))
                {
                    return true;
                }
            }

            // Find the (other) object below the mouse cursor
            m_pickRay = CreatePickRay(new Vector2((float)overWhichGraphDisplay.X, (float)overWhichGraphDisplay.Y));
            // Only a UserInteractiveObject is handed on; a null result, or a hit object of another
            // type, falls through to the button-action mapping below.
            if (FindObjectUnderMouseCursor(eventArguments, m_pickRay) is UserInteractiveObject u && HandleDeviceButtonDownAction(eventArguments, bMouseOutsideGraph, u))
            {
                return true;
            }

            // Primary is checked against the left-button option, Tertiary (button2) against the
            // middle-button option, and Secondary (button3) against the right-button option.
            bool button1IsDown = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary);
            bool button2IsDown = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Tertiary);
            bool button3IsDown = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Secondary);
            // When several pressed buttons map to different actions, the fixed precedence inside
            // GetDefinedUserInteractiveDeviceButtonAction picks the one used.
            UserInteractiveDeviceButtonAction3D action = GetDefinedUserInteractiveDeviceButtonAction(button1IsDown, button2IsDown, button3IsDown);
            if (action == UserInteractiveDeviceButtonAction3D.Rotate)
            {
                // After the rotation starts, the pointer position and the camera's target,
                // position, view and projection matrices, and the three rotation angles are stored
                // as the start state for the drag.
                RotateCamera(overWhichGraphDisplay, eventArguments.PointerId);
                m_userInteractiveDeviceLastPositionForTouch = new ElvaRo.WPF.ChartingMVVM.PointInt((int)overWhichGraphDisplay.X, (int)overWhichGraphDisplay.Y);
                // The camera target is held as doubles and is narrowed to a float Vector3 here.
                m_vPanZoomStartCamTarget = new Vector3((float)m_camera.m_target.m_dX, (float)m_camera.m_target.m_dY, (float)m_camera.m_target.m_dZ);
                m_vPanZoomStartCamLocation = m_camera.relativeViewPos;
                m_matPanZoomStartCamRotation = m_camera.matView;
                m_matPanZoomStartProjection = m_camera.matProjection;
                m_dCamRotationXOnStart = m_camera.m_dRotationX;
                m_dCamRotationYOnStart = m_camera.m_dRotationY;
                m_dCamRotationZOnStart = m_camera.m_dRotationZ;
                return true;
            }
            else if (action == UserInteractiveDeviceButtonAction3D.Pan)
            {
                // Free pan starts without the graph-area test, so it begins even when the ray
                // misses the box.
                StartPanZoom(x, y, action);
                return true;
            }

            // This runs for every remaining action. For the plane pans and the zooms it also
            // stores the ray's intersection point and, for single-axis zoom, the plane used. For
            // None it returns false without changing any field.
            bool isInsideGraph = IsMouseOverGraphArea(action);
            // Plane pans start whether or not the press is inside the graph; isInsideGraph only
            // matters for zoom. Its intersection side effects still take place, though.
            if (action == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ ||
                action == UserInteractiveDeviceButtonAction3D.PanPrimaryXY ||
                action == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ)
            {
                StartPanZoom(x, y, action);
                return true;
            }
            else if (action == UserInteractiveDeviceButtonAction3D.ZoomXY || action == UserInteractiveDeviceButtonAction3D.ZoomXZ ||
                   action == UserInteractiveDeviceButtonAction3D.ZoomYZ || action == UserInteractiveDeviceButtonAction3D.ZoomX ||
                   action == UserInteractiveDeviceButtonAction3D.ZoomY || action == UserInteractiveDeviceButtonAction3D.ZoomZ)
            {
                // This equals "not limited, or inside". With the limit off, zoom always starts.
                // With it on, zoom starts only when the ray hit the box face; otherwise the action
                // fields are cleared.
                if (!m_zoomPanOptions.m_bLimitZoomInsideGraph || (m_zoomPanOptions.m_bLimitZoomInsideGraph & isInsideGraph))
                {
                    StartPanZoom(x, y, action);
                    return true;
                }
                else
                {
                    // Both the start and current actions are reset, so the rejected zoom leaves no
                    // action for later events to act on.
                    this.m_userInteractiveDeviceActionStart = UserInteractiveDeviceButtonAction3D.None;
                    this.m_userInteractiveDeviceAction = UserInteractiveDeviceButtonAction3D.None;
                }
            }

            // Reached for None, for an action that is not handled above, or for a zoom rejected by
            // the inside-graph limit.
            return false;
        }

        /// <summary>
        /// Maps the pressed buttons to one action using the per-button options. Each test pairs
        /// "button pressed" with "that button is configured to this action", because &amp;&amp;
        /// binds tighter than ||. Actions are checked in a fixed order: Rotate, Pan, the three
        /// plane pans, then the six zooms. The first match wins whichever button produced it.
        /// Example: left set to ZoomX and right set to Rotate, both pressed, gives Rotate. A
        /// configured button that is not pressed never counts, and if nothing matches the result is
        /// None.
        /// </summary>
        private UserInteractiveDeviceButtonAction3D GetDefinedUserInteractiveDeviceButtonAction(bool button1IsDown, bool button2IsDown, bool button3IsDown)
        {
            if (button1IsDown && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.Rotate ||
                button2IsDown && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.Rotate ||
                button3IsDown && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.Rotate)
            {
                return UserInteractiveDeviceButtonAction3D.Rotate;
            }
            else if (button1IsDown && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.Pan ||
                button2IsDown && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.Pan ||
                button3IsDown && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.Pan)
            {
                return UserInteractiveDeviceButtonAction3D.Pan;
            }
            else if (button1IsDown && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.PanPrimaryXY ||
                button2IsDown && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.PanPrimaryXY ||
                button3IsDown && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.PanPrimaryXY)
            {
                return UserInteractiveDeviceButtonAction3D.PanPrimaryXY;
            }
            else if (button1IsDown && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ ||
                button2IsDown && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ ||
                button3IsDown && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ)
            {
                return UserInteractiveDeviceButtonAction3D.PanPrimaryXZ;
            }
            else if (button1IsDown && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ ||
                button2IsDown && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ ||
                button3IsDown && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ)
            {
                return UserInteractiveDeviceButtonAction3D.PanPrimaryYZ;
            }
            else if (button1IsDown && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomXY ||
                button2IsDown && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomXY ||
                button3IsDown && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomXY)
            {
                return UserInteractiveDeviceButtonAction3D.ZoomXY;
            }
            else if (button1IsDown && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomXZ ||
                button2IsDown && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomXZ ||
                button3IsDown && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomXZ)
            {
                return UserInteractiveDeviceButtonAction3D.ZoomXZ;
            }
            else if (button1IsDown && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomYZ ||
                button2IsDown && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomYZ ||
                button3IsDown && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomYZ)
            {
                return UserInteractiveDeviceButtonAction3D.ZoomYZ;
            }
            else if (button1IsDown && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomX ||
                button2IsDown && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomX ||
                button3IsDown && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomX)
            {
                return UserInteractiveDeviceButtonAction3D.ZoomX;
            }
            else if (button1IsDown && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomY ||
                button2IsDown && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomY ||
                button3IsDown && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomY)
            {
                return UserInteractiveDeviceButtonAction3D.ZoomY;
            }
            else if (button1IsDown && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomZ ||
                button2IsDown && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomZ ||
                button3IsDown && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomZ)
            {
                return UserInteractiveDeviceButtonAction3D.ZoomZ;
            }

            return UserInteractiveDeviceButtonAction3D.None;
        }

        /// <summary>
        /// Intersects m_rayMouseDown with a face plane chosen by the action and checks that the hit
        /// lies inside the box centred on the origin. Example: width 200 and height 100 accept X in
        /// -100..100 and Y in -50..50. m_zoomPointIntersectStartW receives the intersection point
        /// even when the result is false. Actions without a branch return false.
        /// </summary>
        private bool IsMouseOverGraphArea(UserInteractiveDeviceButtonAction3D action)
        {
            if (action == UserInteractiveDeviceButtonAction3D.ZoomXY || action == UserInteractiveDeviceButtonAction3D.PanPrimaryXY)
            {
                // If the ray does not meet the plane, the whole test fails without a bounds check.
                if (CalcUI3DHoverRayXY(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
                {
                    float dWidth = (float)(m_dimensions.m_dWidth / 2.0);
                    float dHeight = (float)(m_dimensions.m_dHeight / 2.0);
                    if (-dWidth <= m_zoomPointIntersectStartW.X && m_zoomPointIntersectStartW.X <= dWidth && -dHeight <= m_zoomPointIntersectStartW.Y && m_zoomPointIntersectStartW.Y <= dHeight)
                    {
                        return true;
                    }
                }
            }
            else if (action == UserInteractiveDeviceButtonAction3D.ZoomXZ || action == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ)
            {
                if (CalcUI3DHoverRayXZ(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
                {
                    float dWidth = (float)(m_dimensions.m_dWidth / 2.0);
                    float dDepth = (float)(m_dimensions.m_dDepth / 2.0);
                    if (-dWidth <= m_zoomPointIntersectStartW.X && m_zoomPointIntersectStartW.X <= dWidth && -dDepth <= m_zoomPointIntersectStartW.Z && m_zoomPointIntersectStartW.Z <= dDepth)
                    {
                        return true;
                    }
                }
            }
            else if (action == UserInteractiveDeviceButtonAction3D.ZoomYZ || action == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ)
            {
                if (CalcUI3DHoverRayYZ(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
                {
                    float dHeight = (float)(m_dimensions.m_dHeight / 2.0);
                    float dDepth = (float)(m_dimensions.m_dDepth / 2.0);
                    if (-dHeight <= m_zoomPointIntersectStartW.Y && m_zoomPointIntersectStartW.Y <= dHeight && -dDepth <= m_zoomPointIntersectStartW.Z && m_zoomPointIntersectStartW.Z <= dDepth)
                    {
                        return true;
                    }
                }
            }
            else if (action == UserInteractiveDeviceButtonAction3D.ZoomX)
            {
                // Single-axis zoom needs a plane that contains the axis. ZoomX tries XZ first and
                // falls back to XY. m_zoomPlaneForSingleAxis ends up as the last plane the ray
                // intersected, even if that hit was out of bounds, or None if neither was hit.
                m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.None;
                if (CalcUI3DHoverRayXZ(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
                {
                    m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.ZoomXZ;
                    float dWidth = (float)(m_dimensions.m_dWidth / 2.0);
                    float dDepth = (float)(m_dimensions.m_dDepth / 2.0);
                    if (-dWidth <= m_zoomPointIntersectStartW.X && m_zoomPointIntersectStartW.X <= dWidth && -dDepth <= m_zoomPointIntersectStartW.Z && m_zoomPointIntersectStartW.Z <= dDepth)
                    {
                        return true;
                    }
                    else
                    {
                        // The fallback plane is only tried when the XZ hit was outside the box. A
                        // successful XY intersection overwrites both the stored point and the
                        // stored plane.
                        if (CalcUI3DHoverRayXY(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
                        {
                            m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.ZoomXY;
                            float dHeight = (float)(m_dimensions.m_dHeight / 2.0);
                            if (-dWidth <= m_zoomPointIntersectStartW.X && m_zoomPointIntersectStartW.X <= dWidth && -dHeight <= m_zoomPointIntersectStartW.Y && m_zoomPointIntersectStartW.Y <= dHeight)
                            {
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    // When the ray misses XZ entirely, XY is the only candidate.
                    if (CalcUI3DHoverRayXY(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
                    {
                        m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.ZoomXY;
                        float dWidth = (float)(m_dimensions.m_dWidth / 2.0);
                        float dHeight = (float)(m_dimensions.m_dHeight / 2.0);
                        if (-dWidth <= m_zoomPointIntersectStartW.X && m_zoomPointIntersectStartW.X <= dWidth && -dHeight <= m_zoomPointIntersectStartW.Y && m_zoomPointIntersectStartW.Y <= dHeight)
                        {
                            return true;
                        }
                    }
                }
            }
            else if (action == UserInteractiveDeviceButtonAction3D.ZoomY)
            {
                // ZoomY tries the XY plane first and falls back to YZ, following the same rules as
                // ZoomX.
                m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.None;

                if (CalcUI3DHoverRayXY(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
                {
                    m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.ZoomXY;
                    float dWidth = (float)(m_dimensions.m_dWidth / 2.0);
                    float dHeight = (float)(m_dimensions.m_dHeight / 2.0);
                    if (-dWidth <= m_zoomPointIntersectStartW.X && m_zoomPointIntersectStartW.X <= dWidth && -dHeight <= m_zoomPointIntersectStartW.Y && m_zoomPointIntersectStartW.Y <= dHeight)
                    {
                        return true;
                    }
                    else
                    {
                        // Here the YZ check reuses dHeight from the XY attempt and only adds the
                        // depth bound.
                        if (CalcUI3DHoverRayYZ(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
                        {
                            m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.ZoomYZ;
                            float dDepth = (float)(m_dimensions.m_dDepth / 2.0);
                            if (-dDepth <= m_zoomPointIntersectStartW.Z && m_zoomPointIntersectStartW.Z <= dDepth && -dHeight <= m_zoomPointIntersectStartW.Y && m_zoomPointIntersectStartW.Y <= dHeight)
                            {
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    if (CalcUI3DHoverRayYZ(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
                    {
                        m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.ZoomYZ;
                        float dHeight = (float)(m_dimensions.m_dHeight / 2.0);
                        float dDepth = (float)(m_dimensions.m_dDepth / 2.0);
                        if (-dDepth <= m_zoomPointIntersectStartW.Z && m_zoomPointIntersectStartW.Z <= dDepth && -dHeight <= m_zoomPointIntersectStartW.Y && m_zoomPointIntersectStartW.Y <= dHeight)
                        {
                            return true;
                        }
                    }
                }
            }
            else if (action == UserInteractiveDeviceButtonAction3D.ZoomZ)
            {
                // ZoomZ tries the XZ plane first and falls back to YZ. Both planes contain the Z
                // axis.
                m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.None;

                if (CalcUI3DHoverRayXZ(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
                {
                    m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.ZoomXZ;
                    float dWidth = (float)(m_dimensions.m_dWidth / 2.0);
                    float dDepth = (float)(m_dimensions.m_dDepth / 2.0);
                    if (-dWidth <= m_zoomPointIntersectStartW.X && m_zoomPointIntersectStartW.X <= dWidth && -dDepth <= m_zoomPointIntersectStartW.Z && m_zoomPointIntersectStartW.Z <= dDepth)
                    {
                        return true;
                    }
                    else
                    {
                        if (CalcUI3DHoverRayYZ(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
                        {
                            m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.ZoomYZ;
                            float dHeight = (float)(m_dimensions.m_dHeight / 2.0);
                            if (-dDepth <= m_zoomPointIntersectStartW.Z && m_zoomPointIntersectStartW.Z <= dDepth && -dHeight <= m_zoomPointIntersectStartW.Y && m_zoomPointIntersectStartW.Y <= dHeight)
                            {
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    if (CalcUI3DHoverRayYZ(ref m_rayMouseDown, out m_zoomPointIntersectStartW))
                    {
                        m_zoomPlaneForSingleAxis = UserInteractiveDeviceButtonAction3D.ZoomYZ;
                        float dHeight = (float)(m_dimensions.m_dHeight / 2.0);
                        float dDepth = (float)(m_dimensions.m_dDepth / 2.0);
                        if (-dDepth <= m_zoomPointIntersectStartW.Z && m_zoomPointIntersectStartW.Z <= dDepth && -dHeight <= m_zoomPointIntersectStartW.Y && m_zoomPointIntersectStartW.Y <= dHeight)
                        {
                            return true;
                        }
                    }
                }
            }

            // Also reached when every tried plane was missed or the hits fell outside the box. In
            // that case the stored point and plane reflect the last successful intersection.
            return false;
        }

        /// <inheritdoc/>
        protected override bool HandleDeviceButtonDownAction(UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject item)
        {
            // Axes, rectangles and polygons each get a ButtonDown notification with the view's
            // pick ray and an Unknown position status. An object claims the press only if its
            // interaction state has left Idle and no object is held in m_mousedObject.Item yet.
            // Every other item type is handled by the base implementation.
            if (item is Axis3DBase axis)
            {
                axis.HandleUserInteraction(eventArguments, UserInteractiveDeviceEventType.ButtonDown, this.m_pickRay, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown);

                // The object's handler has already run at this point. If another object already
                // holds m_mousedObject.Item, the method still returns false, and the axis keeps
                // whatever state its handler set.
                if (axis.m_interactionState != UserInteractiveObject.InteractionState.Idle && m_mousedObject.Item == null)
                {
                    m_mousedObject.Item = item;

                    if (this.m_activeMousedObject != item)
                    {
                        // Only one object stays active: a different previously active object is
                        // returned to idle before it is replaced.
                        SetInteractiveObjectToIdle(this.m_activeMousedObject);
                    }
                    this.m_activeMousedObject = item;

                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (item is Rectangle3D rect)
            {
                // Same claim rule as the axis branch, applied to a rectangle through its own
                // state-change handler.
                rect.InteractiveObjectStateChanged(eventArguments, UserInteractiveDeviceEventType.ButtonDown, this.m_pickRay, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown);

                if (rect.m_interactionState != UserInteractiveObject.InteractionState.Idle && m_mousedObject.Item == null)
                {
                    m_mousedObject.Item = item;

                    if (this.m_activeMousedObject != item)
                    {
                        SetInteractiveObjectToIdle(this.m_activeMousedObject);
                    }
                    this.m_activeMousedObject = item;

                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (item is Polygon3D polygon)
            {
                // Same claim rule again for polygons.
                polygon.mtyxw(eventArguments, UserInteractiveDeviceEventType.ButtonDown, this.m_pickRay, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown);

                if (polygon.m_interactionState != UserInteractiveObject.InteractionState.Idle && m_mousedObject.Item == null)
                {
                    m_mousedObject.Item = item;

                    if (this.m_activeMousedObject != item)
                    {
                        SetInteractiveObjectToIdle(this.m_activeMousedObject);
                    }
                    this.m_activeMousedObject = item;

                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return base.HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, item);
            }
        }

        /// <summary>
        /// Ray-tests every visible pickable object and returns the nearest one, or null when
        /// nothing is hit. Each category appends hit entries to the m_listNearestMousedObjects
        /// field, so the full sorted hit list stays readable until the next call.
        /// </summary>
        private object FindObjectUnderMouseCursor(UserInteractiveDeviceEventArgs eventArgs, Ray deviceRay)
        {
            object retVal = null;

            var listSeries = GetAll3DSeries();

            // The list is created once with room for 10 entries. Later calls clear it, so hits
            // from an earlier press never remain.
            if (m_listNearestMousedObjects == null)
            {
                m_listNearestMousedObjects = new List<UserInteractiveObjectHitInfo3D>(10);
            }
            else
            {
                m_listNearestMousedObjects.Clear();
            }

            Double2 mouse = m_chart.m_d2UserInteractiveDeviceEventCoord;
            int x = (int)mouse.X;
            int y = (int)mouse.Y;

            // This single variable receives each object's hit distance through the out parameter
            // and is copied into that object's entry right after a hit.
            float distance = 0.0f;

            if (m_listMeshModels != null)
            {
                var models = m_listMeshModels;
                foreach (var model in models ?? Enumerable.Empty<MeshModel>())
                {
                    // The hit test runs before the m_bUserInteraction check, so a visible mesh
                    // that does not accept interaction is still tested but never added.
                    if (model.m_bVisible && model.IsPositionOver(x, y, deviceRay, out distance) && model.m_bUserInteraction)
                    {
                        var newCast = CreateNewCast(eventArgs, distance, model);
                        m_listNearestMousedObjects.Add(newCast);
                    }
                }
            }

            if (m_listVolumeModels != null)
            {
                var models = m_listVolumeModels;
                foreach (var model in models ?? Enumerable.Empty<VolumeModel>())
                {
                    // Volume models are filtered only by visibility and the ray test.
                    if (model.m_bVisible && model.testModelWithRay(x, y, deviceRay, out distance))
                    {
                        var newCast = CreateNewCast(eventArgs, distance, model);
                        m_listNearestMousedObjects.Add(newCast);
                    }
                }
            }

            // Series hits go into the same list, so series compete by distance with the meshes,
            // walls, axes and other shapes.
            HandleSeriesRayCastings(listSeries, m_listNearestMousedObjects, x, y, deviceRay, eventArgs);

            foreach (var wall in GetWalls())
            {
                // A wall is skipped when WallHideTest reports it as hidden from the camera's
                // relative view position, even if the ray hits it.
                if (wall.m_bVisible && wall.WallIsUserInteractionHit(x, y, deviceRay, out distance) && !wall.WallHideTest(m_camera.relativeViewPos))
                {
                    var newCast = CreateNewCast(eventArgs, distance, wall);
                    m_listNearestMousedObjects.Add(newCast);
                }
            }

            foreach (var axis in GetAxes())
            {
                Axis3DBase.HitPart hitAxisSegment = Axis3DBase.HitPart.None;
                if (axis.m_bVisible)
                {
                    // Because || short-circuits, the axis line test runs only when HitTest fails.
                    // The distance recorded comes from whichever test succeeded.
                    if (axis.HitTest(x, y, deviceRay, out distance, out hitAxisSegment) || axis.HitTestAxisLine(deviceRay, out distance))
                    {
                        var newCast = CreateNewCast(eventArgs, distance, axis);
                        m_listNearestMousedObjects.Add(newCast);
                    }
                }
            }

            if (m_listRectangles != null)
            {
                var rectangles = m_listRectangles;
                foreach (var rect in rectangles ?? Enumerable.Empty<Rectangle3D>())
                {
                    if (rect.m_bVisible && rect.UserInteractionRAY(x, y, deviceRay, out distance))
                    {
                        var newCast = CreateNewCast(eventArgs, distance, rect);
                        m_listNearestMousedObjects.Add(newCast);
                    }
                }
            }

            if (m_listPolygons != null)
            {
                var polygons = m_listPolygons;
                foreach (var polygon in polygons ?? Enumerable.Empty<Polygon3D>())
                {
                    Vector3 aboveWhichPoint;
                    // The polygon's hit point is received as an out parameter; only the distance
                    // goes into the entry.
                    if (polygon.m_bVisible && polygon.IsPositionOver(x, y, deviceRay, out distance, out aboveWhichPoint))
                    {
                        var newCast = CreateNewCast(eventArgs, distance, polygon);
                        m_listNearestMousedObjects.Add(newCast);
                    }
                }
            }

            Comparison<UserInteractiveObjectHitInfo3D> comparison = new(ComparisonOfCastedRays);
            // Entries are sorted by ascending hit distance. List.Sort is not stable, so the order
            // of entries at equal distances is not guaranteed.
            m_listNearestMousedObjects.Sort(comparison);

            if (m_listNearestMousedObjects.Count > 0)
            {
                // After sorting, index 0 is the nearest hit. For example, a wall at 5.2 and a
                // series at 3.8 return the series.
                retVal = m_listNearestMousedObjects[0].UserInteractiveObject;
            }
            else
            {
                retVal = null;
            }

            return retVal;
        }

        /// <summary>
        /// Adds one hit entry for each visible series under the pointer (SeriesBase3D has no HandleRayCasting).
        /// </summary>
        internal void HandleSeriesRayCastings(List<SeriesBase3D> listSeries, List<UserInteractiveObjectHitInfo3D> castedRays, int x, int y, Ray deviceRay, UserInteractiveDeviceEventArgs eventArgs)
        {
            object lockRef = new();
            foreach (SeriesBase3D series in listSeries)
            {
                // The distance starts at float.MaxValue for each series. Only hits reported by
                // IsPositionOver are added, with the distance it returned.
                float distance = float.MaxValue;
                if (series.m_bVisible && series.IsPositionOver(x, y, deviceRay, out distance, false))
                {
                    var newCast = CreateNewCast(eventArgs, distance, series);
                    lock (lockRef)
                    {
                        castedRays.Add(newCast);
                    }
                }
            }
        }

        /// <summary>
        /// Packs a hit object, its distance along the ray and the event's button state into one
        /// entry for sorting and later use.
        /// </summary>
        internal static UserInteractiveObjectHitInfo3D CreateNewCast(UserInteractiveDeviceEventArgs eventArgs, float rayDistance, object hitObject)
        {
            return new UserInteractiveObjectHitInfo3D()
            {
                UserInteractiveObject = hitObject,
                HitDistance = rayDistance,
                ButtonStates = eventArgs.ButtonsState,
            };
        }

        /// <summary>
        /// Orders entries by ascending distance: -1 when lhs is nearer, 0 when equal, 1 otherwise.
        /// If either distance is NaN, both comparisons are false and the result is 1.
        /// </summary>
        internal static int ComparisonOfCastedRays(UserInteractiveObjectHitInfo3D lhs, UserInteractiveObjectHitInfo3D rhs)
        {
            if (lhs.HitDistance < rhs.HitDistance)
            {
                return -1;
            }
            else if (lhs.HitDistance == rhs.HitDistance)
            {
                return 0;
            }
            return 1;
        }
        #endregion
    }
}
