// AnnotationTargetCoordinates: joined from 018_ElvaRoWPFChartingMVVM/src/AnnotationTargetCoordinates.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Annotation target coordinate system.
	/// </summary>
	public enum AnnotationTargetCoordinates
	{
		/// <summary>
		/// Use screen coordinates.
		/// </summary>
		[DescriptionAttribute("Use screen coordinates.")]
		ScreenCoordinates,
		/// <summary>
		/// Use axis values.
		/// </summary>
		[DescriptionAttribute("Use axis values.")]
		AxisValues
	}
}
