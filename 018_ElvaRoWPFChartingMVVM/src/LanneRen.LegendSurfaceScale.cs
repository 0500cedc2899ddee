/*
 * Builds the legend-box entries for palette-colored series (intensity series, 3D surface series
 * and polar point-line series): the series title, a color scale with value labels, units text and
 * a visibility checkbox. Text is not drawn right away. Each piece of text is queued as a
 * BatchTextDrawItem in `texts`, paired with a TextWithDimensions in `labels` whose
 * m_rectTextMeasured field is passed into the item by ref. The same `labels` list also serves as
 * the collision set that the scale labels are tested against. DrawScaleLegendEntryGDI lays out the
 * title and hands the scale to Draw3DSurfaceLegend, while DrawScaleLegendEntryRowSpanGDI hands it
 * to amydi. amydi fills cells, separators and the border directly, and every clip rectangle or
 * view rectangle it swaps is restored afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region ChartViewUtils

        /// <summary>
        /// Nothing happens for an invisible entry. Title lines are bottom-aligned within the
        /// titleRows rows reserved for the title: with titleRows 3 and a one-line title, firstRow
        /// is 2 and the line sits two line heights below y. The title is laid out horizontally at
        /// the top, or rotated 90 degrees beside the scale. Its bounding rectangle is then stored
        /// on the series, after which the scale, the units lines and the checkbox follow.
        /// </summary>
        private void DrawScaleLegendEntryGDI(int x, int y, object series, global::ElvaRo.RenderingDefinitions.SharedFont titleFont, int titleSize, bool scaleFlag, int checkboxX, int checkboxY, bool reserved, bool visible, double contourLineWidth, ColorRD color, SurfaceFillStyle fillStyle, Titles.BorderedFilledTitle title, ValueRangePalette palette, string unitsText, int gap, int titleRows, ref PointInt titleOffset, ref PointInt scaleOffset, ref PointInt unitsOffset, List<TextWithDimensions> labels, List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> texts, Views.LegendBoxBase legendBox)
        {
            if (!visible)
                return;
            // This object supplies the scale visibility, the title position and the scale
            // dimensions used below.
            Views.LegendBoxSurfaces surfaceLegend = GetSurfaceScaleLegend(legendBox);
            // Splitting an empty title gives one empty line, so titleLines[0] always exists for
            // the measurements that follow.
            string[] titleLines = title.m_strTitleText.Split(new char[] { '\n' });
            global::ElvaRo.RenderingDefinitions.SharedFont unitsFont = legendBox.m_fontUnitsText;
            // The value-font height is measured once here. It is zeroed below when the palette
            // shows no text or values, and half of it later pushes the units text down.
            RectangleRD measured = amxcp.Invoke("", legendBox.m_fontValueText);
            int valueTextHeight = (int)measured.Height;
            measured = amxcp.Invoke(titleLines[0], titleFont);
            // Every title line is spaced by the height of the first line only, so lines in one
            // font keep an even pitch.
            int lineHeight = (int)measured.Height;
            // Example: titleRows 4 with a two-line title gives firstRow 2, so the lines occupy
            // rows 2 and 3.
            int firstRow = titleRows - titleLines.Length;
            // Titles take the series' own color when m_bUseSeriesTitlesColors is set; otherwise
            // the legend's common title color is used.
            ColorRD titleColor = legendBox.m_bUseSeriesTitlesColors ? GetColorFromSeries(series, legendBox.m_colorSeriesTitle) : legendBox.m_colorSeriesTitle;
            // Only these three series kinds can zero the value-text height. Any other object keeps
            // the measured height.
            if (series is SeriesXY.IntensitySeriesBase)
            {
                if (!ElvaRo.WPF.ChartingMVVM.Views.LegendBoxLayoutUtils.HaveDimColorPaletteLegendBoxTextOrValues(((SeriesXY.IntensitySeriesBase)series).m_palette))
                    valueTextHeight = 0;
            }
            else
                if (series is Series3D.SurfaceSeries3DBase)
                {
                    if (!ElvaRo.WPF.ChartingMVVM.Views.LegendBoxLayoutUtils.HaveDimColorPaletteLegendBoxTextOrValues(((Series3D.SurfaceSeries3DBase)series).m_palette))
                        valueTextHeight = 0;
                }
                else
                    if (series is SeriesPolar.PointLineSeriesPolar)
                    {
                        if (!ElvaRo.WPF.ChartingMVVM.Views.LegendBoxLayoutUtils.HaveDimColorPaletteLegendBoxTextOrValues(((SeriesPolar.PointLineSeriesPolar)series).m_palette))
                            valueTextHeight = 0;
                    }
            // These accumulate the title's bounding rectangle. They stay zero if no title line is
            // accepted, and the zeroed rectangle is still stored on the series.
            int titleLeft = 0;
            int titleTop = 0;
            int titleWidth = 0;
            int titleHeight = 0;
            // The condition reduces to "scale hidden or title at Top". In that case the title is
            // horizontal text above the scale; otherwise it is rotated beside the scale.
            if (!surfaceLegend.m_bVisible || (surfaceLegend.m_bVisible && surfaceLegend.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top))
            {
                titleLeft = x + titleOffset.X;
                // The recorded top starts at firstRow, so rows left empty above a short title are
                // not part of the rectangle.
                titleTop = y + (firstRow) * lineHeight + titleOffset.Y;
                for (int line = 0; line < titleLines.Length; line++)
                {
                    string lineText = titleLines[line];
                    // Each line is measured on its own, because the width test below compares this
                    // size with the clipped rectangle.
                    RectangleRD lineSize = amxcp.Invoke(lineText, titleFont);
                    RectangleRD lineRect = new RectangleRD(titleLeft, titleTop, lineSize.Width, lineSize.Height);
                    // Only lines that AltLegendBoxXY_CalcIntersectedRect accepts within the legend box are recorded. When it
                    // narrows the rectangle below the text width, amxzr shortens the text to fit.
                    if (AltLegendBoxXY_CalcIntersectedRect(legendBox, ref lineRect, false))
                    {
                        if (lineRect.Width < lineSize.Width)
                        {
                            AppendCategIfTextLength(ref lineText, titleFont, amxcp, ref lineRect, titleLeft);
                        }
                        // The label starts with an empty rectangle. Its m_rectTextMeasured field
                        // is handed to the draw item by ref, which ties the label to the queued
                        // text.
                        labels.Add(new TextWithDimensions(lineText, RectangleRD.Empty, false));
                        // The row index still includes firstRow and the loop index, so a line
                        // rejected by the clip test leaves its row blank instead of moving later
                        // lines up.
                        texts.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(surfaceLegend, null, lineText, new global::ElvaRo.RenderingDefinitions.PointFloat((float)(x + titleOffset.X), (float)(y + (line + firstRow) * lineHeight + titleOffset.Y)), titleFont, titleColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far, 0d, ref labels[labels.Count - 1].m_rectTextMeasured));
                        // Height grows by one line pitch per accepted line. Width is the widest
                        // accepted line after any shortening, which is why the text is measured
                        // again next.
                        titleHeight += lineHeight;
                        measured = amxcp.Invoke(lineText, titleFont);
                        int lineWidth = (int)measured.Width;
                        if (titleWidth < lineWidth)
                            titleWidth = lineWidth;
                    }
                }
            }
            else
            {
                // When the scale is shorter than titleSize, the checkbox moves down by the
                // difference: titleSize 80 with a scale length of 60 adds 20.
                if (surfaceLegend.m_iScaleSizeDim1 < titleSize)
                    checkboxY += titleSize - surfaceLegend.m_iScaleSizeDim1;
                // In rotated mode each title line becomes a column. Columns step right by
                // lineHeight per row and are shifted left by half a line: firstRow 1 with
                // lineHeight 14 puts the first column at x + 7 plus the offset.
                titleLeft = x + (firstRow) * lineHeight + titleOffset.X - lineHeight / 2;
                titleTop = y + titleOffset.Y;
                for (int line = 0; line < titleLines.Length; line++)
                {
                    string lineText = titleLines[line];
                    labels.Add(new TextWithDimensions(lineText, RectangleRD.Empty, false));
                    // The text angle is 90 degrees and the second alignment is Near here, where
                    // the horizontal title uses Far for both.
                    texts.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(surfaceLegend, null, lineText, new global::ElvaRo.RenderingDefinitions.PointFloat((float)(x + (line + firstRow) * lineHeight + titleOffset.X - lineHeight / 2), (float)(y + titleOffset.Y)), titleFont, titleColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Near, 90d, ref labels[labels.Count - 1].m_rectTextMeasured));
                    RectangleRD lineSize = amxcp.Invoke(lineText, titleFont);
                    // Rotation swaps the axes: each line adds its height to the width, and the
                    // tallest text width becomes the height.
                    titleWidth += (int)lineSize.Height;
                    int lineWidth = (int)lineSize.Width;
                    if (titleHeight < lineWidth)
                        titleHeight = lineWidth;
                }
                // The recorded rectangle is moved up by its full height, so its bottom edge sits
                // at the anchor y of the rotated text.
                titleTop -= titleHeight;
            }
            // The title rectangle goes to a different field for each series family. Objects
            // outside these three families get no recorded rectangle.
            if (series is SeriesXY.SeriesBaseXY)
                ((SeriesXY.SeriesBaseXY)series).mtyio.m_rectLegendBoxTitleText = new RectangleRD(titleLeft, titleTop, titleWidth, titleHeight);
            else
                if (series is Series3D.SeriesBase3D)
                    ((Series3D.SeriesBase3D)series).m_legendBoxObject.m_rectLegendBoxTitleText = new RectangleRD(titleLeft, titleTop, titleWidth, titleHeight);
                else
                    if (series is SeriesPolar.PointLineSeriesPolar)
                        ((SeriesPolar.PointLineSeriesPolar)series).m_legendBoxObject.m_rectLegendBoxTitleText = new RectangleRD(titleLeft, titleTop, titleWidth, titleHeight);
            // The scale and units are only queued when the surface legend is shown; the title
            // above is laid out either way.
            if ((surfaceLegend != null) && surfaceLegend.m_bVisible)
            {
                Draw3DSurfaceLegend(x, y, gap, series, scaleFlag, contourLineWidth, color, fillStyle, palette, legendBox, scaleOffset, labels, texts);
                if (!String.IsNullOrEmpty(unitsText))
                {
                    // Units lines run downward from unitsOffset, starting gap plus half the
                    // value-text height below it. With gap 4 and valueTextHeight 12, the first
                    // line is at unitsOffset.Y + 10.
                    string[] unitsLines = unitsText.Split(new char[] { '\n' });
                    measured = amxcp.Invoke(unitsLines[0], unitsFont);
                    // All units lines share the pitch of the first line.
                    int unitsLineHeight = (int)measured.Height;
                    int unitsX = unitsOffset.X;
                    int unitsY = unitsOffset.Y + gap + valueTextHeight / 2;
                    for (int line = 0; line < unitsLines.Length; line++)
                    {
                        string unitsLine = unitsLines[line];
                        labels.Add(new TextWithDimensions(unitsLine, RectangleRD.Empty, false));
                        global::ElvaRo.RenderingDefinitions.BatchTextDrawItem unitsItem = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(surfaceLegend, null, unitsLine, new global::ElvaRo.RenderingDefinitions.PointFloat((float)(x + unitsX), (float)(y + unitsY)), unitsFont, legendBox.m_colorUnits, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far, 0d, ref labels[labels.Count - 1].m_rectTextMeasured);
                        // The measured rectangle is set on the item after it is built, so the
                        // batch carries the size of this exact line.
                        unitsItem.m_rectFTextMeasured = amxcp.Invoke(unitsLine, unitsFont);
                        texts.Add(unitsItem);
                        unitsY += unitsLineHeight;
                    }
                }
            }
            // The checkbox is drawn only when the legend box enables checkboxes, at the position
            // that may have been moved down above.
            if (legendBox.m_bShowCheckboxes)
            {
                DrawSeriesVisibilityCheckbox(series, checkboxX, checkboxY, gap, legendBox);
            }
        }

        /// <summary>
        /// This variant is used when the entry spans rows. Unlike DrawScaleLegendEntryGDI, it
        /// recolors highlighted titles, chooses the title layout from the position setting alone,
        /// records no title rectangle, delegates the scale to amydi with scaleText, stacks units
        /// upward and always draws the checkbox.
        /// </summary>
        private void DrawScaleLegendEntryRowSpanGDI(int x, int y, int checkboxX, int checkboxY, object series, global::ElvaRo.RenderingDefinitions.SharedFont titleFont, bool reserved, bool visible, double contourLineWidth, ColorRD color, SurfaceFillStyle fillStyle, Titles.BorderedFilledTitle title, ValueRangePalette palette, string scaleText, string unitsText, int gap, int titleRows, ref PointInt titleOffset, ref PointInt scaleOffset, ref PointInt unitsOffset, List<TextWithDimensions> labels, List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> texts, Views.LegendBoxBase legendBox)
        {
            if (!visible)
                return;
            Views.LegendBoxSurfaces surfaceLegend = GetSurfaceScaleLegend(legendBox);
            string[] titleLines = title.m_strTitleText.Split(new char[] { '\n' });
            global::ElvaRo.RenderingDefinitions.SharedFont unitsFont = legendBox.m_fontUnitsText;
            // Line pitch here is measured with title.m_font, while the lines themselves are drawn
            // with titleFont.
            int lineHeight = (int)amxcp.Invoke(titleLines[0], title.m_font).Height;
            int firstRow = titleRows - titleLines.Length;
            ColorRD titleColor = legendBox.m_bUseSeriesTitlesColors ? GetColorFromSeries(series, legendBox.m_colorSeriesTitle) : legendBox.m_colorSeriesTitle;
            // For the three palette series kinds, the title switches to the highlight color when
            // the series is highlighted, or when the mouse hovers over it (IdleOver) and hover
            // highlighting is enabled.
            if (series is SeriesXY.IntensitySeriesBase)
            {
                SeriesXY.IntensitySeriesBase intensitySeries = (SeriesXY.IntensitySeriesBase)series;
                if ((intensitySeries.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle) || intensitySeries.IsHighlighted())
                    titleColor = legendBox.m_colorHighlightSeriesTitle;
            }
            else
                if (series is Series3D.SurfaceSeries3DBase)
                {
                    Series3D.SurfaceSeries3DBase surfaceSeries = (Series3D.SurfaceSeries3DBase)series;
                    if ((surfaceSeries.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle) || surfaceSeries.IsHighlighted())
                        titleColor = legendBox.m_colorHighlightSeriesTitle;
                }
                else
                    if (series is SeriesPolar.PointLineSeriesPolar)
                    {
                        SeriesPolar.PointLineSeriesPolar polarSeries = (SeriesPolar.PointLineSeriesPolar)series;
                        if ((polarSeries.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle) || polarSeries.IsHighlighted())
                            titleColor = legendBox.m_colorHighlightSeriesTitle;
                    }
            // Only the Top position gives horizontal lines; every other position produces rotated
            // columns.
            if (surfaceLegend.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
            {
                for (int line = 0; line < titleLines.Length; line++)
                {
                    string lineText = titleLines[line];
                    labels.Add(new TextWithDimensions(lineText, RectangleRD.Empty, false));
                    global::ElvaRo.RenderingDefinitions.BatchTextDrawItem lineItem = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(surfaceLegend, null, lineText, new global::ElvaRo.RenderingDefinitions.PointFloat((float)(x + titleOffset.X), (float)(y + (line + firstRow) * lineHeight + titleOffset.Y)), titleFont, titleColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far, 0d, ref labels[labels.Count - 1].m_rectTextMeasured);
                    // Each horizontal line carries its own measured rectangle into the batch.
                    lineItem.m_rectFTextMeasured = amxcp.Invoke(lineText, titleFont);
                    texts.Add(lineItem);
                }
            }
            else
            {
                for (int line = 0; line < titleLines.Length; line++)
                {
                    string lineText = titleLines[line];
                    labels.Add(new TextWithDimensions(lineText, RectangleRD.Empty, false));
                    // Rotated columns step right by lineHeight per row with no half-line shift,
                    // unlike the other method.
                    texts.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(surfaceLegend, null, lineText, new global::ElvaRo.RenderingDefinitions.PointFloat((float)(x + (line + firstRow) * lineHeight + titleOffset.X), (float)(y + titleOffset.Y)), titleFont, titleColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Near, 90d, ref labels[labels.Count - 1].m_rectTextMeasured));
                }
            }
            if ((surfaceLegend != null) && surfaceLegend.m_bVisible)
            {
                // amydi draws the cells, separators and border at once, and queues its value
                // labels into the same lists.
                amydi(x, y, gap, series, contourLineWidth, color, fillStyle, scaleText, palette, legendBox, scaleOffset, labels, texts);
                if (!String.IsNullOrEmpty(unitsText))
                {
                    string[] unitsLines = unitsText.Split(new char[] { '\n' });
                    int unitsX = unitsOffset.X;
                    // Units start exactly at unitsOffset.Y, with no gap or value-height shift.
                    int unitsY = unitsOffset.Y;
                    int unitsLineHeight = (int)amxcp.Invoke(unitsLines[0], unitsFont).Height;
                    for (int line = 0; line < unitsLines.Length; line++)
                    {
                        // Lines are taken last-first while y moves up, so the last line sits at
                        // unitsOffset.Y and earlier lines stack above it. With lines "A","B" and a
                        // pitch of 12, B is at Y and A at Y - 12, keeping reading order.
                        string unitsLine = unitsLines[unitsLines.Length - line - 1];
                        labels.Add(new TextWithDimensions(unitsLine, RectangleRD.Empty, false));
                        global::ElvaRo.RenderingDefinitions.BatchTextDrawItem unitsItem = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(surfaceLegend, null, unitsLine, new global::ElvaRo.RenderingDefinitions.PointFloat((float)(x + unitsX), (float)(y + unitsY)), unitsFont, legendBox.m_colorUnits, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far, 0d, ref labels[labels.Count - 1].m_rectTextMeasured);
                        unitsItem.m_rectFTextMeasured = amxcp.Invoke(unitsLine, unitsFont);
                        texts.Add(unitsItem);
                        unitsY -= unitsLineHeight;
                    }
                }
            }
            // Here the checkbox is drawn without checking m_bShowCheckboxes.
            DrawSeriesVisibilityCheckbox(series, checkboxX, checkboxY, gap, legendBox);
        }

        // paletted mode
        private void amydi(int x, int y, int gap, object series, double contourLineWidth, ColorRD color, SurfaceFillStyle fillStyle, string scaleText, ValueRangePalette palette, Views.LegendBoxBase legendBox, PointInt offset, List<TextWithDimensions> labels, List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> texts)
        {
            // amydi draws a horizontal color scale that is scaleSize (m_iScaleSizeDim1) long and
            // m_iScaleSizeDim2 thick. Each palette step gets a cell whose width is proportional to
            // the step's share of the value range. Boundary value labels go below the scale,
            // followed by separators and a border. Gradient intensity palettes take their own path
            // and return early.
            Views.LegendBoxSurfaces surfaceLegend = GetSurfaceScaleLegend(legendBox);
            // Separators are as wide as the contour lines, and are turned off below for any series
            // whose contour line style or type is 0.
            float separatorWidth = (float)contourLineWidth;
            float borderWidth = surfaceLegend.m_iScaleBorderWidth;
            float scaleLength = surfaceLegend.m_iScaleSizeDim1;
            float scaleThickness = surfaceLegend.m_iScaleSizeDim2;
            float offsetX = offset.X;
            float offsetY = offset.Y;
            // Value labels use the color in legendBox.mtxfv and the legend's value font.
            ColorRD valueColor = legendBox.mtxfv;
            global::ElvaRo.RenderingDefinitions.SharedFont valueFont = legendBox.m_fontValueText;
            SizeDoubleXY gridSize = surfaceLegend.m_sizeGrid;
            float left = (float)(x + offsetX);
            float top = (float)(y + offsetY);
            if (series is Series3D.WaterfallSeries3D && ((Series3D.WaterfallSeries3D)series).m_contourLineStyle == 0)
                separatorWidth = 0;
            if (series is Series3D.SurfaceGridSeries3D && ((Series3D.SurfaceGridSeries3D)series).m_contourLineType == 0)
                separatorWidth = 0;
            if (series is Series3D.SurfaceMeshSeries3D && ((Series3D.SurfaceMeshSeries3D)series).m_contourLineType == 0)
                separatorWidth = 0;
            if (series is SeriesXY.IntensitySeriesBase)
            {
                if (((SeriesXY.IntensitySeriesBase)series).m_contourLineType == 0)
                    separatorWidth = 0;
            }
            // Before rblhg is read as the step list, rblhk is called when the count of rblhf
            // differs from the count of m_listSteps (a null list counts as zero).
            if (palette.rblhf.Count != (palette.m_listSteps == null ? 0 : palette.m_listSteps.Count))
                palette.rblhk();
            List<PaletteStep> steps = palette.rblhg;
            int stepCount = steps.Count;
            // A palette with no steps draws nothing, and neither does a scale of zero or negative
            // length below.
            if (stepCount < 1)
                return;
            // The full span runs from the palette minimum to the last step's maximum, and every
            // cell width is scaled against it.
            double valueRange = steps[stepCount - 1].m_dMaxValue - palette.m_dMinValue;
            double scaleSize = surfaceLegend.m_iScaleSizeDim1;
            string labelText = "";
            RectangleRD labelRect = RectangleRD.Empty;
            if (scaleSize <= 0)
                return;
            // Separators are only collected while the cells are drawn. They are filled after all
            // cells, so they paint over the cell edges.
            List<RectangleRD> separatorRects = new List<RectangleRD>(5);
            List<Fill> separatorFills = new List<Fill>(5);
            int separatorCount = 0;
            // The first cell's width is its value share truncated to whole pixels, and the dropped
            // fraction is kept in remainder for later cells to absorb.
            double stepRange = Math.Abs(steps[0].m_dMaxValue - palette.m_dMinValue);
            double remainder = scaleSize * stepRange / valueRange;
            float stepWidth = (int)remainder;
            remainder -= stepWidth;
            RectangleRD stepRect = new RectangleRD(left, top, stepWidth, scaleThickness);
            // This one LineStyle serves the border and is disposed at the end of each path.
            LineStyle borderLine = new LineStyle(null);
            Fill stepFill = null;
            float gridWidth = (float)gridSize.Width;
            float gridHeight = (float)gridSize.Height;
            // Gradient path, used only for an intensity series filled PalettedByY with a Gradient
            // palette. amydj paints the whole bar inside a clip to the legend box, with the
            // separator lists handed in. Overlays follow: a single amydk across the bar for
            // wireframes, otherwise one per step. Separators, border and return come next, so the
            // per-cell fills and value labels further down never run.
            if (series is SeriesXY.IntensitySeriesBase && fillStyle == SurfaceFillStyle.PalettedByY && ((SeriesXY.IntensitySeriesBase)series).m_palette.m_type == PaletteType.Gradient)
            {
                RectangleRD gradientRect = new RectangleRD(left, top, scaleLength, scaleThickness);
                RectangleRD gradientClip = gradientRect;
                if (AltLegendBoxXY_CalcIntersectedRect(legendBox, ref gradientClip, true))
                {
                    // The renderer's clip rectangle is saved and restored around the bar, so later
                    // drawing is not confined to it.
                    RectangleRD oldClip = m_rdGDI.GetClipRect();
                    m_rdGDI.SetClipRect(gradientClip);
                    amydj(x, y, gap, series, legendBox, contourLineWidth, scaleText, gradientRect, palette, steps, offset, labels, texts, separatorRects, separatorFills);
                    if (((SeriesXY.IntensitySeriesBase)series).m_wireframeType == SurfaceWireframeType.Wireframe)
                    {
                        amydk(series, left, top, gridWidth, gridHeight, scaleLength, scaleThickness, steps, 0);
                    }
                    else
                        for (int step = 0; step < stepCount; step++)
                        {
                            // Step 0 spans from the palette minimum; every other step spans from
                            // the previous step's maximum.
                            if (step == 0)
                                stepRange = steps[step].m_dMaxValue - palette.m_dMinValue;
                            else
                                stepRange = steps[step].m_dMaxValue - steps[step - 1].m_dMaxValue;
                            double stepSize = stepRange * scaleSize / valueRange;
                            stepWidth = (int)stepSize;
                            stepSize -= stepWidth;
                            remainder += stepSize;
                            // Carrying fractions keeps the total close to the scale length. When
                            // the accumulated fraction reaches one pixel, this cell grows by 1.
                            if (1 <= remainder)
                            {
                                stepWidth += 1;
                                remainder -= 1;
                            }
                            // The last step is clamped so it ends no further right than
                            // gradientRect.Right.
                            if ((step == stepCount - 1) && (gradientRect.Right < x + offsetX + stepWidth))
                                stepWidth = gradientRect.Right - x - offsetX;
                            // Zero-width steps get no overlay, but their separator spacing is
                            // still added.
                            if (0 < stepWidth)
                                amydk(series, x + offsetX, y + offsetY, gridWidth, gridHeight, stepWidth, scaleThickness, steps, step);
                            // In this path a separator adds extra space after its cell, whereas
                            // the paletted path below places separators inside the cells.
                            offsetX += stepWidth + separatorWidth;
                        }
                    // The separators that were collected are filled last, still inside the bar's
                    // clip.
                    separatorCount = separatorRects.Count;
                    for (int index = 0; index < separatorCount; index++)
                        FillRectangle(separatorRects[index], separatorFills[index], false);
                    m_rdGDI.SetClipRect(oldClip);
                    if (borderLine != null)
                        borderLine.Dispose();
                    borderLine = new LineStyle(null);
                    borderLine.m_color = surfaceLegend.m_scaleBorderColor;
                    borderLine.m_dWidth = borderWidth;
                    borderLine.m_enumPattern = LinePattern.Solid;
                    borderLine.m_enumAntiAliasing = LineAntialias.None;
                    borderLine.m_lineState = global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
                    // The border clip reaches half a border width beyond the bar on every side,
                    // plus one pixel. For a bar at 10,10 sized 100x20 with border 2, it is 9,9
                    // sized 103x23.
                    RectangleRD borderClip = new RectangleRD(gradientRect.Left - borderWidth / 2f, gradientRect.Top - borderWidth / 2f, gradientRect.Right + borderWidth / 2f - (gradientRect.Left - borderWidth / 2f) + 1f, gradientRect.Bottom + borderWidth / 2f - (gradientRect.Top - borderWidth / 2f) + 1f);
                    if (AltLegendBoxXY_CalcIntersectedRect(legendBox, ref borderClip, true))
                    {
                        oldClip = m_rdGDI.GetClipRect();
                        m_rdGDI.SetClipRect(borderClip);
                        // The eight points give the four edges as consecutive pairs: top, right,
                        // bottom, left.
                        m_rdGDI.DrawPrimitive(m_rdGDI.CreateLine(new global::ElvaRo.RenderingDefinitions.PointFloat[]{new global::ElvaRo.RenderingDefinitions.PointFloat(gradientRect.Left - borderWidth / 2f, gradientRect.Top - borderWidth / 2f), new global::ElvaRo.RenderingDefinitions.PointFloat(gradientRect.Right + borderWidth / 2f, gradientRect.Top - borderWidth / 2f), new global::ElvaRo.RenderingDefinitions.PointFloat(gradientRect.Right + borderWidth / 2f, gradientRect.Top - borderWidth / 2f), new global::ElvaRo.RenderingDefinitions.PointFloat(gradientRect.Right + borderWidth / 2f, gradientRect.Bottom + borderWidth / 2f), new global::ElvaRo.RenderingDefinitions.PointFloat(gradientRect.Left - borderWidth / 2f, gradientRect.Bottom + borderWidth / 2f), new global::ElvaRo.RenderingDefinitions.PointFloat(gradientRect.Right + borderWidth / 2f, gradientRect.Bottom + borderWidth / 2f), new global::ElvaRo.RenderingDefinitions.PointFloat(gradientRect.Left - borderWidth / 2f, gradientRect.Bottom + borderWidth / 2f), new global::ElvaRo.RenderingDefinitions.PointFloat(gradientRect.Left - borderWidth / 2f, gradientRect.Top - borderWidth / 2f)}, true, borderLine, false), true);
                        m_rdGDI.SetClipRect(oldClip);
                    }
                    borderLine.Dispose();
                }
                return;
            }
            if (stepFill != null)
                stepFill.Dispose();
            // Fill for the first cell (step 0).
            stepFill = CreateScaleCellFill(fillStyle, palette, steps, color, 0, true, false);
            // A cell is painted only where it meets the legend box; offsets still advance for
            // clipped cells, so later cells keep their positions.
            RectangleRD clipRect = stepRect;
            if (AltLegendBoxXY_CalcIntersectedRect(legendBox, ref clipRect, true))
            {
                RectangleRD oldView = m_viewXY.m_drawRoundGraphRectInside;
                // m_viewXY.analy is swapped for the step's clip rectangle, truncated to whole
                // pixels, only while FillScaleCellGDI fills the step. It is restored before anything else
                // draws.
                m_viewXY.m_drawRoundGraphRectInside = new RectangleRD((float)((int)clipRect.X), (float)((int)clipRect.Y), (float)((int)clipRect.Width), (float)((int)clipRect.Height));
                // The step rectangle is passed for both rectangle parameters of FillScaleCellGDI.
                FillScaleCellGDI(fillStyle, stepRect, stepFill, stepRect);
                m_viewXY.m_drawRoundGraphRectInside = oldView;
                RectangleRD oldClip = m_rdGDI.GetClipRect();
                m_rdGDI.SetClipRect(clipRect);
                // The overlay for step 0 spans the whole scale length, but the clip set just
                // before limits it to the first cell.
                amydk(series, left, top, gridWidth, gridHeight, (float)scaleSize, scaleThickness, steps, 0);
                m_rdGDI.SetClipRect(oldClip);
            }
            // Labels sit below the scale, separated by the gap plus twice the border width. With
            // top 50, gap 4, thickness 20 and border 1, labelTop is 76.
            int labelGap = surfaceLegend.m_iScaleBorderWidth * 2;
            // Index -1 formats the minimum value, and the label is centered on the scale's left
            // edge.
            labelText = ElvaRo.WPF.ChartingMVVM.Views.LegendBoxLayoutUtils.DimColorPaletteValueToLegendBoxString(series, palette, -1);
            labelRect = amxcp.Invoke(labelText, valueFont);
            float labelTop = (float)(top + gap + scaleThickness + labelGap);
            float labelLeft = (float)(left - labelRect.Width / 2f);
            // The label's rectangle is snapped to whole pixels for the overlap tests, while the
            // text itself is queued at the unrounded position.
            labelRect.Location = new global::ElvaRo.RenderingDefinitions.PointFloat((int)(labelLeft), (int)(labelTop));
            // The minimum label joins `labels` with a real rectangle, so any later boundary label
            // that overlaps it is dropped.
            if (palette.m_bShowMinValueLegendLabel)
            {
                labels.Add(new TextWithDimensions(labelText, labelRect, false));
                global::ElvaRo.RenderingDefinitions.BatchTextDrawItem minText = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(surfaceLegend, null, labelText, new global::ElvaRo.RenderingDefinitions.PointFloat(labelLeft, labelTop), valueFont, valueColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far, 0d, ref labels[labels.Count - 1].m_rectTextMeasured);
                minText.m_rectFTextMeasured = amxcp.Invoke(labelText, valueFont);
                texts.Add(minText);
            }
            // offsetX now points to the end of the first cell, where cell 1 begins.
            offsetX += stepWidth;
            float stepLeft = (float)(x + offsetX);
            // The first separator fills the last separatorWidth pixels of the first cell, in that
            // step's nominal color.
            if (0 < separatorWidth)
            {
                RectangleRD firstSeparator = new RectangleRD(stepLeft - separatorWidth, top, separatorWidth, scaleThickness);
                separatorRects.Add(firstSeparator);
                Fill firstSeparatorFill = new Fill(null);
                firstSeparatorFill.m_color = GetNominalColor(series, steps, 0);
                firstSeparatorFill.m_enumStyle = RectFillStyle.ColorOnly;
                firstSeparatorFill.m_enumGradientFillType = GradientFill.Solid;
                separatorFills.Add(firstSeparatorFill);
            }
            for (int step = 1; step < stepCount; step++)
            {
                stepRange = steps[step].m_dMaxValue - steps[step - 1].m_dMaxValue;
                // Worked carry: min 0, step maxima 1, 2 and 3, scaleSize 100. Each step is 33.33
                // pixels, so the widths come out 33, 33, 34 and the scale sums to 100.
                double stepSize = stepRange * scaleSize / valueRange;
                stepWidth = (int)stepSize;
                stepSize -= stepWidth;
                remainder += stepSize;
                if (1 <= remainder)
                {
                    stepWidth += 1;
                    remainder -= 1;
                }
                // stepLeft is this cell's left edge, which is also the boundary with the previous
                // step.
                stepLeft = (float)(x + offsetX);
                stepRect = new RectangleRD(stepLeft, top, stepWidth, scaleThickness);
                if (stepFill != null)
                    stepFill.Dispose();
                // The previous cell's fill is disposed before the next one is created, so only one
                // cell fill is alive at a time.
                stepFill = CreateScaleCellFill(fillStyle, palette, steps, color, step, true, false);
                clipRect = stepRect;
                if (AltLegendBoxXY_CalcIntersectedRect(legendBox, ref clipRect, true))
                {
                    RectangleRD oldView = m_viewXY.m_drawRoundGraphRectInside;
                    m_viewXY.m_drawRoundGraphRectInside = new RectangleRD((float)((int)clipRect.X), (float)((int)clipRect.Y), (float)((int)clipRect.Width), (float)((int)clipRect.Height));
                    FillScaleCellGDI(fillStyle, stepRect, stepFill, stepRect);
                    m_viewXY.m_drawRoundGraphRectInside = oldView;
                    RectangleRD oldClip = m_rdGDI.GetClipRect();
                    m_rdGDI.SetClipRect(clipRect);
                    // Each step's overlay is drawn inside the same clip as its cell.
                    amydk(series, stepLeft, top, gridWidth, gridHeight, stepWidth, scaleThickness, steps, step);
                    m_rdGDI.SetClipRect(oldClip);
                }
                // No separator follows the last cell, so its right edge stays against the border.
                if (0 < separatorWidth && step < stepCount - 1)
                {
                    RectangleRD separatorRect = new RectangleRD(stepLeft + stepWidth - separatorWidth, top, separatorWidth, scaleThickness);
                    separatorRects.Add(separatorRect);
                    Fill separatorFill = new Fill(null);
                    separatorFill.m_color = GetNominalColor(series, steps, step);
                    separatorFill.m_enumStyle = RectFillStyle.ColorOnly;
                    separatorFill.m_enumGradientFillType = GradientFill.Solid;
                    separatorFills.Add(separatorFill);
                }
                // The label at a cell's left edge shows the previous step's boundary value (index
                // step - 1), centered on that edge.
                labelText = ElvaRo.WPF.ChartingMVVM.Views.LegendBoxLayoutUtils.DimColorPaletteValueToLegendBoxString(series, palette, step - 1);
                labelRect = amxcp.Invoke(labelText, valueFont);
                labelLeft = (float)(stepLeft - labelRect.Width / 2f);
                labelRect.Location = new global::ElvaRo.RenderingDefinitions.PointFloat((int)(labelLeft), (int)(labelTop));
                // An inner boundary label is kept only if it overlaps no label already placed and
                // the previous step allows its label; otherwise that boundary has no label.
                if ((step < stepCount - 1) && (!AnyLabelIntersects(labels, labelRect)))
                {
                    if (steps[step - 1].m_bShowLegendLabel)
                    {
                        labels.Add(new TextWithDimensions(labelText, labelRect, false));
                        global::ElvaRo.RenderingDefinitions.BatchTextDrawItem stepText = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(surfaceLegend, null, labelText, new global::ElvaRo.RenderingDefinitions.PointFloat(labelLeft, labelTop), valueFont, valueColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far, 0d, ref labels[labels.Count - 1].m_rectTextMeasured);
                        stepText.m_rectFTextMeasured = amxcp.Invoke(labelText, valueFont);
                        texts.Add(stepText);
                    }
                }
                else
                    if (step == stepCount - 1)
                    {
                        // Reached for the last cell. Its left-boundary label is kept only when the
                        // last step's m_bShowLegendLabel is set, the label overlaps nothing placed
                        // so far, and it does not touch a maximum-value label assumed to start one
                        // cell width to its right.
                        string lastText = ElvaRo.WPF.ChartingMVVM.Views.LegendBoxLayoutUtils.DimColorPaletteValueToLegendBoxString(series, palette, stepCount - 1);
                        RectangleRD lastRect = amxcp.Invoke(lastText, valueFont);
                        lastRect.Location = new global::ElvaRo.RenderingDefinitions.PointFloat((int)(labelLeft + stepWidth), (int)(labelTop));
                        if (steps[stepCount - 1].m_bShowLegendLabel && (!AnyLabelIntersects(labels, labelRect)))
                        {
                            if (!AnyLabelIntersects(new List<TextWithDimensions>() { new TextWithDimensions(labelText, labelRect, false) }, lastRect))
                            {
                                labels.Add(new TextWithDimensions(labelText, labelRect, false));
                                global::ElvaRo.RenderingDefinitions.BatchTextDrawItem stepText = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(surfaceLegend, null, labelText, new global::ElvaRo.RenderingDefinitions.PointFloat(labelLeft, labelTop), valueFont, valueColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far, 0d, ref labels[labels.Count - 1].m_rectTextMeasured);
                                stepText.m_rectFTextMeasured = amxcp.Invoke(labelText, valueFont);
                                texts.Add(stepText);
                            }
                        }
                    }
                // Cells are laid out back to back with no separator gap, because separators sit
                // inside the cells.
                offsetX += stepWidth;
            }
            // stepLeft is now the sum of the real cell widths, which can differ from scaleLength.
            stepLeft = (float)(x + offsetX);
            // The maximum label is centered on the scale's right end. It enters `labels` with an
            // empty rectangle, and no overlap test is run for it.
            if (steps[stepCount - 1].m_bShowLegendLabel)
            {
                labelText = ElvaRo.WPF.ChartingMVVM.Views.LegendBoxLayoutUtils.DimColorPaletteValueToLegendBoxString(series, palette, stepCount - 1);
                labelRect = amxcp.Invoke(labelText, valueFont);
                labels.Add(new TextWithDimensions(labelText, RectangleRD.Empty, false));
                global::ElvaRo.RenderingDefinitions.BatchTextDrawItem maxText = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(surfaceLegend, null, labelText, new global::ElvaRo.RenderingDefinitions.PointFloat((float)(stepLeft - labelRect.Width / 2f), (float)(y + offset.Y + gap + scaleThickness + labelGap)), valueFont, valueColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far, 0d, ref labels[labels.Count - 1].m_rectTextMeasured);
                maxText.m_rectFTextMeasured = amxcp.Invoke(labelText, valueFont);
                texts.Add(maxText);
            }
            // Separators are painted over the cells, clipped to the scale's intersection with the
            // legend box, and each separator fill is disposed right after use.
            RectangleRD scaleRect = new RectangleRD(left, top, scaleLength, scaleThickness);
            if (AltLegendBoxXY_CalcIntersectedRect(legendBox, ref scaleRect, true))
            {
                RectangleRD oldClip = m_rdGDI.GetClipRect();
                m_rdGDI.SetClipRect(scaleRect);
                separatorCount = separatorRects.Count;
                for (int index = 0; index < separatorCount; index++)
                {
                    FillRectangle(separatorRects[index], separatorFills[index], false);
                    separatorFills[index].Dispose();
                }
                m_rdGDI.SetClipRect(oldClip);
            }
            // The border is drawn through the middle of the border line, half a border width
            // outside the cells. Its right edge follows the summed cell widths, while its clip
            // uses scaleLength.
            float borderLeft = (float)(left - borderWidth / 2f);
            float borderTop = (float)(top - borderWidth / 2f);
            float borderRight = (float)(stepLeft + borderWidth / 2f);
            float borderBottom = (float)(top + scaleThickness + borderWidth / 2f);
            clipRect = new RectangleRD(left - borderWidth, top - borderWidth, scaleLength + borderWidth * 2f, scaleThickness + borderWidth * 2f);
            if (AltLegendBoxXY_CalcIntersectedRect(legendBox, ref clipRect, true))
            {
                borderLine.m_color = surfaceLegend.m_scaleBorderColor;
                borderLine.m_dWidth = borderWidth;
                borderLine.m_enumPattern = LinePattern.Solid;
                borderLine.m_enumAntiAliasing = LineAntialias.None;
                borderLine.m_lineState = global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
                RectangleRD oldClip = m_rdGDI.GetClipRect();
                m_rdGDI.SetClipRect(clipRect);
                // The top and bottom edges reach half a border width past the side edges at both
                // ends, which fills the corner squares left open by the vertical strokes.
                m_rdGDI.DrawPrimitive(m_rdGDI.CreateLine(new global::ElvaRo.RenderingDefinitions.PointFloat[]{new global::ElvaRo.RenderingDefinitions.PointFloat(borderLeft - borderWidth / 2f, borderTop), new global::ElvaRo.RenderingDefinitions.PointFloat(borderRight + borderWidth / 2f, borderTop), new global::ElvaRo.RenderingDefinitions.PointFloat(borderRight, borderTop), new global::ElvaRo.RenderingDefinitions.PointFloat(borderRight, borderBottom), new global::ElvaRo.RenderingDefinitions.PointFloat(borderLeft - borderWidth / 2f, borderBottom), new global::ElvaRo.RenderingDefinitions.PointFloat(borderRight + borderWidth / 2f, borderBottom), new global::ElvaRo.RenderingDefinitions.PointFloat(borderLeft, borderBottom), new global::ElvaRo.RenderingDefinitions.PointFloat(borderLeft, borderTop)}, true, borderLine, false), true);
                m_rdGDI.SetClipRect(oldClip);
            }
            // The last cell fill and the border line are released here once all drawing is done.
            if (stepFill != null)
                stepFill.Dispose();
            borderLine.Dispose();
        }
        #endregion

    }
}
