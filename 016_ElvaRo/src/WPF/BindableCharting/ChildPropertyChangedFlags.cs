using System;

namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// What a changed child asks of the 3D view (View3D.ChildPropertyChanged): which draw data to
	/// free, whether annotations are reordered. The bits lie above the ones the XY and Smith views
	/// and the titles give meaning to, so one flags value can travel up any owner chain.
	/// </summary>
	[Flags]
	internal enum ChildPropertyChangedFlags : uint
	{
		None = 0,
		ShouldFreeSeriesDrawData = 1u << 20,
		ShouldFreeSeriesDrawDataFull = 1u << 21,
		ShouldFreeSeriesDataList = 1u << 22,
		ShouldChangeAnnotationOrder = 1u << 23,
		ShouldFreeIconData = 1u << 24,
		View3DRotationAndOrZoomChanged = 1u << 25
	}
}
