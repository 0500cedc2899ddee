using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// 3D axis title alignment.
	/// </summary>
	[DescriptionAttribute("3D axis title alignment.")]
	public enum AxisTitleAlignment3D
	{
		/// <summary>
		/// The axis title is inside the 3D chart area, centered.
		/// </summary>
		[DescriptionAttribute("The axis title is inside the 3D chart area, centered.")]
		InsideCenter = 0,
		/// <summary>
		/// The axis title is inside the 3D chart area, in the beginning of axis.
		/// </summary>
		[DescriptionAttribute("The axis title is inside the 3D chart area, in the beginning of axis.")]
		InsideBeginning,
		/// <summary>
		/// The axis title is inside the 3D chart area, in the end of axis.
		/// </summary>
		[DescriptionAttribute("The axis title is inside the 3D chart area, in the end of axis.")]
		InsideEnd,
		/// <summary>
		/// The axis title is outside the 3D chart area, centered.
		/// </summary>
		[DescriptionAttribute("The axis title is outside the 3D chart area, centered.")]
		OutsideCenter,
		/// <summary>
		/// The axis title is outside the 3D chart area, in the beginning of axis.
		/// </summary>
		[DescriptionAttribute("The axis title is outside the 3D chart area, in the beginning of axis.")]
		OutsideBeginning,
		/// <summary>
		/// The axis title is outside the 3D chart area, in the end of axis.
		/// </summary>
		[DescriptionAttribute("The axis title is outside the 3D chart area, in the end of axis.")]
		OutsideEnd
	}
}
