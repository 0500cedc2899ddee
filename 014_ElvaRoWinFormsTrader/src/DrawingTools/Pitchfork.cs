/*
 * Draws a pitchfork on a trading chart from three control points: a handle at index 0 and two tine
 * points at indexes 1 and 2. When the tool is added to a chart, it builds four series on the
 * owner's X axis and the Y axis chosen for it: a median line, two inner lines and a filled
 * high-low band. Layout requests go through _beginConstruct to UpdateShape. UpdateShape sets
 * control point visibility by state and, unless Magnetic is on, recomputes every series' points
 * with CalculatePoints. UpdatePitchforkMagnetic feeds the same calculation with Y values snapped
 * to a close-value array. Property setters always store to fields, but they touch the series only
 * once the series exist.
 */
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;
using System;
using System.ComponentModel;
using System.Drawing;


namespace ElvaRo.WinForms.Trader.DrawingTools
{
    /// <summary>
    /// A tool that can be created with TradingChart's user interface or programmatically.
    /// </summary>
    public class Pitchfork : DrawingTool
    {
        /// <summary>
        /// Runs from the handle through the midpoint of the two tine points and is extended to one
        /// edge of the X axis range; the control points are attached to this series.
        /// </summary>
        FreeformPointLineSeries _medianLine;
        /// <summary>
        /// Inner line on the first tine's side of the median, drawn at half the tine's distance
        /// from it.
        /// </summary>
        FreeformPointLineSeries _topLine1;
        FreeformPointLineSeries _topLine2;
        /// <summary>
        /// Band whose high and low edges run parallel to the median through the tines; it is
        /// created hidden and made visible by UpdateShape.
        /// </summary>
        HighLowSeries _pitchfork;

        #region DEFINITIONS
        //DEFINITIONS
        const double _defHighLightWidth = 2.0;
        /// <summary>
        /// The backing fields below are read by InitPitchFork when the series are created, so
        /// values set before the tool is added to a chart take effect then.
        /// </summary>
        internal bool _magnetic = false;
        internal bool _limitToStackSegment = false;
        internal Color _colorLine = Definitions.DeepYellow;
        internal double _widthLine = 2.0;
        internal Color _colorFill = Definitions.AppearanceSettings.DrawingToolFillColor;

        //CONSTRUCTORS, INIT
        public Pitchfork()
        {
            // No series exist yet, so these setters only store fields; LineColor therefore
            // replaces the DeepYellow initializer with the appearance setting.
            LineColor = Definitions.AppearanceSettings.LineSeriesColor;
            FillColor = Definitions.AppearanceSettings.DrawingToolFillColor;
        }
        private void InitPitchFork()
        {
            //Median line
            _medianLine = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            _medianLine.Tag = this;
            _medianLine.AllowUserInteraction = false;
            _medianLine.ShowInLegendBox = false;
            _medianLine.IncludeInAutoFit = false;
            // Each series is added to the view's own collection so it is drawn; _dispose removes
            // it from the same collection.
            _view.FreeformPointLineSeries.Add(_medianLine);

            //Top line 1
            _topLine1 = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            _topLine1.Tag = this;
            // The top lines take color and width directly, while the median line is styled at the
            // end through ChartRoutines, which also styles its control points.
            _topLine1.LineStyle.Color = LineColor;
            _topLine1.LineStyle.Width = LineWidth;
            _topLine1.AllowUserInteraction = false;
            _topLine1.ShowInLegendBox = false;
            _topLine1.IncludeInAutoFit = false;
            _view.FreeformPointLineSeries.Add(_topLine1);

            //Top line 2
            _topLine2 = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            _topLine2.Tag = this;
            _topLine2.LineStyle.Color = LineColor;
            _topLine2.LineStyle.Width = LineWidth;
            _topLine2.AllowUserInteraction = false;
            _topLine2.ShowInLegendBox = false;
            _topLine2.IncludeInAutoFit = false;
            _view.FreeformPointLineSeries.Add(_topLine2);

            //Pitchfork area
            _pitchfork = new HighLowSeries(_view, _xAxis, _yAxis);
            _pitchfork.Tag = this;
            _pitchfork.LineStyleHigh.Color = LineColor;
            _pitchfork.LineStyleLow.Color = LineColor;
            _pitchfork.LineStyleHigh.Width = LineWidth;
            _pitchfork.LineStyleLow.Width = LineWidth;
            _pitchfork.Fill.GradientFill = GradientFill.Solid;
            _pitchfork.Fill.Color = FillColor;
            _pitchfork.ReverseFill.GradientFill = GradientFill.Solid;
            _pitchfork.ReverseFill.Color = FillColor;
            _pitchfork.AllowUserInteraction = false;
            _pitchfork.ShowInLegendBox = false;
            _pitchfork.IncludeInAutoFit = false;
            _pitchfork.Visible = false;
            _view.HighLowSeries.Add(_pitchfork);

            //Limiting to stack segment
            _medianLine.LimitYToStackSegment = _topLine1.LimitYToStackSegment = _topLine2.LimitYToStackSegment = _pitchfork.LimitYToStackSegment = LimitYToStackSegment;

            //Create control points
            ControlPoint c0 = new ControlPoint();
            // All three control points are bound to the median line, not to the line they visually
            // sit on.
            c0.Init(this, _medianLine);
            ControlPoint c1 = new ControlPoint();
            c1.Init(this, _medianLine);
            ControlPoint c2 = new ControlPoint();
            c2.Init(this, _medianLine);
            // The list order is the contract: index 0 is the handle, and indexes 1 and 2 are the
            // tine points. UpdateShape and UpdatePitchforkMagnetic read them by index.
            _controlPoints.Add(c0);
            _controlPoints.Add(c1);
            _controlPoints.Add(c2);

            //Set line width and color
            ChartRoutines.UpdateLineAndControlPointStyle(_medianLine, (float)LineWidth, LineColor);
        }
        #endregion

