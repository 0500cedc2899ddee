using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// 3D Z-axis location.
	/// </summary>
	[DescriptionAttribute("3D Z-axis location.")]
	public enum AxisZLocation3D
	{
		/// <summary>
		/// Axis is shown in bottom left.
		/// </summary>
		[DescriptionAttribute("Axis is shown in bottom left.")]
		BottomLeft = 0,
		/// <summary>
		/// Axis is shown in bottom right.
		/// </summary>
		[DescriptionAttribute("Axis is shown in bottom right.")]
		BottomRight,
		/// <summary>
		/// Axis is shown in top left.
		/// </summary>
		[DescriptionAttribute("Axis is shown in top left.")]
		TopLeft,
		/// <summary>
		/// Axis is shown in top right.
		/// </summary>
		[DescriptionAttribute("Axis is shown in top right.")]
		TopRight
	}
}
