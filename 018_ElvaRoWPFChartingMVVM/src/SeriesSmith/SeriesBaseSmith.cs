/*
 * Base for Smith-chart series: it keeps points in the Points dependency property, turns them into
 * screen coordinates and render buffers, and answers data-cursor queries. A Points change runs
 * ObjPointsChanged, which stores the array and its count under m_lockDataPoints, updates
 * PointCount and then invalidates the chart. updateValue maps each point through
 * m_axisSmith.ValueToCoord, caches the result in m_PreCalculatedPF and builds line and point draw
 * data. findNearestSourcePoint reads that cache, so cursor results follow the last rebuild, not
 * the latest Points value. SetSubNodeOwners must attach the series to a ViewSmith first, because
 * that supplies the m_View and m_axisSmith used by both paths.
 */
using System;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ns = ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
using ns2 = ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.SeriesRound;
using System.ComponentModel;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;

namespace ElvaRo.WPF.ChartingMVVM.SeriesSmith
{
    /// <summary>
    /// PolarSeries base class.
    /// </summary>
    [Serializable()]
    [Description("PolarSeries base class.")]
    public abstract class SeriesBaseSmith : SeriesBaseRound, IDisposable, IDataCursor<PointDouble3D>
    {
        // The Smith pass's rebuild flag (LightningChart.SmithRendering: rebuild the lines while or just after the series is
        // highlighted).
        internal bool m_bOverlayOverlap = true;
        /// <summary>
        /// The axis stays null here; SetSubNodeOwners fills m_View and m_axisSmith from the owning
        /// ViewSmith.
        /// </summary>
        protected SeriesBaseSmith()
            : base()
        {
        }
        protected SeriesBaseSmith(ns.ViewSmith owner, AxisSmith axisSmith)
            : base(owner)
        {
            // m_View is not set by this constructor, only in SetSubNodeOwners.
            m_axisSmith = axisSmith;
        }
        /// <summary>
        /// Returns the base result unless the owner changed or no axis is known; then it returns
        /// false without a chart and true with one. For example, attaching to a new ViewSmith
        /// inside a chart returns true and picks up that view's axis.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt owner)
        {
            // Read before the base call so that an owner change made by the base can be detected
            // by the comparison below.
            IChartNodeInt old = m_owner;
            bool bEvents = base.SetSubNodeOwners(owner);
            if (old != m_owner || m_axisSmith == null)
            {
                if (m_chart == null)
                {
                    return false;
                }
                // With a null owner the series is detached, but m_View and m_axisSmith keep their
                // previous values; only the event flag becomes true.
                if (owner != null)
                {
                    ns.ViewSmith view = m_owner as ns.ViewSmith;
                    if (view == null)
                    {
                        // Any owner that is not a ViewSmith is rejected, since the view and axis
                        // are read from it.
                        throw new ArgumentException("Initialization Err");
                    }
                    m_View = view;
                    m_axisSmith = view.Axis;
                }
                bEvents = true;
            }
            return bEvents;
        }

