/*
 * Event arguments for polar line point coloring and shaping that also carry the series raising the
 * event.
 */
namespace ElvaRo.WPF.Charting.SeriesPolar
{
	public class CustomLinePointColoringAndShapingPolarEventArgs : CustomLinePointColoringAndShapingBaseEventArgs
	{
		public SeriesBasePolar Series;
		public CustomLinePointColoringAndShapingPolarEventArgs()
		{
		}
	}
}
