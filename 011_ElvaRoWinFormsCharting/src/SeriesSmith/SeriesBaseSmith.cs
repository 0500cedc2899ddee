/*
 * Stores Smith-chart data as complex points, each with a real and an imaginary part, in a growable
 * array with a separate count of valid entries. The points are projected to screen coordinates
 * through the bound AxisSmith. OnRangeChanged maps each valid point to screen space, caches the
 * result in m_PreCalculatedPF and builds the line and marker draw data from it. The data-cursor
 * lookup then searches that cache for a marker or line hit and converts the chosen screen position
 * back through CoordToValue, so its results reflect the last OnRangeChanged. Points, AddPoints and
 * Clear change the data under lock(sync) and notify through ExecPropertyChanged.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesRound;
using ElvaRo.WinForms.Charting.Views.ViewRound;
using ElvaRo.WinForms.Charting.Views.ViewSmith;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using ElvaRo.WinForms.Charting.DataCursor;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
using PointColoringTarget = ElvaRo.WPF.BindableCharting.PointColoringTarget;

using ElvaRo.Common.InternalExtensions;
namespace ElvaRo.WinForms.Charting.SeriesSmith
{
	/// <summary>
	/// PolarSeries base class.
	/// </summary>
	[Serializable]
	[Description("PolarSeries base class.")]

    public abstract class SeriesBaseSmith : SeriesBaseRound, IDataCursor<PointDouble3D>
	{
        #region Fields

        /// <summary>
        /// Capacity can exceed the valid count after AddPoints grows the array; only the first
        /// m_iPointCount entries hold data.
        /// </summary>
        internal SmithSeriesPoint[] m_aPoints = new SmithSeriesPoint[0];
        /// <summary>
        /// Smith axis the series is bound to.
        /// </summary>
        internal AxisSmith m_axisSmith;

        /// <summary>
        /// Screen coordinates are cached here by OnRangeChanged. The cursor lookup reads at most
        /// Min(PointCount, Length) entries.
        /// </summary>
        internal PointFloat[] m_PreCalculatedPF = new PointFloat[0];

        #endregion Fields

        #region Constructor
        /// <summary>
        /// Leaves the axis null. ChangeParentChartNode fills it in once the series is attached to a
        /// ViewSmith.
        /// </summary>
        protected SeriesBaseSmith()
			: base()
		{
		}

		protected SeriesBaseSmith(ViewSmith owner, AxisSmith axisSmith)
			: base(owner)
		{
            m_axisSmith = axisSmith;
		}
		#endregion

        #region Methods


        #region Handling parent change and axis change

        internal override bool ChangeParentChartNode(IChartNodeInt newParent)
        {
            // The parent is captured before the base call so a change of parent can be detected
            // afterwards.
            var oldParent = m_Parent;
            bool bRes = base.ChangeParentChartNode(newParent);

            // Rebinding happens when the parent changed, or when no axis has been bound yet.
            if (oldParent != m_Parent || m_axisSmith == null)
            {
                if (m_Chart == null)
                {
                    // Without a chart the method returns false even if the base call reported a
                    // change.
                    return false;
                }

                if (newParent != null)
                {
                    // A non-Smith parent raises ArgumentException. A valid parent supplies both
                    // the owner view and its axis.
                    ViewSmith viewSmith = m_Parent as ViewSmith;
                    if (viewSmith == null)
                    {
                        throw new ArgumentException("m_parent is not ViewPolar!");
                    }
                    m_ownerView = viewSmith;
                    m_axisSmith = viewSmith.Axis;
                }

                // Reports a change whenever this branch runs. A null new parent keeps the current
                // axis.
                bRes = true;
            }

            return bRes;
        }
        #endregion


        /// <summary>
        /// Generates precalculated draw data for this series
        /// </summary>
        /// <param name="yOffset">Series title image total height offset</param>
        internal override void OnRangeChanged(double yOffset = 0)
        {
            // Returns without touching the existing draw data when no axis is bound.
            if (m_axisSmith == null)
            {
                //Axis not assigned to a view, thus nothing to do 
                return;
            }

            if (m_lineStyle==null || m_pointStyle==null || m_title == null)
            {
                return;
            }

            // While the series is highlighted the line is drawn 2 units wider.
            float lineHighlightOffset = 0f;

            if (IsHighlighted())
            {
                lineHighlightOffset = 2.0f;
            }

            // The previous draw data is disposed before new data is built.
            ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_areaData);
            ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_lineData);
            ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_pointsData);

            //Calculating floatingpoint coordinates of points
            int iCount = PointCount;
            // Sized to the valid count, so spare array capacity never reaches the renderer.
            var coords = new ElvaRo.RenderingDefinitions.PointFloat[iCount];
            int i = 0;
            float xMin = 0;
            float yMin = 0;

            // Precalculating the points if the buffer size does not match to number of points.
            if (m_PreCalculatedPF == null || m_PreCalculatedPF.Length != PointCount)
                m_PreCalculatedPF = new PointFloat[PointCount];

            // Loops over iCount rather than m_aPoints.Length, because the array may have spare
            // capacity past the last valid point.
            while (i < iCount)
            {
                var p1 = m_aPoints[i];
                //Get point coordinates in graph coordinate system, calculation is more accurate
                m_axisSmith.ValueToCoord(p1.RealValue, p1.ImgValue, out coords[i].X, out coords[i].Y, false);

                m_PreCalculatedPF[i].X = coords[i].X;
                m_PreCalculatedPF[i].Y = coords[i].Y;
                // Despite their names, xMin and yMin accumulate sums of the coordinates.
                xMin += coords[i].X;
                yMin += coords[i].Y;
                i++;
            }

            // For points at (10,20) and (30,40) the sums are (40,60) and the average is (20,30).
            // With zero points, float division gives NaN for both parts.
            if (m_title.m_bVisible)
                m_pointValueAverage = new PointFloat(xMin / PointCount, yMin / PointCount);

            //Polyline
            #region LineStyle

            if (m_bLineVisible)
            {
                m_lineData = m_Chart.m_rd.MakeLineDrawData(coords, false, (float)m_lineStyle.m_dWidth + lineHighlightOffset, (ElvaRo.RenderingDefinitions.LinePattern)m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing, m_lineStyle.natja.ToArgb(), m_lineStyle.natjn, true, false);
            }

            #endregion //LineStyle

            #region PointsStyle and PointsStyle Highlight

            if (m_bPointsVisible)
            {
                // The bitmap texture is created on first use and created again if the renderer has
                // disposed it.
                if (m_pointStyle.m_enumShape == Shape.Bitmap)
                {
                    if (m_pointStyle.m_iTextureResourceImage < 0 || m_Chart.m_rd.IsTextureDisposed(m_pointStyle.m_iTextureResourceImage))
                        m_pointStyle.m_iTextureResourceImage = m_Chart.m_rd.CreateTexture(m_pointStyle.m_bitmapImageRd, m_pointStyle.m_iBitmapAlphaLevel);
                }
                //Points
                if (IsHighlighted())
                {
                    ColorRD highlightColor;
                    // Blink mode advances a counter on the chart and takes its color from the
                    // chart. Other highlight modes use the fixed highlight gradient color.
                    if (m_mouseHighlight == Highlight.Blink)
                    {
                        m_Chart.lmtcq++;
                        highlightColor = m_Chart.lmtby;
                    }
                    else
                    {
                        highlightColor = ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient);
                    }
                    // Highlighted markers are 2 units larger in each dimension, and each color is
                    // blended 50 toward the highlight color.
                    PointShapeData pointStyleHighlightTemp = new PointShapeData((ElvaRo.RenderingDefinitions.Shape)(int)m_pointStyle.m_enumShape, (float)(m_pointStyle.m_dWidth + 2), (float)(m_pointStyle.m_dHeight + 2),
                        m_pointStyle.m_color1.CalculateGradient(highlightColor, 50).ToArgb(), m_pointStyle.m_color2.CalculateGradient(highlightColor, 50).ToArgb(),
                        m_pointStyle.m_color3.CalculateGradient(highlightColor, 50).ToArgb(), m_pointStyle.m_colorBorder.ToArgb(), (float)m_pointStyle.m_dBorderWidth, (float)m_pointStyle.m_dAngle, (float)m_pointStyle.m_dBodyThickness);
                    pointStyleHighlightTemp.gradientFillPoint = (ElvaRo.RenderingDefinitions.GradientFillPoint)m_pointStyle.m_enumGradientFill;
                    pointStyleHighlightTemp.gradientDirection = (ElvaRo.RenderingDefinitions.Direction)m_pointStyle.m_enumLinearGradientDirection;
                    pointStyleHighlightTemp.textureID = m_pointStyle.m_iTextureResourceImage;
                    pointStyleHighlightTemp.colorBitmapTint = m_pointStyle.m_colorBitmapImageTint.CalculateGradient(highlightColor, 50).ToArgb();
                    m_Chart.m_rd.MakeShapeListDrawData(ref m_pointsData, coords, pointStyleHighlightTemp, !m_bUserInteraction, false, null, PointColoringTarget.Off);
                }
                else
                {
                    m_Chart.m_rd.MakeShapeListDrawData(ref m_pointsData, coords, ChartExtensions.ToShapeSettings(m_pointStyle), !m_bUserInteraction, false, null, PointColoringTarget.Off);
                }
            }
            #endregion


            #region Renderflags
            // Clearing the request marks the draw data as current until FreeDrawData or a parent
            // change sets it again.
            m_fRedrawRequested = false;
            #endregion //Renderflags
        }

        /// <summary>
        /// A Smith series has no X range, so this always returns false with NaN bounds.
        /// </summary>
        public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax)
        {
            yMin = double.NaN;
            yMax = double.NaN;
            return false;
        }

        /// <summary>
        /// Fails with NaN components when no axis or view is bound.
        /// </summary>
        public bool SolverNearestDataPointByCoord(double xCoordinate, double yCoordinate, out double nearestRealComponent, out double nearestImaginaryComponent)
        {
            var ax = this.m_axisSmith;
            ViewRoundBase view = null;
            if (ax != null)
                view = ax.m_ViewBase;
            if (view != null)
            {
                double distance = 0;
                view.GetNearestUCPointInScreenCoords(new ElvaRo.RenderingDefinitions.PointFloat((float)xCoordinate, (float)yCoordinate), this, out distance, out nearestRealComponent, out nearestImaginaryComponent);

                // GetNearestUCPointInScreenCoords signals "no point found" with a NaN distance.
                return !double.IsNaN(distance);
            }
            nearestRealComponent = double.NaN;
            nearestImaginaryComponent = double.NaN;
            return false;
        }

        /// <summary>
        /// Returns (real, imaginary, index) when a hit is found, or all NaN otherwise, and reports
        /// the chosen screen position through nearestCoord.
        /// </summary>
        PointDouble3D IDataCursor<PointDouble3D>.ycqvk(PointFloat mousePosition, DataCursor.DataCursor dataCursor, out PointFloat nearestCoord, out Single segmentPosition)
        {
            nearestCoord = new PointFloat(float.NaN, float.NaN);
            segmentPosition = 0;
            int iIndex = -1;
            // Returns NaN at once when cursor tracking is disabled or the series is hidden.
            if (!m_bEnableCursorTracking || !m_bVisible)
            {
                return new PointDouble3D(float.NaN, float.NaN, float.NaN);
            }
            PointDouble3D result = new PointDouble3D(float.NaN, float.NaN, float.NaN);
            

            SmithSeriesPoint[] points = Points;

            result = new PointDouble3D(Double.NaN, Double.NaN, Double.NaN);
            
            #region Find the point from points visual
            bool bPointHit = false;

            // (X - Point.Width/2 - Point.BorderWidth/2)<MouseX<(X + Point.Width/2 + Point.BorderWidth/2) && (Y - (Point.Height/2 - Point.BorderWidth/2) < MouseY < Y + (Point.Height/2 + Point.BorderWidth/2) )
            // Variable 'high' is here because we have to treat points differently when they are highlighted
            float dMaxDistance = Single.MaxValue;
            if (m_bPointsVisible)
            {
                if (m_Chart.m_viewSmith.m_dataCursor.m_bSnapToNearestDataPoint)
                {
                    double realComponent = 0;
                    double imgComponent = 0;
                    // In snap mode a successful nearest-point search returns immediately, with NaN
                    // as the third component.
                    if (SolverNearestDataPointByCoord(mousePosition.X, mousePosition.Y, out realComponent, out imgComponent))
                    {
                        PointFloat p = m_axisSmith.ValueToCoord(new PointSmith(realComponent, imgComponent), false);
                        nearestCoord = new PointFloat(p.X, p.Y);
                        result = new PointDouble3D(realComponent, imgComponent, Double.NaN);
                        return result;
                    }
                }
                else
                {
                    // Any highlight mode widens the hit box by 2 on every side.
                    int high = 0;
                    if (m_mouseHighlight != Highlight.None)
                        high = 2;
                    // The bounds compare against the truncated coordinate. With width 10, border 2
                    // and no highlight, a marker at X 100 is hit for mouse X strictly between 94
                    // and 106; Y uses the same test with the height.
                    for (int i = 0; i < Math.Min(PointCount, m_PreCalculatedPF.Length); ++i)
                    {
                        PointFloat p = m_PreCalculatedPF[i];
                        if ((int)p.X - (m_pointStyle.m_dWidth / 2 + m_pointStyle.m_dBorderWidth / 2 + high) < mousePosition.X) //Left limit
                        {
                            if ((int)p.X + (m_pointStyle.m_dWidth / 2 + m_pointStyle.m_dBorderWidth / 2 + high) > mousePosition.X) //Right limit (X + Point.Width/2 + Point.BorderWidth/2)
                            {
                                if ((int)p.Y - (m_pointStyle.m_dHeight / 2 + m_pointStyle.m_dBorderWidth / 2 + high) < mousePosition.Y) //Bottom limit
                                {
                                    if ((int)p.Y + (m_pointStyle.Height / 2.0 + m_pointStyle.m_dBorderWidth / 2 + high) > mousePosition.Y)//Top limit
                                    {
                                        nearestCoord = new PointFloat(p.X, p.Y); //place the marker into point
                                        result = new PointDouble3D(points[i].m_Img, points[i].m_Real, Double.NaN);
                                        // Later hits overwrite earlier ones, so the last matching
                                        // point wins.
                                        dMaxDistance = MathRoutines.RelativeDistanceOfPoints(mousePosition, nearestCoord);
                                        iIndex = i;

                                        bPointHit = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            #region Find the point from LineStyle
            if (m_bLineVisible)
            {
                if (m_Chart.m_viewSmith.m_dataCursor.m_bSnapToNearestDataPoint)
                {
                    #region Find point by snapping...
                    // Compares each point's distance to the mouse and keeps the smallest. A tie on
                    // p1 is accepted (<=) and a tie on p2 is not. With fewer than two cached
                    // points the loop does not run.
                    for (int i = 0; i < Math.Min(PointCount, m_PreCalculatedPF.Length) - 1; i++)
                    {
                        PointFloat p1 = m_PreCalculatedPF[i];
                        PointFloat p2 = m_PreCalculatedPF[i + 1];
                        float dDistance1 = MathRoutines.RelativeDistanceOfPoints(p1, mousePosition);
                        float dDistance2 = MathRoutines.RelativeDistanceOfPoints(p2, mousePosition);
                        if (dDistance1 <= dMaxDistance)
                        {
                            dMaxDistance = dDistance1;
                            nearestCoord = p1;
                            iIndex = i;
                        }
                        if (dDistance2 < dMaxDistance)
                        {
                            dMaxDistance = dDistance2;
                            nearestCoord = p2;
                            iIndex = i + 1;
                        }
                    }
                    #endregion
                }
                else
                {
                    // The segment search runs only when no marker was hit. dMaxDistance then still
                    // holds Single.MaxValue.
                    if (!bPointHit)
                    {
                        #region Find point by workset
                        for (int i = 0; i < Math.Min(PointCount, m_PreCalculatedPF.Length) - 1; i++)
                        {
                            PointFloat p1 = m_PreCalculatedPF[i];
                            PointFloat p2 = m_PreCalculatedPF[i + 1];
                            ElvaRo.RenderingDefinitions.PointFloat pc;
                            float fraction;
                            // Projects the mouse onto each segment to get the squared distance and
                            // the closest point pc. When pc wins, iIndex is left at whatever an
                            // earlier endpoint match set, or at -1.
                            float dDistance = MathRoutines.RDPointDistanceFromLineSquared(p1.ToPointFloatRD(), p2.ToPointFloatRD(), mousePosition.ToPointFloatRD(), out pc, out fraction);

                            if (!Single.IsNaN(dDistance) && dDistance < dMaxDistance)
                            {
                                if (dDistance < dMaxDistance)
                                {
                                    dMaxDistance = dDistance;
                                    nearestCoord = new PointFloat(pc.X, pc.Y);
                                }
                            }
                            else
                            {
                                // When the projection is NaN or not closer, this falls back to the
                                // endpoint distances, using the same tie rule as the snapping
                                // loop.
                                float dDistance1 = MathRoutines.RelativeDistanceOfPoints(p1, mousePosition);
                                float dDistance2 = MathRoutines.RelativeDistanceOfPoints(p2, mousePosition);
                                if (dDistance1 <= dMaxDistance)
                                {
                                    dMaxDistance = dDistance1;
                                    nearestCoord = p1;
                                    iIndex = i;
                                }
                                if (dDistance2 < dMaxDistance)
                                {
                                    dMaxDistance = dDistance2;
                                    nearestCoord = p2;
                                    iIndex = i + 1;
                                }
                            }
                        }
                        #endregion
                    }
                }
            }
            #endregion //LineStyle

            // Any path that produced a finite distance ends here. The value is recomputed from
            // nearestCoord through the axis, and the index goes into the third component.
            if (dMaxDistance < Single.MaxValue)
            {
                var valueSmith = m_axisSmith.CoordToValue(nearestCoord, false);
                result = new PointDouble3D(valueSmith.RealValue_Internal, valueSmith.ImgValue_Internal, iIndex);
            }


            return result;
        }       
        #endregion


        #region Properties

        #region Data
        /// <summary>
        /// Series points.
        /// </summary>
        [Description("Series points.")]
        public SmithSeriesPoint[] Points
        {
            // Returns the internal array itself, whose length can exceed PointCount after
            // AddPoints.
            get { return m_aPoints; }
            set
            {
                // Reading Length inside the lock means a null array throws NullReferenceException.
                // The count always equals the full length of the new array.
                lock (sync)
                {
                    m_aPoints = value;
                    m_iPointCount = m_aPoints.Length;
                }
                // The notification is sent outside the lock.
                ExecPropertyChanged(this, this, 32u, "");
            }
        }
        #endregion Data


        #endregion Properties

        #region Methods
        /// <summary>
        /// Returns the new count, or the unchanged count if the array could not be grown. The added
        /// points are copied in, so later changes to the caller's array do not affect the series.
        /// </summary>
        public int AddPoints(SmithSeriesPoint[] points, bool invalidateChart)
        {
            lock (sync)
            {
                m_fRedrawRequested = true;

                if (m_iPointCount + points.Length > m_aPoints.Length)
                {
                    //Increment array size 50%
                    int iNewSize = 6 * (m_iPointCount + points.Length) / 4;
                    SmithSeriesPoint[] aNewData = null; //New array with larger capasity
                    try
                    {
                        aNewData = new SmithSeriesPoint[iNewSize];
                    }
                    catch (OutOfMemoryException)
                    {
                        // Forces a collection and retries once. A second failure is reported to
                        // the chart when it is valid, and the method returns without adding
                        // anything.
                        GC.Collect(); //Force garbage collection, and retry
                        try
                        {
                            aNewData = new SmithSeriesPoint[iNewSize];
                        }
                        catch (OutOfMemoryException e)
                        {
                            if (ChartExtensions.IsValid(m_Chart, false))
                            {
                                m_Chart.ReportChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Memory allocation error: Failed to expand array by " + iNewSize + " elements.", e.StackTrace, false, e);
                            }
                            return m_iPointCount;
                        }
                    }

                    // Only the valid prefix is copied, so entries past the count in the old array
                    // are dropped.
                    Array.Copy(m_aPoints, aNewData, m_iPointCount);
                    m_aPoints = aNewData;
                }
                Array.Copy(points, 0, m_aPoints, m_iPointCount, points.Length);
                m_iPointCount += points.Length;
            }
            // Sends flag 0 only when invalidateChart is set, whereas the Points setter and Clear
            // send 32u.
            if (invalidateChart)
                ExecPropertyChanged(this, this, 0u, "");
            return m_iPointCount;
        }

        /// <summary>
        /// Clear data
        /// </summary>
        public virtual void Clear()
        {
            // Replaces the array instead of clearing it, so an array previously returned by Points
            // keeps its contents.
            lock (sync)
            {
                m_aPoints = new SmithSeriesPoint[0];
                m_iPointCount = 0;
            }
            //invalidate graph
            ExecPropertyChanged(this, this, 32u, "");
        }
        #endregion Methods
    }
}
