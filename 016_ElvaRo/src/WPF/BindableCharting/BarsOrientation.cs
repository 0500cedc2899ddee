// Joined from 018_ElvaRoWPFChartingMVVM/src/BarsOrientation.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
using System.ComponentModel;

namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// Bars orientation.
	/// </summary>
	[DescriptionAttribute("Bars orientation.")]
	public enum BarsOrientation
	{
		/// <summary>
		/// Horizontal bars.
		/// </summary>
		Horizontal,
		/// <summary>
		/// Vertical bars.
		/// </summary>
		Vertical
	}
}
