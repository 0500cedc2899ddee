using System.ComponentModel;
using System;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Axis value type.
	/// </summary>
	[DescriptionAttribute("Axis value type.")]
	public enum AxisValueType
	{
		/// <summary>
		/// Number values.
		/// </summary>
		[DescriptionAttribute("Number values.")]
		Number = 1,
		/// <summary>
		/// Time values.
		/// </summary>
		[DescriptionAttribute("Time values.")]
		Time = 2,
		/// <summary>
		/// DateTime values.
		/// </summary>
		[DescriptionAttribute("DateTime values.")]
		DateTime = 3,
		/// <summary>
		/// Map coordinates, degrees.
		/// </summary>
		[DescriptionAttribute("Map coordinates, degrees.")]
		MapCoordsDegrees = 4,
		/// <summary>
		/// Map coordinates, degrees, with N, E, S, W indication.
		/// </summary>
		[DescriptionAttribute("Map coordinates, degrees, with N, E, S, W indication.")]
		MapCoordsDegNESW = 5,
		/// <summary>
		/// Map coordinates, degrees, arc minutes and seconds, with N, E, S, W indication.
		/// </summary>
		[DescriptionAttribute("Map coordinates, degrees, arc minutes and seconds, with N, E, S, W indication.")]
		MapCoordsDegMinSecNESW = 6,
		/// <summary>
		/// Map coordinates, degrees, arc minutes and seconds, with N, E, S, W indication. Zero padding for minutes and seconds.
		/// </summary>
		[DescriptionAttribute("Map coordinates, degrees, arc minutes and seconds, with N, E, S, W indication. Zero padding for minutes and seconds.")]
		MapCoordsDegPadMinSecNESW = 7,
	}
}
