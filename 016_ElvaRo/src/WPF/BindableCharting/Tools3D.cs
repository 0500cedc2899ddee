namespace ElvaRo.WPF.BindableCharting {
    using System;
    using LCDefinitions = ElvaRo.RenderingDefinitions;

    /// <summary>
    /// Static tools for 3D handling.
    /// </summary>
    [System.ComponentModel.Description("Static tools for 3D handling.")]
    internal class Tools3D {
        #region Global constants.

        internal const float PI_Per2Float = 1.5707964f;   // System.Math.PI/2;
        internal const double PI_Per2Double = 1.5707963267948966; // System.Math.PI/2;

        internal const float ZFightToler = 0.01f;
        #endregion
        #region Methods.

        /// <summary>
        /// Projects the two rectangle diagonals onto vector, after the vector is rotated by the
        /// rectangle angle, and returns the longer projection length. This is the rectangle's
        /// extent along that direction. A zero vector divides by zero.
        /// </summary>
        internal static float CalculateRectProjectionOnVector(
            LCDefinitions.RectangleRD rect,
            double rectRotateAngleDeg,
            SharpDX.Vector2 vector) {
            SharpDX.Vector2 v = vector;
            if (rectRotateAngleDeg != 0)
                v = SharpDX.Vector2.TransformCoordinate(vector, SharpDX.Matrix.RotationZ((float)(rectRotateAngleDeg * System.Math.PI / 180d)));
            // Only Width and Height are used, so the rectangle's position does not affect the
            // result.
            SharpDX.Vector2 u1 = new SharpDX.Vector2(rect.Width, rect.Height);
            SharpDX.Vector2 u2 = new SharpDX.Vector2(rect.Width, -rect.Height);

            // Algorithm: w = (u . v) / (v . v) . v, where u - vector being projected (rect coordinates), v - projection vector.
            SharpDX.Vector2 w1 = SharpDX.Vector2.Dot(u1, v) / SharpDX.Vector2.Dot(v, v) * v;
            SharpDX.Vector2 w2 = SharpDX.Vector2.Dot(u2, v) / SharpDX.Vector2.Dot(v, v) * v;

            float length1 = w1.Length();
            float length2 = w2.Length();
            return (length1 > length2 ? length1 : length2);
        }

        /// <summary>
        /// Calculates 3D line line intersection point.
        /// </summary>
        /// <param name="line1Point1"></param>
        /// <param name="line1Point2"></param>
        /// <param name="line2Point1"></param>
        /// <param name="line2Point2"></param>
        /// <param name="resultSegmentPoint1">0 if line segments do not intersect.</param>
        /// <param name="resultSegmentPoint2">0 if line segments do not intersect.</param>
        /// <returns></returns>
        public static bool CalculateLineLineIntersection(
            SharpDX.Vector3 line1Point1,
            SharpDX.Vector3 line1Point2,
            SharpDX.Vector3 line2Point1,
            SharpDX.Vector3 line2Point2,
            out SharpDX.Vector3 resultSegmentPoint1,
            out SharpDX.Vector3 resultSegmentPoint2) {

            // The outputs are zero vectors on every false return.
            resultSegmentPoint1 = new SharpDX.Vector3();
            resultSegmentPoint2 = new SharpDX.Vector3();

            SharpDX.Vector3 P1 = line1Point1;
            SharpDX.Vector3 P2 = line1Point2;
            SharpDX.Vector3 P3 = line2Point1;
            SharpDX.Vector3 P4 = line2Point2;


            // Finds the closest points between segment P1-P2 at parameter sc and segment P3-P4 at
            // parameter tc. They need not coincide, so skew segments still return true when both
            // closest points lie within their segments.
            SharpDX.Vector3 u = P1 - P3;
            SharpDX.Vector3 v = P4 - P3;
            SharpDX.Vector3 w = P2 - P1;;
            float D = v.LengthSquared();
            // float.Epsilon is the smallest positive float, so only exactly zero-length segments
            // are rejected here.
            float tolerance = float.Epsilon;
            if (D < tolerance)
                return false;
            if (w.LengthSquared() < tolerance)
                return false;

            // The dot products are taken in double to reduce cancellation when computing p.
            double a = (double)u.X * v.X + (double)u.Y * v.Y + (double)u.Z * v.Z;
            double b = (double)v.X * w.X + (double)v.Y * w.Y + (double)v.Z * w.Z;
            double c = (double)u.X * w.X + (double)u.Y * w.Y + (double)u.Z * w.Z;
            double d = (double)v.X * v.X + (double)v.Y * v.Y + (double)v.Z * v.Z;
            // p is the denominator |w|^2*|v|^2 - (v.w)^2. It is near zero, relative to
            // |w|^2*|v|^2, when the segments are parallel, and the method returns false then.
            double p = ((double)w.X * w.X + (double)w.Y * w.Y + (double)w.Z * w.Z) * d - b * b;

            if (System.Math.Abs(p) <= w.LengthSquared() * d * 1.1920929E-07)
                return false;

            double sc = (a * b - c * d) / p;
            double tc = (a + b * sc) / d;

            // Both closest points must lie within their segments, with endpoints included.
            if (sc < 0.0 || sc > 1.0 ||
                tc < 0.0 || tc > 1.0) {
                return false;
            }

            resultSegmentPoint1.X = (float)(P1.X + sc * w.X);
            resultSegmentPoint1.Y = (float)(P1.Y + sc * w.Y);
            resultSegmentPoint1.Z = (float)(P1.Z + sc * w.Z);

            resultSegmentPoint2.X = (float)(P3.X + tc * v.X);
            resultSegmentPoint2.Y = (float)(P3.Y + tc * v.Y);
            resultSegmentPoint2.Z = (float)(P3.Z + tc * v.Z);

            return true;
        }


        internal static double CalcAngleBetweenVectors(SharpDX.Vector3 v1, SharpDX.Vector3 v2) {
            // Returns the angle in radians in the range 0 to pi. The cosine is clamped to -1..1
            // against rounding; a zero-length vector gives NaN, which is reported as 0.
            double angle = System.Math.Acos(System.Math.Max(-1.0, System.Math.Min(1.0, (double)(SharpDX.Vector3.Dot(v1, v2) / (v1.Length() * v2.Length())))));
            if (double.IsNaN(angle))
                return 0;

            return angle;
        }
        #endregion
    } // end of class.
}
