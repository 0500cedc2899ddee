/*
 * Turns a mouse drag in the 3D view into a zoom box, releases textures tied to the rendering
 * device, draws the frame box and responds to resizes. HandleView3DZoom projects the current pick
 * ray onto a boundary plane of the graph box, chosen by the mouse-down ray. It combines that hit
 * with the stored drag-start point (m_zoomPointIntersectStartW) to set the two opposite corners
 * m_v3FrontTopLeft and m_v3BackBottomRight. It then asks the renderer to rebuild m_ddZoomBox and
 * m_ddZoomBoxEdge. The drag-start fields, m_pickRay and m_rayMouseDown must be set before it runs,
 * and every run overwrites the shared corner and style fields.
 */
using System;
using System.Collections.Generic;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Series3D;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using SharpDX;

namespace ElvaRo.WPF.BindableCharting.Views.View3D
{
    using PointFloat3D = ElvaRo.RenderingDefinitions.PointFloat3D; // engine-side 3D points (the public PointFloat3D is MeshModel's API type)
    using LinePattern = ElvaRo.RenderingDefinitions.LinePattern;
    using LineAntialias = ElvaRo.RenderingDefinitions.LineAntialias;
    /// <summary>
    /// 3D view class.
    /// </summary>
    public partial class View3D : View3DBase
    {
        /// <summary>
        /// Runs during a drag: each call recomputes the zoom box from scratch and rebuilds its
        /// geometry, or returns early and leaves the previous box geometry untouched.
        /// </summary>
        internal override void HandleView3DZoom( Int32 mouseX, Int32 mouseY )
        {
            // The style is reset first, so any early return below leaves it at None.
            m_eZoomBoxStyle = ZoomBoxStyle.None;

            // return for now, whole graph widening makes really no sense, it is base of the graph that need to be kept as it was
            if ( mouseX < m_pnMouseDownCoord.X && m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomAction3D.Off )
            {
                // A right-to-left drag with RightToLeftZoomAction3D.Off builds no box at all.
                return;
            }

            // Half extents of the graph box, which is centred on the origin; e.g. a width of 200
            // gives fHalfW_f = 100, so X runs from -100 to +100.
            float fHalfW_f = (float)( m_dimensions.m_dWidth / 2 );
            float fHalfH_f = (float)( m_dimensions.m_dHeight / 2 );
            float fHalfD_f = (float)( m_dimensions.m_dDepth / 2 );

            // Stays XY if m_mouseButtonAction matches none of the zoom modes below; in that case
            // the corners keep their previous values and are still passed to the renderer.
            Plane3D plane = Plane3D.XY;

            // if rectangle zooming is enabled then check that drag distance is large enough to acknowledge rectangle zooming
            if ( m_zoomPanOptions != null && m_zoomPanOptions.m_rectangleZoomingThreshold != null )
            {
                // Both axes must reach their threshold. With a threshold of (10, 10), a drag of 30
                // by 5 pixels returns here because 5 < 10.
                Int32 iDistX = Math.Abs( m_pnMouseDownCoord.X - mouseX );
                Int32 iDistY = Math.Abs( m_pnMouseDownCoord.Y - mouseY );
                if ( iDistX < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX || iDistY < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY )
                {
                    return;
                }
            }

            // ZoomXY
            if ( m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomXY )
            {
                Vector3 v3IntersectPoint;
                // The hit is taken on whichever Z face of the box looks toward the mouse-down ray;
                // a miss (for example a ray parallel to the plane) ends the call with no new box.
                if ( GetXYPlaneIntersectPoint( ref m_pickRay, out v3IntersectPoint ) == false )
                {
                    return;
                }

                // An XY zoom always spans the full depth, so only X and Y come from the drag.
                m_v3FrontTopLeft.Z = ( -fHalfD_f );
                m_v3BackBottomRight.Z = ( +fHalfD_f );

                // possibly limit inside graph
                if ( m_zoomPanOptions.m_bLimitZoomInsideGraph )
                {
                    // Clamping keeps only the two in-plane coordinates inside the half extents;
                    // e.g. with fHalfW_f = 50, an X of 73 becomes 50 and -80 becomes -50.
                    if ( v3IntersectPoint.X < -fHalfW_f )
                    {
                        v3IntersectPoint.X = ( -fHalfW_f );
                    }
                    if ( fHalfW_f < v3IntersectPoint.X )
                    {
                        v3IntersectPoint.X = ( fHalfW_f );
                    }
                    if ( v3IntersectPoint.Y < -fHalfH_f )
                    {
                        v3IntersectPoint.Y = ( -fHalfH_f );
                    }
                    if ( fHalfH_f < v3IntersectPoint.Y )
                    {
                        v3IntersectPoint.Y = ( fHalfH_f );
                    }
                }

                // Start and end are ordered by X alone, and Y travels with its point. Start (-10,
                // 5) and current (20, -3) give front-top-left (-10, 5) and back-bottom-right (20,
                // -3).
                if ( m_zoomPointIntersectStartW.X < v3IntersectPoint.X )
                {
                    m_v3FrontTopLeft.X = ( m_zoomPointIntersectStartW.X );
                    m_v3FrontTopLeft.Y = ( m_zoomPointIntersectStartW.Y );
                    m_v3BackBottomRight.X = ( v3IntersectPoint.X );
                    m_v3BackBottomRight.Y = ( v3IntersectPoint.Y );
                }
                else
                {
                    m_v3FrontTopLeft.X = ( v3IntersectPoint.X );
                    m_v3FrontTopLeft.Y = ( v3IntersectPoint.Y );
                    m_v3BackBottomRight.X = ( m_zoomPointIntersectStartW.X );
                    m_v3BackBottomRight.Y = ( m_zoomPointIntersectStartW.Y );
                }
            }
            else if ( m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomXZ )
            {
                plane = Plane3D.XZ;

                Vector3 v3IntersectPoint;
                // For XZ the hit lies on one of the Y faces of the box, chosen the same way.
                if ( GetXZPlaneIntersectPoint( ref m_pickRay, out v3IntersectPoint ) == false )
                {
                    return;
                }

                // possibly limit inside graph
                if ( m_zoomPanOptions.m_bLimitZoomInsideGraph )
                {
                    if ( v3IntersectPoint.X < -fHalfW_f )
                    {
                        v3IntersectPoint.X = ( -fHalfW_f );
                    }
                    if ( fHalfW_f < v3IntersectPoint.X )
                    {
                        v3IntersectPoint.X = ( fHalfW_f );
                    }
                    if ( v3IntersectPoint.Z < -fHalfD_f )
                    {
                        v3IntersectPoint.Z = ( -fHalfD_f );
                    }
                    if ( fHalfD_f < v3IntersectPoint.Z )
                    {
                        v3IntersectPoint.Z = ( fHalfD_f );
                    }
                }

                // Y is fixed to the full height, with front-top-left at +fHalfH_f and
                // back-bottom-right at -fHalfH_f.
                m_v3FrontTopLeft.Y = ( fHalfH_f );
                m_v3BackBottomRight.Y = ( -fHalfH_f );

                // Ordered by X as in the XY case, with Z carried along with each point.
                if ( m_zoomPointIntersectStartW.X < v3IntersectPoint.X )
                {
                    m_v3FrontTopLeft.X = ( m_zoomPointIntersectStartW.X );
                    m_v3FrontTopLeft.Z = ( m_zoomPointIntersectStartW.Z );
                    m_v3BackBottomRight.X = ( v3IntersectPoint.X );
                    m_v3BackBottomRight.Z = ( v3IntersectPoint.Z );
                }
                else
                {
                    m_v3FrontTopLeft.X = ( v3IntersectPoint.X );
                    m_v3FrontTopLeft.Z = ( v3IntersectPoint.Z );
                    m_v3BackBottomRight.X = ( m_zoomPointIntersectStartW.X );
                    m_v3BackBottomRight.Z = ( m_zoomPointIntersectStartW.Z );
                }
            }
            else if ( m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomYZ )
            {
                plane = Plane3D.YZ;

                Vector3 v3IntersectPoint;
                // For YZ the hit lies on one of the X faces of the box.
                if ( GetYZPlaneIntersectPoint( ref m_pickRay, out v3IntersectPoint ) == false )
                {
                    return;
                }

                // possibly limit inside graph
                if ( m_zoomPanOptions.m_bLimitZoomInsideGraph )
                {
                    if ( v3IntersectPoint.Y < -fHalfH_f )
                    {
                        v3IntersectPoint.Y = ( -fHalfH_f );
                    }
                    if ( fHalfH_f < v3IntersectPoint.Y )
                    {
                        v3IntersectPoint.Y = ( fHalfH_f );
                    }
                    if ( v3IntersectPoint.Z < -fHalfD_f )
                    {
                        v3IntersectPoint.Z = ( -fHalfD_f );
                    }
                    if ( fHalfD_f < v3IntersectPoint.Z )
                    {
                        v3IntersectPoint.Z = ( fHalfD_f );
                    }
                }

                // X spans the full width.
                m_v3FrontTopLeft.X = ( -fHalfW_f );
                m_v3BackBottomRight.X = ( fHalfW_f );

                // Here ordering is by Y, and the larger Y goes to front-top-left: start Y 2 and
                // current Y 8 put 8 in m_v3FrontTopLeft.Y.
                if ( m_zoomPointIntersectStartW.Y < v3IntersectPoint.Y )
                {
                    m_v3FrontTopLeft.Y = ( v3IntersectPoint.Y );
                    m_v3FrontTopLeft.Z = ( v3IntersectPoint.Z );
                    m_v3BackBottomRight.Y = ( m_zoomPointIntersectStartW.Y );
                    m_v3BackBottomRight.Z = ( m_zoomPointIntersectStartW.Z );
                }
                else
                {
                    m_v3FrontTopLeft.Y = ( m_zoomPointIntersectStartW.Y );
                    m_v3FrontTopLeft.Z = ( m_zoomPointIntersectStartW.Z );
                    m_v3BackBottomRight.Y = ( v3IntersectPoint.Y );
                    m_v3BackBottomRight.Z = ( v3IntersectPoint.Z );
                }
            }
            // ZoomX
            else if ( m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomX )
            {
                Vector3 v3IntersectPoint;
                // Single-axis modes take their hit from the plane set in m_zoomPlaneForSingleAxis.
                // ZoomX accepts only XZ or XY, and any other setting, or a miss, returns.
                if ( m_zoomPlaneForSingleAxis == UserInteractiveDeviceButtonAction3D.ZoomXZ && GetXZPlaneIntersectPoint( ref m_pickRay, out v3IntersectPoint ) )
                {
                    plane = Plane3D.XZ;
                }
                else if ( m_zoomPlaneForSingleAxis == UserInteractiveDeviceButtonAction3D.ZoomXY && GetXYPlaneIntersectPoint( ref m_pickRay, out v3IntersectPoint ) )
                {
                    plane = Plane3D.XY;
                }
                else
                {
                    return;
                }

                // possibly limit inside graph
                if ( m_zoomPanOptions.m_bLimitZoomInsideGraph )
                {
                    // Only the zoomed axis is clamped, because the other two are overwritten with
                    // full extents below.
                    if ( v3IntersectPoint.X < -fHalfW_f )
                    {
                        v3IntersectPoint.X = ( -fHalfW_f );
                    }
                    if ( fHalfW_f < v3IntersectPoint.X )
                    {
                        v3IntersectPoint.X = ( fHalfW_f );
                    }
                }

                // Lower X goes to front-top-left whichever direction the drag took.
                if ( m_zoomPointIntersectStartW.X < v3IntersectPoint.X )
                {
                    m_v3FrontTopLeft.X = ( m_zoomPointIntersectStartW.X );
                    m_v3BackBottomRight.X = ( v3IntersectPoint.X );
                }
                else
                {
                    m_v3FrontTopLeft.X = ( v3IntersectPoint.X );
                    m_v3BackBottomRight.X = ( m_zoomPointIntersectStartW.X );
                }

                // Y and Z span the whole box, so the tube covers everything except the dragged X
                // range.
                m_v3FrontTopLeft.Y = ( fHalfH_f );
                m_v3FrontTopLeft.Z = ( -fHalfD_f );
                m_v3BackBottomRight.Y = ( -fHalfH_f );
                m_v3BackBottomRight.Z = ( fHalfD_f );
            }
            // ZoomY
            else if ( m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomY )
            {
                Vector3 v3IntersectPoint;
                // ZoomY accepts only the XY or YZ plane.
                if ( m_zoomPlaneForSingleAxis == UserInteractiveDeviceButtonAction3D.ZoomXY && GetXYPlaneIntersectPoint( ref m_pickRay, out v3IntersectPoint ) )
                {
                    plane = Plane3D.XY;
                }
                else if ( m_zoomPlaneForSingleAxis == UserInteractiveDeviceButtonAction3D.ZoomYZ && GetYZPlaneIntersectPoint( ref m_pickRay, out v3IntersectPoint ) )
                {
                    plane = Plane3D.YZ;
                }
                else
                {
                    return;
                }

                // possibly limit inside graph
                if ( m_zoomPanOptions.m_bLimitZoomInsideGraph )
                {
                    if ( v3IntersectPoint.Y < -fHalfH_f )
                    {
                        v3IntersectPoint.Y = ( -fHalfH_f );
                    }
                    if ( fHalfH_f < v3IntersectPoint.Y )
                    {
                        v3IntersectPoint.Y = ( fHalfH_f );
                    }
                }

                // Unlike the YZ case, the lower Y goes to front-top-left here.
                if ( m_zoomPointIntersectStartW.Y < v3IntersectPoint.Y )
                {
                    m_v3FrontTopLeft.Y = ( m_zoomPointIntersectStartW.Y );
                    m_v3BackBottomRight.Y = ( v3IntersectPoint.Y );
                }
                else
                {
                    m_v3FrontTopLeft.Y = ( v3IntersectPoint.Y );
                    m_v3BackBottomRight.Y = ( m_zoomPointIntersectStartW.Y );
                }

                // X and Z are set to the full box.
                m_v3FrontTopLeft.X = ( -fHalfW_f );
                m_v3FrontTopLeft.Z = ( -fHalfD_f );
                m_v3BackBottomRight.X = ( fHalfW_f );
                m_v3BackBottomRight.Z = ( fHalfD_f );
            }
            else if ( m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomZ )
            {
                Vector3 v3IntersectPoint;
                // ZoomZ accepts only the XZ or YZ plane.
                if ( m_zoomPlaneForSingleAxis == UserInteractiveDeviceButtonAction3D.ZoomXZ && GetXZPlaneIntersectPoint( ref m_pickRay, out v3IntersectPoint ) )
                {
                    plane = Plane3D.XZ;
                }
                else if ( m_zoomPlaneForSingleAxis == UserInteractiveDeviceButtonAction3D.ZoomYZ && GetYZPlaneIntersectPoint( ref m_pickRay, out v3IntersectPoint ) )
                {
                    plane = Plane3D.YZ;
                }
                else
                {
                    return;
                }

                // possibly limit inside graph
                if ( m_zoomPanOptions.m_bLimitZoomInsideGraph )
                {
                    if ( v3IntersectPoint.Z < -fHalfD_f )
                    {
                        v3IntersectPoint.Z = ( -fHalfD_f );
                    }
                    if ( fHalfD_f < v3IntersectPoint.Z )
                    {
                        v3IntersectPoint.Z = ( fHalfD_f );
                    }
                }

                // Lower Z goes to front-top-left.
                if ( m_zoomPointIntersectStartW.Z < v3IntersectPoint.Z )
                {
                    m_v3FrontTopLeft.Z = ( m_zoomPointIntersectStartW.Z );
                    m_v3BackBottomRight.Z = ( v3IntersectPoint.Z );
                }
                else
                {
                    m_v3FrontTopLeft.Z = ( v3IntersectPoint.Z );
                    m_v3BackBottomRight.Z = ( m_zoomPointIntersectStartW.Z );
                }

                // Full X and Y extents; here front-top-left takes the negative height and
                // back-bottom-right the positive.
                m_v3FrontTopLeft.X = ( -fHalfW_f );
                m_v3FrontTopLeft.Y = ( -fHalfH_f );
                m_v3BackBottomRight.X = ( fHalfW_f );
                m_v3BackBottomRight.Y = ( fHalfH_f );
            }

            // The Out style needs both a right-to-left drag and the ZoomOut option. Every other
            // case that reaches here, including left-to-right drags, uses In.
            if ( mouseX < m_pnMouseDownCoord.X && m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomAction3D.ZoomOut )
            {
                m_eZoomBoxStyle = ZoomBoxStyle.Out;
            }
            else
            {
                m_eZoomBoxStyle = ZoomBoxStyle.In;
            }
            if ( m_eZoomBoxStyle == ZoomBoxStyle.In )
            {
                // The two draw-data fields are passed by ref so the renderer call can create or
                // replace them. The In and Out branches differ only in which edge line style they
                // pass.
                m_chart.m_rd.Create3DBoxTube( ref m_ddZoomBox, ref m_ddZoomBoxEdge, m_eZoomBoxStyle,
                                              m_zoomPanOptions.m_bDrawFrontCrossWhenZoomingOut,
                                              m_v3FrontTopLeft, m_v3BackBottomRight,
                                              m_zoomPanOptions.m_colorZoomBox.ToArgb(),
                                              (LinePattern)m_zoomPanOptions.m_lineStyleEdgeZoomIn.m_enumPattern,
                                              m_zoomPanOptions.m_lineStyleEdgeZoomIn.m_iPatternScale,
                                              (LineAntialias)m_zoomPanOptions.m_lineStyleEdgeZoomIn.m_enumAntiAliasing,
                                              m_zoomPanOptions.m_lineStyleEdgeZoomIn.m_colorInt, plane );
            }
            else
            {
                // Zoom-out uses m_lineStyleEdgeZoomOut for pattern, scale, antialiasing and edge
                // colour; the fill colour and plane come from the same sources as the In branch.
                m_chart.m_rd.Create3DBoxTube( ref m_ddZoomBox, ref m_ddZoomBoxEdge, m_eZoomBoxStyle,
                                              m_zoomPanOptions.m_bDrawFrontCrossWhenZoomingOut,
                                              m_v3FrontTopLeft, m_v3BackBottomRight,
                                              m_zoomPanOptions.m_colorZoomBox.ToArgb(),
                                              (LinePattern)m_zoomPanOptions.m_lineStyleEdgeZoomOut.m_enumPattern,
                                              m_zoomPanOptions.m_lineStyleEdgeZoomOut.m_iPatternScale,
                                              (LineAntialias)m_zoomPanOptions.m_lineStyleEdgeZoomOut.m_enumAntiAliasing,
                                              m_zoomPanOptions.m_lineStyleEdgeZoomOut.m_colorInt, plane );
            }
        }

