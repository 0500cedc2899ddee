namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
    /// <summary>
    /// Provides access other series type methods.
    /// </summary>
    public interface ISingleLineSeriesSolveResultReturningSeries
    {
        /// <summary>
        /// Returns the y-coordinate for given x-coordinate.
        /// </summary>
        /// <param name="x">The x-coordinate to search for.</param>
        /// <param name="useDIP">If true, uses DIP values. Otherwise uses pixel values.</param>
        /// <returns>Found y-coordinates.</returns>
        LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, bool useDIP);

        /// <summary>
        /// Returns the y-value for given x-value.
        /// </summary>
        /// <param name="x">The x-value to search for.</param>
        /// <returns>Found y-coordinates.</returns>
        LineSeriesValueSolveResult SolveYValueAtXValue(double x);
    }
}
