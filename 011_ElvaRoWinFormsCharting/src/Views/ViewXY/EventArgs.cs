using System.ComponentModel.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using ElvaRo.WinForms.Charting.Views.ViewXY.Series3D;
using ElvaRo.WinForms.Charting.SeriesXY;
using System.Windows.Media.Media3D;
using System.ComponentModel.Design.Serialization;
using System.Collections.Generic;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.TypeConverters;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
  /// <summary>
  /// PositionChangedEventArgs
  /// </summary>
  public class PositionChangedEventArgs : ChartEventArgs
  {
    /// <summary>
    /// if set, the primary marker rendering is cancelled
    /// </summary>
    public bool CancelRendering;
    /// <summary>
    /// cursor
    /// </summary>
    public LineSeriesCursor Cursor;
    /// <summary>
    /// new value
    /// </summary>
    public double NewValue = double.NaN;
    /// <summary>
    /// constructor
    /// </summary>
    public PositionChangedEventArgs()
    {
    }
  }


  /// <summary>
  /// BeforePanningXYEventArgs
  /// </summary>
  public class BeforePanningXYEventArgs : ChartEventArgs
  {
    /// <summary>
    /// if set, the panning will be cancelled
    /// </summary>
    public bool Cancel;
    /// <summary>
    /// x ranges between panning are performed / not performed for each x axis
    /// </summary>
    public List<RangeChangeInfo> XRanges;
    /// <summary>
    /// y ranges between panning are performed / not performed for each y axis
    /// </summary>
    public List<RangeChangeInfo> YRanges;
    /// <summary>
    /// constructor
    /// </summary>
    public BeforePanningXYEventArgs()
    {
    }
  }

  /// <summary>
  /// BeforeZoomingXYEventArgs
  /// </summary>
  public class BeforeZoomingXYEventArgs : ChartEventArgs
  {
    /// <summary>
    /// true if zoom is performed by wheel, false in case of button zoom
    /// </summary>
    public bool ByWheel;
    /// <summary>
    /// if set, the zooming will be cancelled
    /// </summary>
    public bool Cancel;
    /// <summary>
    /// x ranges between zooming is performed / not performed for each x axis
    /// </summary>
    public List<RangeChangeInfo> XRanges;
    /// <summary>
    /// y ranges between zooming is performed / not performed for each y axis
    /// </summary>
    public List<RangeChangeInfo> YRanges;
    /// <summary>
    /// constructor
    /// </summary>
    public BeforeZoomingXYEventArgs()
    {
    }
  }

  /// <summary>
  /// ZoomedXYEventArgs
  /// </summary>
  public class ZoomedXYEventArgs : ChartEventArgs
  {
    /// <summary>
    /// if set, chart is not rendered
    /// </summary>
    public bool CancelRendering;
    /// <summary>
    /// x ranges after zooming for each x axis
    /// </summary>
    public List<RangeInfo> XRanges;
    /// <summary>
    /// y ranges after zooming for each y axis
    /// </summary>
    public List<RangeInfo> YRanges;
    /// <summary>
    /// constructor
    /// </summary>
    public ZoomedXYEventArgs()
    {
    }
  }

  /// <summary>
  /// PannedXYEventArgs
  /// </summary>
  public class PannedXYEventArgs : ChartEventArgs
  {
    /// <summary>
    /// x ranges after panning for each x axis
    /// </summary>
    public List<RangeInfo> XRanges;
    /// <summary>
    /// y ranges after panning for each y axis
    /// </summary>
    public List<RangeInfo> YRanges;
    /// <summary>
    /// constructor
    /// </summary>
    public PannedXYEventArgs()
    {
    }
  }

  /// <summary>
  /// SeriesTitleDeviceMovedEventArgs
  /// </summary>
  public class SeriesTitleDeviceMovedEventArgs : ChartEventArgs
  {
    /// <summary>
    /// series with moved series title
    /// </summary>
    public SeriesBaseXY Series;
    /// <summary>
    /// SeriesTitleDeviceMovedEventArgs
    /// </summary>
    public SeriesTitleDeviceMovedEventArgs()
    {
    }
  }

  /// <summary>
  /// YAxisGapChangedEventArgs
  /// </summary>
  public class YAxisGapChangedEventArgs : ChartEventArgs
  {
    /// <summary>
    /// averaged height of y axis graph
    /// </summary>
    public double AveragedHeight;
    /// <summary>
    /// YAxisGapChangedEventArgs
    /// </summary>
    public YAxisGapChangedEventArgs()
    {
    }
  }
}