        /// <summary>
        /// Returns the point where the current ray meets the Z face of the box that points back
        /// toward the mouse-down ray. The result is false when SharpDX Plane.Intersects finds no
        /// hit.
        /// </summary>
        private Boolean GetXYPlaneIntersectPoint( ref Ray rayCurrent, out Vector3 pointIntersectCurrentW )
        {
            // Front face at z = -depth/2 with an outward normal of -Z.
            Plane planeFront = new Plane( new Vector3( 0f, 0f, (float)( -m_dimensions.m_dDepth / 2 ) ), new Vector3( 0f, 0f, -1f ) );

            // The mouse-down direction is negated so the angle is measured toward the viewer, not
            // toward the scene.
            Double dAngleDegrees = Tools3D.CalcAngleBetweenVectors( -m_rayMouseDown.Direction, planeFront.Normal );

            // An angle above π/2 means the viewer is on the +Z side, so the opposite face at z =
            // +depth/2 with normal +Z is used instead.
            if ( Math.PI / 2 < dAngleDegrees )
            {
                planeFront = new Plane( new Vector3( 0f, 0f, (float)( +m_dimensions.m_dDepth / 2 ) ), new Vector3( 0f, 0f, 1f ) );
            }

            // The face is chosen from m_rayMouseDown but intersected with rayCurrent, so the whole
            // drag stays on one plane.
            bool returnvalue = planeFront.Intersects( ref rayCurrent, out pointIntersectCurrentW );
            return returnvalue;
        }

