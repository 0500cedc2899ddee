using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Vertical alignment.
	/// </summary>
	[DescriptionAttribute("Vertical alignment.")]
	public enum AlignmentVertical
	{
		/// <summary>
		/// Align top.
		/// </summary>
		[DescriptionAttribute("Align top.")]
		Top = 3,
		/// <summary>
		/// Align center.
		/// </summary>
		[DescriptionAttribute("Align center.")]
		Center = 2,
		/// <summary>
		/// Align bottom.
		/// </summary>

		[DescriptionAttribute("Align bottom.")]
		Bottom = 1,
	}
}
