using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// 3D Pie title alignment.
	/// </summary>
	[DescriptionAttribute("3D Pie title alignment.")]
	public enum AlignmentPie3DTitle
	{
		/// <summary>
		/// Align to center of the Pie.
		/// </summary>
		[DescriptionAttribute("Center.")]
		Center = 0,
		/// <summary>
		/// Align to outside the pie.
		/// </summary>
		[DescriptionAttribute("Outside.")]
		Outside
	}
}
