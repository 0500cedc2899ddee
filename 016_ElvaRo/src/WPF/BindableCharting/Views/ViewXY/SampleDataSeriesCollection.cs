/*
 * A named collection of SampleDataSeries items that adds nothing to ChildObjectCollection.
 */
using ElvaRo.WPF.BindableCharting.SeriesXY;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
	public class SampleDataSeriesCollection : ChildObjectCollection<SampleDataSeries>
	{
	}
}
