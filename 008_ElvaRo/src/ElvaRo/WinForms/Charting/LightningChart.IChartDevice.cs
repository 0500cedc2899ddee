// Written from its callers (011 Views/ViewSmith/ViewSmith.cs): LightningChart.IChartDevice is declared nowhere in any part; only what they use.
namespace ElvaRo.WinForms.Charting
{
    public partial class LightningChart
    {
        /// <summary>
        /// The device a legend box is arranged for.
        /// </summary>
        internal interface IChartDevice
        {
        }
    }
}
