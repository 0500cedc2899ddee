/*
 * Draws a chart tool made of a sloped upper line, a flat lower line at a stored level, and a
 * filled quadrilateral between them, all steered by four handles. ConfigureForTrader picks the
 * axes and builds the series and handles, and ResetDrawingTool tears them down again.
 * SetDisplayPoints shows handles by drawing phase, works out which handle moved, and has
 * UpdatePoints rebuild the geometry and write the handles back into a consistent layout.
 * UpdateMagneticMode runs the same rebuild with the upper ends snapped to per-bar values. The
 * property callbacks push style changes into the live series and do nothing while the series are
 * absent.
 */
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using System;
using ElvaRo.WPF.Charting;
namespace ElvaRo.WPF.Trader.DrawingTools
{
    /// <summary>Flat Top/Bottom is a tool that can be used to highlight consolidation areas on charts. Flat Top/Bottom is a Polyline defined by 4 points. The lines starting points may be at same/different level, even ending points may be at same/different level. Colored (with FillColor property you can set color) area is formed between the starting points and the ending points, so there should be at least two data points visible on the area between the starting points and the ending points. In addition the end points which are visible should reside at different level. Flat Top/Bottom can be thought as having upper and lower line. The end points consist of two points for upper line ((x1,y1), (y1,y2), and two point for lower line x1,y3), (x2,y4).</summary>
    public class FlatTopBottom : DrawingTool
    {
        /// <summary>
        /// The three chart series exist only between CreateSeries and ResetDrawingTool; every
        /// property callback checks all three for null before touching them.
        /// </summary>
        internal PolygonSeries _fillArea;
        internal FreeformPointLineSeries _upperLine;
        internal FreeformPointLineSeries _lowerLine;
        /// <summary>
        /// _level is the Y shared by the lower line and handles 2 and 3, while _startX and _endX
        /// are the X of the handle pairs 0/2 and 1/3; SetDisplayPoints compares the handles against
        /// these stored values to tell which one of each pair was dragged.
        /// </summary>
        internal double _level;
        internal double _startX;
        internal double _endX;
        /// <summary>
        /// Used both as the registered metadata default and in the DefaultValue attribute, so the
        /// two agree.
        /// </summary>
        private const double LineWidthDefaultValue = 2d;
        /// <summary>Gets or sets the color of the Flat Top/Bottom lines.</summary>
       [Description("Gets or sets the color of the Flat Top/Bottom lines.")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }
        /// <summary>Gets or sets the width of the Flat Top/Bottom lines.</summary>
       [Description("Gets or sets the width of the Flat Top/Bottom lines.")]
       [DefaultValue(LineWidthDefaultValue)]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }
        /// <summary>Gets or sets the color of the Flat Top/Bottom's colored area.</summary>
        [Description("Gets or sets the color of the Flat Top/Bottom's colored area.")]
      public Color FillColor
        {
            get { return (Color)GetValue(FillColorProperty); }
            set { SetValue(FillColorProperty, value); }
        }
       /// <summary>Determines whether the area between the two lines is colored or not. Use FillColor to set the color for the area.</summary>
        [Description("Determines whether the area between the two lines is colored or not. Use FillColor to set the color for the area.")]
        [DefaultValue(true)]
        public bool FillEnabled
        {
            get { return (bool)GetValue(FillEnabledProperty); }
            set { SetValue(FillEnabledProperty, value); }
        }
       /// <summary>Gets or sets whether the two lines extend to the edge of the chart.</summary>
        [Description("Gets or sets whether the two lines extend to the edge of the chart.")]
        [DefaultValue(false)]
        public bool ExtendLines
        {
            get { return (bool)GetValue(ExtendLinesProperty); }
            set { SetValue(ExtendLinesProperty, value); }
        }
       /// <summary>Flat Top/Bottom control points are attached to the nearest OHLC-data value in vertical direction.</summary>
        [Description("Flat Top/Bottom control points are attached to the nearest OHLC-data value in vertical direction.")]
        [DefaultValue(false)]
        public bool Magnetic
        {
            get { return (bool)GetValue(MagneticProperty); }
            set { SetValue(MagneticProperty, value); }
        }
        /// <summary>Flat Top/Bottom is clipped outside the main segment, and not shown on segment indicators.</summary>
        [Description("Flat Top/Bottom is clipped outside the main segment, and not shown on segment indicators.")]
        [DefaultValue(false)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }
      /// <summary>Dependency Property for <see cref="LineColor"/> Property.</summary>
        public static readonly
            DependencyProperty LineColorProperty =
            DependencyProperty.Register(
            "LineColor",
            typeof(Color), typeof(FlatTopBottom),
            new PropertyMetadata(
                Definitions.AppearanceSettings.LineSeriesColor,
                new PropertyChangedCallback(OnLineColorChanged)));
        private static void OnLineColorChanged(
            DependencyObject obj,
            DependencyPropertyChangedEventArgs e)
        {
            FlatTopBottom theFlatTopBottom = (FlatTopBottom)obj;
            // Returns when the series are absent, that is before ConfigureForTrader has run or
            // after ResetDrawingTool has nulled them; the handles are indexed only past this
            // guard.
            if (theFlatTopBottom._upperLine == null || theFlatTopBottom._lowerLine == null || theFlatTopBottom._fillArea == null)
                return;
            theFlatTopBottom.PerformToolAction(
               delegate()
               {
                     // Handles use the line's RGB with the alpha from Definitions.defaultAlpha, not the
                     // alpha of the chosen color.
                     theFlatTopBottom.ControlPoints[0].eventMarker.Symbol.Color1 = System.Windows.Media.Color.FromArgb(Definitions.defaultAlpha, ((Color)e.NewValue).R, ((Color)e.NewValue).G, ((Color)e.NewValue).B);
                       theFlatTopBottom.ControlPoints[1].eventMarker.Symbol.Color1 = System.Windows.Media.Color.FromArgb(Definitions.defaultAlpha, ((Color)e.NewValue).R, ((Color)e.NewValue).G, ((Color)e.NewValue).B);                      
                       theFlatTopBottom.ControlPoints[2].eventMarker.Symbol.Color1 = System.Windows.Media.Color.FromArgb(Definitions.defaultAlpha, ((Color)e.NewValue).R, ((Color)e.NewValue).G, ((Color)e.NewValue).B);                      
                       theFlatTopBottom.ControlPoints[3].eventMarker.Symbol.Color1 = System.Windows.Media.Color.FromArgb(Definitions.defaultAlpha, ((Color)e.NewValue).R, ((Color)e.NewValue).G, ((Color)e.NewValue).B);                      
                      // The two lines take the chosen color unchanged, alpha included, unlike the
                      // handles above.
                      theFlatTopBottom._upperLine.LineStyle.Color = (Color)e.NewValue;
                       theFlatTopBottom._lowerLine.LineStyle.Color = (Color)e.NewValue;                                        
               });
        }
       /// <summary>Dependency Property for <see cref="LineWidth"/> Property.</summary>
        public static readonly
            DependencyProperty LineWidthProperty =
            DependencyProperty.Register(
            "LineWidth",
            typeof(double), typeof(FlatTopBottom),
            new PropertyMetadata(
                LineWidthDefaultValue,
                new PropertyChangedCallback(OnLineWidthChanged)));
        private static void OnLineWidthChanged(
            DependencyObject obj,
            DependencyPropertyChangedEventArgs e)
        {
            FlatTopBottom theFlatTopBottom = (FlatTopBottom)obj;
            if (theFlatTopBottom._upperLine == null || theFlatTopBottom._lowerLine == null || theFlatTopBottom._fillArea == null)
                return;
            theFlatTopBottom.PerformToolAction(
               delegate()
               {
                     // Each handle is drawn 2 units larger than the line in both directions so it
                     // stays visible over the line; a width of 2 gives 4 by 4 handles.
                     theFlatTopBottom.ControlPoints[0].eventMarker.Symbol.Width = theFlatTopBottom.ControlPoints[0].eventMarker.Symbol.Height = (double)e.NewValue + 2d;
                     theFlatTopBottom.ControlPoints[1].eventMarker.Symbol.Width = theFlatTopBottom.ControlPoints[1].eventMarker.Symbol.Height = (double)e.NewValue + 2d;
                    theFlatTopBottom.ControlPoints[2].eventMarker.Symbol.Width = theFlatTopBottom.ControlPoints[2].eventMarker.Symbol.Height = (double)e.NewValue + 2d;
                    theFlatTopBottom.ControlPoints[3].eventMarker.Symbol.Width = theFlatTopBottom.ControlPoints[3].eventMarker.Symbol.Height = (double)e.NewValue + 2d;
                      // The fill polygon has no border, so only the two lines take the width.
                      theFlatTopBottom._upperLine.LineStyle.Width = (double)e.NewValue;
                       theFlatTopBottom._lowerLine.LineStyle.Width = (double)e.NewValue;          
               });
        }
       /// <summary>Dependency Property for <see cref="FillColor"/> Property.</summary>
        public static readonly
            DependencyProperty FillColorProperty =
            DependencyProperty.Register(
            "FillColor",
            typeof(Color), typeof(FlatTopBottom),
            new PropertyMetadata(
                Definitions.AppearanceSettings.DrawingToolFillColor,
                new PropertyChangedCallback(OnFillColorChanged)));
        private static void OnFillColorChanged(
            DependencyObject obj,
            DependencyPropertyChangedEventArgs e)
        {
            FlatTopBottom theFlatTopBottom = (FlatTopBottom)obj;
            if (theFlatTopBottom._upperLine == null || theFlatTopBottom._lowerLine == null || theFlatTopBottom._fillArea == null)
                return;
            theFlatTopBottom.PerformToolAction(
               delegate()
               {
                     theFlatTopBottom._fillArea.Fill.Color = (Color)e.NewValue;
               });
        }
       /// <summary>Dependency Property for <see cref="FillEnabled"/> Property.</summary>
        public static readonly
            DependencyProperty FillEnabledProperty =
            DependencyProperty.Register(
            "FillEnabled",
            typeof(bool), typeof(FlatTopBottom),
            new PropertyMetadata(
                true,
                new PropertyChangedCallback(OnFillEnabledChanged)));
        private static void OnFillEnabledChanged(
            DependencyObject obj,
            DependencyPropertyChangedEventArgs e)
        {
            FlatTopBottom theFlatTopBottom = (FlatTopBottom)obj;
            if (theFlatTopBottom._upperLine == null || theFlatTopBottom._lowerLine == null || theFlatTopBottom._fillArea == null)
                return;
            theFlatTopBottom.PerformToolAction(
               delegate()
               {
                     // UpdatePoints also sets this visibility once drawing is past the first two
                     // phases, and there it hides the fill when start and end X are equal; its
                     // next run overrides what is set here.
                     theFlatTopBottom._fillArea.Visible = (bool)e.NewValue;
               });
        }
       /// <summary>Dependency Property for <see cref="ExtendLines"/> Property.</summary>
        public static readonly
            DependencyProperty ExtendLinesProperty =
            DependencyProperty.Register(
            "ExtendLines",
            typeof(bool), typeof(FlatTopBottom),
            new PropertyMetadata(
                false,
                new PropertyChangedCallback(OnExtendLinesChanged)));
       /// <summary>Dependency Property for <see cref="Magnetic"/> Property.</summary>
        public static readonly
            DependencyProperty MagneticProperty =
            DependencyProperty.Register(
            "Magnetic",
            typeof(bool), typeof(FlatTopBottom),
            new PropertyMetadata(
                false,
                new PropertyChangedCallback(OnMagneticChanged)));
       /// <summary>Dependency Property for <see cref="LimitYToStackSegment"/> Property.</summary>
        public static readonly
            DependencyProperty LimitYToStackSegmentProperty =
            DependencyProperty.Register(
            "LimitYToStackSegment",
            typeof(bool), typeof(FlatTopBottom),
            new PropertyMetadata(
                false,
                new PropertyChangedCallback(OnLimitYToStackSegmentChanged)));
        private static void OnLimitYToStackSegmentChanged(
            DependencyObject obj,
            DependencyPropertyChangedEventArgs e)
        {
            FlatTopBottom theFlatTopBottom = (FlatTopBottom)obj;
            if (theFlatTopBottom._upperLine == null || theFlatTopBottom._lowerLine == null || theFlatTopBottom._fillArea == null)
                return;
            theFlatTopBottom.PerformToolAction(
               delegate()
               {
                    // One chained assignment gives all three series the same clipping flag.
                    theFlatTopBottom._lowerLine.LimitYToStackSegment = theFlatTopBottom._upperLine.LimitYToStackSegment = theFlatTopBottom._fillArea.LimitYToStackSegment = (bool)e.NewValue;
               });
        }
       /// <summary>Initializes a new instance of the <see cref="FlatTopBottom"/> class.</summary>
        public FlatTopBottom()
        {
            // Any callback these setters raise hits the null guard, because the series are built
            // later; CreateSeries reads LineColor, FillColor and LineWidth directly when it styles
            // them.
            LineColor = Definitions.AppearanceSettings.LineSeriesColor;
            FillColor = Definitions.AppearanceSettings.DrawingToolFillColor;
        }
        /// <summary>
        /// Builds the two line series and the fill polygon, hidden and kept out of auto-fit, then
        /// the four handles; ControlPoints index order 0 to 3 is relied on by every callback and by
        /// UpdatePoints.
        /// </summary>
        private void CreateSeries()
        {
            //===============
            // initialize lines
            //===============
            _upperLine = new FreeformPointLineSeries(_chart, _axisX, _axisY);
            // Each series is tagged with its owning tool, kept out of user interaction, the legend
            // and auto-fit, and starts hidden; SetDisplayPoints shows the lines and UpdatePoints
            // shows the fill.
            _upperLine.Tag = this;
            _upperLine.AllowUserInteraction = false;
            _upperLine.ShowInLegendBox = false;
            _upperLine.IncludeInAutoFit = false;
            _upperLine.Visible = false;
            _chart.FreeformPointLineSeries.Add(_upperLine);

            _lowerLine = new FreeformPointLineSeries(_chart, _axisX, _axisY);
            _lowerLine.Tag = this;
            _lowerLine.AllowUserInteraction = false;
            _lowerLine.ShowInLegendBox = false;
            _lowerLine.IncludeInAutoFit = false;
            _lowerLine.Visible = false;
            _chart.FreeformPointLineSeries.Add(_lowerLine);
            // CreateSeries copies the current clipping flag in itself, because the callback for
            // that property returns early while the series are null.
            _upperLine.LimitYToStackSegment = _lowerLine.LimitYToStackSegment = LimitYToStackSegment;
            _fillArea = new PolygonSeries(_chart, _axisX, _axisY);
            _fillArea.Tag = this;
            _fillArea.AllowUserInteraction = false;
            _fillArea.BorderVisible = false;
            _fillArea.Fill.GradientFill = GradientFill.Solid;
            _fillArea.Fill.Color = FillColor;
            // When the upper line crosses the level between its two ends, the four fill points
            // form a self-crossing shape, so intersections are allowed.
            _fillArea.IntersectionsAllowed = true;
            _fillArea.ShowInLegendBox = false;
            _fillArea.IncludeInAutoFit = false;
            _fillArea.Visible = false;
            _fillArea.LimitYToStackSegment = LimitYToStackSegment;
            _chart.PolygonSeries.Add(_fillArea);
            //===============
            // initialize control points
            //===============

            ControlPoint cp = new ControlPoint();
            // All four handles are bound to the upper line series, the same series whose markers
            // GenerateMarkers returns.
            cp.Init(this, _upperLine);
            ControlPoint cp1 = new ControlPoint();
            cp1.Init(this, _upperLine);
            ControlPoint cp2 = new ControlPoint();
            cp2.Init(this, _upperLine);
            ControlPoint cp3 = new ControlPoint();
            cp3.Init(this, _upperLine);
            // The insertion order fixes the indexes: 0 and 1 are the upper line's start and end, 2
            // and 3 the lower line's start and end.
            ControlPoints.Add(cp);
            ControlPoints.Add(cp1);
            ControlPoints.Add(cp2);
            ControlPoints.Add(cp3);
            {
                // Both lines take the same width and color, matching what OnLineColorChanged and
                // OnLineWidthChanged later apply to each.
                ChartRoutines.UpdateLineAndControlPointStyle(
                    _upperLine,
                    (float)LineWidth, LineColor);
                ChartRoutines.UpdateLineAndControlPointStyle(
                    _lowerLine,
                    (float)LineWidth, LineColor);

            }
        }
        /// <summary>
        /// The base setup runs first, and the axes are assigned before CreateSeries because the
        /// series constructors take _axisX and _axisY.
        /// </summary>
        internal override void ConfigureForTrader(TradingChart chart)
        {
            base.ConfigureForTrader(chart);
            _axisX = _trader.xAxisMain;
            _axisY = _trader.TraderYAxisFromDrawingTool(this);
            CreateSeries();
        }

