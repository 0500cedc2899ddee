/*
 * Extension methods that convert spherical points to Cartesian points with Y as the vertical axis,
 * and back again. A spherical point is a distance, a heading angle in the X–Z plane and an
 * elevation angle above that plane, both angles in degrees. The single-point ToCartesian holds the
 * math. The array and grid overloads apply it element by element, filling SeriesPoint3D and
 * SurfacePoint containers in input order. ToSpherical inverts the conversion, returning elevation
 * in [-90, 90] and heading in [0, 360).
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Series3D;

namespace ElvaRo.WPF.BindableCharting.CoordinateConverters
{
    public static class SphericalCartesian3D
    {
        public static PointDouble3D ToCartesian(this SphericalPoint sphericalPoint)
        {
            PointDouble3D ret = new PointDouble3D();

            double angleRadians = System.Math.PI * sphericalPoint.HeadingAngle / 180.0;
            // Turns elevation into the polar angle measured down from +Y. Elevation 90° gives 0,
            // so X = Z = 0 and Y = Distance. Elevation 0° gives 90°, which puts the point in the
            // X–Z plane.
            double elevationAngleRadians = (System.Math.PI / 2.0) - System.Math.PI * sphericalPoint.ElevationAngle / 180.0;
            double sinTheta = System.Math.Sin(elevationAngleRadians);
            // The sine of the polar angle is the length of the point's projection onto the X–Z
            // plane. The heading then splits that length into X and Z, the same way the
            // cylindrical conversion does.
            ret.X = sphericalPoint.Distance * sinTheta * System.Math.Cos(angleRadians);
            ret.Z = sphericalPoint.Distance * sinTheta * System.Math.Sin(angleRadians);
            ret.Y = sphericalPoint.Distance * System.Math.Cos(elevationAngleRadians);

            return ret;
        }

        public static SurfacePointMatrix ToCartesian(this SphericalPoint[,] sphericalPoints)
        {
            int rows = sphericalPoints.GetLength(0);
            int columns = sphericalPoints.GetLength(1);

            var ret = new SurfacePointMatrix();

            // Builds one SurfacePointCollection per first-dimension index, filled in
            // second-dimension order. An empty array gives an empty matrix.
            for (int row = 0; row < rows; row++)
            {
                var rowPointCollection = new SurfacePointCollection();
                for (int column = 0; column < columns; column++)
                {
                    SurfacePoint sp = new SurfacePoint();
                    var c = sphericalPoints[row, column].ToCartesian();
                    sp.X = c.X;
                    sp.Y = c.Y;
                    sp.Z = c.Z;
                    rowPointCollection.Add(sp);
                }
                ret.Add(rowPointCollection);
            }
            return ret;
        }

        public static SeriesPoint3D[] ToCartesian(this SphericalPoint[] sphericalPoints)
        {
            int count = sphericalPoints.Length;
            SeriesPoint3D[] sp3Ds = new SeriesPoint3D[count];

            // Output keeps input order, and an empty input gives an empty array.
            for (int i = 0; i < count; i++)
            {
                SeriesPoint3D sp3d = new SeriesPoint3D();
                var c = sphericalPoints[i].ToCartesian();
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
        public static SphericalPoint ToSpherical(this PointDouble3D xyz)
        {
            SphericalPoint ret = new SphericalPoint();

            ret.Distance = System.Math.Sqrt((xyz.X * xyz.X) + (xyz.Y * xyz.Y) + (xyz.Z * xyz.Z));

            //Elevation angle
            double angleRadians = System.Math.Acos(xyz.Y / ret.Distance);
            // Acos gives the polar angle in [0, π]. Subtracting it from π/2 yields the elevation
            // in radians in [-π/2, π/2], which the next line converts to degrees. At the origin, Y
            // / Distance is 0/0, so the elevation comes out NaN.
            double angleDegrees = (System.Math.PI / 2.0) - angleRadians;// going from -90 - 90
            ret.ElevationAngle = (180.0 * angleDegrees / System.Math.PI);

            //Heading angle
            double information = System.Math.Atan(xyz.Z / xyz.X);
            // Same quadrant correction as the cylindrical conversion. X = -1, Z = 1 gives -45° +
            // 180° = 135°. X = 1, Z = -1 gives -45° + 360° = 315°. X = Z = 0 gives NaN, which
            // becomes heading 0.
            if (double.IsNaN(information))
            {
                information = 0;
            }
            else if (information == 0 && xyz.X < 0)
            {
                information = System.Math.PI;
            }
            else if (xyz.X < 0)
            {
                information += System.Math.PI;
            }
            if (information < 0)
            {
                information += 2 * System.Math.PI;
            }

            // The % 360 folds a result that rounds to exactly 360 back to 0.
            ret.HeadingAngle = (180.0 * information / System.Math.PI) % 360;

            return ret;
        }
    }
}
