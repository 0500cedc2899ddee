// ArcDef: joined from 016_ElvaRo/src/WPF/BindableCharting/Views/ViewSmith/ArcDef.cs (the 016_ElvaRo flavour's copy); 015 and 023 hold none.
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.Views.ViewSmith
{
	internal struct ArcDef
	{
		/// <summary>
		/// The Initial angles sit beside StartAngle and EndAngle so both pairs travel together in
		/// one value.
		/// </summary>
		public double StartAngle, InitialStartAngle, EndAngle, InitialEndAngle, Rad;
		public PointFloat Center;
	}
}
