using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// 3D axis binding.
	/// </summary>
	[DescriptionAttribute("3D series axis binding.")]
	public enum Axis3DBinding
	{
		/// <summary>
		/// Bind to primary axis.
		/// </summary>
		[DescriptionAttribute("Bind to primary axis.")]
		Primary = 0,
		/// <summary>
		/// Bind to secondary axis.
		/// </summary>
		[DescriptionAttribute("Bind to secondary axis.")]
		Secondary = 1
	}
}
