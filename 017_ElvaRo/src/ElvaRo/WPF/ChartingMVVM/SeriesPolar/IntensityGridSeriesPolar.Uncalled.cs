// Out of the build: a first-commit field of IntensityGridSeriesPolar.cs, kept verbatim. It repeats RoundItemBase.m_axisPolar
// (017 Views/ViewRound/RoundItemBase.cs), the base this series derives, and would hide it from the readers that reach the
// series through RoundItemBase (DraggableObject, the polar legend); the series' own statements read the base's field.
namespace ElvaRo.WPF.ChartingMVVM.SeriesPolar
{
	public partial class IntensityGridSeriesPolar
	{
		[global::System.NonSerialized]
		internal ElvaRo.WPF.ChartingMVVM.Axes.AxisPolar m_axisPolar;
	}
}
