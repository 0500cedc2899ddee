// Joined from 016_ElvaRo/src/WPF/BindableCharting/ConversionExtensions.Series.cs ToBlockSeriesList (itself from 015
// ConversionExtensions.cs), under the name that LanneRen.28 calls: the view's block series collections as one
// List<BlockSeriesBase> for the block series pass.
using System.Collections.Generic;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;

namespace ElvaRo.WPF.ChartingMVVM
{
    internal static class SeriesListConverter
    {
        internal static List<BlockSeriesBase> ToSeriesList<T>(ICollection<T> list) where T : BlockSeriesBase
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