        /// <summary>
        /// m_View is dereferenced before the null checks, so this needs a prior SetSubNodeOwners
        /// call with a ViewSmith owner.
        /// </summary>
        internal override void updateValue(double value2DUNDAngle = 0)
        {
            double diameter = m_View.mtyiv;

            // If style, title or axis is missing, the method returns before disposing anything, so
            // the old buffers and the cache-valid flag stay as they were.
            if (m_axisSmith == null || m_lineStyle == null || m_pointStyle == null ||
                this.m_title == null)
            {
                return;
            }

            // Highlighting adds 2 px to the line width and to the point width and height; for
            // example, a 1.5 px line is drawn 3.5 px wide.
            int highlightSizeIncrease = 0;

            if (this.IsHighlighted())
                highlightSizeIncrease = 2;

            // All three buffers are released before rebuilding; a hidden line or hidden points
            // leave their buffer null.
            DrawData.DisposeAndNull(ref m_pxBufferAreaSeriesArea);
            DrawData.DisposeAndNull(ref m_pxBufferLines);
            DrawData.DisposeAndNull(ref m_pxBufferPoints);


           
            int iPointsCount = this.m_iPointCount;
            ElvaRo.RenderingDefinitions.PointFloat[] aPointFCoords = null;
   
            aPointFCoords = new ElvaRo.RenderingDefinitions.PointFloat[iPointsCount];

            int i = 0;
            float centerx = 0, centery = 0;

            // The cache is reallocated only when the count changes; otherwise it is reused and
            // overwritten in the loop below.
            if (m_PreCalculatedPF == null || m_PreCalculatedPF.Length != m_iPointCount)
            {
                m_PreCalculatedPF = new PointFloat[m_iPointCount];
                
            }

            // get x and y coordinates
            while (i < iPointsCount)
            {
                // Each point is mapped to screen coordinates once, copied into the cursor cache
                // and added to the sums used for the title position.
                SmithSeriesPoint p = this.m_aPoints[i];

                m_axisSmith.ValueToCoord(p.RealValue, p.ImgValue, out aPointFCoords[i].X, out aPointFCoords[i].Y);

                m_PreCalculatedPF[i].X = aPointFCoords[i].X;
                m_PreCalculatedPF[i].Y = aPointFCoords[i].Y;
                centerx += aPointFCoords[i].X;
                centery += aPointFCoords[i].Y;
                i++;
            }

            // The mean is taken only for a visible title; for example, points at (10,20) and
            // (30,40) put it at (20,30). A hidden title keeps its earlier position.
            if (m_title.m_bVisible)
            {
                // The title goes to the mean of the point positions; with zero points the
                // division gives NaN.
                this.m_lastPointFloat = new RenderingDefinitions.PointFloat(centerx / this.m_iPointCount,
                centery / this.m_iPointCount);
            }

            // make line drawdata
            if (m_bLineVisible)
            {
                // The pattern and antialias enums are converted through int, so their numeric
                // values must match the rendering definitions.
                this.m_pxBufferLines = this.m_chart.m_rd.MakeLineDrawData(
                    aPointFCoords,
                    false,
                    (float)m_lineStyle.m_dWidth + highlightSizeIncrease,
                    (ElvaRo.RenderingDefinitions.LinePattern)(int)m_lineStyle.m_enumPattern,
                    m_lineStyle.m_iPatternScale,
                    (ElvaRo.RenderingDefinitions.LineAntialias)(int)m_lineStyle.m_enumAntiAliasing,
                    m_lineStyle.m_color.ToArgb(),
                    m_lineStyle.m_enumJointMitering,
                    true,false);
            }

            // make point drawdata
            if (m_bPointsVisible)
            {
                // The bitmap texture is created on demand when it has no index yet or has been
                // disposed, and the index is stored back on the style so later rebuilds reuse it.
                if (m_pointStyle.m_enumShape == Shape.Bitmap)
                {
                    if(m_pointStyle.m_iBitmapResourceIndex < 0  || m_chart.m_rd.IsTextureDisposed(m_pointStyle.m_iBitmapResourceIndex))
                    {
                        m_pointStyle.m_iBitmapResourceIndex = this.m_chart.m_rd.CreateTexture(m_pointStyle.m_renderingBitmap,
                        m_pointStyle.m_iBitmapAlphaLevel);
                    }          
                }


                ColorRD colorToApply;
                // When highlighted, the three fill colors and the bitmap tint are blended 50 with
                // the highlight color; the border color is left unchanged.
                if (this.IsHighlighted())
                {
                    if (this.m_mouseHighlight == ElvaRo.WPF.ChartingMVVM.Highlight.Blink)
                    {
                        // Each rebuild while blinking adds one to the chart's active-effect count.
                        this.m_chart.m_iActiveEffectCount++;
                        colorToApply = m_chart.m_colorBlinkGradient;
                    }
                    else
                    {
                        colorToApply = DefaultColors.SimpleHighlightGradient.ToColorRD();
                    }


                    PointShapeData std = new PointShapeData(
                   (ElvaRo.RenderingDefinitions.Shape)(int)m_pointStyle.m_enumShape,
                    (float)(m_pointStyle.m_dWidth + highlightSizeIncrease),
                    (float)(m_pointStyle.m_dHeight + highlightSizeIncrease),
                    m_pointStyle.m_color1RD.CalculateGradient(colorToApply, 50).ToArgb(),
                    m_pointStyle.m_color2RD.CalculateGradient(colorToApply, 50).ToArgb(),
                    m_pointStyle.m_color3RD.CalculateGradient(colorToApply, 50).ToArgb(),
                    m_pointStyle.m_colorBorderRD.ToArgb(),
                    (float)m_pointStyle.m_dBorderWidth, (float)m_pointStyle.m_dAngle,
                    (float)m_pointStyle.m_dBodyThickness);

                    std.gradientFillPoint = (ElvaRo.RenderingDefinitions.GradientFillPoint)m_pointStyle.m_enumGradientFill;
                    std.gradientDirection = (ElvaRo.RenderingDefinitions.Direction)m_pointStyle.m_enumLinearGradientDirection;
                    std.textureID = this.m_pointStyle.m_iBitmapResourceIndex;
                    std.colorBitmapTint = m_pointStyle.m_colorBitmapImageTintRD.CalculateGradient(colorToApply, 50).ToArgb();

                    // m_bUserInteraction is passed negated.
                    m_chart.m_rd.MakeShapeListDrawData(ref m_pxBufferPoints, aPointFCoords, std,
                      !m_bUserInteraction, false, null, ElvaRo.WPF.BindableCharting.PointColoringTarget.Off);
                }
                else
                {
                    // Without highlighting the style converts directly, so the shapes keep their
                    // configured sizes and colors.
                    m_chart.m_rd.MakeShapeListDrawData(ref m_pxBufferPoints, aPointFCoords,
                      ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(this.m_pointStyle),
                      !m_bUserInteraction, false, null, ElvaRo.WPF.BindableCharting.PointColoringTarget.Off);
                }
            }


            // This is only reached after a full rebuild; the early return above never sets it.
            this.m_bCachedDrawingDataValid = true;
        }

