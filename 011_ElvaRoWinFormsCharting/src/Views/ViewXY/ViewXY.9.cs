/*
 * Turns a pointer position and a zoom factor into new minimum and maximum values for the view's X
 * and Y axes, and maps chart values to pixel positions for drawing. SetRelativeZoomPanTarget
 * stages the new ranges in each axis's changing minimum and maximum, then applies them together
 * through ExceptionSafeSetAxesMinMax and sets m_iDraw to a full redraw, which Draw clears again.
 * The mapping methods share one convention: X runs across the plot between the left and right
 * margins, or across the panning frame when there is one. Y runs up from the bottom pixel row of a
 * segment, or down from its top when the axis is reversed. Linear axes use a pixels-per-value
 * factor, while logarithmic axes use each axis's CalculateCoordinate and its visible coordinate
 * range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views.ViewXY.Sections;
using ElvaRo.WinForms.Charting.Cursors;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.RenderingEngine;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    public partial class ViewXY : View2D
    {
        /// <summary>
        /// Zooms about the pixel 'arrow' by zoomFactor, where 2 halves the visible span and 0.5
        /// doubles it. xMode and yMode choose which axis directions change, segmentYZoom limits the
        /// Y zoom to the segment under the pointer, and yAxisFirst is passed on to
        /// ExceptionSafeSetAxesMinMax. Nothing happens unless the pointer is strictly inside the
        /// margins.
        /// </summary>
        internal void SetRelativeZoomPanTarget(PointInt arrow, double zoomFactor, bool xMode, bool yMode, bool segmentYZoom, bool yAxisFirst)
        {
            // Used both as a one-pixel correction in the X right-hand distance and in the Y height
            // denominators, which run from the first to the last pixel row.
            const int tOne = 1;
            if (m_graphSegmentInfo == null) return;
            // Refreshes axis references first, so the scale and segment data read below belong to
            // the current axis lists.
            UpdateAxisReferences(m_listXAxes, m_listYAxes);
            bool tZoomApplied = false;


            // Strict comparisons, so a pointer lying exactly on a margin edge is ignored.
            if (arrow.X > m_iMarginLeft && arrow.X < m_graphSegmentInfo.m_width - m_iMarginRight && arrow.Y > m_iMarginTop && arrow.Y < m_graphSegmentInfo.m_height - m_iMarginBottom)
            {
                // Every step below divides a span by zoomFactor, so the clamp caps one step at a
                // 1000-times wider range and prevents division by zero or a negative value.
                if (zoomFactor < 0.001)
                {
                    zoomFactor = 0.001;
                }

                // Marks a render-affecting update as in progress while the ranges change. The
                // matching decrement under the same lock comes after the ranges have been applied.
                lock (m_graphSegmentInfo.m_lockRender)
                {
                    m_graphSegmentInfo.m_iRenderingInProgress++;
                }

                tZoomApplied = true;

                #region xMode

                if (xMode)
                {
                    foreach (var xa in m_listXAxes ?? Enumerable.Empty<AxisX>())
                    {
                        if (xa.m_bZoomingEnabled)
                        {
                            // Starts from the current range, so an axis whose new value cannot be
                            // computed (NaN) keeps its range when the changes are applied.
                            xa.m_dChangingMinimum = xa.m_dMinimum;
                            xa.m_dChangingMaximum = xa.m_dMaximum;

                            //Check is the coordinate within x-axis segment.
                            var segmentHolder = xa.AxisSegmentFromPixel(arrow.X, arrow.Y, 0, false);

                            // A null segment means the pointer is outside this axis's segment, and
                            // the axis is left as it is.
                            if (segmentHolder != null)
                            {
                                if (xa.m_scaleType == ScaleType.Linear)
                                {
                                    double newZoomTarget = 0;
                                    // The value under the pointer is the zoom anchor. After a
                                    // linear zoom it stays at the same relative position across
                                    // the plot.
                                    xa.FindValue(arrow.X, out newZoomTarget, false);

                                    if (!double.IsNaN(newZoomTarget))
                                    {
                                        // Pixel width of the XY graph area. relLeftPix and
                                        // relRightPix split it at the pointer, with one pixel
                                        // taken off the right side.
                                        int totalWidth = m_graphSegmentInfo.m_width - m_graphSegmentInfo.m_xyGraphLeft - m_graphSegmentInfo.m_yGraphsRight;
                                        int relLeftPix = arrow.X - m_graphSegmentInfo.m_xyGraphLeft;
                                        int relRightPix = m_graphSegmentInfo.m_width - m_graphSegmentInfo.m_yGraphsRight - arrow.X - tOne;

                                        // With a panning frame, the zoom is done in pixels and the
                                        // frame edges are converted back to values. Example:
                                        // totalWidth 400, relLeftPix 100, relRightPix 299, arrow.X
                                        // 150, zoomFactor 2 gives sideChange 200, absLeftPix
                                        // 150-50=100 and absRightPix 150+149.5, truncated to 299.
                                        if (xa.UsesPanningFrame())
                                        {
                                            double sideChange = 1.0 / zoomFactor * totalWidth;
                                            int absLeftPix = (int)(arrow.X - (sideChange * relLeftPix / totalWidth));
                                            int absRightPix = (int)(arrow.X + (sideChange * relRightPix / totalWidth));
                                            double absLeftVal = xa.CoordToValue(absLeftPix);
                                            double absRightVal = xa.CoordToValue(absRightPix);

                                            if (!(double.IsNaN(absLeftVal) || double.IsNaN(absRightVal)))
                                            {
                                                // CoordToValue gives the larger value on the left
                                                // for a reversed axis, so the two values are ordered
                                                // here so that the minimum is always the smaller
                                                // one.
                                                if (absLeftVal < absRightVal)
                                                {
                                                    xa.m_dChangingMinimum = absLeftVal;
                                                    xa.m_dChangingMaximum = absRightVal;
                                                }
                                                else
                                                {
                                                    xa.m_dChangingMinimum = absRightVal;
                                                    xa.m_dChangingMaximum = absLeftVal;
                                                }
                                            }
                                        }

                                        else
                                        {
                                            // Despite its name, valPerPix is the new value span,
                                            // the old range divided by zoomFactor. It is shared
                                            // out to each side of the anchor in proportion to the
                                            // pixel distances.
                                            double totalValRange = xa.m_dMaximum - xa.m_dMinimum;
                                            double valPerPix = 1.0 / zoomFactor * totalValRange;

                                            // Example: range 0..100, zoomFactor 2 gives a span of
                                            // 50. With the anchor at 25 and 100 of 400 pixels to
                                            // its left, the minimum is 25-12.5=12.5 and the
                                            // maximum is 25+50*299/400=62.375. A reversed axis
                                            // grows its values to the left, so the two distances
                                            // swap.
                                            if (!xa.m_bReversed)
                                            {
                                                xa.m_dChangingMinimum = newZoomTarget - valPerPix * relLeftPix / totalWidth;
                                                xa.m_dChangingMaximum = newZoomTarget + valPerPix * relRightPix / totalWidth;
                                            }
                                            else
                                            {
                                                xa.m_dChangingMinimum = newZoomTarget - valPerPix * relRightPix / totalWidth;
                                                xa.m_dChangingMaximum = newZoomTarget + valPerPix * relLeftPix / totalWidth;
                                            }
                                        }
                                    }
                                }
                                else //if logarithmic
                                {
                                    // A logarithmic axis is zoomed in pixel space, which is linear
                                    // in log value. Each side's pixel distance is divided by
                                    // zoomFactor, and the values at the resulting pixels become
                                    // the new limits.
                                    int relLeftPix = arrow.X - m_graphSegmentInfo.m_xyGraphLeft;
                                    int relRightPix = m_graphSegmentInfo.m_width - m_graphSegmentInfo.m_yGraphsRight - arrow.X;

                                    double leftPxSize = 1.0 / zoomFactor * relLeftPix;
                                    double rightPxSize = 1.0 / zoomFactor * relRightPix;


                                    double leftVal = 0;
                                    double rightVal = 0;

                                    // The pixel offsets are truncated to whole pixels before
                                    // lookup, so the new limits snap to pixel boundaries.
                                    xa.FindValue(arrow.X - (int)leftPxSize, out leftVal, false);
                                    xa.FindValue(arrow.X + (int)rightPxSize, out rightVal, false);

                                    if (!double.IsNaN(leftVal) && !double.IsNaN(rightVal))
                                    {
                                        // A reversed axis has its larger value on the left, so the
                                        // two values swap roles as minimum and maximum.
                                        if (!xa.m_bReversed)
                                        {
                                            xa.m_dChangingMinimum = leftVal;
                                            xa.m_dChangingMaximum = rightVal;
                                        }
                                        else
                                        {
                                            xa.m_dChangingMinimum = rightVal;
                                            xa.m_dChangingMaximum = leftVal;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion

                #region yMode


                if (yMode)
                {
                    // With several Y axes in a stacked or segmented layout, and no Alt override
                    // (Alt disabled or not held) or segment-only request, every zoom-enabled Y
                    // axis zooms about its own centre, not about the pointer. Otherwise only the
                    // axes in the segment under the pointer zoom, anchored at the pointer.
                    if ((!m_zoomPanOptions.m_bAltEnabled || (m_graphSegmentInfo.GetHeldKeys() & KeyModifiers.Alt) == 0) && (m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked || m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented) && !segmentYZoom && (m_listYAxes != null ? m_listYAxes.Count : 0) > 1)
                    {
                        foreach (var ya in m_listYAxes ?? Enumerable.Empty<AxisY>())
                        {
                            if (ya.m_bZoomingEnabled)
                            {
                                if (ya.m_scaleType == ScaleType.Linear)
                                {
                                    // Example: range 0..100, zoomFactor 4 gives middle 50 and a
                                    // half span of 12.5, so the new range is 37.5..62.5.
                                    double middleVal = (ya.m_dMinimum + ya.m_dMaximum) / 2;
                                    double valuesOnSide = (ya.m_dMaximum - ya.m_dMinimum) / zoomFactor / 2;
                                    ya.m_dChangingMinimum = middleVal - valuesOnSide;
                                    ya.m_dChangingMaximum = middleVal + valuesOnSide;
                                }
                                else
                                {
                                    // A logarithmic axis is zoomed about the pixel midpoint of its
                                    // range, keeping its log-space centre. radius is half the
                                    // pixel span divided by zoomFactor.
                                    float center;
                                    float lessCoordinate = ya.ValueToCoord(ya.m_dMinimum, true);
                                    float moreCoordinate = ya.ValueToCoord(ya.m_dMaximum, true);
                                    center = (lessCoordinate + moreCoordinate) / 2.0f;

                                    float radius = (float)(Math.Abs((moreCoordinate - lessCoordinate) / 2.0f) / zoomFactor);


                                    // Screen Y grows downward, so on a normal axis the minimum
                                    // lies below the centre (center+radius). On a reversed axis it
                                    // lies above. lessCoordinate always ends up as the minimum's
                                    // pixel.
                                    if (ya.m_bReversed)
                                    {
                                        lessCoordinate = center - radius;
                                        moreCoordinate = center + radius;
                                    }
                                    else
                                    {
                                        lessCoordinate = center + radius;
                                        moreCoordinate = center - radius;
                                    }

                                    double majorVal, minorVal;
                                    ya.CoordToValue(lessCoordinate, out majorVal, true);
                                    ya.CoordToValue(moreCoordinate, out minorVal, true);
                                    ya.m_dChangingMinimum = majorVal;
                                    ya.m_dChangingMaximum = minorVal;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Scans the segment bounds held in nvjlv. Its top and bottom are included
                        // in the hit test, so a pointer on a boundary shared by two segments zooms
                        // both.
                        for (int iGraphSegment = 0; iGraphSegment < nvjlv.SegmentCount; iGraphSegment++)
                        {
                            float segTop = nvjlv.SegmentTops[iGraphSegment];
                            float segmentCurrentHeight = nvjlv.SegmentBottoms[iGraphSegment] - segTop;

                            if (!(arrow.Y < segTop || arrow.Y > nvjlv.SegmentBottoms[iGraphSegment]))
                            {

                                // Every zoom-enabled axis in the hit segment is rescaled about the
                                // same pointer row.
                                var yAxisList = GetYAxesInSegment(iGraphSegment);

                                foreach (var ya in yAxisList ?? Enumerable.Empty<AxisY>())
                                {
                                    if (ya.m_bZoomingEnabled)
                                    {
                                        if (ya.m_scaleType == ScaleType.Linear)
                                        {
                                            // topPix and bottomPix are the pointer's distances to
                                            // the first and last pixel rows. They are divided by
                                            // height-1, the pixel distance between those rows, to
                                            // give fractions.
                                            double zoomTarget = ya.CoordToValue((float)(arrow.Y), segTop, segmentCurrentHeight);
                                            double totalValRange = ya.m_dMaximum - ya.m_dMinimum;
                                            double valPerPix = 1 / zoomFactor * totalValRange;
                                            double topPix = arrow.Y - segTop;
                                            double bottomPix = segTop + (segmentCurrentHeight - 1) - arrow.Y;

                                            // Example: segTop 0, height 201, pointer at row 50 on
                                            // a 0..100 axis gives an anchor of 75. With zoomFactor
                                            // 2 the span is 50, so the minimum is
                                            // 75-50*150/200=37.5 and the maximum is
                                            // 75+50*50/200=87.5. Lower values lie at the bottom,
                                            // so bottomPix belongs with the minimum unless the
                                            // axis is reversed.
                                            if (!ya.m_bReversed)
                                            {
                                                ya.m_dChangingMinimum = zoomTarget - valPerPix * bottomPix / ((double)segmentCurrentHeight - tOne);
                                                ya.m_dChangingMaximum = zoomTarget + valPerPix * topPix / ((double)segmentCurrentHeight - tOne);
                                            }
                                            else
                                            {
                                                ya.m_dChangingMinimum = zoomTarget - valPerPix * topPix / ((double)segmentCurrentHeight - tOne);
                                                ya.m_dChangingMaximum = zoomTarget + valPerPix * bottomPix / ((double)segmentCurrentHeight - tOne);
                                            }
                                        }

                                        else //if logarithmic
                                        {
                                            var zoomTarget = ya.CoordToValue((float)(arrow.Y), segTop, segmentCurrentHeight);
                                            double topPix = arrow.Y - segTop;
                                            double bottomPix = segTop + (segmentCurrentHeight - tOne) - arrow.Y;
                                            // The log case scales the pixel distances above and
                                            // below the pointer by 1/zoomFactor and reads the
                                            // values at those rows, as the X logarithmic case
                                            // does.
                                            double topPxSize = 1.0 / zoomFactor * topPix;
                                            double bottomPxSize = 1.0 / zoomFactor * bottomPix;
                                            double topVal1 = ya.CoordToValue((float)(arrow.Y - topPxSize), segTop, segmentCurrentHeight);
                                            double bottomVal1 = ya.CoordToValue((float)(arrow.Y + bottomPxSize), segTop, segmentCurrentHeight);

                                            if (!ya.m_bReversed)
                                            {
                                                ya.m_dChangingMinimum = bottomVal1;
                                                ya.m_dChangingMaximum = topVal1;
                                            }
                                            else
                                            {
                                                ya.m_dChangingMinimum = topVal1;
                                                ya.m_dChangingMaximum = bottomVal1;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion


                // The lists are copied, so the apply step works on snapshots of the axis lists as
                // they are now. The axis objects themselves are shared.
                if (tZoomApplied)
                {
                    ExceptionSafeSetAxesMinMax(m_listXAxes != null ? new List<AxisX>(m_listXAxes) : null, m_listYAxes != null ? new List<AxisY>(m_listYAxes) : null, true, yAxisFirst);

                    // Grid spacing and label positions are recalculated from the new ranges only
                    // when nvjls is false.
                    if (!nvjls)
                    {
                        UpdateGridSpacingFromView(m_listXAxes, m_listYAxes);
                        CalculateLabelLocations();
                    }

                    if (m_autoLabelLocator != null)
                    {
                        m_autoLabelLocator.RecalculateSegmentInfo();
                    }

                    // Requests a full redraw. Draw resets the request to Empty once it has drawn.
                    m_iDraw = DrawMode.Full;
                }

                lock (m_graphSegmentInfo.m_lockRender)
                {
                    // Balances the increment made before the ranges were staged.
                    m_graphSegmentInfo.m_iRenderingInProgress--;
                }
            }
        }
        /// <summary>
        /// Redraws the graph completely.
        /// </summary>
        internal override void Draw()
        {
            // The base class does the drawing. The flag is reset afterwards, so a full-redraw
            // request raised during the draw is cleared with it.
            base.Draw();
            m_iDraw = DrawMode.Empty;
        }
        /// <summary>
        /// Transforms chart space X and Y values to graph coordinates.
        /// </summary>
        /// <param name="xAxisValue">Chart space X-axis value to be transformed to graph coordinates.</param>
        /// <param name="yAxisValue">Chart space Y-axis value to be transformed to graph coordinates.</param>
        /// <param name="graphLeft">Top position of the segment where the co-ordinates are to be transformed.</param>
        /// <param name="graphBottom">Height of the segment where the co-ordinates are to be transformed.</param>
        /// <param name="xAxis">X-axis, to which's scale the value is being transformed to graph coordinates.</param>
        /// <param name="yAxis">Y-axis, to which's scale the value is being transformed to graph coordinates.</param>
        /// <returns>Graph coordinates of the given values.</returns>
        internal ElvaRo.RenderingDefinitions.PointFloat XYValuesToPoint(double xAxisValue, double yAxisValue, float graphLeft, float graphBottom, AxisX xAxis, AxisY yAxis)
        {
            // Without segment layout data no pixel can be computed, and a NaN point is returned,
            // which callers can test for.
            if (m_graphSegmentInfo == null)
            {
                return new ElvaRo.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
            }
            ElvaRo.RenderingDefinitions.PointFloat returnValue = new ElvaRo.RenderingDefinitions.PointFloat();
            double coor2 = 0;
            // X is mapped by the axis itself. Only Y is computed here, treating graphLeft as the
            // segment's top row and graphBottom as its height.
            returnValue.X = xAxis.ValueToCoord(xAxisValue, false, null);
            if (yAxis.m_scaleType == ScaleType.Linear)
            {
                // Pixels per value across height-1 rows. A zero range leaves the factor at 0, so
                // every value maps onto one row.
                if (yAxis.m_dMaximum - yAxis.m_dMinimum != 0)
                    coor2 = (double)(graphBottom - 1) / (double)(yAxis.m_dMaximum - yAxis.m_dMinimum);
                // Example: graphLeft 10, graphBottom 101, range 0..50 gives coor2 2. Value 20 maps
                // to 10+100-40=70 normally, or to 10+40=50 when reversed, because reversal
                // measures down from the top row.
                if (yAxis.m_bReversed)
                    returnValue.Y = graphLeft - (float)((yAxisValue - yAxis.m_dMinimum) * (-coor2));
                else
                    returnValue.Y = graphLeft + graphBottom - 1 - (float)((yAxisValue - yAxis.m_dMinimum) * coor2);
            }
            else //if (yAxis.m_scaleType == ScaleType.Logarithmic)
            {
                if (yAxis.m_bReversed)
                {
                    // A logarithmic axis places the value by its fraction between the visible
                    // coordinate minimum and maximum, then scales that fraction to height-1 rows.
                    returnValue.Y = graphLeft + (float)((yAxis.CalculateCoordinate(yAxisValue) - yAxis.m_dVisibleCoordinateMin) * (graphBottom - 1) / (yAxis.m_dVisibleCoordinateMax - yAxis.m_dVisibleCoordinateMin));
                }
                else
                {
                    returnValue.Y = graphLeft + graphBottom - 1 - (float)((yAxis.CalculateCoordinate(yAxisValue) - yAxis.m_dVisibleCoordinateMin) * (graphBottom - 1) / (yAxis.m_dVisibleCoordinateMax - yAxis.m_dVisibleCoordinateMin));
                }
            }
            return returnValue;
        }
        /// <summary>
        /// Array form used for series points. X is mapped onto the plot width between the margins
        /// over the given xAxisMin..xAxisMax window, while Y uses the axis's own minimum and
        /// maximum. Returns an empty array when there is nothing to map.
        /// </summary>
        internal ElvaRo.RenderingDefinitions.PointFloat[] XYValuesToPoint(PointFloat[] coordinates, float graphLeft, float graphBottom, double xAxisMin, double xAxisMax, AxisX xAxis, AxisY yAxis)
        {
            if (coordinates == null || m_graphSegmentInfo == null)
            {
                return new ElvaRo.RenderingDefinitions.PointFloat[0];
            }
            int amount = coordinates.Length;
            ElvaRo.RenderingDefinitions.PointFloat[] points = new ElvaRo.RenderingDefinitions.PointFloat[amount];
            double xScaleCoeff = 0;
            double yScaleCoeff = 0;
            // The fast path for two linear axes uses one start pixel and one signed factor per
            // direction, so reversal is just a negated factor with the start moved to the opposite
            // edge.
            if (yAxis.m_scaleType == ScaleType.Linear && xAxis.m_scaleType == ScaleType.Linear)
            {
                // Plot pixel span is width-1-marginLeft-marginRight. Example: width 500 and
                // margins 50 give 399 pixels, so a 0..100 window is 3.99 pixels per value.
                if (xAxisMax - xAxisMin != 0)
                    xScaleCoeff = (double)(m_graphSegmentInfo.m_width - 1 - m_iMarginLeft - m_iMarginRight) / (double)(xAxisMax - xAxisMin);
                if (yAxis.m_dMaximum - yAxis.m_dMinimum != 0)
                    yScaleCoeff = (double)(graphBottom - 1) / (double)(yAxis.m_dMaximum - yAxis.m_dMinimum);
                float xStart = m_iMarginLeft;
                float yStart = graphLeft + graphBottom - 1;
                if (xAxis.m_bReversed)
                {
                    xStart = m_graphSegmentInfo.m_width - m_iMarginRight;
                    xScaleCoeff = -xScaleCoeff;
                }
                if (yAxis.m_bReversed)
                {
                    yStart = graphLeft;
                    yScaleCoeff = -yScaleCoeff;
                }
                double yMinVal = yAxis.m_dMinimum;
                for (int i = 0; i < amount; i++)
                {
                    points[i].X = xStart + (float)((coordinates[i].X - xAxisMin) * xScaleCoeff);
                    points[i].Y = yStart - (float)((coordinates[i].Y - yMinVal) * yScaleCoeff);
                }
                return points;
            }
            // Mixed scales are handled one direction at a time. The X pass below fills every
            // point's X before the Y pass fills Y.
            if (xAxis.m_scaleType == ScaleType.Linear)
            {
                if (xAxisMax - xAxisMin != 0)
                    xScaleCoeff = (double)(m_graphSegmentInfo.m_width - 1 - m_iMarginLeft - m_iMarginRight) / (double)(xAxisMax - xAxisMin);
                if (xAxis.m_bReversed)
                {
                    for (int i = 0; i < amount; i++)
                        points[i].X = (float)(m_graphSegmentInfo.m_width) - (float)m_iMarginRight - (float)((coordinates[i].X - xAxisMin) * xScaleCoeff);
                }
                else
                {
                    for (int i = 0; i < amount; i++)
                        points[i].X = m_iMarginLeft + (float)((coordinates[i].X - xAxisMin) * xScaleCoeff);
                }
            }
            else //if (xAxis.m_scaleType == ScaleType.Logarithmic)
            {
                // A logarithmic X places each value by its fraction of the CalculateCoordinate
                // span between xAxisMin and xAxisMax.
                double xValue1Coordinate = xAxis.CalculateCoordinate(xAxisMin);
                double xValue2Coordinate = xAxis.CalculateCoordinate(xAxisMax);
                double xValueDiff = xValue2Coordinate - xValue1Coordinate;
                double xValue;
                if (xAxis.m_bReversed)
                {
                    for (int i = 0; i < amount; i++)
                    {
                        xValue = coordinates[i].X;
                        points[i].X = (float)(m_graphSegmentInfo.m_width) - (float)m_iMarginRight - (float)((xAxis.CalculateCoordinate(xValue) - xValue1Coordinate) * (float)(m_graphSegmentInfo.m_width - 1 - m_iMarginLeft - m_iMarginRight) / xValueDiff);
                    }
                }
                else
                {
                    for (int i = 0; i < amount; i++)
                    {
                        xValue = coordinates[i].X;
                        points[i].X = (float)(m_iMarginLeft) + (float)((xAxis.CalculateCoordinate(xValue) - xValue1Coordinate) * (float)(m_graphSegmentInfo.m_width - 1 - m_iMarginLeft - m_iMarginRight) / xValueDiff);
                    }
                }
            }

            // Same Y mapping as the single-point overload, repeated for each point.
            if (yAxis.m_scaleType == ScaleType.Linear)
            {
                if (yAxis.m_dMaximum - yAxis.m_dMinimum != 0)
                    yScaleCoeff = (double)(graphBottom - 1) / (double)(yAxis.m_dMaximum - yAxis.m_dMinimum);
                if (yAxis.m_bReversed)
                {
                    for (int i = 0; i < amount; i++)
                        points[i].Y = graphLeft - (float)((coordinates[i].Y - yAxis.m_dMinimum) * (-yScaleCoeff));
                }
                else
                {
                    for (int i = 0; i < amount; i++)
                        points[i].Y = graphLeft + graphBottom - 1 - (float)((coordinates[i].Y - yAxis.m_dMinimum) * yScaleCoeff);
                }
            }
            else //if (yAxis.m_scaleType == ScaleType.Logarithmic)
            {
                double yValue;
                if (yAxis.m_bReversed)
                {
                    for (int i = 0; i < amount; i++)
                    {
                        yValue = coordinates[i].Y;
                        points[i].Y = graphLeft + (float)((yAxis.CalculateCoordinate(yValue) - yAxis.m_dVisibleCoordinateMin) * (graphBottom - 1) / (yAxis.m_dVisibleCoordinateMax - yAxis.m_dVisibleCoordinateMin));
                    }
                }
                else
                {
                    for (int i = 0; i < amount; i++)
                    {
                        yValue = coordinates[i].Y;
                        points[i].Y = graphLeft + graphBottom - 1 - (float)((yAxis.CalculateCoordinate(yValue) - yAxis.m_dVisibleCoordinateMin) * (graphBottom - 1) / (yAxis.m_dVisibleCoordinateMax - yAxis.m_dVisibleCoordinateMin));
                    }
                }
            }
            return points;
        }
        /// <summary>
        /// Transforms chart space values of an intensity grid to graph line segments.
        /// </summary>
        /// <param name="pointLineValues">Line segments receiving the graph coordinates.</param>
        /// <param name="seriesXY">Intensity series that calls this method.</param>
        /// <param name="graphLeft">Top position of the segment in the view.</param>
        /// <param name="graphBottom">Height of the segment in the view.</param>
        /// <param name="xAxisMin">Minimum value of X-axis in chart space for the transform.</param>
        /// <param name="xAxisMax">Maximum value of X-axis in chart space for the transform.</param>
        /// <param name="xAxis">X-axis for the transform.</param>
        /// <param name="yAxis">Y-axis for the transform.</param>
        internal void IntensityValuesToLineSegments(ref LineSegment[][] pointLineValues, IntensitySeriesBase seriesXY, bool verticalFill, bool horizontalFill, IntensityGridValuesDataOrder order, int startIndex, IntensityPoint[,] pointValues, float graphLeft, float graphBottom, double xAxisMin, double xAxisMax, AxisX xAxis, AxisY yAxis, int intensityMaxGridXCount, int intesityMaxGridCount)
        {
            // Fills one line segment per grid cell edge for an intensity series, column i by row
            // j, from pointValues[j, i]. Null input clears the output. The result array is rebuilt
            // only when its size no longer matches the requested grid counts, and each column's
            // inner array is reallocated on every call.
            if (pointValues == null || m_graphSegmentInfo == null)
            {
                pointLineValues = null;
                return;
            }
            if (pointLineValues == null || pointLineValues.Length != intensityMaxGridXCount || pointLineValues[0].Length != intesityMaxGridCount)
            {
                pointLineValues = new LineSegment[intensityMaxGridXCount][];
            }
            // A ref parameter cannot be captured by the lambdas passed to Parallel.For, so they
            // work on this local alias of the same array.
            LineSegment[][] lineValues = pointLineValues;

            double xScaleCoeff = 0;
            double yScaleCoeff = 0;
            ColorRD backColor = ColorRD.White.vhurj();

            // The fast path for two linear axes builds complete segments, from node j to node j+1
            // within a column, and may hand them to the series for fill adjustment. The other
            // paths below fill only each segment's Point1.
            if (xAxis.m_scaleType == ScaleType.Linear && yAxis.m_scaleType == ScaleType.Linear)
            {
                if (xAxisMax - xAxisMin != 0)
                    xScaleCoeff = (double)(m_graphSegmentInfo.m_width - 1 - m_iMarginLeft - m_iMarginRight) / (double)(xAxisMax - xAxisMin);
                if (yAxis.m_dMaximum - yAxis.m_dMinimum != 0)
                    yScaleCoeff = (double)(graphBottom - 1) / (double)(yAxis.m_dMaximum - yAxis.m_dMinimum);
                float xStart = m_iMarginLeft;
                float xEndVal = m_graphSegmentInfo.m_width - m_iMarginRight;

                // For the first block (startIndex 0) with a panning frame and handler, X is mapped
                // to the frame's bounds at the handler's pixels per value over the frame's
                // low..high range, instead of the margins and the passed window.
                if (startIndex == 0 && xAxis.m_panningFrame != null && xAxis.m_panningHandler != null)
                {
                    xStart = (int)xAxis.m_panningFrame.m_bounds.Left;
                    xEndVal = (int)xAxis.m_panningFrame.m_bounds.Right;
                    xScaleCoeff = xAxis.m_panningHandler.m_frameLayout.m_actualXCordsPerValue;
                    xAxisMin = xAxis.m_panningFrame.m_low;
                    xAxisMax = xAxis.m_panningFrame.m_high;
                }

                // The pixel offset is applied to every X. Its sign follows the axis direction, so
                // a reversed axis shifts by the same amount the other way.
                var xOffset = LightningChart.PixelOffset;

                if (xAxis.m_bReversed)
                {
                    xStart = xEndVal;
                    xScaleCoeff = -xScaleCoeff;
                    xOffset = -xOffset;
                }

                float yStart = graphLeft + graphBottom - 1;

                if (yAxis.m_bReversed)
                {
                    yStart = graphLeft;
                    yScaleCoeff = -yScaleCoeff;
                }

                double yMinValue = yAxis.m_dMinimum;

                // Columns are processed in parallel. Each iteration creates and writes only its
                // own column slot, lineValues[i].
                System.Threading.Tasks.Parallel.For(0, intensityMaxGridXCount, ParallelismSettings.Options,
                        i =>
                        {
                            lineValues[i] = new LineSegment[intesityMaxGridCount];
                            float xOrigin = xStart + xOffset;

                            for (int j = 0; j < intesityMaxGridCount; ++j)
                            {
                                LineSegment iPoint = new LineSegment();
                                ElvaRo.RenderingDefinitions.PointFloat lastPoint;

                                // Both endpoints use the same start pixel, signed factors and
                                // minimums, so Point1 is node [j, i] and Point2 is node [j+1, i]
                                // in pixels.
                                iPoint.Point1 = new ElvaRo.RenderingDefinitions.PointFloat(xOrigin + (float)((pointValues[j, i].X - xAxisMin) * xScaleCoeff), yStart - (float)((pointValues[j, i].Y - yMinValue) * yScaleCoeff));

                                LineSegment[] graphicStragment = new LineSegment[pointValues.GetLength(1) - 1];

                                iPoint.Point2 = new ElvaRo.RenderingDefinitions.PointFloat(xOrigin + (float)((pointValues[j + 1, i].X - xAxisMin) * xScaleCoeff), yStart - (float)((pointValues[j + 1, i].Y - yMinValue) * yScaleCoeff));
                                // lastPoint takes node j+1's X, with a Y computed by putting
                                // m_yGraphsBottom-1-m_iMarginTop through the Y value mapping. It
                                // is passed by ref so the series adjustment can update it.
                                lastPoint = new ElvaRo.RenderingDefinitions.PointFloat(xOrigin + (float)((pointValues[j + 1, i].X - xAxisMin) * xScaleCoeff), yStart - (float)((m_graphSegmentInfo.m_yGraphsBottom - 1 - m_iMarginTop) * yScaleCoeff));

                                // For a horizontal fill, row j+1 is turned into a chain of
                                // segments across the columns. Its start points are collected and
                                // passed, with the colour of node [j, i], to the series for
                                // adjustment.
                                if (horizontalFill)
                                {
                                    List<ElvaRo.RenderingDefinitions.PointFloat> points = new List<ElvaRo.RenderingDefinitions.PointFloat>();

                                    for (int Q = 0; Q < graphicStragment.Length; ++Q)
                                    {
                                        ElvaRo.RenderingDefinitions.PointFloat Point1;
                                        ElvaRo.RenderingDefinitions.PointFloat Point2;

                                        Point1 = new ElvaRo.RenderingDefinitions.PointFloat(xOrigin + (float)((pointValues[j + 1, Q].X - xAxisMin) * xScaleCoeff), yStart - (float)((pointValues[j + 1, Q].Y - yMinValue) * yScaleCoeff));
                                        Point2 = new ElvaRo.RenderingDefinitions.PointFloat(xOrigin + (float)((pointValues[j + 1, Q + 1].X - xAxisMin) * xScaleCoeff), yStart - (float)((pointValues[j + 1, Q + 1].Y - yMinValue) * yScaleCoeff));

                                        graphicStragment[Q] = new LineSegment(Point1, Point2);
                                        points.Add(Point1);

                                    }

                                    seriesXY.AdjustPixelsAndValues(graphicStragment, pointValues[j, i].Color, points, ref lastPoint, iPoint.Point1.Y);


                                }
                                // For a vertical fill, only this cell's own vertical segment is
                                // passed to the same adjustment.
                                if (verticalFill)
                                {
                                    seriesXY.AdjustPixelsAndValues(new LineSegment[] { iPoint }, pointValues[j, i].Color, null, ref lastPoint, iPoint.Point1.Y);

                                }
                                lineValues[i][j] = iPoint;
                            }
                        });
                return;
            }

            // Outside the both-linear case, X and Y are written in two separate passes, and only
            // Point1 is set. The X pass allocates each column array, so it must run before the Y
            // pass, which indexes into those arrays.
            if (xAxis.m_scaleType == ScaleType.Logarithmic)
            {
                // A logarithmic X is placed by its fraction of the CalculateCoordinate span
                // between xAxisMin and xAxisMax, scaled to the plot width.
                double xLowCoordinate = xAxis.CalculateCoordinate(xAxisMin);
                double xHighCoordinate = xAxis.CalculateCoordinate(xAxisMax);
                double xCoordinateRange = xHighCoordinate - xLowCoordinate;
                float xWidth = m_graphSegmentInfo.m_width - 1 - m_iMarginLeft - m_iMarginRight;
                if (xAxis.m_bReversed)
                {
                    float xRight = m_graphSegmentInfo.m_width - m_iMarginRight;
                    System.Threading.Tasks.Parallel.For(0, intensityMaxGridXCount, ParallelismSettings.Options,
                            i =>
                            {
                                lineValues[i] = new LineSegment[intesityMaxGridCount];
                                for (int j = 0; j < intesityMaxGridCount; ++j)
                                {
                                    lineValues[i][j].Point1.X = xRight - (float)((xAxis.CalculateCoordinate(pointValues[j, i].X) - xLowCoordinate) * xWidth / xCoordinateRange);
                                }
                            });
                }
                else
                {
                    System.Threading.Tasks.Parallel.For(0, intensityMaxGridXCount, ParallelismSettings.Options,
                            i =>
                            {
                                lineValues[i] = new LineSegment[intesityMaxGridCount];
                                for (int j = 0; j < intesityMaxGridCount; ++j)
                                {
                                    lineValues[i][j].Point1.X = m_iMarginLeft + (float)((xAxis.CalculateCoordinate(pointValues[j, i].X) - xLowCoordinate) * xWidth / xCoordinateRange);
                                }
                            });
                }
            }
            else
            {
                // Reached with a linear X, so Y is not linear here and the yScaleCoeff computed
                // below is not used by the log Y pass. The panning-frame override mirrors the
                // both-linear path, but it moves only the right edge.
                if (xAxisMax - xAxisMin != 0)
                    xScaleCoeff = (double)(m_graphSegmentInfo.m_width - 1 - m_iMarginLeft - m_iMarginRight) / (double)(xAxisMax - xAxisMin);
                if (yAxis.m_dMaximum - yAxis.m_dMinimum != 0)
                    yScaleCoeff = (double)(graphBottom - 1) / (double)(yAxis.m_dMaximum - yAxis.m_dMinimum);
                float xRight = m_graphSegmentInfo.m_width - m_iMarginRight;

                if (startIndex == 0 && xAxis.m_panningFrame != null && xAxis.m_panningHandler != null)
                {
                    xRight = xAxis.m_panningFrame.m_bounds.Right;
                    xScaleCoeff = xAxis.m_panningHandler.m_frameLayout.m_actualXCordsPerValue;
                    xAxisMin = xAxis.m_panningFrame.m_low;
                    xAxisMax = xAxis.m_panningFrame.m_high;
                }

                if (xAxis.m_bReversed)
                {
                    System.Threading.Tasks.Parallel.For(0, intensityMaxGridXCount, ParallelismSettings.Options,
                            i =>
                            {
                                lineValues[i] = new LineSegment[intesityMaxGridCount];
                                for (int j = 0; j < intesityMaxGridCount; ++j)
                                {
                                    lineValues[i][j].Point1.X = xRight - (float)((pointValues[j, i].X - xAxisMin) * xScaleCoeff);
                                }
                            });
                }
                else
                {
                    System.Threading.Tasks.Parallel.For(0, intensityMaxGridXCount, ParallelismSettings.Options,
                            i =>
                            {
                                lineValues[i] = new LineSegment[intesityMaxGridCount];
                                for (int j = 0; j < intesityMaxGridCount; ++j)
                                {
                                    lineValues[i][j].Point1.X = m_iMarginLeft + (float)((pointValues[j, i].X - xAxisMin) * xScaleCoeff);
                                }
                            });
                }
            }

            // Y pass: a linear axis reuses the segment-height mapping, and each branch returns
            // once its pass is done.
            if (yAxis.m_scaleType == ScaleType.Linear)
            {
                if (yAxis.m_dMaximum - yAxis.m_dMinimum != 0)
                    yScaleCoeff = (double)(graphBottom - 1) / (double)(yAxis.m_dMaximum - yAxis.m_dMinimum);
                if (yAxis.m_bReversed)
                {
                    System.Threading.Tasks.Parallel.For(0, intensityMaxGridXCount, ParallelismSettings.Options,
                            i =>
                            {
                                for (int j = 0; j < intesityMaxGridCount; ++j)
                                {
                                    lineValues[i][j].Point1.Y = graphLeft - (float)((pointValues[j, i].Y - yAxis.m_dMinimum) * (-yScaleCoeff));
                                }
                            });
                    return;
                }
                System.Threading.Tasks.Parallel.For(0, intensityMaxGridXCount, ParallelismSettings.Options,
                        i =>
                        {
                            for (int j = 0; j < intesityMaxGridCount; ++j)
                            {
                                lineValues[i][j].Point1.Y = graphLeft + graphBottom - 1 - (float)((pointValues[j, i].Y - yAxis.m_dMinimum) * yScaleCoeff);
                            }
                        });
                return;
            }
            // Logarithmic Y pass. Positions follow the fraction of the visible coordinate range,
            // measured down from the top when reversed and up from the bottom row otherwise.
            if (yAxis.m_bReversed)
            {
                System.Threading.Tasks.Parallel.For(0, intensityMaxGridXCount, ParallelismSettings.Options,
                        i =>
                        {
                            for (int j = 0; j < intesityMaxGridCount; ++j)
                            {
                                double yValue = pointValues[j, i].Y;
                                lineValues[i][j].Point1.Y = graphLeft + (float)((yAxis.CalculateCoordinate(yValue) - yAxis.m_dVisibleCoordinateMin) * graphBottom / (yAxis.m_dVisibleCoordinateMax - yAxis.m_dVisibleCoordinateMin));
                            }
                        });
                return;
            }
            System.Threading.Tasks.Parallel.For(0, intensityMaxGridXCount, ParallelismSettings.Options,
                    i =>
                    {
                        for (int j = 0; j < intesityMaxGridCount; ++j)
                        {
                            double yValue = pointValues[j, i].Y;
                            lineValues[i][j].Point1.Y = graphLeft + graphBottom - 1 - (float)((yAxis.CalculateCoordinate(yValue) - yAxis.m_dVisibleCoordinateMin) * (graphBottom - 1) / (yAxis.m_dVisibleCoordinateMax - yAxis.m_dVisibleCoordinateMin));
                        }
                    });
        }
        /// <summary>
        /// Maps values to whole-pixel points, reusing the caller's array when its length matches
        /// the input. When the axis has a panning frame, X uses the frame's bounds and low..high
        /// range in place of the margins and the passed window. Null input clears the output.
        /// </summary>
        internal void ValuesToRoundedPoints(int amount, PointDouble2D[] coordinates, float graphLeft, float graphBottom, double xAxisMin, double xAxisMax, AxisX xAxis, AxisY yAxis, ref ElvaRo.RenderingDefinitions.PointFloat[] points)
        {
            if (coordinates == null || m_graphSegmentInfo == null)
            {
                points = null;
                return;
            }
            int num = coordinates.Length;
            if (points == null || points.Length != num)
            {
                points = new ElvaRo.RenderingDefinitions.PointFloat[num];
            }
            double xScaleCoeff = 0;
            double yScaleCoeff = 0;
            // The frame layout's actual pixels per value replaces the computed factor when
            // present, so X spacing matches the frame.
            var xAsZoomPanHandl = xAxis.m_panningFrameLayout;
            double xAxisInterval = xAxisMax - xAxisMin;
            float graphLeft2 = 0f;
            float graphRight = 0f;
            // The pixel extent is taken from the frame bounds or the margins. The right edge is
            // the last pixel column (right minus 1), which is where a reversed axis starts.
            if (xAxis.m_panningFrame != null)
            {
                graphLeft2 = xAxis.m_panningFrame.m_bounds.Left;
                graphRight = (float)xAxis.m_panningFrame.m_bounds.Right - 1;
            }
            else
            {
                graphLeft2 = m_iMarginLeft;
                graphRight = (float)(m_graphSegmentInfo.m_width - m_iMarginRight - 1);
            }
            if (xAsZoomPanHandl != null)
            {
                xScaleCoeff = xAsZoomPanHandl.m_actualXCordsPerValue;
            }
            else if (xAxisInterval != 0)
            {
                xScaleCoeff = (double)(m_graphSegmentInfo.m_width - 1 - m_iMarginLeft - m_iMarginRight) / (double)(xAxisInterval);
            }
            float xStart = graphLeft2;

            if (xAxis.m_bReversed)
            {
                xStart = graphRight;
                xScaleCoeff = -xScaleCoeff;
            }

            // A zero Y range leaves the factor at 0, which puts every point on one row instead of
            // dividing by zero.
            double yAxisMagnitude = yAxis.m_dMaximum - yAxis.m_dMinimum;
            if (yAxisMagnitude != 0)
                yScaleCoeff = (double)(graphBottom - 1) / (double)(yAxisMagnitude);
            float yStart = graphLeft + graphBottom - 1;
            if (yAxis.m_bReversed)
            {
                yStart = graphLeft;
                yScaleCoeff = -yScaleCoeff;
            }

            double yMinVal = yAxis.m_dMinimum;
            // The window is replaced only after the factors are computed, and it is also what the
            // non-linear path receives.
            if (xAxis.UsesPanningFrame())
            {
                xAxisMin = xAxis.m_panningFrame.m_low;
                xAxisMax = xAxis.m_panningFrame.m_high;
            }
            if (xAxis.m_scaleType == ScaleType.Linear && yAxis.m_scaleType == ScaleType.Linear)
            {
                for (int i = 0; i < num; i++)
                {
                    // Example: xStart 50, factor 4, window starting at 0 and value 10.3 gives
                    // 91.2, which rounds to 91.
                    points[i].X = MathRoutines.RoundToInt(xStart + (float)((coordinates[i].X - xAxisMin) * xScaleCoeff));
                    points[i].Y = MathRoutines.RoundToInt(yStart - (float)((coordinates[i].Y - yMinVal) * yScaleCoeff));
                }
                return;
            }

            // At least one axis is logarithmic here. The row count passed is height-1, and
            // rounding is requested.
            NonLinearValuesToPoints(coordinates, graphBottom - 1, xAxisMin, xAxisMax, xAxis, yAxis, points, xScaleCoeff, yScaleCoeff, xStart, yStart, true);

        }
        /// <summary>
        /// Unrounded counterpart of ValuesToRoundedPoints without panning-frame handling, and it
        /// always allocates a new array. It returns null, not an empty array, when there is nothing
        /// to map.
        /// </summary>
        internal ElvaRo.RenderingDefinitions.PointFloat[] ValuesToPoints(PointDouble2D[] coordinates, float graphLeft, float GraphBottom, double xAxisMin, double xAxisMax, AxisX xAxis, AxisY yAxis)
        {
            if (coordinates == null || m_graphSegmentInfo == null)
                return null;

            int amount = coordinates.Length;
            ElvaRo.RenderingDefinitions.PointFloat[] points = new ElvaRo.RenderingDefinitions.PointFloat[amount];
            double xScaleCoeff = 0;
            double yScaleCoeff = 0;

            if (xAxisMax - xAxisMin != 0)
                xScaleCoeff = (double)(m_graphSegmentInfo.m_width - 1 - m_iMarginLeft - m_iMarginRight) / (double)(xAxisMax - xAxisMin);
            if (yAxis.m_dMaximum - yAxis.m_dMinimum != 0)
                yScaleCoeff = (double)(GraphBottom - 1) / (double)(yAxis.m_dMaximum - yAxis.m_dMinimum);

            float xStart = m_iMarginLeft;
            float yStart = graphLeft + GraphBottom - 1;
            if (xAxis.m_bReversed)
            {
                xStart = m_graphSegmentInfo.m_width - m_iMarginRight;
                xScaleCoeff = -xScaleCoeff;
            }
            if (yAxis.m_bReversed)
            {
                yStart = graphLeft;
                yScaleCoeff = -yScaleCoeff;
            }

            double yMinVal = yAxis.m_dMinimum;

            if (xAxis.m_scaleType == ScaleType.Linear && yAxis.m_scaleType == ScaleType.Linear)
            {
                for (int i = 0; i < amount; i++)
                {
                    points[i].X = xStart + (float)((coordinates[i].X - xAxisMin) * xScaleCoeff);
                    points[i].Y = yStart - (float)((coordinates[i].Y - yMinVal) * yScaleCoeff);
                }
            }
            else
            {
                NonLinearValuesToPoints(coordinates, GraphBottom - 1, xAxisMin, xAxisMax, xAxis, yAxis, points, xScaleCoeff, yScaleCoeff, xStart, yStart, false);
            }
            return points;
        }
        /// <summary>
        /// Maps points when at least one axis is logarithmic. A linear direction reuses the
        /// caller's start pixel and signed factor, and a logarithmic direction uses the
        /// CalculateCoordinate fraction. graphBottom here is already the row count minus one, as
        /// both callers pass it.
        /// </summary>
        private void NonLinearValuesToPoints(PointDouble2D[] coordinates, float graphBottom, double xAxisMin, double xAxisMax, AxisX xAxis, AxisY yAxis, ElvaRo.RenderingDefinitions.PointFloat[] points, double xScaleCoeff, double yScaleCoeff, float xStart, float yStart, bool round = true)
        {
            // Log X spans the panning frame's width when there is a frame, otherwise the plot
            // width between the margins.
            float xAxisDistance = 0;
            if (xAxis.m_panningFrame != null)
            {
                xAxisDistance = xAxis.m_panningFrame.m_bounds.Width;
            }
            else
            {
                xAxisDistance = m_graphSegmentInfo.m_width - 1 - m_iMarginLeft - m_iMarginRight;
            }
            double xLowValue = xAxis.CalculateCoordinate(xAxisMin);
            double xHighValue = xAxis.CalculateCoordinate(xAxisMax);
            double xAxisLogarithmic = xHighValue - xLowValue;
            // Negating the log span on a reversed axis makes points run left from xStart, which
            // the caller has set to the right edge. Y reversal works the same way, from the top
            // row downward.
            if (xAxis.m_bReversed)
            {
                xAxisLogarithmic = -xAxisLogarithmic;
            }

            double yMinVal = yAxis.m_dMinimum;
            double yAxisLow = yAxis.m_dVisibleCoordinateMin;
            double yAxisLogarithmic = yAxis.m_dVisibleCoordinateMax - yAxisLow;
            if (yAxis.m_bReversed)
            {
                yAxisLogarithmic = -yAxisLogarithmic;
            }

            bool xLinear = xAxis.m_scaleType == ScaleType.Linear;
            bool yLinear = yAxis.m_scaleType == ScaleType.Linear;

            int amount = coordinates.Length;
            for (int i = 0; i < amount; i++)
            {
                if (xLinear)
                {
                    points[i].X = xStart + (float)((coordinates[i].X - xAxisMin) * xScaleCoeff);
                }
                else
                {
                    points[i].X = xStart + (float)((xAxis.CalculateCoordinate(coordinates[i].X) - xLowValue) * xAxisDistance / xAxisLogarithmic);
                }
                if (yLinear)
                {
                    points[i].Y = yStart - (float)((coordinates[i].Y - yMinVal) * yScaleCoeff);
                }
                else
                {
                    // Example: visible coordinates 0..2, graphBottom 200, yStart 210 gives
                    // 210-1*200/2=110 for a point whose coordinate is 1.
                    points[i].Y = yStart - (float)((yAxis.CalculateCoordinate(coordinates[i].Y) - yAxisLow) * graphBottom / yAxisLogarithmic);
                }
                // Rounding happens after both coordinates are computed, so the linear and
                // logarithmic directions round the same way.
                if (round)
                {
                    points[i].X = MathRoutines.RoundToInt(points[i].X);
                    points[i].Y = MathRoutines.RoundToInt(points[i].Y);
                }
            }
        }
        /// <summary>
        /// Converts a pixel distance into a value distance on the axis, signed negative for a
        /// reversed axis. Any axis that is neither AxisY nor AxisX gives 0.
        /// </summary>
        internal double PixelDistanceToValue(AxisXYBase axis, int cor, int graphSize, int pointOfView = -1, double validWidth = -1)
        {
            double fontSizeOfBarLocation = 0;

            // For a Y axis, value per pixel is range/(height-1) of the axis's segment, and the
            // pixel count taken is graphSize. cor is not read on this path.
            if (axis is AxisY)
            {
                double logAxisSize = 0;
                float retGraphSizeT;
                float retGraphSizeB;
                (axis as AxisY).GetGraphSegmentTopAndHeight(out retGraphSizeT, out retGraphSizeB);
                double logAxis = retGraphSizeB - 1;
                if (logAxis != 0)
                {
                    logAxisSize = ((axis.m_dMaximum - axis.m_dMinimum)) / logAxis;
                }
                fontSizeOfBarLocation = graphSize * logAxisSize;
                // Reversal flips the sign, so callers add the result in the axis's own value
                // direction.
                if (axis.m_bReversed)
                {
                    fontSizeOfBarLocation = -fontSizeOfBarLocation;
                }
            }
            else if (axis is AxisX)
            {
                if (m_graphSegmentInfo == null)
                {
                    return 0;
                }
                double logAxisSize = 0;
                double numberOfIntervalsOnPlot = 0;
                // A positive pointOfView replaces the plot width as the pixel count, and a
                // non-negative validWidth replaces the axis range as the value span.
                if (0 < pointOfView)
                {
                    numberOfIntervalsOnPlot = pointOfView;
                }
                else
                {
                    numberOfIntervalsOnPlot = m_graphSegmentInfo.m_width - 1 - m_iMarginLeft - m_iMarginRight;
                }
                if (numberOfIntervalsOnPlot != 0)
                {
                    if (0 <= validWidth)
                    {
                        logAxisSize = validWidth / numberOfIntervalsOnPlot;
                    }
                    else
                    {
                        logAxisSize = ((axis.m_dMaximum - axis.m_dMinimum)) / numberOfIntervalsOnPlot;
                    }
                }
                // Example: range 0..100 over 200 pixels gives 0.5 per pixel, so cor 20 gives 10,
                // or -10 on a reversed axis.
                fontSizeOfBarLocation = cor * logAxisSize;
                if (axis.m_bReversed)
                {
                    fontSizeOfBarLocation = -fontSizeOfBarLocation;
                }
            }
            return fontSizeOfBarLocation;
        }
    }
}
