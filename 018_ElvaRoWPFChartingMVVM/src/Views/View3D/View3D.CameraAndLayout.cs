/*
 * Handles mouse panning and zoom-box drawing for the 3D view, frees and rebuilds cached drawing
 * resources, draws the frame box, and lays out the 3D legend box. PanCamera and ZoomCamera
 * intersect the current pick ray with a wall plane of the graph box. The face of that plane is
 * chosen from the ray stored at mouse-down, so it stays the same for the whole drag. Panning
 * shifts the camera target or the axis ranges that were saved at mouse-down. Zooming builds a
 * world-space box between the mouse-down hit point and the current hit point, and hands it to the
 * rendering engine. The mouse-down ray, the hit point and the saved ranges must therefore be set
 * before either method runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    /// <summary>
    /// 3D view class.
    /// </summary>
    public partial class View3D : View3DBase
    {
        // Mouse-down ray, its hit point on the zoom/pan plane and the plane picked for a single-axis zoom
        // (View3D.ButtonDown sets them, this file and View3D.MoveAndWheel read them).
        [NonSerialized]
        SharpDX.Ray m_rayMouseDown;
        /// <summary>
        /// World-space point where the mouse-down ray met the pan or zoom plane. Panning converts
        /// it to an axis value and compares that with the current hit point. Zooming uses it as one
        /// fixed corner of the zoom box.
        /// </summary>
        [NonSerialized]
        SharpDX.Vector3 m_zoomPointIntersectStartW;
        /// <summary>
        /// Compared with ZoomXY, ZoomXZ or ZoomYZ during a single-axis zoom (ZoomX, ZoomY, ZoomZ)
        /// to pick which wall plane the drag is measured on. Any other value makes ZoomCamera
        /// return without building a box.
        /// </summary>
        [NonSerialized]
        UserInteractiveDeviceButtonAction3D m_zoomPlaneForSingleAxis;

        #region Internal methods
        /// <summary>
        /// Sets UI element location on 3D axes
        /// </summary>
        internal override void PanCamera(SharpDX.Vector3 diffVector, int currentX, int currentY)
        {
            // Panning never shows a zoom box, so any style left over from an earlier zoom drag is
            // cleared first.
            m_eZoomBoxStyle = ZoomBoxStyle.None;

            // The actions have no default case. Any value not listed below, including every zoom
            // action, passes through without changing the camera or the axes.
            UserInteractiveDeviceButtonAction3D action = m_userInteractiveDeviceAction;
            switch (action)
            {              
                case UserInteractiveDeviceButtonAction3D.Pan:
                    // The offset is added to the target saved at mouse-down, not to the current
                    // target, so repeated moves do not accumulate. With a start target of (0,0,0),
                    // diffVector (10,0,0) and then (15,0,0) gives a final target of (15,0,0), not
                    // (25,0,0).
                    SharpDX.Vector3 vector = m_vPanZoomStartCamTarget + diffVector;
                    m_camera.m_target.SetValues(vector.X, vector.Y, vector.Z);
                    break;
                case UserInteractiveDeviceButtonAction3D.PanPrimaryXZ:
                    {
                        // Intersects the pick ray with the horizontal wall chosen at mouse-down.
                        // If the ray misses that plane, neither axis range changes for this move.
                        if (this.CalcUI3DHoverRayXZ(ref m_pickRay, out SharpDX.Vector3 v3DGlobalCurrent))
                        {
                            // X axis
                            if (m_XAxisPrimary3D.m_scaleType == ScaleType.Linear)
                            {
                                // Both the mouse-down point and the current point are turned into
                                // X axis values. Their difference is added to the range saved when
                                // the pan started. Example: start range 0..100, mouse-down at
                                // value 40, pointer now at 50 gives a difference of -10 and a new
                                // range of -10..90. The value under the pointer therefore stays
                                // with the pointer.
                                double dXStartMin = m_XAxisPrimary3D.CoordToAxisValue(m_zoomPointIntersectStartW.X, m_dimensions.m_dWidth);
                                double dXCurrent = m_XAxisPrimary3D.CoordToAxisValue(v3DGlobalCurrent.X, m_dimensions.m_dWidth);
                                double dDiffX = dXStartMin - dXCurrent;
                                // In this plane the A range pair holds the X axis and the B pair
                                // holds the Z axis, both as they were at mouse-down.
                                m_XAxisPrimary3D.SetRange(m_rangePanOrZoomStartAMin + dDiffX, m_rangePanOrZoomStartAMax + dDiffX);
                            }
                            else
                            {
                                // LogaritmicBase10 scaling
                                double width = m_dimensions.m_dWidth; 
                                // The saved minimum and maximum are moved into world coordinates,
                                // shifted by the X component of diffVector, and turned back into
                                // axis values. A shift in world space becomes a multiplicative
                                // shift on the logarithmic scale.
                                double dMin = m_XAxisPrimary3D.CoordToAxisValue(m_XAxisPrimary3D.AxisValueToCoord(m_rangePanOrZoomStartAMin, width) + diffVector.X, width);
                                double dMax = m_XAxisPrimary3D.CoordToAxisValue(m_XAxisPrimary3D.AxisValueToCoord(m_rangePanOrZoomStartAMax, width) + diffVector.X, width);
                                // An infinite minimum, or one below the axis zero clamp, is raised
                                // to that clamp so the logarithmic range stays positive.
                                if (double.IsInfinity(dMin) || dMin < m_XAxisPrimary3D.m_dZeroLogClamp)
                                {
                                    dMin = m_XAxisPrimary3D.m_dZeroLogClamp;
                                }
                                // An infinite maximum is replaced by the largest finite double, so
                                // SetRange never receives infinity.
                                if (double.IsInfinity(dMax))
                                {
                                    dMax = Double.MaxValue;
                                }
                                m_XAxisPrimary3D.SetRange(dMin, dMax);
                            }

                            // Z axis
                            if (m_ZAxisPrimary3D.m_scaleType == ScaleType.Linear)
                            {
                                // Same linear shift as for X, measured along the depth dimension
                                // and applied to the B range pair saved at mouse-down.
                                double dZStartMin = m_ZAxisPrimary3D.CoordToAxisValue(m_zoomPointIntersectStartW.Z, m_dimensions.m_dDepth);
                                double dZCurrent = m_ZAxisPrimary3D.CoordToAxisValue(v3DGlobalCurrent.Z, m_dimensions.m_dDepth);
                                double dDiffZ = dZStartMin - dZCurrent;
                                m_ZAxisPrimary3D.SetRange(m_rangePanOrZoomStartBMin + dDiffZ, m_rangePanOrZoomStartBMax + dDiffZ);
                            }
                            else
                            {
                                // LogaritmicBase10 scaling
                                double depth = m_dimensions.m_dDepth; 
                                // Logarithmic Z uses the Z component of diffVector on the depth
                                // dimension, with the same clamping as the X branch.
                                double dMin = m_ZAxisPrimary3D.CoordToAxisValue(m_ZAxisPrimary3D.AxisValueToCoord(m_rangePanOrZoomStartBMin, depth) + diffVector.Z, depth);
                                double dMax = m_ZAxisPrimary3D.CoordToAxisValue(m_ZAxisPrimary3D.AxisValueToCoord(m_rangePanOrZoomStartBMax, depth) + diffVector.Z, depth);
                                if (double.IsInfinity(dMin) || dMin < m_ZAxisPrimary3D.m_dZeroLogClamp)
                                {
                                    dMin = m_ZAxisPrimary3D.m_dZeroLogClamp;
                                }
                                if (double.IsInfinity(dMax))
                                {
                                    dMax = Double.MaxValue;
                                }
                                m_ZAxisPrimary3D.SetRange(dMin, dMax);
                            }
                        }
                        break;
                    }
                case UserInteractiveDeviceButtonAction3D.PanPrimaryXY:
                    // Intersects the pick ray with the Z-facing wall chosen at mouse-down. A miss
                    // leaves both ranges unchanged.
                    if (this.CalcUI3DHoverRayXY(ref m_pickRay, out SharpDX.Vector3 currentLocationVectorInt))
                    {
                        // X axis
                        if (m_XAxisPrimary3D.m_scaleType == ScaleType.Linear)
                        {
                            double dXStartMin = m_XAxisPrimary3D.CoordToAxisValue(m_zoomPointIntersectStartW.X, m_dimensions.m_dWidth);
                            double dXCurrent = m_XAxisPrimary3D.CoordToAxisValue(currentLocationVectorInt.X, m_dimensions.m_dWidth);
                            double dDiffX = dXStartMin - dXCurrent;
                            // For the XY plane the A range pair belongs to X.
                            m_XAxisPrimary3D.SetRange(m_rangePanOrZoomStartAMin + dDiffX, m_rangePanOrZoomStartAMax + dDiffX);
                        }
                        else
                        {
                            // LogaritmicBase10 scaling
                            double width = m_dimensions.m_dWidth; 
                            double dMin = m_XAxisPrimary3D.CoordToAxisValue(m_XAxisPrimary3D.AxisValueToCoord(m_rangePanOrZoomStartAMin, width) + diffVector.X, width);
                            double dMax = m_XAxisPrimary3D.CoordToAxisValue(m_XAxisPrimary3D.AxisValueToCoord(m_rangePanOrZoomStartAMax, width) + diffVector.X, width);
                            if (double.IsInfinity(dMin) || dMin < m_XAxisPrimary3D.m_dZeroLogClamp)
                            {
                                dMin = m_XAxisPrimary3D.m_dZeroLogClamp;
                            }
                            if (double.IsInfinity(dMax))
                            {
                                dMax = Double.MaxValue;
                            }
                            m_XAxisPrimary3D.SetRange(dMin, dMax);
                        }

                        // Y axis
                        if (m_YAxisPrimary3D.m_scaleType == ScaleType.Linear)
                        {
                            double dYStartMin = m_YAxisPrimary3D.CoordToAxisValue(m_zoomPointIntersectStartW.Y, m_dimensions.m_dHeight);
                            double dYCurrent = m_YAxisPrimary3D.CoordToAxisValue(currentLocationVectorInt.Y, m_dimensions.m_dHeight);
                            double dDiffY = dYStartMin - dYCurrent;
                            // Here the B range pair belongs to Y, measured along the height
                            // dimension.
                            m_YAxisPrimary3D.SetRange(m_rangePanOrZoomStartBMin + dDiffY, m_rangePanOrZoomStartBMax + dDiffY);
                        }
                        else
                        {
                            // LogaritmicBase10 scaling
                            double height = m_dimensions.m_dHeight; 
                            // Logarithmic Y shifts by the Y component of diffVector in height
                            // coordinates, then clamps like the other log branches.
                            double dMin = m_YAxisPrimary3D.CoordToAxisValue(m_YAxisPrimary3D.AxisValueToCoord(m_rangePanOrZoomStartBMin, height) + diffVector.Y, height);
                            double dMax = m_YAxisPrimary3D.CoordToAxisValue(m_YAxisPrimary3D.AxisValueToCoord(m_rangePanOrZoomStartBMax, height) + diffVector.Y, height);
                            if (double.IsInfinity(dMin) || dMin < m_YAxisPrimary3D.m_dZeroLogClamp)
                            {
                                dMin = m_YAxisPrimary3D.m_dZeroLogClamp;
                            }
                            if (double.IsInfinity(dMax))
                            {
                                dMax = Double.MaxValue;
                            }
                            m_YAxisPrimary3D.SetRange(dMin, dMax);
                        }
                    }
                    break;
                case UserInteractiveDeviceButtonAction3D.PanPrimaryYZ:
                    // Intersects the pick ray with the X-facing wall chosen at mouse-down. A miss
                    // leaves both ranges unchanged.
                    if (this.CalcUI3DHoverRayYZ(ref m_pickRay, out SharpDX.Vector3 currentVectorInt))
                    {
                        // Y axis
                        if (m_YAxisPrimary3D.m_scaleType == ScaleType.Linear)
                        {
                            double dYStartMin = m_YAxisPrimary3D.CoordToAxisValue(m_zoomPointIntersectStartW.Y, m_dimensions.m_dHeight);
                            double dYCurrent = m_YAxisPrimary3D.CoordToAxisValue(currentVectorInt.Y, m_dimensions.m_dHeight);
                            double dDiffY = dYStartMin - dYCurrent;
                            // For the YZ plane the A range pair belongs to Y rather than X, so the
                            // saved ranges follow the plane's first axis.
                            m_YAxisPrimary3D.SetRange(m_rangePanOrZoomStartAMin + dDiffY, m_rangePanOrZoomStartAMax + dDiffY);
                        }
                        else
                        {
                            // LogaritmicBase10 scaling
                            double height = m_dimensions.m_dHeight; 
                            double dMin = m_YAxisPrimary3D.CoordToAxisValue(m_YAxisPrimary3D.AxisValueToCoord(m_rangePanOrZoomStartAMin, height) + diffVector.Y, height);
                            double dMax = m_YAxisPrimary3D.CoordToAxisValue(m_YAxisPrimary3D.AxisValueToCoord(m_rangePanOrZoomStartAMax, height) + diffVector.Y, height);
                            if (double.IsInfinity(dMin) || dMin < m_YAxisPrimary3D.m_dZeroLogClamp)
                            {
                                dMin = m_YAxisPrimary3D.m_dZeroLogClamp;
                            }
                            if (double.IsInfinity(dMax))
                            {
                                dMax = Double.MaxValue;
                            }
                            m_YAxisPrimary3D.SetRange(dMin, dMax);
                        }

                        // Z axis
                        if (m_ZAxisPrimary3D.m_scaleType == ScaleType.Linear)
                        {
                            double dZStartMin = m_ZAxisPrimary3D.CoordToAxisValue(m_zoomPointIntersectStartW.Z, m_dimensions.m_dDepth);
                            double dZCurrent = m_ZAxisPrimary3D.CoordToAxisValue(currentVectorInt.Z, m_dimensions.m_dDepth);
                            double dDiffZ = dZStartMin - dZCurrent;
                            // The B range pair belongs to Z for this plane.
                            m_ZAxisPrimary3D.SetRange(m_rangePanOrZoomStartBMin + dDiffZ, m_rangePanOrZoomStartBMax + dDiffZ);
                        }
                        else
                        {
                            // LogaritmicBase10 scaling
                            double depth = m_dimensions.m_dDepth;
                            double dMin = m_ZAxisPrimary3D.CoordToAxisValue(m_ZAxisPrimary3D.AxisValueToCoord(m_rangePanOrZoomStartBMin, depth) + diffVector.Z, depth);
                            double dMax = m_ZAxisPrimary3D.CoordToAxisValue(m_ZAxisPrimary3D.AxisValueToCoord(m_rangePanOrZoomStartBMax, depth) + diffVector.Z, depth);
                            if (double.IsInfinity(dMin) || dMin < m_ZAxisPrimary3D.m_dZeroLogClamp)
                            {
                                dMin = m_ZAxisPrimary3D.m_dZeroLogClamp;
                            }
                            if (double.IsInfinity(dMax))
                            {
                                dMax = Double.MaxValue;
                            }
                            m_ZAxisPrimary3D.SetRange(dMin, dMax);
                        }

                    }
                    break;
                // None and Rotate leave the camera and the axes untouched here.
                case UserInteractiveDeviceButtonAction3D.None:
                    break;
                case UserInteractiveDeviceButtonAction3D.Rotate:
                    break;
            }
        }

        /// <summary>
        /// Redraw rectangle onto screen
        /// </summary>
        internal override void ZoomCamera(int currentX, int currentY)
        {
            // Every early return below happens before the style is set again, so an aborted drag
            // leaves the style at None.
            m_eZoomBoxStyle = ZoomBoxStyle.None;

            // Dragging leftward past the mouse-down X builds no box when right-to-left zooming is
            // Off.
            if (currentX < m_pnMouseDownCoord.X && m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomAction3D.Off)
            {
                return;
            }

            // Half extents of the graph box. The box is centred on the origin and spans from minus
            // to plus each half extent, which the clamps and the full-axis corners below rely on.
            float width2 = (float)(m_dimensions.m_dWidth / 2.0);
            float height2 = (float)(m_dimensions.m_dHeight / 2.0);
            float depth2 = (float)(m_dimensions.m_dDepth / 2.0);
            // XY is the default frame direction. Only the XZ, YZ and single-axis branches change
            // it.
            Plane3D zoomFrameDirection = Plane3D.XY;

            // Both drag distances must reach their thresholds before a box is built. With a
            // threshold of (5,5), a drag 10 pixels across but only 3 pixels down returns early and
            // shows nothing.
            if (m_zoomPanOptions != null && m_zoomPanOptions.m_rectangleZoomingThreshold != null)
            {
                int xDiff = Math.Abs(m_pnMouseDownCoord.X - currentX);
                int yDiff = Math.Abs(m_pnMouseDownCoord.Y - currentY);
                if (xDiff < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX ||
                    yDiff < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY)
                {
                    return;
                }
            }

            if (m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.ZoomXY)
            {
                // If the ray misses the Z-facing wall, no box is built and the style stays None.
                if (!this.CalcUI3DHoverRayXY(ref m_pickRay, out SharpDX.Vector3 currentLocationVector))
                {
                    return;
                }

                // An XY zoom box always spans the full depth of the graph.
                m_v3FrontTopLeft.Z = -depth2;
                m_v3BackBottomRight.Z = depth2;

                // With limiting on, the current point is clamped to the graph's X and Y extents so
                // the box cannot leave the graph.
                if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                {
                    if (currentLocationVector.X < -width2)
                    {
                        currentLocationVector.X = -width2;
                    }
                    if (width2 < currentLocationVector.X)
                    {
                        currentLocationVector.X = width2;
                    }

                    if (currentLocationVector.Y < -height2)
                    {
                        currentLocationVector.Y = -height2;
                    }
                    if (height2 < currentLocationVector.Y)
                    {
                        currentLocationVector.Y = height2;
                    }
                }

                // The corners are ordered by X only, so the front-top-left corner gets the smaller
                // X. Y is taken from the same point as X and is not ordered separately.
                if (m_zoomPointIntersectStartW.X < currentLocationVector.X)
                {
                    m_v3FrontTopLeft.X = m_zoomPointIntersectStartW.X;
                    m_v3FrontTopLeft.Y = m_zoomPointIntersectStartW.Y;
                    m_v3BackBottomRight.X = currentLocationVector.X;
                    m_v3BackBottomRight.Y = currentLocationVector.Y;
                }
                else
                {
                    m_v3FrontTopLeft.X = currentLocationVector.X;
                    m_v3FrontTopLeft.Y = currentLocationVector.Y;
                    m_v3BackBottomRight.X = m_zoomPointIntersectStartW.X;
                    m_v3BackBottomRight.Y = m_zoomPointIntersectStartW.Y;
                }
            }
            else if (m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.ZoomXZ)
            {
                // An XZ zoom box spans the full height: the front-top-left corner is set to the
                // top and the back-bottom-right corner to the bottom.
                zoomFrameDirection = Plane3D.XZ;
                if (!this.CalcUI3DHoverRayXZ(ref m_pickRay, out SharpDX.Vector3 vector3DCurrent))
                {
                    return;
                }

                if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                {
                    if (vector3DCurrent.X < -width2)
                    {
                        vector3DCurrent.X = -width2;
                    }
                    if (width2 < vector3DCurrent.X)
                    {
                        vector3DCurrent.X = width2;
                    }

                    if (vector3DCurrent.Z < -depth2)
                    {
                        vector3DCurrent.Z = -depth2;
                    }
                    if (depth2 < vector3DCurrent.Z)
                    {
                        vector3DCurrent.Z = depth2;
                    }
                }

                m_v3FrontTopLeft.Y = height2;
                m_v3BackBottomRight.Y = -height2;

                // Ordered by X as in the XY branch. Z comes along with the point whose X was
                // chosen.
                if (m_zoomPointIntersectStartW.X < vector3DCurrent.X)
                {
                    m_v3FrontTopLeft.X = m_zoomPointIntersectStartW.X;
                    m_v3FrontTopLeft.Z = m_zoomPointIntersectStartW.Z;
                    m_v3BackBottomRight.X = vector3DCurrent.X;
                    m_v3BackBottomRight.Z = vector3DCurrent.Z;
                }
                else
                {
                    m_v3FrontTopLeft.X = vector3DCurrent.X;
                    m_v3FrontTopLeft.Z = vector3DCurrent.Z;
                    m_v3BackBottomRight.X = m_zoomPointIntersectStartW.X;
                    m_v3BackBottomRight.Z = m_zoomPointIntersectStartW.Z;
                }
            }
            else if (m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.ZoomYZ)
            {
                // A YZ zoom box spans the full width. Its corners are ordered by Y, and Z follows
                // the chosen point.
                zoomFrameDirection = Plane3D.YZ;
                if (!this.CalcUI3DHoverRayYZ(ref m_pickRay, out SharpDX.Vector3 currentLocationVector))
                {
                    return;
                }

                if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                {
                    if (currentLocationVector.Y < -height2)
                    {
                        currentLocationVector.Y = -height2;
                    }
                    if (height2 < currentLocationVector.Y)
                    {
                        currentLocationVector.Y = height2;
                    }

                    if (currentLocationVector.Z < -depth2)
                    {
                        currentLocationVector.Z = -depth2;
                    }
                    if (depth2 < currentLocationVector.Z)
                    {
                        currentLocationVector.Z = depth2;
                    }
                }

                m_v3FrontTopLeft.X = -width2;
                m_v3BackBottomRight.X = width2;

                // When the mouse-down Y is below the current Y, the current point fills the
                // front-top-left corner. Otherwise the mouse-down point does.
                if (m_zoomPointIntersectStartW.Y < currentLocationVector.Y)
                {
                    m_v3FrontTopLeft.Y = currentLocationVector.Y;
                    m_v3FrontTopLeft.Z = currentLocationVector.Z;
                    m_v3BackBottomRight.Y = m_zoomPointIntersectStartW.Y;
                    m_v3BackBottomRight.Z = m_zoomPointIntersectStartW.Z;
                }
                else
                {
                    m_v3FrontTopLeft.Y = m_zoomPointIntersectStartW.Y;
                    m_v3FrontTopLeft.Z = m_zoomPointIntersectStartW.Z;
                    m_v3BackBottomRight.Y = currentLocationVector.Y;
                    m_v3BackBottomRight.Z = currentLocationVector.Z;
                }
            }
            else if (m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.ZoomX)
            {
                SharpDX.Vector3 currentLocationVector;
                // The plane comes from the mouse-down choice. The hover test runs only for that
                // plane, so a miss, or a stored plane other than XZ or XY, returns without a box.
                if (m_zoomPlaneForSingleAxis == UserInteractiveDeviceButtonAction3D.ZoomXZ &&
                    this.CalcUI3DHoverRayXZ(ref m_pickRay, out currentLocationVector))
                {
                    zoomFrameDirection = Plane3D.XZ;
                }
                else if (m_zoomPlaneForSingleAxis == UserInteractiveDeviceButtonAction3D.ZoomXY &&
                    this.CalcUI3DHoverRayXY(ref m_pickRay, out currentLocationVector))
                {
                    zoomFrameDirection = Plane3D.XY;
                }
                else
                {
                    return;
                }

                // Only the dragged axis is clamped, because the other two axes are set to the full
                // graph extent below.
                if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                {
                    if (currentLocationVector.X < -width2)
                    {
                        currentLocationVector.X = -width2;
                    }
                    if (width2 < currentLocationVector.X)
                    {
                        currentLocationVector.X = width2;
                    }
                }

                if (m_zoomPointIntersectStartW.X < currentLocationVector.X)
                {
                    m_v3FrontTopLeft.X = m_zoomPointIntersectStartW.X;
                    m_v3BackBottomRight.X = currentLocationVector.X;
                }
                else
                {
                    m_v3FrontTopLeft.X = currentLocationVector.X;
                    m_v3BackBottomRight.X = m_zoomPointIntersectStartW.X;
                }

                // A single-axis X box keeps the whole height and depth, so only the X range is
                // marked.
                m_v3FrontTopLeft.Y = height2;
                m_v3FrontTopLeft.Z = -depth2;
                m_v3BackBottomRight.Y = -height2;
                m_v3BackBottomRight.Z = depth2;
            }
            else if (m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.ZoomY)
            {
                SharpDX.Vector3 currentLocationVector;
                // ZoomY accepts the XY or YZ wall, depending on the plane stored at mouse-down.
                if (m_zoomPlaneForSingleAxis == UserInteractiveDeviceButtonAction3D.ZoomXY &&
                    this.CalcUI3DHoverRayXY(ref m_pickRay, out currentLocationVector))
                {
                    zoomFrameDirection = Plane3D.XY;
                }
                else if (m_zoomPlaneForSingleAxis == UserInteractiveDeviceButtonAction3D.ZoomYZ &&
                  this.CalcUI3DHoverRayYZ(ref m_pickRay, out currentLocationVector))
                {
                    zoomFrameDirection = Plane3D.YZ;
                }
                else
                {
                    return;
                }

                if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                {
                    if (currentLocationVector.Y < -height2)
                    {
                        currentLocationVector.Y = -height2;
                    }
                    if (height2 < currentLocationVector.Y)
                    {
                        currentLocationVector.Y = height2;
                    }
                }

                if (m_zoomPointIntersectStartW.Y < currentLocationVector.Y)
                {
                    m_v3FrontTopLeft.Y = m_zoomPointIntersectStartW.Y;
                    m_v3BackBottomRight.Y = currentLocationVector.Y;
                }
                else
                {
                    m_v3FrontTopLeft.Y = currentLocationVector.Y;
                    m_v3BackBottomRight.Y = m_zoomPointIntersectStartW.Y;
                }

                // The Y-only box covers the full width and depth.
                m_v3FrontTopLeft.X = -width2;
                m_v3FrontTopLeft.Z = -depth2;
                m_v3BackBottomRight.X = width2;
                m_v3BackBottomRight.Z = depth2;
            }
            else if (m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.ZoomZ)
            {
                SharpDX.Vector3 vector3DCurrentTag;
                // ZoomZ accepts the XZ or YZ wall, depending on the plane stored at mouse-down.
                if (m_zoomPlaneForSingleAxis == UserInteractiveDeviceButtonAction3D.ZoomXZ &&
                    this.CalcUI3DHoverRayXZ(ref m_pickRay, out vector3DCurrentTag))
                {
                    zoomFrameDirection = Plane3D.XZ;
                }
                else if (m_zoomPlaneForSingleAxis == UserInteractiveDeviceButtonAction3D.ZoomYZ &&
                    this.CalcUI3DHoverRayYZ(ref m_pickRay, out vector3DCurrentTag))
                {
                    zoomFrameDirection = Plane3D.YZ;
                }
                else
                {
                    return;
                }

                if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                {
                    if (vector3DCurrentTag.Z < -depth2)
                    {
                        vector3DCurrentTag.Z = -depth2;
                    }

                    if (depth2 < vector3DCurrentTag.Z)
                    {
                        vector3DCurrentTag.Z = depth2;
                    }
                }

                if (m_zoomPointIntersectStartW.Z < vector3DCurrentTag.Z)
                {
                    m_v3FrontTopLeft.Z = m_zoomPointIntersectStartW.Z;
                    m_v3BackBottomRight.Z = vector3DCurrentTag.Z;
                }
                else
                {
                    m_v3FrontTopLeft.Z = vector3DCurrentTag.Z;
                    m_v3BackBottomRight.Z = m_zoomPointIntersectStartW.Z;
                }

                // The Z-only box covers the full width and height. Unlike the X-only and Y-only
                // boxes, the front corner here takes the negative height.
                m_v3FrontTopLeft.X = -width2;
                m_v3FrontTopLeft.Y = -height2;
                m_v3BackBottomRight.X = width2;
                m_v3BackBottomRight.Y = height2;
            }

            // Out is chosen only for a leftward drag when right-to-left zooming is set to ZoomOut.
            // A leftward drag with the option Off already returned at the top, so every other case
            // is In.
            if (currentX < m_pnMouseDownCoord.X && m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomAction3D.ZoomOut)
            {
                m_eZoomBoxStyle = ZoomBoxStyle.Out;
            }
            else
            {
                m_eZoomBoxStyle = ZoomBoxStyle.In;
            }

            // The two calls differ only in which edge line style is used, the zoom-in style or the
            // zoom-out style. The engine writes the box and edge draw data back through the ref
            // fields.
            if (m_eZoomBoxStyle == ZoomBoxStyle.In)
            {
                m_chart.m_rd.Create3DBoxTube(ref m_ddZoomBox, ref m_ddZoomBoxEdge,
                    m_eZoomBoxStyle, m_zoomPanOptions.m_bDrawFrontCrossWhenZoomingOut, m_v3FrontTopLeft, m_v3BackBottomRight,
                    m_zoomPanOptions.m_colorZoomBox.ToArgb(), (ElvaRo.RenderingDefinitions.LinePattern)m_zoomPanOptions.m_lineStyleEdgeZoomIn.m_enumPattern, m_zoomPanOptions.m_lineStyleEdgeZoomIn.m_iPatternScale,
                    (ElvaRo.RenderingDefinitions.LineAntialias)m_zoomPanOptions.m_lineStyleEdgeZoomIn.m_enumAntiAliasing, m_zoomPanOptions.m_lineStyleEdgeZoomIn.m_colorInt, (ElvaRo.RenderingDefinitions.Plane3D)zoomFrameDirection);
            }
            else
            {
                m_chart.m_rd.Create3DBoxTube(ref m_ddZoomBox, ref m_ddZoomBoxEdge,
                    m_eZoomBoxStyle, m_zoomPanOptions.m_bDrawFrontCrossWhenZoomingOut, m_v3FrontTopLeft, m_v3BackBottomRight,
                    m_zoomPanOptions.m_colorZoomBox.ToArgb(), (ElvaRo.RenderingDefinitions.LinePattern)m_zoomPanOptions.m_lineStyleEdgeZoomOut.m_enumPattern, m_zoomPanOptions.m_lineStyleEdgeZoomOut.m_iPatternScale,
                    (ElvaRo.RenderingDefinitions.LineAntialias)m_zoomPanOptions.m_lineStyleEdgeZoomOut.m_enumAntiAliasing, m_zoomPanOptions.m_lineStyleEdgeZoomOut.m_colorInt, (ElvaRo.RenderingDefinitions.Plane3D)zoomFrameDirection);
            }
        }

        /// <summary>
        /// Calculates point in 3D axes from screen point
        /// </summary>
        ///<returns> True if success <see cref="bool"> </returns>
        private bool CalcUI3DHoverRayXY(ref SharpDX.Ray hoverRay, out SharpDX.Vector3 v3DGlobal)
        {
            // Z axis 
            SharpDX.Plane plane = new SharpDX.Plane(
               new SharpDX.Vector3(0, 0, (float)(-m_dimensions.m_dDepth / 2.0)),
               new SharpDX.Vector3(0, 0, -1));

            // The plane's face is chosen from the mouse-down ray, not the hover ray, so it stays
            // fixed during a drag. For a ray direction of (0,0,1), the reversed direction (0,0,-1)
            // makes a 0 angle with the normal (0,0,-1), so the wall at minus half depth is kept.
            // For a direction of (0,0,-1) the angle is pi and the wall at plus half depth is used
            // instead.
            double angle = ElvaRo.RenderingEngine.RenderingEngineBase.CalcAngleBetweenVectors(-m_rayMouseDown.Direction, plane.Normal);
            if (Math.PI / 2.0 < angle)
            {
                plane = new SharpDX.Plane(
                    new SharpDX.Vector3(0, 0, (float)(m_dimensions.m_dDepth / 2.0)),
                    new SharpDX.Vector3(0, 0, 1));
            }
            // SharpDX returns false when the ray does not hit the plane, for example when it runs
            // parallel to it. Every caller then skips its update.
            return plane.Intersects(ref hoverRay, out v3DGlobal);
        }

        /// <summary>
        /// Calculates point in 3D axes from screen point
        /// </summary>
        ///<returns> True if success <see cref="bool"> </returns>
        private bool CalcUI3DHoverRayXZ(ref SharpDX.Ray hoverRay, out SharpDX.Vector3 v3DGlobalCurrent)
        {
            // Y axis
            SharpDX.Plane plane = new SharpDX.Plane(
                new SharpDX.Vector3(0, (float)(m_dimensions.m_dHeight / 2.0), 0),
                new SharpDX.Vector3(0, 1, 0));

            // The top wall (normal +Y) is kept while the reversed mouse-down direction lies within
            // 90 degrees of that normal. Otherwise the bottom wall at minus half height is used.
            double angle = ElvaRo.RenderingEngine.RenderingEngineBase.CalcAngleBetweenVectors(-m_rayMouseDown.Direction, plane.Normal);
            if (Math.PI / 2.0 < angle)
            {
                plane = new SharpDX.Plane(
                    new SharpDX.Vector3(0, (float)(-m_dimensions.m_dHeight / 2.0), 0),
                    new SharpDX.Vector3(0, -1, 0));
            }
            // The hit point is in world coordinates, the same space as m_zoomPointIntersectStartW,
            // so the two can be compared directly.
            return plane.Intersects(ref hoverRay, out v3DGlobalCurrent);
        }

        /// <summary>
        /// Calculates point in 3D axes from screen point
        /// </summary>
        ///<returns> True if success <see cref="bool"> </returns>
        private bool CalcUI3DHoverRayYZ(ref SharpDX.Ray hoverRay, out SharpDX.Vector3 v3DGlobalPos)
        {
            // X axis
            SharpDX.Plane plane = new SharpDX.Plane(
                new SharpDX.Vector3((float)(-m_dimensions.m_dWidth / 2.0), 0, (float)(-m_dimensions.m_dDepth / 2.0)),
                new SharpDX.Vector3(-1, 0, 0));

            // The left wall at minus half width (normal -X) is tried first and replaced by the
            // right wall at plus half width when the angle exceeds 90 degrees. Only the X of the
            // plane point affects the plane, because its normal has no Y or Z part.
            double angle = ElvaRo.RenderingEngine.RenderingEngineBase.CalcAngleBetweenVectors(-m_rayMouseDown.Direction, plane.Normal);
            if (Math.PI / 2.0 < angle)
            {
                plane = new SharpDX.Plane(
                    new SharpDX.Vector3((float)(m_dimensions.m_dWidth / 2.0), 0, (float)(-m_dimensions.m_dDepth / 2.0)),
                    new SharpDX.Vector3(1, 0, 0));
            }
            return plane.Intersects(ref hoverRay, out v3DGlobalPos);
        }
        // The chart calls this as anbps (LightningChart.OverlaysAndHighlights FreeDrawData). A fill is freed with FreeDrawData, because
        // ChartNode.Dispose would detach the user's fill from its owner.
        /// <summary>
        /// Despite the name, this frees device-related bitmaps so they can be rebuilt. Axis title and
        /// annotation fills have their bitmap resources and draw data freed; rectangle, surface and
        /// (while the chart reference is valid) mesh model textures are released.
        /// </summary>
        internal void SetAxisTitlesToBitmaps()
        {
            // All six primary and secondary axes are collected, and any of them may be null. The
            // check inside the loop skips null axes, titles and fills.
            List<Axis3DBase> listAxes = new List<Axis3DBase>();
            listAxes.Add(m_XAxisPrimary3D);
            listAxes.Add(m_XAxisSecondary3D);
            listAxes.Add(m_YAxisPrimary3D);
            listAxes.Add(m_YAxisSecondary3D);
            listAxes.Add(m_ZAxisPrimary3D);
            listAxes.Add(m_ZAxisSecondary3D);
            foreach (Axis3DBase axis3D in listAxes)
            {
                /// If using gradient fill, disable it
                if (axis3D != null && axis3D.m_title != null && axis3D.m_title.m_fill != null)
                {
                    if (axis3D.m_title.m_fill.m_bitmapFill != null)
                    {
                        // The bitmap fill's resources are freed before the fill's own draw data,
                        // for both axis titles and annotations.
                        axis3D.m_title.m_fill.m_bitmapFill.FreeResources();
                    }

                    axis3D.m_title.m_fill.FreeDrawData();
                }
            }

            // The list itself may be null, but its entries are used without a null check.
            if (m_listAnnotations != null)
            {
                foreach (Annotation3D annoX3D in m_listAnnotations)
                {
                    /// If using gradient fill, disable it
                    if (annoX3D.m_fill != null)
                    {
                        if (annoX3D.m_fill.m_bitmapFill != null)
                        {
                            annoX3D.m_fill.m_bitmapFill.FreeResources();
                        }

                        annoX3D.m_fill.FreeDrawData();
                    }
                }
            }

            if (m_listRectangles != null)
            {
                foreach (Rectangle3D rect3D in m_listRectangles)
                {
                    if (rect3D.m_rectangleFill != null)
                    {
                        // Rectangles release only their fill texture. Other rectangle draw data is
                        // left alone.
                        rect3D.m_rectangleFill.DisposeTexture();
                    }
                }
            }

            if (m_listSurfaceGridSeries3D != null)
            {
                foreach (SurfaceGridSeries3D grid3D in m_listSurfaceGridSeries3D)
                {
                    if (grid3D.m_bitmapFill != null)
                    {
                        // Surface grid and mesh series release their bitmap fill's holder ID, not
                        // the fill itself.
                        grid3D.m_bitmapFill.Destroy_HolderID();
                    }
                }
            }

            if (m_listSurfaceMeshSeries3D != null)
            {
                foreach (SurfaceMeshSeries3D mesh3D in m_listSurfaceMeshSeries3D)
                {
                    if (mesh3D.m_bitmapFill != null)
                    {
                        mesh3D.m_bitmapFill.Destroy_HolderID();
                    }
                }
            }

            // Mesh model textures are released only while the chart reference passes IsValidRef.
            // The other resources above are freed regardless.
            if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
            {
                if (m_listMeshModels != null)
                {
                    foreach (MeshModel mm in m_listMeshModels)
                    {
                        if (mm.m_mesh != null)
                        {
                            mm.m_mesh.DrawData.DisposeTextures();
                        }
                    }
                }
            }
        }


        #endregion

        #region Overrides

        /// <summary>
        /// Updates layout for buffer rendering
        /// </summary>
        internal override void SizeChanged(int widthInt, int heightInt)
        {
            // The base class updates its size first. The projection scaling is then recalculated,
            // and the cached draw data of series, wall-bound objects, axes and polygons is freed
            // so all of it is rebuilt at the new size.
            base.SizeChanged(widthInt, heightInt);

            /// Draw background
            CalcCameraProjectionScaling();

            /// Calculate 3D transform
            FreeAllSeriesDrawData(false);

            InvalidateRenderObjectsUsingWalls();

            FreeAxesDrawData();

            FreeDrawDataOfPolygons();
        }

        // Draws the frame box under the name the chart calls (LanneRen.View3DScene :358 `m_view3D?.amxrw()`, between the camera-target
        // and wall steps), and MakeBoxBordersDrawData, which the frame box object builds its lines with. m_materialDefault is
        // the plain material, and the chart's amxrs (LanneRen.View3DScene) suppresses the lighting.
        /// <summary>
        /// Draws the frame box unlit with standard alpha blending. Returns quietly when the chart
        /// or its rendering engine is missing.
        /// </summary>
        internal void amxrw()
        {
            // A missing chart or rendering engine returns quietly, while a missing frame box
            // object throws, because that object is expected to exist until disposal.
            if ( m_chart == null )
            {
                return;
            }

            if ( _frameBoxHandler == null )
            {
                throw new Exception( "using null object that should be always usable. Using disposed object?" );
            }

            IRenderingEngine rd = m_chart.m_rd;
            if ( rd == null )
            {
                return;
            }

            // Lighting and culling are turned off so both sides of the box lines draw with the
            // plain material.
            rd.DisableLights();
            rd.SetRenderState( RenderState.CullMode, Cull.None );
            rd.SetMaterial( m_materialDefault );
            rd.EnableAntiAlias( true );
            // Standard alpha blending: result equals source times source alpha plus destination
            // times one minus source alpha, for both colour and alpha. With alpha 0.25, a source
            // of 1 over a destination of 0 gives 0.25.
            rd.SetRenderState( RenderState.BlendOperationAlpha, BlendOperation.Add );
            rd.SetRenderState( RenderState.BlendOperation, BlendOperation.Add );
            rd.SetRenderState( RenderState.DestinationBlendAlpha, BlendOption.InverseSourceAlpha );
            rd.SetRenderState( RenderState.DestinationBlend, BlendOption.InverseSourceAlpha );
            rd.SetRenderState( RenderState.SourceBlendAlpha, BlendOption.SourceAlpha );
            rd.SetRenderState( RenderState.SourceBlend, BlendOption.SourceAlpha );
            rd.SetRenderState( RenderState.SpecularEnable, false );
            rd.SetRenderState( RenderState.Lighting, false );

            // amxrs(true) and amxrs(false) bracket only the frame box draw, so the toggle is
            // switched back as soon as the box has been drawn.
            m_chart.amxrs( true );
            _frameBoxHandler.Draw( rd );
            m_chart.amxrs( false );
        }

        /// <summary>
        /// Turns a 3D rectangle into a solid, 1-wide hairline line list of its twelve edges in the
        /// given ARGB colour, using the chart's rendering engine.
        /// </summary>
        internal DrawData MakeBoxBordersDrawData( RectFloat3D rect, Int32 color )
        {
            ColorRD colorBorder = ColorRD.FromArgb( color );

            ElvaRo.RenderingDefinitions.PointFloat3D[] corners = rect.Corners;

            // The array holds eight vertices, one per corner returned by Corners.
            SharpDX.Vector3[] vertex3Ds = new SharpDX.Vector3[8];
            for ( Int32 i = 0; i < corners.Length; i++ )
            {
                ElvaRo.RenderingDefinitions.PointFloat3D p = corners[i];
                vertex3Ds[i] = new SharpDX.Vector3( p.X, p.Y, p.Z );
            }

            // Vertices are paired as line segments, 24 entries for 12 edges. The first four pairs
            // close the loop 0-1-2-3, the next four close 4-5-6-7, and the last four join each
            // corner i to corner i+4.
            SharpDX.Vector3[] vertex = new[]
            {
                vertex3Ds[0], vertex3Ds[1],

                vertex3Ds[1], vertex3Ds[2],
                vertex3Ds[2], vertex3Ds[3],
                vertex3Ds[3], vertex3Ds[0],

                vertex3Ds[4], vertex3Ds[5],
                vertex3Ds[5], vertex3Ds[6],
                vertex3Ds[6], vertex3Ds[7],
                vertex3Ds[7], vertex3Ds[4],

                vertex3Ds[0], vertex3Ds[4],
                vertex3Ds[1], vertex3Ds[5],
                vertex3Ds[2], vertex3Ds[6],
                vertex3Ds[3], vertex3Ds[7]
            };

            DrawData drawData = m_chart.m_rd.MakeLineDrawData3D( vertex, true, 1F,
                                                                 LineOptimization.Hairline.ToRenderingType(), LinePattern.Solid.ToRenderingType(), 1,
                                                                 LineAntialias.Normal.ToRenderingType(), colorBorder, LineJointMitering.Rounded );

            return drawData;
        }

        /// <summary>
        /// Resets sort index of all 3D elements.
        /// </summary>
        protected override void SortingDirty()
        {
            // Without a frame box object there is nothing to re-sort, so the call is skipped.
            if (_frameBoxHandler != null)
            {
                _frameBoxHandler.DirtySorting();
            }
        }

        internal FrameBox FrameBoxInternal { 
            get
            {
                return m_frameBoxInt;
            }
            private set
            { 
                // Setting the same instance again is ignored. Otherwise the value is also handed to
                // the frame box object so both hold the same frame box.
                if (value == m_frameBoxInt)
                {
                    return;
                }
                m_frameBoxInt = value;
                // The setter relies on _frameBoxHandler being non-null whenever a new frame box is
                // assigned.
                _frameBoxHandler.Settings = value;
            }
        }

        #endregion

        /// <summary>
        /// Lays out the legend box for the 3D series (the chart's 3D legend pass draws it). Returns null when the
        /// owner is not a chart. The layout members: row height amzlh, row count amzlg, column width amzlj, column
        /// count amzli, position and size amvmf/amzlc/amzld/amzle, bounds amzlf, legend box icon height amzme,
        /// category font amzlw, series title font amzlx, only-surface-series flag amzmw, show-surface-scales flag amznc,
        /// title box minimum height amzln, title row maximum count amzll, title/scale/unit offsets amzma/amzmb/amzmc,
        /// category flags point-line amzmy, bar amzmn, waterfall amzmz, grid amzna, mesh amznb with their captions
        /// m_categoryText3/2/1/4/5 as the chart's pass pairs them. LightningChart.amxsf updates the series item size, and
        /// LegendBoxLayoutUtils.UpdateMouseActivePosition places the box.
        /// </summary>
        internal global::tasqk anazk(float dpiCoeff, LightningChart.TextMeasureHandler measureString)
        {
            // Only an owner of the chart type can be measured, since its client size and static
            // helpers are used below.
            LightningChart chart = m_owner as LightningChart;

            if (chart == null)
            {
                return null;
            }

            List<SeriesBase3D> listSeries = GetAll3DSeries();

            // Despite its name, this holds the text height of the series title font, and only once
            // some series is shown.
            int nMaxSeriesTitleLength = 0;

            // Stays true only when every series shown in the legend is a surface series. With no
            // shown series it stays true, and bIncludeEntries stays false.
            bool surfaceSeriesUniformEntries = true;
            bool bIncludeEntries = false;

            foreach (SeriesBase3D series in listSeries)
            {
                if (!series.m_bShowInLegendBox)
                {
                    continue;
                }

                bIncludeEntries = true;

                if (!(series is SurfaceSeries3DBase))
                {
                    surfaceSeriesUniformEntries = false;
                }
            }

            if (bIncludeEntries)
            {
                // The title height is measured only when at least one series is shown.
                // Otherwise it stays 0.
                int nMaxLegendSeriesTitleLength = LegendBoxRenderingSpecsBase.TextHeight(m_legendBox3D.m_fontSeriesTitle, measureString);
                if (nMaxSeriesTitleLength < nMaxLegendSeriesTitleLength)
                {
                    nMaxSeriesTitleLength = nMaxLegendSeriesTitleLength;
                }
            }

            // The specs are built from the legend box, the measurer, the DPI factor and the
            // measured title height. The surface-only flag is then copied into amzmw.
            global::tasqk lrs = new global::tasqk(m_legendBox3D, measureString, dpiCoeff, nMaxSeriesTitleLength);
            lrs.amzmw = surfaceSeriesUniformEntries;

            LegendBox3D legendBox = m_legendBox3D;

            // A category heading needs a row as tall as the category font.
            if (legendBox.m_enumCategorization != LegendBox3DCategorization.None)
            {
                lrs.amzlh = Math.Max(lrs.amzlh, LegendBoxRenderingSpecsBase.TextHeight(lrs.amzlw, measureString));
            }

            int nMaxSurfaceTitleLength = 0;
            int nMaxSurfaceRangeAnnouncementLength = 0;
            int nMaxSurfacePrefixLength = 0;
            int nMaxSurfaceSuffixLength = 0;
            int nMaxSurfaceUnitsLength = 0;
            int nMaxSurfaceExponentLength = 0;

            // The scale border is counted on both sides, so a border width of 2 reserves 4.
            int nScaleBorderWidth = legendBox.m_legendBoxSurfaceScale.m_iScaleBorderWidth * 2;

            bool surfaceApplyOwnStyles = false;

            List<SurfaceSeries3DBase> listSurfaceSeries3D = GetAll3DSurfaceSeries();
            // amznc is true only when at least one surface series exists and the surface scale is
            // visible. It decides between full scale measuring and counting title lines.
            lrs.amznc = (0 < listSurfaceSeries3D.Count && legendBox.m_legendBoxSurfaceScale.m_bVisible);

            foreach (SurfaceSeries3DBase surfaceSeries in listSurfaceSeries3D)
            {
                // Surface series that are hidden from the legend, or that have no Y axis, add
                // nothing to the scale layout.
                if (!surfaceSeries.m_bShowInLegendBox || surfaceSeries.m_axisY == null)
                {
                    continue;
                }

                ElvaRo.WPF.ChartingMVVM.Titles.BorderedFilledTitle title = surfaceSeries.m_title;
                ValueRangePalette palette = surfaceSeries.m_palette;
                // The suffix stays empty when the series' Y axis has no units object.
                string suffix = "";
                if (surfaceSeries.m_axisY.m_units != null)
                {
                    suffix = surfaceSeries.m_axisY.m_units.m_strTitleText;
                }

                if (lrs.amznc)
                {
                    // Each surface series enlarges the maxima passed by ref, so after the loop
                    // they hold the largest sizes over all shown surface series.
                    LegendBoxLayoutUtils.CalculateScaleBarSize(legendBox, legendBox.m_legendBoxSurfaceScale, lrs.amzmw,
                        legendBox.m_layout, 4, lrs.amzlx, lrs.fontUnitsText, lrs.fontValueText, nScaleBorderWidth, surfaceSeries, palette, title, suffix,
                        measureString,
                        ref lrs.iTitleBoxMinWidth, ref lrs.amzln,
                        ref lrs.iUnitBoxMinWidth, ref lrs.iUnitBoxMinHeight,
                        ref nMaxSurfaceTitleLength, ref nMaxSurfaceRangeAnnouncementLength, ref nMaxSurfacePrefixLength, ref nMaxSurfaceSuffixLength,
                        ref nMaxSurfaceUnitsLength, ref nMaxSurfaceExponentLength,
                        ref lrs.fSeriesLBWidth, ref lrs.iSeriesLBHeight, ref lrs.amzll);

                    // The styles flag is sticky. It stays set once any palette has visible labels.
                    surfaceApplyOwnStyles |= LegendBoxLayoutUtils.HaveDimColorPaletteLegendBoxTextOrValues(palette);
                }
                else
                {
                    // Without the scale, only the line count of the title matters. For example,
                    // "A\nB" counts as 2 lines.
                    string[] titleLines = title.m_strTitleText.Split('\n');
                    if (lrs.amzll < titleLines.Length)
                    {
                        lrs.amzll = titleLines.Length;
                    }
                }
            }

            if (lrs.amznc)
            {
                // The maxima collected above are turned into amzma, amzmb and amzmc only when the
                // scale is shown.
                LegendBoxLayoutUtils.CalculateScaleBarLayout(legendBox, legendBox.m_legendBoxSurfaceScale,
                    lrs.iTitleBoxMinWidth, lrs.amzln, lrs.iUnitBoxMinWidth, lrs.iUnitBoxMinHeight,
                    nMaxSurfaceTitleLength, nMaxSurfaceRangeAnnouncementLength, nMaxSurfacePrefixLength, nMaxSurfaceSuffixLength,
                    nMaxSurfaceUnitsLength, nMaxSurfaceExponentLength, lrs.fSeriesLBWidth, lrs.iSeriesLBHeight,
                    surfaceApplyOwnStyles, lrs.fontUnitsText, nScaleBorderWidth,
                    measureString,
                    ref lrs.amzma, ref lrs.amzmb, ref lrs.amzmc);
            }

            if (listSeries.Count > 0)
            {
                // When Initialize3DTypeSeriesCounts reports true, both the current and the pending
                // legend icon data are freed so the icons are rebuilt.
                if (Initialize3DTypeSeriesCounts())
                {
                    FreeAllLegendBoxIconData();
                    PendingFreeLegendBoxIconData();
                }

                // Starts with one row. Each layout branch below recalculates the row count.
                lrs.amzlg = 1;
                // The row is at least the title height plus 8, at least the icon height plus the
                // bounds on both sides, and at least the surface scale item height.
                lrs.amzlh = Math.Max(lrs.amzlh, nMaxSeriesTitleLength + 8);
                // Example: a title height of 14 gives 22, an amzme of 16 with an amzlf of 2 gives
                // 20, and an iSeriesLBHeight of 18 gives 18, so the value becomes 22 unless it was
                // already larger.
                lrs.amzlh = Math.Max(lrs.amzlh, lrs.amzme + lrs.amzlf * 2);
                lrs.amzlh = Math.Max(lrs.amzlh, lrs.iSeriesLBHeight);
                // Starting column width; both layout branches below overwrite it with the larger
                // of the last measured title width and the header width.
                lrs.amzlj = (int)lrs.fSeriesLBWidth;

                float titleCalculator = lrs.fSeriesLBWidth;

                int nEntryHeight = 0;
                int nHeaderWidth = 0;
                int nExtraWidth = 0;
                int nExtraHeight = 0;
                int nEntryNo = 0;

                // Each series type adds its category heading at most once: the loop stops at the
                // first shown series of that type. The heading flag and nEntryNo are passed by
                // ref.
                if (legendBox.m_enumCategorization == LegendBox3DCategorization.SeriesType)
                {
                    if (m_listPointLineSeries3D != null)
                    {
                        foreach (PointLineSeries3D series in m_listPointLineSeries3D)
                        {
                            if (series.m_bShowInLegendBox)
                            {
                                UpdateCategoryWidthMax(measureString, legendBox.m_categoryText3, lrs, ref lrs.amzmy, ref nEntryNo);
                                break;
                            }
                        }
                    }
                    if (m_listBarSeries3D != null)
                    {
                        foreach (BarSeries3D series in m_listBarSeries3D)
                        {
                            if (series.m_bShowInLegendBox)
                            {
                                UpdateCategoryWidthMax(measureString, legendBox.m_categoryText2, lrs, ref lrs.amzmn, ref nEntryNo);
                                break;
                            }
                        }
                    }
                    // The waterfall, surface grid and surface mesh lists are enumerated without a
                    // null check, so they must exist when this runs.
                    foreach (WaterfallSeries3D series in m_listWaterfallSeries3D)
                    {
                        if (series.m_bShowInLegendBox)
                        {
                            UpdateCategoryWidthMax(measureString, legendBox.m_categoryText1, lrs, ref lrs.amzmz, ref nEntryNo);
                            break;
                        }
                    }
                    foreach (SurfaceGridSeries3D series in m_listSurfaceGridSeries3D)
                    {
                        if (series.m_bShowInLegendBox)
                        {
                            UpdateCategoryWidthMax(measureString, legendBox.m_categoryText4, lrs, ref lrs.amzna, ref nEntryNo);
                            break;
                        }
                    }
                    foreach (SurfaceMeshSeries3D series in m_listSurfaceMeshSeries3D)
                    {
                        if (series.m_bShowInLegendBox)
                        {
                            UpdateCategoryWidthMax(measureString, legendBox.m_categoryText5, lrs, ref lrs.amznb, ref nEntryNo);
                            break;
                        }
                    }

                    // A header width of 8 is added only when some header width was recorded.
                    if (0 < nHeaderWidth)
                    {
                        nHeaderWidth += 8;
                    }
                }

                // Horizontal layouts put every entry in one row of columns and wrap into more rows
                // only when HorizontalRowSpan is set.
                if (legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    // Every listed series is expected to be a surface, bar or point-line series.
                    foreach (SeriesBase3D series in listSeries)
                    {
                        ElvaRo.WPF.ChartingMVVM.Titles.TitleBase seriesTitle = null;

                        if (series is SurfaceSeries3DBase)
                        {
                            seriesTitle = ((series as SurfaceSeries3DBase).m_title);
                        }
                        else if (series is BarSeries3D)
                        {
                            seriesTitle = ((series as BarSeries3D).m_title);
                        }
                        else if (series is PointLineSeries3D)
                        {
                            seriesTitle = ((series as PointLineSeries3D).m_title);
                        }

                        if (!series.m_bShowInLegendBox)
                        {
                            continue;
                        }

                        // nEntryNo keeps counting on from any SeriesType headers added above, so
                        // the entry count covers both headers and series entries.
                        nEntryNo++;

                        // The title is measured first, and the resulting rectangle is passed by
                        // ref to amxsf, which sizes the entry.
                        RectangleRD rectTitle = UpdateRenderingSpecsForSeriesLBWidthFromSeriesTitle(measureString, legendBox, lrs, seriesTitle.m_strTitleText);

                        // The title width is reset to the series item width before each entry, so
                        // only the last measured entry's width is kept after the loop.
                        titleCalculator = (int)lrs.fSeriesLBWidth;
                        LightningChart.amxsf(legendBox, measureString, lrs.amzmw, ref titleCalculator, ref nEntryHeight, ref nExtraWidth, ref nExtraHeight,
                            ref nMaxSurfacePrefixLength, ref nMaxSurfaceSuffixLength, ref nMaxSurfaceUnitsLength, ref nMaxSurfaceRangeAnnouncementLength,
                            series, ref rectTitle);
                    }

                    // The column width is the larger of the last measured entry width and the
                    // header width. The column count equals the number of entries, headers
                    // included.
                    lrs.amzlj = Math.Max((int)titleCalculator, nHeaderWidth);
                    lrs.amzli = nEntryNo;
                    lrs.amzlg = 1;

                    // Row-span wrapping applies only in HorizontalRowSpan layout, and only when the
                    // combined width of all entries exceeds the client width.
                    if (lrs.amzlj * nEntryNo > chart.m_iClientSizeW && legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
                    {
                        // Example: a column width of 120, 10 entries and a client width of 500
                        // give 1200 / 500 = 2.4, rounded up to 3 rows. Columns are floor(10 / 3) =
                        // 3, and since 3 times 3 is less than 10 the loop raises the rows to 4, so
                        // 4 by 3 holds all 10 entries.
                        lrs.amzlg = (int)Math.Ceiling((double)(lrs.amzlj * (float)nEntryNo / chart.m_iClientSizeW));

                        // There can never be more rows than entries.
                        if (lrs.amzlg > nEntryNo)
                        {
                            lrs.amzlg = nEntryNo;
                        }

                        lrs.amzli = (int)Math.Floor((double)(nEntryNo / (float)lrs.amzlg));

                        // With zero columns the product would always stay 0 and the loop could
                        // never end, so it runs only for a positive column count.
                        if (0 < lrs.amzli)
                        {
                            while (lrs.amzli * lrs.amzlg < nEntryNo)
                            {
                                lrs.amzlg++;
                            }
                        }
                    }
                }
                else
                {
                    // Despite its name, this accumulates pixel heights, not a count of entries.
                    int noOfEntriesInSeries = 0;

                    foreach (SeriesBase3D series in listSeries)
                    {
                        ElvaRo.WPF.ChartingMVVM.Titles.TitleBase seriesTitle = null;

                        if (series is SurfaceSeries3DBase)
                        {
                            seriesTitle = ((series as SurfaceSeries3DBase).m_title);
                        }
                        else if (series is BarSeries3D)
                        {
                            seriesTitle = ((series as BarSeries3D).m_title);
                        }
                        else if (series is PointLineSeries3D)
                        {
                            seriesTitle = ((series as PointLineSeries3D).m_title);
                        }

                        if (!series.m_bShowInLegendBox)
                        {
                            continue;
                        }

                        RectangleRD rectTitle = UpdateRenderingSpecsForSeriesLBWidthFromSeriesTitle(measureString, legendBox, lrs, seriesTitle.m_strTitleText);

                        titleCalculator = (int)lrs.fSeriesLBWidth;

                        // The same measuring call as in the horizontal branch. Here only the
                        // returned entry height decides how much each series adds to the stack.
                        LightningChart.amxsf(legendBox, measureString, lrs.amzmw, ref titleCalculator, ref nEntryHeight, ref nExtraWidth, ref nExtraHeight,
                            ref nMaxSurfacePrefixLength, ref nMaxSurfaceSuffixLength, ref nMaxSurfaceUnitsLength, ref nMaxSurfaceUnitsLength,
                            series, ref rectTitle);

                        // Each entry takes at least the row height; a taller measured entry adds
                        // its own height instead.
                        if (nEntryHeight < lrs.amzlh)
                        {
                            noOfEntriesInSeries += lrs.amzlh;
                        }
                        else
                        {
                            noOfEntriesInSeries += nEntryHeight;
                        }
                    }

                    int nNoOfScaleEntries = 0;

                    // In SeriesType categorization, each series-type header that was laid out adds
                    // one row height to the stacked height.
                    if (legendBox.m_enumCategorization == LegendBox3DCategorization.SeriesType)
                    {
                        if (m_listPointLineSeries3D != null && m_listPointLineSeries3D.Count > 0 && lrs.amzmy)
                        {
                            nNoOfScaleEntries += lrs.amzlh;
                        }
                        if (m_listBarSeries3D != null && m_listBarSeries3D.Count > 0 && lrs.amzmn)
                        {
                            nNoOfScaleEntries += lrs.amzlh;
                        }
                        if (m_listWaterfallSeries3D.Count > 0 && lrs.amzmz)
                        {
                            nNoOfScaleEntries += lrs.amzlh;
                        }
                        if (m_listSurfaceGridSeries3D.Count > 0 && lrs.amzna)
                        {
                            nNoOfScaleEntries += lrs.amzlh;
                        }
                        if (m_listSurfaceMeshSeries3D.Count > 0 && lrs.amznb)
                        {
                            nNoOfScaleEntries += lrs.amzlh;
                        }
                    }

                    int nWholeHeight = noOfEntriesInSeries + nNoOfScaleEntries;

                    lrs.amzlj = Math.Max((int)titleCalculator, nHeaderWidth);

                    // The row count is the stacked height divided by the row height, truncated.
                    // Three entries and one header of 22 each give 88 / 22 = 4 rows.
                    lrs.amzlg = (int)(nWholeHeight / (float)lrs.amzlh);

                    // Column spanning applies only in VerticalColumnSpan layout, and only when the
                    // stacked height exceeds the client height.
                    if (nWholeHeight > chart.m_iClientSizeH && legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
                    {
                        // Example: a stacked height of 1000 and a client height of 400 give
                        // ceil(2.5) = 3 columns. Rows become 1000 / 3 / 22 = 15, and since 3 times
                        // 15 is not below the integer 1000 / 22 = 45, the columns stay at 3.
                        lrs.amzli = (int)Math.Ceiling((double)(nWholeHeight / (float)chart.m_iClientSizeH));

                        lrs.amzlg = (int)(nWholeHeight / (float)lrs.amzli / lrs.amzlh);

                        // A zero row count would make the loop below spin forever.
                        if (0 < lrs.amzlg)
                        {
                            // The right side uses integer division, so a fractional last row is
                            // not counted when deciding whether more columns are needed.
                            while (lrs.amzli * lrs.amzlg < nWholeHeight / lrs.amzlh)
                            {
                                lrs.amzli++;
                            }
                        }
                    }
                }
            }

            // This runs even when no 3D series exists, using the defaults set by the specs
            // constructor.
            LegendBoxLayoutUtils.UpdateMouseActivePosition(chart, legendBox,
                lrs.amzlj, lrs.amzli, lrs.amzlh, lrs.amzlg,
                out lrs.amvmf, out lrs.amzlc, out lrs.amzld, out lrs.amzle, lrs.amzlf);

            // The caller receives the filled specs, or null only when the owner was not a chart.
            return lrs;
        }
    }
}
