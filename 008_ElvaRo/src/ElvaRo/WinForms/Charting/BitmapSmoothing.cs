using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Bitmap smoothing options
	/// </summary>
	[DescriptionAttribute("Bitmap smoothing options")]
	public enum BitmapSmoothing
	{
		/// <summary>
		/// No smoothing. Best performance.
		/// </summary>
		None,
		/// <summary>
		/// Point filter smoothing, bilinear.  Quad filtering.
		/// </summary>
		Point,
		/// <summary>
		/// Linear filter smoothing.  Quad filtering.
		/// </summary>
		Linear,
		/// <summary>
		/// Anisotropic filter smoothing.   Quad filtering.
		/// </summary>
		Anisotropic,
		/// <summary>
		/// Pyramidal quad filter smoothing.     Quad filtering.
		/// </summary>
		PyramidalQuad = 6,
		/// <summary>
		/// Gaussian quad filter smoothing.   Quad filtering.
		/// </summary>
		GaussianQuad = 7
	}
}
