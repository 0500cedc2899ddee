// WhyNotValidEvents: the change reasons that IntensityGridSeries' setters pass (cast to the change flags) with their
// change notices; declared in no part of this flavour. Joined from the WinForms chart's copy
// (008_ElvaRo/src/ElvaRo/WinForms/Charting/SeriesXY/WhyNotValidEvents.cs, written there from the same callers), namespace
// changed. The values are the bits that ViewXY.ChildPropertyChanged (Views/ViewXY/ViewXY.9.cs) tests: 32 rebuilds the
// series' draw data, 8 takes new values (auto Y fit); Refresh is a plain redraw (0), as 016's copy of the same setters
// passes InvalidateChart(32) after a range change with data and InvalidateChart(0) otherwise.
namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
	[System.Flags]
	internal enum WhyNotValidEvents : uint
	{
		Refresh = 0u,
		ValuesChanged = 8u,
		MustReconstruct = 32u,
	}
}
