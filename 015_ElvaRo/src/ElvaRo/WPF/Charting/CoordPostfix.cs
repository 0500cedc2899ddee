// CoordPostfix: ChartTools.ConvertMapCoordDMSToDegrees (public) takes it.
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// Coordinates for map, North, East, South, West
	/// </summary>
	public enum CoordPostfix
	{
		/// <summary>
		/// North.
		/// </summary>
		[DescriptionAttribute("North.")]
		N = 0,
		/// <summary>
		/// East.
		/// </summary>
		[DescriptionAttribute("East.")]
		E = 1,
		/// <summary>
		/// South.
		/// </summary>
		[DescriptionAttribute("South.")]
		S = 2,
		/// <summary>
		/// West.
		/// </summary>
		[DescriptionAttribute("West.")]
		W = 3
	}
}
