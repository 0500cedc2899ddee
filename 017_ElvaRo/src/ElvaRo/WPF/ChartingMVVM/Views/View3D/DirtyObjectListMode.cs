// DirtyObjectListMode: the one mode View3DBase.CleanDirtyObjectList is called with (All).
namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
	internal enum DirtyObjectListMode
	{
		All = 0
	}
}
