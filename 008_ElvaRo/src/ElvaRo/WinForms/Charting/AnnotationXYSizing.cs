using System.ComponentModel;
using System.Linq;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// AnnotationXY sizing type.
	/// </summary>
	[DescriptionAttribute("AnnotationXY sizing type.")]
	public enum AnnotationXYSizing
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
		ScreenCoordinates,
		/// <summary>
		/// Manual size from axis boundaries values.
		/// </summary>
		[DescriptionAttribute("Manual size from axis boundaries values.")]
		AxisValuesBoundaries
	}
}
