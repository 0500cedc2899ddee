using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Horizontal alignment.
	/// </summary>
	[DescriptionAttribute("Horizontal alignment.")]
	public enum AlignmentHorizontal
	{
		/// <summary>
		/// Align left.
		/// </summary>
		[DescriptionAttribute("Align left.")]
		Left = 1,
		/// <summary>
		/// Align center.
		/// </summary>
		[DescriptionAttribute("Align center.")]
		Center = 2,
		/// <summary>
		/// Align right.
		/// </summary>
		[DescriptionAttribute("Align right.")]
		Right = 3,
		Center_TextCenter = Center
	}
}
