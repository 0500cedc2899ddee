/*
 * Draws a set of evenly spaced vertical lines whose spacing is the rounded x distance between two
 * control points, with an optional filled band covering the whole span. A hidden line series
 * carries both control points and the event markers, a polygon series draws the fill, and a list
 * of separate line series holds CycleCount + 1 vertical lines. Attaching via _addTo creates the
 * hidden series and the fill. The vertical lines are built on the first layout pass where the two
 * control points differ and are only repositioned afterwards, except when CycleCount changes,
 * which rebuilds them. Style setters store the value and push it to the existing series once they
 * exist.
 */
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;
using System;
using System.Collections.Generic;

namespace ElvaRo.WinForms.Trader.DrawingTools
{
    /// <summary>
    /// Cycle Lines define a period of time using multiple sets of evenly spaced vertical time lines. You can create Cycle Lines by dragging it in the chart surface with the left mouse button.
    /// </summary>
    public class CycleLines : DrawingTool
    {
        #region Private fields

        /// <summary>
        /// Never drawn as a line or as points. It exists to host the two control points and the
        /// event markers.
        /// </summary>
        FreeformPointLineSeries _lineSeries = null;
        PolygonSeries _fillArea = null;
        /// <summary>
        /// Holds one series per cycle boundary, CycleCount + 1 entries once built. It is empty
        /// until the first layout pass with distinct control points and is set to null by _dispose.
        /// </summary>
        List<FreeformPointLineSeries> _verticalLines = new List<FreeformPointLineSeries>();

        private const double DefaultLineWidth = 2.0;
        /// <summary>
        /// Number of intervals between the first and last vertical line. The setter keeps it at 1
        /// or more.
        /// </summary>
        internal int _cyclecount = 12;

        internal System.Drawing.Color _lineColor = Definitions.AppearanceSettings.LineSeriesColor;
        internal double _lineWidth = DefaultLineWidth;
        internal bool _fillEnabled = true;
        internal System.Drawing.Color _fillColor = Definitions.AppearanceSettings.DrawingToolFillColor;

        internal bool _limitYToStackSegment = true;
        #endregion

        #region Internal methods

        /// <summary>
        /// Constructor
        /// </summary>
        public CycleLines()
        {
            // Goes through the property. Because no series exist yet, this only stores the color
            // in _lineColor.
            LineColor = Definitions.AppearanceSettings.LineSeriesColor;
        }

        void CreateSeries()
        {
            _lineSeries = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            _lineSeries.Tag = this;
            _lineSeries.AllowUserInteraction = false;
            _lineSeries.ShowInLegendBox = false;
            _lineSeries.IncludeInAutoFit = false;
            // Points and line are both hidden, so the control points are what shows of this
            // series.
            _lineSeries.PointsVisible = false;
            _lineSeries.LineVisible = false;
            _view.FreeformPointLineSeries.Add(_lineSeries);

            _fillArea = new PolygonSeries(_view, _xAxis, _yAxis);
            _fillArea.Tag = this;
            _fillArea.AllowUserInteraction = false;
            _fillArea.ShowInLegendBox = false;
            _fillArea.IncludeInAutoFit = false;
            _fillArea.BorderVisible = false;
            // Fill visibility and color copy FillEnabled and FillColor as they stand when the tool
            // is attached.
            _fillArea.Visible = FillEnabled;
            _fillArea.Fill.Color = FillColor;
            _fillArea.Fill.GradientFill = GradientFill.Solid;
            _view.PolygonSeries.Add(_fillArea);

            // The chained assignment gives the fill and the hidden series the same clipping
            // setting.
            _fillArea.LimitYToStackSegment = _lineSeries.LimitYToStackSegment = LimitYToStackSegment;
            // UpdateVerticalLinePositions uses the smaller rounded x of these two points as the
            // start and their rounded distance as the spacing.
            ControlPoint cp0 = new ControlPoint();
            cp0.Init(this, _lineSeries);
            ControlPoint cp1 = new ControlPoint();
            cp1.Init(this, _lineSeries);
            _controlPoints.Add(cp0);
            _controlPoints.Add(cp1);
            ChartRoutines.UpdateLineAndControlPointStyle(_lineSeries, (float)LineWidth, LineColor);
        }

        internal override void _addTo(TradingChart chart)
        {
            // This must come first, because the lines after it read _owner and CreateSeries uses
            // _view.
            base._addTo(chart);
            _xAxis = _owner._xAxis;
            _yAxis = _owner.GetIndicatorOwner(this);
            CreateSeries();
        }

        internal override List<ElvaRo.WinForms.Charting.EventMarkers.SeriesEventMarker> GetEventMarkers()
        {
            // Requires _addTo to have run, since _lineSeries is null before that.
            return _lineSeries.SeriesEventMarkers;
        }

