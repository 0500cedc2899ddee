/*
 * Draws a three-point Fibonacci extension on a trading chart. It shows eight translucent bands
 * between the levels 0, 0.236, 0.382, 0.5, 0.618, 0.786, 1, 1.618 and 2.618 times the move from
 * the first to the second control point, measured from the third point, with a text label at each
 * level. _addTo takes the axes from the owner chart and calls InitSeries, which builds the bands,
 * the base line that carries the three control points, and a stock series that holds the labels.
 * _updateLayout routes point changes to UpdateControlPoints and UpdateBands, and
 * UpdateLabelPositions reads the band values back to place the labels. Property setters store
 * their field and, once the series exist, push the change to them.
 */
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Trader.Routines;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace ElvaRo.WinForms.Trader.DrawingTools
{
  /// <summary>
  /// Fibonacci Extension
  /// </summary>
  public class FibonacciExtension : DrawingTool
  {
    #region series
    /// <summary>
    /// Polyline through the three control points; its three SeriesPoints are the input to every
    /// level calculation.
    /// </summary>
    private FreeformPointLineSeries _fiboBase; // trendline = fibo base
    /// <summary>
    /// One band per gap between neighbouring levels; each band's YLow is one level and its YHigh
    /// the next, so the nine levels are spread over eight bands.
    /// </summary>
    private HighLowSeries _bandTo236, _bandTo382, _bandTo500, _bandTo618, _bandTo786, _bandTo1000, _bandTo1618, _bandTo2618; // fibo series
    /// <summary>
    /// Holds the nine level labels as event markers. Its own points are never set here.
    /// </summary>
    private StockSeries _autoFitSeries; // autofit border data
    #endregion series

    #region event markers
    /// <summary>
    /// One label per level, including the 0 level at the third point's Y. They start hidden and
    /// become visible in UpdateLabelPositions.
    /// </summary>
    private SeriesEventMarker _label0, _label236, _label382, _label500, _label618, _label786, _label1000, _label1618, _label2618; //eventmarkers 
    #endregion

    #region member
    /// <summary>
    /// Shared by the field initializer and the DefaultValue attribute on LineWidth, so both stay
    /// equal.
    /// </summary>
    private const double DefaultLineWidth = 2;
    #endregion member

    #region property backers
    /// <summary>
    /// Backing fields are read directly by InitSeries, CreateBand and CreateLabel, so values set
    /// before the tool is added to a chart still take effect when the series are built.
    /// </summary>
    internal bool _extendLines;
    internal bool _magnetic;
    internal bool _limitYToStackSegment;
    /// <summary>
    /// Defaults to true, which makes UpdateLabelPositions write prices into the labels unless the
    /// property is turned off.
    /// </summary>
    internal bool _showPrices = true;
    internal Color _lineColor = Definitions.DeepYellow;
    internal double _lineWidth = DefaultLineWidth;
    internal bool _fillEnabled = true;
    internal Color _labelColor = Color.White;
    /// <summary>
    /// Applied as a negative vertical offset, so a value of 10 moves each label 10 units up from
    /// its level.
    /// </summary>
    internal int _labelDistance = 10;
    #endregion property backers


    /// <summary>
    /// Fibonacci Extension
    /// </summary>
    public FibonacciExtension()
    {
      // These run before InitSeries, so the setters only store the fields; the guard in each
      // setter skips the chart update because the series are still null.
      LineColor = Definitions.AppearanceSettings.LineSeriesColor;
      LabelColor = Definitions.AppearanceSettings.AxisLabelsColor;
    }
    #region init serie

    /// <summary>
    /// Builds all series, control points and labels. Relies on _view, _xAxis and _yAxis being set,
    /// so it runs from AttachToChart after the axes are assigned.
    /// </summary>
    private void InitSeries()
    {
      // Only the lowest band shows its low line, which draws the 0 level at the third point. Every
      // other level is drawn once, as the high line of the band below it.
      _bandTo236 = CreateBand(Color.FromArgb(40, 250, 50, 10));
      _bandTo236.LineStyleLow.Color = LineColor;
      _bandTo236.LineStyleLow.Width = (float)LineWidth;
      _bandTo236.LineVisibleLow = true;
      _view.HighLowSeries.Add(_bandTo236);

      _bandTo382 = CreateBand(Color.FromArgb(40, 250, 200, 50));
      _view.HighLowSeries.Add(_bandTo382);

      _bandTo500 = CreateBand(Color.FromArgb(40, 100, 250, 50));
      _view.HighLowSeries.Add(_bandTo500);

      _bandTo618 = CreateBand(Color.FromArgb(40, 50, 250, 250));
      _view.HighLowSeries.Add(_bandTo618);

      _bandTo786 = CreateBand(Color.FromArgb(40, 50, 100, 250));
      _view.HighLowSeries.Add(_bandTo786);

      _bandTo1000 = CreateBand(Color.FromArgb(40, 50, 10, 100));
      _view.HighLowSeries.Add(_bandTo1000);

      _bandTo1618 = CreateBand(Color.FromArgb(40, 150, 10, 150));
      _view.HighLowSeries.Add(_bandTo1618);

      // Uses the same fill as the lowest band; ResetBandColors repeats these eight colours and
      // must be kept in step with them.
      _bandTo2618 = CreateBand(Color.FromArgb(40, 250, 50, 10));
      _view.HighLowSeries.Add(_bandTo2618);

      _fiboBase = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
      _fiboBase.Tag = this;
      _fiboBase.AllowUserInteraction = true;
      _fiboBase.Highlight = Highlight.Simple;
      _fiboBase.ShowInLegendBox = false;
      // Excluded from autofit, like the bands, so dragging the drawing does not rescale the axes.
      _fiboBase.IncludeInAutoFit = false;

      _view.FreeformPointLineSeries.Add(_fiboBase);

      _autoFitSeries = new StockSeries(_view, _xAxis, _yAxis);
      _autoFitSeries.Tag = this;
      _autoFitSeries.ShowInLegendBox = false;
      _view.StockSeries.Add(_autoFitSeries);

      // The bands already took this value in CreateBand; here the base line and label carrier get
      // the same value.
      _fiboBase.LimitYToStackSegment = _autoFitSeries.LimitYToStackSegment = LimitYToStackSegment;

      // The three control points are added in order, and every method reads them back by index 0,
      // 1 and 2 as the first, second and third point.
      var fiboP1 = new ControlPoint();
      fiboP1.Init(this, _fiboBase);
      var fiboP2 = new ControlPoint();
      fiboP2.Init(this, _fiboBase);
      var fiboP3 = new ControlPoint();
      fiboP3.Init(this, _fiboBase);
      _controlPoints.Add(fiboP1);
      _controlPoints.Add(fiboP2);
      _controlPoints.Add(fiboP3);

      // Styles the base line and its control points with the same width and colour as the band
      // lines.
      ChartRoutines.UpdateLineAndControlPointStyle(_fiboBase, (float)LineWidth, LineColor);

      // Each label gets an initial text from xwjxh.xbuyj. With ShowPrices on, UpdateLabelPositions
      // overwrites the text; with it off, the ShowPrices setter does.
      _label0 = CreateLabel(xwjxh.xbuyj(9521));
      _autoFitSeries.SeriesEventMarkers.Add(_label0);
      _label236 = CreateLabel(xwjxh.xbuyj(9528));
      _autoFitSeries.SeriesEventMarkers.Add(_label236);
      _label382 = CreateLabel(xwjxh.xbuyj(9567));
      _autoFitSeries.SeriesEventMarkers.Add(_label382);
      _label500 = CreateLabel(xwjxh.xbuyj(9568));
      _autoFitSeries.SeriesEventMarkers.Add(_label500);
      _label618 = CreateLabel(xwjxh.xbuyj(9575));
      _autoFitSeries.SeriesEventMarkers.Add(_label618);
      _label786 = CreateLabel(xwjxh.xbuyj(9576));
      _autoFitSeries.SeriesEventMarkers.Add(_label786);
      _label1000 = CreateLabel(xwjxh.xbuyj(9581));
      _autoFitSeries.SeriesEventMarkers.Add(_label1000);
      _label1618 = CreateLabel(xwjxh.xbuyj(9585));
      _autoFitSeries.SeriesEventMarkers.Add(_label1618);
      _label2618 = CreateLabel(xwjxh.xbuyj(9595));
      _autoFitSeries.SeriesEventMarkers.Add(_label2618);
    }

    /// <summary>
    /// Builds one level band with the current fill, line and clipping settings. A Fill.Style of
    /// None here means the band shows only its lines until FillEnabled turns fills on.
    /// </summary>
    private HighLowSeries CreateBand(Color fillColor)
    {
      var band = new HighLowSeries(_view, _xAxis, _yAxis);
      band.AllowUserInteraction = false;
      band.ShowInLegendBox = false;
      band.Fill.Style = FillEnabled ? RectFillStyle.ColorOnly : RectFillStyle.None;
      band.Fill.GradientFill = GradientFill.Solid;
      // Both fills get the same colour, so the band looks the same whether its high value lies
      // above or below its low value, as happens when the move runs downward.
      band.ReverseFill.GradientFill = GradientFill.Solid;
      band.Fill.Color = fillColor;
      band.ReverseFill.Color = fillColor;
      band.LineStyleHigh.Color = LineColor;
      band.LineStyleHigh.Width = (float)LineWidth;
      band.LineVisibleLow = false;
      band.IncludeInAutoFit = false;
      band.LimitYToStackSegment = LimitYToStackSegment;
      return band;
    }

    private SeriesEventMarker CreateLabel(string text)
    {
      // The marker belongs to _autoFitSeries, which must already exist; InitSeries creates that
      // series before the first call here.
      var marker = new SeriesEventMarker(_autoFitSeries) as SeriesEventMarker;
      // A zero-sized, borderless symbol leaves only the text visible.
      marker.Symbol.BorderWidth = marker.Symbol.Width = marker.Symbol.Height = 0;
      marker.Label.Text = text;
      // Keeps the current font family and changes the size to 12.
      marker.Label.Font = new Font(marker.Label.Font.Name, 12);
      marker.Label.Color = LabelColor;
      marker.HorizontalPosition = SeriesEventMarkerHorizontalPosition.AtXValue;
      marker.VerticalPosition = SeriesEventMarkerVerticalPosition.AtYValue;
      marker.Label.Distance = -15;
      marker.Label.HorizontalAlign = AlignmentHorizontal.Right;
      marker.Offset.Y = -LabelDistance;
      marker.AllowUserInteraction = false;
      marker.Label.AllowUserInteraction = false;
      // Stays hidden until UpdateLabelPositions has valid Y values, so labels never appear at a
      // default position.
      marker.Visible = false;
      return marker;
    }
    #endregion init serie

    #region virtual functions    
    /// <summary>
    /// The axes must be set before InitSeries, because every series and marker it creates is bound
    /// to _xAxis and _yAxis.
    /// </summary>
    internal override void _addTo(TradingChart chart) // InitAdditional
    {
      base._addTo(chart);
      _xAxis = _owner._xAxis;
      // The Y axis comes from the owner for this tool, so the drawing sits on that axis.
      _yAxis = _owner.GetIndicatorOwner(this);
      this.InitSeries();
    }

    internal override List<SeriesEventMarker> GetEventMarkers() // GetLabels
    {
      return _fiboBase.SeriesEventMarkers;
    }

    /// <summary>
    /// Labels are removed from _autoFitSeries first, while that series still exists. It is disposed
    /// last of all series, and base._dispose runs after the tool's own series are gone.
    /// </summary>
    internal override void _dispose() // Dispose
    {
      // Each label is nulled after disposal, so a second call skips work already done.
      if (_label0 != null) { _autoFitSeries.SeriesEventMarkers.Remove(_label0); _label0.Dispose(); _label0 = null; }
      if (_label236 != null) { _autoFitSeries.SeriesEventMarkers.Remove(_label236); _label236.Dispose(); _label236 = null; }
      if (_label382 != null) { _autoFitSeries.SeriesEventMarkers.Remove(_label382); _label382.Dispose(); _label382 = null; }
      if (_label500 != null) { _autoFitSeries.SeriesEventMarkers.Remove(_label500); _label500.Dispose(); _label500 = null; }
      if (_label618 != null) { _autoFitSeries.SeriesEventMarkers.Remove(_label618); _label618.Dispose(); _label618 = null; }
      if (_label786 != null) { _autoFitSeries.SeriesEventMarkers.Remove(_label786); _label786.Dispose(); _label786 = null; }
      if (_label1000 != null) { _autoFitSeries.SeriesEventMarkers.Remove(_label1000); _label1000.Dispose(); _label1000 = null; }
      if (_label1618 != null) { _autoFitSeries.SeriesEventMarkers.Remove(_label1618); _label1618.Dispose(); _label1618 = null; }
      if (_label2618 != null) { _autoFitSeries.SeriesEventMarkers.Remove(_label2618); _label2618.Dispose(); _label2618 = null; }
      if (_fiboBase != null)
      {
        _fiboBase.SeriesEventMarkers.Clear();
        _view.FreeformPointLineSeries.Remove(_fiboBase);
        _fiboBase.Dispose();
        _fiboBase = null;
      }
      if (_bandTo236 != null) { _view.HighLowSeries.Remove(_bandTo236); _bandTo236.Dispose(); _bandTo236 = null; }
      if (_bandTo382 != null) { _view.HighLowSeries.Remove(_bandTo382); _bandTo382.Dispose(); _bandTo382 = null; }
      if (_bandTo500 != null) { _view.HighLowSeries.Remove(_bandTo500); _bandTo500.Dispose(); _bandTo500 = null; }
      if (_bandTo618 != null) { _view.HighLowSeries.Remove(_bandTo618); _bandTo618.Dispose(); _bandTo618 = null; }
      if (_bandTo786 != null) { _view.HighLowSeries.Remove(_bandTo786); _bandTo786.Dispose(); _bandTo786 = null; }
      if (_bandTo1000 != null) { _view.HighLowSeries.Remove(_bandTo1000); _bandTo1000.Dispose(); _bandTo1000 = null; }
      if (_bandTo1618 != null) { _view.HighLowSeries.Remove(_bandTo1618); _bandTo1618.Dispose(); _bandTo1618 = null; }
      if (_bandTo2618 != null) { _view.HighLowSeries.Remove(_bandTo2618); _bandTo2618.Dispose(); _bandTo2618 = null; }
      if (_autoFitSeries != null)
      {
        _view.StockSeries.Remove(_autoFitSeries);
        _autoFitSeries.Dispose();
        _autoFitSeries = null;
      }
      base._dispose();
    }

    /// <summary>
    /// Every property change that affects geometry ends here. It passes UpdateControlPoints to
    /// _beginConstruct rather than calling it directly.
    /// </summary>
    internal override void _updateLayout() // Update series after properties have been updated
    {
      _beginConstruct(UpdateControlPoints);
    }
    #endregion

    #region serie update functions
    /// <summary>
    /// Computes all levels as y3 plus range times a ratio, with range = y2 - y1. For y1 = 100, y2 =
    /// 110 and y3 = 105, range is 10, the lowest band spans 105 to 107.36, and the top band spans
    /// 121.18 to 131.18. When y2 is below y1, range is negative and the levels run downward from
    /// y3.
    /// </summary>
    private void UpdateBands(double x1, double x2, double x3, double y1, double y2, double y3)
    {
      double range = y2 - y1;
      // Picks the point order so the left end comes first. When the second point is left of the
      // third, bands run from x2 rightward, either to x3 or, with ExtendLines, to ten times the
      // axis maximum.
      if (x2 <= x3)
      {
        // Each band fills between two neighbouring levels: YLow is the lower ratio and YHigh is
        // the next one. Labels read these values back, so the order of ratios here must match
        // UpdateLabelPositions.
        _bandTo236.Points = new HighLowSeriesPoint[] {
          new HighLowSeriesPoint(x2, y3 + (range * 0.236), y3), // "0%"
          ExtendLines ? new HighLowSeriesPoint(_xAxis.Maximum * 10, y3 + (range * 0.236), y3) : new HighLowSeriesPoint(x3, y3 + (range * 0.236), y3)
        };
        _bandTo382.Points = new HighLowSeriesPoint[] {
          new HighLowSeriesPoint(x2, y3 + (range * 0.382), y3 + (range * 0.236)), // "23.6%"
          ExtendLines ? new HighLowSeriesPoint(_xAxis.Maximum * 10, y3 + (range * 0.382), y3 + (range * 0.236)) : new HighLowSeriesPoint(x3, y3 + (range * 0.382), y3 + (range * 0.236))
        };
        _bandTo500.Points = new HighLowSeriesPoint[] {
          new HighLowSeriesPoint(x2, y3 + (range * 0.5), y3 + (range * 0.382)), // "38.2%"
          ExtendLines ? new HighLowSeriesPoint(_xAxis.Maximum * 10, y3 + (range * 0.5), y3 + (range * 0.382)) : new HighLowSeriesPoint(x3, y3 + (range * 0.5), y3 + (range * 0.382))
        };
        _bandTo618.Points = new HighLowSeriesPoint[] {
          new HighLowSeriesPoint(x2, y3 + (range * 0.618), y3 + (range * 0.5) ), // "50%"
          ExtendLines ? new HighLowSeriesPoint(_xAxis.Maximum * 10, y3 + (range * 0.618), y3 + (range * 0.5)) : new HighLowSeriesPoint(x3, y3 + (range * 0.618), y3 + (range * 0.5))
        };
        _bandTo786.Points = new HighLowSeriesPoint[] {
          new HighLowSeriesPoint(x2, y3 + (range * 0.786), y3 + (range * 0.618)), // "61.8%"
          ExtendLines ? new HighLowSeriesPoint(_xAxis.Maximum * 10, y3 + (range * 0.786), y3 + (range * 0.618)) : new HighLowSeriesPoint(x3, y3 + (range * 0.786), y3 + (range * 0.618))
        };
        _bandTo1000.Points = new HighLowSeriesPoint[] {
          new HighLowSeriesPoint(x2,  y3 + range, y3 + (range * 0.786)), // "100%",
          ExtendLines ? new HighLowSeriesPoint(_xAxis.Maximum * 10,  y3 + range, y3 + (range * 0.786)) : new HighLowSeriesPoint(x3,  y3 + range, y3 + (range * 0.786))
        };
        _bandTo1618.Points = new HighLowSeriesPoint[] {
          new HighLowSeriesPoint(x2, y3 + (range * 1.618), y3 + range), // 161.8%",
          ExtendLines ? new HighLowSeriesPoint(_xAxis.Maximum * 10, y3 + (range * 1.618), y3 + range) : new HighLowSeriesPoint(x3, y3 + (range * 1.618), y3 + range)
        };
        _bandTo2618.Points = new HighLowSeriesPoint[] {
          new HighLowSeriesPoint(x2, y3 + (range * 2.618), y3 + (range * 1.618)), //261.8%",
          ExtendLines ? new HighLowSeriesPoint(_xAxis.Maximum * 10, y3 + (range * 2.618), y3 + (range * 1.618)) : new HighLowSeriesPoint(x3, y3 + (range * 2.618), y3 + (range * 1.618))
        };
      }
      else
      {
        // Here x3 lies left of x2, so the left end is x3, or -1000 with ExtendLines, and every
        // band ends at x2.
        _bandTo236.Points = new HighLowSeriesPoint[] {
          ExtendLines ? new HighLowSeriesPoint(-1000, y3 + (range * 0.236), y3) : new HighLowSeriesPoint(x3, y3 + (range * 0.236), y3),
        new HighLowSeriesPoint(x2, y3 + (range * 0.236), y3) // "0%"
      };
        _bandTo382.Points = new HighLowSeriesPoint[] {
          ExtendLines ? new HighLowSeriesPoint(-1000, y3 + (range * 0.382), y3 + (range * 0.236)) : new HighLowSeriesPoint(x3, y3 + (range * 0.382), y3 + (range * 0.236)),
        new HighLowSeriesPoint(x2, y3 + (range * 0.382), y3 + (range * 0.236)) // "23.6%"
      };
        _bandTo500.Points = new HighLowSeriesPoint[] {
          ExtendLines ? new HighLowSeriesPoint(-1000, y3 + (range * 0.5), y3 + (range * 0.382)): new HighLowSeriesPoint(x3, y3 + (range * 0.5), y3 + (range * 0.382)),

        new HighLowSeriesPoint(x2, y3 + (range * 0.5), y3 + (range * 0.382)) // "38.2%"
      };
        _bandTo618.Points = new HighLowSeriesPoint[] {
          ExtendLines ? new HighLowSeriesPoint(-1000, y3 + (range * 0.618), y3 + (range * 0.5)) : new HighLowSeriesPoint(x3, y3 + (range * 0.618), y3 + (range * 0.5) ),
          new HighLowSeriesPoint(x2, y3 + (range * 0.618), y3 + (range * 0.5) ) // "50%"
      };
        _bandTo786.Points = new HighLowSeriesPoint[] {
          ExtendLines ? new HighLowSeriesPoint(-1000, y3 + (range * 0.786), y3 + (range * 0.618)) : new HighLowSeriesPoint(x3, y3 + (range * 0.786), y3 + (range * 0.618)),
          new HighLowSeriesPoint(x2, y3 + (range * 0.786), y3 + (range * 0.618)) // "61.8%"
      };
        _bandTo1000.Points = new HighLowSeriesPoint[] {
          ExtendLines ? new HighLowSeriesPoint(-1000,  y3 + range, y3 + (range * 0.786)) : new HighLowSeriesPoint(x3,  y3 + range, y3 + (range * 0.786)),
          new HighLowSeriesPoint(x2,  y3 + range, y3 + (range * 0.786)) // "100%"
      };
        _bandTo1618.Points = new HighLowSeriesPoint[] {
          ExtendLines ? new HighLowSeriesPoint(-1000, y3 + (range * 1.618), y3 + range) : new HighLowSeriesPoint(x3, y3 + (range * 1.618), y3 + range),
          new HighLowSeriesPoint(x2, y3 + (range * 1.618), y3 + range) // 161.8%"
      };
        _bandTo2618.Points = new HighLowSeriesPoint[] {
          ExtendLines ? new HighLowSeriesPoint(-1000, y3 + (range * 2.618), y3 + (range * 1.618)): new HighLowSeriesPoint(x3, y3 + (range * 2.618), y3 + (range * 1.618)),
          new HighLowSeriesPoint(x2, y3 + (range * 2.618), y3 + (range * 1.618)) //261.8%"
      };
      }
    }

    /// <summary>
    /// Snaps each point's Y to the value at its rounded X index in values. For a 10-element array,
    /// X = 3.4 reads values[3] and X = 8.6 reads values[9], while X = 9.6 is past the last index
    /// and keeps the control point's own Y. A null array keeps all three control point Y values.
    /// </summary>
    internal void CalculateMagneticPoints(double[] values)
    {
      ControlPoint p1 = _controlPoints[0], p2 = _controlPoints[1], p3 = _controlPoints[2];
      double y1 = p1.Y, y2 = p2.Y, y3 = p3.Y;
      if (values != null)
      {
        if (p1.X >= 0 && p1.X <= values.Length - 1) { y1 = values[(int)Math.Round(p1.X)]; }
        if (p2.X >= 0 && p2.X <= values.Length - 1) { y2 = values[(int)Math.Round(p2.X)]; }
        if (p3.X >= 0 && p3.X <= values.Length - 1) { y3 = values[(int)Math.Round(p3.X)]; }
      }
      // The snapped values go only into the base line and bands; the control points keep their own
      // Y values.
      _fiboBase.Points = new SeriesPoint[] {
        new SeriesPoint(p1.X, y1),
        new SeriesPoint(p2.X, y2),
        new SeriesPoint(p3.X, y3)
      };
      this.UpdateBands(p1.X, p2.X, p3.X, y1, y2, y3);
    }

    /// <summary>
    /// Requires a full three-point base line. Labels sit at the second point's X, and each one
    /// takes its Y from the YLow of the band above its level, so this method depends on the ratio
    /// order in UpdateBands.
    /// </summary>
    internal void UpdateLabelPositions()
    {
      if (_fiboBase.PointCount > 0)
      {
        // When the second and third points share an X or a Y value, the labels are left where they
        // are.
        if (_fiboBase.Points[1].X != _fiboBase.Points[2].X && _fiboBase.Points[1].Y != _fiboBase.Points[2].Y)
        {
          _label1618.XValue = _label786.XValue = _label1000.XValue = _label2618.XValue = _label618.XValue = _label500.XValue = _label382.XValue = _label236.XValue = _label0.XValue = _fiboBase.Points[1].X;
          _label0.YValue = _fiboBase.Points[2].Y;
          // Points[0] of a band is at the left end in one branch of UpdateBands and at x2 in the
          // other. YLow and YHigh are equal at both ends, so either gives the right level.
          _label236.YValue = _bandTo382.Points[0].YLow;
          _label382.YValue = _bandTo500.Points[0].YLow;
          _label500.YValue = _bandTo618.Points[0].YLow;
          _label618.YValue = _bandTo786.Points[0].YLow;
          _label786.YValue = _bandTo1000.Points[0].YLow;
          _label1000.YValue = _bandTo1618.Points[0].YLow;
          _label1618.YValue = _bandTo2618.Points[0].YLow;
          // The top level has no band above it, so its value comes from the top band's YHigh.
          _label2618.YValue = _bandTo2618.Points[0].YHigh;
          if (ShowPrices)
          {
            // Each text is built as a prefix, the Y value formatted with the shared format string,
            // and a suffix, all taken from xwjxh.xbuyj.
            _label0.Label.Text = xwjxh.xbuyj(9374) + _label0.YValue.ToString(xwjxh.xbuyj(9387)) + xwjxh.xbuyj(9393);
            _label236.Label.Text = xwjxh.xbuyj(9399) + _label236.YValue.ToString(xwjxh.xbuyj(9387)) + xwjxh.xbuyj(9393);
            _label382.Label.Text = xwjxh.xbuyj(9406) + _label382.YValue.ToString(xwjxh.xbuyj(9387)) + xwjxh.xbuyj(9393);
            _label500.Label.Text = xwjxh.xbuyj(9409) + _label500.YValue.ToString(xwjxh.xbuyj(9387)) + xwjxh.xbuyj(9393);
            _label618.Label.Text = xwjxh.xbuyj(9418) + _label618.YValue.ToString(xwjxh.xbuyj(9387)) + xwjxh.xbuyj(9393);
            _label786.Label.Text = xwjxh.xbuyj(9421) + _label786.YValue.ToString(xwjxh.xbuyj(9387)) + xwjxh.xbuyj(9393);
            _label1000.Label.Text = xwjxh.xbuyj(9247) + _label1000.YValue.ToString(xwjxh.xbuyj(9387)) + xwjxh.xbuyj(9393);
            _label1618.Label.Text = xwjxh.xbuyj(9249) + _label1618.YValue.ToString(xwjxh.xbuyj(9387)) + xwjxh.xbuyj(9393);
            _label2618.Label.Text = xwjxh.xbuyj(9257) + _label2618.YValue.ToString(xwjxh.xbuyj(9387)) + xwjxh.xbuyj(9393);
          }
          // Checking only _label0 works because all nine labels share one visibility and are
          // switched on together.
          if (!_label0.Visible) // otherwise the labels don't show on first view
          {
            _label2618.Visible = _label1618.Visible = _label1000.Visible = _label786.Visible = _label618.Visible = _label500.Visible = _label382.Visible = _label236.Visible = _label0.Visible = true;
          }
        }
      }
    }

    /// <summary>
    /// Puts back the fill colours that InitSeries gives each band, for both normal and reverse
    /// fills.
    /// </summary>
    internal void ResetBandColors()
    {
      _bandTo236.Fill.Color = Color.FromArgb(40, 250, 50, 10);
      _bandTo236.ReverseFill.Color = Color.FromArgb(40, 250, 50, 10);
      _bandTo382.Fill.Color = Color.FromArgb(40, 250, 200, 50);
      _bandTo382.ReverseFill.Color = Color.FromArgb(40, 250, 200, 50);
      _bandTo500.Fill.Color = Color.FromArgb(40, 100, 250, 50);
      _bandTo500.ReverseFill.Color = Color.FromArgb(40, 100, 250, 50);
      _bandTo618.Fill.Color = Color.FromArgb(40, 50, 250, 250);
      _bandTo618.ReverseFill.Color = Color.FromArgb(40, 50, 250, 250);
      _bandTo786.Fill.Color = Color.FromArgb(40, 50, 100, 250);
      _bandTo786.ReverseFill.Color = Color.FromArgb(40, 50, 100, 250);
      _bandTo1000.Fill.Color = Color.FromArgb(40, 50, 10, 100);
      _bandTo1000.ReverseFill.Color = Color.FromArgb(40, 50, 10, 100);
      _bandTo1618.Fill.Color = Color.FromArgb(40, 150, 10, 150);
      _bandTo1618.ReverseFill.Color = Color.FromArgb(40, 150, 10, 150);
      _bandTo2618.Fill.Color = Color.FromArgb(40, 250, 50, 10);
      _bandTo2618.ReverseFill.Color = Color.FromArgb(40, 250, 50, 10);
    }
    #endregion serie update functions

    #region properties

    [Description("When enabled, extends the Fibonacci levels to the edge of the chart.")]
    [DefaultValue(false)]
    public bool ExtendLines
    {
      get { return _extendLines; }
      // Like every setter below, it stores the field at once. It updates the series only after
      // InitSeries has built them; before that, InitSeries picks up the stored field.
      set
      {
        _extendLines = value;
        if (_fiboBase != null && _bandTo236 != null && _bandTo500 != null && _bandTo618 != null && _bandTo786 != null)
        {
          // Recomputes the bands from the raw control point values and then runs the usual layout
          // update.
          _beginConstruct(UpdateExtendLines);
        }
      }
    }

    [Description("When enabled, the labels show also the price values.")]
    [DefaultValue(true)]
    public bool ShowPrices
    {
      get { return _showPrices; }
      set
      {
        _showPrices = value;
        if (_fiboBase != null && _bandTo236 != null && _bandTo500 != null && _bandTo618 != null && _bandTo786 != null)
        {
          // The texts only change while prices are off. When prices are on, the layout pass below
          // leads to new label texts holding prices.
          _beginConstruct(() =>
          {
            // Plain texts are set only when prices are turned off. When they are turned on, _updateLayout
            // and the later label placement fill in the prices.
            if (!_showPrices)
            {
              _label0.Label.Text = xwjxh.xbuyj(9288);
              _label236.Label.Text = xwjxh.xbuyj(9294);
              _label382.Label.Text = xwjxh.xbuyj(9299);
              _label500.Label.Text = xwjxh.xbuyj(9300);
              _label618.Label.Text = xwjxh.xbuyj(9307);
              _label786.Label.Text = xwjxh.xbuyj(9308);
              _label1000.Label.Text = xwjxh.xbuyj(9313);
              _label1618.Label.Text = xwjxh.xbuyj(9320);
              _label2618.Label.Text = xwjxh.xbuyj(9330);
            }
            _updateLayout(); // update again
          });
        }
      }
    }

    /// <summary> Gets or sets the color of the trend line and the retracements. </summary>
    [Description("Gets or sets the color of the trend line and the retracements.")]
    public Color LineColor
    {
      get { return _lineColor; }
      set
      {
        _lineColor = value;
        if (_fiboBase != null && _bandTo236 != null && _bandTo500 != null && _bandTo618 != null && _bandTo786 != null)
        {
          // The lambda captures value rather than reading _lineColor when it runs, so it applies
          // the colour given to this call.
          _beginConstruct(() =>
          {
            ChartRoutines.UpdateLineAndControlPointStyle(_fiboBase, LineWidth, value);
            _bandTo236.LineStyleLow.Color = value;
            // Sets the low line of the lowest band and the high line of all eight bands, covering
            // all nine level lines.
            _bandTo236.LineStyleHigh.Color = _bandTo500.LineStyleHigh.Color = _bandTo618.LineStyleHigh.Color = _bandTo786.LineStyleHigh.Color = value;
            _bandTo382.LineStyleHigh.Color = _bandTo1000.LineStyleHigh.Color = _bandTo1618.LineStyleHigh.Color = _bandTo2618.LineStyleHigh.Color = value;
          });
        }
      }
    }

    /// <summary> Gets or sets the line width of the trend line and the retracements. </summary>
    [Description("Gets or sets the line width of the trend line and the retracements.")]
    [DefaultValue(DefaultLineWidth)]
    public double LineWidth
    {
      get { return _lineWidth; }
      set
      {
        _lineWidth = value;
        if (_fiboBase != null && _bandTo236 != null && _bandTo500 != null && _bandTo618 != null && _bandTo786 != null)
        {
          _beginConstruct(() =>
          {
            ChartRoutines.UpdateLineAndControlPointStyle(_fiboBase, value, LineColor);
            _bandTo236.LineStyleLow.Width = value;
            // Widths follow the same nine lines as the colour setter: the low line of the lowest
            // band and every band's high line.
            _bandTo236.LineStyleHigh.Width = _bandTo500.LineStyleHigh.Width = _bandTo618.LineStyleHigh.Width = _bandTo786.LineStyleHigh.Width = value;
            _bandTo382.LineStyleHigh.Width = _bandTo1000.LineStyleHigh.Width = _bandTo1618.LineStyleHigh.Width = _bandTo2618.LineStyleHigh.Width = value;
          });
        }
      }
    }

    [Description("Show colored fills between the Fibonacci lines. If disabled, only the lines are visible.")]
    [DefaultValue(true)]
    public bool FillEnabled
    {
      get { return _fillEnabled; }
      set
      {
        _fillEnabled = value;
        if (_fiboBase != null && _bandTo236 != null && _bandTo500 != null && _bandTo618 != null && _bandTo786 != null)
        {
          _beginConstruct(() =>
          {
            // Switches both the normal and the reverse fill of all eight bands, so a band drawn
            // upside down also follows the setting.
            if (_fillEnabled == false)
            {
              _bandTo236.Fill.Style = _bandTo236.ReverseFill.Style = _bandTo382.Fill.Style = _bandTo382.ReverseFill.Style = _bandTo500.Fill.Style = _bandTo500.ReverseFill.Style = _bandTo618.Fill.Style = _bandTo618.ReverseFill.Style = _bandTo786.Fill.Style = _bandTo786.ReverseFill.Style = _bandTo1000.Fill.Style = _bandTo1000.ReverseFill.Style = _bandTo1618.Fill.Style = _bandTo1618.ReverseFill.Style = _bandTo2618.Fill.Style = _bandTo2618.ReverseFill.Style = RectFillStyle.None;
            }
            else
            {
              _bandTo236.Fill.Style = _bandTo236.ReverseFill.Style = _bandTo382.Fill.Style = _bandTo382.ReverseFill.Style = _bandTo500.Fill.Style = _bandTo500.ReverseFill.Style = _bandTo618.Fill.Style = _bandTo618.ReverseFill.Style = _bandTo786.Fill.Style = _bandTo786.ReverseFill.Style = _bandTo1000.Fill.Style = _bandTo1000.ReverseFill.Style = _bandTo1618.Fill.Style = _bandTo1618.ReverseFill.Style = _bandTo2618.Fill.Style = _bandTo2618.ReverseFill.Style = RectFillStyle.ColorOnly;
            }
          });
        }
      }
    }

    /// <summary> Gets or sets the color of the labels. </summary>
    [Description("Gets or sets the color of the labels.")]
    public Color LabelColor
    {
      get { return _labelColor; }
      set
      {
        _labelColor = value;
        if (_fiboBase != null && _bandTo236 != null && _bandTo500 != null && _bandTo618 != null && _bandTo786 != null)
        {
          _beginConstruct(() =>
          {
            // Only the label text colour changes; the zero-sized symbols stay invisible.
            _label0.Label.Color = _label236.Label.Color = _label382.Label.Color = _label500.Label.Color = _label618.Label.Color = _label786.Label.Color = _label1000.Label.Color = _label1618.Label.Color = _label2618.Label.Color = value;
          });
        }
      }
    }

    [Description("Label distance to the Fibonacci lines in pixels.")]
    [DefaultValue(typeof(int), "10")]
    public int LabelDistance
    {
      get { return _labelDistance; }
      set
      {
        _labelDistance = value;
        if (_fiboBase != null && _bandTo236 != null && _bandTo500 != null && _bandTo618 != null && _bandTo786 != null)
        {
          _beginConstruct(() =>
          {
            // Offsets are negated the same way as in CreateLabel. The layout update that follows
            // places the labels again.
            _label0.Offset.Y = _label236.Offset.Y = _label382.Offset.Y = _label500.Offset.Y = _label618.Offset.Y = _label786.Offset.Y = _label1000.Offset.Y = _label1618.Offset.Y = _label2618.Offset.Y = -value;
            _updateLayout();
          });
        }
      }
    }

    /// <summary> Fibonacci Extension is attached to the nearest OHLC-data value in vertical direction. </summary>
    [Description("Fibonacci Retracement is attached to the nearest OHLC-data value in vertical direction.")]
    [DefaultValue(false)]
    public bool Magnetic
    {
      get { return _magnetic; }
      set
      {
        _magnetic = value;
        if (_fiboBase != null && _bandTo236 != null && _bandTo500 != null && _bandTo618 != null && _bandTo786 != null)
        {
          // Toggling Magnetic only triggers a layout pass. UpdateControlPoints then decides
          // whether to write the points itself or leave them to CalculateMagneticPoints.
          _beginConstruct(this.UpdateMagnetic);
        }
      }
    }

    [Description("Fibonacci lines are clipped outside the main segment, and not shown on segment indicators.")]
    [DefaultValue(false)]
    public bool LimitYToStackSegment
    {
      get { return _limitYToStackSegment; }
      set
      {
        _limitYToStackSegment = value;
        if (_fiboBase != null && _bandTo236 != null && _bandTo500 != null && _bandTo618 != null && _bandTo786 != null)
        {
          _beginConstruct(() =>
          {
            // Sets the value on the base line, the label carrier and all eight bands at once, so
            // the whole drawing clips the same way.
            _fiboBase.LimitYToStackSegment = _autoFitSeries.LimitYToStackSegment =
              _bandTo236.LimitYToStackSegment = _bandTo382.LimitYToStackSegment = _bandTo500.LimitYToStackSegment =
                _bandTo618.LimitYToStackSegment = _bandTo786.LimitYToStackSegment = _bandTo1000.LimitYToStackSegment =
                  _bandTo1618.LimitYToStackSegment = _bandTo2618.LimitYToStackSegment = value;
          });
        }
      }
    }
    #endregion properties

    #region helper

    /// <summary>
    /// Sets visibility by drawing state and then refreshes geometry. In Start, everything is
    /// hidden. In Resizing, only the first point and the line show while the tool is being placed.
    /// In all other states, all three points show.
    /// </summary>
    private void UpdateControlPoints()
    {
      var p1 = _controlPoints[0];
      var p2 = _controlPoints[1];
      var p3 = _controlPoints[2];
      if (_state == DrawingToolState.Start)
      {
        p1.Visible = p2.Visible = p3.Visible = false;
        _fiboBase.Visible = false;
      }
      else if (_state == DrawingToolState.Resizing)
      {
        p1.Visible = true;
        p2.Visible = p3.Visible = false;
        _fiboBase.Visible = true;
      }
      else
      {
        p1.Visible = p2.Visible = p3.Visible = true;
        _fiboBase.Visible = true;
      }
      // Geometry is skipped while the first two points coincide, since range would be zero and all
      // nine levels would collapse onto y3.
      if (p1.X != p2.X || p1.Y != p2.Y)
      {
        // While resizing, only the base line follows the points; bands and the calculation update
        // wait until resizing ends.
        if (_state == DrawingToolState.Resizing)
        {
          _fiboBase.Points = new SeriesPoint[] {
            new SeriesPoint( p1.X,  p1.Y),
            new SeriesPoint( p2.X,  p2.Y),
            new SeriesPoint( p3.X,  p3.Y)
          };
        }
        else
        {
          // When Magnetic is on, this branch leaves points and bands alone. They come from CalculateMagneticPoints,
          // which snaps to data values, after the calculation update below.
          if (this.Magnetic == false)
          {
            _fiboBase.Points = new SeriesPoint[] {
              new SeriesPoint(p1.X, p1.Y),
              new SeriesPoint(p2.X, p2.Y),
              new SeriesPoint(p3.X, p3.Y)
            };
            this.UpdateBands(p1.X, p2.X, p3.X, p1.Y, p2.Y, p3.Y);
          }
          // Runs whether or not Magnetic is on; the update it requests is where snapped values and
          // label placement can follow.
          Update(DrawingToolsUpdateFlags.Calculations); // update follower calculation
        }
      }
    }

    /// <summary>
    /// Uses the unsnapped control point Y values for the bands; the layout pass after it refreshes
    /// visibility and geometry.
    /// </summary>
    private void UpdateExtendLines()
    {
      this.UpdateBands(_controlPoints[0].X, _controlPoints[1].X, _controlPoints[2].X,
        _controlPoints[0].Y, _controlPoints[1].Y, _controlPoints[2].Y);
      _updateLayout();
    }

    /// <summary>
    /// Triggers a layout pass only; UpdateControlPoints reads the current Magnetic value to decide
    /// how to write the points.
    /// </summary>
    private void UpdateMagnetic()
    {
      _updateLayout();
    }
    #endregion helper
  }
}
