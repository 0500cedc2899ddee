// DrawPoint: joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/SeriesXY/DrawPoint.cs (namespace changed; written there by an earlier session from the same callers).
// DrawPoint: declared nowhere in the repository. Written from its caller, PointLineSeriesBase's
// cursor hit search (CheckSegment, CheckBlock, BinarySearchX), which reads the drawn line per screen X.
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
