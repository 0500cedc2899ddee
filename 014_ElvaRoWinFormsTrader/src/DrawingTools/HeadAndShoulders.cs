/*
 * Draws a seven-point head-and-shoulders figure on a trading chart. It has a polyline through the
 * control points, a dotted neckline through points 2 and 4, and three filled triangles over the
 * left shoulder, the head and the right shoulder. _addTo takes the chart axes and calls
 * CreateShape, which registers all five series with the view and adds seven control points; every
 * other method addresses these by their list order, 0 to 6. UpdateStyle runs through
 * _updateLayout: it shows one more control point per drawing state and, unless Magnetic is set,
 * redraws from the points' own coordinates. Calculate redraws with Y values taken from an
 * open-price array, and property setters store their value and restyle existing series through
 * _beginConstruct.
 */
using System;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;
using ElvaRo.WinForms.Charting.EventMarkers;
using System.Collections.Generic;
using ElvaRo.WinForms.Charting;
using System.Drawing;
using System.Linq;

namespace ElvaRo.WinForms.Trader.DrawingTools
{
    /// <summary>
    /// Head and Shoulders Drawing
    /// </summary>
    public class HeadAndShoulders : DrawingTool
    {
        #region Variables

        /// <summary>
        /// Graphical series
        /// </summary>
        private FreeformPointLineSeries _patternLine; //Head and Shoulders' line

        /// <summary>
        /// Graphical series
        /// </summary>
        private FreeformPointLineSeries _neckLine; //neckline

        /// <summary>
        /// Graphical series
        /// </summary>
        private PolygonSeries _leftPeakArea; //peak area
        /// <summary>
        /// Triangles over the head (points 2, 3, 4) and the right shoulder (points 4, 5 and the
        /// neckline crossing). Like the left one they start hidden: UpdateStyle shows the head
        /// triangle, and DrawPattern shows or hides the right one.
        /// </summary>
        private PolygonSeries _headArea; //peak area
        private PolygonSeries _rightPeakArea; //peak area

        /// <summary>
        /// Magnetic state
        /// </summary>
        internal bool _magnetic = false;

        /// <summary>
        /// Line color
        /// </summary>
        internal System.Drawing.Color _lineColor = Definitions.AppearanceSettings.LineSeriesColor;

        /// <summary>
        /// Line thickness
        /// </summary>
        internal double _lineWidth = 2;

        /// <summary>
        /// Peak area Fill color
        /// </summary>
        internal System.Drawing.Color _fillColor = Definitions.AppearanceSettings.DrawingToolFillColor;

        /// <summary>
        /// Label color
        /// </summary>
        internal System.Drawing.Color _labelColor = Definitions.AppearanceSettings.AxisLabelsColor;