        /// <summary>
        /// Same selection as the XY helper, applied to the two Y faces of the box.
        /// </summary>
        private Boolean GetXZPlaneIntersectPoint( ref Ray rayCurrent, out Vector3 pointIntersectCurrentW )
        {
            // Starts with the face at y = +height/2, normal +Y.
            Plane planeBottom = new Plane( new Vector3( 0f, (float)( m_dimensions.m_dHeight / 2 ), 0f ), new Vector3( 0, 1, 0 ) );

            Double dAngleDegrees = Tools3D.CalcAngleBetweenVectors( -m_rayMouseDown.Direction, planeBottom.Normal );
            if ( Math.PI / 2 < dAngleDegrees )
            {
                // Switches to y = -height/2 with normal -Y when the mouse-down ray comes from that
                // side.
                planeBottom = new Plane( new Vector3( 0f, (float)( -m_dimensions.m_dHeight / 2 ), 0f ), new Vector3( 0f, -1f, 0f ) );
            }

            bool returnvalue = planeBottom.Intersects( ref rayCurrent, out pointIntersectCurrentW );
            return returnvalue;
        }

        /// <summary>
        /// Same selection applied to the two X faces.
        /// </summary>
        private Boolean GetYZPlaneIntersectPoint( ref Ray rayCurrent, out Vector3 pointIntersectCurrentW )
        {
            // Only the X component of the point affects this plane, because the normal is along X;
            // the Z value of -depth/2 does not move it.
            Plane planeLeft = new Plane( new Vector3( (float)( -m_dimensions.m_dWidth / 2 ), 0, (float)( -m_dimensions.m_dDepth / 2 ) ), new Vector3( -1, 0, 0 ) );

            Double dAngleDegrees = Tools3D.CalcAngleBetweenVectors( -m_rayMouseDown.Direction, planeLeft.Normal );
            if ( Math.PI / 2 < dAngleDegrees )
            {
                // Switches to the x = +width/2 face with normal +X.
                planeLeft = new Plane( new Vector3( (float)( m_dimensions.m_dWidth / 2 ), 0f, (float)( -m_dimensions.m_dDepth / 2 ) ), new Vector3( 1f, 0f, 0f ) );
            }

            bool returnvalue = planeLeft.Intersects( ref rayCurrent, out pointIntersectCurrentW );
            return returnvalue;
        }

