/*
 * Draws polygon series and line collections for one X axis in one layer (a render order for
 * polygons, a behind flag for lines). It also builds optional clip paths from clip areas, trims
 * fill polygons to the view margins, and prepares title labels for polygons and Y axes.
 * RenderPolygonSeries calculates each matching polygon, sets scissor and clipping through mtuzw,
 * and draws the fill and border. It then either queues the title with the auto label locator or
 * appends it to m_viewXY.m_listLabelsForRender, and RenderPolygonSeriesTitle later turns such an
 * entry into background, shadow copies and text. RenderLineCollections follows the same axis,
 * layer and scissor steps but draws a path the collection holds per side, and CreateClipPath
 * serves both.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Boxes;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.RenderingDefinitions;
using System.Collections.Concurrent;
using System.Linq;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable
    {
        #region --- Render methods ---

        /// <summary>
        /// Renders polygons bound to xAxis for one layer: a FrontView call draws only series with
        /// m_bBehind set, and a call with any other order draws only series without it. dblVisMinX
        /// and dblVisMaxX feed both the polygon calculation and the clip path, and rctMaxR bounds
        /// the scissor area.
        /// </summary>
        void RenderPolygonSeries(AxisX xAxis, RenderOrder nRenderOrder, double dblVisMinX, double dblVisMaxX, Int32 iSide, RectangleRD rctMaxR)
        {
            // The shared label list is emptied only by FrontView calls; calls with any other order
            // append to whatever it already holds.
            if (nRenderOrder == RenderOrder.FrontView)
            {
                this.m_viewXY.m_listLabelsForRender.Clear();
            }
            // With no polygon list or an empty one nothing is drawn, but a FrontView call has
            // already cleared the label list above.
            if(this.m_viewXY.m_listPolygonSeries == null || this.m_viewXY.m_listPolygonSeries.Count < 1) return;
            // Copy of rctMaxR, used as the scissor area of each series unless a stacked segment
            // narrows it below.
            RectangleRD maxR = new RectangleRD(rctMaxR.Location, rctMaxR.Size);

            // Layered is assumed when the view has no axis layout object; only Stacked and
            // Segmented layouts can narrow the scissor area further down.
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (this.m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            // With m_bApplyZIndex set, series are visited in ascending m_iZ_Index, so higher
            // indexes are drawn later; LINQ orderby is stable, so equal indexes keep their list
            // order. Without it the list order is used.
            foreach (PolygonSeries polygonSeries in m_viewXY.m_bApplyZIndex? 
                ((IEnumerable<PolygonSeries>)(from s in m_viewXY.m_listPolygonSeries orderby s.m_iZ_Index ascending select s)) :
                m_viewXY.m_listPolygonSeries)
            {
                // A negative axis index means the series is not assigned, so it is skipped before
                // the axis checks that could throw.
                if (polygonSeries.m_iAssignXAxisIndex < 0 || polygonSeries.m_iAssignYAxisIndex < 0)
                {
                    continue;
                }
                // Axes are re-attached only when VerifyAxes reports that the current binding does
                // not match the view.
                if (!polygonSeries.VerifyAxes(this.m_viewXY))
                {
                    polygonSeries.AttachAxes(m_viewXY);
                }
                // Check for incorrect axis index
                if (!m_viewXY.VerifyIfAssignedAxisX(polygonSeries))
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Incorrect AssignAxis X parameter.", false);
                if (!m_viewXY.VerifyIfAssignedAxisY(polygonSeries))
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Incorrect AssignAxis Y parameter.", false);
                // Both bound axes must exist; a series whose binding is still incomplete after
                // AttachAxes is skipped without an exception.
                if (polygonSeries.m_axisBinding._Axis_X != null && polygonSeries.m_axisBinding._Axis_Y != null)
                {
                    // Layer selection: FrontView keeps only m_bBehind series and the other order
                    // keeps only the rest, so a series is drawn in one of the two passes and
                    // skipped in the other.
                    if (nRenderOrder == RenderOrder.FrontView)
                    {
                        if (!polygonSeries.m_bBehind)
                            continue;
                    }
                    else
                    {
                        if (polygonSeries.m_bBehind)
                            continue;
                    }
                    // A hidden series still reports its title as removed, so the auto label
                    // locator can recalculate priorities for the remaining auto-placed labels.
                    if (!polygonSeries.m_bVisible)
                    {
                        m_viewXY.m_autoLabelLocator.RecalculateLowestPriorityOnRemoved(polygonSeries.m_title);
                    }
                    else
                    {
                        // IsYSegmentChanged reports through the ref flag; when it is set, the
                        // series is neither drawn nor titled in this call, and the locator is not
                        // told either.
                        bool isYSegmentChanged = false;
                        polygonSeries.IsYSegmentChanged(ref isYSegmentChanged);

                        // Series bound to a different X axis are skipped in this call.
                        if(xAxis == polygonSeries.m_axisBinding._Axis_X 
                            && !isYSegmentChanged)
                        {
                            AxisY YAxis = polygonSeries.m_axisBinding._Axis_Y;

                            RectangleRD segmentRect = maxR;
                            float segmentTop, segmentHeight;
                            // segmentTop and segmentHeight describe the Y axis' graph segment;
                            // they feed the scissor band, CalculatePolygon and the clip path.
                            YAxis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

                            // With m_bLimitYToStackSegment in a Stacked or Segmented layout,
                            // scissoring is narrowed to the segment band, truncated to whole
                            // pixels and intersected with maxR. For example, top 120.7 and height
                            // 80.9 give a band from 120 to 200. In a Layered layout the flag has
                            // no effect.
                            if (polygonSeries.m_bLimitYToStackSegment)
                            {
                                if(yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                                {
                                    segmentRect = new RectangleRD(maxR.Left, (float)((int)segmentTop), maxR.Width, (float)((int)segmentHeight));
                                    segmentRect.Intersect(maxR);
                                }
                            }

                            // The calculation runs on every pass for each series that reaches this
                            // point, before its validity is tested; the fifth argument is fixed at
                            // 0 and the OpenGL flag comes from the view.
                            polygonSeries.CalculatePolygon(segmentTop, segmentHeight, dblVisMinX, dblVisMaxX, 
                                0, m_viewXY.useOpenGLMode);
                                
                            polygonSeries.m_bCalculatePolygonCalled = true;
                            // archive_index selects the entry of m_polyBoundingRects used for
                            // title placement further down.
                            int archive_index = polygonSeries.GetArchiveIndex();
                                
                            if (polygonSeries.m_bCalculatedPolygonValid)
                            {
                                //Polygon Rendering
                                bool isScissorBeforeClip = !(this.mtuzv.CapsType == GCapsType.GCaps1);
                                if (isScissorBeforeClip)
                                {
                                    mtuzw.SetScissorRectangle(segmentRect);
                                }
                                if (polygonSeries.m_aClipAreas != null)
                                {
                                    // The clip path is built in pixel space from the series' clip
                                    // areas; CreateClipPath returns null when the refreshed list
                                    // is missing or empty or an axis is unbound.
                                    DirectXGraphicsPath pathToClipTo = CreateClipPath(polygonSeries, dblVisMinX, dblVisMaxX, segmentTop, segmentHeight);
                                    // The steps run in this order: the clipping region is reset, a
                                    // white rectangle from (0,0) of size mturc by mturb is
                                    // inserted, and then the clip path is set and unset, all
                                    // before fill and border are drawn.
                                    DirectXGraphicsPath fullscreenPath = mtuzw.CreatePathRectangle(new RectangleRD(0, 0, (float)mturc, (float)mturb), 0, ColorRD.White, ColorRD.White, 0);
                                    mtuzw.ResetClippingRegion();

                                    mtuzw.InsertPath(fullscreenPath);

                                    mtuzw.SetClippingPath(pathToClipTo);

                                    mtuzw.UnsetClippingPath();
                                }
                                if(!isScissorBeforeClip)
                                {
                                    mtuzw.SetScissorRectangle(segmentRect);
                                }
                                // Render polygon
                                if (polygonSeries.m_pCalculatedPolygon != null && polygonSeries.m_pCalculatedPolygon.Length > 0)
                                {
                                    // Fill uses the winding rule, so areas the outline wraps
                                    // around, including overlaps, are filled rather than
                                    // alternating. FillStyle.None skips only the fill, and the
                                    // border can still be drawn.
                                    if (polygonSeries.m_fill.Style != FillStyle.None)
                                    {
                                        //Create and draw fill path
                                        DirectXGraphicsPath pathFill = new DirectXGraphicsPath(DirectXGraphicsPath.FillMethod.Winding);
                                        pathFill.AddPoints(polygonSeries.m_pCalculatedPolygon);
                                        pathFill.BrushForPathFill = new SolidBrush(DirectXUtils.TranslateColor(polygonSeries.m_fill.Color));

                                        mtuzw.RenderPath(pathFill, true);
                                        pathFill.Dispose();
                                    }

                                    if (polygonSeries.m_bBorderVisible)
                                    {
                                        // The border path is built from the same calculated points
                                        // as the fill, with the series line style.
                                        DirectXGraphicsPath pathPolygonBorder = mtuzw.CreatePathPolygon(polygonSeries.m_pCalculatedPolygon, false, polygonSeries.m_lineStyle, true);
                                        mtuzw.RenderPath(pathPolygonBorder, true);
                                        pathPolygonBorder.Dispose();
                                    }
                                }

                                // The clipping region is reset again only when it was set up
                                // above, that is, when the series has clip areas.
                                if(polygonSeries.m_aClipAreas != null)
                                {
                                    mtuzw.ResetClippingRegion();
                                }

                                // Title placement happens only after a valid polygon calculation,
                                // so titles of invalid polygons are never positioned.
                                if (polygonSeries.m_title.m_bVisible)
                                {
                                    // The title goes through the auto label locator only when both
                                    // the title and the view allow auto placement; a manually
                                    // positioned title overrides this further down.
                                    bool isTitleAdded = polygonSeries.m_title.m_bAutoPlacement && m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement;
                                    PolygonSeriesTitle title = polygonSeries.m_title;
                                    Alignment alignHoriz = Alignment.Center;
                                    Alignment alignVert = Alignment.Center;
                                    PointFloat location = new PointFloat(0, 0);

                                    // With an Outer border, the Left, Right, Top and Bottom
                                    // anchors move inward by the border width; Center and
                                    // CenterOfGravity anchors are not adjusted.
                                    bool limitBorderTopLeft = title.m_border.m_style == BorderType.Outer;
                                    float borderWidth = (float)title.m_border.m_dWidth;

                                    float marginHoriz = 0;
                                    float marginVert = 0;

                                    // The horizontal anchor comes from the bounding rectangle or
                                    // the polygon center. For example, Left 100 and Width 60 give
                                    // 100 for Left, 160 for Right and 130 for Center. Left and
                                    // Right keep the default Center alignment.
                                    if (polygonSeries.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Left)
                                    {
                                        marginHoriz = polygonSeries.m_polyBoundingRects[archive_index].Left;
                                        if (limitBorderTopLeft)
                                        {
                                            marginHoriz += borderWidth;
                                        }
                                    }
                                    else if (polygonSeries.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Right)
                                    {
                                        marginHoriz = polygonSeries.m_polyBoundingRects[archive_index].Left + polygonSeries.m_polyBoundingRects[archive_index].Width;
                                        if (limitBorderTopLeft)
                                        {
                                            marginHoriz -= borderWidth;
                                        }
                                    }
                                    else if (polygonSeries.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Center)
                                    {
                                        marginHoriz = polygonSeries.m_polyBoundingRects[archive_index].Left + polygonSeries.m_polyBoundingRects[archive_index].Width / 2;
                                        alignHoriz = Alignment.Center;
                                    }
                                    else if (polygonSeries.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.CenterOfGravity)
                                    {
                                        marginHoriz = polygonSeries.m_polyCenter.X;
                                        alignHoriz = Alignment.Center;
                                    }



                                    // The vertical anchor uses Far alignment for Top and Near for
                                    // Bottom. For example, Top 50 and Height 40 give 50 for Top,
                                    // 90 for Bottom and 70 for Center.
                                    if (polygonSeries.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Top)
                                    {
                                        marginVert = polygonSeries.m_polyBoundingRects[archive_index].Top;
                                        alignVert = Alignment.Far;
                                        if (limitBorderTopLeft)
                                        {
                                            marginVert += borderWidth;
                                        }
                                    }
                                    else if (polygonSeries.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Bottom)
                                    {
                                        marginVert = polygonSeries.m_polyBoundingRects[archive_index].Top + polygonSeries.m_polyBoundingRects[archive_index].Height;
                                        alignVert = Alignment.Near;
                                        if (limitBorderTopLeft)
                                            marginVert -= borderWidth;
                                    }
                                    else if (polygonSeries.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Center)
                                    {
                                        marginVert = polygonSeries.m_polyBoundingRects[archive_index].Top + polygonSeries.m_polyBoundingRects[archive_index].Height / 2;
                                        alignVert = Alignment.Center;
                                    }
                                    else if (polygonSeries.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.CenterOfGravity)
                                    {
                                        marginVert = polygonSeries.m_polyCenter.Y;
                                        alignVert = Alignment.Center;
                                    }

                                    // The user offset is added after alignment, so it shifts every
                                    // alignment mode alike. For example, anchor (130, 70) with
                                    // offset (5, -3) gives (135, 67).
                                    marginHoriz = marginHoriz + title.m_offset.m_iX;
                                    marginVert = marginVert + title.m_offset.m_iY;
                                    location = new PointFloat(marginHoriz, marginVert);

                                    //Calculate title size
                                    Font font = title.m_font;
                                    // The size is measured only when it is Empty;
                                    // RenderPolygonSeriesTitle resets it to Empty after drawing,
                                    // so it is measured again on the next pass.
                                    if (title.m_titleSize == RectangleRD.Empty)
                                    {
                                        title.m_titleSize = this.mtuvd(title.m_strTitleText, font);
                                    }

                                    // A manually positioned title replaces the computed anchor,
                                    // and the ref arguments let it change both alignments as well.
                                    if (title.IsManuallyPositioned)
                                    {
                                        location = CalculateTitleLocation(title, ref alignVert, ref alignHoriz);
                                    }

                                    //Save the first font size for initial estimate. That prevents unneccessary steps later
                                    Font firstFont = new Font(font.FontFamily, font.Size * 0.9f, font.Style);

                                    // The label is drawn at 90% of the title font, so 10 pt
                                    // becomes 9 pt. This reduced font is stored as the actual
                                    // font, and the size is remeasured with it, overwriting the
                                    // full-font measurement above.
                                    title.m_internalActualFont = firstFont;
                                    title.m_titleSize = this.mtuvd(title.m_strTitleText, firstFont);

                                    // m_titleSize is passed by ref, so the label properties can
                                    // write back into the title's stored size.
                                    LabelPropertiesForRendering titleProperties = new LabelPropertiesForRendering(polygonSeries, title,
                                        title.m_strTitleText, location, firstFont, title.Color,
                                        (LabelAlignment)alignHoriz, (LabelAlignment)alignVert, title.m_dAngle,
                                        ref title.m_titleSize);
                                    titleProperties.m_titleSizeAtStartFontSize = this.mtuvd(title.m_strTitleText, firstFont);

                                    // AdjustLabelLocation receives mtuvd as a delegate. The
                                    // returned point is treated as the label center: the rectangle
                                    // below extends half the title size to each side, so center
                                    // (135, 67) with size 40 by 12 gives left 115 and top 61.
                                    PointFloat adjustedLocation = AdjustLabelLocation(titleProperties, this.mtuvd);

                                    //Create rectangle for final label / title
                                    RectangleRD finalRect =new RectangleRD(
                                        adjustedLocation.X - title.m_titleSize.Width / 2,
                                        adjustedLocation.Y - title.m_titleSize.Height / 2,
                                        title.m_titleSize.Width,
                                        title.m_titleSize.Height);

                                    // The stored rectangle is truncated to whole pixels;
                                    // RenderPolygonSeriesTitle draws the title background into it.
                                    title.rctRenderedRectangle = new RectangleRD((float)((int)finalRect.Left), (float)((int)finalRect.Top), (float)((int)finalRect.Width), (float)((int)finalRect.Height));

                                    //Request Render
                                    if (isTitleAdded && !title.IsManuallyPositioned)
                                    {
                                        // Auto-placed titles are queued with the locator. Manual
                                        // or non-auto titles go straight into
                                        // m_listLabelsForRender, which FrontView calls clear.
                                        m_viewXY.m_autoLabelLocator.RequestRender(new AutoPlacedLabel(titleProperties));
                                    }
                                    else
                                    {
                                        m_viewXY.m_listLabelsForRender.Add(titleProperties);
                                    }
                                }
                                else
                                {
                                    // An invisible title is reported as removed, so it no longer
                                    // takes part in auto placement.
                                    m_viewXY.m_autoLabelLocator.RecalculateLowestPriorityOnRemoved(polygonSeries.m_title);
                                }
                            }
                            else
                            {
                                // An invalid polygon calculation also withdraws the title from the
                                // auto label locator.
                                m_viewXY.m_autoLabelLocator.RecalculateLowestPriorityOnRemoved(polygonSeries.m_title);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clip polygon draw area before rendering 
        /// </summary>
        /// <param name="seriesPoly"></param>
        /// <param name="dblVisMinX"></param>
        /// <param name="dblVisMaxX"></param>
        /// <param name="segmentTop"></param>
        /// <param name="segmentHeight"></param>
        /// <returns></returns>
        DirectXGraphicsPath CreateClipPath(SeriesBaseXY seriesPoly, double dblVisMinX, double dblVisMaxX, float segmentTop, float segmentHeight)
        {
            // The clip area list is refreshed first. Without an internal list or both bound axes
            // there is nothing to clip, and null is returned.
            seriesPoly.RefreshClipAreaList();
            if(seriesPoly.m_internalListClipAreas == null ||
                seriesPoly.m_axisBinding._Axis_X == null || seriesPoly.m_axisBinding._Axis_Y == null)
            {
                return null;
            }

            // ToArray takes a snapshot of the internal list, so the loop below works on a fixed
            // count.
            ClipArea[] editClipRectangles = seriesPoly.m_internalListClipAreas.ToArray();
            if(editClipRectangles == null || seriesPoly.m_axisBinding._Axis_X == null || seriesPoly.m_axisBinding._Axis_Y == null)
            {
                return null;
            }
            int nAreasCount = editClipRectangles.Length;
            // An empty list also yields null, which both render methods pass straight to
            // SetClippingPath.
            if(nAreasCount == 0)
            {
                return null;
            }
            // Y clip ranges are tested against the Y axis' full minimum and maximum, while X
            // ranges are tested against the visible X range passed in.
            double dblClipMinY = seriesPoly.m_axisBinding._Axis_Y.m_dMinimum;
            double dblClipMaxY = seriesPoly.m_axisBinding._Axis_Y.m_dMaximum;

            DirectXGraphicsPath pathClip = new DirectXGraphicsPath(DirectXGraphicsPath.FillMethod.Alternate);
            // Each area contributes two values, begin and end, so each buffer is sized for the
            // case where every area has the same direction; the counters track the filled slots.
            double[] clippedAreasX = new double[nAreasCount * 2];
            double[] clippedAreasY = new double[nAreasCount * 2];
            int clippedXCounter = 0;
            int clippedYCounter = 0;

            double x0, x1;
            // The strips extend one pixel beyond the inner bounds on each side, so each strip
            // spans the whole plotting area in its other dimension.
            float clipMinYPixels = m_viewXY.m_rectInnerBounds.Top - 1;
            float clipMaxYPixels = m_viewXY.m_rectInnerBounds.Bottom + 1;
            float clipMinXPixels = m_viewXY.m_rectInnerBounds.Left - 1;
            float clipMaxXPixels = m_viewXY.m_rectInnerBounds.Right + 1;

            for (int i = 0; i < nAreasCount; i++)
            {
                x0 = editClipRectangles[i].m_Begin;
                x1 = editClipRectangles[i].m_End;
                ClipDirection direction = editClipRectangles[i].m_ClipDirection;

                if (direction == ClipDirection.X)
                {
                    // An X area is dropped only when both ends lie outside on the same side. An
                    // area spanning the whole range is kept: begin 0 and end 100 with a visible
                    // range of 20 to 80 pass.
                    if ((x0 < dblVisMinX && x1 < dblVisMinX) || (x0 > dblVisMaxX && x1 > dblVisMaxX))
                    {
                        continue;
                    }
                    clippedAreasX[clippedXCounter++] = x0;
                    clippedAreasX[clippedXCounter++] = x1;
                    continue;
                }
                // Areas whose direction is neither X nor Y add nothing.
                if (direction == ClipDirection.Y)
                {
                    if ((x0 < dblClipMinY && x1 < dblClipMinY) || (x0 > dblClipMaxY && x1 > dblClipMaxY))
                    {
                        continue;
                    }
                    clippedAreasY[clippedYCounter++] = x0;
                    clippedAreasY[clippedYCounter++] = x1;
                }
            }
            float[] areaPixelsX = null;
            float[] areaPixelsY = null;

            // Both counters only grow in steps of two, so this is their sum: two corner points per
            // kept area.
            PointFloat[] clippedEditRectanglesAsPixels = new PointFloat[((clippedXCounter + clippedYCounter) / 2) * 2];
            int clippingAreaCounter = 0;

            if (clippedXCounter > 0)
            {
                // The buffer is trimmed to the filled length so ValuesToCoords converts only kept
                // values. For example, 3 areas with 1 kept X area shrink the X buffer from 6 to 2.
                if (clippedXCounter != nAreasCount * 2)
                {
                    Array.Resize(ref clippedAreasX, clippedXCounter);
                }
                // Values are converted over the visible X range. The pair is sorted next, so the
                // smaller pixel comes first whatever order begin and end had.
                areaPixelsX = seriesPoly.m_axisBinding._Axis_X.ValuesToCoords(clippedAreasX, dblVisMinX, dblVisMaxX);
                for (int i = 0; i < clippedXCounter; i += 2)
                {
                    float endX, startX;
                    // Going by the code, endX holds the smaller pixel and startX the larger one;
                    // together with the Y limits they form the top-left and bottom-right corners
                    // of a full-height strip.
                    if (areaPixelsX[i] < areaPixelsX[i + 1])
                    {
                        endX = areaPixelsX[i];
                        startX = areaPixelsX[i + 1];
                    }
                    else
                    {
                        endX = areaPixelsX[i + 1];
                        startX = areaPixelsX[i];
                    }
                    // Both pixel values pass through LimitToScreenRange by ref before they are
                    // stored as corners.
                    LimitToScreenRange(ref endX, ref startX);
                    clippedEditRectanglesAsPixels[clippingAreaCounter].X = endX;
                    clippedEditRectanglesAsPixels[clippingAreaCounter++].Y = clipMinYPixels;
                    clippedEditRectanglesAsPixels[clippingAreaCounter].X = startX;
                    clippedEditRectanglesAsPixels[clippingAreaCounter++].Y = clipMaxYPixels;
                }
            }
            if (clippedYCounter > 0)
            {

                if (clippedYCounter != nAreasCount * 2)
                {
                    Array.Resize(ref clippedAreasY, clippedYCounter);
                }
                // Y values are converted within the segment given by segmentTop and segmentHeight.
                // Each sorted pair then becomes the corners of a full-width strip, placed after
                // all X strips in the point array.
                areaPixelsY = seriesPoly.m_axisBinding._Axis_Y.ValuesToCoords(clippedAreasY, segmentTop, segmentHeight, false);
                for (int i = 0; i < clippedYCounter; i += 2)
                {
                    float y1, y2;
                    if (areaPixelsY[i] < areaPixelsY[i + 1])
                    {
                        y1 = areaPixelsY[i];
                        y2 = areaPixelsY[i + 1];
                    }
                    else
                    {
                        y1 = areaPixelsY[i + 1];
                        y2 = areaPixelsY[i];
                    }
                    LimitToScreenRange(ref y1, ref y2);
                    clippedEditRectanglesAsPixels[clippingAreaCounter].X = clipMinXPixels;
                    clippedEditRectanglesAsPixels[clippingAreaCounter++].Y = y1;
                    clippedEditRectanglesAsPixels[clippingAreaCounter].X = clipMaxXPixels;
                    clippedEditRectanglesAsPixels[clippingAreaCounter++].Y = y2;
                }
            }
            // The corner pairs are set as a point list rather than through AddPoints, in order X
            // strips then Y strips, with a white brush and the Alternate fill method chosen at
            // creation.
            pathClip.ListOfPointsToAdd = new List<PointFloat>(clippedEditRectanglesAsPixels);
            pathClip.BrushForPathFill = new SolidBrush(Color.White);
            return pathClip;
        }

        /// <summary>
        /// Draws one polygon title that RenderPolygonSeries prepared. The background and border go
        /// into title.rctRenderedRectangle, and then optional shadow copies and the label itself
        /// are inserted as one list, with the label last.
        /// </summary>
        void RenderPolygonSeriesTitle(RectangleRD maxR, LabelPropertiesForRendering labelProperties)
        {
            List<LabelPropertiesForRendering> tempList = new List<LabelPropertiesForRendering>(9);
            // Precondition: m_series3DRef must hold a PolygonSeries; the as-cast gives null for
            // any other type, and the m_title access on the next lines needs the series.
            PolygonSeries polygon = labelProperties.m_series3DRef as PolygonSeries;
            PointFloat location = labelProperties.m_titleTopLeftCorner;
            PolygonSeriesTitle title = polygon.m_title;

            LabelAlignment alignVert = labelProperties.m_alignVert;
            LabelAlignment alignHoriz = labelProperties.m_alignHoriz;

            RectangleRD rect = title.rctRenderedRectangle;
            float x = location.X;
            float y = location.Y;
            // m_internalActualFont is the 90% font chosen in RenderPolygonSeries, so shadow copies
            // match the text size.
            Font lblFont = title.m_internalActualFont;

            // The background uses the rectangle stored during placement, with (0.5, 0.5) passed as
            // the point argument, and the title's angle, fill and border settings.
            this.RenderTitleBackground(rect, new PointFloat(0.5f, 0.5f), title.m_fill, false, maxR,
                title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth,
                title.m_border.ColorOuter, title.m_border.ColorInner);


            // DropShadow adds one copy shifted by the shadow offset and drawn in title.Color. For
            // example, location (115, 61) with offset (2, 2) gives (117, 63).
            if (title.m_shadow.m_style == TextShadowStyle.DropShadow)
            {
                PointFloat newPoint2 = new PointFloat(x + title.m_shadow.m_offset.m_iX, y + title.m_shadow.m_offset.m_iY);
                if (title.IsManuallyPositioned)
                {
                    newPoint2 = new PointFloat(location.X + title.m_shadow.m_offset.m_iX,
                        location.Y + title.m_shadow.m_offset.m_iY);
                }

                RectangleRD actualTextSize = RectangleRD.Empty;
                LabelPropertiesForRendering labelData = new LabelPropertiesForRendering(polygon, title, title.m_strTitleText, newPoint2,
                    lblFont, title.Color, alignHoriz, alignVert, title.m_dAngle, ref actualTextSize);

                labelData.m_titleSizeAtStartFontSize = mtuvd(title.m_strTitleText, lblFont);
                tempList.Add(labelData);
            }
            else if (title.m_shadow.m_style == TextShadowStyle.HighContrast)
            {
                // HighContrast surrounds the text with eight copies in the shadow's contrast
                // color, all sharing one size variable passed by ref.
                RectangleRD actualTextSize2 = new RectangleRD();
                if (title.IsManuallyPositioned)
                {
                    x = location.X;
                    y = location.Y;
                }

                // Read column by column, the two arrays give eight offsets: (1,-1), (1,0), (1,1),
                // (0,1), (-1,1), (-1,0), (-1,-1) and (0,-1), which is each neighbouring pixel
                // around the text position.
                int[] numArray = new int[]
                    {
                        1, 1, 1, 0,
                        -1, -1, -1, 0
                    };

                int[] numArray2 = new int[]
                    {
                        -1, 0, 1, 1,
                        1, 0, -1, -1
                    };

                for (int i = 0; i < 8; i++)
                {
                    PointFloat newPoint = new PointFloat(x + numArray[i], y + numArray2[i]);
                    LabelPropertiesForRendering labelData2 = new LabelPropertiesForRendering(polygon, title, title.m_strTitleText, newPoint,
                        lblFont, title.m_shadow.ContrastColor, alignHoriz, alignVert, title.m_dAngle, ref actualTextSize2);
                    labelData2.m_titleSizeAtStartFontSize = mtuvd(title.m_strTitleText, lblFont);
                    tempList.Add(labelData2);
                }
            }

            // The real label is added after its shadows, and the whole list goes to
            // InsertLabelList in one call.
            tempList.Add(labelProperties);
            mtuzw.InsertLabelList(tempList);
            // Clearing the stored size makes RenderPolygonSeries measure the title again on the
            // next pass.
            title.m_titleSize = RectangleRD.Empty;
        }

        /// <summary>
        /// Draws prepared line collection paths bound to xAxis. bRenderRenderBehind selects the
        /// collections whose m_bBehind matches, iSide 0 or 1 selects the left or right path, and
        /// point reduction for that side runs before drawing.
        /// </summary>
        void RenderLineCollections(AxisX xAxis, double dblVisMinX, double dblVisMaxX, Int32 iSide, RectangleRD rctMaxR, bool bRenderRenderBehind, bool useOpenGL)
        {
            if(this.m_viewXY.m_listLineCollections == null || this.m_viewXY.m_listLineCollections.Count < 1)
            {
                return;
            }
            bool bOutOfYSegment = false;
            RectangleRD sRct_MaxR = new RectangleRD(rctMaxR.Location, rctMaxR.Size);

            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (this.m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            // Scissor and clip follow the same caps-dependent order as for polygons.
            bool isScissorBeforeClip = !(this.mtuzv.CapsType == GCapsType.GCaps1);

            // The scissor starts at mtvaa and is replaced with a collection's segment area just
            // before that collection's path is drawn.
            this.mtuzw.SetScissorRectangle(this.mtvaa);

            //Sort lines in ascending z index
            foreach (LineCollection lineCollection in m_viewXY.m_bApplyZIndex?
                ((IEnumerable<LineCollection>)(from s in m_viewXY.m_listLineCollections orderby s.m_iZ_Index ascending select s)) :
                m_viewXY.m_listLineCollections)
            {
                if (lineCollection != null)
                {
                    // Axes are attached for every collection before the layer check, whereas
                    // polygons re-attach only when verification fails.
                    lineCollection.AttachAxes(this.m_viewXY);
                }
                // Collections of the other layer are skipped before the axis index checks, so an
                // invalid index throws only in the pass that would draw the collection.
                if (lineCollection.m_bBehind != bRenderRenderBehind)
                {
                    continue;
                }
                // Check for incorrect axis indexing
                if (!m_viewXY.VerifyIfAssignedAxisX(lineCollection))
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Incorrect AssignAxis X parameter.", false);
                if (!m_viewXY.VerifyIfAssignedAxisY(lineCollection))
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Incorrect AssignAxis Y parameter.", false);
                // The visibility and negative-index test comes after the Verify checks, so those
                // checks also run for hidden collections.
                if (!lineCollection.m_bVisible || lineCollection.m_iAssignXAxisIndex < 0 || lineCollection.m_iAssignYAxisIndex < 0)
                {
                    continue;
                }
                if (lineCollection.m_axisBinding._Axis_X == null || lineCollection.m_axisBinding._Axis_Y == null)
                {
                    lineCollection.AttachAxes(this.m_viewXY);
                }

                // Only collections bound to the X axis being rendered get past this point.
                if (lineCollection.m_axisBinding._Axis_X != xAxis || bOutOfYSegment) 
                    continue;
                {
                    AxisY YAxis = lineCollection.m_axisBinding._Axis_Y;
                    if (YAxis != null)
                    {
                        float segmentTop, segmentHeight;
                        RectangleRD segmentArea = sRct_MaxR;
                        YAxis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                        // Limiting to the segment works as for polygons, but here the band keeps
                        // fractional pixel values instead of being truncated.
                        if (lineCollection.m_bLimitYToStackSegment)
                        {
                            if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                            {

                                segmentArea = new RectangleRD(sRct_MaxR.Left, segmentTop, sRct_MaxR.Width, segmentHeight);
                                segmentArea.Intersect(sRct_MaxR);
                            }
                        }

                        //
                        //Blink
                        //
                        if (lineCollection.IsHighlighted() && lineCollection.m_mouseHighlight == Highlight.Blink)
                        {
                            // A blinking highlight advances its counter for this side, and mtuqz
                            // is incremented once per such collection.
                            lineCollection.UpdateBlinkCounter(iSide, false);
                            mtuqz++;
                        }

                        // Point reduction runs only for side 0 or 1, with that side passed on; for
                        // any other iSide no path is picked below either.
                        if (iSide == 0)
                        {
                            lineCollection.DoPointReduction(dblVisMinX, dblVisMaxX, 0);
                        }
                        else if(iSide == 1)
                        {
                            lineCollection.DoPointReduction(dblVisMinX, dblVisMaxX, 1);
                        }

                        //
                        //Exclude series if completely outside view
                        //
                        bool excludeSeries = false;
                        // Statistics can exclude a collection only when they are valid. For
                        // example, VisibleXMax 10 with a visible range of 20 to 80 excludes it,
                        // and so does a Y range entirely outside the axis' minimum and maximum.
                        if (lineCollection.m_stat.StatDataValid)
                        {
                            if((lineCollection.m_stat.VisibleXMax < dblVisMinX)
                                || (lineCollection.m_stat.VisibleXMin > dblVisMaxX)
                                || (lineCollection.m_stat.VisibleYMax < YAxis.m_dMinimum)
                                || (lineCollection.m_stat.VisibleYMin > YAxis.m_dMaximum)){
                                excludeSeries = true;}
                        }
                        if (!excludeSeries)
                        {
                            DirectXGraphicsPath path = null;
                            // The left-side path is used for iSide 0 and the right-side path for
                            // 1. A missing path means nothing is drawn and no scissor or clip is
                            // set for this collection.
                            if (iSide == 0 && lineCollection.m_graphicsPathLeftSide != null)
                            {
                                path = lineCollection.m_graphicsPathLeftSide;
                            }
                            else if (iSide == 1 && lineCollection.m_graphicsPathRightSide != null)
                            {
                                path = lineCollection.m_graphicsPathRightSide;
                            }
                            if (path != null)
                            {                                
                                if (isScissorBeforeClip)
                                {
                                    this.mtuzw.SetScissorRectangle(segmentArea);
                                }

                                if (lineCollection.m_aClipAreas != null)
                                {
                                    // Segment values are read again from the bound Y axis before
                                    // the clip path is built from them.
                                    lineCollection.m_axisBinding._Axis_Y.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                                    DirectXGraphicsPath pathToClipTo = CreateClipPath(lineCollection, dblVisMinX, dblVisMaxX, segmentTop, segmentHeight);
                                    mtuzw.SetClippingPath(pathToClipTo);

                                    mtuzw.UnsetClippingPath();
                                }

                                if (!isScissorBeforeClip)
                                {
                                    this.mtuzw.SetScissorRectangle(segmentArea);
                                }

                                this.mtuzw.RenderPath(path, true);

                                // ClearClippingPath is called only when clip areas exist, matching
                                // the setup above.
                                if (lineCollection.m_aClipAreas != null)
                                {
                                    mtuzw.ClearClippingPath();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a winding-fill path from the points after LimitPolygonToMargins trims them, with
        /// a brush in the fill color. Null or empty input returns null before trimming, which
        /// LimitPolygonToMargins needs because it reads the last element at once.
        /// </summary>
        DirectXGraphicsPath CreateFillPath(PointFloat[] points, Fill fill)
        {
        	if(points == null || points.Length < 1)
        	{
        		return null;
        	}
            DirectXGraphicsPath pathFill = new DirectXGraphicsPath(DirectXGraphicsPath.FillMethod.Winding);
            PointFloat[] pathPoints = this.LimitPolygonToMargins(points);
            pathFill.AddPoints(pathPoints);

            pathFill.BrushForPathFill = new SolidBrush(DirectXUtils.TranslateColor(fill.Color));
            return pathFill;
        }

        /// <summary>
        /// Copies points inside the margin box and shortens runs outside it. A run of consecutive
        /// points beyond the same side shrinks to its first and last point plus the following
        /// point, and a point equal to the last copied one is skipped.
        /// </summary>
        PointFloat[] LimitPolygonToMargins(PointFloat[] points)
        {
            // i starts at the last index and is the exclusive loop bound, so with every point
            // inside the margins the last point is not copied: four inside points return the first
            // three.
            int i = points.Length - 1;
            PointFloat p = points[i];
            int j = 0;
            // Margin box in pixels; right and bottom are measured back from mturc and mturb by the
            // right and bottom margins.
            int left = this.m_viewXY.m_iMarginLeft;
            int top = this.m_viewXY.m_iMarginTop;
            int right = this.mturc - this.m_viewXY.m_iMarginRight;
            int bottom = this.mturb - this.m_viewXY.m_iMarginBottom;

            // frontEdge is true only while the first point is handled, because every branch sets
            // it false.
            bool frontEdge = true;

            List<PointFloat> list = new List<PointFloat>(i + 1);
            for (int u = 0; u < i; u++)
            {
                bool flag2 = false;
                PointFloat q = points[u];
                // s scans ahead from the point after q, and r holds points[s].
                int s = u + 1;
                PointFloat r = points[s];
                // Sides are tested left, top, right, bottom in that order, so a point outside two
                // sides is handled only by the first test that matches.
                if (q.X < left)
                {
                    flag2 = false;
                    // s advances over following points that are also left of the margin, never
                    // past i, and flag2 records that at least one was passed. The loop ends with r
                    // at the first point that is not left of the margin.
                    while (r.X < left && s < i)
                    {
                        s++;
                        r = points[s];
                        flag2 = true;
                    }
                    // At the first point only, the bound i is pulled back over a trailing run
                    // beyond the same side, then moved forward by three and capped at the last
                    // index. With X values 5, 20, 30, 40, 3, 4, 2, 1 and left 10, i ends at 5, so
                    // points 6 and 7 are never scanned by the main loop.
                    if (frontEdge)
                    {
                        bool flag3 = false;
                        while (p.X < left && 0 < i)
                        {
                            p = points[i];
                            i--;
                            flag3 = true;
                        }
                        if (flag3)
                        {
                            i += 3;
                        }
                        if (points.Length <= i)
                        {
                            i = points.Length - 1;
                        }
                        frontEdge = false;
                    }
                }
                else if (q.Y < top)
                {
                    flag2 = false;
                    while (r.Y < top && s < i)
                    {
                        s++;
                        r = points[s];
                        flag2 = true;
                    }
                    if (frontEdge)
                    {
                        bool flag4 = false;
                        while (p.Y < top && 0 < i)
                        {
                            p = points[i];
                            i--;
                            flag4 = true;
                        }
                        if (flag4)
                        {
                            i += 3;
                        }
                        if (points.Length <= i)
                        {
                            i = points.Length - 1;
                        }
                        frontEdge = false;
                    }
                }
                else if (right < q.X)
                {
                    flag2 = false;
                    while (right < r.X && s < i)
                    {
                        s++;
                        r = points[s];
                        flag2 = true;
                    }
                    if (frontEdge)
                    {
                        bool flag5 = false;
                        while (right < p.X && 0 < i)
                        {
                            p = points[i];
                            i--;
                            flag5 = true;
                        }
                        if (flag5)
                        {
                            i += 3;
                        }
                        if (points.Length <= i)
                        {
                            i = points.Length - 1;
                        }
                        frontEdge = false;
                    }
                }
                else if (bottom < q.Y)
                {
                    flag2 = false;
                    while (bottom < r.Y && s < i)
                    {
                        s++;
                        r = points[s];
                        flag2 = true;
                    }
                    if (frontEdge)
                    {
                        bool flag6 = false;
                        while (bottom < p.Y && 0 < i)
                        {
                            p = points[i];
                            i--;
                            flag6 = true;
                        }
                        if (flag6)
                        {
                            i += 3;
                        }
                        if (points.Length <= i)
                        {
                            i = points.Length - 1;
                        }
                        frontEdge = false;
                    }
                }
                else
                {
                    // An inside point is copied unless it equals the last copied point, which
                    // removes consecutive duplicates.
                    if (j == 0 || 0 < j && (list[j - 1].X != q.X || list[j - 1].Y != q.Y))
                    {
                        list.Add(q);
                        j++;
                    }
                    frontEdge = false;
                    continue;
                }
                // After a run, s steps back to the run's last outside point. With X values 5, 3,
                // 2, 20 and left 10, u = 0 gives s = 2.
                if (flag2)
                {
                    s--;
                }
                // q and points[s] are copied, each skipped if equal to the previous copy, and u =
                // s - 1 makes the next pass start at s. Without a run, s is u + 1, so q and its
                // successor are copied. In the example the result is 5, 2, 20: the inner run point
                // 3 is dropped.
                if (u != s)
                {
                    if (j == 0 || 0 < j && (list[j - 1].X != q.X || list[j - 1].Y != q.Y))
                    {
                        list.Add(q);
                        j++;
                    }
                    // This test uses the list's last element, which is q when q was just added, so
                    // only points[s] equal to that copy is skipped.
                    if (0 < j && (list[j - 1].X != points[s].X || list[j - 1].Y != points[s].Y))
                    {
                        list.Add(points[s]);
                        j++;
                    }
                    u = s - 1;
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Builds the label for a Y axis title and appends its shadow labels, then the label
        /// itself, to listShadowLabelData; the returned object is the one added last. The vertical
        /// position comes from the segment bounds or from an axis value.
        /// </summary>
        LabelPropertiesForRendering CreateAxisYTitleLabel(AxisY yAxis, AxisYTitle title, int iAxisTickDistance_X, float segmentTop, float segmentBottom, ref List<LabelPropertiesForRendering> listShadowLabelData)
        {
            float location_Y;
            Alignment verticalAlignment;
            Alignment horizontalAlignment;
            // Top anchors at segmentTop with Far, Bottom at segmentBottom with Near, and Center at
            // the midpoint. For example, top 100 and bottom 300 give 200 for Center.
            if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Top)
            {
                location_Y = segmentTop;
                verticalAlignment = Alignment.Far;
            }
            else if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Center)
            {
                location_Y = (segmentTop + segmentBottom) / 2;
                verticalAlignment = Alignment.Center;
            }
            else if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Bottom)
            {
                location_Y = segmentBottom;
                verticalAlignment = Alignment.Near;
            }
            else
            {
                // Any other vertical alignment places the title at the axis coordinate of
                // m_dAlignToValue, centered.
                location_Y = yAxis.ValueToCoord(title.m_dAlignToValue);
                verticalAlignment = Alignment.Center;
            }
            int location_X;
            // X is measured from iAxisTickDistance_X: Left subtracts m_iDistanceFromAxis, and
            // Right, the else case, adds it. For example, 50 with a distance of 8 gives 42 or 58.
            if (title.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Left)
            {
                location_X = iAxisTickDistance_X - title.m_iDistanceFromAxis;
                horizontalAlignment = Alignment.Near;
            }
            else if (title.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Center)
            {
                location_X = iAxisTickDistance_X;
                horizontalAlignment = Alignment.Center;
            }
            else
            {
                location_X = iAxisTickDistance_X + title.m_iDistanceFromAxis;
                horizontalAlignment = Alignment.Far;
            }

            // Y is rounded by adding 0.5 and truncating, so 200.6 becomes 201; X is already an
            // integer.
            PointFloat location = new PointFloat(location_X, (int)(location_Y + 0.5f));
            // A manually positioned title is measured first, and its location and both alignments
            // may then be replaced.
            if (title.IsManuallyPositioned)
            {
                title.m_titleSize = this.mtuvd(title.m_strTitleText, title.m_font);
                location = CalculateTitleLocation(title, ref verticalAlignment, ref horizontalAlignment);
            }

            // Unlike polygon titles, the full title font is used; m_titleSize passes by ref, as
            // for polygons.
            LabelPropertiesForRendering labelData = new LabelPropertiesForRendering(yAxis, title, title.m_strTitleText, location,
                title.m_font, title.Color, (LabelAlignment)horizontalAlignment, (LabelAlignment)verticalAlignment, title.m_dAngle, ref title.m_titleSize);
            labelData.m_titleSizeAtStartFontSize = mtuvd(title.m_strTitleText, title.m_font);
            // CreateShadowLabels derives the shadow labels from the finished main label, and they
            // enter the list ahead of it.
            listShadowLabelData.AddRange(title.m_shadow.CreateShadowLabels(labelData));
            listShadowLabelData.Add(labelData);
            return labelData;
        }

        #endregion
    }
}
