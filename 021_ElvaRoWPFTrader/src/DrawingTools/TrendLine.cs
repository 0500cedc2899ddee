/*
 * Draws a straight line between two control points on a trading chart, with optional extension
 * lines on both sides. ConfigureForTrader picks the axes and then builds three freeform point-line
 * series: an interactive segment that carries both control points, and two non-interactive series
 * for the left and right extensions. Dependency-property callbacks restyle, show or resync these
 * series once they exist, running the changes through PerformToolAction. SyncPosAndControlPtsCore
 * sets visibility by drawing phase and copies the control points into the segment.
 * UpdateRightControlPt and UpdateLeftExtensionLine then derive the segment and extension endpoints
 * from data values or X bounds, and ResetDrawingTool detaches and disposes all three series.
 */
namespace ElvaRo.WPF.Trader.DrawingTools
{
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using ElvaRo.WPF.Charting;
    using ElvaRo.WPF.Charting.EventMarkers;
    using ElvaRo.WPF.Charting.SeriesXY;

    using ElvaRo.WPF.Trader.Routines;
    using System;

    #region --- TrendLine ---

    /// <summary>
    /// Trend Line Drawing Tool.
    /// </summary>
    public class TrendLine : DrawingTool
    {
        /// <summary>
        /// The segment series between the two control points; it alone takes user interaction and
        /// holds the control points and event markers.
        /// </summary>
        private FreeformPointLineSeries CtrlSeries3;
        /// <summary>
        /// Left extension series, running from a given left X to the segment's first point.
        /// </summary>
        private FreeformPointLineSeries CtrlSeries;
        /// <summary>
        /// Right extension series, running from the segment's second point to a given right X.
        /// </summary>
        private FreeformPointLineSeries CtrlSeries2;
        private const double DefaultLineWidth = 2d;

        #region --- Construction ---

        /// <summary>
        /// Creates a new Trend Line instance.
        /// </summary>
        public TrendLine()
            : base()
        {
            // Update defaults to current settings
            LineColor = Definitions.AppearanceSettings.LineSeriesColor;
        }

        /// <summary>
        /// Initializes instance.
        /// </summary>
        private void InitInstance()
        {
            // Uses _axisX and _axisY, so ConfigureForTrader must assign both before calling this
            // method.
            CtrlSeries = new FreeformPointLineSeries(_chart, _axisX, _axisY);
            CtrlSeries.Tag = this;
            CtrlSeries.AllowUserInteraction = false;
            CtrlSeries.ShowInLegendBox = false;
            CtrlSeries.IncludeInAutoFit = false;
            CtrlSeries.LineStyle.Pattern = LinePattern.Solid;
            // Extension visibility follows ShowExtensions at creation; later changes arrive
            // through the ShowExtensionsProperty callback.
            CtrlSeries.Visible = ShowExtensions;
            _chart.FreeformPointLineSeries.Add(CtrlSeries);

            CtrlSeries2 = new FreeformPointLineSeries(_chart, _axisX, _axisY);
            CtrlSeries2.Tag = this;
            CtrlSeries2.AllowUserInteraction = false;
            CtrlSeries2.ShowInLegendBox = false;
            CtrlSeries2.IncludeInAutoFit = false;
            CtrlSeries2.LineStyle.Pattern = LinePattern.Solid;
            CtrlSeries2.Visible = ShowExtensions;
            _chart.FreeformPointLineSeries.Add(CtrlSeries2);

            // Only the segment is interactive and highlighted, so picking and dragging act on it
            // rather than on the extensions.
            CtrlSeries3 = new FreeformPointLineSeries(_chart, _axisX, _axisY);
            CtrlSeries3.Tag = this;
            CtrlSeries3.AllowUserInteraction = true;
            CtrlSeries3.Highlight = ElvaRo.WPF.Charting.Highlight.Simple;
            CtrlSeries3.ShowInLegendBox = false;
            CtrlSeries3.IncludeInAutoFit = false;
            _chart.FreeformPointLineSeries.Add(CtrlSeries3);

            // Create line edges
            ControlPoint cp1 = new ControlPoint();
            // Both control points are bound to the segment series; other methods read index 0 as
            // the first end and index 1 as the second.
            cp1.Init(this, CtrlSeries3);
            ControlPoint cp2 = new ControlPoint();
            cp2.Init(this, CtrlSeries3);
            ControlPoints.Add(cp1);
            ControlPoints.Add(cp2);

            // Property callbacks return early while the series are null, so a color or width set
            // before configuration (such as the constructor's color) only reaches the series
            // through these calls.
            ChartRoutines.UpdateLineAndControlPointStyle(CtrlSeries3, (float)LineWidth, LineColor);
            ChartRoutines.UpdateLineAndControlPointStyle(CtrlSeries, (float)LineWidth, LineColor);
            ChartRoutines.UpdateLineAndControlPointStyle(CtrlSeries2, (float)LineWidth, LineColor);

            // Applied here for the same reason: the LimitYToStackSegment callback does nothing
            // before the series exist.
            CtrlSeries3.LimitYToStackSegment = CtrlSeries.LimitYToStackSegment = CtrlSeries2.LimitYToStackSegment = LimitYToStackSegment;
        }

