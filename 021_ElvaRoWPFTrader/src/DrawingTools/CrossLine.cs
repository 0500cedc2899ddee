/*
 * Draws a crosshair-style chart tool: a horizontal constant line and a vertical freeform line
 * through one control point. ConfigureForTrader picks the axes from the trader and then builds
 * both series and the control point. This has to happen before SetLocation, GenerateMarkers or
 * SetDisplayPoints run, because those use the series without a null check. The property-changed
 * handlers pass color, width, magnetic and segment-clipping changes to both series through
 * PerformToolAction. SetDisplayPoints shows or hides the cross by drawing phase and, when not
 * magnetic, moves both lines to the control point. ResetDrawingTool removes and disposes both
 * series.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;


namespace ElvaRo.WPF.Trader.DrawingTools
{
    public class CrossLine : DrawingTool
    {
        #region Dependency Properties

        /// Identified the LineColor dependency property
        public static readonly DependencyProperty LineColorProperty =
            DependencyProperty.Register("LineColor", typeof(Color), typeof(CrossLine), 
            new PropertyMetadata(Definitions.AppearanceSettings.LineSeriesColor, 
            LineColor_Changed));
        
        /// Identified the LineWidth dependency property
        public static readonly DependencyProperty LineWidthProperty =
            DependencyProperty.Register("LineWidth", typeof(double), typeof(CrossLine), 
            new PropertyMetadata(DEFAULT_LINE_WIDTH, LineWidth_Changed));
        
        /// Identified the Magnetic dependency property
        public static readonly DependencyProperty MagneticProperty =
            DependencyProperty.Register("Magnetic", typeof(bool), typeof(CrossLine),
            new PropertyMetadata(false, Magnetic_Changed));
        
        /// Identified the LimitYToStackSegment dependency property
        public static readonly DependencyProperty LimitYToStackSegmentProperty
            = DependencyProperty.Register("LimitYToStackSegment", typeof(bool),
            typeof(CrossLine), new PropertyMetadata(false, LimitYToStackSegment_Changed));

        #endregion Dependency Properties

        #region Public Properties

        /// Color of the Line.
        [Description("Gets or sets the color of the Cross Line.")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }

        /// Width of the Line.
        [Description("Gets or sets the width of the Cross Line.")]
        [DefaultValue(DEFAULT_LINE_WIDTH)]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        /// Magnetic property.
        [Description("Cross Line is attached to the nearest OHLC-data value in vertical direction.")]
        [DefaultValue(false)]
        public bool Magnetic
        {
            get { return (bool)GetValue(MagneticProperty); }
            set { SetValue(MagneticProperty, value); }
        }

        /// LimitYToStackSegment property.
        [Description("Cross Line is clipped outside the main segment, and not shown on segment indicators.")]
        [DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        #endregion Public Properties

        #region Static Event Handlers

        private static void LineColor_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var l = (CrossLine)d;
            // Before ConfigureForTrader has built the series, or after ResetDrawingTool has
            // cleared them, the new value is only stored. CreateLine reads the properties when it
            // runs, so the value still takes effect later.
            if (l.lineS == null || l.highlight == null) { return; }

            l.PerformToolAction(() =>
            {
                l.lineS.LineStyle.Color = (Color)e.NewValue;
                // The highlight line and its control point are restyled together, so the vertical
                // line and its handle keep the same color and width as the horizontal line.
                Routines.ChartRoutines.UpdateLineAndControlPointStyle(l.highlight, l.LineWidth, (Color)e.NewValue);
            });
        }

        private static void LineWidth_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var l = (CrossLine)d;
            if (l.lineS == null || l.highlight == null) { return; }
            l.PerformToolAction(() =>
            {
                l.lineS.LineStyle.Width = (double)e.NewValue;
                Routines.ChartRoutines.UpdateLineAndControlPointStyle(l.highlight, (double)e.NewValue, l.LineColor);
            });
        }

        private static void Magnetic_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var l = (CrossLine)d;
            if (l.lineS == null || l.highlight == null) { return; }
            l.PerformToolAction(() =>
            {
                // Magnetic is not applied to any series. Re-running the display points lets
                // UpdateCrossAppearance decide whether both lines follow the control point.
                l.SetDisplayPoints();
            });
        }

        private static void LimitYToStackSegment_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var l = (CrossLine)d;
            if (l.lineS == null || l.highlight == null) { return; }
            l.PerformToolAction(() =>
            {
                // Both series get the same clipping flag, so the two arms of the cross are always
                // clipped alike.
                l.lineS.LimitYToStackSegment = (bool)e.NewValue;
                l.highlight.LimitYToStackSegment = (bool)e.NewValue;
            });
        }

        #endregion Static Event Handlers


        public CrossLine()
        {
            // The series do not exist yet, so the changed handler would return early even if it
            // fired.
            LineColor = Definitions.AppearanceSettings.LineSeriesColor;
        }

        #region Private Methods

        /// <summary>
        /// Builds the horizontal ConstantLine and the vertical highlight series. Both start hidden
        /// and are kept out of the legend and auto-fit. The ControlPoint bound to highlight is the
        /// one added here, so ControlPoints[0] elsewhere refers to it. This depends on _chart,
        /// _axisX and _axisY, which are set before the call.
        /// </summary>
        private void CreateLine()
        {
            lineS = new ConstantLine(_chart, _axisX, _axisY)
            {
                Tag = this,
                AllowUserInteraction = false,
            };
            lineS.LineStyle.Width = (float)LineWidth;
            lineS.LineStyle.Color = LineColor;
            lineS.LimitYToStackSegment = LimitYToStackSegment;
            lineS.ShowInLegendBox = false;
            lineS.IncludeInAutoFit = false;
            // Stays hidden until UpdateCrossAppearance sees that drawing is past the first left
            // click.
            lineS.Visible = false;

            _chart.ConstantLines.Add(lineS);

            highlight = new FreeformPointLineSeries(_chart, _axisX, _axisY)
            {
                Tag = this,
                AllowUserInteraction = false,
                IncludeInAutoFit = false,
                ShowInLegendBox = false,
            };
            highlight.LineStyle.Width = LineWidth;
            highlight.LineStyle.Color = LineColor;
            highlight.LimitYToStackSegment = LimitYToStackSegment;

            highlight.Visible = false;
            _chart.FreeformPointLineSeries.Add(highlight);

            var hCP = new ControlPoint();
            hCP.Init(this, highlight);
            ControlPoints.Add(hCP);
            Routines.ChartRoutines.UpdateLineAndControlPointStyle(highlight, LineWidth, LineColor);
        }

        internal override void ConfigureForTrader(TradingChart chart)
        {
            // The base call runs first. The axes are then read from _trader before CreateLine
            // uses them.
            base.ConfigureForTrader(chart);
            _axisX = _trader.xAxisMain;
            _axisY = _trader.TraderYAxisFromDrawingTool(this);
            CreateLine();
        }

        internal override List<ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker> GenerateMarkers()
        {
            // The markers live on the highlight series, so this only works between
            // ConfigureForTrader and ResetDrawingTool.
            return highlight.SeriesEventMarkers;
        }

        internal override void ResetDrawingTool()
        {
            // Each series is removed from its chart collection before it is disposed, then set to
            // null. A second reset skips both blocks, and the property handlers return early
            // afterwards.
            if (lineS != null)
            {
                _chart.ConstantLines.Remove(lineS);
                lineS.Dispose();
                lineS = null;
            }

            if (highlight != null)
            {
                // Markers are cleared before the series is removed from the chart and disposed.
                highlight.SeriesEventMarkers.Clear();
                _chart.FreeformPointLineSeries.Remove(highlight);
                highlight.Dispose();
                highlight = null;
            }

            base.ResetDrawingTool();
        }

        internal override void SetDisplayPoints()
        {
            // Goes through PerformToolAction like the property handlers, so display updates are
            // wrapped the same way.
            PerformToolAction(UpdateCrossAppearance);
        }

        #endregion Private Methods


        #region Internal Methods

        /// <summary>
        /// Snaps the horizontal line to the data value at the control point's X, rounded to the
        /// nearest index. For example, X = 3.6 with 10 values reads values[4]. Math.Round sends
        /// midpoints to even, so X = 2.5 reads values[2]. If values is null or X lies outside 0 to
        /// Length-1, the control point's own Y is used instead.
        /// </summary>
        internal void SetLocation(double[] values)
        {
            ControlPoint cp = ControlPoints[0];
            double cp_y = cp.Y;
            if (values != null && cp.X >= 0 && cp.X <= values.Length - 1)
            {
                cp_y = values[(int)Math.Round(cp.X)];
            }

            // Only the horizontal line moves. The control point's Y and the vertical line are left
            // as they were.
            lineS.Value = cp_y;
        }
        
        /// <summary>
        /// Sets the location of cross line: a line going through point (xValue, yValue).
        /// Note: output in view coordinates - not indexes.
        /// </summary>
        public void SetLocation(double xValue, double yValue)
        {
            // Writes the control point and both lines directly. Magnetic is not checked here, and
            // Update is not called.
            ControlPoints[0].X = xValue;
            ControlPoints[0].Y = yValue;
            lineS.Value = yValue;

            // The vertical line is two points at the same X, with Y at -100000 and 100000. It
            // therefore looks vertical across any visible Y range inside those bounds.
            highlight.Points = new SeriesPoint[]{
                new SeriesPoint(xValue, -100000),
                new SeriesPoint(xValue, 100000) };
        }
        #endregion Internal Methods


        #region Attributes
        /// Tool's line
        internal ConstantLine lineS;
        /// Tool's highlight line
        internal FreeformPointLineSeries highlight;
        /// Default value of LineWidth
        private const double DEFAULT_LINE_WIDTH = 2;
        #endregion Attributes

        private void UpdateCrossAppearance()
        {
            // Before the first click, the control point and both lines are hidden together, so no
            // part of the cross shows on its own.
            if(_drawinPhase == UserInputState.FIRST_LEFT_MOUSE)
            {
                ControlPoints[0].Visible = false;
                lineS.Visible = false;
                highlight.Visible = false;
            }
            else
            {
                ControlPoints[0].Visible = true;
                lineS.Visible = true;
                highlight.Visible = true;
            }
            // With Magnetic on, neither line is moved here. lineS keeps whatever value was last
            // set, for example by SetLocation(values), instead of jumping back to the control
            // point's Y.
            if (!Magnetic)
            {
                lineS.Value = ControlPoints[0].Y;
                highlight.Points = new SeriesPoint[]{
                    new SeriesPoint(ControlPoints[0].X, -100000),
                    new SeriesPoint(ControlPoints[0].X, 100000) };
            }
            // Runs after visibility and positions are settled, so the Calculations pass sees the
            // final state of the cross.
            Update(DrawingToolsUpdateFlags.Calculations);
        }
    }
}
