/*
 * Computes where each legend-box element sits and queues the title text of surface, intensity and
 * round series in the chart control. CalculateLegendItemLayout is a static helper that turns a
 * grid row and column, scroll amounts and box settings into pixel positions for the checkbox,
 * icon, text and cell, plus a text offset. AddSurfaceTitle and AddSurfaceTitleCompact split a
 * series title into lines and choose its colour. They append each line as a LegendText entry
 * followed by a BatchTextDrawItem bound to that entry's m_rectTextMeasured, and store the title's
 * bounding rectangle on the series' legend-box object. They then draw the scale, the subtitle
 * lines and the checkbox. The texts and drawItems lists are shared across calls, so each draw item
 * must be added right after its own text entry.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Series3D;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewRound;
using ElvaRo.WPF.Charting.Titles;
// The legend text entry is the core's TextWithDimensions (same 3-argument ctor: text, rectangle, category flag).
using LegendText = ElvaRo.RenderingDefinitions.TextWithDimensions;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        private static void CalculateLegendItemLayout(LegendBoxBase legendBox, int left, int top, int margin, int scrollX, int scrollY, int rowIndex, int columnIndex, int rowHeight, int columnWidth, int textHeight, bool isTitle, bool hideIcons, out int textX, out int textY, out int checkboxX, out int checkboxY, out int iconX, out int iconY, out int cellX, out int cellY, ref PointInt textOffset)
        {
            // Every later branch tests showIcons rather than m_bShowIcons, so hideIcons suppresses
            // icon spacing and icon-based offsets for this item.
            bool showIcons = legendBox.m_bShowIcons && !hideIcons;

            // The horizontal chain runs checkbox, then icon, then text. For example, left 10,
            // margin 5, column 2 of width 100 and no scroll gives checkboxX 215. A categorized box
            // makes that 223, a 16 pixel checkbox puts iconX at 243, and a 20 pixel icon puts
            // textX at 267.
            checkboxX = left + margin + columnIndex * columnWidth - scrollX;
            if (legendBox.IsCategorized())
            {
                // Categorized boxes push the whole row 8 pixels right; textOffset gets the same
                // shift further down so the two stay in step.
                checkboxX += 8;
            }

            iconX = checkboxX;
            if (legendBox.m_bShowCheckboxes)
            {
                // The checkbox slot is sized by m_iCheckBoxSize plus a 4 pixel gap,
                // e.g. 16 + 4 puts the icon 20 pixels right of the checkbox.
                iconX += legendBox.m_iCheckBoxSize + 4;
            }

            textX = iconX;
            if (showIcons)
            {
                // The icon slot is the icon width plus the same 4 pixel gap used after the
                // checkbox.
                textX += legendBox.m_iIconWidth + 4;
            }

            // Text vertical position = top border + top margin + (row size * row index) - scroll amount + 1 pixel
            textY = top + margin + rowIndex * rowHeight - scrollY + 1;
            // If checkboxes or icons are present and font is too small for icons, center vertically
            if ((legendBox.m_bShowCheckboxes || showIcons) && textHeight < legendBox.m_iCheckBoxSize)
            {
                // Integer halves are used. With a 16 pixel checkbox and 10 pixel text, textY moves
                // down 8 - 5 = 3.
                textY += (legendBox.m_iCheckBoxSize / 2 - textHeight / 2);
            }
            if (isTitle)
            {
                // Title rows get an extra 4 pixels of top spacing, applied before the checkbox and
                // icon rows are derived from textY.
                textY += 4;
            }
            // This centres the checkbox on the text's vertical middle. iconY is the checkbox's
            // vertical centre line rather than its top.
            checkboxY = textY + textHeight / 2 - legendBox.m_iCheckBoxSize / 2;
            iconY = checkboxY + legendBox.m_iCheckBoxSize / 2;
            // The cell origin leaves out the margin and the categorized shift, so it is the raw
            // top-left corner of the grid cell after scrolling.
            cellX = left + columnIndex * columnWidth - scrollX;
            cellY = top + rowIndex * rowHeight - scrollY;

            // In Titles nothing is shown before the texts, only an alignment.
            if (!isTitle)
            {
                // The offset cases use textY before the final shift at the end of the method. With
                // 10 pixel text and a 16 pixel checkbox, textY - checkboxY is 3, so Y becomes 3 +
                // margin; taller text uses just margin.
                if (legendBox.m_bShowCheckboxes && showIcons)
                {
                    textOffset = new PointInt(textX - checkboxX, textHeight < legendBox.m_iCheckBoxSize ? textY - checkboxY + margin : margin);
                }
                else if (legendBox.m_bShowCheckboxes && !showIcons)
                {
                    // With checkboxes but no icons, the X offset is the checkbox-to-text distance
                    // plus a further 8 pixels.
                    textOffset = new PointInt(textX - checkboxX + 8, textHeight < legendBox.m_iCheckBoxSize ? textY - checkboxY + margin : margin);
                }
                else if (!legendBox.m_bShowCheckboxes && showIcons)
                {
                    // With icons only, the offset is built from the icon width and margin rather
                    // than from the computed positions.
                    textOffset = new PointInt(4 + margin + legendBox.m_iIconWidth, margin);
                }
                else
                {
                    textOffset = new PointInt(8, margin);
                }
                if (legendBox.IsCategorized())
                {
                    // This mirrors the 8 pixel categorized shift applied to checkboxX, so the
                    // offset and the row move together.
                    textOffset.X += 8;
                }
            }

            // Text vertical position = top border + top margin + (row size * row index) - scroll amount + row vertical center(because different sizes of icons and text) - 2 pixel
            textY += (textHeight / 2 - 2);
        }

        private void AddSurfaceTitle(int x, int y, object series, global::ElvaRo.RenderingDefinitions.SharedFont font, int scaleSize, bool scaleFlag, int checkboxX, int checkboxY, bool titleFlag, bool visible, double scaleValue, ColorRD scaleColor, SurfaceFillStyle fillStyle, BorderedFilledTitle title, ValueRangePalette palette, string subTitle, int scaleTop, int titleEndRow, ref PointInt titleOffset, ref PointInt scaleOffset, ref PointInt subTitleOffset, List<LegendText> texts, List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> drawItems, LegendBoxBase legendBox)
        {
            // Hidden titles add no texts or draw items, record no rectangle and draw no scale or
            // checkbox.
            if (!visible)
            {
                return;
            }

            // lbs.m_bVisible decides both the title orientation and whether a scale and subtitle
            // are drawn.
            LegendBoxSurfaces lbs = GetLegendBoxScale(legendBox);

            // Splitting always yields at least one element, even for an empty title, so
            // strLInes[0] below exists.
            string[] strLInes = title.m_strTitleText.Split('\n');

            // The units-text font is used only for the subtitle lines further down.
            var tiFont = legendBox.m_fontUnitsText;

            // Calculate size needed for title + subtitle
            var bounds2 = rbjbe.Invoke((int.MaxValue - 4096).ToString(), legendBox.m_fontValueText);
            int iHeight = (int)bounds2.Height;


            // The first line's height in the title font is the row step for every title line.
            var tiSize = rbjbe.Invoke(strLInes[0], font);
            int iCharHgt = (int)tiSize.Height;
            // Titles end at titleEndRow and grow upward. For example, titleEndRow 3 with two lines
            // gives nTitlePos 1, so the lines sit in rows 1 and 2.
            int nTitlePos = titleEndRow - strLInes.Length;

            // The base colour is either the series' own title colour or the box-wide one. Any of
            // the three series kinds below may replace it with the highlight colour.
            ColorRD colTi = legendBox.m_bUseSeriesTitlesColors ? GetSeriesTitleColor(series, legendBox.m_colorSeriesTitle) : legendBox.m_colorSeriesTitle;
            if (series is IntensitySeriesBase)
            {
                var surface = series as IntensitySeriesBase;
                // && binds tighter than ||, so an explicitly highlighted series always uses the
                // highlight colour, while hover needs m_bHighlightSeriesWhenMouseOverTitle as
                // well.
                if (surface.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle || surface.IsHighlighted())
                    colTi = legendBox.m_colorHighlightSeriesTitle;

                // When this check on the palette fails, iHeight drops to zero and the subtitle is
                // not offset by the value-text height.
                if (!taweo.rbllz(surface.m_palette))
                {
                    iHeight = 0;
                }
            }

            else if (series is SurfaceSeries3DBase)
            {
                var surface = series as SurfaceSeries3DBase;
                if (surface.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle || surface.IsHighlighted())
                    colTi = legendBox.m_colorHighlightSeriesTitle;

                if (!taweo.rbllz(surface.m_palette))
                {
                    iHeight = 0;
                }
            }
            else if (series is RoundItemBase)
            {
                var item = series as RoundItemBase;
                if (item.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle || item.IsHighlighted())
                    colTi = legendBox.m_colorHighlightSeriesTitle;

                if (!taweo.rbllz(item.m_palette))
                {
                    iHeight = 0;
                }
            }
            else
            {
            }

            // These accumulate the title's bounding rectangle. They stay zero if no line survives
            // clipping.
            int iTitleLeft = 0;
            int iTitleTop = 0;
            int iTitleWidth = 0;
            int iTitleHeight = 0;
            // Titles are laid out horizontally when the scale is hidden or the title position is
            // Top; otherwise each line is rotated 90 degrees.
            if (!lbs.m_bVisible || (lbs.m_bVisible && lbs.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top))
            {
                iTitleLeft = x + titleOffset.X;
                // The rectangle's top is the first line's row. Each line is then placed at its own
                // row via i + nTitlePos.
                iTitleTop = y + (nTitlePos) * iCharHgt + titleOffset.Y;

                for (int i = 0; i < strLInes.Length; i++)
                {
                    var sl = strLInes[i];
                    var bounds = rbjbe.Invoke(sl, font);
                    RectangleRD measureBounds = new RectangleRD(iTitleLeft, iTitleTop, bounds.Width, bounds.Height);
                    // Get total size with affecting legendbox settings.
                    if (ClipToLegendContent(legendBox, ref measureBounds, false))
                    {
                        // Must clip the text
                        if (measureBounds.Width < bounds.Width)
                            TruncateTextToFit(ref sl, font, rbjbe, ref measureBounds, iTitleLeft);

                        // Only lines accepted by ClipToLegendContent are queued and counted;
                        // rejected lines add nothing to the lists or the rectangle. The text entry
                        // is added first so the draw item can bind to its measured-rectangle
                        // field.
                        texts.Add(new LegendText(sl, RectangleRD.Empty, false));

                        drawItems.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(lbs, null, sl, new ElvaRo.RenderingDefinitions.PointFloat(x + titleOffset.X, y + (i + nTitlePos) * iCharHgt + titleOffset.Y), font, colTi, ElvaRo.RenderingDefinitions.Alignment.Near, ElvaRo.RenderingDefinitions.Alignment.Near, 0, ref texts[texts.Count - 1].m_rectTextMeasured));
                        iTitleHeight += iCharHgt;
                        // Re-measuring the possibly truncated line makes the recorded width match
                        // what is actually drawn.
                        bounds2 = rbjbe.Invoke(sl, font);
                        int iTmp = (int)bounds2.Width;
                        if (iTitleWidth < iTmp)
                            iTitleWidth = iTmp;
                    }
                }
            }
            else
            {
                // When the scale's first dimension is shorter than scaleSize, the checkbox moves
                // down by the difference. For example, 100 and 80 gives +20. This only changes the
                // local checkboxY passed on below.
                if (lbs.m_iScaleSizeDim1 < scaleSize)
                {
                    checkboxY += scaleSize - lbs.m_iScaleSizeDim1;
                }
                // In rotated mode each line becomes a column one character height wide, shifted
                // left by half a character height.
                iTitleLeft = x + nTitlePos * iCharHgt + titleOffset.X - iCharHgt/2;
                iTitleTop = y + titleOffset.Y;
                for (int i = 0; i < strLInes.Length; i++)
                {
                    var sl = strLInes[i];
                    texts.Add(new LegendText(sl, RectangleRD.Empty, false));
                    // The 90 degree angle and Far vertical alignment must match the rectangle
                    // arithmetic that follows.
                    drawItems.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(lbs, null, sl, new ElvaRo.RenderingDefinitions.PointFloat(x + (i + nTitlePos) * iCharHgt + titleOffset.X - iCharHgt / 2, y + titleOffset.Y), font, colTi, ElvaRo.RenderingDefinitions.Alignment.Near, ElvaRo.RenderingDefinitions.Alignment.Far, 90, ref texts[texts.Count - 1].m_rectTextMeasured));
                    var bounds = rbjbe.Invoke(sl, font);
                    // With rotated text, line heights add up to the width and the longest line's
                    // length becomes the height.
                    iTitleWidth += (int)bounds.Height;
                    int iTmp = (int)bounds.Width;
                    if (iTitleHeight < iTmp)
                        iTitleHeight = iTmp;
                }
                // The recorded rectangle ends at the title's y position rather than starting
                // there.
                iTitleTop -= iTitleHeight;
            }

            // Only these three series kinds receive the title rectangle; any other object gets
            // none.
            if (series is SeriesXY.SeriesBaseXY)
            {
                (series as SeriesXY.SeriesBaseXY).m_legendBoxObject.m_rectLegendBoxTitleText = new RectangleRD(iTitleLeft, iTitleTop, iTitleWidth, iTitleHeight);
            }
            else if (series is SeriesBase3D)
            {
                (series as SeriesBase3D).m_legendBoxObject.m_rectLegendBoxTitleText = new RectangleRD(iTitleLeft, iTitleTop, iTitleWidth, iTitleHeight);
            }
            else if (series is RoundItemBase)
            {
                (series as RoundItemBase).m_legendBoxObject.m_rectLegendBoxTitleText = new RectangleRD(iTitleLeft, iTitleTop, iTitleWidth, iTitleHeight);
            }

            // The scale is queued before the subtitle, so their draw items follow the title items
            // in that order in the shared lists.
            if (lbs != null && lbs.m_bVisible)
            {
                DrawLegendBoxVerticalScaleGDI(x, y, scaleTop, series, scaleFlag, scaleValue, scaleColor, fillStyle, palette, legendBox, scaleOffset, texts, drawItems);

                if (!string.IsNullOrEmpty(subTitle))
                {
                    var subL = subTitle.Split('\n');
                    var lineBounds = rbjbe.Invoke(subL[0], tiFont);
                    int lineHeight = (int)lineBounds.Height;
                    int subX = subTitleOffset.X;
                    // The subtitle starts at scaleTop plus half of iHeight plus its offset; for
                    // example, iHeight 14 adds 7. Each further line steps down by the first line's
                    // height.
                    int subY = subTitleOffset.Y + scaleTop + iHeight / 2;
                    for (int i = 0; i < subL.Length; i++)
                    {
                        var sl = subL[i];
                        texts.Add(new LegendText(sl, RectangleRD.Empty, false));
                        drawItems.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(lbs, null, sl, new ElvaRo.RenderingDefinitions.PointFloat(x + (subX), y + subY), tiFont, legendBox.m_colorUnits, ElvaRo.RenderingDefinitions.Alignment.Near, ElvaRo.RenderingDefinitions.Alignment.Near, 0, ref texts[texts.Count - 1].m_rectTextMeasured));
                        subY += lineHeight;
                    }
                }
            }

            // The checkbox is drawn last, using checkboxY after any scale-size adjustment above.
            if (legendBox.m_bShowCheckboxes)
            {
                DrawCheckBoxForSurfaceSeriesOnLegendBoxGDI(series, checkboxX, checkboxY, scaleTop, legendBox);
            }
        }

        /// <summary>
        /// Compact variant of AddSurfaceTitle. The scale is drawn through DrawLegendBoxHorizontalScaleGDI,
        /// and useCheckbox picks the GDI checkbox (DrawCheckBoxForSurfaceSeriesOnLegendBoxGDI) or the render-device one (DrawLegendCheckBox).
        /// </summary>
        private void AddSurfaceTitleCompact(int x, int y, int checkboxX, int checkboxY, object series, global::ElvaRo.RenderingDefinitions.SharedFont font, bool scaleFlag, bool visible, double scaleValue, ColorRD scaleColor, SurfaceFillStyle fillStyle, BorderedFilledTitle title, ValueRangePalette palette, string subTitle, int scaleTop, int titleEndRow, ref PointInt titleOffset, ref PointInt scaleOffset, ref PointInt subTitleOffset, List<LegendText> texts, List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> drawItems, LegendBoxBase legendBox, bool useCheckbox)
        {
            // As in AddSurfaceTitle, a hidden title returns before anything is queued or drawn.
            if (!visible)
            {
                return;
            }

            LegendBoxSurfaces lbs = GetLegendBoxScale(legendBox);

            string[] strLInes = title.m_strTitleText.Split('\n');

            var tiFont = legendBox.m_fontUnitsText;
            var tiSize = rbjbe.Invoke(strLInes[0], font);
            int iCharHgt = (int)tiSize.Height;
            // Multi-line titles end at titleEndRow, exactly as in AddSurfaceTitle.
            int nTitlePos = titleEndRow - strLInes.Length;

            // The colour rule matches AddSurfaceTitle, but there is no palette check and no
            // value-text height here.
            ColorRD m_colorTitleText = legendBox.m_bUseSeriesTitlesColors ? GetSeriesTitleColor(series, legendBox.m_colorSeriesTitle) : legendBox.m_colorSeriesTitle;
            if (series is IntensitySeriesBase)
            {
                var surface = series as IntensitySeriesBase;
                if (surface.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle || surface.IsHighlighted())
                    m_colorTitleText = legendBox.m_colorHighlightSeriesTitle;
            }
            else if (series is SurfaceSeries3DBase)
            {
                var surface = series as SurfaceSeries3DBase;
                if (surface.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle || surface.IsHighlighted())
                    m_colorTitleText = legendBox.m_colorHighlightSeriesTitle;
            }
            else if (series is RoundItemBase)
            {
                var item = series as RoundItemBase;
                if (item.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle || item.IsHighlighted())
                    m_colorTitleText = legendBox.m_colorHighlightSeriesTitle;
            }
            else
            {
            }

            int iTitleLeft = 0;
            int iTitleTop = 0;
            int iTitleWidth = 0;
            int iTitleHeight = 0;


            // Orientation is chosen by the same scale-visibility and title-position test as
            // AddSurfaceTitle.
            if (!lbs.m_bVisible || (lbs.m_bVisible && lbs.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top))
            {
                iTitleLeft = x + titleOffset.X;
                iTitleTop = y + (nTitlePos) * iCharHgt + titleOffset.Y;
                for (int i = 0; i < strLInes.Length; i++)
                {
                    var sl = strLInes[i];
                    var bounds = rbjbe.Invoke(sl, font);
                    RectangleRD measureBounds = new RectangleRD(iTitleLeft, iTitleTop, bounds.Width, bounds.Height);
                    if (ClipToLegendContent(legendBox, ref measureBounds, false))
                    {
                        // Must clip the text
                        if (measureBounds.Width < bounds.Width)
                            TruncateTextToFit(ref sl, font, rbjbe, ref measureBounds, iTitleLeft);

                        texts.Add(new LegendText(sl, RectangleRD.Empty, false));
                        drawItems.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(lbs, null, sl, new ElvaRo.RenderingDefinitions.PointFloat(x + titleOffset.X, y + (i + nTitlePos) * iCharHgt + titleOffset.Y), font, m_colorTitleText, ElvaRo.RenderingDefinitions.Alignment.Near, ElvaRo.RenderingDefinitions.Alignment.Near, 0, ref texts[texts.Count - 1].m_rectTextMeasured));
                        // Width comes from the clipped bounds here rather than from re-measuring
                        // the truncated line.
                        int iTmp = (int)measureBounds.Width;
                        iTitleHeight += iCharHgt;
                        if (iTitleWidth < iTmp)
                            iTitleWidth = iTmp;
                    }
                }
            }
            else
            {
                // Unlike AddSurfaceTitle, rotated columns get no half-character shift and
                // checkboxY is not adjusted for scale size.
                iTitleLeft = x + nTitlePos * iCharHgt + titleOffset.X;
                iTitleTop = y + titleOffset.Y;
                for (int i = 0; i < strLInes.Length; i++)
                {
                    var sl = strLInes[i];
                    texts.Add(new LegendText(sl, RectangleRD.Empty, false));
                    drawItems.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(lbs, null, sl, new ElvaRo.RenderingDefinitions.PointFloat(x + (i + nTitlePos) * iCharHgt + titleOffset.X, y + titleOffset.Y), font, m_colorTitleText, ElvaRo.RenderingDefinitions.Alignment.Near, ElvaRo.RenderingDefinitions.Alignment.Far, 90, ref texts[texts.Count - 1].m_rectTextMeasured));
                    var bounds = rbjbe.Invoke(sl, font);
                    iTitleWidth += (int)bounds.Height;
                    int iTmp = (int)bounds.Width;
                    if (iTitleHeight < iTmp)
                        iTitleHeight = iTmp;
                }
                iTitleTop -= iTitleHeight;
            }

            if (series is SeriesXY.SeriesBaseXY)
            {
                (series as SeriesXY.SeriesBaseXY).m_legendBoxObject.m_rectLegendBoxTitleText = new RectangleRD(iTitleLeft, iTitleTop, iTitleWidth, iTitleHeight);
            }
            else if (series is SeriesBase3D)
            {
                (series as SeriesBase3D).m_legendBoxObject.m_rectLegendBoxTitleText = new RectangleRD(iTitleLeft, iTitleTop, iTitleWidth, iTitleHeight);
            }
            else if (series is RoundItemBase)
            {
                (series as RoundItemBase).m_legendBoxObject.m_rectLegendBoxTitleText = new RectangleRD(iTitleLeft, iTitleTop, iTitleWidth, iTitleHeight);
            }
            else
            {
            }

            if (lbs != null && lbs.m_bVisible)
            {
                // In this variant the scale is drawn horizontally.
                DrawLegendBoxHorizontalScaleGDI(x, y, scaleTop, series, scaleValue, scaleColor, fillStyle, palette, legendBox, scaleOffset, texts, drawItems);

                if (!string.IsNullOrEmpty(subTitle))
                {
                    var subL = subTitle.Split('\n');
                    int subX = subTitleOffset.X;
                    // The subtitle is placed by its offset alone, without scaleTop.
                    int subY = subTitleOffset.Y;
                    int lineHeight = (int)rbjbe.Invoke(subL[0], tiFont).Height;
                    for (int i = subL.Length - 1; i >= 0; i--)
                    {
                        var sl = subL[i];
                        texts.Add(new LegendText(sl, RectangleRD.Empty, false));
                        drawItems.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(lbs, null, sl, new ElvaRo.RenderingDefinitions.PointFloat(x + (subX), y + subY), tiFont, legendBox.m_colorUnits, ElvaRo.RenderingDefinitions.Alignment.Near, ElvaRo.RenderingDefinitions.Alignment.Near, 0, ref texts[texts.Count - 1].m_rectTextMeasured));
                        subY -= lineHeight;
                    }
                }
            }

            // There is no m_bShowCheckboxes test here. useCheckbox only chooses which of the two
            // checkbox drawing methods runs.
            if (useCheckbox)
                DrawCheckBoxForSurfaceSeriesOnLegendBoxGDI(series, checkboxX, checkboxY, scaleTop, legendBox);
            else
                DrawLegendCheckBox(series, checkboxX, checkboxY, scaleTop, legendBox);
        }

    }

}
