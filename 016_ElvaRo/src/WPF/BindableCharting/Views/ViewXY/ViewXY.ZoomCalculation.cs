/*
 * Works out the pixel rectangle shown while the user drags a zoom rectangle, and also holds
 * helpers for pointer clamping, legend hover and band resizing. CalculateZoomingInformation is
 * called with the drag start and the current pointer position. It records the start point and the
 * X and Y axes in the shared m_zoomingInfo only while StartPositionSet is false, so later calls in
 * the same drag reuse them. Each call then recomputes a zoom direction and a min/max rectangle
 * from the RectangleZoomMode, the optional aspect ratio and the limit-inside-graph flag. Several
 * helpers read m_zoomingInfo.XAxis or StartingYAxis, so they depend on that first call having
 * stored the axes.
 */
using System.Collections.Generic;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.RenderingDefinitions;
using System;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using Math = System.Math;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    public partial class ViewXY:View2D
    {
        #region Private Methods

        /// <summary>
        /// Builds m_zoomingInfo for one pointer position of a rectangle zoom. When any step cannot
        /// produce a rectangle, the resetInformation path sets all four bounds to 0 and the state
        /// to Idle.
        /// </summary>
        private void CalculateZoomingInformation(int startX, int startY, int currentX, int currentY)
        {
            // These defaults apply when no zoom/pan options are set. Because ratio stays Off
            // unless m_aspectRatio exists, the later aspect-ratio branch can dereference
            // m_zoomPanOptions.m_aspectRatio without a null check.
            RectangleZoomMode zoomMode = RectangleZoomMode.HorizontalAndVertical;
            ViewAspectRatio ratio = ViewAspectRatio.Off;
			bool limitInsideGraph = false;

            if (m_zoomPanOptions != null)
            {
                zoomMode = m_zoomPanOptions.m_rectangleZoomMode;
				
				if(m_zoomPanOptions.m_aspectRatio != null)
				    ratio = m_zoomPanOptions.m_aspectRatio.m_aspectRatio;
                
				limitInsideGraph = m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph;
            }

            // This block runs only on the first call of a drag. After that, StartPositionSet keeps
            // the start point and the chosen axes fixed until something clears the flag.
            if (m_listXAxes != null && m_listYAxes != null && !m_zoomingInfo.StartPositionSet)
            {
                m_zoomingInfo.Reset();
                m_zoomingInfo.StartPositionSet = true;
                AxisY yAxis = null;
                // Picks the starting Y axis from the zoom-enabled axes. With a Layered layout, the
                // first enabled axis wins outright. Otherwise, the first enabled axis whose graph
                // segment contains currentY is chosen. If no segment contains it, yAxis ends up
                // null.
                for (int i = 0; i < m_listYAxes.Count; i++)
                {
                    if (m_listYAxes[i].m_bZoomingEnabled)
                    {
                        yAxis = m_listYAxes[i];
                        if(m_axisLayout != null && m_axisLayout.m_YAxesLayout == YAxesLayout.Layered)
                            break;
                        float graphSegmentTop;
                        float graphSegmentHeight;
                        yAxis.GetGraphSegmentTopAndHeight(out graphSegmentTop, out graphSegmentHeight);
                        if (graphSegmentTop <= currentY && currentY <= graphSegmentTop + graphSegmentHeight)
                        {
                            break;
                        }
                        // Clears the candidate so that a non-matching axis is not kept if the loop
                        // finishes without a hit.
                        yAxis = null;
                    }
                }

                AxisX xAxis = GetFirstVisibleZoomableXAxis();
                m_zoomingInfo.ZoomStart.X = startX;
                m_zoomingInfo.ZoomStart.Y = startY;
                m_zoomingInfo.XAxis = xAxis;
                m_zoomingInfo.StartingYAxis = yAxis;
            }

            m_zoomingInfo.ClearMinMaxValues();

            // Zoom direction about the X zoom origin is found by comparing which side of the
            // origin's pixel the start and the current pointer lie on. Crossing the origin gives
            // ZoomState value 2; staying on the same side gives value 1.
            if (zoomMode == RectangleZoomMode.AboutXYZoomOrigin && m_zoomingInfo.XAxis != null)
            {
                if (startX == currentX && startY == currentY)
                    m_zoomingInfo.ZoomState = ZoomState.Idle;
                else
                {
                    AxisX xAxis = m_zoomingInfo.XAxis;
                    float graphZeroX = xAxis.ValueToCoordNonDPI(xAxis.m_dZoomOrigin, false);
                    bool initialAtLeft = m_zoomingInfo.ZoomStart.X < graphZeroX;
                    // ZoomCurrent is only updated further down, so the current pointer itself is
                    // compared with the origin.
                    bool currentAtLeft = currentX < graphZeroX;
                    // Convert.ToInt32 turns the side comparison into 0 or 1, and adding 1 maps it
                    // onto the enum.
                    m_zoomingInfo.ZoomState = (ZoomState)(Convert.ToInt32(initialAtLeft != currentAtLeft) + 1);
                }
            }
            else if (zoomMode == RectangleZoomMode.Vertical)
            {
                // In Vertical mode only the Y movement decides direction. Dragging to a larger Y
                // zooms in, to a smaller Y zooms out, and no Y movement is Idle.
                if (startY < currentY)
                {
                    m_zoomingInfo.ZoomState = ZoomState.ZoomingIn;
                }
                else if (currentY < startY)
                {
                    m_zoomingInfo.ZoomState = ZoomState.ZoomingOut;
                }
                else
                {
                    m_zoomingInfo.ZoomState = ZoomState.Idle;
                }
            }
            else if (zoomMode == RectangleZoomMode.AboutYAxisZoomOrigin)
            {
                if (startX == currentX && startY == currentY)
                    m_zoomingInfo.ZoomState = ZoomState.Idle;
                else
                {
                    // Without a starting Y axis, startY stands in as the origin row. The state is
                    // value 2 only when the pointer has moved left of the start and below the
                    // origin row; otherwise it is value 1.
                    int graphZeroY = startY;
                    AxisY yAxis = m_zoomingInfo.StartingYAxis;
                    if (yAxis != null)
                    {
                        graphZeroY = (int)yAxis.ValueToCoordNonDPI(yAxis.m_dZoomOrigin);
                    }
                    m_zoomingInfo.ZoomState = (ZoomState)(Convert.ToInt32(currentX < startX && graphZeroY < currentY) + 1);
                }
            }
            else
            {
                // Horizontal, HorizontalAndVertical and AboutXAxisZoomOrigin all take their
                // direction from X movement alone.
                if (startX < currentX)
                {
                    m_zoomingInfo.ZoomState = ZoomState.ZoomingIn;
                }
                else if (currentX < startX)
                {
                    m_zoomingInfo.ZoomState = ZoomState.ZoomingOut;
                }
                else
                {
                    m_zoomingInfo.ZoomState = ZoomState.Idle;
                }
            }

            // These lines sort the start and current points into bounds, so dragging from
            // (300,200) to (100,250) gives MinX 100, MaxX 300, MinY 200, MaxY 250. The local
            // copies below are what each mode then edits.
            ChartTools.GetMinAndMaxFromValues(startX, currentX, out m_zoomingInfo.MinX, out m_zoomingInfo.MaxX);
            ChartTools.GetMinAndMaxFromValues(startY, currentY, out m_zoomingInfo.MinY, out m_zoomingInfo.MaxY);

            int minX = m_zoomingInfo.MinX;
            int maxX = m_zoomingInfo.MaxX;
            int minY = m_zoomingInfo.MinY;
            int maxY = m_zoomingInfo.MaxY;

            // ZoomCurrent is written only here, after the direction logic, which is why the origin
            // branch compares against currentX directly.
            m_zoomingInfo.ZoomCurrent.X = currentX;
            m_zoomingInfo.ZoomCurrent.Y = currentY;
            Action resetInformation = () =>
            {
                m_zoomingInfo.MinX = m_zoomingInfo.MinY = m_zoomingInfo.MaxX = m_zoomingInfo.MaxY = 0;
                m_zoomingInfo.ZoomState = ZoomState.Idle;
            };

            // abort if any require axis missing
            switch (zoomMode)
            {
                // Modes that build on both axes need both axes resolved. Any mode not listed is
                // treated as unusable and resets.
                case RectangleZoomMode.AboutXAxisZoomOrigin:
                case RectangleZoomMode.AboutYAxisZoomOrigin:
                case RectangleZoomMode.AboutXYZoomOrigin:
                case RectangleZoomMode.HorizontalAndVertical:
                    if (m_zoomingInfo.XAxis == null || m_zoomingInfo.StartingYAxis == null)
                    {
                        resetInformation();
                        return;
                    }
                    break;
                case RectangleZoomMode.Horizontal:
                    if (m_zoomingInfo.XAxis == null)
                    {
                        resetInformation();
                        return;
                    }
                    break;
                case RectangleZoomMode.Vertical:
                    if (m_zoomingInfo.StartingYAxis == null)
                    {
                        resetInformation();
                        return;
                    }
                    break;
                default:
                    resetInformation();
                    return;
            }

            // Without an aspect ratio, each mode shapes the sorted drag rectangle in its own way.
            // The origin modes replace one or both spans with spans centred on the axis zoom
            // origin.
            if (ratio == ViewAspectRatio.Off)
            {
                switch (zoomMode)
                {
                    case RectangleZoomMode.AboutXYZoomOrigin:
                    {
                        // Both spans become symmetric about their zoom origins. A false return
                        // means the origin lies outside the axis range while limiting is on, so no
                        // rectangle is shown.
                        if (!UpdateXMinMaxFromXCoordAndOrigin(currentX, limitInsideGraph, out minX, out maxX))
                        {
                            resetInformation();
                            return;
                        }
                        if (!UpdateYMinMaxFromYCoordAndOrigin(currentY, limitInsideGraph, out minY, out maxY))
                        {
                            resetInformation();
                            return;
                        }
                        break;
                    }

                    case RectangleZoomMode.AboutXAxisZoomOrigin:
                    {
                        if (!UpdateXMinMaxFromXCoordAndOrigin(currentX, limitInsideGraph, out minX, out maxX))
                        {
                            resetInformation();
                            return;
                        }
                        // The X span is centred on the origin. The Y span keeps the raw drag,
                        // limited to the Y axis area.
                        LimitYAxisMinMaxToAxisArea(limitInsideGraph, ref minY, ref maxY);
                        break;
                    }
                    
                    case RectangleZoomMode.AboutYAxisZoomOrigin:
                    {
                        if(!UpdateYMinMaxFromYCoordAndOrigin(currentY, limitInsideGraph, out minY, out maxY))
                        {
                            resetInformation();
                            return;
                        }
                        // The X span keeps the raw drag and is limited to the columns from
                        // m_iMarginLeft - 1 to the right plot edge only when limiting is
                        // requested.
                        if (limitInsideGraph)
                            ChartTools.LimitMinAndMaxToValues(m_iMarginLeft - 1, m_chart.m_iClientSizeW - m_iMarginRight - 1, ref minX, ref maxX);
                        break;
                    }

                    case RectangleZoomMode.Horizontal:
                    {
                        // Horizontal zoom always covers the full plot height, from just below the
                        // top margin to just above the bottom margin.
                        minY = m_iMarginTop + 1;
                        maxY = m_chart.m_iClientSizeH - m_iMarginBottom - 1;
                        if (limitInsideGraph)
                            ChartTools.LimitMinAndMaxToValues(m_iMarginLeft - 1, m_chart.m_iClientSizeW - m_iMarginRight - 1, ref minX, ref maxX);
                        break;
                    }

                    case RectangleZoomMode.Vertical:
                    {
                        // Vertical zoom always covers the full plot width. The Y span is still
                        // limited to the axis area.
                        minX = m_iMarginLeft - 1;
                        maxX = m_chart.m_iClientSizeW - m_iMarginRight - 1;
                        LimitYAxisMinMaxToAxisArea(limitInsideGraph, ref minY, ref maxY);                         
                        break;
                    }

                    case RectangleZoomMode.HorizontalAndVertical:
                    {
                        if (limitInsideGraph)
                        {
                            if (currentY < startY)
                            {
                                var height = maxY - minY;
                                maxY = startY;
                                minY = maxY - height;
                            }
                            ChartTools.LimitMinAndMaxToValues(m_iMarginLeft - 1, m_chart.m_iClientSizeW - m_iMarginRight - 1, ref minX, ref maxX);
                        }
                        LimitYAxisMinMaxToAxisArea(limitInsideGraph, ref minY, ref maxY);
                        break;
                    }
                    default:
                        resetInformation();
                        return;
                }
            }
            else
            {
                // The aspect-ratio path runs only when both configured axis indexes fall within
                // their lists. With an out-of-range index, the plain sorted drag rectangle is
                // stored unchanged.
                if (m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex < (m_listXAxes != null ? m_listXAxes.Count : 0) && m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex >= 0)
                {
                    if (m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex < (m_listYAxes != null ? m_listYAxes.Count : 0) && m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex >= 0)
                    {
                        double minXValue;
                        double minYValue;
                        double maxXValue;
                        double maxYValue;
                        AxisX xAxisRef = null;
                        AxisY yAxisRef = null;
                        // The pixel rectangle is converted to axis values fitted to the aspect
                        // ratio, together with the reference axes used. The values are then mapped
                        // back to pixels against those axes.
                        CalculateZoomRectValuesForAspectRatio(minX, minY, maxX, maxY, out minYValue, out maxYValue, out minXValue, out maxXValue, false, out xAxisRef, out yAxisRef);
                        // This default segment is the whole plot height inside the margins. It is
                        // used when no reference Y axis is returned.
                        float yAxisTop = m_iMarginTop + 1;
                        float yAxisHeight = m_chart.m_iClientSizeH - m_iMarginBottom - m_iMarginTop - 2;
                        if (yAxisRef != null)
                            yAxisRef.GetGraphSegmentTopAndHeight(out yAxisTop, out yAxisHeight);
                        PointFloat newMinCoords = ValueToCoordNonDPI(minXValue, minYValue, yAxisTop, yAxisHeight, xAxisRef, yAxisRef);
                        PointFloat newMaxCoords = ValueToCoordNonDPI(maxXValue, maxYValue, yAxisTop, yAxisHeight, xAxisRef, yAxisRef);
                        minX = (int)newMinCoords.X;
                        minY = (int)newMinCoords.Y;
                        maxX = (int)newMaxCoords.X;
                        maxY = (int)newMaxCoords.Y;
                    }
                }
            }

            // The results are written back only on success. Every early return above leaves the
            // zeroed, Idle state instead.
            m_zoomingInfo.MinX = minX;
            m_zoomingInfo.MinY = minY;
            m_zoomingInfo.MaxX = maxX;
            m_zoomingInfo.MaxY = maxY;
        }

        /// <summary>
        /// Limits a Y span to the area a zoom may cover. In a Layered layout the whole plot height
        /// is used, and only when limitInsideGraph is set. In other layouts the span is always
        /// limited to the starting Y axis's own segment, whatever the flag says, so StartingYAxis
        /// must be non-null there.
        /// </summary>
        private void LimitYAxisMinMaxToAxisArea(bool limitInsideGraph, ref int minY, ref int maxY)
        {
            if (m_axisLayout != null && m_axisLayout.m_YAxesLayout == YAxesLayout.Layered)
            {
                if (limitInsideGraph)
                    ChartTools.LimitMinAndMaxToValues(m_iMarginTop + 1, m_chart.m_iClientSizeH - m_iMarginBottom - 1, ref minY, ref maxY);
            }
            else
            {
                float areaTop;
                float areaHeight;
                m_zoomingInfo.StartingYAxis.GetGraphSegmentTopAndHeight(out areaTop, out areaHeight);
                ChartTools.LimitMinAndMaxToValues((int)areaTop, (int)(areaTop + areaHeight), ref minY, ref maxY);
            }
        }

        /// <summary>
        /// Produces an X pixel span symmetric about the X axis zoom origin, reaching as far from
        /// the origin as the pointer is. Example: with axis 0..10, origin 2 and pointer at value 7,
        /// the distance is 5. With limiting on, 2 - 5 falls below 0, so the distance shrinks to 2
        /// and the span becomes values 0..4. It returns false with a zero span when there is no X
        /// axis, or when limiting is on and the origin lies outside the axis range.
        /// </summary>
        private bool UpdateXMinMaxFromXCoordAndOrigin(int mouseX, bool bLimitInsidexGraph, out int minX, out int maxX)
        {
            AxisX xAxis = m_zoomingInfo.XAxis;
            if (xAxis == null)
            {
                minX = maxX = 0;
                return false;
            }

            double valueAtMouseX;
            xAxis.CoordToValueNonDPI(mouseX, out valueAtMouseX, false);
            double valueDifference = Math.Abs(valueAtMouseX - xAxis.m_dZoomOrigin);

            if (bLimitInsidexGraph)
            {
                if (xAxis.m_dZoomOrigin < xAxis.m_dMinimum || xAxis.m_dMaximum < xAxis.m_dZoomOrigin)// zoomOrigin is outside the axis range
                {
                    minX = maxX = 0;
                    return false;
                }

                // Each end is checked on its own. The distance only ever shrinks, so after both
                // checks the span fits inside the axis range on both sides.
                if (xAxis.m_dZoomOrigin - valueDifference < xAxis.m_dMinimum)
                    valueDifference = xAxis.m_dZoomOrigin - xAxis.m_dMinimum;
                if (xAxis.m_dMaximum < xAxis.m_dZoomOrigin + valueDifference)
                    valueDifference = xAxis.m_dMaximum - xAxis.m_dZoomOrigin;
            }
            minX = (int)xAxis.ValueToCoordNonDPI(xAxis.m_dZoomOrigin - valueDifference, false);
            maxX = (int)xAxis.ValueToCoordNonDPI(xAxis.m_dZoomOrigin + valueDifference, false);
            // The pixels are sorted because the axis can map the smaller value to the larger
            // pixel. Sorting keeps minX at or below maxX for either axis direction.
            ChartTools.GetMinAndMaxFromValues(minX, maxX, out minX, out maxX);
            return true;
        }

        /// <summary>
        /// This is the Y counterpart of the X routine and uses StartingYAxis without a null check,
        /// so callers must have confirmed the axis first. Limiting applies for any non-Layered
        /// layout, and for a Layered layout only when the flag is set. With no axis layout at all,
        /// the span is never limited.
        /// </summary>
        private bool UpdateYMinMaxFromYCoordAndOrigin(int mouseY, bool bLimitInsidexGraph, out int minY, out int maxY)
        {
            AxisY yAxis = m_zoomingInfo.StartingYAxis;
            double valueAtMouseY;
            yAxis.CoordToValueNonDPI(mouseY, out valueAtMouseY);
            double valueDifference = valueAtMouseY - yAxis.m_dZoomOrigin;
            if (valueDifference < 0)
                valueDifference = -valueDifference;

            double newMinValue = yAxis.m_dMinimum;
            double newMaxValue = yAxis.m_dMaximum;
			
			
			if((m_axisLayout != null && (m_axisLayout.m_YAxesLayout == YAxesLayout.Layered) & bLimitInsidexGraph) || (m_axisLayout != null && (m_axisLayout.m_YAxesLayout != YAxesLayout.Layered)))
            {
                if (yAxis.m_dZoomOrigin < yAxis.m_dMinimum || yAxis.m_dMaximum < yAxis.m_dZoomOrigin)// zoomOrigin is out of axis range
                {
                    minY = maxY = 0;
                    return false;
                }
                valueDifference = yAxis.m_dZoomOrigin - valueAtMouseY;
                if (valueDifference < 0)
                    valueDifference = -valueDifference;
                // When the lower end would pass the axis minimum, the span is pinned to the
                // minimum and mirrored above the origin. Example: axis 0..10, origin 2, distance 5
                // gives values 0..4.
                if (yAxis.m_dZoomOrigin - valueDifference < yAxis.m_dMinimum)
                {
                    newMinValue = yAxis.m_dMinimum;
                    newMaxValue = yAxis.m_dZoomOrigin + (yAxis.m_dZoomOrigin - yAxis.m_dMinimum);
                }
                else
                {
                    newMinValue = yAxis.m_dZoomOrigin - valueDifference;
                    newMaxValue = yAxis.m_dZoomOrigin + valueDifference;
                }

                // When the upper end passes the maximum, it is pinned there and mirrored below the
                // origin. Example: axis 0..10, origin 8, distance 5 first gives 3..13, then
                // becomes 6..10.
                if (yAxis.m_dMaximum < newMaxValue)
                {
                    valueDifference = newMaxValue - yAxis.m_dMaximum;
                    newMaxValue = yAxis.m_dMaximum;
                    newMinValue = yAxis.m_dZoomOrigin - (newMaxValue - yAxis.m_dZoomOrigin);
                }
            }
            else
            {
                newMinValue = yAxis.m_dZoomOrigin - valueDifference;
                newMaxValue = yAxis.m_dZoomOrigin + valueDifference;
            }
            // As in the X routine, the pixels are sorted so minY is at or below maxY whichever way
            // the axis runs.
            minY = (int)yAxis.ValueToCoordNonDPI(newMinValue);
            maxY = (int)yAxis.ValueToCoordNonDPI(newMaxValue);
            ChartTools.GetMinAndMaxFromValues(minY, maxY, out minY, out maxY);
            return true;
        }

        /// <summary>
        /// Stretches a pixel rectangle so that its width-to-height ratio matches the plot's own
        /// ratio. It does nothing unless an aspect ratio is configured.
        /// </summary>
        private void AdjustMinMaxCoordinatesByAspectRatio(int mouseDownX, int mouseDownY, int mouseX, int mouseY, ref int minX, ref int maxX, ref int minY, ref int maxY)
        {
            // no aspect ratio
            if (m_zoomPanOptions == null || m_zoomPanOptions.m_aspectRatio == null || m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off)
                return;

			// The plot size excludes the margins and one pixel on each side. It sets the target
			// ratio and the size limits used below.
			double plotWidth = m_chart.m_iClientSizeW - m_iMarginLeft - m_iMarginRight - 2;
			double plotHeight = m_chart.m_iClientSizeH - m_iMarginTop - m_iMarginBottom - 2;

            AxisX xAxisRef = m_listXAxes[m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex];
            AxisY yAxisRef = m_listYAxes[m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex];						
            double asistRatio = plotWidth / plotHeight;
			
			double rangeX = maxX - minX;// amount of pixels
			double rangeY = maxY - minY;// amount of pixels
			
			// The shorter side grows to match the ratio, and the rectangle never shrinks here.
			// Example: for an 800x400 plot the ratio is 2. A 100x80 drag has 100 < 160, so the
			// width becomes 160 and the height stays 80.
			if (rangeX < rangeY * asistRatio)
            {
				rangeX = rangeY*asistRatio;
            }
            else
            {
                rangeY = rangeX/asistRatio;
            }

            // If either range is still larger than the plot, both ranges are scaled down by the
            // same factor, so the ratio is kept while the size fits.
            if (m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph == true)
            {
                if (plotWidth < rangeX)
                {
                    double ratioDisplayCoordToPixel = plotWidth / rangeX;
                    rangeX = plotWidth;
                    rangeY = rangeY * ratioDisplayCoordToPixel;
                }

                if (plotHeight < rangeY)
                {
                    double ratioDisplayCoordToPixel = plotHeight / rangeY;
                    rangeY = plotHeight;
                    rangeX *= ratioDisplayCoordToPixel;
                }

            }

	        // In about-origin mode the rectangle is centred on the mouse-down point. Otherwise it
	        // keeps the mouse-down point as one corner and extends toward the pointer on each
	        // axis.
	        if (m_zoomPanOptions.m_bRectangleZoomAboutOrigin == true)
	        {
		        minX = mouseDownX - (int)(rangeX/2.0);
                maxX = minX + (int) rangeX;
		        minY = mouseDownY - (int)(rangeY/2.0);
                maxY = minY + (int)rangeY;
			}
			else
			{
				if (mouseDownX < mouseX)
                {
					minX = mouseDownX;
					maxX = minX + (int)rangeX;		
				}
                else
                {
					minX = mouseDownX - (int)rangeX;		
					maxX = mouseDownX;
				}

				if (mouseDownY < mouseY)
                {
					minY = mouseDownY;
					maxY = minY + (int)rangeY;
				}
                else
                {
					minY = mouseDownY - (int)rangeY;		
					maxY = mouseDownY;
				}
			}
			
			if(m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph)// prevents rectangle edges from going outside the graph
			{
				// In centred mode, an edge that leaves the graph is pinned to the graph border.
				// The rectangle is then rebuilt symmetrically about the mouse-down point, with the
				// other half-size derived through the ratio. Later checks can shrink it again.
				if(ZoomPanOptions.m_bRectangleZoomAboutOrigin == true)
				{
					if(minX < m_iMarginLeft - 1)// minX outside area!
					{
						minX = m_iMarginLeft - 1;
						int deltaX = (mouseDownX - minX);
						maxX = mouseDownX + deltaX;
						int deltaY = (int)(deltaX / asistRatio);
						minY = mouseDownY - deltaY;
						maxY = mouseDownY + deltaY;
					}

					if(m_chart.m_iClientSizeW - m_iMarginRight - 1 < maxX)// maxX outside area!
					{
						maxX = m_chart.m_iClientSizeW - m_iMarginRight - 1;
						int deltaX = (maxX - mouseDownX);
						minX = mouseDownX - deltaX;
						int deltaY = (int)(deltaX / asistRatio);
						minY = mouseDownY - deltaY;
						maxY = mouseDownY + deltaY;
					}

					if(minY < m_iMarginTop + 1)// minY outside area
					{
						minY = m_iMarginTop + 1;
						int deltaY = (mouseDownY - minY);
						maxY = mouseDownY + deltaY;
						int deltaX = (int)(deltaY * asistRatio);
						minX = mouseDownX - deltaX;
						maxX = mouseDownX + deltaX;
					}

					if(m_chart.m_iClientSizeH - m_iMarginBottom - 1 < maxY)// maxY outside area
					{
						maxY = m_chart.m_iClientSizeH - m_iMarginBottom - 1;
						int deltaY = (maxY - mouseDownY);
						minY = mouseDownY - deltaY;
						int deltaX = (int)(deltaY * asistRatio);
						minX = mouseDownX - deltaX;
						maxX = mouseDownX + deltaX;				
					}
				}
				else
				{
					// In anchored mode, a pinned left edge makes the mouse-down point the right
					// edge. The height is recomputed from the new width and placed above or below
					// the mouse-down row, following the pointer.
					if(minX < m_iMarginLeft - 1)// minX outside area!
					{
						minX = m_iMarginLeft - 1;
						maxX = mouseDownX;
						rangeX = maxX - minX;

						if(mouseY < mouseDownY)
                        {
							maxY = mouseDownY;
							minY = maxY - (int)(rangeX / asistRatio);
							rangeY = maxY - minY;
						}
                        else
                        {
							minY = mouseDownY;
							maxY = minY + (int)(rangeX / asistRatio);
							rangeY = maxY - minY;						
						}
					}

					// A pinned top edge takes the lower of the mouse-down and pointer rows as its
					// bottom. The width is rebuilt from the new height and extends left or right
					// of the mouse-down column, following the pointer.
					if( minY < m_iMarginTop + 1) // minY outside area!
					{
						minY = m_iMarginTop + 1;
						if(mouseY < mouseDownY)
							maxY = mouseDownY;
						else
							maxY = mouseY;

						rangeY = maxY - minY;
						if(mouseX < mouseDownX)
                        {
							maxX = mouseDownX;
							minX = maxX - (int)(rangeY * asistRatio);				
							rangeX = maxX - minX;
						}
                        else
                        {
							minX = mouseDownX; 
							maxX = minX + (int)(rangeY * asistRatio);
							rangeX = maxX - minX;
						}
					}

					// A pinned right edge makes the mouse-down point the left edge, and the height
					// is rebuilt from the narrowed width.
					if(m_chart.m_iClientSizeW - m_iMarginRight - 1 < maxX)// maxX outside area
					{
						maxX = m_chart.m_iClientSizeW - m_iMarginRight - 1;
						minX = mouseDownX;
						rangeX = maxX - minX;

						if(mouseY < mouseDownY)
                        {
							maxY = mouseDownY;
							minY = (int)(maxY - rangeX / asistRatio);
						}
                        else
                        {
							minY = mouseDownY;
							maxY = (int)(minY + rangeX / asistRatio);
						}
						rangeY = maxY - minY;
					}

					// A pinned bottom edge takes the upper of the two rows as its top, and the
					// width is rebuilt from the new height on the pointer's side.
					if(m_chart.m_iClientSizeH - m_iMarginBottom - 1 < maxY)// maxY outside area
					{
						maxY = m_chart.m_iClientSizeH - m_iMarginBottom - 1;
						if(mouseDownY < mouseY)
							minY = mouseDownY;
						else
							minY = mouseY;
						rangeY = maxY - minY;

						if(mouseDownX < mouseX)
                        {
							minX = mouseDownX;
							maxX = (int)(minX + rangeY * asistRatio);
						}
                        else
                        {
							maxX = mouseDownX;
							minX = (int)(maxX - rangeY * asistRatio);
						}
					}
				}
			}
        }

        /// <summary>
        /// Turns a finished drag into the pixel rectangle to zoom to, shaped by the rectangle zoom
        /// mode. The return value is true when the drag ended at or left of its start X, and this
        /// is set only in HorizontalAndVertical and Horizontal modes; every other mode returns
        /// false. m_zoomPanOptions and m_axisLayout are dereferenced without checks.
        /// </summary>
        protected bool CalculateMinMaxCoordinatesFromUserInteractiveDeviceLocation(int startX, int stopX, int startY, int stopY, out int minX, out int maxX, out int minY, out int maxY)
		{		   
			bool inverted = false;
			int graphTop = m_iMarginTop + 1;
			int graphBottom = m_chart.m_iClientSizeH - m_iMarginBottom - 1;
			int graphLeft = m_iMarginLeft + 1;
			int graphRight = m_chart.m_iClientSizeW - m_iMarginRight - 1;

            AxisY yAxis = null;
			// Only the modes that search for a Y axis at startY fill yAxis. That axis later limits
			// the rectangle to its segment.
			if(m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.HorizontalAndVertical)
			{
				ChartTools.GetMinAndMaxFromValues(startX, stopX, out minX, out maxX);
				inverted = stopX <= startX;// Did mouse go down or up?

                ChartTools.GetMinAndMaxFromValues(startY, stopY, out minY, out maxY);
                yAxis = GetFirstVisibleZoomableYAxis(startY);
            }
			else if(m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.Horizontal)
            {
                ChartTools.GetMinAndMaxFromValues(startX, stopX, out minX, out maxX);
                inverted = stopX <= startX;// Did mouse go down or up?
                // Horizontal zoom spans from the top margin row to just above the bottom margin,
                // whatever the vertical drag was.
                minY = m_iMarginTop;
                maxY = m_chart.m_iClientSizeH - m_iMarginBottom - 1;
                
            }
            else if(m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.Vertical)
            {
                ChartTools.GetMinAndMaxFromValues(startY, stopY, out minY, out maxY);
                yAxis = GetFirstVisibleZoomableYAxis(startY);
                // With no zoomable Y axis under the start point, the span collapses to zero
                // height.
                if (yAxis == null)
                    maxY = minY;
                minX = m_iMarginLeft;
                maxX = m_chart.m_iClientSizeW - m_iMarginRight - 1;
            }
			else if(m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.AboutXYZoomOrigin)
			{
			    // Both spans are mirrored about their zoom-origin pixels using only the stop
			    // point, so the start point matters only for choosing the Y axis.
			    UpdateXRange(startX, stopX, out minX, out maxX);
                UpdateYRange(startY, stopY, out minY, out maxY, out yAxis);
            }
			else if(m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.AboutXAxisZoomOrigin)
			{
                UpdateXRange(startX, stopX, out minX, out maxX);
                ChartTools.GetMinAndMaxFromValues(startY, stopY, out minY, out maxY);
			}
			else if(m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.AboutYAxisZoomOrigin)
			{
				UpdateYRange(startY, stopY, out minY, out maxY, out yAxis);
                ChartTools.GetMinAndMaxFromValues(startX, stopX, out minX, out maxX);
            }

            else
            {
                ChartTools.GetMinAndMaxFromValues(startX, stopX, out minX, out maxX);
                ChartTools.GetMinAndMaxFromValues(startY, stopY, out minY, out maxY);
            }

            // In stacked, non-Layered layouts the rectangle is kept within the segment of the Y
            // axis found at the start point.
            if(m_axisLayout.m_YAxesLayout != YAxesLayout.Layered && yAxis != null)
            {
                float top;
                float height;
                yAxis.GetGraphSegmentTopAndHeight(out top, out height);
                if (minY < top)
                    minY = (int)top;
                if(top+height < maxY)
                    maxY = (int)(top+height);
            }

			// These bounds run from m_iMarginLeft + 1 to the last column before the right margin,
			// and from the row after the top margin to the row before the bottom margin.
			if(m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph)// prevents rectangle edges from going outside the graph
			{
				if(minX < graphLeft)// minX outside graph area
					minX = graphLeft;
				if(graphRight < maxX)// maxX outside graph area
					maxX = graphRight;

				if(minY < graphTop)// minY outside graph area
					minY = graphTop;
				if(graphBottom < maxY)// maxY outside graph area
					maxY = graphBottom;
			}

			return inverted;
		}

        /// <summary>
        /// Mirrors stopX about the zoom origin's pixel on the first zoomable X axis, so the
        /// rectangle is centred on that origin. Example: with the origin at pixel 300, a stop at
        /// 250 gives 250..350, and a stop at 400 gives 200 and 400 after the swap. With no axis,
        /// the plain sorted drag is used.
        /// </summary>
        private void UpdateXRange(int startX, int stopX, out int minX, out int maxX)
        {
            AxisX xAxis = GetFirstVisibleZoomableXAxis();
            if (xAxis != null)
            {
                // Like the Y version, this uses ValueToCoordNonDPI.
                int zoomOriginCoord = (int)xAxis.ValueToCoordNonDPI(xAxis.m_dZoomOrigin);
                minX = stopX;
                int minXDistance = zoomOriginCoord - minX;
                maxX = zoomOriginCoord + minXDistance;
                if (maxX < minX)
                {
                    int temp = maxX;
                    maxX = minX;
                    minX = temp;
                }
            }
            else
            {
                ChartTools.GetMinAndMaxFromValues(startX, stopX, out minX, out maxX);
            }
        }

        /// <summary>
        /// This is the Y version of UpdateXRange. It picks the axis by startY, mirrors stopY about
        /// that axis's origin pixel, and returns the axis so the caller can limit the rectangle to
        /// its segment.
        /// </summary>
        private void UpdateYRange(int startY, int stopY, out int minY, out int maxY, out AxisY yAxisRelated)
        {
            yAxisRelated = GetFirstVisibleZoomableYAxis(startY);
            if (yAxisRelated != null)
            {
                int zoomOriginCoord = (int)yAxisRelated.ValueToCoordNonDPI(yAxisRelated.m_dZoomOrigin);
                minY = stopY;
                int minYDistance = zoomOriginCoord - minY;
                maxY = zoomOriginCoord + minYDistance;
                if (maxY < minY)
                {
                    int temp = maxY;
                    maxY = minY;
                    minY = temp;
                }
            }
            else
            {
                ChartTools.GetMinAndMaxFromValues(startY, stopY, out minY, out maxY);
            }
        }

        /// <summary>
        /// Returns the first X axis that has zooming enabled and is visible. If none is visible, it
        /// falls back to the first zoom-enabled hidden axis. It returns null when the list is null
        /// or has no zoom-enabled axis.
        /// </summary>
        private AxisX GetFirstVisibleZoomableXAxis()
        {
            AxisX returnAxis = null;

            foreach (AxisX axis in m_listXAxes ?? EmptyList<AxisX>.Value)
            {
                if (axis.m_bZoomingEnabled)
                {
                    if (axis.m_bVisible)
                    {
                        return axis;
                    }
                    if (returnAxis == null)
                        returnAxis = axis;
                }
            }
            return returnAxis;
        }

        /// <summary>
        /// With a Layered layout this picks axes the same way as the X version, and y is ignored.
        /// Otherwise it returns the first zoom-enabled axis whose graph segment contains y,
        /// regardless of visibility. In that case returnAxis is never set, so a miss yields null.
        /// m_axisLayout must be non-null once any axis has zooming enabled.
        /// </summary>
        private AxisY GetFirstVisibleZoomableYAxis(int y)
        {
            AxisY returnAxis = null;

            foreach (AxisY axis in m_listYAxes ?? EmptyList<AxisY>.Value)
            {
                if (axis.m_bZoomingEnabled)
                {
                    if (m_axisLayout.m_YAxesLayout == YAxesLayout.Layered)
                    {
                        if (axis.m_bVisible)
                        {
                            return axis;
                        }

                        if (returnAxis == null)
                            returnAxis = axis;
                    }
                    else
                    {
                        float graphSegmentTop;
                        float graphSegmentHeight;
                        axis.GetGraphSegmentTopAndHeight(out graphSegmentTop, out graphSegmentHeight);
                        if (graphSegmentTop <= y && y <= graphSegmentTop + graphSegmentHeight)
                        {
                            return axis;
                        }
                    }
                }
            }
            return returnAxis;
        }

        /// <summary>
        /// Forwards a title hover change to the legend box at the series' own legend box index. It
        /// does nothing for a null series or when there are no legend boxes.
        /// </summary>
        private void RaiseSeriesTitleMouseOverOnOffEvent(bool bCurrentMoveOverTitle, SeriesBaseXY series)
        {
            if (series != null)
            {
                if (m_listLegendBoxes != null && 0 < m_listLegendBoxes.Count)
                {
                    m_listLegendBoxes[series.m_iLegendBoxIndex].RaiseSeriesTitleDeviceMoveOverOnOff(bCurrentMoveOverTitle, series);
                }
            }
        }

        /// <summary>
        /// Clamps a pointer position into the plot area and reports through the out flags which
        /// edges it was pushed to. Example: with m_iMarginLeft 50, an X of 30 becomes 51 and
        /// limitLeft is set.
        /// </summary>
        private void AdjustMouseCoordinatesInsideGraph(ref int iMouseX, ref int iMouseY, out bool limitLeft, out bool limitRight, out bool limitTop, out bool limitBottom)
        {
            limitLeft = limitRight = limitTop = limitBottom = false;

            // Check if MouseCoordinates are inside graphic area. If not then move coordinates to edge. Needed for dragging with mouse.
            if (iMouseX < (m_iMarginLeft + 1))
            {
                iMouseX = (m_iMarginLeft + 1);
                limitLeft = true;
            }

            if (iMouseY < (m_iMarginTop + 1))
            {
                iMouseY = (m_iMarginTop + 1);
                limitTop = true;
            }

            // The right and bottom limits are one pixel inside the far margins, matching the left
            // and top limits, which are one pixel past the near margins.
            int c_iMaxPlotSizeW = m_chart.m_iClientSizeW - m_iMarginRight;
            int c_iMaxPlotSizeH = m_chart.m_iClientSizeH - m_iMarginBottom;

            if ((c_iMaxPlotSizeW - 1) < iMouseX)
            {
                iMouseX = (c_iMaxPlotSizeW - 1);
                limitRight = true;
            }

            if ((c_iMaxPlotSizeH - 1) < iMouseY)
            {
                iMouseY = (c_iMaxPlotSizeH - 1);
                limitBottom = true;
            }
        }

        /// <summary>
        /// Updates hover and interaction state when the pointer is over a band's resize edge. The
        /// band takes over as the moused object when nothing else holds it, when it is already
        /// resizing, or when the pointer is on its resize edge.
        /// </summary>
        private void HandleBandResize(List<SeriesBaseXY> listHitSeries, Band bandResize, SeriesBaseXY seriesFirst, UserInteractiveObject.InteractionState nonIdleState)
        {
            if (m_mousedObject.Item == null || bandResize.m_interactionState == UserInteractiveObject.InteractionState.Resize || bandResize.m_bMouseOverResizeEdge)
            {
                // A series that was moused before the band took over is added to the hit list, so
                // the loop below returns it to idle.
                if (m_mousedObject.Item != bandResize && m_mousedObject.Item is SeriesBaseXY && !listHitSeries.Contains(m_mousedObject.Item as SeriesBaseXY))
                {
                    listHitSeries.Add(m_mousedObject.Item as SeriesBaseXY);
                }
                m_mousedObject.Item = bandResize;
            }

            // Every hit series except the previously moused object is set idle, and any band among
            // them loses its resize-edge hover flag.
            foreach (SeriesBaseXY series in listHitSeries)
            {
                if (series != m_prevMousedObject)
                {
                    SetInteractiveObjectToIdle(series);
                    if (series is Band)
                        (series as Band).m_bMouseOverResizeEdge = false;
                }
            }

            // The first hit series, unless it is the resizing band or the previous moused object,
            // is set idle. If its previous state was not Idle, that state is replaced with
            // nonIdleState.
            if (seriesFirst != bandResize && seriesFirst != m_prevMousedObject)
            {
                SetInteractiveObjectToIdle(seriesFirst);
                if (seriesFirst.m_enumPrevState != UserInteractiveObject.InteractionState.Idle)
                    seriesFirst.m_enumPrevState = nonIdleState;
            }
        }
        #endregion Private Methods
    }
}
