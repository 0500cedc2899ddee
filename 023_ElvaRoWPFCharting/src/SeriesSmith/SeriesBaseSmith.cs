/*
 * Keeps the complex (real, imaginary) points of a Smith chart series in a growable array and turns
 * them into line and point render data through the attached Smith axis. The public Points setter,
 * AddPoints and Clear change the array and the count under m_lockDataPoints, while DrawSeries and
 * Snap read them without that lock. m_axisSmith is set by the constructor or by
 * UpdateReferencesAndReturnTrueIfRedrawNecessary, and DrawSeries does nothing until it is set.
 * DrawSeries also fills m_PreCalculatedPF with screen positions, and Snap later reads those
 * positions to place the data cursor. Snap can therefore only be as current as the last draw.
 */
using System;
using System.Windows;
using System.ComponentModel;
using ElvaRo;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Views.ViewRound;
using ElvaRo.WPF.Charting.Views.ViewSmith;
using ElvaRo.WPF.Charting.SeriesRound;
using ElvaRo.WPF.Charting.DataCursor;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.SeriesSmith
{
    /// <summary>
    /// PolarSeries base class.
    /// </summary>
    [Serializable]
    [Description("PolarSeries base class.")]
    public abstract class SeriesBaseSmith : SeriesBaseRound, IDisposable, IDataCursor<PointDouble3D>
    {

        #region public members
        /// <summary>
        /// Series points.
        /// </summary>
        [Description("Series points.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SmithSeriesPoint[] Points
        {
            // Returns the backing array itself; after AddPoints has grown it, the array is longer
            // than PointCount, and only the first PointCount entries hold data.
            get
            {
                return m_aPoints;
            }
            set
            {
              
                // This is the same lock AddPoints and Clear take, so the array and the count are
                // swapped together.
                lock (m_lockDataPoints)
                {
                    m_aPoints = value;
                    // A new array counts as full, so its capacity equals its count and the next
                    // AddPoints call has to grow it.
                    m_iPointCount = m_aPoints.Length;
                }
                Invalidate(this, this, (uint)InvalidateType.IT_DATA);
            }
        }
        /// <summary>
        /// Adds the point.
        /// Points are stored in preallocated array. Array size might change when there's added more points than array's capacity.
        /// </summary>
        /// <param name="points">Points to be added.</param>
        /// <param name="invalidateChart">true - invalidate chart, false - no chart invalidation</param>
        /// <returns>Current point count</returns>
        public int AddPoints(SmithSeriesPoint[] points, bool invalidateChart)
        {
            // The lock keeps the capacity check, the copy and the count update together against
            // another AddPoints, Clear or Points call.
            lock (m_lockDataPoints)
            {
                // Render data is marked stale before anything changes, so even a failed allocation
                // below forces a rebuild.
                m_bNeedsRDUpdate = true;
                // Growth happens only when the used count plus the new points exceeds the
                // capacity. Example: 8 used, 4 added, capacity 10 gives 12 > 10, so the array
                // grows.
                if (m_iPointCount + points.Length > m_aPoints.Length)
                {
                    // Integer arithmetic gives 1.5 times the needed size, rounded down. Example:
                    // 12 needed gives 6*12/4 = 18, and 3 needed gives 18/4 = 4, which is still at
                    // least the number needed.
                    int iNewSize = (6 * (m_iPointCount + points.Length) / 4); // +50%
                    SmithSeriesPoint[] newArrayPoint = null;
                    try
                    {
                        newArrayPoint = new SmithSeriesPoint[iNewSize];
                    }
                    catch (OutOfMemoryException)
                    {
                        // On the first OutOfMemoryException a full collection is forced and the
                        // allocation is tried once more.
                        System.GC.Collect();
                        try
                        {
                            newArrayPoint = new SmithSeriesPoint[iNewSize];
                        }
                        catch (OutOfMemoryException ee)
                        {
                            // If the second allocation also fails, the error is reported only when
                            // the chart allows runtime error reporting. The method then returns
                            // the old count, and none of the new points are stored.
                            if (m_chart.IsRuntimeErrorReportingEnabled(false))
                                m_chart.ReportRuntimeError(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Out of memory (AddPoints)", ee.StackTrace, false, ee);
                            return m_iPointCount;

                        }
                    }
                    // Only the used prefix is copied; the slots past m_iPointCount in the old
                    // array are dropped.
                    System.Array.Copy(m_aPoints, newArrayPoint, m_iPointCount);
                    m_aPoints = newArrayPoint;
                }
                // The new points are appended right after the last used slot, and the count grows
                // by their length.
                System.Array.Copy(points, 0, m_aPoints, m_iPointCount, points.Length);
                m_iPointCount += points.Length;
            }
            
            if (invalidateChart)
            {
                // No type bits are passed here, because the stale render data has already been
                // flagged through m_bNeedsRDUpdate above.
                Invalidate(this, this, 0);
            }
            // The count is read after the lock is released, so a concurrent call may already have
            // changed it.
            return m_iPointCount;
        }
        /// <summary>
        /// Point array clearance.
        /// </summary>
        public virtual void Clear()
        {
            
            lock (m_lockDataPoints)
            {
                // The new array has zero capacity, so the first later AddPoints call allocates a
                // fresh array sized 1.5 times its input.
                m_aPoints = new SmithSeriesPoint[0];
                m_iPointCount = 0;
            }
            Invalidate(this, this, (uint)InvalidateType.IT_DATA);
        }
        #endregion


        #region protected and internal members
        /// <summary>
        /// Smith axis the series is attached to.
        /// </summary>
        [NonSerialized]
        internal AxisSmith m_axisSmith;
        /// <summary>
        /// Data points.
        /// </summary>
        internal SmithSeriesPoint[] m_aPoints = new SmithSeriesPoint[0];
        /// <summary>
        /// Pre calculatedPoints
        /// </summary>
        internal PointFloat[] m_PreCalculatedPF = new PointFloat[0];
        /// <summary>
        /// Constructor.
        /// </summary>
        protected SeriesBaseSmith()
        {
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner View.</param>
        /// <param name="axisSmith">Smith axis.</param>
        protected SeriesBaseSmith(ViewSmith owner, AxisSmith axisSmith) : base(owner)
        {
            // The owner view is kept by the base constructor in m_View; only the axis is stored
            // here.
            m_axisSmith = axisSmith;
        }

        /// <summary>
        /// After the base update, the axis is rebound from the new view when the owning node has
        /// changed or no axis is set yet. If m_chart is null the method returns false, whatever the
        /// base returned. A null newMaster keeps the current axis but still reports a redraw.
        /// </summary>
        internal override bool UpdateReferencesAndReturnTrueIfRedrawNecessary(IChartNodeInt newMaster)
        {
            IChartNodeInt oldChart = m_chartNode;
            bool result = base.UpdateReferencesAndReturnTrueIfRedrawNecessary(newMaster);
            if (oldChart != m_chartNode || m_axisSmith == null)
            {
                if (m_chart == null)
                {
                    return false;
                }
                if (newMaster != null)
                {
                    ViewSmith view = m_chartNode as ViewSmith;

                    if (view == null)
                    {
                        // Any node that is not a ViewSmith is rejected, because the axis has to
                        // come from ViewSmith.Axis.
                        throw new System.ArgumentException("Smith series must belong to a Smith Chart View.");
                    }
                    m_View = view;
                    m_axisSmith = view.Axis;
                }
                // A rebind always forces a redraw, even if the base reported none.
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Draws Series
        /// </summary>
        /// <param name="fRDRangeZ">Never used. Part of a DrawSeries interface.</param>
        internal override void DrawSeries(double fRDRangeZ)
        {
            // If the axis or any style object is missing, the method returns early. The old render
            // arrays are kept, and m_bNeedsRDUpdate stays set.
            if(m_axisSmith == null || m_lineStyle == null || m_pointStyle == null || m_title == null)
                return;

            // While the series is highlighted, 2 is added to the line width below.
            float fHiLightStroke = 0.0f;
            if (IsHighlighted())
                fHiLightStroke = 2.0f;

            // The previous render arrays are released so that every draw rebuilds them from the
            // current points.
            RD_1E_POINT_ARRAY.SafeDispose(ref m_RD_fill_data_local);
            RD_1E_POINT_ARRAY.SafeDispose(ref m_RD_stroke_data_local_line);
            RD_1E_POINT_ARRAY.SafeDispose(ref m_RD_points_data_local);

            // The count is read once without the lock; the loop below uses only this count, so
            // points appended meanwhile wait for the next draw.
            int iLen = m_iPointCount;
            PointFloat[] temp_data = null;

            temp_data = new PointFloat[iLen];
                      


            int ptri = 0;
            float rdx = 0;
            float rdy = 0;
            // The cache of screen positions is resized to exactly the point count; Snap reads it
            // between draws.
            if (this.m_PreCalculatedPF == null ||this.m_PreCalculatedPF.Length != this.m_iPointCount)
            {
                this.m_PreCalculatedPF = new PointFloat[this.m_iPointCount];
            }

            while (ptri < iLen)
            {
                SmithSeriesPoint p = m_aPoints[ptri];
                // The axis writes each screen position straight into temp_data through the out
                // parameters. The same position is then copied into the cache for Snap.
                m_axisSmith.ValueToCoord(p.RealValue, p.ImgValue, out temp_data[ptri].X, out temp_data[ptri].Y, false);
                m_PreCalculatedPF[ptri].X = temp_data[ptri].X;
                m_PreCalculatedPF[ptri].Y = temp_data[ptri].Y;
                // Running sums of the screen positions, used for the title position below.
                rdx += temp_data[ptri].X;
                rdy += temp_data[ptri].Y;
                ptri++;
            }

            if (m_title.m_bVisible)
            {
                // The title goes to the mean of the point positions; with no points 0/0 gives NaN.
                m_rdLegendPoint = new PointFloat(rdx / m_iPointCount, rdy / m_iPointCount);
            }

            //lines
            if (m_bLineVisible)
            {
                // One curve through all points in their array order. Its width is the style width
                // plus the highlight extra, for example 2 + 2 = 4 while highlighted.
                m_RD_stroke_data_local_line = m_chart.m_rd.CreateCurveArray(temp_data, false, (float)m_lineStyle.m_dWidth + fHiLightStroke,
                    (RD_1E_LineStyle)m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale, (RD_1E_LineAntialias)m_lineStyle.m_enumAntiAliasing,
                    m_lineStyle.m_color.ToRDColor(), m_lineStyle.m_iAlphaLevel, true, false);
            }

            //points
            if (m_bPointsVisible)
            {
              
                // The bitmap resource is loaded only when there is no ID yet (a negative ID) or
                // when the renderer has disposed it. The loaded ID is stored back on the style.
                if (m_pointStyle.m_enumShape == Shape.Bitmap)
                {
                    if (m_pointStyle.m_iBitmapID < 0 ||
                        m_chart.m_rd.IsResourceDisposed(m_pointStyle.m_iBitmapID))
                        m_pointStyle.m_iBitmapID = m_chart.m_rd.LoadBitmapResourceFromBitmap(m_pointStyle.m_Bitmap, m_pointStyle.m_iBitmapAlphaLevel);
                }

                if (IsHighlighted())
                {
                    ColorRD oHL;
                    if (m_mouseHighlight == Highlight.Blink)
                    {
                        // Blink mode advances the chart-wide blinking phase counter on every
                        // highlighted draw and uses the chart's blink colour.
                        m_chart.m_iBlinkingPhaseCounter++;
                        oHL = m_chart.m_blinkColor;
                    }
                    else oHL = DefaultColors.selectedPoint.ToColorRD();

                    // Highlighted symbols are 2 units wider and taller than the style. Their fill
                    // and border-gradient colours are blended with the highlight colour using the
                    // value 50.
                    main_data_line_point_data oHLP = new main_data_line_point_data(
                        (RD_1E_POINT_SHAPES)m_pointStyle.m_enumShape,
                        (float)(m_pointStyle.m_dWidth + 2),
                        (float)(m_pointStyle.m_dHeight + 2),
                        m_pointStyle.m_color1.ToRDColor(oHL, 50).ToRDColor(),
                        m_pointStyle.m_color2.ToRDColor(oHL, 50).ToRDColor(),
                        m_pointStyle.m_color3.ToRDColor(oHL, 50).ToRDColor(),
                        m_pointStyle.m_border_Color.ToRDColor(), (float)m_pointStyle.m_dBorderWidth, (float)m_pointStyle.m_dAngle,
                        (float)m_pointStyle.m_dBodyThickness);
                    oHLP.GradientFillType = (RD_1E_GradientFillTypes)m_pointStyle.m_enumGradientFill;
                    oHLP.LinearGradientDirection = (RD_1E_LINEAR_GRADIENT_DIRECTIONS)m_pointStyle.m_enumLinearGradientDirection;
                    oHLP.Texture_ResourceID = m_pointStyle.m_iBitmapID;
                    oHLP.BorderGradientColor = m_pointStyle.m_borderColor2.ToRDColor(oHL, 50).ToRDColor();



                    // The renderer gets the negated UserInteractionEnabled flag, so symbols are
                    // built differently when interaction is turned off.
                    m_chart.m_rd.AddPointSymbols(ref m_RD_points_data_local, temp_data, oHLP, !this.UserInteractionEnabled, false, null, 
                                PointColoringTarget.Off);
                }
                else
                {
                    m_chart.m_rd.AddPointSymbols(ref m_RD_points_data_local, temp_data, m_pointStyle.ToPointDrawData(), !this.UserInteractionEnabled,
                                                            false, null, PointColoringTarget.Off);
                }
            }
            // The flag is cleared only after a complete draw.
            m_bNeedsRDUpdate = false;
        }
        /// <summary>
        /// Finds minimum and maximum values from axis X range.
        /// </summary>
        /// <param name="yMin">Mimimum value.</param>
        /// <param name="yMax">Maximum value.</param>
        /// <param name="xRangeMin">Minimum of x value range.</param>
        /// <param name="xRangeMax">Maximum of x value range.</param>
        /// <returns>True if x range easured out from stored points.</returns>
        public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax)
        {
            // This series never measures a range, so it always reports NaN bounds and false.
            yMin = double.NaN;
            yMax = double.NaN;
            return false;
        }


        /// <summary>
        /// Calculates nearest data point coordinates as given complex components (real and imaginary).
        /// </summary>
        /// <param name="xCoordinate">X axis coordinate.</param>
        /// <param name="yCoordinate">Y axis coordinate.</param>
        /// <param name="nearestRealComponent">Nearest values real component.</param>
        /// <param name="nearestImaginaryComponent">Nearest values imaginary component.</param>
        /// <returns>True if could calculate else false.</returns>
        public bool SolverNearestDataPointByCoord(double xCoordinate, double yCoordinate, out double nearestRealComponent, out double nearestImaginaryComponent)
        {
            // The search is handed to the view that owns the axis. With no axis or no view, both
            // outputs are NaN and the result is false.
            AxisSmith axis = this.m_axisSmith;
            ViewRoundBase view = null;
            if (axis != null)
            {
                view = axis.m_ViewBase;
            }
            if (view != null)
            {
                double distance = 0;
                double real;
                double img;
                view.SolverNearestDataPointByCoord(new PointFloat((float)xCoordinate, (float)yCoordinate), this, out distance, out real, out img);
                nearestRealComponent = real;
                nearestImaginaryComponent = img;
                // Success depends only on the solver returning a distance that is not NaN.
                return !double.IsNaN(distance);
            }
            nearestRealComponent = double.NaN;
            nearestImaginaryComponent = double.NaN;
            return false;

        }

        /// <summary>
        /// Return a point that has been (if exists) located close to pointer position.
        /// </summary>
        /// <param name="screenCoord">Mouse coordinate position in the screen coordinate system.</param>
        /// <param name="dataCursor">Data cursor.</param>
        /// <param name="result">Snapped point coordinate.</param>
        /// <param name="snappingIndex">Data point index - left & right.</param>
        /// <returns>Snapped data point.</returns>
        PointDouble3D IDataCursor<PointDouble3D>.Snap(PointFloat screenCoord, DataCursor.DataCursor dataCursor, out PointFloat result, out float snappingIndex)
        {
            result = new PointFloat(float.NaN, float.NaN);
            snappingIndex = 0;
            double foundIndex = -1;

            // A hidden series, or one with cursor tracking off, returns an all-NaN point, and
            // result stays NaN.
            if (!m_bEnableCursorTracking || !m_bVisible)
                return new PointDouble3D(double.NaN, double.NaN, double.NaN);

            PointDouble3D snappingPoint = new PointDouble3D(double.NaN, double.NaN, double.NaN);

                // The array reference is read without the lock, and the loops below bound their
                // indices by the cached screen positions instead of this array.
                SmithSeriesPoint[] aPts = m_aPoints;
            
                snappingPoint = new PointDouble3D(double.NaN, double.NaN, double.NaN);

                bool foundPoint = false;

                //********************* Data point comparison for calculating nearest cursor position.
                float smallestDist = float.MaxValue;
                // Point hits are checked first, using one of two modes chosen by the view's data
                // cursor setting.
                if (m_bPointsVisible)
                {
                    if (m_chart.m_viewSmith.m_dataCursor.m_bSnapToNearestDataPoint == true)
                    {
                        double r;
                        double I;
                        // In snap-to-nearest mode a successful solver call returns at once, with
                        // the solver's value and its screen position; the line search is skipped.
                        if (this.SolverNearestDataPointByCoord(screenCoord.X, screenCoord.Y, out r, out I) == true)
                        {
                            PointFloat result2 = this.m_axisSmith.ValueToCoord(new PointSmith(r, I, null), false);
                            result = new PointFloat(result2.X, result2.Y);
                            snappingPoint = new PointDouble3D(r, I, double.NaN);
                            return snappingPoint;
                        }
                    }
                    else
                    {
                        int highlighting = 0;
                        if (m_mouseHighlight != Highlight.Off)
                        {
                            // While highlighting is on, the hit box grows by 2 on each side,
                            // matching the larger highlighted symbols.
                            highlighting = 2;
                        }

                        // The loop is bounded by both the count and the cache length, because
                        // AddPoints can raise the count before the next draw refills the cache.
                        for (int i = 0; i < Math.Min(m_iPointCount, m_PreCalculatedPF.Length); i++)
                        {
                            PointFloat pt = m_PreCalculatedPF[i];
                            // The hit box half-size is half the width plus half the border plus
                            // the margin. Example: width 10, border 2, no highlight gives 6, so a
                            // point at x 100 is hit when 94 < X < 106; the same rule applies on y.
                            if ((int)pt.X - (m_pointStyle.m_dWidth / 2 + m_pointStyle.m_dBorderWidth / 2 + highlighting) < screenCoord.X && (int)pt.X + (m_pointStyle.m_dWidth / 2 + m_pointStyle.m_dBorderWidth / 2 + highlighting) > screenCoord.X)
                            {
                                if ((int)pt.Y - (m_pointStyle.m_dHeight / 2 + m_pointStyle.m_dBorderWidth / 2 + highlighting) < screenCoord.Y && (int)pt.Y + (m_pointStyle.Height / 2 + m_pointStyle.m_dBorderWidth / 2 + highlighting) > screenCoord.Y)
                                {
                                    // On a hit the cursor position itself becomes the result, so
                                    // the distance is 0. A later overlapping point overwrites it,
                                    // so the last hit wins.
                                    result = new PointFloat(screenCoord.X, screenCoord.Y);
                                    snappingPoint = new PointDouble3D(aPts[i].m_Img, aPts[i].m_Real, double.NaN);
                                    smallestDist = MathRoutines.GetDistance(screenCoord, result);
                                    foundIndex = i;
                                    foundPoint = true;
                                }
                            }
                        }
                    }
                }
                //******************************Find nearest coordinates from lines
                if (m_bLineVisible)
                {
                    // In snap-to-nearest mode the line pass compares only segment end points. It
                    // runs even after a point hit and can replace that hit with an end point at
                    // distance 0.
                    if (m_chart.m_viewSmith.m_dataCursor.m_bSnapToNearestDataPoint == true)
                    {
                        for (int i = 0; i < Math.Min(m_iPointCount, m_PreCalculatedPF.Length) - 1; i++)
                        {
                            //find the line end point that lies closest to the coordinate-------

                            var pF1 = m_PreCalculatedPF[i];
                            var pF2 = m_PreCalculatedPF[i + 1];

                            float distance2p1 = MathRoutines.GetDistance(pF1, screenCoord);
                            float distance2p2 = MathRoutines.GetDistance(pF2, screenCoord);

                            // The first end point wins ties with <=, while the second needs a
                            // strictly smaller distance.
                            if (distance2p1 <= smallestDist)
                            {
                                smallestDist = distance2p1;
                                result = pF1;
                                foundIndex = i;
                            }

                            if (distance2p2 < smallestDist)
                            {

                                smallestDist = distance2p2;
                                result = pF2;
                                foundIndex = i + 1;
                            }
                        }
                    }

                    else if(foundPoint == false)
                    {
                        // Without snapping, lines are searched only when no point symbol was hit.
                        for (int i = 0; i < Math.Min(m_iPointCount, m_PreCalculatedPF.Length) - 1; i++)
                        {
                            //find the coordinate that lies closest to the line PF[i] - PF[i+1]-------
                            var pF1 = m_PreCalculatedPF[i];
                            var pF2 = m_PreCalculatedPF[i + 1];
                            PointFloat proj;
                            float dd;
                            float ddp1P2;
                            // The distance to segment i is measured together with the projected
                            // point. When the distance is NaN or not smaller, the end points are
                            // compared instead.
                            dd = MathRoutines.GetDistanceToLine(pF1, pF2, screenCoord, out proj, out ddp1P2);
                            if (float.IsNaN(dd) == false && dd < smallestDist)
                            {
                                if (dd < smallestDist)
                                {
                                    smallestDist = dd;
                                    // A projection hit moves the result but keeps the previous
                                    // foundIndex, which is -1 if nothing matched before.
                                    result = new PointFloat(proj.X, proj.Y);
                                }
                            }
                            else
                            {
                                float distance2p1 = MathRoutines.GetDistance(pF1, screenCoord);
                                float distance2p2 = MathRoutines.GetDistance(pF2, screenCoord);

                                if (distance2p1 <= smallestDist)
                                {
                                    smallestDist = distance2p1;
                                    result = pF1;
                                    foundIndex = i;
                                }
                                if (distance2p2 < smallestDist)
                                {
                                    smallestDist = distance2p2;
                                    result = pF2;
                                    foundIndex = i + 1;

                                }
                            }                   
                        }
                    }
                    

                }

                // Anything found is converted back from screen position to chart values, and the
                // index travels in the third component. Example: a projection-only match returns
                // its values with index -1.
                if (smallestDist < float.MaxValue)
                {
                    // Convert coordinates back to values
                    PointSmith tempPnt = m_axisSmith.CoordToValue(result.ToPointFloat(), false);
                    snappingPoint = new PointDouble3D(tempPnt.m_fRealValue, tempPnt.m_fImgValue, (double)foundIndex);
                }

                // If no search succeeded, this is still the all-NaN point.
                return snappingPoint;

        }
        #endregion

    }

}
