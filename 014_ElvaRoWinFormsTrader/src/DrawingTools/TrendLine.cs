/*
 * Defines a two-point trend line drawing tool that draws its main segment and two extension
 * segments as free-form line series on a chart view. Nothing is drawn until _addTo assigns the
 * axes and CreateSeries builds the three series and the two control points. Property setters
 * always store the new value in a field. They change the series only once all three series exist,
 * and they queue that change through _beginConstruct. UpdateFinal copies the control point
 * positions into the main series. UpdatePoints does the same but snaps Y to a supplied value
 * array, and UpdateExtenders projects the segment out to a given X range.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.DrawingTools
{
    public class TrendLine : DrawingTool
    {
        /// <summary>
        /// Serves both as the field initializer for _lineWidth and as the DefaultValue attribute of
        /// LineWidth, so the two stay in step.
        /// </summary>
        private const double DEFAULT_LINE_WIDTH = 2;

        internal bool _showExtensions;
        internal bool _magnetic;
        internal bool _limitYToStackSegment;

        internal Color _lineColor = Definitions.DeepYellow;
        internal double _lineWidth = DEFAULT_LINE_WIDTH;

        /// <summary>
        /// Holds the user-visible segment; its two points define the slope that both extenders
        /// reuse.
        /// </summary>
        private FreeformPointLineSeries series2d;
        private FreeformPointLineSeries leftextender;
        private FreeformPointLineSeries rightextender;

        public TrendLine()
            : base()
        {
            // Runs before _addTo, so the series are still null and only _lineColor changes;
            // CreateSeries applies the stored colour later.
            LineColor = Definitions.AppearanceSettings.LineSeriesColor;
        }

        #region Internal methods

        /// <summary>
        /// Builds the series in a fixed order and only after _addTo has assigned _view, _xAxis and
        /// _yAxis. It reads the current property fields, so values set before the tool was added
        /// are applied here.
        /// </summary>
        private void CreateSeries()
        {
            // The extenders take no user interaction and are left out of the legend and auto-fit,
            // so only series2d reacts to the mouse.
            leftextender = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            leftextender.Tag = this;
            leftextender.AllowUserInteraction = false;
            leftextender.ShowInLegendBox = false;
            leftextender.IncludeInAutoFit = false;
            leftextender.LineStyle.Pattern = (LinePattern)(2 * 0x7fff + 1);
            // Extender visibility follows ShowExtensions from the moment they are created.
            leftextender.Visible = ShowExtensions;
            _view.FreeformPointLineSeries.Add(leftextender);

            rightextender = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            rightextender.Tag = this;
            rightextender.AllowUserInteraction = false;
            rightextender.ShowInLegendBox = false;
            rightextender.IncludeInAutoFit = false;
            rightextender.LineStyle.Pattern = (LinePattern)(2 * 0x7fff + 1);
            rightextender.Visible = ShowExtensions;
            _view.FreeformPointLineSeries.Add(rightextender);

            series2d = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            series2d.Tag = this;
            series2d.AllowUserInteraction = true;
            series2d.Highlight = Highlight.Simple;
            series2d.ShowInLegendBox = false;
            series2d.IncludeInAutoFit = false;
            _view.FreeformPointLineSeries.Add(series2d);

            // Both control points are bound to series2d. Their order in _controlPoints matters:
            // index 0 is the start and index 1 is the end in every update method.
            var p1 = new ControlPoint();
            p1.Init(this, series2d);
            var p2 = new ControlPoint();
            p2.Init(this, series2d);

            _controlPoints.Add(p1);
            _controlPoints.Add(p2);

            ChartRoutines.UpdateLineAndControlPointStyle(series2d, (float)LineWidth, LineColor);
            ChartRoutines.UpdateLineAndControlPointStyle(leftextender, (float)LineWidth, LineColor);
            ChartRoutines.UpdateLineAndControlPointStyle(rightextender, (float)LineWidth, LineColor);

            // The clipping flag is applied to all three series together so that the extenders
            // never clip differently from the main segment.
            series2d.LimitYToStackSegment = leftextender.LimitYToStackSegment =
                 rightextender.LimitYToStackSegment = LimitYToStackSegment;
        }


        #endregion

        #region Public properties

        [Description("Gets or sets the color of the Trend Line.")]
        public Color LineColor
        {
            get { return _lineColor; }

            set
            {
                _lineColor = value;
                // Before _addTo, or after _dispose has nulled the series, only the field is kept;
                // the series are styled when they are next created.
                if (series2d != null && leftextender != null && rightextender != null)
                    _beginConstruct(() =>
                    {
                        ChartRoutines.UpdateLineAndControlPointStyle(series2d, LineWidth, value);
                        ChartRoutines.UpdateLineAndControlPointStyle(leftextender, LineWidth, value);
                        ChartRoutines.UpdateLineAndControlPointStyle(rightextender, LineWidth, value);
                    });
            }
        }


        [Description("Gets or sets the width of the Trend Line.")]
        [DefaultValue(DEFAULT_LINE_WIDTH)]
        public double LineWidth
        {
            get { return _lineWidth; }

            set
            {
                _lineWidth = value;
                if (series2d != null && leftextender != null && rightextender != null)
                    _beginConstruct(() =>
                    {
                        ChartRoutines.UpdateLineAndControlPointStyle(series2d, value, LineColor);
                        ChartRoutines.UpdateLineAndControlPointStyle(leftextender, value, LineColor);
                        ChartRoutines.UpdateLineAndControlPointStyle(rightextender, value, LineColor);
                    });
            }
        }


        [Description("Show dashed extension lines for the Trend Line.")]
        [DefaultValue(false)]
        public bool ShowExtensions
        {
            get { return _showExtensions; }

            set
            {
                _showExtensions = value;
                if (series2d != null && leftextender != null && rightextender != null)
                    _beginConstruct(() =>
                    {
                        leftextender.Visible = value;
                        rightextender.Visible = value;
                        // Re-running the layout after toggling visibility keeps the extenders
                        // consistent with the current points.
                        _updateLayout();
                    });
            }
        }


        [Description("Trend Line is attached to the nearest OHLC-data value in vertical direction.")]
        [DefaultValue(false)]
        public bool Magnetic
        {
            get { return _magnetic; }

            set
            {
                _magnetic = value;
                if (series2d != null && leftextender != null && rightextender != null)
                    _beginConstruct(UpdateMagnetism);
            }
        }
        [Description("Trend Line is clipped outside the main segment, and not shown on segment indicators.")]
        [DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get { return _limitYToStackSegment; }
            set
            {
                _limitYToStackSegment = value;
                if (series2d != null && leftextender != null && rightextender != null)

                    _beginConstruct(() =>
                    {
                        series2d.LimitYToStackSegment = value;
                        leftextender.LimitYToStackSegment = value;
                        rightextender.LimitYToStackSegment = value;
                    });
            }
        }

        #endregion

        #region Internal properties

        /// <summary>
        /// _addTo must run before any other internal method, because those methods read the series
        /// and control points that are created at the end of it.
        /// </summary>
        internal override void _addTo(TradingChart owner)
        {
            base._addTo(owner);
            _xAxis = _owner._xAxis;
            _yAxis = _owner.GetIndicatorOwner(this);
            CreateSeries();
        }

        internal override List<SeriesEventMarker> GetEventMarkers()
        {
            // Valid only after _addTo; before that series2d is null.
            return series2d.SeriesEventMarkers;
        }

        internal override void _dispose()
        {
            // Each series is cleared of markers, removed from the view, disposed and set to null.
            // The null checks let a second call do nothing, and the nulls make later property
            // setters skip their series updates.
            if (series2d != null)
            {
                series2d.SeriesEventMarkers.Clear();
                _view.FreeformPointLineSeries.Remove(series2d);
                series2d.Dispose();
                series2d = null;
            }

            if (leftextender != null)
            {
                leftextender.SeriesEventMarkers.Clear();
                _view.FreeformPointLineSeries.Remove(leftextender);
                leftextender.Dispose();
                leftextender = null;
            }

            if (rightextender != null)
            {
                rightextender.SeriesEventMarkers.Clear();
                _view.FreeformPointLineSeries.Remove(rightextender);
                rightextender.Dispose();
                rightextender = null;
            }
            base._dispose();
        }

        internal override void _updateLayout()
        {
            _beginConstruct(UpdateFinal);
        }

        /// <summary>
        /// Snaps each control point's Y to values at its rounded X. A point keeps its own Y when
        /// values is null or its X lies outside 0..Length-1. Example with 5 values: X = 2.6 rounds
        /// to index 3, so Y = values[3]; X = 4.2 is above 4, so it keeps p.Y. Math.Round uses
        /// banker's rounding, so X = 2.5 maps to index 2.
        /// </summary>
        internal void UpdatePoints(double[] values)
        {
            ControlPoint p1 = _controlPoints[0];
            ControlPoint p2 = _controlPoints[1];
            double p1y = p1.Y, p2y = p2.Y;
            if (values != null)
            {
                if ((p1.X >= 0) && (p1.X <= values.Length - 1))
                    p1y = values[(int)Math.Round(p1.X)];
                if ((p2.X >= 0) && (p2.X <= values.Length - 1))
                    p2y = values[(int)Math.Round(p2.X)];
            }
            series2d.Points = new SeriesPoint[] { new SeriesPoint(p1.X, p1y), new SeriesPoint(p2.X, p2y) };
        }

        internal void UpdateExtenders(double xStart, double xEnd)
        {
            // Both extenders need the two points of series2d, so they are left unchanged until the
            // main series holds at least two.
            if (series2d.PointCount > 1)
            {
                // The left extender runs from xStart to the first point. Its start Y is y1 minus
                // the slope times (x1 - xStart). For points (0,10) and (10,20) with xStart = -5,
                // the slope is 1 and Y = 20 - 15 = 5.
                leftextender.Points = new SeriesPoint[] {
                new SeriesPoint(xStart, -1 * ((series2d.Points[1].Y - series2d.Points[0].Y) * (series2d.Points[1].X - xStart) / (series2d.Points[1].X - series2d.Points[0].X) - series2d.Points[1].Y)),
                new SeriesPoint(series2d.Points[0].X, series2d.Points[0].Y)
            };
                // The right extender runs from the second point to xEnd with Y = slope * (xEnd -
                // x0) + y0. For the same points with xEnd = 20 this gives Y = 30.
                rightextender.Points = new SeriesPoint[] {
                new SeriesPoint(series2d.Points[1].X, series2d.Points[1].Y),
                new SeriesPoint(xEnd, (series2d.Points[1].Y - series2d.Points[0].Y) * (xEnd - series2d.Points[0].X) / (series2d.Points[1].X - series2d.Points[0].X) + series2d.Points[0].Y)
            };
            }
        }

        #endregion


        #region Control point delegates

        /// <summary>
        /// Sets control point visibility by state. Start hides everything, Resizing shows only the
        /// first point, and any other state shows both. Extender visibility is left to
        /// ShowExtensions.
        /// </summary>
        private void UpdateFinal()
        {
            ControlPoint p1 = _controlPoints[0];
            ControlPoint p2 = _controlPoints[1];

            if (_state == DrawingToolState.Start)
            {
                p1.Visible = false;
                p2.Visible = false;
                series2d.Visible = false;
            }
            else if (_state == DrawingToolState.Resizing)
            {
                p1.Visible = true;
                p2.Visible = false;
                series2d.Visible = true;
            }
            else
            {
                p1.Visible = true;
                p2.Visible = true;
                series2d.Visible = true;
            }

            // Nothing is written or recalculated while both control points coincide, for example
            // right after the first click.
            if (p1.X != p2.X || p1.Y != p2.Y)
            {
                // In magnetic mode the series points are left untouched here, because UpdatePoints
                // is the method in this class that writes snapped values.
                if (!Magnetic)
                    series2d.Points = new SeriesPoint[] { new SeriesPoint(p1.X, p1.Y), new SeriesPoint(p2.X, p2.Y) };
                Update(DrawingToolsUpdateFlags.Calculations);
            }
        }

        #endregion

        #region AxisValue delegates

        /// <summary>
        /// Magnetism only changes how the layout is computed, so a full layout pass is enough to
        /// apply it.
        /// </summary>
        private void UpdateMagnetism()
        {
            _updateLayout();
        }

        #endregion
    }
}
