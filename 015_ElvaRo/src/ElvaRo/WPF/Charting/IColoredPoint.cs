// IColoredPoint: joined from 018_ElvaRoWPFChartingMVVM/src/IColoredPoint.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
using System.Windows.Media;

namespace ElvaRo.WPF.Charting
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
