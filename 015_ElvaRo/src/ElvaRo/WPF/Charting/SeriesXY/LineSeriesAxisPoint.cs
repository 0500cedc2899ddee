// LineSeriesAxisPoint: a point of the cursor solver of ProgressiveSingleLineSeriesBase (SolveYCoordAtXCoord,
// SolveNearestPoint, SkipInvalidPoints).
using System;

namespace ElvaRo.WPF.Charting.SeriesXY
{
    /// <summary>
    /// One screen column of a line series as the cursor solver sees it: its X coordinate, the top and
    /// bottom Y coordinates that the line covers there, and the data points drawn into it.
    /// </summary>
    [Serializable]
    internal struct LineSeriesAxisPoint
    {
        /// <summary>X coordinate of the column, in pixels.</summary>
        internal float m_axisPoint;

        /// <summary>Top Y coordinate of the line in the column, in pixels.</summary>
        internal float m_axisTop;

        /// <summary>Bottom Y coordinate of the line in the column, in pixels.</summary>
        internal float m_axisBottom;

        /// <summary>Index of the first data point drawn into the column.</summary>
        internal int m_sampleIndex;

        /// <summary>Number of data points drawn into the column.</summary>
        internal int m_dataPointCount;
    }
}
