/*
 * Draws a three-point Fibonacci extension on a trading chart: the vertical move from the start
 * control point to the middle one is projected from the end point's Y at nine ratios from 0 to
 * 2.618. ConfigureForTrader picks the axes and calls createSeries. createSeries builds three kinds
 * of series: the trend line that holds the control points, eight filled high-low bands (one for
 * each gap between adjacent levels), and a stock series that hosts nine level labels.
 * updateControlPointsAndSeries or updatePointLineSeriesValues writes the trend-line points and
 * calls updateHighLowSeriesValues for the bands. updateFibonacciValues then reads those written
 * values back to place the labels. Dependency-property callbacks restyle the existing series and
 * return early until the series exist; ResetDrawingTool removes and disposes everything and nulls
 * the fields.
 */
namespace ElvaRo.WPF.Trader.DrawingTools
{
    /// <summary>
    /// Builds on DrawingTool, whose ControlPoints list, PerformToolAction wrapper, Update method,
    /// drawing phase and chart and axis fields this class uses throughout.
    /// </summary>
    public class FibonacciExtension : DrawingTool
    {

        /// <summary>
        /// Trend line through the start, middle and end control points, and the series those points
        /// are bound to. It is the only series of this tool that allows user interaction. Every
        /// write to its Points in this class supplies exactly three points, which
        /// updateFibonacciValues relies on when it reads indexes 1 and 2.
        /// </summary>
        ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries middleSeries;

        /// <summary>
        /// Eight bands, one per pair of adjacent levels: line1 spans ratio 0 to 0.236, line2 0.236
        /// to 0.382, up to line8 at 1.618 to 2.618. Each band draws only its upper edge, except
        /// line1, which also draws its lower edge. As a result, each of the nine level lines is
        /// drawn exactly once.
        /// </summary>
        ElvaRo.WPF.Charting.SeriesXY.HighLowSeries line1;
        ElvaRo.WPF.Charting.SeriesXY.HighLowSeries line2;
        ElvaRo.WPF.Charting.SeriesXY.HighLowSeries line3;
        ElvaRo.WPF.Charting.SeriesXY.HighLowSeries line4;
        ElvaRo.WPF.Charting.SeriesXY.HighLowSeries line5;
        ElvaRo.WPF.Charting.SeriesXY.HighLowSeries line6;
        ElvaRo.WPF.Charting.SeriesXY.HighLowSeries line7;
        ElvaRo.WPF.Charting.SeriesXY.HighLowSeries line8;


        /// <summary>
        /// Labels for the nine levels in ascending ratio order, so marker1 is level 0 and marker9
        /// is 2.618. They live on eventMarkerSeries, start hidden, and are positioned by
        /// updateFibonacciValues.
        /// </summary>
        ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker marker1;
        ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker marker2;
        ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker marker3;
        ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker marker4;
        ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker marker5;
        ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker marker6;
        ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker marker7;
        ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker marker8;
        ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker marker9;


        /// <summary>
        /// Container for the nine level markers only; this class never writes data points to it. It
        /// must exist before createFibonacciMarker runs, because each marker is constructed against
        /// it.
        /// </summary>
        ElvaRo.WPF.Charting.SeriesXY.StockSeries eventMarkerSeries;


        /// <summary>
        /// Gives LineColor and LabelColor local values equal to their registered defaults. Their
        /// change callbacks would return early at this point anyway, since no series exist until
        /// ConfigureForTrader runs createSeries.
        /// </summary>
        public FibonacciExtension() : base()
        {
            this.LineColor = Definitions.AppearanceSettings.LineSeriesColor;
            this.LabelColor = Definitions.AppearanceSettings.AxisLabelsColor;
        }

        /// <summary>
        /// Creates every chart object of the tool and adds each to the matching chart collection.
        /// It reads _chart, _axisX and _axisY, so it has to run after ConfigureForTrader has set
        /// the axes. Each call adds three more control points to ControlPoints.
        /// </summary>
        private void createSeries()
        {
            // Band fills are fixed ARGB colors with alpha 40 of 255, so the price data stays
            // visible through them; line1 and line8 share one color, and updateColors reapplies
            // the same set.
            line1 = createHighLowSeries(System.Windows.Media.Color.FromArgb(40, 250, 50, 10));
            // Only line1 turns its low edge on, which draws the level-0 line; createHighLowSeries
            // hides the low edge of every band it makes.
            line1.LineStyleLow.Color = this.LineColor;
            line1.LineStyleLow.Width = (float)this.LineWidth;
            line1.LineVisibleLow = true;
            this._chart.HighLowSeries.Add(line1);
            line2 = createHighLowSeries(System.Windows.Media.Color.FromArgb(40, 250, 200, 50));
            this._chart.HighLowSeries.Add(line2);
            line3 = createHighLowSeries(System.Windows.Media.Color.FromArgb(40, 100, 250, 50));
            this._chart.HighLowSeries.Add(line3);
            line4 = createHighLowSeries(System.Windows.Media.Color.FromArgb(40, 50, 250, 250));
            this._chart.HighLowSeries.Add(line4);
            line5 = createHighLowSeries(System.Windows.Media.Color.FromArgb(40, 50, 100, 250));
            this._chart.HighLowSeries.Add(line5);
            line6 = createHighLowSeries(System.Windows.Media.Color.FromArgb(40, 50, 10, 100));
            this._chart.HighLowSeries.Add(line6);
            line7 = createHighLowSeries(System.Windows.Media.Color.FromArgb(40, 150, 10, 150));
            this._chart.HighLowSeries.Add(line7);
            line8 = createHighLowSeries(System.Windows.Media.Color.FromArgb(40, 250, 50, 10));
            this._chart.HighLowSeries.Add(line8);

            // The trend line allows user interaction with simple highlighting and is kept out of
            // the legend and out of axis auto-fit.
            middleSeries = new ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries(this._chart, this._axisX, this._axisY);
            middleSeries.Tag = this;
            middleSeries.AllowUserInteraction = true;
            middleSeries.Highlight = ElvaRo.WPF.Charting.Highlight.Simple;
            middleSeries.ShowInLegendBox = false;
            middleSeries.IncludeInAutoFit = false;
            this._chart.FreeformPointLineSeries.Add(middleSeries);

            // A stock series is used purely as a host for the level markers; it receives no points
            // anywhere in this class.
            eventMarkerSeries = new ElvaRo.WPF.Charting.SeriesXY.StockSeries(this._chart, this._axisX, this._axisY);
            eventMarkerSeries.Tag = this;
            eventMarkerSeries.ShowInLegendBox = false;

            this._chart.StockSeries.Add(eventMarkerSeries);
            // Chained assignment: both the trend line and the marker host take the current
            // LimitYToStackSegment value; the bands got theirs in createHighLowSeries.
            middleSeries.LimitYToStackSegment = eventMarkerSeries.LimitYToStackSegment = this.LimitYToStackSegment;

            // Control points are added in start, middle, end order and bound to middleSeries.
            // Every other method reads them by index 0, 1 and 2, so this order carries meaning.
            ControlPoint controlPointStart = new ControlPoint();
            controlPointStart.Init(this, middleSeries);
            ControlPoint controlPointMiddle = new ControlPoint();
            controlPointMiddle.Init(this, middleSeries);
            ControlPoint controlPointEnd = new ControlPoint();
            controlPointEnd.Init(this, middleSeries);
            this.ControlPoints.Add(controlPointStart);
            this.ControlPoints.Add(controlPointMiddle);
            this.ControlPoints.Add(controlPointEnd);

            // Applies the current width and color to the trend line and its control points; the
            // two property callbacks below call the same routine when either value changes.
            ElvaRo.WPF.Trader.Routines.ChartRoutines.UpdateLineAndControlPointStyle(middleSeries, (float)this.LineWidth, this.LineColor);

            // Markers are made after eventMarkerSeries exists, because createFibonacciMarker
            // builds each one on it. Their first texts come from the Strings resources;
            // updateFibonacciValues replaces them with price texts while ShowPrices is on.
            marker1 = createFibonacciMarker(Strings.Position_0);
            eventMarkerSeries.SeriesEventMarkers.Add(marker1);
            marker2 = createFibonacciMarker(Strings.Position_0_236);
            eventMarkerSeries.SeriesEventMarkers.Add(marker2);
            marker3 = createFibonacciMarker(Strings.Position_0_382);
            eventMarkerSeries.SeriesEventMarkers.Add(marker3);
            marker4 = createFibonacciMarker(Strings.Position_0_5);
            eventMarkerSeries.SeriesEventMarkers.Add(marker4);
            marker5 = createFibonacciMarker(Strings.Position_0_618);
            eventMarkerSeries.SeriesEventMarkers.Add(marker5);
            marker6 = createFibonacciMarker(Strings.Position_0_786);
            eventMarkerSeries.SeriesEventMarkers.Add(marker6);
            marker7 = createFibonacciMarker(Strings.Position_1);
            eventMarkerSeries.SeriesEventMarkers.Add(marker7);
            marker8 = createFibonacciMarker(Strings.Position_1_618);
            eventMarkerSeries.SeriesEventMarkers.Add(marker8);
            marker9 = createFibonacciMarker(Strings.Position_2_618);
            eventMarkerSeries.SeriesEventMarkers.Add(marker9);
        }

