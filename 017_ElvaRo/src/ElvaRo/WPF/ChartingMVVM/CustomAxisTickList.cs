/*
 * Serializable List of CustomAxisTick items, adding no members to List<T>.
 */
using System.Collections.Generic;
using ElvaRo.WPF.ChartingMVVM.Axes;

namespace ElvaRo.WPF.ChartingMVVM
{
  [System.Serializable]
  public class CustomAxisTickList : List<CustomAxisTick>
  {
  }
}
