using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Grid lines visibility order.
    /// </summary>
    [Description("Grid visibility order")]
    public enum GridVisibilityOrder
    {
        /// <summary>
        /// Grid lines behind series.
        /// </summary>
        [Description("Grid lines behind series.")]
        BehindSeries,
        /// <summary>
        /// Grid lines in front of series.
        /// </summary>
        [Description("Grid lines in front of series.")]
        FrontOfSeries,
        BackOfSeries = BehindSeries
    }
}