        /// <summary>
        /// Creates one non-interactive band whose Fill and ReverseFill both use the given color.
        /// Its high edge is drawn in the current LineColor and LineWidth, and its low edge is
        /// hidden. The fill style follows FillEnabled at creation time; later changes arrive
        /// through fillEnabledChangedCallback. The series is not added to the chart here, because
        /// createSeries does that.
        /// </summary>
        private ElvaRo.WPF.Charting.SeriesXY.HighLowSeries createHighLowSeries(System.Windows.Media.Color color)
        {
            ElvaRo.WPF.Charting.SeriesXY.HighLowSeries series = new ElvaRo.WPF.Charting.SeriesXY.HighLowSeries(this._chart, this._axisX, this._axisY);
            series.AllowUserInteraction = false;
            series.ShowInLegendBox = false;
            series.Fill.Style = this.FillEnabled ? ElvaRo.WPF.Charting.RectFillStyle.ColorOnly : ElvaRo.WPF.Charting.RectFillStyle.None;
            series.Fill.GradientFill = ElvaRo.WPF.Charting.GradientFill.Solid;
            series.ReverseFill.GradientFill = ElvaRo.WPF.Charting.GradientFill.Solid;
            series.Fill.Color = color;
            series.ReverseFill.Color = color;
            series.LineStyleHigh.Color = this.LineColor;
            series.LineStyleHigh.Width = (float)this.LineWidth;
            series.LineVisibleLow = false;
            series.IncludeInAutoFit = false;
            series.LimitYToStackSegment = this.LimitYToStackSegment;
            return series;
        }

        //When Calculations or position-related parameter changes, updates the series display. 
        internal override void SetDisplayPoints()
        {
            // Runs updateControlPointsAndSeries through PerformToolAction, the same wrapper that
            // every property callback in this class uses for its chart changes.
            this.PerformToolAction(new System.Action(updateControlPointsAndSeries));
        }

