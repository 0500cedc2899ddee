/*
 * Draws a price-range measurement on the trader chart's ViewXY1 between two control points, and
 * labels it with the price difference and the percent change. ConfigureForTrader picks the axes
 * and calls Configure, which creates three line series, a fill polygon and a text annotation and
 * registers them with the view. UpdateHandler, run through SetDisplayPoints, sets visibility for
 * the current drawing phase and asks for a recalculation. Update(yData) then rebuilds all the
 * geometry from the two control points. ResetDrawingTool removes and disposes each chart object,
 * and the property-change callbacks do nothing while those objects are null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Markup;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.DrawingTools
{
    /// <summary>
    /// A class for displaying a Price Range measurement on LightningChart.NET
    /// </summary>
    public class PriceRange : DrawingTool
    { 
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public PriceRange()
        {
            // Assigning here stores local values on the instance, and Configure later reads them
            // when it colours the lines, the annotation border and the fill.
            LineColor = Definitions.AppearanceSettings.LineSeriesColor;
            AreaColor = Definitions.AppearanceSettings.DrawingToolFillColor;
        }

        #endregion


        #region Configuration

        /// <summary>
        /// extensionL holds the horizontal line at the high price, and both control points are
        /// attached to it.
        /// </summary>
        FreeformPointLineSeries extensionL;
        FreeformPointLineSeries extensionR;
        /// <summary>
        /// extensionR is drawn as the vertical line at the middle X, and extensionM as the
        /// horizontal line at the low price.
        /// </summary>
        FreeformPointLineSeries extensionM;
        /// <summary>
        /// Filled rectangle spanning the same X range as the horizontal lines, between the low and
        /// high prices.
        /// </summary>
        PolygonSeries area;
        /// <summary>
        /// Label for the difference and percentage. It is internal, so code outside this class in
        /// the assembly can reach it.
        /// </summary>
        internal AnnotationXY txt;

        const double LineMinLength = 2;

        /// <summary>
        /// Needs _trader, _axisX and _axisY to be set first, so it is only called from
        /// ConfigureForTrader. Every object is tagged with this tool and excluded from user
        /// interaction, the legend and auto-fit, so the drawing does not change the chart's
        /// scaling.
        /// </summary>
        void Configure()
        {
            // Left horizontal
            extensionL = new FreeformPointLineSeries(_trader.ViewXY1, _axisX, _axisY);
            extensionL.Tag = this;
            extensionL.AllowUserInteraction = false;
            extensionL.ShowInLegendBox = false;
            extensionL.IncludeInAutoFit = false;

            // Each series is added to the view's collection straight after creation;
            // ResetDrawingTool removes it from that same collection.
            this._trader.ViewXY1.FreeformPointLineSeries.Add(extensionL);


            // Right horizontal
            extensionR = new FreeformPointLineSeries(_trader.ViewXY1, _axisX, _axisY);
            extensionR.Tag = this;
            extensionR.AllowUserInteraction = false;
            extensionR.ShowInLegendBox = false;
            extensionR.IncludeInAutoFit = false;

            this._trader.ViewXY1.FreeformPointLineSeries.Add(extensionR);


            // Middle vertical
            extensionM = new FreeformPointLineSeries(_trader.ViewXY1, _axisX, _axisY);
            extensionM.Tag = this;
            extensionM.AllowUserInteraction = false;
            extensionM.ShowInLegendBox = false;
            extensionM.IncludeInAutoFit = false;

            this._trader.ViewXY1.FreeformPointLineSeries.Add(extensionM);

            // Copies the current LimitYToStackSegment value once; later changes reach the series
            // through OnLimitYToStackSegmentChanged.
            extensionL.LimitYToStackSegment = extensionR.LimitYToStackSegment = extensionM.LimitYToStackSegment = this.LimitYToStackSegment;



            // Area between the lines
            area = new PolygonSeries(_trader.ViewXY1, _axisX, _axisY);
            area.Tag = this;
            area.AllowUserInteraction = false;
            area.BorderVisible = false;
            // The fill is solid in AreaColor with no border, so only the lines mark the edges of
            // the range.
            area.Fill.GradientFill = GradientFill.Solid;
            area.Fill.Color = AreaColor;
            area.ShowInLegendBox = false;
            area.IncludeInAutoFit = false;
            area.LimitYToStackSegment = LimitYToStackSegment;

            this._trader.ViewXY1.PolygonSeries.Add(area);



            // Text
            txt = new AnnotationXY(_trader.ViewXY1, _axisX, _axisY);
            txt.Tag = this;
            txt.AllowUserInteraction = false;
            txt.Shadow.Visible = false;
            txt.BorderLineStyle.Color = this.LineColor;
            txt.Fill.GradientFill = GradientFill.Solid;
            txt.Fill.Color = Definitions.AppearanceSettings.BackgroundColor;
            // The anchor (0.5, 1) centres the box horizontally on its location; Update later
            // switches Anchor.Y between 0 and 1 by the direction of the range.
            txt.AutoSizePadding = 4;
            txt.TextStyle.Color = Definitions.AppearanceSettings.AxisLabelsColor;
            txt.Text = "";
            txt.Style = AnnotationStyle.RoundedRectangle;
            txt.Anchor.SetValues(0.5, 1);

            txt.LocationCoordinateSystem = CoordinateSystem.AxisValues;
            // The label starts hidden and is only shown by UpdateHandler once the two control
            // points differ.
            txt.Visible = false;


            this._trader.ViewXY1.Annotations.Add(txt);


            // Both control points are initialised against extensionL, the same series whose marker
            // list GenerateMarkers returns and ResetDrawingTool clears.
            ControlPoint p1 = new ControlPoint();
            p1.Init(this, extensionL);
            ControlPoint p2 = new ControlPoint();
            p2.Init(this, extensionL);

            this.ControlPoints.Add(p1);
            this.ControlPoints.Add(p2);

            // Styles all three lines and their control points with the current width and colour;
            // later changes go through OnLineWidthChanged and OnLineColorChanged.
            ChartRoutines.UpdateLineAndControlPointStyle(extensionL, (float)LineWidth, this.LineColor);
            ChartRoutines.UpdateLineAndControlPointStyle(extensionR, (float)LineWidth, this.LineColor);
            ChartRoutines.UpdateLineAndControlPointStyle(extensionM, (float)LineWidth, this.LineColor);
        }

        #endregion


        #region Methods

        /// <summary>
        /// The axes must be assigned before Configure(), because every series and the annotation is
        /// created with _axisX and _axisY.
        /// </summary>
        internal override void ConfigureForTrader(TradingChart parent)
        {
            // The base call runs first; _trader is read on the next lines to pick the axes.
            base.ConfigureForTrader(parent);

            _axisX = _trader.xAxisMain;
            // The Y axis is chosen by the trader for this tool, so the tool is drawn against that
            // axis and not always the main price axis.
            _axisY = _trader.TraderYAxisFromDrawingTool(this);
            Configure();
        }

        internal override List<SeriesEventMarker> GenerateMarkers()
        {
            // Returns extensionL's own marker list rather than a copy, so changes to it show on
            // that series.
            return this.extensionL.SeriesEventMarkers;
        }

        internal override void ResetDrawingTool()
        {
            // Each object is null-checked because the reset may run before Configure or more than
            // once; nulling the fields afterwards makes the property callbacks return early.
            if (extensionL != null)
            {
                (extensionL.SeriesEventMarkers as List<SeriesEventMarker>).Clear();
                this._trader.ViewXY1.FreeformPointLineSeries.Remove(extensionL);
                extensionL.Dispose();
                extensionL = null;
            }
            if (extensionR != null)
            {
                this._trader.ViewXY1.FreeformPointLineSeries.Remove(extensionR);
                extensionR.Dispose();
                extensionR = null;
            }
            if (extensionM != null)
            {
                this._trader.ViewXY1.FreeformPointLineSeries.Remove(extensionM);
                extensionM.Dispose();
                extensionM = null;
            }

            if (area != null)
            {
                this._trader.ViewXY1.PolygonSeries.Remove(area);
                area.Dispose();
                area = null;
            }

            if (txt != null)
            {
                this._trader.ViewXY1.Annotations.Remove(txt);
                txt.Dispose();
                txt = null;
            }

            // The base reset runs last, after this tool's chart objects have been removed and
            // disposed.
            base.ResetDrawingTool();
        }

        internal override void SetDisplayPoints()
        {
            // Goes through PerformToolAction, as every property callback in this class does,
            // instead of calling UpdateHandler directly.
            PerformToolAction(UpdateHandler);
        }

        /// <summary>
        /// Visibility depends on _drawinPhase. The label is shown and a Calculations update is
        /// requested only when the control points differ in X or Y, so a zero-size range keeps its
        /// current text visibility and geometry.
        /// </summary>
        void UpdateHandler()
        {
            var controlPoints = this.ControlPoints;

            switch (_drawinPhase)
            {
                // While the first mouse press is in progress, everything is hidden, including both
                // control points.
                case UserInputState.FIRST_LEFT_MOUSE:
                    controlPoints[0].Visible = false;
                    controlPoints[1].Visible = false;

                    extensionL.Visible = false;
                    extensionR.Visible = false;
                    extensionM.Visible = false;

                    area.Visible = false;
                    txt.Visible = false;
                    break;

                // Once two points have been sent, the lines show but only the first control point
                // is visible. The fill follows FillEnabled, and txt is left as it was.
                case UserInputState.SENT_TWO_POINTS:
                    controlPoints[0].Visible = true;
                    controlPoints[1].Visible = false;

                    extensionL.Visible = true;
                    extensionR.Visible = true;
                    extensionM.Visible = true;

                    area.Visible = FillEnabled;
                    break;


                // In every other phase both control points and all lines are visible, and the fill
                // again follows FillEnabled.
                default:
                    controlPoints[0].Visible = true;
                    controlPoints[1].Visible = true;

                    extensionL.Visible = true;
                    extensionR.Visible = true;
                    extensionM.Visible = true;

                    area.Visible = FillEnabled;
                    break;
            }


            // Exact double comparison: any difference in either coordinate counts as a non-empty
            // range.
            if (controlPoints[0].X != controlPoints[1].X || controlPoints[0].Y != controlPoints[1].Y)
            {
                txt.Visible = true;

                this.Update(DrawingToolsUpdateFlags.Calculations);
            }
        }

        /// <summary>
        /// yData is read only when Magnetic is true, indexed by the rounded X of each control
        /// point. The horizontal lines and the polygon share minX and maxX, while the vertical line
        /// always sits at the control points' middle X.
        /// </summary>
        internal void Update(double[] yData)
        {
            // Without extension the span runs from point 0's X to point 1's X as given, even if
            // point 1 lies to the left.
            double minX = this.ControlPoints[0].X;
            double maxX = this.ControlPoints[1].X;

            double low = this.ControlPoints[0].Y;
            double high = this.ControlPoints[1].Y;

            // With both flags set, the span runs 500 X-axis units past the current axis minimum
            // and maximum, so the lines reach beyond both visible edges.
            if (ExtendLeft && ExtendRight)
            {
                minX = _axisX.Minimum - 500;
                maxX = _axisX.Maximum + 500;
            }
            else if (ExtendLeft && !ExtendRight)
            {
                // Only left: the far end is the larger control point X, e.g. Xs 40 and 25 with
                // axis minimum 0 give minX = -500 and maxX = 40.
                minX = _axisX.Minimum - 500;
                maxX = Math.Max(this.ControlPoints[0].X, this.ControlPoints[1].X);
            }
            else if (!ExtendLeft && ExtendRight)
            {
                // Only right: the near end is the smaller control point X, and the span runs to
                // 500 units past the axis maximum.
                minX = Math.Min(this.ControlPoints[0].X, this.ControlPoints[1].X);
                maxX = _axisX.Maximum + 500;
            }

            // The range check is done on the unrounded X, so for X in [0, Length-1] rounding stays
            // inside the array. For example, X = 3.6 reads yData[4]. A point outside that range
            // keeps its own Y.
            if (Magnetic)
            {
                // Point 0 sets low and point 1 sets high, whichever is larger, so "low" can be
                // above "high".
                if (this.ControlPoints[0].X >= 0 && this.ControlPoints[0].X <= yData.Length - 1)
                    low = yData[(int)Math.Round(this.ControlPoints[0].X)];
                if (this.ControlPoints[1].X >= 0 && this.ControlPoints[1].X <= yData.Length - 1)
                    high = yData[(int)Math.Round(this.ControlPoints[1].X)];
            }

            // Update line positions
            extensionL.Points = new SeriesPoint[] { new SeriesPoint(minX, high), new SeriesPoint(maxX, high) };
            // The vertical line joins low and high at the average of the two control point Xs, not
            // at the middle of the extended span.
            extensionR.Points = new SeriesPoint[] { new SeriesPoint((this.ControlPoints[0].X + this.ControlPoints[1].X) / 2, low), new SeriesPoint((this.ControlPoints[0].X + this.ControlPoints[1].X) / 2, high) };
            // Horizontal line at the low price across the same minX..maxX as the high line.
            extensionM.Points = new SeriesPoint[] { new SeriesPoint(minX, low), new SeriesPoint(maxX, low) };

            // Update area polygon position
            area.Points = new PointDouble2D[] { new PointDouble2D(minX, low), new PointDouble2D(minX, high), new PointDouble2D(maxX, high), new PointDouble2D(maxX, low) };


            /* Update area annotation */
            double diff = high - low;
            // Percent change is relative to low, i.e. point 0's price. For example, low 100 and
            // high 105 give diff 5 and change 5, shown as "5 (5%)".
            double change = diff / low * 100; // Price change in percents

            // The label sits at the centre of the span at the low price; the anchor set below
            // chooses which side of that point the box is drawn on.
            txt.LocationAxisValues.SetValues((minX + maxX) / 2, low);
            // The difference is rounded to 3 decimals and the percentage to 2, and both keep their
            // sign when high is below low.
            txt.Text = Math.Round(diff, 3) + " (" + Math.Round(change, 2) + "%)";

            // Anchor.Y 0 when the range rises or is flat, 1 when it falls, flipping the box to the
            // other side of the low price.
            if (low <= high)
                txt.Anchor.Y = 0;
            else
                txt.Anchor.Y = 1;
        }

        #endregion


        #region Properties

        /// <summary>
        /// Gets or sets the line color
        /// </summary>
        [Description("Gets or sets the line color")]
        public System.Windows.Media.Color LineColor
        {
            get { return (System.Windows.Media.Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }
        /// <summary>
        /// DependencyProperty: System.Windows.Media.Color, Gets or sets the line color
        /// </summary>
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register
        ("LineColor",
         typeof(System.Windows.Media.Color), typeof(PriceRange),
         new PropertyMetadata(Definitions.AppearanceSettings.LineSeriesColor,
             new PropertyChangedCallback(PriceRange.OnLineColorChanged)));

        /// <summary>
        /// Does nothing until Configure has created the lines. The new colour is applied to all
        /// three lines, their control point style, and the label's border.
        /// </summary>
        static void OnLineColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PriceRange c = ((PriceRange)d);
            // The lines are null before ConfigureForTrader and after ResetDrawingTool, so the
            // change is only stored in that case.
            if (c.extensionL == null || c.extensionR == null || c.extensionM == null)
                return;
            c.PerformToolAction(() =>
            {
                ChartRoutines.UpdateLineAndControlPointStyle(c.extensionL, c.LineWidth, (System.Windows.Media.Color)e.NewValue);
                ChartRoutines.UpdateLineAndControlPointStyle(c.extensionR, c.LineWidth, (System.Windows.Media.Color)e.NewValue);
                ChartRoutines.UpdateLineAndControlPointStyle(c.extensionM, c.LineWidth, (System.Windows.Media.Color)e.NewValue);

                c.txt.BorderLineStyle.Color = (System.Windows.Media.Color)e.NewValue;
            });
        }

        /// <summary>
        /// Gets or sets the area color of the Price Range.
        /// </summary>
        [Description("Gets or sets the area color of the Price Range.")]
        public System.Windows.Media.Color AreaColor
        {
            get { return (System.Windows.Media.Color)GetValue(AreaColorProperty); }
            set { SetValue(AreaColorProperty, value); }
        }
        /// <summary>
        /// DependencyProperty: System.Windows.Media.Color, Gets or sets the area color of the Price Range.
        /// </summary>
        public static readonly DependencyProperty AreaColorProperty = DependencyProperty.Register
        ("AreaColor",
         typeof(System.Windows.Media.Color), typeof(PriceRange),
         new PropertyMetadata(Definitions.AppearanceSettings.DrawingToolFillColor,
             new PropertyChangedCallback(PriceRange.OnAreaColorChanged)));

        /// <summary>
        /// Recolours the existing polygon's fill; before Configure the value is just stored and
        /// read when the polygon is created.
        /// </summary>
        static void OnAreaColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PriceRange c = ((PriceRange)d);
            if (c.area == null)
                return;
            c.PerformToolAction(() =>
            {
                c.area.Fill.Color = (System.Windows.Media.Color)e.NewValue;
            });
        }

        /// <summary>
        /// Gets or sets the width of the lines.
        /// </summary>
        [Description("Gets or sets the width of the lines.")]
        [DefaultValue(2d)]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }
        /// <summary>
        /// DependencyProperty: double, Gets or sets the width of the lines.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register
        ("LineWidth",
         typeof(double), typeof(PriceRange),
         new PropertyMetadata(2d,
             new PropertyChangedCallback(PriceRange.OnLineWidthChanged)));

        /// <summary>
        /// Restyles all three lines with the new width, keeping the current LineColor.
        /// </summary>
        static void OnLineWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PriceRange c = ((PriceRange)d);
            if (c.extensionL == null || c.extensionR == null || c.extensionM == null)
                return;
            c.PerformToolAction(() =>
            {
                ChartRoutines.UpdateLineAndControlPointStyle(c.extensionL, (double)e.NewValue, c.LineColor);
                ChartRoutines.UpdateLineAndControlPointStyle(c.extensionR, (double)e.NewValue, c.LineColor);
                ChartRoutines.UpdateLineAndControlPointStyle(c.extensionM, (double)e.NewValue, c.LineColor);
            });
        }

        /// <summary>
        /// Extend the price range lines to the left edge of the chart.
        /// </summary>
        [Description("Extend the price range lines to the left edge of the chart.")]
        [DefaultValue(false)]
        public bool ExtendLeft
        {
            get { return (bool)GetValue(ExtendLeftProperty); }
            set { SetValue(ExtendLeftProperty, value); }
        }
        /// <summary>
        /// DependencyProperty: bool, Extend the price range lines to the left edge of the chart.
        /// </summary>
        public static readonly DependencyProperty ExtendLeftProperty = DependencyProperty.Register
        ("ExtendLeft",
         typeof(bool), typeof(PriceRange),
         new PropertyMetadata(false,
             new PropertyChangedCallback(PriceRange.OnExtendLeftChanged)));

        /// <summary>
        /// Rebuilds the display through SetDisplayPoints so Update recomputes the span with the new
        /// flag. Only extensionL and extensionM are checked here.
        /// </summary>
        static void OnExtendLeftChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PriceRange c = ((PriceRange)d);
            if (c.extensionL == null || c.extensionM == null)
                return;
            c.PerformToolAction(() => c.SetDisplayPoints());
        }

        /// <summary>
        /// Extend the price range lines to the right edge of the chart.
        /// </summary>
        [Description("Extend the price range lines to the right edge of the chart.")]
        [DefaultValue(false)]
        public bool ExtendRight
        {
            get { return (bool)GetValue(ExtendRightProperty); }
            set { SetValue(ExtendRightProperty, value); }
        }
        /// <summary>
        /// DependencyProperty: bool, Extend the price range lines to the right edge of the chart.
        /// </summary>
        public static readonly DependencyProperty ExtendRightProperty = DependencyProperty.Register
        ("ExtendRight",
         typeof(bool), typeof(PriceRange),
         new PropertyMetadata(false,
             new PropertyChangedCallback(PriceRange.OnExtendRightChanged)));

        /// <summary>
        /// Same path as ExtendLeft: a full redisplay, so the right end is recomputed from the axis
        /// maximum or the control points.
        /// </summary>
        static void OnExtendRightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PriceRange c = ((PriceRange)d);
            if (c.extensionL == null || c.extensionM == null)
                return;
            c.PerformToolAction(() => c.SetDisplayPoints());
        }

        /// <summary>
        /// Sets whether the measurement area is colored or not. Use AreaColor to set the color for the area.
        /// <para>By default true</para>
        /// </summary>
        [Description("Sets whether the measurement area is colored or not. Use AreaColor to set the color for the area.")]
        [DefaultValue(true)]
        public bool FillEnabled
        {
            get { return (bool)GetValue(FillEnabledProperty); }
            set { SetValue(FillEnabledProperty, value); }
        }
        /// <summary>
        /// DependencyProperty: bool, Sets whether the measurement area is colored or not. Use AreaColor to set the color for the area.
        /// </summary>
        public static readonly DependencyProperty FillEnabledProperty = DependencyProperty.Register
        ("FillEnabled",
         typeof(bool), typeof(PriceRange),
         new PropertyMetadata(true,
             new PropertyChangedCallback(PriceRange.OnFillEnabledChanged)));

        /// <summary>
        /// Toggles the polygon straight away. UpdateHandler also sets area.Visible from
        /// FillEnabled, so the flag keeps holding after later redraws.
        /// </summary>
        static void OnFillEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PriceRange c = ((PriceRange)d);
            if (c.area == null)
                return;
            // In the FIRST_LEFT_MOUSE phase, turning this on shows the fill until the next
            // UpdateHandler run hides it again.
            c.PerformToolAction(() => c.area.Visible = (bool)e.NewValue);
        }

        /// <summary>
        /// <para>Price Range is attached to the nearest OHLC-data value in vertical direction.</para>
        /// <para>By default the value is false.</para>
        /// </summary>
        [Description("Price Range is attached to the nearest OHLC-data value in vertical direction.")]
        [DefaultValue(false)]
        public bool Magnetic
        {
            get { return (bool)GetValue(MagneticProperty); }
            set { SetValue(MagneticProperty, value); }
        }
        /// <summary>
        /// DependencyProperty: bool, Price Range is attached to the nearest OHLC-data value in vertical direction.
        /// </summary>
        public static readonly DependencyProperty MagneticProperty = DependencyProperty.Register
        ("Magnetic",
         typeof(bool), typeof(PriceRange),
         new PropertyMetadata(false,
             new PropertyChangedCallback(PriceRange.OnMagneticChanged)));

        /// <summary>
        /// Triggers a redisplay so Update re-reads the prices from yData, or goes back to the
        /// control point Ys when switched off.
        /// </summary>
        static void OnMagneticChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PriceRange c = ((PriceRange)d);
            if (c.extensionL == null || c.extensionR == null || c.extensionM == null)
                return;
            c.PerformToolAction(() => c.SetDisplayPoints());
        }

        /// <summary>
        /// <para>Price Range is clipped outside the main segment, and not shown on segment indicators.</para>
        /// <para>By default the value is false.</para>
        /// </summary>
        [Description("Price Range is clipped outside the main segment, and not shown on segment indicators.")]
        [DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }
        /// <summary>
        /// DependencyProperty: bool, Price Range is clipped outside the main segment, and not shown on segment indicators.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register
        ("LimitYToStackSegment",
         typeof(bool), typeof(PriceRange),
         new PropertyMetadata(false,
             new PropertyChangedCallback(PriceRange.OnLimitYToStackSegmentChanged)));

        /// <summary>
        /// Needs all four series, since the value is written to the lines and the polygon together.
        /// </summary>
        static void OnLimitYToStackSegmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PriceRange c = ((PriceRange)d);
            if (c.extensionL == null || c.extensionR == null || c.extensionM == null || c.area == null)
                return;
            c.PerformToolAction(() =>
            {
                // The label annotation is not included; only the three lines and the fill polygon
                // get the new value.
                c.extensionL.LimitYToStackSegment = c.extensionR.LimitYToStackSegment = c.extensionM.LimitYToStackSegment = c.area.LimitYToStackSegment = (bool)e.NewValue;
            });
        }
        #endregion
    }
}
