// CoordinateSystem: joined from 018_ElvaRoWPFChartingMVVM/src/CoordinateSystem.cs (015 and 023 hold no copy; their annotations use it).
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// Coordinate system selector.
	/// </summary>
	[DescriptionAttribute("Coordinate system selector.")]
	public enum CoordinateSystem
	{
		/// <summary>
		/// Use screen coordinates.
		/// </summary>
		[DescriptionAttribute("Use screen coordinates.")]
		ScreenCoordinates = 0,
		/// <summary>
		/// Use relative screen coordinates to target.
		/// </summary>
		[DescriptionAttribute("Use relative screen coordinates to target.")]
		RelativeCoordinatesToTarget,
		/// <summary>
		/// Use axis values.
		/// </summary>
		[DescriptionAttribute("Use axis values.")]
		AxisValues,
		RelativeCoordinates = RelativeCoordinatesToTarget, // alias for 009 MainWindow_ValuesAndEvents.cs:177
		Relative = RelativeCoordinatesToTarget, // alias for 021 ValueLabelLine.cs:60 (set with LocationRelativeOffset, the offset from the target)
		AbsoluteValues = AxisValues // alias for 025 PlotViewModel.cs:729 (annotation placed by its X/Y axes' values; 016 holds AxisCoordinate = AxisValues the same way)
	}
}
