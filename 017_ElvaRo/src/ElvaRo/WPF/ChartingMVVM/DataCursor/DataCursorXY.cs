/*
 * Implements the XY chart data cursor. On each pointer pass, mueiz scans every 2D series that
 * enables cursor tracking and picks the one whose returned point scores nearest the mouse. It also
 * gathers other series that tie with it at practically the same value. UpdateAxisLabels turns the
 * nearest value into X, Y and tag text through FormatCursorValue and builds arrow-shaped axis
 * label polygons. The result table is filled by muchv through ChangeResultContent handlers, or by
 * AddResultTableRows when they give no content. Hair-cross lines and labels are prepared into draw
 * data kept in mucge and muchc, and mueky and mueku only paint what the last mueiz call stored
 * there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

namespace ElvaRo.WPF.ChartingMVVM.DataCursor
{
    /// <summary> Represent XY type of DataCursor. </summary>
    [Serializable]
    [System.ComponentModel.Description("DataCursor shows information about the closest data value to the mouse cursor.")]
    public class DataCursorXY : DataCursor
    {
        #region Member Variables

        /// <summary>
        /// Per-pass cursor state shared by mueiz, UpdateAxisLabels, AddResultTableRows and mueku.
        /// It holds the nearest series (mtxbh), the X, Y and tag texts (mtxbi, mtxbj, mtxbk), the
        /// label rectangles and polygons, and the draw handles filled by engine.mudxt. mueiz
        /// recreates it when it is null, for example after muekr has released it.
        /// </summary>
        [NonSerialized]
        internal jjkuz muchc;

        /// <summary>
        /// Backing field for the LineStyle dependency property; muekv reads width, pattern, scale
        /// and anti-aliasing from it to draw the hair-cross.
        /// </summary>
        internal LineStyle m_lineStyle;

        /// <summary>
        /// muckk and muckm are compared in the X label branch of UpdateAxisLabels, and muckl and
        /// muckn the same way in the Y label branch. When the first drops below three quarters of
        /// the second, the second is reset and the stored label size is copied into m_view.
        /// </summary>
        [NonSerialized]
        internal int muckk = 0;
        [NonSerialized]
        internal int muckl = 0;
        [NonSerialized]
        internal int muckm = 0;
        [NonSerialized]
        internal int muckn = 0;

        /// <summary>
        /// Format last chosen for the X cursor text; FormatCursorValue writes it back by reference
        /// and also falls back to it when the axis resolution is NaN, infinite or zero.
        /// </summary>
        [NonSerialized]
        private string m_strXFormat = jjkxj.mudtt(80988);
        /// <summary>
        /// The ViewXY this cursor belongs to, taken from the owner in muegn; mueiz reads its series
        /// and UpdateAxisLabels writes label sizes into it.
        /// </summary>
        [NonSerialized]
        private ViewXY m_view = null;
        /// <summary>
        /// Backing field for the Configuration property; its flags decide which hair-cross lines
        /// and axis labels are built and which colours they use.
        /// </summary>
        internal ConfigureXY m_Configure;
		
        /// <summary> The delegate to use for handlers that receive the FormatText event. </summary>
        [System.ComponentModel.Description("The delegate to use for handlers that receive the FormatText event.")]
        public delegate void ChangeResultContentEventHandler(object sender, ViewXYDataCursorResultTableFormatEventArgs e);
        /// <summary>
        /// Delegate chain behind the ChangeResultContent event; the add and remove accessors update
        /// it with a compare-exchange loop, and muchv invokes it.
        /// </summary>
        [NonSerialized]
        private ChangeResultContentEventHandler m_changeResultContent;

        #endregion


        /// <summary> Initializes a new DataCursorXY object. </summary>
        public DataCursorXY()
            : this(null)
        {
        }


        /// <summary> Initializes a new DataCursorXY object. </summary>
        public DataCursorXY(IChartNode owner) : base(owner)
        {
            // The owner-taking constructor and the parameterless one both end here, so every
            // instance gets its own helper objects before any property is read.
            Initialize();
        }


        /// <summary>
        /// Creates the cursor state, the configuration and a dotted line style, then pushes them
        /// into the dependency properties. The push must come after the fields are assigned,
        /// because the change callbacks compare against those fields.
        /// </summary>
        private void Initialize()
        {
            muchc = new jjkuz();
            m_Configure = new ConfigureXY(this);
            m_lineStyle = new LineStyle(this) { m_enumPattern = LinePattern.Dot };
            SetDefaultPropertyValues();
        }


        /// <summary>
        /// When the cursor is being disabled and a view is attached, the view's mtybz runs before
        /// the base handling; enabling goes straight to the base.
        /// </summary>
        internal override void muekq(bool enabled)
        {
            if (false == enabled && null != m_view)
            {
                m_view.mtybz();
            }

            base.muekq(enabled);
        }


        /// <summary>
        /// The result collection is re-parented to this cursor as well, and the returned flag is
        /// true if either the base call or that call reported true. A non-ViewXY owner leaves
        /// m_view null.
        /// </summary>
        internal override bool muegn(IChartNodeInt owner)
        {
            bool flag = base.muegn(owner);
            m_view = owner as ViewXY;
            if (null != m_results)
            {
                flag |= m_results.muegn(this);
            }
            return flag;
        }


        /// <summary>
        /// SetCurrentValue stores the instances already held in the fields, so each change callback
        /// sees the same object and returns early. Setup therefore does not trigger mtvhe.
        /// </summary>
        private void SetDefaultPropertyValues()
        {
            m_lineStyle.mtwjb();

            SetCurrentValue(TrackingPointStyleProperty, m_trackingPointStyle);
            SetCurrentValue(LineStyleProperty, m_lineStyle);
            SetCurrentValue(ConfigureProperty, m_Configure);
        }


        /// <summary>
        /// Replaces the line style, disposing the previous instance only when a different, non-null
        /// one was held, so setting the same object twice keeps it alive.
        /// </summary>
        private void SetLineStyle(LineStyle lineStyle)
        {
            if (null != m_lineStyle && m_lineStyle != lineStyle)
            {
                m_lineStyle.Dispose();
            }

            m_lineStyle = lineStyle;
        }


        /// <summary> Identifies the TrackingPointStyle dependency property. </summary>
        public static readonly DependencyProperty TrackingPointStyleProperty = ChartNode.RegisterDependencyProperty<PointShapeStyle, DataCursorXY>(jjkxj.mudtt(74049), null, new PropertyChangedCallback(DataCursor.mucgz), null, null);

        /// <summary> Identifies the LineStyle dependency property. </summary>
        public static readonly DependencyProperty LineStyleProperty = ChartNode.RegisterDependencyProperty<LineStyle, DataCursorXY>(jjkxj.mudtt(73827), null, new PropertyChangedCallback(OnLineStyleChanged), null, null);

        /// <summary> Identifies the Configuration dependency property. </summary>
        public static readonly DependencyProperty ConfigureProperty = ChartNode.RegisterDependencyProperty<ConfigureXY, DataCursorXY>(jjkxj.mudtt(73842), null, new PropertyChangedCallback(OnConfigureChanged), null, null);

        /// <summary> Gets and sets tracking point style. This is a dependency property. </summary>
        [System.ComponentModel.Description("Gets and sets tracking point style. This is a dependency property.")]
        public PointShapeStyle TrackingPointStyle
        {
            get
            {
                return (PointShapeStyle)GetValue(TrackingPointStyleProperty);
            }
            set
            {
                SetValue(TrackingPointStyleProperty, value);
            }
        }

        /// <summary> Gets and sets line style. This is a dependency property. </summary>
        [System.ComponentModel.Description("Gets and sets line style. This is a dependency property.")]
        public LineStyle LineStyle
        {
            get
            {
                return (LineStyle)GetValue(LineStyleProperty);
            }
            set
            {
                SetValue(LineStyleProperty, value);
            }
        }

        /// <summary>
        /// Syncs m_lineStyle with the property and calls mtvhe. Setting the same instance again
        /// returns early, while a null value replacing a null field still proceeds. The previous
        /// instance is not disposed here.
        /// </summary>
        internal static void OnLineStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chartNode = (DataCursorXY)d;
            LineStyle lineStyle = (LineStyle)e.NewValue;
            if (null != chartNode.m_lineStyle && chartNode.m_lineStyle == lineStyle)
            {
                return;
            }
             
            chartNode.m_lineStyle = lineStyle;
            
            chartNode.mtvhe();
        }

        /// <summary> Gets and sets Configuration. This is a dependency property. </summary>
        [System.ComponentModel.Description("Gets and sets Configuration. This is a dependency property.")]
        public ConfigureXY Configuration
        {
            get
            {
                return (ConfigureXY)GetValue(ConfigureProperty);
            }
            set
            {
                SetValue(ConfigureProperty, value);
            }
        }

        /// <summary>
        /// Same pattern as OnLineStyleChanged: an identical ConfigureXY instance is ignored;
        /// otherwise the field is updated and mtvhe is called.
        /// </summary>
        internal static void OnConfigureChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chartNode = (DataCursorXY)d;
            ConfigureXY Configure = (ConfigureXY)e.NewValue;
            if (null != chartNode.m_Configure && chartNode.m_Configure == Configure)
            {
                return;
            }

            chartNode.m_Configure = Configure;

            chartNode.mtvhe();
        }



        /// <summary>
        /// Releases the cursor state through mtsbk only when disposing, but clears the reference in
        /// both cases; mueiz recreates it lazily if it is used again.
        /// </summary>
        internal override void muekr(bool disposing)
        {
            if (disposing)
            {
                if (null != muchc) muchc.mtsbk();
            }

            muchc = null;
        }


        internal override void FreeDrawData(jjkru data)
        {
            base.FreeDrawData(data);
        }

        /// <summary>
        /// Label background colour: the series colour from mueih (white for other node types) is
        /// combined through mtssg with the chart background and 50, then given alpha 200 of 255,
        /// roughly 78 percent opaque.
        /// </summary>
        internal override ColorRD mueks(ChartNode series)
        {
            ColorRD color = ColorRD.White;

            if (series is SeriesBaseXY seriesXY)
            {
                color = seriesXY.mueih();
            }

            color = color.mtssg(mtqcj.m_fillBackground.mtsnw, 50);
            color = ColorRD.FromArgb(200, color);

            return color;
        }

        /// <summary>
        /// Text colour for the Y label when series colours are in use: mueie of an XY series, or
        /// white for any other node.
        /// </summary>
        internal override ColorRD muekt(ChartNode series)
        {
            ColorRD color = ColorRD.White;

            if (series is SeriesBaseXY seriesXY)
            {
                color = seriesXY.mueie();
            }

            return color;
        }

        /// <summary>
        /// Builds the hair-cross as line segments clipped to the area inside the view margins,
        /// inset by one pixel on each side. Each line is split in two around the tracking point,
        /// leaving a gap of the point's width or height.
        /// </summary>
        internal override void muekv(IRenderingEngine engine, PointFloat point)
        {
            ViewBase view = mtucu as ViewBase;

            float left = view.m_iMarginLeft + 1;
            float top = view.m_iMarginTop + 1;
            float right = mtqcj.mturc - view.m_iMarginRight - 1;
            float bottom = mtqcj.mturb - view.m_iMarginBottom - 1;

            // Half the tracking point size; the gap around the point spans from point minus half
            // to point plus half on each line.
            float pw2 = (float)m_trackingPointStyle.m_dWidth / 2;
            float ph2 = (float)m_trackingPointStyle.m_dHeight / 2;

            PointFloat[] aver = new PointFloat[4];
            // XAxisLineVisible drives the vertical line at point.X, running top to just above the
            // point and just below the point to bottom.
            if (m_Configure.XAxisLineVisible)
            {
                aver[0] = new PointFloat(point.X, top);
                aver[1] = new PointFloat(point.X, point.Y - ph2);
                aver[2] = new PointFloat(point.X, point.Y + ph2);
                aver[3] = new PointFloat(point.X, bottom);
            }

            PointFloat[] averh = new PointFloat[4];
            // YAxisLineVisible drives the horizontal line at point.Y, from the left edge to just
            // left of the point and from just right of it to the right edge.
            if (m_Configure.YAxisLineVisible)
            {
                averh[0] = new PointFloat(left, point.Y);
                averh[1] = new PointFloat(point.X - pw2, point.Y);
                averh[2] = new PointFloat(point.X + pw2, point.Y);
                averh[3] = new PointFloat(right, point.Y);
            }

            // The output array holds 4 points per visible line, so it is 0, 4 or 8 long and never
            // carries unused entries.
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

            // Horizontal points always take the last four slots. With both lines, i is 7 and k
            // starts at 4; with only the horizontal line, i is 3 and k starts at 0.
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

            // The prepared points go to the engine together with the line style settings, and the
            // resulting draw data lands in mucge, which mueky draws later.
            engine.mudwd(jjknk.mtsld, ref mucge, aver_temp, true,
                        (float)m_lineStyle.m_dWidth,
                        jjkrh.mttmf(m_lineStyle.m_enumPattern), m_lineStyle.m_iPatternScale,
                        (jjkmx)m_lineStyle.m_enumAntiAliasing, m_lineStyle.mtwiz, jjkna.mtskj,
                        false, false, true);

            return;
        }


        /// <summary>
        /// Finds the nearest tracked series point to the mouse, updates axis labels and result rows
        /// for it and for series overlapping it, then draws the hair-cross, tracking point and
        /// muekx output. It returns the nearest screen point, or NaN coordinates when nothing
        /// qualifies.
        /// </summary>
        internal override PointFloat mueiz(IRenderingEngine engine, PointFloat mousePoint, bool render)
        {
            if (null == muchc)
            {
                muchc = new jjkuz();
            }

            // Only series that implement IDataCursor for 2D points and have
            // m_bEnableCursorTracking set take part; all others are ignored.
            var cursorSeries = new List<IDataCursor<PointDouble2D>>();
            var views = m_view.GetAll2DSeries();
            foreach (var series in views)
            {
                if (series is IDataCursor<PointDouble2D> && series.m_bEnableCursorTracking)
                {
                    cursorSeries.Add(series as IDataCursor<PointDouble2D>);
                }
            }

            // Starting with float.MaxValue means the first series with a non-NaN value always
            // becomes the nearest, since its score passes the <= test.
            float minDistance = float.MaxValue;
            PointFloat nearestPoint = new PointFloat(float.NaN, float.NaN);
            muchc.mtxbh = null;
            PointDouble2D nearestValue = new PointDouble2D(double.NaN, double.NaN);
            var overlappingSeries = new List<IDataCursor<PointDouble2D>>(10);
            foreach (var seriesCordinate in cursorSeries)
            {
                var series = seriesCordinate as SeriesBaseXY;
                AxisX axisX = series.mtwmv;

                // On an X axis where muddt and muddr both hold, a null break group skips the
                // series unless it is continuous over scale breaks. In every other case the axis's
                // default group mudcy is used.
                jjkut breakGroup = null;
                if (axisX.muddt() && axisX.muddr((int)mousePoint.X, 0, out breakGroup))
                {
                    if (null == breakGroup && false == series.m_bContinuousOverScaleBreak)
                    {
                        continue;
                    }
                }
                else
                {
                    breakGroup = axisX.mudcy;
                }

                // Continuous series short-circuit the test, so the null break group allowed above
                // is never dereferenced. Other series must have mtwyo.mtsnh accept the mouse
                // point.
                bool a = series.m_bContinuousOverScaleBreak || (breakGroup.mtwyo.mtsnh(mousePoint));
                if (a)
                {
                    // A NaN Y from muehy means the series gave no value here, so it is skipped
                    // before any scoring.
                    var value = seriesCordinate.muehy(mousePoint, this, out PointFloat point, out float f);
                    if (double.IsNaN(value.m_Y))
                        continue;

                    // Stock series qualify only when the mouse is within half the wider of item
                    // and stick width plus one pixel horizontally. With widths 7 and 3 that limit
                    // is (7 + 1) / 2 = 4 pixels. They are then scored by squared vertical offset.
                    if (seriesCordinate is StockSeries stockSeries)
                    {
                        f = Math.Abs(point.X - mousePoint.X);
                        var s = Math.Max(stockSeries.m_iItemWidth, stockSeries.m_iStickWidth);
                        if (!(f <= (s + 1) / 2)) continue;

                        f = point.Y - mousePoint.Y;
                        f *= f;
                    }
                    else
                        f = MathRoutines.mtwka(point, mousePoint);

                    // Ties and closer scores both enter. With <=, a later series with an equal
                    // score but a clearly different value replaces the earlier nearest one.
                    if (f <= minDistance)
                    {
                        // On an exact score tie, the series counts as overlapping when its value
                        // equals the nearest value, or when both X and Y differ by less than 1e-6.
                        // For example, differences of 5e-7 give log10 of about -6.3. A zero
                        // difference gives negative infinity, which also passes.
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
                                xDistance = Math.Log10(xDistance);
                                yDistance = Math.Log10(yDistance);

                                if (xDistance < -6 && yDistance < -6)
                                {
                                    overlappingSeries.Add(seriesCordinate);
                                    continue;
                                }
                            }
                        }

                        // A new nearest series invalidates any overlaps gathered for the previous
                        // one.
                        overlappingSeries.Clear();
                        nearestPoint = point;
                        minDistance = f;
                        nearestValue = value;
                        muchc.mtxbh = seriesCordinate as SeriesBaseXY;
                    }
                }
            }

            // Label text is built even when no series qualified; UpdateAxisLabels then just zeroes
            // the view's label sizes and returns.
            var nearestSeries = muchc.mtxbh as SeriesBaseXY;
            UpdateAxisLabels(engine, nearestPoint, nearestValue, nearestSeries);
            mucgq();
            if (null != nearestSeries)
            {
                // Custom content from ChangeResultContent handlers takes precedence; built-in rows
                // are added only when muchv reports no content.
                var result = muchv(nearestSeries, jjkrh.mttfc(nearestValue), new ElvaRo.RenderingDefinitions.PointDouble2D(mousePoint.X, mousePoint.Y));
                if (false == result)
                {
                    AddResultTableRows(nearestSeries);
                }
            }

            // Overlapping series get result rows too, all reported against the nearest series'
            // value rather than their own.
            foreach (var seriesCordinate in overlappingSeries)
            {
                var series = seriesCordinate as SeriesBaseXY;
                if (null != series)
                {
                    var result = muchv(series, jjkrh.mttfc(nearestValue), new ElvaRo.RenderingDefinitions.PointDouble2D(mousePoint.X, mousePoint.Y));
                    if (false == result)
                    {
                        AddResultTableRows(series);
                    }
                }
            }

            // Without a nearest point nothing is drawn, so the hair-cross and tracking point from
            // earlier passes are not refreshed.
            if (float.IsNaN(nearestPoint.X))
            {
                return nearestPoint;
            }

            if (m_bShowHaircross)
            {
                if (m_Configure.YAxisLineVisible || m_Configure.XAxisLineVisible)
                {
                    muekv(engine, nearestPoint);
                }
            }

            if (m_bShowTrackingPoint)
            {
                muekw(engine, nearestPoint);
            }

            muekx(engine, nearestPoint);

            return nearestPoint;
        }

        /// <summary>
        /// Adds built-in result table rows for one series, and does nothing when there is no series
        /// or the table is hidden. Plain XY series get X, Y and an optional tag row. Intensity
        /// series get rows chosen by their cursor data flags, and stock series get date, open, low,
        /// high, close, volume and transaction rows.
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
            string text = series.mueig();

            if (!(series is StockSeries) && !(series is IntensitySeriesBase))
            {
                values.Add(muchc.mtxbi);
                mucgn(series, text, jjkxj.mudtt(81490), values);
                values.Clear();

                values.Add(muchc.mtxbj);
                mucgn(series, text, jjkxj.mudtt(81599), values);
                values.Clear();

                // The tag row appears only when UpdateAxisLabels stored non-empty tag text, which
                // needs m_bShowTag and a non-null tag on the value.
                if (muchc.mtxbk != "")
                {
                    values.Add(muchc.mtxbk);
                    mucgn(series, text, m_strTag, values);
                    values.Clear();
                }
            }

            // Intensity rows follow the IntensitySeriesCursorData flags. The colour row appears
            // only for FromSurfacePoints and Paletted fills, and every path with the colour flag
            // returns here, so the stock branch below is not reached.
            if (series is IntensitySeriesBase surface)
            {
                IntensitySeriesCursorData cursorData = surface.m_IntensitySeriesCursorData;
                if (cursorData.HasFlag(IntensitySeriesCursorData.X))
                {
                    values.Add(muchc.mtxbi);
                    mucgn(series, text, jjkxj.mudtt(81490), values);
                }

                if (cursorData.HasFlag(IntensitySeriesCursorData.Y))
                {
                    values.Clear();
                    values.Add(muchc.mtxbj);
                    mucgn(series, text, jjkxj.mudtt(81599), values);
                }

                if (cursorData.HasFlag(IntensitySeriesCursorData.Value))
                {
                    values.Clear();
                    values.Add(surface.muabu.ToString());
                    mucgn(series, text, jjkxj.mudtt(81585), values);
                }

                if (!cursorData.HasFlag(IntensitySeriesCursorData.Color)) return;
                switch (surface.m_fillStyle)
                {
                    case IntensityFillStyle.None:
                    case IntensityFillStyle.Toned:
                        return;

                    case IntensityFillStyle.FromSurfacePoints:
                    case IntensityFillStyle.Paletted:
                        values.Clear();
                        values.Add(surface.mueih().mtssh());
                        mucgn(series, text, jjkxj.mudtt(81591), values);
                        return;
                }
            }

            // Stock rows need a valid data index (muanp of 0 or more). The date uses the X axis
            // time format, and prices share one numeric format string, while volume and
            // transaction use default ToString.
            if (series is StockSeries && 0 <= ((StockSeries)series).muanp)
            {
                StockSeries stockSeries = (StockSeries)series;
                StockSeriesData d = stockSeries.m_aDataPoints[stockSeries.muanp];

                string numberFormat = jjkxj.mudtt(81549);
                values.Clear();
                values.Add(d.Date.ToString(stockSeries.mtwmv.m_strLabelsTimeFormat));
                mucgn(series, text, jjkxj.mudtt(81536), values);
                values.Clear();
                values.Add(d.Open.ToString(numberFormat));
                mucgn(series, text, jjkxj.mudtt(81541), values);
                values.Clear();
                values.Add(d.Low.ToString(numberFormat));
                mucgn(series, text, jjkxj.mudtt(81562), values);

                values.Clear();
                values.Add(d.High.ToString(numberFormat));
                mucgn(series, text, jjkxj.mudtt(81566), values);

                values.Clear();
                values.Add(d.Close.ToString(numberFormat));
                mucgn(series, text, jjkxj.mudtt(81555), values);

                values.Clear();
                values.Add(d.Volume.ToString());
                mucgn(series, text, jjkxj.mudtt(81641), values);

                values.Clear();
                values.Add(d.Transaction.ToString());
                mucgn(series, text, jjkxj.mudtt(81632), values);
            }
        }


        /// <summary>
        /// Formats the X, Y and tag texts for the nearest value, then builds each visible axis
        /// label as a bordered arrow polygon pointing from the axis edge at the cursor position. It
        /// records label sizes in the view and grows the axes' reserved space to fit.
        /// </summary>
        private void UpdateAxisLabels(IRenderingEngine engine, PointFloat point, PointDouble2D value, ChartNode node)
        {
            FormatContext context;
            context.Owner = this;

            SeriesBaseXY seriesXY = node as SeriesBaseXY;
            // With no XY series, both label sizes in the view are zeroed and the texts from the
            // last pass stay as they were.
            if (null == seriesXY)
            {
                m_view.mtxye = 0;
                m_view.mtxyd = 0;
                return;
            }

            AxisX xAxis = seriesXY.mtwmv;
            AxisY yAxis = seriesXY.mtwmw;

            context.AxisValues = null;
            muchc.mtxbk = "";

            // X
            int[] xValues = { (int)point.X, (int)point.X + 1 };
            // X resolution is half the value span of one pixel. For example, pixels 100 and 101
            // mapping to 2.0 and 2.5 give 0.25. FormatCursorValue uses it to pick enough digits to
            // tell neighbouring pixels apart.
            xAxis.CoordsToValues(xValues, out context.AxisValues, false);
            double resolution = (context.AxisValues[1] - context.AxisValues[0]) / 2;
            if (resolution < 0)
                resolution = -resolution;
            muchc.mtxbi = FormatCursorValue(xAxis, value.m_X, resolution, ref m_strXFormat, ref context);

            // Y
            int viewCenterX = (int)(m_view.mtxxn.X + m_view.mtxxn.Width / 2);
            float[] yValues = { point.Y, point.Y + 1 };
            // Y resolution is the full one-pixel span, not halved. The chosen Y format is written
            // back by reference into the axis's own mucsm field.
            yAxis.CoordsToValues(yValues, out context.AxisValues, false);
            resolution = context.AxisValues[1] - context.AxisValues[0];
            if (resolution < 0)
                resolution = -resolution;
            muchc.mtxbj = FormatCursorValue(yAxis, value.m_Y, resolution, ref yAxis.mucsm, ref context);

            if (m_bShowTag && null != value.Tag)
            {
                muchc.mtxbk = value.Tag.ToString();
            }

            // With labels off and both axis labels hidden, the view fields are zeroed and no
            // geometry is built; the texts computed above are still kept for the result table.
            if (!m_bShowLabels && false == m_Configure.XAxisLabelVisible && false == m_Configure.YAxisLabelVisible)
            {
                m_view.mtxyg = 0;
                m_view.mtxyf = 0;
                return;
            }

            if (m_Configure.XAxisLabelVisible)
            {
                ColorRD backgroundColor = mueks(seriesXY);

                // The X label rectangle comes from engine.mttee for the X text and is centred on
                // the cursor X. The text is drawn rotated -90 degrees in mueku, so its Width runs
                // vertically here.
                muchc.mtxbp = engine.mttee(muchc.mtxbi, mucgd);
                muchc.mtxbp.X = point.X;

                int viewCenterY = (int)(m_view.mtxxn.Y + m_view.mtxxn.Height / 2);
                RectangleRD bounds = xAxis.mucyj;
                // The label goes on the side of the axis facing away from the view centre. If the
                // axis top lies below the centre, the label extends downward from bounds.Y;
                // otherwise it extends upward from bounds.Bottom.
                bool axisBelowCenter = viewCenterY < bounds.Y;
                muchc.mtxbp.Y = (axisBelowCenter ? bounds.Y + muchc.mtxbp.Width / 2 + muchc.mtxbp.Height : bounds.Bottom - muchc.mtxbp.Width / 2 - muchc.mtxbp.Height);

                float borderWidth = (float)m_labelBorderStyle.m_dWidth;
                PointFloat anchor = new PointFloat(point.X, axisBelowCenter ? bounds.Y : bounds.Bottom);
                // Reserved size is two border widths plus text width plus 1.5 text heights plus 4.
                // For example, border 1, width 40 and height 12 give 2 + 40 + 18 + 4 = 64. The
                // axis's muddi only ever grows to fit it.
                float labelSize = borderWidth * 2.0f + muchc.mtxbp.Width + muchc.mtxbp.Height * 1.5f + 4.0f;
                m_view.mtxyd = (int)labelSize;

                if (xAxis.muddi < labelSize)
                {
                    xAxis.muddi = labelSize;
                }

                if (muckk < muckm * 3 / 4)
                {
                    muckm = muckk;
                    m_view.mtxyf = m_view.mtxyd;
                }
                if (muckm < muckk)
                {
                    muckm = muckk;
                }

                // Twelve outline points trace an arrow: point 1 is the tip on the axis edge,
                // points 2 and 6 are the shoulders half a text height plus 4 pixels to each side,
                // and points 4 and 8 are the far corners. Odd-indexed points are offset by the
                // border width to give the outline its thickness.
                if (axisBelowCenter)
                {
                    muchc.mtxbs[0].X = anchor.X;
                    muchc.mtxbs[0].Y = anchor.Y + borderWidth;

                    muchc.mtxbs[1] = anchor;

                    muchc.mtxbs[2].X = anchor.X + muchc.mtxbp.Height / 2 + 4;
                    muchc.mtxbs[2].Y = anchor.Y + muchc.mtxbp.Height / 2 + 4 + borderWidth;

                    muchc.mtxbs[3].X = muchc.mtxbs[2].X + borderWidth;
                    muchc.mtxbs[3].Y = muchc.mtxbs[2].Y;

                    muchc.mtxbs[4].X = muchc.mtxbs[2].X;
                    muchc.mtxbs[4].Y = muchc.mtxbs[2].Y + muchc.mtxbp.Width + muchc.mtxbp.Height;

                    muchc.mtxbs[5].X = muchc.mtxbs[3].X;
                    muchc.mtxbs[5].Y = muchc.mtxbs[4].Y + borderWidth;

                    muchc.mtxbs[6].X = muchc.mtxbs[0].X - muchc.mtxbp.Height / 2 - 4;
                    muchc.mtxbs[6].Y = muchc.mtxbs[4].Y;

                    muchc.mtxbs[7].X = muchc.mtxbs[6].X - borderWidth;
                }
                else
                {
                    muchc.mtxbs[0].X = anchor.X;
                    muchc.mtxbs[0].Y = anchor.Y - borderWidth;

                    muchc.mtxbs[1] = anchor;

                    muchc.mtxbs[2].X = anchor.X - muchc.mtxbp.Height / 2 - 4;
                    muchc.mtxbs[2].Y = anchor.Y - muchc.mtxbp.Height / 2 - 4 - borderWidth;

                    muchc.mtxbs[3].X = muchc.mtxbs[2].X - borderWidth;
                    muchc.mtxbs[3].Y = muchc.mtxbs[2].Y;

                    muchc.mtxbs[4].X = muchc.mtxbs[2].X;
                    muchc.mtxbs[4].Y = muchc.mtxbs[2].Y - muchc.mtxbp.Width - muchc.mtxbp.Height;

                    muchc.mtxbs[5].X = muchc.mtxbs[3].X;
                    muchc.mtxbs[5].Y = muchc.mtxbs[4].Y - borderWidth;

                    muchc.mtxbs[6].X = muchc.mtxbs[0].X + muchc.mtxbp.Height / 2 + 4;
                    muchc.mtxbs[6].Y = muchc.mtxbs[4].Y;

                    muchc.mtxbs[7].X = muchc.mtxbs[6].X + borderWidth;
                }

                muchc.mtxbs[7].Y = muchc.mtxbs[5].Y;

                muchc.mtxbs[8].X = muchc.mtxbs[6].X;
                muchc.mtxbs[8].Y = muchc.mtxbs[2].Y;

                muchc.mtxbs[9].X = muchc.mtxbs[7].X;
                muchc.mtxbs[9].Y = muchc.mtxbs[8].Y;

                // Points 10 and 11 repeat points 0 and 1 so the border outline closes back at the
                // tip.
                muchc.mtxbs[10].X = muchc.mtxbs[0].X;
                muchc.mtxbs[10].Y = muchc.mtxbs[0].Y;

                muchc.mtxbs[11].X = muchc.mtxbs[1].X;
                muchc.mtxbs[11].Y = muchc.mtxbs[1].Y;

                // Border
                if (m_Configure.m_bXAxisLabelUseSeriesColor)
                {
                    // With series colours, the border uses m_labelBorderStyle's colour rather than
                    // the series colour; the series colour goes to the background below.
                    engine.mudxt(ref muchc.mtxbn, muchc.mtxbs, m_labelBorderStyle.mtubx.Color);
                }
                else
                {
                    engine.mudxt(ref muchc.mtxbn, muchc.mtxbs, m_Configure.m_XAxisLabelBorderColor.Color);
                }

                // Background
                muchc.mtxbu[0] = muchc.mtxbs[0];
                muchc.mtxbu[1] = muchc.mtxbs[2];
                muchc.mtxbu[2] = muchc.mtxbs[4];
                muchc.mtxbu[3] = muchc.mtxbs[0];
                muchc.mtxbu[4] = muchc.mtxbs[4];
                muchc.mtxbu[5] = muchc.mtxbs[6];
                muchc.mtxbu[6] = muchc.mtxbs[0];
                muchc.mtxbu[7] = muchc.mtxbs[6];
                muchc.mtxbu[8] = muchc.mtxbs[8];

                if (m_Configure.m_bXAxisLabelUseSeriesColor)
                {
                    engine.mudxt(ref muchc.mtxbl, muchc.mtxbu, backgroundColor.Color);
                }
                else
                {
                    engine.mudxt(ref muchc.mtxbl, muchc.mtxbu, m_Configure.m_XAxisLabelBackground.Color);
                }
            }
            else
            {
                m_view.mtxyd = 0;
            }


            // The Y label mirrors the X one but is drawn unrotated: its rectangle sits inside the
            // axis bounds, aligned to bounds.Right when the axis lies left of the view centre and
            // offset from bounds.X otherwise. The arrow tip rests on that same edge at the cursor
            // Y.
            if (m_Configure.YAxisLabelVisible)
            {
                ColorRD backgroundColor = mueks(seriesXY);

                float borderWidth = (float)m_labelBorderStyle.m_dWidth;

                muchc.mtxbq = engine.mttee(muchc.mtxbj, mucgd);
                muchc.mtxbq.Y = point.Y;

                RectangleRD bounds = yAxis.mucyj;
                bool axisLeftOfCenter = bounds.X < viewCenterX;
                muchc.mtxbq.X = (axisLeftOfCenter ? bounds.Right - muchc.mtxbq.Width - muchc.mtxbq.Height : bounds.X + muchc.mtxbq.Height);

                // The text colour for a series-coloured Y label is stored in muchc, and mueku also
                // uses it for the X text.
                muchc.mtxbr = muekt(seriesXY);

                PointFloat anchor = new PointFloat(axisLeftOfCenter ? bounds.Right : bounds.X, point.Y);
                // Y reserved size uses one text height instead of 1.5: border 1, width 40 and
                // height 12 give 2 + 12 + 40 + 4 = 58, and the axis's mudin grows to at least
                // that.
                float labelSize = borderWidth * 2.0f + muchc.mtxbq.Height * 1.0f + muchc.mtxbq.Width + 4.0f;
                m_view.mtxye = (int)labelSize;

                if (yAxis.mudin < labelSize) yAxis.mudin = labelSize;

                if (muckl < muckn * 3 / 4)
                {
                    muckn = muckl;
                    m_view.mtxyg = m_view.mtxye;
                }
                if (muckn < muckl)
                {
                    muckn = muckl;
                }

                if (axisLeftOfCenter)
                {
                    muchc.mtxbt[0].X = anchor.X - borderWidth;
                    muchc.mtxbt[0].Y = anchor.Y;

                    muchc.mtxbt[1] = anchor;

                    muchc.mtxbt[2].X = anchor.X - muchc.mtxbq.Height / 2 - 4 - borderWidth;
                    muchc.mtxbt[2].Y = anchor.Y + muchc.mtxbq.Height / 2 + 4;

                    muchc.mtxbt[3].X = muchc.mtxbt[2].X;
                    muchc.mtxbt[3].Y = muchc.mtxbt[2].Y + borderWidth;

                    muchc.mtxbt[4].X = muchc.mtxbt[2].X - muchc.mtxbq.Width - muchc.mtxbq.Height / 2;
                    muchc.mtxbt[4].Y = muchc.mtxbt[2].Y;

                    muchc.mtxbt[5].X = muchc.mtxbt[4].X - borderWidth;
                    muchc.mtxbt[5].Y = muchc.mtxbt[3].Y;

                    muchc.mtxbt[6].X = muchc.mtxbt[4].X;
                    muchc.mtxbt[6].Y = muchc.mtxbt[0].Y - muchc.mtxbq.Height / 2 - 4;

                    muchc.mtxbt[7].X = muchc.mtxbt[5].X;
                    muchc.mtxbt[7].Y = muchc.mtxbt[6].Y - borderWidth;
                }
                else
                {
                    muchc.mtxbt[0].X = anchor.X + borderWidth;
                    muchc.mtxbt[0].Y = anchor.Y;

                    muchc.mtxbt[1] = anchor;

                    muchc.mtxbt[2].X = anchor.X + muchc.mtxbq.Height / 2 + 4;
                    muchc.mtxbt[2].Y = anchor.Y - muchc.mtxbq.Height / 2 - 4;

                    muchc.mtxbt[3].X = muchc.mtxbt[2].X;
                    muchc.mtxbt[3].Y = muchc.mtxbt[2].Y - borderWidth;

                    muchc.mtxbt[4].X = muchc.mtxbt[2].X + muchc.mtxbq.Width + muchc.mtxbq.Height / 2;
                    muchc.mtxbt[4].Y = muchc.mtxbt[2].Y;

                    muchc.mtxbt[5].X = muchc.mtxbt[4].X + borderWidth;
                    muchc.mtxbt[5].Y = muchc.mtxbt[3].Y;

                    muchc.mtxbt[6].X = muchc.mtxbt[4].X;
                    muchc.mtxbt[6].Y = muchc.mtxbt[0].Y + muchc.mtxbq.Height / 2 + 4;

                    muchc.mtxbt[7].X = muchc.mtxbt[5].X;
                    muchc.mtxbt[7].Y = muchc.mtxbt[6].Y + borderWidth;
                }

                muchc.mtxbt[8].X = muchc.mtxbt[2].X;
                muchc.mtxbt[8].Y = muchc.mtxbt[6].Y;

                muchc.mtxbt[9].X = muchc.mtxbt[8].X;
                muchc.mtxbt[9].Y = muchc.mtxbt[7].Y;

                muchc.mtxbt[10] = muchc.mtxbt[0];
                muchc.mtxbt[11] = muchc.mtxbt[1];

                if (m_Configure.m_bYAxisLabelUseSeriesColor)
                {
                    engine.mudxt(ref muchc.mtxbo, muchc.mtxbt, m_labelBorderStyle.mtubx.Color);
                }
                else
                {
                    engine.mudxt(ref muchc.mtxbo, muchc.mtxbt, m_Configure.m_YAxisLabelBorderColor.Color);
                }

                // Background
                muchc.mtxbv[0] = muchc.mtxbt[0];
                muchc.mtxbv[1] = muchc.mtxbt[2];
                muchc.mtxbv[2] = muchc.mtxbt[4];
                muchc.mtxbv[3] = muchc.mtxbt[0];
                muchc.mtxbv[4] = muchc.mtxbt[4];
                muchc.mtxbv[5] = muchc.mtxbt[6];
                muchc.mtxbv[6] = muchc.mtxbt[0];
                muchc.mtxbv[7] = muchc.mtxbt[6];
                muchc.mtxbv[8] = muchc.mtxbt[8];

                if (m_Configure.m_bYAxisLabelUseSeriesColor)
                {
                    engine.mudxt(ref muchc.mtxbm, muchc.mtxbv, backgroundColor.Color);
                }
                else
                {
                    engine.mudxt(ref muchc.mtxbm, muchc.mtxbv, m_Configure.m_YAxisLabelBackground.Color);
                }
            }
            else
            {
                m_view.mtxye = 0;
            }
        }

        /// <summary>
        /// Draws the hair-cross data that muekv stored in mucge, provided either line is enabled.
        /// </summary>
        internal override void mueky(IRenderingEngine engine)
        {
            if (m_Configure.YAxisLineVisible || m_Configure.XAxisLineVisible)
                engine.mttde(mucge);
        }

        /// <summary>
        /// Paints the axis labels prepared by UpdateAxisLabels in layers: both backgrounds first,
        /// then the texts, then the borders, so each outline sits on top of its fill and text. The
        /// X text is centred and rotated -90 degrees.
        /// </summary>
        internal override void mueku(IRenderingEngine engine)
        {
            var seriesXY = muchc.mtxbh;
            bool xLabelVisible = m_Configure.m_bXAxisLabelVisible;
            bool yLabelVisible = m_Configure.m_bYAxisLabelVisible;
            if (xLabelVisible)
            {
                engine.mttde(muchc.mtxbl);
            }

            if (yLabelVisible)
            {
                engine.mttde(muchc.mtxbm);
            }

            if (xLabelVisible)
            {
                if (m_Configure.m_bXAxisLabelUseSeriesColor)
                {
                    engine.mttdt(muchc.mtxbi, muchc.mtxbp.Location, new PointFloat(0.5f, 0.5f), mucgd, muchc.mtxbr, -90, ref muchc.mtxbp);
                }
                else
                {
                    engine.mttdt(muchc.mtxbi, muchc.mtxbp.Location, new PointFloat(0.5f, 0.5f), mucgd, m_Configure.m_XAxisLabelForeground, -90, ref muchc.mtxbp);
                }
            }

            if (yLabelVisible)
            {
                if (m_Configure.m_bYAxisLabelUseSeriesColor)
                {
                    engine.mudyj(muchc.mtxbj, muchc.mtxbq.Location, mucgd, muchc.mtxbr, jjkmq.mtrvx, jjkmq.mtsix);
                }
                else
                {
                    engine.mudyj(muchc.mtxbj, muchc.mtxbq.Location, mucgd, m_Configure.m_YAxisLabelForeground, jjkmq.mtrvx, jjkmq.mtsix);
                }
            }


            if (xLabelVisible)
            {
                engine.mttde(muchc.mtxbn);
            }
            if (yLabelVisible)
            {
                engine.mttde(muchc.mtxbo);
            }
        }

        /// <summary>
        /// Asks ChangeResultContent handlers for custom result text. It returns true and stores the
        /// series with that text only when a handler sets non-empty ResultContent. Having no
        /// handler, or a handler that throws, clears the stored results and returns false. Empty
        /// content returns false without clearing.
        /// </summary>
        internal bool muchv(ChartNode series, ElvaRo.RenderingDefinitions.PointDouble2D value, ElvaRo.RenderingDefinitions.PointDouble2D pointerCoord)
        {
            var info = new ViewXYDataCursorResultTableFormatEventArgs();

            if (null != m_changeResultContent && null != info)
            {
                info.X = value.X;
                info.Y = value.Y;
                info.PointerCoordX = pointerCoord.X;
                info.PointerCoordY = pointerCoord.Y;
                info.SecondaryDataIndex = -1;
                info.Series = series;
                // PrimaryDataIndex comes from the series' muanp. The HighLowSeriesBase check below
                // runs later, so its index wins for series matching both.
                if (series is SeriesBaseXY)
                {
                    info.PrimaryDataIndex = (series as SeriesBaseXY).muanp;
                }

                if (series is PointLineSeriesBase)
                {
                    info.Value = value.Y;
                }

                if (series is HighLowSeriesBase)
                {
                    info.PrimaryDataIndex = (series as HighLowSeriesBase).muanp;
                }
                if (series is IntensitySeriesBase intensitySeries)
                {
                    IntensitySeriesCursorData cursorData = intensitySeries.m_IntensitySeriesCursorData;
                    if (cursorData.HasFlag(IntensitySeriesCursorData.Value))
                    {
                        info.Value = intensitySeries.muabu;
                    }

                    if (cursorData.HasFlag(IntensitySeriesCursorData.Color))
                    {
                        info.Color = jjkrh.mttmc(intensitySeries.mueih());
                    }

                    // For intensity series, muadc being 0 decides which of muabw and muabx becomes
                    // the primary index and which the secondary; any other value swaps them.
                    if (0 == (int)intensitySeries.muadc)
                    {
                        info.PrimaryDataIndex = intensitySeries.muabw;
                        info.SecondaryDataIndex = intensitySeries.muabx;
                    }
                    else
                    {
                        info.PrimaryDataIndex = intensitySeries.muabx;
                        info.SecondaryDataIndex = intensitySeries.muabw;
                    }
                }

                try
                {
                    m_changeResultContent(this, info);

                    if (string.IsNullOrEmpty(info.ResultContent))
                        return false;

                    m_results.muckt.Add(new Tuple<ChartNode, string>(series, info.ResultContent));
                    return true;
                }
                catch
                {
                }
            }

            m_results.muckt.Clear();
            return false;
        }

        /// <summary> Change result content. </summary>
        [System.ComponentModel.Description("Change result content.")]
        public event ChangeResultContentEventHandler ChangeResultContent
        {
            // Lock-free subscription: combine with the delegate just read, then publish only if
            // the field still holds it. If another thread changed it in between, the loop retries
            // with the newer chain.
            add
            {
                ChangeResultContentEventHandler previous;
                ChangeResultContentEventHandler current = m_changeResultContent;

                do
                {
                    previous = current;
                    ChangeResultContentEventHandler combined = (ChangeResultContentEventHandler)Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange
                        <ChangeResultContentEventHandler>(ref m_changeResultContent, combined, previous);
                } while (current != previous);
            }
            // Mirror of add: removal is retried until the compare-exchange sees the same chain
            // that Delegate.Remove started from.
            remove
            {
                ChangeResultContentEventHandler previous;
                ChangeResultContentEventHandler current = m_changeResultContent;

                do
                {
                    previous = current;
                    ChangeResultContentEventHandler combined = (ChangeResultContentEventHandler)Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange
                        <ChangeResultContentEventHandler>(ref m_changeResultContent, combined, previous);
                } while (current != previous);
            }
        }

        /// <summary>
        /// Disposes the owned line style and configuration only when disposing, but always clears
        /// both fields before the base class runs.
        /// </summary>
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
        /// Turns an axis value into cursor text. A nearby custom tick label wins outright.
        /// Otherwise a format is chosen from auto-format or the axis settings, then widened until
        /// neighbouring values at the given resolution print differently. The final format is
        /// handed back through format.
        /// </summary>
        private string FormatCursorValue(AxisBase axis, double value, double resolution, ref string format, ref FormatContext context)
        {
            // Time and DateTime axes start from mucsn and other axes from mucsm; both may be
            // replaced below.
            string valueFormat = (axis.m_valueType == AxisValueType.Time ||
                           axis.m_valueType == AxisValueType.DateTime) ? axis.mucsn : axis.mucsm;

            bool foundCustomTick = false;
            int tickIndex;
            // Ticks are scanned forward from the index muctg returns, and the first tick within
            // value ± resolution gives its label text. For example, value 5.02 with resolution
            // 0.05 matches a tick at 5.0. The scan stops at a tick beyond value or at one with an
            // empty label.
            if (axis.m_bCustomTicksEnabled && 0 < axis.m_listSortedCustomAxisTicks.Count)
            {
                tickIndex = axis.muctg(value, axis.m_listSortedCustomAxisTicks);
                while (tickIndex < axis.m_listSortedCustomAxisTicks.Count)
                {
                    if (((value - resolution <= axis.m_listSortedCustomAxisTicks[tickIndex].AxisValue) && (axis.m_listSortedCustomAxisTicks[tickIndex].AxisValue <= value + resolution)))
                    {
                        // Check that custom axis ticks label is not empty
                        if (string.IsNullOrEmpty(axis.m_listSortedCustomAxisTicks[tickIndex].LabelText))
                            break;
                        valueFormat = axis.m_listSortedCustomAxisTicks[tickIndex].LabelText;
                        foundCustomTick = true;
                        break;
                    }
                    else if (value < axis.m_listSortedCustomAxisTicks[tickIndex].AxisValue)
                    {
                        break;
                    }

                    tickIndex++;
                }
            }
            if (foundCustomTick)
                return valueFormat;

            string text;
            if (axis.m_bAutoFormatLabels)
            {
                // An unusable resolution (NaN, infinite or zero) falls back to the stored X
                // format, on both axes.
                if ((double.IsNaN(resolution) || double.IsInfinity(resolution) || (0 == resolution)))
                {
                    valueFormat = m_strXFormat;
                }
                else
                {
                    // mucts is run with auto division spacing forced on. The axis fields it may
                    // change are saved and restored, so only valueFormat and the new resolution
                    // come out of the call.
                    double newResolution = 0.0;
                    string savedMucso = axis.mucso;
                    double savedMucsa = axis.mucsa;
                    string savedMucsm = axis.mucsm;
                    string savedMucsn = axis.mucsn;
                    bool autoDivSpacing = axis.m_bAutoDivSpacing;

                    axis.m_bAutoDivSpacing = true;
                    axis.mucts(resolution, ref valueFormat, ref newResolution, context.AxisValues[0]);

                    resolution = newResolution;

                    axis.mucsa = savedMucsa;
                    axis.mucsm = savedMucsm;
                    axis.mucsn = savedMucsn;
                    axis.m_bAutoDivSpacing = autoDivSpacing;

                    axis.mucso = savedMucso;
                }

                if (string.IsNullOrEmpty(valueFormat))
                {
                    valueFormat = axis.mucth();
                }
            }
            else
            {
                if (axis.mucti()) //Time
                {
                    valueFormat = axis.m_strLabelsTimeFormat;
                }
                else  //Number
                {
                    valueFormat = axis.m_strLabelsNumberFormat;
                }
            }

            // Time axes: start and end texts are taken at value and value plus resolution. When
            // formatting throws an exception with one specific message, FormatAxisValue is used
            // instead; any other exception leaves the texts empty.
            if (axis.mucti()) //Time
            {
                int attempt = 0;
                DateTime startTime = axis.AxisValueToDateTime(value);
                DateTime endTime = axis.AxisValueToDateTime(value + resolution);
                string startText = string.Empty, endText = string.Empty;
                try
                {
                    startText = startTime.ToString(valueFormat, System.Globalization.CultureInfo.CurrentCulture);
                    endText = endTime.ToString(valueFormat, System.Globalization.CultureInfo.CurrentCulture);
                }
                catch (Exception ex)
                {
                    if (jjkxj.mudtt(73796) == ex.Message)
                    {
                        startText = axis.FormatAxisValue(value, valueFormat, valueFormat, true);
                        endText = axis.FormatAxisValue(value + resolution, valueFormat, valueFormat, true);
                    }
                }

                // While both texts match, and for at most four passes of the final branch, the
                // format is rewritten to show finer detail and endText is recomputed from value.
                // Only the final else branch increases attempt.
                while (attempt < 4 && startText == endText)
                {
                    var invariantInfo = System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat;
                    var currentInfo = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat;
                    // A format showing the culture's short date but no time gets the current short
                    // time pattern placed in front of it.
                    if (valueFormat.Contains(currentInfo.ShortDatePattern) && !valueFormat.Contains(invariantInfo.ShortTimePattern) && !valueFormat.Contains(currentInfo.ShortTimePattern))
                    {
                        valueFormat = currentInfo.ShortTimePattern + jjkxj.mudtt(73905) + valueFormat;
                    }
                    else if (valueFormat.Contains(jjkxj.mudtt(73905)) && !valueFormat.Contains(jjkxj.mudtt(73908)))
                    {
                        // Formats split on a carriage return have their first part rewritten and
                        // are then rejoined with the remainder.
                        string[] parts = valueFormat.Split('\r');
                        string firstPart = parts[0];

                        int hourIndex = firstPart.IndexOf(jjkxj.mudtt(73911));
                        if (0 < hourIndex)
                        {
                            firstPart = firstPart.Substring(0, hourIndex - 1) + jjkxj.mudtt(73866);
                            valueFormat = firstPart + jjkxj.mudtt(73857) + parts[1];
                        }
                        else
                        {
                            valueFormat = firstPart + jjkxj.mudtt(73859) + parts[1];
                        }
                    }
                    else if (valueFormat == currentInfo.ShortTimePattern)
                    {
                        int hourIndex = valueFormat.IndexOf(jjkxj.mudtt(73911));
                        if (0 < hourIndex)
                        {
                            valueFormat = valueFormat.Substring(0, hourIndex - 1) + jjkxj.mudtt(73866);
                        }
                        else
                        {
                            valueFormat += jjkxj.mudtt(73880);
                        }
                    }
                    else
                    {
                        string[] parts = valueFormat.Split('\r');
                        if (1 < parts.Length)
                        {
                            string firstPart = parts[0];

                            // A decimal separator is added unless the part already ends in 'f'.
                            // The first attempt appends the extra piece floor(|log10(resolution)|)
                            // + 1 times, so resolution 0.004 gives 2 + 1 = 3; later attempts add
                            // one each.
                            if ('f' != firstPart[firstPart.Length - 1])
                            {
                                var culInfo = System.Globalization.CultureInfo.CurrentCulture.NumberFormat;
                                firstPart += culInfo.NumberDecimalSeparator;
                            }

                            if (0 == attempt)
                            {
                                int digits = (int)Math.Abs(Math.Log10(resolution)) + 1;
                                while (0 < digits--)
                                    firstPart += jjkxj.mudtt(73886);
                            }
                            else
                            {
                                firstPart += jjkxj.mudtt(73886);
                            }
                            valueFormat = firstPart + jjkxj.mudtt(73857) + parts[1];
                        }
                        else
                        {
                            int hourIndex = valueFormat.IndexOf(jjkxj.mudtt(73911));
                            if (0 < hourIndex)
                            {
                                string firstPart = valueFormat.Substring(0, hourIndex - 1);
                                if ('f' != firstPart[firstPart.Length - 1])
                                {
                                    var culInfo = System.Globalization.CultureInfo.CurrentCulture.NumberFormat;
                                    firstPart += culInfo.NumberDecimalSeparator;
                                }
                                valueFormat = firstPart + jjkxj.mudtt(73874);
                            }
                            else if (!valueFormat.Contains(jjkxj.mudtt(73908)))
                            {
                                valueFormat += jjkxj.mudtt(73880);
                            }
                            else
                            {
                                if ('f' != valueFormat[valueFormat.Length - 1])
                                {
                                    var culInfo = System.Globalization.CultureInfo.CurrentCulture.NumberFormat;
                                    valueFormat += culInfo.NumberDecimalSeparator;
                                }

                                if (0 == attempt)
                                {
                                    int digits = (int)Math.Abs(Math.Log10(resolution)) + 1;
                                    while (0 < digits--)
                                        valueFormat += jjkxj.mudtt(73886);
                                }
                                else
                                {
                                    valueFormat += jjkxj.mudtt(73886);
                                }
                            }
                        }


                        attempt++;
                    }

                    endText = axis.FormatAxisValue(value, valueFormat, valueFormat, true);
                }
            }
            else //Number
            {
                // Number axes: formats containing any letter are left as they are. Others keep
                // growing while value and value plus resolution print the same, and stop once the
                // format is longer than 15 characters.
                if (false == valueFormat.Any(char.IsLetter))
                {
                    while ((value + resolution).ToString(valueFormat, System.Globalization.CultureInfo.CurrentCulture) == (value).ToString(valueFormat, System.Globalization.CultureInfo.CurrentCulture))
                    {
                        if (!valueFormat.Contains(jjkxj.mudtt(73879)))
                        {
                            valueFormat += jjkxj.mudtt(73879);
                        }

                        valueFormat += jjkxj.mudtt(73961);

                        if (15 < valueFormat.Length)
                        {
                            break;
                        }
                    }
                }
            }

            // The chosen format is returned to the caller by reference before the text is made. If
            // the text comes out empty with auto-format off, it is retried with auto-format on
            // briefly and the flag is restored.
            format = valueFormat;
            text = axis.FormatAxisValue(value, valueFormat, valueFormat, true);
            if (string.IsNullOrEmpty(text) && (false == axis.m_bAutoFormatLabels))
            {
                axis.m_bAutoFormatLabels = true;
                text = axis.FormatAxisValue(value, valueFormat, valueFormat, true);
                axis.m_bAutoFormatLabels = false;
            }
            return text;
        }

        /// <summary>
        /// Passes the axis values from the latest CoordsToValues call into FormatCursorValue, which
        /// passes AxisValues[0] on to mucts.
        /// </summary>
        private struct FormatContext
        { 
			public DataCursorXY Owner;
            public double[] AxisValues;
		}
    }
}
