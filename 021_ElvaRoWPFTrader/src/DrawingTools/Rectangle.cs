/*
 * Draws an axis-aligned rectangle on a trading chart from two control points. ConfigureForTrader
 * picks the X and Y axes and then builds two chart series: a PolygonSeries for the outline and
 * fill, and a HighLowSeries that hosts the two control points. The dependency-property callbacks
 * push style changes onto the polygon once it exists, and run through PerformToolAction.
 * SetDisplayPoints sets control-point visibility and, when not magnetic, builds the corners
 * directly. PerformMagneticCalculations builds them from Y values looked up by X index.
 * ResetDrawingTool removes and disposes both series.
 */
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
    /// A drawing tool for drawing a Rectangle.
    /// </summary>
    public class Rectangle : DrawingTool
    {
        #region Members

        // The series used to draw the rectangle
        private PolygonSeries polygonSeries;
        // The series used to draw the control points
        private HighLowSeries highLowSeries;
        /// <summary>
        /// Serves both as the registered metadata default of LineWidthProperty and as its
        /// DefaultValue attribute, so the two stay equal.
        /// </summary>
        private const double defaultLineWidth = 3.0;

        #endregion

        #region Initialize DrawingTool

        /// <summary>
        /// Creates a new instance of the Rectangle drawing tool.
        /// </summary>
        public Rectangle ()
        {
            // polygonSeries is still null here, so the property callbacks return early and only
            // store the values. CreateRectangle reads them later.
            LineColor = Definitions.AppearanceSettings.LineSeriesColor;
            FillColor = Definitions.AppearanceSettings.DrawingToolFillColor;
        }

        /// <summary>
        /// Needs _chart, _axisX and _axisY, so it runs from ConfigureForTrader after the axes are
        /// assigned. Each call appends two new control points to ControlPoints.
        /// </summary>
        private void CreateRectangle ()
        {
            polygonSeries = new PolygonSeries(_chart, _axisX, _axisY);
            polygonSeries.Tag = this;
            polygonSeries.AllowUserInteraction = false;
            // Copies the current property values into the new series, because changes made before
            // it existed were skipped by the callbacks' null check.
            polygonSeries.Border.Width = (float)LineWidth;
            polygonSeries.Border.Color = LineColor;
            polygonSeries.Border.AntiAliasing = LineAntialias.Normal;
            polygonSeries.Fill.GradientFill = GradientFill.Solid;
            polygonSeries.Fill.Color = FillColor;
            polygonSeries.ShowInLegendBox = false;
            polygonSeries.IncludeInAutoFit = false;
            // Same copy for the clipping flag, which its callback could not apply before the
            // series was created.
            polygonSeries.LimitYToStackSegment = LimitYToStackSegment;
            _chart.PolygonSeries.Add(polygonSeries);

            highLowSeries = new HighLowSeries(_chart, _axisX, _axisY);
            highLowSeries.Tag = this;
            highLowSeries.ShowInLegendBox = false;
            highLowSeries.IncludeInAutoFit = false;
            _chart.HighLowSeries.Add(highLowSeries);

            // The control points are initialised against highLowSeries, so they belong to that
            // series rather than to the polygon.
            ControlPoint c1 = new ControlPoint();
            c1.Init(this, highLowSeries);
            ControlPoint c2 = new ControlPoint();
            c2.Init(this, highLowSeries);
            // Add order fixes the indices: c1 becomes ControlPoints[0] and c2 ControlPoints[1],
            // the first and second corners read by the point calculations.
            ControlPoints.Add(c1);
            ControlPoints.Add(c2);

            // Init line and control point style
            ChartRoutines.UpdateLineAndControlPointStyle(highLowSeries, (float)LineWidth, LineColor);
        }

        internal override void ConfigureForTrader(TradingChart chart)
        {
            // Base configuration runs first.
            base.ConfigureForTrader(chart);

            // The axes must be set before CreateRectangle, which passes them to both series
            // constructors.
            this._axisX = _trader.xAxisMain;
            this._axisY = _trader.TraderYAxisFromDrawingTool(this);
            CreateRectangle();
        }

        internal override List<SeriesEventMarker> GenerateMarkers()
        {
            // Returns the high-low series' own marker list, so it depends on highLowSeries
            // existing, that is between CreateRectangle and ResetDrawingTool.
            return highLowSeries.SeriesEventMarkers;
        }

        internal override void ResetDrawingTool()
        {
            // Each series is removed from the chart, disposed and nulled on its own. The null
            // checks make repeated resets, or a reset before configuration, do nothing for a
            // missing series.
            if (polygonSeries != null)
            {
                _chart.PolygonSeries.Remove(polygonSeries);
                polygonSeries.Dispose();
                polygonSeries = null;
            }
            if (highLowSeries != null)
            {
                // Markers are cleared before the series leaves the chart and is disposed.
                highLowSeries.SeriesEventMarkers.Clear();
                _chart.HighLowSeries.Remove(highLowSeries);
                highLowSeries.Dispose();
                highLowSeries = null;
            }

            // The derived series are torn down before the base reset runs.
            base.ResetDrawingTool();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the color of the border lines of the Rectangle.
        /// </summary>
        [Description("Gets or sets the color of the border lines of the Rectangle.")]
        public Color LineColor
        {
            get { return (System.Windows.Media.Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }
        /// <summary>
        /// The callback does nothing until the polygon exists. Afterwards it recolours the border
        /// and restyles the control points with the current LineWidth, inside PerformToolAction.
        /// </summary>
        public static readonly DependencyProperty LineColorProperty =
            DependencyProperty.Register("LineColor", typeof(Color), typeof(Rectangle), new PropertyMetadata(Definitions.AppearanceSettings.LineSeriesColor,
                delegate (DependencyObject o, DependencyPropertyChangedEventArgs e)
                {
                    var dt = (Rectangle)o;
                    if (dt.polygonSeries == null) return;
                    dt.PerformToolAction(delegate ()
                    {
                        dt.polygonSeries.Border.Color = (System.Windows.Media.Color)e.NewValue;
                        ChartRoutines.UpdateLineAndControlPointStyle(dt.highLowSeries, (float)dt.LineWidth, (System.Windows.Media.Color)e.NewValue);
                    });
                }
            )
        );

        /// <summary>
        /// Gets or sets the width of the border lines of the Rectangle.
        /// </summary>
        [Description("Gets or sets the width of the border lines of the Rectangle.")]
        [System.ComponentModel.DefaultValue(defaultLineWidth)]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }
        /// <summary>
        /// Mirrors the colour callback: it applies the new width to the border and to the control
        /// points, together with the current LineColor.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty =
            DependencyProperty.Register("LineWidth", typeof(double), typeof(Rectangle), new PropertyMetadata(defaultLineWidth,
                delegate (DependencyObject o, DependencyPropertyChangedEventArgs e)
                {
                    var dt = (Rectangle)o;
                    if (dt.polygonSeries == null) return;
                    dt.PerformToolAction(delegate ()
                    {
                        // NewValue is a boxed double, so it is unboxed to double before narrowing
                        // to the float the border width takes.
                        dt.polygonSeries.Border.Width = (float)(double)e.NewValue;
                        ChartRoutines.UpdateLineAndControlPointStyle(dt.highLowSeries, (float)(double)e.NewValue, dt.LineColor);
                    });
                }
            )
        );

        /// <summary>
        /// Gets or sets the color of the Rectangle area.
        /// </summary>
        [Description("Gets or sets the color of the Rectangle area.")]
        public Color FillColor
        {
            get { return (Color)GetValue(FillColorProperty); }
            set { SetValue(FillColorProperty, value); }
        }
        /// <summary>
        /// Only the fill colour changes here; the control points are unaffected by the area colour.
        /// </summary>
        public static readonly DependencyProperty FillColorProperty =
            DependencyProperty.Register("FillColor", typeof(Color), typeof(Rectangle), new PropertyMetadata(Definitions.AppearanceSettings.DrawingToolFillColor,
                delegate (DependencyObject o, DependencyPropertyChangedEventArgs e) {
                    var dt = (Rectangle)o;
                    if (dt.polygonSeries == null) return;
                    dt.PerformToolAction(delegate() 
                    {
                        dt.polygonSeries.Fill.Color = (System.Windows.Media.Color)e.NewValue;
                    });
                }
            )
        );

        /// <summary>
        /// Rectangle points are attached to the nearest OHLC-data value in vertical direction.
        /// </summary>
        [Description("Rectangle points are attached to the nearest OHLC-data value in vertical direction.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool Magnetic
        {
            get { return (bool)GetValue(MagneticProperty); }
            set { SetValue(MagneticProperty, value); }
        }
        /// <summary>
        /// A change only triggers SetDisplayPoints, which recomputes the corners for the new mode.
        /// SetDisplayPoints wraps its work in PerformToolAction again, so the calls nest.
        /// </summary>
        public static readonly DependencyProperty MagneticProperty =
            DependencyProperty.Register("Magnetic", typeof(bool), typeof(Rectangle), new PropertyMetadata(false,
                delegate (DependencyObject o, DependencyPropertyChangedEventArgs e)
                {
                    var dt = (Rectangle)o;
                    if (dt.polygonSeries == null) return;
                    dt.PerformToolAction(delegate ()
                    {
                        dt.SetDisplayPoints();
                    });
                }
            )
        );

        /// <summary>
        /// Rectangle is clipped outside the main segment, and not shown on segment indicators.
        /// </summary>
        [Description("Rectangle is clipped outside the main segment, and not shown on segment indicators.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }
        /// <summary>
        /// Forwards the flag to the polygon only; highLowSeries gets no LimitYToStackSegment
        /// setting here.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty =
            DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(Rectangle), new PropertyMetadata(false,
                delegate(DependencyObject o, DependencyPropertyChangedEventArgs e) {
                    var dt = (Rectangle)o;
                    if (dt.polygonSeries == null) return;
                    dt.PerformToolAction(delegate()
                    {
                        dt.polygonSeries.LimitYToStackSegment = (bool)e.NewValue;
                    });
                }
            )
        );

        #endregion

        #region Internal Calculations and Flow

        /// <summary>
        /// Entry point for recomputing the shape. The work runs inside PerformToolAction.
        /// </summary>
        internal override void SetDisplayPoints()
        {
            PerformToolAction(ReCalculateAndVisualizePoints);
        }

        /// <summary>
        /// Only the control points follow _drawinPhase here; the polygon's visibility is not
        /// changed.
        /// </summary>
        private void ReCalculateAndVisualizePoints ()
        {
            // Apply the visibility setting 
            if(_drawinPhase == UserInputState.FIRST_LEFT_MOUSE)
            {
                // While the first point is being placed, neither control point shows.
                ControlPoints[0].Visible = false;
                ControlPoints[1].Visible = false;
            }
            else if(_drawinPhase == UserInputState.SENT_TWO_POINTS)
            { 
                // After both points are sent, only the first control point shows.
                ControlPoints[0].Visible = true;
                ControlPoints[1].Visible = false;
            }
            else
            {
                ControlPoints[0].Visible = true;
                ControlPoints[1].Visible = true;
            }

            ControlPoint c1 = ControlPoints[0];
            ControlPoint c2 = ControlPoints[1];

            // If both control points coincide, the method returns before setting points or calling
            // Update, so the polygon keeps its previous corners.
            if (c1.X == c2.X && c1.Y == c2.Y) return;

            // When magnetic, the corners are not set here; PerformMagneticCalculations sets them
            // from snapped Y values.
            if (!Magnetic)
            {
                // DrawingTool not magnetic 
                polygonSeries.Points = new PointDouble2D[] { new PointDouble2D(c1.X, c1.Y), new PointDouble2D(c2.X, c1.Y), new PointDouble2D(c2.X, c2.Y), new PointDouble2D(c1.X, c2.Y) };
            }

            // Calculation update runs for both magnetic and non-magnetic tools, after the
            // non-magnetic corners are set.
            Update(DrawingToolsUpdateFlags.Calculations);
        }

        /// <summary>
        /// Each control point's Y is replaced by middleValues at the rounded X index, but only when
        /// X lies within 0..Length-1. With 10 values, X=4.6 snaps to index 5. X=9.4 is out of range
        /// and keeps its own Y, as does X=-0.3. A null array keeps both Ys. Unlike
        /// ReCalculateAndVisualizePoints, there is no check for coinciding points.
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
                if (control1.X >= 0 && control1.X <= middleValues.Length - 1) c1Y = middleValues[(int)Math.Round(control1.X)];
                if (control2.X >= 0 && control2.X <= middleValues.Length - 1) c2Y = middleValues[(int)Math.Round(control2.X)];
            }

            // Set visualization
            polygonSeries.Points = new PointDouble2D[] { new PointDouble2D(control1.X, c1Y), new PointDouble2D(control2.X, c1Y), new PointDouble2D(control2.X, c2Y), new PointDouble2D(control1.X, c2Y) };
        }

        #endregion
    }
}
