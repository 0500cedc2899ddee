/*
 * Provides an empty base for chart event arguments and a subclass whose public, writable fields
 * hold point coordinates, colors, modification flags and a sweep page index.
 */
using System;
namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Chart event arguments.
    /// </summary>
    public class ChartEventArgs : EventArgs
    {
        public ChartEventArgs() { }
    }

    public class CustomLinePointColoringAndShapingBaseEventArgs : ChartEventArgs
    {
        public PointFloat[] Coords;
        public int[] Colors;
        public bool CanModifyCoords;
        public bool CanModifyColors;
        public int SweepPageIndex;
        public bool HasDataPointIndices;

        /// <summary>
        /// Null on a new instance until set; HasDataPointIndices goes with it.
        /// </summary>
        public int[] DataPointIndices;

        public CustomLinePointColoringAndShapingBaseEventArgs() : base()
        {}
    }
}
