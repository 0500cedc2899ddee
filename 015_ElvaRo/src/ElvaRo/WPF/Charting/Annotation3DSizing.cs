// Annotation3DSizing: joined from 018_ElvaRoWPFChartingMVVM/src/Annotation3DSizing.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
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
