// ILegendBoxObjectContainer, with the member names the chart calls.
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
