// ContourLineType3D: the WinForms chart's public members take this type; the core's one is internal.
using System.ComponentModel;
using System;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// The contour line type for Surface series, 3D.
	/// </summary>
	[DescriptionAttribute("The contour line type for Surface series, 3D.")]
	public enum ContourLineType3D
	{
		/// <summary>
		/// No contour line.
		/// </summary>
		[DescriptionAttribute("No contour line.")]
		None = 0,
		/// <summary>
		/// Performance optimized thin vertical zones based on Y-field (height). All lines use same color.
		/// </summary>
		[DescriptionAttribute("Performance optimized thin vertical zones based on Y-field (height). All lines use same color.")]
		FastColorZones,
		/// <summary>
		/// Performance optimized thin zone at palette step edge based on Y-field (height in the 3D Surface series data point), various colors set by the palette.
		/// </summary>
		[DescriptionAttribute("Performance optimized thin zone at palette step edge based on Y-field (height in the 3D Surface series data point), various colors set by the palette.")]
		FastPalettedZones,
		/// <summary>
		/// The contour lines is calculated based on Y-field (height in the 3D Surface series data point). Single color.
		/// </summary>
		[DescriptionAttribute("The contour lines is calculated based on Y-field (height in the 3D Surface series data point). Single color.")]
		ColorLineByY,
		/// <summary>
		/// The contour lines are calculated based on Y-field (height in the 3D Surface series data point). Various colors set by the palette.
		/// </summary>
		[DescriptionAttribute("The contour lines are calculated based on Y-field (height in the 3D Surface series data point). Various colors set by the palette.")]
		PalettedLineByY,
		/// <summary>
		/// The contour lines are calculated based on Value-field (in the 3D Surface series data point). Single color.
		/// </summary>
		[DescriptionAttribute("The contour lines are calculated based on Value-field (in the 3D Surface series data point). Single color.")]
		ColorLineByValue,
		/// <summary>
		/// The contour lines are calculated based on Value-field (in the 3D Surface series data point). Various colors set by the palette.
		/// </summary>
		[DescriptionAttribute("The contour lines are calculated based on Value-field (in the 3D Surface series data point). Various colors set by the palette.")]
		PalettedLineByValue
	}
}
