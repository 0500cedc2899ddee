/*
 * Serializable List of WaterfallSeries3D items, with no members beyond List<T>.
 */
using System.Collections.Generic;
using ElvaRo.WPF.ChartingMVVM.Series3D;

namespace ElvaRo.WPF.ChartingMVVM
{
  [System.Serializable]
  public class WaterfallSeries3DList : List<WaterfallSeries3D>
  {
  }
}
