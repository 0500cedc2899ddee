/*
 * Draws a price range between two control points on a trading chart: a horizontal line at each
 * point's price, a vertical connector between them, a shaded rectangle between the two prices, and
 * a label with the absolute and percentage difference. The chart objects are created only when the
 * tool is added to a chart, so every property setter stores its value first and queues a chart
 * update through _beginConstruct only once those objects exist. Layout requests go through
 * _updateLayout to Update_Appearance, which sets visibility from the drawing state and then asks
 * for a calculation update. UpdateAppearance recomputes all geometry from the control points, the
 * extend flags and, when magnetic, a per-bar value array. _dispose removes and disposes each chart
 * object before the base cleanup runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace ElvaRo.WinForms.Trader.DrawingTools;

/// <summary>
/// Represents the Trader Price Range drawing tool.
/// </summary>
public class PriceRange : DrawingTool
{
    /// <summary>
    /// Default width for all three lines, also reported through the DefaultValue attribute on
    /// LineWidth.
    /// </summary>
    private const double DEFAULT_LINEWIDTH = 2;

    /// <summary>
    /// Line at the second control point's price (y2); it also hosts both control points and the
    /// tool's event markers.
    /// </summary>
    internal Charting.SeriesXY.FreeformPointLineSeries _lineSeries1;
    /// <summary>
    /// Vertical connector between the two prices, drawn at the midpoint of the control points' X
    /// values.
    /// </summary>
    internal Charting.SeriesXY.FreeformPointLineSeries _lineSeries2;
    /// <summary>
    /// Line at the first control point's price (y1).
    /// </summary>
    internal Charting.SeriesXY.FreeformPointLineSeries _lineSeries3;
    /// <summary>
    /// Rectangle spanning x1..x2 and y1..y2, shaded with AreaColor when FillEnabled is set.
    /// </summary>
    internal Charting.SeriesXY.PolygonSeries _fillArea;
    /// <summary>
    /// Label showing the difference and the percentage change, placed at the horizontal centre of
    /// the range on the y1 line.
    /// </summary>
    internal Charting.Annotations.AnnotationXY _measure;

    /// <summary>
    /// These values can be set before the tool is on a chart; ConstructorBase and Update_Appearance
    /// apply them to the chart objects later.
    /// </summary>
    internal bool _extendLeft = false;
    internal bool _extendRight = false;
    internal Color _lineColor = Definitions.AppearanceSettings.LineSeriesColor;
    internal Color _fillColor = Definitions.AppearanceSettings.DrawingToolFillColor;
    internal double _lineWidth = DEFAULT_LINEWIDTH;
    internal bool _magnetic = false;
    internal bool _limitYToStackSegment = false;
    internal bool _fillEnabled = true;

    /// <summary>
    /// Initializes a new instance of <see cref="PriceRange"/>-object.
    /// </summary>
    public PriceRange()
    {
        // The chart objects are still null at this point, so these setters only store the values
        // and queue no chart update.
        LineColor = Definitions.AppearanceSettings.LineSeriesColor;
        AreaColor = Definitions.AppearanceSettings.DrawingToolFillColor;
    }

    /// <summary>
    /// Needs _view, _xAxis and _yAxis to be assigned, so it is called from _addTo only after the
    /// axes are set. Every object is tagged with this tool and kept out of user interaction, the
    /// legend and auto-fit, so only the control points respond to the mouse.
    /// </summary>
    private void ConstructorBase()
    {
        // define line series
        _lineSeries1 = new Charting.SeriesXY.FreeformPointLineSeries(_view, _xAxis, _yAxis);
        _lineSeries1.Tag = this;
        _lineSeries1.AllowUserInteraction = false;
        _lineSeries1.ShowInLegendBox = false;
        _lineSeries1.IncludeInAutoFit = false;
        _view.FreeformPointLineSeries.Add(_lineSeries1);

        _lineSeries2 = new Charting.SeriesXY.FreeformPointLineSeries(_view, _xAxis, _yAxis);
        _lineSeries2.Tag = this;
        _lineSeries2.AllowUserInteraction = false;
        _lineSeries2.ShowInLegendBox = false;
        _lineSeries2.IncludeInAutoFit = false;
        _view.FreeformPointLineSeries.Add(_lineSeries2);

        _lineSeries3 = new Charting.SeriesXY.FreeformPointLineSeries(_view, _xAxis, _yAxis);
        _lineSeries3.Tag = this;
        _lineSeries3.AllowUserInteraction = false;
        _lineSeries3.ShowInLegendBox = false;
        _lineSeries3.IncludeInAutoFit = false;
        _view.FreeformPointLineSeries.Add(_lineSeries3);

        // Copies the flag stored before the tool was added, so a value set early still takes
        // effect.
        _lineSeries2.LimitYToStackSegment = _lineSeries3.LimitYToStackSegment =
            _lineSeries1.LimitYToStackSegment = LimitYToStackSegment;

        _fillArea = new Charting.SeriesXY.PolygonSeries(_view, _xAxis, _yAxis);
        _fillArea.Tag = this;
        _fillArea.AllowUserInteraction = false;
        _fillArea.BorderVisible = false;
        _fillArea.Fill.GradientFill = Charting.GradientFill.Solid;
        // Applies an AreaColor set before adding. FillEnabled is applied later by
        // Update_Appearance.
        _fillArea.Fill.Color = AreaColor;
        _fillArea.ShowInLegendBox = false;
        _fillArea.IncludeInAutoFit = false;
        _fillArea.LimitYToStackSegment = LimitYToStackSegment;
        _view.PolygonSeries.Add(_fillArea);

        _measure = new Charting.Annotations.AnnotationXY(_view, _xAxis, _yAxis);
        _measure.Tag = this;
        _measure.AllowUserInteraction = false;
        _measure.Shadow.Visible = false;
        _measure.BorderLineStyle.Color = LineColor;
        _measure.Fill.GradientFill = Charting.GradientFill.Solid;
        _measure.Fill.Color = Definitions.AppearanceSettings.BackgroundColor;
        _measure.AutoSizePadding = 4;
        _measure.TextStyle.Color = Definitions.AppearanceSettings.AxisLabelsColor;
        _measure.Text = "";
        _measure.Style = Charting.AnnotationStyle.RoundedRectangle;
        // Only the initial anchor; UpdateAppearance sets Anchor.Y from the direction of the range.
        _measure.Anchor.SetValues(0.5, 1.0);
        _measure.LocationCoordinateSystem = Charting.CoordinateSystem.AxisValues;
        // Stays hidden until Update_Appearance sees two distinct control points.
        _measure.Visible = false;
        _view.Annotations.Add(_measure);

        // define control points
        var startPoint = new ControlPoint();
        // Both control points are attached to _lineSeries1.
        startPoint.Init(this, _lineSeries1);

        var endPoint = new ControlPoint();
        endPoint.Init(this, _lineSeries1);

        _controlPoints.Add(startPoint);
        _controlPoints.Add(endPoint);

        // update line and controlpoint style settings
        Routines.ChartRoutines.UpdateLineAndControlPointStyle(_lineSeries1, (float)LineWidth, LineColor);
        Routines.ChartRoutines.UpdateLineAndControlPointStyle(_lineSeries2, (float)LineWidth, LineColor);
        Routines.ChartRoutines.UpdateLineAndControlPointStyle(_lineSeries3, (float)LineWidth, LineColor);
    }

    internal override void _addTo(TradingChart owner)
    {
        // The base call runs first because the next lines read _owner.
        base._addTo(owner);

        _xAxis = _owner._xAxis;
        // The Y axis comes from the owner for this tool, so the range can sit on an indicator's
        // axis rather than the main price axis.
        _yAxis = _owner.GetIndicatorOwner(this);

        ConstructorBase();
    }

    internal override List<Charting.EventMarkers.SeriesEventMarker> GetEventMarkers()
    {
        // Markers live only on _lineSeries1, which is also the only series whose markers _dispose
        // clears.
        return _lineSeries1.SeriesEventMarkers;
    }

    internal override void _dispose()
    {
        // Each object is null-checked and then set to null. A repeated dispose, or a dispose
        // before the tool was added, skips it, and setters stop queuing updates afterwards.
        if (_lineSeries1 != null)
        {
            _lineSeries1.SeriesEventMarkers.Clear();

            _view.FreeformPointLineSeries.Remove(_lineSeries1);
            _lineSeries1.Dispose();
            _lineSeries1 = null;
        }

        if (_lineSeries2 != null)
        {
            _view.FreeformPointLineSeries.Remove(_lineSeries2);
            _lineSeries2.Dispose();
            _lineSeries2 = null;
        }

        if (_lineSeries3 != null)
        {
            _view.FreeformPointLineSeries.Remove(_lineSeries3);
            _lineSeries3.Dispose();
            _lineSeries3 = null;
        }

        if (_fillArea != null)
        {
            _view.PolygonSeries.Remove(_fillArea);
            _fillArea.Dispose();
            _fillArea = null;
        }

        if (_measure != null)
        {
            _view.Annotations.Remove(_measure);
            _measure.Dispose();
            _measure = null;
        }

        base._dispose();
    }

    internal override void _updateLayout()
    {
        // Defers the work through _beginConstruct instead of changing visibility directly.
        _beginConstruct(Update_Appearance);
    }

    /// <summary>
    /// SecondaryYValue is indexed by rounded bar X and is read only when Magnetic is set.
    /// </summary>
    internal void UpdateAppearance(double[] SecondaryYValue)
    {
        double x1 = ControlPoints[0].X;
        double x2 = ControlPoints[1].X;

        double y1 = ControlPoints[0].Y;
        double y2 = ControlPoints[1].Y;

        // An extended side reaches 500 axis units past the visible axis limit. When only one side
        // extends, the other end becomes the farthest control point on that side. Example: points
        // at X 10 and 4 with ExtendLeft only give x1 = Minimum - 500 and x2 = 10. With neither
        // flag, x1 and x2 keep the control points' own order.
        if (ExtendLeft && ExtendRight)
        {
            x1 = _xAxis.Minimum - 500.0;
            x2 = _xAxis.Maximum + 500.0;
        }
        else if (ExtendLeft && !ExtendRight)
        {
            x1 = _xAxis.Minimum - 500.0;
            x2 = Math.Max(ControlPoints[0].X, ControlPoints[1].X);
        }
        else if (!ExtendLeft && ExtendRight)
        {
            x1 = Math.Min(ControlPoints[0].X, ControlPoints[1].X);
            x2 = _xAxis.Maximum + 500.0;
        }

        if (Magnetic)
        {
            // Snaps a price only when its X lies within 0..Length-1. The rounded X picks the
            // index, so X = 3.6 reads SecondaryYValue[4]. A point outside the array keeps its own
            // Y.
            if (ControlPoints[0].X >= 0.0 && ControlPoints[0].X <= SecondaryYValue.Length - 1)
            {
                y1 = SecondaryYValue[(int)Math.Round(ControlPoints[0].X)];
            }
            if (ControlPoints[1].X >= 0.0 && ControlPoints[1].X <= SecondaryYValue.Length - 1)
            {
                y2 = SecondaryYValue[(int)Math.Round(ControlPoints[1].X)];
            }
        }

        _lineSeries1.Points = new Charting.SeriesPoint[]
        {
            new Charting.SeriesPoint(x1, y2),
            new Charting.SeriesPoint(x2, y2)
        };

        // The connector uses the control points' X midpoint, not the extended x1/x2, so it stays
        // between the points when the lines are extended.
        _lineSeries2.Points = new Charting.SeriesPoint[]
        {
            new Charting.SeriesPoint((ControlPoints[0].X + ControlPoints[1].X) / 2.0, y1),
            new Charting.SeriesPoint((ControlPoints[0].X + ControlPoints[1].X) / 2.0, y2)
        };

        _lineSeries3.Points = new Charting.SeriesPoint[]
        {
            new Charting.SeriesPoint(x1, y1),
            new Charting.SeriesPoint(x2, y1)
        };

        // The corners are listed in order around the rectangle: down the x1 edge, across the y2
        // line, and back along y1.
        _fillArea.Points = new Charting.PointDouble2D[]
        {
            new Charting.PointDouble2D(x1, y1),
            new Charting.PointDouble2D(x1, y2),
            new Charting.PointDouble2D(x2, y2),
            new Charting.PointDouble2D(x2, y1)
        };

        // Both values are relative to the first point. Example: y1 = 100 and y2 = 105 give the
        // text "5" over "5 %", while y2 = 95 gives "-5" and "-5 %".
        double difference = y2 - y1;
        double rate = difference / y1 * 100.0;

        // The label is centred on the possibly extended span, so extending one side moves it.
        _measure.LocationAxisValues.SetValues((x1 + x2) / 2, y1);
        _measure.Text = Math.Round(difference, 3).ToString() + "\n" + Math.Round(rate, 2).ToString() + " %";

        // The anchor follows the direction of the range: 0 when y2 is at or above y1, 1 when it is
        // below.
        if (y1 <= y2)
        {
            _measure.Anchor.Y = 0;
        }
        else
        {
            _measure.Anchor.Y = 1;
        }
    }

    /// <summary>
    /// Gets or sets the line color
    /// </summary>
    [
        Description("Gets or sets the line color")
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

            // The stored value is kept even before the series exist; ConstructorBase picks it up.
            if (_lineSeries1 != null && _lineSeries2 != null && _lineSeries3 != null)
                _beginConstruct(() =>
                {
                    Routines.ChartRoutines.UpdateLineAndControlPointStyle(_lineSeries1, LineWidth, value);
                    Routines.ChartRoutines.UpdateLineAndControlPointStyle(_lineSeries2, LineWidth, value);
                    Routines.ChartRoutines.UpdateLineAndControlPointStyle(_lineSeries3, LineWidth, value);

                    // The label border follows the line color, matching its initial setup in
                    // ConstructorBase.
                    _measure.BorderLineStyle.Color = value;
                });
        }
    }

    /// <summary>
    /// Gets or sets the area color of the Price Range.
    /// </summary>
    [
        Description("Gets or sets the area color of the Price Range.")
    ]
    public Color AreaColor
    {
        get
        {
            return _fillColor;
        }
        set
        {
            _fillColor = value;

            // The lambda reads AreaColor when the deferred work runs, not the value captured at
            // the time of the call.
            if (_fillArea != null)
                _beginConstruct(() => _fillArea.Fill.Color = AreaColor);
        }
    }

    /// <summary>
    /// Gets or sets the width of the lines.
    /// </summary>
    [
        Description("Gets or sets the width of the lines."), DefaultValue(DEFAULT_LINEWIDTH)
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

            if (_lineSeries1 != null && _lineSeries2 != null && _lineSeries3 != null)
                _beginConstruct(() =>
                {
                    Routines.ChartRoutines.UpdateLineAndControlPointStyle(_lineSeries1, value, LineColor);
                    Routines.ChartRoutines.UpdateLineAndControlPointStyle(_lineSeries2, value, LineColor);
                    Routines.ChartRoutines.UpdateLineAndControlPointStyle(_lineSeries3, value, LineColor);
                });
        }
    }

    /// <summary>
    /// Gets or sets whether the price range should be extended to the left
    /// </summary>
    [
        Description("Extend the price range lines to the left edge of the chart."),
        DefaultValue(false)
    ]
    public bool ExtendLeft
    {
        get
        {
            return _extendLeft;
        }
        set
        {
            _extendLeft = value;

            // Triggers a full layout pass, because the extension changes x1 and x2 for every
            // series and the label.
            if (_lineSeries1 != null && _lineSeries3 != null)
                _beginConstruct(() => _updateLayout());
        }
    }

    /// <summary>
    /// Gets or sets whether the price range should be extended to the right
    /// </summary>
    [
        Description("Extend the price range lines to the right edge of the chart."),
        DefaultValue(false)
    ]
    public bool ExtendRight
    {
        get
        {
            return _extendRight;
        }
        set
        {
            _extendRight = value;

            if (_lineSeries1 != null && _lineSeries3 != null)
                _beginConstruct(() => _updateLayout());
        }
    }

    /// <summary>
    /// Sets whether the measurement area is colored or not. Use AreaColor to set the color for the area.
    /// </summary>
    [
        Description("Sets whether the measurement area is colored or not. Use AreaColor to set the color for the area."),
        DefaultValue(true)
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

            if (_fillArea != null)
                _beginConstruct(() => _fillArea.Visible = value);
        }
    }

    /// <summary>
    /// Gets or sets whether the Price Range is attached to magnetic values. 
    /// </summary>
    [
        Description("Price Range is attached to the nearest OHLC-data value in vertical direction."),
        DefaultValue(false)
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

            // Re-layout is needed because snapping changes y1 and y2 for all geometry.
            if (_lineSeries1 != null && _lineSeries2 != null && _lineSeries3 != null)
                _beginConstruct(() => _updateLayout());
        }
    }

    /// <summary>
    /// Gets or sets whether the Price Range is clipped outside the main segment. 
    /// </summary>
    [
        Description("Price Range is clipped outside the main segment, and not shown on segment indicators."),
        DefaultValue(false)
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

            // All four series must exist, since the flag is applied to each one together.
            if (_lineSeries1 != null && _lineSeries2 != null && _lineSeries3 != null && _fillArea != null)
                _beginConstruct(() =>
                {
                    _lineSeries1.LimitYToStackSegment = value;
                    _lineSeries2.LimitYToStackSegment = value;
                    _lineSeries3.LimitYToStackSegment = value;
                    _fillArea.LimitYToStackSegment = value;
                });
        }
    }

    /// <summary>
    /// Sets visibility from _state. In Start, everything is hidden. While Resizing, only the end
    /// control point is hidden. In any other state, everything is shown, with the fill following
    /// FillEnabled.
    /// </summary>
    private void Update_Appearance()
    {
        var startPoint = _controlPoints[0];
        var endPoint = _controlPoints[1];

        if (_state == DrawingToolState.Start)
        {
            startPoint.Visible = false;
            endPoint.Visible = false;

            _lineSeries1.Visible = false;
            _lineSeries2.Visible = false;
            _lineSeries3.Visible = false;
            _fillArea.Visible = false;
            _measure.Visible = false;
        }
        else if (_state == DrawingToolState.Resizing)
        {
            startPoint.Visible = true;
            endPoint.Visible = false;

            _lineSeries1.Visible = true;
            _lineSeries2.Visible = true;
            _lineSeries3.Visible = true;
            _fillArea.Visible = FillEnabled;
        }
        else
        {
            startPoint.Visible = true;
            endPoint.Visible = true;

            _lineSeries1.Visible = true;
            _lineSeries2.Visible = true;
            _lineSeries3.Visible = true;
            _fillArea.Visible = FillEnabled;
        }

        // When both points coincide, the label is not made visible and no calculation update is
        // requested. In non-Start states the label then keeps whatever visibility it already had.
        if (startPoint.X != endPoint.X || startPoint.Y != endPoint.Y)
        {
            _measure.Visible = true;
            Update(DrawingToolsUpdateFlags.Calculations);
        }
    }
}
