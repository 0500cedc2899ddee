// Joined from 017_ElvaRo/src/ElvaRo/WPF/ChartingMVVM/GridOptionsSmithExtraLineList.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
using System.Collections.Generic;

namespace ElvaRo.WPF.BindableCharting
{
  /// <summary>
  /// The attribute applies only here; each extra-line element needs its own.
  /// </summary>
  [System.Serializable]
  public class GridOptionsSmithExtraLineList: List<GridOptionsSmithExtraLine>
  {
  }
}
