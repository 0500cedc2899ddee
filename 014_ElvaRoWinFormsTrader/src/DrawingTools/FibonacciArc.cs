/*
 * Draws a Fibonacci arc tool on a trading chart. Two control points define a trend line, and seven
 * circular point symbols centred on the second point are sized as fractions of the pixel distance
 * between the points. _addTo resolves the axes and builds the series; _updateLayout then queues
 * UpdateForm, which sets visibility by tool state and copies the control points into the saved
 * values unless Magnetic is on. CalculatePoints, which can snap Y to data values, and
 * UpdateActualForm turn those saved values into circle sizes, clip areas and label positions.
 * Property setters store their value first and touch the series only after all seven arc series
 * exist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.DrawingTools
{
    /// <summary>
    /// Built from seven non-interactive circle series, one interactive trend line, and a stock
    /// series that exists only to carry the four level labels.
    /// </summary>
    public class FibonacciArc : DrawingTool
    {
        #region Fields

        private Color _lineColor = Definitions.DeepYellow;
        private double _lineWidth = DefaultLineWidth;
        /// <summary>
        /// When true, the innermost circle gets a translucent fill and the three ring series become
        /// visible.
        /// </summary>
        private bool _fillEnabled;
        private Color _labelColor = Color.White;
        /// <summary>
        /// Stored as a pixel count but applied to every label marker as a negative Y offset.
        /// </summary>
        private int _labelDistance = 10;
        /// <summary>
        /// When false, UpdateFibonacciForm clips each circle so only one side of the centre remains
        /// drawn.
        /// </summary>
        private bool _fullCircle;
        /// <summary>
        /// When true, UpdateForm leaves the saved coordinates alone, so the positions last written
        /// by CalculatePoints stay in use.
        /// </summary>
        private bool _magnetic;
        private bool _limitYToStackSegment;

        /// <summary>
        /// Each arc series holds a single point at the second control point; the symbol's width and
        /// height equal the circle diameter in pixels.
        /// </summary>
        private FreeformPointLineSeries _fibonacci382;
        private FreeformPointLineSeries _fibonacci500;
        private FreeformPointLineSeries _fibonacci618;
        /// <summary>
        /// The 500, 618 and 764 series draw coloured rings through thick translucent borders rather
        /// than thin outlines, and they are hidden unless FillEnabled is set.
        /// </summary>
        private FreeformPointLineSeries _fibonacci764;
        private FreeformPointLineSeries _fibonacci1000;
        private FreeformPointLineSeries _fibonacci1236;
        private FreeformPointLineSeries _fibonacci1382;
        /// <summary>
        /// The only series users can grab; both control points are bound to it.
        /// </summary>
        private FreeformPointLineSeries _trendLine;
        /// <summary>
        /// Carries the four Fibonacci label markers, so it must outlive them during disposal.
        /// </summary>
        private StockSeries _trendLineHidden;

        private SeriesEventMarker _markerFibonacci382;
        private SeriesEventMarker _markerFibonacci500;
        private SeriesEventMarker _markerFibonacci618;
        private SeriesEventMarker _markerFibonacci764;

        /// <summary>
        /// Trend line endpoints in axis units; the second pair is also the centre of every circle.
        /// </summary>
        private double _savedX1 = 0;
        private double _savedY1 = 0;
        private double _savedX2 = 0;
        private double _savedY2 = 0;

        /// <summary>
        /// Pixel positions of the saved endpoints, refreshed by UpdateActualForm and read by
        /// UpdateFibonacciForm to choose the clip side.
        /// </summary>
        private double _coordX1;
        private double _coordY1;
        private double _coordX2;
        private double _coordY2;

        private const double DefaultLineWidth = 2.0;

        #endregion

        #region Public properties

        /// <summary>
        /// Only the trend line and the four outline circles (382, 1000, 1236, 1382) follow this
        /// colour; the ring series keep their fixed border colours.
        /// </summary>
        [
        Description("Gets or sets the color of the trend line and the arcs."),
        ]
        public Color LineColor
        {
            get
            {
                return _lineColor;
            }
            set
            {
                _lineColor = value;

                // Before _addTo has created the series this guard fails and only the field
                // changes; CreateVisualComponents reads the field later.
                if ((_fibonacci382 != null) && (_fibonacci500 != null) && (_fibonacci618 != null) &&
                    (_fibonacci764 != null) && (_fibonacci1000 != null) && (_fibonacci1236 != null) &&
                    (_fibonacci1382 != null))
                {
                    _beginConstruct(delegate
                    {
                        ChartRoutines.UpdateLineAndControlPointStyle(_trendLine, LineWidth, value);

                        _fibonacci1236.PointStyle.BorderColor = _fibonacci1382.PointStyle.BorderColor =
                            _fibonacci1000.PointStyle.BorderColor = _fibonacci382.PointStyle.BorderColor = value;
                    });
                }
            }
        }

        /// <summary>
        /// Controls the trend line width and the border width of the four outline circles; it is
        /// also subtracted from circle sizes in UpdateActualForm.
        /// </summary>
        [
        Description("Gets or sets the width of the trend line and the arcs."),
        DefaultValue(DefaultLineWidth),
        ]
        public double LineWidth
        {
            get
            {
                return _lineWidth;
            }
            set
            {
                _lineWidth = value;

                if ((_fibonacci382 != null) && (_fibonacci500 != null) && (_fibonacci618 != null) &&
                    (_fibonacci764 != null) && (_fibonacci1000 != null) && (_fibonacci1236 != null) &&
                    (_fibonacci1382 != null))
                {
                    _beginConstruct(delegate
                    {
                        ChartRoutines.UpdateLineAndControlPointStyle(_trendLine, value, LineColor);

                        _fibonacci1236.PointStyle.BorderWidth = _fibonacci1382.PointStyle.BorderWidth =
                            _fibonacci1000.PointStyle.BorderWidth = _fibonacci382.PointStyle.BorderWidth = (float)value;

                        // A relayout is needed because the circle diameters depend on LineWidth;
                        // with radius 100 and width 2, the 382 circle's diameter becomes (38.2 -
                        // 2) * 2 = 72.4 pixels.
                        _updateLayout();
                    });
                }
            }
        }

        [
        Description("Show colored fills between the Fibonacci arcs. If disabled, only the arcs are visible."),
        DefaultValue(false),
        ]
        public bool FillEnabled
        {
            get
            {
                return _fillEnabled;
            }
            set
            {
                _fillEnabled = value;

                if ((_fibonacci382 != null) && (_fibonacci500 != null) && (_fibonacci618 != null) &&
                    (_fibonacci764 != null) && (_fibonacci1000 != null) && (_fibonacci1236 != null) &&
                    (_fibonacci1382 != null))
                {
                    _beginConstruct(delegate
                    {
                        // Only the innermost circle is filled, with alpha 40 when enabled and a
                        // fully transparent colour when disabled.
                        _fibonacci382.PointStyle.Color1 = value ? Color.FromArgb(40, 250, 200, 50) : Color.FromArgb(0, 0, 0, 0);
                        // The field already equals value here, so the three ring series simply
                        // follow the new setting.
                        _fibonacci500.Visible =
                        _fibonacci618.Visible = _fibonacci764.Visible = _fillEnabled;
                    });
                }
            }
        }

        [
        Description("Gets or sets the color of the labels."),
        ]
        public Color LabelColor
        {
            get
            {
                return _labelColor;
            }
            set
            {
                _labelColor = value;

                if ((_fibonacci382 != null) && (_fibonacci500 != null) && (_fibonacci618 != null) &&
                    (_fibonacci764 != null) && (_fibonacci1000 != null) && (_fibonacci1236 != null) &&
                    (_fibonacci1382 != null))
                {
                    // Recolours the four label markers that CreateMarker built with the previous
                    // LabelColor.
                    _beginConstruct(delegate
                    {
                        EventMarkerTitle markerFibonacci764Label = _markerFibonacci764.Label;

                        _markerFibonacci382.Label.Color = _markerFibonacci500.Label.Color =
                            _markerFibonacci618.Label.Color = markerFibonacci764Label.Color =
                                value;
                    });
                }
            }
        }

        [
        Description("Label distance to the arc lines in pixels."),
        DefaultValue(10),
        ]
        public int LabelDistance
        {
            get
            {
                return _labelDistance;
            }
            set
            {
                _labelDistance = value;

                if ((_fibonacci382 != null) && (_fibonacci500 != null) && (_fibonacci618 != null) &&
                    (_fibonacci764 != null) && (_fibonacci1000 != null) && (_fibonacci1236 != null) &&
                    (_fibonacci1382 != null))
                {
                    _beginConstruct(delegate
                    {
                        // All four labels share one offset, negated in the same way as in
                        // CreateMarker.
                        _markerFibonacci382.Offset.Y =
                            _markerFibonacci500.Offset.Y = _markerFibonacci618.Offset.Y =
                            _markerFibonacci764.Offset.Y = -value;

                        // The layout is rerun so the labels are placed again with the new offset.
                        _updateLayout();
                    });
                }
            }
        }

        [
        Description("Show Fibonacci arcs as full circle."),
        DefaultValue(false),
        ]
        public bool FullCircle
        {
            get
            {
                return _fullCircle;
            }
            set
            {
                _fullCircle = value;

                if ((_fibonacci382 != null) && (_fibonacci500 != null) && (_fibonacci618 != null) &&
                    (_fibonacci764 != null) && (_fibonacci1000 != null) && (_fibonacci1236 != null) &&
                    (_fibonacci1382 != null))
                {
                    // A relayout makes UpdateFibonacciForm clear the clip areas or rebuild them
                    // for the new setting.
                    _beginConstruct(delegate { _updateLayout(); });
                }
            }
        }

        [
        Description("Fibonacci Arc is attached to the nearest OHLC-data value in vertical direction."),
        DefaultValue(false),
        ]
        public bool Magnetic
        {
            get
            {
                return _magnetic;
            }
            set
            {
                _magnetic = value;

                if ((_fibonacci382 != null) && (_fibonacci500 != null) && (_fibonacci618 != null) &&
                    (_fibonacci764 != null) && (_fibonacci1000 != null) && (_fibonacci1236 != null) &&
                    (_fibonacci1382 != null))
                {
                    // A relayout makes UpdateForm follow the new setting on whether to copy the
                    // control points.
                    _beginConstruct(delegate { _updateLayout(); });
                }
            }
        }

        [
        Description("Arc lines are clipped outside the main segment, and not shown on segment indicators."),
        DefaultValue(false),
        ]
        public bool LimitYToStackSegment
        {
            get
            {
                return _limitYToStackSegment;
            }
            set
            {
                _limitYToStackSegment = value;
                if ((_fibonacci382 != null) && (_fibonacci500 != null) && (_fibonacci618 != null) &&
                    (_fibonacci764 != null) && (_fibonacci1000 != null) && (_fibonacci1236 != null) &&
                    (_fibonacci1382 != null))
                {
                    _beginConstruct(delegate
                    {
                        // The setting goes to all nine series, including the hidden label carrier,
                        // so the arcs and labels are clipped alike.
                        _trendLine.LimitYToStackSegment = _trendLineHidden.LimitYToStackSegment = value;
                        _fibonacci382.LimitYToStackSegment = value;
                        _fibonacci500.LimitYToStackSegment = value;
                        _fibonacci618.LimitYToStackSegment = value;
                        _fibonacci764.LimitYToStackSegment = value;
                        _fibonacci1000.LimitYToStackSegment = value;
                        _fibonacci1236.LimitYToStackSegment = value;
                        _fibonacci1382.LimitYToStackSegment = value;
                    });
                }
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Class constructor
        /// </summary>
        public FibonacciArc()
        {
            //
            // Set default properties
            //
            LineColor = Definitions.AppearanceSettings.LineSeriesColor;
            // Both setters run while every series is still null, so only the fields change;
            // CreateVisualComponents later applies them.
            LabelColor = Definitions.AppearanceSettings.AxisLabelsColor;
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Creates tool's visual components.
        /// </summary>
        private void CreateVisualComponents()
        {
            // All circle series are non-interactive symbol-only series kept out of autofit. This
            // innermost one is the only one whose fill depends on FillEnabled.
            _fibonacci382 = new FreeformPointLineSeries(_view, _xAxis, _yAxis)
            {
                Tag = this,
                AllowUserInteraction = false,
                PointsVisible = true,
                LineVisible = false,
                ShowInLegendBox = false,
                IncludeInAutoFit = false,
                LimitYToStackSegment = LimitYToStackSegment,
                PointStyle = { Color1 = FillEnabled ? Color.FromArgb(40, 250, 200, 50) : Color.FromArgb(0, 0, 0, 0),
                    BorderColor = LineColor, BorderWidth = (float)LineWidth, GradientFill = GradientFillPoint.Solid }
            };
            _view.FreeformPointLineSeries.Add(_fibonacci382);

            // The ring series have transparent fills and fixed translucent borders; their border
            // thickness is set per layout in UpdateActualForm.
            _fibonacci500 = new FreeformPointLineSeries(_view, _xAxis, _yAxis)
            {
                Tag = this,
                Visible = FillEnabled,
                AllowUserInteraction = false,
                PointsVisible = true,
                LineVisible = false,
                ShowInLegendBox = false,
                IncludeInAutoFit = false,
                LimitYToStackSegment = LimitYToStackSegment,
                PointStyle = { Color1 = Color.FromArgb(0, 0, 0, 0), BorderColor = Color.FromArgb(40, 100, 250, 50), GradientFill = GradientFillPoint.Solid }
            };
            _view.FreeformPointLineSeries.Add(_fibonacci500);

            _fibonacci618 = new FreeformPointLineSeries(_view, _xAxis, _yAxis)
            {
                Tag = this,
                Visible = FillEnabled,
                AllowUserInteraction = false,
                PointsVisible = true,
                LineVisible = false,
                ShowInLegendBox = false,
                IncludeInAutoFit = false,
                LimitYToStackSegment = LimitYToStackSegment,
                PointStyle = { Color1 = Color.FromArgb(0, 0, 0, 0), BorderColor = Color.FromArgb(40, 50, 250, 250), GradientFill = GradientFillPoint.Solid }
            };
            _view.FreeformPointLineSeries.Add(_fibonacci618);

            _fibonacci764 = new FreeformPointLineSeries(_view, _xAxis, _yAxis)
            {
                Tag = this,
                Visible = FillEnabled,
                AllowUserInteraction = false,
                PointsVisible = true,
                LineVisible = false,
                ShowInLegendBox = false,
                IncludeInAutoFit = false,
                LimitYToStackSegment = LimitYToStackSegment,
                PointStyle = { Color1 = Color.FromArgb(0, 0, 0, 0), BorderColor = Color.FromArgb(40, 50, 100, 250), GradientFill = GradientFillPoint.Solid }
            };
            _view.FreeformPointLineSeries.Add(_fibonacci764);

            // The three outer outline circles use LineColor and LineWidth, the same as the 382
            // circle.
            _fibonacci1000 = new FreeformPointLineSeries(_view, _xAxis, _yAxis)
            {
                Tag = this,
                AllowUserInteraction = false,
                PointsVisible = true,
                LineVisible = false,
                ShowInLegendBox = false,
                IncludeInAutoFit = false,
                LimitYToStackSegment = LimitYToStackSegment,
                PointStyle = { Color1 = Color.FromArgb(0, 0, 0, 0), BorderColor = LineColor, BorderWidth = (float)LineWidth, GradientFill = GradientFillPoint.Solid }
            };
            _view.FreeformPointLineSeries.Add(_fibonacci1000);

            _fibonacci1236 = new FreeformPointLineSeries(_view, _xAxis, _yAxis)
            {
                Tag = this,
                AllowUserInteraction = false,
                PointsVisible = true,
                LineVisible = false,
                ShowInLegendBox = false,
                IncludeInAutoFit = false,
                LimitYToStackSegment = LimitYToStackSegment,
                PointStyle = { Color1 = Color.FromArgb(0, 0, 0, 0), BorderColor = LineColor, BorderWidth = (float)LineWidth, GradientFill = GradientFillPoint.Solid }
            };
            _view.FreeformPointLineSeries.Add(_fibonacci1236);

            _fibonacci1382 = new FreeformPointLineSeries(_view, _xAxis, _yAxis)
            {
                Tag = this,
                AllowUserInteraction = false,
                PointsVisible = true,
                LineVisible = false,
                ShowInLegendBox = false,
                IncludeInAutoFit = false,
                LimitYToStackSegment = LimitYToStackSegment,
                PointStyle = { Color1 = Color.FromArgb(0, 0, 0, 0), BorderColor = LineColor, BorderWidth = (float)LineWidth, GradientFill = GradientFillPoint.Solid }
            };
            _view.FreeformPointLineSeries.Add(_fibonacci1382);

            // Only the trend line takes user interaction and highlighting, and it is added after
            // the circles.
            _trendLine = new FreeformPointLineSeries(_view, _xAxis, _yAxis)
            {
                Tag = this,
                AllowUserInteraction = true,
                Highlight = Highlight.Simple,
                ShowInLegendBox = false,
                IncludeInAutoFit = false,
                LimitYToStackSegment = LimitYToStackSegment
            };
            _view.FreeformPointLineSeries.Add(_trendLine);

            // Stock series that hosts the four markers created below.
            _trendLineHidden = new StockSeries(_view, _xAxis, _yAxis)
            {
                Tag = this,
                ShowInLegendBox =  false,
                LimitYToStackSegment = LimitYToStackSegment
            };
            _view.StockSeries.Add(_trendLineHidden);

            // The order of addition matters: UpdateForm and CalculatePoints treat index 0 as the
            // start point and index 1 as the arc centre.
            ControlPoint valueEdit1, valueEdit2;
            valueEdit1 = new ControlPoint();
            valueEdit1.Init(this, _trendLine);
            valueEdit2 = new ControlPoint();
            valueEdit2.Init(this, _trendLine);
            _controlPoints.Add(valueEdit1);
            _controlPoints.Add(valueEdit2);

            // The trend line and control point styling is applied once here; later changes come
            // through the LineColor and LineWidth setters.
            ChartRoutines.UpdateLineAndControlPointStyle(_trendLine, (float)LineWidth, LineColor);

            // The markers start hidden; UpdateActualForm reveals them the first time the two
            // points differ.
            _markerFibonacci382 = CreateMarker(Definitions.Fibonacci382);
            _trendLineHidden.SeriesEventMarkers.Add(_markerFibonacci382);

            _markerFibonacci500 = CreateMarker(Definitions.Fibonacci500);
            _trendLineHidden.SeriesEventMarkers.Add(_markerFibonacci500);

            _markerFibonacci618 = CreateMarker(Definitions.Fibonacci618);
            _trendLineHidden.SeriesEventMarkers.Add(_markerFibonacci618);

            _markerFibonacci764 = CreateMarker(Definitions.Fibonacci764);
            _trendLineHidden.SeriesEventMarkers.Add(_markerFibonacci764);
        }

        /// <summary>
        /// Creates the marker.
        /// </summary>
        /// <param name="text">  The text.</param>
        /// <returns>
        /// The <see cref="SeriesEventMarker"/>.
        /// </returns>
        private SeriesEventMarker CreateMarker(string text)
        {
            // The symbol is zero-sized so only the text shows; the label is anchored at the
            // marker's X and Y values, shifted by LabelDistance.
            SeriesEventMarker markerFibonacci = new SeriesEventMarker(_trendLineHidden)
            {
                Symbol =
                {
                    BorderWidth = 0,
                    Width = 0,
                    Height = 0
                },
                Label =
                {
                    Text = text,
                    Color = LabelColor,
                    Distance = -15,
                    HorizontalAlign = AlignmentHorizontal.Right
                },
                HorizontalPosition = SeriesEventMarkerHorizontalPosition.AtXValue,
                VerticalPosition = SeriesEventMarkerVerticalPosition.AtYValue,
                Offset = { Y = -LabelDistance },
                AllowUserInteraction = false
            };

            // Keeps the label's current font family and changes only the size to 12.
            markerFibonacci.Label.Font = new Font(markerFibonacci.Label.Font.Name, 12f);
            markerFibonacci.Label.AllowUserInteraction = false;
            // Stays hidden until UpdateActualForm has given the marker a real position.
            markerFibonacci.Visible = false;

            return markerFibonacci;
        }

        /// <summary>
        /// Called when tool is added to the owner chart.
        /// </summary>
        /// <param name="ownerChart">Owner chart.</param>
        internal override void _addTo(TradingChart ownerChart)
        {
            // With no X axis on the owner, the method returns before the base call, so no series
            // are created and every property guard keeps skipping its series work.
            if (ownerChart._xAxis == null)
            {
                return;
            }

            //
            // Call basic implementation
            //
            base._addTo(ownerChart);

            _xAxis = _owner._xAxis;
            // The Y axis comes from the owner's GetIndicatorOwner for this tool, not from a fixed
            // axis.
            _yAxis = _owner.GetIndicatorOwner(this);

            //
            // Create visual components
            //
            CreateVisualComponents();
        }

        /// <summary>
        /// Returns event markers owned by the tool.
        /// </summary>
        /// <returns></returns>
        internal override List<SeriesEventMarker> GetEventMarkers()
        {
            // Returns the trend line's marker list; the four Fibonacci labels live on
            // _trendLineHidden and are not part of it.
            return _trendLine.SeriesEventMarkers;
        }

        /// <summary>
        /// Clears resources.
        /// </summary>
        internal override void _dispose()
        {
            // Markers are removed and disposed while their host series still exists. Each block is
            // null-guarded, so a second call or a tool never added does nothing.
            if (_markerFibonacci382 != null)
            {
                _trendLineHidden.SeriesEventMarkers.Remove(_markerFibonacci382);
                _markerFibonacci382.Dispose();
                _markerFibonacci382 = null;
            }

            if (_markerFibonacci500 != null)
            {
                _trendLineHidden.SeriesEventMarkers.Remove(_markerFibonacci500);
                _markerFibonacci500.Dispose();
                _markerFibonacci500 = null;
            }

            if (_markerFibonacci618 != null)
            {
                _trendLineHidden.SeriesEventMarkers.Remove(_markerFibonacci618);
                _markerFibonacci618.Dispose();
                _markerFibonacci618 = null;
            }

            if (_markerFibonacci764 != null)
            {
                _trendLineHidden.SeriesEventMarkers.Remove(_markerFibonacci764);
                _markerFibonacci764.Dispose();
                _markerFibonacci764 = null;
            }

            if (_trendLine != null)
            {
                // The trend line's markers are cleared before the series itself is removed from
                // the view.
                _trendLine.SeriesEventMarkers.Clear();
                _view.FreeformPointLineSeries.Remove(_trendLine);
                _trendLine.Dispose();
                _trendLine = null;
            }

            if (_fibonacci1000 != null)
            {
                _view.FreeformPointLineSeries.Remove(_fibonacci1000);
                _fibonacci1000.Dispose();
                _fibonacci1000 = null;
            }

            if (_fibonacci1236 != null)
            {
                _view.FreeformPointLineSeries.Remove(_fibonacci1236);
                _fibonacci1236.Dispose();
                _fibonacci1236 = null;
            }

            if (_fibonacci1382 != null)
            {
                _view.FreeformPointLineSeries.Remove(_fibonacci1382);
                _fibonacci1382.Dispose();
                _fibonacci1382 = null;
            }

            if (_fibonacci382 != null)
            {
                _view.FreeformPointLineSeries.Remove(_fibonacci382);
                _fibonacci382.Dispose();
                _fibonacci382 = null;
            }

            if (_fibonacci500 != null)
            {
                _view.FreeformPointLineSeries.Remove(_fibonacci500);
                _fibonacci500.Dispose();
                _fibonacci500 = null;
            }

            if (_fibonacci618 != null)
            {
                _view.FreeformPointLineSeries.Remove(_fibonacci618);
                _fibonacci618.Dispose();
                _fibonacci618 = null;
            }

            if (_fibonacci764 != null)
            {
                _view.FreeformPointLineSeries.Remove(_fibonacci764);
                _fibonacci764.Dispose();
                _fibonacci764 = null;
            }

            // The hidden series is released last because the markers removed above belonged to it.
            if (_trendLineHidden != null)
            {
                _view.StockSeries.Remove(_trendLineHidden);
                _trendLineHidden.Dispose();
                _trendLineHidden = null;
            }

            //
            // Call basic implementation
            //
            base._dispose();
        }

        /// <summary>
        /// Updates visual components using startPoint and finishPoint.
        /// </summary>
        internal override void _updateLayout()
        {
            // Runs UpdateForm through _beginConstruct, just as the property setters wrap their
            // changes.
            _beginConstruct(UpdateForm);
        }

        /// <summary>
        /// Calculates values of points.
        /// </summary>
        internal void CalculatePoints(double[] values)
        {
            // Reads the start point and the centre point in the order they were added in
            // CreateVisualComponents.
            ControlPoint point1 = _controlPoints[0];
            ControlPoint point2 = _controlPoints[1];

            // The control point Y values are the default and stay in use when values is null or a
            // point lies outside the data range.
            _savedY1 = point1.Y;
            _savedY2 = point2.Y;

            //
            // Calculate points Y if magnetic
            //
            if (values != null)
            {
                // Snaps Y to the data value at the rounded X. For example, X = 4.6 reads
                // values[5]; the bounds check keeps the rounded index within 0 to Length - 1.
                if ((point1.X >= 0) && (point1.X <= (values.Length - 1)))
                {
                    _savedY1 = values[(int)Math.Round(point1.X)];
                }
                if ((point2.X >= 0) && (point2.X <= (values.Length - 1)))
                {
                    _savedY2 = values[(int)Math.Round(point2.X)];
                }
            }

            // X is never snapped; only Y follows the data.
            _savedX1 = _controlPoints[0].X;
            _savedX2 = _controlPoints[1].X;

            _trendLine.Points = new[]
                {
                    new SeriesPoint(_savedX1, _savedY1), new SeriesPoint(_savedX2, _savedY2)
                };

            // Redraws the circles and labels at once, using the saved values just set.
            UpdateActualForm();
        }

        /// <summary>
        /// Updates visual components of tool.
        /// </summary>
        internal void UpdateActualForm()
        {
            // Every series and marker change below happens inside BeginUpdate and the EndUpdate at
            // the end of the method.
            _owner.BeginUpdate();

            _coordX1 = _xAxis.ValueToCoord(_savedX1, false);
            _coordY1 = _yAxis.ValueToCoord(_savedY1, false);
            _coordX2 = _xAxis.ValueToCoord(_savedX2, false);
            _coordY2 = _yAxis.ValueToCoord(_savedY2, false);

            // The pixel distance between the endpoints sets every circle size; points at (0,0) and
            // (60,80) give a radius of 100.
            double radius = Math.Sqrt(Math.Pow(_coordX2 - _coordX1, 2) + Math.Pow(_coordY2 - _coordY1, 2));

            //
            // 38.2 %
            //
            _fibonacci382.PointStyle.Width = _fibonacci382.PointStyle.Height = (float)((radius * 0.382 - LineWidth) * 2);
            // Given the diameter set above, radius 100 and LineWidth 2 give (38.2 - 2) * 2 = 72.4
            // pixels.
            _fibonacci382.Points = new[]
            {
                new SeriesPoint(_savedX2, _savedY2)
            };
            UpdateFibonacciForm(_fibonacci382);

            //
            // 50 %
            //
            _fibonacci500.PointStyle.Width = _fibonacci500.PointStyle.Height = (float)(radius * 0.382 * 2);
            // Ring border thickness is a fraction of the radius minus LineWidth: radius 100 gives
            // a 76.4 pixel diameter and a 9.9 pixel border. Below a radius of about 17 the value
            // drops under zero.
            _fibonacci500.PointStyle.BorderWidth = (float)(radius * 0.119 - LineWidth);
            _fibonacci500.Points = new[]
            {
                new SeriesPoint(_savedX2, _savedY2)
            };
            UpdateFibonacciForm(_fibonacci500);

            //
            // 61.8 %  0.618
            //
            _fibonacci618.PointStyle.Width = _fibonacci618.PointStyle.Height = (float)(radius * 0.5 * 2);
            // With radius 100 this ring has a 100 pixel diameter and a 9.8 pixel border.
            _fibonacci618.PointStyle.BorderWidth = (float)(radius * 0.118 - LineWidth);
            _fibonacci618.Points = new[]
            {
                new SeriesPoint(_savedX2, _savedY2)
            };
            UpdateFibonacciForm(_fibonacci618);

            //
            // 76.4 %
            //
            _fibonacci764.PointStyle.Width = _fibonacci764.PointStyle.Height = (float)(radius * 0.618 * 2);
            // With radius 100 this ring has a 123.6 pixel diameter and a 36.2 pixel border.
            _fibonacci764.PointStyle.BorderWidth = (float)(radius * 0.382 - LineWidth);
            _fibonacci764.Points = new[]
            {
                new SeriesPoint(_savedX2, _savedY2)
            };
            UpdateFibonacciForm(_fibonacci764);

            //
            // 50 %
            //
            _fibonacci1000.PointStyle.Width = _fibonacci1000.PointStyle.Height = (float)((radius * 0.5 - LineWidth) * 2);
            // This series uses factor 0.5, so radius 100 and LineWidth 2 give a diameter of (50 -
            // 2) * 2 = 96.
            _fibonacci1000.Points = new[]
            {
                new SeriesPoint(_savedX2, _savedY2)
            };
            UpdateFibonacciForm(_fibonacci1000);

            //
            // 61.8%
            //
            _fibonacci1236.PointStyle.Width = _fibonacci1236.PointStyle.Height = (float)((radius * 0.618 - LineWidth) * 2);
            // This series uses factor 0.618, giving a diameter of (61.8 - 2) * 2 = 119.6 for
            // radius 100.
            _fibonacci1236.Points = new[]
            {
                new SeriesPoint(_savedX2, _savedY2)
            };
            UpdateFibonacciForm(_fibonacci1236);

            //
            // 100 %
            //
            _fibonacci1382.PointStyle.Width = _fibonacci1382.PointStyle.Height = (float)((radius - LineWidth) * 2);
            // The outermost circle passes through the first point: (100 - 2) * 2 = 196 for radius
            // 100.
            _fibonacci1382.Points = new[]
            {
                new SeriesPoint(_savedX2, _savedY2)
            };
            UpdateFibonacciForm(_fibonacci1382);

            //
            // Coordinates of points changed
            //
            if ((_savedX1 != _savedX2) || (_savedY1 != _savedY2))
            {
                // Labels go on the side of the centre that faces the first point. With coordY1
                // 100, coordY2 300 and radius 200, the 382 label sits at pixel 300 - 76.4 = 223.6.
                int sign = _coordY1 < _coordY2 ? -1 : 1;
                double value;
                // All four labels share the centre's X value and differ only in Y.
                _markerFibonacci764.XValue =
                    _markerFibonacci618.XValue = _markerFibonacci500.XValue =
                        _markerFibonacci382.XValue = _savedX2;
                _yAxis.CoordToValue((float)(_coordY2 + radius * 0.382 * sign), out value, false);
                _markerFibonacci382.YValue = value;
                _yAxis.CoordToValue((float)(_coordY2 + radius * 0.5 * sign), out value, false);
                _markerFibonacci500.YValue = value;
                _yAxis.CoordToValue((float)(_coordY2 + radius * 0.618 * sign), out value, false);
                _markerFibonacci618.YValue = value;
                // The marker built from Definitions.Fibonacci764 sits at the full radius, not at
                // 0.764 of it.
                _yAxis.CoordToValue((float)(_coordY2 + radius * sign), out value, false);
                _markerFibonacci764.YValue = value;

                // Visibility is switched on once; after that these markers are never hidden again
                // in this method.
                if (_markerFibonacci382.Visible == false)
                {
                    _markerFibonacci764.Visible =
                        _markerFibonacci618.Visible = _markerFibonacci500.Visible = _markerFibonacci382.Visible = true;
                }
            }
            _owner.EndUpdate();
        }

        /// <summary>
        /// Clip areas of fibbonacci points
        /// </summary>
        /// <param name="series"></param>
        internal void UpdateFibonacciForm(FreeformPointLineSeries series)
        {
            // Clip areas are reset first, so when FullCircle is true the whole circle shows.
            series.SetClipAreas(null);

            if (!FullCircle)
            {
                double height, startY;
                // Converts a pixel length (symbol height plus LineWidth) into an axis value span
                // by subtracting the value at pixel 0. The sign of the span follows the axis
                // direction.
                _yAxis.CoordToValue((float)(series.PointStyle.Height + LineWidth), out height, true);
                _yAxis.CoordToValue(0f, out startY, true);
                // The side is chosen from the pixel comparison of the two endpoints. Each pair of
                // branches only orders the bounds low to high: a span of -10 with _savedY2 = 50
                // gives a band of 40 to 50.
                if (_coordY2 > _coordY1)
                {
                    if (height - startY < 0)
                    {
                        // The band runs from the centre one full symbol height along the span.
                        series.SetClipAreas(new ClipAreaList{new ClipArea(_savedY2 + (height - startY), _savedY2, ClipDirection.AboveValueArea)});
                    }
                    else
                    {
                        series.SetClipAreas(new ClipAreaList
                        {
                            new ClipArea(_savedY2, _savedY2 + (height - startY), ClipDirection.AboveValueArea)
                        });
                    }
                }
                else
                {
                    // Here the band extends from the centre in the opposite direction to the
                    // branch above.
                    if (height - startY < 0)
                    {
                        series.SetClipAreas(new ClipAreaList
                        {
                            new ClipArea(_savedY2, _savedY2 - (height - startY), ClipDirection.AboveValueArea)
                        });
                    }
                    else
                    {
                        series.SetClipAreas(new ClipAreaList
                        {
                            new ClipArea(_savedY2 - (height - startY), _savedY2, ClipDirection.AboveValueArea)
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Restores the fill and border colors of the Fibonacci arcs.
        /// </summary>
        internal void UpdateFibonacciColors()
        {
            // Reapplies exactly the colours CreateVisualComponents assigns, so any change to one
            // must be mirrored in the other; visibility and border widths are left as they are.
            _fibonacci382.PointStyle.Color1 = FillEnabled ? Color.FromArgb(40, 250, 200, 50) : Color.FromArgb(0, 0, 0, 0);
            _fibonacci382.PointStyle.BorderColor = LineColor;
            _fibonacci500.PointStyle.Color1 = Color.FromArgb(0, 0, 0, 0);
            _fibonacci500.PointStyle.BorderColor = Color.FromArgb(40, 100, 250, 50);
            _fibonacci618.PointStyle.Color1 = Color.FromArgb(0, 0, 0, 0);
            _fibonacci618.PointStyle.BorderColor = Color.FromArgb(40, 50, 250, 250);
            _fibonacci764.PointStyle.Color1 = Color.FromArgb(0, 0, 0, 0);
            _fibonacci764.PointStyle.BorderColor = Color.FromArgb(40, 50, 100, 250);
            _fibonacci1000.PointStyle.Color1 = Color.FromArgb(0, 0, 0, 0);
            _fibonacci1000.PointStyle.BorderColor = LineColor;
            _fibonacci1236.PointStyle.Color1 = Color.FromArgb(0, 0, 0, 0);
            _fibonacci1236.PointStyle.BorderColor = LineColor;
            _fibonacci1382.PointStyle.Color1 = Color.FromArgb(0, 0, 0, 0);
            _fibonacci1382.PointStyle.BorderColor = LineColor;
        }
        #endregion

        #region Private methods

        private void UpdateForm()
        {
            ControlPoint point1 = _controlPoints[0];
            ControlPoint point2 = _controlPoints[1];
            // In Start state everything tool-specific is hidden. Resizing shows the start point
            // and the line but not the centre point, and any other state shows all three.
            if (_state == DrawingToolState.Start)
            {
                point1.Visible = false;
                point2.Visible = false;
                _trendLine.Visible = false;
            }
            else if (_state == DrawingToolState.Resizing)
            {
                point1.Visible = true;
                point2.Visible = false;
                _trendLine.Visible = true;
            }
            else
            {
                point1.Visible = true;
                point2.Visible = true;
                _trendLine.Visible = true;
            }

            // Coinciding points would give a zero radius, so nothing is recalculated until they
            // differ.
            if ((point1.X != point2.X) || (point1.Y != point2.Y))
            {
                // Magnetic mode skips this copy and keeps the Y values CalculatePoints last
                // snapped to the data.
                if (!Magnetic) // if not magnetic - update points if changed
                {
                    _savedX1 = point1.X;
                    _savedY1 = point1.Y;
                    _savedX2 = point2.X;
                    _savedY2 = point2.Y;

                    _trendLine.Points = new[]
                    {
                        new SeriesPoint(_savedX1, _savedY1), new SeriesPoint(_savedX2, _savedY2)
                    };
                }

                // The calculations update is requested in both modes, even when the saved values
                // were not copied above.
                Update(DrawingToolsUpdateFlags.Calculations);
            }
        }
        #endregion
    }
}
