// Joined from 017_ElvaRo/src/ElvaRo/WPF/ChartingMVVM/boolList.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
using System.Collections.Generic;

namespace ElvaRo.WPF.BindableCharting
{
  /// <summary>
  /// This list holds bool values, so only the attribute is needed for serialization.
  /// </summary>
  [System.Serializable]
  public class boolList: List<bool>
  {
  }
}
