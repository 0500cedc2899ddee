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
