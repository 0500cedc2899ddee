// Joined from 016_ElvaRo/src/WPF/BindableCharting/Alignment.cs (this flavour holds no public copy; the core's is internal), adapted to ElvaRo.WPF.Charting.
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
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
