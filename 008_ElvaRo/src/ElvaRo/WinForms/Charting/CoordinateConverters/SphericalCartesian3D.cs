using System;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.CoordinateConverters
{
    /// <summary>
    /// Class with methods for converting between Spherical and Cartesian coordinates.
    /// </summary>
    public static class SphericalCartesian3D
    {
        /// <summary>
        /// Convert a Spherical point to a Cartesian 3D point.
        /// </summary>
        /// <param name="sphericalPoint">Spherical point to be converted.</param>
        /// <returns>Cartesian 3D point.</returns>
        public static PointDouble3D ToCartesian(this SphericalPoint sphericalPoint)
        {
            // Elevation is measured from the X-Z plane toward +Y, and heading runs from +X toward
            // +Z, both in degrees.
            PointDouble3D xyz = new PointDouble3D();
            //Angle Unit Conversions
            double headingAngleAsRad = Math.PI * sphericalPoint.HeadingAngle / 180.0;
            // Turns elevation into a polar angle from +Y: an elevation of 30° gives a polar angle
            // of 60°.
            double polarAngleAsRad = Math.PI / 2 - Math.PI * sphericalPoint.ElevationAngle / 180.0;

            double sinPolar = Math.Sin(polarAngleAsRad);

            xyz.X = sphericalPoint.Distance * sinPolar * Math.Cos(headingAngleAsRad);
            xyz.Z = sphericalPoint.Distance * sinPolar * Math.Sin(headingAngleAsRad);
            // Y depends only on elevation: at an elevation of 90° every heading maps to (0,
            // Distance, 0).
            xyz.Y = sphericalPoint.Distance * Math.Cos(polarAngleAsRad);
            return xyz;
        }

        /// <summary>
        /// Convert an array of Spherical points to an array of Cartesian 3D points.
        /// </summary>
        /// <param name="sphericalPoints">Array of Spherical points to be converted.</param>
        /// <returns>Array of Cartesian 3D points.</returns>
        public static SurfacePoint[,] ToCartesian(this SphericalPoint[,] sphericalPoints)
        {
            // The output grid keeps the input's dimensions and index order.
            int GridPointCountX = sphericalPoints.GetLength(0);
            int GridPointCountZ = sphericalPoints.GetLength(1);
            SurfacePoint[,] outputPoints = new SurfacePoint[GridPointCountX, GridPointCountZ];
            for (int x = 0; x < GridPointCountX; x++)
            {
                for (int z = 0; z < GridPointCountZ; z++)
                {
                    SurfacePoint point = new SurfacePoint();
                    PointDouble3D temp = ToCartesian(sphericalPoints[x, z]);
                    point.X = temp.X;
                    point.Y = temp.Y;
                    point.Z = temp.Z;
                    outputPoints[x, z] = point;
                }
            }
            return outputPoints;
        }

        /// <summary>
        /// Convert an array of Spherical points to an array of Cartesian 3D points.
        /// </summary>
        /// <param name="sphericalPoints">Array of Spherical points to be converted.</param>
        /// <returns>Array of Cartesian 3D points.</returns>
        public static SeriesPoint3D[] ToCartesian(this SphericalPoint[] sphericalPoints)
        {
            // An empty input gives an empty output array.
            int PointCount = sphericalPoints.Length;
            SeriesPoint3D[] outputPoints = new SeriesPoint3D[PointCount];
            for (int i = 0; i < PointCount; i++)
            {
                SeriesPoint3D point = new SeriesPoint3D();
                PointDouble3D temp = ToCartesian(sphericalPoints[i]);
                point.X = temp.X;
                point.Y = temp.Y;
                point.Z = temp.Z;
                outputPoints[i] = point;
            }
            return outputPoints;
        }

        /// <summary>
        /// Convert Cartesian 3D coordinates to a Spherical point with distance, heading angle and elevation angle values.
        /// </summary>
        /// <param name="xyz">Cartesian 3D point to be converted.</param>
        /// <returns>Spherical point.</returns>
        public static SphericalPoint ToSpherical(this PointDouble3D xyz)
        {
            // Inverse of ToCartesian: heading comes back in [0, 360) degrees and elevation in
            // [-90, 90].
            SphericalPoint spherical = new SphericalPoint();
            spherical.Distance = Math.Sqrt(xyz.X * xyz.X + xyz.Y * xyz.Y + xyz.Z * xyz.Z);
            // At the origin this is 0/0, so polar and ElevationAngle become NaN; the heading alone
            // is given a fallback below.
            double polar = Math.Acos(xyz.Y / spherical.Distance);
            double elevation = (Math.PI / 2) - polar;
            //Angle Unit Conversions
            spherical.ElevationAngle = 180.0 * elevation / Math.PI;
            // Same quadrant correction as the cylindrical converter. On the Y axis, where X = Z =
            // 0, heading becomes 0.
            double heading = Math.Atan(xyz.Z / xyz.X);
            if (double.IsNaN(heading)) heading = 0;
            else if (heading == 0 && xyz.X < 0) heading = Math.PI;
            else if (xyz.X < 0) heading += Math.PI;
            // Folds negative headings into range: (1, y, -1) gives 315° for any y.
            if (heading < 0) heading += 2 * Math.PI;
            spherical.HeadingAngle = 180.0 * heading / Math.PI % 360;
            return spherical;
        }
    }
}
