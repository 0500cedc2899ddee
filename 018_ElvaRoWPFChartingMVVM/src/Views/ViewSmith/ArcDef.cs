// ArcDef: ChartPane's grid tree names it geometry_info_smith_line_circle with its fields in declaration order
// (mtylc..mtylg, Center); Center is the engine point, the type ChartPane's grid code reads it as.
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewSmith
{
	internal struct ArcDef
	{
		/// <summary>
		/// The Initial angles sit beside StartAngle and EndAngle so both pairs travel together in
		/// one value.
		/// </summary>
		public double StartAngle, InitialStartAngle, EndAngle, InitialEndAngle, Rad;
		public ElvaRo.RenderingDefinitions.PointFloat Center;
	}
}
