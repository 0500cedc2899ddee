// Written from its caller (018 PersistentSeriesRenderingIntensityLayer, first commit; declared in no part): the change
// flags the intensity layer passes on. Values are those of 016 ChartPropertyFlags at the same statements of 016's
// PersistentSeriesRenderingIntensityLayer (palette set: OwnerObjPropertyChanged; ChildPropertyChanged: PaletteChanged test,
// then OwnerObjPropertyChanged and DrawRenderingOperation added; title set: AxisTitleTextChanged).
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
