using System.ComponentModel;

namespace ElvaRo.WPF.BindableCharting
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
		AxisValues,
		/// <summary> Another name the annotation code compares against (same value). </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		Screen = ScreenCoordinates
	}
}