        /// <summary>
        /// Sets all eight bands from the control points. The range is controlPoint2Value minus
        /// controlPoint1Value, and level r sits at controlPoint3Value plus range times r.
        /// Horizontally only x2 and x3 are read; x1 is accepted but unused. Example: start Y 100,
        /// middle Y 150 and end Y 120 give a range of 50, so the levels are 120, 131.8, 139.1, 145,
        /// 150.9, 159.3, 170, 200.9 and 250.9. A negative range makes the levels descend from the
        /// end Y, and a zero range puts every level on it.
        /// </summary>
        private void updateHighLowSeriesValues(double x1, double x2, double x3, double controlPoint1Value, double controlPoint2Value, double controlPoint3Value)
        {
            // Signed start-to-middle move; each band edge is this value times its ratio, added to
            // the end point's Y.
            double zeroTenPercentage = controlPoint2Value - controlPoint1Value;

            // Chooses point order by side. When the end point is at or right of the middle, the
            // first point is at x2 and the second at x3 or the extension. In the else branch the
            // end-side point comes first and x2 second. The Y values of a band are identical at
            // both of its points.
            if (x2 <= x3)
            {
                // With ExtendLines the far point moves from x3 to ten times the X axis maximum,
                // which lies beyond that maximum whenever the maximum is positive.
                line1.Points = new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint[]{new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(x2, controlPoint3Value + zeroTenPercentage * 0.236, controlPoint3Value),
            ExtendLines ? new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(this._axisX.Maximum * 10, controlPoint3Value + zeroTenPercentage * 0.236, controlPoint3Value)
                        : new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(x3, controlPoint3Value + zeroTenPercentage * 0.236, controlPoint3Value)};

                // line2 through line8 repeat the same pattern with the next pair of ratios; only
                // the multipliers change.
                line2.Points = new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint[]{new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(x2, controlPoint3Value + zeroTenPercentage * 0.382, controlPoint3Value + zeroTenPercentage * 0.236),
            ExtendLines ? new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(this._axisX.Maximum * 10, controlPoint3Value + zeroTenPercentage * 0.382, controlPoint3Value + zeroTenPercentage * 0.236)
                        : new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(x3, controlPoint3Value + zeroTenPercentage * 0.382, controlPoint3Value + zeroTenPercentage * 0.236)};

                line3.Points = new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint[]{new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(x2, controlPoint3Value + zeroTenPercentage * 0.5, controlPoint3Value + zeroTenPercentage * 0.382),
            ExtendLines ? new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(this._axisX.Maximum * 10, controlPoint3Value + zeroTenPercentage * 0.5, controlPoint3Value + zeroTenPercentage * 0.382)
                        : new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(x3, controlPoint3Value + zeroTenPercentage * 0.5, controlPoint3Value + zeroTenPercentage * 0.382)};

                line4.Points = new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint[]{new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(x2, controlPoint3Value + zeroTenPercentage * 0.618, controlPoint3Value + zeroTenPercentage * 0.5),
            ExtendLines ? new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(this._axisX.Maximum * 10, controlPoint3Value + zeroTenPercentage * 0.618, controlPoint3Value + zeroTenPercentage * 0.5)
                        : new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(x3, controlPoint3Value + zeroTenPercentage * 0.618, controlPoint3Value + zeroTenPercentage * 0.5)};

                line5.Points = new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint[]{new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(x2, controlPoint3Value + zeroTenPercentage * 0.786, controlPoint3Value + zeroTenPercentage * 0.618),
            ExtendLines ? new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(this._axisX.Maximum * 10, controlPoint3Value + zeroTenPercentage * 0.786, controlPoint3Value + zeroTenPercentage * 0.618)
                        : new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(x3, controlPoint3Value + zeroTenPercentage * 0.786, controlPoint3Value + zeroTenPercentage * 0.618)};

                // line6's top has no multiplier because it is level 1: the end Y plus the whole
                // range, 170 in the example above.
                line6.Points = new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint[]{new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(x2, controlPoint3Value + zeroTenPercentage, controlPoint3Value + zeroTenPercentage * 0.786),
            ExtendLines ? new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(this._axisX.Maximum * 10, controlPoint3Value + zeroTenPercentage, controlPoint3Value + zeroTenPercentage * 0.786)
                        : new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(x3, controlPoint3Value + zeroTenPercentage, controlPoint3Value + zeroTenPercentage * 0.786)};

                // line7 and line8 hold the extension levels beyond 1, at ratios 1.618 and 2.618.
                line7.Points = new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint[]{new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(x2, controlPoint3Value + zeroTenPercentage * 1.618, controlPoint3Value + zeroTenPercentage),
            ExtendLines ? new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(this._axisX.Maximum * 10, controlPoint3Value + zeroTenPercentage * 1.618, controlPoint3Value + zeroTenPercentage)
                        : new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(x3, controlPoint3Value + zeroTenPercentage * 1.618, controlPoint3Value + zeroTenPercentage)};

                line8.Points = new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint[]{new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(x2, controlPoint3Value + zeroTenPercentage * 2.618, controlPoint3Value + zeroTenPercentage * 1.618),
            ExtendLines ? new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(this._axisX.Maximum * 10, controlPoint3Value + zeroTenPercentage * 2.618, controlPoint3Value + zeroTenPercentage * 1.618)
                        : new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(x3, controlPoint3Value + zeroTenPercentage * 2.618, controlPoint3Value + zeroTenPercentage * 1.618)};
            }
            else
            {
                // End point left of the middle: with ExtendLines the band starts at a fixed X of
                // -1000; without it the band starts at x3. Either way it ends at x2.
                line1.Points = new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint[]{ ExtendLines ?
                    new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(-1000, controlPoint3Value + zeroTenPercentage * 0.236, controlPoint3Value) :
                    new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(x3, controlPoint3Value + zeroTenPercentage * 0.236, controlPoint3Value),
                    new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(x2, controlPoint3Value + zeroTenPercentage * 0.236, controlPoint3Value)};

                line2.Points = new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint[]{ ExtendLines ?
                    new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(-1000, controlPoint3Value + zeroTenPercentage * 0.382, controlPoint3Value + zeroTenPercentage * 0.236) :
                    new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(x3, controlPoint3Value + zeroTenPercentage * 0.382, controlPoint3Value + zeroTenPercentage * 0.236),
                    new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(x2, controlPoint3Value + zeroTenPercentage * 0.382, controlPoint3Value + zeroTenPercentage * 0.236)};

                line3.Points = new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint[]{ ExtendLines ?
                    new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(-1000, controlPoint3Value + zeroTenPercentage * 0.5, controlPoint3Value + zeroTenPercentage * 0.382) :
                    new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(x3, controlPoint3Value + zeroTenPercentage * 0.5, controlPoint3Value + zeroTenPercentage * 0.382),
                    new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(x2, controlPoint3Value + zeroTenPercentage * 0.5, controlPoint3Value + zeroTenPercentage * 0.382)};

                line4.Points = new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint[]{ ExtendLines ?
                    new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(-1000, controlPoint3Value + zeroTenPercentage * 0.618, controlPoint3Value + zeroTenPercentage * 0.5) :
                    new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(x3, controlPoint3Value + zeroTenPercentage * 0.618, controlPoint3Value + zeroTenPercentage * 0.5),
                    new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(x2, controlPoint3Value + zeroTenPercentage * 0.618, controlPoint3Value + zeroTenPercentage * 0.5)};

                line5.Points = new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint[]{ ExtendLines ?
                    new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(-1000, controlPoint3Value + zeroTenPercentage * 0.786, controlPoint3Value + zeroTenPercentage * 0.618) :
                    new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(x3, controlPoint3Value + zeroTenPercentage * 0.786, controlPoint3Value + zeroTenPercentage * 0.618),
                    new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(x2, controlPoint3Value + zeroTenPercentage * 0.786, controlPoint3Value + zeroTenPercentage * 0.618)};

                line6.Points = new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint[]{ ExtendLines ?
                    new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(-1000, controlPoint3Value + zeroTenPercentage, controlPoint3Value + zeroTenPercentage * 0.786) :
                    new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(x3, controlPoint3Value + zeroTenPercentage, controlPoint3Value + zeroTenPercentage * 0.786),
                    new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(x2, controlPoint3Value + zeroTenPercentage, controlPoint3Value + zeroTenPercentage * 0.786)};

                line7.Points = new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint[]{ ExtendLines ?
                    new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(-1000, controlPoint3Value + zeroTenPercentage * 1.618, controlPoint3Value + zeroTenPercentage) :
                    new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(x3, controlPoint3Value + zeroTenPercentage * 1.618, controlPoint3Value + zeroTenPercentage),
                    new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(x2, controlPoint3Value + zeroTenPercentage * 1.618, controlPoint3Value + zeroTenPercentage)};

                line8.Points = new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint[]{ ExtendLines ?
                    new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(-1000, controlPoint3Value + zeroTenPercentage * 2.618, controlPoint3Value + zeroTenPercentage * 1.618) :
                    new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(x3, controlPoint3Value + zeroTenPercentage * 2.618, controlPoint3Value + zeroTenPercentage * 1.618),
                    new ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesPoint(x2, controlPoint3Value + zeroTenPercentage * 2.618, controlPoint3Value + zeroTenPercentage * 1.618)};
            }

        }
        /// <summary>
        /// Writes the trend line and bands using Y values taken from dataArray instead of the
        /// control points. A control point's Y is replaced only when its X lies within 0 to Length
        /// - 1. Points outside that range, or all three when dataArray is null, keep their own Y.
        /// The ControlPoint objects are not modified; only the drawn values change.
        /// </summary>
        internal void updatePointLineSeriesValues(double[] dataArray)
        {
            ControlPoint controlPointStart = this.ControlPoints[0];
            ControlPoint controlPointMiddle = this.ControlPoints[1];
            ControlPoint controlPointEnd = this.ControlPoints[2];
            // Defaults are the control points' own Ys, used whenever the lookups below do not
            // apply.
            double startY = controlPointStart.Y;
            double middleY = controlPointMiddle.Y;
            double endY = controlPointEnd.Y;

            if (dataArray != null)
            {
                // The range test uses the unrounded X, so X -0.4 keeps its own Y even though it
                // would round to 0. With 10 values, X 3.6 reads index 4 and X 9.4 keeps its own Y.
                // Math.Round sends a midpoint to the even integer, so X 2.5 reads index 2.
                if (controlPointStart.X >= 0 && controlPointStart.X <= dataArray.Length - 1)
                    startY = dataArray[(int)System.Math.Round(controlPointStart.X)];

                if (controlPointMiddle.X >= 0 && controlPointMiddle.X <= dataArray.Length - 1)
                    middleY = dataArray[(int)System.Math.Round(controlPointMiddle.X)];


                if (controlPointEnd.X >= 0 && controlPointEnd.X <= dataArray.Length - 1)
                    endY = dataArray[(int)System.Math.Round(controlPointEnd.X)];
            }

            // The trend line is drawn through the looked-up values, so it and the bands below
            // agree.
            middleSeries.Points = new ElvaRo.WPF.Charting.SeriesPoint[]{new ElvaRo.WPF.Charting.SeriesPoint(controlPointStart.X,startY),
              new ElvaRo.WPF.Charting.SeriesPoint(controlPointMiddle.X, middleY),new ElvaRo.WPF.Charting.SeriesPoint(controlPointEnd.X , endY)};

            // The bands use the same looked-up Ys, so the range is the looked-up middle minus the
            // looked-up start, and the levels hang from the looked-up end Y.
            updateHighLowSeriesValues(controlPointStart.X, controlPointMiddle.X, controlPointEnd.X, startY, middleY, endY);

        }

