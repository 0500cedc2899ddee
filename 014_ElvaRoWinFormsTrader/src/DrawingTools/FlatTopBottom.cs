/*
 * Draws a channel on a trading chart: a sloped line between two control points and a flat line at
 * a stored level, with a filled polygon between them. After _addTo sets the axes, initGraphics
 * creates the two line series, the polygon and four control points, and _dispose removes them from
 * the view again. The layout pass runs refresh, which reads the control points back into _x1, _x2
 * and _level. It then rebuilds the geometry through update, or leaves that to UpdateMagneticMode
 * when Magnetic is set. Style setters store their value and, once the graphics exist, queue the
 * visual change through _beginConstruct.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.DrawingTools
{
    public class FlatTopBottom : DrawingTool
    {
        #region --- Internal ---

        /// <summary>
        /// Polygon between the sloped and the flat line; its visibility is decided in update and
        /// FillEnabled.
        /// </summary>
        internal PolygonSeries _fillArea;
        /// <summary>
        /// Sloped line through control points 0 and 1; all four control points and the event
        /// markers are attached to this series.
        /// </summary>
        internal FreeformPointLineSeries _polyLine;
        /// <summary>
        /// Flat line drawn at _level between x1 and x2.
        /// </summary>
        internal FreeformPointLineSeries _polyLine2;
        /// <summary>
        /// Level, x1 and x2 as last read by refresh; refresh compares them with the control points
        /// to tell which point was dragged.
        /// </summary>
        internal double _level;
        internal double _x1;
        internal double _x2;

        #endregion


        #region --- Private ---

        /// <summary>
        /// This initial value is replaced by the constructor, which assigns LineColor from the
        /// appearance settings.
        /// </summary>
        private Color _lineColor = Definitions.DeepYellow;
        private const double _defaultLineWidth = 2;
        private double _lineWidth = _defaultLineWidth;
        private Color _fillColor = Definitions.AppearanceSettings.DrawingToolFillColor;
        private bool _extendLines;
        private bool _magnetic = false;
        private bool _fillEnabled = true;
        private bool _limitToStackSegment = false;

        #endregion


        /// <summary>
        /// Construct flat top/bottom tool
        /// </summary>
        public FlatTopBottom()
            : base()
        {
            // The graphics are still null here, so the setters only store the fields; initGraphics
            // reads them later when styling the series.
            LineColor = Definitions.AppearanceSettings.LineSeriesColor;
            FillColor = Definitions.AppearanceSettings.DrawingToolFillColor;
        }

        #region --- Private methods ---

        private void initGraphics()
        {
            // Needs _view, _xAxis and _yAxis, which _addTo assigns before calling this.
            _polyLine = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            _polyLine.Tag = this;
            _polyLine.AllowUserInteraction = false;
            _polyLine.ShowInLegendBox = false;
            _polyLine.IncludeInAutoFit = false;
            // Starts hidden; refresh makes both lines visible when the tool enters the Resizing
            // state.
            _polyLine.Visible = false;
            _view.FreeformPointLineSeries.Add(_polyLine);

            _polyLine2 = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            _polyLine2.Tag = this;
            _polyLine2.AllowUserInteraction = false;
            _polyLine2.ShowInLegendBox = false;
            _polyLine2.IncludeInAutoFit = false;
            _polyLine2.Visible = false;
            _view.FreeformPointLineSeries.Add(_polyLine2);

            // Copies the stored flag, so a value set before the tool was added still takes effect.
            _polyLine.LimitYToStackSegment = _polyLine2.LimitYToStackSegment = LimitYToStackSegment;

            _fillArea = new PolygonSeries(_view, _xAxis, _yAxis);
            _fillArea.Tag = this;
            _fillArea.AllowUserInteraction = false;
            _fillArea.BorderVisible = false;
            _fillArea.Fill.GradientFill = GradientFill.Solid;
            _fillArea.Fill.Color = FillColor;
            _fillArea.IntersectionsAllowed = true;
            _fillArea.ShowInLegendBox = false;
            _fillArea.IncludeInAutoFit = false;
            _fillArea.Visible = false;
            _fillArea.LimitYToStackSegment = LimitYToStackSegment;
            _view.PolygonSeries.Add(_fillArea);

            // The list order is relied on by update and refresh: 0 and 1 are the sloped line's
            // ends, while 2 and 3 sit at the level above x1 and x2.
            ControlPoint controlPoint1 = new ControlPoint();
            controlPoint1.Init(this, _polyLine);
            ControlPoint controlPoint2 = new ControlPoint();
            controlPoint2.Init(this, _polyLine);
            ControlPoint controlPoint3 = new ControlPoint();
            controlPoint3.Init(this, _polyLine);
            ControlPoint controlPoint4 = new ControlPoint();
            controlPoint4.Init(this, _polyLine);
            _controlPoints.Add(controlPoint1);
            _controlPoints.Add(controlPoint2);
            _controlPoints.Add(controlPoint3);
            _controlPoints.Add(controlPoint4);

            // Applies the stored width and color to both lines and their control point markers.
            ChartRoutines.UpdateLineAndControlPointStyle(_polyLine, (float)LineWidth, LineColor);
            ChartRoutines.UpdateLineAndControlPointStyle(_polyLine2, (float)LineWidth, LineColor);
        }

        #endregion


        #region --- Internal methods ---

        internal override void _addTo(TradingChart tradingChart)
        {
            // The base call runs first, and then the axes are taken from the owner chart so
            // initGraphics can build series on them.
            base._addTo(tradingChart);
            _xAxis = _owner._xAxis;
            _yAxis = _owner.GetIndicatorOwner(this);
            initGraphics();
        }

        internal override List<SeriesEventMarker> GetEventMarkers()
        {
            // Event markers come from the sloped line only; the `as` cast yields null if the
            // collection is not a List.
            return _polyLine.SeriesEventMarkers as List<SeriesEventMarker>;
        }

        internal override void _dispose()
        {
            // Each series is removed from the view before it is disposed and then nulled, so the
            // setters' null checks skip the graphics and a repeated call leaves them alone.
            if (_fillArea != null)
            {
                _view.PolygonSeries.Remove(_fillArea);
                _fillArea.Dispose();
                _fillArea = null;
            }

            if (_polyLine != null)
            {
                // Markers are cleared before the series is removed and disposed.
                _polyLine.SeriesEventMarkers.Clear();
                _view.FreeformPointLineSeries.Remove(_polyLine);
                _polyLine.Dispose();
                _polyLine = null;
            }

            if (_polyLine2 != null)
            {
                _view.FreeformPointLineSeries.Remove(_polyLine2);
                _polyLine2.Dispose();
                _polyLine2 = null;
            }

            // Base cleanup runs last, after this tool's own series are gone.
            base._dispose();
        }

        internal override void _updateLayout()
        {
            // Queues refresh through _beginConstruct instead of running it directly.
            _beginConstruct(refresh);
        }

        private void update(double x1, double x2, double y1, double y2, double level)
        {
            // Slope and intercept of the sloped line, used to extend it; for example, (0,100) and
            // (10,110) give k = 1 and b = 100.
            double k = (y2 - y1) / (x2 - x1); // Line equation K
            double b = y1 - k * x1;           // Line equation B
            double y3 = level;
            double y4 = level;

            // While resizing, the flat line copies the sloped line's end heights, so the two lines
            // coincide and the fill has no area until placement ends.
            if (_state == DrawingToolState.Resizing)
            {
                y3 = y1;
                y4 = y2;
            }

            if (ExtendLines)
            {
                // The extension point lies 100 units past the axis maximum, so the line runs off
                // the right edge; with a maximum of 50 and the example above, tx = 150 and y =
                // 250.
                double tx = _xAxis.Maximum + 100;

                // The extended lines start from whichever endpoint lies further left, so the
                // extension always grows to the right.
                if (x1 < x2)
                {
                    _fillArea.Points = new PointDouble2D[]
                    {
                        new PointDouble2D(x1, y1), new PointDouble2D(tx, k * tx + b), new PointDouble2D(tx, y3), new PointDouble2D(x1, y4)
                    };
                    _polyLine.Points = new SeriesPoint[] { new SeriesPoint(x1, y1), new SeriesPoint(tx, k * tx + b) };
                    _polyLine2.Points = new SeriesPoint[] { new SeriesPoint(x1, y3), new SeriesPoint(tx, y4) };
                }
                else
                {
                    _fillArea.Points = new PointDouble2D[]
                    {
                        new PointDouble2D(x2, y2), new PointDouble2D(tx, k * tx + b), new PointDouble2D(tx, y3), new PointDouble2D(x2, y4)
                    };
                    _polyLine.Points = new SeriesPoint[] { new SeriesPoint(x2, y2), new SeriesPoint(tx, k * tx + b) };
                    _polyLine2.Points = new SeriesPoint[] { new SeriesPoint(tx, y3), new SeriesPoint(x2, y4) };
                }
            }
            else
            {
                // The vertices trace the sloped line forward and the flat line backward, so the
                // polygon closes without crossing itself.
                _fillArea.Points = new PointDouble2D[]
                {
                    new PointDouble2D(x1, y1), new PointDouble2D(x2, y2), new PointDouble2D(x2, y3), new PointDouble2D(x1, y4),
                };

                _polyLine.Points = new SeriesPoint[] { new SeriesPoint(x1, y1), new SeriesPoint(x2, y2) };
                _polyLine2.Points = new SeriesPoint[] { new SeriesPoint(x1, y3), new SeriesPoint(x2, y4) };
            }

            // Fill visibility is left alone during Start and Resizing; otherwise the fill shows
            // only if enabled and the channel has nonzero width.
            if ((_state != DrawingToolState.Start) && (_state != DrawingToolState.Resizing))
                _fillArea.Visible = FillEnabled && (x1 != x2);

            // Points 0 and 1 take the passed Y values, which lets magnetic snapping move them;
            // points 2 and 3 always go to the level, even while y3 and y4 differ from it.
            _controlPoints[0].X = x1;
            _controlPoints[0].Y = y1;
            _controlPoints[1].X = x2;
            _controlPoints[1].Y = y2;
            _controlPoints[2].X = x1;
            _controlPoints[2].Y = level;
            _controlPoints[3].X = x2;
            _controlPoints[3].Y = level;
        }

        internal void UpdateMagneticMode(double[] closeValues)
        {
            // Y values fall back to the current control points when closeValues is null or an X
            // lies outside the array.
            var cp1 = _controlPoints[0];
            var cp2 = _controlPoints[1];

            double yValue1 = cp1.Y;
            double yValue2 = cp2.Y;

            if (closeValues != null)
            {
                // The bounds are checked on _x1 and _x2, and the index is taken from the same
                // stored X, rounded to the nearest bar.
                if ((_x1 >= 0) && (_x1 <= (closeValues.Length - 1)))
                {
                    // For example, an _x1 of 4.6 reads closeValues[5].
                    yValue1 = closeValues[(int)Math.Round(_x1)];
                }
                if ((_x2 >= 0) && (_x2 <= (closeValues.Length - 1)))
                {
                    yValue2 = closeValues[(int)Math.Round(_x2)];
                }
            }

            // Rebuilds the geometry with the snapped end heights and the unchanged level.
            update(_x1, _x2, yValue1, yValue2, _level);
        }

        #endregion


        #region --- Public properties ---

        /// <summary>
        /// Gets or sets the color of the Flat Top/Bottom lines.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the color of the Flat Top/Bottom lines.")]
        public Color LineColor
        {
            get => _lineColor;

            set
            {
                // The field is always stored; the series are restyled only once initGraphics has
                // created them.
                _lineColor = value;

                if ((_polyLine != null) && (_polyLine2 != null) && (_fillArea != null))
                {
                    void invoke()
                    {
                        // Markers use the line's RGB with Definitions.defaultAlpha, while the
                        // lines themselves get the full color.
                        _controlPoints[0]._marker.Symbol.Color1 = Color.FromArgb(Definitions.defaultAlpha, value.R, value.G, value.B);
                        _controlPoints[1]._marker.Symbol.Color1 = Color.FromArgb(Definitions.defaultAlpha, value.R, value.G, value.B);
                        _controlPoints[2]._marker.Symbol.Color1 = Color.FromArgb(Definitions.defaultAlpha, value.R, value.G, value.B);
                        _controlPoints[3]._marker.Symbol.Color1 = Color.FromArgb(Definitions.defaultAlpha, value.R, value.G, value.B);
                        _polyLine.LineStyle.Color = value;
                        _polyLine2.LineStyle.Color = value;
                    };

                    _beginConstruct(invoke);
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of the Flat Top/Bottom lines.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the width of the Flat Top/Bottom lines.")]
        [System.ComponentModel.DefaultValue(_defaultLineWidth)]
        public double LineWidth
        {
            get => _lineWidth;

            set
            {
                _lineWidth = value;

                if ((_polyLine != null) && (_polyLine2 != null) && (_fillArea != null))
                {
                    void invoke()
                    {
                        // Markers are 2 units larger than the line width; a width of 2 gives 4 by
                        // 4 markers.
                        _controlPoints[0]._marker.Symbol.Width = _controlPoints[0]._marker.Symbol.Height = value + 2d;
                        _controlPoints[1]._marker.Symbol.Width = _controlPoints[1]._marker.Symbol.Height = value + 2d;
                        _controlPoints[2]._marker.Symbol.Width = _controlPoints[2]._marker.Symbol.Height = value + 2d;
                        _controlPoints[3]._marker.Symbol.Width = _controlPoints[3]._marker.Symbol.Height = value + 2d;
                        _polyLine.LineStyle.Width = value;
                        _polyLine2.LineStyle.Width = value;
                    };

                    _beginConstruct(invoke);
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the Flat Top/Bottom's colored area.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the color of the Flat Top/Bottom's colored area.")]
        public Color FillColor
        {
            get => _fillColor;

            set
            {
                _fillColor = value;

                if ((_polyLine != null) && (_polyLine2 != null) && (_fillArea != null))
                {
                    void invoke()
                    {
                        _fillArea.Fill.Color = value;
                    };

                    _beginConstruct(invoke);
                }
            }
        }

        /// <summary>
        /// Determines whether the area between the two lines is colored or not. Use FillColor to set the color for the area.
        /// </summary>
        [System.ComponentModel.Description("Determines whether the area between the two lines is colored or not. Use FillColor to set the color for the area.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool FillEnabled
        {
            get => _fillEnabled;

            set
            {
                _fillEnabled = value;

                if ((_polyLine != null) && (_polyLine2 != null) && (_fillArea != null))
                {
                    void invoke()
                    {
                        // This sets the polygon's visibility directly; the next update recomputes
                        // it and also hides the fill when x1 equals x2.
                        _fillArea.Visible = value;
                    };

                    _beginConstruct(invoke);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the two lines extend to the edge of the chart.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets whether the two lines extend to the edge of the chart.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool ExtendLines
        {
            get => _extendLines;

            set
            {
                _extendLines = value;

                // Changing the extension alters the geometry, so a full relayout is queued rather
                // than a style change.
                if ((_polyLine != null) && (_polyLine2 != null) && (_fillArea != null)) _updateLayout();
            }
        }

        /// <summary>
        /// Flat Top/Bottom control points are attached to the nearest OHLC-data value in vertical direction.
        /// </summary>
        [System.ComponentModel.Description("Flat Top/Bottom control points are attached to the nearest OHLC-data value in vertical direction.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool Magnetic
        {
            get => _magnetic;

            set
            {
                _magnetic = value;

                // Switching magnetic mode changes whether refresh calls update, so a relayout is
                // queued.
                if ((_polyLine != null) && (_polyLine2 != null) && (_fillArea != null)) _updateLayout();
            }
        }

        /// <summary>
        /// Flat Top/Bottom is clipped outside the main segment, and not shown on segment indicators.
        /// </summary>
        [System.ComponentModel.Description("Flat Top/Bottom is clipped outside the main segment, and not shown on segment indicators.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get => _limitToStackSegment;

            set
            {
                _limitToStackSegment = value;

                if ((_polyLine != null) && (_polyLine2 != null) && (_fillArea != null))
                {
                    void invoke()
                    {
                        // All three series get the same clipping flag so the lines and the fill
                        // stay consistent.
                        _polyLine.LimitYToStackSegment = _polyLine2.LimitYToStackSegment = _fillArea.LimitYToStackSegment = value;
                    };

                    _beginConstruct(invoke);
                }
            }
        }

        #endregion


        #region --- Private methods ---

        /// <summary>
        /// Reads the control points after user interaction, updates the stored geometry and
        /// redraws.
        /// </summary>
        private void refresh()
        {
            var cp1 = _controlPoints[0];
            var cp2 = _controlPoints[1];
            var cp3 = _controlPoints[2];
            var cp4 = _controlPoints[3];

            // In Start all points are hidden; in Resizing only the ends of the sloped line show
            // and both lines are forced visible; in any other state all four points show.
            if (_state == DrawingToolState.Start)
            {
                cp1.Visible = false;
                cp2.Visible = false;
                cp3.Visible = false;
                cp4.Visible = false;
            }
            else if (_state == DrawingToolState.Resizing)
            {
                cp1.Visible = true;
                cp2.Visible = true;
                cp3.Visible = false;
                cp4.Visible = false;
                _polyLine.Visible = true;
                _polyLine2.Visible = true;
            }
            else
            {
                cp1.Visible = true;
                cp2.Visible = true;
                cp3.Visible = true;
                cp4.Visible = true;
            }

            // Nothing is recomputed while points 0 and 1 coincide, for example right after the
            // first click places both at the same spot.
            if (cp1.X != cp2.X || cp1.Y != cp2.Y)
            {
                // Takes the level from whichever level point moved; with _level 10, cp3.Y 10 and
                // cp4.Y 12, cp4 was dragged and the level becomes 12.
                _level = (cp3.Y != _level) ? cp3.Y : cp4.Y;
                // If cp1 kept its X, cp3's X is used instead, so dragging a level point sideways
                // also moves that end of the channel; _x2 follows the same rule with cp2 and cp4.
                _x1 = (cp1.X != _x1) ? cp1.X : cp3.X;
                _x2 = (cp2.X != _x2) ? cp2.X : cp4.X;

                // In magnetic mode the geometry is left to UpdateMagneticMode, which snaps the Y
                // values to close values.
                if (!Magnetic)
                {
                    update(_x1, _x2, cp1.Y, cp2.Y, _level);
                }

                // Requests recalculation whether or not Magnetic is set.
                Update(DrawingToolsUpdateFlags.Calculations);
            }
        }

        #endregion
    }
}
