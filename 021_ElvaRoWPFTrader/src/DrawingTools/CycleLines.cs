/*
 * Draws a repeating time-cycle pattern on a trading chart. Two control points set one X interval,
 * and vertical lines repeat that interval CycleCount times with a shaded rectangle behind them.
 * ConfigureForTrader picks the axes and calls CreateLines, which builds a hidden carrier line
 * holding both control points, plus the fill polygon. When the control points move,
 * OnControlPointChangedInternal creates the vertical line series on first use and afterwards only
 * repositions them through UpdateCycleLines. The property callbacks restyle or rebuild the
 * existing series and do nothing until the carrier line and polygon exist; ResetDrawingTool
 * removes and disposes everything.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.Trader.DrawingTools
{
    /// <summary>
    /// Displays cycle lines, which consist of duplications of range specified with 2 control points.
    /// </summary>
    public class CycleLines : DrawingTool
    {
        /// <summary>
        /// Number of intervals drawn. The tool draws one more vertical line than this, because each
        /// interval needs a line at both ends.
        /// </summary>
        public static readonly DependencyProperty CycleCountProperty =
            DependencyProperty.Register(nameof(CycleCount), typeof(int), typeof(CycleLines), new PropertyMetadata(defaultValue: 12, propertyChangedCallback: OnCycleCountChanged));
        public static readonly DependencyProperty LineColorProperty =
            DependencyProperty.Register(nameof(LineColor), typeof(Color), typeof(CycleLines), new PropertyMetadata(defaultValue: Definitions.AppearanceSettings.LineSeriesColor, CycleLines.OnLineColorChanged));
        public static readonly DependencyProperty LineWidthProperty =
            DependencyProperty.Register(nameof(LineWidth), typeof(double), typeof(CycleLines), new PropertyMetadata(defaultValue: 2d, CycleLines.OnLineWidthChanged));
        public static readonly DependencyProperty FillEnabledProperty =
            DependencyProperty.Register(nameof(FillEnabled), typeof(bool), typeof(CycleLines), new PropertyMetadata(defaultValue: true, CycleLines.OnFillEnabledChanged));
        public static readonly DependencyProperty FillColorProperty =
            DependencyProperty.Register(nameof(FillColor), typeof(Color), typeof(CycleLines), new PropertyMetadata(defaultValue: Definitions.AppearanceSettings.DrawingToolFillColor, CycleLines.OnFillColorChanged));
        public static readonly DependencyProperty LimitYToStackSegmentProperty =
            DependencyProperty.Register(nameof(LimitYToStackSegment), typeof(bool), typeof(CycleLines), new PropertyMetadata(defaultValue: true, CycleLines.OnLimitYToStackSegmentChanged));

        /// <summary>
        /// Gets or sets the number of visible cycles.
        /// </summary>
        [Description("Gets or sets the number of visible cycles.")]
        [DefaultValue(typeof(int), "12")]
        public int CycleCount
        {
            get { return (int)GetValue(CycleCountProperty); }
            set { SetValue(CycleCountProperty, value); }
        }

        /// <summary>
        /// Gets or sets the color of the cycle lines..
        /// </summary>
        [Description("Gets or sets the color of the cycle lines..")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the width of the cycle lines.
        /// </summary>
        [Description("Gets or sets the width of the cycle lines.")]
        [DefaultValue(2d)]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the area between the cycle lines are colored.
        /// </summary>
        [Description("Gets or sets whether the area between the cycle lines are colored.")]
        [DefaultValue(true)]
        public bool FillEnabled
        {
            get { return (bool)GetValue(FillEnabledProperty); }
            set { SetValue(FillEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets the color of the area between the cycle lines.
        /// </summary>
        [Description("Gets or sets the color of the area between the cycle lines.")]
        public Color FillColor
        {
            get { return (Color)GetValue(FillColorProperty); }
            set { SetValue(FillColorProperty, value); }
        }

        /// <summary>
        /// Cycle lines are clipped outside the main segment, and not shown on segment indicators.
        /// </summary>
        [Description("Cycle lines are clipped outside the main segment, and not shown on segment indicators.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        /// <summary>
        /// Rebuilds every vertical line series, because the number of series depends on the count.
        /// </summary>
        private static void OnCycleCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CycleLines cycleLines = (CycleLines)d;
            // mainLine and fillArea are null before ConfigureForTrader and after ResetDrawingTool.
            // The callback returns early then, so a value below 1 set at those times is kept as it
            // is.
            if (cycleLines.mainLine == null || cycleLines.fillArea == null)
            {
                return;
            }
            // Setting CycleCount to 1 raises this callback again, which rebuilds the lines for 1.
            // The outer call then rebuilds them once more with the clamped count.
            if ((int)e.NewValue < 1)
            {
                cycleLines.CycleCount = 1;
            }
            cycleLines.PerformToolAction(() =>
            {
                cycleLines.CreateCycleLines();
            });
        }

        private static void OnLineColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CycleLines cycleLines = (CycleLines)d;
            if (cycleLines.mainLine == null || cycleLines.fillArea == null)
            {
                return;
            }
            cycleLines.PerformToolAction(() =>
            {
                // The shared routine gets the current width alongside the new color; the vertical
                // lines below only take the color.
                ChartRoutines.UpdateLineAndControlPointStyle(cycleLines.mainLine, cycleLines.LineWidth, (Color)e.NewValue);
                foreach (var lineSeries in cycleLines.minorLines)
                {
                    lineSeries.LineStyle.Color = (Color)e.NewValue;
                }
            });
        }

        private static void OnLineWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CycleLines cycleLines = (CycleLines)d;
            if (cycleLines.mainLine == null || cycleLines.fillArea == null)
            {
                return;
            }
            cycleLines.PerformToolAction(() =>
            {
                // The shared routine gets the new width alongside the current color; the vertical
                // lines below only take the width.
                ChartRoutines.UpdateLineAndControlPointStyle(cycleLines.mainLine, (double)e.NewValue, cycleLines.LineColor);
                for (int i = 0; i < cycleLines.minorLines.Count; i++)
                {
                    cycleLines.minorLines[i].LineStyle.Width = (double)e.NewValue;
                }
            });
        }

        private static void OnFillEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CycleLines cycleLines = (CycleLines)d;
            if (cycleLines.mainLine == null || cycleLines.fillArea == null)
            {
                return;
            }
            cycleLines.PerformToolAction(() =>
            {
                // Only visibility changes and the polygon keeps its corners, so turning the fill
                // back on needs no recalculation.
                cycleLines.fillArea.Visible = (bool)e.NewValue;
            });
        }

        private static void OnFillColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CycleLines cycleLines = (CycleLines)d;
            if (cycleLines.mainLine == null || cycleLines.fillArea == null)
            {
                return;
            }
            cycleLines.PerformToolAction(() =>
            {
                cycleLines.fillArea.Fill.Color = (Color)e.NewValue;
            });
        }

        private static void OnLimitYToStackSegmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CycleLines cycleLines = (CycleLines)d;
            if (cycleLines.mainLine == null || cycleLines.fillArea == null)
            {
                return;
            }
            cycleLines.PerformToolAction(() =>
            {
                // The carrier line, the polygon and each vertical line get the same flag, so the
                // whole tool is clipped alike.
                cycleLines.mainLine.LimitYToStackSegment = cycleLines.fillArea.LimitYToStackSegment = (bool)e.NewValue;
                foreach (var line in cycleLines.minorLines)
                {
                    line.LimitYToStackSegment = (bool)e.NewValue;
                }
            });
        }

        public CycleLines()
        {
            // Runs before any series exists, so the color callback returns early; CreateLines
            // reads this value later.
            LineColor = Definitions.AppearanceSettings.LineSeriesColor;
        }

        /// <summary>
        /// Carrier series for the two control points. Its line and points are hidden, and its event
        /// markers are what GenerateMarkers returns.
        /// </summary>
        private FreeformPointLineSeries mainLine;
        /// <summary>
        /// Rectangle spanning from the first vertical line to the last, shaded with FillColor.
        /// </summary>
        private PolygonSeries fillArea;
        private const double MainLineWidth = 2;
        /// <summary>
        /// One two-point vertical series per cycle boundary. It holds CycleCount + 1 entries once
        /// CreateCycleLines has run, and ResetDrawingTool empties it and sets it to null.
        /// </summary>
        private List<FreeformPointLineSeries> minorLines = new List<FreeformPointLineSeries>();

        /// <summary>
        /// Needs _chart, _axisX and _axisY, which ConfigureForTrader sets first. The vertical lines
        /// are not made here; they are made by the first control point update that separates the
        /// two points.
        /// </summary>
        private void CreateLines()
        {
            mainLine = new FreeformPointLineSeries(_chart, _axisX, _axisY);
            mainLine.Tag = this;
            mainLine.AllowUserInteraction = false;
            mainLine.ShowInLegendBox = false;
            mainLine.IncludeInAutoFit = false;
            mainLine.PointsVisible = false;
            mainLine.LineVisible = false;
            _chart.FreeformPointLineSeries.Add(mainLine);
            fillArea = new PolygonSeries(_chart, _axisX, _axisY);
            fillArea.Tag = this;
            fillArea.AllowUserInteraction = false;
            fillArea.ShowInLegendBox = false;
            fillArea.IncludeInAutoFit = false;
            fillArea.BorderVisible = false;
            fillArea.Visible = true;
            fillArea.Fill.Color = FillColor;
            fillArea.Fill.GradientFill = Charting.GradientFill.Solid;
            _chart.PolygonSeries.Add(fillArea);
            mainLine.LimitYToStackSegment = fillArea.LimitYToStackSegment = LimitYToStackSegment;
            // Both control points are bound to the carrier line. UpdateCycleLines reads
            // ControlPoints[0] and [1], so these two must sit at those indexes.
            ControlPoint pt1 = new ControlPoint();
            pt1.Init(this, mainLine);
            ControlPoint pt2 = new ControlPoint();
            pt2.Init(this, mainLine);
            ControlPoints.Add(pt1);
            ControlPoints.Add(pt2);
            ChartRoutines.UpdateLineAndControlPointStyle(mainLine, (float)LineWidth, LineColor);
        }

        internal override void ConfigureForTrader(TradingChart chart)
        {
            base.ConfigureForTrader(chart);
            // The axes are assigned before CreateLines because each series is constructed against
            // them.
            _axisX = _trader.xAxisMain;
            _axisY = _trader.TraderYAxisFromDrawingTool(this);
            CreateLines();
        }

        /// <summary>
        /// Returns the carrier line's own marker list, not a copy built here.
        /// </summary>
        internal override List<SeriesEventMarker> GenerateMarkers()
        {
            return mainLine.SeriesEventMarkers;
        }

        /// <summary>
        /// Each series is removed from its chart collection before it is disposed. minorLines ends
        /// up null, but the null mainLine and fillArea make every property callback return before
        /// it reaches minorLines.
        /// </summary>
        internal override void ResetDrawingTool()
        {
            if (mainLine != null)
            {
                mainLine.SeriesEventMarkers.Clear();
                _chart.FreeformPointLineSeries.Remove(mainLine);
                mainLine.Dispose();
                mainLine = null;
            }
            if (fillArea != null)
            {
                _chart.PolygonSeries.Remove(fillArea);
                fillArea.Dispose();
                fillArea = null;
            }
            if (minorLines != null)
            {
                // Walks backward so that RemoveAt does not shift the indexes still to be visited.
                for (int i = minorLines.Count - 1; i >= 0; i--)
                {
                    FreeformPointLineSeries lineSeries = minorLines[i];
                    _chart.FreeformPointLineSeries.Remove(lineSeries);
                    minorLines.RemoveAt(i);
                    lineSeries.Dispose();
                }
                minorLines = null;
            }
            base.ResetDrawingTool();
        }

        /// <summary>
        /// Repositions through the same handler that control point changes use.
        /// </summary>
        internal override void SetDisplayPoints()
        {
            PerformToolAction(OnControlPointChangedInternal);
        }

        internal void CreateCycleLines()
        {
            // Existing vertical lines are removed and disposed first, so a count change leaves no
            // old series in the chart.
            for (int i = minorLines.Count - 1; i >= 0; i--)
            {
                FreeformPointLineSeries lineSeries = minorLines[i];
                _chart.FreeformPointLineSeries.Remove(lineSeries);
                minorLines.RemoveAt(i);
                lineSeries.Dispose();
            }
            // Example: CycleCount 12 creates 13 series, for the boundaries 0 through 12 intervals
            // from the first line.
            for (int i = 0; i < CycleCount + 1; i++)
            {
                FreeformPointLineSeries lineSeries = new FreeformPointLineSeries(_chart, _axisX, _axisY);
                lineSeries.Tag = this;
                lineSeries.AllowUserInteraction = false;
                lineSeries.IncludeInAutoFit = false;
                lineSeries.ShowInLegendBox = false;
                lineSeries.PointsVisible = false;
                lineSeries.LineStyle.Color = LineColor;
                lineSeries.LineStyle.Width = LineWidth;
                lineSeries.LimitYToStackSegment = LimitYToStackSegment;
                minorLines.Add(lineSeries);
            }
            // The series are added in one batch after all are configured, and then positioned.
            _chart.FreeformPointLineSeries.AddRange(minorLines);
            UpdateCycleLines();
        }

        internal void UpdateCycleLines()
        {
            // X values are rounded to whole axis units (Math.Round, ties to even) and ordered, so
            // the two points can be dragged in either order. Example: points at X 15.6 and 10.4
            // give firstX 10 and rangeLength 16 - 10 = 6. With CycleCount 12, the lines then fall
            // at 10, 16, 22, up to 82.
            int firstX = (int)Math.Round(Math.Min(ControlPoints[0].X, ControlPoints[1].X));
            // If both X values round to the same number, rangeLength is 0. All lines then sit at
            // firstX and the fill has no width.
            int rangeLength = (int)Math.Round(Math.Max(ControlPoints[0].X, ControlPoints[1].X)) - firstX;
            for (int i = 0; i < minorLines.Count; i++)
            {
                // Each line spans Y from -100000 to 100000, so it reads as a full-height vertical
                // line for any Y view inside that span.
                minorLines[i].Points = new SeriesPoint[2]
                {
                    new SeriesPoint(firstX + rangeLength * i, -100000d),
                    new SeriesPoint(firstX + rangeLength * i, 100000d)
                };
            }
            // The corners go top-left, top-right, bottom-right, bottom-left, from the first line
            // to the last line (index Count - 1). In the example above that is X 10 to 82.
            fillArea.Points = new PointDouble2D[4]
            {
                new PointDouble2D(firstX, 100000d),
                new PointDouble2D(firstX + rangeLength * (minorLines.Count - 1), 100000d),
                new PointDouble2D(firstX + rangeLength * (minorLines.Count - 1), -100000d),
                new PointDouble2D(firstX, -100000d),
            };
        }

        private void OnControlPointChangedInternal()
        {
            ControlPoint point1 = ControlPoints[0];
            ControlPoint point2 = ControlPoints[1];
            // During the first click, both points and the carrier are hidden. After two points are
            // sent, only the first point shows. In any other phase, both points show.
            if (_drawinPhase == UserInputState.FIRST_LEFT_MOUSE)
            {
                point1.Visible = false;
                point2.Visible = false;
                mainLine.Visible = false;
            }
            else if (_drawinPhase == UserInputState.SENT_TWO_POINTS)
            {
                point1.Visible = true;
                point2.Visible = false;
                mainLine.Visible = true;
            }
            else
            {
                point1.Visible = true;
                point2.Visible = true;
                mainLine.Visible = true;
            }
            // Lines are built or moved only once the two points differ. The test uses raw
            // coordinates, so points that differ only in Y, or by less than the rounding step in
            // X, still pass and give rangeLength 0.
            if (point1.X != point2.X || point1.Y != point2.Y)
            {
                if (minorLines.Count == 0)
                {
                    // CreateCycleLines already calls UpdateCycleLines, so returning here avoids
                    // positioning the lines twice.
                    CreateCycleLines(); return;
                }
                UpdateCycleLines();
            }
        }
    }
}