        internal override void _dispose()
        {
            if (_lineSeries != null)
            {
                // Markers are cleared before the host series is removed and disposed. Each field
                // is nulled afterwards so a repeated call skips it.
                _lineSeries.SeriesEventMarkers.Clear();

                _view.FreeformPointLineSeries.Remove(_lineSeries);
                _lineSeries.Dispose();
                _lineSeries = null;
            }

            if (_fillArea != null)
            {
                _view.PolygonSeries.Remove(_fillArea);
                _fillArea.Dispose();
                _fillArea = null;
            }

            if (_verticalLines != null)
            {
                // Lines are removed and disposed from the end backwards so RemoveAt does not shift
                // entries not yet visited. The list is then set to null.
                for (int i = _verticalLines.Count - 1; i >= 0; i--)
                {
                    FreeformPointLineSeries fps = _verticalLines[i];
                    _view.FreeformPointLineSeries.Remove(fps);
                    _verticalLines.RemoveAt(i);
                    fps.Dispose();
                }
                _verticalLines = null;
            }
            base._dispose();
        }

        internal override void _updateLayout()
        {
            // This work is deferred through _beginConstruct rather than run inline.
            _beginConstruct(UpdateControlPointsVisualAreaBorders);
        }

        /// <summary>
        /// Updates the visual representation of the vertical lines.
        /// </summary>
        internal void CreateVerticalLines()
        {
            //First remove all existing lines
            for (int i = _verticalLines.Count - 1; i >= 0; i--)
            {
                FreeformPointLineSeries fps = _verticalLines[i];
                _view.FreeformPointLineSeries.Remove(fps);
                _verticalLines.RemoveAt(i);
                fps.Dispose();
            }

            //Create a visual line for each cycle line
            for (int i = 0; i < CycleCount + 1; i++)
            {
                // CycleCount + 1 series are created because N cycles need N + 1 boundaries, so a
                // CycleCount of 12 gives 13 lines.
                FreeformPointLineSeries newLine = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
                newLine.Tag = this;
                newLine.AllowUserInteraction = false;
                newLine.IncludeInAutoFit = false;
                newLine.ShowInLegendBox = false;
                newLine.PointsVisible = false;
                newLine.LineStyle.Color = LineColor;
                newLine.LineStyle.Width = LineWidth;
                newLine.LimitYToStackSegment = LimitYToStackSegment;
                _verticalLines.Add(newLine);
            }

            // The new lines are added to the view in one call after the list is filled and are
            // then placed by UpdateVerticalLinePositions.
            _view.FreeformPointLineSeries.AddRange(_verticalLines);
            UpdateVerticalLinePositions();
        }


        /// <summary>
        /// Updates the ExtendedVerticalLines to present the correct cycles.
        /// </summary>
        internal void UpdateVerticalLinePositions()
        {
            // Positions come only from the control points' x values, rounded to whole x units. For
            // example, X values 10.4 and 5.6 give a start of round(5.6) = 6 and a spacing of
            // round(10.4) - 6 = 4. With 12 cycles, the lines then fall at 6, 10, …, 54 and the
            // fill spans 6 to 54. If both values round to the same number, the spacing is 0 and
            // all lines overlap.
            double xStart = ControlPoints[0].X;
            double xEnd = ControlPoints[1].X;

            int xStartF = (int)Math.Round(Math.Min(xStart, xEnd));
            int dist = (int)Math.Round(Math.Max(xStart, xEnd)) - xStartF;

            for (int i = 0; i < _verticalLines.Count; i++)
            {
                // Each line is a two-point segment from y -100000 to 100000 at its own x.
                _verticalLines[i].Points = new SeriesPoint[] { new SeriesPoint(xStartF + dist * i, -100000), new SeriesPoint(xStartF + dist * i, 100000) };
            }
            
            // The fill rectangle runs from the first to the last line over the same y range,
            // listed corner by corner.
            _fillArea.Points = new PointDouble2D[]
            {
                new PointDouble2D(xStartF,100000),
                new PointDouble2D(xStartF+dist*(_verticalLines.Count-1),100000),
                new PointDouble2D(xStartF+dist*(_verticalLines.Count-1),-100000),
                new PointDouble2D(xStartF,-100000),
            };
        }


        #endregion

        #region Methods for properties

