// Tools3D: the 3D helpers that LanneRen.Axis3DDrawing calls as Tools3D and others call as jjkvf (mtxdd =
// CalculateRectProjectionOnVector in Axis3DBase/AxisY, mttvr = CalcAngleBetweenVectors in View3D.MoveAndWheel). Only the called members.
namespace ElvaRo.WPF.ChartingMVVM {
    using LCDefinitions = ElvaRo.RenderingDefinitions;

    /// <summary>
    /// Static tools for 3D handling.
    /// </summary>
    internal class Tools3D {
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

        internal static double CalcAngleBetweenVectors(SharpDX.Vector3 v1, SharpDX.Vector3 v2) {
            // Returns the angle in radians in the range 0 to pi. The cosine is clamped to -1..1
            // against rounding; a zero-length vector gives NaN, which is reported as 0.
            double angle = System.Math.Acos(System.Math.Max(-1.0, System.Math.Min(1.0, (double)(SharpDX.Vector3.Dot(v1, v2) / (v1.Length() * v2.Length())))));
            if (double.IsNaN(angle))
                return 0;

            return angle;
        }
    } // end of class.
}
