using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Bars orientation.
	/// </summary>
	[DescriptionAttribute("Bars orientation.")]
	public enum BarsOrientation
	{
		/// <summary>
		/// Horizontal bars.
		/// </summary>
		Horizontal,
		/// <summary>
		/// Vertical bars.
		/// </summary>
		Vertical
	}
}
