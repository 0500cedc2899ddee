/*
 * Geometry helpers for 3D layout: projecting a rectangle's extent onto a direction, finding the
 * closest points of two 3D segments, and measuring the angle between vectors. Each method works
 * only on its arguments and keeps no state, so calls can come in any order.
 */
using System;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using ElvaRo.WPF.Charting;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Static tools for 3D handling.
    /// </summary>
    [Description("Static tools for 3D handling.")]
    internal class Tools3D
    {
        internal const float PI_Per2Float = (float)Math.PI / 2f;
        internal const double PI_Per2Double = Math.PI / 2.0;
        internal const float ZFightToler = 0.01f;

        /// <summary>
        /// Calculates rectangle projection (length) on some vector.
        /// </summary>
        /// <param name="rectRotateAngleDeg">rectangle rotateAngle</param>
        /// <param name="vector">vector, onto which rectangle is projected</param>
        internal static float CalculateRectProjectionOnVector(RectangleRD rect, double rectRotateAngleDeg, Vector2 vector)
        {
            // Returns the larger projected length of the corner vectors (W,H) and (W,−H); for
            // example, W=4 and H=3 projected onto (1,0) give 4, and onto (0,1) give 3.
            Vector2 v1 = vector;
            // An angle of 0 skips the transform; otherwise the direction is turned about Z by the
            // angle, converted from degrees to radians.
            if (rectRotateAngleDeg != 0.0)
                v1 = Vector2.TransformCoordinate(vector, Matrix.RotationZ((float)(rectRotateAngleDeg * Math.PI / 180.0)));

            //Rectangle points
            Vector2 p1 = new Vector2(rect.Width, rect.Height);
            Vector2 p2 = new Vector2(rect.Width, (-rect.Height));

            // The projection is (p·v / v·v)·v; a zero vector makes v·v zero and both lengths NaN,
            // and the final comparison then returns NaN.
            Vector2 pr1 = Vector2.Dot(p1, v1) / Vector2.Dot(v1, v1) * v1;
            Vector2 pr2 = Vector2.Dot(p2, v1) / Vector2.Dot(v1, v1) * v1;

            float length1 = pr1.Length();
            float length2 = pr2.Length();

            return (length1 > length2) ? length1 : length2;
        }
        
        /// <summary>
        /// Finds the parameters sc and tc of the mutually closest points on two segments and
        /// returns true only when both lie in 0..1; the outputs are those points, which coincide
        /// only when the segments meet. Example: (0,0,0)-(2,0,0) and (1,-1,1)-(1,1,1) give
        /// sc=tc=0.5 and the points (1,0,0) and (1,0,1), with true.
        /// </summary>
        public static bool CalculateLineLineIntersection(Vector3 line1Point1, Vector3 line1Point2, Vector3 line2Point1, Vector3 line2Point2, out Vector3 resultSegmentPoint1, out Vector3 resultSegmentPoint2)
        {
            // Both outputs stay at the zero vector whenever false is returned.
            resultSegmentPoint1 = new Vector3();
            resultSegmentPoint2 = new Vector3();

            Vector3 p1 = line1Point1;
            Vector3 p2 = line1Point2;
            Vector3 p3 = line2Point1;
            Vector3 p4 = line2Point2;

            Vector3 u = p2 - p1;
            Vector3 v = p4 - p3;
            Vector3 w = p1 - p3;

            float a = u.LengthSquared();
            float b = v.LengthSquared();
            float eps = float.Epsilon;
            // A segment whose squared length is below float.Epsilon has no direction, so no
            // closest points are sought.
            if (a < eps || b < eps)
            {
                return false;
            }
          
            double c = u.X * v.X + u.Y * v.Y + u.Z * v.Z;
            double d = v.X * w.X + v.Y * w.Y + v.Z * w.Z;
            double e = u.X * w.X + u.Y * w.Y + u.Z * w.Z;
            double f = v.X * v.X + v.Y * v.Y + v.Z * v.Z;
            double g = u.X * u.X + u.Y * u.Y + u.Z * u.Z;

            // denom equals |u|²|v|² − (u·v)², which is zero for parallel segments; it is compared
            // against g·f times single-precision machine epsilon, so the test scales with the
            // segment lengths.
            double denom = g * f - c * c;
            if (Math.Abs(denom) <= g * f * 1.1920929E-07)
            {
                return false;
            }

            double numerator = (c * d - e * f);
            double sc = numerator / denom;
            double tc = (d + c * sc) / f;

            if (sc < 0 || sc > 1 || tc < 0 || tc > 1)
            {
                //segments intersect outside of the segment
                return false;
            }

            resultSegmentPoint1.X = (float)(p1.X + sc * u.X);
            resultSegmentPoint1.Y = (float)(p1.Y + sc * u.Y);
            resultSegmentPoint1.Z = (float) (p1.Z + sc * u.Z);

            resultSegmentPoint2.X = (float) (p3.X + tc * v.X);
            resultSegmentPoint2.Y = (float)(p3.Y + tc * v.Y);
            resultSegmentPoint2.Z = (float) (p3.Z + tc  * v.Z);
            return true;
        }

        /// <summary>
        /// The result is in radians from 0 to π; for example, (1,0,0) and (0,1,0) give π/2.
        /// </summary>
        internal static double CalcAngleBetweenVectors(Vector3 v1, Vector3 v2)
        {
            //https://en.wikipedia.org/wiki/Vector_projection#Vector_projection_2
            double angleBetweenV1V2 = Math.Acos(Math.Max(-1.0, Math.Min(1.0, (double)(Vector3.Dot(v1, v2) / (v1.Length() * v2.Length())))));
            // The cosine is clamped against rounding just beyond ±1; a zero-length vector divides
            // by zero and makes Acos return NaN, which is reported as 0.
            return double.IsNaN(angleBetweenV1V2) ? 0 : angleBetweenV1V2;
        }
    }
}