        /// <summary>
        /// CreateShape copies this onto all five series, so a value set before the tool is added
        /// still takes effect.
        /// </summary>
        internal bool _limitYToStackSegment = false;

        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public HeadAndShoulders()
        {
            // These setters run while the series are still null, so only the backing fields change
            // here; each setter's null check skips the restyle.
            LineColor = Definitions.AppearanceSettings.LineSeriesColor;
            FillColor = Definitions.AppearanceSettings.DrawingToolFillColor;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Produces the graphics
        /// </summary>
        private void CreateShape()
        {
            //Head and Shoulders' line and control point series create
            _patternLine = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            _patternLine.Tag = this;
            _patternLine.AllowUserInteraction = false;
            _patternLine.ShowInLegendBox = false;
            _patternLine.IncludeInAutoFit = false;
            _view.FreeformPointLineSeries.Add(_patternLine);

            // The neckline starts hidden and dotted at width 1. UpdateStyle shows it in the
            // Drawing5D state, and LineColor keeps it at width 1 when recoloring.
            _neckLine = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            _neckLine.Tag = this;
            _neckLine.LineStyle.Color = LineColor;
            _neckLine.LineStyle.Pattern = LinePattern.DotDotDot;
            _neckLine.LineStyle.Width = 1;
            _neckLine.AllowUserInteraction = false;
            _neckLine.ShowInLegendBox = false;
            _neckLine.IncludeInAutoFit = false;
            _neckLine.Visible = false;
            _view.FreeformPointLineSeries.Add(_neckLine);

            // Each fill triangle has a zero-width, fully transparent border so only the fill
            // shows, sits behind other series and starts hidden; DrawPattern and UpdateStyle turn
            // them on.
            _leftPeakArea = new PolygonSeries(_view, _xAxis, _yAxis);
            _leftPeakArea.Tag = this;
            _leftPeakArea.Border.Width = 0;
            _leftPeakArea.Border.Color = System.Drawing.Color.FromArgb(0, 0, 0, 0);
            _leftPeakArea.Fill.GradientFill = GradientFill.Solid;
            _leftPeakArea.Fill.Color = FillColor;
            _leftPeakArea.AllowUserInteraction = false;
            _leftPeakArea.ShowInLegendBox = false;
            _leftPeakArea.IncludeInAutoFit = false;
            _leftPeakArea.Visible = false;
            _leftPeakArea.Behind = true;
            _view.PolygonSeries.Add(_leftPeakArea);

            _headArea = new PolygonSeries(_view, _xAxis, _yAxis);
            _headArea.Tag = this;
            _headArea.Border.Width = 0;
            _headArea.Border.Color = System.Drawing.Color.FromArgb(0, 0, 0, 0);
            _headArea.Fill.GradientFill = GradientFill.Solid;
            _headArea.Fill.Color = FillColor;
            _headArea.AllowUserInteraction = false;
            _headArea.ShowInLegendBox = false;
            _headArea.IncludeInAutoFit = false;
            _headArea.Visible = false;
            _headArea.Behind = true;
            _view.PolygonSeries.Add(_headArea);

            _rightPeakArea = new PolygonSeries(_view, _xAxis, _yAxis);
            _rightPeakArea.Tag = this;
            _rightPeakArea.Border.Width = 0;
            _rightPeakArea.Border.Color = System.Drawing.Color.FromArgb(0, 0, 0, 0);
            _rightPeakArea.Fill.GradientFill = GradientFill.Solid;
            _rightPeakArea.Fill.Color = FillColor;
            _rightPeakArea.AllowUserInteraction = false;
            _rightPeakArea.ShowInLegendBox = false;
            _rightPeakArea.IncludeInAutoFit = false;
            _rightPeakArea.Visible = false;
            _rightPeakArea.Behind = true;
            _view.PolygonSeries.Add(_rightPeakArea);

            //LimitYToStackSegment
            _patternLine.LimitYToStackSegment = _neckLine.LimitYToStackSegment = _leftPeakArea.LimitYToStackSegment = _headArea.LimitYToStackSegment = _rightPeakArea.LimitYToStackSegment = LimitYToStackSegment;

            //Control points
            ControlPoint controlPoint0101 = new ControlPoint();
            // All seven points are bound to the pattern line, and their order in _controlPoints
            // fixes indexes 0 to 6. DrawPattern, Calculate, UpdateStyle and LabelColor all reach
            // them by these indexes.
            controlPoint0101.Init(this, _patternLine);

            ControlPoint controlPoint0102 = new ControlPoint();
            controlPoint0102.Init(this, _patternLine);
            // Only indexes 1, 3 and 5 get labels, and LabelColor recolors exactly these three.
            controlPoint0102.SetLabel("Left Shoulder");
            controlPoint0102.SetLabelColor(LabelColor);

            ControlPoint controlPoint0103 = new ControlPoint();
            controlPoint0103.Init(this, _patternLine);

            ControlPoint controlPoint0104 = new ControlPoint();
            controlPoint0104.Init(this, _patternLine);
            controlPoint0104.SetLabel("Head");
            controlPoint0104.SetLabelColor(LabelColor);

            ControlPoint controlPoint0105 = new ControlPoint();
            controlPoint0105.Init(this, _patternLine);

            ControlPoint controlPoint0106 = new ControlPoint();
            controlPoint0106.Init(this, _patternLine);
            controlPoint0106.SetLabel("Right Shoulder");
            controlPoint0106.SetLabelColor(LabelColor);

            ControlPoint controlPoint0107 = new ControlPoint();
            controlPoint0107.Init(this, _patternLine);

            //Add items to collection
            _controlPoints.Add(controlPoint0101);
            _controlPoints.Add(controlPoint0102);
            _controlPoints.Add(controlPoint0103);
            _controlPoints.Add(controlPoint0104);
            _controlPoints.Add(controlPoint0105);
            _controlPoints.Add(controlPoint0106);
            _controlPoints.Add(controlPoint0107);

            //Style settings
            ChartRoutines.UpdateLineAndControlPointStyle(_patternLine, LineWidth, LineColor);
        }

        /// <summary>
        /// Creates the object
        /// </summary>
        internal override void _addTo(TradingChart owner)
        {
            // _owner is read only after base._addTo has run. The axes must be set before
            // CreateShape, which builds every series on them.
            base._addTo(owner);

            //Chart parts
            _xAxis = _owner._xAxis;
            _yAxis = _owner.GetIndicatorOwner(this);

            //Create Shape
            CreateShape();
        }

        /// <summary>
        /// Gets event markers that can be put on the object (Annotations)
        /// </summary>
        internal override List<SeriesEventMarker> GetEventMarkers()
        {
            // Annotations are held on the pattern line's marker list, which _dispose clears before
            // removing the line.
            return _patternLine.SeriesEventMarkers;
        }

        /// <summary>
        /// Removes object from chart.
        /// </summary>
        internal override void _dispose()
        {
            //Clear annotations
            if (_patternLine != null)
            {
                // Each series is removed from the view, disposed and nulled behind its own null
                // check, so calling _dispose before _addTo, or a second time, skips series that
                // are already gone.
                _patternLine.SeriesEventMarkers.Clear();
                _view.FreeformPointLineSeries.Remove(_patternLine);
                _patternLine.Dispose();
                _patternLine = null;
            }

            if (_neckLine != null)
            {
                _view.FreeformPointLineSeries.Remove(_neckLine);
                _neckLine.Dispose();
                _neckLine = null;
            }

            if (_leftPeakArea != null)
            {
                _view.PolygonSeries.Remove(_leftPeakArea);
                _leftPeakArea.Dispose();
                _leftPeakArea = null;
            }

            if (_headArea != null)
            {
                _view.PolygonSeries.Remove(_headArea);
                _headArea.Dispose();
                _headArea = null;
            }

            if (_rightPeakArea != null)
            {
                _view.PolygonSeries.Remove(_rightPeakArea);
                _rightPeakArea.Dispose();
                _rightPeakArea = null;
            }

            //Base component
            base._dispose();
        }

        /// <summary>
        /// Update object styles
        /// </summary>
        internal override void _updateLayout()
        {
            // UpdateStyle goes through _beginConstruct rather than being called directly, the same
            // route the property setters use.
            _beginConstruct(UpdateStyle);
        }

        /// <summary>
        /// Draws the Head and Shoulders line
        /// </summary>
        private void DrawPattern(double tracker0, double tracker1, double tracker2, double tracker3, double tracker4, double tracker5, double tracker6, double tracker7, double tracker8, double tracker9, double tracker10, double tracker11, double tracker12, double tracker13)
        {
            //Head and Shoulders' line
            _patternLine.Points = new SeriesPoint[2] { new SeriesPoint(tracker0, tracker7), new SeriesPoint(tracker1, tracker8) };
            // The arguments are seven X values (tracker0 to tracker6) followed by the seven
            // matching Y values (tracker7 to tracker13), so point i is (tracker i, tracker i+7).
            // The line always starts with points 0 and 1, and each later point is appended only if
            // its control point is visible, so the polyline grows as UpdateStyle reveals points.
            if (_controlPoints[2].Visible == true) _patternLine.AddPoints(new SeriesPoint[1] { new SeriesPoint(tracker2, tracker9) }, false);
            if (_controlPoints[3].Visible == true) _patternLine.AddPoints(new SeriesPoint[1] { new SeriesPoint(tracker3, tracker10) }, false);
            if (_controlPoints[4].Visible == true)
            {
                _patternLine.AddPoints(new SeriesPoint[1] { new SeriesPoint(tracker4, tracker11) }, false);

                // The neckline is the line through points 2 and 4 (slope m1, intercept b1); it is
                // crossed with the line through points 0 and 1 at x = (b1 - b2) / (m2 - m1).
                // Example: points 2 (10, 100) and 4 (20, 100) give m1 = 0 and b1 = 100, and points
                // 0 (0, 90) and 1 (5, 110) give m2 = 4 and b2 = 90. So x = 10 / 4 = 2.5 and y =
                // 100.
                double neckLineEq1m = (tracker11 - tracker9) / (tracker4 - tracker2);
                double neckLineEq1b = tracker9 - neckLineEq1m * tracker2;
                double neckLineEq2m = (tracker8 - tracker7) / (tracker1 - tracker0);
                double neckLineEq2b = (tracker7 - neckLineEq2m * tracker0);

                double neckLineBreak1x = (neckLineEq1b - neckLineEq2b) / (neckLineEq2m - neckLineEq1m);
                double neckLineBreak1y = neckLineEq1m * neckLineBreak1x + neckLineEq1b;

                //If neckline breaks inside window, draw the other neckline calulations, if it does not break, only draw one neckline point, and disable the second neckline.
                if (neckLineBreak1x >= Math.Min(tracker0, tracker1) && neckLineBreak1x <= Math.Max(tracker0, tracker1) && neckLineBreak1y >= Math.Min(tracker7, tracker8) && neckLineBreak1y <= Math.Max(tracker7, tracker8))
                {
                    // The crossing lies inside the bounding box of segment 0 to 1 (in the example,
                    // 2.5 is in [0, 5] and 100 is in [90, 110]). So the neckline starts there and
                    // runs to the X-axis maximum, and the left triangle spans the crossing, point
                    // 1 and point 2. Parallel lines (m1 equal to m2) give an infinite or NaN
                    // crossing, which fails this range test and goes to the else branch.
                    _neckLine.Points = new SeriesPoint[2] { new SeriesPoint(neckLineBreak1x, neckLineBreak1y), new SeriesPoint(_xAxis.Maximum, neckLineEq1m * _xAxis.Maximum + neckLineEq1b) };
                    _leftPeakArea.Visible = true;
                    _leftPeakArea.Points = new PointDouble2D[3] { new PointDouble2D(neckLineBreak1x, neckLineEq1m * neckLineBreak1x + neckLineEq1b), new PointDouble2D(tracker1, tracker8), new PointDouble2D(tracker2, tracker9) };
                }
                else
                {
                    // With no crossing inside the segment, the neckline spans the whole visible X
                    // range and the left triangle is hidden.
                    _neckLine.Points = new SeriesPoint[2] { new SeriesPoint(_xAxis.Minimum, neckLineEq1m * _xAxis.Minimum + neckLineEq1b), new SeriesPoint(_xAxis.Maximum, neckLineEq1m * _xAxis.Maximum + neckLineEq1b) };
                    _leftPeakArea.Visible = false;
                }



                // The head triangle is rewritten on every call once point 4 is visible;
                // UpdateStyle sets its visibility, not this method.
                _headArea.Points = new PointDouble2D[3] { new PointDouble2D(tracker2, tracker9), new PointDouble2D(tracker3, tracker10), new PointDouble2D(tracker4, tracker11) };
            }
            if (_controlPoints[5].Visible == true) _patternLine.AddPoints(new SeriesPoint[1] { new SeriesPoint(tracker5, tracker12) }, false);
            if (_controlPoints[6].Visible == true)
            {
                _patternLine.AddPoints(new SeriesPoint[1] { new SeriesPoint(tracker6, tracker13) }, false);

                // The same neckline is now crossed with the segment from point 5 to point 6. Only
                // the neckline's second point is changed below, so this relies on point 4 also
                // being visible: the block above has then just set _neckLine.Points. UpdateStyle
                // reveals index 4 before index 6.
                double neckLineEq1m = (tracker11 - tracker9) / (tracker4 - tracker2);
                double neckLineEq1b = tracker9 - neckLineEq1m * tracker2;

                double neckLineEq2m = (tracker13 - tracker12) / (tracker6 - tracker5);
                double neckLineEq2b = tracker13 - neckLineEq2m * tracker6;

                double neckLineBreak2x = (neckLineEq1b - neckLineEq2b) / (neckLineEq2m - neckLineEq1m);
                double neckLineBreak2y = neckLineEq1m * neckLineBreak2x + neckLineEq1b;



                //If neckline breaks inside window, draw the other neckline calulations, if it does not break, only draw one neckline coordinate, and disable the second neckline range colouring, that would otherwise colour the space under the first neckline.
                if (neckLineBreak2x >= Math.Min(tracker5, tracker6) && neckLineBreak2x <= Math.Max(tracker5, tracker6) && neckLineBreak2y >= Math.Min(tracker12, tracker13) && neckLineBreak2y <= Math.Max(tracker12, tracker13))
                {
                    // A crossing inside segment 5 to 6 ends the neckline there and shows the right
                    // triangle over point 4, point 5 and the crossing. Otherwise the neckline
                    // keeps running to the X-axis maximum and the right triangle is hidden.
                    _neckLine.Points[1].X = neckLineBreak2x;
                    _neckLine.Points[1].Y = neckLineBreak2y;
                    _rightPeakArea.Visible = true;
                    _rightPeakArea.Points = new PointDouble2D[3] { new PointDouble2D(tracker4, tracker11), new PointDouble2D(tracker5, tracker12), new PointDouble2D(neckLineBreak2x, neckLineEq1m * neckLineBreak2x + neckLineEq1b) };
                }
                else
                {
                    _neckLine.Points[1].X = _xAxis.Maximum;
                    _neckLine.Points[1].Y = neckLineEq1m * _xAxis.Maximum + neckLineEq1b;
                    _rightPeakArea.Visible = false;
                }
            }
        }

        /// <summary>
        /// Calculation
        /// </summary>
        internal void Calculate(double[] openValues)
        {
            //Gets the control points from collection
            var cpLeftShoulderBottom = _controlPoints[0];
            var cpLeftShoulderTop = _controlPoints[1];
            var cpLeftShoulderTrendContinue = _controlPoints[2];
            var cpHeadBottom = _controlPoints[3];
            var cpHeadTop = _controlPoints[4];
            var cpHeadTrendContinue = _controlPoints[5];
            var cpRightShoulder = _controlPoints[6];

            // Y values default to the control points' own Y. With an array, each point whose X
            // lies in [0, Length - 1] takes the open value at its rounded X instead. Example: with
            // Length 10, X = 8.6 passes and reads index 9, while X = -0.3 or 9.2 fails and keeps
            // its own Y. Because the unrounded X is checked, rounding never leaves the array.
            var bPrice = cpLeftShoulderBottom.Y;
            var tPrice = cpLeftShoulderTop.Y;
            var rsPrice = cpLeftShoulderTrendContinue.Y;
            var bhPrice = cpHeadBottom.Y;
            var thPrice = cpHeadTop.Y;
            var rhPrice = cpHeadTrendContinue.Y;
            var endPrice = cpRightShoulder.Y;
            // A null array leaves every point at its own Y, which matches what UpdateStyle draws
            // when Magnetic is off.
            if (openValues != null)
            {
                if (cpLeftShoulderBottom.X >= 0 && cpLeftShoulderBottom.X <= openValues.Length - 1) bPrice = openValues[(int)Math.Round(cpLeftShoulderBottom.X)];
                if (cpLeftShoulderTop.X >= 0 && cpLeftShoulderTop.X <= openValues.Length - 1) tPrice = openValues[(int)Math.Round(cpLeftShoulderTop.X)];
                if (cpLeftShoulderTrendContinue.X >= 0 && cpLeftShoulderTrendContinue.X <= openValues.Length - 1) rsPrice = openValues[(int)Math.Round(cpLeftShoulderTrendContinue.X)];
                if (cpHeadBottom.X >= 0 && cpHeadBottom.X <= openValues.Length - 1) bhPrice = openValues[(int)Math.Round(cpHeadBottom.X)];
                if (cpHeadTop.X >= 0 && cpHeadTop.X <= openValues.Length - 1) thPrice = openValues[(int)Math.Round(cpHeadTop.X)];
                if (cpHeadTrendContinue.X >= 0 && cpHeadTrendContinue.X <= openValues.Length - 1) rhPrice = openValues[(int)Math.Round(cpHeadTrendContinue.X)];
                if (cpRightShoulder.X >= 0 && cpRightShoulder.X <= openValues.Length - 1) endPrice = openValues[(int)Math.Round(cpRightShoulder.X)];
            }

            //Draws the Head and Shoulders graphics
            DrawPattern(cpLeftShoulderBottom.X, cpLeftShoulderTop.X, cpLeftShoulderTrendContinue.X, cpHeadBottom.X, cpHeadTop.X, cpHeadTrendContinue.X, cpRightShoulder.X, bPrice, tPrice, rsPrice, bhPrice, thPrice, rhPrice, endPrice);
        }

        #endregion

        #region Properties
        /// <summary>
        /// The color of the Head and Shoulders line.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the color of the Head and Shoulders line.")]
        public System.Drawing.Color LineColor
        {
            get { return _lineColor; }
            set
            {
                _lineColor = value;
                // The value is copied to a local for the closure handed to _beginConstruct. Both
                // the pattern line and the neckline are recolored, and the neckline is kept at
                // width 1.
                System.Drawing.Color lineColor = value;

                // Before _addTo creates the series only the field is set; CreateShape later reads
                // LineColor for the neckline and the pattern line.
                if (_patternLine != null && _neckLine != null)
                {
                    this._beginConstruct(() =>
                    {
                        ChartRoutines.UpdateLineAndControlPointStyle(this._patternLine,
                                        this.LineWidth,
                                        lineColor);

                        ChartRoutines.UpdateLineAndControlPointStyle(this._neckLine,
                                                1,
                                                lineColor);
                    });


                }
            }
        }

        /// <summary>
        /// The Line thickness.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the width of the Head and Shoulders line.")]
        [System.ComponentModel.DefaultValue(2.0)]
        public double LineWidth
        {
            get { return _lineWidth; }
            set
            {
                _lineWidth = value;
                // Only the pattern line takes the new width; the neckline stays at 1.
                if (_patternLine != null)
                {
                    this._beginConstruct(() =>
                    {
                        ChartRoutines.UpdateLineAndControlPointStyle(this._patternLine,
                                    value,
                                    this.LineColor);
                    });
                }
            }
        }

        /// <summary>
        /// The color of the peak areas.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the color of the peak areas.")]
        public System.Drawing.Color FillColor
        {
            get { return _fillColor; }
            set
            {
                _fillColor = value;
                System.Drawing.Color fillColor = value;
                // The three triangles are recolored together, and only once all of them exist;
                // before that, CreateShape reads FillColor when it builds them.
                if (_leftPeakArea != null && _headArea != null && _rightPeakArea != null)
                {
                    this._beginConstruct(() =>
                    {
                        this._leftPeakArea.Fill.Color = fillColor;
                        this._headArea.Fill.Color = fillColor;
                        this._rightPeakArea.Fill.Color = fillColor;
                    });
                }
            }
        }

        /// <summary>
        /// The color of the labels.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the color of the labels")]
        public System.Drawing.Color LabelColor
        {
            get { return _labelColor; }
            set
            {
                _labelColor = value;
                System.Drawing.Color labelColor = value;
                // A non-null pattern line means CreateShape has run, so all seven control points
                // exist and indexes 1, 3 and 5 are the labeled ones.
                if (_patternLine != null)
                {
                    this._beginConstruct(() =>
                    {
                        this._controlPoints[1].SetLabelColor(labelColor);
                        this._controlPoints[3].SetLabelColor(labelColor);
                        this._controlPoints[5].SetLabelColor(labelColor);
                    });
                }
            }
        }

        /// <summary>
        /// If true, ControlPoints are attached to the nearest OHLC value in y-direction.
        /// </summary>
        [System.ComponentModel.Description("Head and Shoulders' control points are attached to the nearest OHLC-data value in vertical direction.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool Magnetic
        {
            get { return _magnetic; }
            set
            {
                _magnetic = value;

                if (_patternLine != null)
                {
                    // OnMagnetic reruns _updateLayout, so UpdateStyle sees the new flag. When it
                    // is true, UpdateStyle skips DrawPattern on the points' own Y, which leaves
                    // Calculate as this class's other path to DrawPattern.
                    this._beginConstruct(OnMagnetic);
                }
            }
        }

        /// <summary>
        /// If true, clipped outside main segment and not shown on segment indicators.
        /// </summary>
        [System.ComponentModel.Description("Head and Shoulders is clipped outside the main segment, and not shown on segment indicators.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get { return _limitYToStackSegment; }
            set
            {
                _limitYToStackSegment = value;
                bool limitY = value;
                // Applied only once all five series exist; otherwise CreateShape copies the stored
                // value when it builds them.
                if (_patternLine != null && _neckLine != null && _leftPeakArea != null && _headArea != null && _rightPeakArea != null)
                {
                    this._beginConstruct(() =>
                    {
                        _patternLine.LimitYToStackSegment = _neckLine.LimitYToStackSegment = _leftPeakArea.LimitYToStackSegment = _headArea.LimitYToStackSegment = _rightPeakArea.LimitYToStackSegment = limitY;
                    });
                }
            }
        }

        #endregion

        #region Routines

        /// <summary>
        /// Updates object style to latest settings
        /// </summary>
        void UpdateStyle()
        {
            var CP1 = _controlPoints[0];
            var CP2 = _controlPoints[1];
            var CP3 = _controlPoints[2];
            var CP4 = _controlPoints[3];
            var CP5 = _controlPoints[4];
            var CP6 = _controlPoints[5];
            var CP7 = _controlPoints[6];

            //Control points and labels
            if (_state == DrawingToolState.Start)
            {
                CP1.Visible = false;
                CP2.Visible = false;
                CP3.Visible = false;
                CP4.Visible = false;
                CP5.Visible = false;
                CP6.Visible = false;
                CP7.Visible = false;


            }
            //Leftmost
            else if (_state == DrawingToolState.Resizing)
            {
                // Resizing is the first state after Start and shows the first two points at once,
                // with the label on index 1.
                CP1.Visible = true;
                CP2.Visible = true;

                CP2._marker.Label.Visible = true;
            }
            else if (_state == DrawingToolState.Drawing3D)
            {
                CP3.Visible = true;
            }
            //Middle
            else if (_state == DrawingToolState.Drawing4D)
            {
                CP4.Visible = true;
                CP4._marker.Label.Visible = true;
            }
            else if (_state == DrawingToolState.Drawing5D)
            {
                // From Drawing5D on, points 2 and 4 both exist, so DrawPattern can place the
                // neckline and head triangle that are made visible here.
                CP5.Visible = true;
                _neckLine.Visible = true;
                _headArea.Visible = true;
            }
            else if (_state == DrawingToolState.Drawing6D)
            {
                // Index 5 carries the third label, the last one LabelColor manages.
                CP6.Visible = true;
                CP6._marker.Label.Visible = true;
            }
            //Rightmost
            else if (_state == DrawingToolState.Drawing7D)
            {
                CP7.Visible = true;
            }


            //Style
            if (_state != DrawingToolState.Start)
            {
                //Calculate line
                if (this.Magnetic == false)
                {
                    // When not magnetic, the pattern is drawn straight from the control points' X
                    // and Y. The Calculations update below follows in both cases.
                    DrawPattern(CP1.X, CP2.X, CP3.X, CP4.X, CP5.X, CP6.X, CP7.X, CP1.Y, CP2.Y, CP3.Y, CP4.Y, CP5.Y, CP6.Y, CP7.Y);
                }

                Update(DrawingToolsUpdateFlags.Calculations);
            }
        }

        /// <summary>
        /// The Magnetic setter hands this to _beginConstruct. It only reruns _updateLayout, which
        /// in turn hands UpdateStyle to _beginConstruct.
        /// </summary>
        private void OnMagnetic()
        {
            _updateLayout();
        }
        #endregion
    }
}
