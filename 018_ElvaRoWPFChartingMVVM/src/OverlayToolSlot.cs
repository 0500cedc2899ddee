using ElvaRo.RenderingDefinitions;

/// <summary>
///   Overlay that renders text element over view.
/// </summary>
internal class OverlayToolSlot : OverlayToolBase
{
  /// <summary>
  /// Constructor
  /// </summary>
  public OverlayToolSlot()
  {
    m_overlay.m_textStyle.m_color = ColorRD.Red;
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
