using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Views;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewSmith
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
