/*
 * Serializable List of SurfaceGridSeries3D items; all behaviour comes from List<T>.
 */
using System.Collections.Generic;
using ElvaRo.WPF.ChartingMVVM.Series3D;

namespace ElvaRo.WPF.ChartingMVVM
{
  [System.Serializable]
  public class SurfaceGridSeries3DList : List<SurfaceGridSeries3D>
  {
  }
}
