// DrawBlock: joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/SeriesXY/DrawBlock.cs (namespace changed; 016 holds the same join).
// DrawBlock: declared nowhere in the repository. Written from its caller, PointLineSeriesBase, which
// keeps the drawn line of each sweep sheet as a list of blocks and shifts them when the view scrolls.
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
