// ChildPropertyChangedFlags: View3D.ScreenCoords OnPropertyChanged tests it. View3DRotationAndOrZoomChanged = 0x200000 is
// also the value Camera3D sends (Camera3D.ApplicationDataChanged).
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
