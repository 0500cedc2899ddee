// BorderType: the WinForms chart's public members take this type; the core's one is internal.
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Border type.
	/// </summary>
	[DescriptionAttribute("Border type.")]
	public enum BorderType
	{
		/// <summary>
		/// No border.
		/// </summary>
        [DescriptionAttribute("No border.")]
		None = 0,
		/// <summary>
		/// Border is inside the object.
		/// </summary>
		[DescriptionAttribute("Border is inside the object.")]
		Inner = 1,
		/// <summary>
		/// Border is outside the object.
		/// </summary>
		[DescriptionAttribute("Border is outside the object.")]
		Outer = 2,
	}
}
