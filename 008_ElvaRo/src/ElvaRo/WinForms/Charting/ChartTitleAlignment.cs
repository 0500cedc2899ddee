using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Chart title align.
	/// </summary>
	[DescriptionAttribute("Chart title align.")]
	public enum ChartTitleAlignment
	{
		/// <summary>
		/// Align top-left.
		/// </summary>
		[DescriptionAttribute("Align top-left.")]
		TopLeft,
		/// <summary>
		/// Align to top-left margin.
		/// </summary>
		[DescriptionAttribute("Align to top-left margin.")]
		TopLeftMargin,
		/// <summary>
		/// Align top center.
		/// </summary>
		 [DescriptionAttribute("Align top center.")]
		TopCenter,
		/// <summary>
		/// Align to right margin.
		/// </summary>
		[DescriptionAttribute("Align to right margin.")]
		TopRightMargin,
		/// <summary>
		/// Align to top-right.
		/// </summary>
		[DescriptionAttribute("Align to top-right.")]
		TopRight,
		/// <summary>
		/// Align left center.
		/// </summary>
	    [DescriptionAttribute("Align left center.")]
		LeftCenter,
		/// <summary>
		/// Align right center.
		/// </summary>
		[DescriptionAttribute("Align right center.")]
		RightCenter,
		/// <summary>
		/// Align bottom-left.
		/// </summary>
		[DescriptionAttribute("Align bottom-left.")]
		BottomLeft,
		/// <summary>
		/// Align bottom-left margin.
		/// </summary>
		[DescriptionAttribute("Align bottom-left margin.")]
		BottomLeftMargin,
		/// <summary>
		/// Align bottom center.
		/// </summary>
		[DescriptionAttribute("Align bottom center.")]
		BottomCenter,
		/// <summary>
		/// Align bottom-right margin.
		/// </summary>
		[DescriptionAttribute("Align bottom-right margin.")]
		BottomRightMargin,
		/// <summary>
		/// Align bottom-right.
		/// </summary>
		[DescriptionAttribute("Align bottom-right.")]
		BottomRight,
	}
}
