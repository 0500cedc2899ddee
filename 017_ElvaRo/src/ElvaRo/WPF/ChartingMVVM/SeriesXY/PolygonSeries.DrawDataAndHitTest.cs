// PolygonSeries draw data, hit test and input (RebuildDrawData, FreeDrawData(int), GetActivePageIndex, IsPositionOver,
// InteractiveDeviceStateChanged, FreeLegendBoxIconData and their draw data fields). Points are the chart PointFloat
// (anapf's output) and go to the engine through ToRenderingType(); m_aPoints is an array, so the closed outline is a copy;
// the FixPolygonTriangles step stays before the triangulation; a page's draw data is replaced on rebuild.
using System;
using System.Collections.Generic;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Axes;

namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
    public partial class PolygonSeries
    {
        [NonSerialized]
        internal DrawData m_ddFillStencil1;
        [NonSerialized]
        internal DrawData m_ddBorder1;
        [NonSerialized]
        internal DrawData m_ddBorder1FillWidth1;
        [NonSerialized]
        internal DrawData m_ddLegendBoxIconBorder;
        [NonSerialized]
        internal List<PagedDrawData> m_ddFillStencil0 = new List<PagedDrawData>();
        [NonSerialized]
        internal List<PagedDrawData> m_ddBorder0 = new List<PagedDrawData>();
        [NonSerialized]
        internal List<PagedDrawData> m_ddBorder0FillWidth1 = new List<PagedDrawData>();

        /// <summary>
        /// Builds border, fill and hit-test bounds for one sweep page. Page 0 adds to the paged
        /// lists at the active page, and any other page replaces the single ...1 fields. Statistics
        /// are refreshed even when the data then turns out to be outside the axes.
        /// </summary>
        internal void RebuildDrawData(float offsetX, float offsetY, double minValuesSegmentAxes, double maxValuesSegmentAxes, int indexOfDrawingThread, RectangleRD segmentBounds)
        {
            if (null == m_axisY || null == m_axisX || m_chart == null || null == m_chart.m_viewXY || lastNumberOfVertices < 1 || !m_bVisible)
                return;

            double yAxisMin = m_axisY.m_dMinimum,
                yAxisMax = m_axisY.m_dMaximum;
            lock (m_lockDataPoints)
            {
                m_stat.StatDataValid = false;
                double pointX, pointY;
                double xmin = double.MaxValue, xmax = double.MinValue;
                double ymin = double.MaxValue, ymax = double.MinValue;
                int arrayIndex;
                int actualPointCount = lastNumberOfVertices;
                m_stat.PointCount = actualPointCount;
                for (arrayIndex = 0; arrayIndex < actualPointCount; arrayIndex++)
                {
                    pointX = m_aPoints[arrayIndex].m_X;
                    pointY = m_aPoints[arrayIndex].m_Y;

                    if (pointY < ymin)
                        ymin = pointY;
                    if (ymax < pointY)
                        ymax = pointY;
                    if (pointX < xmin)
                        xmin = pointX;
                    if (xmax < pointX)
                        xmax = pointX;
                }
                m_stat.XMin = xmin;
                m_stat.XMax = xmax;
                m_stat.VisibleYMax = ymax;
                m_stat.VisibleYMin = ymin;
                m_stat.VisibleXMin = xmin;
                m_stat.VisibleXMax = xmax;
                m_stat.StatDataValid = true;
                m_bInsideStackSegment = false;

                if (m_bLimitYToStackSegment)
                {
                    // Skip the whole data range if outside the X or Y axis range
                    if (xmax < minValuesSegmentAxes || maxValuesSegmentAxes < xmin ||
                        ymax < yAxisMin || yAxisMax < ymin)
                        return;
                }

                m_bInsideStackSegment = true;
                // Closes the outline by repeating the first point at the end. m_aPoints is an array
                // here, so the closed outline is a copy.
                PointDouble2D[] aPoints = m_aPoints;
                if (aPoints[0].m_X != aPoints[actualPointCount - 1].m_X ||
                    aPoints[0].m_Y != aPoints[actualPointCount - 1].m_Y)
                {
                    aPoints = new PointDouble2D[actualPointCount + 1];
                    Array.Copy(m_aPoints, aPoints, actualPointCount);
                    aPoints[actualPointCount] = new PointDouble2D(m_aPoints[0].m_X, m_aPoints[0].m_Y);
                }

                m_chart.m_viewXY.anapf(indexOfDrawingThread, aPoints, offsetX, offsetY, minValuesSegmentAxes, maxValuesSegmentAxes, m_axisX, m_axisY, ref m_apolygonPointsXY);
                int pageIndex = GetRenderDataIndex();
                if (m_bBorderVisible)
                {
                    int colorint = m_lineStyle.m_color.ToArgb();
                    // Hover highlight mixes the border colour 50% toward a gradient colour. Simple
                    // mode uses the fixed simple highlight gradient; otherwise the chart blink
                    // gradient is used, which also counts one active effect in the chart.
                    if (m_mouseHighlight != Highlight.None && m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        if (m_mouseHighlight == Highlight.Simple)
                            colorint = m_lineStyle.m_color.CalculateGradient(ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50.0).ToArgb();
                        else
                        {
                            m_chart.m_iActiveEffectCount++;
                            colorint = m_lineStyle.m_color.CalculateGradient(m_chart.m_colorBlinkGradient, 50.0).ToArgb();
                        }
                    }
                    ElvaRo.RenderingDefinitions.PointFloat[] edges = m_apolygonPointsXY.ToRenderingType();
                    if (indexOfDrawingThread == 0)
                    {
                        // The page's earlier draw data is replaced; Draw2DPolygons rebuilds on every frame.
                        m_ddBorder0[pageIndex].DisposeAndClear();
                        m_ddBorder0FillWidth1[pageIndex].DisposeAndClear();
                        DrawData dd = m_chart.m_rd.MakeLineDrawData(edges, false, (float)m_lineStyle.m_dWidth, (ElvaRo.RenderingDefinitions.LinePattern)m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing, colorint, m_lineStyle.m_lineState, true);
                        m_ddBorder0[pageIndex].AddDrawData(dd);
                        dd = m_chart.m_rd.MakeLineDrawData(edges, false, 1, ElvaRo.RenderingDefinitions.LinePattern.Solid, m_lineStyle.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing, colorint, m_lineStyle.m_lineState, true);
                        m_ddBorder0FillWidth1[pageIndex].AddDrawData(dd);
                    }
                    else
                    {
                        m_ddBorder1 = m_chart.m_rd.MakeLineDrawData(edges, false, (float)m_lineStyle.m_dWidth, (ElvaRo.RenderingDefinitions.LinePattern)m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing, colorint, m_lineStyle.m_lineState, true);
                        m_ddBorder1FillWidth1 = m_chart.m_rd.MakeLineDrawData(edges, false, 1, ElvaRo.RenderingDefinitions.LinePattern.Solid, m_lineStyle.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing, colorint, m_lineStyle.m_lineState, true);
                    }
                }
                // Calculate screen bounds
                PointDouble2D[] tmp = { new PointDouble2D(xmin, ymin), new PointDouble2D(xmax, ymax) };
                PointFloat[] fillpoints = null;

                // Converts the corners of the data bounding box to screen. Min and Abs make the
                // rectangle independent of which corner lands top-left, which depends on axis
                // direction.
                m_chart.m_viewXY.anapf(indexOfDrawingThread, tmp, offsetX, offsetY, minValuesSegmentAxes, maxValuesSegmentAxes, m_axisX, m_axisY, ref fillpoints);

                if (indexOfDrawingThread == 0)	//Use rectangle to skip point in point-picking-test
                {
                    RectangleRD rTmp = new RectangleRD(Math.Min(fillpoints[0].X, fillpoints[1].X),
                        Math.Min(fillpoints[0].Y, fillpoints[1].Y),
                        Math.Abs(fillpoints[1].X - fillpoints[0].X),
                        Math.Abs(fillpoints[1].Y - fillpoints[0].Y));
                    // The rectangle is clipped to the graph area, so the quick reject in
                    // IsPositionOver ignores the part outside.
                    rTmp.Intersect(segmentBounds);
                    m_rectBB[pageIndex] = rTmp;
                }
                else
                {
                    m_rectBB_MainThread = new RectangleRD(Math.Min(fillpoints[0].X, fillpoints[1].X),
                        Math.Min(fillpoints[0].Y, fillpoints[1].Y),
                        Math.Abs(fillpoints[1].X - fillpoints[0].X),
                        Math.Abs(fillpoints[1].Y - fillpoints[0].Y));
                    m_rectBB_MainThread.Intersect(segmentBounds);
                }

                // Convert values to coords
                m_chart.m_viewXY.anapf(indexOfDrawingThread, m_aPoints, offsetX, offsetY, minValuesSegmentAxes, maxValuesSegmentAxes, m_axisX, m_axisY, ref m_polygonTriangles);
                FixPolygonTriangles(ref m_polygonTriangles);

                if (m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.CenterOfGravity)
                {
                    //Need the same end and start point to calculate center of gravity
                    PointDouble2D[] pointsclosed = new PointDouble2D[m_polygonTriangles.Length + 1];
                    for (int i = 0; i < m_polygonTriangles.Length; i++)
                        pointsclosed[i] = new PointDouble2D(m_polygonTriangles[i].X, m_polygonTriangles[i].Y);
                    pointsclosed[m_polygonTriangles.Length] = pointsclosed[0];
                    PointDouble2D center = ChartTools.CalcPolygonCenterOfGravity(pointsclosed);
                    m_centerOfGravity = new PointFloat((float)center.X, (float)center.Y);		//Save value to property
                }
                // When triangles are dirty, m_polygonTriangles is replaced by a flat triangle list,
                // three points per triangle, which MakeTriangleDrawData below consumes.
                CalculatePolygonTriangles();
                // Build fill
                if (indexOfDrawingThread == 0)
                {
                    DrawData ddLocal = null;
                    m_ddFillStencil0[pageIndex].DisposeAndClear();
                    // XOR of the axis reversals. One reversed axis mirrors the shape and flips the
                    // triangle winding, while two mirrors cancel.
                    m_chart.m_rd.MakeTriangleDrawData(ref ddLocal, m_polygonTriangles.ToRenderingType(), ColorRD.White, m_axisY.m_bReversed ^ m_axisX.m_bReversed);
                    m_ddFillStencil0[pageIndex].AddDrawData(ddLocal);
                }
                else
                {
                    m_chart.m_rd.MakeTriangleDrawData(ref m_ddFillStencil1, m_polygonTriangles.ToRenderingType(), ColorRD.White, m_axisY.m_bReversed ^ m_axisX.m_bReversed);
                }
            }
        }

        /// <summary>
        /// Page 0 frees every paged draw data list and its bounds, and any other value frees the
        /// single sweep page data. The fill draw data is freed in both cases.
        /// </summary>
        private void FreeBorderRenderer(int indexOfDrawingThread)
        {
            if (indexOfDrawingThread == 0)
            {
                m_ddBorder0.DisposeAllAndClear();
                m_ddBorder0FillWidth1.DisposeAllAndClear();
                m_ddFillStencil0.DisposeAllAndClear();
                m_rectBB.Clear();
            }
            else
            {
                DrawData.DisposeAndNull(ref m_ddBorder1);
                DrawData.DisposeAndNull(ref m_ddBorder1FillWidth1);
                DrawData.DisposeAndNull(ref m_ddFillStencil1);
                m_rectBB_MainThread = RectangleRD.Empty;
            }
            if (m_fill != null)
                m_fill.FreeDrawData();
        }

        internal override void FreeLegendBoxIconData()
        {
            base.FreeLegendBoxIconData();
            DrawData.DisposeAndNull(ref m_ddLegendBoxIconBorder);
        }

        /// <summary>
        /// Returns the page whose axis range holds the active X range, searching the fill list,
        /// then the border list, then the width-1 border list. If none matches, a new page is
        /// appended to all four page lists together, so one index is valid in each. The result is
        /// never negative.
        /// </summary>
        internal int GetRenderDataIndex()
        {
            int pageIndex = -1;

            if (0 < m_ddFillStencil0.Count)
            {
                for (int i = 0; i < m_ddFillStencil0.Count; ++i)
                {
                    if (m_ddFillStencil0[i].Contains(m_axisX.m_activeAxisRange))
                    {
                        pageIndex = i;
                        break;
                    }
                }
            }
            if (pageIndex < 0)
            {
                for (int i = 0; i < m_ddBorder0.Count; ++i)
                {
                    if (m_ddBorder0[i].Contains(m_axisX.m_activeAxisRange))
                    {
                        pageIndex = i;
                        break;
                    }
                }
            }
            if (pageIndex < 0)
            {
                for (int i = 0; i < m_ddBorder0FillWidth1.Count; ++i)
                {
                    if (m_ddBorder0FillWidth1[i].Contains(m_axisX.m_activeAxisRange))
                    {
                        pageIndex = i;
                        break;
                    }
                }
            }
            if (pageIndex < 0)
            {
                m_ddFillStencil0.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
                m_ddBorder0FillWidth1.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
                m_ddBorder0.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
                m_rectBB.Add(default(RectangleRD));
                pageIndex = m_ddFillStencil0.Count - 1;
            }
            return pageIndex;
        }

        /// <inheritdoc></inheritdoc>
        internal override bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus device, bool cursorHandled, bool optionA, bool optionB)
        {
            bool result = base.InteractiveDeviceStateChanged(args, eventType, device, cursorHandled, optionA, optionB);
            // A change in interaction state drops the draw data, so the border is rebuilt with or
            // without the highlight colour.
            if (m_enumPrevState != m_interactionState)
                FreeDrawData();
            return result;
        }

        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            if ((null == m_chart) || (null == m_chart.m_rd))
                return false;

            // Draw data and rectangles are in pixels, so DIP input is converted first.
            if (useDIP)
                ConvertDIPsToPixels(ref x, ref y);

            // With stacked segments, a point outside this series' Y segment is never over it.
            if (m_bLimitYToStackSegment && m_axisY is AxisY yax)
            {
                yax.GetGraphSegmentTopAndHeight(out float top, out float height);
                if (y < top || (top + height) < y)
                    return false;
            }

            bool proceed = true;
            // Cheap bounds test. A point inside any page 0 rectangle skips the sweep rectangle
            // check; otherwise a point outside the sweep rectangle returns false before any draw
            // data is touched.
            if (m_rectBB != null)
            {
                foreach (var rf in m_rectBB)
                {
                    if (rf.X <= x && x <= rf.Right &&
                        rf.Y <= y && y <= rf.Bottom)
                    {
                        proceed = false;
                        break;
                    }
                }
            }

            if (proceed)
            {
                if (x < m_rectBB_MainThread.Left || m_rectBB_MainThread.Right < x ||
                    y < m_rectBB_MainThread.Top || m_rectBB_MainThread.Bottom < y)
                {
                    return false;
                }
            }

            // Fill is tested before border, and a hit on either counts.
            foreach (var dd in m_ddFillStencil0)
            {
                if (dd.IsPointInside(x, y, m_chart.m_rd))
                    return true;
            }
            if (m_chart.m_rd.IsMouseOverDrawData(m_ddFillStencil1, x, y))
                return true;

            foreach (var dd in m_ddBorder0)
            {
                if (dd.IsPointInside(x, y, m_chart.m_rd))
                    return true;
            }
            if (m_chart.m_rd.IsMouseOverDrawData(m_ddBorder1, x, y))
                return true;

            return false;
        }
    }
}
