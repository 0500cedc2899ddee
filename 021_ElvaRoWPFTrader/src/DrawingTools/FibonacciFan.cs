/*
 * Draws a Fibonacci fan on a trading chart: a main line between two control points, three lines
 * from the start point to the end point's X at 61.8%, 50% and 38.2% of the vertical span, four
 * translucent triangles filling the gaps between neighbouring lines, and four text markers at the
 * end X. ConfigureForTrader sets the axes and builds every series through CreateSeries, and
 * ResetDrawingTool removes, disposes and nulls them again. The dependency property handlers push
 * new style values into those series and do nothing while they are null. SetDisplayPoints runs
 * UpdateTool, which sets visibility by drawing phase and recomputes the fan through SetFanPoints
 * unless Magnetic is on. In that case CalculateMagneticPoints snaps the Y values to a data array
 * indexed by X.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;
using System.Windows.Media;

namespace ElvaRo.WPF.Trader.DrawingTools
{
    /// <summary>
    /// Fibonacci Fan tool
    /// </summary>
    public class FibonacciFan : DrawingTool
    {
        #region Dependency properties

        /// <summary>
        /// Defines the LineColor property
        /// </summary>
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register(Strings.LineColor, typeof(System.Windows.Media.Color), typeof(FibonacciFan), new PropertyMetadata(Definitions.AppearanceSettings.LineSeriesColor, LineColor_Changed));

        /// <summary>
        /// Gets or sets the color of the fan lines.
        /// </summary>
        [Description("Gets or sets the color of the fan lines.")]
        public System.Windows.Media.Color LineColor { get { return (System.Windows.Media.Color)GetValue(LineColorProperty); } set { SetValue(LineColorProperty, value); } }

        /// <summary>
        /// Activates when value of the LineColor is changed.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void LineColor_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // All of the handlers below return early while the series do not exist yet, that is,
            // before CreateSeries has run from ConfigureForTrader.
            FibonacciFan obj = (FibonacciFan)d;
            if ((obj.mainLine == null) || (obj.line618 == null) || (obj.line500 == null) || (obj.line382 == null)) return;
            // The main line is styled through the shared routine, which also receives the current
            // width, while the three ratio lines get only their colour set directly.
            obj.PerformToolAction(delegate {
                ChartRoutines.UpdateLineAndControlPointStyle(obj.mainLine, obj.LineWidth, (System.Windows.Media.Color)e.NewValue);
                obj.line618.LineStyle.Color = obj.line500.LineStyle.Color = obj.line382.LineStyle.Color = (System.Windows.Media.Color)e.NewValue;
            });
        }

        /// <summary>
        /// Defines the LineWidth property
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(Strings.LineWidth, typeof(double), typeof(FibonacciFan), new PropertyMetadata(2.0, LineWidth_Changed));

        /// <summary>
        /// Gets or sets the width of the fan lines.
        /// </summary>
        [Description("Gets or sets the width of the fan lines.")]
        [DefaultValue(2.0)]
        public double LineWidth { get { return (double)GetValue(LineWidthProperty); } set { SetValue(LineWidthProperty, value); } }

        /// <summary>
        /// Activates when value of the LineWidth is changed.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void LineWidth_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FibonacciFan obj = (FibonacciFan)d;
            if ((obj.mainLine == null) || (obj.line618 == null) || (obj.line500 == null) || (obj.line382 == null)) return;
            obj.PerformToolAction(delegate {
                ChartRoutines.UpdateLineAndControlPointStyle(obj.mainLine, (double)e.NewValue, obj.LineColor);
                // The boxed value must be unboxed as double before it is narrowed to float,
                // because unboxing a boxed double directly as float throws InvalidCastException.
                obj.line618.LineStyle.Width = obj.line500.LineStyle.Width = obj.line382.LineStyle.Width = (float)(double)e.NewValue;
            });
        }

        /// <summary>
        /// Defines the "FillEnabled" property
        /// </summary>
        public static readonly DependencyProperty FillEnabledProperty = DependencyProperty.Register(Strings.FillEnabled, typeof(bool), typeof(FibonacciFan), new PropertyMetadata(false, FillEnabled_Changed));

        /// <summary>
        /// Show colored fills between the Fibonacci lines. If disabled, only the lines are visible.
        /// </summary>
        [Description("Show colored fills between the Fibonacci lines. If disabled, only the lines are visible.")]
        [DefaultValue(false)]
        public bool FillEnabled { get { return (bool)GetValue(FillEnabledProperty); } set { SetValue(FillEnabledProperty, value); } }

        /// <summary>
        /// Activates on changes of the "FillEnabled" property.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void FillEnabled_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FibonacciFan obj = (FibonacciFan)d;
            // This guard checks the four fills rather than the lines, since the fills are the only
            // series this handler touches.
            if ((obj.fill100To618 == null) || (obj.fill618To500 == null) || (obj.fill500To382 == null) || (obj.fill382ToStart == null)) return;
            obj.PerformToolAction(delegate {
                // The chained assignment gives all four fills the same visibility, so the fills
                // can only be shown or hidden together.
                obj.fill100To618.Visible = obj.fill618To500.Visible = obj.fill500To382.Visible = obj.fill382ToStart.Visible = (bool)e.NewValue;
            });
        }

        /// <summary>
        /// Defines the "LabelColor" property
        /// </summary>
        public static readonly DependencyProperty LabelColorProperty = DependencyProperty.Register(Strings.LabelColor, typeof(System.Windows.Media.Color), typeof(FibonacciFan), new PropertyMetadata(Definitions.AppearanceSettings.AxisLabelsColor, LabelColor_Changed));

        /// <summary>
        /// Gets or sets the color of the labels.
        /// </summary>
        [Description("Gets or sets the color of the labels.")]
        public System.Windows.Media.Color LabelColor { get { return (System.Windows.Media.Color)GetValue(LabelColorProperty); } set { SetValue(LabelColorProperty, value); } }

        /// <summary>
        /// Activates on changes of the "LabelColor" property.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void LabelColor_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FibonacciFan obj = (FibonacciFan)d;
            if ((obj.label100 == null) || (obj.label618 == null) || (obj.label500 == null) || (obj.label382 == null)) return;
            obj.PerformToolAction(delegate {
                // All four level labels share one colour, and the lines keep their own LineColor.
                obj.label500.Label.Color = obj.label382.Label.Color = obj.label100.Label.Color = obj.label618.Label.Color = (System.Windows.Media.Color)e.NewValue;
            });        
        }

        /// <summary>
        /// Defines the "LabelDistance" property
        /// </summary>
        public static readonly DependencyProperty LabelDistanceProperty = DependencyProperty.Register(Strings.LabelDistance, typeof(int), typeof(FibonacciFan), new PropertyMetadata(10, LabelDistance_Changed));

        /// <summary>
        /// Label distance to the Fibonacci lines in pixels.
        /// </summary>
        [Description("Label distance to the Fibonacci lines in pixels.")]
        [DefaultValue(10)]
        public int LabelDistance { get { return (int)GetValue(LabelDistanceProperty); } set { SetValue(LabelDistanceProperty, value); } }

        /// <summary>
        /// Activates on changes of the "LabelDistance" property.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void LabelDistance_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FibonacciFan obj = (FibonacciFan)d;
            if ((obj.label100 == null) || (obj.label618 == null) || (obj.label500 == null) || (obj.label382 == null)) return;
            obj.PerformToolAction(delegate {
                // The distance is stored negated on every label, as CreateLabelMarker also does,
                // so a LabelDistance of 10 gives Offset.Y = -10.
                obj.label500.Offset.Y = obj.label382.Offset.Y = -(int)e.NewValue;
                obj.label100.Offset.Y = obj.label618.Offset.Y = -(int)e.NewValue;            
                // Recomputing the display points after the offset change lets the labels be
                // redrawn through UpdateTool.
                obj.SetDisplayPoints();
            });
        }

        /// <summary>
        /// Defines the Magnetic property
        /// </summary>
        public static readonly DependencyProperty MagneticProperty = DependencyProperty.Register(Strings.Magnetic, typeof(bool), typeof(FibonacciFan), new PropertyMetadata(false, Magnetic_Changed));

        /// <summary>
        /// Fibonacci Fan is attached to the nearest OHLC-data value in vertical direction.
        /// </summary>
        [Description("Fibonacci Fan is attached to the nearest OHLC-data value in vertical direction.")]
        [DefaultValue(false)]
        public bool Magnetic { get { return (bool)GetValue(MagneticProperty); } set { SetValue(MagneticProperty, value); } }

        /// <summary>
        /// Activates when value of the Magnetic is changed.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void Magnetic_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FibonacciFan obj = (FibonacciFan)d;
            if ((obj.mainLine == null) || (obj.line618 == null) || (obj.line500 == null) || (obj.line382 == null)) return;
            // Turning Magnetic on makes UpdateTool stop setting fan points from the raw control
            // points, and turning it off makes UpdateTool set them again.
            obj.PerformToolAction(delegate { obj.SetDisplayPoints(); });
        }

        /// <summary>
        /// Defines the LimitYToStackSegment property
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(Strings.LimitYToStackSegment, typeof(bool), typeof(FibonacciFan), new PropertyMetadata(false, LimitYToStackSegment_Changed));

        /// <summary>
        /// Fan lines are clipped outside the main segment, and not shown on segment indicators.
        /// </summary>
        [Description("Fan lines are clipped outside the main segment, and not shown on segment indicators.")]
        [DefaultValue(false)]
        public bool LimitYToStackSegment { get { return (bool)GetValue(LimitYToStackSegmentProperty); } set { SetValue(LimitYToStackSegmentProperty, value); } }

        /// <summary>
        /// Activates when value of the LimitYToStackSegment is changed.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void LimitYToStackSegment_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FibonacciFan obj = (FibonacciFan)d;
            if ((obj.mainLine == null) || (obj.line618 == null) || (obj.line500 == null) || (obj.line382 == null)) return;
            obj.PerformToolAction(delegate {
                // The flag goes to all nine series the tool creates: the label series, the main
                // line, the three ratio lines and the four fills.
                obj.labelSeries.LimitYToStackSegment = (bool)e.NewValue;
                obj.mainLine.LimitYToStackSegment = obj.line618.LimitYToStackSegment = obj.line500.LimitYToStackSegment = obj.line382.LimitYToStackSegment = (bool)e.NewValue;
                obj.fill100To618.LimitYToStackSegment = obj.fill618To500.LimitYToStackSegment = obj.fill500To382.LimitYToStackSegment = obj.fill382ToStart.LimitYToStackSegment = (bool)e.NewValue;
            });
        }
        #endregion

        /// <summary>
        /// These series are created in CreateSeries and released in ResetDrawingTool, and they are null
        /// outside that span.
        /// </summary>
        FreeformPointLineSeries mainLine, line618, line500, line382;
        /// <summary>
        /// Each fill is a triangle whose apex is the start point and whose far edge is a vertical
        /// segment at the end X between two neighbouring fan levels.
        /// </summary>
        PolygonSeries fill100To618, fill618To500, fill500To382, fill382ToStart;
        /// <summary>
        /// The markers are named by level. label100 sits at the end point, and the others sit where
        /// the matching ratio line ends.
        /// </summary>
        SeriesEventMarker label100, label618, label500, label382;
        /// <summary>
        /// In this file the stock series is given no data and only carries the four label markers.
        /// </summary>
        StockSeries labelSeries;

        public FibonacciFan()
        {
            // No series exist yet at this point, so the colour change handlers have nothing to
            // update. The values are only stored for CreateSeries to read.
            LineColor = Definitions.AppearanceSettings.LineSeriesColor;
            LabelColor = Definitions.AppearanceSettings.AxisLabelsColor;
        }

        /// <summary>
        /// The order matters here: the lines and fills come first, then labelSeries, which
        /// CreateLabelMarker needs, and then the control points, which must exist before the main
        /// line is styled.
        /// </summary>
        private void CreateSeries()
        {
            //Create line series
            mainLine = new FreeformPointLineSeries(_chart, _axisX, _axisY);
            mainLine.Tag = this;
            // Lines accept user interaction, whereas all four fills set AllowUserInteraction to
            // false.
            mainLine.AllowUserInteraction = true;
            mainLine.Highlight = Highlight.Off;
            mainLine.ShowInLegendBox = false;
            // IncludeInAutoFit is false on the lines and fills, so the fan does not take part in
            // axis auto-fitting.
            mainLine.IncludeInAutoFit = false;
            _chart.FreeformPointLineSeries.Add(mainLine);

            line618 = new FreeformPointLineSeries(_chart, _axisX, _axisY);
            line618.Tag = this;
            line618.AllowUserInteraction = true;
            line618.Highlight = Highlight.Off;
            line618.ShowInLegendBox = false;
            line618.IncludeInAutoFit = false;
            line618.LineStyle.Color = LineColor;
            line618.LineStyle.Width = (float)LineWidth;
            _chart.FreeformPointLineSeries.Add(line618);

            line500 = new FreeformPointLineSeries(_chart, _axisX, _axisY);
            line500.Tag = this;
            line500.AllowUserInteraction = true;
            line500.Highlight = Highlight.Off;
            line500.ShowInLegendBox = false;
            line500.IncludeInAutoFit = false;
            line500.LineStyle.Color = LineColor;
            line500.LineStyle.Width = (float)LineWidth;
            _chart.FreeformPointLineSeries.Add(line500);

            line382 = new FreeformPointLineSeries(_chart, _axisX, _axisY);
            line382.Tag = this;
            line382.AllowUserInteraction = true;
            line382.Highlight = Highlight.Off;
            line382.ShowInLegendBox = false;
            line382.IncludeInAutoFit = false;
            line382.LineStyle.Color = LineColor;
            line382.LineStyle.Width = (float)LineWidth;
            _chart.FreeformPointLineSeries.Add(line382);

            //Create polygon series
            fill100To618 = new PolygonSeries(_chart, _axisX, _axisY);
            fill100To618.Tag = this;
            fill100To618.AllowUserInteraction = false;
            fill100To618.BorderVisible = false;
            fill100To618.Fill.GradientFill = GradientFill.Solid;
            // The fill colours are repeated in UpdateFanFill, so both places must change together.
            fill100To618.Fill.Color = Color.FromArgb(40, 250, 200, 050);

            fill100To618.ShowInLegendBox = false;
            fill100To618.IncludeInAutoFit = false;
            // Fills start with the current FillEnabled and LimitYToStackSegment values, so
            // settings made before configuration still apply.
            fill100To618.Visible = FillEnabled;
            fill100To618.LimitYToStackSegment = LimitYToStackSegment;

            _chart.PolygonSeries.Add(fill100To618);

            //Create polygon series
            fill618To500 = new PolygonSeries(_chart, _axisX, _axisY);
            fill618To500.Tag = this;
            fill618To500.AllowUserInteraction = false;
            fill618To500.BorderVisible = false;
            fill618To500.Fill.GradientFill = GradientFill.Solid;
            fill618To500.Fill.Color = Color.FromArgb(40, 100, 250, 050);

            fill618To500.ShowInLegendBox = false;
            fill618To500.IncludeInAutoFit = false;
            fill618To500.Visible = FillEnabled;
            fill618To500.LimitYToStackSegment = LimitYToStackSegment;

            _chart.PolygonSeries.Add(fill618To500);

            //Create polygon series
            fill500To382 = new PolygonSeries(_chart, _axisX, _axisY);
            fill500To382.Tag = this;
            fill500To382.AllowUserInteraction = false;
            fill500To382.BorderVisible = false;
            fill500To382.Fill.GradientFill = GradientFill.Solid;
            fill500To382.Fill.Color = Color.FromArgb(40, 050, 250, 250);

            fill500To382.ShowInLegendBox = false;
            fill500To382.IncludeInAutoFit = false;
            fill500To382.Visible = FillEnabled;
            fill500To382.LimitYToStackSegment = LimitYToStackSegment;

            _chart.PolygonSeries.Add(fill500To382);

            //Create polygon series
            fill382ToStart = new PolygonSeries(_chart, _axisX, _axisY);
            fill382ToStart.Tag = this;
            fill382ToStart.AllowUserInteraction = false;
            fill382ToStart.BorderVisible = false;
            fill382ToStart.Fill.GradientFill = GradientFill.Solid;
            fill382ToStart.Fill.Color = Color.FromArgb(40, 050, 100, 250);

            fill382ToStart.ShowInLegendBox = false;
            fill382ToStart.IncludeInAutoFit = false;
            fill382ToStart.Visible = FillEnabled;
            fill382ToStart.LimitYToStackSegment = LimitYToStackSegment;

            _chart.PolygonSeries.Add(fill382ToStart);

            labelSeries = new StockSeries(_chart, _axisX, _axisY);
            labelSeries.Tag = this;
            labelSeries.ShowInLegendBox = false;
            // The same flag is applied to the four lines together on a later line. With that,
            // every series starts with the current LimitYToStackSegment value.
            labelSeries.LimitYToStackSegment = LimitYToStackSegment;
            _chart.StockSeries.Add(labelSeries);

            mainLine.LimitYToStackSegment = line618.LimitYToStackSegment = line500.LimitYToStackSegment = line382.LimitYToStackSegment = LimitYToStackSegment;

            // The start point must be added first and the end point second. UpdateTool and CalculateMagneticPoints
            // read them by index 0 and 1.
            ControlPoint startPoint = new ControlPoint(); startPoint.Init(this, mainLine);
            ControlPoint endPoint = new ControlPoint(); endPoint.Init(this, mainLine);
            // Both control points are initialised against mainLine, so dragging them moves the
            // main line and, through UpdateTool, the rest of the fan.
            ControlPoints.Add(startPoint);
            ControlPoints.Add(endPoint);

            // This passes the width as a float, while LineWidth_Changed passes the raw double to
            // the same routine.
            ChartRoutines.UpdateLineAndControlPointStyle(mainLine, (float)LineWidth, LineColor);

            //Add event markers
            label100 = CreateLabelMarker(Strings.Level100Percent);
            labelSeries.SeriesEventMarkers.Add(label100);
            label618 = CreateLabelMarker(Strings.Level61_8Percent);
            labelSeries.SeriesEventMarkers.Add(label618);
            label500 = CreateLabelMarker(Strings.Level50Percent);
            labelSeries.SeriesEventMarkers.Add(label500);
            label382 = CreateLabelMarker(Strings.Level38_2Percent);
            labelSeries.SeriesEventMarkers.Add(label382);
        }

        /// <summary>
        /// Builds a text-only marker on labelSeries. The symbol has zero width, height and border,
        /// so only the label text is drawn, anchored at the marker's XValue and YValue.
        /// </summary>
        private SeriesEventMarker CreateLabelMarker(string text)
        {
            SeriesEventMarker marker = new SeriesEventMarker(labelSeries);
            marker.Symbol.BorderWidth = 0.0; marker.Symbol.Width = marker.Symbol.Height = 0.0;

            marker.Label.Text = text; marker.Label.Font.Size = 16.0; marker.Label.Color = LabelColor; marker.HorizontalPosition = SeriesEventMarkerHorizontalPosition.AtXValue;
            // Right alignment with a label distance of -15 places the text relative to the anchor,
            // and the offset from LabelDistance is applied on top of that.
            marker.VerticalPosition = SeriesEventMarkerVerticalPosition.AtYValue; marker.Label.Distance = -15; marker.Label.HorizontalAlign = AlignmentHorizontal.Right;
            // Markers start hidden until UpdateLabelPositions has valid coordinates for them.
            marker.Offset.Y = -LabelDistance; marker.AllowUserInteraction = false; marker.Label.AllowUserInteraction = false; marker.Visible = false;
            return marker;
        }

        //Must override
        internal override void ConfigureForTrader(TradingChart chart)
        {
            // The base call runs first. The axes are then read from _trader, and CreateSeries uses
            // _chart and both axes.
            base.ConfigureForTrader(chart);
            // _axisX and _axisY must be set before CreateSeries, because every series constructor
            // takes them.
            _axisX = _trader.xAxisMain;
            _axisY = _trader.TraderYAxisFromDrawingTool(this);
            CreateSeries();
        }

        /// <summary>
        /// Returns the markers on mainLine, not the four level labels, which live on labelSeries.
        /// </summary>
        internal override List<SeriesEventMarker> GenerateMarkers()
        {
            // This requires mainLine to exist, which is only true between ConfigureForTrader and ResetDrawingTool.
            return mainLine.SeriesEventMarkers;
        }

        /// <summary>
        /// Every step is null-guarded, so a call before CreateSeries, or a second call, only
        /// reaches the base reset. Nulling the fields also makes every property handler return
        /// early afterwards.
        /// </summary>
        internal override void ResetDrawingTool()
        {
            // The label markers are removed and disposed before labelSeries itself is removed and
            // disposed further down, because they belong to that series.
            if (label100 != null) { labelSeries.SeriesEventMarkers.Remove(label100); label100.Dispose(); label100 = null; }
            if (label618 != null) { labelSeries.SeriesEventMarkers.Remove(label618); label618.Dispose(); label618 = null; }
            if (label500 != null) { labelSeries.SeriesEventMarkers.Remove(label500); label500.Dispose(); label500 = null; }
            if (label382 != null) { labelSeries.SeriesEventMarkers.Remove(label382); label382.Dispose(); label382 = null; }
            // The main line's own markers are cleared before the series is removed from the chart
            // and disposed.
            if (mainLine != null) { mainLine.SeriesEventMarkers.Clear(); _chart.FreeformPointLineSeries.Remove(mainLine); mainLine.Dispose(); mainLine = null; }
            if (line618 != null) { _chart.FreeformPointLineSeries.Remove(line618); line618.Dispose(); line618 = null; }
            if (line500 != null) { _chart.FreeformPointLineSeries.Remove(line500); line500.Dispose(); line500 = null; }
            if (line382 != null) { _chart.FreeformPointLineSeries.Remove(line382); line382.Dispose(); line382 = null; }
            if (fill100To618 != null) { _chart.PolygonSeries.Remove(fill100To618); fill100To618.Dispose(); fill100To618 = null; }
            if (fill618To500 != null) { _chart.PolygonSeries.Remove(fill618To500); fill618To500.Dispose(); fill618To500 = null; }
            if (fill500To382 != null) { _chart.PolygonSeries.Remove(fill500To382); fill500To382.Dispose(); fill500To382 = null; }
            if (fill382ToStart != null) { _chart.PolygonSeries.Remove(fill382ToStart); fill382ToStart.Dispose(); fill382ToStart = null; }
            if (labelSeries != null) { _chart.StockSeries.Remove(labelSeries); labelSeries.Dispose(); labelSeries = null; }
            // The base reset runs last, after all of this tool's series are gone.
            base.ResetDrawingTool();
        }

        internal override void SetDisplayPoints()
        {
            // UpdateTool runs inside PerformToolAction, the same wrapper the property handlers use
            // for their changes.
            PerformToolAction(UpdateTool);
        }

        /// <summary>
        /// Each level's end Y is y1 + ratio * (y2 - y1), so the ratio is measured from the start
        /// point. With y1 = 100 and y2 = 200, the ends are 161.8, 150 and 138.2.
        /// UpdateLabelPositions uses the same ratios and must be changed in step with this method.
        /// </summary>
        private void SetFanPoints(double x1, double x2, double y1, double y2)
        {
            mainLine.Points = new SeriesPoint[] { new SeriesPoint(x1, y1), new SeriesPoint(x2, y2) };
            line618.Points = new SeriesPoint[] { new SeriesPoint(x1, y1), new SeriesPoint(x2, y1 + 0.618 * (y2 - y1)) };
            line500.Points = new SeriesPoint[] { new SeriesPoint(x1, y1), new SeriesPoint(x2, y1 + 0.5 * (y2 - y1)) };
            line382.Points = new SeriesPoint[] { new SeriesPoint(x1, y1), new SeriesPoint(x2, y1 + 0.382 * (y2 - y1)) };
            // The fills are triangles from the start point to two neighbouring level ends at x2.
            // The last one closes at (x2, y1), so with the numbers above it spans 138.2 down to
            // 100.
            fill100To618.Points = new PointDouble2D[] { new PointDouble2D(x1, y1), new PointDouble2D(x2, y2), 
                new PointDouble2D(x2, y1 + 0.618 * (y2 - y1)) };
            fill618To500.Points = new PointDouble2D[] { new PointDouble2D(x1, y1), new PointDouble2D(x2, y1 + 0.618 * (y2 - y1)), 
                new PointDouble2D(x2, y1 + 0.5 * (y2 - y1)) };
            fill500To382.Points = new PointDouble2D[] { new PointDouble2D(x1, y1), new PointDouble2D(x2, y1 + 0.5 * (y2 - y1)), 
                new PointDouble2D(x2, y1 + 0.382 * (y2 - y1)) };
            fill382ToStart.Points = new PointDouble2D[] { new PointDouble2D(x1, y1), new PointDouble2D(x2, y1 + 0.382 * (y2 - y1)), 
                new PointDouble2D(x2, y1) };
        }

        /// <summary>
        /// values is read by array index, with each control point's X taken as an index. Only the Y
        /// values are snapped, while x1 and x2 always stay at the raw control point X.
        /// </summary>
        internal void CalculateMagneticPoints(double[] values)
        {
            ControlPoint startPoint = ControlPoints[0]; ControlPoint endPoint = ControlPoints[1];
            List<double> rangeValues = new List<double>();
            // ascending tells whether the start point is the left end. minindex and maxindex are
            // the left and right X whatever the drawing direction.
            bool ascending = startPoint.X <= endPoint.X; double x1 = startPoint.X; double x2 = endPoint.X; double y1 = startPoint.Y; double y2 = endPoint.Y;
            double minindex = ascending ? startPoint.X : endPoint.X;
            double maxindex = ascending ? endPoint.X : startPoint.X;
            if (values != null)
            {
                // Only whole indices inside the X range are kept, so the range rounds inward. With
                // X from 2.3 to 5.7, rangeValues holds values[3], values[4] and values[5]. With X
                // from 2.3 to 2.7 it is empty.
                for (int i = 0; i < values.Length; i++) if (i >= minindex && i <= maxindex) rangeValues.Add(values[i]);
                // With no usable data (null values, no index in range, or a fan wider than the
                // data on both sides), y1 and y2 keep the raw control point Y. Otherwise each end
                // that lies inside the data snaps to the nearest in-range value, and an end
                // outside keeps its own Y. For example, with start X = 5.7 and end X = 2.3, the
                // start gets values[5] and the end gets values[3].
                if (rangeValues.Count > 0)
                    if (!((minindex < 0) && (maxindex > values.Length - 1)))
                        if (minindex < 0) { if (ascending) { y1 = startPoint.Y; y2 = rangeValues[rangeValues.Count - 1]; } else { y1 = rangeValues[rangeValues.Count - 1]; y2 = endPoint.Y; } }
                        else if (maxindex > values.Length - 1) { if (ascending) { y1 = rangeValues[0]; y2 = endPoint.Y; } else { y1 = startPoint.Y; y2 = rangeValues[0]; } }
                        else if (ascending) { y1 = rangeValues[0]; y2 = rangeValues[rangeValues.Count - 1]; } else { y1 = rangeValues[rangeValues.Count - 1]; y2 = rangeValues[0]; }
            }
            // The snapped points go through the same SetFanPoints as the non-magnetic path, so the
            // lines and fills are built identically.
            SetFanPoints(x1, x2, y1, y2);
        }

        internal void UpdateLabelPositions()
        {
            // Labels only move when the main line has points and is neither vertical nor
            // horizontal. A degenerate fan leaves the labels where they were, or hidden if they
            // were never placed. SetFanPoints always gives the main line exactly two points, which
            // makes reading index 1 valid.
            if ((mainLine.PointCount > 0) && (mainLine.Points[0].X != mainLine.Points[1].X) && (mainLine.Points[0].Y != mainLine.Points[1].Y))
            {
                // All labels share the end X. Their Y values repeat the ratio formula from
                // SetFanPoints, taken from the main line's stored points.
                label100.XValue = label618.XValue = label500.XValue = label382.XValue = mainLine.Points[1].X;
                label100.YValue = mainLine.Points[1].Y;
                label618.YValue = mainLine.Points[0].Y + 0.618 * (mainLine.Points[1].Y - mainLine.Points[0].Y);
                label500.YValue = mainLine.Points[0].Y + 0.5 * (mainLine.Points[1].Y - mainLine.Points[0].Y);
                label382.YValue = mainLine.Points[0].Y + 0.382 * (mainLine.Points[1].Y - mainLine.Points[0].Y);
                // Labels are switched on the first time valid coordinates exist, and nothing shown
                // here hides them again.
                if (!(label100.Visible)) label500.Visible = label382.Visible = label618.Visible = label100.Visible = true;
            }
        }

        /// <summary>
        /// Reapplies the same four fill colours that CreateSeries sets. Both places hold the
        /// literal values and must change together.
        /// </summary>
        internal void UpdateFanFill()
        {
            fill100To618.Fill.Color = Color.FromArgb(40, 250, 200, 050);
            fill618To500.Fill.Color = Color.FromArgb(40, 100, 250, 050);
            fill500To382.Fill.Color = Color.FromArgb(40, 050, 250, 250);
            fill382ToStart.Fill.Color = Color.FromArgb(40, 050, 100, 250);
        }

        /// <summary>
        /// ControlPoints[0] is the start point and ControlPoints[1] the end point, matching the order they are
        /// added in CreateSeries.
        /// </summary>
        private void UpdateTool()
        {
            ControlPoint startPoint = ControlPoints[0]; ControlPoint endPoint = ControlPoints[1];
            // While the first mouse press is in progress, both control points and the main line
            // are hidden. After two points are sent, only the end control point stays hidden. In
            // any other phase all three are shown. The ratio lines, fills and labels are not
            // changed here.
            if (_drawinPhase == UserInputState.FIRST_LEFT_MOUSE) { startPoint.Visible = false; endPoint.Visible = false; mainLine.Visible = false; }
            else if (_drawinPhase == UserInputState.SENT_TWO_POINTS) { startPoint.Visible = true; endPoint.Visible = false; mainLine.Visible = true; }
            else { startPoint.Visible = true; endPoint.Visible = true; mainLine.Visible = true; }
            // When start and end coincide, both the fan recalculation and the Update call are
            // skipped, so a zero-size fan keeps its previous points.
            if ((startPoint.X != endPoint.X) || (startPoint.Y != endPoint.Y))
            {
                // When Magnetic is on, the fan points are not set here from the raw control
                // points. They are left to CalculateMagneticPoints, which snaps them to data.
                if (!(Magnetic)) SetFanPoints(startPoint.X, endPoint.X, startPoint.Y, endPoint.Y);
                // Update runs with the Calculations flag whether or not Magnetic is on, and it
                // runs after any non-magnetic fan points have been set.
                Update(DrawingToolsUpdateFlags.Calculations);
            }
        }
    }
}
