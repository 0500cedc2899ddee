using ElvaRo.WPF.BindableCharting.SeriesXY;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
	/// <summary>
	/// Typed list of AreaSeries; behaviour comes from ChildObjectCollection.
	/// </summary>
	public class AreaSeriesCollection : ChildObjectCollection<AreaSeries>
	{
	}
}