        /// <summary>
        /// Places the nine labels using values already written to middleSeries and the bands; it
        /// computes no level itself, so it has to run after those are updated. While the middle and
        /// end points share an X or a Y, it changes nothing, and markers that were never shown stay
        /// hidden.
        /// </summary>
        internal void updateFibonacciValues()
        {
            // PointCount > 0 is the only size check. Reading indexes 1 and 2 depends on every
            // write to middleSeries.Points in this class supplying three points.
            if (middleSeries.PointCount > 0 && middleSeries.Points[1].X != middleSeries.Points[2].X &&
                middleSeries.Points[1].Y != middleSeries.Points[2].Y)
            {
                // All labels share the middle point's X. That is the band end
                // updateHighLowSeriesValues never moves for ExtendLines, since the extension only
                // replaces the x3 side.
                marker1.XValue = marker2.XValue = marker3.XValue = marker4.XValue = marker5.XValue = marker6.XValue = marker7.XValue = marker8.XValue = marker9.XValue = middleSeries.Points[1].X;


                // Level 0 is the end point's Y, equal to line1's low value. Levels 0.236 to 1.618
                // are the low values of line2 to line8, and level 2.618 is line8's high value.
                // Index 0 is just one of the two band points; both carry equal Y values.
                marker1.YValue = middleSeries.Points[2].Y;
                marker2.YValue = line2.Points[0].YLow;
                marker3.YValue = line3.Points[0].YLow;

                marker4.YValue = line4.Points[0].YLow;

                marker5.YValue = line5.Points[0].YLow;
                marker6.YValue = line6.Points[0].YLow;
                marker7.YValue = line7.Points[0].YLow;
                marker8.YValue = line8.Points[0].YLow;
                marker9.YValue = line8.Points[0].YHigh;


                // Price texts are written only while ShowPrices is on; otherwise the texts left by
                // createSeries or showPricesChangedCallback stay. The format keeps five decimals,
                // so 131.8 reads 131.80000, and it uses the current culture's decimal separator.
                if (this.ShowPrices)
                {
                    marker1.Label.Text = "Position 0 : " + marker1.YValue.ToString("0.00000") + " Price";
                    marker2.Label.Text = "Position 0.236 : " + marker2.YValue.ToString("0.00000") + " Price";
                    marker3.Label.Text = "Position 0.382 : " + marker3.YValue.ToString("0.00000") + " Price";
                    marker4.Label.Text = "Position 0.5 : " + marker4.YValue.ToString("0.00000") + " Price";
                    marker5.Label.Text = "Position 0.618 : " + marker5.YValue.ToString("0.00000") + " Price";
                    marker6.Label.Text = "Position 0.786 : " + marker6.YValue.ToString("0.00000") + " Price";
                    marker7.Label.Text = "Position 1 : " + marker7.YValue.ToString("0.00000") + " Price";
                    marker8.Label.Text = "Position 1.618 : " + marker8.YValue.ToString("0.00000") + " Price";
                    marker9.Label.Text = "Position 2.618 : " + marker9.YValue.ToString("0.00000") + " Price";


                }

                // Markers are created hidden. The first call that passes the guard reveals all
                // nine; later calls skip this. Testing marker1 alone is enough because this class
                // switches all nine together.
                if (!marker1.Visible)
                {
                    this.marker1.Visible = this.marker2.Visible = this.marker3.Visible = this.marker4.Visible = this.marker5.Visible = this.marker6.Visible = this.marker7.Visible =
                        this.marker8.Visible = this.marker9.Visible = true;
                }

            }
        }

        /// <summary>
        /// Resets each band's Fill and ReverseFill to the fixed colors createSeries used. Only
        /// colors change; the fill style, which follows FillEnabled, is left as is.
        /// </summary>
        internal void updateColors()
        {
            this.line1.Fill.Color = System.Windows.Media.Color.FromArgb(40, 250, 50, 10);
            this.line1.ReverseFill.Color = System.Windows.Media.Color.FromArgb(40, 250, 50, 10);
            this.line2.Fill.Color = System.Windows.Media.Color.FromArgb(40, 250, 200, 50);
            this.line2.ReverseFill.Color = System.Windows.Media.Color.FromArgb(40, 250, 200, 50);
            this.line3.Fill.Color = System.Windows.Media.Color.FromArgb(40, 100, 250, 50);
            this.line3.ReverseFill.Color = System.Windows.Media.Color.FromArgb(40, 100, 250, 50);
            this.line4.Fill.Color = System.Windows.Media.Color.FromArgb(40, 50, 250, 250);
            this.line4.ReverseFill.Color = System.Windows.Media.Color.FromArgb(40, 50, 250, 250);
            this.line5.Fill.Color = System.Windows.Media.Color.FromArgb(40, 50, 100, 250);
            this.line5.ReverseFill.Color = System.Windows.Media.Color.FromArgb(40, 50, 100, 250);
            this.line6.Fill.Color = System.Windows.Media.Color.FromArgb(40, 50, 10, 100);
            this.line6.ReverseFill.Color = System.Windows.Media.Color.FromArgb(40, 50, 10, 100);
            this.line7.Fill.Color = System.Windows.Media.Color.FromArgb(40, 150, 10, 150);
            this.line7.ReverseFill.Color = System.Windows.Media.Color.FromArgb(40, 150, 10, 150);
            this.line8.Fill.Color = System.Windows.Media.Color.FromArgb(40, 250, 50, 10);
            this.line8.ReverseFill.Color = System.Windows.Media.Color.FromArgb(40, 250, 50, 10);


        }

        #region Properties

        #region ExtendLines

