// Written from the callers (PieSlice and MaterialPie3D property setters; declared in no part): the change flags a pie slice
// or the pie material hands to OnPropertyChanged. Values from the 016 twins of the same setters: ShowInLegendBox sends
// InvalidationFlags.Data3DDirty (16), every other setter InvalidateChart() with no flag (0). ViewPie3D tests none of them.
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
