/*
 * Serializable List of YAxisSegment items; it inherits everything from List<T>.
 */
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM
{
  [System.Serializable]
  public class YAxisSegmentList : List<YAxisSegment>
  {
  }
}
