// ArrowStyle: the WinForms chart's public members take this type; the core's one is internal.
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Arrow style.
	/// </summary>
	[DescriptionAttribute("Arrow style.")]
	public enum ArrowStyle
	{
		/// <summary>
		/// No arrow.
		/// </summary>
		[DescriptionAttribute("No arrow.")]
		None,
		/// <summary>
		/// Square.
		/// </summary>
		[DescriptionAttribute("Square.")]
		Square,
		/// <summary>
		/// Arrow.
		/// </summary>
		[DescriptionAttribute("Arrow.")]
		Arrow,
		/// <summary>
		/// Circle.
		/// </summary>
		[DescriptionAttribute("Circle.")]
		Circle,
		/// <summary>
		/// Caliper.
		/// </summary>
		[DescriptionAttribute("Caliper.")]
		Caliper,
		NoArrow = None
	}
}
