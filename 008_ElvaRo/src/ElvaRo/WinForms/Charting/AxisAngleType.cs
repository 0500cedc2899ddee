using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Angle type for AngleTextboxes.
	/// </summary>
	public enum AxisAngleType
	{
		/// <summary>
		/// Calculate's axis angle with respect to calculated angle origin.
		/// </summary>
		[DescriptionAttribute("Calculate's axis angle with respect to calculated angle origin.")]
		Relative,
		/// <summary>
		/// Calculate's axis angle with respect to mathematical angle origin.
		/// </summary>
		[DescriptionAttribute("Calculate's axis angle with respect to mathematical angle origin.")]
		Absolute
	}
}
