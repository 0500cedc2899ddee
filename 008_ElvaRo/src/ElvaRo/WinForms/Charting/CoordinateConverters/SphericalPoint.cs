using System.Linq;

namespace ElvaRo.WinForms.Charting.CoordinateConverters
{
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
