// OChartPropertyChanged: the change-flag values that LegendBoxXY's property setters pass with their change notices:
// Categorization/CategoryFont 16u, CategoryColor/IntensityScales/AlignmentInSegmentGap 0, SegmentIndex 1048576u.
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
	internal enum OChartPropertyChanged : uint
	{
		IMMEDIATECHANGE = 0u,
		DELAYEDCHANGE = 16u,
		REPAINTOBJECTS = 1048576u,
	}
}
