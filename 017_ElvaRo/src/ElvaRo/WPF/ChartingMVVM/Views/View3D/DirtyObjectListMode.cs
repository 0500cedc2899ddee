// DirtyObjectListMode: joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/Views/ViewBase.States.cs (the enum only; 017 and 018
// hold none), in 017 View3DBase's namespace: the one mode View3DBase.CleanDirtyObjectList is called with (All).
namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
	internal enum DirtyObjectListMode
	{
		All = 0
	}
}
