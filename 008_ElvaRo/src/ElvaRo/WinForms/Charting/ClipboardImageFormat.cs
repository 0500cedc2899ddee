using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Clipboard image format.
	/// </summary>
	[DescriptionAttribute("Clipboard image format.")]
	public enum ClipboardImageFormat
	{
		/// <summary>
		/// Windows bitmap, raster format.
		/// </summary>
		[DescriptionAttribute("Windows bitmap, raster format.")]
		Bmp = 0,
		/// <summary>
		/// Portable network graphics, raster format.
		/// </summary>
		[DescriptionAttribute("Portable network graphics, raster format.")]
		Png = 1,
		/// <summary>
		/// JPG, JPEG, raster format.
		/// </summary>
		[DescriptionAttribute("JPG, JPEG, raster format.")]
		Jpg = 2,
		/// <summary>
		/// Tagged image format file, raster format.
		/// </summary>
		[DescriptionAttribute("Tagged image format file, raster format.")]
		Tif = 3,
		/// <summary>
		/// Graphic interchange format, raster format.
		/// </summary>
		[DescriptionAttribute("Graphic interchange format, raster format.")]
		Gif = 4,
		/// <summary>
		/// Enhanced metafile, vector format.
		/// </summary>
		[DescriptionAttribute("Enhanced metafile, vector format.")]
		Emf = 5
	}
}
