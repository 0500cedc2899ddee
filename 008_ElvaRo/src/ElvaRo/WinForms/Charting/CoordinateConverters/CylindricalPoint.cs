// CylindricalPoint: joined from 018_ElvaRoWPFChartingMVVM/src/CoordinateConverters/CoordinateConverters.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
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
