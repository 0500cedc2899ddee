/*
 * Pairs a float X/Y point with the index of the source data point it came from, and ToString
 * returns an empty string.
 */
using System;
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
  #region struct PointWithIndex.
  [Serializable()]
  [Description("Point with index to source data point.")]
  internal struct PointWithIndex
  {
    [Description("X value.")]
    public float X;
    [Description("Y value.")]
    public float Y;
    public int Index;

    public PointWithIndex(float x, float y, int index)
    {
      X = x;
      Y = y;
      Index = index;
    }

    public override string ToString()
    {
      return "";
    }
  }
  #endregion
}