        /// <summary>
        /// Releases GPU textures held by axis titles, annotations, rectangles, surface series and
        /// mesh models. Null holders and null fills are skipped at each level.
        /// </summary>
        internal void FreeAllDeviceRelatedTextures()
        {
            // All six axes are gathered into one list so a single loop handles them; a null slot
            // is skipped.
            List<Axis3DBase> listAxes = new List<Axis3DBase>();
            listAxes.Add( m_XAxisPrimary3D );
            listAxes.Add( m_XAxisSecondary3D );
            listAxes.Add( m_YAxisPrimary3D );
            listAxes.Add( m_YAxisSecondary3D );
            listAxes.Add( m_ZAxisPrimary3D );
            listAxes.Add( m_ZAxisSecondary3D );
            foreach ( Axis3DBase axis in listAxes )
            {
                if ( axis != null )
                {
                    if ( axis.m_title != null )
                    {
                        if ( axis.m_title.m_fill != null )
                        {
                            if ( axis.m_title.m_fill.m_bitmapFill != null )
                            {
                                // The bitmap texture is disposed before the fill's draw data is
                                // freed, and the draw data is freed even when there is no bitmap.
                                axis.m_title.m_fill.m_bitmapFill.DisposeTexture();
                            }
                            axis.m_title.m_fill.FreeDrawData();
                        }
                    }
                }
            }

            // Annotations follow the same texture-then-draw-data order; only the list itself is
            // checked for null.
            if ( m_listAnnotations != null )
            {
                foreach ( Annotation3D annotation in m_listAnnotations )
                {
                    if ( annotation.m_fill != null )
                    {
                        if ( annotation.m_fill.m_bitmapFill != null )
                        {
                            annotation.m_fill.m_bitmapFill.DisposeTexture();
                        }
                        annotation.m_fill.FreeDrawData();
                    }
                }
            }

            if ( m_listRectangles != null )
            {
                // Rectangles and both surface series kinds only dispose a texture, and free no
                // draw data.
                foreach ( Rectangle3D rectangle in m_listRectangles )
                {
                    if ( rectangle.m_rectangleFill != null )
                    {
                        rectangle.m_rectangleFill.DisposeTexture();
                    }
                }
            }

            if ( m_listSurfaceGridSeries3D != null )
            {
                foreach ( SurfaceGridSeries3D surfaceGridSeries3D in m_listSurfaceGridSeries3D )
                {
                    if ( surfaceGridSeries3D.m_bitmapFill != null )
                    {
                        surfaceGridSeries3D.m_bitmapFill.DisposeTexture();
                    }
                }
            }

            if ( m_listSurfaceMeshSeries3D != null )
            {
                foreach ( SurfaceMeshSeries3D surfaceMeshSeries3D in m_listSurfaceMeshSeries3D )
                {
                    if ( surfaceMeshSeries3D.m_bitmapFill != null )
                    {
                        surfaceMeshSeries3D.m_bitmapFill.DisposeTexture();
                    }
                }
            }

            // Mesh model textures are released only when m_chart.IsValidRef(false) returns true,
            // and only for models whose m_mesh is set.
            if ( m_chart.IsValidRef( false ) && ( m_listMeshModels != null ) )
            {
                foreach ( MeshModel meshModel in m_listMeshModels )
                {
                    if ( meshModel.m_mesh != null )
                    {
                        meshModel.m_mesh.DrawData.DisposeTextures();
                    }
                }
            }
        }

