/*
 * Draws a date-range measurement on a trading chart: two control points span a rectangle made of
 * vertical start and end lines, a horizontal middle line, an optional filled polygon and a text
 * label. _addTo binds the axes and builds every chart object. UpdateCalc moves the shapes to the
 * control points and writes the label from the bar dates and volumes. Property setters store their
 * value and, once the series exist, push it to the chart through deferred _beginConstruct actions.
 * _updateLayout drives visibility by tool state, and _dispose removes everything from the view;
 * _addTo must run before UpdateCalc, GetEventMarkers or UpdateVisibility, which all use the
 * series.
 */
namespace ElvaRo.WinForms.Trader.DrawingTools
{
    public class DateRange : ElvaRo.WinForms.Trader.DrawingTools.DrawingTool
    {
        /// <summary>
        /// Vertical line at the start X, running from the start Y to the end Y; it also holds the
        /// tool's event markers, and both control points bind to it.
        /// </summary>
        internal ElvaRo.WinForms.Charting.SeriesXY.FreeformPointLineSeries _startLine;

        /// <summary>
        /// Horizontal line at the mean of the two Y values, reaching from start X to end X.
        /// </summary>
        internal ElvaRo.WinForms.Charting.SeriesXY.FreeformPointLineSeries _middleLine;

        internal ElvaRo.WinForms.Charting.SeriesXY.FreeformPointLineSeries _endLine;

        /// <summary>
        /// Rectangle with the two control points as opposite corners; shown only when FillEnabled
        /// is true and the tool is past the Start state.
        /// </summary>
        internal ElvaRo.WinForms.Charting.SeriesXY.PolygonSeries _area;

        /// <summary>
        /// Text box for the time span, bar count and volume sum built by UpdateCalc.
        /// </summary>
        internal ElvaRo.WinForms.Charting.Annotations.AnnotationXY _label;

        private const double DefaultLineWidth = 2d;

        /// <summary>
        /// Backing field for LimitYToStackSegment; it is copied onto all four series when they are
        /// created and again whenever the property changes.
        /// </summary>
        internal bool _limitYToStackSegment;

        internal System.Drawing.Color _lineColor = ElvaRo.WinForms.Trader.Definitions.AppearanceSettings.LineSeriesColor;

        internal System.Drawing.Color _areaColor = ElvaRo.WinForms.Trader.Definitions.AppearanceSettings.DrawingToolFillColor;

        internal double _lineWidth = DefaultLineWidth;

        internal bool _fillEnabled = true;

        public DateRange()
            : base()
        {
            // These run before _addTo, so the series are still null and the setters only write the
            // backing fields.
            this.LineColor = ElvaRo.WinForms.Trader.Definitions.AppearanceSettings.LineSeriesColor;
            this.AreaColor = ElvaRo.WinForms.Trader.Definitions.AppearanceSettings.DrawingToolFillColor;
        }

