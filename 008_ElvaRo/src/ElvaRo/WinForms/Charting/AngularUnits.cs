using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Angular units.
	/// </summary>
	[DescriptionAttribute("Angular units.")]
	public enum AngularUnits
	{
		/// <summary>
		/// In degrees, circle is divided int 360 units
		/// </summary>
		[DescriptionAttribute("In degrees, circle is divided int 360 units")]
		Degrees,
		/// <summary>
		/// In radian, circle is divided into 2xPI units
		/// </summary>
		[DescriptionAttribute("In radian, circle is divided into 2xPI units")]
		Radians,
		/// <summary>
		/// In gradian, circle is divided into 400 units 
		/// </summary>
		[DescriptionAttribute("In gradian, circle is divided into 400 units")]
		Gradians
	}
}
