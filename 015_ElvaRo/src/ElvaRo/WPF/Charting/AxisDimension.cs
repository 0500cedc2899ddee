// AxisDimension: joined from 018_ElvaRoWPFChartingMVVM/src/AxisDimension.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// Axis dimension. X is 0 and Y is 1, same as AxisDimension3D.
	/// </summary>
	public enum AxisDimension
	{
		/// <summary>
		/// X-axis.
		/// </summary>
		[DescriptionAttribute("X-axis.")]
		X = 0,
		/// <summary>
		/// Y-axis.
		/// </summary>
		[DescriptionAttribute("Y-axis.")]
		Y = 1
	}
}
