using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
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
		AxisValues
	}
}