        /// <summary>
        /// this code is also being used during initializing concrete drawing tool after deserializing
        /// </summary>
        /// <param name="chartBase"></param>
        internal override void ConfigureForTrader(TradingChart chart)
        {
            // Base initialization runs first because _trader is read just after it.
            base.ConfigureForTrader(chart);

            // Base configuration has set _trader by now; the Y axis is chosen per tool by the
            // trading chart.
            _axisX = _trader.xAxisMain;
            _axisY = _trader.TraderYAxisFromDrawingTool(this);

            // Builds the series only after the axes are assigned, which is what InitInstance
            // needs.
            InitInstance();
        }

        #endregion

        internal override System.Collections.Generic.List<SeriesEventMarker> GenerateMarkers()
        {
            // Markers come only from the segment series; the extensions add none.
            return CtrlSeries3.SeriesEventMarkers;
        }

        /// <summary>
        /// Removes drawable object from chart.
        /// </summary>
        internal override void ResetDrawingTool()
        {
            // Each series is checked for null, so resetting before configuration or resetting
            // twice does no harm, and nulling the fields makes later property callbacks return
            // early.
            if (CtrlSeries3 != null)
            {
                CtrlSeries3.SeriesEventMarkers.Clear();
                _chart.FreeformPointLineSeries.Remove(CtrlSeries3);
                CtrlSeries3.Dispose();
                CtrlSeries3 = null;
            }

            if (CtrlSeries != null)
            {
                CtrlSeries.SeriesEventMarkers.Clear();
                _chart.FreeformPointLineSeries.Remove(CtrlSeries);
                CtrlSeries.Dispose();
                CtrlSeries = null;
            }

            if (CtrlSeries2 != null)
            {
                CtrlSeries2.SeriesEventMarkers.Clear();
                _chart.FreeformPointLineSeries.Remove(CtrlSeries2);
                CtrlSeries2.Dispose();
                CtrlSeries2 = null;
            }

            // Base reset runs last, after all three series have been detached from the chart.
            base.ResetDrawingTool();
        }

        /// <summary>
        /// Sync view and controlpoint their values.
        /// </summary>
        internal override void SetDisplayPoints()
        {
            // Runs the sync through PerformToolAction, which the property callbacks also use for
            // their changes.
            PerformToolAction(SyncPosAndControlPtsCore);
        }

        /// <summary>
        /// Rebuilds the segment from the control point X values, taking each Y from fdata at the
        /// nearest index when that X is within range. Otherwise, or when fdata is null, the control
        /// point's own Y is kept. For example, with 10 values, X=3.4 reads fdata[3] and X=12 keeps
        /// its Y. The control points themselves are not changed.
        /// </summary>
        internal void UpdateRightControlPt(double[] fdata)
        {
            var cp1 = this.ControlPoints[0];
            var cp2 = this.ControlPoints[1];

            double y1 = cp1.Y;
            double y2 = cp2.Y;

            if (fdata != null)
            {
                // The range test comes before rounding, so X=-0.4 is rejected even though it would
                // round to 0, while X=Length-1 maps to the last index.
                if (cp1.X >= 0 && cp1.X <= fdata.Length - 1)
                {
                    y1 = fdata[(int)Math.Round(cp1.X)];
                }
                if (cp2.X >= 0 && cp2.X <= fdata.Length - 1)
                {
                    y2 = fdata[(int)Math.Round(cp2.X)];
                }
            }

            this.CtrlSeries3.Points = new SeriesPoint[]
            {
                     new SeriesPoint( cp1.X, y1 ),
                     new SeriesPoint( cp2.X, y2 )
                 };

        }

