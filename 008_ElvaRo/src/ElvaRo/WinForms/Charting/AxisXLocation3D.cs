using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// 3D X-axis location.
	/// </summary>
	[DescriptionAttribute("3D X-axis location.")]
	public enum AxisXLocation3D
	{
		/// <summary>
		/// Axis is shown in bottom front.
		/// </summary>
		[DescriptionAttribute("Axis is shown in bottom front.")]
		BottomFront = 0,
		/// <summary>
		/// Axis is shown in bottom back.
		/// </summary>
		[DescriptionAttribute("Axis is shown in bottom back.")]
		BottomBack,
		/// <summary>
		/// Axis is shown in top front.
		/// </summary>
		[DescriptionAttribute("Axis is shown in top front.")]
		TopFront,
		/// <summary>
		/// Axis is shown in top back.
		/// </summary>
		[DescriptionAttribute("Axis is shown in top back.")]
		TopBack
	}
}
