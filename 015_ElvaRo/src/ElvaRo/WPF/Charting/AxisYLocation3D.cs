// AxisYLocation3D: joined from 018_ElvaRoWPFChartingMVVM/src/AxisYLocation3D.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// 3D Y-axis location.
	/// </summary>
	[DescriptionAttribute("3D Y-axis location.")]
	public enum AxisYLocation3D
	{
		/// <summary>
		/// Axis is shown in front left.
		/// </summary>
		[DescriptionAttribute("Axis is shown in front left.")]
		FrontLeft = 0,
		/// <summary>
		/// Axis is shown in front right.
		/// </summary>
		[DescriptionAttribute("Axis is shown in front right.")]
		FrontRight,
		/// <summary>
		/// Axis is shown in back left.
		/// </summary>
		[DescriptionAttribute("Axis is shown in back left.")]
		BackLeft,
		/// <summary>
		/// Axis is shown in back right.
		/// </summary>
		[DescriptionAttribute("Axis is shown in back right.")]
		BackRight
	}
}
