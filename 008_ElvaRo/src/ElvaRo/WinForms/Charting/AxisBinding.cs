using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Axis binding.
	/// </summary>
	[DescriptionAttribute("Axis binding.")]
	public enum AxisBinding
	{
		/// <summary>
		/// Bound to X-axis.
		/// </summary>
		[DescriptionAttribute("Bound to X-axis.")]
		XAxis = 0,
		/// <summary>
		/// Bound to Y-axis.
		/// </summary>
		[DescriptionAttribute("Bound to Y-axis.")]
		YAxis = 1
	}
}
