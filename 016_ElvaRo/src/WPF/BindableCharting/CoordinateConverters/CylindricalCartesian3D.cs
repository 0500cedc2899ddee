/*
 * Extension methods that turn cylindrical points (a distance, an angle in degrees and a height)
 * into Cartesian points, and back again. The angle is measured in the X–Z plane and Y is kept as
 * the height. The single-point ToCartesian does the trigonometry. The array and two-dimensional
 * overloads call it for each element and copy X, Y and Z into SeriesPoint3D or SurfacePoint
 * objects, keeping element order. ToCylindrical goes the other way and returns an angle in [0,
 * 360).
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Series3D;

namespace ElvaRo.WPF.BindableCharting.CoordinateConverters
{
    public static class CylindricalCartesian3D
    {
        public static PointDouble3D ToCartesian(this CylindricalPoint cylindricalPoint)
        {
            PointDouble3D ret = new PointDouble3D();

            // Converts degrees to radians. For example, Distance 2 at Angle 90 gives Z = 2 and an
            // X that is only close to 0, because cos 90° is not exactly zero in floating point.
            double angleRadians = System.Math.PI * cylindricalPoint.Angle / 180.0;
            ret.X = cylindricalPoint.Distance * System.Math.Cos(angleRadians);
            ret.Z = cylindricalPoint.Distance * System.Math.Sin(angleRadians);
            ret.Y = cylindricalPoint.Y;

            return ret;
        }

        public static SurfacePointMatrix ToCartesian(this CylindricalPoint[,] cylindricalPoints)
        {
            int rows = cylindricalPoints.GetLength(0);
            int columns = cylindricalPoints.GetLength(1);

            var ret = new SurfacePointMatrix();

            // The row index is the first array dimension, so a [3,4] array yields 3 collections of
            // 4 points each. An empty array yields an empty matrix.
            for (int row = 0; row < rows; row++)
            {
                var rowPointCollection = new SurfacePointCollection();
                for (int column = 0; column < columns; column++)
                {
                    SurfacePoint sp = new SurfacePoint();
                    var c = cylindricalPoints[row, column].ToCartesian();
                    sp.X = c.X;
                    sp.Y = c.Y;
                    sp.Z = c.Z;
                    rowPointCollection.Add(sp);
                }
                ret.Add(rowPointCollection);
            }
            return ret;
        }

        public static SeriesPoint3D[] ToCartesian(this CylindricalPoint[] cylindricalPoints)
        {
            int count = cylindricalPoints.Length;
            SeriesPoint3D[] sp3Ds = new SeriesPoint3D[count];

            for (int i = 0; i < count; i++)
            {
                SeriesPoint3D sp3d = new SeriesPoint3D();
                var c = cylindricalPoints[i].ToCartesian();
                sp3d.X = c.X;
                sp3d.Y = c.Y;
                sp3d.Z = c.Z;
                sp3Ds[i] = sp3d;
            }

            return sp3Ds;
        }

        /// <summary>
        /// Depth comes from Z value
        /// </summary>
        /// <param name="xyz"></param>
        /// <returns></returns>
        public static CylindricalPoint ToCylindrical(this PointDouble3D xyz)
        {
            CylindricalPoint ret;
            ret.Distance = System.Math.Sqrt((xyz.X * xyz.X) + (xyz.Z * xyz.Z));

            // Atan of Z/X only covers (-90°, 90°), so the branches below move the result into the
            // right quadrant. X = 0 gives ±infinity and so ±90° before correction.
            double information = System.Math.Atan(xyz.Z / xyz.X);
            if (double.IsNaN(information))
            {
                // When X and Z are both zero, 0/0 makes Atan return NaN, and such points get angle
                // 0.
                information = 0;
            }
            else if (information == 0 && xyz.X < 0)
            {
                // A negative X with Z = 0 (including -0) lies on the negative X axis, so the angle
                // is 180°.
                information = System.Math.PI;
            }
            else if (xyz.X < 0)
            {
                // Left half-plane: X = -1, Z = 1 gives -45° + 180° = 135°, and X = -1, Z = -1
                // gives 45° + 180° = 225°.
                information += System.Math.PI;
            }
            if (information < 0)
            {
                // A negative angle left here is in the fourth quadrant: X = 1, Z = -1 gives -45° +
                // 360° = 315°.
                information += 2 * System.Math.PI;
            }

            // The % 360 folds a value that rounds to exactly 360 back to 0.
            ret.Angle = (180.0 * information / System.Math.PI) % 360;
            ret.Y = xyz.Y;

            return ret;
        }
    }
}
