// NotifyPropertyFlags: the change flags that a series sends up with ExecPropertyChanged, as the
// view's handler of the same flags (ChildPropertyChanged) tests the bits by value: 4 breaks a
// running zoom, 8 asks for an automatic Y fit of the new values, 16 frees the icons of every legend
// box, 32 frees the series' draw data, 64 frees the series' own legend box icon.
using System;

namespace ElvaRo.WinForms.Charting.SeriesXY
{
	[Flags]
	internal enum NotifyPropertyFlags : uint
	{
		/// <summary>Nothing for the view to free; it only redraws.</summary>
		None = 0,

		/// <summary>A change that ends a running user interaction (zoom).</summary>
		InteractionBreak = 4,

		/// <summary>The data values changed.</summary>
		DataChanged = 8,

		/// <summary>The series moved to another legend box: every legend box's icons are rebuilt.</summary>
		ExclusiveForCaller = 16,

		/// <summary>The series' draw data is freed and rebuilt.</summary>
		InvalidateData = 32,

		/// <summary>The series' legend box icon is rebuilt.</summary>
		LegendBox = 64
	}
}
