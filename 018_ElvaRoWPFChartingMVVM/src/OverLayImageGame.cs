/*
 * Gives a Nag-based overlay a bitmap fill decoded from an image embedded in the executing
 * assembly. The constructor picks a resource whose name contains the value from tastd.anfys(44028)
 * and loads it into the label's fill. It then links that fill to the chart and sets the style to
 * Bitmap.
 */
using System;
using ElvaRo.WPF.ChartingMVVM;
using System.IO;
using System.Reflection;

/// <summary>
///   OverLayImageGame
/// </summary>
internal class OverLayImageGame : ElvaRo.WPF.ChartingMVVM.Nags.Nag
{
  private string strNameImage = null;

  ///////////////////////////////////////////////////////////////////////////////
  /// <summary>
  /// Constructor
  /// </summary>
  /// <param name="chart">Chart.</param>
  ///////////////////////////////////////////////////////////////////////////////
  public OverLayImageGame(ElvaRo.WPF.ChartingMVVM.LightningChart chart)
  {
    Stream imageFile = null;
    Assembly execAssemblyOverLayImageBrush = Assembly.GetExecutingAssembly();

    // With no break, each matching name overwrites the previous one, so the last match in manifest
    // order is used. The brush overlay, by contrast, keeps the first match.
    foreach (string file in execAssemblyOverLayImageBrush.GetManifestResourceNames())
    {
      if (file.Contains(tastd.anfys(44028)))
      {
        strNameImage = file;
      }
    }
    using (imageFile = execAssemblyOverLayImageBrush.GetManifestResourceStream(strNameImage))
      {
        _label.m_fill.Bitmap.Image = System.Windows.Media.Imaging.BitmapFrame.Create(imageFile);
      }
    _label.m_fill.m_bitmapFill.m_chart = chart;
    _label.m_fill.Style = RectFillStyle.Bitmap;
  }

  ///////////////////////////////////////////////////////////////////////////////
  /// Destroy object
  ///////////////////////////////////////////////////////////////////////////////
  protected override void Dispose(bool disposing)
  {
    base.Dispose(disposing);
  }

}
