// View3D's zoom and point-move state: 008's View3D pieces read these fields under scrambled names
// (natxr; the others are View3D.cs's m_rayRayCastingStart … m_vec3InteractionStart) and no piece declares it; declared under 016's name,
// the plane tests joined from 015 (Views/View3D/View3D.5.cs).
using System;
using SharpDX;
using ElvaRo.WinForms.Charting;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
    public partial class View3D
    {
        // The zoom and point-move fields (016 m_rayMouseDown … m_pointIntersectStartW) are View3D.cs's first-commit
        // m_rayRayCastingStart … m_vec3InteractionStart (same order and types); only m_movePointLast has no 008 declaration.
        [NonSerialized]
        internal PointDouble3D m_movePointLast = new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);

        /// <summary>
        /// Intersects the ray with whichever XY face of the box the view looks at. The face at z =
        /// -depth/2 is tried first; when the angle between the reversed m_rayRayCastingStart direction
        /// and its normal exceeds 90 degrees, the face at +depth/2 is used instead.
        /// </summary>
        bool IntersectXYPlane(ref Ray ray, out Vector3 intersection)
        {
            Plane zp = new Plane(new Vector3(0, 0, (float)(-m_dimensions.m_dDepth / 2.0)), new Vector3(0, 0, -1));
            double pfResult = MathRoutines.AngleRadBetweenVectors(-m_rayRayCastingStart.Direction, zp.Normal);

            if ((90.0 * Math.PI / 180.0) < pfResult)
                zp = new Plane(new Vector3(0, 0, (float)(m_dimensions.m_dDepth / 2.0)), new Vector3(0, 0, 1));

            return zp.Intersects(ref ray, out intersection);
        }

        /// <summary>
        /// Same choice between the faces at y = +height/2 and y = -height/2.
        /// </summary>
        bool IntersectXZPlane(ref Ray ray, out Vector3 intersection)
        {
            Plane zp = new Plane(new Vector3(0, (float)(m_dimensions.m_dHeight / 2.0), 0), new Vector3(0, 1, 0));
            double pfResult = MathRoutines.AngleRadBetweenVectors(-m_rayRayCastingStart.Direction, zp.Normal);

            if ((90.0 * Math.PI / 180.0) < pfResult)
                zp = new Plane(new Vector3(0, (float)(-m_dimensions.m_dHeight / 2.0), 0), new Vector3(0, -1, 0));

            return zp.Intersects(ref ray, out intersection);
        }

        /// <summary>
        /// Same choice between the faces at x = -width/2 and x = +width/2.
        /// </summary>
        bool IntersectYZPlane(ref Ray ray, out Vector3 intersection)
        {
            Plane zp = new Plane(new Vector3((float)(-m_dimensions.m_dWidth / 2.0), 0, (float)(-m_dimensions.m_dDepth / 2.0)), new Vector3(-1, 0, 0));
            double pfResult = MathRoutines.AngleRadBetweenVectors(-m_rayRayCastingStart.Direction, zp.Normal);

            if ((90.0 * Math.PI / 180.0) < pfResult)
                zp = new Plane(new Vector3((float)(m_dimensions.m_dWidth / 2.0), 0, (float)(-m_dimensions.m_dDepth / 2.0)), new Vector3(1, 0, 0));

            return zp.Intersects(ref ray, out intersection);
        }

        // natxj, natxk, natxl: the zoom box draw data and its style (016 View3D m_ddZoomBox,
        // m_ddZoomBoxEdge, m_eZoomBoxStyle), set and read by View3D.4/.6 and LanneRen.10 and
        // declared in no 008 piece.
        [NonSerialized]
        internal ElvaRo.RenderingEngine.DrawData natxj;
        [NonSerialized]
        internal ElvaRo.RenderingEngine.DrawData natxk;
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.ZoomBoxStyle natxl;
        // natyd: the camera-target marker's draw data (016 View3DBase m_ddCamTargetPoint), cleared by View3D.3 on camera and
        // dimension changes and built by LanneRen.10's target-point drawing; declared in no 008 piece.
        [NonSerialized]
        internal ElvaRo.RenderingEngine.DrawData natyd;
        // Set by the wall setters after a wall is replaced and read nowhere (015 View3D rbmym, the same sets); declared in no 008 piece.
        [NonSerialized]
        internal bool m_bForcePreRenderComplete;
    }
}
