// IDDContainer: joined from 018_ElvaRoWPFChartingMVVM/src/IDDContainer.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
using System.ComponentModel;
using ElvaRo.WPF.Charting;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Combined DrawData handling operations.
    /// </summary>
    [Description("Interface for combined DrawData handling operations.")]
    interface IDDContainer
    {
        /// <summary>
        /// Free DrawData.
        /// </summary>
        void FreeDrawData();
    }
}
