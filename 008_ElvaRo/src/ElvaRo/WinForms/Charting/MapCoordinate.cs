// MapCoordinate: joined from 018_ElvaRoWPFChartingMVVM/src/MapCoordinate.cs (written there from the callers in ChartTools, the great-circle
// and sphere routines): a geographic position in degrees, built latitude first. 008 and 011 hold none.
using System;
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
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