        /// <summary>
        /// When enabled, extends the Fibonacci levels to the edge of the chart.
        /// </summary>
        [System.ComponentModel.Description("When enabled, extends the Fibonacci levels to the edge of the chart.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool ExtendLines
        {
            get
            {
                return (bool)GetValue(ExtendLinesProperty);
            }
            set
            {
                this.SetValue(ExtendLinesProperty, value);
            }
        }

        /// <summary>
        /// Registered with default false. Changes go to extendLinesChangedCallback, which
        /// recomputes the band points.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ExtendLinesProperty =
       System.Windows.DependencyProperty.Register(Strings.ExtendLinesPropertyName, typeof(bool), typeof(FibonacciExtension),
       new System.Windows.PropertyMetadata(false, extendLinesChangedCallback));

        /// <summary>
        /// Returns early before createSeries has run and after ResetDrawingTool has nulled the
        /// series. ExtendLines already holds the new value when this runs, and
        /// updateHighLowSeriesValues reads it. The bands are rebuilt from the control points' own Y
        /// values, not values looked up in a data array. SetDisplayPoints follows: outside the
        /// two-point phase, with Magnetic off and start and middle at different spots, it rewrites
        /// the bands once more.
        /// </summary>
        private static void extendLinesChangedCallback(System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            FibonacciExtension onjectAsFixedTool = (FibonacciExtension)d;
            //Will not do anything until the tool is added to the chart and series are created.
            if (onjectAsFixedTool.middleSeries == null || onjectAsFixedTool.line1 == null || onjectAsFixedTool.line3 == null || onjectAsFixedTool.line4 == null || onjectAsFixedTool.line5 == null)
                return;


            onjectAsFixedTool.PerformToolAction(delegate
            {
                onjectAsFixedTool.updateHighLowSeriesValues(onjectAsFixedTool.ControlPoints[0].X, onjectAsFixedTool.ControlPoints[1].X, onjectAsFixedTool.ControlPoints[2].X,
                    onjectAsFixedTool.ControlPoints[0].Y, onjectAsFixedTool.ControlPoints[1].Y, onjectAsFixedTool.ControlPoints[2].Y);
                onjectAsFixedTool.SetDisplayPoints();
            });
        }
        #endregion ExtendLines

        #region ShowPrices
        //Show price in event marker.
        [System.ComponentModel.Description("When enabled, the labels show also the price values.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool ShowPrices
        {
            get
            {
                return (bool)GetValue(ShowPricesProperty);
            }
            set
            {
                this.SetValue(ShowPricesProperty, value);
            }
        }

        /// <summary>
        /// Registered with default true, matching its DefaultValue attribute.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ShowPricesProperty =
     System.Windows.DependencyProperty.Register(Strings.ShowPricesPropertyName, typeof(bool), typeof(FibonacciExtension),
     new System.Windows.PropertyMetadata(true, showPricesChangedCallback));


        /// <summary>
        /// Has the same early return as the other callbacks before the series exist. It then
        /// adjusts label texts inside PerformToolAction.
        /// </summary>
        private static void showPricesChangedCallback(System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            FibonacciExtension onjectAsFixedTool = (FibonacciExtension)d;
            //Will not do anything until the tool is added to the chart and series are created.
            if (onjectAsFixedTool.middleSeries == null || onjectAsFixedTool.line1 == null || onjectAsFixedTool.line3 == null || onjectAsFixedTool.line4 == null || onjectAsFixedTool.line5 == null)
                return;

            onjectAsFixedTool.PerformToolAction(delegate
           {
               // Turning prices off sets every label to its static text at once. Turning them on
               // writes nothing here; the price texts appear on the next run of
               // updateFibonacciValues.
               if (!(bool)e.NewValue)
               {
                   onjectAsFixedTool.marker1.Label.Text = Strings.EventMarker1Text;
                   onjectAsFixedTool.marker2.Label.Text = Strings.EventMarker2Text;
                   onjectAsFixedTool.marker3.Label.Text = Strings.EventMarker3Text;
                   onjectAsFixedTool.marker4.Label.Text = Strings.EventMarker4Text;
                   onjectAsFixedTool.marker5.Label.Text = Strings.EventMarker5Text;
                   onjectAsFixedTool.marker6.Label.Text = Strings.EventMarker6Text;
                   onjectAsFixedTool.marker7.Label.Text = Strings.EventMarker7Text;
                   onjectAsFixedTool.marker8.Label.Text = Strings.EventMarker8Text;
                   onjectAsFixedTool.marker9.Label.Text = Strings.EventMarker9Text;
               }

               onjectAsFixedTool.SetDisplayPoints();
           });
        }
        #endregion ShowPrices

        #region LineColor

        /// <summary>
        /// Gets or sets the color of the trend line and the retracements.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the color of the trend line and the retracements.")]
        public System.Windows.Media.Color LineColor
        {
            get
            {
                return (System.Windows.Media.Color)GetValue(LineColorProperty);
            }
            set
            {
                this.SetValue(LineColorProperty, value);
            }
        }

        /// <summary>
        /// The default comes from Definitions.AppearanceSettings.LineSeriesColor, the same value
        /// the constructor assigns.
        /// </summary>
        public static readonly System.Windows.DependencyProperty LineColorProperty =
     System.Windows.DependencyProperty.Register(Strings.LineColorPropertyName, typeof(System.Windows.Media.Color), typeof(FibonacciExtension),
     new System.Windows.PropertyMetadata(Definitions.AppearanceSettings.LineSeriesColor, lineColorChangedCallback));

        /// <summary>
        /// Recolors the trend line and its control points via UpdateLineAndControlPointStyle. It
        /// also recolors line1's low edge and the high edge of all eight bands, which together are
        /// the nine level lines. Label colors are separate, under LabelColor.
        /// </summary>
        private static void lineColorChangedCallback(System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            FibonacciExtension onjectAsFixedTool = (FibonacciExtension)d;
            //Will not do anything until the tool is added to the chart and series are created.
            if (onjectAsFixedTool.middleSeries == null || onjectAsFixedTool.line1 == null || onjectAsFixedTool.line3 == null || onjectAsFixedTool.line4 == null || onjectAsFixedTool.line5 == null)
                return;

            onjectAsFixedTool.PerformToolAction(delegate
            {
                ElvaRo.WPF.Trader.Routines.ChartRoutines.UpdateLineAndControlPointStyle(onjectAsFixedTool.middleSeries, onjectAsFixedTool.LineWidth, (System.Windows.Media.Color)e.NewValue);
                onjectAsFixedTool.line1.LineStyleLow.Color = (System.Windows.Media.Color)e.NewValue;


                // Chained assignment covering line1 through line5, line1's high edge included; the
                // next statement covers line6 to line8.
                onjectAsFixedTool.line2.LineStyleHigh.Color = onjectAsFixedTool.line1.LineStyleHigh.Color = onjectAsFixedTool.line3.LineStyleHigh.Color = onjectAsFixedTool.line4.LineStyleHigh.Color =
                    onjectAsFixedTool.line5.LineStyleHigh.Color = (System.Windows.Media.Color)e.NewValue;

                onjectAsFixedTool.line6.LineStyleHigh.Color = onjectAsFixedTool.line7.LineStyleHigh.Color = onjectAsFixedTool.line8.LineStyleHigh.Color =
                    (System.Windows.Media.Color)e.NewValue;
            });

        }

        #endregion LineColor

        #region LineWidth

        /// <summary>
        /// Gets or sets the line width of the trend line and the retracements.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the line width of the trend line and the retracements.")]
        [System.ComponentModel.DefaultValue(2.0)]
        public double LineWidth
        {
            get
            {
                return (double)GetValue(LineWidthProperty);
            }
            set
            {
                this.SetValue(LineWidthProperty, value);
            }
        }

        /// <summary>
        /// Registered with default 2.0, the width createSeries applies through LineWidth.
        /// </summary>
        public static readonly System.Windows.DependencyProperty LineWidthProperty =
     System.Windows.DependencyProperty.Register(Strings.LineWidthPropertyName, typeof(double), typeof(FibonacciExtension),
     new System.Windows.PropertyMetadata(2.0, lineWidthChangedCallback));

        /// <summary>
        /// Applies the new width to the same set of lines as the color callback: trend line and
        /// control points, line1's low edge, and every band's high edge. The band edge widths are
        /// cast to float.
        /// </summary>
        private static void lineWidthChangedCallback(System.Windows.DependencyObject d,
          System.Windows.DependencyPropertyChangedEventArgs e)
        {
            FibonacciExtension onjectAsFixedTool = (FibonacciExtension)d;
            //Will not do anything until the tool is added to the chart and series are created.
            if (onjectAsFixedTool.middleSeries == null || onjectAsFixedTool.line1 == null || onjectAsFixedTool.line3 == null || onjectAsFixedTool.line4 == null || onjectAsFixedTool.line5 == null)
                return;

            onjectAsFixedTool.PerformToolAction(delegate
            {
                ElvaRo.WPF.Trader.Routines.ChartRoutines.UpdateLineAndControlPointStyle(onjectAsFixedTool.middleSeries, (double)e.NewValue, onjectAsFixedTool.LineColor);

                onjectAsFixedTool.line1.LineStyleLow.Width = (double)e.NewValue;

                onjectAsFixedTool.line2.LineStyleHigh.Width = onjectAsFixedTool.line1.LineStyleHigh.Width = onjectAsFixedTool.line3.LineStyleHigh.Width = onjectAsFixedTool.line4.LineStyleHigh.Width
                    = onjectAsFixedTool.line5.LineStyleHigh.Width = (float)(double)e.NewValue;

                onjectAsFixedTool.line6.LineStyleHigh.Width = onjectAsFixedTool.line7.LineStyleHigh.Width = onjectAsFixedTool.line8.LineStyleHigh.Width
                    = (float)(double)e.NewValue;
            });
        }
        #endregion LineWidth

        #region FillEnabled

        /// <summary>
        /// Show colored fills between the Fibonacci lines. If disabled, only the lines are visible.
        /// </summary>
        [System.ComponentModel.Description("Show colored fills between the Fibonacci lines. If disabled, only the lines are visible.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool FillEnabled
        {
            get
            {
                return (bool)GetValue(FillEnabledProperty);
            }
            set
            {
                this.SetValue(FillEnabledProperty, value);
            }
        }

        /// <summary>
        /// Registered with default true, so bands are filled unless turned off.
        /// </summary>
        public static readonly System.Windows.DependencyProperty FillEnabledProperty =
     System.Windows.DependencyProperty.Register(Strings.FillEnabledPropertyName, typeof(bool), typeof(FibonacciExtension),
     new System.Windows.PropertyMetadata(true, fillEnabledChangedCallback));

        /// <summary>
        /// Switches both Fill and ReverseFill of all eight bands between ColorOnly and None. Band
        /// colors are left untouched, so turning the fill back on shows the same colors.
        /// </summary>
        private static void fillEnabledChangedCallback(System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            FibonacciExtension onjectAsFixedTool = (FibonacciExtension)d;
            //Will not do anything until the tool is added to the chart and series are created.
            if (onjectAsFixedTool.middleSeries == null || onjectAsFixedTool.line1 == null || onjectAsFixedTool.line3 == null || onjectAsFixedTool.line4 == null || onjectAsFixedTool.line5 == null)
                return;

            onjectAsFixedTool.PerformToolAction(delegate
            {
                if (!(bool)e.NewValue)
                {
                    onjectAsFixedTool.line1.Fill.Style = onjectAsFixedTool.line1.ReverseFill.Style = ElvaRo.WPF.Charting.RectFillStyle.None;
                    onjectAsFixedTool.line2.Fill.Style = onjectAsFixedTool.line2.ReverseFill.Style = ElvaRo.WPF.Charting.RectFillStyle.None;
                    onjectAsFixedTool.line3.Fill.Style = onjectAsFixedTool.line3.ReverseFill.Style = ElvaRo.WPF.Charting.RectFillStyle.None;
                    onjectAsFixedTool.line4.Fill.Style = onjectAsFixedTool.line4.ReverseFill.Style = ElvaRo.WPF.Charting.RectFillStyle.None;
                    onjectAsFixedTool.line5.Fill.Style = onjectAsFixedTool.line5.ReverseFill.Style = ElvaRo.WPF.Charting.RectFillStyle.None;
                    onjectAsFixedTool.line6.Fill.Style = onjectAsFixedTool.line6.ReverseFill.Style = ElvaRo.WPF.Charting.RectFillStyle.None;
                    onjectAsFixedTool.line7.Fill.Style = onjectAsFixedTool.line7.ReverseFill.Style = ElvaRo.WPF.Charting.RectFillStyle.None;
                    onjectAsFixedTool.line8.Fill.Style = onjectAsFixedTool.line8.ReverseFill.Style = ElvaRo.WPF.Charting.RectFillStyle.None;
                }
                else
                {
                    onjectAsFixedTool.line1.Fill.Style = onjectAsFixedTool.line1.ReverseFill.Style = ElvaRo.WPF.Charting.RectFillStyle.ColorOnly;
                    onjectAsFixedTool.line2.Fill.Style = onjectAsFixedTool.line2.ReverseFill.Style = ElvaRo.WPF.Charting.RectFillStyle.ColorOnly;
                    onjectAsFixedTool.line3.Fill.Style = onjectAsFixedTool.line3.ReverseFill.Style = ElvaRo.WPF.Charting.RectFillStyle.ColorOnly;
                    onjectAsFixedTool.line4.Fill.Style = onjectAsFixedTool.line4.ReverseFill.Style = ElvaRo.WPF.Charting.RectFillStyle.ColorOnly;
                    onjectAsFixedTool.line5.Fill.Style = onjectAsFixedTool.line5.ReverseFill.Style = ElvaRo.WPF.Charting.RectFillStyle.ColorOnly;
                    onjectAsFixedTool.line6.Fill.Style = onjectAsFixedTool.line6.ReverseFill.Style = ElvaRo.WPF.Charting.RectFillStyle.ColorOnly;
                    onjectAsFixedTool.line7.Fill.Style = onjectAsFixedTool.line7.ReverseFill.Style = ElvaRo.WPF.Charting.RectFillStyle.ColorOnly;
                    onjectAsFixedTool.line8.Fill.Style = onjectAsFixedTool.line8.ReverseFill.Style = ElvaRo.WPF.Charting.RectFillStyle.ColorOnly;
                }
            });
        }

        #endregion FillEnabled

        #region LabelColor

        /// <summary>
        /// Gets or sets the color of the labels.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the color of the labels.")]
        public System.Windows.Media.Color LabelColor
        {
            get
            {
                return (System.Windows.Media.Color)GetValue(LabelColorProperty);
            }
            set
            {
                this.SetValue(LabelColorProperty, value);
            }
        }

        /// <summary>
        /// The default comes from Definitions.AppearanceSettings.AxisLabelsColor, as in the
        /// constructor.
        /// </summary>
        public static readonly System.Windows.DependencyProperty LabelColorProperty =
            System.Windows.DependencyProperty.Register(Strings.LabelColorPropertyName, typeof(System.Windows.Media.Color), typeof(FibonacciExtension),
        new System.Windows.PropertyMetadata(Definitions.AppearanceSettings.AxisLabelsColor, labelColorChangedCallback));

        /// <summary>
        /// Recolors all nine labels in two chained assignments; line colors are handled by
        /// LineColor.
        /// </summary>
        private static void labelColorChangedCallback(System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            FibonacciExtension onjectAsFixedTool = (FibonacciExtension)d;
            //Will not do anything until the tool is added to the chart and series are created.
            if (onjectAsFixedTool.middleSeries == null || onjectAsFixedTool.line1 == null || onjectAsFixedTool.line3 == null || onjectAsFixedTool.line4 == null || onjectAsFixedTool.line5 == null)
                return;

            onjectAsFixedTool.PerformToolAction(delegate
            {
                onjectAsFixedTool.marker2.Label.Color = onjectAsFixedTool.marker3.Label.Color = onjectAsFixedTool.marker4.Label.Color = onjectAsFixedTool.marker5.Label.Color =
                    onjectAsFixedTool.marker6.Label.Color = onjectAsFixedTool.marker1.Label.Color = (System.Windows.Media.Color)e.NewValue;

                onjectAsFixedTool.marker7.Label.Color = onjectAsFixedTool.marker8.Label.Color = onjectAsFixedTool.marker9.Label.Color = (System.Windows.Media.Color)e.NewValue;
            });

        }

        #endregion LabelColor

        #region LabelDistance

        /// <summary>
        /// Gets or sets the label distance to the Fibonacci lines in pixels.
        /// </summary>
        [System.ComponentModel.Description("Label distance to the Fibonacci lines in pixels.")]
        [System.ComponentModel.DefaultValue(10)]
        public int LabelDistance
        {
            get
            {
                return (int)GetValue(LabelDistanceProperty);
            }
            set
            {
                this.SetValue(LabelDistanceProperty, value);
            }
        }

        /// <summary>
        /// Registered with default 10, which createFibonacciMarker negates into each marker's
        /// vertical offset.
        /// </summary>
        public static readonly System.Windows.DependencyProperty LabelDistanceProperty =
            System.Windows.DependencyProperty.Register(Strings.LabelDistancePropertyName, typeof(int), typeof(FibonacciExtension),
        new System.Windows.PropertyMetadata(10, labelDistanceChangedCallback));

        /// <summary>
        /// Applies the negated distance as every label's vertical offset, the same rule
        /// createFibonacciMarker uses, so a LabelDistance of 10 gives Offset.Y of -10. It then
        /// calls SetDisplayPoints.
        /// </summary>
        private static void labelDistanceChangedCallback(System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            FibonacciExtension onjectAsFixedTool = (FibonacciExtension)d;
            //Will not do anything until the tool is added to the chart and series are created.
            if (onjectAsFixedTool.middleSeries == null || onjectAsFixedTool.line1 == null || onjectAsFixedTool.line3 == null || onjectAsFixedTool.line4 == null || onjectAsFixedTool.line5 == null)
                return;

            onjectAsFixedTool.PerformToolAction(delegate
            {
                onjectAsFixedTool.marker2.Offset.Y = onjectAsFixedTool.marker3.Offset.Y = onjectAsFixedTool.marker4.Offset.Y = onjectAsFixedTool.marker5.Offset.Y
                    = onjectAsFixedTool.marker6.Offset.Y = onjectAsFixedTool.marker1.Offset.Y = -(int)e.NewValue;

                onjectAsFixedTool.marker7.Offset.Y = onjectAsFixedTool.marker8.Offset.Y = onjectAsFixedTool.marker9.Offset.Y = -(int)e.NewValue;

                onjectAsFixedTool.SetDisplayPoints();
            });
        }

        #endregion LabelDistance

        #region Magnetic
        //Sets drawingtool to track to the closest data value (from OHLC data).

        /// <summary>
        /// Fibonacci Retracement is attached to the nearest OHLC-data value in vertical direction.
        /// </summary>
        [System.ComponentModel.Description("Fibonacci Retracement is attached to the nearest OHLC-data value in vertical direction.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool Magnetic
        {
            get
            {
                return (bool)GetValue(MagneticProperty);
            }
            set
            {
                this.SetValue(MagneticProperty, value);
            }
        }

        /// <summary>
        /// Registered with default false; when true, updateControlPointsAndSeries stops writing the
        /// trend line and bands itself.
        /// </summary>
        public static readonly System.Windows.DependencyProperty MagneticProperty =
     System.Windows.DependencyProperty.Register(Strings.MagneticPropertyName, typeof(bool), typeof(FibonacciExtension),
     new System.Windows.PropertyMetadata(false, magneticChangedCallback));

        /// <summary>
        /// Only reruns SetDisplayPoints, since updateControlPointsAndSeries reads Magnetic directly
        /// on each run.
        /// </summary>
        private static void magneticChangedCallback(System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            FibonacciExtension onjectAsFixedTool = (FibonacciExtension)d;
            //Will not do anything until the tool is added to the chart and series are created.
            if (onjectAsFixedTool.middleSeries == null || onjectAsFixedTool.line1 == null || onjectAsFixedTool.line3 == null || onjectAsFixedTool.line4 == null || onjectAsFixedTool.line5 == null)
                return;


            onjectAsFixedTool.PerformToolAction(onjectAsFixedTool.SetDisplayPoints);
        }
        #endregion Magnetic

        #region LimitYToStackSegment
        /// <summary>
        /// Fibonacci lines are clipped outside the main segment, and not shown on segment indicators.
        /// </summary>
        [System.ComponentModel.Description("Fibonacci lines are clipped outside the main segment, and not shown on segment indicators.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get
            {
                return (bool)GetValue(LimitYToStackSegmentProperty);
            }
            set
            {
                this.SetValue(LimitYToStackSegmentProperty, value);
            }
        }

        public static readonly System.Windows.DependencyProperty LimitYToStackSegmentProperty =
     System.Windows.DependencyProperty.Register(Strings.LimitYToStackSegmentPropertyName, typeof(bool), typeof(FibonacciExtension),
     new System.Windows.PropertyMetadata(false, limitToStackSegmentChangedCallback));

        /// <summary>
        /// Copies the new value to all ten series: the trend line, the marker host and the eight
        /// bands. This matches what createSeries and createHighLowSeries set at creation.
        /// </summary>
        private static void limitToStackSegmentChangedCallback(System.Windows.DependencyObject d,
           System.Windows.DependencyPropertyChangedEventArgs e)
        {
            FibonacciExtension onjectAsFixedTool = (FibonacciExtension)d;
            //Will not do anything until the tool is added to the chart and series are created.
            if (onjectAsFixedTool.middleSeries == null || onjectAsFixedTool.line1 == null || onjectAsFixedTool.line3 == null || onjectAsFixedTool.line4 == null || onjectAsFixedTool.line5 == null)
                return;


            onjectAsFixedTool.PerformToolAction(delegate
           {
               onjectAsFixedTool.middleSeries.LimitYToStackSegment = onjectAsFixedTool.eventMarkerSeries.LimitYToStackSegment = (bool)e.NewValue;
               onjectAsFixedTool.line1.LimitYToStackSegment = (bool)e.NewValue;
               onjectAsFixedTool.line2.LimitYToStackSegment = (bool)e.NewValue;
               onjectAsFixedTool.line3.LimitYToStackSegment = (bool)e.NewValue;
               onjectAsFixedTool.line4.LimitYToStackSegment = (bool)e.NewValue;
               onjectAsFixedTool.line5.LimitYToStackSegment = (bool)e.NewValue;
               onjectAsFixedTool.line6.LimitYToStackSegment = (bool)e.NewValue;
               onjectAsFixedTool.line7.LimitYToStackSegment = (bool)e.NewValue;
               onjectAsFixedTool.line8.LimitYToStackSegment = (bool)e.NewValue;

           });
        }


        #endregion

        #endregion Properties

        //Create the event markers for fibonacci levels.
        private ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker createFibonacciMarker(string text)
        {
            // The marker is built on eventMarkerSeries, so that field has to be set before this is
            // called.
            ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker eventMarker = new ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker(this.eventMarkerSeries);
            // Zero width, height and border hide the symbol, so each marker shows only its text.
            eventMarker.Symbol.BorderWidth = eventMarker.Symbol.Width = eventMarker.Symbol.Height = 0;
            eventMarker.Label.Text = text;
            eventMarker.Label.Font.Size = 16;
            eventMarker.Label.Color = this.LabelColor;
            // Anchored at the marker's own XValue and YValue, which updateFibonacciValues sets to
            // the middle X and the level's Y.
            eventMarker.HorizontalPosition = ElvaRo.WPF.Charting.SeriesEventMarkerHorizontalPosition.AtXValue;
            eventMarker.VerticalPosition = ElvaRo.WPF.Charting.SeriesEventMarkerVerticalPosition.AtYValue;
            // A fixed label distance of -15 with right alignment. The vertical offset comes from
            // LabelDistance, negated the same way labelDistanceChangedCallback does it.
            eventMarker.Label.Distance = -15;
            eventMarker.Label.HorizontalAlign = ElvaRo.WPF.Charting.AlignmentHorizontal.Right;
            eventMarker.Offset.Y = -this.LabelDistance;
            eventMarker.AllowUserInteraction = false;
            eventMarker.Label.AllowUserInteraction = false;
            // Hidden until updateFibonacciValues first finds middle and end points that differ in
            // both X and Y.
            eventMarker.Visible = false;
            return eventMarker;
        }

        /// <summary>
        /// The base configuration runs first, before the axes are read from _trader. The X axis is
        /// the trader's main axis, and the Y axis comes from TraderYAxisFromDrawingTool.
        /// createSeries runs last because it builds every series against these two axes.
        /// </summary>
        internal override void ConfigureForTrader(TradingChart chart)
        {
            base.ConfigureForTrader(chart);

            this._axisX = _trader.xAxisMain;
            this._axisY = _trader.TraderYAxisFromDrawingTool(this);
            this.createSeries();
        }

        /// <summary>
        /// Returns middleSeries's marker list, which this class never adds to. The nine level
        /// labels live on eventMarkerSeries and are not part of it.
        /// </summary>
        internal override System.Collections.Generic.List<ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker> GenerateMarkers()
        {
            return this.middleSeries.SeriesEventMarkers;
        }

        /// <summary>
        /// Tears everything down so that nothing is read after it is gone. The markers are removed
        /// first, then the trend line, then the eight bands, then eventMarkerSeries, and finally
        /// the base reset runs. Every step is null-checked and nulls its field, so on a repeated
        /// call these steps skip. The nulled fields also make the property callbacks, which test
        /// middleSeries and several bands, return early from then on.
        /// </summary>
        internal override void ResetDrawingTool()
        {
            // Marker removal goes through eventMarkerSeries, so it has to happen before that field
            // is nulled at the end of this method.
            if (this.marker1 != null)
            {
                this.eventMarkerSeries.SeriesEventMarkers.Remove(this.marker1);
                this.marker1.Dispose();
                this.marker1 = null;
            }

            if (this.marker2 != null)
            {
                this.eventMarkerSeries.SeriesEventMarkers.Remove(this.marker2);
                this.marker2.Dispose();
                this.marker2 = null;

            }

            if (this.marker3 != null)
            {
                this.eventMarkerSeries.SeriesEventMarkers.Remove(this.marker3);
                this.marker3.Dispose();
                this.marker3 = null;

            }

            if (this.marker4 != null)
            {
                this.eventMarkerSeries.SeriesEventMarkers.Remove(this.marker4);
                this.marker4.Dispose();
                this.marker4 = null;

            }

            if (this.marker5 != null)
            {
                this.eventMarkerSeries.SeriesEventMarkers.Remove(this.marker5);
                this.marker5.Dispose();
                this.marker5 = null;

            }

            if (this.marker6 != null)
            {
                this.eventMarkerSeries.SeriesEventMarkers.Remove(this.marker6);
                this.marker6.Dispose();
                this.marker6 = null;

            }

            if (this.marker7 != null)
            {
                this.eventMarkerSeries.SeriesEventMarkers.Remove(this.marker7);
                this.marker7.Dispose();
                this.marker7 = null;
            }

            if (this.marker8 != null)
            {
                this.eventMarkerSeries.SeriesEventMarkers.Remove(this.marker8);
                this.marker8.Dispose();
                this.marker8 = null;
            }

            if (this.marker9 != null)
            {
                this.eventMarkerSeries.SeriesEventMarkers.Remove(this.marker9);
                this.marker9.Dispose();
                this.marker9 = null;
            }



            // Empties middleSeries's own marker list, the one GenerateMarkers returns, before the
            // series leaves the chart and is disposed.
            if (this.middleSeries != null)
            {
                this.middleSeries.SeriesEventMarkers.Clear();
                this._chart.FreeformPointLineSeries.Remove(this.middleSeries);
                this.middleSeries.Dispose();
                this.middleSeries = null;
            }

            if (this.line1 != null)
            {
                this._chart.HighLowSeries.Remove(this.line1);
                this.line1.Dispose();
                this.line1 = null;
            }

            if (this.line2 != null)
            {
                this._chart.HighLowSeries.Remove(this.line2);
                this.line2.Dispose();
                this.line2 = null;
            }

            if (this.line3 != null)
            {
                this._chart.HighLowSeries.Remove(this.line3);
                this.line3.Dispose();
                this.line3 = null;
            }

            if (this.line4 != null)
            {
                this._chart.HighLowSeries.Remove(this.line4);
                this.line4.Dispose();
                this.line4 = null;
            }

            if (this.line5 != null)
            {
                this._chart.HighLowSeries.Remove(this.line5);
                this.line5.Dispose();
                this.line5 = null;
            }

            if (this.line6 != null)
            {
                this._chart.HighLowSeries.Remove(this.line6);
                this.line6.Dispose();
                this.line6 = null;
            }

            if (this.line7 != null)
            {
                this._chart.HighLowSeries.Remove(this.line7);
                this.line7.Dispose();
                this.line7 = null;
            }

            if (this.line8 != null)
            {
                this._chart.HighLowSeries.Remove(this.line8);
                this.line8.Dispose();
                this.line8 = null;
            }

            // The marker host goes last among the series because every marker block above reads
            // it.
            if (this.eventMarkerSeries != null)
            {
                this._chart.StockSeries.Remove(this.eventMarkerSeries);
                this.eventMarkerSeries.Dispose();
                this.eventMarkerSeries = null;
            }

            base.ResetDrawingTool();
        }

        //Updates control point visibility and the trend line according to the drawing state.
        private void updateControlPointsAndSeries()
        {
            // Reads the control points by fixed index: 0 start, 1 middle, 2 end, in the order
            // createSeries added them.
            ControlPoint controlPointStart = this.ControlPoints[0];
            ControlPoint controlPointMiddle = this.ControlPoints[1];
            ControlPoint controlPointEnd = this.ControlPoints[2];

            // Visibility follows the drawing phase. During FIRST_LEFT_MOUSE nothing is shown. In
            // SENT_TWO_POINTS the start point and the trend line show while the middle and end
            // points stay hidden. Any other phase shows all three points and the line. Bands and
            // labels are not switched here.
            if (this._drawinPhase == UserInputState.FIRST_LEFT_MOUSE)
            {
                controlPointStart.Visible = false;
                controlPointMiddle.Visible = false;
                controlPointEnd.Visible = false;
                this.middleSeries.Visible = false;
            }
            else if (this._drawinPhase == UserInputState.SENT_TWO_POINTS)
            {
                controlPointStart.Visible = true;
                controlPointMiddle.Visible = false;
                controlPointEnd.Visible = false;
                this.middleSeries.Visible = true;
            }
            else
            {
                controlPointStart.Visible = true;
                controlPointMiddle.Visible = true;
                controlPointEnd.Visible = true;
                this.middleSeries.Visible = true;
            }

            // Nothing is written or updated while start and middle coincide in both X and Y. A
            // shared Y with a different X still passes; the range is then zero, so every level
            // falls on the end point's Y.
            if (controlPointStart.X != controlPointMiddle.X || controlPointStart.Y != controlPointMiddle.Y)
            {
                // In the two-point phase only the trend line is written. The method returns before
                // the bands and before Update, so the bands keep their previous points.
                if (this._drawinPhase == UserInputState.SENT_TWO_POINTS)
                {
                    middleSeries.Points = new ElvaRo.WPF.Charting.SeriesPoint[]{new ElvaRo.WPF.Charting.SeriesPoint(controlPointStart.X, controlPointStart.Y),
                        new ElvaRo.WPF.Charting.SeriesPoint(controlPointMiddle.X, controlPointMiddle.Y), new ElvaRo.WPF.Charting.SeriesPoint(controlPointEnd.X, controlPointEnd.Y)};
                    return;
                }

                // With Magnetic off, the control points' own Ys drive both the trend line and the
                // bands. With it on, nothing is written here, and only the Update call below runs.
                if (!this.Magnetic)
                {
                    middleSeries.Points = new ElvaRo.WPF.Charting.SeriesPoint[]{new ElvaRo.WPF.Charting.SeriesPoint(controlPointStart.X, controlPointStart.Y),
                        new ElvaRo.WPF.Charting.SeriesPoint(controlPointMiddle.X, controlPointMiddle.Y), new ElvaRo.WPF.Charting.SeriesPoint(controlPointEnd.X, controlPointEnd.Y)};
                    updateHighLowSeriesValues(controlPointStart.X, controlPointMiddle.X, controlPointEnd.X, controlPointStart.Y, controlPointMiddle.Y, controlPointEnd.Y);
                }

                // Requests a Calculations update with Magnetic either on or off, once start and
                // middle differ and the phase is past two points.
                this.Update(DrawingToolsUpdateFlags.Calculations);
            }
        }
    }
}
