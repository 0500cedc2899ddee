/*
 * Lays out legend-box entries for chart series. mtvdh turns a cell's grid row and column, origin,
 * margin and scroll into coordinates for the checkbox, icon, text and cell, plus a title offset.
 * mtvdi and mtvdj take such offsets and place a series' multi-line title, either horizontally or
 * rotated 90 degrees, then store the title's bounding rectangle on the series. With the legend
 * visible they hand the scale to mtvdk or mtvdo and add units lines; the checkbox is then drawn by
 * mtvdr, or in mtvdj by mtvwd. Texts and labels are appended as pairs, and each label holds a ref
 * into the text entry added just before it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ElvaRo.WPF.ChartingMVVM
{
    #region LightningChart main class : Create, Initialize

    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Items in a cell are placed left to right: checkboxX, then iconX past mtxgo plus a gap of
        /// 4 when checkboxes show, then textX past mtxfz plus 4 when icons show and hideIcon is
        /// false. For example, originX 10, margin 2, column 1, columnWidth 100 and scrollX 0 give
        /// checkboxX 112, or 120 when muegx() is true. With mtxgo 12, iconX is then 136, and with
        /// mtxfz 16, textX is 156. titleOffset is written only when isScaleOnly is false.
        /// </summary>
        private static void mtvdh(ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase legendBox,
            int originX, int originY, int margin, int scrollX, int scrollY, int row, int column, int rowHeight, int columnWidth,
            int textHeight, bool isScaleOnly, bool hideIcon, out int textX, out int textY, out int checkboxX,
            out int checkboxY, out int iconX, out int checkboxCenterY, out int cellX, out int cellY, ref PointInt titleOffset)
        {
            bool showIcon = legendBox.m_bShowIcons && !hideIcon;
            checkboxX = originX + margin + column * columnWidth - scrollX;
            if (legendBox.muegx())
            {
                checkboxX += 8;
            }
            iconX = checkboxX;
            if (legendBox.m_bShowCheckboxes)
            {
                iconX += legendBox.mtxgo + 4;
            }
            textX = iconX;
            if (showIcon)
            {
                textX += legendBox.mtxfz + 4;
            }
            textY = originY + margin + row * rowHeight - scrollY + 1;
            // When a checkbox or icon shows and textHeight is below mtxgo, the text moves down by
            // the difference of their halves. For example, originY 20, margin 2, row 2, rowHeight
            // 30 and scrollY 0 give textY 83; with textHeight 8 and mtxgo 12 it becomes 83 + 6 - 4
            // = 85.
            if ((legendBox.m_bShowCheckboxes | showIcon) && textHeight < legendBox.mtxgo)
            {
                textY += legendBox.mtxgo / 2 - textHeight / 2;
            }
            if (isScaleOnly)
            {
                textY += 4;
            }
            // The checkbox is centred on the text line using textY before the final shift at the
            // end. With the numbers above, checkboxY is 85 + 4 - 6 = 83 and checkboxCenterY is 89.
            checkboxY = textY + textHeight / 2 - legendBox.mtxgo / 2;
            checkboxCenterY = checkboxY + legendBox.mtxgo / 2;
            // The cell corner ignores margin, checkbox and icon. It is only the scrolled grid
            // position.
            cellX = originX + column * columnWidth - scrollX;
            cellY = originY + row * rowHeight - scrollY;
            if (!isScaleOnly)
            {
                // Each branch makes the title's X relative to checkboxX. Y adds the
                // text-to-checkbox gap only when textHeight is below mtxgo. With the example
                // numbers and both items shown, titleOffset is (156 - 120, 85 - 83 + 2) = (36, 4).
                if (legendBox.m_bShowCheckboxes & showIcon)
                {
                    titleOffset = new PointInt(textX - checkboxX, textHeight < legendBox.mtxgo ? textY - checkboxY + margin : margin);
                }
                else if (legendBox.m_bShowCheckboxes && !showIcon)
                {
                    titleOffset = new PointInt(textX - checkboxX + 8, textHeight < legendBox.mtxgo ? textY - checkboxY + margin : margin);
                }
                else if (!legendBox.m_bShowCheckboxes & showIcon)
                {
                    // With icons but no checkboxes, X is built from margin and mtxfz rather than
                    // from textX, because checkboxX and iconX coincide here.
                    titleOffset = new PointInt(4 + margin + legendBox.mtxfz, margin);
                }
                else
                {
                    titleOffset = new PointInt(8, margin);
                }
                if (legendBox.muegx())
                {
                    titleOffset.X += 8;
                }
            }
            // This adds textHeight / 2 - 2 after checkboxY and titleOffset have already used the
            // earlier textY, so it must stay last. In the example it turns 85 into 87.
            textY += textHeight / 2 - 2;
        }

        /// <summary>
        /// Appends the title lines, units lines and checkbox for one series. It also writes the
        /// title's bounding rectangle to the series. When visible is false it returns before
        /// touching texts, labels or the series.
        /// </summary>
        private void mtvdi(int originX,
            int originY, object series, jjkol titleFont, int scaleSize, bool scaleFlag, int checkboxX, int checkboxY,
            bool extraFlag, bool visible, double scaleValue, ElvaRo.RenderingDefinitions.ColorRD fillColor,
            SurfaceFillStyle fillStyle, ElvaRo.WPF.ChartingMVVM.Titles.BorderedFilledTitle title,
            ElvaRo.WPF.ChartingMVVM.ValueRangePalette palette, string unitsText, int itemTop, int lineCount,
            ref PointInt titleOffset, ref PointInt scaleOffset, ref PointInt unitsOffset, List<jjktx> texts, List<jjkoa> labels,
            ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase legendBox)
        { 
            if (!visible)
            {
                return;
            }
            ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces legend = mtvdl(legendBox);
            string[] titleLines = title.m_strTitleText.Split('\n');
            jjkol unitsFont = legendBox.m_fontUnitsText;
            int valueTextHeight, lineHeight;
            ElvaRo.RenderingDefinitions.RectangleRD firstLineRect;
            ElvaRo.RenderingDefinitions.RectangleRD measured = mtuvd(jjkxj.mudtt(61454), legendBox.m_fontValueText);
            valueTextHeight = (int)measured.Height;
            firstLineRect = mtuvd(titleLines[0], titleFont);
            lineHeight = (int)(firstLineRect.Height);
            // The title is bottom-aligned within lineCount rows. lineCount 3 with a two-line title
            // gives firstLine 1, so the lines land in rows 1 and 2.
            int firstLine = lineCount - titleLines.Length;
            // The colour starts as the series colour from mtvec, or mtxfu. It switches to mtxfr
            // when the item is IdleOver and m_bHighlightSeriesWhenMouseOverTitle is set, or when
            // IsHighlighted() is true.
            ElvaRo.RenderingDefinitions.ColorRD titleColor = legendBox.m_bUseSeriesTitlesColors ? mtvec(series, legendBox.mtxfu) : legendBox.mtxfu;
            // The three type branches repeat the same highlight test. For these types,
            // valueTextHeight becomes 0 when jjkvl.mtxjw returns false for the palette, which
            // removes the half-height offset from the units lines.
            if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase)
            {
                ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase intensitySeries = series as ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase;
                if (((intensitySeries.mtwlw == UserInteractiveObject.InteractionState.IdleOver) &&
                    legendBox.m_bHighlightSeriesWhenMouseOverTitle) || (intensitySeries.IsHighlighted()))
                {
                    titleColor = legendBox.mtxfr;
                }
                if (!jjkvl.mtxjw(intensitySeries.m_palette))
                {
                    valueTextHeight = 0;
                }
            }
            else if (series is ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase)
            {
                ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase surfaceSeries = series as ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase;
                if (((surfaceSeries.mtwlw == UserInteractiveObject.InteractionState.IdleOver) &&
                    legendBox.m_bHighlightSeriesWhenMouseOverTitle) || (surfaceSeries.IsHighlighted()))
                {
                    titleColor = legendBox.mtxfr;
                }
                if (!jjkvl.mtxjw(surfaceSeries.m_palette))
                {
                    valueTextHeight = 0;
                }
            }
            else if (series is ElvaRo.WPF.ChartingMVVM.Views.ViewRound.RoundItemBase)
            {
                ElvaRo.WPF.ChartingMVVM.Views.ViewRound.RoundItemBase roundItem = series as ElvaRo.WPF.ChartingMVVM.Views.ViewRound.RoundItemBase;
                if (((roundItem.mtwlw == UserInteractiveObject.InteractionState.IdleOver) &&
                    legendBox.m_bHighlightSeriesWhenMouseOverTitle) || (roundItem.IsHighlighted()))
                {
                    titleColor = legendBox.mtxfr;
                }
                if (!jjkvl.mtxjw(roundItem.m_palette))
                {
                    valueTextHeight = 0;
                }
            }
            int boundsX, boundsY, boundsWidth, boundsHeight;
            boundsX = boundsY = boundsWidth = boundsHeight = 0;

            // Horizontal layout is used when the legend is hidden or its title position is Top;
            // otherwise titles are rotated. Each line is checked against the legend box by mtvtb.
            // Lines for which it returns false add no text, no label and no bounds.
            if (!legend.m_bVisible || (legend.m_bVisible && legend.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top))
            {
                boundsX = originX + titleOffset.X;
                boundsY = originY + firstLine * lineHeight + titleOffset.Y;
                for (int lineIndex = 0; lineIndex < titleLines.Length; ++lineIndex)
                {
                    string line = titleLines[lineIndex];
                    ElvaRo.RenderingDefinitions.RectangleRD lineRect = mtuvd(line, titleFont);
                    ElvaRo.RenderingDefinitions.RectangleRD clipRect = new ElvaRo.RenderingDefinitions.RectangleRD(boundsX, boundsY, lineRect.Width, lineRect.Height);
                    if (mtvtb(legendBox, ref clipRect, false))
                    {
                        if (clipRect.Width < lineRect.Width)
                        {
                            mtvsz(ref line, titleFont, mtuvd, ref clipRect, boundsX);
                        }
                        // The text entry must be added before its label, because the label takes a
                        // ref to mtsnr of the last entry in texts.
                        texts.Add(new jjktx(line, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                        labels.Add(new jjkoa(legend, null, line, new ElvaRo.RenderingDefinitions.PointFloat(
                            originX + titleOffset.X, originY + (lineIndex + firstLine) * lineHeight + titleOffset.Y), titleFont, titleColor, jjkmq.mtrvx, jjkmq.mtrvx, 0.0f, ref texts[texts.Count - 1].mtsnr));
                        // Height grows by one lineHeight per kept line, and width becomes that of
                        // the widest kept line.
                        boundsHeight += lineHeight;
                        measured = mtuvd(line, titleFont);
                        int lineWidth = (int)(measured.Width);
                        if (boundsWidth < lineWidth)
                        {
                            boundsWidth = lineWidth;
                        }
                    }
                }
            }
            else
            {                 
                // Only in the rotated layout does checkboxY move down when scaleSize exceeds
                // legend.m_iScaleSizeDim1. For example, 30 against 20 moves it down by 10.
                if (legend.m_iScaleSizeDim1 < scaleSize)
                {
                    checkboxY += scaleSize - legend.m_iScaleSizeDim1;
                }
                // Rotated lines step along X, one lineHeight per line, starting half a line back.
                // With firstLine 1 and lineHeight 14, boundsX is originX + 14 + titleOffset.X - 7.
                boundsX = originX + firstLine * lineHeight + titleOffset.X - lineHeight/2;
                boundsY = originY + titleOffset.Y;
                for (Int32 lineIndex = 0; lineIndex < titleLines.Length; ++lineIndex)
                {
                    String line = titleLines[lineIndex];
                    texts.Add(new jjktx(line, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                    // Rotated labels use a 90-degree angle and jjkmq.mtrvw as their second
                    // alignment, where the horizontal labels use mtrvx twice.
                    labels.Add(new jjkoa(legend, null, line, new ElvaRo.RenderingDefinitions.PointFloat(
                        originX + (lineIndex + firstLine) * lineHeight + titleOffset.X - lineHeight/2, originY + titleOffset.Y), titleFont, titleColor, jjkmq.mtrvx, jjkmq.mtrvw, 90.0f, ref texts[texts.Count - 1].mtsnr));
                    ElvaRo.RenderingDefinitions.RectangleRD lineRect = mtuvd(line, titleFont);
                    // In the rotated layout the axes swap: width sums the line heights and height
                    // is the longest line width. No clipping through mtvtb is applied here.
                    boundsWidth += (int)lineRect.Height;
                    Int32 lineWidth = (Int32)lineRect.Width;
                    if (boundsHeight < lineWidth)
                    {
                        boundsHeight = lineWidth;
                    }
                }
                // Subtracting the height makes the rectangle span upward from originY +
                // titleOffset.Y.
                boundsY -= boundsHeight;
            }
            // The rectangle goes to mtyio.mtxki only for these three types; any other series
            // object gets no bounds.
            if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY)
            {
                (series as ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY).mtyio.mtxki = 
                    new ElvaRo.RenderingDefinitions.RectangleRD(boundsX, boundsY, boundsWidth, boundsHeight);
            }
            else if (series is ElvaRo.WPF.ChartingMVVM.Series3D.SeriesBase3D)
            {
                (series as ElvaRo.WPF.ChartingMVVM.Series3D.SeriesBase3D).mtyio.mtxki =
                    new ElvaRo.RenderingDefinitions.RectangleRD(boundsX, boundsY, boundsWidth, boundsHeight);
            }
            else if (series is ElvaRo.WPF.ChartingMVVM.Views.ViewRound.RoundItemBase)
            {
                (series as ElvaRo.WPF.ChartingMVVM.Views.ViewRound.RoundItemBase).mtyio.mtxki =
                    new ElvaRo.RenderingDefinitions.RectangleRD(boundsX, boundsY, boundsWidth, boundsHeight);
            }
            if (((object)legend != null) &&
                legend.m_bVisible)
            {
                // With the legend visible, the scale entries come from mtvdk before the units
                // lines are appended.
                mtvdk(originX,
                    originY, itemTop, series, scaleFlag, scaleValue, fillColor, fillStyle, palette, legendBox, scaleOffset, texts, labels);
                if (!String.IsNullOrEmpty(unitsText))
                {
                    String[] unitLines = unitsText.Split('\n');
                    ElvaRo.RenderingDefinitions.RectangleRD unitRect = mtuvd(unitLines[0], unitsFont);
                    Int32 unitLineHeight = (Int32)unitRect.Height;
                    Int32 unitX = unitsOffset.X;
                    // Units lines start at unitsOffset plus itemTop plus half of valueTextHeight,
                    // and each following line moves down by the first line's height.
                    Int32 unitY = unitsOffset.Y + itemTop + valueTextHeight / 2;
                    for (Int32 unitIndex = 0; unitIndex < unitLines.Length; ++unitIndex)
                    {
                        String unitLine = unitLines[unitIndex];
                        texts.Add(new jjktx(unitLine, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                        labels.Add(new jjkoa(legend, null, unitLine, new ElvaRo.RenderingDefinitions.PointFloat(originX + unitX, originY + unitY), unitsFont, legendBox.mtxfw, jjkmq.mtrvx, jjkmq.mtrvx, 0.0f, ref texts[texts.Count - 1].mtsnr));
                        unitY += unitLineHeight;
                    }
                }
            }
            if (legendBox.m_bShowCheckboxes)
            {
                mtvdr(series, checkboxX, checkboxY, itemTop, legendBox);
            }
        }

        /// <summary>
        /// Follows the same steps as mtvdi, with some differences. It has no value-text offset and
        /// no half-line shift in the rotated X. Width is taken from the clip rectangle, the scale
        /// comes from mtvdo, and units stack upward. useCheckbox chooses between mtvdr and mtvwd.
        /// </summary>
        private void mtvdj(int originX, int originY, int checkboxX, int checkboxY, object series,
            jjkol titleFont, bool extraFlag, bool visible, double scaleValue, ElvaRo.RenderingDefinitions.ColorRD fillColor, SurfaceFillStyle fillStyle, ElvaRo.WPF.ChartingMVVM.Titles.BorderedFilledTitle title,
            ElvaRo.WPF.ChartingMVVM.ValueRangePalette palette, String unitsText, Int32 itemTop, Int32 lineCount, ref PointInt titleOffset, ref PointInt scaleOffset, ref PointInt unitsOffset, List<jjktx> texts, List<jjkoa> labels, ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase legendBox, bool useCheckbox)
        {
            if (!visible)
            {
                return;
            }
            ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces legend = mtvdl(legendBox);
            String[] titleLines = title.m_strTitleText.Split('\n');
            jjkol unitsFont = legendBox.m_fontUnitsText;
            // The first title line's height is the step used for every line, in both the
            // horizontal and the rotated layout.
            int lineHeight = (int)mtuvd(titleLines[0], titleFont).Height;
            int firstLine = lineCount - titleLines.Length;
            ElvaRo.RenderingDefinitions.ColorRD titleColor = legendBox.m_bUseSeriesTitlesColors ? mtvec(series, legendBox.mtxfu) : legendBox.mtxfu;
            if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase)
            {
                ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase intensitySeries = series as ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase;
                if (((intensitySeries.mtwlw == UserInteractiveObject.InteractionState.IdleOver) &&
                    legendBox.m_bHighlightSeriesWhenMouseOverTitle) || (intensitySeries.IsHighlighted()))
                {
                    titleColor = legendBox.mtxfr;
                }
            }
            else if (series is ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase)
            {
                ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase surfaceSeries = series as ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase;
                if (((surfaceSeries.mtwlw == UserInteractiveObject.InteractionState.IdleOver) &&
                    legendBox.m_bHighlightSeriesWhenMouseOverTitle) || (surfaceSeries.IsHighlighted()))
                {
                    titleColor = legendBox.mtxfr;
                }
            }
            else if (series is ElvaRo.WPF.ChartingMVVM.Views.ViewRound.RoundItemBase)
            {
                ElvaRo.WPF.ChartingMVVM.Views.ViewRound.RoundItemBase roundItem = series as ElvaRo.WPF.ChartingMVVM.Views.ViewRound.RoundItemBase;
                if (((roundItem.mtwlw == UserInteractiveObject.InteractionState.IdleOver) &&
                    legendBox.m_bHighlightSeriesWhenMouseOverTitle) || (roundItem.IsHighlighted()))
                {
                    titleColor = legendBox.mtxfr;
                }
            }
            int boundsX, boundsY, boundsWidth, boundsHeight;
            boundsX = boundsY = boundsWidth = boundsHeight = 0;
            if (!legend.m_bVisible || (legend.m_bVisible && legend.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top))
            {
                boundsX = originX + titleOffset.X;
                boundsY = originY + firstLine * lineHeight + titleOffset.Y;

                for (int lineIndex = 0; lineIndex < titleLines.Length; ++lineIndex)
                {
                    String line = titleLines[lineIndex];
                    ElvaRo.RenderingDefinitions.RectangleRD lineRect = mtuvd(line, titleFont);
                    ElvaRo.RenderingDefinitions.RectangleRD clipRect = new ElvaRo.RenderingDefinitions.RectangleRD(boundsX, boundsY, lineRect.Width, lineRect.Height);
                    if (mtvtb(legendBox, ref clipRect, false))
                    {
                        if (clipRect.Width < lineRect.Width)
                        {
                            mtvsz(ref line, titleFont, mtuvd, ref clipRect, boundsX);
                        }
                        texts.Add(new jjktx(line, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                        labels.Add(new jjkoa(legend, null, line, new ElvaRo.RenderingDefinitions.PointFloat(
                            originX + titleOffset.X, originY + (lineIndex + firstLine) * lineHeight + titleOffset.Y), titleFont, titleColor, jjkmq.mtrvx, jjkmq.mtrvx, 0.0f, ref texts[texts.Count - 1].mtsnr));
                        boundsHeight += lineHeight;
                        // Width is taken from the clip rectangle left by mtvtb and mtvsz instead
                        // of measuring the line again.
                        int lineWidth = (int)clipRect.Width;
                        if (boundsWidth < lineWidth)
                        {
                            boundsWidth = lineWidth;
                        }
                    }
                }
            }
            else
            {
                // The rotated layout here starts at firstLine * lineHeight with no half-line
                // shift, and checkboxY is not adjusted by scale size.
                boundsX = originX + firstLine * lineHeight + titleOffset.X;
                boundsY = originY + titleOffset.Y;
                for (int lineIndex = 0; lineIndex < titleLines.Length; ++lineIndex)
                {
                    String line = titleLines[lineIndex];
                    texts.Add(new jjktx(line, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                    labels.Add(new jjkoa(legend, null, line, new ElvaRo.RenderingDefinitions.PointFloat(
                        originX + (lineIndex + firstLine) * lineHeight + titleOffset.X, originY + titleOffset.Y), titleFont, titleColor, jjkmq.mtrvx, jjkmq.mtrvw, 90.0f, ref texts[texts.Count - 1].mtsnr));
                    ElvaRo.RenderingDefinitions.RectangleRD lineRect = mtuvd(line, titleFont);
                    boundsWidth += (int)lineRect.Height;
                    Int32 lineWidth = (Int32)lineRect.Width;
                    if (boundsHeight < lineWidth)
                    {
                        boundsHeight = lineWidth;
                    }
                }
                boundsY -= boundsHeight;
            }
            if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY)
            {
                (series as ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY).mtyio.mtxki = 
                    new ElvaRo.RenderingDefinitions.RectangleRD(boundsX, boundsY, boundsWidth, boundsHeight);
            }
            else if (series is ElvaRo.WPF.ChartingMVVM.Series3D.SeriesBase3D)
            {
                (series as ElvaRo.WPF.ChartingMVVM.Series3D.SeriesBase3D).mtyio.mtxki =
                    new ElvaRo.RenderingDefinitions.RectangleRD(boundsX, boundsY, boundsWidth, boundsHeight);
            }
            else if (series is ElvaRo.WPF.ChartingMVVM.Views.ViewRound.RoundItemBase)
            {
                (series as ElvaRo.WPF.ChartingMVVM.Views.ViewRound.RoundItemBase).mtyio.mtxki =
                    new ElvaRo.RenderingDefinitions.RectangleRD(boundsX, boundsY, boundsWidth, boundsHeight);
            }

            if (((object)legend != null) &&
                legend.m_bVisible)
            {
                mtvdo(originX, originY, itemTop, series, scaleValue, fillColor, fillStyle, palette, legendBox, scaleOffset, texts, labels, useCheckbox);
                if (!string.IsNullOrEmpty(unitsText))
                {
                    string[] unitLines = unitsText.Split('\n');
                    int unitX = unitsOffset.X;
                    // The units anchor is unitsOffset.Y alone, without itemTop or a value-text
                    // offset.
                    int unitY = unitsOffset.Y;
                    int unitLineHeight = (int)mtuvd(unitLines[0], unitsFont).Height;
                    for (int unitIndex = 0; unitIndex < unitLines.Length; unitIndex++)
                    {
                        // Lines are read last to first while unitY decreases. For "m\ns", "s" sits
                        // at unitY and "m" one line above it, so the block ends at the anchor and
                        // still reads top to bottom.
                        string unitLine = unitLines[unitLines.Length - unitIndex - 1];
                        texts.Add(new jjktx(unitLine, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                        labels.Add(new jjkoa(legend, null, unitLine, new ElvaRo.RenderingDefinitions.PointFloat(originX + unitX, originY + unitY), unitsFont, legendBox.mtxfw, jjkmq.mtrvx, jjkmq.mtrvx, 0.0f, ref texts[texts.Count - 1].mtsnr));
                        unitY -= unitLineHeight;
                    }
                }
            }
            // Both paths receive the same series, coordinates, itemTop and legend box; only the
            // method called differs.
            if (useCheckbox)
            {
                mtvdr(series, checkboxX, checkboxY, itemTop, legendBox);
            }
            else
            {
                mtvwd(series, checkboxX, checkboxY, itemTop, legendBox);
            }
        }
    }
    #endregion
}
