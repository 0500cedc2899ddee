// Repaint: the change-flag bits that the round and polar series' property setters pass with their change notices
// (SeriesRound/SeriesBaseRound.cs, SeriesPolar/AreaSeriesPolar.cs): LineVisible/LineStyle/ColorStyle 48u,
// ShowInLegendBox 16u, ClipInsideGraph 32u, Title/Visible/CursorTrackEnabled 0u; ChildPropertyChanged adds Data|View and
// Chart.
namespace ElvaRo.WinForms.Charting
{
	internal static class Repaint
	{
		internal const uint All = 0u;
		internal const uint Chart = 2u;
		internal const uint Series = 16u;
		internal const uint Data = 32u;
		internal const uint View = 64u;
	}
}
