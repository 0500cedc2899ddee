// StockSeriesPacking: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.2.cs (015 and 023 hold no copy).
namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// On is 0 and Off is 1, so default(StockSeriesPacking) is On, unlike enums whose zero member
    /// means "off".
    /// </summary>
    public enum StockSeriesPacking : int
    {
        On,
        Off,
        Enabled = On, // alias: 021 TradingChart.6:385 (its comment at :379: false turns packing on)
        Disabled = Off, // alias: 021 TradingChart.6:381 (true turns packing off)
    }
}
