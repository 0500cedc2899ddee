/*
 * Draws a horizontal constant line at the control point's y value and a two-point vertical series
 * at its x value, both driven by a single control point. Attaching to a chart through _addTo picks
 * the axes and builds both series, so properties set earlier are only stored and are applied when
 * the series are created. Later layout changes go through _updateLayout, which defers
 * UpdateControlPointsVisualAreaBorders via _beginConstruct to set visibility from the tool state
 * and move the lines. _dispose removes both series from the view and nulls their fields.
 */
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;

namespace ElvaRo.WinForms.Trader.DrawingTools
{
    /// <summary>
    /// Cross Line is used to quickly on selected y-value. You can create a Cross Line by dragging it in the chart surface with the left mouse button.
    /// </summary>
    public class CrossLine : DrawingTool
    {
        #region Private fields

        /// <summary>
        /// Horizontal part, whose Value is the y coordinate. It stays null until CreateSeries runs,
        /// and the property setters test for that.
        /// </summary>
        internal ConstantLine _constantLine = null;
        /// <summary>
        /// Vertical part, drawn as two points at the control point's x. It also hosts the control
        /// point and the event markers.
        /// </summary>
        internal FreeformPointLineSeries _lineSeries = null;

        private const double DefaultLineWidth = 2.0;
        internal bool _magnetic = false;
        internal bool _limitYToStackSegment = false;

        internal System.Drawing.Color _lineColor = Definitions.AppearanceSettings.LineSeriesColor;
        internal double _lineWidth = DefaultLineWidth;
        #endregion

        #region Internal methods

        /// <summary>
        /// Constructor
        /// </summary>
        public CrossLine()
        {
            // Goes through the property. Because the series do not exist yet, this only stores the
            // color in _lineColor.
            LineColor = Definitions.AppearanceSettings.LineSeriesColor;
        }

        /// <summary>
        /// Builds both series hidden and excluded from the legend, auto-fit and user interaction,
        /// copying the current LineWidth, LineColor and LimitYToStackSegment. It then adds the
        /// single control point bound to the vertical series. UpdateControlPointsVisualAreaBorders
        /// switches visibility on once the state leaves Start.
        /// </summary>
        void CreateSeries()
        {
            //Create constant line
            _constantLine = new ConstantLine(_view, _xAxis, _yAxis);
            _constantLine.Tag = this;
            _constantLine.AllowUserInteraction = false;
            // The constant line takes the width as a float, while the vertical series below takes
            // the double directly.
            _constantLine.LineStyle.Width = (float)LineWidth;
            _constantLine.LineStyle.Color = LineColor;
            _constantLine.LimitYToStackSegment = LimitYToStackSegment;
            _constantLine.ShowInLegendBox = false;
            _constantLine.IncludeInAutoFit = false;
            _constantLine.Visible = false;
            _view.ConstantLines.Add(_constantLine);

            //Create FreeformPointLine
            _lineSeries = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            _lineSeries.Tag = this;
            _lineSeries.AllowUserInteraction = false;
            _lineSeries.IncludeInAutoFit = false;
            _lineSeries.ShowInLegendBox = false;
            _lineSeries.LineStyle.Width = LineWidth;
            _lineSeries.LineStyle.Color = LineColor;
            _lineSeries.LimitYToStackSegment = LimitYToStackSegment;
            _lineSeries.Visible = false;
            _view.FreeformPointLineSeries.Add(_lineSeries);

            //Add control point
            ControlPoint cp = new ControlPoint();
            // The control point is tied to the vertical series, and _controlPoints[0] is the only
            // point the rest of this class reads.
            cp.Init(this, _lineSeries);
            _controlPoints.Add(cp);
            ChartRoutines.UpdateLineAndControlPointStyle(_lineSeries, LineWidth, LineColor);
        }

        internal override void _addTo(TradingChart chart)
        {
            // This must come first, because the lines after it read _owner and CreateSeries uses
            // _view.
            base._addTo(chart);
            _xAxis = _owner._xAxis;
            // The y axis is supplied by the owner for this tool rather than being a fixed axis.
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
            // Each series is removed from the view before it is disposed, and its field is nulled
            // so a repeated call skips it. The base cleanup runs last.
            if (_constantLine != null)
            {
                _view.ConstantLines.Remove(_constantLine);
                _constantLine.Dispose();
                _constantLine = null;
            }

            if (_lineSeries != null)
            {
                // Markers are cleared before the series is removed and disposed.
                _lineSeries.SeriesEventMarkers.Clear();
                _view.FreeformPointLineSeries.Remove(_lineSeries);
                _lineSeries.Dispose();
                _lineSeries = null;
            }
            base._dispose();
        }

