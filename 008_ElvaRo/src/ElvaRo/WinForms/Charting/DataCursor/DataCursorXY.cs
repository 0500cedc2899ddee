// DataCursorXY. Names:
// SetSubNodeOwners/DisposeDataCursorItems/FreeDrawData(reason)/GetLabelFillColor/GetLabelColor/UpdateHaircrossDD/UpdateRenderingData(engine, point,
// snap)/UpdateTrackingPointDD/UpdateResultTableDD/RenderHaircross/RenderLabels/RefreshResultTableData =
// ChangeParentChartNode/yweea/FreeDrawData(FreeDrawDataReason)/IndicatorDefinition/ForeColorDefinition/PrepareHaircrossAndLabels/GetNearestPointRD/HaircrossDraw/DrawResultTable/DrawHaircross/DrawLabels/UpdateResultTable
// (DataCursor's virtuals), m_ddHaircross = m_executeDrawingImage, m_labelFontShared = m_nMappedLabelFont, series
// GetDataCursorLabelColor/GetTitleTextColor = GetSeriesColor/GetToneColor, AxisX
// HasEnabledScaleBreaks/FindAxisRangeAtCoordinate/AxisRange.DrawRectangle = AxisX HasScales/ConvertScreenToAxisValue/Lcal.oqoit, GetNearestDataPoint
// = IDataCursor ycqvk (public point at the boundary), view m_drawRoundGraphRectInside = ViewXY.natrc, chart m_iClientSizeW/H = lmtct/lmtcs,
// StockSeries' closest index = m_iClosestIndex. The properties are plain properties (as DataCursorPolar), and the view's cursor label-size fields are
// not written (the chart reads none: LightningChart.XYAndMapRendering RenderDataCursor).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ComponentModel;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;

