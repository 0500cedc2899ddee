using System;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
  /// <summary>
  /// Graph segment info. Needed when showing multiple Y-axes stacked.
  /// </summary>
  [Serializable]
  [Description("Graph segment info. Needed when showing multiple Y-axes stacked.")]
  public class GraphSegmentInfo
  {
    #region Fields
    /// <summary>
    /// Graph height.
    /// </summary>
    [Description("Graph height.")]
    public float GraphHeight;

    /// <summary>
    /// Segment count.
    /// </summary>
    [Description("Segment count.")]
    public int SegmentCount;

    /// <summary>
    /// First segment top.
    /// </summary>
    [Description("First segment top.")]
    public float FirstSegmentTop;

    /// <summary>
    /// Segment top coordinates.
    /// </summary>
    [Description("Segment top coordinates.")]
    public float[] SegmentTops;

    /// <summary>
    /// Segment bottom coordinates.
    /// </summary>
    [Description("Segment bottom coordinates.")]
    public float[] SegmentBottoms;
    #endregion

    /// <summary>
    /// SegmentTops and SegmentBottoms stay null until assigned, and the numeric fields start at
    /// zero. Readers must allocate the arrays or check them for null before indexing.
    /// </summary>
    public GraphSegmentInfo()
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
}
