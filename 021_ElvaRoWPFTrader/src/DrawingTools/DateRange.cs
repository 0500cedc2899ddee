/*
 * Draws a date-range measurement on a trading chart: two vertical lines at the control points' X
 * positions, a horizontal line at their mid height, a filled rectangle between them, and a text
 * label with the duration, candle count and summed volume. ConfigureForTrader picks the axes and
 * builds every series and the label, and ResetDrawingTool removes and disposes them again.
 * UpdateVisualProperties shows or hides parts by drawing phase and then asks for a calculations
 * update, while UpdateCalc reshapes the geometry from the two control points and fills in the
 * label text. The dependency-property callbacks push style changes to the series once they exist
 * and do nothing before that.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.EventMarkers;
using System.Windows.Media;
using ElvaRo.WPF.Trader.Routines;
using System.ComponentModel;

namespace ElvaRo.WPF.Trader.DrawingTools
{

    /// <summary>
    /// Date Range consists of start and end time. It's shown as vertical drawing tool, 
    /// and it also calculates the duration between the start and end timestamps.
    /// </summary>
    public class DateRange : DrawingTool
    {
        /// <summary>
        /// The left vertical edge, drawn at the first control point's rounded X and spanning both
        /// control points' Y values.
        /// </summary>
        internal FreeformPointLineSeries pointLineSeriesP;
        /// <summary>
        /// The horizontal line between the two X positions, at the average of the two Y values.
        /// </summary>
        internal FreeformPointLineSeries pointLineSeriesQ;
        /// <summary>
        /// The right vertical edge, drawn at the second control point's rounded X.
        /// </summary>
        internal FreeformPointLineSeries pointLineSeriesR;
        /// <summary>
        /// The rectangle between the four corners, whose visibility follows FillEnabled.
        /// </summary>
        internal PolygonSeries polygonSeriesArea;
        /// <summary>
        /// The label that shows the duration, candle count and volume text built by UpdateCalc.
        /// </summary>
        internal AnnotationXY annotationCalc;
        /// <summary>
        /// Used both as the LineWidth metadata default and as its DefaultValue attribute, so the
        /// two stay equal.
        /// </summary>
        private const double initLineWidth = 2;

        /// <summary>
        /// Date Range constructor.
        /// </summary>
        public DateRange()
        {
            // These are the same values as the registered defaults. The change callbacks return
            // early here because no series exist yet, and initialiseDrawingTool reads the values
            // later.
            LineColor = Definitions.AppearanceSettings.LineSeriesColor;
            AreaColor = Definitions.AppearanceSettings.DrawingToolFillColor;
        }

        // Initializes this drawing tool.
        private void initialiseDrawingTool()
        {
            // All three line series are set the same way: Tag points back to this tool, and user
            // interaction, the legend entry and auto-fit are turned off, so the chart neither fits
            // its axes to the drawing nor lists it.
            pointLineSeriesP = new FreeformPointLineSeries(_chart, _axisX, _axisY);
            pointLineSeriesP.Tag = this;
            pointLineSeriesP.AllowUserInteraction = false;
            pointLineSeriesP.ShowInLegendBox = false;
            pointLineSeriesP.IncludeInAutoFit = false;
            _chart.FreeformPointLineSeries.Add(pointLineSeriesP);

            pointLineSeriesQ = new FreeformPointLineSeries(_chart, _axisX, _axisY);
            pointLineSeriesQ.Tag = this;
            pointLineSeriesQ.AllowUserInteraction = false;
            pointLineSeriesQ.ShowInLegendBox = false;
            pointLineSeriesQ.IncludeInAutoFit = false;
            _chart.FreeformPointLineSeries.Add(pointLineSeriesQ);

            pointLineSeriesR = new FreeformPointLineSeries(_chart, _axisX, _axisY);
            pointLineSeriesR.Tag = this;
            pointLineSeriesR.AllowUserInteraction = false;
            pointLineSeriesR.ShowInLegendBox = false;
            pointLineSeriesR.IncludeInAutoFit = false;
            _chart.FreeformPointLineSeries.Add(pointLineSeriesR);

            // The current LimitYToStackSegment value is copied once at creation. Later changes
            // reach the series only through LimitYToStackSegmentPropertyChanged.
            pointLineSeriesP.LimitYToStackSegment = pointLineSeriesQ.LimitYToStackSegment = pointLineSeriesR.LimitYToStackSegment
                                                  = this.LimitYToStackSegment;
            polygonSeriesArea = new PolygonSeries(_chart, _axisX, _axisY);
            polygonSeriesArea.Tag = this;
            polygonSeriesArea.AllowUserInteraction = false;
            polygonSeriesArea.BorderVisible = false;
            polygonSeriesArea.Fill.GradientFill = GradientFill.Solid;
            polygonSeriesArea.ShowInLegendBox = false;
            polygonSeriesArea.IncludeInAutoFit = false;
            // AreaColor is read here, so a colour set before the tool is configured still takes
            // effect even though its callback returned early.
            polygonSeriesArea.Fill.Color = AreaColor;
            polygonSeriesArea.LimitYToStackSegment = this.LimitYToStackSegment;
            _chart.PolygonSeries.Add(polygonSeriesArea);

            annotationCalc = new AnnotationXY(_chart, _axisX, _axisY);
            annotationCalc.Tag = this;
            annotationCalc.AllowUserInteraction = false;
            annotationCalc.Shadow.Visible = false;
            annotationCalc.BorderLineStyle.Color = LineColor;
            annotationCalc.Fill.GradientFill = GradientFill.Solid;
            annotationCalc.Fill.Color = Definitions.AppearanceSettings.BackgroundColor;
            annotationCalc.AutoSizePadding = 4;
            annotationCalc.TextStyle.Color = Definitions.AppearanceSettings.AxisLabelsColor;
            // The label starts empty and hidden. UpdateCalc fills the text, and
            // UpdateVisualProperties shows it once the two control points differ.
            annotationCalc.Text = "";
            annotationCalc.Style = AnnotationStyle.Rectangle;
            annotationCalc.Anchor.SetValues(0.5, 0);
            // Location is given in axis values, so the label moves with the data when the chart
            // pans or zooms.
            annotationCalc.LocationCoordinateSystem = CoordinateSystem.AxisValues;
            annotationCalc.Visible = false;
            _chart.Annotations.Add(annotationCalc);

            // Instantializing Control points.
            ControlPoint p = new ControlPoint();
            // Exactly two control points are added. The rest of the class reads them as
            // ControlPoints[0] and ControlPoints[1], so this order defines which is the start and
            // which the end.
            p.Init(this, pointLineSeriesP);
            ControlPoint q = new ControlPoint();
            q.Init(this, pointLineSeriesP);
            ControlPoints.Add(p);
            ControlPoints.Add(q);

            // Initial Styles
            ElvaRo.WPF.Trader.Routines.ChartRoutines.UpdateLineAndControlPointStyle(pointLineSeriesP, LineWidth, this.LineColor);
            ElvaRo.WPF.Trader.Routines.ChartRoutines.UpdateLineAndControlPointStyle(pointLineSeriesQ, LineWidth, this.LineColor);
            ElvaRo.WPF.Trader.Routines.ChartRoutines.UpdateLineAndControlPointStyle(pointLineSeriesR, LineWidth, this.LineColor);
            
        }

        // Sets the chart where this drawing tool works.
        internal override void ConfigureForTrader(TradingChart tradingChart)
        {
            // The axes must be assigned before initialiseDrawingTool, because every series and the
            // label are built on _axisX and _axisY.
            base.ConfigureForTrader(tradingChart);
            _axisX = tradingChart.xAxisMain;
            _axisY = tradingChart.TraderYAxisFromDrawingTool(this);
            initialiseDrawingTool();
        }

        // Gets this drawing tool's pointlineseries.
        internal override List<SeriesEventMarker> GenerateMarkers()
        {
            // Returns the live marker list of the left line series. ResetDrawingTool clears this
            // same list before removing the series.
            return pointLineSeriesP.SeriesEventMarkers;
        }

        // Disposes the drawing tool from the chart.
        internal override void ResetDrawingTool()
        {
            // Each part is removed from the chart before it is disposed, and then set to null. The
            // null fields make the property-change callbacks return early, and they make a second
            // reset do nothing.
            if (pointLineSeriesP != null)
            {
                pointLineSeriesP.SeriesEventMarkers.Clear();
                _chart.FreeformPointLineSeries.Remove(pointLineSeriesP);
                pointLineSeriesP.Dispose();
                pointLineSeriesP = null;
            }
            if (pointLineSeriesQ != null)
            {
                _chart.FreeformPointLineSeries.Remove(pointLineSeriesQ);
                pointLineSeriesQ.Dispose();
                pointLineSeriesQ = null;
            }
            if (pointLineSeriesR != null)
            {
                _chart.FreeformPointLineSeries.Remove(pointLineSeriesR);
                pointLineSeriesR.Dispose();
                pointLineSeriesR = null;
            }
            if (polygonSeriesArea != null)
            {
                _chart.PolygonSeries.Remove(polygonSeriesArea);
                polygonSeriesArea.Dispose();
                polygonSeriesArea = null;
            }
            if (annotationCalc != null)
            {
                _chart.Annotations.Remove(annotationCalc);
                annotationCalc.Dispose();
                annotationCalc = null;
            }
            base.ResetDrawingTool();
        }

        // Updates the visuals.
        internal override void SetDisplayPoints()
        {
            // Visibility is set by drawing phase inside the tool action, and that path also
            // triggers the calculations update.
            PerformToolAction(UpdateVisualProperties);
        }

        /// <summary>
        /// Rebuilds all geometry from the two control points and fills in the label. openData is
        /// used only for its length and as a switch, timeData gives the time span, and volumeData,
        /// when its length matches, gives the summed volume.
        /// </summary>
        internal void UpdateCalc(double[] openData, DateTime[] timeData, double[] volumeData)
        {
            //pointLineSeriesP, pointLineSeriesQ,  and pointLineSeriesR update
            double x1 = Math.Round(ControlPoints[0].X);
            // X is rounded so the edges land on whole candle indexes. The same rounded values are
            // then used as array indexes below.
            double x2 = Math.Round(ControlPoints[1].X);
            double y1 = ControlPoints[0].Y;
            double y2 = ControlPoints[1].Y;
            pointLineSeriesP.Points = new SeriesPoint[]
                            {
                                new SeriesPoint(x1, y1),
                                new SeriesPoint(x1, y2)
                            };


            pointLineSeriesQ.Points = new SeriesPoint[]
                            {
                                new SeriesPoint(x1, (y1 + y2) / 2),
                                new SeriesPoint(x2, (y1 + y2) / 2)
                            };


            // If the first point lies to the right of the second, the edges swap sides, but the
            // drawing is the same because both Xs and both Ys are used symmetrically.
            pointLineSeriesR.Points = new SeriesPoint[]
                            {
                                new SeriesPoint(x2, y1),
                                new SeriesPoint(x2, y2)
                            };

            // polygonSeriesArea update
            polygonSeriesArea.Points = new PointDouble2D[]
                            {
                                new PointDouble2D(x1, y1),
                                new PointDouble2D(x2, y1),
                                new PointDouble2D(x2, y2),
                                new PointDouble2D(x1, y2)
                            };

            // annotationCalc
            annotationCalc.LocationAxisValues.SetValues((x1 + x2) / 2, Math.Min(y1, y2));
            int nCandle = 0;
            double totalVol = 0;

            // This text is kept when there is no data, when lengths disagree, or when the range
            // lies wholly outside the data.
            string duration = "00:00";
            if (openData != null)
            {
                // fn and end order the two Xs. start and finish then clamp them into the array.
                // For example, with x1 = -3, x2 = 7 and 5 candles, start = 0 and finish = 4.
                int fn = (int)Math.Min(x1, x2);
                int end = (int)Math.Max(x1, x2);
                int start = fn < 0 ? 0 : fn;
                int finish = end > openData.Length - 1 ? openData.Length - 1 : end;
                // This guard rejects empty data and ranges entirely left or right of the data. For
                // example, x1 = 10 and x2 = 12 with 5 candles gives fn = 10 > 4, so the counts
                // stay at zero.
                if (openData.Length != 0 && end >= 0 && fn <= openData.Length - 1 && openData.Length == timeData.Length)
                {
                    // Ticks are 100 ns, so dividing by 10000 gives milliseconds. This is the span
                    // of all loaded data, not of the selection.
                    double loadTime = (timeData[timeData.Length - 1].Ticks - timeData[0].Ticks) / 10000.0;
                    DateTime dtS = timeData[start];
                    DateTime dtF = timeData[finish];
                    double loopedTime = (dtF.Ticks - dtS.Ticks) / 10000.0;
                    // The unit is chosen from the loaded span: under a minute gives seconds, under
                    // an hour minutes, under a day hours and minutes, under ten days days, hours
                    // and minutes, and anything longer whole days. For example, a selection of
                    // 90,061,000 ms in five days of data shows "1D1H1Min".
                    if (loadTime < 60000)
                        duration = Math.Round(loopedTime / 1000) + "S";
                    else if (loadTime < 3600000)
                        duration = Math.Round(loopedTime / 60000) + "Min";
                    else if (loadTime < 86400000)
                        duration = Math.Floor(loopedTime / 3600000) + "H" + Math.Floor((loopedTime % 3600000) / 60000) + "Min";
                    else if (loadTime < 86400000 * 10)
                        duration = Math.Floor(loopedTime / 86400000) + "D" + Math.Floor((loopedTime % 86400000) / 3600000) + "H" + Math.Floor(((loopedTime % 86400000) % 3600000) / 60000) + "Min";
                    else
                        duration = Math.Round(loopedTime / 86400000) + "Day(s)";

                    // The count is inclusive of both ends, so start 0 and finish 4 gives 5
                    // candles, and one candle when both points share an index.
                    nCandle = finish - start + 1;
                    // Volume is summed only when its array length matches openData. Otherwise the
                    // label shows 0.
                    if (volumeData != null && openData.Length == volumeData.Length)
                        for (int i = start; i <= finish; i++)
                            totalVol += volumeData[i];
                }
            }


            string volP = totalVol.ToString();
            // Large totals are scaled and rounded to three decimals. For example, 2,345,678,901
            // becomes "2.346Bn" and 12,500,000 becomes "12.5Mn". Values up to one million are
            // shown as is.
            if (totalVol > 1e9)
                volP = Math.Round(totalVol / 1e9, 3) + "Bn";
            else if (totalVol > 1e6)
                volP = Math.Round(totalVol / 1e6, 3) + "Mn";

            annotationCalc.Text = "Duration: " + duration + " ( " + nCandle + " candles ) - Volume: " + volP;
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets the line color of Date Range.
        /// </summary>
        [Description("Gets or sets the line color")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }
        /// <summary>
        /// Identifies the LineColor dependency property.
        /// </summary>
        public static readonly DependencyProperty LineColorProperty =
            DependencyProperty.Register("LineColor", typeof(Color), typeof(DateRange),
              new PropertyMetadata(Definitions.AppearanceSettings.LineSeriesColor, LineColorPropertyChanged));


        /// <summary>
        /// Gets or sets the area color of the Date Range.
        /// </summary>
        [Description("Gets or sets the area color of the Date Range.")]
        public Color AreaColor
        {
            get { return (Color)GetValue(AreaColorProperty); }
            set { SetValue(AreaColorProperty, value); }
        }
        /// <summary>
        /// Identifies the AreaColor dependency property.
        /// </summary>
        public static readonly DependencyProperty AreaColorProperty =
            DependencyProperty.Register("AreaColor", typeof(Color), typeof(DateRange),
              new PropertyMetadata(Definitions.AppearanceSettings.DrawingToolFillColor, AreaColorPropertyChanged));

        /// <summary>
        /// Gets or sets the line width of Date Range.
        /// </summary>
        [Description("Gets or sets the width of the lines.")]
        [DefaultValue(initLineWidth)]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }
        /// <summary>
        /// Identifies the LineWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty =
            DependencyProperty.Register("LineWidth", typeof(double), typeof(DateRange),
              new PropertyMetadata(initLineWidth, LineWidthPropertyChanged));

        /// <summary>
        /// Gets or sets whether Date Range area is shown.
        /// </summary>
        [Description("Sets whether the measurement area is colored or not. Use AreaColor to set the color for the area.")]
        [DefaultValue(true)]
        public bool FillEnabled
        {
            get { return (bool)GetValue(FillEnabledProperty); }
            set { SetValue(FillEnabledProperty, value); }
        }
        /// <summary>
        /// Identifies the FillEnabled dependency property.
        /// </summary>
        public static readonly DependencyProperty FillEnabledProperty =
            DependencyProperty.Register("FillEnabled", typeof(bool), typeof(DateRange),
              new PropertyMetadata(true, FillEnabledPropertyChanged));

        /// <summary>
        /// Gets or sets option to limit Date Range inside the main stack segment.
        /// </summary>
        [Description("Date Range is clipped outside the main segment, and not shown on segment indicators.")]
        [DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }
        /// <summary>
        /// Identifies the LimitYToStackSegment dependency property.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty =
            DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(DateRange),
              new PropertyMetadata(false, LimitYToStackSegmentPropertyChanged));

        #endregion

        #region Property changes

        private static void LineColorPropertyChanged(DependencyObject owner, DependencyPropertyChangedEventArgs args)
        {
            DateRange dar = (DateRange)owner;
            // A change made before the series are created, or after a reset, is not applied here.
            // initialiseDrawingTool reads LineColor when it builds the series.
            if (dar.pointLineSeriesP == null || dar.pointLineSeriesQ == null || dar.pointLineSeriesR == null)
                return;
            dar.PerformToolAction(() =>
            {
                ElvaRo.WPF.Trader.Routines.ChartRoutines.UpdateLineAndControlPointStyle(dar.pointLineSeriesP, dar.LineWidth, (Color)args.NewValue);
                ElvaRo.WPF.Trader.Routines.ChartRoutines.UpdateLineAndControlPointStyle(dar.pointLineSeriesQ, dar.LineWidth, (Color)args.NewValue);
                ElvaRo.WPF.Trader.Routines.ChartRoutines.UpdateLineAndControlPointStyle(dar.pointLineSeriesR, dar.LineWidth, (Color)args.NewValue);
                // The label border follows the line colour, as it does at creation.
                dar.annotationCalc.BorderLineStyle.Color = (Color)args.NewValue;
            });
        }

        private static void AreaColorPropertyChanged(DependencyObject owner, DependencyPropertyChangedEventArgs args)
        {
            DateRange dar = (DateRange)owner;
            // Before the polygon exists this does nothing, and initialiseDrawingTool picks up the
            // colour later.
            if (dar.polygonSeriesArea == null)
                return;
            dar.PerformToolAction(() =>
            {
                dar.polygonSeriesArea.Fill.Color = (Color)args.NewValue;
            });
        }

        private static void LineWidthPropertyChanged(DependencyObject owner, DependencyPropertyChangedEventArgs args)
        {
            DateRange dar = (DateRange)owner;
            if (dar.pointLineSeriesP == null || dar.pointLineSeriesQ == null || dar.pointLineSeriesR == null)
                return;
            dar.PerformToolAction(() =>
            {
                // The new width is taken from the event args, because the property value and the
                // args value are both the new width here.
                ElvaRo.WPF.Trader.Routines.ChartRoutines.UpdateLineAndControlPointStyle(dar.pointLineSeriesP, (double)args.NewValue, dar.LineColor);
                ElvaRo.WPF.Trader.Routines.ChartRoutines.UpdateLineAndControlPointStyle(dar.pointLineSeriesQ, (double)args.NewValue, dar.LineColor);
                ElvaRo.WPF.Trader.Routines.ChartRoutines.UpdateLineAndControlPointStyle(dar.pointLineSeriesR, (double)args.NewValue, dar.LineColor);
            });
        }

        private static void FillEnabledPropertyChanged(DependencyObject owner, DependencyPropertyChangedEventArgs args)
        {
            DateRange dar = (DateRange)owner;
            if (dar.polygonSeriesArea == null)
                return;
            dar.PerformToolAction(() =>
            {
                // This sets visibility directly. UpdateVisualProperties also sets it from
                // FillEnabled in the drawn phases, but the first phase hides the area whatever
                // this value is.
                dar.polygonSeriesArea.Visible = (bool)args.NewValue;
            });
        }

        private static void LimitYToStackSegmentPropertyChanged(DependencyObject owner, DependencyPropertyChangedEventArgs args)
        {
            DateRange dar = (DateRange)owner;
            // All four clipped parts must exist. Otherwise the value is applied only when
            // initialiseDrawingTool copies it.
            if (dar.pointLineSeriesP == null || dar.pointLineSeriesQ == null || dar.pointLineSeriesR == null || dar.polygonSeriesArea == null)
                return;
            dar.PerformToolAction(() =>
            {
                dar.pointLineSeriesP.LimitYToStackSegment = (bool)args.NewValue;
                dar.pointLineSeriesQ.LimitYToStackSegment = (bool)args.NewValue;
                dar.pointLineSeriesR.LimitYToStackSegment = (bool)args.NewValue;
                dar.polygonSeriesArea.LimitYToStackSegment = (bool)args.NewValue;
            });
        }

        #endregion

        #region UpdateVisualProperties

        // Updates control point and linestyle visiblities.
        private void UpdateVisualProperties()
        {
            // The switch sets visibility for the current phase. The check after it decides
            // separately whether the label and calculations are needed.
            ControlPoint p = ControlPoints[0];
            ControlPoint q = ControlPoints[1];
            switch (_drawinPhase)
            {
                // While the first point is being placed, nothing is shown yet.
                case UserInputState.FIRST_LEFT_MOUSE:
                    p.Visible = false;
                    q.Visible = false;
                    pointLineSeriesP.Visible = false;
                    pointLineSeriesQ.Visible = false;
                    pointLineSeriesR.Visible = false;
                    polygonSeriesArea.Visible = false;
                    annotationCalc.Visible = false;
                    break;
                // After both points are sent, only the first control point's marker is shown,
                // while the lines and the optional fill are drawn.
                case UserInputState.SENT_TWO_POINTS:
                    p.Visible = true;
                    q.Visible = false;
                    pointLineSeriesP.Visible = true;
                    pointLineSeriesQ.Visible = true;
                    pointLineSeriesR.Visible = true;
                    polygonSeriesArea.Visible = FillEnabled;
                    break;
                // In the remaining phases both control points are shown, so either end can be
                // dragged.
                default:  // Selected, Moving or Editing
                    p.Visible = true;
                    q.Visible = true;
                    pointLineSeriesP.Visible = true;
                    pointLineSeriesQ.Visible = true;
                    pointLineSeriesR.Visible = true;
                    polygonSeriesArea.Visible = FillEnabled;
                    break;
            }
            // This check runs after the switch, so whenever the points differ it shows the label
            // even in a phase that hid it above. When the points coincide, the label keeps its
            // previous visibility and no calculations update is requested.
            if (p.X != q.X || p.Y != q.Y)
            {
                annotationCalc.Visible = true;
                Update(DrawingToolsUpdateFlags.Calculations);
            }

        }

        #endregion

    }
}
