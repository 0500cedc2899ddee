// StockStyle: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.2.cs (015 and 023 hold no copy).
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Stock style.
    /// </summary>
    [Description("Stock style.")]
    public enum StockStyle : int
    {
        [Description("CandleStick.")]
        CandleStick = 0,
        [Description("OptimizedCandleStick.")]
        OptimizedCandleStick = 1,
        [Description("Bars.")]
        Bars = 2,
        Candlestick = CandleStick, // alias: 021 SecondarySymbol:452 (other spelling of CandleStick; the other branch of the same line is Bars)
    }
}
