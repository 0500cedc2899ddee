/*
 * Draws a vertical line at one X value on a trading chart. The line is a two-point freeform series
 * that runs from Y = -100000 to 100000. A transparent point-tracking cursor sits at the same X,
 * and its drag event moves the line to the cursor's new X. SetLocation places both at once.
 * Configuration must run before anything else: until it does, the series fields are null and the
 * property callbacks do nothing. The tool produces no event markers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.EventMarkers;

namespace ElvaRo.WPF.Trader.DrawingTools
{
    public class VerticalLine : DrawingTool
    {
        /// <summary>
        /// Used both as the registered LineWidth default and in its DefaultValue attribute.
        /// </summary>
        private const double lineThickness = 2;

        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register("LineColor",
            typeof(System.Windows.Media.Color), typeof(VerticalLine), new PropertyMetadata(Definitions.AppearanceSettings.LineSeriesColor,
            new PropertyChangedCallback(OnColor)));

        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register("LineWidth",
            typeof(double), typeof(VerticalLine), new PropertyMetadata(lineThickness, new PropertyChangedCallback(OnLineWidth)));

        /// <summary>
        /// The registered default here is true.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register("LimitYToStackSegment",
            typeof(bool), typeof(VerticalLine), new PropertyMetadata(true, new PropertyChangedCallback(OnLimitYToStackSegment)));

        /// <summary>
        /// Null until ini runs and after ResetDrawingTool; the property callbacks require both
        /// fields to be set.
        /// </summary>
        internal FreeformPointLineSeries mobjverticalline;
        internal LineSeriesCursor mobjpointcursor;

        public VerticalLine()
        {
            this.LineColor = Definitions.AppearanceSettings.LineSeriesColor;
        }
        #region --- Methods in Internal use --- 

        void ini()
        {
            // Needs the axes that ConfigureForTrader sets before calling this.
            mobjverticalline = new FreeformPointLineSeries(_chart, _axisX, _axisY);
            ((UserInteractiveObjectInt)mobjverticalline).Tag = this;
            mobjverticalline.IncludeInAutoFit = false;
            mobjverticalline.ShowInLegendBox = false;
            mobjverticalline.PointsVisible = false;
            mobjverticalline.LineStyle.Width = this.LineWidth;
            mobjverticalline.LineStyle.Color = this.LineColor;
            mobjverticalline.LimitYToStackSegment = this.LimitYToStackSegment;
            // The line starts hidden and appears only once redraw runs past the first click.
            mobjverticalline.Visible = false;
            _chart.FreeformPointLineSeries.Add(mobjverticalline);

            mobjpointcursor = new LineSeriesCursor(_chart, _axisX);
            ((UserInteractiveObjectInt)mobjpointcursor).Tag = this;
            mobjpointcursor.Visible = false;
            // The cursor width follows LineWidth, and OnLineWidth keeps the two in step.
            mobjpointcursor.LineStyle.Width = LineWidth;
            // Alpha 0 makes the cursor line invisible, so only the freeform series shows while the
            // cursor's drag event moves it.
            mobjpointcursor.LineStyle.Color = Color.FromArgb(0, 0, 0, 0);
            mobjpointcursor.Style = CursorStyle.PointTracking;
            mobjpointcursor.DraggedByUser += new MouseEventHandler(On_LinePointDraggedByUser);
            _chart.LineSeriesCursors.Add(mobjpointcursor);
        }

        internal override void ConfigureForTrader(TradingChart objchart)
        {
            // The base configuration runs first, then the axes are chosen, and ini runs last
            // because it uses them.
            base.ConfigureForTrader(objchart);
            _axisX = _trader.xAxisMain;
            _axisY = _trader.TraderYAxisFromDrawingTool(this);
            ini();
        }

        internal override List<SeriesEventMarker> GenerateMarkers()
        {
            // Returns null because this tool has no event markers.
            return null;
        }

        internal override void ResetDrawingTool()
        {
            // Each object leaves the chart before it is disposed, and the nulled fields turn the
            // property callbacks into no-ops.
            if (this.mobjverticalline != null)
            {
                this._chart.FreeformPointLineSeries.Remove(this.mobjverticalline);
                this.mobjverticalline.Dispose();
                this.mobjverticalline = null;
            }
            if (this.mobjpointcursor != null)
            {
                this._chart.LineSeriesCursors.Remove(this.mobjpointcursor);
                this.mobjpointcursor.Dispose();
                this.mobjpointcursor = null;
            }
            base.ResetDrawingTool();
        }

        internal override void SetDisplayPoints()
        {
            PerformToolAction(new Action(redraw));
        }

        private void redraw()
        {
            // On the first click only the line is hidden; the cursor's visibility is left as it
            // was.
            if (_drawinPhase == UserInputState.FIRST_LEFT_MOUSE)
            {
                mobjverticalline.Visible = false;
                return;
            }
            // Redraw only toggles visibility and never sets points; those come from SetLocation or
            // dragging.
            mobjverticalline.Visible = true;
            mobjpointcursor.Visible = true;
        }

        /// <summary>
        /// Rebuilds the line at the dragged cursor's X. A cursor at 42.5 gives points (42.5,
        /// -100000) and (42.5, 100000), so the line covers only Y values inside that fixed span.
        /// </summary>
        private void On_LinePointDraggedByUser(object sender, MouseEventArgs e)
        {
            double cursorX = (sender as LineSeriesCursor).ValueAtXAxis;
            mobjverticalline.Points = new SeriesPoint[] { new SeriesPoint(cursorX, -100000), new SeriesPoint(cursorX, 100000), };
        }

        #endregion
        #region --- Public Methods and Properties --- 

        /// <summary>
        /// Moves the line and the cursor together so they stay on the same X; it needs ini to have
        /// run.
        /// </summary>
        public void SetLocation(double xValue)
        {
            mobjverticalline.Points = new SeriesPoint[] { new SeriesPoint(xValue, -100000), new SeriesPoint(xValue, 100000), };
            mobjpointcursor.ValueAtXAxis =  xValue;
        }

        /// <summary>
        /// Gets or sets the color of the Vertical Line.
        /// </summary>
        [Description("Gets or sets the color of the Vertical Line.")]
        public System.Windows.Media.Color LineColor
        {
            get { return (System.Windows.Media.Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the width of the Vertical Line.
        /// </summary>
        [Description("Gets or sets the width of the Vertical Line.")]
        [DefaultValue(lineThickness)]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }


        /// <summary>
        /// Vertical Line is clipped outside the main segment, and not shown on segment indicators.
        /// </summary>
        [Description("Vertical Line is clipped outside the main segment, and not shown on segment indicators.")]
        [DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        #endregion

        #region --- Internal callbacks for DependencyProperties ---


        /// <summary>
        /// Only the visible line changes color; the cursor stays transparent.
        /// </summary>
        static void OnColor(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (VerticalLine)d;
            if (obj.mobjverticalline == null || obj.mobjpointcursor == null) return;
            obj.PerformToolAction(() => {
                obj.mobjverticalline.LineStyle.Color = (Color)e.NewValue;
            });
        }


        static void OnLineWidth(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (VerticalLine)d;
            if (obj.mobjverticalline == null || obj.mobjpointcursor == null) return;
            obj.PerformToolAction(() => {
                // Width goes to both objects so the cursor stays as wide as the line.
                obj.mobjverticalline.LineStyle.Width = (double)e.NewValue;
                obj.mobjpointcursor.LineStyle.Width = (double)e.NewValue;
            });
        }

        static void OnLimitYToStackSegment(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (VerticalLine)d;
            if (obj.mobjverticalline == null || obj.mobjpointcursor == null) return;
            obj.PerformToolAction(() => {
                // Only the line is clipped; the cursor is left as it is.
                obj.mobjverticalline.LimitYToStackSegment = (bool)e.NewValue;
            });
        }

        #endregion
    }
}
