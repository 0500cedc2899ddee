using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Collections.Generic;

using ElvaRo.WPF.Charting.Titles;

using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.DataCursor;
using ElvaRo.RenderingDefinitions;
using System.IO;
using System.Threading.Tasks;

using VariableBuffer = global::ElvaRo.RenderingEngine.DrawData;
using VariableBufferGroup = ElvaRo.WPF.Charting.PagedDrawData;
using SegmentMarkerCollection = ElvaRo.RenderingEngines.Gdi.DrawDataGdi;
using RenderHelper = ElvaRo.Common.InternalExtensions.InternalExtensions;
using AxisSegmentRange = ElvaRo.WPF.Charting.AxisRange;

namespace ElvaRo.WPF.Charting.SeriesXY
{
    using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    /// <summary>
    /// Line collection. Just a bunch of lines, going from point A to B. This is not a polyline.
    /// </summary>
    [Serializable]
    [Description("Line collection. Just a bunch of lines, going from point A to B. This is not a polyline. ")]
    public class LineCollection
      : SeriesBaseXY, IDataCursor<PointDouble2D>
    {
        #region Dependency properties

        /// <summary>
        /// Dependency property for Title.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(SeriesTitle), typeof(LineCollection),
            new PropertyMetadata(null,
            new PropertyChangedCallback(Title_Changed)));

        /// <summary>
        /// Gets or sets series title. This is a dependency property.
        /// </summary>
        [Description("Gets or sets series title. This is a dependency property.")]
        public SeriesTitle Title
        {
            get
            {
                return (SeriesTitle)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }

        /// <summary>
        /// Dependency property for LineStyle.
        /// </summary>
        public static readonly DependencyProperty LineStyleProperty =
            DependencyProperty.Register("LineStyle", typeof(LineStyle), typeof(LineCollection),
            new PropertyMetadata(null,
            new PropertyChangedCallback(LineStyle_Changed)));

        /// <summary>
        /// Gets or sets line style. This is a dependency property.
        /// </summary>
        [Description("Gets or sets line style. This is a dependency property.")]
        public virtual LineStyle LineStyle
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
        /// Dependency property for Lines.
        /// </summary>
        public static readonly DependencyProperty LinesProperty =
            DependencyProperty.Register("Lines", typeof(SegmentLine[]), typeof(LineCollection),
            new PropertyMetadata(null,
            new PropertyChangedCallback(Lines_Changed)));

        /// <summary>
        /// Gets or sets line segments. This is a dependency property.
        /// </summary>
        [Description("Gets or sets line segments. This is a dependency property.")]
        public SegmentLine[] Lines
        {
            get
            {
                return GetValue(LinesProperty) as SegmentLine[];
            }
            set
            {
                SetValue(LinesProperty, value);
            }
        }

        /// <summary>
        /// Dependency property for Statistics.
        /// </summary>
        public static readonly DependencyProperty StatisticsProperty =
            DependencyProperty.Register("Statistics", typeof(LineSeriesStat), typeof(LineCollection),
            new PropertyMetadata(default(LineSeriesStat),
            new PropertyChangedCallback(UserInteractiveObject.OnPointCountPropertyChanged)));

        /// <summary>
        /// Gets statistics of the series. This is a dependency property.
        /// </summary>
        [Description("Gets statistics of the series. This is a dependency property.")]
        public LineSeriesStat Statistics
        {
            get
            {
                return (LineSeriesStat)GetValue(StatisticsProperty);
            }
        }

        /// <summary>
        /// Dependency property for Behind.
        /// </summary>
        public static readonly DependencyProperty BehindProperty =
            DependencyProperty.Register("Behind", typeof(bool), typeof(LineCollection),
            new PropertyMetadata(false,
            new PropertyChangedCallback(Behind_Changed)));

        /// <summary>
        /// LineCollection will be drawn behind bars.
        /// </summary>
        [Description("LineCollection will be drawn behind bars.")]
        public bool Behind
        {
            get
            {
                return (bool)GetValue(BehindProperty);
            }
            set
            {
                SetValue(BehindProperty, value);
            }
        }

        /// <summary>
        /// Dependency property for CursorTrackEnabled property.
        /// </summary>
        public static readonly DependencyProperty CursorTrackEnabledProperty =
            ChartNode.RegisterDependencyProperty<bool, LineCollection>("CursorTrackEnabled", true, new PropertyChangedCallback(UserInteractiveObject.EnableCursorTrackingChanged), null, null);

        /// <summary>
        /// Cursor tracking enabled. This is a dependency property.
        /// </summary>
        [Description("Cursor tracking enabled. This is a dependency property.")]
        public bool CursorTrackEnabled
        {
            get { return (bool)GetValue(CursorTrackEnabledProperty); }
            set { SetValue(CursorTrackEnabledProperty, value); }
        }

        #endregion

        #region Data members

        /// <summary>
        /// Point count limit below which the cached point arrays are reused.
        /// </summary>
        [NonSerialized]
        private static readonly int MaxCachedPointCount = 8;

        [NonSerialized]
        internal VariableBuffer m_bufContextStrokeHighlightOff;
        [NonSerialized]
        internal VariableBuffer m_ddLines1;
        [NonSerialized]
        internal SegmentMarkerCollection m_ddLines0GDI;
        [NonSerialized]
        internal SegmentMarkerCollection m_ddLines1GDI;
        [NonSerialized]
        internal VariableBuffer m_bufContextPointHighlightOff;
        [NonSerialized]
        internal VariableBuffer m_bufContextPointHighlightOn;

        /// <summary>
        /// Title.
        /// </summary>
        internal SeriesTitle m_title;
        /// <summary>
        /// Line style.
        /// </summary>
        internal LineStyle m_lineStyle;
        /// <summary>
        /// Series statistics.
        /// </summary>
        internal LineSeriesStat m_stat;
        /// <summary>
        /// Will be drawn behind bars.
        /// </summary>
        internal bool m_bBehind;
        /// <summary>
        /// Point segments must be property assigned before using this property.
        /// </summary>
        internal SegmentLine[] m_aLineSegments =
            new SegmentLine[0];
        /// <summary>
        /// Object for locking line segments.
        /// </summary>
        [NonSerialized]
        private object m_lineSegmentsLock = new object();
        /// <summary>
        /// Line draw data. Not serializable.
        /// </summary>
        [NonSerialized]
        internal List<VariableBufferGroup> m_ddLines0 =
            new List<VariableBufferGroup>();
        /// <summary>
        /// Line draw data is invalidated.
        /// </summary>
        [NonSerialized]
        internal bool m_bDrawDataDirty0 = true;
        /// <summary>
        /// Marker draw data is invalidated.
        /// </summary>
        [NonSerialized]
        internal bool m_bDrawDataDirty1 = true;

        //Make sure you set this value every time new pointsarr is used
        private int m_iCachePointCount = MaxCachedPointCount;

        [NonSerialized]
        private PointDouble2D[] m_aCachePoints =
          new PointDouble2D[MaxCachedPointCount];

        [NonSerialized]
        private PointFloat[] m_aCachePointCoords =
          new PointFloat[MaxCachedPointCount];

        #endregion

        #region Construct and dispose

        /// <summary>
        /// Initializes a new instance of the LineCollection class.
        /// </summary>
        /// <param name="owner">Owner chart.</param>
        /// <param name="axisX">Reference to the X axis that will be used by this series.</param>
        /// <param name="axisY">Reference to the Y axis that will be used by this series.</param>
        public LineCollection(ViewXY owner, AxisX axisX, AxisY axisY)
          : base(owner)
        {
            m_axisY = axisY;
            m_axisX = axisX;

            AssignHighlightingToProperAxis(owner);

            Construct();
        }

        /// <summary>
        /// Initializes a new instance of the LineCollection class.
        /// </summary>
        public LineCollection()
        {
            Construct();
        }

        /// <summary>
        /// Recreates the non-serialized members after deserialization.
        /// </summary>
        /// <param name="context">Streaming context.</param>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Non-serialized fields are not restored, so the buffer list, the lock and the point
            // cache arrays are rebuilt here. Without them, drawing and Lines_Changed would hit null.
            m_ddLines0 = new List<VariableBufferGroup>();
            m_lineSegmentsLock = new object();
            m_aCachePoints = new PointDouble2D[m_iCachePointCount];
            m_aCachePointCoords = new PointFloat[m_iCachePointCount];
        }

