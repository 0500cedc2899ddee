using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Annotation style.
	/// </summary>
	[DescriptionAttribute("Annotation style.")]
	public enum AnnotationStyle
	{
		/// <summary>
		/// Rectangle.
		/// </summary>
		[DescriptionAttribute("Rectangle.")]
		Rectangle,
		/// <summary>
		/// Rectangle with arrow.
		/// </summary>
		[DescriptionAttribute("Rectangle with arrow.")]
		RectangleArrow,
		/// <summary>
		/// Rounded rectangle.
		/// </summary>
		[DescriptionAttribute("Rounded rectangle.")]
		RoundedRectangle,
		/// <summary>
		/// Rounded rectangle with arrow.
		/// </summary>
		[DescriptionAttribute("Rounded rectangle with arrow.")]
		RoundedRectangleArrow,
		/// <summary>
		/// Arrow.
		/// </summary>
		[DescriptionAttribute("Arrow.")]
		Arrow,
		/// <summary>
		/// Call-out, rectangle.
		/// </summary>
		[DescriptionAttribute("Call-out, rectangle.")]
		Callout,
		/// <summary>
		/// Call-out, rounded rectangle.
		/// </summary>
		[DescriptionAttribute("Call-out, rounded rectangle.")]
		RoundedCallout,
		/// <summary>
		/// Ellipse.
		/// </summary>
		[DescriptionAttribute("Ellipse.")]
		Ellipse,
		/// <summary>
		/// Ellipse with arrow.
		/// </summary>
		[DescriptionAttribute("Ellipse with arrow.")]
		EllipseArrow,
		/// <summary>
		/// Triangle.
		/// </summary>
		[DescriptionAttribute("Triangle.")]
		Triangle,
		/// <summary>
		/// Triangle with arrow.
		/// </summary>
		[DescriptionAttribute("Triangle with arrow.")]
		TriangleArrow
	}
}
