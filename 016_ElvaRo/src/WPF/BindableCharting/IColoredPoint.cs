// Joined from 018_ElvaRoWPFChartingMVVM/src/IColoredPoint.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
using System.Windows.Media;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Point with a color.
    /// </summary>
    public interface IColoredPoint
    {
        /// <summary>
        /// Point color.
        /// </summary>
        Color PointColor { get; set; }
    }
}
