/*
 * Draws a set of vertical lines whose spacing grows along a Fibonacci-like sequence, measured from
 * the X distance between two control points, with an optional filled band behind them.
 * ConfigureForTrader picks the axes and calls CreateSeries, which builds a hidden anchor series
 * that owns both control points, a polygon fill series and the control points themselves.
 * SetDisplayPoints runs Draw through PerformToolAction; Draw sets visibility from the input phase
 * and then either builds the time zone series or moves their points. The dependency property
 * callbacks do nothing until the series exist, and then push changes through PerformToolAction.
 * ResetDrawingTool removes every series from the chart, disposes it and clears the references.
 */
namespace ElvaRo.WPF.Trader.DrawingTools
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Media;

    using ElvaRo.WPF.Charting;
    using ElvaRo.WPF.Charting.EventMarkers;
    using ElvaRo.WPF.Charting.SeriesXY;

    using ChartResources = global::lhjoe;

    /// <summary>
    /// Allows for drawing lines cycling a specific period.
    /// </summary>
    public class FibonacciTimeZones : DrawingTool
    {
        /// <summary>
        /// Anchor series for the two control points and their markers. Its points and line are
        /// turned off, so it only carries control point styling and is what GenerateMarkers
        /// returns.
        /// </summary>
        private FreeformPointLineSeries lineSeries;
        /// <summary>
        /// One vertical series per zone boundary. InitializeTimeZones fills it with TimeZoneCount +
        /// 1 entries, and ResetDrawingTool sets it to null.
        /// </summary>
        private List<FreeformPointLineSeries> timeZones = new List<FreeformPointLineSeries>();
        /// <summary>
        /// Single four-point polygon that spans from the first zone line to the last one; only its
        /// Visible and Fill.Color follow the fill properties.
        /// </summary>
        private PolygonSeries fillSeries;
        /// <summary>
        /// Shared by the DefaultValue attribute and the property metadata so both report the same
        /// default of 2.
        /// </summary>
        private const double defaultLineWidth = 2;

        /// <summary>
        /// Creates an instance of the FibonacciTimeZones
        /// </summary>
        public FibonacciTimeZones()
        {
            // This assigns a local value equal to the registered default, so the effective value
            // does not change; the change callback would return early anyway because lineSeries is
            // still null here.
            LineColor = Definitions.AppearanceSettings.LineSeriesColor;
        }

        #region Properties

        #region TimeZoneCount

        /// <summary>
        /// Gets or sets the number of visible time zones.
        /// </summary>
        [Description("Gets or sets the number of visible time zones.")]
        [DefaultValue(typeof(int), "12")]
        public int TimeZoneCount
        {
            get
            {
                return (int)GetValue(TimeZoneCountProperty);
            }

            set
            {
                SetValue(TimeZoneCountProperty, value);
            }
        }

        /// <summary>
        /// TimeZoneCount DependencyProperty.
        /// Metadata:<br/>
        /// Default value - <c>12</c><br/>
        /// </summary>
        public static readonly DependencyProperty TimeZoneCountProperty =
            DependencyProperty.Register(ChartResources.olsmo(53502), typeof(int), typeof(FibonacciTimeZones),
                                        new PropertyMetadata(12, OnTimeZoneCountChanged));

        /// <summary>
        /// Values below 1 are replaced by writing 1 back to the property, which re-enters this
        /// callback with 1 before the rebuild below runs.
        /// </summary>
        private static void OnTimeZoneCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tool = (FibonacciTimeZones)d;
            // Before CreateSeries has run there is nothing to update; InitializeTimeZones reads
            // TimeZoneCount directly, so a value set early is picked up later.
            if (tool.lineSeries == null || tool.fillSeries == null)
            {
                return;
            }

            if ((int)e.NewValue < 1)
            {
                tool.TimeZoneCount = 1;
            }

            // The number of series depends on the count, so a full rebuild is needed rather than
            // only moving points.
            tool.PerformToolAction(tool.RebuildTimeZones);
        }

        private void RebuildTimeZones()
        {
            InitializeTimeZones();
        }

        #endregion TimeZoneCount

        #region LineColor

        /// <summary>
        /// Gets or sets the color of the time zone lines.
        /// </summary>
        [Description("Gets or sets the color of the time zone lines..")]
        public Color LineColor
        {
            get
            {
                return (Color)GetValue(LineColorProperty);
            }

            set
            {
                SetValue(LineColorProperty, value);
            }
        }

        /// <summary>
        /// LineColor DependencyProperty.
        /// Metadata:<br/>
        /// Default value - ((Color)<see cref="Definitions.AppearanceSettings.LineSeriesColor"/>).<br/>
        /// </summary>
        public static readonly DependencyProperty LineColorProperty =
            DependencyProperty.Register(ChartResources.olsmo(53548), typeof(Color), typeof(FibonacciTimeZones),
                                        new PropertyMetadata(
                                            Definitions.AppearanceSettings.LineSeriesColor, OnLineColorChanged));

        /// <summary>
        /// Restyles the control points on the anchor series and every zone line with the new color;
        /// the fill keeps its own FillColor.
        /// </summary>
        private static void OnLineColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tool = (FibonacciTimeZones)d;
            if (tool.lineSeries == null || tool.fillSeries == null)
            {
                return;
            }

            tool.PerformToolAction(delegate
                {
                    // The current LineWidth is passed along because this routine sets width and
                    // color together.
                    Routines.ChartRoutines.UpdateLineAndControlPointStyle(tool.lineSeries,
                                                                          tool.LineWidth, (Color)e.NewValue);
                        foreach (FreeformPointLineSeries timeZone in tool.timeZones)
                        {
                            timeZone.LineStyle.Color = (Color)e.NewValue;
                        }
                    });
        }

        #endregion LineColor

        #region LineWidth

        /// <summary>
        /// Gets or sets the width of the time zone lines.
        /// </summary>
        [Description("Gets or sets the width of the time zone lines.")]
        [DefaultValue(defaultLineWidth)]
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

        /// <summary>
        /// LineWidth DependencyProperty.
        /// Metadata:<br/>
        /// Default value - <c>2</c><br/>
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty =
            DependencyProperty.Register(ChartResources.olsmo(53542), typeof(double), typeof(FibonacciTimeZones),
                                        new PropertyMetadata(
                                            defaultLineWidth, OnLineWidthChanged));

        /// <summary>
        /// Same pattern as the color callback: the anchor's control point style gets the new width
        /// with the current color, then each zone line gets the width.
        /// </summary>
        private static void OnLineWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tool = (FibonacciTimeZones)d;
            if (tool.lineSeries == null || tool.fillSeries == null)
            {
                return;
            }

            tool.PerformToolAction(delegate
                {
                    Routines.ChartRoutines.UpdateLineAndControlPointStyle(tool.lineSeries, (double)e.NewValue,
                                                                          tool.LineColor);
                        for (int i = 0; i < tool.timeZones.Count; i++)
                        {
                            tool.timeZones[i].LineStyle.Width = (double)e.NewValue;
                        }
                    });
        }

        #endregion LineWidth

        #region FillEnabled

        /// <summary>
        /// Gets or sets whether the area between the time zone lines are colored.
        /// </summary>
        [Description("Gets or sets whether the area between the time zone lines are colored.")]
        [DefaultValue(true)]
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

        /// <summary>
        /// FillEnabled DependencyProperty.
        /// Metadata:<br/>
        /// Default value - <c>true</c><br/>
        /// </summary>
        public static readonly DependencyProperty FillEnabledProperty =
            DependencyProperty.Register(ChartResources.olsmo(53560), typeof(bool), typeof(FibonacciTimeZones),
                                        new PropertyMetadata(true, OnFillEnabledChanged));

        /// <summary>
        /// Only the polygon's visibility changes; the zone lines stay visible whatever this value
        /// is.
        /// </summary>
        private static void OnFillEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tool = (FibonacciTimeZones)d;
            if (tool.lineSeries == null || tool.fillSeries == null)
            {
                return;
            }

            tool.PerformToolAction(delegate { tool.fillSeries.Visible = (bool)e.NewValue; });
        }

        #endregion FillEnabled

        #region FillColor

        /// <summary>
        /// Gets or sets the color of the time zones.
        /// </summary>
        [Description("Gets or sets the color of the time zones.")]
        public Color FillColor
        {
            get
            {
                return (Color)GetValue(FillColorProperty);
            }

            set
            {
                SetValue(FillColorProperty, value);
            }
        }

        /// <summary>
        /// FillColor DependencyProperty.
        /// Metadata:<br/>
        /// Default value - ((Color)<see cref="Definitions.AppearanceSettings.DrawingToolFillColor"/>).<br/>
        /// </summary>
        public static readonly DependencyProperty FillColorProperty =
            DependencyProperty.Register(ChartResources.olsmo(53580), typeof(Color), typeof(FibonacciTimeZones),
                                        new PropertyMetadata(
                                            Definitions.AppearanceSettings.DrawingToolFillColor, OnFillColorChanged));

        private static void OnFillColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tool = (FibonacciTimeZones)d;
            if (tool.lineSeries == null || tool.fillSeries == null)
            {
                return;
            }

            tool.PerformToolAction(delegate { tool.fillSeries.Fill.Color = (Color)e.NewValue; });
        }

        #endregion FillColor

        #region LimitYToStackSegment

        /// <summary>
        /// Time zones are clipped outside the main segment, and not shown on segment indicators.
        /// </summary>
        [Description("Time zones are clipped outside the main segment, and not shown on segment indicators.")]
        [DefaultValue(true)]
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

        /// <summary>
        /// LimitYToStackSegment DependencyProperty.
        /// Metadata:<br/>
        /// Default value - <c>true</c><br/>
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty =
            DependencyProperty.Register(ChartResources.olsmo(53601), typeof(bool), typeof(FibonacciTimeZones),
                                        new PropertyMetadata(true, OnLimitYToStackSegmentChanged));

        /// <summary>
        /// Every series owned by the tool gets the same clipping flag, so the anchor, the fill and
        /// all zone lines are clipped together.
        /// </summary>
        private static void OnLimitYToStackSegmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tool = (FibonacciTimeZones)d;
            if (tool.lineSeries == null || tool.fillSeries == null)
            {
                return;
            }

            tool.PerformToolAction(delegate
                {
                    tool.lineSeries.LimitYToStackSegment =
                            tool.fillSeries.LimitYToStackSegment = (bool)e.NewValue;
                        foreach (FreeformPointLineSeries s in tool.timeZones)
                        {
                            s.LimitYToStackSegment = (bool)e.NewValue;
                        }
                    });
        }

        #endregion LimitYToStackSegment

        #endregion Properties

        /// <summary>
        /// The axes must be set before CreateSeries, because every series constructor takes _axisX
        /// and _axisY.
        /// </summary>
        internal override void ConfigureForTrader(TradingChart tradingChart)
        {
            base.ConfigureForTrader(tradingChart);
            _axisX = _trader.xAxisMain;
            _axisY = _trader.TraderYAxisFromDrawingTool(this);
            CreateSeries();
        }

        /// <summary>
        /// Markers come from the anchor series; lineSeries is null before ConfigureForTrader and
        /// after ResetDrawingTool.
        /// </summary>
        internal override List<SeriesEventMarker> GenerateMarkers()
        {
            return lineSeries.SeriesEventMarkers;
        }

        /// <summary>
        /// Each series is taken off its chart collection before it is disposed. After this call all
        /// three series fields are null.
        /// </summary>
        internal override void ResetDrawingTool()
        {
            if (lineSeries != null)
            {
                lineSeries.SeriesEventMarkers.Clear();
                _chart.FreeformPointLineSeries.Remove(lineSeries);
                lineSeries.Dispose();
                lineSeries = null;
            }

            if (fillSeries != null)
            {
                _chart.PolygonSeries.Remove(fillSeries);
                fillSeries.Dispose();
                fillSeries = null;
            }

            if (timeZones != null)
            {
                // Walking backward lets RemoveAt drop the current entry without shifting the
                // indices still to be visited.
                for (int i = timeZones.Count - 1; i >= 0; i--)
                {
                    FreeformPointLineSeries series = timeZones[i];
                    _chart.FreeformPointLineSeries.Remove(series);
                    timeZones.RemoveAt(i);
                    series.Dispose();
                }
                timeZones = null;
            }

            base.ResetDrawingTool();
        }

        /// <summary>
        /// Drawing goes through the same PerformToolAction wrapper that the property callbacks use.
        /// </summary>
        internal override void SetDisplayPoints()
        {
            PerformToolAction(Draw);
        }

        #region Private Methods

        /// <summary>
        /// Builds only the anchor, the fill and the control points; the zone lines are created
        /// later by Draw through InitializeTimeZones.
        /// </summary>
        private void CreateSeries()
        {
            lineSeries = new FreeformPointLineSeries(_chart, _axisX, _axisY);
            lineSeries.Tag = this;
            lineSeries.AllowUserInteraction = false;
            lineSeries.ShowInLegendBox = false;
            lineSeries.IncludeInAutoFit = false;
            // Points and line are both hidden, so toggling lineSeries.Visible in Draw only affects
            // what it carries, such as its markers and control points.
            lineSeries.PointsVisible = false;
            lineSeries.LineVisible = false;

            _chart.FreeformPointLineSeries.Add(lineSeries);

            fillSeries = new PolygonSeries(_chart, _axisX, _axisY);
            fillSeries.Tag = this;
            fillSeries.AllowUserInteraction = false;
            fillSeries.ShowInLegendBox = false;
            fillSeries.IncludeInAutoFit = false;
            fillSeries.BorderVisible = false;
            // The fill takes its starting state from the properties here, because their callbacks
            // returned early while fillSeries was null.
            fillSeries.Visible = FillEnabled;
            fillSeries.Fill.Color = FillColor;
            fillSeries.Fill.GradientFill = GradientFill.Solid;

            _chart.PolygonSeries.Add(fillSeries);

            // The anchor and the fill start with the same clipping flag; the zone lines copy it
            // when InitializeTimeZones creates them.
            lineSeries.LimitYToStackSegment = fillSeries.LimitYToStackSegment = LimitYToStackSegment;

            // Both control points are bound to the anchor series. Draw and UpdateTimeZones read
            // index 0 and index 1, so this order fixes which point is which.
            ControlPoint cp0 = new ControlPoint();
            cp0.Init(this, lineSeries);
            ControlPoint cp1 = new ControlPoint();
            cp1.Init(this, lineSeries);

            ControlPoints.Add(cp0);
            ControlPoints.Add(cp1);

            // Applies the current width and color to the anchor's control points, because the
            // style callbacks skipped while lineSeries was null.
            Routines.ChartRoutines.UpdateLineAndControlPointStyle(lineSeries, LineWidth, LineColor);
        }

        /// <summary>
        /// Draws line on Chart
        /// </summary>
        private void Draw()
        {
            ControlPoint cp0 = ControlPoints[0];
            ControlPoint cp1 = ControlPoints[1];

            // Visibility follows the input phase. After the first click both points are hidden; in
            // SENT_TWO_POINTS only the first is shown; in any other phase both are shown.
            if (_drawinPhase == UserInputState.FIRST_LEFT_MOUSE)
            {
                cp0.Visible = cp1.Visible = false;           
                lineSeries.Visible = false;
            }
            else if (_drawinPhase == UserInputState.SENT_TWO_POINTS)
            {
                cp0.Visible = true;
                cp1.Visible = false;
                lineSeries.Visible = true;
            }
            else // 2 placed
            {
                cp0.Visible = true;
                cp1.Visible = true;
                lineSeries.Visible = true;
            }

            // only redraw the lines when the control points differ
            if (cp0.X != cp1.X || cp0.Y != cp1.Y)
            {
                // If the points coincide, the lines are left as they were. An empty list means no
                // zone series exist yet; InitializeTimeZones creates them and also calls
                // UpdateTimeZones, so the method returns right after it.
                if (timeZones.Count == 0)
                {// should only happen on the very first added Fibonacci Time Zones
                    InitializeTimeZones();
                    return;
                }
                UpdateTimeZones();
            }
        }

        /// <summary>
        /// Initialize timeZones and FillSeries
        /// </summary>
        internal void InitializeTimeZones()
        {
            // Any existing zone series are removed and disposed first, so a rebuild after a count
            // change never leaves stale lines on the chart.
            foreach (FreeformPointLineSeries item in timeZones)
            {
                _chart.FreeformPointLineSeries.Remove(item);
                item.Dispose();
            }
            timeZones.Clear();

            // TimeZoneCount + 1 series: one line at the start X plus one line for each sequence
            // number computed in UpdateTimeZones.
            for (int i = 0; i < TimeZoneCount + 1; i++)
            {
                FreeformPointLineSeries series = new FreeformPointLineSeries(_chart, _axisX, _axisY);
                series.Tag = this;
                series.AllowUserInteraction = false;
                series.IncludeInAutoFit = false;
                series.ShowInLegendBox = false;
                series.PointsVisible = false;
                series.LineStyle.Color = LineColor;
                series.LineStyle.Width = LineWidth;

                // Each new series copies the tool's current style and clipping so that it matches
                // the lines it replaces.
                series.LimitYToStackSegment = LimitYToStackSegment;

                timeZones.Add(series);
            }

            // The series are added to the chart in one batch after they are all configured, and
            // then given their points.
            _chart.FreeformPointLineSeries.AddRange(timeZones);
            UpdateTimeZones();
        }

        /// <summary>
        /// Updates points of timeZones and FillSeries
        /// </summary>
        internal void UpdateTimeZones()
        {
            // The two points may be in either order; Min and Max below make the lines always grow
            // to the right from the smaller X.
            double startX = ControlPoints[0].X;
            double endX = ControlPoints[1].X;

            // Both ends are rounded to whole X units before the spacing is taken. Example: startX
            // 110.6 and endX 100.4 give zeroX 100 and amountX 111 - 100 = 11.
            int zeroX = (int)Math.Round(Math.Min(startX, endX));
            int amountX = (int)Math.Round(Math.Max(startX, endX)) - zeroX;

            // The sequence starts 1, 2 and each later term is the sum of the two before it, giving
            // 1, 2, 3, 5, 8, 13 and so on. With the default count of 12 the last term is 233. The
            // values are stored as int.
            int[] fibNumbers = new int[TimeZoneCount];

            for (int i = 0; i < TimeZoneCount; i++)
            {
                if (i < 2)
                {
                    fibNumbers[i] = i + 1;
                }
                else
                {
                    fibNumbers[i] = fibNumbers[i - 1] + fibNumbers[i - 2];
                }
            }

            for (int i = 0; i < timeZones.Count; i++)
            {
                if (i == 0)
                {
                    timeZones[i].Points = new SeriesPoint[] {
                        new SeriesPoint(zeroX, -100000),
                        new SeriesPoint(zeroX, 100000) };
                }
                else
                {
                    timeZones[i].Points = new SeriesPoint[] {
                        new SeriesPoint(zeroX + amountX * fibNumbers[i-1], -100000),
                        new SeriesPoint(zeroX + amountX * fibNumbers[i-1], 100000) };
                }
            }

            // The fill is a rectangle from zeroX to the last line, with the same Y span of plus
            // and minus 100000 that the lines use. With the example values and the default count
            // it reaches 100 + 11 * 233 = 2663.
            fillSeries.Points = new PointDouble2D[4] {
                new PointDouble2D(zeroX, 100000d),
            new PointDouble2D(zeroX + amountX * fibNumbers[fibNumbers.Length-1], 100000d),
            new PointDouble2D(zeroX + amountX * fibNumbers[fibNumbers.Length-1], -100000d),
            new PointDouble2D(zeroX, -100000d)
            };
        }

        #endregion Private Methods
    }
}
