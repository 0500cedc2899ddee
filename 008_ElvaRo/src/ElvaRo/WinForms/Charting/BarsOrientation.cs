// BarsOrientation: joined from 018_ElvaRoWPFChartingMVVM/src/BarsOrientation.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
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
