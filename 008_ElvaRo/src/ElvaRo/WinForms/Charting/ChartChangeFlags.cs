// ChartChangeFlags: GridOptions, HighlightingItemBase and HorizontalScrollBar pass it to ExecPropertyChanged. GridOptionsSmith
// CustomGridLines/LabelsVisible pass 0, HighlightingItemBase's highlight change 32u, HorizontalScrollBar's alignment (and
// ScrollBarBase's visibility/value) 512u; a plain redraw is 0.
using System;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Change flags that the chart's option objects hand to ExecPropertyChanged.
	/// </summary>
	[Flags]
	internal enum ChartChangeFlags : uint
	{
		Graphic = 0,
		SmithViewCustomGridValues = 0,
		HighlightState = 0x20,
		ScrollBarPositionChanged = 0x200
	}
}
