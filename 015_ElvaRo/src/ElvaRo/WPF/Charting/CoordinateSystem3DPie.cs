// CoordinateSystem3DPie: joined from 018_ElvaRoWPFChartingMVVM/src/CoordinateSystem3DPie.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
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
