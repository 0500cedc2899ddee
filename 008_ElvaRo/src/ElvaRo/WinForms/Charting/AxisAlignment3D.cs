using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// 3D axis alignment.
	/// </summary>
	[DescriptionAttribute("3D axis alignment.")]
	public enum AxisAlignment3D
	{
		/// <summary>
		/// The axis is inside the 3D chart area.
		/// </summary>
		[DescriptionAttribute("The axis is inside the 3D chart area.")]
		Inside,
		/// <summary>
		/// The axis is outside the 3D chart area.
		/// </summary>
		[DescriptionAttribute("The axis is outside the 3D chart area.")]
		Outside,
		/// <summary>
		/// The axis is half inside and half outside the 3D chart area.
		/// </summary>
		[DescriptionAttribute("The axis is half inside and half outside the 3D chart area.")]
		AtCorner
	}
}
