/*
 * Draws the bar series tied to one X axis into the XY view, working through the Y axes one at a
 * time. For each Y axis it collects the visible series assigned to both axes and builds that
 * axis's bar sectors. It also records the first and last sector on the X axis. Drawing then runs
 * in passes: shadows, then bar fills and borders with labels placed along the bars, then deferred
 * labels whose placement is perpendicular to the bars, so they land over every bar of that Y axis.
 * Value-colored gradients are painted through a stencil mask. The renderer clip is switched
 * between the plot area and the Y axis segment, and highlight colors are merged into the bar fills
 * only for the draw call and restored afterwards.
 */
namespace ElvaRo.WinForms.Charting {
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using ElvaRo.RenderingDefinitions;
	using ElvaRo.RenderingEngine;
	using ElvaRo.WinForms.Charting.Axes;
	using ElvaRo.WinForms.Charting.SeriesXY;

	// Chart control
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        // renders the bar series of the given X axis onto the view.
        private void qbuhf(AxisX axisX, RectangleRD area, bool bZoomed, AxisXYRange axisXYRange = null)
        {
            // These starting values are overwritten by GetGraphSegmentTopAndHeight inside the Y
            // axis loop before they are read, so they never reach any drawing call.
            float Y = area.Left;
            float fHeight = area.Height;

            // This value range feeds only createValueGradient. It defaults to the X axis's own
            // minimum and maximum, and a supplied axisXYRange replaces both ends.
            double dMin = axisX.m_dMinimum;
            double dMax = axisX.m_dMaximum;

            if (axisXYRange != null)
            {
                dMin = axisXYRange.XMin;
                dMax = axisXYRange.XMax;
            }

            // Layered is used when the view has no axis layout object. Only Stacked and Segmented
            // narrow the clip to a Y axis segment further down.
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;

            // when building the chart segment for the bar chart, we must display the bars of the same X axis under the X axis line
            // are they under one of the Y axes that share this X axis?
            for (int iYIndex = 0, yCount = (m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0); iYIndex < yCount; iYIndex++)
            {
                // Each Y axis gets its own series list and sector list, built only from series
                // assigned to both this axis and axisX.
                AxisY axisY = m_viewXY.m_listYAxes[iYIndex];

                List<BarSeries> aSeries = new List<BarSeries>();

                // Y and fHeight now hold this Y axis's segment top and height. Every series
                // collected below shares this axis, so later reads of Y in this iteration refer to
                // the same segment.
                axisY.GetGraphSegmentTopAndHeight(out Y, out fHeight);

                // largest value count of the bar series of this Y axis
                int nMaxSameSiblingSeriesCount = 0;
                // This is the screen coordinate of value 0 on the X axis, computed once per Y axis
                // and handed to m_prepareSectorsForScales.
                float zeroLineOffset = axisX.valueToCoord(0, false, null);

                // isSeriesXAxisCrossingYAxis sets this flag by ref, and a set flag keeps that
                // series out of aSeries.
                bool bCrossing = false;

                for (int iSeriesIndex = 0, iSeriesCount = (m_viewXY.m_listBarSeries != null ? m_viewXY.m_listBarSeries.Count : 0); iSeriesIndex < iSeriesCount; iSeriesIndex++)
                {
                    BarSeries series = m_viewXY.m_listBarSeries[iSeriesIndex];

                    // Hidden series are skipped before prepareXYValues, so their values are not
                    // prepared in this pass.
                    if (!series.m_bVisible)
                        continue;

                    // Values are prepared for every visible series, including those that the axis
                    // filters below then skip.
                    series.prepareXYValues(m_viewXY);

                    // A missing axis throws instead of skipping. The X axis check runs before the
                    // match against axisX, so any visible series without an X axis in the view
                    // aborts drawing, even one that belongs to another axis.
                    if (!m_viewXY.viewXYHasXAxis(series))
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries,Strings.AxisXChkNoAxisXForViewXY, false);

                    // Series drawn against another X axis are handled by a different call.
                    if (series.m_assignedAxisX != axisX)
                        continue;

                    // The Y axis check comes after the X axis match, so it only applies to series
                    // on axisX.
                    if (!m_viewXY.viewXYHasYAxis(series))
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries,Strings.AxisXChkNoAxisYForViewXY, false);

                    // Series on another Y axis are picked up in that axis's iteration of the outer
                    // loop.
                    if (series.m_assignedAxisY != axisY)
                        continue;

                    // A null value array drops the series. An empty array is still added and adds
                    // 0 to the maximum count.
                    if (series.m_aValues == null)
                        continue;

                    // if the alignment of Y axes of the bar series to this x axis is the other side and it belongs to Y axis chart segment that is located under/over this X axis
                    // we also have to draw the bars
                    series.isSeriesXAxisCrossingYAxis(ref bCrossing);

                    if (bCrossing)
                        continue;

                    // The order of aSeries follows m_listBarSeries and sets the draw order below,
                    // so later series paint over earlier ones.
                    aSeries.Add(series);

                    // When zoomed, the graph area is recomputed and the old bar rectangles and
                    // value indices are cleared, so pre-zoom geometry does not survive into sector
                    // building.
                    if (bZoomed)
                    {
                        series.calculateSeriesGraphArea(area);
                        if (series.m_barRenderData != null)
                        {
                            series.m_barRenderData.BarRects.Clear();
                            series.m_barRenderData.ValueIndices.Clear();
                        }
                    }

                    // The running maximum across series: series with 5 and 8 values give
                    // nMaxSameSiblingSeriesCount = 8.
                    int count = series.m_aValues.Length;
                    if (count > nMaxSameSiblingSeriesCount)
                        nMaxSameSiblingSeriesCount = count;
                }

