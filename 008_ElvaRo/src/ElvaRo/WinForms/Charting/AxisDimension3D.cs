using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// 3D axis dimension. X and Y share values with AxisDimension.
	/// </summary>
	public enum AxisDimension3D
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
		Y = 1,
		[DescriptionAttribute("Z-axis.")]
		Z = 2
	}
}
