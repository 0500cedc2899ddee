/*
 * Plain data holders for grouped bars. The 2D group keeps position, first index, count, width and
 * three lists of values, indexes and series. The 3D group keeps position, min, max and a list of
 * values.
 */
using System.Collections.Generic;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Internal;

namespace ElvaRo.WinForms.Charting.SeriesXY
{
  class BarGroupInfo
  {
    internal double Position;
    internal int FirstIndex;
    internal int Count;
    internal double Width;
    /// <summary>
    /// Each list starts empty on every instance, so callers can add items without a null check.
    /// </summary>
    internal List<BarSeriesValue> Values = new List<BarSeriesValue>();
    internal List<int> Indexes = new List<int>();
    internal List<BarSeries> SeriesList = new List<BarSeries>();
  }

  class BarGroupInfo3D
  {
    internal double Position;
    internal double Min;
    internal double Max;
    internal List<BarSeriesValue3D> Values = new List<BarSeriesValue3D>();
  }
}
