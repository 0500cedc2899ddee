using System;

namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// What a changed child asks of the 3D view (View3D.ChildPropertyChanged): which draw data to
	/// free, whether annotations are reordered. SeriesBase3D sends 32 to free its data.
	/// </summary>
	[Flags]
	internal enum ChildPropertyChangedFlags : uint
	{
		None = 0,
		ShouldFreeIconData = 0x10,
		ShouldFreeSeriesDataList = 0x20,
		ShouldFreeSeriesDrawDataFull = 0x80,
		ShouldFreeSeriesDrawData = 0x800,
		ShouldChangeAnnotationOrder = 0x2000,
		View3DRotationAndOrZoomChanged = 0x200000
	}
}