        internal override void _updateLayout()
        {
            // This work is deferred through _beginConstruct rather than run inline, and the
            // Magnetic setter also ends up here.
            _beginConstruct(UpdateControlPointsVisualAreaBorders);
        }
        /// <summary>
        /// Updates the drawn x and y coordinates of the Cross Line.
        /// </summary>
        /// <param name="yValues">If not null, the y coordinate is based on these values (Magnetic is true).</param>
        internal void UpdateDrawnXAndYCoordinates(double[] yValues)
        {
            // With magnetic placement the horizontal line follows the data value at the nearest
            // index instead of the control point's Y. The vertical series is not touched here.
            ControlPoint cp = _controlPoints[0];
            double yValue = cp.Y;

            // Only indices in 0..Length-1 are read. For example, cp.X 3.6 with 10 values reads
            // yValues[4]. A cp.X of 9.3 exceeds 9 and keeps cp.Y, as does a negative X or a null
            // array.
            if (yValues != null && cp.X >= 0 && cp.X <= yValues.Length - 1)
            {
                yValue = yValues[(int)Math.Round(cp.X)];
            }

            _constantLine.Value = yValue;
        }

        /// <summary>
        /// The exact location of the cross line is changed during interactive placement. If the exact location is modified by the developer, this method can be used to refresh the graphical location shown on the chart.
        /// </summary>
        public void SetLocation(double xValue, double yValue)
        {
            // Updates the control point and both lines immediately, without _beginConstruct, and
            // does not change visibility.
            _controlPoints[0].X = xValue;
            _controlPoints[0].Y = yValue;

            _constantLine.Value = yValue;
            // The vertical line spans y from -100000 to 100000 at xValue, so it crosses the plot
            // whenever the visible y range lies inside that interval.
            _lineSeries.Points = new SeriesPoint[] { new SeriesPoint(xValue, -100000), new SeriesPoint(xValue, 100000) };
        }

        #endregion

        #region Methods for Properties

        /// <summary>
        /// Gets or sets the color of the Cross Line.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the color of the Cross Line.")]
        public System.Drawing.Color LineColor
        {
            get
            {
                return _lineColor;
            }
            set
            {
                _lineColor = value;
                // Before _addTo the setter only stores the field, and CreateSeries reads that
                // stored value later.
                if (_constantLine != null && _lineSeries != null)
                {
                    _beginConstruct(() =>
                    {
                        _constantLine.LineStyle.Color = _lineColor;
                        _lineSeries.LineStyle.Color = _lineColor;
                    });
                }
            }
        }


        /// <summary>
        /// Gets or sets the width of the Cross Line.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the width of the Cross Line.")]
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
                if (_constantLine != null && _lineSeries != null)
                {
                    _beginConstruct(() =>
                    {
                        _constantLine.LineStyle.Width = _lineWidth;
                        _lineSeries.LineStyle.Width = _lineWidth;
                    });
                }
            }
        }


        /// <summary>
        /// Cross Line is attached to the nearest OHLC-data value in vertical direction.
        /// </summary>
        [System.ComponentModel.Description("Cross Line is attached to the nearest OHLC-data value in vertical direction.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool Magnetic
        {
            get
            {
                return _magnetic;
            }
            set
            {
                _magnetic = value;
                if (_constantLine != null && _lineSeries != null)
                {
                    // Magnetic does not change the series directly. It triggers a layout pass
                    // through UpdateDrawingToolPointPositions and _updateLayout, where
                    // UpdateControlPointsVisualAreaBorders checks the flag.
                    _beginConstruct(UpdateDrawingToolPointPositions);
                }
            }
        }

        /// <summary>
        /// Cross Line is clipped outside the main segment, and not shown on segment indicators.
        /// </summary>
        [System.ComponentModel.Description("Cross Line is clipped outside the main segment, and not shown on segment indicators.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get
            {
                return _limitYToStackSegment;
            }
            set
            {
                _limitYToStackSegment = value;
                if (_constantLine != null && _lineSeries != null)
                {
                    _beginConstruct(() =>
                    {
                        _constantLine.LimitYToStackSegment = _limitYToStackSegment;
                        _lineSeries.LimitYToStackSegment = _limitYToStackSegment;
                    });
                }
            }
        }
        #endregion



        /// <summary>
        /// Hides the control point and both lines while the state is Start and shows them in any
        /// other state. Unless Magnetic is set, it then moves the horizontal line to the control
        /// point's Y and the vertical line to its X. With Magnetic set, both positions are left as
        /// they were; UpdateDrawnXAndYCoordinates is where this class sets the horizontal value
        /// from data. It finishes by requesting a calculations update.
        /// </summary>
        void UpdateControlPointsVisualAreaBorders()
        {
            if (_state == DrawingToolState.Start)
            {
                _controlPoints[0].Visible = false;
                _constantLine.Visible = false;
                _lineSeries.Visible = false;
            }
            else
            {
                _controlPoints[0].Visible = true;
                _constantLine.Visible = true;
                _lineSeries.Visible = true;
            }
            if (!Magnetic)
            {
                _constantLine.Value = _controlPoints[0].Y;
                // The same ±100000 span as SetLocation keeps the vertical line across the plot.
                _lineSeries.Points = new SeriesPoint[] { new SeriesPoint(_controlPoints[0].X, -100000), new SeriesPoint(_controlPoints[0].X, 100000) };
            }

            Update(DrawingToolsUpdateFlags.Calculations);
        }
        
        /// <summary>
        /// Used by the Magnetic setter. _updateLayout itself defers the work through
        /// _beginConstruct.
        /// </summary>
        void UpdateDrawingToolPointPositions()
        {
            _updateLayout();
        }
    }
}
