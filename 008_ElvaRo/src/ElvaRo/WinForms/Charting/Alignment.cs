// Alignment: the WinForms chart's public members take this type; the core's one is internal.
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// General alignment.
	/// </summary>
	[DescriptionAttribute("General alignment.")]
	public enum Alignment
	{
		/// <summary>
		/// Near.
		/// </summary>
		[DescriptionAttribute("Near.")]
		Near = 1,
		/// <summary>
		/// Center.
		/// </summary>
		[DescriptionAttribute("Center.")]
		Center = 2,
		/// <summary>
		/// Far.
		/// </summary>
		[DescriptionAttribute("Far.")]
		Far = 3,
	}
}
