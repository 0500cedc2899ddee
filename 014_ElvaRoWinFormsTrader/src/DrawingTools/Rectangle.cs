/*
 * Draws a filled rectangle between two control points on a trading chart. When the tool is added
 * to a chart, _addTo takes the axes from the owner and builds two series: a polygon series for the
 * border and fill, and a point-free high-low helper series that both control points are
 * initialized with. Each layout update sets control point visibility from the drawing state and,
 * unless Magnetic is on, rebuilds the polygon's four corners from the control points.
 * UpdateRectangleSeries builds the corners instead from a y-data array. Property setters store
 * their value and, once the series exist, push it into the chart through _beginConstruct.
 */
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Annotations;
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
    /// <summary>Used for showing stock exchange data, and for marking or displaying anything like a special range on the chart, for example.</summary>
    public class Rectangle : DrawingTool
    {
        /// <summary>
        /// Serves both as the initial width and as the designer DefaultValue of LineWidth, so the
        /// two always match.
        /// </summary>
        private const double default_rectangleLineWidth = 3;
        /// <summary>
        /// Null until CreateRectangle runs and again after _dispose; every setter checks it to
        /// decide whether the chart must be updated.
        /// </summary>
        internal PolygonSeries series;
        /// <summary>
        /// Has no data points of its own and only hosts the control points, which are initialized
        /// against it.
        /// </summary>
        internal HighLowSeries helperSeries;
        internal Color _rectangleLineColor = Definitions.DeepYellow;
        internal double _rectangleLineWidth = default_rectangleLineWidth;
        internal Color _fillColor = Definitions.AppearanceSettings.DrawingToolFillColor;
        internal bool _magnetic = false;
        internal bool _limitYToStackSegment = false;

        /// <summary> Constructor. </summary>
        public Rectangle()
        {
            // Configure line color.
            LineColor = Definitions.AppearanceSettings.LineSeriesColor;

            // Configure color of the rectangle part.
            FillColor = Definitions.AppearanceSettings.DrawingToolFillColor;
        }

        #region initialization

        private void CreateRectangle()
        {
            // Polygon series.
            series = new PolygonSeries(_view, _xAxis, _yAxis);
            // Tag points back to this tool, so code that holds only the series can find its
            // drawing tool.
            series.Tag = this;
            // The polygon itself ignores mouse input, so interaction goes through the control
            // points on the helper series.
            series.AllowUserInteraction = false;
            // LineWidth is a double, but the border width is a float, so it is narrowed here and
            // again in the LineWidth setter.
            series.Border.Width = (float)LineWidth;
            series.Border.Color = LineColor;
            series.Border.AntiAliasing = LineAntialias.Normal;
            series.Fill.GradientFill = GradientFill.Solid;
            series.Fill.Color = FillColor;
            series.ShowInLegendBox = false;
            series.IncludeInAutoFit = false;
            // Copies the current setting once; after creation, the LimitYToStackSegment setter
            // keeps the series in sync.
            series.LimitYToStackSegment = LimitYToStackSegment;

            // The series is drawn only after it is added to the view's polygon collection, and
            // _dispose removes it from the same collection.
            _view.PolygonSeries.Add(series);

            // Create a series for horizontal and vertical lines, without data points.
            helperSeries = new HighLowSeries(_view, _xAxis, _yAxis);
            helperSeries.Tag = this;
            helperSeries.ShowInLegendBox = false;
            helperSeries.IncludeInAutoFit = false;


            // Like the polygon, the helper series is added to the view here and removed from it in
            // _dispose.
            _view.HighLowSeries.Add(helperSeries);

            // Create control points.
            var controlPointStart = new ControlPoint();
            controlPointStart.Init(this, helperSeries);
            var controlPointEnd = new ControlPoint();
            controlPointEnd.Init(this, helperSeries);
            // Order matters: index 0 is the start point and index 1 is the end point, the order
            // that UpdateSeriesAndDependentStuff and UpdateRectangleSeries read them in.
            _controlPoints.Add(controlPointStart);
            _controlPoints.Add(controlPointEnd);
            ChartRoutines.UpdateLineAndControlPointStyle(helperSeries, (float)LineWidth, LineColor);
        }

        /// <summary>
        /// Order matters: the axes must be set before CreateRectangle, because both series are
        /// built with _xAxis and _yAxis.
        /// </summary>
        internal override void _addTo(TradingChart owner)
        {
            base._addTo(owner);
            _xAxis = _owner._xAxis;
            // The y axis comes from the owner chart for this tool, so the rectangle is placed on
            // whichever axis GetIndicatorOwner gives.
            _yAxis = _owner.GetIndicatorOwner(this);
            CreateRectangle();
        }

        #endregion initialization

        #region base class implementation

        /// <summary>
        /// Returns the marker list of the helper series, the series the control points were
        /// initialized with, rather than that of the polygon.
        /// </summary>
        internal override List<SeriesEventMarker> GetEventMarkers()
        {
            return helperSeries.SeriesEventMarkers;
        }


        internal override void _dispose()
        {
            // Dispose polygon series.
            if (series != null)
            {
                // Each series is removed from the view before it is disposed, and the field is
                // then set to null, so a repeated call skips this block.
                _view.PolygonSeries.Remove(series);
                series.Dispose();
                series = null;
            }

            // Dispose helper series.
            if (helperSeries != null)
            {
                // The helper's event markers are cleared before the series is removed and
                // disposed.
                helperSeries.SeriesEventMarkers.Clear();
                _view.HighLowSeries.Remove(helperSeries);
                helperSeries.Dispose();
                helperSeries = null;
            }

            base._dispose();
        }

        internal override void _updateLayout()
        {
            // The refresh runs inside _beginConstruct, like every other change this tool makes to
            // the chart.
            _beginConstruct(delegate ()
            {
                UpdateSeriesAndDependentStuff();
            });
        }

        #endregion base class implementation

        #region properties

        /// <summary> Color of border lines for this rectangle tool. </summary>
        /// <seealso cref="Rectangle.LineColor"/>
        [Description("Gets or sets the color of the border lines of the Rectangle.")]
        public Color LineColor
        {
            get { return _rectangleLineColor; }
            // The constructor calls this setter while series is still null, so at that point only
            // the field changes and CreateRectangle later applies it.
            set
            {
                _rectangleLineColor = value;
                if (series != null)
                {
                    _beginConstruct(delegate ()
                    {
                        series.Border.Color = _rectangleLineColor;

                        // The closure uses value from this setter call, while the border line
                        // above reads the field.
                        ChartRoutines.UpdateLineAndControlPointStyle(helperSeries, (float)LineWidth, value);
                    });
                }
            }
        }

        /// <summary> Width of border lines for this rectangle tool. </summary>
        /// <seealso cref="Rectangle.LineWidth"/>
        [Description("Gets or sets the width of the border lines of the Rectangle.")]
        [System.ComponentModel.DefaultValue(default_rectangleLineWidth)]
        public double LineWidth
        {
            get { return _rectangleLineWidth; }
            set
            {
                // Any double is stored; it becomes a float when applied to the border and to the
                // helper series style.
                _rectangleLineWidth = value;
                if (series != null)
                {
                    _beginConstruct(delegate ()
                    {
                        series.Border.Width = (float)_rectangleLineWidth;
                        ChartRoutines.UpdateLineAndControlPointStyle(helperSeries, (float)_rectangleLineWidth, LineColor);
                    });
                }
            }
        }

        /// <summary> Rectangle area fill color. </summary>
        /// <seealso cref="Rectangle.FillColor"/>
        [Description("Gets or sets the color of the Rectangle area.")]
        public Color FillColor
        {
            get { return _fillColor; }
            set
            {
                _fillColor = value;
                if (series != null)
                {
                    _beginConstruct(delegate ()
                    {
                        series.Fill.Color = _fillColor;
                    });
                }
            }
        }


        /// <summary> Whether drawing tool points are magnetic (attached to the nearest OHLC-data value in vertical direction). </summary>
        /// <seealso cref="Rectangle.Magnetic"/>
        [Description("Rectangle points are attached to the nearest OHLC-data value in vertical direction.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool Magnetic
        {
            get { return _magnetic; }
            set
            {
                // Nothing but the flag changes here; the new mode takes effect through the layout
                // refresh below.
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
        [Description("Rectangle is clipped outside the main segment, and not shown on segment indicators.")]
        [System.ComponentModel.DefaultValue(false)]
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
            // Assumes CreateRectangle has already added the two control points; before that,
            // indexing _controlPoints would throw.
            var point0 = _controlPoints[0];
            var point1 = _controlPoints[1];

            // Show and hide control points as necessary.
            switch (_state)
            {
                // In Start, nothing has been placed yet, so both handles are hidden; in Resizing,
                // only the first (anchor) point is shown while the second follows the drag.
                case DrawingToolState.Start:
                    // Both control points should be hidden.
                    point0.Visible = false;
                    point1.Visible = false;
                    break;
                case DrawingToolState.Resizing:
                    // First point visible, second hidden.
                    point0.Visible = true;
                    point1.Visible = false;
                    break;
                default:
                    // All points visible.
                    point0.Visible = true;
                    point1.Visible = true;
                    break;
            }

            // Do not execute updates, if both points are same.
            if (point0.X != point1.X || point0.Y != point1.Y)
            {
                if (!Magnetic)
                {
                    // The corners go around the perimeter, (x0,y0) to (x1,y0) to (x1,y1) to
                    // (x0,y1), so the shape is a rectangle whichever way the user dragged; with
                    // Magnetic on, the polygon is not rewritten here.
                    series.Points = new PointDouble2D[]
                    {
                    new PointDouble2D(point0.X, point0.Y),
                    new PointDouble2D(point1.X, point0.Y),
                    new PointDouble2D(point1.X, point1.Y),
                    new PointDouble2D(point0.X, point1.Y),
                    };
                }

                // Requested whenever the points differ, in magnetic and non-magnetic mode alike.
                Update(DrawingToolsUpdateFlags.Calculations);
            }
        }

        /// <summary>
        /// Builds the same four-corner polygon, but takes each edge's height from ydata at the
        /// control point's X. For example, with 5 values, X = 2.6 rounds to index 3, while X = 4.4
        /// is above 4 and keeps the control point's own Y.
        /// </summary>
        internal void UpdateRectangleSeries(double[] ydata)
        {
            var point0 = _controlPoints[0];
            var point1 = _controlPoints[1];

            double yStart = point0.Y;
            double yEnd = point1.Y;
            // A null array leaves both heights at the control point values; an empty array does
            // too, because no X can be at least 0 and at most -1.
            if (ydata != null)
            {
                if (point0.X >= 0.0 && point0.X <= (double)(ydata.Length - 1))
                {
                    // Math.Round uses banker's rounding, so X = 2.5 picks index 2 and X = 3.5
                    // picks index 4.
                    yStart = ydata[(int)Math.Round(point0.X)];
                }

                if (point1.X >= 0.0 && point1.X <= (double)(ydata.Length - 1))
                {
                    yEnd = ydata[(int)Math.Round(point1.X)];
                }
            }

            // Corners use the same perimeter order as in UpdateSeriesAndDependentStuff, with
            // yStart and yEnd taking the place of the control point heights.
            series.Points = new PointDouble2D[]
            {
            new PointDouble2D(point0.X, yStart),
            new PointDouble2D(point1.X, yStart),
            new PointDouble2D(point1.X, yEnd),
            new PointDouble2D(point0.X, yEnd),
            };
        }

        #endregion private methods
    }
}
