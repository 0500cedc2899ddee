// MapCoordinate: a geographic position in degrees, built latitude first, used by ChartTools' great-circle and
// sphere routines.
using System;
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Map coordinate: latitude and longitude in degrees.
    /// </summary>
    [Serializable]
    [Description("Map coordinate, latitude and longitude in degrees.")]
    public struct MapCoordinate
    {
        /// <summary>
        /// Latitude in degrees.
        /// </summary>
        [Description("Latitude in degrees.")]
        public double Latitude;

        /// <summary>
        /// Longitude in degrees.
        /// </summary>
        [Description("Longitude in degrees.")]
        public double Longitude;

        /// <summary>
        /// Initializes a new instance of the MapCoordinate structure.
        /// </summary>
        public MapCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }
    }
}
