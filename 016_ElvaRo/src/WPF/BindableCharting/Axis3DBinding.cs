// Joined from 018_ElvaRoWPFChartingMVVM/src/Axis3DBinding.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
using System.ComponentModel;

namespace ElvaRo.WPF.BindableCharting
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
