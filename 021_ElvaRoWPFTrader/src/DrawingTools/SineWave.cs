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
    /// A drawing tool for drawing a SineWave.
    /// </summary>
    public class SineWave : DrawingTool
    {
        #region Members

        private FreeformPointLineSeries lineSeries;
        private const double defaultLineWidth = 2;

        #endregion

        #region Initialize DrawingTool

        /// <summary>
        /// Creates a new instance of the SineWave drawing tool.
        /// </summary>
        public SineWave ()
        {
            LineColor = Definitions.AppearanceSettings.LineSeriesColor;
        }

        private void CreateLineSeries ()
        {
            lineSeries = new FreeformPointLineSeries(_chart, _axisX, _axisY);
            lineSeries.Tag = this;
            lineSeries.AllowUserInteraction = true;
            lineSeries.Highlight = Highlight.Simple;
            lineSeries.LimitYToStackSegment = LimitYToStackSegment;
            lineSeries.ShowInLegendBox = false;
            lineSeries.IncludeInAutoFit = false;
            _chart.FreeformPointLineSeries.Add(lineSeries);

            ControlPoint c1 = new ControlPoint();
            c1.Init(this, lineSeries);
            ControlPoint c2 = new ControlPoint();
            c2.Init(this, lineSeries);
            ControlPoints.Add(c1);
            ControlPoints.Add(c2);

            // Init line and control point style
            ChartRoutines.UpdateLineAndControlPointStyle(lineSeries, (float)LineWidth, LineColor);
        }

        internal override void ConfigureForTrader(TradingChart chart)
        {
            base.ConfigureForTrader(chart);

            // Axes must be set before CreateLineSeries, because the series is constructed on them.
            this._axisX = _trader.xAxisMain;
            this._axisY = _trader.TraderYAxisFromDrawingTool(this);
            CreateLineSeries();
        }

        internal override List<SeriesEventMarker> GenerateMarkers()
        {
            return lineSeries.SeriesEventMarkers;
        }

        internal override void ResetDrawingTool()
        {
            // The series is removed from the chart before it is disposed. The field is nulled so
            // that a repeated Destroy skips it.
            if (lineSeries != null)
            {
                lineSeries.SeriesEventMarkers.Clear();
                _chart.FreeformPointLineSeries.Remove(lineSeries);
                lineSeries.Dispose();
                lineSeries = null;
            }

            base.ResetDrawingTool();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Sets the smoothness of the Sine Wave by adjusting the number of data points between the top and bottom peaks.Higher value causes smoother wave but may cause loss of performance.
        /// </summary>
        [Description("Sets the smoothness of the Sine Wave by adjusting the number of data points between the top and bottom peaks." +
            "Higher value causes smoother wave but may cause loss of performance.")]
        [System.ComponentModel.DefaultValue(typeof(int), "100")]
        public int Smoothness
        {
            get { return (int)GetValue(SmoothnessProperty); }
            set { SetValue(SmoothnessProperty, value); }
        }
        public static readonly DependencyProperty SmoothnessProperty =
            DependencyProperty.Register("Smoothness", typeof(int), typeof(SineWave), new PropertyMetadata(100,
                delegate (DependencyObject o, DependencyPropertyChangedEventArgs e)
                {
                    var dt = (SineWave)o;
                    if (dt.lineSeries == null) return;

                    // Values below 1 are raised to 1, which keeps the step period/Smoothness
                    // positive. A zero or negative step would stop the drawing loop from
                    // advancing. Setting the property re-enters this callback, so ReCalculate runs
                    // once for the clamped value and once more below.
                    if ((int)e.NewValue < 1) dt.Smoothness = 1;

                    dt.SetDisplayPoints();
                }
            )
        );

        /// <summary>
        /// Gets or sets the color of the Sine Wave.
        /// </summary>
        [Description("Gets or sets the color of the Sine Wave.")]
        public Color LineColor
        {
            get { return (System.Windows.Media.Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }
        public static readonly DependencyProperty LineColorProperty=
            DependencyProperty.Register("LineColor", typeof(Color), typeof(SineWave), new PropertyMetadata(Definitions.AppearanceSettings.LineSeriesColor,
                delegate (DependencyObject o, DependencyPropertyChangedEventArgs e)
                {
                    var dt = (SineWave)o;
                    // Before SetParent there is no series. The value is only stored here, and
                    // CreateLineSeries applies it when the series is built.
                    if (dt.lineSeries == null) return;
                    dt.PerformToolAction(delegate () { ChartRoutines.UpdateLineAndControlPointStyle(dt.lineSeries, dt.LineWidth, (Color)e.NewValue); });
                }
            )
        );

        /// <summary>
        /// Gets or sets the width of the Sine Wave.
        /// </summary>
        [Description("Gets or sets the width of the Sine Wave.")]
        [System.ComponentModel.DefaultValue(defaultLineWidth)]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }
        public static readonly DependencyProperty LineWidthProperty =
            DependencyProperty.Register("LineWidth", typeof(double), typeof(SineWave), new PropertyMetadata(defaultLineWidth,
              delegate (DependencyObject o, DependencyPropertyChangedEventArgs e)
              {
                  var dt = (SineWave)o;
                  if (dt.lineSeries == null) return;
                  dt.PerformToolAction(delegate () { ChartRoutines.UpdateLineAndControlPointStyle(dt.lineSeries, (double)e.NewValue, dt.LineColor); });
              }
            )
        );

        /// <summary>
        /// Sine Wave is attached to the nearest OHLC-data value in vertical direction.
        /// </summary>
        [Description("Sine Wave is attached to the nearest OHLC-data value in vertical direction.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool Magnetic
        {
            get { return (bool)GetValue(MagneticProperty); }
            set { SetValue(MagneticProperty, value); }
        }
        public static readonly DependencyProperty MagneticProperty =
            DependencyProperty.Register("Magnetic", typeof(bool), typeof(SineWave), new PropertyMetadata(false,
                delegate (DependencyObject o, DependencyPropertyChangedEventArgs e)
                {
                    var dt = (SineWave)o;
                    if (dt.lineSeries == null) return;
                    dt.PerformToolAction(delegate ()
                    {
                        dt.SetDisplayPoints();
                    });
                } 
            )
        );

        /// <summary>
        /// Sine Wave is clipped outside the main segment, and not shown on segment indicators.
        /// </summary>
        [Description("Sine Wave is clipped outside the main segment, and not shown on segment indicators.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }
        public static readonly DependencyProperty LimitYToStackSegmentProperty =
            DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(SineWave), new PropertyMetadata(false,
                delegate (DependencyObject o, DependencyPropertyChangedEventArgs e)
                {
                    var dt = (SineWave)o;
                    if (dt.lineSeries == null) return;
                    dt.PerformToolAction(delegate ()
                    {
                        dt.lineSeries.LimitYToStackSegment = (bool)e.NewValue;
                    });
                }
            )
        );

        #endregion

        #region Internal Calculations and Flow

        internal override void SetDisplayPoints()
        {
            PerformToolAction(ReCalculateAndVisualizePoints);
        }

        /// <summary>
        /// The line itself is hidden only in AllHidden mode; the control points follow
        /// _drawinPhase separately.
        /// </summary>
        private void ReCalculateAndVisualizePoints ()
        {
            // Apply the visibility setting 
            if (_drawinPhase == UserInputState.FIRST_LEFT_MOUSE)
            {
                ControlPoints[0].Visible = false;
                ControlPoints[1].Visible = false;
                lineSeries.Visible = false;
            }
            else if (_drawinPhase == UserInputState.SENT_TWO_POINTS)
            {
                ControlPoints[0].Visible = true;
                ControlPoints[1].Visible = false;
                lineSeries.Visible = true;
            }
            else
            {
                ControlPoints[0].Visible = true;
                ControlPoints[1].Visible = true;
                lineSeries.Visible = true;
            }

            ControlPoint c1 = ControlPoints[0];
            ControlPoint c2 = ControlPoints[1];

            // Coincident control points leave the previous curve as it is, and Update is not
            // called.
            if (c1.X == c2.X && c1.Y == c2.Y) return;

            // When Magnetic, the curve is drawn by PerformMagneticCalculations from snapped Y
            // values rather than here.
            if (!Magnetic)
            {
                // DrawingTool not magnetic 
                DrawSine(c1.X, c1.Y, c2.X, c2.Y);
            }

            Update(DrawingToolsUpdateFlags.Calculations);
        }

        /// <summary>
        /// The two control points sit half a period apart, one on a trough and one on a peak. For
        /// example, c1=(10,100) and c2=(20,120) give amplitude 10, period 20 and vertical shift
        /// 110. At x=10 the sine argument is -π/2, so y=100. At x=20 it is π/2, so y=120. When c1Y
        /// is the higher value, the phase starts at +π/2 instead, and c1 sits on the peak.
        /// </summary>
        internal void DrawSine (double c1X, double c1Y, double c2X, double c2Y)
        { 
            // If the distinct x-coordinate is 0, no line is drawn. 
            if (Math.Abs(c2X - c1X) >= 0.01)
            {
                lineSeries.Clear();
                // Get the amplitude
                double amplitude = Math.Abs(c2Y - c1Y) / 2;

                // Get the period
                double period = Math.Abs(c2X - c1X) * 2;

                // Get the phaseshift by Ax + B = pi where B is the phase shift and A is the coefficient of x 

                // If the c2Y > C1Y then start the waves from the negative end of the wave one constant below the midpoint. Otherwise from the positive end of the wave one constant above the midpoint.
                double phaseShift = c1Y < c2Y ? ((-Math.PI / 2) - ((2 * Math.PI) / period) * c1X) : ((Math.PI / 2) - ((2 * Math.PI) / period) * c1X);

                // Get the verticalshift. Which is just the average of the two y-coordinates
                double verticalShift = (c2Y + c1Y) / 2;

                // Get the precision of the drawn line. There are Smoothness datapoints on the period of two waves.
                double precision = period / Smoothness;

                // Drawing starts at least 10 units left of both 0 and the axis minimum, so the
                // wave reaches past the left edge, not just between the control points.
                double xPos = Math.Min(0, _chart.XAxes[0].Minimum) - 10;

                double xPosTo = _chart.XAxes[0].Maximum + 10;
                // The end is 10 units past the axis maximum or past the data length, whichever is
                // larger.
                if (_trader.GetXValues() != null && _trader.GetXValues().Length > 0) xPosTo = Math.Max(_trader.GetXValues().Length, _chart.XAxes[0].Maximum) + 10;

                // Start drawing from the point where both controlpoints are infinitely devisable wir period. 
                double actualXPos = Math.Min(c1X, c2X);
                while (actualXPos > xPos) actualXPos -= period;

                // If the amplitude is 0, a straight line is drawn. 
                if (amplitude == 0)
                {
                    // Straight line
                    lineSeries.AddPoints(new SeriesPoint[] { new SeriesPoint(actualXPos, verticalShift), new SeriesPoint(xPosTo, verticalShift) }, false);
                }
                else
                {
                    // The start was moved back by whole periods from the leftmost control point,
                    // and each step is period/Smoothness. So the samples fall on both control
                    // points' X values, apart from floating-point drift, and the peak and trough
                    // are hit exactly. With period 20 and Smoothness 100 the step is 0.2, which
                    // gives 50 points between the two control points.
                    while (actualXPos < xPosTo)
                    {
                        // Draw the actual wave
                        // y = A*sinPeriod*x + phaseShift + verticalShift
                        lineSeries.AddPoints(new SeriesPoint[] { new SeriesPoint(actualXPos, amplitude * Math.Sin((((2 * Math.PI) / period) * actualXPos) + phaseShift) + verticalShift) }, false);
                        actualXPos += precision;
                    }
                }
            }
        }

        /// <summary>
        /// Used when magnetic and attached to data
        /// </summary>
        internal void PerformMagneticCalculations (double[] middleValues)
        {
            ControlPoint control1 = ControlPoints[0];
            ControlPoint control2 = ControlPoints[1];
            double c1Y = control1.Y;
            double c2Y = control2.Y;

            // Find the magnetic value if applicable
            if (middleValues != null)
            {
                // X from 0 to Length-1 always rounds to a valid index, and halves round to even.
                // Outside that range the control point keeps its own Y. Only Y is snapped; X is
                // used as it stands.
                if (control1.X >= 0 && control1.X <= middleValues.Length - 1) c1Y = middleValues[(int)Math.Round(control1.X)];
                if (control2.X >= 0 && control2.X <= middleValues.Length - 1) c2Y = middleValues[(int)Math.Round(control2.X)];
            }

            // Set visualization
            DrawSine(control1.X, c1Y, control2.X, c2Y);
        }

        #endregion
    }
}
