using ElvaRo.WPF.BindableCharting.SeriesXY;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
	/// <summary>
	/// Typed list of LiteLineSeries; behaviour comes from ChildObjectCollection.
	/// </summary>
	public class LiteLineSeriesCollection : ChildObjectCollection<LiteLineSeries>
	{
	}
}
