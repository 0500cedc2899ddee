// DrawColumn: ProgressiveSingleLineSeriesBase uses it.
namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
    /// <summary>
    /// One pixel column of a series whose line is hidden: the points that fall on the same X pixel
    /// merge into it. The data cursor solves a Y value at a pixel from these columns.
    /// </summary>
    internal struct DrawColumn
    {
        /// <summary>X pixel coordinate of the column.</summary>
        public float iX;

        /// <summary>Y coordinate of the first point in the column.</summary>
        public float fFirstY;

        /// <summary>Y coordinate of the last point in the column.</summary>
        public float fLastY;

        /// <summary>Smallest Y coordinate in the column.</summary>
        public float fMinY;

        /// <summary>Largest Y coordinate in the column.</summary>
        public float fMaxY;

        /// <summary>Number of points merged into the column.</summary>
        public int iPointsInColumn;

        /// <summary>Index of the first point of the column.</summary>
        public int iMinIndex;
    }
}
