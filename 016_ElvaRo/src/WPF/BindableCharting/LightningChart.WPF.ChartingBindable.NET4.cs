/*
 * Draws the vertical color-scale element of a legend box for a value-range palette: one filled
 * band per palette step stacked along the scale length, optional separator bands between steps,
 * value labels beside the scale and a border around it. DrawLegendBoxVerticalScale drives the
 * work. It takes the scale surface from GetLegendBoxSurface, paints each band through
 * DrawLegendBoxVerticalScaleFill and DrawRectFill, and queues labels into two caller-owned lists
 * instead of drawing text itself. Every clipped draw saves the clip rectangle of m_rd, narrows it
 * and restores it afterwards. m_viewXY.m_drawRoundGraphRectInside is overwritten before each band
 * is painted. DrawLegendBoxHorizontalScaleFill is the row-wise counterpart of the vertical fill
 * helper.
 */
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl
                                     , System.Windows.IWeakEventListener
                                     , IChartNode
                                     , IChartNodeInt
                                     , System.IDisposable
    {
        #region Vertical 3D scale drawing
        #region Scale

        /// <summary>
        /// Lays out and paints the scale for palette inside legendBox at offset (iX, iY). Each
        /// band's length is proportional to its step's share of the range from palette.m_dMinValue
        /// to the last step's maximum. Lengths are truncated to whole pixels and the fractions are
        /// carried forward, so the bands add up to the usable length. Without reversed the first
        /// step sits at the bottom and the scale grows upward; with reversed it starts at the top
        /// and grows downward. Labels go into listItemTexts, which the overlap tests read, and into
        /// listBatchTexts for later drawing.
        /// </summary>
        private void DrawLegendBoxVerticalScale(int iX, int iY, int ciSpace, object series, bool reversed,
            double contourLineWidth, ElvaRo.RenderingDefinitions.ColorRD colorTone,
            SurfaceFillStyle fillStyle, ElvaRo.WPF.BindableCharting.ValueRangePalette palette, 
            ElvaRo.WPF.BindableCharting.Views.LegendBoxBase legendBox, PointInt pointScaleBoxStartOffset, 
            System.Collections.Generic.List<TextWithDimensions> listItemTexts,
            System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> listBatchTexts)
        {
            ElvaRo.WPF.BindableCharting.Views.LegendBoxSurfaces scaleLegendBoxSurface =
                GetLegendBoxSurface(legendBox);

            ElvaRo.RenderingDefinitions.ColorRD colorAttachedSeriesValue = legendBox.m_colorSeriesValue;
            ElvaRo.RenderingDefinitions.SharedFont fontValueText =
                legendBox.m_fontValueText.ToRDSharedFont();

            ElvaRo.WPF.BindableCharting.Views.LegendBoxSurfaces legendBoxSurface = scaleLegendBoxSurface;
            SizeDoubleXY sizeGrid = legendBoxSurface.m_sizeGrid;

            // fY is the top of the scale area in legend-relative coordinates; iY is added wherever
            // drawing coordinates are needed, and the scale edges and end positions are all
            // measured from fY.
            float fY = pointScaleBoxStartOffset.Y + ciSpace;
            float fScaleElementSpace = 0;
            // Separator bands between steps are as thick as the contour lines, but only for series
            // types whose contour line setting is not None; polar point-line series and any other
            // series type get no separators.
            if (series is ElvaRo.WPF.BindableCharting.Series3D.WaterfallSeries3D)
            {
                fScaleElementSpace = (float)
                    (((series as ElvaRo.WPF.BindableCharting.Series3D.WaterfallSeries3D).m_contourLineStyle ==
                    ElvaRo.WPF.BindableCharting.WaterfallContourLineType.None) ? 0 : contourLineWidth);
            }
            else if (series is ElvaRo.WPF.BindableCharting.Series3D.SurfaceGridSeries3D)
            {
                fScaleElementSpace = (float)
                    (((series as ElvaRo.WPF.BindableCharting.Series3D.SurfaceGridSeries3D).m_contourLineType ==
                    ElvaRo.WPF.BindableCharting.ContourLineType3D.None) ? 0 : contourLineWidth);
            }
            else if (series is ElvaRo.WPF.BindableCharting.Series3D.SurfaceMeshSeries3D)
            {
                fScaleElementSpace = (float)
                    (((series as ElvaRo.WPF.BindableCharting.Series3D.SurfaceMeshSeries3D).m_contourLineType ==
                    ElvaRo.WPF.BindableCharting.ContourLineType3D.None) ? 0 : contourLineWidth);
            }
            else if (series is ElvaRo.WPF.BindableCharting.SeriesXY.IntensitySeriesBase)
            {
                fScaleElementSpace = (float)
                    (((series as ElvaRo.WPF.BindableCharting.SeriesXY.IntensitySeriesBase).m_contourLineType ==
                    ElvaRo.RenderingDefinitions.ContourLineTypeXY.None) ? 0 : contourLineWidth);
            }
            else if (series is ElvaRo.WPF.BindableCharting.SeriesPolar.PointLineSeriesPolar)
            {
                fScaleElementSpace = 0;
            }
            // Rounds the separator thickness to whole pixels, so a contour width of 1.6 gives 2
            // and 1.4 gives 1.
            fScaleElementSpace = (int)(fScaleElementSpace + 0.5f);

            // Bands start inside the border, so X and Y are moved by the border width; Dim1 is the
            // length along the scale and Dim2 the thickness across it.
            float fScaleBoxX = iX + pointScaleBoxStartOffset.X + legendBoxSurface.m_iScaleBorderWidth;
            float fScaleBoxY = fY + legendBoxSurface.m_iScaleBorderWidth;
            float fScaleSizeDim1 = legendBoxSurface.m_iScaleSizeDim1;
            float fScaleSizeDim2 = legendBoxSurface.m_iScaleSizeDim2;

            // In normal orientation drawing starts at the bottom of the scale, so the running Y is
            // moved to the far end and decreased before each band.
            if (reversed == false)
            {
                fScaleBoxY += fScaleSizeDim1;
            }

            float fScaleX = fScaleBoxX;
            int iScaleListCount = (palette.m_listSteps != null) ? palette.m_listSteps.Count : 0;
            // The sorted lists are rebuilt whenever either is missing or its count no longer
            // matches the palette's step list, so steps added or removed since the last draw are
            // picked up before they are indexed below.
            if (palette.m_listSortedScaledPaletteSteps == null ||
                palette.m_listSortedScaledPaletteSteps.Count != iScaleListCount ||
                palette.m_listSortedPaletteStepsForLegendBox == null ||
                palette.m_listSortedPaletteStepsForLegendBox.Count != iScaleListCount)
            {
                palette.UpdateSortedScaledPalette();
            }
            System.Collections.Generic.List<ElvaRo.WPF.BindableCharting.PaletteStep> listSortedPaletteSteps =
                palette.m_listSortedPaletteStepsForLegendBox;
            int iStepCount = listSortedPaletteSteps.Count;
            // An empty palette draws nothing, not even the border or labels.
            if (iStepCount < 1)
            {
                return;
            }
            // The length left for bands is the scale length minus one separator between each pair
            // of steps; e.g. length 200, 5 steps and separators of 2 leave 192. If separators use
            // up the whole length, nothing is drawn.
            double dTotalScaleSize = fScaleSizeDim1;
            if (0 < iStepCount)
            {
                dTotalScaleSize -= (iStepCount - 1) * fScaleElementSpace;
            }
            string sText = "";
            ElvaRo.RenderingDefinitions.RectangleRD rectItemText =
                ElvaRo.RenderingDefinitions.RectangleRD.Empty;
            // draw nothing if size is zero
            if (dTotalScaleSize <= 0)
            {
                return;
            }

            double dExtraDim1Size = 0.0d;

            // dStepRange is the full span from the palette minimum to the last step's maximum,
            // while the first band covers only from the minimum to the first step's maximum.
            double dStepRange = 1.0d;
            double dValueRange = 1.0d;
            if (0 < iStepCount)
            {
                dStepRange = listSortedPaletteSteps[iStepCount - 1].m_dMaxValue - palette.m_dMinValue;
                dValueRange = System.Math.Abs(listSortedPaletteSteps[0].m_dMaxValue - palette.m_dMinValue);
            }
            // dExtraDim1Size keeps the fraction lost when a band length is truncated. With a
            // usable length of 10, minimum 0 and step maxima 0.25, 0.75 and 1.0, the first band is
            // 2.5, drawn as 2, leaving 0.5 to carry.
            dExtraDim1Size = dTotalScaleSize * dValueRange / dStepRange;
            float fScaleSize = (int)(dTotalScaleSize * dValueRange / dStepRange);
            dExtraDim1Size -= fScaleSize;
            // In normal orientation this moves the running Y to the top of the first band; when
            // reversed it already is the top.
            if (reversed == false)
            {
                fScaleBoxY -= fScaleSize;
            }
            // fScaleY starts as the lower edge of the first band in drawing coordinates, which in
            // normal orientation is the bottom of the scale and the lower border edge; in reversed
            // mode it is replaced later by the lower edge of the last drawn rectangle.
            float fScaleY = iY + fScaleBoxY + fScaleSize;

            // fTickY is the upper border edge: the scale-area top for now, later replaced by the
            // last drawn rectangle's top in normal orientation, or moved inside by the border
            // width when reversed.
            float fTickY = iY + fY;
            ElvaRo.RenderingDefinitions.RectangleRD rectFirstScale =
                new ElvaRo.RenderingDefinitions.RectangleRD(
                    fScaleX, iY + fScaleBoxY, fScaleSizeDim2, fScaleSize);
            // The band rectangle, truncated to integers, is stored in the view's
            // m_drawRoundGraphRectInside before the band's fill is requested and drawn; each later
            // band overwrites it.
            m_viewXY.m_drawRoundGraphRectInside = new ElvaRo.RenderingDefinitions.RectangleRD
                ((float)(int)rectFirstScale.X, (float)(int)rectFirstScale.Y,
                    (float)(int)rectFirstScale.Width, (float)(int)rectFirstScale.Height);
            Fill fill = GetSeriesFillForLegendBoxItem(fillStyle, 
                palette, listSortedPaletteSteps, colorTone, 0, false, reversed);
            float fScaleBoxWidth = (float)sizeGrid.Width;
            float fScaleBoxHeight = (float)sizeGrid.Height;

            ElvaRo.RenderingDefinitions.RectangleRD rectFirstScaleClientArea = rectFirstScale;
            // The rectangle is passed by reference and the returned flag decides whether anything
            // is drawn. The possibly adjusted rectangle then serves as both the fill clip and the
            // renderer clip for the wireframe overlay.
            if (CheckRectangleAgainstLegendBoxClientArea(legendBox, ref rectFirstScaleClientArea, false))
            {
                DrawLegendBoxVerticalScaleFill(fillStyle, rectFirstScale, fill, rectFirstScaleClientArea);
            
                // The previous clip rectangle is saved and restored after the wireframe, so
                // drawing after this band is not limited to it.
                ElvaRo.RenderingDefinitions.RectangleRD rectScaleClipRect = m_rd.GetClipRect();
                m_rd.SetClipRect(rectFirstScaleClientArea);
                DrawWireframeLegendBoxVertical(series,
                    fScaleX, iY + fScaleBoxY + fScaleSize,
                    fScaleBoxWidth, fScaleBoxHeight,
                    fScaleSizeDim2, fScaleSize - 1, listSortedPaletteSteps, 0, reversed);
                m_rd.SetClipRect(rectScaleClipRect);
            }
            // After the first band the running Y steps onto the separator: upward past it in
            // normal orientation, or to the band's far end when reversed, where the separator then
            // starts.
            if (0 < fScaleElementSpace)
            {
                if (reversed == false)
                {
                    fScaleBoxY -= fScaleElementSpace;
                }
                else
                {
                    fScaleBoxY += fScaleSize;
                }
                rectFirstScale = new ElvaRo.RenderingDefinitions.RectangleRD(
                    ((int)fScaleX), ((int)(iY + fScaleBoxY)),
                    fScaleSizeDim2, fScaleElementSpace);
                // The separator reuses the band's Fill object, recolored with step 0's separator
                // color and switched to a plain solid fill; the next band gets a fresh Fill.
                fill.m_color = GetLegendBoxSurfaceSeparatorColor(series, listSortedPaletteSteps, 0);
                fill.m_enumGradientFillType = GradientFill.Solid;
                fill.m_enumStyle = RectFillStyle.ColorOnly;
                ElvaRo.RenderingDefinitions.RectangleRD rectClientArea = 
                    new ElvaRo.RenderingDefinitions.RectangleRD(rectFirstScale.X, rectFirstScale.Y,
                    rectFirstScale.Width, rectFirstScale.Height);
                if (CheckRectangleAgainstLegendBoxClientArea(legendBox, ref rectClientArea, false))
                {
                    DrawRectFill(rectFirstScale, fill, true, rectClientArea);
                }
                // Reversed mode moves past the separator only after drawing it, because the
                // separator rectangle starts at the band's end.
                if (reversed)
                {
                    fScaleBoxY += fScaleElementSpace;
                }
            }
            else
            {
                // With no separators, reversed mode still has to advance to the band's end before
                // the next band.
                if (reversed)
                {
                    fScaleBoxY += fScaleSize;
                }
            }
            // Index -1 gives the text for the label at the starting edge of the scale, which is
            // shown only when the palette's minimum-value label flag is set.
            sText = ElvaRo.WPF.BindableCharting.Views.LegendBoxLayoutCalculator.FormatLegendBoxScaleValue(
                series, palette, -1);
            // All labels share this X: the scale's right edge plus ciSpace and the border width.
            float fDim1TextEnd = fScaleBoxX + fScaleSizeDim2 + ciSpace + legendBoxSurface.m_iScaleBorderWidth;
            float fDim2TextPos = 0;
            if (sText != null && sText.Length > 0)
            {
                rectItemText = m_measureString(sText, fontValueText);
                // The starting-edge label sits at the bottom of the scale in normal orientation
                // and at its top when reversed.
                fDim2TextPos = iY + fY + fScaleSizeDim1 + legendBoxSurface.m_iScaleBorderWidth;
                if (reversed)
                {
                    fDim2TextPos = iY + fY + legendBoxSurface.m_iScaleBorderWidth;
                }
                rectItemText.Location = new ElvaRo.RenderingDefinitions.PointFloat(
                    (int)fDim1TextEnd, (int)fDim2TextPos);
                if (palette.m_bShowMinValueLegendLabel)
                {
                    // Each label is added to listItemTexts and listBatchTexts together. The batch
                    // item receives a reference to the measured-rectangle field of the entry just
                    // added, and the overlap tests below read listItemTexts.
                    listItemTexts.Add(new TextWithDimensions(sText, rectItemText, false));
                    listBatchTexts.Add(new ElvaRo.RenderingDefinitions.BatchTextDrawItem(
                        legendBoxSurface, null, sText,
                        new ElvaRo.RenderingDefinitions.PointFloat(fDim1TextEnd, fDim2TextPos),
                        fontValueText, colorAttachedSeriesValue,
                        ElvaRo.RenderingDefinitions.Alignment.Far,
                        ElvaRo.RenderingDefinitions.Alignment.Center, 0,
                        ref listItemTexts[listItemTexts.Count - 1].m_rectTextMeasured));
                }
            }

            // Each later step c gets a band whose length is its share of the range between step
            // c-1's maximum and its own.
            for (int c = 1; c < iStepCount; c++)
            {
                dValueRange = listSortedPaletteSteps[c].m_dMaxValue - listSortedPaletteSteps[c - 1].m_dMaxValue;

                double dStepSize = dValueRange * dTotalScaleSize / dStepRange;
                fScaleSize = (int)dStepSize;
                // The carried fraction adds one pixel whenever it reaches 1. Continuing the
                // example, step 1 is exactly 5 with 0.5 still carried; step 2 is 2.5, truncated to
                // 2, and the carry reaches 1.0. It is therefore drawn as 3, and the bands total 2
                // + 5 + 3 = 10.
                dExtraDim1Size += dStepSize - fScaleSize;
                if (1 <= dExtraDim1Size)
                {
                    fScaleSize++;
                    dExtraDim1Size--;
                }
                if (reversed == false)
                {
                    fScaleBoxY -= fScaleSize;
                }
                fDim2TextPos = iY + fScaleBoxY;
                rectFirstScale =
                    new ElvaRo.RenderingDefinitions.RectangleRD(fScaleX,
                        fDim2TextPos, fScaleSizeDim2, fScaleSize);
                // Each step gets its own Fill, and the previous one is disposed first, so only one
                // Fill is held at a time.
                if (fill != null)
                {
                    fill.Dispose();
                }
                fill = GetSeriesFillForLegendBoxItem(fillStyle, palette, listSortedPaletteSteps,
                    colorTone, c, false, reversed);

                // Same sequence as for the first band: store the rectangle, fill it, then draw the
                // wireframe with the renderer clip narrowed to the visible part.
                m_viewXY.m_drawRoundGraphRectInside = new ElvaRo.RenderingDefinitions.RectangleRD((float)(int)rectFirstScale.X, (float)(int)rectFirstScale.Y, (float)(int)rectFirstScale.Width, (float)(int)rectFirstScale.Height);
                ElvaRo.RenderingDefinitions.RectangleRD rectScaleClientArea = rectFirstScale;
                if (CheckRectangleAgainstLegendBoxClientArea(legendBox, ref rectScaleClientArea, false))
                {
                    DrawLegendBoxVerticalScaleFill(fillStyle, rectFirstScale, fill, rectScaleClientArea);
                
                    ElvaRo.RenderingDefinitions.RectangleRD rectScaleClipRect = m_rd.GetClipRect();
                    m_rd.SetClipRect(rectScaleClientArea);
                    DrawWireframeLegendBoxVertical(series,
                        fScaleX, iY + fScaleBoxY + fScaleSize,
                        fScaleBoxWidth, fScaleBoxHeight,
                        fScaleSizeDim2, fScaleSize,
                        listSortedPaletteSteps, c, reversed);
                    m_rd.SetClipRect(rectScaleClipRect);
                }
                // After the band, the running Y moves to where the following separator starts:
                // above the band in normal orientation, below it when reversed.
                if (reversed == false)
                {
                    fScaleBoxY -= fScaleElementSpace;
                }
                else
                {
                    fScaleBoxY += fScaleSize;
                }
                fDim2TextPos = iY + fScaleBoxY;
                // No separator is drawn after the last band here; the one at the far end of the
                // scale is drawn after the loop.
                if ((0 < fScaleElementSpace) && (c < (iStepCount - 1)))
                {
                    rectFirstScale = new ElvaRo.RenderingDefinitions.RectangleRD(
                        ((int)fScaleX),
                        ((int)fDim2TextPos),
                        fScaleSizeDim2,
                        fScaleElementSpace);
                    fill.m_color = GetLegendBoxSurfaceSeparatorColor(series, listSortedPaletteSteps, c);
                    fill.m_enumStyle = RectFillStyle.ColorOnly;
                    fill.m_enumGradientFillType = GradientFill.Solid;
                    ElvaRo.RenderingDefinitions.RectangleRD rectClientArea =
                    new ElvaRo.RenderingDefinitions.RectangleRD(rectFirstScale.X, rectFirstScale.Y,
                        rectFirstScale.Width, rectFirstScale.Height);
                    if (CheckRectangleAgainstLegendBoxClientArea(legendBox, ref rectClientArea, false))
                    {
                        DrawRectFill(rectFirstScale, fill, true, rectClientArea);
                    }
                }
                fDim2TextPos = iY + fScaleBoxY;
                // The label placed at step c marks the boundary between steps c-1 and c, so it
                // uses index c-1 and step c-1's label flag.
                sText = ElvaRo.WPF.BindableCharting.Views.LegendBoxLayoutCalculator.FormatLegendBoxScaleValue(
                    series, palette, c - 1);
                rectItemText = m_measureString(sText, fontValueText);
                // In normal orientation this centers the label on the separator below band c,
                // between bands c-1 and c; in reversed mode it lands half a separator thickness
                // past the start of band c.
                if (reversed == false)
                {
                    fDim2TextPos += fScaleElementSpace + fScaleSize + fScaleElementSpace / 2;
                }
                else
                {
                    fDim2TextPos += -fScaleSize + fScaleElementSpace / 2;
                }
                rectItemText.Location = new ElvaRo.RenderingDefinitions.PointFloat(
                    (int)fDim1TextEnd, (int)fDim2TextPos);

                // Boundary labels before the last step are added only if they overlap no label
                // already listed, which thins out crowded labels from the start of the scale
                // onward.
                if (c < (iStepCount - 1) &&
                    !Intersect(listItemTexts, rectItemText))
                {
                    if (listSortedPaletteSteps[c - 1].m_bShowLegendLabel)
                    {
                        listItemTexts.Add(new TextWithDimensions(sText, rectItemText, false));
                        listBatchTexts.Add(new ElvaRo.RenderingDefinitions.BatchTextDrawItem(
                           legendBoxSurface, null, sText,
                           new ElvaRo.RenderingDefinitions.PointFloat(fDim1TextEnd, fDim2TextPos),
                           fontValueText, colorAttachedSeriesValue, ElvaRo.RenderingDefinitions.Alignment.Far,
                           ElvaRo.RenderingDefinitions.Alignment.Center, 0, ref listItemTexts[listItemTexts.Count - 1].m_rectTextMeasured));
                    }
                }
                else if (c == (iStepCount - 1))
                {
                    // At the last step, the final boundary label must also stay clear of the end
                    // label, so an estimate of the end label's rectangle is measured here.
                    string sLastStepLabel = ElvaRo.WPF.BindableCharting.Views.LegendBoxLayoutCalculator.FormatLegendBoxScaleValue(
                        series, palette, iStepCount - 1);
                    ElvaRo.RenderingDefinitions.RectangleRD rectLastText =
                        m_measureString(sLastStepLabel, fontValueText);
                    // The estimate is placed half its height from iY + fY + ciSpace: above that
                    // point in normal orientation, below it when reversed.
                    float fLabelY = iY + fY + ciSpace;
                    if (reversed)
                    {
                        fLabelY += (rectLastText.Height) / 2;
                    }
                    else
                    {
                        fLabelY -= (rectLastText.Height) / 2;
                    }
                    rectLastText.Location = new ElvaRo.RenderingDefinitions.PointFloat(
                        (int)fDim1TextEnd, (int)fLabelY);

                    // The boundary label is kept only when its flag is set, it overlaps no listed
                    // label and it misses the estimated end-label rectangle; the end label itself
                    // is added after the loop without any overlap test.
                    if (listSortedPaletteSteps[c - 1].m_bShowLegendLabel
                        && !Intersect(listItemTexts, rectItemText)
                        && !Intersect(new System.Collections.Generic.List<TextWithDimensions>
                        { new TextWithDimensions(sText, rectItemText, false) }, rectLastText))
                    {
                        listItemTexts.Add(new TextWithDimensions(sText, rectItemText, false));
                        listBatchTexts.Add(new ElvaRo.RenderingDefinitions.BatchTextDrawItem(
                            legendBoxSurface, null, sText,
                            new ElvaRo.RenderingDefinitions.PointFloat(fDim1TextEnd, fDim2TextPos),
                            fontValueText, colorAttachedSeriesValue, ElvaRo.RenderingDefinitions.Alignment.Far,
                            ElvaRo.RenderingDefinitions.Alignment.Center, 0, ref listItemTexts[listItemTexts.Count - 1].m_rectTextMeasured));
                    }
                }
                // Reversed mode steps over the separator space after every band, including the
                // last one.
                if (reversed)
                {
                    fScaleBoxY += fScaleElementSpace;
                }
            }
           
            // Draws the separator at the far end of the scale (top in normal orientation, bottom
            // when reversed) in the last step's separator color.
            if ((0 < fScaleElementSpace) && (0 < iStepCount))
            {
                if (reversed == false)
                {
                    rectFirstScale = new ElvaRo.RenderingDefinitions.RectangleRD(((int)fScaleX),
                        iY + fY, fScaleSizeDim2,
                        fScaleElementSpace);
                }
                else
                {
                    rectFirstScale = new ElvaRo.RenderingDefinitions.RectangleRD(((int)fScaleX),
                        iY + fY + fScaleSizeDim1,
                        fScaleSizeDim2,
                        fScaleElementSpace);
                }
                fill.m_color =
                    GetLegendBoxSurfaceSeparatorColor(series, listSortedPaletteSteps, iStepCount - 1);
                fill.m_enumStyle = RectFillStyle.ColorOnly;
                fill.m_enumGradientFillType = GradientFill.Solid;
                ElvaRo.RenderingDefinitions.RectangleRD rectClientArea =
                new ElvaRo.RenderingDefinitions.RectangleRD(rectFirstScale.X, rectFirstScale.Y,
                    rectFirstScale.Width, rectFirstScale.Height);
                if (CheckRectangleAgainstLegendBoxClientArea(legendBox, ref rectClientArea, false))
                {
                    DrawRectFill(rectFirstScale, fill, true, rectClientArea);
                }
            }

            // The last Fill is disposed once every band and separator has been drawn.
            if (fill != null)
            {
                fill.Dispose();
                fill = null;
            }
            // In normal orientation, the border top and the end label follow the top of the last
            // drawn rectangle. When reversed, the border starts one border width inside the
            // scale-area top, and its bottom and the end label follow the lower edge of the last
            // drawn rectangle.
            if (reversed == false)
            {
                fTickY = rectFirstScale.Y;
                fDim2TextPos = fTickY;
            }
            else
            {
                fTickY += legendBoxSurface.m_iScaleBorderWidth;
                fScaleY = rectFirstScale.Y + rectFirstScale.Height;
                fDim2TextPos = fScaleY;
            }
            // The end label marks the last step's value at the far end. It is queued without
            // overlap checks, and its list entry starts with an empty rectangle instead of the
            // measured one.
            if (listSortedPaletteSteps[iStepCount - 1].m_bShowLegendLabel)
            {
                sText = ElvaRo.WPF.BindableCharting.Views.LegendBoxLayoutCalculator.FormatLegendBoxScaleValue(
                    series, palette, (int)(iStepCount - 1));

                rectItemText = m_measureString(sText, fontValueText);
                listItemTexts.Add(new TextWithDimensions(sText, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                listBatchTexts.Add(new ElvaRo.RenderingDefinitions.BatchTextDrawItem(
                    legendBoxSurface, null, sText,
                    new ElvaRo.RenderingDefinitions.PointFloat(fDim1TextEnd, fDim2TextPos),
                    fontValueText, colorAttachedSeriesValue, ElvaRo.RenderingDefinitions.Alignment.Far,
                    ElvaRo.RenderingDefinitions.Alignment.Center, 0, ref listItemTexts[listItemTexts.Count - 1].m_rectTextMeasured));
            }

            // Each border coordinate sits half a border width outside the band area, so a line of
            // that width centered on it covers, for example, the strip from fScaleX minus the
            // border width up to fScaleX: exactly the border space left of the bands.
            float fTickLeft = fScaleX - legendBoxSurface.m_iScaleBorderWidth / 2f;
            float fTickTop = fTickY - legendBoxSurface.m_iScaleBorderWidth / 2f;
            float fTickRight = fScaleX + fScaleSizeDim2 + legendBoxSurface.m_iScaleBorderWidth / 2f;
            float fTickBottom = fScaleY + legendBoxSurface.m_iScaleBorderWidth / 2f;

            // The clip rectangle spans the four border lines plus one pixel in each dimension.
            ElvaRo.RenderingDefinitions.RectangleRD rectClipArea = new ElvaRo.RenderingDefinitions.RectangleRD(
                fTickLeft,
                fTickTop,
                fTickRight - fTickLeft + 1,
                fTickBottom - fTickTop + 1);

            if (CheckRectangleAgainstLegendBoxClientArea(legendBox, ref rectClipArea, false))
            {
                ElvaRo.RenderingDefinitions.RectangleRD rectScaleClipRect = m_rd.GetClipRect();
                m_rd.SetClipRect(rectClipArea);

                // The eight points form four pairs, one per side in the order top, right, bottom,
                // left. The top and bottom pairs reach half a border width beyond the corners so
                // the corners are covered.
                ElvaRo.RenderingEngine.DrawData drawData = m_rd.MakeLineDrawData(
                    new ElvaRo.RenderingDefinitions.PointFloat[]{
                        new ElvaRo.RenderingDefinitions.PointFloat(fTickLeft - legendBoxSurface.m_iScaleBorderWidth / 2f, fTickTop),
                        new ElvaRo.RenderingDefinitions.PointFloat(fTickRight + legendBoxSurface.m_iScaleBorderWidth / 2f, fTickTop),
                        new ElvaRo.RenderingDefinitions.PointFloat(fTickRight, fTickTop),
                        new ElvaRo.RenderingDefinitions.PointFloat(fTickRight, fTickBottom),
                        new ElvaRo.RenderingDefinitions.PointFloat(fTickLeft - legendBoxSurface.m_iScaleBorderWidth / 2f, fTickBottom),
                        new ElvaRo.RenderingDefinitions.PointFloat(fTickRight + legendBoxSurface.m_iScaleBorderWidth / 2f, fTickBottom),
                        new ElvaRo.RenderingDefinitions.PointFloat(fTickLeft, fTickBottom),
                        new ElvaRo.RenderingDefinitions.PointFloat(fTickLeft, fTickTop) },
                    true, legendBoxSurface.m_iScaleBorderWidth, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1,
                    ElvaRo.RenderingDefinitions.LineAntialias.None, legendBoxSurface.m_scaleBorderColor.ToArgb(),
                    ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, true, false);
                m_rd.DrawWithDrawData(drawData);
                // The draw data is released right after drawing, and the saved clip rectangle is
                // restored.
                ElvaRo.RenderingEngine.DrawData.Dispose(drawData);
                m_rd.SetClipRect(rectScaleClipRect);
            }
        }

        /// <summary>
        /// Picks the legend box's scale surface by its concrete type: the 3D legend's surface
        /// scale, the XY legend's intensity scale or the polar legend's scale. Any other type
        /// yields null, and the vertical scale drawing reads fields from the result directly, so
        /// its callers must pass one of these three.
        /// </summary>
        private ElvaRo.WPF.BindableCharting.Views.LegendBoxSurfaces GetLegendBoxSurface(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase legendBox)
        {
            ElvaRo.WPF.BindableCharting.Views.LegendBoxSurfaces scaleLegendBoxSurface = null;
            if (legendBox is ElvaRo.WPF.BindableCharting.Views.View3D.LegendBox3D)
            {
                scaleLegendBoxSurface = 
                    (legendBox as ElvaRo.WPF.BindableCharting.Views.View3D.LegendBox3D).m_legendBoxSurfaceScale;
            }
            else if (legendBox is ElvaRo.WPF.BindableCharting.Views.ViewXY.LegendBoxXY)
            {
                scaleLegendBoxSurface =
                    (legendBox as ElvaRo.WPF.BindableCharting.Views.ViewXY.LegendBoxXY).m_legendBoxIntensityScale;
            }
            else if (legendBox is ElvaRo.WPF.BindableCharting.Views.ViewPolar.LegendBoxPolar)
            {
                scaleLegendBoxSurface = 
                    (legendBox as ElvaRo.WPF.BindableCharting.Views.ViewPolar.LegendBoxPolar).m_scale;
            }

            return scaleLegendBoxSurface;
        }

        /// <summary>
        /// Paints one scale band with the given fill unless the style is FromSurfacePoints.
        /// </summary>
        private void DrawLegendBoxVerticalScaleFill(SurfaceFillStyle fillStyle,
             ElvaRo.RenderingDefinitions.RectangleRD rect, Fill fill, 
             ElvaRo.RenderingDefinitions.RectangleRD clipRect)
        {
            if (fillStyle == SurfaceFillStyle.FromSurfacePoints)
            {
                // The band is cut across its width into ColorSpectrumArray.Length - 1 equal
                // columns, each a gradient from one spectrum color to the next; e.g. five colors
                // and width 20 give four 5-pixel columns. This path overwrites fill.m_color and
                // fill.m_colorGradient, so the caller's Fill keeps the last column's colors.
                float createRectWidth = rect.Width / (ColorSpectrumArray.Length - 1);
                float fCurrentRectX = rect.X;
                for (int i = 0; i < ColorSpectrumArray.Length - 1; i++)
                {
                    ElvaRo.RenderingDefinitions.RectangleRD rectCreateRect = new ElvaRo.RenderingDefinitions.RectangleRD(fCurrentRectX,
                        rect.Y, createRectWidth, rect.Height);
                    fill.m_color = ColorSpectrumArray[i];
                    fill.m_colorGradient = ColorSpectrumArray[i + 1];
                    DrawRectFill(rectCreateRect, fill, true, clipRect);
                    fCurrentRectX += createRectWidth;
                }
            }
            else
            {
                DrawRectFill(rect, fill, true, clipRect);
            }
        }

        /// <summary>
        /// Row-wise counterpart of DrawLegendBoxVerticalScaleFill: with FromSurfacePoints, the
        /// band's height is cut into ColorSpectrumArray.Length - 1 equal rows stacked from rect.Y
        /// downward.
        /// </summary>
        private void DrawLegendBoxHorizontalScaleFill(SurfaceFillStyle fillStyle,
             ElvaRo.RenderingDefinitions.RectangleRD rect, Fill fill, 
             ElvaRo.RenderingDefinitions.RectangleRD clipRect)
        {
            if (fillStyle == SurfaceFillStyle.FromSurfacePoints)
            {
                float createRectWidth = rect.Height / (ColorSpectrumArray.Length - 1);
                float fCurrentRectY = rect.Y;
                for (int i = 0; i < ColorSpectrumArray.Length - 1; i++)
                {
                    ElvaRo.RenderingDefinitions.RectangleRD rectCreateRect = new ElvaRo.RenderingDefinitions.RectangleRD(rect.X,
                         fCurrentRectY, rect.Width, createRectWidth);

                    // Each row's colors run from spectrum entry i + 1 to entry i, the reverse of
                    // the vertical helper's order; as there, the caller's Fill is left holding the
                    // last row's colors.
                    fill.m_color = ColorSpectrumArray[i + 1];
                    fill.m_colorGradient = ColorSpectrumArray[i];
                    DrawRectFill(rectCreateRect, fill, true, clipRect);
                    fCurrentRectY += createRectWidth;
                }
            }
            else
            {
                DrawRectFill(rect, fill, true, clipRect);
            }
        }

        #endregion Scale
        #endregion

    }
}
