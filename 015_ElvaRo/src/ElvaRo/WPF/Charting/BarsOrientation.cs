// BarsOrientation: joined from 018_ElvaRoWPFChartingMVVM/src/BarsOrientation.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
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
