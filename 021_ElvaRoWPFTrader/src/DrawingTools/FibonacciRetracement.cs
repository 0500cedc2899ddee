/*
 * Draws a Fibonacci retracement on a trading chart from two control points: a trend line between
 * them, four horizontal level lines and four translucent fills between the levels, plus four text
 * labels. ConfigureForTrader picks the axes and then builds every series and marker and adds them
 * to the chart. ResetDrawingTool removes and disposes them and sets the fields back to null.
 * Drawing goes through SetDisplayPoints and DrawFibonacciRetracement, which pass the control point
 * coordinates to SetFibonacciLines unless Magnetic is set; SetAutoValues instead takes the Y
 * values from a data array. Dependency property callbacks push new styles onto the existing series
 * and return early while the series fields are null, so values set before creation are read when
 * the series are built.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Trader;
using ElvaRo.WPF.Trader.Routines;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.Trader.DrawingTools
{
    /// <summary>
    /// Fibonacci retracement is one of the most commonly used Fibonacci objects.
    /// </summary>
    public class FibonacciRetracement : DrawingTool
    {
        /// <summary>
        /// Identifies the ExtendLines dependency property.
        /// </summary>
        public static readonly DependencyProperty ExtendLinesProperty = DependencyProperty.Register("ExtendLines", typeof(bool), typeof(FibonacciRetracement), new PropertyMetadata(false, OnExtendLinesChanged));

        /// <summary>
        /// Identifies the LineColor dependency property.
        /// </summary>
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register("LineColor", typeof(Color), typeof(FibonacciRetracement), new PropertyMetadata(Definitions.AppearanceSettings.LineSeriesColor, OnLineColorChanged));

        /// <summary>
        /// Identifies the LineWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register("LineWidth", typeof(double), typeof(FibonacciRetracement), new PropertyMetadata(2.0, OnLineWidthChanged));

        /// <summary>
        /// Identifies the FillEnabled dependency property.
        /// </summary>
        public static readonly DependencyProperty FillEnabledProperty = DependencyProperty.Register("FillEnabled", typeof(bool), typeof(FibonacciRetracement), new PropertyMetadata(false, OnFillEnabledChanged));

        /// <summary>
        /// Identifies the LabelColor dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelColorProperty = DependencyProperty.Register("LabelColor", typeof(Color), typeof(FibonacciRetracement), new PropertyMetadata(Definitions.AppearanceSettings.AxisLabelsColor, OnLabelColorChanged));

        /// <summary>
        /// Identifies the LabelDistance dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelDistanceProperty = DependencyProperty.Register("LabelDistance", typeof(int), typeof(FibonacciRetracement), new PropertyMetadata(10, OnLabelDistanceChanged));

        /// <summary>
        /// Identifies the Magnetic dependency property.
        /// </summary>
        public static readonly DependencyProperty MagneticProperty = DependencyProperty.Register("Magnetic", typeof(bool), typeof(FibonacciRetracement), new PropertyMetadata(false, OnMagneticChanged));

        /// <summary>
        /// Identifies the LimitYToStackSegment dependency property.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(FibonacciRetracement), new PropertyMetadata(false, OnLimitYToStackSegmentChanged));


        /// <summary>
        /// The trend line joins the two control points. SetFibonacciLines always gives it exactly
        /// two points, and UpdateEventMarkerPositions reads Points[0] and Points[1] from it.
        /// </summary>
        private FreeformPointLineSeries _trendLine = null;
        /// <summary>
        /// Level line at the second control point's Y. The matching label is _eventMarker0pc.
        /// </summary>
        private FreeformPointLineSeries _fiboLine1 = null;
        /// <summary>
        /// Level line at y1 + 0.618 * (y2 - y1). This is 38.2% back from y2, so its label is
        /// _eventMarker38pc.
        /// </summary>
        private FreeformPointLineSeries _fiboLine2 = null;
        /// <summary>
        /// Level line halfway between y1 and y2, labelled by _eventMarker50pc.
        /// </summary>
        private FreeformPointLineSeries _fiboLine3 = null;
        /// <summary>
        /// Level line at y1 + 0.382 * (y2 - y1), which is 61.8% back from y2. Its label is
        /// _eventMarker62pc.
        /// </summary>
        private FreeformPointLineSeries _fiboLine4 = null;
        /// <summary>
        /// Fill bands between neighbouring levels, in order from the y2 end to the y1 end. They are
        /// only visible while FillEnabled is true.
        /// </summary>
        private PolygonSeries _polygon1 = null;
        private PolygonSeries _polygon2 = null;
        private PolygonSeries _polygon3 = null;
        private PolygonSeries _polygon4 = null;
        /// <summary>
        /// Text labels for the four level lines. They are owned by _visualizationSeries, not by the
        /// line series, and are positioned in UpdateEventMarkerPositions.
        /// </summary>
        private SeriesEventMarker _eventMarker0pc = null;
        private SeriesEventMarker _eventMarker38pc = null;
        private SeriesEventMarker _eventMarker50pc = null;
        private SeriesEventMarker _eventMarker62pc = null;
        /// <summary>
        /// Series that exists only to host the four label markers. It is given no data points of
        /// its own.
        /// </summary>
        private StockSeries _visualizationSeries = null;

        private const double _markerShapeSizes = 2;

        /// <summary>
        /// Initializes a new instance of the <see cref="FibonacciRetracement"/> class.
        /// </summary>
        public FibonacciRetracement()
        {
            // Local values equal to the metadata defaults. No visuals exist yet, so the change
            // callbacks return early on their null checks. CreateNewFibonacciRetracement reads
            // these values later.
            LineColor = Definitions.AppearanceSettings.LineSeriesColor;
            LabelColor = Definitions.AppearanceSettings.AxisLabelsColor;
        }

        /// <summary>
        /// Requires _chart, _axisX and _axisY to be set, which ConfigureForTrader does before
        /// calling this. Each series is added to its chart collection as soon as it is configured.
        /// Tag points back to this tool, and IncludeInAutoFit is false so the drawing does not
        /// change axis fitting.
        /// </summary>
        private void CreateNewFibonacciRetracement()
        {
            // Fibonacci lines 0.0 - 38.2%
            _polygon1 = new PolygonSeries(_chart, _axisX, _axisY);
            // The fills cannot be clicked, so user interaction goes to the lines. Visibility and
            // stack-segment clipping start from the current FillEnabled and LimitYToStackSegment
            // values.
            _polygon1.Tag = this;
            _polygon1.AllowUserInteraction = false;
            _polygon1.BorderVisible = false;
            _polygon1.Fill.GradientFill = GradientFill.Solid;
            // Alpha 40 of 255 keeps each band mostly transparent over the price data.
            // UpdateFillColors restores these same four colors.
            _polygon1.Fill.Color = Color.FromArgb(40, 250, 200, 50);
            _polygon1.ShowInLegendBox = false;
            _polygon1.IncludeInAutoFit = false;
            _polygon1.Visible = FillEnabled;
            _polygon1.LimitYToStackSegment = LimitYToStackSegment;
            _chart.PolygonSeries.Add(_polygon1);

            // Fibonacci lines 38.2 - 50%
            _polygon2 = new PolygonSeries(_chart, _axisX, _axisY);
            _polygon2.Tag = this;
            _polygon2.AllowUserInteraction = false;
            _polygon2.BorderVisible = false;
            _polygon2.Fill.GradientFill = GradientFill.Solid;
            _polygon2.Fill.Color = Color.FromArgb(40, 100, 250, 50);
            _polygon2.ShowInLegendBox = false;
            _polygon2.IncludeInAutoFit = false;
            _polygon2.Visible = FillEnabled;
            _polygon2.LimitYToStackSegment = LimitYToStackSegment;
            _chart.PolygonSeries.Add(_polygon2);

            // Fibonacci lines 50 - 61.8%
            _polygon3 = new PolygonSeries(_chart, _axisX, _axisY);
            _polygon3.Tag = this;
            _polygon3.AllowUserInteraction = false;
            _polygon3.BorderVisible = false;
            _polygon3.Fill.GradientFill = GradientFill.Solid;
            _polygon3.Fill.Color = Color.FromArgb(40, 50, 250, 250);
            _polygon3.ShowInLegendBox = false;
            _polygon3.IncludeInAutoFit = false;
            _polygon3.Visible = FillEnabled;
            _polygon3.LimitYToStackSegment = LimitYToStackSegment;
            _chart.PolygonSeries.Add(_polygon3);

            // Fibonacci lines 61.8 - 100%
            _polygon4 = new PolygonSeries(_chart, _axisX, _axisY);
            _polygon4.Tag = this;
            _polygon4.AllowUserInteraction = false;
            _polygon4.BorderVisible = false;
            _polygon4.Fill.GradientFill = GradientFill.Solid;
            _polygon4.Fill.Color = Color.FromArgb(40, 50, 100, 250);
            _polygon4.ShowInLegendBox = false;
            _polygon4.IncludeInAutoFit = false;
            _polygon4.Visible = FillEnabled;
            _polygon4.LimitYToStackSegment = LimitYToStackSegment;
            _chart.PolygonSeries.Add(_polygon4);

            // Trend line
            _trendLine = new FreeformPointLineSeries(_chart, _axisX, _axisY);
            _trendLine.Tag = this;
            // The trend line and level lines accept user interaction with simple highlighting,
            // unlike the fills and labels.
            _trendLine.AllowUserInteraction = true;
            _trendLine.Highlight = Charting.Highlight.Simple;
            _trendLine.ShowInLegendBox = false;
            _trendLine.IncludeInAutoFit = false;
            _chart.FreeformPointLineSeries.Add(_trendLine);

            _fiboLine1 = new FreeformPointLineSeries(_chart, _axisX, _axisY);
            _fiboLine1.Tag = this;
            _fiboLine1.AllowUserInteraction = true;
            _fiboLine1.Highlight = Charting.Highlight.Simple;
            _fiboLine1.ShowInLegendBox = false;
            _fiboLine1.IncludeInAutoFit = false;
            // Level lines take LineColor and LineWidth now. OnLineColorChanged and
            // OnLineWidthChanged update them afterwards.
            _fiboLine1.LineStyle.Color = LineColor;
            _fiboLine1.LineStyle.Width = (float)LineWidth;
            _chart.FreeformPointLineSeries.Add(_fiboLine1);

            _fiboLine2 = new FreeformPointLineSeries(_chart, _axisX, _axisY);
            _fiboLine2.Tag = this;
            _fiboLine2.AllowUserInteraction = true;
            _fiboLine2.Highlight = Charting.Highlight.Simple;
            _fiboLine2.ShowInLegendBox = false;
            _fiboLine2.IncludeInAutoFit = false;
            _fiboLine2.LineStyle.Color = LineColor;
            _fiboLine2.LineStyle.Width = (float)LineWidth;
            _chart.FreeformPointLineSeries.Add(_fiboLine2);

            _fiboLine3 = new FreeformPointLineSeries(_chart, _axisX, _axisY);
            _fiboLine3.Tag = this;
            _fiboLine3.AllowUserInteraction = true;
            _fiboLine3.Highlight = Charting.Highlight.Simple;
            _fiboLine3.ShowInLegendBox = false;
            _fiboLine3.IncludeInAutoFit = false;
            _fiboLine3.LineStyle.Color = LineColor;
            _fiboLine3.LineStyle.Width = (float)LineWidth;
            _chart.FreeformPointLineSeries.Add(_fiboLine3);

            _fiboLine4 = new FreeformPointLineSeries(_chart, _axisX, _axisY);
            _fiboLine4.Tag = this;
            _fiboLine4.AllowUserInteraction = true;
            _fiboLine4.Highlight = Charting.Highlight.Simple;
            _fiboLine4.ShowInLegendBox = false;
            _fiboLine4.IncludeInAutoFit = false;
            _fiboLine4.LineStyle.Color = LineColor;
            _fiboLine4.LineStyle.Width = (float)LineWidth;
            _chart.FreeformPointLineSeries.Add(_fiboLine4);

            // Series which holds the markers
            _visualizationSeries = new StockSeries(_chart, _axisX, _axisY);
            _visualizationSeries.Tag = this;
            _visualizationSeries.ShowInLegendBox = false;
            _chart.StockSeries.Add(_visualizationSeries);

            // Chained assignments give the trend line, label series and four level lines the same
            // clipping flag as the fills above.
            _trendLine.LimitYToStackSegment = _visualizationSeries.LimitYToStackSegment = LimitYToStackSegment;
            _fiboLine1.LimitYToStackSegment = _fiboLine2.LimitYToStackSegment = _fiboLine3.LimitYToStackSegment = _fiboLine4.LimitYToStackSegment = LimitYToStackSegment;

            // Both control points attach to the trend line. Their order in ControlPoints is relied
            // on: index 0 is the first point (x1, y1) and index 1 the second (x2, y2) in
            // DrawFibonacciRetracement and SetAutoValues.
            ControlPoint m_selectedControlPoint = new ControlPoint();
            m_selectedControlPoint.Init(this, _trendLine);
            ControlPoint m_selectedControlPoint2 = new ControlPoint();
            m_selectedControlPoint2.Init(this, _trendLine);

            ControlPoints.Add(m_selectedControlPoint);
            ControlPoints.Add(m_selectedControlPoint2);

            // The trend line is styled through the shared routine, which OnLineColorChanged and
            // OnLineWidthChanged call again when either property changes.
            ChartRoutines.UpdateLineAndControlPointStyle(_trendLine, (float)LineWidth, LineColor);

            // Each label is built and added to the label series in level order. All start hidden
            // until UpdateEventMarkerPositions has a non-degenerate trend line.
            _eventMarker0pc = BuildEventMarker(Strings.EventMarker_0_0p);
            _visualizationSeries.SeriesEventMarkers.Add(_eventMarker0pc);

            _eventMarker38pc = BuildEventMarker(Strings.EventMarker_38_2p);
            _visualizationSeries.SeriesEventMarkers.Add(_eventMarker38pc);

            _eventMarker50pc = BuildEventMarker(Strings.EventMarker_50p);
            _visualizationSeries.SeriesEventMarkers.Add(_eventMarker50pc);

            _eventMarker62pc = BuildEventMarker(Strings.EventMarker_61_8p);
            _visualizationSeries.SeriesEventMarkers.Add(_eventMarker62pc);
        }

        /// <summary>
        /// Builds one hidden label marker on _visualizationSeries, so that series must already
        /// exist. A zero-size, borderless symbol leaves only the text drawn.
        /// </summary>
        private SeriesEventMarker BuildEventMarker(string text)
        {
            SeriesEventMarker marker = new SeriesEventMarker(_visualizationSeries);
            marker.Symbol.BorderWidth = 0;
            marker.Symbol.Width = marker.Symbol.Height = 0;

            marker.Label.Text = text;
            marker.Label.Font.Size = 16;
            marker.Label.Color = LabelColor;

            // The marker is anchored at its XValue and YValue in axis units, which
            // UpdateEventMarkerPositions sets from the trend line.
            marker.HorizontalPosition = SeriesEventMarkerHorizontalPosition.AtXValue;
            marker.VerticalPosition = SeriesEventMarkerVerticalPosition.AtYValue;

            // Negative label distance with right alignment places the text on the left side of the
            // anchor point.
            marker.Label.Distance = -15;
            marker.Label.HorizontalAlign = Charting.AlignmentHorizontal.Right;

            // Negated so the label sits above its level line. The default LabelDistance of 10
            // gives an offset of -10.
            marker.Offset.Y = -LabelDistance;

            marker.AllowUserInteraction = false;
            marker.Label.AllowUserInteraction = false;

            marker.Visible = false;

            return marker;
        }

        /// <summary>
        /// The base call runs first, then the axes are chosen, because every series built in
        /// CreateNewFibonacciRetracement is constructed against _axisX and _axisY.
        /// </summary>
        internal override void ConfigureForTrader(TradingChart owner)
        {
            base.ConfigureForTrader(owner);

            _axisX = _trader.xAxisMain;
            _axisY = _trader.TraderYAxisFromDrawingTool(this);

            CreateNewFibonacciRetracement();
        }

        internal override List<SeriesEventMarker> GenerateMarkers()
        {
            // Returns the trend line's own marker list, not the four level labels held by
            // _visualizationSeries.
            return _trendLine.SeriesEventMarkers;
        }

        /// <summary>
        /// Each label is detached from the label series before it is disposed, and the label series
        /// itself is removed last. Every field is set back to null, so the property callbacks
        /// return early until visuals are rebuilt. The base reset runs only after this tool's
        /// series are gone.
        /// </summary>
        internal override void ResetDrawingTool()
        {
            if (_eventMarker0pc != null)
            {
                _visualizationSeries.SeriesEventMarkers.Remove(_eventMarker0pc);
                _eventMarker0pc.Dispose();
                _eventMarker0pc = null;
            }

            if (_eventMarker38pc != null)
            {
                _visualizationSeries.SeriesEventMarkers.Remove(_eventMarker38pc);
                _eventMarker38pc.Dispose();
                _eventMarker38pc = null;
            }

            if (_eventMarker50pc != null)
            {
                _visualizationSeries.SeriesEventMarkers.Remove(_eventMarker50pc);
                _eventMarker50pc.Dispose();
                _eventMarker50pc = null;
            }

            if (_eventMarker62pc != null)
            {
                _visualizationSeries.SeriesEventMarkers.Remove(_eventMarker62pc);
                _eventMarker62pc.Dispose();
                _eventMarker62pc = null;
            }

            if (_trendLine != null)
            {
                // The trend line's markers are cleared before the series is removed and disposed.
                // GenerateMarkers exposes this same list.
                _trendLine.SeriesEventMarkers.Clear();
                _chart.FreeformPointLineSeries.Remove(_trendLine);
                _trendLine.Dispose();
                _trendLine = null;
            }

            if (_fiboLine1 != null)
            {
                _fiboLine1.SeriesEventMarkers.Clear();
                _chart.FreeformPointLineSeries.Remove(_fiboLine1);
                _fiboLine1.Dispose();
                _fiboLine1 = null;
            }

            if (_fiboLine2 != null)
            {
                _chart.FreeformPointLineSeries.Remove(_fiboLine2);
                _fiboLine2.Dispose();
                _fiboLine2 = null;
            }

            if (_fiboLine3 != null)
            {
                _chart.FreeformPointLineSeries.Remove(_fiboLine3);
                _fiboLine3.Dispose();
                _fiboLine3 = null;
            }

            if (_fiboLine4 != null)
            {
                _chart.FreeformPointLineSeries.Remove(_fiboLine4);
                _fiboLine4.Dispose();
                _fiboLine4 = null;
            }

            if (_polygon1 != null)
            {
                _chart.PolygonSeries.Remove(_polygon1);
                _polygon1.Dispose();
                _polygon1 = null;
            }

            if (_polygon2 != null)
            {
                _chart.PolygonSeries.Remove(_polygon2);
                _polygon2.Dispose();
                _polygon2 = null;
            }

            if (_polygon3 != null)
            {
                _chart.PolygonSeries.Remove(_polygon3);
                _polygon3.Dispose();
                _polygon3 = null;
            }

            if (_polygon4 != null)
            {
                _chart.PolygonSeries.Remove(_polygon4);
                _polygon4.Dispose();
                _polygon4 = null;
            }

            if (_visualizationSeries != null)
            {
                _chart.StockSeries.Remove(_visualizationSeries);
                _visualizationSeries.Dispose();
                _visualizationSeries = null;
            }

            // Base reset runs after this tool's own series are released.
            base.ResetDrawingTool();
        }

        internal override void SetDisplayPoints()
        {
            // The draw step runs inside PerformToolAction. The property callbacks also wrap their
            // changes in PerformToolAction.
            PerformToolAction(new Action(DrawFibonacciRetracement));
        }

        /// <summary>
        /// The trend line always keeps the raw two points. Only the level lines and fills use the
        /// possibly extended x range. The levels follow y1 + r * (y2 - y1) with r = 1, 0.618, 0.5,
        /// 0.382 and 0. For example, y1 = 100 and y2 = 200 gives lines at 200, 161.8, 150 and
        /// 138.2, with fills 200–161.8, 161.8–150, 150–138.2 and 138.2–100.
        /// </summary>
        private void SetFibonacciLines(double x1, double x2, double y1, double y2)
        {
            _trendLine.Points = new SeriesPoint[] { new SeriesPoint(x1, y1), new SeriesPoint(x2, y2) };

            // With ExtendLines, levels start at the leftmost control point and run to ten times
            // the first X axis maximum. For example, a maximum of 500 gives x2 = 5000, which
            // carries the lines past the right edge of that axis's current range.
            if (ExtendLines)
            {
                x1 = Math.Min(x1, x2);
                x2 = _chart.XAxes[0].Maximum * 10;
            }

            _fiboLine1.Points = new SeriesPoint[] { new SeriesPoint(x1, y2), new SeriesPoint(x2, y2) };
            _fiboLine2.Points = new SeriesPoint[] { new SeriesPoint(x1, y1 + 0.618 * (y2 - y1)), new SeriesPoint(x2, y1 + 0.618 * (y2 - y1)) };
            _fiboLine3.Points = new SeriesPoint[] { new SeriesPoint(x1, y1 + 0.5 * (y2 - y1)), new SeriesPoint(x2, y1 + 0.5 * (y2 - y1)) };
            _fiboLine4.Points = new SeriesPoint[] { new SeriesPoint(x1, y1 + 0.382 * (y2 - y1)), new SeriesPoint(x2, y1 + 0.382 * (y2 - y1)) };

            // Each fill is a four-corner rectangle: left and right ends of the upper level, then
            // right and left ends of the lower level.
            _polygon1.Points = new PointDouble2D[] { new PointDouble2D(x1, y2), new PointDouble2D(x2, y2), new PointDouble2D(x2, y1 + 0.618 * (y2 - y1)), new PointDouble2D(x1, y1 + 0.618 * (y2 - y1)) };
            _polygon2.Points = new PointDouble2D[] { new PointDouble2D(x1, y1 + 0.618 * (y2 - y1)), new PointDouble2D(x2, y1 + 0.618 * (y2 - y1)), new PointDouble2D(x2, y1 + 0.5 * (y2 - y1)), new PointDouble2D(x1, y1 + 0.5 * (y2 - y1)) };
            _polygon3.Points = new PointDouble2D[] { new PointDouble2D(x1, y1 + 0.5 * (y2 - y1)), new PointDouble2D(x2, y1 + 0.5 * (y2 - y1)), new PointDouble2D(x2, y1 + 0.382 * (y2 - y1)), new PointDouble2D(x1, y1 + 0.382 * (y2 - y1)) };
            _polygon4.Points = new PointDouble2D[] { new PointDouble2D(x1, y1 + 0.382 * (y2 - y1)), new PointDouble2D(x2, y1 + 0.382 * (y2 - y1)), new PointDouble2D(x2, y1), new PointDouble2D(x1, y1) };
        }

        /// <summary>
        /// The X values always come from the control points. Only the Y values may be taken from
        /// low, which is indexed by X. Indices between the two control points are collected in
        /// left-to-right order. The first value then belongs to the left point and the last to the
        /// right point, and side says which control point is on the left.
        /// </summary>
        internal void SetAutoValues(double[] low)
        {
            ControlPoint m_selectedControlPoint1 = ControlPoints[0];
            ControlPoint m_selectedControlPoint2 = ControlPoints[1];

            List<double> datapointsBetweenX = new List<double>();
            // side is true when control point 1 is left of, or at, control point 2. tempx1 and
            // tempx2 are then the left and right X in either order.
            bool side = m_selectedControlPoint1.X <= m_selectedControlPoint2.X;

            double x1 = m_selectedControlPoint1.X;
            double x2 = m_selectedControlPoint2.X;
            double y1 = m_selectedControlPoint1.Y;
            double y2 = m_selectedControlPoint2.Y;
            double tempx1 = side ? m_selectedControlPoint1.X : m_selectedControlPoint2.X;
            double tempx2 = side ? m_selectedControlPoint2.X : m_selectedControlPoint1.X;

            if (low != null)
            {
                // An index i is taken when it lies in [tempx1, tempx2]. For example, X values 3.5
                // and 8 with 20 values collect indices 4 to 8, so y1 = low[4] and y2 = low[8] when
                // point 1 is on the left.
                for (int i = 0; i < low.Length; i++)
                {
                    if (i >= tempx1 && i <= tempx2)
                        datapointsBetweenX.Add(low[i]);
                }
                // If no index falls in the range, or low is null, both Y values stay at the
                // control points' Y.
                if (datapointsBetweenX.Count > 0)
                {
                    // Both ends lie beyond the data, so there is no end value to snap to.
                    if (tempx1 < 0 && tempx2 > low.Length - 1)
                    {
                        // Both ends lie outside the data, the control point values are kept
                    }
                    else if (tempx1 < 0)
                    {
                        // The left end is before index 0, so the left point keeps its own Y. The
                        // right point takes the last collected value.
                        if (side)
                        {
                            y1 = m_selectedControlPoint1.Y;
                            y2 = datapointsBetweenX[datapointsBetweenX.Count - 1];
                        }
                        else
                        {
                            y1 = datapointsBetweenX[datapointsBetweenX.Count - 1];
                            y2 = m_selectedControlPoint2.Y;
                        }
                    }
                    else if (tempx2 > low.Length - 1)
                    {
                        // The right end is past the last index, so the right point keeps its own
                        // Y. The left point takes the first collected value.
                        if (side)
                        {
                            y1 = datapointsBetweenX[0];
                            y2 = m_selectedControlPoint2.Y;
                        }
                        else
                        {
                            y1 = m_selectedControlPoint1.Y;
                            y2 = datapointsBetweenX[0];
                        }
                    }
                    else
                    {
                        // Both ends lie within the data. The left point takes the first collected
                        // value and the right point the last. When point 1 is on the right (side
                        // false), the two values are swapped into y1 and y2.
                        if (side)
                        {
                            y1 = datapointsBetweenX[0];
                            y2 = datapointsBetweenX[datapointsBetweenX.Count - 1];
                        }
                        else
                        {
                            y1 = datapointsBetweenX[datapointsBetweenX.Count - 1];
                            y2 = datapointsBetweenX[0];
                        }
                    }
                }
            }

            SetFibonacciLines(x1, x2, y1, y2);
        }

        /// <summary>
        /// Labels are placed only when the trend line has points and differs in both X and Y. A
        /// horizontal or vertical trend line leaves them where they were. All four sit at the
        /// second point's X, and their Y values match the level lines for the same y1 and y2.
        /// Labels are made visible the first time; nothing here hides them again.
        /// </summary>
        internal void UpdateEventMarkerPositions()
        {
            if (_trendLine.PointCount > 0)
            {
                if (_trendLine.Points[0].X != _trendLine.Points[1].X && _trendLine.Points[0].Y != _trendLine.Points[1].Y)
                {
                    _eventMarker0pc.XValue = _eventMarker38pc.XValue = _eventMarker50pc.XValue = _eventMarker62pc.XValue = _trendLine.Points[1].X;
                    _eventMarker0pc.YValue = _trendLine.Points[1].Y;
                    _eventMarker38pc.YValue = _trendLine.Points[0].Y + 0.618 * (_trendLine.Points[1].Y - _trendLine.Points[0].Y);
                    _eventMarker50pc.YValue = _trendLine.Points[0].Y + 0.5 * (_trendLine.Points[1].Y - _trendLine.Points[0].Y);
                    _eventMarker62pc.YValue = _trendLine.Points[0].Y + 0.382 * (_trendLine.Points[1].Y - _trendLine.Points[0].Y);

                    if (!_eventMarker0pc.Visible)
                    {
                        _eventMarker0pc.Visible = _eventMarker38pc.Visible = _eventMarker50pc.Visible = _eventMarker62pc.Visible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Reapplies the four fill colors used at creation. It needs the fills to exist, so calling
        /// it between ResetDrawingTool and ConfigureForTrader hits null fields.
        /// </summary>
        internal void UpdateFillColors()
        {
            _polygon1.Fill.Color = Color.FromArgb(40, 250, 200, 50);
            _polygon2.Fill.Color = Color.FromArgb(40, 100, 250, 50);
            _polygon3.Fill.Color = Color.FromArgb(40, 50, 250, 250);
            _polygon4.Fill.Color = Color.FromArgb(40, 50, 100, 250);
        }

        /// <summary>
        /// Fibonacci lines are automatically extended to the right edge of the chart. 
        /// </summary>
        [Description("Fibonacci lines are automatically extended to the right edge of the chart.")]
        [DefaultValue(false)]
        public bool ExtendLines
        {
            get { return (bool)GetValue(ExtendLinesProperty); }
            set { SetValue(ExtendLinesProperty, value); }
        }

        /// <summary>
        /// Gets or sets the color of the trend line and the retracements. 
        /// </summary>
        [Description("Gets or sets the color of the trend line and the retracements.")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the line width of the trend line and the retracements. 
        /// </summary>
        [Description("Gets or sets the line width of the trend line and the retracements.")]
        [DefaultValue(2d)]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        /// <summary>
        /// Show colored fills between the Fibonacci lines. If disabled, only the lines are visible.
        /// </summary>
        [Description("Show colored fills between the Fibonacci lines. If disabled, only the lines are visible.")]
        [DefaultValue(false)]
        public bool FillEnabled
        {
            get { return (bool)GetValue(FillEnabledProperty); }
            set { SetValue(FillEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets the color of the labels. 
        /// </summary>
        [Description("Gets or sets the color of the labels.")]
        public Color LabelColor
        {
            get { return (Color)GetValue(LabelColorProperty); }
            set { SetValue(LabelColorProperty, value); }
        }

        /// <summary>
        /// Label distance to the Fibonacci lines in pixels.
        /// </summary>
        [Description("Label distance to the Fibonacci lines in pixels.")]
        [DefaultValue(typeof(int), "10")]
        public int LabelDistance
        {
            get { return (int)GetValue(LabelDistanceProperty); }
            set { SetValue(LabelDistanceProperty, value); }
        }

        /// <summary>
        /// Fibonacci Retracement is attached to the nearest OHLC-data value in vertical direction.
        /// </summary>
        [Description("Fibonacci Retracement is attached to the nearest OHLC-data value in vertical direction.")]
        [DefaultValue(false)]
        public bool Magnetic
        {
            get { return (bool)GetValue(MagneticProperty); }
            set { SetValue(MagneticProperty, value); }
        }

        /// <summary>
        /// Fibonacci lines are clipped outside the main segment, and not shown on segment indicators.
        /// </summary>
        [Description("Fibonacci lines are clipped outside the main segment, and not shown on segment indicators.")]
        [DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        /// <summary>
        /// Ignores the change until the trend line and level lines exist, then redraws.
        /// SetFibonacciLines reads ExtendLines on every call.
        /// </summary>
        private static void OnExtendLinesChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
        {
            FibonacciRetracement frightExtended = s as FibonacciRetracement;
            if (frightExtended._fiboLine1 == null || frightExtended._fiboLine2 == null ||
               frightExtended._fiboLine3 == null || frightExtended._fiboLine4 == null ||
               frightExtended._trendLine == null)
                return; // this can be called in user created template, but visuals are created only later in Init 
            frightExtended.PerformToolAction(() => frightExtended.SetDisplayPoints());
        }

        private static void OnLineColorChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
        {
            FibonacciRetracement frightExtended = s as FibonacciRetracement;
            if (frightExtended._fiboLine1 == null || frightExtended._fiboLine2 == null ||
               frightExtended._fiboLine3 == null || frightExtended._fiboLine4 == null ||
               frightExtended._trendLine == null)
                return; // this can be called in user created template, but visuals are created only later in Init 
            // Applies the new color to the trend line through the shared routine and to all four
            // level lines. The labels are unaffected and use LabelColor.
            frightExtended.PerformToolAction(() =>
            {
                ChartRoutines.UpdateLineAndControlPointStyle(frightExtended._trendLine, frightExtended.LineWidth, (Color)e.NewValue);
                frightExtended._fiboLine1.LineStyle.Color = frightExtended._fiboLine2.LineStyle.Color = frightExtended._fiboLine3.LineStyle.Color = frightExtended._fiboLine4.LineStyle.Color = (Color)e.NewValue;
            });
        }

        private static void OnLineWidthChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
        {
            FibonacciRetracement frightExtended = s as FibonacciRetracement;
            if (frightExtended._fiboLine1 == null || frightExtended._fiboLine2 == null ||
               frightExtended._fiboLine3 == null || frightExtended._fiboLine4 == null ||
               frightExtended._trendLine == null)
                return; // this can be called in user created template, but visuals are created only later in Init 
            frightExtended.PerformToolAction(() =>
            {
                // The width is converted to float for the level line styles, as in
                // CreateNewFibonacciRetracement.
                ChartRoutines.UpdateLineAndControlPointStyle(frightExtended._trendLine, (double)e.NewValue, frightExtended.LineColor);
                frightExtended._fiboLine1.LineStyle.Width = frightExtended._fiboLine2.LineStyle.Width = frightExtended._fiboLine3.LineStyle.Width = frightExtended._fiboLine4.LineStyle.Width = (float)(double)e.NewValue;
            });
        }

        /// <summary>
        /// Control point and trend line visibility follow the drawing phase. During
        /// FIRST_LEFT_MOUSE nothing is shown. During SENT_TWO_POINTS only the first point and the
        /// line are shown. In any other phase both points and the line are shown.
        /// </summary>
        private void DrawFibonacciRetracement()
        {
            ControlPoint m_selectedControlPoint1 = ControlPoints[0];
            ControlPoint m_selectedControlPoint2 = ControlPoints[1];

            if (_drawinPhase == UserInputState.FIRST_LEFT_MOUSE)
            {
                m_selectedControlPoint1.Visible = false;
                m_selectedControlPoint2.Visible = false;
                _trendLine.Visible = false;
            }
            else if (_drawinPhase == UserInputState.SENT_TWO_POINTS)
            {
                m_selectedControlPoint1.Visible = true;
                m_selectedControlPoint2.Visible = false;
                _trendLine.Visible = true;
            }
            else
            {
                m_selectedControlPoint1.Visible = true;
                m_selectedControlPoint2.Visible = true;
                _trendLine.Visible = true;
            }

            // Geometry and the Calculations update are skipped while the two points coincide,
            // since every level would collapse onto one Y.
            if (m_selectedControlPoint1.X != m_selectedControlPoint2.X || m_selectedControlPoint1.Y != m_selectedControlPoint2.Y)
            {
                // With Magnetic set, the lines are not placed from the raw control points here.
                // SetAutoValues is the member that places them from data values.
                if (!Magnetic)
                {
                    SetFibonacciLines(m_selectedControlPoint1.X, m_selectedControlPoint2.X, m_selectedControlPoint1.Y, m_selectedControlPoint2.Y);
                }

                Update(DrawingToolsUpdateFlags.Calculations);
            }
        }

        /// <summary>
        /// Shows or hides all four fills together. The fields are null before ConfigureForTrader;
        /// CreateNewFibonacciRetracement then reads FillEnabled directly.
        /// </summary>
        private static void OnFillEnabledChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
        {
            FibonacciRetracement frightExtended = s as FibonacciRetracement;
            if (frightExtended._polygon1 == null || frightExtended._polygon2 == null ||
               frightExtended._polygon3 == null || frightExtended._polygon4 == null)
                return;
            frightExtended.PerformToolAction(() =>
            {
                frightExtended._polygon4.Visible = frightExtended._polygon3.Visible = frightExtended._polygon2.Visible = frightExtended._polygon1.Visible = (bool)e.NewValue;
            });
        }

        /// <summary>
        /// Recolors all four labels. Before the labels exist, BuildEventMarker reads LabelColor
        /// when it creates them.
        /// </summary>
        private static void OnLabelColorChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
        {
            FibonacciRetracement frightExtended = s as FibonacciRetracement;
            if (frightExtended._eventMarker0pc == null || frightExtended._eventMarker38pc == null ||
               frightExtended._eventMarker50pc == null || frightExtended._eventMarker62pc == null)
                return;
            frightExtended.PerformToolAction(() =>
            {
                frightExtended._eventMarker62pc.Label.Color = frightExtended._eventMarker50pc.Label.Color = frightExtended._eventMarker38pc.Label.Color = frightExtended._eventMarker0pc.Label.Color = (Color)e.NewValue;
            });
        }

        private static void OnLabelDistanceChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
        {
            FibonacciRetracement frightExtended = s as FibonacciRetracement;
            if (frightExtended._eventMarker0pc == null || frightExtended._eventMarker38pc == null ||
               frightExtended._eventMarker50pc == null || frightExtended._eventMarker62pc == null)
                return;
            frightExtended.PerformToolAction(() =>
            {
                // Offsets are negated as in BuildEventMarker, so a distance of 10 moves each label
                // up by 10. A Calculations update follows.
                frightExtended._eventMarker62pc.Offset.Y = frightExtended._eventMarker50pc.Offset.Y = frightExtended._eventMarker38pc.Offset.Y = frightExtended._eventMarker0pc.Offset.Y = -(int)e.NewValue;
                frightExtended.Update(DrawingToolsUpdateFlags.Calculations);

            });
        }

        /// <summary>
        /// Redraws so DrawFibonacciRetracement can apply or drop the direct placement from control
        /// points.
        /// </summary>
        private static void OnMagneticChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
        {
            FibonacciRetracement frightExtended = s as FibonacciRetracement;
            if (frightExtended._fiboLine1 == null || frightExtended._fiboLine2 == null ||
               frightExtended._fiboLine3 == null || frightExtended._fiboLine4 == null)
                return; // this can be called in user created template, but visuals are created only later in Init 
            frightExtended.PerformToolAction(() => frightExtended.SetDisplayPoints());
        }

        private static void OnLimitYToStackSegmentChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
        {
            FibonacciRetracement frightExtended = s as FibonacciRetracement;
            if (frightExtended._fiboLine1 == null || frightExtended._fiboLine2 == null ||
               frightExtended._fiboLine3 == null || frightExtended._fiboLine4 == null)
                return; // this can be called in user created template, but visuals are created only later in Init 

            // Only the level lines are checked above. The trend line, label series and fills are
            // created together with them in CreateNewFibonacciRetracement and set to null together
            // in ResetDrawingTool. The same flag is then copied to all ten series.
            frightExtended.PerformToolAction(() =>
            {
                frightExtended._trendLine.LimitYToStackSegment = frightExtended._visualizationSeries.LimitYToStackSegment = (bool)e.NewValue;
                frightExtended._fiboLine1.LimitYToStackSegment = frightExtended._fiboLine2.LimitYToStackSegment = frightExtended._fiboLine3.LimitYToStackSegment = frightExtended._fiboLine4.LimitYToStackSegment = (bool)e.NewValue;
                PolygonSeries p1 = frightExtended._polygon1, p2 = frightExtended._polygon2, p3 = frightExtended._polygon3, p4 = frightExtended._polygon4;
                p4.LimitYToStackSegment = p3.LimitYToStackSegment = p2.LimitYToStackSegment = p1.LimitYToStackSegment = (bool)e.NewValue;
            });
        }
    }
}
