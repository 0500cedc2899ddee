using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.DrawingTools
{
    /// <summary>
    /// Represents a Horizontal Ray for the TradingChart. 
    /// It will be drawn starting from the specified Y value (can be changed in Y and X direction) and in the direction of X increasing.
    /// Operations supported: 
    ///  1. move tool in Y direction;
    ///  2. attach to the closest to Y value Price/Volume/Indicator data (see Magnetic property);
    ///  3. clipping by the chart segment;
    /// </summary>
    public class HorizontalRay : DrawingTool
    {
        #region Fields (1)

        /// <summary>
        /// Two-point series: the control point and a far-right end point at the same Y.
        /// </summary>
        private PointLineSeries raySeries;
        private const double DefaultLineWidth = 2.0;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Create a new HorizontalRay object.
        /// </summary>
        public HorizontalRay()
        {
            // Assigned in code as well as by the metadata default so every instance starts with
            // the appearance colour.
            this.LineColor = Definitions.AppearanceSettings.LineSeriesColor;
        }

        #endregion Constructors

        #region Properties (4)

        /// <summary>
        /// Gets or sets the color of the Horizontal Ray.
        /// </summary>
        [Description("Gets or sets the color of the Horizontal Ray.")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }
        /// <summary>
        /// Gets or sets the width of the Horizontal Ray.
        /// </summary>
        [Description("Gets or sets the width of the Horizontal Ray.")]
        [System.ComponentModel.DefaultValue(2.0)]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets automatic movement of the tool to the nearest OHLC-data value in Y direction.
        /// </summary>
        [Description("Horizontal Ray is attached to the nearest OHLC-data value in vertical direction.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool Magnetic
        {
            get { return (bool)GetValue(MagneticProperty); }
            set { SetValue(MagneticProperty, value); }
        }
        /// <summary>
        /// Horizontal Ray is clipped outside the main segment, and not shown on segment indicators.
        /// </summary>
        [Description("Horizontal Ray is clipped outside the main segment, and not shown on segment indicators.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        #endregion Properties

        #region Methods (6)

        // Private Methods (5) 

        private void CreateRay()
        {
            this.raySeries = new PointLineSeries(this._chart, _axisX, _axisY);
            this.raySeries.Tag = this;
            this.raySeries.AllowUserInteraction = true;
            this.raySeries.Highlight = Charting.Highlight.None;
            this.raySeries.ShowInLegendBox = false;
            this.raySeries.IncludeInAutoFit = false;
            // Cursor tracking is off so the cursor ignores the ray's artificial far-right point.
            this.raySeries.CursorTrackEnabled = false;
            this.raySeries.LimitYToStackSegment = LimitYToStackSegment;
            this._chart.PointLineSeries.Add(this.raySeries);

            // This control point becomes ControlPoints[0], which SetDisplayPoints and CalculateMagneticPoints index directly, so it
            // must be added before either of them runs.
            ControlPoint point = new ControlPoint();
            point.Init(this, this.raySeries);
            this.ControlPoints.Add(point);
            // Width and colour are applied together after the series is added to the chart.
            ChartRoutines.UpdateLineAndControlPointStyle(this.raySeries, (float)LineWidth, LineColor);
        }


        internal override void ConfigureForTrader(TradingChart chart)
        {
            base.ConfigureForTrader(chart);
            this._axisX = _trader.xAxisMain;
            this._axisY = _trader.TraderYAxisFromDrawingTool(this);

            this.CreateRay();
        }

        internal override System.Collections.Generic.List<Charting.EventMarkers.SeriesEventMarker> GenerateMarkers()
        {
            // Markers live on the ray series, so they stop existing once ResetDrawingTool disposes it.
            return this.raySeries.SeriesEventMarkers;
        }

        internal override void ResetDrawingTool()
        {
            if (this.raySeries != null)
            {
                // Markers are cleared before the series is removed and disposed, so no marker
                // outlives its series.
                this.raySeries.SeriesEventMarkers.Clear();
                this._chart.PointLineSeries.Remove(this.raySeries);
                this.raySeries.Dispose();
                this.raySeries = null;
            }
            base.ResetDrawingTool();
        }

        internal override void SetDisplayPoints()
        {
            PerformToolAction(() =>
            {
                ControlPoint point = this.ControlPoints[0];

                if (_drawinPhase == UserInputState.DONE)
                {
                    point.Visible = true;
                    this.raySeries.Visible = true;
                }
                else
                {
                    point.Visible = false;
                    this.raySeries.Visible = false;
                }

                // In magnetic mode the points are not set here; CalculateMagneticPoints sets them, using the snapped
                // Y value.
                if (!Magnetic)
                {
                    // The end X is ten times the axis maximum so the ray reaches past the right
                    // edge. For example, a maximum of 500 puts the end at 5000.
                    this.raySeries.Points = new Charting.SeriesPoint[] {
					                                                    new Charting.SeriesPoint(point.X, point.Y), //this one may be replaced with closest price if magnetic mode
					                                                    new Charting.SeriesPoint(this._chart.XAxes[0].Maximum * 10d, point.Y)
				                                                    };
                }

                // Runs in both modes, after visibility and points are set, so derived values match
                // the new state.
                Update(DrawingToolsUpdateFlags.Calculations);
            });
        }


        // Internal Methods (1) 

        internal void CalculateMagneticPoints(double[] closestValues)
        {
            ControlPoint controlPoint = this.ControlPoints[0];
            double yValue = controlPoint.Y;
            if (closestValues != null)
            {
                // Accepts X in [0, Length-1] before rounding. With Length 100, X = 99.4 rounds to
                // index 99, but X = 99.6 fails the check and keeps the unsnapped Y.
                if (controlPoint.X >= 0d && controlPoint.X <= closestValues.Length - 1)
                {
                    // Banker's rounding: X = 2.5 uses index 2 and X = 3.5 uses index 4.
                    yValue = closestValues[(int)Math.Round(controlPoint.X, MidpointRounding.ToEven)];
                }
            }
            this.raySeries.Points = new Charting.SeriesPoint[] {
				                                                    new Charting.SeriesPoint(controlPoint.X, yValue),
				                                                    new Charting.SeriesPoint(this._chart.XAxes[0].Maximum * 10d, yValue)
			                                                    };
        }

        // DependencyProperty methods

        private static void OnLineColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HorizontalRay instance = (HorizontalRay)d;
            if (instance.raySeries == null)
                return;

            instance.PerformToolAction(() =>
            {
                // The routine sets width and colour together, so the unchanged current width is
                // passed alongside the new colour.
                ChartRoutines.UpdateLineAndControlPointStyle(instance.raySeries, instance.LineWidth, (Color)e.NewValue);
            });
        }

        private static void OnLineWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HorizontalRay instance = (HorizontalRay)d;
            if (instance.raySeries == null)
                return;

            instance.PerformToolAction(() =>
            {
                // Passes the current colour so only the width changes.
                ChartRoutines.UpdateLineAndControlPointStyle(instance.raySeries, (double)e.NewValue, instance.LineColor);
            });
        }

        private static void OnMagneticChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HorizontalRay instance = (HorizontalRay)d;
            if (instance.raySeries == null)
                return;

            instance.PerformToolAction(() =>
            {
                // Rerunning SetDisplayPoints rebuilds the points for the new mode; while magnetic it leaves
                // them for CalculateMagneticPoints to set.
                instance.SetDisplayPoints();
            });
        }

        private static void OnLimitYToStackSegmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HorizontalRay instance = (HorizontalRay)d;
            if (instance.raySeries == null)
                return;

            instance.PerformToolAction(() =>
            {
                instance.raySeries.LimitYToStackSegment = (bool)e.NewValue;
            });
        }
        #endregion Methods

        #region DependencyProperties (4)

        // Using a DependencyProperty as the backing store for LineColor.  This enables styling and binding, etc.
        public static readonly DependencyProperty LineColorProperty =
DependencyProperty.Register("LineColor", typeof(Color), typeof(HorizontalRay), new PropertyMetadata(Definitions.AppearanceSettings.LineSeriesColor, new PropertyChangedCallback(OnLineColorChanged)));

        // Using a DependencyProperty as the backing store for LineWidth.  This enables styling and binding, etc.
        public static readonly DependencyProperty LineWidthProperty =
DependencyProperty.Register("LineWidth", typeof(double), typeof(HorizontalRay), new PropertyMetadata(2.0, new PropertyChangedCallback(OnLineWidthChanged)));

        // Using a DependencyProperty as the backing store for Magnetic.  This enables styling and binding, etc.
        public static readonly DependencyProperty MagneticProperty =
DependencyProperty.Register("Magnetic", typeof(bool), typeof(HorizontalRay), new PropertyMetadata(false, new PropertyChangedCallback(OnMagneticChanged)));

        // Using a DependencyProperty as the backing store for LimitYToStackSegment.  This enables styling and binding, etc.
        public static readonly DependencyProperty LimitYToStackSegmentProperty =
DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(HorizontalRay), new PropertyMetadata(false, new PropertyChangedCallback(OnLimitYToStackSegmentChanged)));

        #endregion DependencyProperties
    }
}
