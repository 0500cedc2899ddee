using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Legend box items categorization.
    /// </summary>
    [Description("Legend box items categorization.")]
    public enum LegendBoxCategorization
    {
        /// <summary>
        /// No categorization.
        /// </summary>
        [Description("No categorization.")]
        None,

        /// <summary>
        /// Categorization by Y -axes.
        /// </summary>
        [Description("Categorization by Y -axes.")]
        YAxes,
        /// <summary>
        /// Categorization by series type.
        /// </summary>
        [Description("Categorization by series type.")]
        SeriesType
    }
}
