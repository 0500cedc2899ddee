// ArrowStyle: the public arrow style of the annotations' API (the core's
// ElvaRo.RenderingDefinitions.ArrowStyle is internal; same members and values).
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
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
		Caliper
	}
}
