// Placeholder until ElvaRo.WPF.Charting (015/023) is built: the chart's LinePattern that
// Model/ChartSettings.cs needs, with the members of 018's LinePattern. Drop this file when the
// csproj references the chart.
namespace ElvaRo.WPF.Charting
{
    public enum LinePattern
    {
        Solid = unchecked((int)0xffffffff),
        Dot = 252645135,
        Dash = 65535,
        DashDot = 67092528,
        SmallDot = 1431655765
    }
}
