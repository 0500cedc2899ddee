/*
 * Gives a Nag-based overlay a bitmap fill taken from an image embedded in the executing assembly.
 * The constructor finds a resource whose name contains the value from tastd.anfys(43907) and
 * decodes its stream into a bitmap frame on the label's fill. It then links the bitmap fill to the
 * given chart and switches the fill style to Bitmap.
 */
using System;
using ElvaRo.WPF.ChartingMVVM;
using System.IO;
using System.Reflection;

/// <summary>
///   OverLayImageBrush
/// </summary>
internal class OverLayImageBrush : ElvaRo.WPF.ChartingMVVM.Nags.Nag
{
  private string strNameImage = null;
  ///////////////////////////////////////////////////////////////////////////////
  /// <summary>
  /// Constructor
  /// </summary>
  /// <param name="chart">Chart.</param>
  ///////////////////////////////////////////////////////////////////////////////
  public OverLayImageBrush(ElvaRo.WPF.ChartingMVVM.LightningChart chart)
  {
    Stream imageFile = null;
    Assembly execAssemblyOverLayImageBrush = Assembly.GetExecutingAssembly();

    // The first resource name containing the tastd.anfys(43907) value is kept, and the loop stops
    // there.
    foreach (string file in execAssemblyOverLayImageBrush.GetManifestResourceNames())
    {
      if (file.Contains(tastd.anfys(43907)))
      {
        strNameImage = file;
        break;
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
