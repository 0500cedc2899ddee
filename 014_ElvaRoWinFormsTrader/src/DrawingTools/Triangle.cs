/*
 * Defines a three-point triangle drawing tool. A polygon series draws the filled, bordered shape,
 * and a separate high-low series carries the control points and event markers. The setup order
 * matches the trend line tool: _addTo assigns the axes and then CreateSeries builds both series
 * and the three control points. Property setters store their field every time but touch the series
 * only once polygonSeries exists, queuing that work through _beginConstruct. UpdateFinal writes
 * the raw control point positions into the polygon, and UpdatePoints writes them with Y snapped to
 * a value array.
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
    public class Triangle : DrawingTool
    {
        /// <summary>
        /// Used both for the initial _lineWidth and for the LineWidth DefaultValue attribute.
        /// </summary>
        private const double DEFAULT_LINE_WIDTH = 3;

        internal bool _magnetic;
        internal bool _limitYToStackSegment;

        internal Color _lineColor = Definitions.DeepYellow;
        internal double _lineWidth = DEFAULT_LINE_WIDTH;
        internal Color _fillColor = Definitions.AppearanceSettings.DrawingToolFillColor;

        private PolygonSeries polygonSeries;
        /// <summary>
        /// Exists only to host the control points and event markers; the visible shape comes from
        /// polygonSeries.
        /// </summary>
        private HighLowSeries highLowSeries;

        public Triangle()
            : base()
        {
            // Runs before any series exist, so these setters only store the fields that
            // CreateSeries reads later.
            LineColor = Definitions.AppearanceSettings.LineSeriesColor;
            FillColor = Definitions.AppearanceSettings.DrawingToolFillColor;
        }

        #region Internal methods

        private void CreateSeries()
        {
            // The polygon takes no user interaction and stays out of the legend and auto-fit. Its
            // border, fill and clipping all come from the current property fields.
            polygonSeries = new PolygonSeries(_view, _xAxis, _yAxis);
            polygonSeries.Tag = this;
            polygonSeries.AllowUserInteraction = false;
            polygonSeries.Border.Width = (float)LineWidth;
            polygonSeries.Border.Color = LineColor;
            polygonSeries.Border.AntiAliasing = LineAntialias.Normal;
            polygonSeries.Fill.GradientFill = GradientFill.Solid;
            polygonSeries.Fill.Color = FillColor;
            polygonSeries.ShowInLegendBox = false;
            polygonSeries.IncludeInAutoFit = false;
            polygonSeries.LimitYToStackSegment = LimitYToStackSegment;
            _view.PolygonSeries.Add(polygonSeries);

            highLowSeries = new HighLowSeries(_view, _xAxis, _yAxis);
            highLowSeries.Tag = this;
            highLowSeries.ShowInLegendBox = false;
            highLowSeries.IncludeInAutoFit = false;
            _view.HighLowSeries.Add(highLowSeries);

            // All three control points are bound to highLowSeries. Their list order (0, 1, 2) is
            // the vertex order used by UpdatePoints and UpdateFinal.
            var p1 = new ControlPoint();
            p1.Init(this, highLowSeries);
            var p2 = new ControlPoint();
            p2.Init(this, highLowSeries);
            var p3 = new ControlPoint();
            p3.Init(this, highLowSeries);

            _controlPoints.Add(p1);
            _controlPoints.Add(p2);
            _controlPoints.Add(p3);

            // The border width and colour are also pushed to highLowSeries so that its control
            // point markers match the border.
            ChartRoutines.UpdateLineAndControlPointStyle(highLowSeries, (float)LineWidth, LineColor);
        }


        #endregion

        #region Public properties

        [Description("Gets or sets the color of the border lines of the Triangle.")]
        public Color LineColor
        {
            get { return _lineColor; }

            set
            {
                _lineColor = value;
                // Only polygonSeries is null-checked, and highLowSeries is created right after it
                // in CreateSeries. Before _addTo, or after _dispose, only the field is updated.
                if (polygonSeries != null)
                    _beginConstruct(() =>
                    {
                        polygonSeries.Border.Color = _lineColor;
                        ChartRoutines.UpdateLineAndControlPointStyle(highLowSeries, (float)LineWidth, value);
                    });
            }
        }

        [Description("Gets or sets the width of the border lines of the Triangle.")]
        [DefaultValue(DEFAULT_LINE_WIDTH)]
        public double LineWidth
        {
            get { return _lineWidth; }

            set
            {
                _lineWidth = value;
                if (polygonSeries != null)
                    _beginConstruct(() =>
                    {
                        polygonSeries.Border.Width = _lineWidth;
                        ChartRoutines.UpdateLineAndControlPointStyle(highLowSeries, value, LineColor);
                    });
            }
        }

        [Description("Gets or sets the color of the Triangle area.")]
        public Color FillColor
        {
            get { return _fillColor; }

            set
            {
                _fillColor = value;
                if (polygonSeries != null)
                    _beginConstruct(UpdateFillColor);
            }
        }

        [Description("Triangle points are attached to the nearest OHLC-data value in vertical direction.")]
        [DefaultValue(false)]
        public bool Magnetic
        {
            get { return _magnetic; }

            set
            {
                _magnetic = value;
                if (polygonSeries != null)
                    _beginConstruct(UpdateMagnetism);
            }
        }

        [Description("Triangle is clipped outside the main segment, and not shown on segment indicators.")]
        [DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get { return _limitYToStackSegment; }

            set
            {
                _limitYToStackSegment = value;
                if (polygonSeries != null)
                    _beginConstruct(() =>
                    {
                        // Only the polygon is clipped; highLowSeries keeps its own setting.
                        polygonSeries.LimitYToStackSegment = value;
                    });
            }
        }

        #endregion

        #region Internal properties

        /// <summary>
        /// CreateSeries reads _view, _xAxis and _yAxis, so the axes are assigned before it runs.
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
            // Valid only after _addTo has created highLowSeries.
            return highLowSeries.SeriesEventMarkers;
        }

        internal override void _dispose()
        {
            // Each series is removed from the view, disposed and set to null. The null checks let
            // repeated calls do nothing and make later setters skip their series work.
            if (polygonSeries != null)
            {
                _view.PolygonSeries.Remove(polygonSeries);
                polygonSeries.Dispose();
                polygonSeries = null;
            }

            if (highLowSeries != null)
            {
                highLowSeries.SeriesEventMarkers.Clear();
                _view.HighLowSeries.Remove(highLowSeries);
                highLowSeries.Dispose();
                highLowSeries = null;
            }
            base._dispose();
        }

        internal override void _updateLayout()
        {
            _beginConstruct(UpdateFinal);
        }

        /// <summary>
        /// Each vertex takes values at its rounded X when that X lies within 0..Length-1, and keeps
        /// its own Y otherwise or when values is null. Example with 10 values: X = 3.4 uses
        /// values[3], and X = -1 keeps p.Y.
        /// </summary>
        internal void UpdatePoints(double[] values)
        {
            ControlPoint p1 = _controlPoints[0];
            ControlPoint p2 = _controlPoints[1];
            ControlPoint p3 = _controlPoints[2];
            double p1y = p1.Y, p2y = p2.Y, p3y = p3.Y;
            if (values != null)
            {
                if ((p1.X >= 0) && (p1.X <= values.Length - 1))
                    p1y = values[(int)Math.Round(p1.X)];
                if ((p2.X >= 0) && (p2.X <= values.Length - 1))
                    p2y = values[(int)Math.Round(p2.X)];
                if ((p3.X >= 0) && (p3.X <= values.Length - 1))
                    p3y = values[(int)Math.Round(p3.X)];

            }
            polygonSeries.Points = new PointDouble2D[] { new PointDouble2D(p1.X, p1y), new PointDouble2D(p2.X, p2y), new PointDouble2D(p3.X, p3y) };
        }

        #endregion

        #region Control point delegates

        /// <summary>
        /// Start hides every control point. Resizing shows the first two and hides the third. Any
        /// other state shows all three.
        /// </summary>
        private void UpdateFinal()
        {
            ControlPoint p1 = _controlPoints[0];
            ControlPoint p2 = _controlPoints[1];
            ControlPoint p3 = _controlPoints[2];

            if (_state == DrawingToolState.Start)
            {
                p1.Visible = false;
                p2.Visible = false;
                p3.Visible = false;
            }
            else if (_state == DrawingToolState.Resizing)
            {
                p1.Visible = true;
                p2.Visible = true;
                p3.Visible = false;
            }
            else
            {
                p1.Visible = true;
                p2.Visible = true;
                p3.Visible = true;
            }

            // Only the first two vertices are compared, so the polygon is written whenever they
            // differ, wherever the third vertex lies.
            if (p1.X != p2.X || p1.Y != p2.Y)
            {
                // In magnetic mode the polygon points are left for UpdatePoints to write with
                // snapped values.
                if (!Magnetic)
                    polygonSeries.Points = new PointDouble2D[] { new PointDouble2D(p1.X, p1.Y), new PointDouble2D(p2.X, p2.Y), new PointDouble2D(p3.X, p3.Y) };
                Update(DrawingToolsUpdateFlags.Calculations);
            }
        }

        private void UpdateFillColor()
        {
            polygonSeries.Fill.Color = _fillColor;
        }

        #endregion

        #region AxisValue delegates

        /// <summary>
        /// Magnetism only changes how the layout is computed, so re-running the layout applies it.
        /// </summary>
        private void UpdateMagnetism()
        {
            _updateLayout();
        }

        #endregion
    }
}
