// StdChanges: the change-flag values that AutoYFit.cs's nodes (AutoYFit, AxisLayout, BarViewOptions,
// ErrorBarSettings) pass with their change notices: AutoYFit timer tick 8u; AxisLayout auto-placement and
// auto-adjust setters 1024u, YAxesLayout, SegmentsGap, grid and strip setters 0u; BarViewOptions,
// ErrorBarSettings 0u.
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
	internal static class StdChanges
	{
		internal const uint Version = 0u;
		internal const uint AutoYFit = 8u;
		internal const uint Structural = 1024u;
	}
}
