using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Clipping at the center of the graph.
	/// </summary>
	[DescriptionAttribute("Clipping at the center of the graph.")]
	public enum CenterClipping
	{
		/// <summary>
		/// No clipping, data values can move over the center to the opposite side of the chart.
		/// </summary>
		[DescriptionAttribute("No clipping, data values can move over the center to the opposite side of the chart.")]
		None = 0,
		/// <summary>
		/// Data values are clipped if their amplitude value passes the center of the chart.
		/// </summary>
		[DescriptionAttribute("Data values are clipped if their amplitude value passes the center of the chart.")]
		Center = 1,
		/// <summary>
		/// Data values are clipped at the edge of the InnerCircle, which is at the innermost Amplitude value of the corresponding axis. This value is either the minimum or the maximum AmplitudeAxis value depending on the axis being reversed.
		/// </summary>
		[DescriptionAttribute("Data values are clipped at the edge of the InnerCircle, which is at the innermost Amplitude value of the corresponding axis. This value is either the minimum or the maximum AmplitudeAxis value depending on the axis being reversed.")]
		InnerCircle = 2
	}
}