        /// <summary>
        /// Draws the frame box unlit and alpha-blended. It does nothing when there is no chart or
        /// renderer, and it throws when the frame box object is missing.
        /// </summary>
        internal void DrawFrameBox()
        {
            if ( m_chart == null )
            {
                return;
            }

            // This check comes after the chart check, so a chartless view returns quietly even
            // without a frame box object.
            if ( m_frameBoxObject == null )
            {
                throw new Exception( "using null object that should be always usable. Using disposed object?" );
            }

            IRenderingEngine rd = m_chart.m_rd;
            if ( rd == null )
            {
                return;
            }

            // Lighting, specular and culling are turned off so every face and line of the frame
            // box shows in its flat colour from any viewpoint.
            rd.DisableLights();
            rd.SetRenderState( RenderState.CullMode, Cull.None );
            rd.SetMaterial( m_materialNone );
            rd.EnableAntiAlias( true );
            // Standard alpha blending for colour and alpha: result = src × a + dst × (1 − a). For
            // example, a = 0.25 keeps 75 % of what is already drawn.
            rd.SetRenderState( RenderState.BlendOperationAlpha, BlendOperation.Add );
            rd.SetRenderState( RenderState.BlendOperation, BlendOperation.Add );
            rd.SetRenderState( RenderState.DestinationBlendAlpha, BlendOption.InverseSourceAlpha );
            rd.SetRenderState( RenderState.DestinationBlend, BlendOption.InverseSourceAlpha );
            rd.SetRenderState( RenderState.SourceBlendAlpha, BlendOption.SourceAlpha );
            rd.SetRenderState( RenderState.SourceBlend, BlendOption.SourceAlpha );
            rd.SetRenderState( RenderState.SpecularEnable, false );
            rd.SetRenderState( RenderState.Lighting, false );

            // Effect lighting is suppressed only for the duration of this Draw call and is
            // switched back on immediately after it.
            m_chart.SuppressLightningFromEffect( true );
            m_frameBoxObject.Draw( rd );
            m_chart.SuppressLightningFromEffect( false );
        }

