/*
 * Event data for polar line-point coloring and shaping, with a reference to the polar series that
 * raised it.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.SeriesPolar;

namespace ElvaRo.WPF.Charting.SeriesPolar
{
    public class CustomLinePointColoringAndShapingPolarEventArgs : CustomLinePointColoringAndShapingBaseEventArgs
    {
        public SeriesBasePolar Series;
    }
}
