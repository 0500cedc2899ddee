/*
 * Draws a Fibonacci fan on a trading chart from two control points: a main line from the first
 * point to the second, and three more lines from the first point to the 61.8%, 50% and 38.2%
 * levels of the vertical span at the second point's X. Four translucent triangles fill the gaps
 * between neighbouring lines, and four text markers at the right-hand ends show the level numbers.
 * Nothing is drawn until _addTo supplies the owner's axes and calls InitializeSeries; before that,
 * the property setters only store their values, and InitializeSeries reads them when it builds the
 * series. After that, _updateLayout recomputes the geometry from the control points each time. In
 * magnetic mode it leaves the geometry to CalculateMagneticPoints, which snaps the Y ends to
 * values from a data array indexed by X. _dispose removes every series and marker from the view
 * again.
 */
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.DrawingTools
{
    /// <summary>
    /// Fibonacci Fan tool. Starting and ending points are defined by the two control points.
    /// It has a Magnetic mode to fit to the values of the underlying stock series.
    /// </summary>
    public class FibonacciFan : DrawingTool
    {
        /// <summary>
        /// fanLine1 is the full 100% line between the control points and carries both of them.
        /// fanLine2, fanLine3 and fanLine4 end at the 61.8%, 50% and 38.2% levels.
        /// </summary>
        private FreeformPointLineSeries fanLine1;
        private FreeformPointLineSeries fanLine2;
        private FreeformPointLineSeries fanLine3;
        private FreeformPointLineSeries fanLine4;
        /// <summary>
        /// Triangles between neighbouring fan lines: fanArea1 lies between 100% and 61.8%, fanArea2
        /// between 61.8% and 50%, fanArea3 between 50% and 38.2%, and fanArea4 between 38.2% and
        /// the horizontal at the start point's Y.
        /// </summary>
        private PolygonSeries fanArea1;
        private PolygonSeries fanArea2;
        private PolygonSeries fanArea3;
        private PolygonSeries fanArea4;
        /// <summary>
        /// Labels "100.0", "61.8", "50.0" and "38.2" in that order. They are attached to
        /// fanDataPointSeries, not to the lines.
        /// </summary>
        private SeriesEventMarker fanLabel1;
        private SeriesEventMarker fanLabel2;
        private SeriesEventMarker fanLabel3;
        private SeriesEventMarker fanLabel4;
        /// <summary>
        /// No data points are added to this series here; it serves as the owner of the four label
        /// markers.
        /// </summary>
        private StockSeries fanDataPointSeries;

        private bool magnetic = false;
        private bool filledPolygons = false;
        /// <summary>
        /// Replaced in the constructor by the appearance setting, so this initial value only lasts
        /// until construction finishes.
        /// </summary>
        private Color lineColor = Definitions.DeepYellow;
        private double lineWidthP = lineWidthD;
        /// <summary>
        /// The same constant feeds the field initializer and the DefaultValue attribute on
        /// LineWidth, so a designer reset and a new instance agree on 2.0.
        /// </summary>
        private const double lineWidthD = 2.0;
        /// <summary>
        /// Copied to every series when InitializeSeries runs, and pushed to all of them again by
        /// the LimitYToStackSegment setter.
        /// </summary>
        private bool limitYToStackSegment = false;

        //Labeling
        private Color labelColor = System.Drawing.Color.White;
        /// <summary>
        /// Stored as a positive pixel count but applied as the negated marker Offset.Y, both in
        /// CreateFanLabel and in the LabelDistance setter.
        /// </summary>
        private int labelDistance = 10;


        /// <summary>
        /// Create instance of FibonacciFan class
        /// </summary>
        public FibonacciFan() : base()
        {
            // The series do not exist yet at this point, so the setters' null checks skip the
            // chart work and only the fields change. InitializeSeries picks the values up later.
            this.LineColor = Definitions.AppearanceSettings.LineSeriesColor;
            this.LabelColor = Definitions.AppearanceSettings.AxisLabelsColor;
        }

        /// <summary>
        /// Requires _view, _xAxis and _yAxis to be set first, which _addTo does. fanDataPointSeries
        /// must exist before the labels are built, because CreateFanLabel passes it to each
        /// marker's constructor.
        /// </summary>
        private void InitializeSeries()
        {
            // No LineStyle is set on the main line here. It is styled at the end of this method,
            // together with its control points, through ChartRoutines.
            fanLine1 = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            fanLine1.Tag = this;
            fanLine1.AllowUserInteraction = true;
            fanLine1.Highlight = Highlight.None;
            fanLine1.ShowInLegendBox = false;
            fanLine1.IncludeInAutoFit = false;
            _view.FreeformPointLineSeries.Add(fanLine1);

            fanLine2 = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            fanLine2.Tag = this;
            fanLine2.AllowUserInteraction = true;
            fanLine2.Highlight = Highlight.None;
            fanLine2.ShowInLegendBox = false;
            fanLine2.IncludeInAutoFit = false;
            fanLine2.LineStyle.Color = this.LineColor;
            fanLine2.LineStyle.Width = (float)this.LineWidth;
            _view.FreeformPointLineSeries.Add(fanLine2);

            fanLine3 = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            fanLine3.Tag = this;
            fanLine3.AllowUserInteraction = true;
            fanLine3.Highlight = Highlight.None;
            fanLine3.ShowInLegendBox = false;
            fanLine3.IncludeInAutoFit = false;
            fanLine3.LineStyle.Color = this.LineColor;
            fanLine3.LineStyle.Width = (float)this.LineWidth;
            _view.FreeformPointLineSeries.Add(fanLine3);

            fanLine4 = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            fanLine4.Tag = this;
            fanLine4.AllowUserInteraction = true;
            fanLine4.Highlight = Highlight.None;
            fanLine4.ShowInLegendBox = false;
            fanLine4.IncludeInAutoFit = false;
            fanLine4.LineStyle.Color = this.LineColor;
            fanLine4.LineStyle.Width = (float)this.LineWidth;
            _view.FreeformPointLineSeries.Add(fanLine4);

            // The polygons take no user interaction and show no border, so clicks and outlines
            // come only from the lines. An alpha of 40 out of 255 keeps the fill translucent over
            // the price data.
            fanArea1 = new PolygonSeries(_view, _xAxis, _yAxis);
            fanArea1.Tag = this;
            fanArea1.AllowUserInteraction = false;
            fanArea1.BorderVisible = false;
            fanArea1.Fill.GradientFill = GradientFill.Solid;
            fanArea1.Fill.Color = Color.FromArgb(40, 250, 200, 50);
            fanArea1.ShowInLegendBox = false;
            fanArea1.IncludeInAutoFit = false;
            // Fills exist from the start but are shown only when FillEnabled is true. Their points
            // are computed whether they are visible or not.
            fanArea1.Visible = this.FillEnabled;
            fanArea1.LimitYToStackSegment = LimitYToStackSegment;

            
            _view.PolygonSeries.Add(fanArea1);

            fanArea2 = new PolygonSeries(_view, _xAxis, _yAxis);
            fanArea2.Tag = this;
            fanArea2.AllowUserInteraction = false;
            fanArea2.BorderVisible = false;
            fanArea2.Fill.GradientFill = GradientFill.Solid;
            fanArea2.Fill.Color = Color.FromArgb(40, 100, 250, 50);
            fanArea2.ShowInLegendBox = false;
            fanArea2.IncludeInAutoFit = false;
            fanArea2.Visible = this.FillEnabled;
            fanArea2.LimitYToStackSegment = LimitYToStackSegment;
            _view.PolygonSeries.Add(fanArea2);

            fanArea3 = new PolygonSeries(_view, _xAxis, _yAxis);
            fanArea3.Tag = this;
            fanArea3.AllowUserInteraction = false;
            fanArea3.BorderVisible = false;
            fanArea3.Fill.GradientFill = GradientFill.Solid;
            fanArea3.Fill.Color = Color.FromArgb(40, 50, 250, 250);
            fanArea3.ShowInLegendBox = false;
            fanArea3.IncludeInAutoFit = false;
            fanArea3.Visible = this.FillEnabled;
            fanArea3.LimitYToStackSegment = LimitYToStackSegment;
            _view.PolygonSeries.Add(fanArea3);

            fanArea4 = new PolygonSeries(_view, _xAxis, _yAxis);
            fanArea4.Tag = this;
            fanArea4.AllowUserInteraction = false;
            fanArea4.BorderVisible = false;
            fanArea4.Fill.GradientFill = GradientFill.Solid;
            fanArea4.Fill.Color = Color.FromArgb(40, 50, 100, 250);
            fanArea4.ShowInLegendBox = false;
            fanArea4.IncludeInAutoFit = false;
            fanArea4.Visible = this.FillEnabled;
            fanArea4.LimitYToStackSegment = LimitYToStackSegment;
            
            _view.PolygonSeries.Add(fanArea4);

            fanDataPointSeries = new StockSeries(_view, _xAxis, _yAxis);
            fanDataPointSeries.Tag = this;
            fanDataPointSeries.ShowInLegendBox = false;
            fanDataPointSeries.LimitYToStackSegment = LimitYToStackSegment;
            _view.StockSeries.Add(fanDataPointSeries);

            // The lines were created before the stock series, so their clipping flag is set here
            // in one chained assignment.
            fanLine1.LimitYToStackSegment =
            fanLine2.LimitYToStackSegment =
            fanLine3.LimitYToStackSegment =
            fanLine4.LimitYToStackSegment = LimitYToStackSegment;

            // Both control points are bound to the main line. _updateLayout treats index 0 as the
            // fan's start and index 1 as its end, so the order of the two Add calls below matters.
            ControlPoint cp_1 = new ControlPoint();
            cp_1.Init(this, fanLine1);
            ControlPoint cp_2 = new ControlPoint();
            cp_2.Init(this, fanLine1);

            _controlPoints.Add(cp_1);
            _controlPoints.Add(cp_2);

            ChartRoutines.UpdateLineAndControlPointStyle(fanLine1, (float)this.LineWidth, this.LineColor);

            // Each label starts hidden and is first shown by UpdateLabelPositions once the main
            // line has a usable slope.
            fanLabel1 = CreateFanLabel("100.0");
            fanDataPointSeries.SeriesEventMarkers.Add(fanLabel1);
            fanLabel2 = CreateFanLabel("61.8");
            fanDataPointSeries.SeriesEventMarkers.Add(fanLabel2);
            fanLabel3 = CreateFanLabel("50.0");
            fanDataPointSeries.SeriesEventMarkers.Add(fanLabel3);
            fanLabel4 = CreateFanLabel("38.2");
            fanDataPointSeries.SeriesEventMarkers.Add(fanLabel4);
        }

        /// <summary>
        /// Builds one text-only marker. Setting the symbol's size and border to zero leaves just
        /// the label. The marker is anchored at XValue/YValue in axis units, shifted by -15 along
        /// the label distance, right-aligned, and moved by the negated LabelDistance in Y.
        /// </summary>
        private SeriesEventMarker CreateFanLabel(string val)
        {
            SeriesEventMarker marker = new SeriesEventMarker(fanDataPointSeries);
            marker.Symbol.BorderWidth = marker.Symbol.Width = marker.Symbol.Height = 0;
            marker.Label.Text = val;
            // Keeps the marker's current font family and sets only the size to 12.
            marker.Label.Font = new Font(marker.Label.Font.Name, 12);
            marker.Label.Color = this.LabelColor;
            marker.HorizontalPosition = SeriesEventMarkerHorizontalPosition.AtXValue;
            marker.VerticalPosition = SeriesEventMarkerVerticalPosition.AtYValue;
            marker.Label.Distance = -15;
            marker.Label.HorizontalAlign = AlignmentHorizontal.Right;
            marker.Offset.Y = -this.LabelDistance;
            marker.AllowUserInteraction = false;
            marker.Label.AllowUserInteraction = false;
            marker.Visible = false;

            return marker;
        }

        /// <summary>
        /// base._addTo runs first because the following lines read _owner. The Y axis comes from
        /// GetIndicatorOwner, so the fan is drawn against the axis that the owner assigns to this
        /// tool rather than a fixed price axis.
        /// </summary>
        internal override void _addTo(TradingChart owner)
        {
            base._addTo(owner);

            _xAxis = _owner._xAxis;
            // These axes must be assigned before InitializeSeries, which passes them to every
            // series constructor.
            _yAxis = _owner.GetIndicatorOwner(this);

            this.InitializeSeries();
        }

        /// <summary>
        /// Returns the main line's marker list. The four level labels are not in it, since they
        /// belong to fanDataPointSeries.
        /// </summary>
        internal override List<SeriesEventMarker> GetEventMarkers()
        {
            return this.fanLine1.SeriesEventMarkers;
        }

        /// <summary>
        /// Labels are removed from fanDataPointSeries before that series is disposed further down.
        /// Each field is set to null after it is disposed, so calling this again skips everything
        /// already released. base._dispose runs last.
        /// </summary>
        internal override void _dispose()
        {
            if (this.fanLabel1 != null)
            {
                this.fanDataPointSeries.SeriesEventMarkers.Remove(this.fanLabel1);
                this.fanLabel1.Dispose();
                this.fanLabel1 = null;
            }

            if (this.fanLabel2 != null)
            {
                this.fanDataPointSeries.SeriesEventMarkers.Remove(this.fanLabel2);
                this.fanLabel2.Dispose();
                this.fanLabel2 = null;
            }

            if (this.fanLabel3 != null)
            {
                this.fanDataPointSeries.SeriesEventMarkers.Remove(this.fanLabel3);
                this.fanLabel3.Dispose();
                this.fanLabel3 = null;
            }

            if (this.fanLabel4 != null)
            {
                this.fanDataPointSeries.SeriesEventMarkers.Remove(this.fanLabel4);
                this.fanLabel4.Dispose();
                this.fanLabel4 = null;
            }

            if (this.fanLine1 != null)
            {
                // The main line's own markers are cleared before the line leaves the view and is
                // disposed.
                this.fanLine1.SeriesEventMarkers.Clear();
                _view.FreeformPointLineSeries.Remove(this.fanLine1);
                this.fanLine1.Dispose();
                this.fanLine1 = null;
            }

            if (this.fanLine2 != null)
            {
                _view.FreeformPointLineSeries.Remove(this.fanLine2);
                this.fanLine2.Dispose();
                this.fanLine2 = null;
            }

            if (this.fanLine3 != null)
            {
                _view.FreeformPointLineSeries.Remove(this.fanLine3);
                this.fanLine3.Dispose();
                this.fanLine3 = null;
            }

            if (this.fanLine4 != null)
            {
                _view.FreeformPointLineSeries.Remove(this.fanLine4);
                this.fanLine4.Dispose();
                this.fanLine4 = null;
            }

            if (this.fanArea1 != null)
            {
                _view.PolygonSeries.Remove(this.fanArea1);
                this.fanArea1.Dispose();
                this.fanArea1 = null;
            }

            if (this.fanArea2 != null)
            {
                _view.PolygonSeries.Remove(this.fanArea2);
                this.fanArea2.Dispose();
                this.fanArea2 = null;
            }

            if (this.fanArea3 != null)
            {
                _view.PolygonSeries.Remove(this.fanArea3);
                this.fanArea3.Dispose();
                this.fanArea3 = null;
            }

            if (this.fanArea4 != null)
            {
                _view.PolygonSeries.Remove(this.fanArea4);
                this.fanArea4.Dispose();
                this.fanArea4 = null;
            }

            if (this.fanDataPointSeries != null)
            {
                _view.StockSeries.Remove(this.fanDataPointSeries);
                this.fanDataPointSeries.Dispose();
                this.fanDataPointSeries = null;
            }

            base._dispose();
        }

        /// <summary>
        /// Runs inside _beginConstruct. It sets visibility from the tool state: in Start everything
        /// stays hidden, in Resizing only the first control point and the main line are shown, and
        /// in any other state both points are shown. It then rebuilds the fan when the two points
        /// differ.
        /// </summary>
        internal override void _updateLayout()
        {
            this._beginConstruct(delegate()
            {
                if (this._state == DrawingToolState.Start)
                {
                    this._controlPoints[0].Visible = false;
                    this._controlPoints[1].Visible = false;
                    this.fanLine1.Visible = false;
                }
                else if (this._state == DrawingToolState.Resizing)
                {
                    this._controlPoints[0].Visible = true;
                    this._controlPoints[1].Visible = false;
                    this.fanLine1.Visible = true;
                }
                else
                {
                    this._controlPoints[0].Visible = true;
                    this._controlPoints[1].Visible = true;
                    this.fanLine1.Visible = true;
                }

                var pa = _controlPoints[0];
                var pb = _controlPoints[1];

                // Identical points would give a zero-length fan with every level at the same Y.
                // For example, both points at (5, 100) put all four lines on one spot, so the
                // geometry is not recomputed and no update is requested.
                if (pa.X != pb.X || pa.Y != pb.Y)
                {
                    // In magnetic mode the control points' own Y values are not used here. The
                    // geometry comes from CalculateMagneticPoints instead, and the Calculations
                    // update is still requested below.
                    if (!this.Magnetic)
                    {
                        this.CalculateFanPoints(pa.X, pb.X, pa.Y, pb.Y);
                    }
                    this.Update(DrawingToolsUpdateFlags.Calculations);
                }                
            });
        }

        /// <summary>
        /// Every line starts at (x1, y1) and ends at x2 at y1 + f·(y2 − y1) for f = 1, 0.618, 0.5
        /// and 0.382. For y1 = 100 and y2 = 200 the ends are 200, 161.8, 150 and 138.2. The same
        /// factors are repeated in UpdateLabelPositions and must stay in step with these.
        /// </summary>
        private void CalculateFanPoints(double x1, double x2, double y1, double y2)
        {
            fanLine1.Points = new SeriesPoint[]
            {
                new SeriesPoint(x1, y1),
                new SeriesPoint(x2, y2)
            };

            fanLine2.Points = new SeriesPoint[]
            {
                new SeriesPoint(x1, y1),
                new SeriesPoint(x2, y1 + 0.618 * (y2 - y1))
            };

            fanLine3.Points = new SeriesPoint[]
            {
                new SeriesPoint(x1, y1),
                new SeriesPoint(x2, y1 + 0.5 * (y2 - y1))
            };

            fanLine4.Points = new SeriesPoint[]
            {
                new SeriesPoint(x1, y1),
                new SeriesPoint(x2, y1 + 0.382 * (y2 - y1))
            };

            // Each triangle shares the apex (x1, y1) and takes two neighbouring level ends at x2,
            // so together the four triangles cover everything from the 100% end down to y1.
            fanArea1.Points = new PointDouble2D[]
            {
                new PointDouble2D(x1, y1),
                new PointDouble2D(x2, y2),
                new PointDouble2D(x2, y1 + 0.618 * (y2 - y1))
            };

            fanArea2.Points = new PointDouble2D[]
            {
                new PointDouble2D(x1, y1),
                new PointDouble2D(x2, y1 + 0.618 * (y2 - y1)),
                new PointDouble2D(x2, y1 + 0.5 * (y2 - y1))
            };

            fanArea3.Points = new PointDouble2D[]
            {
                new PointDouble2D(x1, y1),
                new PointDouble2D(x2, y1 + 0.5 * (y2 - y1)),
                new PointDouble2D(x2, y1 + 0.382 * (y2 - y1))
            };

            // The last edge returns to (x2, y1), the 0% level, which is not drawn as a line but
            // still bounds this fill.
            fanArea4.Points = new PointDouble2D[]
            {
                new PointDouble2D(x1, y1),
                new PointDouble2D(x2, y1 + 0.382 * (y2 - y1)),
                new PointDouble2D(x2, y1)
            };
        }

        /// <summary>
        /// Calculate the fanline points
        /// </summary>
        /// <param name="dataPoints">data array that defines the OHLC values</param>
        internal void CalculateMagneticPoints(double[] dataPoints)
        {
            // Array indices serve as X values. Every data value whose index lies between the two
            // control points' X values, inclusive, is collected in index order. Its first and last
            // entries then replace the Y of whichever ends fall on the data. For example, with
            // pa.X = 2, pb.X = 5 and ten values, indices 2 through 5 are taken, so y1 = data[2]
            // and y2 = data[5].
            var pa = _controlPoints[0];
            var pb = _controlPoints[1];
            List<double> _selectedPoints = new List<double>();

            // Keeps track of which control point is on the left, because pa may be dragged to the
            // right of pb. The snapped values must go back to the matching end.
            bool bLeftToRight = (pa.X <= pb.X);
            double x1 = pa.X;
            double x2 = pb.X;
            double y1 = pa.Y;
            double y2 = pb.Y;

            double xLeft = bLeftToRight ? pa.X : pb.X;
            double xRight = bLeftToRight ? pb.X : pa.X;

            if (dataPoints != null)
            {

                // A fractional X only selects whole indices inside the range. With xLeft = 2.4,
                // the first value taken is data[3].
                for (int i = 0; i < dataPoints.Length; i++)
                {
                    if (i >= xLeft && i <= xRight)
                    {
                        _selectedPoints.Add(dataPoints[i]);
                    }
                }

                // With no data in range, or a null array, the control points' own Y values are
                // kept unchanged.
                if (_selectedPoints.Count > 0)
                {
                    // When both ends lie beyond the data on either side, neither end sits on a
                    // data value, so both keep the control points' Y.
                    if (!(xLeft < 0 && xRight > dataPoints.Length - 1))
                    {
                        // Left end before the data, for example xLeft = −3 and xRight = 4: the
                        // left end keeps its control point's Y, and the right end takes data[4],
                        // the last selected value.
                        if (xLeft < 0)
                        {
                            if (bLeftToRight)
                            {
                                y1 = pa.Y;
                                y2 = _selectedPoints[_selectedPoints.Count - 1];
                            }
                            else
                            {
                                y1 = _selectedPoints[_selectedPoints.Count - 1];
                                y2 = pb.Y;
                            }
                        }
                        else if (xRight > (dataPoints.Length - 1))
                        {
                            if (bLeftToRight)
                            {
                                y1 = _selectedPoints[0];
                                y2 = pb.Y;
                            }
                            else
                            {
                                y1 = pa.Y;
                                y2 = _selectedPoints[0];
                            }
                        }
                        else
                        {
                            // Both ends inside the data: the left end takes the first selected
                            // value and the right end takes the last, swapped onto y1/y2 when the
                            // fan is drawn right to left.
                            if (bLeftToRight)
                            {
                                y1 = _selectedPoints[0];
                                y2 = _selectedPoints[_selectedPoints.Count - 1];
                            }
                            else
                            {
                                y1 = _selectedPoints[_selectedPoints.Count - 1];
                                y2 = _selectedPoints[0];
                            }
                        }
                    }
                }
            }
            // The X values are always the control points' own, and only Y is snapped.
            this.CalculateFanPoints(x1, x2, y1, y2);
        }

        /// <summary>
        /// Puts all four labels at the main line's end X and at the same level Ys that
        /// CalculateFanPoints uses. Points[1] is read once PointCount is above zero, which relies
        /// on CalculateFanPoints always setting two points.
        /// </summary>
        internal void UpdateLabelPositions()
        {
            if (fanLine1.PointCount > 0)
            {
                // The labels move only when both X and Y differ between the ends. A horizontal or
                // vertical main line leaves them where they were.
                if ((fanLine1.Points[0].X != fanLine1.Points[1].X && fanLine1.Points[0].Y != fanLine1.Points[1].Y))
                {
                    fanLabel1.XValue =
                        fanLabel2.XValue =
                        fanLabel3.XValue =
                        fanLabel4.XValue = fanLine1.Points[1].X;

                    fanLabel1.YValue = fanLine1.Points[1].Y;
                    fanLabel2.YValue = fanLine1.Points[0].Y + 0.618 * (fanLine1.Points[1].Y - fanLine1.Points[0].Y);
                    fanLabel3.YValue = fanLine1.Points[0].Y + 0.5 * (fanLine1.Points[1].Y - fanLine1.Points[0].Y);
                    fanLabel4.YValue = fanLine1.Points[0].Y + 0.382 * (fanLine1.Points[1].Y - fanLine1.Points[0].Y);

                    // Labels are switched on together the first time and never hidden again here.
                    // Checking fanLabel1 stands for all four.
                    if (!this.fanLabel1.Visible)
                    {
                        fanLabel2.Visible =
                            fanLabel3.Visible =
                            fanLabel4.Visible =
                            fanLabel1.Visible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Restores the four fill colours to the same translucent values that InitializeSeries
        /// assigns.
        /// </summary>
        internal void UpdateFanFill()
        {
            this.fanArea1.Fill.Color = Color.FromArgb(40, 250, 200, 50);
            this.fanArea2.Fill.Color = Color.FromArgb(40, 100, 250, 50);
            this.fanArea3.Fill.Color = Color.FromArgb(40, 50, 250, 250);
            this.fanArea4.Fill.Color = Color.FromArgb(40, 50, 100, 250);
        }

        /// <summary>
        /// Color of the fan lines
        /// </summary>
        [DescriptionAttribute("Gets or sets the color of the fan lines.")]
        public Color LineColor
        {
            get { return this.lineColor; }
            set
            {
                // The field is stored before the null check, so a colour set before _addTo still
                // reaches the lines when InitializeSeries reads LineColor.
                this.lineColor = value;

                if (this.fanLine1 != null && this.fanLine2 != null && this.fanLine3 != null && this.fanLine4 != null)
                {
                    this._beginConstruct(delegate()
                    {
                        // The main line goes through ChartRoutines so that its control points get
                        // the same style. The other three lines only take the colour.
                        ChartRoutines.UpdateLineAndControlPointStyle(fanLine1, this.LineWidth, value);
                        this.fanLine2.LineStyle.Color = this.fanLine3.LineStyle.Color = this.fanLine4.LineStyle.Color = value;
                    });
                }
            }
        }

        /// <summary>
        /// Width of the fan lines
        /// </summary>
        [DescriptionAttribute("Gets or sets the width of the fan lines.")]
        [System.ComponentModel.DefaultValue(lineWidthD)]
        public double LineWidth
        {
            get { return this.lineWidthP; }
            set
            {
                // Stored first for the same reason as the colour. The double is cast to float for
                // the LineStyle of the three level lines.
                this.lineWidthP = value;
                if (this.fanLine1 != null && this.fanLine2 != null && this.fanLine3 != null && this.fanLine4 != null)
                {
                    this._beginConstruct(delegate()
                    {
                        ChartRoutines.UpdateLineAndControlPointStyle(fanLine1, value, this.LineColor);
                        this.fanLine2.LineStyle.Width = this.fanLine3.LineStyle.Width = this.fanLine4.LineStyle.Width = (float)value;
                    });
                }
            }
        }

        /// <summary>
        /// Enables or disables the fill-color of the fanlines
        /// </summary>
        [DescriptionAttribute("Show colored fills between the Fibonacci lines. If disabled, only the lines are visible.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool FillEnabled
        {
            get { return this.filledPolygons; }
            set
            {
                // Changes only visibility. The triangle points keep being computed either way, so
                // turning the fill on needs no recalculation.
                this.filledPolygons = value;
                if (this.fanArea1 != null && fanArea2 != null && fanArea3 != null && fanArea4 != null)
                {
                    this._beginConstruct(delegate()
                    {
                        this.fanArea3.Visible = this.fanArea4.Visible = this.fanArea2.Visible = this.fanArea1.Visible = value;
                    });
                }
            }
        }

        /// <summary>
        /// Color of the fan labels
        /// </summary>
        [DescriptionAttribute("Gets or sets the color of the labels.")]
        public Color LabelColor
        {
            get { return this.labelColor; }
            set
            {
                // Applies the colour to the text of all four labels at once. Before the labels
                // exist, CreateFanLabel reads the stored field instead.
                this.labelColor = value;
                if (this.fanLabel1 != null && this.fanLabel2 != null && this.fanLabel3 != null && this.fanLabel4 != null)
                {
                    this._beginConstruct(delegate()
                    {
                        this.fanLabel4.Label.Color = this.fanLabel3.Label.Color = this.fanLabel2.Label.Color = this.fanLabel1.Label.Color = value;
                    });
                }
            }
        }

        /// <summary>
        /// Label distance to the Fibonacci lines
        /// </summary>
        [DescriptionAttribute("Label distance to the Fibonacci lines in pixels.")]
        [DefaultValue(10)]
        public int LabelDistance
        {
            get { return this.labelDistance; }
            set
            {
                // The new offset is applied negated, as in CreateFanLabel. _updateLayout then
                // runs, so the layout is refreshed with it.
                this.labelDistance = value;

                if (this.fanLabel1 != null && this.fanLabel2 != null && this.fanLabel3 != null && this.fanLabel4 != null)
                {
                    this._beginConstruct(delegate()
                    {
                        this.fanLabel4.Offset.Y = this.fanLabel3.Offset.Y = this.fanLabel2.Offset.Y = this.fanLabel1.Offset.Y = -value;
                        this._updateLayout();
                    });
                }
            }
        }

        /// <summary>
        /// Enables or disables magnetic mode, so that the fanlines follow a stock series
        /// </summary>
        [DescriptionAttribute("Fibonacci Fan is attached to the nearest OHLC-data value in vertical direction.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool Magnetic
        {
            get { return this.magnetic; }
            set
            {
                // Switching the mode triggers a layout pass through RedrawLines. With magnetic on,
                // that pass no longer computes points from the control points' Y values.
                this.magnetic = value;
                if (this.fanLine1 != null && this.fanLine2 != null && this.fanLine3 != null && this.fanLine4 != null)
                {
                    this._beginConstruct(delegate()
                    {
                        this.RedrawLines();
                    });
                }
            }
        }

        /// <summary>
        /// Clips the Line so that it cannot be drawn outside of its parent Y-axis Stack segment.
        /// </summary>
        [DescriptionAttribute("Fan lines are clipped outside the main segment, and not shown on segment indicators.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get { return limitYToStackSegment; }
            set
            {
                // The null check looks only at the lines, but the stock series and the polygons
                // are updated too. InitializeSeries creates all of them in the same call.
                limitYToStackSegment = value;
                if (this.fanLine1 != null && this.fanLine2 != null && this.fanLine3 != null && this.fanLine4 != null)
                {
                    this._beginConstruct(delegate()
                    {
                        fanDataPointSeries.LimitYToStackSegment = value;
                        fanLine1.LimitYToStackSegment = 
                        fanLine2.LimitYToStackSegment =
                        fanLine3.LimitYToStackSegment =
                        fanLine4.LimitYToStackSegment = value;
                        fanArea1.LimitYToStackSegment =
                        fanArea2.LimitYToStackSegment =
                        fanArea3.LimitYToStackSegment =
                        fanArea4.LimitYToStackSegment = value;
                    });
                }
            }
        }

        /// <summary>
        /// Only forwards to _updateLayout, which uses the current Magnetic value to decide whether
        /// to compute the points.
        /// </summary>
        private void RedrawLines()
        {
            _updateLayout();
        }
    }
}