namespace ElvaRo.WinForms.Charting.DataCursor
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using LinePattern = ElvaRo.RenderingDefinitions.LinePattern;
    using LineAntialias = ElvaRo.RenderingDefinitions.LineAntialias;
    using LineJointMitering = ElvaRo.RenderingDefinitions.LineJointMitering;
    using Alignment = ElvaRo.RenderingDefinitions.Alignment;
    /// <summary> Represent XY type of DataCursor. </summary>
    [Serializable]
    [System.ComponentModel.Description("DataCursor shows information about the closest data value to the mouse cursor.")]
    public class DataCursorXY : DataCursor
    {
        #region Member Variables

        [NonSerialized]
        internal DataCursorItems2D m_dataCursorItems;

        internal LineStyle m_lineStyle;


        [NonSerialized]
        private string m_strXFormat = "";
        [NonSerialized]
        private ViewXY m_view = null;
        internal ConfigureXY m_Configure;

        #endregion


        /// <summary> Initializes a new DataCursorXY object. </summary>
        public DataCursorXY()
            : this(null)
        {
        }


        /// <summary> Initializes a new DataCursorXY object. </summary>
        public DataCursorXY(IChartNode owner) : base(owner)
        {
            Initialize();
        }


        private void Initialize()
        {
            m_dataCursorItems = new DataCursorItems2D();
            m_Configure = new ConfigureXY(this);
            m_lineStyle = new LineStyle(this) { m_enumPattern = ElvaRo.WinForms.Charting.LinePattern.Dot };
        }



        internal override bool ChangeParentChartNode(IChartNodeInt owner)
        {
            bool flag = base.ChangeParentChartNode(owner);
            m_view = owner as ViewXY;
            if (null != m_results)
            {
                flag |= m_results.ChangeParentChartNode(this);
            }
            return flag;
        }


        private void SetLineStyle(LineStyle lineStyle)
        {
            if (null != m_lineStyle && m_lineStyle != lineStyle)
            {
                m_lineStyle.Dispose();
            }

            m_lineStyle = lineStyle;
        }

        /// <summary> Gets and sets tracking point style. </summary>
        [Description("Gets and sets tracking point style.")]
        public PointShapeStyle TrackingPointStyle
        {
            get { return m_trackingPointStyle; }
            set
            {
                SetTrackingPointStyle(value);
                ExecPropertyChanged(this, this, 0U, "");
            }
        }

        /// <summary> Gets and sets line style. </summary>
        [Description("Gets and sets line style.")]
        public LineStyle LineStyle
        {
            get { return m_lineStyle; }
            set
            {
                SetLineStyle(value);
                ExecPropertyChanged(this, this, 0U, "");
            }
        }

        /// <summary> Gets and sets Configuration. </summary>
        [Description("Gets and sets Configuration.")]
        public ConfigureXY Configuration
        {
            get { return m_Configure; }
            set
            {
                m_Configure = value;
                ExecPropertyChanged(this, this, 0U, "");
            }
        }



        internal override void yweea(bool disposing)
        {
            if (disposing)
            {
                if (null != m_dataCursorItems) m_dataCursorItems.Dispose();
            }

            m_dataCursorItems = null;
        }


        internal override void FreeDrawData(FreeDrawDataReason data)
        {
            base.FreeDrawData(data);
        }

        internal override ColorRD IndicatorDefinition(ChartNode series)
        {
            ColorRD color = ColorRD.White;

            if (series is SeriesBaseXY seriesXY)
            {
                color = seriesXY.GetSeriesColor();
            }

            color = color.CalculateGradient(m_Chart.m_fillBackground.m_color, 50);
            color = ColorRD.FromArgb(200, color);

            return color;
        }

        internal override ColorRD ForeColorDefinition(ChartNode series)
        {
            ColorRD color = ColorRD.White;

            if (series is SeriesBaseXY seriesXY)
            {
                color = seriesXY.GetToneColor();
            }

            return color;
        }

        internal override void PrepareHaircrossAndLabels(IRenderingEngine engine, PointFloat point)
        {
            ViewBase view = m_view as ViewBase;

            // The crosshair stays one pixel inside the view margins on every side.
            float left = view.m_iMarginLeft + 1;
            float top = view.m_iMarginTop + 1;
            float right = m_Chart.lmtct - view.m_iMarginRight - 1;
            float bottom = m_Chart.lmtcs - view.m_iMarginBottom - 1;

            // Half the tracking point size is the gap left on each side of the nearest point; for
            // a 9 by 9 point the lines stop 4.5 pixels away from the point.
            float pw2 = (float)m_trackingPointStyle.m_dWidth / 2;
            float ph2 = (float)m_trackingPointStyle.m_dHeight / 2;

            PointFloat[] aver = new PointFloat[4];
            if (m_Configure.XAxisLineVisible)
            {
                aver[0] = new PointFloat(point.X, top);
                aver[1] = new PointFloat(point.X, point.Y - ph2);
                aver[2] = new PointFloat(point.X, point.Y + ph2);
                aver[3] = new PointFloat(point.X, bottom);
            }

            PointFloat[] averh = new PointFloat[4];
            if (m_Configure.YAxisLineVisible)
            {
                averh[0] = new PointFloat(left, point.Y);
                averh[1] = new PointFloat(point.X - pw2, point.Y);
                averh[2] = new PointFloat(point.X + pw2, point.Y);
                averh[3] = new PointFloat(right, point.Y);
            }

            int lineCount = 0;
            if (m_Configure.XAxisLineVisible)
            {
                lineCount = lineCount + 4;
            }
            if (m_Configure.YAxisLineVisible)
            {
                lineCount = lineCount + 4;
            }
            var aver_temp = new PointFloat[lineCount];

            int i;
            if (m_Configure.XAxisLineVisible)
            {
                for (i = 0; i < 4; i++)
                {
                    aver_temp[i] = aver[i];
                }
            }

            // The X-line segments, when present, fill slots 0..3 and the Y-line segments always
            // fill the last four slots, so with both lines on the array holds 8 points and with
            // only the Y line it holds 4 starting at index 0.
            i = aver_temp.Length - 1;
            int j = 0;
            if (m_Configure.YAxisLineVisible)
            {
                int k = i - 3;
                for (; j < 4; j++)
                {
                    aver_temp[k] = averh[j];
                    k++;
                }
            }

            // The point list is drawn as separate two-point segments, so each crosshair line is
            // split around the tracking point: top to the point minus half its height, then the
            // point plus half its height to bottom, leaving a gap the size of the tracking point.
            engine.MakeLineDrawData(LineDrawDataType.Undefined, ref m_executeDrawingImage, aver_temp, true,
                        (float)m_lineStyle.m_dWidth,
                        (LinePattern)m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale,
                        (LineAntialias)m_lineStyle.m_enumAntiAliasing, m_lineStyle.natjm, LineJointMitering.Mitered,
                        false, false, true);

            return;
        }


        /// <summary>
        /// Finds the nearest data point to the mouse across all series that have cursor tracking
        /// on, fills the result table for it and for every series that shares that point, then
        /// draws the crosshair, tracking point and labels. Returns a NaN point when no series
        /// yields a value, and in that case nothing is drawn.
        /// </summary>
        internal override PointFloat GetNearestPointRD(IRenderingEngine engine, PointFloat mousePoint, bool render)
        {
            // The cached state is created on demand because it is not serialized and is nulled on
            // release.
            if (null == m_dataCursorItems)
            {
                m_dataCursorItems = new DataCursorItems2D();
            }

            var cursorSeries = new List<IDataCursor<PointDouble2D>>();
            var views = m_view.GetAll2DSeries();
            foreach (var series in views)
            {
                if (series is IDataCursor<PointDouble2D> && series.m_bEnableCursorTracking)
                {
                    cursorSeries.Add(series as IDataCursor<PointDouble2D>);
                }
            }

            float minDistance = float.MaxValue;
            PointFloat nearestPoint = new PointFloat(float.NaN, float.NaN);
            m_dataCursorItems.ClosestItem = null;
            PointDouble2D nearestValue = new PointDouble2D(double.NaN, double.NaN);
            var overlappingSeries = new List<IDataCursor<PointDouble2D>>(10);
            foreach (var seriesCordinate in cursorSeries)
            {
                var series = seriesCordinate as SeriesBaseXY;
                AxisX axisX = series.m_axisX;

                Lcal breakGroup = null;
                // When the X axis has scale breaks and the mouse lies over one, a series that is
                // not continuous over breaks is skipped if no break group is found; otherwise the
                // whole axis range is used as the group.
                if (axisX.HasScales() && axisX.ConvertScreenToAxisValue((int)mousePoint.X, 0, out breakGroup))
                {
                    if (null == breakGroup && false == series.m_bContinuousOverScaleBreak)
                    {
                        continue;
                    }
                }
                else
                {
                    breakGroup = axisX.m_mainArea;
                }

                // Series that are continuous over scale breaks are always searched; others only
                // when the mouse lies inside their break group's area.
                bool a = series.m_bContinuousOverScaleBreak || (breakGroup.oqoit.Contains(mousePoint));
                if (a)
                {
                    var value = seriesCordinate.ycqvk(ChartExtensions.PointRDToPoint(mousePoint), this, out ElvaRo.WinForms.Charting.PointFloat pointFound, out float f);
                    PointFloat point = ChartExtensions.PointToPointRD(pointFound);
                    // A NaN Y means the series had no point to offer at this position.
                    if (double.IsNaN(value.m_Y))
                        continue;

                    // Stock series are matched by column: the mouse must be within half the wider
                    // of item and stick width (plus one) horizontally, e.g. widths 7 and 3 allow
                    // up to 4 pixels, and then only the vertical distance, squared, ranks them.
                    if (seriesCordinate is StockSeries stockSeries)
                    {
                        f = Math.Abs(point.X - mousePoint.X);
                        var s = Math.Max(stockSeries.m_iItemWidth, stockSeries.m_iStickWidth);
                        if (!(f <= (s + 1) / 2)) continue;

                        f = point.Y - mousePoint.Y;
                        f *= f;
                    }
                    else
                        f = MathRoutines.RelativeDistanceOfPoints(point, mousePoint);

                    // Ties are accepted with less-or-equal so a later series at the same distance
                    // can be grouped with the current nearest one instead of being dropped.
                    if (f <= minDistance)
                    {
                        // On an exact distance tie, a point with the same data value, or one whose
                        // X and Y both differ by less than 1e-6, is added as an overlapping series
                        // instead of replacing the nearest.
                        if (0 == f.CompareTo(minDistance))
                        {
                            if ((value.m_X == nearestValue.m_X) && (value.m_Y == nearestValue.m_Y))
                            {
                                overlappingSeries.Add(seriesCordinate);
                                continue;
                            }
                            else
                            {
                                double xDistance = value.m_X - nearestValue.m_X;
                                double yDistance = value.m_Y - nearestValue.m_Y;

                                if (xDistance < 0)
                                    xDistance = -xDistance;
                                if (yDistance < 0)
                                    yDistance = -yDistance;
                                // Log10 of a zero difference is negative infinity, which passes
                                // the threshold test; a NaN difference fails it.
                                xDistance = Math.Log10(xDistance);
                                yDistance = Math.Log10(yDistance);

                                if (xDistance < -6 && yDistance < -6)
                                {
                                    overlappingSeries.Add(seriesCordinate);
                                    continue;
                                }
                            }
                        }

                        // A strictly closer point, or a tie with a different value, starts a new
                        // overlap group.
                        overlappingSeries.Clear();
                        nearestPoint = point;
                        minDistance = f;
                        nearestValue = value;
                        m_dataCursorItems.ClosestItem = seriesCordinate as SeriesBaseXY;
                    }
                }
            }

            var nearestSeries = m_dataCursorItems.ClosestItem as SeriesBaseXY;
            // Labels are updated before the result table so the formatted X, Y and tag strings
            // read in AddResultTableRows belong to this search.
            UpdateAxisLabels(engine, nearestPoint, nearestValue, nearestSeries);
            // The result table is reset here, before the nearest and overlapping series add their
            // rows.
            m_results.ClearEntries();
            if (null != nearestSeries)
            {
                // When the event supplies text, that text replaces the standard rows for the
                // series; otherwise the default rows are added.
                AddResultTableRows(nearestSeries);
            }

            // Overlapping series all report the nearest value, not their own, since they were
            // grouped for sharing it.
            foreach (var seriesCordinate in overlappingSeries)
            {
                var series = seriesCordinate as SeriesBaseXY;
                if (null != series)
                {
                    AddResultTableRows(series);
                }
            }

            // Nothing is drawn when no series produced a point.
            if (float.IsNaN(nearestPoint.X))
            {
                return nearestPoint;
            }

            if (m_bShowHaircross)
            {
                if (m_Configure.YAxisLineVisible || m_Configure.XAxisLineVisible)
                {
                    PrepareHaircrossAndLabels(engine, nearestPoint);
                }
            }

            if (m_bShowTrackingPoint)
            {
                HaircrossDraw(engine, nearestPoint);
            }

            DrawResultTable(engine, nearestPoint);

            return nearestPoint;
        }

        /// <summary>
        /// Adds the default result table rows for one series: X, Y and an optional tag for ordinary
        /// series, the flagged fields for intensity series, and date, open, low, high, close,
        /// volume and transaction for stock series with a valid selected index.
        /// </summary>
        private void AddResultTableRows(SeriesBaseXY series)
        {
            if (null == series)
            {
                return;
            }

            if (!m_bShowResultTable)
            {
                return;
            }
            var values = new List<string>();
            string text = series.GetTitleText();

            if (!(series is StockSeries) && !(series is IntensitySeriesBase))
            {
                values.Add(m_dataCursorItems.StrXLabel);
                UpdateResultTable(series, text, BuiltInStrings.XAsString, values);
                values.Clear();

                values.Add(m_dataCursorItems.StrYLabel);
                UpdateResultTable(series, text, BuiltInStrings.YAsString, values);
                values.Clear();

                // The tag row appears only when a tag text was captured.
                if (m_dataCursorItems.StrTag != "")
                {
                    values.Add(m_dataCursorItems.StrTag);
                    UpdateResultTable(series, text, m_strTag, values);
                    values.Clear();
                }
            }

            if (series is IntensitySeriesBase surface)
            {
                {
                    values.Add(m_dataCursorItems.StrXLabel);
                    UpdateResultTable(series, text, BuiltInStrings.XAsString, values);
                }

                {
                    values.Clear();
                    values.Add(m_dataCursorItems.StrYLabel);
                    UpdateResultTable(series, text, BuiltInStrings.YAsString, values);
                }

                {
                    values.Clear();
                    values.Add(surface.m_dCursoredValue.ToString());
                    UpdateResultTable(series, text, BuiltInStrings.ValueAsString, values);
                }

                // The color row is shown only for paletted or surface-point fills; none and toned
                // fills give no color row.
                switch (surface.m_fillStyle)
                {
                    case IntensityFillStyle.None:
                    case IntensityFillStyle.Toned:
                        return;

                    case IntensityFillStyle.FromSurfacePoints:
                    case IntensityFillStyle.Paletted:
                        values.Clear();
                        values.Add(surface.GetSeriesColor().ToString());
                        UpdateResultTable(series, text, BuiltInStrings.ColorAsString, values);
                        return;
                }
            }

            // A negative index means the stock series has no selected data point, so no stock rows
            // are added.
            if (series is StockSeries && 0 <= ((StockSeries)series).m_iClosestIndex)
            {
                StockSeries stockSeries = (StockSeries)series;
                StockSeriesData d = stockSeries.m_aDataPoints[stockSeries.m_iClosestIndex];

                string numberFormat = "F4";
                values.Clear();
                values.Add(d.Date.ToString(stockSeries.m_axisX.m_strLabelsTimeFormat));
                UpdateResultTable(series, text, BuiltInStrings.DateTimeAsString, values);
                values.Clear();
                values.Add(d.Open.ToString(numberFormat));
                UpdateResultTable(series, text, BuiltInStrings.OpenAsString, values);
                values.Clear();
                values.Add(d.Low.ToString(numberFormat));
                UpdateResultTable(series, text, BuiltInStrings.LowAsString, values);

                values.Clear();
                values.Add(d.High.ToString(numberFormat));
                UpdateResultTable(series, text, BuiltInStrings.HighAsString, values);

                values.Clear();
                values.Add(d.Close.ToString(numberFormat));
                UpdateResultTable(series, text, BuiltInStrings.CloseAsString, values);

                values.Clear();
                values.Add(d.Volume.ToString());
                UpdateResultTable(series, text, BuiltInStrings.VolumeAsString, values);

                values.Clear();
                values.Add(d.Transaction.ToString());
                UpdateResultTable(series, text, BuiltInStrings.TransactionAsString, values);
            }
        }


        /// <summary>
        /// Formats the X and Y value texts for the nearest point and builds the geometry of the
        /// axis labels. With no nearest series it zeroes the view's label sizes and returns,
        /// leaving earlier texts unchanged.
        /// </summary>
        private void UpdateAxisLabels(IRenderingEngine engine, PointFloat point, PointDouble2D value, ChartNode node)
        {
            FormatContext context;
            context.Owner = this;

            SeriesBaseXY seriesXY = node as SeriesBaseXY;
            if (null == seriesXY)
            {
                return;
            }

            AxisX xAxis = seriesXY.m_axisX;
            AxisY yAxis = seriesXY.m_axisY;

            context.AxisValues = null;
            m_dataCursorItems.StrTag = "";

            // X
            int[] xValues = { (int)point.X, (int)point.X + 1 };
            xAxis.CoordsToValues(xValues, out context.AxisValues, false);
            double resolution = (context.AxisValues[1] - context.AxisValues[0]) / 2;
            if (resolution < 0)
                resolution = -resolution;
            // The X format is passed by reference so the format found here is kept for later
            // calls.
            m_dataCursorItems.StrXLabel = FormatCursorValue(xAxis, value.m_X, resolution, ref m_strXFormat, ref context);

            // Y
            int viewCenterX = (int)(m_view.natrc.X + m_view.natrc.Width / 2);
            float[] yValues = { point.Y, point.Y + 1 };
            yAxis.CoordsToValues(yValues, out context.AxisValues, false);
            resolution = context.AxisValues[1] - context.AxisValues[0];
            if (resolution < 0)
                resolution = -resolution;
            // The Y format is stored back into the Y axis field passed by reference, so
            // FormatCursorValue changes that axis setting.
            m_dataCursorItems.StrYLabel = FormatCursorValue(yAxis, value.m_Y, resolution, ref yAxis.m_strTickTextFormat, ref context);

            if (m_bShowTag && null != value.Tag)
            {
                m_dataCursorItems.StrTag = value.Tag.ToString();
            }

            // Value texts are still computed when labels are hidden, since the result table needs
            // them.
            if (!m_bShowLabels && false == m_Configure.XAxisLabelVisible && false == m_Configure.YAxisLabelVisible)
            {
                return;
            }

            if (m_Configure.XAxisLabelVisible)
            {
                ColorRD backgroundColor = IndicatorDefinition(seriesXY);

                m_dataCursorItems.RectXLabel = engine.MeasureString(m_dataCursorItems.StrXLabel, m_nMappedLabelFont);
                m_dataCursorItems.RectXLabel.X = point.X;

                int viewCenterY = (int)(m_view.natrc.Y + m_view.natrc.Height / 2);
                RectangleRD bounds = xAxis.m_rectAxisActiveArea;
                bool axisBelowCenter = viewCenterY < bounds.Y;
                // The X label is placed beyond the axis edge that faces away from the plot center;
                // its text is drawn rotated by -90 degrees, so its width runs vertically.
                m_dataCursorItems.RectXLabel.Y = (axisBelowCenter ? bounds.Y + m_dataCursorItems.RectXLabel.Width / 2 + m_dataCursorItems.RectXLabel.Height : bounds.Bottom - m_dataCursorItems.RectXLabel.Width / 2 - m_dataCursorItems.RectXLabel.Height);

                float borderWidth = (float)m_labelBorderStyle.m_dWidth;
                PointFloat anchor = new PointFloat(point.X, axisBelowCenter ? bounds.Y : bounds.Bottom);
                // Label size covers both borders, the text width, one and a half times the text
                // height and 4 pixels of padding; the axis layout keeps room for it (view's running maximum).
                float labelSize = borderWidth * 2.0f + m_dataCursorItems.RectXLabel.Width + m_dataCursorItems.RectXLabel.Height * 1.5f + 4.0f;

                // The 12 border points trace the arrow-shaped outline: tip at the anchor on the
                // axis, widening by half the text height plus 4 pixels, then along the text
                // length. Points 10 and 11 repeat 0 and 1 to close it.
                if (axisBelowCenter)
                {
                    m_dataCursorItems.XLabelBorderTriangle[0].X = anchor.X;
                    m_dataCursorItems.XLabelBorderTriangle[0].Y = anchor.Y + borderWidth;

                    m_dataCursorItems.XLabelBorderTriangle[1] = anchor;

                    m_dataCursorItems.XLabelBorderTriangle[2].X = anchor.X + m_dataCursorItems.RectXLabel.Height / 2 + 4;
                    m_dataCursorItems.XLabelBorderTriangle[2].Y = anchor.Y + m_dataCursorItems.RectXLabel.Height / 2 + 4 + borderWidth;

                    m_dataCursorItems.XLabelBorderTriangle[3].X = m_dataCursorItems.XLabelBorderTriangle[2].X + borderWidth;
                    m_dataCursorItems.XLabelBorderTriangle[3].Y = m_dataCursorItems.XLabelBorderTriangle[2].Y;

                    m_dataCursorItems.XLabelBorderTriangle[4].X = m_dataCursorItems.XLabelBorderTriangle[2].X;
                    m_dataCursorItems.XLabelBorderTriangle[4].Y = m_dataCursorItems.XLabelBorderTriangle[2].Y + m_dataCursorItems.RectXLabel.Width + m_dataCursorItems.RectXLabel.Height;

                    m_dataCursorItems.XLabelBorderTriangle[5].X = m_dataCursorItems.XLabelBorderTriangle[3].X;
                    m_dataCursorItems.XLabelBorderTriangle[5].Y = m_dataCursorItems.XLabelBorderTriangle[4].Y + borderWidth;

                    m_dataCursorItems.XLabelBorderTriangle[6].X = m_dataCursorItems.XLabelBorderTriangle[0].X - m_dataCursorItems.RectXLabel.Height / 2 - 4;
                    m_dataCursorItems.XLabelBorderTriangle[6].Y = m_dataCursorItems.XLabelBorderTriangle[4].Y;

                    m_dataCursorItems.XLabelBorderTriangle[7].X = m_dataCursorItems.XLabelBorderTriangle[6].X - borderWidth;
                }
                else
                {
                    m_dataCursorItems.XLabelBorderTriangle[0].X = anchor.X;
                    m_dataCursorItems.XLabelBorderTriangle[0].Y = anchor.Y - borderWidth;

                    m_dataCursorItems.XLabelBorderTriangle[1] = anchor;

                    m_dataCursorItems.XLabelBorderTriangle[2].X = anchor.X - m_dataCursorItems.RectXLabel.Height / 2 - 4;
                    m_dataCursorItems.XLabelBorderTriangle[2].Y = anchor.Y - m_dataCursorItems.RectXLabel.Height / 2 - 4 - borderWidth;

                    m_dataCursorItems.XLabelBorderTriangle[3].X = m_dataCursorItems.XLabelBorderTriangle[2].X - borderWidth;
                    m_dataCursorItems.XLabelBorderTriangle[3].Y = m_dataCursorItems.XLabelBorderTriangle[2].Y;

                    m_dataCursorItems.XLabelBorderTriangle[4].X = m_dataCursorItems.XLabelBorderTriangle[2].X;
                    m_dataCursorItems.XLabelBorderTriangle[4].Y = m_dataCursorItems.XLabelBorderTriangle[2].Y - m_dataCursorItems.RectXLabel.Width - m_dataCursorItems.RectXLabel.Height;

                    m_dataCursorItems.XLabelBorderTriangle[5].X = m_dataCursorItems.XLabelBorderTriangle[3].X;
                    m_dataCursorItems.XLabelBorderTriangle[5].Y = m_dataCursorItems.XLabelBorderTriangle[4].Y - borderWidth;

                    m_dataCursorItems.XLabelBorderTriangle[6].X = m_dataCursorItems.XLabelBorderTriangle[0].X + m_dataCursorItems.RectXLabel.Height / 2 + 4;
                    m_dataCursorItems.XLabelBorderTriangle[6].Y = m_dataCursorItems.XLabelBorderTriangle[4].Y;

                    m_dataCursorItems.XLabelBorderTriangle[7].X = m_dataCursorItems.XLabelBorderTriangle[6].X + borderWidth;
                }

                m_dataCursorItems.XLabelBorderTriangle[7].Y = m_dataCursorItems.XLabelBorderTriangle[5].Y;

                m_dataCursorItems.XLabelBorderTriangle[8].X = m_dataCursorItems.XLabelBorderTriangle[6].X;
                m_dataCursorItems.XLabelBorderTriangle[8].Y = m_dataCursorItems.XLabelBorderTriangle[2].Y;

                m_dataCursorItems.XLabelBorderTriangle[9].X = m_dataCursorItems.XLabelBorderTriangle[7].X;
                m_dataCursorItems.XLabelBorderTriangle[9].Y = m_dataCursorItems.XLabelBorderTriangle[8].Y;

                m_dataCursorItems.XLabelBorderTriangle[10].X = m_dataCursorItems.XLabelBorderTriangle[0].X;
                m_dataCursorItems.XLabelBorderTriangle[10].Y = m_dataCursorItems.XLabelBorderTriangle[0].Y;

                m_dataCursorItems.XLabelBorderTriangle[11].X = m_dataCursorItems.XLabelBorderTriangle[1].X;
                m_dataCursorItems.XLabelBorderTriangle[11].Y = m_dataCursorItems.XLabelBorderTriangle[1].Y;

                // Border
                if (m_Configure.m_bXAxisLabelUseSeriesColor)
                {
                    engine.MakeTriangleListDrawData(ref m_dataCursorItems.XLabelBorderDD, m_dataCursorItems.XLabelBorderTriangle, m_labelBorderStyle.m_color1.Color);
                }
                else
                {
                    engine.MakeTriangleListDrawData(ref m_dataCursorItems.XLabelBorderDD, m_dataCursorItems.XLabelBorderTriangle, m_Configure.m_XAxisLabelBorderColor.Color);
                }

                // Background
                m_dataCursorItems.XLabelFillTriangle[0] = m_dataCursorItems.XLabelBorderTriangle[0];
                m_dataCursorItems.XLabelFillTriangle[1] = m_dataCursorItems.XLabelBorderTriangle[2];
                m_dataCursorItems.XLabelFillTriangle[2] = m_dataCursorItems.XLabelBorderTriangle[4];
                m_dataCursorItems.XLabelFillTriangle[3] = m_dataCursorItems.XLabelBorderTriangle[0];
                m_dataCursorItems.XLabelFillTriangle[4] = m_dataCursorItems.XLabelBorderTriangle[4];
                m_dataCursorItems.XLabelFillTriangle[5] = m_dataCursorItems.XLabelBorderTriangle[6];
                m_dataCursorItems.XLabelFillTriangle[6] = m_dataCursorItems.XLabelBorderTriangle[0];
                m_dataCursorItems.XLabelFillTriangle[7] = m_dataCursorItems.XLabelBorderTriangle[6];
                m_dataCursorItems.XLabelFillTriangle[8] = m_dataCursorItems.XLabelBorderTriangle[8];

                if (m_Configure.m_bXAxisLabelUseSeriesColor)
                {
                    engine.MakeTriangleListDrawData(ref m_dataCursorItems.XLabelDD, m_dataCursorItems.XLabelFillTriangle, backgroundColor.Color);
                }
                else
                {
                    engine.MakeTriangleListDrawData(ref m_dataCursorItems.XLabelDD, m_dataCursorItems.XLabelFillTriangle, m_Configure.m_XAxisLabelBackground.Color);
                }
            }


            if (m_Configure.YAxisLabelVisible)
            {
                ColorRD backgroundColor = IndicatorDefinition(seriesXY);

                float borderWidth = (float)m_labelBorderStyle.m_dWidth;

                m_dataCursorItems.RectYLabel = engine.MeasureString(m_dataCursorItems.StrYLabel, m_nMappedLabelFont);
                m_dataCursorItems.RectYLabel.Y = point.Y;

                RectangleRD bounds = yAxis.m_rectAxisActiveArea;
                // The Y label goes on the outer side of the axis, chosen by whether the axis lies
                // left of the plot's horizontal center.
                bool axisLeftOfCenter = bounds.X < viewCenterX;
                m_dataCursorItems.RectYLabel.X = (axisLeftOfCenter ? bounds.Right - m_dataCursorItems.RectYLabel.Width - m_dataCursorItems.RectYLabel.Height : bounds.X + m_dataCursorItems.RectYLabel.Height);

                m_dataCursorItems.LabelColor = ForeColorDefinition(seriesXY);

                PointFloat anchor = new PointFloat(axisLeftOfCenter ? bounds.Right : bounds.X, point.Y);
                float labelSize = borderWidth * 2.0f + m_dataCursorItems.RectYLabel.Height * 1.0f + m_dataCursorItems.RectYLabel.Width + 4.0f;

                if (axisLeftOfCenter)
                {
                    m_dataCursorItems.YLabelBorderTriangle[0].X = anchor.X - borderWidth;
                    m_dataCursorItems.YLabelBorderTriangle[0].Y = anchor.Y;

                    m_dataCursorItems.YLabelBorderTriangle[1] = anchor;

                    m_dataCursorItems.YLabelBorderTriangle[2].X = anchor.X - m_dataCursorItems.RectYLabel.Height / 2 - 4 - borderWidth;
                    m_dataCursorItems.YLabelBorderTriangle[2].Y = anchor.Y + m_dataCursorItems.RectYLabel.Height / 2 + 4;

                    m_dataCursorItems.YLabelBorderTriangle[3].X = m_dataCursorItems.YLabelBorderTriangle[2].X;
                    m_dataCursorItems.YLabelBorderTriangle[3].Y = m_dataCursorItems.YLabelBorderTriangle[2].Y + borderWidth;

                    m_dataCursorItems.YLabelBorderTriangle[4].X = m_dataCursorItems.YLabelBorderTriangle[2].X - m_dataCursorItems.RectYLabel.Width - m_dataCursorItems.RectYLabel.Height / 2;
                    m_dataCursorItems.YLabelBorderTriangle[4].Y = m_dataCursorItems.YLabelBorderTriangle[2].Y;

                    m_dataCursorItems.YLabelBorderTriangle[5].X = m_dataCursorItems.YLabelBorderTriangle[4].X - borderWidth;
                    m_dataCursorItems.YLabelBorderTriangle[5].Y = m_dataCursorItems.YLabelBorderTriangle[3].Y;

                    m_dataCursorItems.YLabelBorderTriangle[6].X = m_dataCursorItems.YLabelBorderTriangle[4].X;
                    m_dataCursorItems.YLabelBorderTriangle[6].Y = m_dataCursorItems.YLabelBorderTriangle[0].Y - m_dataCursorItems.RectYLabel.Height / 2 - 4;

                    m_dataCursorItems.YLabelBorderTriangle[7].X = m_dataCursorItems.YLabelBorderTriangle[5].X;
                    m_dataCursorItems.YLabelBorderTriangle[7].Y = m_dataCursorItems.YLabelBorderTriangle[6].Y - borderWidth;
                }
                else
                {
                    m_dataCursorItems.YLabelBorderTriangle[0].X = anchor.X + borderWidth;
                    m_dataCursorItems.YLabelBorderTriangle[0].Y = anchor.Y;

                    m_dataCursorItems.YLabelBorderTriangle[1] = anchor;

                    m_dataCursorItems.YLabelBorderTriangle[2].X = anchor.X + m_dataCursorItems.RectYLabel.Height / 2 + 4;
                    m_dataCursorItems.YLabelBorderTriangle[2].Y = anchor.Y - m_dataCursorItems.RectYLabel.Height / 2 - 4;

                    m_dataCursorItems.YLabelBorderTriangle[3].X = m_dataCursorItems.YLabelBorderTriangle[2].X;
                    m_dataCursorItems.YLabelBorderTriangle[3].Y = m_dataCursorItems.YLabelBorderTriangle[2].Y - borderWidth;

                    m_dataCursorItems.YLabelBorderTriangle[4].X = m_dataCursorItems.YLabelBorderTriangle[2].X + m_dataCursorItems.RectYLabel.Width + m_dataCursorItems.RectYLabel.Height / 2;
                    m_dataCursorItems.YLabelBorderTriangle[4].Y = m_dataCursorItems.YLabelBorderTriangle[2].Y;

                    m_dataCursorItems.YLabelBorderTriangle[5].X = m_dataCursorItems.YLabelBorderTriangle[4].X + borderWidth;
                    m_dataCursorItems.YLabelBorderTriangle[5].Y = m_dataCursorItems.YLabelBorderTriangle[3].Y;

                    m_dataCursorItems.YLabelBorderTriangle[6].X = m_dataCursorItems.YLabelBorderTriangle[4].X;
                    m_dataCursorItems.YLabelBorderTriangle[6].Y = m_dataCursorItems.YLabelBorderTriangle[0].Y + m_dataCursorItems.RectYLabel.Height / 2 + 4;

                    m_dataCursorItems.YLabelBorderTriangle[7].X = m_dataCursorItems.YLabelBorderTriangle[5].X;
                    m_dataCursorItems.YLabelBorderTriangle[7].Y = m_dataCursorItems.YLabelBorderTriangle[6].Y + borderWidth;
                }

                m_dataCursorItems.YLabelBorderTriangle[8].X = m_dataCursorItems.YLabelBorderTriangle[2].X;
                m_dataCursorItems.YLabelBorderTriangle[8].Y = m_dataCursorItems.YLabelBorderTriangle[6].Y;

                m_dataCursorItems.YLabelBorderTriangle[9].X = m_dataCursorItems.YLabelBorderTriangle[8].X;
                m_dataCursorItems.YLabelBorderTriangle[9].Y = m_dataCursorItems.YLabelBorderTriangle[7].Y;

                m_dataCursorItems.YLabelBorderTriangle[10] = m_dataCursorItems.YLabelBorderTriangle[0];
                m_dataCursorItems.YLabelBorderTriangle[11] = m_dataCursorItems.YLabelBorderTriangle[1];

                if (m_Configure.m_bYAxisLabelUseSeriesColor)
                {
                    engine.MakeTriangleListDrawData(ref m_dataCursorItems.YLabelBorderDD, m_dataCursorItems.YLabelBorderTriangle, m_labelBorderStyle.m_color1.Color);
                }
                else
                {
                    engine.MakeTriangleListDrawData(ref m_dataCursorItems.YLabelBorderDD, m_dataCursorItems.YLabelBorderTriangle, m_Configure.m_YAxisLabelBorderColor.Color);
                }

                // Background
                m_dataCursorItems.YLabelFillTriangle[0] = m_dataCursorItems.YLabelBorderTriangle[0];
                m_dataCursorItems.YLabelFillTriangle[1] = m_dataCursorItems.YLabelBorderTriangle[2];
                m_dataCursorItems.YLabelFillTriangle[2] = m_dataCursorItems.YLabelBorderTriangle[4];
                m_dataCursorItems.YLabelFillTriangle[3] = m_dataCursorItems.YLabelBorderTriangle[0];
                m_dataCursorItems.YLabelFillTriangle[4] = m_dataCursorItems.YLabelBorderTriangle[4];
                m_dataCursorItems.YLabelFillTriangle[5] = m_dataCursorItems.YLabelBorderTriangle[6];
                m_dataCursorItems.YLabelFillTriangle[6] = m_dataCursorItems.YLabelBorderTriangle[0];
                m_dataCursorItems.YLabelFillTriangle[7] = m_dataCursorItems.YLabelBorderTriangle[6];
                m_dataCursorItems.YLabelFillTriangle[8] = m_dataCursorItems.YLabelBorderTriangle[8];

                if (m_Configure.m_bYAxisLabelUseSeriesColor)
                {
                    engine.MakeTriangleListDrawData(ref m_dataCursorItems.YLabelDD, m_dataCursorItems.YLabelFillTriangle, backgroundColor.Color);
                }
                else
                {
                    engine.MakeTriangleListDrawData(ref m_dataCursorItems.YLabelDD, m_dataCursorItems.YLabelFillTriangle, m_Configure.m_YAxisLabelBackground.Color);
                }
            }
        }

        internal override void DrawHaircross(IRenderingEngine engine)
        {
            if (m_Configure.YAxisLineVisible || m_Configure.XAxisLineVisible)
                engine.DrawWithDrawData(m_executeDrawingImage);
        }

        /// <summary>
        /// Draws the label backgrounds first, then the texts, then the borders, so the borders stay
        /// on top of both.
        /// </summary>
        internal override void DrawLabels(IRenderingEngine engine)
        {
            var seriesXY = m_dataCursorItems.ClosestItem;
            bool xLabelVisible = m_Configure.m_bXAxisLabelVisible;
            bool yLabelVisible = m_Configure.m_bYAxisLabelVisible;
            if (xLabelVisible)
            {
                engine.DrawWithDrawData(m_dataCursorItems.XLabelDD);
            }

            if (yLabelVisible)
            {
                engine.DrawWithDrawData(m_dataCursorItems.YLabelDD);
            }

            if (xLabelVisible)
            {
                if (m_Configure.m_bXAxisLabelUseSeriesColor)
                {
                    engine.DrawRotatedString(m_dataCursorItems.StrXLabel, m_dataCursorItems.RectXLabel.Location, new PointFloat(0.5f, 0.5f), m_nMappedLabelFont, m_dataCursorItems.LabelColor, -90, ref m_dataCursorItems.RectXLabel);
                }
                else
                {
                    engine.DrawRotatedString(m_dataCursorItems.StrXLabel, m_dataCursorItems.RectXLabel.Location, new PointFloat(0.5f, 0.5f), m_nMappedLabelFont, m_Configure.m_XAxisLabelForeground, -90, ref m_dataCursorItems.RectXLabel);
                }
            }

            if (yLabelVisible)
            {
                if (m_Configure.m_bYAxisLabelUseSeriesColor)
                {
                    engine.DrawString(m_dataCursorItems.StrYLabel, m_dataCursorItems.RectYLabel.Location, m_nMappedLabelFont, m_dataCursorItems.LabelColor, Alignment.Near, Alignment.Center);
                }
                else
                {
                    engine.DrawString(m_dataCursorItems.StrYLabel, m_dataCursorItems.RectYLabel.Location, m_nMappedLabelFont, m_Configure.m_YAxisLabelForeground, Alignment.Near, Alignment.Center);
                }
            }


            if (xLabelVisible)
            {
                engine.DrawWithDrawData(m_dataCursorItems.XLabelBorderDD);
            }
            if (yLabelVisible)
            {
                engine.DrawWithDrawData(m_dataCursorItems.YLabelBorderDD);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (null != m_lineStyle)
                {
                    m_lineStyle.Dispose();
                }

                if (null != m_Configure) { ((IDisposable)m_Configure).Dispose(); }
            }

            m_Configure = null;
            m_lineStyle = null;

            base.Dispose(disposing);
        }


        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Builds the display text of a cursor value. A matching custom tick label within plus or
        /// minus the resolution wins outright. Otherwise the format is widened until value and
        /// value plus resolution format differently, so adjacent pixels show distinct text, and it
        /// is stored through the format argument.
        /// </summary>
        private string FormatCursorValue(AxisBase axis, double v, double unitWidth, ref string axisLabelWithUnit, ref FormatContext d)
        {
            string label = (axis.m_valueType == AxisValueType.Time ||
                           axis.m_valueType == AxisValueType.DateTime) ? axis.m_strTimeFormat : axis.m_strTickTextFormat;
            bool customTickFound = false;
            if (axis.m_bCustomTicksEnabled && 0 < axis.m_listSortedCustomAxisTicks.Count) {
                // The scan starts at the tick that GetCustomTick gives for v and stops at the
                // first tick beyond v. This assumes the ticks are in ascending value order.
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
            if (axis.m_bAutoFormatLabels) {
                if (unitWidth == 0 || double.IsNaN(unitWidth) || double.IsInfinity(unitWidth)) {
                    // Unit value is too small.
                    label = m_strXFormat;
                } else {
                    double roundTmp = 0.0;
                    // The axis fields changed while computing a format for the resolution are
                    // saved and restored afterwards, so the axis's own labels are not affected.
                    string savedLastLabelFormat = axis.m_strLastLabelFormat;
                    string savedTickTextFormat = axis.m_strTickTextFormat;
                    string savedTimeFormat = axis.m_strTimeFormat;
                    bool autoDivSpacing = axis.m_bAutoDivSpacing;
                    axis.m_bAutoDivSpacing = true;
                    axis.CalculateAutolabelsFormat(unitWidth, ref label, ref roundTmp, d.AxisValues[0]);
                    unitWidth = roundTmp;
                    axis.m_strTickTextFormat = savedTickTextFormat;
                    axis.m_strTimeFormat = savedTimeFormat;
                    axis.m_bAutoDivSpacing = autoDivSpacing;
                    axis.m_strLastLabelFormat = savedLastLabelFormat;
                }

                // Empty label
                if (string.IsNullOrEmpty(label)) {
                    label = axis.GetDefaultLabelFormat();
                }
            } else {
                label = axis.IsLabelTimeFormat() ? axis.m_strLabelsTimeFormat : axis.m_strLabelsNumberFormat;
            }

            // Check for exact decimal representation length.
            if (axis.IsLabelTimeFormat()) {
                int reformats = 0;
                DateTime dtMin = axis.AxisValueToDateTime(v);
                DateTime dtMid = axis.AxisValueToDateTime(v + unitWidth);
                while (reformats < 4 && dtMin.ToString(label, CultureInfo.CurrentCulture) == dtMid.ToString(label, CultureInfo.CurrentCulture)) {
                    DateTimeFormatInfo dtfi = CultureInfo.CurrentCulture.DateTimeFormat;
                    if (label.Contains(dtfi.ShortDatePattern) && !label.Contains(dtfi.ShortTimePattern)) {
                        // A date-only format gets the short time pattern prepended on a separate
                        // line.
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
                if (!label.Contains("E")) // No exponential format
                {
                    NumberFormatInfo nfi = CultureInfo.CurrentCulture.NumberFormat;
                    // Digits are added until v and v + unitWidth format differently. For example,
                    // with "0" a span of 0.01 becomes "0#", then "0##", which is enough to show
                    // two decimals. The 15-character cap stops the loop when double precision
                    // cannot separate the values. Exponential formats are left as they are.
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

            return axis.FormatAxisValue(v, label, label, true);
        }

        private struct FormatContext
        { 
			public DataCursorXY Owner;
            public double[] AxisValues;
		}
    }
}
