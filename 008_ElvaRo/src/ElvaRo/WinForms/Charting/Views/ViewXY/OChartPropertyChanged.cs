// OChartPropertyChanged: the change-flag values that LegendBoxXY's property setters pass with their change notices;
// declared in no part. Written from those setters: each value is the one 016's copy of the same setter passes
// (016_ElvaRo/src/WPF/BindableCharting/Views/ViewXY/LegendBoxXY.cs: Categorization/CategoryFont InvalidateChart(16u),
// CategoryColor/IntensityScales/AlignmentInSegmentGap InvalidateChart(0), SegmentIndex InvalidateChart(1048576u)).
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
	internal enum OChartPropertyChanged : uint
	{
		IMMEDIATECHANGE = 0u,
		DELAYEDCHANGE = 16u,
		REPAINTOBJECTS = 1048576u,
	}
}
