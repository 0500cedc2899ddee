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
