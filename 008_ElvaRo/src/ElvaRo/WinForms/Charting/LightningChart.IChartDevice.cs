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
