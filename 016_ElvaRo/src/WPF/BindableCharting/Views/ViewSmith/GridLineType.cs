using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.WPF.BindableCharting.Graphics;
using ElvaRo.WPF.BindableCharting.MainSupport;
using ElvaRo.WPF.BindableCharting.Views.View2D;

namespace ElvaRo.WPF.BindableCharting.Views.ViewSmith
{
	internal enum GridLineType
	{
		/// <summary>
		/// Real is 0, the default for an unset field.
		/// </summary>
		Real,
		Img
	}
}
