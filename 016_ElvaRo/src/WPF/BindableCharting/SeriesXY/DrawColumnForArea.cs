namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
    /// <summary>
    /// One pixel column of a high-low series: the Y coordinate ranges of its high and low values.
    /// The data cursor solves a Y value at a pixel from these columns.
    /// </summary>
    internal struct DrawColumnForArea
    {
        /// <summary>X pixel coordinate of the column.</summary>
        public float iX;

        /// <summary>Smallest and largest Y coordinate of the high values in the column.</summary>
        public float fHighMinY;

        public float fHighMaxY;

        /// <summary>Smallest and largest Y coordinate of the low values in the column.</summary>
        public float fLowMinY;

        public float fLowMaxY;

        /// <summary>Non-negative while the high values are above the low values.</summary>
        public int iReverseCount;

        /// <summary>Number of points merged into the column.</summary>
        public int iPointsInColumn;

        /// <summary>Index of the first point of the column.</summary>
        public int iMinIndex;
    }
}
