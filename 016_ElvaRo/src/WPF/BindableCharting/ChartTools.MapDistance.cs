// CalculateMapDistance, the PointFloat and the degree forms: Maps/ShapefileReader calls it with two PointFloats.
using System;

namespace ElvaRo.WPF.BindableCharting
{
    internal static partial class ChartTools
    {
        /// <summary>
        /// Calculate map distance between 2 geo coordinates using the Haversine formula.
        /// </summary>
        /// <param name="coord1">Point 1, X is longitude and Y is latitude.</param>
        /// <param name="coord2">Point 2, X is longitude and Y is latitude.</param>
        /// <returns>Returns distance in kilometers.</returns>
        public static double CalculateMapDistance(PointFloat coord1, PointFloat coord2)
        {
            return CalculateMapDistance(coord1.X, coord1.Y, coord2.X, coord2.Y);
        }

        /// <summary>
        /// Calculate map distance between 2 geo coordinates using the Haversine formula.
        /// </summary>
        /// <param name="longitude1">Longitude of point 1.</param>
        /// <param name="latitude1">Latitude of point 1.</param>
        /// <param name="longitude2">Longitude of point 2.</param>
        /// <param name="latitude2">Latitude of point 2.</param>
        /// <returns>Returns distance in kilometers.</returns>
        public static double CalculateMapDistance(double longitude1, double latitude1, double longitude2, double latitude2)
        {
            // Inputs are in degrees and are converted to radians here.
            longitude1 = (Math.PI * longitude1) / 180.0;
            longitude2 = (Math.PI * longitude2) / 180.0;
            latitude1 = (Math.PI * latitude1) / 180.0;
            latitude2 = (Math.PI * latitude2) / 180.0;

            var radLatDiff = latitude2 - latitude1;
            var radLonDiff = longitude2 - longitude1;

            var sinHalfLatDiff = Math.Sin(radLatDiff / 2.0);
            var sinHalfLonDiff = Math.Sin(radLonDiff / 2.0);

            var template = sinHalfLatDiff * sinHalfLatDiff
                + Math.Cos(latitude1) * Math.Cos(latitude2)
                * sinHalfLonDiff * sinHalfLonDiff;

            // Haversine formula with a mean Earth radius of 6371 km. Math.Min stops rounding
            // from pushing sqrt above 1, which would make Asin return NaN. Two points 1° of
            // latitude apart are about 111.2 km apart.
            return 2.0 * Math.Asin(Math.Min(1.0, Math.Sqrt(template))) * 6371.0;
        }
    }
}
