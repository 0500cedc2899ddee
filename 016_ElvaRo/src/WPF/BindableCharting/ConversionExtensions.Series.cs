// Series list conversions of ConversionExtensions: one generic ToBlockSeriesList for the view's four series
// collections. Kept apart from ConversionExtensions.cs because the series types are not in the real csproj yet.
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
