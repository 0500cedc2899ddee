// IColoredPoint. Its colour is System.Drawing.Color, as SeriesPoint/SeriesErrorPoint that implement it declare.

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
