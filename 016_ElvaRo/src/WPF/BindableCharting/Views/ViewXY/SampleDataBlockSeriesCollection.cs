/*
 * A named collection of SampleDataBlockSeries items that adds nothing to ChildObjectCollection.
 */
using ElvaRo.WPF.BindableCharting.SeriesXY;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
	public class SampleDataBlockSeriesCollection : ChildObjectCollection<SampleDataBlockSeries>
	{
	}
}
