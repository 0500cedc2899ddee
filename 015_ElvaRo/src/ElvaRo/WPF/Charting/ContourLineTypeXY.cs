// The public contour line type of intensity series (IntensitySeriesBase.ContourLineType). Same members and values as
// the internal ElvaRo.RenderingDefinitions.ContourLineTypeXY that the series stores.
using System;
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// The contour line type for Intensity/Color map series, 2D.
	/// </summary>
	[DescriptionAttribute("The contour line type for Intensity/Color map series, 2D.")]
	public enum ContourLineTypeXY
	{
		/// <summary>
		/// No contour line.
		/// </summary>
		[DescriptionAttribute("No contour line.")]
		None = 0,
		/// <summary>
		/// Performance optimized thin vertical zones based on intensityValue (height). All lines use same color.
		/// </summary>
		[DescriptionAttribute("Performance optimized thin vertical zones based on intensityValue (height). All lines use same color.")]
		FastColorZones,
		/// <summary>
		/// Performance optimized thin zone at palette step edge based on intensityValue (height), various colors set by the palette.
		/// </summary>
		[DescriptionAttribute("Performance optimized thin zone at palette step edge based on intensityValue (height), various colors set by the palette.")]
		FastPalettedZones,
		/// <summary>
		/// The contour lines are made with actual lines. Single color.
		/// </summary>
		[DescriptionAttribute("The contour lines are made with actual lines. Single color.")]
		ColorLine,
		/// <summary>
		/// The contour lines are made with actual lines. Various colors set by the palette.
		/// </summary>
		[DescriptionAttribute("The contour lines are made with actual lines. Various colors set by the palette.")]
		PalettedLine
	}
}
