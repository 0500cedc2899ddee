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
