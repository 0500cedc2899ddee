using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;

/// <summary>
/// This namespace provides most rendering components and base tools for LightningChart's charts.
/// </summary>
namespace ElvaRo.WPF.ChartingMVVM.Views
{
    /// <summary>
    /// Interface for LegendBox Boxes.
    /// </summary>
    interface ILegendBoxObjectContainer
    {
        /// <summary>
        /// Each container supplies the LegendBoxObject that represents it in the legend box.
        /// </summary>
        LegendBoxObject getLegendBoxObject();
    }
}