        #region OVERRIDES
        //OVERRIDES
        internal override void _addTo(TradingChart chart)
        {
            // The base call runs first; the axes are then taken from the owning chart, and the
            // series are built on those axes.
            base._addTo(chart);
            _xAxis = _owner._xAxis;
            _yAxis = _owner.GetIndicatorOwner(this);
            InitPitchFork();
        }
        internal override System.Collections.Generic.List<ElvaRo.WinForms.Charting.EventMarkers.SeriesEventMarker> GetEventMarkers()
        {
            // Event markers are kept only on the median line, which exists only between _addTo and
            // _dispose.
            return _medianLine.SeriesEventMarkers;
        }
        internal override void _dispose()
        {
            //Dispose Line
            if (_medianLine != null)
            {
                // Only the median line carries the event markers (see GetEventMarkers), so only its markers
                // are cleared.
                _medianLine.SeriesEventMarkers.Clear();
                // Each series is removed from the view, disposed and nulled; the null guards turn
                // a repeated call into a no-op for these series.
                _view.FreeformPointLineSeries.Remove(_medianLine);
                _medianLine.Dispose();
                _medianLine = null;
            }
            //Dispose topline 1
            if (_topLine1 != null)
            {
                _view.FreeformPointLineSeries.Remove(_topLine1);
                _topLine1.Dispose();
                _topLine1 = null;
            }
            //Dispose topline2
            if (_topLine2 != null)
            {
                _view.FreeformPointLineSeries.Remove(_topLine2);
                _topLine2.Dispose();
                _topLine2 = null;
            }
            //Dispose area
            if (_pitchfork != null)
            {
                _view.HighLowSeries.Remove(_pitchfork);
                _pitchfork.Dispose();
                _pitchfork = null;
            }

            // Base disposal runs after every series has left the view.
            base._dispose();
        }
        internal override void _updateLayout()
        {
            // UpdateShape is queued through _beginConstruct rather than run at once.
            _beginConstruct(UpdateShape);
        }
        #endregion