        /// <summary>
        /// Extension ends lie on the straight line through the segment's two points. Nothing is
        /// updated until the segment has at least two points.
        /// </summary>
        internal void UpdateLeftExtensionLine(double leftX, double rightX)
        {
            // Update extensions if needed.
            if (this.CtrlSeries3.PointCount > 1)
            {
                // Left Y = P1.Y - slope*(P1.X - leftX). For example, with P0=(10,100), P1=(20,120)
                // and leftX=0, the slope is 2 and Y = 120 - 40 = 80.
                this.CtrlSeries.Points = new SeriesPoint[]
                {
                    new SeriesPoint(leftX,  -1 * ( (this.CtrlSeries3.Points[1].Y - this.CtrlSeries3.Points[0].Y) * (this.CtrlSeries3.Points[1].X - leftX) / (this.CtrlSeries3.Points[1].X - this.CtrlSeries3.Points[0].X) - this.CtrlSeries3.Points[1].Y  )),
                    new SeriesPoint(this.CtrlSeries3.Points[0].X,  this.CtrlSeries3.Points[0].Y)
                };

                // Right Y = P0.Y + slope*(rightX - P0.X). With the same points and rightX=30, Y =
                // 100 + 2*20 = 140.
                this.CtrlSeries2.Points = new SeriesPoint[]
                {
                    new SeriesPoint(this.CtrlSeries3.Points[1].X,  this.CtrlSeries3.Points[1].Y),
                    new SeriesPoint(rightX,  (this.CtrlSeries3.Points[1].Y - this.CtrlSeries3.Points[0].Y) * (rightX - this.CtrlSeries3.Points[0].X) / (this.CtrlSeries3.Points[1].X - this.CtrlSeries3.Points[0].X) + this.CtrlSeries3.Points[0].Y)
                };
            }
        }

        #region Line

