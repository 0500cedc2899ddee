// DrawPoint: PointLineSeriesBase's cursor hit search (CheckSegment, CheckBlock, BinarySearchX) reads the drawn line per
// screen X through it.
using System;

namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
    /// <summary>
    /// One drawn X position of a line: the Y range the line covers there (minimum and maximum, the Y
    /// where it comes in and where it goes out, in pixels), and the data point and line it belongs to.
    /// </summary>
    internal struct DrawPoint
    {
        internal float X;
        internal float YMin;
        internal float YMax;
        internal float YIn;
        internal float YOut;
        internal int DataIndex;
        internal int LineIndex;
    }
}