                List<SectorXY> aSectorsForCurrentYAxis = new List<SectorXY>();

                // calculateSectorsInXForYAxis fills the list through ref and returns the sector
                // count before scaling. The filled list is then stored on the Y axis.
                int nPreScaleSectorCount = calculateSectorsInXForYAxis(aSeries, nMaxSameSiblingSeriesCount, ref aSectorsForCurrentYAxis);

                axisY.m_barSectors = aSectorsForCurrentYAxis;

                // The cap for getSectorCountForAxisY is oapch minus the view's bottom margin.
                int nSectorsMaxCount = oapch - m_viewXY.m_iMarginBottom;

                // The final sector count depends on the pre-scale count, the sectors themselves
                // and the cap computed above.
                int nSectorCount = getSectorCountForAxisY(axisY, nPreScaleSectorCount, aSectorsForCurrentYAxis, nSectorsMaxCount);

                // Sector positions are set up from the zero-line coordinate, the final count and,
                // when given, the restricted range.
                m_prepareSectorsForScales(axisX, axisY, nPreScaleSectorCount, zeroLineOffset, aSectorsForCurrentYAxis, nSectorCount, axisXYRange);

                //clean previous values on repaint
                axisX.m_firstBarSector = null;
                // These are reset for every Y axis. After the loop they describe the last Y axis
                // processed, and stay null if that axis produced no sectors.
                axisX.m_lastBarSector = null;

                if (aSectorsForCurrentYAxis.Count>0)
                {
                    // The first and last entries of the current list bound the bar region on the X
                    // axis.
                    axisX.m_firstBarSector = aSectorsForCurrentYAxis[0];
                    axisX.m_lastBarSector = aSectorsForCurrentYAxis[aSectorsForCurrentYAxis.Count - 1];
                }

                // draw bar shadows

                float fRectLeftEdge = area.Left;
                // These plot-area edges serve as the culling bounds for shadow rectangles.
                float fRectRightEdge = area.Right;
                float fRectTopEdge = area.Top;
                float fRectBottomEdge = area.Bottom;

                // aSeries is fixed here and drives the shadow pass, the bar pass and the label
                // pass.
                int barSeriesCount = aSeries.Count;