        #region PROPERTIES
        //PROPERTIES
        /// <summary>
        /// Gets or sets the color of the Pitchfork lines. 
        /// </summary>
        [Description("Gets or sets the color of the Pitchfork lines.")]
        public Color LineColor
        {
            get { return _colorLine; }
            set
            {
                _colorLine = value;
                // Before _addTo or after _dispose the series are null, so only the field changes,
                // and InitPitchFork picks it up later.
                if (_medianLine != null && _topLine1 != null && _topLine2 != null && _pitchfork != null)
                {
                    // The lambda captures the new color; LineWidth is read when the deferred step
                    // runs.
                    _beginConstruct(() =>
                    {
                        ChartRoutines.UpdateLineAndControlPointStyle(_medianLine, LineWidth, value);
                        ChartRoutines.UpdateLineAndControlPointStyle(_topLine1, LineWidth, value);
                        ChartRoutines.UpdateLineAndControlPointStyle(_topLine2, LineWidth, value);

                        _pitchfork.LineStyleHigh.Color = value;
                        _pitchfork.LineStyleLow.Color = value;
                    });
                }
            }
        }
        /// <summary>
        /// Gets or sets the width of the Pitchfork lines.
        /// </summary>
        [Description("Gets or sets the width of the Pitchfork lines.")]
        [DefaultValue(_defHighLightWidth)]
        public double LineWidth
        {
            get { return _widthLine; }
            set
            {
                _widthLine = value;
                if (_medianLine != null && _topLine1 != null && _topLine2 != null && _pitchfork != null)
                {
                    _beginConstruct(() =>
                    {
                        ChartRoutines.UpdateLineAndControlPointStyle(_medianLine, value, LineColor);
                        ChartRoutines.UpdateLineAndControlPointStyle(_topLine1, value, LineColor);
                        ChartRoutines.UpdateLineAndControlPointStyle(_topLine2, value, LineColor);

                        _pitchfork.LineStyleHigh.Width = value;
                        _pitchfork.LineStyleLow.Width = value;
                    });
                }
            }
        }
        /// <summary>
        /// Gets or sets the color of the Pitchfork's colored area.
        /// </summary>
        [Description("Gets or sets the color of the Pitchfork's colored area.")]
        public Color FillColor
        {
            get { return _colorFill; }
            set
            {
                _colorFill = value;
                // Only the band uses the fill color, so only its existence is checked.
                if (_pitchfork != null)
                {
                    _beginConstruct(() =>
                    {
                        _pitchfork.Fill.Color = value;
                        _pitchfork.ReverseFill.Color = value;
                    });
                }
            }
        }
        /// <summary>
        /// Pitchfork control points are attached to the nearest OHLC-data value in vertical direction.
        /// </summary>
        [System.ComponentModel.Description("Pitchfork control points are attached to the nearest OHLC-data value in vertical direction.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool Magnetic
        {
            get { return _magnetic; }
            set
            {
                _magnetic = value;
                if (_medianLine != null && _topLine1 != null && _topLine2 != null && _pitchfork != null)
                {
                    // A change of Magnetic reruns the whole layout through _updateLayout.
                    _beginConstruct(OnMagneticChanged);
                }
            }
        }
        /// <summary>
        /// Pitchfork is clipped outside the main segment, and not shown on segment indicators.
        /// </summary>
        [System.ComponentModel.Description("Pitchfork is clipped outside the main segment, and not shown on segment indicators.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get { return _limitToStackSegment; }
            set
            {
                _limitToStackSegment = value;
                if (_medianLine != null && _topLine1 != null && _topLine2 != null && _pitchfork != null)
                {
                    _beginConstruct(() =>
                    {
                        bool _limit;
                        // All four series receive the new value.
                        _medianLine.LimitYToStackSegment = _limit = _topLine1.LimitYToStackSegment = _topLine2.LimitYToStackSegment = _pitchfork.LimitYToStackSegment = value;
                    });
                }
            }
        }
        #endregion

        #region FUNCTIONS
        //FUNCTIONS
        private void UpdateShape()
        {
            // Relies on the three control points added by InitPitchFork, in their list order.
            ControlPoint cp0 = _controlPoints[0];
            ControlPoint cp1 = _controlPoints[1];
            ControlPoint cp2 = _controlPoints[2];

            // Start hides every point; Resizing shows the handle and first tine but hides the
            // second; any other state shows all three and the band.
            if (_state == DrawingToolState.Start)
            {
                cp0.Visible = false;
                cp1.Visible = false;
                cp2.Visible = false;
            }
            else if (_state == DrawingToolState.Resizing)
            {
                cp0.Visible = true;
                cp1.Visible = true;
                cp2.Visible = false;
            }
            else
            {
                cp0.Visible = true;
                cp1.Visible = true;
                cp2.Visible = true;
                _pitchfork.Visible = true;
            }

            // When the handle and first tine coincide, nothing is recomputed and the series keep
            // their previous points.
            if (cp0.X != cp1.X || cp0.Y != cp1.Y)
            {
                // When Magnetic is set, the point arrays are left as they are and only the
                // Calculations update is requested. Snapped Y values are computed in UpdatePitchforkMagnetic.
                if (Magnetic == false)
                {
                    // Non-magnetic path: the control points' own Y values are used as they are.
                    CalculatePoints(cp0.X, cp1.X, cp2.X, cp0.Y, cp1.Y, cp2.Y);
                }
                Update(DrawingToolsUpdateFlags.Calculations);
            }
        }
        private void OnMagneticChanged()
        {
            _updateLayout();
        }
        /// <summary>
        /// Builds all four series from the handle (_timexvalue, _pricevalue) and the two tines. The
        /// median runs through the tines' midpoint to the X axis maximum when the handle lies at or
        /// left of that midpoint, and otherwise to the minimum. The band edges sit at the median
        /// plus and minus py, and the inner lines at plus and minus dy/2.
        /// </summary>
        private void CalculatePoints(double _timexvalue, double _timexvalue2, double _timexvalue3, double _pricevalue, double _pricevalue2, double _pricevalue3)
        {
            // Example: handle (0, 10), tines (4, 20) and (6, 12) give x2 = 5 and slope x3 = (16 −
            // 10) / (5 − 0) = 1.2. Then c = 10, dy = 20 − 14.8 = 5.2 and py = 5.2. At X = 6 the
            // band spans 12.0 to 22.4, so both tines lie on its edges.
            double x2 = (_timexvalue2 + _timexvalue3) / 2d;
            double x3 = ((_pricevalue2 + _pricevalue3) / 2d - _pricevalue) / (x2 - _timexvalue);
            double c = _pricevalue - x3 * _timexvalue;
            double dy = _pricevalue2 - (x3 * _timexvalue2 + c);
            double py = Math.Abs(dy);
            //Create maximum value
            double _axisMaxValue = _xAxis.Maximum;
            double _axisMinValue = _xAxis.Minimum;

            // The handle's side of the tines' midpoint decides whether everything extends right,
            // to the maximum, or left, to the minimum.
            if (_timexvalue <= x2)
            {
                //First from Left
                if (_timexvalue2 <= _timexvalue3)
                {
                    //First up
                    _pitchfork.Points = new HighLowSeriesPoint[]
                    {
                        new HighLowSeriesPoint(_timexvalue2,_pricevalue2,_pricevalue2),
                        new HighLowSeriesPoint(_timexvalue3,x3*_timexvalue3+c+py,x3*_timexvalue3+c-py),
                        new HighLowSeriesPoint(_axisMaxValue,x3*_axisMaxValue+c+py,x3*_axisMaxValue+c-py)
                    };
                    // In the example, this line starts a quarter of the way from tine 1 to tine 2,
                    // at (4.5, 18). It ends at (20, 36.6), which is 34 + 5.2 / 2.
                    _topLine1.Points = new SeriesPoint[]
                    {
                        new SeriesPoint(_timexvalue2+(_timexvalue3-_timexvalue2)/4, _pricevalue2+(_pricevalue3-_pricevalue2)/4),
                        new SeriesPoint(_axisMaxValue, x3*_axisMaxValue+c+dy/2)
                    };
                    _topLine2.Points = new SeriesPoint[]
                    {
                        new SeriesPoint(_timexvalue3-(_timexvalue3-_timexvalue2)/4, _pricevalue3-(_pricevalue3-_pricevalue2)/4),
                        new SeriesPoint(_axisMaxValue, x3 * _axisMaxValue + c - dy / 2)
                    };
                }
                else
                {
                    //first down
                    _pitchfork.Points = new HighLowSeriesPoint[]
                    {
                        new HighLowSeriesPoint(_timexvalue3,_pricevalue3,_pricevalue3),
                        new HighLowSeriesPoint(_timexvalue2,x3*_timexvalue2+c+py,x3*_timexvalue2+c-py),
                        new HighLowSeriesPoint(_axisMaxValue,x3*_axisMaxValue+c+py,x3*_axisMaxValue+c-py)
                    };
                    // When the second tine is earlier in X, the tines swap roles. The band starts
                    // at the second tine, and topLine1 starts a quarter of the way in from it,
                    // using −dy/2 so it stays on that tine's side of the median.
                    _topLine1.Points = new SeriesPoint[]
                    {
                        new SeriesPoint(_timexvalue3+(_timexvalue2-_timexvalue3)/4, _pricevalue3 + (_pricevalue2 - _pricevalue3)/4),
                        new SeriesPoint(_axisMaxValue, x3 * _axisMaxValue + c - dy / 2)
                    };
                    _topLine2.Points = new SeriesPoint[]
                    {
                        new SeriesPoint(_timexvalue2-(_timexvalue2-_timexvalue3)/4, _pricevalue2 - (_pricevalue2 - _pricevalue3)/4),
                        new SeriesPoint(_axisMaxValue, x3 * _axisMaxValue + c + dy / 2)
                    };
                }
                // In the example, the median runs from (0, 10) to (20, 34).
                _medianLine.Points = new SeriesPoint[]
                {
                new SeriesPoint(_timexvalue, _pricevalue),
                new SeriesPoint(_axisMaxValue, x3 * _axisMaxValue + c)
                };
            }
            else
            {
                //First from right
                if (_timexvalue2 <= _timexvalue3)
                {
                    //Second up
                    _pitchfork.Points = new HighLowSeriesPoint[]
                    {
                        new HighLowSeriesPoint(_axisMinValue,x3*_axisMinValue+c+py,x3*_axisMinValue+c-py),
                        new HighLowSeriesPoint(_timexvalue2,x3*_timexvalue2+c+py,x3*_timexvalue2+c-py),
                        new HighLowSeriesPoint(_timexvalue3,_pricevalue3,_pricevalue3)
                    };
                    // When the median extends left, the band and the inner lines start at the axis
                    // minimum and end at the later tine or at the quarter points.
                    _topLine1.Points = new SeriesPoint[]
                    {
                        new SeriesPoint(_axisMinValue, x3*_axisMinValue+c+dy/2),
                        new SeriesPoint(_timexvalue2+(_timexvalue3-_timexvalue2)/4, _pricevalue2+(_pricevalue3-_pricevalue2)/4)
                    };
                    _topLine2.Points = new SeriesPoint[]
                    {
                        new SeriesPoint(_axisMinValue, x3*_axisMinValue+c-dy/2),
                        new SeriesPoint(_timexvalue3-(_timexvalue3-_timexvalue2)/4, _pricevalue3-(_pricevalue3-_pricevalue2)/4)
                    };

                }
                else
                {
                    //Second Down
                    _pitchfork.Points = new HighLowSeriesPoint[]
                    {
                        new HighLowSeriesPoint(_axisMinValue,x3*_axisMinValue+c+py,x3*_axisMinValue+c-py),
                        new HighLowSeriesPoint(_timexvalue3,x3*_timexvalue3+c+py,x3*_timexvalue3+c-py),
                        new HighLowSeriesPoint(_timexvalue2,_pricevalue2,_pricevalue2)
                    };
                    // This mirrors the left-extended case with the tines swapped, keeping each
                    // inner line on the side of the tine it ends near.
                    _topLine1.Points = new SeriesPoint[]
                    {
                        new SeriesPoint(_axisMinValue, x3*_axisMinValue+c-dy/2),
                        new SeriesPoint(_timexvalue3+(_timexvalue2-_timexvalue3)/4, _pricevalue3+(_pricevalue2-_pricevalue3)/4)
                    };
                    _topLine2.Points = new SeriesPoint[]
                    {
                        new SeriesPoint(_axisMinValue, x3*_axisMinValue+c+dy/2),
                        new SeriesPoint(_timexvalue2-(_timexvalue2-_timexvalue3)/4, _pricevalue2-(_pricevalue2-_pricevalue3)/4)
                    };

                }
                // The median runs from the left axis edge to the handle.
                _medianLine.Points = new SeriesPoint[]
                {
                new SeriesPoint(_axisMinValue, x3 * _axisMinValue + c),
                new SeriesPoint(_timexvalue, _pricevalue)
                };
            }
        }
        /// <summary>
        /// Magnetic recalculation. Each control point's Y is replaced by the value in closeValues at
        /// its X rounded to the nearest index. For example, X = 3.6 reads index 4.
        /// </summary>
        internal void UpdatePitchforkMagnetic(double[] closeValues)
        {
            // Uses the same three control points as UpdateShape, by index.
            ControlPoint cp0 = _controlPoints[0];
            ControlPoint cp1 = _controlPoints[1];
            ControlPoint cp2 = _controlPoints[2];

            double _cp0Value = cp0.Y;
            double _cp1Value = cp1.Y;
            double _cp2Value = cp2.Y;

            // If closeValues is null, or a point's X lies outside 0 to Length − 1, that point
            // keeps its own Y.
            if (closeValues != null)
            {
                //For magnetic estimation
                if (cp0.X >= 0 && cp0.X <= closeValues.Length - 1)
                {
                    // Math.Round rounds halves to even, so X = 2.5 reads index 2 and X = 3.5 reads
                    // index 4. The range check keeps the rounded index within the array.
                    _cp0Value = closeValues[(int)Math.Round(cp0.X)];
                }
                if (cp1.X >= 0 && cp1.X <= closeValues.Length - 1)
                {
                    _cp1Value = closeValues[(int)Math.Round(cp1.X)];
                }
                if (cp2.X >= 0 && cp2.X <= closeValues.Length - 1)
                {
                    _cp2Value = closeValues[(int)Math.Round(cp2.X)];
                }
            }
            // The snapped values go only into the computed series; the control points' Y values
            // are not changed.
            CalculatePoints(cp0.X, cp1.X, cp2.X, _cp0Value, _cp1Value, _cp2Value);
        }
        #endregion
    };
};
