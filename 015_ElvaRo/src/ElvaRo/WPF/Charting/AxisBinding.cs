// AxisBinding: joined from 018_ElvaRoWPFChartingMVVM/src/AxisBinding.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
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