                for (int barSeriesIndex = 0; barSeriesIndex < barSeriesCount; barSeriesIndex++)
                {
                    BarSeries series = aSeries[barSeriesIndex];

                    // This fills m_barRenderData, whose BarRects are read by the shadow and bar
                    // passes.
                    series.calculateSeriesGraphArea(area);

                    var segmentRC = series.m_barRenderData;

                    // A series without render data ends the whole method here, not only the loop
                    // for this series.
                    if (segmentRC == null)
                        return;

                    int count = segmentRC.BarRects.Count;

                    // The segment of the series' own Y axis supplies the gradient span and the
                    // segment clip.
                    series.m_assignedAxisY.GetGraphSegmentTopAndHeight(out Y, out fHeight);

                    ElementGradientRD gredienRd = null;

                    // A per-value color list switches gradient drawing on. Otherwise the series'
                    // stored value gradient is cleared.
                    bool bUseGradients = series.m_aValueColorRD != null;

                    if (bUseGradients)
                        gredienRd = createValueGradient(series, dMin, dMax, Y, fHeight);
                    else
                        series.m_valueGradient = null;
                    

                    // add shadow to bars
                    if (series.m_shadow.m_bVisible)
                    {
                        // The current clip is saved here and restored once the shadow has been
                        // drawn.
                        RectangleRD rdclip = m_rd.currentClip();
                        m_rd.setClip(area);
                        RectangleRD[] shadowBarRects = new RectangleRD[count];

                        for (int i = 0; i < count; i++)
                        {
                            RectangleRD bar = segmentRC.BarRects[i];
                            // A bar is culled when the union of the bar and its offset shadow lies
                            // wholly outside the area. Example: Right = 40, offset X = 5, left
                            // edge 50; Max(45, 40) = 45 < 50, so it is culled.
                            if (Math.Max(bar.Right + series.m_shadow.m_offset.m_iX, bar.Right) < fRectLeftEdge ||
                                fRectRightEdge < Math.Min(bar.Left, bar.Left + series.m_shadow.m_offset.m_iX) ||
                                Math.Max(bar.Bottom, bar.Bottom + series.m_shadow.m_offset.m_iY) < fRectTopEdge ||
                                fRectBottomEdge < Math.Min(bar.Top, bar.Top + series.m_shadow.m_offset.m_iY))
                            {
                                // A culled entry keeps its slot with zero width, so the shadow
                                // array stays index-aligned with BarRects.
                                shadowBarRects[i].Width = 0;
                                continue;
                            }

                            // The shadow is the bar shifted by the shadow offset, with the same
                            // size.
                            shadowBarRects[i].X = bar.X + series.m_shadow.m_offset.m_iX;
                            shadowBarRects[i].Y = bar.Y + series.m_shadow.m_offset.m_iY;
                            shadowBarRects[i].Width = bar.Width;
                            shadowBarRects[i].Height = bar.Height;
                        }

                        // delete previous shadow bars
                        ElementGradientRD.release(series.m_shadowElement);

                        // create new shadow bars
                        series.m_shadowElement = m_rd.createRectangleElement(shadowBarRects, series.m_shadow.m_colorRD, series.m_shadow.m_colorRD, TextBlockFlags.NoBrush, 0, series.m_shadow.m_colorRD);

                        // Stack-limited series in Stacked or Segmented layouts clip to the Y axis
                        // segment cut down to the area. Every other case clips to the whole area.
                        if (series.m_bLimitYToStackSegment)
                        {

                            if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                            {
                                // Example: area (50, 20, 400, 300) with segment Y = 100 and height
                                // 80 gives defRect (50, 100, 400, 80), which the intersection
                                // leaves unchanged.
                                var defRect = new RectangleRD(area.Left, Y, area.Width, fHeight);
                                defRect.Intersect(area);

                                // for the border se the Y axis chart segment
                                m_rd.setClip(defRect);

                                if (bUseGradients)
                                {
                                    // The white rectangle serves only as a stencil mask for the
                                    // gradient. The stencil begun here stays active while the
                                    // shadow element is drawn, and ends after the shadow block.
                                    ElementGradientRD graDD = m_rd.createRectangleElement(new RectangleRD[] { defRect }, ColorRD.White, ColorRD.White, TextBlockFlags.NoBrush, 0, ColorRD.White);
                                    m_rd.beginStencil(graDD);
                                    m_rd.drawGradient(gredienRd);
                                    // The mask element can be released right after the gradient is
                                    // drawn, because the stencil remains open.
                                    ElementGradientRD.release(graDD);
                                }
                            }
                            else
                            {
                                m_rd.setClip(area);
                                if (bUseGradients)
                                {
                                    ElementGradientRD graDD = m_rd.createRectangleElement(new RectangleRD[] { area }, ColorRD.White, ColorRD.White, TextBlockFlags.NoBrush, 0, ColorRD.White);
                                    m_rd.beginStencil(graDD);
                                    m_rd.drawGradient(gredienRd);
                                    ElementGradientRD.release(graDD);
                                }
                            }
                        }
                        else
                        {
                            m_rd.setClip(area);
                            if (bUseGradients)
                            {
                                ElementGradientRD graDD = m_rd.createRectangleElement(new RectangleRD[] { area }, ColorRD.White, ColorRD.White, TextBlockFlags.NoBrush, 0, ColorRD.White);
                                m_rd.beginStencil(graDD);
                                m_rd.drawGradient(gredienRd);
                                ElementGradientRD.release(graDD);


                            }
                        }

                        // The shadow element is drawn under whichever clip the branches above set.
                        m_rd.drawElement(series.m_shadowElement);
                        // The clip saved before the shadow block comes back here.
                        m_rd.setClip(rdclip);
                    }
                    else
                        series.m_shadowElement = null;

                    // This pairs with beginStencil, which runs only when gradients are used and
                    // the shadow is visible.
                    if (bUseGradients && series.m_shadow.m_bVisible)
                        m_rd.endStencil();
                    // The gradient is released per series. The bar pass creates it again.
                    ElementGradientRD.release(gredienRd);
                }

                // containers for the labels that are drawn after all bars

                List<List<TextBlockObject>> containerList = new List<List<TextBlockObject>>();
                List<BarSeries> labelContainersList = new List<BarSeries>();
                List<RectangleRD> boundsContainersList = new List<RectangleRD>();
                List<RectangleRD> clipContainersList = new List<RectangleRD>();
                List<bool> limitStackContainers = new List<bool>();