        /// <summary>
        /// Builds the three lines, the polygon and the label on the current view and axes, so
        /// _view, _xAxis and _yAxis must already be set. Each object is tagged with this tool,
        /// takes no user interaction, stays out of the legend and is excluded from auto-fit. The
        /// two control points are added in start, end order, which UpdateCalc and UpdateVisibility
        /// rely on when they index them as 0 and 1.
        /// </summary>
        private void CreateSeries()
        {
            this._startLine = new ElvaRo.WinForms.Charting.SeriesXY.FreeformPointLineSeries(this._view, this._xAxis, this._yAxis);
            this._startLine.Tag = this;
            this._startLine.AllowUserInteraction = false;
            this._startLine.ShowInLegendBox = false;
            this._startLine.IncludeInAutoFit = false;
            this._view.FreeformPointLineSeries.Add(this._startLine);
            this._middleLine = new ElvaRo.WinForms.Charting.SeriesXY.FreeformPointLineSeries(this._view, this._xAxis, this._yAxis);
            this._middleLine.Tag = this;
            this._middleLine.AllowUserInteraction = false;
            this._middleLine.ShowInLegendBox = false;
            this._middleLine.IncludeInAutoFit = false;
            this._view.FreeformPointLineSeries.Add(this._middleLine);
            this._endLine = new ElvaRo.WinForms.Charting.SeriesXY.FreeformPointLineSeries(this._view, this._xAxis, this._yAxis);
            this._endLine.Tag = this;
            this._endLine.AllowUserInteraction = false;
            this._endLine.ShowInLegendBox = false;
            this._endLine.IncludeInAutoFit = false;
            this._view.FreeformPointLineSeries.Add(this._endLine);
            // The chained assignment copies the tool's current setting onto all three lines at
            // once.
            this._startLine.LimitYToStackSegment = this._middleLine.LimitYToStackSegment = this._endLine.LimitYToStackSegment = this.LimitYToStackSegment;
            this._area = new ElvaRo.WinForms.Charting.SeriesXY.PolygonSeries(this._view, this._xAxis, this._yAxis);
            this._area.Tag = this;
            this._area.AllowUserInteraction = false;
            this._area.BorderVisible = false;
            this._area.Fill.GradientFill = ElvaRo.WinForms.Charting.GradientFill.Solid;
            this._area.Fill.Color = this.AreaColor;
            this._area.ShowInLegendBox = false;
            this._area.IncludeInAutoFit = false;
            this._area.LimitYToStackSegment = this.LimitYToStackSegment;
            this._view.PolygonSeries.Add(this._area);
            this._label = new ElvaRo.WinForms.Charting.Annotations.AnnotationXY(this._view, this._xAxis, this._yAxis);
            this._label.Tag = this;
            this._label.AllowUserInteraction = false;
            this._label.Shadow.Visible = false;
            this._label.BorderLineStyle.Color = this.LineColor;
            this._label.Fill.GradientFill = ElvaRo.WinForms.Charting.GradientFill.Solid;
            this._label.Fill.Color = ElvaRo.WinForms.Trader.Definitions.AppearanceSettings.BackgroundColor;
            this._label.AutoSizePadding = 4;
            this._label.TextStyle.Color = ElvaRo.WinForms.Trader.Definitions.AppearanceSettings.AxisLabelsColor;
            this._label.Text = "";
            this._label.Style = ElvaRo.WinForms.Charting.AnnotationStyle.Rectangle;
            this._label.Anchor.SetValues(0.5, 0);
            this._label.LocationCoordinateSystem = ElvaRo.WinForms.Charting.CoordinateSystem.RelativeCoordinatesToTarget;
            // The label stays hidden until UpdateVisibility finds the two control points apart.
            this._label.Visible = false;
            this._view.Annotations.Add(this._label);
            ControlPoint startPoint, endPoint;
            startPoint = new ControlPoint();
            // Both control points are bound with the start line, which also holds the event
            // markers returned by GetEventMarkers.
            startPoint.Init(this, this._startLine);
            endPoint = new ControlPoint();
            endPoint.Init(this, this._startLine);
            this._controlPoints.Add(startPoint);
            this._controlPoints.Add(endPoint);
            // The stored width is a double and is cast to float for the line styling.
            ElvaRo.WinForms.Trader.Routines.ChartRoutines.UpdateLineAndControlPointStyle(this._startLine, (float)this.LineWidth, this.LineColor);
            ElvaRo.WinForms.Trader.Routines.ChartRoutines.UpdateLineAndControlPointStyle(this._middleLine, (float)this.LineWidth, this.LineColor);
            ElvaRo.WinForms.Trader.Routines.ChartRoutines.UpdateLineAndControlPointStyle(this._endLine, (float)this.LineWidth, this.LineColor);
        }

        /// <summary>
        /// Base setup comes first, then the shared x axis and the y axis chosen by the owner for
        /// this tool; CreateSeries must come last because it passes these axes to every series it
        /// makes.
        /// </summary>
        internal override void _addTo(ElvaRo.WinForms.Trader.TradingChart chart)
        {
            base._addTo(chart);
            this._xAxis = this._owner._xAxis;
            this._yAxis = this._owner.GetIndicatorOwner(this);
            this.CreateSeries();
        }

        /// <summary>
        /// Returns the list owned by the start line, so it is only available after _addTo.
        /// </summary>
        internal override System.Collections.Generic.List<ElvaRo.WinForms.Charting.EventMarkers.SeriesEventMarker> GetEventMarkers()
        {
            return this._startLine.SeriesEventMarkers;
        }

