// DrawCommand: SeriesEventMarker adds DrawCommand.DontDraw to the flags it passes to InvalidateChart when a
// PositionChanged handler set CancelRendering, as the other nodes do with the chart's cancel-rendering bit
// (AnnotationXY 32768u, InvalidateFlags.CancelRendering).
namespace ElvaRo.WPF.BindableCharting.EventMarkers
{
	/// <summary>
	/// Drawing request flags of an event marker change.
	/// </summary>
	internal enum DrawCommand : uint
	{
		/// <summary>The change is stored but the chart is not drawn again for it.</summary>
		DontDraw = InvalidateFlags.CancelRendering
	}
}
