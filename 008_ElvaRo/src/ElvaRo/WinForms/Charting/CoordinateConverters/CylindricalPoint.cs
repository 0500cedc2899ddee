using System.Linq;

namespace ElvaRo.WinForms.Charting.CoordinateConverters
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
}
