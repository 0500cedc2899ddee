/*
 * A collection typed to hold PolarSeriesPoint items, adding nothing to its generic base.
 */
namespace ElvaRo.WPF.BindableCharting.SeriesPolar
{       
    public class PolarSeriesPointCollection : RoundSeriesPointCollectionBase<PolarSeriesPoint>
    {
        public PolarSeriesPointCollection()
            : base()
        {
        }
    }
}
