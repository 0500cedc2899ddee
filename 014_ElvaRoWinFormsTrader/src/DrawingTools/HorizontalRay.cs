/*
 * Draws a horizontal ray as a two-point PointLineSeries that runs from one ControlPoint to far
 * past the right edge of the X axis. _addTo sets the axes, then creates the series and its single
 * control point, which the other methods read as _controlPoints[0]. updateState sets visibility
 * from the tool state. When Magnetic is off, it also places the ray at the control point's
 * coordinates, then requests a calculations update. SetPointLineSeriesPositions instead takes the
 * Y value from an OHLC array at the control point's rounded X index. Style setters store the value
 * and, once the series exists, pass the change to _beginConstruct.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.DrawingTools
{
    /// <summary>
    /// Horizontal line ray
    /// </summary>
    public class HorizontalRay : DrawingTool
    {
        #region Internal fields

        /// <summary>
        /// Null before _addTo and after _dispose. Its Tag points back to this tool.
        /// </summary>
        private PointLineSeries _PointLineSeries;

        #endregion

        #region Fields

        private const double lineWidthDefault = 2.0;

        internal bool magnetic = false;
        internal bool limitYToStackSegment = false;
        /// <summary>
        /// The constructor replaces this initial colour with the appearance setting's line colour.
        /// </summary>
        internal Color lineColor_ = Definitions.DeepYellow;
        internal double lineWidth_ = lineWidthDefault;

        #endregion

        #region Constructors

        /// <summary>
        /// Create a new HorizontalRay object.
        /// </summary>
        public HorizontalRay()
        {
            LineColor = Definitions.AppearanceSettings.LineSeriesColor;
        }

        #endregion

        #region Private methods

        private void _CreateViewElements()
        {
            // The axes assigned in _addTo must already be set when this runs.
            _PointLineSeries = new PointLineSeries(_view, _xAxis, _yAxis);
            _PointLineSeries.Tag = this;
            _PointLineSeries.AllowUserInteraction = true;
            _PointLineSeries.Highlight = ElvaRo.WinForms.Charting.Highlight.Simple;
            _PointLineSeries.ShowInLegendBox = false;
            _PointLineSeries.IncludeInAutoFit = false;
            _PointLineSeries.CursorTrackEnabled = false;
            _PointLineSeries.LimitYToStackSegment = this.LimitYToStackSegment;
            _view.PointLineSeries.Add(_PointLineSeries);
            // Create a ControlPoint and set initial parameters
            ControlPoint controlPoint = new ControlPoint();
            controlPoint.Init(this, _PointLineSeries);
            _controlPoints.Add(controlPoint);
            // Width and colour are applied after both the series and its control point are
            // created.
            ChartRoutines.UpdateLineAndControlPointStyle(_PointLineSeries, (float)LineWidth, LineColor);
        }
      
        #endregion

        #region Internal methods


        /// <summary>
        /// Axes come from _owner after the base call, and they must be in place before
        /// _CreateViewElements.
        /// </summary>
        internal override void _addTo(TradingChart parentChart)
        {
            base._addTo(parentChart);
            base._xAxis = _owner._xAxis;
            base._yAxis = _owner.GetIndicatorOwner(this);
            _CreateViewElements();
        }




        internal override System.Collections.Generic.List<ElvaRo.WinForms.Charting.EventMarkers.SeriesEventMarker> GetEventMarkers()
        {
            // Hands back the series' own marker list. It needs the series to exist, so it fails
            // before _addTo or after _dispose.
            return _PointLineSeries.SeriesEventMarkers;
        }

        internal override void _dispose()
        {
            if (_PointLineSeries != null)
            {
                // Markers are cleared before the series is removed from the view and disposed.
                _PointLineSeries.SeriesEventMarkers.Clear();
                _view.PointLineSeries.Remove(_PointLineSeries);
                _PointLineSeries.Dispose();
                _PointLineSeries = null;
            }
            base._dispose();
        }

        internal override void _updateLayout()
        {
            this._beginConstruct(updateState);
        }

        /// <summary>
        /// Sets the ray's Y value from OHLC data. For example, with cPoint.X = 3.6 and 10 values,
        /// the index is Math.Round(3.6) = 4, so Y becomes ohlcYVals[4]. If X is 9.7, it falls
        /// outside 0..9, so cPoint.Y is kept. Math.Round rounds halves to even, so 2.5 picks index
        /// 2.
        /// </summary>
        internal void SetPointLineSeriesPositions(double[] ohlcYVals)
        {
            // Horizontal ray
            ControlPoint cPoint = _controlPoints[0];
            // Determine Y value of the main line
            double yCoordValue = cPoint.Y;

            // A null array leaves the ray at the control point's own Y.
            if (ohlcYVals != null)
            {
                if (cPoint.X >= 0 && cPoint.X <= ohlcYVals.Length - 1)
                {
                    // Only the line's Y moves; the control point's Y is left as it was.
                    yCoordValue = ohlcYVals[(int)Math.Round(cPoint.X)];
                }
            }
            // Re-set the points of the HorizontalRay line
            _PointLineSeries.Points = new ElvaRo.WinForms.Charting.SeriesPoint[]
                {
                    new ElvaRo.WinForms.Charting.SeriesPoint(cPoint.X, yCoordValue), 
                    new ElvaRo.WinForms.Charting.SeriesPoint(_view.XAxes[0].Maximum * 10, yCoordValue)
                };
        }

        #endregion

        #region Public properties

        [Description("Gets or sets the color of the Horizontal Ray.")]
        public Color LineColor
        {
            get
            {
                return lineColor_;
            }
            set
            {
                this.lineColor_ = value;
                if (_PointLineSeries != null)
                {
                    _beginConstruct(() => { ChartRoutines.UpdateLineAndControlPointStyle(this._PointLineSeries, this.LineWidth, value); });
                }
            }
        }

        [Description("Gets or sets the width of the Horizontal Ray.")]
        [System.ComponentModel.DefaultValue(lineWidthDefault)]
        public double LineWidth
        {
            get
            {
                return lineWidth_;
            }
            set
            {
                this.lineWidth_ = value;
                if (_PointLineSeries != null)
                {
                    _beginConstruct(() => { ChartRoutines.UpdateLineAndControlPointStyle(this._PointLineSeries, value, this.LineColor); });
                }
            }
        }

        [Description("Horizontal Ray is attached to the nearest OHLC-data value in vertical direction.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool Magnetic
        {
            get
            {
                return this.magnetic;
            }
            set
            {
                this.magnetic = value;
                if (_PointLineSeries != null)
                {
                    // Runs updateState again. With Magnetic on, that pass leaves the points alone
                    // so SetPointLineSeriesPositions can place them.
                    _beginConstruct(() =>
                    {
                        this._updateLayout();
                    });
                }
            }
        }

        [Description("Horizontal Ray is clipped outside the main segment, and not shown on segment indicators.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get
            {
                return this.limitYToStackSegment;
            }
            set
            {
                this.limitYToStackSegment = value;
                if (_PointLineSeries != null)
                {
                    _beginConstruct(() => { this._PointLineSeries.LimitYToStackSegment = value; });
                }
            }
        }

        #endregion

        #region Delegate method implementations

        private void updateState()
        {
            // Relies on the one control point added in _CreateViewElements.
            ControlPoint cPoint = _controlPoints[0];
            if (base._state == DrawingToolState.Start)
            {
                cPoint.Visible = false;
                _PointLineSeries.Visible = false;
            }
            else
            {
                cPoint.Visible = true;
                _PointLineSeries.Visible = true;
            }
            // Magnetic rays keep the points set by SetPointLineSeriesPositions instead of the
            // control point's raw Y.
            if (Magnetic == false)
            {
                // Ensure the graphical elements are positioned to the correct coordinates
                _PointLineSeries.Points = new ElvaRo.WinForms.Charting.SeriesPoint[]
                {
                    new ElvaRo.WinForms.Charting.SeriesPoint(cPoint.X, cPoint.Y), 
                    new ElvaRo.WinForms.Charting.SeriesPoint(_view.XAxes[0].Maximum * 10, cPoint.Y)
                };
            }
            // Requested after visibility and points are set, so the calculations see the final
            // positions.
            Update(DrawingToolsUpdateFlags.Calculations);
        }
      
        #endregion
    }

}
