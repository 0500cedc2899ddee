/*
 * Draws the XY view's line collections through the GDI renderer and builds polygon draw data from
 * screen points. DrawLineCollectionsGDI walks the view's collection list and keeps those in the
 * requested layer that are assigned to the given X axis. For each one it validates the axes, works
 * out a clip rectangle, rebuilds the draw data for the sweep page, and skips it if its statistics
 * lie outside the visible range. It then draws, optionally through a stencil that excludes clip
 * areas. MakePolygonAreaGDI runs points through OptimizePolygon, which collapses runs of points
 * lying beyond the same edge of the plot margins before a solid-brush polygon is made.
 */
using System;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using WPF = ElvaRo.WPF;
using ElvaRo.RenderingEngines;
using ElvaRo.RenderingEngines.Gdi;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using Common = ElvaRo.Common;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Views.ViewPolar;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region privateStuff

        #region GDI+ drawing

        /////////////////////////////////////////////////////////////////////
        // Method	:	void DrawLineCollectionsGDI(AxisX axisX, double xMinimum, 
        //				double xMaximum, int sweepPageIndex, ElvaRo.RenderingDefinitions.RectangleRD clipRect, 
        //				bool behind, bool hasOverlappingScaleBreak)
        // Purpose	:	Draw visible LineCollections.
        // Parameters:	AxisX axisX 			= Xaxis.
        //				double xMinimum 		= Minimum Xvalue of the Xaxis.
        //				double xMaximum 		= Maximum Xvalue of the Xaxis.
        //				int sweepPageIndex 	= SweepPageIndex.
        //				RenderingDefinitions.RectangleRD clipRect 	= clip rectangle.
        //				bool behind				= Draw bahind or in front of other chart objects. 
        // Returns	:	void.
        /////////////////////////////////////////////////////////////////////
        private void DrawLineCollectionsGDI(AxisX axisX, double xMinimum,
			double xMaximum, int sweepPageIndex, ElvaRo.RenderingDefinitions.RectangleRD clipRect, 
			bool behind, bool hasOverlappingScaleBreak)
		{
            // A null or empty collection list means nothing to draw.
            int n = (m_viewXY.m_listLineCollections != null) ? (m_viewXY.m_listLineCollections.Count) : (0);
            if (n < 1)
                return;

			bool bOverlappingScaleBreak = false;

            // clipRect is reassigned per collection, so the incoming rectangle is kept here to
            // restore it and to intersect segment clips against it.
            ElvaRo.RenderingDefinitions.RectangleRD clipRect0 = new ElvaRo.RenderingDefinitions.RectangleRD(clipRect.Location, clipRect.Size);
            // Layered is used when the view has no axis layout object; segment clipping below only
            // applies for Stacked or Segmented.
            YAxesLayout layout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
                layout = m_viewXY.m_axisLayout.m_YAxesLayout;

            //draw directly to image file if chart destination is image
            bool drawToImage = (m_dcGDI.m_destination != Destination.FileSVG) ? true : false;

            // Resets the renderer clip to GDIRectFEmpty before any per-collection clip is set.
            m_rdGDI.SetClipRect(GDIRectFEmpty);
            // Each call draws only the collections whose m_bBehind equals behind, so the behind
            // and front layers each need their own call.
            for (int i = 0; i < n; i++)
			{
                LineCollection lines = (LineCollection)(m_viewXY.m_listLineCollections[i]);
                if (lines != null)
                    lines.SetSubNodeOwners(m_viewXY);
				
				// Axis checks run for every collection in this layer, even hidden ones, and a bad
				// X or Y axis index aborts drawing with a ChartException.
				if (lines.m_bBehind == behind)
				{
					// Set X axis for LineCollection and check if the x axis index is OK.
					if (!m_viewXY.CheckAndUpdateSeriesXAxis(lines))
						throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid x-axis or index for LineCollection in when trying to draw.", false);

					// Set Y axis for LineCollection and check if the y axis index is OK.
					if (!m_viewXY.CheckAndUpdateSeriesYAxis(lines))
						throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid y-axis or index for LineCollection in when trying to draw.", false);

					if (lines.m_bVisible  && lines.m_iAssignXAxisIndex >= 0 && lines.m_iAssignYAxisIndex >= 0)
					{
                        if (lines.m_axisX == null || lines.m_axisY == null)
                            lines.SetSubNodeOwners(m_viewXY);

                        // Only collections bound to the X axis being drawn are rendered in this
                        // call.
                        if ((lines.m_axisX == axisX) && (bOverlappingScaleBreak == false))
                        {
                            AxisY axisY = lines.m_axisY;
                            if (axisY != null)
                            {
                                // Restores the full clip so a segment clip from the previous
                                // collection does not carry over.
                                clipRect = clipRect0;
                                float yTop, yHeight;
                                axisY.GetGraphSegmentTopAndHeight(out yTop, out yHeight);
                                // Limits drawing to the Y axis's own band: with yTop 100, yHeight
                                // 50 and an incoming clip from y 0 to 400, the clip becomes y 100
                                // to 150 at the original left and width.
                                if (lines.m_bLimitYToStackSegment)
                                {
                                    if (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented)
                                    {
                                        clipRect = new ElvaRo.RenderingDefinitions.RectangleRD(clipRect0.Left, yTop, clipRect0.Width, yHeight);
                                        clipRect.Intersect(clipRect0);
                                    }
                                }

                                // A blinking highlight frees the cached draw data so it is rebuilt
                                // below, and counts as one more active effect.
                                if (lines.IsHighlighted() && lines.m_mouseHighlight == Highlight.Blink)
                                {
                                    lines.FreeDrawData(sweepPageIndex, false);
                                    m_iActiveEffectCount++;
                                }

                                // Page 0 is the double-buffered surface and page 1 the sweeping
                                // surface; any other index rebuilds nothing and finds no draw data
                                // below, so nothing is drawn.
                                if (sweepPageIndex == 0)		// DoubleBuffering.
                                    lines.RebuildDrawDataGDI(xMinimum, xMaximum, 0);
                                else if (sweepPageIndex == 1)	// SweepingBuffering.
                                    lines.RebuildDrawDataGDI(xMinimum, xMaximum, 1);

                                //SpeedLine data visibility check
                                bool notVisible = false;
                                // With valid statistics, the collection is skipped when its
                                // visible extent misses the window: VisibleXMax 5 against xMinimum
                                // 10 hides it, as does a Y extent wholly above axisY.m_dMaximum.
                                if (lines.m_stat.StatDataValid)
                                {
                                    if ((lines.m_stat.VisibleXMax < xMinimum || lines.m_stat.VisibleXMin > xMaximum) ||
                                        (lines.m_stat.VisibleYMax < axisY.m_dMinimum || lines.m_stat.VisibleYMin > axisY.m_dMaximum))
                                        notVisible = true;
                                }
                                if (!notVisible)
                                {

                                    DrawDataGdi dDataGDI = null;
                                    // Picks the draw data built for the same page that was rebuilt
                                    // above.
                                    if (sweepPageIndex == 0 && lines.m_ddLines0GDI != null)             // Drawing with buffering
                                        dDataGDI = lines.m_ddLines0GDI;
                                    else if (sweepPageIndex == 1 && lines.m_ddLines1GDI != null)        // Drawing to the SweepingSurface and to the normal surface
                                        dDataGDI = lines.m_ddLines1GDI;
                                    if (dDataGDI != null)
                                    {
                                        // drawToImage is true for every destination except
                                        // FileSVG; it decides whether the clip rectangle is set
                                        // before or after the stencil is built.
                                        if (drawToImage)
                                            m_rdGDI.SetClipRect(clipRect);
                                        // Clip areas are built as draw data within the Y axis
                                        // segment and cut out of the stencil, so lines are hidden
                                        // inside them.
                                        if (lines.m_aClipAreas != null)
                                        {
                                            float yTop2, yHeight2;
                                            lines.m_axisY.GetGraphSegmentTopAndHeight(out yTop2, out yHeight2);
                                            DrawDataGdi clipDData = MakeClipAreasDrawDataGDI(lines, xMinimum, xMaximum, yTop2, yHeight2);
                                            m_rdGDI.ExcludeDrawDataFromStencil(clipDData);
                                            m_rdGDI.ApplyStencil();
                                        }
                                        if (!drawToImage)
                                            m_rdGDI.SetClipRect(clipRect);
                                        m_rdGDI.DrawWithDrawData(dDataGDI,true);
                                        if (lines.m_aClipAreas != null)
                                        {
                                            // The stencil is turned off after this collection so
                                            // it does not mask collections drawn later.
                                            m_rdGDI.DisableStencil();
                                        }
                                    }
                                }
                            }
						}
					}
				}
			}
		}

        /////////////////////////////////////////////////////////////////////
        // Method	:	DrawDataGdi MakePolygonAreaGDI(ElvaRo.RenderingDefinitions.PointFloat[] pointFloat, Fill fill)
        // Purpose	:	Make a to draw.
        // Parameters:	ElvaRo.RenderingDefinitions.PointFloat[] pointFloat	= Convert from points.
        //				Fill fill												= Fill. 
        // Returns	:	DrawData.
        /////////////////////////////////////////////////////////////////////
        private DrawDataGdi MakePolygonAreaGDI(ElvaRo.RenderingDefinitions.PointFloat[] pointFloat, Fill fill)
        {
            // Null or empty input yields no draw data; a single point passes this check but
            // OptimizePolygon returns an empty array for it.
            if ((pointFloat == null) || (pointFloat.Length < 1))
                return (null);

            DrawDataGdi dDataGDI = new DrawDataGdi(DrawDataGdi.DDType.Polygon);
            // Screen points are reduced against the plot margins before they become the polygon
            // outline.
            ElvaRo.RenderingDefinitions.PointFloat[] fpts = OptimizePolygon(pointFloat);

            dDataGDI.AddPoints(fpts);
            // The polygon gets a solid brush in the fill's colour, so fill must not be null.
            dDataGDI.m_brush = new System.Drawing.SolidBrush(fill.m_color.ToWinFormsColor());
            return (dDataGDI);
        }

        /// <summary>
        /// Optimize polygon
        /// </summary>
        private ElvaRo.RenderingDefinitions.PointFloat[] OptimizePolygon(ElvaRo.RenderingDefinitions.PointFloat[] points)
        {
            // len is the last index and bounds the main loop, so points[len] is only read as a
            // lookahead and is added only when it ends a run of points outside the margins.
            int len = points.Length - 1;

            ElvaRo.RenderingDefinitions.PointFloat prevPoint = points[len];
            List<ElvaRo.RenderingDefinitions.PointFloat> points2 = new List<ElvaRo.RenderingDefinitions.PointFloat>(len + 1);
            
            int iAddedPointCount = 0;
            // The clip box is the plot area in pixels: the left and top margins, and the client
            // size minus the right and bottom margins.
            float iClipLeft = m_viewXY.m_iMarginLeft;
            float iClipTop = m_viewXY.m_iMarginTop;
            float iClipRight = m_iClientSizeW - m_viewXY.m_iMarginRight;
            float iClipBottom = m_iClientSizeH - m_viewXY.m_iMarginBottom;
            // The flag is true only until the first point is handled, because every branch clears
            // it, so the trailing-point trim runs only when points[0] lies outside.
            bool previousXisValid = true;
            ElvaRo.RenderingDefinitions.PointFloat point, nextPoint;
            // Edges are tested left, top, right, bottom; a point outside two edges is handled by
            // the first one that matches.
            for (int ii = 0; ii < len; ii++)
            {
                bool noAdd = false;
                point = points[ii];
                int jj = ii + 1;
                nextPoint = points[jj];

                // Advances jj over following points also left of the clip; noAdd marks that at
                // least one was skipped.
                if (point.X < iClipLeft)
                {
                    noAdd = false;
                    while (nextPoint.X < iClipLeft && jj < len)
                    {
                        jj++;
                        nextPoint = points[jj];
                        noAdd = true;
                    }
                    // Moves len back over trailing points left of the clip, then adds three back
                    // up to the last index; with 10 points and indices 7 to 9 outside, len goes
                    // from 9 to 5, then to 8.
                    if (previousXisValid)
                    {
                        bool prevChanged = false;
                        while ((prevPoint.X < iClipLeft) && (0 < len))
                        {
                            prevPoint = points[len--];
                            prevChanged = true;
                        }
                        if (prevChanged)
                        {
                            len += 3;
                        }
                        if (points.Length <= len)
                            len = points.Length - 1;

                        previousXisValid = false;
                    }
                }
                else if (point.Y < iClipTop)
                {
                    noAdd = false;
                    while (nextPoint.Y < iClipTop && jj < len)
                    {
                        jj++;
                        nextPoint = points[jj];
                        noAdd = true;
                    }
                    if (previousXisValid)
                    {
                        bool prevChanged = false;
                        while ((prevPoint.Y < iClipTop) && (0 < len))
                        {
                            prevPoint = points[len--];
                            prevChanged = true;
                        }
                        if (prevChanged)
                        {
                            len += 3;
                        }
                        if (points.Length <= len)
                            len = points.Length - 1;

                        previousXisValid = false;
                    }
                }
                else if (point.X > iClipRight)
                {
                    noAdd = false;
                    while (nextPoint.X > iClipRight && jj < len)
                    {
                        jj++;
                        nextPoint = points[jj];
                        noAdd = true;
                    }
                    if (previousXisValid)
                    {
                        bool prevChanged = false;
                        while ((prevPoint.X > iClipRight) && (0 < len))
                        {
                            prevPoint = points[len--];
                            prevChanged = true;
                        }
                        if (prevChanged)
                        {
                            len += 3;
                        }
                        if (points.Length <= len)
                            len = points.Length - 1;

                        previousXisValid = false;
                    }
                }
                else if (point.Y > iClipBottom)
                {
                    noAdd = false;
                    while (nextPoint.Y > iClipBottom && jj < len)
                    {
                        jj++;
                        nextPoint = points[jj];
                        noAdd = true;
                    }
                    if (previousXisValid)
                    {
                        bool prevChanged = false;
                        while ((prevPoint.Y > iClipBottom) && (0 < len))
                        {
                            prevPoint = points[len--];
                            prevChanged = true;
                        }
                        if (prevChanged)
                        {
                            len += 3;
                        }
                        if (points.Length <= len)
                            len = points.Length - 1;

                        previousXisValid = false;
                    }
                }
                else
                {
                    // Inside points are kept unless they equal the last point added, so
                    // consecutive duplicates are dropped.
                    if ((iAddedPointCount == 0) ||
                        ((0 < iAddedPointCount) && ((points2[iAddedPointCount - 1].X != point.X) || (points2[iAddedPointCount - 1].Y != point.Y))))
                    {
                        points2.Add(point);
                        iAddedPointCount++;
                    }
                    previousXisValid = false;
                    continue;
                }

                // Steps back so jj is the last point of the outside run rather than the first
                // point after it.
                if (noAdd)
                {
                    jj--;
                }
                // Keeps only the first and last points of an outside run: if indices 2 to 4 are
                // left of the clip and 5 is inside, points 2 and 4 are added and ii jumps ahead so
                // index 4 is processed next.
                if (ii != jj)
                {
                    if ((iAddedPointCount == 0) || ((0 < iAddedPointCount) && ((points2[iAddedPointCount - 1].X != point.X) || (points2[iAddedPointCount - 1].Y != point.Y))))
                    {
                        points2.Add(point);
                        iAddedPointCount++;
                    }
                    if ((0 < iAddedPointCount) && ((points2[iAddedPointCount - 1].X != points[jj].X) || (points2[iAddedPointCount - 1].Y != points[jj].Y)))
                    {
                        points2.Add(points[jj]);
                        iAddedPointCount++;
                    }
                    ii = jj - 1;
                }
            }
            
            // The result can be shorter than the input; one input point gives an empty array
            // because the loop never runs.
            return (points2.ToArray());
        }


        #endregion

        #endregion
    }

    
}
