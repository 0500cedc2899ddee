namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Colored point with the color as an integer.
    /// </summary>
    internal interface IColorPointInt : IColoredPoint
    {
        /// <summary>
        /// Point color as an integer.
        /// </summary>
        int ColorInt { get; }
    }
}
