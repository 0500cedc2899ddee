/*
 * Stores Smith chart points as real and imaginary values and converts them to screen coordinates
 * through an AxisSmith. UpdateValue does this conversion, builds line and point draw data from the
 * result, and caches the coordinates in m_PreCalculatedPF. The cursor search rbrkj reads that
 * cache for box and segment hit tests and converts the matched screen point back to Smith values.
 * Points, AddPoints and Clear change the point array and count under the shared lock. SetNewParent
 * takes the axis and view from a new ViewSmith parent.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.DataCursor;
using ElvaRo.WPF.Charting.SeriesPolar;
using ElvaRo.WPF.Charting.SeriesRound;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewPolar;
using ElvaRo.WPF.Charting.Views.ViewRound;
using ElvaRo.WPF.Charting.Views.ViewSmith;
using MessageType = ElvaRo.WPF.Charting.MessageType;

namespace ElvaRo.WPF.Charting.SeriesSmith
{
    /// <summary>
    /// Abstract base class for Smith chart series.
    /// </summary>
    [Serializable]
    [Description("PolarSeries base class.")]
    public abstract class SeriesBaseSmith : SeriesBaseRound, IDisposable, IDataCursor<PointDouble3D>
    {
        #region NativeCode
        ///<summary>Contains the arrays of x-y -values.</summary>
        internal SmithSeriesPoint[] m_aPoints = new SmithSeriesPoint[0];
        /// <summary>
        /// Screen coordinates of each point, written by UpdateValue and read by the cursor search.
        /// UpdateValue resizes it to exactly m_iPointCount entries, so after AddPoints it covers
        /// fewer points until the next update.
        /// </summary>
        internal PointFloat[] m_PreCalculatedPF = new PointFloat[0];

        /// <summary>
        /// Axis used to convert between Smith values and screen coordinates. It is not serialized,
        /// and SetNewParent fills it from the new view when it is missing.
        /// </summary>
        [NonSerialized]
        internal AxisSmith rbkqh;

        /// <summary>Default constructor for the class.</summary>	
        protected SeriesBaseSmith()
        {
        }

        /// <exclude />
        protected SeriesBaseSmith(ViewSmith owner, AxisSmith axisSmith) : base(owner)
        {

            this.rbkqh = axisSmith;
        }


        /// <summary>
        /// When the parent changes or the axis is missing, a chart is required, and false is
        /// returned without one even if base reparenting reported a change. A non-null parent must
        /// be a ViewSmith or ArgumentException is thrown; its view and axis are then adopted and
        /// true is returned. Clearing the parent while a chart is present also returns true.
        /// </summary>
        internal override bool SetNewParent(IChartNodeInt parent)
        {
            IChartNodeInt previousParent = m_Parent;
            bool changed = base.SetNewParent(parent);

            if (previousParent != m_Parent || rbkqh == null)
            {
                if (m_Chart == null)
                {
                    return false;
                }

                if (parent != null)
                {
                    ViewSmith view = (m_Parent as ViewSmith);
                    if (view == null)
                    {
                        throw new ArgumentException(tawgm.rbqwg(58291));
                    }
                    this.m_View = view;
                    rbkqh = view.Axis;
                }

                changed = true;
            }
            return changed;
        }

        internal override void UpdateValue(double value)
        {
            _ = m_View.m_dContentDiameter;
            // Nothing is rebuilt when the axis or any child style is missing, and rbmdm keeps its
            // value in that case.
            if (rbkqh == null || m_lineStyle == null || m_pointStyle == null || m_title == null) return;

            float fGridWidth = 0;

            if (IsHighlighted())
                fGridWidth = 2f;

            // Old draw data is disposed before rebuilding, so any part that is hidden ends up with
            // no draw data.
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref rboar);
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref rboas);
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref rboat);

            int iCount = m_iPointCount;

            PointFloat[] points = null;

            points = new PointFloat[iCount];

            int iPointIndex = 0;
            float fTitlePointX = 0;
            float fTitlePointY = 0;
            PointFloat Point;
            Point = new PointFloat(float.NaN, float.NaN);

            // The cache is reallocated whenever its length differs from the point count, so its
            // length always equals m_iPointCount here.
            if (m_PreCalculatedPF == null || m_PreCalculatedPF.Length != m_iPointCount)
                m_PreCalculatedPF = new PointFloat[m_iPointCount];

            // Only the first m_iPointCount entries are used; m_aPoints can be longer because AddPoints
            // grows it with spare room.
            while (iPointIndex < iCount)
            {
                // Each point is converted once and written both to the local array used for
                // drawing and to the cache. The running sums then place the title at the mean
                // position; for example, screen points (0,0) and (10,20) put it at (5,10), and
                // with no points 0/0 gives NaN in float arithmetic.
                SmithSeriesPoint pt = m_aPoints[iPointIndex];
                rbkqh.ValueToCoord(pt.RealValue, pt.ImgValue, out points[iPointIndex].X, out points[iPointIndex].Y, false);
                m_PreCalculatedPF[iPointIndex].X = points[iPointIndex].X;
                m_PreCalculatedPF[iPointIndex].Y = points[iPointIndex].Y;
                fTitlePointX += points[iPointIndex].X;
                fTitlePointY += points[iPointIndex].Y;
                iPointIndex++;
            }

            // Create the title point
            if (m_title.m_bVisible)
                m_labelPosition = new PointFloat(fTitlePointX / m_iPointCount, fTitlePointY / m_iPointCount);

            // Create lines
            if (m_bLineVisible)
                rboas = m_Chart.m_rd.MakeLineDrawData(points.ToRenderingType(), false, (float)m_lineStyle.m_dWidth + fGridWidth,
                    m_lineStyle.m_enumPattern.ToRDLinePattern(), m_lineStyle.m_iPatternScale,
                    (ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing, m_lineStyle.m_color.ToArgb(), m_lineStyle.m_dashStyle, true, false);


            //Create points
            if (m_bPointsVisible)
            {
                // A Bitmap shape needs a live texture. One is created from the style's bitmap when
                // the stored index is negative or the renderer reports the texture disposed, and
                // the new index is saved back in the style.
                if (m_pointStyle.m_enumShape == Shape.Bitmap && (m_pointStyle.m_iBitmapResourceIndex < 0 || m_Chart.m_rd.IsTextureDisposed(m_pointStyle.m_iBitmapResourceIndex)))
                    m_pointStyle.m_iBitmapResourceIndex = m_Chart.m_rd.CreateTexture(m_pointStyle.m_renderingBitmap, m_pointStyle.m_iBitmapAlphaLevel);

                if (IsHighlighted())
                {
                    RenderingDefinitions.ColorRD highlightColor;
                    // Blink mode advances a chart-wide counter and takes the chart's current blink
                    // color. Other highlight modes use the default highlight gradient color.
                    if (m_mouseHighlight == Highlight.Blink)
                    {
                        m_Chart.rbixa++;
                        highlightColor = m_Chart.rbiwi;
                    }
                    else
                        highlightColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);

                    // Highlighted points are 2 pixels larger in each dimension, and their three
                    // fill colors and bitmap tint are blended 50 toward the highlight color. The
                    // border color is kept unchanged.
                    ElvaRo.RenderingDefinitions.PointShapeData pointStyle = new ElvaRo.RenderingDefinitions.PointShapeData((ElvaRo.RenderingDefinitions.Shape)m_pointStyle.m_enumShape,
                        (float)(m_pointStyle.m_dWidth + 2d), (float)(m_pointStyle.m_dHeight + 2d), m_pointStyle.m_color1RD.CalculateGradient(highlightColor,50).ToArgb(),
                        m_pointStyle.m_color2RD.CalculateGradient(highlightColor,50).ToArgb(), m_pointStyle.m_color3RD.CalculateGradient(highlightColor,50).ToArgb(),
                        m_pointStyle.m_colorBorderRD.ToArgb(), (float)m_pointStyle.m_dBorderWidth, (float)m_pointStyle.m_dAngle, (float)m_pointStyle.m_dBodyThickness);
                    pointStyle.gradientFillPoint = (ElvaRo.RenderingDefinitions.GradientFillPoint)m_pointStyle.m_enumGradientFill;
                    pointStyle.gradientDirection = (ElvaRo.RenderingDefinitions.Direction)m_pointStyle.m_enumLinearGradientDirection;
                    pointStyle.textureID = m_pointStyle.m_iBitmapResourceIndex;
                    pointStyle.colorBitmapTint = m_pointStyle.rbkqz.CalculateGradient(highlightColor, 50).ToArgb();
                    m_Chart.m_rd.MakeShapeListDrawData(ref rboat, points.ToRenderingType(), pointStyle, !this.m_bUserInteraction, false, null, PointColoringTarget.Off.ToRenderingType());
                }
                else
                    m_Chart.m_rd.MakeShapeListDrawData(ref rboat, points.ToRenderingType(), m_pointStyle.ToPointShapeData(), !this.m_bUserInteraction, false, null, PointColoringTarget.Off.ToRenderingType());
            }
            // This is cleared only after a full rebuild; the early return above leaves it set.
            rbmdm = false;
        }

        #endregion

        #region Public Interface

        /// <summary>
        /// Series points.
        /// </summary>
        [Description("Series points.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SmithSeriesPoint[] Points
        {
            set
            {
                // The array and the count change together under the lock, and the whole new array
                // counts as used.
                lock (this.m_lockDataPoints)
                {
                    this.m_aPoints = value;
                    m_iPointCount = this.m_aPoints.Length;
                }
                OnPropertyChanged(this, this, 32u, "");
            }
            get { return m_aPoints; }
        }


        //------------------------------------------------------------------------
        /// <summary>
        /// Adds a array of points.
        /// </summary>
        /// <param name="points">Array of points.</param>
        /// <param name="invalidateChart">If true, invalidates chart.</param>
        /// <returns>Count of series points.</returns>
        public int AddPoints(SmithSeriesPoint[] points, bool invalidateChart)
        {
            lock (this.m_lockDataPoints)
            {
                // Set palette dirty because of the reason that the new data
                // may need new palette colors (when user is using Value coloring).
                rbmdm = true;

                // Check whether the array is met full -->
                // expand the size of the array if necessary.
                if (this.m_iPointCount + points.Length > this.m_aPoints.Length)
                {
                    // Grows to one and a half times the needed size. For example, with 10 points
                    // in a 10-slot array, adding 6 needs 16 and allocates 6*16/4 = 24 slots.
                    int iSizeNew = 6 * (this.m_iPointCount + points.Length) / 4;
                    SmithSeriesPoint[] aTempPoints = null;

                    // On OutOfMemoryException a full collection is forced and the allocation is
                    // retried once. If that also fails, a recoverable error is posted when the
                    // chart is valid, and the current count is returned with nothing added.
                    try
                    {
                        aTempPoints = new SmithSeriesPoint[iSizeNew];
                    }
                    catch (OutOfMemoryException)
                    {
                        // Heavy, force Run Time to release un-used objects
                        GC.Collect();

                        // And try again to allocate system resources
                        try
                        {
                            aTempPoints = new SmithSeriesPoint[iSizeNew];
                        }
                        catch (OutOfMemoryException e)
                        {
                            // Post an error message
                            if (m_Chart.IsValidRef(false))
                                m_Chart.OnChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this,
                                    tawgm.rbqwg(65507), e.StackTrace, false, e);

                            return this.m_iPointCount;
                        }
                    }
                    // Only the used part is copied; the slots past m_iPointCount hold default values.
                    Array.Copy(this.m_aPoints, aTempPoints, this.m_iPointCount);
                    this.m_aPoints = aTempPoints;

                }

                // Copy the array.
                Array.Copy(points, 0, this.m_aPoints, this.m_iPointCount, points.Length);
                this.m_iPointCount += points.Length;
            }

            // The change is reported, with flags 0, only when requested, so callers can add
            // several batches with false and report afterwards.
            if (invalidateChart)
                OnPropertyChanged(this, this, 0u, "");

            return this.m_iPointCount;
        }


        //------------------------------------------------------------------------
        /// <summary>
        ///		Clears all of the points.
        /// </summary>
        public virtual void Clear()
        {
            lock (this.m_lockDataPoints)
            {
                // The array is replaced rather than emptied in place, so arrays already returned
                // by the Points getter keep their contents.
                m_aPoints = new SmithSeriesPoint[0];
                m_iPointCount = 0;
            }
            OnPropertyChanged(this, this, 32u, "");
        }

        /// <summary>
        /// Gets min and max Y-values for a defined x-range.
        /// </summary>
        public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax)
        {
            // For Smith series this always gives NaN bounds and returns false.
            yMin = double.NaN;
            yMax = double.NaN;
            return false;
        }


        /// <summary>
        /// Resets rboaw to 0 and lets the view owning the axis find the nearest point, storing the
        /// index it returns in rboaw. Returns true only when the returned rho is a number. Without
        /// an axis or view, both outputs are NaN and false is returned.
        /// </summary>
        public bool SolverNearestDataPointByCoord(double xCoordinate, double yCoordinate, out double nearestRealComponent, out double nearestImaginaryComponent)
        {
            AxisSmith axis = rbkqh;
            ViewRoundBase viewIn = null;
            rboaw = 0;
            if (axis != null)
                viewIn = axis.m_ViewBase;

            if (viewIn != null)
            {
                double rho, real, img;
                rboaw = viewIn.GetNearestDataPointIdxCoord(new PointFloat((float)xCoordinate, (float)yCoordinate).ToRenderingType(), this, out rho, out real, out img);
                nearestRealComponent = real;
                nearestImaginaryComponent = img;

                return !double.IsNaN(rho);
            }

            nearestRealComponent = double.NaN;
            nearestImaginaryComponent = double.NaN;
            return false;
        }

        /// <summary>
        /// Cursor search for a screen position that returns the real value, the imaginary value and
        /// an index, with ptFound set to the matched screen point. Points are tried before line
        /// segments. A final step converts whatever screen point was chosen back into Smith values.
        /// </summary>
        PointDouble3D IDataCursor<PointDouble3D>.rbrkj(PointFloat pt, DataCursor.DataCursor cursor, out PointFloat ptFound, out float distance)
        {
            ptFound = new PointFloat(float.NaN, float.NaN);
            distance = 0;

            double nearestIndex = -1;

            // Nothing is found while cursor tracking is off or the series is hidden.
            if (!m_bEnableCursorTracking || !m_bVisible)
                return new PointDouble3D(double.NaN, double.NaN, double.NaN);

            PointDouble3D foundPointDouble = new PointDouble3D(double.NaN, double.NaN, double.NaN);
            SmithSeriesPoint[] localPoints = m_aPoints;

            foundPointDouble = new PointDouble3D(double.NaN, double.NaN, double.NaN);
            bool ptFoundFlag = false;

            float distancePixels = float.MaxValue;
        
            #region Nearest point

            if (m_bPointsVisible)
            {
                // With snapping, the nearest point from the view is returned at once, and its
                // values are converted back through the axis to give ptFound. Its tag comes from
                // the index the solver left in rboaw.
                if (m_Chart.m_viewSmith.m_dataCursor.m_bSnapToNearestDataPoint)
                {
                    double snapTo_nearestRealComponent, snapTo_nearestImaginaryComponent;

                    if (SolverNearestDataPointByCoord(pt.X, pt.Y, out snapTo_nearestRealComponent, out snapTo_nearestImaginaryComponent))
                    {
                        PointFloat ptSnappedTo = rbkqh.ValueToCoord(new PointSmith(snapTo_nearestRealComponent, snapTo_nearestImaginaryComponent, null), false);
                        ptFound = new PointFloat(ptSnappedTo.X, ptSnappedTo.Y);
                        foundPointDouble = new PointDouble3D(snapTo_nearestRealComponent, snapTo_nearestImaginaryComponent, double.NaN);
                        foundPointDouble.Tag = m_aPoints[rboaw].Tag;
                        return foundPointDouble;
                    }
                }
                else
                {
                    // The hit box extends half the width or height plus half the border, plus 2
                    // more when highlighting is on. For example, width 10, border 1 and
                    // highlighting give 7.5, so a point at X 100 matches pointer X between 92.5
                    // and 107.5. Cached coordinates are truncated to int, and because later hits
                    // overwrite earlier ones, the last match in index order wins.
                    int iHighlightPixels = 0;
                    if (m_mouseHighlight != Highlight.None)
                        iHighlightPixels = 2;

                    for (int index = 0; index < Math.Min(m_iPointCount, m_PreCalculatedPF.Length); index++)
                    {
                        PointFloat pt2 = m_PreCalculatedPF[index];

                        if ((int)pt2.X - (m_pointStyle.m_dWidth / 2 + m_pointStyle.m_dBorderWidth / 2 + iHighlightPixels) < pt.X &&
                            (int)pt2.X + (m_pointStyle.m_dWidth / 2 + m_pointStyle.m_dBorderWidth / 2 + iHighlightPixels) > pt.X &&
                            (int)pt2.Y - (m_pointStyle.m_dHeight / 2 + m_pointStyle.m_dBorderWidth / 2 + iHighlightPixels) < pt.Y &&
                            (int)pt2.Y + (m_pointStyle.Height / 2 + m_pointStyle.m_dBorderWidth / 2 + iHighlightPixels) > pt.Y)
                        {
                            ptFound = new PointFloat(pt2.X, pt2.Y);
                            foundPointDouble = new PointDouble3D(localPoints[index].m_Img, localPoints[index].m_Real, double.NaN);
                            foundPointDouble.Tag = localPoints[index].Tag;
                            distancePixels = MathRoutines.RelativeDistanceOfPoints(pt, ptFound);
                            nearestIndex = index;
                            rboaw = index;
                            ptFoundFlag = true;
                        }
                    }
                }
            }
            #endregion

            #region Series line segments

            if (m_bLineVisible)
            {
                // With snapping, the nearest vertex of any segment wins. A segment's start
                // replaces the current choice at equal distance, while its end must be strictly
                // closer. rboaw receives the segment's start index in both cases.
                if (m_Chart.m_viewSmith.m_dataCursor.m_bSnapToNearestDataPoint)
                {
                    for (int index = 0; index < Math.Min(m_iPointCount, m_PreCalculatedPF.Length) - 1; index++)
                    {
                        PointFloat pt2 = m_PreCalculatedPF[index];
                        PointFloat ptNext = m_PreCalculatedPF[index + 1];


                        float distancePixels1 = MathRoutines.RelativeDistanceOfPoints(pt2, pt);
                        float distancePixels2 = MathRoutines.RelativeDistanceOfPoints(ptNext, pt);

                        if (distancePixels1 <= distancePixels)
                        {
                            distancePixels = distancePixels1;
                            ptFound = pt2;
                            nearestIndex = index;
                            rboaw = index;
                        }

                        if (distancePixels2 < distancePixels)
                        {
                            distancePixels = distancePixels2;
                            ptFound = new PointFloat(ptNext.X, ptNext.Y);
                            nearestIndex = index + 1;
                            rboaw = index;
                        }
                    }
                }
                else
                {
                    // Without snapping, segments are searched only when no point box was hit. The
                    // distance comes from PointDistanceFromLineSquared; when it is NaN or not
                    // smaller than the best so far, the segment's two vertices are compared
                    // instead.
                    if (!ptFoundFlag)
                    {
                        for (int index = 0; index < Math.Min(m_iPointCount, m_PreCalculatedPF.Length) - 1; index++)
                        {
                            PointFloat pt2 = m_PreCalculatedPF[index];
                            PointFloat ptNext = m_PreCalculatedPF[index + 1];

                            // Calculate the distance from this point to the next point
                            // and to the connecting line.
                            float fTemp;
                            float fPixelDistance;
                            PointFloat ptFoundTemp;
                            fPixelDistance = MathRoutines.PointDistanceFromLineSquared(pt2, ptNext, pt, out ptFoundTemp, out fTemp);
                            if (!float.IsNaN(fPixelDistance) && fPixelDistance < distancePixels)
                            {
                                if (fPixelDistance < distancePixels)
                                {
                                    distancePixels = fPixelDistance;
                                    ptFound = new PointFloat(ptFoundTemp.X, ptFoundTemp.Y);
                                    rboaw = index;
                                }
                            }
                            else
                            {
                                float distancePixels1 = MathRoutines.RelativeDistanceOfPoints(pt2, pt);
                                float distancePixels2 = MathRoutines.RelativeDistanceOfPoints(ptNext, pt);

                                if (distancePixels1 <= distancePixels)
                                {
                                    distancePixels = distancePixels1;
                                    ptFound = pt2;
                                    nearestIndex = index;
                                    rboaw = index;
                                }

                                if (distancePixels2 < distancePixels)
                                {
                                    distancePixels = distancePixels2;
                                    ptFound = ptNext;
                                    nearestIndex = index + 1;
                                    rboaw = index;
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            // A match exists whenever the distance dropped below its starting value. The chosen
            // screen point is converted back through the axis, which replaces any value set by the
            // box test. Z carries nearestIndex, which stays -1 when no vertex was chosen, and the
            // tag is read at rboaw only when rboaw is not negative.
            if (distancePixels < float.MaxValue)
            {
                PointSmith ptInPolar = rbkqh.CoordToValue(ptFound, false);
                foundPointDouble = new PointDouble3D(ptInPolar.RealValue_Internal, ptInPolar.ImgValue_Internal, nearestIndex);
                foundPointDouble.Tag = 0 <= rboaw ? m_aPoints[rboaw].Tag : null;
            }

            return foundPointDouble;
        }

        #endregion

    }

}
