using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.DrawingTools
{
    /// <summary>
    /// Pitchfork consists of an anchor line drawn from the first point to the midpoint of the next 
    /// two points on the chart, with medians running parallel to that line.
    /// </summary>
    /// <seealso cref="ElvaRo.WPF.Trader.DrawingTools.DrawingTool" />
    public class Pitchfork : DrawingTool
    {
        #region fields

        private FreeformPointLineSeries _pitchforkSeries;
        private FreeformPointLineSeries _pitchforkMedianHighSeries;
        private FreeformPointLineSeries _pitchforkMedianLowSeries;
        private HighLowSeries _pitchforkRegionSeries;

        /// <summary> Default Pitchfork line width. </summary>
        private const double DEFAULTLINEWIDTH = 2;
        #endregion

        #region constructor

        /// <summary>Initializes a new instance of the <see cref="Pitchfork"/> class.</summary>
        public Pitchfork()
        {
            LineColor = Definitions.AppearanceSettings.LineSeriesColor;
            FillColor = Definitions.AppearanceSettings.DrawingToolFillColor;
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets or sets the color of the Pitchfork lines.
        /// </summary>
        [Description("Gets or sets the color of the Pitchfork lines.")]
        public Color LineColor
        {
            get => (Color)GetValue(LineColorProperty);
            set => SetValue(LineColorProperty, value);
        }

        /// <summary> The line color property. </summary>
        public static readonly DependencyProperty LineColorProperty =
            DependencyProperty.Register(
            nameof(LineColor),
            typeof(Color),
            typeof(Pitchfork),
            new PropertyMetadata(Definitions.AppearanceSettings.LineSeriesColor,
            LineColorPropertyChanged));

        /// <summary> Callback, called when the color is set via dependency property. </summary>
        /// <param name="d">         Dependency object. </param>
        /// <param name="e">         Dependency property changed event information. </param>
        private static void LineColorPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            Pitchfork instance = (Pitchfork)d;

            // Property changes made before the tool is loaded on a chart have no series to update.
            // The new value is picked up when InitializePitchforkSeries reads the property.
            if (instance._pitchforkSeries == null
                || instance._pitchforkMedianHighSeries == null
                || instance._pitchforkMedianLowSeries == null
                || instance._pitchforkRegionSeries == null)
            { return; }

            instance.PerformToolAction(() =>
            {
                //Update LineStyle and ControlPointStyle properties.
                ChartRoutines.UpdateLineAndControlPointStyle(
                    instance._pitchforkSeries,
                    instance.LineWidth, (Color)e.NewValue);
                ChartRoutines.UpdateLineAndControlPointStyle(
                    instance._pitchforkMedianHighSeries,
                    instance.LineWidth, (Color)e.NewValue);
                ChartRoutines.UpdateLineAndControlPointStyle(
                    instance._pitchforkMedianLowSeries,
                    instance.LineWidth, (Color)e.NewValue);

                //Update region series.
                instance._pitchforkRegionSeries.LineStyleHigh.Color = (Color)e.NewValue;
                instance._pitchforkRegionSeries.LineStyleLow.Color = (Color)e.NewValue;
            });
        }

        /// <summary>
        /// Gets or sets the width of the Pitchfork lines.
        /// </summary>
        [Description("Gets or sets the width of the Pitchfork lines.")]
        [DefaultValue(2d)]
        public double LineWidth
        {
            get => (double)GetValue(LineWidthProperty);
            set => SetValue(LineWidthProperty, value);
        }

        /// <summary> The line width property. </summary>
        public static readonly DependencyProperty LineWidthProperty =
            DependencyProperty.Register(
                nameof(LineWidth),
                typeof(double),
                typeof(Pitchfork),
                new PropertyMetadata(DEFAULTLINEWIDTH,
                LineWidthPropertyChanged));

        /// <summary> Callback, called when the line width is set via dependency property. </summary>
        /// <param name="d">         Dependency object. </param>
        /// <param name="e">         Dependency property changed event information. </param>
        private static void LineWidthPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            Pitchfork instance = (Pitchfork)d;

            if (instance._pitchforkSeries == null
                || instance._pitchforkMedianHighSeries == null
                || instance._pitchforkMedianLowSeries == null
                || instance._pitchforkRegionSeries == null)
            { return; }

            instance.PerformToolAction(() =>
            {
                //Update Line and Control point styles.
                ChartRoutines.UpdateLineAndControlPointStyle(
                    instance._pitchforkSeries, (double)e.NewValue, instance.LineColor);
                ChartRoutines.UpdateLineAndControlPointStyle(
                    instance._pitchforkMedianHighSeries, (double)e.NewValue, instance.LineColor);
                ChartRoutines.UpdateLineAndControlPointStyle(
                    instance._pitchforkMedianLowSeries, (double)e.NewValue, instance.LineColor);

                //Update region series.
                instance._pitchforkRegionSeries.LineStyleHigh.Width = (double)e.NewValue;
                instance._pitchforkRegionSeries.LineStyleLow.Width = (double)e.NewValue;
            });
        }

        /// <summary>
        /// Gets or sets the color of the Pitchfork's colored area.
        /// </summary>
        [Description("Gets or sets the color of the Pitchfork's colored area.")]
        public Color FillColor
        {
            get => (Color)GetValue(FillColorProperty);
            set => SetValue(FillColorProperty, value);
        }

        /// <summary> The fill color property. </summary>
        public static readonly DependencyProperty FillColorProperty =
            DependencyProperty.Register(
            nameof(FillColor),
            typeof(Color),
            typeof(Pitchfork),
            new PropertyMetadata(Definitions.AppearanceSettings.DrawingToolFillColor,
            FillColorPropertyChanged));

        /// <summary> Callback, called when the fill color is set via dependency property. </summary>
        /// <param name="d">         Dependency object. </param>
        /// <param name="e">         Dependency property changed event information. </param>
        private static void FillColorPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            Pitchfork instance = (Pitchfork)d;

            // Only the band uses the fill color, so this is the only series checked.
            if (instance._pitchforkRegionSeries == null)
            { return; }

            instance.PerformToolAction(() =>
            {
                //Update fill region series.
                instance._pitchforkRegionSeries.Fill.Color = (Color)e.NewValue;
                instance._pitchforkRegionSeries.ReverseFill.Color = (Color)e.NewValue;
            });
        }

        /// <summary>
        /// Gets or sets whether Pitchfork control points are attached to the nearest OHLC-data value in
        /// vertical direction.
        /// </summary>
        [Description(
            "Pitchfork control points are attached to the nearest OHLC-data value in vertical direction.")]
        [DefaultValue(false)]
        public bool Magnetic
        {
            get => (bool)GetValue(MagneticProperty);
            set => SetValue(MagneticProperty, value);
        }

        /// <summary> The magnetic property. </summary>
        public static readonly DependencyProperty MagneticProperty =
            DependencyProperty.Register(
                nameof(Magnetic), typeof(bool),
                typeof(Pitchfork),
                new PropertyMetadata(false, MagneticPropertyChanged));

        /// <summary> Callback, called when the magnetic is set via dependency property. </summary>
        /// <param name="d">         Dependency object. </param>
        /// <param name="e">         Dependency property changed event information. </param>
        private static void MagneticPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            Pitchfork instance = (Pitchfork)d;

            if (instance._pitchforkSeries == null
                || instance._pitchforkMedianHighSeries == null
                || instance._pitchforkMedianLowSeries == null
                || instance._pitchforkRegionSeries == null)
            { return; }

            instance.PerformToolAction(() =>
            {
                // Toggling magnetic mode recomputes positions so that points snap, or unsnap, at
                // once.
                instance.SetDisplayPoints();
            });
        }

        /// <summary>
        /// Pitchfork is clipped outside the main segment, and not shown on segment indicators.
        /// </summary>
        [Description("Pitchfork is clipped outside the main segment, and not shown on segment indicators.")]
        [DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get => (bool)GetValue(LimitYToStackSegmentProperty);
            set => SetValue(LimitYToStackSegmentProperty, value);
        }

        /// <summary> The Limit Y to stack segment property. </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty =
            DependencyProperty.Register(
                nameof(LimitYToStackSegment), typeof(bool),
                typeof(Pitchfork),
                new PropertyMetadata(false, LimitYToStackSegmentPropertyChanged));

        /// <summary>
        /// Callback, called when the Limit Y to plot segment is set via dependency property.
        /// </summary>
        /// <param name="d">         Dependency object. </param>
        /// <param name="e">         Dependency property changed event information. </param>
        private static void LimitYToStackSegmentPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            Pitchfork instance = (Pitchfork)d;

            if (instance._pitchforkSeries == null
                            || instance._pitchforkMedianHighSeries == null
                            || instance._pitchforkMedianLowSeries == null
                            || instance._pitchforkRegionSeries == null)
            { return; }

            instance.PerformToolAction(() =>
            {
                instance._pitchforkSeries.LimitYToStackSegment = instance._pitchforkMedianHighSeries.LimitYToStackSegment =
                instance._pitchforkMedianLowSeries.LimitYToStackSegment = instance._pitchforkRegionSeries.LimitYToStackSegment =
                (bool)e.NewValue;
            });
        }

        #endregion

        #region drawing tool implementation

        /// <summary> Initializes the Pitchfork main series. </summary>
        private void InitializePitchforkSeries()
        {
            //Main line
            _pitchforkSeries = new FreeformPointLineSeries(_chart, _axisX, _axisY);
            _pitchforkSeries.Tag = this;
            _pitchforkSeries.AllowUserInteraction = false;
            _pitchforkSeries.ShowInLegendBox = false;
            _pitchforkSeries.IncludeInAutoFit = false;
            //Add to chart.
            _chart.FreeformPointLineSeries.Add(_pitchforkSeries);

            //Median high line
            _pitchforkMedianHighSeries = new FreeformPointLineSeries(_chart, _axisX, _axisY);
            _pitchforkMedianHighSeries.Tag = this;
            _pitchforkMedianHighSeries.LineStyle.Color = LineColor;
            _pitchforkMedianHighSeries.LineStyle.Width = LineWidth;
            _pitchforkMedianHighSeries.AllowUserInteraction = false;
            _pitchforkMedianHighSeries.ShowInLegendBox = false;
            _pitchforkMedianHighSeries.IncludeInAutoFit = false;
            //Add to chart.
            _chart.FreeformPointLineSeries.Add(_pitchforkMedianHighSeries);

            //Median low line
            _pitchforkMedianLowSeries = new FreeformPointLineSeries(_chart, _axisX, _axisY);
            _pitchforkMedianLowSeries.Tag = this;
            _pitchforkMedianLowSeries.LineStyle.Color = LineColor;
            _pitchforkMedianLowSeries.LineStyle.Width = LineWidth;
            _pitchforkMedianLowSeries.AllowUserInteraction = false;
            _pitchforkMedianLowSeries.ShowInLegendBox = false;
            _pitchforkMedianLowSeries.IncludeInAutoFit = false;
            //Add to chart.
            _chart.FreeformPointLineSeries.Add(_pitchforkMedianLowSeries);

            //Fill region line
            _pitchforkRegionSeries = new HighLowSeries(_chart, _axisX, _axisY);
            _pitchforkRegionSeries.Tag = this;
            _pitchforkRegionSeries.LineStyleHigh.Color = LineColor;
            _pitchforkRegionSeries.LineStyleLow.Color = LineColor;
            _pitchforkRegionSeries.LineStyleHigh.Width = LineWidth;
            _pitchforkRegionSeries.LineStyleLow.Width = LineWidth;
            // Solid fill in both directions, so the band shows the same color whichever of its
            // high and low edges is on top.
            _pitchforkRegionSeries.Fill.GradientFill = ElvaRo.WPF.Charting.GradientFill.Solid;
            _pitchforkRegionSeries.Fill.Color = FillColor;
            _pitchforkRegionSeries.ReverseFill.GradientFill = ElvaRo.WPF.Charting.GradientFill.Solid;
            _pitchforkRegionSeries.ReverseFill.Color = FillColor;
            _pitchforkRegionSeries.AllowUserInteraction = false;
            _pitchforkRegionSeries.ShowInLegendBox = false;
            _pitchforkRegionSeries.IncludeInAutoFit = false;
            // Hidden until the third control point is placed. See OnChartChanged.
            _pitchforkRegionSeries.Visible = false;
            //Add to chart.
            _chart.HighLowSeries.Add(_pitchforkRegionSeries);

            // All four series share the same clipping so the lines and the band stay consistent.
            _pitchforkSeries.LimitYToStackSegment = _pitchforkMedianHighSeries.LimitYToStackSegment =
                _pitchforkMedianLowSeries.LimitYToStackSegment = _pitchforkRegionSeries.LimitYToStackSegment =
                LimitYToStackSegment;

            //Create control points
            ControlPoint controlPoint1 = new ControlPoint();
            // All three control points are attached to the main series, so its event markers are
            // the only ones returned by GetSeriesEventMarkers.
            controlPoint1.Init(this, _pitchforkSeries);
            ControlPoint controlPoint2 = new ControlPoint();
            controlPoint2.Init(this, _pitchforkSeries);
            ControlPoint controlPoint3 = new ControlPoint();
            controlPoint3.Init(this, _pitchforkSeries);
            //Add points to list.
            ControlPoints.Add(controlPoint1);
            ControlPoints.Add(controlPoint2);
            ControlPoints.Add(controlPoint3);

            //Update line and control point styles.
            ChartRoutines.UpdateLineAndControlPointStyle(_pitchforkSeries, (float)LineWidth, LineColor);
        }

        /// <summary>
        /// Method called after the Pitchfork is added to chart.
        /// Chart is passsed as parameter.
        /// </summary>
        /// <param name="chart">The chart.</param>
        internal override void ConfigureForTrader(TradingChart chart)
        {
            base.ConfigureForTrader(chart);

            // The axes must be assigned before InitializePitchforkSeries, because every series is
            // built on them.
            _axisX = _trader.xAxisMain;
            _axisY = _trader.TraderYAxisFromDrawingTool(this);

            InitializePitchforkSeries();
        }

        /// <summary> Method is called when chart is requested to return interactive markers, for axis
        ///           and search functions. </summary>
        /// <returns> All interactive markers as list </returns>
        internal override List<SeriesEventMarker> GenerateMarkers()
        {
            return _pitchforkSeries.SeriesEventMarkers;
        }

        /// <summary> Removes the objects from chart. Called when Pitchfork is being removed from chart. </summary>
        internal override void ResetDrawingTool()
        {
            // Each series is null-checked so removal also works when the tool was never loaded, or
            // is removed twice.
            if (_pitchforkSeries != null)
            {
                // Markers are cleared before the series is disposed, since they were created on
                // it.
                _pitchforkSeries.SeriesEventMarkers.Clear();
                _chart.FreeformPointLineSeries.Remove(_pitchforkSeries);
                _pitchforkSeries.Dispose();
                _pitchforkSeries = null;
            }

            if (_pitchforkMedianHighSeries != null)
            {
                _chart.FreeformPointLineSeries.Remove(_pitchforkMedianHighSeries);
                _pitchforkMedianHighSeries.Dispose();
                _pitchforkMedianHighSeries = null;
            }

            if (_pitchforkMedianLowSeries != null)
            {
                _chart.FreeformPointLineSeries.Remove(_pitchforkMedianLowSeries);
                _pitchforkMedianLowSeries.Dispose();
                _pitchforkMedianLowSeries = null;
            }

            if (_pitchforkRegionSeries != null)
            {
                _chart.HighLowSeries.Remove(_pitchforkRegionSeries);
                _pitchforkRegionSeries.Dispose();
                _pitchforkRegionSeries = null;
            }

            // Base removal runs last, after the tool's own series have left the chart.
            base.ResetDrawingTool();
        }

        /// <summary>
        /// Method is called when magnetic mode should be checked again. For example when OHLC data
        /// changes on chart.
        /// </summary>
        internal override void SetDisplayPoints()
        {
            PerformToolAction(OnChartChanged);
        }

        /// <summary>
        /// Updates Pitchfork lines and regions off the base of the three control point coordinates. 
        /// </summary>
        /// <param name="x1">The x1 control point coordinate value.</param>
        /// <param name="x2">The x2 control point coordinate value.</param>
        /// <param name="x3">The x3 control point coordinate value.</param>
        /// <param name="y1">The y1 control point coordinate value.</param>
        /// <param name="y2">The y2 control point coordinate value.</param>
        /// <param name="y3">The y3 control point coordinate value.</param>
        private void UpdatePitchfork(double x1, double x2, double x3,
            double y1, double y2, double y3)
        {
            // Median line runs from point 1 to the midpoint of points 2 and 3. Example: x2=10,
            // x3=20 gives midP=15, with y2=100, y3=80 giving a midpoint y of 90.
            double midP = (x2 + x3) / 2;

            // Slope k of the median line, so the line is y = k*x + f. When x1 equals midP the
            // divisor is zero, so k becomes infinite or NaN and every point derived from it
            // carries that value. Example: x1=5, y1=60, midP=15, mid y=90 gives k=(90-60)/10=3.
            double k = ((y2 + y3) / 2 - y1) / (midP - x1);
            // Intercept of the median line. With the example, f = 60 - 3*5 = 45.
            double f = y1 - k * x1;

            // Vertical offset of point 2 from the median line, taken at x2. Example: 100 - (3*10 +
            // 45) = 25. Because the median passes through the midpoint of points 2 and 3, point 3
            // sits at the opposite offset at x3: 80 - (3*20 + 45) = -25.
            double hl = y2 - (k * x2 + f);
            // The band is built from +hl_abs and -hl_abs, so its upper and lower edges stay in
            // order whichever of points 2 and 3 lies above the median.
            double hl_abs = System.Math.Abs(hl);

            // Lines and band are extended to the X axis limits read at this moment. They are not
            // recomputed on a later zoom or scroll unless this method runs again.
            double AxisMax = _axisX.Maximum;
            double AxisMin = _axisX.Minimum;

            // Point 1 left of (or at) the midpoint: the fork opens to the right and is extended to
            // AxisMax. Otherwise it opens to the left and is extended to AxisMin.
            if (x1 <= midP)
            {
                // The band starts as a single point at whichever of points 2 and 3 is closer to
                // point 1 on X, so each branch orders the band points by ascending X.
                if (x2 <= x3)
                {
                    // Band narrows to zero height at x2 because y2 is used for both high and low
                    // there. It reaches full width at x3 and keeps that width out to the axis
                    // edge.
                    _pitchforkRegionSeries.Points = new HighLowSeriesPoint[]
                    {   new HighLowSeriesPoint((x2), (y2), (y2)),
                        new HighLowSeriesPoint((x3), (k * x3 + f + hl_abs), (k * x3 + f - hl_abs)),
                        new HighLowSeriesPoint((AxisMax), (k * AxisMax + f + hl_abs), (k * AxisMax + f - hl_abs)),
                    };

                    // The inner lines start a quarter and three quarters of the way from point 2
                    // to point 3. They run parallel to the median, offset by hl/2, so each sits
                    // halfway between the median and one of the outer band edges.
                    _pitchforkMedianHighSeries.Points = new SeriesPoint[]
                    {   new SeriesPoint(x2 + (x3 - x2) / 4, y2 + (y3 - y2) / 4),
                        new SeriesPoint(AxisMax, k * AxisMax + f + hl / 2),
                    };

                    // The offset here is the opposite sign of the high series, so the two inner
                    // lines straddle the median symmetrically.
                    _pitchforkMedianLowSeries.Points = new SeriesPoint[]
                    {   new SeriesPoint(x3 - (x3 - x2) / 4, y3 - (y3 - y2) / 4),
                        new SeriesPoint(AxisMax, k * AxisMax + f - hl / 2),
                    };
                }
                else //x3 < x2
                {
                    // Same shape as the x2 <= x3 branch with points 2 and 3 swapped, so that band
                    // X values still increase.
                    _pitchforkRegionSeries.Points = new HighLowSeriesPoint[]
                    {   new HighLowSeriesPoint((x3), (y3), (y3)),
                        new HighLowSeriesPoint((x2), (k * x2 + f + hl_abs), (k * x2 + f - hl_abs)),
                        new HighLowSeriesPoint((AxisMax), (k * AxisMax + f + hl_abs), (k * AxisMax + f - hl_abs)),
                    };

                    // The start point is measured from point 3 here. Because points 2 and 3 lie on
                    // opposite sides of the median, -hl/2 matches the side of that start point.
                    _pitchforkMedianHighSeries.Points = new SeriesPoint[]
                    {   new SeriesPoint(x3 + (x2 - x3) / 4, y3 + (y2 - y3) / 4),
                        new SeriesPoint(AxisMax, k * AxisMax + f - hl / 2),
                    };

                    _pitchforkMedianLowSeries.Points = new SeriesPoint[]
                    {   new SeriesPoint(x2 - (x2 - x3) / 4, y2 - (y2 - y3) / 4),
                        new SeriesPoint(AxisMax, k * AxisMax + f + hl / 2),
                    };
                }

                // The median is drawn from point 1 toward the open side of the fork, ending at the
                // axis edge.
                _pitchforkSeries.Points = new SeriesPoint[]
                {   new SeriesPoint(x1, y1),
                    new SeriesPoint(AxisMax, k * AxisMax + f),
                };
            }
            else //x1 > midP
            {
                if (x2 <= x3)
                {
                    // Mirror of the right-opening case: the band starts at the axis minimum and
                    // narrows to a single point at x3, the point nearer to point 1.
                    _pitchforkRegionSeries.Points = new HighLowSeriesPoint[]
                    {   new HighLowSeriesPoint((AxisMin), (k * AxisMin + f + hl_abs), (k * AxisMin + f - hl_abs)),
                        new HighLowSeriesPoint((x2), (k * x2 + f + hl_abs), (k * x2 + f - hl_abs)),
                        new HighLowSeriesPoint((x3), (y3), (y3)),
                    };

                    _pitchforkMedianHighSeries.Points = new SeriesPoint[]
                    {   new SeriesPoint(AxisMin , k * AxisMin + f + hl / 2),
                        new SeriesPoint(x2 + (x3 - x2) / 4, y2 + (y3 - y2) / 4),
                    };

                    _pitchforkMedianLowSeries.Points = new SeriesPoint[]
                    {   new SeriesPoint(AxisMin , k * AxisMin + f - hl / 2 ),
                        new SeriesPoint(x3 - (x3 - x2) / 4, y3 - (y3 - y2) / 4),
                    };
                }
                else //x1 > midP & x3 < x2
                {
                    _pitchforkRegionSeries.Points = new HighLowSeriesPoint[]
                    {   new HighLowSeriesPoint((AxisMin), (k * AxisMin + f + hl_abs), (k * AxisMin + f - hl_abs)),
                        new HighLowSeriesPoint((x3), (k * x3 + f + hl_abs), (k * x3 + f - hl_abs)),
                        new HighLowSeriesPoint((x2), (y2), (y2)),
                    };

                    _pitchforkMedianHighSeries.Points = new SeriesPoint[]
                    {   new SeriesPoint(AxisMin , k * AxisMin + f - hl / 2 ),
                        new SeriesPoint(x3 + (x2 - x3) / 4, y3 + (y2 - y3) / 4),
                    };

                    _pitchforkMedianLowSeries.Points = new SeriesPoint[]
                    {   new SeriesPoint(AxisMin , k * AxisMin + f + hl / 2 ),
                        new SeriesPoint(x2 - (x2 - x3) / 4, y2 - (y2 - y3) / 4),
                    };
                }

                // Points are given left to right, from the axis minimum to point 1.
                _pitchforkSeries.Points = new SeriesPoint[]
                {      new SeriesPoint(AxisMin, k * AxisMin + f),
                                new SeriesPoint(x1, y1),
                };
            }
        }

        /// <summary>
        /// Updates Pitchfork lines and regions off the base of stackYData. Used when magnetic mode is active. 
        /// </summary>
        /// <param name="stackYData"> The stack data. </param>
        internal void UpdatePitchforkMagnetic(double[] stackYData)
        {
            // Expects exactly three control points, which InitializePitchforkSeries adds. Calling
            // this before the tool is loaded fails on the list index.
            ControlPoint c1 = ControlPoints[0];
            ControlPoint c2 = ControlPoints[1];
            ControlPoint c3 = ControlPoints[2];

            double trueYPos1 = c1.Y;
            double trueYPos2 = c2.Y;
            double trueYPos3 = c3.Y;
            // Null data leaves the control points' own Y values unchanged, so the fork is drawn
            // unsnapped.
            if (stackYData != null)
            {
                // X is used as a fractional index into the data and rounded to the nearest bar.
                // Positions outside 0..Length-1 keep their own Y, so a point placed beyond the
                // data does not snap.
                if (c1.X >= 0 && c1.X <= stackYData.Length - 1)
                {
                    trueYPos1 = stackYData[(int)Math.Round(c1.X)];
                }
                if (c2.X >= 0 && c2.X <= stackYData.Length - 1)
                {
                    trueYPos2 = stackYData[(int)Math.Round(c2.X)];
                }
                if (c3.X >= 0 && c3.X <= stackYData.Length - 1)
                {
                    trueYPos3 = stackYData[(int)Math.Round(c3.X)];
                }
            }

            UpdatePitchfork(c1.X, c2.X, c3.X, trueYPos1, trueYPos2, trueYPos3);
        }

        /// <summary>
        /// Updates Pitchfork positions based on changed chart data such as control points.
        /// </summary>
        private void OnChartChanged()
        {
            ControlPoint c1 = ControlPoints[0];
            ControlPoint c2 = ControlPoints[1];
            ControlPoint c3 = ControlPoints[2];

            // Visibility follows placement progress: none while hidden, two points after the first
            // is fixed, and all three after that.
            if (_drawinPhase == UserInputState.FIRST_LEFT_MOUSE)
            {
                //Hide control points.
                c1.Visible = false;
                c2.Visible = false;
                c3.Visible = false;
            }
            else if (_drawinPhase == UserInputState.SENT_TWO_POINTS)
            {
                //Show two controll points.
                c1.Visible = true;
                c2.Visible = true;
                c3.Visible = false;
            }
            else
            {
                //Show three controll points.
                c1.Visible = true;
                c2.Visible = true;
                c3.Visible = true;

                //Make the region visible after the third point is fixed.
                _pitchforkRegionSeries.Visible = true;
            }

            // Geometry is updated only once points 1 and 2 differ. This avoids computing the fork
            // while both points still sit on the same spot.
            if (c1.X != c2.X || c1.Y != c2.Y)
            {
                // In magnetic mode the lines are not drawn here. Magnetic positioning goes through
                // UpdatePitchforkMagnetic with the stack data, which is triggered via the Update
                // call below.
                if (!Magnetic)
                {
                    UpdatePitchfork(c1.X, c2.X, c3.X, c1.Y, c2.Y, c3.Y);
                }

                Update(DrawingToolsUpdateFlags.Calculations);
            }
        }

        #endregion drawing tool implementation
    }
}
