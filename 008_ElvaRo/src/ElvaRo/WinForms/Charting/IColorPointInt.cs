// IColorPointInt: joined from 018_ElvaRoWPFChartingMVVM/src/IColorPointInt.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.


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
