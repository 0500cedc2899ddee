// AxisPositioningSettings: AxisY stores and restores its placement with it.
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting;

namespace ElvaRo.WPF.Charting.Axes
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
