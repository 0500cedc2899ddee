// ChildPropertyChangedFlags: View3D.ScreenCoords's ExecPropertyChanged tests it; 0x200000 is the flag Camera3D sends on a rotation or zoom
// (Camera3D.UpdateFlagNotDescendant). Only the member that is tested.
using System;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// What a changed child asks of the 3D view (View3D.ExecPropertyChanged).
	/// </summary>
	[Flags]
	internal enum ChildPropertyChangedFlags : uint
	{
		None = 0,
		View3DRotationAndOrZoomChanged = 0x200000
	}
}
