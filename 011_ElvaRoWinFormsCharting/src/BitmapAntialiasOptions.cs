using System.ComponentModel;
using ElvaRo.FrameWorks.AntiAliasing.Blur;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
  #region Bitmap_Options_etc
  /// <summary>
  /// Bitmap anti-aliasing options.
  /// </summary>
  [Description("Bitmap anti-aliasing options.")]
  public class BitmapAntialiasOptions
  {
    /// <summary>
    /// Creation of blurred bitmap with optional rendering device antialiasing.
    /// </summary>
    [Description("Use 1 to get high blur effect")]
    public int ActualPixelWeight = 1;

    /// <summary>
    /// Use ResolutionDivider to divide the output bitmap size.
    /// </summary>
    [Description("Use ResolutionDivider to divide the output bitmap size.")]
    public int ResolutionDivider = 1;

    /// <summary>
    /// Use BlurRadius >= 1. With 1, blur takes current pixel and one pixel from all directions.
    /// </summary>
    [Description("Use BlurRadius >= 1. With 1, blur takes current pixel and one pixel from all directions.")]
    public int BlurRadius = 1;

    /// <summary>
    /// All three settings start at 1, so a default instance keeps full output size and blurs with
    /// radius 1.
    /// </summary>
    public BitmapAntialiasOptions()
    {
    }

    /// <summary>
    /// Returns the format output string representation of this object.
    /// </summary>
    public override string ToString()
    {
      return "";
    }
  }
  #endregion
}
