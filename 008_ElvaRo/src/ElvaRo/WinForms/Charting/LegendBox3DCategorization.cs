using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// 3D legend box items categorization.
    /// </summary>
    [Description("3D legend box items categorization.")]
    public enum LegendBox3DCategorization
    {
        /// <summary>
        /// No categorization.
        /// </summary>
        [Description("No categorization.")]
        None,

        /// <summary>
        /// Categorization by series type.
        /// </summary>
        [Description("Categorization by series type.")]
        SeriesType
    }
}
