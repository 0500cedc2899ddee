using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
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
