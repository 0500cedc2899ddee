/*
 * A named collection of StockSeries items that adds nothing to ChildObjectCollection.
 */
using ElvaRo.WPF.BindableCharting.SeriesXY;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
	public class StockSeriesCollection : ChildObjectCollection<StockSeries>
	{
	}
}
