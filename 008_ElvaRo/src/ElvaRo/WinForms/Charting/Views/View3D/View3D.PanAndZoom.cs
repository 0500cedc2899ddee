/*
 * Handles mouse dragging in the 3D view: panning the camera or axis ranges, and drawing the
 * rubber-band box shown while a zoom drag is in progress. PanCamera is given the mouse delta on
 * each move and works from values captured when the drag began: the camera target, the axis ranges
 * in m_rangePanOrZoomStart*, the start hit point m_vec3RayCastingStartForRotate and the start ray
 * m_rayRayCastingStart. Each result is rebuilt from those values, not added to the previous one.
 * ZoomAction places a box between the start hit point and the point where m_pickRay meets a wall
 * of the graph box, and passes it to the renderer through Create3DBoxTube. The three
 * RayZoomPlaneIntersection helpers choose that wall, and both drag methods share the natxl style
 * field.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using SharpDX;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using System.Reflection;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
    public partial class View3D : View3DBase
    {

        #region - 3D -  MouseAction methods -

        /// <summary>
        /// Applies one pan step for the current m_userInteractiveDeviceAction. Every branch
        /// recomputes from drag-start state, so many move events in one drag give the same result
        /// as one event with the same total delta. An action with no matching case changes nothing
        /// apart from natxl.
        /// </summary>
        internal override void PanCamera(SharpDX.Vector3 pvMouseDiff, int x, int y)
        {
            // Sets natxl back to ZoomBoxStyle.None for every pan. Only ZoomAction sets it to In or
            // Out.
            natxl = ZoomBoxStyle.None;

            SharpDX.Vector3 pvTargetPositionOriginalMove;
            SharpDX.Vector3 pvMoveAffection;

            UserInteractiveDeviceButtonAction3D deviceButtonAction = m_userInteractiveDeviceAction;
            switch (deviceButtonAction)
            {
                case UserInteractiveDeviceButtonAction3D.Pan:
                    // Free pan moves the camera target to the drag-start target plus the full
                    // mouse delta. For example, a start target of (0,0,0) and a delta of (5,-2,0)
                    // give a target of (5,-2,0), however many move events came before.
                    pvTargetPositionOriginalMove = m_vPanZoomStartCamTarget + pvMouseDiff;
                    m_camera.m_target.SetValues(pvTargetPositionOriginalMove.X, pvTargetPositionOriginalMove.Y, pvTargetPositionOriginalMove.Z);
                    break;
                case UserInteractiveDeviceButtonAction3D.PanPrimaryXZ:
                    #region PanPrimaryXZ

                    // Hits the pick ray against a horizontal wall (Y plane). If there is no hit,
                    // for example when the ray is parallel to the wall, this event leaves both
                    // axes at their last ranges.
                    if (!RayZoomPlaneIntersectionY3D(ref m_pickRay, out pvMoveAffection))
                        break;

                    // On a linear axis, both the drag-start hit and the current hit are turned
                    // into axis values, and the start range is shifted by their difference, so the
                    // value under the cursor moves with it. Example: the start hit maps to 40, the
                    // current hit maps to 50 and the start range is [0,100], so diff is -10 and
                    // the new range is [-10,90]. The current position now shows value 40.
                    if (m_XAxisPrimary3D.m_scaleType == ScaleType.Linear)
                    {
                        double start = m_XAxisPrimary3D.CoordToAxisValue(m_vec3RayCastingStartForRotate.X, m_dimensions.m_dWidth);
                        double current = m_XAxisPrimary3D.CoordToAxisValue(pvMoveAffection.X, m_dimensions.m_dWidth);
                        double diff = start - current;
                        m_XAxisPrimary3D.SetRange(m_rangePanOrZoomStartAMin + diff, m_rangePanOrZoomStartAMax + diff);
                    }
                    else
                    {
                        // On a non-linear axis, each end of the start range is turned into a
                        // coordinate, moved by the raw mouse delta and turned back into a value,
                        // instead of using the plane hit. Start is raised to m_dZeroLogClamp when
                        // it is infinite or below that clamp, and an infinite end becomes
                        // double.MaxValue, so SetRange never gets an infinity.
                        double width = m_dimensions.m_dWidth;
                        double start = m_XAxisPrimary3D.CoordToAxisValue(m_XAxisPrimary3D.AxisValueToCoord(m_rangePanOrZoomStartAMin, width) + pvMouseDiff.X, width);
                        double end = m_XAxisPrimary3D.CoordToAxisValue(m_XAxisPrimary3D.AxisValueToCoord(m_rangePanOrZoomStartAMax, width) + pvMouseDiff.X, width);
                        if (double.IsInfinity(start) || start < m_XAxisPrimary3D.m_dZeroLogClamp)
                        {
                            start = m_XAxisPrimary3D.m_dZeroLogClamp;
                        }
                        if (double.IsInfinity(end))
                        {
                            end = double.MaxValue;
                        }
                        m_XAxisPrimary3D.SetRange(start, end);
                    }

                    // Handles the second axis of the XZ plane, Z, which uses the depth and the B
                    // pair of start ranges. The A pair goes with X.
                    if (m_ZAxisPrimary3D.m_scaleType == ScaleType.Linear)
                    {
                        double start = m_ZAxisPrimary3D.CoordToAxisValue(m_vec3RayCastingStartForRotate.Z, m_dimensions.m_dDepth);
                        double current = m_ZAxisPrimary3D.CoordToAxisValue(pvMoveAffection.Z, m_dimensions.m_dDepth);
                        double diff = start - current;
                        m_ZAxisPrimary3D.SetRange(m_rangePanOrZoomStartBMin + diff, m_rangePanOrZoomStartBMax + diff);
                    }
                    else
                    {
                        double depth = m_dimensions.m_dDepth;
                        double start = m_ZAxisPrimary3D.CoordToAxisValue(m_ZAxisPrimary3D.AxisValueToCoord(m_rangePanOrZoomStartBMin, depth) + pvMouseDiff.Z, depth);
                        double end = m_ZAxisPrimary3D.CoordToAxisValue(m_ZAxisPrimary3D.AxisValueToCoord(m_rangePanOrZoomStartBMax, depth) + pvMouseDiff.Z, depth);
                        if (double.IsInfinity(start) || start < m_ZAxisPrimary3D.m_dZeroLogClamp)
                        {
                            start = m_ZAxisPrimary3D.m_dZeroLogClamp;
                        }
                        if (double.IsInfinity(end))
                        {
                            end = double.MaxValue;
                        }
                        m_ZAxisPrimary3D.SetRange(start, end);
                    }
                    #endregion
                    break;
                // Pans the X and Y axes along the Z wall. The steps match the XZ case, with X
                // using the A start range and Y using the B start range.
                case UserInteractiveDeviceButtonAction3D.PanPrimaryXY:
                    #region PanPrimaryXY

                    if (!RayZoomPlaneIntersectionZ3D(ref m_pickRay, out pvMoveAffection))
                        break;

                    if (m_XAxisPrimary3D.m_scaleType == ScaleType.Linear)
                    {
                        double start = m_XAxisPrimary3D.CoordToAxisValue(m_vec3RayCastingStartForRotate.X, m_dimensions.m_dWidth);
                        double current = m_XAxisPrimary3D.CoordToAxisValue(pvMoveAffection.X, m_dimensions.m_dWidth);
                        double diff = start - current;
                        m_XAxisPrimary3D.SetRange(m_rangePanOrZoomStartAMin + diff, m_rangePanOrZoomStartAMax + diff);
                    }
                    else
                    {
                        double width = m_dimensions.m_dWidth;
                        double start = m_XAxisPrimary3D.CoordToAxisValue(m_XAxisPrimary3D.AxisValueToCoord(m_rangePanOrZoomStartAMin, width) + pvMouseDiff.X, width);
                        double end = m_XAxisPrimary3D.CoordToAxisValue(m_XAxisPrimary3D.AxisValueToCoord(m_rangePanOrZoomStartAMax, width) + pvMouseDiff.X, width);
                        if (double.IsInfinity(start) || start < m_XAxisPrimary3D.m_dZeroLogClamp)
                        {
                            start = m_XAxisPrimary3D.m_dZeroLogClamp;
                        }
                        if (double.IsInfinity(end))
                        {
                            end = double.MaxValue;
                        }
                        m_XAxisPrimary3D.SetRange(start, end);
                    }

                    if (m_YAxisPrimary3D.m_scaleType == ScaleType.Linear)
                    {
                        // Converts along the height, since Y is measured across m_dHeight, where X
                        // uses the width.
                        double start = m_YAxisPrimary3D.CoordToAxisValue(m_vec3RayCastingStartForRotate.Y, m_dimensions.m_dHeight);
                        double current = m_YAxisPrimary3D.CoordToAxisValue(pvMoveAffection.Y, m_dimensions.m_dHeight);
                        double diff = start - current;
                        m_YAxisPrimary3D.SetRange(m_rangePanOrZoomStartBMin + diff, m_rangePanOrZoomStartBMax + diff);
                    }
                    else
                    {
                        double height = m_dimensions.m_dHeight;
                        double start = m_YAxisPrimary3D.CoordToAxisValue(m_YAxisPrimary3D.AxisValueToCoord(m_rangePanOrZoomStartBMin, height) + pvMouseDiff.Y, height);
                        double end = m_YAxisPrimary3D.CoordToAxisValue(m_YAxisPrimary3D.AxisValueToCoord(m_rangePanOrZoomStartBMax, height) + pvMouseDiff.Y, height);
                        if (double.IsInfinity(start) || start < m_YAxisPrimary3D.m_dZeroLogClamp)
                        {
                            start = m_YAxisPrimary3D.m_dZeroLogClamp;
                        }
                        if (double.IsInfinity(end))
                        {
                            end = double.MaxValue;
                        }
                        m_YAxisPrimary3D.SetRange(start, end);
                    }
                    #endregion Pan XY
                    break;
                // Pans the Y and Z axes along the X wall. Here Y takes the A start range and Z the
                // B start range. Both axes are updated only inside the hit test, so a miss leaves
                // both unchanged.
                case UserInteractiveDeviceButtonAction3D.PanPrimaryYZ:
                    #region PanPrimaryYZ

                    // Receives the intersection point itself, not a difference, and plays the same
                    // role as pvMoveAffection in the other cases.
                    SharpDX.Vector3 pvDiff;
                    if (RayZoomPlaneIntersectionX3D(ref m_pickRay, out pvDiff))
                    {
                        if (m_YAxisPrimary3D.m_scaleType == ScaleType.Linear)
                        {
                            double start = m_YAxisPrimary3D.CoordToAxisValue(m_vec3RayCastingStartForRotate.Y, m_dimensions.m_dHeight);
                            double current = m_YAxisPrimary3D.CoordToAxisValue(pvDiff.Y, m_dimensions.m_dHeight);
                            double diff = start - current;
                            m_YAxisPrimary3D.SetRange(m_rangePanOrZoomStartAMin + diff, m_rangePanOrZoomStartAMax + diff);
                        }
                        else
                        {
                            double height = m_dimensions.m_dHeight;
                            // Uses pvMouseDiff.Y, the raw delta, like the other non-linear
                            // branches, while the linear branch above uses the plane hit.
                            double start = m_YAxisPrimary3D.CoordToAxisValue(m_YAxisPrimary3D.AxisValueToCoord(m_rangePanOrZoomStartAMin, height) + pvMouseDiff.Y, height);
                            double end = m_YAxisPrimary3D.CoordToAxisValue(m_YAxisPrimary3D.AxisValueToCoord(m_rangePanOrZoomStartAMax, height) + pvMouseDiff.Y, height);
                            if (double.IsInfinity(start) || start < m_YAxisPrimary3D.m_dZeroLogClamp)
                            {
                                start = m_YAxisPrimary3D.m_dZeroLogClamp;
                            }
                            if (double.IsInfinity(end))
                            {
                                end = double.MaxValue;
                            }
                            m_YAxisPrimary3D.SetRange(start, end);
                        }

                        if (m_ZAxisPrimary3D.m_scaleType == ScaleType.Linear)
                        {
                            double start = m_ZAxisPrimary3D.CoordToAxisValue(m_vec3RayCastingStartForRotate.Z, m_dimensions.m_dDepth);
                            double current = m_ZAxisPrimary3D.CoordToAxisValue(pvDiff.Z, m_dimensions.m_dDepth);
                            double diff = start - current;
                            m_ZAxisPrimary3D.SetRange(m_rangePanOrZoomStartBMin + diff, m_rangePanOrZoomStartBMax + diff);
                        }
                        else
                        {
                            double depth = m_dimensions.m_dDepth;
                            double start = m_ZAxisPrimary3D.CoordToAxisValue(m_ZAxisPrimary3D.AxisValueToCoord(m_rangePanOrZoomStartBMin, depth) + pvMouseDiff.Z, depth);
                            double end = m_ZAxisPrimary3D.CoordToAxisValue(m_ZAxisPrimary3D.AxisValueToCoord(m_rangePanOrZoomStartBMax, depth) + pvMouseDiff.Z, depth);
                            if (double.IsInfinity(start) || start < m_ZAxisPrimary3D.m_dZeroLogClamp)
                            {
                                start = m_ZAxisPrimary3D.m_dZeroLogClamp;
                            }
                            if (double.IsInfinity(end))
                            {
                                end = double.MaxValue;
                            }
                            m_ZAxisPrimary3D.SetRange(start, end);
                        }
                    }
                    #endregion
                    break;
            }
        }
        #endregion

        #region - Zoom -

        /// <summary>
        /// Updates the zoom feedback box for the current mouse position. It sets m_v3FrontTopLeft
        /// and m_v3BackBottomRight from the drag-start hit and the current pick-ray hit, sets natxl
        /// to In or Out, and builds the box through the renderer. No axis range is changed here.
        /// Any early return leaves natxl at None and builds no box.
        /// </summary>
        internal override void ZoomAction(int x, int y)
        {
            natxl = ZoomBoxStyle.None;

            // A drag to the left of the press point stops here when right-to-left zooming is Off,
            // before any box state is touched.
            if ((x < m_pnMouseDownCoord.X) && m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomAction3D.Off)
                return;
            
            // The graph box is centred on the origin, spanning ±halfWidth, ±halfHeight and ±pos,
            // where pos is half the depth. These limits are used to clamp the hit and to fill in
            // the axes the drag does not cover.
            float halfWidth = (float)(m_dimensions.m_dWidth / 2);
            float halfHeight = (float)(m_dimensions.m_dHeight / 2);
            float pos = (float)(m_dimensions.m_dDepth / 2);

            // XY is the default plane passed to the renderer. Only the branches that zoom in XZ or
            // YZ change it.
            ElvaRo.RenderingDefinitions.Plane3D zoomDir= ElvaRo.RenderingDefinitions.Plane3D.XY;

            // A drag must pass the threshold on both screen axes. Example: with a threshold of
            // (10,10), a drag 30 px right and 4 px down fails on Y (4 < 10) and returns, so a very
            // thin drag shows no box.
            if (m_zoomPanOptions != null && m_zoomPanOptions.m_rectangleZoomingThreshold != null)
            {
                int xDiff = Math.Abs(m_pnMouseDownCoord.X - x);
                int y_diff = Math.Abs(m_pnMouseDownCoord.Y - y);

                if (xDiff < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX
                    || y_diff < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY)
                {
                    return;
                }
            }

            // The XY zoom hits the front or back Z wall, and the box covers the full depth.
            if (m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.ZoomXY)
            {
                #region ZoomXY
                SharpDX.Vector3 pvTarget;
                if (!RayZoomPlaneIntersectionZ3D(ref m_pickRay, out pvTarget))
                    return;
                
                m_v3FrontTopLeft.Z = -pos;
                m_v3BackBottomRight.Z = pos;

                // When limiting is on, the hit is clamped to the face of the graph, so the box
                // can't grow past the data area.
                if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                {
                    if (pvTarget.X < -halfWidth) pvTarget.X = -halfWidth;
                    if (halfWidth < pvTarget.X) pvTarget.X = halfWidth;
                    if (pvTarget.Y < -halfHeight) pvTarget.Y = -halfHeight;
                    if (halfHeight < pvTarget.Y) pvTarget.Y = halfHeight;
                }
                // The corners are ordered by X only, and Y goes with its point. Example: a start
                // of (-20,30) and a hit of (10,-5) give front (-20,30) and back (10,-5), and
                // dragging the other way gives the same corners.
                if (m_vec3RayCastingStartForRotate.X < pvTarget.X)
                {
                    m_v3FrontTopLeft.X = m_vec3RayCastingStartForRotate.X;
                    m_v3FrontTopLeft.Y = m_vec3RayCastingStartForRotate.Y;
                    m_v3BackBottomRight.X = pvTarget.X;
                    m_v3BackBottomRight.Y = pvTarget.Y;
                }
                else
                {
                    m_v3FrontTopLeft.X = pvTarget.X;
                    m_v3FrontTopLeft.Y = pvTarget.Y;
                    m_v3BackBottomRight.X = m_vec3RayCastingStartForRotate.X;
                    m_v3BackBottomRight.Y = m_vec3RayCastingStartForRotate.Y;
                }
                
                #endregion zoomXY 
            }
            else if (m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.ZoomXZ)
            {
                // The XZ zoom hits a Y wall and spans the full height, with the front corner at
                // +halfHeight and the back corner at -halfHeight.
                zoomDir = ElvaRo.RenderingDefinitions.Plane3D.XZ;
                #region ZoomXZ
                SharpDX.Vector3 pvTarget;
                if (!RayZoomPlaneIntersectionY3D(ref m_pickRay, out pvTarget))
                    return;
                
                if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                {
                    if (pvTarget.X < -halfWidth) pvTarget.X = -halfWidth;
                    if (halfWidth < pvTarget.X) pvTarget.X = halfWidth;
                    if (pvTarget.Z < -pos) pvTarget.Z = -pos;
                    if (pos < pvTarget.Z) pvTarget.Z = pos;
                }

                m_v3FrontTopLeft.Y = halfHeight;
                m_v3BackBottomRight.Y = -halfHeight;

                // As in the XY case, the smaller X decides which point becomes the front-top-left
                // corner, and Z goes with its point.
                if (m_vec3RayCastingStartForRotate.X < pvTarget.X)
                {
                    m_v3FrontTopLeft.X = m_vec3RayCastingStartForRotate.X;
                    m_v3FrontTopLeft.Z = m_vec3RayCastingStartForRotate.Z;
                    m_v3BackBottomRight.X = pvTarget.X;
                    m_v3BackBottomRight.Z = pvTarget.Z;
                }
                else
                {
                    m_v3FrontTopLeft.X = pvTarget.X;
                    m_v3FrontTopLeft.Z = pvTarget.Z;
                    m_v3BackBottomRight.X = m_vec3RayCastingStartForRotate.X;
                    m_v3BackBottomRight.Z = m_vec3RayCastingStartForRotate.Z;
                }
                #endregion zoomXZ
            }
            else if (m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.ZoomYZ)
            {
                // The YZ zoom hits an X wall and covers the full width.
                zoomDir = ElvaRo.RenderingDefinitions.Plane3D.YZ;
                #region ZoomYZ
                SharpDX.Vector3 pvTarget;
                if (!RayZoomPlaneIntersectionX3D(ref m_pickRay, out pvTarget))
                    return;

                if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                {
                    if (pvTarget.Y < -halfHeight) pvTarget.Y = -halfHeight;
                    if (halfHeight < pvTarget.Y) pvTarget.Y = halfHeight;
                    if (pvTarget.Z < -pos) pvTarget.Z = -pos;
                    if (pos < pvTarget.Z) pvTarget.Z = pos;
                }

                m_v3FrontTopLeft.X = -halfWidth;
                m_v3BackBottomRight.X = halfWidth;

                // The corners are ordered by Y, but here the larger Y goes into m_v3FrontTopLeft,
                // which is the opposite of the branches ordered by X.
                if (m_vec3RayCastingStartForRotate.Y < pvTarget.Y)
                {
                    m_v3FrontTopLeft.Y = pvTarget.Y;
                    m_v3FrontTopLeft.Z = pvTarget.Z;
                    m_v3BackBottomRight.Y = m_vec3RayCastingStartForRotate.Y;
                    m_v3BackBottomRight.Z = m_vec3RayCastingStartForRotate.Z;
                }
                else
                {
                    m_v3FrontTopLeft.Y = m_vec3RayCastingStartForRotate.Y;
                    m_v3FrontTopLeft.Z = m_vec3RayCastingStartForRotate.Z;
                    m_v3BackBottomRight.Y = pvTarget.Y;
                    m_v3BackBottomRight.Z = pvTarget.Z;
                }
                #endregion zoomYZ
            }
            else if (m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.ZoomX)
            {
                // A zoom on the X axis alone takes its plane from m_activeButtonAction. Only XZ or
                // XY is accepted, and any other action returns without a box.
                SharpDX.Vector3 pvTarget;
                if (m_activeButtonAction == UserInteractiveDeviceButtonAction3D.ZoomXZ)
                {
                    zoomDir = ElvaRo.RenderingDefinitions.Plane3D.XZ;
                    #region ZoomX XZ
                    if (!RayZoomPlaneIntersectionY3D(ref m_pickRay, out pvTarget))
                        return;
                    #endregion ZoomX XZ
                }
                else if (m_activeButtonAction == UserInteractiveDeviceButtonAction3D.ZoomXY)
                {
                    zoomDir = ElvaRo.RenderingDefinitions.Plane3D.XY;
                    #region ZoomX XY
                    if (!RayZoomPlaneIntersectionZ3D(ref m_pickRay, out pvTarget))
                        return;
                    #endregion ZoomX XY
                }
                else
                {
                    return;
                }

                // Only X is clamped and taken from the hit. Y and Z are set below to the full
                // extents of the graph.
                if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                {
                    if (pvTarget.X < -halfWidth) pvTarget.X = -halfWidth;
                    if (halfWidth < pvTarget.X) pvTarget.X = halfWidth;
                }
                if (m_vec3RayCastingStartForRotate.X < pvTarget.X)
                {
                    m_v3FrontTopLeft.X = m_vec3RayCastingStartForRotate.X;
                    m_v3BackBottomRight.X = pvTarget.X;
                }
                else
                {
                    m_v3FrontTopLeft.X = pvTarget.X;
                    m_v3BackBottomRight.X = m_vec3RayCastingStartForRotate.X;
                }
                m_v3FrontTopLeft.Y = halfHeight;
                m_v3FrontTopLeft.Z = -pos;
                m_v3BackBottomRight.Y = -halfHeight;
                m_v3BackBottomRight.Z = pos;
            }
            else if (m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.ZoomY)
            {
                // A zoom on the Y axis alone accepts only the XY or YZ plane from
                // m_activeButtonAction, and it returns for any other action.
                SharpDX.Vector3 pvTarget;
                if (m_activeButtonAction == UserInteractiveDeviceButtonAction3D.ZoomXY)
                {
                    zoomDir = ElvaRo.RenderingDefinitions.Plane3D.XY;
                    #region ZoomY XY
                    if (!RayZoomPlaneIntersectionZ3D(ref m_pickRay, out pvTarget))
                        return;
                    
                    #endregion ZoomY XY
                }
                else if (m_activeButtonAction == UserInteractiveDeviceButtonAction3D.ZoomYZ)
                {
                    zoomDir = ElvaRo.RenderingDefinitions.Plane3D.YZ;
                    #region ZoomY YZ
                    if (!RayZoomPlaneIntersectionX3D(ref m_pickRay, out pvTarget))
                        return;

                    #endregion ZoomY YZ
                }
                else
                {
                    return;
                }

                // Only Y comes from the hit. X and Z are filled in below to span the whole graph.
                if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                {
                    if (pvTarget.Y < -halfHeight) pvTarget.Y = -halfHeight;
                    if (halfHeight < pvTarget.Y) pvTarget.Y = halfHeight;
                }
                if (m_vec3RayCastingStartForRotate.Y < pvTarget.Y)
                {
                    m_v3FrontTopLeft.Y = m_vec3RayCastingStartForRotate.Y;
                    m_v3BackBottomRight.Y = pvTarget.Y;
                }
                else
                {
                    m_v3FrontTopLeft.Y = pvTarget.Y;
                    m_v3BackBottomRight.Y = m_vec3RayCastingStartForRotate.Y;
                }
                m_v3FrontTopLeft.X = -halfWidth;
                m_v3FrontTopLeft.Z = -pos;
                m_v3BackBottomRight.X = halfWidth;
                m_v3BackBottomRight.Z = pos;
            }
            else if (m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.ZoomZ)
            {
                // A zoom on the Z axis alone accepts only the XZ or YZ plane. The box spans the
                // full X and Y, with Y running from -halfHeight at the front corner to +halfHeight
                // at the back, which is the reverse of the ZoomX and ZoomY branches.
                SharpDX.Vector3 pvTarget;
                if (m_activeButtonAction == UserInteractiveDeviceButtonAction3D.ZoomXZ)
                {
                    zoomDir = ElvaRo.RenderingDefinitions.Plane3D.XZ;
                    #region ZoomZ XZ
                    if (!RayZoomPlaneIntersectionY3D(ref m_pickRay, out pvTarget))
                        return;

                    #endregion ZoomZ XZ
                }
                else if (m_activeButtonAction == UserInteractiveDeviceButtonAction3D.ZoomYZ)
                {
                    zoomDir = ElvaRo.RenderingDefinitions.Plane3D.YZ;
                    #region ZoomZ YZ
                    if (!RayZoomPlaneIntersectionX3D(ref m_pickRay, out pvTarget))
                        return;

                    #endregion ZoomZ YZ
                }
                else
                {
                    return;
                }

                if (m_zoomPanOptions.m_bLimitZoomInsideGraph)
                {
                    if (pvTarget.Z < -pos) pvTarget.Z = -pos;
                    if (pos < pvTarget.Z) pvTarget.Z = pos;
                }
                if (m_vec3RayCastingStartForRotate.Z < pvTarget.Z)
                {
                    m_v3FrontTopLeft.Z = m_vec3RayCastingStartForRotate.Z;
                    m_v3BackBottomRight.Z = pvTarget.Z;
                }
                else
                {
                    m_v3FrontTopLeft.Z = pvTarget.Z;
                    m_v3BackBottomRight.Z = m_vec3RayCastingStartForRotate.Z;
                }
                m_v3FrontTopLeft.X = -halfWidth;
                m_v3FrontTopLeft.Y = -halfHeight;
                m_v3BackBottomRight.X = halfWidth;
                m_v3BackBottomRight.Y = halfHeight;
            }

            // Out is chosen only for a leftward drag with ZoomOut set. A rightward drag, or a
            // leftward drag under any other setting that got past the Off check, draws an In box.
            if ((x < m_pnMouseDownCoord.X)
                && m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomAction3D.ZoomOut)
            {
                natxl = ZoomBoxStyle.Out;
            }
            else
            {
                natxl = ZoomBoxStyle.In;
            }

            //draw zoom area borders
            
            if (natxl == ZoomBoxStyle.In)
            {
                // The zoom-in edge line style is used, with the zoom box colour. natxj and natxk
                // are passed by ref, so Create3DBoxTube can replace them.
                m_Chart.m_rd.Create3DBoxTube(ref natxj, ref natxk, natxl, // zoom box
                    m_zoomPanOptions.m_bDrawFrontCrossWhenZoomingOut, m_v3FrontTopLeft, m_v3BackBottomRight, 
                    m_zoomPanOptions.m_colorZoomBoxRD.ToArgb(), (ElvaRo.RenderingDefinitions.LinePattern)m_zoomPanOptions.m_lineStyleEdgeZoomIn.m_enumPattern,
                    m_zoomPanOptions.m_lineStyleEdgeZoomIn.m_iPatternScale, 
                    (ElvaRo.RenderingDefinitions.LineAntialias)m_zoomPanOptions.m_lineStyleEdgeZoomIn.m_enumAntiAliasing, 
                    m_zoomPanOptions.m_lineStyleEdgeZoomIn.m_carInternalArgb, zoomDir);
            }
            else
            {
                // Same as the In call, but with the zoom-out edge line style. The front-cross flag
                // goes to both calls.
                m_Chart.m_rd.Create3DBoxTube(ref natxj, ref natxk, natxl, // zoom box
                    m_zoomPanOptions.m_bDrawFrontCrossWhenZoomingOut, m_v3FrontTopLeft, m_v3BackBottomRight,
                    m_zoomPanOptions.m_colorZoomBoxRD.ToArgb(), (ElvaRo.RenderingDefinitions.LinePattern)m_zoomPanOptions.m_lineStyleEdgeZoomOut.m_enumPattern,
                    m_zoomPanOptions.m_lineStyleEdgeZoomOut.m_iPatternScale,
                    (ElvaRo.RenderingDefinitions.LineAntialias)m_zoomPanOptions.m_lineStyleEdgeZoomOut.m_enumAntiAliasing, 
                    m_zoomPanOptions.m_lineStyleEdgeZoomOut.m_carInternalArgb, zoomDir);
            }
        }

        /// <summary>
        /// Finds where the ray meets one of the two Z walls at ±depth/2. The wall is picked from
        /// the drag-start ray, not the current one, so it stays the same for the whole drag.
        /// Example: a start direction of (0,0,1) reversed is (0,0,-1), which is at angle 0 to the
        /// normal -Z, so the -depth/2 wall is kept. A direction of (0,0,-1) gives an angle of π, so
        /// the +depth/2 wall is used.
        /// </summary>
        private bool RayZoomPlaneIntersectionZ3D(ref SharpDX.Ray ray, out SharpDX.Vector3 output)
        {
            SharpDX.Plane intersectionPlane = new SharpDX.Plane(new SharpDX.Vector3(0,0, (float)(-m_dimensions.m_dDepth/2)), new SharpDX.Vector3( 0, 0, -1));

            double dOldA = MathRoutines.AngleRadBetweenVectors(-m_rayRayCastingStart.Direction, intersectionPlane.Normal);
            if (dOldA > Math.PI / 2)
            {
                intersectionPlane = new SharpDX.Plane(new SharpDX.Vector3(0, 0, (float)(m_dimensions.m_dDepth / 2)), new SharpDX.Vector3(0, 0, 1));
            }
            // SharpDX's Intersects returns false when the ray does not reach the plane, and the
            // callers then skip the update.
            return intersectionPlane.Intersects(ref ray, out output);
        }

        /// <summary>
        /// Does the same for the Y walls. It starts with the top wall at +height/2 and a +Y normal,
        /// and moves to the bottom wall when the reversed start direction is more than 90° from
        /// that normal.
        /// </summary>
        private bool RayZoomPlaneIntersectionY3D(ref SharpDX.Ray ray, out SharpDX.Vector3 output)
        {
            SharpDX.Plane intersectionPlane = new SharpDX.Plane(new SharpDX.Vector3(0, (float)(m_dimensions.m_dHeight / 2), 0), new SharpDX.Vector3(0, 1, 0));

            double dOldA = MathRoutines.AngleRadBetweenVectors(-m_rayRayCastingStart.Direction, intersectionPlane.Normal);
            if (dOldA > Math.PI / 2)
            {
                intersectionPlane = new SharpDX.Plane(new SharpDX.Vector3(0, (float)(-m_dimensions.m_dHeight / 2), 0), new SharpDX.Vector3(0, -1, 0));
            }
            return intersectionPlane.Intersects(ref ray, out output);
        }

        /// <summary>
        /// Does the same for the X walls at ±width/2. The Z part of the point has no effect on a
        /// plane whose normal lies along X.
        /// </summary>
        private bool RayZoomPlaneIntersectionX3D(ref SharpDX.Ray ray, out SharpDX.Vector3 output)
        {
            SharpDX.Plane intersectionPlane = new SharpDX.Plane(new SharpDX.Vector3((float)(-m_dimensions.m_dWidth / 2), 0, (float)(-m_dimensions.m_dDepth / 2)), new SharpDX.Vector3(-1, 0, 0));

            double dOldA = MathRoutines.AngleRadBetweenVectors(-m_rayRayCastingStart.Direction, intersectionPlane.Normal);
            if (dOldA > Math.PI / 2)
            {
                intersectionPlane = new SharpDX.Plane(new SharpDX.Vector3((float)(m_dimensions.m_dWidth / 2), 0, (float)(-m_dimensions.m_dDepth / 2)), new SharpDX.Vector3(1, 0, 0));
            }
            return intersectionPlane.Intersects(ref ray, out output);
        }
        #endregion

        #region - Fill Updates -

        #endregion

        #region - Graphics Draw - 

        #endregion

        #region - Update Control Methods -

        /// <summary>
        /// Gives the frame box settings. The private setter also copies a new value into
        /// natxx.UiSettings, so the two stay in step.
        /// </summary>
        internal FrameBox FrameBoxGraphic3D
        {
            get
            {
                return m_frameBoxInt;
            }

            private set
            {
                // A value equal to the current one returns early, so natxx.UiSettings is not
                // assigned again.
                if (value == m_frameBoxInt)
                {
                    // no change
                    return;
                }
                m_frameBoxInt = value;
                natxx.UiSettings = value;
            }
        }

        #endregion

        /// <summary>
        /// Sets natxx.m_UiSettingsUpdate before the base sorting handling runs. The flag is skipped
        /// when natxx is null.
        /// </summary>
        protected override void SortingDirty()
        {
            if (natxx != null)
            {
                natxx.m_UiSettingsUpdate = true;
            }
            base.SortingDirty();
        }

        #region - ToString -
        /// <summary>
        /// Returns a fixed label for this view type, whatever its state.
        /// </summary>
        public override string ToString()
        {
            return "3D view";
        }
        #endregion
    }
}
