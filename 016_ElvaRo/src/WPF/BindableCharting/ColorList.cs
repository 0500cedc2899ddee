// Joined from 017_ElvaRo/src/ElvaRo/WPF/ChartingMVVM/ColorList.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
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
