/*
 * Draws a regression channel on a trading chart. It fits a main trend line to the samples whose X
 * lies between two user-placed control points, then adds two bound lines above and below it,
 * optional extension lines running far to the right, and two translucent polygons filling the
 * bands. ConfigureForTrader picks the axes and calls _Create, which builds all eight series and
 * both control points; until then every series field is null, so the property-change callbacks
 * only store their values. SetDisplayPoints copies the control points into the main line and
 * requests a calculation update. _SampleRelatedUpdate, given all sample X and Y values, refits
 * every line and, when extensions are shown, hands off to _ChartWidthBasedUpdate. ResetDrawingTool
 * removes and disposes every series and nulls the fields again.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.DrawingTools
{
  /// <summary>
  /// Linear regression channel drawing tool.
  /// </summary>
  public class LinearRegressionChannel : DrawingTool
  {
    /// <summary>
    /// Holds the two control points and the event markers; after a sample update its two points are
    /// the fitted Y values at the left and right ends of the control-point X range.
    /// </summary>
    private FreeformPointLineSeries _MainLine;
    /// <summary>
    /// Bound lines cover the same X range as the main line with a constant offset, so they stay
    /// parallel to it; for the Line channel type they are left empty.
    /// </summary>
    private FreeformPointLineSeries _UpperBoundLine;
    private FreeformPointLineSeries _LowerBoundLine;
    /// <summary>
    /// Each extension starts at the right end of its matching line and continues with the main
    /// line's slope out to ten times the first X axis maximum; visibility follows ShowExtensions.
    /// </summary>
    private FreeformPointLineSeries _MainLineExtension;
    private FreeformPointLineSeries _UpperBoundLineExtension;
    private FreeformPointLineSeries _LowerBoundLineExtension;
    /// <summary>
    /// Top fill covers the band between the upper bound and the main line, bottom fill the band
    /// between the main line and the lower bound; visibility follows FillEnabled.
    /// </summary>
    private PolygonSeries _TopPolygonSeries;
    private PolygonSeries _BottomPolygonSeries;

    private const double _DEFAULT_LINE_WIDTH = 2;
    /// <summary>
    /// Multiplier applied to the standard deviation for the StandardDeviations channel type.
    /// </summary>
    private const double _DEFAULT_NUMBER_OF_STANDARD_DEVIATIONS = 1;

    /// <summary>
    /// Initializes a new instance of the LinearRegressionChannel class.
    /// </summary>
    public LinearRegressionChannel() : base()
    {
      // Stored as a local value before any series exists, so the change callback returns at its
      // null check; _Create reads it later when styling the lines.
      this.LineColor = Definitions.AppearanceSettings.LineSeriesColor;
    }
    
    #region Creation and disposing

    /// <summary>
    /// Alpha 40 out of 255 makes both band fills mostly transparent; _Create and _ResetFillColors
    /// share it so a reset gives the same look as creation.
    /// </summary>
    private const byte _DEFAULT_FILL_ALPHA = 40;

    #region Create

    /// <summary>
    /// Builds the series on _chart, _axisX and _axisY, so it must run only after ConfigureForTrader
    /// has set those axes. Every series is tagged with this tool, kept out of the legend and
    /// excluded from auto-fit, so adding the channel never rescales the axes. Each series is
    /// registered with the chart's matching collection as soon as it is configured.
    /// </summary>
    private void _Create()
    {
      _MainLine = new FreeformPointLineSeries(_chart, _axisX, _axisY);
      _MainLine.Tag = this;
      _MainLine.AllowUserInteraction = true;
      _MainLine.Highlight = Highlight.Simple;
      _MainLine.ShowInLegendBox = false;
      _MainLine.IncludeInAutoFit = false;
      _MainLine.LimitYToStackSegment = LimitYToStackSegment;
      _chart.FreeformPointLineSeries.Add(_MainLine);    

      _UpperBoundLine = new FreeformPointLineSeries(_chart, _axisX, _axisY);
      _UpperBoundLine.Tag = this;
      _UpperBoundLine.AllowUserInteraction = true;
      _UpperBoundLine.Highlight = Highlight.Simple;
      _UpperBoundLine.ShowInLegendBox = false;
      _UpperBoundLine.IncludeInAutoFit = false;
      // Bound and extension lines take colour and width directly from the properties; the main
      // line gets them from the styling call at the end instead.
      _UpperBoundLine.LineStyle.Color = this.LineColor;
      _UpperBoundLine.LineStyle.Width = (float) this.LineWidth;
      
      _UpperBoundLine.LimitYToStackSegment = LimitYToStackSegment;
      _chart.FreeformPointLineSeries.Add(_UpperBoundLine);

      _LowerBoundLine = new FreeformPointLineSeries(_chart, _axisX, _axisY);
      _LowerBoundLine.Tag = this;
      _LowerBoundLine.AllowUserInteraction = true;
      _LowerBoundLine.Highlight = Highlight.Simple;
      _LowerBoundLine.ShowInLegendBox = false;
      _LowerBoundLine.IncludeInAutoFit = false;
      _LowerBoundLine.LineStyle.Color = this.LineColor;
      _LowerBoundLine.LineStyle.Width = (float) this.LineWidth;
      
      _LowerBoundLine.LimitYToStackSegment = LimitYToStackSegment;
      _chart.FreeformPointLineSeries.Add(_LowerBoundLine);
      
      _MainLineExtension = new FreeformPointLineSeries(_chart, _axisX, _axisY);
      _MainLineExtension.Tag = this;
      _MainLineExtension.AllowUserInteraction = true;
      _MainLineExtension.Highlight = Highlight.Simple;
      _MainLineExtension.ShowInLegendBox = false;
      _MainLineExtension.IncludeInAutoFit = false;
      _MainLineExtension.LineStyle.Color = this.LineColor;
      _MainLineExtension.LineStyle.Width = (float) this.LineWidth;
      _MainLineExtension.LineStyle.Pattern = LinePattern.Solid;
      _MainLineExtension.LimitYToStackSegment = LimitYToStackSegment;
      // Initial visibility comes from ShowExtensions; _OnShowExtensionsPropertyChanged keeps all
      // three extensions in step afterwards.
      _MainLineExtension.Visible = this.ShowExtensions;
      _chart.FreeformPointLineSeries.Add(_MainLineExtension);    

      _UpperBoundLineExtension = new FreeformPointLineSeries(_chart, _axisX, _axisY);
      _UpperBoundLineExtension.Tag = this;
      _UpperBoundLineExtension.AllowUserInteraction = true;
      _UpperBoundLineExtension.Highlight = Highlight.Simple;
      _UpperBoundLineExtension.ShowInLegendBox = false;
      _UpperBoundLineExtension.IncludeInAutoFit = false;
      _UpperBoundLineExtension.LineStyle.Color = this.LineColor;
      _UpperBoundLineExtension.LineStyle.Width = (float) this.LineWidth;
      _UpperBoundLineExtension.LineStyle.Pattern = LinePattern.Solid;      
      _UpperBoundLineExtension.LimitYToStackSegment = LimitYToStackSegment;
      _UpperBoundLineExtension.Visible = this.ShowExtensions;
      _chart.FreeformPointLineSeries.Add(_UpperBoundLineExtension);

      _LowerBoundLineExtension = new FreeformPointLineSeries(_chart, _axisX, _axisY);
      _LowerBoundLineExtension.Tag = this;
      _LowerBoundLineExtension.AllowUserInteraction = true;
      _LowerBoundLineExtension.Highlight = Highlight.Simple;
      _LowerBoundLineExtension.ShowInLegendBox = false;
      _LowerBoundLineExtension.IncludeInAutoFit = false;
      _LowerBoundLineExtension.LineStyle.Color = this.LineColor;
      _LowerBoundLineExtension.LineStyle.Width = (float) this.LineWidth;
      _LowerBoundLineExtension.LineStyle.Pattern = LinePattern.Solid;      
      _LowerBoundLineExtension.LimitYToStackSegment = LimitYToStackSegment;
      _LowerBoundLineExtension.Visible = this.ShowExtensions;
      _chart.FreeformPointLineSeries.Add(_LowerBoundLineExtension);

      _TopPolygonSeries = new PolygonSeries(_chart, _axisX, _axisY);
      _TopPolygonSeries.Tag = this;
      // Fills take no user interaction and draw no border, so only their solid colour shows.
      _TopPolygonSeries.AllowUserInteraction = false;
      _TopPolygonSeries.BorderVisible = false;
      _TopPolygonSeries.Fill.GradientFill = GradientFill.Solid;
      // Blue-tinted top fill and red-tinted bottom fill, both at the shared alpha.
      _TopPolygonSeries.Fill.Color = Color.FromArgb(_DEFAULT_FILL_ALPHA, 50, 50, 150);
      _TopPolygonSeries.ShowInLegendBox = false;
      _TopPolygonSeries.IncludeInAutoFit = false;
      _TopPolygonSeries.Visible = this.FillEnabled;
      _TopPolygonSeries.LimitYToStackSegment = LimitYToStackSegment;
      _chart.PolygonSeries.Add(_TopPolygonSeries);

      _BottomPolygonSeries = new PolygonSeries(_chart, _axisX, _axisY);
      _BottomPolygonSeries.Tag = this;
      _BottomPolygonSeries.AllowUserInteraction = false;
      _BottomPolygonSeries.BorderVisible = false;
      _BottomPolygonSeries.Fill.GradientFill = GradientFill.Solid;
      _BottomPolygonSeries.Fill.Color = Color.FromArgb(_DEFAULT_FILL_ALPHA, 150, 50, 50);
      _BottomPolygonSeries.ShowInLegendBox = false;
      _BottomPolygonSeries.IncludeInAutoFit = false;
      _BottomPolygonSeries.Visible = this.FillEnabled;
      _BottomPolygonSeries.LimitYToStackSegment = LimitYToStackSegment;
      _chart.PolygonSeries.Add(_BottomPolygonSeries);

      // Both control points are bound to the main line. _SampleRelatedUpdate and
      // _ChartWidthBasedUpdateReal read ControlPoints[0] and [1] by index, so exactly these two
      // must be present in this order.
      ControlPoint cp1 = new ControlPoint();
      cp1.Init(this, _MainLine);
      ControlPoint cp2 = new ControlPoint();
      cp2.Init(this, _MainLine);
      ControlPoints.Add(cp1);
      ControlPoints.Add(cp2);
      // Applies width and colour to the main line together with its control points.
      ChartRoutines.UpdateLineAndControlPointStyle(_MainLine, (float) this.LineWidth, this.LineColor);
    }

    #endregion

    internal override void ConfigureForTrader(TradingChart parent)
    {
      // Without a main X axis the tool is left unconfigured and no series are created, so all
      // series fields stay null.
      if (parent.xAxisMain == null) return;
      base.ConfigureForTrader(parent);
      _axisX = _trader.xAxisMain;
      _axisY = _trader.TraderYAxisFromDrawingTool(this);
      // _Create depends on both axes, so it runs last.
      _Create();
    }

    internal override System.Collections.Generic.List<SeriesEventMarker> GenerateMarkers()
    {
      // Returns the main line's own marker list; valid only while the series exist, because
      // _MainLine is null before _Create and after ResetDrawingTool.
      return this._MainLine.SeriesEventMarkers;
    }

    /// <summary>
    /// Each series is removed from its chart collection before Dispose and its field is nulled, so
    /// a repeated reset or a later property callback sees null and skips it; the base reset runs
    /// only after all eight are gone.
    /// </summary>
    internal override void ResetDrawingTool()
    {
      if (_MainLine != null)
      {
        // Markers live on the main line only, so only it needs them cleared.
        _MainLine.SeriesEventMarkers.Clear();
        _chart.FreeformPointLineSeries.Remove(_MainLine);
        _MainLine.Dispose();
        _MainLine = null;
      }
      if (_UpperBoundLine != null)
      {
        _chart.FreeformPointLineSeries.Remove(_UpperBoundLine);
        _UpperBoundLine.Dispose();
        _UpperBoundLine = null;
      }
      if (_LowerBoundLine != null)
      {
        _chart.FreeformPointLineSeries.Remove(_LowerBoundLine);
        _LowerBoundLine.Dispose();
        _LowerBoundLine = null;
      }
      if (_MainLineExtension != null)
      {
        _chart.FreeformPointLineSeries.Remove(_MainLineExtension);
        _MainLineExtension.Dispose();
        _MainLineExtension = null;
      }
      if (_UpperBoundLineExtension != null)
      {
        _chart.FreeformPointLineSeries.Remove(_UpperBoundLineExtension);
        _UpperBoundLineExtension.Dispose();
        _UpperBoundLineExtension = null;
      }
      if (_LowerBoundLineExtension != null)
      {
        _chart.FreeformPointLineSeries.Remove(_LowerBoundLineExtension);
        _LowerBoundLineExtension.Dispose();
        _LowerBoundLineExtension = null;
      }
      if (_TopPolygonSeries != null)
      {
        _chart.PolygonSeries.Remove(_TopPolygonSeries);
        _TopPolygonSeries.Dispose();
        _TopPolygonSeries = null;
      }
      if (_BottomPolygonSeries != null)
      {
        _chart.PolygonSeries.Remove(_BottomPolygonSeries);
        _BottomPolygonSeries.Dispose();
        _BottomPolygonSeries = null;
      }
      base.ResetDrawingTool();
    }

    #endregion

    internal override void SetDisplayPoints()
    {
      // Runs the control-point sync through PerformToolAction, the same way every property
      // callback wraps its changes.
      this.PerformToolAction(_ChartWidthBasedUpdateReal);
    }
    
    /// <summary>
    /// Sample related update.
    /// </summary>
    /// <param name="allSamples">All sample value X</param>
    /// <param name="allSamplesY">All sample value Y</param>
    internal void _SampleRelatedUpdate(double[] allSamples, double[] allSamplesY)
    {
      // allSamples and allSamplesY are read with the same index, so allSamplesY must be at least
      // as long as allSamples.
      ControlPoint cp1 = ControlPoints[0];
      ControlPoint cp2 = ControlPoints[1];

      System.Collections.Generic.List<double> samples = new System.Collections.Generic.List<double>();
      System.Collections.Generic.List<double> samplesY = new System.Collections.Generic.List<double>();

      // Control points can be placed in either order; taking min and max gives the same range
      // whichever one is further right.
      double minX = Math.Min(cp1.X, cp2.X);
      double maxX = Math.Max(cp1.X, cp2.X);

      for (int i = 0; i < allSamples.Length; i++)
      {
        // Both ends are inclusive, so a sample whose X equals a control point's X takes part in
        // the fit.
        if (allSamples[i] >= minX && allSamples[i] <= maxX)
        {
          samples.Add(allSamples[i]);
          samplesY.Add(allSamplesY[i]);
        }
      }

      // Everything is cleared first, so with fewer than two samples in range the whole channel
      // disappears rather than keeping stale geometry.
      _MainLine.Clear();
      _UpperBoundLine.Clear();
      _LowerBoundLine.Clear();
      _MainLineExtension.Clear();
      _UpperBoundLineExtension.Clear();
      _LowerBoundLineExtension.Clear();
      _TopPolygonSeries.Clear();
      _BottomPolygonSeries.Clear();
      if (samples.Count > 1)
      {
        // factors[0] and factors[1] are used as the fitted Y at minX and maxX, the two evaluation
        // points passed in.
        double[] factors = MathRoutines.LinearRegression(samples.ToArray(), samplesY.ToArray(), new double[] { minX, maxX });
        // Taken over the in-range Y values; because each bound below adds one constant at both
        // ends, the bounds keep the main line's slope.
        double standardDeviation = MathRoutines.StandardDeviation(samplesY.ToArray());

        _MainLine.Points = new SeriesPoint[] { new SeriesPoint(minX, factors[0]), new SeriesPoint(maxX, factors[1]) };

        if (this.ChannelType == LinearRegressionChannelType.StandardDeviations)
        {
          // Example: factors 10 and 20, standardDeviation 2, NumberOfStandardDeviations 1.5 gives
          // an upper line from 13 to 23 and a lower line from 7 to 17.
          _UpperBoundLine.Points = new SeriesPoint[] { new SeriesPoint(minX, factors[0] + this.NumberOfStandardDeviations * standardDeviation), 
                                                       new SeriesPoint(maxX, factors[1] + this.NumberOfStandardDeviations * standardDeviation) };
          _LowerBoundLine.Points = new SeriesPoint[] { new SeriesPoint(minX, factors[0] - this.NumberOfStandardDeviations * standardDeviation), 
                                                       new SeriesPoint(maxX, factors[1] - this.NumberOfStandardDeviations * standardDeviation) };
          // With extensions on, _ChartWidthBasedUpdate builds longer fills that reach the far X,
          // so the short minX..maxX fills are built only here.
          if (!this.ShowExtensions)
          {
            // Vertices run upper start, upper end, main end, main start, walking around the band's
            // outline so the polygon does not cross itself; the bottom fill walks main then lower
            // the same way.
            _TopPolygonSeries.Points = new PointDouble2D[] { new PointDouble2D(minX, _UpperBoundLine.Points[0].Y), new PointDouble2D(maxX, _UpperBoundLine.Points[1].Y), 
                                                             new PointDouble2D(maxX, factors[1]), new PointDouble2D(minX, factors[0])};
	          _BottomPolygonSeries.Points = new PointDouble2D[] { new PointDouble2D(minX, factors[0]), new PointDouble2D(maxX, factors[1]), 
                                                                new PointDouble2D(maxX, _LowerBoundLine.Points[1].Y), new PointDouble2D(minX, _LowerBoundLine.Points[0].Y)};
          }
        }
        else if (this.ChannelType == LinearRegressionChannelType.RaffChannel)
        { 
          // Width is the largest absolute vertical distance from any in-range sample to the line
          // a*x+b. Example: a = 1, b = 1 and samples (0,1), (1,3), (2,2) give distances 0, 1 and
          // 1, so the width is 1.
          double a;
          double b;
          MathRoutines.LinearFitSolveFactors(samples.ToArray(), samplesY.ToArray(), out a, out b);

          // Starting at 0 means that if every sample lies on the fitted line, the width stays 0
          // and both bounds coincide with the main line.
          double channelWidth = 0;
          for (int i = 0; i < samples.Count; i++)
          {
            if (Math.Abs(samplesY[i] - (a * samples[i] + b)) > channelWidth)
            {
              channelWidth = Math.Abs(samplesY[i] - (a * samples[i] + b));
            }
          }

          // The same width is added and subtracted at both ends, so the Raff bounds are also
          // parallel to the main line.
          _UpperBoundLine.Points = new SeriesPoint[] {new SeriesPoint(minX, factors[0] + channelWidth), new SeriesPoint(maxX, factors[1] + channelWidth)};
          _LowerBoundLine.Points = new SeriesPoint[] {new SeriesPoint(minX, factors[0] - channelWidth), new SeriesPoint(maxX, factors[1] - channelWidth)};

          if (!this.ShowExtensions)
          {
            _TopPolygonSeries.Points = new PointDouble2D[] { new PointDouble2D(minX, _UpperBoundLine.Points[0].Y), new PointDouble2D(maxX, _UpperBoundLine.Points[1].Y), 
                                                             new PointDouble2D(maxX, factors[1]), new PointDouble2D(minX, factors[0])};
	          _BottomPolygonSeries.Points = new PointDouble2D[] { new PointDouble2D(minX, factors[0]), new PointDouble2D(maxX, factors[1]), 
                                                                new PointDouble2D(maxX, _LowerBoundLine.Points[1].Y), new PointDouble2D(minX, _LowerBoundLine.Points[0].Y)};
          }
        }

        // For the Line channel type neither branch above ran, so only the main line has points;
        // its extension is still drawn.
        if (this.ShowExtensions)
        {
          // Max() needs a non-empty array, which holds here because at least two samples passed
          // the range filter.
          _ChartWidthBasedUpdate(allSamples.Max());
        }
      }
    }
    
    /// <summary>
    /// Extends each line from its right end point to a far X while keeping the main line's slope,
    /// then rebuilds the fills to span from the left end out to that far X. Unless ChannelType is
    /// Line, the bound lines must already hold two points each.
    /// </summary>
    internal void _ChartWidthBasedUpdate(double maxX)
    {
      // After a clear with too few samples the main line is empty, and this guard skips all
      // extension work.
      if (_MainLine.PointCount > 1)
      {
        // The far X used by every extension is ten times the first X axis maximum; for example, a
        // maximum of 500 puts it at 5000.
        double minX = _chart.XAxes[0].Maximum*10;
        // Main-line slope, reused for the bounds since they are parallel. Each far Y is found
        // through a line's left point (x0, y0) as factor*X + y0 - factor*x0. Example: main points
        // (0,10) and (10,20) give slope 1, and with far X 1000 the far Y is 1*1000 + 10 - 0 =
        // 1010.
        double factor = (_MainLine.Points[1].Y - _MainLine.Points[0].Y)/(_MainLine.Points[1].X - _MainLine.Points[0].X);
        
        _MainLineExtension.Points = new SeriesPoint[] {new SeriesPoint(_MainLine.Points[1].X, _MainLine.Points[1].Y), 
                                                                   new SeriesPoint(minX, factor*minX + _MainLine.Points[0].Y - factor*_MainLine.Points[0].X)};

        // For the Line type the bounds have no points, so indexing them would fail; this skips the
        // bound extensions and both fills.
        if (this.ChannelType != LinearRegressionChannelType.Line)
        {
          _UpperBoundLineExtension.Points = new SeriesPoint[] {new SeriesPoint(_UpperBoundLine.Points[1].X, _UpperBoundLine.Points[1].Y), 
                                                               new SeriesPoint(minX, factor*minX + _UpperBoundLine.Points[0].Y - factor*_UpperBoundLine.Points[0].X)};

          _LowerBoundLineExtension.Points = new SeriesPoint[] {new SeriesPoint(_LowerBoundLine.Points[1].X, _LowerBoundLine.Points[1].Y), 
                                                               new SeriesPoint(minX, factor*minX + _LowerBoundLine.Points[0].Y - factor*_LowerBoundLine.Points[0].X)};

          // These fills replace the short ones, because _SampleRelatedUpdate does not build fills
          // when extensions are shown; each runs from a left end point out to the far X.
          _TopPolygonSeries.Points = new PointDouble2D[] { new PointDouble2D(_UpperBoundLine.Points[0].X, _UpperBoundLine.Points[0].Y), 
                                                           new PointDouble2D(minX, _UpperBoundLineExtension.Points[1].Y), 
                                                           new PointDouble2D(minX, _MainLineExtension.Points[1].Y), 
                                                           new PointDouble2D(_MainLine.Points[0].X, _MainLine.Points[0].Y)};
          _BottomPolygonSeries.Points = new PointDouble2D[] { new PointDouble2D(_MainLine.Points[0].X, _MainLine.Points[0].Y), 
                                                              new PointDouble2D(minX, _MainLineExtension.Points[1].Y),
                                                              new PointDouble2D(minX, _LowerBoundLineExtension.Points[1].Y), 
                                                              new PointDouble2D(_LowerBoundLine.Points[0].X, _LowerBoundLine.Points[0].Y)};
        }
      }
    }

    /// <summary>
    /// Restores the creation-time fill colours; the polygon series must exist when this is called.
    /// </summary>
    internal void _ResetFillColors()
    {
      _TopPolygonSeries.Fill.Color = Color.FromArgb(_DEFAULT_FILL_ALPHA, 50, 50, 150);
      _BottomPolygonSeries.Fill.Color = Color.FromArgb(_DEFAULT_FILL_ALPHA, 150, 50, 50);
    }

    #region DependencyProperties

    /// <summary>
    /// DependencyProperty for LineColor property.
    /// </summary>
    public static readonly DependencyProperty LineColorProperty =
        DependencyProperty.Register("LineColor", typeof(Color), typeof(LinearRegressionChannel), new PropertyMetadata(Definitions.AppearanceSettings.LineSeriesColor, _OnLineColorPropertyChanged));

    /// <summary>
    /// DependencyProperty for LineWidth property.
    /// </summary>
    public static readonly DependencyProperty LineWidthProperty =
        DependencyProperty.Register("LineWidth", typeof(double), typeof(LinearRegressionChannel), new PropertyMetadata(_DEFAULT_LINE_WIDTH, _OnLineWidthPropertyChanged));
    
    /// <summary>
    /// DependencyProperty for ShowExtensions property.
    /// </summary>
    public static readonly DependencyProperty ShowExtensionsProperty =
        DependencyProperty.Register("ShowExtensions", typeof(bool), typeof(LinearRegressionChannel), new PropertyMetadata(false, _OnShowExtensionsPropertyChanged));

    /// <summary>
    /// DependencyProperty for FillEnabled property.
    /// </summary>
    public static readonly DependencyProperty FillEnabledProperty =
        DependencyProperty.Register("FillEnabled", typeof(bool), typeof(LinearRegressionChannel), new PropertyMetadata(false, _OnFillEnabledPropertyChanged));

    /// <summary>
    /// DependencyProperty for ChannelType property.
    /// </summary>
    public static readonly DependencyProperty ChannelTypeProperty =
        DependencyProperty.Register("ChannelType", typeof(LinearRegressionChannelType), typeof(LinearRegressionChannel), new PropertyMetadata(LinearRegressionChannelType.StandardDeviations, _OnChannelTypePropertyChanged));

    /// <summary>
    /// DependencyProperty for NumberOfStandardDeviations property.
    /// </summary>
    public static readonly DependencyProperty NumberOfStandardDeviationsProperty =
        DependencyProperty.Register("NumberOfStandardDeviations", typeof(double), typeof(LinearRegressionChannel), new PropertyMetadata(_DEFAULT_NUMBER_OF_STANDARD_DEVIATIONS, _OnNumberOfStandardDeviationsPropertyChanged));

   /// <summary>
    /// DependencyProperty for LimitYToStackSegment property.
    /// </summary>
    public static readonly DependencyProperty LimitYToStackSegmentProperty =
        DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(LinearRegressionChannel), new PropertyMetadata(false, _OnLimitYToStackSegmentPropertyChanged));

    #endregion

    #region Properties

    #region 【LineColor】

    /// <summary>
    /// Gets or sets the color of the channel lines.
    /// </summary>
    [System.ComponentModel.Description("Gets or sets the color of the channel lines.")]
    public System.Windows.Media.Color LineColor
    {
      get
      {
        return (System.Windows.Media.Color)GetValue(LineColorProperty);
      }
      set
      {
        SetValue(LineColorProperty, value);
      }
    }

    private static void _OnLineColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      LinearRegressionChannel c = (LinearRegressionChannel) d;

      // Before ConfigureForTrader or after ResetDrawingTool the series are null, so the new value
      // is only stored; _Create reads it when the series are built.
      if (c._MainLine == null || c._UpperBoundLine == null || c._LowerBoundLine == null || c._MainLineExtension == null || c._UpperBoundLineExtension == null || c._LowerBoundLineExtension == null) return;

      c.PerformToolAction(() =>
        {
          // Restyles the main line and its control points with the current width; the other five
          // lines take the colour directly.
          ChartRoutines.UpdateLineAndControlPointStyle(c._MainLine, c.LineWidth, (Color) e.NewValue);
          c._UpperBoundLine.LineStyle.Color = c._LowerBoundLine.LineStyle.Color = (Color) e.NewValue;
          c._MainLineExtension.LineStyle.Color = c._UpperBoundLineExtension.LineStyle.Color = c._LowerBoundLineExtension.LineStyle.Color = (Color) e.NewValue;
        });
    }

    #endregion

    #region 【LineWidth】

    /// <summary>
    /// Gets or sets the width of the channel lines.
    /// </summary>
    [System.ComponentModel.Description("Gets or sets the width of the channel lines.")]
    [System.ComponentModel.DefaultValue(_DEFAULT_LINE_WIDTH)]
    public double LineWidth
    {
      get
      {
        return (double)GetValue(LineWidthProperty);
      }
      set
      {
        SetValue(LineWidthProperty, value);
      }
    }

    private static void _OnLineWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      LinearRegressionChannel c = (LinearRegressionChannel)d;

      // Same guard as the other callbacks: with no series yet, the value is only stored for
      // _Create to use.
      if (c._MainLine == null || c._UpperBoundLine == null || c._LowerBoundLine == null || c._MainLineExtension == null || c._UpperBoundLineExtension == null || c._LowerBoundLineExtension == null) return;

      c.PerformToolAction(() =>
      {
        ChartRoutines.UpdateLineAndControlPointStyle(c._MainLine, (double)e.NewValue, c.LineColor);
        // The new value is boxed as double, so it must be unboxed as double before narrowing; a
        // direct float cast of the boxed value throws InvalidCastException.
        c._UpperBoundLine.LineStyle.Width = c._LowerBoundLine.LineStyle.Width = (float)(double)e.NewValue;
        c._MainLineExtension.LineStyle.Width = c._UpperBoundLineExtension.LineStyle.Width = c._LowerBoundLineExtension.LineStyle.Width = (float)(double)e.NewValue;
      });
    }
 
    #endregion

    #region 【ShowExtensions】

    /// <summary>
    /// Show dashed extension lines for the channel.
    /// </summary>
    [System.ComponentModel.Description("Show dashed extension lines for the channel.")]
    [System.ComponentModel.DefaultValue(false)]
    public bool ShowExtensions
    {
      get
      {
        return (bool)GetValue(ShowExtensionsProperty);
      }
      set
      {
        SetValue(ShowExtensionsProperty, value);
      }
    }

    private static void _OnShowExtensionsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      LinearRegressionChannel c = (LinearRegressionChannel)d;
      
      // Guards against the null series that exist before creation or after a reset.
      if (c._MainLine == null || c._UpperBoundLine == null || c._LowerBoundLine == null || c._MainLineExtension == null || c._UpperBoundLineExtension == null || c._LowerBoundLineExtension == null) return;

      c.PerformToolAction(() =>
      {
        // After toggling visibility, SetDisplayPoints recomputes the geometry so the fills switch
        // between the short form and the extended form.
        c._MainLineExtension.Visible = c._UpperBoundLineExtension.Visible = c._LowerBoundLineExtension.Visible = (bool)e.NewValue;
        c.SetDisplayPoints();
      });
    }

    #endregion

    #region 【FillEnabled】
    
    /// <summary>
    /// Show colored fills between the channel lines.
    /// </summary>
    [System.ComponentModel.Description("Show colored fills between the channel lines.")]
    [System.ComponentModel.DefaultValue(false)]
    public bool FillEnabled
    {
      get
      {
        return (bool)GetValue(FillEnabledProperty);
      }
      set
      {
        SetValue(FillEnabledProperty, value);
      }
    }

    private static void _OnFillEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      LinearRegressionChannel c = (LinearRegressionChannel)d;

      // Checks only the two polygons, because those are the only series this callback touches.
      if (c._TopPolygonSeries == null || c._BottomPolygonSeries == null) return;

      c.PerformToolAction(() =>
      {
        c._TopPolygonSeries.Visible = c._BottomPolygonSeries.Visible = (bool)e.NewValue;
      });
    }

    #endregion

    #region 【ChannelType】

    /// <summary>
    /// Linear regression channel type.
    /// </summary>
    [System.ComponentModel.Description("Linear regression channel type")]
    [System.ComponentModel.DefaultValue(LinearRegressionChannelType.StandardDeviations)]
    public LinearRegressionChannelType ChannelType
    {
      get
      {
        return (LinearRegressionChannelType)GetValue(ChannelTypeProperty);
      }
      set
      {
        SetValue(ChannelTypeProperty, value);
      }
    }

    private static void _OnChannelTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      LinearRegressionChannel c = (LinearRegressionChannel)d;

      // Same null guard; with no series the new type takes effect at the next full update.
      if (c._MainLine == null || c._UpperBoundLine == null || c._LowerBoundLine == null || c._MainLineExtension == null || c._UpperBoundLineExtension == null || c._LowerBoundLineExtension == null) return;

      c.PerformToolAction(() =>
      {
        // A full recompute is needed because the channel type decides whether and how far the
        // bounds are offset.
        c.SetDisplayPoints();
      });
    }

    #endregion

    #region 【NumberOfStandardDeviations】

    /// <summary>
    /// The number of standard deviations between the regression
    /// trendline and the channel lines. Used when LinearRegressionChannelType is set to StandardDeviations.
    /// </summary>
    [System.ComponentModel.Description("The number of standard deviations between the regression trendline and the channel lines. Used when LinearRegressionChannelType is set to StandardDeviations.")]
    [System.ComponentModel.DefaultValue(_DEFAULT_NUMBER_OF_STANDARD_DEVIATIONS)]
    public double NumberOfStandardDeviations
    {
      get
      {
        return (double) GetValue(NumberOfStandardDeviationsProperty);
      }
      set
      {
        SetValue(NumberOfStandardDeviationsProperty, value);
      }
    }

    private static void _OnNumberOfStandardDeviationsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      LinearRegressionChannel c = (LinearRegressionChannel)d;

      // Same null guard; otherwise the new multiplier takes effect at the next recompute.
      if (c._MainLine == null || c._UpperBoundLine == null || c._LowerBoundLine == null || c._MainLineExtension == null || c._UpperBoundLineExtension == null || c._LowerBoundLineExtension == null) return;

      c.PerformToolAction(() =>
      {
        // Recomputes so the StandardDeviations bounds move; for the other types the value has no
        // effect on the geometry.
        c.SetDisplayPoints();
      });
    }

    #endregion

    #region 【LimitYToStackSegment】
    
    /// <summary>
    /// Channel lines are clipped outside the main segment, and not shown on segment indicators.
    /// </summary>
    [System.ComponentModel.Description("Channel lines are clipped outside the main segment, and not shown on segment indicators.")]
    [System.ComponentModel.DefaultValue(false)]
    public bool LimitYToStackSegment
    {
      get
      {
        return (bool)GetValue(LimitYToStackSegmentProperty);
      }
      set
      {
        SetValue(LimitYToStackSegmentProperty, value);
      }
    }

    private static void _OnLimitYToStackSegmentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      LinearRegressionChannel c = (LinearRegressionChannel)d;

      // Same null guard; _Create reads the stored value when the series are built.
      if (c._MainLine == null || c._UpperBoundLine == null || c._LowerBoundLine == null || c._MainLineExtension == null || c._UpperBoundLineExtension == null || c._LowerBoundLineExtension == null) return;

      c.PerformToolAction(() =>
      {
        // Applied to all eight series so the lines and fills clip together.
        c._MainLine.LimitYToStackSegment = c._UpperBoundLine.LimitYToStackSegment = c._LowerBoundLine.LimitYToStackSegment = (bool)e.NewValue;
        c._MainLineExtension.LimitYToStackSegment = c._UpperBoundLineExtension.LimitYToStackSegment = c._LowerBoundLineExtension.LimitYToStackSegment = (bool)e.NewValue;
        c._TopPolygonSeries.LimitYToStackSegment = c._BottomPolygonSeries.LimitYToStackSegment = (bool)e.NewValue;
      });
    }

    #endregion

    #endregion

    #region InternalHelpers

    /// <summary>
    /// Shows or hides the control points and main line according to the drawing phase, then copies
    /// the control point positions into the main line.
    /// </summary>
    private void _ChartWidthBasedUpdateReal()
    {
      ControlPoint cp1 = ControlPoints[0];
      ControlPoint cp2 = ControlPoints[1];
      // After only the first click, the control points and main line stay hidden.
      if (_drawinPhase == UserInputState.FIRST_LEFT_MOUSE)
      {
        cp1.Visible = false;
        cp2.Visible = false;
        this._MainLine.Visible = false;
      }
      else if (_drawinPhase == UserInputState.SENT_TWO_POINTS)
      {
        cp1.Visible = true;
        cp2.Visible = true;
        this._MainLine.Visible = true;
        this._MainLine.LineVisible = true;
      }
      else
      {
        cp1.Visible = true;
        cp2.Visible = true;
        this._MainLine.Visible = true;
      }
      // Coincident control points would give a zero-width X range, so nothing is recalculated and
      // the previous geometry stays.
      if (cp1.X != cp2.X || cp1.Y != cp2.Y)
      {
        _MainLine.Points = new SeriesPoint[] { new SeriesPoint(cp1.X, cp1.Y), new SeriesPoint(cp2.X, cp2.Y) };
        // These raw control-point coordinates are a placeholder; the calculation update asks for
        // the lines to be refitted from the samples in range.
        Update(DrawingToolsUpdateFlags.Calculations);
      }
    }

    #endregion
  }
}
