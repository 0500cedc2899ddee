// View3D: the zoom/pan plane intersections (GetXYPlaneIntersectPoint, GetXZPlaneIntersectPoint,
// GetYZPlaneIntersectPoint) and the zoom and move fields.
using System;
using SharpDX;

namespace ElvaRo.WPF.Charting.Views.View3D
{
    public partial class View3D
    {
        [NonSerialized]
        internal Vector3 m_zoomPointIntersectStartW;

        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData m_ddZoomBox;
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData m_ddZoomBoxEdge;
        [NonSerialized]
        internal global::ElvaRo.RenderingDefinitions.ZoomBoxStyle m_eZoomBoxStyle;
        internal PointDouble3D m_valueZoomStart;
        internal PointDouble3D m_valueZoomEnd;

        [NonSerialized]
        PointDouble3D m_movePointStart;
        [NonSerialized]
        Ray m_rayOnMovePoint;
        [NonSerialized]
        float m_fDistanceMovePoint;
        [NonSerialized]
        Vector3 m_pointIntersectStartW;

        /// <summary>
        /// Intersects the ray with the front face (Z = -depth/2) or the back face (Z = +depth/2).
        /// Returns false and leaves no usable point when the ray does not hit the plane.
        /// </summary>
        private Boolean GetXYPlaneIntersectPoint( ref Ray rayCurrent, out Vector3 pointIntersectCurrentW )
        {
            // SharpDX Plane(point, normal): the plane passes through the point and is
            // perpendicular to the normal.
            Plane planeFront = new Plane( new Vector3( 0f, 0f, (float)( -m_dimensions.m_dDepth / 2 ) ), new Vector3( 0f, 0f, -1f ) );

            // The face is chosen from the mouse-down ray, not the current ray, so the same face is
            // used for the whole drag.
            Double dAngleDegrees = Tools3D.CalcAngleBetweenVectors( -m_rayMouseDown.Direction, planeFront.Normal );

            // When the angle between the reversed mouse-down ray and the outward normal is greater
            // than PI/2, the opposite face is used instead.
            if ( Math.PI / 2 < dAngleDegrees )
            {
                planeFront = new Plane( new Vector3( 0f, 0f, (float)( +m_dimensions.m_dDepth / 2 ) ), new Vector3( 0f, 0f, 1f ) );
            }

            bool returnvalue = planeFront.Intersects( ref rayCurrent, out pointIntersectCurrentW );
            return returnvalue;
        }

        /// <summary>
        /// Intersects the ray with the Y = +height/2 or Y = -height/2 face. The face is chosen from
        /// the mouse-down ray in the same way as for XY.
        /// </summary>
        private Boolean GetXZPlaneIntersectPoint( ref Ray rayCurrent, out Vector3 pointIntersectCurrentW )
        {
            Plane planeBottom = new Plane( new Vector3( 0f, (float)( m_dimensions.m_dHeight / 2 ), 0f ), new Vector3( 0, 1, 0 ) );

            Double dAngleDegrees = Tools3D.CalcAngleBetweenVectors( -m_rayMouseDown.Direction, planeBottom.Normal );
            if ( Math.PI / 2 < dAngleDegrees )
            {
                planeBottom = new Plane( new Vector3( 0f, (float)( -m_dimensions.m_dHeight / 2 ), 0f ), new Vector3( 0f, -1f, 0f ) );
            }

            bool returnvalue = planeBottom.Intersects( ref rayCurrent, out pointIntersectCurrentW );
            return returnvalue;
        }

        /// <summary>
        /// Intersects the ray with the X = -width/2 or X = +width/2 face. The Z in the plane point
        /// does not move the plane, because the normal has no Z component.
        /// </summary>
        private Boolean GetYZPlaneIntersectPoint( ref Ray rayCurrent, out Vector3 pointIntersectCurrentW )
        {
            Plane planeLeft = new Plane( new Vector3( (float)( -m_dimensions.m_dWidth / 2 ), 0, (float)( -m_dimensions.m_dDepth / 2 ) ), new Vector3( -1, 0, 0 ) );

            Double dAngleDegrees = Tools3D.CalcAngleBetweenVectors( -m_rayMouseDown.Direction, planeLeft.Normal );
            if ( Math.PI / 2 < dAngleDegrees )
            {
                planeLeft = new Plane( new Vector3( (float)( m_dimensions.m_dWidth / 2 ), 0f, (float)( -m_dimensions.m_dDepth / 2 ) ), new Vector3( 1f, 0f, 0f ) );
            }

            bool returnvalue = planeLeft.Intersects( ref rayCurrent, out pointIntersectCurrentW );
            return returnvalue;
        }
    }
}
