// Joined from 018_ElvaRoWPFChartingMVVM/src/IColorPointInt.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
namespace ElvaRo.WPF.BindableCharting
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
