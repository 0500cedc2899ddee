// StdChanges: the change-flag values that AutoYFit.cs's nodes (AutoYFit, AxisLayout, BarViewOptions,
// ErrorBarSettings) pass with their change notices; declared in no part. Written from those setters: each value
// is the one 016's copy of the same setter passes (016_ElvaRo/src/WPF/BindableCharting/Views/ViewXY/AutoYFit.cs
// timer tick 8u; AxisLayout.cs auto-placement and auto-adjust setters 1024u, YAxesLayout, SegmentsGap, grid and
// strip setters 0u; BarViewOptions.cs, ErrorBarSettings.cs 0u).
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
	internal static class StdChanges
	{
		internal const uint Version = 0u;
		internal const uint AutoYFit = 8u;
		internal const uint Structural = 1024u;
	}
}