        /// <summary>
        /// Gets or sets series points.
        /// </summary>
        [Description("Gets or sets series points. This is a dependency property.")]
        public SmithSeriesPoint[] Points
        {
            get
            {
                return (SmithSeriesPoint[])GetValue(PointsProperty);
            }
            set
            {
                SetValue(PointsProperty, value);
            }
        }

        public static readonly DependencyProperty PointsProperty =
            DependencyProperty.Register("Points", typeof(SmithSeriesPoint[]), typeof(SeriesBaseSmith), new PropertyMetadata(null, ObjPointsChanged));
        /// <summary>
        /// The change check compares references only: an array with the same content but a new
        /// instance still updates the count and invalidates the chart. A null array gives a count
        /// of 0.
        /// </summary>
        internal static void ObjPointsChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            SeriesBaseSmith dataSeriesSmith = source as SeriesBaseSmith;
            lock (dataSeriesSmith.m_lockDataPoints)
            {
                SmithSeriesPoint[] value = e.NewValue as SmithSeriesPoint[];
                if (dataSeriesSmith.m_aPoints == value) //Means no Changes were made!
                    return;
                dataSeriesSmith.m_aPoints = value;
                dataSeriesSmith.m_iPointCount = dataSeriesSmith.m_aPoints != null ? dataSeriesSmith.m_aPoints.Length : 0;
                // SetCurrentValue updates PointCount without replacing a binding that may be set
                // on it.
                dataSeriesSmith.SetCurrentValue(PointCountProperty, dataSeriesSmith.m_iPointCount);
            }
            // Invalidation happens outside the lock, after the new array and count are in place.
            dataSeriesSmith.InvalidateChart(32u, null);
        }
        public static readonly DependencyProperty PointCountProperty =
            DependencyProperty.Register("PointCount", typeof(int), typeof(SeriesBaseSmith), new PropertyMetadata(0, Series3D.PointLineSeries3D.OnPointCountPropertyChanged));


        /// <summary>
        /// Starts empty so that the count and the loops begin at 0.
        /// </summary>
        internal SmithSeriesPoint[] m_aPoints = new SmithSeriesPoint[] { };
        // The series' Smith axis (set by the constructor and SetSubNodeOwners).
        [NonSerialized]
        internal AxisSmith m_axisSmith;
        /// <summary>
        /// Screen coordinates from the last updateValue, indexed like m_aPoints at that time; the
        /// cursor hit-tests against these.
        /// </summary>
        internal PointFloat[] m_PreCalculatedPF = new PointFloat[] {};
       