                // draw bars and bar texts
                for (int barSeriesIndex = 0; barSeriesIndex < barSeriesCount; barSeriesIndex++)
                {
                    BarSeries series = aSeries[barSeriesIndex];
                    float segmentTop;
                    // segmentTop drives the gradient, and fHeight is refreshed to the same segment
                    // height.
                    series.m_assignedAxisY.GetGraphSegmentTopAndHeight(out segmentTop, out fHeight);

                    ElementGradientRD gredienRd = null;

                    bool bUseGradients = series.m_aValueColorRD != null;

                    if (bUseGradients)
                        gredienRd = createValueGradient(series, dMin, dMax, segmentTop, fHeight);
                    else
                        series.m_valueGradient = null;


                    // The clip saved here is restored after this series' bars and labels are done.
                    RectangleRD originalClip = m_rd.currentClip();

                    bool bSeriesHighlighted = series.IsHighlighted();

                    if (bSeriesHighlighted)
                        series.m_borderColorRD.mergePartGradients(ColorRD.Black, 50);

                    // This records whether the highlight was applied in this paint.
                    series.m_bHighlightDrawn = bSeriesHighlighted;

                    int count = series.m_barRenderData.BarRects.Count;

                    // draw the bars of the series
                    if (0 < count)
                    {

                        // White is the fallback tint. For bitmap fill styles the bitmap's own tint
                        // is used instead, and it is kept so it can be restored after
                        // highlighting.
                        ColorRD colorForImage = ColorRD.White;

                        if ((series.m_fill.m_enumStyle == RectFillStyle.Bitmap ||
                            series.m_fill.m_enumStyle == RectFillStyle.ColorOverBitmap) &&
                            series.m_fill.m_bitmapFill != null)
                        {
                            colorForImage = series.m_fill.m_bitmapFill.m_colorForImage;

                            // The sprite is created lazily: only when an image exists and the
                            // stored index is negative or the renderer reports it invalid. The new
                            // index is saved for later paints.
                            if (series.m_fill.m_bitmapFill.m_image != null && 
                                (series.m_fill.m_bitmapFill.m_imageGLSpriteIndex < 0 || m_rd.isSpriteInvalid(series.m_fill.m_bitmapFill.m_imageGLSpriteIndex)))
                            {
                                series.m_fill.m_bitmapFill.m_imageGLSpriteIndex = m_rd.createSprite(series.m_fill.m_bitmapFill.m_imageRD, series.m_fill.m_bitmapFill.m_iImageAlpha);
                            }
                        }

                        // BarFills is padded with copies of the series fill until there is one
                        // fill per bar. It is never trimmed here.
                        while (series.m_barRenderData.BarFills.Count < count)
                            series.m_barRenderData.BarFills.Add(Fill.getCopy(series.m_fill, true));

                        // When fills outnumber bars, populateHighlightContainers receives the bar
                        // count as its start and the surplus fill count as its length.
                        if (series.m_barRenderData.BarFills.Count > series.m_barRenderData.BarRects.Count)
                        {
                            for (int i = series.m_barRenderData.BarRects.Count; i < series.m_barRenderData.BarFills.Count; i++)
                                series.populateHighlightContainers(series.m_barRenderData.BarRects.Count, series.m_barRenderData.BarFills.Count - series.m_barRenderData.BarRects.Count);
                        }

                        int fillCount = series.m_barRenderData.BarFills.Count;
                        // The series colors and gradient type are saved here. The highlight
                        // overwrites the per-bar fills, and they are reset from these values after
                        // drawing.
                        ColorRD mergeColor = series.m_fill.m_colorRD;
                        ColorRD secondColor = series.m_fill.m_gradientColorRD;

                        GradientFill fillType = series.m_fill.m_enumGradientFillType;

                        if (bSeriesHighlighted)
                        {
                            // Blink increments oapcf on each highlighted paint and blends every
                            // fill 50 percent toward oapbn, including the bitmap tint for bitmap
                            // styles.
                            if (series.m_mouseHighlight == Highlight.Blink)
                            {
                                oapcf++;
                                for (int nFillNo = 0; nFillNo < fillCount; nFillNo++)
                                {
                                    series.m_barRenderData.BarFills[nFillNo].m_colorRD = mergeColor.mergePartGradients(oapbn, 50);
                                    series.m_barRenderData.BarFills[nFillNo].m_gradientColorRD = secondColor.mergePartGradients(oapbn, 50);
                                    if (series.m_fill.m_enumStyle == RectFillStyle.Bitmap ||
                                    series.m_fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
                                    {
                                        series.m_barRenderData.BarFills[nFillNo].m_bitmapFill.m_colorForImage =
                                            colorForImage.mergePartGradients(oapbn, 50);
                                    }
                                    series.m_barRenderData.BarFills[nFillNo].m_enumGradientFillType = fillType;
                                }
                            }
                            else if (series.m_mouseHighlight == Highlight.Simple)
                            {
                                // Simple blends every fill 50 percent toward the fixed
                                // simple-highlight color, the bitmap tint included.
                                for (int nFillNo = 0; nFillNo < fillCount; nFillNo++)
                                {
                                    series.m_barRenderData.BarFills[nFillNo].m_colorRD = mergeColor.mergePartGradients(ColorHelper.toColorRD(DefaultColors.SimpleHighlightGradient), 50);
                                    series.m_barRenderData.BarFills[nFillNo].m_gradientColorRD = secondColor.mergePartGradients(ColorHelper.toColorRD(DefaultColors.SimpleHighlightGradient), 50);
                                    if (series.m_fill.m_enumStyle == RectFillStyle.Bitmap ||
                                    series.m_fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
                                    {
                                        series.m_barRenderData.BarFills[nFillNo].m_bitmapFill.m_colorForImage =
                                            colorForImage.mergePartGradients(ColorHelper.toColorRD(DefaultColors.SimpleHighlightGradient), 50);
                                    }
                                    series.m_barRenderData.BarFills[nFillNo].m_enumGradientFillType = fillType;
                                }
                            }
                        }

                        // The bar clip follows the same choice as the shadow clip: the Y axis
                        // segment for stack-limited Stacked or Segmented series, otherwise the
                        // whole area.
                        m_rd.setClip(area);
                        if (series.m_bLimitYToStackSegment)
                        {

                            if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                            {
                                var defRect = new RectangleRD(area.Left, Y, area.Width, fHeight);
                                defRect.Intersect(area);

                                // for the border se the Y axis chart segment
                                m_rd.setClip(defRect);

                                if (bUseGradients)
                                {
                                    // The mask is built from the bar rectangles at the series
                                    // border width, so the gradient also covers the bar borders.
                                    m_rd.setLineStyle(oapeu, 0);
                                    ElementGradientRD graDD = m_rd.createRectangleElement(series.m_barRenderData.BarRects.ToArray(), ColorRD.White, ColorRD.White, TextBlockFlags.NoBrush, (float)series.m_dBorderWidth, ColorRD.White);
                                    m_rd.beginStencil(graDD);
                                    m_rd.drawGradient(gredienRd);
                                    ElementGradientRD.release(graDD);
                                }

                            }
                            else
                            {
                                m_rd.setClip(area);
                                if (bUseGradients)
                                {
                                    m_rd.setLineStyle(oapeu, 0);
                                    ElementGradientRD graDD = m_rd.createRectangleElement(series.m_barRenderData.BarRects.ToArray(), ColorRD.White, ColorRD.White, TextBlockFlags.NoBrush, (float)series.m_dBorderWidth, ColorRD.White);
                                    m_rd.beginStencil(graDD);
                                    m_rd.drawGradient(gredienRd);
                                    ElementGradientRD.release(graDD);
                                }
                            }
                        }
                        else
                        {
                            m_rd.setClip(area);
                            if (bUseGradients)
                            {
                                m_rd.setLineStyle(oapeu, 0);
                                ElementGradientRD graDD = m_rd.createRectangleElement(series.m_barRenderData.BarRects.ToArray(), ColorRD.White, ColorRD.White, TextBlockFlags.NoBrush, (float)series.m_dBorderWidth, ColorRD.White);
                                m_rd.beginStencil(graDD);
                                m_rd.drawGradient(gredienRd);
                                ElementGradientRD.release(graDD);
                            }
                        }

                        // All bars of the series are drawn in one call with their fills and
                        // border. bUseGradients is passed along so the fill drawing matches the
                        // open stencil.
                        drawRectsXY(series.m_barRenderData.BarRects, series.m_barRenderData.BarFills, 0, (float)series.m_dBorderWidth,
                            series.m_borderColorRD, bUseGradients);

                        // This closes the stencil, which was opened only when gradients are used
                        // and the series has bars.
                        if (bUseGradients)
                            m_rd.endStencil();

                        // The saved colors and tint are written back so highlight colors do not
                        // persist into the series fill or into the next paint.
                        if (bSeriesHighlighted)
                        {
                            series.m_fill.m_colorRD = mergeColor;
                            series.m_fill.m_gradientColorRD = secondColor;
                            for (int i = 0; i < fillCount; i++)
                            {
                                series.m_barRenderData.BarFills[i].m_colorRD = mergeColor;
                                series.m_barRenderData.BarFills[i].m_gradientColorRD = secondColor;
                                if (series.m_barRenderData.BarFills[i].m_bitmapFill != null)
                                    series.m_barRenderData.BarFills[i].m_bitmapFill.m_colorForImage = colorForImage;
                            }
                        }
                    }

                    // The gradient is released even when the series has no bars.
                    ElementGradientRD.release(gredienRd);

                    // bar texts
                    for (int nBarNum = 0; nBarNum < count; nBarNum++)
                    {
                        RectangleRD barRD = series.m_barRenderData.BarRects[nBarNum];
                        var pointValNo = series.m_barRenderData.ValueIndices[nBarNum];
                        if (pointValNo < 0)
                            pointValNo = nBarNum;

                        // A label needs a visible label style and non-empty text for that value.
                        if (series.m_labelStyle.m_bVisible &&
                            series.m_aValues[pointValNo].Text != null &&
                            series.m_aValues[pointValNo].Text.Length > 0)
                        {
                            // In Regular stacking the sign of this value helps choose the label
                            // side.
                            double firstbootv = series.m_aValues[pointValNo].Value;
                            Alignment horizAlign = Alignment.Center;
                            Alignment vertAlign = Alignment.Center;

                            int titleX = 0;
                            float titleY = 0;

                            bool limitYToStackSegment = false;

                            // BarTop anchors at the bar's top edge. Outside uses Near alignment
                            // and moves up by the distance plus any outer border width; inside
                            // moves down. Example: Y = 120, distance 4, border 2, outside gives
                            // 114.
                            if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop)
                            {
                                titleY = MathRoutines.RoundToInt(barRD.Y);

                                if (series.m_labelStyle.m_bOutside)
                                {
                                    vertAlign = Alignment.Near;

                                    titleY -= series.m_labelStyle.m_iDistance;

                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        titleY -= (float)series.m_labelStyle.m_border.m_dWidth;

                                }
                                else
                                {
                                    vertAlign = Alignment.Far;

                                    titleY += series.m_labelStyle.m_iDistance;

                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        titleY += (float)series.m_labelStyle.m_border.m_dWidth;
                                }
                            }
                            else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarCenter)
                            {
                                // BarCenter anchors at the vertical middle of the bar.
                                titleY = MathRoutines.RoundToInt(barRD.Y + barRD.Height / 2);
                                vertAlign = Alignment.Center;

                            }
                            else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom)
                            {
                                // BarBottom mirrors BarTop: outside moves down from the bottom
                                // edge, inside moves up.
                                titleY = MathRoutines.RoundToInt(barRD.Y + barRD.Height);
                                if (series.m_labelStyle.m_bOutside)
                                {
                                    vertAlign = Alignment.Far;

                                    titleY += series.m_labelStyle.m_iDistance;

                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        titleY += (float)series.m_labelStyle.m_border.m_dWidth;

                                }
                                else
                                {
                                    vertAlign = Alignment.Near;
                                    titleY -= series.m_labelStyle.m_iDistance;

                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        titleY -= (float)series.m_labelStyle.m_border.m_dWidth;

                                }
                            }
                            else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentTop)
                            {
                                // The stack-segment options anchor to the Y axis segment rather
                                // than to the bar, and they mark the label so the clip is changed
                                // before it is drawn.
                                limitYToStackSegment = true;

                                titleY = Y;

                                if (series.m_labelStyle.m_bOutside)
                                {
                                    vertAlign = Alignment.Near;

                                    titleY -= series.m_labelStyle.m_iDistance;

                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        titleY -= (float)series.m_labelStyle.m_border.m_dWidth;

                                }
                                else
                                {
                                    vertAlign = Alignment.Far;
                                    titleY += series.m_labelStyle.m_iDistance;

                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        titleY += (float)series.m_labelStyle.m_border.m_dWidth;

                                }

                            }
                            else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentBottom)
                            {
                                limitYToStackSegment = true;

                                // Example: Y = 100, fHeight = 80, distance 4, outside with no
                                // outer border gives titleY = 184.
                                titleY = Y + fHeight;
                                if (series.m_labelStyle.m_bOutside)
                                {
                                    vertAlign = Alignment.Far;
                                    titleY += series.m_labelStyle.m_iDistance;

                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        titleY += (float)series.m_labelStyle.m_border.m_dWidth;

                                }
                                else
                                {
                                    vertAlign = Alignment.Near;
                                    titleY -= series.m_labelStyle.m_iDistance;

                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        titleY -= (float)series.m_labelStyle.m_border.m_dWidth;
                                }
                            }

