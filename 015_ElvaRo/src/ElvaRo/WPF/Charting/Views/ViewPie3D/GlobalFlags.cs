// The change flags a pie slice or the pie material hands to OnPropertyChanged (PieSlice and MaterialPie3D property
// setters): ShowInLegendBox sends InvalidationFlags.Data3DDirty (16), every other setter no flag (0). ViewPie3D
// tests none of them.
namespace ElvaRo.WPF.Charting.Views.ViewPie3D
{
	internal enum GlobalFlags : uint
	{
		DataReset = 0,
		ViewUpdate = 0,
		ViewReset = 0,
		LegendBoxUpdate = 16
	}
}
