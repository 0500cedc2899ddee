// BarShape3D: the WinForms chart's public members take this type; the core's one is internal.
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// 3D bar shape.
	/// </summary>
	public enum BarShape3D
	{
		/// <summary>
		/// Box.
		/// </summary>
        [DescriptionAttribute("Box.")]
		Simple = 0,
		/// <summary>
		/// Cylinder.
		/// </summary>
        [DescriptionAttribute("Cylinder.")]
		Cylinder,
		/// <summary>
		/// Rounded cylinder.
		/// </summary>
        [DescriptionAttribute("Rounded cylinder.")]
		RoundedCylinder,
		/// <summary>
		/// Cone.
		/// </summary>
        [DescriptionAttribute("Cone.")]
		Cone,
		/// <summary>
		/// Cone reversed.
		/// </summary>
        [DescriptionAttribute("Cone reversed.")]
		ReversedCone,
		/// <summary>
		/// Pyramid.
		/// </summary>
        [DescriptionAttribute("Pyramid.")]
		Pyramid,
		/// <summary>
		/// Pyramid reversed.
		/// </summary>
        [DescriptionAttribute("Pyramid reversed.")]
		ReversedPyramid,
		/// <summary>
		/// Ellipsoid.
		/// </summary>
        [DescriptionAttribute("Ellipsoid.")]
		Ellipsoid,
		/// <summary>
				/// Beveled.
				/// </summary>
        [DescriptionAttribute("Beveled.")]
		Beveled
	};
}