                            // This flag is set only in non-Regular stacking when the horizontal
                            // alignment is not BarCenter. Such labels are deferred to the final
                            // pass.
                            bool bIsLabelPerpendicularToBarOrientation = false;

                            if (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarCenter)
                            {
                                titleX = MathRoutines.RoundToInt(barRD.X + barRD.Width / 2);
                                horizAlign = Alignment.Center;

                            }
                            else
                            {
                                bool bAlignLabelLeft = false; // align right otherwise
                                // Axis reversal and a negative value each flip the requested side
                                // once, and together they cancel out. Example: BarRight, axis not
                                // reversed, value -3 gives a left label.
                                if (m_viewXY.m_barViewOptions.m_enumStacking == BarStacking.Regular)
                                    bAlignLabelLeft = ((series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && !series.m_assignedAxisX.m_bReversed && 0 <= firstbootv) ||
                                        (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && series.m_assignedAxisX.m_bReversed && firstbootv < 0) ||
                                        (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && series.m_assignedAxisX.m_bReversed && 0 <= firstbootv) ||
                                        (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && !series.m_assignedAxisX.m_bReversed && firstbootv < 0));

                                else
                                {
                                    // Outside Regular stacking the value's sign is ignored, and
                                    // only axis reversal flips the requested side.
                                    bAlignLabelLeft = (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && !series.m_assignedAxisX.m_bReversed) ||
                                        (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && series.m_assignedAxisX.m_bReversed);
                                    bIsLabelPerpendicularToBarOrientation = true;
                                }

                                if (bAlignLabelLeft)
                                {
                                    // titleX is an int, so the outer border width is truncated by
                                    // the cast in this branch.
                                    titleX = MathRoutines.RoundToInt(barRD.X);
                                    if (series.m_labelStyle.m_bOutside)
                                    {
                                        horizAlign = Alignment.Near;

                                        titleX -= series.m_labelStyle.m_iDistance;

                                        if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                            titleX -= (int)series.m_labelStyle.m_border.m_dWidth;

                                    }
                                    else
                                    {
                                        horizAlign = Alignment.Far;

                                        titleX += series.m_labelStyle.m_iDistance;

                                        if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                            titleX += (int)series.m_labelStyle.m_border.m_dWidth;

                                    }
                                }
                                else
                                {
                                    titleX = MathRoutines.RoundToInt(barRD.X + barRD.Width);

                                    if (series.m_labelStyle.m_bOutside)
                                    {
                                        horizAlign = Alignment.Far;
                                        titleX += series.m_labelStyle.m_iDistance;

                                        if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                            titleX += (int)series.m_labelStyle.m_border.m_dWidth;

                                    }
                                    else
                                    {
                                        horizAlign = Alignment.Near;

                                        titleX -= series.m_labelStyle.m_iDistance;

                                        if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                            titleX -= (int)series.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                            }
                            // The user offset is added after all alignment adjustments.
                            titleX += series.m_labelStyle.m_offset.m_iX;
                            titleY += series.m_labelStyle.m_offset.m_iY;

                            RectangleRD clipTextBlockRect = RectangleRD.Empty;

                            // Stack-segment-anchored labels save the current clip and set it to
                            // RectangleRD.Empty before drawing. The saved clip is restored once
                            // the label is done.
                            if (limitYToStackSegment)
                            {
                                clipTextBlockRect = m_rd.currentClip();
                                m_rd.setClip(RectangleRD.Empty);
                            }
                            else
                            {
                                m_rd.setClip(area);
                            }
                            var objects = new List<TextBlockObject>();

                            var titleFont = series.m_labelStyle.m_font;

                            // The label size is cached on the value and recomputed only when the
                            // cached rect is Empty or the font id has changed.
                            if (series.m_aValues[pointValNo].m_labelRect == RectangleRD.Empty || series.m_aValues[pointValNo].m_labelFontId != titleFont.FontId)
                            {
                                // calculate text size
                                series.m_aValues[pointValNo].m_labelRect = oapfv(series.m_aValues[pointValNo].Text, titleFont);
                                series.m_aValues[pointValNo].m_labelFontId = titleFont.FontId;
                            }

                            var barTextRect = series.m_aValues[pointValNo].m_labelRect;



                            // barTextRect is passed by ref, and its width and height are then used
                            // for culling and the background.
                            TextBlockObject barLabelElement = new TextBlockObject(series, null, series.m_aValues[pointValNo].Text,
                            new PointFloat(titleX, titleY), titleFont, series.m_labelStyle.m_colorRD, (TextAlignment)horizAlign,
                            (TextAlignment)vertAlign, series.m_labelStyle.m_dAngle,
                            ref barTextRect);


                            // transform max xy by the angle of rotation and determine if text will be cut out of the rect

                            PointFloat xyStartPoint = getRotatedTextCenter(barLabelElement, oapfv);

                            // The rectangle is centered on the rotated text center at the
                            // unrotated size. Example: center (200, 150) and size 40 x 12 give
                            // (180, 144, 40, 12).
                            RectangleRD rotatedRect = new RectangleRD(xyStartPoint.X - barTextRect.Width / 2, xyStartPoint.Y - barTextRect.Height / 2, barTextRect.Width, barTextRect.Height);


                            // The horizontal limits default to oapci and the left margin, and a
                            // supplied range replaces them with its separator bounds.
                            float chartMaxXCord = oapci;
                            float chartMinXCord = m_viewXY.m_iMarginLeft;

                            if (axisXYRange != null)
                            {
                                chartMinXCord = axisXYRange.BarSeparatorRects.Left;
                                chartMaxXCord = axisXYRange.BarSeparatorRects.Right;
                            }

                            // A non-reversed axis drops a label whose left edge crosses the
                            // minimum; a reversed axis tests the right edge instead. Vertical
                            // limits are the area's top and bottom.
                            bool pointInvalid = false;
                            // is the label outside the visible area
                            if (axisX.m_bReversed)
                            {
                                if (rotatedRect.Right < 0 || chartMaxXCord < rotatedRect.Left || rotatedRect.Right < chartMinXCord ||
                                    rotatedRect.Bottom < area.Top || area.Bottom < rotatedRect.Top)
                                    pointInvalid = true;
                            }
                            else
                            {
                                if (rotatedRect.Right < 0 || chartMaxXCord < rotatedRect.Left || rotatedRect.Left < chartMinXCord ||
                                    rotatedRect.Bottom < area.Top || area.Bottom < rotatedRect.Top)
                                    pointInvalid = true;
                            }

                            if (!pointInvalid)
                            {
                                // region is determined to be legal for bar label drawing
                                if (bIsLabelPerpendicularToBarOrientation)
                                {
                                    // Perpendicular labels are queued with their bounds, their
                                    // saved clip and their stack flag for the pass after all
                                    // series.
                                    labelContainersList.Add(series);
                                    boundsContainersList.Add(rotatedRect);
                                    clipContainersList.Add(clipTextBlockRect);
                                    limitStackContainers.Add(limitYToStackSegment);
                                }
                                else
                                {

                                    // The background clip is the segment cut down to the label
                                    // rectangle in Stacked or Segmented layouts, and the whole
                                    // area otherwise.
                                    if (series.m_bLimitYToStackSegment)
                                    {

                                        if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                                        {
                                            var defRect = new RectangleRD(area.Left, Y, area.Width, fHeight);
                                            defRect.Intersect(rotatedRect);

                                            m_rd.setClip(defRect);
                                        }
                                        else
                                            m_rd.setClip(area);
                                    }
                                    else
                                        m_rd.setClip(area);

                                    // The background is drawn around rotatedRect with a centered
                                    // pivot, and its inside flag is the inverse of m_bOutside.
                                    drawLabelBackground(rotatedRect, new PointFloat(.5f, .5f), series.m_labelStyle.m_fill,
                                        !series.m_labelStyle.m_bOutside, m_viewXY.m_labelRenderingOptions, series.m_labelStyle.m_dAngle,
                                        series.m_labelStyle.m_border.m_style,
                                        (float)series.m_labelStyle.m_border.m_dWidth,
                                        series.m_labelStyle.m_border.m_outerColorRD,
                                        series.m_labelStyle.m_border.m_innerColorRD, false);
                                }

                                // Shadow text blocks are added before the label itself, so they
                                // are drawn beneath it.
                                if (series.m_labelStyle.m_shadow != null)
                                    objects.AddRange(series.m_labelStyle.m_shadow.calculateShadowTextBlockPositiveCoordinatesOnly(barLabelElement));

                                objects.Add(barLabelElement);

                                if (bIsLabelPerpendicularToBarOrientation)
                                {
                                    containerList.Add(objects);
                                }
                                else
                                {
                                    if (series.m_bLimitYToStackSegment)
                                    {

                                        if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                                        {
                                            var defRect = new RectangleRD(area.Left, Y, area.Width, fHeight);
                                            defRect.Intersect(area);

                                            m_rd.setClip(defRect);
                                        }
                                        else
                                            m_rd.setClip(area);
                                    }
                                    else
                                        m_rd.setClip(area);

                                    // Labels that are not perpendicular are drawn right away, over
                                    // this series' bars but under the bars of later series.
                                    m_rd.drawTextBlocks(objects, false);
                                }
                            }

                            // The clip saved for stack-segment-anchored labels is restored here.
                            if (limitYToStackSegment)
                            {
                                m_rd.setClip(clipTextBlockRect);
                            }
                        }
                    }

