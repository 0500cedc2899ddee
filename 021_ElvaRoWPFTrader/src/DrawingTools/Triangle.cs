/*
 * Draws a filled, bordered triangle on a trading chart from three control points. Configuring the
 * tool creates a polygon series for the shape and a high-low series that hosts the three control
 * points. Redrawing then shows or hides those points by drawing phase and copies their coordinates
 * into the polygon. The dependency-property callbacks push style changes into those series, but
 * only once they exist, so ConfigureForTrader must run before any drawing. When Magnetic is on,
 * redraw leaves the polygon points alone, and calccoordstop writes corners whose Y values are
 * taken from a price array.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;

using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.EventMarkers;

using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.DrawingTools
{
    public class Triangle : DrawingTool
    {
        /// <summary>
        /// The default comes from the shared appearance settings, and OnColor restyles both the
        /// border and the control points.
        /// </summary>
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register("LineColor",
            typeof(System.Windows.Media.Color), typeof(Triangle), new PropertyMetadata(Definitions.AppearanceSettings.LineSeriesColor,
            new PropertyChangedCallback(OnColor)));

        /// <summary>
        /// The default of 3.0 equals lineThickness, the value named in the LineWidth DefaultValue
        /// attribute.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register("LineWidth",
            typeof(double), typeof(Triangle), new PropertyMetadata(3.0, new PropertyChangedCallback(OnLineWidth)));

        public static readonly DependencyProperty FillColorProperty = DependencyProperty.Register("FillColor",
            typeof(System.Windows.Media.Color), typeof(Triangle), new PropertyMetadata(Definitions.AppearanceSettings.DrawingToolFillColor,
            new PropertyChangedCallback(OnFillColor)));


        public static readonly DependencyProperty MagneticProperty = DependencyProperty.Register("Magnetic",
            typeof(bool), typeof(Triangle), new PropertyMetadata(false, new PropertyChangedCallback(OnMagnetic)));

        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register("LimitYToStackSegment",
            typeof(bool), typeof(Triangle), new PropertyMetadata(false, new PropertyChangedCallback(OnLimitYToStackSegment)));

        /// <summary>
        /// Both series stay null until ini runs and are null again after ResetDrawingTool, and
        /// every property callback checks mobjline for null before touching them.
        /// </summary>
        PolygonSeries mobjline;
        HighLowSeries mobjhighlow;

        private const double lineThickness = 3;
        /// <summary>
        /// Setting the properties here fires their callbacks, which return at once because mobjline
        /// is still null; ini reads the stored values later.
        /// </summary>
        public Triangle()
        {
            this.LineColor = Definitions.AppearanceSettings.LineSeriesColor;
            this.FillColor = Definitions.AppearanceSettings.DrawingToolFillColor;
        }
        #region --- Methods in Internal use --- 

        /// <summary>
        /// Reads _chart, _axisX and _axisY, so it must run only after ConfigureForTrader has set
        /// them. It also adds the three control points, and redraw and calccoordstop index them as
        /// 0, 1 and 2.
        /// </summary>
        void ini()
        {
            mobjline = new PolygonSeries(_chart, _axisX, _axisY);
            ((UserInteractiveObjectInt)mobjline).Tag = this;
            // The polygon takes no user interaction; the control points are initialised against
            // the high-low series instead.
            mobjline.AllowUserInteraction = false;
            mobjline.Border.Width = (float)this.LineWidth;
            mobjline.Border.Color = this.LineColor;
            mobjline.Border.AntiAliasing = LineAntialias.Normal;
            mobjline.Fill.GradientFill = GradientFill.Solid;
            mobjline.Fill.Color = this.FillColor;
            mobjline.ShowInLegendBox = false;
            // Keeps the drawing out of axis auto-fitting, so a far-off corner does not rescale the
            // chart.
            mobjline.IncludeInAutoFit = false;
            mobjline.LimitYToStackSegment = this.LimitYToStackSegment;
            _chart.PolygonSeries.Add(mobjline);

            mobjhighlow = new HighLowSeries(_chart, _axisX, _axisY);
            ((UserInteractiveObjectInt)mobjhighlow).Tag = this;
            mobjhighlow.ShowInLegendBox = false;
            mobjhighlow.IncludeInAutoFit = false;
            _chart.HighLowSeries.Add(mobjhighlow);

            ControlPoint objcontrolpoint1 = new ControlPoint();
            objcontrolpoint1.Init(this, mobjhighlow);

            ControlPoint objcontrolpoint2 = new ControlPoint();
            objcontrolpoint2.Init(this, mobjhighlow);

            ControlPoint objcontrolpoint3 = new ControlPoint();
            objcontrolpoint3.Init(this, mobjhighlow);

            ControlPoints.Add(objcontrolpoint1);
            ControlPoints.Add(objcontrolpoint2);
            ControlPoints.Add(objcontrolpoint3);

            // Gives the high-low series and its control points the same width and color as the
            // triangle border.
            ChartRoutines.UpdateLineAndControlPointStyle(mobjhighlow, (float)this.LineWidth, this.LineColor);
        }

        internal override void ConfigureForTrader(TradingChart chart)
        {
            // The base configuration runs first, then the axes are chosen, and ini comes last
            // because it builds the series on those axes.
            base.ConfigureForTrader(chart);
            _axisX = _trader.xAxisMain;
            _axisY = _trader.TraderYAxisFromDrawingTool(this);
            ini();
        }

        internal override List<SeriesEventMarker> GenerateMarkers()
        {
            // Returns the high-low series' own marker list, so this needs ini to have run first.
            return mobjhighlow.SeriesEventMarkers;
        }

        /// <summary>
        /// Each series is removed from the chart before it is disposed, and the fields are nulled
        /// so the property callbacks skip from then on.
        /// </summary>
        internal override void ResetDrawingTool()
        {
            if (this.mobjline != null)
            {
                this._chart.PolygonSeries.Remove(this.mobjline);
                this.mobjline.Dispose();
                this.mobjline = null;
            }

            if (this.mobjhighlow != null)
            {
                // The markers are cleared before the high-low series is removed.
                this.mobjhighlow.SeriesEventMarkers.Clear();
                this._chart.HighLowSeries.Remove(this.mobjhighlow);
                this.mobjhighlow.Dispose();
                this.mobjhighlow = null;
            }

            base.ResetDrawingTool();
        }

        internal override void SetDisplayPoints()
        {
            // Routes redraw through PerformToolAction, as the property callbacks do.
            PerformToolAction(new Action(redraw));
        }

        private void redraw()
        {
            var objcontrolpoint1 = ControlPoints[0];
            var objcontrolpoint2 = ControlPoints[1];
            var objcontrolpoint3 = ControlPoints[2];

            // The first click hides all three points, two sent points show the first two, and any
            // other phase shows all three.
            if (_drawinPhase == UserInputState.FIRST_LEFT_MOUSE)
            {
                objcontrolpoint1.Visible = false;
                objcontrolpoint2.Visible = false;
                objcontrolpoint3.Visible = false;
            }
            else if (_drawinPhase == UserInputState.SENT_TWO_POINTS)
            {
                objcontrolpoint1.Visible = true;
                objcontrolpoint2.Visible = true;
                objcontrolpoint3.Visible = false;
            }
            else
            {
                objcontrolpoint1.Visible = true;
                objcontrolpoint2.Visible = true;
                objcontrolpoint3.Visible = true;
            }

            // If points 1 and 2 coincide, for example both at (10, 50), neither the polygon points
            // nor Update are touched.
            if (objcontrolpoint1.X != objcontrolpoint2.X || objcontrolpoint1.Y != objcontrolpoint2.Y)
            {
                // When Magnetic is on, the polygon keeps its previous points here; calccoordstop
                // is the method in this class that writes price-based Y values.
                if (!Magnetic)
                {
                    mobjline.Points = new PointDouble2D[] { new PointDouble2D(objcontrolpoint1.X, objcontrolpoint1.Y),
                        new PointDouble2D(objcontrolpoint2.X, objcontrolpoint2.Y), new PointDouble2D(objcontrolpoint3.X, objcontrolpoint3.Y)};
                }
                Update(DrawingToolsUpdateFlags.Calculations);
            }
        }

        /// <summary>
        /// Builds the polygon corners from the control points' X values. Each Y is replaced by the
        /// price at the rounded X when that X lies within the array. With 5 prices, X = 2.6 rounds
        /// to 3 and takes prices[3], and X = 2.5 rounds to 2 because Math.Round rounds halves to
        /// even. X = -0.2 or 4.6 fails the range test, so the control point's own Y is kept. A null
        /// array keeps all three Ys.
        /// </summary>
        internal void calccoordstop(double[] objdblprices)
        {
            var objcontrolpoint1 = ControlPoints[0];
            var objcontrolpoint2 = ControlPoints[1];
            var objcontrolpoint3 = ControlPoints[2];
            double dblprice1 = objcontrolpoint1.Y;
            double dblprice2 = objcontrolpoint2.Y;
            double dblprice3 = objcontrolpoint3.Y;

            if (objdblprices != null)
            {
                if (objcontrolpoint1.X >= 0 && objcontrolpoint1.X <= objdblprices.Length - 1)
                {
                    dblprice1 = objdblprices[(int)Math.Round(objcontrolpoint1.X)];
                }

                if (objcontrolpoint2.X >= 0 && objcontrolpoint2.X <= objdblprices.Length - 1)
                {
                    dblprice2 = objdblprices[(int)Math.Round(objcontrolpoint2.X)];
                }

                if (objcontrolpoint3.X >= 0 && objcontrolpoint3.X <= objdblprices.Length - 1)
                {
                    dblprice3 = objdblprices[(int)Math.Round(objcontrolpoint3.X)];
                }

            }

            // X values are never changed here; only the Y of each corner can move.
            mobjline.Points = new PointDouble2D[] { new PointDouble2D(objcontrolpoint1.X, dblprice1),
                new PointDouble2D(objcontrolpoint2.X, dblprice2), new PointDouble2D(objcontrolpoint3.X, dblprice3)};
        }
        #endregion

        #region --- Public Methods and Properties --- 

        /// <summary>
        /// Gets or sets the color of the border lines of the Triangle.
        /// </summary>
        [Description("Gets or sets the color of the border lines of the Triangle.")]
        public System.Windows.Media.Color LineColor
        {
            get { return (System.Windows.Media.Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the width of the border lines of the Triangle.
        /// </summary>
        [Description("Gets or sets the width of the border lines of the Triangle.")]
        [DefaultValue(lineThickness)]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the color of the Triangle area.
        /// </summary>
        [Description("Gets or sets the color of the Triangle area.")]
        public System.Windows.Media.Color FillColor
        {
            get { return (System.Windows.Media.Color)GetValue(FillColorProperty); }
            set { SetValue(FillColorProperty, value); }
        }

        /// <summary>
        /// Triangle points are attached to the nearest OHLC-data value in vertical direction.
        /// </summary>
        [Description("Triangle points are attached to the nearest OHLC-data value in vertical direction.")]
        [DefaultValue(false)]
        public bool Magnetic
        {
            get { return (bool)GetValue(MagneticProperty); }
            set { SetValue(MagneticProperty, value); }
        }

        /// <summary>
        /// Triangle is clipped outside the main segment, and not shown on segment indicators.
        /// </summary>
        [Description("Triangle is clipped outside the main segment, and not shown on segment indicators.")]
        [DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        #endregion

        #region --- Internal callbacks for DependencyProperties ---


        /// <summary>
        /// If the series do not exist yet, the new color stays stored in the property and ini
        /// applies it later.
        /// </summary>
        static void OnColor(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (Triangle)d;
            if (obj.mobjline == null) return;
            obj.PerformToolAction(() => {
                obj.mobjline.Border.Color = (Color)e.NewValue;
                // Keeps the control points' color matching the border.
                ChartRoutines.UpdateLineAndControlPointStyle(obj.mobjhighlow, (float)obj.LineWidth, (Color)e.NewValue);
            });
        }
        
        
        static void OnLineWidth(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (Triangle)d;
            if (obj.mobjline == null) return;
            obj.PerformToolAction(() => {
                obj.mobjline.Border.Width = (float)((double)e.NewValue);
                ChartRoutines.UpdateLineAndControlPointStyle(obj.mobjhighlow, (float)((double)e.NewValue), obj.LineColor);
            });
        }

        /// <summary>
        /// Only the polygon fill changes; the high-low series has no fill setting here.
        /// </summary>
        static void OnFillColor(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (Triangle)d;
            if (obj.mobjline == null) return;
            obj.PerformToolAction(() => {
                obj.mobjline.Fill.Color = (Color)e.NewValue;
            });
        }

        static void OnMagnetic(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (Triangle)d;
            if (obj.mobjline == null) return;
            obj.PerformToolAction(() => {
                // Re-runs SetDisplayPoints, which wraps redraw in its own PerformToolAction, so
                // the call is nested in two of them.
                obj.SetDisplayPoints();
            });
        }

        static void OnLimitYToStackSegment(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (Triangle)d;
            if (obj.mobjline == null) return;
            obj.PerformToolAction(() => {
                // Only the polygon is clipped; the high-low series is left as it is.
                obj.mobjline.LimitYToStackSegment = (bool)e.NewValue;
            });
        }



        #endregion
    }
}
