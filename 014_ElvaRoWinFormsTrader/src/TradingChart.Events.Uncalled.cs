// Uncalled member of TradingChart (014 TradingChart.Events.cs), kept out of the build: the first commit subscribed the chart's
// BeforeRendering to _chart_BeforeRendering, which no part declares, and this handler loops over AudioChart2 / UpdateIndicators /
// SoundChange, which no part declares either. Moved here verbatim.
using ElvaRo.WinForms.Charting;

namespace ElvaRo.WinForms.Trader
{
    public partial class TradingChart
    {
        private void Chart_RenderingStarted(object sender, BeforeRenderingEventArgs e)
        {
            foreach (UpdateIndicators oi in AudioChart2)
            {
                oi.SoundChange();
            }
        }
    }
}