        /// <summary>
        /// Gets or sets the color of the Trend Line.
        /// </summary>
        [Description("Gets or sets the color of the Trend Line.")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the width of the Trend Line.
        /// </summary>
        [Description("Gets or sets the width of the Trend Line.")]
        [DefaultValue(2.0)]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether dashed lines are shown from edges through chart.
        /// </summary>
        [Description("Show dashed extension lines for the Trend Line.")]
        [DefaultValue(false)]
        public bool ShowExtensions
        {
            get { return (bool)GetValue(ShowExtensionsProperty); }
            set { SetValue(ShowExtensionsProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether Trend Line is positioned to nearest data point (HLOC) or can be positioned freely.
        /// </summary>
        [Description("Trend Line is attached to the nearest OHLC-data value in vertical direction.")]
        [DefaultValue(false)]
        public bool Magnetic
        {
            // When true, SyncPosAndControlPtsCore does not copy control point positions into the
            // segment.
            get { return (bool)GetValue(MagneticProperty); }
            set { SetValue(MagneticProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether Trend Line may be clipped outside its main segment, and shown on slave segments.
        /// </summary>
        [Description("Trend Line is clipped outside the main segment, and not shown on segment indicators.")]
        [DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        #endregion

        #region --- DependencyProperty Methods---

        /// <summary>
        /// The default color comes from the appearance settings. The callback restyles all three
        /// series together, keeping the current width, and does nothing until the series exist.
        /// </summary>
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register("LineColor", typeof(Color), typeof(TrendLine), new PropertyMetadata(Definitions.AppearanceSettings.LineSeriesColor, (d, e) =>
        {
            TrendLine _this = (TrendLine)d;
            if (_this.CtrlSeries3 == null || _this.CtrlSeries == null || _this.CtrlSeries2 == null)
                return;

            _this.PerformToolAction(() =>
            {
                // line color changed
                ChartRoutines.UpdateLineAndControlPointStyle(_this.CtrlSeries3, _this.LineWidth, (Color)e.NewValue);
                ChartRoutines.UpdateLineAndControlPointStyle(_this.CtrlSeries, _this.LineWidth, (Color)e.NewValue);
                ChartRoutines.UpdateLineAndControlPointStyle(_this.CtrlSeries2, _this.LineWidth, (Color)e.NewValue);
            });
        }));
        /// <summary>
        /// The default of 2.0 matches the DefaultValue attribute. The new width is applied to all
        /// three series with the current color.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register("LineWidth", typeof(double), typeof(TrendLine), new PropertyMetadata(2.0, (d, e) =>
        {
            TrendLine _this = (TrendLine)d;

            if (_this.CtrlSeries3 == null || _this.CtrlSeries == null || _this.CtrlSeries2 == null)
                return;

            _this.PerformToolAction(() =>
            {
                // line width changed
                ChartRoutines.UpdateLineAndControlPointStyle(_this.CtrlSeries3, (double)e.NewValue, _this.LineColor);
                ChartRoutines.UpdateLineAndControlPointStyle(_this.CtrlSeries, (double)e.NewValue, _this.LineColor);
                ChartRoutines.UpdateLineAndControlPointStyle(_this.CtrlSeries2, (double)e.NewValue, _this.LineColor);
            });
        }));
        /// <summary>
        /// Toggles only the two extension series; the segment's visibility stays with
        /// SyncPosAndControlPtsCore.
        /// </summary>
        public static readonly DependencyProperty ShowExtensionsProperty = DependencyProperty.Register("ShowExtensions", typeof(bool), typeof(TrendLine), new PropertyMetadata(false, (d, e) =>
        {
            TrendLine _this = (TrendLine)d;
            if (_this.CtrlSeries3 == null || _this.CtrlSeries == null || _this.CtrlSeries2 == null)
                return;

            _this.PerformToolAction(() =>
            {
                // extensions changed
                _this.CtrlSeries.Visible = (bool)e.NewValue;
                _this.CtrlSeries2.Visible = (bool)e.NewValue;
                // The resync runs Update with calculation flags, so the extension lines get
                // recomputed after being shown or hidden.
                _this.SetDisplayPoints();
            });
        }));
        /// <summary>
        /// Changing Magnetic only triggers a resync, which decides whether control points are
        /// copied into the segment.
        /// </summary>
        public static readonly DependencyProperty MagneticProperty = DependencyProperty.Register("Magnetic", typeof(bool), typeof(TrendLine), new PropertyMetadata(false, (d, e) =>
        {
            TrendLine _this = (TrendLine)d;
            if (_this.CtrlSeries3 == null || _this.CtrlSeries == null || _this.CtrlSeries2 == null)
                return;

            _this.PerformToolAction(() =>
            {
                _this.SetDisplayPoints();
            });
        }));
        /// <summary>
        /// Keeps all three series' LimitYToStackSegment in step with the property.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(TrendLine), new PropertyMetadata(false, (d, e) =>
        {
            TrendLine _this = (TrendLine)d;

            if (_this.CtrlSeries3 == null || _this.CtrlSeries == null || _this.CtrlSeries2 == null)
                return;

            _this.PerformToolAction(() =>
            {
                _this.CtrlSeries3.LimitYToStackSegment = (bool)e.NewValue;
                _this.CtrlSeries.LimitYToStackSegment = (bool)e.NewValue;
                _this.CtrlSeries2.LimitYToStackSegment = (bool)e.NewValue;
            });
        }));

        #endregion

        /// <summary>
        /// Sets visibility by drawing phase. FIRST_LEFT_MOUSE hides the segment and both points,
        /// SENT_TWO_POINTS shows the segment and only the first point, and any other phase shows
        /// everything.
        /// </summary>
        private void SyncPosAndControlPtsCore()
        {
            ControlPoint pc1 = ControlPoints[0];
            ControlPoint pc2 = ControlPoints[1];

            if (_drawinPhase == UserInputState.FIRST_LEFT_MOUSE)
            {
                pc1.Visible = false;
                pc2.Visible = false;
                CtrlSeries3.Visible = false;
            }
            else
                if (_drawinPhase == UserInputState.SENT_TWO_POINTS)
            {
                pc1.Visible = true;
                pc2.Visible = false;
                CtrlSeries3.Visible = true;
            }
            else
            {
                pc1.Visible = true;
                pc2.Visible = true;
                CtrlSeries3.Visible = true;
            }

            // When both control points coincide, the segment is left unchanged and Update is not
            // called, so a zero-length line is never pushed.
            if (pc1.X != pc2.X || pc1.Y != pc2.Y)
            {
                // In magnetic mode the segment is not written here; it keeps its last points until
                // another method, such as UpdateRightControlPt, sets them.
                if (!Magnetic)
                {
                    CtrlSeries3.Points = new SeriesPoint[]
                    {
                        new SeriesPoint(pc1.X, pc1.Y),
                        new SeriesPoint(pc2.X, pc2.Y)
                    };
                }

                // Recalculation runs in both modes, as long as the two points differ.
                Update(DrawingToolsUpdateFlags.Calculations);
            }
        }
    }

    #endregion
}
