// Joined from 018_ElvaRoWPFChartingMVVM/src/CoordPostfix.cs (008 WinForms CoordPostfix.cs holds the same enum), namespace ElvaRo.WPF.Charting:
// ChartTools.ConvertMapCoordDMSToDegrees (public) takes it; no 015/023 file declares it.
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
