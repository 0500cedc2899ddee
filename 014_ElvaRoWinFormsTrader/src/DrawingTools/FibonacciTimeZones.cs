/*
 * Draws Fibonacci time zones on a trading chart as vertical lines and a filled band, positioned
 * from two control points. _addTo takes the axes from the owning TradingChart and calls
 * CreateInternals, which builds a hidden series that hosts the two control points plus a polygon
 * series for the fill. The time-zone line series are created lazily: UpdateProperties, queued by
 * _updateLayout, builds them once the points differ and only repositions them afterwards. Property
 * setters store their value and, once internals exist, push it to every series inside
 * _beginConstruct. _dispose removes all series from the view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.DrawingTools
{
    public class FibonacciTimeZones : DrawingTool
    {
        #region Private fields

        /// <summary>
        /// Draws neither points nor line; it exists to carry the control points and the event
        /// markers returned by GetEventMarkers.
        /// </summary>
        private FreeformPointLineSeries _leftControlLineSeries;
        /// <summary>
        /// Covers the whole span from the first line to the last Fibonacci line; FillEnabled
        /// toggles its visibility.
        /// </summary>
        private PolygonSeries _polygonSeries;

        /// <summary>
        /// Serves both as the initial width and as the DefaultValue of LineWidth, so the two stay
        /// in step.
        /// </summary>
        private const double InternalLineWidth = 2.0;
        /// <summary>
        /// Holds TimeZoneCount + 1 line series once built; it stays empty until UpdateProperties
        /// first sees distinct control points.
        /// </summary>
        private List<FreeformPointLineSeries> _timeZoneLineSeriesList = new List<FreeformPointLineSeries>();

        internal int _timeZoneCount = 12;
        internal System.Drawing.Color _lineColor = Definitions.AppearanceSettings.LineSeriesColor;
        internal double _lineWidth = InternalLineWidth;

        internal bool _fillEnabled = true;
        internal System.Drawing.Color _fillColor = Definitions.AppearanceSettings.DrawingToolFillColor;
        internal System.Boolean _limitYToStackSegment = true;

        #endregion

        public FibonacciTimeZones()
        {
            // The setter runs before any series exists, so only the field is assigned here.
            LineColor = Definitions.AppearanceSettings.LineSeriesColor;
        }

        #region Create internals

        private void CreateInternals()
        {
            // _dispose sets the list to null, so it is recreated here whenever the internals are
            // rebuilt.
            if (_timeZoneLineSeriesList == null)
            {
                _timeZoneLineSeriesList = new List<FreeformPointLineSeries>();
            }
            _leftControlLineSeries = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            _leftControlLineSeries.Tag = this;
            _leftControlLineSeries.AllowUserInteraction = false;
            _leftControlLineSeries.ShowInLegendBox = false;
            _leftControlLineSeries.IncludeInAutoFit = false;
            _leftControlLineSeries.PointsVisible = false;
            _leftControlLineSeries.LineVisible = false;
            _view.FreeformPointLineSeries.Add(_leftControlLineSeries);

            _polygonSeries = new PolygonSeries(_view, _xAxis, _yAxis);
            _polygonSeries.Tag = this;
            _polygonSeries.AllowUserInteraction = false;
            _polygonSeries.ShowInLegendBox = false;
            _polygonSeries.IncludeInAutoFit = false;
            _polygonSeries.BorderVisible = false;
            _polygonSeries.Visible = true;
            _polygonSeries.Fill.Color = FillColor;
            _polygonSeries.Fill.GradientFill = GradientFill.Solid;
            _view.PolygonSeries.Add(_polygonSeries);

            // Makes both internal series start with the current clipping setting; the setter only
            // updates series that already exist.
            _leftControlLineSeries.LimitYToStackSegment = _polygonSeries.LimitYToStackSegment = LimitYToStackSegment;

            ControlPoint cp1 = new ControlPoint();
            ControlPoint cp2 = new ControlPoint();
            // Both control points attach to the hidden series, so their markers come from
            // GetEventMarkers.
            cp1.Init(this, _leftControlLineSeries);
            cp2.Init(this, _leftControlLineSeries);

            _controlPoints.Add(cp1);
            _controlPoints.Add(cp2);

            ChartRoutines.UpdateLineAndControlPointStyle(
                _leftControlLineSeries, (float)LineWidth, LineColor);
        }

        #endregion

        #region Overrides
        internal override void _addTo(TradingChart owner)
        {
            base._addTo(owner);

            // The axes must be assigned before CreateInternals, because every series is
            // constructed on _xAxis and _yAxis.
            _xAxis = _owner._xAxis;
            _yAxis = _owner.GetIndicatorOwner(this);

            this.CreateInternals();
        }

        internal override List<ElvaRo.WinForms.Charting.EventMarkers.SeriesEventMarker> GetEventMarkers()
        {
            return _leftControlLineSeries.SeriesEventMarkers;
        }

        internal override void _dispose()
        {
            if (_leftControlLineSeries != null)
            {
                // Markers are cleared before the series leaves the view and is disposed.
                _leftControlLineSeries.SeriesEventMarkers.Clear();
                _view.FreeformPointLineSeries.Remove(_leftControlLineSeries);
                _leftControlLineSeries.Dispose();
                _leftControlLineSeries = null;
            }
            if (_polygonSeries != null)
            {
                _view.PolygonSeries.Remove(_polygonSeries);
                _polygonSeries.Dispose();
                _polygonSeries = null;
            }
            if (_timeZoneLineSeriesList != null)
            {
                // Walking backwards keeps RemoveAt from shifting entries that have not been
                // visited yet.
                for (var i = _timeZoneLineSeriesList.Count - 1; i >= 0; i--)
                {
                    FreeformPointLineSeries fibTimeZoneLineSeries = _timeZoneLineSeriesList[i];
                    _view.FreeformPointLineSeries.Remove(fibTimeZoneLineSeries);
                    _timeZoneLineSeriesList.RemoveAt(i);
                    fibTimeZoneLineSeries.Dispose();
                }
                _timeZoneLineSeriesList = null;
            }
            base._dispose();
        }
        #endregion

        #region Updateinternals

        internal override void _updateLayout()
        {
            // UpdateProperties is queued through _beginConstruct rather than run directly, like
            // every other series change in this class.
            _beginConstruct(UpdateProperties);
        }
        #endregion

        #region Time zone updates
        internal void UpdateFibTimeZones()
        {
            // Discards the old series so that a changed TimeZoneCount always yields a fresh set.
            for (var i = _timeZoneLineSeriesList.Count - 1; i >= 0; i--)
            {
                FreeformPointLineSeries fibTimeZoneLineSeries = _timeZoneLineSeriesList[i];
                _view.FreeformPointLineSeries.Remove(fibTimeZoneLineSeries);
                _timeZoneLineSeriesList.RemoveAt(i);
                fibTimeZoneLineSeries.Dispose();
            }
            // Creates one more series than TimeZoneCount: index 0 is the baseline at the left
            // control point, and each further index takes one Fibonacci term.
            for (int i = 0; i < TimeZoneCount + 1; i++)
            {
                FreeformPointLineSeries timeZoneLineSerie = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
                timeZoneLineSerie.Tag = this;
                timeZoneLineSerie.AllowUserInteraction = false;
                timeZoneLineSerie.IncludeInAutoFit = false;
                timeZoneLineSerie.ShowInLegendBox = false;
                timeZoneLineSerie.PointsVisible = false;
                timeZoneLineSerie.LineStyle.Color = LineColor;
                timeZoneLineSerie.LineStyle.Width = LineWidth;

                timeZoneLineSerie.LimitYToStackSegment = LimitYToStackSegment;

                _timeZoneLineSeriesList.Add(timeZoneLineSerie);
            }

            // All new series are added to the view in one AddRange call after they are fully
            // configured.
            _view.FreeformPointLineSeries.AddRange(_timeZoneLineSeriesList);

            UpdateFibTimeZonePointsAndSegmentColor();
        }

        internal void UpdateFibTimeZonePointsAndSegmentColor()
        {
            double controlPoint1X = ControlPoints[0].X;
            double controlPoint2X = ControlPoints[1].X;

            // Math.Round uses banker's rounding by default, so 2.5 becomes 2. xEnd is the rounded
            // span width, not an end coordinate. Example: X values 10.4 and 15.6 give xStart 10
            // and xEnd 16 − 10 = 6.
            int xStart = (int)Math.Round(Math.Min(controlPoint1X, controlPoint2X));
            int xEnd = (int)Math.Round(Math.Max(controlPoint1X, controlPoint2X)) - xStart;

            // Builds the terms 1, 2, 3, 5, 8, … because the first two are seeded as i + 1.
            // TimeZoneCount 5 gives [1, 2, 3, 5, 8].
            int[] fibSequence = new int[TimeZoneCount];
            for (int i = 0; i < TimeZoneCount; i++)
            {
                if (i < 2)
                {
                    fibSequence[i] = i + 1;
                }
                else
                {
                    fibSequence[i] = fibSequence[i - 1] + fibSequence[i - 2];
                }
            }

            // Line i > 0 sits at xStart + xEnd × fibSequence[i−1]. With xStart 10, xEnd 6 and five
            // terms, the lines fall at 10, 16, 22, 28, 40 and 58. If the control points differ
            // only in Y, xEnd is 0 and all lines collapse onto xStart.
            for (int i = 0; i < _timeZoneLineSeriesList.Count; i++)
            {
                if (i == 0)
                {
                    // Each line is a two-point segment at a fixed X, running between fixed Y
                    // values of −100000 and 100000.
                    _timeZoneLineSeriesList[i].Points = new SeriesPoint[2]
                    {
                        new SeriesPoint(xStart, -100000),
                        new SeriesPoint(xStart, 100000),
                    };
                }
                else
                {
                    _timeZoneLineSeriesList[i].Points = new SeriesPoint[2]
                    {
                        new SeriesPoint(xStart + xEnd * fibSequence[i-1], -100000),
                        new SeriesPoint(xStart + xEnd * fibSequence[i-1], 100000),
                    };
                }
            }

            // The fill rectangle runs from xStart to the last Fibonacci line (58 in the example),
            // with the same fixed Y extent as the lines.
            _polygonSeries.Points = new PointDouble2D[4]
            {
                new PointDouble2D(xStart, 100000),
                new PointDouble2D(xStart + xEnd * fibSequence[fibSequence.Length-1], 100000),
                new PointDouble2D(xStart + xEnd * fibSequence[fibSequence.Length-1], -100000),
                new PointDouble2D(xStart, -100000)
            };
        }
        #endregion

        #region Public properties
        [Description("Gets or sets the number of visible time zones.")]
        [DefaultValue(12)]
        public int TimeZoneCount
        {
            get
            {
                return _timeZoneCount;
            }
            set
            {
                // The value is stored and applied only once internals exist. Values below 1 are
                // raised to 1, so fibSequence is never empty when the polygon reads its last term.
                if (_leftControlLineSeries != null
                  && _polygonSeries != null)
                {
                    if (value < 1)
                    {
                        value = 1;
                    }
                    _timeZoneCount = value;
                    // A count change rebuilds the whole set of line series, not just their
                    // positions.
                    _beginConstruct(() => UpdateFibTimeZones());
                }
            }
        }

        [Description("Gets or sets the color of the time zone lines..")]
        public System.Drawing.Color LineColor
        {
            get
            {
                return _lineColor;
            }
            set
            {
                _lineColor = value;

                if (_leftControlLineSeries != null
                  && _polygonSeries != null)
                {
                    // The lambda captures value, so the queued update applies the colour set at
                    // this call even if the field changes again before it runs.
                    _beginConstruct(() =>
                    {
                        // Restyles the control points with the current width as well as the new
                        // colour.
                        ChartRoutines.UpdateLineAndControlPointStyle(
                            _leftControlLineSeries, LineWidth, value);
                        foreach (FreeformPointLineSeries timeZoneLineSerie in _timeZoneLineSeriesList)
                        {
                            timeZoneLineSerie.LineStyle.Color = value;
                        }
                    });
                }
            }
        }

        [Description("Gets or sets the width of the time zone lines.")]
        [DefaultValue(InternalLineWidth)]
        public double LineWidth
        {
            get
            {
                return _lineWidth;
            }
            set
            {
                _lineWidth = value;

                if (_leftControlLineSeries != null
                  && _polygonSeries != null)
                {
                    _beginConstruct(() =>
                    {
                        // Mirrors the LineColor setter: restyles the control points, then every
                        // time-zone line.
                        ChartRoutines.UpdateLineAndControlPointStyle(
                          _leftControlLineSeries, value, LineColor);
                        for (int i = 0; i < _timeZoneLineSeriesList.Count; i++)
                        {
                            _timeZoneLineSeriesList[i].LineStyle.Width = value;
                        }
                    });
                }
            }
        }

        [Description("Gets or sets whether the area between the time zone lines are colored.")]
        [DefaultValue(true)]
        public System.Boolean FillEnabled
        {
            get
            {
                return _fillEnabled;
            }
            set
            {
                // The field is stored at any time, but polygon visibility changes only once the
                // polygon exists.
                _fillEnabled = value;
                if (_leftControlLineSeries != null
                  && _polygonSeries != null)
                {
                    _polygonSeries.Visible = value;
                }
            }
        }

        [Description("Gets or sets the color of the time zones.")]
        public System.Drawing.Color FillColor
        {
            get
            {
                return _fillColor;
            }
            set
            {
                // Unlike the other setters, the field itself is assigned only after the internals
                // exist.
                if (_leftControlLineSeries != null
                  && _polygonSeries != null)
                {
                    _fillColor = value;
                    _polygonSeries.Fill.Color = value;
                }
            }
        }

        [Description("Time zones are clipped outside the main segment, and not shown on segment indicators.")]
        [DefaultValue(true)]
        public System.Boolean LimitYToStackSegment
        {
            get
            {
                return _limitYToStackSegment;
            }
            set
            {
                _limitYToStackSegment = value;
                if (_leftControlLineSeries != null
                  && _polygonSeries != null)
                {
                    _beginConstruct(() =>
                    {
                        // Applies one clipping setting to the hidden series, the polygon and every
                        // line, so the whole drawing clips as a unit.
                        _leftControlLineSeries.LimitYToStackSegment =
                        _polygonSeries.LimitYToStackSegment = value;

                        foreach (var fibTimeZoneLineSeries in _timeZoneLineSeriesList)
                        {
                            fibTimeZoneLineSeries.LimitYToStackSegment = value;
                        }
                    });
                }
            }
        }

        #endregion

        #region UpdateProperties

        private void UpdateProperties()
        {
            ControlPoint cp1 = _controlPoints[0];
            ControlPoint cp2 = _controlPoints[1];

            // In Start both control points and their host series are hidden. While Resizing only
            // the first point shows. Every other state shows both.
            if (_state == DrawingToolState.Start)
            {
                cp1.Visible = false;
                cp2.Visible = false;
                _leftControlLineSeries.Visible = false;
            }
            else if (_state == DrawingToolState.Resizing)
            {
                cp1.Visible = true;
                cp2.Visible = false;
                _leftControlLineSeries.Visible = true;
            }
            else
            {
                cp1.Visible = true;
                cp2.Visible = true;
                _leftControlLineSeries.Visible = true;
            }

            // Skips all geometry while the two control points coincide. The first non-degenerate
            // call creates the line series, and later calls only move the existing ones.
            if (cp1.X != cp2.X || cp1.Y != cp2.Y)
            {
                if (_timeZoneLineSeriesList.Count == 0)
                {
                    UpdateFibTimeZones();
                }
                else
                {
                    UpdateFibTimeZonePointsAndSegmentColor();
                }
            }
        }
        #endregion
    }
}