        internal override void _dispose()
        {
            // Each part is checked for null, so this runs even if _addTo never did, and a second
            // call does nothing; the nulled fields also make later property setters skip their
            // chart updates.
            if (this._startLine != null)
            {
                // Event markers are cleared before the start line leaves the view.
                this._startLine.SeriesEventMarkers.Clear(); this._view.FreeformPointLineSeries.Remove(this._startLine); this._startLine.Dispose(); this._startLine = null;
            }

            if (this._middleLine != null)
            {
                this._view.FreeformPointLineSeries.Remove(this._middleLine); this._middleLine.Dispose(); this._middleLine = null;
            }

            if (this._endLine != null)
            {
                this._view.FreeformPointLineSeries.Remove(this._endLine); this._endLine.Dispose(); this._endLine = null;
            }

            if (this._area != null)
            {
                this._view.PolygonSeries.Remove(this._area); this._area.Dispose(); this._area = null;
            }

            if (this._label != null)
            {
                this._view.Annotations.Remove(this._label); this._label.Dispose(); this._label = null;
            }

            base._dispose();
        }

        internal override void _updateLayout()
        {
            // Visibility is applied through _beginConstruct rather than directly.
            this._beginConstruct(new System.Action(this.UpdateVisibility));
        }

        /// <summary>
        /// Repositions every shape from the control points and rebuilds the label. values is used
        /// only for its length; dates give the time span, and volumes are summed over the bars the
        /// range covers.
        /// </summary>
        internal void UpdateCalc(double[] values, System.DateTime[] dates, double[] volumes)
        {
            // X values are rounded to whole bar positions, e.g. 4.6 becomes 5, so the vertical
            // lines sit on bars; Y values are used as they are.
            double startX = System.Math.Round(this.ControlPoints[0].X);
            double endX = System.Math.Round(this.ControlPoints[1].X);
            double startY = this.ControlPoints[0].Y;
            double endY = this.ControlPoints[1].Y;
            this._startLine.Points = new ElvaRo.WinForms.Charting.SeriesPoint[] { new ElvaRo.WinForms.Charting.SeriesPoint(startX, startY), new ElvaRo.WinForms.Charting.SeriesPoint(startX, endY) };
            this._middleLine.Points = new ElvaRo.WinForms.Charting.SeriesPoint[] { new ElvaRo.WinForms.Charting.SeriesPoint(startX, (startY + endY) / 2d), new ElvaRo.WinForms.Charting.SeriesPoint(endX, (startY + endY) / 2d) };
            this._endLine.Points = new ElvaRo.WinForms.Charting.SeriesPoint[] { new ElvaRo.WinForms.Charting.SeriesPoint(endX, startY), new ElvaRo.WinForms.Charting.SeriesPoint(endX, endY) };
            this._area.Points = new ElvaRo.WinForms.Charting.PointDouble2D[] { new ElvaRo.WinForms.Charting.PointDouble2D(startX, startY), new ElvaRo.WinForms.Charting.PointDouble2D(endX, startY), new ElvaRo.WinForms.Charting.PointDouble2D(endX, endY), new ElvaRo.WinForms.Charting.PointDouble2D(startX, endY) };
            // The label sits at the horizontal centre of the range, at the lower of the two Y
            // values.
            this._label.LocationAxisValues.SetValues((startX + endX) / 2d, System.Math.Min(startY, endY));
            int barCount = 0;
            double volumeSum = 0d;
            // "%" and a bar count of 0 remain when there is no data or the range lies wholly
            // outside it.
            string rangeText = "%";
            string volumeText;
            int minIndex, maxIndex, firstIndex, lastIndex;
            double totalSpanMs;
            System.DateTime firstDate, lastDate;
            double spanMs, rounded;
            if (values != null)
            {
                // Index bounds are ordered so dragging right-to-left gives the same result, then
                // clamped to the data. E.g. startX -3, endX 12 with 10 values gives firstIndex 0,
                // lastIndex 9.
                minIndex = (int)System.Math.Min(startX, endX);
                maxIndex = (int)System.Math.Max(startX, endX);
                firstIndex = minIndex < 0 ? 0 : minIndex;
                lastIndex = maxIndex > values.Length - 1 ? values.Length - 1 : maxIndex;
                // Proceeds only when the range overlaps the data and dates match values in length;
                // e.g. maxIndex -1 skips everything.
                if (values.Length > 0 && maxIndex >= 0 && minIndex <= values.Length - 1 && values.Length == dates.Length)
                {
                    // DateTime ticks are 100 ns, so dividing by 10000 gives milliseconds. The unit
                    // below is chosen by the span of the whole data set, not of the selected
                    // range.
                    totalSpanMs = (dates[dates.Length - 1].Ticks - dates[0].Ticks) / 10000d;
                    firstDate = dates[firstIndex]; lastDate = dates[lastIndex];
                    spanMs = (lastDate.Ticks - firstDate.Ticks) / 10000d;
                    // Whole data under one minute: the selected span is shown in rounded seconds.
                    if (totalSpanMs < 60000d)
                    {
                        rounded = System.Math.Round(spanMs / 1000d); rangeText = rounded.ToString() + "S";
                    }
                    else if (totalSpanMs < 3600000d)
                    {
                        rounded = System.Math.Round(spanMs / 60000d); rangeText = rounded.ToString() + "m";
                    }
                    else if (totalSpanMs < 86400000d)
                    {
                        // Data spanning under a day: e.g. a selected 5,400,000 ms gives 1 hour and
                        // floor(1,800,000 / 60000) = 30 minutes, shown as "1h 30m".
                        double hours = System.Math.Floor(spanMs / 3600000d);
                        double minutes = System.Math.Floor(spanMs % 3600000d / 60000d);
                        rangeText = hours.ToString() + "h " + minutes.ToString() + "m";
                    }
                    else if (totalSpanMs < 864000000d)
                    {
                        // Data spanning under ten days: e.g. 93,780,000 ms gives 1 day, 7,380,000
                        // ms left = 2 hours, 180,000 ms left = 3 minutes, shown as "1D 2h 3m".
                        double days = System.Math.Floor(spanMs / 86400000d);
                        double dayHours = System.Math.Floor(spanMs % 86400000d / 3600000d);
                        double dayMinutes = System.Math.Floor(spanMs % 86400000d % 3600000d / 60000d);
                        rangeText = days.ToString() + "D " + dayHours.ToString() + "h " + dayMinutes.ToString() + "m";
                    }
                    else
                    {
                        // Ten days of data or more: the span is shown in rounded whole days.
                        rounded = System.Math.Round(spanMs / 86400000d); rangeText = rounded.ToString() + "D";
                    }

                    // Both ends are counted, so a range from index 3 to index 7 covers 5 bars.
                    barCount = lastIndex - firstIndex + 1;
                    // Volumes are summed only when they match values in length; otherwise the sum
                    // stays 0.
                    if (volumes != null && values.Length == volumes.Length)
                    {
                        for (int index = firstIndex; index <= lastIndex; index++)
                        {
                            volumeSum += volumes[index];
                        }
                    }
                }
            }

            volumeText = volumeSum.ToString();
            // Both thresholds are strict, so exactly 1,000,000 prints as a plain number;
            // 2,345,678,901 becomes "2.346 B" and 1,500,000 becomes "1.5 m".
            if (volumeSum > 1000000000d)
            {
                rounded = System.Math.Round(volumeSum / 1000000000d, 3); volumeText = rounded.ToString() + " B";
            }
            else if (volumeSum > 1000000d)
            {
                rounded = System.Math.Round(volumeSum / 1000000d, 3); volumeText = rounded.ToString() + " m";
            }

            // Two lines of text: the span with the bar count, then the volume sum.
            this._label.Text = "∆ = " + rangeText + " (" + barCount.ToString() + " bars)\n∑V = " + volumeText;
        }

