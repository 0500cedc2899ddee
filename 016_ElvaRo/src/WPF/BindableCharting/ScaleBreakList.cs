// Joined from 017_ElvaRo/src/ElvaRo/WPF/ChartingMVVM/ScaleBreakList.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
using ElvaRo.WPF.BindableCharting.Axes;
using System.Collections.Generic;

namespace ElvaRo.WPF.BindableCharting
{
  /// <summary>
  /// Removing this attribute makes serializing any ScaleBreak collection throw.
  /// </summary>
  [System.Serializable]
  public class ScaleBreakList : List<ScaleBreak>
  {
  }
}
