using System;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.CoordinateConverters
{
    /// <summary>
    /// Class with methods for converting between Cylindrical and Cartesian coordinates.
    /// </summary>
    public static class CylindricalCartesian3D
    {
        /// <summary>
        /// Convert Cylindrical coordinates to a Cartesian 3D point.
        /// </summary>
        /// <param name="cylindricalPoint">Cylindrical point to be converted.</param>
        /// <returns>Cartesian point.</returns>
        public static PointDouble3D ToCartesian(this CylindricalPoint cylindricalPoint)
        {
            // Y is the cylinder axis; Angle is in degrees, measured in the X-Z plane from +X
            // toward +Z.
            PointDouble3D xyz = new PointDouble3D();
            //Angle Units Conversion
            double angleAsRad = Math.PI * cylindricalPoint.Angle / 180.0;
            xyz.X = cylindricalPoint.Distance * Math.Cos(angleAsRad);
            xyz.Z = cylindricalPoint.Distance * Math.Sin(angleAsRad);

            xyz.Y = cylindricalPoint.Y;
            return xyz;
        }

        /// <summary>
        /// Convert an array of Cylindrical coordinates to an array of Cartesian 3D points.
        /// </summary>
        /// <param name="cylindricalPoints">Array of Cylindrical points to be converted.</param>
        /// <returns>Array of Cartesian points.</returns>
        public static SurfacePoint[,] ToCartesian(this CylindricalPoint[,] cylindricalPoints)
        {
            // The output grid keeps the input's dimensions and index order, so [x, z] maps to [x,
            // z].
            int GridPointCountX = cylindricalPoints.GetLength(0);
            int GridPointCountZ = cylindricalPoints.GetLength(1);
            SurfacePoint[,] outputPoints = new SurfacePoint[GridPointCountX, GridPointCountZ];
            for (int x = 0; x < GridPointCountX; x++)
            {
                for (int z = 0; z < GridPointCountZ; z++)
                {
                    SurfacePoint point = new SurfacePoint();
                    PointDouble3D temp = ToCartesian(cylindricalPoints[x, z]);
                    point.X = temp.X;
                    point.Y = temp.Y;
                    point.Z = temp.Z;
                    outputPoints[x, z] = point;
                }
            }
            return outputPoints;
        }

        /// <summary>
        /// Convert an array of Cylindrical coordinates to an array of Cartesian 3D points.
        /// </summary>
        /// <param name="cylindricalPoints">Array of Cylindrical points to be converted.</param>
        /// <returns>Array of Cartesian points.</returns>
        public static SeriesPoint3D[] ToCartesian(this CylindricalPoint[] cylindricalPoints)
        {
            // An empty input gives an empty output array.
            int PointCount = cylindricalPoints.Length;
            SeriesPoint3D[] outputPoints = new SeriesPoint3D[PointCount];
            for (int i = 0; i < PointCount; i++)
            {
                SeriesPoint3D point = new SeriesPoint3D();
                PointDouble3D temp = ToCartesian(cylindricalPoints[i]);
                point.X = temp.X;
                point.Y = temp.Y;
                point.Z = temp.Z;
                outputPoints[i] = point;
            }
            return outputPoints;
        }

        /// <summary>
        /// Convert Cartesian 3D coordinates to a cylindrical point with Distance, Angle, and Y values.
        /// </summary>
        /// <param name="xyz">Cartesian 3D point to be converted.</param>
        /// <returns>Cylindrical point.</returns>
        public static CylindricalPoint ToCylindrical(this PointDouble3D xyz)
        {
            // Inverse of ToCartesian: the angle comes back in [0, 360) degrees.
            CylindricalPoint cylindrical;
            cylindrical.Distance = Math.Sqrt(xyz.X * xyz.X + xyz.Z * xyz.Z);
            // Atan only covers (-90°, 90°), so quadrants with X < 0 are corrected below. For X = 0
            // the division gives ±Infinity and Atan returns ±π/2, except at the origin, where 0/0
            // is NaN.
            double angle = Math.Atan(xyz.Z / xyz.X);
            // At the origin the angle is undefined and is reported as 0.
            if (double.IsNaN(angle)) angle = 0;
            else if (angle == 0 && xyz.X < 0) angle = Math.PI;
            else if (xyz.X < 0) angle += Math.PI;
            // Folds quadrant IV into range: (1, 0, -1) gives -π/4, which becomes 7π/4, or 315°.
            if (angle < 0) angle += 2 * Math.PI;
            //Angle Units Conversion
            cylindrical.Angle = 180.0 * angle / Math.PI % 360;
            cylindrical.Y = xyz.Y;
            return cylindrical;
        }
    }
}
