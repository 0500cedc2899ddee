// BitmapFillLayout: the WinForms chart's public members take this type; the core's one is internal.
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Bitmap fill layout.
	/// </summary>
	[DescriptionAttribute("Bitmap fill layout.")]
	public enum BitmapFillLayout
	{
		/// <summary>
		/// Center the image.
		/// </summary>
		[DescriptionAttribute("Center the image.")]
		Center,
		/// <summary>
		/// Stretch to fit width and height.
		/// </summary>
		[DescriptionAttribute("Stretch to fit width and height.")]
		Stretch,
		/// <summary>
		/// Tile images.
		/// </summary>
		[DescriptionAttribute("Tile images.")]
		Tile,
		/// <summary>
		/// Fit image to fill area and keep original image aspect ratio.
		/// </summary>
		[DescriptionAttribute("Fit image to fill area and keep original image aspect ratio.")]
		Fit
	}
}
