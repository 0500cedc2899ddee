using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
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
