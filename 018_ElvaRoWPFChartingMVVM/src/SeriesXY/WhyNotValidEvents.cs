// WhyNotValidEvents: the change reasons that IntensityGridSeries' setters pass (cast to the change flags) with their
// change notices. The values are the bits that ViewXY.ChildPropertyChanged (Views/ViewXY/ViewXY.ChartNodeInternals.cs) tests: 32 rebuilds
// the series' draw data, 8 takes new values (auto Y fit); Refresh is a plain redraw (0).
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
