// Joined from 018_ElvaRoWPFChartingMVVM/src/CoordinateSystem3DPie.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
using System.ComponentModel;

namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// Coordinate system selector for 3DPie.
	/// </summary>
	[DescriptionAttribute("Coordinate system selector for 3DPie.")]
	public enum CoordinateSystem3DPie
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
		RelativeCoordinatesToTarget
	}
}
