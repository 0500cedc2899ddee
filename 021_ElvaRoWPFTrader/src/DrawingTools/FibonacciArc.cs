/*
 * Builds and maintains a Fibonacci arc drawing on a trading chart. A user-placed trend line's end
 * point is the centre of point markers sized to 38.2%, 50%, 61.8% and 100% of the line's on-screen
 * length, with optional coloured bands and four text labels. ConfigureForTrader resolves the axes
 * and calls CreateSeries, which builds every series, the two control points and the labels.
 * CalculatePoints, or UpdateStyle reached through SetDisplayPoints, sets the trend line's end
 * points. UpdateArcs turns them into pixel coordinates, sizes and clips each marker, and places
 * the labels, and UpdateClipping reads the pixel coordinates it stored. The dependency-property
 * callbacks push changes onto the live series and do nothing until those series exist, while
 * ResetDrawingTool removes and disposes all of them.
 */
namespace ElvaRo.WPF.Trader.DrawingTools
{
    public class FibonacciArc : DrawingTool
    {
        /// <summary>
        /// The trend line that defines the arcs direction.
        /// </summary>
        private ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries trendLine;
        /// <summary>
        /// The 38.2% arc, also filled when fills are enabled.
        /// </summary>
        private ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries arc382;
        /// <summary>
        /// Fill band next to the 38.2% arc.
        /// </summary>
        private ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries fillBand382;
        /// <summary>
        /// Fill band next to the 50% arc.
        /// </summary>
        private ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries fillBand500;
        /// <summary>
        /// Fill band next to the 61.8% arc.
        /// </summary>
        private ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries fillBand618;
        /// <summary>
        /// The 50% arc.
        /// </summary>
        private ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries arc500;
        /// <summary>
        /// The 61.8% arc.
        /// </summary>
        private ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries arc618;
        /// <summary>
        /// The 100% arc.
        /// </summary>
        private ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries arc1000;
        /// <summary>
        /// The series that holds the level labels.
        /// </summary>
        private ElvaRo.WPF.Charting.SeriesXY.StockSeries labelSeries;
        /// <summary>
        /// Event marker at the 38.2% arc.
        /// </summary>
        private ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker label382;
        /// <summary>
        /// Event marker at the 50% arc.
        /// </summary>
        private ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker label500;
        /// <summary>
        /// Event marker at the 61.8% arc.
        /// </summary>
        private ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker label618;
        /// <summary>
        /// Event marker at the 100% arc.
        /// </summary>
        private ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker label1000;
        /// <summary>
        /// X component of the start point of the trend line.
        /// </summary>
        private double startX;
        /// <summary>
        /// Y component of the start point of the trend line.
        /// </summary>
        private double startY;
        /// <summary>
        /// X component of the end point of the trend line.
        /// </summary>
        private double endX;
        /// <summary>
        /// Y component of the end point of the trend line.
        /// </summary>
        private double endY;
        /// <summary>
        /// Horizontal start coordinate of the trend line.
        /// </summary>
        private double startCoordX;
        /// <summary>
        /// Vertical start coordinate of the trend line.
        /// </summary>
        private double startCoordY;
        /// <summary>
        /// Horizontal end coordinate of the trend line.
        /// </summary>
        private double endCoordX;
        /// <summary>
        /// Vertical end coordinate of the trend line.
        /// </summary>
        private double endCoordY;
        /// <summary>
        /// Default line width.
        /// </summary>
        private const double DefaultLineWidth = 2.0;
        /// <summary>
        /// Creates a new instance of the class <see cref="FibonacciArc"/>.
        /// </summary>
        public FibonacciArc()
        {
            // These are the same values LineColorProperty and LabelColorProperty register as
            // defaults. No series exist yet at this point, so any change callback this raises
            // stops at its HasArcSeries check.
            this.LineColor = Definitions.AppearanceSettings.LineSeriesColor;
            this.LabelColor = Definitions.AppearanceSettings.AxisLabelsColor;
        }
        /// <summary>
        /// Creates all data series used by this drawing tool.
        /// </summary>
        private void CreateSeries()
        {
            // Each arc is a single-point series with its line hidden, so only the point marker is
            // drawn. UpdateArcs later sets the marker's width and height from the trend line
            // length and centres it on the trend line's end point.
            arc382 = new ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries(_chart, _axisX, _axisY);
            arc382.Tag = this;
            // Of all the series built here, only trendLine has AllowUserInteraction set to true,
            // so the arcs, bands and labels never take part in user interaction themselves.
            arc382.AllowUserInteraction = false;
            arc382.PointsVisible = true;
            arc382.LineVisible = false;
            arc382.ShowInLegendBox = false;
            arc382.IncludeInAutoFit = false;
            // With fills on, the 38.2% arc's own interior is filled, and this forms the innermost
            // band. With fills off, a fully transparent colour leaves only the border. UpdateFibonacciColors and
            // OnFillEnabledChanged repeat this choice.
            arc382.PointStyle.Color1 = this.FillEnabled ? System.Windows.Media.Color.FromArgb(40, 250, 200, 50) : System.Windows.Media.Color.FromArgb(0, 0, 0, 0);
            // Only the four arcs take their border from LineColor and LineWidth.
            // OnLineColorChanged and OnLineWidthChanged later update exactly these four series,
            // plus the trend line.
            arc382.PointStyle.BorderColor = this.LineColor;
            arc382.PointStyle.BorderWidth = (float)this.LineWidth;
            arc382.PointStyle.GradientFill = ElvaRo.WPF.Charting.GradientFillPoint.Solid;
            _chart.FreeformPointLineSeries.Add(arc382);
            // The three fill bands are built like the arcs, but their interior is always
            // transparent and their coloured, semi-transparent border draws the band.
            fillBand382 = new ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries(_chart, _axisX, _axisY);
            fillBand382.Tag = this;
            // Fill bands get no line colour or width of their own. They show only while fills are
            // enabled, and their coloured borders are sized in UpdateArcs.
            fillBand382.Visible = this.FillEnabled;
            fillBand382.AllowUserInteraction = false;
            fillBand382.PointsVisible = true;
            fillBand382.LineVisible = false;
            fillBand382.ShowInLegendBox = false;
            fillBand382.IncludeInAutoFit = false;
            fillBand382.PointStyle.Color1 = System.Windows.Media.Color.FromArgb(0, 0, 0, 0);
            // The band border colours are fixed at alpha 40 out of 255 and never follow LineColor.
            // UpdateFibonacciColors writes the same three values again.
            fillBand382.PointStyle.BorderColor = System.Windows.Media.Color.FromArgb(40, 100, 250, 50);
            fillBand382.PointStyle.GradientFill = ElvaRo.WPF.Charting.GradientFillPoint.Solid;
            _chart.FreeformPointLineSeries.Add(fillBand382);
            fillBand500 = new ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries(_chart, _axisX, _axisY);
            fillBand500.Tag = this;
            fillBand500.Visible = this.FillEnabled;
            fillBand500.AllowUserInteraction = false;
            fillBand500.PointsVisible = true;
            fillBand500.LineVisible = false;
            fillBand500.ShowInLegendBox = false;
            fillBand500.IncludeInAutoFit = false;
            fillBand500.PointStyle.Color1 = System.Windows.Media.Color.FromArgb(0, 0, 0, 0);
            fillBand500.PointStyle.BorderColor = System.Windows.Media.Color.FromArgb(40, 50, 250, 250);
            fillBand500.PointStyle.GradientFill = ElvaRo.WPF.Charting.GradientFillPoint.Solid;
            _chart.FreeformPointLineSeries.Add(fillBand500);
            fillBand618 = new ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries(_chart, _axisX, _axisY);
            fillBand618.Tag = this;
            fillBand618.Visible = this.FillEnabled;
            fillBand618.AllowUserInteraction = false;
            fillBand618.PointsVisible = true;
            fillBand618.LineVisible = false;
            fillBand618.ShowInLegendBox = false;
            fillBand618.IncludeInAutoFit = false;
            fillBand618.PointStyle.Color1 = System.Windows.Media.Color.FromArgb(0, 0, 0, 0);
            fillBand618.PointStyle.BorderColor = System.Windows.Media.Color.FromArgb(40, 50, 100, 250);
            fillBand618.PointStyle.GradientFill = ElvaRo.WPF.Charting.GradientFillPoint.Solid;
            _chart.FreeformPointLineSeries.Add(fillBand618);
            // arc500, arc618 and arc1000 are set up like arc382, except that their interior is
            // transparent whatever FillEnabled says. This means only the 38.2% arc ever gets a
            // filled centre.
            arc500 = new ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries(_chart, _axisX, _axisY);
            arc500.Tag = this;
            arc500.AllowUserInteraction = false;
            arc500.PointsVisible = true;
            arc500.LineVisible = false;
            arc500.ShowInLegendBox = false;
            arc500.IncludeInAutoFit = false;
            arc500.PointStyle.Color1 = System.Windows.Media.Color.FromArgb(0, 0, 0, 0);
            arc500.PointStyle.BorderColor = this.LineColor;
            arc500.PointStyle.BorderWidth = (float)this.LineWidth;
            arc500.PointStyle.GradientFill = ElvaRo.WPF.Charting.GradientFillPoint.Solid;
            _chart.FreeformPointLineSeries.Add(arc500);
            arc618 = new ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries(_chart, _axisX, _axisY);
            arc618.Tag = this;
            arc618.AllowUserInteraction = false;
            arc618.PointsVisible = true;
            arc618.LineVisible = false;
            arc618.ShowInLegendBox = false;
            arc618.IncludeInAutoFit = false;
            arc618.PointStyle.Color1 = System.Windows.Media.Color.FromArgb(0, 0, 0, 0);
            arc618.PointStyle.BorderColor = this.LineColor;
            arc618.PointStyle.BorderWidth = (float)this.LineWidth;
            arc618.PointStyle.GradientFill = ElvaRo.WPF.Charting.GradientFillPoint.Solid;
            _chart.FreeformPointLineSeries.Add(arc618);
            arc1000 = new ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries(_chart, _axisX, _axisY);
            arc1000.Tag = this;
            arc1000.AllowUserInteraction = false;
            arc1000.PointsVisible = true;
            arc1000.LineVisible = false;
            arc1000.ShowInLegendBox = false;
            arc1000.IncludeInAutoFit = false;
            arc1000.PointStyle.Color1 = System.Windows.Media.Color.FromArgb(0, 0, 0, 0);
            arc1000.PointStyle.BorderColor = this.LineColor;
            arc1000.PointStyle.BorderWidth = (float)this.LineWidth;
            arc1000.PointStyle.GradientFill = ElvaRo.WPF.Charting.GradientFillPoint.Solid;
            _chart.FreeformPointLineSeries.Add(arc1000);
            // The trend line is the one interactive, highlighted series. Its line width and colour
            // are not set here but through UpdateLineAndControlPointStyle once the control points
            // are attached.
            trendLine = new ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries(_chart, _axisX, _axisY);
            trendLine.Tag = this;
            trendLine.AllowUserInteraction = true;
            trendLine.Highlight = ElvaRo.WPF.Charting.Highlight.Simple;
            trendLine.ShowInLegendBox = false;
            trendLine.IncludeInAutoFit = false;
            _chart.FreeformPointLineSeries.Add(trendLine);
            // The labels need a host series, so a stock series carries them. It shares the same
            // axes, so label X and Y values are in the same units as the trend line points.
            labelSeries = new ElvaRo.WPF.Charting.SeriesXY.StockSeries(_chart, _axisX, _axisY);
            labelSeries.Tag = this;
            labelSeries.ShowInLegendBox = false;
            _chart.StockSeries.Add(labelSeries);
            // A single chained assignment copies the tool's LimitYToStackSegment to all nine
            // series. OnLimitYToStackSegmentChanged later updates the same nine series.
            trendLine.LimitYToStackSegment = labelSeries.LimitYToStackSegment = arc382.LimitYToStackSegment = fillBand382.LimitYToStackSegment = fillBand500.LimitYToStackSegment = fillBand618.LimitYToStackSegment = arc500.LimitYToStackSegment = arc618.LimitYToStackSegment = arc1000.LimitYToStackSegment = this.LimitYToStackSegment;
            // The order of adding matters: ControlPoints[0] is always read as the start point and
            // ControlPoints[1] as the end point by CalculatePoints and UpdateStyle. Both points
            // are bound to trendLine.
            ControlPoint startPoint = new ControlPoint();
            startPoint.Init(this, trendLine);
            ControlPoint endPoint = new ControlPoint();
            endPoint.Init(this, trendLine);
            this.ControlPoints.Add(startPoint);
            this.ControlPoints.Add(endPoint);
            // This runs after both control points are added, so the style call can reach the trend
            // line together with its control points.
            ElvaRo.WPF.Trader.Routines.ChartRoutines.UpdateLineAndControlPointStyle(trendLine, (float)this.LineWidth, this.LineColor);
            // The labels are kept on a separate stock series rather than on the trend line, so
            // GenerateMarkers, which returns the trend line's markers, does not include them.
            label382 = CreateLabel(lhjoe.olsmo(44802));
            labelSeries.SeriesEventMarkers.Add(label382);
            label500 = CreateLabel(lhjoe.olsmo(44844));
            labelSeries.SeriesEventMarkers.Add(label500);
            label618 = CreateLabel(lhjoe.olsmo(44858));
            labelSeries.SeriesEventMarkers.Add(label618);
            label1000 = CreateLabel(lhjoe.olsmo(44849));
            labelSeries.SeriesEventMarkers.Add(label1000);
        }
        /// <summary>
        /// Creates a new event marker for this drawing tool.
        /// </summary>
        /// <param name="text">
        /// The string to be shown in the event marker.
        /// </param>
        /// <returns>
        /// Series event marker with the required features.
        /// </returns>
        private ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker CreateLabel(string text)
        {
            // The marker is bound to labelSeries, so this method must only run after labelSeries
            // has been created in CreateSeries.
            ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker marker = new ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker(labelSeries);
            // A zero-sized symbol with no border leaves only the text visible, so each label shows
            // as plain text at its level.
            marker.Symbol.BorderWidth = 0;
            marker.Symbol.Width = marker.Symbol.Height = 0;
            marker.Label.Text = text;
            marker.Label.Font.Size = 16;
            marker.Label.Color = this.LabelColor;
            // The marker is placed at its own XValue and YValue, which UpdateArcs fills in with
            // the end point's X and the Y value of each level.
            marker.HorizontalPosition = ElvaRo.WPF.Charting.SeriesEventMarkerHorizontalPosition.AtXValue;
            marker.VerticalPosition = ElvaRo.WPF.Charting.SeriesEventMarkerVerticalPosition.AtYValue;
            // A negative label distance and right alignment shift the text relative to the marker
            // point. This is set once here and never changed by the property callbacks.
            marker.Label.Distance = -15;
            marker.Label.HorizontalAlign = ElvaRo.WPF.Charting.AlignmentHorizontal.Right;
            // The vertical offset is the negated LabelDistance, so the default of 10 gives an
            // Offset.Y of -10. OnLabelDistanceChanged applies the same sign rule.
            marker.Offset.Y = -this.LabelDistance;
            marker.AllowUserInteraction = false;
            marker.Label.AllowUserInteraction = false;
            // The label stays hidden until UpdateArcs has a trend line of nonzero extent to
            // measure from.
            marker.Visible = false;
            return marker;
        }
        /// <summary>
        /// Attaches the drawing tool to the specified chart and creates its series.
        /// </summary>
        /// <param name="chart">
        /// The chart the drawing tool belongs to.
        /// </param>
        internal override void ConfigureForTrader(ElvaRo.WPF.Trader.TradingChart chart)
        {
            // Without a main X axis the method returns before any series is built. HasArcSeries
            // then stays false, and every property change callback becomes a no-op.
            if (chart.xAxisMain == null)
                return;
            base.ConfigureForTrader(chart);
            // CreateSeries passes _chart, _axisX and _axisY to every series it builds, so both
            // axes are assigned before it is called.
            _axisX = _trader.xAxisMain;
            _axisY = this._trader.TraderYAxisFromDrawingTool(this);
            CreateSeries();
        }
        /// <summary>
        /// This drawing tool's event markers.
        /// </summary>
        /// <returns>
        /// The list of series event markers.
        /// </returns>
        internal override System.Collections.Generic.List<ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker> GenerateMarkers()
        {
            return trendLine.SeriesEventMarkers;
        }
        /// <summary>
        /// Disposes the drawing tool.
        /// </summary>
        internal override void ResetDrawingTool()
        {
            // The labels are removed first, because they are removed from labelSeries, which is
            // only disposed at the end. Each block sets its field to null afterwards, so a second
            // call skips every block and only runs the base reset.
            if (this.label382 != null)
            {
                labelSeries.SeriesEventMarkers.Remove(this.label382);
                this.label382.Dispose();
                this.label382 = null;
            }
            if (this.label500 != null)
            {
                labelSeries.SeriesEventMarkers.Remove(this.label500);
                this.label500.Dispose();
                this.label500 = null;
            }
            if (this.label618 != null)
            {
                labelSeries.SeriesEventMarkers.Remove(this.label618);
                this.label618.Dispose();
                this.label618 = null;
            }
            if (this.label1000 != null)
            {
                labelSeries.SeriesEventMarkers.Remove(this.label1000);
                this.label1000.Dispose();
                this.label1000 = null;
            }
            if (this.trendLine != null)
            {
                // The trend line's own markers are cleared before the series is taken off the
                // chart and disposed.
                this.trendLine.SeriesEventMarkers.Clear();
                _chart.FreeformPointLineSeries.Remove(this.trendLine);
                this.trendLine.Dispose();
                this.trendLine = null;
            }
            if (this.arc382 != null)
            {
                _chart.FreeformPointLineSeries.Remove(this.arc382);
                this.arc382.Dispose();
                this.arc382 = null;
            }
            if (this.fillBand382 != null)
            {
                _chart.FreeformPointLineSeries.Remove(this.fillBand382);
                this.fillBand382.Dispose();
                this.fillBand382 = null;
            }
            if (this.fillBand500 != null)
            {
                _chart.FreeformPointLineSeries.Remove(this.fillBand500);
                this.fillBand500.Dispose();
                this.fillBand500 = null;
            }
            if (this.fillBand618 != null)
            {
                _chart.FreeformPointLineSeries.Remove(this.fillBand618);
                this.fillBand618.Dispose();
                this.fillBand618 = null;
            }
            if (this.arc500 != null)
            {
                _chart.FreeformPointLineSeries.Remove(this.arc500);
                this.arc500.Dispose();
                this.arc500 = null;
            }
            if (this.arc618 != null)
            {
                _chart.FreeformPointLineSeries.Remove(this.arc618);
                this.arc618.Dispose();
                this.arc618 = null;
            }
            if (this.arc1000 != null)
            {
                _chart.FreeformPointLineSeries.Remove(this.arc1000);
                this.arc1000.Dispose();
                this.arc1000 = null;
            }
            // labelSeries goes last, after its four markers have already been removed from it and
            // disposed above.
            if (this.labelSeries != null)
            {
                _chart.StockSeries.Remove(this.labelSeries);
                this.labelSeries.Dispose();
                this.labelSeries = null;
            }
            // The base reset runs only after this tool has released all the series it created.
            base.ResetDrawingTool();
        }
        /// <summary>
        /// Updates the style and/or settings of this drawing tool, and adjusts the chart to reflect these changes.
        /// </summary>
        internal override void SetDisplayPoints()
        {
            // The property callbacks also call this method, which means any change to line width,
            // label distance, FullCircle or Magnetic reruns UpdateStyle.
            this.PerformToolAction(this.UpdateStyle);
        }
        /// <summary>
        /// Updates the trend line from the positions of the control points.
        /// </summary>
        /// <param name="values">
        /// Vertical points in main segment data.
        /// </param>
        internal void CalculatePoints(double[] values)
        {
            // The control point Y values are the fallback. A value from the array replaces a Y
            // only when the control point's X lies within the array's index range.
            ControlPoint start = ControlPoints[0];
            ControlPoint end = ControlPoints[1];
            this.startY = start.Y;
            this.endY = end.Y;
            if (values != null)
            {
                // Take a 10-element array as an example. A start X of 3.4 reads values[3], while X
                // of -0.2 or 9.4 falls outside 0 to 9 and keeps the control point's Y.
                // System.Math.Round rounds halves to even, so 2.5 reads values[2] and 3.5 reads
                // values[4].
                if (start.X >= 0 && start.X <= values.Length - 1)
                    startY = values[(int)System.Math.Round(start.X)];
                if (end.X >= 0 && end.X <= values.Length - 1)
                    endY = values[(int)System.Math.Round(end.X)];
            }
            // X always comes from the control points unchanged; only the Y values can be replaced
            // from the array.
            this.startX = this.ControlPoints[0].X;
            this.endX = this.ControlPoints[1].X; ;
            this.trendLine.Points = new ElvaRo.WPF.Charting.SeriesPoint[] { new ElvaRo.WPF.Charting.SeriesPoint(startX, startY), new ElvaRo.WPF.Charting.SeriesPoint(this.endX, this.endY) };
            // The trend line points are set first, and then the arcs are rebuilt from the startX
            // to endY fields just written.
            UpdateArcs();
        }
        /// <summary>
        /// Updates the Fibonacci arcs.
        /// </summary>
        internal void UpdateArcs()
        {
            // BeginUpdate and EndUpdate bracket all the marker, clip and label changes below, so
            // they are applied as one batch.
            this._trader.BeginUpdate();
            // The distance is measured in pixel coordinates because the marker widths, heights and
            // border widths set below are pixel sizes. The X and Y axes use unrelated value units,
            // so a distance in values would mix them.
            this.startCoordX = _axisX.ValueToCoord(this.startX, false);
            this.startCoordY = _axisY.ValueToCoord(this.startY, false);
            this.endCoordX = _axisX.ValueToCoord(this.endX, false);
            this.endCoordY = _axisY.ValueToCoord(this.endY, false);
            // Example: a start at pixel (100, 300) and an end at (400, 700) give dx 300 and dy
            // 400, so the length is 500.
            double length = System.Math.Sqrt(System.Math.Pow(this.endCoordX - this.startCoordX, 2) + System.Math.Pow(endCoordY - this.startCoordY, 2));
            // The marker size is a diameter: the radius is the level times length, minus
            // LineWidth, and then doubled. With length 500 and LineWidth 2, this gives (191 - 2) *
            // 2 = 378.
            arc382.PointStyle.Width = arc382.PointStyle.Height = (float)((length * 0.382 - LineWidth) * 2);
            // Every arc and band is a single point at the trend line's end point, so all the
            // circles share that centre.
            arc382.Points = new ElvaRo.WPF.Charting.SeriesPoint[] { new ElvaRo.WPF.Charting.SeriesPoint(endX, endY) };
            // UpdateClipping reads PointStyle.Height and the stored pixel coordinates, so it must
            // run after the size has been set and after the coordinates above have been computed.
            UpdateClipping(this.arc382);
            // Unlike the arcs, the bands use the full level radius with no LineWidth subtracted.
            // With length 500 this gives a diameter of 382.
            fillBand382.PointStyle.Width = fillBand382.PointStyle.Height = (float)(length * 0.382 * 2);
            // The band's thickness is its border width: 500 * 0.119 - 2 = 57.5 pixels in the
            // example.
            fillBand382.PointStyle.BorderWidth = (float)(length * 0.119 - LineWidth);
            fillBand382.Points = new ElvaRo.WPF.Charting.SeriesPoint[] { new ElvaRo.WPF.Charting.SeriesPoint(endX, endY) };
            this.UpdateClipping(this.fillBand382);
            // The 50% band has a diameter of 500 and a border of 500 * 0.118 - 2 = 57 in the
            // example. 0.118 is the gap between the 0.382 and 0.5 levels, as well as between 0.5
            // and 0.618.
            fillBand500.PointStyle.Width = fillBand500.PointStyle.Height = (float)(length * 0.5 * 2);
            fillBand500.PointStyle.BorderWidth = (float)(length * 0.118 - LineWidth);
            fillBand500.Points = new ElvaRo.WPF.Charting.SeriesPoint[] { new ElvaRo.WPF.Charting.SeriesPoint(endX, endY) };
            UpdateClipping(this.fillBand500);
            // The 61.8% band has a diameter of 618 and a border of 500 * 0.382 - 2 = 189 in the
            // example. 0.382 is the gap between the 0.618 and 1.0 levels.
            fillBand618.PointStyle.Width = fillBand618.PointStyle.Height = (float)(length * 0.618 * 2);
            fillBand618.PointStyle.BorderWidth = (float)(length * 0.382 - LineWidth);
            fillBand618.Points = new ElvaRo.WPF.Charting.SeriesPoint[] { new ElvaRo.WPF.Charting.SeriesPoint(endX, endY) };
            UpdateClipping(fillBand618);
            // In the example this gives (250 - 2) * 2 = 496 for the 50% arc. The next two give
            // (309 - 2) * 2 = 614 and (500 - 2) * 2 = 996.
            arc500.PointStyle.Width = arc500.PointStyle.Height = (float)((length * 0.5 - LineWidth) * 2);
            arc500.Points = new ElvaRo.WPF.Charting.SeriesPoint[] { new ElvaRo.WPF.Charting.SeriesPoint(endX, endY) };
            UpdateClipping(arc500);
            arc618.PointStyle.Width = arc618.PointStyle.Height = (float)((length * 0.618 - LineWidth) * 2);
            arc618.Points = new ElvaRo.WPF.Charting.SeriesPoint[] { new ElvaRo.WPF.Charting.SeriesPoint(endX, endY) };
            UpdateClipping(arc618);
            arc1000.PointStyle.Width = arc1000.PointStyle.Height = (float)((length - LineWidth) * 2);
            arc1000.Points = new ElvaRo.WPF.Charting.SeriesPoint[] { new ElvaRo.WPF.Charting.SeriesPoint(endX, endY) };
            this.UpdateClipping(this.arc1000);
            // When start and end coincide, the length is zero and there is nothing to place the
            // labels on. In that case they keep their last position and visibility.
            if (startX != this.endX || this.startY != this.endY)
            {
                // The labels go up or down from the end point, towards the side where the start
                // lies in pixel coordinates. With start Y 300 and end Y 700, direction is -1, so
                // the coordinates run from 700 back towards 300.
                int direction = this.startCoordY < this.endCoordY ? -1 : 1;
                // All four labels share the end point's X value, so they line up on one vertical
                // through the centre.
                label382.XValue = label500.XValue = label618.XValue = label1000.XValue = endX;
                // Each level's pixel position is converted back to an axis value. In the example
                // the four pixel rows are 700 - 191 = 509, 450, 391 and 200.
                _axisY.CoordToValue((float)(this.endCoordY + length * 0.382 * direction), out double value, false);
                label382.YValue = value;
                _axisY.CoordToValue((float)(this.endCoordY + length * 0.5 * direction), out value, false);
                label500.YValue = value;
                _axisY.CoordToValue((float)(this.endCoordY + length * 0.618 * direction), out value, false);
                label618.YValue = value;
                _axisY.CoordToValue((float)(this.endCoordY + length * direction), out value, false);
                this.label1000.YValue = value;
                // All four labels are always shown together, so checking label382 alone is enough
                // to know whether any of them is hidden.
                if (!label382.Visible)
                    label618.Visible = label1000.Visible = label500.Visible = label382.Visible = true;
            }
            // This closes the BeginUpdate at the top of the method, and no return sits between the
            // two calls.
            _trader.EndUpdate();
        }
        /// <summary>
        /// Clips the specified arc to a half circle unless full circles are shown.
        /// </summary>
        /// <param name="arc">
        /// Specified arc.
        /// </param>
        internal void UpdateClipping(ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries arc)
        {
            // Existing clip areas are removed first, so switching FullCircle on leaves the whole
            // circle drawn and no earlier clip remains.
            arc.SetClipAreas(null);
            if (!this.FullCircle)
            {
                // Converting the marker height plus LineWidth and converting pixel 0 in the same
                // mode, then taking the difference, turns a pixel span into a value span. With a
                // 378 diameter and LineWidth 2, this converts 380 pixels.
                _axisY.CoordToValue((float)(arc.PointStyle.Height + this.LineWidth), out double heightValue, true);
                _axisY.CoordToValue(0, out double zeroValue, true);
                // The span starts at endY, the centre, and reaches across one half of the circle.
                // Which half depends on whether the end lies below or above the start in pixel
                // coordinates.
                if (this.endCoordY > this.startCoordY)
                {
                    // A negative span is added below endY, so the lower bound comes first. For
                    // example, endY 100 and a span of -5 give the clip range 95 to 100.
                    if (heightValue - zeroValue < 0)
                        arc.SetClipAreas(new ElvaRo.WPF.Charting.ClipAreaList { new ElvaRo.WPF.Charting.ClipArea(endY + (heightValue - zeroValue), endY, ElvaRo.WPF.Charting.ClipDirection.Horizontal) });
                    else
                        arc.SetClipAreas(new ElvaRo.WPF.Charting.ClipAreaList { new ElvaRo.WPF.Charting.ClipArea(endY, endY + (heightValue - zeroValue), ElvaRo.WPF.Charting.ClipDirection.Horizontal) });
                }
                else
                {
                    // This branch mirrors the one above by subtracting the span, so in both
                    // branches the first clip bound is always the smaller one.
                    if (heightValue - zeroValue < 0)
                        arc.SetClipAreas(new ElvaRo.WPF.Charting.ClipAreaList { new ElvaRo.WPF.Charting.ClipArea(endY, endY - (heightValue - zeroValue), ElvaRo.WPF.Charting.ClipDirection.Horizontal) });
                    else
                        arc.SetClipAreas(new ElvaRo.WPF.Charting.ClipAreaList { new ElvaRo.WPF.Charting.ClipArea(endY - (heightValue - zeroValue), endY, ElvaRo.WPF.Charting.ClipDirection.Horizontal) });
                }
            }
        }
        /// <summary>
        /// Updates the fill and border colors of the arcs.
        /// </summary>
        internal void UpdateFibonacciColors()
        {
            // This repeats the colours chosen in CreateSeries for the current FillEnabled and
            // LineColor. Band visibility is not changed here; OnFillEnabledChanged handles it.
            arc382.PointStyle.Color1 = this.FillEnabled ? System.Windows.Media.Color.FromArgb(40, 250, 200, 50) : System.Windows.Media.Color.FromArgb(0, 0, 0, 0);
            arc382.PointStyle.BorderColor = this.LineColor;
            fillBand382.PointStyle.Color1 = System.Windows.Media.Color.FromArgb(0, 0, 0, 0);
            fillBand382.PointStyle.BorderColor = System.Windows.Media.Color.FromArgb(40, 100, 250, 50);
            fillBand500.PointStyle.Color1 = System.Windows.Media.Color.FromArgb(0, 0, 0, 0);
            fillBand500.PointStyle.BorderColor = System.Windows.Media.Color.FromArgb(40, 50, 250, 250);
            fillBand618.PointStyle.Color1 = System.Windows.Media.Color.FromArgb(0, 0, 0, 0);
            fillBand618.PointStyle.BorderColor = System.Windows.Media.Color.FromArgb(40, 50, 100, 250);
            arc500.PointStyle.Color1 = System.Windows.Media.Color.FromArgb(0, 0, 0, 0);
            arc500.PointStyle.BorderColor = this.LineColor;
            arc618.PointStyle.Color1 = System.Windows.Media.Color.FromArgb(0, 0, 0, 0);
            arc618.PointStyle.BorderColor = this.LineColor;
            arc1000.PointStyle.Color1 = System.Windows.Media.Color.FromArgb(0, 0, 0, 0);
            arc1000.PointStyle.BorderColor = this.LineColor;
        }
        /// <summary>
        /// Gets or sets the color of the trend line and the arcs.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the color of the trend line and the arcs.")]
        public System.Windows.Media.Color LineColor
        {
            get { return (System.Windows.Media.Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }
        /// <summary>
        /// Gets or sets the width of the trend line and the arcs.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the width of the trend line and the arcs.")]
        [System.ComponentModel.DefaultValue(2.0)]
        public double LineWidth
        {
            // LineWidth is used both as the arcs' border width and as the amount subtracted from
            // each arc's radius in UpdateArcs. A width of 0 puts each arc exactly at its level
            // radius.
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }
        /// <summary>
        /// Show colored fills between the Fibonacci arcs. If disabled, only the arcs are visible.
        /// </summary>
        [System.ComponentModel.Description("Show colored fills between the Fibonacci arcs. If disabled, only the arcs are visible.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool FillEnabled
        {
            get { return (bool)GetValue(FillEnabledProperty); }
            set { SetValue(FillEnabledProperty, value); }
        }
        /// <summary>
        /// Gets or sets the color of the labels.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the color of the labels.")]
        public System.Windows.Media.Color LabelColor
        {
            get { return (System.Windows.Media.Color)GetValue(LabelColorProperty); }
            set { SetValue(LabelColorProperty, value); }
        }
        /// <summary>
        /// Label distance to the arc lines in pixels.
        /// </summary>
        [System.ComponentModel.Description("Label distance to the arc lines in pixels.")]
        [System.ComponentModel.DefaultValue(10)]
        public int LabelDistance
        {
            // The label offset uses the negated value of this pixel distance, in CreateLabel as
            // well as in OnLabelDistanceChanged.
            get { return (int)GetValue(LabelDistanceProperty); }
            set { SetValue(LabelDistanceProperty, value); }
        }
        /// <summary>
        /// Show Fibonacci arcs as full circle.
        /// </summary>
        [System.ComponentModel.Description("Show Fibonacci arcs as full circle.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool FullCircle
        {
            get { return (bool)GetValue(FullCircleProperty); }
            set { SetValue(FullCircleProperty, value); }
        }
        /// <summary>
        /// Fibonacci Arc is attached to the nearest OHLC-data value in vertical direction.
        /// </summary>
        [System.ComponentModel.Description("Fibonacci Arc is attached to the nearest OHLC-data value in vertical direction.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool Magnetic
        {
            // When this is set, UpdateStyle leaves the trend line points untouched, and the Y
            // values come from CalculatePoints instead.
            get { return (bool)GetValue(MagneticProperty); }
            set { SetValue(MagneticProperty, value); }
        }
        /// <summary>
        /// Arc lines are clipped outside the main segment, and not shown on segment indicators.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Description("Arc lines are clipped outside the main segment, and not shown on segment indicators.")]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }
        /// <summary>
        /// Identifies the LineColor dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty LineColorProperty = System.Windows.DependencyProperty.Register(lhjoe.olsmo(44934), typeof(System.Windows.Media.Color), typeof(FibonacciArc), new System.Windows.PropertyMetadata(Definitions.AppearanceSettings.LineSeriesColor, OnLineColorChanged));
        /// <summary>
        /// Identifies the LineWidth dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty LineWidthProperty = System.Windows.DependencyProperty.Register(lhjoe.olsmo(44952), typeof(double), typeof(FibonacciArc), new System.Windows.PropertyMetadata(DefaultLineWidth, OnLineWidthChanged));
        /// <summary>
        /// Identifies the FillEnabled dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty FillEnabledProperty = System.Windows.DependencyProperty.Register(lhjoe.olsmo(44972), typeof(bool), typeof(FibonacciArc), new System.Windows.PropertyMetadata(false, OnFillEnabledChanged));
        /// <summary>
        /// Identifies the LabelColor dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty LabelColorProperty = System.Windows.DependencyProperty.Register(lhjoe.olsmo(45017), typeof(System.Windows.Media.Color), typeof(FibonacciArc), new System.Windows.PropertyMetadata(Definitions.AppearanceSettings.AxisLabelsColor, OnLabelColorChanged));
        /// <summary>
        /// Identifies the LabelDistance dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty LabelDistanceProperty = System.Windows.DependencyProperty.Register(lhjoe.olsmo(45036), typeof(int), typeof(FibonacciArc), new System.Windows.PropertyMetadata(10, OnLabelDistanceChanged));
        /// <summary>
        /// Identifies the FullCircle dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty FullCircleProperty = System.Windows.DependencyProperty.Register(lhjoe.olsmo(53311), typeof(bool), typeof(FibonacciArc), new System.Windows.PropertyMetadata(false, OnFullCircleChanged));
        /// <summary>
        /// Identifies the Magnetic dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty MagneticProperty = System.Windows.DependencyProperty.Register(lhjoe.olsmo(53322), typeof(bool), typeof(FibonacciArc), new System.Windows.PropertyMetadata(false, OnMagneticChanged));
        /// <summary>
        /// Identifies the LimitYToStackSegment dependency property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty LimitYToStackSegmentProperty = System.Windows.DependencyProperty.Register(lhjoe.olsmo(53341), typeof(bool), typeof(FibonacciArc), new System.Windows.PropertyMetadata(false, OnLimitYToStackSegmentChanged));
        /// <summary>
        /// Updates the visibility of the control points and the trend line, and recalculates the arcs.
        /// </summary>
        private void UpdateStyle()
        {
            // The show and hide rules depend on the order of the two control points: index 0 is
            // the start and index 1 is the end.
            ControlPoint start = ControlPoints[0];
            ControlPoint end = ControlPoints[1];
            if (_drawinPhase == UserInputState.FIRST_LEFT_MOUSE)
            {
                // During the first mouse phase, the control points and the trend line are all
                // hidden.
                start.Visible = false;
                end.Visible = false;
                trendLine.Visible = false;
            }
            else if (_drawinPhase == UserInputState.SENT_TWO_POINTS)
            {
                // Once two points have been sent, only the start handle and the line are shown. In
                // every other phase both handles are shown.
                start.Visible = true;
                end.Visible = false;
                trendLine.Visible = true;
            }
            else
            {
                start.Visible = true;
                end.Visible = true;
                trendLine.Visible = true;
            }
            // Equal start and end points give a zero-length line, so nothing is recalculated until
            // the two points differ.
            if (start.X != end.X || start.Y != end.Y)
            {
                // In magnetic mode the trend line points are left alone here. The snapped Y values
                // come from CalculatePoints instead, and overwriting them with raw control point positions
                // would undo the snap.
                if (!this.Magnetic)
                {
                    startX = start.X;
                    startY = start.Y;
                    endX = end.X;
                    this.endY = end.Y;
                    trendLine.Points = new ElvaRo.WPF.Charting.SeriesPoint[] { new ElvaRo.WPF.Charting.SeriesPoint(startX, startY), new ElvaRo.WPF.Charting.SeriesPoint(endX, this.endY) };
                }
                // Recalculation is handed to Update with the Calculations flag, and only after the
                // trend line points are current.
                this.Update(DrawingToolsUpdateFlags.Calculations);
            }
        }
        /// <summary>
        /// Tells whether the arc series have been created.
        /// </summary>
        private bool HasArcSeries()
        {
            // All seven series are created in CreateSeries and set to null in ResetDrawingTool.
            // This check is therefore false before ConfigureForTrader and after a reset, which is
            // why every change callback below starts with it.
            return arc382 != null && fillBand382 != null && fillBand500 != null && fillBand618 != null && arc500 != null && arc618 != null && arc1000 != null;
        }
        private static void OnLineColorChanged(System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Every callback follows the same pattern: cast the sender, return if the series are
            // missing, and apply the change inside PerformToolAction.
            FibonacciArc arc = (FibonacciArc)sender;
            if (!arc.HasArcSeries())
                return;
            arc.PerformToolAction(() =>
            {
                // The new colour is read from e.NewValue, and only the four arcs and the trend
                // line are recoloured. The fill bands keep their fixed border colours.
                ElvaRo.WPF.Trader.Routines.ChartRoutines.UpdateLineAndControlPointStyle(arc.trendLine, arc.LineWidth, (System.Windows.Media.Color)e.NewValue);
                arc.arc382.PointStyle.BorderColor = arc.arc500.PointStyle.BorderColor = arc.arc618.PointStyle.BorderColor = arc.arc1000.PointStyle.BorderColor = (System.Windows.Media.Color)e.NewValue;
            });
        }
        private static void OnLineWidthChanged(System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            FibonacciArc arc = (FibonacciArc)sender;
            if (!arc.HasArcSeries())
                return;
            arc.PerformToolAction(() =>
            {
                ElvaRo.WPF.Trader.Routines.ChartRoutines.UpdateLineAndControlPointStyle(arc.trendLine, (double)e.NewValue, arc.LineColor);
                // The border width is set right away, but the arc and band sizes also subtract
                // LineWidth, so SetDisplayPoints is called to start a recalculation.
                arc.arc382.PointStyle.BorderWidth = arc.arc500.PointStyle.BorderWidth = arc.arc618.PointStyle.BorderWidth = arc.arc1000.PointStyle.BorderWidth = (float)(double)e.NewValue;
                arc.SetDisplayPoints();
            });
        }
        private static void OnFillEnabledChanged(System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            FibonacciArc arc = (FibonacciArc)sender;
            if (!arc.HasArcSeries())
                return;
            arc.PerformToolAction(() =>
            {
                // This makes the same fill choice as CreateSeries and UpdateFibonacciColors, and
                // it also shows or hides the three bands.
                arc.arc382.PointStyle.Color1 = (bool)e.NewValue ? System.Windows.Media.Color.FromArgb(40, 250, 200, 50) : System.Windows.Media.Color.FromArgb(0, 0, 0, 0);
                arc.fillBand382.Visible = arc.fillBand500.Visible = arc.fillBand618.Visible = (bool)e.NewValue;
            });
        }
        private static void OnLabelColorChanged(System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            FibonacciArc arc = (FibonacciArc)sender;
            if (!arc.HasArcSeries())
                return;
            arc.PerformToolAction(() =>
            {
                // All four labels change colour together; no relayout is needed because their
                // positions do not depend on colour.
                arc.label382.Label.Color = arc.label500.Label.Color = arc.label618.Label.Color = arc.label1000.Label.Color = (System.Windows.Media.Color)e.NewValue;
            });
        }
        private static void OnLabelDistanceChanged(System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            FibonacciArc arc = (FibonacciArc)sender;
            if (!arc.HasArcSeries())
                return;
            arc.PerformToolAction(() =>
            {
                // The offset is set negated, like in CreateLabel, and SetDisplayPoints then reruns
                // UpdateStyle.
                arc.label382.Offset.Y = arc.label500.Offset.Y = arc.label618.Offset.Y = arc.label1000.Offset.Y = -(int)e.NewValue;
                arc.SetDisplayPoints();
            });
        }
        private static void OnFullCircleChanged(System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            FibonacciArc arc = (FibonacciArc)sender;
            if (!arc.HasArcSeries())
                return;
            // Nothing is changed directly here. Clipping depends on FullCircle, so the tool is
            // sent back through SetDisplayPoints to recalculate.
            arc.PerformToolAction(() => arc.SetDisplayPoints());
        }
        private static void OnMagneticChanged(System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            FibonacciArc arc = (FibonacciArc)sender;
            if (!arc.HasArcSeries())
                return;
            // Switching Magnetic only changes whether UpdateStyle copies the raw control point
            // positions, so the same SetDisplayPoints pass applies.
            arc.PerformToolAction(() => arc.SetDisplayPoints());
        }
        private static void OnLimitYToStackSegmentChanged(System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            FibonacciArc arc = (FibonacciArc)sender;
            if (!arc.HasArcSeries())
                return;
            arc.PerformToolAction(() =>
            {
                // The same nine series that CreateSeries set in one chain are updated here, always
                // all to the same new value.
                arc.trendLine.LimitYToStackSegment = arc.labelSeries.LimitYToStackSegment = (bool)e.NewValue;
                arc.arc382.LimitYToStackSegment = (bool)e.NewValue;
                arc.fillBand382.LimitYToStackSegment = (bool)e.NewValue;
                arc.fillBand500.LimitYToStackSegment = (bool)e.NewValue;
                arc.fillBand618.LimitYToStackSegment = (bool)e.NewValue;
                arc.arc500.LimitYToStackSegment = arc.arc618.LimitYToStackSegment = arc.arc1000.LimitYToStackSegment = (bool)e.NewValue;
            });
        }
    }
}
