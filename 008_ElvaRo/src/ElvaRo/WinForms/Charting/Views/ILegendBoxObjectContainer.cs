// ILegendBoxObjectContainer: joined from 018_ElvaRoWPFChartingMVVM/src/Views/ILegendBoxObjectContainer.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none. Members renamed to the names that 008 calls.
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.SeriesXY;

namespace ElvaRo.WinForms.Charting.Views
{
    /// <summary>
    /// Interface for LegendBox Boxes.
    /// </summary>
    interface ILegendBoxObjectContainer
    {
        /// <summary>
        /// Each container supplies the LegendBoxObject that represents it in the legend box.
        /// </summary>
        LegendBoxObject whdez();
    }
}
