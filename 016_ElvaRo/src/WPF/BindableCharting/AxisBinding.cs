// Joined from 018_ElvaRoWPFChartingMVVM/src/AxisBinding.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
using System.ComponentModel;

namespace ElvaRo.WPF.BindableCharting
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
