// Series list conversions of ConversionExtensions: one generic ToBlockSeriesList for the view's four series
// collections.
using System.Collections.Generic;
using ElvaRo.WPF.BindableCharting.SeriesXY;

namespace ElvaRo.WPF.BindableCharting
{
    internal static partial class ConversionExtensions
    {
        // Series list conversions.
        internal static List<BlockSeriesBase> ToBlockSeriesList<T>(this ICollection<T> list) where T : BlockSeriesBase
        {
            List<BlockSeriesBase> ret = new List<BlockSeriesBase>(list.Count);
            foreach (T series in list)
            {
                ret.Add(series);
            }
            return ret;
        }
    }
}
