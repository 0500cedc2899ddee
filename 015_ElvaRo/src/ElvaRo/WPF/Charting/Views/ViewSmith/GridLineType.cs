// GridLineType: joined from 016_ElvaRo/src/WPF/BindableCharting/Views/ViewSmith/GridLineType.cs (the 016_ElvaRo flavour's copy); 015 and 023 hold none.
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Views;

namespace ElvaRo.WPF.Charting.Views.ViewSmith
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
