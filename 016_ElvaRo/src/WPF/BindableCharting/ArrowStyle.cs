using System.ComponentModel;

namespace ElvaRo.WPF.BindableCharting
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
