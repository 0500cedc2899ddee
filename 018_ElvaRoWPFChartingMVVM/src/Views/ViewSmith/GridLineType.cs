// GridLineType: joined from 016_ElvaRo/src/WPF/BindableCharting/Views/ViewSmith/GridLineType.cs (the 016_ElvaRo flavour's copy); 017 and 018 hold none.
// Adapted to this flavour: namespace ElvaRo.WPF.ChartingMVVM.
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
