/*
 * Point collection for Smith series; it adds nothing to its generic round-series base.
 */
using ElvaRo.WPF.BindableCharting.SeriesPolar;

namespace ElvaRo.WPF.BindableCharting.SeriesSmith
{
    public class SmithSeriesPointCollection : RoundSeriesPointCollectionBase<SmithSeriesPoint>
    {
        public SmithSeriesPointCollection()
            : base()
        { 
        }
    }
}
