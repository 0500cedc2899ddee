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
