/*
 * Draws a linear regression channel on a trading chart. The channel has a trend line between two
 * draggable control points, upper and lower channel lines offset from it, optional dashed
 * extensions running to the right, and optional translucent fills between the lines. _addTo
 * attaches the tool and plot creates all eight series and both control points; until then every
 * series field is null and the property setters only store their values. _updateLayout copies the
 * control points onto the trend line and requests a calculation update. CalculateChannel fits the
 * regression over the data whose x lies between the two points, places the lines and fills, and
 * calls UpdateExtensionProperties when extensions are shown. _dispose removes the series from the
 * view and releases them.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.EventMarkers;
using System.ComponentModel.Design;

namespace ElvaRo.WinForms.Trader.DrawingTools
{
    /// <summary>
    /// Contains a LinearRegressionChannel drawing tool.
    /// </summary>
    public class LinearRegressionChannel : DrawingTool
    {
        /// <summary>
        /// Solid trend line between the two control points; the control points are bound to it and
        /// it is the only series whose event markers are exposed.
        /// </summary>
        private FreeformPointLineSeries _lineSeries;
        /// <summary>
        /// Channel lines above and below the trend line, offset either by standard deviations or by
        /// the largest residual, depending on ChannelType.
        /// </summary>
        private FreeformPointLineSeries _upperChannelLineSeries;
        private FreeformPointLineSeries _lowerChannelLineSeries;
        /// <summary>
        /// Dashed continuations of the trend line and both channel lines, from the right end of
        /// each line out to ten times the first x axis maximum; they are hidden unless
        /// ShowExtensions is set.
        /// </summary>
        private FreeformPointLineSeries _extensionLineSeries;
        private FreeformPointLineSeries _upperChannelExtensionLineSeries;
        private FreeformPointLineSeries _lowerChannelExtensionLineSeries;
        /// <summary>
        /// Fills between the upper channel line and the trend line, and between the trend line and
        /// the lower channel line; they are hidden unless FillEnabled is set.
        /// </summary>
        private PolygonSeries _upperPolygonSeries;
        private PolygonSeries _lowerPolygonSeries;

        /// <summary>
        /// Backing fields for the public properties; plot reads them when it builds the series, so
        /// values set before the tool is added to a chart still take effect.
        /// </summary>
        internal bool _showExtensions = false;
        internal bool _fillEnabled = false;

        internal Color _lineColor = Definitions.DeepYellow;
        internal double _lineWidth = DEFAULT_LINE_WIDTH;
        /// <summary>
        /// Selects how CalculateChannel offsets the channel lines; only StandardDeviations and
        /// RaffChannel fill the channel lines, and any other value leaves them empty after
        /// CalculateChannel clears them.
        /// </summary>
        internal LinearRegressionChannelType _channelLineType;
        /// <summary>
        /// Backs LimitYToStackSegment; it is copied onto all eight series in plot and in the
        /// property setter.
        /// </summary>
        internal bool _limitYInRectangle;
        /// <summary>
        /// The multiplier k in fit ± k × standard deviation; it is read only in the
        /// StandardDeviations branch of CalculateChannel.
        /// </summary>
        internal double _numberOfStandardDeviations = DEFAULT_NUMBER_OF_STANDARD_DEVIATIONS;

        private const double DEFAULT_LINE_WIDTH = 2;
        private const double DEFAULT_NUMBER_OF_STANDARD_DEVIATIONS = 1;

        /// <summary>
        /// Constructor
        /// </summary>
        public LinearRegressionChannel()
        {
            // No series exist yet, so the setter only stores the color and plot applies it later.
            LineColor = Definitions.AppearanceSettings.LineSeriesColor;
        }

        /// <summary>
        /// Gets or sets the color of the channel lines.
        /// </summary>
        [Description("Gets or sets the color of the channel lines.")]
        public Color LineColor
        {
            get
            {
                return _lineColor;
            }
            set
            {
                // The value is stored even when no series exist, because plot reads it back
                // through the property.
                _lineColor = value;

                // All six line series are created together in plot and nulled together in
                // _dispose, so this check is false before the tool is added to a chart and after
                // disposal.
                if (_lineSeries != null && _upperChannelLineSeries != null && _lowerChannelLineSeries != null &&
                    _extensionLineSeries != null && _upperChannelExtensionLineSeries != null && _lowerChannelExtensionLineSeries != null)
                {

                    // The trend line is restyled through ChartRoutines together with its control
                    // points; the other five line series only take the color.
                    Action action = new Action(() =>
                    {
                        ChartRoutines.UpdateLineAndControlPointStyle(_lineSeries, (float)_lineWidth, _lineColor);
                        _upperChannelLineSeries.LineStyle.Color = _lowerChannelLineSeries.LineStyle.Color = _lineColor;
                        _extensionLineSeries.LineStyle.Color = _upperChannelExtensionLineSeries.LineStyle.Color = _lowerChannelExtensionLineSeries.LineStyle.Color = _lineColor;
                    });

                    // The restyling runs as an action passed to _beginConstruct rather than
                    // directly, the same way every setter here applies its change.
                    _beginConstruct(action);
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of the channel lines.
        /// </summary>
        [Description("Gets or sets the width of the channel lines.")]
        [DefaultValue(DEFAULT_LINE_WIDTH)]
        public double LineWidth
        {
            get
            {
                return _lineWidth;
            }
            set
            {
                _lineWidth = value;

                if (_lineSeries != null && _upperChannelLineSeries != null && _lowerChannelLineSeries != null &&
                    _extensionLineSeries != null && _upperChannelExtensionLineSeries != null && _lowerChannelExtensionLineSeries != null)
                {
                    // Width goes to all six line series; the trend line is handled through
                    // ChartRoutines with the current color.
                    Action action = new Action(() =>
                    {
                        ChartRoutines.UpdateLineAndControlPointStyle(_lineSeries, _lineWidth, _lineColor);
                        _upperChannelLineSeries.LineStyle.Width = _lowerChannelLineSeries.LineStyle.Width = (float)_lineWidth;
                        _extensionLineSeries.LineStyle.Width = _upperChannelExtensionLineSeries.LineStyle.Width = _lowerChannelExtensionLineSeries.LineStyle.Width = (float)_lineWidth;
                    });

                    _beginConstruct(action);
                }
            }
        }

        /// <summary>
        /// Show dashed extension lines for the channel.
        /// </summary>
        [Description("Show dashed extension lines for the channel.")]
        [DefaultValue(false)]
        public bool ShowExtensions
        {
            get
            {
                return _showExtensions;
            }
            set
            {
                _showExtensions = value;

                if (_lineSeries != null && _upperChannelLineSeries != null && _lowerChannelLineSeries != null &&
                    _extensionLineSeries != null && _upperChannelExtensionLineSeries != null && _lowerChannelExtensionLineSeries != null)
                {
                    // Only the three dashed series are toggled, then the layout is refreshed to
                    // request a recalculation, because CalculateChannel shapes the fill polygons
                    // differently with and without extensions.
                    Action action = new Action(() =>
                    {
                        _upperChannelExtensionLineSeries.Visible = _lowerChannelExtensionLineSeries.Visible = _extensionLineSeries.Visible = _showExtensions;
                        _updateLayout();
                    });

                    _beginConstruct(action); 
                }

            }
        }

        /// <summary>
        /// Show colored fills between the channel lines.
        /// </summary>
        [Description("Show colored fills between the channel lines.")]
        [DefaultValue(false)]
        public bool FillEnabled
        {
            get
            {
                return _fillEnabled;
            }
            set
            {
                _fillEnabled = value;

                // Only the two fill series are touched here, so this setter checks only those two
                // rather than the six line series.
                if (_upperPolygonSeries != null && _lowerPolygonSeries != null)
                {
                    Action action = new Action(() =>
                    {
                        _upperPolygonSeries.Visible = _lowerPolygonSeries.Visible = _fillEnabled;
                    });

                    _beginConstruct(action); 
                }
            }
        }

        /// <summary>
        /// Linear regression channel type
        /// </summary>
        [Description("Linear regression channel type")]
        [DefaultValue(LinearRegressionChannelType.StandardDeviations)]
        public LinearRegressionChannelType ChannelType
        {
            get
            {
                return _channelLineType;
            }
            set
            {
                _channelLineType = value;

                if (_lineSeries != null && _upperChannelLineSeries != null && _lowerChannelLineSeries != null &&
                    _extensionLineSeries != null && _upperChannelExtensionLineSeries != null && _lowerChannelExtensionLineSeries != null)
                {
                    // The type decides which offsets CalculateChannel uses, so the layout is
                    // refreshed to request a recalculation.
                    Action action = new Action(() =>
                    {
                        _updateLayout();
                    });

                    _beginConstruct(action); 
                }
            }
        }

        /// <summary>
        /// The number of standard deviations between the regression trendline and the channel lines. Used when LinearRegressionChannelType is set to StandardDeviations.
        /// </summary>
        [Description("The number of standard deviations between the regression trendline and the channel lines. Used when LinearRegressionChannelType is set to StandardDeviations.")]
        [DefaultValue(DEFAULT_NUMBER_OF_STANDARD_DEVIATIONS)]
        public double NumberOfStandardDeviations
        {
            get
            {
                return _numberOfStandardDeviations;
            }
            set
            {
                _numberOfStandardDeviations = value;

                if (_lineSeries != null && _upperChannelLineSeries != null && _lowerChannelLineSeries != null &&
                    _extensionLineSeries != null && _upperChannelExtensionLineSeries != null && _lowerChannelExtensionLineSeries != null)
                {
                    // The channel offset depends on this multiplier, so the layout is refreshed to
                    // request a recalculation.
                    Action action = new Action(() =>
                    {
                        _updateLayout();
                    });

                    _beginConstruct(action);
                }
            }
        }

        /// <summary>
        /// Channel lines are clipped outside the main segment, and not shown on segment indicators.
        /// </summary>
        [Description("Channel lines are clipped outside the main segment, and not shown on segment indicators.")]
        [DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get
            {
                return _limitYInRectangle;
            }
            set
            {
                _limitYInRectangle = value;

                if (_lineSeries != null && _upperChannelLineSeries != null && _lowerChannelLineSeries != null &&
                    _extensionLineSeries != null && _upperChannelExtensionLineSeries != null && _lowerChannelExtensionLineSeries != null)
                {
                    // The setting is applied to all eight series, fills included, so clipping
                    // matches between the lines and the areas between them.
                    Action action = new Action(() =>
                    {
                        _lineSeries.LimitYToStackSegment = _limitYInRectangle;
                        _upperChannelLineSeries.LimitYToStackSegment = _limitYInRectangle;
                        _lowerChannelLineSeries.LimitYToStackSegment = _limitYInRectangle;
                        _extensionLineSeries.LimitYToStackSegment = _limitYInRectangle;
                        _upperChannelExtensionLineSeries.LimitYToStackSegment = _limitYInRectangle;
                        _lowerChannelExtensionLineSeries.LimitYToStackSegment = _limitYInRectangle;
                        _upperPolygonSeries.LimitYToStackSegment = _limitYInRectangle;
                        _lowerPolygonSeries.LimitYToStackSegment = _limitYInRectangle;
                    });

                    _beginConstruct(action); 
                }
            }
        }

        /// <summary>
        /// Creates the eight series on the owning view, all sharing this tool's axes and tagged
        /// with this tool, then adds two control points bound to the trend line. Each call adds new
        /// series to the view and two more control points to _controlPoints.
        /// </summary>
        private void plot()
        {
            // Every series is kept out of the legend box and has IncludeInAutoFit switched off.
            _lineSeries = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            _lineSeries.Tag = this;
            _lineSeries.AllowUserInteraction = true;
            _lineSeries.Highlight = Highlight.On;
            _lineSeries.ShowInLegendBox = false;
            _lineSeries.IncludeInAutoFit = false;
            _lineSeries.LimitYToStackSegment = LimitYToStackSegment;
            _view.FreeformPointLineSeries.Add(_lineSeries);

            _upperChannelLineSeries = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            _upperChannelLineSeries.Tag = this;
            _upperChannelLineSeries.AllowUserInteraction = true;
            _upperChannelLineSeries.Highlight = Highlight.On;
            _upperChannelLineSeries.ShowInLegendBox = false;
            _upperChannelLineSeries.IncludeInAutoFit = false;
            // The channel lines take color and width directly here, while the trend line gets its
            // style at the end through ChartRoutines.
            _upperChannelLineSeries.LineStyle.Color = LineColor;
            _upperChannelLineSeries.LineStyle.Width = (float)LineWidth;
            _upperChannelLineSeries.LimitYToStackSegment = LimitYToStackSegment;
            _view.FreeformPointLineSeries.Add(_upperChannelLineSeries);

            _lowerChannelLineSeries = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            _lowerChannelLineSeries.Tag = this;
            _lowerChannelLineSeries.AllowUserInteraction = true;
            _lowerChannelLineSeries.Highlight = Highlight.On;
            _lowerChannelLineSeries.ShowInLegendBox = false;
            _lowerChannelLineSeries.IncludeInAutoFit = false;
            _lowerChannelLineSeries.LineStyle.Color = LineColor;
            _lowerChannelLineSeries.LineStyle.Width = (float)LineWidth;
            _lowerChannelLineSeries.LimitYToStackSegment = LimitYToStackSegment;
            _view.FreeformPointLineSeries.Add(_lowerChannelLineSeries);

            _extensionLineSeries = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            _extensionLineSeries.Tag = this;
            _extensionLineSeries.AllowUserInteraction = true;
            _extensionLineSeries.Highlight = Highlight.On;
            _extensionLineSeries.ShowInLegendBox = false;
            _extensionLineSeries.IncludeInAutoFit = false;
            _extensionLineSeries.LineStyle.Color = LineColor;
            _extensionLineSeries.LineStyle.Width = (float)LineWidth;
            // The three extension series are dashed, so they differ visibly from the solid lines
            // over the measured window, and they start hidden unless ShowExtensions is set.
            _extensionLineSeries.LineStyle.Pattern = LinePattern.Dash;
            _extensionLineSeries.LimitYToStackSegment = LimitYToStackSegment;
            _extensionLineSeries.Visible = ShowExtensions;
            _view.FreeformPointLineSeries.Add(_extensionLineSeries);

            _upperChannelExtensionLineSeries = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            _upperChannelExtensionLineSeries.Tag = this;
            _upperChannelExtensionLineSeries.AllowUserInteraction = true;
            _upperChannelExtensionLineSeries.Highlight = Highlight.On;
            _upperChannelExtensionLineSeries.ShowInLegendBox = false;
            _upperChannelExtensionLineSeries.IncludeInAutoFit = false;
            _upperChannelExtensionLineSeries.LineStyle.Color = LineColor;
            _upperChannelExtensionLineSeries.LineStyle.Width = (float)LineWidth;
            _upperChannelExtensionLineSeries.LineStyle.Pattern = LinePattern.Dash;
            _upperChannelExtensionLineSeries.LimitYToStackSegment = LimitYToStackSegment;
            _upperChannelExtensionLineSeries.Visible = ShowExtensions;
            _view.FreeformPointLineSeries.Add(_upperChannelExtensionLineSeries);

            _lowerChannelExtensionLineSeries = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            _lowerChannelExtensionLineSeries.Tag = this;
            _lowerChannelExtensionLineSeries.AllowUserInteraction = true;
            _lowerChannelExtensionLineSeries.Highlight = Highlight.On;
            _lowerChannelExtensionLineSeries.ShowInLegendBox = false;
            _lowerChannelExtensionLineSeries.IncludeInAutoFit = false;
            _lowerChannelExtensionLineSeries.LineStyle.Color = LineColor;
            _lowerChannelExtensionLineSeries.LineStyle.Width = (float)LineWidth;
            _lowerChannelExtensionLineSeries.LineStyle.Pattern = LinePattern.Dash;
            _lowerChannelExtensionLineSeries.LimitYToStackSegment = LimitYToStackSegment;
            _lowerChannelExtensionLineSeries.Visible = ShowExtensions;
            _view.FreeformPointLineSeries.Add(_lowerChannelExtensionLineSeries);

            // Fills take no user interaction and have no border; alpha 40 of 255 in FromArgb makes
            // them translucent, so whatever lies beneath stays visible.
            _upperPolygonSeries = new PolygonSeries(_view, _xAxis, _yAxis);
            _upperPolygonSeries.Tag = this;
            _upperPolygonSeries.AllowUserInteraction = false;
            _upperPolygonSeries.BorderVisible = false;
            _upperPolygonSeries.Fill.GradientFill = GradientFill.Solid;
            _upperPolygonSeries.Fill.Color = Color.FromArgb(40, 50, 50, 150);
            _upperPolygonSeries.ShowInLegendBox = false;
            _upperPolygonSeries.IncludeInAutoFit = false;
            _upperPolygonSeries.Visible = FillEnabled;
            _upperPolygonSeries.LimitYToStackSegment = LimitYToStackSegment;
            _view.PolygonSeries.Add(_upperPolygonSeries);

            _lowerPolygonSeries = new PolygonSeries(_view, _xAxis, _yAxis);
            _lowerPolygonSeries.Tag = this;
            _lowerPolygonSeries.AllowUserInteraction = false;
            _lowerPolygonSeries.BorderVisible = false;
            _lowerPolygonSeries.Fill.GradientFill = GradientFill.Solid;
            _lowerPolygonSeries.Fill.Color = Color.FromArgb(40, 150, 50, 50);
            _lowerPolygonSeries.ShowInLegendBox = false;
            _lowerPolygonSeries.IncludeInAutoFit = false;
            _lowerPolygonSeries.Visible = FillEnabled;
            _lowerPolygonSeries.LimitYToStackSegment = LimitYToStackSegment;
            _view.PolygonSeries.Add(_lowerPolygonSeries);

            // Index 0 and 1 of _controlPoints are the two ends of the trend line; _updateLayout
            // and CalculateChannel read them by those indices.
            ControlPoint p1 = new ControlPoint();
            p1.Init(this, _lineSeries);

            ControlPoint p2 = new ControlPoint();
            p2.Init(this, _lineSeries);

            _controlPoints.Add(p1);
            _controlPoints.Add(p2);

            // The trend line gets its color and width through this routine after both control
            // points are registered, rather than through its LineStyle as the other series do.
            ChartRoutines.UpdateLineAndControlPointStyle(_lineSeries, (float)LineWidth, LineColor);
        }

        /// <summary>
        /// Without an x axis on the owner the tool is not attached and plot never runs, so every
        /// series field stays null and the setters' null checks skip their live updates.
        /// </summary>
        internal override void _addTo(TradingChart owner)
        {
            if (owner._xAxis == null)
                return;

            base._addTo(owner);
            // The x axis is shared with the chart; the y axis is whatever GetIndicatorOwner
            // returns for this tool.
            _xAxis = _owner._xAxis;
            _yAxis = _owner.GetIndicatorOwner(this);
            plot();
        }

        internal override List<SeriesEventMarker> GetEventMarkers()
        {
            // Event markers are read from the trend line only.
            return _lineSeries.SeriesEventMarkers;
        }

        internal override void _dispose()
        {
            // Each series is removed from the view before it is disposed and nulled; the null
            // checks skip series that were never created, for example when _addTo returned early.
            if (_lineSeries != null)
            {
                // Only the trend line's marker list is cleared, since markers are exposed from
                // that series alone.
                _lineSeries.SeriesEventMarkers.Clear();
                _view.FreeformPointLineSeries.Remove(_lineSeries);
                _lineSeries.Dispose();
                _lineSeries = null;
            }

            if (_upperChannelLineSeries != null)
            {
                _view.FreeformPointLineSeries.Remove(_upperChannelLineSeries);
                _upperChannelLineSeries.Dispose();
                _upperChannelLineSeries = null;
            }

            if (_lowerChannelLineSeries != null)
            {
                _view.FreeformPointLineSeries.Remove(_lowerChannelLineSeries);
                _lowerChannelLineSeries.Dispose();
                _lowerChannelLineSeries = null;
            }

            if (_extensionLineSeries != null)
            {
                _view.FreeformPointLineSeries.Remove(_extensionLineSeries);
                _extensionLineSeries.Dispose();
                _extensionLineSeries = null;
            }

            if (_upperChannelExtensionLineSeries != null)
            {
                _view.FreeformPointLineSeries.Remove(_upperChannelExtensionLineSeries);
                _upperChannelExtensionLineSeries.Dispose();
                _upperChannelExtensionLineSeries = null;
            }

            if (_lowerChannelExtensionLineSeries != null)
            {
                _view.FreeformPointLineSeries.Remove(_lowerChannelExtensionLineSeries);
                _lowerChannelExtensionLineSeries.Dispose();
                _lowerChannelExtensionLineSeries = null;
            }

            if (_upperPolygonSeries != null)
            {
                _view.PolygonSeries.Remove(_upperPolygonSeries);
                _upperPolygonSeries.Dispose();
                _upperPolygonSeries = null;
            }

            if (_lowerPolygonSeries != null)
            {
                _view.PolygonSeries.Remove(_lowerPolygonSeries);
                _lowerPolygonSeries.Dispose();
                _lowerPolygonSeries = null;
            }

            // The base cleanup runs last, after this tool's own series are gone.
            base._dispose();
        }

        internal override void _updateLayout()
        {
            // The whole update is wrapped in an action passed to _beginConstruct, like the
            // property setters.
            Action action = new Action(() =>
            {
                // This relies on plot having run, because the two control points exist only after
                // it.
                ControlPoint point1 = _controlPoints[0];
                ControlPoint point2 = _controlPoints[1];

                // In the Start state the points and the trend line are hidden. The later states
                // show them again.
                if (_state == DrawingToolState.Start)
                {
                    point1.Visible = false;
                    point2.Visible = false;
                    _lineSeries.Visible = false;
                }
                else if (_state == DrawingToolState.Resizing)
                {
                    point1.Visible = true;
                    point2.Visible = true;
                    _lineSeries.Visible = true;
                    _lineSeries.LineVisible = true;
                }
                else
                {
                    point1.Visible = true;
                    point2.Visible = true;
                    _lineSeries.Visible = true;
                }

                // When both control points coincide, the trend line keeps its previous points and
                // no calculation update is requested from here.
                if (point1.X != point2.X || point1.Y != point2.Y)
                {
                    // Setting the trend line to the raw control points is provisional;
                    // CalculateChannel replaces it with the fitted line from minX to maxX.
                    _lineSeries.Points = new SeriesPoint[]
                    {
                        new SeriesPoint(point1.X, point1.Y),
                        new SeriesPoint(point2.X, point2.Y)
                    };

                    Update(DrawingToolsUpdateFlags.Calculations);
                }

            });
            _beginConstruct(action);
        }

        /// <summary>
        /// Fits the regression to the data between the two control points and places all lines and
        /// fills. xValues and yValues are parallel arrays, and yValues must be at least as long as
        /// xValues. Example: control points at X 5 and 2 give minX 2 and maxX 5, and with xValues 1
        /// to 6 the samples at 2, 3, 4 and 5 are kept, bounds included.
        /// </summary>
        internal void CalculateChannel(double[] xValues, double[] yValues)
        {
            ControlPoint point1 = _controlPoints[0];
            ControlPoint point2 = _controlPoints[1];

            List<double> tempX = new List<double>();
            List<double> tempY = new List<double>();
            // The order of the control points does not matter; the window always runs from the
            // smaller to the larger X.
            double minX = Math.Min(point1.X, point2.X);
            double maxX = Math.Max(point1.X, point2.X);
            for (int i = 0; i < xValues.Length; i++)
            {
                if (xValues[i] >= minX && xValues[i] <= maxX)
                {
                    tempX.Add(xValues[i]);
                    tempY.Add(yValues[i]);
                }
            }

            // Everything is cleared first. With fewer than two samples in the window the tool
            // draws nothing, and any series the chosen branch does not set stays empty.
            _lineSeries.Clear();
            _upperChannelLineSeries.Clear();
            _lowerChannelLineSeries.Clear();
            _extensionLineSeries.Clear();
            _upperChannelExtensionLineSeries.Clear();
            _lowerChannelExtensionLineSeries.Clear();
            _upperPolygonSeries.Clear();
            _lowerPolygonSeries.Clear();

            if (tempX.Count > 1)
            {
                // LinearRegression is evaluated at minX and maxX, so fitLine holds the fitted y at
                // the left and right edges of the window.
                double[] fitLine = MathRoutines.LinearRegression(tempX.ToArray(), tempY.ToArray(), new double[] { minX, maxX });

                // The deviation is taken over the selected y values themselves.
                double standardDeviation = MathRoutines.StandardDeviation(tempY.ToArray());

                _lineSeries.Points = new SeriesPoint[]
                {
                    new SeriesPoint(minX, fitLine[0]),
                    new SeriesPoint(maxX, fitLine[1]),
                };

                // The offset is the same at both ends, so the channel lines run parallel to the
                // trend line. Example: a fit of 100 at minX and 110 at maxX, a standard deviation
                // of 4 and two deviations give an upper line from 108 to 118 and a lower line from
                // 92 to 102.
                if (ChannelType == LinearRegressionChannelType.StandardDeviations)
                {
                    _upperChannelLineSeries.Points = new SeriesPoint[]
                    {
                        new SeriesPoint(minX, fitLine[0] + NumberOfStandardDeviations * standardDeviation),
                        new SeriesPoint(maxX, fitLine[1] + NumberOfStandardDeviations * standardDeviation),
                    };

                    _lowerChannelLineSeries.Points = new SeriesPoint[]
                    {
                        new SeriesPoint(minX, fitLine[0] - NumberOfStandardDeviations * standardDeviation),
                        new SeriesPoint(maxX, fitLine[1] - NumberOfStandardDeviations * standardDeviation),
                    };

                    // Without extensions the fills span only the window; with them,
                    // UpdateExtensionProperties builds the fills instead, out to the extension
                    // end.
                    if (!ShowExtensions)
                    {
                        // The corners go upper left, upper right, trend right, trend left, tracing
                        // the band's outline so the polygon does not cross itself.
                        _upperPolygonSeries.Points = new PointDouble2D[]
                        {
                        new PointDouble2D(minX, _upperChannelLineSeries.Points[0].Y),
                        new PointDouble2D(maxX, _upperChannelLineSeries.Points[1].Y),
                        new PointDouble2D(maxX, fitLine[1]),
                        new PointDouble2D(minX, fitLine[0]),
                        };

                        _lowerPolygonSeries.Points = new PointDouble2D[]
                        {
                        new PointDouble2D(minX, fitLine[0]),
                        new PointDouble2D(maxX, fitLine[1]),
                        new PointDouble2D(maxX, _lowerChannelLineSeries.Points[1].Y),
                        new PointDouble2D(minX, _lowerChannelLineSeries.Points[0].Y)
                        };
                    }


                }
                else if (ChannelType == LinearRegressionChannelType.RaffChannel)
                {
                    double a;
                    double b;
                    // The slope a and intercept b are solved here because the residuals need the
                    // line's value at every sample, while fitLine holds only its two ends.
                    MathRoutines.LinearFitSolveFactors(tempX.ToArray(), tempY.ToArray(), out a, out b);

                    double maxDeviationFromTrendline = 0;

                    // The Raff width is the largest absolute residual from a·x + b, so every
                    // sample lies within that distance of the line. Example: for y = 2x + 1 and
                    // samples (1,3), (2,6), (3,7), the residuals are 0, 1 and 0, so the channel
                    // lines sit 1 above and 1 below.
                    for (int i = 0; i < tempX.Count; i++)
                    {
                        if (Math.Abs(tempY[i] - (a * tempX[i] + b)) > maxDeviationFromTrendline)
                        {
                            maxDeviationFromTrendline = Math.Abs(tempY[i] - (a * tempX[i] + b));
                        }
                    }

                    _upperChannelLineSeries.Points = new SeriesPoint[]
                    {
                        new SeriesPoint(minX, fitLine[0] + maxDeviationFromTrendline),
                        new SeriesPoint(maxX, fitLine[1] + maxDeviationFromTrendline)
                    };

                    _lowerChannelLineSeries.Points = new SeriesPoint[]
                    {
                        new SeriesPoint(minX, fitLine[0] - maxDeviationFromTrendline),
                        new SeriesPoint(maxX, fitLine[1] - maxDeviationFromTrendline)
                    };

                    if (!ShowExtensions)
                    {
                        _upperPolygonSeries.Points = new PointDouble2D[]
                        {
                        new PointDouble2D(minX, _upperChannelLineSeries.Points[0].Y),
                        new PointDouble2D(maxX, _upperChannelLineSeries.Points[1].Y),
                        new PointDouble2D(maxX, fitLine[1]),
                        new PointDouble2D(minX, fitLine[0]),
                        };

                        _lowerPolygonSeries.Points = new PointDouble2D[]
                        {
                        new PointDouble2D(minX, fitLine[0]),
                        new PointDouble2D(maxX, fitLine[1]),
                        new PointDouble2D(maxX, _lowerChannelLineSeries.Points[1].Y),
                        new PointDouble2D(minX, _lowerChannelLineSeries.Points[0].Y)
                        };
                    }
                }
               

                // xValues cannot be empty here because at least two samples passed the filter, so
                // Max() has values to work on.
                if (ShowExtensions)
                    UpdateExtensionProperties(xValues.Max());
            }
        }

        /// <summary>
        /// Extends the trend line and both channel lines from their right ends to a far x, using
        /// the trend line's slope for all three, and rebuilds the fills to cover the lines plus
        /// their extensions. It needs the trend line to hold two points, as CalculateChannel sets
        /// them.
        /// </summary>
        internal void UpdateExtensionProperties(double maxX)
        {
            if (_lineSeries.PointCount > 1)
            {
                // This is ten times the first x axis maximum; for a positive maximum it lies
                // beyond the axis end, so the dashed lines run off the right of the chart.
                double maxXValue = _view.XAxes[0].Maximum * 10;
                // The slope comes from the trend line's two ends; the channel lines are parallel
                // to it, so this one slope serves all three extensions.
                double slopeExtension = (_lineSeries.Points[1].Y - _lineSeries.Points[0].Y) / (_lineSeries.Points[1].X - _lineSeries.Points[0].X);

                // The far y lies on the line through the left end with that slope: y = slope·x +
                // y0 − slope·x0. Example: ends (10,100) and (20,120) give slope 2, and with
                // maxXValue 300 the far point is 2·300 + 100 − 20 = 680.
                _extensionLineSeries.Points = new SeriesPoint[]
                {
                    new SeriesPoint(_lineSeries.Points[1].X, _lineSeries.Points[1].Y),
                    new SeriesPoint(maxXValue,  (slopeExtension * maxXValue) + _lineSeries.Points[0].Y - (slopeExtension * _lineSeries.Points[0].X))
                };

                // For the Line type the channel lines are empty, so only the trend extension is
                // drawn and the fills stay as CalculateChannel left them.
                if (ChannelType != LinearRegressionChannelType.Line)
                {
                    _upperChannelExtensionLineSeries.Points = new SeriesPoint[]
                   {
                        new SeriesPoint(_upperChannelLineSeries.Points[1].X, _upperChannelLineSeries.Points[1].Y),
                        new SeriesPoint(maxXValue,  (slopeExtension * maxXValue) + _upperChannelLineSeries.Points[0].Y - (slopeExtension * _upperChannelLineSeries.Points[0].X))
                   };

                    _lowerChannelExtensionLineSeries.Points = new SeriesPoint[]
                    {
                        new SeriesPoint(_lowerChannelLineSeries.Points[1].X, _lowerChannelLineSeries.Points[1].Y),
                        new SeriesPoint(maxXValue,  (slopeExtension * maxXValue) + _lowerChannelLineSeries.Points[0].Y - (slopeExtension * _lowerChannelLineSeries.Points[0].X))
                    };

                    // Each fill runs from the left end of its lines out to maxXValue, so it covers
                    // both the solid and the dashed part of the band.
                    _upperPolygonSeries.Points = new PointDouble2D[]
                    {
                        new PointDouble2D(_upperChannelLineSeries.Points[0].X, _upperChannelLineSeries.Points[0].Y),
                        new PointDouble2D(maxXValue, _upperChannelExtensionLineSeries.Points[1].Y),
                        new PointDouble2D(maxXValue, _extensionLineSeries.Points[1].Y),
                        new PointDouble2D(_lineSeries.Points[0].X, _lineSeries.Points[0].Y),
                    };

                    _lowerPolygonSeries.Points = new PointDouble2D[]
                    {
                        new PointDouble2D(_lineSeries.Points[0].X, _lineSeries.Points[0].Y),
                        new PointDouble2D(maxXValue, _extensionLineSeries.Points[1].Y),
                        new PointDouble2D(maxXValue, _lowerChannelExtensionLineSeries.Points[1].Y),
                        new PointDouble2D(_lowerChannelLineSeries.Points[0].X, _lowerChannelLineSeries.Points[0].Y),
                    };
                }
            }
        }

        /// <summary>
        /// Resets both fills to the translucent colors that plot gives them; this needs plot to
        /// have run, because the polygon series are null before that.
        /// </summary>
        internal void UpdateFillColors()
        {
            _upperPolygonSeries.Fill.Color = Color.FromArgb(40, 50, 50, 150);
            _lowerPolygonSeries.Fill.Color = Color.FromArgb(40, 150, 50, 50);
        }
    }
}
