// ChartTools' metre-to-degree helpers that Maps/ShapefileReader calls with its layer offsets.
using System;

namespace ElvaRo.WinForms.Charting
{
    public partial class ChartTools
    {
        /// <summary>
        /// Metres per degree of latitude (and of longitude on the equator), on a sphere of the
        /// WGS 84 equatorial radius, 6,378,137 m.
        /// </summary>
        private const double MetresPerDegree = 6378137.0 * Math.PI / 180.0;

        /// <summary>
        /// Converts a north-south distance in metres to degrees of latitude.
        /// </summary>
        internal static double LatMetresToDegrees(double metres)
        {
            return metres / MetresPerDegree;
        }

        /// <summary>
        /// Converts an east-west distance in metres to degrees of longitude at the given latitude.
        /// </summary>
        internal static double LonMetresToDegrees(double metres, double latitude)
        {
            return metres / (MetresPerDegree * Math.Cos(latitude * Math.PI / 180.0));
        }
    }
}
