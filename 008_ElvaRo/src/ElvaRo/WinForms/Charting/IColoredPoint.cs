// IColoredPoint: joined from 018_ElvaRoWPFChartingMVVM/src/IColoredPoint.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
// Its colour is System.Drawing.Color, the WinForms flavour's UI colour, as the first-commit SeriesPoint/SeriesErrorPoint that implement it declare.

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Point with a color.
    /// </summary>
    public interface IColoredPoint
    {
        /// <summary>
        /// Point color.
        /// </summary>
        System.Drawing.Color PointColor { get; set; }
    }
}
