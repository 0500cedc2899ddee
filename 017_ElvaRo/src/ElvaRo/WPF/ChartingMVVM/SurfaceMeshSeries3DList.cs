/*
 * Serializable List of SurfaceMeshSeries3D items, with no members beyond List<T>.
 */
using System.Collections.Generic;
using ElvaRo.WPF.ChartingMVVM.Series3D;

namespace ElvaRo.WPF.ChartingMVVM
{
  [System.Serializable]
  public class SurfaceMeshSeries3DList : List<SurfaceMeshSeries3D>
  {
  }
}
