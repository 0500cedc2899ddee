// ViewXY's AreaSeries list is of this type.
using ElvaRo.WPF.ChartingMVVM.SeriesXY;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	/// <summary>
	/// Typed list of AreaSeries; behaviour comes from ChildObjectCollection.
	/// </summary>
	public class AreaSeriesCollection : ChildObjectCollection<AreaSeries>
	{
	}
}
