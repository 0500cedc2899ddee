using ElvaRo.RenderingDefinitions;

/// <summary>
///   Overlay that renders text element over view.
/// </summary>
internal class OverlayToolSlot : ElvaRo.WPF.ChartingMVVM.Nags.Nag
{
  /// <summary>
  /// Constructor
  /// </summary>
  public OverlayToolSlot()
  {
    _label.m_textStyle.m_color = ColorRD.Red;
  }

  ///////////////////////////////////////////////////////////////////////////////
  /// <summary>
  /// Destroy object
  /// </summary>
  /// <param name="disposing">Indicates whether to dispose</param>
  /////////////////////////////////////////////////////////////////////////////
  protected override void Dispose(bool disposing)
  {
    base.Dispose(disposing);
  }
}
