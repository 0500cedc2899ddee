// Joined from 016_ElvaRo/src/WPF/BindableCharting/ChildPropertyChangedFlags.cs (declared in no 008 piece): View3D.3's
// ExecPropertyChanged tests it as 016 View3D.4 ChildPropertyChanged does; 0x200000 is the flag Camera3D sends on a rotation
// or zoom (Camera3D.UpdateFlagNotDescendant). Only the member that 008 tests; namespace ElvaRo.WPF.BindableCharting ->
// ElvaRo.WinForms.Charting.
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
