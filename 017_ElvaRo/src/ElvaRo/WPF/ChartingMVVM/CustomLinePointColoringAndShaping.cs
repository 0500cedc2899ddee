using ElvaRo.DirectX3D;
using System;
using System.Windows;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Carries no data of its own; it serves as the shared base type for the chart's event argument
    /// classes.
    /// </summary>
    public class ChartEventArgs : System.EventArgs
    {
    }

    /// <summary>
    /// The members are public fields, so a handler writes straight into the Coords and Colors
    /// arrays. DataPointIndices lines up slot for slot with Coords and is only meaningful when
    /// HasDataPointIndices is true.
    /// </summary>
    public class CustomLinePointColoringAndShapingBaseEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Points for a series. These belong to particular visible page. Here only valid and visible points are passed.
        /// The array values can be modified if <b>CanModifyCoords</b> property is set to <b>true</b>.
        /// </summary>
        public PointFloat[] Coords;
        /// <summary>
        /// Colors for a series. These belong to particular visible page.
        /// The array values can be modified if <b>CanModifyColors</b> property is set to <b>true</b>.
        /// </summary>
        public int[] Colors;
        /// <summary>
        /// true, if you want to modify the array values in <b>Coords</b> member.
        /// </summary>
        public bool CanModifyCoords;
        /// <summary>
        /// true, if you want to modify the array values in <b>Colors</b> member.
        /// </summary>
        public bool CanModifyColors;

        /// <summary>
        /// The visible page index is packaged into SweepPageIndex property.
        /// To map the points to original data points, you must use HasDataPointIndices and DataPointIndices.
        /// </summary>
        public int SweepPageIndex;

        /// <summary>
        /// Tells whether DataPointIndices are output in current event.
        /// </summary>
        public bool HasDataPointIndices;
        /// <summary>
        /// Data point indices provided in this event. Length of this array is same as coordinate array's size.
        /// Every slot has original data point index corresponding to the coordinate in that same slot.
        /// </summary>
        public int[] DataPointIndices;
    }
}
