using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.SeriesXY;

/// <summary>
/// This namespace provides most rendering components and base tools for LanneRen's charts.
/// </summary>
namespace ElvaRo.WPF.Charting.Views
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
