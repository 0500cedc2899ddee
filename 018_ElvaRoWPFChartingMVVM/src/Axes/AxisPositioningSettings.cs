// AxisPositioningSettings: AxisY's CapturePlacement/ApplyPlacement store its six values (the struct is also named tastb).
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM;

namespace ElvaRo.WPF.ChartingMVVM.Axes
{
	// Multipurpose structure for storing position specific settings for axes.
	internal struct AxisPositioningSettings
	{
		public YAxisTitleAlignmentHorizontal TitleHAlign;
		public YAxisTitleAlignmentHorizontal UnitsHAlign;
		public AlignmentHorizontal AxisHAlign;
		public Alignment MajorTickAlign;
		public Alignment MinorTickAlign;
		/// <summary>
		/// A struct, so copies are independent. Changing a copy's position leaves the original's
		/// unchanged.
		/// </summary>
		public double position;
	}
}
