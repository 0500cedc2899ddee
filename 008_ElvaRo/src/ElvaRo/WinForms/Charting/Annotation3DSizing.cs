using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Annotation3D sizing type.
	/// </summary>
	[DescriptionAttribute("Annotation3D sizing type.")]
	public enum Annotation3DSizing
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
