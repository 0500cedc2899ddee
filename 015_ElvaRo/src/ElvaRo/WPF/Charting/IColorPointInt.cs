// IColorPointInt: joined from 018_ElvaRoWPFChartingMVVM/src/IColorPointInt.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
namespace ElvaRo.WPF.Charting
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
