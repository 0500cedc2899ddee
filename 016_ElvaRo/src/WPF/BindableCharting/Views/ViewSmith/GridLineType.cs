/*
 * Two-valued enum: Real is 0 and the default, Img is 1.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Views;

namespace ElvaRo.WPF.BindableCharting.Views.ViewSmith
{
	internal enum GridLineType
	{
		Real,
		Img
	}
}
