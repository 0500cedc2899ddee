// The change flags that PersistentSeriesRenderingIntensityLayer passes on (palette set: OwnerObjPropertyChanged;
// ChildPropertyChanged: PaletteChanged test, then OwnerObjPropertyChanged and DrawRenderingOperation added; title
// set: AxisTitleTextChanged).
namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	internal enum ChangeEventFlagV : uint
	{
		GeometryRenderInfo = 1,
		ViewXYLayout = 2,
		Style = 256,
		Title = 512,
	}
}
