using ElvaRo.WPF.BindableCharting.SeriesXY;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
	/// <summary>
	/// Typed list of DigitalLineSeries; behaviour comes from ChildObjectCollection.
	/// </summary>
	public class DigitalLineSeriesCollection : ChildObjectCollection<DigitalLineSeries>
	{
	}
}
