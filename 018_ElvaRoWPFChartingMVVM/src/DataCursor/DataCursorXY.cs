/*
 * Tracks the data point nearest to the mouse in an XY view and prepares what is drawn for it: a
 * dotted hair cross, a tracking point, value labels on the X and Y axes and result table rows.
 * TrackPosition gathers the series that enable cursor tracking and asks each one for its nearest
 * source point. It keeps the closest one by pixel distance and collects other series that land on
 * practically the same value. It then formats the axis labels, builds their frame triangles, fills
 * the result table and builds the hair cross lines. The results are kept in pdb and in cached draw
 * data, so RenderHaircross and RenderLabels only replay what TrackPosition last prepared and must
 * run after it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.Common.InternalEnums;

namespace ElvaRo.WPF.ChartingMVVM.DataCursor
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    /// <summary>
    /// Implementation of interface IDataCursor for the XY-view type.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("DataCursor shows information about the closest data value to the mouse cursor.")]
    public class DataCursorXY : DataCursor
    {
        /// <summary>
        /// Per-track state: the attached series, the formatted X, Y and tag strings, the label
        /// rectangles, the vertex arrays and the cached triangle draw data. It is created in
        /// Initialize, set to null by UpdateTrackingState and recreated on demand at the start of
        /// TrackPosition.
        /// </summary>
        [NonSerialized]
        internal DataCursorXYImplementation pdb;

        [NonSerialized]
        internal int m_xLabelHeight;

        [NonSerialized]
        internal int m_yLabelWidth;

        /// <summary>
        /// Running maximum of m_xLabelHeight, updated during label layout: it rises with any larger
        /// value and drops to the current one once that falls below three quarters of it.
        /// </summary>
        [NonSerialized]
        internal int m_xLabelHeightMax;

        [NonSerialized]
        internal int m_yLabelWidthMax;

        /// <summary>
        /// Set in SetSubNodeOwners from the owning view, and null when that owner is not a ViewXY.
        /// Tracking and label layout read margins, series and the graph rectangle from it, so the
        /// owner must be set before tracking runs.
        /// </summary>
        [NonSerialized]
        private ViewXY m_viewXY;

        /// <summary>
        /// The last format string built for the X label. It is written back into the X axis tick
        /// format after each track, and GetAxisLabelFormatted falls back to it for either axis when
        /// the unit width is zero, NaN or infinite.
        /// </summary>
        [NonSerialized]
        private string m_sXlabelWithUnit = "";

        /// <summary>
        /// Initializes a new instance of the DataCursorXY class.
        /// </summary>
        public DataCursorXY() : this(null) { }

        /// <summary>
        /// Initializes a new instance of the DataCursorXY class
        /// with the specified owner.
        /// </summary>
        /// <param name="owner">Owner object of this DataCursorXY.</param>
        public DataCursorXY(IChartNode owner) : base(owner)
        {
            // Creates pdb and the instance's own dotted line style before InitializeInternals
            // seeds the dependency properties with them.
            Initialize();
        }

        /// <summary>
        /// Backing copy of LineStyle that drawing reads directly; OnLineStyleChanged keeps it in
        /// step with the dependency property.
        /// </summary>
        internal LineStyle m_lineStyle;

        /// <summary>
        /// Gets and sets tracking point style. This is a dependency property.
        /// </summary>
        [Description("Gets and sets tracking point style. This is a dependency property.")]
        public PointShapeStyle TrackingPointStyle
        {
            get { return (PointShapeStyle)GetValue(TrackingPointStyleProperty); }
            set { SetValue(TrackingPointStyleProperty, value); }
        }

        /// <summary>
        /// The registered default is null; InitializeInternals sets the current value to
        /// m_trackingPointStyle, which PrepareLabels also reads for the gap size around the
        /// tracking point.
        /// </summary>
        public static readonly DependencyProperty TrackingPointStyleProperty = ChartNode.RegisterDependencyProperty<PointShapeStyle, DataCursorXY>(
            nameof(TrackingPointStyle),
            null,
            OnTrackingPointStyleChanged,
            null);

        /// <summary>
        /// Gets and sets line style. This is a dependency property.
        /// </summary>
        [Description("Gets and sets line style. This is a dependency property.")]
        public LineStyle LineStyle
        {
            get { return (LineStyle)GetValue(LineStyleProperty); }
            set { SetValue(LineStyleProperty, value); }
        }

        /// <summary>
        /// The registered default is null, so each cursor receives its own LineStyle object through
        /// InitializeInternals rather than sharing a default instance.
        /// </summary>
        public static readonly DependencyProperty LineStyleProperty = ChartNode.RegisterDependencyProperty<LineStyle, DataCursorXY>(
            nameof(LineStyle),
            null,
            OnLineStyleChanged);

        internal static void OnLineStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataCursorXY dataCursor = (DataCursorXY)d;
            LineStyle newValue = (LineStyle)e.NewValue;
            // The redraw is skipped only when the same instance is assigned again. Any other
            // object, null included, replaces the backing field and invalidates the chart.
            if (dataCursor.m_lineStyle != null && dataCursor.m_lineStyle == newValue) return;
            dataCursor.m_lineStyle = newValue;
            dataCursor.InvalidateChart(0u, null);
        }

        /// <summary>
        /// The base owners are set first. The view is then cached, and the result table is given
        /// this cursor as its owner; the flags are OR-ed, so a change in any step is reported.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt view)
        {
            bool changed = base.SetSubNodeOwners(view);

            m_viewXY = view as ViewXY;
            if (m_results != null) {
                changed |= m_results.SetSubNodeOwners(this);
            }
            return changed;
        }

        void Initialize()
    {
        pdb = new DataCursorXYImplementation();
        // The pattern is set to Dot on the fresh style before InitializeInternals applies the
        // defaults and publishes it.
        m_lineStyle = new LineStyle(this);
        m_lineStyle.m_enumPattern = LinePattern.Dot;
            InitializeInternals();
    }

        void InitializeInternals()
        {
            // By the time the style is pushed into the dependency property, m_lineStyle already is
            // that instance. OnLineStyleChanged therefore returns early, and construction triggers
            // no chart invalidation.
            m_lineStyle.ApplyDefaults();
            SetCurrentValue(TrackingPointStyleProperty, m_trackingPointStyle);
            SetCurrentValue(LineStyleProperty, m_lineStyle);
        }

        /// <summary>
        /// The previous style is disposed only when a different instance replaces it, so assigning
        /// the current style again keeps it alive.
        /// </summary>
        void SetLineStyleInternal(LineStyle lineStyle)
        {
            if (m_lineStyle != null && m_lineStyle != lineStyle)
            {
                m_lineStyle.Dispose();
            }
            m_lineStyle = lineStyle;
        }

        /// <summary>
        /// Releases the tracking state; the old object is disposed only when everything is true.
        /// TrackPosition recreates pdb on its next call.
        /// </summary>
        internal override void UpdateTrackingState(bool everything)
        {
            if (everything && pdb != null) {
                pdb.Dispose();
            }
            pdb = null;
        }

        internal override void FreeDrawData(FreeDrawDataReason drawData)
        {
            base.FreeDrawData(drawData);
        }

        /// <summary>
        /// Starts from the series' data cursor label colour, or white when the node is not an XY
        /// series. The colour is blended with the chart background fill using a factor of 50, and
        /// its alpha is then fixed at 200, so the label fill is partly transparent.
        /// </summary>
        internal override ColorRD GetIndicatorColor(ChartNode activeSeries)
        {
            ColorRD color = ColorRD.White;
            SeriesBaseXY series = activeSeries as SeriesBaseXY;
            if (series != null) {
                color = series.GetDataCursorLabelColor();
            }
            // Find better color depending on the series color and background color
            color = color.CalculateGradient(m_chart.m_fillBackground.m_color, 50);
            color = ColorRD.FromArgb(200, color);
            return color;
        }

        /// <summary>
        /// White unless the node is an XY series, which supplies its title text colour. The result
        /// is used as the text colour of both axis labels.
        /// </summary>
        internal override ColorRD GetTitleColor(ChartNode activeSeries)
        {
            ColorRD color = ColorRD.White;
            SeriesBaseXY series = activeSeries as SeriesBaseXY;
            if (series != null) {
                color = series.GetTitleTextColor();
            }
            return color;
        }

        /// <summary>
        /// Builds the hair cross from eight points running one pixel inside the view margins. The
        /// horizontal line runs from the left edge to the tracking point and on from there to the
        /// right edge, and the vertical line does the same top to bottom. Each line breaks around
        /// the point by half its width or height; for example, width 9 at X 100 leaves a gap from
        /// 95.5 to 104.5.
        /// </summary>
        internal override void PrepareLabels(IRenderingEngine engine, PointFloat cursorPoint)
        {
            ViewBase view = m_viewXY as ViewBase;

            float minX = view.m_iMarginLeft + 1;
            float minY = view.m_iMarginTop + 1;
            // The client size minus the far margin minus one gives the last pixel inside the plot;
            // for example, width 800 with right margin 50 gives maxX 749.
            float maxX = m_chart.m_iClientSizeW - view.m_iMarginRight - 1;
            float maxY = m_chart.m_iClientSizeH - view.m_iMarginBottom - 1;
            float tpw = (float)m_trackingPointStyle.m_dWidth / 2;
            float tph = (float)m_trackingPointStyle.m_dHeight / 2;

            engine.MakeLineDrawData(LineDrawDataType.Undefined, ref m_cursorDrawData, new PointFloat[] {
            new PointFloat(minX, cursorPoint.Y),
            new PointFloat(cursorPoint.X - tpw, cursorPoint.Y),
            new PointFloat(cursorPoint.X + tpw, cursorPoint.Y),
            new PointFloat(maxX, cursorPoint.Y),
            new PointFloat(cursorPoint.X, minY),
            new PointFloat(cursorPoint.X, cursorPoint.Y - tph),
            new PointFloat(cursorPoint.X, cursorPoint.Y + tph),
            new PointFloat(cursorPoint.X, maxY),
            },
            true,
            (float)m_lineStyle.m_dWidth,
            (ElvaRo.RenderingDefinitions.LinePattern)m_lineStyle.m_enumPattern,
            m_lineStyle.m_iPatternScale,
            (ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing,
            m_lineStyle.m_iColor,
            ElvaRo.RenderingDefinitions.LineJointMitering.Mitered);
    }

    /// <summary>
    /// Returns the pixel position of the chosen tracking point, or NaN, NaN when no series yields a
    /// valid point. The attached series recorded in pdb drives the labels, colours and the first
    /// result rows.
    /// </summary>
    internal override PointFloat TrackPosition(IRenderingEngine engine, PointFloat cursorPoint, bool mouseMove)
    {
        if (pdb == null) {
            pdb = new DataCursorXYImplementation();
        }

        // Only series that implement the 2D data cursor interface and have cursor tracking enabled
        // are searched.
        IList<IDataCursor<PointDouble2D>> tmpCompatibles = new List<IDataCursor<PointDouble2D>>();
        foreach (SeriesBaseXY srs in m_viewXY.GetAll2DSeries()) {
            if (srs is IDataCursor<PointDouble2D> dataSeries && srs.m_bEnableCursorTracking) {
                tmpCompatibles.Add((IDataCursor<PointDouble2D>)srs);
            }
        }

            // Reset attachedSeries
            pdb.m_refAttachedSeries = null;

        // Because min starts at float.MaxValue, the first valid point wins. When nothing is found,
        // the best point stays NaN, which skips the hair cross, tracking point and result table
        // preparation below.
        float min = float.MaxValue;
        // Find the closest tracking point from all series
        PointFloat bestViewCoords = new PointFloat(float.NaN, float.NaN);
        PointDouble2D bestPointResult = new PointDouble2D(double.NaN, double.NaN);
        // Collects tied series whose nearest value equals the best, or differs from it by less
        // than 1e-6 on both axes, so that their rows also go into the result table. The list is
        // cleared whenever a point replaces the best.
        IList<IDataCursor<PointDouble2D>> overlaps = new List<IDataCursor<PointDouble2D>>(10);
        foreach (IDataCursor<PointDouble2D> dataCursor in tmpCompatibles) {
            SeriesBaseXY series = (SeriesBaseXY)dataCursor;
            AxisX axisX = series.m_axisX;
            global::tasqq part = null;

            // When axisX.muddt() holds and axisX.muddr succeeds, part comes from muddr, and a null
            // part skips the series unless it is continuous over scale breaks. In every other case
            // the active axis range is used.
            if (axisX.muddt() && axisX.muddr((int)cursorPoint.X, 0, out part)) {
                if (part == null && !series.m_bContinuousOverScaleBreak) {
                    continue;
                }
            } else {
                    part = axisX.m_activeAxisRange;
                }

                // A series that is not continuous over scale breaks is searched only when the
                // cursor lies inside the drawing rectangle of the selected axis part.
                if (!series.m_bContinuousOverScaleBreak
                    && !part.DrawRectangle.Contains(cursorPoint))
                    continue;

                    // The series returns its nearest point as values and its pixel position. The
                    // distance it reports is recomputed below in pixels.
                    PointDouble2D pr = dataCursor.findNearestSourcePoint(cursorPoint.ToChartType(), this, out ElvaRo.WPF.ChartingMVVM.PointFloat cursorPosOut, out float squaredDis);
                    PointFloat cursorPos = cursorPosOut.ToRenderType();
                    // Skip if search produced NaNs
                    if (double.IsNaN(pr.Y)) continue;

                if (dataCursor is StockSeries stockSeries) {
                // With stock series, use X axis coordinate only of the closest tracking point,
                // since with stock series each X axis value contains four values: Open, High, Low and Close
                squaredDis = Math.Abs(cursorPos.X - cursorPoint.X);
                var width = Math.Max(stockSeries.m_iItemWidth, stockSeries.m_iStickWidth);
                var isWithinBar = squaredDis <= (width + 1) / 2; // TP within center of the bar  0:0, 1:1, 2:1, 3:2, 4:2, 5:3, 6:3
                if (!isWithinBar) continue; // not on the stock - with hover over the whole plot ignore other stock series - for multi stock plots
                // Inside the bar only the vertical gap decides; for example, a tracking point 10
                // pixels above the cursor gives 100.
                squaredDis = cursorPos.Y - cursorPoint.Y;
                squaredDis *= squaredDis;
                } else {
                squaredDis = MathRoutines.RelativeDistanceOfPoints(cursorPos, cursorPoint); // Get distance from TP to cursor
                }

                // A farther point is skipped, a tie goes through the overlap check, and a closer
                // point replaces the best.
                if (squaredDis > min) continue;
                if (squaredDis == min) {
                // Check for overlaps, if overlapping tracking points first return 0,0 pixel offset, then 0,1, 1,0, 1,1 and then on a wider spread.
                // Values on a single, closest series are used; having two series in a place with ~ the same value is rare
                // and some values might not appear, as it is not possible to go beyond 4,4 pixel spread
                if (pr.X == bestPointResult.X && pr.Y == bestPointResult.Y) {  // TP are the same/overlapping  0-0; could be on different series
                    overlaps.Add(dataCursor);
                    continue;
                }

                // Takes log10 of the absolute differences in value. Below -6 on both axes means
                // each difference is under 0.000001; for example, 0.0000004 gives about -6.4, and
                // an exact zero gives negative infinity. Tied points that differ more on either
                // axis fall through and replace the current best.
                double dx = pr.X - bestPointResult.X;
                double dy = pr.Y - bestPointResult.Y;
                        if (dx < 0.0) dx = -dx;
                        if (dy < 0.0) dy = -dy;
                        dx = Math.Log10(dx);
                        dy = Math.Log10(dy);
                        // Let the first series ignoring others that may be slightly difference due to averaging...
                        // Log compare
                        if (dx < -6 && dy < -6) {  // 0 - no action | +values - TP too separate | -1 separate TPs | -2 light overlap | -3 overlap | -4 probably very close tp - ignore | -5 ignore | -6 - ignore - last four nearly the same value
                            overlaps.Add(dataCursor);
                            continue;
                        }
                }

                    // If the value from search is better than previously found, use it instead
                    overlaps.Clear();
                // Replacing the best point also switches the attached series and discards the
                // overlaps gathered for the previous best.
                bestViewCoords = cursorPos;
                min = squaredDis;
                bestPointResult = pr;
                    pdb.m_refAttachedSeries = dataCursor as SeriesBaseXY;
            }

            // Label layout runs even without an attached series, so the view's reserved label
            // sizes can be reset to zero.
            SeriesBaseXY attachedSeries = pdb.m_refAttachedSeries as SeriesBaseXY;
            GetHaircrossAndValueFrameData(engine, bestViewCoords, bestPointResult, attachedSeries);

            // The rows of the attached series come first, then one block for each overlapping
            // series.
            if (attachedSeries != null) {
                DrawResultTable(attachedSeries);
            }
            foreach (IDataCursor<PointDouble2D> srs in overlaps) {
                DrawResultTable(srs as SeriesBaseXY);
            }
            if (!float.IsNaN(bestViewCoords.X)) {
                if (m_bShowHaircross) {
                    PrepareLabels(engine, bestViewCoords);
                }
                if (m_bShowTrackingPoint) {
                    PrepareTrackingPoint(engine, bestViewCoords);
                }
                PrepareResultTable(engine, bestViewCoords);
            }

            return bestViewCoords;
        }

        /// <summary>
        /// Adds rows for one series: X, Y and an optional tag row for ordinary series; the X, Y,
        /// value and colour items enabled for intensity series; and date, OHLC, volume and
        /// transaction for a stock series with a closest index. The X, Y and tag strings come from
        /// pdb, so every series listed shows the values formatted for the attached point.
        /// </summary>
        private void DrawResultTable(SeriesBaseXY series)
        {
            if (series == null || !m_bShowResultTable) return;

            List<string> valueNames = new List<string>();
            string title = series.GetTitleText();
            bool finOHLC = series is StockSeries;
            bool intensity = series is IntensitySeriesBase;
            if (!(finOHLC) && !(intensity)) {
                valueNames.Add(pdb.m_sXLabel);
                AddResultRow(series, title, BuiltInStrings.XAsString, valueNames);
                valueNames.Clear();
                valueNames.Add(pdb.m_sYLabel);
                AddResultRow(series, title, BuiltInStrings.YAsString, valueNames);
                valueNames.Clear();
                // A tag row is added only when label layout filled the tag string, and it is named
                // by m_strTag.
                if (pdb.m_sZLabel != "") {
                    valueNames.Add(pdb.m_sZLabel);
                    AddResultRow(series, title, this.m_strTag, valueNames);
                    valueNames.Clear();
                }
            }
            // Each flag set in the series' cursor data adds one row; the colour row appears only
            // for surface-point and paletted fill styles.
            if (intensity) {
                IntensitySeriesBase intSeries = (IntensitySeriesBase)series;
                IntensitySeriesCursorData isd = intSeries.m_IntensitySeriesCursorData;
                if (isd.HasFlag(IntensitySeriesCursorData.X)) {
                    valueNames.Add(pdb.m_sXLabel);
                    AddResultRow(series, title, BuiltInStrings.XAsString, valueNames);
                }
                if (isd.HasFlag(IntensitySeriesCursorData.Y)) {
                    valueNames.Clear();
                    valueNames.Add(pdb.m_sYLabel);
                    AddResultRow(series, title, BuiltInStrings.YAsString, valueNames);
                }
                if (isd.HasFlag(IntensitySeriesCursorData.Value)) {
                    valueNames.Clear();
                    valueNames.Add(intSeries.m_dCursoredValue.ToString());
                    AddResultRow(series, title, BuiltInStrings.ValueAsString, valueNames);
                }
                if (isd.HasFlag(IntensitySeriesCursorData.Color)) {
                    switch (intSeries.m_fillStyle) {
                        case IntensityFillStyle.FromSurfacePoints:
                        case IntensityFillStyle.Paletted:
                            valueNames.Clear();
                            valueNames.Add((intSeries.GetDataCursorLabelColor()).ToString());
                            AddResultRow(series, title, BuiltInStrings.ColorAsString, valueNames);
                            break;
                    }
                }
            } else if (finOHLC && 0 <= ((StockSeries)series).m_iClosestIndex) {
                StockSeries oSeries = (StockSeries)series;
                StockSeriesData data = oSeries.m_aDataPoints[oSeries.m_iClosestIndex];
                // Prices are shown with four decimals, so 12.5 appears as 12.5000, and the date
                // uses the X axis time label format.
                const string FRACTIONAL_NUMBER_FORMAT_STRING = "F4";

                valueNames.Clear();
                valueNames.Add((data.Date.ToString(oSeries.m_axisX.m_strLabelsTimeFormat)));
                AddResultRow(series, title, BuiltInStrings.DateTimeAsString, valueNames);
                valueNames.Clear();
                valueNames.Add((data.Open.ToString(FRACTIONAL_NUMBER_FORMAT_STRING)));
                AddResultRow(series, title, BuiltInStrings.OpenAsString, valueNames);
                valueNames.Clear();
                valueNames.Add((data.Low.ToString(FRACTIONAL_NUMBER_FORMAT_STRING)));
                AddResultRow(series, title, BuiltInStrings.LowAsString, valueNames);
                valueNames.Clear();
                valueNames.Add((data.High.ToString(FRACTIONAL_NUMBER_FORMAT_STRING)));
                AddResultRow(series, title, BuiltInStrings.HighAsString, valueNames);
                valueNames.Clear();
                valueNames.Add((data.Close.ToString(FRACTIONAL_NUMBER_FORMAT_STRING)));
                AddResultRow(series, title, BuiltInStrings.CloseAsString, valueNames);
                valueNames.Clear();
                valueNames.Add(data.Volume.ToString());
                AddResultRow(series, title, BuiltInStrings.VolumeAsString, valueNames);
                valueNames.Clear();
                valueNames.Add(data.Transaction.ToString());
                AddResultRow(series, title, BuiltInStrings.TransactionAsString, valueNames);
            }
        }

        /// <summary>
        /// Formats the X and Y labels for the attached series and builds an arrow-shaped frame for
        /// each, pointing from the axis edge at the cursor position, as border and fill triangle
        /// lists. It stores in the view how much room each label takes. That room is zero when
        /// there is no series, when labels are off, or for a hidden axis.
        /// </summary>
        private void GetHaircrossAndValueFrameData(IRenderingEngine engine, PointFloat cursorPoint, PointDouble2D pointValue, ChartNode attachedSeries)
        {
            DataCursorXYDrawImpl drawImpl;
            drawImpl.view = this;
            SeriesBaseXY cursorSeries = attachedSeries as SeriesBaseXY;
            if (cursorSeries == null) {
                m_viewXY.m_iLastYAxisLabelWidth = 0;
                m_viewXY.m_iLastXAxisLabelHeight = 0;
                return;
            }
            AxisX axisXRef = cursorSeries.m_axisX;
            AxisY axisYRef = cursorSeries.m_axisY;
            drawImpl.coords = null;
            // The tag text is cleared on each track and refilled only when tags are shown and the
            // point carries one.
            pdb.m_sZLabel = "";
            // x label
            int[] xx = new int[] {
            (int) cursorPoint.X,
            (int) cursorPoint.X + 1
        };
            // Converts two adjacent pixel columns to axis values. Half their difference is the
            // tolerance for matching custom ticks and the precision the format must reach; for
            // example, values 100 and 100.5 give 0.25. The Y label below uses the full one-pixel
            // difference.
            axisXRef.CoordsToValues(xx, out drawImpl.coords, false);
            double xvalUnit = (drawImpl.coords[1] - drawImpl.coords[0]) / 2.0;
            if (xvalUnit < 0) xvalUnit = -xvalUnit;
            pdb.m_sXLabel = GetAxisLabelFormatted(axisXRef, pointValue.X, xvalUnit, ref m_sXlabelWithUnit, ref drawImpl);
            // The X axis tick format now holds the format grown for this label, and the next track
            // starts from it.
            axisXRef.m_strTickTextFormat = m_sXlabelWithUnit;

            // Horizontal centre of the inner graph rectangle. A Y axis left of it gets a frame
            // that starts at the axis's right edge and extends left; any other Y axis gets a frame
            // that starts at its left edge and extends right.
            int half_viewWidth = (int)(m_viewXY.m_drawRoundGraphRectInside.X + m_viewXY.m_drawRoundGraphRectInside.Width / 2f);
            float[] yy = new float[] {
            cursorPoint.Y,
            cursorPoint.Y + 1
        };
            axisYRef.CoordsToValues(yy, out drawImpl.coords, false);
            double yvalUnit = drawImpl.coords[1] - drawImpl.coords[0];
            if (yvalUnit < 0) yvalUnit = -yvalUnit;
            // The Y axis's own tick format is passed by ref, so it is updated in place.
            pdb.m_sYLabel = GetAxisLabelFormatted(axisYRef, pointValue.Y, yvalUnit, ref axisYRef.m_strTickTextFormat, ref drawImpl);

            if (m_bShowTag && pointValue.Tag != null) {
                pdb.m_sZLabel = pointValue.Tag.ToString();
            }

            if (!m_bShowLabels) {
                m_viewXY.m_iLastYAxisLabelWidth = 0;
                m_viewXY.m_iLastXAxisLabelHeight = 0;
                return;
            }
            // RenderLabels draws the X label rotated by -90 degrees, so its measured width runs
            // vertically; this is why the frame length uses width plus height.
            pdb.m_xLabelRect = engine.MeasureString(pdb.m_sXLabel, m_labelEngineFont);
            pdb.m_xLabelRect.X = cursorPoint.X;

            RectangleRD axisRectX = axisXRef.m_rectAxisActiveArea;
            // The X axis counts as below when its area starts under the graph's vertical centre.
            // The frame then grows down from the axis top; otherwise it grows up from the axis
            // bottom. For example, a 40x12 label on an axis whose top is at 500 gets Y 500 + 20 +
            // 12 = 532.
            bool axisBelow = (int)(m_viewXY.m_drawRoundGraphRectInside.Y + m_viewXY.m_drawRoundGraphRectInside.Height / 2f) < axisRectX.Y;
            if (axisBelow) pdb.m_xLabelRect.Y = axisRectX.Y + pdb.m_xLabelRect.Width / 2 + pdb.m_xLabelRect.Height;
            else pdb.m_xLabelRect.Y = axisRectX.Y + axisRectX.Height - pdb.m_xLabelRect.Width / 2 - pdb.m_xLabelRect.Height;

            float b_width = (float)m_labelBorderStyle.m_dWidth;
            PointFloat p = new PointFloat(cursorPoint.X, axisBelow ? axisRectX.Y : axisRectX.Y + axisRectX.Height);

            if (axisXRef.m_bVisible) {
                // The reserved height is two border widths, the rotated label length, one and a
                // half text heights and 4 pixels; for example, border 1 and a 40x12 label give 2 +
                // 40 + 18 + 4 = 64.
                m_viewXY.m_iLastXAxisLabelHeight = (int)(b_width * 2 + pdb.m_xLabelRect.Width + pdb.m_xLabelRect.Height * 1.5f + 4);
                // Integer arithmetic is used, so a maximum of 40 gives a threshold of 30; a
                // current value of 29 then lowers the maximum to 29.
                if (m_xLabelHeight < m_xLabelHeightMax * 3 / 4) {
                    m_xLabelHeightMax = m_xLabelHeight;
                    m_viewXY.m_iLastXAxisLabelHeight = m_viewXY.m_iLastXAxisLabelHeight;
                }
                if (m_xLabelHeightMax < m_xLabelHeight) {
                    m_xLabelHeightMax = m_xLabelHeight;
                }

                // Point 0 is the arrow tip at the axis edge, shifted by the border width. Points 2
                // and 8 are the shoulders, offset by half a text height plus 4 on each side, for
                // example 10 pixels for height 12. Points 4 and 6 are the far corners. The twelve
                // border points form four thin triangles along the edges.
                if (axisBelow) {
                    pdb.xBorder[0].X = p.X;
                    pdb.xBorder[0].Y = p.Y + b_width;
                    pdb.xBorder[1].X = p.X;
                    pdb.xBorder[1].Y = p.Y;
                    pdb.xBorder[2].X = p.X + pdb.m_xLabelRect.Height / 2 + 4;
                    pdb.xBorder[2].Y = p.Y + pdb.m_xLabelRect.Height / 2 + 4 + b_width;
                    pdb.xBorder[3].X = pdb.xBorder[2].X + b_width;
                    pdb.xBorder[3].Y = pdb.xBorder[2].Y;
                    pdb.xBorder[4].X = pdb.xBorder[2].X;
                    pdb.xBorder[4].Y = pdb.xBorder[2].Y + pdb.m_xLabelRect.Width + pdb.m_xLabelRect.Height;
                    pdb.xBorder[5].X = pdb.xBorder[3].X;
                    pdb.xBorder[5].Y = pdb.xBorder[4].Y + b_width;
                    pdb.xBorder[6].X = pdb.xBorder[0].X - pdb.m_xLabelRect.Height / 2 - 4;
                    pdb.xBorder[6].Y = pdb.xBorder[4].Y;
                    pdb.xBorder[7].X = pdb.xBorder[6].X - b_width;
                } else {
                    pdb.xBorder[0].X = p.X;
                    pdb.xBorder[0].Y = p.Y - b_width;
                    pdb.xBorder[1].X = p.X;
                    pdb.xBorder[1].Y = p.Y;
                    pdb.xBorder[2].X = p.X - pdb.m_xLabelRect.Height / 2 - 4;
                    pdb.xBorder[2].Y = p.Y - pdb.m_xLabelRect.Height / 2 - 4 - b_width;
                    pdb.xBorder[3].X = pdb.xBorder[2].X - b_width;
                    pdb.xBorder[3].Y = pdb.xBorder[2].Y;
                    pdb.xBorder[4].X = pdb.xBorder[2].X;
                    pdb.xBorder[4].Y = pdb.xBorder[2].Y - pdb.m_xLabelRect.Width - pdb.m_xLabelRect.Height;
                    pdb.xBorder[5].X = pdb.xBorder[3].X;
                    pdb.xBorder[5].Y = pdb.xBorder[4].Y - b_width;
                    pdb.xBorder[6].X = pdb.xBorder[0].X + pdb.m_xLabelRect.Height / 2 + 4;
                    pdb.xBorder[6].Y = pdb.xBorder[4].Y;
                    pdb.xBorder[7].X = pdb.xBorder[6].X + b_width;
                }
                pdb.xBorder[7].Y = pdb.xBorder[5].Y;
                pdb.xBorder[8].X = pdb.xBorder[6].X;
                pdb.xBorder[8].Y = pdb.xBorder[2].Y;
                pdb.xBorder[9].X = pdb.xBorder[7].X;
                pdb.xBorder[9].Y = pdb.xBorder[8].Y;
                pdb.xBorder[10].X = pdb.xBorder[0].X;
                pdb.xBorder[10].Y = pdb.xBorder[0].Y;
                pdb.xBorder[11].X = pdb.xBorder[1].X;
                pdb.xBorder[11].Y = pdb.xBorder[1].Y;
                // Borders use the label border style colour; the fill is a fan from the tip over
                // points 2, 4, 6 and 8, giving three triangles.
                engine.MakeTriangleListDrawData(ref pdb.xLabelBorderCache, pdb.xBorder, m_labelBorderStyle.m_color1.Color);
                pdb.xFill[0] = pdb.xBorder[0];
                pdb.xFill[1] = pdb.xBorder[2];
                pdb.xFill[2] = pdb.xBorder[4];
                pdb.xFill[3] = pdb.xBorder[0];
                pdb.xFill[4] = pdb.xBorder[4];
                pdb.xFill[5] = pdb.xBorder[6];
                pdb.xFill[6] = pdb.xBorder[0];
                pdb.xFill[7] = pdb.xBorder[6];
                pdb.xFill[8] = pdb.xBorder[8];
            } else {
                m_viewXY.m_iLastXAxisLabelHeight = 0;
            }

            // The X fill triangles are built outside the visibility check; RenderLabels decides
            // whether to draw them.
            ColorRD fillColor = GetIndicatorColor(cursorSeries);
            engine.MakeTriangleListDrawData(ref pdb.xLabelFillCache, pdb.xFill, fillColor.Color);

            // y label
            pdb.m_yLabelRect = engine.MeasureString(pdb.m_sYLabel, m_labelEngineFont);
            // The Y label sits one text height inside the axis area on the side facing the plot;
            // for example, an axis right edge at 60 and a 30x12 label give X 18.
            pdb.m_yLabelRect.Y = cursorPoint.Y;

            RectangleRD axisRectY = axisYRef.m_rectAxisActiveArea;
            bool axisLeft = axisRectY.X < half_viewWidth;
            pdb.m_yLabelRect.X = axisLeft ? axisRectY.Right - pdb.m_yLabelRect.Width - pdb.m_yLabelRect.Height : axisRectY.X + pdb.m_yLabelRect.Height;

            // The title colour of the attached series is used as the text colour for both labels.
            pdb.m_yLabelColor = GetTitleColor(cursorSeries);

            p = new PointFloat(axisLeft ? axisRectY.Right : axisRectY.X, cursorPoint.Y);

            if (axisYRef.m_bVisible) {
                // The reserved width is two border widths, one and a half text heights, the label
                // width and 4 pixels; for example, border 1 and a 30x12 label give 2 + 18 + 30 + 4
                // = 54.
                m_viewXY.m_iLastYAxisLabelWidth = (int)(b_width * 2 + pdb.m_yLabelRect.Height * 1.5f + pdb.m_yLabelRect.Width + 4);
                if (m_yLabelWidth < m_yLabelWidthMax * 3 / 4) {
                    m_yLabelWidthMax = m_yLabelWidth;
                    m_viewXY.m_iLastYAxisLabelWidth = m_viewXY.m_iLastYAxisLabelWidth;
                }
                if (m_yLabelWidthMax < m_yLabelWidth) {
                    m_yLabelWidthMax = m_yLabelWidth;
                }

                // Same pentagon as the X frame, turned sideways: the tip is at the axis edge at
                // the cursor Y, and the far side lies the label width plus half a text height
                // beyond the shoulders.
                if (axisLeft) {
                    pdb.yBorder[0].X = p.X - b_width;
                    pdb.yBorder[0].Y = p.Y;
                    pdb.yBorder[1].X = p.X;
                    pdb.yBorder[1].Y = p.Y;
                    pdb.yBorder[2].X = p.X - pdb.m_yLabelRect.Height / 2 - 4 - b_width;
                    pdb.yBorder[2].Y = p.Y + pdb.m_yLabelRect.Height / 2 + 4;
                    pdb.yBorder[3].X = pdb.yBorder[2].X;
                    pdb.yBorder[3].Y = pdb.yBorder[2].Y + b_width;
                    pdb.yBorder[4].X = pdb.yBorder[2].X - pdb.m_yLabelRect.Width - pdb.m_yLabelRect.Height / 2;
                    pdb.yBorder[4].Y = pdb.yBorder[2].Y;
                    pdb.yBorder[5].X = pdb.yBorder[4].X - b_width;
                    pdb.yBorder[5].Y = pdb.yBorder[3].Y;
                    pdb.yBorder[6].X = pdb.yBorder[4].X;
                    pdb.yBorder[6].Y = pdb.yBorder[0].Y - pdb.m_yLabelRect.Height / 2 - 4;
                    pdb.yBorder[7].X = pdb.yBorder[5].X;
                    pdb.yBorder[7].Y = pdb.yBorder[6].Y - b_width;
                } else {
                    pdb.yBorder[0].X = p.X + b_width;
                    pdb.yBorder[0].Y = p.Y;
                    pdb.yBorder[1].X = p.X;
                    pdb.yBorder[1].Y = p.Y;
                    pdb.yBorder[2].X = p.X + pdb.m_yLabelRect.Height / 2 + 4;
                    pdb.yBorder[2].Y = p.Y - pdb.m_yLabelRect.Height / 2 - 4;
                    pdb.yBorder[3].X = pdb.yBorder[2].X;
                    pdb.yBorder[3].Y = pdb.yBorder[2].Y - b_width;
                    pdb.yBorder[4].X = pdb.yBorder[2].X + pdb.m_yLabelRect.Width + pdb.m_yLabelRect.Height / 2;
                    pdb.yBorder[4].Y = pdb.yBorder[2].Y;
                    pdb.yBorder[5].X = pdb.yBorder[4].X + b_width;
                    pdb.yBorder[5].Y = pdb.yBorder[3].Y;
                    pdb.yBorder[6].X = pdb.yBorder[4].X;
                    pdb.yBorder[6].Y = pdb.yBorder[0].Y + pdb.m_yLabelRect.Height / 2 + 4;
                    pdb.yBorder[7].X = pdb.yBorder[5].X;
                    pdb.yBorder[7].Y = pdb.yBorder[6].Y + b_width;
                }
                pdb.yBorder[8].X = pdb.yBorder[2].X;
                pdb.yBorder[8].Y = pdb.yBorder[6].Y;
                pdb.yBorder[9].X = pdb.yBorder[8].X;
                pdb.yBorder[9].Y = pdb.yBorder[7].Y;
                // Points 10 and 11 repeat points 0 and 1 to close the last border triangle, as in
                // the X frame.
                pdb.yBorder[10] = pdb.yBorder[0];
                pdb.yBorder[11] = pdb.yBorder[1];
                engine.MakeTriangleListDrawData(ref pdb.yLabelBorderCache, pdb.yBorder, m_labelBorderStyle.m_color1.Color);
                pdb.yFill[0] = pdb.yBorder[0];
                pdb.yFill[1] = pdb.yBorder[2];
                pdb.yFill[2] = pdb.yBorder[4];
                pdb.yFill[3] = pdb.yBorder[0];
                pdb.yFill[4] = pdb.yBorder[4];
                pdb.yFill[5] = pdb.yBorder[6];
                pdb.yFill[6] = pdb.yBorder[0];
                pdb.yFill[7] = pdb.yBorder[6];
                pdb.yFill[8] = pdb.yBorder[8];
                engine.MakeTriangleListDrawData(ref pdb.yLabelFillCache, pdb.yFill, fillColor.Color);
            } else {
                m_viewXY.m_iLastYAxisLabelWidth = 0;
            }
        }

        /// <summary>
        /// Only the hair cross comes from the shared cache. The labels are drawn in
        /// RenderLabels.
        /// </summary>
        internal override void RenderHaircross(IRenderingEngine engine)
        {
            engine.DrawWithDrawData(m_cursorDrawData);
        }

        /// <summary>
        /// For each visible axis the fill is drawn first, then the text, then the border, so the
        /// border ends up on top. Without an attached series both axes count as visible. Both texts
        /// use the Y label colour, and the X text is rotated by -90 degrees around a 0.5, 0.5
        /// anchor.
        /// </summary>
        internal override void RenderLabels(IRenderingEngine engine)
        {
            SeriesBaseXY attachedSpline = pdb.m_refAttachedSeries as SeriesBaseXY;
            bool axisXVisible = true, axisYVisible = true;
            if (attachedSpline != null) {
                axisXVisible = attachedSpline.m_axisX.m_bVisible;
                axisYVisible = attachedSpline.m_axisY.m_bVisible;
            }
            if (axisXVisible) engine.DrawWithDrawData(pdb.xLabelFillCache);
            if (axisYVisible) engine.DrawWithDrawData(pdb.yLabelFillCache);
            if (axisXVisible) engine.DrawRotatedString(pdb.m_sXLabel, pdb.m_xLabelRect.Location, new PointFloat(0.5f, 0.5f), m_labelEngineFont, pdb.m_yLabelColor, -90, ref pdb.m_xLabelRect);
            if (axisYVisible) engine.DrawString(pdb.m_sYLabel, pdb.m_yLabelRect.Location, m_labelEngineFont, pdb.m_yLabelColor, ElvaRo.RenderingDefinitions.Alignment.Near, ElvaRo.RenderingDefinitions.Alignment.Center);
            if (axisXVisible) engine.DrawWithDrawData(pdb.xLabelBorderCache);
            if (axisYVisible) engine.DrawWithDrawData(pdb.yLabelBorderCache);
        }

        /// <summary>
        /// Disposes DataCursorXY resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The owned line style is disposed only when disposing is true; the reference is
            // cleared in both cases before base cleanup.
            if (disposing) {
                if (m_lineStyle != null)
                    m_lineStyle.Dispose();
            }
            m_lineStyle = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Return a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        #region Tracking helpers

        /// <summary>
        /// Carries the values from CoordsToValues into GetAxisLabelFormatted, where coords[0] seeds
        /// CalculateAutolabelsFormat.
        /// </summary>
        struct DataCursorXYDrawImpl
        {
            public DataCursorXY view;
            public double[] coords;
        }

        /// <summary>
        /// A custom tick within plus or minus unitWidth of v that has label text is returned as is.
        /// Otherwise a format is derived from the axis and made finer until v and v + unitWidth
        /// print differently. It is then handed back through axisLabelWithUnit and used to format
        /// v.
        /// </summary>
        private string GetAxisLabelFormatted(AxisBase axis, double v, double unitWidth, ref string axisLabelWithUnit, ref DataCursorXYDrawImpl d)
        {
            // Time and DateTime axes start from their time format; all other axes start from their
            // tick text format.
            string label = (axis.m_valueType == AxisValueType.Time ||
                           axis.m_valueType == AxisValueType.DateTime) ? axis.m_strTimeFormat : axis.m_strTickTextFormat;
            bool customTickFound = false;
            if (axis.m_bCustomTicksEnabled && 0 < axis.m_listSortedCustomAxisTicks.Count) {
                // Scans the sorted ticks from the one at or below v. It stops at the first tick in
                // range, where empty text ends the scan without using the tick, or once the ticks
                // pass v. For example, v 10, unit 0.5 and a tick at 10.3 use that tick's label.
                for (int i = axis.GetCustomTickIndexBelowOrAt(v, axis.m_listSortedCustomAxisTicks); i < axis.m_listSortedCustomAxisTicks.Count; i++) {
                    if (v - unitWidth <= axis.m_listSortedCustomAxisTicks[i].AxisValue && axis.m_listSortedCustomAxisTicks[i].AxisValue <= v + unitWidth) {
                        if (string.IsNullOrEmpty(axis.m_listSortedCustomAxisTicks[i].LabelText)) break;
                        label = axis.m_listSortedCustomAxisTicks[i].LabelText;
                        customTickFound = true;
                        break;
                    }
                    if (v < axis.m_listSortedCustomAxisTicks[i].AxisValue) {
                        break;
                    }
                }
            }
            if (customTickFound) return label;

            // Label text
            if (unitWidth == 0 || double.IsNaN(unitWidth) || double.IsInfinity(unitWidth)) {
                // Unit value is too small.
                label = m_sXlabelWithUnit;
            } else {
                double roundTmp = 0.0;
                // Receives the unit width and the first converted coordinate and may replace label
                // by ref.
                axis.CalculateAutolabelsFormat(unitWidth, ref label, ref roundTmp, d.coords[0]);
            }

            // Empty label
            if (string.IsNullOrEmpty(label)) {
                label = axis.GetDefaultLabelFormat();
            }

            // Check for exact decimal representation length.
            if (axis.IsLabelTimeFormat()) {
                // While v and v + unitWidth print the same, the time format is made finer by
                // adding a time part, seconds or fractions; only the last branch counts towards
                // the limit of four rounds.
                int reformats = 0;
                DateTime dtMin = axis.AxisValueToDateTime(v);
                DateTime dtMid = axis.AxisValueToDateTime(v + unitWidth);
                while (reformats < 4 && dtMin.ToString(label, CultureInfo.CurrentCulture) == dtMid.ToString(label, CultureInfo.CurrentCulture)) {
                    DateTimeFormatInfo dtfi = CultureInfo.CurrentCulture.DateTimeFormat;
                    if (label.Contains(dtfi.ShortDatePattern) && !label.Contains(dtfi.ShortTimePattern)) {
                        // A carriage return separates the time part from the date part; for
                        // example, a date-only format becomes the short time pattern, then the
                        // carriage return, then the date.
                        label = dtfi.ShortTimePattern + "\r" + label;
                    } else if (label.Contains("\r") && !label.Contains("f")) {
                        // add more seconds after dot
                        string[] tmpAxLabel = label.Split('\r');
                        string tmpAxLabelPara0 = tmpAxLabel[0];
                        int sc = tmpAxLabelPara0.IndexOf("s");
                        if (0 < sc) // add .f after (one or more) s
                        {
                            tmpAxLabelPara0 = tmpAxLabelPara0.Substring(0, sc - 1) + ".f";
                            label = tmpAxLabelPara0 + "]" + tmpAxLabel[1];
                        } else // no s , add it
                        {
                            label = tmpAxLabelPara0 + " ss.f]" + tmpAxLabel[1];
                        }
                    } else if (label == dtfi.ShortTimePattern) {
                        // A short time pattern without seconds gets seconds appended; for example,
                        // HH:mm becomes HH:mm:ss.
                        int sc = label.IndexOf("s");
                        if (0 < sc) {
                            label = label.Substring(0, sc - 1) + ".f";
                        } else {
                            label += ":ss";
                        }
                    } else {
                        string[] tmp = label.Split('\r');
                        if (1 < tmp.Length) {
                            string tmp2 = tmp[0];
                            if (tmp2[tmp2.Length - 1] != 'f') {
                                NumberFormatInfo nfi = CultureInfo.CurrentCulture.NumberFormat;
                                tmp2 += nfi.NumberDecimalSeparator;
                            }
                            tmp2 += "f";
                            label = tmp2 + "]" + tmp[1];
                        } else {
                            int sc = label.IndexOf("s");
                            if (0 < sc) {
                                string tmp2 = label.Substring(0, sc - 1);
                                if (tmp2[tmp2.Length - 1] != 'f') {
                                    NumberFormatInfo nfi = CultureInfo.CurrentCulture.NumberFormat;
                                    tmp2 += nfi.NumberDecimalSeparator;
                                }
                                label = tmp2 + ".ffff";
                            } else if (!label.Contains("s")) {
                                label += ":ss";
                            } else {
                                if (label[label.Length - 1] != 'f') {
                                    NumberFormatInfo nfi = CultureInfo.CurrentCulture.NumberFormat;
                                    label += nfi.NumberDecimalSeparator;
                                }
                                label += "f";
                            }
                        }
                        ++reformats;
                    }
                }
            } else {
                // Exponential formats are left unchanged. Otherwise a 0 is added if none is
                // present, then a # per round, until v and v + unitWidth differ or the format
                // exceeds 15 characters. For example, 0.0 with v 1.23 and unit 0.01 prints 1.2 for
                // both values, and 0.0# then separates 1.23 from 1.24.
                if (!label.Contains("E")) // No exponential format
                {
                    NumberFormatInfo nfi = CultureInfo.CurrentCulture.NumberFormat;
                    while ((v + unitWidth).ToString(label, CultureInfo.CurrentCulture) == v.ToString(label, CultureInfo.CurrentCulture)) {
                        if (!label.Contains("0")) {
                            label += "0";
                        }
                        label += "#";
                        if (15 < label.Length) {
                            break;
                        }
                    }
                }
            }
            axisLabelWithUnit = label;

            // The final format is passed as both format arguments of FormatAxisValue.
            return axis.FormatAxisValue(v, label, label, true);
        }

        #endregion

    }
}
