/*
 * Draws a five-point harmonic pattern on a trading chart as one polyline through X, A, B, C and D,
 * with two shaded triangles (XAB and BCD), two dotted guides (X to D and A to C) and four ratio
 * labels comparing the price legs. _addTo takes the owner's axes and then calls CreateSeries,
 * which builds every series, marker and control point on the view. After that, _updateLayout
 * drives UpdateVisuals, which shows more parts as the drawing state moves from Start through
 * Resizing and Drawing3D, 4D and 5D. SetPoints then writes coordinates and ratios, using either
 * the raw control point prices or, in magnetic mode, prices from SetDataMagnetic. The property
 * setters store their value first and push it to the live series only once those exist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.EventMarkers;

namespace ElvaRo.WinForms.Trader.DrawingTools
{
    /// <summary>
    /// The XABCD pattern drawing tool allows selecting major high or low prices that form 
    /// the beginning of the downward or upward price trends, and indicating price turning 
    /// points for traders who are trend trading.
    /// </summary>
    /// <remarks>
    /// <para>
    /// XABCD patterns are represented by five points: X, A, B, C, and D. Points A and B 
    /// are the beginning of one price trend leg, and B and C are the beginning of a 
    /// another price trend. Point X indicates the beginning of the A and B legs, and point 
    /// D indicates the end of the C and D legs. By dragging the control points in the XABCD 
    /// pattern, one can fine tune it to the actual OHLC data.
    /// </para>
    /// <para>
    /// The XABCD pattern drawing tool also has public properties that adjust or change the
    /// appearance settings of the drawing tool.
    /// </para>
    /// </remarks>
    public class XABCDPattern: DrawingTool
    {
        /// <summary>
        /// Main polyline through X, A, B, C and D. It owns all five control points and the four
        /// ratio markers, so it must exist before any of them are made.
        /// </summary>
        FreeformPointLineSeries _patternLine;
        /// <summary>
        /// Dotted guide from X to D, drawn once D is placed.
        /// </summary>
        FreeformPointLineSeries _xdLine;
        /// <summary>
        /// Dotted guide from A to C, drawn once C is placed.
        /// </summary>
        FreeformPointLineSeries _acLine;
        /// <summary>
        /// Filled triangle X-A-B.
        /// </summary>
        PolygonSeries _xabArea;
        /// <summary>
        /// Filled triangle B-C-D.
        /// </summary>
        PolygonSeries _bcdArea;
        /// <summary>
        /// Ratio label for the XB leg: |AB| / |XA|, placed at the midpoint of X and B.
        /// </summary>
        SeriesEventMarker _xbRatioMarker;
        SeriesEventMarker _xdRatioMarker;
        SeriesEventMarker _acRatioMarker;
        SeriesEventMarker _bdRatioMarker;
        /// <summary>
        /// Also used by the DefaultValue attribute on LineWidth, so the two stay in step.
        /// </summary>
        const Double DefaultLineWidth = 2;
        /// <summary>
        /// Backing field for Magnetic. When true, UpdateVisuals skips SetPoints, so the drawn
        /// points come only through SetDataMagnetic.
        /// </summary>
        internal Boolean _magnetic = false;
        /// <summary>
        /// These backing fields are read by CreateSeries when the series are built, so a value set
        /// before the tool is added to a chart still takes effect.
        /// </summary>
        internal Boolean _limitYToStackSegment = false;
        internal Color _lineColor = Definitions.AppearanceSettings.LineSeriesColor;
        internal Double _lineWidth = DefaultLineWidth;
        internal Color _fillColor = Definitions.AppearanceSettings.DrawingToolFillColor;
        internal Color _labelColor = Definitions.AppearanceSettings.AxisLabelsColor;
        internal Boolean _showRatios = true;

        /// <summary>
        /// Constructs new XABCD pattern drawing tool.
        /// </summary>
        public XABCDPattern()
        {
            // Neither setter pushes anything here, because the series are still null. Both colours
            // are only stored, and CreateSeries reads them later.
            LineColor = Definitions.AppearanceSettings.LineSeriesColor;
            FillColor = Definitions.AppearanceSettings.DrawingToolFillColor;
        }

        void CreateSeries()
        {
            // The pattern line's colour and width are not set here. They are applied at the end
            // through UpdateLineAndControlPointStyle, after the control points are attached to it.
            _patternLine = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            _patternLine.Tag = this;
            _patternLine.AllowUserInteraction = false;
            _patternLine.ShowInLegendBox = false;
            _patternLine.IncludeInAutoFit = false;
            _view.FreeformPointLineSeries.Add(_patternLine);

            // The guides use LineColor but a fixed width of 1, and the LineWidth setter does not
            // change them.
            _xdLine = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            _xdLine.Tag = this;
            _xdLine.LineStyle.Color = LineColor;
            _xdLine.LineStyle.Pattern = LinePattern.FineDot;
            _xdLine.LineStyle.Width = 1;
            _xdLine.AllowUserInteraction = false;
            _xdLine.ShowInLegendBox = false;
            _xdLine.IncludeInAutoFit = false;
            // Hidden until the Drawing5D state, when UpdateVisuals turns it on.
            _xdLine.Visible = false;
            _view.FreeformPointLineSeries.Add(_xdLine);
            _acLine = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
            _acLine.Tag = this;
            _acLine.LineStyle.Color = LineColor;
            _acLine.LineStyle.Pattern = LinePattern.FineDot;
            _acLine.LineStyle.Width = 1;
            _acLine.AllowUserInteraction = false;
            _acLine.ShowInLegendBox = false;
            _acLine.IncludeInAutoFit = false;
            // Hidden until the Drawing4D state.
            _acLine.Visible = false;
            _view.FreeformPointLineSeries.Add(_acLine);

            _xabArea = new PolygonSeries(_view, _xAxis, _yAxis);
            _xabArea.Tag = this;
            // A zero width and a fully transparent border leave only the fill visible.
            _xabArea.Border.Width = 0;
            _xabArea.Border.Color = Color.FromArgb(0, 0, 0, 0);
            _xabArea.Fill.GradientFill = GradientFill.Solid;
            _xabArea.Fill.Color = FillColor;
            _xabArea.AllowUserInteraction = false;
            _xabArea.ShowInLegendBox = false;
            _xabArea.IncludeInAutoFit = false;
            // Hidden until the Drawing3D state; _bcdArea below waits for Drawing5D.
            _xabArea.Visible = false;
            _view.PolygonSeries.Add(_xabArea);
            _bcdArea = new PolygonSeries(_view, _xAxis, _yAxis);
            _bcdArea.Tag = this;
            _bcdArea.Border.Width = 0;
            _bcdArea.Border.Color = Color.FromArgb(0, 0, 0, 0);
            _bcdArea.Fill.GradientFill = GradientFill.Solid;
            _bcdArea.Fill.Color = FillColor;
            _bcdArea.AllowUserInteraction = false;
            _bcdArea.ShowInLegendBox = false;
            _bcdArea.IncludeInAutoFit = false;
            _bcdArea.Visible = false;
            _view.PolygonSeries.Add(_bcdArea);

            FreeformPointLineSeries pattern = _patternLine;
            FreeformPointLineSeries xd = _xdLine;
            FreeformPointLineSeries ac = _acLine;
            // The chained assignment sets the flag on both areas and passes the same value to the
            // three lines, so all five series clip the same way.
            Boolean ls = _xabArea.LimitYToStackSegment = _bcdArea.LimitYToStackSegment = LimitYToStackSegment;
            ac.LimitYToStackSegment = ls;
            xd.LimitYToStackSegment = ls;
            pattern.LimitYToStackSegment = ls;

            // The ratio markers attach to _patternLine, so they can only be created after it is
            // built.
            _xbRatioMarker = CreateRatioMarker();
            _xdRatioMarker = CreateRatioMarker();
            _acRatioMarker = CreateRatioMarker();
            _bdRatioMarker = CreateRatioMarker();

            // Control points are added in X, A, B, C, D order. SetPoints, SetDataMagnetic and UpdateVisuals
            // index _controlPoints[0..4] on that order.
            ControlPoint cp0 = new ControlPoint();
            // Every control point is bound to _patternLine. This is why clearing that line's
            // markers in _dispose also affects the points' own markers.
            cp0.Init(this, _patternLine);
            cp0.SetLabel(xwjxh.xbuyj(9338));
            cp0.SetLabelColor(LabelColor);
            ControlPoint cp1 = new ControlPoint();
            cp1.Init(this, _patternLine);
            cp1.SetLabel(xwjxh.xbuyj(9342));
            cp1.SetLabelColor(LabelColor);
            ControlPoint cp2 = new ControlPoint();
            cp2.Init(this, _patternLine);
            cp2.SetLabel(xwjxh.xbuyj(9340));
            cp2.SetLabelColor(LabelColor);
            ControlPoint cp3 = new ControlPoint();
            cp3.Init(this, _patternLine);
            cp3.SetLabel(xwjxh.xbuyj(10114));
            cp3.SetLabelColor(LabelColor);
            ControlPoint cp4 = new ControlPoint();
            cp4.Init(this, _patternLine);
            cp4.SetLabel(xwjxh.xbuyj(10112));
            cp4.SetLabelColor(LabelColor);
            // Insertion order fixes the indices 0 to 4 that every other method depends on. Adding
            // or reordering points here would shift every ratio and visibility rule.
            _controlPoints.Add(cp0);
            _controlPoints.Add(cp1);
            _controlPoints.Add(cp2);
            _controlPoints.Add(cp3);
            _controlPoints.Add(cp4);

            // Runs last, so the styling call sees the line with all five control points already
            // attached.
            ElvaRo.WinForms.Trader.Routines.ChartRoutines.UpdateLineAndControlPointStyle(_patternLine, (float)LineWidth, LineColor);
        }

        /// <summary>
        /// Builds a label-only marker on the pattern line. Its text stays empty until SetPoints
        /// computes a ratio, and its visibility starts from the current ShowRatios.
        /// </summary>
        SeriesEventMarker CreateRatioMarker()
        {
            SeriesEventMarker em = new SeriesEventMarker(_patternLine);
            em.Tag = true;
            // A symbol with zero width, height and border draws nothing, so only the text label
            // appears.
            em.Symbol.BorderWidth = em.Symbol.Width = em.Symbol.Height = 0;
            em.Label.Text = "";
            em.Label.Font = new Font(em.Label.Font.Name, 12);
            em.Label.Color = LabelColor;
            em.Label.Visible = ShowRatios;
            em.HorizontalPosition = SeriesEventMarkerHorizontalPosition.Center;
            em.VerticalPosition = SeriesEventMarkerVerticalPosition.Above;
            // Paired with Above and Right alignment, this offsets the text from the leg midpoint
            // so it does not sit on the line.
            em.Label.Distance = 10;
            em.Label.HorizontalAlign = AlignmentHorizontal.Right;
            em.AllowUserInteraction = false;
            em.Label.AllowUserInteraction = false;
            _patternLine.SeriesEventMarkers.Add(em);
            return em;
        }

        /// <summary>Internal.</summary>
        /// <exclude />
        override internal void _addTo(TradingChart chart)
        {
            base._addTo(chart);
            // The axes must be assigned before CreateSeries, because every series constructor
            // takes _xAxis and _yAxis.
            _xAxis = _owner._xAxis;
            _yAxis = _owner.GetIndicatorOwner(this);
            CreateSeries();
        }

        /// <summary>Internal.</summary>
        /// <exclude />
        override internal List<SeriesEventMarker> GetEventMarkers()
        {
            // Returns the pattern line's live marker list, which also holds the four ratio markers
            // and the control point markers.
            return _patternLine.SeriesEventMarkers;
        }

        /// <summary>Internal.</summary>
        /// <exclude />
        override internal void _dispose()
        {
            // Each ratio marker is removed from the pattern line before being disposed. The null
            // checks let a second call, or a call on a tool that was never added, pass through
            // without touching the series.
            if (_xbRatioMarker != null)
            {
                _patternLine.SeriesEventMarkers.Remove(_xbRatioMarker);
                _xbRatioMarker.Dispose();
                _xbRatioMarker = null;
            }
            if (_xdRatioMarker != null)
            {
                _patternLine.SeriesEventMarkers.Remove(_xdRatioMarker);
                _xdRatioMarker.Dispose();
                _xdRatioMarker = null;
            }
            if (_acRatioMarker != null)
            {
                _patternLine.SeriesEventMarkers.Remove(_acRatioMarker);
                _acRatioMarker.Dispose();
                _acRatioMarker = null;
            }
            if (_bdRatioMarker != null)
            {
                _patternLine.SeriesEventMarkers.Remove(_bdRatioMarker);
                _bdRatioMarker.Dispose();
                _bdRatioMarker = null;
            }
            // Clear drops any remaining markers, such as those added through GetEventMarkers's list, before
            // the line itself is disposed.
            if (_patternLine != null)
            {
                _patternLine.SeriesEventMarkers.Clear();
                _view.FreeformPointLineSeries.Remove(_patternLine);
                _patternLine.Dispose();
                _patternLine = null;
            }
            if (_xdLine != null)
            {
                _view.FreeformPointLineSeries.Remove(_xdLine);
                _xdLine.Dispose();
                _xdLine = null;
            }
            if (_acLine != null)
            {
                _view.FreeformPointLineSeries.Remove(_acLine);
                _acLine.Dispose();
                _acLine = null;
            }
            if (_xabArea != null)
            {
                _view.PolygonSeries.Remove(_xabArea);
                _xabArea.Dispose();
                _xabArea = null;
            }
            if (_bcdArea != null)
            {
                _view.PolygonSeries.Remove(_bcdArea);
                _bcdArea.Dispose();
                _bcdArea = null;
            }
            // Base cleanup runs last, after every series this class added to _view is gone.
            base._dispose();
        }

        /// <summary>Internal.</summary>
        /// <exclude />
        override internal void _updateLayout()
        {
            // Redrawing goes through _beginConstruct, the same wrapper the property setters use
            // for their changes.
            _beginConstruct(() =>
            {
                UpdateVisuals();
            });
        }

        /// <summary>
        /// X, A, B, C and D are the horizontal positions, and Y, Y0, Y1, Y2 and Y3 are the matching
        /// prices. Points are rebuilt from X and A on every call, then B, C and D are appended only
        /// if their control point is visible. So the shape grows in step with the state that
        /// UpdateVisuals has set.
        /// </summary>
        void SetPoints(Double X, Double A, Double B, Double C, Double D, Double Y, Double Y0, Double Y1, Double Y2, Double Y3)
        {
            // Assigning a fresh two-point array drops any B, C or D left from an earlier call
            // before they are appended again.
            _patternLine.Points = new SeriesPoint[2] { new SeriesPoint(X, Y), new SeriesPoint(A, Y0) };
            if (_controlPoints[2].Visible == true)
            {
                _patternLine.AddPoints(new SeriesPoint[1] { new SeriesPoint(B, Y1) }, false);
                _xabArea.Points = new PointDouble2D[3] { new PointDouble2D(X, Y), new PointDouble2D(A, Y0), new PointDouble2D(B, Y1) };
                _xbRatioMarker.XValue = (X + B) / 2;
                _xbRatioMarker.YValue = (Y + Y1) / 2;
                // For example, with prices X=100, A=150 and B=120 this gives |120-150| / |150-100|
                // = 30/50 = 0.6.
                _xbRatioMarker.Label.Text = (Math.Abs(Y1 - Y0) / Math.Abs(Y0 - Y)).ToString(xwjxh.xbuyj(10118));
            }
            if (_controlPoints[3].Visible == true)
            {
                _patternLine.AddPoints(new SeriesPoint[1] { new SeriesPoint(C, Y2) }, false);
                // The A-C guide's coordinates are always refreshed, even though it stays hidden
                // until UpdateVisuals shows it in Drawing4D.
                _acLine.Points = new SeriesPoint[2] { new SeriesPoint(A, Y0), new SeriesPoint(C, Y2) };
                _acRatioMarker.XValue = (A + C) / 2;
                _acRatioMarker.YValue = (Y0 + Y2) / 2;
                // AC label = |BC| / |AB|. Continuing the example with C=140 gives |140-120| /
                // |120-150| = 20/30, about 0.667, placed midway along the A-C guide.
                _acRatioMarker.Label.Text = (Math.Abs(Y2 - Y1) / Math.Abs(Y1 - Y0)).ToString(xwjxh.xbuyj(10118));
            }
            if (_controlPoints[4].Visible == true)
            {
                _patternLine.AddPoints(new SeriesPoint[1] { new SeriesPoint(D, Y3) }, false);
                _xdLine.Points = new SeriesPoint[2] { new SeriesPoint(X, Y), new SeriesPoint(D, Y3) };
                _bcdArea.Points = new PointDouble2D[3] { new PointDouble2D(B, Y1), new PointDouble2D(C, Y2), new PointDouble2D(D, Y3) };
                _xdRatioMarker.XValue = (X + D) / 2;
                _xdRatioMarker.YValue = (Y + Y3) / 2;
                // XD label = |AD| / |XA|, placed midway along the dotted X-D guide.
                _xdRatioMarker.Label.Text = (Math.Abs(Y3 - Y0) / Math.Abs(Y0 - Y)).ToString(xwjxh.xbuyj(10118));
                _bdRatioMarker.XValue = (B + D) / 2;
                _bdRatioMarker.YValue = (Y1 + Y3) / 2;
                // BD label = |CD| / |BC|. With D=110 this gives |110-140| / |140-120| = 30/20 =
                // 1.5, and the XD label above gives |110-150| / 50 = 0.8.
                _bdRatioMarker.Label.Text = (Math.Abs(Y3 - Y2) / Math.Abs(Y2 - Y1)).ToString(xwjxh.xbuyj(10118));
            }
        }

        /// <summary>
        /// Snaps each control point's price to the chart data at its rounded horizontal index, then
        /// draws through SetPoints. ChartValues is read as one value per whole index, starting at
        /// 0.
        /// </summary>
        internal void SetDataMagnetic(Double[] ChartValues)
        {
            ControlPoint cp1 = _controlPoints[0];
            ControlPoint cp2 = _controlPoints[1];
            ControlPoint cp3 = _controlPoints[2];
            ControlPoint cp4 = _controlPoints[3];
            ControlPoint cp5 = _controlPoints[4];
            Double Y1 = cp1.Y;
            Double Y2 = cp2.Y;
            Double Y3 = cp3.Y;
            Double Y4 = cp4.Y;
            Double Y5 = cp5.Y;
            // With null data, every point keeps its own Y, which gives the same result as the
            // non-magnetic path.
            if (ChartValues != null)
            {
                // A point is snapped only if 0 <= X <= Length-1; otherwise it keeps its own Y.
                // With 10 values, X=8.6 rounds to index 9, but X=9.4 fails the check and is not
                // snapped. Math.Round uses banker's rounding here, so X=2.5 reads index 2.
                if (cp1.X >= 0 && cp1.X <= ChartValues.Length - 1)
                    Y1 = ChartValues[(int)Math.Round(cp1.X)];
                if (cp2.X >= 0 && cp2.X <= ChartValues.Length - 1)
                    Y2 = ChartValues[(int)Math.Round(cp2.X)];
                if (cp3.X >= 0 && cp3.X <= ChartValues.Length - 1)
                    Y3 = ChartValues[(int)Math.Round(cp3.X)];
                if (cp4.X >= 0 && cp4.X <= ChartValues.Length - 1)
                    Y4 = ChartValues[(int)Math.Round(cp4.X)];
                if (cp5.X >= 0 && cp5.X <= ChartValues.Length - 1)
                    Y5 = ChartValues[(int)Math.Round(cp5.X)];
            }
            SetPoints(cp1.X, cp2.X, cp3.X, cp4.X, cp5.X, Y1, Y2, Y3, Y4, Y5);
        }

        /// <summary>
        /// Gets or sets the color of the XABCD pattern lines.
        /// </summary>
        [Description("Gets or sets the color of the XABCD pattern lines.")]
        public Color LineColor
        {
            get { return _lineColor; }
            set
            {
                _lineColor = value;
                // The value is stored even before the series exist. The pattern line keeps its
                // current LineWidth while the guides are restyled at width 1, and the fill areas
                // are not recoloured.
                if (_patternLine != null && _xdLine != null && _acLine != null)
                    _beginConstruct(() =>
                    {
                        ElvaRo.WinForms.Trader.Routines.ChartRoutines.UpdateLineAndControlPointStyle(_patternLine, (float)LineWidth, value);
                        ElvaRo.WinForms.Trader.Routines.ChartRoutines.UpdateLineAndControlPointStyle(_xdLine, 1, value);
                        ElvaRo.WinForms.Trader.Routines.ChartRoutines.UpdateLineAndControlPointStyle(_acLine, 1, value);
                    });
            }
        }

        /// <summary>
        /// Gets or sets the width of the XABCD pattern line.
        /// </summary>
        [Description("Gets or sets the width of the XABCD pattern line.")]
        [DefaultValue(DefaultLineWidth)]
        public Double LineWidth
        {
            get { return _lineWidth; }
            set
            {
                _lineWidth = value;
                // Only the pattern line takes the new width; the dotted guides stay at 1.
                if (_patternLine != null)
                    _beginConstruct(() =>
                    {
                        ElvaRo.WinForms.Trader.Routines.ChartRoutines.UpdateLineAndControlPointStyle(_patternLine, (float)value, LineColor);
                    });
            }
        }

        /// <summary>
        /// Gets or sets the color of the XAB- and BCD-areas.
        /// </summary>
        [Description("Gets or sets the color of the XAB- and BCD-areas.")]
        public Color FillColor
        {
            get { return _fillColor; }
            set
            {
                _fillColor = value;
                if (_xabArea != null && _bcdArea != null)
                    _beginConstruct(() =>
                    {
                        _xabArea.Fill.Color = value;
                        _bcdArea.Fill.Color = value;
                    });
            }
        }

        /// <summary>
        /// Gets or sets the color of the labels
        /// </summary>
        [Description("Gets or sets the color of the labels")]
        public Color LabelColor
        {
            get { return _labelColor; }
            set
            {
                _labelColor = value;
                // This relies on the five control points existing whenever the markers do, which
                // holds because CreateSeries builds both. Both the ratio labels and the X to D
                // point labels are recoloured.
                if (_xbRatioMarker != null && _xdRatioMarker != null && _acRatioMarker != null && _bdRatioMarker != null)
                    _beginConstruct(() =>
                    {
                        _xbRatioMarker.Label.Color = value;
                        _xdRatioMarker.Label.Color = value;
                        _acRatioMarker.Label.Color = value;
                        _bdRatioMarker.Label.Color = value;
                        _controlPoints[0].SetLabelColor(value);
                        _controlPoints[1].SetLabelColor(value);
                        _controlPoints[2].SetLabelColor(value);
                        _controlPoints[3].SetLabelColor(value);
                        _controlPoints[4].SetLabelColor(value);
                    });
            }
        }

        /// <summary>
        /// When enabled, shows ratio values between various legs.
        /// </summary>
        [Description("When enabled, shows ratio values between various legs.")]
        [DefaultValue(true)]
        public Boolean ShowRatios
        {
            get { return _showRatios; }
            set
            {
                _showRatios = value;
                if (_xbRatioMarker != null && _xdRatioMarker != null && _acRatioMarker != null && _bdRatioMarker != null)
                    _beginConstruct(() =>
                    {
                        // This toggles only the label text. The markers themselves are switched on
                        // step by step by UpdateVisuals, so a ratio appears only when both allow
                        // it.
                        _xbRatioMarker.Label.Visible = value;
                        _xdRatioMarker.Label.Visible = value;
                        _acRatioMarker.Label.Visible = value;
                        _bdRatioMarker.Label.Visible = value;
                    });
            }
        }

        /// <summary>
        /// XABCD pattern's control points are attached to the
        /// nearest OHLC-data value in vertical direction.
        /// </summary>
        [Description("XABCD pattern's control points are attached to the nearest OHLC-data value in vertical direction.")]
        [DefaultValue(false)]
        public Boolean Magnetic
        {
            get { return _magnetic; }
            set
            {
                // Turning Magnetic on does not fetch any data itself. After the refresh, points
                // change only when SetDataMagnetic is called.
                _magnetic = value;
                if (_patternLine != null && _xdLine != null && _acLine != null)
                    _beginConstruct(() =>
                    {
                        // Refresh redraws through _updateLayout. When Magnetic is on, UpdateVisuals skips
                        // SetPoints.
                        Refresh();
                    });
            }
        }

        /// <summary>
        /// XABCD pattern is clipped outside the main segment,
        /// and not shown on segment indicators.
        /// </summary>
        [Description("XABCD pattern is clipped outside the main segment, and not shown on segment indicators.")]
        [DefaultValue(false)]
        public Boolean LimitYToStackSegment
        {
            get { return _limitYToStackSegment; }
            set
            {
                _limitYToStackSegment = value;
                // Whenever these checks pass, the same five series are updated as in CreateSeries.
                if (_patternLine != null && _xdLine != null && _acRatioMarker != null && _xabArea != null && _bcdArea != null)
                    _beginConstruct(() =>
                    {
                        FreeformPointLineSeries pattern = _patternLine;
                        FreeformPointLineSeries xd = _xdLine;
                        FreeformPointLineSeries ac = _acLine;
                        Boolean ls = _xabArea.LimitYToStackSegment = _bcdArea.LimitYToStackSegment = value;
                        ac.LimitYToStackSegment = ls;
                        xd.LimitYToStackSegment = ls;
                        pattern.LimitYToStackSegment = ls;
                    });
            }
        }

        /// <summary>
        /// Sets visibility for the current drawing state, then positions everything. Later states
        /// turn on more control points, labels, areas, guides and ratio markers. This method only
        /// ever switches the areas, guides and ratio markers on; it never hides them again. A state
        /// not listed here leaves visibility unchanged.
        /// </summary>
        void UpdateVisuals()
        {
            ControlPoint cp1 = _controlPoints[0];
            ControlPoint cp2 = _controlPoints[1];
            ControlPoint cp3 = _controlPoints[2];
            ControlPoint cp4 = _controlPoints[3];
            ControlPoint cp5 = _controlPoints[4];
            // In Start, all five points are hidden, so SetPoints draws just the X-A pair. Their
            // coordinates are still set, but no later point is appended.
            if (_state == DrawingToolState.Start)
            {
                cp1.Visible = false;
                cp2.Visible = false;
                cp3.Visible = false;
                cp4.Visible = false;
                cp5.Visible = false;
            }
            else if (_state == DrawingToolState.Resizing)
            {
                // While the first leg is dragged out, only X and A are shown, together with their
                // labels.
                cp1.Visible = true;
                cp2.Visible = true;
                cp3.Visible = false;
                cp4.Visible = false;
                cp5.Visible = false;
                cp1._marker.Label.Visible = true;
                cp2._marker.Label.Visible = true;
            }
            else if (_state == DrawingToolState.Drawing3D)
            {
                // Placing B shows its label, the XAB triangle and the XB ratio.
                cp1.Visible = true;
                cp2.Visible = true;
                cp3.Visible = true;
                cp4.Visible = false;
                cp5.Visible = false;
                cp3._marker.Label.Visible = true;
                _xabArea.Visible = true;
                _xbRatioMarker.Visible = true;
            }
            else if (_state == DrawingToolState.Drawing4D)
            {
                // Placing C shows its label, the A-C guide and the AC ratio.
                cp1.Visible = true;
                cp2.Visible = true;
                cp3.Visible = true;
                cp4.Visible = true;
                cp5.Visible = false;
                cp4._marker.Label.Visible = true;
                _acLine.Visible = true;
                _acRatioMarker.Visible = true;
            }
            else if (_state == DrawingToolState.Drawing5D)
            {
                // Placing D completes the shape: its label, the BCD triangle, the X-D guide and
                // both the XD and BD ratios.
                cp1.Visible = true;
                cp2.Visible = true;
                cp3.Visible = true;
                cp4.Visible = true;
                cp5.Visible = true;
                cp5._marker.Label.Visible = true;
                _bcdArea.Visible = true;
                _xdLine.Visible = true;
                _xdRatioMarker.Visible = true;
                _bdRatioMarker.Visible = true;
            }
            // When Magnetic is on, the points are expected to come from SetDataMagnetic with price data
            // instead of the raw control point Y values.
            if (!Magnetic)
                SetPoints(cp1.X, cp2.X, cp3.X, cp4.X, cp5.X, cp1.Y, cp2.Y, cp3.Y, cp4.Y, cp5.Y);
            // Runs in both magnetic and non-magnetic modes, after any point changes.
            Update(DrawingToolsUpdateFlags.Calculations);
        }

        void Refresh()
        {
            // Goes through _updateLayout, so the redraw uses the same UpdateVisuals path and the
            // same _beginConstruct wrapper as any other layout pass.
            _updateLayout();
        }
    }
}
