// WhyNotValidEvents: the change reasons that IntensityGridSeries' setters pass (cast to the change flags) with their change
// notices. The values are the bits of the same names that ViewXY's change handler tests (Views/ViewXY/ChangeNotifyParam.cs:
// DRAWDATA 32 rebuilds the series' draw data, VALUES 8 takes new values); Refresh is a plain redraw (0): the setters pass
// 32 after a range change with data and 0 otherwise.
namespace ElvaRo.WinForms.Charting.SeriesXY
{
	[System.Flags]
	internal enum WhyNotValidEvents : uint
	{
		Refresh = 0u,
		ValuesChanged = 8u,
		MustReconstruct = 32u,
	}
}