        // SeriesBaseRound's abstract member.
        /// <summary>
        /// Finds minimum and maximum values from axis X range.
        /// </summary>
        public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax)
        {
            yMin = double.NaN;
            yMax = double.NaN;
            return false;
        }

        /// <summary>
        /// Given coordinates on screen as an argument method searches for Nearest Data Point 
        /// and returns its real and imaginary components as return values
        /// </summary>
        /// <param name="xCoordinate">x - coordinate on screen</param>
        /// <param name="yCoordinate">y coordinate on screen</param>
        /// <param name="nearestRealComponent">nearest point real component</param>
        /// <param name="nearestImaginaryComponent">nearest point img component</param>
        /// <returns>True if real component is a number. Otherwise False.</returns>
        public bool SolverNearestDataPointByCoord(double xCoordinate, double yCoordinate, out double nearestRealComponent, out double nearestImaginaryComponent)
        {
            AxisSmith axisSmith = m_axisSmith;
            ViewRoundBase vi = null;
            if (axisSmith != null)
            {
                vi = axisSmith.m_ViewBase;
            }
            if (vi != null)
            {
                double Result = 0;
                vi.muehq(new ElvaRo.RenderingDefinitions.PointFloat((float)xCoordinate, (float)yCoordinate), this, out Result, out nearestRealComponent, out nearestImaginaryComponent);
                return !double.IsNaN(Result);
            }
            nearestRealComponent = double.NaN;
            nearestImaginaryComponent = double.NaN;
            return false;

        }

        /// <summary>
        /// Gives NaN when tracking is off or the series is hidden. Point checks run first, then
        /// line checks, and these may replace the candidate. A snapped point returns at once with
        /// NaN as Z. Otherwise the final candidate is converted back through CoordToValue, with its
        /// index in Z.
        /// </summary>
        PointDouble3D IDataCursor<PointDouble3D>.findNearestSourcePoint(PointFloat mouseCoord, DataCursor.DataCursor dataCursor, out PointFloat nearestCoord, out float distance)
        {
            nearestCoord = new PointFloat(float.NaN, float.NaN);
            distance = 0;
            double index = -1;
            if (!m_bEnableCursorTracking || !m_bVisible)
                return new PointDouble3D(double.NaN, double.NaN, double.NaN);
            PointDouble3D result = new PointDouble3D(double.NaN, double.NaN, double.NaN);
            var points = m_aPoints;
            result = new PointDouble3D(double.NaN, double.NaN, double.NaN);
            bool bNearestSolved = false;
            float distanceMin = float.MaxValue;
            if (m_bPointsVisible)
            {
                if (m_chart.m_viewSmith.m_dataCursor.m_bSnapToNearestDataPoint == true)
                {
                    double realComp = 0;
                    double imgComp = 0;
                    bool solvedNearestDataPoint = SolverNearestDataPointByCoord(mouseCoord.X, mouseCoord.Y, out realComp, out imgComp);
                    if (solvedNearestDataPoint)
                    {
                        PointFloat pointF = m_axisSmith.ValueToCoord(new PointSmith(realComp, imgComp,null), false);
                        nearestCoord = new PointFloat(pointF.X, pointF.Y);
                        result = new PointDouble3D(realComp, imgComp, double.NaN);
                        return result;
                    }
                }
                else
                {
                    int highlightDelta = 0;
                    if (m_mouseHighlight != Highlight.None)
                        highlightDelta = 2;
                    for (int i = 0; i < Math.Min(m_iPointCount, m_PreCalculatedPF.Length); i++)
                    {
                        PointFloat pt = m_PreCalculatedPF[i];
                        // The hit box half-size is width/2 + border/2 + delta. For width 8, border
                        // 2 and highlighting this is 4+1+2 = 7, so a point at X 100 hits mouse X
                        // between 93 and 107. The loop does not stop, so the last matching point
                        // wins.
                        if (((int)pt.X - (m_pointStyle.m_dWidth / 2d + m_pointStyle.m_dBorderWidth / 2d + highlightDelta)) < (mouseCoord.X) &&
                            ((int)pt.X + (m_pointStyle.m_dWidth / 2d + m_pointStyle.m_dBorderWidth / 2d + highlightDelta)) > (mouseCoord.X) &&
                            ((int)pt.Y - (m_pointStyle.m_dHeight / 2d + m_pointStyle.m_dBorderWidth / 2d + highlightDelta)) < (mouseCoord.Y) &&
                        ((int)pt.Y + (m_pointStyle.Height / 2d + m_pointStyle.m_dBorderWidth / 2d) + highlightDelta) > (mouseCoord.Y))
                        {
                            nearestCoord = new PointFloat(pt.X, pt.Y);
                            result = new PointDouble3D(points[i].m_Img, points[i].m_Real, double.NaN);
                            // Recording this distance makes the later line checks compare against
                            // the hit.
                            distanceMin = MathRoutines.RelativeDistanceOfPoints(mouseCoord, nearestCoord);
                            index = i;
                            bNearestSolved = true;
                        }
                    }
                }
            }
            if (m_bLineVisible)
            {
                if (m_chart.m_viewSmith.m_dataCursor.m_bSnapToNearestDataPoint == true)
                {
                    // This runs when points are hidden or the snap solve failed, and looks only at
                    // vertices. With fewer than two cached points the loop body never runs.
                    for (int i = 0; i < Math.Min(m_iPointCount, m_PreCalculatedPF.Length) - 1; i++)
                    {
                        PointFloat pt0 = m_PreCalculatedPF[i];
                        PointFloat pt1 = m_PreCalculatedPF[i + 1];
                        float distanceP0 = MathRoutines.RelativeDistanceOfPoints(pt0, mouseCoord);
                        float distanceP1 = MathRoutines.RelativeDistanceOfPoints(pt1, mouseCoord);
                        if (distanceP0 <= distanceMin)
                        {
                            distanceMin = distanceP0;
                            nearestCoord = pt0;
                            index = i;
                        }
                        if (distanceP1 < distanceMin)
                        {
                            distanceMin = distanceP1;
                            nearestCoord = pt1;
                            index = i + 1;
                        }
                    }
                }
                else
                {
                    // Segments are searched only when no marker was hit.
                    if (!bNearestSolved)
                        for (int i = 0; i < Math.Min(m_iPointCount, m_PreCalculatedPF.Length) - 1; i++)
                        {
                            PointFloat pt0 = m_PreCalculatedPF[i];
                            PointFloat pt1 = m_PreCalculatedPF[i + 1];
                            float lineParam;
                            RenderingDefinitions.PointFloat onLine;
                            // When the projection gives a non-NaN distance below the current
                            // minimum, the foot point becomes the candidate and the endpoint
                            // checks for this segment are skipped; index keeps its previous value.
                            var filteredDist = MathRoutines.RDPointDistanceFromLineSquared(ElvaRo.Common.InternalExtensions.InternalExtensions.RDConv(pt0), ElvaRo.Common.InternalExtensions.InternalExtensions.RDConv(pt1), ElvaRo.Common.InternalExtensions.InternalExtensions.RDConv(mouseCoord), out onLine, out lineParam);
                            if (!float.IsNaN(filteredDist))
                            {
                                if (filteredDist < distanceMin)
                                {
                                    distanceMin = filteredDist;
                                    nearestCoord = new PointFloat(onLine.X, onLine.Y);
                                    continue;
                                }
                            }
                            // If the projection did not win, the two endpoints compete using point
                            // distances.
                            var d0 = MathRoutines.RelativeDistanceOfPoints(pt0, mouseCoord);
                            var d1 = MathRoutines.RelativeDistanceOfPoints(pt1, mouseCoord);
                            if (d0 <= distanceMin)
                            {
                                distanceMin = d0;
                                nearestCoord = pt0;
                                index = i;
                            }
                            if (d1 < distanceMin)
                            {
                                distanceMin = d1;
                                nearestCoord = pt1;
                                index = i + 1;
                            }
                        }
                }
            }
            // After any marker, vertex or segment candidate, distanceMin is below MaxValue. That
            // candidate replaces any result set earlier; for example, nearest vertex 3 gives Z =
            // 3.
            if (distanceMin < float.MaxValue)
            {
                PointSmith pointSmith = m_axisSmith.CoordToValue(nearestCoord, false);
                result = new PointDouble3D(pointSmith.RealValue, pointSmith.ImgValue, index);
            }
            return result;
        }
    }
}
