using System.Collections.Generic;

namespace ElvaRo.WPF.BindableCharting
{
  /// <summary>
  /// Color is a value type, so the list stores copies of each color.
  /// </summary>
  [System.Serializable]
  public class ColorList: List<System.Windows.Media.Color>
  {
  }
}
