/*
 * Draws a parallel-channel drawing tool on a trading chart: two parallel lines, a dashed-free
 * center line halfway between them, and an optional filled polygon covering the band. `_addTo`
 * binds the tool to the owner's axes and builds the series and four control points; after that,
 * property setters and handle drags queue `UpdateVisualsPriv` through `_beginConstruct`.
 * `UpdateVisualsPriv` compares the handles with the stored old positions to find the one that
 * moved and derives the channel height. `Recalculate` then rebuilds all series points and snaps
 * the handles back onto the endpoints. In magnetic mode the geometry is rebuilt instead by
 * `UpdateMagneticMode` from a close-price array.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.DrawingTools
{
    /// <summary>
    /// Control points are kept in a fixed order: index 0 and 1 are the left and right ends of
    /// line1, and index 2 and 3 the left and right ends of line2.
    /// </summary>
    public class ParallelChannel : DrawingTool
    {
        #region Definitions

        /// <summary>
        /// Filled band between line1 and line2; its visibility depends on `FillEnabled` and on the
        /// channel height being nonzero.
        /// </summary>
        internal PolygonSeries polygon;
        internal FreeformPointLineSeries line1;
        /// <summary>
        /// Carries the tool's event markers and is drawn at half of `LineWidth`.
        /// </summary>
        internal FreeformPointLineSeries center_line;
        internal FreeformPointLineSeries line2;

        /// <summary>
        /// Last seen Y of each control point, compared in `UpdateVisualsPriv` to tell which handle
        /// was dragged.
        /// </summary>
        internal double oldY1;
        internal double oldY2;
        internal double oldY3;
        internal double oldY4;
        /// <summary>
        /// Left and right channel X, taken from whichever handle on that side moved; also used as
        /// price indexes in `UpdateMagneticMode`.
        /// </summary>
        internal double oldX1;
        internal double oldX2;
        private const double lineWidth_DefaultValue = 2;
        internal bool _extendLines;
        internal bool _magnetic;
        internal bool _limitYToStackSegment;
        /// <summary>
        /// This initializer is replaced by the constructor, which assigns the appearance setting
        /// through the `LineColor` property.
        /// </summary>
        internal Color _lineColor = Definitions.DeepYellow;
        internal double _lineWidth = lineWidth_DefaultValue;
        internal Color _fillColor = Definitions.AppearanceSettings.DrawingToolFillColor;
        internal bool _fillEnabled = true;

        #endregion

        public ParallelChannel()
        {
            // The series do not exist yet here, so the setters only store the fields;
            // `CreateVisuals` reads them later.
            LineColor = Definitions.AppearanceSettings.LineSeriesColor;
            FillColor = Definitions.AppearanceSettings.DrawingToolFillColor;
        }

        #region Methods

        private void CreateVisuals()
        {
            // Needs `_view`, `_xAxis` and `_yAxis` to be assigned already, which `_addTo` does
            // before calling this method.
            line1 = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            line1.Tag = this;
            line1.AllowUserInteraction = false;
            line1.ShowInLegendBox = false;
            line1.IncludeInAutoFit = false;
            // All series start hidden; `UpdateVisualsPriv` shows the lines once the tool leaves
            // the Start state, and `Recalculate` decides the polygon.
            line1.Visible = false;
            _view.FreeformPointLineSeries.Add(line1);

            center_line = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            center_line.Tag = this;
            center_line.LineStyle.Pattern = LinePattern.Solid;
            center_line.AllowUserInteraction = false;
            center_line.ShowInLegendBox = false;
            center_line.IncludeInAutoFit = false;
            center_line.Visible = false;
            _view.FreeformPointLineSeries.Add(center_line);

            line2 = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            line2.Tag = this;
            line2.AllowUserInteraction = false;
            line2.ShowInLegendBox = false;
            line2.IncludeInAutoFit = false;
            line2.Visible = false;
            _view.FreeformPointLineSeries.Add(line2);

            // Copies the value stored before the tool was added, since the setter skipped the
            // series while they were null.
            line1.LimitYToStackSegment = center_line.LimitYToStackSegment = line2.LimitYToStackSegment = LimitYToStackSegment;

            // PolygonSeries is drawn above LineSeries, so, to have lines above the filling (polygon), polygon is created here
            polygon = new PolygonSeries(_view, _xAxis, _yAxis);
            polygon.Tag = this;
            polygon.AllowUserInteraction = false;
            polygon.BorderVisible = false;
            polygon.Fill.GradientFill = GradientFill.Solid;
            polygon.Fill.Color = FillColor;
            polygon.ShowInLegendBox = false;
            polygon.IncludeInAutoFit = false;
            polygon.Visible = false;
            polygon.LimitYToStackSegment = LimitYToStackSegment;
            _view.PolygonSeries.Add(polygon);

            // create control points which are used to move the entire Parallel Channel
            var controlPoint1 = new ControlPoint();
            // All four handles are attached to center_line, so dragging any of them acts on the
            // whole tool rather than on one line series.
            controlPoint1.Init(this, center_line);
            var controlPoint2 = new ControlPoint();
            controlPoint2.Init(this, center_line);
            var controlPoint3 = new ControlPoint();
            controlPoint3.Init(this, center_line);
            var controlPoint4 = new ControlPoint();
            controlPoint4.Init(this, center_line);

            // control points
            _controlPoints.Add(controlPoint1);
            _controlPoints.Add(controlPoint2);
            _controlPoints.Add(controlPoint3);
            _controlPoints.Add(controlPoint4);

            ChartRoutines.UpdateLineAndControlPointStyle(line1, (float)LineWidth, LineColor);
            // The center line uses half the outer width, for example width 2 gives 1.
            ChartRoutines.UpdateLineAndControlPointStyle(center_line, (float)LineWidth / 2, LineColor);
            ChartRoutines.UpdateLineAndControlPointStyle(line2, (float)LineWidth, LineColor);
        }

        internal override void _addTo(TradingChart tradingChart)
        {
            // Base setup must run first so `_owner` is available for axis lookup, and the axes
            // must be set before `CreateVisuals` builds series on them.
            base._addTo(tradingChart);
            _xAxis = _owner._xAxis;
            // The Y axis comes from the owner for this tool, so the channel lives in the segment
            // the owner assigns to it.
            _yAxis = _owner.GetIndicatorOwner(this);
            CreateVisuals();
        }

        internal override List<SeriesEventMarker> GetEventMarkers()
        {
            // Markers live on center_line, so `_dispose` clears them there before the series is
            // removed.
            return center_line.SeriesEventMarkers;
        }

        internal override void _dispose()
        {
            // Each series is removed from the view, disposed and set to null; the null checks make
            // a second call do nothing, and the nulls also make later property setters skip visual
            // updates.
            if (polygon != null)
            {
                _view.PolygonSeries.Remove(polygon);
                polygon.Dispose();
                polygon = null;
            }

            if (line1 != null)
            {
                _view.FreeformPointLineSeries.Remove(line1);
                line1.Dispose();
                line1 = null;
            }

            if (center_line != null)
            {
                center_line.SeriesEventMarkers.Clear();
                _view.FreeformPointLineSeries.Remove(center_line);
                center_line.Dispose();
                center_line = null;
            }

            if (line2 != null)
            {
                _view.FreeformPointLineSeries.Remove(line2);
                line2.Dispose();
                line2 = null;
            }

            // Runs after the series are removed so the base cleanup sees the tool without its
            // visuals.
            base._dispose();
        }

        internal override void _updateLayout()
        {
            // Defers the rebuild through `_beginConstruct` instead of recomputing at once.
            _beginConstruct(UpdateVisualsPriv);
        }

        /// <summary>
        /// Recalculates parellel lines and polygon points based on current control point values.
        /// </summary>
        private void Recalculate(double x1, double x2, double y1, double y2, double deltaY)
        {
            // Line through the two upper endpoints, y = a·x + b; for (10,100) and (20,110), a = 1
            // and b = 90.
            var a = (y2 - y1) / (x2 - x1);
            var b = y1 - a * x1;

            // Every point of line2 is the matching line1 point moved down by `deltaY`, and the
            // center line is moved by `deltaY`/2; a negative `deltaY` puts line2 above line1.
            if (ExtendLines)
            {
                // Extended lines run from the left endpoint to 100 units past the X axis maximum,
                // so their ends stay off-screen at the right edge.
                double xMaxPlusOffset = _xAxis.Maximum + 100;
                // Whichever endpoint has the smaller X is used as the start, so the extension
                // always goes rightward regardless of drag direction.
                if (x1 < x2)
                {
                    polygon.Points = new PointDouble2D[]
                    {
                            new PointDouble2D(x1, y1),
                            new PointDouble2D(xMaxPlusOffset, a * xMaxPlusOffset + b),
                            new PointDouble2D(xMaxPlusOffset, a * xMaxPlusOffset + b - deltaY),
                            new PointDouble2D(x1, y1 - deltaY)
                    };

                    line1.Points = new SeriesPoint[]
                    {
                            new SeriesPoint(x1, y1),
                            new SeriesPoint(xMaxPlusOffset, a * xMaxPlusOffset + b)
                    };

                    center_line.Points = new SeriesPoint[]
                    {
                            new SeriesPoint(x1, y1 - deltaY/2),
                            new SeriesPoint(xMaxPlusOffset, a * xMaxPlusOffset + b - deltaY/2)
                    };

                    line2.Points = new SeriesPoint[]
                    {
                            new SeriesPoint(x1, y1 - deltaY),
                            new SeriesPoint(xMaxPlusOffset, a * xMaxPlusOffset + b - deltaY)
                    };
                }
                else
                {
                    polygon.Points = new PointDouble2D[]
                    {
                            new PointDouble2D(x2, y2),
                            new PointDouble2D(xMaxPlusOffset, a * xMaxPlusOffset + b),
                            new PointDouble2D(xMaxPlusOffset, a * xMaxPlusOffset + b - deltaY),
                            new PointDouble2D(x2, y2 - deltaY)
                    };

                    line1.Points = new SeriesPoint[]
                    {
                            new SeriesPoint(x2, y2),
                            new SeriesPoint(xMaxPlusOffset, a * xMaxPlusOffset + b)
                    };

                    center_line.Points = new SeriesPoint[]
                    {
                            new SeriesPoint(x2, y2 - deltaY/2),
                            new SeriesPoint(xMaxPlusOffset, a * xMaxPlusOffset + b - deltaY/2)
                    };

                    line2.Points = new SeriesPoint[]
                    {
                            new SeriesPoint(x2, y2 - deltaY),
                            new SeriesPoint(xMaxPlusOffset, a * xMaxPlusOffset + b - deltaY)
                    };
                }
            }
            else  // lines not extended to the edges of the chart
            {
                // With (10,100), (20,110) and `deltaY` 5, line1 runs (10,100)–(20,110), the center
                // (10,97.5)–(20,107.5) and line2 (10,95)–(20,105).
                polygon.Points = new PointDouble2D[]
                {
                        new PointDouble2D(x1, y1),
                        new PointDouble2D(x2, y2),
                        new PointDouble2D(x2, y2 - deltaY),
                        new PointDouble2D(x1, y1 - deltaY)
                };

                line1.Points = new SeriesPoint[]
                {
                        new SeriesPoint(x1, y1),
                        new SeriesPoint(x2, y2)
                };

                center_line.Points = new SeriesPoint[]
                {
                        new SeriesPoint(x1, y1 - deltaY/2),
                        new SeriesPoint(x2, y2 - deltaY/2)
                };

                line2.Points = new SeriesPoint[]
                {
                        new SeriesPoint(x1, y1 - deltaY),
                        new SeriesPoint(x2, y2 - deltaY)
                };
            }

            // A zero-height channel has no area to fill, so the polygon is hidden even when
            // `FillEnabled` is true.
            polygon.Visible = FillEnabled && !(deltaY == 0);

            //Control points must match the endpoints
            _controlPoints[0].X = x1;
            _controlPoints[0].Y = y1;
            _controlPoints[1].X = x2;
            _controlPoints[1].Y = y2;
            // The lower handles sit on line2 at the same X as the upper handles, even when the
            // lines are extended past them.
            _controlPoints[2].X = x1;
            _controlPoints[2].Y = y1 - deltaY;
            _controlPoints[3].X = x2;
            _controlPoints[3].Y = y2 - deltaY;
        }

        /// <summary>
        /// Snaps both upper endpoints to close prices at the stored channel X positions, then
        /// rebuilds the channel while keeping the lower-right handle's Y. If the array is null or
        /// an X lies outside it, that endpoint keeps its current handle Y.
        /// </summary>
        internal void UpdateMagneticMode(double[] chartClosePrices)
        {
            var controlPoint1 = _controlPoints[0];
            var controlPoint2 = _controlPoints[1];

            var y1 = controlPoint1.Y;
            var y2 = controlPoint2.Y;

            if (chartClosePrices != null)
            {
                // The range is checked on the unrounded X, then `Math.Round` picks the bar; for
                // example 3.6 reads index 4, and 2.5 reads index 2 because .NET rounds halves to
                // even by default.
                if (oldX1 >= 0 && oldX1 <= chartClosePrices.Length - 1)
                {
                    y1 = chartClosePrices[(int)Math.Round(oldX1)];
                }
                if (oldX2 >= 0 && oldX2 <= chartClosePrices.Length - 1)
                {
                    y2 = chartClosePrices[(int)Math.Round(oldX2)];
                }
            }

            // The height is taken from the snapped right end down to the lower-right handle. For
            // example, y2 snapping to 110 with that handle at 104 gives a height of 6.
            Recalculate(oldX1, oldX2, y1, y2, y2 - _controlPoints[3].Y);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the color of the Parallel Channel lines.
        /// </summary>
        [Description("Gets or sets the color of the Parallel Channel lines.")]
        public Color LineColor
        {
            get { return _lineColor; }
            set
            {
                _lineColor = value;
                // The four series exist only between `_addTo` and `_dispose`; outside that window
                // only the field changes and `CreateVisuals` applies it later.
                if (polygon != null && line1 != null && center_line != null && line2 != null)
                {
                    _beginConstruct(delegate
                    {
                        // The width is read when the queued delegate runs, so it reflects any
                        // width change made in the meantime.
                        ChartRoutines.UpdateLineAndControlPointStyle(line1, (float)LineWidth, value);
                        ChartRoutines.UpdateLineAndControlPointStyle(center_line, (float)LineWidth / 2, value);
                        ChartRoutines.UpdateLineAndControlPointStyle(line2, (float)LineWidth, value);
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of the Parallel Channel lines.
        /// </summary>
        [Description("Gets or sets the width of the Parallel Channel lines.")]
        [DefaultValue(lineWidth_DefaultValue)]
        public double LineWidth
        {
            get { return _lineWidth; }
            set
            {
                _lineWidth = value;
                if (polygon != null && line1 != null && center_line != null && line2 != null)
                {
                    _beginConstruct(delegate
                    {
                        // The center line again gets half the new width.
                        ChartRoutines.UpdateLineAndControlPointStyle(line1, value, LineColor);
                        ChartRoutines.UpdateLineAndControlPointStyle(center_line,
                            value / 2, LineColor);
                        ChartRoutines.UpdateLineAndControlPointStyle(line2, value, LineColor);
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the Parallel Channel's colored area.
        /// </summary>
        [Description("Gets or sets the color of the Parallel Channel's colored area.")]
        public Color FillColor
        {
            get { return _fillColor; }
            set
            {
                _fillColor = value;
                if (polygon != null && line1 != null && center_line != null && line2 != null)
                {
                    // Only the polygon color changes; no geometry is rebuilt.
                    _beginConstruct(delegate { polygon.Fill.Color = value; });
                }
            }
        }

        /// <summary>
        /// Determines whether the channel area is colored or not. Use <see cref="FillColor"/> to set the color for the area.
        /// </summary>
        [Description("Determines whether the channel area is colored or not. Use FillColor to set the color for the area.")]
        [DefaultValue(true)]
        public bool FillEnabled
        {
            get { return _fillEnabled; }
            set
            {
                _fillEnabled = value;
                if (polygon != null && line1 != null && center_line != null && line2 != null)
                {
                    // Sets visibility directly without the zero-height check that `Recalculate`
                    // applies.
                    _beginConstruct(delegate { polygon.Visible = value; });
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the channel lines extend to the edge of the chart.
        /// </summary>
        [Description("Gets or sets whether the channel lines extend to the edge of the chart.")]
        [DefaultValue(false)]
        public bool ExtendLines
        {
            get { return _extendLines; }
            set
            {
                _extendLines = value;
                if (polygon != null && line1 != null && center_line != null && line2 != null)
                {
                    // Extension changes the geometry, so a full layout pass is queued rather than
                    // a style update.
                    _updateLayout();
                }
            }
        }

        /// <summary>
        /// Parallel Channel upper line control points are attached to the nearest OHLC-data value in vertical direction.
        /// </summary>
        [Description("Parallel Channel upper line control points are attached to the nearest OHLC-data value in vertical direction.")]
        [DefaultValue(false)]
        public bool Magnetic
        {
            get { return _magnetic; }
            set
            {
                _magnetic = value;
                if (polygon != null && line1 != null && center_line != null && line2 != null)
                {
                    // In magnetic mode this pass refreshes only handle visibility and
                    // calculations; the geometry comes from `UpdateMagneticMode`.
                    _updateLayout();
                }
            }
        }

        /// <summary>
        /// Parallel Channel is clipped outside the main segment, and not shown on segment indicators.
        /// </summary>
        [Description("Parallel Channel is clipped outside the main segment, and not shown on segment indicators.")]
        [DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get { return _limitYToStackSegment; }
            set
            {
                _limitYToStackSegment = value;
                if (polygon != null && line1 != null && center_line != null && line2 != null)
                {
                    _beginConstruct(delegate
                    {
                        // Polygon and all three lines get the same clipping so the fill never
                        // extends outside the lines.
                        polygon.LimitYToStackSegment = value;
                        line1.LimitYToStackSegment = center_line.LimitYToStackSegment = line2.LimitYToStackSegment = value;
                    });
                }
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Called when the properties of the parallel channel have changed or a control point has been moved.
        /// </summary>
        void UpdateVisualsPriv()
        {
            ControlPoint controlPoint1 = _controlPoints[0];
            ControlPoint controlPoint2 = _controlPoints[1];
            ControlPoint controlPoint3 = _controlPoints[2];
            ControlPoint controlPoint4 = _controlPoints[3];

            // While the tool is first being placed, all handles are hidden. Lines are not shown in
            // this branch, so they keep their current visibility.
            if (_state == DrawingToolState.Start)
            {
                controlPoint1.Visible = false;
                controlPoint2.Visible = false;
                controlPoint3.Visible = false;
                controlPoint4.Visible = false;
            }
            else if (_state == DrawingToolState.Resizing)
            {
                controlPoint1.Visible = true;
                controlPoint2.Visible = true;
                controlPoint3.Visible = false;
                controlPoint4.Visible = false;
                line1.Visible = true;
                center_line.Visible = true;
                line2.Visible = true;
            }
            else
            {
                controlPoint1.Visible = true;
                controlPoint2.Visible = true;
                controlPoint3.Visible = true;
                controlPoint4.Visible = true;
                line1.Visible = true;
                center_line.Visible = true;
                line2.Visible = true;
            }

            // Nothing is recomputed while the two upper handles coincide, for example before the
            // first drag has moved the second point.
            if (controlPoint1.X != controlPoint2.X || controlPoint1.Y != controlPoint2.Y)
            {
                // A side's X follows the upper handle if it changed, otherwise the lower one.
                // After `Recalculate`, both handles on a side share one X, so whichever differs
                // from the stored X is the one dragged.
                oldX1 = controlPoint1.X != oldX1 ? controlPoint1.X : controlPoint3.X;
                oldX2 = controlPoint2.X != oldX2 ? controlPoint2.X : controlPoint4.X;

                // Default height when no stored Y differs, taken from the right-hand pair.
                double deltaY = controlPoint2.Y - controlPoint4.Y;

                // Only the first changed handle, in the order 0, 1, 2, 3, is handled and its
                // stored Y updated per pass. Moving an upper handle takes the height from the
                // opposite, unmoved pair, so the width is kept. For example, with handles at Y
                // 100, 110, 95, 105, dragging handle 0 to 102 keeps the height at 110 − 105 = 5,
                // and handle 2 follows to 97.
                if (controlPoint1.Y != oldY1) // first control point (left upper) moved
                {
                    oldY1 = controlPoint1.Y;
                    deltaY = controlPoint2.Y - controlPoint4.Y;
                }
                else if (controlPoint2.Y != oldY2) // second control point (right upper) moved
                {
                    oldY2 = controlPoint2.Y;
                    deltaY = controlPoint1.Y - controlPoint3.Y;
                }
                else if (controlPoint3.Y != oldY3) // third control point (left lower) moved
                {
                    // Moving a lower handle takes the height from its own side's pair, so the
                    // whole of line2 shifts parallel to pass through the dragged handle.
                    oldY3 = controlPoint3.Y;
                    deltaY = controlPoint1.Y - controlPoint3.Y;
                }
                else if (controlPoint4.Y != oldY4) // fourth control point (right lower) moved
                {
                    oldY4 = controlPoint4.Y;
                    deltaY = controlPoint2.Y - controlPoint4.Y;
                }

                // With Magnetic on, geometry is not rebuilt here; the upper handles are expected
                // to be snapped to price data and recalculated through
                // UpdateMagneticMode.
                if (!Magnetic)
                {
                    Recalculate(oldX1, oldX2, controlPoint1.Y, controlPoint2.Y, deltaY);
                }
                // Runs whether or not the geometry was rebuilt, so dependent calculations refresh
                // after every handle change with distinct upper points.
                Update(DrawingToolsUpdateFlags.Calculations);
            }
        }

        #endregion
    }
}