        [System.ComponentModel.Description("Gets or sets the line color")]
        public System.Drawing.Color LineColor
        {
            get
            {
                return this._lineColor;
            }

            set
            {
                // The value is always stored; the three lines and the label border are restyled
                // only once they exist, in a deferred action that captures the new colour.
                this._lineColor = value;
                if (this._startLine != null && this._middleLine != null && this._endLine != null)
                {
                    this._beginConstruct(new System.Action(() =>
                    {
                        ElvaRo.WinForms.Trader.Routines.ChartRoutines.UpdateLineAndControlPointStyle(this._startLine, this.LineWidth, value);
                        ElvaRo.WinForms.Trader.Routines.ChartRoutines.UpdateLineAndControlPointStyle(this._middleLine, this.LineWidth, value);
                        ElvaRo.WinForms.Trader.Routines.ChartRoutines.UpdateLineAndControlPointStyle(this._endLine, this.LineWidth, value);
                        this._label.BorderLineStyle.Color = value;
                    }));
                }
            }
        }

        [System.ComponentModel.Description("Gets or sets the area color of the Date Range.")]
        public System.Drawing.Color AreaColor
        {
            get
            {
                return this._areaColor;
            }

            set
            {
                // The deferred UpdateAreaColor reads the property when it runs, so the latest
                // colour set before then is the one applied.
                this._areaColor = value;
                if (this._area != null)
                {
                    this._beginConstruct(new System.Action(this.UpdateAreaColor));
                }
            }
        }

