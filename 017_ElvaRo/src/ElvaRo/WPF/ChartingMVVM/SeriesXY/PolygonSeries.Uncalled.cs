// Out of the build: first-commit members of PolygonSeries.cs, kept verbatim. Uncalled (their names occur in no other line of 014-018/021-023), written on members declared nowhere.
using System;
using ElvaRo.Common.InternalExtensions;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using System.ComponentModel;

namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
	public partial class PolygonSeries
	{
        /// <summary>
        /// Overridable virtual method for freeing GPU resources.
        /// </summary>
        internal override void FreeGPUResources()
        {
            base.FreeGPUResources();

            PrimitiveMdx.Free(ref m_legendBox_lineStrip);
            PrimitiveMdx.Free(ref m_legendBox_Polygon);
        }

        // Moved here verbatim from PolygonSeries.cs: fields and methods written on an engine API no part declares
        // (PrimitiveMdx, ViewportPrimitive, AllocateLineStripMdx/AllocatePolygonMdx, UIKeyAndMouseKeyState/HandleInput). Their 016 twins
        // are joined in PolygonSeries.DrawDataAndHitTest.cs under these names.
        /// <summary>
        /// Polygon of the update thread.
        /// </summary>
        [NonSerialized]
        internal PrimitiveMdx m_polygon_MainThread;

        /// <summary>
        /// Border line strip of the update thread.
        /// </summary>
        [NonSerialized]
        internal PrimitiveMdx m_lineStrip_MainThread;

        /// <summary>
        /// 1px border line strip of the update thread.
        /// </summary>
        [NonSerialized]
        internal PrimitiveMdx m_lineStrip_MainThread1px;

        [NonSerialized]
        internal PrimitiveMdx m_legendBox_lineStrip;

        [NonSerialized]
        internal PrimitiveMdx m_legendBox_Polygon;

        /// <summary>
        /// Polygon regions of the render thread.
        /// </summary>
        [NonSerialized]
        internal List<ViewportPrimitive> m_polygon_region = new List<ViewportPrimitive>();

        /// <summary>
        /// Border line strips of the render thread.
        /// </summary>
        [NonSerialized]
        internal List<ViewportPrimitive> m_lineStrip_Border = new List<ViewportPrimitive>();

        /// <summary>
        /// 1px border line strips of the render thread.
        /// </summary>
        [NonSerialized]
        internal List<ViewportPrimitive> m_lineStrip_Border1px = new List<ViewportPrimitive>();


        /// <summary>
        /// Prepares series for drawing.
        /// </summary>
        /// <param name="offsetX">Offset in X direction.</param>
        /// <param name="offsetY">Offset in Y direction.</param>
        /// <param name="minValuesSegmentAxes">Minimum values.</param>
        /// <param name="maxValuesSegmentAxes">Maximum values.</param>
        /// <param name="indexOfDrawingThread">Index of the drawing thread.</param>
        /// <param name="segmentBounds">Bounds of the segment.</param>
        internal void RebuildDrawData(float offsetX, float offsetY, double minValuesSegmentAxes, double maxValuesSegmentAxes, int indexOfDrawingThread, RectangleRD segmentBounds)
        {
            // Builds the border strips, hit box and fill triangles for one axis segment. Index 0
            // writes into the per-render-context lists at GetRenderDataIndex. Any other index
            // writes the single _MainThread fields, which IsPositionOver also checks.
            if ((null == m_axisY)
                || (null == m_axisX)
                || (null == m_chart.m_viewXY))
            {
                return;
            }

            // With no points or a hidden series nothing is rebuilt, and primitives from an earlier
            // pass stay as they are.
            if ((lastNumberOfVertices < 1)
                || !m_bVisible
                || (m_chart == null))
            {
                return;
            }

            double minYAxisValues = m_axisY.m_dMinimum;
            double maxYAxisValues = m_axisY.m_dMaximum;

            lock (m_lockDataPoints)
            {
                m_stat.StatDataValid = false;
                double curValX;
                double curValY;
                double realMinX = double.MaxValue;
                double realMaxX = double.MinValue;
                double realMinY = double.MaxValue;
                double realMaxY = double.MinValue;

                // The count is read again under the lock so it matches m_aPoints even if setPoints
                // ran after the check above.
                int temp_num_of_vertices = lastNumberOfVertices;
                m_stat.PointCount = temp_num_of_vertices;
                for (int X = 0; X < temp_num_of_vertices; X++)
                {
                    curValX = m_aPoints[X].m_X;
                    curValY = m_aPoints[X].m_Y;

                    if (curValY < realMinY)
                    {
                        realMinY = curValY;
                    }
                    if (realMaxY < curValY)
                    {
                        realMaxY = curValY;
                    }
                    if (curValX < realMinX)
                    {
                        realMinX = curValX;
                    }
                    if (realMaxX < curValX)
                    {
                        realMaxX = curValX;
                    }
                }

                m_stat.XMin = realMinX;
                m_stat.XMax = realMaxX;

                // The Visible statistics take the range of all points, not only the part inside
                // the axis ranges.
                m_stat.VisibleYMax = realMaxY;
                m_stat.VisibleYMin = realMinY;
                m_stat.VisibleXMin = realMinX;
                m_stat.VisibleXMax = realMaxX;

                m_stat.StatDataValid = true;

                // This stays false when the early return below is taken, and is set to true only
                // once the polygon overlaps the segment.
                m_bInsideStackSegment = false;

                //- if the series does not intersect with the axis intervals -> don't draw
                if (m_bLimitYToStackSegment)
                {
                    // X is compared with the segment's own range, while Y uses the full Y axis
                    // range read before the lock. Example: points with X from 5 to 8 and a segment
                    // from 0 to 4 are skipped.
                    if ((realMaxX < minValuesSegmentAxes) || (maxValuesSegmentAxes < realMinX)
                        || (realMaxY < minYAxisValues) || (maxYAxisValues < realMinY))
                    {
                        return;
                    }
                }

                m_bInsideStackSegment = true;

                PointDouble2D[] myPoints;
                // The border strip must be closed, so the first point is appended when the outline
                // is open. Example: three points give four strip points, the last equal to the
                // first. An outline that already ends on its first point is used as it is.
                if ((m_aPoints[0].m_X != m_aPoints[temp_num_of_vertices - 1].m_X) || (m_aPoints[0].m_Y != m_aPoints[temp_num_of_vertices - 1].m_Y))
                {
                    // The extra slot at index temp_num_of_vertices holds the closing point.
                    // m_apolygonPointsXY can therefore be one longer than m_aPoints, which
                    // SolveNearestDataPoint allows for.
                    myPoints = new PointDouble2D[temp_num_of_vertices + 1];
                    Array.Copy(m_aPoints, myPoints, temp_num_of_vertices);

                    myPoints[temp_num_of_vertices].m_X = m_aPoints[0].m_X;
                    myPoints[temp_num_of_vertices].m_Y = m_aPoints[0].m_Y;
                }
                else
                {
                    myPoints = m_aPoints;
                }

                m_chart.m_viewXY.ConvertPointArrayToPointFinalXY(indexOfDrawingThread, myPoints, offsetX, offsetY, minValuesSegmentAxes, maxValuesSegmentAxes, m_axisX, m_axisY, ref m_apolygonPointsXY);

                //- index of the render data of the current segment
                int ind = GetRenderDataIndex();

                if (m_bBorderVisible)
                {
                    int childHighlightColor = m_lineStyle.m_color.ToArgb();
                    // The border color is tinted only while both highlight states are set. Simple
                    // mode mixes in the default highlight color. Other modes use the chart's
                    // highlight color and raise the chart's highlight counter.
                    if (m_mouseHighlight != Highlight.None && m_currentHighlight != Highlight.None)
                    {
                        if (m_mouseHighlight == Highlight.Simple)
                        {
                            childHighlightColor = m_lineStyle.m_color.GetHighlightedColor(m_colorSimpleHighlight.ColorToColorRD(DefaultColors.DefaultUIColorForHighlight), 50.0).ToArgb();
                        }
                        else
                        {
                            m_chart.m_iHighlightCount++;
                            childHighlightColor = m_lineStyle.m_color.GetHighlightedColor(m_chart.m_colorHighlight, 50.0).ToArgb();
                        }
                    }

                    if (0 == indexOfDrawingThread)
                    {
                        //- Render thread

                        PrimitiveMdx lsManagedData = m_chart.m_rd.AllocateLineStripMdx(m_apolygonPointsXY, false, (float)this.m_lineStyle.m_dWidth,
                            m_colorSimpleHighlight.ToRdLinePattern(this.m_lineStyle.m_enumPattern),
                            this.m_lineStyle.m_iPatternScale,
                            (RdLineAntialias)this.m_lineStyle.m_enumAntiAliasing,
                            childHighlightColor,
                            this.m_lineStyle.m_dThickening,
                            true, false, false);
                        m_lineStrip_Border[ind].SetData(lsManagedData);

                        //- Line copy with 1px width
                        lsManagedData = m_chart.m_rd.AllocateLineStripMdx(m_apolygonPointsXY, false, 1f,
                            RdLinePattern.Solid,
                            this.m_lineStyle.m_iPatternScale,
                            (RdLineAntialias)this.m_lineStyle.m_enumAntiAliasing,
                            childHighlightColor,
                            this.m_lineStyle.m_dThickening,
                            true, false, false);
                        m_lineStrip_Border1px[ind].SetData(lsManagedData);
                    }
                    else
                    {
                        //- Update thread

                        m_lineStrip_MainThread = m_chart.m_rd.AllocateLineStripMdx(m_apolygonPointsXY, false, (float)this.m_lineStyle.m_dWidth,
                            m_colorSimpleHighlight.ToRdLinePattern(this.m_lineStyle.m_enumPattern),
                            this.m_lineStyle.m_iPatternScale,
                            (RdLineAntialias)this.m_lineStyle.m_enumAntiAliasing,
                            childHighlightColor,
                            this.m_lineStyle.m_dThickening,
                            true, false, false);

                        //- Line copy with 1px width
                        m_lineStrip_MainThread1px = m_chart.m_rd.AllocateLineStripMdx(m_apolygonPointsXY, false, 1f,
                            RdLinePattern.Solid,
                            this.m_lineStyle.m_iPatternScale,
                            (RdLineAntialias)this.m_lineStyle.m_enumAntiAliasing,
                            childHighlightColor,
                            this.m_lineStyle.m_dThickening,
                            true, false, false);
                    }
                }//- if viz


                // Only the two data corners are converted. Min and Abs below give a box of
                // positive size even when screen Y runs opposite to the data or an axis is
                // reversed.
                PointDouble2D[] aPoints0 = new PointDouble2D[] {
                    new PointDouble2D(realMinX, realMinY),
                    new PointDouble2D(realMaxX, realMaxY) };

                PointFloat[] displayPoints = null;

                //- bounding box corners in screen coordinates
                m_chart.m_viewXY.ConvertPointArrayToPointFinalXY(indexOfDrawingThread, aPoints0, offsetX, offsetY, minValuesSegmentAxes, maxValuesSegmentAxes, m_axisX, m_axisY, ref displayPoints);

                //- Make BBox out of the points
                if (0 == indexOfDrawingThread) //- Render thread
                {
                    RectangleRD rd = new RectangleRD(
                        Math.Min(displayPoints[0].X, displayPoints[1].X),
                        Math.Min(displayPoints[0].Y, displayPoints[1].Y),
                        Math.Abs(displayPoints[1].X - displayPoints[0].X),
                        Math.Abs(displayPoints[1].Y - displayPoints[0].Y));

                    // Clipping keeps the hit box inside the segment, so a polygon that reaches
                    // past the axis range is not picked outside the graph.
                    rd.ClipToRect(segmentBounds);

                    //- Used by IsPositionOver method
                    m_rectBB[ind] = rd;
                }
                else //-  Update thread
                {
                    m_rectBB_MainThread = new RectangleRD(
                        Math.Min(displayPoints[0].X, displayPoints[1].X),
                        Math.Min(displayPoints[0].Y, displayPoints[1].Y),
                        Math.Abs(displayPoints[1].X - displayPoints[0].X),
                        Math.Abs(displayPoints[1].Y - displayPoints[0].Y));

                    m_rectBB_MainThread.ClipToRect(segmentBounds);
                }

                //- Conversion to display coordinates for the whole polygon
                m_chart.m_viewXY.ConvertPointArrayToPointFinalXY(indexOfDrawingThread, m_aPoints, offsetX, offsetY, minValuesSegmentAxes, maxValuesSegmentAxes, m_axisX, m_axisY, ref m_polygonTriangles);

                FixPolygonTriangles(ref m_polygonTriangles);

                CalculatePolygonTriangles();

                if (m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.CenterOfGravity)
                {
                    PointFloat[] polygonPoints = new PointFloat[this.m_polygonTriangles.Length + 1];
                    System.Array.Copy(this.m_polygonTriangles, polygonPoints, this.m_polygonTriangles.Length);
                    polygonPoints[this.m_polygonTriangles.Length] = polygonPoints[0];
                    PointFloat centerOfGravity = ChartTools.ComputeCenterOfGravity(polygonPoints);
                    m_centerOfGravity = new PointFloat(centerOfGravity.X, centerOfGravity.Y);
                }

                if (0 == indexOfDrawingThread) //- Render thread
                {
                    PrimitiveMdx polygonManagedData00 = null;

                    // The flag is true when exactly one axis is reversed: one mirror flips the
                    // winding of the screen triangles, and two mirrors cancel out.
                    m_chart.m_rd.AllocatePolygonMdx(ref polygonManagedData00, m_polygonTriangles, ColorRD.White, m_axisY.m_bReversed ^ m_axisX.m_bReversed);
                    m_polygon_region[ind].SetData(polygonManagedData00);
                }
                else
                {
                    m_chart.m_rd.AllocatePolygonMdx(ref m_polygon_MainThread, m_polygonTriangles, ColorRD.White, m_axisY.m_bReversed ^ m_axisX.m_bReversed);
                }
            }//- lock
        }
        /// <summary>
        /// Frees memory.
        /// </summary>
        /// <param name="indexOfDrawingThread">Index of the drawing thread.</param>
        private void FreeBorderRenderer(int indexOfDrawingThread)
        {
            // The four render-thread lists are cleared together, so the indices handed out by
            // GetRenderDataIndex stay aligned across them.
            if (0 == indexOfDrawingThread)
            {
                ExtensionsClass.DisposeAllAndClear(m_lineStrip_Border);
                ExtensionsClass.DisposeAllAndClear(m_lineStrip_Border1px);
                ExtensionsClass.DisposeAllAndClear(m_polygon_region);
                m_rectBB.Clear();
            }
            else
            {
                PrimitiveMdx.Free(ref m_lineStrip_MainThread);
                PrimitiveMdx.Free(ref m_lineStrip_MainThread1px);
                PrimitiveMdx.Free(ref m_polygon_MainThread);
                m_rectBB_MainThread = RectangleRD.Empty;
            }

            if (null != this.m_fill)
            {
                this.m_fill.FreeDrawData();
            }
        }

        /// <summary>
        /// Overriden method for handling input events.
        /// </summary>
        /// <param name="objData">Event related data.</param>
        /// <param name="UserInputEventType">Event type.</param>
        /// <param name="uiState">State of alt/ctrl/nothing pressed.</param>
        /// <param name="bClicked">Is something clicked or some wheel scrolled.</param>
        /// <param name="bDoubleClicked">Is something double clicked.</param>
        /// <param name="bContextMenuNeeded">Is context menu needed.</param>
        /// <returns>True if object accepted the event, otherwise false.</returns>
        internal override bool HandleInput(
            UserInteractiveDeviceEventArgs objData,
            UserInteractiveDeviceEventType UserInputEventType,
            UIKeyAndMouseKeyState uiState,
            bool bClicked, bool bDoubleClicked, bool bContextMenuNeeded)
        {
            bool success = base.HandleInput(objData, UserInputEventType, uiState, bClicked, bDoubleClicked, bContextMenuNeeded);

            // A change of highlight state drops the built primitives, so the next build uses the
            // tinted or plain border color.
            if (m_previousHighlight != m_currentHighlight)
            {
                FreeDrawData(false);
            }
            return success;
        }

        /// <summary>
        /// Overriden method to return boolean if object is over the given position.
        /// </summary>
        /// <param name="x">Position to be checked for object.</param>
        /// <param name="y">Position to be checked for object.</param>
        /// <param name="useDIP">If true, DIP to pixel conversion is executed first.</param>
        /// <returns>true when object has been found on the given position.</returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            if (m_chart == null || m_chart.m_rd == null)
            {
                return false;
            }

            if (useDIP)
            {
                UserInteractiveObject.MouseCoordinatesToUnfocused(ref x, ref y);
            }

            // With stacked Y segments, a position outside this axis's vertical band is never over
            // the series.
            if (m_bLimitYToStackSegment && m_axisY != null)
            {
                float top;
                float height;
                m_axisY.GetGraphSegmentTopAndHeight(out top, out height);
                if (y < top || top + height < y)
                {
                    return false;
                }
            }

            // Box rejection comes first. A hit in any render-thread box skips the update-thread
            // box; without one, the position must lie in m_rectBB_MainThread to go on.
            bool noPickingInHotSpot = true;
            if (m_rectBB != null)
            {
                foreach (RectangleRD item in m_rectBB)
                {
                    if (item.X <= x && x <= item.Right && item.Y <= y && y <= item.Bottom)
                    {
                        noPickingInHotSpot = false;
                        break;
                    }
                }
            }

            if (noPickingInHotSpot)
            {
                RectangleRD bbox = m_rectBB_MainThread;
                if (x < bbox.Left || bbox.Right < x || y < bbox.Top || bbox.Bottom < y)
                {
                    return false;
                }
            }

            // The fill is tested before the border, and render-thread primitives before the
            // update-thread one. The 1px border strips are not tested.
            foreach (ViewportPrimitive item in m_polygon_region)
            {
                if (item.IsPositionOver(x, y, m_chart.m_rd))
                {
                    return true;
                }
            }

            if (m_chart.m_rd.IsMouseOverDrawData(m_polygon_MainThread, x, y))
            {
                return true;
            }

            foreach (ViewportPrimitive item in m_lineStrip_Border)
            {
                if (item.IsPositionOver(x, y, m_chart.m_rd))
                {
                    return true;
                }
            }

            if (m_chart.m_rd.IsMouseOverDrawData(m_lineStrip_MainThread, x, y))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the index of the render data for the current X axis drawing context. Creates new render data if not found.
        /// </summary>
        /// <returns>Render data index.</returns>
        internal int GetRenderDataIndex()
        {
            // The four lists grow together, so an index found in any one of them is valid in all
            // four.
            int index = -1;
            if (0 < m_polygon_region.Count)
            {
                for (int i = 0; i < m_polygon_region.Count; i++)
                {
                    if (m_polygon_region[i].Matches(m_axisX.m_activeAxisRange))
                    {
                        index = i;
                        break;
                    }
                }
            }

            if (index < 0)
            {
                for (int i = 0; i < m_lineStrip_Border.Count; i++)
                {
                    if (m_lineStrip_Border[i].Matches(m_axisX.m_activeAxisRange))
                    {
                        index = i;
                        break;
                    }
                }
            }

            if (index < 0)
            {
                for (int i = 0; i < m_lineStrip_Border1px.Count; i++)
                {
                    if (m_lineStrip_Border1px[i].Matches(m_axisX.m_activeAxisRange))
                    {
                        index = i;
                        break;
                    }
                }
            }

            // A new render context appends one entry to each of the four lists. The bounding box
            // starts as a default value until RebuildDrawData sets it.
            if (index < 0)
            {
                m_polygon_region.Add(new ViewportPrimitive(m_axisX.m_activeAxisRange));
                m_lineStrip_Border1px.Add(new ViewportPrimitive(m_axisX.m_activeAxisRange));
                m_lineStrip_Border.Add(new ViewportPrimitive(m_axisX.m_activeAxisRange));
                m_rectBB.Add(default(RectangleRD));
                index = m_polygon_region.Count - 1;
            }

            return index;
        }

}
}
