// GridLineType: joined from 016_ElvaRo/src/WPF/BindableCharting/Views/ViewSmith/GridLineType.cs (the 016_ElvaRo flavour's copy); 008 and 011 hold none.

namespace ElvaRo.WinForms.Charting.Views.ViewSmith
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
