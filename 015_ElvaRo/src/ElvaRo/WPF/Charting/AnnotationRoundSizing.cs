// AnnotationRoundSizing: joined from 018_ElvaRoWPFChartingMVVM/src/AnnotationRoundSizing.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// AnnotationPolar sizing type.
	/// </summary>
	[DescriptionAttribute("AnnotationPolar sizing type.")]
	public enum AnnotationRoundSizing
	{
		/// <summary>
		/// Automatic size by text content.
		/// </summary>
		[DescriptionAttribute("Automatic size by text content.")]
		Automatic,
		/// <summary>
		/// Manual size in screen coordinates.
		/// </summary>
		[DescriptionAttribute("Manual size in screen coordinates.")]
		ScreenCoordinates
	}
}