                    // The clip that was active before this series comes back here.
                    m_rd.setClip(originalClip);
                }

                // The deferred labels are drawn after every series of this Y axis, so they sit
                // above all of its bars.
                if (0 < labelContainersList.Count)
                {
                    for (int i = 0, containerCount = labelContainersList.Count; i < containerCount; i++)
                    {
                        var paintedSeries = labelContainersList[i];
                        var paintedRect = boundsContainersList[i];
                        var paintTextObjects = containerList[i];
                        var paintClip = clipContainersList[i];
                        var limitYToStackSegment = limitStackContainers[i];

                        // The background clip is the segment cut down to the label bounds for
                        // Stacked or Segmented layouts, and otherwise the label bounds alone.
                        if (paintedSeries.m_bLimitYToStackSegment)
                        {

                            if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                            {
                                var defRect = new RectangleRD(area.Left, Y, area.Width, fHeight);
                                defRect.Intersect(paintedRect);

                                m_rd.setClip(defRect);
                            }
                            else
                                m_rd.setClip(paintedRect);
                        }
                        else
                            m_rd.setClip(paintedRect);

                        drawLabelBackground(paintedRect, new PointFloat(.5f, .5f), paintedSeries.m_labelStyle.m_fill,
                            !paintedSeries.m_labelStyle.m_bOutside, m_viewXY.m_labelRenderingOptions, paintedSeries.m_labelStyle.m_dAngle,
                            paintedSeries.m_labelStyle.m_border.m_style,
                            (float)paintedSeries.m_labelStyle.m_border.m_dWidth,
                            paintedSeries.m_labelStyle.m_border.m_outerColorRD,
                            paintedSeries.m_labelStyle.m_border.m_innerColorRD, false);


                        // The text clip widens back to the area, or to the segment cut down to the
                        // area, so the text is not confined to its background rectangle.
                        if (paintedSeries.m_bLimitYToStackSegment)
                        {

                            if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                            {
                                var defRect = new RectangleRD(area.Left, Y, area.Width, fHeight);
                                defRect.Intersect(area);

                                m_rd.setClip(defRect);

                            }
                            else
                                m_rd.setClip(area);
                        }
                        else
                            m_rd.setClip(area);

                        m_rd.drawTextBlocks(paintTextObjects, false);
                        // Only stack-segment-anchored labels restore the clip they saved when
                        // queued.
                        if (limitYToStackSegment)
                        {
                            m_rd.setClip(paintClip);
                        }
                    }
                }
            }
        }
    }
}
