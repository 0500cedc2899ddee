// ChartUpdateTypes: joined from 018_ElvaRoWPFChartingMVVM/src/ChartUpdateTypes.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.


namespace ElvaRo.WinForms.Charting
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
