/*
 * Draws a crosshair readout over one trading chart view: a vertical cursor line, a horizontal
 * constant line, a date label, a value label and the view's first legend box, used as a table of
 * per-series values. The constructor builds and registers these parts once, with the labels and
 * lines hidden. Each call to AdjustCursorToPoint writes every tracked series' value at the
 * pointer's X into that series' legend title. It then picks, across point-line, high-low,
 * line-collection and stock series, the candidate data point nearest the pointer in screen pixels.
 * That winner places the lines and labels and sets their colour; if there is none, Hide clears
 * everything, and visual changes are batched between BeginUpdate and EndUpdate on the owning
 * chart.
 */
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Trader.DrawingTools;
using ElvaRo.WinForms.Trader.Routines;
using ElvaRo.WinForms.Trader.SpecialCharts;
using ElvaRo.WinForms.Trader.TechnicalIndicators;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ElvaRo.WinForms.Trader.TradingDataCursors
{
    /// <summary>
    /// ValueLabel for the trading chart: a vertical cursor line, a horizontal constant line, a date
    /// label and a value label on the axes, and the view's first legend box reused as a table of
    /// tracked values. It snaps to whichever tracked data point lies nearest the mouse in screen
    /// pixels.
    /// </summary>
    public class DataCursor : VisualObject
    {
        #region fields

        /// <summary>
        /// Supplies PriceAxisType and symbolAutoInitial, which switch the series titles and the
        /// value label to percentage text.
        /// </summary>
        private TradingChart _owner;

        /// <summary>
        /// View that receives every cursor part; its first X and Y axes are the initial axes, and
        /// it also supplies the series list and segment layout.
        /// </summary>
        private ViewXY _view;

        /// <summary>
        /// Chart that owns the view; used to batch updates and to turn the screen cursor position
        /// into client coordinates.
        /// </summary>
        private ElvaRo.WinForms.Charting.LightningChart _chart;

        const int LineWidth = 2;

        /// <summary>
        /// Semi-transparent white used for both cursor lines until ApplyTheme replaces it.
        /// </summary>
        private readonly Color LineColor = Color.FromArgb(200, 255, 255, 255);

        private readonly Color LabelColor = Color.Red;

        private readonly Color TextColor = Color.White;


        /// <summary>
        /// Date label. Each pass pins it to the minimum of the last Y axis at the winner's X value.
        /// </summary>
        internal AnnotationXY _xLabel;

        /// <summary>
        /// Value label. It sits at the winner's Y value on that series' own Y axis, on the left or
        /// right edge of the X axis.
        /// </summary>
        internal AnnotationXY _yLabel;

        /// <summary>
        /// Vertical line placed at the winner's X value.
        /// </summary>
        internal LineSeriesCursor _xLine;

        /// <summary>
        /// Horizontal line placed at the winner's Y value.
        /// </summary>
        internal ConstantLine _yLine;

        /// <summary>
        /// Copied into _xLine.Style by the constructor.
        /// </summary>
        private CursorStyle _cursorStyle;

        /// <summary>
        /// Turns the winner's data index into a time range for the date label; a false return makes
        /// the label read "Time not available".
        /// </summary>
        private DateTimeByIndexGetter _getDateTimeByIndex;

        /// <summary>
        /// Returns the X values of the OHLC bars. These are searched when a stock series' own hit
        /// test finds no bar under the pointer; the returned index is used directly into that
        /// series' DataPoints.
        /// </summary>
        private OhlcXValuesGetter _getOhlcXValues;

        /// <summary>
        /// Winner of the previous pass, kept so point markers can be cleared when a different
        /// series wins.
        /// </summary>
        private SeriesBaseXY _nearestSeries;
        /// <summary>
        /// The view's first legend box restyled as a horizontal table. Its rows are the series
        /// whose ShowInLegendBox is set, and each row's Title.Text carries the value.
        /// </summary>
        internal LegendBoxXY _resultTable;

        /// <summary>
        /// Read only by SetPositionFromPoint; AdjustCursorToPoint itself does not check it.
        /// </summary>
        internal bool _enabled = true;

        /// <summary>
        /// When false, ordinary stock series neither join the table nor compete for the nearest
        /// point; secondary-symbol stock series are unaffected.
        /// </summary>
        internal bool _trackOhlc = true;

        internal PriceChartOhlcField _ohlcField = PriceChartOhlcField.Close;

        /// <summary>
        /// Which OHLC value of a stock bar is read by both the hit-test path and the nearest-X
        /// fallback.
        /// </summary>
        [Description("OHLC field to observe, Open / High / Low / Close")]
        [DefaultValue(PriceChartOhlcField.Close)]
        public PriceChartOhlcField OhlcField
        {
            get
            {
                return _ohlcField;
            }
            set
            {
                _ohlcField = value;

                // _nearestSeries is non-null only after at least one pass found a winner, so
                // changing the field before the cursor was ever shown does not redraw it.
                if (_xLine != null && _yLine != null && _nearestSeries != null)
                {
                    // Cursor.Position is in screen coordinates. PointToClient converts it to the
                    // chart's client area, which is what AdjustCursorToPoint expects.
                    var location = _chart.PointToClient(Cursor.Position);
                    AdjustCursorToPoint(location);
                }
            }
        }

        /// <summary>
        /// Returns whether a time range was found for the index; includeTimeOfDay selects the
        /// taller label and the date-plus-time text.
        /// </summary>
        internal delegate bool DateTimeByIndexGetter(int index, out DateTimeRange timestamp, out bool includeTimeOfDay, SeriesBaseXY series);

        internal delegate double[] OhlcXValuesGetter();

        #endregion

        #region constructor

        /// <summary>
        /// _view and _chart must be set before CreateLabel runs, since it reads the view's axes and
        /// adds the label to the view's annotations.
        /// </summary>
        internal DataCursor(TradingChart owner, ViewXY view, DateTimeByIndexGetter getDateTimeByIndex, OhlcXValuesGetter getOhlcXValues)
        {
            _getDateTimeByIndex = getDateTimeByIndex;
            _getOhlcXValues = getOhlcXValues;
            _view = view;
            _chart = _view.OwnerChart;
            _owner = owner;

            _xLabel = CreateLabel();
            // The horizontal anchor of 0.5 centres the date box on its target X; CreateLabel's
            // relative offset of 10 shifts it away from the target.
            _xLabel.Anchor.SetValues(0.5, 0);
            _xLabel.TextStyle.HorizAlign = AlignmentHorizontal.Center_TextCenter;
            _xLabel.Visible = false;


            // The value label is anchored at its left middle and offset 10 to the right of its
            // target, replacing the offset set by CreateLabel.
            _yLabel = CreateLabel();
            _yLabel.RotateAngle = 0;
            _yLabel.Anchor.SetValues(0, 0.5);
            _yLabel.LocationRelativeOffset.SetValues(10, 0);
            _yLabel.Visible = false;


            // Starts on the first X axis; each pass reassigns the axis to the winner's.
            _xLine = new LineSeriesCursor(_view, _view.XAxes[0]);
            _xLine.LineStyle.Pattern = LinePattern.Solid;
            _xLine.LineStyle.Width = LineWidth;
            _xLine.LineStyle.Color = LineColor;
            _xLine.TrackPoint.Color1 = Color.FromArgb(50, 255, 255, 255);
            _xLine.TrackPoint.Color2 = Color.FromArgb(50, 255, 255, 255);
            _xLine.TrackPoint.Shape = Shape.Triangle;
            // Shrinks the default track-point marker by one unit in each direction.
            _xLine.TrackPoint.Width -= 1;
            _xLine.TrackPoint.Height -= 1;
            _xLine.TrackPoint.BorderWidth = 2;
            _xLine.TrackPoint.BorderColor = Color.FromArgb(150, 255, 255, 255);

            _xLine.ThinHairCross = true;

            // The line is positioned only by code, so user dragging is turned off.
            _xLine.AllowUserInteraction = false;
            _xLine.Style = _cursorStyle;
            _xLine.Visible = false;
            _view.LineSeriesCursors.Add(_xLine);


            // Starts on the first axes pair; each pass reassigns both axes to the winner's.
            _yLine = new ConstantLine(_view, _view.XAxes[0], _view.YAxes[0]);
            _yLine.LineStyle.Color = LineColor;
            _yLine.LineStyle.Pattern = LinePattern.Solid;
            _yLine.LineStyle.Width = LineWidth;
            _yLine.AllowUserInteraction = false;
            // Kept out of the value table, and out of auto-fit so axis fitting is not stretched to
            // include the cursor value.
            _yLine.ShowInLegendBox = false;
            _yLine.IncludeInAutoFit = false;
            _yLine.Visible = false;
            _view.ConstantLines.Add(_yLine);

            //legend box
            _resultTable = view.LegendBoxes[0];
            // Requires the view to have at least one legend box; the readout takes it over rather
            // than creating its own.
            _resultTable.ShowCheckboxes = false;
            _resultTable.Layout = ElvaRo.WinForms.Charting.LegendBoxLayout.Horizontal;
            _resultTable.Categorization = LegendBoxCategorization.None;
            _resultTable.AllowResize = false;
            _resultTable.Highlight = Highlight.None;
            _resultTable.AllowUserInteraction = false;
            // AutoSize lets the table width follow its rows; AdjustCursorToPoint reads that width
            // to decide whether to flip the table to the left of the pointer.
            _resultTable.AutoSize = true;
            _resultTable.HighlightSeriesOnTitle = false;
            _resultTable.ScrollBarVisibility = LegendBoxBase.LegendBoxScrollBarVisibility.Off;
            _resultTable.HighlightSeriesTitleColor = Color.White;
        }

        #endregion

        #region methods

        /// <summary>
        /// Disabling hides the parts at once. Enabling shows nothing until the next position
        /// update.
        /// </summary>
        internal void SetEnabled(bool enabled)
        {
            _enabled = enabled;

            if (!enabled)
                Hide();
        }

        /// <summary>
        /// Solves the series at X and reports the midpoint of the solved Y span as the value, e.g.
        /// YMin 10 and YMax 12 give 11. actualX is the nearest data X, not the probe. On failure
        /// the value is 0, actualX is NaN and the index is -1.
        /// </summary>
        private bool EstimateValueAtXValue(PointLineSeries series, double aX, out double value, out double actualX, out int nearestDataPointIndex)
        {
            value = 0;
            LineSeriesValueSolveResult res = series.SolveYValueAtXValue(aX);
            if (res.SolveStatus == LineSeriesSolveStatus.Success)
            {
                value = (res.YMax + res.YMin) / 2;
                actualX = res.NearestX;
                nearestDataPointIndex = res.NearestDataPointIndex;
                return true;
            }
            nearestDataPointIndex = -1;
            actualX = double.NaN;
            return false;
        }

        /// <summary>
        /// Prefixes the text with the indicator's cursor title and a space when the series belongs
        /// to an Indicator, e.g. title "RSI" and text "55.20" give "RSI 55.20"; other series get
        /// the text unchanged.
        /// </summary>
        private string GetSeriesTagText(SeriesBaseXY series, string text)
        {
            if (series.Tag != null && series.Tag is Indicator)
            {
                return ((Indicator)series.Tag).GetCursorTitle(series) + " " + text;
            }
            return text;
        }

        /// <summary>
        /// Entry point for mouse movement: when the cursor is disabled it hides every part instead
        /// of tracking.
        /// </summary>
        internal void SetPositionFromPoint(Point mousePoint)
        {
            if (!_enabled)
            {
                Hide();
                return;
            }

            AdjustCursorToPoint(mousePoint);
        }

        /// <summary>
        /// Repositions the whole readout for one client-area point. It resets table membership,
        /// chooses a number format from the segment's Y range, scans each series kind for its value
        /// at the pointer's X and keeps the pixel-nearest candidate. The winner then drives the
        /// labels, lines and table. The OhlcField setter and ApplyTheme call it directly, so they
        /// bypass the _enabled check.
        /// </summary>
        internal void AdjustCursorToPoint(Point mousePoint)
        {
            // Batches every change of this pass. The Hide call in the no-winner branch nests its
            // own Begin/End pair inside this one.
            _chart.BeginUpdate();

            // Counts series that received a value this pass; the table is shown only when it is
            // above zero.
            var visibleSeries = 0;

            // Clears table membership on every 2D series so that only the series chosen below
            // appear as rows.
            foreach (var series in _view.GetAll2DSeries())
                series.ShowInLegendBox = false;

            var pt = mousePoint;

            // Returns the series in the segment under the pointer and that segment's index, which
            // is -1 when the pointer is over no segment.
            var visibleSeries2 = ChartRoutines.GetSeriesOfSegmentMouseIsOverOf(_view, pt, out int segmentIndex);
            string format = "";

            var yVisibleMax = 0d;
            var yVisibleMin = 0d;

            // The format follows the visible span of the segment's first Y axis, e.g. a span of
            // 0.05 gives "0.0000" and 50 gives "0.00". A span between 100 and 100000, or no
            // segment, leaves the empty format, which prints like the default ToString.
            if (segmentIndex != -1)
            {
                var yAxis = _view.GetYAxesInSegment(segmentIndex)[0];
                yVisibleMax = yAxis.Maximum;
                yVisibleMin = yAxis.Minimum;
                var yRange = yVisibleMax - yVisibleMin;
                if (yRange > 100000)
                {
                    format = "0";
                }
                else if (yRange < 0.001)
                {
                    format = "0";
                }
                else if (yRange < 0.1)
                {
                    format = "0.0000";
                }
                else if (yRange < 1)
                {
                    format = "0.000";
                }
                else if (yRange <= 100)
                {
                    format = "0.00";
                }
            }
            

            // Decides table rows. Heatmap bands are shown, and MACD bars, constant lines, drawing
            // tools, other bands and intensity grids are skipped. Point-line and high-low rows
            // follow their CursorTrackEnabled, stock rows follow _trackOhlc, and area series get
            // no row.
            foreach (var series in visibleSeries2)
            {
                if (series.Tag is Heatmap && series is Band)
                {
                    series.ShowInLegendBox = true;
                }
                else if (series.Visible && !(series.Tag is IBarSeries_MACD) &&
                    !(series is ConstantLine) &&
                    !(series.Tag is DrawingTool) &&
                    !(series is Band) &&
                    !(series is IntensityGridSeries))
                {
                    if (series is PointLineSeries)
                        series.ShowInLegendBox = (series as PointLineSeries).CursorTrackEnabled;
                    else if (series is StockSeries)
                        series.ShowInLegendBox = _trackOhlc;
                    else if (series is HighLowSeries)
                    {
                        if (series.Tag is SuperTrend || series.Tag is PrimeNumberBands || series.Tag is RainbowOscillator)
                            series.ShowInLegendBox = (series as HighLowSeries).CursorTrackEnabled;
                        else
                        {
                            // Switching tracking off persists on the series, so this pass's
                            // high-low search and every later pass skip it too.
                            series.ShowInLegendBox = false;
                            (series as HighLowSeries).CursorTrackEnabled = false;
                        }
                    }
                    else if (series is AreaSeries)
                    {

                    }
                    else
                        series.ShowInLegendBox = true;
                }
            }


            var aPos = pt;
            float x = aPos.X, y = aPos.Y;

            double x1Value;

            // Converts the pointer's X, rounded to the nearest pixel by adding 0.5 before
            // truncating (120.6 becomes 121), into a first-X-axis value. That value is the common
            // probe for every series below.
            _view.XAxes[0].CoordToValue((int)(x + 0.5f), out x1Value, false, true);

            //find the series that is closer to the cursor
            var closestDataPointIndex = 0;
            // Starts at MaxValue so the first candidate always wins. Point-line and high-low
            // candidates must be strictly nearer, while MACD and stock candidates also win ties,
            // so on equal distance a later loop takes over.
            var shortestDist = double.MaxValue;
            SeriesBaseXY nearestSeries = null;
            double valueX = 0.0;
            double valueY = 0.0;

            // Records whether the tracked bar closed above its open; GetLabelColor uses it to
            // choose the up or down fill colour.
            bool byX = false;

            // Tracked point-line series each add a table row, and the one whose solved point is
            // nearest the pointer on screen becomes the candidate.
            foreach (var series in visibleSeries2.OfType<PointLineSeries>())
            {
                if (series.Visible && series.CursorTrackEnabled)
                {
                    series.ShowInLegendBox = true;
                    visibleSeries++;
                    var ok = false;
                    double y1x = 0;
                    double y1Value = 0;
                    int actualDataIndex = -1;
                    // For ParabolicSAR the readout uses the nearest data point's own X and Y
                    // rather than the solved midpoint, so it lands on an actual dot.
                    if (series.Tag is ParabolicSAR)
                    {
                        LineSeriesValueSolveResult res = series.SolveYValueAtXValue(x1Value);
                        if (res.SolveStatus == LineSeriesSolveStatus.Success)
                        {
                            ok = true;
                            y1x = series.Points[res.NearestDataPointIndex].X;
                            y1Value = series.Points[res.NearestDataPointIndex].Y;
                            actualDataIndex = res.NearestDataPointIndex;
                        }
                    }
                    else
                    {
                        ok = EstimateValueAtXValue(series, x1Value, out y1Value, out y1x, out actualDataIndex);
                    }
                    if (ok)
                    {
                        var yAxis = _view.YAxes[series.AssignYAxisIndex];
                        var xAxis = _view.XAxes[series.AssignXAxisIndex];
                        var y1VisualCoord = yAxis.ValueToCoord(y1Value, true);
                        var x1VisualCoord = xAxis.ValueToCoord(y1x, true);
                        // Straight-line pixel distance between the data point and the pointer,
                        // e.g. a point at (100, 50) and the pointer at (103, 54) are 5 apart.
                        var dist = Math.Sqrt((x1VisualCoord - x) * (x1VisualCoord - x) + (y1VisualCoord - y) * (y1VisualCoord - y));
                        if (dist < shortestDist)
                        {
                            shortestDist = dist;
                            nearestSeries = series;
                            valueX = y1x;
                            valueY = y1Value;
                            closestDataPointIndex = actualDataIndex;
                        }

                        //change result string
                        if (series.Tag is SecondarySymbol)
                        {
                            // In percentage mode a secondary symbol is shown relative to its first
                            // visible close, e.g. a first close of 200 and a value of 210 give
                            // "210.00 5.00%".
                            if (_owner.PriceAxisType == AxisType.Percentage)
                            {
                                var previousTickClosePrice = (series.Tag as SecondarySymbol)._firstVisibleClose;
                                var percentageChange = (y1Value - previousTickClosePrice) / previousTickClosePrice * 100;
                                series.Title.Text = GetSeriesTagText(series, y1Value.ToString("0.00") + " " + percentageChange.ToString("0.00") + "%");
                            }
                            else
                                series.Title.Text = y1Value > 10000 || y1Value < -10000 ? GetSeriesTagText(series, ChartRoutines.ToKMB(y1Value)) : GetSeriesTagText(series, y1Value.ToString(format));
                        }
                        else
                            series.Title.Text = y1Value > 10000 || y1Value < -10000 ? GetSeriesTagText(series, ChartRoutines.ToKMB(y1Value)) : GetSeriesTagText(series, y1Value.ToString(format));

                        // RSI lines are recoloured from the current value on every pass.
                        if (series.Tag is RelativeStrengthIndex)
                        {
                            series.LineStyle.Color = (series.Tag as RelativeStrengthIndex).GetColorBasedOnValue(y1Value);
                        }
                    }
                    else
                    {
                        // With no value at this X, the row keeps only its indicator prefix.
                        series.Title.Text = GetSeriesTagText(series, "");
                    }
                }
            }

            // High-low series compete with whichever edge is nearer the pointer vertically. For
            // example, a high at y 40, a low at y 80 and the pointer at y 55 give distances 15 and
            // 25, so the high is used; equal distances also pick the high.
            foreach (var series in visibleSeries2.OfType<HighLowSeries>())
            {
                if (series.CursorTrackEnabled && !(series.Tag is Pitchfork))
                {
                    visibleSeries++;


                    var valueOnX1 = 0d;
                    var valueOnY1 = 0d;
                    var actualDataIndex = -1;

                    LineSeriesValueSolveResult res = series.SolveYValueAtXValue(x1Value);
                    if (res.SolveStatus == LineSeriesSolveStatus.Success)
                    {
                        valueOnX1 = res.NearestX;
                        actualDataIndex = res.NearestDataPointIndex;

                        var highCoord = _view.YAxes[series.AssignYAxisIndex].ValueToCoord(res.YMax, true);
                        var lowCoord = _view.YAxes[series.AssignYAxisIndex].ValueToCoord(res.YMin, true);

                        var closerToHigh = Math.Abs(highCoord - y) <= Math.Abs(lowCoord - y);
                        var visualCoord = 0.0f;
                        if (closerToHigh)
                        {
                            valueOnY1 = res.YMax;
                            visualCoord = highCoord;
                        }
                        else
                        {
                            valueOnY1 = res.YMin;
                            visualCoord = lowCoord;
                        }

                        var x1VisualCoord = _view.XAxes[series.AssignXAxisIndex].ValueToCoord(valueOnX1, true);
                        var dist = Math.Sqrt((x1VisualCoord - x) * (x1VisualCoord - x) + (visualCoord - y) * (visualCoord - y));
                        if (dist < shortestDist)
                        {
                            shortestDist = dist;
                            nearestSeries = series;
                            valueX = valueOnX1;
                            valueY = valueOnY1;
                            closestDataPointIndex = actualDataIndex;
                        }
                        // PrimeNumberBands rows show two numbers, the chosen edge and then the
                        // low, separated by a slash; abbreviation depends only on the chosen edge.
                        if (series.Tag is PrimeNumberBands)
                        {
                            var reverseValue = res.YMin;

                            if (valueOnY1 > 10000 || valueOnY1 < -10000)
                            {
                                series.Title.Text = GetSeriesTagText(series, ChartRoutines.ToKMB(valueOnY1) + "/" + ChartRoutines.ToKMB(reverseValue));
                            }
                            else
                            {
                                series.Title.Text = GetSeriesTagText(series, valueOnY1.ToString(format) + "/" + reverseValue.ToString(format));
                            }
                        }
                        else
                        {
                            series.Title.Text = valueOnY1 > 10000 || valueOnY1 < -10000 ? GetSeriesTagText(series, ChartRoutines.ToKMB(valueOnY1)) : GetSeriesTagText(series, valueOnY1.ToString(format));
                        }
                    }
                    else
                    {
                        series.Title.Text = GetSeriesTagText(series, "");
                    }
                }
            }

            // Line collections feed MACD-style bars, histogram studies and the volume title;
            // volume and empty or hidden collections are handled in the else branch.
            foreach (var series in visibleSeries2.OfType<LineCollection>())
            {
                if (series.Visible && series.Lines.Length > 0 && !(series.Tag is TechnicalIndicators.Volume))
                {
                    // For MACD-style tags the search runs over the tag's bar data, and the winner
                    // is the individual LineCollection of the nearest bar, which may differ from
                    // the series being iterated.
                    if (series.Tag is IBarSeries_MACD)
                    {
                        int dataIndex = -1;
                        var tag = (IBarSeries_MACD)series.Tag;
                        var fastTracking = tag.IsActive();
                        double valueX1, valueY1;
                        LineCollection nearestLine;

                        if (EstimateLinesValueAtXValue(x1Value, tag.GetVerticalBarsData(), out dataIndex, out valueX1, out valueY1, out nearestLine))
                        {
                            var yAxis = _view.YAxes[series.AssignYAxisIndex];
                            var xAxis = _view.XAxes[series.AssignXAxisIndex];
                            var y1VisualCoord = yAxis.ValueToCoord(valueY1, true);
                            var x1VisualCoord = xAxis.ValueToCoord(valueX1, true);
                            var dist = Math.Sqrt((x1VisualCoord - x) * (x1VisualCoord - x) + (y1VisualCoord - y) * (y1VisualCoord - y));
                            if (dist <= shortestDist)
                            {
                                shortestDist = dist;
                                nearestSeries = nearestLine;
                                valueX = valueX1;
                                valueY = valueY1;
                                closestDataPointIndex = dataIndex;
                            }

                            if (valueY1 > 10000 || valueY1 < -10000)
                            {
                                tag.SetTitle(nearestLine.LineStyle.Color, GetSeriesTagText(nearestLine, ChartRoutines.ToKMB(valueY1)));
                            }
                            else
                            {
                                tag.SetTitle(nearestLine.LineStyle.Color, GetSeriesTagText(nearestLine, valueY1.ToString(format)));
                            }


                            visibleSeries++;
                        }

                        // An active tag stops the whole line-collection loop after this series,
                        // whether or not a bar was found, so later collections get no value this
                        // pass.
                        if (fastTracking)
                        {
                            break;
                        }
                    }
                    else if (series.Tag is TwoHistogramsAndLine
                        || series.Tag is CustomStudy)
                    {
                        // These studies compete on horizontal pixel distance only. Their candidate
                        // index is the line's position in Lines, and the shared best is checked
                        // only when a line improves this series' own minimum.
                        var xIndex = -1;
                        var minimumX = double.MaxValue;
                        for (var i = 0; i < series.Lines.Length; i++)
                        {
                            var xVisualCoord = _view.XAxes[series.AssignXAxisIndex].ValueToCoord(series.Lines[i].BX, true);
                            if (Math.Abs(xVisualCoord - pt.X) < minimumX)
                            {
                                minimumX = Math.Abs(xVisualCoord - pt.X);
                                xIndex = i;

                                if (minimumX < shortestDist)
                                {
                                    shortestDist = minimumX;
                                    nearestSeries = series;
                                    valueX = series.Lines[i].BX;
                                    valueY = series.Lines[i].BY;
                                    closestDataPointIndex = xIndex;
                                }
                            }
                        }

                        if (xIndex >= 0)
                        {
                            series.Title.Text = GetSeriesTagText(series, series.Lines[xIndex].BY.ToString(format));
                            visibleSeries++;
                        }
                    }
                }
                else
                {
                    // Volume keeps its own title and receives the probe X truncated to an integer.
                    if (series.Tag is TechnicalIndicators.Volume)
                    {
                        (series.Tag as TechnicalIndicators.Volume).refreshTitle((int)x1Value);
                    }
                }
            }

            // Secondary symbols only update their titles. Other stock series try a direct bar hit
            // first, then fall back to the nearest bar X.
            foreach (var series in visibleSeries2.OfType<StockSeries>())
            {
                if (series.Visible && series.Tag is SecondarySymbol)
                {
                    double xVal;
                    // The X value is rounded and used directly as an index into DataPoints, so
                    // this path relies on bar X values matching data indices; out-of-range indices
                    // leave the title unchanged.
                    _view.XAxes[0].CoordToValue((int)x, out xVal, true, true);
                    var index = (int)Math.Round(xVal);
                    if (index >= 0 && index < series.DataCount)
                    {
                        if (_owner.PriceAxisType == AxisType.Percentage)
                        {
                            var previousTickClosePrice = (series.Tag as SecondarySymbol)._firstVisibleClose;
                            var percentageChange = (series.DataPoints[(int)Math.Round(xVal)].Close - previousTickClosePrice) / previousTickClosePrice * 100;
                            series.Title.Text = GetSeriesTagText(series, series.DataPoints[(int)Math.Round(xVal)].Close.ToString("0.00") + " " + percentageChange.ToString("0.00") + "%");
                        }
                        else
                            series.Title.Text = GetSeriesTagText(series, series.DataPoints[(int)Math.Round(xVal)].Close.ToString(format));
                    }
                }
                else if (series.Visible && !(series.Tag is DrawingTool) && _trackOhlc)
                {
                    series.ShowInLegendBox = true;

                    visibleSeries++;

                    // A direct hit replaces whatever was nearest without comparing distances and
                    // leaves shortestDist unchanged.
                    if (series.GetItemOnUserInteractiveDeviceLocation(out StockSeriesData tickData))
                    {
                        nearestSeries = series;
                        // The bar's Tag must be a SeriesIndex (BarSeriesData_AddOhlcBars sets it), or the cast throws.
                        closestDataPointIndex = ((ElvaRo.WPF.Charting.Tools.SeriesIndex)tickData.Tag).Index;
                        // The X value comes from the bar's date via the axis, not from a stored X
                        // value.
                        valueX = _view.XAxes[series.AssignXAxisIndex].DateTimeToAxisValue(tickData.Date);
                        valueY = OhlcDataRoutines.GetOhlcValue(ref tickData, OhlcField);
                        byX = tickData.Close > tickData.Open;

                        if (_owner.PriceAxisType == AxisType.Percentage)
                        {
                            // Percentage here is relative to the owner's symbolAutoInitial, e.g.
                            // initial 50 and value 55 give "55.00 10.00%".
                            series.Title.Text = valueY.ToString("0.00") + " " + ((valueY - _owner.symbolAutoInitial) / _owner.symbolAutoInitial * 100).ToString("0.00") + "%";
                        }
                        else
                        {
                            series.Title.Text = valueY.ToString(format);
                        }
                    }
                    else
                    {
                        int xIndex = -1;
                        double[] xValues = _getOhlcXValues();
                        // Returns false only for a null or empty array, so a non-empty array
                        // always yields an index into this series' DataPoints.
                        if (EstimateStockDataAtXValue(x1Value, xValues, out xIndex))
                        {
                            tickData = series.DataPoints[xIndex];

                            var yAxis = _view.YAxes[series.AssignYAxisIndex];
                            var xAxis = _view.XAxes[series.AssignXAxisIndex];
                            var yOhlc = OhlcDataRoutines.GetOhlcValue(ref tickData, OhlcField);
                            var y1VisualCoord = yAxis.ValueToCoord(yOhlc, true);
                            var xValue = xValues[xIndex];
                            var x1VisualCoord = xAxis.ValueToCoord(xValue, true);
                            var dist = Math.Sqrt((x1VisualCoord - x) * (x1VisualCoord - x) + (y1VisualCoord - y) * (y1VisualCoord - y));
                            if (dist <= shortestDist)
                            {
                                shortestDist = dist;
                                nearestSeries = series;
                                valueX = xValue;
                                valueY = yOhlc;
                                closestDataPointIndex = xIndex;
                            }

                            byX = tickData.Close > tickData.Open;

                            if (_owner.PriceAxisType == AxisType.Percentage)
                            {
                                series.Title.Text = yOhlc.ToString("0.00") + " " + ((yOhlc - _owner.symbolAutoInitial) / _owner.symbolAutoInitial * 100).ToString("0.00") + "%";
                            }
                            else
                            {
                                series.Title.Text = yOhlc.ToString(format);
                            }
                        }
                    }
                }
            }

            // All positioning below uses the winner's own axes, so the cursor follows series on
            // secondary axes.
            if (nearestSeries != null)
            {
                //show cursors
                var xAxis = _view.XAxes[nearestSeries.AssignXAxisIndex];
                var yAxis = _view.YAxes[nearestSeries.AssignYAxisIndex];

                //IntensityGridSeries
                foreach (var series in visibleSeries2.OfType<IntensityGridSeries>())
                {
                    var hSeries = series;

                    if (valueX >= hSeries.RangeMinX && valueX <= hSeries.RangeMaxX)
                    {
                        if (valueY >= hSeries.RangeMinY && valueY <= hSeries.RangeMaxY)
                        {
                            double xRel = (valueX - hSeries.RangeMinX) / (hSeries.RangeMaxX - hSeries.RangeMinX);
                            double yRel = (valueY - hSeries.RangeMinY) / (hSeries.RangeMaxY - hSeries.RangeMinY);
                            int columnIndex = (int)Math.Round(xRel * (hSeries.SizeX - 1));
                            int rowIndex = (int)Math.Round(yRel * (hSeries.SizeY - 1));

                            var snLine = visibleSeries2.Find(s => s.Tag == series.Tag && s is Band);

                            if (snLine != null)
                            {
                                (snLine as Band).Title.Text = (hSeries.Tag as Heatmap).Title + ": " + hSeries.GetDataValue(columnIndex, rowIndex).ToString();
                            }
                        }
                    }
                }

                //show x labels
                _xLabel.Visible = true;
                // Pinned to the minimum of the last Y axis so the date sits at the bottom of the
                // lowest axis rather than at the value.
                _xLabel.AssignXAxisIndex = nearestSeries.AssignXAxisIndex;
                _xLabel.AssignYAxisIndex = _view.YAxes.Count - 1;
                _xLabel.TargetAxisValues.SetValues(valueX, _view.YAxes[_view.YAxes.Count - 1].Minimum);
                // The arrow shares the border colour, and the value label copies both below.
                _xLabel.BorderLineStyle.Color = GetLabelColor(nearestSeries, byX, valueY);
                _xLabel.ArrowLineStyle.Color = _xLabel.BorderLineStyle.Color;

                var timestampSuccess = _getDateTimeByIndex(closestDataPointIndex, out DateTimeRange timestamp, out bool includeTimeOfDay, nearestSeries);
                var text = TimeSpan.FromMilliseconds(0).ToString(@"hh\:mm\:ss");//"00:00:00";


                // Taller box when the time of day is shown.
                if (includeTimeOfDay)
                    _xLabel.SizeScreenCoords.Height = 40;
                else
                    _xLabel.SizeScreenCoords.Height = 25;

                // Text forms: one instant gives the date and optionally the time. A same-day range
                // gives the date and both times, or only the date. A multi-day range gives both
                // dates with optional times.
                if (timestampSuccess)
                {
                    if (timestamp.Begin == timestamp.End)
                    {
                        if (includeTimeOfDay)
                            text = timestamp.End.ToShortDateString() + " " + timestamp.End.ToLongTimeString();
                        else
                            text = timestamp.End.ToShortDateString();
                    }
                    else
                    {
                        if (timestamp.Begin.Date == timestamp.End.Date)
                        {
                            if (includeTimeOfDay)
                                text = timestamp.Begin.ToShortDateString() + " " + timestamp.Begin.ToLongTimeString() + " - " + timestamp.End.ToLongTimeString();
                            else
                                text = timestamp.Begin.ToShortDateString();
                        }
                        else
                        {
                            if (includeTimeOfDay)
                                text = timestamp.Begin.ToShortDateString() + " " + timestamp.Begin.ToLongTimeString() + " - " + timestamp.End.ToShortDateString() + " " + timestamp.End.ToLongTimeString();
                            else
                                text = timestamp.Begin.ToShortDateString() + " - " + timestamp.End.ToShortDateString();
                        }
                    }
                }
                else
                {
                    text = "Time not available";
                }

                _xLabel.Text = text;

                var tempView = _view;

                //show y labels
                var xAxis2 = tempView.XAxes.IndexOf(xAxis);
                var yAxis2 = tempView.YAxes.IndexOf(yAxis);

                // The label sits on the X axis's maximum edge when Y axes are placed right then
                // left, otherwise on its minimum edge, so it lines up with the price axis side.
                var xAxisValue = _view.AxisLayout.YAxisAutoPlacement == YAxisAutoPlacement.RightThenLeft ? xAxis.Maximum : xAxis.Minimum;

                _yLabel.Visible = true;
                _yLabel.AssignXAxisIndex = xAxis2;
                _yLabel.AssignYAxisIndex = yAxis2;
                _yLabel.TargetAxisValues.SetValues(xAxisValue, valueY);
                // In percentage mode a winner on the first Y axis is measured from the owner's
                // symbolAutoInitial; on other axes it is measured from the secondary symbol's
                // first visible close.
                if (_owner.PriceAxisType == AxisType.Percentage && nearestSeries.Tag is SecondarySymbol)
                {
                    if (nearestSeries.AssignYAxisIndex == 0)
                    {
                        var percentageChange = (valueY - _owner.symbolAutoInitial) / _owner.symbolAutoInitial * 100;
                        _yLabel.Text = percentageChange.ToString("0.00") + "%";
                    }
                    else
                    {
                        var prevTickClose = (nearestSeries.Tag as SecondarySymbol)._firstVisibleClose;
                        var percentageChange = (valueY - prevTickClose) / prevTickClose * 100;
                        _yLabel.Text = percentageChange.ToString("0.00") + "%";
                    }
                }
                else if (yVisibleMax > 10000 || yVisibleMin < -10000)
                {
                    _yLabel.Text = ChartRoutines.ToKMB(valueY);
                }
                else
                {
                    _yLabel.Text = valueY.ToString(format);
                }
                _yLabel.BorderLineStyle.Color = _xLabel.BorderLineStyle.Color;
                _yLabel.ArrowLineStyle.Color = _xLabel.BorderLineStyle.Color;

                // Keeps the value label drawn above other annotations.
                _yLabel.ChangeOrder(OrderChangeAction.BringToFront);

                //show x and y axis
                _xLine.AssignXAxisIndex = xAxis2;
                _xLine.ValueAtXAxis = valueX;
                _xLine.Visible = true;

                _yLine.AssignXAxisIndex = xAxis2;
                _yLine.AssignYAxisIndex = yAxis2;
                _yLine.Value = valueY;
                _yLine.Visible = true;
                _yLine.ShowInLegendBox = false;

                //show axis value labels
                _resultTable.Visible = visibleSeries > 0;
                _resultTable.Position = LegendBoxPositionXY.RightTop;
                var offsetX = 20;
                var offsetY = 0;

                if (x > _view.GetMarginsRect(true).Right - _resultTable.Width)
                {
                    offsetX = -_resultTable.GetRenderedRect().Width - 20;
                }

                _resultTable.Offset.SetValues(mousePoint.X + offsetX, mousePoint.Y + offsetY);

                // A new winner first clears point markers on every line series, so only the
                // current winner shows its points.
                if (!Equals(_nearestSeries, nearestSeries))
                {
                    ResetNearestSeries();
                }

                // The winner's data points are made visible as a marker, except for IchimokuCloud
                // series.
                if (nearestSeries is PointLineSeriesBase && !(nearestSeries.Tag is IchimokuCloud))
                {
                    ((PointLineSeriesBase)nearestSeries).PointsVisible = true;
                }

                // Remembered so the next pass can detect a change of winner and so the OhlcField
                // setter knows a position exists.
                _nearestSeries = nearestSeries;
            }
            else
            {
                // No candidate at all: every part is hidden and markers are cleared.
                Hide();
            }

            _chart.EndUpdate();
        }

        /// <summary>
        /// Hides point markers on all line series except FibonacciArc and ParabolicSAR, whose
        /// points stay visible.
        /// </summary>
        internal void ResetNearestSeries()
        {
            foreach (var series in _view.GetAllLineSeries())
            {
                if (series.PointsVisible && !(series.Tag is FibonacciArc) && !(series.Tag is ParabolicSAR))
                {
                    series.PointsVisible = false;
                }
            }
        }

        /// <summary>
        /// Linear scan for the X nearest the probe that stops once the distance grows, so xValues
        /// must be ascending. For example, [1,2,3,4] with probe 2.6 gives distances 1.6, 0.6, 0.4
        /// and then 1.4, so the scan stops at index 2. Equal distances keep the first. yValues and
        /// lineCollections must be at least as long as xValues.
        /// </summary>
        private bool EstimateLinesValueAtXValue(double aXValue, LineCollectionData lineCollData, out int nearestDataPointIndex, out double valueX, out double valueY, out LineCollection nearestLine)
        {
            nearestDataPointIndex = -1;
            nearestLine = null;
            valueX = 0;
            valueY = 0;

            if (lineCollData == null || lineCollData.xValues.Length == 0)
                return false;

            var minDif = double.MaxValue;
            double[] xVals = lineCollData.xValues;
            int len = xVals.Length;

            nearestDataPointIndex = -1;
            for (int i = 0; i < len; i++)
            {
                double dif = xVals[i] - aXValue;

                if (dif < 0)
                    dif = -dif;
                if (dif < minDif)
                {
                    minDif = dif;
                    nearestDataPointIndex = i;
                }
                else if (dif > minDif)
                    break;
            }

            if (nearestDataPointIndex >= 0)
            {
                valueX = xVals[nearestDataPointIndex];
                valueY = lineCollData.yValues[nearestDataPointIndex];
                nearestLine = lineCollData.lineCollections[nearestDataPointIndex];
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same ascending early-exit search over the bar X values; a null or empty array returns
        /// false with index -1, and a tie keeps the earlier bar.
        /// </summary>
        private bool EstimateStockDataAtXValue(double aXValue, double[] xVals, out int nearestDataPointIndex)
        {
            nearestDataPointIndex = -1;

            if (xVals == null)
                return false;

            var minDif = double.MaxValue;
            int len = xVals.Length;

            for (int i = 0; i < len; i++)
            {
                double dif = xVals[i] - aXValue;

                if (dif < 0)
                    dif = -dif;
                if (dif < minDif)
                {
                    minDif = dif;
                    nearestDataPointIndex = i;
                }
                else if (dif > minDif)
                    break;
            }

            if (nearestDataPointIndex >= 0)
                return true;

            return false;
        }

        /// <summary>
        /// Hides every cursor part and clears point markers; callers may nest it inside their own
        /// update batch.
        /// </summary>
        internal void Hide()
        {
            _chart.BeginUpdate();
            _xLabel.Visible = false;
            _yLabel.Visible = false;
            _xLine.Visible = false;
            _yLine.Visible = false;
            _resultTable.Visible = false;
            ResetNearestSeries();
            _chart.EndUpdate();
        }

        /// <summary>
        /// Picks the label colour from the winner's style, using the RSI value colour, the line
        /// colour, the high-line colour, the collection colour for the listed tag types or the
        /// up/down fill. Other series default to red. Colours with luminance above 0.6 are blended
        /// toward black and those below 0.2 toward white, so the label stays readable against its
        /// background.
        /// </summary>
        private Color GetLabelColor(SeriesBaseXY nearestSeries, bool byX, double valueY)
        {
            var color = Color.Red;

            if (nearestSeries is PointLineSeries && nearestSeries.Tag is RelativeStrengthIndex)
            {
                color = (nearestSeries.Tag as RelativeStrengthIndex).GetColorBasedOnValue(valueY);
            }
            else if (nearestSeries is PointLineSeries)
            {
                var ps = (PointLineSeries)nearestSeries;
                color = ps.LineStyle.Color;
            }
            else if (nearestSeries is HighLowSeries)
            {
                var ps = (HighLowSeries)nearestSeries;
                color = ps.LineStyleHigh.Color;
            }
            else if (nearestSeries is LineCollection && (nearestSeries.Tag is TechnicalIndicators.Volume || nearestSeries.Tag is MovingAverageConvergenceDivergence || nearestSeries.Tag is TwoHistogramsAndLine || nearestSeries.Tag is PercentagePriceOscillator || nearestSeries.Tag is AwesomeOscillator || nearestSeries.Tag is ElderThermometerCustom || nearestSeries.Tag is RainbowOscillator|| nearestSeries.Tag is CustomStudy))
            {
                color = ((LineCollection)nearestSeries).LineStyle.Color;
            }
            else if (nearestSeries is StockSeries)
            {
                var ssl = (StockSeries)nearestSeries;
                if (byX)
                {
                    color = ssl.FillUp.Color;
                }
                else
                {
                    color = ssl.FillDown.Color;
                }
            }


            //Too bright or too dark color? Adjust luminance
            var lum = ColorRoutines.CalculateLuminance(color);
            var high_threshold = 0.6;
            var low_threshold = 0.2;

            if (lum > high_threshold)
            {
                color = ChartTools.CalcGradient(color, Color.Black, 30);
            }
            else if (lum < low_threshold)
            {
                color = ChartTools.CalcGradient(color, Color.White, 50);
            }

            return color;
        }

        /// <summary>
        /// Builds one label with the shared look, targeted in axis values and placed relative to
        /// that target, and registers it in the view's annotations; callers then set the anchor and
        /// visibility.
        /// </summary>
        private AnnotationXY CreateLabel()
        {
            var label = new AnnotationXY(_view, _view.XAxes[0], _view.YAxes[0]);
            label.Style = AnnotationStyle.RectangleArrow;
            label.Sizing = AnnotationXYSizing.Automatic;
            label.CornerRoundRadius = 4;
            label.Shadow.Visible = false;
            label.BorderLineStyle.Color = LabelColor;
            label.BorderLineStyle.Width = 1.5f;
            label.Fill.GradientFill = GradientFill.Solid;

            //the target is given in axis values (TargetAxisValues), the label placed relative to it
            label.TargetCoordinateSystem = AnnotationTargetCoordinates.AxisValues;
            label.LocationCoordinateSystem = CoordinateSystem.RelativeCoordinatesToTarget;
            label.LocationRelativeOffset.SetValues(0, 10);
            label.ClipInsideGraph = false;
            label.AllowUserInteraction = false;

            label.RenderBehindAxes = false;
            label.AutoSizePadding = 4;

            label.TextStyle.MultiLineTextHorizontalAlign = AlignmentHorizontal.Center_TextCenter;
            label.Fill.Color = Color.FromArgb(210, 0, 0, 50);
            label.ArrowLineStyle.Color = LabelColor;
            // Copies only the name and size of the first X axis's label font; its style is not
            // carried over.
            label.TextStyle.Font = new Font(_view.XAxes[0].LabelsFont.Name, _view.XAxes[0].LabelsFont.Size);
            label.TextStyle.Color = TextColor;
            label.ArrowLineStyle.Width = 6;
            label.ArrowStyleBegin = ArrowStyle.NoArrow;

            _view.Annotations.Add(label);
            return label;
        }

        /// <summary>
        /// Recolours the labels, lines and track-point border, then reruns AdjustCursorToPoint at
        /// the current mouse position so the new colours show at once. The inner pass nests its own
        /// update batch inside this one.
        /// </summary>
        internal void ApplyTheme(Color xLabelsColor, Color labelsFontColor, Color lineColor, Color trackerColor)
        {
            _chart.BeginUpdate();

            _xLabel.Fill.Color = xLabelsColor;
            _yLabel.Fill.Color = xLabelsColor;

            _xLine.LineStyle.Color = lineColor;
            _yLine.LineStyle.Color = lineColor;

            _xLabel.TextStyle.Color = labelsFontColor;
            _yLabel.TextStyle.Color = labelsFontColor;

            _xLine.TrackPoint.BorderColor = trackerColor;

            AdjustCursorToPoint(_chart.PointToClient(Cursor.Position));
            _chart.EndUpdate();
        }

        #endregion
    }
}
