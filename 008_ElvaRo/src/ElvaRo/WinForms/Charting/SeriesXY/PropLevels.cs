// PropLevels: the change-flag values that HighLowSeriesBase's property setters pass with their change notices
// (ExecPropertyChanged); declared in no part. Written from those setters: each value is the one 016's copy of the
// same setter passes (016_ElvaRo/src/WPF/BindableCharting/SeriesXY/HighLowSeriesBase.cs: Antialias, ScrollingStabilizing,
// Fill, ExceedColor, DeceedColor, SimpleHighlightColor … InvalidateChart(32); CursorTrackEnabled, IndividualPointColoring 0).
namespace ElvaRo.WinForms.Charting.SeriesXY
{
	internal static class PropLevels
	{
		internal const uint None = 0u;
		internal const uint ChartElementData = 32u;
		internal const uint ChartGraphicsUi = 32u;
	}
}
