using System;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Change flags that polar axes and 3D rectangles pass to InvalidateChart. Data and Layout carry the
	/// bits that the round views' ChildPropertyChanged tests (128 frees the axis and the items bound to it,
	/// 1024 frees legend, series, annotation and axis draw data).
	/// </summary>
	[Flags]
	internal enum InvalidateChartFlags : uint
	{
		/// <summary>
		/// A plain redraw.
		/// </summary>
		NoFlags = 0,
		/// <summary>
		/// Axis data changed: draw data of the axis and of the items bound to it is rebuilt.
		/// </summary>
		Data = 128,
		/// <summary>
		/// Axis range or layout changed: all draw data of the view is rebuilt.
		/// </summary>
		Layout = 1024,
		/// <summary>
		/// An event handler asked to skip rendering for this change.
		/// </summary>
		CancelRendering = 32768,
		/// <summary>
		/// A 3D object's axis binding changed. No view tests this bit; the object rebuilds itself.
		/// </summary>
		InvalidateOwnership = 1u << 26,
		/// <summary>
		/// A 3D object's dimensions must be recalculated. No view tests this bit.
		/// </summary>
		RecalcDimensions = 1u << 27,
		/// <summary>
		/// A 3D object's logarithmic axis values must be recalculated. No view tests this bit.
		/// </summary>
		RecalcAxisLogarithmics = 1u << 28,
	}
}
