/*
 * Draws the horizontal colour scale of a surface-series legend box with GDI: a bar split into one
 * segment per palette step, optional contour separators between segments, value labels under the
 * step edges, and a border. The first method brings the palette's sorted steps up to date and sets
 * the separator width from the series' contour type. It then either passes the whole bar to the
 * gradient method (intensity series paletted by Y with a gradient palette) or fills each step on
 * its own. Both methods append labels to the caller's listItemTexts, which the overlap tests read,
 * and to listBatchTexts, which is filled here but not drawn. Separators are queued in lists and
 * drawn after the fills, and each clipped drawing saves and restores the previous clip rect.
 */
using LineType = ElvaRo.WPF.BindableCharting.WaterfallContourLineType; // the waterfall series' contour type (m_contourLineStyle)
using SurfaceContourLineType = ElvaRo.WPF.BindableCharting.ContourLineType3D; // the surface series' contour type (None = no lines)
namespace ElvaRo.WPF.BindableCharting
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using ElvaRo.Common.InternalExtensions;
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.RenderingEngines.Gdi;
    using ElvaRo.WPF.BindableCharting.SeriesXY;
    using ElvaRo.WPF.BindableCharting.Views;
    using ElvaRo.WPF.BindableCharting.Series3D;

    using DD = ElvaRo.RenderingEngines.Gdi.DrawDataGdi;

    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Draws the scale for one series at legend position (iX, iY) shifted by
        /// pointScaleBoxStartOffset. Bar width and height come from m_iScaleSizeDim1 and
        /// m_iScaleSizeDim2 of the legend box surface settings. listItemTexts may already hold
        /// earlier texts, and new labels are tested against them. Nothing is drawn when the palette
        /// has no steps or the bar width is not positive.
        /// </summary>
        private void DrawLegendBoxHorizontalScaleGDI(int iX, int iY, int ciSpace, object series, double contourLineWidth,
                                                    ColorRD colorTone, SurfaceFillStyle fillStyle, string strLabelFormat, ValueRangePalette palette,
                                                    LegendBoxBase legendBox, PointInt pointScaleBoxStartOffset, List<TextWithDimensions> listItemTexts,
                                                    List<BatchTextDrawItem> listBatchTexts)
        {
            LegendBoxSurfaces bs = GetLegendBoxSurface(legendBox);

            // contourLw starts at the given width; the series checks below can change it, and the
            // separator rectangles take their width from it.
            float contourLw = (float)(contourLineWidth);
            float scaleBorderWidth = bs.m_iScaleBorderWidth;
            float scaleDim1 = bs.m_iScaleSizeDim1;
            float scaleDim2 = bs.m_iScaleSizeDim2;

            // fLeft is the running x offset from iX to the next step's left edge and grows as
            // steps are laid out, while fBoxX stays at the bar's left edge.
            float fLeft = pointScaleBoxStartOffset.X;
            float fTop = pointScaleBoxStartOffset.Y;

            ColorRD colorPaletteText = legendBox.m_colorSeriesValue;

            SharedFont fontPaletteSteps = legendBox.m_fontValueText;

            SizeDoubleXY sizeGrid = bs.m_sizeGrid;

            float fBoxX = iX + fLeft;
            float fBoxY = iY + fTop;

            // A series whose contour type is None gets a zero separator width, which turns off
            // every separator rectangle below; any other object type keeps contourLineWidth.
            if (series is WaterfallSeries3D)
            {
                contourLw = (float)(((WaterfallSeries3D)series).m_contourLineStyle == LineType.None ? 0.0 : contourLineWidth);
            }
            else if (series is SurfaceGridSeries3D)
            {
                contourLw = (float)(((SurfaceGridSeries3D)series).m_contourLineType == SurfaceContourLineType.None ? 0.0 : contourLineWidth);
            }
            else if (series is SurfaceMeshSeries3D)
            {
                contourLw = (float)(((SurfaceMeshSeries3D)series).m_contourLineType == SurfaceContourLineType.None ? 0.0 : contourLineWidth);
            }
            else if (series is IntensitySeriesBase)
            {
                contourLw = (float)(((IntensitySeriesBase)series).m_contourLineType == ElvaRo.RenderingDefinitions.ContourLineTypeXY.None ? 0.0 : contourLineWidth);
            }

            // The sorted steps are rebuilt when their count no longer matches the step list; a
            // null step list counts as zero steps.
            if (palette.m_listSortedScaledPaletteSteps.Count != (palette.m_listSteps != null ? palette.m_listSteps.Count : 0))
                palette.UpdateSortedScaledPalette();

            // The widths below treat consecutive m_dMaxValue entries of this list as step
            // boundaries, with palette.m_dMinValue as the left end of the first step.
            List<PaletteStep> listPalettes = palette.m_listSortedPaletteStepsForLegendBox;

            int cPalettes = listPalettes.Count;
            if (cPalettes < 1)
            {
                return;
            }

            double rDegreesStep;
            // rDegreesStep is the whole value span from the minimum to the last step's maximum;
            // each step's width is its share of this span times the bar width.
            rDegreesStep = (listPalettes[cPalettes - 1].m_dMaxValue - palette.m_dMinValue);

            // Holds the full bar width that is shared out among the steps.
            double rPaletteStepW = scaleDim1;
            string labelText = "";

            RectangleRD rectF = RectangleRD.Empty;
            if (rPaletteStepW <= 0)
            {
                return;
            }

            // Separator rectangles and their fills are collected here and drawn after all steps,
            // so they lie over the step fills.
            List<RectangleRD> listContourRect = new List<RectangleRD>(5);
            List<Fill> listContourFill = new List<Fill>(5);

            int cContourRect = 0;

            // variables for line segment length summation.
            double rDegrees = Math.Abs(listPalettes[0].m_dMaxValue - palette.m_dMinValue);
            // Widths are truncated to whole pixels and the dropped fractions pile up in
            // rSumArcLength; once that reaches 1, the current step gets one extra pixel. With a
            // 10-pixel bar, minimum 0 and maxima 1, 2, 3, 4, each exact width is 2.5 and the steps
            // come out 2, 3, 2, 3, which add up to 10.
            double rSumArcLength = rPaletteStepW * rDegrees / rDegreesStep;
            float rStepWidth = (int)rSumArcLength;
            rSumArcLength -= rStepWidth;


            // draw rectangles
            //------------------------------------------------
            RectangleRD rect1 = new RectangleRD(fBoxX, fBoxY, rStepWidth, scaleDim2);
            // ls1 is created here and reused for the scale border at the end; the gradient branch
            // replaces it with a fresh style of its own.
            LineStyle ls1 = new LineStyle(null);
            Fill f1 = null;
            float graphWidth = (float)sizeGrid.Width;
            float graphHeight = (float)sizeGrid.Height;

            // Only an intensity series paletted by Y with a gradient palette takes this branch:
            // the whole bar gets one gradient fill and the method returns afterwards, skipping the
            // per-step fills below.
            if ((series is IntensitySeriesBase) && (fillStyle == SurfaceFillStyle.PalettedByY) &&
                (((IntensitySeriesBase)series).m_palette.m_type == PaletteType.Gradient))
            {
                RectangleRD bar = new RectangleRD(fBoxX, fBoxY, scaleDim1, scaleDim2);
                RectangleRD r = bar;
                // r may be adjusted through ref; when the check returns false, nothing in this
                // branch is drawn, not even the border.
                if (CheckRectangleAgainstLegendBoxClientArea(legendBox, ref r, true))
                {
                    //backup current clip rect
                    RectangleRD rectClipBackup = m_rdGDI.GetClipRect();
                    //set the clip rect so that we dont paint over anything else but the intended paletted box area
                    m_rdGDI.SetClipRect(r);

                    // Fills the bar, adds the labels, and queues separators into listContourRect
                    // and listContourFill, which are drawn below once the wireframe is done.
                    DrawLegendBoxHorizontalScaleFillGDIPaletted(
                        iX, iY,
                        ciSpace,

                        series,

                        legendBox,

                        contourLineWidth,

                        strLabelFormat,

                        bar,

                        palette,
                        listPalettes,

                        pointScaleBoxStartOffset,
                        listItemTexts, listBatchTexts, listContourRect, listContourFill);

                    // A wireframe intensity series gets one wireframe call spanning the whole bar;
                    // otherwise the wireframe is drawn step by step with widths that use the same
                    // pixel carry as above.
                    if (((IntensitySeriesBase)series).m_wireframeType == SurfaceWireframeType.Wireframe)
                    {
                        DrawWireframeLegendBoxHorizontalGDI(series,
                            fBoxX, fBoxY,
                            graphWidth, graphHeight,
                            scaleDim1, scaleDim2,
                            listPalettes,
                            0);
                    }
                    else
                    {
                        for (int idx = 0; idx < cPalettes; idx++)
                        {
                            if (idx == 0)
                            {
                                // The first step runs from the palette minimum to its own maximum.
                                rDegrees = listPalettes[idx].m_dMaxValue - palette.m_dMinValue;
                            }
                            else
                            {
                                rDegrees = listPalettes[idx].m_dMaxValue - listPalettes[idx - 1].m_dMaxValue;
                            }

                            // Same truncate-and-carry rule as before the branch, continuing from
                            // the fraction left by the first step's estimate.
                            double dArch = rDegrees * rPaletteStepW / rDegreesStep;
                            rStepWidth = (int)dArch;
                            dArch -= rStepWidth;
                            rSumArcLength += dArch;
                            if (1 <= rSumArcLength)
                            {
                                rStepWidth++;
                                rSumArcLength--;
                            }

                            // The last step is limited so it does not go past the bar's right edge.
                            if ((idx == (cPalettes - 1)) && (bar.Right < (iX + fLeft + rStepWidth)))
                            {
                                // The clamped width is bar.Right minus the step's left edge, so
                                // the last step ends exactly at the bar's right side.
                                rStepWidth = (bar.Right - (iX + fLeft));
                            }

                            // Zero or negative widths are skipped; the clamp can produce them when
                            // earlier steps have already reached the right edge.
                            if (0 < rStepWidth)
                            {
                                DrawWireframeLegendBoxHorizontalGDI(series,
                                    iX + fLeft, iY + fTop,
                                    graphWidth, graphHeight,
                                    rStepWidth, scaleDim2,
                                    listPalettes,
                                    idx);
                            }

                            // In this branch the position also advances by the separator width,
                            // whereas the per-step path below lays separators over the ends of the
                            // steps.
                            fLeft += rStepWidth + contourLw;
                        }
                    }

                    // The queued separators are drawn while the clip still limits drawing to the
                    // bar.
                    cContourRect = listContourRect.Count;
                    for (int idx = 0; idx < cContourRect; idx++)
                    {
                        DrawRectFillGDI(listContourRect[idx], listContourFill[idx], false);
                    }
                    // Restores the clip saved before the gradient fill.
                    m_rdGDI.SetClipRect(rectClipBackup);

                    if (ls1 != null)
                    {
                        ls1.Dispose();
                    }

                    // The border is drawn as a solid, non-antialiased, mitered line with the scale
                    // border width and colour from the surface settings.
                    ls1 = new LineStyle(null);
                    ls1.m_color = bs.m_scaleBorderColor;
                    ls1.m_dWidth = scaleBorderWidth;
                    ls1.m_enumPattern = LinePattern.Solid;
                    ls1.m_enumAntiAliasing = LineAntialias.None;
                    ls1.m_enumJointMitering = LineJointMitering.Mitered;
                    // The clip runs from half a border width outside the bar's left and top edges
                    // to half a border width plus one pixel past its right and bottom edges. With
                    // border width 2 and a bar from x=10 to x=110, it starts at x=9 and is 103
                    // wide.
                    RectangleRD scaleBorderClipRect = new RectangleRD((bar.Left - scaleBorderWidth / 2.0f), (bar.Top - scaleBorderWidth / 2.0f),
                                                (bar.Right + scaleBorderWidth / 2.0f) - (bar.Left - scaleBorderWidth / 2.0f) + 1,
                                                (bar.Bottom + scaleBorderWidth / 2.0f) - (bar.Top - scaleBorderWidth / 2.0f) + 1);
                    if (CheckRectangleAgainstLegendBoxClientArea(legendBox, ref scaleBorderClipRect, true))
                    {
                        rectClipBackup = m_rdGDI.GetClipRect();
                        m_rdGDI.SetClipRect(scaleBorderClipRect);
                        // The outline points sit half a border width outside the bar's edges and
                        // are drawn as one line path with ls1.
                        m_rdGDI.DrawWithDrawData(m_rdGDI.MakeLineDrawData((new PointFloat[]
                        {
                            new PointFloat((bar.Left - scaleBorderWidth / 2.0f), (bar.Top - scaleBorderWidth / 2.0f)),
                            new PointFloat((bar.Right + scaleBorderWidth / 2.0f), (bar.Top - scaleBorderWidth / 2.0f)),
                            new PointFloat((bar.Right + scaleBorderWidth / 2.0f), (bar.Top - scaleBorderWidth / 2.0f)),

                            new PointFloat((bar.Right + scaleBorderWidth / 2.0f), (bar.Bottom + scaleBorderWidth / 2.0f)),
                            new PointFloat((bar.Left - scaleBorderWidth / 2.0f), (bar.Bottom + scaleBorderWidth / 2.0f)),
                            new PointFloat((bar.Right + scaleBorderWidth / 2.0f), (bar.Bottom + scaleBorderWidth / 2.0f)),
                            new PointFloat((bar.Left - scaleBorderWidth / 2.0f), (bar.Bottom + scaleBorderWidth / 2.0f)),
                            new PointFloat((bar.Left - scaleBorderWidth / 2.0f), (bar.Top - scaleBorderWidth / 2.0f))}).ToRenderingType(), true, ls1, false), true);
                        m_rdGDI.SetClipRect(rectClipBackup);
                    }
                    ls1.Dispose();
                }

                // The gradient branch ends here, so none of the per-step drawing below runs for
                // it.
                return;
            }

            if (f1 != null)
            {
                f1.Dispose();
            }

            // The fill for the first step comes from palette index 0, with the fill style and
            // colour tone passed through.
            f1 = GetSeriesFillForLegendBoxItem(fillStyle, palette, listPalettes, colorTone, 0, true, false);
            RectangleRD scaleRectStep1 = rect1;
            if (CheckRectangleAgainstLegendBoxClientArea(legendBox, ref scaleRectStep1, true))
            {
                // m_drawRoundGraphRectInside is set to the integer-truncated visible step while
                // the step fill is drawn, then put back so later drawing sees its earlier value.
                RectangleRD backup2 = m_viewXY.m_drawRoundGraphRectInside;
                m_viewXY.m_drawRoundGraphRectInside = new RectangleRD((int)(scaleRectStep1.X), (int)(scaleRectStep1.Y), (int)(scaleRectStep1.Width), (int)(scaleRectStep1.Height));

                DrawLegendBoxHorizontalScaleFillGDI(fillStyle, rect1, f1, rect1);

                m_viewXY.m_drawRoundGraphRectInside = backup2;

                RectangleRD rectClipBackup2 = m_rdGDI.GetClipRect();
                m_rdGDI.SetClipRect(scaleRectStep1);
                // The first step's wireframe is drawn across the full bar width but clipped to the
                // first step's visible rectangle.
                DrawWireframeLegendBoxHorizontalGDI(series,
                    fBoxX, fBoxY,
                    graphWidth, graphHeight,
                    scaleDim1, scaleDim2,
                    listPalettes,
                    0);
                m_rdGDI.SetClipRect(rectClipBackup2);
            }

            // draw label at first step
            int iBorderMargins = bs.m_iScaleBorderWidth * 2;
            // Index -1 is passed for the label at the bar's left edge.
            labelText = LegendBoxLayoutCalculator.FormatLegendBoxScaleValue(series, palette, -1);
            rectF = m_measureString(
               labelText,
               fontPaletteSteps);
            float textY = fBoxY + ciSpace + scaleDim2 + iBorderMargins;
            // The label is centred on the left edge; a 30-pixel-wide text at x=100 starts at x=85.
            float textX = fBoxX - (rectF.Width / 2);
            rectF.Location = (new PointFloat((int)(textX), (int)(textY))).ToRenderingType();
            // The left-edge label is added only when the palette allows a minimum label; once it
            // is in listItemTexts, later labels that would overlap it are dropped.
            if (palette.m_bShowMinValueLegendLabel)
            {
                listItemTexts.Add(new TextWithDimensions(labelText, rectF, false));
                // The measured rect field of the entry just added is passed by ref, so the
                // constructor works on the field of the object stored in listItemTexts.
                BatchTextDrawItem t = new BatchTextDrawItem(bs, null, labelText, (new PointFloat(textX, textY)).ToRenderingType(), fontPaletteSteps, colorPaletteText, Alignment.Far.ToRenderingType(), Alignment.Far.ToRenderingType(), 0.0f, ref listItemTexts[listItemTexts.Count - 1].m_rectTextMeasured);
                // The item's measured rect is set from a fresh measurement, separate from rectF,
                // whose location has been moved.
                t.m_rectFTextMeasured = m_measureString(labelText, fontPaletteSteps);
                listBatchTexts.Add(t);
            }

            // fLeft now points past the first step's whole-pixel width.
            fLeft += rStepWidth;

            // draw separator
            float newLeft = iX + fLeft;
            // The first separator covers the last contourLw pixels of the first step, from newLeft
            // - contourLw up to newLeft.
            if (0 < contourLw)
            {
                RectangleRD r = new RectangleRD(newLeft - contourLw, fBoxY, contourLw, scaleDim2);
                listContourRect.Add(r);
                Fill f = new Fill(null);
                f.m_color = GetLegendBoxSurfaceSeparatorColor(series, listPalettes, 0);
                f.m_enumStyle = RectFillStyle.ColorOnly;
                f.m_enumGradientFillType = GradientFill.Solid;
                listContourFill.Add(f);
            }

            // draw rectangles and labels
            for (int idx = 1; idx < cPalettes; idx++)
            {
                // Later steps take their width from the gap between consecutive maxima; unlike the
                // first step, this difference is not passed through Math.Abs.
                rDegrees = listPalettes[idx].m_dMaxValue - listPalettes[idx - 1].m_dMaxValue;
                double dArch = (rDegrees * rPaletteStepW / rDegreesStep);
                rStepWidth = (int)dArch;
                dArch -= rStepWidth;
                rSumArcLength += dArch;
                // The carry rule again: an accumulated fraction of 1 or more adds a pixel to this
                // step.
                if (1 <= rSumArcLength)
                {
                    rStepWidth++;
                    rSumArcLength--;
                }

                newLeft = iX + fLeft;
                RectangleRD rect = new RectangleRD(newLeft, fBoxY, rStepWidth, scaleDim2);
                // The previous step's fill is disposed before the next is made, so only one step
                // Fill is alive at a time.
                if (f1 != null)
                {
                    f1.Dispose();
                }

                f1 = GetSeriesFillForLegendBoxItem(fillStyle, palette, listPalettes, colorTone, idx, true, false);

                RectangleRD scaleRectStep = rect;
                // Steps whose check fails are still counted in fLeft but are not filled.
                if (CheckRectangleAgainstLegendBoxClientArea(legendBox, ref scaleRectStep, true))
                {
                    RectangleRD backup = m_viewXY.m_drawRoundGraphRectInside;
                    m_viewXY.m_drawRoundGraphRectInside = new RectangleRD((int)(scaleRectStep.X), (int)(scaleRectStep.Y), (int)(scaleRectStep.Width), (int)(scaleRectStep.Height));

                    DrawLegendBoxHorizontalScaleFillGDI(fillStyle, rect, f1, rect);

                    m_viewXY.m_drawRoundGraphRectInside = backup;

                    RectangleRD rectClipBackup = m_rdGDI.GetClipRect();
                    m_rdGDI.SetClipRect(scaleRectStep);

                    // Each step's wireframe uses that step's own position and width and is clipped
                    // to its visible part.
                    DrawWireframeLegendBoxHorizontalGDI(series,
                        newLeft, fBoxY,
                        graphWidth, graphHeight,
                        rStepWidth, scaleDim2,
                        listPalettes,
                        idx);
                    m_rdGDI.SetClipRect(rectClipBackup);
                }

                // Separators go only between steps, never after the last one, and cover the last
                // contourLw pixels of the current step.
                if ((0.0f < contourLw) && (idx < cPalettes - 1))
                {
                    RectangleRD r = new RectangleRD(newLeft + rStepWidth - contourLw, fBoxY, contourLw, scaleDim2);
                    listContourRect.Add(r);
                    Fill f = new Fill(null);
                    f.m_color = GetLegendBoxSurfaceSeparatorColor(series, listPalettes, idx);
                    f.m_enumStyle = RectFillStyle.ColorOnly;
                    f.m_enumGradientFillType = GradientFill.Solid;
                    listContourFill.Add(f);
                }

                // The boundary at this step's left edge gets the value formatted for step idx - 1,
                // and the idx - 1 step's flag decides whether it is shown.
                labelText = LegendBoxLayoutCalculator.FormatLegendBoxScaleValue(series, palette, (idx - 1));
                rectF = m_measureString(
                   labelText,
                   fontPaletteSteps);

                textX = newLeft - (rectF.Width / 2);
                rectF.Location = (new PointFloat((int)(textX), (int)(textY))).ToRenderingType();
                // Interior boundary labels are placed only when they do not overlap any label
                // already registered, so the earlier label wins.
                if ((idx < cPalettes - 1) && (Intersect(listItemTexts, rectF) == false))
                {
                    bool bShow = false;
                    if (listPalettes[idx - 1].m_bShowLegendLabel)
                    {
                        bShow = true;
                    }

                    if (bShow)
                    {
                        listItemTexts.Add(new TextWithDimensions(labelText, rectF, false));
                        BatchTextDrawItem t = new BatchTextDrawItem(bs, null, labelText, (new PointFloat(textX, textY)).ToRenderingType(), fontPaletteSteps, colorPaletteText, Alignment.Far.ToRenderingType(), Alignment.Far.ToRenderingType(), 0.0f, ref listItemTexts[listItemTexts.Count - 1].m_rectTextMeasured);
                        t.m_rectFTextMeasured = m_measureString(labelText, fontPaletteSteps);
                        listBatchTexts.Add(t);
                    }
                }
                else if (idx == cPalettes - 1)
                {
                    string s2 = LegendBoxLayoutCalculator.FormatLegendBoxScaleValue(series, palette, cPalettes - 1);
                    RectangleRD t2Rect = m_measureString(
                        s2,
                        fontPaletteSteps);

                    t2Rect.Location = (new PointFloat((int)(textX + rStepWidth), (int)(textY))).ToRenderingType();
                    // The last step's flag decides both whether this boundary label is shown and
                    // whether the overlap tests are made at all.
                    if ((listPalettes[cPalettes - 1].m_bShowLegendLabel) &&
                        (Intersect(listItemTexts, rectF) == false))
                    {
                        if (Intersect(new List<TextWithDimensions>() { new TextWithDimensions(labelText, rectF, false) }, t2Rect) == false)
                        {
                            bool bShow = false;
                            if (listPalettes[cPalettes - 1].m_bShowLegendLabel)
                            {
                                bShow = true;
                            }

                            if (bShow)
                            {
                                listItemTexts.Add(new TextWithDimensions(labelText, rectF, false));
                                BatchTextDrawItem t = new BatchTextDrawItem(bs, null, labelText, (new PointFloat(textX, textY)).ToRenderingType(), fontPaletteSteps, colorPaletteText, Alignment.Far.ToRenderingType(), Alignment.Far.ToRenderingType(), 0.0f, ref listItemTexts[listItemTexts.Count - 1].m_rectTextMeasured);
                                t.m_rectFTextMeasured = m_measureString(labelText, fontPaletteSteps);
                                listBatchTexts.Add(t);
                            }
                        }
                    }
                }

                // Advances by the whole-pixel step width only; separators were laid inside the
                // steps.
                fLeft += rStepWidth;
            }

            // draw last step label
            newLeft = iX + fLeft;
            // The closing label at the bar's right end is shown according to the last step's flag
            // and is not tested for overlap.
            if (listPalettes[cPalettes - 1].m_bShowLegendLabel)
            {
                labelText = LegendBoxLayoutCalculator.FormatLegendBoxScaleValue(series, palette, cPalettes - 1);
                rectF = m_measureString(
                labelText,
                fontPaletteSteps);
                // This entry is registered with an empty rectangle rather than the measured rectF.
                listItemTexts.Add(new TextWithDimensions(labelText, RectangleRD.Empty, false));
                BatchTextDrawItem t = new BatchTextDrawItem(
                    bs,
                    null, labelText,
                    (new PointFloat((iX + fLeft) - (rectF.Width / 2), iY + pointScaleBoxStartOffset.Y + ciSpace + scaleDim2 + iBorderMargins)).ToRenderingType(), fontPaletteSteps,
                    colorPaletteText, Alignment.Far.ToRenderingType(), Alignment.Far.ToRenderingType(), 0, ref listItemTexts[listItemTexts.Count - 1].m_rectTextMeasured);
                t.m_rectFTextMeasured = m_measureString(labelText, fontPaletteSteps);
                listBatchTexts.Add(t);
            }

            // Separators are drawn over the fills under a clip limited to the whole bar, and each
            // separator Fill is disposed right after it is drawn.
            RectangleRD scaleRect1 = new RectangleRD(fBoxX, fBoxY, scaleDim1, scaleDim2);
            if (CheckRectangleAgainstLegendBoxClientArea(legendBox, ref scaleRect1, true))
            {
                RectangleRD rectClipBackup = m_rdGDI.GetClipRect();
                m_rdGDI.SetClipRect(scaleRect1);
                cContourRect = listContourRect.Count;
                for (int idx = 0; idx < cContourRect; idx++)
                {
                    DrawRectFillGDI(listContourRect[idx], listContourFill[idx], false);
                    listContourFill[idx].Dispose();
                }

                m_rdGDI.SetClipRect(rectClipBackup);
            }

            // rx2 follows newLeft, the right end of the steps as laid out, rather than fBoxX +
            // scaleDim1.
            float rx1 = fBoxX - scaleBorderWidth / 2.0f;
            float ry1 = fBoxY - scaleBorderWidth / 2.0f;
            float rx2 = newLeft + scaleBorderWidth / 2.0f;
            float ry2 = (fBoxY + scaleDim2) + scaleBorderWidth / 2.0f;

            // The border clip is the bar grown by one full border width on every side.
            RectangleRD r4 = new RectangleRD(fBoxX - scaleBorderWidth, fBoxY - scaleBorderWidth, scaleDim1 + scaleBorderWidth * 2.0f, scaleDim2 + scaleBorderWidth * 2.0f);
            if (CheckRectangleAgainstLegendBoxClientArea(legendBox, ref r4, true))
            {
                ls1.m_color = bs.m_scaleBorderColor;
                ls1.m_dWidth = scaleBorderWidth;
                ls1.m_enumPattern = LinePattern.Solid;
                ls1.m_enumAntiAliasing = LineAntialias.None;
                ls1.m_enumJointMitering = LineJointMitering.Mitered;

                RectangleRD rectClipBackup = m_rdGDI.GetClipRect();
                m_rdGDI.SetClipRect(r4);
                // The outline is built from the half-width-offset corners rx1, ry1, rx2, ry2 and
                // drawn as one line path with ls1.
                m_rdGDI.DrawWithDrawData(m_rdGDI.MakeLineDrawData((new PointFloat[]
                {
                      new PointFloat((rx1 - scaleBorderWidth / 2.0f), ry1),
                            new PointFloat((rx2 + scaleBorderWidth / 2.0f), ry1),
                            new PointFloat((rx2), ry1),

                            new PointFloat((rx2), (ry2)),
                            new PointFloat((rx1 - scaleBorderWidth / 2.0f), (ry2)),
                            new PointFloat((rx2 + scaleBorderWidth / 2.0f), (ry2)),
                            new PointFloat((rx1), (ry2)),
                            new PointFloat((rx1), (ry1))
                }).ToRenderingType(), true, ls1, false), true);
                m_rdGDI.SetClipRect(rectClipBackup);
            }

            // Releases the last step's fill and the border style before returning.
            if (f1 != null)
            {
                f1.Dispose();
            }

            ls1.Dispose();
        }

        /// <summary>
        /// Fills rectF with one GDI+ linear gradient whose colour stops are the palette steps. It
        /// adds the step-boundary labels and appends separator rectangles and fills to
        /// listContourRect and listContourFill for the caller to draw. Widths are not rounded here,
        /// and positions advance by step width plus separator width. It reads the first and last
        /// list entries, so it needs at least one step, which the caller checks.
        /// </summary>
        private void DrawLegendBoxHorizontalScaleFillGDIPaletted(int iX, int iY,
                                        int ciSpace,

                                        object series,

                                        LegendBoxBase legendBox, double contourLineWidth,

                                        string strLabelFormat,

                                        RectangleRD rectF, ValueRangePalette palette, List<PaletteStep> listPalettes,
                                        PointInt pointScaleBoxStartOffset, List<TextWithDimensions> listItemTexts,
                                        List<BatchTextDrawItem> listBatchTexts,
                                        List<RectangleRD> listContourRect,
                                        List<Fill> listContourFill)
        {
            LegendBoxSurfaces bs = GetLegendBoxSurface(legendBox);

            // The given width is only a starting value; the switch below sets the separator width
            // for each known series type.
            float contourLw = (float)(contourLineWidth);
            float scaleDim2 = bs.m_iScaleSizeDim2;

            ColorRD colorPaletteText = legendBox.m_colorSeriesValue;

            SharedFont fontPaletteSteps = legendBox.m_fontValueText;

            int iBorderMargins = bs.m_iScaleBorderWidth * 2;

            // Waterfall and surface series follow the caller's rule. An intensity series ignores
            // contourLineWidth and gets 2 with wireframe and contours, 1 with contours only, and 0
            // without contours.
            switch (series)
            {
                case WaterfallSeries3D waterfallSeries:
                    contourLw = (float)((waterfallSeries.m_contourLineStyle == LineType.None) ? 0.0 : contourLineWidth);
                    break;
                case SurfaceGridSeries3D surfaceGridSeries:
                    contourLw = (float)((surfaceGridSeries.m_contourLineType == SurfaceContourLineType.None) ? 0.0 : contourLineWidth);
                    break;
                case SurfaceMeshSeries3D surfaceMeshSeries:
                    contourLw = (float)((surfaceMeshSeries.m_contourLineType == SurfaceContourLineType.None) ? 0.0 : contourLineWidth);
                    break;

                case IntensitySeriesBase intensitySeries:
                    if (intensitySeries.m_wireframeType == SurfaceWireframeType.Wireframe
                        && intensitySeries.m_contourLineType != ElvaRo.RenderingDefinitions.ContourLineTypeXY.None)
                    {
                        contourLw = 2.0f;
                    }
                    else
                    {
                        contourLw = (float)((intensitySeries.m_contourLineType == ElvaRo.RenderingDefinitions.ContourLineTypeXY.None) ? 0.0f : 1.0f);
                    }

                    IntensityMeshSeries.GetSurfaceMeshFillStyle(intensitySeries);
                    break;
            }

            int cPalettes = listPalettes.Count;

            // Rect-list draw data holding the bar's top-left and bottom-right corners; the
            // gradient brush is attached to it at the end.
            DD boxFillDD = new DD(DD.DDType.RectList);
            PointFloat[] arPointsList = new PointFloat[] {
                new PointFloat(rectF.Location.X, rectF.Location.Y),
                new PointFloat(rectF.Right, rectF.Bottom) };

            boxFillDD.AddPoints(arPointsList.ToRenderingType());

            // Holds one colour and one position per palette step.
            int bmpWidth = cPalettes;

            // An angle of 0 runs the gradient left to right across the bar; the two end colours
            // are replaced by InterpolationColors before drawing.
            System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(
                rectF.ToRectangle(),
                listPalettes[0].m_color.ToWinFormsColor(),
                listPalettes[cPalettes - 1].m_color.ToWinFormsColor(),
                0.0f);

            // Outside the brush rectangle the gradient repeats, mirrored horizontally.
            brush.WrapMode = System.Drawing.Drawing2D.WrapMode.TileFlipX;
            System.Drawing.Drawing2D.ColorBlend blend = new System.Drawing.Drawing2D.ColorBlend(bmpWidth);
            float rStepWidth;
            float fLeft = pointScaleBoxStartOffset.X;
            float fTop = pointScaleBoxStartOffset.Y;
            float newLeft = iX + fLeft;
            float fBoxY = iY + fTop;

            double rDegreesStep;
            // The same value span the caller uses: from the minimum to the last step's maximum.
            rDegreesStep = (listPalettes[cPalettes - 1].m_dMaxValue - palette.m_dMinValue);

            // The bar width is read here, before rectF is reused for measuring labels in the loop.
            double rPaletteStepW = rectF.Width;
            double rDegrees = Math.Abs(listPalettes[0].m_dMaxValue - palette.m_dMinValue);
            // Unlike the per-step path, widths keep their fractions here.
            rStepWidth = (float)(rPaletteStepW * rDegrees / rDegreesStep);


            double steps;


            // Queues a separator just right of the first step's width.
            if (0.0f < contourLw)
            {
                RectangleRD rect2 = new RectangleRD(newLeft + rStepWidth, fBoxY, contourLw, scaleDim2);
                Fill f = new Fill(null);
                f.m_color = GetLegendBoxSurfaceSeparatorColor(series, listPalettes, 0);
                f.m_enumGradientFillType = GradientFill.Solid;
                f.m_enumStyle = RectFillStyle.ColorOnly;

                listContourRect.Add(rect2);
                listContourFill.Add(f);
            }

            // Each blend position is the step maximum's offset from the minimum divided by this
            // span.
            steps = (listPalettes[cPalettes - 1].m_dMaxValue - palette.m_dMinValue);
            double from = palette.m_dMinValue;
            string labelText;
            for (int idx = 0; idx < cPalettes; idx++)
            {
                System.Drawing.Color c = listPalettes[idx].m_color.ToWinFormsColor();

                blend.Colors[idx] = c;

                // With minimum 0 and maxima 25, 50, 100, the positions are 0.25, 0.5 and 1.0, and
                // the first is then forced to 0. GDI+ requires the first position to be 0 and the
                // last to be 1; the last is 1 when the last maximum ends the span.
                blend.Positions[idx] = (float)(((listPalettes[idx].m_dMaxValue) - from) / steps);
                // The first label formats the raw minimum with strLabelFormat; each later label
                // uses the value formatted for the previous step.
                labelText = palette.m_dMinValue.ToString(strLabelFormat);
                if (0 < idx)
                {
                    labelText = LegendBoxLayoutCalculator.FormatLegendBoxScaleValue(series, palette, idx - 1);
                    rDegrees = (listPalettes[idx].m_dMaxValue - listPalettes[idx - 1].m_dMaxValue);
                    rStepWidth = (float)(rDegrees * rPaletteStepW / rDegreesStep);
                }
                else
                {
                    blend.Positions[0] = 0;
                }

                // Every step except the last gets a separator right after its width, at the
                // current left edge plus the step width.
                if ((0.0f < contourLw) && (idx < cPalettes - 1))
                {
                    RectangleRD r = new RectangleRD(iX + fLeft + rStepWidth, fBoxY, contourLw, scaleDim2);
                    Fill f = new Fill(null);
                    f.m_color = GetLegendBoxSurfaceSeparatorColor(series, listPalettes, idx);
                    f.m_enumGradientFillType = GradientFill.Solid;
                    f.m_enumStyle = RectFillStyle.ColorOnly;
                    listContourRect.Add(r);
                    listContourFill.Add(f);
                }

                rectF = m_measureString(
                   labelText,
                   fontPaletteSteps);

                // Labels share one baseline below the bar, the same one the per-step path uses.
                float textY = iY + pointScaleBoxStartOffset.Y + ciSpace + scaleDim2 + iBorderMargins;

                float textX = iX + fLeft - (rectF.Width / 2);
                rectF.Location = (new PointFloat((int)(textX), (int)(textY))).ToRenderingType();
                // Labels that overlap an already registered text are skipped. Index 0 is shown
                // according to the palette's minimum-label flag, and later indices according to
                // their own step's flag.
                if ((idx < cPalettes - 1) && (Intersect(listItemTexts, rectF) == false))
                {
                    bool bShow = false;
                    if (idx == 0)
                    {
                        if (palette.m_bShowMinValueLegendLabel)
                        {
                            bShow = true;
                        }
                    }
                    else if (listPalettes[idx].m_bShowLegendLabel)
                    {
                        bShow = true;
                    }

                    if (bShow)
                    {
                        listItemTexts.Add(new TextWithDimensions(labelText, rectF, false));
                        BatchTextDrawItem t = new BatchTextDrawItem(bs, null, labelText,
                            (new PointFloat(textX, textY)).ToRenderingType(),
                            fontPaletteSteps, colorPaletteText, Alignment.Far.ToRenderingType(), Alignment.Far.ToRenderingType(), 0, ref listItemTexts[listItemTexts.Count - 1].m_rectTextMeasured);
                        t.m_rectFTextMeasured = m_measureString(labelText, fontPaletteSteps);
                        listBatchTexts.Add(t);
                    }
                }
                else if (idx == cPalettes - 1)
                {
                    string s2 = LegendBoxLayoutCalculator.FormatLegendBoxScaleValue(series, palette, cPalettes - 1);
                    RectangleRD t2Rect = m_measureString(
                        s2,
                        fontPaletteSteps);
                    t2Rect.Location = (new PointFloat((int)(textX + rStepWidth + contourLw), (int)(textY))).ToRenderingType();
                    if ((listPalettes[cPalettes - 1].m_bShowLegendLabel) &&
                        (Intersect(listItemTexts, rectF) == false))
                    {
                        if (Intersect(new List<TextWithDimensions>() { new TextWithDimensions(labelText, rectF, false) }, t2Rect) == false)
                        {
                            bool bShow = false;
                            if (listPalettes[cPalettes - 1].m_bShowLegendLabel)
                            {
                                bShow = true;
                            }

                            if (bShow)
                            {
                                listItemTexts.Add(new TextWithDimensions(labelText, rectF, false));
                                BatchTextDrawItem t = new BatchTextDrawItem(bs, null, labelText,
                                    (new PointFloat(textX, textY)).ToRenderingType(),
                                    fontPaletteSteps, colorPaletteText, Alignment.Far.ToRenderingType(), Alignment.Far.ToRenderingType(), 0, ref listItemTexts[listItemTexts.Count - 1].m_rectTextMeasured);
                                t.m_rectFTextMeasured = m_measureString(labelText, fontPaletteSteps);
                                listBatchTexts.Add(t);
                            }
                        }
                    }
                }

                // Advances by the fractional step width plus the separator width.
                fLeft += rStepWidth + contourLw;
            }

            // The closing label at the bar's right end follows the last step's flag, is not tested
            // for overlap and is registered with an empty rectangle.
            if (listPalettes[cPalettes - 1].m_bShowLegendLabel)
            {
                labelText = LegendBoxLayoutCalculator.FormatLegendBoxScaleValue(series, palette, cPalettes - 1);
                rectF = m_measureString(
                    labelText,
                    fontPaletteSteps);
                listItemTexts.Add(new TextWithDimensions(labelText, RectangleRD.Empty, false));
                BatchTextDrawItem t = new BatchTextDrawItem(
                    bs,
                    null, labelText,
                    (new PointFloat((iX + fLeft) - (rectF.Width / 2), iY + pointScaleBoxStartOffset.Y + ciSpace + scaleDim2 + iBorderMargins)).ToRenderingType(), fontPaletteSteps,
                    colorPaletteText, Alignment.Far.ToRenderingType(), Alignment.Far.ToRenderingType(), 0, ref listItemTexts[listItemTexts.Count - 1].m_rectTextMeasured);
                t.m_rectFTextMeasured = m_measureString(labelText, fontPaletteSteps);
                listBatchTexts.Add(t);
            }

            // The blend is applied only after every colour and position has been set; the brush is
            // then attached to the draw data and drawn at once.
            brush.InterpolationColors = blend;
            boxFillDD.m_brush = brush;
            m_rdGDI.DrawWithDrawData(boxFillDD, true);
        }
    }
}
