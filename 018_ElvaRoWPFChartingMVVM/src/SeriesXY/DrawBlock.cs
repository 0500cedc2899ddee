// DrawBlock: PointLineSeriesBase keeps the drawn line of each sweep sheet as a list of blocks and shifts them when
// the view scrolls.
using System;

namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
    /// <summary>
    /// A run of drawn positions of a line and the screen X range (pixels) it spans.
    /// </summary>
    /// <typeparam name="T">Type of the drawn positions.</typeparam>
    internal class DrawBlock<T>
    {
        internal T[] Items = new T[0];
        internal float XStart;
        internal float XEnd;
    }
}
