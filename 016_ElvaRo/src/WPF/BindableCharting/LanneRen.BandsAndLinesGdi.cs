/*
 * Renders band series and constant lines of the XY view through the GDI renderer, for one X axis,
 * one drawing-order pass (behind or in front of other series) and one sweep page. DrawBandsGDI
 * turns each visible band into a pixel rectangle and fills it through DrawRectListColorFilledGDI.
 * An X-bound band becomes a vertical strip over the graph height, and a Y-bound band becomes a
 * horizontal strip over the graph width. DrawConstantLinesGDI turns each constant line into a
 * horizontal line at its Y value. Both methods validate axis bindings and throw ChartException
 * when that fails, raise a cancellable before-rendering event per series, and narrow drawing with
 * the renderer's clip rectangle plus an optional stencil that cuts out the series' clip areas. The
 * renderer's clip state is shared, and series fields such as m_bFirstRender and
 * m_fLastRenderRectEndX carry positions from one call to the next.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Interop;

using FlowDirection =
    System.Windows.FlowDirection;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingEngines.Gdi;
using ElvaRo.RenderingEngine;


namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, IWeakEventListener, IChartNode, IChartNodeInt ,IDisposable
    {
        /// <summary>
        /// Draws the bands that match seriesDrawingOrderFilter for axisX. A rangeIndex of -1 (the
        /// default) means no visible range. A non-negative rangeIndex picks an entry from the
        /// visible-range list of the page chosen by sweepPageIndex, where 0 selects page 0 and any
        /// other value selects page 1. xAxisMin and xAxisMax bound the X values shown, and rectClip
        /// is the clip used for X-bound bands and put back after each Y-bound band.
        /// </summary>
        private void DrawBandsGDI(Axes.AxisX axisX, SeriesDrawingOrderFilter seriesDrawingOrderFilter, double xAxisMin, double xAxisMax, int sweepPageIndex, RectangleRD rectClip, int rangeIndex = -1)
        {
            // Scratch values shared by the band loop; each branch assigns the ones it reads before
            // reading them.
            float fGraphTop;
            float fGraphHeight;
            float fBandsTop;
            float fBandsBottom;
            float fLeft;
            float fRight;

            // The clip in effect on entry is restored only after the loop has handled every band.
            RectangleRD rectOriginalClip = m_rdGDI.GetClipRect();

            // Stays null when rangeIndex is negative. A non-null range changes the Y-bound band's
            // stored end position and the X-bound band's horizontal pixel limits.
            AxisRange range = null;
            if (0 <= rangeIndex)
            {
                if (sweepPageIndex == 0)
                    range = axisX.m_drawingSettings.ListVisibleRangePage0[rangeIndex];
                else
                    range = axisX.m_drawingSettings.ListVisibleRangePage1[rangeIndex];
            }

            // Layered is used when the view has no axis layout object; only the Stacked and
            // Segmented layouts narrow a band's clip to its Y axis segment.
            YAxesLayout enumSecondaryYAxisLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                enumSecondaryYAxisLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            if (m_viewXY.m_listBands != null)
            {

                // Bands are processed in list order, so within one pass later bands paint over
                // earlier ones.
                foreach (SeriesXY.Band band in m_viewXY.m_listBands ?? EmptyList<SeriesXY.Band>.Value)
                {
                    if (band.m_bVisible)
                    {
                        // When the axis reference that the band's binding needs is missing, the
                        // band's owner links are set again from the view before the axis checks
                        // below run.
                        if ((null == band.m_axisX && band.m_enumBinding == AxisBinding.XAxis) || (null == band.m_axisY && band.m_enumBinding == AxisBinding.YAxis))
                        {
                            band.SetSubNodeOwners(m_viewXY);
                        }

                        // Only X-bound bands must pass the X-axis check, and a failed check aborts
                        // the whole draw with a ChartException instead of skipping the band.
                        if (band.m_enumBinding == AxisBinding.XAxis && !m_viewXY.CheckAndUpdateSeriesXAxis(band))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid x-axis/index for Band.", false);
                        }


                        double bandMin = band.m_dValueBegin;
                        double bandMax = band.m_dValueEnd;

                        // Begin and end may be given in either order; for begin 8 and end 3, the
                        // range tested below becomes min 3 and max 8.
                        if (band.m_dValueEnd < band.m_dValueBegin)
                        {
                            bandMin = band.m_dValueEnd;
                            bandMax = band.m_dValueBegin;
                        }



                        // Bands not bound to the X axis pass straight through. An X-bound band
                        // must belong to axisX and overlap [xAxisMin, xAxisMax]: with the axis
                        // showing 10 to 20, a band from 5 to 15 passes, while a band from 25 to 30
                        // is skipped because 20 < 25.
                        if (band.m_enumBinding != AxisBinding.XAxis || (band.m_axisX == axisX && !(xAxisMax < bandMin) && !(bandMax < xAxisMin)))
                        {
                            if (band.m_enumBinding == AxisBinding.YAxis && !m_viewXY.CheckAndUpdateSeriesYAxis(band))
                            {
                                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid y-axis/index for Band.", false);
                            }

                            // Can be null for an X-bound band, which is why the stack-segment clip
                            // below tests it before use.
                            AxisY axisY = band.m_axisY;

                            // A Y-bound band gets the same overlap test against the Y axis minimum
                            // and maximum, so a band wholly above or below the visible Y range is
                            // not drawn.
                            if (band.m_enumBinding != AxisBinding.YAxis || (band.m_axisY == axisY && !(axisY.m_dMaximum < bandMin) && !(bandMax < axisY.m_dMinimum)))
                            {
                                bool bIsCancelled = false;
                                // A handler can set the flag to skip this band for this pass. The
                                // band is then neither drawn nor has its title updated, and its
                                // fill colors are left alone.
                                band.RaiseBeforeSeriesRenderingEvent(ref bIsCancelled);
                                if (!bIsCancelled)
                                {

                                    RectangleRD rectClippingLimits;

                                    // X-bound bands are limited by the caller's rectClip, which
                                    // can be narrower for a sweep page or a visible range. Y-bound
                                    // bands use the whole inner graph rectangle.
                                    if (band.m_enumBinding == AxisBinding.XAxis)
                                        rectClippingLimits = rectClip;
                                    else rectClippingLimits = m_viewXY.m_drawRoundGraphRectInside;

                                    RectangleRD rectClipStackSegment;

                                    // This applies when the band must stay within its Y segment
                                    // and the layout stacks or segments the Y axes. The clip then
                                    // becomes the graph's full width over that axis segment's
                                    // rows, intersected with the limits above. In a layered
                                    // layout, or with no Y axis, the limits above are used
                                    // unchanged.
                                    if (axisY != null && band.m_bLimitYToStackSegment)
                                    {
                                        axisY.GetGraphSegmentTopAndHeight(out fGraphTop, out fGraphHeight);

                                        if (enumSecondaryYAxisLayout == YAxesLayout.Stacked || enumSecondaryYAxisLayout == YAxesLayout.Segmented)
                                        {
                                            RectangleRD rectangleRDTemp = new RectangleRD(m_viewXY.m_drawRoundGraphRectInside.Left, fGraphTop, m_viewXY.m_drawRoundGraphRectInside.Width, fGraphHeight);
                                            rectangleRDTemp.Intersect(rectClippingLimits);
                                            rectClipStackSegment = rectangleRDTemp;
                                        }
                                        else
                                        {
                                            rectClipStackSegment = rectClippingLimits;
                                        }
                                    }
                                    else
                                    {
                                        rectClipStackSegment = rectClippingLimits;
                                    }

                                    // The three fill colors are captured before drawing. They are
                                    // written back on the early exits of the X-bound path, and
                                    // after drawing while the band is being dragged.
                                    ColorRD colorRD = band.m_fill.m_color;
                                    ColorRD colorRD2 = band.m_fill.m_colorGradient;
                                    ColorRD imageTintColor = band.m_fill.m_bitmapFill.m_imageTintColor;
                                    // SVG output sets the segment clip at a different point
                                    // relative to the stencil than other destinations do.
                                    bool bNotSVG = m_dcGDI.m_destination != Destination.FileSVG;

                                    // The clip is reset to an empty rectangle before any
                                    // band-specific clip is set.
                                    m_rdGDI.SetClipRect(RectangleRD.Empty);



                                    if (band.m_enumBinding == AxisBinding.YAxis)
                                    {
                                        bool bSerFilter = false;
                                        // A band is drawn in exactly one of the two passes: behind
                                        // bands in the Behind pass, all others in the OnFront
                                        // pass.
                                        if (band.m_bIsBehind && seriesDrawingOrderFilter == SeriesDrawingOrderFilter.Behind)
                                            bSerFilter = true;
                                        else if (!band.m_bIsBehind && seriesDrawingOrderFilter == SeriesDrawingOrderFilter.OnFront)
                                            bSerFilter = true;

                                        if (bSerFilter)
                                        {
                                            // The segment top and height map the band values to
                                            // pixel rows of this Y axis; the same two values also
                                            // size the clip-area shape below.
                                            band.m_axisY.GetGraphSegmentTopAndHeight(out fGraphTop, out fGraphHeight);
                                            float value1Coords = axisY.ValueToCoord(band.m_dValueBegin, fGraphTop, fGraphHeight);
                                            float value2Coords = axisY.ValueToCoord(band.m_dValueEnd, fGraphTop, fGraphHeight);
                                            // The begin value can map to a larger pixel row than
                                            // the end value, so the two rows are ordered to make
                                            // fBandsTop the smaller one.
                                            if (value1Coords > value2Coords)
                                            {
                                                fBandsBottom = value1Coords;
                                                fBandsTop = value2Coords;
                                            }
                                            else
                                            {
                                                fBandsTop = value1Coords;
                                                fBandsBottom = value2Coords;
                                            }


                                            // Both edges are rounded to whole pixels before any
                                            // rectangle is built from them.
                                            fBandsTop = MathRoutines.RoundToInt(fBandsTop);
                                            fBandsBottom = MathRoutines.RoundToInt(fBandsBottom);

                                            // With a visible range, the band records where its
                                            // drawing ends on the X axis: the active range's right
                                            // edge plus the scale-break gap, or, on a reversed
                                            // axis, the left edge minus the gap. Without a scale
                                            // break the gap is -1, so a right edge of 400 gives
                                            // 399. With a gap of 10 and a reversed left edge of
                                            // 100, the value is (int)(100 - 10 - 0.5) = 89.
                                            if (range != null)
                                            {
                                                float scaleBreakWidth = -1f;
                                                if (0 <= range.ScaleBreakIndex)
                                                    scaleBreakWidth = (float)axisX.m_listScaleBreaks[range.ScaleBreakIndex].m_dGap;

                                                if (axisX.m_bReversed)
                                                    band.m_fLastRenderRectEndX = (int)(axisX.m_activeAxisRange.DrawRectangle.Left - scaleBreakWidth - 0.5f);
                                                else
                                                    band.m_fLastRenderRectEndX = (int)(axisX.m_activeAxisRange.DrawRectangle.Right + scaleBreakWidth);
                                            }

                                            band.m_bFirstRender = false;

                                            // The stored rectangle spans the original plot margins
                                            // inset by one pixel on each side and includes both
                                            // edge rows. With a left margin of 50, a right margin
                                            // of 30 and a client width of 800, it starts at x 51
                                            // and is 718 wide. Rows 100 to 140 give a height of
                                            // 41.
                                            band.m_rectDrawWhenBindToYAxis = new RectangleRD(m_iOrigMarginLeft + 1, fBandsTop, (m_iClientSizeW - m_iOrigMarginRight) - m_iOrigMarginLeft - 2, fBandsBottom - fBandsTop + 1);

                                            // With automatic title placement, the stored rectangle
                                            // is trimmed to the inner graph rectangle, so the
                                            // label locator works with the visible part only.
                                            if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement && band.m_title.m_bAutoPlacement)
                                                band.m_rectDrawWhenBindToYAxis.Intersect(m_viewXY.m_drawRoundGraphRectInside);


                                            // The drawn rectangle reuses the stored horizontal
                                            // extent but is always intersected with the inner
                                            // graph rectangle, whether title placement is
                                            // automatic or not.
                                            RectangleRD rectRD = new RectangleRD();
                                            rectRD.X = band.m_rectDrawWhenBindToYAxis.X;
                                            rectRD.Y = fBandsTop;
                                            rectRD.Width = band.m_rectDrawWhenBindToYAxis.Width;
                                            rectRD.Height = fBandsBottom - fBandsTop + 1;

                                            rectRD.Intersect(m_viewXY.m_drawRoundGraphRectInside);


                                            // The fill helper pairs rectangles and fills by index,
                                            // so each list holds exactly the one band entry.
                                            List<RectangleRD> listRectF = new List<RectangleRD>();
                                            listRectF.Add(rectRD);
                                            List<Fill> listFill = new List<Fill>();
                                            listFill.Add(band.m_fill);

                                            // For non-SVG output the segment clip is set before
                                            // the stencil is built; for SVG output it is set only
                                            // after.
                                            if (bNotSVG)
                                                m_rdGDI.SetClipRect(rectClipStackSegment);

                                            // When the band has clip areas, a stencil is applied
                                            // that covers the whole client area minus those areas,
                                            // so the fill is kept out of them. Both temporary
                                            // draw-data objects are disposed once the stencil is
                                            // in place.
                                            DrawDataGdi DDclipArea = null;
                                            bool bClipAreaWasOn = (band.m_aClipAreas != null);
                                            if (bClipAreaWasOn)
                                            {
                                                DDclipArea = MakeClipAreasDrawDataGDI(band, xAxisMin, xAxisMax, fGraphTop, fGraphHeight);

                                                DrawDataGdi DDbg = m_rdGDI.MakeRectangle(new RectangleRD(0, 0, m_iClientSizeW, m_iClientSizeH),
                                                                    0, ColorRD.White, ColorRD.White, 0);

                                                m_rdGDI.ClearStencil();
                                                m_rdGDI.AddDrawDataToStencil(DDbg);
                                                m_rdGDI.ExcludeDrawDataFromStencil(DDclipArea);
                                                m_rdGDI.ApplyStencil();
                                                DrawData.Dispose(DDbg);
                                                DrawData.Dispose(DDclipArea);
                                            }

                                            if (!bNotSVG)
                                                m_rdGDI.SetClipRect(rectClipStackSegment);

                                            // Angle 0 and clip false: the rectangle is drawn
                                            // unrotated, with an inner border of the band's border
                                            // width and color, limited by the clip and stencil set
                                            // above.
                                            DrawRectListColorFilledGDI(listRectF, listFill, 0, (float)band.m_dBorderWidth, band.m_colorBorder, false);

                                            // A hidden title is removed from the automatic label
                                            // locator so that it no longer takes up space there.
                                            if (band.m_title.m_bVisible)
                                                DrawBandTitleGDI(band, rectClip);
                                            else
                                                m_viewXY.m_autoLabelLocator.RemoveTitle(band.m_title);

                                            // The stencil is cleared only if this band set one,
                                            // before the next band is handled.
                                            if (bClipAreaWasOn)
                                                m_rdGDI.ClearStencil();

                                            // rectClip, not the entry clip, is put back after each
                                            // Y-bound band; the entry clip returns only after the
                                            // loop.
                                            m_rdGDI.SetClipRect(rectClip);

                                        }//Series on Behind/Front Check
                                    }
                                    else if (band.m_enumBinding == AxisBinding.XAxis)
                                    {
                                        bool bSerFilter = false;
                                        if (band.m_bIsBehind && seriesDrawingOrderFilter == SeriesDrawingOrderFilter.Behind)
                                            bSerFilter = true;
                                        else if (!band.m_bIsBehind && seriesDrawingOrderFilter == SeriesDrawingOrderFilter.OnFront)
                                            bSerFilter = true;

                                        if (bSerFilter)
                                        {
                                            // Sweep page 0 uses PageSettings0 and any other index
                                            // uses PageSettings1. The page's XFactor feeds the
                                            // value-to-pixel conversion.
                                            AxisPageSettings axisPageSettings;
                                            if (sweepPageIndex == 0)
                                                axisPageSettings = axisX.m_drawingSettings.PageSettings0;
                                            else
                                                axisPageSettings = axisX.m_drawingSettings.PageSettings1;


                                            double xFactor = axisPageSettings.XFactor;
                                            // Without a range, the band maps across the plot
                                            // between the current margins. With a range, the left
                                            // edge is the range's left truncated to an integer.
                                            // The right edge is the plot's right when that is
                                            // smaller, otherwise the range's right rounded by
                                            // adding 0.5 and truncating. For example, a range from
                                            // 120.7 to 300.2 with a plot right of 770 gives edges
                                            // 120 and 300 and a width of 180.
                                            float fGraphWidth = m_iClientSizeW - m_iMarginLeft - m_iMarginRight;
                                            float left = m_iMarginLeft;
                                            float right = m_iClientSizeW - m_iMarginRight;
                                            if (range != null)
                                            {
                                                left = (int)range.DrawRectangle.Left;
                                                right = (int)(right < range.DrawRectangle.Right ? right : range.DrawRectangle.Right + 0.5f);
                                                fGraphWidth = right - left;
                                            }

                                            // Both band ends are converted with the same
                                            // log-clamped axis limits, page factor and pixel
                                            // extent, and are ordered only after conversion.
                                            float value1Coords = (float)axisX.ValueToCoordNonDPId((double)xAxisMin, axisX.LogClamp((double)xAxisMin),
                                                axisX.LogClamp((double)xAxisMax), band.m_dValueBegin, xFactor, (int)fGraphWidth, left, right);
                                            float value2Coords = (float)axisX.ValueToCoordNonDPId((double)xAxisMin, axisX.LogClamp((double)xAxisMin),
                                                axisX.LogClamp((double)xAxisMax), band.m_dValueEnd, xFactor, (int)fGraphWidth, left, right);

                                            // Both pixel positions are rounded to whole pixels
                                            // before the band edges are ordered.
                                            value1Coords = MathRoutines.RoundToInt(value1Coords);
                                            value2Coords = MathRoutines.RoundToInt(value2Coords);

                                            if (value2Coords > value1Coords)
                                            {
                                                fRight = value2Coords;
                                                fLeft = value1Coords;
                                            }
                                            else
                                            {
                                                fLeft = value2Coords;
                                                fRight = value1Coords;
                                            }

                                            // A band lying fully left of the view's left margin,
                                            // or fully right of its right edge, is skipped. Its
                                            // title is removed, the captured fill colors are
                                            // written back, and the loop moves on to the next
                                            // band.
                                            if (fRight < m_viewXY.m_iMarginLeft || (m_iClientSizeW - m_viewXY.m_iMarginRight) < fLeft)
                                            {
                                                m_viewXY.m_autoLabelLocator.RemoveTitle(band.m_title);
                                                band.m_fill.m_color = colorRD;
                                                band.m_fill.m_colorGradient = colorRD2;
                                                band.m_fill.m_bitmapFill.m_imageTintColor = imageTintColor;
                                                continue;
                                            }

                                            float fBorderWidth = (float)band.m_dBorderWidth;
                                            // The strip reaches one border width above and below
                                            // the inner graph rectangle and is half a pixel wider
                                            // than its edges. For edges 100 and 150, a graph top
                                            // of 40, a height of 300 and a border of 2, it is
                                            // (100, 38, 50.5, 304).
                                            RectangleRD rectFxy = new RectangleRD(fLeft, m_viewXY.m_drawRoundGraphRectInside.Top - fBorderWidth, fRight - fLeft + 0.5f, m_viewXY.m_drawRoundGraphRectInside.Height + fBorderWidth * 2);

                                            // With automatic title placement, the test rectangle
                                            // is trimmed to rectClip, and an empty result skips
                                            // the band in the same way as the off-screen case.
                                            if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement && band.m_title.m_bAutoPlacement)
                                                rectFxy.Intersect(rectClip);

                                            if (rectFxy.Width <= 0 || rectFxy.Height <= 0)
                                            {
                                                m_viewXY.m_autoLabelLocator.RemoveTitle(band.m_title);
                                                band.m_fill.m_color = colorRD;
                                                band.m_fill.m_colorGradient = colorRD2;
                                                band.m_fill.m_bitmapFill.m_imageTintColor = imageTintColor;
                                                continue;
                                            }

                                            // The rectangle is rebuilt untrimmed, so the fill is
                                            // limited only by the clip rectangle and the stencil,
                                            // not by the intersection used for the test above.
                                            rectFxy = new RectangleRD(fLeft, m_viewXY.m_drawRoundGraphRectInside.Top - fBorderWidth, fRight - fLeft + 0.5f, m_viewXY.m_drawRoundGraphRectInside.Height + fBorderWidth * 2);


                                            List<RectangleRD> listRectF = new List<RectangleRD>();
                                            listRectF.Add(rectFxy);
                                            List<Fill> listFill = new List<Fill>();
                                            listFill.Add(band.m_fill);

                                            if (bNotSVG)
                                                m_rdGDI.SetClipRect(rectClipStackSegment);

                                            DrawDataGdi DDclipArea = null;
                                            bool bClipAreaWasOn = (band.m_aClipAreas != null);
                                            if (bClipAreaWasOn)
                                            {
                                                // For X-bound bands the clip areas are shaped over
                                                // the whole inner graph height, not over a Y axis
                                                // segment.
                                                DDclipArea = MakeClipAreasDrawDataGDI(band, xAxisMin, xAxisMax, m_viewXY.m_drawRoundGraphRectInside.Top, m_viewXY.m_drawRoundGraphRectInside.Height);

                                                DrawDataGdi DDbg = m_rdGDI.MakeRectangle(new RectangleRD(0, 0, m_iClientSizeW, m_iClientSizeH),
                                                                    0, ColorRD.White, ColorRD.White, 0);

                                                m_rdGDI.ClearStencil();
                                                m_rdGDI.AddDrawDataToStencil(DDbg);
                                                m_rdGDI.ExcludeDrawDataFromStencil(DDclipArea);
                                                m_rdGDI.ApplyStencil();
                                                DrawData.Dispose(DDbg);
                                                DrawData.Dispose(DDclipArea);
                                            }

                                            if (!bNotSVG)
                                                m_rdGDI.SetClipRect(rectClipStackSegment);

                                            DrawRectListColorFilledGDI(listRectF, listFill, 0, (float)band.m_dBorderWidth, band.m_colorBorder, false);



                                            //Add border rectangle for bringing to front/background
                                            rectFxy.Intersect(rectClip);
                                            // The strip, trimmed to rectClip, is appended to the
                                            // border list of the current sweep page, so each drawn
                                            // pass adds one more entry.
                                            if (sweepPageIndex == 0)
                                                band.m_rectBorderPage0.Add(rectFxy);
                                            else
                                                band.m_rectBorderPage1.Add(rectFxy);


                                            if (band.m_title.m_bVisible)
                                                DrawBandTitleGDI(band, rectClip);
                                            else
                                                m_viewXY.m_autoLabelLocator.RemoveTitle(band.m_title);

                                            if (bClipAreaWasOn)
                                                m_rdGDI.ClearStencil();
                                        }//Series on Behind/Front Check

                                    }//m_enumBinding == AxisBinding.XAxis

                                    // While the band is being dragged, the fill colors captured
                                    // before drawing are written back once it has been handled.
                                    if (band.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                                    {
                                        band.m_fill.m_color = colorRD;
                                        band.m_fill.m_colorGradient = colorRD2;
                                        band.m_fill.m_bitmapFill.m_imageTintColor = imageTintColor;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            m_rdGDI.SetClipRect(rectOriginalClip);
        }

        /// <summary>
        /// Fills each rectangle in listRects with the fill at the same index in listFills, so
        /// listFills needs at least as many items; an empty listRects draws nothing. All rectangles
        /// share the angle, border width, border color and the inner border style.
        /// </summary>
        private void DrawRectListColorFilledGDI(List<RectangleRD> listRects, List<Fill> listFills, int angle, float borderWidth,
                                                 ColorRD borderColor, bool clip)
        {
            int nRects = listRects.Count;

            // The clip in effect on entry is passed to every rectangle call, together with the
            // clip flag.
            RectangleRD oldClip = m_rdGDI.GetClipRect();
            // Every rectangle is drawn with a half-pixel offset in both directions.
            PointFloat ptfOffsetAll = new PointFloat(0.5f, 0.5f);

            for (int i = 0; i < nRects; i++)
            {
                RectangleRD rect = listRects[i];
                Fill fill = listFills[i];

                DrawRectFillRotatedBorderedGDI(rect, ptfOffsetAll.ToRenderingType(), fill, clip, oldClip, angle, BorderType.Inner, borderWidth, borderColor, borderColor);
            }
        }

        /// <summary>
        /// Draws the constant lines whose X axis is axisX and whose behind or front setting matches
        /// the pass, each one as a horizontal line across the plot at its Y value. clipRect gives
        /// the vertical clip extent. The horizontal extent comes from the axis's sweep-page clip or
        /// from the scale-break chaining below.
        /// </summary>
        void DrawConstantLinesGDI(Axes.AxisX axisX, SeriesDrawingOrderFilter seriesDrawingOrderFilter, int sweepPageIndex, RectangleRD clipRect)
        {
            // A null or empty list returns before any renderer state is touched.
            if (m_viewXY.m_listConstantLineSeries == null || m_viewXY.m_listConstantLineSeries.Count <= 0)
                return;
            float yGraphTop = 0.0f, yGraphHeight = 0.0f;
            float yValueCoord;
            // This flag is reset for each line, so a handler cancelling one line skips only that
            // line.
            bool bIsCancelled = false;
            YAxesLayout enumSecondaryYAxisLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                enumSecondaryYAxisLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            foreach (ConstantLine constantLineSeries in m_viewXY.m_listConstantLineSeries)
            {
                // Lines with a negative X or Y axis index, and hidden lines, are skipped without
                // any validation.
                if (constantLineSeries.m_iAssignXAxisIndex >= 0 && constantLineSeries.m_iAssignYAxisIndex >= 0 && constantLineSeries.m_bVisible)
                {
                    // Owner links are reset when the owner, the chart or the axes fail the check,
                    // before the axis checks run.
                    if (!constantLineSeries.OwnerAndChartValidAndAxesNotNull(m_viewXY))
                    {
                        constantLineSeries.SetSubNodeOwners(m_viewXY);
                    }
                    // The X-axis check runs for every qualifying line, even lines on other X axes,
                    // and a failed check throws.
                    if (!m_viewXY.CheckAndUpdateSeriesXAxis(constantLineSeries))
                    {
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid x-axis or index for ConstantLine when trying to draw.", false);
                    }
                    // Only lines on axisX go further; the Y-axis check and the drawing happen only
                    // for them.
                    if (constantLineSeries.m_axisX == axisX)
                    {
                        if (!m_viewXY.CheckAndUpdateSeriesYAxis(constantLineSeries))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid y-axis or index for ConstantLine when trying to draw.", false);
                        }

                        AxisY axisYuse = constantLineSeries.m_axisY;

                        if (constantLineSeries.m_bIsBehind && seriesDrawingOrderFilter == SeriesDrawingOrderFilter.Behind ||
                            (!constantLineSeries.m_bIsBehind) && seriesDrawingOrderFilter == SeriesDrawingOrderFilter.OnFront)
                        {
                            AxisY axisY = constantLineSeries.m_axisY;
                            // The segment top and height of the line's Y axis place its value row
                            // and also bound the stack-segment clip and the clip areas.
                            axisY.GetGraphSegmentTopAndHeight(out yGraphTop, out yGraphHeight);



                            bIsCancelled = false;
                            constantLineSeries.RaiseBeforeSeriesRenderingEvent(ref bIsCancelled);
                            if (!bIsCancelled)
                            {
                                float? ndClipLeft = null;
                                float? ndClipRight = null;

                                // The value stays at -1 when the active range is not a scale
                                // break, which moves the edges computed below one pixel inward.
                                float scaleBreakWidth = -1f;
                                bool reversed = axisX.m_bReversed;
                                if (0 <= axisX.m_activeAxisRange.ScaleBreakIndex)
                                {
                                    scaleBreakWidth = (float)axisX.m_listScaleBreaks[axisX.m_activeAxisRange.ScaleBreakIndex].m_dGap;
                                }

                                // By default the horizontal clip is the left and right edge of the
                                // line's X axis clip for the current sweep page.
                                ndClipLeft = sweepPageIndex == 0 ? constantLineSeries.m_axisX.m_rectClipSweepPage0.Left : constantLineSeries.m_axisX.m_rectClipSweepPage1.Left;
                                ndClipRight = sweepPageIndex == 0 ? constantLineSeries.m_axisX.m_rectClipSweepPage0.Right : constantLineSeries.m_axisX.m_rectClipSweepPage1.Right;

                                bool bItHasScaleBreaksOverlap = axisX.HasOverlappingEnabledScaleBreaks(sweepPageIndex);


                                DrawDataGdi DD = null;

                                // Pixel row of the line's value within its axis segment; both the
                                // line and its stored rectangle are placed on it.
                                yValueCoord = (float)axisYuse.ValueToCoord(constantLineSeries.m_dValue, yGraphTop, yGraphHeight);

                                if (axisX.m_activeAxisRange != null)
                                {
                                    // With overlapping enabled scale breaks, each render continues
                                    // from where the previous one ended. On a normal axis, from
                                    // the second render on, the left edge is the saved end. The
                                    // right edge is the active range's right plus the gap, and it
                                    // is saved truncated: a right of 400 and a gap of 10 give 410,
                                    // which becomes the next left edge. A reversed axis mirrors
                                    // this, with the right edge taken from the saved end and the
                                    // left edge at the range's left minus the gap.
                                    if (bItHasScaleBreaksOverlap)
                                    {
                                        if (reversed)
                                        {
                                            if (!constantLineSeries.m_bFirstRender)
                                                ndClipRight = constantLineSeries.m_fLastRenderRectEndX;
                                            ndClipLeft = (int)(axisX.m_activeAxisRange.DrawRectangle.Left - scaleBreakWidth);
                                            constantLineSeries.m_fLastRenderRectEndX = (float)ndClipLeft;
                                        }
                                        else
                                        {
                                            if (!constantLineSeries.m_bFirstRender)
                                                ndClipLeft = constantLineSeries.m_fLastRenderRectEndX;

                                            ndClipRight = axisX.m_activeAxisRange.DrawRectangle.Right + scaleBreakWidth;
                                            constantLineSeries.m_fLastRenderRectEndX = (int)ndClipRight;
                                        }
                                    }
                                }





                                // The stored rectangle spans the original plot width between
                                // margins and is as tall as the line width, centered on the value
                                // row. Row 200 with width 3 gives a top of (int)198.5 = 198 and a
                                // height of 3.
                                if (sweepPageIndex == 0)
                                {
                                    constantLineSeries.m_rectDraw = new RectangleRD(m_iOrigMarginLeft, (int)(yValueCoord - constantLineSeries.m_lineStyle.m_dWidth / 2),
                                         m_iClientSizeW - m_iOrigMarginLeft - m_iOrigMarginRight,
                                         (int)constantLineSeries.m_lineStyle.m_dWidth);
                                }
                                else
                                {
                                    constantLineSeries.m_rectDraw = new RectangleRD(m_iOrigMarginLeft, (int)(yValueCoord - constantLineSeries.m_lineStyle.m_dWidth / 2),
                                         (m_iClientSizeW - m_iOrigMarginLeft - m_iOrigMarginRight),
                                         (int)constantLineSeries.m_lineStyle.m_dWidth);
                                }

                                // A highlighted line is drawn 2 pixels wider, in a color halfway
                                // (50) between the line color and the highlight end color.
                                // Blinking uses the chart's blink color and counts one more active
                                // effect.
                                if (constantLineSeries.IsHighlighted())
                                {
                                    float fHighlightWidthExtra = 0.0f;
                                    ColorRD colorRDHighlightEnd = (DefaultColors.SimpleHighlightGradient).ToColorRD();

                                    if (constantLineSeries.m_mouseHighlight == Highlight.Blink)
                                    {
                                        constantLineSeries.m_bIsDrawnHighlighted = true;
                                        colorRDHighlightEnd = m_colorBlinkGradient;
                                        m_iActiveEffectCount++;
                                        fHighlightWidthExtra = 2.0f;
                                    }
                                    else
                                    {
                                        constantLineSeries.m_bIsDrawnHighlighted = true;
                                        colorRDHighlightEnd = (DefaultColors.SimpleHighlightGradient).ToColorRD();
                                        fHighlightWidthExtra = 2.0f;
                                    }

                                    // The line runs from the current left margin to the client
                                    // width minus the right margin on the value row; the final
                                    // clip decides how much of it shows.
                                    DD = m_rdGDI.MakeLineDrawData((new PointFloat[] { new PointFloat(m_iMarginLeft, yValueCoord), 
                                                           new PointFloat(m_iClientSizeW-m_iMarginRight, yValueCoord) }).ToRenderingType(),
                                            false, (float)(constantLineSeries.m_lineStyle.m_dWidth + fHighlightWidthExtra),
                                            ((LinePattern)constantLineSeries.m_lineStyle.m_enumPattern).ToRenderingType(),
                                            constantLineSeries.m_lineStyle.m_iPatternScale,
                                            ((LineAntialias)constantLineSeries.m_lineStyle.m_enumAntiAliasing).ToRenderingType(),
                                            constantLineSeries.m_lineStyle.m_color.CalculateGradient(colorRDHighlightEnd, (50.0)).ToArgb(),
                                            constantLineSeries.m_lineStyle.m_enumJointMitering,
                                            true, false);
                                }
                                else
                                {
                                    // A line that is not highlighted clears its drawn-highlighted
                                    // flag and uses its own width and color.
                                    constantLineSeries.m_bIsDrawnHighlighted = false;
                                    DD = m_rdGDI.MakeLineDrawData((new PointFloat[] { new PointFloat(m_iMarginLeft, yValueCoord), 
                                                           new PointFloat(m_iClientSizeW-m_iMarginRight, yValueCoord) }).ToRenderingType(),
                                            false, (float)constantLineSeries.m_lineStyle.m_dWidth,
                                            ((LinePattern)constantLineSeries.m_lineStyle.m_enumPattern).ToRenderingType(),
                                            constantLineSeries.m_lineStyle.m_iPatternScale,
                                            ((LineAntialias)constantLineSeries.m_lineStyle.m_enumAntiAliasing).ToRenderingType(),
                                            constantLineSeries.m_lineStyle.m_color.ToArgb(),
                                            constantLineSeries.m_lineStyle.m_enumJointMitering,
                                            true, false);
                                }

                                // drawClip keeps clipRect's vertical extent and takes the
                                // horizontal extent chosen above. Both bounds were assigned
                                // earlier, so the null defaults are never used.
                                RectangleRD drawClip = clipRect;
                                drawClip.X = ndClipLeft.GetValueOrDefault();
                                drawClip.Width = (ndClipRight.GetValueOrDefault()) - (ndClipLeft.GetValueOrDefault());
                                // After this first render, later renders with overlapping scale
                                // breaks start from the saved end position.
                                constantLineSeries.m_bFirstRender = false;

                                RectangleRD finalClipRect;

                                // In stacked or segmented layouts, a line limited to its stack
                                // segment is clipped to that segment's rows within the horizontal
                                // extent and clipRect; in all other cases drawClip is used.
                                if (constantLineSeries.m_bLimitYToStackSegment)
                                {
                                    if (enumSecondaryYAxisLayout == YAxesLayout.Stacked || enumSecondaryYAxisLayout == YAxesLayout.Segmented)
                                    {
                                        RectangleRD rectToTest = new RectangleRD(drawClip.Left, yGraphTop,
                                                                              drawClip.Width, yGraphHeight);
                                        rectToTest.Intersect(clipRect);
                                        finalClipRect = rectToTest;
                                    }
                                    else
                                        finalClipRect = drawClip;
                                }
                                else
                                    finalClipRect = drawClip;


                                // With clip areas, the stencil is built from drawClip minus those
                                // areas, shaped over the axis's full minimum and maximum, and it
                                // is disabled again after the draw.
                                if (constantLineSeries.m_aClipAreas != null)
                                {
                                    m_rdGDI.ClearStencil();
                                    m_rdGDI.DrawDataAsStencil(drawClip);
                                    DrawDataGdi DDClipArea = MakeClipAreasDrawDataGDI(constantLineSeries, axisX.m_dMinimum, axisX.m_dMaximum, yGraphTop, yGraphHeight);
                                    m_rdGDI.ExcludeDrawDataFromStencil(DDClipArea);
                                    m_rdGDI.ApplyStencil();
                                    DrawData.Dispose(DDClipArea);
                                }
                                m_rdGDI.SetClipRect(finalClipRect);
                                m_rdGDI.DrawWithDrawData(DD, true);
                                if (constantLineSeries.m_aClipAreas != null)
                                {
                                    m_rdGDI.DisableStencil();
                                }


                                // The line's draw data is disposed after drawing, and any cached
                                // m_ddLine is disposed and set to null.
                                DD.Dispose();
                                DrawData.DisposeAndNull(ref constantLineSeries.m_ddLine);
                            }

                        }
                    }
                }
            }

        }
    }
}
