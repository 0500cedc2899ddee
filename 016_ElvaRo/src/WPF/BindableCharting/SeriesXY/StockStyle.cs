// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/SeriesXY/StockStyle.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
// StockStyle: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.2.cs (015 and 023 hold no copy).
using System.ComponentModel;

namespace ElvaRo.WPF.BindableCharting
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
        Bars = 2
    }
}
