using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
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
