using System;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.CoordinateConverters
{
    /// <summary>
    /// 3D cylindrical-cartesian coordinate converter methods.
    /// </summary>
    public static class CylindricalCartesian3D
    {
        /// <summary>
        /// Convert cylindrical to Cartesian coordinates (point).
        /// </summary>
        /// <param name="cylindricalPoint">3D cylindrical coordinates as CylindricalPoint structure.</param>
        /// <returns>XYZ point converted to (3D) cartesian coordinates as PointDouble3D structure.</returns>
        public static PointDouble3D ToCartesian(this CylindricalPoint cylindricalPoint)
        {
            // Angle is in degrees and sweeps the X-Z plane, with Y as the cylinder axis. For
            // example, Distance 2 at 90 degrees gives X close to 0 (not exactly 0, because of
            // rounding) and Z 2.
            PointDouble3D xyz = new PointDouble3D();
            double radian = Math.PI * cylindricalPoint.Angle / 180;
            xyz.X = cylindricalPoint.Distance * Math.Cos(radian);
            xyz.Z = cylindricalPoint.Distance * Math.Sin(radian);
            xyz.Y = cylindricalPoint.Y;
            return xyz;

        }

        /// <summary>
        /// Convert matrix of cylindrical to Cartesian coordinates.
        /// </summary>
        /// <param name="cylindricalPoints">Matrix of cylindrical points - rows from top to bottom and columns from south to north.</param>
        /// <returns>XYZ point matrix converted to (3D) cartesian coordinates matrix as SurfacePoint structure.</returns>
        public static SurfacePoint[,] ToCartesian(this CylindricalPoint[,] cylindricalPoints) 
        {
            // An empty matrix returns an empty matrix of the same shape. Row and column order is
            // kept unchanged.
            int rows = cylindricalPoints.GetLength(0);
            int cols = cylindricalPoints.GetLength(1);
            SurfacePoint[,] xyzPoints = new SurfacePoint[rows, cols];
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    SurfacePoint xyz = new SurfacePoint();
                    PointDouble3D p = ToCartesian(cylindricalPoints[r, c]);
                    xyz.X = p.X;
                    xyz.Y = p.Y;
                    xyz.Z = p.Z;
                    xyzPoints[r, c] = xyz;
                }
            }
            return xyzPoints;
        }

        /// <summary>
        /// Convert array of cylindrical points to array of Cartesian points.
        /// </summary>
        /// <param name="cylindricalPoints">Array of cylindrical points.</param>
        /// <returns>Array of cartesian points as SeriesPoint3D structure.</returns>
        public static SeriesPoint3D[] ToCartesian(this CylindricalPoint[] cylindricalPoints)
        {
            // Output index i always corresponds to input index i. An empty input returns an empty
            // array.
            int length = cylindricalPoints.Length;
            SeriesPoint3D[] xyzPoints = new SeriesPoint3D[length];
            for (int i = 0; i < length; i++)
            { 
                SeriesPoint3D xyz = new SeriesPoint3D();
                PointDouble3D p = ToCartesian(cylindricalPoints[i]);
                xyz.X = p.X;
                xyz.Y = p.Y;
                xyz.Z = p.Z;
                xyzPoints[i] = xyz;
            }
            return xyzPoints;
        }

        /// <summary>
        /// Convert Cartesian to cylindrical coordinates.
        /// </summary>
        /// <param name="xyz">3D Cartesian coordinates as Point3D structure.</param>
        /// <returns>(3D) cylindrical coordinates as CylindricalPoint structure.</returns>
        public static CylindricalPoint ToCylindrical(this PointDouble3D xyz)
        {
            //Distance
            CylindricalPoint position;
            position.Distance = Math.Sqrt(xyz.X * xyz.X + xyz.Z * xyz.Z);

            //Angle
            double angle = Math.Atan(xyz.Z / xyz.X);
            // NaN occurs only for 0/0, which is a point on the axis. That point gets angle 0. With
            // X = 0 and Z nonzero, Atan gives plus or minus pi/2 instead of NaN.
            if(double.IsNaN(angle)) //undefined z/0
            {
                angle = 0;
            }
            else
            {
                // When Z is 0 and X is negative, Atan gives 0 (or -0), which must become 180
                // degrees.
                if (angle == 0 && xyz.X < 0)
                {
                    angle = Math.PI;
                }
                else if (xyz.X < 0)
                {
                    angle += Math.PI;
                }
            }
            // This brings the fourth quadrant into the positive range. For example, X 1 and Z -1
            // gives -45 degrees, which becomes 315.
            if (angle < 0)
            {
                angle += Math.PI * 2;
            }
            // The modulo maps any result of exactly 360 back to 0.
            position.Angle = (180 * angle / Math.PI) % 360;//Normalize angle between [0, 360[ degrees
            position.Y = xyz.Y;
            return position;
        }
    }
}
