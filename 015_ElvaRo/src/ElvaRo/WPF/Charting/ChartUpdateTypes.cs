// ChartUpdateTypes: joined from 018_ElvaRoWPFChartingMVVM/src/ChartUpdateTypes.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Chart update types. Sync is 0, so it is the default value.
    /// </summary>
    public enum ChartUpdateTypes
    {
        Sync,
        Async,
        LimitedFrameRate,
    }
}
