// AreaSeriesPoint: a struct with plain fields, as HighLowSeriesPoint and SeriesPoint: ZoomBar fills a new array in place (data[j].X = ...), and
// AreaSeries.GetPoint hands one out; its colour is System.Drawing.Color (IColoredPoint). There are no dependency properties here.
using Color = System.Drawing.Color;

namespace ElvaRo.WinForms.Charting.SeriesXY
{
  public struct AreaSeriesPoint : IColorPointInt, IColoredPoint
  {
    public double X;

    public double Y;

    public object Tag;

    /// <summary>
    /// Packed ARGB colour; 0 (transparent black) until PointColor is set.
    /// </summary>
    private int m_iColor;

    // The form the trader's SecondarySymbol constructs.
    public AreaSeriesPoint(double x, double y)
    {
      this.X = x;
      this.Y = y;
      this.Tag = null;
      this.m_iColor = 0;
    }

    public AreaSeriesPoint(AreaSeriesPoint source)
    {
      // Tag is assigned, not cloned, so both points refer to the same tag object.
      this = source;
    }

    /// <summary>
    /// Only YHigh is kept and YLow is dropped, so YHigh 5 with YLow 2 gives Y 5.
    /// </summary>
    internal static AreaSeriesPoint FromHighLowPoint(HighLowSeriesPoint point)
    {
      return new AreaSeriesPoint
      {
        X = point.X,
        Y = point.YHigh,
        Tag = point.Tag,
        PointColor = point.PointColor
      };
    }

    /// <summary>
    /// Yields a high-low point of zero height, since YHigh and YLow both take Y, so
    /// FromHighLowPoint turns it back into the same X and Y.
    /// </summary>
    public static implicit operator HighLowSeriesPoint(AreaSeriesPoint src)
    {
      var result = new HighLowSeriesPoint()
      {
        PointColor = src.PointColor,
        X = src.X,
        YHigh = src.Y,
        YLow = src.Y
      };
      result.Tag = src.Tag;
      return result;
    }

    /// <summary>
    /// The colour is kept as an ARGB int so ColorInt reads a field.
    /// </summary>
    public Color PointColor
    {
      get { return Color.FromArgb(m_iColor); }
      set { m_iColor = value.ToArgb(); }
    }

    int IColorPointInt.ColorInt
    {
      get
      {
        return m_iColor;
      }
    }
  }
}