        [System.ComponentModel.Description("Gets or sets the width of the lines.")]
        [System.ComponentModel.DefaultValue(DefaultLineWidth)]
        public double LineWidth
        {
            get
            {
                return this._lineWidth;
            }

            set
            {
                // Stored first; once the lines exist, all three are restyled with the new width
                // and the current colour.
                this._lineWidth = value;
                if (this._startLine != null && this._middleLine != null && this._endLine != null)
                {
                    this._beginConstruct(new System.Action(() =>
                    {
                        ElvaRo.WinForms.Trader.Routines.ChartRoutines.UpdateLineAndControlPointStyle(this._startLine, value, this.LineColor);
                        ElvaRo.WinForms.Trader.Routines.ChartRoutines.UpdateLineAndControlPointStyle(this._middleLine, value, this.LineColor);
                        ElvaRo.WinForms.Trader.Routines.ChartRoutines.UpdateLineAndControlPointStyle(this._endLine, value, this.LineColor);
                    }));
                }
            }
        }

        [System.ComponentModel.Description("Sets whether the measurement area is colored or not. Use AreaColor to set the color for the area.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool FillEnabled
        {
            get
            {
                return this._fillEnabled;
            }

            set
            {
                this._fillEnabled = value;
                if (this._area != null)
                {
                    // This sets the polygon's visibility directly, whatever the tool's state;
                    // UpdateVisibility applies the state rules again on its next run.
                    this._beginConstruct(new System.Action(() => { this._area.Visible = value; }));
                }
            }
        }

        [System.ComponentModel.Description("Date Range is clipped outside the main segment, and not shown on segment indicators.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get
            {
                return this._limitYToStackSegment;
            }

            set
            {
                this._limitYToStackSegment = value;
                // Applied to the chart only when all four series exist; before that, CreateSeries
                // copies the stored value.
                if (this._startLine != null && this._middleLine != null && this._endLine != null && this._area != null)
                {
                    this._beginConstruct(new System.Action(() =>
                    {
                        this._startLine.LimitYToStackSegment = value;
                        this._middleLine.LimitYToStackSegment = value;
                        this._endLine.LimitYToStackSegment = value;
                        this._area.LimitYToStackSegment = value;
                    }));
                }
            }
        }

        private void UpdateVisibility()
        {
            // Shows parts by tool state: in Start everything is hidden, while Resizing hides only
            // the end control point, and any other state shows both points. In both of those
            // states the polygon follows FillEnabled.
            ControlPoint startPoint = this._controlPoints[0], endPoint = this._controlPoints[1];
            if (this._state == DrawingToolState.Start)
            {
                startPoint.Visible = false; endPoint.Visible = false; this._startLine.Visible = false; this._middleLine.Visible = false; this._endLine.Visible = false; this._area.Visible = false; this._label.Visible = false;
            }
            else if (this._state == DrawingToolState.Resizing)
            {
                startPoint.Visible = true; endPoint.Visible = false; this._startLine.Visible = true; this._middleLine.Visible = true; this._endLine.Visible = true; this._area.Visible = this.FillEnabled;
            }
            else
            {
                startPoint.Visible = true; endPoint.Visible = true; this._startLine.Visible = true; this._middleLine.Visible = true; this._endLine.Visible = true; this._area.Visible = this.FillEnabled;
            }

            // The label is shown and a calculation update is requested only when the two control
            // points differ; if they coincide the label keeps its current visibility, so it stays
            // hidden after Start.
            if (startPoint.X != endPoint.X || startPoint.Y != endPoint.Y)
            {
                this._label.Visible = true; this.Update(DrawingToolsUpdateFlags.Calculations);
            }
        }

        /// <summary>
        /// Runs as the deferred action queued by the AreaColor setter.
        /// </summary>
        private void UpdateAreaColor()
        {
            this._area.Fill.Color = this.AreaColor;
        }
    }
}