        internal override void rbriy(ChartNode source)
        {
            // Removes the source from the view's line collection list only when m_bIsDisposedByOwner is set and
            // the chain to that list exists.
            if (m_bIsDisposedByOwner && m_Parent != null && m_Parent.Chart != null && m_Parent.Chart.m_viewXY.m_listLineCollections != null)
            {
                m_Parent.Chart.m_viewXY.m_listLineCollections.Remove((LineCollection)source);
            }
        }

        /// <summary>
        /// Dispose managed and unmanaged resources.
        /// </summary>
        /// <param name="disposing">If true, managed resources should be disposed.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_title != null)
                {
                    m_title.Dispose();
                }
                if (m_lineStyle != null)
                {
                    m_lineStyle.Dispose();
                }

                // Disposes the buffers first, then nulls every field in both paths, so that a
                // finalizer-path call leaves no references behind.
                VariableBuffer.DisposeAndNull(ref m_bufContextPointHighlightOff);
                VariableBuffer.DisposeAndNull(ref m_bufContextPointHighlightOn);
                m_ddLines0.DisposeAllAndClear();
                RenderHelper.NullSafeDispose(m_bufContextStrokeHighlightOff);
                VariableBuffer.DisposeAndNull(ref m_ddLines1);
                if (m_ddLines0GDI != null)
                {
                    m_ddLines0GDI.Dispose();
                }
                if (m_ddLines1GDI != null)
                {
                    m_ddLines1GDI.Dispose();
                }
            }

            m_title = null;
            m_lineStyle = null;
            m_bufContextPointHighlightOff = null;
            m_bufContextPointHighlightOn = null;
            m_ddLines0 = null;
            m_bufContextStrokeHighlightOff = null;
            m_ddLines1 = null;
            m_ddLines0GDI = null;
            m_ddLines1GDI = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Constructor initialization routine, which is automatically called by constructors.
        /// </summary>
        protected override void Construct()
        {
            // Style and title are created after base construction, so that the defaults here
            // replace any set by the base. The statistics start invalid until segments are
            // assigned.
            base.Construct();

            CreateLineStyle();

            CreateTitle();

            m_stat.StatDataValid = false;
            SetCurrentValue(StatisticsProperty, m_stat);
        }

        /// <summary>
        /// Create and configure series title.
        /// </summary>
        protected override void CreateTitle()
        {
            base.CreateTitle();
            if (m_title != null)
            {
                m_title.Dispose();
            }
            m_title = new SeriesTitle(this);
            m_title.m_shadow.SetNewParent(m_title);
            m_title.m_bLimitInsideGraphMargins = true;
            SetCurrentValue(TitleProperty, m_title);
        }

        /// <summary>
        /// Create and configure line style.
        /// </summary>
        private void CreateLineStyle()
        {
            if (m_lineStyle != null)
            {
                m_lineStyle.Dispose();
            }
            m_lineStyle = new LineStyle(this);

            // Defaults: black color, width 2, normal anti-aliasing. They are pushed to the
            // dependency properties with SetCurrentValue, so that local values set later still
            // win.
            ChartTools.SetColorRD(ref m_lineStyle.m_color, ColorRD.Black, ref m_lineStyle.m_colorUI);
            m_lineStyle.m_dWidth = 2;
            m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;
            // (LineStyle keeps colour, width and anti-aliasing in the fields set above; it has no DPs to sync)

            SetCurrentValue(LineStyleProperty, m_lineStyle);
        }

        /// <summary>
        /// Creates a new instance of the LineCollection class.
        /// </summary>
        /// <returns>New instance.</returns>
        protected override Freezable CreateInstanceCore()
        {
            return new LineCollection();
        }

        #endregion

        #region Series Interface Implementation

        /// <summary>
        /// The matching series title will be set as output. 
        /// </summary>
        /// <returns>True if the series is showing in the legend box, false otherwise.</returns>
        internal override bool GetXAxisUnitScaleExtension(out string strTitle)
        {
            strTitle = m_title.m_strTitleText;
            return m_bShowInLegendBox;
        }

        /// <summary>
        /// Gets legend box series title color.
        /// </summary>
        /// <returns>Color used for drawing the series title.</returns>
        internal override ColorRD GetLegendBoxColor()
        {
            return m_title.m_color;
        }

        internal override SeriesTitle GetLegendBoxText()
        {
            return m_title;
        }

        /// <summary>
        /// Gets the series title text.
        /// </summary>
        /// <returns>Title text, or empty string if there is no title.</returns>
        internal override string GetTitleTextParameters()
        {
            if (m_title == null)
            {
                return "";
            }
            return m_title.m_strTitleText;
        }

        /// <summary>
        /// Gets the series line color.
        /// </summary>
        /// <returns>Line color.</returns>
        internal override ColorRD GetTitleColor()
        {
            return m_lineStyle.m_color;
        }

        #endregion

        /// <summary>
        /// Finds the Y range of the parts of all segments that fall inside [startX, endX], clipping
        /// the segments that cross either limit. If no segment falls inside, min stays
        /// double.MaxValue and max stays double.MinValue, but the method still returns true.
        /// </summary>
        internal bool GetMinMaxFromXRange(out double min, out double max, double startX, double endX, bool onlyVisible)
        {
            // Start values chosen so that the first value compared replaces them.
            min = double.MaxValue;
            max = double.MinValue;

            foreach (SegmentLine line in m_aLineSegments)
            {

                // Each end point at or past startX adds 1 when it is not past endX and 3 when it
                // is, so the sum tells where the segment lies. Example: A inside and B past the
                // end gives 1 + 3 = 4; both inside gives 2; both before startX gives 0; both past
                // endX gives 6. Sums 0 and 6 match no case, so those segments do not change the
                // range.
                int lineHitStatus = 0; // each point adds 1 when inside the X range, 3 when past its end

                if (line.AX >= startX)
                {

                    lineHitStatus += (line.AX > endX) ? 3 : 1;
                }
                if (line.BX >= startX)
                {
                    lineHitStatus += (line.BX > endX) ? 3 : 1;
                }

                switch (lineHitStatus)
                {
                    case 2: // whole line inside the range
                        {
                            if (line.AY < min)
                            {
                                min = line.AY;
                            }
                            if (line.AY > max)
                            {
                                max = line.AY;
                            }
                            if (line.BY < min)
                            {
                                min = line.BY;
                            }
                            if (line.BY > max)
                            {
                                max = line.BY;
                            }
                            break;
                        }
                    case 1: // line crosses the range start
                        {
                            // Slope of the line through both end points. When AX equals BX the
                            // division gives infinity or NaN, and that value goes on into min and
                            // max.
                            double a = (line.AY - line.BY) / (line.AX - line.BX);
                            // Intercept, so that value = a * x + b. Example: A(0,0), B(10,20)
                            // gives a = 2, b = 0, and at startX = 5 the value is 10.
                            double b = line.AY - a * line.AX;
                            // X holds the Y value of the line at startX, not an X coordinate. It
                            // is the clipped end of the segment at the range start.
                            double X = startX * a + b;
                            // The end point that lies inside the range is the one with the larger
                            // X, since the other one is before startX.
                            double Y = line.AX > line.BX ? line.AY : line.BY;

                            if (X < min)
                            {
                                min = X;
                            }
                            if (X > max)
                            {
                                max = X;
                            }
                            if (Y < min)
                            {
                                min = Y;
                            }

                            if (Y > max)
                            {
                                max = Y;
                            }
                            break;
                        }

                    case 4: // line crosses the range end
                        {
                            double a = (line.AY - line.BY) / (line.AX - line.BX);
                            double b = line.AY - a * line.AX;
                            double X = endX * a + b;
                            // Here the end point inside the range is the one with the smaller X,
                            // since the other one is past endX.
                            double Y = line.AX < line.BX ? line.AY : line.BY;

                            if (X < min)
                            {
                                min = X;
                            }
                            if (X > max)
                            {
                                max = X;
                            }
                            if (Y < min)
                            {
                                min = Y;
                            }

                            if (Y > max)
                            {
                                max = Y;
                            }
                            break;
                        }

                    // Sum 3 means one end point is before startX and the other is past endX. Both
                    // ends are outside, so only the clipped values at startX and endX count.
                    case 3: // line crosses both the range start and end
                        {
                            double a = (line.AY - line.BY) / (line.AX - line.BX);
                            double b = line.AY - a * line.AX;
                            double X1 = startX * a + b;
                            double X2 = endX * a + b;

                            if (X1 < min)
                            {
                                min = X1;
                            }
                            if (X1 > max)
                            {
                                max = X1;
                            }
                            if (X2 < min)
                            {
                                min = X2;
                            }
                            if (X2 > max)
                            {
                                max = X2;
                            }
                            break;
                        }
                }
            }

            return true;
        }

        #region Property changed

        private void UpdateTitle(SeriesTitle m)
        {
            SetChildVal(ref m_title, m, this);
        }

        private void UpdateLineStyle(LineStyle o)
        {
            // Disposes the old style only when it is being replaced. A null value makes a new
            // default style, so LineStyle is never left empty.
            if (m_lineStyle != null && m_lineStyle != o)
            {
                m_lineStyle.Dispose();
            }

            m_lineStyle = o;
            if (m_lineStyle != null)
            {
                m_lineStyle.SetNewParent(this);
            }
            else
            {
                CreateLineStyle();
            }
        }

        /// <summary>
        /// Title property changed.
        /// </summary>
        internal static void Title_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LineCollection series = (LineCollection)d;
            SeriesTitle title = (SeriesTitle)e.NewValue;
            // The change callback returns early when the field already holds the value, which
            // stops the repeat that SetCurrentValue in CreateTitle would cause.
            if (series.m_title == title)
            {
                return;
            }
            series.UpdateTitle(title);
            series.SetProperty(0, null);
        }

        /// <summary>
        /// LineStyle property changed.
        /// </summary>
        internal static void LineStyle_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LineCollection series = (LineCollection)d;
            LineStyle lineStyle = (LineStyle)e.NewValue;
            if (series.m_lineStyle == lineStyle)
            {
                return;
            }
            series.UpdateLineStyle(lineStyle);
            series.SetProperty(32, null);
        }

        /// <summary>
        /// Lines property changed.
        /// </summary>
        internal static void Lines_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LineCollection series = (LineCollection)d;
            SegmentLine[] lines = (SegmentLine[])e.NewValue;
            // The lock guards the swap and the recount of statistics. Setting the same array again
            // does nothing, so changing elements in place needs InvalidateData.
            lock (series.m_lineSegmentsLock)
            {
                if (series.m_aLineSegments == lines)
                {
                    return;
                }
                series.m_aLineSegments = lines;
                series.InitializeStat();
            }
            series.SetProperty(32, null);
        }

        /// <summary>
        /// Behind property changed.
        /// </summary>
        internal static void Behind_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LineCollection series = (LineCollection)d;
            bool behind = (bool)e.NewValue;
            if (series.m_bBehind == behind)
            {
                return;
            }
            series.m_bBehind = behind;
            series.SetProperty(0, null);
        }

        #endregion

        #region Cursor interface implementation

        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            if (m_Chart == null)
            {
                return false;
            }

            if (!base.IsPositionOver(x, y, useDIP))
            {
                return false;
            }

            if (useDIP)
            {
                ConvertIntPairToPx(ref x, ref y);
            }

            // Detect if pointer is over line segments.
            foreach (VariableBufferGroup value in m_ddLines0)
            {
                if (value.IsPointInside(x, y, m_Chart.m_rd))
                {
                    return true;
                }
            }

            // Detect if pointer is over marker (only center annotation point).
            if (m_Chart.m_rd.IsMouseOverDrawData(m_ddLines1, x, y))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Finds the data point nearest to the given position.
        /// </summary>
        // IDataCursor takes the public PointFloat; the search (GetNearestDataPointRD) works in the engine's.
        PointDouble2D IDataCursor<PointDouble2D>.rbrkj(ElvaRo.WPF.Charting.PointFloat pos, global::ElvaRo.WPF.Charting.DataCursor.DataCursor cursor, out ElvaRo.WPF.Charting.PointFloat screenCoordinates, out float distance)
        {
            PointDouble2D value = GetNearestDataPointRD(pos.ToRenderingType(), cursor, out ElvaRo.RenderingDefinitions.PointFloat coord, out distance);
            screenCoordinates = coord.ToChartType();
            return value;
        }

        private PointDouble2D GetNearestDataPointRD(PointFloat position, DataCursor.DataCursor cursor, out PointFloat nearestCoord, out float distance)
        {
            // Snaps either to the nearest end point in pixels or, through muaoj, to the nearest
            // point along a segment. Both results stay NaN when no segment qualifies.
            distance = float.MaxValue;
            int count = m_aLineSegments != null ? m_aLineSegments.Length : 0;
            if (!m_bVisible || count < 1)
            {
                nearestCoord = new PointFloat(float.NaN, float.NaN);
                return new PointDouble2D(double.NaN, double.NaN);
            }

            // Only segments inside the X range of the axis segment under the pointer are
            // considered. Without such a range the cursor gets NaN, just as it does for an empty
            // or hidden series.
            int segmentIndex = m_axisX.GetSweepPageIndexFromCoordinate(position.X);
            AxisSegmentRange range = m_axisX.FindSegment((int)position.X, (int)position.Y, segmentIndex, false);
            if (range == null)
            {
                nearestCoord = new PointFloat(float.NaN, float.NaN);
                return new PointDouble2D(double.NaN, double.NaN);
            }

            float minDistance = float.MaxValue;
            PointFloat nearest = new PointFloat(float.NaN, float.NaN);
            PointDouble2D nearestValue = new PointDouble2D(double.NaN, double.NaN);
            for (int i = 0; i < count; i++)
            {
                SegmentLine segment = m_aLineSegments[i];
                double ax = segment.AX;
                double ay = segment.AY;
                double bx = segment.BX;
                double by = segment.BY;

                // Skip segments lying completely outside the X range.
                if ((ax < range.Minimum && bx < range.Minimum) ||
                    (range.Maximum < ax && range.Maximum < bx))
                {
                    continue;
                }

                if (cursor.m_bSnapToNearestDataPoint)
                {
                    // Adds 0.5 and truncates to round the value to the nearest pixel column. On a
                    // reversed axis one pixel is taken off so the pixel matches the drawn line.
                    float coordX = m_axisX.ValueToCoordPx(ax, false, range) + 0.5f;
                    if (m_axisX.m_bReversed)
                    {
                        coordX -= 1f;
                    }
                    // A NaN coordinate means the end point cannot be mapped onto the axis, so it
                    // is skipped rather than compared.
                    if (!float.IsNaN(coordX))
                    {
                        PointFloat pointA;
                        pointA.X = (int)coordX;
                        pointA.Y = (float)Math.Floor(m_axisY.ValueToCoordNonDPI(ay) + 0.5);
                        float distA = MathRoutines.RelativeDistanceOfPoints(position, pointA);
                        // Uses <= so that when distances tie, the later end point wins. B is
                        // tested after A, so B wins over A of the same segment.
                        if (distA <= minDistance)
                        {
                            minDistance = distA;
                            nearestValue.m_X = ax;
                            nearestValue.m_Y = ay;
                            nearest = pointA;
                        }
                    }

                    coordX = m_axisX.ValueToCoordPx(bx, false, range) + 0.5f;
                    if (m_axisX.m_bReversed)
                    {
                        coordX -= 1f;
                    }
                    if (!float.IsNaN(coordX))
                    {
                        PointFloat pointB;
                        pointB.X = (int)coordX;
                        pointB.Y = (float)Math.Floor(m_axisY.ValueToCoordNonDPI(by) + 0.5);
                        float distB = MathRoutines.RelativeDistanceOfPoints(position, pointB);
                        if (distB <= minDistance)
                        {
                            minDistance = distB;
                            nearestValue.m_X = bx;
                            nearestValue.m_Y = by;
                            nearest = pointB;
                        }
                    }
                }
                else
                {
                    bool isOver;
                    // SeriesBaseXY solves in the public PointFloat; this search keeps the engine's.
                    ElvaRo.WPF.Charting.PointFloat nearestC = nearest.ToChartType();
                    SolveNearestPointOnLine(position.ToChartType(), ref minDistance, ref nearestC, ref nearestValue, ax, ay, bx, by, range, m_bLimitYToStackSegment, out isOver, false);
                    nearest = nearestC.ToRenderingType();
                }
            }

            nearestCoord = nearest;
            return nearestValue;
        }

        #endregion

        /// <summary>
        /// Builds line draw buffers for the segments within [minX, maxX] for the given Y axis
        /// index. Index 0 keeps its buffers in muafu and muafv, other indexes in muafw.
        /// </summary>
        internal void RebuildDrawData(double minX, double maxX, int yAxisIndex)
        {
            if (m_Chart == null || m_Chart.m_rd == null || m_axisX == null || m_axisY == null)
            {
                return;
            }
            if (m_aLineSegments == null)
            {
                return;
            }

            int iSegs = m_aLineSegments.Length;
            int iAllPointCount = iSegs * 2;

            PointDouble2D[] aPoints = null;
            PointFloat[] aPointsCoords = null;
            // Point arrays are reused only while the point count is unchanged, or new cached
            // arrays are made when the count is below MaxCachedPointCount. Larger arrays are
            // allocated on every call so that big buffers are not kept alive. m_iCachePointCount
            // must always match the length of the cached arrays.
            if (iAllPointCount == m_iCachePointCount)
            {
                aPoints = m_aCachePoints;
                aPointsCoords = m_aCachePointCoords;
            }
            else if (iAllPointCount < MaxCachedPointCount)
            {
                m_aCachePoints = new PointDouble2D[iAllPointCount];
                m_aCachePointCoords = new PointFloat[iAllPointCount];
                m_iCachePointCount = iAllPointCount;

                aPoints = m_aCachePoints;
                aPointsCoords = m_aCachePointCoords;
            }
            else
            {
                aPoints = new PointDouble2D[iAllPointCount];
                aPointsCoords = new PointFloat[iAllPointCount];
            }

            int n = 0;
            for (int i = 0; i < iSegs; i++)
            {
                // With Y limited to the stack segment, segments that are entirely left of, right
                // of, below or above the visible axis ranges are skipped, and so are zero-length
                // segments. Points are written in A,B pairs, so the pairing holds even after
                // skips.
                if (m_bLimitYToStackSegment &&
                    ((m_aLineSegments[i].AX < minX && m_aLineSegments[i].BX <= minX) ||
                    (maxX < m_aLineSegments[i].AX && maxX < m_aLineSegments[i].BX) ||
                    (m_aLineSegments[i].AY < m_axisY.m_dMinimum && m_aLineSegments[i].BY < m_axisY.m_dMinimum) ||
                    (m_axisY.m_dMaximum < m_aLineSegments[i].AY && m_axisY.m_dMaximum < m_aLineSegments[i].BY) ||
                    ((m_aLineSegments[i].AX == m_aLineSegments[i].BX) &&
                     (m_aLineSegments[i].AY == m_aLineSegments[i].BY))))
                {
                    continue;
                }

                // Tag keeps the source segment index.
                aPoints[n++] = new PointDouble2D(m_aLineSegments[i].AX, m_aLineSegments[i].AY, i);
                aPoints[n++] = new PointDouble2D(m_aLineSegments[i].BX, m_aLineSegments[i].BY, i);
            }

            // Nothing to draw when every segment was filtered out, and the draw-data flags are
            // left as they were.
            if (n == 0)
            {
                return;
            }

            // Trims the array so that later code sees only the n points that were filled. Only
            // aPoints is resized, and ValuesToCoords takes aPointsCoords by ref.
            if (n != iAllPointCount)
            {
                Array.Resize(ref aPoints, n);
            }

            ViewXY ev = (ViewXY)m_Parent;

            // draw line
            float topDIP = 0;
            float heightDIP = 0;
            m_axisY.GetGraphSegmentTopAndHeight(out topDIP, out heightDIP);

            ev.rjsih(yAxisIndex, aPoints, topDIP, heightDIP,
              minX, maxX, m_axisX, m_axisY, ref aPointsCoords);

            // Line colour and width; a highlighted collection is drawn 2 wider, mixed 50% toward the
            // simple highlight gradient or (Blink) the chart's blink colour, as PolygonSeries does.
            ColorRD color = m_lineStyle.m_color;
            float width = (float)m_lineStyle.m_dWidth;
            if (IsHighlighted())
            {
                if (m_mouseHighlight == Highlight.Blink)
                {
                    m_Chart.rbixa++;
                    color = color.CalculateGradient(m_Chart.rbiwi, 50.0);
                }
                else
                {
                    color = color.CalculateGradient(RenderHelper.ToColorRD(DefaultColors.SimpleHighlightGradient), 50.0);
                }
                width += 2;
            }
            VariableBuffer dd = m_Chart.m_rd.MakeLineDrawData(aPointsCoords, true, width,
              (ElvaRo.RenderingDefinitions.LinePattern)m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale,
              (ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing, color.ToArgb(),
              m_lineStyle.m_dashStyle, false, false);

            if (yAxisIndex == 0)
            {
                // Each X axis range (scale break page) keeps its own page of draw data.
                int index = -1;
                for (int i = 0; i < m_ddLines0.Count; i++)
                {
                    if (m_ddLines0[i].Contains(m_axisX.m_activeAxisRange))
                    {
                        index = i;
                        break;
                    }
                }
                if (index < 0)
                {
                    m_ddLines0.Add(new VariableBufferGroup(m_axisX.m_activeAxisRange));
                    index = m_ddLines0.Count - 1;
                }
                m_ddLines0[index].DisposeAndClear();
                m_ddLines0[index].AddDrawData(dd);
            }
            else
            {
                VariableBuffer.DisposeAndNull(ref m_ddLines1);
                m_ddLines1 = dd;
            }

            // Invalidated nothing remains to be invalidated.
            if (yAxisIndex == 0)
            {
                m_bDrawDataDirty0 = false;
            }
            else
            {
                m_bDrawDataDirty1 = false;
            }

            InitializeStat();
        }


        /// <summary>
        /// Returns the indexes of the segments whose drawn line lies within about half the line
        /// width of the point. It returns null without axes or a ViewXY owner. Index order is not
        /// defined when the parallel path runs.
        /// </summary>
        public IntList GetSegmentsAtPoint(double x, double y, bool useDIP = true)
        {
            if (m_axisX == null || m_axisY == null)
            {
                return null;
            }
            ViewXY ev = m_Parent as ViewXY;
            if (ev == null)
            {
                return null;
            }

            // Convert point coord to value, to prevent convert segments coord to points.
            double dx = 0;
            m_axisX.CoordToValue((int)x, out dx, false, useDIP);
            double dy = 0;
            m_axisY.CoordToValue((float)y, out dy, useDIP);

            int count = m_aLineSegments != null ? m_aLineSegments.Length : 0;
            float topDIP;
            float heightDIP;
            m_axisY.GetGraphSegmentTopAndHeight(out topDIP, out heightDIP);
            IntList indexHits = new IntList();
            PointFloat po = new PointFloat((float)x, (float)y);
            if (useDIP)
            {
                // The point is scaled to device pixels so that it matches the segment coordinates
                // given by mtyav.
                po.X *= DpiHelper.DpiXFactor;
                po.Y *= DpiHelper.DpiYFactor;
            }
            // Hit tolerance is half the line width plus one pixel. Example: width 2 gives D = 2,
            // so even a thin line gets a target about 3 px wide or more.
            float D = (float)(m_lineStyle.m_dWidth / 2d) + 1; //thin line is not clickable -> set minimum width 3

            #region PLINQ implementation
            // Small sets are tested on one thread. From 100000 segments up, Parallel.For fills a
            // list per thread and merges the lists under a lock on indexHits.
            if (count < 100000)
            {
                for (int i = 0; i < count; i++)
                {
                    double ax = m_aLineSegments[i].AX;
                    double ay = m_aLineSegments[i].AY;
                    double bx = m_aLineSegments[i].BX;
                    double by = m_aLineSegments[i].BY;
                    PointFloat aCoord = ev.rjsie(ax, ay, topDIP, heightDIP, m_axisX, m_axisY).ToRenderingType();
                    PointFloat bCoord = ev.rjsie(bx, by, topDIP, heightDIP, m_axisX, m_axisY).ToRenderingType();
                    // optimized filtering
                    if ((po.X < aCoord.X - D && po.X < bCoord.X - D) ||
                        (aCoord.X + D < po.X && bCoord.X + D < po.X) ||
                        (po.Y < aCoord.Y - D && po.Y < bCoord.Y - D) ||
                        (aCoord.Y + D < po.Y && bCoord.Y + D < po.Y))
                    {
                        continue;
                    }
                    // just an optimization
                    PointFloat a;
                    a.X = aCoord.X;
                    a.Y = aCoord.Y;
                    PointFloat b;
                    b.X = bCoord.X;
                    b.Y = bCoord.Y;
                    if (MathRoutines.PointDistanceFromLine(a.ToChartType(), b.ToChartType(), po.ToChartType()) <= D)
                    {
                        indexHits.Add(i);
                    }
                }
            }
            else
            {
                Parallel.For(0, count, ElvaRo.SM.DefaultParallelOptions, () =>
                {
                    return (new List<int>());
                }, (i, loop, hits) =>
                {
                    double ax = m_aLineSegments[i].AX;
                    double ay = m_aLineSegments[i].AY;
                    double bx = m_aLineSegments[i].BX;
                    double by = m_aLineSegments[i].BY;
                    PointFloat aCoord = ev.rjsie(ax, ay, topDIP, heightDIP, m_axisX, m_axisY).ToRenderingType();
                    PointFloat bCoord = ev.rjsie(bx, by, topDIP, heightDIP, m_axisX, m_axisY).ToRenderingType();
                    // optimized filtering
                    if ((po.X < aCoord.X - D && po.X < bCoord.X - D) ||
                        (aCoord.X + D < po.X && bCoord.X + D < po.X) ||
                        (po.Y < aCoord.Y - D && po.Y < bCoord.Y - D) ||
                        (aCoord.Y + D < po.Y && bCoord.Y + D < po.Y))
                    {
                        return hits;
                    }
                    // just an optimization
                    PointFloat a;
                    a.X = aCoord.X;
                    a.Y = aCoord.Y;
                    PointFloat b;
                    b.X = bCoord.X;
                    b.Y = bCoord.Y;
                    if (MathRoutines.PointDistanceFromLine(a.ToChartType(), b.ToChartType(), po.ToChartType()) <= D)
                    {
                        hits.Add(i);
                    }
                    return hits;

                },
                (hits) =>
                {
                    lock (indexHits)
                    {
                        indexHits.AddRange(hits);
                    }
                }
                );
            }
            #endregion

            return indexHits;
        }

        /// <summary>
        /// Calculates the angle of each line segment.
        /// </summary>
        /// <param name="aPoints">Segment end point coordinates.</param>
        /// <param name="datas">Segment end point values, tagged with the segment index.</param>
        /// <returns>Angle per segment.</returns>
        private float[] CalculateSegmentAngles(PointFloat[] aPoints, PointDouble2D[] datas)
        {
            // Expects coordinates in A,B pairs, one pair per segment, and gives one angle per
            // pair.
            int n = aPoints.Length / 2;
            float[] angels = new float[n];
            for (int i = 0; i < n; i++)
            {
                // When both ends map to the same pixel, the pixel angle would be undefined. The
                // angle is then taken from the data values of the segment: vertical gives pi/2,
                // horizontal gives 0, and any other segment uses its value slope.
                if ((aPoints[i * 2 + 1].Y == aPoints[i * 2].Y) &&
                    (aPoints[i * 2 + 1].X == aPoints[i * 2].X))
                {
                    int index = (int)datas[i * 2].Tag;
                    if (m_aLineSegments[index].AX == m_aLineSegments[index].BX)
                    {
                        angels[i] = (float)(Math.PI / 2);
                    }
                    else if (m_aLineSegments[index].AY == m_aLineSegments[index].BY)
                    {
                        angels[i] = 0;
                    }
                    else
                    {
                        angels[i] = (float)Math.Atan2((float)(m_aLineSegments[index].BY - m_aLineSegments[index].AY),
                          (float)(m_aLineSegments[index].BX - m_aLineSegments[index].AX));
                    }
                }
                else
                {
                    angels[i] = (float)Math.Atan2(aPoints[i * 2 + 1].Y - aPoints[i * 2].Y,
                      aPoints[i * 2 + 1].X - aPoints[i * 2].X);
                }
            }
            return angels;
        }

        #region Rendering core

        public override void InvalidateData()
        {
            InitializeStat();
            base.InvalidateData();
        }

        /// <summary>
        /// Builds segment marker collections from every segment, with no filtering. A highlighted
        /// series uses a temporary style with a 50-blended color and extra width for Blink and
        /// Simple. That style is disposed right after mttdo uses it.
        /// </summary>
        internal void RebuildDrawDataGDI(double minX, double maxX, int yAxisIndex)
        {
            FreeDrawData(yAxisIndex, true);
            if (m_Chart == null || m_Chart.m_rd == null)
            {
                return;
            }
            if (m_aLineSegments == null)
            {
                return;
            }

            int iSeg = m_aLineSegments.Length;
            // Two points per segment, A then B, as mttdo expects in pairs.
            PointDouble2D[] aPoints = new PointDouble2D[iSeg * 2];
            int n = 0;
            for (int i = 0; i < iSeg; i++)
            {
                aPoints[n++] = new PointDouble2D(m_aLineSegments[i].AX, m_aLineSegments[i].AY);
                aPoints[n++] = new PointDouble2D(m_aLineSegments[i].BX, m_aLineSegments[i].BY);
            }

            ViewXY ev = (ViewXY)m_Parent;
            float topDIP = 0;
            float heightDIP = 0;
            m_axisY.GetGraphSegmentTopAndHeight(out topDIP, out heightDIP);
            PointFloat[] aPointsCoords = new PointFloat[aPoints.Length];
            ev.rjsih(yAxisIndex, aPoints, topDIP, heightDIP,
              minX, maxX, m_axisX, m_axisY, ref aPointsCoords);

            // Create segment marker collection.
            if (IsHighlighted())
            {
                ColorRD c = RenderHelper.ToColorRD(DefaultColors.SimpleHighlightGradient);
                float extraThickness = 0;

                if (m_mouseHighlight == Highlight.Blink)
                {
                    c = m_Chart.rbiwi;
                    extraThickness = 2;
                }
                else if (m_mouseHighlight == Highlight.Simple)
                {
                    c = RenderHelper.ToColorRD(DefaultColors.SimpleHighlightGradient);
                    extraThickness = 2;
                }
                else
                {
                    c = m_lineStyle.m_color;
                }

                // Make a custom linestyle for cursor over effect
                LineStyle highlight = new LineStyle(null);
                highlight.m_dWidth = m_lineStyle.m_dWidth + extraThickness;
                highlight.m_enumPattern = m_lineStyle.m_enumPattern;
                highlight.m_iPatternScale = m_lineStyle.m_iPatternScale;
                highlight.m_dashStyle = m_lineStyle.m_dashStyle;
                highlight.m_color = m_lineStyle.m_color.CalculateGradient(c, 50);
                highlight.m_enumAntiAliasing = m_lineStyle.m_enumAntiAliasing;

                if (yAxisIndex == 0)
                {
                    m_ddLines0GDI = m_Chart.m_rdGDI.MakeLineDrawData(
                      aPointsCoords, true, highlight, true);
                }
                else
                {
                    m_ddLines1GDI = m_Chart.m_rdGDI.MakeLineDrawData(
                      aPointsCoords, true, highlight, true);
                }
                // The temporary style is owned here and disposed once the markers are built.
                highlight.Dispose();
            }
            else
            {
                if (yAxisIndex == 0)
                {
                    m_ddLines0GDI = m_Chart.m_rdGDI.MakeLineDrawData(
                      aPointsCoords, true, m_lineStyle, true);
                }
                else
                {
                    m_ddLines1GDI = m_Chart.m_rdGDI.MakeLineDrawData(
                      aPointsCoords, true, m_lineStyle, true);
                }
            }
        }

        #endregion

        #region API base

        /// <summary>
        /// Remove all points from the serie, and data mining fails if used after all points have been cleared.
        /// </summary>

        public override void Clear()
        {
            FreeDrawData(true);
            // After Clear, m_aLineSegments is null. Readers that take Length without checking for
            // null, such as GetSegmentsAtPoint and GetMinMaxFromXRange, will throw.
            m_aLineSegments = null;

            OnPropertyChanged(this, this, 0, "");
        }

        /// <param name="axisIndex">Y-axis index [0,1].</param>
        /// <param name="userCleared">Resources will be disposed if the statement is true.</param>
        internal void FreeDrawData(int axisIndex, bool userCleared = false)
        {
            base.FreeDrawData(false);
            if (m_title != null)
            {
                m_title.FreeDrawData();
            }

            if (axisIndex == 0)
            {
                if (userCleared)
                {
                    m_ddLines0.DisposeAllAndClear();
                    VariableBuffer.DisposeAndNull(ref m_bufContextStrokeHighlightOff);
                }
                else
                {
                    foreach (VariableBufferGroup buffers in m_ddLines0)
                    {
                        foreach (object buffer in buffers.ListDrawData)
                        {
                            VariableBuffer vb = buffer as VariableBuffer;
                            if (vb != null && vb != m_bufContextStrokeHighlightOff)
                            {
                                vb.Dispose();
                            }
                        }
                    }
                    m_ddLines0.Clear();
                }
                m_bDrawDataDirty0 = true;
            }
            else
            {
                if (userCleared)
                {
                    VariableBuffer.DisposeAndNull(ref m_ddLines1);
                }
                m_bDrawDataDirty1 = true;
            }
        }

        internal override void FreeDrawData(bool disposing = false)
        {
            FreeDrawData(0, disposing);
            FreeDrawData(1, disposing);
            if (m_title != null)
            {
                m_title.m_rectDraw = RectangleRD.Empty;
                m_title.m_rectTextMeasured = RectangleRD.Empty;
            }
        }

        /// <summary>Legend box icon line; built and drawn by the chart (LanneRen.LegendEntryXY), freed with the icon data.</summary>
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData m_ddLegendBoxIcon;

        internal override void FreeLegendBoxIconData()
        {
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddLegendBoxIcon);
            VariableBuffer.DisposeAndNull(ref m_bufContextPointHighlightOff);
            VariableBuffer.DisposeAndNull(ref m_bufContextPointHighlightOn);
            base.FreeLegendBoxIconData();
        }

        public override String ToString()
        {
            String result = "";

            return result;
        }

        #endregion

        /// <summary>
        /// Updates the series statistics.
        /// </summary>
        internal void InitializeStat()
        {
            m_stat.PointCount = 0;
            m_stat.StatDataValid = false;
            m_stat.VisiblePointCount = 0;
            if (m_aLineSegments != null)
            {
                int nLineModelCount = m_aLineSegments.Length;
                m_stat.PointCount = nLineModelCount * 2; // Every Data Model has 2 points.

                // Search min and max X values
                double minX = double.MaxValue;
                double maxX = double.MinValue;
                // Search min and max Y values
                double minY = double.MaxValue;
                double maxY = double.MinValue;
                for (int i = 0; i < nLineModelCount; i++)
                {
                    if (m_aLineSegments[i].AX < minX)
                    {
                        minX = m_aLineSegments[i].AX;
                    }
                    if (m_aLineSegments[i].AX > maxX)
                    {
                        maxX = m_aLineSegments[i].AX;
                    }
                    if (m_aLineSegments[i].BX < minX)
                    {
                        minX = m_aLineSegments[i].BX;
                    }
                    if (m_aLineSegments[i].BX > maxX)
                    {
                        maxX = m_aLineSegments[i].BX;
                    }

                    if (m_aLineSegments[i].AY < minY)
                    {
                        minY = m_aLineSegments[i].AY;
                    }
                    if (m_aLineSegments[i].AY > maxY)
                    {
                        maxY = m_aLineSegments[i].AY;
                    }
                    if (m_aLineSegments[i].BY < minY)
                    {
                        minY = m_aLineSegments[i].BY;
                    }
                    if (m_aLineSegments[i].BY > maxY)
                    {
                        maxY = m_aLineSegments[i].BY;
                    }
                }
                m_stat.VisibleXMin = minX;
                m_stat.VisibleXMax = maxX;
                m_stat.VisibleYMin = minY;
                m_stat.VisibleYMax = maxY;
                m_stat.XMin = minX;
                m_stat.XMax = maxX;
                m_stat.VisiblePointCount = nLineModelCount;
                m_stat.StatDataValid = true;
            }

            // Publishes the struct copy so that bindings on Statistics see the new values.
            SetCurrentValue(StatisticsProperty, m_stat);
        }

        internal override bool SetNewParent(IChartNodeInt chart)
        {
            // Reattaches the style and title to this series, creating defaults for any that are
            // missing. It reports whether any attach changed something.
            bool changed = base.SetNewParent(chart);

            if (m_lineStyle != null)
            {
                changed |= m_lineStyle.SetNewParent(this);
            }
            else
            {
                CreateLineStyle();
            }

            if (m_title != null)
            {
                changed |= m_title.SetNewParent(this);
            }
            else
            {
                CreateTitle();
            }

            return changed;
        }

        #region IDataManipulator implementation.

        #region CSV file i/o

        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            if (!ChartTools.FileExists(file))
            {
                return false;
            }

            List<SegmentLine> listSegments = new List<SegmentLine>();

            char sepChar;
            char sepCharDot;
            ChartTools.SeparatorCSV_GetValuesForSeries(separator, out sepChar, out sepCharDot);
            // Every line must hold exactly four fields: x1, y1, x2, y2. A false return for any
            // line fails the whole load, and Lines is then left unchanged.
            bool bSuccess = ChartTools.ReadCsvFile(file, separator, (line) =>
            {
                // line is separated by the custom divider
                string[] pieces = line.Split(sepChar);
                // for this serie: "x1 ; y1 ; x2 ; y2"
                if (pieces.Length != 4)
                {
                    return false;
                }
                SegmentLine segment = new SegmentLine();
                segment.AX = ConvertStringToDouble(pieces[0]);
                segment.AY = ConvertStringToDouble(pieces[1]);
                segment.BX = ConvertStringToDouble(pieces[2]);
                segment.BY = ConvertStringToDouble(pieces[3]);
                listSegments.Add(segment);
                return true;
            }).Item1;

            if (bSuccess)
            {
                // Assigned through the dependency property, so that Lines_Changed updates the
                // statistics and redraws.
                Lines = listSegments.ToArray();
                return true;
            }

            return false;
        }

        public override bool SaveToCSV(string file, SeparatorCSV separator)
        {
            // This may fail, but the outcome doesn't matter
            ChartTools.TryDelete(file);

            // Open file
            bool result = false;
            using (StreamWriter writer = File.CreateText(file))
            {
                if (m_aLineSegments != null)
                {
                    char sepChar;
                    char sepCharDot;
                    ChartTools.SeparatorCSV_GetValuesForSeries(separator, out sepChar, out sepCharDot);

                    // Write column headers
                    writer.WriteLine("x1" + sepChar.ToString() + "y1" + sepChar.ToString() +
                    "x2" + sepChar.ToString() + "y2" + sepChar.ToString());

                    // Write data
                    int n = m_aLineSegments.Length;
                    for (int i = 0; i < n; i++)
                    {
                        SegmentLine segment = m_aLineSegments[i];
                        var strSegment = string.Format("{0}" + sepChar.ToString() + "{1}" + sepChar.ToString() + "{2}" + sepChar.ToString() + "{3}",
                          ChartTools.DoubleValueToLineCSV(segment.AX, sepCharDot),
                          ChartTools.DoubleValueToLineCSV(segment.AY, sepCharDot),
                          ChartTools.DoubleValueToLineCSV(segment.BX, sepCharDot),
                          ChartTools.DoubleValueToLineCSV(segment.BY, sepCharDot));

                        writer.WriteLine(strSegment);
                    }
                }
                // True even when there are no segments, in which case the file is left empty with
                // no header.
                result = true;
            }

            return result;
        }

        #endregion

        #endregion

    }
}
