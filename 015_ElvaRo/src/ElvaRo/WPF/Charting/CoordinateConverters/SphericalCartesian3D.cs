using System;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.CoordinateConverters
{
    /// <summary>
    /// 3D spherical-cartesian coordinate converter methods.
    /// </summary>
    public static class SphericalCartesian3D
    {
        /// <summary>
        /// Convert spherical to Cartesian coordinates (point).
        /// </summary>
        /// <param name="sphericalPoint">3D spherical coordinates as SphericalPoint structure.</param>
        /// <returns>XYZ point converted to (3D) cartesian coordinates as PointDouble3D structure.</returns>
        public static PointDouble3D ToCartesian(this SphericalPoint sphericalPoint)
        {
            PointDouble3D xyz = new PointDouble3D();
            // Heading sweeps the X-Z plane. Elevation is measured from the X-Z plane toward +Y, so
            // it is converted to the polar angle from +Y.
            double radian = Math.PI * sphericalPoint.HeadingAngle / 180;
            double elevationRadian = Math.PI / 2 - Math.PI * sphericalPoint.ElevationAngle / 180;
            // This is the horizontal share of the radius. For example, elevation 0 gives 1, and
            // elevation 90 gives close to 0, so the point lies on the Y axis.
            double distance = Math.Sin(elevationRadian);
            xyz.X = sphericalPoint.Distance * distance * Math.Cos(radian);
            xyz.Z = sphericalPoint.Distance * distance * Math.Sin(radian);
            xyz.Y = sphericalPoint.Distance * Math.Cos(elevationRadian);
            return xyz;

        }

        /// <summary>
        /// Convert matrix of spherical to Cartesian coordinates.
        /// </summary>
        /// <param name="sphericalPoints">Matrix of spherical points - rows from top to bottom and columns from south to north.</param>
        /// <returns>XYZ point matrix converted to (3D) cartesian coordinates matrix as SurfacePoint structure.</returns>
        public static SurfacePoint[,] ToCartesian(this SphericalPoint[,] sphericalPoints) 
        {
            // An empty matrix returns an empty matrix of the same shape. Indices are kept
            // unchanged.
            int rows = sphericalPoints.GetLength(0);
            int cols = sphericalPoints.GetLength(1);
            SurfacePoint[,] xyzPoints = new SurfacePoint[rows, cols];
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    SurfacePoint xyz = new SurfacePoint();
                    PointDouble3D p = ToCartesian(sphericalPoints[r, c]);
                    xyz.X = p.X;
                    xyz.Y = p.Y;
                    xyz.Z = p.Z;
                    xyzPoints[r, c] = xyz;
                }
            }
            return xyzPoints;
        }

        /// <summary>
        /// Convert array of spherical points to array of Cartesian points.
        /// </summary>
        /// <param name="sphericalPoints">Array of spherical points.</param>
        /// <returns>Array of cartesian points as SeriesPoint3D structure.</returns>
        public static SeriesPoint3D[] ToCartesian(this SphericalPoint[] sphericalPoints)
        {
            // Output index i always corresponds to input index i. An empty input returns an empty
            // array.
            int length = sphericalPoints.Length;
            SeriesPoint3D[] xyzPoints = new SeriesPoint3D[length];
            for (int i = 0; i < length; i++)
            { 
                SeriesPoint3D xyz = new SeriesPoint3D();
                PointDouble3D p = ToCartesian(sphericalPoints[i]);
                xyz.X = p.X;
                xyz.Y = p.Y;
                xyz.Z = p.Z;
                xyzPoints[i] = xyz;
            }
            return xyzPoints;
        }

        /// <summary>
        /// Convert Cartesian to spherical coordinates.
        /// </summary>
        /// <param name="xyz">3D Cartesian coordinates as PointDouble3D structure.</param>
        /// <returns>(3D) spherical coordinates as SphericalPoint structure.</returns>
        public static SphericalPoint ToSpherical(this PointDouble3D xyz)
        {
            //Distance
            SphericalPoint position = new SphericalPoint();
            // At the origin Distance is 0, so Y / Distance is NaN and ElevationAngle becomes NaN.
            position.Distance = Math.Sqrt(xyz.X * xyz.X + xyz.Y * xyz.Y + xyz.Z * xyz.Z);

            //Elevation angle
            double theta = Math.Acos(xyz.Y / position.Distance);
            double elevationAngle = Math.PI / 2 - theta;
            position.ElevationAngle = 180 * elevationAngle / Math.PI;//Convert to deg

            //Heading angle
            double angle = Math.Atan(xyz.Z / xyz.X);
            // NaN only for X = Z = 0, a point on the Y axis, whose heading is then reported as 0.
            if(double.IsNaN(angle)) //undefined z/0
            {
                angle = 0;
            }
            else 
            {
                // When Z is 0 and X is negative, the heading becomes 180 degrees rather than 0.
                if (angle == 0 && xyz.X < 0)
                {
                    angle = Math.PI;
                }
                else if (xyz.X < 0)
                {
                    angle += Math.PI;
                }
            }
            // This brings negative headings into range. For example, X 1 and Z -1 gives -45
            // degrees, which becomes 315.
            if (angle < 0)
            {
                angle += Math.PI * 2;
            }
            // The modulo maps any result of exactly 360 back to 0.
            position.HeadingAngle = (180 * angle / Math.PI) % 360;//Normalize angle between [0, 360[ degrees
            return position;
        }
    }
}
