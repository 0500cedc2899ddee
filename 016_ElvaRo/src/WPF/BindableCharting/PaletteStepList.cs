using System.Collections.Generic;

namespace ElvaRo.WPF.BindableCharting
{
  /// <summary>
  /// Every PaletteStep element must also be serializable for the list to save.
  /// </summary>
  [System.Serializable]
  public class PaletteStepList: List<PaletteStep>
  {
  }
}