        /// <summary>
        /// Gets or sets the number of visible cycles.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the number of visible cycles.")]
        [System.ComponentModel.DefaultValue(typeof(int),"12")]
        public int CycleCount
        {
            get
            {
                return _cyclecount;
            }
            set
            {
                // Values below 1 are raised to 1, so at least two lines exist.
                if (value < 1)
                {
                    value = 1;
                }

                _cyclecount = value;
                if (_lineSeries != null && _fillArea != null)
                {
                    // A count change rebuilds every vertical line through UpdateLines, while other
                    // property changes only restyle or move them.
                    _beginConstruct(UpdateLines);
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the cycle lines..
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the color of the cycle lines..")]
        public System.Drawing.Color LineColor
        {
            get
            {
                return _lineColor;
            }
            set
            {
                _lineColor = value;
                if (_lineSeries != null && _fillArea != null)
                {
                    _beginConstruct(() =>
                    {
                        // The hidden host series is restyled through ChartRoutines together with
                        // its control points, and each vertical line gets the color directly.
                        ChartRoutines.UpdateLineAndControlPointStyle(_lineSeries, LineWidth, _lineColor);
                        foreach (FreeformPointLineSeries line in _verticalLines)
                        {
                            line.LineStyle.Color = _lineColor;
                        }
                    });
                }
            }
        }


        /// <summary>
        /// Gets or sets the width of the cycle lines.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the width of the cycle lines.")]
        [System.ComponentModel.DefaultValue(DefaultLineWidth)]
        public double LineWidth
        {
            get
            {
                return _lineWidth;
            }
            set
            {
                _lineWidth = value;
                if (_lineSeries != null && _fillArea != null)
                {
                    _beginConstruct(() =>
                    {
                        ChartRoutines.UpdateLineAndControlPointStyle(_lineSeries, (float)_lineWidth, LineColor);
                        for (int i = 0; i < _verticalLines.Count; i++)
                        {
                            // Each vertical line takes the width passed to this setter.
                            _verticalLines[i].LineStyle.Width = value;
                        }
                    });
                }
            }
        }


        /// <summary>
        /// Gets or sets whether the area between the cycle lines are colored.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets whether the area between the cycle lines are colored.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool FillEnabled
        {
            get
            {
                return _fillEnabled;
            }
            set
            {
                _fillEnabled = value;
                if (_lineSeries != null && _fillArea != null)
                {
                    // Applied directly rather than through _beginConstruct.
                    _fillArea.Visible = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the area between the cycle lines.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the color of the area between the cycle lines.")]
        public System.Drawing.Color FillColor
        {
            get
            {
                return _fillColor;
            }
            set
            {
                _fillColor = value;
                if (_lineSeries != null && _fillArea != null)
                {
                    // Applied directly rather than through _beginConstruct.
                    _fillArea.Fill.Color = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether or not the cycle lines are clipped outside of the segment.
        /// </summary>
        [System.ComponentModel.Description("Cycle lines are clipped outside the main segment, and not shown on segment indicators.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get
            {
                return _limitYToStackSegment;
            }
            set
            {
                _limitYToStackSegment = value;
                if (_lineSeries != null && _fillArea != null)
                {
                    _beginConstruct(() =>
                    {
                        // The host series, the fill and every vertical line share one clipping
                        // flag.
                        _lineSeries.LimitYToStackSegment = _fillArea.LimitYToStackSegment = _limitYToStackSegment;
                        foreach (FreeformPointLineSeries lne in _verticalLines)
                        {
                            lne.LimitYToStackSegment = _limitYToStackSegment;
                        }
                    });
                }
            }
        }
        #endregion



        /// <summary>
        /// Sets visibility by state. In Start both control points and the host are hidden, in
        /// Resizing only the first control point shows, and otherwise both show. The fill and the
        /// vertical lines are not hidden or shown here.
        /// </summary>
        void UpdateControlPointsVisualAreaBorders()
        {
            ControlPoint cp0 = _controlPoints[0];
            ControlPoint cp1 = _controlPoints[1];

            if (_state == DrawingToolState.Start)
            {
                cp0.Visible = false;
                cp1.Visible = false;
                _lineSeries.Visible = false;

            }
            else if (_state == DrawingToolState.Resizing)
            {
                cp0.Visible = true;
                cp1.Visible = false;
                _lineSeries.Visible = true;
            }
            else
            {
                cp0.Visible = true;
                cp1.Visible = true;
                _lineSeries.Visible = true;
            }

            // Lines are only built or moved once the control points differ in X or Y. Points that
            // differ only in Y still give a spacing of 0. The first such pass creates the lines,
            // and later passes only move them.
            if (cp0.X != cp1.X || cp0.Y != cp1.Y)
            {
                if (_verticalLines.Count == 0)
                {
                    CreateVerticalLines();
                }
                else
                {
                    UpdateVerticalLinePositions();
                }
            }
        }

        /// <summary>
        /// Target of the CycleCount setter. A full rebuild is needed because the number of series
        /// changes.
        /// </summary>
        void UpdateLines()
        {
            CreateVerticalLines();
        }
    }
}
