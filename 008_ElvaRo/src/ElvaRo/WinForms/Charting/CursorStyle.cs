using System.ComponentModel;
using System.Linq;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Cursor styles.
    /// </summary>
    [Description("Cursor styles.")]
    public enum CursorStyle
    {
        /// <summary>
        /// Vertical cursor. No series values tracking.
        /// </summary>
        [Description("Vertical cursor. No series values tracking.")]
        VerticalNoTracking,
        /// <summary>
        /// Hair cross vertical cursor. Resolves values from series and draws horizontal line at the section of cursor and series.
        /// </summary>
        [Description("Hair cross vertical cursor. Resolves values from series and draws horizontal line at the section of cursor and series.")]
        HairCrossTracking,
        /// <summary>
        /// Point tracking. Resolves values from series and draws a point with selected style at the section of cursor and series.
        /// </summary>
        [Description("Point tracking. Resolves values from series and draws a point with selected style at the section of cursor and series.")]
        PointTracking,
        SnapToPoints = PointTracking
    }
}
