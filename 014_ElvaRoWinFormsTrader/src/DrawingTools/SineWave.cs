using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace ElvaRo.WinForms.Trader.DrawingTools
{
    /// <summary>Drawing tool for making and drawing sine waves on chart.</summary>
    public class SineWave : DrawingTool
    {

        private const double default_sineWaveLineWidth = 2;
        internal FreeformPointLineSeries series;
        internal Color _sineWaveLineColor = Definitions.DeepYellow;
        internal double _sineWaveLineWidth = default_sineWaveLineWidth;
        internal int _smoothness = 100;
        internal bool _magnetic = false;
        internal bool _limitYToStackSegment = false;

        /// <summary> Constructor. </summary>
        public SineWave()
        {
            // Configure line color.
            LineColor = Definitions.AppearanceSettings.LineSeriesColor;
        }


        #region initialization

        /// <summary>
        /// The wave series itself takes the mouse, with simple highlight, and also carries the two
        /// control points.
        /// </summary>
        private void CreateSineWave()
        {
            // Create series.
            series = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            series.Tag = this;

            // Unlike the rectangle, the wave line itself is interactive.
            series.AllowUserInteraction = true;

            series.Highlight = Highlight.Simple;
            series.LimitYToStackSegment = LimitYToStackSegment;

            // This object's series is not shown in legend box and is not included in AutoFit.
            series.ShowInLegendBox = false;
            series.IncludeInAutoFit = false;

            _view.FreeformPointLineSeries.Add(series);

            // Create control points.
            var controlPointStart = new ControlPoint();
            controlPointStart.Init(this, series);
            var controlPointEnd = new ControlPoint();
            controlPointEnd.Init(this, series);
            // Index 0 is the start point and index 1 the end point; the wave's phase and amplitude
            // are built from them.
            _controlPoints.Add(controlPointStart);
            _controlPoints.Add(controlPointEnd);
            ChartRoutines.UpdateLineAndControlPointStyle(series, (float)LineWidth, LineColor);
        }


        internal override void _addTo(TradingChart owner)
        {
            base._addTo(owner);
            _xAxis = _owner._xAxis;
            _yAxis = _owner.GetIndicatorOwner(this);
            CreateSineWave();
        }

        #endregion initialization

        #region base class implementation

        internal override List<SeriesEventMarker> GetEventMarkers()
        {
            return series.SeriesEventMarkers;
        }


        internal override void _dispose()
        {
            // Dispose series object.
            if (series != null)
            {
                // Markers are cleared before the series is removed and disposed; nulling the
                // series lets a repeated Destroy call skip this block.
                series.SeriesEventMarkers.Clear();
                _view.FreeformPointLineSeries.Remove(series);
                series.Dispose();
                series = null;
            }

            base._dispose();
        }

        internal override void _updateLayout()
        {
            _beginConstruct(delegate ()
            {
                UpdateSeriesAndDependentStuff();
            });
        }

        #endregion base class implementation

        #region properties

        /// <summary>
        /// Smoothness of the Sine Wave.
        /// </summary>
        [Description("Sets the smoothness of the Sine Wave by adjusting the number of data points between the top and bottom peaks." +
            "Higher value causes smoother wave but may cause loss of performance."), DefaultValue(typeof(int), "100")]
        public int Smoothness
        {
            get { return _smoothness; }
            set
            {
                // Values below 1 are clamped to 1, which keeps the step w / Smoothness finite and
                // the drawing loop bounded.
                _smoothness = value < 1 ? 1 : value;
                if (series != null)
                {
                    // Update tool's points with the new smoothness.
                    _updateLayout();
                }
            }
        }

        /// <summary>
        /// Color of the Sine Wave.
        /// </summary>
        [Description("Gets or sets the color of the Sine Wave.")]
        public Color LineColor
        {
            get { return _sineWaveLineColor; }
            set
            {
                _sineWaveLineColor = value;
                if (series != null)
                {
                    _beginConstruct(delegate ()
                    {
                        ChartRoutines.UpdateLineAndControlPointStyle(series, (float)_sineWaveLineWidth, _sineWaveLineColor);
                    });
                }
            }
        }

        /// <summary>
        /// Width of the Sine Wave line.
        /// </summary>
        [Description("Gets or sets the width of the Sine Wave.")]
        [DefaultValue(default_sineWaveLineWidth)]
        public double LineWidth
        {
            get { return _sineWaveLineWidth; }
            set
            {
                _sineWaveLineWidth = value;
                if (series != null)
                {
                    _beginConstruct(delegate ()
                    {
                        // The width is passed as double here, while the constructor path passes a
                        // float cast.
                        ChartRoutines.UpdateLineAndControlPointStyle(series, _sineWaveLineWidth, LineColor);
                    });
                }
            }
        }

        /// <summary> Whether drawing tool points are magnetic (attached to the nearest OHLC-data value in vertical direction). </summary>
        /// <seealso cref="SineWave.Magnetic"/>
        [Description("Sine Wave is attached to the nearest OHLC-data value in vertical direction.")]
        [DefaultValue(false)]
        public bool Magnetic
        {
            get { return _magnetic; }
            set
            {
                _magnetic = value;
                if (series != null)
                {
                    _beginConstruct(delegate ()
                    {
                        // Update tool's points, if magnetic mode changed.
                        _updateLayout();
                    });
                }
            }
        }


        /// <summary>
        /// Whether the tool is limited inside the main segment or not. If not, the tool may run over the borders of the series stack segments.
        /// </summary>
        [Description("Sine Wave is clipped outside the main segment, and not shown on segment indicators.")]
        [DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get { return _limitYToStackSegment; }
            set
            {
                _limitYToStackSegment = value;
                if (series != null)
                {
                    _beginConstruct(delegate ()
                    {
                        series.LimitYToStackSegment = _limitYToStackSegment;
                    });
                }
            }

        }
        #endregion properties



        #region private methods

        private void UpdateSeriesAndDependentStuff()
        {
            var point0 = _controlPoints[0];
            var point1 = _controlPoints[1];

            // Show and hide control points as necessary.
            switch (_state)
            {
                case DrawingToolState.Start:
                    // Both control points should be hidden.
                    point0.Visible = false;
                    point1.Visible = false;
                    // In the idle state the whole wave is hidden, not just its control points.
                    series.Visible = false;
                    break;
                case DrawingToolState.Resizing:
                    // First point visible, second hidden.
                    point0.Visible = true;
                    point1.Visible = false;
                    series.Visible = true;
                    break;
                default:
                    // All points visible.
                    point0.Visible = true;
                    point1.Visible = true;
                    series.Visible = true;
                    break;
            }

            // Do not execute updates, if both points are same.
            if (point0.X != point1.X || point0.Y != point1.Y)
            {
                if (!Magnetic)
                {
                    UpdateWaveSeries(point0.X, point0.Y, point1.X, point1.Y);
                }

                Update(DrawingToolsUpdateFlags.Calculations);
            }
        }

        /// <summary>
        /// Draws a sine whose half period spans the two X values and whose peaks are at the two Y
        /// values, extended across the whole X range.
        /// </summary>
        internal void UpdateWaveSeries(double xStart, double yStart, double xEnd, double yEnd)
        {
            // Don't draw wave if the drawing happens really fast.
            if (Math.Abs(xEnd - xStart) >= 0.01)
            {
                // Fill points.
                series.Clear();

                double a = Math.Abs(yEnd - yStart) / 2;
                // The full period is twice the X span, so the points sit on adjacent peak and
                // trough. A span of 5 gives a period of 10.
                double w = Math.Abs(xEnd - xStart) * 2;
                // The phase puts the wave at yStart when x equals xStart: -π/2 starts at a trough
                // when rising, +π/2 at a peak when falling.
                double phaseOffset = yStart < yEnd ? -Math.PI / 2 - 2 * Math.PI / w * xStart : Math.PI / 2 - 2 * Math.PI / w * xStart;
                double y0 = (yStart + yEnd) / 2;
                // With the default Smoothness of 100 and a period of 10, points are 0.1 units
                // apart.
                double step = w / Smoothness;

                // Draw wave from left to right
                // Make waves continue at least 10 axis units outside the visible range.
                double xLeft = Math.Min(0, _view.XAxes[0].Minimum) - 10;
                double xRight = _view.XAxes[0].Maximum + 10;

                // Consider cheater mode - if there's more data points than visible area.
                if (_owner.GetOhlcData() != null && _owner.GetOhlcData().Length > 0)
                {
                    // When more data exists than the axis shows, the wave reaches past the last
                    // bar as well.
                    xRight = Math.Max(_owner.GetOhlcData().Length, _view.XAxes[0].Maximum) + 10;
                }

                // Always draw first wave all the way to far left.
                double xCurrent = Math.Min(xStart, xEnd);
                // Steps back by whole periods so the start keeps the same phase; at least one
                // period is always subtracted.
                while (xCurrent > xLeft)
                {
                    xCurrent -= w;
                }

                // Horizontal line.
                if (a == 0)
                {
                    // Equal Y values give zero amplitude, so two points draw a straight line
                    // instead of many.
                    series.AddPoints(new SeriesPoint[] { new SeriesPoint(xCurrent, y0), new SeriesPoint(xRight, y0) }, false);
                }
                else // Sine wave.
                {
                    while (xCurrent < xRight)
                    {
                        series.AddPoints(new SeriesPoint[] { new SeriesPoint(xCurrent, a * Math.Sin(2 * Math.PI / w * xCurrent + phaseOffset) + y0) }, false);
                        xCurrent += step;
                    }
                }
            }
        }

        /// <summary>
        /// Magnetic version: snaps each Y to the data value at the nearest bar index. A null array
        /// or an X out of range keeps the point's own Y.
        /// </summary>
        internal void UpdateWaveSeries(double[] ydata)
        {
            var point0 = _controlPoints[0];
            var point1 = _controlPoints[1];

            double yStart = point0.Y;
            double yEnd = point1.Y;
            if (ydata != null)
            {
                if (point0.X >= 0.0 && point0.X <= (double)(ydata.Length - 1))
                {
                    // The range check keeps the rounded index inside the array; an X of 3.6 reads
                    // ydata[4].
                    yStart = ydata[(int)Math.Round(point0.X)];
                }

                if (point1.X >= 0.0 && point1.X <= (double)(ydata.Length - 1))
                {
                    yEnd = ydata[(int)Math.Round(point1.X)];
                }
            }

            UpdateWaveSeries(point0.X, yStart, point1.X, yEnd);
        }
        #endregion private methods
    }

}
