using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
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
