using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// The mark drawn in a checked legend box check box. The legend boxes' CheckMarkStyle holds it and
	/// the engines draw it (RenderingEngineDX9.DrawCheckmark, tavum.2: Thin, ThickMark as the
	/// default value, XMark).
	/// </summary>
	[Description("Check mark style.")]
	public enum CheckmarkStyle
	{
		ThickMark,
		Thin,
		XMark
	}
}
