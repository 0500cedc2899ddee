// HintsVisible: joined from 018_ElvaRoWPFChartingMVVM/src/HintsVisible.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// HintsVisible property.
    /// </summary>
    public enum HintsVisible
    {
        /// <summary>
        /// Hints are never visible.
        /// </summary>
        Never,
        /// <summary>
        /// Hints are visible at design-time.
        /// </summary>
        DesignTime,
        /// <summary>
        /// Hints are visible always.
        /// </summary>
        Always,
        No = Never, // alias: 021 TradingChart.2.xaml.cs:202
    }
}
