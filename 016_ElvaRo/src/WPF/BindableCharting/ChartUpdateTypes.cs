// Joined from 018_ElvaRoWPFChartingMVVM/src/ChartUpdateTypes.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
namespace ElvaRo.WPF.BindableCharting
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
