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
