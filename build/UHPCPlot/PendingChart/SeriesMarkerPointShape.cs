// Placeholder until ElvaRo.WPF.Charting (015/023) is built: the one chart type that
// Model/ChartSettings.cs needs, with the members of 018's SeriesMarkerPointShape and the Pentagon
// that ChartSettings uses. Drop this file when the csproj references the chart.
namespace ElvaRo.WPF.Charting
{
    public enum SeriesMarkerPointShape
    {
        HollowBasicActive = 0,
        HollowBasic = 1,
        HollowHarmonic = 2,
        HollowActiveSideband = 3,
        HollowSideband = 4,
        HollowTailedActive = 5,
        HollowTailed = 6,
        Rectangle = 7,
        Triangle = 8,
        Circle = 9,
        Flag = 10,
        FlagLightning = 11,
        Cross = 12,
        CrossAim = 13,
        Bitmap = 14,
        HollowYAxis = 15,
        HollowYAxisActive = 16,
        Pentagon = 17
    }
}
