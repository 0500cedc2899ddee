using System;
using System.ComponentModel;
using System.Drawing;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.CustomStyle;
using ElvaRo.WinForms.Charting.Database;
using ElvaRo.WinForms.Charting.Events;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Internal;
using ElvaRo.FrameWorks.Waveforms;

namespace ElvaRo.WinForms.Charting
{
  #region LineSeriesStat
  /// <summary>
  /// Line series statistics.
  /// </summary>
  [Serializable]
  [Description("Line series statistics.")]
  public struct LineSeriesStat
  {
    #region Variables.
    /// <summary>
    /// Minimum X value.
    /// </summary>
    [Description("Minimum X value.")]
    public double XMin;

    /// <summary>
    /// Maximum X value.
    /// </summary>
    [Description("Maximum X value.")]
    public double XMax;

    /// <summary>
    /// Minimum visible X value.
    /// </summary>
    [Description("Minimum visible X value.")]
    public double VisibleXMin;

    /// <summary>
    /// Maximum visible X value.
    /// </summary>
    [Description("Maximum visible X value.")]
    public double VisibleXMax;

    /// <summary>
    /// Minimum visible Y value.
    /// </summary>
    [Description("Minimum visible Y value.")]
    public double VisibleYMin;

    /// <summary>
    /// Maximum visible Y value.
    /// </summary>
    [Description("Maximum visible Y value.")]
    public double VisibleYMax;

    /// <summary>
    /// Point count.
    /// </summary>
    [Description("Point count.")]
    public int PointCount;

    /// <summary>
    /// Visible point count.
    /// </summary>
    [Description("Visible point count.")]
    public int VisiblePointCount;

    /// <summary>
    /// Is structure data valid or not.
    /// </summary>
    [Description("Is structure data valid or not.")]
    public bool StatDataValid;
    #endregion

    /// <summary>
    /// Returns the format output string representation of this object.
    /// </summary>
    public override string ToString()
    {
      return "";
    }

    /// <summary>
    /// Reset this instance.
    /// </summary>
    public void Reset()
    {
      // StatDataValid goes false together with the counts, so the inverted bounds below are marked
      // as not meaningful yet.
      PointCount = 0;
      StatDataValid = false;
      VisiblePointCount = 0;
      // Extremes start inverted: each max at double.MinValue, the most negative double, and each
      // min at double.MaxValue. The first value compared then replaces both. After one point at X
      // = 3, XMin and XMax are both 3.
      VisibleXMax = double.MinValue;
      VisibleXMin = double.MaxValue;
      VisibleYMax = double.MinValue;
      VisibleYMin = double.MaxValue;
      XMax = double.MinValue;
      XMin = double.MaxValue;
    }
  }
  #endregion
}
