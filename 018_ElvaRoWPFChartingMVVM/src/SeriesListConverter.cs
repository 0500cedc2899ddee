// The view's block series collections as one List<BlockSeriesBase> for the block series pass (LanneRen.RenderingJobs calls it).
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