        internal override List<SeriesEventMarker> GenerateMarkers()
        {
            // The handle markers all sit on the upper line, since every ControlPoint was
            // initialized against it.
            return _upperLine.SeriesEventMarkers;
        }

       internal override void ResetDrawingTool()
       {
          // Each series is removed from the chart, disposed and nulled in turn; nulling it makes
          // later property callbacks return early instead of touching a disposed series.
          if (_fillArea != null)
          {
             _chart.PolygonSeries.Remove(_fillArea);
             _fillArea.Dispose();
             _fillArea = null;
          }

          if (_upperLine != null)
          {
             // The upper line alone carries the handle markers, so they are cleared before the
             // series is disposed.
             _upperLine.SeriesEventMarkers.Clear();
             _chart.FreeformPointLineSeries.Remove(_upperLine);
             _upperLine.Dispose();
             _upperLine = null;
          }

          if (_lowerLine != null)
          {
             _chart.FreeformPointLineSeries.Remove(_lowerLine);
             _lowerLine.Dispose();
             _lowerLine = null;
          }

          // The base reset runs last, after this tool's own series are gone.
          base.ResetDrawingTool();
       }
        /// <summary>
        /// Sets handle visibility by state, then rebuilds the geometry from the handles, all inside
        /// PerformToolAction.
        /// </summary>
        internal override void SetDisplayPoints()
        {
            PerformToolAction(delegate()
            {
                // Indexes 0 to 3 must exist here, which CreateSeries ensures by adding four
                // handles.
                ControlPoint firstCp = ControlPoints[0];
                ControlPoint secondCp = ControlPoints[1];
                ControlPoint thirdCp = ControlPoints[2];
                ControlPoint fourthCp = ControlPoints[3];
                // While the first click is in progress no handle is shown; after two points only
                // the upper pair is shown; in every later phase all four are shown.
                if (_drawinPhase == UserInputState.FIRST_LEFT_MOUSE)
                {
                    firstCp.Visible = false;
                    secondCp.Visible = false;
                    thirdCp.Visible = false;
                    fourthCp.Visible = false;
                }
                else if (_drawinPhase == UserInputState.SENT_TWO_POINTS)
                {
                    firstCp.Visible = true;
                    secondCp.Visible = true;
                    thirdCp.Visible = false;
                    fourthCp.Visible = false;
                    _upperLine.Visible = true;
                    _lowerLine.Visible = true;
                }
                else
                {
                    firstCp.Visible = true;
                    secondCp.Visible = true;
                    thirdCp.Visible = true;
                    fourthCp.Visible = true;
                }
                // Nothing is rebuilt while the two upper handles still coincide, for example right
                // after the first click.
                if (firstCp.X != secondCp.X || firstCp.Y != secondCp.Y)
                {
                    // A lower handle whose Y still equals the stored level has not moved, so the
                    // other one's Y becomes the level: with _level 100, handle 2 at 100 and handle
                    // 3 dragged to 95, the level becomes 95.
                    _level = thirdCp.Y != _level ? thirdCp.Y : fourthCp.Y;
                    // The start X follows whichever of handles 0 and 2 moved, and the end X
                    // whichever of 1 and 3, so dragging either handle of a pair moves both.
                    _startX = firstCp.X != _startX ? firstCp.X : thirdCp.X;
                    _endX = secondCp.X != _endX ? secondCp.X : fourthCp.X;
                    // When Magnetic is set, the points are not placed here; UpdateMagneticMode places them from
                    // snapped values after the Calculations update.
                    if (!Magnetic)
                    {
                        UpdatePoints(_startX, _endX, firstCp.Y, secondCp.Y, _level);
                    }
                    // The Calculations update runs in both modes; with Magnetic set, it is what
                    // leads to UpdateMagneticMode supplying the point positions.
                    Update(DrawingToolsUpdateFlags.Calculations);
                }
            });
        }
        /// <summary>
        /// Rebuilds both lines and the fill from an upper segment and a level, then writes the
        /// handles back so that pairs share X and both lower handles sit on levelY;
        /// SetDisplayPoints relies on that layout on its next run.
        /// </summary>
        void UpdatePoints(double startX, double endX, double startY, double endY, double levelY)
        {
            // The slope and intercept describe the upper line so it can be extended; from (10, 50)
            // to (20, 60) the slope is 1 and the intercept 40.
            double slope = (endY - startY) / (endX - startX);
            double intercept = startY - slope * startX;
            double lowerStartY = levelY;
            double lowerEndY = levelY;
            // Right after the first two points, the lower line copies the upper line's Ys and lies
            // on it until a level is placed.
            if (_drawinPhase == UserInputState.SENT_TWO_POINTS)
            {
                lowerStartY = startY;
                lowerEndY = endY;
            }
            if (ExtendLines)
            {
                // The extended end is placed 100 units past the axis maximum, beyond the right
                // edge; with a maximum of 200 it is at X 300, where the example line above gives Y
                // 300 + 40 = 340.
                double extendedX = _axisX.Maximum + 100;
                // The line is extended from whichever given point has the smaller X, so it always
                // runs rightward toward extendedX.
                if (startX < endX)
                {
                    _fillArea.Points = new PointDouble2D[] { new PointDouble2D(startX, startY), new PointDouble2D(extendedX, slope * (extendedX) + intercept), new PointDouble2D(extendedX, lowerStartY), new PointDouble2D(startX, lowerEndY) };
                    _upperLine.Points = new SeriesPoint[] { new SeriesPoint(startX, startY), new SeriesPoint(extendedX, slope * (extendedX) + intercept) };
                    _lowerLine.Points = new SeriesPoint[] { new SeriesPoint(startX, lowerStartY), new SeriesPoint(extendedX, lowerEndY) };
                }
                else
                {
                    _fillArea.Points = new PointDouble2D[] { new PointDouble2D(endX, endY), new PointDouble2D(extendedX, slope * (extendedX) + intercept), new PointDouble2D(extendedX, lowerStartY), new PointDouble2D(endX, lowerEndY) };
                    _upperLine.Points = new SeriesPoint[] { new SeriesPoint(endX, endY), new SeriesPoint(extendedX, slope * (extendedX) + intercept) };
                    _lowerLine.Points = new SeriesPoint[] { new SeriesPoint(extendedX, lowerStartY), new SeriesPoint(endX, lowerEndY) };
                }
            }
            else
            {
                // The fill points run along the upper line from start to end, down to the lower
                // line, and back along it to the start.
                _fillArea.Points = new PointDouble2D[] { new PointDouble2D(startX, startY), new PointDouble2D(endX, endY), new PointDouble2D(endX, lowerStartY), new PointDouble2D(startX, lowerEndY) };
                _upperLine.Points = new SeriesPoint[] { new SeriesPoint(startX, startY), new SeriesPoint(endX, endY) };
                _lowerLine.Points = new SeriesPoint[] { new SeriesPoint(startX, lowerStartY), new SeriesPoint(endX, lowerEndY) };               
            }
            // Fill visibility is managed here only once both upper points and the level are
            // placed, and a zero-width span hides the fill even when FillEnabled is true.
            if (_drawinPhase != UserInputState.FIRST_LEFT_MOUSE && _drawinPhase != UserInputState.SENT_TWO_POINTS)
            {
                _fillArea.Visible = FillEnabled && !(startX == endX);              
            }
            // The handles take the unextended start and end X, so with ExtendLines the handles
            // stay put while the lines run past them.
            ControlPoints[0].X = startX;
            ControlPoints[0].Y = startY;
            ControlPoints[1].X = endX;
            ControlPoints[1].Y = endY;
            ControlPoints[2].X = startX;
            ControlPoints[2].Y = levelY;
            ControlPoints[3].X = endX;
            ControlPoints[3].Y = levelY;
        }
        /// <summary>
        /// Rebuilds with the upper line's ends snapped to the entries of values at the start and
        /// end X, taken as bar indexes; the level is not snapped.
        /// </summary>
        internal void UpdateMagneticMode(double[] values)
        {
            ControlPoint cp1 = ControlPoints[0];
            ControlPoint cp2 = ControlPoints[1];
            // Each end keeps its handle's current Y when values is null or when its X lies outside
            // the array.
            double y1 = cp1.Y;
            double y2 = cp2.Y;
            if (values != null)
            {
                // The range check and the index both use the stored X, rounded to the nearest bar.
                if (_startX >= 0 && _startX <= values.Length - 1)
                {
                    y1 = values[(int)Math.Round(_startX)];
                }
                if (_endX >= 0 && _endX <= values.Length - 1)
                {
                    y2 = values[(int)Math.Round(_endX)];
                }
            }
            // The stored X values and level are reused unchanged, so only the upper Ys differ from
            // the last plain rebuild.
            UpdatePoints(_startX, _endX, y1, y2, _level);
        }
        private static void OnExtendLinesChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            FlatTopBottom theFlatTopBottom = (FlatTopBottom)obj;
            if (theFlatTopBottom._upperLine == null || theFlatTopBottom._lowerLine == null || theFlatTopBottom._fillArea == null)
                return;
            // Switching extension changes only the geometry, so a full rebuild through
            // SetDisplayPoints applies it.
            theFlatTopBottom.SetDisplayPoints();
        }
        private static void OnMagneticChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            FlatTopBottom theFlatTopBottom = (FlatTopBottom)obj;
            if (theFlatTopBottom._upperLine == null || theFlatTopBottom._lowerLine == null || theFlatTopBottom._fillArea == null)
                return;
            // A full rebuild lets the next pass place the points either directly or from snapped
            // values, according to the new setting.
            theFlatTopBottom.SetDisplayPoints();
        }
    }
}
