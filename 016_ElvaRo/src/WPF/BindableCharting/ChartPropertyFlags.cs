using System;

namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// Change flags that a chart node passes with InvalidateChart and ChildPropertyChanged.
	/// The bits are ones that ViewXY.ChildPropertyChanged gives no other meaning.
	/// </summary>
	[Flags]
	internal enum ChartPropertyFlags : uint
	{
		/// <summary>
		/// A plain change.
		/// </summary>
		NoFlags = 0,
		/// <summary>
		/// A property of the owner object changed.
		/// </summary>
		OwnerObjPropertyChanged = 1,
		/// <summary>
		/// The change needs the chart drawn again.
		/// </summary>
		DrawRenderingOperation = 2,
		/// <summary>
		/// The palette changed: its sorted, scaled steps are rebuilt.
		/// </summary>
		PaletteChanged = 256,
		/// <summary>
		/// The axis title text changed.
		/// </summary>
		AxisTitleTextChanged = 512
	}
}
