// LineSeriesLineSegment: the cursor solver of ProgressiveSingleLineSeriesBase keeps one list of them for each X axis.
using System;

namespace ElvaRo.WPF.Charting.SeriesXY
{
    /// <summary>
    /// A drawn piece of a line series: the X range of the page it lies on, in pixels, and its
    /// screen-column points in X order.
    /// </summary>
    /// <typeparam name="T">Point type of the segment.</typeparam>
    [Serializable]
    internal class LineSeriesLineSegment<T>
    {
        /// <summary>Left end of the segment's page, in pixels.</summary>
        internal float m_lfPageMin;

        /// <summary>Right end of the segment's page, in pixels.</summary>
        internal float m_lfPageMax;

        /// <summary>Points of the segment, in X order.</summary>
        internal T[] m_axisPoints = new T[0];
    }
}