        /// <summary>
        /// The base class handles the resize first, then the aspect ratio is refreshed before
        /// cached draw data is discarded.
        /// </summary>
        internal override void SizeChanged( Int32 width, Int32 height )
        {
            base.SizeChanged( width, height );

            UpdateAspectRatio();

            // Draw data for series, walls, axes and polygons built for the previous size is freed
            // here.
            FreeAllSeriesDrawData( false );
            FreeAllWallsDrawData();

            FreeAxesDrawData();

            FreePolygonDrawData();
        }

        /// <summary>
        /// Internal read access; the private setter pushes a new value into
        /// m_frameBoxObject.Settings.
        /// </summary>
        internal FrameBox m_frameBox
        {
            get { return m_frameBoxInt; }
            private set
            {
                // Assigning a value that compares equal with == is ignored, so Settings is written
                // only on a real change.
                if ( value == m_frameBoxInt )
                {
                    return;
                }
                m_frameBoxInt = value;
                // The setter dereferences m_frameBoxObject without a check, so that object has to
                // exist before any assignment.
                m_frameBoxObject.Settings = value;
            }
        }

        /// <summary>
        /// Builds line draw data for the 12 edges of a 3D box, drawn as solid one-pixel hairlines
        /// in the given ARGB colour.
        /// </summary>
        internal DrawData MakeBoxBordersDrawData( RectFloat3D rect, Int32 color )
        {
            // The ARGB colour is converted once and used for every edge.
            ColorRD colorBorder = ColorRD.FromArgb( color );

            PointFloat3D[] corners = rect.Corners;

            // Corners are copied into a fixed array of eight. The edge list reads indices 0–7, so
            // rect.Corners should supply exactly eight, and more than eight would overrun this
            // array.
            Vector3[] vertex3Ds = new Vector3[8];
            for ( Int32 i = 0; i < corners.Length; i++ )
            {
                PointFloat3D p = corners[i];
                vertex3Ds[i] = new Vector3( p.X, p.Y, p.Z );
            }

            // Twelve vertex pairs, 24 entries: 0-1-2-3 closes one face, 4-5-6-7 closes the
            // opposite face, and i to i+4 joins them. This assumes corner i+4 lies opposite corner
            // i.
            Vector3[] vertex = new[]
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

            // Line width is 1, with a hairline optimisation, a solid pattern of scale 1, normal
            // antialiasing and rounded joints.
            DrawData drawData = m_chart.m_rd.MakeLineDrawData3D( vertex, true, 1F,
                                                                 LineOptimization.Hairline.ToRenderingType(), LinePattern.Solid, 1,
                                                                 LineAntialias.Normal, colorBorder, LineJointMitering.Rounded );

            return drawData;
        }

        /// <summary>
        /// Marks the frame box object dirty when sorting changes; nothing happens if the object has
        /// not been created.
        /// </summary>
        protected override void SortingDirty()
        {
            if ( m_frameBoxObject != null )
            {
                m_frameBoxObject.SetDirty();
            }
        }
    }
}
