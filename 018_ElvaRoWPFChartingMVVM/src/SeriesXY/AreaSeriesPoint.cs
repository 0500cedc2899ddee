using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
  public class AreaSeriesPoint : Freezable, IColorPointInt, IColoredPoint
  {
    public static readonly DependencyProperty XProperty =
DependencyProperty.Register("X",
typeof(double),
typeof(AreaSeriesPoint),
new PropertyMetadata(0.0));

    public static readonly DependencyProperty YProperty =
    DependencyProperty.Register("Y",
    typeof(double),
    typeof(AreaSeriesPoint),
    new PropertyMetadata(0.0));

    public static readonly DependencyProperty TagProperty =
      DependencyProperty.Register("Tag",
      typeof(object),
      typeof(AreaSeriesPoint),
      new PropertyMetadata(null));

    public static readonly DependencyProperty PointColorProperty =
      DependencyProperty.Register("PointColor",
      typeof(Color),
      typeof(AreaSeriesPoint),
      new PropertyMetadata(PointColorChanged));

    private int m_iColor = 0;

    public AreaSeriesPoint()
    {
    }

    public AreaSeriesPoint(AreaSeriesPoint source)
    {
      this.Tag = source.Tag;
      this.X = source.X;
      this.Y = source.Y;
      this.PointColor = source.PointColor;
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
    /// Freezable uses this to create the new instance when cloning.
    /// </summary>
    protected override Freezable CreateInstanceCore()
    {
      return new AreaSeriesPoint();
    }

    /// <summary>
    /// Caches the colour as an ARGB int so ColorInt reads a field. It runs only on change, so an
    /// unset colour leaves the field at 0.
    /// </summary>
    private static void PointColorChanged(DependencyObject d,
       DependencyPropertyChangedEventArgs e)
    {
      (d as AreaSeriesPoint).m_iColor = ((Color)e.NewValue).ToArgb();
    }

    int IColorPointInt.ColorInt
    {
      get
      {
        return m_iColor;
      }
    }

    public double X
    {
      get { return (double)GetValue(XProperty); }
      set { SetValue(XProperty, value); }
    }

    public double Y
    {
      get { return (double)GetValue(YProperty); }
      set { SetValue(YProperty, value); }
    }

    public object Tag
    {
      get { return GetValue(TagProperty); }
      set { SetValue(TagProperty, value); }
    }

    public Color PointColor
    {
      get { return (Color)GetValue(PointColorProperty); }
      set { SetValue(PointColorProperty, value); }
    }
  }
}
