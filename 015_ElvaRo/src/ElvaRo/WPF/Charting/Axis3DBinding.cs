// Axis3DBinding: joined from 018_ElvaRoWPFChartingMVVM/src/Axis3DBinding.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// 3D axis binding.
	/// </summary>
	[DescriptionAttribute("3D series axis binding.")]
	public enum Axis3DBinding
	{
		/// <summary>
		/// Bind to primary axis.
		/// </summary>
		[DescriptionAttribute("Bind to primary axis.")]
		Primary = 0,
		/// <summary>
		/// Bind to secondary axis.
		/// </summary>
		[DescriptionAttribute("Bind to secondary axis.")]
		Secondary = 1
	}
}
