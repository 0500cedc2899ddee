using System.Linq;

namespace ElvaRo.WPF.Charting.CoordinateConverters
{
    /// <summary>
    /// Represents a point in cylindrical coordinates.
    /// </summary>
    public struct CylindricalPoint
    {
        /// <summary>
        /// Distance from Y-axis.
        /// </summary>
        public double Distance;

        /// <summary>
        /// Value in Y-coordinates.
        /// </summary>
        public double Y;

        /// <summary>
        /// Angle inside XZ-plane.
        /// </summary>
        public double Angle;
    }
    /// <summary>
    /// Represents a point in spherical coordinates.
    /// </summary>
    public struct SphericalPoint
    {
        /// <summary>
        /// Distance from Y-axis.
        /// </summary>
        public double Distance;

        /// <summary>
        /// Elevation angle in YZ-plane.
        /// </summary>
        public double ElevationAngle;

        /// <summary>
        /// Heading angle in XZ-plane
        /// </summary>
        public double HeadingAngle;
    }
}
