// BarDrawItemType3D: joined from 018_ElvaRoWPFChartingMVVM/src/BarDrawItemType3D.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// Bar draw item type for 3D bar draw data.
	/// </summary>
	[DescriptionAttribute("Bar draw item type for 3D bar draw data.")]
	public enum BarDrawItemType3D
	{
		/// <summary>
		/// Draw item is title.
		/// </summary>
		[DescriptionAttribute("Draw item is title.")]
		Title,
		/// <summary>
		/// Draw item is value text.
		/// </summary>
		[DescriptionAttribute("Draw item is value text.")]
		Value,
		/// <summary>
		/// Draw item is bar.
		/// </summary>
		[DescriptionAttribute("Draw item is bar.")]
		Bar	
	}
}
