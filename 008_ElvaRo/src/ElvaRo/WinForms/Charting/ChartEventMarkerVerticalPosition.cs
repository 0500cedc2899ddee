using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Chart event marker vertical position.
	/// </summary>
	[DescriptionAttribute("Chart event marker vertical position.")]
	public enum ChartEventMarkerVerticalPosition
	{
		/// <summary>
		/// Top.
		/// </summary>
		[DescriptionAttribute("Top.")]
		Top,
		/// <summary>
		/// Graph top.
		/// </summary>
		[DescriptionAttribute("Graph top.")]
		GraphTop,
		/// <summary>
		/// Graph center.
		/// </summary>
		[DescriptionAttribute("Graph center.")]
		GraphCenter,
		/// <summary>
		/// Graph bottom.
		/// </summary>
		[DescriptionAttribute("Graph bottom.")]
		GraphBottom,
		/// <summary>
		/// Bottom.
		/// </summary>
		[DescriptionAttribute("Bottom.")]
		Bottom,
		BottomOfGraph = GraphBottom,
		TopOfGraph = GraphTop
	}
}
