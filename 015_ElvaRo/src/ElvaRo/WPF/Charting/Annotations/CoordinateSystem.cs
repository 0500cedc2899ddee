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
		RelativeCoordinates = RelativeCoordinatesToTarget, // alias
		Relative = RelativeCoordinatesToTarget, // alias: set with LocationRelativeOffset, the offset from the target
		AbsoluteValues = AxisValues // alias: annotation placed by its X/Y axes' values
	}
}
