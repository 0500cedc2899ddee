// LegendBox3DCategorization: joined from 018_ElvaRoWPFChartingMVVM/src/LegendBox3DCategorization.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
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
