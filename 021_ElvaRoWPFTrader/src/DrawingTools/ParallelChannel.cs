/*
 * Draws a parallel channel on a trading chart as three line series (upper, centre and lower) plus
 * a filled polygon between the outer lines, all built on the same X and Y axes and tagged with the
 * tool. Four control points mark the ends of the upper and lower lines. After a drag,
 * UpdateFromControlPoints works out which handle moved, derives the start X, end X and channel
 * width, and SetChannelPoints rebuilds every series and puts the handles back onto the geometry.
 * The dependency-property callbacks restyle or rebuild the series only once ConfigureForTrader has
 * created them; before that, the values are just stored and CreateSeries or SetChannelPoints reads
 * them later. In magnetic mode, UpdateMagneticMode takes the upper-line Y values from a supplied
 * array indexed by the rounded X of each end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.SeriesXY;

using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.DrawingTools
{
    /// <summary>
    /// Represents a Parallel Channel drawing tool.
    /// </summary>
    public class ParallelChannel : DrawingTool
    {
        /// <summary>
        /// Identifies the LineColor dependency property.
        /// </summary>
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register("LineColor",
            typeof (Color), typeof (ParallelChannel),
            new PropertyMetadata(Definitions.AppearanceSettings.LineSeriesColor, LineColorPropertyChanged));
 
        /// <summary>
        /// Identifies the LineWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register("LineWidth",
            typeof (double), typeof (ParallelChannel), new PropertyMetadata(2.0, LineWidthPropertyChanged));
 
        /// <summary>
        /// Identifies the FillColor dependency property.
        /// </summary>
        public static readonly DependencyProperty FillColorProperty = DependencyProperty.Register("FillColor",
            typeof (Color), typeof (ParallelChannel),
            new PropertyMetadata(Definitions.AppearanceSettings.DrawingToolFillColor, FillColorPropertyChanged));

        /// <summary>
        /// Identifies the FillEnabled dependency property.
        /// </summary>
        public static readonly DependencyProperty FillEnabledProperty = DependencyProperty.Register("FillEnabled",
            typeof (bool), typeof (ParallelChannel), new PropertyMetadata(true, FillEnabledPropertyChanged));
 
        /// <summary>
        /// Identifies the ExtendLines dependency property.
        /// </summary>
        public static readonly DependencyProperty ExtendLinesProperty = DependencyProperty.Register("ExtendLines",
            typeof (bool), typeof (ParallelChannel), new PropertyMetadata(false, ExtendLinesPropertyChanged));
 
        /// <summary>
        /// Identifies the Magnetic dependency property.
        /// </summary>
        public static readonly DependencyProperty MagneticProperty = DependencyProperty.Register("Magnetic",
            typeof (bool), typeof (ParallelChannel), new PropertyMetadata(false, MagneticPropertyChanged));
 
        /// <summary>
        /// Identifies the LimitYToStackSegment dependency property.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register("LimitYToStackSegment",
            typeof (bool), typeof (ParallelChannel), new PropertyMetadata(false, LimitYToStackSegmentPropertyChanged));

        /// <summary>
        /// Quadrilateral between the upper and lower lines. SetChannelPoints shows it only when
        /// FillEnabled is true and the channel width is non-zero.
        /// </summary>
        internal PolygonSeries _fillArea;
        /// <summary>
        /// Upper line, centre line and lower line, in that order.
        /// </summary>
        internal FreeformPointLineSeries _upperLine;
        internal FreeformPointLineSeries _centerLine;
        internal FreeformPointLineSeries _lowerLine;

        /// <summary>
        /// Handle Y positions seen at the previous update. UpdateFromControlPoints compares them
        /// with the current handles to find which one was dragged. Each call refreshes only one of
        /// them, the first that differs in the order upper start, upper end, lower start, lower
        /// end.
        /// </summary>
        internal double _lastUpperStartY;
        internal double _lastUpperEndY;
        internal double _lastLowerStartY;
        internal double _lastLowerEndY;

        /// <summary>
        /// X of the left and right channel ends, shared by UpdateFromControlPoints and
        /// UpdateMagneticMode. The latter rounds them and uses them as indexes into its value
        /// array.
        /// </summary>
        internal double _startX;
        internal double _endX;

        /// <summary>
        /// Initializes a new Parallel Channel instance.
        /// </summary>
        public ParallelChannel()
        {
            // These are the same values as the property defaults. While the series are still null,
            // the change callbacks return at once, so nothing is drawn here.
            LineColor = Definitions.AppearanceSettings.LineSeriesColor;
            FillColor = Definitions.AppearanceSettings.DrawingToolFillColor;
        }

        /// <summary>
        /// Needs _chart, _axisX and _axisY to be set. Each series is added to the chart's
        /// collections hidden. The line series become visible in UpdateFromControlPoints, and the
        /// fill becomes visible in SetChannelPoints.
        /// </summary>
        private void CreateSeries()
        {
            _upperLine = new FreeformPointLineSeries(_chart, _axisX, _axisY)
            {
                Tag = this
            };
            _upperLine.AllowUserInteraction = false;
            _upperLine.ShowInLegendBox = false;
            _upperLine.IncludeInAutoFit = false;
            _upperLine.Visible = false;
            _chart.FreeformPointLineSeries.Add(_upperLine);

            _centerLine = new FreeformPointLineSeries(_chart, _axisX, _axisY)
            {
                Tag = this,
                LineStyle = {Pattern = LinePattern.Solid},
                AllowUserInteraction = false,
                ShowInLegendBox = false,
                IncludeInAutoFit = false,
                Visible = false
            };
            _chart.FreeformPointLineSeries.Add(_centerLine);

            _lowerLine = new FreeformPointLineSeries(_chart, _axisX, _axisY)
            {
                Tag = this,
                AllowUserInteraction = false,
                ShowInLegendBox = false,
                IncludeInAutoFit = false,
                Visible = false
            };
            _chart.FreeformPointLineSeries.Add(_lowerLine);

            // Copies the current property value, because LimitYToStackSegmentPropertyChanged
            // returns early while the series do not yet exist.
            _upperLine.LimitYToStackSegment = _centerLine.LimitYToStackSegment = _lowerLine.LimitYToStackSegment = LimitYToStackSegment;

            _fillArea = new PolygonSeries(_chart, _axisX, _axisY)
            {
                Tag = this,
                AllowUserInteraction = false,
                BorderVisible = false,
                Fill = {GradientFill = GradientFill.Solid, Color = FillColor},
                ShowInLegendBox = false,
                IncludeInAutoFit = false,
                Visible = false,
                LimitYToStackSegment = LimitYToStackSegment
            };
            _chart.PolygonSeries.Add(_fillArea);

            // All four handles are attached to the centre line series, so GenerateMarkers returns markers
            // from that series.
            ControlPoint controlPoint1 = new ControlPoint();
            controlPoint1.Init(this, _centerLine);
            ControlPoint controlPoint2 = new ControlPoint();
            controlPoint2.Init(this, _centerLine);
            ControlPoint controlPoint3 = new ControlPoint();
            controlPoint3.Init(this, _centerLine);
            ControlPoint controlPoint4 = new ControlPoint();
            controlPoint4.Init(this, _centerLine);

            // The order of adding fixes the index meaning used everywhere else: 0 is upper start,
            // 1 is upper end, 2 is lower start and 3 is lower end.
            ControlPoints.Add(controlPoint1);
            ControlPoints.Add(controlPoint2);
            ControlPoints.Add(controlPoint3);
            ControlPoints.Add(controlPoint4);

            ChartRoutines.UpdateLineAndControlPointStyle(_upperLine, (float) LineWidth, LineColor);
            // The centre line is drawn at half width; with the default LineWidth of 2.0 it is 1.
            ChartRoutines.UpdateLineAndControlPointStyle(_centerLine, (float) LineWidth / 2, LineColor);
            ChartRoutines.UpdateLineAndControlPointStyle(_lowerLine, (float) LineWidth, LineColor);
        }

        /// <summary>
        /// _axisX and _axisY must be set before CreateSeries, because every series is built with
        /// them.
        /// </summary>
        internal override void ConfigureForTrader(TradingChart chart)
        {
            base.ConfigureForTrader(chart);
            // X always comes from the trader's main axis. Y is the axis the trader picks for this
            // tool.
            _axisX = _trader.xAxisMain;
            _axisY = _trader.TraderYAxisFromDrawingTool(this);
            CreateSeries();
        }

        internal override List<SeriesEventMarker> GenerateMarkers()
        {
            // Returns the centre line's live marker list, so clearing that series' markers also
            // empties what callers received.
            return _centerLine.SeriesEventMarkers;
        }

        internal override void ResetDrawingTool()
        {
            // Each series is removed and disposed only if it exists, so this can run before
            // ConfigureForTrader or twice. Setting the fields to null makes every property
            // callback return early afterwards.
            if (_fillArea != null)
            {
                _chart.PolygonSeries.Remove(_fillArea);
                _fillArea.Dispose();
                _fillArea = null;
            }
            if (_upperLine != null)
            {
                _chart.FreeformPointLineSeries.Remove(_upperLine);
                _upperLine.Dispose();
                _upperLine = null;
            }
            if (_centerLine != null)
            {
                // Markers are cleared before removal because GenerateMarkers exposes this series' marker
                // list.
                _centerLine.SeriesEventMarkers.Clear();
                _chart.FreeformPointLineSeries.Remove(_centerLine);
                _centerLine.Dispose();
                _centerLine = null;
            }
            if (_lowerLine != null)
            {
                _chart.FreeformPointLineSeries.Remove(_lowerLine);
                _lowerLine.Dispose();
                _lowerLine = null;
            }
            // The base reset runs only after all four series are gone.
            base.ResetDrawingTool();
        }

        /// <summary>
        /// Geometry is recalculated through PerformToolAction rather than directly.
        /// </summary>
        internal override void SetDisplayPoints()
        {
            PerformToolAction(UpdateFromControlPoints);
        }

        /// <summary>
        /// (x1,y1) and (x2,y2) are the upper line's ends. The lower line is the upper line moved
        /// down by channelWidth and the centre line by half of it. Example: x1=10, y1=100, x2=20,
        /// y2=110, width 8 gives slope 1 and intercept 90; upper runs (10,100)-(20,110), centre
        /// (10,96)-(20,106), lower (10,92)-(20,102). A negative width puts the lower line above the
        /// upper one.
        /// </summary>
        private void SetChannelPoints(double x1, double x2, double y1, double y2, double channelWidth)
        {
            // Slope and y-intercept of the upper line, used to extrapolate it when ExtendLines is
            // on.
            double gradient = (y2 - y1)/(x2 - x1);
            double yIntercept = y1 - gradient*x1;
            if (ExtendLines)
            {
                // The extended end sits 100 X units past the axis maximum, so the lines run beyond
                // the current right edge of the axis range.
                double x = _axisX.Maximum + 100;
                // When extending, the segment starts from whichever endpoint has the smaller X and
                // runs right. Example: with x1=20 and x2=10, all lines start at x=10 using y2, and
                // the point at x1 is not drawn.
                if (x1 < x2)
                {
                    _fillArea.Points = new[]
                    {
                        new PointDouble2D(x1, y1), new PointDouble2D(x, gradient*x + yIntercept),
                        new PointDouble2D(x, gradient*x + yIntercept - channelWidth),
                        new PointDouble2D(x1, y1 - channelWidth)
                    };
                    _upperLine.Points = new[]
                    {
                        new SeriesPoint(x1, y1), new SeriesPoint(x, gradient*x + yIntercept)
                    };
                    _centerLine.Points = new[]
                    {
                        new SeriesPoint(x1, y1 - channelWidth/2), new SeriesPoint(x, gradient*x + yIntercept - channelWidth/2)
                    };
                    _lowerLine.Points = new[]
                    {
                        new SeriesPoint(x1, y1 - channelWidth), new SeriesPoint(x, gradient*x + yIntercept - channelWidth)
                    };
                }
                else
                {
                    _fillArea.Points = new[]
                    {
                        new PointDouble2D(x2, y2), new PointDouble2D(x, gradient*x + yIntercept),
                        new PointDouble2D(x, gradient*x + yIntercept - channelWidth),
                        new PointDouble2D(x2, y2 - channelWidth)
                    };
                    _upperLine.Points = new[]
                    {
                        new SeriesPoint(x2, y2), new SeriesPoint(x, gradient*x + yIntercept)
                    };
                    _centerLine.Points = new[]
                    {
                        new SeriesPoint(x2, y2 - channelWidth/2), new SeriesPoint(x, gradient*x + yIntercept - channelWidth/2)
                    };
                    _lowerLine.Points = new[]
                    {
                        new SeriesPoint(x2, y2 - channelWidth), new SeriesPoint(x, gradient*x + yIntercept - channelWidth)
                    };
                }
            }
            else
            {
                // Without extension, the segments span exactly between the endpoints. The polygon
                // goes upper start, upper end, lower end, lower start, so its outline goes round
                // the channel without crossing.
                _fillArea.Points = new[]
                {
                    new PointDouble2D(x1, y1), new PointDouble2D(x2, y2),
                    new PointDouble2D(x2, y2 - channelWidth), new PointDouble2D(x1, y1 - channelWidth)
                };
                _upperLine.Points = new[]
                {
                    new SeriesPoint(x1, y1), new SeriesPoint(x2, y2)
                };
                _centerLine.Points = new[]
                {
                    new SeriesPoint(x1, y1 - channelWidth/2), new SeriesPoint(x2, y2 - channelWidth/2)
                };
                _lowerLine.Points = new[]
                {
                    new SeriesPoint(x1, y1 - channelWidth), new SeriesPoint(x2, y2 - channelWidth)
                };
            }
            // A zero width would make the polygon flat, so the fill is hidden then even if
            // FillEnabled is true.
            _fillArea.Visible = FillEnabled && (channelWidth != 0);
            // The handles are always put at x1 and x2 on the upper and lower lines, whatever
            // ExtendLines is. A handle dragged off the geometry therefore returns to it, which
            // keeps the lines parallel.
            ControlPoints[0].X = x1;
            ControlPoints[0].Y = y1;
            ControlPoints[1].X = x2;
            ControlPoints[1].Y = y2;
            ControlPoints[2].X = x1;
            ControlPoints[2].Y = y1 - channelWidth;
            ControlPoints[3].X = x2;
            ControlPoints[3].Y = y2 - channelWidth;
        }

        /// <summary>
        /// values is indexed by rounded X. A null array or an X outside it keeps that handle's
        /// current Y. The width is the new upper-end Y minus the current lower-end handle Y, so the
        /// lower end stays put. Example: _startX=4.6 and _endX=9.2 read values[5]=100 and
        /// values[9]=110; with lower end Y 102, the width is 8.
        /// </summary>
        internal void UpdateMagneticMode(double[] values)
        {
            ControlPoint item = ControlPoints[0];
            ControlPoint item1 = ControlPoints[1];
            double lowOhlcY = item.Y;
            double highOhlcY = item1.Y;
            if (values != null)
            {
                // The range check is on the unrounded X. Any X from 0 to Length-1 rounds to an
                // index in that range, so the array read cannot go out of bounds.
                if (_startX >= 0 && _startX <= values.Length - 1)
                {
                    lowOhlcY = values[(int) Math.Round(_startX)];
                }
                if (_endX >= 0 && _endX <= values.Length - 1)
                {
                    highOhlcY = values[(int) Math.Round(_endX)];
                }
            }
            SetChannelPoints(_startX, _endX, lowOhlcY, highOhlcY, highOhlcY - ControlPoints[3].Y);
        }

        /// <summary>
        /// Gets or sets the color of the Parallel Channel lines.
        /// </summary>
        [Description("Gets or sets the color of the Parallel Channel lines.")]
        public Color LineColor
        {
            get { return (Color) GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }
        
        /// <summary>
        /// Gets or sets the width of the Parallel Channel lines.
        /// </summary>
        [Description("Gets or sets the width of the Parallel Channel lines.")]
        [DefaultValue(2.0)]
        public double LineWidth
        {
            // The upper and lower lines use this width; the centre line uses half of it.
            get { return (double) GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }
        
        /// <summary>
        /// Gets or sets the color of the Parallel Channel's colored area.
        /// </summary>
        [Description("Gets or sets the color of the Parallel Channel's colored area.")]
        public Color FillColor
        {
            get { return (Color) GetValue(FillColorProperty); }
            set { SetValue(FillColorProperty, value); }
        }

        /// <summary>
        /// Determines whether the channel area is colored or not. Use FillColor to set the color for the area.
        /// </summary>
        [Description("Determines whether the channel area is colored or not. Use FillColor to set the color for the area.")]
        [DefaultValue(true)]
        public bool FillEnabled
        {
            get { return (bool) GetValue(FillEnabledProperty); }
            set { SetValue(FillEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the channel lines extend to the edge of the chart.
        /// </summary>
        [Description("Gets or sets whether the channel lines extend to the edge of the chart.")]
        [DefaultValue(false)]
        public bool ExtendLines
        {
            get { return (bool) GetValue(ExtendLinesProperty); }
            set { SetValue(ExtendLinesProperty, value); }
        }
        
        /// <summary>
        /// Parallel Channel upper line control points are attached to the nearest OHLC-data value in vertical direction.
        /// </summary>
        [Description("Parallel Channel upper line control points are attached to the nearest OHLC-data value in vertical direction.")]
        [DefaultValue(false)]
        public bool Magnetic
        {
            get { return (bool) GetValue(MagneticProperty); }
            set { SetValue(MagneticProperty, value); }
        }

        /// <summary>
        /// Parallel Channel is clipped outside the main segment, and not shown on segment indicators.
        /// </summary>
        [Description("Parallel Channel is clipped outside the main segment, and not shown on segment indicators.")]
        [DefaultValue(false)]
        public bool LimitYToStackSegment
        {
             get { return (bool) GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }
        
        private static void LineColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ParallelChannel pc = (ParallelChannel) d;
            // Every callback returns early until all four series exist. The stored property value
            // is picked up later by CreateSeries or SetChannelPoints.
            if (pc._fillArea == null || pc._upperLine == null || pc._centerLine == null || pc._lowerLine == null) return;
            pc.PerformToolAction(() =>
            {
                // Restyling goes through PerformToolAction, with the centre line again at half width.
                ChartRoutines.UpdateLineAndControlPointStyle(pc._upperLine, pc.LineWidth, (Color) e.NewValue);
                ChartRoutines.UpdateLineAndControlPointStyle(pc._centerLine, pc.LineWidth/2, (Color) e.NewValue);
                ChartRoutines.UpdateLineAndControlPointStyle(pc._lowerLine, pc.LineWidth, (Color) e.NewValue);
            });
        }

        private static void LineWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ParallelChannel pc = (ParallelChannel) d;
            if (pc._fillArea == null || pc._upperLine == null || pc._centerLine == null || pc._lowerLine == null) return;
            pc.PerformToolAction(() =>
            {
                // Only the width is taken from the change args; the colour is the current
                // LineColor.
                ChartRoutines.UpdateLineAndControlPointStyle(pc._upperLine, (double) e.NewValue, pc.LineColor);
                ChartRoutines.UpdateLineAndControlPointStyle(pc._centerLine, (double) e.NewValue/2, pc.LineColor);
                ChartRoutines.UpdateLineAndControlPointStyle(pc._lowerLine, (double) e.NewValue, pc.LineColor);
            });
        }

        private static void FillColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ParallelChannel pc = (ParallelChannel) d;
            if (pc._fillArea == null || pc._upperLine == null || pc._centerLine == null || pc._lowerLine == null) return;
            pc.PerformToolAction(() => pc._fillArea.Fill.Color = (Color) e.NewValue);
        }

        private static void FillEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ParallelChannel pc = (ParallelChannel) d;
            if (pc._fillArea == null || pc._upperLine == null || pc._centerLine == null || pc._lowerLine == null) return;
            // This sets visibility straight from the new value. The zero-width check in
            // SetChannelPoints applies again at the next rebuild.
            pc.PerformToolAction(() => pc._fillArea.Visible = (bool) e.NewValue);
        }

        private static void ExtendLinesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ParallelChannel pc = (ParallelChannel) d;
            if (pc._fillArea == null || pc._upperLine == null || pc._centerLine == null || pc._lowerLine == null) return;
            // Extending changes geometry rather than style, so the whole channel is rebuilt
            // through SetDisplayPoints.
            pc.SetDisplayPoints();
        }

        private static void MagneticPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ParallelChannel pc = (ParallelChannel) d;
            if (pc._fillArea == null || pc._upperLine == null || pc._centerLine == null || pc._lowerLine == null) return;
            // A full rebuild is needed because UpdateFromControlPoints skips SetChannelPoints when
            // Magnetic is true.
            pc.SetDisplayPoints();
        }
        
        private static void LimitYToStackSegmentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ParallelChannel pc = (ParallelChannel) d;
            if (pc._fillArea == null || pc._upperLine == null || pc._centerLine == null || pc._lowerLine == null) return;
            pc.PerformToolAction(() =>
            {
                // The fill and all three lines always share the same clipping flag.
                pc._fillArea.LimitYToStackSegment = (bool) e.NewValue;
                pc._upperLine.LimitYToStackSegment = pc._centerLine.LimitYToStackSegment = pc._lowerLine.LimitYToStackSegment = (bool) e.NewValue;
            });
        }

        /// <summary>
        /// Rebuilds the channel after a handle drag. Which handle moved is found by comparing the
        /// current handle positions with the values cached in _startX, _endX and _lastUpperStartY to _lastLowerEndY.
        /// </summary>
        private void UpdateFromControlPoints()
        {
            // The indexes follow the order in which CreateSeries added the handles and
            // SetChannelPoints places them.
            ControlPoint upperStart = ControlPoints[0];
            ControlPoint upperEnd = ControlPoints[1];
            ControlPoint lowerStart = ControlPoints[2];
            ControlPoint lowerEnd = ControlPoints[3];

            // Handle visibility depends on _drawinPhase. The default value hides all four handles. UserInputState.SENT_TWO_POINTS
            // shows only the upper pair and makes the three lines visible. Any other value shows
            // all four handles.
            if (_drawinPhase == default(UserInputState))
            {
                upperStart.Visible = false;
                upperEnd.Visible = false;
                lowerStart.Visible = false;
                lowerEnd.Visible = false;
            }
            else if (_drawinPhase == UserInputState.SENT_TWO_POINTS)
            {
                upperStart.Visible = true;
                upperEnd.Visible = true;
                lowerStart.Visible = false;
                lowerEnd.Visible = false;
                _upperLine.Visible = true;
                _centerLine.Visible = true;
                _lowerLine.Visible = true;
            }
            else
            {
                upperStart.Visible = true;
                upperEnd.Visible = true;
                lowerStart.Visible = true;
                lowerEnd.Visible = true;
            }

            // If the two upper handles coincide, there is no direction for the line, so nothing is
            // rebuilt and the cached positions stay as they were. The visibility set above still
            // applies.
            if (upperStart.X == upperEnd.X && upperStart.Y == upperEnd.Y)
            {
                return;
            }

            // If the upper-start handle's X differs from the cached value, it moved; otherwise the
            // lower-start X is taken, in case that handle moved. Example: cached _startX=10,
            // upperStart.X=10 and lowerStart.X=12 give _startX=12. The same rule applies to the
            // end pair.
            _startX = upperStart.X != _startX ? upperStart.X : lowerStart.X;
            _endX = upperEnd.X != _endX ? upperEnd.X : lowerEnd.X;

            // Dragging an upper handle keeps the width from the opposite end pair, so the channel
            // tilts. Dragging a lower handle takes the width from that handle's own pair. Example:
            // lower start dragged from 92 to 90 with upper start at 100 gives width 10. If no
            // cached Y changed, the end pair's width is used.
            double channelWidth = upperEnd.Y - lowerEnd.Y;
            if (upperStart.Y != _lastUpperStartY)
            {
                _lastUpperStartY = upperStart.Y;
                channelWidth = upperEnd.Y - lowerEnd.Y;
            }
            else if (upperEnd.Y != _lastUpperEndY)
            {
                _lastUpperEndY = upperEnd.Y;
                channelWidth = upperStart.Y - lowerStart.Y;
            }
            else if (lowerStart.Y != _lastLowerStartY)
            {
                _lastLowerStartY = lowerStart.Y;
                channelWidth = upperStart.Y - lowerStart.Y;
            }
            else if (lowerEnd.Y != _lastLowerEndY)
            {
                _lastLowerEndY = lowerEnd.Y;
                channelWidth = upperEnd.Y - lowerEnd.Y;
            }

            // In magnetic mode the geometry is set by UpdateMagneticMode from the price data, so only the
            // update request is issued here.
            if (!Magnetic)
            {
                // The upper line is rebuilt through the two upper handles' Y at the new X
                // positions, and every handle is put back onto the result.
                SetChannelPoints(_startX, _endX, upperStart.Y, upperEnd.Y, channelWidth);
            }
            // A recalculation is requested in both modes, including magnetic mode, where the
            // geometry itself was left unchanged above.
            Update(DrawingToolsUpdateFlags.Calculations);
        }
    }
}
