// PropLevels: the change-flag values that HighLowSeriesBase's property setters pass with their change notices
// (ExecPropertyChanged): Antialias, ScrollingStabilizing, Fill, ExceedColor, DeceedColor, SimpleHighlightColor ... 32;
// CursorTrackEnabled, IndividualPointColoring 0.
namespace ElvaRo.WinForms.Charting.SeriesXY
{
	internal static class PropLevels
	{
		internal const uint None = 0u;
		internal const uint ChartElementData = 32u;
		internal const uint ChartGraphicsUi = 32u;
	}
}
