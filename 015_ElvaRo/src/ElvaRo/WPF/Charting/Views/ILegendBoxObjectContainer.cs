// ILegendBoxObjectContainer: joined from 018_ElvaRoWPFChartingMVVM/src/Views/ILegendBoxObjectContainer.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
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
