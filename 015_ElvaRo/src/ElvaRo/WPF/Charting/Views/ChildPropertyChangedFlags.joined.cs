// Joined from 016_ElvaRo/src/WPF/BindableCharting/ChildPropertyChangedFlags.cs (declared in no 015/023 file; View3D.3 OnPropertyChanged
// tests it = 016 View3D.4 ChildPropertyChanged, line for line). The member names are the ones 015's View3D.3 tests, each paired with the
// 016 member tested at the same place: DrawingStructureChanged = ShouldFreeSeriesDrawData, View3DCameraMovedAutoInCertainBehaviour =
// ShouldFreeSeriesDrawDataFull, InvalidateGraphicsOnPropertyChange = ShouldFreeSeriesDataList, Annotation_TextOrPointChanged =
// ShouldChangeAnnotationOrder, LegendRefreshChildren = ShouldFreeIconData; View3DRotationAndOrZoomChanged = 0x200000 is also the value
// Camera3D sends (Camera3D.ApplicationDataChanged). Namespace ElvaRo.WPF.BindableCharting -> ElvaRo.WPF.Charting.
using System;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// What a changed child asks of the 3D view (View3D.OnPropertyChanged): which draw data to
	/// free, whether annotations are reordered.
	/// </summary>
	[Flags]
	internal enum ChildPropertyChangedFlags : uint
	{
		None = 0,
		LegendRefreshChildren = 0x10,
		InvalidateGraphicsOnPropertyChange = 0x20,
		View3DCameraMovedAutoInCertainBehaviour = 0x80,
		DrawingStructureChanged = 0x800,
		Annotation_TextOrPointChanged = 0x2000,
		View3DRotationAndOrZoomChanged = 0x200000
	}
}
