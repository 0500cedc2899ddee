using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Active view.
	/// </summary>
	[DescriptionAttribute("Active view.")]
	public enum ActiveView
	{
		/// <summary>
		/// XY chart view.
		/// </summary>
		[DescriptionAttribute("XY chart view.")]
		ViewXY,
		/// <summary>
		/// 3D chart view.
		/// </summary>
		[DescriptionAttribute("3D chart view.")]
		View3D,
		/// <summary>
		/// Polar chart view.
		/// </summary>
		[DescriptionAttribute("Polar chart view.")]
		ViewPolar,
		/// <summary>
		/// Smith chart view.
		/// </summary>
		[DescriptionAttribute("Smith chart view.")]
		ViewSmith,
		/// <summary>
		/// 3D pie chart view.
		/// </summary>
		[DescriptionAttribute("3D pie chart view.")]
		ViewPie3D,
		/// <summary>
		/// Same as ViewXY (the chart's draw and licence passes test View2D beside m_viewXY).
		/// </summary>
		View2D = ViewXY
	}
}
