using System;

namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>
	/// Change flags that chart nodes pass to InvalidateChart. Data and Layout carry the bits that the
	/// round views' ChildPropertyChanged tests; Default is the plain redraw of the parameterless
	/// InvalidateChart().
	/// </summary>
	[Flags]
	internal enum InvalidateChartFlags : uint
	{
		/// <summary>
		/// A plain redraw.
		/// </summary>
		NoFlags = 0,
		/// <summary>
		/// The flags of InvalidateChart() with no arguments: a plain redraw.
		/// </summary>
		Default = NoFlags,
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
		/// A 3D object's axis binding changed (Rectangle3D's handlers pass it).
		/// </summary>
		InvalidateOwnership = 1u << 26,
		/// <summary>
		/// A 3D object's dimensions must be recalculated.
		/// </summary>
		RecalcDimensions = 1u << 27,
		/// <summary>
		/// A 3D object's logarithmic axis values must be recalculated.
		/// </summary>
		RecalcAxisLogarithmics = 1u << 28,
	}
}
