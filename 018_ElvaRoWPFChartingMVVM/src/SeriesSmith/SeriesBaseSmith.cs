using System;
using System.Windows;
using ElvaRo.RenderingDefinitions;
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
        protected SeriesBaseSmith()
            : base()
        {
        }
        protected SeriesBaseSmith(ns.ViewSmith owner, AxisSmith axisSmith)
            : base(owner)
        {
            m_axisSmith = axisSmith;
        }
        internal override bool SetSubNodeOwners(IChartNodeInt owner)
        {
            IChartNodeInt old = m_owner;
            // The old owner is saved before base.Events runs because that call may replace
            // m_ownerObject, and the comparison below detects that change.
            bool bEvents = base.SetSubNodeOwners(owner);
            // The view and axis are taken again when the owner changes or when no axis is known
            // yet, as happens after the parameterless constructor.
            if (old != m_owner || m_axisSmith == null)
            {
                if (m_chart == null)
                {
                    return false;
                }
                if (owner != null)
                {
                    ns.ViewSmith view = m_owner as ns.ViewSmith;
                    // Only a ViewSmith can supply the Smith axis, so any other owner type is
                    // rejected and not left with a null axis.
                    if (view == null)
                    {
                        throw new ArgumentException("Initialization Err");
                    }
                    m_View = view;
                    m_axisSmith = view.Axis;
                }
                // Reports events as needed whenever the owner or axis was rebound, even if the
                // base call returned false.
                bEvents = true;
            }
            return bEvents;
        }

        internal override void updateValue(double value2DUNDAngle = 0)
        {
            #region Requirement verification
            // Without an axis or styles nothing can be projected or drawn, so the earlier render
            // data is kept as it is.
            if (m_axisSmith == null || m_lineStyle == null || m_pointStyle == null || m_title == null)
                return;
            #endregion
            float highlightSubtractor = 0;
            // A highlighted series draws its line two units wider.
            if (IsHighlighted())
                highlightSubtractor = 2;
            // Previous render objects are freed first, so each pass replaces them instead of
            // adding to them.
            Util.Free(ref m_PrivvaPolarFill);
            Util.Free(ref m_PrivaLine);
            Util.Free(ref m_PrivaPolar);
            int count = m_iPointCount;
            PointFloat[] points = null;

            points = new PointFloat[count];
            int i;
            float xAverage = 0;
            float yAverage = 0;
            // The cache is reallocated only when the point count changes; cursor tracking reads it
            // by index up to m_iPointCount.
            if (m_PreCalculatedPF == null || m_PreCalculatedPF.Length != m_iPointCount)
                m_PreCalculatedPF = new PointFloat[m_iPointCount];
            for (i = 0; i < count; i++)
            {
                SmithSeriesPoint point = m_aPoints[i];
                // Each complex value is projected to screen coordinates once, and the result is
                // cached in m_PreCalculatedPF for hit testing.
                m_axisSmith.ValueToCoord(point.RealValue, point.ImgValue, out points[i].X, out points[i].Y, false);
                m_PreCalculatedPF[i].X = points[i].X;
                m_PreCalculatedPF[i].Y = points[i].Y;

            }

            if (m_title.m_bVisible)
                m_PrivPolarTitlePoint = new PointFloat(xAverage / m_iPointCount, yAverage / m_iPointCount);
            if (m_bLineVisible)
                m_PrivaLine = m_chart.m_rd.DrawLineData(points, false, (float)m_lineStyle.m_dWidth + highlightSubtractor, m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale, m_lineStyle.m_enumAntiAliasing, m_lineStyle.PrivnColor.PrivToArgb(), m_lineStyle.PrivnBackColor, true, false);
            if (m_bPointsVisible)
            {
                if (m_pointStyle.m_enumShape == Shape.Bitmap)
                {
                    // A bitmap is added to the cache when no handle is set yet (negative) and also
                    // when the existing key is reported valid.
                    if (m_pointStyle.PrivnBitmapServerHandle < 0 || m_chart.m_rd.IsBitmapKeyValid(m_pointStyle.PrivnBitmapServerHandle))
                    {
                        m_pointStyle.PrivnBitmapServerHandle = m_chart.m_rd.AddBitmapToCache(m_pointStyle.PrivBitmap, m_pointStyle.m_iBitmapAlphaLevel);
                    }
                }
                if (IsHighlighted())
                {
                    ColorRD colorTemp;
                    if (m_mouseHighlight == Highlight.Blink)
                    {
                        // Each redraw of a blinking series advances the chart's blink counter and
                        // takes the current blink colour.
                        m_chart.PrivnBlinkCounter++;
                        colorTemp = m_chart.PrivnBlinkColor;
                    }
                    else
                        colorTemp = DefaultColors.Yellow.PrivToARGBColor();

                    // The highlight marker is two units larger in each direction and blends its
                    // fill colours 50% toward the highlight colour; the border colour is left
                    // unmixed.
                    PenStyleRD pointHighlight = new PenStyleRD(m_pointStyle.m_enumShape, (float)(m_pointStyle.m_dWidth + 2), (float)(m_pointStyle.m_dHeight + 2),
                        m_pointStyle.m_color.PrivnMixColorsByPerc(colorTemp, 50).PrivToArgb(),
                        m_pointStyle.m_colorFillSecondary.PrivnMixColorsByPerc(colorTemp, 50).PrivToArgb(),
                        m_pointStyle.m_colorLineSeparator.PrivnMixColorsByPerc(colorTemp, 50).PrivToArgb(), m_pointStyle.m_colorBorder.PrivToArgb(),
                        (float)m_pointStyle.m_dBorderWidth, (float)m_pointStyle.m_dAngle, (float)m_pointStyle.m_dBodyThickness);
                    pointHighlight.m_enumGradientFill = (PenStyleGradientModeRD)m_pointStyle.m_enumGradientFill;
                    pointHighlight.m_enumLinearGradientDirection = (EdgeRD)m_pointStyle.m_enumLinearGradientDirection;
                    pointHighlight.m_keyBitmapHandle = m_pointStyle.PrivnBitmapServerHandle;
                    pointHighlight.m_colorFillGradientTarget = m_pointStyle.m_colorGradientTarget.PrivnMixColorsByPerc(colorTemp, 50).PrivToArgb();
                    m_chart.m_rd.DrawPointData(ref m_PrivaPolar, points, pointHighlight, !m_bUserInteraction, false, null, PointColoringTarget.Off);
                }
                else
                {
                    m_chart.m_rd.DrawPointData(ref m_PrivaPolar, points, m_pointStyle.PrivToRD(), !m_bUserInteraction, false, null, PointColoringTarget.Off);
                }

            }
            // Clearing this flag marks the bounds as up to date with the points just projected.
            m_PrivetUpdatePolarBounds = false;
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
        internal static void ObjPointsChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            SeriesBaseSmith dataSeriesSmith = source as SeriesBaseSmith;
            // The array and its count are swapped under the point lock, so a reader holding that
            // lock never sees a new array with an old count.
            lock (dataSeriesSmith.m_lockDataPoints)
            {
                SmithSeriesPoint[] value = e.NewValue as SmithSeriesPoint[];
                // Setting the same array reference again changes nothing and does not raise the
                // change notification.
                if (dataSeriesSmith.m_aPoints == value) //Means no Changes were made!
                    return;
                dataSeriesSmith.m_aPoints = value;
                // A null array is stored as zero points.
                dataSeriesSmith.m_iPointCount = dataSeriesSmith.m_aPoints != null ? dataSeriesSmith.m_aPoints.Length : 0;
                dataSeriesSmith.SetCurrentValue(PointCountProperty, dataSeriesSmith.m_iPointCount);
            }
            dataSeriesSmith.PrivnProp(32u, null);
        }
        public static readonly DependencyProperty PointCountProperty =
            DependencyProperty.Register("PointCount", typeof(int), typeof(SeriesBaseSmith), new PropertyMetadata(0, ObjPCountChanged));


        internal SmithSeriesPoint[] m_aPoints = new SmithSeriesPoint[] { };
        internal PointFloat[] m_PreCalculatedPF = new PointFloat[] {};
       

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
                vi.PrivGetNearestDataPoint(new PointFloat((float)xCoordinate, (float)yCoordinate), this, out Result, out nearestRealComponent, out nearestImaginaryComponent);
                // A NaN distance from the view means no point was found.
                return !double.IsNaN(Result);
            }
            nearestRealComponent = double.NaN;
            nearestImaginaryComponent = double.NaN;
            return false;

        }

        PointDouble3D IDataCursor<PointDouble3D>.findNearestSourcePoint(PointFloat mouseCoord, DataCursor.DataCursor dataCursor, out PointFloat nearestCoord, out float distance)
        {
            nearestCoord = new PointFloat(float.NaN, float.NaN);
            distance = 0;
            double index = -1;
            // A hidden series, or one with tracking turned off, returns all-NaN so the cursor
            // ignores it.
            if (!m_bEnableCursorTracking || !m_bVisible)
                return new PointDouble3D(double.NaN, double.NaN, double.NaN);
            PointDouble3D result = new PointDouble3D(double.NaN, double.NaN, double.NaN);
            var points = m_aPoints;
            result = new PointDouble3D(double.NaN, double.NaN, double.NaN);
            bool bNearestSolved = false;
            float distanceMin = float.MaxValue;
            if (m_bPointsVisible)
            {
                // In snap mode the lookup is passed to the view-level search and its answer is
                // returned directly, with no distance reported.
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
                    for (int i = 0; i < m_iPointCount; i++)
                    {
                        PointFloat pt = m_PreCalculatedPF[i];
                        // The hit box spans half the marker size plus half the border, widened by
                        // 2 when highlighting is on. Example: width 8, border 2 and highlight on
                        // give a half-width of 4 + 1 + 2 = 7.
                        if (((int)pt.X - (m_pointStyle.m_dWidth / 2d + m_pointStyle.m_dBorderWidth / 2d + highlightDelta)) < (mouseCoord.X) &&
                            ((int)pt.X + (m_pointStyle.m_dWidth / 2d + m_pointStyle.m_dBorderWidth / 2d + highlightDelta)) > (mouseCoord.X) &&
                            ((int)pt.Y - (m_pointStyle.m_dHeight / 2d + m_pointStyle.m_dBorderWidth / 2d + highlightDelta)) < (mouseCoord.Y) &&
                        ((int)pt.Y + (m_pointStyle.Height / 2d + m_pointStyle.m_dBorderWidth / 2d) + highlightDelta) > (mouseCoord.Y))
                        {
                            nearestCoord = new PointFloat(mouseCoord.X, mouseCoord.Y);
                            // The components are stored here in imaginary, real order.
                            result = new PointDouble3D(points[i].m_Img, points[i].m_Real, double.NaN);
                            // The distance is always zero, because nearestCoord was just set to
                            // the mouse position.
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
                    // Only segment endpoints are compared. Ties go to the earlier point through
                    // <=, and the later point must be strictly closer to take over.
                    for (int i = 0; i < m_iPointCount - 1; i++)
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
                    // The line is searched only when no marker was hit. A hit on the line itself
                    // keeps the previous index.
                    if (!bNearestSolved)
                        for (int i = 0; i < m_iPointCount - 1; i++)
                        {
                            PointFloat pt0 = m_PreCalculatedPF[i];
                            PointFloat pt1 = m_PreCalculatedPF[i + 1];
                            float lineParam;
                            PointFloat onLine;
                            var filteredDist = MathRoutines.PrivnGetDistanceToLine(pt0, pt1, mouseCoord, out onLine, out lineParam);
                            // A NaN distance means the perpendicular foot falls outside the
                            // segment, so the endpoints are tested instead.
                            if (!float.IsNaN(filteredDist))
                            {
                                if (filteredDist < distanceMin)
                                {
                                    distanceMin = filteredDist;
                                    nearestCoord = new PointFloat(onLine.X, onLine.Y);
                                    continue;
                                }
                            }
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
            // Any hit rebuilds the result by converting the chosen screen position back through
            // the axis, with the point index stored as the third component.
            if (distanceMin < float.MaxValue)
            {
                PointSmith pointSmith = m_axisSmith.CoordToValue(nearestCoord.ToPointFloat(), false);
                result = new PointDouble3D(pointSmith.RealValue, pointSmith.ImgValue, index);
            }
            return result;
        }
    }
}
